/*
 * Holds an inclusive span of integers and remembers which way round the caller gave it. The fields
 * always keep the smaller bound in start, and Reverse records whether the caller's start was the
 * larger one. Start, End and Sequence report the caller's order, while Min, Max, Count and
 * Contains use the ordered bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    [Serializable]
    public class Int32Range
    {
        /// <summary>
        /// Writing this field directly changes only which stored bound Start and End report; the
        /// stored order stays the same.
        /// </summary>
        public bool Reverse;

        private Int32 start;
        private Int32 end;
 

        /// <summary>
        /// Example: (5, 2) stores start 2, end 5 and Reverse true, so Start reads 5 and End reads
        /// 2.
        /// </summary>
        public Int32Range(Int32 start, Int32 end)
        {
            if (start > end)
            {
                this.start = end;
                this.end = start;
                Reverse = true;
            }
            else
            {
                this.start = start;
                this.end = end;
                Reverse = false;
            }
        }

        public Int32 Count
        {
            get
            {
                return 1 - start + end;
            }
        }

        /// <summary>
        /// A reversed span reverses the ascending range, so (5, 2) yields 5, 4, 3, 2.
        /// </summary>
        public IEnumerable<int> Sequence
        {
	        get
	        {	
                int s = start;
                int c = end + 1 - s;
                IEnumerable<Int32> result = Enumerable.Range( s, c);
                if( Reverse)
                {
                    IEnumerable<Int32> result1 =  result.Reverse<Int32>();
  		            GC.KeepAlive( this);
                    return result1;
                }

                return result;
	        }
        }

        public Int32 Start
        {
            get
            {
                return Reverse? end : start;
            }
            // Writes the field that Start reads, then restores smaller-first order the same way
            // the End setter does.
            set
            {
                if( Reverse)
                    end = value;
                else
                    start = value;
                if( start > end)
                {
                    Calc.Swap(ref start, ref end);
                    Reverse = Reverse ? false : true;
                }
            }
        }

        public Int32 End
        {
            get
            {
                return Reverse? start: end;
            }
            // Example: for (5, 2), setting End to 7 writes start = 7. That exceeds end 5, so the
            // bounds are swapped to 5..7 and Reverse is cleared, giving Start 5 and End 7.
            set
            {
                if( Reverse)
                    start = value;
                else
                    end = value;
                if( start > end)
                {
                    Calc.Swap(ref start, ref end);
                    Reverse = Reverse ? false : true;
                }
            }
        }

        public Int32 Min
        {
	        get
	        {
		        return start;
	        }
	    }

        public Int32 Max
        {
	        get
	        {
		        return end;
	        }
	    }

	    public bool Contains( Int32 value)
        {
            return ((start <= value) && (value <= end));
	    }

        public void Copy( Int32Range source)
        {
            this.Reverse = source.Reverse;
            this.start = source.start;
            this.end = source.end;
        }

        public Int32Range Clone()
        {
            // Passing Start and End in the caller's order lets the constructor rebuild Reverse.
            return new Int32Range( this.Start, this.End);
        }
    }
}
