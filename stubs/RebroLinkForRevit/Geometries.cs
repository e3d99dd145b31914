// Stand-in for the CAD host's link library (RebroLinkForRevit.Geometries): the geometry a link
// document holds, as the program's own math shapes (lines, arcs, polyfaces) and indexed meshes.
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Math;

namespace RebroLinkForRevit.Geometries
{
	/// <summary>At which detail levels the host shows a geometry.</summary>
	public class RevitGeometryVisibility
	{
		public bool IsShownInCoarse = true;
		public bool IsShownInMedium = true;
		public bool IsShownInFine = true;
	}

	public abstract class RevitGeometry
	{
		/// <summary>Null: shown at every detail level.</summary>
		public RevitGeometryVisibility Visibility;

		public RevitGeometryVisibility GetVisibility()
		{
			return this.Visibility;
		}

		public abstract void Move(Point vector);
	}

	public class RevitGeometries : List<RevitGeometry>
	{
		public void Move(Point vector)
		{
			foreach (RevitGeometry geometry in this)
			{
				geometry.Move(vector);
			}
		}
	}

	public abstract class RevitCurve : RevitGeometry
	{
		public abstract Point PointS { get; }

		public abstract Point PointE { get; }

		/// <summary>Points along the curve, from PointS to PointE.</summary>
		public abstract PointArray Tessellate();
	}

	public class RevitLine : RevitCurve
	{
		public Line Shape;

		public override Point PointS
		{
			get { return this.Shape.S; }
		}

		public override Point PointE
		{
			get { return this.Shape.E; }
		}

		public override PointArray Tessellate()
		{
			PointArray points = new PointArray();
			points.Add(this.Shape.S);
			points.Add(this.Shape.E);
			return points;
		}

		public override void Move(Point vector)
		{
			this.Shape.S += vector;
			this.Shape.E += vector;
		}
	}

	public class RevitArc : RevitCurve
	{
		public Arc Shape;

		public override Point PointS
		{
			get { return this.Tessellate()[0]; }
		}

		public override Point PointE
		{
			get
			{
				PointArray points = this.Tessellate();
				return points[points.Count - 1];
			}
		}

		public override PointArray Tessellate()
		{
			return this.Shape.Divide();
		}

		public override void Move(Point vector)
		{
			this.Shape.Center += vector;
		}
	}

	/// <summary>A closed loop of curves.</summary>
	public class RevitCurveLoop
	{
		public List<RevitCurve> Curves = new List<RevitCurve>();

		public void Move(Point vector)
		{
			foreach (RevitCurve curve in this.Curves)
			{
				curve.Move(vector);
			}
		}
	}

	/// <summary>A planar face.</summary>
	public class RevitPolyface : RevitGeometry
	{
		public Polyface Shape = new Polyface();

		public Point CenterPoint
		{
			get { return this.Shape.GetPoints().CenterPoint; }
		}

		public Point Normal
		{
			get { return this.Shape.Normal; }
		}

		public Point Vector
		{
			get { return this.Shape.Vector; }
		}

		public override void Move(Point vector)
		{
			this.Shape.Point += vector;
		}
	}

	/// <summary>A solid; OriginalMesh is its tessellated form.</summary>
	public abstract class RevitSolid : RevitGeometry
	{
		public RevitPolygonMesh OriginalMesh;

		public override void Move(Point vector)
		{
			if (this.OriginalMesh != null)
				this.OriginalMesh.Move(vector);
		}
	}

	/// <summary>A solid blended from the lower profile to the upper one.</summary>
	public class RevitBlend : RevitSolid
	{
		public Point BasePoint;
		public Point Normal;
		public Point Vector;
		public RevitPolyface ProfileOfLower;
		public RevitPolyface ProfileOfUpper;

		public override void Move(Point vector)
		{
			base.Move(vector);
			this.BasePoint += vector;
			if (this.ProfileOfLower != null)
				this.ProfileOfLower.Move(vector);
			if (this.ProfileOfUpper != null)
				this.ProfileOfUpper.Move(vector);
		}
	}

	/// <summary>Indexed triangle/polygon meshes, each with its material colour.</summary>
	public class RevitPolygonMesh : RevitGeometry
	{
		public List<Mesh> Meshes = new List<Mesh>();
		/// <summary>Set when the host replaced the element's own geometry by this mesh.</summary>
		public bool Replaced;

		public override void Move(Point vector)
		{
			foreach (Mesh mesh in this.Meshes)
			{
				for (int i = 0; i < mesh.Vertexs.Count; i++)
				{
					mesh.Vertexs[i] = mesh.Vertexs[i] + vector;
				}
			}
		}

		public class Mesh
		{
			public List<Point> Vertexs = new List<Point>();
			public List<Face> Faces = new List<Face>();
			public uint MaterialColor;

			/// <summary>A face: the vertex indexes of its outer loop, then those of its inner loops.</summary>
			public class Face : IEnumerable
			{
				public List<int> Indexes = new List<int>();
				public List<ValleLia.Math.Mesh.FaceEdgeFlags> EdgeFlags = new List<ValleLia.Math.Mesh.FaceEdgeFlags>();
				public List<List<int>> IndexesOfInside = new List<List<int>>();

				public Face()
				{
				}

				public Face(Mesh mesh)
				{
				}

				public int CountOfInside
				{
					get { return this.IndexesOfInside.Count; }
				}

				public void Add(int index)
				{
					this.Indexes.Add(index);
				}

				public void AddEdgeFlag(ValleLia.Math.Mesh.FaceEdgeFlags flag)
				{
					this.EdgeFlags.Add(flag);
				}

				public int GetIndex(int i)
				{
					return this.Indexes[i];
				}

				public List<int> GetIndexesOfInside(int i)
				{
					return this.IndexesOfInside[i];
				}

				public IEnumerator GetEnumerator()
				{
					return this.Indexes.GetEnumerator();
				}
			}
		}
	}
}
