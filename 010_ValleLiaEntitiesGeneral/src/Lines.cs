/*
 * Wraps a primitive holding a list of straight segments as a drawing entity and exposes it through
 * edit, geometry, parameter and rendering interfaces. Each property setter returns early when the
 * value is unchanged, and otherwise calls Backup() before it mutates, so an undo snapshot is taken
 * only for real changes. Move, rotate, scale and reverse shift the segments so the base point sits
 * at the origin, apply the operation, then shift back. Named parameters and search points share
 * one numbering: segment k owns pass points 3k, 3k+1 and 3k+2 (start, middle, end) and on-line
 * point k.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {
	// ##########################################################################
	[Serializable]
	public class Lines : CommonEntity,
		IMove,
		IRotate,
		IReverse,
		IScale,
		ICreatePrimitiveList,
		IDeleteRange,
		IPrimitiveHL_Flags,
		IShadingAlphaType {
		// ==========================================================================
		private ValleLia.Primitives.Lines primitive;

		/// <summary>
		/// Starts with an empty primitive, so Count is 0 and CheckParameters fails until segments
		/// are added.
		/// </summary>
		public Lines() {
			primitive = new ValleLia.Primitives.Lines();
		}

		public override bool UsedBaseFloor => IsModel;

		// --------------------------------------------------------------------------
		// primitive互換メソッド
		// --------------------------------------------------------------------------
		public override Int16 PenColor {
			get { return primitive.PenColor; }
			set {
				// The equality check skips Backup when nothing changes; Backup runs before the
				// assignment so the snapshot holds the old value.
				if (primitive.PenColor == value)
					return;

				Backup();
				primitive.PenColor = value;
			}
		}
		public override Int16 PenWidth {
			get { return primitive.PenWidth; }
			set {
				if (primitive.PenWidth == value)
					return;

				Backup();
				primitive.PenWidth = value;
			}
		}
		public override Int16 PenPattern {
			get { return primitive.PenPattern; }
			set {
				if (primitive.PenPattern == value)
					return;

				Backup();
				primitive.PenPattern = value;
			}
		}

		public override UInt32 CGColor {
			get { return primitive.CGColor; }
			set {
				if (primitive.CGColor == value)
					return;

				Backup();
				primitive.CGColor = value;
			}
		}

		public Int32 Count { get { return primitive.Count; } }
		public override Math.Point BasePoint {
			get { return primitive.BasePoint; }
			set {
				if (BasePoint == value)
					return;

				Backup();
				// The new base point is applied by moving every segment by the difference, e.g.
				// base (1,1,0) set to (4,1,0) gives v = (3,0,0).
				var v = value - BasePoint;
				primitive.Move(v);
			}
		}

		// --------------------------------------------------------------------------
		// 点
		// --------------------------------------------------------------------------
		public Math.Point get_PassPoint(int index) {
			// Returns a default point when index is at or beyond Count*3. Otherwise index/3 picks
			// the segment and index%3 picks start, middle or end, e.g. index 7 gives segment 2,
			// middle.
			var pt = new Math.Point();

			if (index < Count * 3) {
				var i = (int)(index % 3);
				var l = primitive.GetLine((int)(index / 3));

				if (i == 0)
					pt = l.S;
				else if (i == 1)
					pt = l.Middle;
				else
					if (i == 2)
					pt = l.E;
			}

			return pt;
		}

		[System.Runtime.CompilerServices.IndexerName("OnLinePoint")]
		public Math.Point this[int index, double per] {
			get {
				var pt = new Math.Point();
				// Gives a default point when index is at or beyond Count; otherwise per is passed
				// straight to Lerp on that segment.
				if (index < Count) { 
					var l = primitive.GetLine(index);
					pt = l.Lerp(per);
				}
				return pt;
			}

		}

		// --------------------------------------------------------------------------
		// 親への依存
		// --------------------------------------------------------------------------
		private void RemoveLinkedItem(int index) {
			// Keeps link parameters consistent after segment index is removed. Links to that
			// segment are deleted and higher indices are renamed down. For example, removing
			// segment 1 deletes OnLine 1 and PassPoint 3 to 5, turns OnLine 3 into OnLine 2, and
			// turns PassPoint 7 into PassPoint 4.
			const string LLinkOnLines = "OnLine";
			const string LLinkPassPoints = "PassPoint";

			var ids = new List<uint>();
			var ps = new System.Collections.Specialized.StringCollection();
			GetLinkedItemParameters(ids, ps);
			// ids and ps are read by the same index, so entry i of each describes one link.
			for (int i = 0; i < ids.Count; ++i) {
				var id = ids[i];
				var p = ps[i];
				var n = StringConvert.GetParameterName(p);
				var d = StringConvert.GetParameterParenthesisToInt(p, 0);
				if (n == LLinkOnLines) {
					if (index == d)
						DeleteLinkageItem(id, p);
					else if (d > index) {
						var s = p.Replace(PrmName.get_OnLines(d), PrmName.get_OnLines(d - 1));
						ChangeLinkedItem(p, ID, s);
					}
				}
				else if (n == LLinkPassPoints) {
					var di = index * 3;
					if (d < di || d >= di + 3) {
						if (d >= di + 3) {
							var s = p.Replace(PrmName.get_PassPoints(d), PrmName.get_PassPoints(d - 3));
							ChangeLinkedItem(p, ID, s);
						}
					}
					else
						DeleteLinkageItem(id, p);
				}
			}
		}

		/// <summary>
		/// Acts only when the range cuts the entity. Each segment is split at the points
		/// Intersect3D returns, and every piece is kept if its side differs from inside. Returns
		/// true when every piece falls on the deleted side, or when pieces were both dropped and
		/// kept. It returns false when the range does not intersect or nothing was dropped.
		/// </summary>
		private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside) {
			bool bRes = false;
			if (ContainRange(range) == Math.Rectangle.ContainsRes.Intersects) {
				var list = new List<ValleLia.Math.Line>();
				bool bFlag = false;
				for (int i = Count - 1; i >= 0; --i) {
					var l = primitive.GetLine(i);
					var pts = new PointArray();
					range.Intersect3D(l, pts);
					for (int j = 1; j < pts.Count; ++j) {
						var ps = pts[j - 1];
						var pe = pts[j];
						// The piece midpoint is projected onto the range plane and transformed
						// into plane coordinates, so a 2D comparison against the range edges
						// decides its side.
						Matrix m = Matrix.ToPlane(range.Normal, range.Vector);
						var pm = (ps + pe) * 0.5;
						var pm2 = Plane.Project(range.Center, range.Normal, pm) * m;
						var pr2 = range.get_Edge(0) * m;
						var pl2 = range.get_Edge(2) * m;

						// Edge 0 serves as the upper corner and edge 2 as the lower corner; the
						// comparisons are strict, so a midpoint on the boundary counts as outside.
						bool bIn = (pr2.X > pm2.X) && (pr2.Y > pm2.Y) && (pl2.X < pm2.X) && (pl2.Y < pm2.Y);

						if (inside != bIn)
							list.Add(new ValleLia.Math.Line(ps, pe));
						else
							bFlag = true;
					}
				}

				if (list.Count == 0)
					return true;
				else if (list.Count > 0 && bFlag == true) {
					// The new entity copies this entity's properties, then its segments are
					// replaced by the kept pieces. Because the loop runs from the last segment
					// down, those pieces are in reverse segment order; this entity's own segments
					// are left as they were.
					var newE = (Lines)CreateEntity(typeof(Lines));
					newE.Copy(this);
					newE.primitive.Clear();
					foreach (var l in list)
						newE.primitive.Add(l);

					return true;
				}
			}
			return bRes;
		}

		// 範囲に対して線がどのような関係にあるか
		private Math.Rectangle.ContainsRes ContainRange(Math.Rectangle rect) {
			// Inside requires at least one segment and every segment inside. Any inside or
			// intersecting segment otherwise gives Intersects, and an empty entity gives Outside.
			Math.Rectangle.ContainsRes Res = 0;

			int inCnt = 0;
			int intersectsCnt = 0;

			for (int i = 0; i < Count; ++i) {
				var l = primitive.GetLine(i);
				var pts = new PointArray();
				var r = rect.Intersect3D(l, pts);
				if (r == Math.Rectangle.ContainsRes.Intersects)
					++intersectsCnt;
				else if (r == Math.Rectangle.ContainsRes.Inside)
					++inCnt;
			}

			if (Count > 0 && inCnt == Count)
				Res = Math.Rectangle.ContainsRes.Inside;
			else if (intersectsCnt > 0 || inCnt > 0)
				Res = Math.Rectangle.ContainsRes.Intersects;
			else if (inCnt == 0 && intersectsCnt == 0)
				Res = Math.Rectangle.ContainsRes.Outside;

			return Res;
		}

		// ##########################################################################
		// IPaperModel
		public bool PaperModel {
			// Paper space is simply the opposite of IsModel.
			get { return IsModel ? false : true; }
			set {
				if (PaperModel == value)
					return;

				Backup();
				// To paper: each segment gets the surface matrix, then its scale, then its offset,
				// and LayoutID is set even when no surface exists. To model, the steps run in
				// reverse: subtract the offset, apply the inverse matrix, divide by the scale.
				// This happens only when a viewport exists, which also clears LayoutID and records
				// the viewport name.
				if (value) {
					var ds = OwnerDrawingSurface;
					if (ds != null) {
						for (int i = 0; i < Count; ++i) {
							var l = primitive.GetLine(i);
							l *= ds.TransformMatrix;
							l *= ds.TransformScale;
							l.Move(ds.TransformOffset);
							primitive.SetAt(i, l);
						}
					}
					LayoutID = CurrentLayoutID;
				}
				else {
					var vp = CurrentViewport;
					if (vp != null) {
						for (int i = 0; i < Count; ++i) {
							var l = primitive.GetLine(i);
							// オフセットを差し引く
							var vt = -vp.TransformOffset;
							l.Move(vt);
							// ビューポートの逆の行列をかける
							var m = vp.TransformReverseMatrix;
							l *= m;
							l *= 1 / vp.Scale;
							primitive.SetAt(i, l);
						}
						LayoutID = 0;
						ViewportName = vp.Name;
					}
				}
			}
		}

		// ##########################################################################
		// IName
		public override string EntityType { get { return "General.Lines.Lines"; } }

		// ##########################################################################
		// ILoadFactor
		public override int LoadFactor { get { return Count; } }

		// ##########################################################################
		// IUseIntersects
		public override bool UseIntersectsInIsSearchPoint => true;

		// ##########################################################################
		// IClone
		public override DbEntity Clone() {
			// Builds a fresh instance and reuses Copy, so cloning and copying share one path.
			var e = new Lines();
			e.Copy(this);
			return e;
		}

		// --------------------------------------------------------------------------
		// コピー
		// --------------------------------------------------------------------------
		public override void Copy(DbEntity sourceEntity) {
			base.Copy(sourceEntity);

			// Base properties are always copied; segments are copied only when the source is also
			// Lines.
			var entity = sourceEntity as Lines;
			if (entity != null)
				primitive.Copy(entity.primitive);
		}

		// ##########################################################################
		// IWriterReader
		public override void Read(DictionaryReader reader) {
			base.Read(reader);

			// The primitive is read after the base data with an empty prefix, mirroring Write, so
			// both must keep this order.
			primitive.Read(reader, string.Empty);
		}

		public override void Write(DictionaryWriter writer) {
			base.Write(writer);

			primitive.Write(writer, string.Empty);
		}

		// ##########################################################################
		// IParameter
		public override bool GetParameter(string name, ref string value) {
			// The base class gets the first chance. Plain names are matched next, then indexed
			// PassPoint and OnLine names are parsed by StringConvert. An out-of-range index still
			// returns true, with a default point as the value.
			if (base.GetParameter(name, ref value))
				return true;

			if (name == "PaperModel") {
				var b = PaperModel;
				value = b.ToString();
			}
			else if (name == "PenColor") {
				var c = PenColor;
				value = c.ToString();
			}
			else if (name == "PenWidth") {
				var c = PenWidth;
				value = c.ToString();
			}
			else if (name == "PenPattern") {
				var c = PenPattern;
				value = c.ToString();
			}
			else if (name == "CGColor") {
				var c = CGColor;
				value = c.ToString();
			}
			else if (name == "BasePoint") {
				var pt = BasePoint;
				value = pt.ToString();
			}
			else if (name == "PrimitiveCount") {
				var c = Count;
				value = c.ToString();
			}
			else {
				var n = StringConvert.GetParameterName(name);
				if (n == "PassPoint") {
					var i = StringConvert.GetParameterParenthesisToInt(name, 0);
					var pt = get_PassPoint(i);
					value = pt.ToString();
				}
				else if (n == "OnLine") {
					var i = StringConvert.GetParameterParenthesisToInt(name, 0);
					var per = StringConvert.GetParameterBracketToDouble(name, 0);
					var pt = this[i, per];
					value = pt.ToString();
				}
				else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Pen values are parsed as UInt16 and cast to Int16, so 65535 becomes -1. PrimitiveCount,
		/// PassPoint and OnLine are read-only here and fall through to false.
		/// </summary>
		public override bool SetParameter(string name, string value) {
			if (base.SetParameter(name, value))
				return true;

			if (name == "PaperModel") {
				var b = StringConvert.ToBoolean(value);
				PaperModel = b;
			}
			else if (name == "PenColor") {
				var v = StringConvert.ToUInt16(value);
				PenColor = (Int16)v;
			}
			else if (name == "PenWidth") {
				var v = StringConvert.ToUInt16(value);
				PenWidth = (Int16)v;
			}
			else if (name == "PenPattern") {
				var v = StringConvert.ToUInt16(value);
				PenPattern = (Int16)v;
			}
			else if (name == "CGColor") {
				var c = StringConvert.ToUInt32(value);
				CGColor = c;
			}
			else if (name == "BasePoint") {
				var pt = Math.Point.Parse(value);
				BasePoint = pt;
			}

			else
				return false;

			return true;
		}

		/// <summary>
		/// Only rejects an entity with no segments; errs is left untouched.
		/// </summary>
		public override bool CheckParameters(StringCollection errs) {
			if (Count <= 0)
				return false;

			return true;
		}

		// ##########################################################################
		// IProperty
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			// Each ID's part after the dot matches a parameter name handled by GetParameter and
			// SetParameter.
			var s = base.GetPropertyIDs(arg);
			s.Add("Common.PaperModel");
			s.Add("Design.PenColor");
			s.Add("Design.PenWidth");
			s.Add("Design.PenPattern");
			s.Add("Design.CGColor");
			s.Add("Geometry.BasePoint");
			s.Add("Geometry.PrimitiveCount");
			return s;
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID) {
			var res = base.GetPropertyState(propertyID);
			// States are filled only when the base reports None; PrimitiveCount is read-only
			// because it has no setter.
			if (res == DbEntity.PropertyState.None) {
				if (propertyID == "Common.PaperModel")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.PenColor")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.PenWidth")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.PenPattern")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.CGColor")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Geometry.BasePoint")
					res = DbEntity.PropertyState.Normal;
				else if (propertyID == "Geometry.PrimitiveCount")
					res = DbEntity.PropertyState.ReadOnly;
			}
			return res;
		}

		// ##########################################################################
		// IDraw
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {
			var drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) {
				return null;
			}

			// Check mode draws a clone recoloured with the check colour, so the stored pen colour
			// is never changed by display.
			if (CheckMode) {
				var primitivel = primitive.Clone();
				var c = GetDisplayCheckColor();
				primitivel.SetPenColor(c);
				primitivel.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			return drawEntity;
		}

		// ##########################################################################
		// ISearchPoint
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
			// Each segment j adds its three pass points named 3j to 3j+2, then one on-line point
			// named j, matching get_PassPoint and the indexer.
			var sp = new SearchPoints();

			var c = Count;
			for (int j = 0; j < c; ++j) {
				int i = j * 3;
				int n = i;
				for (; i < n + 3; ++i) {
					var pt = get_PassPoint(i);
					sp.AddPoint(PrmName.get_PassPoints(i), pt, drawingSurface);
				}

				var l = primitive.GetLine(j);
				sp.AddOnLine(PrmName.get_OnLines(j), l, drawingSurface);
			}

			return sp;
		}

		// ##########################################################################
		// ITracker
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
			// Both the rotate and move trackers sit at the base point; the rotate tracker is
			// created with 90.0.
			var trackers = new Trackers();

			{
				var pt = BasePoint;
				var t = CreateRotateTracker(drawingSurface, pt, 90.0);
				trackers.Add(t);
			}
			{
				var pt = BasePoint;
				var t = CreateMoveTracker(drawingSurface, pt);
				trackers.Add(t);
			}

			return trackers;
		}
		// ##########################################################################
		// IHiddenLine
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings) {
			// Segments go to the hidden-line entity unchanged; check mode is not applied here.
			var drawEntity = CreateBasicHiddenEntity(drawingSurface, 0f);
			if (drawEntity == null) {
				return null;
			}

			primitive.AddHiddenItemsToHiddenEntity(drawEntity, drawingSurface);

			return drawEntity;
		}

		// ##########################################################################
		// IShading
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {
			// Returns null when line shading is turned off. Check mode sets the CG colour on a
			// clone, whereas drawing sets the pen colour.
			if (shadingDocument.Settings.CreateLine == false)
				return null;

			var shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) {
				return null;
			}

			if (CheckMode) {
				var primitivel = primitive.Clone();
				var c = GetDisplayCheckColor();
				primitivel.SetCGColor(c);
				primitivel.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			else
				primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);

			return shadingEntity;
		}

		// ##########################################################################
		// IBoundingBox
		public override Box GetBoundingBox() {
			return primitive.GetBoundingBox();
		}

		// ##########################################################################
		// IIntersectViewportClipBox
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox) {
			// True as soon as any segment touches the clip box; an empty entity gives false.
			for (var i = 0; i < Count; ++i) {
				var l = primitive.GetLine(i);
				if (clipBox.Intersects(l))
					return true;
			}
			return false;
		}

		// ##########################################################################
		// IOverlap
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity) {
			// Only Lines in the same viewport are compared. External entities are compared through
			// moved clones, so their stored segments stay put, and matching uses a tolerance of
			// 0.001.
			var entity = dbEntity as Lines;
			if (entity == null)
				return false;
			else if (ViewportName != entity.ViewportName)
				return false;

			var p1 = primitive;
			var p2 = entity.primitive;
			if (IsExternal) {
				p1 = (Primitives.Lines)p1.Clone();
				var pt = ExternalBasePoint;
				p1.Move(pt);
			}
			if (entity.IsExternal) {
				p2 = (Primitives.Lines)p2.Clone();
				var pt = entity.ExternalBasePoint;
				p2.Move(pt);
			}

			return p1.IsNear(p2, 0.001);
		}

		public override PointArray GetBasePointForOverlapEntity() {
			// The single reference point is the bounding-box centre, shifted by the external base
			// point when the entity is external.
			var basePoint = new PointArray();
			var box = GetBoundingBox();
			basePoint.Add(box.Center);

			if (IsExternal) {
				var pt = ExternalBasePoint;
				basePoint.Move(pt);
			}

			return basePoint;
		}

		// ##########################################################################
		// IMove
		public virtual void Move(MoveArg arg) {
			Backup();
			primitive.Move(arg.MoveVector);
		}

		// IRotate
		public virtual void Rotate(RotateArg arg) {
			// Rotation is about arg.BasePoint. For example, with base (2,0,0) and a 90° turn about
			// Z, the point (3,0,0) goes to (1,0,0), then (0,1,0), then (2,1,0).
			Backup();
			var bpm = -arg.BasePoint;
			primitive.Move(bpm);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		// IScale
		public virtual void Scale(ScaleArg arg) {
			// Scaling is about the base point. With base (1,0,0) and scale 2, the point (3,0,0)
			// goes to (2,0,0), then (4,0,0), then (5,0,0).
			Backup();
			var bpm = -arg.BasePoint;
			primitive.Move(bpm);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		// IReverse
		public virtual void Reverse(ReverseArg arg) {
			// Mirroring on the chosen axes is done about the base point with the same
			// shift-apply-shift order.
			Backup();
			var bpm = -arg.BasePoint;
			primitive.Move(bpm);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		// ICreatePrimitiveList
		public virtual PrimitiveList CreatePrimitiveList() {
			// Hands out a clone, so changes to the returned list do not reach this entity.
			var res = new Primitives.PrimitiveList();
			res.Add(primitive.Clone());
			return res;
		}

		// IPrimitiveHL_Flags
		public virtual ushort PrimitiveHL_Flags {
			// The flags live on the Primitive base type, hence the cast.
			get { return ((ValleLia.Primitives.Primitive)primitive).HL_Flags; }
			set {
				if (PrimitiveHL_Flags == value)
					return;

				Backup();
				((ValleLia.Primitives.Primitive)primitive).HL_Flags = value;
			}
		}

		// IShadingAlphaType
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType {
			get { return ((ValleLia.Primitives.Primitive)primitive).ShadingAlphaType; }
			set {
				if (((ValleLia.Primitives.Primitive)primitive).ShadingAlphaType == value)
					return;

				Backup();
				((ValleLia.Primitives.Primitive)primitive).ShadingAlphaType = value;
			}
		}

		public void AddPrimitive(PrimitiveList list) {
			// Null or empty input returns before Backup. Otherwise Backup runs once, only Line
			// primitives have their shape appended, and other types are ignored.
			if (list == null || list.Count == 0)
				return;

			Backup();
			for (int i = 0; i < list.Count; ++i) {
				var prim = list[i] as ValleLia.Primitives.Line;
				if (prim != null)
					primitive.Add(prim.Shape);
			}
		}

		public void SetPrimitive(Primitives.Lines lines) {
			// Appends the given segments after the existing ones; the current segments are kept.
			if (lines == null || lines.Count == 0)
				return;

			Backup();
			for (int i = 0; i < lines.Count; ++i) {
				var l = lines.GetLine(i);
				primitive.Add(l);
			}
		}

		// ==========================================================================
	}
}
