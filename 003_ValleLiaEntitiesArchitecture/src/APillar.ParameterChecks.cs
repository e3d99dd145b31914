/*
 * Checks a pillar's dimensions, lists the parameter and property IDs it exposes and the measure
 * points for its shape, and builds the drawing for it. CheckParameters tests each size against a
 * floor of 0.01, and the thickness fields are checked only for the shapes that use them. Both ID
 * lists extend the base class's list. CreateDrawEntity turns primitives into draw items, first
 * adding outlines for any part cut by a clip plane, then adding the normal shape.
 */
using System.Collections.Specialized;
using System;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 柱クラス
	/// </summary>
	public partial class APillar: ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IModifyRadiusOfCircle, IModifyOnPlane, IModifyAngle, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		/// <summary>
		/// 設定が入力可能な状態にあるか調べます
		/// </summary>
		/// <param name="errs">エラー メッセージの文字列が出力されます</param>
		/// <returns>完全である場合 true</returns>
		public override bool CheckParameters(StringCollection errs)
		{
			// Every failing check is still run, so one call gathers all the messages; for example,
			// Width 0.005 and Depth 0 together add two messages and return false.
			bool retValue = true;
			if (this.Width < 0.01)
			{
				retValue = false;
				// errs may be null, in which case only the result is computed. A cylinder's Width
				// is reported with the diameter message, and other shapes use the width message.
				if (errs != null)
					if (this.Type == APillar.PillarType.Cylinder)
						errs.Add("径に0以下の数値は指定できません");
					else
						errs.Add("横に0以下の数値は指定できません");
			}
			if (this.Height < 0.01)
			{
				retValue = false;
				errs?.Add("縦に0以下の数値は指定できません");
			}
			if (this.Depth < 0.01)
			{
				retValue = false;
				errs?.Add("高さに0以下の数値は指定できません");
			}
			// Web and flange thickness apply only to HType, and plate thickness only to OType.
			// Other types skip these checks.
			if (this.Type == APillar.PillarType.HType)
			{
				if (this.WebThickness < 0.01)
				{
					retValue = false;
					errs?.Add("ウェブ厚t1に0以下の数値は指定できません");
				}
				if (this.FlangeThickness < 0.01)
				{
					retValue = false;
					errs?.Add("フランジ厚t2に0以下の数値は指定できません");
				}
			}
			else if (this.Type == APillar.PillarType.OType)
			{
				if (this.Thickness < 0.01)
				{
					retValue = false;
					errs?.Add("板厚に0以下の数値は指定できません");
				}
			}
			// The cover thickness is validated only when the resist cover is enabled.
			if (this.IsResistCover)
			{
				if (this.ResistCoverThickness < 0.01)
				{
					retValue = false;
					errs?.Add("耐火被覆の厚みに０以下の数値は指定できません");
				}
			}
			// Keeps this object reachable until the checks have finished.
			System.GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
		/// 入力パラメータ リンクに相当する ID をすべて取り出します
		/// </summary>
		/// <returns>ID の StringCollection</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The base class's IDs come first, and the pillar's design, route, geometry, display
			// and size-string IDs are appended after them.
			StringCollection retValue = base.GetParameterNamesOfParameterLink();
			retValue.Add("Design.PenColor");
			retValue.Add("Design.PenWidth");
			retValue.Add("Design.PenPattern");
			retValue.Add("Design.HatchStyleType");
			retValue.Add("Design.HatchPitch");
			retValue.Add("Design.HatchWidth");
			retValue.Add("Design.Paint");
			retValue.Add("Design.CGColor");

			retValue.Add("Route.PillarType");
			retValue.Add("Route.HeightSize");
			retValue.Add("Route.Width");
			retValue.Add("Route.Diameter");
			retValue.Add("Route.Depth");
			retValue.Add("Route.OffsetOfWidth");
			retValue.Add("Route.OffsetOfHeight");
			retValue.Add("Route.CutAngle");
			retValue.Add("Route.WebThickness");
			retValue.Add("Route.FlangeThickness");
			retValue.Add("Route.BottomHeight");
			retValue.Add("Route.BaseFloorName");
			retValue.Add("Route.BoardThickness");
			retValue.Add("Geometry.BasePoint");
			retValue.Add("Display.HaveBrokenLine");
			retValue.Add("Display.ThicknessBrokenLine");
			retValue.Add("FormatedString.FormatedSize");
			System.GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
		/// 指定メソッドへ入力可能な値を配列で取得します
		/// </summary>
		/// <returns>入力可能な値を配列で</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// This list holds everything the link list has, plus Geometry.StartPoint,
			// Geometry.EndPoint and the ResistCover entries.
			StringCollection retValue= base.GetPropertyIDs(arg);
			retValue.Add("Design.PenColor");
			retValue.Add("Design.PenWidth");
			retValue.Add("Design.PenPattern");
			retValue.Add("Design.HatchStyleType");
			retValue.Add("Design.HatchPitch");
			retValue.Add("Design.HatchWidth");
			retValue.Add("Design.Paint");
			retValue.Add("Design.CGColor");
			
			retValue.Add("Route.PillarType");
			retValue.Add("Route.HeightSize");
			retValue.Add("Route.Width");
			retValue.Add("Route.Diameter");
			retValue.Add("Route.Depth");
			retValue.Add("Route.OffsetOfWidth");
			retValue.Add("Route.OffsetOfHeight");
			retValue.Add("Route.CutAngle");
			retValue.Add("Route.WebThickness");
			retValue.Add("Route.FlangeThickness");
			retValue.Add("Route.BottomHeight");
			retValue.Add("Route.BaseFloorName");
			retValue.Add("Route.BoardThickness");
			retValue.Add("Geometry.BasePoint");
			retValue.Add("Geometry.StartPoint");
			retValue.Add("Geometry.EndPoint");
			retValue.Add("Display.HaveBrokenLine");
			retValue.Add("Display.ThicknessBrokenLine");
			retValue.Add("ResistCover.ResistCover");
			retValue.Add("ResistCover.CoverShape");
			retValue.Add("ResistCover.CoverThickness");
			retValue.Add("ResistCover.NonShowCover");
			retValue.Add("ResistCover.CoverColor");
			retValue.Add("ResistCover.CoverWidth");
			retValue.Add("ResistCover.CoverPattern");
			retValue.Add("ResistCover.CoverHatchStyleType");
			retValue.Add("ResistCover.CoverHatchPitch");
			retValue.Add("ResistCover.CoverHatchWidth");
			retValue.Add("ResistCover.CoverPaint");
			retValue.Add("FormatedString.FormatedSize");
			System.GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
		/// 引数 arg によって指定された編集形態で値を取得するメジャー項目の ID を StringCollection で返します。
		/// </summary>
		/// <returns>値を取得するメジャー項目の ID</returns>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			StringCollection retValue = new StringCollection();

			// A cylinder has a single center measure. Every other shape gets four corner measures,
			// in the order right-bottom, right-top, left-top, left-bottom.
			if (this.Type == APillar.PillarType.Cylinder)
				retValue.Add("Line.OnLineCenter");
			else
			{
				retValue.Add("Line.OnLineRightBottom");
				retValue.Add("Line.OnLineRightTop");
				retValue.Add("Line.OnLineLeftTop");
				retValue.Add("Line.OnLineLeftBottom");
			}
			System.GC.KeepAlive(this);
			return retValue;
		}

		/// <summary>
		/// 図形要素の ID を一時的に別の値に置き換えます。
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
			// The resist cover setting receives the ID replacement only for HType and OType, and
			// it is skipped when null.
			if (this.Type == APillar.PillarType.HType || this.Type == APillar.PillarType.OType)
			{
				this.resistCoverSetting?.ReplacedEntityID(info);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// DrawEntity を作成します
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			var drawEntity = CreateBasicDrawEntity(drawingSurface);
			// A null basic draw entity ends the call with null, so no primitives are built.
			if (drawEntity == null)
				return null;

			bool clipped = false;
			// The clipped flag is set by this call and decides whether the clip-section outlines
			// below are drawn.
			PrimitiveList primitives = this.GetPrimitives(drawingSurface, true, !drawEntity.TemporaryColor, ref clipped);

			// Stays an empty Color unless CheckMode is on.
			System.Drawing.Color checkColor = new System.Drawing.Color
			{
			};
			if (this.CheckMode)
				checkColor = this.GetDisplayCheckColor();

			// クリップ面で切られた箇所に表示する実線・破線
			if (clipped && this.IsShowClipped(drawingSurface))
			{
				EnvelopeData clippedEnvelopeData = null;
				clippedEnvelopeData = this.GetEnvelopeData(drawingSurface, false);
				clippedEnvelopeData?.Transform(drawingSurface, false);
				// Primitives are fetched again with false and then cloned, so the shared fixed pen
				// color and the hidden-line exemption do not change the primitives drawn below.
				foreach (var pri in this.GetPrimitives(drawingSurface, false))
				{
					var clipPri = pri.Clone();
					clipPri.HL_NoneHiddenLine = true;
					clipPri.SetPenColor((short)1000);
					clipPri.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, clippedEnvelopeData);
				}
			}

			EnvelopeData envelopeData = null;
			// Envelope data is built only when hidden-line processing is not yet finished.
			// Otherwise null is passed to every primitive.
			if (!drawEntity.FinishedHiddenLine)
			{
				envelopeData = GetEnvelopeData(drawingSurface, !drawEntity.TemporaryColor);
				envelopeData?.Transform(drawingSurface, false);
			}
			if (primitives != null && (primitives.Count > 0))
			{
				foreach (var pri in primitives)
				{
					// In drawings comparison, unpainted primitives get a white background.
					// Primitives that already have paint keep it.
					if (this.DrawingsComparison)
						if (pri.Paint == PaintFlags.Nopaint)
							pri.Paint = PaintFlags.WhiteBackground;
					// In check mode, the check color replaces each primitive's pen color.
					if (this.CheckMode)
						pri.SetPenColor(checkColor);

					pri.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, envelopeData);
				}
			}
			System.GC.KeepAlive(this);
			return drawEntity;
		}
	}
}
