/*
 * Builds the connection data and the drawing primitives for the Diffuser entity, and answers
 * simple type queries by comparing EntityTypeName with fixed strings. InitializeData and the two
 * Convert methods set or reset stored properties, and the "開口比" reset always comes after the other
 * property changes. GetPrimitivesAnemo reads all of its sizes from string properties. On non-print
 * plane views of the "2" types it hands off to GetPrimitivesAnemoPlane. Otherwise it builds frame
 * and symbol solids and then uses the final and final2 labels to add the flange neck, the plain
 * neck, the box and the center lines. GetRectangleToChainedItem turns the connectable box into a
 * rectangular-duct ChainedItem whose normal points upward and whose point lies on the bottom
 * rectangle's axis.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;
using Circle = ValleLia.Primitives.Circle;

namespace ValleLia.Entities.Facility
{
    public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
    {
        /// <summary>
        /// Each of the six type tests below is an exact, case-sensitive comparison with one full
        /// type string, so only the "2" variants match. GC.KeepAlive holds this instance reachable
        /// until the property has been read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAnemo2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Anemo2");
            GC.KeepAlive(this);
            return rslt;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsPan2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Pan2");
            GC.KeepAlive(this);
            return rslt;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsRegister2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Register2");
            GC.KeepAlive(this);
            return rslt;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsLinear2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Linear2");
            GC.KeepAlive(this);
            return rslt;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsGallery2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Gallery2");
            GC.KeepAlive(this);
            return rslt;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSmoke2()
        {
            var rslt = (EntityTypeName == "Facility.Diffuser.Smoke2");
            GC.KeepAlive(this);
            return rslt;
        }

        /// <summary>
        /// Sets the display defaults for each diffuser kind and then resets "開口比". The reset comes
        /// last so that it runs after the weather-cover parameters have been rebuilt from the spot
        /// parts.
        /// </summary>
        public override void InitializeData()
        {
            if (IsAnemo() || IsPan() || IsRegister() || IsSmoke() || IsLinear())
            {
                SetPropertyValue("ボックスの表示", "False");
                SetPropertyValue("制気口の表示", "True");
            }
            // A gallery stores its enclosure under "チャンバーの表示" rather than "ボックスの表示", so it gets
            // its own branch.
            if (IsGallery())
            {
                SetPropertyValue("チャンバーの表示", "False");
                SetPropertyValue("制気口の表示", "True");
            }
            if (IsWeatherCover())//ウェザーカバーの位置は初期入力の入力位置が取れない事が多いため、開口比設定時にずれない様パラメータの再構成が必要
            {
                SetParameterOfValueParameter(GetSpotPartsParameters());
            }

            ResetPropertyValue("開口比");
        }

        /// <summary>
        /// The base result wins: this method only looks at the name list when the base returns
        /// None. For example, "幅" with a base result of None gives RemakeUnconditional, while a
        /// name that is not in the list stays None.
        /// </summary>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            var workFlag = base.GetContainerNodeWorkFlag(name);

            if (workFlag != ContainerNode.WorkFlag.None)
            {
                return workFlag;
            }

            if (name == "ボックス縦サイズ"
                || name == "ボックス横サイズ"
                || name == "ボックス高さサイズ"
                || name == "ネック長さ"
                || name == "制気口の高さ"
                || name == "縦サイズ"
                || name == "横サイズ"

                || name == "ボックス高さ"
                || name == "幅"
                || name == "長さ"
                || name == "接続サイズ"

                || name == "縦"
                || name == "横"
                || name == "高さ"

                || name == "BoxTopHeight"
                || name == "BoxBottomHeight")
            {
                workFlag = ContainerNode.WorkFlag.RemakeUnconditional;
            }

            GC.KeepAlive(this);
            return workFlag;
        }

        /// <summary>
        /// This is true only for anemo, pan, register, smoke, linear and gallery.
        /// GetPrimitivesAnemo uses a false result to force the terminal on and the box off.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEnabledHaveBox()
        {
            if (!IsAnemo()
                && !IsPan()
                && !IsRegister()
                && !IsSmoke()
                && !IsLinear()
                && !IsGallery())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The || short-circuits, so GetConnectedBox is only called when IsManualDiffuserWithBox is
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsHaveBox()
        {
            return IsManualDiffuserWithBox || GetConnectedBox() != null;
        }

        /// <summary>
        /// Reads the size type from chained item 1. When this returns false, sizeType keeps the
        /// value the caller passed in.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryGetNeckSizeType(ref SizeType sizeType)
        {
            var ci = get_ChainedItem(1);
            if (ci != null && ci.Size != null)
            {
                sizeType = ci.Size.Type;
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for anything that is not a hood. The point, vector and normal come straight
        /// from PartsAlignmentInfo. W and H are filled from "W2(横)" and "H2(縦)" only when
        /// bHoodTaper is set; otherwise they keep the defaults of a new Size.
        /// </summary>
        private ChainedItem GetChainedItemTaperHood([MarshalAs(UnmanagedType.U1)] bool bHoodTaper)
        {
            ChainedItem rslt = null;
            if (IsHood())
            {
                rslt = new ChainedItem();
                rslt.No = 1;

                //決め打ちの為、事前に接続禁止機器かチェックをしておくこと
                rslt.Point = PartsAlignmentInfo.Point;
                rslt.Vector = PartsAlignmentInfo.Normal;
                rslt.Normal = PartsAlignmentInfo.YVector;
                rslt.ConnectEnd = true;
                var downduct = new FacilityItems.Size();
                downduct.Category = "矩形ダクト系";
                rslt.Size = downduct;
                if (bHoodTaper)
                {
                    var w2 = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                    var h2 = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
                    rslt.Size.W = w2;
                    rslt.Size.H = h2;
                }
            }

            GC.KeepAlive(this);
            return rslt;
        }

        /// <summary>
        /// Passes the current HoodTaper value to the private overload.
        /// </summary>
        public ChainedItem GetChainedItemTaperHood()
        {
            return GetChainedItemTaperHood(HoodTaper);
        }

        /// <summary>
        /// With HoodTaper set, "W2(横)" and "H2(縦)" replace the width and height of the connectable
        /// box before the chained item is built. GetChainedItemBox fills the bottom rectangle
        /// through the ref argument.
        /// </summary>
        public ChainedItem GetRectangleToChainedItem(Math.Point point, Math.Point vector)
        {
            var box = GetConnectableBox();
            if (HoodTaper)
            {
                box.Width = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                box.Height = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
            }

            Math.Rectangle buttom = new Math.Rectangle();

            var rslt = GetChainedItemBox(point, vector, box, ref buttom, false);
            if (rslt != null)
            {
                Math.Point z_vector = Math.Point.ZVector;
                // The normal is only corrected when the connection vector is not vertical. The
                // normal takes whichever of Normal and YVector has the larger Z, and is then
                // flipped so its Z is never negative. For example, Normal (0,0,-1) and YVector
                // (0,1,0) give (0,1,0).
                if (!rslt.Vector.IsParallel(z_vector))
                {
                    if (rslt.Normal.Z < rslt.YVector.Z)
                    {
                        rslt.Normal = rslt.YVector;
                    }
                    if (rslt.Normal.Z < 0)
                    {
                        rslt.Normal = -rslt.Normal;
                    }
                }

                rslt.Size.Category = "矩形ダクト系";
                // W and H swap when the normal lies along the bottom rectangle's vector. For
                // example, a bottom of Width 400 and Height 200 then gives W 200 and H 400.
                if (rslt.Normal.IsParallel(buttom.Vector))
                {
                    rslt.Size.W = buttom.Height;
                    rslt.Size.H = buttom.Width;
                }
                else
                {
                    rslt.Size.W = buttom.Width;
                    rslt.Size.H = buttom.Height;
                }
                // Center and Center+Vector define the bottom's axis line. Projecting onto that
                // line moves the connection point onto the axis and keeps its position along it.
                var last = buttom.Center + buttom.Vector;
                var prj = Math.Line.Project(buttom.Center, last, rslt.Point);
                rslt.Point = prj;
            }

            GC.KeepAlive(this);
            return rslt;
        }

        /// <summary>
        /// Resets the old frame size properties so they take their default values. The opening
        /// ratio is reset after the frame sizes it is derived from.
        /// </summary>
        public void ConvertFrameTo2023()
        { //フレーム仕様2023への変換
            ResetPropertyValue("FW(外枠の横)");
            ResetPropertyValue("FH(外枠の縦)");
            ResetPropertyValue("FD(外枠の厚み)");

            ResetPropertyValue("FD(外枠の直径)");
            ResetPropertyValue("FH(外枠の厚み)");
            ResetPropertyValue("開口比");
        }

        /// <summary>
        /// Only Gallery2 is converted. CreateChainedItem runs before SetChainedItem so that the
        /// items exist before they are filled.
        /// </summary>
        public void ConvertGallery2AddChainedItem0A010000()
        {
            if (IsGallery2())
            {
                CreateChainedItem();
                SetChainedItem();
            }
        }

        /// <summary>
        /// V, h, W and g are ratios of "制気口の大きさ" s. With s = 400, the square anemo rings are
        /// (i+1)*s*h = 100, 200 and 300, and the pan square is s*V = 240. The round anemo radii are
        /// (i+1)*s*g = 50, 100 and 150, and the pan circle radius is s*W = 120.
        /// </summary>
        private Primitives.Primitives GetPrimitivesAnemo(IDrawingSurface drawingSurface)
        {
            const double V = 0.6;
            const double h = 0.25;
            const double W = 0.3;
            const double g = 0.1250;
            Primitives.Primitives rslt = new Primitives.Primitives();

            // Print surfaces never take the 2D plane-symbol path, and they skip the face-on and
            // parallel-axis view checks below.
            var isPrintSurface = drawingSurface.Type == DrawingSurfaceType.DuctPlan
                || drawingSurface.Type == DrawingSurfaceType.Linear
                || drawingSurface.Type == DrawingSurfaceType.PlanPdf;

            //v1.81.0 平面では2Dシンボルとして表示させる
            if (!isPrintSurface && IsPlaneView(drawingSurface)
                && (IsAnemo2() || IsPan2()))
            {
                return GetPrimitivesAnemoPlane(drawingSurface);
            }

            var s = StringConvert.ToDouble(GetPropertyValue("制気口の大きさ"));
            var lv = StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
            var r = StringConvert.ToDouble(GetPropertyValue("ネックの直径"));
            var l = StringConvert.ToDouble(GetPropertyValue("ネックの長さ"));
            var hgt = StringConvert.ToDouble(GetPropertyValue("ボックス高さサイズ"));
            var Vgt = StringConvert.ToDouble(GetPropertyValue("ボックス縦サイズ"));
            var Wth = StringConvert.ToDouble(GetPropertyValue("ボックス横サイズ"));
            var wth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
            var vlg = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
            var hth = StringConvert.ToDouble(GetPropertyValue("FD(外枠の厚み)"));
            var rdx = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));
            var dst = StringConvert.ToDouble(GetPropertyValue("FH(外枠の厚み)"));
            var type = GetPropertyValue("種別");
            var disp_box = StringConvert.ToBoolean(GetPropertyValue("ボックスの表示"));
            var disp_ter = StringConvert.ToBoolean(GetPropertyValue("制気口の表示"));

            // When a box is not allowed, the terminal is forced visible and the box hidden. When a
            // box is allowed but the terminal is hidden, the code jumps to final, so only the
            // flange neck, box and center lines can still be drawn.
            if (!IsEnabledHaveBox())
            {
                disp_ter = true;
                disp_box = false;
            }
            else if (!disp_ter)
            {
                goto final;
            }

            // Cube1 is the frame plate, extruded hth against the normal. Cube2 tapers from the
            // wth×vlg frame to an r×r neck over lv along the normal.
            if (type == "角型")
            {
                Cube cube = new Cube();
                cube.Depth = hth;
                cube.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                cube.ShapeOfLower.Normal = -PartsAlignmentInfo.Normal;
                cube.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                cube.ShapeOfLower.Width = wth;
                cube.ShapeOfLower.Height = vlg;
                rslt.Add("Cube1", cube);

                CubeLean cubeLean = new CubeLean();
                cubeLean.Depth = lv;
                cubeLean.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                cubeLean.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                cubeLean.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                cubeLean.WidthOfUpper = r;
                cubeLean.HeightOfUpper = r;
                cubeLean.ShapeOfLower.Width = wth;
                cubeLean.ShapeOfLower.Height = vlg;
                rslt.Add("Cube2", cubeLean);

                // On screen, the rings are drawn only when the transformed normal is -Z within
                // 0.001, that is, when the face is seen head-on. Any other view jumps to final.
                if (!isPrintSurface) //v1.81.0 印刷時は正面ビューと同様のシンボル表示にする
                {
                    var vec = PartsAlignmentInfo.Normal * drawingSurface.TransformMatrix;
                    if (!Calc.IsNearValue(vec.Z, -1, 0.001))
                    {
                        //軸線と重なる場合は描かない
                        goto final;
                    }
                }

                // Only anemo and pan get symbol rings; the other kinds keep the frame solids
                // alone.
                if (IsAnemo())
                {
                    #region アネモ
                    for (int i = 0; i < 3; i++)
                    {
                        Primitives.Rectangle rectangle = new Primitives.Rectangle();
                        rectangle.Shape.Center = cube.ShapeOfLower.Center;
                        rectangle.Shape.Normal = PartsAlignmentInfo.Normal;
                        rectangle.Shape.Vector = PartsAlignmentInfo.Vector;
                        double j = ((i + 1) * s * h);
                        rectangle.Shape.Height = j;
                        rectangle.Shape.Width = j;
                        rslt.Add("Rectangle" + i, rectangle);
                    }
                    #endregion
                }
                else if (IsPan())
                {
                    #region パン
                    Primitives.Rectangle rectangle = new Primitives.Rectangle();
                    rectangle.Shape.Center = cube.ShapeOfLower.Center;
                    rectangle.Shape.Normal = PartsAlignmentInfo.Normal;
                    rectangle.Shape.Vector = PartsAlignmentInfo.Vector;
                    double j = s * V;
                    rectangle.Shape.Height = j;
                    rectangle.Shape.Width = j;
                    rslt.Add("Rectangle", rectangle);
                    #endregion
                }
            }
            else if (type == "丸型")
            {
                // The round body is one leaning cylinder made of the frame straight dst, the taper
                // lv and the neck straight l. For example, dst 10, lv 50 and l 30 give depth 90,
                // with the lower face 10 behind the alignment point. The upper cap is hidden while
                // the box is shown.
                CylinderLean cylinder = new CylinderLean();
                cylinder.StraightOfLower = dst;
                cylinder.StraightOfUpper = l;
                if (disp_box)
                {
                    cylinder.HideShapeOfUpper = true;
                }
                cylinder.Depth = cylinder.StraightOfLower + lv + cylinder.StraightOfUpper;
                var vec = PartsAlignmentInfo.Normal * dst;
                var point = PartsAlignmentInfo.Point - vec;
                cylinder.ShapeOfLower.Center = point;
                cylinder.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                cylinder.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                cylinder.RadiusOfUpper = r * 0.5;
                cylinder.ShapeOfLower.Radius = rdx * 0.5;
                rslt.Add("Cylinder2", cylinder);

                if (!isPrintSurface) //v1.81.0 印刷時は正面ビューと同様のシンボル表示にする
                {
                    var vec2 = PartsAlignmentInfo.Normal * drawingSurface.TransformMatrix;
                    if (!Calc.IsNearValue(vec2.Z, -1, 0.001))
                    {
                        //軸線と重なる場合は描かない
                        goto final;
                    }
                }

                if (IsAnemo())
                {
                    #region アネモ
                    for (int i = 0; i < 3; i++)
                    {
                        Circle circle = new Circle();
                        circle.Shape.Center = cylinder.ShapeOfLower.Center;
                        circle.Shape.Normal = PartsAlignmentInfo.Normal;
                        circle.Shape.Vector = PartsAlignmentInfo.Vector;
                        circle.Shape.Radius = ((i + 1) * s * g);
                        rslt.Add("Circle" + i, circle);
                    }
                    #endregion
                }
                else if (IsPan())
                {
                    #region パン
                    Circle circle = new Circle();
                    circle.Shape.Center = cylinder.ShapeOfLower.Center;
                    circle.Shape.Normal = PartsAlignmentInfo.Normal;
                    circle.Shape.Vector = PartsAlignmentInfo.Vector;
                    circle.Shape.Radius = s * W;
                    rslt.Add("Circle", circle);
                    #endregion
                }
            }
        // After final, only the square type adds neck cylinders, because the round body already
        // includes its neck straight.
        final:
            if (type == "角型")
            {
                //接続されている場合のみダンパーフランジを描く
                if (disp_box && disp_ter)
                {
                    // On screen, the flange neck is skipped when the normal is parallel to the
                    // view's Z axis, where it would overlap the axis line.
                    if (!isPrintSurface) //v1.81.0 印刷時は正面ビューと同様のシンボル表示にする
                    {
                        //v1.9.8 軸線方向が平行の場合はダンパーフランジを描かない
                        var vec2 = Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
                        if (PartsAlignmentInfo.Normal.IsParallel(vec2))
                        {
                            goto final2;
                        }
                    }
                    // The flange neck starts lv along the normal, runs l, and has radius r/2. It
                    // is drawn only when the neck length is positive.
                    if (l > 0)
                    {
                        Cylinder face = new Cylinder();
                        face.Depth = l;
                        var vec = PartsAlignmentInfo.Normal * lv;
                        var point = PartsAlignmentInfo.Point + vec;
                        face.ShapeOfLower.Center = point;
                        face.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        face.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        face.ShapeOfLower.Radius = r * 0.5;
                        rslt.Add("NeckCylinder", face);
                    }
                }

            // This neck needs IsEnabledHaveBox to be false, which forces disp_box off. So it never
            // runs together with the flange neck, and the "NeckCylinder" key is added at most
            // once.
            final2:
                //ネックの表示は、角型の場合、ボックス、又ダンパーフランジに接続されている場合には表示しない。
                if (!IsEnabledHaveBox() && l > 0)
                {
                    Cylinder face = new Cylinder();
                    face.Depth = l;
                    var vec = PartsAlignmentInfo.Normal * lv;
                    var point = PartsAlignmentInfo.Point + vec;
                    face.ShapeOfLower.Center = point;
                    face.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                    face.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                    face.ShapeOfLower.Radius = r * 0.5;
                    rslt.Add("NeckCylinder", face);
                }
            }

            // The box base sits l+lv along the normal. With l 30 and lv 50 it starts 80 from the
            // alignment point and extends hgt at Wth×Vgt.
            if (disp_box)
            {
                //角型でもボックスの表示がonの場合にはボックスを描く。 v1.9.0
                Cube cube = new Cube();
                cube.Depth = hgt;
                var vec = PartsAlignmentInfo.Normal * (l + lv);
                var point = PartsAlignmentInfo.Point + vec;
                cube.ShapeOfLower.Center = point;
                cube.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                cube.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                cube.ShapeOfLower.Width = Wth;
                cube.ShapeOfLower.Height = Vgt;

                // The box is hatched only when there is insulation thickness and this surface
                // shows insulation.
                if (InsulationThickness > 0 && IsInsulationDisp(drawingSurface))
                {
                    cube.HatchStyle = 1;
                }
                else
                {
                    cube.HatchStyle = 0;
                }
                rslt.Add("Box", cube);
            }

            // Non-"2" types size their center lines from s in both directions. The "2" types use
            // the frame size instead: wth×vlg for the square type and rdx for the round type.
            if (IsCenterLineDiaplay(drawingSurface)
                && !IsHideCenterLine(drawingSurface.ViewportID))
            {
                if (!IsAnemo2() && !IsPan2())
                {
                    CreateCenterLines(s, s, rslt); //ネック径はサイズの比率に含める
                }
                else
                {
                    if (type == "角型")
                    {
                        CreateCenterLines(wth, vlg, rslt);
                    }
                    else
                    {
                        CreateCenterLines(rdx, rdx, rslt);
                    }

                }
            }
            return rslt;

        }

        /// <summary>
        /// The 2D symbol is a frame outline plus a circle sized from the first connected size.
        /// </summary>
        private Primitives.Primitives GetPrimitivesAnemoPlane(IDrawingSurface drawingSurface) //v1.81.0 平面では2Dシンボルとして表示させる
        {
            Primitives.Primitives rslt = new Primitives.Primitives();

            var l = StringConvert.ToDouble(GetPropertyValue("ネックの長さ"));
            var wth = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
            var vlg = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
            var dst = StringConvert.ToDouble(GetPropertyValue("FH(外枠の厚み)"));
            var type = GetPropertyValue("種別");
            var rdx = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));

            // The corners run (+w,+h), (+w,-h), (-w,-h), (-w,+h) around the point along Vector and
            // YVector. With wth 600 and vlg 400, each corner is offset 300 and 200.
            if (type == "角型")
            {
                Face face = new Face();
                var pnt = PartsAlignmentInfo.Point;
                var wst = PartsAlignmentInfo.Vector * (wth * 0.5);
                var hst = PartsAlignmentInfo.YVector * (vlg * 0.5);
                var pr0 = pnt + wst + hst;
                face.Point0 = pr0;
                var pr1 = pnt + wst - hst;
                face.Point1 = pr1;
                var pr2 = pnt - wst - hst;
                face.Point2 = pr2;
                var pr3 = pnt - wst + hst;
                face.Point3 = pr3;
                rslt.Add("Face", face);
            }
            else if (type == "丸型")
            {
                // The round frame is a flat cylinder of depth dst, extruded against the normal
                // with radius rdx/2.
                Cylinder cylinder = new Cylinder();
                cylinder.Depth = dst;
                cylinder.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                cylinder.ShapeOfLower.Normal = -PartsAlignmentInfo.Normal;
                cylinder.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                cylinder.ShapeOfLower.Radius = rdx * 0.5;
                rslt.Add("Cylinder2", cylinder);
            }

            //シンボルをアネモ、サイズを接続サイズにしてシンボルを描く。
            var L = this.get_ChainedItem(1).Size.Value1 * 0.5; //接続先のサイズ、1つ目
            Cylinder circle = new Cylinder();
            circle.Depth = l; //ネックが0でも表示するので、あえてネックの長さを使用
            circle.ShapeOfLower.Center = PartsAlignmentInfo.Point;
            circle.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
            circle.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
            circle.ShapeOfLower.Radius = L;
            rslt.Add("Cylinder", circle);

            // SetMarking receives both the circle and rslt, so any primitive it adds to rslt is
            // also covered by the hidden-line pass below.
            SetMarking(circle, rslt, drawingSurface);

            //v1.9.7 アネモやパンを隠し線表示する
            if (IsBoxOrDuctVisible(drawingSurface))
            {
                foreach (var item in rslt.Values)
                {
                    item.SetPenPattern(DiffuserHiddenPattern);
                }
            }

            // Unlike the 3D path, this path does not check IsCenterLineDiaplay. Only the
            // viewport's hide setting suppresses the center lines here.
            if (!IsHideCenterLine(drawingSurface.ViewportID))
            {
                if (type == "角型")
                {
                    CreateCenterLines(wth, vlg, rslt);
                }
                else
                {
                    CreateCenterLines(rdx, rdx, rslt);
                }
            }

            return rslt;
        }


    }
}
