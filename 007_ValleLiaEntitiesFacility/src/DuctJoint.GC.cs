using System;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    using Point = ValleLia.Math.Point;
    using Primitive = ValleLia.Primitives.Primitive;
    using Primitives = ValleLia.Primitives.Primitives;
    using Line = ValleLia.Math.Line;
    using Rectangle = ValleLia.Math.Rectangle;
    using Size = ValleLia.Entities.FacilityItems.Size;
    using Zone = ValleLia.Drawing.Zone;

    public partial class DuctJoint
    {
        /// <summary>
        /// Whether the end at item shows the single-line edge symbol (IsSingleEdgeSymbol).
        /// isExpression tells whether that end is the open end of the route, where the vertical
        /// mark stands for the end itself.
        /// </summary>
        private bool IsSingleEdgeSymbolAndEdgeShape(ChainedItem item, IDrawingSurface drawingSurface, ref ContainerNode containerNode, ref bool isExpression)
        {
            isExpression = false;
            if (item == null)
            {
                return false;
            }

            bool result = IsSingleEdgeSymbol(item, drawingSurface, ref containerNode);
            isExpression = result && item.ConnectEnd;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The single line from another end of the joint (to) towards the end drawn as a vertical
        /// mark (from), or null when there is no such end. Where that end shows its edge shape
        /// (isExpression), the line stops at the outline of the mark, the end's section seen in
        /// the view, as the canvas draws it; otherwise it runs on to the end's centre.
        /// </summary>
        private Primitive GetPrimitivesConnectChainSingle(ChainedItem from, ChainedItem to, IDrawingSurface drawingSurface, bool isExpression)
        {
            if (from == null || to == null)
            {
                return null;
            }

            Point end = from.Point;
            if (isExpression)
            {
                double width = from.Size.Value1 * 0.5;
                if (Calc.IsNearZero(width))
                {
                    width = from.SingleLength;
                }

                double height = from.Size.Value2 * 0.5;
                if (Calc.IsNearZero(height))
                {
                    height = from.SingleLength;
                }

                ValleLia.Math.Matrix matrix = drawingSurface.TransformMatrix;
                Point[] corners = new Point[4];
                corners[0] = (from.Point - from.YVector * width - from.Normal * height) * matrix;
                corners[1] = (from.Point - from.YVector * width + from.Normal * height) * matrix;
                corners[2] = (from.Point + from.YVector * width + from.Normal * height) * matrix;
                corners[3] = (from.Point + from.YVector * width - from.Normal * height) * matrix;
                Point p1 = from.Point * matrix;
                Point p2 = to.Point * matrix;
                Point cross = Point.Empty;
                double interpolater = double.NaN;
                for (int i = 0; i < 4; i++)
                {
                    if (Line.GetCrossPointXY(corners[i], corners[(i + 1) % 4], p2, p1, ref cross))
                    {
                        double t = Line.GetProjectInterpolaterXY(p2, p1, cross);
                        if (double.IsNaN(interpolater) || (t < interpolater && t > -5.0 && t < 5.0))
                        {
                            interpolater = t;
                        }
                    }
                }

                if (double.IsNaN(interpolater) || interpolater <= 0.0)
                {
                    return null;
                }

                end = Line.Lerp(to.Point, from.Point, interpolater);
            }

            if (to.Point.IsNear(end))
            {
                return null;
            }

            GC.KeepAlive(this);
            return GetPrimitivesSingleLine(to.Point, end);
        }

        /// <summary>
        /// A cube-cylinder hopper's single line stops short of its ends, so each end of this joint
        /// that meets one (other than the ends drawn as vertical marks) gets its own single line,
        /// out along the end by its single length, under key and the end's number.
        /// </summary>
        private void AddPrimitivesConnectChainToCubeCylinderHopper(Primitives primitives, string key, IDrawingSurface drawingSurface, ContainerNode containerNode, short verticalNo, short anotherSlopeNo, double markInterpolater)
        {
            if (containerNode == null || items == null)
            {
                return;
            }

            foreach (ChainedItem item in items.Dictionary.Values)
            {
                if (item.No == verticalNo || item.No == anotherSlopeNo)
                {
                    continue;
                }

                ContainerNode node = containerNode.GetNodeOfPortNoSide(item.No);
                if (node == null || node.ID == 0)
                {
                    continue;
                }

                var hopper = FindEntity(node.ID) as DuctJoint;
                if (hopper == null || !hopper.IsCubeCylinderHopper())
                {
                    continue;
                }

                double length = GetSingleLength(item.No, drawingSurface) * markInterpolater;
                Point start = item.CenterPoint;
                Point end = start + item.Vector * length;
                if (!start.IsNear(end))
                {
                    primitives.Add(key + item.No, GetPrimitivesSingleLine(start, end));
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The chained item of a bump hopper that sits on the side of the main duct: the end that
        /// is neither the start (1) nor the end (2), or, on a fitting with no such end, the end
        /// that drops onto the duct (MemberID.DuctJointNo.墜イース). Null when there is neither.
        /// </summary>
        public ChainedItem GetBumpChainItem()
        {
            ChainedItem bump = null;
            if (items == null)
            {
                return null;
            }

            foreach (ChainedItem item in items.Dictionary.Values)
            {
                if (item.No == 1 || item.No == 2)
                {
                    continue;
                }

                if (bump == null || (item.No > 0 && (bump.No < 0 || item.No < bump.No)))
                {
                    bump = item;
                }
            }

            if (bump == null)
            {
                bump = items[(short)MemberID.DuctJointNo.墜イース];
            }

            GC.KeepAlive(this);
            return bump;
        }

        /// <summary>
        /// The search points of a rectangular duct section at item: its four corners and its four
        /// edges, named after the item's number.
        /// </summary>
        private SearchPoints CreateSearchPointsRectDuct(ChainedItem item, IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Rectangle rect = item.GetRectangle();
            string no = "(" + item.No + ")";
            searchPoints.AddPoint("RectPoint1" + no, rect.get_Edge(0), drawingSurface);
            searchPoints.AddPoint("RectPoint2" + no, rect.get_Edge(1), drawingSurface);
            searchPoints.AddPoint("RectPoint3" + no, rect.get_Edge(2), drawingSurface);
            searchPoints.AddPoint("RectPoint4" + no, rect.get_Edge(3), drawingSurface);
            searchPoints.AddOnLine("OnLineTopOfRect" + no, rect.get_EdgeLine(0), drawingSurface);
            searchPoints.AddOnLine("OnLineLeftOfRect" + no, rect.get_EdgeLine(1), drawingSurface);
            searchPoints.AddOnLine("OnLineBottomOfRect" + no, rect.get_EdgeLine(2), drawingSurface);
            searchPoints.AddOnLine("OnLineRightOfRect" + no, rect.get_EdgeLine(3), drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// The search points of a cardboard duct section at item: the corners only, as the
        /// cardboard's folded edges give no straight edge to snap along.
        /// </summary>
        private SearchPoints CreateSearchPointsCardboardRectDuct(ChainedItem item, IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Rectangle rect = item.GetRectangle();
            string no = "(" + item.No + ")";
            searchPoints.AddPoint("CardboardRectPoint1" + no, rect.get_Edge(0), drawingSurface, true);
            searchPoints.AddPoint("CardboardRectPoint2" + no, rect.get_Edge(1), drawingSurface, true);
            searchPoints.AddPoint("CardboardRectPoint3" + no, rect.get_Edge(2), drawingSurface, true);
            searchPoints.AddPoint("CardboardRectPoint4" + no, rect.get_Edge(3), drawingSurface, true);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// The alignment points of a fitting, as the kinds in DuctJoint.AlignmentItems give them: for each end
        /// in number order its centre (carrying its number) and the two side points half its width
        /// along its Y vector, then the base point at the height of the first end. The upper and
        /// lower heights move the ends by half their height against world Z. Null when the fitting
        /// has fewer than minimumCount ends.
        /// </summary>
        private SpotCreateAlignmentItem[] GetAlignmentItemsOfEnds(SpotCreateAlignmentHeights alignmentHeight, int minimumCount, short pointOnlyNo)
        {
            if (items == null)
            {
                return null;
            }

            var numbers = new System.Collections.Generic.List<short>();
            foreach (ChainedItem item in items.Dictionary.Values)
            {
                if (item.No > 0)
                {
                    numbers.Add(item.No);
                }
            }

            if (numbers.Count < minimumCount)
            {
                return null;
            }

            numbers.Sort();
            int roof = 0;
            if (alignmentHeight == SpotCreateAlignmentHeights._Upper || alignmentHeight == SpotCreateAlignmentHeights._Lower)
            {
                roof = 1;
                if ((Normal.Z >= 0 && alignmentHeight == SpotCreateAlignmentHeights._Lower) ||
                    (Normal.Z < 0 && alignmentHeight == SpotCreateAlignmentHeights._Upper))
                {
                    roof = -1;
                }
            }

            var result = new SpotCreateAlignmentItems();
            Point first = Point.Zero;
            for (int i = 0; i < numbers.Count; i++)
            {
                ChainedItem item = items[numbers[i]];
                Point point = item.Point + Normal * (item.Size.Value2 * roof * 0.5);
                if (i == 0)
                {
                    first = point;
                }

                result.AddItem(item.No, point);
                if (item.No == pointOnlyNo)
                {
                    continue;
                }

                Point side = item.YVector * (item.Size.Value1 * 0.5);
                result.AddItem(0, point - side);
                result.AddItem(0, point + side);
            }

            Point basePoint = BasePoint;
            basePoint.Z = first.Z;
            result.AddItem(0, basePoint);
            GC.KeepAlive(this);
            return result.ToArray();
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsElbow(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 2, 0);
        }

        /// <summary>
        /// An elbow whose outlet 2 turns up or down: that outlet is seen end on, so only its
        /// centre is given.
        /// </summary>
        public SpotCreateAlignmentItem[] GetAlignmentItemsElbowUpOrDown(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 2, 2);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsSeparater(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 3, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsSeparater2(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 3, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsSeparater3(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 3, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsSeparater4(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 3, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsBranch(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 3, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsCardboardRectElbow(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 2, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsCardboardRectSCurve(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 2, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsCardboardRectHopper(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 2, 0);
        }

        public SpotCreateAlignmentItem[] GetAlignmentItemsCardboardRectEdgeFlange(Viewport viewport, SpotCreateAlignmentHeights alignmentHeight)
        {
            return GetAlignmentItemsOfEnds(alignmentHeight, 1, 0);
        }
        #region 種類ごとのパラメータ
        /// <summary>
        /// The angle in degrees between the direction into the fitting at end from and the
        /// direction out at end to: 90 for a right-angled elbow or branch, 0 when they run on.
        /// </summary>
        private double GetTurnAngle(short from, short to)
        {
            ChainedItem inItem = items[from];
            ChainedItem outItem = items[to];
            if (inItem == null || outItem == null)
            {
                return 0.0;
            }

            return Point.Angle(-inItem.Vector, outItem.Vector);
        }

        /// <summary>
        /// How far end to lies from end from, along the direction into the fitting at from (X) and
        /// across it (Y).
        /// </summary>
        private void GetEndOffset(short from, short to, out double lengthX, out double lengthY)
        {
            lengthX = 0.0;
            lengthY = 0.0;
            ChainedItem inItem = items[from];
            ChainedItem outItem = items[to];
            if (inItem == null || outItem == null)
            {
                return;
            }

            Point offset = outItem.Point - inItem.Point;
            lengthX = System.Math.Abs(offset.ComponentsOfVector(-inItem.Vector));
            Point across = offset - (-inItem.Vector) * offset.ComponentsOfVector(-inItem.Vector);
            lengthY = across.Length();
        }

        /// <summary>
        /// A straight run kept in a data slot, when the fitting has that slot.
        /// </summary>
        private bool GetDataParameter(int no, ref string value)
        {
            if (data == null || no >= data.Count || data[no] == null)
            {
                return false;
            }

            value = data[no].ToString();
            return true;
        }

        /// <summary>
        /// Elbow: Angle is the bend between ends 1 and 2; the radii, their adjustments and the
        /// guide vanes are the values the fitting keeps.
        /// </summary>
        private bool GetParameterElbow(string name, ref string value)
        {
            if (name == "Angle")
            {
                value = Calc.Round(GetTurnAngle(1, 2)).ToString();
                return true;
            }

            return base.GetParameter(name, ref value);
        }

        /// <summary>
        /// Branch: end 1 to end 2 is the main run and end 3 the branch. Length is the main run,
        /// LengthX how far along it the branch stands, LengthY how far the branch end lies out
        /// from it, Angle the branch's angle to the main run.
        /// </summary>
        private bool GetParameterBranch(string name, ref string value)
        {
            double lengthX;
            double lengthY;
            switch (name)
            {
                case "Angle":
                    value = Calc.Round(GetTurnAngle(1, 3)).ToString();
                    return true;
                case "Length":
                    GetEndOffset(1, 2, out lengthX, out lengthY);
                    value = Calc.Round(lengthX).ToString();
                    return true;
                case "LengthX":
                    GetEndOffset(1, 3, out lengthX, out lengthY);
                    value = Calc.Round(lengthX).ToString();
                    return true;
                case "LengthY":
                    GetEndOffset(1, 3, out lengthX, out lengthY);
                    value = Calc.Round(lengthY).ToString();
                    return true;
            }

            return base.GetParameter(name, ref value);
        }

        /// <summary>
        /// The second branch kind measures the same way as the branch.
        /// </summary>
        private bool GetParameterBranch2(string name, ref string value)
        {
            return GetParameterBranch(name, ref value);
        }

        /// <summary>
        /// Separator: end 3 is the inlet and ends 1 and 2 the outlets. AngleN is outlet N's angle
        /// to the inlet, LengthXN and LengthYN how far outlet N lies along and across the inlet.
        /// </summary>
        private bool GetParameterSeparater(string name, ref string value)
        {
            if (name.Length > 1 && (name.EndsWith("1") || name.EndsWith("2")))
            {
                short outlet = (short)(name[name.Length - 1] - '0');
                string key = name.Substring(0, name.Length - 1);
                double lengthX;
                double lengthY;
                switch (key)
                {
                    case "Angle":
                        value = Calc.Round(GetTurnAngle(3, outlet)).ToString();
                        return true;
                    case "LengthX":
                        GetEndOffset(3, outlet, out lengthX, out lengthY);
                        value = Calc.Round(lengthX).ToString();
                        return true;
                    case "LengthY":
                        GetEndOffset(3, outlet, out lengthX, out lengthY);
                        value = Calc.Round(lengthY).ToString();
                        return true;
                }
            }

            return base.GetParameter(name, ref value);
        }

        /// <summary>
        /// The second separator kind measures the same way as the separator.
        /// </summary>
        private bool GetParameterSeparater2(string name, ref string value)
        {
            return GetParameterSeparater(name, ref value);
        }

        /// <summary>
        /// Length of a straight-through fitting: from end 1 to end 2 along the direction into end
        /// 1. EdgeLength1 and EdgeLength2 are the straight runs at the ends, kept in the data slots
        /// given (a negative slot leaves them to the stored values).
        /// </summary>
        private bool GetParameterStraightThrough(string name, ref string value, int edgeSlot1, int edgeSlot2)
        {
            if (name == "Length")
            {
                double lengthX;
                double lengthY;
                GetEndOffset(1, 2, out lengthX, out lengthY);
                value = Calc.Round(lengthX).ToString();
                return true;
            }

            if (name == "EdgeLength1" && edgeSlot1 >= 0 && GetDataParameter(edgeSlot1, ref value))
            {
                return true;
            }

            if (name == "EdgeLength2" && edgeSlot2 >= 0 && GetDataParameter(edgeSlot2, ref value))
            {
                return true;
            }

            return base.GetParameter(name, ref value);
        }

        /// <summary>
        /// Hopper: the straight runs at the ends are slots 5 and 6 (see CreateSearchPoints).
        /// </summary>
        private bool GetParameterHopper(string name, ref string value)
        {
            return GetParameterStraightThrough(name, ref value, 5, 6);
        }

        /// <summary>
        /// Cube-cylinder hopper: the straight runs at the ends are slots 1 and 2.
        /// </summary>
        private bool GetParameterCubeCylinderHopper(string name, ref string value)
        {
            return GetParameterStraightThrough(name, ref value, 1, 2);
        }

        /// <summary>
        /// S-curve: the straight runs at the ends are slots 3 and 4.
        /// </summary>
        private bool GetParameterScurve(string name, ref string value)
        {
            return GetParameterStraightThrough(name, ref value, 3, 4);
        }

        /// <summary>
        /// The second S-curve kind keeps its straight runs among its stored values.
        /// </summary>
        private bool GetParameterScurve2(string name, ref string value)
        {
            return GetParameterStraightThrough(name, ref value, -1, -1);
        }
        #endregion
        /// <summary>
        /// The first chained item: the duct end that a one-ended fitting (edge flange, woven wire)
        /// is chained to. Null when the fitting has none.
        /// </summary>
        private ChainedItem ChainedItem
        {
            get { return items == null ? null : items[1]; }
        }

        /// <summary>
        /// The parts' system data read by key, as PartsSystemData["key"].
        /// </summary>
        private PartsSystemDataReader PartsSystemData
        {
            get { return new PartsSystemDataReader(this); }
        }

        /// <summary>
        /// Reads a part's system data (get_PartsSystemData) through an indexer.
        /// </summary>
        private struct PartsSystemDataReader
        {
            private readonly PartsEntity entity;

            public PartsSystemDataReader(PartsEntity entity)
            {
                this.entity = entity;
            }

            public string this[string key]
            {
                get { return entity.get_PartsSystemData(key); }
            }
        }
        #region IMeasure, IModifyOnAxis
        /// <summary>
        /// Measures between two named points of the fitting (resolved through GetParameter) and
        /// hands the move to the kind that can be resized by a measure: the bump hoppers and the
        /// cardboard S-curve and hopper. Other kinds, or the same point twice, change nothing.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }

            string value = null;
            if (!GetParameter(arg.BasePointName, ref value))
            {
                return false;
            }

            Point basePoint = Point.Parse(value);
            if (!GetParameter(arg.MovePointName, ref value))
            {
                return false;
            }

            Point movePoint = Point.Parse(value);
            bool result = false;
            if (IsBumpHopper())
            {
                result = MeasureMoveBumpHopper(arg, basePoint, movePoint);
            }
            else if (IsCubeCylinderBumpHopper())
            {
                result = MeasureMoveCubeCylinderBumpHopper(arg, basePoint, movePoint);
            }
            else if (IsCardboardRectSCurve())
            {
                result = MeasureMoveCardboardRectSCurve(arg, basePoint, movePoint);
            }
            else if (IsCardboardRectHopper())
            {
                result = MeasureMoveCardboardRectHopper(arg, basePoint, movePoint);
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A grip dragged along the fitting's axis sets its straight length, as for the other duct
        /// parts.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            ModifyOnAxisPoint(arg);
        }
        #endregion

        public override DbEntity Clone()
        {
            DuctJoint ductJoint = new DuctJoint();
            ductJoint.Copy(this);
            return ductJoint;
        }

        #region IDordeNoExport
        /// <summary>
        /// The export position: the base point, moved by the external base point for an
        /// external entity.
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                if (IsExternal)
                {
                    return BasePoint + ExternalBasePoint;
                }

                return BasePoint;
            }
        }

        /// <summary>
        /// The fields of the fitting in a DordeNo export, as the canvas gives them: GUID, name,
        /// purpose and floor. Other export types give nothing.
        /// </summary>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            if (type != IDordeNoExport.DordeNoExportType.DordeNo)
            {
                return null;
            }

            string[] fields = new string[10];
            fields[0] = GUID;
            fields[1] = Appellation;
            Purpose purpose = GetPurpose();
            fields[3] = purpose != null ? purpose.Name : "";
            fields[4] = BaseFloorName;
            return fields;
        }
        #endregion

        #region ISmokeExhaustDiffuser
        private uint smokeExhaustAreaId;

        /// <summary>
        /// The smoke exhaust area the fitting belongs to, or 0. Setting an area takes its floor as
        /// the fitting's floor, as a diffuser does.
        /// </summary>
        public virtual uint SmokeExhaustAreaID
        {
            get { return smokeExhaustAreaId; }
            set
            {
                if (smokeExhaustAreaId == value)
                {
                    return;
                }

                Backup();
                smokeExhaustAreaId = value;
                if (value != 0)
                {
                    SmokeExhaustArea area = Database.SmokeExhaustAreas[value];
                    if (area != null && FloorHeightSetting.Contains(area.BaseFloorName))
                    {
                        BaseFloorName = area.BaseFloorName;
                    }
                }
            }
        }

        /// <summary>
        /// Only a fitting of a smoke exhaust purpose belongs to a smoke exhaust area.
        /// </summary>
        public virtual bool IsEnabledSmokeExhaustArea
        {
            get
            {
                Purpose purpose = GetPurpose();
                return purpose != null && purpose.IsSmokeExhaust();
            }
        }

        /// <summary>
        /// The room the fitting stands in, or EntityKey.Empty.
        /// </summary>
        public virtual EntityKey BelongRoomEntktyKey
        {
            get
            {
                Zone belongRoom = GetBelongRoom(true);
                if (belongRoom == null)
                {
                    return EntityKey.Empty;
                }

                return new EntityKey(belongRoom.ExternalID, belongRoom.ID);
            }
        }

        /// <summary>
        /// The kind given in the export: the fitting's name.
        /// </summary>
        public virtual string SmokeExhaustDiffuserKind
        {
            get { return EntityName; }
        }

        /// <summary>
        /// The aperture ratio given in the export, kept as a percentage in 開口比.
        /// </summary>
        public virtual double SmokeExhaustDiffuserApertureRatio
        {
            get
            {
                string value = null;
                GetParameter("開口比", ref value);
                return StringConvert.ToDouble(value) * 0.01;
            }
        }
        #endregion
        /// <summary>
        /// The parts' system data under key ("" when the parts have none).
        /// </summary>
        protected string GetPartsSystemData(string key)
        {
            string value = "";
            GetPartsSystemData(key, ref value);
            return value;
        }

        /// <summary>
        /// The bend of an elbow in degrees: 90 for a right-angled elbow.
        /// </summary>
        public double ElbowAngle
        {
            get { return GetTurnAngle(1, 2); }
        }

        /// <summary>
        /// The sides where the two ends of the fitting lie flush (an S-curve or a T seen along its
        /// main run): Right or Left when one side edge of end 2 runs on from that of end 1 and the
        /// other does not, DirectionTop or DirectionBottom in the same way for the top and bottom.
        /// None when nothing, or both sides of a pair, lie flush.
        /// </summary>
        public EqualSideFlag GetEqualSide()
        {
            ChainedItem start = items == null ? null : items[1];
            ChainedItem end = items == null ? null : items[2];
            if (start == null || end == null || start.Size == null || end.Size == null)
            {
                return EqualSideFlag.None;
            }

            Point yVector = start.YVector;
            Point normal = start.Normal;
            double width1 = start.Size.Value1;
            double height1 = start.Size.Value2;
            double width2 = end.Size.Value1;
            double height2 = end.Size.Value2;
            // An end turned a quarter round carries its width across the other way.
            if (System.Math.Abs(end.YVector.ComponentsOfVector(yVector)) < 0.5)
            {
                Calc.Swap(ref width2, ref height2);
            }

            Point offset = end.Point - start.Point;
            double offsetY = offset.ComponentsOfVector(yVector);
            double offsetN = offset.ComponentsOfVector(normal);
            EqualSideFlag result = EqualSideFlag.None;
            bool right = Calc.IsNearValue(offsetY + width2 * 0.5, width1 * 0.5);
            bool left = Calc.IsNearValue(offsetY - width2 * 0.5, -width1 * 0.5);
            if (right != left)
            {
                result |= right ? EqualSideFlag.Right : EqualSideFlag.Left;
            }

            bool top = Calc.IsNearValue(offsetN + height2 * 0.5, height1 * 0.5);
            bool bottom = Calc.IsNearValue(offsetN - height2 * 0.5, -height1 * 0.5);
            if (top != bottom)
            {
                result |= top ? EqualSideFlag.DirectionTop : EqualSideFlag.DirectionBottom;
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The centre line of an S-curve from end portNo (1 or 2) to the middle of the fitting:
        /// the end, the end of its straight run and the middle between the two straight runs.
        /// Any other end number gives no points.
        /// </summary>
        public PointArray GetCenterLinesPointsForSCurveAndSCurve2ToCenter(int portNo)
        {
            var points = new PointArray();
            ChainedItem start = items == null ? null : items[1];
            ChainedItem end = items == null ? null : items[2];
            if (start == null || end == null || portNo < 1 || portNo > 2)
            {
                return points;
            }

            string value = "";
            double straight1 = 0.0;
            double straight2 = 0.0;
            bool scurve2 = IsScurve2();
            if (scurve2 ? GetParameterScurve2("EdgeLength1", ref value) : GetParameterScurve("EdgeLength1", ref value))
            {
                straight1 = StringConvert.ToDouble(value);
            }

            if (scurve2 ? GetParameterScurve2("EdgeLength2", ref value) : GetParameterScurve("EdgeLength2", ref value))
            {
                straight2 = StringConvert.ToDouble(value);
            }

            Point straightEnd1 = start.Point - start.Vector * straight1;
            Point straightEnd2 = end.Point - end.Vector * straight2;
            Point center = (straightEnd1 + straightEnd2) * 0.5;
            if (portNo == 1)
            {
                points.Add(start.Point);
                if (straight1 > 0.0)
                {
                    points.Add(straightEnd1);
                }
            }
            else
            {
                points.Add(end.Point);
                if (straight2 > 0.0)
                {
                    points.Add(straightEnd2);
                }
            }

            points.Add(center);
            GC.KeepAlive(this);
            return points;
        }

        /// <summary>
        /// How far a cardboard S-curve carries the duct across: the offset of chain2 from the axis
        /// of chain1.
        /// </summary>
        private double GetCardBoardRectSCurve(ChainedItem chain1, ChainedItem chain2)
        {
            if (chain1 == null || chain2 == null)
            {
                return 0.0;
            }

            Point offset = chain2.Point - chain1.Point;
            Point across = offset - chain1.Vector * offset.ComponentsOfVector(chain1.Vector);
            return across.Length();
        }

        /// <summary>
        /// The length a hopper between item1 and item2 needs so that its steepest side slopes at
        /// angle degrees: the larger change of half the width or half the height (the whole change
        /// when oneSide keeps one side flush), over tan(angle). 0 for an angle that cannot slope.
        /// </summary>
        private double GetHopperAngleToLength(ChainedItem item1, ChainedItem item2, double angle, bool oneSide)
        {
            if (item1 == null || item2 == null || item1.Size == null || item2.Size == null)
            {
                return 0.0;
            }

            double tan = System.Math.Tan(Angle.ToRadian(angle));
            if (Calc.IsNearZero(tan) || tan < 0.0)
            {
                return 0.0;
            }

            double rate = oneSide ? 1.0 : 0.5;
            double widthChange = System.Math.Abs(item1.Size.Value1 - item2.Size.Value1) * rate;
            double heightChange = System.Math.Abs(item1.Size.Value2 - item2.Size.Value2) * rate;
            return System.Math.Max(widthChange, heightChange) / tan;
        }

        /// <summary>
        /// The longest the fitting may be made: its parts' 定尺長さ, or 1820 when the parts give
        /// none, as the container measures duct joints.
        /// </summary>
        private double GetMaxLength()
        {
            string value = null;
            if (GetParameter("定尺長さ", ref value) && !string.IsNullOrEmpty(value))
            {
                return StringConvert.ToDouble(value);
            }

            return 1820.0;
        }

        /// <summary>
        /// The shortest an S-curve may be made: its two straight runs and, between them, as much
        /// length as the ends lie apart across, so that the curve turns no more than 45 degrees.
        /// </summary>
        private double GetScurveMinimumLength()
        {
            ChainedItem start = items == null ? null : items[1];
            ChainedItem end = items == null ? null : items[2];
            if (start == null || end == null)
            {
                return 0.0;
            }

            string value = "";
            double straights = 0.0;
            bool scurve2 = IsScurve2();
            if (scurve2 ? GetParameterScurve2("EdgeLength1", ref value) : GetParameterScurve("EdgeLength1", ref value))
            {
                straights += StringConvert.ToDouble(value);
            }

            if (scurve2 ? GetParameterScurve2("EdgeLength2", ref value) : GetParameterScurve("EdgeLength2", ref value))
            {
                straights += StringConvert.ToDouble(value);
            }

            GC.KeepAlive(this);
            return straights + GetCardBoardRectSCurve(start, end);
        }

        /// <summary>
        /// How far along each leg of an elbow, from the crossing of the centre lines (basePoint0,
        /// basePoint1), the bend reaches: the inner arc touches the inner sides inLength from
        /// their corner, the outer arc the outer sides outLength from theirs. side0 and side1
        /// point from each leg's axis to the inside of the bend. With innerOnly only the inner arc
        /// counts; otherwise the bend reaches as far as the further of the two.
        /// </summary>
        public static void GetElbowChainedItemLength(Point basePoint0, Point vector0, Point side0, double wa, Point basePoint1, Point vector1, Point side1, double wb, double inLength, double outLength, bool innerOnly, ref double retCenterLena, ref double retCenterLenb)
        {
            retCenterLena = 0.0;
            retCenterLenb = 0.0;
            for (int pass = 0; pass < (innerOnly ? 1 : 2); pass++)
            {
                double sign = (pass == 0) ? 1.0 : -1.0;
                double tangentLength = (pass == 0) ? inLength : outLength;
                Point line0 = basePoint0 + side0 * (wa * 0.5 * sign);
                Point line1 = basePoint1 + side1 * (wb * 0.5 * sign);
                Line corner = default;
                if (!Line.GetCrossPoint(line0, line0 + vector0, line1, line1 + vector1, ref corner))
                {
                    continue;
                }

                Point touch0 = corner.S + vector0 * tangentLength;
                Point touch1 = corner.E + vector1 * tangentLength;
                retCenterLena = System.Math.Max(retCenterLena, (touch0 - basePoint0).ComponentsOfVector(vector0));
                retCenterLenb = System.Math.Max(retCenterLenb, (touch1 - basePoint1).ComponentsOfVector(vector1));
            }
        }
        #region 容器からの呼び出し
        /// <summary>
        /// The parameters a fitting is put in again with (popped in with the same part): those
        /// that recreate it, as the spot parts take them.
        /// </summary>
        public SettingsProvider GetPopInPartsParameters()
        {
            return GetSpotPartsParameters();
        }

        /// <summary>
        /// When the container makes this fitting again from partsID, the fitting takes the
        /// placement the container's node holds for it. Another part's placement is not taken.
        /// </summary>
        public void AdjustmentParameterToContainer(PartsID partsID, PartsAlignmentInfo info)
        {
            if (partsID == null || PartsID == null)
            {
                return;
            }

            if (PartsID.FullIDWithoutGUID == partsID.FullIDWithoutGUID)
            {
                PartsAlignmentInfo = info;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// How an elbow entered at portNo is cut into pieces of angle degrees: the bend is drawn
        /// as a chain of straight pieces about the crossing of the two centre lines. orignPoint is
        /// where the bend starts on the port's run (past its straight edge, edges[portNo - 1]),
        /// moveVector the direction into the bend, r half the length of a piece (the centre radius
        /// times tan(angle / 2)) and echange the turn by angle towards the other end. False when
        /// the elbow has no bend or its centre lines do not cross.
        /// </summary>
        public bool GetDividElbowPointAndMatrix(short portNo, double angle, double[] edges, ref Point orignPoint, ref Point moveVector, ref double r, ref ValleLia.Math.Matrix echange)
        {
            ChainedItem inItem = items == null ? null : items[portNo];
            ChainedItem outItem = items == null ? null : items[(short)(portNo == 1 ? 2 : 1)];
            double bend = ElbowAngle;
            if (inItem == null || outItem == null || Calc.IsNearZero(bend) || Calc.IsNearZero(angle))
            {
                return false;
            }

            Point into = (-inItem.Vector).UnitVector();
            Point outOf = outItem.Vector.UnitVector();
            Line corner = default;
            if (!Line.GetCrossPoint(inItem.Point, inItem.Point + inItem.Vector, outItem.Point, outItem.Point + outItem.Vector, ref corner))
            {
                return false;
            }

            double edge = (edges != null && edges.Length >= portNo) ? edges[portNo - 1] : 0.0;
            Point start = inItem.Point + into * edge;
            double tangent = (corner.S - start).Length();
            double radius = tangent / System.Math.Tan(Angle.ToRadian(bend * 0.5));
            orignPoint = start;
            moveVector = into;
            r = radius * System.Math.Tan(Angle.ToRadian(angle * 0.5));
            echange = GetTurnMatrix(into, outOf, angle);
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The next piece of an elbow whose ends differ in size, cut from orignPoint along
        /// moveVector: it turns by angle towards the other end. indexerPoint is where the piece
        /// after it starts, toSize the size at its far end (the end sizes shared out by how much of
        /// the bend is done), radOfInside and radOfOutside the inner and outer radii of that size
        /// about the same centre radius. r and echange are as for GetDividElbowPointAndMatrix.
        /// False when the elbow cannot be cut so.
        /// </summary>
        public bool GetDivideElbowParameters(short portNo, ContainerNode indexerNode, double angle, ref Point orignPoint, ref Point indexerPoint, ref Point moveVector, ref double r, ref ValleLia.Math.Matrix echange, ref Size toSize, ref double radOfOutside, ref double radOfInside)
        {
            ChainedItem inItem = items == null ? null : items[portNo];
            ChainedItem outItem = items == null ? null : items[(short)(portNo == 1 ? 2 : 1)];
            double bend = ElbowAngle;
            if (inItem == null || outItem == null || inItem.Size == null || outItem.Size == null || Calc.IsNearZero(bend) || Calc.IsNearZero(angle))
            {
                return false;
            }

            Point into = (-inItem.Vector).UnitVector();
            Point outOf = outItem.Vector.UnitVector();
            if (Calc.IsNearZero(r))
            {
                Line corner = default;
                if (!Line.GetCrossPoint(inItem.Point, inItem.Point + inItem.Vector, outItem.Point, outItem.Point + outItem.Vector, ref corner))
                {
                    return false;
                }

                double tangent = (corner.S - orignPoint).Length();
                double centreRadius = tangent / System.Math.Tan(Angle.ToRadian(bend * 0.5));
                r = centreRadius * System.Math.Tan(Angle.ToRadian(angle * 0.5));
            }

            echange = GetTurnMatrix(into, outOf, angle);
            Point turned = moveVector * echange;
            indexerPoint = orignPoint + moveVector * r + turned * r;
            double done = Point.Angle(into, turned) / bend;
            if (done > 1.0)
            {
                done = 1.0;
            }

            toSize = inItem.Size.Clone();
            toSize.Value1 = inItem.Size.Value1 + (outItem.Size.Value1 - inItem.Size.Value1) * done;
            toSize.Value2 = inItem.Size.Value2 + (outItem.Size.Value2 - inItem.Size.Value2) * done;
            double radius = r / System.Math.Tan(Angle.ToRadian(angle * 0.5));
            radOfInside = radius - toSize.Value1 * 0.5;
            radOfOutside = radius + toSize.Value1 * 0.5;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// The turn by angle degrees about the normal of the bend, in the sense that takes the
        /// direction into the bend towards the direction out of it.
        /// </summary>
        private static ValleLia.Math.Matrix GetTurnMatrix(Point into, Point outOf, double angle)
        {
            Point axis = Point.Cross(into, outOf).UnitVector();
            ValleLia.Math.Matrix turn = ValleLia.Math.Matrix.RotationV(axis, angle);
            ValleLia.Math.Matrix back = ValleLia.Math.Matrix.RotationV(axis, -angle);
            return ((into * turn).ComponentsOfVector(outOf) >= (into * back).ComponentsOfVector(outOf)) ? turn : back;
        }
        #endregion
        #region 作成の既定値
        /// <summary>
        /// The defaults the piping command's panel shows and sets for new duct fittings, kept in
        /// the settings under "StaticSettings.Facility.DuctJointParameter_..." as the silent elbow
        /// keeps its curvature.
        /// </summary>
        private const string DuctJointParameterKey = "StaticSettings.Facility.DuctJointParameter_";

        /// <summary>二段 S 管の既定の長さ</summary>
        public static double DefaultScurve2Length
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "Scurve2Length", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "Scurve2Length", value); }
        }

        /// <summary>エルボの既定の曲率（ダクト幅に対する曲げ半径の比）</summary>
        public static double DefaultElbowCurvature
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "ElbowCurvature", 1.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "ElbowCurvature", value); }
        }

        /// <summary>こぶ付きホッパーの既定の長さ</summary>
        public static double DefaultBumpHopperLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "BumpHopperLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "BumpHopperLength", value); }
        }

        /// <summary>こぶ付きホッパーの既定のこぶの高さ</summary>
        public static double DefaultBumpHopperTumor
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "BumpHopperTumor", 100.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "BumpHopperTumor", value); }
        }

        /// <summary>既定のオフセット長さ（配管作成が 0 に戻す）</summary>
        public static double DefaultOffSetLEngth
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "OffsetLength", 0.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "OffsetLength", value); }
        }

        /// <summary>分岐２の既定の長さ Y</summary>
        public static double DefaultBranch2LengthY
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "Branch2LengthY", 100.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "Branch2LengthY", value); }
        }

        /// <summary>分岐２の既定の長さ CY</summary>
        public static double DefaultBranch2LengthCY
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "Branch2LengthCY", 100.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "Branch2LengthCY", value); }
        }

        /// <summary>分岐２の既定の長さ CX</summary>
        public static double DefaultBranch2LengthCX
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "Branch2LengthCX", 100.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "Branch2LengthCX", value); }
        }

        /// <summary>丸ダクトのエルボの既定の曲率</summary>
        public static double DefaultCircleDuctCurvature
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CircleDuctCurvature", 1.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CircleDuctCurvature", value); }
        }

        /// <summary>丸ダクトのホッパーの既定の長さ</summary>
        public static double DefaultCircleHopperLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CircleHopperLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CircleHopperLength", value); }
        }

        /// <summary>角丸ホッパーの既定の長さ</summary>
        public static double DefaultCubeCylinderHopperLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CubeCylinderHopperLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CubeCylinderHopperLength", value); }
        }

        /// <summary>角丸ホッパーを長さで決めるか（false なら限界角度で決める）</summary>
        public static bool DefaultCubeCylinderHopperLengthMode
        {
            get { return ValleLia.Application.Settings.GetBoolean(DuctJointParameterKey + "CubeCylinderHopperLengthMode", true); }
            set { ValleLia.Application.Settings.set_Boolean(DuctJointParameterKey + "CubeCylinderHopperLengthMode", value); }
        }

        /// <summary>角丸ホッパーの限界角度（度）</summary>
        public static double DefaultCubeCylinderHopperLimitAngle
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CubeCylinderHopperLimitAngle", 30.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CubeCylinderHopperLimitAngle", value); }
        }

        /// <summary>段ボールダクトのエルボの既定の曲率</summary>
        public static double DefaultCardboardRectElbowCurvature
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CardboardRectElbowCurvature", 1.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CardboardRectElbowCurvature", value); }
        }

        /// <summary>段ボールダクトのホッパーの既定の長さ</summary>
        public static double DefaultCardboardRectHopperLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CardboardRectHopperLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CardboardRectHopperLength", value); }
        }

        /// <summary>段ボールダクトの S 管の既定の長さ</summary>
        public static double DefaultCardboardRectScurveLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CardboardRectScurveLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CardboardRectScurveLength", value); }
        }

        /// <summary>段ボールダクトの分岐の既定の長さ</summary>
        public static double DefaultCardboardRectBranchLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctJointParameterKey + "CardboardRectBranchLength", 300.0); }
            set { ValleLia.Application.Settings.set_Double(DuctJointParameterKey + "CardboardRectBranchLength", value); }
        }
        #endregion
        #region 種類の変更
        /// <summary>
        /// Whether a branch may become another branch kind that stands at right angles (Branch2,
        /// Separater3, a bump): its branch end stands at 90 degrees to the main run.
        /// </summary>
        public bool IsDuctJointChangeToT90Type()
        {
            if (items == null || items[1] == null || items[2] == null || items[3] == null)
            {
                return false;
            }

            return Angle.IsNear(GetTurnAngle(1, 3), 90.0);
        }

        /// <summary>
        /// Whether an elbow may become a silent elbow: it turns at right angles.
        /// </summary>
        public bool IsDuctJointChangeToL90Type()
        {
            if (items == null || items[1] == null || items[2] == null)
            {
                return false;
            }

            return Angle.IsNear(ElbowAngle, 90.0);
        }

        /// <summary>
        /// Whether the branch end can be taken off the side of the main duct as a bump (kind 0)
        /// or as a bump hopper (kind 1): both ends rectangular and the branch section within the
        /// main run's; a bump hopper also needs the branch narrower than the main run, for the
        /// hopper to widen.
        /// </summary>
        public bool IsDuctJointChangeToBumpType(int kind)
        {
            ChainedItem main = items == null ? null : items[1];
            ChainedItem branch = items == null ? null : items[3];
            if (main == null || branch == null || main.Size == null || branch.Size == null)
            {
                return false;
            }

            if (!main.Size.IsRectDuctType() || !branch.Size.IsRectDuctType())
            {
                return false;
            }

            bool fits = branch.Size.Value1 <= main.Size.Value1 + 0.001 && branch.Size.Value2 <= main.Size.Value2 + 0.001;
            if (kind == 1)
            {
                return fits && branch.Size.Value1 < main.Size.Value1 - 0.001;
            }

            return fits;
        }

        /// <summary>
        /// Whether a cardboard hopper may become a cardboard S-curve: an S-curve keeps the size,
        /// so both ends must be the same size.
        /// </summary>
        public bool IsDuctJointChangeToCardboardRectSCurve()
        {
            ChainedItem start = items == null ? null : items[1];
            ChainedItem end = items == null ? null : items[2];
            if (start == null || end == null || start.Size == null || end.Size == null)
            {
                return false;
            }

            return Calc.IsNearValue(start.Size.Value1, end.Size.Value1) && Calc.IsNearValue(start.Size.Value2, end.Size.Value2);
        }

        /// <summary>
        /// Brings a fitting read from an older drawing up to date: its chained items are made
        /// again from its data and its shape follows.
        /// </summary>
        public void ConvertDuctJointData()
        {
            Backup();
            ReSetChainedItem();
            UpdateData(-1);
            GC.KeepAlive(this);
        }
        #endregion

        #region 端部フランジの間隔
        private System.Collections.Generic.Dictionary<uint, double> edgeFlangeDistanceScales;
        private System.Collections.Generic.Dictionary<uint, double> edgeFlangeSingleDistanceScales;

        /// <summary>
        /// The scale of the spacing of the edge flanges in a viewport (1 where none is set).
        /// </summary>
        public double get_EdgeFlangeDistanceScale(uint viewportID)
        {
            return GetViewportScale(edgeFlangeDistanceScales, viewportID);
        }

        public void set_EdgeFlangeDistanceScale(uint viewportID, double value)
        {
            SetViewportScale(ref edgeFlangeDistanceScales, viewportID, value);
        }

        /// <summary>
        /// The scale of the spacing of the edge flanges in single-line drawing in a viewport (1
        /// where none is set).
        /// </summary>
        public double get_EdgeFlangeSingleDistanceScale(uint viewportID)
        {
            return GetViewportScale(edgeFlangeSingleDistanceScales, viewportID);
        }

        public void set_EdgeFlangeSingleDistanceScale(uint viewportID, double value)
        {
            SetViewportScale(ref edgeFlangeSingleDistanceScales, viewportID, value);
        }

        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            DuctJoint source = sourceEntity as DuctJoint;
            if (source != null)
            {
                edgeFlangeDistanceScales = CopyScales(source.edgeFlangeDistanceScales);
                edgeFlangeSingleDistanceScales = CopyScales(source.edgeFlangeSingleDistanceScales);
                smokeExhaustAreaId = source.smokeExhaustAreaId;
            }
        }

        /// <summary>
        /// Reads the edge flange scales and the smoke exhaust area after the duct part's data; a
        /// drawing written without them keeps the scales at 1 and no area.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            edgeFlangeDistanceScales = ReadScales(reader, "EdgeFlangeDistanceScale");
            edgeFlangeSingleDistanceScales = ReadScales(reader, "EdgeFlangeSingleDistanceScale");
            uint areaId = 0;
            reader.ReadUInt32("SmokeExhaustAreaID", ref areaId);
            smokeExhaustAreaId = areaId;
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            WriteScales(writer, "EdgeFlangeDistanceScale", edgeFlangeDistanceScales);
            WriteScales(writer, "EdgeFlangeSingleDistanceScale", edgeFlangeSingleDistanceScales);
            if (smokeExhaustAreaId != 0)
            {
                writer.WriteUInt32("SmokeExhaustAreaID", smokeExhaustAreaId);
            }
        }

        private static System.Collections.Generic.Dictionary<uint, double> CopyScales(System.Collections.Generic.Dictionary<uint, double> scales)
        {
            return scales == null ? null : new System.Collections.Generic.Dictionary<uint, double>(scales);
        }

        /// <summary>
        /// Per-viewport scales are kept as a count and numbered viewport and scale pairs, as the
        /// single scales are read.
        /// </summary>
        private static System.Collections.Generic.Dictionary<uint, double> ReadScales(DictionaryReader reader, string key)
        {
            int count = 0;
            if (!reader.ReadInt32(key + "sCount", ref count) || count <= 0)
            {
                return null;
            }

            var scales = new System.Collections.Generic.Dictionary<uint, double>();
            for (int i = 0; i < count; i++)
            {
                uint viewportID = 0;
                double scale = 1.0;
                reader.ReadID(key + "ID." + i, ref viewportID);
                reader.ReadDouble(key + "." + i, ref scale);
                scales[viewportID] = scale;
            }

            return scales;
        }

        private static void WriteScales(DictionaryWriter writer, string key, System.Collections.Generic.Dictionary<uint, double> scales)
        {
            if (scales == null || scales.Count == 0)
            {
                return;
            }

            writer.WriteInt32(key + "sCount", scales.Count);
            int i = 0;
            foreach (var pair in scales)
            {
                writer.WriteID(key + "ID." + i, pair.Key);
                writer.WriteDouble(key + "." + i, pair.Value);
                i++;
            }
        }

        private static double GetViewportScale(System.Collections.Generic.Dictionary<uint, double> scales, uint viewportID)
        {
            double value;
            if (scales != null && scales.TryGetValue(viewportID, out value))
            {
                return value;
            }

            return 1.0;
        }

        /// <summary>
        /// Keeps only scales other than 1, as the single scales do; a negative scale is refused.
        /// </summary>
        private void SetViewportScale(ref System.Collections.Generic.Dictionary<uint, double> scales, uint viewportID, double value)
        {
            if (value < 0.0 || GetViewportScale(scales, viewportID) == value)
            {
                return;
            }

            Backup();
            if (value == 1.0)
            {
                if (scales != null)
                {
                    scales.Remove(viewportID);
                }

                return;
            }

            if (scales == null)
            {
                scales = new System.Collections.Generic.Dictionary<uint, double>();
            }

            scales[viewportID] = value;
        }
        #endregion
    }
}
