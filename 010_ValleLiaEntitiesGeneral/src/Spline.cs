/*
 * Models an editable spline entity whose points and pen, hatch, paint and shading attributes all
 * live in one owned primitive, with this class adding undo backup, named parameters, parameter
 * links and editing operations on top. Each setter that changes state first compares with the
 * current value and returns early when nothing changes, otherwise calls Backup before writing, so
 * one undo entry is recorded per real change. String parameter names such as StartPoint, EndPoint,
 * BasePoint and indexed pass points route through GetParameter and SetParameter onto the same
 * properties. Point edits through ModifyPoint end in EntityReCreate, which merges coincident
 * neighbours and shifts link names to match the shorter point list. DeleteRangeCutEntity splits
 * the spline by a rectangle into new open splines and re-targets links onto them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Color = System.Drawing.Color;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {
	/// <summary>
	/// Every geometric and visual value is read from and written to the primitive field, so
	/// copying, reading, writing and drawing all delegate to it; the many GC.KeepAlive(this) calls
	/// keep this entity reachable until after the primitive call ends.
	/// </summary>
	[Serializable]
	public class Spline: CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IMeasure, IModifyPoint, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType {
		/// <summary>
		/// Created in the constructor and never reassigned; Copy and Read fill its contents in
		/// place, so it is never null.
		/// </summary>
		private global::ValleLia.Primitives.Spline primitive;

		public Spline(): base() {
			this.primitive = new global::ValleLia.Primitives.Spline();
		}
		#region プロパティ
		/// <summary>
		/// Paper mode is simply the negation of IsModel. Going to paper maps each point by the
		/// drawing surface matrix, then scale, then offset; going back undoes this in reverse order
		/// with the viewport, subtracting the offset, applying the reverse matrix and dividing by
		/// the scale. Example with identity matrix, scale 2 and offset (10,0): (1,0) becomes (2,0)
		/// then (12,0), and back becomes (2,0) then (1,0). A null surface still sets LayoutID; a
		/// null viewport leaves everything but the backup unchanged.
		/// </summary>
		public bool PaperModel {
			get { return (! IsModel); }
			set {
				// Returning before Backup keeps an unchanged assignment from recording an undo
				// step.
				if (this.PaperModel == value) {
					return;
				}
				this.Backup();
				if (value) {
					IDrawingSurface drawingSurface = base.OwnerDrawingSurface;
					if (drawingSurface != null) {
						int count = this.primitive.Points.Count;
						for (int i = 0; i < count; ++i) {
							this.primitive.Points[i] *= drawingSurface.TransformMatrix;
							this.primitive.Points[i] *= drawingSurface.TransformScale;
							this.primitive.Points[i] += drawingSurface.TransformOffset;
						}
					}
					this.LayoutID = this.CurrentLayoutID;
				} else {
					Viewport viewport = base.CurrentViewport;
					if (viewport != null) {
						int count = this.primitive.Points.Count;
						for (int i = 0; i < count; ++i) {
							this.primitive.Points[i] += (- viewport.TransformOffset);
							this.primitive.Points[i] *= viewport.TransformReverseMatrix;
							this.primitive.Points[i] *= 1.0d / viewport.Scale;
						}
						this.LayoutID = 0;
						this.ViewportName = viewport.Name;
					}
				}
			}
		}
		/// <summary>
		/// Pen color, width and pattern, CG color and Closed all follow the same compare, Backup,
		/// write pattern against the primitive.
		/// </summary>
		public override short PenColor {
			get { return this.primitive.PenColor; }
			set {
				if (this.primitive.PenColor == value) {
					return;
				}
				this.Backup();
				this.primitive.PenColor = value;
			}
		}
		public override short PenWidth {
			get { return this.primitive.PenWidth; }
			set {
				if (this.primitive.PenWidth == value) {
					return;
				}
				this.Backup();
				this.primitive.PenWidth = value;
			}
		}
		public override short PenPattern {
			get { return this.primitive.PenPattern; }
			set {
				if (this.primitive.PenPattern == value) {
					return;
				}
				this.Backup();
				this.primitive.PenPattern = value;
			}
		}
		/// <summary>
		/// Choosing a style also resets the pitch to that style's default pitch from the
		/// application hatch table, so any custom pitch is dropped.
		/// </summary>
		public override		short HatchStyle {
			get { return this.primitive.HatchStyle; }
			set {
				if (this.primitive.HatchStyle != value) {
					this.Backup();
					this.primitive.HatchStyle = value;
					this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// The type is derived from the stored style id rather than stored itself. Setting a type
		/// picks the style id nearest to that type at the current pitch, and fills in the style's
		/// pitch only when the stored pitch is below 0.1, which the code treats as unset.
		/// </summary>
		public override		short HatchStyleType {
			get {
				short ret = Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
				GC.KeepAlive(this);
				return ret;
			}
			set {
				short ret = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.primitive.HatchStyle != ret) {
					this.Backup();
					this.primitive.HatchStyle = ret;
					global::ValleLia.Primitives.Spline sp = this.primitive;
					if (sp.HatchStyle > 0 && sp.HatchPitch < 0.1f) {
						float pitch = Application.HatchStyles.GetHatchPitch(sp.HatchStyle);
						this.primitive.HatchPitch = pitch;
					}
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// A stored pitch under 0.1 reads as the style's default pitch. The setter ignores values
		/// under 0.1 and, after storing a valid pitch, re-picks the style id nearest to the current
		/// type at that pitch, e.g. a pitch of 2.5 selects GetNearID(type, 2.5).
		/// </summary>
		public override		float HatchPitch {
			get {
				float ret = this.primitive.HatchPitch;
				if (ret < 0.1f) {
					ret = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
				}
				GC.KeepAlive(this);
				return ret;
			}
			set {
				if (this.primitive.HatchPitch != value
				&& value >= 0.1f) {
					this.Backup();
					this.primitive.HatchPitch = value;
					this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// A stored width of 0 reads as 1, and the setter refuses 0, so callers always see a width
		/// of at least 1 unless a negative value was stored.
		/// </summary>
		public override		short HatchWidth {
			get {
				short ret = this.primitive.HatchWidth;
				if (ret == 0) {
					ret = 1;
				}
				return ret;
			}
			set {
				if (this.primitive.HatchWidth != value && value != 0) {
					this.Backup();
					this.primitive.HatchWidth = value;
				}
			}
		}
		public override		PaintFlags Paint {
			get {
				PaintFlags result = this.primitive.Paint;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.primitive.Paint == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.Paint = value;
				GC.KeepAlive(this);
			}
		}
		public override		bool AlwaysPaint {
			get {
				bool result = this.primitive.AlwaysPaint;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.primitive.AlwaysPaint == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.AlwaysPaint = value;
				GC.KeepAlive(this);
			}
		}
		public override		uint CGColor {
			get { return this.primitive.CGColor; }
			set {
				if (this.primitive.CGColor == value) {
					return;
				}
				this.Backup();
				this.primitive.CGColor = value;
			}
		}
		/// <summary>
		/// Only model-space splines report a base floor.
		/// </summary>
		public override		bool UsedBaseFloor {
			get { return IsModel; }
		}
		public		bool Closed {
			get { return this.primitive.Closed; }
			set {
				if (this.primitive.Closed == value) {
					return;
				}
				this.Backup();
				this.primitive.Closed = value;
			}
		}
		public		int Count {
			get {
				int result = this.primitive.Points.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// True when every point lies on a single plane, as decided by the point array.
		/// </summary>
		public		bool Flat {
			get {
				bool result = this.primitive.Points.IsCoplanar();
				GC.KeepAlive(this);
				return result;
			}
		}
		public		double Length {
			get {
				double result = this.primitive.Length;
				GC.KeepAlive(this);
				return result;
			}
		}
		public		PointArray Points {
			get {
				PointArray result = this.primitive.Points;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// On an empty point list the start point reads as Point.Empty and writes are ignored
		/// without a backup; EndPoint behaves the same for the last index.
		/// </summary>
		public		Math.Point StartPoint {
			get {
				if (this.primitive.Points.Count <= 0) {
					Math.Point result = Math.Point.Empty;
					GC.KeepAlive(this);
					return result;
				}
				Math.Point pt = this.primitive.Points[0];
				GC.KeepAlive(this);
				return pt;
			}
			set {
				if (this.primitive.Points.Count <= 0) {
					GC.KeepAlive(this);
					return;
				}
				if (this.primitive.Points[0] == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.Points[0] = value;
				GC.KeepAlive(this);
			}
		}
		public		Math.Point EndPoint {
			get {
				if (this.primitive.Points.Count <= 0) {
					Math.Point result = Math.Point.Empty;
					GC.KeepAlive(this);
					return result;
				}
				int index = this.primitive.Points.Count - 1;
				Math.Point pt = this.primitive.Points[index];
				GC.KeepAlive(this);
				return pt;
			}
			set {
				if (this.primitive.Points.Count <= 0) {
					GC.KeepAlive(this);
					return;
				}
				int index = this.primitive.Points.Count - 1;
				if (this.primitive.Points[index] == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				index = this.primitive.Points.Count - 1;
				this.primitive.Points[index] = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The base point is the primitive's center point, not the first point. Setting it moves
		/// the whole spline by the difference, e.g. center (5,5) set to (7,5) moves every point by
		/// (2,0).
		/// </summary>
		public override		Math.Point BasePoint {
			get {
				Math.Point result = this.primitive.CenterPoint;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.BasePoint == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				Math.Point vector = value - this.BasePoint;
				this.primitive.Move(vector);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The get_/set_ form of the PassPoint indexer, as the commands call it.
		/// </summary>
		public Math.Point get_PassPoint(int index) { return this[index]; }

		/// <summary>
		/// Out-of-range reads return Point.Empty and out-of-range writes are silently dropped, so
		/// callers looping past Count get no exception.
		/// </summary>
		public		Math.Point this[int index] {
			get {
				if (this.primitive.Points.Count > index && index >= 0) {
					Math.Point result = this.primitive.Points[index];
					GC.KeepAlive(this);
					return result;
				}
				Math.Point res = Math.Point.Empty;
				GC.KeepAlive(this);
				return res;
			}
			set {
				if (this.primitive.Points.Count > index && index >= 0) {
					if (this.primitive.Points[index] == value) {
						GC.KeepAlive(this);
						return;
					}
					this.Backup();
					this.primitive.Points[index] = value;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region IMeasure

		/// <summary>
		/// Moves a run of points toward or away from a base point by AfterRate along arg.Vector,
		/// returning true when a run was processed. Names are turned into indexes by reading the
		/// number in parentheses, with a negative result meaning no index; EndPoint is mapped to
		/// the last index first. With base index 1 and move index 4, points 2 to 4 move; with base
		/// 4 and move 1, points 1 to 3 move; BasePoint as move name moves every point relative to
		/// the base.
		/// </summary>
		public virtual		bool MeasureMove(MeasureArg arg) {
			if (arg.BasePointName == arg.MovePointName) {
				GC.KeepAlive(this);
				return false;
			}
			this.Backup();
			int iKeyBase = StringConvert.GetParameterParenthesisToInt(arg.BasePointName, 0);
			// Mapping EndPoint to Count - 1 here sends it through the indexed branch below
			// whenever the list is not empty.
			if (arg.BasePointName == "EndPoint") {
				iKeyBase = this.Count - 1;
			}

			if (iKeyBase >= 0) {
				Math.Point basePoint = this[iKeyBase];	// 基準座標
				
				int	iKeyMove = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
				if (arg.MovePointName == "EndPoint") {
					iKeyMove = this.Count - 1;
				}
				if (iKeyMove >= 0) {
					if (iKeyBase < iKeyMove) {
						// 基準座標よりも後の成分に対する操作
						MeasureMove(arg, basePoint, iKeyBase + 1, iKeyMove);
					} else if (iKeyBase > iKeyMove) {
						// 基準座標よりも前の成分に対する操作
						MeasureMove(arg, basePoint, iKeyMove, iKeyBase - 1);
					} else {
						// Equal base and move indexes leave no points between them to move.
						return false;
					}
				} else if (arg.MovePointName == "StartPoint") {
					// 開始点に対する操作
					MeasureMove(arg, basePoint, 0, iKeyBase - 1);
				} else if (arg.MovePointName == "EndPoint") {
					// 終了点に対する操作
					MeasureMove(arg, basePoint, iKeyBase + 1, this.Count - 1);
				} else if (arg.MovePointName == "BasePoint") {
					// 基準点に対する操作
					MeasureMove(arg, basePoint, 0, this.Count - 1);
				} else {
					return false;
				}
				return true;
			} else if (arg.BasePointName == "StartPoint") {
				iKeyBase = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
				if (iKeyBase < 0) {
					iKeyBase = this.Count - 1;
				}
				MeasureMove(arg, this.StartPoint, 1, iKeyBase);
				return true;
			} else if (arg.BasePointName == "EndPoint") {
				// This branch runs only when the EndPoint mapping above gave a negative index,
				// that is on an empty list, so its range is from the move index, clamped to 0, to
				// Count - 2.
				iKeyBase = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
				iKeyBase = (iKeyBase >= 0) ? iKeyBase : 0;
				MeasureMove(arg, this.EndPoint, iKeyBase, this.Count - 2);
				return true;
			} else if (arg.BasePointName == "BasePoint") {
				MeasureMove(arg, this.BasePoint, 0, this.Count - 1);
				return true;
			}
			return false;
		}
		/// <summary>
		/// For each index from startCount to maxCount inclusive, the point is first scaled toward
		/// basePoint by AfterRate and then projected onto the line through the original point along
		/// arg.Vector, so it slides only in the vector's direction. Example: base (0,0), point
		/// (10,0), AfterRate 0.5, vector (1,0): the scaled position is (5,0), whose projection is
		/// (5,0). Points at the base are skipped, because they have no direction for a unit vector.
		/// </summary>
		private void MeasureMove(MeasureArg arg, Math.Point basePoint, int startCount, int maxCount) {
			Math.Point rotate = new Math.Point();
			for (int i = startCount; i <= maxCount; ++i) {
				Math.Point vxy = this[i] - basePoint;
				double length = vxy.Length();
				if (! Calc.IsNearZero(length)) {
					// Subtracting (1 - AfterRate) times the distance from the point leaves base +
					// (point - base) * AfterRate.
					length = (1.0d - arg.AfterRate) * length;
					rotate = this[i] - basePoint;						// ベクトル取得
					rotate = rotate.UnitVector();
					rotate *= length;									// 縮尺
					rotate = this[i] - rotate;
					Math.Point end = this[i] + arg.Vector;
					Math.Point pt = Math.Line.Project(this[i], end, rotate);
					this[i] = pt;
				}
			}
			GC.KeepAlive(this);
		}

		#endregion
		#region ヘルパー
		/// <summary>
		/// Repeatedly finds the first pair of consecutive near-equal points at or after start,
		/// renames link items for every later point onto the name one index lower, and then removes
		/// the earlier point of the pair, so links follow their points as the list shrinks. The
		/// first name is replaced by StartPoint and the last by EndPoint. Example: A,B,B,C has a
		/// pair at index 1; links are shifted from index 1 onward, and removing index 1 leaves
		/// A,B,C. The loop stops when a full scan finds no pair.
		/// </summary>
		private void EntityReCreate() {
			int start = 0;
			while (start < this.Count - 1) {
				bool found = false;
				for (int i = start; i < this.Count - 1; ++i) {
					if (! found) {
						Math.Point next = this[i + 1];
						Math.Point current = this[i];
						if (! current.IsNear(next)) {
							continue;
						}
						// 同座標点が連続している場合
						start = i;
						found = true;
					}
					int index = i + 1;
					string nextName = PrmName.get_PassPoints(index);
					string currentName = PrmName.get_PassPoints(i);
					if (nextName == PrmName.get_PassPoints(this.Count - 1)) {
						nextName = "EndPoint";
					}
					if (currentName == PrmName.get_PassPoints(0)) {
						currentName = "StartPoint";
					}
					else if (currentName == PrmName.get_PassPoints(this.Count - 1)) {
						currentName = "EndPoint";
					}
					if (nextName != currentName) {
						base.ChangeLinkedItem(nextName, currentName);
					}
				}
				if (! found) {
					break;
				}
				// The last pass point after removal becomes the new end, so its links are renamed
				// to EndPoint.
				base.ChangeLinkedItem(PrmName.get_PassPoints(this.Count - 2), "EndPoint");
				// 同じ位置が存在する場合、まとめて削除してからやり直す。
				this.primitive.Points.RemoveAt(start);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// For each link on this entity, reads the linked point's coordinates from this spline,
		/// then searches every new spline's StartPoint, pass points and EndPoint for a point within
		/// 0.0001 and re-points the link to that entity and name. Only the first matching name in
		/// an entity is used, but further entities are still searched.
		/// </summary>
		private void DeleteRangeChangeLinkedItem(List<Spline> entities) {
			string srcAcos = null;
			// 連結項目の更新
			List<uint> srcEntityIDs = new List<uint>();
			StringCollection srcLinkItems = new StringCollection();
			base.GetLinkedItemParameters(srcEntityIDs, srcLinkItems);
			for (int i = 0; i < srcEntityIDs.Count; ++i) {
				uint entityID = srcEntityIDs[i];
				string linkItem = srcLinkItems[i];
				if (linkItem == null || linkItem.Length < 1) {
					continue;
				}
				srcAcos = null;
				if (! GetParameter(linkItem, ref srcAcos)) {
					continue;
				}
				Math.Point srcPoint = Math.Point.Parse(srcAcos);
				int count = entities.Count;
				for (int j = 0; j < count; ++j) {
					Spline targetEntity = entities[j];
					StringCollection parameterNames = new StringCollection();
					parameterNames.Add("StartPoint");
					// Pass point names are built from this spline's count, not the target's, and
					// run from index 1 to Count - 2 between the start and end names.
					for (int k = 1; k < this.Count - 1; ++k) {
						parameterNames.Add(PrmName.get_PassPoints(k));
					}
					parameterNames.Add("EndPoint");
					foreach (string targetLinkItem in parameterNames) {
						if (! targetEntity.GetParameter(targetLinkItem, ref srcAcos)) {
							continue;
						}
						Math.Point 	targetPoint = Math.Point.Parse(srcAcos);
						
						if (! srcPoint.IsNear(targetPoint, 0.0001)) {
							continue;
						}
						base.ChangeLinkedItem(linkItem, targetEntity.ID, targetLinkItem);
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Cuts the spline by a rectangle into new open splines and returns true only when both the
		/// bounding box test and the point intersection report AllInner; otherwise nothing changes
		/// and false is returned.
		/// </summary>
		private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside) {
			Box box = this.GetBoundingBox();
			Math.Rectangle.ContainsRes contained = range.Contains3D(box);
			PointArray points = this.Points.Clone();
			// Repeating the first point lets the closing segment of a closed spline be cut like
			// any other segment.
			if (this.Closed) {
				Math.Point pt = points[0];
				points.Add(pt);
			}

			if (contained == Math.Rectangle.ContainsRes.AllInner) {
				PointArray intersectPoints = new PointArray();
				Math.Rectangle.ContainsRes intersect = range.Intersect3D(points, intersectPoints);
				if (intersect == Math.Rectangle.ContainsRes.AllInner) {
					List<Spline> newSplines = new List<Spline>();
					Spline newSpline = null;
					// Each segment between consecutive intersection points is classified by its
					// midpoint, projected onto the rectangle's plane and mapped into plane
					// coordinates. Segments inside the rectangle are kept when inside is false,
					// and outside segments are kept when inside is true.
					for (int i = 1; i < intersectPoints.Count; ++i) {
						Math.Point prev = intersectPoints[i - 1];
						Math.Point current = intersectPoints[i];
						Matrix matrix = Matrix.ToPlane(range.Normal, range.Vector);
						Math.Point mid = (prev + current) * 0.5;
						Math.Point midTF = (Plane.Project(range.Center, range.Normal, mid)) * matrix;
						Math.Point topLeft = range.get_Edge(0) * matrix;
						Math.Point bottmRight = range.get_Edge(2) * matrix;
						if ((! inside) == (topLeft.X > midTF.X && topLeft.Y > midTF.Y && bottmRight.X < midTF.X && bottmRight.Y < midTF.Y)) {
							// A new spline starts when there is none yet or the last kept point
							// differs from this segment's start, so a gap from a skipped segment
							// splits the result. For example, with the middle of three segments
							// dropped, the first and third segments become two separate splines.
							if (newSpline == null || newSpline.Count == 0 || newSpline.Points[newSpline.Count - 1] != prev) {
								newSpline = (Spline) base.CreateEntity(typeof(Spline));
								// The copy carries over pen, hatch and other attributes; clearing
								// points and opening the spline leaves only the kept segments.
								newSpline.Copy(this);
								newSpline.Points.Clear();
								newSpline.Closed = false;
								newSpline.Add(prev);
								newSplines.Add(newSpline);
							}
							if (newSpline.Points[newSpline.Count - 1] != current) {
								newSpline.Points.Add(current);
							}
						}
					}
					this.DeleteRangeChangeLinkedItem(newSplines);
					return true;
				}
				return false;
			}
			return false;
		}
		#endregion
		#region 汎メソッド
		/// <summary>
		/// Both point-list edits record a backup first, so they can be undone like any property
		/// change.
		/// </summary>
		public void		ClearPoints() {
			this.Backup();
			this.primitive.Points.Clear();
			GC.KeepAlive(this);
		}
		public void		Add(Math.Point point) {
			this.Backup();
			this.primitive.Points.Add(point);
			GC.KeepAlive(this);
		}
		#endregion
		#region CommonEntityの仮想メソッドのオーバーロード
		public override string 		EntityType {
			get { return "General.Spline.Spline"; }
		}
		/// <summary>
		/// Builds a fresh instance and fills it through Copy, so the base data and primitive
		/// contents are both duplicated.
		/// </summary>
		public override DbEntity 	Clone() {
			Spline clone = new Spline();
			clone.Copy(this);
			return clone;
		}
		/// <summary>
		/// Base data is always copied, while the primitive is copied only from another Spline; any
		/// other source leaves the points unchanged.
		/// </summary>
		public override void 	Copy(DbEntity sourceEntity) {
			base.Copy(sourceEntity);
			Spline source = sourceEntity as Spline;
			if (source != null) {
				this.primitive.Copy(source.primitive);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Read and Write must handle the base data and the primitive, with an empty key prefix, in
		/// the same order so stored data round-trips.
		/// </summary>
		public override void 	Read(DictionaryReader reader) {
			base.Read(reader);
			this.primitive.Read(reader, "");
			GC.KeepAlive(this);
		}
		public override void 	Write(DictionaryWriter writer) {
			base.Write(writer);
			this.primitive.Write(writer, "");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The base class is asked first; otherwise the name is reduced to a keyword, so an indexed
		/// pass point name matches PassPoint and its index is then read from the parentheses.
		/// CenterPoint and BasePoint both report the primitive's center, and an out-of-range index
		/// yields the text of Point.Empty.
		/// </summary>
		public override bool 	GetParameter(string name, ref string value) {
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			string keyWord = StringConvert.GetParameterName(name);
			if (keyWord == "PenColor") {
				value = this.PenColor.ToString();
			} else if (keyWord == "PenWidth") {
				value = this.PenWidth.ToString();
			} else if (keyWord == "PenPattern") {
				value = this.PenPattern.ToString();
			} else if (keyWord == "HatchStyleType") {
				value = this.HatchStyleType.ToString();
			} else if (keyWord == "HatchPitch") {
				value = this.HatchPitch.ToString();
			} else if (keyWord == "HatchWidth") {
				value = this.HatchWidth.ToString();
			} else if (keyWord == "Paint") {
				value = ((PaintFlags)this.Paint).ToString();
			} else if (keyWord == "CGColor") {
				value = this.CGColor.ToString();
			} else if (keyWord == "PaperModel") {
				value = this.PaperModel.ToString();
			} else if (keyWord == "Closed") {
				value = this.Closed.ToString();
			} else if (keyWord == "Count") {
				value = this.Count.ToString();
			} else if (keyWord == "Length") {
				value = this.Length.ToString();
			} else if (keyWord == "Flat") {
				value = this.Flat.ToString();
			} else if (keyWord == "CenterPoint") {
				value = this.BasePoint.ToString();
			} else if (keyWord == "BasePoint") {
				value = this.BasePoint.ToString();
			} else if (keyWord == "StartPoint") {
				value = this.StartPoint.ToString();
			} else if (keyWord == "EndPoint") {
				value = this.EndPoint.ToString();
			} else if (keyWord == "PassPoint") {
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				value = this[index].ToString();
			} else {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Unlike GetParameter, names are compared whole here, so pass points and the read-only
		/// Count, Length and Flat cannot be set. True is returned once a setter is called even if
		/// it ignored the value, as HatchPitch does below 0.1.
		/// </summary>
		public override bool 	SetParameter(string name, string value) {
			if (base.SetParameter(name, value)) {
				return true;
			}
			if (name == "PenColor") {
				this.PenColor = StringConvert.ToInt16(value);
			} else if (name == "PenWidth") {
				this.PenWidth = StringConvert.ToInt16(value);
			} else if (name == "PenPattern") {
				this.PenPattern = StringConvert.ToInt16(value);
			} else if (name == "HatchStyleType") {
				this.HatchStyleType = StringConvert.ToInt16(value);
			} else if (name == "HatchPitch") {
				this.HatchPitch = StringConvert.ToSingle(value);
			} else if (name == "HatchWidth") {
				this.HatchWidth = StringConvert.ToInt16(value);
			} else if (name == "Paint") {
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			} else if (name == "CGColor") {
				this.CGColor = StringConvert.ToUInt32(value);
			} else if (name == "PaperModel") {
				this.PaperModel = StringConvert.ToBoolean(value);
			} else if (name == "Closed") {
				this.Closed = StringConvert.ToBoolean(value);
			} else if (name == "CenterPoint") {
				Math.Point pt = Math.Point.Parse(value);
				this.BasePoint = pt;
			} else if (name == "BasePoint") {
				Math.Point pt = Math.Point.Parse(value);
				this.BasePoint = pt;
			} else if (name == "StartPoint") {
				Math.Point pt = Math.Point.Parse(value);
				this.StartPoint = pt;
			} else if (name == "EndPoint") {
				Math.Point pt = Math.Point.Parse(value);
				this.EndPoint = pt;
			} else {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Fewer than two points and a non-positive length are both reported when errs is given;
		/// errs may be null, in which case only the result flags the failure.
		/// </summary>
		public override bool 	CheckParameters(StringCollection errs) {
			bool ret = true;
			if (this.Count <= 1) {
				ret = false;
				if (errs != null) {
					errs.Add("通過する位置が2点以上指定されていません");
				}
			}
			if (this.Length <= 0.0d) {
				ret = false;
				if (errs != null) {
					errs.Add("長さに0以下の数値は指定できません");
				}
			}
			GC.KeepAlive(this);
			return ret;
		}
		/// <summary>
		/// The link list offers CenterPoint for geometry, while GetPropertyIDs below lists
		/// BasePoint, StartPoint and EndPoint instead.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink() {
			StringCollection prmNames = base.GetParameterNamesOfParameterLink();
			prmNames.Add("Common.PaperModel");
			prmNames.Add("Design.PenColor");
			prmNames.Add("Design.PenWidth");
			prmNames.Add("Design.PenPattern");
			prmNames.Add("Design.HatchStyleType");
			prmNames.Add("Design.HatchPitch");
			prmNames.Add("Design.HatchWidth");
			prmNames.Add("Design.Paint");
			prmNames.Add("Design.CGColor");
			prmNames.Add("Shape.Length");
			prmNames.Add("Shape.Count");
			prmNames.Add("Shape.Closed");
			prmNames.Add("Shape.Flat");
			prmNames.Add("Geometry.CenterPoint");
			GC.KeepAlive(this);
			return prmNames;
		}
		public override StringCollection 	GetPropertyIDs(GetPropertyIDsArg arg) {
			StringCollection dest = base.GetPropertyIDs(arg);
			dest.Add("Common.PaperModel");
			dest.Add("Design.PenColor");
			dest.Add("Design.PenWidth");
			dest.Add("Design.PenPattern");
			dest.Add("Design.HatchStyleType");
			dest.Add("Design.HatchPitch");
			dest.Add("Design.HatchWidth");
			dest.Add("Design.Paint");
			dest.Add("Design.CGColor");
			dest.Add("Shape.Length");
			dest.Add("Shape.Count");
			dest.Add("Shape.Closed");
			dest.Add("Shape.Flat");
			dest.Add("Geometry.BasePoint");
			dest.Add("Geometry.StartPoint");
			dest.Add("Geometry.EndPoint");
			GC.KeepAlive(this);
			return dest;
		}
		#endregion
		#region オーバーライド
		/// <summary>
		/// In check mode a clone is drawn in the check color so the stored pen color stays
		/// unchanged.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) {
				return null;
			}
			if (this.CheckMode) {
				Primitive primitive = this.primitive.Clone();
				Color drawColor = base.GetDisplayCheckColor();
				primitive.SetPenColor(drawColor);
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			} else {
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}
		/// <summary>
		/// Snap targets are named StartPoint, indexed pass points and EndPoint, plus one on-line
		/// target for each Bezier segment. With a single point the start and end targets coincide,
		/// and an empty spline yields no targets.
		/// </summary>
		public override SearchPoints 	CreateSearchPoints(IDrawingSurface drawingSurface) {
			SearchPoints searchPoints = new SearchPoints();
			if (this.Count > 0) {
				Math.Point point = this.StartPoint;
				searchPoints.AddPoint("StartPoint", point, drawingSurface);
				for (int i = 1; i < this.Count - 1; ++i) {
					Math.Point passPoint = this[i];
					searchPoints.AddPoint(PrmName.get_PassPoints(i), passPoint, drawingSurface);
				}
				point = this.EndPoint;
				searchPoints.AddPoint("EndPoint", point, drawingSurface);
				List<Math.Bezier> beziers = this.primitive.GetBezierList();
				for (int i = 0; i < beziers.Count; ++i) {
					Math.Bezier bezier = beziers[i];
					searchPoints.AddOnLine(PrmName.get_OnLines(i), bezier, drawingSurface);
				}
			}
			GC.KeepAlive(this);
			return searchPoints;
		}
		/// <summary>
		/// One modify tracker is made per point, plus a rotate tracker with 90 degrees and a move
		/// tracker, both at the center. These are built even for an empty list, where start and end
		/// read as Point.Empty.
		/// </summary>
		public override Trackers 		CreateTrackers(IDrawingSurface drawingSurface) {
			Trackers trackers = new Trackers();
			Math.Point basePoint;
			Math.Point referencePoint;
			var point = this.StartPoint;
			var referencePoint2 = this.StartPoint;
			var tracker = CreateModifyPointTracker(drawingSurface, "StartPoint", referencePoint2, point);
			trackers.Add(tracker);
			for (int i = 1; i < this.Count - 1; ++i) {
				referencePoint = this[i];
				basePoint = this[i];
				var passTracker = CreateModifyPointTracker(drawingSurface, PrmName.get_PassPoints(i), basePoint, referencePoint);
				trackers.Add(passTracker);
			}
			referencePoint = this.EndPoint;
			basePoint = this.EndPoint;
			var tracker2 = CreateModifyPointTracker(drawingSurface, "EndPoint", basePoint, referencePoint);
			trackers.Add(tracker2);
			basePoint = this.BasePoint;
			var tracker3 = CreateRotateTracker(drawingSurface, basePoint, 90.0d);
			trackers.Add(tracker3);
			basePoint = this.BasePoint;
			var tracker4 = CreateMoveTracker(drawingSurface, basePoint);
			trackers.Add(tracker4);
			GC.KeepAlive(this);
			return trackers;
		}
		/// <summary>
		/// Hidden-line items come straight from the primitive, and a null basic entity from the
		/// base class skips it.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings) {
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0);
			if (hiddenEntity == null) {
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return hiddenEntity;
		}
		/// <summary>
		/// No shading entity is made when the settings disable lines; in check mode a clone gets
		/// the check color as its CG color so the stored one stays unchanged.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {
			if (! shadingDocument.Settings.CreateLine) {
				return null;
			}
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) {
				return null;
			}
			if (this.CheckMode) {
				Primitive primitive = this.primitive.Clone();
				Color drawColor = base.GetDisplayCheckColor();
				primitive.SetCGColor(drawColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			} else {
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}
		public override Box 			GetBoundingBox() {
			Box box = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return box;
		}
		/// <summary>
		/// Passing the closed flag lets the clip test include the closing segment.
		/// </summary>
		public override bool 	IntersectsViewportClipBox(ViewportClipBox clipBox) {
			global::ValleLia.Primitives.Spline prim = this.primitive;
			bool result = clipBox.Intersects(prim.Points, prim.Closed);
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// Splines in different viewports never overlap. External entities compare clones moved by
		/// their external base point, so neither stored primitive is shifted.
		/// </summary>
		public override bool 	IsNearShapeForOverlapEntity(DbEntity dbEntity) {
			Spline entity = dbEntity as Spline;
			if (entity == null) {
				return false;
			}
			if (base.ViewportName != entity.ViewportName) {
				GC.KeepAlive(this);
				return false;
			}
			global::ValleLia.Primitives.Spline prim = this.primitive;
			global::ValleLia.Primitives.Spline tarPrim = entity.primitive;
			if (this.IsExternal) {
				prim = (global::ValleLia.Primitives.Spline) prim.Clone();
				Math.Point ext = base.ExternalBasePoint;
				prim.Move(ext);
			}
			if (entity.IsExternal) {
				tarPrim = (global::ValleLia.Primitives.Spline) tarPrim.Clone();
				Math.Point ext = entity.ExternalBasePoint;
				tarPrim.Move(ext);
			}
			bool result = prim.IsNearPrimitiveForOverlapEntity(tarPrim);
			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region I系列インターフェースメソッド
		public virtual void 	Move(MoveArg arg) {
			this.Backup();
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Rotate, Scale and Reverse shift the base point to the origin, transform, then shift
		/// back. Example: rotating 90 degrees about (1,0) takes (2,0) to (1,0), then (0,1), then
		/// (1,1).
		/// </summary>
		public virtual void 	Rotate(RotateArg arg) {
			this.Backup();
			Math.Point mvec = -arg.BasePoint;
			this.primitive.Move(mvec);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}
		public virtual void 	Scale(ScaleArg arg) {
			this.Backup();
			Math.Point mvec = -arg.BasePoint;
			this.primitive.Move(mvec);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}
		public virtual void 	Reverse(ReverseArg arg) {
			this.Backup();
			Math.Point mvec = -arg.BasePoint;
			this.primitive.Move(mvec);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// The list holds a clone, so changes to it do not reach this entity.
		/// </summary>
		public virtual PrimitiveList 	CreatePrimitiveList() {
			PrimitiveList list = new PrimitiveList();
			list.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return list;
		}
		/// <summary>
		/// Adds arg.Vector to the named start, pass or end point; other names move nothing.
		/// EntityReCreate always runs afterwards to merge a point dragged onto its neighbour.
		/// </summary>
		public virtual void 	ModifyPoint(ModifyPointArg arg) {
			this.Backup();
			string keyWord = StringConvert.GetParameterName(arg.Name);
			if (keyWord == "StartPoint") {
				Math.Point pt = this.StartPoint + arg.Vector;
				this.StartPoint = pt;
			} else if (keyWord == "PassPoint") {
				int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
				Math.Point pt = this[index] + arg.Vector;
				this[index] = pt;
			} else if (keyWord == "EndPoint") {
				Math.Point pt = this.EndPoint + arg.Vector;
				this.EndPoint = pt;
			}
			EntityReCreate();
		}
		/// <summary>
		/// Highlight flags use the same compare-then-backup rule as the other properties.
		/// </summary>
		public virtual ushort 	PrimitiveHL_Flags {
			get {
				ushort result = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.PrimitiveHL_Flags != value) {
					this.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}
		public virtual ShadingSettings.AlphaTypes 		ShadingAlphaType {
			get {
				ShadingSettings.AlphaTypes result = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.primitive.ShadingAlphaType != value) {
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion
	}
}
