using System.Runtime.InteropServices;

namespace JaldaVo
{
    /// <summary>
    /// A colour packed as the host stores it in one Int32: red in the low byte, then green, blue
    /// and alpha. Writing ColorUnionValue sets the four bytes and the other way round.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct ColorUnion
    {
        [FieldOffset(0)] public int ColorUnionValue;
        [FieldOffset(0)] public byte m_ucRed;
        [FieldOffset(1)] public byte m_ucGreen;
        [FieldOffset(2)] public byte m_ucBlue;
        [FieldOffset(3)] public byte m_ucAlpha;
    }
}
