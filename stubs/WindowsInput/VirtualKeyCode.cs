// Stand-in for VirtualKeyCode of WindowsInput.Native: the Windows virtual key codes of the keys the
// host's HomeActionService strokes.
namespace WindowsInput.Native
{
    public enum VirtualKeyCode : ushort
    {
        RETURN = 0x0D,
        SHIFT = 0x10,
        CONTROL = 0x11,
        VK_G = 0x47,
        VK_R = 0x52,
        VK_S = 0x53,
        VK_V = 0x56,
        LWIN = 0x5B,
        OEM_PLUS = 0xBB,
        OEM_PERIOD = 0xBE,
    }
}
