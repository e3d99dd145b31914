/*
 * Builds the named values for exporting a duct joint with three chained ducts to fabrication, with
 * one private method per joint style (branch, collecting or collecting-box, separator and
 * splitter). Each method reads width and height from chained items 1 to 3 and pulls further values
 * by name through GetParameterBranch, GetParameterBranch2, GetParameterSeparater or
 * GetParameterSeparater2. It then derives offsets by moving the items' points along the joint's
 * alignment axes and taking components along those axes. The result is an ordered list of (name,
 * value, extra) tuples, and every tuple added here has an empty extra string. Only the collecting
 * style also reads a type code from data[0].
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    public partial class DuctJoint
    {
        // ダクト部材作成用

        /// <summary>
        /// ダクト部材作成用のパラメータを取得します。
        /// 分岐型用
        /// </summary>
        /// <returns></returns>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Branch()
        {
            // The list keeps insertion order, so sizes come first, then the named parameters, then
            // the geometric offsets; po stays empty for every size entry.
            var context = new List<Tuple<string, string, string>>();

            var param = "";
            var ans = "";
            var po = "";

            // 口径
            ans = this.get_ChainedItem(1).Size.Value1.ToString();
            // Size.Value1 is exported as the width (W) and Size.Value2 as the height (H), and
            // chained items 1, 2 and 3 give the suffixes 1, 2 and 3.
            context.Add(new Tuple<string, string, string>("W1", ans, po));

            ans = this.get_ChainedItem(1).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H1", ans, po));


            ans = this.get_ChainedItem(2).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W2", ans, po));

            ans = this.get_ChainedItem(2).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H2", ans, po));


            ans = this.get_ChainedItem(3).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W3", ans, po));

            ans = this.get_ChainedItem(3).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H3", ans, po));


            // 取得パラメータ
            param = "";
            // param keeps the inside radius read here until RO3 is computed below, so it must not
            // be reassigned before then.
            GetParameterBranch("CurveRadiusOfInside", ref param);
            context.Add(new Tuple<string, string, string>("RI3", param, ""));

            string argAngle = null;
            GetParameterBranch("Angle", ref argAngle);
            context.Add(new Tuple<string, string, string>("A", argAngle, ""));

            string argDistributeSize = "";
            GetParameterBranch("DistributeSize", ref argDistributeSize);
            context.Add(new Tuple<string, string, string>("S2", argDistributeSize, ""));

            string argDistributeSize1 = "";
            GetParameterBranch("DistributeSize1", ref argDistributeSize1);
            context.Add(new Tuple<string, string, string>("S3", argDistributeSize1, ""));

            // RO3 is the smaller of item 3's width and the S2 distribute size, plus the inside
            // radius; for example width 300, S2 400 and RI3 150 give 300 + 150 = 450.
            double radiusValue = StringConvert.ToDouble(param);
            double outValue = System.Math.Min(this.get_ChainedItem(3).Size.Value1, StringConvert.ToDouble(argDistributeSize)) + radiusValue;
            param = outValue.ToString();
            context.Add(new Tuple<string, string, string>("RO3", param, ""));

            string arg1 = "";
            GetParameterBranch("Length", ref arg1);
            context.Add(new Tuple<string, string, string>("L2", arg1, ""));

            string arg2 = "";
            GetParameterBranch("LengthX", ref arg2);
            context.Add(new Tuple<string, string, string>("L3", arg2, ""));

            // 追加対象管-接続対象管
            var direction = this.PartsAlignmentInfo.YVector;
            // 対象管
            var connectPipe = this.get_ChainedItem(1);
            // Items 1 and 2 are each moved back along the alignment Y axis by half their own width
            // before they are compared.
            var offsetSize1 = this.get_ChainedItem(1).Size;
            var targetCenter1 = connectPipe.Point - direction * offsetSize1.Value1 * 0.5;

            // 接続先
            var pipe2 = this.get_ChainedItem(2);
            var offsetSize2 = this.get_ChainedItem(2).Size;
            var targetCenter2 = pipe2.Point - direction * offsetSize2.Value1 * 0.5;
            var offSetArg = -direction;

            // O2 is the component of the gap between the two moved points along -Y; item 1 at Y 0
            // with width 200 moves to -100, item 2 at Y 500 with width 300 moves to 350, and the
            // 450 gap measured along -Y gives -450 before rounding.
            var arg = Point.ComponentsOfVector(targetCenter2 - targetCenter1, offSetArg);
            var value3 = Calc.Round(arg);
            param = "";
            context.Add(new Tuple<string, string, string>("O2", value3.ToString(), param));

            string arg3 = "";
            GetParameterBranch("LengthY", ref arg3);
            context.Add(new Tuple<string, string, string>("O3", arg3, ""));

            // The default normal is item 1's normal, turned so that its Z component is not
            // negative.
            var myNormal = (this.get_ChainedItem(1).Normal.ComponentsOfVector(Point.ZVector) < 0) ?
                                        -this.get_ChainedItem(1).Normal : this.get_ChainedItem(1).Normal;

            var dimNormal = myNormal;

            // When item 1 runs vertically or this joint's normal is not vertical, the upward
            // choice is replaced: item 1's normal is turned toward -X or -Y, choosing the axis on
            // which this joint's normal has the larger magnitude, with ties going to -Y.
            if (this.get_ChainedItem(1).Vector.IsParallel(Point.ZVector) || !this.Normal.IsParallel(Point.ZVector))
            {
                if (System.Math.Abs(this.Normal.X) > System.Math.Abs(this.Normal.Y))
                {
                    var normal = -Point.XVector;
                    dimNormal = this.get_ChainedItem(1).Normal.ComponentsOfVector(normal) < 0 ? -this.get_ChainedItem(1).Normal : this.get_ChainedItem(1).Normal;
                }
                else
                {
                    var normal = -Point.YVector;
                    dimNormal = this.get_ChainedItem(1).Normal.ComponentsOfVector(normal) < 0 ? -this.get_ChainedItem(1).Normal : this.get_ChainedItem(1).Normal;
                }
            }

            var vecNormal = dimNormal;

            // Each of the three points is moved back along the chosen normal by half its own
            // height, and the offsets are measured from item 1's moved point.
            var offSize2 = this.get_ChainedItem(1).Size;
            var target2 = this.get_ChainedItem(1).Point;
            var offsetVec2 = vecNormal * offSize2.Value2 * 0.5;
            var center2 = target2 - offsetVec2;

            var offSize3 = this.get_ChainedItem(2).Size;
            var target3 = this.get_ChainedItem(2).Point;
            var offsetVec3 = vecNormal * offSize3.Value2 * 0.5;
            var center3 = target3 - offsetVec3;

            var offSize4 = this.get_ChainedItem(3).Size;
            var target4 = this.get_ChainedItem(3).Point;
            var offsetVec4 = vecNormal * offSize4.Value2 * 0.5;
            var center4 = target4 - offsetVec4;


            // Z2 and Z3 are the components of items 2 and 3 relative to item 1 along the normal;
            // item 1 with height 300 and item 2 with height 200, both at Z 0 under an upward
            // normal, move to -150 and -100, so Z2 is 50.
            var arg4 = Point.ComponentsOfVector(center3 - center2, vecNormal);
            var value4 = Calc.Round(arg4);
            param = "";
            context.Add(new Tuple<string, string, string>("Z2", value4.ToString(), param));

            var arg5 = Point.ComponentsOfVector(center4 - center2, vecNormal);
            var value5 = Calc.Round(arg5);
            param = "";
            context.Add(new Tuple<string, string, string>("Z3", value5.ToString(), param));

            return context;
        }

        /// <summary>
        /// ダクト部材作成用のパラメータを取得します。
        /// 集積式、集積BOX式用
        /// </summary>
        /// <returns></returns>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Branch2()
        {
            // Only items 1 and 3 supply sizes here: item 3's width and height are exported with
            // suffix 2, and item 2 is used only in the offsets.
            var context = new List<Tuple<string, string, string>>();

            var param = "";
            var ans = "";
            var po = "";

            // 口径
            ans = this.get_ChainedItem(1).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W1", ans, po));

            ans = this.get_ChainedItem(1).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H1", ans, po));


            ans = this.get_ChainedItem(3).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W2", ans, po));

            ans = this.get_ChainedItem(3).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H2", ans, po));

            // 取得パラメータ

            string argLengthY = "";
            // LengthY and LengthX are read before the radius because they feed the R2 fallback as
            // well as the L2 and O1 entries.
            GetParameterBranch2("LengthY", ref argLengthY);

            string argLengthX = "";
            GetParameterBranch2("LengthX", ref argLengthX);

            // data[0] is cast to a string type code; only "RR" and "SR" produce a radius, and any
            // other code exports R2 as 0.
            string type = (string)data[0];
            double radiusRange = 0d;
            if (type == "RR" || type == "SR")
            {
                string radiusText = "";
                // RR reads the inside radius and SR reads LengthCX. If that value is near zero, RR
                // falls back to the smaller of LengthY and LengthX (LengthY 250 and LengthX 180
                // give 180), and SR falls back to LengthX alone.
                GetParameterBranch2((type == "RR") ? "CurveRadiusOfInside" : "LengthCX", ref radiusText);
                radiusRange = StringConvert.ToDouble(radiusText);
                if (Calc.IsNearZero(radiusRange))
                {
                    if (type == "RR")
                    {
                        var valueY = StringConvert.ToDouble(argLengthY);
                        var valueX = StringConvert.ToDouble(argLengthX);
                        radiusRange = System.Math.Min(valueY, valueX);
                    }
                    else
                    {
                        var valueX = StringConvert.ToDouble(argLengthX);

                        radiusRange = valueX;
                    }
                }
            }
            var result = radiusRange;
            param = result.ToString();
            context.Add(new Tuple<string, string, string>("R2", param, ""));

            string arg1 = "";
            GetParameterBranch2("Length", ref arg1);
            context.Add(new Tuple<string, string, string>("L", arg1, ""));

            context.Add(new Tuple<string, string, string>("L2", argLengthY, ""));
            context.Add(new Tuple<string, string, string>("O1", argLengthX, ""));

            // Item 3's point is moved forward along the alignment vector by half its width.
            var direction = this.PartsAlignmentInfo.Vector;
            // 対象管
            var connectPipe =  get_ChainedItem(3);
            var offsetSize1 = connectPipe.Size;
            var targetCenter1 = connectPipe.Point + direction * offsetSize1.Value1 * 0.5;

            // 接続先
            var pipe2 =  get_ChainedItem(2);
  
            // O2 is the component of that moved point relative to item 2's point, taken along the
            // reversed alignment vector.
            var arg = Point.ComponentsOfVector(targetCenter1 - pipe2.Point, -direction);
            var value3 = Calc.Round(arg);
            param = "";
            context.Add(new Tuple<string, string, string>("O2", value3.ToString(), param));

            // The normal is chosen as in the branch method: item 1's normal turned upward by
            // default, or turned toward -X or -Y when item 1 is vertical or the joint normal is
            // not vertical.
            var myNormal = (get_ChainedItem(1).Normal.ComponentsOfVector(Point.ZVector) < 0) ?
                                        -get_ChainedItem(1).Normal :get_ChainedItem(1).Normal;

            var dimNormal = myNormal;

            if (this.get_ChainedItem(1).Vector.IsParallel(Point.ZVector) || !this.Normal.IsParallel(Point.ZVector))
            {
                if (System.Math.Abs(this.Normal.X) > System.Math.Abs(this.Normal.Y))
                {
                    var normal = -Point.XVector;
                    dimNormal = this.get_ChainedItem(1).Normal.ComponentsOfVector(normal) < 0 ? -this.get_ChainedItem(1).Normal : this.get_ChainedItem(1).Normal;
                }
                else
                {
                    var normal = -Point.YVector;
                    dimNormal = this.get_ChainedItem(1).Normal.ComponentsOfVector(normal) < 0 ? -this.get_ChainedItem(1).Normal : this.get_ChainedItem(1).Normal;
                }
            }

            var vecNormal = dimNormal;

            // Z2 is item 3's offset from item 2 along the chosen normal, with each point first
            // moved back by half its own height; item 1 only steers the direction of the normal.
            var offSize3 = this.get_ChainedItem(2).Size;
            var target3 = this.get_ChainedItem(2).Point;
            var offsetVec3 = vecNormal * offSize3.Value2 * 0.5;
            var center3 = target3 - offsetVec3;

            var offSize4 = this.get_ChainedItem(3).Size;
            var target4 = this.get_ChainedItem(3).Point;
            var offsetVec4 = vecNormal * offSize4.Value2 * 0.5;
            var center4 = target4 - offsetVec4;

            var arg4 = Point.ComponentsOfVector(center4 - center3, vecNormal);
            var value4 = Calc.Round(arg4);
            param = "";
            context.Add(new Tuple<string, string, string>("Z2", value4.ToString(), param));

            return context;
        }

        /// <summary>
        /// ダクト部材作成用のパラメータを取得します。
        /// セパレーター式用
        /// </summary>
        /// <returns></returns>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Separater()
        {
            // Item 3 is always exported with suffix 1, and the geometry decides which of items 1
            // and 2 is exported with suffix 2 and which with suffix 3.
            var context = new List<Tuple<string, string, string>>();

            var param = "";
            var ans = "";
            var po = "";

            // 分岐管の位置関係から出力順を判定する
            var offset = this.get_ChainedItem(1).Point - this.get_ChainedItem(3).Point;
            // offset runs from item 3's point to item 1's point and is later tested against the
            // perpendicular of item 3's direction.
            var vector = this.get_ChainedItem(3).Vector;
            // When item 3 is vertical, both vectors are first mapped through Matrix.ToPlane. The
            // plane is chosen by whether this joint's vector and normal both have a near-zero Y
            // component.
            if (vector.IsParallel(Point.ZVector))
            {
                Matrix matrix;
                if (Calc.IsNearZero(System.Math.Abs(this.Vector.Y)) && Calc.IsNearZero(System.Math.Abs(this.Normal.Y)))
                {
                    matrix = Matrix.ToPlane(-Point.XVector, Point.YVector);
                }
                else
                {
                    matrix = Matrix.ToPlane(-Point.YVector, Point.XVector);
                }
                offset *= matrix;
                vector *= matrix;
            }

            var pipe3 = this.get_ChainedItem(1);
            var pipe2 = this.get_ChainedItem(2);
            // A non-negative side component swaps the roles: item 2 becomes pipe3 and item 1
            // becomes pipe2. isChangeParameterValue records the swap for the parameter mapping and
            // for the sign of the Z normal.
            bool isChangeParameterValue = false;
            if (Point.ComponentsOfVector(offset, vector.Vertical()) >= 0)
            {
                pipe3 = this.get_ChainedItem(2);
                pipe2 = this.get_ChainedItem(1);
                isChangeParameterValue = true;
            }

            // 口径
            ans = this.get_ChainedItem(3).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W1", ans, po));

            ans = this.get_ChainedItem(3).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H1", ans, po));


            ans = pipe2.Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W2", ans, po));

            ans = pipe2.Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H2", ans, po));


            ans = pipe3.Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W3", ans, po));

            ans = pipe3.Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H3", ans, po));


            // 取得パラメータ
            string param1 = "";
            // Names ending in 2 are read into param1, arg1, arg3, arg6 and arg8, and names ending
            // in 1 into param2, arg2, arg4, arg5 and arg7; the mapping below relies on this
            // pairing.
            string param2 = "";
            GetParameterSeparater("CurveRadiusOfInside2", ref param1);
            GetParameterSeparater("CurveRadiusOfInside1", ref param2);

            string arg1 = "";
            string arg2 = "";
            GetParameterSeparater("Angle2", ref arg1);
            GetParameterSeparater("Angle1", ref arg2);

            string arg3 = "";
            string arg4 = "";
            GetParameterSeparater("DistributeSize2", ref arg3);
            GetParameterSeparater("DistributeSize1", ref arg4);

            // Both outer radii are computed whether or not the roles were swapped. outValue1 is
            // the smaller of item 2's width and DistributeSize2 plus CurveRadiusOfInside2, and
            // outValue2 is the smaller of item 1's width and DistributeSize1 plus
            // CurveRadiusOfInside1.
            double value1 = StringConvert.ToDouble(param1);
            double outValue1 = System.Math.Min(this.get_ChainedItem(2).Size.Value1, StringConvert.ToDouble(arg3)) + value1;

            double value2 = StringConvert.ToDouble(param2);
            double outValue2 = System.Math.Min(this.get_ChainedItem(1).Size.Value1, StringConvert.ToDouble(arg4)) + value2;
            string arg5 = "";
            GetParameterSeparater("LengthX1", ref arg5);
            string arg6 = "";
            GetParameterSeparater("LengthX2", ref arg6);

            string arg7 = "";
            GetParameterSeparater("LengthY1", ref arg7);
            string arg8 = "";
            GetParameterSeparater("LengthY2", ref arg8);

            // Without a swap, RI2, A2, S2 and RO2 take the values ending in 2, while L2 and O2
            // take LengthX1 and LengthY1; with a swap, each of these pairs is exchanged between
            // the suffix 2 and suffix 3 names.
            if (isChangeParameterValue)
            {
                // パラメータ名を逆で指定する
                context.Add(new Tuple<string, string, string>("RI2", param2, ""));
                context.Add(new Tuple<string, string, string>("RI3", param1, ""));

                context.Add(new Tuple<string, string, string>("A2", arg2, ""));
                context.Add(new Tuple<string, string, string>("A3", arg1, ""));
                context.Add(new Tuple<string, string, string>("S2", arg4, ""));
                context.Add(new Tuple<string, string, string>("S3", arg3, ""));

                context.Add(new Tuple<string, string, string>("RO2", outValue2.ToString(), ""));
                context.Add(new Tuple<string, string, string>("RO3", outValue1.ToString(), ""));

                context.Add(new Tuple<string, string, string>("L2", arg6, ""));
                context.Add(new Tuple<string, string, string>("O2", arg8, ""));
                context.Add(new Tuple<string, string, string>("L3", arg5, ""));
                context.Add(new Tuple<string, string, string>("O3", arg7, ""));
            }
            else
            {
                context.Add(new Tuple<string, string, string>("RI2", param1, ""));
                context.Add(new Tuple<string, string, string>("RI3", param2, ""));

                context.Add(new Tuple<string, string, string>("A2", arg1, ""));
                context.Add(new Tuple<string, string, string>("A3", arg2, ""));
                context.Add(new Tuple<string, string, string>("S2", arg3, ""));
                context.Add(new Tuple<string, string, string>("S3", arg4, ""));

                context.Add(new Tuple<string, string, string>("RO2", outValue1.ToString(), ""));
                context.Add(new Tuple<string, string, string>("RO3", outValue2.ToString(), ""));

                context.Add(new Tuple<string, string, string>("L2", arg5, ""));
                context.Add(new Tuple<string, string, string>("O2", arg7, ""));
                context.Add(new Tuple<string, string, string>("L3", arg6, ""));
                context.Add(new Tuple<string, string, string>("O3", arg8, ""));
            }

            // The alignment normal is reversed on a swap. Z2 and Z3 are then the offsets of pipe2
            // and pipe3 from item 3, with each point moved back by half its height; item 3 with
            // height 400 and pipe2 with height 200, both at Z 0, give Z2 = -100 - (-200) = 100.
            var dimNormal = this.PartsAlignmentInfo.Normal;

            if (isChangeParameterValue)
            {
                dimNormal = -this.PartsAlignmentInfo.Normal;
            }

            var vecNormal = dimNormal;

            var offSize2 = pipe3.Size;
            var target2 = pipe3.Point;
            var offsetVec2 = vecNormal * offSize2.Value2 * 0.5;
            var center2 = target2 - offsetVec2;

            var offSize3 = pipe2.Size;
            var target3 = pipe2.Point;
            var offsetVec3 = vecNormal * offSize3.Value2 * 0.5;
            var center3 = target3 - offsetVec3;

            var offSize4 = this.get_ChainedItem(3).Size;
            var target4 = this.get_ChainedItem(3).Point;
            var offsetVec4 = vecNormal * offSize4.Value2 * 0.5;
            var center4 = target4 - offsetVec4;

            var arg9 = Point.ComponentsOfVector(center3 - center4, vecNormal);
            var value3 = Calc.Round(arg9);
            param = "";
            context.Add(new Tuple<string, string, string>("Z2", value3.ToString(), param));

            var arg10 = Point.ComponentsOfVector(center2 - center4, vecNormal);
            var value4 = Calc.Round(arg10);
            param = "";
            context.Add(new Tuple<string, string, string>("Z3", value4.ToString(), param));

            return context;
        }

        /// <summary>
        /// ダクト部材作成用のパラメータを取得します。
        /// スプリッター式用
        /// </summary>
        /// <returns></returns>
        private List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters_Separater2()
        {
            // No swap is done here: item 1 gives suffix 1, and items 2 and 3 give suffixes 2 and
            // 3.
            var context = new List<Tuple<string, string, string>>();

            var param = "";
            var ans = "";
            var po = "";

            // 口径
            ans = this.get_ChainedItem(1).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W1", ans, po));

            ans = this.get_ChainedItem(1).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H1", ans, po));


            ans = this.get_ChainedItem(2).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W2", ans, po));

            ans = this.get_ChainedItem(2).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H2", ans, po));


            ans = this.get_ChainedItem(3).Size.Value1.ToString();
            context.Add(new Tuple<string, string, string>("W3", ans, po));

            ans = this.get_ChainedItem(3).Size.Value2.ToString();
            context.Add(new Tuple<string, string, string>("H3", ans, po));

            // 取得パラメータ
            param = "";
            // param holds CurveRadiusOfInside1 until RO2 is computed, and RO2 reads it before it
            // is reused.
            GetParameterSeparater2("CurveRadiusOfInside1", ref param);
            context.Add(new Tuple<string, string, string>("RI2", param, ""));

            string radius2 = "";
            GetParameterSeparater2("CurveRadiusOfInside2", ref radius2);
            context.Add(new Tuple<string, string, string>("RI3", radius2, ""));

            string param1 = "";
            GetParameterSeparater2("Angle1", ref param1);
            context.Add(new Tuple<string, string, string>("A2", param1, ""));

            string param2 = "";
            GetParameterSeparater2("Angle2", ref param2);
            context.Add(new Tuple<string, string, string>("A3", param2, ""));

            string arg1 = "";
            GetParameterSeparater2("DistributeSize1", ref arg1);
            context.Add(new Tuple<string, string, string>("S2", arg1, ""));

            string arg2 = "";
            GetParameterSeparater2("DistributeSize2", ref arg2);
            context.Add(new Tuple<string, string, string>("S3", arg2, ""));

            // 第2吹出し口の半径オフセットを計算
            var value1 = StringConvert.ToDouble(arg1);
            // RO2 is the smaller of item 2's width and DistributeSize1, plus the first inside
            // radius; width 250, DistributeSize1 300 and radius 100 give 350.
            var value12 = StringConvert.ToDouble(param);

            var a1 = System.Math.Min(this.get_ChainedItem(2).Size.Value1, value1) + value12;
            param = a1.ToString();
            context.Add(new Tuple<string, string, string>("RO2", param, ""));

            // 第３吹出し口の半径オフセットを計算
            var a2 = StringConvert.ToDouble(radius2);
            // RO3 is built from heights and does not read DistributeSize2: it is the smaller of
            // item 1's and item 3's heights plus CurveRadiusOfInside2, so heights 400 and 250 with
            // radius 100 give 350.
            var value2 = get_ChainedItem(3).Size;
            var a3 = System.Math.Min(this.get_ChainedItem(1).Size.Value2, value2.Value2) + a2;
            param = a3.ToString();
            context.Add(new Tuple<string, string, string>("RO3", param, ""));

            string arg3 = "";
            GetParameterSeparater2("LengthX1", ref arg3);
            context.Add(new Tuple<string, string, string>("L2", arg3, ""));

            // The sign of item 2's direction against the reversed perpendicular of item 1's
            // direction decides which way along the alignment Y axis counts as positive; a
            // non-negative value flips the axis.
            var direction = -this.get_ChainedItem(1).Vector.Vertical();
            var arg = Point.ComponentsOfVector(this.get_ChainedItem(2).Vector, direction);

            var vecNormal = this.PartsAlignmentInfo.YVector;
            if (arg >= 0)
            {
                vecNormal = -this.PartsAlignmentInfo.YVector; 
            }
            // 第２吹出し口の面芯
            var centor1 = this.get_ChainedItem(1).Point + vecNormal * this.get_ChainedItem(1).Size.Value1 * 0.5;
            // O2 measures item 2's point from one side edge of item 1, which is reached by moving
            // item 1's point half its width along that axis.
            var arg5 = Point.ComponentsOfVector(this.get_ChainedItem(2).Point - centor1, vecNormal);
            var value3 = Calc.Round(arg5);
            param = "";
            context.Add(new Tuple<string, string, string>("O2", value3.ToString(), param));

            // 第３吹出し口の面芯
            var centor2 = this.get_ChainedItem(1).Point - vecNormal * this.get_ChainedItem(1).Size.Value1 * 0.5;
            // O3 uses the opposite edge of item 1 and measures it against item 3's point moved
            // back by half item 3's width, taken along the reversed axis.
            var vecNormal2 = -vecNormal;

            var arg6 = Point.ComponentsOfVector(this.get_ChainedItem(3).Point - vecNormal * this.get_ChainedItem(3).Size.Value1 * 0.5 - centor2, vecNormal2);
            var value4 = Calc.Round(arg6);
            param = "";
            context.Add(new Tuple<string, string, string>("O3", value4.ToString(), param));

            var dist = this.get_ChainedItem(1).Point;
            // end3 is item 3's point moved back along the alignment vector by half item 3's
            // height. L3 is its component from item 1's point along that vector. LH3 is its offset
            // along the alignment normal from item 1's point moved back by half item 1's height.
            var end3 = this.get_ChainedItem(3).Point - this.PartsAlignmentInfo.Vector * this.get_ChainedItem(3).Size.Value2 * 0.5;
            var arg7 = Point.ComponentsOfVector(end3 - dist, this.PartsAlignmentInfo.Vector);
            var value5 = Calc.Round(arg7);
            param = "";
            context.Add(new Tuple<string, string, string>("L3", value5.ToString(), param));

            var centor = this.get_ChainedItem(1).Point - this.PartsAlignmentInfo.Normal * this.get_ChainedItem(1).Size.Value2 * 0.5;
            var arg8 = Point.ComponentsOfVector(end3 - centor, this.PartsAlignmentInfo.Normal);
            var value = Calc.Round(arg8);
            param = "";
            context.Add(new Tuple<string, string, string>("LH3", value.ToString(), param));


            // The normal is turned to point upward. Z2 is then item 2's offset from item 1 along
            // it, after each point is moved back by half its height; no Z3 entry is exported in
            // this style.
            var dimNormal = this.PartsAlignmentInfo.Normal;

            if (dimNormal.ComponentsOfVector(Point.ZVector) < 0)
            {
                dimNormal = -dimNormal;
            }

            var vecNormal1 = dimNormal;

            var offSize2 = this.get_ChainedItem(1).Size;
            var target2 = this.get_ChainedItem(1).Point;
            var offsetVec2 = vecNormal1 * offSize2.Value2 * 0.5;
            var center2 = target2 - offsetVec2;

            var offSize3 = this.get_ChainedItem(2).Size;
            var target3 = this.get_ChainedItem(2).Point;
            var offsetVec3 = vecNormal1 * offSize3.Value2 * 0.5;
            var center3 = target3 - offsetVec3;

            var arg9 = Point.ComponentsOfVector(center3 - center2, vecNormal1);
            var value6 = Calc.Round(arg9);
            param = "";
            context.Add(new Tuple<string, string, string>("Z2", value6.ToString(), param));



            return context;
        }
    }

}
