/*
 * Mutable holder whose constructor sets strMyCook to null, the three StrProxy strings to empty and
 * every numeric property to zero; nothing enforces ranges or ties between the fields.
 */
namespace MyWebShowHide
{
    public class ClsThreadValue
    {
        public ClsThreadValue()
        {
            strMyCook = null;
            StrProxystr = "";
            StrProxyuser = "";
            StrProxypwd = "";
            intProxyuser = 0;
            longNowValue = 0;
            longMaxValue = 0;
            intTec = 0;

        }

        public string strMyCook { get; set; }
        public string StrProxystr { get; set; }
        public string StrProxyuser { get; set; }
        public string StrProxypwd { get; set; }
        public int intProxyuser { get; set; }
        public long longNowValue { get; set; }
        public long longMaxValue { get; set; }
        public int intTec { get; set; }
    }
}
