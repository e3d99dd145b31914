/*
 * Builds architectural frame entities from the command's panels and the points the user picked,
 * then attaches a route-information text label to the new beam. SetEntityCommon copies the floor
 * layer, pen settings and subtype into whichever entity field matches frameStyle. The three beam
 * builders each create entityBeam on first use and call SetEntityCommon. They then derive
 * direction, length, breadth and base point from the points, copy haunch and cover settings from
 * panelStyle and panelDisplay, and finish with CreateRouteInfomationText. Every builder reads
 * selectPoint[0]; CreateBeam3 also needs selectPoint[1] and selectPoint[2], so those points must
 * be stored before it runs.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    public partial class FrameCreate : Command
    {
        /// <summary>
        /// Fills only the entity field that belongs to the current frameStyle, so that field must
        /// already be non-null; each beam builder below creates entityBeam first. The layer comes
        /// from GetLayerIDAndFloorCheck with the selected floor name, and pen colour, width,
        /// pattern and paint come from panelDisplay. A frameStyle that no case lists leaves every
        /// entity unchanged.
        /// </summary>
        private void SetEntityCommon()
        {
            // The outer switch groups styles by entity kind so the shared layer and pen copy is
            // written once per kind; an inner switch then picks the subtype enum.
            switch(this.frameStyle)
            {
                case FrameCreateStyles.BeamNormal:
                case FrameCreateStyles.BeamArcType:
                case FrameCreateStyles.BeamHType:
                    {
                        entityBeam.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityBeam.PenColor = this.panelDisplay.Color;
                        entityBeam.PenWidth = this.panelDisplay.Width;
                        entityBeam.PenPattern = this.panelDisplay.Pattern;
                        entityBeam.Paint = this.panelDisplay.Paint;

                        switch(this.frameStyle)
                        {
                            // Beam styles map to ABeam types as Normal to Normal, arc-type to
                            // SpecialH and H-type to HTypeSted.
                            case FrameCreateStyles.BeamNormal: entityBeam.Type = global::ValleLia.Entities.Architecture.ABeam.BeamType.Normal; break;
                            case FrameCreateStyles.BeamArcType: entityBeam.Type = global::ValleLia.Entities.Architecture.ABeam.BeamType.SpecialH; break;
                            case FrameCreateStyles.BeamHType: entityBeam.Type = global::ValleLia.Entities.Architecture.ABeam.BeamType.HTypeSted; break;
                        }
                    }
                    break;
                case FrameCreateStyles.PillarCube:
                case FrameCreateStyles.PillarCylinder:
                case FrameCreateStyles.PillarHType:
                case FrameCreateStyles.PillarOType:
                    {
                        entityPillar.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityPillar.PenColor = this.panelDisplay.Color;
                        entityPillar.PenWidth = this.panelDisplay.Width;
                        entityPillar.PenPattern = this.panelDisplay.Pattern;
                        entityPillar.Paint = this.panelDisplay.Paint;

                        switch(this.frameStyle)
                        {
                            // Each of the four pillar styles maps to its own APillar type.
                            case FrameCreateStyles.PillarCube: entityPillar.Type = global::ValleLia.Entities.Architecture.APillar.PillarType.Cubical; break;
                            case FrameCreateStyles.PillarCylinder: entityPillar.Type = global::ValleLia.Entities.Architecture.APillar.PillarType.Cylinder; break;
                            case FrameCreateStyles.PillarHType: entityPillar.Type = global::ValleLia.Entities.Architecture.APillar.PillarType.HTypeSted; break;
                            case FrameCreateStyles.PillarOType: entityPillar.Type = global::ValleLia.Entities.Architecture.APillar.PillarType.OTypeSted; break;
                        }
                    }
                    break;
                case FrameCreateStyles.WallNormal:
                case FrameCreateStyles.WallArcType:
                    {
                        entityWall.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityWall.PenColor = this.panelDisplay.Color;
                        entityWall.PenWidth = this.panelDisplay.Width;
                        entityWall.PenPattern = this.panelDisplay.Pattern;
                        entityWall.Paint = this.panelDisplay.Paint;

                        switch(this.frameStyle)
                        {
                            // The arc wall style maps to SpecialH, the same member name the arc
                            // beam uses.
                            case FrameCreateStyles.WallNormal: entityWall.Type = global::ValleLia.Entities.Architecture.AWall.WallType.Normal; break;
                            case FrameCreateStyles.WallArcType: entityWall.Type = global::ValleLia.Entities.Architecture.AWall.WallType.SpecialH; break;
                        }
                    }
                    break;
                case FrameCreateStyles.Floor:
                    {
                        entityFloor.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityFloor.PenColor = this.panelDisplay.Color;
                        entityFloor.PenWidth = this.panelDisplay.Width;
                        entityFloor.PenPattern = this.panelDisplay.Pattern;
                        entityFloor.Paint = this.panelDisplay.Paint;

                        // Floor, ceiling and roof each have a single style, so their type is fixed
                        // to Normal with no inner switch.
                        entityFloor.Type = global::ValleLia.Entities.Architecture.AFloor.FloorType.Normal;
                    }
                    break;
                case FrameCreateStyles.Ceiling:
                    {
                        entityCeiling.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityCeiling.PenColor = this.panelDisplay.Color;
                        entityCeiling.PenWidth = this.panelDisplay.Width;
                        entityCeiling.PenPattern = this.panelDisplay.Pattern;
                        entityCeiling.Paint = this.panelDisplay.Paint;

                        entityCeiling.Type = global::ValleLia.Entities.Architecture.ACeiling.CeilingType.Normal;
                    }
                    break;
                case FrameCreateStyles.Roof:
                    {
                        entityRoof.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityRoof.PenColor = this.panelDisplay.Color;
                        entityRoof.PenWidth = this.panelDisplay.Width;
                        entityRoof.PenPattern = this.panelDisplay.Pattern;
                        entityRoof.Paint = this.panelDisplay.Paint;

                        entityRoof.Type = global::ValleLia.Entities.Architecture.ARoof.RoofType.Normal;
                    }
                    break;
                case FrameCreateStyles.FootingCube:
                case FrameCreateStyles.FootingCubeLean:
                case FrameCreateStyles.FootingHType:
                    {
                        entityFooting.LayerID = this.GetLayerIDAndFloorCheck(this.panelStyle.SelectedFloorName);
                        entityFooting.PenColor = this.panelDisplay.Color;
                        entityFooting.PenWidth = this.panelDisplay.Width;
                        entityFooting.PenPattern = this.panelDisplay.Pattern;
                        entityFooting.Paint = this.panelDisplay.Paint;

                        switch(this.frameStyle)
                        {
                            // The lean footing style maps to LeanCubical; the other two map as
                            // their names pair up.
                            case FrameCreateStyles.FootingCube: entityFooting.Type = global::ValleLia.Entities.Architecture.AFooting.FootingType.Cubical; break;
                            case FrameCreateStyles.FootingCubeLean: entityFooting.Type = global::ValleLia.Entities.Architecture.AFooting.FootingType.LeanCubical; break;
                            case FrameCreateStyles.FootingHType: entityFooting.Type = global::ValleLia.Entities.Architecture.AFooting.FootingType.HTypeSted; break;
                        }
                    }
                    break;
            }

            // GC.KeepAlive only keeps this instance reachable up to this call; it assigns nothing
            // and returns nothing.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the label held in entityText with a new RouteInfomationText tied to linkEntity.
        /// It reads the text format, scale and background from application settings, picks a text
        /// template by the exact runtime type of linkEntity, and then links the label by route or
        /// by lead line. All properties are assigned before UpdateAlignment runs at the end.
        /// </summary>
        private void CreateRouteInfomationText(SelectedPoint p, global::ValleLia.Databases.DbEntity linkEntity)
        {
            // A SizeText of 0 means no label is wanted; the method returns before the old label is
            // deleted, so an existing entityText stays as it was.
            if(this.panelDisplay.SizeText == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Deleting the previous label first means repeated calls keep at most one label in
            // entityText; the null-conditional skips the delete on the first call.
            this.entityText?.Delete();
            this.entityText = (global::ValleLia.Entities.Facility.RouteInfomationText)CreateEntity(typeof(global::ValleLia.Entities.Facility.RouteInfomationText));

            // Only the exact values "Common" and "CommonTopPlane" select those model modes; the
            // default "Private" and any other string fall through to Private.
            string targetPlane = global::ValleLia.Application.Settings.GetString("StaticSettings.Facility.RouteInfomationViewTypeArchitecture", "Private");
            if(targetPlane == "Common") this.entityText.SetCommonMode(null, p.Viewport, global::ValleLia.Entities.ModelMode.Common);
            else if(targetPlane == "CommonTopPlane") this.entityText.SetCommonMode(null, p.Viewport, global::ValleLia.Entities.ModelMode.CommonTopPlane);
            else this.entityText.SetCommonMode(null, p.Viewport, global::ValleLia.Entities.ModelMode.Private);

            TextFormatSetting format = new TextFormatSetting();
            string headerContext = "Cmd.TextCreatePanelFormat.CreateRouteInfomationArchitecture.";
            // When the command-specific format cannot be loaded, the fallback reads an index (0 if
            // missing) and loads from a numbered default prefix, e.g. index 2 gives
            // "Default.TextFormatSettings.2.". The result of that second Load is not checked.
            if(format.Load(headerContext, global::ValleLia.Application.Settings) == false)
            {
                headerContext = "Default.TextFormatSettings.Index.RouteInfomationArchitecture";
                int define = global::ValleLia.Application.Settings.GetInt32(headerContext, 0);
                string path1 = "Default.TextFormatSettings.";
                string path2 = ".";
                format.Load(path1 + define + path2, global::ValleLia.Application.Settings);
            }

            entityText.AutoResizeOfOffset = false; //自動リサイズを無効にする。

            //レイアウト設定
            {
                String entry = "StaticSettings.Facility.CreateRouteInfomationArchitectureStandardScale";
                // -1 is the "not configured" value. In that case the scale is the reciprocal of
                // the viewport's TransformScale, else of the owning drawing surface's, else 1,
                // e.g. a TransformScale of 0.01 gives 100. Each zero check keeps the division from
                // running on 0.
                Double tempvalue = global::ValleLia.Application.Settings.GetDouble(entry, -1);
                if(tempvalue == -1)
                {
                    if(p != null && p.Viewport != null && p.Viewport.TransformScale != 0)
                        entityText.StandardScale = 1 / p.Viewport.TransformScale;
                    else
                        if(this.entityText.OwnerDrawingSurface != null && this.entityText.OwnerDrawingSurface.TransformScale != 0)
                        entityText.StandardScale = 1 / this.entityText.OwnerDrawingSurface.TransformScale;
                    else
                        entityText.StandardScale = 1;
                }
                else entityText.StandardScale = tempvalue;
            }

            entityText.FontName = format.FamilyName;
            entityText.Bold = format.Bold;
            entityText.Italic = format.Italic;
            entityText.Lateral = false;
            entityText.Size = format.TextSize;
            entityText.FontRatio = format.Magnification;
            entityText.CharVacancy = format.Space;
            entityText.LineVacancy = format.LineSpace;
            entityText.HorizontalMargin = format.LeftRightMargin;
            entityText.VerticalMargin = format.TopBottomMargin;

            entityText.TextType = global::ValleLia.Primitives.Text.DrawingType.Unerase;
            entityText.Decoration = global::ValleLia.Primitives.Text.DecorationType.None; //文字の装飾

            // The setting is inverted: a true transparency setting turns the background off, and
            // the default false draws it.
            entityText.Background = global::ValleLia.Application.Settings.GetBoolean("StaticSettings.Facility.CreateRouteInfomationArchitectureTransparence", false) ? false : true;

            // The type tests use GetType() equality, so a subclass of these entity types matches
            // no branch and OriginFormat is left as the entity already had it. Each branch reads
            // its own settings key and falls back to a built-in template; the beam default holds a
            // Route.TopHeight link block and a FormatedString.FormatedSize block, while the other
            // defaults hold only the size block.
            if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.ABeam))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationABeamFormat", "FL{#Link#}:{#EntityID/#}:Route.TopHeight:d1:" + "Top end height" + "{#/Link#} {#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.APillar))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationAPillarFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.AWall))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationAWallFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.AFloor))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationAFloorFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.ACeiling))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationACeilingFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.ARoof))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationARoofFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }
            else if(linkEntity.GetType() == typeof(global::ValleLia.Entities.Architecture.AFooting))
            {
                entityText.OriginFormat = ValleLia.Application.Settings.GetString("StaticSettings.Facility.CreateRouteInfomationAFootingFormat", "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "Size" + "{#/Link#}");
            }

            entityText.HaveLine = false;
            // The byte cast and comparison reduce to SizeText == 1: only 1 gives a tentative
            // label, and any other non-zero size gives a normal one.
            entityText.Tentative = (byte)(this.panelDisplay.SizeText == 1 ? 1 : 0) != 0; //仮
            entityText.BaseAngleMode = global::ValleLia.Entities.Facility.RouteInfomationText.BaseAngleModeType.Horizon;

            // The label uses GetLayerID() with no floor check, unlike the frame entities, and its
            // pen fields are zeroed.
            entityText.LayerID = this.GetLayerID();
            entityText.PenColor = 0;
            entityText.PenWidth = 0;
            entityText.PenPattern = 0;
            // Arrow shape and its three dimensions are fixed here and are not read from any panel.
            entityText.ArrowType = global::ValleLia.Drawing.EdgeMark.Type.Arrow;
            entityText.ArrowL = 3f;
            entityText.ArrowW = 2f;
            entityText.ArrowD = 1.5f;

            entityText.DuctLead = global::ValleLia.Entities.Facility.RouteInfomationText.DuctLeadType.Side;

            // Placement and base alignment are both left-bottom, and the normal is the Z axis, so
            // the label lies horizontal whatever plane the beam was drawn in.
            entityText.Placement = global::ValleLia.Drawing.Text.Alignment.LeftBottom;
            entityText.BaseAlignment = global::ValleLia.Drawing.Text.Alignment.LeftBottom;
            entityText.Normal = Point.ZVector;

            // Link modes are tested in order. An IRoute gets a route link by ExternalID and ID; an
            // IRouteInfomation gets a lead line from its base point with the offset cleared;
            // anything else gets a plain lead line. An entity that implements both interfaces
            // takes the IRoute path.
            if(linkEntity is global::ValleLia.Entities.IRoute)
                entityText.SetRouteLink(linkEntity.ExternalID, linkEntity.ID);
            else if(linkEntity is global::ValleLia.Entities.IRouteInfomation route)
            {
                // The base point for the lead line is asked for with the flag false, and the label
                // offset is reset to Point.Empty before the lead line is added.
                Point pointLeadLine = route.GetRouteInfomationBasePoint(false);
                Point operand = Point.Empty;
                entityText.Offset = operand;
                entityText.AddLeadLineEntity(linkEntity.ExternalID, linkEntity.ID, pointLeadLine);
            }
            else
            {
                entityText.AddLeadLineEntity(linkEntity.ExternalID, linkEntity.ID);
            }

            // Alignment is recomputed only after format, placement, offset and link are all set,
            // and automatic adjustment is switched on only after that.
            this.entityText.UpdateAlignment();
            this.entityText.AutoAdjustment = true; //画層や文字レイアウトを考慮する。
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Builds a beam from a rectangle whose opposite corners are selectPoint[0] and movePoint,
        /// measured in the plane given by movePoint's normal and vector. The longer side becomes
        /// the length, the shorter the breadth, and the direction runs along the longer side from
        /// the base corner toward the moving one. The midpoint of the two corners in world
        /// coordinates becomes the base point.
        /// </summary>
        private void CreateBeam1(SelectedPoint movePoint)
        {
            SelectedPoint basePoint = this.selectPoint[0];

            if(entityBeam == null)
            {
                entityBeam = (global::ValleLia.Entities.Architecture.ABeam)CreateEntity(
                    typeof(global::ValleLia.Entities.Architecture.ABeam));
            }

            //XXXX共通処理
            SetEntityCommon();

            // Both corners are transformed into plane coordinates so the side lengths can be read
            // as plain X and Y differences; the base Z is then copied from the moving point.
            Matrix matrix = Matrix.ToPlane(movePoint.Normal, movePoint.Vector);

            Point bp = basePoint.Point * matrix;
            Point mp = movePoint.Point * matrix;
            bp.Z = mp.Z;

            double yy = bp.Y;
            double yy2 = mp.Y;

            double breadth = System.Math.Abs(yy - yy2);
            double xx = bp.X;
            double xx2 = mp.X;
            double length = System.Math.Abs(xx - xx2);

            // Example: plane corners (0,0) and (4000,300) give breadth 300 and length 4000, so
            // BreadthOfBeam is 300, Length is 4000, and the X branch sets Vector to
            // movePoint.Vector because 0 < 4000. Corners (0,0) and (300,-4000) give the same
            // sizes, but the Y branch runs and takes the cross product because 0 > -4000.
            this.entityBeam.BreadthOfBeam = System.Math.Min(breadth, length);
            this.entityBeam.Length = System.Math.Max(breadth, length);
            // A square drag, with breadth equal to length, takes the X branch.
            if(breadth <= length)
            {
                if(xx < xx2)
                {
                    entityBeam.Vector = movePoint.Vector;
                }
                else
                {
                    entityBeam.Vector = -movePoint.Vector;
                }
            }
            else
            {
                // The cross product of the vector and the normal gives the in-plane perpendicular.
                // Its sign is flipped according to which corner has the larger plane Y, so the
                // beam points from the base corner toward the moving one along that side.
                Point temp = Point.Cross(movePoint.Vector, movePoint.Normal);
                if(yy < yy2)
                {
                    entityBeam.Vector = -temp;
                }
                else
                {
                    entityBeam.Vector = temp;
                }
            }

            entityBeam.Normal = movePoint.Normal;
            entityBeam.BackOfBeam = this.panelStyle.BackOfBeam;

            //中央
            Point point = (basePoint.Point + movePoint.Point) * 0.5;
            // The midpoint uses the original world points, not the transformed ones, so BasePoint
            // is in world coordinates.
            entityBeam.BasePoint = point;

            entityBeam.IntervalFromTop = this.panelStyle.IntervalFromTop;
            entityBeam.BaseFloorName = this.panelStyle.SelectedFloorName;

            entityBeam.WebThickness = this.panelStyle.WebThickness;
            entityBeam.FlangeThickness = this.panelStyle.FlangeThickness;
            entityBeam.HaveBrokenLine = panelStyle.HaveBrokenLine;

            // End-1 haunch values are copied only when its style is not None. With None, the
            // entity's existing end-1 values are left as they are, including any set by an earlier
            // call on the same entityBeam. The end breadth starts equal to the dragged breadth.
            if(panelStyle.HaunchStyle1 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle1 = panelStyle.HaunchStyle1;
                entityBeam.HaunchLength1 = panelStyle.HaunchLength1;
                entityBeam.HaunchStraightLength1 = panelStyle.HaunchStraightLength1;
                entityBeam.Breadth1 = entityBeam.BreadthOfBeam;
                entityBeam.LevelHaunchLength1 = panelStyle.LevelHaunchLength1;
                entityBeam.Back1 = panelStyle.Back1;
                entityBeam.OffsetOfBreadth1 = 0;
            }

            if(panelStyle.HaunchStyle2 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle2 = panelStyle.HaunchStyle2;
                entityBeam.HaunchLength2 = panelStyle.HaunchLength2;
                entityBeam.HaunchStraightLength2 = panelStyle.HaunchStraightLength2;
                entityBeam.Breadth2 = entityBeam.BreadthOfBeam;
                entityBeam.LevelHaunchLength2 = panelStyle.LevelHaunchLength2;
                entityBeam.Back2 = panelStyle.Back2;
                entityBeam.OffsetOfBreadth2 = 0;
            }

            // If either end is LevelBreadth or TwoStep, the dragged breadth becomes the breadth of
            // both ends and the body takes the panel breadth capped at it. Example: dragged 400
            // with panel 300 gives body 300 and ends 400; panel 500 is capped to 400.
            if(
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep
                )
            {
                double b = entityBeam.BreadthOfBeam;
                double a = panelStyle.BreadthOfBeam;
                if(a > b) a = b;
                entityBeam.BreadthOfBeam = a;
                entityBeam.Breadth1 = b;
                entityBeam.Breadth2 = b;
            }

            // Cover settings apply only to the H-type beam. When IsResistCover is false, only the
            // flag is written and the other cover fields keep their current values.
            if(this.frameStyle == FrameCreateStyles.BeamHType)
            {
                entityBeam.IsResistCover = this.panelStyle.IsResistCover;
                if(this.panelStyle.IsResistCover)
                {
                    entityBeam.ResistCoverShape = this.panelStyle.ResistCoverShape;
                    entityBeam.ResistCoverThickness = this.panelStyle.ResistThickness;
                    entityBeam.ResistCoverColor = this.panelDisplay.CoverColor;
                    entityBeam.ResistCoverWidth = this.panelDisplay.CoverWidth;
                    entityBeam.ResistCoverPattern = this.panelDisplay.CoverPattern;
                    entityBeam.ResistCoverPaint = this.panelDisplay.CoverPaint;
                }
            }

            // The label is rebuilt on every call so it follows the beam's current size, using
            // movePoint's viewport for its mode and scale.
            this.CreateRouteInfomationText(movePoint, this.entityBeam);
        }

        /// <summary>
        /// Builds a horizontal beam along the centerline from basePoint to movePoint. Both ends are
        /// lifted to the height that FloorHeightSetting gives for the selected floor and the
        /// panel's interval from top. Breadth and end breadths come from the panel rather than from
        /// the picked points, and Position decides which side of the centerline the beam sits on.
        /// </summary>
        private void CreateBeam2(Point basePoint, SelectedPoint movePoint)
        {
            Point basePoint2 = basePoint;
            Point movePoint2 = movePoint.Point;

            // The same interval from top is used for the height lookup here and stored on the beam
            // below, so the drawn height and the stored property agree.
            double y = this.panelStyle.IntervalFromTop;
            double height = this.FloorHeightSetting.GetHeight(this.panelStyle.SelectedFloorName, y);

            basePoint2.Z = height;
            movePoint2.Z = height;

            if(entityBeam == null)
            {
                entityBeam = (global::ValleLia.Entities.Architecture.ABeam)CreateEntity(
                    typeof(global::ValleLia.Entities.Architecture.ABeam));
            }

            //XXXX共通処理
            SetEntityCommon();

            // With both ends at the same Z, the direction from base to move is horizontal, which
            // matches the fixed Z-axis normal set next.
            Point unitVector = (movePoint2 - basePoint2).UnitVector();

            entityBeam.Vector = unitVector;
            entityBeam.Normal = Point.ZVector;
            entityBeam.BreadthOfBeam = this.panelStyle.BreadthOfBeam;
            entityBeam.BackOfBeam = this.panelStyle.BackOfBeam;
            // Length is the distance between the two raised points.
            entityBeam.Length = basePoint2.Distance(movePoint2);

            // The base point is offset by half of this width. It is the body breadth unless end 1
            // is LevelBreadth or TwoStep, in which case the end-1 breadth is used.
            double width = entityBeam.BreadthOfBeam;

            if(panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep)
            {
                width = entityBeam.Breadth1;
            }

            if(panelStyle.HaunchStyle1 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle1 = panelStyle.HaunchStyle1;
                entityBeam.HaunchLength1 = panelStyle.HaunchLength1;
                entityBeam.HaunchStraightLength1 = panelStyle.HaunchStraightLength1;

                // For LevelBreadth and TwoStep the end breadth comes from the panel's Breadth1;
                // for other styles it equals the body breadth.
                if(panelStyle.HaunchStyle1 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth &&
                    panelStyle.HaunchStyle1 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep)
                {
                    entityBeam.Breadth1 = entityBeam.BreadthOfBeam;
                }
                else
                {
                    entityBeam.Breadth1 = panelStyle.Breadth1;
                }
                entityBeam.LevelHaunchLength1 = panelStyle.LevelHaunchLength1;
                entityBeam.Back1 = panelStyle.Back1;
                entityBeam.OffsetOfBreadth1 = 0;
            }

            if(panelStyle.HaunchStyle2 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle2 = panelStyle.HaunchStyle2;
                entityBeam.HaunchLength2 = panelStyle.HaunchLength2;
                entityBeam.HaunchStraightLength2 = panelStyle.HaunchStraightLength2;

                // Same rule for end 2, using the panel's Breadth2.
                if(panelStyle.HaunchStyle2 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth &&
                    panelStyle.HaunchStyle2 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep)
                {
                    entityBeam.Breadth2 = entityBeam.BreadthOfBeam;
                }
                else
                {
                    entityBeam.Breadth2 = panelStyle.Breadth2;
                }
                entityBeam.LevelHaunchLength2 = panelStyle.LevelHaunchLength2;
                entityBeam.Back2 = panelStyle.Back2;
                entityBeam.OffsetOfBreadth2 = 0;
            }

            //中央
            if(panelStyle.Position == 0)
            {
                // Position 0 moves the base point half a width against YVector, 1 keeps it on the
                // centerline, and 2 moves it half a width along YVector. For example, a width of
                // 300 shifts it by 150. Any other Position value leaves BasePoint as the entity
                // already had it.
                Point yvec = entityBeam.YVector * (width * 0.5);
                Point point = (basePoint2 + movePoint2) / 2 - yvec;
                entityBeam.BasePoint = point;
            }
            else if(panelStyle.Position == 1)
            {
                Point point = (basePoint2 + movePoint2) / 2;
                entityBeam.BasePoint = point;
            }
            else if(panelStyle.Position == 2)
            {
                Point yvec = entityBeam.YVector * (width * 0.5);
                Point point = (basePoint2 + movePoint2) / 2 + yvec;
                entityBeam.BasePoint = point;
            }

            entityBeam.IntervalFromTop = y;
            entityBeam.BaseFloorName = panelStyle.SelectedFloorName;

            entityBeam.WebThickness = panelStyle.WebThickness;
            entityBeam.FlangeThickness = panelStyle.FlangeThickness;
            entityBeam.HaveBrokenLine = panelStyle.HaveBrokenLine;

            // When either end is LevelBreadth or TwoStep, the body breadth is capped at the
            // smaller panel end breadth. Example: ends 500 and 400 with panel breadth 450 give a
            // body of 400 and ends of 500 and 400. Both end breadths are written even if only one
            // end uses such a style.
            if(
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep
                )
            {
                double w1 = panelStyle.Breadth1;
                double w2 = panelStyle.Breadth2;
                double width2 = panelStyle.BreadthOfBeam;
                if(width2 > System.Math.Min(w1, w2)) width2 = System.Math.Min(w1, w2);
                entityBeam.BreadthOfBeam = width2;
                entityBeam.Breadth1 = w1;
                entityBeam.Breadth2 = w2;
            }

            // Cover handling matches CreateBeam1: only the H-type beam gets it, and a false flag
            // leaves the other cover fields unchanged.
            if(this.frameStyle == FrameCreateStyles.BeamHType)
            {
                entityBeam.IsResistCover = this.panelStyle.IsResistCover;
                if(this.panelStyle.IsResistCover)
                {
                    entityBeam.ResistCoverShape = this.panelStyle.ResistCoverShape;
                    entityBeam.ResistCoverThickness = this.panelStyle.ResistThickness;
                    entityBeam.ResistCoverColor = this.panelDisplay.CoverColor;
                    entityBeam.ResistCoverWidth = this.panelDisplay.CoverWidth;
                    entityBeam.ResistCoverPattern = this.panelDisplay.CoverPattern;
                    entityBeam.ResistCoverPaint = this.panelDisplay.CoverPaint;
                }
            }

            // The label is rebuilt with movePoint, even though the beam geometry used the raised
            // copy of its point.
            this.CreateRouteInfomationText(movePoint, this.entityBeam);
        }

        private void CreateBeam2(SelectedPoint movePoint)
        {
            // The first stored point is the fixed start of the centerline, so selectPoint[0] must
            // have been set before this overload runs.
            ref readonly Point basePoint = ref this.selectPoint[0].Point;
            CreateBeam2(basePoint, movePoint);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a beam from four points. selectPoint[0] and selectPoint[1] fix one side, whose
        /// length is dist1. selectPoint[2] and movePoint are projected onto the line through that
        /// side's midpoint perpendicular to it, and the gap between the two projections is dist2.
        /// The longer measure becomes the length and the shorter the breadth, and the base point is
        /// the midpoint of the projections.
        /// </summary>
        private void CreateBeam3(SelectedPoint movePoint)
        {
            SelectedPoint basePoint = this.selectPoint[0];
            SelectedPoint movePoint1 = this.selectPoint[1];
            SelectedPoint movePoint2 = this.selectPoint[2];

            if(entityBeam == null)
            {
                entityBeam = (global::ValleLia.Entities.Architecture.ABeam)CreateEntity(
                    typeof(global::ValleLia.Entities.Architecture.ABeam));
            }

            //XXXX共通処理
            SetEntityCommon();

            Line line = new Line();
            line.S = (movePoint1.Point + basePoint.Point) / 2;
            // E lies one unit from S along the cross product of the side direction and movePoint's
            // normal, which is the in-plane perpendicular of the side. Example with normal Z: side
            // (0,0,0) to (4000,0,0) gives S=(2000,0,0) and E=(2000,1,0).
            line.E = line.S + Point.Cross((basePoint.Point - movePoint1.Point).UnitVector(), movePoint.Normal) * 1;
            Point projected1 = line.Project(movePoint2.Point);
            Point projected2 = line.Project(movePoint.Point);

            // Continuing the example: selectPoint[2] at (1000,-150,0) and movePoint at
            // (3000,150,0) project to (2000,-150,0) and (2000,150,0). That gives dist1 4000 and
            // dist2 300, so the breadth is 300 and the length is 4000.
            double dist1 = basePoint.Point.Distance(movePoint1.Point);
            double dist2 = projected1.Distance(projected2);



            this.entityBeam.BreadthOfBeam = System.Math.Min(dist1, dist2);
            this.entityBeam.Length = System.Math.Max(dist1, dist2);

            // On a tie the beam runs along the first side. Otherwise it runs along the projections
            // from selectPoint[2]'s projection toward movePoint's.
            if(dist1 >= dist2)
            {
                Point unitVector = (movePoint1.Point - basePoint.Point).UnitVector();
                entityBeam.Vector = unitVector;
            }
            else
            {
                Point unitVector = (projected2 - projected1).UnitVector();
                entityBeam.Vector = unitVector;
            }



            entityBeam.Normal = movePoint.Normal;
            entityBeam.BackOfBeam = this.panelStyle.BackOfBeam;

            //中央
            Point point = (projected1 + projected2) * 0.5;
            // The midpoint of the projections lies on the perpendicular bisector of the first
            // side. In the example it is (2000,0,0), halfway between the first two points.
            entityBeam.BasePoint = point;

            entityBeam.IntervalFromTop = this.panelStyle.IntervalFromTop;
            entityBeam.BaseFloorName = this.panelStyle.SelectedFloorName;

            entityBeam.WebThickness = this.panelStyle.WebThickness;
            entityBeam.FlangeThickness = this.panelStyle.FlangeThickness;
            entityBeam.HaveBrokenLine = panelStyle.HaveBrokenLine;

            if(panelStyle.HaunchStyle1 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle1 = panelStyle.HaunchStyle1;
                entityBeam.HaunchLength1 = panelStyle.HaunchLength1;
                entityBeam.HaunchStraightLength1 = panelStyle.HaunchStraightLength1;
                entityBeam.Breadth1 = entityBeam.BreadthOfBeam;
                entityBeam.LevelHaunchLength1 = panelStyle.LevelHaunchLength1;
                entityBeam.Back1 = panelStyle.Back1;
                entityBeam.OffsetOfBreadth1 = 0;
            }

            if(panelStyle.HaunchStyle2 != global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.None)
            {
                entityBeam.HaunchStyle2 = panelStyle.HaunchStyle2;
                entityBeam.HaunchLength2 = panelStyle.HaunchLength2;
                entityBeam.HaunchStraightLength2 = panelStyle.HaunchStraightLength2;
                entityBeam.Breadth2 = entityBeam.BreadthOfBeam;
                entityBeam.LevelHaunchLength2 = panelStyle.LevelHaunchLength2;
                entityBeam.Back2 = panelStyle.Back2;
                entityBeam.OffsetOfBreadth2 = 0;
            }
            // Same widening rule as CreateBeam1: the measured breadth becomes both end breadths,
            // and the body is the panel breadth capped at it.
            if(
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle1 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.LevelBreadth ||
                panelStyle.HaunchStyle2 == global::ValleLia.Entities.Architecture.ABeam.HaunchStyle.TwoStep
                )
            {
                double b = entityBeam.BreadthOfBeam;
                double a = panelStyle.BreadthOfBeam;
                if(a > b) a = b;
                entityBeam.BreadthOfBeam = a;
                entityBeam.Breadth1 = b;
                entityBeam.Breadth2 = b;
            }

            // Cover settings are copied only for the H-type beam and only in full when
            // IsResistCover is set.
            if(this.frameStyle == FrameCreateStyles.BeamHType)
            {
                entityBeam.IsResistCover = this.panelStyle.IsResistCover;
                if(this.panelStyle.IsResistCover)
                {
                    entityBeam.ResistCoverShape = this.panelStyle.ResistCoverShape;
                    entityBeam.ResistCoverThickness = this.panelStyle.ResistThickness;
                    entityBeam.ResistCoverColor = this.panelDisplay.CoverColor;
                    entityBeam.ResistCoverWidth = this.panelDisplay.CoverWidth;
                    entityBeam.ResistCoverPattern = this.panelDisplay.CoverPattern;
                    entityBeam.ResistCoverPaint = this.panelDisplay.CoverPaint;
                }
            }

            // The label is rebuilt last, after every beam property is assigned.
            this.CreateRouteInfomationText(movePoint, this.entityBeam);
        }
    }
}
