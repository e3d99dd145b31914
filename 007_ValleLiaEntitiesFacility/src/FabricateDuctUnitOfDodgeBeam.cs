/*
 * Captures the fabrication dimensions of a DodgeBeam duct piece and compares them between units.
 * The constructor reads widths and heights from the rectangles of the start and end chained items
 * and takes the remaining values from the DodgeBeam data. Offsets are measured in a frame built on
 * the start rectangle. Normarization then orders the two ends so that the larger end becomes the
 * start. IsEquals compares these fields within tolerance, and Clone builds an empty unit that Copy
 * fills.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Vt = ValleLia.Entities.FacilityPointArray.ValueIndex;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクト状図形の製作単位データのDodgeBeam用のクラス
	/// </summary>
	public partial class FabricateDuctUnitOfDodgeBeam : FabricateDuctUnit
	{
		/// <summary>
		/// An empty unit for Clone, which fills it by Copy.
		/// </summary>
		FabricateDuctUnitOfDodgeBeam()
		{
		}

		/// <summary>
		/// Start-side and end-side dimensions; Normarization may swap each start value with its end
		/// counterpart.
		/// </summary>
		private double startWidth;
		private double startHeight;
		private double startStraight;
		private double startCurveLength;
		private double startCurveOffsetZ;
		private double endWidth;
		private double endHeight;
		private double endStraight;
		private double endCurveLength;
		private double endCurveOffsetZ;
		/// <summary>
		/// Piece-wide values that SetParameter measures in the start rectangle's frame.
		/// </summary>
		private double length;
		private double passWidth;
		private double passHeight;
		private double passLength;
		private double endOffsetY;
		private double endOffsetZ;
		private double curvature;
		private bool curvatureMax;

		/// <summary>
		/// 初期化コンストラクター
		/// </summary>
		public FabricateDuctUnitOfDodgeBeam(DodgeBeam dodgeBeam)
			:base(dodgeBeam, true)
        {
			// SetParameter must run first, because Normarization only compares and swaps the
			// fields it fills.
			SetParameter(dodgeBeam);
			Normarization();
        }

		/// <summary>
		/// このデータと他のFabricateDuctUnitの型データが等しいかの判定
		/// </summary>
		/// <param name="unit"></param>
		/// <returns>true : 等しい</returns>
		public override bool IsEquals(FabricateDuctUnit unit)
		{
			// The base data is checked first; a unit of another type then fails at the cast below
			// even if that data matches.
			if (IsEqualsData(unit) == false)
				return (false);

			var ditem = unit as FabricateDuctUnitOfDodgeBeam;
			if (ditem == null)
				return (false);

			if (this.curvatureMax != ditem.curvatureMax)
				return false;

			if (Calc.IsNearValue(this.startWidth, ditem.startWidth) &&
				Calc.IsNearValue(this.startHeight, ditem.startHeight) &&
				Calc.IsNearValue(this.startStraight, ditem.startStraight) &&
				Calc.IsNearValue(this.startCurveLength, ditem.startCurveLength) &&
				Calc.IsNearValue(this.startCurveOffsetZ, ditem.startCurveOffsetZ) &&
				Calc.IsNearValue(this.endWidth, ditem.endWidth) &&
				Calc.IsNearValue(this.endHeight, ditem.endHeight) &&
				Calc.IsNearValue(this.endStraight, ditem.endStraight) &&
				Calc.IsNearValue(this.endCurveLength, ditem.endCurveLength) &&
				Calc.IsNearValue(this.endCurveOffsetZ, ditem.endCurveOffsetZ) &&
				Calc.IsNearValue(this.length, ditem.length) &&
				Calc.IsNearValue(this.passWidth, ditem.passWidth) &&
				Calc.IsNearValue(this.passHeight, ditem.passHeight) &&
				Calc.IsNearValue(this.passLength, ditem.passLength) &&
				Calc.IsNearValue(this.endOffsetY, ditem.endOffsetY) &&
				Calc.IsNearValue(this.endOffsetZ, ditem.endOffsetZ))
            {
				// curvatureMax is equal on both sides here, so curvature only matters when neither
				// unit uses the maximum; for example, both true with curvature 1 and 5 still
				// compare equal.
				if (curvatureMax == false && Calc.IsNearValue(this.curvature, ditem.curvature) == false)
                {
					GC.KeepAlive(this);
					return false;
				}
				return (true);
			}
			GC.KeepAlive(this);
			return (false);
		}

		/// <summary>
		/// ditemのデータを自クラスにコピーする
		/// </summary>
		/// <param name="ditem">コピー元FabricateDuctUnit</param>
		public override void Copy(FabricateDuctUnit ditem)
		{
			base.Copy(ditem);

			// When ditem is another FabricateDuctUnit type, only the base part is copied and these
			// fields keep their values.
			var item = ditem as FabricateDuctUnitOfDodgeBeam;
			if (item != null)
			{
				this.startWidth = item.startWidth;
				this.startHeight = item.startHeight;
				this.startStraight = item.startStraight;
				this.startCurveLength = item.startCurveLength;
				this.startCurveOffsetZ = item.startCurveOffsetZ;
				this.endWidth = item.endWidth;
				this.endHeight = item.endHeight;
				this.endStraight = item.endStraight;
				this.endCurveLength = item.endCurveLength;
				this.endCurveOffsetZ = item.endCurveOffsetZ;
				this.length = item.length;
				this.passWidth = item.passWidth;
				this.passHeight = item.passHeight;
				this.passLength = item.passLength;
				this.endOffsetY = item.endOffsetY;
				this.endOffsetZ = item.endOffsetZ;
				this.curvature = item.curvature;
				this.curvatureMax = item.curvatureMax;
			}
		}

		/// <summary>
		/// 自クラスの新たなインスタンスを生成し、データをコピーし、生成インスタンスを返す
		/// </summary>
		public override FabricateDuctUnit Clone()
		{
			// The parameterless constructor leaves every field at zero until Copy fills it from
			// this unit.
			var item = new FabricateDuctUnitOfDodgeBeam();
			item.Copy(this);
			return item;
		}

		/// <summary>
		/// データを設定する
		/// </summary>
		private void SetParameter(DodgeBeam dodgeBeam)
		{
			// Width, height and centre for each end come from the rectangles of the Start and End
			// chained items.
			Rectangle sr = dodgeBeam.get_ChainedItem(Vt.Start).GetRectangle(); // 始点のRectangle
			Rectangle er = dodgeBeam.get_ChainedItem(Vt.End).GetRectangle();   // 終点のRectangle

			// 始まり側
			this.startWidth = sr.Width;
			this.startHeight = sr.Height;
			this.startStraight = (double)dodgeBeam.get_Data(DodgeBeam.Index.StartStraight);
			this.startCurveLength = (double)dodgeBeam.get_Data(DodgeBeam.Index.StartCurveLength);

			// 終わり側
			this.endWidth = er.Width;
			this.endHeight = er.Height;
			this.endStraight = (double)dodgeBeam.get_Data(DodgeBeam.Index.EndStraight);
			this.endCurveLength = (double)dodgeBeam.get_Data(DodgeBeam.Index.EndCurveLength);

			// 貫通穴サイズ
			this.passWidth = (double)dodgeBeam.get_Data(DodgeBeam.Index.PassWidth);
			// A near-zero pass width or height falls back to the start rectangle, read before
			// Normarization, so it reflects the original start side even if the ends are swapped
			// later.
			if (Calc.IsNearZero(this.passWidth))
				this.passWidth = this.startWidth;
			this.passHeight = (double)dodgeBeam.get_Data(DodgeBeam.Index.PassHeight);
			if (Calc.IsNearZero(this.passHeight))
				this.passHeight = this.startHeight;

			// passLength is read from the Height entry of the data.
			this.passLength = (double)dodgeBeam.get_Data(DodgeBeam.Index.Height);

			// The frame is built on the start rectangle: length, endOffsetY and endOffsetZ are the
			// Valvavan of the centre difference with vz, vx and vy respectively.
			var vz = -sr.Normal;				// 直線部の方向
			var vy = sr.YVector;				// 始点側矩形のYベクトル
			var vx = Point.Cross(vy, vz).UnitVector();	// ベクトルXの計算

			// 直線部の寸法
			this.length = Point.Valvavan(er.Center - sr.Center, vz);	// 始点側と終点側の矩形中心の距離

			// 終点側矩形の始点側Z座標系でのY寸法
			this.endOffsetY = Point.Valvavan(er.Center - sr.Center, vx);

			// 終点側矩形の始点側Z座標系でのZ寸法
			this.endOffsetZ = Point.Valvavan(er.Center - sr.Center, vy);

			// 以下では矩形の中心はZ軸上にないものとした場合の高さを算出する

			// 始点と終点矩形底面中心点
			var sender = sr.Center - (vy * (sr.Height * 0.5));
			// Both bottom points step down half their own height along the start side's vy, so
			// ends of different heights are compared at their bottom faces.
			var ender = er.Center - (vy * (er.Height * 0.5));

			// 始点側の曲線側のオフセット値
			double ftzx = dodgeBeam.HightZ1;
			// endCurveOffsetZ adds HightZ1 to the Valvavan of the bottom-point difference with vy;
			// for example, HightZ1 of 100 and a difference giving 50 yield 150.
			this.startCurveOffsetZ = ftzx;

			// 始点側と終点側の曲線側のオフセット値の差
			this.endCurveOffsetZ = Point.Valvavan(ender - sender, vy) + ftzx;

			// curvature is stored even when curvatureMax is set, but IsEquals ignores it in that
			// case.
			this.curvature = (double)dodgeBeam.get_Data(DodgeBeam.Index.Curvature);
			this.curvatureMax = (bool)dodgeBeam.get_Data(DodgeBeam.Index.CurvatureMax);
		}

		/// <summary>
		/// 始点側と終点側が逆方向にしていた場合入れ替える
		/// </summary>
		private void Normarization()
        {
			bool reverse;
			// The first start/end pair that differs beyond tolerance decides, in the order width,
			// height, curve offset Z, curve length, straight; the ends are reversed when the start
			// value is smaller, so startWidth 200 and endWidth 300 swap and the start becomes 300.
			if (Calc.IsNearValue(this.startWidth, this.endWidth) == false)
			{
				reverse = this.startWidth < this.endWidth;
			}
			else if (Calc.IsNearValue(this.startHeight, this.endHeight) == false)
			{
				reverse = this.startHeight < this.endHeight;
			}
			else if (Calc.IsNearValue(this.startCurveOffsetZ, this.endCurveOffsetZ) == false)
			{
				reverse = this.startCurveOffsetZ < this.endCurveOffsetZ;
			}
			else if (Calc.IsNearValue(this.startCurveLength, this.endCurveLength) == false)
			{
				reverse = this.startCurveLength < this.endCurveLength;
			}
			else if (Calc.IsNearValue(this.startStraight, this.endStraight) == false)
			{
				reverse = this.startStraight < this.endStraight;
			}
			else
			{
				// All five pairs match, so neither end is preferred and the order is left as read.
				return;
			}

			if (reverse)
            {
				// Five pairs are swapped; endOffsetZ is negated rather than recomputed, and
				// length, the pass sizes, endOffsetY and curvature stay as SetParameter set them.
				Calc.Swap(ref this.startWidth, ref this.endWidth);
				Calc.Swap(ref this.startHeight, ref this.endHeight);
				Calc.Swap(ref this.startStraight, ref this.endStraight);
				Calc.Swap(ref this.startCurveLength, ref this.endCurveLength);
				Calc.Swap(ref this.startCurveOffsetZ, ref this.endCurveOffsetZ);
				this.endOffsetZ *= -1;
			}
		}
	}
}
