/*
 * Decodes the two parameters of a tablet flick message into plain objects: FlickPoint splits one
 * value into signed screen coordinates, and FlickData splits the other into action, direction,
 * argument and modifier flags. TranslateMessageData is the entry point and builds a FlickInfo from
 * both. All decoding happens in the constructors, so the results are read-only afterwards.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace PelvaNia.Framework
{
    public static class FlickHandler
    {
        public const int FLICK_WM_HANDLED_MASK = 0x1;
        public const int NUM_FLICK_DIRECTIONS  = 8;
        public const int WM_TABLET_DEFBASE     = 0x02C0;
        public const int WM_TABLET_FLICK       = (WM_TABLET_DEFBASE + 11);

        /// <summary>
        /// Note the order: lParam is decoded as the point and wParam as the flick data.
        /// </summary>
        public static FlickInfo TranslateMessageData(IntPtr lParam, IntPtr wParam)
        {
            return new FlickInfo(lParam, wParam); 
        }
    }

    public class FlickInfo
    {
        public FlickInfo(IntPtr point, IntPtr data)
        {
            this.Point = new FlickPoint(point);
            this.Data = new FlickData(data);
        }

        public FlickPoint Point
        {
            get;
            private set;
        }

        public FlickData Data
        {
            get;
            private set;
        }

    }

    public class FlickPoint
    {
        public FlickPoint(IntPtr point)
        {

            // Both coordinates stay -1 when the value is zero.
            this.X = -1;
            this.Y = -1;

            if (point != IntPtr.Zero)
            {
                // Only the low 32 bits are used: X is the low word and Y the high word, each read
                // as a signed short. For example, 0x00C80064 gives X 100 and Y 200, and a low word
                // of 0xFFFF gives X -1.
                this.X = GetLoWord((int)point.ToInt64());
                this.Y = GetHiWord((int)point.ToInt64());
            }
        }

        public static short GetLoWord(int nVal)
        {
            return (short)(0xFFFF & nVal);
        }

        public static short GetHiWord(int nVal)
        {
            // The arithmetic shift keeps the sign and the cast keeps the low 16 bits, e.g.
            // 0xFFFE0000 gives -2.
            return (short)(nVal >> 16);
        }

        public short X
        {
            get;
            private set;
        }

        public short Y
        {
            get;
            private set;
        }

    }

    public class FlickData
    {
        public FlickData(IntPtr data)
        {
            this.TranslateData(data);
        }

        /// <summary>
        /// Bit layout of the value: bits 0-4 hold the action code, bits 5-7 the direction, bits
        /// 8-15 the modifiers, and bits 16-31 the argument. For example, 0x00010123 gives argument
        /// 1, direction 1, action 3 and the control modifier.
        /// </summary>
        private void TranslateData(IntPtr data)
        {
            // With a zero value nothing is set, so the argument is 0, the flags are false and both
            // enums hold their zero value.
            if (data != IntPtr.Zero)
            {
                Int32 nVal = (Int32)data.ToInt64();
                this.ActionArgument = (Int16)(nVal >> 16);
                Int32 ActionCode = nVal & 0x1F;

                this.ActionCommandCode =
                    (FLICKACTION_COMMANDCODE)ActionCode;

                // Another trace: 0xA3 gives action 0xA3 & 0x1F = 3 and direction (0xA3 >> 5) & 7 =
                // 5; casting to the enum succeeds even for codes the enum does not name.
                Int32 DirectionCode = (nVal >> 5) & 0x7;

                this.Direction =
                    (FLICKDIRECTION)DirectionCode;

                Int32 Modifiers = (nVal >> 8) & 0xFF;

                // Bit 7 of the modifier byte marks the inking surface; bits 5-6 are reserved.
                this.OnInkingSurface = Convert.ToBoolean(Modifiers & 0x80);

                // Bits 0-4 give control, menu, altgr, win and shift in that order.
                this.ControlModifer = Convert.ToBoolean(Modifiers & 0x1);

                // Each shift brings the next modifier bit into bit 0, so the same 0x1 mask tests
                // them in turn.
                Modifiers >>= 1;

                this.MenuModifier = Convert.ToBoolean(Modifiers & 0x1);

                Modifiers >>= 1;

                this.AltGRModifier = Convert.ToBoolean(Modifiers & 0x1);

                Modifiers >>= 1;

                this.WinModifier = Convert.ToBoolean(Modifiers & 0x1);

                Modifiers >>= 1;

                this.ShiftModifier = Convert.ToBoolean(Modifiers & 0x1);
            }
        }

        public Int16 ActionArgument
        {
            get;
            private set;
        }

        public FLICKACTION_COMMANDCODE ActionCommandCode
        {
            get;
            private set;
        }

        public FLICKDIRECTION Direction
        {
            get;
            private set;
        }

        public Boolean ControlModifer
        {
            get;
            private set;
        }

        public Boolean MenuModifier
        {
            get;
            private set;
        }

        public Boolean AltGRModifier
        {
            get;
            private set;
        }

        public Boolean WinModifier
        {
            get;
            private set;
        }

        public Boolean ShiftModifier
        {
            get;
            private set;
        }

        public Boolean OnInkingSurface
        {
            get;
            private set;
        }

    }

}
