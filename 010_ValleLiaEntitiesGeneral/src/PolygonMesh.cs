/*
 * Wraps a polygon mesh primitive as a drawing entity: the primitive holds the vertices, faces and
 * pen, paint and shading attributes, and most properties and edits here pass straight through to
 * it. Setters compare against the current value and call Backup only when something changes, and
 * geometry edits also mark the cached bounding box stale. GetBoundingBox refills that cache on
 * demand, picking a beam-style box for beam, wall and column IFC classes, and Write forces it to
 * be filled before saving it alongside the fields that Read restores. The IFC class also decides
 * which extras apply: beam numbers and the under-beam search box for beams, materials and fire
 * compartment items for walls and slabs, and sticker faces per class. String-named parameters,
 * search points, trackers, and draw, hidden-line and shading entities are all built from the same
 * primitive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using Mesh = ValleLia.Math.Mesh;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General {
	/// <summary>
	/// 多面体を表すエンティティです。
	/// </summary>
	[Serializable]
	public class PolygonMesh :
		CommonEntity ,
		IMove ,
		IRotate ,
		IScale ,
		IReverse ,
		ICreatePrimitiveList ,
		IPrimitiveHL_Flags ,
		IShadingAlphaType ,
		IDeleteRange ,
		IBeamPenetrationAreaTarget ,
		IBeamNumber ,
		IRouteInfomation ,
		IBeamUnderDistance ,
		IFireCompartmentArchitecture {

		/// <summary>
		/// Holds the geometry and the pen, paint and shading attributes that most properties here
		/// read and write. SetPrimitive replaces it with a clone, so the caller's object is never
		/// shared, and Copy copies into the existing instance instead of taking the source's
		/// reference.
		/// </summary>
		private ValleLia.Primitives.PolygonMesh primitive;

		/// <summary>
		/// Beam number and sub number. The tooltip shows them joined as "code-sub", and only when a
		/// code is present.
		/// </summary>
		private string beamNumberCode;
		private string beamNumberSubCode;

		/// <summary>
		/// Material names used for wall and slab entities, reported by
		/// GetExpSelArchitectureInfoMaterialName and by the fire compartment items.
		/// </summary>
		private string wallMaterialName;
		private string floorMaterialName;
		private FireProofStructure fireProof;

		/// <summary>
		/// Tags what cacheBoundingBox currently holds; None means the cached box is stale and must
		/// not be used. Geometry edits reset it to None, GetBoundingBox refills it, and Write/Read
		/// persist both fields together.
		/// </summary>
		private BoundingBoxType cacheBoundingBoxType;
		private Box cacheBoundingBox;

		//["床下距離"]のユーザー入力。
		private bool isUserInput;
		/// <summary>
		/// Stored after rounding with Calc.RoundEntity when set through UserInputDistance; Read
		/// loads it as written.
		/// </summary>
		private Double userInputDistance;

		/// <summary>
		/// The getter turns null into "" on demand. An empty name makes SearchAreaBox pick the
		/// floor automatically from the beam's bottom height instead of by name.
		/// </summary>
		private string searchFloorName;

		/// <summary>
		/// Normal caches primitive.GetBoundingBox, Beam caches primitive.GetBeamBox. The numeric
		/// values are saved under "CacheBoundingBoxType2", so changing them alters how stored data
		/// is read back.
		/// </summary>
		private enum BoundingBoxType {
			None = 0,
			Normal = 1,
			Beam = 2,
		}

		/// <summary>
		/// デフォルト・コンストラクタです。
		/// </summary>
		public PolygonMesh() : base() {
			// Starts with an empty primitive, so VertexCount is 0, BasePoint is empty and
			// CheckParameters fails until a shape is set.
			this.primitive = new ValleLia.Primitives.PolygonMesh();

			this.isUserInput = false;
		}

		/// <summary>
		/// ツールチップ表示用の「IfcXXXName」プロパティを取得します。
		/// </summary>
		public override string ToolTipIfcName {
			get {
				// Beam numbers are appended only when EnableBeamNumber is true. Example: code "B1"
				// with sub "2" gives base text + "\nB1-2". A sub number without a code adds
				// nothing, because the sub number is only read once a code exists.
				string baseText = base.ToolTipIfcName;
				if(!this.EnableBeamNumber) {
					return baseText;
				}

				string beamText = "";
				if(!string.IsNullOrEmpty(this.BeamNumberCode)) {
					beamText = this.BeamNumberCode;
					if(!string.IsNullOrEmpty(this.BeamNumberSubCode)) {
						string go = "-";
						beamText += go + this.BeamNumberSubCode;
					}
				}

				if(!string.IsNullOrEmpty(beamText)) {
					baseText += "\n" + beamText;
				}
				// GC.KeepAlive keeps this entity reachable until this point, so it cannot be
				// collected while its fields are still being used. The same call closes many
				// members in this class.
				GC.KeepAlive(this);
				return baseText;
			}
		}

		/// <summary>
		/// 用紙空間かどうかを取得・設定します。
		/// </summary>
		public virtual bool PaperModel {
			get {
				return !(this.IsModel);
			}
			set {
				// Acts only when the entity goes from paper space to model space (value false
				// while PaperModel is true); setting true does nothing. With a current viewport,
				// the shape is mapped back from sheet coordinates by undoing, in reverse order,
				// the offset, matrix and scale that GetDrawRange applies. Example: scale 0.01 and
				// offset (100,50) turn sheet point (110,60) into (10,10) before the reverse
				// matrix, then into (1000,1000) after dividing by the scale. Without a viewport,
				// only the backup and the cache reset take place.
				if(this.PaperModel != value && !value) {
					this.Backup();
					this.cacheBoundingBoxType = BoundingBoxType.None;

					Viewport currentViewport = this.CurrentViewport;
					if(currentViewport != null) {
						ValleLia.Math.PolygonMesh shape = this.primitive.GetShape();
						shape.Move((PointF)(-currentViewport.TransformOffset));
						shape *= currentViewport.TransformReverseMatrix;
						shape *= (1.0 / currentViewport.Scale);
						this.primitive.SetShape(shape);

						// Once the shape is in model coordinates, the layout link is cleared and
						// the source viewport's name is recorded.
						this.LayoutID = 0;
						this.ViewportName = currentViewport.Name;
					}
				}
			}
		}

		/// <summary>
		/// ペン色を取得・設定します。
		/// </summary>
		public override short PenColor {
			set {
				// Same pattern as the other style setters: compare with the primitive's value and
				// call Backup before assigning, so assigning an unchanged value leaves no backup.
				if(this.primitive.PenColor != value) {
					this.Backup();
					this.primitive.PenColor = value;
				}
			}
			get {
				return this.primitive.PenColor;
			}
		}

		/// <summary>
		/// ペン太さを取得・設定します。
		/// </summary>
		public override short PenWidth {
			set {
				if(this.primitive.PenWidth != value) {
					this.Backup();
					this.primitive.PenWidth = value;
				}
			}
			get {
				return this.primitive.PenWidth;
			}
		}

		/// <summary>
		/// ペンパターンを取得・設定します。
		/// </summary>
		public override short PenPattern {
			set {
				if(this.primitive.PenPattern != value) {
					this.Backup();
					this.primitive.PenPattern = value;
				}
			}
			get {
				return this.primitive.PenPattern;
			}
		}

		/// <summary>
		/// 色・カラー・有無パターンを取得・設定します。
		/// </summary>
		public override PaintFlags Paint {
			set {
				if(this.primitive.Paint != value) {
					this.Backup();
					this.primitive.Paint = value;
				}
				GC.KeepAlive(this);
			}
			get {
				PaintFlags paint = this.primitive.Paint;
				GC.KeepAlive(this);
				return paint;
			}
		}

		/// <summary>
		/// カラーを取得・設定します。
		/// </summary>
		public override uint CGColor {
			set {
				if(this.primitive.CGColor != value) {
					this.Backup();
					this.primitive.CGColor = value;
				}
			}
			get {
				return this.primitive.CGColor;
			}
		}

		/// <summary>
		/// 立面図で図形の塗りつぶしをできないようにするかどうかをbool型で取得・設定します。
		/// </summary>
		public bool BothCGPaint {
			// Stored on the primitive, so Copy, Clone and CreatePrimitiveList carry it along with
			// the geometry.
			get {
				return this.primitive.BothCGPaint;
			}
			set {
				if(this.primitive.BothCGPaint != value) {
					this.Backup();
					this.primitive.BothCGPaint = value;
				}
			}
		}

		/// <summary>
		/// 図形が全面的に床かどうかを取得します。(床ならtrue。)
		/// </summary>
		public override bool UsedBaseFloor {
			get {
				// Tied directly to model space, so paper-space meshes report false.
				return this.IsModel;
			}
		}

		/// <summary>
		/// フロア名称を取得・設定します。
		/// </summary>
		public virtual string SearchFloorName {
			set {
				// Compares against the raw field, so assigning "" while the field is still null
				// counts as a change and calls Backup.
				if(this.searchFloorName == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.searchFloorName = value;
			}
			get {
				if(this.searchFloorName == null) {
					this.searchFloorName = "";
				}
				return this.searchFloorName;
			}
		}

		/// <summary>
		/// 多面形の面数を取得します。
		/// </summary>
		public int FaceCount {
			get {
				int faceCount = this.primitive.FaceCount;
				GC.KeepAlive(this);
				return faceCount;
			}
		}

		/// <summary>
		/// 多面形の頂点数を取得します。
		/// </summary>
		public int VertexCount {
			get {
				int vertexCount = this.primitive.VertexCount;
				GC.KeepAlive(this);
				return vertexCount;
			}
		}

		/// <summary>
		/// 図形の表示座標を取得・設定します。
		/// </summary>
		/// <remarks>
		/// 図形の中心を基点として扱います。頂点が無い場合は空の座標を返します。
		/// </remarks>
		public override Math.Point BasePoint {
			get {
				// The base point is the primitive's center point, and it is recomputed on every
				// read. An empty mesh returns Math.Point.Empty instead of asking the primitive for
				// a center.
				if(this.VertexCount == 0) {
					Math.Point empty = Math.Point.Empty;
					GC.KeepAlive(this);
					return empty;
				} else {
					PointF centerPoint = (PointF)this.primitive.CenterPoint;
					Math.Point point = new Math.Point(centerPoint.X, centerPoint.Y, centerPoint.Z);
					GC.KeepAlive(this);
					return point;
				}
			}
			set {
				// Moves the whole mesh by the difference between the requested and current center.
				// Example: center (10,0,0) and value (15,5,0) move every vertex by (5,5,0). An
				// exactly equal value skips the backup.
				if(this.BasePoint == value) {
					GC.KeepAlive(this);
				} else {
					this.Backup();
					this.cacheBoundingBoxType = BoundingBoxType.None;
					Math.Point move = value - this.BasePoint;
					this.primitive.Move(move);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// 梁貫通の対象かどうかを取得します。(対象ならtrue。)
		/// </summary>
		public virtual bool IsBeamPenetrationAreaTarget {
			get {
				// Only IfcBeam entities take part in beam penetration areas; see
				// GetBeamPenetrationAreaBaseBox for the box that is used.
				return this.IsIfcBeam();
			}
		}

		/// <summary>
		/// 梁か柱かどうかを取得します。
		/// </summary>
		public virtual bool IsBeamAndPillar {
			get {
				return (this.IsIfcBeam() || this.IsIfcColumn());
			}
		}

		/// <summary>
		/// 梁番号(梁サブ番号)が可能かどうか取得します。(可能ならtrue)
		/// </summary>
		/// <returns>可能ならtrue、不可能ならfalseを返します。</returns>
		//<remarks>
		//梁番号(梁サブ番号)はIfcBeamにのみ可能です。
		//</remarks>
		public virtual bool EnableBeamNumber {
			get {
				// Controls whether the tooltip, parameter link names and property IDs include beam
				// numbers. The BeamNumberCode and BeamNumberSubCode setters themselves do not
				// check it.
				return this.IsIfcBeam();
			}
		}

		/// <summary>
		/// 梁番号を取得・設定します。
		/// </summary>
		public virtual string BeamNumberCode {
			get {
				return this.beamNumberCode;
			}
			set {
				// Treats null and "" as the same value, so switching between them calls no Backup.
				// Any other difference backs up first and then stores the new string.
				if(string.IsNullOrEmpty(this.beamNumberCode) && string.IsNullOrEmpty(value)) {
					GC.KeepAlive(this);
					return;
				}
				if(this.beamNumberCode == value) {
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.beamNumberCode = value;
			}
		}

		/// <summary>
		/// 梁サブ番号を取得・設定します。
		/// </summary>
		public virtual string BeamNumberSubCode {
			get {
				return this.beamNumberSubCode;
			}
			set {
				// Same null/empty rule as BeamNumberCode.
				if(string.IsNullOrEmpty(this.beamNumberSubCode) && string.IsNullOrEmpty(value)) {
					GC.KeepAlive(this);
					return;
				}
				if(this.beamNumberSubCode == value) {
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.beamNumberSubCode = value;
			}
		}

		/// <summary>
		/// IfcWall用の「材料名称」プロパティを取得・設定します。
		/// </summary>
		public override string WallMaterialName {
			get {
				return this.wallMaterialName;
			}
			set {
				// Plain string equality here, so unlike the beam number setters, null and "" count
				// as different values.
				if(this.WallMaterialName == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.wallMaterialName = value;
			}
		}

		/// <summary>
		/// IfcSlab用の「材料名称」プロパティを取得・設定します。
		/// </summary>
		public override string FloorMaterialName {
			get {
				return this.floorMaterialName;
			}
			set {
				if(this.FloorMaterialName == value) {
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.floorMaterialName = value;
			}
		}

		/// <summary>
		/// IfcSlab用の「防火構造か否か」プロパティを取得・設定します。
		/// </summary>
		public override FireProofStructure FireProof {
			get {
				return this.fireProof;
			}
			set {
				if(this.FireProof != value) {
					this.Backup();
					this.fireProof = value;
				}
			}
		}

		/// <summary>
		/// 更新物体情報検索IfcWall/スラブのの対象かどうか取得します。
		/// </summary>
		/// <returns>対象ならtrue。</returns>
		//<remarks>
		//IfcWall用の「材料名称」プロパティ,IfcSlab用の「材料名称」プロパティ,IfcSlab用の「防火構造か否か」プロパティが対象です。
		//</remarks>
		public override bool IsExpSelArchitectureInfo() {
			// Walls and slabs are the targets for the material and fire-proof search.
			return (this.IsIfcWall() || this.IsIfcSlab());
		}

		/// <summary>
		/// 更新物体情報検索の対象の「材料名称」を取得します。
		/// </summary>
		/// <returns>対象物以外はnullを返します。</returns>
		public override string GetExpSelArchitectureInfoMaterialName() {
			// Walls are checked before slabs. Any other class returns null rather than "".
			if(this.IsIfcWall()) {
				return this.WallMaterialName;
			} else if(this.IsIfcSlab()) {
				return this.FloorMaterialName;
			}
			return null;
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public ValleLia.Math.PolygonMesh GetShape() {
			// The transforms in this class edit the shape returned here and write it back through
			// SetShape or primitive.SetShape.
			ValleLia.Math.PolygonMesh retVal = this.primitive.GetShape();
			GC.KeepAlive(this);
			return retVal;
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public void SetShape( ValleLia.Math.PolygonMesh shape ) {
			// Backup runs before the primitive changes, so the previous geometry is what gets
			// recorded. The cache reset stops a box computed for the old shape from being reused.
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			this.primitive.SetShape( shape );
			GC.KeepAlive(this);
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public void SetShapeWithoutBackup(ValleLia.Math.PolygonMesh shape) {
			// Same as SetShape except that Backup is not called; only the stale-cache reset is
			// kept.
			this.cacheBoundingBoxType = BoundingBoxType.None;
			this.primitive.SetShape(shape);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public ValleLia.Math.Point GetPoint( int index ) {
			ValleLia.Math.Point retVal = this.primitive.GetPoint( index );
			GC.KeepAlive(this);
			return retVal;
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public PointArray GetPoints() {
			PointArray retVal = this.primitive.GetPoints();
			GC.KeepAlive(this);
			return retVal;
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public void Clear() {
			// Leaves an empty mesh, after which BasePoint is Point.Empty and CheckParameters
			// returns false.
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			this.primitive.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public void SetPrimitive(ValleLia.Primitives.PolygonMesh polygonMesh) {
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			// Keeps its own clone so later changes to the argument do not reach this entity. A
			// null argument throws a NullReferenceException at Clone.
			this.primitive = (ValleLia.Primitives.PolygonMesh) polygonMesh.Clone();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形が梁貫通開口簿[テープ]で使われる、貫通する梁の直方体領域を取得します。
		/// </summary>
		/// <returns>取得した梁貫通開口簿のテープ用の直方体を返します。</returns>
		public virtual Box GetBeamPenetrationAreaBaseBox() {
			// Computes the beam box from the primitive on each call rather than reading the cache,
			// then shifts it by ExternalBasePoint for external entities so the result is in host
			// coordinates.
			Box baseBox = this.primitive.GetBeamBox();
			if( this.IsExternal ) {
				Math.Point externalBasePoint = this.ExternalBasePoint;
				baseBox += externalBasePoint;
			}

			GC.KeepAlive(this);
			return baseBox;
		}

		/// <summary>
		/// 支保枠ステッカー用のポリフェースリストを取得します。
		/// </summary>
		/// <returns>支保枠ステッカーで使用するポリフェース情報リストを返します。</returns>
		//<remarks>
		//IfcSlab、IfcWall、IfcColumn、IfcBeam用ステッカー情報を返します。
		//</remarks>
		public List<Polyface> GetPolyfaceListForSupportFrameSticker() {
			// Builds sticker faces from a box oriented with normal Z and vector X, adding planes
			// by IFC class: a slab gets planes 0 and 1, a beam plane 1, a column planes 5, 3, 2
			// and 4, and a wall planes 2 and 4. Other classes return an empty list. Each face is
			// placed at its plane center, takes the four plane edges as points, is normalized, and
			// is then moved by ExternalBasePoint whether or not IsExternal is set.
			List<Polyface> polyfaces = new List<Polyface>();

			Box box = this.GetBoundingBox(Math.Point.ZVector, Math.Point.XVector);

			//IfcSlab用
			if(this.IsIfcSlab()) {
				//上面
				{
					Polyface polyface = new Polyface();
					Math.Rectangle plane = box.get_Plane(0);

					// Plane 0 uses the reversed box vector, while plane 1 below uses the box
					// vector as is; both take the box normal.
					Math.Point vector = -box.Vector;
					polyface.Vector = vector;
					polyface.Normal = box.Normal;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}
			}

			//IfcSlab、IfcBeam
			if(this.IsIfcSlab() || this.IsIfcBeam()) {
				//下面
				{
					Polyface polyface = new Polyface();
					// Plane 1 is shared by slabs and beams, so a slab ends up with both horizontal
					// faces and a beam with only this one.
					Math.Rectangle plane = box.get_Plane(1);

					polyface.Vector = box.Vector;
					polyface.Normal = box.Normal;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}
			}

			//IfcColumn用
			if(this.IsIfcColumn()) {
				//正面
				{
					Polyface polyface = new Polyface();
					Math.Rectangle plane = box.get_Plane(5);

					// The column's two faces are mirror images: plane 5 uses YVector with normal
					// -Vector, and plane 3 below uses -YVector with normal +Vector.
					Math.Point vector = box.YVector;
					polyface.Vector = vector;
					Math.Point normal = -box.Vector;
					polyface.Normal = normal;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}

				//背面
				{
					Polyface polyface = new Polyface();
					Math.Rectangle plane = box.get_Plane(3);

					Math.Point vector = -box.YVector;
					polyface.Vector = vector;
					polyface.Normal = box.Vector;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}
			}

			//IfcWall、IfcColumn用
			if(this.IsIfcWall() || this.IsIfcColumn()) {
				//左側面
				{
					Polyface polyface = new Polyface();
					// Planes 2 and 4 are another mirrored pair: plane 2 uses -Vector with normal
					// -YVector, and plane 4 uses +Vector with normal +YVector.
					Math.Rectangle plane = box.get_Plane(2);

					Math.Point vector = -box.Vector;
					polyface.Vector = vector;
					Math.Point normal = -box.YVector;
					polyface.Normal = normal;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}
			}

			//IfcWall、IfcColumn用
			if(this.IsIfcWall() || this.IsIfcColumn()) {
				//右側面
				{
					Polyface polyface = new Polyface();
					Math.Rectangle plane = box.get_Plane(4);

					Math.Point vector = box.Vector;
					polyface.Vector = vector;
					Math.Point normal = box.YVector;
					polyface.Normal = normal;
					polyface.Point = plane.Center;

					Math.Point[] edges = plane.Edges;
					for(int i = 0 ; i < edges.Length ; i++) {
						Math.Point edge = edges[i];
						polyface.AddPoint(edge);
					}
					polyface.Normalize();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					polyface.Move(externalBasePoint);

					polyfaces.Add(polyface);
				}
			}
			GC.KeepAlive(this);
			return polyfaces;
		}

		//---builtin.Entity.EntityClassConvert---

		/// <summary>
		/// （オブジェクト)　0B010000
		/// </summary>
		public void EntityConvert0B010000() {
			// Applies only when the cache holds a beam box. If the primitive reports that the
			// cached box does not contain its mesh points, the cache is dropped so the next
			// GetBoundingBox rebuilds it. Backup comes first because Write saves the cached box.
			if(this.cacheBoundingBoxType == BoundingBoxType.Beam) {
				if(this.primitive.ContainsPolygonMeshPoints(cacheBoundingBox) == false) {
					this.Backup();
					this.cacheBoundingBoxType = BoundingBoxType.None;
				}
			}
		}

		/// <summary>
		/// （オブジェクト)　0C000008
		/// </summary>
		public void EntityConvert0C000008() {
			// Drops any cached beam box without checking it; Normal caches are kept.
			if(this.cacheBoundingBoxType == BoundingBoxType.Beam) {
				this.Backup();
				this.cacheBoundingBoxType = BoundingBoxType.None;
			}
		}
		//---
		/// <summary>
		/// 形状を求める対象物のタイプを取得します。
		/// </summary>
		/// <returns>設定したタイプを返します。</returns>
		public override string EntityType {
			// Fixed type identifier for this entity kind, independent of its IFC class.
			get { return "General.PolygonMesh.PolygonMesh"; }
		}

		/// <summary>
		/// 貫通スリーブ類を求める対象物かどうか取得します。
		/// </summary>
		/// <returns>対象ならtrueを返します。(この対象物は、貫通スリーブ類を求める対象物です。)</returns>
		///<remarks>
		///IfcBeam、IfcWall、IfcSlabならtrue、以外はfalseを返します。
		///</remarks>
		public override bool PerforatedEntityInShading {
			get {
				// Beams, walls and slabs get sleeve drills in CreateShadingEntity when the shading
				// settings ask for them.
				return (this.IsIfcBeam() || this.IsIfcWall() || this.IsIfcSlab());
			}
		}

		/// <summary>
		/// 負荷率(ファクタ)を取得します。
		/// </summary>
		/// <remarks>
		/// 多面形の面数を負荷率として扱います。
		/// </remarks>
		public override int LoadFactor {
			get {
				// The face count is used as the load factor; for example, a six-face box mesh
				// reports 6.
				return this.FaceCount;
			}
		}

		/// <summary>
		/// 梁下距離がユーザー入力かどうかをbool型で取得・設定します。
		/// </summary>
		public virtual bool IsUserInput {
			get {
				return this.isUserInput;
			}
			set {
				// Changing only the flag keeps the stored distance, so turning it back on restores
				// the earlier value.
				if(this.isUserInput != value) {
					this.Backup();
					this.isUserInput = value;
				}
			}
		}

		/// <summary>
		/// ユーザー入力の梁下距離を取得・設定します。
		/// </summary>
		public virtual double UserInputDistance {
			get {
				return this.userInputDistance;
			}
			set {
				// Rounds first, so the comparison and the stored value both use the rounded
				// number. Setting the distance always leaves IsUserInput true. When the flag was
				// false, even an unchanged value backs up and turns it on. Example: distance 0
				// with the flag off, then assigning 0, calls Backup and sets the flag.
				value = Calc.RoundEntity(value);
				if((value != this.userInputDistance) || (this.isUserInput == false)) {
					this.Backup();
					this.userInputDistance = value;
					this.isUserInput = true;
				}
			}
		}

		/// <summary>
		/// 探索する床の為の梁下エンティティの直方体を取得します。
		/// </summary>
		/// <returns>探索直方体領域を返します。</returns>
		public virtual Box SearchAreaBox {
			get {
				// Returns an empty Box unless the entity is an IfcBeam whose beam box stands
				// level: its normal must be parallel to Z, and edges 1, 2 and 3 must match edge 0
				// in Z within Calc.IsNearValue.
				Box retBox = new Box();

				//IfcBeam以外は除きます。
				if(this.IsIfcBeam() == false) {
					return retBox;
				}

				Box targetBox = this.GetBeamPenetrationAreaBaseBox();

				//法線のベクトルがZ軸と平行ならば、
				Math.Point zVector = Math.Point.ZVector;
				if(targetBox.Normal.IsParallel(zVector)) {
					//上下面間の全ての座標が等しいならば、
					Math.Point baseEdge = targetBox.get_Edge(0);
					Math.Point hightEdge = targetBox.get_Edge(1);
					if(Calc.IsNearValue(baseEdge.Z, hightEdge.Z)) {
						//縦辺2本の全ての座標が等しいならば、
						Math.Point baseEdge2 = targetBox.get_Edge(0);
						Math.Point hightEdge2 = targetBox.get_Edge(2);
						if(Calc.IsNearValue(baseEdge2.Z, hightEdge2.Z)) {
							Math.Point baseEdge3 = targetBox.get_Edge(0);
							Math.Point hightEdge3 = targetBox.get_Edge(3);
							if(Calc.IsNearValue(baseEdge3.Z, hightEdge3.Z)) {
								FloorHeightSetting setting = this.FloorHeightSetting;
								string targetFloorName = "";
								double targetRequest = 0.0;
								// With no floor name, the height to search is looked up
								// automatically from the Z of the bottom plane's center. Otherwise
								// it is taken against the named floor. Only targetRequest decides
								// what follows.
								if(string.IsNullOrEmpty(this.SearchFloorName)) {
									Math.Rectangle downRectangle = targetBox.get_Plane(1);
									setting.GetReviceHeight(true, downRectangle.Center.Z, ref targetFloorName, ref targetRequest);
								} else {
									Math.Rectangle downRectangle = targetBox.get_Plane(1);
									targetRequest = setting.GetReviceHeightFromFloor(downRectangle.Center.Z, this.SearchFloorName);
								}

								// A zero or negative height means no floor was found, and the
								// empty Box is returned.
								if(targetRequest <= 0.0) {
									GC.KeepAlive(this);
									return retBox;
								}

								// The search box keeps the beam's width, height and orientation,
								// takes the requested height as its depth, and is centered at the
								// bottom plane's center moved back along the normal by that
								// height. Example: bottom center Z 3000, normal (0,0,1), request
								// 500 give center Z 2500 and depth 500.
								Math.Point direction = targetBox.Normal * targetRequest;
								Math.Rectangle baseSpace = targetBox.get_Plane(1);
								Math.Point newBasePoint = baseSpace.Center - direction;

								retBox.Center = newBasePoint;
								retBox.Vector = targetBox.Vector;
								retBox.Normal = targetBox.Normal;
								retBox.Width = targetBox.Width;
								retBox.Height = targetBox.Height;
								retBox.Depth = targetRequest;

								GC.KeepAlive(this);
								return retBox;
							}
						}
					}
				}

				GC.KeepAlive(this);
				return retBox;
			}
		}

		/// <summary>
		/// 複製を作成します。
		/// </summary>
		public override DbEntity Clone() {
			// Builds a fresh entity and fills it through Copy, so Clone and Copy always transfer
			// the same fields.
			PolygonMesh entity = new PolygonMesh();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// 指定されたエンティティの内容をコピーします。
		/// </summary>
		public override void Copy(DbEntity sourceEntity) {
			// Copies the base fields first. The mesh-specific fields are copied only when the
			// source is a PolygonMesh, including the cached box and its kind, so the copy does not
			// recompute it. Any other source leaves this entity's mesh untouched.
			base.Copy(sourceEntity);
			PolygonMesh source = sourceEntity as PolygonMesh;
			if(source != null) {
				this.primitive.Copy(source.primitive);
				this.beamNumberCode = source.beamNumberCode;
				this.beamNumberSubCode = source.beamNumberSubCode;
				this.wallMaterialName = source.wallMaterialName;
				this.floorMaterialName = source.floorMaterialName;
				this.fireProof = source.fireProof;
				this.cacheBoundingBoxType = source.cacheBoundingBoxType;
				this.cacheBoundingBox = source.cacheBoundingBox;
				this.searchFloorName = source.searchFloorName;
				this.isUserInput = source.isUserInput;
				this.userInputDistance = source.userInputDistance;
			}
		}

		/// <summary>
		/// データを読み込みます。
		/// </summary>
		public override void Read(DictionaryReader reader) {
			string baseFloorName = null;
			// BaseFloorName is read into baseFloor before base.Read, while Write saves it after
			// the primitive. Values are looked up by key, so the two orders do not have to match.
			reader.ReadString("BaseFloorName", ref baseFloorName);
			this.baseFloor = baseFloorName;
			base.Read(reader);
			this.primitive.Read(reader, "");
			reader.ReadString("BeamNumberCode", ref this.beamNumberCode);
			reader.ReadString("BeamNumberSubCode", ref this.beamNumberSubCode);
			reader.ReadString("WallMaterialName", ref this.wallMaterialName);
			reader.ReadString("FloorMaterialName", ref this.floorMaterialName);
			reader.ReadEnum<FireProofStructure>("FireProof", ref this.fireProof);
			// Reset first, so an entry the reader leaves unset means no cache. The box data is
			// read only when a cache kind was stored; data that SetData rejects drops the cache
			// back to None, forcing a later recompute.
			this.cacheBoundingBoxType = BoundingBoxType.None;
			reader.ReadEnum<BoundingBoxType>("CacheBoundingBoxType2", ref this.cacheBoundingBoxType);
			if(this.cacheBoundingBoxType != BoundingBoxType.None) {
				double[] boxData = null;
				reader.ReadDoubleArray("CacheBoundingBox", ref boxData);
				if(!this.cacheBoundingBox.SetData(boxData)) {
					this.cacheBoundingBoxType = BoundingBoxType.None;
				}
			}
			reader.ReadBoolean("IsUserInput", ref this.isUserInput);
			reader.ReadDouble("UserInputDistance", ref this.userInputDistance);
			reader.ReadString("SearchFloorName", ref this.searchFloorName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// データを書き込みます。
		/// </summary>
		public override void Write(DictionaryWriter writer) {
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloor);
			writer.WriteString("BeamNumberCode", this.beamNumberCode);
			writer.WriteString("BeamNumberSubCode", this.beamNumberSubCode);
			writer.WriteString("WallMaterialName", this.wallMaterialName);
			writer.WriteString("FloorMaterialName", this.floorMaterialName);
			writer.WriteEnum<FireProofStructure>("FireProof", this.fireProof);
			// Fills the cache before saving, so the stored kind is Normal or Beam. This changes
			// the cache fields from inside Write without calling Backup.
			if(this.cacheBoundingBoxType == BoundingBoxType.None) {
				this.GetBoundingBox();
			}
			writer.WriteEnum<BoundingBoxType>("CacheBoundingBoxType2", this.cacheBoundingBoxType);
			if(this.cacheBoundingBoxType != BoundingBoxType.None) {
				writer.WriteDoubleArray("CacheBoundingBox", this.cacheBoundingBox.GetData());
			}
			writer.WriteBoolean("IsUserInput", this.isUserInput);
			writer.WriteDouble("UserInputDistance", this.userInputDistance);
			writer.WriteString("SearchFloorName", this.searchFloorName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータ値を文字列で取得します。
		/// </summary>
		public override bool GetParameter(string name, ref string value) {
			// The base class gets the first chance to answer. Here the name is normalized with
			// StringConvert.GetParameterName before matching, whereas SetParameter matches the raw
			// name.
			if(base.GetParameter(name, ref value)) {
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if(parameterName == "PaperModel") {
				value = this.PaperModel.ToString();
			} else if(parameterName == "PenColor") {
				value = this.PenColor.ToString();
			} else if(parameterName == "PenWidth") {
				value = this.PenWidth.ToString();
			} else if(parameterName == "PenPattern") {
				value = this.PenPattern.ToString();
			} else if(parameterName == "Paint") {
				value = this.Paint.ToString();
			} else if(parameterName == "CGColor") {
				value = this.CGColor.ToString();
			} else if(parameterName == "BothCGPaint") {
				value = this.BothCGPaint.ToString();
			} else if(parameterName == "BeamNumberCode") {
				value = this.BeamNumberCode;
			} else if(parameterName == "BeamNumberSubCode") {
				value = this.BeamNumberSubCode;
			} else if(parameterName == "FaceCount") {
				value = this.FaceCount.ToString();
			} else if(parameterName == "VertexCount") {
				value = this.VertexCount.ToString();
			} else if(parameterName == "WallMaterialName") {
				value = this.WallMaterialName;
			} else if(parameterName == "FloorMaterialName") {
				value = this.FloorMaterialName;
			} else if(parameterName == "FireProofStructure") {
				value = this.FireProof.ToString();
			} else if(parameterName == "IsUserInput") {
				value = this.IsUserInput.ToString();
			} else if(parameterName == "DistanceUnderBeam") {
				// Rounds again on output, matching the rounding the setter applies.
				value = Calc.RoundEntity(this.UserInputDistance).ToString();
			} else if(parameterName == "DistanceUnderBeamAuto") {
				// The automatic distance is not computed here; a fixed text is returned in its
				// place.
				value = "(図面に依存)";
			} else if(parameterName == "SearchFloorName") {
				value = this.SearchFloorName;
			} else if(parameterName == "BasePoint") {
				value = this.BasePoint.ToString();
			} else {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// パラメータ値を文字列で設定します。
		/// </summary>
		public override bool SetParameter(string name, string value) {
			if(base.SetParameter(name, value)) {
				return true;
			}
			// Names are compared as given, without the normalization GetParameter applies. Each
			// branch goes through the matching property, so the Backup and change checks still
			// apply.
			if(name == "PaperModel") {
				this.PaperModel = StringConvert.ToBoolean(value);
			} else if(name == "PenColor") {
				// The value is parsed as unsigned 16-bit and then cast to short, so values above
				// 32767 wrap around; for example, "65535" becomes -1.
				this.PenColor = (short) StringConvert.ToUInt16(value);
			} else if(name == "PenWidth") {
				this.PenWidth = (short) StringConvert.ToUInt16(value);
			} else if(name == "PenPattern") {
				this.PenPattern = (short) StringConvert.ToUInt16(value);
			} else if(name == "Paint") {
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			} else if(name == "CGColor") {
				this.CGColor = StringConvert.ToUInt32(value);
			} else if(name == "BothCGPaint") {
				this.BothCGPaint = StringConvert.ToBoolean(value);
			} else if(name == "BeamNumberCode") {
				this.BeamNumberCode = value;
			} else if(name == "BeamNumberSubCode") {
				this.BeamNumberSubCode = value;
			} else if(name == "WallMaterialName") {
				this.WallMaterialName = value;
			} else if(name == "FloorMaterialName") {
				this.FloorMaterialName = value;
			} else if(name == "FireProofStructure") {
				this.FireProof = StringConvert.ToEnum<FireProofStructure>(value);
			} else if(name == "SearchFloorName") {
				this.SearchFloorName = value;
			} else if(name == "IsUserInput") {
				this.IsUserInput = StringConvert.ToBoolean(value);
			} else if(name == "DistanceUnderBeam") {
				// The distance setter always turns IsUserInput on, so an empty string must switch
				// it back off afterwards. Swapping these two steps would leave the flag on.
				this.UserInputDistance = StringConvert.ToDouble(value);
				if(string.IsNullOrEmpty(value)) {
					this.IsUserInput = false;
				}
			} else if(name == "BasePoint") {
				// BasePoint and CenterPoint both move the mesh center; the parameter link lists
				// the CenterPoint name while property IDs list BasePoint.
				this.BasePoint = Math.Point.Parse(value);
			} else if(name == "CenterPoint") {
				this.BasePoint = Math.Point.Parse(value);
			} else {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// パラメータが正しいかどうかを調べます。
		/// </summary>
		public override bool CheckParameters(StringCollection errs) {
			// The only check is that at least one vertex exists; errs gets no messages.
			return this.VertexCount > 0;
		}

		/// <summary>
		/// パラメータリンクで使用するパラメータ名の一覧を取得します。
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink() {
			// Beam number names appear only when beam numbers are enabled, and route names only
			// for IfcBeam, the same gating that GetPropertyIDs uses.
			StringCollection names = base.GetParameterNamesOfParameterLink();
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");
			if(this.EnableBeamNumber) {
				names.Add("BeamNumber.BeamNumberCode");
				names.Add("BeamNumber.BeamNumberSubCode");
			}
			names.Add("Shape.FaceCount");
			names.Add("Shape.VertexCount");
			if(this.IsIfcBeam()) {
				names.Add("Route.DistanceUnderBeam");
				names.Add("Route.DistanceUnderBeamAuto");
				names.Add("Route.SearchFloorName");
			}
			names.Add("Geometry.CenterPoint");
			GC.KeepAlive(this);
			return names;
		}

		/// <summary>
		/// プロパティIDの一覧を取得します。
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			StringCollection ids = base.GetPropertyIDs(arg);
			// The paper-model property is listed only while the entity is in paper space, since
			// the setter can only move it back to model space.
			if(this.PaperModel) {
				ids.Add("Common.PaperModel");
			}
			ids.Add("Design.PenColor");
			ids.Add("Design.PenWidth");
			ids.Add("Design.PenPattern");
			ids.Add("Design.Paint");
			ids.Add("Design.CGColor");
			if(this.EnableBeamNumber) {
				ids.Add("BeamNumber.BeamNumberCode");
				ids.Add("BeamNumber.BeamNumberSubCode");
			}
			// Wall material is offered only to walls and floor material only to slabs, but the
			// fire-proof property is listed for any entity that has fire compartments enabled.
			if(this.EnableEntityFireCompartment) {
				if(this.IsIfcWall()) {
					ids.Add("ArchitectureInfo.WallMaterialName");
				}
				if(this.IsIfcSlab()) {
					ids.Add("ArchitectureInfo.FloorMaterialName");
				}
				ids.Add("ArchitectureInfo.FireProofStructure");
			}
			ids.Add("Shape.FaceCount");
			ids.Add("Shape.VertexCount");
			if(this.IsIfcBeam()) {
				ids.Add("Route.DistanceUnderBeam");
				ids.Add("Route.DistanceUnderBeamAuto");
				ids.Add("Route.SearchFloorName");
			}
			ids.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return ids;
		}

		/// <summary>
		/// 描画範囲を取得します。
		/// </summary>
		public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface) {
			// Orients the box to the surface's axes by carrying the surface X and Z axes back into
			// model space, then applies matrix, scale and offset to the box so its XY extent is in
			// surface coordinates.
			Math.Point vector = Math.Point.XVector * drawingSurface.TransformReverseMatrix;
			Math.Point normal = Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
			Box box = this.primitive.GetBoundingBox(normal, vector);
			if(drawingSurface != null) {
				box *= drawingSurface.TransformMatrix;
				box *= drawingSurface.TransformScale;
				box += drawingSurface.TransformOffset;
			}
			System.Drawing.RectangleF range = box.GetRangeOnXY();
			GC.KeepAlive(this);
			return range;
		}

		/// <summary>
		/// 描画用エンティティを作成します。
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface) {
			// The stored primitive is never altered for display. A clone is made only when
			// comparison mode needs a fill on an unpainted mesh or check mode needs the check pen
			// color, and at most one clone is made when both apply.
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			if(drawEntity == null) {
				return null;
			}
			Primitive drawPrimitive = this.primitive;
			bool cloned = false;
			if(this.DrawingsComparison && drawPrimitive.Paint == PaintFlags.None) {
				cloned = true;
				drawPrimitive = drawPrimitive.Clone();
				drawPrimitive.Paint = PaintFlags.Fill;
			}
			if(this.CheckMode) {
				if(!cloned) {
					drawPrimitive = drawPrimitive.Clone();
				}
				System.Drawing.Color checkColor = this.GetDisplayCheckColor();
				drawPrimitive.SetPenColor(checkColor);
			}
			drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// 検索点を作成します。
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface) {
			// Every vertex goes into points and drawPoints even when its search point is filtered
			// out, because the edge loop below indexes both arrays by vertex.Index. Those lookups
			// rely on Index equaling the vertex's position in shape.Vertexs. Draw points get
			// matrix and scale but no offset.
			SearchPoints searchPoints = new SearchPoints();
			ValleLia.Math.PolygonMesh shape = this.primitive.GetShape();
			PointArray points = new PointArray(shape.VertexCount);
			PointArray drawPoints = new PointArray(shape.VertexCount);

			foreach(ValleLia.Math.PolygonMesh.Vertex vertex in shape.Vertexs) {
				Math.Point point = vertex.Point;
				Math.Point drawPoint = point;
				drawPoint *= drawingSurface.TransformMatrix;
				drawPoint *= drawingSurface.TransformScale;
				points.Add(point);
				drawPoints.Add(drawPoint);
				if(drawingSurface.SearchPointInfo != null) {
					System.Drawing.PointF searchPoint = (System.Drawing.PointF)drawPoint;
					// Outside the search range, a vertex is skipped as a snap point but stays in
					// the arrays for edge lookups.
					if(!drawingSurface.SearchPointInfo.SearchRange.Contains(searchPoint)) {
						continue;
					}
				}
				searchPoints.AddPoint(PrmName.get_PassPoints(vertex.Index), point, drawPoint, drawingSurface);
			}

			foreach(ValleLia.Math.PolygonMesh.Face face in shape.Faces) {
				// Each face has four vertex slots, and (i + 1) % 4 wraps slot 3 back to slot 0.
				// Empty slots and a slot repeating the next one, as in a triangle stored in four
				// slots, yield no edge.
				for(int i = 0 ; i < 4 ; i++) {
					int next = (i + 1) % 4;
					ValleLia.Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
					ValleLia.Math.PolygonMesh.Vertex startVertex = vertexs[i];
					if(startVertex == null) {
						continue;
					}
					ValleLia.Math.PolygonMesh.Vertex endVertex = vertexs[next];
					if(endVertex == null || ReferenceEquals(startVertex, endVertex)) {
						continue;
					}
					int startIndex = startVertex.Index;
					int endIndex = endVertex.Index;
					if(startIndex < 0 || startIndex >= points.Count || endIndex < 0 || endIndex >= points.Count) {
						continue;
					}

					Math.Line line = new Math.Line(points[startIndex], points[endIndex]);
					Math.Line drawLine = new Math.Line(drawPoints[startIndex], drawPoints[endIndex]);
					if(drawingSurface.SearchPointInfo != null) {
						System.Drawing.RectangleF range = drawingSurface.SearchPointInfo.SearchRange;
						// An edge is dropped only when both ends lie past the same side of the
						// search range; an edge crossing the range is kept even if neither end is
						// inside.
						if(drawLine.S.X < range.Left && drawLine.E.X < range.Left) {
							continue;
						}
						if(drawLine.S.X > range.Right && drawLine.E.X > range.Right) {
							continue;
						}
						if(drawLine.S.Y < range.Top && drawLine.E.Y < range.Top) {
							continue;
						}
						if(drawLine.S.Y > range.Bottom && drawLine.E.Y > range.Bottom) {
							continue;
						}
					}
					// Edge IDs are face index times four plus the slot; for example, face 2, slot
					// 3 gives 11.
					searchPoints.AddOnLine(PrmName.get_OnLines(face.Index * 4 + i), line, drawLine, drawingSurface);
				}
			}
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>
		/// トラッカーを作成します。
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface) {
			Trackers trackers = new Trackers();
			// Both trackers sit at the mesh center, with the rotate tracker using a 90.0 setting.
			Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, this.BasePoint, 90.0);
			trackers.Add(rotateTracker);
			Tracker moveTracker = this.CreateMoveTracker(drawingSurface, this.BasePoint);
			trackers.Add(moveTracker);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 陰線処理用エンティティを作成します。
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap) {
			// Returns null when the base class creates no hidden entity; otherwise the primitive
			// adds its own hidden-line items.
			HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
			if(hiddenEntity == null) {
				return null;
			}
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		/// <summary>
		/// シェーディング用エンティティを作成します。
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument) {
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
			if(shadingEntity == null) {
				return null;
			}
			ShadingCreateSettings settings = (ShadingCreateSettings) shadingDocument.Settings;
			// In check mode the primitive is cloned before recoloring, so the check color never
			// reaches the stored primitive.
			if(this.CheckMode) {
				Primitive checkPrimitive = this.primitive.Clone();
				System.Drawing.Color checkColor = this.GetDisplayCheckColor();
				checkPrimitive.SetCGColor(checkColor);
				checkPrimitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			} else {
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}
			// Drill items are added only when the settings ask for sleeves and the IFC class is a
			// beam, wall or slab.
			if(settings.CreatePerforateSleeve && this.PerforatedEntityInShading) {
				this.AddDrillToShadingEntity(shadingEntity, settings);
			}
			return shadingEntity;
		}

		/// <summary>
		/// 外接直方体を取得します。
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface) {
			// The drawing surface is ignored; this returns the same cached box as the
			// parameterless overload.
			return this.GetBoundingBox();
		}

		/// <summary>
		/// 指定した向きの外接直方体を取得します。
		/// </summary>
		public Box GetBoundingBox(Math.Point normal, Math.Point vector) {
			// An oriented box computed fresh from the primitive; it is neither read from nor
			// stored into the cache.
			Box box = this.primitive.GetBoundingBox(normal, vector);
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>
		/// 外接直方体を取得します。
		/// </summary>
		public override Box GetBoundingBox() {
			// The IFC class is looked up under "Default" with the Ifc2x3 schema. Beam, wall and
			// column classes, including their StandardCase forms, get the beam-style box and the
			// rest get the plain bounding box. A cached box is reused only when its kind matches
			// the class, so a class change between calls forces a recompute. The cache is updated
			// here without calling Backup.
			IfcEntityClass ifcEntityClass = this.GetIfcEntityClass("Default", IfcSchemaVersionInfo.Versions.Ifc2x3);
			string entityClass = ifcEntityClass.EntityClass;
			bool isBeamBox = (entityClass == "IfcBeam"
				|| entityClass == "IfcWall"
				|| entityClass == "IfcWallStandardCase"
				|| entityClass == "IfcColumn"
				|| entityClass == "IfcColumnStandardCase"
				|| entityClass == "IfcBeamStandardCase");
			if(isBeamBox) {
				if(this.cacheBoundingBoxType != BoundingBoxType.Beam) {
					this.cacheBoundingBox = this.primitive.GetBeamBox();
					this.cacheBoundingBoxType = BoundingBoxType.Beam;
				}
			} else {
				if(this.cacheBoundingBoxType != BoundingBoxType.Normal) {
					this.cacheBoundingBox = this.primitive.GetBoundingBox();
					this.cacheBoundingBoxType = BoundingBoxType.Normal;
				}
			}
			return this.cacheBoundingBox;
		}

		/// <summary>
		/// ビューポートのクリップ領域と交差するかどうかを取得します。
		/// </summary>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox) {
			// When the clip box checks by base point, only the mesh center counts. Otherwise an
			// IFC-specific test may decide first, then any vertex inside wins, and finally the
			// center is tested, which still matches a mesh whose vertices all lie outside the box
			// while its center lies inside.
			if(clipBox.IsCheckClipByBasePoint) {
				bool intersectsBasePoint = clipBox.Intersects(this.BasePoint);
				GC.KeepAlive(this);
				return intersectsBasePoint;
			}
			bool intersects = false;
			if(this.IntersectsViewportClipBoxOnIfcEntity(clipBox, ref intersects)) {
				return intersects;
			}
			foreach(Math.Point point in this.primitive.GetPoints()) {
				if(clipBox.Intersects(point)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			bool result = clipBox.Intersects(this.BasePoint);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// スリーブ用の直方体を取得します。
		/// </summary>
		public override Box GetSleeveBoundingBox(Math.Point routeVector, Math.Point routePoint, bool isMaxBox) {
			double maxDistance = 0.0;
			Mesh.Face baseFace = null;
			Math.Point baseCrossPoint = default(Math.Point);
			Math.Point startPoint = default(Math.Point);
			Math.Point endPoint = default(Math.Point);
			Mesh mesh = this.primitive.GetMesh();
			int faceCount = mesh.Faces.Count;

			// For each face the route line crosses, the crossing is projected onto the line
			// through the first crossing along the first crossed face's normal, so all crossings
			// are measured along that one direction.
			for(int faceIndex = 0 ; faceIndex < faceCount ; faceIndex++) {
				PointF crossPoint = default(PointF);
				Mesh.Face face = mesh.Faces[faceIndex];
				if(InterferenceItem.GetCrossPoint(face, routeVector, routePoint, ref crossPoint)) {
					bool isFirst = false;
					if(baseFace == null) {
						baseFace = face;
						baseCrossPoint = crossPoint;
						isFirst = true;
					}
					Math.Point cross = crossPoint;
					PointF normalOffset = baseFace.Normal * 10f;
					Math.Point normalEnd = baseCrossPoint + normalOffset;
					crossPoint = (PointF)Math.Line.Project(baseCrossPoint, normalEnd, cross);
					if(isFirst) {
						startPoint = crossPoint;
						endPoint = crossPoint;
					} else {
						Math.Point projected = crossPoint;
						double startDistance = startPoint.Distance(projected);
						double endDistance = endPoint.Distance(projected);
						// Keeps the two crossings that lie farthest apart. When a new point
						// stretches the span, it replaces whichever end is nearer to it. Example
						// along the normal: crossings at 0 and 200 give start 0, end 200, span
						// 200. Then 150 changes nothing, while -50 (distances 50 and 250) replaces
						// start, giving span 250.
						if(maxDistance < startDistance || maxDistance < endDistance) {
							if(startDistance < endDistance) {
								startPoint = crossPoint;
								maxDistance = endDistance;
							} else {
								endPoint = crossPoint;
								maxDistance = startDistance;
							}
						}
					}
				}
			}

			Box box = default(Box);
			// With no crossed face, the default Box is returned.
			if(baseFace != null) {
				Math.Point normal = baseFace.Normal;
				Math.Point origin = baseFace.Vertexs[0].Point;
				Math.Point projectedPoint = default(Math.Point);
				// Picks the first vertex after vertex 0 whose projection onto the face plane is
				// not at vertex 0. The unit vector from it to vertex 0 becomes the in-plane axis
				// of the box frame.
				for(int i = 1 ; i < 4 ; i++) {
					Math.Point vertexPoint = baseFace.Vertexs[i].Point;
					projectedPoint = Plane.Project(origin, normal, vertexPoint);
					if(!origin.IsNear(projectedPoint)) {
						break;
					}
				}
				Math.Point direction = (origin - projectedPoint).UnitVector();

				PointArray meshPoints = new PointArray();
				for(int i = 0 ; i < mesh.Vertexs.Count ; i++) {
					Math.Point meshPoint = mesh.Vertexs[i].Point;
					meshPoints.Add(meshPoint);
				}
				// All mesh points are rotated into the frame built from the face normal and that
				// axis, boxed there, and the box is rotated back, giving a box aligned with the
				// crossed face rather than with world axes.
				meshPoints.Rotate(Matrix.ToPlane(normal, direction));
				box = meshPoints.GetBoundingBox();
				box.Rotate(Matrix.FromPlane(normal, direction));

				// For a non-maximum box, the center is moved onto the plane through one crossing
				// end and the depth is cut to the start-to-end distance of the crossings. The end
				// used depends on whether the box normal points from start toward end.
				if(!isMaxBox) {
					Math.Point routeDirection = (endPoint - startPoint).UnitVector();
					if(box.Normal.IsNear(routeDirection)) {
						box.Center = Plane.Project(startPoint, box.Normal, box.Center);
					} else {
						box.Center = Plane.Project(endPoint, box.Normal, box.Center);
					}
					box.Depth = startPoint.Distance(endPoint);
				}
			}
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>
		/// 形状がほぼ同じかどうかを取得します。
		/// </summary>
		public override bool IsNearShape(Entity entity) {
			// Rejects cheaply before any geometric comparison: the center positions including
			// external offsets must match, then the vertex and face counts.
			PolygonMesh target = entity as PolygonMesh;
			if(target == null) {
				return false;
			}

			Math.Point basePoint = this.BasePoint;
			Math.Point targetBasePoint = target.BasePoint;
			if(this.IsExternal) {
				basePoint += this.ExternalBasePoint;
			}
			if(target.IsExternal) {
				targetBasePoint += target.ExternalBasePoint;
			}
			if(!basePoint.IsNear(targetBasePoint)) {
				GC.KeepAlive(this);
				return false;
			}
			if(this.VertexCount != target.VertexCount) {
				GC.KeepAlive(this);
				return false;
			}
			if(this.FaceCount != target.FaceCount) {
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Primitives.PolygonMesh sourcePrimitive = this.primitive;
			ValleLia.Primitives.PolygonMesh targetPrimitive = target.primitive;
			// External meshes are compared in host coordinates on clones, so the entities' own
			// primitives are never moved.
			if(this.IsExternal) {
				sourcePrimitive = (ValleLia.Primitives.PolygonMesh) sourcePrimitive.Clone();
				sourcePrimitive.Move(this.ExternalBasePoint);
			}
			if(target.IsExternal) {
				targetPrimitive = (ValleLia.Primitives.PolygonMesh) targetPrimitive.Clone();
				targetPrimitive.Move(target.ExternalBasePoint);
			}

			// The strict comparison with tolerance 2.0 is used only when the parts search debug
			// setting is on; otherwise IsNear runs with 0.001.
			if(Application.PartsSearchSettings.DebugCompareForIfcEngine) {
				if(!sourcePrimitive.IsNearStrict(targetPrimitive, 2.0)) {
					GC.KeepAlive(this);
					return false;
				}
				return true;
			}
			if(!sourcePrimitive.IsNear(targetPrimitive, 0.001)) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// ルート情報の基点を取得します。
		/// </summary>
		public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter) {
			return this.BasePoint;
		}

		/// <summary>
		/// 図形を移動します。
		/// </summary>
		public virtual void Move(MoveArg arg) {
			// Moves every point by the argument's vector and writes the points back, resetting the
			// cache after a backup.
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			PointArray points = this.primitive.GetPoints();
			points.Move(arg.MoveVector);
			this.primitive.SetPoints(points);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形を回転します。
		/// </summary>
		public virtual void Rotate(RotateArg arg) {
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			PointArray points = this.primitive.GetPoints();
			// Rotates about the given base point by shifting it to the origin, applying the matrix
			// and shifting back; without the shifts the mesh would turn about the world origin.
			points.Move(-arg.BasePoint);
			points.Rotate(arg.RotateMatrix);
			points.Move(arg.BasePoint);
			this.primitive.SetPoints(points);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形を拡大・縮小します。
		/// </summary>
		public virtual void Scale(ScaleArg arg) {
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			PointArray points = this.primitive.GetPoints();
			// Scales about the base point in the same shift, apply, shift-back way. Example: base
			// (10,0,0) with a uniform factor of 2 sends (15,0,0) to offset 5, then 10, then
			// (20,0,0).
			points.Move(-arg.BasePoint);
			points.Scale(arg.Scale);
			points.Move(arg.BasePoint);
			this.primitive.SetPoints(points);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形を反転します。
		/// </summary>
		public virtual void Reverse(ReverseArg arg) {
			this.Backup();
			this.cacheBoundingBoxType = BoundingBoxType.None;
			ValleLia.Math.PolygonMesh shape = this.primitive.GetShape();
			// Mirrors about the base point on the selected axes. The offsets pass through PointF,
			// so they are applied at float precision.
			shape.Move((PointF)(-arg.BasePoint));
			shape.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			shape.Move((PointF)arg.BasePoint);
			this.primitive.SetShape(shape);
			GC.KeepAlive(this);
		}

		//--------
		// CreatePrimitiveList
		//-

		/// <summary>
		/// （オブジェクト)
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList() {
			PrimitiveList list = new PrimitiveList();
			// Returns a clone, so changes made to the list's primitive do not reach this entity.
			list.Add( (Primitive) primitive.Clone() );
			GC.KeepAlive( this );
			return list;
		}

		//--------
		/// <summary>
		/// 耐火区画貫通で使われる建築部材の情報を取得します。
		/// </summary>
		/// <returns>対象でなければ空の配列、対象であれば建築部材の情報を返します。</returns>
		public virtual FireCompartmentPenetrationArgs.ArchitectureItem[] GetFireCompartmentArchitectureItems() {
			// Returns an empty array unless fire compartments are enabled and the entity is a wall
			// or a slab; walls are checked first.
			if(this.EnableEntityFireCompartment) {
				//IfcWallならば
				if(this.IsIfcWall()) {
					Math.Point unitVector = Math.Point.ZVector;
					Box bounds = this.GetBoundingBox();
					// Rebuilds the box oriented to Z, then takes the central plane along the
					// longer horizontal side: Vector with YVector when Width is at least Height,
					// otherwise YVector with Vector.
					Box targetBounds = bounds.GetSameBox(unitVector);
					Math.Rectangle xyPlane;
					if(targetBounds.Width >= targetBounds.Height) {
						xyPlane = targetBounds.CentralPlaneByVectorYVector;
					} else {
						xyPlane = targetBounds.CentralPlaneByYVectorVector;
					}

					Math.Point startPoint = xyPlane.Center;
					Math.Point endPoint = xyPlane.Center;
					// The minimum and maximum points are taken per coordinate over the plane
					// center and its four edges. Example: corners (0,0,0), (5000,0,0),
					// (5000,0,3000) and (0,0,3000) give (0,0,0) and (5000,0,3000).
					for(int i = 0 ; i < 4 ; i++) {
						Math.Point point = xyPlane.get_Edge(i);
						startPoint.Minimize(point);
						endPoint.Maximize(point);
					}

					FireCompartmentPenetrationArgs.ArchitecturePlaneItem item = new FireCompartmentPenetrationArgs.ArchitecturePlaneItem();
					item.EntityKey = this.EntityKey;
					item.ArchitectureType = FireCompartmentArchitectureType.Wall;
					item.ArchitectureMaterial = this.WallMaterialName;
					item.FloorName = this.BaseFloor;
					item.MinimumPoint = startPoint;
					item.MaximumPoint = endPoint;
					item.Plane = xyPlane;
					return new FireCompartmentPenetrationArgs.ArchitectureItem[] { item };
				}

				//IfcSlabならば
				if(this.IsIfcSlab()) {
					Math.Point unitVector = Math.Point.ZVector;
					Box bounds = this.GetBoundingBox();
					Box targetBounds = bounds.GetSameBox(unitVector);
					// Slabs use plane 0 of the Z-oriented box, with the same per-coordinate
					// minimum and maximum over its center and edges.
					Math.Rectangle negativeZPlane = targetBounds.get_Plane(0);

					Math.Point startPoint = negativeZPlane.Center;
					Math.Point endPoint = negativeZPlane.Center;
					for(int i = 0 ; i < 4 ; i++) {
						Math.Point point = negativeZPlane.get_Edge(i);
						startPoint.Minimize(point);
						endPoint.Maximize(point);
					}

					FireCompartmentPenetrationArgs.ArchitecturePlaneItem item = new FireCompartmentPenetrationArgs.ArchitecturePlaneItem();
					item.EntityKey = this.EntityKey;
					item.ArchitectureType = FireCompartmentArchitectureType.Floor;
					item.ArchitectureMaterial = this.FloorMaterialName;
					item.FloorName = this.BaseFloor;
					item.MinimumPoint = startPoint;
					item.MaximumPoint = endPoint;
					item.Plane = negativeZPlane;
					return new FireCompartmentPenetrationArgs.ArchitectureItem[] { item };
				}
			}

			return new FireCompartmentPenetrationArgs.ArchitectureItem[0];
		}
		//--------

		/// <summary>
		/// (プリミティブ)
		/// </summary>
		public virtual ushort PrimitiveHL_Flags {
			get {
				ushort value = this.primitive.HL_Flags;
				GC.KeepAlive( this );
				return value;
			}
			set {
				// Compares through the getter and backs up only on a real change; the flags live
				// on the primitive, so Copy and CreatePrimitiveList carry them.
				if( this.PrimitiveHL_Flags != value ) {
					this.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive( this );
			}
		}


		/// <summary>
		/// (プリミティブ)
		/// </summary>
		public virtual ValleLia.Tools.ShadingSettings.AlphaTypes ShadingAlphaType {
			get {
				ValleLia.Tools.ShadingSettings.AlphaTypes alpha = this.primitive.ShadingAlphaType;
				GC.KeepAlive( this );
				return alpha;
			}
			set {
				// Stored on the primitive and handled by the same compare, back up, assign pattern
				// as the pen properties.
				if( this.primitive.ShadingAlphaType != value ) {
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive( this );
			}
		}
	}
}
