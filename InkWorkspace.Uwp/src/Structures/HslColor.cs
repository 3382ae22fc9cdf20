/*
 * HSL color stored as double channels plus alpha; nothing here limits their ranges.
 */
namespace InkWorkspace.Uwp.Structures
{
    public struct HslColor
    {
        // Hue
        public double H;

        // Saturation
        public double S;

        // Lightness
        public double L;

        // Alpha
        public double A;
    }
}
