/*
 * Plain data holder pairing an integer with a string, without behaviour.
 */
namespace MyWebShowHide
{
    public class BeanModtestsend
    {
        public int i { get; set; }
        public string str { get; set; }
    }
}
