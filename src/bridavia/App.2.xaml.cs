using System.Windows;

namespace bridavia
{
	public partial class App : Application
	{
        
    }
}
