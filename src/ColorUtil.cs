/*
 * Packs an Avalonia color into a 32-bit ARGB integer and unpacks it, with alpha in the top byte.
 */
using Avalonia.Media;

namespace CommonUtil
{
    public static class ColorUtil
    {
        public static uint ToUint(Color c)
        {
            // Alpha 0xFF, red 0x10, green 0x20, blue 0x30 gives 0xFF102030.
            return (uint)(((c.A << 24) | (c.R << 16) | (c.G << 8) | c.B) & 0xffffffffL);
        }

        public static Color ToColor(uint value)
        {
            return Color.FromArgb((byte)((value >> 24) & 0xFF), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF));
        }
    }
}
