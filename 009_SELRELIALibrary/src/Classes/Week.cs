/*
 * Holds one DateTime per weekday; nothing here ties them to one week, and unset days stay
 * DateTime.MinValue.
 */
using System;

namespace SELRELIA.Library.Classes
{
    public class Week
    {
        public DateTime Monday { get; set; }
        public DateTime Tuesday { get; set; }
        public DateTime Wednesday { get; set; }
        public DateTime Thursday { get; set; }
        public DateTime Friday { get; set; }
        public DateTime Saturday { get; set; }
        public DateTime Sunday { get; set; }
    }
}
