/*
 * Models a two-port duct elbow whose shape lives in a four-slot data list (slot 0 type code, slot
 * 1 curvature ratio, slot 2 offset also used as neck length, slot 3 inner radius) and in chained
 * ports numbered 1 and 2. SetChainedItem rebuilds both ports from an incoming pair, pushing them
 * out along their vectors by lengths taken from the curvature ratio and the bend angle, and may
 * raise slot 1 to keep a minimum port spacing. Drawing runs from GetPrimitives through
 * GetPrimitivesElbow into real-size, paper-symbol or vertical-symbol builders that read the same
 * slots and ports. GetParameter and SetParameter map property names onto slots, port sizes and
 * heights, swapping the *_Flow names by flow direction. CEQ import and export, persistence,
 * aggregation and fabrication output translate the same slots and ports into their own formats.
 */
namespace ValleLia.Entities.Facility;

using System;
using System.Collections.Generic;
using System.Text;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using App = ValleLia.Application;
using System.Collections.Specialized;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

/// <summary>
/// 消音エルボ
/// </summary>
[Serializable]
public class SilentElbow : DuctParts, IDordeNoExport
{
    //-------------------------------------------------------------------------

    /// <summary>
    /// 消音エルボの形状種別
    /// </summary>
    public enum ElbowType
    {
        /// <summary>
        /// 丸形
        /// </summary>
        Circle = 0,

        /// <summary>
        /// 角形
        /// </summary>
        Rectangle = 1
    }


    /// <summary>
    /// Does nothing itself; the data slots are filled later by InitializeData or Read, and Clone
    /// fills a new instance through Copy.
    /// </summary>
    public SilentElbow()
    {
    }


    /// <summary>
    /// 消音エルボのダクトパラメータを更に設定する
    /// </summary>
    /// <param name="item">CEQ配管項目</param>
    /// <returns>設定処理の特別処理の有無</returns>
    public static bool CEQDuct_SetParameter(CEQItem item)
    {
        // ceqDuctItem is the same object as item.Duct, so writes through either name land on one
        // duct record.
        var ceqDuctItem = item.Duct;
        // Stays false unless one of the three handled codes below matches.
        var result = false;

        // Codes 0107 and 0113 read the rectangular shape keys WA, WB, HA, HB, LA and LB; 1102
        // reads the round keys DA and LA; any other code returns false and leaves the item as it
        // was.
        if (item.BECode == "0107" ||
            item.BECode == "0113")
        {
            result = true;

            // The two rectangular codes differ only in the type code written: 0107 gives RL and
            // 0113 gives SL, which GetCEQFormat later turns back into its attribute code.
            if (item.BECode == "0107")
            {
                item.Duct.Parameters.set_Item("SilentElbowType", "RL");
            }
            else if (item.BECode == "0113")
            {
                item.Duct.Parameters.set_Item("SilentElbowType", "SL");
            }

            // These are the same keys that GetCEQFormat writes, so an exported elbow can be read
            // back through this method.
            var w1 = ceqDuctItem.ShapeDatas.get_Double("WA");
            var w2 = ceqDuctItem.ShapeDatas.get_Double("WB");
            var h1 = ceqDuctItem.ShapeDatas.get_Double("HA");
            var h2 = ceqDuctItem.ShapeDatas.get_Double("HB");
            var lf = ceqDuctItem.ShapeDatas.get_Double("LA");
            var ls = ceqDuctItem.ShapeDatas.get_Double("LB");
            var angle = ceqDuctItem.ShapeDatas.get_Double("RA");

            // RA is kept as the Angle parameter and also drives the curvature and the rotation of
            // the second port below.
            item.Duct.Parameters.set_Double("Angle", angle);
            // The curvature ratio is taken from the leg on the wider side: with RA 90, LA 600 and
            // WA 400 (WA at least WB), the half angle is 45, its tangent is 1, and 600 / 1 / 400
            // gives 1.5; if WB is wider, LB and WB are used instead.
            if (w1 >= w2)
            {
                // An RA of 0 gives a tangent of 0 and an infinite curvature, since double division
                // by zero does not throw.
                var curvature = lf / System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle) * 0.5) / w1;
                item.Duct.Parameters.set_Double("Curvature", curvature);
            }
            else
            {
                var curvature = ls / System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle) * 0.5) / w2;
                item.Duct.Parameters.set_Double("Curvature", curvature);
            }
            // NA becomes the offset (data slot 2 once applied) and TW the insulation thickness.
            item.Duct.Parameters.set_Double("SilentElbowOffset", ceqDuctItem.ShapeDatas.get_Double("NA"));
            item.Duct.Parameters.set_Double("InsulationThickness", ceqDuctItem.ShapeDatas.get_Double("TW"));

            // The node base point is placed LA along MajorVector from the first connect point,
            // which puts it where the two legs meet.
            var v1 = item.Facility.MajorVector * lf;
            var startPoint = item.Facility.ConnectItems[0].Point + v1;
            item.Facility.NodeBasePoint = startPoint;
            // The first connect point is turned to face back along the major axis, away from the
            // base point.
            var v2 = item.Facility.MajorVector * -1;
            item.Facility.ConnectItems[0].Vector = v2;
            var temp = item.Facility;
            // The second connect vector starts along MajorVector and RotateV is then applied to it
            // about NormalVector through the RA angle; temp refers to item.Facility both times.
            temp.ConnectItems[1].Vector = temp.MajorVector;
            temp = item.Facility;
            temp.ConnectItems[1].Vector.RotateV(temp.NormalVector, angle);
        }
        else if (item.BECode == "1102")
        {
            // The round code always writes type RL; there is no SL variant for it.
            result = true;
            item.Duct.Parameters.set_Item("SilentElbowType", "RL");

            var d = ceqDuctItem.ShapeDatas.get_Double("DA");
            var l = ceqDuctItem.ShapeDatas.get_Double("LA");
            var angle = ceqDuctItem.ShapeDatas.get_Double("RA");

            item.Duct.Parameters.set_Double("Angle", angle);
            // Same formula as the rectangular case with the diameter in place of the width: LA
            // 300, RA 90 and DA 200 give 300 / 1 / 200 = 1.5.
            var curvature = l / System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle) * 0.5) / d;
            item.Duct.Parameters.set_Double("Curvature", curvature);
            item.Duct.Parameters.set_Double("SilentElbowOffset", ceqDuctItem.ShapeDatas.get_Double("NA"));
            // Round shapes carry their insulation in TD rather than TW, matching the round export
            // layout.
            item.Duct.Parameters.set_Double("InsulationThickness", ceqDuctItem.ShapeDatas.get_Double("TD"));

            // Node placement and port vectors are set up exactly as in the rectangular branch,
            // with LA as the leg length.
            var v1 = item.Facility.MajorVector * l;
            var startPoint = item.Facility.ConnectItems[0].Point + v1;
            item.Facility.NodeBasePoint = startPoint;
            var v2 = item.Facility.MajorVector * -1;
            item.Facility.ConnectItems[0].Vector = v2;
            var temp = item.Facility;
            temp.ConnectItems[1].Vector = temp.MajorVector;
            temp = item.Facility;
            temp.ConnectItems[1].Vector.RotateV(temp.NormalVector, angle);
        }
        else
        {
            // Unknown codes leave before the thickness check, so T16 is never touched for them.
            return result;
        }

        // Runs for every handled code after its branch.
        var thickness = item.Duct.Thickness2;
        // T16 is set when the sheet thickness is at least 1.5 (IsNearValue admits values just
        // under it) and Thickness2 of the same record is below 5: 1.6 sets it, 1.2 or 5.0 leave
        // it; it is only ever set to true here, never cleared.
        if (thickness > 1.5 || Calc.IsNearValue(thickness, 1.5))
        {
            if (ceqDuctItem.Thickness2 < 5)
            {
                ceqDuctItem.Parameters.set_Item("T16", "true");
            }
        }
        // True for the three handled codes, telling the caller that special handling was applied.
        return result;
    }


    /// <summary>
    /// デフォルトのダクト消音エルボの曲げ半径
    /// </summary>
    public static double DefaultSilentElbowCurvature
    {
        get
        {
            // Read from application settings with 1.0 when the key is missing; InitializeData uses
            // this as the starting value of slot 1.
            return App.Settings.GetDouble("StaticSettings.Facility.DuctJointParameter_SilentElbowCurvature", 1.0);
        }
        set
        {
            // Writing stores the value in settings, so it affects every elbow initialised
            // afterwards, not existing ones.
            App.Settings.set_Double("StaticSettings.Facility.DuctJointParameter_SilentElbowCurvature", value);
        }
    }

    /// <summary>
    /// The elbow's type code (RL, SL, ...), data slot 0.
    /// </summary>
    public string SilentElbowType
    {
        // The cast requires slot 0 to hold a string or null; any other boxed type throws
        // InvalidCastException.
        get { return (string)get_Data(0); }
        set { set_Data(0, value); }
    }

    /// <summary>
    /// The offset of the elbow (NA), data slot 2.
    /// </summary>
    public double SilentElbowOffset
    {
        // Unboxing requires slot 2 to hold a boxed double; an int or a string there throws.
        get { return (double)get_Data(2); }
        set { set_Data(2, value); }
    }

    /// <summary>
    /// The inner bend radius, data slot 3.
    /// </summary>
    public double CurveRadiusOfInside
    {
        // Slot 3 is unboxed as a double like slot 2.
        get { return (double)get_Data(3); }
        set { set_Data(3, value); }
    }


    /// <summary>
    /// ダクトの幅
    /// </summary>
    public double DuctW
    {
        get
        {
            // Needs at least two ports; ports are looked up by number 1 and 2, not by list
            // position.
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                var wt = get_ChainedItem(1).Size.Value1;
                var we = get_ChainedItem(2).Size.Value1;
                // Exact comparison with no tolerance: widths 400 and 400 return 400, while 400 and
                // 500 fall through to 0.
                if (wt == we)
                {
                    return wt;
                }
            }
            // 0 also means no ports or unequal widths, so callers cannot tell those cases apart
            // from the value.
            return 0;
        }
        set
        {
            // Compared against the combined getter, so a mismatched pair (getter 0) is always
            // rewritten unless value is 0.
            if (DuctW != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // Backup runs before any port is touched, then both widths are written before
                    // ReSetChainedItem, so it sees the new pair together.
                    Backup();
                    get_ChainedItem(1).Size.Value1 = value;
                    get_ChainedItem(2).Size.Value1 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの高さ
    /// </summary>
    public double DuctH
    {
        get
        {
            // Same rule as DuctW but on Value2: returns the shared height only when both ports
            // match exactly, else 0.
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                var h1 = get_ChainedItem(1).Size.Value2;
                var h2 = get_ChainedItem(2).Size.Value2;

                if (h1 == h2)
                {
                    return h1;
                }
            }
            return 0;
        }
        set
        {
            if (DuctH != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // Both heights change together before the single ReSetChainedItem call.
                    Backup();

                    get_ChainedItem(1).Size.Value2 = value;
                    get_ChainedItem(2).Size.Value2 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの幅１
    /// </summary>
    public double DuctW1
    {
        get
        {
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                // Unlike DuctW, this returns port 1's width even when port 2 differs.
                return get_ChainedItem(1).Size.Value1;
            }
            return 0;
        }
        set
        {
            if (DuctW != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();

                    // When width and height are swapped, Value1 is the vertical extent, so
                    // BasePoint moves in Z by half the change: 400 to 500 lifts it by 50.
                    if (IsSizeSwap())
                    {
                        var v = new Point(0, 0, (value - get_ChainedItem(1).Size.Value1) * 0.5);
                        BasePoint = BasePoint + v;
                    }

                    // Only port 1 changes; port 2 keeps its width, so DuctW may become 0
                    // afterwards.
                    get_ChainedItem(1).Size.Value1 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの高さ１
    /// </summary>
    public double DuctH1
    {
        get
        {
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                return get_ChainedItem(1).Size.Value2;
            }
            return 0;
        }
        set
        {
            if (DuctH1 != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();

                    // Without a swap Value2 is the vertical extent, so port 1's point moves in Z
                    // by half the change: 300 to 400 lifts it by 50.
                    if (!IsSizeSwap())
                    {
                        var v = new Point(0, 0, (value - get_ChainedItem(1).Size.Value2) * 0.5);
                        get_ChainedItem(1).Point += v;
                    }

                    // The point shift uses the old Value2, so it must run before this write.
                    get_ChainedItem(1).Size.Value2 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの幅２
    /// </summary>
    public double DuctW2
    {
        get
        {
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                // Port 2's width regardless of port 1.
                return get_ChainedItem(2).Size.Value1;
            }
            return 0;
        }
        set
        {
            if (DuctW != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();
                    // Only port 2's width is written; no point or base point shift is made for it.
                    get_ChainedItem(2).Size.Value1 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの高さ２
    /// </summary>
    public double DuctH2
    {
        get
        {
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                return get_ChainedItem(2).Size.Value2;
            }
            return 0;
        }
        set
        {
            if (DuctH2 != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    Backup();

                    if (!IsSizeSwap())
                    {
                        // Mirrors DuctH1 for port 2: the point is raised by half the height change
                        // when sizes are not swapped.
                        var v = new Point(0, 0, (value - get_ChainedItem(2).Size.Value2) * 0.5);
                        get_ChainedItem(2).Point += v;
                    }

                    // The size is written after the shift, which depends on the old Value2.
                    get_ChainedItem(2).Size.Value2 = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// ダクトの円直径
    /// </summary>
    public double DuctD
    {
        get
        {
            if (ChainedItems != null && ChainedItems.Count >= 2)
            {
                // Returns the diameter only when both ports have exactly the same Diameter,
                // otherwise 0.
                var dt = get_ChainedItem(1).Size.Diameter;
                var de = get_ChainedItem(2).Size.Diameter;
                if (dt == de)
                {
                    return dt;
                }
            }
            return 0;
        }
        set
        {
            if (DuctW != value && DuctH != value)
            {
                if (ChainedItems != null && ChainedItems.Count >= 2)
                {
                    // Both diameters are written before ReSetChainedItem, so the rebuild sees them
                    // together.
                    Backup();
                    get_ChainedItem(1).Size.Diameter = value;
                    get_ChainedItem(2).Size.Diameter = value;
                    ReSetChainedItem();
                }
            }
        }
    }


    /// <summary>
    /// たわみ量
    /// </summary>
    public double Deflection
    {
        get
        {
            double result = 0;
            // Needs two ports and at least four data slots; otherwise the result stays 0.
            if (ChainedItems != null && ChainedItems.Count >= 2 && data.Count >= 4)
            {
                // Slot 2 is read here as the deflection input.
                var deflection = (double)data[2];
                var angle = ValleLia.Math.Plane.GetRotateAngle(PartsAlignmentInfo.Normal, get_ChainedItem(1).Vector, get_ChainedItem(2).Vector);
                var wmax = System.Math.Max(get_ChainedItem(1).Size.Value1, get_ChainedItem(2).Size.Value1);
                // The inner radius is slot 1 times the wider port width: ratio 1.0 and widths 400
                // and 300 give 400.
                var radiusOfInside = (double)data[1] * wmax;
                // Worked: with a 90 degree angle tan(-45) is -1, so radius 400 and slot 2 of 100
                // give rt = 400 + 100 = 500.
                var rt = radiusOfInside - System.Math.Tan(ValleLia.Math.Angle.ToRadian(-angle * 0.5)) * deflection;
                // For 90 degrees this is tan(135) = -1, so the result above is -500; an angle of
                // -180 gives tan 0 and leaves the result 0.
                var pt = System.Math.Tan(ValleLia.Math.Angle.ToRadian((angle + 180) * 0.5));
                if (pt != 0)
                {
                    result = pt * rt;
                }
            }
            return result;
        }
    }


    /// <summary>
    /// 旋回角度
    /// </summary>
    public double SweepAngle
    {
        get
        {
            var items2 = items;
            // Point.Angle between the two port vectors; there is no null check, so items must
            // already hold ports 1 and 2.
            var result = Point.Angle(items2[1].Vector, items2[2].Vector);
            // GC.KeepAlive calls in this class only keep this object reachable up to that point;
            // they do not change any result.
            GC.KeepAlive(this);
            return result;
        }
    }


    /// <summary>
    /// 消音エルボの形状
    /// <para>丸形 か 角形</para>
    /// </summary>
    public ElbowType ShapeType
    {
        get
        {
            // Circle is reported only when port 1 exists and its size is not in the rectangular
            // category; a missing port 1 yields Rectangle.
            if (get_ChainedItem(1) != null)
            {
                if (!get_ChainedItem(1).Size.IsRectDuctCategory()) // 丸ダクト系の時丸ダクト表示
                {
                    return ElbowType.Circle;
                }
            }
            return ElbowType.Rectangle;
        }
    }


    private string GetPaperSymbolPath()
    {
        // Full ID of the elbow symbol part; SetChainedItem, GetSymbolPartsPath and the conversion
        // method all feed it to GetPartsLanguageSymbolPartsPath.
        return PartsID.GetSilentElbowSymbolPartsID().FullID;
    }


    /// <summary>
    /// 接続口を逆転可能か問い合わせる
    /// </summary>
    protected override bool IsReviceChainedItemNormal()
    {
        // Always true, so port normals may be reversed for this part.
        return true;
    }


    /// <summary>
    /// 消音エルボに含まれている接続口アイテムを作成する。
    /// </summary>
    public override void CreateChainedItem()
    {
        // Ports are created by the base only when none exist yet, so ports already set by Read or
        // SetChainedItem are kept.
        var chains = items;
        if (chains == null || chains.Count == 0)
        {
            base.CreateChainedItem();
        }
    }


    /// <summary>
    /// 部材を表わすオブジェクトデータを取得する。
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <returns>オブジェクトデータ</returns>
    public override Primitives GetPrimitives(IDrawingSurface drawingSurface)
    {
        Primitives prims = null;
        // Both ports are needed; a missing one falls through to the question-mark primitives.
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            // Kinked ports skip the elbow geometry entirely, leaving prims null and producing the
            // question-mark primitives.
            if (!IsKinkChainedItem(ChainedItems))
            {
                prims = GetPrimitivesElbow(drawingSurface);
            }
            if (prims == null)
            {
                return GetQuestionPrimitives(drawingSurface);
            }

            // A centre line is added only for round elbows drawn in full (not single-line) mode.
            if (ShapeType == ElbowType.Circle)
            {
                if (!canSingleDepiction(drawingSurface) && !get_ChainedItem(1).Size.IsRectDuctCategory()) // 丸ダクト系の時丸ダクト表示
                {
                    GetCenterLinePrimitives(prims, drawingSurface);
                }
            }

            return prims;
        }
        return GetQuestionPrimitives(drawingSurface);
    }


    /// <summary>
    /// 部材データを初期化する。
    /// </summary>
    public override void InitializeData()
    {
        // Insulation starts at 50, and the slots start as type RL, the settings curvature, offset
        // 100 and inner radius 0; this slot order is assumed by every other member.
        InsulationThickness = 50.0;
        Data = DuctParts.GetDataList(new object[] { "RL", DefaultSilentElbowCurvature, 100.0, 0.0 });
        GC.KeepAlive(this);
    }


    /// <summary>
    /// 部材の幅と高さが入れ替わっているか問い合せる。
    /// </summary>
    /// <returns>true:幅と高さが入れ替わる、false:幅と高さは変化しない。</returns>
    public override bool IsSizeSwap()
    {
        // Vector's Z component is read but only the Normal and YVector components decide the
        // result.
        var vector = Vector;
        var myv1 = System.Math.Abs(vector.Z);
        var normal = Normal;
        var myv2 = System.Math.Abs(normal.Z);
        var yvector = YVector;
        var myv3 = System.Math.Abs(yvector.Z);
        // If neither the normal nor the Y vector has any vertical part, the sizes count as
        // swapped.
        if (Calc.IsNearZero(myv2) && Calc.IsNearZero(myv3))
        {
            return true;
        }

        int result;
        // Otherwise swapped when YVector is the more vertical of the two: normal (0,0,1) with
        // YVector (0,1,0) gives 1 versus 0, not swapped; normal (1,0,0) with YVector (0,0,1) gives
        // 0 versus 1, swapped.
        if (myv2 < myv3)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        GC.KeepAlive(this);
        return result != 0;
    }


    /// <summary>
    /// Spider+出力用の置き場
    /// </summary>
    public virtual Point DordeNoBasePoint
    {
        get
        {
            // External parts report their position offset by ExternalBasePoint; others report
            // BasePoint unchanged.
            if (IsExternal == true)
            {
                var externalBasePoint = ExternalBasePoint;
                return BasePoint + externalBasePoint;
            }
            else
            {
                return BasePoint;
            }
        }
    }


    /// <summary>
    /// Spider+用リスト出力用
    /// </summary>
    /// <param name="type">DordeNoでの出力の種類</param>
    /// <param name="exportCurrentLayout">エクスポート対象レイアウト</param>
    /// <param name="exportCurrentViewport">エクスポート対象のビューポート</param>
    /// <returns>出力データ</returns>
    public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
    {
        // Only the List export type produces data; every other type returns null.
        if (type == IDordeNoExport.DordeNoExportType.List)
        {
            // Ten entries are allocated, but only indices 0, 1, 3 and 4 are filled; the others
            // stay null.
            var data = new string[10];
            data[0] = this.GUID;
            data[1] = this.Appellation;
            var myPourpose = this.GetPurpose();
            // A missing purpose gives an empty name rather than null at index 3.
            if (myPourpose != null)
            {
                data[3] = myPourpose.Name;
            }
            else
            {
                data[3] = "";
            };
            data[4] = this.BaseFloorName;
            return data;
        }
        else
        {
            return null; // 対象外
        }
    }


    /// <summary>
    /// 矩形単線サイズを編集するか問い合せる。
    /// </summary>
    public override bool EnablePropertySingleSize
    {
        get
        {
            // With no current viewport the world Z axis stands in as the view normal.
            var normal = Point.ZVector;
            if (this.CurrentViewport != null)
            {
                normal = this.CurrentViewport.Normal;
            }
            // When IsVertical holds between the part's alignment normal and the view normal,
            // single-size editing is switched off; otherwise the base decides.
            if (!this.PartsAlignmentInfo.Normal.IsVertical(normal)) //垂直面で入力した場合は、矩形中心線は追加しない
            {
                return base.EnablePropertySingleSize;
            }
            return false;
        }
    }


    /// <summary>
    /// 単線表示モードの時、マーク表示に切り替わっているか問い合せる。
    /// </summary>
    /// <returns>true:マーク表示されている。</returns>
    public override bool IsShowSingleMark()
    {
        // Always true, so single-line mode always shows this part as a mark.
        return true;
    }


    /// <summary>
    /// コンテナノードでの作業フラグを問い合せる。
    /// </summary>
    /// <param name="name">パラメータ名</param>
    /// <returns>作業フラグ</returns>
    public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
    {
        // Returns the base flag unchanged in every case; the branch only adds a KeepAlive.
        var workFlag = base.GetContainerNodeWorkFlag(name);
        if (workFlag == ContainerNode.WorkFlag.RemakeUnconditional)
        {
            GC.KeepAlive(this);
            return ContainerNode.WorkFlag.RemakeUnconditional;
        }
        return workFlag;
    }


    /// <summary>
    /// 図面記号用パーツのファイルパスを取得する。
    /// </summary>
    /// <returns>パーツファイルのパス</returns>
    public override string GetSymbolPartsPath()
    {
        // With SilentElbowPaperDisplay off an empty path is returned, so no paper symbol is
        // resolved from it.
        if (SingleLineSetting.SilentElbowPaperDisplay)
        {
            return GetPartsLanguageSymbolPartsPath(GetPaperSymbolPath());
        }
        else
        {
            return "";
        }
    }


    /// <summary>
    /// 実寸表示されているか問い合わせる。
    /// </summary>
    /// <param name="drawingSurface">図面サーフェイス</param>
    /// <returns>true:実寸表示</returns>
    public override bool IsRealSizeSingle(IDrawingSurface drawingSurface)
    {
        // No symbol item means real-size display without further checks.
        if (IsRealSizeSingle())
        {
            return true;
        }
        if (drawingSurface != null)
        {
            var unitZVector = Point.ZVector;

            // World Z is carried into drawing coordinates through the surface's reverse matrix
            // before the perpendicularity test.
            var matrix = drawingSurface.TransformReverseMatrix;
            unitZVector = unitZVector * matrix;
            var partsAlignmentInfo = this.PartsAlignmentInfo;
            // For an elbow whose alignment normal is perpendicular to that axis, real size is used
            // unless VertialDuctPaperSize asks for paper size.
            if (partsAlignmentInfo.Normal.IsVertical(unitZVector))
            {
                return !SingleLineSetting.VertialDuctPaperSize;
            }
        }
        // A null surface, or any other orientation, gives paper-symbol display when a symbol item
        // exists.
        return false;
    }


    /// <summary>
    /// 実寸表示になっているか問い合わせる。
    /// </summary>
    /// <returns>true:実寸表示</returns>
    public override bool IsRealSizeSingle()
    {
        // Real size exactly when GetSymbolPartsItem finds no symbol.
        return this.GetSymbolPartsItem() == null;
    }


    /// <summary>
    /// CEQファイルへの書式データを取得する。
    /// </summary>
    /// <param name="ceqFile">CEQファイル情報</param>
    /// <returns>CEQファイル書式データ(配管項目の書式データでなく、CEQExportDataの配管属性データ)。</returns>
    public override string[] GetCEQFormat(CEQExportFile ceqFile)
    {
        // The base fills the leading common fields; a null from it stops the export of this elbow.
        var datas = GetCEQFormatBase(ceqFile);

        if (datas == null)
            return null;

        // Chains are indexed by port number 1 and 2 below, the A and B sides of the export.
        var chains = GetCEQExportChains(ceqFile);

        // The reverse flag comes from the file's entity table, keyed by ExternalID and ID; when
        // set, ports 1 and 2 swap so port 2 is written as side A.
        var reverse = ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].Reverse;
        if (reverse)
        {
            var tmp = chains[1];
            chains[1] = chains[2];
            chains[2] = tmp;

        }

        // Round elbows use shape code 11 with attribute 2; rectangular ones use code 1.
        if (ShapeType == ElbowType.Circle)
        {
            datas[4] = "11"; //角丸
            datas[5] = "2"; //ダクトA属性
        }
        else
        {
            datas[4] = "1"; //角
            // From file version 5 the SL type gets attribute 13; every other type, and every type
            // in older versions, gets 7.
            if (ceqFile.FileVersion >= 5)
            {
                if ((string)get_Data(0) == "SL") // ＳＬ
                {
                    datas[5] = "13"; // ダクトA属性C
                }
                else
                {
                    datas[5] = "7"; // ダクトA属性B
                }
            }
            else
            {
                datas[5] = "7"; // ダクトA属性B
            }
        }

        // Both layouts fill exactly indices 6 to 16, round ones padding 14 to 16 with 0, so the
        // shared fields from 17 on line up.
        if (ShapeType == ElbowType.Circle)
        {
            datas[6] = "DA=" + chains[1].Item.Size.Inside;
            // NA and NB both come from slot 2; the elbow keeps one offset for both sides.
            datas[7] = "NA=" + get_Data(2);
            // LA and LB are the straight distances from BasePoint to each port point, which
            // CEQDuct_SetParameter reads back as leg lengths.
            datas[8] = "LA=" + this.BasePoint.Distance(chains[1].Item.Point);

            datas[9] = "DB=" + chains[2].Item.Size.Inside;
            datas[10] = "NB=" + get_Data(2);
            datas[11] = "LB=" + this.BasePoint.Distance(chains[2].Item.Point);

            datas[12] = "TD=" + this.InsulationThickness;
            datas[13] = "RA=" + this.SweepAngle;
            datas[14] = "0";
            datas[15] = "0";
            datas[16] = "0";
        }
        else
        {
            // Rectangular sides write their W and H; TW and TH below both carry the single
            // insulation thickness.
            datas[6] = "WA=" + chains[1].Item.Size.W;
            datas[7] = "HA=" + chains[1].Item.Size.H;
            datas[8] = "NA=" + get_Data(2);
            datas[9] = "LA=" + this.BasePoint.Distance(chains[1].Item.Point);

            datas[10] = "WB=" + chains[2].Item.Size.W;
            datas[11] = "HB=" + chains[2].Item.Size.H;
            datas[12] = "NB=" + get_Data(2);
            datas[13] = "LB=" + this.BasePoint.Distance(chains[2].Item.Point);

            datas[14] = "TW=" + this.InsulationThickness;
            datas[15] = "TH=" + this.InsulationThickness;
            datas[16] = "RA=" + this.SweepAngle;
        }

        datas[17] = "0";
        datas[18] = "0";
        datas[19] = "0";
        datas[20] = "0";
        datas[21] = "0";
        datas[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);
        datas[23] = GetCEQFormatDuctMaterial(ceqFile);
        datas[24] = "";

        // The single-line code depends on the file version and the export viewport.
        uint uv = ceqFile.ViewportID;
        var single = GetCEQSingleCode(ceqFile.FileVersion, uv);
        datas[25] = single;

        // Version 2 writes the midpoint of both port points projected onto the line through
        // BasePoint along Normal; other versions write side A's port point.
        if (ceqFile.FileVersion == 2)
        {
            var line = new Line();
            var axisEnd = BasePoint + Normal;
            line.S = Line.Project(BasePoint, axisEnd, chains[1].Item.Point);
            line.E = Line.Project(BasePoint, axisEnd, chains[2].Item.Point);
            datas[26] = GetCEQPoint(ceqFile, line.Middle);
        }
        else
        {
            datas[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);
        }
        datas[27] = GetCEQFormatChains(ceqFile, chains[1]);
        datas[28] = GetCEQFormatChains(ceqFile, chains[2]);
        datas[29] = "0";
        datas[30] = "0";
        // When reversed, the two direction vectors trade places and both are negated, matching the
        // swapped sides.
        if (reverse)
        {
            datas[31] = (YVector * -1).ToCEQString();
            datas[32] = (Vector * -1).ToCEQString();
        }
        else
        {
            datas[31] = Vector.ToCEQString();
            datas[32] = YVector.ToCEQString();
        }
        datas[33] = GetCEQPurposeCode(ceqFile);
        datas[34] = GetCEQAirVolume();

        // Construction codes of sides A and B, then -1 for two unused sides; the thickness entry
        // is followed by two zeros.
        var t2 = chains[1].Construction + "," + chains[2].Construction + ",-1,-1";
        var t = GetDuctThickness() + ",0,0";

        datas[35] = t2;
        datas[36] = t;

        // Indices up to 36 are written, so the base array must have at least 37 entries.
        return datas;
    }

    /// <summary>
    /// CEQファイルへのノード書式データを取得する。
    /// </summary>
    /// <param name="node">CEQ書式化されているか否かの配管書式設定情報(未使用)</param>
    /// <param name="isParent">自身が親か否か</param>
    /// <param name="nodeBefore">前のノード</param>
    /// <param name="reverse">順方向への流れに対して逆方向か</param>
    /// <returns>ノードデータ</returns>
    public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
    {
        // Nodes are looked up by port number 1 and 2.
        var chains = GetCEQNodeChains();
        if (nodeBefore != null)
        {
            // Coming from port 1's node as the parent, or from port 2's node as a child, marks the
            // flow as reversed.
            var node1 = chains[1].Node;
            if (node1 != null && node1.ID == nodeBefore.ID)
            {
                if (isParent)
                {// 管渠と異なり、片方向から配管され、それを反対側に送る
                    // reverse is only ever set to true here; a value already true on entry stays
                    // true.
                    reverse = true;
                }
            }
            else
            {
                var node2 = chains[2].Node;
                if (node2 != null && node2.ID == nodeBefore.ID)
                {
                    if (!isParent)
                    {// 管渠と異なり、片方向から配管され、それを反対側に送る
                        reverse = true;
                    }
                }
            }
        }
        var nodes = new ContainerNode[2];
        // Not reversed gives [port 1 node, port 2 node]; reversed gives the opposite order.
        if (!reverse)
        {
            nodes[0] = chains[1].Node;
            nodes[1] = chains[2].Node;
        }
        else
        {
            nodes[0] = chains[2].Node;
            nodes[1] = chains[1].Node;
        }
        GC.KeepAlive(this);
        return nodes;
    }


    /// <summary>
    /// 未確定部材かどうか調べる。
    /// </summary>
    /// <returns>true:未確定部材、false:確定部材</returns>
    public override bool IsQuestionParts()
    {
        // A missing port always counts as unresolved; otherwise the kink test decides.
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            return IsKinkChainedItem(ChainedItems);
        }
        return true;
    }


    /// <summary>
    /// シンボル倍率のキーを取得する。
    /// </summary>
    /// <returns>シンボル倍率のキー</returns>
    public override string GetSymbolScaleKey()
    {
        // Fixed key used to look up the symbol scale for this kind of part.
        return "消音エルボ";
    }


    /// <summary>
    /// 静圧計算結果を追加する。
    /// </summary>
    /// <param name="node">コンテナノード</param>
    /// <param name="beforeNode">上流側コンテナノード</param>
    /// <param name="nextNode">下流側コンテナノード</param>
    /// <param name="reverseFlow">上流下流を考慮し逆流しているフロー</param>
    /// <param name="results">静圧計算結果</param>
    public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
    {
        // The base runs first, then the object type is overwritten as Duct for this elbow.
        base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
        results.ObjectType = StaticPressureResults.ObjectTypes.Duct;
        var result = CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
        if (node != null)
        {
            // Start and end rubber points are both the node origin, giving a zero-length result.
            result.RubberS = node.Movement.OrignPoint;
            result.RubberE = node.Movement.OrignPoint;
        }
        result.ResultType = StaticPressureResult.ResultTypes.Normal;
        // Port 1's width is the lookup key for the rectangular coefficient table.
        var w = DuctW1;
        result.ObjectName = "消音エルボ";
        if (ShapeType == ElbowType.Circle)
        {
            // Round elbows take a single value from the round table.
            var d = App.CalculationTables.get_PressureLossCoefficient("CircleSilentElbow");
            if (d != null)
            {
                result.Coefficient = d.Value;
            }
        }
        else
        {
            var d = App.CalculationTables.get_PressureLossCoefficient("SilentElbowR");
            if (d != null)
            {
                double v = 0;
                // Rectangular elbows take the nearest tabulated value for the width; if the table
                // or the lookup fails, the coefficient keeps whatever CreatePressureResult set.
                if (d.GetNearValue(w, ref v))
                {
                    result.Coefficient = v;
                }
            }
        }
        results.Add(result);
        GC.KeepAlive(this);
        // Always reports success, even when no coefficient was found.
        return true;
    }


    /// <summary>
    /// 部材の厚さを自動判定設定を編集可にするか問い合せる
    /// </summary>
    public override bool EnablePropertyAutoInsulation
    {
        get
        {
            // Always false, so the auto-insulation setting is not editable for this part.
            return false;
        }
    }


    /// <summary>
    /// 製作ダクト単位で使用するダクト寸法文字列を取得する。
    /// </summary>
    public override string FabricateDuctUnitSizeText
    {
        get
        {
            // Round elbows read Duct_Phi and give, for example, 600φ.
            if (ShapeType == ElbowType.Circle)
            {
                string phi = null;
                if (GetParameter("Duct_Phi", ref phi))
                {
                    var s = phi + "φ";
                    GC.KeepAlive(this);
                    return s;
                }
            }
            else
            {
                string w = null;
                string h = null;
                // Rectangular elbows need both Duct_W and Duct_H, giving for example 400W×300H; a
                // failed read of either yields an empty string.
                if (GetParameter("Duct_W", ref w) && GetParameter("Duct_H", ref h))
                {
                    var s = w + "W×" + h + "H";
                    GC.KeepAlive(this);
                    return s;
                }
            }
            GC.KeepAlive(this);
            return "";
        }
    }

    /// <summary>
    /// 製作ダクト超線図の製作ダクト単位を取得する。
    /// </summary>
    /// <returns>製作ダクト単位</returns>
    public override FabricateDuctUnit GetFabricateDuctUnit()
    {
        // A new fabrication unit wrapping this elbow is made on each call.
        return new FabricateDuctUnitOfSilentElbow(this);
    }


    /// <summary>
    /// 製作ダクト用図面出力項目（部材情報）のリストを作成する。
    /// </summary>
    /// <returns>製作ダクト用図面出力項目のリスト</returns>
    public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
    {
        var contents = new List<Tuple<string, string, string>>();
        string code = null;

        var partsIDKey = "部材ID";
        // Fixed part ID written with the entity name as the first row.
        var serectedPartsID = "207";
        contents.Add(new Tuple<string, string, string>(partsIDKey, serectedPartsID, this.EntityName));

        var silentElbowTypeKey = "SilentElbowType";
        // The type code is translated to its display name through the SilentElbowType value list.
        var valueList = App.ValueLists[silentElbowTypeKey];
        code = "";
        this.GetParameter("SilentElbowType", ref code);
        var name = valueList.get_NameOfValue(code);
        contents.Add(new Tuple<string, string, string>("形状", code, name));

        // Port directions decide the left/right row below.
        var v2N = this.get_ChainedItem(1).Vector;
        var v3N = this.get_ChainedItem(2).Vector;
        var vz = Point.ZVector;
        // When port 1 points straight along Z the test cannot run in plan, so both vectors are
        // first carried into a vertical plane.
        if (this.get_ChainedItem(1).Vector.IsParallel(vz))
        {
            var matrix = new Matrix();
            var vectorN = this.Vector;
            var myN1 = System.Math.Abs(vectorN.Y);
            var normalN = this.Normal;
            var myN2 = System.Math.Abs(normalN.Y);
            // With no Y component in either Vector or Normal the elbow lies in the XZ plane and
            // the YZ-facing plane is chosen; otherwise the other plane is used.
            if (Calc.IsNearZero(myN1) && Calc.IsNearZero(myN2))
            {
                var zVector = Point.YVector;
                matrix = Matrix.ToPlane(Point.XVector * -1, zVector);
            }
            else
            {
                var zVector = Point.XVector;
                matrix = Matrix.ToPlane(Point.YVector * -1, zVector);
            }

            v2N = v2N * matrix;
            v3N = v3N * matrix;
        }

        // The perpendicular of port 1's direction is the left side; a zero or positive component
        // of port 2's direction on it counts as left, a negative one as right.
        var xV2 = v2N.Vertical();
        var c = Point.ComponentsOfVector(v3N, xV2);
        if (c >= 0)
            contents.Add(new Tuple<string, string, string>("向き", "L", "左向き"));
        else
            contents.Add(new Tuple<string, string, string>("向き", "R", "右向き"));

        GC.KeepAlive(this);
        return contents;
    }


    /// <summary>
    /// 部材パラメータのKeyとValueの文字列ペアのリストを取得する。
    /// <para>図面種別が製作ダクト用のときだけ呼ばれます。</para>
    /// </summary>
    public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
    {
        var contents = new List<Tuple<string, string, string>>();
        string value = null;
        // W and H are taken from port 1 alone.
        var w1 = get_ChainedItem(1).Size.Value1;
        contents.Add(new Tuple<string, string, string>("W", w1.ToString(), ""));
        var h1 = get_ChainedItem(1).Size.Value2;
        contents.Add(new Tuple<string, string, string>("H", h1.ToString(), ""));

        var point1 = get_ChainedItem(1).Point;
        // Port 2's point is moved back along the alignment vector by half its width, reaching its
        // inner edge.
        var pmea = this.PartsAlignmentInfo.Vector * get_ChainedItem(2).Size.Value1 * 0.5;
        var point2 = get_ChainedItem(2).Point - pmea;
        var pnr = -this.PartsAlignmentInfo.Vector;
        // RI is the distance from port 1's point to that edge measured along the reversed
        // alignment vector, rounded by Calc.Round.
        var d = Point.ComponentsOfVector(point1 - point2, pnr);
        var r = Calc.Round(d);
        contents.Add(new Tuple<string, string, string>("RI", r.ToString(), ""));

        value = "";
        // L is the offset from slot 2 as GetParameter formats it; an empty string is kept if the
        // read fails.
        this.GetParameter("SilentElbowOffset", ref value);
        contents.Add(new Tuple<string, string, string>("L", value, ""));

        GC.KeepAlive(this);
        return contents;
    }


    /// <summary>
    /// ダクトの厚さが連結部材にあわせて自動設定可能かどうかを判定する
    /// </summary>
    public override bool IsAutoInsulation
    {
        get
        {
            // Always false: thickness is never derived from connected parts.
            return false;
        }
    }


    /// <summary>
    /// エンティティ型名を取得する
    /// </summary>
    public override string EntityType
    {
        get
        {
            // Returns EntityTypeName unchanged.
            return EntityTypeName;
        }
    }


    /// <summary>
    /// 型式表示文字列を取得する
    /// </summary>
    public override string Appellation
    {
        get
        {
            // Unfixed sizes replace the base text with a fixed label.
            if (UnfixedSize)
            {
                return "消音エルボ [サイズ未定]";
            }
            else
            {
                return base.Appellation;
            }
        }
    }


    /// <summary>
    /// 集計可能か問い合せる
    /// </summary>
    public override bool EnableAggregate
    {
        get
        {
            // Always true: the elbow is always included in aggregation.
            return true;
        }
    }


    /// <summary>
    /// ダクト形状型名を取得する
    /// </summary>
    public override string DuctShapeType
    {
        get
        {
            // Missing ports give null rather than a shape name.
            if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
            {
                // Both rectangular gives 角, both round gives 丸, and a mix gives 角丸.
                if (get_ChainedItem(1).Size.IsRectDuctType() && get_ChainedItem(2).Size.IsRectDuctType())
                {
                    GC.KeepAlive(this);
                    return "角";
                }
                else if (!get_ChainedItem(1).Size.IsRectDuctType() && !get_ChainedItem(2).Size.IsRectDuctType())
                {
                    GC.KeepAlive(this);
                    return "丸";
                }
                else
                {
                    return "角丸";
                }
            }
            else
            {
                return null;
            }
        }
    }


    /// <summary>
    /// 集計データー配列を取得する。
    /// <para>各パーツ毎に集計される属性（集計グループ、部材）の種類分、及び寸法や保温により集約されず、１アイテム毎に計上される項目の種類分の集計データを配列で返す。</para>
    /// </summary>
    /// <param name="arg">集計データ作成時の引数</param>
    /// <param name="aggregateFile">集計部材対象定義ファイル</param>
    /// <returns>集計データ配列</returns>
    public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
    {
        // A null aggregate file skips the group filter; a file without the SilentElbow group
        // excludes this part.
        if (aggregateFile != null)
        {
            if (!aggregateFile.ContainsGroupKey("SilentElbow"))
            {
                GC.KeepAlive(this);
                return null;
            }
        }

        AggregateDataPipeDuct aggregateData;
        // One aggregate record per elbow, kept in aggregateData for filling below.
        var datas = new AggregateData[]
        {
            aggregateData = new AggregateDataPipeDuct()
        };

        aggregateData.GroupKey = "SilentElbow";
        aggregateData.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
        // A missing layer leaves an empty layer name.
        var layer = FindLayer(LayerID);
        var layerName = "";
        if (layer != null)
        {
            layerName = layer.Name;
        }
        aggregateData.Layer = layerName;
        aggregateData.Floor = BaseFloorAggregate;
        var pourPose = this.GetPurpose();
        string systemPurpose;
        // With no purpose, the two display texts read 未設定, the key is empty and the order is 0.
        if (pourPose == null)
        {
            systemPurpose = "未設定";
        }
        else
        {
            systemPurpose = pourPose.DisplayPurposeType;
        }
        aggregateData.SystemPurpose = systemPurpose;

        string purpose;
        if (pourPose == null)
        {
            purpose = "未設定";
        }
        else
        {
            purpose = pourPose.Name;
        }
        aggregateData.Purpose = purpose;

        string purposeKey;

        if (pourPose == null)
        {
            purposeKey = "";
        }
        else
        {
            // The purpose key joins category and purpose type with a bar, e.g. Category|Type.
            purposeKey = pourPose.Category + "|" + pourPose.PurposeType;
        }
        aggregateData.PurposeKey = purposeKey;

        int purposeOrder;
        if (pourPose == null)
        {
            purposeOrder = 0;
        }
        else
        {
            purposeOrder = App.PurposeList.GetOrderIndex(pourPose.Category, pourPose.PurposeType);
        }
        aggregateData.PurposeOrder = purposeOrder;

        // With T16 set the item name gains the thickness, e.g. a thickness of 1.6 appends (t1.6).
        if (T16)
        {
            var x = GetDuctThicknessT16();
            aggregateData.Item = PartsItemName + "(t" + x.ToString() + ")";
        }
        else
        {
            aggregateData.Item = PartsItemName;
        }


        // Unfixed size writes a fixed label instead of dimensions.
        if (UnfixedSize)
        {
            aggregateData.Size = "[サイズ未定]";
        }
        else
        {
            if (ShapeType == ElbowType.Circle)
            {
                // Round sizes combine both ports' diameters and end in φ; rectangular sizes read
                // W×H across both ports.
                var sizeIndex = new short[] { 1, 2 };
                aggregateData.Size = GetDuctPhi("", sizeIndex) + "φ";
            }
            else
            {
                var heightIndex = new short[] { 1, 2 };
                var widthIndex = new short[] { 1, 2 };
                aggregateData.Size = GetDuctW("", widthIndex) + "×" + GetDuctH("", heightIndex);
            }
        }
        SetAggregateCustomPropertyZoneData(arg, aggregateData);
        aggregateData.FullID = PartsID.FullID;
        aggregateData.Insulation = GetAggregateInsulation();
        // Each elbow counts as one unit.
        aggregateData.Value = 1;
        GC.KeepAlive(this);
        return datas;
    }


    /// <summary>
    /// このエンティティの複製を生成する。
    /// </summary>
    /// <returns>複製したオブジェクト</returns>
    public override DbEntity Clone()
    {
        // A fresh instance is filled through Copy, so Clone carries whatever Copy carries.
        var result = new SilentElbow();
        result.Copy(this);
        return result;
    }


    /// <summary>
    /// プロパティをコピーする
    /// </summary>
    /// <param name="sourceEntity">コピー元の部材</param>
    public override void Copy(DbEntity sourceEntity)
    {
        // Only the base copy runs; nothing elbow-specific is added here.
        base.Copy(sourceEntity);
    }


    /// <summary>
    /// ライブラリからの読み込み処理を行う。
    /// <para>連結部材などが存在する場合は、その参照情報も読み込む。</para>
    /// </summary>
    /// <param name="reader">ディクショナリリーダー</param>
    public override void Read(DictionaryReader reader)
    {
        // The base reads first, then the data list is replaced outright, so any data the base set
        // is discarded.
        base.Read(reader);

        // Read defaults differ from InitializeData: curvature is a fixed 1.0 rather than the
        // settings value, and slot 3 starts at 50.0 instead of 0.
        data = GetDataList(new object[] { "RL", 1.0, 100.0, 50.0 });

        {
            string c = null;
            // Each key is optional; a missing key keeps the default for its slot.
            if (reader.ReadString("Type", ref c))
            {
                data[0] = c;
            }
        }
        {
            var v = 0.0;
            if (reader.ReadDouble("R", ref v))
            {
                data[1] = v;
            }
        }
        {
            var v = 0.0;
            if (reader.ReadDouble("NeckLength", ref v))
            {
                data[2] = v;
            }
        }
        {
            var v = 0.0;
            if (reader.ReadDouble("InsideR", ref v))
            {
                data[3] = v;
            }
        }
        // Slot order matches Write's keys: Type, R, NeckLength, InsideR.
        GC.KeepAlive(this);
    }


    /// <summary>
    /// ライブラリに保存する。
    /// <para>連結部材などが存在する場合は、その参照情報も保存する。</para>
    /// </summary>
    /// <param name="writer">ディクショナリライター</param>
    public override void Write(DictionaryWriter writer)
    {
        // The base writes first; the four slots follow under the keys Read expects.
        base.Write(writer);

        // A slot is written only when it exists and is not null, so a short or sparse list still
        // saves.
        if (this.data.Count > 0 && this.data[0] != null)
        {
            var c = (string)data[0];
            writer.WriteString("Type", c);
        }
        if (this.data.Count > 1 && this.data[1] != null)
        {
            // Slots 1 to 3 must hold boxed doubles here, or the cast throws.
            var v = (double)data[1];
            writer.WriteDouble("R", v);
        }
        if (this.data.Count > 2 && this.data[2] != null)
        {
            var v = (double)data[2];
            writer.WriteDouble("NeckLength", v);
        }
        if (this.data.Count > 3 && this.data[3] != null)
        {
            var v = (double)data[3];
            writer.WriteDouble("InsideR", v);
        }
        GC.KeepAlive(this);
    }


    /// <summary>
    /// 指定した属性名のパラメータの値を文字列で取得する。
    /// </summary>
    /// <param name="name">属性名</param>
    /// <param name="value">属性値</param>
    /// <returns>true:取得処理成功、false:取得処理失敗</returns>
    public override bool GetParameter(string name, ref string value)
    {
        var result = false;
        // name is passed by ref before any test, so every comparison below uses the name as it
        // leaves that call; the returned text is the unfixed-size placeholder given to the size
        // getters.
        var unfixedText2 = GetUnfixedSizeText(ref name);
        // These three names are answered before the base; they keep result true and pass through
        // the second chain without matching.
        if (name == "Height")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_Height(1));
            value = myValue.ToString();
        }
        else if (name == "Height_Meter")
        {
            result = true;
            // Metre variants round the millimetre value first and then scale it, e.g. 2500 becomes
            // 2.5.
            var myValue = Calc.RoundEntity(get_Height(1)) * 0.001;
            value = myValue.ToString();
        }
        else if (name == "BaseFloorName")
        {
            result = true;
            value = get_BaseFloorName(1);
        }
        else if (base.GetParameter(name, ref value))
        {
            return true;
        }
        // Unit-stripped name, used only for the two insert-length entries.
        var temp = PartsEntity.GetParameterNameWithoutUnit(name);
        if (name == "SilentElbowType" || name == "SilentElbowType_M")
        {
            result = true;
            value = (string)get_Data(0);
        }
        else if (name == "Curvature" || name == "Curvature_R")
        {
            result = true;
            var myValue = (double)this.get_Data(1);
            value = myValue.ToString();
        }
        else if (name == "SilentElbowOffset")
        {
            result = true;
            var myValue = (double)this.get_Data(2);
            value = myValue.ToString();
        }
        else if (name == "CurveRadiusOfInside")
        {
            result = true;
            var myValue = (double)this.get_Data(3);
            value = myValue.ToString();
        }
        else if (name == "CurveRadiusOfInsulationInside")
        {
            result = true;
            var myValue = (double)this.get_Data(3);
            value = myValue.ToString();
        }
        else if (name == "Duct_W")
        {
            result = true;
            // Round elbows answer Duct_W with port 1's diameter.
            if (ShapeType == ElbowType.Circle)
            {
                value = GetDuctPhi(unfixedText2, new short[] { 1 });
            }
            else
            {
                // With swapped sizes the W and H readings trade places, across both ports.
                if (IsSizeSwap())
                {
                    value = GetDuctH(unfixedText2, new short[] { 1, 2 });
                }
                else
                {
                    value = GetDuctW(unfixedText2, new short[] { 1, 2 });
                }
            }
        }
        else if (name == "Duct_H")
        {
            result = true;
            if (ShapeType == ElbowType.Circle)
            {
                value = GetDuctPhi(unfixedText2, new short[] { 1 });
            }
            else
            {
                if (IsSizeSwap())
                {
                    value = GetDuctW(unfixedText2, new short[] { 1, 2 });
                }
                else
                {
                    value = GetDuctH(unfixedText2, new short[] { 1, 2 });
                }
            }
        }
        else if (name == "Duct_W1")
        {
            result = true;
            // Per-port width and height have no round branch; they always follow the swap rule.
            if (IsSizeSwap())
            {
                value = GetDuctH(unfixedText2, new short[] { 1 });
            }
            else
            {
                value = GetDuctW(unfixedText2, new short[] { 1 });
            }
        }
        else if (name == "Duct_H1")
        {
            result = true;
            if (IsSizeSwap())
            {
                value = GetDuctW(unfixedText2, new short[] { 1 });
            }
            else
            {
                value = GetDuctH(unfixedText2, new short[] { 1 });
            }
        }
        else if (name == "Duct_W2")
        {
            result = true;
            if (IsSizeSwap())
            {
                value = GetDuctH(unfixedText2, new short[] { 2 });
            }
            else
            {
                value = GetDuctW(unfixedText2, new short[] { 2 });
            }
        }
        else if (name == "Duct_H2")
        {
            result = true;
            if (IsSizeSwap())
            {
                value = GetDuctW(unfixedText2, new short[] { 2 });
            }
            else
            {
                value = GetDuctH(unfixedText2, new short[] { 2 });
            }
        }
        else if (name == "Duct_Phi")
        {
            // Only port 1's diameter is reported.
            result = true;
            value = GetDuctPhi(unfixedText2, new short[] { 1 });
        }
        else if (name == "TopHeight")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeight(1));
            value = myValue.ToString();
        }
        else if (name == "BottomHeight")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeight(1));
            value = myValue.ToString();
        }
        else if (name == "TopHeight_Meter")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeight(1)) * 0.001;
            value = myValue.ToString();
        }
        else if (name == "BottomHeight_Meter")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeight(1)) * 0.001;
            value = myValue.ToString();
        }
        else if (name == "Height1")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_Height(1));
            value = myValue.ToString();
        }
        else if (name == "Height2")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_Height(2));
            value = myValue.ToString();
        }
        else if (name == "TopHeight1")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeight(1));
            value = myValue.ToString();
        }
        else if (name == "TopHeight2")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeight(2));
            value = myValue.ToString();
        }
        else if (name == "BottomHeight1")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeight(1));
            value = myValue.ToString();
        }
        else if (name == "BottomHeight2")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeight(2));
            value = myValue.ToString();
        }
        else if (name == "TopHeightWithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeightWithInsulation(1));
            value = myValue.ToString();
        }
        else if (name == "BottomHeightWithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeightWithInsulation(1));
            value = myValue.ToString();
        }
        else if (name == "TopHeightWithInsulation_Meter")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeightWithInsulation(1)) * 0.001;
            value = myValue.ToString();
        }
        else if (name == "BottomHeightWithInsulation_Meter")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeightWithInsulation(1)) * 0.001;
            value = myValue.ToString();
        }
        else if (name == "TopHeight1WithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeightWithInsulation(1));
            value = myValue.ToString();
        }
        else if (name == "TopHeight2WithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_TopHeightWithInsulation(2));
            value = myValue.ToString();
        }
        else if (name == "BottomHeight1WithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeightWithInsulation(1));
            value = myValue.ToString();
        }
        else if (name == "BottomHeight2WithInsulation")
        {
            result = true;
            var myValue = Calc.RoundEntity(get_BottomHeightWithInsulation(2));
            value = myValue.ToString();
        }
        else if (name == "BaseFloorName1")
        {
            result = true;
            value = get_BaseFloorName(1);
        }
        else if (name == "BaseFloorName2")
        {
            result = true;
            value = get_BaseFloorName(2);
        }
        else if (name == "Height1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("Height1", ref value);
            }
            else
            {
                GetParameter("Height2", ref value);
            }
        }
        else if (name == "Height2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("Height2", ref value);
            }
            else
            {
                GetParameter("Height1", ref value);
            }
        }
        else if (name == "TopHeight1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("TopHeight1", ref value);
            }
            else
            {
                GetParameter("TopHeight2", ref value);
            }
        }
        else if (name == "TopHeight2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("TopHeight2", ref value);
            }
            else
            {
                GetParameter("TopHeight1", ref value);
            }
        }
        else if (name == "BottomHeight1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BottomHeight1", ref value);
            }
            else
            {
                GetParameter("BottomHeight2", ref value);
            }
        }
        else if (name == "BottomHeight2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BottomHeight2", ref value);
            }
            else
            {
                GetParameter("BottomHeight1", ref value);
            }
        }
        else if (name == "TopHeight1WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("TopHeight1WithInsulation", ref value);
            }
            else
            {
                GetParameter("TopHeight2WithInsulation", ref value);
            }
        }
        else if (name == "TopHeight2WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("TopHeight2WithInsulation", ref value);
            }
            else
            {
                GetParameter("TopHeight1WithInsulation", ref value);
            }
        }
        else if (name == "BottomHeight1WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BottomHeight1WithInsulation", ref value);
            }
            else
            {
                GetParameter("BottomHeight2WithInsulation", ref value);
            }
        }
        else if (name == "BottomHeight2WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BottomHeight2WithInsulation", ref value);
            }
            else
            {
                GetParameter("BottomHeight1WithInsulation", ref value);
            }
        }
        else if (name == "BaseFloorName1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BaseFloorName1", ref value);
            }
            else
            {
                GetParameter("BaseFloorName2", ref value);
            }
        }
        else if (name == "BaseFloorName2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                GetParameter("BaseFloorName2", ref value);
            }
            else
            {
                GetParameter("BaseFloorName1", ref value);
            }
        }
        else if (name == "SilentElbowSize")
        {
            result = true;
            // Round elbows append φ unless the value is the unfixed-size text, so 600 becomes
            // 600φ.
            if (ShapeType == ElbowType.Circle)
            {
                GetParameter("Duct_Phi", ref value);
                {
                    if (value != unfixedText2)
                    {
                        value += "φ";
                    }
                }
            }
            else
            {
                // Rectangular elbows join the Duct_W and Duct_H readings with ×, which already
                // respect the size swap.
                string widthText = null;
                string heightText = null;
                GetParameter("Duct_W", ref widthText);
                GetParameter("Duct_H", ref heightText);
                value = widthText + "×" + heightText;
            }
        }
        else if (temp == "差込み代①")
        {
            string myValue = null;
            if (TryGetPropertyValue(temp, ref myValue))
            {
                value = myValue;
            }
            else
            {
                if (get_ChainedItem(1) != null)
                {
                    value = get_ChainedItem(1).InsertLength.ToString();
                }
                else
                {
                    value = "0";
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        else if (temp == "差込み代②")
        {
            string myValue = null;
            if (TryGetPropertyValue(temp, ref myValue))
            {
                value = myValue;
            }
            else
            {
                if (get_ChainedItem(2) != null)
                {
                    value = get_ChainedItem(2).InsertLength.ToString();
                }
                else
                {
                    value = "0";
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        return result;
    }


    /// <summary>
    /// 指定した属性名のパラメータに指定された値を設定する。
    /// </summary>
    /// <param name="name">属性名</param>
    /// <param name="value">属性値</param>
    /// <returns>true:設定処理成功、false:設定処理失敗</returns>
    public override bool SetParameter(string name, string value)
    {
        var result = false;

        var tempKey = PartsEntity.GetParameterNameWithoutUnit(name);

        // Height moves the whole part in Z by the difference from the current height: 2400 to 2500
        // shifts BasePoint up by 100.
        if (name == "Height")
        {
            result = true;
            var v = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(1));
            BasePoint = BasePoint + v;
        }
        else if (base.SetParameter(name, value))
        {
            return true;
        }
        else if (name == "TopHeight")
        {
            // TopHeight and BottomHeight go through the per-port setters for port 1 rather than
            // moving BasePoint here.
            result = true;
            set_TopHeight(1, StringConvert.ToDouble(value));
        }
        else if (name == "BottomHeight")
        {
            result = true;
            set_BottomHeight(1, StringConvert.ToDouble(value));
        }
        else if (name == "Height1")
        {
            // Per-port heights move the whole part by the difference measured at that port, so the
            // other port moves by the same amount.
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "Height2")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_Height(2));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "TopHeight1")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeight(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "TopHeight2")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeight(2));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "BottomHeight1")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeight(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "BottomHeight2")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeight(2));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "TopHeightWithInsulation")
        {
            // Insulation-inclusive heights work the same way with the outer surface as the
            // reference.
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeightWithInsulation(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "BottomHeightWithInsulation")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeightWithInsulation(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "TopHeight1WithInsulation")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeightWithInsulation(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "TopHeight2WithInsulation")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_TopHeightWithInsulation(2));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "BottomHeight1WithInsulation")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeightWithInsulation(1));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "BottomHeight2WithInsulation")
        {
            result = true;
            {
                var v = new Point(0, 0, StringConvert.ToDouble(value) - get_BottomHeightWithInsulation(2));
                BasePoint = BasePoint + v;
            }
        }
        else if (name == "SilentElbowType" || name == "SilentElbowType_M")
        {
            result = true;
            // The type code is stored as given, without checking it against the known codes.
            set_Data(0, value);
        }
        else if (name == "Curvature" || name == "Curvature_R")
        {
            result = true;
            set_Data(1, StringConvert.ToDouble(value));
        }
        else if (name == "CurveRadiusOfInside" || name == "CurveRadiusOfInside_R")
        {
            // Both names, and the insulation variant below, write slot 3.
            result = true;
            set_Data(3, StringConvert.ToDouble(value));
        }
        else if (name == "CurveRadiusOfInsulationInside")
        {
            result = true;
            set_Data(3, StringConvert.ToDouble(value));
        }
        else if (name == "SilentElbowOffset")
        {
            result = true;
            // Slot 2 feeds CEQ NA/NB, the neck length in drawing, and the minimum spacing in
            // SetChainedItem.
            set_Data(2, StringConvert.ToDouble(value));
        }
        else if (name == "Duct_W")
        {
            result = true;
            // Size names follow the same swap rule as GetParameter, so a value read and written
            // back lands on the same dimension.
            if (IsSizeSwap())
            {
                SetDuctH(value, new short[] { 1, 2 });
            }
            else
            {
                SetDuctW(value, new short[] { 1, 2 });
            }
        }
        else if (name == "Duct_H")
        {
            result = true;
            if (IsSizeSwap())
            {
                SetDuctW(value, new short[] { 1, 2 });
            }
            else
            {
                SetDuctH(value, new short[] { 1, 2 });
            }
        }
        else if (name == "Duct_W1")
        {
            result = true;
            if (IsSizeSwap())
            {
                SetDuctH(value, new short[] { 1 });
            }
            else
            {
                SetDuctW(value, new short[] { 1 });
            }
        }
        else if (name == "Duct_H1")
        {
            result = true;
            if (IsSizeSwap())
            {
                SetDuctW(value, new short[] { 1 });
            }
            else
            {
                SetDuctH(value, new short[] { 1 });
            }
        }
        else if (name == "Duct_W2")
        {
            result = true;
            if (IsSizeSwap())
            {
                SetDuctH(value, new short[] { 2 });
            }
            else
            {
                SetDuctW(value, new short[] { 2 });
            }
        }
        else if (name == "Duct_H2")
        {
            result = true;
            if (IsSizeSwap())
            {
                SetDuctW(value, new short[] { 2 });
            }
            else
            {
                SetDuctH(value, new short[] { 2 });
            }
        }
        else if (name == "Duct_Phi")
        {
            result = true;
            // The diameter is written to both ports.
            SetDuctPhi(value, new short[] { 1, 2 });
        }
        else if (name == "Height1_Flow")
        {
            // Flow names resolve to the port name by flow direction exactly as in GetParameter,
            // then recurse; result is true whatever the inner call returns.
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("Height1", value);
            }
            else
            {
                SetParameter("Height2", value);
            }
        }
        else if (name == "Height2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("Height2", value);
            }
            else
            {
                SetParameter("Height1", value);
            }
        }
        else if (name == "TopHeight1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("TopHeight1", value);
            }
            else
            {
                SetParameter("TopHeight2", value);
            }
        }
        else if (name == "TopHeight2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("TopHeight2", value);
            }
            else
            {
                SetParameter("TopHeight1", value);
            }
        }
        else if (name == "BottomHeight1_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("BottomHeight1", value);
            }
            else
            {
                SetParameter("BottomHeight2", value);
            }
        }
        else if (name == "BottomHeight2_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("BottomHeight2", value);
            }
            else
            {
                SetParameter("BottomHeight1", value);
            }
        }
        else if (name == "TopHeight1WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("TopHeight1WithInsulation", value);
            }
            else
            {
                SetParameter("TopHeight2WithInsulation", value);
            }
        }
        else if (name == "TopHeight2WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("TopHeight2WithInsulation", value);
            }
            else
            {
                SetParameter("TopHeight1WithInsulation", value);
            }
        }
        else if (name == "BottomHeight1WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("BottomHeight1WithInsulation", value);
            }
            else
            {
                SetParameter("BottomHeight2WithInsulation", value);
            }
        }
        else if (name == "BottomHeight2WithInsulation_Flow")
        {
            result = true;
            if (IsReverseFlowDirection())
            {
                SetParameter("BottomHeight2WithInsulation", value);
            }
            else
            {
                SetParameter("BottomHeight1WithInsulation", value);
            }
        }
        else if (tempKey == "差込み代①")
        {
            // The value is kept as a property in mm, which SetChainedItem reads back when it
            // rebuilds spiral ports, and is also applied to port 1 now.
            SetPropertyValue(tempKey, value, "mm", PartsDataTypes.ReadWrite);
            var item = this.GetChainedItem(1);
            if (item != null)
            {
                item.InsertLength = StringConvert.ToDouble(value);
                UpdateChainedItem(item);
            }
            // True even when port 1 is missing and only the property was stored.
            result = true;
        }
        else if (tempKey == "差込み代②")
        {
            SetPropertyValue(tempKey, value, "mm", PartsDataTypes.ReadWrite);
            var item = this.GetChainedItem(2);
            if (item != null)
            {
                item.InsertLength = StringConvert.ToDouble(value);
                UpdateChainedItem(item);
            }
            result = true;
        }
        return result;
    }


    /// <summary>
    /// 部材のパラメータを調べ、正常か否か問い合わせる。
    /// </summary>
    /// <param name="errs">エラーメッセージリスト</param>
    /// <returns>true:正常、false:異常</returns>
    public override bool CheckParameters(StringCollection errs)
    {
        // No elbow-specific checks; only the base rules apply.
        return base.CheckParameters(errs);
    }


    /// <summary>
    /// パーツプロパティ・エディター表示用の属性ＩＤ文字列が集約されたリストを取得する。
    /// </summary>
    /// <param name="arg">プロパティＩＤリスト取得用引数</param>
    /// <returns>属性ＩＤ文字列が集約されたリスト</returns>
    public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
    {
        // Elbow IDs are appended to the base list, so base order comes first.
        var result = base.GetPropertyIDs(arg);

        result.Add("Duct.SilentElbowType_M");
        result.Add("Duct.Curvature_R");
        result.Add("Duct.CurveRadiusOfInsulationInside");
        result.Add("Duct.SilentElbowOffset");
        // Round elbows expose the diameter; rectangular ones expose W and H.
        if (ShapeType == ElbowType.Circle)
        {
            result.Add("Route.Duct_Phi");
        }
        else
        {
            result.Add("Route.Duct_W");
            result.Add("Route.Duct_H");
        }
        result.Add("Route.BaseFloorName1_Flow");
        result.Add("Route.BaseFloorName2_Flow");
        result.Add("Route.Height1_Flow");
        result.Add("Route.Height2_Flow");
        result.Add("Route.TopHeight1_Flow");
        result.Add("Route.TopHeight2_Flow");
        result.Add("Route.BottomHeight1_Flow");
        result.Add("Route.BottomHeight2_Flow");

        // Insulation-inclusive heights are offered only when insulation is not near zero.
        if (!Calc.IsNearZero(InsulationThickness))
        {
            result.Add("Route.TopHeightWithInsulation");
            result.Add("Route.BottomHeightWithInsulation");
            result.Add("Route.TopHeight1WithInsulation_Flow");
            result.Add("Route.BottomHeight1WithInsulation_Flow");
            result.Add("Route.TopHeight2WithInsulation_Flow");
            result.Add("Route.BottomHeight2WithInsulation_Flow");
        }
        // Hatch properties are removed because the elbow sets its own hatch in GetPrimitivesElbow.
        result.Remove("Design.HatchStyleType");
        result.Remove("Design.HatchPitch");
        result.Remove("Design.HatchWidth");

        if (ShapeType == ElbowType.Circle)
        {
            // Circle is only reported when port 1 exists, so firstItem is not null here.
            var firstItem = get_ChainedItem(1);
            if (firstItem.InsertTypeName == "オス")
            {
                // Insert-length IDs are added only for male ports and never twice.
                if (!result.Contains("Parts.ParameterWithUnit_" + "差込み代①" + "[mm]"))
                {
                    result.Add("Parts.ParameterWithUnit_" + "差込み代①" + "[mm]");
                }
                if (!result.Contains("Parts.ParameterWithUnit_" + "差込み代②" + "[mm]"))
                {
                    result.Add("Parts.ParameterWithUnit_" + "差込み代②" + "[mm]");
                }
            }
        }
        GC.KeepAlive(this);
        // External part property IDs are merged in last.
        return UnionExternalPartsPropertyIDs(result);
    }


    /// <summary>
    /// シート上のプロパティセルに対して属性ＩＤから属性状態を問い合わせる。
    /// </summary>
    /// <param name="propertyID">属性ＩＤ</param>
    /// <returns>属性状態</returns>
    public override DbEntity.PropertyState GetPropertyState(string propertyID)
    {
        var propertyState = base.GetPropertyState(propertyID);

        // Only IDs the base already marks Normal are refined; other states pass through unchanged.
        if (propertyState == PropertyState.Normal)
        {
            if (propertyID == "Duct." + "SilentElbowType" || propertyID == "Duct." + "SilentElbowType_M")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Duct.Curvature" || propertyID == "Duct.Curvature_R")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Duct." + "CurveRadiusOfInsulationInside")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Duct." + "SilentElbowOffset")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.Duct_W")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.Duct_H")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.Duct_Phi")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.TopHeight")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BottomHeight")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.Height1_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.Height2_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.TopHeight1_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.TopHeight2_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BottomHeight1_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BottomHeight2_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.TopHeight1WithInsulation_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.TopHeight2WithInsulation_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BottomHeight1WithInsulation_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BottomHeight2WithInsulation_Flow")
            {
                propertyState = PropertyState.Normal;
            }
            else if (propertyID == "Route.BaseFloorName1_Flow")
            {
                // Floor names derived from flow direction are shown but cannot be edited.
                propertyState = PropertyState.ReadOnly;
            }
            else if (propertyID == "Route.BaseFloorName2_Flow")
            {
                propertyState = PropertyState.ReadOnly;
            }
            else if (propertyID == "Parts." + "ParameterWithUnit_" + "差込み代①" + "[mm]" ||
                     propertyID == "Parts." + "ParameterWithUnit_" + "差込み代②" + "[mm]")
            {
                var firstItem = get_ChainedItem(1);
                if (firstItem.InsertTypeName == "オス")
                {
                    propertyState = PropertyState.Normal;
                }
                else
                {
                    propertyState = PropertyState.Normal;
                }
            }
            else if (propertyID == "Fabricate.NumberingIndividualName" || propertyID == "Fabricate.NumberingIndividualNumber" ||
                     propertyID == "Fabricate.NumberingFabricateName" || propertyID == "Fabricate.NumberingFabricateNumber" ||
                     propertyID == "Fabricate.NumberingPrefabName" || propertyID == "Fabricate.NumberingPrefabNumber")
            {
                propertyState = PropertyState.ReadOnly;
            }
        }

        // Any Parts ID still Normal is handed to the external part for the final state.
        if (propertyState == PropertyState.Normal && propertyID.StartsWith("Parts."))
        {
            // パーツプロパティの属性状態として、外部プロパティ部材に属性状態を問い合わせる。
            propertyState = GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
        }
        return propertyState;
    }


    /// <summary>
    /// エクスプローラ表示用のパス文字列を取得する。
    /// </summary>
    /// <returns>エクスプローラ表示用のパス文字列</returns>
    public override string GetExpSelGroup()
    {
        // The folder part of the part ID groups elbows in the explorer.
        var result = PartsID.FolderFullID;
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// エクスプローラ表示用のパス文字列を取得する。
    /// </summary>
    /// <returns>エクスプローラ表示用のパス文字列</returns>
    public override string GetExpSelItem()
    {
        var result = PartsID.FullID;
        // The item path appends sizes: rectangular gives FullID\400\300, round gives FullID\400; a
        // missing port 1 leaves just the ID.
        if (get_ChainedItem(1) != null)
        {
            if (get_ChainedItem(1).Size.IsRectDuctType())
            {
                result = result + "\\" + get_ChainedItem(1).Size.Value1;
                result = result + "\\" + get_ChainedItem(1).Size.Value2;
            }
            else
            {
                var size = get_ChainedItem(1).Size;
                result = result + "\\" + size.Value1;
            }
        }
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// 指定したＩＦＣのエンティティクラス情報を取得する
    /// </summary>
    /// <param name="representationType">属性により指定が異なるRepresentationTypeの値</param>
    /// <param name="schemaVersion">スキーマバージョン</param>
    /// <returns>エンティティクラス情報</returns>
    public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
    {
        var result = base.GetIfcEntityClass(representationType, schemaVersion);

        // Round elbows add PredefinedType ROUND and then rebuild the entity info so the key takes
        // effect.
        if (ShapeType == ElbowType.Circle)
        {
            result.AddTypeClassKey("PredefinedType", "ROUND", true);
            result.InitIfcEntityInfos();
        }
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// スポットアラインメントを検索する
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="alignmentKey">アラインメント判定キー</param>
    /// <param name="alignmentHeight">アラインメント高さ</param>
    /// <returns>ポイントオブジェクト</returns>
    public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
    {
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            // A port 2 direction with no Z component means a level elbow; any Z means it turns up
            // or down.
            var point = get_ChainedItem(2).Vector;
            if (Calc.IsNearZero(point.Z))
            {
                GC.KeepAlive(this);
                return GetAlignmentItemsElbow(viewport, alignmentHeight);
            }
            else
            {
                return GetAlignmentItemsElbowUpOrDown(viewport, alignmentHeight);
            }
        }
        return null;
    }


    /// <summary>
    /// スポットアラインメントを検索する
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="alignmentHeight">アラインメント高さ</param>
    /// <returns>ポイントオブジェクト</returns>
    public SpotCreateAlignmentItem[] GetAlignmentItemsElbow(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            // Port points are raised or lowered by half each port's height for Upper and Lower;
            // Center keeps them.
            var sp1 = get_ChainedItem(1).Point;
            var sp2 = get_ChainedItem(2).Point;
            if (alignmentHeight == SpotCreateAlignmentHeights.Upper)
            {
                sp1 += Normal * get_ChainedItem(1).Size.Value2 * 0.5;
                sp2 += Normal * get_ChainedItem(2).Size.Value2 * 0.5;
            }
            else if (alignmentHeight == SpotCreateAlignmentHeights.Lower)
            {
                sp1 -= Normal * get_ChainedItem(1).Size.Value2 * 0.5;
                sp2 -= Normal * get_ChainedItem(2).Size.Value2 * 0.5;
            }

            // p1 and p2 are port 1's side edges across YVector, p3 and p4 port 2's.
            var p1 = sp1 + (get_ChainedItem(1).YVector * get_ChainedItem(1).Size.Value1 * 0.5);
            var p2 = sp1 - (get_ChainedItem(1).YVector * get_ChainedItem(1).Size.Value1 * 0.5);
            var p3 = sp2 - (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5);
            var p4 = sp2 + (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5);

            // Code 1 marks port 1's centre, 2 port 2's centre, 0 every other point.
            var items = new SpotCreateAlignmentItems();
            items.AddItem(0, p1);
            items.AddItem(1, sp1);
            items.AddItem(0, p3);
            items.AddItem(0, p2);
            items.AddItem(2, sp2);
            items.AddItem(0, p4);
            var c = new Line();

            // A crossing is added only when GetCrossPoint succeeds and its result segment is
            // shorter than 0.001, so only lines that actually meet contribute.
            if (Line.GetCrossPoint(p1, p2, p3, p4, ref c) && c.Length() < 0.001)
            {
                items.AddItem(0, c.S);
            }

            // Further crossings of the edge lines extended along each port's direction give the
            // corner points of the bend.
            if (Line.GetCrossPoint(p2, p2 + get_ChainedItem(1).Vector, p4, p4 + get_ChainedItem(2).Vector, ref c) && c.Length() < 0.001)
            {
                items.AddItem(0, c.S);
            }

            if (Line.GetCrossPoint(sp1, sp1 + get_ChainedItem(1).Vector, sp2, sp2 + get_ChainedItem(2).Vector, ref c) && c.Length() < 0.001)
            {
                items.AddItem(0, c.S);
            }

            if (Line.GetCrossPoint(p1, p1 + get_ChainedItem(1).Vector, p3, p3 + get_ChainedItem(2).Vector, ref c) && c.Length() < 0.001)
            {
                items.AddItem(0, c.S);
            }
            var result = items.ToArray();
            GC.KeepAlive(this);
            return result;
        }
        return null;
    }


    /// <summary>
    /// スポットアラインメントを検索する
    /// </summary>
    /// <param name="viewport">ビューポート</param>
    /// <param name="alignmentHeight">アラインメント高さ</param>
    /// <returns>ポイントオブジェクト</returns>
    public SpotCreateAlignmentItem[] GetAlignmentItemsElbowUpOrDown(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
    {
        if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
        {
            // Port 1's points sit on its -YVector side, with upper and lower variants half its
            // height along its normal.
            var p1 = get_ChainedItem(1).Point - (get_ChainedItem(1).YVector * get_ChainedItem(1).Size.Value1 * 0.5);
            var p1U3 = p1 + (get_ChainedItem(1).Normal * get_ChainedItem(1).Size.Value2 * 0.5);
            var p1D3 = p1 - (get_ChainedItem(1).Normal * get_ChainedItem(1).Size.Value2 * 0.5);
            // cc is port 1's height; cl and ch lie half its width below and above, e.g. cc 3000
            // and width 400 give 2800 and 3200.
            var cc = get_ChainedItem(1).Point.Z;
            var cl = cc - get_ChainedItem(1).Size.Value1 * 0.5;
            var ch = get_ChainedItem(1).Size.Value1 * 0.5 + cc;

            var p2 = get_ChainedItem(2).Point;
            // All four corners of port 2's section are offered.
            var p2D4 = p2 + (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5) - (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);
            var p2D3 = p2 - (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5) - (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);
            var p2U3 = p2 + (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5) + (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);
            var p2U4 = p2 - (get_ChainedItem(2).YVector * get_ChainedItem(2).Size.Value1 * 0.5) + (get_ChainedItem(2).Normal * get_ChainedItem(2).Size.Value2 * 0.5);

            var items = new SpotCreateAlignmentItems();
            items.AddItem(0, p1U3);
            items.AddItem(1, p1);
            items.AddItem(0, p1D3);
            items.AddItem(0, p2D4);
            items.AddItem(0, p2D3);
            items.AddItem(2, p2);
            items.AddItem(0, p2U3);
            items.AddItem(0, p2U4);

            var vc = get_ChainedItem(2).Vector;
            // Every item's Z is then overridden by the requested height; which requests change it
            // depends on whether port 2 turns up or down.
            foreach (var item in items)
            {
                var cz = vc.Z;
                // Turning up: Center uses cc and Lower uses cl; Upper keeps the computed Z.
                if (0 <= cz)
                {
                    if (alignmentHeight == SpotCreateAlignmentHeights.Center)
                    {
                        item.Point.Z = cc;
                    }
                    else if (alignmentHeight == SpotCreateAlignmentHeights.Lower)
                    {
                        item.Point.Z = cl;
                    }
                }
                else
                {
                    // Turning down: Center uses cc and Upper uses ch; Lower keeps the computed Z.
                    if (alignmentHeight == SpotCreateAlignmentHeights.Center)
                    {
                        item.Point.Z = cc;
                    }
                    else if (alignmentHeight == SpotCreateAlignmentHeights.Upper)
                    {
                        item.Point.Z = ch;
                    }
                }
            }
            var result = items.ToArray();
            GC.KeepAlive(this);
            return result;
        }
        return null;
    }


    /// <summary>
    /// 配管探索ポイントを作成する
    /// </summary>
    /// <param name="drawingSurface">図面サーフェイス</param>
    /// <returns>配管探索ポイント</returns>
    public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
    {
        // No elbow-specific search points; the base builds them.
        return base.CreateSearchPoints(drawingSurface);
    }


    /// <summary>
    /// 配管トラッカーを作成する
    /// </summary>
    /// <param name="drawingSurface">図面サーフェイス</param>
    /// <returns>配管トラッカー</returns>
    public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
    {
        // No elbow-specific trackers; the base builds them.
        return base.CreateTrackers(drawingSurface);
    }


    /// <summary>
    /// 接続口アイテムを設定する。
    /// </summary>
    /// <param name="chains">接続口アイテム</param>
    public override void SetChainedItem(ChainedItems chains)
    {
        // Backup runs before the port list is replaced with a new empty collection.
        Backup();
        items = new ChainedItems();

        // Ports are made from the incoming numbers 1 and 2; if either fails, the list stays empty
        // and only a debug message is issued.
        var chash = MakeChainedItem(1, chains[1]);
        var chass = MakeChainedItem(2, chains[2]);

        if (chash != null && chass != null)
        {
            // CircleToRectChainedItem runs on both ports before the kink test.
            CircleToRectChainedItem(chash, chass, null, null);

            var chas = new ChainedItem[]
            {
                chash,
                chass
            };

            // くきれていない場合
            if (!IsKinkChainedItem(chas))
            {
                // Port 2 takes port 1's size and point, so both start at the same corner and are
                // then pushed out along their own directions.
                chass.Size.Value1 = chash.Size.Value1;
                chass.Size.Value2 = chash.Size.Value2;
                chass.Point = chash.Point;

                // Both widths are now equal, so wmax is port 1's width.
                var wmax = System.Math.Max(chash.Size.Value1, chass.Size.Value1);
                var angle = ValleLia.Math.Plane.GetRotateAngle(PartsAlignmentInfo.Normal, chains[1].Vector, chains[2].Vector);
                // Inner radius is slot 1 times the width, and each leg is radius / tan(half
                // angle): ratio 1.0, width 400 and 90 degrees give 400 for both length2 and
                // length1.
                var radiusOfInside = (double)data[1] * wmax;
                var halfAngle = angle * 0.5;
                var length2 = System.Math.Abs(radiusOfInside / System.Math.Tan(ValleLia.Math.Angle.ToRadian(halfAngle)));
                var length1 = System.Math.Abs(wmax / System.Math.Tan(ValleLia.Math.Angle.ToRadian(halfAngle)));

                chash.Length = length2;

                // Port 1 moves out along its incoming direction by length2.
                var v1 = chains[1].Vector * length2; // 直線長さの補正
                chash.Point += v1;

                // Spiral ports become male inserts, taking the stored insert length or 50 when
                // none is stored; other ports have their connection and insert fields cleared.
                if (chash.Size.IsSpiralDuctCategory()) // スパイラルダクト系のとき
                {
                    chash.ConnectTypeName = "差込み(円形)";
                    chash.InsertTypeName = "オス";
                    {
                        string temp = null;
                        if (TryGetPropertyValue("差込み代①", ref temp))
                        {
                            chash.InsertLength = StringConvert.ToDouble(temp);
                        }
                        else
                        {
                            chash.InsertLength = 50.0;
                        }
                    }
                }
                else
                {
                    chash.ConnectTypeName = "";
                    chash.InsertTypeName = "";
                    chash.InsertLength = 0;
                }

                // Port 2 gets the same length as port 1 and moves out along its own direction.
                var l2 = chash.Length;
                chass.Length = l2;

                var v2 = chains[2].Vector * l2; // 直線長さの補正
                chass.Point += v2;

                if (chass.Size.IsSpiralDuctCategory()) // スパイラルダクト系のとき
                {
                    chass.ConnectTypeName = "差込み(円形)";
                    chass.InsertTypeName = "オス";
                    {
                        string temp = null;
                        if (TryGetPropertyValue("差込み代②", ref temp))
                        {
                            chass.InsertLength = StringConvert.ToDouble(temp);
                        }
                        else
                        {
                            chass.InsertLength = 50.0;
                        }
                    }
                }
                else
                {
                    chass.ConnectTypeName = "";
                    chass.InsertTypeName = "";
                    chass.InsertLength = 0;
                }
                // Spacing between the two pushed-out ports, checked against a minimum below.
                var myLength = chash.Point.Distance(chass.Point);

                // The minimum is (half the width plus insulation plus slot 2) / sin 45: width 400,
                // insulation 50 and slot 2 of 100 give 350 / 0.7071, about 495.
                var r = (double)data[2];
                var sc = InsulationThickness + r;
                var len = chash.Size.Value1 * 0.5 + sc;
                var l = len / System.Math.Sin(ValleLia.Math.Angle.ToRadian(45.0));

                // An angle whose tangent makes length1 near zero falls back to the minimum itself.
                if (Calc.IsNearZero(length1))
                {
                    length1 = l;
                }
                // At 90 degrees with ratio 1.0 the ports end about 565.7 apart, above 495, so
                // nothing changes; ratio 0.5 leaves them about 282.8 apart and triggers the
                // correction.
                if (myLength < l)
                {
                    var v = chains[2].Vector * length1;
                    var pv = chains[1].Vector * length1 - v;

                    // pl is the spacing the legs would give at length1; when the two directions
                    // make it zero the correction is skipped.
                    var pl = pv.Length();
                    if (pl != 0)
                    {
                        // Slot 1 is overwritten with the ratio the minimum needs: with ratio 0.5,
                        // l / pl is about 495 / 565.7, roughly 0.875, before Calc.RoundUp, so this
                        // method can change the stored curvature.
                        data[1] = Calc.RoundUp(l / pl, 1);
                        var pr = (double)data[1] * wmax;
                        // 相対位置を計算
                        var length = System.Math.Abs(pr / System.Math.Tan(ValleLia.Math.Angle.ToRadian(halfAngle)));

                        // 補正
                        length -= length2;

                        chash.Length = chash.Length + length;
                        chass.Length = chass.Length + length;

                        var vh = chains[1].Vector * length;
                        chash.Point += vh;

                        var vs = chains[2].Vector * length;
                        chass.Point += vs;
                    }
                }
            }

            // Ports are added in number order 1 then 2.
            items.Add(chash);
            items.Add(chass);

            // With a paper symbol available, its single-line lengths are written into the ports as
            // the last step.
            var paperSymbolPath = GetPartsLanguageSymbolPartsPath(GetPaperSymbolPath());
            if (!string.IsNullOrEmpty(paperSymbolPath))
            {
                UpdateChainedItem_SingleLength(GetPartsItem(paperSymbolPath)); // 鏡像等で切断長が反転する場合がある為
            }
        }
        else
        {
            // Nothing is added to items in this case, so the elbow is left without ports.
            App.Message.Debug("消音エルボのチェインアイテム設定がおかしい");
            GC.KeepAlive(this);
        }
    }


    /// <summary>
    /// ダクトコピー用に必要なパラメータを取得する
    /// </summary>
    /// <returns>ダクトコピー用パラメータ</returns>
    public override SettingsProvider GetSpotPartsParameters()
    {
        // temp is reused across reads; each entry is stored only when its own read succeeds.
        SettingsProvider p = new SettingsProvider();
        string temp = "";
        if (ShapeType == ElbowType.Circle)
        {
            // Size reads use the FixedSizePropertyKey prefix, while the stored keys are the plain
            // names SetSpotPartsParameters reads.
            if (GetParameter(FixedSizePropertyKey + "Duct_Phi", ref temp))
            {
                p.set_String("Duct_Phi", temp);
            }
        }
        else
        {
            if (GetParameter(FixedSizePropertyKey + "Duct_W", ref temp))
            {
                p.set_String("Duct_W", temp);
            }
            if (GetParameter(FixedSizePropertyKey + "Duct_H", ref temp))
            {
                p.set_String("Duct_H", temp);
            }
        }
        if (GetParameter("Curvature", ref temp))
        {
            p.set_String("Curvature", temp);
        }
        if (GetParameter("SilentElbowType", ref temp))
        {
            p.set_String("SilentElbowType", temp);
        }
        if (GetParameter("SilentElbowOffset", ref temp))
        {
            p.set_String("SilentElbowOffset", temp);
        }
        if (GetParameter("InsulationThickness", ref temp))
        {
            p.set_String("InsulationThickness", temp);
        }
        if (GetParameter("Insulation", ref temp))
        {
            p.set_String("Insulation", temp);
        }
        string key = "T16";
        // T16 is stored as a boolean, not through GetParameter.
        p.set_Boolean(key, T16);
        GC.KeepAlive(this);
        return p;
    }


    /// <summary>
    /// ダクトコピー時のダクト寸法取得時に必要なパラメータを設定する
    /// </summary>
    /// <param name="params">ダクトパラメータ</param>
    /// <param name="isSetSize">サイズを設定するか</param>
    public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
    {
        // A null provider does nothing.
        if (@params != null)
        {
            ElbowType shapeType;
            double phi = 0;
            double width;
            double height;
            // IsCircle picks the shape; round sizes default to 600 for both dimensions,
            // rectangular to 400 by 400.
            if (@params.GetBoolean("IsCircle", false))
            {
                shapeType = ElbowType.Circle;
                phi = @params.GetDouble("Duct_Phi", 600.0);
                height = phi;
                width = phi;
            }
            else
            {
                shapeType = ElbowType.Rectangle;
                height = @params.GetDouble("Duct_H", 400.0);
                width = @params.GetDouble("Duct_W", 400.0);
            }

            // With no ports yet, a start and end port are built from the alignment info and passed
            // through SetChainedItem.
            if (this.ChainedItems.Count == 0)
            {
                var angle = @params.GetDouble("角度", 90.0);
                var chainedItems = new ChainedItems();

                var startItem = new ChainedItem();
                var size = new Size();
                startItem.Size = size;
                if (shapeType == ElbowType.Circle)
                {
                    // Round ports use the spiral category, so SetChainedItem makes them male
                    // inserts.
                    size.Category = "スパイラルダクト系";
                }
                else
                {
                    startItem.Size.Category = GetPropertyValue("接続口種類");
                }
                startItem.Size.Value1 = width;
                startItem.Size.Value2 = height;
                // The start port faces against the alignment vector at the alignment point.
                startItem.Vector = -PartsAlignmentInfo.Vector;
                startItem.Normal = PartsAlignmentInfo.Normal;
                startItem.No = 1;
                startItem.Point = PartsAlignmentInfo.Point;
                startItem.ConnectEnd = true;

                var endItem = new ChainedItem();
                endItem.Copy(startItem);
                endItem.Size.Value1 = width;
                endItem.Size.Value2 = height;
                // The end port is the start port turned about its normal by angle - 180: the
                // default 90 gives a -90 degree turn.
                var rotation = Matrix.RotationV(endItem.Normal, angle - 180.0);
                endItem.Vector = endItem.Vector * rotation;
                endItem.No = 2;
                var offset = PartsAlignmentInfo.Normal * (endItem.Size.Value2 - height) * 0.5;
                endItem.Point += offset;
                endItem.ConnectEnd = true;

                chainedItems.Add(startItem);
                chainedItems.Add(endItem);
                // SetChainedItem runs before the curvature below is applied, so it uses whatever
                // slot 1 held at this time.
                SetChainedItem(chainedItems);
            }
            else if (isSetSize)
            {
                if (shapeType == ElbowType.Circle)
                {
                    SetParameter("Duct_Phi", phi.ToString());
                }
                else
                {
                    SetParameter("Duct_W", width.ToString());
                    SetParameter("Duct_H", height.ToString());
                }
            }
            SetParameter("SilentElbowType", @params.GetString("SilentElbowType", "RL"));

            // The mere presence of this key resets slot 3 to 0, whatever its value.
            if (@params.ContainsKey("CurveRadiusOfInside"))
            {
                SetParameter("CurveRadiusOfInside", "0.0");
            }
            // A positive CurvatureInside sets the ratio to (half the width + v) / width: width 400
            // and v 50 give 250 / 400 = 0.625.
            if (0.0 < @params.GetDouble("CurvatureInside", 0.0))
            {
                double v = @params.GetDouble("CurvatureInside", 50.0);
                double wmax = System.Math.Max(get_DuctW(1), get_DuctW(2));
                double curvature = (wmax * 0.5 + v) / wmax;
                SetParameter("Curvature", curvature.ToString());
            }
            else
            {
                // Otherwise the given Curvature string, or 1.0, is applied.
                SetParameter("Curvature", @params.GetString("Curvature", "1.0"));
            }
            // Offset, insulation and T16 default to 100, 50 and false when absent.
            SetParameter("SilentElbowOffset", @params.GetString("SilentElbowOffset", "100.0"));
            SetParameter("InsulationThickness", @params.GetString("InsulationThickness", "50.0"));
            this.T16 = @params.GetBoolean("T16", false);
            GC.KeepAlive(this);
        }
    }


    /// <summary>
    /// このエンティティが指定されたエンティティと近似しているかどうかを問い合わせる。
    /// </summary>
    /// <param name="entity">指定エンティティ</param>
    /// <returns>true:近似している、false:異なっている</returns>
    public override bool IsNearShape(Entity entity)
    {
        // Only another elbow can match; then the base shape test and the round/rectangular shape
        // must agree.
        var pipe = entity as SilentElbow;
        if (pipe == null)
        {
            return false;
        }
        if (!base.IsNearShape(entity))
        {
            return false;
        }

        if (this.ShapeType != pipe.ShapeType)
        {
            GC.KeepAlive(this);
            return false;
        }

        if (this.Data.Count >= 4)
        {
            if (pipe.Data.Count >= 4)
            {
                // The type code must match exactly; slots 1 to 3 only need to agree within
                // IsNearValue.
                if (this.Data.Count > 0 && (string)this.get_Data(0) != (string)pipe.get_Data(0))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                for (int i = 1; i < 4; i++)
                {
                    double myValue = (double)pipe.get_Data(i);
                    if (!Calc.IsNearValue((double)this.get_Data(i), myValue))
                    {
                        return false;
                    }

                }
                GC.KeepAlive(this);
                return true;
            }
        }
        // Either data list shorter than four slots counts as different.
        GC.KeepAlive(this);
        return false;
    }

    /// <summary>
    /// 消音エルボの形状情報を再構築する。
    /// </summary>
    /// <param name="type">消音エルボのタイプ名</param>
    /// <param name="width1">ダクトの片方の幅</param>
    /// <param name="height1">ダクトの片方の高さ</param>
    /// <param name="width2">ダクトのもう片方の幅</param>
    /// <param name="height2">ダクトのもう片方の高さ</param>
    /// <param name="angle">角度</param>
    /// <param name="r">比率</param>
    /// <param name="deflection1">たわみ１</param>
    /// <param name="deflection2">たわみ２</param>
    /// <param name="displacement">変位</param>
    /// <param name="radiusOfInside">内側の半径</param>
    /// <param name="radiusOfOutside">外側の半径</param>
    /// <param name="straight1">ストレート１</param>
    /// <param name="straight2">ストレート２</param>
    /// <param name="center">中心点ポイント</param>
    /// <param name="normal">法線</param>
    /// <param name="vector">ベクトル</param>
    protected Primitives GetPrimitivesElbow(string type, double width1, double height1, double width2, double height2, double angle, double r, double deflection1, double deflection2, double displacement, double radiusOfInside, double radiusOfOutside, double straight1, double straight2, Point center, Point normal, Point vector)
    {
        var prims = new Primitives();
        // A CubeBend is used only for type RR with equal ends, zero inner and outer radii and no
        // displacement; every other case uses CubeVarious.
        if (type == "RR" && Calc.IsNearValue(width1, width2) && Calc.IsNearValue(height1, height2) && radiusOfInside == 0.0 && radiusOfOutside == 0.0 && displacement == 0.0)
        {
            var elbow = new CubeBend();
            elbow.HideShapeOfLower = false;
            elbow.HideShapeOfUpper = false;
            // Theta is the bend angle plus 180, so 90 gives 270.
            elbow.Theta = angle + 180.0;
            elbow.ShapeOfLower.Center = center;
            elbow.ShapeOfLower.Width = width1;
            elbow.ShapeOfLower.Height = height1;
            elbow.ShapeOfLower.Normal = normal;
            elbow.ShapeOfLower.Vector = vector;
            // Callers pass the outer radius in r, which becomes the bend's deflection here.
            elbow.Deflection = r;
            elbow.StraightOfLower = straight1;
            elbow.StraightOfUpper = straight2;

            elbow.HatchStyle = 1;
            {
                // Hatch pitch and width come from drawing settings, each defaulting to 1.
                var ss = "StaticSettings.Facility.SilentElbowHatchPitch";
                elbow.HatchPitch = DrawingSettings.GetSingle(ss, 1f);
            }
            {
                var ss = "StaticSettings.Facility.SilentElbowHatchWidth";
                elbow.HatchWidth = DrawingSettings.GetInt16(ss, 1);
            }

            // T16 elbows get their own hatch on top of the default one.
            if (T16)
            {
                SetT16Hatch(elbow);
            }

            prims.Add("Elbow", elbow);
        }
        else
        {
            var elbow = new CubeVarious();
            elbow.HideShapeOfLower = false;
            elbow.HideShapeOfUpper = false;
            // The varied cube takes the inner radius from its argument; the caller passes 0 as the
            // outer radius.
            elbow.CurveRadiusOfInside = radiusOfInside;
            elbow.CurveRadiusOfOutside = radiusOfOutside;
            elbow.Theta = angle + 180.0;
            elbow.WidthOfUpper = width2;
            elbow.HeightOfUpper = height2;
            elbow.ShapeOfLower.Center = center;
            elbow.ShapeOfLower.Width = width1;
            elbow.ShapeOfLower.Height = height1;
            // Displacement offsets the upper end along the Y vector.
            elbow.OffsetOfYVector = displacement;
            elbow.ShapeOfLower.Normal = normal;
            elbow.ShapeOfLower.Vector = vector;
            elbow.DeflectionOfLower = deflection1;
            elbow.DeflectionOfUpper = deflection2;
            elbow.StraightOfLower = straight1;
            elbow.StraightOfUpper = straight2;
            elbow.HatchStyle = 1;
            {
                var ss = "StaticSettings.Facility.SilentElbowHatchPitch";
                elbow.HatchPitch = DrawingSettings.GetSingle(ss, 1f);
            }
            {
                var ss = "StaticSettings.Facility.SilentElbowHatchWidth";
                elbow.HatchWidth = DrawingSettings.GetInt16(ss, 1);
            }

            // Known codes set the matching Type flag; an unknown code leaves the CubeVarious
            // default type.
            if (type == "RR")
            {
                elbow.Type = CubeVarious.TypeFlag.RR;
            }
            else if (type == "RL")
            {
                elbow.Type = CubeVarious.TypeFlag.RL;
            }
            else if (type == "LR")
            {
                elbow.Type = CubeVarious.TypeFlag.LR;
            }
            else if (type == "LL")
            {
                elbow.Type = CubeVarious.TypeFlag.LL;
            }
            else if (type == "SS")
            {
                elbow.Type = CubeVarious.TypeFlag.SS;
            }
            else if (type == "SR")
            {
                elbow.Type = CubeVarious.TypeFlag.SR;
            }
            else if (type == "SL")
            {
                elbow.Type = CubeVarious.TypeFlag.SL;
            }
            else if (type == "RS")
            {
                elbow.Type = CubeVarious.TypeFlag.RS;
            }
            else if (type == "LS")
            {
                elbow.Type = CubeVarious.TypeFlag.LS;
            }

            if (T16)
            {
                SetT16Hatch(elbow);
            }

            prims.Add("Elbow", elbow);
        }
        GC.KeepAlive(this);
        return prims;
    }


    /// <summary>
    /// 消音エルボの形状情報を再構築する。
    /// </summary>
    /// <param name="type">消音エルボのタイプ名</param>
    /// <param name="width1">ダクトの片方の幅</param>
    /// <param name="height1">ダクトの片方の高さ</param>
    /// <param name="width2">ダクトのもう片方の幅</param>
    /// <param name="height2">ダクトのもう片方の高さ</param>
    /// <param name="angle">角度</param>
    /// <param name="r">比率</param>
    /// <param name="deflection1">たわみ１</param>
    /// <param name="deflection2">たわみ２</param>
    /// <param name="displacement">変位</param>
    /// <param name="radiusOfInside">内側の半径</param>
    /// <param name="radiusOfOutside">外側の半径</param>
    /// <param name="center">中心点ポイント</param>
    /// <param name="normal">法線</param>
    /// <param name="vector">ベクトル</param>
    protected Primitives GetPrimitivesElbow(string type, double width1, double height1, double width2, double height2, double angle, double r, double deflection1, double deflection2, double displacement, double radiusOfInside, double radiusOfOutside, Point center, Point normal, Point vector)
    {
        // Same shape with no straight legs at either end.
        var result = GetPrimitivesElbow(type, width1, height1, width2, height2, angle, r, deflection1, deflection2, displacement, radiusOfInside, radiusOfOutside, 0, 0, center, normal, vector);
        GC.KeepAlive(this);
        return result;
    }


    /// <summary>
    /// 部材のオブジェクトデータを取得する
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <returns>オブジェクトデータ</returns>
    protected Primitives GetPrimitivesElbow(IDrawingSurface drawingSurface)
    {
        // Fewer than four slots means the shape cannot be built and null is returned.
        if (data.Count < 4)
        {
            GC.KeepAlive(this);
            return null;
        }

        double flange_w = 0;
        double flange_h = 0;
        double b = 0;
        // Only the flange width is used below, as the neck routine's correction.
        GetFlangeSize(get_ChainedItem(1), ref flange_w, ref flange_h, ref b);

        // Slot 2 serves as the neck length for every drawing path.
        var neckLength = (double)data[2];

        Primitives prims;
        // Single-line drawing either hides the part, draws it real size, or draws the paper
        // symbol.
        if (canSingleDepiction(drawingSurface))
        {
            if (get_SingleHide(drawingSurface.ViewportID))
            {
                return GetPrimitivesBasePoint(drawingSurface);
            }

            if (IsRealSizeSingle(drawingSurface))
            {
                prims = GetPrimitivesElbowDouble(drawingSurface, neckLength);
            }
            else
            {
                prims = GetPrimitivesPaperSize(drawingSurface);
            }

            // A DummyPoint result means the mark was hidden, so nothing more is added to it.
            if (prims != null && !prims.Contains("DummyPoint"))
            {
                var verticalPrims = GetPrimitivesVerticalSymbol(drawingSurface, neckLength);
                if (verticalPrims != null)
                {
                    foreach (var key in verticalPrims.Keys)
                    {
                        prims.Add(key, verticalPrims[key]);
                    }
                }

                // An empty result still gets a dummy point so the part keeps a presence on the
                // drawing.
                if (prims.Count == 0)
                {
                    prims.Add("DummyPoint", GetDummyPointPrimitive(BasePoint));
                }
                else if (SingleLineSetting.UseSolidLineValve)
                {
                    // The solid-line setting turns every primitive's pen pattern to 1.
                    foreach (var prim in prims.Values)
                    {
                        prim.SetPenPattern(1);
                    }
                }
            }
        }
        else
        {
            // Full drawing adds neck primitives, passing the neck length first and the flange
            // width second.
            prims = GetPrimitivesElbowDouble(drawingSurface, neckLength);
            if (prims != null)
            {
                var neckPrims = GetPrimitivesNeckDouble(drawingSurface, neckLength, flange_w);
                foreach (var key in neckPrims.Keys)
                {
                    prims.Add(key, neckPrims[key]);
                }
            }
        }

        return prims;
    }


    /// <summary>
    /// 実寸表示の消音エルボのオブジェクトデータを取得する
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <param name="flange_w">ネック長さ</param>
    /// <returns>オブジェクトデータ</returns>
    protected Primitives GetPrimitivesElbowDouble(IDrawingSurface drawingSurface, double flange_w)
    {
        // The parameter receives the neck length from its caller.
        var item_prims = new Primitives();

        var type = (string)data[0];
        // An empty type code means nothing can be drawn.
        if (string.IsNullOrEmpty(type))
        {
            return null;
        }

        var insulation = InsulationThickness;
        var radiusOfInside = (double)data[3];
        var angle = ValleLia.Math.Plane.GetRotateAngle(PartsAlignmentInfo.Normal, get_ChainedItem(1).Vector, get_ChainedItem(2).Vector);
        var widthMax = System.Math.Max(get_ChainedItem(1).Size.Value1, get_ChainedItem(2).Size.Value1);
        // The outer radius is slot 1 times the wider port width; t is half the bend angle.
        var radiusOfOutside = (double)data[1] * widthMax;
        var t = angle * 0.5;

        var difference = get_ChainedItem(1).Point - get_ChainedItem(2).Point;
        // Displacement is the offset between the port points along the alignment normal; NaN
        // aborts drawing.
        var displacement = difference.ComponentsOfVector(PartsAlignmentInfo.Normal);
        if (double.IsNaN(displacement))
        {
            return null;
        }

        double length1;
        double length2;
        // For LR: radius 400, width 400, 90 degrees and neck 100 give lson 200, tan(135) = -1,
        // length_sub -200, legs -300, radius tan(45) × -300 + 400 = 100, then legs -400.
        if (type == "LR")
        {
            var lson = radiusOfOutside - (widthMax * 0.5);
            var angle180 = 180 - t;
            var length_sub = lson / System.Math.Tan(ValleLia.Math.Angle.ToRadian(angle180));

            length1 = length_sub - flange_w;
            length2 = length_sub - flange_w;
            radiusOfOutside = System.Math.Tan(ValleLia.Math.Angle.ToRadian(t)) * System.Math.Max(length1, length2) + radiusOfOutside;

            length1 = length1 - flange_w;
            length2 = length2 - flange_w;
        }
        else
        {
            // Other types with a positive neck enlarge the radius by tan(half angle) times the
            // neck, e.g. 400 + 1 × 100 = 500, and keep no straights; a zero or negative neck
            // becomes straights of its negation.
            if (flange_w > 0)
            {
                radiusOfOutside = radiusOfOutside - System.Math.Tan(ValleLia.Math.Angle.ToRadian(-angle * 0.5)) * flange_w;
                length1 = 0;
                length2 = 0;
            }
            else
            {
                length1 = -flange_w;
                length2 = -flange_w;
            }
        }

        double deflection1 = 0;
        double deflection2 = 0;
        // At 90 degrees this is tan(135) = -1, so both deflections equal the negated radius; a
        // zero tangent leaves them 0.
        var pt = System.Math.Tan(ValleLia.Math.Angle.ToRadian((angle + 180) * 0.5));
        if (pt != 0)
        {
            deflection1 = pt * radiusOfOutside;
            deflection2 = deflection1;
        }

        var info = PartsAlignmentInfo;
        var yVectorN = -info.YVector;
        var v1 = get_ChainedItem(1).Vector * flange_w;
        // The shape starts at port 1's point moved back along its direction by the neck length.
        var center = get_ChainedItem(1).Point - v1;
        // Insulation is added on both sides: a 400 port with 50 insulation draws 500 wide.
        var thickness = insulation * 2;

        double width;
        double height;
        double widthUpper;
        double heightUpper;
        // Round elbows use the diameter for both width and height.
        if (ShapeType == ElbowType.Circle)
        {
            width = get_ChainedItem(1).Size.Value1 + thickness;
            height = get_ChainedItem(1).Size.Value1 + thickness;
            widthUpper = get_ChainedItem(2).Size.Value1 + thickness;
            heightUpper = get_ChainedItem(2).Size.Value1 + thickness;
        }
        else
        {
            width = get_ChainedItem(1).Size.Value1 + thickness;
            height = get_ChainedItem(1).Size.Value2 + thickness;
            widthUpper = get_ChainedItem(2).Size.Value1 + thickness;
            heightUpper = get_ChainedItem(2).Size.Value2 + thickness;
        }

        var prims = GetPrimitivesElbow(type, width, height, widthUpper, heightUpper,
                                angle, radiusOfOutside, deflection1, deflection2, displacement, radiusOfInside, 0, length1,
                                length2, center, info.Vector, yVectorN);

        // Keys are prefixed with Elbow, so the inner Elbow key becomes ElbowElbow.
        foreach (var key in prims.Keys)
        {
            item_prims.Add("Elbow" + key, prims[key]);
        }

        return item_prims;
    }


    /// <summary>
    /// ネック部分のオブジェクトデータを取得する
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <param name="flange_w">フランジ幅</param>
    /// <param name="flange_w_o">フランジ幅修正分</param>
    /// <returns>オブジェクトデータ</returns>
    protected Primitives GetPrimitivesNeckDouble(IDrawingSurface drawingSurface, double flange_w, double flange_w_o)
    {
        var prims = new Primitives();

        if (ShapeType == ElbowType.Circle)
        {
            // Round necks are cylinders of the neck length at each port, drawn only for a positive
            // length.
            if (flange_w > 0)
            {
                {
                    var item = new Cylinder();
                    item.Depth = flange_w;

                    {
                        var v = get_ChainedItem(1).Point;
                        item.ShapeOfLower.Center = v;
                    }
                    item.ShapeOfLower.Radius = get_ChainedItem(1).Size.Value1 * 0.5;
                    // Each neck's base sits on the port point and faces back along the port
                    // direction.
                    item.ShapeOfLower.Normal = -get_ChainedItem(1).Vector;
                    item.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                    item.HideShapeOfLower = false;
                    item.HideShapeOfUpper = false;

                    if (T16) SetT16Hatch(item);

                    prims.Add("neck1", item);
                }

                //----------------------------------

                {
                    var item = new Cylinder();
                    item.Depth = flange_w;

                    {
                        var v = get_ChainedItem(2).Point;
                        item.ShapeOfLower.Center = v;
                    }
                    item.ShapeOfLower.Radius = get_ChainedItem(2).Size.Value1 * 0.5;
                    item.ShapeOfLower.Normal = -get_ChainedItem(2).Vector;
                    item.ShapeOfLower.Vector = get_ChainedItem(2).YVector;
                    item.HideShapeOfLower = false;
                    item.HideShapeOfUpper = false;

                    if (T16) SetT16Hatch(item);

                    prims.Add("neck2", item);
                }
            }

        }
        else
        {
            // Rectangular necks always get flanges at both ports.
            CreateFlangePrimitiveWithT16(prims, "FlangeS", get_ChainedItem(1), drawingSurface);
            CreateFlangePrimitiveWithT16(prims, "FlangeE", get_ChainedItem(2), drawingSurface);

            // Cube necks cover the neck length minus the flange width, starting that flange width
            // back from the port; a result of zero or less draws none.
            var h = flange_w - flange_w_o;
            if (h > 0)
            {
                {
                    var item = new Cube();
                    item.Depth = h;

                    {
                        var v = get_ChainedItem(1).Vector * flange_w_o;
                        var v1 = get_ChainedItem(1).Point - v;
                        item.ShapeOfLower.Center = v1;
                    }
                    item.ShapeOfLower.Width = get_ChainedItem(1).Size.Value1;
                    item.ShapeOfLower.Height = get_ChainedItem(1).Size.Value2;
                    item.ShapeOfLower.Normal = -get_ChainedItem(1).Vector;
                    item.ShapeOfLower.Vector = get_ChainedItem(1).YVector;
                    // Both cube ends are hidden, leaving only the sides visible.
                    item.HideShapeOfLower = true;
                    item.HideShapeOfUpper = true;

                    if (T16) SetT16Hatch(item);

                    prims.Add("neck1", item);
                }
                {
                    var item = new Cube();
                    item.Depth = h;

                    {
                        var p = get_ChainedItem(2).Vector * flange_w_o;
                        var v2 = get_ChainedItem(2).Point - p;
                        item.ShapeOfLower.Center = v2;
                    }
                    item.ShapeOfLower.Width = get_ChainedItem(2).Size.Value1;
                    item.ShapeOfLower.Height = get_ChainedItem(2).Size.Value2;
                    item.ShapeOfLower.Normal = -get_ChainedItem(2).Vector;
                    item.ShapeOfLower.Vector = get_ChainedItem(2).YVector;
                    item.HideShapeOfLower = true;
                    item.HideShapeOfUpper = true;

                    if (T16) SetT16Hatch(item);

                    prims.Add("neck2", item);
                }
            }
        }
        GC.KeepAlive(this);
        return prims;
    }


    /// <summary>
    /// 消音エルボの図面記号（垂直面に投影されたときの図面記号）を取得する。
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <param name="thisNode">自身のコンテナノード</param>
    /// <param name="noRect">矩形を持たない図に描く</param>
    /// <param name="primitiveKey">オブジェクトデータのキー</param>
    /// <param name="itemNo">接続口番号</param>
    /// <param name="itemSubNo">もう一方の接続口番号</param>
    /// <param name="viewNormal">ビューポートの法線</param>
    /// <param name="s">線の開始位置</param>
    /// <param name="e">線の終了位置</param>
    /// <returns>オブジェクトデータ</returns>
    protected Primitives GetPrimitivesVerticalSymbol(IDrawingSurface drawingSurface, ContainerNode thisNode, bool noRect, string primitiveKey, short itemNo, short itemSubNo, Point viewNormal, Point s, Point e)
    {
        var prims = new Primitives();

        ChainedItem rectItem = null;
        var drawOtherSide = false;
        // A non-rectangular port shown at paper size gets a rectangular copy drawn as well, and
        // drawOtherSide is true when IsNoDrawOhterSide says the far side should be drawn.
        if (items[itemNo].Size.Type != SizeType.RectDuct && SingleLineSetting.VertialDuctPaperSize && !IsRealSizeSingle())
        {
            rectItem = new ChainedItem();
            rectItem.Copy(items[itemNo]);
            rectItem.Size.Category = "矩形ダクト系";
            drawOtherSide = !IsNoDrawOhterSide(drawingSurface, items[itemNo], ref thisNode);
        }

        Primitives markPrims;
        Primitives rectPrims = null;
        // A port pointing against the view normal gets a mark rotated toward the other port plus a
        // line from s to e.
        var component = items[itemNo].Vector.ComponentsOfVector(viewNormal);
        if (component < 0)
        {
            var yVector = items[itemNo].YVector;
            var rotateAngle = ValleLia.Math.Plane.GetAngle(Point.Empty, viewNormal, yVector, items[itemSubNo].Vector);
            markPrims = GetPrimitivesSingleVMark(items[itemNo], this[drawingSurface.BaseViewportID], drawingSurface, new double[] { rotateAngle });
            if (rectItem != null)
            {
                rectPrims = GetPrimitivesSingleVMark(rectItem, this[drawingSurface.BaseViewportID], drawingSurface, new double[] { rotateAngle });
            }

            var linePrims = GetPrimitivesSingleLine(s, e, false, 1.0);
            foreach (var key in linePrims.Keys)
            {
                var prim = linePrims[key];
                if (prim != null)
                {
                    prim.HL_NoneHideMeshInEntity = true;
                    prim.HL_NoneCrossLineMeshInEntity = true;
                    prim.HL_NotHiddenInEntity = true;
                    // The line ignores hidden-line masking and uses the layer's single-line pen
                    // width.
                    prim.SetPenWidth(LayerSinglePenWidth);
                }
                prims.Add(key, linePrims[key]);
            }
        }
        else
        {
            // A port facing the viewer gets an unrotated mark and no line.
            markPrims = GetPrimitivesSingleVMark(items[itemNo], this[drawingSurface.BaseViewportID], drawingSurface, new double[0]);
            if (rectItem != null)
            {
                rectPrims = GetPrimitivesSingleVMark(rectItem, this[drawingSurface.BaseViewportID], drawingSurface, new double[0]);
            }
        }

        // Without a rectangle, only face primitives are kept, trimmed toward the other port and
        // hatched; keys get the S or E suffix.
        if (noRect)
        {
            prims.Clear();
            foreach (var key in markPrims.Keys)
            {
                var prim = markPrims[key];
                if (prim != null && key == "face")
                {
                    prim.HL_NoneHideMeshInEntity = true;
                    prim.HL_NoneCrossLineMeshInEntity = true;
                    prim.HL_NotHiddenInEntity = true;
                    FaceTrimForVector(prim, items[itemSubNo].Vector, true);
                    prim.SetHatchPitch(1f);
                    prim.SetHatchStyle(1);
                    prim.SetHatchWidth(1);
                    prims.Add(key + primitiveKey, markPrims[key]);
                }
            }
            if (rectPrims != null)
            {
                foreach (var key in rectPrims.Keys)
                {
                    var prim = rectPrims[key];
                    if (prim != null && key == "face")
                    {
                        prim.HL_NoneHideMeshInEntity = true;
                        prim.HL_NoneCrossLineMeshInEntity = true;
                        prim.HL_NotHiddenInEntity = true;
                        FaceTrimForVector(prim, items[itemSubNo].Vector, drawOtherSide);
                        prim.SetHatchPitch(1f);
                        prim.SetHatchStyle(1);
                        prim.SetHatchWidth(1);
                        prims.Add(key + primitiveKey, rectPrims[key]);
                    }
                }
            }
        }
        else
        {
            // Otherwise all mark primitives are kept; faces are trimmed and hatched only in
            // paper-size vertical mode.
            foreach (var key in markPrims.Keys)
            {
                var prim = markPrims[key];
                if (prim != null)
                {
                    prim.HL_NoneHideMeshInEntity = true;
                    prim.HL_NoneCrossLineMeshInEntity = true;
                    prim.HL_NotHiddenInEntity = true;
                    if (key == "face" && !IsRealSizeSingle() && SingleLineSetting.VertialDuctPaperSize)
                    {
                        // The trim direction flips with the port's facing.
                        FaceTrimForVector(prim, items[itemSubNo].Vector, !(component < 0));
                        prim.SetHatchPitch(1f);
                        prim.SetHatchStyle(1);
                        prim.SetHatchWidth(1);
                    }
                }
                prims.Add(key + primitiveKey, markPrims[key]);
            }
            if (rectPrims != null)
            {
                foreach (var key in rectPrims.Keys)
                {
                    var prim = rectPrims[key];
                    if (prim != null && key == "face" && !IsRealSizeSingle() && SingleLineSetting.VertialDuctPaperSize)
                    {
                        prim.HL_NoneHideMeshInEntity = true;
                        prim.HL_NoneCrossLineMeshInEntity = true;
                        prim.HL_NotHiddenInEntity = true;
                        FaceTrimForVector(prim, items[itemSubNo].Vector, !(component < 0) && drawOtherSide);
                        prim.SetHatchPitch(1f);
                        prim.SetHatchStyle(1);
                        prim.SetHatchWidth(1);
                        prims.Add(key + primitiveKey, rectPrims[key]);
                    }
                }
            }
        }

        return prims;
    }


    /// <summary>
    /// 消音エルボの図面記号（垂直面に投影されたときの図面記号）を取得する。
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <param name="flange_w">フランジ幅</param>
    /// <returns>オブジェクトデータ</returns>
    protected Primitives GetPrimitivesVerticalSymbol(IDrawingSurface drawingSurface, double flange_w)
    {
        var prims = new Primitives();

        var zVector = Point.ZVector;

        // World Z is carried into drawing coordinates before the tests.
        var rmat = drawingSurface.TransformReverseMatrix;
        zVector = zVector * rmat;

        var pref = PartsAlignmentInfo;
        // Symbols are built only when the alignment normal is perpendicular to that axis.
        if (pref.Normal.IsVertical(zVector))
        {
            // ビューポートに対して垂直
            var hide = false;


            ContainerNode thisNode = null;

            if (items != null && items.Count > 0)
            {
                // hide comes from the last port whose IsParallel test succeeds with isParallel
                // false, using IsSingleEdgeSymbol.
                foreach (var key in items.Dictionary.Keys)
                {
                    var isParallel = false;
                    var vector2N = items[key].Vector;

                    if (zVector.IsParallel(vector2N, ref isParallel))
                    {
                        if (!isParallel)
                        {
                            var item = GetChainedItem(key);
                            hide = !IsSingleEdgeSymbol(item, drawingSurface, ref thisNode);
                        }
                    }
                }

                // A hidden symbol is skipped entirely unless paper-size vertical mode applies and
                // the part is not real size.
                if (hide)
                {
                    if (!base.SingleLineSetting.VertialDuctPaperSize || IsRealSizeSingle())
                    {
                        return prims;
                    }
                }
            }

            // 始端側に対して投影
            var v1 = get_ChainedItem(1).Vector * flange_w;
            // Port points are moved back by the neck length, or replaced by single-line points
            // when not drawn real size.
            var ps = get_ChainedItem(1).Point - v1;
            if (!IsRealSizeSingle(drawingSurface))
            {
                ps = GetSingleChainItemPoint(get_ChainedItem(1), drawingSurface);
            }

            //終端側に対して投影
            var v2 = get_ChainedItem(2).Vector * flange_w;
            var pe = get_ChainedItem(2).Point - v2;
            if (!IsRealSizeSingle(drawingSurface))
            {
                pe = GetSingleChainItemPoint(get_ChainedItem(2), drawingSurface);
            }

            //プリミティブ作成
            Primitives prims2 = null;
            // A port along the view axis has its point projected onto it and gets its own symbol;
            // if both ports qualify, prims2 is reassigned and only the E symbol is kept.
            if (items[1].Vector.IsParallel(zVector))
            {
                ps = get_ChainedItem(1).Project(ps);
                prims2 = GetPrimitivesVerticalSymbol(drawingSurface, thisNode, hide, "S", 1, 2, zVector, ps, pe);
            }
            if (items[2].Vector.IsParallel(zVector))
            {
                pe = get_ChainedItem(2).Project(pe);
                prims2 = GetPrimitivesVerticalSymbol(drawingSurface, thisNode, hide, "E", 2, 1, zVector, ps, pe);
            }

            if (prims2 != null)
            {
                foreach (var key in prims2.Keys)
                {
                    prims.Add(key, prims2[key]);
                }
            }
        }
        GC.KeepAlive(this);
        return prims;
    }


    /// <summary>
    /// 図面記号を描写する
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <returns>図面記号用のオブジェクトデータ</returns>
    protected Primitives GetPrimitivesPaperSize(IDrawingSurface drawingSurface)
    {
        var pref = PartsAlignmentInfo;
        // A symbol is drawn only when the symbol item has parts or property data; otherwise
        // question-mark primitives are returned.
        var item = GetSymbolPartsItem();
        if (item != null)
        {
            {
                // 部材情報が空でないなら、シンボルマークを表示する。
                if (item.Parts.Count > 0 || !item.IsEmptyPropertyDatas())
                {
                    // 単線部材の打点を求める
                    Container resultsContainerNode = null;
                    ContainerNode resultsThisNode = null;
                    bool resultsThisNodeIsAlignmentItem = false;
                    // The mark point is written straight into the alignment info used for drawing.
                    pref.Point = GetMarkPoint(drawingSurface, ref resultsContainerNode, ref resultsThisNode, ref resultsThisNodeIsAlignmentItem);

                    // Alignment items keep an interpolater of 1; others compute one from the
                    // container nodes.
                    double baseMarkInterpolater = 1;
                    if (!resultsThisNodeIsAlignmentItem)
                    {
                        baseMarkInterpolater = GetMarkInterpolater(drawingSurface, ref resultsContainerNode, ref resultsThisNode);
                    }

                    // マーク隠線倍率と現在値の比較
                    if (IsHideMarkScale(drawingSurface, baseMarkInterpolater))
                    {
                        // 隠線表示時はプレースホルダーを記述する。
                        var prims2 = new Primitives();
                        var key = "DummyPoint";
                        prims2.Add(key, GetDummyPointPrimitive(pref.Point));
                        GC.KeepAlive(this);
                        return prims2;
                    }

                    // マーク表示時のスケールを計算をする。
                    var scale = GetMarkScale(drawingSurface);
                    // Scale is the mark scale divided by the surface scale times the interpolater:
                    // 2, 0.5 and 1 give 4.
                    var tf = 1 / drawingSurface.TransformScale;
                    pref.Scale = scale * tf * baseMarkInterpolater;
                    pref.ScaleX = SingleScaleX;
                    pref.ScaleY = SingleScaleY;
                    pref.ScaleZ = SingleScaleZ;

                    var prims = item.GetPrimitives(pref, ValueParameter, drawingSurface);
                    GC.KeepAlive(this);
                    return prims;
                }
            }
        }
        GC.KeepAlive(this);
        return GetQuestionPrimitives(drawingSurface);
    }


    /// <summary>
    /// 単線部材の縦断線を描くか否か問い合わせる。
    /// </summary>
    /// <param name="drawingSurface">描画面サーフェイス</param>
    /// <param name="item">チェインアイテム</param>
    /// <param name="thisNode">自身のコンテナノード</param>
    private bool IsNoDrawOhterSide(IDrawingSurface drawingSurface, ChainedItem item, ref ContainerNode thisNode)
    {
        // True means the far side is not drawn; a connected end never draws it.
        if (item.ConnectEnd)
        {
            return true;
        }
        // thisNode is a cache shared by the caller and refreshed only when empty or belonging to
        // another entity.
        if (thisNode == null || thisNode.ID != this.ID)
        {
            thisNode = this.GetContainerNode();
        }

        // Route nodes, and nodes that are not main nodes, fall through to true.
        if (thisNode != null && !thisNode.Movement.IsRoute())
        {
            if (thisNode.IsMainNode())
            {
                // No node on that port side means the elbow is at a drawing boundary.
                var fromNode = thisNode.GetNodeOfPortNoSide(item.No);
                if (fromNode == null)
                {
                    GC.KeepAlive(this);
                    return true; //図面区間の端点となる枝分かれにある集計用記号。
                }
                // 対象方向の連続ノードを収集する。
                var pipeNodes = fromNode.GetNodes_StraightNodeWithBranchingNodeOfOtherNodeSide(thisNode);
                // More than one collected node is needed; the last one is used unless its ID is 0,
                // then the one before.
                if (pipeNodes != null && pipeNodes.Count > 1)
                {
                    var targetNode = pipeNodes[pipeNodes.Count - 1];
                    if (targetNode.ID == 0)
                    {
                        targetNode = pipeNodes[pipeNodes.Count - 2];
                    }
                    var subEntity = FindEntity(targetNode.ID) as FacilityEntity;
                    if (subEntity == null)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }

                    // An entity not drawn, or with hidden areas on this surface, gives true.
                    if (subEntity.IsDraw(drawingSurface))
                    {
                        if (!subEntity.ContainsHideAreas(drawingSurface))
                        {
                            // Another elbow at the far end gives false, so the other side is
                            // drawn.
                            if (subEntity.IsSilentElbow())
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            else if (subEntity.IsRoute())
                            {
                                // 継続性を判定

                                if (subEntity is Pipe)
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Otherwise the nearest route node scanning back from the far end
                                // decides: true only if it is a Pipe, true if none exists.
                                for (int i = pipeNodes.Count - 1; i >= 0; i--)
                                {
                                    if (pipeNodes[i].IsRoute())
                                    {
                                        var pipe = FindEntity(pipeNodes[i].ID) as Pipe;
                                        GC.KeepAlive(this);
                                        return pipe != null;
                                    }
                                }
                                GC.KeepAlive(this);
                                return true; // 配管対象なし
                            }
                        }
                        else
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
        }
        GC.KeepAlive(this);
        return true;
    }


    /// <summary>
    /// ベースベクトルを切る
    /// </summary>
    /// <param name="prim">プリミティブ</param>
    /// <param name="baseVector">ベクトル</param>
    /// <param name="up">面を縮める向きを切り替えるか</param>
    private void FaceTrimForVector(Primitive prim, Point baseVector, bool up)
    {
        // Only Face primitives change; all four edges are made visible first.
        if (prim is Face f)
        {
            f.HideLine0 = false;
            f.HideLine1 = false;
            f.HideLine2 = false;
            f.HideLine3 = false;

            Point mv;
            var pd = f.Point3 - f.Point0;
            // isb tells whether the base vector runs along the Point0 to Point3 edge, which picks
            // the edge length used.
            mv = pd.UnitVector();
            var isb = baseVector.IsParallel(mv);
            double length;
            if (isb)
            {
                // The trim step is a fifth of that length, e.g. 500 gives 100.
                length = f.Length3 / 5.0;
            }
            else
            {
                length = f.Length0 / 5.0;
            }
            var vector2N = baseVector * length;
            var basePoint = f.BasePoint;
            var temp = f.Point0 - basePoint;
            var k0 = temp.ComponentsOfVector(baseVector);
            // If Point0 lies on the positive side of the base vector from BasePoint, that edge is
            // pushed out by the step; with up, the face first collapses onto that edge, leaving a
            // strip one step wide.
            if (k0 > 0)
            {
                if (isb)
                {
                    if (up)
                    {
                        f.Point3 = f.Point0;
                        f.Point2 = f.Point1;
                    }
                    f.Point0 = f.Point0 + vector2N;
                    f.Point1 = f.Point1 + vector2N;
                }
                else
                {
                    if (up)
                    {
                        f.Point1 = f.Point0;
                        f.Point2 = f.Point3;
                    }
                    f.Point0 = f.Point0 + vector2N;
                    f.Point3 = f.Point3 + vector2N;
                }
            }
            else
            {
                var temp2 = f.Point2 - basePoint;
                var k1 = temp2.ComponentsOfVector(baseVector);
                // Otherwise the Point2 side is used the same way; if neither side is positive the
                // face is left as it is.
                if (k1 > 0)
                {
                    if (isb)
                    {
                        if (up)
                        {
                            f.Point1 = f.Point2;
                            f.Point0 = f.Point3;
                        }
                        f.Point2 = f.Point2 + vector2N;
                        f.Point3 = f.Point3 + vector2N;
                    }
                    else
                    {
                        if (up)
                        {
                            f.Point3 = f.Point2;
                            f.Point0 = f.Point1;
                        }
                        f.Point2 = f.Point2 + vector2N;
                        f.Point1 = f.Point1 + vector2N;
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }


    /// <summary>
    /// 単線長さの含まれた集計用記号を単独フィールドのチェインアイテムに変換する
    /// </summary>
    public void ConvertSingleLengthToChainedItem0B010000()
    {
        // Repeats the last step of SetChainedItem, writing the paper symbol's single-line lengths
        // into the ports, without rebuilding them.
        var paperSymbolPath = GetPartsLanguageSymbolPartsPath(GetPaperSymbolPath());
        if (!string.IsNullOrEmpty(paperSymbolPath))
        {
            UpdateChainedItem_SingleLength(GetPartsItem(paperSymbolPath)); // 鏡像等で切断長が反転する場合がある為
        }
    }

    //-------------------------------------------------------------------------
}
