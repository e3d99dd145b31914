/*
 * Stores an ordered list of 2D points and treats it as a closed polygon, or as an open polyline
 * where a flag says so. It offers editing, cleanup of repeated, collinear and spiked vertices,
 * transforms, measures such as winding, area and bounds, and point and loop containment tests.
 * Larger operations build on these: Expend offsets the outline, DivideTriangle splits it into
 * triangles, and DivideTwist separates a self-crossing loop into simple ones. Opening, Cliping and
 * Combine subtract, intersect and unite loops by collecting edge crossings with GetCrossInfo,
 * tidying them with ReviseCrossInfo and classifying the pair in CheckOpeningGeometryType; they
 * then rebuild outlines through OpeningCross, CalculateDivide or OpeningInclude, with per-loop
 * flags recording what was applied. The TryGet methods recognise a rectangle, H shape and
 * trapezoid from edge directions and lengths, and a circle from equal turning angles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Math
{
	/// <summary>
	/// Most geometric methods read the list as a loop whose last point joins the first. Point2D is
	/// a struct, so values read from the list are copies and must be written back after a change.
	/// The GC.KeepAlive(this) calls only keep the instance reachable up to that point and never
	/// change a result.
	/// </summary>
	[Serializable]
	public class Point2DArray : IEnumerable
	{
		/// <summary>
		/// The only state. Every member reads or edits this list directly, and Clone, Copy and
		/// Add(Point2DArray) move values between instances through it. All three constructors
		/// create it, so it is never null.
		/// </summary>
		private List<Point2D> points;

		public int Count 
		{
			get
			{
				int ret = points.Count;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// The value goes straight to List&lt;T&gt;.Capacity, so setting it below Count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public int Capacity 
		{
			get
			{
				int ret = points.Capacity;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				points.Capacity = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Each element is cast to Point by the foreach, and its X and Y are copied into a Point2D
		/// while Z is dropped. The order of the PointArray is kept.
		/// </summary>
		public Point2DArray(PointArray pts)
		{
			points = new List<Point2D>();
            foreach (Point pt in pts)
            {
                Point2D pt2d;
                pt2d.X = pt.X;
                pt2d.Y = pt.Y;
                points.Add(pt2d);
            }
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Pre-sizes the list. Clone calls this with the source Count.
		/// </summary>
		public Point2DArray(int capacity)
		{
			points = new List<Point2D>(capacity);
		}

		public Point2DArray()
		{
			points=new List<Point2D>();
		}

		/// <summary>
		/// Points are returned and stored by value. Changing a field of a returned point does not
		/// alter the array until it is written back through the setter. Out-of-range indexes throw
		/// as List&lt;T&gt; does.
		/// </summary>
		public Point2D this[int index]
		{
			get
			{
				Point2D ret=points[index];
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				points[index]=value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Yields boxed Point2D values from the underlying list; GetPointArray enumerates this way
		/// with a typed variable. Editing the array during enumeration makes the List&lt;T&gt;
		/// enumerator throw.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator ret =points.GetEnumerator();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Averages the vertices rather than taking the area centroid, so vertices bunched on one
		/// side pull the result toward them. Example: (0,0),(2,0),(2,2) sum to (4,2), and dividing
		/// by 3 gives (4/3, 2/3). An empty array gives Point2D.Empty.
		/// </summary>
		public Point2D CenterPoint
		{
			get
			{
				if(Count<=0)
				{
                    Point2D retempty=Point2D.Empty;
                    GC.KeepAlive(this);
					return retempty;
				}

				int i;
				Point2D pt;
				Point2D avgPt=new Point2D();

				for(i=0;i<Count;i++) 
				{
					pt=points[i];
					avgPt+=pt;
				}

				double count = Count;
				Point2D ret=avgPt / count;
				GC.KeepAlive(this);
				return ret;
			}
		}

		public void Add(System.Drawing.PointF[] ar) 
		{
			for(int i=0;i<ar.Length;i++) 
			{
				Point2D pt =new Point2D(ar[i]);
				points.Add(pt);
			}
			GC.KeepAlive(this);
		}
		
		public void Add(System.Drawing.PointF p) 
		{
			Point2D pt = new Point2D(p);
			points.Add(pt);
			GC.KeepAlive(this);
		}

		public void Add(params Point2D[] ar) 
		{
			for(int i=0;i<ar.Length;i++) 
			{				
				points.Add(ar[i]);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Appends the other array's values. Because Point2D is a struct, later edits to either
		/// array do not reach the other.
		/// </summary>
		public void Add(Point2DArray ar) 
		{			
			points.AddRange(ar.points);
			GC.KeepAlive(this);
		}

		public void Add(Point2D p) 
		{
			points.Add(p);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Inserts ar[i] at index+i, so the block keeps its order. Example: inserting [a,b] at 1
		/// into [p,q] gives [p,a,b,q]. index may equal Count, which appends.
		/// </summary>
		public void Insert(int index,Point2D[] ar) 
		{
			for(int i=0;i<ar.Length;i++) 
			{				
				points.Insert(i+index,ar[i]);
			}
			GC.KeepAlive(this);
		}

		public void Insert(int index,Point2DArray ar) 
		{			
			points.InsertRange(index,ar.points);
			GC.KeepAlive(this);
		}

		public void Insert(int index,Point2D p) 
		{
			points.Insert(index,p);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the contents with the values of ar. Opening and Combine use this to swap in a
		/// rebuilt outline while keeping the same object in their result lists.
		/// </summary>
		public void Copy(Point2DArray ar) 
		{
			points.Clear();
			GC.KeepAlive(this);
			points.AddRange(ar.points);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			points.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks backwards so that RemoveAt only shifts points already visited. Membership goes
		/// through Contains, so a point is dropped when any point of ar is within its 0.001
		/// tolerance, not only on an exact match.
		/// </summary>
		public void ExceptWith(Point2DArray ar) 
		{
			for(int i=points.Count - 1;i>=0;i--) 
			{
				Point2D pt=points[i];
				if(ar.Contains(pt)) 
				{
					points.RemoveAt(i);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Compares by tolerance: the result is true when the difference to some stored point
		/// passes IsNear(0.001). An empty array returns false.
		/// </summary>
		public bool Contains(Point2D point) 
		{
			foreach(Point2D pt in points) 
			{
				Point2D d = pt - point;
				if(d.IsNear(0.001)) 
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		public void TrimExcess() 
		{
			points.TrimExcess();
			GC.KeepAlive(this);
		}

		public void RemoveAt(int index)
		{
			points.RemoveAt(index);
			GC.KeepAlive(this);
		}

		public void RemoveRange(int index,int count)
		{
			points.RemoveRange(index,count);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Uses exact equality through the == operator, unlike RemoveContinueNearPoint. After a
		/// removal, i is set back so that the loop increment revisits the same index, which now
		/// holds the next point; [a,a,a,b] collapses to [a,b]. The closing test then drops the last
		/// point once if it equals the first.
		/// </summary>
		public void RemoveContinueSamePoint(bool loop) 
		{
			for(int i=1;i<this.points.Count;i++) 
			{
				Point2D pp=points[i];
				int ipp=i-1;
				if(points[ipp]==pp) 
				{
					points.RemoveAt(i);
					i=ipp;
				}
			}

			if(this.points.Count>1) 
			{
				Point2D lp= this.points[this.points.Count-1];
				if(this.points[0]==lp) 
				{
					this.points.RemoveAt(this.points.Count-1);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A removal leaves i on the same index, so each point is compared with the last point
		/// kept, not with the one just removed. With loop true, the last point is also dropped when
		/// it lies within epsilon of the first, so a closed loop does not repeat its start. That
		/// end check runs only once.
		/// </summary>
		public void RemoveContinueNearPoint(bool loop,double epsilon) 
		{
			for(int i=1;i<this.points.Count;i++) 
			{
				Point2D pp=points[i];
				int ipp=i-1;
				Point2D n=points[ipp] - pp;
				if(n.IsNear(epsilon))
				{
					points.RemoveAt(i);
					i=ipp;
				}
			}

			if(loop && this.points.Count>1) 
			{
				Point2D lp= this.points[this.points.Count-1];
				Point2D n=this.points[0]-lp;
				if(n.IsNear(epsilon))
				{
					this.points.RemoveAt(this.points.Count-1);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same steps as the overload above with epsilon fixed at 0.001. This is the form that
		/// Opening, Combine, Expend and the crossing walkers call.
		/// </summary>
		public void RemoveContinueNearPoint(bool loop) 
		{
			for(int i=1;i<this.points.Count;i++) 
			{
				Point2D pp=points[i];
				int ipp=i-1;
				Point2D n=points[ipp] - pp;
				if(n.IsNear(0.001))
				{
					points.RemoveAt(i);
					i=ipp;
				}
			}
	
			if(loop && this.points.Count>1) 
			{
				Point2D lp= this.points[this.points.Count-1];
				Point2D n=this.points[0]-lp;
				if(n.IsNear(0.001))
				{
					this.points.RemoveAt(this.points.Count-1);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Treats the points as an open polyline, with no wrap, and uses the default tolerances.
		/// </summary>
		public void RemoveOnLinePoint() 
		{
			RemoveOnLinePoint(false,0.0,0.001);
		}

		public void RemoveOnLinePoint(bool loop) 
		{
			RemoveOnLinePoint(loop,0.0,0.001);
		}

		/// <summary>
		/// Keeps 0.001 for the coincident-point tests; vectorEpsilon only widens the direction
		/// test.
		/// </summary>
		public void RemoveOnLinePoint(bool loop,double vectorEpsilon) 
		{
			RemoveOnLinePoint(loop,vectorEpsilon,0.001);
		}

		/// <summary>
		/// Removes the middle point of each triple (sa, fi, se) when it coincides with a neighbour
		/// or the two edges point the same way (valvavan of unit vectors near 1). With loop true, se
		/// starts at 0, so the first triples wrap around through negative sa and fi.
		/// </summary>
		public void RemoveOnLinePoint(bool loop,double vectorEpsilon,double nearEpsilon) 
		{
			int th,fi,se,sa,fiIndex;
			// With loop false, the first window is (0,1,2), so the two end points are never tested
			// as middles. With loop true, se starts at 0 and sa and fi start negative.
			int i=loop ? 0 : 2;
			Point2D pt1,pt2,pt4,v1;
			double v;

			se=i;
			if(se<points.Count) 
			{
				fi=se-1;
				sa=se-2;
				while(points.Count>=3) 
				{
					// Negative offsets wrap by adding Count once. With loop true, the windows
					// (Count-2, Count-1, 0) and (Count-1, 0, 1) come first; se itself is never
					// negative.
					th = sa < 0 ? (points.Count + sa) : sa;
					fiIndex = fi < 0 ? (points.Count + fi) : fi;

					pt1 = points[th];
					pt2 = points[fiIndex];
					pt4 = points[se];

					bool remove;
					Point2D d = pt1 - pt2;
					if(d.IsNear(nearEpsilon))
					{
						remove=true;
					}
					else
					{
						Point2D x = pt4 - pt2;
						if(x.IsNear(nearEpsilon))
						{
							remove=true;
						}
						else
						{
							// Example: edges (0,0)->(1,0)->(2,0) give v1 = (-1,0) and v2 = (-1,0);
							// the valvavan is 1, so the middle point is removed. A spike back along the
							// same line gives -1 and is kept here. RemovePricklePoint handles that
							// case.
							v1 = (pt1-pt2).UnitVector();
							Point2D v2;
							v2 = (pt2 - pt4).UnitVector();
							v = Point2D.Valvavan(v1,v2);
							remove=Calc.IsNearValue(v,1.0,vectorEpsilon);
						}
					}

					// After removing fiIndex, the counters step back and then forward again. In
					// the unwrapped case the next window keeps the same first point and uses the
					// old third point as its middle. When the removed middle was a wrapped index,
					// the smaller Count makes the same negative offsets land one point earlier.
					if(remove)
					{
						points.RemoveAt(fiIndex);
						se--;
						sa--;
						fi--;
					}
					se++;
					sa++;
					fi++;
					// Ends once the third index passes the end. When nothing is removed, each
					// vertex is the middle of exactly one window, or every vertex except the two
					// ends for an open polyline.
					if(se>=points.Count)
					{
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Repeats whole passes until one removes nothing, because removing a spike can leave its
		/// neighbours collinear or form a new spike. Each pass first runs RemoveOnLinePoint with
		/// 0.001 tolerances. In the window walk, the middle point is dropped only when IsParallelXY
		/// reports the two edges parallel and also leaves def true.
		/// </summary>
		public void RemovePricklePoint(bool loop) 
		{			
			int th,fi,se,sa,fiIndex;

			int i=loop ? 0 : 2;
			Point2D pt1,pt2,pt4;
			Point pt1P,pt2P,pt4P,vecLine1;
			bool def=false;
			bool isOn;
			
			do
			{
				this.RemoveOnLinePoint(loop, 0.0, 0.001);
				if(this.Count<3) 
				{
					break;
				}

				isOn=false;

				// The window walk matches RemoveOnLinePoint: se starts at 0 with loop true and at
				// 2 otherwise, and a pass ends once se reaches Count.
				se=i;
				if(se>=points.Count)
				{
					break;
				}
				fi=se-1;
				sa=se-2;
				while(points.Count>=3) 
				{
					th = sa < 0 ? (points.Count + sa) : sa;
					fiIndex = fi < 0 ? (points.Count + fi) : fi;

					pt1 = this[th];
					pt1P=new Point(pt1.X,pt1.Y,0.0);

					pt2 = this[fiIndex];
					pt2P=new Point(pt2.X,pt2.Y,0.0);

					pt4 = this[se];
					pt4P=new Point(pt4.X,pt4.Y,0.0);
					
					vecLine1=pt4P-pt2P;
					if (Point.IsParallelXY(pt2P - pt1P, vecLine1, ref def) && def)
					{
						this.points.RemoveAt(fiIndex);
						GC.KeepAlive(this);
						isOn=true;
						se--;
						sa--;
						fi--;
					}
					se++;
					sa++;
					fi++;
					if(se>=points.Count)
					{
						break;
					}
				}
			}while(isOn);
		}

		/// <summary>
		/// Builds an outline offset by offset along each edge's Vertical(); the array itself is not
		/// changed. It works on a clone with near duplicates removed and returns an empty array for
		/// fewer than 2 points (open) or 3 (closed). Each output vertex is where the shifted
		/// previous edge meets the shifted next edge. A closed loop of n points gives n points, and
		/// an open one gives n too, because its first and last points are the shifted end points.
		/// </summary>
		public Point2DArray Expend(bool closed,double offset) 
		{
			Point2DArray clonP=Clone();
			clonP.RemoveContinueNearPoint(closed);
			Point2DArray retP;
			int si,ne,i,n,c;
			Point2D v3;
			// Winding is taken from the original points, not from the cleaned clone. For closed
			// loops it decides below whether the perpendiculars are flipped, so both windings
			// offset to the same side of the outline.
			bool clockwise=this.IsClockwise();
			
			retP=new Point2DArray();

			// For an open polyline the loop skips both end points. They are added instead when
			// i==si (prevStart) and when i==ne-1 (nextEnd).
			si=0;
			ne=clonP.Count;
			if(!closed) 
			{
				si=1;
				ne=ne-1;
			}

			if(clonP.Count < (!closed ? 2 : 3))
			{
				GC.KeepAlive(this);
				return retP;
			}
			// Only an open polyline can reach this, since a closed one needs 3 points. Both ends
			// shift by the same perpendicular.
			if(clonP.Count==2)
			{
				Point2D vec2 = clonP[1] - clonP[0];
				Point2D vertical = vec2.Vertical();
				Point2D startOffset = clonP[0] + vertical * offset;
				retP.points.Add(startOffset);
				GC.KeepAlive(retP);
				Point2D endOffset = clonP[1] + vertical * offset;
				retP.points.Add(endOffset);
				GC.KeepAlive(retP);
			}
			else
			{
				for(i=si;i<ne;i++) 
				{
					// The wrap only matters for closed loops; for open ones si and ne keep i
					// between 1 and Count-2.
					if(i==0)
						n=clonP.Count-1;
					else
						n=i-1;
					if(i==clonP.Count-1)
						c=0;
					else
						c=i+1;

					Point2D prevVec = clonP[i] - clonP[n];
					Point2D prevVertical = prevVec.Vertical();
					Point2D nextVec = clonP[c] - clonP[i];
					Point2D nextVertical = nextVec.Vertical();
					if (closed && clockwise)
					{
						prevVertical.Reverse();
						nextVertical.Reverse();
					}
					Point2D prevStart = clonP[n] + prevVertical * offset;
					Point2D prevEnd = clonP[i] + prevVertical * offset;
					Point2D nextStart = clonP[i] + nextVertical * offset;
					Point2D nextEnd = clonP[c] + nextVertical * offset;
					
					if((!closed) && i==si) 
					{
						retP.points.Add(prevStart);
						GC.KeepAlive(retP);
					}

					Point crossPoint = new Point();

					Point p2P=nextEnd.op_Implicit();
					Point p1P=nextStart.op_Implicit();
					Point cp1=prevEnd.op_Implicit();
					// When the two shifted edges do not cross, as for parallel edges, the shifted
					// end of the previous edge is used instead.
					if(Line.GetCrossPointXY(prevStart.op_Implicit(),cp1,p1P,p2P,ref crossPoint))
					{
						v3.X=crossPoint.X;
						v3.Y=crossPoint.Y;
						retP.points.Add(v3);
						GC.KeepAlive(retP);
					}
					else
					{						
						retP.points.Add(prevEnd);
						GC.KeepAlive(retP);
					}

					if((!closed && i==ne-1)) 
					{
						retP.points.Add(nextEnd);
						GC.KeepAlive(retP);
					}
				}
			}

			GC.KeepAlive(this);
			return retP;
		}

		public Point2DArray Expend(double offset) 
		{			
			return Expend(true,offset);
		}
		
		/// <summary>
		/// Each point is read, changed by its own Reverse and written back. Without the write-back
		/// the list would keep the old struct values.
		/// </summary>
		public void Reverse(bool x,bool y) 
		{
			for(int i=0;i<points.Count;i++) 
			{
				Point2D pt=points[i];
				pt.Reverse(x,y);
				points[i]=pt;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reverses the vertex order, which flips the result of IsClockwise. Opening, Combine and
		/// DivideTwist reverse the list this way to set a loop's winding.
		/// </summary>
		public void Reverse() 
		{
			points.Reverse();
			GC.KeepAlive(this);
		}

		public Point2D[] ToArray() 
		{
			Point2D[] ret=points.ToArray();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// PointF holds float, so coordinates lose any precision beyond float.
		/// </summary>
		public PointF[] ToPointFArray() 
		{
			List<PointF> ar=new List<PointF>();
			PointF pt;
			foreach(Point2D pt2 in points) 
			{
				pt=pt2.op_Implicit();
				ar.Add(pt);
			}
			PointF[] ret=ar.ToArray();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Starts from a copy of points[0] and folds every later point into it with Maximize; the
		/// stored points are not changed. An empty array gives Point2D.Empty.
		/// </summary>
		public Point2D Maximum()
		{
			if(points.Count<=0)
			{
				Point2D retempty=Point2D.Empty;
				GC.KeepAlive(this);
				return retempty;
			}

			Point2D ret=points[0];
			Point2D n;
			for(int i=1;i<points.Count;i++)
			{
				n=points[i];
				ret.Maximize(n);
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Mirror of Maximum using Minimize.
		/// </summary>
		public Point2D Minimum()
		{
			if(points.Count<=0)
			{
				Point2D retempty=Point2D.Empty;
				GC.KeepAlive(this);
				return retempty;
			}

			Point2D ret=points[0];
			Point2D n;
			for(int i=1;i<points.Count;i++)
			{
				n=points[i];
				ret.Minimize(n);
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// The translated value must be stored back, since the list holds struct copies.
		/// </summary>
		public void Move(Point2D vector) 
		{
			for(int i=0;i<points.Count;i++) 
			{
				Point2D n = points[i] + vector;
				points[i]=n;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Every point is turned by Point2D.Rotate and written back, so all points turn about the
		/// centre that Rotate uses, not about CenterPoint.
		/// </summary>
		public void Rotate(double angle) 
		{

			for(int i=0;i<points.Count;i++) 
			{
				Point2D n=points[i];
				n.Rotate(angle);
				points[i]=n;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each point is multiplied directly, so the outline scales about the origin rather than
		/// about CenterPoint.
		/// </summary>
		public void Scale(double scale) 
		{
			for(int i=0;i<points.Count;i++) 
			{
				Point2D n = points[i] * scale;
				points[i]=n;
			}
			GC.KeepAlive(this);
		}

		[System.Runtime.CompilerServices.SpecialName]
		// 拡大縮小した複製を返す (*= もこれで使える)
		public static Point2DArray operator *(Point2DArray ary, double s)
		{
			Point2DArray result = ary.Clone();
			result.op_MultiplicationAssignment(s);
			return result;
		}

		/// <summary>
		/// Scales this array in place through Scale. The * operator above calls it on a clone, so
		/// its operand is left unchanged.
		/// </summary>
		public void op_MultiplicationAssignment(double s)
		{
			Scale(s);
		}

		/// <summary>
		/// Copies the values into a new list sized to Count. Since Point2D is a struct, the clone
		/// and the source never share points.
		/// </summary>
		public Point2DArray Clone() 
		{
			Point2DArray ret=new Point2DArray(Count);
			ret.points.AddRange(this.points);
			GC.KeepAlive(ret);
			return ret;
		}

		/// <summary>
		/// Sums the signed turn at each vertex. The first turn is measured from the closing edge
		/// (second last to last point) into the edge that ends at points[0], and every difference
		/// is wrapped into [-π, π]. A simple loop totals about +2π or -2π, and a negative total
		/// reads as clockwise when y points up. Example: (0,0),(1,0),(1,1),(0,1) turns +π/2 four
		/// times, totals 2π and returns false. Fewer than 3 points return false.
		/// </summary>
		public bool IsClockwise() 
		{
			if(points.Count<3) 
			{
				GC.KeepAlive(this);
				return false;
			}

			int i;
			Point2D pt;
			double angle;
			double a,lastA;
			double b=0.0;
			double preX=points[points.Count-2].X;
			double preY=points[points.Count-2].Y;
			pt=points[points.Count-1];
            lastA = System.Math.Atan2(pt.Y - preY, pt.X - preX);
			preX=pt.X;
			preY=pt.Y;


			// A repeated point gives Atan2(0,0), which is 0, as a false direction and adds
			// spurious turns. Opening and Combine remove near duplicates from a loop before
			// calling this.
			for(i=0;i<points.Count;i++) 
			{
				pt=points[i];
				a= System.Math.Atan2(pt.Y - preY, pt.X - preX);
				angle=a - lastA;
				if(angle>System.Math.PI)
				{
					angle=angle-(2*System.Math.PI);
				}
				else if(angle<-System.Math.PI)
				{
					angle=angle+(2*System.Math.PI);
				}

				b+=angle;
				
				lastA=a;
				preX=pt.X;
				preY=pt.Y;
			}
			GC.KeepAlive(this);
			return b<0.0;
		}

		/// <summary>
		/// Uses the same turn sum as IsClockwise, divided by 2π and rounded to a winding count. The
		/// square above gives 1 and its reverse gives -1. A figure eight whose lobes turn opposite
		/// ways gives about 0. Fewer than 3 points give 0.
		/// </summary>
		public int CheckClockwise() 
		{
			if(points.Count<3) 
			{
				GC.KeepAlive(this);
				return 0;
			}

			int i;
			Point2D pt;
			double angle;
			double a,lastA;
			double b=0.0;
			double preX=points[points.Count-2].X;
			double preY=points[points.Count-2].Y;
			pt=points[points.Count-1];
            lastA = System.Math.Atan2(pt.Y - preY, pt.X - preX);
			preX=pt.X;
			preY=pt.Y;


			for(i=0;i<points.Count;i++) 
			{
				pt=points[i];
				a= System.Math.Atan2(pt.Y - preY, pt.X - preX);
				angle=a - lastA;
				if(angle>System.Math.PI)
				{
					angle=angle-(2*System.Math.PI);
				}
				else if(angle<-System.Math.PI)
				{
					angle=angle+(2*System.Math.PI);
				}

				b+=angle;
				
				lastA=a;
				preX=pt.X;
				preY=pt.Y;
			}
			int ret=(int)Calc.Round(b / (2.0*System.Math.PI), 0);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Measures the angles from vertex index to its previous neighbour (n), its next neighbour
		/// (r) and p (c). r and c are lifted by 2π when they fall below n, so both count
		/// counterclockwise from the previous neighbour. The result is true when p lies further
		/// round than the next neighbour; for a counterclockwise loop that is the sector on the
		/// interior side of the vertex. Example: at index 0 of the square (0,0),(1,0),(1,1),(0,1),
		/// n=π/2 and r=2π; p=(0.5,0.5) gives c=π/4+2π, so true, and p=(-1,-1) gives 1.25π, so
		/// false.
		/// </summary>
		public bool IsLeft(int index,Point2D p) 
		{
			int il;
			int ir;
			double n;
			double r;
			double x,y;

			il=index-1;
			ir=index+1;
			if(il<0)
				il=this.points.Count-1;
			if(ir>=points.Count)
				ir=0;

			Point2D pti=this.points[il];
			Point2D ptj=points[index];
			Point2D ptk=points[ir];

			x=ptj.X;
			y=ptj.Y;

            n = System.Math.Atan2(pti.Y - y, pti.X - x);
            r = System.Math.Atan2(ptk.Y - y, ptk.X - x);
            double c = System.Math.Atan2(p.Y - y, p.X - x);

			if(r<n) 
			{
				r=r+2.0*System.Math.PI;
			}

			if(c<n) 
			{
				c=c+2.0*System.Math.PI;
			}
			GC.KeepAlive(this);
			return c>r;
		}

		/// <summary>
		/// Tests whether the segment from points[index1] to point crosses any edge of the loop
		/// other than the two that meet at index1. Coordinates are rotated so that the segment runs
		/// along +x from 0 to its length; sinP and cosP hold the segment's unit x and y components.
		/// An edge counts when its end y values are not both clearly on one side (beyond ±0.001)
		/// and the interpolated crossing x falls within the segment, with 0.001 slack at both ends.
		/// Fewer than 2 points give false.
		/// </summary>
		public bool IsCross(int index1, Point2D point) 
		{
			if(points.Count<2) 
			{
				GC.KeepAlive(this);
				return false;
			}
			int i;
			int il,ir;
			
            Point2D vec2 = point;
            vec2 -= points[index1];


            double vec2XYLength = vec2.Length();
            double sinP = vec2.X / vec2XYLength;
            double cosP = vec2.Y / vec2XYLength;

            Point2D ptk1;
            Point2D ptk2;

            Point2D line2Vec;
            il = points.Count - 1;
            line2Vec = points[il];            
            line2Vec -= points[index1];

			ptk2 = new Point2D();
			ptk1 = new Point2D();
			
            double iy, ix;
            iy = line2Vec.Y;
            ix = line2Vec.X;

            ptk2.X = ix * sinP + iy * cosP;
            ptk2.Y = iy * sinP - ix * cosP;    
            // ptk2 carries the previous vertex in the rotated frame and starts from the last
            // point, so edge (Count-1, 0) is tested first; il is that previous index.
            for (i = 0; i < points.Count; i++)
            {
                ir = i - 1;
                il = ir;
                if (ir < 0)
                    il = points.Count - 1;

                Point2D line2Point = points[i];
                line2Point -= this.points[index1];

                double numt2 = line2Point.Y;
                double numt1 = line2Point.X;

				ptk1.X=numt1*sinP+numt2*cosP;
                double numt4 = numt2 * sinP - numt1 * cosP;
				ptk1.Y=numt4;

				// Edges that start or end at index1 share the segment's start point and would
				// always touch it, so they are skipped.
				if(index1!=i && index1!=il)
				{
					double y1 = ptk2.Y;
					double y2 = numt4;
					if ((y1 > -0.001 && y2 < 0.001) || (y1 < 0.001 && y2 > -0.001))
					{
						double x1 = ptk2.X;
						double x2 = ptk1.X;
						// An edge parallel to the segment makes y2-y1 zero, so crossX becomes
						// infinite or NaN and fails the range test below.
						double crossX = x1 - (x2 - x1) * (y1 / (y2 - y1));

						if(crossX>-0.001 && crossX<(vec2XYLength+0.001))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
				ptk2=ptk1;
			}
			return false;
		}

		/// <summary>
		/// Even-odd test. A ray is cast from p toward +x, and the result is true for an odd number
		/// of counted crossings. A bounding box check with a 0.001 margin rejects far points first.
		/// Spatial(Point2D) uses the same ray but reports InSide for any non-zero signed count, so
		/// the two differ on regions wound twice: there the count is 2, Spatial says InSide and
		/// this returns false.
		/// </summary>
		public bool AlternateContains(Point2D p) 
		{
			if(this.points.Count==0) 
			{
				GC.KeepAlive(this);
				return false;
			}
			int i;
			Point p1,p2;
			double minX,maxX,minY,maxY;
			double x,y;
			minX=points[0].X;
			maxX=points[0].X;
			minY=points[0].Y;
			maxY=points[0].Y;
			for(i=1;i<points.Count;i++) 
			{
				if(minX>points[i].X)
					minX=points[i].X;
				if(minY>points[i].Y)
					minY=points[i].Y;
				if(maxX<points[i].X)
					maxX=points[i].X;
				if(maxY<points[i].Y)
					maxY=points[i].Y;
			}
			x=p.X;
			if(x<minX-0.001 || x>maxX+0.001) 
			{
				GC.KeepAlive(this);
				return false;
			}
			y=p.Y;
			if(y<minY-0.001 || y>maxY+0.001) 
			{
				GC.KeepAlive(this);
				return false;
			}

			Point vec2=new Point(x,y,0.0);

			int cross=0;
			int k;

			int nextIndex;

			for(k=0;k<this.Count;k++) 
			{
				if(k==this.Count-1)
					nextIndex=0;
				else
					nextIndex=k+1;

				p1.X=this[k].X;
				p1.Y=this[k].Y;
				p1.Z=0.0;

				p2.X=this[nextIndex].X;
				p2.Y=this[nextIndex].Y;
				p2.Z=0.0;

				Point np=vec2 + Point.XVector;

				var vec1=new Point();
				if(Line.GetCrossPointXY(p1,p2,vec2,np,ref vec1) && vec1.X>vec2.X) 
				{
					// A crossing at a shared vertex must count correctly. A hit at an edge's end
					// (p2) counts only if the edge runs upward, and a hit at its start (p1) only
					// if it runs downward. A vertex passed straight through therefore counts once,
					// a peak twice and a valley not at all, which keeps the parity right.
					bool isO = p2.Y - p1.Y >= 0.0;
					bool isCount;
					if(Calc.IsNearValue(vec1.Y,p2.Y,0.001)) 
                    {
						isCount=isO;
					}
					else if(Calc.IsNearValue(vec1.Y,p1.Y,0.001))
					{
						isCount=!isO;
					}
					else
					{
                        double v = Line.GetProjectInterpolaterXY(p1, p2, vec1);
						isCount = 0.0 < v && v < 1.0;
                    }
					if(!isCount)
					{
						continue;
					}

                    if (isO)
					{
						cross++;
					}
					else 
					{
						cross--;
					}					
				}
			}
			GC.KeepAlive(this);
			// The & 1 test reads parity correctly for negative counts too, since in two's
			// complement -1 & 1 is 1.
			return (cross & 1)!=0; 
		}


		/// <summary>
		/// Triangulates the loop by ear clipping and returns vertex indices in threes. The indices
		/// refer to the original points and are stored as short, so the array must hold at most
		/// 32767 points. The method keeps a working list of remaining indices and asks
		/// CanDivideTriangle about the window starting at k: 1 emits the triangle (k, k+1, k+2) and
		/// removes its middle, -1 removes a degenerate middle without a triangle, and 0 moves on.
		/// Passes repeat while the last pass emitted a triangle, and stop once fewer than 3 indices
		/// remain.
		/// </summary>
		public List<short> DivideTriangle() 
		{
			int i,j,k;
			List<short> retIndexList=new List<short>();
			List<short> pointIndices=new List<short>(points.Count);

			for(i=0;i<this.points.Count;i++) 
			{
				pointIndices.Add((short)i);
			}

			bool isLoop=true;

			if(pointIndices.Count<3)
			{
				GC.KeepAlive(this);
				return retIndexList;
			}


			while(isLoop) 
			{
				isLoop=false;


				for(k=0;k<pointIndices.Count;k++) 
				{
					j=k+1;
					i=k+2;
					int r=this.CanDivideTriangle(k,pointIndices);

					if(r==1) 
					{
						int ii,jj;
						ii=j;
						jj=i;
						if(j>=pointIndices.Count)
							ii=j-pointIndices.Count;
						if(i>=pointIndices.Count)
							jj=i-pointIndices.Count;


						short index1,index2,index3;

						index1=pointIndices[k];
						index2=pointIndices[ii];
						index3=pointIndices[jj];

						retIndexList.Add(index1);
						retIndexList.Add(index2);
						retIndexList.Add(index3);

						pointIndices.RemoveAt(ii);


						if(pointIndices.Count<3) 
						{
							break;
						}
						// After the middle is removed, k steps back so that the increment retries
						// the same start with its new middle. If the removed slot lay before k
						// because the window wrapped, everything after it shifted down, so k steps
						// back once more.
						k--;
						i--;
						j--;
						if(ii<k) 
						{
							k--;
							i--;
							j--;
						}

						isLoop=true;
					}
					else if(r==-1) 
					{
						int ii;
						ii=j;
						if(j>=pointIndices.Count)
							ii=j-pointIndices.Count;

						pointIndices.RemoveAt(ii);

						if(pointIndices.Count<3) 
						{
							break;
						}
						k--;
						i--;
						j--;
						if(ii<k) 
						{
							k--;
							i--;
							j--;
						}					
					}
				}

				if(pointIndices.Count<3) 
				{
					break;
				}
			} 
			GC.KeepAlive(this);
			return retIndexList;
		}

		/// <summary>
		/// Classifies the window base, mid, end taken from consecutive remaining indices, in a
		/// frame with base at the origin and end on +x at distance length. The result is -1 when
		/// base and end coincide or mid is within 0.001 of their line. It is 0 when mid has
		/// positive y (the left side when y points up) or another remaining edge reaches into the
		/// triangle, and 1 otherwise. Ears are therefore accepted only where the loop turns left,
		/// as the convex vertices of a counterclockwise loop do.
		/// </summary>
		private int CanDivideTriangle(int index,List<short> pointIndices)
		{
			if(pointIndices.Count<3)
			{
				GC.KeepAlive(this);
				return 0;
			}

			int index1=index+1;
			int index2=index+2;
			if(index1>=pointIndices.Count)
				index1=index1-pointIndices.Count;
			if(index2>=pointIndices.Count)
				index2=index2-pointIndices.Count;

			Point2D basePt=points[pointIndices[index]];
			Point2D midPt=points[pointIndices[index1]];
			Point2D endPt=points[pointIndices[index2]];

			Point2D d=basePt-endPt;
			if(d.IsNear(0.001))
			{
				GC.KeepAlive(this);
				return -1;
			}

			Point2D vec=endPt-basePt;
			double length=vec.Length();
			double cos=vec.X/length;
			double sin=vec.Y/length;

			vec=midPt-basePt;
			Point2D mid;
			mid.X=vec.Y*sin+vec.X*cos;
			mid.Y=vec.Y*cos-vec.X*sin;
			Point2D end;
			end.X=length;
			end.Y=0.0;

			if(mid.Y>=0.001)
			{
				GC.KeepAlive(this);
				return 0;
			}
			// mid lies within ±0.001 of the base–end line, so it adds no area and can be dropped.
			if(mid.Y>-0.001)
			{
				return -1;
			}

			// normal1 and normal2 are the sides base→mid and mid→end turned by +90° in the rotated
			// frame. Below, a Valvavan above 0.001 with one of them decides whether an edge that
			// meets the base line at a triangle corner heads into the triangle.
			Point2D normal1;
			normal1.X=-mid.Y;
			normal1.Y=mid.X;
			Point2D normal2;
			normal2.X=mid.Y;
			normal2.Y=end.X-mid.X;

			// Walks the Count-2 remaining edges from end round to the edge that arrives at base,
			// each in the same rotated frame. Any edge that enters the triangle makes the window
			// not an ear.
			int count=pointIndices.Count-2;
			Point2D prev=end;
			int e=index+3;
			for(int k=0;k<count;k++,e++)
			{
				if(e>=pointIndices.Count)
					e=e-pointIndices.Count;

				vec=points[pointIndices[e]]-basePt;
				Point2D cur;
				cur.X=vec.Y*sin+vec.X*cos;
				cur.Y=vec.Y*cos-vec.X*sin;

				double y1=prev.Y;
				double y2=cur.Y;
				bool isHit=false;
				// Only an edge with an end clearly below the axis (at or beyond -0.001) can enter
				// the triangle, which lies on the negative-y side.
				if(!(y1>-0.001) || !(y2>-0.001))
				{
					// Both ends are at or below the axis, so the edge can only meet the base line
					// at an end lying on it. That end is tested against the span, and near a
					// corner the other end decides through the side's normal.
					if(y1<0.001 && y2<0.001)
					{
						if(y1>-0.001)
						{
							double px=prev.X;
							if(px>=0.001 && px<=length-0.001)
							{
								isHit=true;
							}
							else if(px>-0.001 && px<length+0.001)
							{
								if(px<=0.001)
									isHit=Point2D.Valvavan(normal1,cur)>0.001;
								else
									isHit=Point2D.Valvavan(normal2,cur-end)>0.001;
							}
						}
						else if(y2>-0.001)
						{
							double cx=cur.X;
							if(cx>=0.001 && cx<=length-0.001)
							{
								isHit=true;
							}
							else if(cx>-0.001 && cx<length+0.001)
							{
								if(cx<=0.001)
									isHit=Point2D.Valvavan(normal1,prev)>0.001;
								else
									isHit=Point2D.Valvavan(normal2,prev-end)>0.001;
							}
						}
					}
					else
					{
						// The ends are on opposite sides. The crossing with the axis is
						// interpolated and tested against the open span (0.001, length-0.001).
						// Near a corner, the end below the axis decides through the side's normal.
						double crossX=prev.X-(cur.X-prev.X)*(y1/(y2-y1));
						if(crossX>=0.001 && crossX<=length-0.001)
						{
							isHit=true;
						}
						else if(crossX>-0.001 && crossX<length+0.001)
						{
							if(crossX<=0.001)
							{
								if(y1<0.0)
									isHit=Point2D.Valvavan(normal1,prev)>0.001;
								else
									isHit=Point2D.Valvavan(normal1,cur)>0.001;
							}
							else if(y1<0.0)
							{
								isHit=Point2D.Valvavan(normal2,prev-end)>0.001;
							}
							else
							{
								isHit=Point2D.Valvavan(normal2,cur-end)>0.001;
							}
						}
					}
				}
				if(isHit)
				{
					GC.KeepAlive(this);
					return 0;
				}
				prev=cur;
			}
			// Reached only when no other remaining edge enters the triangle.
			return 1;
		}

		/// <summary>
		/// Builds a next-index link for each point, starting as i to i+1 with wrap. Two edges that
		/// retrace the same segment in opposite directions (i→x and j→k with points[i]≈points[k]
		/// and points[x]≈points[j]) are both cut to -1. The points before them are relinked to jump
		/// across: i-1 now leads to k and j-1 to x. A loop joined to a hole by a doubled slit, as
		/// OpeningInclude builds, thereby splits into separate link cycles for
		/// GetOpeningBoundaries. If every link was cut, the plain sequence is restored.
		/// </summary>
		public List<short> GetEndIndexOfLine() 
		{
			List<short> ar=new List<short>(points.Count);
			int i,j;

			for(i=0;i<points.Count;i++) 
			{
				ar.Add(i+1<points.Count ? ((short)(i+1)) : (short)(0));
			}

			for(i=0;i<points.Count;i++) 
			{
				if(ar[i]<0)
					continue;
				int k;
				int x=ar[i];
				int j2=i+2-1;
				for(j=j2;j<points.Count;j++) 
				{
					if(ar[j]<0)
						continue;
					k=ar[j];
                    Point2D pt1 = points[k];
					Point2D s1= points[i] - pt1;
					if(s1.IsNear(0.001))
					{
                        Point2D pt3 = points[j];
						Point2D s2 = points[x] - pt3;							
						if(s2.IsNear(0.001))
						{
							ar[i]=-1;
							ar[j]=-1;
							int r=i-1 < 0 ? (points.Count-1) : i-1;
							if(ar[r]>=0)
								ar[r]=(short)k;
							r=j-1 < 0 ? (points.Count-1) : j-1;
							if(ar[r]>=0)
								ar[r]=(short)x;							
							break;
						}
					}										
				}
			}
			bool end=true;
			for(i=0;i<points.Count;i++) 
			{
				if(ar[i]>=0)
				{
					end=false;
					break;
				}
			}

			if(end)
			{
				for(i=0;i<points.Count;i++) 
				{
					ar[i]=(i+1<points.Count ? (short)(i+1) : (short)(0));
				}
			}
            GC.KeepAlive(this);
            return ar;
		}

		/// <summary>
		/// Classifies the loop pts against this loop. With no boundary crossings, the result is
		/// InSide unless some point of pts is outside this loop and not on its boundary, which
		/// gives OutSide; any crossing gives InSide|OutSide. OnLine is added when an edge of this
		/// overlaps an edge of pts along a line. OnEdge is added when any two vertices lie within
		/// epsilon.
		/// </summary>
		public SpatialResult Spatial(Point2DArray pts,double epsilon) 
		{
			SpatialResult retR;

			// This is the same crossing search that CheckOpeningGeometryType uses. Without
			// crossings, testing the points of pts one by one settles the containment.
			if(GetCrossInfo(pts).Count==0)
			{
				retR=SpatialResult.InSide;
				foreach(Point2D p in pts)
				{
					var spatialResult = this.Spatial(p, epsilon);
					if((spatialResult & SpatialResult.OnLine)==0 && (spatialResult & SpatialResult.OutSide)!=0) 
					{
						retR=SpatialResult.OutSide;
						break;
					}
				}
			}
			else
			{
				retR=SpatialResult.InSide | SpatialResult.OutSide;
			}

			// Zero-length edges are skipped on both sides. Collinearity is checked both ways, by
			// testing whether an endpoint of either edge passes IsOnLineXY against the other edge.
			for(int i=0;i<this.Count;i++)
			{
				int j,k;

				if((retR & SpatialResult.OnLine)!=0)
					break;

				j=i+1;
				j=j!=Count ? j : 0;
				var p1=this[i];
				var p2 = this[j];
				var pd = p1 - p2;
				if(pd.IsNear(0.001))
				{
					continue;
				}

				for(k=0;k<pts.Count;k++)
				{
					int l;						
					l=k+1;
					l=l!=pts.Count ? l : 0;

					var p3 = pts[k];
					var p4 = pts[l];
					var pa=p3 - p4;
					if(pa.IsNear(0.001))
					{
						continue;
					}

					var d=(p4 - p3).UnitVector();
					// The edge vectors are normalised, so this valvavan is near 1 only for
					// parallel edges. The collinearity test below runs only then.
					if(Calc.IsNearValue(System.Math.Abs(Point2D.Valvavan((p2 - p1).UnitVector(),d)),1.0)) 
					{
						Point p11,p22,p33,p44;

						p11=p3.op_Implicit();
						p22=p4.op_Implicit();
						p33=p1.op_Implicit();
						p44=p2.op_Implicit();
						bool b1=Line.IsOnLineXY(p11,p22,p33,epsilon);
						bool b2=Line.IsOnLineXY(p11,p22,p44,epsilon);
						bool b3=Line.IsOnLineXY(p33,p44,p11,epsilon);
						bool b4=Line.IsOnLineXY(p33,p44,p22,epsilon);

						if(b1 || b2 || b3 || b4)
						{
							retR=retR | SpatialResult.OnLine;
							break;
						}
					}
				}
			}

			// Each vertex of this loop is compared with every vertex of pts; one coincidence
			// within epsilon sets OnEdge.
			for(int i=0;i<this.Count;i++)
			{
				if((retR & SpatialResult.OnEdge)!=0)
					break;
				for(int j=0;j<pts.Count;j++)
				{
					var d=this[i] - pts[j];
					if(d.IsNear(epsilon))
					{
						retR=retR | SpatialResult.OnEdge;
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return retR;
		}

		public SpatialResult Spatial(Point2DArray pts) 
		{
			return Spatial(pts,0.001);
		}

		/// <summary>
		/// Returns flags rather than a bool. OnLine is set when p lies on some edge within epsilon,
		/// and OnEdge when it is within epsilon of some vertex. Exactly one of InSide or OutSide
		/// then comes from a signed ray count toward +x, using the non-zero rule. A boundary point
		/// can therefore carry OnLine together with InSide or OutSide, and callers mask out OnLine
		/// before treating OutSide as outside. A point outside the bounding box widened by epsilon
		/// returns OutSide alone, and an empty array returns None.
		/// </summary>
		public SpatialResult Spatial(Point2D p,double epsilon)
		{
			int i,k;
			SpatialResult ret=SpatialResult.None;
			int cross=0;

			if(points.Count==0) 
			{
				GC.KeepAlive(this);
				return SpatialResult.None;
			}


			int nextIndex;
			Point p1,p2;
			bool dir;
			double minX,maxX,minY,maxY;
			minX=points[0].X;
			minY=points[0].Y;
			maxX=points[0].X;
			maxY=points[0].Y;
			for(i=1;i<points.Count;i++) 
			{
				if(points[i].X<minX) 
				{
					minX=points[i].X;
				}
				if(points[i].Y<minY) 
				{
					minY=points[i].Y;
				}
				if(points[i].X>maxX) 
				{
					maxX=points[i].X;
				}
				if(points[i].Y>maxY) 
				{
					maxY=points[i].Y;
				}
			}
			double x,y;

			x=p.X;
			if(x<=minX-epsilon || x>=maxX+epsilon) 
			{
				GC.KeepAlive(this);
				return SpatialResult.OutSide;
			}
			y=p.Y;
			if(y<=minY-epsilon || y>=maxY+epsilon) 
			{
				GC.KeepAlive(this);
				return SpatialResult.OutSide;
			}

			Point vec2=new Point(x,y,0.0);

			for(k=0;k<this.Count;k++) 
			{
				if(k==this.Count-1)
					nextIndex=0;
				else
					nextIndex=k+1;

				p1.X=this[k].X;
				p1.Y=this[k].Y;
				p1.Z=0.0;

				p2.X=this[nextIndex].X;
				p2.Y=this[nextIndex].Y;
				p2.Z=0.0;

				if((ret & SpatialResult.OnLine)==0)
				{
					if(Line.IsOnLineXY(p1,p2,vec2,epsilon))
					{
						ret=ret | SpatialResult.OnLine;
					}
				}

				if((ret & SpatialResult.OnEdge)==0) 
				{
					var vec1 = vec2 - p1;
					var vec2vec2=vec2-p2;
					if(vec1.IsNearXY(epsilon) || vec2vec2.IsNearXY(epsilon)) 
					{
						ret=ret | SpatialResult.OnEdge;
					}
				}

				Point np=vec2 + Point.XVector;

				var tcP=new Point();
				// Vertex hits use the same up/down rule as AlternateContains, but here each
				// counted crossing adds +1 or -1 by edge direction.
				if(Line.GetCrossPointXY(p1,p2,vec2,np,ref tcP) && tcP.X-vec2.X>0.0) 
				{
					var dirVec=p2 - p1;
					dir=(dirVec.Y>=0.0);
					bool isCount;
					if(Calc.IsNearValue(tcP.Y,p2.Y,epsilon))
					{
						isCount=dir;
					}
					else if(Calc.IsNearValue(tcP.Y,p1.Y,epsilon))
					{
						isCount=!dir;
					}
					else 
					{
                        var value = Line.GetProjectInterpolaterXY(p1, p2, tcP);
						isCount = 0.0 < value && value < 1.0;
					}
					if(!isCount)
					{
						continue;
					}
					if(dir)
						cross++;
					else
						cross--;
				}
			}
			// Non-zero rule: a region wound twice leaves cross at 2 and counts as inside.
			if(cross!=0) 
			{
				ret=ret | SpatialResult.InSide;
			}
			else
			{
				ret=ret | SpatialResult.OutSide;
			}

			GC.KeepAlive(this);
			return ret;
		}

		public SpatialResult Spatial(Point2D p) 
		{
			return Spatial(p,0.001);
		}


		/// <summary>
		/// Bounding box as a float RectangleF, with Location at the minimum corner and Width and
		/// Height as the spans. Example: (1,2) and (4,-1) give X=1, Y=-1, Width=3 and Height=3. An
		/// empty array gives RectangleF.Empty.
		/// </summary>
		public RectangleF GetRange()
		{
			if(this.points.Count<=0)
			{
				GC.KeepAlive(this);
				return RectangleF.Empty;
			}

			int i;
			RectangleF ret;  

			
			PointF min= points[0].op_Implicit();
			PointF max=points[0].op_Implicit();

			Point2D n;

			for(i=1;i<points.Count;i++)
			{
				n = points[i];
				if(min.X>(float)n.X)
				{
					n = points[i];
					min.X=(float)n.X;
				}
				n = points[i];
				if(min.Y>(float)n.Y)
				{
					n = points[i];
					min.Y=(float)n.Y;
				}
				n = points[i];
				if(max.X<(float)n.X)
				{
					n = points[i];
					max.X=(float)n.X;
				}
				n = points[i];
				if(max.Y<(float)n.Y)
				{					
					n = points[i];
					max.Y=(float)n.Y;
				}
			}
			ret=new RectangleF();
			ret.Location=min;
			ret.Width=(float)(max.X-min.X);
			ret.Height=(float)(max.Y-min.Y);		

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Fits a box with axes vector and yvector around the points. Each point's offset from
		/// CenterPoint is split by ComponentsOfVector into an x and a y amount, and minP and maxP
		/// collect the extremes. Width and Height are the spans, and Normal is the cross product of
		/// the two axes. Example: CenterPoint (5,5), axes (1,0) and (0,1), minP (-1,-2) and maxP
		/// (3,2) give Width 4, Height 4 and a centre of (6,5). An empty array returns a default
		/// Rectangle.
		/// </summary>
		public Rectangle GetRectangleIncludeVector(Point2D vector,Point2D yvector)
		{			
			Rectangle r= new Rectangle();
			
			if(points.Count<=0)
			{
				GC.KeepAlive(this);
				return r;
			}

			int i;
			Point pt1;			
			double xx,yy;
			Point maxP,minP;

			Point center = CenterPoint.op_Implicit();

			minP=Point.Empty;
			maxP=Point.Empty;		

			for(i=0;i<points.Count;i++)
			{
                Point2D point = points[i];

                Point pt2P = point.op_Implicit();
				pt1=pt2P - center;
				xx=pt1.ComponentsOfVector(vector.op_Implicit());
				yy=pt1.ComponentsOfVector(yvector.op_Implicit());
				if(minP.X>xx)
					minP.X=xx;
				if(minP.Y>yy)
					minP.Y=yy;
				if(maxP.X<xx)
					maxP.X=xx;
				if(maxP.Y<yy)
					maxP.Y=yy;				
			}

			r.Vector=vector.op_Implicit();
			r.Normal=Point.Cross(vector.op_Implicit(),yvector.op_Implicit());
			r.Width=maxP.X-minP.X;
			r.Height=maxP.Y-minP.Y;

			Point minYP,maxYP;
			Point recCenter;			
			
			Point2D x1 = yvector*maxP.Y;
			minYP = x1.op_Implicit();
			Point2D y1 = vector*maxP.X;
			maxYP = y1.op_Implicit();
			Point2D x2 = yvector*minP.Y;			
			Point2D y2 = vector*minP.X;

			// Equals center + (vector*(minP.X+maxP.X) + yvector*(minP.Y+maxP.Y)) * 0.5, so the
			// centre sits midway between the extremes along each axis.
			recCenter = ((center + maxYP + minYP) + (center + (y2.op_Implicit()) + (x2.op_Implicit()))) * 0.5;
			r.Center=recCenter;

			GC.KeepAlive(this);
			return r;
		}

		/// <summary>
		/// Picks an axis pair from the outline's own edges. Consecutive edge pairs are walked, each
		/// earlier edge against the following one with wrap at the end. The pair whose Point.Angle
		/// is closest to 90 is kept, and the search stops at a pair near 90; Angle is in degrees
		/// here, as the comparison with 90.0 shows. The first edge of that pair, normalised,
		/// becomes the x axis. The y axis becomes the x axis's perpendicular, signed to agree with
		/// the reversed second edge. Fewer than 3 points leave both ref values unchanged.
		/// </summary>
		public void GetVectorForMinumumRectangle(ref Point2D vector2D,ref Point2D yvector2D) 
		{
			if(points.Count<3) 
			{
				GC.KeepAlive(this);
				return;
			}

			Point p2,pt4;
			int i;
			double minAngle=0.0;
			Point xVector=Point.Empty;
			Point yVector=Point.Empty;
			
			Point2D pt1 = points[0];
			Point2D pt = points[1];
			
			var pt5 = pt - pt1;
			p2=pt5.op_Implicit();

            // minAngle starts at 0, so the first pair closer to 90 than 0 is taken, and later
            // pairs replace it only when strictly closer.
            for (i = 1; i < points.Count; i++)
            {
                Point2D p2Pt;
                double xxx;
                double currentAngle;

                if (i == points.Count - 1)
                {
                    Point2D ptR = points[i];
                    Point2D ptR2 = points[0];
                    p2Pt = ptR2 - ptR;
                    pt4 = p2Pt.op_Implicit();
                }
                else
                {
                    Point2D ptQ = points[i];
                    Point2D ptQ2 = points[i + 1];
                    Point2D a1 = ptQ2 - ptQ;
                    pt4 = a1.op_Implicit();
                }

                xxx = Point.Angle(p2, pt4);
                if (Calc.IsNearValue(xxx, 90.0))
                {
                    xVector = p2.UnitVector();
                    yVector = pt4;
                    break;
                }

                currentAngle = Point.Angle(p2, pt4);
                if (System.Math.Abs(90.0 - currentAngle) < System.Math.Abs(90.0 - minAngle))
                {
                    minAngle = Point.Angle(p2, pt4);
                    xVector = p2.UnitVector();
                    yVector = pt4;
                }

                p2 = pt4;
            }

			yVector.Reverse();
			yVector=yVector.UnitVector();
			
			Point pvec=xVector.Vertical();
			if(yVector.ComponentsOfVector(pvec)<0.0) 
			{
				yVector=pvec;
				yVector.Reverse();
			}
			else 
			{
				yVector=pvec;
			}

			Point v,v2;

			v = Point.YVector;
			v2 = Point.YVector;

			// When y has the smaller component along Point.YVector, the old y is negated and then
			// the two axes are swapped.
			if(yVector.ComponentsOfVector(v) < xVector.ComponentsOfVector(v2)) 
			{
				yVector.op_MultiplicationAssignment(-1.0);
				Calc.Swap(ref xVector, ref yVector);
			}
			Point2D vvv2;
			vvv2.X=xVector.X;
			vvv2.Y=xVector.Y;
			vector2D = vvv2;
			Point2D vvv3;

			vvv3.X=yVector.X;
			vvv3.Y=yVector.Y;
			yvector2D = vvv3;
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Sums |p_i × p_{i+1}| and gives each term the sign of its Z relative to the first non-zero term,
        /// which is the shoelace sum. Example: the unit square (0,0),(1,0),(1,1),(0,1) gives terms
        /// 0, 1, 1, 0 and an area of 0.5·|2| = 1. Self-overlapping loops partly cancel.
        /// </summary>
        public double GetArea()
        {
            if (points.Count < 3)
            {
                GC.KeepAlive(this);
                return 0.0;
            }
            int i;
            Point pts;
            Point ptIndex;
            double area = 0.0;
            int notI;
            Point? befVec = null;

            for (i = 0; i < points.Count; i++)
            {
                if (i < points.Count - 1)
                {
                    notI = i + 1;
                }
                else
                {
                    notI = 0;
                }

                Point2D v3 = points[notI];
                ptIndex = v3.op_Implicit();
                var v1 = points[i];
                pts = Point.Cross(v1.op_Implicit(),ptIndex);

                // Until the first non-zero term sets befVec, area is overwritten rather than
                // added. Every earlier term was zero, so nothing is lost.
                if(befVec!=null) 
                {
                    if (Point.Valvavan(befVec.Value,pts) < 0.0)
                    {
                        area -= pts.Length();
                    }
                    else
                    {
                        area += pts.Length();
                    }
                }
                else 
                {
                    if (pts.Length() > 0.0)
                        befVec=pts;
                    area=pts.Length();
                }
            }

            // The absolute value makes the result the same for either winding.
            double ar = System.Math.Abs(area) * 0.5;
		    GC.KeepAlive(this);
	        return ar;
        }

		public bool IsNear(Point2DArray pts) 
		{
			return IsNear(pts,0.001);
		}

		/// <summary>
		/// Compares two loops as the same cycle, point by point within epsilon. The counts must
		/// match. The first vertex of this that matches pts[0] fixes the offset, and then pts[k]
		/// must match this[(found+k) mod Count] for every k. Example: [a,b,c] against [b,c,a]
		/// matches from found=1, while the reversed [c,b,a] fails at its second point. Only the
		/// first match for pts[0] is tried, and two empty arrays are near.
		/// </summary>
		public bool IsNear(Point2DArray pts,double epsilon) 
		{
			if(Count!=pts.Count) 
			{
				GC.KeepAlive(this);
				return false;
			}
			if(Count==0) 
			{
				return true;
			}
			int i;
			int found=-1;
			
			Point2D pt1,pt2;

			for(i=0;i<Count;i++) 
			{
				pt1=this[i];
				var pts01 = pts[0] - pt1;
				if(pts01.IsNear(epsilon))
				{
					found=i;
					break;
				}
			}

			if(found!=-1)
			{
				int j,k;
				bool ret=true;
				k=0;
				j=found;
				while(k<pts.Count)
				{
					int nextIndex;
					// j rises by one per step and starts below Count, so it reaches Count at most
					// once and a single reset to 0 covers the wrap.
					nextIndex= j!=Count ? j : 0;
					j=nextIndex;

					pt2=this[j];
					var pts02 = pts[k] - pt2;
					if(!pts02.IsNear(epsilon))
					{
						ret=false;
						break;
					}
					k++;
					j++;
				}
				GC.KeepAlive(this);
				return ret;
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Wraps index into 0..Count-1 by adding or subtracting Count repeatedly. Example with
		/// Count 5: -7 becomes 3 and 12 becomes 2. Count must be above zero, otherwise one of the
		/// loops never ends.
		/// </summary>
		public int CorrectIndexByLoop(int index) 
		{
			while(index<0)
			{
				index+=Count;
			}
			while(index>=Count) 
			{
				index-=Count;
			}
			return index;
		}


        /// <summary>
        /// Converts back to 3D Point values with Z = 0, the reverse of the PointArray constructor.
        /// </summary>
        public PointArray GetPointArray() 
        {
            PointArray ret =new PointArray();
            foreach(Point2D point in this) 
            {
                Point pt;
				pt.X=point.X;
				pt.Y=point.Y;
				pt.Z=0.0;
                ret.Add(pt);
            }
            GC.KeepAlive(this);
            return ret;
        }

		#region Point Division
		/// <summary>
		/// One crossing between an edge of this loop and an edge of another loop. Index1 and Ratio1
		/// give the edge of this loop and the fraction along it, Index2 and Ratio2 the same for the
		/// other loop, and Point the location. Clockwise is true when the other loop's edge passes
		/// from the left of this loop's edge (positive y in its rotated frame) to the right.
		/// </summary>
		internal class CrossInfo 
		{
			public Point2D Point;

			public int Index1;
			public int Index2;

			public bool Clockwise;

			public double Ratio1;
			public double Ratio2;
		}

		/// <summary>
		/// 座標分割に使用する
		/// </summary>
		private class CrossInfoComparer2 : IComparer<CrossInfo>
		{
			/// <summary>
			/// Sorting with this puts crossings in the order they are met while walking the other
			/// loop. CalculateDivide keeps that order as sortedInfos.
			/// </summary>
			public virtual int Compare(CrossInfo a,CrossInfo b)
			{
				//index2 の比較をし、同じだったら ratio2　の比較を行う。                

				var value1 = a.Index2 - b.Index2;
				if (value1 != 0) 
				{
					return value1;
				}

				var ratio2 = a.Ratio2;
				var ratio2_1 = b.Ratio2;
				if (ratio2 < ratio2_1)
				{
					return -1;
				}
				else if (ratio2 > ratio2_1)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Subtracts each loop of vtxsArray (cliping false) or intersects with it (cliping true)
		/// and returns the resulting pieces; the work is done on clones. Each result keeps its own
		/// flags array with one entry per loop: 0 pending, 1 applied, 2 skipped (fewer than 3
		/// points or a near duplicate), -1 not applicable. A result first takes each crossing loop
		/// through OpeningCross (one piece) or CalculateDivide (several pieces, new ones appended
		/// and handled later by this same loop), restarting after each change. Loops lying inside
		/// are then bridged in by OpeningInclude, nearest first.
		/// </summary>
		private Point2DArrayArray Opening(bool cliping,Point2DArrayArray vtxsArray,List<int> errorList)
		{
			if(vtxsArray.Count==0)
			{
				Point2DArrayArray emptyRet=new Point2DArrayArray();
				emptyRet.Add(Clone());
				GC.KeepAlive(this);
				return emptyRet;
			}
			if(Count<3)
			{
				if(errorList!=null)
				{
					for(int i=0;i<vtxsArray.Count;i++)
					{
						errorList.Add(i);
					}
				}
				Point2DArrayArray errorRet=new Point2DArrayArray();
				errorRet.Add(Clone());
				GC.KeepAlive(this);
				return errorRet;
			}

			List<int[]> flagsList=new List<int[]>();
			int[] firstFlags=new int[vtxsArray.Count];
			flagsList.Add(firstFlags);
			Point2DArrayArray openings=new Point2DArrayArray();
			for(int i=0;i<vtxsArray.Count;i++)
			{
				Point2DArray opening=vtxsArray[i].Clone();
				opening.RemoveContinueNearPoint(true);
				if(cliping)
				{
					// Openings are turned clockwise and clip loops counterclockwise before use;
					// this loop's own winding is left as it is.
					if(opening.IsClockwise())
					{
						opening.points.Reverse();
						GC.KeepAlive(opening);
					}
				}
				else if(!opening.IsClockwise())
				{
					opening.points.Reverse();
					GC.KeepAlive(opening);
				}
				openings.Add(opening);
				firstFlags[i]=opening.Count<3 ? 2 : 0;
			}

			// Of loops that match within 0.1 as the same cycle, only the last stays pending, and
			// earlier copies get flag 2.
			for(int i=0;i<openings.Count-1;i++)
			{
				if(firstFlags[i]>0)
					continue;
				for(int j=i+1;j<openings.Count;j++)
				{
					if(firstFlags[j]<=0 && openings[i].IsNear(openings[j],0.1))
					{
						firstFlags[i]=2;
						break;
					}
				}
			}

			Point2DArrayArray results=new Point2DArrayArray();
			results.Add(Clone());
			List<int> removeList=new List<int>();
			for(int n=0;n<results.Count;n++)
			{
				Point2DArray target=results[n];
				int[] flags=flagsList[n];
				while(true)
				{
					bool restart=false;
					for(int b=0;b<openings.Count;b++)
					{
						if(flags[b]>0)
							continue;
						int type=0;
						// CheckOpeningGeometryType gives the type: 1 means the boundaries cross in
						// matching order, 2 means they cross out of order and the target splits, 3
						// means the target lies inside the loop, 4 means they are apart, 0 means
						// the loop lies inside the target, and -1 means an odd number of
						// crossings.
						List<CrossInfo> crossInfos=target.CheckOpeningGeometryType(openings[b],ref type);
						if(type==1)
						{
							Point2DArray crossed=target.OpeningCross(openings[b],crossInfos,ref flags[b]);
							if(flags[b]>0)
							{
								target.Copy(crossed);
								restart=true;
								break;
							}
						}
						else if(type==2)
						{
							Point2DArrayArray divided=target.CalculateDivide(false,openings[b],crossInfos,null,ref flags[b]);
							if(flags[b]>0)
							{
								target.Copy(divided[0]);
								for(int k=1;k<divided.Count;k++)
								{
									Point2DArray part=new Point2DArray();
									part.Copy(divided[k]);
									results.Add(part);
									// New pieces inherit a copy of the current flags, so loops
									// already applied or rejected are not tried on them again.
									int[] copiedFlags=new int[flagsList[n].Length];
									for(int l=0;l<flags.Length;l++)
									{
										copiedFlags[l]=flags[l];
									}
									flagsList.Add(copiedFlags);
								}
								// Any result under 4 points is marked for removal, including
								// pieces left by earlier splits.
								for(int k=0;k<results.Count;k++)
								{
									if(results[k].Count<4 && !removeList.Contains(k))
									{
										removeList.Add(k);
									}
								}
								restart=true;
								break;
							}
						}
						else if((type==3 && !cliping) || (type==4 && cliping))
						{
							if(!removeList.Contains(n))
							{
								removeList.Add(n);
							}
							for(int k=b;k<openings.Count;k++)
							{
								flags[k]=1;
							}
							restart=true;
							break;
						}
						else if(type==3 || type==4 || type==-1)
						{
							flags[b]=-1;
						}
					}
					if(restart)
						continue;

					// Only loops still at flag 0 are tried here. After one is bridged in, the
					// while loop starts over, since the target has changed.
					List<int> includeOrder=GetIncludeOrder(target,openings,flags);
					bool included=false;
					foreach(int index in includeOrder)
					{
						Point2DArray includedVtxs=target.OpeningInclude(cliping,openings[index],ref flags[index]);
						if(flags[index]>0)
						{
							target.Copy(includedVtxs);
							included=true;
							break;
						}
					}
					if(!included)
						break;
				}
			}

			if(results.Count>0)
			{
				// Removing from the highest index down keeps the other indexes in removeList valid
				// and keeps results and flagsList parallel.
				removeList.Sort();
				for(int i=removeList.Count-1;i>=0;i--)
				{
					results.RemoveAt(removeList[i]);
					flagsList.RemoveAt(removeList[i]);
				}
			}

			// An index is added once for each surviving result in which that loop was not applied,
			// so the same index can appear more than once.
			for(int i=0;i<results.Count;i++)
			{
				int[] flags=flagsList[i];
				if(errorList!=null)
				{
					for(int j=0;j<flags.Length;j++)
					{
						if(flags[j]!=1)
						{
							errorList.Add(j);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return results;
		}

		/// <summary>
		/// Orders the pending loops (flag 0) by the length of the shortest valid bridge from
		/// target, as found by OpeningInclude_GetDistance, nearest first. target does not change
		/// between rounds, so each round takes the smallest remaining distance. Loops with no valid
		/// bridge are never added, and on equal distances the key enumerated first wins.
		/// </summary>
		private static List<int> GetIncludeOrder(Point2DArray target,Point2DArrayArray openings,int[] flags)
		{
			Dictionary<int,Point2DArray> candidates=new Dictionary<int,Point2DArray>();
			for(int i=0;i<openings.Count;i++)
			{
				if(flags[i]==0)
				{
					candidates[i]=openings[i];
				}
			}
			List<int> order=new List<int>();
			while(candidates.Count!=0)
			{
				int nearest=-1;
				double nearestDistance=0.0;
				foreach(int key in candidates.Keys)
				{
					int insertIndex=-1;
					int startIndex=-1;
					double distance=0.0;
					if(OpeningInclude_GetDistance(target,candidates[key],ref insertIndex,ref startIndex,ref distance))
					{
						if(nearest==-1 || distance<nearestDistance)
						{
							nearest=key;
							nearestDistance=distance;
						}
					}
				}
				if(nearest==-1)
					break;
				candidates.Remove(nearest);
				order.Add(nearest);
			}
			return order;
		}

		/// <summary>
		/// In-place variant behind the instance Opening and Cliping: it edits this array and
		/// returns the indexes of loops that were not applied. It has no near-duplicate check and
		/// cannot split. Out-of-order crossings (2), apart loops (4) and odd crossings (-1) are set
		/// to -1, and only single-piece crossings and bridged inclusions are applied. With fewer
		/// than 3 points, every index is returned and nothing changes.
		/// </summary>
		private List<int> Opening(bool cliping,Point2DArrayArray vtxsArray)
		{
			if(Count<3)
			{
				List<int> allErrors=new List<int>();
				for(int i=0;i<vtxsArray.Count;i++)
				{
					allErrors.Add(i);
				}
				GC.KeepAlive(this);
				return allErrors;
			}

			int[] flags=new int[vtxsArray.Count];
			Point2DArrayArray openings=new Point2DArrayArray();
			for(int i=0;i<vtxsArray.Count;i++)
			{
				Point2DArray opening=vtxsArray[i].Clone();
				opening.RemoveContinueNearPoint(true);
				if(cliping)
				{
					if(opening.IsClockwise())
					{
						opening.points.Reverse();
						GC.KeepAlive(opening);
					}
				}
				else if(!opening.IsClockwise())
				{
					opening.points.Reverse();
					GC.KeepAlive(opening);
				}
				openings.Add(opening);
				flags[i]=opening.Count<3 ? 2 : 0;
			}

			while(true)
			{
				bool restart=false;
				for(int b=0;b<openings.Count;b++)
				{
					if(flags[b]>0)
						continue;
					int type=0;
					List<CrossInfo> crossInfos=CheckOpeningGeometryType(openings[b],ref type);
					if(type==1)
					{
						Point2DArray crossed=OpeningCross(openings[b],crossInfos,ref flags[b]);
						if(flags[b]>0)
						{
							Copy(crossed);
							restart=true;
							break;
						}
					}
					else if(type==-1 || type==2 || type==4)
					{
						flags[b]=-1;
					}
				}
				if(restart)
					continue;

				List<int> includeOrder=GetIncludeOrder(this,openings,flags);
				bool included=false;
				foreach(int index in includeOrder)
				{
					Point2DArray includedVtxs=OpeningInclude(cliping,openings[index],ref flags[index]);
					if(flags[index]>0)
					{
						Copy(includedVtxs);
						included=true;
						break;
					}
				}
				if(!included)
					break;
			}

			List<int> errors=new List<int>();
			for(int i=0;i<flags.Length;i++)
			{
				if(flags[i]!=1)
				{
					errors.Add(i);
				}
			}
			GC.KeepAlive(this);
			return errors;
		}

		/// <summary>
		/// Returns the pieces left after cutting every loop of vtxsArray out of source. source is
		/// not changed, and errors receives the indexes of loops that were not applied.
		/// </summary>
		public static Point2DArrayArray Opening(Point2DArray source,Point2DArrayArray vtxsArray,List<int> errors)
		{
			return source.Opening(false,vtxsArray,errors);
		}

		/// <summary>
		/// Same as the overload above, with the error indexes discarded.
		/// </summary>
		public static Point2DArrayArray Opening(Point2DArray source,Point2DArrayArray vtxsArray)
		{
			List<int> errors=new List<int>();
			return source.Opening(false,vtxsArray,errors);
		}

		/// <summary>
		/// Cuts the loops out of this array in place and returns the indexes that were not applied.
		/// </summary>
		public List<int> Opening(Point2DArrayArray vtxsArray)
		{
			return this.Opening(false,vtxsArray);
		}

		/// <summary>
		/// Intersects source with the single loop vtxs and returns the pieces; source is not
		/// changed.
		/// </summary>
		public static Point2DArrayArray Cliping(Point2DArray source,Point2DArray vtxs,List<int> errors)
		{
			Point2DArrayArray vtxsArray=new Point2DArrayArray();
			vtxsArray.Add(vtxs);
			return source.Opening(true,vtxsArray,errors);
		}

		public static Point2DArrayArray Cliping(Point2DArray source,Point2DArray vtxs)
		{
			List<int> errors=new List<int>();
			Point2DArrayArray vtxsArray=new Point2DArrayArray();
			vtxsArray.Add(vtxs);
			return source.Opening(true,vtxsArray,errors);
		}

		/// <summary>
		/// Intersects this array with vtxs in place. The returned list holds 0 when vtxs was not
		/// applied and is empty otherwise.
		/// </summary>
		public List<int> Cliping(Point2DArray vtxs)
		{
			Point2DArrayArray vtxsArray=new Point2DArrayArray();
			vtxsArray.Add(vtxs);
			GC.KeepAlive(this);
			return this.Opening(true,vtxsArray);
		}

		/// <summary>
		/// Unites the loops of vtxsArray. Every loop is cleaned and turned counterclockwise. The
		/// first starts a result, which merges with each other loop that crosses it through
		/// CombineDivide, is replaced by any loop that contains it, and sets loops it contains to
		/// -1. When nothing more changes, the next loop still at flag 0 starts a new result with a
		/// copy of the flags, and the outer loop handles it in turn. No input gives no result, and
		/// one input gives a clone.
		/// </summary>
		public static Point2DArrayArray Combine(Point2DArrayArray vtxsArray,Dictionary<int,Point2DArrayArray> openings)
		{
			if(vtxsArray.Count==0)
			{
				return new Point2DArrayArray();
			}
			if(vtxsArray.Count==1)
			{
				Point2DArrayArray single=new Point2DArrayArray();
				single.Add(vtxsArray[0].Clone());
				return single;
			}

			List<int[]> flagsList=new List<int[]>();
			int[] firstFlags=new int[vtxsArray.Count];
			flagsList.Add(firstFlags);
			Point2DArrayArray sources=new Point2DArrayArray();
			for(int i=0;i<vtxsArray.Count;i++)
			{
				Point2DArray source=vtxsArray[i].Clone();
				source.RemoveContinueNearPoint(true);
				if(source.IsClockwise())
				{
					source.points.Reverse();
					GC.KeepAlive(source);
				}
				sources.Add(source);
				firstFlags[i]=source.Count<3 ? 2 : 0;
			}

			for(int i=0;i<sources.Count-1;i++)
			{
				if(firstFlags[i]>0)
					continue;
				for(int j=i+1;j<sources.Count;j++)
				{
					if(firstFlags[j]<=0 && sources[i].IsNear(sources[j],0.1))
					{
						firstFlags[i]=2;
						break;
					}
				}
			}

			// Loops matching the first loop within 0.1 are skipped, since the first already starts
			// a result.
			for(int i=1;i<sources.Count;i++)
			{
				if(firstFlags[i]!=2 && sources[i].IsNear(sources[0],0.1))
				{
					firstFlags[i]=2;
				}
			}

			Point2DArrayArray results=new Point2DArrayArray();
			results.Add(sources[0].Clone());
			for(int d=0;d<results.Count;d++)
			{
				Point2DArray target=results[d];
				int[] flags=flagsList[d];
				while(true)
				{
					bool restart=false;
					for(int b=1;b<sources.Count;b++)
					{
						if(flags[b]>0)
							continue;
						int type=0;
						List<CrossInfo> crossInfos=target.CheckOpeningGeometryType(sources[b],ref type);
						if(type==0)
						{
							flags[b]=-1;
						}
						else if(type==3)
						{
							target.Copy(sources[b]);
							flags[b]=1;
							restart=true;
							break;
						}
						else if(type==1 || type==2)
						{
							if(crossInfos.Count!=0)
							{
								Point2DArrayArray openingList=new Point2DArrayArray();
								Point2DArray combined=target.CombineDivide(sources[b],crossInfos,openingList,ref flags[b]);
								if(flags[b]>0)
								{
									target.Copy(combined);
									// Holes found by later merges into the same result are
									// appended to those already stored under its index.
									if(openings!=null && openingList.Count>0)
									{
										Point2DArrayArray existing=null;
										if(openings.TryGetValue(d,out existing))
										{
											existing.Add(openingList);
										}
										else
										{
											openings[d]=openingList;
										}
									}
									restart=true;
									break;
								}
							}
						}
					}
					if(!restart)
						break;
				}

				// Only the first pending loop is promoted before the scan stops. Further disjoint
				// loops are promoted in turn when that new result is processed.
				for(int n=1;n<sources.Count;n++)
				{
					if(flags[n]==0)
					{
						flags[n]=1;
						Point2DArray next=new Point2DArray();
						next.Copy(sources[n]);
						results.Add(next);
						int[] copiedFlags=new int[flagsList[d].Length];
						for(int v=0;v<flags.Length;v++)
						{
							copiedFlags[v]=flags[v];
						}
						flagsList.Add(copiedFlags);
						break;
					}
				}

				// The collected holes are then trimmed by the inputs. Each hole is turned
				// counterclockwise, every input loop that was not skipped is cut out of it with
				// Opening, and the pieces are turned back. Parts of a hole covered by another
				// input loop are thereby removed.
				if(openings!=null)
				{
					Point2DArrayArray found=null;
					if(openings.TryGetValue(d,out found))
					{
						Point2DArrayArray reversedSources=new Point2DArrayArray();
						for(int t=1;t<sources.Count;t++)
						{
							if(firstFlags[t]<2)
							{
								Point2DArray reversed=sources[t].Clone();
								reversed.points.Reverse();
								GC.KeepAlive(reversed);
								reversedSources.Add(reversed);
							}
						}
						Point2DArrayArray revisedOpenings=new Point2DArrayArray();
						foreach(Point2DArray opening in found)
						{
							Point2DArray openingClone=opening.Clone();
							openingClone.Reverse();
							foreach(Point2DArray part in Opening(openingClone,reversedSources))
							{
								part.Reverse();
								revisedOpenings.Add(part);
							}
						}
						openings[d]=revisedOpenings;
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Unites the loops without collecting holes; the cast selects the two-argument overload.
		/// </summary>
		public static Point2DArrayArray Combine(Point2DArrayArray vtxsArray)
		{
			return Combine(vtxsArray,(Dictionary<int,Point2DArrayArray>)null);
		}

		/// <summary>
		/// Splits a self-intersecting loop into simple loops. A cleaned clone gets a vertex
		/// inserted at every proper crossing between non-adjacent edges and wherever a vertex
		/// touches the middle of another edge. Vertices that then coincide are paired, and walking
		/// the loop while jumping across each pair traces the separate pieces. Pieces nested at odd
		/// depth inside another piece of opposite winding are removed as holes. With openings null
		/// they are cut into their outer piece; otherwise they are reported in openings under the
		/// outer piece's index. With revise true every piece is turned counterclockwise.
		/// </summary>
		public Point2DArrayArray DivideTwist(bool revise,Dictionary<int,Point2DArrayArray> openings)
		{
			Point2DArrayArray ret=new Point2DArrayArray();
			Point2DArray work=Clone();
			work.RemovePricklePoint(true);
			if(work.Count<=2)
			{
				GC.KeepAlive(this);
				return ret;
			}
			if(work.Count==3)
			{
				if(revise && work.IsClockwise())
				{
					work.points.Reverse();
					GC.KeepAlive(work);
				}
				ret.Add(work);
				GC.KeepAlive(this);
				return ret;
			}

			Dictionary<int,PointArray> crossPoints=new Dictionary<int,PointArray>();
			for(int i=0;i<work.Count-2;i++)
			{
				Point s1=new Point(work[i].X,work[i].Y,0.0);
				Point e1=new Point(work[i+1].X,work[i+1].Y,0.0);
				for(int j=i+2;j<work.Count;j++)
				{
					int next=j+1!=work.Count ? j+1 : 0;
					Point s2=new Point(work[j].X,work[j].Y,0.0);
					Point e2=new Point(work[next].X,work[next].Y,0.0);
					Point cp=new Point();
					// Crossings at either end of either edge, or outside either segment, are
					// skipped. Only crossings strictly inside both edges are recorded, once on
					// each edge.
					if(Line.GetCrossPointXY(s1,e1,s2,e2,ref cp))
					{
						double t1=Line.GetProjectInterpolaterXY(s1,e1,cp);
						double t2=Line.GetProjectInterpolaterXY(s2,e2,cp);
						Point d1=cp-s1;
						if(d1.IsNearXY(0.001))
							continue;
						Point d2=cp-e1;
						if(d2.IsNearXY(0.001) || t1<0.0 || t1>1.0)
							continue;
						Point d3=cp-s2;
						if(d3.IsNearXY(0.001))
							continue;
						Point d4=cp-e2;
						if(d4.IsNearXY(0.001) || t2<0.0 || t2>1.0)
							continue;
						if(!crossPoints.ContainsKey(i))
						{
							crossPoints[i]=new PointArray();
						}
						crossPoints[i].Add(cp);
						if(!crossPoints.ContainsKey(j))
						{
							crossPoints[j]=new PointArray();
						}
						crossPoints[j].Add(cp);
					}
				}
			}

			// Touch points: each edge is tested against the vertices not next to its ends, with
			// onIndex running from n+3 round to n-2. A vertex lying on the edge away from both
			// ends is recorded for insertion, which gives the touching vertex a twin on that edge.
			if(work.Count>=5)
			{
				for(int n=0;n<work.Count;n++)
				{
					int next=n+1!=work.Count ? n+1 : 0;
					Point lineS=new Point(work[n].X,work[n].Y,0.0);
					Point lineE=new Point(work[next].X,work[next].Y,0.0);
					for(int k=0;k<work.Count-4;k++)
					{
						int idx=next+1+k;
						if(idx>=work.Count)
							idx=idx-work.Count;
						int onIndex=idx+1!=work.Count ? idx+1 : 0;
						Point onPt=new Point(work[onIndex].X,work[onIndex].Y,0.0);
						Point ds=onPt-lineS;
						if(ds.IsNearXY(0.001))
							continue;
						Point de=onPt-lineE;
						if(!de.IsNearXY(0.001) && Line.IsOnLineXY(lineS,lineE,onPt))
						{
							if(!crossPoints.ContainsKey(n))
							{
								crossPoints[n]=new PointArray();
							}
							crossPoints[n].Add(onPt);
						}
					}
				}
			}

			// Keys are handled from the highest edge index down, so an insertion never shifts an
			// edge still waiting. Each point goes in at index+1 and pushes earlier inserts back,
			// so the points end in the reverse of their sorted order along dir.
			if(crossPoints.Count!=0)
			{
				List<int> keys=new List<int>();
				foreach(int key in crossPoints.Keys)
				{
					keys.Add(key);
				}
				keys.Sort();
				for(int k=keys.Count-1;k>=0;k--)
				{
					int index=keys[k];
					int next=keys[k]+1!=work.Count ? keys[k]+1 : 0;
					Point2D dir=(work[index]-work[next]).UnitVector();
					Point sortVector=new Point(dir.X,dir.Y,0.0);
					crossPoints[index].Sort(sortVector);
					foreach(Point cp in crossPoints[index])
					{
						Point2D insertPt;
						insertPt.X=cp.X;
						insertPt.Y=cp.Y;
						work.Insert(index+1,insertPt);
					}
				}
			}

			Dictionary<int,CrossInfo> crossInfos=new Dictionary<int,CrossInfo>();
			double maxAngle=0.0;
			// Pairs each vertex i with a later vertex j at the same position (within 0.001). A
			// pair is skipped when both edge pairs run parallel, so a stretch traced twice is not
			// cut. In a frame whose x axis is i's incoming edge, a candidate qualifies when j's
			// outgoing direction lies outside the angle between i's outgoing and j's incoming
			// edges, or when one edge pair is parallel. Among the candidates, the largest absolute
			// angle of j's outgoing edge wins. Both directions of a pair are stored, each under
			// its own index.
			for(int i=0;i<work.Count-1;i++)
			{
				if(crossInfos.ContainsKey(i))
					continue;
				int prev=i-1<0 ? work.Count-1 : i-1;
				Point prevPt=new Point(work[prev].X,work[prev].Y,0.0);
				Point curPt=new Point(work[i].X,work[i].Y,0.0);
				Point nextPt=new Point(work[i+1].X,work[i+1].Y,0.0);
				int found=-1;
				for(int j=i+2;j<work.Count;j++)
				{
					if(crossInfos.ContainsKey(j))
						continue;
					int jNext=j+1!=work.Count ? j+1 : 0;
					Point jPrevPt=new Point(work[j-1].X,work[j-1].Y,0.0);
					Point jPt=new Point(work[j].X,work[j].Y,0.0);
					Point jNextPt=new Point(work[jNext].X,work[jNext].Y,0.0);
					Point same=curPt-jPt;
					if(!same.IsNearXY(0.001))
						continue;
					bool parallel1=Point.IsParallelXY(curPt-prevPt,jNextPt-jPt,0.05);
					bool parallel2=Point.IsParallelXY(nextPt-curPt,jPt-jPrevPt,0.05);
					if(parallel1 && parallel2)
						continue;
					Point xAxis=(curPt-prevPt).UnitVectorXY();
					Matrix toPlane=Matrix.ToPlane(Point.ZVector,xAxis);
					Point nextVec=(nextPt-curPt)*toPlane;
					Point jPrevVec=(jPrevPt-jPt)*toPlane;
					Point jNextVec=(jNextPt-jPt)*toPlane;
					double angleNext=nextVec.AngleXY();
					double angleJPrev=jPrevVec.AngleXY();
					double angleJNext=jNextVec.AngleXY();
					double absAngle=System.Math.Abs(angleJNext);
					bool isOutside=!((angleJNext>angleNext && angleJNext<angleJPrev) || (angleJNext<angleNext && angleJNext>angleJPrev));
					if(parallel1 || parallel2 || isOutside)
					{
						if(found==-1 || absAngle>maxAngle)
						{
							maxAngle=absAngle;
							found=j;
						}
					}
				}
				if(found!=-1)
				{
					CrossInfo info=new CrossInfo();
					Point2D infoPt;
					infoPt.X=curPt.X;
					infoPt.Y=curPt.Y;
					info.Point=infoPt;
					info.Index1=i;
					info.Index2=found;
					crossInfos[i]=info;
					CrossInfo pair=new CrossInfo();
					pair.Point=info.Point;
					pair.Index1=info.Index2;
					pair.Index2=info.Index1;
					crossInfos[pair.Index1]=pair;
				}
			}

			if(crossInfos.Count==0)
			{
				if(revise && work.IsClockwise())
				{
					work.points.Reverse();
					GC.KeepAlive(work);
				}
				ret.Add(work);
				GC.KeepAlive(this);
				return ret;
			}

			// Traces one piece per round. It starts after the partner of whichever stored vertex
			// the dictionary yields first and follows the loop forward. On arriving at a paired
			// vertex, it adds the shared point and continues after that vertex's partner, until it
			// reaches the starting pair again. Visited keys are then removed. Meeting a visited
			// key before closing ends the whole split, keeping that last piece only if it has 3
			// points. RemovePricklePoint clears the doubled positions from each piece.
			while(crossInfos.Count!=0)
			{
				List<int> usedKeys=new List<int>();
				CrossInfo first=null;
				foreach(int key in crossInfos.Keys)
				{
					first=crossInfos[key];
					break;
				}
				CrossInfo current=first;
				usedKeys.Add(first.Index1);
				Point2DArray part=new Point2DArray();
				int p=first.Index2;
				bool isError=false;
				while(true)
				{
					CrossInfo t=null;
					if(current==null && crossInfos.ContainsKey(p))
					{
						t=crossInfos[p];
					}
					if(t==null)
					{
						p=p+1<work.Count ? p+1 : 0;
						current=null;
						part.points.Add(work[p]);
						GC.KeepAlive(part);
					}
					else
					{
						current=t;
						if(t==first)
						{
							break;
						}
						if(usedKeys.Contains(t.Index1))
						{
							isError=true;
							break;
						}
						usedKeys.Add(t.Index1);
						part.points.Add(t.Point);
						GC.KeepAlive(part);
						p=t.Index2;
					}
				}
				part.RemovePricklePoint(true);
				if(part.Count>=3)
				{
					ret.Add(part);
				}
				if(isError)
				{
					break;
				}
				foreach(int key in usedKeys)
				{
					if(crossInfos.ContainsKey(key))
					{
						crossInfos.Remove(key);
					}
				}
			}

			// insideDic[s] lists every other piece that has no point of s strictly outside it;
			// boundary points are allowed.
			Dictionary<int,List<int>> insideDic=new Dictionary<int,List<int>>();
			for(int s=0;s<ret.Count;s++)
			{
				Point2DArray inner=ret[s];
				for(int o=0;o<ret.Count;o++)
				{
					if(s==o)
						continue;
					Point2DArray outer=ret[o];
					bool isOutside=false;
					for(int k=0;k<inner.Count;k++)
					{
						SpatialResult result=outer.Spatial(inner[k]);
						if((result & SpatialResult.OutSide)!=0 && (result & SpatialResult.OnLine)==0)
						{
							isOutside=true;
							break;
						}
					}
					if(!isOutside)
					{
						if(!insideDic.ContainsKey(s))
						{
							insideDic[s]=new List<int>();
						}
						insideDic[s].Add(o);
					}
				}
			}

			// For each contained piece, the depth of each of its containers comes from
			// GetLandDeepCount. The container with the greatest depth is the innermost one around
			// it, and an odd depth there marks the piece as a hole of that container. Example: a
			// piece inside one outline gets depth 1 and is a hole, while a piece inside an outline
			// and also inside a hole of it gets depth 2 and is not a hole.
			Dictionary<int,List<int>> holeDic=new Dictionary<int,List<int>>();
			foreach(int key in insideDic.Keys)
			{
				List<int> deepCounts=GetLandDeepCount(insideDic,key);
				int maxIndex=-1;
				int maxCount=0;
				for(int k=0;k<deepCounts.Count;k++)
				{
					if(maxIndex==-1 || maxCount<deepCounts[k])
					{
						maxIndex=k;
						maxCount=deepCounts[k];
					}
				}
				if(maxCount%2==1)
				{
					int outerIndex=insideDic[key][maxIndex];
					if(!holeDic.ContainsKey(outerIndex))
					{
						holeDic[outerIndex]=new List<int>();
					}
					holeDic[outerIndex].Add(key);
				}
			}

			List<Point2DArrayArray> holeList=new List<Point2DArrayArray>();
			List<int> removeList=new List<int>();
			for(int i=0;i<ret.Count;i++)
			{
				List<int> holeIndexes=null;
				if(holeDic.TryGetValue(i,out holeIndexes))
				{
					Point2DArrayArray holes=new Point2DArrayArray();
					Point2DArray outer=ret[i];
					foreach(int holeIndex in holeIndexes)
					{
						Point2DArray hole=ret[holeIndex];
						// A piece counts as a hole only when its winding differs from that of its
						// outer piece.
						if(outer.IsClockwise()!=hole.IsClockwise())
						{
							holes.Add(hole);
							removeList.Add(holeIndex);
						}
					}
					if(holes.Count!=0)
					{
						// The outer piece is made counterclockwise for the call, with its holes
						// reversed alongside, and is turned back afterwards. Opening edits outer
						// in place, and ret[i] keeps the same object.
						if(openings==null)
						{
							bool isClockwise=outer.IsClockwise();
							if(isClockwise)
							{
								outer.points.Reverse();
								GC.KeepAlive(outer);
								foreach(Point2DArray hole in holes)
								{
									hole.Reverse();
								}
							}
							outer.Opening(false,holes);
							ret[i]=outer;
							if(isClockwise)
							{
								outer.points.Reverse();
								GC.KeepAlive(outer);
							}
						}
						holeList.Add(holes);
					}
					else
					{
						holeList.Add(null);
					}
				}
				else
				{
					holeList.Add(null);
				}
			}

			// Holes are removed from the highest index down so that holeList stays parallel to
			// ret.
			removeList.Sort();
			for(int i=removeList.Count-1;i>=0;i--)
			{
				int index=removeList[i];
				ret.RemoveAt(index);
				holeList.RemoveAt(index);
			}

			// revise turns each clockwise piece counterclockwise and reverses its holes with it,
			// so they keep the opposite winding.
			if(revise)
			{
				for(int i=0;i<ret.Count;i++)
				{
					Point2DArray part=ret[i];
					if(part.IsClockwise())
					{
						part.points.Reverse();
						GC.KeepAlive(part);
						Point2DArrayArray holes=holeList[i];
						if(holes!=null)
						{
							foreach(Point2DArray hole in holes)
							{
								hole.Reverse();
							}
						}
					}
				}
			}

			if(openings!=null)
			{
				for(int i=0;i<ret.Count;i++)
				{
					if(holeList[i]!=null)
					{
						openings[i]=holeList[i];
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Splits a loop that contains slits into its separate boundaries. GetEndIndexOfLine links
		/// each point to its successor with retraced slit edges cut out, and each chain not yet
		/// visited is followed by GetBoundIndexesOfLine and copied out as one boundary. A point
		/// whose own link was cut starts no chain and appears only if another chain reaches it.
		/// </summary>
		public Point2DArrayArray GetOpeningBoundaries()
		{
			Point2DArrayArray ret=new Point2DArrayArray();
			List<short> endIndexes=GetEndIndexOfLine();
			HashSet<int> processed=new HashSet<int>();
			for(int i=0;i<Count;i++)
			{
				if(!processed.Contains(i) && endIndexes[i]>=0)
				{
					List<int> boundIndexes=GetBoundIndexesOfLine(i,endIndexes);
					processed.UnionWith(boundIndexes);
					Point2DArray boundary=new Point2DArray();
					foreach(int index in boundIndexes)
					{
						boundary.points.Add(this[index]);
						GC.KeepAlive(boundary);
					}
					ret.Add(boundary);
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Returns the deepest nesting level reachable from openingKey by following containers,
		/// adding one for each step into a container that is itself contained. processedKey holds
		/// the current path, so loops that contain each other do not recurse forever, and the depth
		/// stops growing at 50.
		/// </summary>
		private int GetLandDeepCount(Dictionary<int,List<int>> openingDic,int openingKey,int deepCount,Stack<int> processedKey)
		{
			List<int> list=openingDic[openingKey];
			int maxCount=deepCount;
			processedKey.Push(openingKey);
			foreach(int key in list)
			{
				if(deepCount<50 && openingDic.ContainsKey(key) && !processedKey.Contains(key))
				{
					int count=GetLandDeepCount(openingDic,key,deepCount+1,processedKey);
					maxCount=count<=maxCount ? maxCount : count;
				}
			}
			processedKey.Pop();
			GC.KeepAlive(this);
			return maxCount;
		}

		/// <summary>
		/// Returns, for each container of openingKey in list order, its own depth. That depth is 1
		/// when the container is inside nothing, and otherwise the recursion's result starting at
		/// 2.
		/// </summary>
		private List<int> GetLandDeepCount(Dictionary<int,List<int>> openingDic,int openingKey)
		{
			List<int> ret=new List<int>();
			List<int> list=openingDic[openingKey];
			Stack<int> processedKey=new Stack<int>();
			processedKey.Push(openingKey);
			foreach(int key in list)
			{
				int count=1;
				if(openingDic.ContainsKey(key) && !processedKey.Contains(key))
				{
					count=GetLandDeepCount(openingDic,key,2,processedKey);
				}
				ret.Add(count);
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Follows the links from index until a point repeats or a link is -1, returning the
		/// visited indexes in order. Example: links [1,2,0] from 0 give [0,1,2].
		/// </summary>
		private List<int> GetBoundIndexesOfLine(int index,List<short> indexList)
		{
			List<int> ret=new List<int>();
			short next=indexList[index];
			ret.Add(index);
			if(next>=0)
			{
				while(!ret.Contains(next))
				{
					ret.Add(next);
					next=indexList[next];
					if(next<0)
						break;
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Classifies vtxs against this loop and returns the crossing records from GetCrossInfo.
		/// With no crossings the type is 3 when every point of this is inside or on vtxs, 0 when
		/// some point of this is outside but all of vtxs is inside or on this, and 4 when each has
		/// a point outside the other. With crossings the type is -1 for an odd count, 2 when the
		/// crossings, taken along this loop, do not advance steadily round vtxs, and 1 otherwise.
		/// </summary>
		private List<CrossInfo> CheckOpeningGeometryType(Point2DArray vtxs,ref int type)
		{
			List<CrossInfo> crossInfos=GetCrossInfo(vtxs);
			if(crossInfos.Count<=0)
			{
				type=3;
				for(int i=0;i<Count;i++)
				{
					SpatialResult result=vtxs.Spatial(this[i]);
					if((result & SpatialResult.OnLine)==0 && (result & SpatialResult.OutSide)!=0)
					{
						type=0;
						for(int j=0;j<vtxs.Count;j++)
						{
							SpatialResult result2=Spatial(vtxs[j]);
							if((result2 & SpatialResult.OnLine)==0 && (result2 & SpatialResult.OutSide)!=0)
							{
								type=4;
								break;
							}
						}
						break;
					}
				}
				GC.KeepAlive(this);
				return crossInfos;
			}
			if((crossInfos.Count & 1)!=0)
			{
				type=-1;
				GC.KeepAlive(this);
				return crossInfos;
			}
			// Two crossings cannot be out of order, so only longer lists are checked. Positions
			// along vtxs are (edge, ratio) pairs. A ratio of exactly 1 becomes the start of the
			// next edge, and positions before the first crossing are lifted by vtxs.Count to
			// unwrap the cycle. Example with Count 8: Index2 values 2,5,6,0 become 2,5,6,8 and
			// advance (type 1), while 2,0,5,6 become 2,8,5 and return 2.
			if(crossInfos.Count>2)
			{
				int firstIndex=crossInfos[0].Index2;
				double firstRatio=crossInfos[0].Ratio2;
				if(firstRatio==1.0)
				{
					firstIndex++;
					firstRatio=0.0;
				}
				int lastIndex=firstIndex;
				double lastRatio=firstRatio;
				for(int i=1;i<crossInfos.Count;i++)
				{
					if(crossInfos[i].Index2==crossInfos[i-1].Index2)
					{
						Point2D samePt=crossInfos[i].Point-crossInfos[i-1].Point;
						if(samePt.IsNear(0.001))
							continue;
					}
					int index=crossInfos[i].Index2;
					double ratio=crossInfos[i].Ratio2;
					if(ratio==1.0)
					{
						index++;
						ratio=0.0;
					}
					if(index<firstIndex)
					{
						index+=vtxs.Count;
					}
					else if(index==firstIndex)
					{
						Point2D firstPt=crossInfos[i].Point-crossInfos[0].Point;
						if(ratio<firstRatio || firstPt.IsNear(0.001))
						{
							index+=vtxs.Count;
						}
					}
					if(lastIndex>index || (lastIndex==index && lastRatio>ratio))
					{
						type=2;
						GC.KeepAlive(this);
						return crossInfos;
					}
					lastIndex=index;
					lastRatio=ratio;
				}
			}
			type=1;
			return crossInfos;
		}

		/// <summary>
		/// Cuts this loop along vtxs into pieces by walking crossing records: infos in order along
		/// this loop, sortedInfos in order along vtxs. Each piece starts at a crossing whose
		/// Clockwise is true for subtraction, or false for addition. At crossings of the other
		/// direction, the path jumps along vtxs to the next crossing met there, and it follows this
		/// loop otherwise, until it returns to the start. Used records are removed, and the next
		/// piece starts from what is left. flag is 1 on success, 0 on an inconsistent walk (pieces
		/// so far are still returned), and -1 when a piece cleans down to nothing.
		/// </summary>
		private Point2DArrayArray CalculateDivide(bool isAddition,Point2DArray vtxs,List<CrossInfo> crossInfos,Point2DArrayArray clippedVtxsList,ref int flag)
		{
			List<CrossInfo> infos=new List<CrossInfo>();
			infos.AddRange(crossInfos);
			List<CrossInfo> sortedInfos=new List<CrossInfo>();
			sortedInfos.AddRange(crossInfos);
			sortedInfos.Sort(new CrossInfoComparer2());

			// Where two records in sortedInfos share one point and their directions break the
			// alternation with the record after them, the two are swapped so that directions
			// alternate along vtxs.
			for(int t=0;t<sortedInfos.Count;t++)
			{
				int w=t+1!=sortedInfos.Count ? t+1 : 0;
				int x=w+1!=sortedInfos.Count ? w+1 : 0;
				CrossInfo info1=sortedInfos[t];
				CrossInfo info2=sortedInfos[w];
				CrossInfo info3=sortedInfos[x];
				if(info2.Clockwise==info3.Clockwise && info1.Clockwise!=info2.Clockwise)
				{
					Point2D d=info1.Point-info2.Point;
					if(d.IsNear(0.001))
					{
						sortedInfos[t]=info2;
						sortedInfos[w]=info1;
					}
				}
			}

			Point2DArrayArray ret=new Point2DArrayArray();
			bool isError=false;
			while(infos.Count!=0)
			{
				List<CrossInfo> usedInfos=new List<CrossInfo>();
				Point2DArray divided=new Point2DArray();
				int s=-1;
				for(int i=0;i<infos.Count;i++)
				{
					if(isAddition ? !infos[i].Clockwise : infos[i].Clockwise)
					{
						s=i;
						break;
					}
				}
				if(s==-1)
				{
					break;
				}

				CrossInfo start=infos[s];
				int d=s;
				int c;
				do
				{
					if(usedInfos.Contains(infos[d]))
					{
						isError=true;
					}
					else
					{
						usedInfos.Add(infos[d]);
					}
					c=d+1<infos.Count ? d+1 : 0;

					// This step runs along vtxs, so c becomes the next crossing met along vtxs
					// that is not at d's point. If that crossing has d's own direction, the walk
					// is marked as an error.
					if(isAddition ? infos[d].Clockwise : !infos[d].Clockwise)
					{
						int sortedFrom=sortedInfos.IndexOf(infos[d]);
						int sortedTo=sortedInfos.IndexOf(infos[c]);
						int e=sortedFrom+1!=sortedInfos.Count ? sortedFrom+1 : 0;
						while(e!=sortedTo)
						{
							Point2D samePt=sortedInfos[sortedFrom].Point-sortedInfos[e].Point;
							if(!samePt.IsNear(0.001))
							{
								if(sortedInfos[e].Clockwise==sortedInfos[sortedFrom].Clockwise)
								{
									isError=true;
								}
								c=infos.IndexOf(sortedInfos[e]);
								break;
							}
							e=e+1!=sortedInfos.Count ? e+1 : 0;
						}
					}

					if(isError)
					{
						break;
					}

					// toVtxs and toThis choose which boundary joins d to c, and a step between
					// equal directions adds nothing. When d and c lie on the same edge with c
					// further along, the join is only the straight piece between them.
					bool toVtxs=isAddition ? (infos[d].Clockwise && !infos[c].Clockwise) : (!infos[d].Clockwise && infos[c].Clockwise);
					bool toThis=isAddition ? (!infos[d].Clockwise && infos[c].Clockwise) : (infos[d].Clockwise && !infos[c].Clockwise);
					if(toVtxs)
					{
						// With clippedVtxsList, each stretch along vtxs is also kept as its own
						// array and then appended to the piece.
						Point2DArray r=clippedVtxsList!=null ? new Point2DArray() : divided;
						r.points.Add(infos[d].Point);
						GC.KeepAlive(r);
						// ClipingDivide passes vtxs as null, so the stretch then joins the two
						// crossing points directly.
						if(vtxs!=null)
						{
							if(!(infos[d].Index2==infos[c].Index2 && infos[d].Ratio2<infos[c].Ratio2))
							{
								int p=infos[d].Index2+1<vtxs.Count ? infos[d].Index2+1 : 0;
								int z=infos[c].Index2;
								while(p!=z)
								{
									r.points.Add(vtxs[p]);
									GC.KeepAlive(r);
									p=p+1<vtxs.Count ? p+1 : 0;
								}
								r.points.Add(vtxs[z]);
								GC.KeepAlive(r);
							}
						}
						r.points.Add(infos[c].Point);
						GC.KeepAlive(r);
						if(clippedVtxsList!=null)
						{
							clippedVtxsList.Add(r);
							divided.points.AddRange(r.points);
							GC.KeepAlive(divided);
						}
					}
					else if(toThis)
					{
						if(infos[d].Index1==infos[c].Index1 && infos[d].Ratio1<infos[c].Ratio1)
						{
							divided.points.Add(infos[c].Point);
							GC.KeepAlive(divided);
						}
						else
						{
							int n=infos[d].Index1+1<Count ? infos[d].Index1+1 : 0;
							int y=infos[c].Index1;
							while(n!=y)
							{
								divided.points.Add(this[n]);
								GC.KeepAlive(divided);
								n=n+1<Count ? n+1 : 0;
							}
							divided.points.Add(this[y]);
							GC.KeepAlive(divided);
						}
					}
					d=c;
				}
				while(start!=infos[c]);

				// Near duplicates, made where crossings meet vertices, are removed before the
				// piece is kept.
				divided.RemoveContinueNearPoint(true);
				if(divided.Count<=0)
				{
					flag=-1;
					GC.KeepAlive(this);
					return ret;
				}
				ret.Add(divided);
				foreach(CrossInfo used in usedInfos)
				{
					infos.Remove(used);
					sortedInfos.Remove(used);
				}
				if(isError)
				{
					break;
				}
			}
			flag=isError ? 0 : 1;
			GC.KeepAlive(this);
			return ret;
		}

		private Point2DArrayArray OpeningDivide(Point2DArray vtxs,List<CrossInfo> crossInfos,ref int flag)
		{
			return CalculateDivide(false,vtxs,crossInfos,null,ref flag);
		}

		/// <summary>
		/// Builds the single piece left when vtxs crosses this loop in matching order. The records
		/// are walked in order along this loop. A step from a non-Clockwise to a Clockwise record
		/// follows vtxs between them, a step from Clockwise to non-Clockwise follows this loop, and
		/// steps between equal directions add nothing. The crossing points themselves enter through
		/// the vtxs stretches. flag becomes 1, or -1 with a null result if nothing is left.
		/// </summary>
		private Point2DArray OpeningCross(Point2DArray vtxs,List<CrossInfo> crossInfos,ref int flag)
		{
			Point2DArray ret=new Point2DArray();
			for(int b=0;b<crossInfos.Count;b++)
			{
				int c=b+1<crossInfos.Count ? b+1 : 0;
				if(!crossInfos[b].Clockwise && crossInfos[c].Clockwise)
				{
					ret.points.Add(crossInfos[b].Point);
					GC.KeepAlive(ret);
					if(!(crossInfos[b].Index2==crossInfos[c].Index2 && crossInfos[b].Ratio2<crossInfos[c].Ratio2))
					{
						int e=crossInfos[b].Index2+1<vtxs.Count ? crossInfos[b].Index2+1 : 0;
						int n=crossInfos[c].Index2;
						while(e!=n)
						{
							ret.points.Add(vtxs[e]);
							GC.KeepAlive(ret);
							e=e+1<vtxs.Count ? e+1 : 0;
						}
						ret.points.Add(vtxs[n]);
						GC.KeepAlive(ret);
					}
					ret.points.Add(crossInfos[c].Point);
					GC.KeepAlive(ret);
				}
				else if(crossInfos[b].Clockwise && !crossInfos[c].Clockwise)
				{
					if(crossInfos[b].Index1==crossInfos[c].Index1 && crossInfos[b].Ratio1<crossInfos[c].Ratio1)
					{
						ret.points.Add(crossInfos[c].Point);
						GC.KeepAlive(ret);
					}
					else
					{
						int d=crossInfos[b].Index1+1<Count ? crossInfos[b].Index1+1 : 0;
						int h=crossInfos[c].Index1;
						while(d!=h)
						{
							ret.points.Add(this[d]);
							GC.KeepAlive(ret);
							d=d+1<Count ? d+1 : 0;
						}
						ret.points.Add(this[h]);
						GC.KeepAlive(ret);
					}
				}
			}
			ret.RemoveContinueNearPoint(true);
			if(ret.Count<=0)
			{
				flag=-1;
				GC.KeepAlive(this);
				return null;
			}
			flag=1;
			return ret;
		}

		/// <summary>
		/// Tries every vertex pair for the shortest bridge from vertexs[b] to vtxs[a]. A bridge
		/// qualifies when vtxs[a] is on the IsLeft side of vertex b and the bridge crosses the
		/// edges of neither loop, checked by IsCross on each. Those checks run only when the pair
		/// would beat the current best. The result is false, with insertIndex -1, when no pair
		/// qualifies.
		/// </summary>
		private static bool OpeningInclude_GetDistance(Point2DArray vertexs,Point2DArray vtxs,ref int insertIndex,ref int startIndex,ref double distance)
		{
			insertIndex=-1;
			startIndex=-1;
			distance=0.0;
			for(int b=0;b<vertexs.Count;b++)
			{
				for(int a=0;a<vtxs.Count;a++)
				{
					Point2D d=vertexs[b]-vtxs[a];
					double length=d.Length();
					if(insertIndex<0 || length<distance)
					{
						if(vertexs.IsLeft(b,vtxs[a]) && !vertexs.IsCross(b,vtxs[a]) && !vtxs.IsCross(a,vertexs[b]))
						{
							insertIndex=b;
							startIndex=a;
							distance=length;
						}
					}
				}
			}
			return insertIndex!=-1;
		}

		/// <summary>
		/// Joins a loop lying inside this one into it through the bridge from
		/// OpeningInclude_GetDistance, giving one outline with a doubled slit. The result has Count
		/// + vtxs.Count + 2 points before cleanup. Example: this [A,B,C,D] bridged at B to the hole
		/// [p,q,r] at p gives [A,B,p,q,r,p,B,C,D]. When clipping, the clip loop itself is returned
		/// as the intersection, not a copy. flag 0 with null means vtxs[0] is neither inside nor on
		/// this, or no bridge was found.
		/// </summary>
		private Point2DArray OpeningInclude(bool cliping,Point2DArray vtxs,ref int flag)
		{
			SpatialResult result=Spatial(vtxs[0]);
			if((result & SpatialResult.InSide)==0 && (result & SpatialResult.OnLine)==0)
			{
				flag=0;
				GC.KeepAlive(this);
				return null;
			}
			if(cliping)
			{
				flag=1;
				return vtxs;
			}
			Point2DArray ret=Clone();
			int insertIndex=-1;
			int startIndex=-1;
			double distance=0.0;
			if(!OpeningInclude_GetDistance(ret,vtxs,ref insertIndex,ref startIndex,ref distance))
			{
				flag=0;
				GC.KeepAlive(this);
				return null;
			}
			// Duplicating the bridge vertex gives the slit its two sides: one copy leads into the
			// hole and the other receives the path coming back.
			ret.points.Insert(insertIndex,ret[insertIndex]);
			GC.KeepAlive(ret);
			for(int i=0;i<vtxs.Count;i++)
			{
				insertIndex++;
				ret.points.Insert(insertIndex,vtxs[startIndex]);
				GC.KeepAlive(ret);
				startIndex++;
				if(startIndex>=vtxs.Count)
					startIndex=0;
			}
			// The hole's start vertex is added a second time, so the path returns along the bridge
			// from the point where it entered.
			insertIndex++;
			ret.points.Insert(insertIndex,vtxs[startIndex]);
			GC.KeepAlive(ret);
			ret.RemoveContinueNearPoint(true);
			if(ret.Count<=0)
			{
				flag=0;
				GC.KeepAlive(this);
				return null;
			}
			flag=1;
			return ret;
		}

		/// <summary>
		/// Runs CalculateDivide without vtxs, so each stretch along the other loop is the straight
		/// join of its two crossings. Those joins are also collected in clippedVtxsList.
		/// </summary>
		internal Point2DArrayArray ClipingDivide(List<CrossInfo> crossInfos,Point2DArrayArray clippedVtxsList,ref int flag)
		{
			return CalculateDivide(false,null,crossInfos,clippedVtxsList,ref flag);
		}

		/// <summary>
		/// Unites vtxs with this loop through CalculateDivide in addition mode. Each piece is
		/// cleaned by RemoveOnLinePoint in loop mode. Clockwise pieces are holes and go to
		/// openingList, the first counterclockwise piece is returned, and any further
		/// counterclockwise pieces are dropped. A successful walk with no counterclockwise piece
		/// sets flag to -1.
		/// </summary>
		internal Point2DArray CombineDivide(Point2DArray vtxs,List<CrossInfo> crossInfos,Point2DArrayArray openingList,ref int flag)
		{
			Point2DArrayArray divided=CalculateDivide(true,vtxs,crossInfos,null,ref flag);
			Point2DArray ret=null;
			foreach(Point2DArray part in divided)
			{
				part.RemoveOnLinePoint(true,1.523086712301197e-06);
				if(part.IsClockwise())
				{
					openingList.Add(part);
				}
				else if(ret==null)
				{
					ret=part;
				}
			}
			if(flag>0 && ret==null)
			{
				flag=-1;
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Finds where the infinite line through point along vector crosses edge index. point and
		/// point+vector are rotated into the edge's frame, with the edge start at the origin and
		/// the edge along +x up to length. The line's crossing with the x axis gives Ratio1 along
		/// the edge, and Ratio2 is the parameter along vector. A line parallel to the edge gives an
		/// infinite or NaN crossX and is not recorded. Index2 is 0 because there is no second loop.
		/// </summary>
		private List<CrossInfo> GetCrossInfo(int index,Point2D point,Point2D vector)
		{
			List<CrossInfo> ret=new List<CrossInfo>();
			if(points.Count<2)
			{
				GC.KeepAlive(this);
				return ret;
			}
			int next=index+1<points.Count ? index+1 : 0;
			Point2D basePt=points[index];
			Point2D lineVec=points[next];
			lineVec-=basePt;
			double length=lineVec.Length();
			double cos=lineVec.X/length;
			double sin=lineVec.Y/length;

			Point2D vec=point-basePt;
			Point2D pt1;
			pt1.X=vec.X*cos+vec.Y*sin;
			pt1.Y=vec.Y*cos-vec.X*sin;
			vec=point+vector-basePt;
			Point2D pt2;
			pt2.X=vec.X*cos+vec.Y*sin;
			pt2.Y=vec.Y*cos-vec.X*sin;

			double crossX=pt1.X-(pt2.X-pt1.X)*(pt1.Y/(pt2.Y-pt1.Y));
			if(crossX>-0.001 && crossX<length+0.001)
			{
				CrossInfo info=new CrossInfo();
				double ratio=crossX/length;
				info.Ratio1=ratio;
				info.Ratio2=pt1.Y/(pt1.Y-pt2.Y);
				info.Point=basePt+lineVec*ratio;
				info.Index1=index;
				info.Index2=0;
				info.Clockwise=pt1.Y>pt2.Y;
				InsertByRatio1(ret,info);
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Keeps the list sorted by Ratio1 and places a new record after any record with an equal
		/// ratio. Example: ratios [0.2, 0.5] take 0.3 at index 1 and a second 0.5 at the end.
		/// </summary>
		private static void InsertByRatio1(List<CrossInfo> list,CrossInfo info)
		{
			for(int i=0;i<list.Count;i++)
			{
				if(list[i].Ratio1>info.Ratio1)
				{
					list.Insert(i,info);
					return;
				}
			}
			list.Add(info);
		}

		/// <summary>
		/// Records every crossing of the loop pts with edge index of this loop, in the edge's
		/// rotated frame, where positive y is left of the edge. h runs from -1, so each pts edge is
		/// visited once, from pts[0]→pts[1] to pts[Count-1]→pts[0], and Index2 is h+1, the start of
		/// that edge. Edges lying along the axis are ignored. A vertex of pts on the axis counts
		/// only when the vertex beyond it shows the boundary passing to the other side, so a touch
		/// without a crossing is skipped.
		/// </summary>
		private List<CrossInfo> GetCrossInfo(int index,Point2DArray pts)
		{
			List<CrossInfo> ret=new List<CrossInfo>();
			if(points.Count<2 || pts.Count<2)
			{
				GC.KeepAlive(this);
				return ret;
			}
			int next=index+1<points.Count ? index+1 : 0;
			Point2D basePt=points[index];
			Point2D lineVec=points[next];
			lineVec-=basePt;
			double length=lineVec.Length();
			double cos=lineVec.X/length;
			double sin=lineVec.Y/length;

			Point2D vec=pts[0]-basePt;
			Point2D cur;
			cur.X=vec.X*cos+vec.Y*sin;
			cur.Y=vec.Y*cos-vec.X*sin;
			for(int h=-1;h+1<pts.Count;h++)
			{
				int x=h+2<pts.Count ? h+2 : 0;
				vec=pts[x]-basePt;
				Point2D nextPt;
				nextPt.X=vec.X*cos+vec.Y*sin;
				nextPt.Y=vec.Y*cos-vec.X*sin;
				double y1=cur.Y;
				double y2=nextPt.Y;
				if(!Calc.IsNearZero(y1) || !Calc.IsNearZero(y2))
				{
					if((y1>-0.001 && y2<0.001) || (y1<0.001 && y2>-0.001))
					{
						bool skip=false;
						if(Calc.IsNearZero(y1))
						{
							int prev=h<0 ? pts.Count-1 : h;
							vec=pts[prev]-basePt;
							double prevY=vec.Y*cos-vec.X*sin;
							if((!(y2>0.0) || !(prevY<0.001)) && (!(y2<0.0) || !(prevY>-0.001)))
								skip=true;
						}
						else if(Calc.IsNearZero(y2))
						{
							int nextNext=x+1<pts.Count ? x+1 : 0;
							vec=pts[nextNext]-basePt;
							double nextNextY=vec.Y*cos-vec.X*sin;
							if((!(y1>0.0) || !(nextNextY<0.001)) && (!(y1<0.0) || !(nextNextY>-0.001)))
								skip=true;
						}
						if(!skip)
						{
							// Interpolates the x where the pts edge meets y=0; Ratio2 is the same
							// crossing as a fraction of that edge. Example: cur (1,2) and nextPt
							// (3,-2) give crossX 2 and Ratio2 0.5.
							double crossX=cur.X-(nextPt.X-cur.X)*(y1/(y2-y1));
							if(crossX>-0.001 && crossX<length+0.001)
							{
								CrossInfo info=new CrossInfo();
								double ratio=crossX/length;
								info.Ratio1=ratio;
								info.Ratio2=y1/(y1-y2);
								info.Point=basePt+lineVec*ratio;
								info.Index1=index;
								info.Index2=h+1;
								info.Clockwise=y1>y2;
								InsertByRatio1(ret,info);
							}
						}
					}
				}
				cur=nextPt;
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Collects the line crossings over every edge in edge order, then ReviseCrossInfo makes
		/// their directions alternate.
		/// </summary>
		internal List<CrossInfo> GetCrossInfo(Point2D point,Point2D vector)
		{
			List<CrossInfo> ret=new List<CrossInfo>();
			for(int i=0;i<points.Count;i++)
			{
				List<CrossInfo> infos=GetCrossInfo(i,point,vector);
				if(infos.Count>0)
				{
					ret.AddRange(infos);
				}
			}
			ReviseCrossInfo(ret);
			return ret;
		}

		/// <summary>
		/// Returns all crossings with pts in order along this loop (by edge index, then Ratio1),
		/// cleaned by ReviseCrossInfo so that Clockwise alternates. CheckOpeningGeometryType and
		/// Spatial(Point2DArray) start from this.
		/// </summary>
		internal List<CrossInfo> GetCrossInfo(Point2DArray pts)
		{
			List<CrossInfo> ret=new List<CrossInfo>();
			for(int i=0;i<points.Count;i++)
			{
				List<CrossInfo> infos=GetCrossInfo(i,pts);
				if(infos.Count>0)
				{
					ret.AddRange(infos);
				}
			}
			ReviseCrossInfo(ret);
			return ret;
		}

		/// <summary>
		/// Repeats passes until the records, taken cyclically, alternate in Clockwise. For
		/// neighbours a and b with the same direction, one is removed: a if it coincides with its
		/// predecessor on the same edge, else b if it coincides with its successor on the same
		/// edge, else a when both are Clockwise and b otherwise. Two opposite records at one point
		/// on consecutive edges of this loop are both removed. The indices step back after each
		/// removal so the same position is examined again.
		/// </summary>
		private void ReviseCrossInfo(List<CrossInfo> crossInfos)
		{
			bool isRevised;
			do
			{
				isRevised=false;
				if(crossInfos.Count<=0)
					break;
				int c=-1;
				int a=0;
				int d=1;
				do
				{
					int prev=c<0 ? crossInfos.Count-1 : c;
					int b=d<crossInfos.Count ? d : 0;
					int e=b+1<crossInfos.Count ? b+1 : 0;
					if(crossInfos[a].Clockwise==crossInfos[b].Clockwise)
					{
						Point2D prevD=crossInfos[prev].Point-crossInfos[a].Point;
						Point2D nextD=crossInfos[b].Point-crossInfos[e].Point;
						if(crossInfos[prev].Index1==crossInfos[a].Index1 && prevD.IsNear(0.001))
						{
							crossInfos.RemoveAt(a);
						}
						else if(crossInfos[b].Index1==crossInfos[e].Index1 && nextD.IsNear(0.001))
						{
							crossInfos.RemoveAt(b);
						}
						else if(crossInfos[a].Clockwise)
						{
							crossInfos.RemoveAt(a);
						}
						else
						{
							crossInfos.RemoveAt(b);
						}
						a--;
						d--;
						c--;
						isRevised=true;
					}
					else
					{
						Point2D sameD=crossInfos[a].Point-crossInfos[b].Point;
						if(sameD.IsNear(0.001))
						{
							int h=crossInfos[a].Index1+1<points.Count ? crossInfos[a].Index1+1 : 0;
							if(h==crossInfos[b].Index1)
							{
								crossInfos.RemoveAt(b);
								if(b>a)
								{
									crossInfos.RemoveAt(a);
									a--;
									d--;
									c--;
								}
								else if(b<a)
								{
									// When b wrapped to 0 and a was the last record, removing b
									// shifts a down to index c, so RemoveAt(c) removes a.
									crossInfos.RemoveAt(c);
									a-=2;
									d-=2;
									c-=2;
								}
								isRevised=true;
							}
						}
					}
					a++;
					d++;
					c++;
				}
				while(a<crossInfos.Count);
			}
			while(isRevised);
			GC.KeepAlive(this);
		}
		#endregion Point Division


        #region Spatial
        /// <summary>
        /// One edge of the outline, from S to E, where LineNo is the index of point S. M is the
        /// midpoint, Vector the unit direction, and Line the same segment as a 3D Line.
        /// </summary>
        private class TagShapeLine 
        {
            public Point2D M
            {
                get
                {
                    Point2D ret = (S+E)*0.5;
                    GC.KeepAlive(this);
                    return ret;
                }
            }
            public Line Line 
            {
                get 
                {
                    Line ret;
                    Point s = E.op_Implicit();
                    Point e = S.op_Implicit();
                    ret.E=s;
                    ret.S=e;
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            public Point2D S;
            public Point2D E;

            public int LineNo;
            
            public double Length
            {
                get
                {
                    double ret;

                    var v = E;
                    var v2 = S - v;

                    ret = v2.Length();                
                    GC.KeepAlive(this);
                    return ret;
                } 
            }
            
            public Point2D Vector 
            {
                get 
                {
                    var v = E - S;
                    Point2D ret = v.UnitVector();
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }

        /// <summary>
        /// With isEffectLength, longer edges sort first when their lengths differ beyond
        /// Calc.IsNearValue. Otherwise, or when lengths are equal, edges sort ascending by the
        /// Valvavan of their Line.Middle with their own direction, and near-equal values count as
        /// equal.
        /// </summary>
        private class TagShapeLineComparer : IComparer<TagShapeLine> 
        {
            private bool isEffectLength;

            public TagShapeLineComparer(bool isEffectLength) 
            {
                this.isEffectLength=isEffectLength;
            }

            public virtual int Compare(TagShapeLine a, TagShapeLine b)
            {
                if (isEffectLength && !Calc.IsNearValue(b.Length, a.Length)) 
                {
                    if (b.Length > a.Length)
                    {
                        return 1;
                    }
                    else 
                    {
                        return -1;
                    }
                } 
                Point vec;
                var v = b.Vector;
                vec=v.op_Implicit();
                var b2 = b.Line;
                var db = Point.Valvavan(b2.Middle,vec);                    
                var v2 = a.Vector;
                var vec2 = v2.op_Implicit();
                var b3 = a.Line;
                var da = Point.Valvavan(b3.Middle,vec2);
                
                if(Calc.IsNearValue(db,da))
                {
                    return 0;
                }                
                if(db<da) 
                {
                    return 1;
                }
                return -1;
            }
        }

        /// <summary>
        /// A group of edges sharing one direction, as built by GetShapeLineLists. DirectionID is
        /// set later by TryGetRectangle and TryGetShapeOfHType to order the groups, and Vector
        /// falls back to (1,0) for an empty group.
        /// </summary>
        private class TagShapeLineList 
        {
            private List<TagShapeLine> lineList;
            public uint DirectionID;
            public TagShapeLineList() 
            {
                lineList=new List<TagShapeLine>();
            }
            public List<TagShapeLine> LineList 
            {
                get { return lineList;}
            }

            public Point2D Vector
            {
                get
                {
                    Point2D ret;
                    if(lineList.Count!=0)
                    {
                        ret=lineList[0].Vector;
                    }
                    else
                    {
                        ret.X=1.0;
                        ret.Y=0.0;
                    }
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            /// <summary>
            /// Expects exactly three sorted edges and projects the ends of the two outer ones onto
            /// the middle edge, lineList[1]. The result is true when one outer edge's start and the
            /// other's end land on the middle edge's two ends while their other ends fall strictly
            /// inside it. Either of the two mirrored arrangements is accepted.
            /// </summary>
            public bool IsFlangeOfHShape()
            {
                double t1,t2,t3;

                Line l1,l,l2;
                l2= this.lineList[0].Line;
                l =this.lineList[1].Line;
                l1= this.lineList[2].Line;

                t1=l.GetProjectInterpolaterXY(l2.S);
                t2=l.GetProjectInterpolaterXY(l2.E);
                t3=l.GetProjectInterpolaterXY(l1.S);
                var interPoint1=l.GetProjectInterpolaterXY(l1.E);

                var p4 = l.Lerp(t1);
                var p5 = l.Lerp(t2);
                var p6 = l.Lerp(t3);
                var p7 = l.Lerp(interPoint1);

                var valuep4Sl = l.S;
                var n =p4-valuep4Sl;
                var x = p7 - l.E;
                if (n.IsNearXY(0.001) && x.IsNearXY(0.001) && t2>0.0 && t2 < 1.0 && t3 > 0.0 && t3 < 1.0)
                {
					GC.KeepAlive(this);
					return true;
				}

                var s1 = p6 - l.S; 
                var s2 = p5 - l.E;
                if(!(s1.IsNearXY(0.001)) || !(s2.IsNearXY(0.001)) || !(t1 > 0.0) || !(t1 < 1.0) || !(interPoint1 > 0.0) || !(interPoint1 < 1.0))
				{
                    return false;
				}
				GC.KeepAlive(this);
				return true;
			}

            /// <summary>
            /// Uses the same projections as IsFlangeOfHShape. The result is true when, projected
            /// onto the middle edge, one outer edge lies wholly at or before its start and the
            /// other wholly at or after its end, with each reaching beyond that end. Either
            /// assignment of the outer edges is accepted.
            /// </summary>
            public bool IsWebOfHShape() 
            {
                double t1,t2,t3;

                Line l1,l,l2;
                l2= this.lineList[0].Line;
                l =this.lineList[1].Line;
                l1= this.lineList[2].Line;

                t1=l.GetProjectInterpolaterXY(l2.S);
                t2=l.GetProjectInterpolaterXY(l2.E);
                t3=l.GetProjectInterpolaterXY(l1.S);
                var interPoint1=l.GetProjectInterpolaterXY(l1.E);

                var p4 = l.Lerp(t1);
                var p5 = l.Lerp(t2);
                var p6 = l.Lerp(t3);
                var p7 = l.Lerp(interPoint1);

                var n =p5-l.S;
                if (n.IsNearXY(0.001) || t2<0.0)
                {								
                    var x = p6 - l.E;
                    if ((x.IsNearXY(0.001) || t3>1.0) && (t1<0.0 && interPoint1 > 1.0))
					{
						GC.KeepAlive(this);
						return true;
					}
				}

                var s = p7 - l.S;
                if(!s.IsNearXY(0.001) && !(interPoint1 < 0.0))
				{
                    return false;
				}
                var d = p4 - l.E;                    
                if((!d.IsNearXY(0.001) && !(t1 > 1.0)) || (!(t3 < 0.0) || !(t2>1.0)))
				{
                    return false;
				}
				GC.KeepAlive(this);
				return true;
			}
        }

        /// <summary>
        /// Orders groups by DirectionID. The IDs are converted to double before subtracting, since
        /// uint subtraction would wrap round instead of going negative.
        /// </summary>
        private class TagShapeLineListComparer : IComparer<TagShapeLineList> 
        {
            public TagShapeLineListComparer()
            {}
            public virtual int Compare(TagShapeLineList a, TagShapeLineList b)
            {
                int ret = (int)Calc.Round((double)a.DirectionID - (double)b.DirectionID, 0);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Groups edges into at most 4 same-direction lists (valvavan of unit vectors near 1), longest
        /// edges first. Edges whose direction matches none of the first four are dropped, and
        /// unused slots stay null.
        /// </summary>
        private List<TagShapeLineList> GetShapeLineLists()
        {
            List<TagShapeLine> lines=new List<TagShapeLine>();
            for(int i=0;i<points.Count;i++)
            {
                int next=i==points.Count-1 ? 0 : i+1;
                TagShapeLine line=new TagShapeLine();
                line.S=points[i];
                line.E=points[next];
                line.LineNo=i;
                lines.Add(line);
            }
            lines.Sort(new TagShapeLineComparer(true));

            List<TagShapeLineList> ret=new List<TagShapeLineList>();
            for(int i=0;i<4;i++)
            {
                ret.Add(null);
            }

            foreach(TagShapeLine line in lines)
            {
                for(int i=0;i<4;i++)
                {
                    if(ret[i]==null)
                    {
                        ret[i]=new TagShapeLineList();
                        ret[i].LineList.Add(line);
                        break;
                    }
                    Point2D lineVector=line.Vector;
                    Point lineVec=lineVector.op_Implicit();
                    Point2D listVector=ret[i].Vector;
                    if(Calc.IsNearValue(Point.Valvavan(listVector.op_Implicit(),lineVec),1.0))
                    {
                        ret[i].LineList.Add(line);
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Checks that the listed edges occur round the outline in the given order. A false entry
        /// in isCurveList demands the edge right after the previous one. A true entry allows a gap,
        /// but the skipped vertices must lie inside the box aligned with vector whose corners are
        /// the previous edge's end and this edge's start. The walk may pass the array's end only
        /// once. Example: previous edge 3 and current edge 7 give step 4 and startIndex 4, so
        /// points 5 and 6 are tested.
        /// </summary>
        private bool CheckRegulationTurn(Point2D vector,List<TagShapeLineList> shapeLists,int[] shapeIndexList,int[] lineIndexList,bool[] isCurveList)
        {
            Point2D yvector=vector.Vertical();
            bool isLooped=false;
            int befLineNo=-1;
            for(int c=0;c<isCurveList.Length;c++)
            {
                int lineNo=shapeLists[shapeIndexList[c]].LineList[lineIndexList[c]].LineNo;
                if(c!=0 && !isCurveList[c])
                {
                    int next=befLineNo+1;
                    if(next==points.Count)
                    {
                        if(isLooped)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        next=0;
                        isLooped=true;
                    }
                    if(lineNo!=next)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    befLineNo=lineNo;
                }
                else
                {
                    int prevLineNo=befLineNo;
                    int step;
                    if(befLineNo<lineNo)
                    {
                        step=lineNo-befLineNo;
                        befLineNo=lineNo;
                    }
                    else
                    {
                        if(isLooped)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        step=points.Count+(lineNo-befLineNo);
                        befLineNo=lineNo;
                        isLooped=true;
                    }
                    if(c!=0 && step>=2)
                    {
                        int startIndex=prevLineNo+1;
                        if(startIndex>=points.Count)
                            startIndex=startIndex-points.Count;
                        Rectangle rect=new Rectangle();
                        Point2D center=(points[lineNo]+points[startIndex])*0.5;
                        rect.Center=center.op_Implicit();
                        Point2D diagonal=points[lineNo]-points[startIndex];
                        rect.Width=System.Math.Abs(Point2D.Valvavan(diagonal,vector));
                        rect.Height=System.Math.Abs(Point2D.Valvavan(diagonal,yvector));
                        rect.Vector=vector.op_Implicit();
                        rect.Normal=Point.ZVector;
                        for(int e=startIndex+1;e-startIndex<step-1;e++)
                        {
                            int index=e>=points.Count ? e-points.Count : e;
                            Point pt=points[index].op_Implicit();
                            if((rect.SpatialXY(pt) & SpatialResult.InSide)==0)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Recognises a rectangle and fills shape on success; on false, shape is left as passed.
        /// Four points pass when every consecutive edge pair has a near-zero Valvavan. The centre
        /// is then the middle of the 0–2 diagonal, and width and height are the lengths of edges
        /// 0→1 and 1→2. With more points, four edge groups must be arranged and sized consistently,
        /// and the corners must pass CheckRegulationTurn.
        /// </summary>
        public bool TryGetRectangle(ref Rectangle shape) 
        {
            int i;
            if(points.Count<4) 
            {
                GC.KeepAlive(this);
                return false;
            }

            if(points.Count==4) 
            {
                Point2D p1,p2,p3,p4,w;

                for(i=0;i<4;i++)
                {
                    int next1,next2;
                    next1=i==3 ? 0 : i+1;
                    next2=next1==3 ? 0 : next1+1;

                    p1=points[i];
                    p2=points[next1];
                    p3=points[next2];
                    p4=p3 - p2;
                    w=p2-p1;

                    if(!Calc.IsNearZero(Point2D.Valvavan(p4,w)))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

                p1=points[0];
                p2=points[2];
                p3=points[1] - points[0];
                p4=p3.UnitVector();

                shape.Center=((p1+p2)*0.5).op_Implicit();
                shape.Normal=Point.ZVector;
                shape.Vector=p4.op_Implicit();
                shape.Width=(points[0] - points[1]).Length();
                shape.Height=(points[1] - points[2]).Length();
            }
            else 
            {
                int j;
                List<TagShapeLineList> shapeLists;
                Point2D vec,bvec;

                shapeLists=GetShapeLineLists();                       

                // Each of the four groups must hold exactly one edge, so every other edge differs
                // in direction from all four. Those other edges can only form the corners.
                for(i=0;i<shapeLists.Count;i++)
                {
                    if(shapeLists[i]==null || shapeLists[i].LineList.Count!=1)
                    {
                        return false;
                    }
                }

                vec=shapeLists[0].Vector;
                bvec=vec.Vertical();

                shapeLists[0].DirectionID=1;
                int cnt1;
                int cnt2;		

                cnt1=0;
                cnt2=0;

                // Group 0 gets ID 1, the group opposite it gets 3, and the two with near-zero
                // Valvavan against it get 2 and 4. Any other direction, a second opposite group or
                // a third such group rejects the shape.
                for(j=1;j<shapeLists.Count;j++)
                {
                    if(Calc.IsNearValue(Point2D.Valvavan(shapeLists[j].Vector,vec),-1.0))
                    {
                        if(cnt1!=0) 
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        shapeLists[j].DirectionID=3;
                        cnt1=1;
                    }
                    else if(Calc.IsNearZero(Point2D.Valvavan(shapeLists[j].Vector,vec)))
                    {
                        if(cnt2==0) 
                        {
                            shapeLists[j].DirectionID=2;
                        }
                        else if(cnt2==1) 
                        {
                            shapeLists[j].DirectionID=4;
                        }
                        else 
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        cnt2++;
                    }
                    else 
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

                shapeLists.Sort(new TagShapeLineListComparer());

                Point2D tmpV;

                tmpV=shapeLists[1].Vector;

                var p1 = shapeLists[0].LineList[0].E;
                var ax2= shapeLists[2].LineList[0].S - p1;
                // Groups 1 and 3 trade places, and take IDs 2 and 4 again, when the step from
                // group 0's end to group 2's start has a negative Valvavan with group 1's
                // direction.
                if(Point2D.Valvavan(ax2,tmpV) <0.0) 
                {
                    TagShapeLineList tmpList;

                    tmpList=shapeLists[3];
                    shapeLists[3]=shapeLists[1];
                    shapeLists[1]=tmpList;
                    shapeLists[1].DirectionID=2;
                    shapeLists[3].DirectionID=4;
                }

                double boxHeight,boxWidth;
                var p2 = shapeLists[2].LineList[0].E;
                var a = shapeLists[0].LineList[0].S - p2;
                if(!Calc.IsNearZero(Point2D.Valvavan(a,vec))) 
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var p3 = shapeLists[2].LineList[0].S;
                if (!Calc.IsNearZero(Point2D.Valvavan(shapeLists[0].LineList[0].E - p3, vec)))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var p4=shapeLists[3].LineList[0].E;
                if (!Calc.IsNearZero(Point2D.Valvavan(shapeLists[1].LineList[0].S - p4, bvec)))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var p5=shapeLists[3].LineList[0].S;
                if (!Calc.IsNearZero(Point2D.Valvavan(shapeLists[1].LineList[0].E - p5, bvec)))
                {
                    GC.KeepAlive(this);
                    return false;
                }

                var p1Middle = shapeLists[1].LineList[0].M;
                boxWidth=System.Math.Abs(Point2D.Valvavan(shapeLists[3].LineList[0].M - p1Middle,vec));
                var p2Middle = shapeLists[0].LineList[0].M;
                boxHeight=System.Math.Abs(Point2D.Valvavan(shapeLists[2].LineList[0].M - p2Middle,bvec));

                // Positions 0 and 2 hold the edges along vec and must be at least half of boxWidth
                // long. Positions 1 and 3 must be at least half of boxHeight.
                for(i=0;i<shapeLists.Count;i++)
                {
                    if(i%2==0) 
                    {
                        if(shapeLists[i].LineList[0].Length<boxWidth*0.5)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    else 
                    {
                        if(shapeLists[i].LineList[0].Length<boxHeight*0.5)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }

                int[] shapeIndexList=new int[] {0,1,2,3};                
                int[] lineIndexList=new int[] {0,0,0,0};
                bool[] isCurveList=new bool[] {true,true,true,true};

                if(!CheckRegulationTurn(vec,shapeLists,shapeIndexList,lineIndexList,isCurveList))
                {
                    return false;
                }

                Point2D vvv = shapeLists[2].LineList[0].M;
                Point2D vv2 = (shapeLists[0].LineList[0].M + vvv) * 0.5;
                shape.Center = vv2.op_Implicit();
                shape.Normal = Point.ZVector;
                shape.Vector=vec.op_Implicit();		
                shape.Width=boxWidth;
                shape.Height=boxHeight;
            }

            // Normalises the reported axis. If shape.Vector has a smaller absolute Valvavan with
            // the X axis than with the Y axis, width and height swap and the vector turns to its
            // perpendicular. The vector is then reversed if its Valvavan with the X axis is
            // negative.
            if(System.Math.Abs(Point.Valvavan(shape.Vector,Point.XVector))< System.Math.Abs(Point.Valvavan(shape.Vector,Point.YVector))) 
            {
                Calc.Swap(ref shape.Width,ref shape.Height);
                var v= shape.Vector.Vertical();
                shape.Vector=v;
            }

            if(Point.Valvavan(shape.Vector,Point.XVector)<0.0) 
            {
                shape.Vector.Reverse();
            }
            GC.KeepAlive(this);
            return true;		
        }

        /// <summary>
        /// Recognises an H-shaped outline of at least 12 points and fills shape on success; on
        /// false, shape is unchanged. Each of the four direction groups must hold exactly three
        /// edges, sorted and then classed as flange or web, with two of each needed. After ordering
        /// by ID and fixing the sides as in TryGetRectangle, neighbouring groups must have
        /// near-zero Valvavan and the middle edges of groups 0 and 2 must line up. Each web group's
        /// outer edges must also be equal in length, and the twelve edges must follow the order
        /// checked by CheckRegulationTurn.
        /// </summary>
        public bool TryGetShapeOfHType(ref ShapeOfHType shape) 
        {
            int i;

            if(points.Count<12) 
            {
                GC.KeepAlive(this);
                return false;
            }
            
            List<TagShapeLineList> shapeLists=GetShapeLineLists();

            for(i=0;i<shapeLists.Count;i++)
            {
                if(shapeLists[i]==null || shapeLists[i].LineList.Count!=3)
                {
                    return false;
                }
            }

            int cnt1;
            int cnt2;		

            for(i=0;i<shapeLists.Count;i++) 
            {
                shapeLists[i].LineList.Sort(new TagShapeLineComparer(false));
            }

            cnt1=0;
            cnt2=0;
            for(i=0;i<shapeLists.Count;i++)
            {
                if(shapeLists[i].IsFlangeOfHShape()) 
                {
                    if(cnt1==0) 
                    {
                        shapeLists[i].DirectionID=1;
                    }
                    else if(cnt1==1) 
                    {
                        shapeLists[i].DirectionID=3;
                    }
                    else 
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    cnt1++;
                }
                else if(shapeLists[i].IsWebOfHShape()) 
                {
                    if(cnt2==0) 
                    {
                        shapeLists[i].DirectionID=2;
                    }
                    else if(cnt2==1) 
                    {
                        shapeLists[i].DirectionID=4;
                    }
                    else 
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    cnt2++;
                }
                else 
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            shapeLists.Sort(new TagShapeLineListComparer());

            Point2D tmpV=shapeLists[1].Vector;
            var e0 = shapeLists[0].LineList[1].E;
            if(Point2D.Valvavan(shapeLists[2].LineList[1].S - e0,tmpV) <0.0) 
            {
                TagShapeLineList tmpList;

                tmpList=shapeLists[3];
                shapeLists[3]=shapeLists[1];
                shapeLists[1]=tmpList;
                shapeLists[1].DirectionID=2;
                shapeLists[3].DirectionID=4;
            }

            for(i=0;i<shapeLists.Count;i++) 
            {
                int next;
                next=i !=shapeLists.Count-1 ? i+1 : 0;

                if(!Calc.IsNearZero(Point2D.Valvavan(shapeLists[i].Vector,shapeLists[next].Vector)))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            Point2D vec;
            Point2D bvec;

            vec=shapeLists[0].Vector;
            bvec=vec.Vertical();

            var p1 = shapeLists[2].LineList[1].E;
            if(Calc.IsNearValue(Point2D.Valvavan(shapeLists[0].LineList[1].S,vec) , Point2D.Valvavan(p1,vec)))
            {
                var p3 = shapeLists[2].LineList[1].S;
                if (Calc.IsNearValue(Point2D.Valvavan(shapeLists[0].LineList[1].E, vec), Point2D.Valvavan(p3, vec)))
                {
                    if(Calc.IsNearValue(shapeLists[1].LineList[0].Length,shapeLists[1].LineList[2].Length)
                       && Calc.IsNearValue(shapeLists[3].LineList[0].Length,shapeLists[3].LineList[2].Length)) 
                    {                
                        // The twelve entries name, in outline order, the group and sorted position
                        // of each expected edge. The true entries, the 4th, 5th, 10th and 11th,
                        // allow skipped vertices before that edge.
                        int[] shapeIndexList=new int[] {0,1,2,1,0,1,2,3,0,3,2,3};                
                        int[] lineIndexList=new int[] {1,0,0,1,2,2,1,0,0,1,2,2};
                        bool[] isCurveList=new bool[12] {false,false,false,true,true,false,false,false,false,true,true,false};

                        if(!CheckRegulationTurn(vec,shapeLists,shapeIndexList,lineIndexList,isCurveList)) 
                        {
                            return false;
                        }
                        else 
                        {
                            Point2D vvv;
                            Point vvv1,vv,vvv2;

                            vvv = shapeLists[2].LineList[1].M;
                            var vvv21 = (shapeLists[0].LineList[1].M + vvv) * 0.5;
                            vv = vvv21.op_Implicit();
                            shape.BasePoint = vv;

                            // Width is the length of group 0's middle edge, and Height is its
                            // offset from group 2's middle edge, both measured through Valvavan
                            // with bvec. FlangeWidth comes from the middle edges of groups 1 and 3
                            // along vec, and FlangeHeight from group 2's first edge to group 0's
                            // middle edge along bvec.
                            var di2 = shapeLists[0].LineList[1];                            
                            var di1 = di2.S - shapeLists[2].LineList[1].E;
                            shape.Width=shapeLists[0].LineList[1].Length;
                            shape.Height=System.Math.Abs(Point2D.Valvavan(di1,bvec));

                            var vv7 = shapeLists[3].LineList[1].M;
                            var vv3 = shapeLists[1].LineList[1].M - vv7;
                            shape.FlangeWidth=System.Math.Abs(Point2D.Valvavan(vv3,vec));

                            var vv6 = shapeLists[2].LineList[0].M;
                            var vv4 = shapeLists[0].LineList[1].M - vv6;
                            shape.FlangeHeight=System.Math.Abs(Point2D.Valvavan(vv4,bvec));

                            vvv2 = vec.op_Implicit();
                            shape.Vector=vvv2;
                            vvv1 = Point.ZVector;
                            shape.Normal = vvv1;

                            var vvvX = Point.XVector;
                            if (Point.Valvavan(shape.Vector, vvvX) < 0.0)
                            {
                                shape.Vector.Reverse();
                            }
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else 
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Recognises a four-point trapezoid and fills trapezoid on success. The opposite edges 0→1
        /// and 2→3, then 1→2 and 3→0, are tested for opposite directions (Valvavan of unit vectors
        /// near -1). In a qualifying pair, the longer edge becomes the bottom (p1I→p2I) and the
        /// shorter the top (p3I→p4I). If both pairs qualify, the second replaces the first only
        /// when both its top and its bottom are longer. Example: (0,0),(4,0),(3,2),(1,2) give the
        /// bottom (0,0)→(4,0) and the top (3,2)→(1,2), so WidthOfBottom is 4 and WidthOfTop is 2.
        /// </summary>
        public bool TryGetTrapezoid(ref Trapezoid trapezoid)
        {
            int i;
            double width, height, topWidth;
            Point2D basePoint;

            if (points.Count != 4)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point2D p1I = new Point2D();
            Point2D p2I = new Point2D();
            Point2D p3I = new Point2D();
            Point2D p4I = new Point2D();
            Point2D pv1, pv2, pv3, pv4;
            bool[] bl = new bool[2] { false, false };
            i = 2;

            do
            {
                int next2;
                if (i == 3)
                {
                    next2 = 0;
                }
                else
                {
                    next2 = i + 1;
                }

                pv1 = points[i - 2];
                pv2 = points[i - 1] - pv1;
                pv3 = pv2.UnitVector();

                pv4 = points[i];
                var pp1 = points[next2] - pv4;

                if (Calc.IsNearValue(Point2D.Valvavan(pp1.UnitVector(), pv3), -1.0))
                {
                    double value1, value3;

                    Point2D p24 = points[i - 2] - points[i - 1];
                    value1 = p24.Length();
                    Point2D p32 = points[i] - points[next2];
                    value3 = p32.Length();
                    if (value1 > value3)
                    {
                        bool isNext = true;
                        if (bl[0])
                        {
                            Point2D top = p3I - p4I;
                            Point2D bottom = p1I - p2I;
                            if (!(top.Length() < p32.Length()) || !(bottom.Length() < p24.Length()))
                            {
                                isNext = false;
                            }
                        }
                        if (isNext)
                        {
                            p3I = points[i];
                            p4I = points[next2];
                            p1I = points[i - 2];
                            p2I = points[i - 1];
                        }
                    }
                    else
                    {
                        bool isNext = true;
                        if (bl[0])
                        {
                            Point2D top = p3I - p4I;
                            Point2D bottom = p1I - p2I;
                            if (!(top.Length() < p24.Length()) || !(bottom.Length() < p32.Length()))
                            {
                                isNext = false;
                            }
                        }
                        if (isNext)
                        {
                            p3I = points[i - 2];
                            p4I = points[i - 1];
                            p1I = points[i];
                            p2I = points[next2];
                        }
                    }
                    bl[i - 2] = true;            
                }
                i++;
            }
            while (i - 2 < 2);

            if (!bl[0] && !bl[1])
            {
                GC.KeepAlive(this);
                return false;
            }

            // basePoint starts as the perpendicular of the bottom direction and is flipped so that
            // its Valvavan with p3I-p1I is not negative. Height is the absolute Valvavan of
            // p3I-p1I with it. OffsetOfXVector measures the top centre against the bottom centre
            // along the bottom direction; in the example above those centres are (2,2) and (2,0).
            // BasePoint is the bottom centre moved by basePoint*height*0.5.
            Point2D pl4;
            var x1 = p2I - p1I;
            pl4 = x1.UnitVector();
            basePoint = pl4.Vertical();
            if (Point2D.Valvavan(p3I - p1I, basePoint) < 0.0)
            {
                basePoint.Reverse();
            }

            var x2 = p1I - p2I;
            var value1P = p3I - p4I;

            width = x2.Length();
            topWidth = value1P.Length();

            var p12 = p3I - p1I;
            height = System.Math.Abs(Point2D.Valvavan(p12, basePoint));

            trapezoid.Normal = Point.ZVector;
            trapezoid.Vector = pl4.op_Implicit();
            trapezoid.WidthOfBottom = width;
            trapezoid.WidthOfTop = topWidth;
            trapezoid.Height = height;

            var bottomCenter = (p1I + p2I) * 0.5;
            var vw = (p3I + p4I) * 0.5 - bottomCenter;
            trapezoid.OffsetOfXVector = Point2D.Valvavan(vw, pl4);

            Point2D pv12;
            pv12 = basePoint * height * 0.5;
            Point2D p7 = (p1I + p2I) * 0.5 + pv12;
            trapezoid.BasePoint = p7.op_Implicit();

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Succeeds only when IsConvertToCircle accepts the outline, and the circle then comes from
        /// GetCircle. On false, shape is unchanged.
        /// </summary>
        public bool TryGetCircle(ref Circle shape) 
        {
            if(!IsConvertToCircle()) 
            {
                return false;
            }
            Circle ret = GetCircle();
            shape=ret;
            return true;
        }

        /// <summary>
        /// Accepts 12 or more points where every pair of consecutive edges has the same valvavan product
        /// of unit vectors (the same corner angle) and turns the same way, including the wrap to
        /// edge 0. Edge lengths are not compared.
        /// </summary>
        public bool IsConvertToCircle() 
        {
            if(points.Count<12) 
            {
                GC.KeepAlive(this);
                return false;
            }

            int i,next;

            double v;
            bool isLeft;
            Line befLine = new Line();
            
            v=0.0;
            isLeft=false;

            // Runs Count+1 times, and i==Count repeats edge 0, so the turn from the last edge back
            // to the first is compared too. The turn from edge 0 to edge 1 sets the reference
            // value v and the side isLeft, and every later turn must match both.
            for(i=0;i<=points.Count;i++) 
            {
                if(i==points.Count)
                {
                    next=0;
                }
                else 
                {
                    next=i;
                }

                int j1;
                if(next==points.Count-1)
                {
                    j1=0;
                }
                else 
                {
                    j1=next+1;
                }
                Point2D p1 = points[next];
                Point2D p2 = points[j1];

                Line w = new Line();
                w.S=new Point(p1.X,p1.Y,0.0);
                w.E=new Point(p2.X,p2.Y,0.0);

                if(i==0)
                {					
                    w.LengthXY();
                }
                else if(next==1)
                {
                    var vvv = befLine.Vector;
                    v=Point.Valvavan(w.Vector,vvv);
                    var vv1 = befLine.Vector;
                    var vvv1 = w.Vector;
                    isLeft=!vvv1.IsLeftVectorXY(vv1);
                }
                else 
                {
                    var vv2 = befLine.Vector;
                    if(!Calc.IsNearValue(Point.Valvavan(w.Vector,vv2),v))
                    {
                        return false;
                    }					

                    var V2 = befLine.Vector;
                    var v1 = w.Vector;
                    if((!v1.IsLeftVectorXY(V2))!=isLeft) 
                    {
                        return false;
                    }
                }
                befLine=w;
            }

            GC.KeepAlive(this);
            return true;							           			
        }

        /// <summary>
        /// Estimates the circle from two chords: 0→1 and the chord starting at Count/4. The centre
        /// is where their perpendicular bisectors meet, and the radius is its distance to point 0.
        /// With 12 points the chords are 0→1 and 3→4, which on a regular 12-gon are 90° apart, so
        /// the bisectors meet at a right angle. If the bisectors do not cross, the default Circle
        /// is returned.
        /// </summary>
        public Circle GetCircle() 
        {
            Circle ret=new Circle();

            Point vec1,vec2,vecv,vecc,vecP;

            Point2D v1_1= points[0];
            vec1.Y=v1_1.Y;
            vec1.X=v1_1.X;
            vec1.Z=0.0;
            var v1_2 = points[1];
            vec2.Y=v1_2.Y;
            vec2.X=v1_2.X;
            vec2.Z=0.0;

            int index;
            index=points.Count/4;
            var pt13 = points[index];
            Point v3_1 ;
            v3_1.Y=pt13.Y;
            v3_1.X=pt13.X;
            v3_1.Z=0.0;
            int index2;
            index2=points.Count/4+1;
            var pt23 = points[index2];
            Point v3_2;
            v3_2.Y=pt23.Y;
            v3_2.X=pt23.X;
            v3_2.Z=0.0;

            Line line12 = new Line();
            Line line22 = new Line();
            line12.S=vec1;
            line12.E=vec2;
            line22.S=v3_1;
            line22.E=v3_2;

            Point vecC = new Point();
            Point v;
            vecv=line12.Vector;
            v=vecv.Vertical();
            vecc=line22.Vector;
            vecP=vecc.Vertical();

            if(Line.GetCrossPointXY(line12.Middle,line12.Middle + v,line22.Middle,line22.Middle + vecP,ref vecC)) 
            {
                ret.Center=vecC;					
                ret.Normal=Point.ZVector;					
                ret.Vector=Point.XVector;					
                var r = line12.S;
                var s1 = vecC - r;
                ret.Radius=s1.LengthXY();
            }
            GC.KeepAlive(this);
            return ret;
        }
        #endregion Spatial
	}
}
