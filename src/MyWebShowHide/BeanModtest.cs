/*
 * Plain data holder with an integer age and a string name.
 */
using System;

namespace MyWebShowHide
{
    public class BeanModtest
    {    
        public Int32 age { get; set; }
        public String name { get; set; }
    }
}
