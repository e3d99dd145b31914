/*
 * Holds the validation, property-name lists, measurement IDs, ID-replacement handling and
 * drawing-entity construction for ABeam. CheckParameters runs every dimensional rule in turn and
 * gathers all failures instead of stopping at the first. GetParameterNamesOfParameterLink and
 * GetPropertyIDs extend the base class's name list, and the entries they add depend on the current
 * beam type and shape. CreateDrawEntity starts from CreateBasicDrawEntity, optionally prepares
 * envelope data for hidden-line handling, and adds a clipped overlay plus the main primitive list
 * to the entity.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Specialized;
using System.Drawing;
using EC = ValleLia.Entities.Architecture;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 梁
    /// </summary>
    public partial class ABeam : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure
                       , IModifyOnAxis, IModifyAngle, IModifyTilt, IRoute, IRouteInfomation
                       , IFrameRoute, IFrameArcRoute, IBaseFloorName, IBeamPenetrationAreaTarget
                       , IBeamNumber, IBeamUnderDistance, IFireCompartmentArchitecture
    {
        #region プロパティ値チェック


        /// <summary>
        /// プロパティ値が適切かどうかチェック
        /// </summary>
        /// <param name="errs">エラーの詳細を格納する</param>
        /// <returns>OKの場合は true</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            // The flag only ever goes from true to false, so every check below still runs after a
            // failure and each message is collected; errs may be null, in which case only the
            // boolean result is produced.
            bool ok = true;
            // The threshold is 0.01 rather than 0, so any value below it fails, including small
            // positives such as 0.005.
            if (this.Length < 0.01) { ok = false; if (errs != null) { errs.Add("長さに0以下の数値は指定できません"); } }
            if (this.BreadthOfBeam < 0.01) { ok = false; if (errs != null) { errs.Add("梁幅に0以下の数値は指定できません"); } }
            if (this.BackOfBeam < 0.01) { ok = false; if (errs != null) { errs.Add("梁成に0以下の数値は指定できません"); } }
            // End 1 rules apply only when that end has a haunch style other than None; with None,
            // its haunch fields are ignored here except in the total-length check further down.
            if (this.HaunchStyle1 != HaunchStyle.None)
            {
                if (this.HaunchLength1 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の長さに0以下の数値は指定できません"); } }
                if (this.Back1 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の梁成に0以下の数値は指定できません"); } }
                // The end depth must be at least the main depth; for example, BackOfBeam 600 with
                // Back1 550 fails.
                if (this.Back1 < this.BackOfBeam) { ok = false; if (errs != null) { errs.Add("端部の梁成と梁成の関係は、端部の梁成が梁成以上である必要があります"); } }
                // Breadth rules apply only to the LevelHaunch and LevelDrop styles, since these
                // are the styles that use a separate end breadth.
                if (this.HaunchStyle1 == HaunchStyle.LevelHaunch || this.HaunchStyle1 == HaunchStyle.LevelDrop)
                {
                    if (this.Breadth1 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の梁幅に0以下の数値は指定できません"); } }
                    // The end breadth must cover the main breadth plus the offset on both sides.
                    // For example, BreadthOfBeam 300 with OffsetOfBreadth1 -50 gives v = 100 and w
                    // = 400, so Breadth1 must be at least 400. Abs makes the sign of the offset
                    // irrelevant.
                    double v = System.Math.Abs(this.OffsetOfBreadth1) * 2;
                    double w = this.BreadthOfBeam + v;
                    if (this.Breadth1 < w) { ok = false; if (errs != null) { errs.Add("端部の梁幅と梁幅の関係は、端部の梁幅が梁幅以上であり、さらに端部が梁の内側に食い込まないようにする必要があります"); } }
                }
                // For H-type shapes these rules enforce 0 ≤ HaunchStraightLength1 ≤ HaunchLength1.
                if (this.IsShapeHType())
                {
                    if (this.HaunchStraightLength1 < 0) { ok = false; if (errs != null) { errs.Add("端部のハンチ直部長さに0未満の数値は指定できません"); } }
                    if (this.HaunchLength1 < this.HaunchStraightLength1) { ok = false; if (errs != null) { errs.Add("端部のハンチ長さと端部のハンチ直部長さの関係は、端部のハンチ長さが端部のハンチ直部長さ以上である必要があります"); } }
                    // With LevelHaunch the chain becomes HaunchStraightLength1 ≤
                    // LevelHaunchLength1 ≤ HaunchLength1. The straight length may be 0, because
                    // these checks use < 0 and not < 0.01.
                    if (this.HaunchStyle1 == HaunchStyle.LevelHaunch)
                    {
                        if (this.LevelHaunchLength1 < 0) { ok = false; if (errs != null) { errs.Add("端部の水平ハンチ長さに0未満の数値は指定できません"); } }
                        if (this.HaunchLength1 < this.LevelHaunchLength1) { ok = false; if (errs != null) { errs.Add("端部のハンチ長さと端部の水平ハンチ長さの関係は、端部のハンチ長さが端部の水平ハンチ長さ以上である必要があります"); } }
                        if (this.LevelHaunchLength1 < this.HaunchStraightLength1) { ok = false; if (errs != null) { errs.Add("端部の水平ハンチ長さと端部のハンチ直部長さの関係は、端部の水平ハンチ長さが端部のハンチ直部長さ以上である必要があります"); } }
                    }
                }
            }
            // Mirrors the end 1 rules for end 2 and uses the same message texts, so the messages
            // alone do not show which end failed.
            if (this.HaunchStyle2 != HaunchStyle.None)
            {
                if (this.HaunchLength2 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の長さに0以下の数値は指定できません"); } }
                if (this.Back2 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の梁成に0以下の数値は指定できません"); } }
                if (this.Back2 < this.BackOfBeam) { ok = false; if (errs != null) { errs.Add("端部の梁成と梁成の関係は、端部の梁成が梁成以上である必要があります"); } }
                if (this.HaunchStyle2 == HaunchStyle.LevelHaunch || this.HaunchStyle2 == HaunchStyle.LevelDrop)
                {
                    if (this.Breadth2 < 0.01) { ok = false; if (errs != null) { errs.Add("端部の梁幅に0以下の数値は指定できません"); } }
                    double v = System.Math.Abs(this.OffsetOfBreadth2) * 2;
                    double w = this.BreadthOfBeam + v;
                    if (this.Breadth2 < w) { ok = false; if (errs != null) { errs.Add("端部の梁幅と梁幅の関係は、端部の梁幅が梁幅以上であり、さらに端部が梁の内側に食い込まないようにする必要があります"); } }
                }
                if (this.IsShapeHType())
                {
                    if (this.HaunchStraightLength2 < 0) { ok = false; if (errs != null) { errs.Add("端部のハンチ直部長さに0未満の数値は指定できません"); } }
                    if (this.HaunchLength2 < this.HaunchStraightLength2) { ok = false; if (errs != null) { errs.Add("端部のハンチ長さと端部のハンチ直部長さの関係は、端部のハンチ長さが端部のハンチ直部長さ以上である必要があります"); } }
                    if (this.HaunchStyle2 == HaunchStyle.LevelHaunch)
                    {
                        if (this.LevelHaunchLength2 < 0) { ok = false; if (errs != null) { errs.Add("端部の水平ハンチ長さに0未満の数値は指定できません"); } }
                        if (this.HaunchLength2 < this.LevelHaunchLength2) { ok = false; if (errs != null) { errs.Add("端部のハンチ長さと端部の水平ハンチ長さの関係は、端部のハンチ長さが端部の水平ハンチ長さ以上である必要があります"); } }
                        if (this.LevelHaunchLength2 < this.HaunchStraightLength2) { ok = false; if (errs != null) { errs.Add("端部の水平ハンチ長さと端部のハンチ直部長さの関係は、端部の水平ハンチ長さが端部のハンチ直部長さ以上である必要があります"); } }
                    }
                }
            }
            // Both haunch lengths are summed whatever their styles. For example, 500 + 600 = 1100
            // against a Length of 1000 fails. The style check only selects the message wording:
            // the two-end text when both ends are set, and the single-end text otherwise.
            double length = this.HaunchLength1 + this.HaunchLength2;
            if (length > this.Length)
            {
                ok = false;
                if (errs != null)
                {
                    if (this.HaunchStyle1 != HaunchStyle.None && this.HaunchStyle2 != HaunchStyle.None)
                        errs.Add("梁の長さと両端の端部長さの関係は、梁の長さが両端の端部長さ以上である必要があります");
                    else
                        errs.Add("梁の長さと端部長さの関係は、梁の長さが端部長さ以上である必要があります");
                }
            }
            // Web and flange thickness are required only when Type is HType.
            if (this.Type == BeamType.HType)
            {
                if (this.WebThickness < 0.01) { ok = false; if (errs != null) { errs.Add("ウェブ厚t1に0以下の数値は指定できません"); } }
                if (this.FlangeThickness < 0.01) { ok = false; if (errs != null) { errs.Add("フランジ厚t2に0以下の数値は指定できません"); } }
            }
            // The allowed range is -85 to 85 inclusive, so exactly 85.0 passes and 85.1 fails;
            // each end adds at most one angle message.
            if (this.CutAngle1 > 85.0)
            {
                ok = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に85より大きい数値は指定できません");
                }
            }
            else if (this.CutAngle1 < -85.0)
            {
                ok = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に-85より小さい数値は指定できません");
                }
            }
            if (this.CutAngle2 > 85.0)
            {
                ok = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に85より大きい数値は指定できません");
                }
            }
            else if (this.CutAngle2 < -85.0)
            {
                ok = false;
                if (errs != null)
                {
                    errs.Add("傾き角度に-85より小さい数値は指定できません");
                }
            }
            // This thickness is checked for every beam type, whether or not any other cover
            // setting is in use.
            if (this.ResistCoverThickness < 0.01) { ok = false; if (errs != null) { errs.Add("耐火被覆の厚みに０以下の数値は指定できません"); } }

            // Keeps this instance reachable until this point, as GC.KeepAlive guarantees; the same
            // call ends each method in this class.
            GC.KeepAlive(this);
            return ok;
        }
        #endregion プロパティ値チェック

        #region パラメータ値連動
        /// <summary>
        /// パラメータ値連動での値参照が許されているプロパティ名を取得する
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Starts from the base class's list and appends the names this class adds to it.
            StringCollection pNames = base.GetParameterNamesOfParameterLink();

            pNames.Add("Design.PenColor");
            pNames.Add("Design.PenWidth");
            pNames.Add("Design.PenPattern");
            pNames.Add("Design.HatchStyleType");
            pNames.Add("Design.HatchPitch");
            pNames.Add("Design.HatchWidth");
            pNames.Add("Design.Paint");
            pNames.Add("Design.CGColor");
            pNames.Add("Route.BeamType");
            // The H-type size entry appears only for H-type beams, and the haunch style entries
            // switch to their HType variants, so the list depends on the type at the time of the
            // call.
            if (this.type == BeamType.HType) { pNames.Add("Route.BeamHTypeSize"); }
            pNames.Add("Route.BreadthOfBeam");
            pNames.Add("Route.BackOfBeam");
            pNames.Add("Route.Length");
            pNames.Add("Route.OffsetOfBack");
            pNames.Add("Route.OffsetOfArc");
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStyle1HType"); } else { pNames.Add("Route.HaunchStyle1"); }
            pNames.Add("Route.HaunchLength1");
            pNames.Add("Route.Breadth1");
            pNames.Add("Route.OffsetOfBreadth1");
            pNames.Add("Route.Back1");
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStyle2HType"); } else { pNames.Add("Route.HaunchStyle2"); }
            pNames.Add("Route.HaunchLength2");
            pNames.Add("Route.Breadth2");
            pNames.Add("Route.OffsetOfBreadth2");
            pNames.Add("Route.Back2");
            pNames.Add("Route.CutAngle1");
            pNames.Add("Route.CutAngle2");
            pNames.Add("Route.WebThickness");
            pNames.Add("Route.FlangeThickness");
            pNames.Add("Route.TopHeight");
            pNames.Add("Route.BottomHeightOfBeam");
            pNames.Add("Route.BaseFloorName");
            pNames.Add("Route.DistanceUnderBeam");
            pNames.Add("Route.DistanceUnderBeamAuto");
            pNames.Add("Route.SearchFloorName");
            pNames.Add("Geometry.BasePoint");
            pNames.Add("Display.HaveBrokenLine");
            pNames.Add("FormatedString.FormatedSize");
            GC.KeepAlive(this);
            return pNames;
        }

        #endregion パラメータ値連動

        #region プロパティプラグイン
        /// <summary>
        /// プロパティプラグインでのプロパティ設定が許されているプロパティ名を取得する
        /// </summary>
        /// <returns>取得された文字列コレクション</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Starts from the base list; this list adds more names than the parameter-link list,
            // such as beam number codes, start and end points, and the cover entries.
            StringCollection pNames = base.GetPropertyIDs(arg);

            pNames.Add("Design.PenColor");
            pNames.Add("Design.PenWidth");
            pNames.Add("Design.PenPattern");
            pNames.Add("Design.HatchStyleType");
            pNames.Add("Design.HatchPitch");
            pNames.Add("Design.HatchWidth");
            pNames.Add("Design.Paint");
            pNames.Add("Design.CGColor");

            pNames.Add("BeamNumber.BeamNumberCode");
            pNames.Add("BeamNumber.BeamNumberSubCode");

            pNames.Add("Route.BeamType");
            if (this.type == BeamType.HType) { pNames.Add("Route.BeamHTypeSize"); }
            pNames.Add("Route.BreadthOfBeam");
            pNames.Add("Route.BackOfBeam");
            pNames.Add("Route.Length");
            pNames.Add("Route.OffsetOfBack");
            pNames.Add("Route.OffsetOfArc");
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStyle1HType"); } else { pNames.Add("Route.HaunchStyle1"); }
            pNames.Add("Route.HaunchLength1");
            // The haunch straight lengths are offered only for H-type beams, matching the H-type
            // rules in CheckParameters.
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStraightLength1"); }
            pNames.Add("Route.Breadth1");
            pNames.Add("Route.OffsetOfBreadth1");
            if (this.type == BeamType.HType && this.HaunchStyle1 == HaunchStyle.LevelHaunch) { pNames.Add("Route.LevelHaunchLength1"); }
            pNames.Add("Route.Back1");
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStyle2HType"); } else { pNames.Add("Route.HaunchStyle2"); }
            pNames.Add("Route.HaunchLength2");
            if (this.type == BeamType.HType) { pNames.Add("Route.HaunchStraightLength2"); }
            pNames.Add("Route.Breadth2");
            pNames.Add("Route.OffsetOfBreadth2");
            if (this.type == BeamType.HType && this.HaunchStyle2 == HaunchStyle.LevelHaunch) { pNames.Add("Route.LevelHaunchLength2"); }
            pNames.Add("Route.Back2");
            pNames.Add("Route.CutAngle1");
            pNames.Add("Route.CutAngle2");
            pNames.Add("Route.WebThickness");
            pNames.Add("Route.FlangeThickness");
            pNames.Add("Route.TopHeight");
            // Separate upper and lower top heights are listed only for shapes that are sloped and
            // not arcs.
            if (!this.IsShapeArc() && this.IsShapeSloped())
            {
                pNames.Add("Route.TopHeightUpper");
                pNames.Add("Route.TopHeightLower");
            }
            pNames.Add("Route.BottomHeightOfBeam");
            // Arc shapes get only the single BottomHeightOfBeam entry. Sloped shapes get upper and
            // lower values, plus bottommost values when haunched. Non-sloped haunched shapes get
            // one bottommost value.
            if (!this.IsShapeArc())
            {
                if (this.IsShapeSloped())
                {
                    pNames.Add("Route.BottomHeightOfBeamUpper");
                    pNames.Add("Route.BottomHeightOfBeamLower");
                    if (this.IsShapeHaunch())
                    {
                        pNames.Add("Route.BottommostHeightOfBeamUpper");
                        pNames.Add("Route.BottommostHeightOfBeamLower");
                    }
                }
                else if (this.IsShapeHaunch())
                {
                    pNames.Add("Route.BottommostHeightOfBeam");
                }
            }
            pNames.Add("Route.BaseFloorName");
            pNames.Add("Route.DistanceUnderBeam");
            pNames.Add("Route.DistanceUnderBeamAuto");
            pNames.Add("Route.SearchFloorName");
            pNames.Add("Geometry.BasePoint");
            pNames.Add("Geometry.StartPoint");
            pNames.Add("Geometry.EndPoint");
            pNames.Add("Display.HaveBrokenLine");
            pNames.Add("ResistCover.ResistCover");
            pNames.Add("ResistCover.CoverShape");
            pNames.Add("ResistCover.CoverThickness");
            pNames.Add("ResistCover.NonShowCover");
            pNames.Add("ResistCover.CoverColor");
            pNames.Add("ResistCover.CoverWidth");
            pNames.Add("ResistCover.CoverPattern");
            pNames.Add("ResistCover.CoverHatchStyleType");
            pNames.Add("ResistCover.CoverHatchPitch");
            pNames.Add("ResistCover.CoverHatchWidth");
            pNames.Add("ResistCover.CoverPaint");
            pNames.Add("FormatedString.FormatedSize");
            GC.KeepAlive(this);
            return pNames;
        }

        #endregion プロパティプラグイン

        #region 計測点線

        public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            // Builds a new collection and does not add to a base list; each ID has the form
            // "Point.name" or "Line.name".
            StringCollection measureItems = new StringCollection();

            // An arc shape gives one point ID; every other shape gives four line IDs, covering the
            // top and bottom on both the lower and upper sides.
            if (this.IsShapeArc() == true)
            {
                measureItems.Add("Point." + "BasePoint");
            }
            else
            {
                measureItems.Add("Line." + "OnLineTopOfLower");
                measureItems.Add("Line." + "OnLineBottomOfLower");
                measureItems.Add("Line." + "OnLineTopOfUpper");
                measureItems.Add("Line." + "OnLineBottomOfUpper");
            }
            GC.KeepAlive(this);
            return measureItems;
        }

        #endregion 計測点線

        #region IDの置き換え
        /// <summary>
        /// IDが置き換えられた時の処理を実行する。
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // The base handling runs first. After that, only H-type shapes pass the replacement on
            // to resistCoverSetting, and only when that setting exists.
            base.ReplacedEntityID(info);

            if (this.IsShapeHType())
            {
                if (this.resistCoverSetting != null)
                {
                    this.resistCoverSetting.ReplacedEntityID(info);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion IDの置き換え

        /// <summary>
        /// DrawEntityの作成
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic entity ends the method with null, so callers must handle that result.
            DrawEntity de = this.CreateBasicDrawEntity(drawingSurface);
            if (de == null) { return null; }

            EnvelopeData eData = null;

            // Envelope data is built only when hidden-line processing has not already been
            // finished. Otherwise eData stays null and is passed as null to every primitive below.
            if (de.FinishedHiddenLine == false)
            {
                eData = this.GetEnvelopeData(drawingSurface, !de.TemporaryColor);
                if (eData != null)
                {
                    eData.Transform(drawingSurface, false);
                }
            }

            // Keeps the default Color unless CheckMode is on, and it is applied to primitives only
            // in that mode.
            Color checkColor = new Color();
            if (this.CheckMode == true)
            {
                checkColor = this.GetDisplayCheckColor();
            }

            bool clipped = false;
            // GetPrimitives reports through the ref flag whether clipping happened; that flag
            // decides whether the overlay below is drawn.
            PrimitiveList l = this.GetPrimitives(drawingSurface, true, false, !de.TemporaryColor, ref clipped);
            // When the shape was clipped and the surface shows clipped parts, a second primitive
            // set is drawn with its own envelope data, built with false as the second argument.
            if (clipped == true && this.IsShowClipped(drawingSurface) == true)
            {
                EnvelopeData eData2 = this.GetEnvelopeData(drawingSurface, false);
                if (eData2 != null)
                {
                    eData2.Transform(drawingSurface, false);
                }

                // Each primitive is cloned and the clone is marked HL_NoneHiddenLine with pen
                // color 1000 before it is added. This overlay is added to the entity before the
                // main primitives.
                foreach (Primitive p in this.GetPrimitives(drawingSurface, false))
                {
                    Primitive clone = p.Clone() as Primitive;
                    clone.HL_NoneHiddenLine = true;
                    clone.SetPenColor((short)1000);
                    clone.AddDrawItemsToDrawEntity(de, drawingSurface, eData2);
                }
            }

            // A null or empty list adds nothing, and the entity from CreateBasicDrawEntity is
            // returned with only what was added before this point.
            if (l != null && l.Count > 0)
            {
                foreach (Primitive p in l)
                {
                    // In DrawingsComparison mode, primitives with PaintFlags.None are switched to
                    // Paint; primitives that already have a paint setting keep it.
                    if (this.DrawingsComparison && p.Paint == ValleLia.Drawing.PaintFlags.None)
                    {
                        p.Paint = ValleLia.Drawing.PaintFlags.Paint;
                    }
                    if (this.CheckMode == true)
                    {
                        p.SetPenColor(checkColor);
                    }
                    p.AddDrawItemsToDrawEntity(de, drawingSurface, eData);
                }
            }
            GC.KeepAlive(this);
            return de;
        }

    }//class ABeam
}//namespace ValleLia.Entities.Architecture
