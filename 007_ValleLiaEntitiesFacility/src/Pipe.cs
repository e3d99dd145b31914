/*
 * Models a pipe or duct run between chained items 1 and 2 and derives everything else from those
 * two ends. It computes points on the axis, on the outer surface, on the insulated surface and on
 * the four face centre lines, and measures centre-line lengths that a faked bend length or a
 * unit-chart setting can replace. Two static helpers fill a CEQ item's node base point, end
 * vectors and flexible control points from its connect points and shape data. Size text is built
 * by expanding a settings template. Section-mark visibility pairs one aggregated flag with a
 * per-view exception list, and every mutating setter calls Backup() before it writes.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
namespace ValleLia.Entities.Facility
{
    [Serializable]
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        private Size size;
        /// <summary>
        /// HideAreas hands out and stores this same dictionary reference. It stays null until a
        /// caller assigns it.
        /// </summary>
        private Dictionary<uint, HideAreaList> hideAreas;

        // 断面図マークを個別に表示したチャートの白地図の視点IDリスト
        private List<uint> pipeSectionMarkViews;
        /// <summary>
        /// Changed only through PipeSectionMarkType, which calls Backup() before writing a new
        /// value.
        /// </summary>
        private int pipeSectionMarkType = 0;

        /// <summary>
        /// Raw stored flag. For ducts and refrigerant pipes the public property reports its
        /// negation, so the default false reads as shown for those kinds.
        /// </summary>
        private bool showSectionMark;

        /// <summary>
        /// Created on first read of PurposeMarkPoints, so that property never returns null.
        /// </summary>
        private Dictionary<uint, PointArray> purposeMarkPoints;
        /// <summary>
        /// Read only through the private CoverList property.
        /// </summary>
        private CoverAreaList coverList;

        private bool nonAggregateOption = false;
        private double hideMarkScale;
        private bool hideMarkHide;

        public const double NewHopeCollarLength = 50.0;

        /// <summary>
        /// Starts with an empty Size, a hide-mark scale of 1.0 and hiding off. The dictionaries and
        /// the section-mark view list remain null until first use or assignment.
        /// </summary>
        public Pipe()
        {
            size = new Size();
            hideMarkScale = 1.0;
            hideMarkHide = false;
        }

        // CEQ調書のダクトの摘要条件を設定する
        public static bool CEQDuct_SetParameter(CEQItem item)
        {
            // Stays false for any BE code other than the two handled here, and then the item is
            // left unchanged.
            bool ret = false;
            if (item.BECode == "1301") // 薄鋼板製角型ダクト
            {
                // Both branches anchor the node at the first connect point.
                item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;

                CEQConnectItem[] connectItems = item.Facility.ConnectItems;
                // When both connect points coincide, MajorVector keeps whatever value it already
                // had, which avoids normalising a zero-length difference.
                if (connectItems[1].Point != connectItems[0].Point)
                {
                    Point v = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point);

                    item.Facility.MajorVector = (v.UnitVector());
                }

                // The end vectors point outward from the run. For connect points (0,0,0) and
                // (100,0,0) the major vector is (1,0,0), connect 0 gets (-1,0,0) and connect 1
                // gets (1,0,0).
                Point p0vec = (item.Facility.MajorVector * -1.0);
                item.Facility.ConnectItems[0].Vector = p0vec;
                item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;

                // The flag is set only when Thickness2 lies in [1.5, 5.0), and the near-value test
                // also lets a value just under 1.5 count. For example, 1.6 sets it, while 5.0 and
                // 1.2 do not.
                if ((item.Duct.Thickness2 >= 1.5) || Calc.IsNearValue(item.Duct.Thickness2, 1.5))
                {
                    if (item.Duct.Thickness2 < 5.0)
                    {
                        item.Duct.Parameters["T16"] = "true";
                    }
                }

                ret = true;
            }
            else if (item.BECode == "1701") // ガラス繊維保温ダクト
            {
                // The flexible path is built in order: connect 0 with radius 0, then every
                // shape-data control point, then connect 1 with radius 0.
                ret = true;
                item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
                item.Facility.FlexiblePoints = new PointRArray();
                item.Facility.FlexiblePoints.Add(item.Facility.ConnectItems[0].Point, 0.0);
                // CPN gives how many CPi/Ri entries exist. Each CPi is a comma list of x,y,z
                // triples, and all its points share the radius parsed from Ri.
                int cpn = item.Duct.ShapeDatas.get_Int32("CPN");
                if (cpn > 0)
                {
                    for (int i = 1; i <= cpn; i++)
                    {
                        string[] cps = item.Duct.ShapeDatas.get_String("CP" + i).Split(',');
                        double r = Math.StringConvert.ToDouble(item.Duct.ShapeDatas.get_String("R" + i));
                        // k indexes the last element of each triple: 2, 5, 8 and so on. Because
                        // the loop allows k equal to Length, the inner check is what drops an
                        // incomplete tail. For "1,2,3,4,5,6" it adds (1,2,3) and (4,5,6). For
                        // seven or eight elements, the leftover values are ignored.
                        for (int k = 2, loopTo = cps.Length; k <= loopTo; k += 3)
                        {
                            if (k < cps.Length)
                            {
                                double x = Math.StringConvert.ToDouble(cps[k - 2]);
                                double y = Math.StringConvert.ToDouble(cps[k - 1]);
                                double z = Math.StringConvert.ToDouble(cps[k]);
                                Point cp = new Point(x, y, z);
                                item.Facility.FlexiblePoints.Add(cp, r);
                            }
                        }
                    }
                }
                else
                {
                    // With no control points, the major vector comes only from the two connect
                    // points, subject to the same zero-length guard.
                    CEQConnectItem[] connectItems = item.Facility.ConnectItems;
                    if (connectItems[1].Point != connectItems[0].Point)
                    {
                        CEQConnectItem[] connectItems2 = item.Facility.ConnectItems;
                        Point v = (connectItems2[1].Point - connectItems2[0].Point);

                        item.Facility.MajorVector = (v.UnitVector());
                    }
                }
                // Appended after the control points, so the end point is always the last flexible
                // point.
                item.Facility.FlexiblePoints.Add(item.Facility.ConnectItems[1].Point, 0.0);

                Point p0vec = (item.Facility.MajorVector * -1.0);
                item.Facility.ConnectItems[0].Vector = p0vec;
                // In this branch the second end vector is taken from MinorVector, whereas the
                // first BE code branch uses MajorVector.
                item.Facility.ConnectItems[1].Vector = item.Facility.MinorVector;
            }
            return ret;
        }
        /// <summary>
        /// Follows the same steps as the glass-fibre duct branch for BE codes A0101 and A0201. The
        /// difference is that each CPi string holds x,y,z,r quadruples, so every control point
        /// carries its own radius. It returns false, with nothing changed, for any other code.
        /// </summary>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            bool ret = false;
            if (item.BECode == "A0101" || item.BECode == "A0201")
            {
                ret = true;
                item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;
                item.Facility.FlexiblePoints = new PointRArray();
                item.Facility.FlexiblePoints.Add(item.Facility.ConnectItems[0].Point, 0.0);
                int cpn = item.Electric.ShapeDatas.get_Int32("CPN");
                if (cpn > 0)
                {
                    for (int i = 1; i <= cpn; i++)
                    {
                        string[] _cp = item.Electric.ShapeDatas.get_String("CP" + i).Split(',');
                        // k indexes the radius of each quadruple: 3, 7, 11 and so on. For
                        // "0,0,0,5,10,0,0,5" it adds (0,0,0) and (10,0,0), each with radius 5.
                        // Trailing values that do not fill a quadruple are skipped.
                        for (int k = 3, loopTo = _cp.Length; k <= loopTo; k += 4)
                        {
                            if (k < _cp.Length)
                            {
                                double x = Math.StringConvert.ToDouble(_cp[k - 3]);
                                // k-1-1 is k-2, the y element.
                                double y = Math.StringConvert.ToDouble(_cp[k - 1 - 1]);
                                double z = Math.StringConvert.ToDouble(_cp[k - 1]);
                                double r = Math.StringConvert.ToDouble(_cp[k]);
                                Point cp = new Point(x, y, z);
                                item.Facility.FlexiblePoints.Add(cp, r);
                            }
                        }
                    }
                }
                else
                {
                    CEQConnectItem[] connectItems = item.Facility.ConnectItems;
                    if (connectItems[1].Point != connectItems[0].Point)
                    {
                        CEQConnectItem[] connectItems2 = item.Facility.ConnectItems;
                        Point v = (connectItems2[1].Point - connectItems2[0].Point);

                        item.Facility.MajorVector = (v.UnitVector());
                    }
                }
                item.Facility.FlexiblePoints.Add(item.Facility.ConnectItems[1].Point, 0.0);

                Point p0vec = (item.Facility.MajorVector * -1.0);
                item.Facility.ConnectItems[0].Vector = p0vec;
                item.Facility.ConnectItems[1].Vector = item.Facility.MinorVector;
            }
            return ret;
        }

        private CoverAreaList CoverList
        {
            get
            {
                return coverList;
            }
        }

        public override Dictionary<uint, HideAreaList> HideAreas
        {
            get
            {
                return hideAreas;
            }

            set
            {
                hideAreas = value;
            }
        }

        /// <summary>
        /// Calls Backup() only when the value actually changes, and always before the field is
        /// overwritten. Assigning the current value records nothing.
        /// </summary>
        public int PipeSectionMarkType
        {
            get
            {
                return pipeSectionMarkType;
            }

            set
            {
                if (pipeSectionMarkType != value)
                {
                    Backup();
                    pipeSectionMarkType = value;
                }
            }
        }

        /// <summary>
        /// The interpolater is passed straight to Line.Lerp between StartPoint and EndPoint.
        /// </summary>
        public Point get_OnLinePoint(double interpolater)
        {
            Point p = Line.Lerp(StartPoint, EndPoint, interpolater);
            return p;
        }

        /// <summary>
        /// Looked up through the container node on every read, and never cached.
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                return GetStartPoint(GetContainerNode());
            }
        }

        public virtual Point EndPoint
        {
            get
            {
                return GetEndPoint(GetContainerNode());
            }
        }

        /// <summary>
        /// Average of the two ends, so start (0,0,0) and end (100,0,0) give (50,0,0). Each read
        /// fetches the container node twice.
        /// </summary>
        public Point MiddlePoint
        {
            get
            {
                Point p = (StartPoint + EndPoint) * 0.5;
                return p;
            }
        }

        /// <summary>
        /// Offsets items[1] by half the drawn outer size along its YVector, rotated by angle about
        /// its Vector. The result is a point on the outer circle at the lower end. If either
        /// chained item is missing, it returns base.BasePoint, which bypasses this class's
        /// BasePoint override.
        /// </summary>
        public Point get_OnLineCircumOfLower(double angle)
        {
            if ((items[1] != null) && (items[2] != null))
            {
                double drawOutSize = GetDrawOutSize();
                Matrix m = Matrix.RotationV(items[1].Vector, angle);
                Point circumValue = (items[1].YVector * m * drawOutSize) * 0.5;
                Point p = items[1].Point + circumValue;
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Uses the same offset as the lower variant, derived from items[1], but adds it to
        /// items[2].Point. Lower and upper points at one angle therefore lie on a line parallel to
        /// the axis.
        /// </summary>
        public Point get_OnLineCircumOfUpper(double angle)
        {
            if ((items[1] != null) && (items[2] != null))
            {
                double drawOutSize = GetDrawOutSize();
                Matrix m = Matrix.RotationV(items[1].Vector, angle);
                Point circumValue = (items[1].YVector * m * drawOutSize) * 0.5;
                Point p = items[2].Point + circumValue;
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Walks along the surface line at one angle: scale is passed straight to Line.Lerp from
        /// the lower circle point to the upper one.
        /// </summary>
        public Point get_OnLineRidge(double angle, double scale)
        {
            Point lineCutLowerPoint = get_OnLineCircumOfLower(angle);
            Point lineCutUpperPoint = get_OnLineCircumOfUpper(angle);
            Point p = Line.Lerp(lineCutLowerPoint, lineCutUpperPoint, scale);
            return p;
        }
        public Point get_OnLineCircumOfLowerInsulation(double angle)
        {
            if ((items[1] != null) && (items[2] != null))
            {
                // Insulation is doubled because it adds to both sides of the diameter. A drawn
                // size of 100 with 25 insulation gives a diameter of 150, that is, an offset of 75
                // from the axis.
                double insulation = InsulationThickness * 2;
                double drawOutSize = GetDrawOutSize() + insulation;
                Matrix m = Matrix.RotationV(items[1].Vector, angle);
                Point circumValue = (items[1].YVector * m * drawOutSize) * 0.5;
                Point p = items[1].Point + circumValue;
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Insulated counterpart of the upper circle point. The offset still comes from items[1]
        /// and is applied at items[2].
        /// </summary>
        public Point get_OnLineCircumOfUpperInsulation(double angle)
        {
            if ((items[1] != null) && (items[2] != null))
            {
                double insulation = InsulationThickness * 2;
                double drawOutSize = GetDrawOutSize() + insulation;
                Matrix m = Matrix.RotationV(items[1].Vector, angle);
                Point circumValue = (items[1].YVector * m * drawOutSize) * 0.5;
                Point p = items[2].Point + circumValue;
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Same interpolation as get_OnLineRidge, but on the insulated surface.
        /// </summary>
        public Point get_OnLineRidgeInsulation(double angle, double scale)
        {
            Point lineCutLowerPoint = get_OnLineCircumOfLowerInsulation(angle);
            Point lineCutUpperPoint = get_OnLineCircumOfUpperInsulation(angle);
            Point p = Line.Lerp(lineCutLowerPoint, lineCutUpperPoint, scale);
            return p;
        }
        /// <summary>
        /// Shifts both ends by half the height along the normal and interpolates between them. Only
        /// item1's normal and height are used, for both the item1 end and the item2 end.
        /// </summary>
        public Point get_OnLineTopCenter(double scale)
        {
            ChainedItem item1 = items[1];
            ChainedItem item2 = items[2];
            if ((item1 != null) && (item2 != null))
            {
                Point bottomPoint1 = (item1.Normal * item1.Size.Height) * 0.5;
                Point topPoint0 = item1.Point + bottomPoint1;
                Point bottomPoint0 = (item1.Normal * item1.Size.Height) * 0.5;
                Point topPoint2 = item2.Point + bottomPoint0;
                Point p = Line.Lerp(topPoint0, topPoint2, scale);
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Mirror of the top-centre line: the half-height offset along item1's normal is subtracted
        /// at both ends.
        /// </summary>
        public Point get_OnLineBottomCenter(double scale)
        {
            ChainedItem item1 = items[1];
            ChainedItem item2 = items[2];
            if ((item1 != null) && (item2 != null))
            {
                Point bottomPoint1 = (item1.Normal * item1.Size.Height) * 0.5;
                Point topPoint0 = item1.Point - bottomPoint1;
                Point bottomPoint0 = (item1.Normal * item1.Size.Height) * 0.5;
                Point topPoint2 = item2.Point - bottomPoint0;
                Point p = Line.Lerp(topPoint0, topPoint2, scale);
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Subtracts half of item1's width along its YVector at both ends. The right-centre line
        /// adds it instead.
        /// </summary>
        public Point get_OnLineLeftCenter(double scale)
        {
            ChainedItem item1 = items[1];
            ChainedItem item2 = items[2];
            if ((item1 != null) && (item2 != null))
            {
                Point bottomPoint1 = (item1.YVector * item1.Size.Width) * 0.5;
                Point topPoint0 = item1.Point - bottomPoint1;
                Point bottomPoint0 = (item1.YVector * item1.Size.Width) * 0.5;
                Point topPoint2 = item2.Point - bottomPoint0;
                Point p = Line.Lerp(topPoint0, topPoint2, scale);
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }
        /// <summary>
        /// Adds half of item1's width along its YVector at both ends before interpolating.
        /// </summary>
        public Point get_OnLineRightCenter(double scale)
        {
            ChainedItem item1 = items[1];
            ChainedItem item2 = items[2];
            if ((item1 != null) && (item2 != null))
            {
                Point bottomPoint1 = (item1.YVector * item1.Size.Width) * 0.5;
                Point topPoint0 = item1.Point + bottomPoint1;
                Point bottomPoint0 = (item1.YVector * item1.Size.Width) * 0.5;
                Point topPoint2 = item2.Point + bottomPoint0;
                Point p = Line.Lerp(topPoint0, topPoint2, scale);
                return p;
            }
            else
            {
                Point p = base.BasePoint;
                return p;
            }
        }

        /// <summary>
        /// Midpoint of chained items 1 and 2 when both exist. The helpers above fall back to the
        /// base implementation, not to this override.
        /// </summary>
        public override Point BasePoint
        {
            get
            {
                if ((items[1] != null) && (items[2] != null))
                {
                    Point p = (items[1].Point + items[2].Point) * 0.5;
                    return p;
                }
                else
                {
                    Point p = base.BasePoint;
                    return p;
                }
            }
        }

        public Point BendStartPoint
        {
            get
            {
                // The ID filled through the ref argument is discarded here.
                uint dummy = 0;
                return GetBendStartPoint(ref dummy);
            }
        }

        public Point BendEndPoint
        {
            get
            {
                uint dummy = 0;
                return GetBendEndPoint(ref dummy);
            }
        }

        public Point BendCenterStartPoint
        {
            get
            {
                // Indexes ids[0] without a count check, so the bend route must hold at least one
                // ID. Returns Point.Empty when the lookup yields no Pipe.
                Pipe first_pipe;
                List<uint> ids = GetBendRouteIDs();
                first_pipe = FindEntity(ids[0]) as Pipe;
                Point p;
                if (first_pipe != null)
                    p = first_pipe.CenterLines_NoFake.S;
                else
                    p = Point.Empty;
                return p;
            }
        }

        public Point BendCenterEndPoint
        {
            get
            {
                // Takes the last ID of the bend route and that pipe's raw centre-line end. Like
                // the start variant, it needs a non-empty route and returns Point.Empty when no
                // Pipe is found.
                Pipe last_pipe;
                List<uint> ids = GetBendRouteIDs();
                last_pipe = FindEntity(ids[ids.Count - 1]) as Pipe;
                Point p;
                if (last_pipe != null)
                    p = last_pipe.CenterLines_NoFake.E;
                else
                    p = Point.Empty;
                return p;
            }
        }

        public string BaseFloorName1
        {
            get
            {
                // An explicit BaseFloorName wins. Otherwise the floor is derived from a height:
                // chained item 1's centre Z when more than one chained item exists, else
                // BasePoint's Z. The computed baseZ is discarded, and the result stays null if
                // GetReviceHeight does not set it.
                string result = null;
                Point point;
                double baseZ = 0.0;
                if (string.IsNullOrEmpty(BaseFloorName))
                {
                    if (ChainedItems != null && ChainedItems.Count > 1)
                    {
                        Point chainedPoint = get_ChainedItem(1).CenterPoint;
                        GetReviceHeight(chainedPoint.Z, ref result, ref baseZ);
                    }
                    else
                    {
                        point = BasePoint;
                        GetReviceHeight(point.Z, ref result, ref baseZ);
                    }
                }
                else
                {
                    result = BaseFloorName;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns exactly what BaseFloorName1 returns.
        /// </summary>
        public string BaseFloorName2
        {
            get
            {
                return BaseFloorName1;
            }
        }

        public string FormatedSize
        {
            get
            {
                // Checked in order: an unfixed size gives a fixed placeholder, then the
                // refrigerant local format when it is set and enabled in the database, and
                // otherwise the template taken from settings. A missing size list makes the
                // property return null rather than empty text.
                string text = "";
                if (UnfixedSize)
                {
                    text = "[サイズ未定]";
                }
                else
                {
                    string postFormat;
                    SizeList sl;
                    string refrigerantFormat = SettingRefrigerantSize;
                    if (
                        !string.IsNullOrEmpty(refrigerantFormat)
                        &&
                        Database.RefrigerantSizeSetting.IsUsedRouteInformationLocalSettingFormat
                    )
                    {
                        text += refrigerantFormat;
                    }
                    else
                    {
                        if (IsElFlexibleFreeSizePipeOther())
                        {
                            // This literal is a settings key, read through Settings.GetString
                            // below like the size lists' SizeFormatName.
                            postFormat = "StaticSettings.Facility.SizeFormatElPipeOther";
                        }
                        else
                        {
                            if (IsElPipeThin())
                            {
                                var tmpVar = "薄鋼電線管系";
                                sl = Application.SizeTable.get_SizeLists(tmpVar);
                            }
                            else if (IsElPipeThick())
                            {
                                var tmpVar2 = "厚鋼電線管系";
                                sl = Application.SizeTable.get_SizeLists(tmpVar2);
                            }
                            else
                            {
                                var tmpVar3 = "サイズ種類";
                                sl = Application.SizeTable.get_SizeLists(GetPropertyValue(tmpVar3));
                            }
                            if (sl == null)
                            {
                                string tmp_FormatedSize = null;
                                return tmp_FormatedSize;
                            }
                            postFormat = sl.SizeFormatName;
                        }
                        var tmpVar4 = "";
                        string format = Settings.GetString(postFormat, tmpVar4);
                        // Expands each {#Link#}...{#/Link#} section. Text before the tag is
                        // copied, and the section is split on ':' into property name (index 2) and
                        // element format (index 3). For "A{#Link#}:p:Dia:0{#/Link#}B" it appends
                        // "A", then the Dia property text, and leaves "B" as the tail.
                        int iLinkStart = format.IndexOf("{#Link#}");
                        if (iLinkStart >= 0)
                        {
                            do
                            {
                                text += format.Substring(0, iLinkStart);
                                string linked = format.Substring(iLinkStart, format.IndexOf("{#/Link#}") - iLinkStart);
                                char[] tmpVar5 = { ':' };
                                string[] code = linked.Split(tmpVar5);
                                // The property text is added only when a size with a positive
                                // Value1 exists. The literal text around links is kept either way.
                                if (Size != null && Size.Value1 > 0)
                                {
                                    string elementFormat = code[3];
                                    string name = code[2];
                                    text += GetPropertyText(Application.PropertyInfos[name], elementFormat);
                                }
                                // 9 is the length of "{#/Link#}". Cutting past the closing tag
                                // leaves only the rest of the template for the next pass.
                                format = format.Substring(format.IndexOf("{#/Link#}") + 9);
                                iLinkStart = format.IndexOf("{#Link#}");
                            } while (iLinkStart >= 0);
                        }
                        // Discards all link-expanded text built so far. The trailing template text
                        // is still appended after the name.
                        if (Size == null || Size.Value1 <= 0)
                            // サイズが入力されていない場合は、
                            // "D:"とか "$" などだけが表示されるのを避けるため、
                            // 管種の名称だけを表示する（良い方法は沢山あるが、
                            // あまり機能を変えずに修正する方法として、とりあえず
                            // この方法を取る）
                            text = this.PartsItemName;
                        text += format;
                    }
                }
                return text;
            }
        }

        public string FormatedSizeNoUnit
        {
            get
            {
                string result;
                string gas, liquid, inGas, outGas, liquid3;
                gas = null;
                liquid = null;
                inGas = null;
                outGas = null;
                liquid3 = null;
                result = "";
                // Needs ChainedItems to be non-null with an element at index 1. That element's
                // size type alone chooses the layout.
                SizeType st = ChainedItems[1].Size.Type;
                if (st == SizeType.RefrigerantPipe)
                {
                    gas = "";
                    GetParameter("Pipe_Gas", ref gas);
                    liquid = "";
                    GetParameter("Pipe_Liquid", ref liquid);
                    // With gas first the text is gas×liquid, otherwise liquid×gas. Each value
                    // starts empty before GetParameter fills it.
                    if (base.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
                        result = string.Format("{0}×{1}", gas, liquid);
                    else
                        result = string.Format("{0}×{1}", liquid, gas);
                }
                else if (st == SizeType.RefrigerantPipe3)
                {
                    inGas = "";
                    GetParameter("Pipe_InGas", ref inGas);
                    outGas = "";
                    GetParameter("Pipe_OutGas", ref outGas);
                    liquid3 = "";
                    GetParameter("Pipe_3Liquid", ref liquid3);
                    // The three-pipe order is inGas×outGas×liquid with gas first, otherwise
                    // liquid×inGas×outGas. The two gas values never swap.
                    if (base.RefrigerantSizeSetting.SizeViewType == ValleLia.Tools.RefrigerantSizeSetting.SizeViewTypeFlags.GasFirst)
                        result = string.Format("{0}×{1}×{2}", inGas, outGas, liquid3);
                    else
                        result = string.Format("{0}×{1}×{2}", liquid3, inGas, outGas);
                }
                else
                {
                    // Every other size type uses the PipeSize parameter text.
                    GetParameter("PipeSize", ref result);
                }
                return result;
            }
        }

        public virtual bool get_ShowSectionMark(uint viewID)
        {
            // The list holds views whose visibility is the opposite of the aggregate. With the
            // aggregate shown and view 7 listed, view 7 reports hidden.
            var tmp = pipeSectionMarkViews;

            if (tmp != null && tmp.Contains(viewID))
                return !ShowSectionMark;
            else
                return ShowSectionMark;
        }

        public bool ShowSectionMark
        {
            get
            {
                if (!IsDuct() && !IsRefrigerantPipe())
                {
                    return showSectionMark;
                }
                else
                {
                    // ダクトと冷媒配管については、デフォルトの表示を「表示」にしたいので、
                    // フラグを反転する。
                    return !showSectionMark;
                }
            }

            set
            {
                // Compares against the effective value, after any inversion for ducts and
                // refrigerant pipes, so setting the visible state it already has does nothing.
                if (ShowSectionMark != value)
                {
                    if (!IsDuct() && !IsRefrigerantPipe())
                    {
                        Backup();
                        showSectionMark = value;
                    }
                    else
                    {
                        int tmpShowSectionMark = showSectionMark ? 1 : 0;
                        int tmpValue = !(value) ? 1 : 0;
                        // ダクトと冷媒配管については、デフォルトの表示を「表示」にしたいので、
                        // フラグを反転する。
                        if (tmpShowSectionMark != tmpValue)
                        {
                            Backup();
                            // Stores the negation of the requested value, so the getter's
                            // inversion returns exactly what was set.
                            showSectionMark = (Convert.ToBoolean(!value ? 1 : 0));
                        }
                    }
                }
            }
        }

        public virtual void set_ShowSectionMark(uint viewID, bool value)
        {
            // The list is created, with a Backup(), on the first call even when the requested
            // value matches the aggregate.
            if (pipeSectionMarkViews == null)
            {
                // 個別に設定したビューを記録するリストが無くて、集約値と値が違う場合はリストを生成して保存する
                Backup();
                pipeSectionMarkViews = new List<uint>();
            }
            // The list ends up holding the view only if the requested value differs from the
            // aggregate. With the aggregate shown, hiding view 3 adds it and showing it again
            // removes it. Entries stay relative to the aggregate, so changing ShowSectionMark
            // later flips every listed view.
            if (ShowSectionMark)
            {
                // 集約値が表示だった場合
                if (value)
                {
                    // 指定値が表示だった場合
                    // =====> リストの中に当該ビューがある場合は削除する
                    var tmpPipeSectionMarkViews = pipeSectionMarkViews;
                    if (tmpPipeSectionMarkViews != null && tmpPipeSectionMarkViews.Contains(viewID))
                    {
                        Backup();
                        pipeSectionMarkViews.Remove(viewID);
                    }
                }
                else
                {
                    // 指定値が非表示だった場合
                    // =====> リストの中に当該ビューがない場合は追加する
                    var tmpPipeSectionMarkViews = pipeSectionMarkViews;
                    if (tmpPipeSectionMarkViews != null && !(tmpPipeSectionMarkViews.Contains(viewID)))
                    {
                        Backup();
                        pipeSectionMarkViews.Add(viewID);
                    }
                }
            }
            else
            {
                // 集約値が非表示だった場合
                if (!value)
                {
                    // 指定値が非表示だった場合：
                    // =====> リストの中に当該ビューがある場合は削除する
                    var tmpPipeSectionMarkViews = pipeSectionMarkViews;
                    if (tmpPipeSectionMarkViews != null && tmpPipeSectionMarkViews.Contains(viewID))
                    {
                        Backup();
                        pipeSectionMarkViews.Remove(viewID);
                    }
                }
                else
                {
                    // 指定値が表示だった場合：
                    // =====> リストの中に当該ビューがない場合は追加する
                    var tmpPipeSectionMarkViews = pipeSectionMarkViews;
                    if (tmpPipeSectionMarkViews != null && !(tmpPipeSectionMarkViews.Contains(viewID)))
                    {
                        Backup();
                        pipeSectionMarkViews.Add(viewID);
                    }
                }
            }
        }
        public override string FormatedSizeUnit
        {
            get
            {
                // Reads only the generic size-kind property. Unlike FormatedSize, it does not
                // consult the electrical thin or thick wall lists.
                string res = "A";
                SizeList sl;
                string sizeType = GetPropertyValue("サイズ種類");
                if (!string.IsNullOrEmpty(sizeType))
                {
                    sl = Application.SizeTable.get_SizeLists(sizeType);
                    if (sl != null)
                    {
                        var tmpVar = "";
                        string format = Settings.GetString(sl.SizeFormatName, tmpVar);
                        // The unit is whatever follows the last closing link tag in the format,
                        // defaulting to "A" when the size kind or its list is missing. Without a
                        // closing tag the whole format is the unit.
                        res = format.Substring(format.LastIndexOf("{#/Link#}") < 0 ? 0 : format.LastIndexOf("{#/Link#}") + 9);
                    }
                }
                return res;
            }
        }

        public override Dictionary<uint, PointArray> PurposeMarkPoints
        {
            get
            {
                // A setter may store null; the next read then replaces it with a new empty
                // dictionary.
                if (purposeMarkPoints == null)
                {
                    purposeMarkPoints = new Dictionary<uint, PointArray>();
                }
                return purposeMarkPoints;
            }

            set
            {
                purposeMarkPoints = value;
            }
        }
        public Point CenterLineStartPoint
        {
            get
            {
                Point v;
                // The extension length is looked up from the database by the drawn pipe size. It
                // applies only to an end whose chained item has ConnectEnd set.
                double len = base.Database.PipeCenterLine.GetLength(GetDrawPipeSize());
                if (get_ChainedItem(1).ConnectEnd)
                {
                    // The end moves along the item's own vector: point (0,0,0), vector (-1,0,0)
                    // and length 30 give (-30,0,0).
                    v = get_ChainedItem(1).Vector * len;
                    Point p = get_ChainedItem(1).Point + v;
                    return p;
                }
                else
                {
                    Point p = get_ChainedItem(1).Point;
                    return p;
                }
            }
        }
        /// <summary>
        /// Same rule as the start point, applied to chained item 2.
        /// </summary>
        public Point CenterLineEndPoint
        {
            get
            {
                Point v;
                double len = base.Database.PipeCenterLine.GetLength(GetDrawPipeSize());
                if (get_ChainedItem(2).ConnectEnd)
                {
                    v = get_ChainedItem(2).Vector * len;
                    Point p = get_ChainedItem(2).Point + v;
                    return p;
                }
                else
                {
                    Point p = get_ChainedItem(2).Point;
                    return p;
                }
            }
        }

        public double Length
        {
            get
            {
                return GetLength(null);
            }
        }

        public double LengthRealLines
        {
            get
            {
                return GetLengthRealLines(null);
            }
        }

        public double LengthCenterLines
        {
            get
            {
                // A faked length replaces the measured centre line whenever HaveFakedLength()
                // reports one.
                if (HaveFakedLength())
                {
                    return FakedLengthLines;
                }
                return LengthCenterLines_NoFake;
            }
        }

        public double ModuleLengthCenterLines
        {
            get
            {
                if (HaveFakedLength())
                {
                    return FakedLengthLines;
                }
                return ModuleLengthCenterLines_NoFake;
            }
        }

        /// <summary>
        /// In a unit chart with settings, the stored value is returned even when it is 0. Otherwise
        /// the faked length is shared across the bend by real length: faked 1000, this pipe 300 and
        /// the bend 1200 give 250. A pipe spanning the whole bend gets the full faked length, and a
        /// zero bend length gives 0.
        /// </summary>
        public double FakeRatioLength
        {
            get
            {
                if (IsUnitChart() && FablicateSettings != null)
                {
                    var key = "BendPartLengthCenterLines";
                    double settingLength = FablicateSettings.GetDouble(key, 0.0);
                    return settingLength;
                }
                double ratioLength = 0.0;
                double bendLength = GetBendLengthRealLinesWithoutFakedLength(GetBendRouteEntities());
                if (!Calc.IsNearZero(bendLength))
                {
                    double realLength = LengthRealLines_NoFake;
                    if (Calc.IsNearValue(realLength, bendLength))
                        ratioLength = FakedLengthLines;
                    else
                        ratioLength = FakedLengthLines * realLength / bendLength;
                }
                return ratioLength;
            }
        }

        public double LengthRealLines_NoFake
        {
            get
            {
                return GetLengthRealLines_NoFake(null);
            }
        }

        public Line CenterLines_NoFake
        {
            get
            {
                ContainerNode node;
                Line line = Line.Empty;
                var circleDuctType = "Facility.Pipe.CircleDuct";
                // Circular ducts and polygon cardboard ducts use the route centre line. Other
                // kinds take the container node's movement line, adjust its start using the parent
                // node and its end using branch 0, and return Line.Empty when there is no node.
                if (!(EntityType == circleDuctType) && !IsPolygonCardboardDuct())
                {
                    node = GetContainerNode();
                    if (node != null)
                    {
                        line = node.Movement.GetLine();
                        line.S = GetCenterLinesNoFakePoint(node.Parent, line.S);
                        line.E = GetCenterLinesNoFakePoint(node.get_Branch(0), line.E);
                    }
                    return line;
                }
                return GetRouteCenterLine();
            }
        }

        public Line ModuleCenterLines_NoFake
        {
            get
            {
                ContainerNode node;
                Line line = CenterLines_NoFake;
                // With ModuleID 0 the plain raw centre line is returned unchanged. Otherwise each
                // end is adjusted using the node chain toward the main node on its own side.
                if (this.ModuleID == 0)
                {
                    return line;
                }
                node = GetContainerNode();
                if (node != null)
                {
                    line.S = GetModuleCenterLinesNoFakePoint(node.GetNodesToMainNodeOfParentSide(), line.S);
                    line.E = GetModuleCenterLinesNoFakePoint(node.GetNodesToMainNodeOfBranchSide(), line.E);
                }
                return line;
            }
        }

        public double LengthCenterLines_NoFake
        {
            get
            {
                // A non-zero unit-chart setting overrides the measured length, while 0 falls
                // through to measuring. An empty centre line measures as 0.
                if (IsUnitChart() && FablicateSettings != null)
                {
                    var key = "BendPartLengthCenterLines";
                    double settingLength = FablicateSettings.GetDouble(key, 0.0);
                    if (settingLength != 0.0)
                    {
                        return settingLength;
                    }
                }
                Line line = CenterLines_NoFake;
                if (line == Line.Empty)
                {
                    return 0.0;
                }
                return line.Length();
            }
        }

        public double ModuleLengthCenterLines_NoFake
        {
            get
            {
                // Same override and empty-line rule as LengthCenterLines_NoFake, measured on the
                // module centre line.
                if (IsUnitChart() && FablicateSettings != null)
                {
                    var key = "BendPartLengthCenterLines";
                    double settingLength = FablicateSettings.GetDouble(key, 0.0);
                    if (settingLength != 0.0)
                    {
                        return settingLength;
                    }
                }
                Line line = ModuleCenterLines_NoFake;
                if (line == Line.Empty)
                {
                    return 0.0;
                }
                return line.Length();
            }
        }
    }

}
