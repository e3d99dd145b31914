/*
 * Represents a U-bolt part that ties itself to one pipe and one support through two named linkage
 * items. SetEntityLink stores the pipe with its key size as text, and the support with the bolt's
 * offset along the support rectangle as text. AdjustmentByLink later re-checks those links against
 * the current geometry. It either re-records the offset or moves the bolt onto the pipe at the
 * stored offset, possibly switching pipe and parts ID, and drops both links on any failed check.
 * The rest feeds aggregation rows and properties from the parts item, draws the support route
 * point when a debug flag is on, and scales or reverses the part alignment.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Databases.DbEntity;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Ｕボルト の概要の説明です。
	/// </summary>
	[Serializable()]
	public class UBolt : SteelParts
	{
		#region constructor

		public UBolt()
		{
		}

		#endregion
		#region method

		/// <summary>
		/// The pipe and the support are stored under these two linkage keys; every link read, write
		/// and delete in this class goes through one of them.
		/// </summary>
		private const string UBoltPassRouteEntityLinkageName = "UBoltPassRouteEntityLink";
        private const string UBoltConnectingSupportEntityLinkageName = "UBoltConnectingSupportEntityLink";

        /// <summary>
        /// UBoltと、ルート及びサポートとの関連付け
        /// </summary>
        public bool SetEntityLink(DbEntity routeEntity, DbEntity supportEntity)
        {
            // Returns false without touching any link unless the support is a Support with a
            // non-zero-width rectangle and the route is a Pipe whose U-bolt key size can be read;
            // only on success are both links replaced.
            if (!(supportEntity is Support support))
                return false;

            var supportRectangle = support.GetSupportRectangle();
            if (supportRectangle.Width == 0)
                return false;

            Point position = BasePoint;

            // The offset is the component, along the rectangle's Vector, of the bolt's plane
            // projection measured from the rectangle centre; AdjustmentByLink later rebuilds the
            // point as Center + Vector * offset.
            var distance = Point.ComponentsOfVector(
                supportRectangle.PlaneProject(position) - supportRectangle.Center,
                supportRectangle.Vector);

            if (routeEntity is Pipe pipe)
            {
                double keySize = 0;
                if (pipe.GetKeySizeToUBolt(ref keySize))
                {
                    // Any old link under each key is removed before the new one is added; the pipe
                    // link carries the key size as text and the support link the offset as text,
                    // and both are parsed back in AdjustmentByLink.
                    if (ContainsLinkageItem(UBoltPassRouteEntityLinkageName))
                        DeleteLinkageItem(UBoltPassRouteEntityLinkageName);

                    AddLinkageItem(UBoltPassRouteEntityLinkageName, routeEntity, keySize.ToString(), "");

                    if (ContainsLinkageItem(UBoltConnectingSupportEntityLinkageName))
                        DeleteLinkageItem(UBoltConnectingSupportEntityLinkageName);

                    AddLinkageItem(UBoltConnectingSupportEntityLinkageName, supportEntity, distance.ToString(), "");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes both links together, so every failure path in AdjustmentByLink drops the pipe
        /// and the support at once.
        /// </summary>
        public void DeleteSupportLink()
        {
            DeleteLinkageItem(UBoltPassRouteEntityLinkageName);
            DeleteLinkageItem(UBoltConnectingSupportEntityLinkageName);
        }
        /// <summary>
        /// True only when both entities exist and the route's linked-ID list contains the support's
        /// ID, i.e. the pipe is itself linked to that support; a null entity or a null list gives
        /// false.
        /// </summary>
        private bool IsCorrectSupportLink(DbEntity routeEntity, DbEntity supportEntity)
        {
            if (routeEntity != null && supportEntity != null)
            {
                var list = routeEntity.GetLinkedList();
                if (list != null)
                {
                    if (list.Contains(supportEntity.ID))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves both stored keys first; a missing link on either side yields false.
        /// </summary>
        public bool IsCorrectSupportLink()
        {
            return IsCorrectSupportLink(
                GetLinkEntity(UBoltPassRouteEntityLinkageName),
                GetLinkEntity(UBoltConnectingSupportEntityLinkageName));
        }

        /// <summary>
        /// Returns 0 when no support link is stored, so 0 means the bolt has no support.
        /// </summary>
        public uint GetLinkedSupportID()
        {
            var item = GetLinkageItem(UBoltConnectingSupportEntityLinkageName);
            if (item == null)
                return 0;

            return item.ID;
        }
        /// <summary>
        /// Returns 0 when no pipe link is stored, so 0 means the bolt has no pipe.
        /// </summary>
        public uint GetLinkedRouteID()
        {
            var item = GetLinkageItem(UBoltPassRouteEntityLinkageName);
            if (item == null)
                return 0;

            return item.ID;
        }

        /// <summary>
        /// Re-checks the stored links in order: support link, support still flagged
        /// IsLinkWithUbolt, non-zero rectangle width, rectangle Vector parallel to the bolt's
        /// Vector, pipe link, pipe size, pipe end points. Any failed check calls DeleteSupportLink
        /// and returns. isBasePoint true keeps the bolt where it is and only re-records the offset;
        /// false moves the bolt onto the pipe.
        /// </summary>
        private void AdjustmentByLink(bool isBasePoint)
        {
            double keySize = 0;
            Pipe pipe;
            var item = GetLinkageItem(UBoltConnectingSupportEntityLinkageName);
            if (item == null)
            {
                DeleteSupportLink();
                return;
            }
            var support = FindEntity(item.ID) as Support;
            if (support == null || support.IsLinkWithUbolt == false)
            {
                DeleteSupportLink();
                return;
            }
            var rect = support.GetSupportRectangle();
            if (rect.Width == 0)
            {
                DeleteSupportLink();
                return;
            }
            if (rect.Vector.IsParallel(Vector) == false)
            {
                DeleteSupportLink();
                return;
            }
            var pipeitem = GetLinkageItem(UBoltPassRouteEntityLinkageName);
            if (pipeitem == null)
            {
                DeleteSupportLink();
                return;
            }
            pipe = FindEntity(pipeitem.ID) as Pipe;
            if (pipe == null || pipe.Size == null)
            {
                DeleteSupportLink();
                return;
			}
			// Chained items 1 and 2 are taken as the pipe's two end points and define its route
			// line; if either is missing the links are dropped.
			var ChainedItem0 = pipe.ChainedItems[1];
			var ChainedItem1 = pipe.ChainedItems[2];
            if (ChainedItem0 == null || ChainedItem1 == null)
            {
                DeleteSupportLink();
                return;
            }
            // routeLine0 stays in model coordinates for the final interpolation, while
            // validRouteLine is the copy that gets rotated into the support plane for the XY
            // tests.
            var routeLine0 = new Line(ChainedItem0.Point, ChainedItem1.Point);
            var validRouteLine = new Line(ChainedItem0.Point, ChainedItem1.Point);

            // Base-point mode: the bolt's projection must lie on an edge of or inside the support
            // rectangle, and the bolt must lie on the pipe line; only then is the offset
            // recomputed and stored under the support key.
            if (isBasePoint)
            { 
                var position = BasePoint;
                var planeProject = rect.PlaneProject(position);
                if (Rectangle.ContainsRes.OnEdgeOrInside != rect.Contains3D(planeProject))
                {
                    DeleteSupportLink();
                    return;
                }
                position = BasePoint;
                if (routeLine0.IsOnLine(position) == false)
                {
                    DeleteSupportLink();
                    return;
                }
                // The offset here is taken from BasePoint itself, not from its plane projection as
                // in SetEntityLink.
                double distance = Point.ComponentsOfVector(BasePoint - rect.Center, rect.Vector);
                AddLinkageItem(
                    UBoltConnectingSupportEntityLinkageName,
                    support,
                    distance.ToString(), "");
            }
            else
            {
                // Rotating the rectangle and the route line with ToPlane(Normal, Vector) puts them
                // in a frame where the XY methods below work within the support plane.
                var matrix = Matrix.ToPlane(rect.Normal, rect.Vector);
                rect.Rotate(matrix);
                validRouteLine.Rotate(matrix);
                // Rebuilds the point on the support from the stored offset text: centre plus
                // Vector times offset, e.g. an offset of 30 with a unit Vector gives the point 30
                // units from the centre along Vector.
                var distanceKeySize = StringConvert.ToDouble(item.Parameter1);
                var vecKeySize = rect.Vector * distanceKeySize;
                var point = rect.Center + vecKeySize;
                Point crossPoint = new Point();
                // The line through that point along the rectangle's YVector is crossed with the
                // pipe line in XY; if no crossing is found, the links are dropped.
                if (validRouteLine.GetCrossPointXY(point, point + rect.YVector, ref crossPoint) == false)
                {
                    DeleteSupportLink();
                    return;
                }
                // If the crossing lies off the pipe segment, or the pipe is no longer linked to
                // this support, the support's other linked pipes are searched. The first Pipe
                // found that is parallel to the bolt and whose segment holds the crossing is
                // re-linked, keeping the old key-size text. If none is found, the links are
                // dropped.
                if (!(validRouteLine.IsOnLineXY(crossPoint) && IsCorrectSupportLink(pipe, support)))
                {
                    Pipe routePipe = null;
                    foreach (var routePipe0 in support.GetLinkedRouteEntities())
                    {
                        if (routePipe0 is Pipe == false)
                            continue;
                        var cItem0 = ((Pipe)routePipe0).ChainedItems[1];
                        var cItem1 = ((Pipe)routePipe0).ChainedItems[2];
                        if (cItem0 == null || cItem1 == null)
                            continue;
                        var validRouteLine0 = new Line(cItem0.Point, cItem1.Point);
                        // The parallel test runs on the model-space line, before the line is
                        // rotated for the XY test.
                        if ((validRouteLine0.Vector.IsParallel(Vector)) == false)
                            continue;

                        validRouteLine0.Rotate(matrix);
                        if (validRouteLine0.IsOnLineXY(crossPoint))
                        {
                            routeLine0.S = cItem0.Point;
                            routeLine0.E = cItem1.Point;
                            validRouteLine.S = validRouteLine0.S;
                            validRouteLine.E = validRouteLine0.E;
                            routePipe = routePipe0 as Pipe;
                            break;
                        }
                    }
                    if (routePipe == null)
                    {
                        DeleteSupportLink();
                        return;
                    }
                    pipe = routePipe;
                    AddLinkageItem(UBoltPassRouteEntityLinkageName, routePipe, pipeitem.Parameter1, "");
                }
                // The crossing's parameter along the rotated line is applied to the unrotated
                // routeLine0 with Lerp, so BasePoint lands on the pipe in model space; e.g. a
                // crossing at the middle of the rotated segment gives 0.5 and the pipe's midpoint.
                var interpolater = validRouteLine.GetProjectInterpolaterXY(crossPoint);
                var basePoint2 = Line.Lerp(routeLine0.S, routeLine0.E, interpolater);
                BasePoint = basePoint2;

                // When the pipe's key size no longer matches the stored text, a Normal-type U-bolt
                // size is looked up for the current parts ID and that key size. If one is found,
                // the pipe link is re-stored with the new size and PartsID switches to that entry
                // in the current parts language. If none is found, or the key size can't be read,
                // the links are dropped.
                if (pipe.GetKeySizeToUBolt(ref keySize))
                {
                    if (pipeitem.Parameter1 != keySize.ToString())
                    {
                        var keySizeItem = Application.UBoltSizeTable.Find(PartsID.FullID_Original, keySize, UBoltSizeType.Normal);
                        if (keySizeItem != null)
                        {
                            AddLinkageItem(UBoltPassRouteEntityLinkageName,
                                pipe,
                                keySize.ToString(), "");
                            PartsID = keySizeItem.PartsID.GetPartsIDByLanguage(PartsID.GetPartsLanguage());
                        }
                        else
                        {
                            DeleteSupportLink();
                            return;
                        }
                    }
                }
                else
                {
                    DeleteSupportLink();
                    return;
                }
            }
        }
        /// <summary>
        /// The public entry always uses the move-onto-pipe mode.
        /// </summary>
        public void AdjustmentByLink()
        {
            AdjustmentByLink(false);
        }

        /// <summary>
        /// サポート接続用座標を返す。
        /// </summary>
        public XYZAxisAndSize GetSupportRoutePrimitive()
        {
            // Returns null when the part defines no support route primitive; otherwise the
            // primitive is rotated and then moved by the part alignment.
            var prims = GetSupportRoutePrimitiveOriginal();
            if (prims == null)
                return null;

            //図面内位置を合わせる
            prims.Rotate(PartsAlignmentInfo.RotateMatrix);

            //図面内位置を合わせる
            prims.Move(PartsAlignmentInfo.Point);

            return prims;
        }

        /// <summary>
        /// Returns null when no link is stored under the key; otherwise whatever FindEntity gives
        /// for the linked ID.
        /// </summary>
        public DbEntity GetLinkEntity(string linkKey)
        {
            var item = GetLinkageItem(linkKey);
            if (item != null)
                return FindEntity(item.ID);
            return null;
        }

        /// <summary>
        /// Asks the parts item for primitives matching the "(SupportRoutePoint" key with the
        /// current ValueParameter, and returns the Clone of the first XYZAxisAndSize among them.
        /// With no parts item the collection stays empty, so the result is null, as it is when
        /// nothing matches.
        /// </summary>
        private XYZAxisAndSize GetSupportRoutePrimitiveOriginal()
        {
            var prims = new Primitives.Primitives();
            var partsItem = GetPartsItem();
            if (partsItem != null)
                prims = partsItem.GetPrimitives(new[] { "(SupportRoutePoint" }, ValueParameter);

            if (prims != null && prims.Count != 0)
            {
                XYZAxisAndSize prims2 = null;
                foreach (var prim_name in prims.Keys)
                {
                    prims2 = prims[prim_name] as XYZAxisAndSize;
                    if (prims2 == null)
                        continue;
                    break;
                }
                if (prims2 == null)
                    return null;
                return prims2.Clone() as XYZAxisAndSize;
            }
            return null;
        }

        /// <summary>
        /// Fixed keys place every U-bolt under the machine classification, in the support group.
        /// </summary>
        public override string AggregateBunruiKey
        {
            get
            {
                return "Machine";
            }
        }
        public override string AggregateGroupKey
        {
            get
            {
                return "Support";
            }
        }

        /// <summary>
        /// Read from the parts item's "名称" property; this expects GetPartsItem to return a parts
        /// item.
        /// </summary>
        public override string AggregateMachineName
        {
            get
            {
                string name = ("名称");

                string value = GetPartsItem().GetPropertyValue(name);

                return value;
            }
        }

        /// <summary>
        /// The parts item name, with "φ" appended when the parts ID marks a spiral-duct U-bolt.
        /// </summary>
        public override string AggregateModelNumber
        {
            get
            {
                string modelNumber = GetPartsItem().ItemName;
                if (PartsID.IsUBoltForSpiralDuct())
                    modelNumber += "φ";
                return modelNumber;
            }

        }

        /// <summary>
        /// Returns null when there is no parts item, which keeps the name and model getters from
        /// running without one. Otherwise it builds a single machine row with Value 1 for this
        /// bolt.
        /// </summary>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            if (GetPartsItem() == null)
                return null;

            var aggregateData = new AggregateDataMachine();

            aggregateData.GroupKey = AggregateGroupKey;
            aggregateData.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);

            // The layer name becomes the location, left empty when the layer isn't found.
            var layer = FindLayer(LayerID);
            string location = "";
            if (layer != null)
            {
                location = layer.Name;
            }

            aggregateData.Layer = location;

            aggregateData.Floor = BaseFloorAggregate;

            aggregateData.Group1 = AggregateGroup1;
            aggregateData.Group2 = AggregateGroup2;
            aggregateData.Group3 = AggregateGroup3;

            aggregateData.MachineName = AggregateMachineName;
            aggregateData.ModelNumber = AggregateModelNumber;
            aggregateData.Value = 1;

            SetAggregateCustomPropertyZoneData(arg, aggregateData);

            //部品情報
            if (IsMachineAggregate())
            {
                SetAggregatePartsInformationData(arg, aggregateData);
            }
            return new AggregateData[] { aggregateData };
        }

        /// <summary>
        /// このオブジェクトの複製を作る
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone goes through Copy; UBolt declares no instance fields, so Copy, Read and Write
            // add nothing beyond the base class.
            var entity = new UBolt();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// 持っている情報を元に、複写する。
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// Ｄｉｃｔｉｏｎａｒｙ処理
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
        }

        /// <summary>
        /// Ｄｉｃｔｉｏｎａｒｙ処理
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
        }

        /// <summary>
        /// The "名称" and "型番" parameters return the computed aggregate name and model number, so
        /// they need a parts item; other names fall through to the base.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (name == "名称")
            {
                value = AggregateMachineName;
                return true;
            }
            else if (name == "型番")
            {
                value = AggregateModelNumber;
                return true;
            }

            return base.GetParameter(name, ref value);
        }

        public override bool SetParameter(string name, string value)
        {
            return base.SetParameter(name, value);
        }

        /// <summary>
        /// Pen width and pen pattern are removed from the base property list before the external
        /// parts property IDs are merged in.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var ids = base.GetPropertyIDs(arg);

            ids.Remove("Design.PenWidth");
            ids.Remove("Design.PenPattern");

            return base.UnionExternalPartsPropertyIDs(ids);
        }

        public override PropertyState GetPropertyState(string propertyID)
        {
            var state = base.GetPropertyState(propertyID);

            // Name and model number are read-only because they are derived from the parts item;
            // any other "Parts." property whose base state is None takes its state from the
            // external parts definition.
            if (propertyID == "Parts.型番")
                state = PropertyState.ReadOnly;
            else if (propertyID == "Parts.名称")
                state = PropertyState.ReadOnly;
            else
                if (state == PropertyState.None && propertyID.StartsWith("Parts."))
                state = GetExternalPartsPropertyState(propertyID, PropertyState.None);
            return state;
        }

        /// <summary>
        /// Builds the selection group key as folder ID and machine name joined by a backslash; the
        /// item key below adds full ID and model number, e.g. FullID\name\model.
        /// </summary>
        public override string GetExpSelGroup()
        {
            string selSep = "\\";
            return PartsID.FolderFullID
               + selSep + AggregateMachineName;
        }
        public override string GetExpSelItem()
        {
            string selSep = "\\";
            return PartsID.FullID
                + selSep + AggregateMachineName
                + selSep + AggregateModelNumber;
        }

        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            // The base class gets the first chance. Otherwise losing either the pipe link or the
            // support link drops both links, deletes the bolt itself and returns true; any other
            // linkage name returns false.
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
                return true;

            bool deleted = false;

            if (linkageName == UBoltPassRouteEntityLinkageName)
            {
                DeleteSupportLink();
                base.Delete();
                deleted = true;
            }
            else if (linkageName == UBoltConnectingSupportEntityLinkageName)
            {
                DeleteSupportLink();
                base.Delete();
                deleted = true;
            }
            return deleted;
        }

        public override void AfterNotifyLinkedEntity()
        {
            // Re-records the support offset in base-point mode only when the support and the pipe
            // both still resolve and neither is in edit status.
            var supportLink = GetLinkageItem(UBoltConnectingSupportEntityLinkageName);
            if (supportLink != null)
            {
                var supportEntity = FindEntity(supportLink.ID);
                if (supportEntity != null && supportEntity.IsStatusEdit == false)
                {
                    var routeLink = GetLinkageItem(UBoltPassRouteEntityLinkageName);
                    if (routeLink != null)
                    {
                        var routeEntity = FindEntity(routeLink.ID);
                        if (routeEntity != null && routeEntity.IsStatusEdit == false)
                        {
                            AdjustmentByLink(true);
                        }
                    }
                }
            }
        }

        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            var drawEntity = base.CreateDrawEntity(drawingSurface);
            if (drawEntity == null)
                return drawEntity;

            return drawEntity;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Search points are built only for View surfaces.
            if (drawingSurface.Type != DrawingSurfaceType.View)
                return null;

            var searchPoints = base.CreateSearchPoints(drawingSurface);
            // With the "配管支持点" debug flag on, adds the support route point, two end points half of
            // YSize to either side along YVector, and the line between them; e.g. a YSize of 20
            // puts each end 10 units from the centre point.
            if (Application.get_Debug("配管支持点"))
            {
                var prims = GetSupportRoutePrimitive();
                if (prims != null)
                {
                    searchPoints.AddPoint("SupportRoutePoint", prims.BasePoint, drawingSurface);


                    var p2 = prims.BasePoint - prims.YVector * prims.YSize * 0.5;
                    searchPoints.AddPoint("SupportRoutePointS", p2,
                        drawingSurface);

                    var p0 = prims.BasePoint + prims.YVector * prims.YSize * 0.5;
                    searchPoints.AddPoint("SupportRoutePointE", p0,
                        drawingSurface);

                    var p1 = prims.BasePoint + prims.YVector * prims.YSize * 0.5;
                    var p00 = prims.BasePoint - prims.YVector * prims.YSize * 0.5;

                    searchPoints.AddOnLine("SupportRouteLine",
                        p00, p1, drawingSurface);
                }
            }
            return searchPoints;
        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            var trackers = base.CreateTrackers(drawingSurface);
            if (trackers == null)
                return trackers;

            return trackers;
        }

        #endregion

        public override bool IsNearShape(Entity entity)
        {
            // Only another UBolt can count as near; for those the base test decides.
            if (entity is UBolt == false)
                return false;

            return base.IsNearShape(entity) ? true : false;
        }

        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            if (dbEntity is UBolt == false)
                return false;

            return base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) ? true : false;
        }

        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            var prims = base.GetPrimitives(drawingSurface);

            // The same debug flag adds the support route primitive to the drawn primitives.
            if (Application.get_Debug("配管支持点"))
            {
                var prims2 = GetSupportRoutePrimitive();
                if (prims2 != null)
                {
                    prims.Add("SupportRoutePrimitive", prims2);
                }
            }

            return prims;
        }

        public override void Scale(ScaleArg arg)
        {
            Backup();

            base.Scale(arg);

            var partsAlignment = PartsAlignmentInfo;

            // With PartsScale set, the alignment scale is multiplied, e.g. 2 on a part already at
            // 1.5 gives 3, and the changed alignment is assigned back.
            if (arg.PartsScale == true)
            {
                partsAlignment.Scale = arg.Scale * partsAlignment.Scale;
                PartsAlignmentInfo = partsAlignment;
            }
        }

        public override void Reverse(ReverseArg arg)
        {
            Backup();

            // BasePoint is shifted by -arg.BasePoint before the alignment point is reversed and
            // shifted back afterwards.
            BasePoint -= arg.BasePoint;

            var partsAlignment = PartsAlignmentInfo;
            partsAlignment.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            PartsAlignmentInfo = partsAlignment;

            BasePoint += arg.BasePoint;

            // With PartsReverse, each requested axis toggles the ReverseX flag and recomputes the
            // reverse matrix from YVector and Normal. The last matrix computed is then applied to
            // Vector and Normal, and with no axis requested the identity matrix leaves them
            // unchanged.
            if (arg.PartsReverse == true)
            {
                var matrix = Matrix.Identity;
                var partsAlignment2 = PartsAlignmentInfo;

                if (arg.ReverseX == true)
                {
                    partsAlignment2.ReverseX = partsAlignment2.ReverseX == true ? false : true;
                    var yVector = partsAlignment2.YVector;
                    matrix = partsAlignment2.GetReverseMatrix(yVector, partsAlignment2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseY == true)
                {
                    partsAlignment2.ReverseX = partsAlignment2.ReverseX == true ? false : true;
                    var yVector = partsAlignment2.YVector;
                    matrix = partsAlignment2.GetReverseMatrix(yVector, partsAlignment2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseZ == true)
                {
                    partsAlignment2.ReverseX = partsAlignment2.ReverseX == true ? false : true;
                    var yVector = partsAlignment2.YVector;
                    matrix = partsAlignment2.GetReverseMatrix(yVector, partsAlignment2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                partsAlignment2.Vector = partsAlignment2.Vector * matrix;
                partsAlignment2.Normal = partsAlignment2.Normal * matrix;
                PartsAlignmentInfo = partsAlignment2;
            }
        }
    }
}
