/*
 * Builds a tooth model from a two-digit tooth number, deriving jaw, kind, root count and image
 * pack URIs from its digits. The tens digit picks the jaw (below 3 is upper) and the units digit
 * picks the kind: 1 to 3 anterior, 4 and 5 premolar, 6 and up molar. The two constructors differ
 * only in whether the top image path is set.
 */
using System.IO;

namespace SELRELIA.CommonViews.Classes
{
    public class Tooth
    {
        public int ToothNo { get; set; }
        public bool ToothSelected { get; set; }
        public Jaw Jaw { get; set; }
        public ToothKind Kind { get; set; }
        public int RoothNo { get; set; }
        public string ToothImageFront { get; set; }
        public string ToothImageTop { get; set; }

        public Tooth(int toothNo, bool isSelected)
        {
            ToothNo = toothNo;
            ToothSelected = isSelected;

            SetJaw(toothNo);
            SetToothKind(toothNo);
            // SetJaw must run before this, because the root count depends on Jaw.
            SetRootNo(toothNo);
            SetImage(toothNo);
        }

        public Tooth(int toothNo, bool isSelected, bool topless)
        {
            ToothNo = toothNo;
            ToothSelected = isSelected;

            SetJaw(toothNo);
            SetToothKind(toothNo);
            SetRootNo(toothNo);
            // Only the front image is set, so ToothImageTop stays null.
            SetImageTopless(toothNo);
        }

        private static readonly string ToothImagesPath = "pack://application:,,,/SELRELIA.CommonViews;component/ToothImages/";

        private void SetImage(int toothNo)
        {
            ToothImageFront = Path.Combine(ToothImagesPath, $"front{toothNo}.png");
            ToothImageTop = Path.Combine(ToothImagesPath, $"top{toothNo}.png");
        }

        private void SetImageTopless(int toothNo)
        {
            ToothImageFront = Path.Combine(ToothImagesPath, $"front{toothNo}.png");
        }

        private void SetJaw(int toothNo)
        {
            Jaw = toothNo / 10 < 3 ? Jaw.Uper : Jaw.Lower;
        }

        private void SetToothKind(int toothNo)
        {
            Kind = toothNo % 10 < 4 ? ToothKind.Aterior : toothNo % 10 < 6 ? ToothKind.Premolar : ToothKind.Molar;
        }

        private void SetRootNo(int toothNo)
        {
            // Worked values: 14 is upper with units 4, giving 2 roots; 26 is upper with units 6,
            // giving 3; 36 is lower, giving 2; 21 gives 1.
            int rootStatus = toothNo % 10;

            if (rootStatus < 6)
                RoothNo = rootStatus == 4 && Jaw == Jaw.Uper ? 2 : 1;
            else
                RoothNo = rootStatus == 6 || rootStatus == 7 ? Jaw == Jaw.Uper ? 3 : 2 : 2;
        }

    }
}
