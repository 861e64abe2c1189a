/*
 * Plain data holder with five public string properties: uid, cid, etm, otm and loc.
 */
using System;

namespace MyWebShowHide
{
    public class BeanModOpenCardPc
    {
        public String uid { get; set; }
        public String cid { get; set; }
        public String etm { get; set; }
        public String otm { get; set; }
        public String loc { get; set; }
    }
}
