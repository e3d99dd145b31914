/*
 * Chains line segments into polylines by joining endpoints that lie within 0.001 of each other.
 * AddLine extends the first chain the segment touches; if that chain's new end then meets another
 * chain, that chain is spliced in and removed. A segment that touches no chain starts a new
 * two-point chain.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Math
{

	public class JointLine
	{
        public JointLine() {
			this.items = new List<PointFArray>();
		}

		public List<PointFArray> Items {
			get {
				return this.items;
			}
		}

		/// <summary>
		/// grownEnd records which end of the chain grew: 0 none yet, 1 the front, 2 the back. While grownEnd
		/// is 0 the first matching chain is extended; once set, the rest of the loop looks for
		/// another chain touching the new end.
		/// </summary>
		public void AddLine(PointF p1, PointF p2) {
			PointFArray pointFArray = null;
			int grownEnd = 0;
			foreach (PointFArray pointFArray2 in this.items) {
				// Chains created here always hold at least two points.
				PointF first = pointFArray2[0];
				PointF last = pointFArray2[pointFArray2.Count - 1];
				if (grownEnd == 0) {
					if ((p1 - first).IsNear(0.001f)) {
						pointFArray2.Insert(0, p2);
						pointFArray = pointFArray2;
						grownEnd = 1;
					} else if ((p2 - first).IsNear(0.001f)) {
						pointFArray2.Insert(0, p1);
						pointFArray = pointFArray2;
						grownEnd = 1;
					} else if ((p1 - last).IsNear(0.001f)) {
						pointFArray2.Add(p2);
						pointFArray = pointFArray2;
						grownEnd = 2;
					} else if ((p2 - last).IsNear(0.001f)) {
						pointFArray2.Add(p1);
						pointFArray = pointFArray2;
						grownEnd = 2;
					}
				} else if (grownEnd == 1) {
					// Front-to-front join: the other chain's points after its shared first point
					// are inserted at index 0 one by one, which reverses them onto the front.
					if ((pointFArray[0] - first).IsNear(0.001f)) {
						for (int i = 1; i < pointFArray2.Count; i++) {
							PointF point = pointFArray2[i];
							pointFArray.Insert(0, point);
						}
						// The loop breaks right after Remove because continuing the foreach over a
						// modified list would throw.
						this.items.Remove(pointFArray2);
						break;
					}
					if ((pointFArray[0] - last).IsNear(0.001f)) {
						// Front-to-back join: walking from the second-to-last point downward keeps
						// the other chain's original order on the front.
						for (int j = pointFArray2.Count - 2; j >= 0; j--) {
							PointF point = pointFArray2[j];
							pointFArray.Insert(0, point);
						}
						this.items.Remove(pointFArray2);
						break;
					}
				} else {
					// The back-end joins mirror the front-end ones, using Add.
					if ((pointFArray[pointFArray.Count - 1] - first).IsNear(0.001f)) {
						for (int k = 1; k < pointFArray2.Count; k++) {
							PointF point = pointFArray2[k];
							pointFArray.Add(point);
						}
						this.items.Remove(pointFArray2);
						break;
					}
					if ((pointFArray[pointFArray.Count - 1] - last).IsNear(0.001f)) {
						for (int l = pointFArray2.Count - 2; l >= 0; l--) {
							PointF point = pointFArray2[l];
							pointFArray.Add(point);
						}
						this.items.Remove(pointFArray2);
						break;
					}
				}
			}
			if (grownEnd == 0) {
				PointFArray pointFArray3 = new PointFArray();
				pointFArray3.Add(p1);
				pointFArray3.Add(p2);
				this.items.Add(pointFArray3);
			}
			GC.KeepAlive(this);
		}

		public void Move(PointF vector) {
			foreach (PointFArray pointFArray in this.items) {
				pointFArray.Move(vector);
			}
			GC.KeepAlive(this);
		}

		private List<PointFArray> items;
	}
}
