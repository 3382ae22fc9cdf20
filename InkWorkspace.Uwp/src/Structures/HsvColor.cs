/*
 * HSV color stored as double channels plus alpha; nothing here limits their ranges.
 */
namespace InkWorkspace.Uwp.Structures
{
    public struct HsvColor
    {
        // Hue
        public double H;

        // Saturation
        public double S;

        // Value
        public double V;

        // Alpha
        public double A;
    }
}
