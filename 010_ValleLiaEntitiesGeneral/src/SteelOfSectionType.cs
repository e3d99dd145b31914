/*
 * Holds the shared state of a rolled-steel member (position, axes, section sizes, pen and paint,
 * end cuts) and turns it into drawing, shading, bounds and conversion output by asking the
 * concrete kind for a new primitive through CreatePrimitive each time. Every public setter goes
 * through Set, which calls Backup only when the value really changes. Copy, Read, Move and Rotate
 * write the fields directly instead. Read and Write use the same keys, and Copy copies the same
 * field list, so a new field has to be added to all three. Heights are reported against the base
 * floor through FloorHeightSetting.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Primitives;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 形鋼の共通部分 (H, I, lip channel, dactor, flat and round bar): the entity keeps the sizes, the
	/// frame and the end cuts, and each kind builds its own primitive from them for drawing and
	/// shading. Vector runs along the member, Normal = Vector x YVector; BasePoint is at mid-length
	/// where the primitive keeps its base point, so primitive.Normal = -Vector and
	/// primitive.Vector = -YVector, as SteelOfLType maps them. Left is the primitive's upper end,
	/// Right its lower end.
	/// </summary>
	[Serializable]
	public abstract class SteelOfSectionType : CommonEntity, IBaseFloorName, IMove, IRotate, IConvertibleSteel
	{
		private Math.Point basePoint = new Math.Point();
		/// <summary>
		/// Default axes: the member runs along X with YVector along Y, so Normal starts as X × Y.
		/// </summary>
		private Math.Point vector = new Math.Point(1, 0, 0);
		private Math.Point yVector = new Math.Point(0, 1, 0);
		private short penColor, penWidth, penPattern;
		private PaintFlags paint;
		/// <summary>
		/// depth is the member's length, used by StartPoint, EndPoint and Weight. Thickness is a
		/// second name for thicknessA. GetSteelSizeTableItem hands out all of these sizes except
		/// heightLip.
		/// </summary>
		private double depth, heightA, heightB, heightLip, thicknessA, thicknessB, unitWeight;
		private bool haveBrokenLine;
		private string baseFloorName = "";
		/// <summary>端部の切断タイプ (each kind's CutTypeFlag as its number), 角度, 切断位置</summary>
		protected int cutTypeLeft, cutTypeRight;
		/// <summary>
		/// Angles and cut positions pass through Calc.RoundEntity in their setters. The cut types
		/// have no public setter here, only the protected fields.
		/// </summary>
		private double cutAngleLeft, cutAngleRight, cutLeftOfUpper, cutLeftOfLower, cutRightOfUpper, cutRightOfLower;

		/// <summary>値が変わるときだけバックアップしてから設定する</summary>
		protected void Set<T>(ref T field, T value)
		{
			// object.Equals compares by value, so a setter given the current value neither calls
			// Backup nor writes. For the rounded properties the comparison is made after rounding,
			// so a value that rounds to the present one is ignored too.
			if (Equals(field, value)) return;
			// Backup is called while the field still holds the old value.
			Backup();
			field = value;
		}

		public override Math.Point BasePoint { get { return basePoint; } set { Set(ref basePoint, value); } }
		public Math.Point Vector { get { return vector; } set { Set(ref vector, value); } }
		public Math.Point YVector { get { return yVector; } set { Set(ref yVector, value); } }
		/// <summary>
		/// Derived on each read from vector and yVector and never stored or written to the
		/// dictionary, so it follows Rotate and SetNormalAndVector at once.
		/// </summary>
		public Math.Point Normal { get { return Math.Point.Cross(vector, yVector); } }
		public override short PenColor { get { return penColor; } set { Set(ref penColor, value); } }
		public override short PenWidth { get { return penWidth; } set { Set(ref penWidth, value); } }
		public override short PenPattern { get { return penPattern; } set { Set(ref penPattern, value); } }
		public override PaintFlags Paint { get { return paint; } set { Set(ref paint, value); } }
		public double Depth { get { return depth; } set { Set(ref depth, Calc.RoundEntity(value)); } }
		public double HeightA { get { return heightA; } set { Set(ref heightA, value); } }
		public double HeightB { get { return heightB; } set { Set(ref heightB, value); } }
		public double HeightLip { get { return heightLip; } set { Set(ref heightLip, value); } }
		public double ThicknessA { get { return thicknessA; } set { Set(ref thicknessA, value); } }
		/// <summary>
		/// Thickness and ThicknessA read and write the same field, so a change through either shows
		/// in both.
		/// </summary>
		public double Thickness { get { return thicknessA; } set { Set(ref thicknessA, value); } }
		public double ThicknessB { get { return thicknessB; } set { Set(ref thicknessB, value); } }
		public double UnitWeight { get { return unitWeight; } set { Set(ref unitWeight, value); } }
		/// <summary>重量 (単位重量 kg/m × 長さ mm)</summary>
		public double Weight { get { return unitWeight * depth / 1000.0; } }
		public bool HaveBrokenLine { get { return haveBrokenLine; } set { Set(ref haveBrokenLine, value); } }
		public string BaseFloorName { get { return baseFloorName; } set { Set(ref baseFloorName, value); } }
		public double CutAngleLeft { get { return cutAngleLeft; } set { Set(ref cutAngleLeft, Calc.RoundEntity(value)); } }
		public double CutAngleRight { get { return cutAngleRight; } set { Set(ref cutAngleRight, Calc.RoundEntity(value)); } }
		public double CutLeftOfUpper { get { return cutLeftOfUpper; } set { Set(ref cutLeftOfUpper, Calc.RoundEntity(value)); } }
		public double CutLeftOfLower { get { return cutLeftOfLower; } set { Set(ref cutLeftOfLower, Calc.RoundEntity(value)); } }
		public double CutRightOfUpper { get { return cutRightOfUpper; } set { Set(ref cutRightOfUpper, Calc.RoundEntity(value)); } }
		public double CutRightOfLower { get { return cutRightOfLower; } set { Set(ref cutRightOfLower, Calc.RoundEntity(value)); } }
		/// <summary>始点 (Vector の逆側の端) と終点</summary>
		public Math.Point StartPoint { get { return basePoint - vector * (depth * 0.5); } }
		public Math.Point EndPoint { get { return basePoint + vector * (depth * 0.5); } }

		/// <summary>上限高さ, 下限高さ: the highest and lowest corner of the outline above the base floor</summary>
		public double IntervalFromTop { get { return FloorHeightSetting.GetReviceHeightFromFloor(GetBoundingBox().UpperHeight, baseFloorName); } }
		public double IntervalFromBottom { get { return FloorHeightSetting.GetReviceHeightFromFloor(GetBoundingBox().LowerHeight, baseFloorName); } }
		/// <summary>高さ: the base point's height for a member along Z, the top's otherwise (as SteelOfTType)</summary>
		public double Interval
		{
			get
			{
				// The angle is compared with both 0 and 180, so a vertical member pointing either
				// up or down counts as along Z. Vector (0,0,-1) gives 180 and reports basePoint.Z,
				// while a beam along (1,0,0) gives 90 and reports IntervalFromTop.
				double angle = Math.Point.Angle(vector, Math.Point.ZVector);
				if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180)) return IntervalFromTop;
				return FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, baseFloorName);
			}
		}

		/// <summary>
		/// この形鋼のプリミティブを作る
		/// </summary>
		protected abstract Primitive CreatePrimitive();

		/// <summary>
		/// 共通の値 (ペン, 塗り) をプリミティブに移す
		/// </summary>
		protected T Fill<T>(T primitive) where T : Primitive
		{
			// Kinds call this on the primitive they build. It returns the same object, so the call
			// can wrap the constructor.
			primitive.SetPenColor(penColor);
			primitive.SetPenWidth(penWidth);
			primitive.SetPenPattern(penPattern);
			primitive.Paint = paint;
			return primitive;
		}

		public override Databases.DbEntity Clone()
		{
			// The concrete kind is built through its parameterless constructor, which it must
			// have, and then filled by Copy, so Clone always copies exactly what Copy copies.
			Databases.DbEntity entity = (Databases.DbEntity)Activator.CreateInstance(GetType());
			entity.Copy(this);
			return entity;
		}
		public override void Copy(Databases.DbEntity sourceEntity)
		{
			// The base part is copied first. A source of another entity type copies only that part
			// and returns here.
			base.Copy(sourceEntity);
			SteelOfSectionType entity = sourceEntity as SteelOfSectionType;
			if (entity == null) return;
			// Fields are assigned directly, so Copy neither calls Backup nor rounds.
			basePoint = entity.basePoint; vector = entity.vector; yVector = entity.yVector;
			penColor = entity.penColor; penWidth = entity.penWidth; penPattern = entity.penPattern; paint = entity.paint;
			depth = entity.depth; heightA = entity.heightA; heightB = entity.heightB; heightLip = entity.heightLip;
			thicknessA = entity.thicknessA; thicknessB = entity.thicknessB; unitWeight = entity.unitWeight;
			haveBrokenLine = entity.haveBrokenLine; baseFloorName = entity.baseFloorName;
			cutTypeLeft = entity.cutTypeLeft; cutTypeRight = entity.cutTypeRight;
			cutAngleLeft = entity.cutAngleLeft; cutAngleRight = entity.cutAngleRight;
			cutLeftOfUpper = entity.cutLeftOfUpper; cutLeftOfLower = entity.cutLeftOfLower;
			cutRightOfUpper = entity.cutRightOfUpper; cutRightOfLower = entity.cutRightOfLower;
		}
		public override void Read(Tools.DictionaryReader reader)
		{
			base.Read(reader);
			// Paint goes through a short local because the reader fills a ref short. The local
			// starts at the present paint, so the cast back gives that same value if the reader
			// leaves the local as it is.
			short paintValue = (short)paint;
			// Fields are read straight in, without Set, so there is no Backup and no rounding.
			// Each key matches the one Write uses.
			reader.ReadPoint("BasePoint", ref basePoint);
			reader.ReadVector("Vector", ref vector);
			reader.ReadVector("YVector", ref yVector);
			reader.ReadInt16("PenColor", ref penColor);
			reader.ReadInt16("PenWidth", ref penWidth);
			reader.ReadInt16("PenPattern", ref penPattern);
			reader.ReadInt16("Paint", ref paintValue);
			paint = (PaintFlags)paintValue;
			reader.ReadDouble("Depth", ref depth);
			reader.ReadDouble("HeightA", ref heightA);
			reader.ReadDouble("HeightB", ref heightB);
			reader.ReadDouble("HeightLip", ref heightLip);
			reader.ReadDouble("ThicknessA", ref thicknessA);
			reader.ReadDouble("ThicknessB", ref thicknessB);
			reader.ReadDouble("UnitWeight", ref unitWeight);
			reader.ReadBoolean("HaveBrokenLine", ref haveBrokenLine);
			reader.ReadString("BaseFloorName", ref baseFloorName);
			reader.ReadInt32("CutTypeLeft", ref cutTypeLeft);
			reader.ReadInt32("CutTypeRight", ref cutTypeRight);
			reader.ReadDouble("CutAngleLeft", ref cutAngleLeft);
			reader.ReadDouble("CutAngleRight", ref cutAngleRight);
			reader.ReadDouble("CutLeftOfUpper", ref cutLeftOfUpper);
			reader.ReadDouble("CutLeftOfLower", ref cutLeftOfLower);
			reader.ReadDouble("CutRightOfUpper", ref cutRightOfUpper);
			reader.ReadDouble("CutRightOfLower", ref cutRightOfLower);
		}
		public override void Write(Tools.DictionaryWriter writer)
		{
			base.Write(writer);
			// Keys and value types must match Read one for one: Paint, for instance, is written as
			// Int16 and read back into a short.
			writer.WritePoint("BasePoint", basePoint);
			writer.WriteVector("Vector", vector);
			writer.WriteVector("YVector", yVector);
			writer.WriteInt16("PenColor", penColor);
			writer.WriteInt16("PenWidth", penWidth);
			writer.WriteInt16("PenPattern", penPattern);
			writer.WriteInt16("Paint", (short)paint);
			writer.WriteDouble("Depth", depth);
			writer.WriteDouble("HeightA", heightA);
			writer.WriteDouble("HeightB", heightB);
			writer.WriteDouble("HeightLip", heightLip);
			writer.WriteDouble("ThicknessA", thicknessA);
			writer.WriteDouble("ThicknessB", thicknessB);
			writer.WriteDouble("UnitWeight", unitWeight);
			writer.WriteBoolean("HaveBrokenLine", haveBrokenLine);
			writer.WriteString("BaseFloorName", baseFloorName);
			writer.WriteInt32("CutTypeLeft", cutTypeLeft);
			writer.WriteInt32("CutTypeRight", cutTypeRight);
			writer.WriteDouble("CutAngleLeft", cutAngleLeft);
			writer.WriteDouble("CutAngleRight", cutAngleRight);
			writer.WriteDouble("CutLeftOfUpper", cutLeftOfUpper);
			writer.WriteDouble("CutLeftOfLower", cutLeftOfLower);
			writer.WriteDouble("CutRightOfUpper", cutRightOfUpper);
			writer.WriteDouble("CutRightOfLower", cutRightOfLower);
		}

		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// When the base gives no draw entity, no primitive is built and null is returned.
			ValleLia.Drawing.DrawEntity ret = CreateBasicDrawEntity(drawingSurface);
			if (ret == null) return null;
			// CreatePrimitive is called anew here and in shading, GetBoundingBox and GetPrimitive.
			// Nothing is cached, so every result reflects the current fields.
			CreatePrimitive().AddDrawItemsToDrawEntity(ret, drawingSurface);
			return ret;
		}
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			ValleLia.Shading.ShadingEntity ret = CreateBasicShadingEntity(shadingDocument);
			if (ret == null) return null;
			// As with drawing, a new primitive adds its shading items using the document's
			// settings.
			CreatePrimitive().AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
			return ret;
		}
		public override Box GetBoundingBox()
		{
			// The box is measured on a newly built primitive, so each call costs as much as
			// building one.
			return CreatePrimitive().GetBoundingBox();
		}
		/// <summary>移動</summary>
		public virtual void Move(MoveArg arg)
		{
			// Backup is called even for a zero move vector, because Move doesn't go through Set.
			Backup();
			basePoint += arg.MoveVector;
		}
		/// <summary>回転: about arg.BasePoint, the axes turning with the member</summary>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			// The base point is shifted so arg.BasePoint is the origin, turned, and shifted back.
			// vector and yVector only turn: as directions they take no shift, and Normal follows
			// from them.
			basePoint = (basePoint - arg.BasePoint) * arg.RotateMatrix + arg.BasePoint;
			vector *= arg.RotateMatrix;
			yVector *= arg.RotateMatrix;
		}
		#region IConvertibleSteel (the type change command)
		public Math.Point GetNormal() { return Normal; }
		public Math.Point GetVector() { return Vector; }
		/// <summary>YVector follows as normal x vector, as SteelOfLType sets it.</summary>
		public void SetNormalAndVector(Math.Point normal, Math.Point vector)
		{
			// Vector is set first so that YVector = normal × vector uses the new vector. With
			// normal (0,0,1) and vector (1,0,0), YVector becomes (0,1,0) and Normal reads back
			// (1,0,0) × (0,1,0) = (0,0,1). Each of the two setters may call Backup.
			Vector = vector;
			YVector = Math.Point.Cross(normal, vector);
		}
		public Math.Point GetBasePoint() { return BasePoint; }
		public void SetBasePoint(Math.Point value) { BasePoint = value; }
		public double GetDepth() { return Depth; }
		public void SetDepth(double value) { Depth = value; }
		public string GetBaseFloorName() { return BaseFloorName; }
		public void SetBaseFloorName(string value) { BaseFloorName = value; }
		public bool GetHaveBrokenLine() { return HaveBrokenLine; }
		public void SetHaveBrokenLine(bool value) { HaveBrokenLine = value; }
		public void SetHeightA(double value) { HeightA = value; }
		public void SetHeightB(double value) { HeightB = value; }
		/// <summary>
		/// SetDepthC and SetDepthD write ThicknessA and ThicknessB.
		/// </summary>
		public void SetDepthC(double value) { ThicknessA = value; }
		public void SetDepthD(double value) { ThicknessB = value; }
		public void SetUnitWeight(double value) { UnitWeight = value; }
		public Tools.SteelSizeTable.Item GetSteelSizeTableItem()
		{
			Tools.SteelSizeTable.Item item = new Tools.SteelSizeTable.Item();
			// HeightLip and Depth are not carried into the table item.
			item.H = heightA; item.B = heightB; item.T1 = thicknessA; item.T2 = thicknessB; item.Kg = unitWeight;
			return item;
		}
		/// <summary>The primitive built from the present values; changes made through it are not kept.</summary>
		public IPrimitive GetPrimitive() { return CreatePrimitive(); }
		#endregion

		public override Math.Point GetInterferenceNormal()
		{
			// Interference uses the member's own axes unchanged.
			return Normal;
		}
		public override Math.Point GetInterferenceVector()
		{
			return Vector;
		}
	}
}
