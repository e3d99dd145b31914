/*
 * Models a three-dimensional duct fitting. One lower rectangular section is split into two pieces:
 * one feeds an upper run and the other feeds a side branch, and each is shaped as either an
 * S-curve or a hopper. All geometry lives in public fields, and CreateMeshSideFace turns them into
 * one side-face mesh by splitting the lower rectangle with DuctPartsCreator, then appending the
 * branch part and then the upper part. The draw, hidden-line and 2D explode paths build that mesh
 * when they need it and turn it into polylines, hatching and fills, while the shading path builds
 * the two parts as separate meshes so each can carry its own shading items. Read, Write,
 * GetParameter and SetParameter store the same fields under shared key names, and Move, Rotate,
 * Scale and Reverse transform the lower rectangle and both end-face centres together.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;


namespace ValleLia.Primitives
{
	/// <summary>
	/// Each field this class adds is listed by hand in Copy, Read, Write, GetParameter and
	/// SetParameter, and each geometry field also in IsNear, so a new field has to be added to
	/// every one of those lists to survive cloning, saving and comparison.
	/// </summary>
	[Serializable()]
	public class DuctBranchHorizon : Primitive
	{
		#region Public Field

		/// <summary>
		/// Pen and hatch settings are plain numbers handed unchanged to the draw items. A
		/// HatchStyle of 0 turns hatching off in the draw, hidden-line and explode paths alike.
		/// </summary>
		public short PenColor = 0;
		public short PenWidth = 0;
		public short PenPattern = 0;
		public short HatchStyle = 0;
		/// <summary>
		/// HatchPitch is passed with HatchStyle to Application.HatchStyles.GetHatchStyle; when that
		/// lookup returns null, no hatch is produced in any path.
		/// </summary>
		public float HatchPitch = 0f;
		public short HatchWidth = 0;
		/// <summary>
		/// Colour used only by the shading path. When a record has no CGColor key, Read fills it
		/// from the palette entry at PenColor.
		/// </summary>
		public uint CGColor = 0;
		/// <summary>
		/// 単線として主ダクトの形状
		/// </summary>
		public Math.Rectangle ShapeOfLower = new Math.Rectangle();
		/// <summary>
		/// 分岐
		/// </summary>
		public DuctPartsCreator.StraightTypeFlag StraightTypeOfUpper = DuctPartsCreator.StraightTypeFlag.Hopper;
		/// <summary>
		/// 倍ダクトに接続した分岐ダクトの幅
		/// </summary>
		public double WidthOfLowerBranch = 0.0;
		/// <summary>
		/// 右側に分岐する
		/// </summary>
		public bool RightBranch = false;
		/// <summary>
		/// 倍ダクトの形状
		/// </summary>
		public Math.Point CenterOfUpper = new Math.Point();
		/// <summary>
		/// Upper-run sizes. Straight1OfUpper and Straight2OfUpper go to both the S-curve and the
		/// hopper builders, while CurvatureOfUpper is passed only to the S-curve builder.
		/// </summary>
		public double WidthOfUpper = 0.0;
		public double HeightOfUpper = 0.0;
		public double Straight1OfUpper = 0.0;
		public double Straight2OfUpper = 0.0;
		public double CurvatureOfUpper = 0.0;
		/// <summary>
		/// 分岐ダクトの形状
		/// </summary>
		public Math.Point CenterOfBranch = new Math.Point();
		/// <summary>
		/// Branch end-face sizes, used the same way as the upper-run fields. CurvatureOfBranch
		/// reaches only the S-curve builder, and CreateHideMesh grows the branch straights by the
		/// gap itself rather than by twice the gap.
		/// </summary>
		public double WidthOfBranch;
		public double HeightOfBranch = 0.0;
		public double Straight1OfBranch = 0.0;
		public double Straight2OfBranch = 0.0;
		public double CurvatureOfBranch = 0.0;
		/// <summary>
		/// 分岐
		/// </summary>
		public DuctPartsCreator.StraightTypeFlag StraightTypeOfBranch = DuctPartsCreator.StraightTypeFlag.Hopper;

		#endregion


		/// <summary>
		/// Always false, so callers treat this duct as a 3D primitive.
		/// </summary>
		public override bool Is2D
		{
			get { return false; }
		}


		#region Private Method
		/// <summary>
		/// Builds the occluding mesh for hidden-line work from a rotated and scaled clone, enlarged
		/// by gap. With gap 0 its inputs match those of the drawn side face. With gap 1.5 the lower
		/// rectangle gets 3 wider and 3 taller and its centre moves 1.5 against
		/// ShapeOfLower.Normal. The upper run's width, height and both straights grow by 3, and the
		/// branch's width and height grow by 3 but its straights only by 1.5.
		/// </summary>
		Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
		{
			// Transforms and grows a clone, as the draw paths do, instead of this instance.
			DuctBranchHorizon tempDuct = this.Clone() as DuctBranchHorizon;

			if(drawingSurface != null)
			{
				// Rotation comes before scaling, the same order AddDrawItemsToDrawEntity and
				// AddHiddenItemsToHiddenEntity use, so this mesh is built in the same surface
				// coordinates as the drawn lines.
				Matrix mat = drawingSurface.TransformMatrix;
				tempDuct.Rotate(mat);
				tempDuct.Scale(drawingSurface.TransformScale);
			}

			// Shifts the lower rectangle's centre by gap against its normal before its sizes grow
			// by twice the gap.
			Math.Point moveVector = tempDuct.ShapeOfLower.Normal * gap;
			tempDuct.ShapeOfLower.Center -= moveVector;
			// s2 is twice the gap, so a centred size grows by gap on each side; gap 2 gives s2 4.
			double s2 = gap * 2.0;
			tempDuct.ShapeOfLower.Height = tempDuct.ShapeOfLower.Height + s2;
			tempDuct.ShapeOfLower.Width = tempDuct.ShapeOfLower.Width + s2;
			tempDuct.HeightOfUpper += s2;
			tempDuct.WidthOfUpper += s2;
			tempDuct.Straight1OfUpper += s2;
			tempDuct.Straight2OfUpper += s2;
			tempDuct.HeightOfBranch += s2;
			tempDuct.WidthOfBranch += s2;
			tempDuct.Straight1OfBranch += gap;
			tempDuct.Straight2OfBranch += gap;

			// Uses the default divide setting whatever the caller's settings are.
			return CreateMeshSideFace(Calc.DefaultDivideSetting,
				tempDuct.ShapeOfLower,
				tempDuct.RightBranch,
				tempDuct.WidthOfLowerBranch,
				tempDuct.CenterOfUpper,
				tempDuct.WidthOfUpper,
				tempDuct.HeightOfUpper,
				tempDuct.CurvatureOfUpper,
				tempDuct.Straight1OfUpper,
				tempDuct.Straight2OfUpper,
				tempDuct.StraightTypeOfUpper,
				tempDuct.CenterOfBranch,
				tempDuct.WidthOfBranch,
				tempDuct.HeightOfBranch,
				tempDuct.CurvatureOfBranch,
				tempDuct.Straight1OfBranch,
				tempDuct.Straight2OfBranch,
				tempDuct.StraightTypeOfBranch);
		}
		/// <summary>
		/// Adds the side face's visible polylines to showItem. The mesh is built only when the
		/// caller passes null through sideFaceMesh; the built mesh comes back through the ref
		/// parameter so the caller can reuse it. A null showItem or hideItem leaves the matching
		/// list null when it is handed to GetDrawLine.
		/// </summary>
		void AddDrawItemTo(
			IAddDrawItem showItem,
			IAddDrawItem hideItem,
			Math.Rectangle shapeOfLower,
			bool rightBranch,
			double widthOfLowerBranch,
			Math.Point centerOfUpper,
			double widthOfUpper,
			double heightOfUpper,
			double curvatureOfUpper,
			double straight1OfUpper,
			double straight2OfUpper,
			DuctPartsCreator.StraightTypeFlag straightTypeOfUpper,
			Math.Point centerOfBranch,
			double widthOfBranch,
			double heightOfBranch,
			double curvatureOfBranch,
			double straight1OfBranch,
			double straight2OfBranch,
			DuctPartsCreator.StraightTypeFlag straightTypeOfBranch,
			ref Math.Mesh sideFaceMesh)
		{
			// Reuses a mesh the caller already has, so hatching or painting on the same geometry
			// does not rebuild it.
			if(sideFaceMesh == null)
			{
				sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
					shapeOfLower,
					rightBranch,
					widthOfLowerBranch,
					centerOfUpper,
					widthOfUpper,
					heightOfUpper,
					curvatureOfUpper,
					straight1OfUpper,
					straight2OfUpper,
					straightTypeOfUpper,
					centerOfBranch,
					widthOfBranch,
					heightOfBranch,
					curvatureOfBranch,
					straight1OfBranch,
					straight2OfBranch,
					straightTypeOfBranch);
			}

			// The lists are created only for the items that exist, so GetDrawLine is asked only
			// for the kinds of edge that will be used.
			List<PointFArray> showLst = null;
			List<PointFArray> hideLst = null;
			if(showItem != null)
				showLst = new List<PointFArray>();
			if(hideItem != null)
				hideLst = new List<PointFArray>();
			sideFaceMesh.GetDrawLine(showLst, hideLst);
			// 表示
			if(showItem != null)
				showItem.AddPolyline(showLst);

		}
		#endregion


		/// <summary>
		/// メッシュ作成 3D段ダクト用
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			// Copies each field into a local and hands them to CreateMeshSideFace with the
			// caller's divideSetting, whereas the drawing paths pass Calc.DefaultDivideSetting. No
			// surface transform is applied, so the mesh is in model coordinates.
			Math.Rectangle tempShapeOfLower = ShapeOfLower;
			bool tempRightBranch = RightBranch;
			double tempWidthOfLower = WidthOfLowerBranch;
			Math.Point tempCenterOfUpper = CenterOfUpper;
			double tempWidthOfUpper = WidthOfUpper;
			double tempHeightOfUpper = HeightOfUpper;
			double tempCurvatureOfUpper = CurvatureOfUpper;
			double tempStraight1OfUpper = Straight1OfUpper;
			double tempStraight2OfUpper = Straight2OfUpper;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfUpper = StraightTypeOfUpper;
			Math.Point tempCenterOfBranch = CenterOfBranch;
			double tempWidthOfBranch = WidthOfBranch;
			double tempHeightOfBranch = HeightOfBranch;
			double tempCurvatureOfBranch = CurvatureOfBranch;
			double tempStraight1OfBranch = Straight1OfBranch;
			double tempStraight2OfBranch = Straight2OfBranch;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfBranch = StraightTypeOfBranch;
			return CreateMeshSideFace(
				divideSetting,
				tempShapeOfLower,
				tempRightBranch,
				tempWidthOfLower,
				tempCenterOfUpper,
				tempWidthOfUpper,
				tempHeightOfUpper,
				tempCurvatureOfUpper,
				tempStraight1OfUpper,
				tempStraight2OfUpper,
				tempStraightTypeOfUpper,
				tempCenterOfBranch,
				tempWidthOfBranch,
				tempHeightOfBranch,
				tempCurvatureOfBranch,
				tempStraight1OfBranch,
				tempStraight2OfBranch,
				tempStraightTypeOfBranch);
		}

		/// <summary>
		/// Static overload that forwards every argument unchanged to CreateMeshSideFace.
		/// </summary>
		static Math.Mesh CreateMesh(
			DivideSetting divideSetting,
			Math.Rectangle shapeOfLower,
			bool rightBranch,
			double widthOfLowerBranch,
			Math.Point centerOfUpper,
			double widthOfUpper,
			double heightOfUpper,
			double curvatureOfUpper,
			double straight1OfUpper,
			double straight2OfUpper,
			DuctPartsCreator.StraightTypeFlag straightTypeOfUpper,
			Math.Point centerOfBranch,
			double widthOfBranch,
			double heightOfBranch,
			double curvatureOfBranch,
			double straight1OfBranch,
			double straight2OfBranch,
			DuctPartsCreator.StraightTypeFlag straightTypeOfBranch)
		{
			return CreateMeshSideFace(
				divideSetting,
				shapeOfLower,
				rightBranch,
				widthOfLowerBranch,
				centerOfUpper,
				widthOfUpper,
				heightOfUpper,
				curvatureOfUpper,
				straight1OfUpper,
				straight2OfUpper,
				straightTypeOfUpper,
				centerOfBranch,
				widthOfBranch,
				heightOfBranch,
				curvatureOfBranch,
				straight1OfBranch,
				straight2OfBranch,
				straightTypeOfBranch);
		}


		/// <summary>
		/// Builds the whole side face into one Mesh. First, the piece of the lower rectangle under
		/// the branch is cut off, and the branch part is appended on it. Then the piece under the
		/// upper run is taken, and the upper part is appended on that. A part is added only when
		/// its flag is Scurve or Hopper; any other flag leaves that part out, and with both left
		/// out the returned mesh is empty but not null.
		/// </summary>
		static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting,
			Math.Rectangle shapeOfLower,
			bool rightBranch,
			double widthOfLowerBranch,
			Math.Point centerOfUpper,
			double widthOfUpper,
			double heightOfUpper,
			double curvatureOfUpper,
			double straight1OfUpper,
			double straight2OfUpper,
			DuctPartsCreator.StraightTypeFlag straightTypeOfUpper,
			Math.Point centerOfBranch,
			double widthOfBranch,
			double heightOfBranch,
			double curvatureOfBranch,
			double straight1OfBranch,
			double straight2OfBranch,
			DuctPartsCreator.StraightTypeFlag straightTypeOfBranch)
		{
			Math.Mesh ret = new Math.Mesh();

			Math.Rectangle shapeOfLowerLeftR = new Math.Rectangle();
			// RightBranch picks which end of the lower rectangle serves the branch.
			// GetShapeOfLowerRight takes widthOfLowerBranch as its second argument and
			// widthOfBranch as its sixth, while GetShapeOfLowerLeft takes them as its fourth and
			// seventh. The other side's slots get false and 0.0.
			if(rightBranch)
				shapeOfLowerLeftR = DuctPartsCreator.GetShapeOfLowerRight(shapeOfLower, widthOfLowerBranch, false, 0.0, widthOfUpper, widthOfBranch, 0.0);
			else
				shapeOfLowerLeftR = DuctPartsCreator.GetShapeOfLowerLeft(shapeOfLower, false, 0.0, widthOfLowerBranch, widthOfUpper, 0.0, widthOfBranch);
			if(straightTypeOfBranch == DuctPartsCreator.StraightTypeFlag.Scurve)
			{
				// AddMeshScurve writes the S-curve's size values back into these ints; here they
				// are dropped, and only the shading path passes them on.
				int tmpWidth = 0;
				int tmpHeight = 0;
				int tmpCurvature = 0;
				int tmpStraight1 = 0;
				// 分岐部の直線部が下になるS字管
				DuctPartsCreator.AddMeshScurve(ret,
					divideSetting,
					shapeOfLowerLeftR,
					centerOfBranch,
					widthOfBranch,
					heightOfBranch,
					curvatureOfBranch,
					straight1OfBranch,
					straight2OfBranch,
					true,
					ref tmpWidth,
					ref tmpHeight,
					ref tmpCurvature,
					ref tmpStraight1);
			}
			else if(straightTypeOfBranch == DuctPartsCreator.StraightTypeFlag.Hopper)
			{
				// A hopper takes no curvature, so CurvatureOfBranch has no effect when this branch
				// is chosen.
				DuctPartsCreator.AddMeshHopper(ret,
					divideSetting,
					shapeOfLowerLeftR,
					centerOfBranch,
					widthOfBranch,
					heightOfBranch,
					straight1OfBranch,
					straight2OfBranch);
			}

			// ru is 1 for a left branch and 0 for a right one. It becomes the fourth argument of
			// GetShapeOfLowerCenter, so rightBranch true passes (true, ..., false, ...) and false
			// passes (false, ..., true, ...).
			byte ru = (byte)(rightBranch == true ? 0 : 1);

			// Gets the piece of the lower rectangle the upper run starts from. widthOfLowerBranch
			// and widthOfBranch are given in both the left and right slots, and the two flags
			// decide which side applies.
			Math.Rectangle shapeOfLowerRight = DuctPartsCreator.GetShapeOfLowerCenter(shapeOfLower,
				rightBranch,
				widthOfLowerBranch,
				ru != 0 ? true : false,
				widthOfLowerBranch,
				widthOfUpper,
				widthOfBranch,
				widthOfBranch);
			// The upper part is appended to the same mesh after the branch part and is chosen by
			// its own flag, independently of the branch's type.
			if(straightTypeOfUpper == DuctPartsCreator.StraightTypeFlag.Scurve)
			{
				int tmpWidth = 0;
				int tmpHeight = 0;
				int tmpCurvature = 0;
				int tmpStraight1 = 0;

				DuctPartsCreator.AddMeshScurve(ret,
					divideSetting,
					shapeOfLowerRight,
					centerOfUpper,
					widthOfUpper,
					heightOfUpper,
					curvatureOfUpper,
					straight1OfUpper,
					straight2OfUpper,
					true,
					ref tmpWidth,
					ref tmpHeight,
					ref tmpCurvature,
					ref tmpStraight1);
			}
			else if(straightTypeOfUpper == DuctPartsCreator.StraightTypeFlag.Hopper)
			{
				// Same hopper call as for the branch, but with the upper run's centre, sizes and
				// straights.
				DuctPartsCreator.AddMeshHopper(ret,
					divideSetting,
					shapeOfLowerRight,
					centerOfUpper,
					widthOfUpper,
					heightOfUpper,
					straight1OfUpper,
					straight2OfUpper);
			}

			// Returns the combined mesh; callers then extract lines, hatching or fill regions from
			// it.
			return ret;
		}


		/// <summary>
		/// ディープコピーを作成する
		/// </summary>
		/// <returns>ディープコピーされた複製</returns>
		public override Primitive Clone()
		{
			// Builds a fresh instance and fills it through Copy, so Clone carries exactly the
			// fields Copy lists.
			DuctBranchHorizon tmp = new DuctBranchHorizon();
			tmp.Copy(this);
			return tmp;
		}
		/// <summary>
		/// ソースと同じ内容に設定する
		/// </summary>
		public override void Copy(Primitive sourcePrimitive)
		{
			// Base fields are copied first. If the source is not a DuctBranchHorizon, the cast
			// gives null and only the base fields change.
			base.Copy(sourcePrimitive);
			DuctBranchHorizon org = sourcePrimitive as DuctBranchHorizon;
			if(org != null)
			{
				this.PenColor = org.PenColor;
				this.PenWidth = org.PenWidth;
				this.PenPattern = org.PenPattern;
				this.HatchStyle = org.HatchStyle;
				this.HatchPitch = org.HatchPitch;
				this.HatchWidth = org.HatchWidth;
				this.CGColor = org.CGColor;
				this.ShapeOfLower = org.ShapeOfLower;
				this.RightBranch = org.RightBranch;
				this.WidthOfLowerBranch = org.WidthOfLowerBranch;
				this.CenterOfUpper = org.CenterOfUpper;
				this.WidthOfUpper = org.WidthOfUpper;
				this.HeightOfUpper = org.HeightOfUpper;
				this.Straight1OfUpper = org.Straight1OfUpper;
				this.Straight2OfUpper = org.Straight2OfUpper;
				this.CurvatureOfUpper = org.CurvatureOfUpper;
				this.StraightTypeOfUpper = org.StraightTypeOfUpper;
				this.CenterOfBranch = org.CenterOfBranch;
				this.WidthOfBranch = org.WidthOfBranch;
				this.HeightOfBranch = org.HeightOfBranch;
				this.Straight1OfBranch = org.Straight1OfBranch;
				this.Straight2OfBranch = org.Straight2OfBranch;
				this.CurvatureOfBranch = org.CurvatureOfBranch;
				this.StraightTypeOfBranch = org.StraightTypeOfBranch;
			}
		}


		#region IO
		public override void Read(DictionaryReader reader, string key)
		{
			// Base data is read under the same key prefix first. Each field key is the prefix plus
			// a fixed name, and these names must match Write exactly for a saved duct to load
			// back.
			base.Read(reader, key);
			// ペン色
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			// ペン幅
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			// ペンパターン
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			// ハッチスタイル
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			// ハッチピッチ
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			// ハッチ幅
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// CGの色
			if(reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false)
			{
				// Fallback when the record has no CGColor key: the colour is taken as ARGB from
				// the palette entry at PenColor, or set to 0 when that index is not valid in
				// Application.Colors.
				int pen = this.PenColor;
				if(Application.Colors.IsEnableIndex(pen))
				{
					int index = this.PenColor;
					this.CGColor = (uint)Application.Colors[index].Color.ToArgb();
				}
				else
					this.CGColor = 0;
			}

			// 単線位置情報
			reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
			// The lower rectangle is stored as its Normal, Vector, centre, width and height;
			// YVector, which the drawing code reads from the rectangle, has no key of its own.
			reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
			reader.ReadPoint(key + "CenterOfLower", ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "WidthOfLower", ref this.ShapeOfLower.Width);
			reader.ReadDouble(key + "HeightOfLower", ref this.ShapeOfLower.Height);
			// 右側に分岐させる
			reader.ReadBoolean(key + "RightBranch", ref this.RightBranch);
			// 単線から倍線に接続した幅
			reader.ReadDouble(key + "WidthOfLowerBranch", ref this.WidthOfLowerBranch);

			// 複線場回情報
			reader.ReadPoint(key + "CenterOfUpper", ref this.CenterOfUpper);
			// The branch group below uses the same six names as this upper group, with OfBranch in
			// place of OfUpper.
			reader.ReadDouble(key + "WidthOfUpper", ref this.WidthOfUpper);
			reader.ReadDouble(key + "HeightOfUpper", ref this.HeightOfUpper);
			reader.ReadDouble(key + "Straight1OfUpper", ref this.Straight1OfUpper);
			reader.ReadDouble(key + "Straight2OfUpper", ref this.Straight2OfUpper);
			reader.ReadDouble(key + "CurvatureOfUpper", ref this.CurvatureOfUpper);
			reader.ReadEnum<DuctPartsCreator.StraightTypeFlag>(key + "StraightTypeOfUpper", ref this.StraightTypeOfUpper);

			// 分岐管位置情報
			reader.ReadPoint(key + "CenterOfBranch", ref this.CenterOfBranch);
			reader.ReadDouble(key + "WidthOfBranch", ref this.WidthOfBranch);
			reader.ReadDouble(key + "HeightOfBranch", ref this.HeightOfBranch);
			reader.ReadDouble(key + "Straight1OfBranch", ref this.Straight1OfBranch);
			reader.ReadDouble(key + "Straight2OfBranch", ref this.Straight2OfBranch);
			reader.ReadDouble(key + "CurvatureOfBranch", ref this.CurvatureOfBranch);
			reader.ReadEnum<DuctPartsCreator.StraightTypeFlag>(key + "StraightTypeOfBranch", ref this.StraightTypeOfBranch);
		}
		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes every field Read reads, under the same key names, including CGColor, so a
			// record written here has the key Read looks for before falling back to the palette.
			base.Write(writer, key);
			// ペン色
			short penColor = this.PenColor;
			writer.WriteInt16(key + "PenColor", penColor);
			// ペン幅
			short penWidth = this.PenWidth;
			writer.WriteInt16(key + "PenWidth", penWidth);
			// ペンパターン
			short penPattern = this.PenPattern;
			writer.WriteInt16(key + "PenPattern", penPattern);
			// ハッチスタイル
			short hatchStyle = this.HatchStyle;
			writer.WriteInt16(key + "HatchStyle", hatchStyle);
			// ハッチピッチ
			float hatchPitch = this.HatchPitch;
			writer.WriteSingle(key + "HatchPitch", hatchPitch);
			// ハッチ幅
			short hatchWidth = this.HatchWidth;
			writer.WriteInt16(key + "HatchWidth", hatchWidth);
			// CGの色
			uint cgColor = this.CGColor;
			writer.WriteUInt32(key + "CGColor", cgColor);

			// 単線位置情報
			writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
			// Key names here must stay equal to those in Read, GetParameter and SetParameter,
			// since the four methods address the same fields by name.
			writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
			writer.WritePoint(key + "CenterOfLower", this.ShapeOfLower.Center);
			double widthOfLower = this.ShapeOfLower.Width;
			writer.WriteDouble(key + "WidthOfLower", widthOfLower);
			double heightOfLower = this.ShapeOfLower.Height;
			writer.WriteDouble(key + "HeightOfLower", heightOfLower);
			// 右側に分岐させる
			bool rightBranch = this.RightBranch;
			writer.WriteBoolean(key + "RightBranch", rightBranch);
			// 単線から倍線に接続した幅
			double widthOfLowerBranch = this.WidthOfLowerBranch;
			writer.WriteDouble(key + "WidthOfLowerBranch", widthOfLowerBranch);

			// 分岐部抽線位置情報
			writer.WritePoint(key + "CenterOfUpper", this.CenterOfUpper);
			double widthOfUpper = this.WidthOfUpper;
			writer.WriteDouble(key + "WidthOfUpper", widthOfUpper);
			double heightOfUpper = this.HeightOfUpper;
			writer.WriteDouble(key + "HeightOfUpper", heightOfUpper);
			double straight1OfUpper = this.Straight1OfUpper;
			writer.WriteDouble(key + "Straight1OfUpper", straight1OfUpper);
			double straight2OfUpper = this.Straight2OfUpper;
			writer.WriteDouble(key + "Straight2OfUpper", straight2OfUpper);
			double curvatureOfUpper = this.CurvatureOfUpper;
			writer.WriteDouble(key + "CurvatureOfUpper", curvatureOfUpper);
			DuctPartsCreator.StraightTypeFlag straightTypeOfUpper = this.StraightTypeOfUpper;
			writer.WriteEnum<DuctPartsCreator.StraightTypeFlag>(key + "StraightTypeOfUpper", straightTypeOfUpper);

			// 分岐管位置情報
			writer.WritePoint(key + "CenterOfBranch", this.CenterOfBranch);
			double widthOfBranch = this.WidthOfBranch;
			writer.WriteDouble(key + "WidthOfBranch", widthOfBranch);
			double heightOfBranch = this.HeightOfBranch;
			writer.WriteDouble(key + "HeightOfBranch", heightOfBranch);
			double straight1OfBranch = this.Straight1OfBranch;
			writer.WriteDouble(key + "Straight1OfBranch", straight1OfBranch);
			double straight2OfBranch = this.Straight2OfBranch;
			writer.WriteDouble(key + "Straight2OfBranch", straight2OfBranch);
			double curvatureOfBranch = this.CurvatureOfBranch;
			writer.WriteDouble(key + "CurvatureOfBranch", curvatureOfBranch);
			DuctPartsCreator.StraightTypeFlag straightTypeOfBranch = this.StraightTypeOfBranch;
			writer.WriteEnum<DuctPartsCreator.StraightTypeFlag>(key + "StraightTypeOfBranch", straightTypeOfBranch);
		}
		/// <summary>
		/// Exposes the same fields, under the same names as Write, through a SettingsProvider,
		/// without calling the base class; SetParameter reads them back by those names.
		/// </summary>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// ペン色
			short penColor = this.PenColor;
			parameter.SetValue<short>(targetName + "PenColor", penColor);
			// ペン幅
			short penWidth = this.PenWidth;
			parameter.SetValue<short>(targetName + "PenWidth", penWidth);
			// ペンパターン
			short penPattern = this.PenPattern;
			parameter.SetValue<short>(targetName + "PenPattern", penPattern);
			// ハッチスタイル
			short hatchStyle = this.HatchStyle;
			parameter.SetValue<short>(targetName + "HatchStyle", hatchStyle);
			// ハッチピッチ
			float hatchPitch = this.HatchPitch;
			parameter.SetValue<float>(targetName + "HatchPitch", hatchPitch);
			// ハッチ幅
			short hatchWidth = this.HatchWidth;
			parameter.SetValue<short>(targetName + "HatchWidth", hatchWidth);
			// CGの色
			uint cgColor = this.CGColor;
			parameter.SetValue<uint>(targetName + "CGColor", cgColor);
			// 単線位置情報
			parameter.SetValue<Math.Point>(targetName + "Normal", this.ShapeOfLower.Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", this.ShapeOfLower.Vector);
			parameter.SetValue<Math.Point>(targetName + "CenterOfLower", this.ShapeOfLower.Center);
			double widthOfLower = this.ShapeOfLower.Width;
			parameter.SetValue<double>(targetName + "WidthOfLower", widthOfLower);
			double heightOfLower = this.ShapeOfLower.Height;
			parameter.SetValue<double>(targetName + "HeightOfLower", heightOfLower);
			// 右側に分岐させる
			bool rightBranch = this.RightBranch;
			parameter.SetValue<bool>(targetName + "RightBranch", rightBranch);
			// 単線から倍線に接続した幅
			double widthOfLowerBranch = this.WidthOfLowerBranch;
			parameter.SetValue<double>(targetName + "WidthOfLowerBranch", widthOfLowerBranch);
			// 倍線場回情報
			parameter.SetValue<Math.Point>(targetName + "CenterOfUpper", this.CenterOfUpper);
			double widthOfUpper = this.WidthOfUpper;
			parameter.SetValue<double>(targetName + "WidthOfUpper", widthOfUpper);
			double heightOfUpper = this.HeightOfUpper;
			parameter.SetValue<double>(targetName + "HeightOfUpper", heightOfUpper);
			double curvatureOfUpper = this.CurvatureOfUpper;
			parameter.SetValue<double>(targetName + "CurvatureOfUpper", curvatureOfUpper);
			double straight1OfUpper = this.Straight1OfUpper;
			parameter.SetValue<double>(targetName + "Straight1OfUpper", straight1OfUpper);
			double straight2OfUpper = this.Straight2OfUpper;
			parameter.SetValue<double>(targetName + "Straight2OfUpper", straight2OfUpper);
			DuctPartsCreator.StraightTypeFlag straightTypeOfUpper = this.StraightTypeOfUpper;
			parameter.SetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightTypeOfUpper", straightTypeOfUpper);
			// 分岐管位置情報
			parameter.SetValue<Math.Point>(targetName + "CenterOfBranch", this.CenterOfBranch);
			double widthOfBranch = this.WidthOfBranch;
			parameter.SetValue<double>(targetName + "WidthOfBranch", widthOfBranch);
			double heightOfBranch = this.HeightOfBranch;
			parameter.SetValue<double>(targetName + "HeightOfBranch", heightOfBranch);
			double curvatureOfBranch = this.CurvatureOfBranch;
			parameter.SetValue<double>(targetName + "CurvatureOfBranch", curvatureOfBranch);
			double straight1OfBranch = this.Straight1OfBranch;
			parameter.SetValue<double>(targetName + "Straight1OfBranch", straight1OfBranch);
			double straight2OfBranch = this.Straight2OfBranch;
			parameter.SetValue<double>(targetName + "Straight2OfBranch", straight2OfBranch);
			DuctPartsCreator.StraightTypeFlag straightTypeOfBranch = this.StraightTypeOfBranch;
			parameter.SetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightTypeOfBranch", straightTypeOfBranch);
		}
		/// <summary>
		/// Reverse of GetParameter: each field is passed by ref to GetValue under the name
		/// GetParameter used, so renaming a key in one method requires the same change in the
		/// other.
		/// </summary>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// ペン色
			parameter.GetValue(targetName + "PenColor", ref this.PenColor);
			// ペン幅
			parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
			// ペンパターン
			parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
			// ハッチスタイル
			parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
			// ハッチピッチ
			parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
			// ハッチ幅
			parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
			// CGの色
			parameter.GetValue(targetName + "CGColor", ref this.CGColor);
			// 単線位置情報
			parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref this.ShapeOfLower.Vector);
			parameter.GetValue(targetName + "CenterOfLower", ref this.ShapeOfLower.Center);
			parameter.GetValue(targetName + "WidthOfLower", ref this.ShapeOfLower.Width);
			parameter.GetValue(targetName + "HeightOfLower", ref this.ShapeOfLower.Height);
			// 右側に分岐させる
			parameter.GetValue(targetName + "RightBranch", ref this.RightBranch);
			// 単線から倍線に接続した幅
			parameter.GetValue(targetName + "WidthOfLowerBranch", ref this.WidthOfLowerBranch);
			// 分岐部場回情報
			parameter.GetValue(targetName + "CenterOfUpper", ref this.CenterOfUpper);
			parameter.GetValue(targetName + "WidthOfUpper", ref this.WidthOfUpper);
			parameter.GetValue(targetName + "HeightOfUpper", ref this.HeightOfUpper);
			parameter.GetValue(targetName + "CurvatureOfUpper", ref this.CurvatureOfUpper);
			parameter.GetValue(targetName + "Straight1OfUpper", ref this.Straight1OfUpper);
			parameter.GetValue(targetName + "Straight2OfUpper", ref this.Straight2OfUpper);
			parameter.GetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightTypeOfUpper", ref this.StraightTypeOfUpper);
			// 分岐管位置情報
			parameter.GetValue(targetName + "CenterOfBranch", ref this.CenterOfBranch);
			parameter.GetValue(targetName + "WidthOfBranch", ref this.WidthOfBranch);
			parameter.GetValue(targetName + "HeightOfBranch", ref this.HeightOfBranch);
			parameter.GetValue(targetName + "CurvatureOfBranch", ref this.CurvatureOfBranch);
			parameter.GetValue(targetName + "Straight1OfBranch", ref this.Straight1OfBranch);
			parameter.GetValue(targetName + "Straight2OfBranch", ref this.Straight2OfBranch);
			parameter.GetValue<DuctPartsCreator.StraightTypeFlag>(targetName + "StraightTypeOfBranch", ref this.StraightTypeOfBranch);
		}
		#endregion


		#region DrawItem

		/// <summary>
		/// 描画要素を描画エンティティに追加する
		/// </summary>
		/// <param name="drawEntity">対象となる描画エンティティ</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// A zero scale would collapse all geometry, so nothing is drawn. A null surface skips
			// both this check and the transform, and the duct is then drawn in model coordinates.
			if(drawingSurface != null && drawingSurface.TransformScale == 0)
				return;

			// The transform is applied to a clone, rotated then scaled, and every mesh input below
			// is read from that clone.
			DuctBranchHorizon tempDuct = this.Clone() as DuctBranchHorizon;

			if(drawingSurface != null)
			{
				Matrix mat = drawingSurface.TransformMatrix;
				tempDuct.Rotate(mat);
				tempDuct.Scale(drawingSurface.TransformScale);
			}

			Math.Rectangle tempShapeOfLower = tempDuct.ShapeOfLower;
			bool tempRightBranch = tempDuct.RightBranch;
			double tempWidthOfLower = tempDuct.WidthOfLowerBranch;
			Math.Point tempCenterOfUpper = tempDuct.CenterOfUpper;
			double tempWidthOfUpper = tempDuct.WidthOfUpper;
			double tempHeightOfUpper = tempDuct.HeightOfUpper;
			double tempCurvatureOfUpper = tempDuct.CurvatureOfUpper;
			double tempStraight1OfUpper = tempDuct.Straight1OfUpper;
			double tempStraight2OfUpper = tempDuct.Straight2OfUpper;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfUpper = tempDuct.StraightTypeOfUpper;
			Math.Point tempCenterOfBranch = tempDuct.CenterOfBranch;
			double tempWidthOfBranch = tempDuct.WidthOfBranch;
			double tempHeightOfBranch = tempDuct.HeightOfBranch;
			double tempCurvatureOfBranch = tempDuct.CurvatureOfBranch;
			double tempStraight1OfBranch = tempDuct.Straight1OfBranch;
			double tempStraight2OfBranch = tempDuct.Straight2OfBranch;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfBranch = tempDuct.StraightTypeOfBranch;

			// The side mesh is built at most once in this method and shared by the line, hatch and
			// paint steps; each step builds it only if it is still null.
			Math.Mesh sideFaceMesh = null;
			GdiItem showItem = null;
			GdiItem hideItem = null;
			// A show item is made unless the show part is suppressed. It also needs one of three
			// things: hidden-line removal has not yet finished for the entity, the primitive opts
			// out of it, or the show part is drawn as hidden. For example, FinishedHiddenLine true
			// with HL_NoneHiddenLine and HideShowPart both false makes no show item.
			if(!NoneShowPart && (drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart))
			{
				showItem = new GdiItem();
				showItem.Hide = HideShowPart;
				showItem.PenColor = PenColor;
				showItem.PenWidth = PenWidth;
				showItem.PenPattern = PenPattern;
			}
			// The hide item depends only on NoneHidePart, not on FinishedHiddenLine or the show
			// conditions.
			if(!NoneHidePart)
			{
				hideItem = new GdiItem();
				// Hide is set true on the hide item regardless of HideShowPart, whereas the show
				// item takes Hide from HideShowPart.
				hideItem.Hide = true;// ※ 隠線と違うので高さに影響しないようにtrueにして・・・
				hideItem.PenColor = PenColor;
				hideItem.PenWidth = PenWidth;
				hideItem.PenPattern = PenPattern;
			}

			// With neither item requested, no lines are extracted and the mesh stays null until
			// hatching or paint needs it.
			if((showItem != null) || (hideItem != null))
			{
				sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
					tempShapeOfLower,
					tempRightBranch,
					tempWidthOfLower,
					tempCenterOfUpper,
					tempWidthOfUpper,
					tempHeightOfUpper,
					tempCurvatureOfUpper,
					tempStraight1OfUpper,
					tempStraight2OfUpper,
					tempStraightTypeOfUpper,
					tempCenterOfBranch,
					tempWidthOfBranch,
					tempHeightOfBranch,
					tempCurvatureOfBranch,
					tempStraight1OfBranch,
					tempStraight2OfBranch,
					tempStraightTypeOfBranch);

				List<PointFArray> showLst = null;
				List<PointFArray> hideLst = null;
				if(showItem != null)
					showLst = new List<PointFArray>();
				if(hideItem != null)
					hideLst = new List<PointFArray>();
				// Both lists are filled from the same mesh, and each item then receives only its
				// own list.
				sideFaceMesh.GetDrawLine(showLst, hideLst);
				// 表示
				if(showItem != null)
				{
					showItem.AddPolyline(showLst);
					drawEntity.AddGdiItem(showItem);
				}
				// 隠す
				if(hideItem != null)
				{
					hideItem.AddPolyline(hideLst);
					drawEntity.AddGdiItem(hideItem);
				}
			}

			//---------------------------------------------------
			// ハッチング
			//---------------------------------------------------
			if((!NoneShowPart) && (HatchStyle != 0))
			{
				// Hatching uses the same visibility rule as the show item, and also needs a
				// non-zero HatchStyle and a style the hatch table resolves.
				if(drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine || HideShowPart)
				{
					float pitch = HatchPitch;
					short style = HatchStyle;
					HatchStyle h = Application.HatchStyles.GetHatchStyle(style, pitch);
					if(h != null)
					{
						GdiItem hatchItem = new GdiItem();
						hatchItem.Hide = HideShowPart;
						hatchItem.PenColor = PenColor;
						// Hatch line width comes from the hatch style and HatchWidth through
						// GetDrawingHatchPenWidth and is narrowed to short; hatch lines use pen
						// pattern 1 in every path of this class.
						hatchItem.PenWidth = (short)GetDrawingHatchPenWidth(h, HatchWidth);
						hatchItem.PenPattern = 1;
						if(sideFaceMesh == null)
						{
							sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
								tempShapeOfLower,
								tempRightBranch,
								tempWidthOfLower,
								tempCenterOfUpper,
								tempWidthOfUpper,
								tempHeightOfUpper,
								tempCurvatureOfUpper,
								tempStraight1OfUpper,
								tempStraight2OfUpper,
								tempStraightTypeOfUpper,
								tempCenterOfBranch,
								tempWidthOfBranch,
								tempHeightOfBranch,
								tempCurvatureOfBranch,
								tempStraight1OfBranch,
								tempStraight2OfBranch,
								tempStraightTypeOfBranch);
						}
						// The hatch is laid over the same transformed side mesh as the outline, so
						// it matches the drawn lines.
						hatchItem.AddHatch(sideFaceMesh, h);
						drawEntity.AddGdiItem(hatchItem);
					}
				}
			}
			//---------------------------------------------------
			// ペイント
			//---------------------------------------------------
			if(ShowPaint == true && drawEntity.NonePaint == false)
			{
				// Paint needs ShowPaint and an entity that does not disable painting; its alpha
				// and always-paint flags come from AlphaPaint and AlwaysPaint.
				FillItem item = new FillItem();
				item.PenColor = PenColor;
				item.Alpha = AlphaPaint;
				item.Always = AlwaysPaint;
				if(sideFaceMesh == null)
				{
					sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
						tempShapeOfLower,
						tempRightBranch,
						tempWidthOfLower,
						tempCenterOfUpper,
						tempWidthOfUpper,
						tempHeightOfUpper,
						tempCurvatureOfUpper,
						tempStraight1OfUpper,
						tempStraight2OfUpper,
						tempStraightTypeOfUpper,
						tempCenterOfBranch,
						tempWidthOfBranch,
						tempHeightOfBranch,
						tempCurvatureOfBranch,
						tempStraight1OfBranch,
						tempStraight2OfBranch,
						tempStraightTypeOfBranch);
				}
				// The fill region is the whole side mesh, branch and upper parts together.
				item.AddMesh(sideFaceMesh);
				drawEntity.AddFillItem(item);
			}
		}

		/// <summary>
		/// 隠れ線描画要素を隠れ線エンティティに追加する
		/// </summary>
		/// <param name="hiddenEntity">対象となる隠れ線エンティティ</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// Uses the same clone, rotate and scale order as the draw path, so hidden-line
			// geometry lines up with drawn geometry.
			DuctBranchHorizon tempDuct = this.Clone() as DuctBranchHorizon;

			if(drawingSurface != null)
			{
				Matrix mat = drawingSurface.TransformMatrix;
				tempDuct.Rotate(mat);
				tempDuct.Scale(drawingSurface.TransformScale);
			}

			Math.Rectangle tempShapeOfLower = tempDuct.ShapeOfLower;
			bool tempRightBranch = tempDuct.RightBranch;
			double tempWidthOfLower = tempDuct.WidthOfLowerBranch;
			Math.Point tempCenterOfUpper = tempDuct.CenterOfUpper;
			double tempWidthOfUpper = tempDuct.WidthOfUpper;
			double tempHeightOfUpper = tempDuct.HeightOfUpper;
			double tempCurvatureOfUpper = tempDuct.CurvatureOfUpper;
			double tempStraight1OfUpper = tempDuct.Straight1OfUpper;
			double tempStraight2OfUpper = tempDuct.Straight2OfUpper;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfUpper = tempDuct.StraightTypeOfUpper;
			Math.Point tempCenterOfBranch = tempDuct.CenterOfBranch;
			double tempWidthOfBranch = tempDuct.WidthOfBranch;
			double tempHeightOfBranch = tempDuct.HeightOfBranch;
			double tempCurvatureOfBranch = tempDuct.CurvatureOfBranch;
			double tempStraight1OfBranch = tempDuct.Straight1OfBranch;
			double tempStraight2OfBranch = tempDuct.Straight2OfBranch;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfBranch = tempDuct.StraightTypeOfBranch;

			// One HiddenEntityItem collects this duct's visible lines, hatching and occluding
			// meshes, and is added to the entity at the end.
			HiddenEntityItem hiddenItem = new HiddenEntityItem();
			hiddenItem.HiddenLineInEntity = (HL_NotHiddenInEntity) ? false : true;
			hiddenItem.HiddenLineInItem = true;
			// Crossing-line pen settings copy the outline pen, and the insulation mesh comes from
			// InsulationMesh.
			hiddenItem.Insulation = InsulationMesh;
			hiddenItem.CrossLinePenColor = PenColor;
			hiddenItem.CrossLinePenWidth = PenWidth;
			hiddenItem.CrossLinePenPattern = PenPattern;

			Math.Mesh basicMesh = null;
			// Outline and hatch lines are added only when the show part is shown and not drawn as
			// hidden, the primitive takes part in hidden-line removal, and the entity has not
			// finished it. Otherwise the item carries only meshes.
			if(!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				HiddenLine hiddenLine = new HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;

				basicMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
					tempShapeOfLower,
					tempRightBranch,
					tempWidthOfLower,
					tempCenterOfUpper,
					tempWidthOfUpper,
					tempHeightOfUpper,
					tempCurvatureOfUpper,
					tempStraight1OfUpper,
					tempStraight2OfUpper,
					tempStraightTypeOfUpper,
					tempCenterOfBranch,
					tempWidthOfBranch,
					tempHeightOfBranch,
					tempCurvatureOfBranch,
					tempStraight1OfBranch,
					tempStraight2OfBranch,
					tempStraightTypeOfBranch);

				List<PointFArray> showLst = null;
				List<PointFArray> hideLst = null;
				if(hiddenLine != null)
					showLst = new List<PointFArray>();
				// Only visible edges are extracted; hideLst stays null, so hidden edges are not
				// collected for this item.
				basicMesh.GetDrawLine(showLst, hideLst);
				// 表示
				if(hiddenLine != null)
					hiddenLine.AddPolyline(showLst);
				hiddenItem.HiddenLines.Add(hiddenLine);

				//---------------------------------------------------
				// ハッチング
				//---------------------------------------------------
				short style = HatchStyle;
				// Hatching follows the draw path's rule: style 0 or an unresolved style adds
				// nothing. Otherwise a second hidden line holds the hatch over the same mesh.
				if(style != 0)
				{
					float pitch = HatchPitch;
					HatchStyle h = Application.HatchStyles.GetHatchStyle(style, pitch);
					if(h != null)
					{
						HiddenLine hatchLine = new HiddenLine();
						hatchLine.PenColor = PenColor;
						hatchLine.PenWidth = (short)GetDrawingHatchPenWidth(h, HatchWidth);
						hatchLine.PenPattern = 1;
						hatchLine.AddHatch(basicMesh, h);
						hiddenItem.HiddenLines.Add(hatchLine);
					}
				}
			}

			// クロス線
			Math.Mesh hideMesh = CreateHideMesh(drawingSurface, 0.0);
			// The occluding mesh is built with gap 0 from its own transformed clone, then passed
			// through DeleteBackFace and PurgeVertex before it is shared.
			hideMesh.DeleteBackFace();
			hideMesh.PurgeVertex();
			// The same hideMesh instance can go into up to four lists (HideMeshes,
			// CrossLineMeshes, HideMeshesInEntity and CrossLineMeshesInEntity), each gated by its
			// own HL_ flag, so any later change to it shows in all of them.
			if(!HL_NoneHideMesh)
			{
				hiddenItem.HideMeshes.Add(hideMesh);
				if(!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					// The enlarged gap mesh is built only for a positive entity gap, and only when
					// both HL_NoneHideMesh and HL_NoneGapHideMesh are false.
					if(gap > 0f)
					{
						Math.Mesh gapHideMesh = CreateHideMesh(drawingSurface, gap);
						gapHideMesh.DeleteBackFace();
						gapHideMesh.PurgeVertex();
						hiddenItem.GapHideMeshes.Add(gapHideMesh);
					}
				}
			}
			if(!HL_NoneCrossLineMesh)
				hiddenItem.CrossLineMeshes.Add(hideMesh);
			if(!HL_NoneHideMeshInEntity)
				hiddenItem.HideMeshesInEntity.Add(hideMesh);
			if(!HL_NoneCrossLineMeshInEntity)
				hiddenItem.CrossLineMeshesInEntity.Add(hideMesh);

			// The item is added even when it carries no lines, so its meshes still take part in
			// occlusion.
			hiddenEntity.Add(hiddenItem);
		}

		/// <summary>
		/// シェーディング描画要素をシェーディングエンティティに追加
		/// </summary>
		/// <param name="shadingEntity">対象となるシェーディングエンティティ</param>
		/// <param name="createSettings">シェーディング生成設定</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Shading is skipped when the show part is off or drawn as hidden. No surface
			// transform is applied; the meshes use the model-space fields directly with the
			// shading settings' divide setting.
			if(NoneShowPart || HideShowPart)
				return;
			DivideSetting divideSetting = Application.ShadingSettings.DivideSetting;

			// One ShadingItem is shared by both parts, coloured with CGColor rather than the pen
			// colour.
			ShadingItem item = new ShadingItem();
			item.Color = CGColor;
			item.AlphaType = ShadingAlphaType;
			//--------------------------------
			// 枝管のメッシュ
			//--------------------------------
			Math.Mesh branchMesh = new Math.Mesh();

			// Same side selection as CreateMeshSideFace, but the branch and upper parts are built
			// into separate meshes, each passed to its own AddShadingItems call.
			Math.Rectangle shapeOfLowerLeftR = new Math.Rectangle();
			if(RightBranch)
				shapeOfLowerLeftR = DuctPartsCreator.GetShapeOfLowerRight(ShapeOfLower, WidthOfLowerBranch, false, 0.0, WidthOfUpper, WidthOfBranch, 0.0);
			else
				shapeOfLowerLeftR = DuctPartsCreator.GetShapeOfLowerLeft(ShapeOfLower, false, 0.0, WidthOfLowerBranch, WidthOfUpper, 0.0, WidthOfBranch);
			// Unlike CreateMeshSideFace, AddMeshScurve gets false for its boolean here, and the
			// sizes it writes back are passed to AddShadingItemsScurve.
			if(StraightTypeOfBranch == DuctPartsCreator.StraightTypeFlag.Scurve)
			{
				int tmpWidth = 0;
				int tmpHeight = 0;
				int tmpCurvature = 0;
				int tmpStraight1 = 0;
				// 分岐部の直線部が下になるS字管
				DuctPartsCreator.AddMeshScurve(branchMesh,
					divideSetting,
					shapeOfLowerLeftR,
					CenterOfBranch,
					WidthOfBranch,
					HeightOfBranch,
					CurvatureOfBranch,
					Straight1OfBranch,
					Straight2OfBranch,
					false,
					ref tmpWidth,
					ref tmpHeight,
					ref tmpCurvature,
					ref tmpStraight1);

				// シェーディングアイテム
				DuctPartsCreator.AddShadingItemsScurve(shadingEntity,
					createSettings,
					branchMesh,
					tmpWidth,
					tmpHeight,
					tmpCurvature,
					tmpStraight1,
					item);
			}
			else if(StraightTypeOfBranch == DuctPartsCreator.StraightTypeFlag.Hopper)
			{
				// A hopper's shading call gets just its mesh and the shared item, since no S-curve
				// sizes exist for it.
				DuctPartsCreator.AddMeshHopper(branchMesh,
					divideSetting,
					shapeOfLowerLeftR,
					CenterOfBranch,
					WidthOfBranch,
					HeightOfBranch,
					Straight1OfBranch,
					Straight2OfBranch);

				// シェーディングアイテム
				DuctPartsCreator.AddShadingItemsHopper(shadingEntity,
					createSettings,
					branchMesh,
					item);
			}
			//--------------------------------
			// 倍線管のメッシュ
			//--------------------------------
			Math.Mesh upperMesh = new Math.Mesh();
			// Same centre-piece split as CreateMeshSideFace: u2 is 1 for a left branch and 0 for a
			// right one, and w1 and w2 fill both side slots.
			bool tmpRight = RightBranch;
			var u2 = (byte)(tmpRight == true ? 0 : 1);
			double w1 = WidthOfBranch;
			double w2 = WidthOfLowerBranch;
			Math.Rectangle re = DuctPartsCreator.GetShapeOfLowerCenter(ShapeOfLower,
				tmpRight,
				w2,
				u2 != 0 ? true : false,
				w2,
				WidthOfUpper,
				w1,
				w1);
			// The upper part's S-curve sizes are fresh locals, so values from the branch part
			// never reach its shading call.
			if(StraightTypeOfUpper == DuctPartsCreator.StraightTypeFlag.Scurve)
			{
				int tmpWidth = 0;
				int tmpHeight = 0;
				int tmpCurvature = 0;
				int tmpStraight1 = 0;

				DuctPartsCreator.AddMeshScurve(upperMesh,
					divideSetting,
					re,
					CenterOfUpper,
					WidthOfUpper,
					HeightOfUpper,
					CurvatureOfUpper,
					Straight1OfUpper,
					Straight2OfUpper,
					false,
					ref tmpWidth,
					ref tmpHeight,
					ref tmpCurvature,
					ref tmpStraight1);

				// シェーディングアイテム
				DuctPartsCreator.AddShadingItemsScurve(shadingEntity,
					createSettings,
					upperMesh,
					tmpWidth,
					tmpHeight,
					tmpCurvature,
					tmpStraight1,
					item);
			}
			else if(StraightTypeOfUpper == DuctPartsCreator.StraightTypeFlag.Hopper)
			{
				// The hopper case for the upper run adds its mesh and shading items to the same
				// shared item as the branch.
				DuctPartsCreator.AddMeshHopper(upperMesh,
					divideSetting,
					re,
					CenterOfUpper,
					WidthOfUpper,
					HeightOfUpper,
					Straight1OfUpper,
					Straight2OfUpper);

				// シェーディングアイテム
				DuctPartsCreator.AddShadingItemsHopper(shadingEntity,
					createSettings,
					upperMesh,
					item);
			}

			// 法線の計算を行わないと見た目以上に暗くなってしまうことに注意
			item.ReCalcNormal(true);
			// The item is added only after both parts have contributed to it and its normals have
			// been recomputed.
			shadingEntity.Add(item);
		}

		/// <summary>
		/// XY平面に展開した描画アイテムを作成し返す
		/// </summary>
		/// <param name="explode2DSettings">展開の設定</param>
		/// <param name="envelopeData">エンベロープデータ</param>
		/// <returns>XY平面に展開した描画アイテム</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			// Culls early: a bounding box wholly outside the explode range gives an empty list
			// without building any mesh.
			Box bbox = this.GetBoundingBox();
			if(explode2DSettings.Range.Contains3D(bbox) == Math.Rectangle.ContainsRes.Out)
				return new PrimitiveList();
			// lst collects the results of each child's Explode2D in the order outline, hatch,
			// paint.
			PrimitiveList lst = new PrimitiveList();

			// Works on the untransformed fields; the explode settings are applied by each
			// generated child's own Explode2D.
			Math.Rectangle tempShapeOfLower = ShapeOfLower;
			bool tempRightBranch = RightBranch;
			double tempWidthOfLower = WidthOfLowerBranch;
			Math.Point tempCenterOfUpper = CenterOfUpper;
			double tempWidthOfUpper = WidthOfUpper;
			double tempHeightOfUpper = HeightOfUpper;
			double tempCurvatureOfUpper = CurvatureOfUpper;
			double tempStraight1OfUpper = Straight1OfUpper;
			double tempStraight2OfUpper = Straight2OfUpper;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfUpper = StraightTypeOfUpper;
			Math.Point tempCenterOfBranch = CenterOfBranch;
			double tempWidthOfBranch = WidthOfBranch;
			double tempHeightOfBranch = HeightOfBranch;
			double tempCurvatureOfBranch = CurvatureOfBranch;
			double tempStraight1OfBranch = Straight1OfBranch;
			double tempStraight2OfBranch = Straight2OfBranch;
			DuctPartsCreator.StraightTypeFlag tempStraightTypeOfBranch = StraightTypeOfBranch;
			Math.Mesh basicMesh = null;
			// Outline and hatch are made unless the show part is off or hidden, the request is
			// paint-only, or hidden-line removal has finished for a primitive that takes part in
			// it.
			if(!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine))
			{
				// PrimitiveCreator turns polylines into ordinary primitives in its List, and each
				// is then exploded on its own.
				PrimitiveCreator pt = new PrimitiveCreator();
				pt.PenColor = PenColor;
				pt.PenWidth = PenWidth;
				pt.PenPattern = PenPattern;
				//--------------------------------------------
				// 基本ライン
				//--------------------------------------------
				basicMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
					tempShapeOfLower,
					tempRightBranch,
					tempWidthOfLower,
					tempCenterOfUpper,
					tempWidthOfUpper,
					tempHeightOfUpper,
					tempCurvatureOfUpper,
					tempStraight1OfUpper,
					tempStraight2OfUpper,
					tempStraightTypeOfUpper,
					tempCenterOfBranch,
					tempWidthOfBranch,
					tempHeightOfBranch,
					tempCurvatureOfBranch,
					tempStraight1OfBranch,
					tempStraight2OfBranch,
					tempStraightTypeOfBranch);
				List<PointFArray> showLst = null;
				List<PointFArray> hideLst = null;
				if(pt != null)
					showLst = new List<PointFArray>();
				basicMesh.GetDrawLine(showLst, hideLst);
				// 表示
				if(pt != null)
					pt.AddPolyline(showLst);
				// Each generated primitive inherits this duct's HL_NoneHiddenLine before it is
				// exploded, so the opt-out carries into the 2D result; null is passed as its
				// envelope data.
				foreach(Primitive p in pt.List)
				{
					p.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
					lst.AddRange(p.Explode2D(explode2DSettings, null));
				}

				//--------------------------------------------
				// ハッチング
				//--------------------------------------------
				short style = HatchStyle;
				if(style != 0)
				{
					float pitch = HatchPitch;
					HatchStyle hsty = Application.HatchStyles.GetHatchStyle(style, pitch);
					if(hsty != null)
					{
						PrimitiveCreator pc = new PrimitiveCreator();
						pc.PenColor = PenColor;
						pc.PenWidth = (short)GetDrawingHatchPenWidth(hsty, HatchWidth);
						pc.PenPattern = 1;
						pc.AddHatch(basicMesh, hsty);
						// Hatch primitives go through the same HL_NoneHiddenLine copy and
						// Explode2D step as the outline primitives.
						foreach(Primitive p in pc.List)
						{
							p.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
							lst.AddRange(p.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			//--------------------------------------------
			// ペイント
			//--------------------------------------------
			if(ShowPaint == true)
			{
				// Paint needs ShowPaint plus two gates. Painting must not be disabled unless
				// AlwaysPaint overrides that, and the request must not be paint-only for an
				// always-paint primitive. NonePaint false with PaintOnly false paints. PaintOnly
				// true with AlwaysPaint true does not, and NonePaint true with AlwaysPaint false
				// does not.
				if(!explode2DSettings.NonePaint || AlwaysPaint)
				{
					if(!explode2DSettings.PaintOnly || !AlwaysPaint)
					{
						PrimitiveCreator p = new PrimitiveCreator();
						p.PenColor = PenColor;
						p.AlphaPaint = AlphaPaint;
						p.AlwaysPaint = AlwaysPaint;
						// The mesh from the outline step is reused when it was built; otherwise it
						// is built here in model coordinates.
						if(basicMesh == null)
						{
							basicMesh = CreateMeshSideFace(Calc.DefaultDivideSetting,
								tempShapeOfLower,
								tempRightBranch,
								tempWidthOfLower,
								tempCenterOfUpper,
								tempWidthOfUpper,
								tempHeightOfUpper,
								tempCurvatureOfUpper,
								tempStraight1OfUpper,
								tempStraight2OfUpper,
								tempStraightTypeOfUpper,
								tempCenterOfBranch,
								tempWidthOfBranch,
								tempHeightOfBranch,
								tempCurvatureOfBranch,
								tempStraight1OfBranch,
								tempStraight2OfBranch,
								tempStraightTypeOfBranch);
						}
						if(basicMesh != null)
							p.AddPaint(basicMesh);
						foreach(Primitive q in p.List)
							lst.AddRange(q.Explode2D(explode2DSettings, null));
					}
				}
			}
			return lst;
		}
		/// <summary>
		/// 可視面に探索点を優先度に従い追加する
		/// </summary>
		/// <param name="searchPoints">探索点</param>
		/// <param name="drawingSurface">描画面</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Adds fourteen snap points: four corners around the centre piece of the lower
			// rectangle, two corners of its branch piece, and four corners each of the upper and
			// branch end faces. Each corner is a centre plus or minus half a width along one axis
			// and half a height along the other. With dw 200 and a lower height of 100, the first
			// four are ptTemp offset by ±100 along Vector and ±50 along YVector.
			Math.Point downLeftVec, upLeftVec;
			Math.Point tmpDVector;
			// dw receives the piece width from GetPointOfLowerCenter and is then overwritten by
			// GetPointOfLowerRight or GetPointOfLowerLeft before the branch-piece corners are
			// placed.
			double dw = 0.0;
			Math.Point ptTemp;
			// The argument layout matches the split in CreateMeshSideFace: the side flag and
			// widths fill the right-hand or left-hand slots depending on RightBranch.
			if(RightBranch)
				ptTemp = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower,
					true,
					WidthOfLowerBranch,
					false,
					0.0,
					WidthOfUpper,
					WidthOfBranch,
					0.0,
					ref dw);
			else
				ptTemp = DuctPartsCreator.GetPointOfLowerCenter(ShapeOfLower,
					false,
					0.0,
					true,
					WidthOfLowerBranch,
					WidthOfUpper,
					0.0,
					WidthOfBranch,
					ref dw);

			// Both pieces of the lower face take their corner axes from the lower rectangle's
			// Vector and YVector.
			downLeftVec = ShapeOfLower.Vector;
			tmpDVector = ShapeOfLower.YVector;

			searchPoints.AddPrimitivePoint(ptTemp -
				downLeftVec * dw * 0.5 +
				tmpDVector * ShapeOfLower.Height * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(ptTemp -
				downLeftVec * dw * 0.5 -
				tmpDVector * ShapeOfLower.Height * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(ptTemp +
				downLeftVec * dw * 0.5 +
				tmpDVector * ShapeOfLower.Height * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(ptTemp +
				downLeftVec * dw * 0.5 -
				tmpDVector * ShapeOfLower.Height * 0.5,
				drawingSurface);

			// Only two corners of the branch piece are added: on its +Vector side for a right
			// branch and on its −Vector side for a left one.
			Math.Point ptTempLeft;
			if(RightBranch)
			{
				ptTempLeft = DuctPartsCreator.GetPointOfLowerRight(ShapeOfLower,
					WidthOfLowerBranch,
					false,
					0.0,
					WidthOfUpper,
					WidthOfBranch,
					0.0,
					ref dw);

				searchPoints.AddPrimitivePoint(ptTempLeft +
					downLeftVec * dw * 0.5 +
					tmpDVector * ShapeOfLower.Height * 0.5,
					drawingSurface);

				searchPoints.AddPrimitivePoint(ptTempLeft +
					downLeftVec * dw * 0.5 -
					tmpDVector * ShapeOfLower.Height * 0.5,
					drawingSurface);

			}
			else
			{
				ptTempLeft = DuctPartsCreator.GetPointOfLowerLeft(ShapeOfLower,
					false,
					0.0,
					WidthOfLowerBranch,
					WidthOfUpper,
					0.0,
					WidthOfBranch,
					ref dw);

				searchPoints.AddPrimitivePoint(ptTempLeft -
					downLeftVec * dw * 0.5 +
					tmpDVector * ShapeOfLower.Height * 0.5,
					drawingSurface);

				searchPoints.AddPrimitivePoint(ptTempLeft -
					downLeftVec * dw * 0.5 -
					tmpDVector * ShapeOfLower.Height * 0.5,
					drawingSurface);
			}

			// The upper end face's axes and size come from GetShapeOfUpper, and the corners are
			// placed around CenterOfUpper.
			Math.Rectangle tmpUpperRight = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower,
				CenterOfUpper,
				WidthOfUpper,
				HeightOfUpper);
			downLeftVec = tmpUpperRight.Vector;
			double tmpDw = tmpUpperRight.Width;
			tmpDVector = tmpUpperRight.YVector;
			double tmpDh = tmpUpperRight.Height;

			searchPoints.AddPrimitivePoint(CenterOfUpper -
				downLeftVec * tmpDw * 0.5 +
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfUpper -
				downLeftVec * tmpDw * 0.5 -
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfUpper +
				downLeftVec * tmpDw * 0.5 +
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfUpper +
				downLeftVec * tmpDw * 0.5 -
				tmpDVector * tmpDh * 0.5,
				drawingSurface);


			// The end-face axes used here come from the upper run, the size is the branch's, and
			// the corners are placed around CenterOfBranch.
			Math.Rectangle tmpUpperLeft = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower,
				CenterOfUpper,
				WidthOfUpper,
				HeightOfUpper);
			downLeftVec = tmpUpperLeft.Vector;
			tmpDw = this.WidthOfBranch;
			tmpDVector = tmpUpperLeft.YVector;
			tmpDh = this.HeightOfBranch;

			// Example: WidthOfBranch 80 and HeightOfBranch 40 put the corners at CenterOfBranch
			// ±40 along the upper Vector and ±20 along its YVector.
			searchPoints.AddPrimitivePoint(CenterOfBranch -
				downLeftVec * tmpDw * 0.5 +
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfBranch -
				downLeftVec * tmpDw * 0.5 -
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfBranch +
				downLeftVec * tmpDw * 0.5 +
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

			searchPoints.AddPrimitivePoint(CenterOfBranch +
				downLeftVec * tmpDw * 0.5 -
				tmpDVector * tmpDh * 0.5,
				drawingSurface);

		}

		#endregion


		/// <summary>
		/// プリミティブの持つ座標から軸並行境界ボックスを作成して返す
		/// </summary>
		/// <returns>座標から軸並行境界ボックスを返す</returns>
		public override Box GetBoundingBox()
		{
			// Builds a box aligned to the lower rectangle's own axes rather than the world axes.
			// It gathers Edge(0) to Edge(3) of the lower rectangle, the upper end face and the
			// branch end face, twelve points in all. It then finds the extreme point along each of
			// ±Vector, ±YVector and ±Normal, and takes the spans between opposite extremes as
			// width, height and depth.
			Math.Rectangle tmpRecUpperLeft = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower,
				CenterOfUpper,
				WidthOfUpper,
				HeightOfUpper);
			// The branch face borrows the upper face's orientation but uses its own centre and
			// size, as in AddSearchPoints.
			Math.Rectangle tempShapeOfUpperR = tmpRecUpperLeft;
			tempShapeOfUpperR.Center = this.CenterOfBranch;
			tempShapeOfUpperR.Width = this.WidthOfBranch;
			tempShapeOfUpperR.Height = this.HeightOfBranch;

			PointArray pts = new PointArray();
			for(int i = 0; i < 4; i++)
			{
				pts.Add(this.ShapeOfLower.Edge(i));
				pts.Add(tmpRecUpperLeft.Edge(i));
				pts.Add(tempShapeOfUpperR.Edge(i));
			}

			// All six extremes start at the first point, so each later comparison has a reference.
			Math.Point maxX = pts[0],
				minX = pts[0],
				maxY = pts[0],
				minY = pts[0],
				maxZ = pts[0],
				minZ = pts[0];
			// An extreme is replaced whenever the new point lies at or beyond it along that
			// direction, so on ties the later point wins; ties do not change the spans.
			foreach(Math.Point p in pts)
			{
				Math.Point ts = p - maxX;
				if(ts.ComponentsOfVector(this.ShapeOfLower.Vector) >= 0.0)
					maxX = p;
				Math.Point vec1 = -(this.ShapeOfLower.Vector);
				ts = p - minX;
				if(ts.ComponentsOfVector(vec1) >= 0.0)
					minX = p;
				Math.Point vec2 = (this.ShapeOfLower.YVector);
				ts = p - maxY;
				if(ts.ComponentsOfVector(vec2) >= 0.0)
					maxY = p;
				Math.Point vec3 = -(this.ShapeOfLower.YVector);
				ts = p - minY;
				if(ts.ComponentsOfVector(vec3) >= 0.0)
					minY = p;
				ts = p - maxZ;
				if(ts.ComponentsOfVector(this.ShapeOfLower.Normal) >= 0.0)
					maxZ = p;
				Math.Point vec = -(this.ShapeOfLower.Normal);
				ts = p - minZ;
				if(ts.ComponentsOfVector(vec) >= 0.0)
					minZ = p;
			}
			// The box takes Vector and Normal from the lower rectangle, so its axes follow the
			// duct's orientation.
			Box b = new Box();
			b.Vector = this.ShapeOfLower.Vector;
			b.Normal = this.ShapeOfLower.Normal;
			double w, h, d;
			Math.Point ymid, center, zmid;
			// Spans are differences of projections: extremes at 10 and 50 along Vector give a
			// width of 40.
			w = maxX.ComponentsOfVector(this.ShapeOfLower.Vector) -
				minX.ComponentsOfVector(this.ShapeOfLower.Vector);
			h = maxY.ComponentsOfVector(this.ShapeOfLower.YVector) -
				minY.ComponentsOfVector(this.ShapeOfLower.YVector);
			d = maxZ.ComponentsOfVector(this.ShapeOfLower.Normal) -
				minZ.ComponentsOfVector(this.ShapeOfLower.Normal);

			// Along Vector and YVector the box centre is the midpoint of the extremes, but along
			// Normal it takes the lowest projection, minZ. With normal extremes at 0 and 30, the
			// centre sits at 0 along Normal and Depth is 30.
			ymid = this.ShapeOfLower.YVector * ((maxY + minY) * 0.5).ComponentsOfVector(this.ShapeOfLower.YVector);
			zmid = this.ShapeOfLower.Normal * minZ.ComponentsOfVector(this.ShapeOfLower.Normal);
			center = this.ShapeOfLower.Vector * ((maxX + minX) * 0.5).ComponentsOfVector(this.ShapeOfLower.Vector) + ymid + zmid;
			b.Width = w;
			b.Height = h;
			b.Depth = d;
			b.Center = center;

			return b;
		}

		/// <summary>
		/// プリミティブを移動する
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Shifts the rectangle and both end-face centres by the same vector, so the parts stay
			// attached; sizes and lengths are unchanged.
			ShapeOfLower += vector;
			this.CenterOfUpper += vector;
			this.CenterOfBranch += vector;
		}
		/// <summary>
		/// プリミティブを回転する
		/// </summary>
		/// <param name="mat">回転を表現する行列</param>
		public override void Rotate(Matrix mat)
		{
			// Rotates the rectangle and both centres by the same matrix; scalar sizes need no
			// change.
			ShapeOfLower *= mat;
			this.CenterOfUpper *= mat;
			this.CenterOfBranch *= mat;
		}
		/// <summary>
		/// プリミティブの大きさを変更する
		/// </summary>
		/// <param name="scale">倍率</param>
		public override void Scale(double scale)
		{
			// Scales positions and lengths together, including WidthOfLowerBranch and all straight
			// lengths; CurvatureOfUpper and CurvatureOfBranch are left as they are.
			ShapeOfLower *= scale;
			WidthOfLowerBranch *= scale;
			this.CenterOfUpper *= scale;
			this.WidthOfUpper *= scale;
			this.HeightOfUpper *= scale;
			this.Straight1OfUpper *= scale;
			this.Straight2OfUpper *= scale;
			this.CenterOfBranch *= scale;
			this.WidthOfBranch *= scale;
			this.HeightOfBranch *= scale;
			this.Straight1OfBranch *= scale;
			this.Straight2OfBranch *= scale;
		}
		/// <summary>
		/// プリミティブを指定した軸で反転する
		/// </summary>
		/// <param name="x">Ｘ軸で反転</param>
		/// <param name="y">Ｙ軸で反転</param>
		/// <param name="z">Ｚ軸で反転</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			// Mirrors the rectangle and both centres; sizes and the RightBranch flag are not
			// changed.
			ShapeOfLower.Reverse(x, y, z);
			CenterOfUpper.Reverse(x, y, z);
			CenterOfBranch.Reverse(x, y, z);
		}

		#region PProperty

		/// <summary>
		/// 座標に関するパラメトリック情報を渡す
		/// </summary>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">パラメトリック情報取得の引き渡しもと</param>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// 軸要素に関するパラメトリック情報を渡す
		/// </summary>
		/// <param name="vectorBaseAxis">基底となる軸の要素</param>
		/// <param name="axis">軸要素</param>
		/// <param name="targetName">対象名</param>
		/// <param name="parameter">パラメトリック情報取得の引き渡しもと</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// ペンの色を得る
		/// </summary>
		public override short GetPenColor()
		{
			// The pen, hatch and colour getters and setters from here on pass the fields straight
			// through, with no range or palette check.
			return this.PenColor;
		}
		/// <summary>
		/// ペンの幅を得る
		/// </summary>
		public override short GetPenWidth()
		{
			return this.PenWidth;
		}
		/// <summary>
		/// ペンのパターンを得る
		/// </summary>
		public override short GetPenPattern()
		{
			return this.PenPattern;
		}
		/// <summary>
		/// ハッチのスタイルを得る
		/// </summary>
		public override short GetHatchStyle()
		{
			return this.HatchStyle;
		}
		/// <summary>
		/// ハッチのピッチを得る
		/// </summary>
		public override float GetHatchPitch()
		{
			return this.HatchPitch;
		}
		/// <summary>
		/// ハッチの幅を得る
		/// </summary>
		public override short GetHatchWidth()
		{
			return this.HatchWidth;
		}
		/// <summary>
		/// ModelSpace用の色を得る
		/// </summary>
		public override uint GetCGColor()
		{
			return this.CGColor;
		}

		/// <summary>
		/// ペンの色を設定する
		/// </summary>
		/// <param name="penColor">ペンの色</param>
		public override void SetPenColor(short penColor)
		{
			this.PenColor = penColor;
		}
		/// <summary>
		///  ペンの幅を設定する
		/// </summary>
		/// <param name="penWidth">ペンの幅</param>
		public override void SetPenWidth(short penWidth)
		{
			this.PenWidth = penWidth;
		}
		/// <summary>
		/// ペンのパターンを設定する
		/// </summary>
		/// <param name="penPattern">ペンのパターン</param>
		public override void SetPenPattern(short penPattern)
		{
			this.PenPattern = penPattern;
		}
		/// <summary>
		/// ハッチのスタイルを設定する
		/// </summary>
		/// <param name="hatchStyle">ハッチのスタイル</param>
		public override void SetHatchStyle(short hatchStyle)
		{
			this.HatchStyle = hatchStyle;
		}
		/// <summary>
		/// ハッチのピッチを設定する
		/// </summary>
		/// <param name="hatchPitch">ハッチのピッチ</param>
		public override void SetHatchPitch(float hatchPitch)
		{
			this.HatchPitch = hatchPitch;
		}
		/// <summary>
		/// ハッチの幅を設定する
		/// </summary>
		/// <param name="hatchWidth">ハッチの幅</param>
		public override void SetHatchWidth(short hatchWidth)
		{
			this.HatchWidth = hatchWidth;
		}
		/// <summary>
		/// ModelSpace用の色を設定する
		/// </summary>
		/// <param name="cgColor">ModelSpace用の色</param>
		public override void SetCGColor(uint cgColor)
		{
			this.CGColor = cgColor;
		}

		/// <summary>
		/// 基点となるポイントを得る
		/// </summary>
		/// <returns>基点となるポイント</returns>
		public override Math.Point GetBasePoint()
		{
			// The lower rectangle's centre serves as the base point, and Move, Rotate, Scale and
			// Reverse move it together with the end-face centres.
			return ShapeOfLower.Center;
		}

		/// <summary>
		/// プリミティブの各パラメーターが等しいならtrue
		/// </summary>
		/// <param name="primitive">プリミティブ</param>
		/// <param name="epsilon">誤差</param>
		/// <returns>プリミティブの各パラメーターが等しいならtrue</returns>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Returns false for null or another primitive type, then compares the geometry fields
			// and both type flags. Pen, hatch and colour fields are not compared, so two ducts
			// that differ only in colour count as near.
			DuctBranchHorizon temp = primitive as DuctBranchHorizon;
			if(temp == null)
				return false;
			if(ShapeOfLower.IsNear(temp.ShapeOfLower, epsilon) == false)
				return false;
			if(StraightTypeOfUpper != temp.StraightTypeOfUpper)
				return false;
			if(!Calc.IsNearValue(WidthOfLowerBranch, temp.WidthOfLowerBranch, epsilon))
				return false;
			if(RightBranch != temp.RightBranch)
				return false;
			if(CenterOfUpper.IsNear(temp.CenterOfUpper) == false)
				return false;
			if(!Calc.IsNearValue(WidthOfUpper, temp.WidthOfUpper, epsilon))
				return false;
			if(!Calc.IsNearValue(HeightOfUpper, temp.HeightOfUpper, epsilon))
				return false;
			if(!Calc.IsNearValue(Straight1OfUpper, temp.Straight1OfUpper, epsilon))
				return false;
			if(!Calc.IsNearValue(Straight2OfUpper, temp.Straight2OfUpper, epsilon))
				return false;
			if(!Calc.IsNearValue(CurvatureOfUpper, temp.CurvatureOfUpper, epsilon))
				return false;
			if(CenterOfBranch.IsNear(temp.CenterOfBranch) == false)
				return false;
			if(!Calc.IsNearValue(WidthOfBranch, temp.WidthOfBranch, epsilon))
				return false;
			if(!Calc.IsNearValue(HeightOfBranch, temp.HeightOfBranch, epsilon))
				return false;
			if(!Calc.IsNearValue(Straight1OfBranch, temp.Straight1OfBranch, epsilon))
				return false;
			if(!Calc.IsNearValue(Straight2OfBranch, temp.Straight2OfBranch, epsilon))
				return false;
			if(!Calc.IsNearValue(CurvatureOfBranch, temp.CurvatureOfBranch, epsilon))
				return false;
			if(StraightTypeOfBranch != temp.StraightTypeOfBranch)
				return false;
			return true;
		}

		#endregion
	}
}
