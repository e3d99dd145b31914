/*
 * Models one hidden stretch as a segment from point s to point e, with tests for whether a point
 * lies on it, ordering along a direction, merging with an overlapping segment, moving one end, and
 * keyed reading and writing. The S and E setters write the field and also copy the same value into
 * RevicedS or RevicedE, so every change made through them keeps that pair equal to the ends.
 */
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.FacilityItems
{
    [Serializable]
	public class HideArea
	{
		public Point s;
		public Point e;

		public HideArea(Point s, Point e) : this()
		{
			this.S = s;
			this.E = e;
		}
		public HideArea()
        { }

        public Point S
		{
            get
			{
                return s;
			}
            set
            {
                s = value;
                RevicedS = value;
			}
		}

        public Point E
        {
            get
            {
                return e;
            }
            set
            {
                e = value;
                RevicedE = value;
            }
        }

        /// <summary>
        /// Excluded from binary serialization, so after deserialization these hold default values
        /// until S or E is assigned again.
        /// </summary>
        [NonSerialized]
        public Point RevicedS;
		[NonSerialized]
        public Point RevicedE;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsOnLine(Point s, Point e, Point point)
        {
            double u5 = 0;
            var vector = s - e;
            // A segment whose ends coincide has no direction to project onto, so the point counts
            // as on it only when it coincides with s.
            if (Calc.IsNearZero(vector.Length()))
            {
                var distance = s - point;
                return Calc.IsNearZero(distance.Length());
            }
            // The value from Line.GetProjectInterpolater is accepted only within [-0.001, 1.001],
            // a small tolerance past each end so a point lying exactly on an end is not lost to
            // rounding.
            u5 = Line.GetProjectInterpolater(s, e, point);
            return !(u5 < -0.001) && !(u5 > 1.001);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnLine(Point point)
        {
			var result = IsOnLine(s, e, point);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Swaps the ends when s has a larger ComponentsOfVector value than e for vector, so
        /// afterwards s comes first in that direction; equal values keep the order, and the swap
        /// goes through the setters so RevicedS and RevicedE follow.
        /// </summary>
        public void Sort(Point vector)
        {
            if (s.ComponentsOfVector(vector) > e.ComponentsOfVector(vector))
            {
                var point = s;
                var point2 = e;
                S = point2;
                E = point;
            }
        }

		/// <summary>
		/// Returns true when area was absorbed into this one. When no end of either segment lies on
		/// the other, they count as merged only if their ends already coincide pairwise, and
		/// nothing changes. Otherwise the result runs from the earlier start to the later end along
		/// this area's own direction; starts are compared only with starts and ends only with ends,
		/// so both areas are expected to point the same way, as Sort arranges.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool Merge(HideArea area)
        {
            if (!IsOnLine(area.s) && !area.IsOnLine(s) && !IsOnLine(area.e) && !area.IsOnLine(e))
            {
                return area.s.IsNear(s) && area.e.IsNear(e);
            }
            var zero = default(Point);
            var zero2 = default(Point);
			// For example, this (0,0,0)-(5,0,0) and area (3,0,0)-(8,0,0) overlap, and measured
			// along this direction the result becomes (0,0,0)-(8,0,0).
			var value = e - s;
            if (s.ComponentsOfVector(value) < area.s.ComponentsOfVector(value))
            {
				zero = s;
            }
            else
            {
				zero = area.s;
            }
            if (e.ComponentsOfVector(value) > area.e.ComponentsOfVector(value))
            {
                zero2 = e;
            }
            else
            {
                zero2 = area.e;
            }
            S = zero;
            E = zero2;
            return true;
        }

        public override string ToString()
        {
            var result = "(" + S + ")-(" + E + ")";
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Shifts the end named by side ("S" or "E"; any other string moves nothing) by vector and
        /// reports whether the direction held. If the segment was a point before the move the
        /// result is true. Otherwise the unit directions before and after are compared with IsNear,
        /// and a move that collapses the segment leaves newDirection at zero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MovePoint(string side, Point vector)
        {
            var oldDirection = new Point(0.0, 0.0, 0.0);
            var newDirection = new Point(0.0, 0.0, 0.0);
            var oldVector = e - s;
            if (!oldVector.IsNear())
            {
                var difference = e - s;
                oldDirection = difference.UnitVector();
            }
            if (side == "S")
            {
                S = s + vector;
            }
            if (side == "E")
            {
                E = e + vector;
            }
            var newVector = e - s;
            if (!newVector.IsNear())
            {
                var difference = e - s;
                newDirection = difference.UnitVector();
            }
            if (oldDirection.IsNear())
            {
                return true;
            }
            return oldDirection.IsNear(newDirection);
        }

        /// <summary>
        /// True when the ends coincide within IsNear's tolerance, meaning the area is a single
        /// point.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNear()
        {
            var result = S.IsNear(E);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Reads the ends from key + "S" and key + "E" straight into the fields, so RevicedS and
        /// RevicedE keep whatever they held before.
        /// </summary>
        public void Read(DictionaryReader reader, [MarshalAs(UnmanagedType.LPWStr)] string key)
        {
            reader.ReadPoint(key + "S", ref s);
            reader.ReadPoint(key + "E", ref e);
        }

        public void Write(DictionaryWriter writer, [MarshalAs(UnmanagedType.LPWStr)] string key)
        {
            writer.WritePoint(key + "S", s);
            writer.WritePoint(key + "E", e);
        }

        /// <summary>
        /// Swaps the ends through the setters so RevicedS and RevicedE follow.
        /// </summary>
        public void Reverse()
        {
            var point = s;
            var point2 = e;
            S = point2;
            E = point;
        }
	}
}
