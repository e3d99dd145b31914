/*
 * Holds display options and two numbers for an external base line, packing four show flags and an
 * Xline flag into one ushort. Value1 and Value2 are read in two ways: as start and end lengths
 * through LengthS and LengthE, or as a start angle and a sweep through StartAngle and SweepAngle.
 * EndAngle has no field of its own and is derived from both values. Setting either length clears
 * the Xline bit. The angle setters keep Value2 as a sweep, so the end angle is computed on each
 * read rather than stored.
 */
using System;
using System.Runtime.InteropServices;

using ValleLia.Math;

namespace ValleLia.Drawing
{
    [Serializable]
    public class ExternalArchiBaseLineSetting
    {
        /// <summary>
        /// These are bits 0 to 3 of Flags, and bit 13 (0x2000) marks an Xline; the getters test the
        /// same bit positions by shifting Flags right and masking with 1.
        /// </summary>
        private const ushort showShape = 1;
        private const ushort showFloating = 2;
        private const ushort showBalloonS = 4;
        private const ushort showBalloonE = 8;
        private const ushort isXline = 0x2000;

        public ushort Flags;
        public double Value1;
        public double Value2;

        /// <summary>
        /// This field is excluded from serialization, so it comes back as false on a deserialized
        /// copy.
        /// </summary>
        [NonSerialized]
        public bool TentativeDisplay;

        public bool IsXline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Flags >> 13 & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Applying ~ to a ushort constant gives a negative int, so the cast back to ushort
                // must be unchecked to compile; the AND then clears only bit 13 and leaves the
                // show flags as they were.
                if (value)
                    Flags |= isXline;
                else
                    Flags &= unchecked((ushort)~isXline);
            }
        }

        public bool ShowShape
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Flags & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                    Flags |= showShape;
                else
                    Flags &= unchecked((ushort)~showShape);
            }
        }

        public bool ShowFloating
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Flags >> 1 & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                    Flags |= showFloating;
                else
                    Flags &= unchecked((ushort)~showFloating);
            }
        }

        public bool ShowBalloonS
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Flags >> 2 & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                    Flags |= showBalloonS;
                else
                    Flags &= unchecked((ushort)~showBalloonS);
            }
        }

        public bool ShowBalloonE
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (Flags >> 3 & 1) != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (value)
                    Flags |= showBalloonE;
                else
                    Flags &= unchecked((ushort)~showBalloonE);
            }
        }

        public double LengthS
        {
            get
            {
                return Value1;
            }
            set
            {
                // Value1 serves as both the start length and the start angle, so writing a length
                // drops the Xline bit before the value is stored.
                if ((Flags >> 13 & 1) != 0)
                    IsXline = false;
                Value1 = value;
            }
        }
        public double LengthE
        {
            get
            {
                return Value2;
            }
            set
            {
                if ((Flags >> 13 & 1) != 0)
                    IsXline = false;
                Value2 = value;
            }
        }

        // 角度

        public double StartAngle
        {
            get
            {
                double value = Angle.Revise360(Value1);
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The current end is read before Value1 changes and written back afterwards, so
                // moving the start recomputes the sweep and leaves the end angle where it was;
                // reading it after the assignment would return the shifted end instead.
                value = Calc.RoundEntity(value);
                double end = EndAngle;
                Value1 = Angle.Revise(value);
                EndAngle = end;
            }
        }
        public double SweepAngle
        {
            get
            {
                return Value2;
            }
            set
            {
                // A sweep close to 360 is stored as 0, and this happens before rounding and
                // normalizing.
                if (Calc.IsNearValue(value, 360.0))
                    value = 0.0;
                value = Calc.RoundEntity(value);
                Value2 = Angle.Revise360(value);
            }
        }

        public double EndAngle
        {
            get
            {
                // For a start that normalizes to 300 with a sweep of 90, the sum is 390, so this
                // branch normalizes the sum again; a start of 30 with a sweep of 90 takes the
                // other branch and returns 120 directly.
                if (Value2 + Angle.Revise360(Value1) >= 360.0)
                {
                    double value1 = Angle.Revise360(Value1);
                    GC.KeepAlive(this);
                    double value2 = Value2;
                    double value = Angle.Revise360(value2 + value1);
                    GC.KeepAlive(this);
                    return value;
                }
                else
                {
                    double value = Angle.Revise360(Value1);
                    GC.KeepAlive(this);
                    return Value2 + value;
                }
            }
            set
            {
                value = Calc.RoundEntity(value);
                double newEndAngle = value;
                if (value >= 360.0 || value < 0.0)
                    newEndAngle = Angle.Revise360(value);

                double newStartAngle;
                double startAngle = Angle.Revise360(Value1);
                GC.KeepAlive(this);
                // When the end lies before the start, it is moved one turn forward so the sweep
                // comes out positive: a start of 300 and an end of 30 give 390 − 300 = 90.
                if (startAngle > newEndAngle)
                    newEndAngle += 360.0;

                newStartAngle = Angle.Revise360(Value1);
                GC.KeepAlive(this);
                SweepAngle = newEndAngle - newStartAngle;
            }
        }
    }
}
