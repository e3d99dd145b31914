/*
 * Holds the state for one tracker: a list of candidate points, each with its own vector, an index
 * choosing the current one, alignment directions, a symbol area and level flags. Point and Vector
 * read and write through Index. GroupKey and IsEqualGroup decide whether two trackers can be
 * handled together.
 */
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// TrackerData
	/// </summary>
	public class TrackerData
	{
		#region パブリック変数
		/// <summary>
		/// Index picks the current entry in both Points and Vectors; -1, as set by the
		/// parameterless constructor, means no selection, and Point and Vector then return
		/// Point.Empty.
		/// </summary>
		public int Index;
		public PointArray Points;
		public PointArray Vectors;

		public Point RotatePoint;
		public PointArray ConnectPoints;

		public string FullID;
		public Point PartsAlignmentNormal;
		public Point PartsAlignmentVector;

		public Rectangle SymbolArea;

		public bool FirstLevelReverse;
		public bool SecondLevelReverse;
		public bool SecondLevel;

		#endregion

		#region プロパティ

		#region Point
		public Point Point
		{
			get
			{
				int n = this.Index;

				if (n < 0)
					return Point.Empty;

				else
					return this.Points[n];
			}

			set
			{
				// A point not found in Points gives a negative index, which is clamped to 0, so
				// the first point becomes the selection instead of none.
				int n = this.Points.IndexOf(value);

				this.Index = n;

				if (this.Index < 0)
					this.Index = 0;
			}
		}
		#endregion

		#region Vector
		public Point Vector
		{
			get
			{
				int n = this.Index;

				if (n < 0)
					return Point.Empty;

				else
					return this.Vectors[n];
			}

			set
			{
				int n = this.Index;

				// With no selection, the assignment is dropped silently.
				if (n < 0)
					return;

				this.Vectors[n] = value;
			}
		}
		#endregion

		#region GroupKey
		public string GroupKey
		{
			get
			{
				// Concatenates the ID with the three flags' text; for example, FullID "A" with
				// true, false, false gives "ATrueFalseFalse".
				string result = this.FullID +
						this.FirstLevelReverse.ToString() +
						this.SecondLevelReverse.ToString() +
						this.SecondLevel.ToString();

				return result;
			}
		}
		#endregion
		#endregion
		#region constructor

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TrackerData(int index, PointArray points, PointArray connectPoints, string fullID, Point normal, Point vector, Rectangle symbolArea, bool firstLevelReverse)
		{
			this.Index = index;
			this.Points = points;
			this.Vectors = new PointArray();

			// Fills one empty vector per point so that Vectors[n] exists for any valid index into
			// Points.
			for (int i = 0; i < points.Count; ++i)
				this.Vectors.Add(Point.Empty);

			this.RotatePoint = Point.Empty;
			this.ConnectPoints = connectPoints;
			this.FullID = fullID;
			this.PartsAlignmentNormal = normal;
			this.PartsAlignmentVector = vector;
			this.SymbolArea = symbolArea;
			this.FirstLevelReverse = firstLevelReverse;
			this.SecondLevelReverse = false;
			this.SecondLevel = false;
		}
		#endregion

		#region constructor

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TrackerData()
		{
			this.Index = -1;
			this.Points = new PointArray();
			this.Vectors = new PointArray();
			this.RotatePoint = Point.Empty;
			this.ConnectPoints = new PointArray();
			this.FullID = "";
			this.PartsAlignmentNormal = Point.Empty;
			this.PartsAlignmentVector = Point.Empty;
			this.FirstLevelReverse = false;
			this.SecondLevelReverse = false;
			this.SecondLevel = false;
		}
		#endregion

		#region public

		#region IsRotatePoint

		public bool IsRotatePoint(Point point)
		{
			// Compares against the currently selected entry of Points, not the RotatePoint field.
			bool result = this.Point.IsNear(point);

			return result;
		}
		#endregion

		#region IsEqualGroup
		public bool IsEqualGroup(TrackerData trackerData)
		{
			// Cheap string check first; the direction tests run only when the keys match.
			if (this.GroupKey != trackerData.GroupKey)
				return false;

			if (!this.PartsAlignmentNormal.IsSameDirection(trackerData.PartsAlignmentNormal))
				return false;

			if (!this.PartsAlignmentVector.IsSameDirection(trackerData.PartsAlignmentVector))
				return false;

			return true;
		}
		#endregion
		#endregion
	}
}
