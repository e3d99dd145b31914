/*
 * Wraps a List<PointF> with helpers to copy, compare, insert, drop duplicate or near points, order
 * points along a direction and translate them. Each member except the constructors calls
 * GC.KeepAlive(this) before it returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{

	[Serializable]
	public class PointFArray
	{
        public PointFArray(int capacity) {
			this.points = new List<PointF>(capacity);
		}

		public PointFArray() {
			this.points = new List<PointF>();
		}

		public int Count {
			get {
				int result = this.points.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		public PointF this[int index] {
			get {
				PointF result = this.points[index];
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.points[index] = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Arithmetic mean of the points; an empty array returns PointF.Empty instead of dividing
		/// by zero. Example: (0,0) and (2,4) give (1,2).
		/// </summary>
		public PointF CenterPoint {
			get {
				if (this.Count <= 0) {
					PointF result = PointF.Empty;
					GC.KeepAlive(this);
					return result;
				}
				PointF pointF = new PointF();
				for (int i = 0; i < this.Count; i++) {
					PointF point = this.points[i];
					pointF += point;
				}
				float count = (float)this.Count;
				PointF result2 = pointF / count;
				GC.KeepAlive(this);
				return result2;
			}
		}

		/// <summary>
		/// The copy gets its own list, so adding or removing on one does not change the other.
		/// </summary>
		public PointFArray Clone() {
			PointFArray pointFArray = new PointFArray(this.Count);
			if (this.Count > 0) {
                pointFArray.points.AddRange(this.points);
			}
			GC.KeepAlive(this);
			return pointFArray;
		}

		public void Copy(PointFArray source) {
			this.points.Clear();
            this.points.AddRange(source.points);
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEqual(PointFArray source) {
			int count = source.points.Count;
			if (this.points.Count != count) {
				GC.KeepAlive(this);
				return false;
			}
			for (int i = 0; i < this.points.Count; i++) {
				PointF b = source.points[i];
				if (this.points[i] != b) {
					GC.KeepAlive(this);
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		public void Add(params PointF[] ar) {
			for (int i = 0; i < ar.Length; i++) {
				this.points.Add(ar[i]);
			}
			GC.KeepAlive(this);
		}

		public void Add(PointFArray ar) {
            this.points.AddRange(ar.points);
			GC.KeepAlive(this);
		}

		public void Add(PointF p) {
			this.points.Add(p);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Item i goes to index + i, so inserted items keep their order: index 2 with [a, b] puts a
		/// at 2 and b at 3.
		/// </summary>
		public void Insert(int index, params PointF[] ar) {
			for (int i = 0; i < ar.Length; i++) {
				this.points.Insert(i + index, ar[i]);
			}
			GC.KeepAlive(this);
		}

		public void Insert(int index, PointFArray ar) {
			this.points.InsertRange(index, ar.points);
			GC.KeepAlive(this);
		}

		public void Insert(int index, PointF p) {
			this.points.Insert(index, p);
			GC.KeepAlive(this);
		}

		public void Clear() {
			this.points.Clear();
			GC.KeepAlive(this);
		}

		public void RemoveAt(int index) {
			this.points.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// After a removal, i is set back to the previous index so the point that moved into slot i
		/// is compared with the same predecessor; [a, a, a, b] becomes [a, b]. Only adjacent exact
		/// duplicates are removed.
		/// </summary>
		public void RemoveContinueSamePoint() {
			for (int i = 1; i < this.points.Count; i++) {
				PointF b = this.points[i];
				int previous = i - 1;
				if (this.points[previous] == b) {
					this.points.RemoveAt(i);
					i = previous;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same pass, but equality is tested with IsEqualXY.
		/// </summary>
		public void RemoveContinueSamePointXY() {
			for (int i = 1; i < this.points.Count; i++) {
				PointF p = this.points[i];
				int previous = i - 1;
				PointF p2 = this.points[previous];
				if (p2.IsEqualXY(p)) {
					this.points.RemoveAt(i);
					i = previous;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Unlike the two methods above, this drops every later point within 0.001 of an earlier
		/// kept point, not only neighbours; the first point of each cluster stays, and k-- keeps
		/// the index on the shifted element.
		/// </summary>
		public void RemoveNearPoint() {
			int i = 0;
			while (i < this.points.Count) {
				int j = i + 1;
				int k = j;
				while (k < this.points.Count) {
					PointF pointF = this.points[k];
					PointF pointF2 = this.points[i] - pointF;
					if (pointF2.IsNear(0.001f)) {
						this.points.RemoveAt(k);
						k--;
					}
					k++;
				}
				i = j;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each key is Valvavan(vector, point − first point), so the first point's key is 0; the
		/// nested loop then swaps keys and points together until the keys ascend.
		/// </summary>
		public void Sort(PointF vector) {
			if (this.points.Count <= 1) {
				GC.KeepAlive(this);
				return;
			}
			float[] array = new float[this.points.Count];
			array[0] = 0f;
			for (int i = 1; i < this.points.Count; i++) {
				PointF point = this.points[0];
				PointF b = this.points[i] - point;
				array[i] = PointF.Valvavan(vector, b);
			}
			for (int j = 0; j < this.points.Count; j++) {
				int k = j + 1;
				while (k < this.points.Count) {
					float keyJ = array[j];
					float keyK = array[k];
					if (keyJ > (double)keyK) {
						float swap = keyJ;
						array[j] = keyK;
						array[k] = swap;
						PointF value = this.points[j];
						PointF value2 = this.points[k];
						this.points[j] = value2;
						this.points[k] = value;
					}
					k++;
				}
			}
			GC.KeepAlive(this);
		}

		public void Move(PointF vector) {
			for (int i = 0; i < this.points.Count; i++) {
				this.points[i] += vector;
			}
			GC.KeepAlive(this);
		}

		public PointF[] ToArray() {
			PointF[] array = this.points.ToArray();
			GC.KeepAlive(this);
			return array;
		}

		/// <summary>
		/// Copies only X and Y of each point into System.Drawing.PointF values.
		/// </summary>
		public System.Drawing.PointF[] ToArray2D() {
			System.Drawing.PointF[] array = new System.Drawing.PointF[this.points.Count];
			for (int i = 0; i < this.points.Count; i++) {
				array[i].X = this.points[i].X;
				array[i].Y = this.points[i].Y;
			}
			GC.KeepAlive(this);
			return array;
		}

		private List<PointF> points;
	}
}
