/*
 * Merges the coordinates of several points into one editable value, keeping for each axis whether
 * every input so far agrees. The first point or parsed text fills the axes, and later inputs that
 * differ on an axis, beyond Calc.IsNearValue, clear that axis's Valid flag. ToString shows only
 * agreeing axes, rounded, with blanks for the rest. TryParseAndUpdate reads an edited copy of that
 * text back and marks changed axes valid again. GetReplacedPoint writes the valid axes onto a
 * given point and leaves the others as they were.
 */
using System;
using System.Linq;
using System.Globalization;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    public class DuplicatePoint
    {
        /// <summary>
        /// Decimal places ToString rounds to, with midpoints rounded away from zero; the default is
        /// 2, so 3.14159 shows as 3.14.
        /// </summary>
        public int RoundDigit;

        /// <summary>
        /// Per-axis state is Void before any input and Init once a value was seen, plus Valid while
        /// every input so far agreed. An axis that loses Valid keeps Init, so the instance stays
        /// initialized but output and replacement skip that axis.
        /// </summary>
        private Status statusX;
        private Status statusY;
        private Status statusZ;
        private Math.Point point;

        public DuplicatePoint()
        {
            this.statusX = Status.Void;
            this.statusY= Status.Void;
            this.statusZ= Status.Void;
            this.point = Math.Point.Empty;
            this.RoundDigit = 2;
        }
        public bool Initialized
        {
            get
            {
                return (this.statusX != Status.Void || this.statusY != Status.Void || this.statusZ != Status.Void);
            }
        }
        private bool XValid
        {
            get
            {
                return this.statusX.HasFlag(Status.Valid);
            }
        }
        private bool YValid
        {
            get
            {
                return this.statusY.HasFlag(Status.Valid);
            }
        }
        private bool ZValid
        {
            get
            {
                return this.statusZ.HasFlag(Status.Valid);
            }
        }

        /// <summary>
        /// The first call stores the whole point and marks all axes valid. Later calls only compare
        /// and can clear Valid, never set it. Example: (1,2,0) then (1,5,0) leaves X and Z valid
        /// and Y cleared.
        /// </summary>
        public void SetPoint(Math.Point newPoint)
        {
            if(!this.Initialized)
            {
                this.statusX = Status.Init | Status.Valid;
                this.statusY = Status.Init | Status.Valid;
                this.statusZ = Status.Init | Status.Valid;
                this.point = newPoint;
            }
            else
            {
                if (this.statusX.HasFlag(Status.Valid) && !Calc.IsNearValue(this.point.X, newPoint.X))
                {
                    this.statusX &= ~Status.Valid;
                }
                if (this.statusY.HasFlag(Status.Valid) && !Calc.IsNearValue(this.point.Y, newPoint.Y))
                {
                    this.statusY &= ~Status.Valid;
                }
                if (this.statusZ.HasFlag(Status.Valid) && !Calc.IsNearValue(this.point.Z, newPoint.Z))
                {
                    this.statusZ &= ~Status.Valid;
                }
            }
        }
        /// <summary>
        /// Sends up to the first three comma-separated fields to ParseToDouble and ignores any
        /// extra fields. Returns true for any non-empty input, whether or not a field parsed.
        /// </summary>
        public bool TryParse(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            string[] s = str.Split(',');
            if(s.Length >= 1)
            {
                this.ParseToDouble(s[0], ref statusX, ref point.X);
            }
            if(s.Length >= 2)
            {
                this.ParseToDouble(s[1], ref statusY, ref point.Y);
            }
            if(s.Length >= 3)
            {
                this.ParseToDouble(s[2], ref statusZ, ref point.Z);
            }
            return true;
        }
        /// <summary>
        /// Before the first value exists this falls back to TryParse. Otherwise each of the first
        /// three trimmed fields is compared as text with the same field of the current ToString
        /// output. Only differing, parsable fields overwrite their axis as Init|Valid, so an
        /// unchanged field cannot replace the exact value with its rounded display. Example: with
        /// current text '1.5 , 2 ,' the input '1.5,3' changes only Y to 3 and returns true.
        /// </summary>
        public bool TryParseAndUpdate(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;

            if (!Initialized)
            {
                return this.TryParse(str);
            }
            string srcStr = ToString();

            string[] values = str.Split(',');
            string[] srcValues= srcStr.Split(',');

            bool updated = false;

            int cnt = 0;
            foreach(string value in values)
            {
                string trimStr = value.Trim();

                double valueFormatted;
                if (double.TryParse(trimStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out valueFormatted))
                {
                    // A field beyond the current text counts as changed, for example when ToString
                    // returned an empty string.
                    if (cnt >= srcValues.Length || trimStr != srcValues[cnt].Trim())
                    {
                        if (cnt == 0)
                        {
                            this.statusX = Status.Init | Status.Valid;
                            point.X = valueFormatted;
                            updated = true;
                        }
                        else if (cnt == 1)
                        {
                            this.statusY = Status.Init | Status.Valid;
                            point.Y = valueFormatted;
                            updated = true;
                        }
                        else if (cnt == 2)
                        {
                            this.statusZ = Status.Init | Status.Valid;
                            point.Z = valueFormatted;
                            updated = true;
                        }
                    }
                }
                // The counter also advances for empty or unparsable fields, so a blank field keeps
                // the later fields on their own axes.
                cnt++;
                if (cnt >= 3)
                {
                    break;
                }
            }

            return updated;
        }
        /// <summary>
        /// Copies each valid stored axis onto pt. Axes whose inputs disagreed, or every axis of an
        /// uninitialized instance, keep pt's own values.
        /// </summary>
        public Math.Point GetReplacedPoint(ValleLia.Math.Point pt)
        {
            if (!this.Initialized)
                return pt;
            if (this.XValid)
                pt.X = this.point.X;
            if (this.YValid)
                pt.Y = this.point.Y;
            if (this.ZValid)
                pt.Z = this.point.Z;
            return pt;
        }
        public static bool IsEquals(DuplicatePoint ptA,DuplicatePoint ptB)
        {
            if (ptA == null)
                return (ptB == null);
            return ptA.IsEquals(ptB);
        }
        /// <summary>
        /// Equal only when all three status values match exactly and every valid axis is near in
        /// value; values of axes that are not valid are not compared.
        /// </summary>
        public bool IsEquals(DuplicatePoint pt)
        {
            if (pt == null)
                return false;
            if (this.statusX != pt.statusX)
                return false;
            if (this.statusY != pt.statusY)
                return false;
            if (this.statusZ != pt.statusZ)
                return false;
            if (this.XValid && !Calc.IsNearValue(this.point.X, pt.point.X))
                return false;
            if (this.YValid && !Calc.IsNearValue(this.point.Y, pt.point.Y))
                return false;
            if (this.ZValid && !Calc.IsNearValue(this.point.Z, pt.point.Z))
                return false;
            return true;
        }
        /// <summary>
        /// Builds 'X , Y , Z' from the valid axes with an empty slot for each invalid one. Example:
        /// X=1.234, Y invalid and Z=5 with RoundDigit 2 give '1.23 ,  , 5'.
        /// </summary>
        public override string ToString()
        {
            if (this.Initialized)
            {
                string[] arr = new string[3];
                bool isSetX = false;
                if (this.XValid)
                {
                    arr[0] = System.Math.Round(this.point.X, this.RoundDigit, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                    isSetX = true;
                }
                else
                    arr[0] = "";
                bool isSetY = false;
                if (this.YValid)
                {
                    arr[1] = System.Math.Round(this.point.Y, this.RoundDigit, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                    isSetY = true;
                }
                else
                    arr[1] = "";
                if (this.ZValid)
                {
                    arr[2] = System.Math.Round(this.point.Z, this.RoundDigit, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    arr[2] = "";
                    // With no axis valid only the separators would remain, so an empty string is
                    // returned instead.
                    if (!isSetX && !isSetY)
                    {
                        return "";
                    }
                }
                // TrimEnd(null) strips trailing white space, so an invalid Z leaves the text
                // ending in ' ,'.
                string strResult = string.Join(" , ", arr).TrimEnd(null);
                return strResult;
            }
            else
                return "";
        }

        /// <summary>
        /// Parses with the invariant culture, allowing exponents and thousands separators;
        /// unparsable text changes nothing. A Void axis takes the value, and an Init|Valid axis
        /// loses Valid if the value differs. An axis that is only Init matches no case and stays
        /// unchanged.
        /// </summary>
        private void ParseToDouble(string str, ref Status status, ref double value)
        {
            double newValue;
            if (double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out newValue))
            {
                switch (status)
                {
                    case Status.Void:
                        status = Status.Init | Status.Valid;
                        value = newValue;
                        break;
                    case Status.Init | Status.Valid:
                        if(!Calc.IsNearValue(value, newValue))
                        {
                            status &= ~Status.Valid;
                        }
                        break;
                }
            }

        }

        [Flags]
        private enum Status : short
        {
            Void = 0,
            Init = 1,
            Valid = 2
        }
    }
}
