/*
 * Serializable per-user printer names and AppCard size, which defaults to 58 by 85 millimetres.
 */
using System;


namespace SELRELIA.Library.Classes
{
    [Serializable]
    public class UserPrinterSettings
    {
        public int AppCardWidthINmm { get; set; } = 58;
        public int AppCardHeightINmm { get; set; } = 85;

        public string AppCardPrinter { get; set; }
        public string DefaultPrinter { get; set; }
    }
}
