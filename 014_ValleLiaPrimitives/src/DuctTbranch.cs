/*
 * Models a rectangular-duct T-branch as a lower rectangle holding the orientation, an upper
 * opening given by center and size, and one side branch with bend type, radius and cut lengths.
 * Drawing, hidden-line, shading and 2D-explode output all build a surface through
 * DuctPartsCreator.AddMeshTjoint, mostly via CreateMeshSideFace. That surface is then turned into
 * polylines, hatches, fills or shading items. Drawing and hidden-line paths first rotate then
 * scale a clone, so stored fields stay in model space. Read, Write, GetParameter and SetParameter
 * share one key scheme.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	/// <summary>
	/// ダクトのT字継手
	/// </summary>
	[Serializable]
	public class DuctTbranch : Primitive
	{
		/// <summary>
		/// Pen settings are shared by every outline, hidden-line and hatch item this primitive
		/// emits, except that hatch items take their pen width from GetDrawingHatchPenWidth and
		/// always use pattern 1.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// A HatchStyle of 0 turns hatching off in the draw, hidden-line and explode paths; any
		/// other value is resolved together with HatchPitch through Application.HatchStyles, and
		/// hatching is also skipped when that lookup returns null.
		/// </summary>
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// 3DCGでの色
		/// </summary>
		public uint CGColor;

		/// <summary>
		/// 下座標系
		/// </summary>
		public Math.Rectangle ShapeOfLower;
			/// <summary>
			/// 上座標系
			/// </summary>
			public Math.Rectangle ShapeOfUpper
			{
				get
				{
					// Starts from ShapeOfLower so the upper opening keeps the lower rectangle's
					// Vector and Normal, then overrides only center, width and height;
					// AddSearchPoints reads its get_Edge points.
					Math.Rectangle shape = ShapeOfLower;
					shape.Center = CenterOfUpper;
					shape.Width = WidthOfUpper;
					shape.Height = HeightOfUpper;
					return shape;
				}
			}
			/// <summary>
			/// 分岐座標系
			/// </summary>
			public Math.Rectangle ShapeOfBranch
			{
				get
				{
					Math.Rectangle shape = ShapeOfLower;
					shape.Center = CenterOfBranch;
					shape.Width = WidthOfBranch;
					shape.Height = HeightOfBranch;
					// Turns the lower orientation a quarter turn so the branch face looks
					// sideways: for a right branch the new Normal is the lower Vector and the new
					// Vector is the reversed lower Normal, for a left branch both signs flip.
					if (RightBranch)
					{
						shape.Vector = -ShapeOfLower.Normal;
						shape.Normal = ShapeOfLower.Vector;
					}
					else
					{
						shape.Vector = ShapeOfLower.Normal;
						shape.Normal = -ShapeOfLower.Vector;
					}
					return shape;
				}
			}
			/// <summary>
			/// Chooses the branch side: it selects which AddMeshTjoint slot is enabled, which
			/// rotation ShapeOfBranch uses, whether GetShapeOfRight or GetShapeOfLeft bounds the
			/// box, and which edge pairs get search lines.
			/// </summary>
			public bool RightBranch;


		/// <summary>
		/// 上座標系の中心点
		/// </summary>
		public Math.Point CenterOfUpper;
			/// <summary>
			/// 上座標系の幅(X方向)
			/// </summary>
			public double WidthOfUpper;
			/// <summary>
			/// 上座標系の高さ(Y方向)
			/// </summary>
			public double HeightOfUpper;


		/// <summary>
		/// 分岐座標系の中心点
		/// </summary>
		public Math.Point CenterOfBranch;
			/// <summary>
			/// 分岐座標系の幅(X方向)
			/// </summary>
			public double WidthOfBranch;
			/// <summary>
			/// 分岐座標系の高さ(Y方向)
			/// </summary>
			public double HeightOfBranch;
		/// <summary>
		/// Bend style of the branch corner; Corner skips the bend search points, ConstR makes
		/// AddSearchPoints use the radius for both cut lengths, and CreateHideMesh falls back to
		/// Corner when a gap consumes the whole radius.
		/// </summary>
		public DuctPartsCreator.ElbowTypeFlag TypeOfBranch;
		public double RadiusOfBranch;
		/// <summary>
		/// Cut lengths of the branch corner; Scale multiplies them with every other length and
		/// IsNear compares them within epsilon.
		/// </summary>
		public double CutXOfBranch;
		public double CutZOfBranch;

		/// <summary>
		/// Builds an enlarged version of the mesh used to hide other geometry: the lower face is
		/// moved back by gap along its Normal, every opening grows by gap on each side and the bend
		/// radius shrinks by gap, so a gap of 0 reproduces the drawn mesh.
		/// </summary>
		private Math.Mesh CreateHideMesh(IDrawingSurface drawingSurface, double gap)
		{
			// Works on a clone so the stored fields of this primitive are never changed.
			DuctTbranch parameter = Clone() as DuctTbranch;

			if (drawingSurface != null)
			{
				Matrix mat = drawingSurface.TransformMatrix;

				// Rotation precedes scaling, the same order as the drawing path, so the hide mesh
				// is in the same surface coordinates as drawn outlines.
				parameter.Rotate(mat);
				parameter.Scale(drawingSurface.TransformScale);
			}

			// Only the lower center is shifted; the upper and branch centers keep their
			// transformed positions.
			parameter.ShapeOfLower.Center -= parameter.ShapeOfLower.Normal * gap;

			// Adding twice the gap widens each side by gap: for gap 2, a 100 by 50 lower face
			// becomes 104 by 54.
			double w = gap * 2;

			parameter.ShapeOfLower.Height += w;
			parameter.ShapeOfLower.Width += w;
			double ho = parameter.HeightOfUpper + w;
			parameter.HeightOfUpper = ho;
			double wo = parameter.WidthOfUpper + w;
			parameter.WidthOfUpper = wo;
			double hb = parameter.HeightOfBranch + w;
			parameter.HeightOfBranch = hb;
			double wb = parameter.WidthOfBranch + w;
			parameter.WidthOfBranch = wb;
			// The radius shrinks while the walls grow: RadiusOfBranch 1.5 with gap 2 gives r =
			// -0.5.
			double r = parameter.RadiusOfBranch - gap;
			parameter.RadiusOfBranch = r;
			// A positive radius that has been used up switches the bend to a sharp Corner; the
			// test reads this primitive's own unscaled radius, which has the same sign as the
			// scaled one for a positive scale.
			if ((RadiusOfBranch > 0) && (r <= 0))
			{
				parameter.TypeOfBranch = DuctPartsCreator.ElbowTypeFlag.Corner;
			}

			// Uses the locally enlarged sizes and shrunk radius together with the default divide
			// setting, not a caller-supplied one.
			return CreateMeshSideFace(Calc.DefaultDivideSetting, parameter.ShapeOfLower, parameter.RightBranch, parameter.CenterOfUpper, wo, ho, parameter.CenterOfBranch, wb, hb, parameter.TypeOfBranch, r, parameter.CutXOfBranch, parameter.CutZOfBranch);
		}

		/// <summary>
		/// Builds the side-face mesh only when the caller passes none, then splits its edges into
		/// visible and hidden polyline lists, allocating each list only when the matching item
		/// exists; showItem receives the visible polylines.
		/// </summary>
		private void AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, Math.Rectangle shapeOfLower, bool rightBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, DuctPartsCreator.ElbowTypeFlag typeOfBranch, double radiusOfBranch, double cutXOfBranch, double cutZOfBranch, ref Math.Mesh sideFaceMesh)
		{
			// sideFaceMesh is passed by ref, so a mesh created here is kept by the caller and
			// reused on the next call with the same variable.
			if (sideFaceMesh == null)
			{
				sideFaceMesh = CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
			}

			List<PointFArray> showLine = null;
			List<PointFArray> hideLine = null;

			if (showItem != null)
			{
				showLine = new List<PointFArray>();
			}

			if (hideItem != null)
			{
				hideLine = new List<PointFArray>();
			}

			sideFaceMesh.GetDrawLine(showLine, hideLine);

			if (showItem != null)
			{
				showItem.AddPolyline(showLine);
			}
		}

		/// <summary>
		/// Public mesh entry point; unlike the drawing paths it honours the caller's divideSetting
		/// and uses the untransformed fields.
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting)
		{
			return CreateMeshSideFace(divideSetting, ShapeOfLower, RightBranch, CenterOfUpper, WidthOfUpper, HeightOfUpper, CenterOfBranch, WidthOfBranch, HeightOfBranch, TypeOfBranch, RadiusOfBranch, CutXOfBranch, CutZOfBranch);
		}

		/// <summary>
		/// Static overload that forwards every argument unchanged to CreateMeshSideFace.
		/// </summary>
		private static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool rightBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, DuctPartsCreator.ElbowTypeFlag typeOfBranch, double radiusOfBranch, double cutXOfBranch, double cutZOfBranch)
		{
			return CreateMeshSideFace(divideSetting, shapeOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
		}

		/// <summary>
		/// Builds the T-joint by handing AddMeshTjoint a left and a right branch slot with
		/// identical size, bend type, radius and cuts; the two booleans after true enable only the
		/// slot that matches rightBranch, yet both slot centers are still computed.
		/// </summary>
		private static Math.Mesh CreateMeshSideFace(DivideSetting divideSetting, Math.Rectangle shapeOfLower, bool rightBranch, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper, Math.Point centerOfBranch, double widthOfBranch, double heightOfBranch, DuctPartsCreator.ElbowTypeFlag typeOfBranch, double radiusOfBranch, double cutXOfBranch, double cutZOfBranch)
		{
			Math.Mesh res = new Math.Mesh();
			// l is twice the absolute Valvavan result for the offset from the lower center to the
			// branch center against the lower Vector; a result of -30 gives l = 60.
			double l = System.Math.Abs(Math.Point.Valvavan((shapeOfLower.Center - centerOfBranch), shapeOfLower.Vector)) * 2.0;
			// For a right branch the left slot sits on the branch center and the right slot is
			// moved by -l along Vector; for a left branch the right slot sits on the branch center
			// and the left slot is moved by +l, so with l = 60 the other slot is 60 units away.
			Math.Point leftCenter = rightBranch ? centerOfBranch : centerOfBranch + shapeOfLower.Vector * l;
			Math.Point rightCenter = rightBranch ? centerOfBranch - shapeOfLower.Vector * l : centerOfBranch;

			// These indices and flags are outputs filled by AddMeshTjoint; this method discards
			// them, whereas AddShadingItemsToShadingEntity passes them on to
			// AddShadingItemsTjoint.
			int orgIdx = 0;
			int idxHigh = 0;
			int idxLow = 0;
			int hideIdx = 0;
			int disIdx = 0;
			int leftArcIdx = 0;
			int rightArcIdx = 0;
			int cornerLeftIdx = 0;
			int cornerRightIdx = 0;
			bool topHide = false;
			bool bottomHide = false;
			bool topDis = false;
			bool bottomDis = false;

			DuctPartsCreator.AddMeshTjoint(res, divideSetting, shapeOfLower, true, rightBranch, !rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, leftCenter, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch, rightCenter, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch,
				ref orgIdx, ref idxHigh, ref idxLow, ref hideIdx, ref disIdx,
				ref leftArcIdx, ref rightArcIdx,
				ref cornerLeftIdx, ref cornerRightIdx,
				ref topHide, ref bottomHide,
				ref topDis, ref bottomDis);

			return res;
		}

		/// <summary>
		/// 2D/3Dフラグ
		/// </summary>
		public override bool Is2D
		{
			get
			{
				// Always reports a 3D primitive.
				return false;
			}
		}

		/// <summary>
		/// クローン
		/// </summary>
		/// <returns>クローン</returns>
		public override Primitive Clone()
		{
			// Fills an empty instance through Copy, so any new field has to be added to Copy to
			// survive cloning, which the draw and hidden-line paths rely on before they transform.
			DuctTbranch primitive = new DuctTbranch();

			primitive.Copy(this);

			return primitive;
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="sourcePrimitive">コピー元のプリミティブ</param>
		public override void Copy(Primitive sourcePrimitive)
		{
			// The base class state is copied first; the field copy below runs only when the source
			// is a DuctTbranch, otherwise only the base state is taken.
			base.Copy(sourcePrimitive);

			DuctTbranch item = sourcePrimitive as DuctTbranch;

			if (item != null)
			{
				PenColor = item.PenColor;
				PenWidth = item.PenWidth;
				PenPattern = item.PenPattern;
				HatchStyle = item.HatchStyle;
				HatchPitch = item.HatchPitch;
				HatchWidth = item.HatchWidth;
				CGColor = item.CGColor;
				ShapeOfLower = item.ShapeOfLower;
				RightBranch = item.RightBranch;
				CenterOfUpper = item.CenterOfUpper;
				WidthOfUpper = item.WidthOfUpper;
				HeightOfUpper = item.HeightOfUpper;
				WidthOfBranch = item.WidthOfBranch;
				HeightOfBranch = item.HeightOfBranch;
				CenterOfBranch = item.CenterOfBranch;
				TypeOfBranch = item.TypeOfBranch;
				RadiusOfBranch = item.RadiusOfBranch;
				CutXOfBranch = item.CutXOfBranch;
				CutZOfBranch = item.CutZOfBranch;
			}
		}
		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="reader">ディクショナリリーダー</param>
		/// <param name="key">キー</param>
		public override void Read(DictionaryReader reader, string key)
		{
			// Every key is the given prefix plus a fixed name and must match Write exactly; each
			// ReadXxx writes through a ref into the field.
			base.Read(reader, key);


			reader.ReadInt16(key + "PenColor", ref PenColor);
			reader.ReadInt16(key + "PenWidth", ref PenWidth);
			reader.ReadInt16(key + "PenPattern", ref PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref HatchWidth);
			// When no CGColor entry exists, the color is derived from the palette entry at
			// PenColor, which is why PenColor must be read first; an index the palette rejects
			// yields 0.
			if (!reader.ReadUInt32(key + "CGColor", ref CGColor))
			{
				if (Application.Colors.IsEnableIndex(PenColor))
				{
					CGColor = (UInt32)Application.Colors[(int)PenColor].Color.ToArgb();
				}
				else
				{
					CGColor = 0;
				}
			}


			// The lower rectangle is stored piecewise under Normal, Vector, CenterOfLower,
			// WidthOfLower and HeightOfLower; these names are shared with Write, GetParameter and
			// SetParameter.
			reader.ReadVector(key + "Normal", ref ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref ShapeOfLower.Vector);
			reader.ReadPoint(key + "CenterOfLower", ref ShapeOfLower.Center);
			reader.ReadDouble(key + "WidthOfLower", ref ShapeOfLower.Width);
			reader.ReadDouble(key + "HeightOfLower", ref ShapeOfLower.Height);
			reader.ReadBoolean(key + "RightBranch", ref RightBranch);


			reader.ReadPoint(key + "CenterOfUpper", ref CenterOfUpper);
			reader.ReadDouble(key + "WidthOfUpper", ref WidthOfUpper);
			reader.ReadDouble(key + "HeightOfUpper", ref HeightOfUpper);


			reader.ReadPoint(key + "CenterOfBranch", ref CenterOfBranch);
			reader.ReadDouble(key + "WidthOfBranch", ref WidthOfBranch);
			reader.ReadDouble(key + "HeightOfBranch", ref HeightOfBranch);
			reader.ReadEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfBranch", ref TypeOfBranch);
			reader.ReadDouble(key + "RadiusOfBranch", ref RadiusOfBranch);
		}

		/// <summary>
		/// 書き込み
		/// </summary>
		/// <param name="writer">ディクショナリライター</param>
		/// <param name="key">キー</param>
		public override void Write(DictionaryWriter writer, string key)
		{
			// Writes the keys Read expects, in the same grouping: pen and hatch settings, CGColor,
			// the lower rectangle, RightBranch, the upper opening, then the branch opening and
			// bend.
			base.Write(writer, key);

			writer.WriteInt16(key + "PenColor", PenColor);
			writer.WriteInt16(key + "PenWidth", PenWidth);
			writer.WriteInt16(key + "PenPattern", PenPattern);
			writer.WriteInt16(key + "HatchStyle", HatchStyle);
			writer.WriteSingle(key + "HatchPitch", HatchPitch);
			writer.WriteInt16(key + "HatchWidth", HatchWidth);
			writer.WriteUInt32(key + "CGColor", CGColor);


			writer.WriteVector(key + "Normal", ShapeOfLower.Normal);
			writer.WriteVector(key + "Vector", ShapeOfLower.Vector);
			writer.WritePoint(key + "CenterOfLower", ShapeOfLower.Center);
			writer.WriteDouble(key + "WidthOfLower", ShapeOfLower.Width);
			writer.WriteDouble(key + "HeightOfLower", ShapeOfLower.Height);
			writer.WriteBoolean(key + "RightBranch", RightBranch);


			writer.WritePoint(key + "CenterOfUpper", CenterOfUpper);
			writer.WriteDouble(key + "WidthOfUpper", WidthOfUpper);
			writer.WriteDouble(key + "HeightOfUpper", HeightOfUpper);


			writer.WritePoint(key + "CenterOfBranch", CenterOfBranch);
			writer.WriteDouble(key + "WidthOfBranch", WidthOfBranch);
			writer.WriteDouble(key + "HeightOfBranch", HeightOfBranch);
			writer.WriteEnum<DuctPartsCreator.ElbowTypeFlag>(key + "TypeOfBranch", TypeOfBranch);
			writer.WriteDouble(key + "RadiusOfBranch", RadiusOfBranch);
		}
		/// <summary>
		/// パラメーター取得
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">設定入出力</param>
		public override void GetParameter(string targetName, SettingsProvider parameter)
		{
			// Publishes the fields to the settings provider under targetName-prefixed keys;
			// SetParameter reads back the same key names, so both must stay identical.
			parameter.SetValue<short>(targetName + "PenColor", PenColor);
			parameter.SetValue<short>(targetName + "PenWidth", PenWidth);
			parameter.SetValue<short>(targetName + "PenPattern", PenPattern);
			parameter.SetValue<short>(targetName + "HatchStyle", HatchStyle);
			parameter.SetValue<float>(targetName + "HatchPitch", HatchPitch);
			parameter.SetValue<short>(targetName + "HatchWidth", HatchWidth);
			parameter.SetValue<uint>(targetName + "CGColor", CGColor);


			parameter.SetValue<Math.Point>(targetName + "Normal", ShapeOfLower.Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", ShapeOfLower.Vector);
			parameter.SetValue<Math.Point>(targetName + "CenterOfLower", ShapeOfLower.Center);
			parameter.SetValue<double>(targetName + "WidthOfLower", ShapeOfLower.Width);
			parameter.SetValue<double>(targetName + "HeightOfLower", ShapeOfLower.Height);
			parameter.SetValue<bool>(targetName + "RightBranch", RightBranch);


			parameter.SetValue<Math.Point>(targetName + "CenterOfUpper", CenterOfUpper);
			parameter.SetValue<double>(targetName + "WidthOfUpper", WidthOfUpper);
			parameter.SetValue<double>(targetName + "HeightOfUpper", HeightOfUpper);


			parameter.SetValue<Math.Point>(targetName + "CenterOfBranch", CenterOfBranch);
			parameter.SetValue<double>(targetName + "WidthOfBranch", WidthOfBranch);
			parameter.SetValue<double>(targetName + "HeightOfBranch", HeightOfBranch);
			parameter.SetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfBranch", TypeOfBranch);
			parameter.SetValue<double>(targetName + "RadiusOfBranch", RadiusOfBranch);
		}

		/// <summary>
		/// パラメーター設定
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">設定入出力</param>
		public override void SetParameter(string targetName, SettingsProvider parameter)
		{
			// Each GetValue writes through a ref, so the lower rectangle's parts are set
			// individually rather than as one value.
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);

			parameter.GetValue(targetName + "CGColor", ref CGColor);


			parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
			parameter.GetValue(targetName + "CenterOfLower", ref ShapeOfLower.Center);
			parameter.GetValue(targetName + "WidthOfLower", ref ShapeOfLower.Width);
			parameter.GetValue(targetName + "HeightOfLower", ref ShapeOfLower.Height);
			parameter.GetValue(targetName + "RightBranch", ref RightBranch);


			parameter.GetValue(targetName + "CenterOfUpper", ref CenterOfUpper);
			parameter.GetValue(targetName + "WidthOfUpper", ref WidthOfUpper);
			parameter.GetValue(targetName + "HeightOfUpper", ref HeightOfUpper);


			parameter.GetValue(targetName + "CenterOfBranch", ref CenterOfBranch);
			parameter.GetValue(targetName + "WidthOfBranch", ref WidthOfBranch);
			parameter.GetValue(targetName + "HeightOfBranch", ref HeightOfBranch);
			parameter.GetValue<DuctPartsCreator.ElbowTypeFlag>(targetName + "TypeOfBranch", ref TypeOfBranch);
			parameter.GetValue(targetName + "RadiusOfBranch", ref RadiusOfBranch);
		}

		/// <summary>
		/// ディクショナリにドローアイテムを追加
		/// </summary>
		/// <param name="drawEntity">ドローエンティティ</param>
		/// <param name="drawingSurface">描画サーフェース</param>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
		{
			// A zero transform scale skips all drawing output.
			if (drawingSurface.TransformScale != 0.0)
			{
				// The clone is rotated by the surface matrix and then scaled, so the mesh is built
				// in surface coordinates while this primitive keeps its model coordinates.
				DuctTbranch parameter = Clone() as DuctTbranch;

				if (drawingSurface != null)
				{
					Matrix mat = drawingSurface.TransformMatrix;

					parameter.Rotate(mat);
					parameter.Scale(drawingSurface.TransformScale);
				}

				Math.Rectangle rectOfLower = parameter.ShapeOfLower;
				bool rightBranch = parameter.RightBranch;
				Math.Point centerOfUpper = parameter.CenterOfUpper;
				double widthOfUpper = parameter.WidthOfUpper;
				double heightOfUpper = parameter.HeightOfUpper;
				Math.Point centerOfBranch = parameter.CenterOfBranch;
				double widthOfBranch = parameter.WidthOfBranch;
				double heightOfBranch = parameter.HeightOfBranch;
				DuctPartsCreator.ElbowTypeFlag typeOfBranch = parameter.TypeOfBranch;
				double radiusOfBranch = parameter.RadiusOfBranch;
				double cutXOfBranch = parameter.CutXOfBranch;
				double cutZOfBranch = parameter.CutZOfBranch;

				// The mesh is built lazily, at most once, and shared by the outline, hatch and
				// fill steps below.
				Math.Mesh mesh = null;

				GdiItem showItem = null;
				GdiItem hideItem = null;

				if (!NoneShowPart)
				{
					// Visible outlines are emitted when hidden-line removal has not finished for
					// the entity, when this primitive opts out of it with HL_NoneHiddenLine, or
					// when its visible part is marked HideShowPart.
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						showItem = new GdiItem();

						// Hide mirrors HideShowPart, so a visible part marked as hidden is drawn
						// with the hidden flag set.
						showItem.Hide = HideShowPart;
						showItem.PenColor = PenColor;
						showItem.PenWidth = PenWidth;
						showItem.PenPattern = PenPattern;
					}
				}

				if (!NoneHidePart)
				{
					// The hidden item always carries Hide = true and the same pen as the visible
					// item.
					hideItem = new GdiItem();

					hideItem.Hide = true;
					hideItem.PenColor = PenColor;
					hideItem.PenWidth = PenWidth;
					hideItem.PenPattern = PenPattern;
				}

				if ((showItem != null) || (hideItem != null))
				{
					if (mesh == null)
					{
						mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, rectOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
					}

					List<PointFArray> showLine = null;
					List<PointFArray> hideLine = null;

					if (showItem != null)
					{
						showLine = new List<PointFArray>();
					}

					if (hideItem != null)
					{
						hideLine = new List<PointFArray>();
					}

					// Each list is allocated only when its item exists, so a side with no item is
					// passed to GetDrawLine as null.
					mesh.GetDrawLine(showLine, hideLine);

					if (showItem != null)
					{
						((IAddDrawItem)showItem).AddPolyline(showLine);
						drawEntity.AddGdiItem(showItem);
					}

					if (hideItem != null)
					{
						((IAddDrawItem)hideItem).AddPolyline(hideLine);
						drawEntity.AddGdiItem(hideItem);
					}
				}


				// Hatching follows the same visibility rule as the visible outline and is skipped
				// when HatchStyle is 0 or the style lookup returns null.
				if (!NoneShowPart && (HatchStyle != 0))
				{
					if (!drawEntity.FinishedHiddenLine || HL_NoneHiddenLine || HideShowPart)
					{
						float pitch = HatchPitch;
						short style = HatchStyle;
						HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);

						if (hatchStyle != null)
						{
							GdiItem item = new GdiItem();

							item.Hide = HideShowPart;
							item.PenColor = PenColor;
							// The hatch pen width comes from the style and HatchWidth, and pattern
							// 1 is used regardless of PenPattern.
							item.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
							item.PenPattern = 1;

							if (mesh == null)
							{
								mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, rectOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
							}

							item.AddHatch(mesh, hatchStyle);
							drawEntity.AddGdiItem(item);
						}
					}
				}

				// A fill is added when the primitive requests paint and the entity has not
				// disabled painting; it carries PenColor together with the alpha and always-paint
				// flags.
				if (ShowPaint && !drawEntity.NonePaint)
				{
					FillItem fillItem = new FillItem();

					fillItem.PenColor = PenColor;
					fillItem.Alpha = AlphaPaint;
					fillItem.Always = AlwaysPaint;

					if (mesh == null)
					{
						mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, rectOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
					}

					fillItem.AddMesh(mesh);
					drawEntity.AddFillItem(fillItem);
				}
			}
		}
		/// <summary>
		/// ディクショナリに隠線消去用のアイテムを追加
		/// </summary>
		/// <param name="hiddenEntity">隠線消去エンティティ</param>
		/// <param name="drawingSurface">描画サーフェース</param>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
		{
			// The transformed clone supplies the surface-space geometry for the hidden-line
			// polylines and hatch below.
			DuctTbranch parameter = Clone() as DuctTbranch;

			if (drawingSurface != null)
			{
				Matrix mat = drawingSurface.TransformMatrix;

				parameter.Rotate(mat);
				parameter.Scale(drawingSurface.TransformScale);
			}

			Math.Rectangle rectOfLower = parameter.ShapeOfLower;
			bool rightBranch = parameter.RightBranch;
			Math.Point centerOfUpper = parameter.CenterOfUpper;
			double widthOfUpper = parameter.WidthOfUpper;
			double heightOfUpper = parameter.HeightOfUpper;
			Math.Point centerOfBranch = parameter.CenterOfBranch;
			double widthOfBranch = parameter.WidthOfBranch;
			double heightOfBranch = parameter.HeightOfBranch;
			DuctPartsCreator.ElbowTypeFlag typeOfBranch = parameter.TypeOfBranch;
			double radiusOfBranch = parameter.RadiusOfBranch;
			double cutXOfBranch = parameter.CutXOfBranch;
			double cutZOfBranch = parameter.CutZOfBranch;

			HiddenEntityItem item = new HiddenEntityItem();
			// HiddenLineInEntity is the inverse of HL_NotHiddenInEntity; hidden lines within the
			// item are always enabled, and the cross-line pen matches the outline pen.
			item.HiddenLineInEntity = HL_NotHiddenInEntity ? false : true;
			item.HiddenLineInItem = true;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;

			// Hidden-line polylines are prepared only when the visible part is shown normally,
			// this primitive takes part in hidden-line removal and the entity has not finished it
			// yet.
			if (!NoneShowPart && !HideShowPart && !HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine)
			{
				HiddenLine hiddenLine = new HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;

				Math.Mesh mesh = null;

				if (mesh == null)
				{
					mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, rectOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
				}

				// Only visible edges are collected here; hideLine stays null.
				List<PointFArray> showLine = null;
				List<PointFArray> hideLine = null;

				if (hiddenLine != null)
				{
					showLine = new List<PointFArray>();
				}

				mesh.GetDrawLine(showLine, hideLine);

				if (hiddenLine != null)
				{
					((IAddDrawItem)hiddenLine).AddPolyline(showLine);
				}

				item.HiddenLines.Add(hiddenLine);

				// Hatch lines become a second HiddenLine in the same item, with the hatch pen
				// width and pattern 1.
				short style = HatchStyle;
				if (style != 0)
				{
					float pitch = HatchPitch;
					HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);

					if (hatchStyle != null)
					{
						HiddenLine h = new HiddenLine();
						h.PenColor = PenColor;
						h.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
						h.PenPattern = 1;

						if (mesh == null)
						{
							mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, rectOfLower, rightBranch, centerOfUpper, widthOfUpper, heightOfUpper, centerOfBranch, widthOfBranch, heightOfBranch, typeOfBranch, radiusOfBranch, cutXOfBranch, cutZOfBranch);
						}

						h.AddHatch(mesh, hatchStyle);
						item.HiddenLines.Add(h);
					}
				}
			}

			// The hide mesh is built with gap 0, which keeps every size and the radius unchanged;
			// CreateHideMesh clones and transforms again from drawingSurface, so it matches the
			// drawn geometry. DeleteBackFace and PurgeVertex run on it before it is shared.
			Math.Mesh hideMesh = CreateHideMesh(drawingSurface, 0);
			hideMesh.DeleteBackFace();
			hideMesh.PurgeVertex();

			// The same mesh object is added to up to four lists, each chosen by its own HL_None
			// flag.
			if (!HL_NoneHideMesh)
			{
				item.HideMeshes.Add(hideMesh);

				// A gap mesh is made only when hide meshes are enabled, gap meshes are not
				// disabled and the entity gap is positive; a gap of 0.5 grows each opening by 1
				// and shrinks the radius by 0.5.
				if (!HL_NoneGapHideMesh)
				{
					float gap = hiddenEntity.Gap;
					if (gap > 0)
					{
						Math.Mesh gapMesh = CreateHideMesh(drawingSurface, gap);
						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						item.GapHideMeshes.Add(gapMesh);
					}
				}
			}

			if (!HL_NoneCrossLineMesh)
			{
				item.CrossLineMeshes.Add(hideMesh);
			}

			if (!HL_NoneHideMeshInEntity)
			{
				item.HideMeshesInEntity.Add(hideMesh);
			}

			if (!HL_NoneCrossLineMeshInEntity)
			{
				item.CrossLineMeshesInEntity.Add(hideMesh);
			}

			hiddenEntity.Add(item);
		}

		/// <summary>
		/// ディクショナリにシーディング用のアイテムを追加
		/// </summary>
		/// <param name="shadingEntity">シーディングエンティティ</param>
		/// <param name="createSettings">シーディング作成設定</param>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
		{
			// Shading uses the stored model-space fields and the application's shading divide
			// setting, not the default one; nothing is added when the visible part is suppressed
			// or hidden.
			if (!NoneShowPart && !HideShowPart)
			{
				DivideSetting division = Application.ShadingSettings.DivideSetting;

				ShadingItem item = new ShadingItem();

				item.Color = CGColor;
				item.AlphaType = ShadingAlphaType;

				Math.Mesh mesh = new Math.Mesh();
				// Same left and right slot layout as CreateMeshSideFace.
				double l = System.Math.Abs(Math.Point.Valvavan((ShapeOfLower.Center - CenterOfBranch), ShapeOfLower.Vector)) * 2.0;
				Math.Point leftCenter = RightBranch ? CenterOfBranch : CenterOfBranch + ShapeOfLower.Vector * l;
				Math.Point rightCenter = RightBranch ? CenterOfBranch - ShapeOfLower.Vector * l : CenterOfBranch;
				bool rightBranch = RightBranch;
				byte leftBranch = (byte)(!rightBranch ? 1 : 0);
				double cutZ = CutZOfBranch;
				double cutX = CutXOfBranch;
				double r = RadiusOfBranch;
				DuctPartsCreator.ElbowTypeFlag typeOfBranch = TypeOfBranch;
				double h = HeightOfBranch;
				double w = WidthOfBranch;
				int orgIdx = 0;
				int idxHigh = 0;
				int idxLow = 0;
				int hideIdx = 0;
				int disIdx = 0;
				int leftArcIdx = 0;
				int rightArcIdx = 0;
				int cornerLeftIdx = 0;
				int cornerRightIdx = 0;
				bool topHide = false;
				bool bottomHide = false;
				bool topDis = false;
				bool bottomDis = false;
				// AddMeshTjoint fills the index and flag refs, and AddShadingItemsTjoint consumes
				// exactly those values for this mesh, so the two calls must stay paired and in
				// this order.
				DuctPartsCreator.AddMeshTjoint(
					mesh, division,
					ShapeOfLower, true, rightBranch, leftBranch != 0, CenterOfUpper, WidthOfUpper, HeightOfUpper, leftCenter, w, h, typeOfBranch, r, cutX, cutZ, rightCenter, w, h, typeOfBranch, r, cutX, cutZ,
					ref orgIdx, ref idxHigh, ref idxLow, ref hideIdx, ref disIdx,
					ref leftArcIdx, ref rightArcIdx,
					ref cornerLeftIdx, ref cornerRightIdx,
					ref topHide, ref bottomHide,
					ref topDis, ref bottomDis);

				// leftBranch != 0 is simply the negation of rightBranch, and the same bend type is
				// given for both sides.
				rightBranch = RightBranch;
				leftBranch = (byte)(!rightBranch ? 1 : 0);
				DuctPartsCreator.ElbowTypeFlag arcType = TypeOfBranch;

				DuctPartsCreator.AddShadingItemsTjoint(
					shadingEntity, createSettings, mesh,
					true, rightBranch, leftBranch != 0, arcType, arcType,
					orgIdx, idxHigh, idxLow, hideIdx, disIdx,
					leftArcIdx, rightArcIdx, cornerLeftIdx, cornerRightIdx,
					topHide, bottomHide, topDis, bottomDis, item);
				// Normals are recalculated after the shading item is filled and before it is added
				// to the entity.
				item.ReCalcNormal(true);
				shadingEntity.Add(item);
			}
		}
		/// <summary>
		/// プリミティブを2次元プリミティブに分解
		/// </summary>
		/// <param name="explode2DSettings">分解設定</param>
		/// <param name="envelopeData">エンベロープデータ</param>
		/// <returns>2次元プリミティブリスト</returns>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
		{
			// The whole primitive is dropped, returning an empty list, when its bounding box lies
			// fully outside the explode range.
			Box box = GetBoundingBox();

			if (explode2DSettings.Range.Contains3D(box) != Math.Rectangle.ContainsRes.Out)
			{
				PrimitiveList primitives = new PrimitiveList();

				Math.Mesh mesh = null;

				// Outlines and hatch are exploded only for a normally shown visible part outside
				// paint-only mode, and only when hidden-line removal has not finished or this
				// primitive opts out of it.
				if (!NoneShowPart && !HideShowPart && !explode2DSettings.PaintOnly)
				{
					if (!explode2DSettings.FinishedHiddenLine || HL_NoneHiddenLine)
					{
						PrimitiveCreator creator = new PrimitiveCreator();
						creator.PenColor = PenColor;
						creator.PenWidth = PenWidth;
						creator.PenPattern = PenPattern;

						double cutZ = CutZOfBranch;
						double cutX = CutXOfBranch;
						double r = RadiusOfBranch;
						DuctPartsCreator.ElbowTypeFlag typeOfBranch = TypeOfBranch;
						double h = HeightOfBranch;
						double w = WidthOfBranch;
						Math.Point branchCenter = CenterOfBranch;
						double hu = HeightOfUpper;
						double wu = WidthOfUpper;
						Math.Point upperCenter = CenterOfUpper;
						bool rightBranch = RightBranch;
						Math.Rectangle shapeOfLower = ShapeOfLower;

						if (mesh == null)
						{
							mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, upperCenter, wu, hu, branchCenter, w, h, typeOfBranch, r, cutX, cutZ);
						}

						List<PointFArray> showLine = null;
						List<PointFArray> hideLine = null;

						if (creator != null)
						{
							showLine = new List<PointFArray>();
						}

						// Only visible edges are turned into primitives; hideLine stays null.
						mesh.GetDrawLine(showLine, hideLine);

						if (creator != null)
						{
							((IAddDrawItem)creator).AddPolyline(showLine);
						}

						// Each generated primitive inherits HL_NoneHiddenLine and is exploded
						// again with the same settings and null envelope data.
						foreach (Primitive primitive in creator.List)
						{
							primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
							primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
						}

						short style = HatchStyle;
						if (style != 0)
						{
							float pitch = HatchPitch;
							HatchStyle hatchStyle = Application.HatchStyles.GetHatchStyle(style, pitch);

							if (hatchStyle != null)
							{
								PrimitiveCreator c = new PrimitiveCreator();
								c.PenColor = PenColor;
								c.PenWidth = (short)GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
								c.PenPattern = 1;

								if (mesh == null)
								{
									cutZ = CutZOfBranch;
									cutX = CutXOfBranch;
									r = RadiusOfBranch;
									typeOfBranch = TypeOfBranch;
									h = HeightOfBranch;
									w = WidthOfBranch;
									hu = HeightOfUpper;
									wu = WidthOfUpper;
									rightBranch = RightBranch;
									mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, ShapeOfLower, rightBranch, CenterOfUpper, wu, hu, CenterOfBranch, w, h, typeOfBranch, r, cutX, cutZ);
								}

								c.AddHatch(mesh, hatchStyle);

								foreach (Primitive primitive in c.List)
								{
									primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
									primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}

				// With NonePaint set, paint is kept only when AlwaysPaint is on; with PaintOnly
				// set, only when AlwaysPaint is off; with both settings clear, ShowPaint alone
				// decides.
				if (ShowPaint && (!explode2DSettings.NonePaint || AlwaysPaint) && (!explode2DSettings.PaintOnly || !AlwaysPaint))
				{
					PrimitiveCreator creator = new PrimitiveCreator();
					creator.PenColor = PenColor;
					creator.AlphaPaint = AlphaPaint;
					creator.AlwaysPaint = AlwaysPaint;

					// The mesh is still null here whenever the outline branch above was skipped.
					if (mesh == null)
					{
						double cutZ = CutZOfBranch;
						double cutX = CutXOfBranch;
						double r = RadiusOfBranch;
						DuctPartsCreator.ElbowTypeFlag typeOfBranch = TypeOfBranch;
						double h = HeightOfBranch;
						double w = WidthOfBranch;
						double hu = HeightOfUpper;
						double wu = WidthOfUpper;
						bool rightBranch = RightBranch;
						Math.Rectangle shapeOfLower = ShapeOfLower;
						mesh = CreateMeshSideFace(Calc.DefaultDivideSetting, shapeOfLower, rightBranch, CenterOfUpper, wu, hu, CenterOfBranch, w, h, typeOfBranch, r, cutX, cutZ);
					}

					if (mesh != null)
					{
						creator.AddPaint(mesh);
					}

					foreach (Primitive primitive in creator.List)
					{
						primitives.AddRange(primitive.Explode2D(explode2DSettings, null));
					}
				}
				return primitives;
			}
			return new PrimitiveList();
		}
		/// <summary>
		/// 検索ポイントを追加
		/// </summary>
		/// <param name="searchPoints">検索ポイント</param>
		/// <param name="drawingSurface">描画サーフェース</param>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
		{
			// Adds the four get_Edge points of the lower, upper and branch rectangles as snap
			// points, twelve in all.
			for (int i = 0; i < 4; i++)
			{
				Math.Point edge = ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge, drawingSurface);
			}

			for (int i = 0; i < 4; i++)
			{
				Math.Point edge = ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge, drawingSurface);
			}

			for (int i = 0; i < 4; i++)
			{
				Math.Point edge = ShapeOfBranch.get_Edge(i);
				searchPoints.AddPrimitivePoint(edge, drawingSurface);
			}

			// CalcTjointCornerSize fills l and h and may adjust r, x and z, which is why local
			// copies of the fields are passed by ref.
			double r = RadiusOfBranch;
			double x = CutXOfBranch;
			double z = CutZOfBranch;
			Math.Point l = default(Math.Point);
			Math.Point h = default(Math.Point);
			DuctPartsCreator.CalcTjointCornerSize(RightBranch, ShapeOfLower, CenterOfBranch, WidthOfBranch, TypeOfBranch, ref l, ref h, ref r, ref x, ref z);

			// ポート始点
			Math.Point p = l + (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
			// Each port corner point is offset by half the lower height along YVector; with a
			// Height of 40 the points lie 20 above and below l and h.
			searchPoints.AddPrimitivePoint(p, drawingSurface);		// ポート1角点上

			// ポート終点
			p = l - (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
			searchPoints.AddPrimitivePoint(p, drawingSurface);		// ポート1角点下

			// ポート始点
			p = h + (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
			searchPoints.AddPrimitivePoint(p, drawingSurface);		// ポート2角点上

			// ポート終点
			p = h - (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
			searchPoints.AddPrimitivePoint(p, drawingSurface);		// ポート2角点下

			// 曲げ
			if (TypeOfBranch != DuctPartsCreator.ElbowTypeFlag.Corner)
			{
				// ConstR uses the returned radius for both cut lengths, so a radius of 25 places
				// the bend point 25 toward the branch and 25 along Normal.
				if (TypeOfBranch == DuctPartsCreator.ElbowTypeFlag.ConstR)
				{
					x = r;
					z = r;
				}

				// vector points toward the branch side: +Vector for a right branch, -Vector for a
				// left one.
				Math.Point vector = RightBranch ? ShapeOfLower.Vector : -ShapeOfLower.Vector;
				// l2 is x divided by the Valvavan result for the offset from l to the branch
				// center against vector; a zero result makes double division yield infinity or NaN
				// rather than throw, and ch and cl inherit it.
				double l2 = x / Math.Point.Valvavan((CenterOfBranch - l), vector);
				Math.Point bVector = ShapeOfLower.YVector;
				Math.Point s = l - (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
				double ch = Math.Point.Valvavan((CenterOfBranch - (ShapeOfLower.YVector * HeightOfBranch * 0.5)) - (s), bVector) * l2;
				Math.Point dVector = -ShapeOfLower.YVector;
				Math.Point e = l + (ShapeOfLower.YVector * ShapeOfLower.Height * 0.5);
				double cl = Math.Point.Valvavan((CenterOfBranch + (ShapeOfLower.YVector * HeightOfBranch * 0.5)) - (e), dVector) * l2;

				Math.Point d = vector * x;
				Math.Point f = ShapeOfLower.Normal * z;
				// g is the corner point l moved by x toward the branch and by z along Normal; the
				// two bend points are then offset from g along YVector by half the lower height
				// less cl and ch.
				Math.Point g = l + f + d;

				Math.Point pl = g + (ShapeOfLower.YVector * ((ShapeOfLower.Height * 0.5) - cl));	// 下
				searchPoints.AddPrimitivePoint(pl, drawingSurface);
				Math.Point ph = g - (ShapeOfLower.YVector * ((ShapeOfLower.Height * 0.5) - ch));	// 上
				searchPoints.AddPrimitivePoint(ph, drawingSurface);
			}

			// Search lines join matching lower and upper get_Edge points on one side: edges 1 and
			// 2 for a right branch, edges 0 and 3 for a left one.
			if (RightBranch)
			{
				Math.Point p5 = ShapeOfUpper.get_Edge(1);
				Math.Point p8 = ShapeOfLower.get_Edge(1);
				searchPoints.AddPrimitiveLine(p8, p5, drawingSurface);
				Math.Point p6 = ShapeOfUpper.get_Edge(2);
				Math.Point p9 = ShapeOfLower.get_Edge(2);
				searchPoints.AddPrimitiveLine(p9, p6, drawingSurface);
			}
			else
			{
				Math.Point p4 = ShapeOfUpper.get_Edge(0);
				Math.Point p7 = ShapeOfLower.get_Edge(0);
				searchPoints.AddPrimitiveLine(p7, p4, drawingSurface);
				Math.Point p10 = ShapeOfUpper.get_Edge(3);
				Math.Point p11 = ShapeOfLower.get_Edge(3);
				searchPoints.AddPrimitiveLine(p11, p10, drawingSurface);
			}
		}

		/// <summary>
		/// 外形ボックスを取得
		/// </summary>
		/// <returns>外形ボックス</returns>
		public override Box GetBoundingBox()
		{
			// The branch rectangle here comes from GetShapeOfRight or GetShapeOfLeft with 90.0,
			// not from the ShapeOfBranch property.
			Math.Rectangle shapeOfUpper = DuctPartsCreator.GetShapeOfUpper(ShapeOfLower, CenterOfUpper, WidthOfUpper, HeightOfUpper);
			Math.Rectangle shapeOfBranch;
			if (RightBranch)
			{
				shapeOfBranch = DuctPartsCreator.GetShapeOfRight(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, 90.0);
			}
			else
			{
				shapeOfBranch = DuctPartsCreator.GetShapeOfLeft(ShapeOfLower, CenterOfBranch, WidthOfBranch, HeightOfBranch, 90.0);
			}

			PointArray pa = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				pa.Add(ShapeOfLower.get_Edge(i));
				pa.Add(shapeOfUpper.get_Edge(i));
				pa.Add(shapeOfBranch.get_Edge(i));
			}

			Math.Point pp = pa[0];
			Math.Point mp = pa[0];
			Math.Point pv = pa[0];
			Math.Point mv = pa[0];
			Math.Point pn = pa[0];
			Math.Point mn = pa[0];

			// Finds extreme points along plus and minus Vector, YVector and Normal; a point
			// replaces the current one when its offset in that direction is zero or more, so ties
			// go to the later point.
			foreach (Math.Point p in pa)
			{
				if ((p - pp).ComponentsOfVector(ShapeOfLower.Vector) >= 0)
				{
					pp = p;
				}
				if ((p - mp).ComponentsOfVector(-ShapeOfLower.Vector) >= 0)
				{
					mp = p;
				}
				if ((p - pv).ComponentsOfVector(ShapeOfLower.YVector) >= 0)
				{
					pv = p;
				}
				if ((p - mv).ComponentsOfVector(-ShapeOfLower.YVector) >= 0)
				{
					mv = p;
				}
				if ((p - pn).ComponentsOfVector(ShapeOfLower.Normal) >= 0)
				{
					pn = p;
				}
				if ((p - mn).ComponentsOfVector(-ShapeOfLower.Normal) >= 0)
				{
					mn = p;
				}
			}

			Box box = new Box();
			box.Vector = ShapeOfLower.Vector;
			box.Normal = ShapeOfLower.Normal;
			// Extents are differences between opposite extremes, so extremes at 10 and 110 along
			// Vector give a Width of 100.
			box.Width = (pp - mp).ComponentsOfVector(ShapeOfLower.Vector);
			box.Height = (pv - mv).ComponentsOfVector(ShapeOfLower.YVector);
			box.Depth = (pn - mn).ComponentsOfVector(ShapeOfLower.Normal);
			// Center uses the midpoint along Vector and YVector but the minimum extreme along
			// Normal, so with Normal components from 0 to 30 the center's Normal component is 0
			// and Depth is 30.
			box.Center = ShapeOfLower.Vector * ((pp + mp) * 0.5).ComponentsOfVector(ShapeOfLower.Vector) + (ShapeOfLower.YVector * ((pv + mv) * 0.5).ComponentsOfVector(ShapeOfLower.YVector)) + ShapeOfLower.Normal * mn.ComponentsOfVector(ShapeOfLower.Normal);

			return box;
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="vector">移動ベクトル</param>
		public override void Move(Math.Point vector)
		{
			// Only positions move; sizes, radius and cut lengths stay as they are.
			ShapeOfLower += vector;
			CenterOfUpper += vector;
			CenterOfBranch += vector;
		}
		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="mat">回転行列</param>
		public override void Rotate(Matrix mat)
		{
			// Orientation lives only in ShapeOfLower, and ShapeOfUpper and ShapeOfBranch derive
			// their axes from it, so rotating it with the two centers keeps all three openings
			// aligned.
			ShapeOfLower *= mat;
			CenterOfUpper *= mat;
			CenterOfBranch *= mat;
		}
		/// <summary>
		/// スケール
		/// </summary>
		/// <param name="scale">スケール</param>
		public override void Scale(double scale)
		{
			// Every length scales, including RadiusOfBranch and both cut lengths, so scale 0.5
			// turns a 200-wide upper opening into 100 and a radius of 30 into 15.
			ShapeOfLower *= scale;
			CenterOfUpper *= scale;
			WidthOfUpper *= scale;
			HeightOfUpper *= scale;
			CenterOfBranch *= scale;
			WidthOfBranch *= scale;
			HeightOfBranch *= scale;
			RadiusOfBranch *= scale;
			CutXOfBranch *= scale;
			CutZOfBranch *= scale;
		}
		/// <summary>
		/// 座標反転
		/// </summary>
		/// <param name="x">x座標反転</param>
		/// <param name="y">y座標反転</param>
		/// <param name="z">z座標反転</param>
		public override void Reverse(bool x, bool y, bool z)
		{
			// Flips the lower rectangle and both centers; widths, heights, radius and cut lengths
			// are left unchanged.
			ShapeOfLower.Reverse(x, y, z);
			CenterOfUpper.Reverse(x, y, z);
			CenterOfBranch.Reverse(x, y, z);
		}

		/// <summary>
		/// パラメトリック座標のパラメーターを取得
		/// </summary>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">設定入出力</param>
		public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
		{
		}
		/// <summary>
		/// パラメトリック軸座標のパラメーターを取得
		/// </summary>
		/// <param name="vectorBaseAxis">基準軸座標</param>
		/// <param name="axis">軸</param>
		/// <param name="targetName">ターゲット名</param>
		/// <param name="parameter">設定入出力</param>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
		{
		}

		/// <summary>
		/// ペンの色を取得
		/// </summary>
		/// <returns>ペンの色</returns>
		public override short GetPenColor()
		{
			return PenColor;
		}

		/// <summary>
		/// ペンの太さを取得
		/// </summary>
		/// <returns>ペンの太さ</returns>
		public override short GetPenWidth()
		{
			return PenWidth;
		}

		/// <summary>
		/// ペンのパターンを取得
		/// </summary>
		/// <returns>ペンのパターン</returns>
		public override short GetPenPattern()
		{
			return PenPattern;
		}

		/// <summary>
		/// ハッチのスタイルを取得
		/// </summary>
		/// <returns>ハッチのスタイル</returns>
		public override short GetHatchStyle()
		{
			return HatchStyle;
		}

		/// <summary>
		/// ハッチのピッチを取得
		/// </summary>
		/// <returns>ハッチのピッチ</returns>
		public override float GetHatchPitch()
		{
			return HatchPitch;
		}

		/// <summary>
		/// ハッチの太さを取得
		/// </summary>
		/// <returns>ハッチのの太さ</returns>
		public override short GetHatchWidth()
		{
			return HatchWidth;
		}

		/// <summary>
		/// プリミティブの3DCGの色を取得
		/// </summary>
		/// <returns>3DCGの色</returns>
		public override uint GetCGColor()
		{
			return CGColor;
		}

		/// <summary>
		/// ペンの色を設定
		/// </summary>
		/// <param name="penColor">ペンの色</param>
		public override void SetPenColor(short penColor)
		{
			PenColor = penColor;
		}

		/// <summary>
		/// ペンの太さを設定
		/// </summary>
		/// <param name="penWidth">ペンの太さ</param>
		public override void SetPenWidth(short penWidth)
		{
			PenWidth = penWidth;
		}

		/// <summary>
		/// ペンのパターンを設定
		/// </summary>
		/// <param name="penPattern">ペンのパターン</param>
		public override void SetPenPattern(short penPattern)
		{
			PenPattern = penPattern;
		}

		/// <summary>
		/// ハッチのスタイルを設定
		/// </summary>
		/// <param name="hatchStyle">ハッチのスタイル</param>
		public override void SetHatchStyle(short hatchStyle)
		{
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// ハッチのピッチを設定
		/// </summary>
		/// <param name="hatchPitch">ハッチのピッチ</param>
		public override void SetHatchPitch(float hatchPitch)
		{
			HatchPitch = hatchPitch;
		}

		/// <summary>
		/// ハッチの太さを設定
		/// </summary>
		/// <param name="hatchWidth">ハッチの太さ</param>
		public override void SetHatchWidth(short hatchWidth)
		{
			HatchWidth = hatchWidth;
		}

		/// <summary>
		/// プリミティブの3DCGの色を設定
		/// </summary>
		/// <param name="cgColor">3DCGの色</param>
		public override void SetCGColor(uint cgColor)
		{
			CGColor = cgColor;
		}

		/// <summary>
		/// 基準点を取得
		/// </summary>
		/// <returns>基準点</returns>
		public override Math.Point GetBasePoint()
		{
			// The lower rectangle's center serves as the base point.
			return ShapeOfLower.Center;
		}

		/// <summary>
		/// 指定プリミティブと似ているかチェック
		/// </summary>
		/// <param name="primitive">プリミティブ</param>
		/// <param name="epsilon">誤差</param>
		/// <returns>チェック結果</returns>
		public override bool IsNear(Primitive primitive, double epsilon)
		{
			// Returns false on the first mismatch; RightBranch and TypeOfBranch must match exactly
			// and lengths within epsilon, the upper and branch centers use IsNear without the
			// epsilon argument, and pen, hatch and color settings are not compared.
			DuctTbranch item = primitive as DuctTbranch;

			if (item == null) return false;
			if (!ShapeOfLower.IsNear(item.ShapeOfLower, epsilon)) return false;
			if (RightBranch != item.RightBranch) return false;

			if (!CenterOfUpper.IsNear(item.CenterOfUpper)) return false;
			if (!Calc.IsNearValue(WidthOfUpper, item.WidthOfUpper, epsilon)) return false;
			if (!Calc.IsNearValue(HeightOfUpper, item.HeightOfUpper, epsilon)) return false;

			if (!CenterOfBranch.IsNear(item.CenterOfBranch)) return false;
			if (!Calc.IsNearValue(WidthOfBranch, item.WidthOfBranch, epsilon)) return false;
			if (!Calc.IsNearValue(HeightOfBranch, item.HeightOfBranch, epsilon)) return false;
			if (TypeOfBranch != item.TypeOfBranch) return false;
			if (!Calc.IsNearValue(RadiusOfBranch, item.RadiusOfBranch, epsilon)) return false;
			if (!Calc.IsNearValue(CutXOfBranch, item.CutXOfBranch, epsilon)) return false;
			if (!Calc.IsNearValue(CutZOfBranch, item.CutZOfBranch, epsilon)) return false;

			return true;
		}
	}
}
