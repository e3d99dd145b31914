/*
 * Reads and writes a chamber's user-editable parameters, compares chambers by shape, and answers
 * geometry and route questions for chambers, tanks and related boxes. The box kinds are told apart
 * by EntityTypeName checks and similar type tests. GetSpotPartsParameters and
 * SetSpotPartsParameters form a round trip through a SettingsProvider. The same type checks decide
 * which keys are written and which are read, and duct sizes and offsets are kept as string
 * parameters. The connection geometry helpers start from GetConnectableBox and pick a face either
 * by comparing its normal with a given direction or by testing whether a point lies on it.
 * GetConnectedDiffusers walks the route node graph outward from the chamber's ContainerNode
 * through neck nodes to collect diffusers.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// チャンバー、タンクを表すクラス。
    /// </summary>
    public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
    {
        /// <summary>
        /// ユーザーが自由に指定できるパラメタ情報を持つ
        /// SettingsProviderを返す
        /// </summary>
        /// <returns>
        /// SettingsProvider
        /// </returns>		
        public override SettingsProvider GetSpotPartsParameters()
        {
            string val = null;
            // The built-in sizes, connection count and name are written for every chamber type;
            // the later blocks add keys only for the types that use them, and
            // SetSpotPartsParameters checks the same conditions when reading them back.
            var d = new SettingsProvider();

            // ビルトインのプロパティ
            d.SetDouble("WidthSize", WidthSize);
            d.SetDouble("HeightSize", HeightSize);
            d.SetDouble("DepthSize", DepthSize);
            d.SetInt32("ConnectCount", ConnectCount);
            // Name is always written from UnitName, but SetSpotPartsParameters reads it back only
            // for BS units and split controllers.
            d.SetString("Name", UnitName);

            // 平面で非表示
            d.SetBoolean("HidePlaneSingle", HidePlaneSingle);

            // Notch type, notch direction and the S1/S2 sizes are exported only for metal duct
            // boxes and metal chambers; the same condition guards them when they are read back and
            // when IsNearShape compares them.
            if (IsMetalDuctBox() || IsMetalChamber())
            {
                d.SetInt32("NotchType", NotchType);
                d.SetInt32("NotchDirection", NotchDirection);
                d.SetDouble("S1Size", S1Size);
                d.SetDouble("S2Size", S2Size);
            }

            // 名称
            if (IsElBox())
            {
                val = null;
                // The box name is kept as an entity parameter under the key "名称" rather than as a
                // property, and is exported as BoxName only when GetParameter reports that the
                // parameter exists.
                if (GetParameter("名称", ref val))
                {
                    d.SetString("BoxName", val);
                }
            }

            // 断熱
            if (IsUseT16())
            {
                // T16 is exported only when IsUseT16 allows it, and on read it defaults to false
                // when the key is absent.
                d.SetBoolean("T16", T16);
            }

            // 保温
            if (EnablePropertyInsulation == true)
            {
                // Insulation keys are exported only when EnablePropertyInsulation is true; on
                // read, IsInsulation is derived from the thickness rather than stored as its own
                // key.
                d.SetBoolean("InsulationType", InsulationType);
                d.SetDouble("InsulationThickness", InsulationThickness);
            }

            // 横引きダクト
            if (IsConnectingDuct())
            {
                // ダクト寸法
                val = null;
                // The duct sizes are read under the same keys SetSpotPartsParameters writes them
                // with.
                if (GetParameter("Duct_W", ref val))
                {
                    d.SetString("Duct_W", val);
                }
                if (GetParameter("Duct_H", ref val))
                {
                    d.SetString("Duct_H", val);
                }
                // WidthSize2 is passed through as the stored string, without parsing.
                if (GetParameter("WidthSize2", ref val))
                {
                    d.SetString("WidthSize2", val);
                }
            }

            // GC.KeepAlive keeps this object reachable until this point; the same call appears
            // before many of the returns below.
            GC.KeepAlive(this);
            return d;
        }

        /// <summary>
        /// ユーザーが指定したパラメタ情報を取得して
        /// 実際にオブジェクトで使用するように適用する
        /// </summary>				   
        /// <param name="params">
        /// SettingsProvider.												
        /// </param>		
        /// <param name="isSetSize">
        /// バインドによるサイズ変更であるかどうか。
        /// </param>		
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Missing keys fall back to fixed defaults: 450 for each size, one connection and
            // HidePlaneSingle true, so a provider with none of these keys yields a 450 cube.
            WidthSize = @params.GetDouble("WidthSize", 450);
            HeightSize = @params.GetDouble("HeightSize", 450);
            DepthSize = @params.GetDouble("DepthSize", 450);
            ConnectCount = @params.GetInt32("ConnectCount", 1);
            HidePlaneSingle = @params.GetBoolean("HidePlaneSingle", true);

            if (IsMetalDuctBox() || IsMetalChamber())
            {
                // The defaults for S1 and S2 depend on the kind of box: a metal duct box gets 100
                // and 250, a metal chamber 200 and 400. They apply only when the keys are absent
                // from the provider.
                var b = IsMetalDuctBox();
                NotchType = @params.GetInt32("NotchType", 0);
                NotchDirection = @params.GetInt32("NotchDirection", 0);
                var defaultS1 = 0.0;
                if (b)
                {
                    defaultS1 = 100.0;
                }
                else
                {
                    defaultS1 = 200.0;
                }
                S1Size = @params.GetDouble("S1Size", defaultS1);
                var defaultS2 = 0.0;
                if (b)
                {
                    defaultS2 = 250.0;
                }
                else
                {
                    defaultS2 = 400.0;
                }
                S2Size = @params.GetDouble("S2Size", defaultS2);
            }

            // ボックス名
            if (IsElBox())
            {
                var key = "名称";
                // An absent BoxName is stored as an empty string, so the "名称" parameter is always
                // overwritten for El boxes.
                var val = @params.GetString("BoxName", "");
                SetParameter(key, val);
            }

            if (IsUseT16())
            {
                T16 = @params.GetBoolean("T16", false);
            }

            if (EnablePropertyInsulation == true)
            {
                InsulationType = @params.GetBoolean("InsulationType", false);
                InsulationThickness = @params.GetDouble("InsulationThickness", 25);
                // IsInsulation follows the thickness: for example a thickness of 0 turns it off
                // and the default 25 turns it on.
                IsInsulation = InsulationThickness > 0;
            }
            // BS units and split controllers take their name from the provider, defaulting to
            // PartsItemName; the connecting-duct parameters below are handled only for other
            // types.
            if (IsBsUnit() || IsSplitController())
            {
                UnitName = @params.GetString("Name", PartsItemName);
            }
            else
            {
                if (IsConnectingDuct())
                {

                    // The current width is stored as a string parameter under "WidthSize" before
                    // the duct defaults are derived from it.
                    var tmpW = WidthSize;
                    var key1 = "WidthSize";
                    SetParameter(key1, tmpW.ToString());

                    // Duct_W defaults to half the width and Duct_H to half the depth; for example
                    // a box 600 wide and 400 deep without these keys gets Duct_W 300 and Duct_H
                    // 200.
                    var defaultW = WidthSize * 0.5;
                    var w = @params.GetDouble("Duct_W", defaultW);

                    var key = "揃え(平面)";
                    var defaultH = DepthSize * 0.5;
                    var dimKey = "OffsetY";
                    var h = @params.GetDouble("Duct_H", defaultH);
                    var width2 = @params.GetDouble("WidthSize2", 0);
                    var OffsetY1 = @params.GetDouble("OffsetY", 0);
                    var OffsetZ = @params.GetDouble("OffsetZ", 0);

                    var key2 = "Duct_W";
                    SetParameter(key2, w.ToString());

                    var key3 = "Duct_H";
                    SetParameter(key3, h.ToString());

                    var key4 = "WidthSize2";
                    SetParameter(key4, width2.ToString());
                    // OffsetY is rewritten only when the provider has the key, and it is converted
                    // according to the plan alignment read under "揃え(平面)", which defaults to "中心".
                    if (@params.ContainsKey("OffsetY"))
                    {
                        var align = @params.GetString(key, "中心");
                        // For "左端" the offset becomes -((HeightSize - w) / 2 + OffsetY), and for
                        // "右端" the positive form. With HeightSize 450, w 200 and OffsetY 50 that
                        // gives -175 and 175, while any other alignment stores 50 unchanged.
                        if (align == "左端")
                        {
                            var newOffsetY1 = -((HeightSize - w) * 0.5 + OffsetY1);
                            SetParameter(dimKey, newOffsetY1.ToString());
                        }
                        else if (align == "右端")
                        {
                            var newOffsetY1 = (HeightSize - w) * 0.5 + OffsetY1;
                            SetParameter(dimKey, newOffsetY1.ToString());
                        }
                        else
                        {
                            var newOffsetY1 = OffsetY1;
                            SetParameter(dimKey, newOffsetY1.ToString());
                        }
                    }

                    // OffsetZ is likewise converted only when present, using the section alignment
                    // under "揃え(断面)" with the default "下端".
                    if (@params.ContainsKey("OffsetZ"))
                    {
                        var align = @params.GetString("揃え(断面)", "下端");

                        // With DepthSize 400, h 200 and OffsetZ 10: "中心" stores 210 (half the
                        // depth plus the offset), "天端" stores 310 (the depth minus half the duct
                        // height plus the offset), and any other alignment, including the default,
                        // stores 110 (half the duct height plus the offset).
                        if (align == "中心")
                        {
                            var newOffsetZ1 = DepthSize * 0.5 + OffsetZ;
                            SetParameter("OffsetZ", newOffsetZ1.ToString());
                        }
                        else if (align == "天端")
                        {
                            var newOffsetZ1 = DepthSize - h * 0.5 + OffsetZ;
                            SetParameter("OffsetZ", newOffsetZ1.ToString());
                        }
                        else
                        {
                            var newOffsetZ1 = h * 0.5 + OffsetZ;
                            SetParameter("OffsetZ", newOffsetZ1.ToString());
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したビューの面積内に物があるか調べる。
        /// </summary>
        /// <param name="viewport">面積を指定する。</param>
        /// <returns>物があれば真、なければ偽。</returns>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            // Insulation thickness counts only when InsulationType is true; IsInsulation is not
            // consulted here.
            var insuThick = 0.0;
            if (InsulationType)
            {
                insuThick = InsulationThickness;
            }
            // The test point is the box middle along the normal: BasePoint moved by half the depth
            // plus both insulation layers. For example, 450 deep with 25 of insulation gives 250
            // along Normal. Only this single point is tested against the clip box, not the whole
            // volume.
            var h = this.Normal * (DepthSize + insuThick * 2) * 0.5;
            var point = BasePoint + h;
            var res = viewport.ClipBox.Intersects(point);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// 指定したビューの床面に物がかかるか調べる。
        /// </summary>
        /// <param name="viewport">面積を指定する。</param>
        /// <returns>物があれば真、なければ偽。</returns>
        public override bool IntersectsFloorRange(Viewport viewport)
        {
            var insuThick = 0.0;
            if (InsulationType)
            {
                insuThick = InsulationThickness;
            }
            // Uses the same mid-depth point as IntersectsViewportClipBox and hands it to the
            // point-based overload.
            var h = this.Normal * (DepthSize + insuThick * 2) * 0.5;
            var point = BasePoint + h;
            var res = IntersectsFloorRange(viewport, point);

            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// 指定したエンティティと同じような形かを調べる。
        /// </summary>
        /// <param name="entity">形を指定するエンティティ</param> 
        /// <returns>同じようであれば真を返す。</returns>
        public override bool IsNearShape(Entity entity)
        {
            // Anything that is not a Chamber is never near in shape; after that the base
            // comparison runs before any chamber-specific field is checked.
            var ch = entity as Chamber;
            if (ch == null)
            {
                return false;
            }
            if (base.IsNearShape(entity) == false)
            {
                return false;
            }
            if (T16 != ch.T16)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (IsConnectingDuct())
            {
                // Duct sizes are compared as stored strings. When both are fixed they are parsed
                // and compared with Calc.IsNearValue; when both equal UnfixedSizeText they count
                // as matching; when only one is unfixed the shapes differ.
                var dw1 = "";
                var dw2 = dw1;
                var dh1 = dw1;
                var dh2 = dw1;
                GetParameter("Duct_W", ref dw1);
                ch.GetParameter("Duct_W", ref dw2);
                if (dw1 != UnfixedSizeText && dw2 != UnfixedSizeText)
                {
                    var tdw1 = StringConvert.ToDouble(dw1);
                    var tdw2 = StringConvert.ToDouble(dw2);
                    if (Calc.IsNearValue(tdw1, tdw2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else if (dw1 != UnfixedSizeText || dw2 != UnfixedSizeText)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                GetParameter("Duct_H", ref dh1);
                ch.GetParameter("Duct_H", ref dh2);
                if (dh1 != UnfixedSizeText && dh2 != UnfixedSizeText)
                {
                    var tdh1 = StringConvert.ToDouble(dh1);
                    var tdh2 = StringConvert.ToDouble(dh2);
                    if (Calc.IsNearValue(tdh1, tdh2) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else if (dh1 != UnfixedSizeText || dh2 != UnfixedSizeText)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // The three outer sizes use tolerance comparisons, whereas the notch sizes S1Size and
            // S2Size further down are compared with exact inequality.
            if (Calc.IsNearValue(WidthSize, ch.WidthSize) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Calc.IsNearValue(HeightSize, ch.HeightSize) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Calc.IsNearValue(DepthSize, ch.DepthSize) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (IsConnectingDuct())
            {
                if (Calc.IsNearValue(WidthSize2, ch.WidthSize2) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // ConnectCount matters only for refrigerant headers and split controllers, and the
            // insulation type is ignored for El boxes.
            if (IsRefrigerantHeader() || IsSplitController())
            {
                if (ConnectCount != ch.ConnectCount)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if (IsElBox() == false)
            {
                if (InsulationType != ch.InsulationType)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if (IsMetalDuctBox() || IsMetalChamber())
            {
                if (NotchType != ch.NotchType)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (NotchDirection != ch.NotchDirection)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (S1Size != ch.S1Size)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (S2Size != ch.S2Size)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a box in the chamber's own orientation that encloses its drawn primitives,
        /// skipping subscript text and chained-item primitives. If no primitive is kept, the box
        /// keeps BasePoint as its center and is not expanded.
        /// </summary>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            var bbox = new Box();
            bbox.Normal = this.Normal;
            bbox.Vector = this.Vector;
            bbox.Center = this.BasePoint;

            var primitives = GetPrimitives(drawingSurface);
            if (primitives != null)
            {
                var first = true;
                foreach (var key in primitives.Keys)
                {
                    var primitive = primitives[key];

                    // Text primitives are skipped unless their key starts with "NotSubScriptText";
                    // primitives of other kinds pass this test.
                    if (typeof(Text).IsInstanceOfType(primitive) && !key.StartsWith("NotSubScriptText"))
                    {
                        continue;
                    }

                    if (key.StartsWith("ChainedItem"))
                    {
                        continue;
                    }                    

                    var primitiveBBox = primitive.GetBoundingBox(this.Normal, this.Vector);

                    // The first kept primitive moves the center off BasePoint before expansion
                    // starts, so the result is not forced to include BasePoint.
                    if (first)
                    {
                        bbox.Center = primitiveBBox.Center;
                        first = false;
                    }

                    // All eight corners of each primitive box are added, so the result encloses
                    // every kept primitive in the Normal/Vector frame.
                    for (var i = 0; i < 8; i++)
                    {
                        var p = primitiveBBox.Edge(i);
                        bbox.ExpandArea(p);
                    }
                }
            }

            GC.KeepAlive(this);
            return bbox;
        }

        /// <summary>		
        /// 図面に表示の場合のインシュレーションを表すかを調べる。		
        /// </summary>				
        /// <returns>		
        /// 表示の場合のインシュレーションであれば真。		
        /// </returns>				  
        protected override bool IsDisplayInsulation() => false;

        /// <summary>
        /// チェンとアイテムを追加する。
        /// </summary>
        /// <param name="chain">チェンとアイテム</param>
        /// <returns>追加した場合にチェンとアイテムの番号を返し、失敗の場合に０を返す。</returns>
        public short AddChainItem(ChainedItem chain)
        {
            // Chain numbers run from 1 to 19; the lowest free number is taken, and 0 means all 19
            // are in use.
            short number = 0;
            for (short i = 1; i < 20; i++)
            {
                if (items.ContainsKey(i) == false)
                {
                    number = i;
                    break;
                }
            }
            if (number == 0)
            {
                GC.KeepAlive(this);
                return 0;
            }
            // The caller's item is copied, so the argument is left unchanged; the copy is numbered
            // and its point is projected from the alignment point.
            var childChain = new ChainedItem();
            childChain.Copy(chain);
            childChain.No = number;
            var p = this.PartsAlignmentInfo.Point;
            childChain.Point = childChain.Project(p);

            // The copy is pushed out from the projected point by a length chosen by which
            // alignment axis the chain direction is parallel to. That is half the width along
            // Vector, the full height along Normal when IsParallel reports find as true, half the
            // depth along YVector, and 0 otherwise. For example, with WidthSize 600 and a chain
            // along Vector, the point moves 300 along the chain's vector.
            var find = false;
            if (this.PartsAlignmentInfo.Vector.IsParallel(chain.Vector))
            {
                childChain.Length = this.WidthSize * 0.5;
            }
            else if (this.PartsAlignmentInfo.Normal.IsParallel(chain.Vector, ref find))
            {
                if (find)
                {
                    childChain.Length = this.HeightSize;
                }
                else
                {
                    childChain.Length = 0;
                }
            }
            else if (this.PartsAlignmentInfo.YVector.IsParallel(chain.Vector))
            {
                childChain.Length = this.DepthSize * 0.5;
            }
            else
            {
                childChain.Length = 0;
            }

            var v = childChain.Vector * childChain.Length;
            childChain.Point += v;

            if (items == null)
            {
                items = new ChainedItems();
            }

            // UpdateChainedItem stores the copy; the returned number is the slot taken above.
            UpdateChainedItem(childChain);
            return number;
        }

        /// <summary>
        /// 初期化時に使用するデータを生成し保存する。
        /// </summary>
        public override void InitializeData()
        {
            // Data is replaced on each call with a freshly built value.
            Data = GetInitializeData();
        }

        /// <summary>
        /// The type checks in this group compare EntityTypeName with exact strings, so any other
        /// name yields false.
        /// </summary>
        public bool IsBsUnit()
        {
            var @is = EntityTypeName == "Facility.Chamber.BsUnit";
            GC.KeepAlive(this);
            return @is;
        }

        public bool IsRefrigerantHeader()
        {
            var @is = EntityTypeName == "Facility.Chamber.RefrigerantHeader";
            GC.KeepAlive(this);
            return @is;
        }

        public bool IsSplitController()
        {
            var @is = EntityTypeName == "Facility.Chamber.SplitController";
            GC.KeepAlive(this);
            return @is;
        }

        /// <summary>
        /// True only for design symbols that are El boxes.
        /// </summary>
        public override bool IsElectricDesignSymbol()
        {
            if (!IsDesignSymbol())
            {
                return false;
            }
            return IsElBox() ? true : false;
        }

        /// <summary>
        /// 指定したベクトルと接続するのに適した点を求める。
        /// </summary>
        /// <param name="connectVector">ベクトル</param>
        /// <param name="planeNormal">適した点の面</param>
        /// <returns>適した点</returns>
        public Point GetConnectPoint(Point connectVector, ref Point planeNormal)
        {
            var p = new Point();

            // The box is built for the given direction. Of its six faces, the one whose normal
            // makes the smallest angle with connectVector is chosen; its center is returned and
            // its normal is written to planeNormal. A tie keeps the earlier face, and if no angle
            // is below 180 the default Point is returned and planeNormal is left unchanged.
            var bbx = this.GetConnectableBox(connectVector);

            var plane = new Rectangle();
            var minAngle = 180.0;
            for (int i = 0; i < 6; i++)
            {
                plane = bbx.get_Plane(i);
                var angle = Point.Angle(connectVector, plane.Normal);
                if (angle < minAngle)
                {
                    p = plane.Center;
                    planeNormal = plane.Normal;
                    minAngle = angle;
                }
            }

            GC.KeepAlive(this);
            return p;
        }

        /// <summary>
        /// ボックスの中心のポイントを求める。
        /// </summary>
        /// <param name="box">ボックス</param>
        /// <returns>ポイント</returns>
        private Point GetCenterPoint(Box box)
        {
            // The center is taken as the average of the centers of planes 0 and 1 of the box.
            var plane1 = box.get_Plane(1);
            var plane0 = box.get_Plane(0);

            var head = (plane0.Center + plane1.Center) / 2;

            GC.KeepAlive(this);
            return head;
        }

        /// <summary>
        /// 対象ボックスの指定したベクトルに必要の深い面の中心のポイントを求める。
        /// </summary>
        /// <param name="vector">ベクトル</param>
        /// <returns>ポイント</returns>
        public Point GetCenterPoint(Point vector)
        {
            var box = GetConnectableBox(vector);
            return GetCenterPoint(box);
        }

        /// <summary>
        /// 対象ボックスの中心のポイントを求める。
        /// </summary>       
        /// <returns>ポイント</returns>
        public Point GetCenterPoint()
        {
            var box = GetConnectableBox();
            return GetCenterPoint(box);
        }


        /// <summary>
        /// 対象ボックスの指定した面に属するエッジラインに指定したポイントの一番近いポイントを求める。
        /// </summary>
        /// <param name="planeNormal">面</param>
        /// <param name="point">ポイント</param>
        /// <returns>指定した面に属するエッジラインに指定したポイントの一番近いポイント</returns>
        public Point GetOnEdgelinePoint(Point planeNormal, Point point)
        {
            // The face whose normal is closest to planeNormal is chosen and moved to the center
            // from GetCenterPoint. Both that face and the point are then transformed into a frame
            // built from planeNormal, so the edge test can run in XY.
            var p = point;
            var box = this.GetConnectableBox();


            var plane_min = new Rectangle();
            var angle_max = 180.0;
            for (int i = 0; i < 6; i++)
            {
                var _plane = box.get_Plane(i);
                var _angle = Point.Angle(planeNormal, _plane.Normal);
                if (_angle < angle_max)
                {
                    plane_min = box.get_Plane(i);
                    angle_max = _angle;
                }
            }

            var head = this.GetCenterPoint(box);
            plane_min.Center = head;

            var vert = planeNormal.Vertical();
            var unitX = vert.UnitVector();
            var mat = Matrix.ToPlane(planeNormal.UnitVector(), unitX);

            var planeT2 = plane_min;
            planeT2 *= mat;
            p *= mat;

            //指定したポインと所属するライン
            for (int j = 0; j < 4; j++)
            {
                // The edge test uses the transformed copies, but the projection uses the
                // untransformed edge with the same index and the original point, so the result is
                // in world coordinates. If the point lies on no edge, it is returned unchanged.
                var line = planeT2.EdgeLine(j);
                if (line.IsOnLineXY(p))
                {
                    // ライン上にある場合、投影して返す。
                    var l = plane_min.EdgeLine(j);
                    var proj = l.Project(point);

                    GC.KeepAlive(this);
                    return proj;
                }
            }
            GC.KeepAlive(this);
            return point;
        }



        /// <summary>
        /// 対象ボックスの指定した面に属するエッジラインに指定したポイントの一番近いポイントを求める。
        /// ポイントに一番近いラインを探すために、点を投影図として、投影した点を含むエッジラインを探す。
        /// </summary>
        /// <param name="planeNormal">面</param>
        /// <param name="point">ポイント</param>
        /// <returns>指定した面に属するエッジラインに指定したポイントの一番近いポイント</returns>
        public Point GetOnEdgelinePointByProject(Point planeNormal, Point point)
        {
            // The first stage matches GetOnEdgelinePoint; the fallback below runs only when the
            // transformed point lies on none of the four edges.
            var p = point;
            var box = this.GetConnectableBox();

            var plane_min = new Rectangle();
            var angle_max = 180.0;
            for (int i = 0; i < 6; i++)
            {
                var _plane = box.get_Plane(i);
                var _angle = Point.Angle(planeNormal, _plane.Normal);
                if (_angle < angle_max)
                {
                    plane_min = box.get_Plane(i);
                    angle_max = _angle;
                }
            }

            var head = this.GetCenterPoint(box);
            plane_min.Center = head;

            var vert = planeNormal.Vertical();
            var unitX = vert.UnitVector();
            var mat = Matrix.ToPlane(planeNormal.UnitVector(), unitX);

            var planeT2 = plane_min;
            planeT2 *= mat;
            p *= mat;

            //指定したポインと所属するライン
            for (int i = 0; i < 4; i++)
            {
                var line = planeT2.EdgeLine(i);
                if (line.IsOnLineXY(p))
                {
                    // ライン上にある場合、投影して返す。
                    var l1 = plane_min.EdgeLine(i);
                    var proj1 = l1.Project(point);

                    GC.KeepAlive(this);
                    return proj1;
                }
            }
            // Negative values mark that nothing has been found yet. For each edge, the loop keeps
            // the nearest projection that lands on the edge and, separately, the nearest edge
            // midpoint, measuring distances in the transformed XY plane.
            var length = -1.0;
            var minLentgh = -1.0;
            var selectedLength = new Point();
            var selectedMinLentgh = new Point();
            //指定したポインと所属する投影図ライン
            for (int i = 0; i < 4; i++)
            {
                var proj = planeT2.EdgeLine(i).Project(p);

                if (planeT2.EdgeLine(i).IsOnLineXY(proj))
                {
                    var l = proj.DistanceXY(p);

                    if (length < 0 || length > l)
                    {
                        length = l;
                        var edge = plane_min.EdgeLine(i);
                        selectedLength = edge.Project(point);
                    }
                }
                var _proj = planeT2.EdgeLine(i).Middle;
                var _l = _proj.DistanceXY(p);
                if (minLentgh < 0 || minLentgh > _l)
                {
                    minLentgh = _l;
                    selectedMinLentgh = plane_min.EdgeLine(i).Middle;
                }
            }
            // A found projection wins over a midpoint. A distance of exactly 0 does not count as
            // found, and if neither distance is positive the input point is returned.
            if (length > 0)
            {

                GC.KeepAlive(this);
                return selectedLength;
            }
            if (minLentgh > 0)
            {
                // This returns the midpoint taken from plane_min, as the projected case is.
                GC.KeepAlive(this);
                return selectedMinLentgh;
            }

            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// 指定した方向に求めるポイントを得る。
        /// </summary>
        /// <param name="vector">指定した方向</param>
        /// <param name="normal">指定した面</param>
        /// <param name="count">ポイントを求める点の数</param>
        /// <returns>ポインの配列</returns>
        public PointArray GetPointsByVector(Point vector, Point normal, int count)
        {
            // GetSameBox re-orients the box for the given normal before its faces are searched.
            var box = this.GetConnectableBox();
            box = box.GetSameBox(normal);

            // 基本の点から遠い面を見つかるため、距離が最も遠い面のチェックが必要。
            var pic = -1;
            // Planes 0 and 1 are not considered. Among planes 2 to 5, the last one whose center
            // lies on the positive side of vector from the box median is kept, and null is
            // returned when none does.
            for (int i = 2; i < 6; i++)
            {
                var head = box.Median;
                var val = box.get_Plane(i).Center - head;
                if (val.ComponentsOfVector(vector) > 0)
                {
                    pic = i;
                }
            }
            if (pic < 0)
            {
                GC.KeepAlive(this);
                return null;
            }


            var plane = box.get_Plane(pic);
            // The width line of that face is used unless it runs along normal, in which case the
            // height line is used.
            var line = plane.WidthLine;

            if (line.Vector.IsParallel(normal))
            {
                line = plane.HeightLine;
            }
            var maxLine = ChainedItems.GetMaxDistanceOnLinePoint(line);
            var dst = maxLine.Length() / (count + 1);
            var points = new PointArray();
            for (int i = 0; i < count; i++)
            {
                var p = maxLine.Vector * ((i + 1) * dst);
                var not = maxLine.S + p;
                points.Add(not);
            }

            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// 指定したポインに近い面（矩型）の上にあるポインと指定したベクトル場所の矩型の中心との方向ベクトルを求める。
        /// </summary>
        /// <param name="point">指定したポイン</param>
        /// <param name="vector">方向ベクトル</param>
        /// <returns>指定したポインに近い面（矩型）とベクトル場所の面（矩型）あればTrue、ない場合、False。</returns>
        public bool GetRectanglePoint(ref Point point, ref Point vector)
        {
            var find = false;
            // A face matches when the cross point along its normal is near the given point,
            // meaning the point lies on that face, and the point's projection falls on the face's
            // width line or else on its height line.
            var bbx = this.GetConnectableBox();

            Point selectpoint = new Point(), center = new Point();
            for (int i = 0; i < 6; i++)
            {
                var pla = bbx.get_Plane(i);

                var tp = new Point();
                pla.GetCrossPoint(point, pla.Normal, ref tp);

                if (tp.IsNear(point))
                {
                    var l = pla.WidthLine;
                    var p1 = l.Project(point);

                    if (l.IsOnLine(p1) == false)
                    {
                        l = pla.HeightLine;
                        p1 = l.Project(point);

                        if (l.IsOnLine(p1) == false)
                        {
                            continue;
                        }
                    }

                    // At most two faces are compared: on the second match, the face whose
                    // direction from the box center has the larger component along vector is kept,
                    // and the search stops.
                    if (find != false)
                    {
                        // 二つ目の面が見つかった場合、指定したベクトルに近い面を選ぶ。
                        var v1 = center - bbx.Center;
                        var v2 = v1.UnitVector();
                        var v3 = pla.Center - bbx.Center;
                        var v4 = v3.UnitVector();

                        if (vector.ComponentsOfVector(v2) < vector.ComponentsOfVector(v4))
                        {
                            selectpoint = p1;
                            center = pla.Center;
                        }
                        break;
                    }
                    find = true;
                    selectpoint = p1;
                    center = pla.Center;
                }
            }

            if (find)
            {
                // On success, point becomes the projection on the chosen face and vector the unit
                // direction from the box median to that face's center; on failure both are left as
                // given.
                point = selectpoint;
                var median = bbx.Median;
                var v = center - median;
                vector = v.UnitVector();
            }

            GC.KeepAlive(this);
            return find;
        }

        /// <summary>
        /// 指定したポインに近い面の外側向きの垂直なベクトルを求める。
        /// </summary>
        /// <param name="point">指定したポイン</param>
        /// <param name="vector">垂直なベクトル</param>
        /// <returns>指定したポインに近い面あればTrue、ない場合、False。</returns>
        public bool GetVectorByPoint(Point point, ref Point vector)
        {
            // The first face the point lies on decides the result. Its normal is flipped when it
            // points against the direction from the box center to the point, so the vector faces
            // outward.
            var bbx = this.GetConnectableBox();

            for (int i = 0; i < 6; i++)
            {
                var pla = bbx.get_Plane(i);

                var tp = new Point();

                pla.GetCrossPoint(point, pla.Normal, ref tp);

                if (tp.IsNear(point))
                {
                    vector = pla.Normal;

                    var v1 = point - bbx.Center;
                    var v2 = v1.UnitVector();
                    if (v2.ComponentsOfVector(vector) < 0)
                    {
                        vector = -pla.Normal;
                    }
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 図面の種類により、チャンバーを表示すべきかオフするか調べる。
        /// </summary>
        /// <param name="drawingSurface">図面</param>
        /// <returns>表示すべきであれば真。</returns>
        public bool IsDisplayChamber(IDrawingSurface drawingSurface)
        {
            // Only duct boxes and connecting ducts with HidePlaneSingle set can be hidden; every
            // other chamber is shown.
            if(!this.IsDuctBox() && !this.IsConnectingDuct())
            {
                return true;
            }
            if(!HidePlaneSingle)
            {
                return true;
            }

            // The chamber is hidden only when the surface allows single depiction and a connected
            // diffuser with chained item 1 exists. The chamber's normal must also match the view's
            // Z axis mapped through the reverse matrix, and that chained item's vector must be
            // parallel to the normal.
            if (drawingSurface != null && canSingleDepiction(drawingSurface))
            {
                var neck = GetConnectedDiffuser() as FacilityEntity;
                if (neck == null)
                {
                    return true;
                }
                if (neck.GetChainedItem(1) == null)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                var reverseMatrix = drawingSurface.TransformReverseMatrix;
                var normal = Point.ZVector * reverseMatrix;
                if (this.Normal.IsNear(normal) == false)
                {
                    GC.KeepAlive(this);
                    return true;
                }

                if (neck.GetChainedItem(1).Vector.IsParallel(this.Normal))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 接続されたダクトのエンティティを取得する。
        /// </summary>
        /// <returns>ダクトのエンティティ</returns>
        public DbEntities GetConnectedRouteEntities()
        {
            // Returns an empty collection when the chamber has no container node.
            var entities = new DbEntities();
            var node = this.ContainerNode;
            if (node == null)
            {
                return entities;
            }

            // Parent and branch nodes are walked by one index through GetRouteNode; nodes whose ID
            // finds no entity are skipped.
            var count = node.ParentNodeCount + node.BranchNodeCount;
            for (int i = 0; i < count; i++)
            {
                var n = node.GetRouteNode(i);
                if (n != null)
                {
                    var entity = FindEntity(n.ID);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// 接続されたネックグループを表す吹出口のエンティティのIDを取得する。
        /// </summary>
        /// <returns>吹出口のIDの最小値</returns>
        public uint GetConnectedDiffuserRepresentativeID()
        {
            var set = this.GetConnectedDiffusers();

            // first records that ret holds a value, so the loop returns the smallest ID; with no
            // diffusers the result is 0.
            var first = false;
            var ret = 0u;
            foreach (DbEntity item in set)
            {
                if(!first || item.ID < ret)
                {
                    ret = item.ID;
                    first = true;
                }
            }

            GC.KeepAlive(this);
            return ret;
        }
 
        /// <summary>
        /// 接続された吹出口のエンティティを取得する。
        /// </summary>
        /// <returns>吹出口のエンティティ</returns>
        public DbEntities GetConnectedDiffusers()
        {
            var outputEntities = new DbEntities();
            var node = this.ContainerNode;
            if (node == null)
            {
                return outputEntities;
            }

            // The walk starts only from neighbouring nodes that IsNeck accepts, on the parent side
            // and on each branch side.
            var diffusers = new List<ContainerNode>();
            if (node.GetRouteNodeOfParentSide() != null && IsNeck(node.GetRouteNodeOfParentSide()))
            {
                diffusers.Add(node.GetRouteNodeOfParentSide());
            }
            for(var i =0; i < node.BranchNodeCount; i++)
            {
                if(node.GetRouteNodeOfBranchSide(i) != null && IsNeck(node.GetRouteNodeOfBranchSide(i)))
                {
                    diffusers.Add(node.GetRouteNodeOfBranchSide(i));
                }
            }

            foreach (var diffuser in diffusers)
            {
                // Each start node gets its own visited list, which ends the walk if the route
                // loops back on itself.
                var visitedNodes = new List<ContainerNode>();
                var laterNode = node;
                var searchBranchNode = diffuser;

                while (searchBranchNode != null)
                {
                    if (visitedNodes.Contains(searchBranchNode))
                    {
                        break;
                    }

                    visitedNodes.Add(searchBranchNode);

                    // Only nodes with ShapeType "J" are looked up, and only entities that are
                    // Diffuser instances are collected.
                    if (searchBranchNode.ShapeType == "J")
                    {
                        var findEntity = FindEntity(searchBranchNode.ID);
                        if (findEntity != null)
                        {
                            if (typeof(Diffuser).IsInstanceOfType(findEntity))
                            {
                                outputEntities.Add(findEntity);
                            }
                        }
                    }

                    // laterNode tracks the node just left, so the next node is asked for relative
                    // to the direction of travel; the walk ends when no next node exists.
                    var currentOnSearch = searchBranchNode;
                    searchBranchNode = searchBranchNode.GetNodeToBranchingNodeOfOtherNodeSide(laterNode);
                    laterNode = currentOnSearch;

                    if (searchBranchNode == null)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return outputEntities;
        }
    }

}
