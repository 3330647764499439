/*
 * Mirrors the Windows SDK flick and gesture definitions so they can be passed between managed code
 * and native calls. The enum values and the field order and widths of the sequential structs must
 * match the native headers, or marshaled data is read at the wrong offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace PelvaNia.Framework
{
    // Values and layouts of the Windows SDK (tabflicks.h, winuser.h).

    public enum FLICKDIRECTION
    {
        /// <summary>
        /// The directions go counterclockwise in 45-degree steps from right, so 2 is up and 4 is
        /// left, and 8 marks no valid direction.
        /// </summary>
        FLICK_DIRECTION_RIGHT = 0,
        FLICK_DIRECTION_UPRIGHT = 1,
        FLICK_DIRECTION_UP = 2,
        FLICK_DIRECTION_UPLEFT = 3,
        FLICK_DIRECTION_LEFT = 4,
        FLICK_DIRECTION_DOWNLEFT = 5,
        FLICK_DIRECTION_DOWN = 6,
        FLICK_DIRECTION_DOWNRIGHT = 7,
        FLICK_DIRECTION_INVALID = 8
    }

    public enum FLICKACTION_COMMANDCODE
    {
        FLICKACTION_COMMANDCODE_NULL = 0,
        FLICKACTION_COMMANDCODE_SCROLL = 1,
        FLICKACTION_COMMANDCODE_APPCOMMAND = 2,
        FLICKACTION_COMMANDCODE_CUSTOMKEY = 3,
        FLICKACTION_COMMANDCODE_KEYMODIFIER = 4
    }

    /// <summary>
    /// Each coordinate is 16 bits, so a location only fits in the range -32768 to 32767.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINTS
    {
        public short x;
        public short y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GESTUREINFO
    {
        /// <summary>
        /// As usual for Windows structs, callers set cbSize to the marshaled size of this struct
        /// before passing it to native code.
        /// </summary>
        public uint cbSize;
        public uint dwFlags;
        public uint dwID;
        public IntPtr hwndTarget;
        public POINTS ptsLocation;
        public uint dwInstanceID;
        public uint dwSequenceID;
        public ulong ullArguments;
        public uint cbExtraArgs;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GESTURECONFIG
    {
        public uint dwID;
        public uint dwWant;
        public uint dwBlock;
    }
}
