/*
 * CMYK color as four float channels, with no alpha and no enforced value range.
 */
namespace InkWorkspace.Uwp.Structures
{
    public struct CmykColor
    {
        // Cyan
        public float C;

        // Magenta
        public float M;

        // Yellow
        public float Y;

        // Key
        public float K;
    }
}
