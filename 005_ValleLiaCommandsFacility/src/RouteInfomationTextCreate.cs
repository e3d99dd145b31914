/*
 * Builds route-information text entities: text with a leader line attached to the entities in the
 * current selection, filled from the command's format, style and content panels and from
 * DesignPanel pen settings. CreateTextsWithAngle is the entry point for angle-based placement. For
 * number-type formats it makes one text per linked entity and keeps each in entityDict across
 * calls. For other formats it fills the single entity field from all linkEntities.
 * CreateTextWithAngle and CreateText share the same setup steps but place the text differently:
 * the first uses a line angle and an optional LeadlineWithAngleArg, the second uses a first point,
 * optional leader points and an optional second point. Both return false and do nothing while
 * selectEntity is null or empty. Both delete the text and null the caller's reference when its
 * resulting string is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 経路情報文字作成
    /// </summary>
    public partial class RouteInfomationTextCreate : Command
    {
        const string FabricateNumberLayerInitialKey = "加工\\加工番号\\";
        const string CellNumberLayerInitialKey = "図形\\文字\\";

        /// <summary>
        /// Both create methods read only TotalCount from this selection, as a gate: while it is
        /// null or holds zero entities they return false before touching any entity.
        /// </summary>
        protected SelectEntity selectEntity;
        /// <summary>
        /// Only BaseFloorName is read from this panel, and only for command types other than the
        /// fabricate-number and cell-number types.
        /// </summary>
        private RouteInfomationTextCreateContentPanel panelContent;
        private RouteInfomationTextCreateNumberPanel panelNumber;
        /// <summary>
        /// Supplies decoration, arrow shape, the NoPrint flag (stored as Tentative) and
        /// BaseAngleMode for every text created here.
        /// </summary>
        private RouteInfomationTextCreateStylePanel panelStyle;
        /// <summary>
        /// Supplies the text format, placement, alignment and StandardScale; a negative
        /// StandardScale switches on automatic scaling from the viewport.
        /// </summary>
        private TextCreatePanelFormat1 panelFormat;
        private RouteInfomationTextCreateCircuitNumberPanel panelCircuitNumber;
        private RouteInfomationTextCreateBlinkPartitionPanel panelBlinkPartition;
        private RouteInfomationTextCreateFabricateApproachPanel panelFabricateApproach;
        private SelectPoint selectTextPoint;
        /// <summary>
        /// The single text used when the format is not a number type; it is passed by ref, so it
        /// becomes null when an empty text is deleted.
        /// </summary>
        private RouteInfomationText entity;
        /// <summary>
        /// Holds one text per linked entity, keyed by external ID and entity ID, for number-type
        /// formats; it is created lazily on the first successful text and kept between calls so
        /// existing texts are refilled instead of duplicated.
        /// </summary>
        private EntityKeyDictionary<RouteInfomationText> entityDict;
        private RubberOfPrimitive rubberItem;
        private Tracker changeLeadlineEntityTracker;
        private EntityKey? leadlineEntityID;
        /// <summary>
        /// When set, CreateTextsWithAngle skips every link that IsOnlyOneLinkingEntity rejects.
        /// </summary>
        private FabricateOnlyOneManager fabricateOnlyOne;
        private List<RubberOfRouteText> rubberItems;

        /// <summary>
        /// Chooses the EntityTypeName, whether decoration, base floor name and UseConnectCenter are
        /// applied, with the fabricate-number types grouped together.
        /// </summary>
        private CommandTypes commandType;
        /// <summary>
        /// Tested with IsNumberTypeRouteText to choose between one text per link and one text for
        /// all links.
        /// </summary>
        private string formatType;
        private EntityInfo.CategoryTypes categoryType;
        /// <summary>
        /// Iterated by CreateTextsWithAngle; in the number-type path each element gets its own
        /// one-item list.
        /// </summary>
        private List<ValleLia.Databases.DbEntity> linkEntities;  // 選択エンティティを保存
        private List<ValleLia.Databases.DbEntity> removedEntities; // 削除されたエンティティ

        private int prevFormatNo;
        private bool execOnce;
        private bool enterCenterOnce;
        private bool angleForceMode;

        private string routeInfoName;
        private string targetName;

        private Dictionary<uint, Point> singleCenterPoint;

        public RouteInfomationTextCreate()
        {
            // Links can come from external references: the create methods read ExternalID, take
            // layers through GetLayerIDBasedExternalEntityLayer when it is nonzero, and add
            // ExternalBasePoint to base points.
            base.EnabledSelectExternal = true;
        }

        /// <summary>
        /// Fills entity (creating it when null) for an angle-based placement and attaches leader
        /// lines to the usable entities in linkEntities. Returns true only when at least one leader
        /// entity was registered and the final string is not empty. When no leader entity is
        /// registered it returns false and leaves the entity as it is.
        /// </summary>
        private bool CreateTextWithAngle(
            ref RouteInfomationText entity, List<DbEntity> linkEntities,
            SelectedPoint p1, double lineAngle, LeadlineWithAngleArg leadlineArg)
        {
            TextFormatSetting textFormat;
            Entity dbEntity;

            // The guard comes before creation, so a null entity passed in stays null when there is
            // no selection.
            if ((selectEntity == null) || (selectEntity.TotalCount == 0))
            {
                // KeepAlive only keeps this instance reachable up to this point; it has no effect
                // on the returned value.
                GC.KeepAlive(this);
                return false;
            }

            if (entity == null)
            {
                // Creation only happens for a null reference; a text taken from entityDict is
                // refilled in place, and leader entities are added to it again below.
                entity = (RouteInfomationText)CreateEntity(typeof(RouteInfomationText));
            }

            Viewport viewport = p1.Viewport;

            entity.SetCommonMode(null, viewport, DesignPanel.ModelMode);
            entity.TextPositionLocked = false;

            switch (commandType)
            {
                case CommandTypes.FabricateNumber:
                case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
                    entity.EntityTypeName = "Facility.RouteInfomationText.FabricateText";
                    break;
                case CommandTypes.CellNumber:
                    entity.EntityTypeName = "Facility.RouteInfomationText.CellNumberText";
                    break;
                case CommandTypes.WiringLength:
                    entity.EntityTypeName = "Facility.RouteInfomationText.WiringLengthText";
                    break;
            }

            textFormat = panelFormat.Format;

            entity.AutoResizeOfOffset = false;

            // A negative panel scale means automatic: the inverse of the viewport transform scale,
            // so a viewport scale of 0.01 gives 100. If that is not available, the owner surface
            // scale is used, and then 1. Zero scales are skipped so the division is never by zero.
            if (panelFormat.StandardScale < 0)
            {
                if (p1 != null && p1.Viewport != null && p1.Viewport.TransformScale != 0)
                {
                    entity.StandardScale = 1 / p1.Viewport.TransformScale;
                }
                else if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
                {
                    entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                }
                else
                {
                    entity.StandardScale = 1;
                }
            }
            else
            {
                entity.StandardScale = panelFormat.StandardScale;
            }

            entity.FontName = textFormat.FamilyName;
            entity.Bold = textFormat.Bold;
            entity.Italic = textFormat.Italic;
            entity.Lateral = false;
            entity.Size = textFormat.TextSize;
            entity.FontRatio = textFormat.Magnification;
            entity.CharVacancy = textFormat.Space;
            entity.LineVacancy = textFormat.LineSpace;
            entity.HorizontalMargin = textFormat.LeftRightMargin;
            entity.VerticalMargin = textFormat.TopBottomMargin;
            entity.TextType = DrawingType.Entity;
            // Cell-number texts keep whatever decoration the entity already has.
            if (commandType != CommandTypes.CellNumber)
            {
                entity.Decoration = panelStyle.DecorationOfLeadLine;
                entity.DecorationSize = panelStyle.DecorationSize;
            }
            entity.Background = panelFormat.Style.Background;
            entity.HaveLine = true;
            entity.ArrowType = panelStyle.ArrowType;
            entity.ArrowL = (float)panelStyle.ArrowLength;
            entity.ArrowW = (float)panelStyle.ArrowWidth;
            entity.ArrowD = (float)panelStyle.ArrowDiameter;

            entity.Angle = lineAngle;
            entity.DuctLead = GetDuctLead();

            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;

            // Only types outside the fabricate-number and cell-number group, for example
            // WiringLength, take the base floor name from the content panel.
            switch (commandType)
            {
                case CommandTypes.FabricateNumber:
                case CommandTypes.FabricateNumberDuct:
                case CommandTypes.CellNumber:
                case CommandTypes.FabricateNumberSpiralDuct:
                    break;
                default:
                    entity.CustomizedBaseFloorName = panelContent.BaseFloorName;
                    break;
            }
            entity.Tentative = panelStyle.NoPrint;
            // The fabricate-number types set UseConnectCenter to true; the other types leave the
            // value the entity already has.
            switch (commandType)
            {
                case CommandTypes.FabricateNumber:
                case CommandTypes.FabricateNumberDuct:
                case CommandTypes.FabricateNumberSpiralDuct:
                    entity.UseConnectCenter = true;
                    break;
            }

            // The text starts in the model XY plane with X as its direction; rotating by zero
            // leaves the vector on X. Both vectors are then turned into model space through the
            // clicked viewport so the text faces that view.
            Point normal = Point.ZVector;
            entity.Normal = normal;

            Point vector = Point.XVector;
            vector.RotateZ(0.0);
            entity.Vector = vector;

            // TextType was set to Entity above, so this branch is always taken here; only a
            // missing viewport skips the conversion.
            if (entity.TextType == DrawingType.Entity)
            {
                if (p1.Viewport != null)
                {
                    normal = entity.Normal;
                    normal = p1.Viewport.VectorToModel(normal);
                    entity.Normal = normal;

                    vector = entity.Vector;
                    vector = p1.Viewport.VectorToModel(vector);
                    entity.Vector = vector;
                }
            }

            entity.Placement = panelFormat.Placement;
            entity.BaseAlignment = panelFormat.BaseAlignment;
            entity.BaseAlignmentManualed = panelFormat.BaseAlignmentManualed;

            // searchRoute turns false as soon as any link is a route. tailEntity ends as the last
            // link only when that link is not a route, and it is null otherwise.
            bool searchRoute = true;
            Entity tailEntity = null;
            foreach (ValleLia.Databases.DbEntity link in linkEntities)
            {
                dbEntity = link as Entity;
                FacilityEntity facEntity = link as FacilityEntity;

                // OriginFormat is overwritten on each pass, so the last link visited decides it.
                entity.OriginFormat = GetFormatString(facEntity);

                // Only Entity links accepted by OnSelectingEntity become leader entities. The
                // layer comes from the layer panel when manual mode is on, from the entity itself
                // when it is local, or from its external reference otherwise.
                if (dbEntity != null && OnSelectingEntity(link))
                {
                    entity.AddLeadLineEntity(link.ExternalID, link.ID, p1.Point);

                    if (this.LayerPanel.ManualChecked)
                    {
                        entity.LayerID = GetLayerID();
                    }
                    else
                    {
                        if (dbEntity.ExternalID == 0)
                        {
                            entity.LayerID = dbEntity.LayerID;
                        }
                        else
                        {
                            entity.LayerID = GetLayerIDBasedExternalEntityLayer(dbEntity.ExternalID, dbEntity.ID);
                        }
                    }
                }

                // 経路エンティティは対象としない
                IRoute route = GetIRoute(link);
                if (route != null)
                {
                    searchRoute = false;
                    tailEntity = null;
                }
                else
                {
                    tailEntity = dbEntity;
                }

                // Number-type formats stop after the first link, so each text carries at most one
                // leader entity.
                if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
                {
                    // ループを抜ける
                    break;
                }
            }

            // No leader entity was registered, so the method falls through to return false without
            // deleting the entity.
            if (entity.LeadLineEntIDs != null && entity.LeadLineEntIDs.Count > 0)
            {
                if (p1.Viewport != null)
                {
                    // The pick vector is moved into view space before SetOffset uses it with the
                    // angle.
                    Matrix matrix = p1.Viewport.TransformMatrix;
                    Point v = p1.Vector * matrix;

                    entity.SetOffset(p1.Point, lineAngle, p1.Viewport, v);

                    // Flattening the offset (paper space, Z cleared, back to model) removes any
                    // depth along the view direction so the text lies in the view plane.
                    Point offset = entity.Offset;
                    Point pp = p1.Viewport.VectorToPaper(offset);
                    pp.Z = 0;
                    Point mp = p1.Viewport.VectorToModel(pp);
                    entity.Offset = mp;

                    // This step runs only when no link was a route and the tail entity reports
                    // route information. It moves the leader start from the base point to the
                    // surface of the tail entity's bounding box.
                    if (searchRoute && tailEntity != null)
                    {
                        var irtEntity = tailEntity as IRouteInfomation;
                        if (irtEntity != null)
                        {
                            Box box = irtEntity.GetBoundingBox(p1.Viewport);
                            Point addP = tailEntity.ExternalBasePoint;
                            // The box is computed in local coordinates, so the external base point
                            // shifts it to where the entity actually sits.
                            box.Center += addP;
                            if (!box.IsEmpty())
                            {
                                box.Rotate(p1.Viewport.TransformMatrix);
                                // Both the base point and the text point are taken into view
                                // coordinates, giving the segment that is tested against the box.
                                Point vpl = entity.BasePoint * p1.Viewport.TransformMatrix;
                                Point vpr = (entity.BasePoint + entity.Offset) * p1.Viewport.TransformMatrix;


                                PointArray allPt = new PointArray();
                                // A box has six planes; each crossing of the segment with one of
                                // them is collected.
                                for (var i = 0; i < 6; i++)
                                {
                                    var plane = box.get_Plane(i);
                                    var pa =  plane.GetCrossPointOnSegmentXY(vpl, vpr);
                                    if (pa != null && pa.Count > 0)
                                    {
                                        allPt.Add(pa);
                                    }
                                }
                                Point center = (entity.BasePoint + entity.Offset * 0.2) * p1.Viewport.TransformMatrix;
                                // The crossing nearest to the text end wins. For example,
                                // crossings at distances 5 and 12 from the text point pick the one
                                // at 5. If no plane is crossed, LeadLineOffset keeps its value and
                                // the initial center is not used.
                                if (allPt.Count > 0)
                                {
                                    double minLen = Double.MaxValue;
                                    foreach (Point pt in allPt)
                                    {
                                        double len = pt.Distance((entity.BasePoint + entity.Offset) * p1.Viewport.TransformMatrix);
                                        if (len < minLen)
                                        {
                                            center = pt;
                                            minLen = len;
                                        }
                                    }
                                    // The chosen point goes back to model space and is stored
                                    // relative to the base point.
                                    entity.LeadLineOffset = center * p1.Viewport.TransformReverseMatrix - entity.BasePoint;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a viewport, the pick vector is used as given.
                    entity.SetOffset(p1.Point, lineAngle, p1.Viewport, p1.Vector);
                }


                // A leadline argument overrides the offset from SetOffset. The line runs from the
                // current text point through the argument's points, and the text goes either to
                // that tail or to the argument's own text point.
                if (leadlineArg != null)
                {
                    Point absOffset = entity.Offset;
                    Point pt = entity.BasePoint + absOffset;

                    // The tail point is written back into the caller's argument before it heads
                    // the line point list.
                    leadlineArg.LeadlineTailPoint = pt;

                    PointArray pa = new PointArray();
                    pa.Add(leadlineArg.LeadlineTailPoint);
                    pa.Add(leadlineArg.Points);

                    entity.LinePoints = pa;

                    var p = new Point();
                    if (leadlineArg.UseTailPoint)
                    {
                        p = leadlineArg.LeadlineTailPoint;
                    }
                    else
                    {
                        p = leadlineArg.TextPoint.Point;
                    }

                    Point bp = entity.BasePoint;
                    var o = p - bp;

                    // The new offset is flattened in the text point's own viewport, the same way
                    // as above, when that viewport exists.
                    var leadlineViewport = leadlineArg.TextPoint.Viewport;

                    if (leadlineViewport != null)
                    {
                        o = leadlineViewport.VectorToPaper(o);
                        o.Z = 0;
                        o = leadlineArg.TextPoint.Viewport.VectorToModel(o);
                    }

                    entity.Offset = o;
                }

                // Route data, alignment, auto adjustment and leader sorting are all applied before
                // the string is checked, so the emptiness test sees the text as it will be stored.
                entity.UpdateRouteData();

                entity.BaseAngleMode = panelStyle.BaseAngleMode;

                entity.UpdateAlignment();

                entity.AutoAdjustment = true;

                entity.SortLeadLineEntity();

                // Position locking was cleared at the start and is restored only here, after every
                // position update.
                entity.TextPositionLocked = IsFixPos();

                //空白文字なら削除する
                if (string.IsNullOrEmpty(entity.String))
                {
                    // An empty text is removed from the drawing, and the ref parameter is nulled
                    // so callers and entityDict users see that nothing exists.
                    entity.Delete();
                    entity = null;
                    GC.KeepAlive(this);
                    return false;
                }

                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Entry point for angle-based creation. For number-type formats it loops over linkEntities
        /// and builds one text per link. The first successful text supplies base info, and every
        /// later link is placed relative to it. Returns true when entityDict holds any text
        /// afterwards, which also counts texts kept from earlier calls.
        /// </summary>
        private bool CreateTextsWithAngle(SelectedPoint p1, double lineAngle, LeadlineWithAngleArg leadlineArg)
        {
            if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
            {
                BaseRTextInfo info = null;

                foreach (var link in linkEntities)
                {
                    // 一括加工番号のみ動作する
                    if (this.fabricateOnlyOne != null)
                    {
                        if (!fabricateOnlyOne.IsOnlyOneLinkingEntity(link.EntityKey))
                        {
                            continue;
                        }
                    }

                    RouteInfomationText tempEntity = null;

                    // A text already made for this link is reused, so repeated calls refresh it
                    // instead of adding another.
                    if (entityDict != null && entityDict.ContainsKey(link.ExternalID, link.ID))
                    {
                        tempEntity = entityDict[link.ExternalID, link.ID];
                    }
                    else
                    {
                        tempEntity = null;
                    }

                    var links = new List<DbEntity>();
                    links.Add(link);

                    bool created;
                    // After the first success, each link works on p1.Clone() and on a new
                    // LeadlineWithAngleArg filled by Copy, instead of p1 and leadlineArg
                    // themselves, and AdjustByBaseRouteInformationTextInfoWithAngle moves those
                    // per link using info.
                    if (info != null)
                    {
                        var p1Copy = p1.Clone();

                        if (leadlineArg != null)
                        {
                            var arg = new LeadlineWithAngleArg();
                            arg.Copy(leadlineArg);

                            this.AdjustByBaseRouteInformationTextInfoWithAngle(info, link, p1Copy, arg);

                            created = this.CreateTextWithAngle(ref tempEntity, links, p1Copy, lineAngle, arg);
                        }
                        else
                        {
                            this.AdjustByBaseRouteInformationTextInfoWithAngle(info, link, p1Copy);
                            created = this.CreateTextWithAngle(ref tempEntity, links, p1Copy, lineAngle, null);
                        }
                    }
                    else
                    {
                        // Until a text is created, links use the caller's point and argument
                        // directly, so the first successful link sets the reference placement.
                        created = this.CreateTextWithAngle(ref tempEntity, links, p1, lineAngle, leadlineArg);
                    }

                    if (created)
                    {
                        if (info == null)
                        {
                            // Base info is taken only once, from the first created text, so all
                            // later texts line up with that one.
                            info = this.GetBaseRouteInformationTextInfo(tempEntity, link, p1);
                        }

                        if (entityDict == null)
                        {
                            entityDict = new EntityKeyDictionary<RouteInfomationText>();
                        }

                        // Entries are added only for new keys; a reused text already sits under
                        // its key.
                        if (!entityDict.ContainsKey(link.ExternalID, link.ID))
                        {
                            entityDict[link.ExternalID, link.ID] = tempEntity;
                        }
                    }
                    else if (tempEntity == null)
                    {
                        // フォーマットエラーの経路文字は追加しない
                        if (entityDict != null)
                        {
                            if (entityDict.ContainsKey(link.EntityKey))
                            {
                                entityDict.Remove(link.EntityKey);
                            }
                        }
                    }
                }

                if (entityDict != null && entityDict.Count > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                // Non-number formats build one text over all links, stored in the entity field
                // through ref.
                GC.KeepAlive(this); 
                return CreateTextWithAngle(
                    ref entity, linkEntities, p1, lineAngle, leadlineArg);
            }
        }

        /// <summary>
        /// Fills entity (creating it when null) for point-based placement. p1 anchors the text,
        /// leadLinePoints, when given, become its leader line, and p2, when given, fixes the text
        /// position and the view used for scale and orientation. Returns true only when a leader
        /// entity was registered and the string is not empty.
        /// </summary>
        private bool CreateText(
            ref RouteInfomationText entity, List<DbEntity> linkEntities, SelectedPoint p1, PointArray leadLinePoints, SelectedPoint p2)
        {
            TextFormatSetting textFormat;
            Entity dbEntity;
            Point basep;
            FacilityEntity fac;
            SelectedPoint p;
            Point offset;
            Viewport vp2;
            Point to;
            Point basePoint;

            if ((selectEntity != null) && (selectEntity.TotalCount != 0))
            {
                // A missing first point stops creation before any entity is made.
                if (p1 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                if (entity == null)
                {
                    entity = (RouteInfomationText)CreateEntity(typeof(RouteInfomationText));
                }

                Viewport vp1 = p1.Viewport;
                entity.SetCommonMode(null, vp1, DesignPanel.ModelMode);
                entity.TextPositionLocked = false;

                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.FabricateNumberSpiralDuct:
                        entity.EntityTypeName = "Facility.RouteInfomationText.FabricateText";
                        break;
                    case CommandTypes.CellNumber:
                        entity.EntityTypeName = "Facility.RouteInfomationText.CellNumberText";
                        break;
                    case CommandTypes.WiringLength:
                        entity.EntityTypeName = "Facility.RouteInfomationText.WiringLengthText";
                        break;
                }

                textFormat = panelFormat.Format;

                entity.AutoResizeOfOffset = false;

                // Automatic scale prefers p2's viewport over p1's. For example, with p2 in a
                // viewport of scale 0.5 the standard scale becomes 2, whatever p1's viewport is.
                if (panelFormat.StandardScale < 0)
                {
                    if (p2 != null)
                    {
                        p = p2;
                    }
                    else
                    {
                        p = p1;
                    }

                    if (p != null && p.Viewport != null && p.Viewport.TransformScale != 0)
                    {
                        entity.StandardScale = 1 / p.Viewport.TransformScale;
                    }
                    else if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
                    {
                        entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                    }
                    else
                    {
                        entity.StandardScale = 1;
                    }
                }
                else
                {
                    entity.StandardScale = panelFormat.StandardScale;
                }

                entity.FontName = textFormat.FamilyName;
                entity.Bold = textFormat.Bold;
                entity.Italic = textFormat.Italic;
                entity.Lateral = false;
                entity.Size = textFormat.TextSize;
                entity.FontRatio = textFormat.Magnification;
                entity.CharVacancy = textFormat.Space;
                entity.LineVacancy = textFormat.LineSpace;
                entity.HorizontalMargin = textFormat.LeftRightMargin;
                entity.VerticalMargin = textFormat.TopBottomMargin;
                entity.TextType = DrawingType.Entity;
                if (commandType != CommandTypes.CellNumber)
                {
                    entity.Decoration = panelStyle.DecorationOfLeadLine;
                    entity.DecorationSize = panelStyle.DecorationSize;
                }
                entity.Background = panelFormat.Style.Background;
                entity.HaveLine = true;

                // Leader points are set only when given; otherwise the entity keeps its current
                // line points.
                if (leadLinePoints != null)
                {
                    entity.LinePoints = leadLinePoints;
                }

                entity.ArrowType = panelStyle.ArrowType;
                entity.ArrowL = (float)panelStyle.ArrowLength;
                entity.ArrowW = (float)panelStyle.ArrowWidth;
                entity.ArrowD = (float)panelStyle.ArrowDiameter;

                entity.DuctLead = GetDuctLead();

                entity.PenColor = DesignPanel.Color;
                entity.PenWidth = DesignPanel.Width;
                entity.PenPattern = DesignPanel.Pattern;
                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.CellNumber:
                    case CommandTypes.FabricateNumberSpiralDuct:
                        break;
                    default:
                        entity.CustomizedBaseFloorName = panelContent.BaseFloorName;
                        break;
                }
                entity.Tentative = panelStyle.NoPrint;
                switch (commandType)
                {
                    case CommandTypes.FabricateNumber:
                    case CommandTypes.FabricateNumberDuct:
                    case CommandTypes.FabricateNumberSpiralDuct:
                        entity.UseConnectCenter = true;
                        break;
                }
                entity.Placement = panelFormat.Placement;
                entity.BaseAlignment = panelFormat.BaseAlignment;
                entity.BaseAlignmentManualed = panelFormat.BaseAlignmentManualed;

                // tailPoint and baseP are recorded from the first non-route leader entity only;
                // useTail marks that they exist.
                Point tailPoint = Point.Empty;
                Point baseP = Point.Empty;
                bool useTail = false;
                foreach (ValleLia.Databases.DbEntity link in linkEntities)
                {
                    dbEntity = link as Entity;
                    fac = link as FacilityEntity;

                    entity.OriginFormat = GetFormatString(fac);

                    if (dbEntity != null && OnSelectingEntity(link))
                    {
                        entity.AddLeadLineEntity(link.ExternalID, link.ID, p1.Point);

                        if (this.LayerPanel.ManualChecked)
                        {
                            entity.LayerID = GetLayerID();
                        }
                        else
                        {
                            if (dbEntity.ExternalID == 0)
                            {
                                entity.LayerID = dbEntity.LayerID;
                            }
                            else
                            {
                                entity.LayerID = GetLayerIDBasedExternalEntityLayer(dbEntity.ExternalID, dbEntity.ID);
                            }
                        }

                        // Each link type has its own anchor. Electric wires use the link point for
                        // p1 in its viewport. Route-information entities use their base point,
                        // honouring the connect-center mode. Facility entities with both Virtual
                        // and End chained items use the midpoint of those two items, so (0,0,0)
                        // and (10,0,0) give (5,0,0). Everything else uses BasePoint.
                        basep = new Point();

                        // 配線長はアンカー点と基点位置を合せる
                        ElectricWire ew1 = link as ElectricWire;
                        if (ew1 != null)
                        {
                            basep = ew1.GetRouteInfomationLinkPoint(p1.Viewport, p1.Point);
                        }
                        else
                        {
                            IRouteInfomation irt1 = link as IRouteInfomation;
                            if (irt1 != null)
                            {
                                basep = irt1.GetRouteInfomationBasePoint(IsUseConnectCenter());
                            }
                            else
                            {
                                FacilityEntity facEntity = dbEntity as FacilityEntity;

                                if (facEntity != null)
                                {
                                    if (facEntity.get_ChainedItem((short)CxChainedItemType.Virtual) != null &&
                                        facEntity.get_ChainedItem((short)CxChainedItemType.End) != null)
                                    {
                                        basep = (facEntity.get_ChainedItem((short)CxChainedItemType.Virtual).Point + facEntity.get_ChainedItem((short)CxChainedItemType.End).Point) * 0.5;
                                    }
                                    else
                                    {
                                        basep = dbEntity.BasePoint;
                                    }
                                }
                                else
                                {
                                    basep = dbEntity.BasePoint;
                                }
                            }
                        }
                        // The external base point turns the anchor into the position where an
                        // externally referenced entity appears.
                        basep += link.ExternalBasePoint;

                        IRoute irt = GetIRoute(link);
                        // 経路エンティティは対象としない
                        if (!useTail && irt == null)
                        {
                            // The clicked point is projected onto the plane through the anchor
                            // that faces the viewport, so the tail offset carries no depth along
                            // the view direction.
                            Point up = p1.Point;
                            if (p1.Viewport != null)
                            {
                                up = ValleLia.Math.Plane.Project(basep, p1.Viewport.Normal, up);
                            }
                            tailPoint = (up - basep);
                            baseP = basep;
                            useTail = true;
                        }
                    }

                    // Number-type formats use only the first link, matching the
                    // one-leader-per-text rule of CreateTextWithAngle.
                    if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
                    {
                        break;
                    }
                }

                if (entity.LeadLineEntIDs != null && entity.LeadLineEntIDs.Count > 0)
                {
                    entity.Normal = Point.ZVector;
                    entity.Vector = Point.XVector;

                    // Orientation follows p1's view when no tail was recorded and p2's view
                    // otherwise. If p2 or its viewport is missing in the tail case, the text stays
                    // in the model XY plane.
                    if (entity.TextType == DrawingType.Entity)
                    {
                        if (!useTail)
                        {
                            if (p1.Viewport != null)
                            {
                                Point normal = entity.Normal;
                                normal = p1.Viewport.VectorToModel(normal);
                                entity.Normal = normal;

                                Point vector = entity.Vector;
                                vector = p1.Viewport.VectorToModel(vector);
                                entity.Vector = vector;
                            }
                        }
                        else
                        {
                            if (p2 != null && p2.Viewport != null)
                            {
                                Point normal = entity.Normal;
                                normal = p2.Viewport.VectorToModel(normal);
                                entity.Normal = normal;

                                Point vector = entity.Vector;
                                vector = p2.Viewport.VectorToModel(vector);
                                entity.Vector = vector;
                            }
                        }
                    }

                    Point bp1 = new Point();

                    // 経路文字周りの部品とポイント１を指定し生成する(加工番号文字のみ経路内部では半径上を計算するため特例)
                    if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
                    {
                        uint exid = entity.ExternalLeadLineEntIDs[0];
                        uint lid = entity.LeadLineEntIDs[0];
                        DbEntity ent = this.FindEntity(exid, lid);
                        if (GetBasePoint(ent, p1, ref bp1))
                        {
                            entity.SetOffset(bp1);
                        }
                        else
                        {
                            entity.SetOffset(p1.Point);
                        }
                    }
                    else
                    {
                        if (GetBasePoint(p1, ref bp1))
                        {
                            entity.SetOffset(bp1);
                        }
                        else
                        {
                            entity.SetOffset(p1.Point);
                        }
                    }

                    // p2 places the text: its offset from the base point is flattened in p2's
                    // viewport in the same way as in CreateTextWithAngle.
                    if (p2 != null)
                    {
                        offset = entity.BasePoint;
                        var o = p2.Point - offset;

                        vp2 = p2.Viewport;

                        if (vp2 != null)
                        {
                            o = vp2.VectorToPaper(o);
                            o.Z = 0;
                            o = p2.Viewport.VectorToModel(o);
                        }

                        entity.Offset = o;
                    }

                    entity.UpdateRouteData();

                    // tailPoint + (baseP - BasePoint) equals the projected click point minus the
                    // text's base point. With anchor (5,0,0), projected click (7,1,0) and base
                    // (4,0,0) this gives (2,1,0) + (1,0,0) = (3,1,0), so the leader starts at the
                    // click even when the base moved.
                    if (useTail)
                    {
                        basePoint = entity.BasePoint;
                        var v = baseP - basePoint;
                        to = tailPoint + v;
                        entity.LeadLineOffset = to;
                    }

                    entity.BaseAngleMode = panelStyle.BaseAngleMode;

                    entity.UpdateAlignment();

                    entity.AutoAdjustment = true;

                    entity.SortLeadLineEntity();

                    entity.TextPositionLocked = IsFixPos();

                    //空白文字なら削除する
                    if (string.IsNullOrEmpty(entity.String))
                    {
                        entity.Delete();
                        entity = null;
                        GC.KeepAlive(this);
                        return false;
                    }

                    return true;
                }
                // No leader entity was registered, so false is returned and the entity is left in
                // place.
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }
    }
}
