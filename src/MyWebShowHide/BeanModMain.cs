/*
 * Plain data holder with two public string properties, i and s.
 */
using System;

namespace MyWebShowHide
{
    public class BeanModMain
    {
        public String i { get; set; }
        public String s { get; set; }
    }
}
