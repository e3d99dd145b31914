/*
 * The command's user-interface side: it copies pen and resist-cover display values from an entity
 * picked with the spuit tool, switches the creation style, and writes the on-screen prompt.
 * SetDesignPanelValueType keeps frameStyle, the design panel's value type, the layer key and the
 * command ID in step, then rebuilds the layer defaults. SetOperationMessage builds the prompt from
 * frameStyle, the active input mode on panelStyle, selectPoint.Count and isSetBasePoint, so it
 * must run again whenever any of these change. RadioChanged clears all point-picking state before
 * refreshing the prompt, so a new input mode starts from its first step.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Commands.Architecture
{
    public partial class FrameCreate : Command
    {
        /// <summary>
        /// Handles an entity picked with the spuit button and copies its display design into
        /// panelDisplay. The work only happens for the "FrameCreate.Design" key while panelDisplay
        /// exists. There are two passes. The first copies the entity's own pen and resist-cover
        /// values. The second, which runs only when UseDisplayDesign is on, fills any value still
        /// zero from the entity's layer defaults. Afterwards the ribbon and drop-down are reopened
        /// and the spuit button is unchecked.
        /// </summary>
        public override void OnSpuitedEntity( string key, DbEntity entity )
        {
            if( key == "FrameCreate.Design" )
            {
                if( panelDisplay != null )
                {
                    // Zero the cover values first so that, for entities with no resist cover, the
                    // later "== 0" checks see empty values rather than what was there before.
                    if( panelDisplay.ShowResistCover == true )
                    {

                        panelDisplay.CoverColor = 0;
                        panelDisplay.CoverWidth = 0;
                        panelDisplay.CoverPattern = 0;

                    }

                    // sPoint records whether the picked entity is drawn in its single-line form.
                    // The layer fallback then takes LayerSinglePenWidth and LayerSinglePenPattern
                    // instead of the normal layer pen values.
                    bool sPoint = false;
                    // SingleLine is tested before FacilityEntity and before the generic Entity
                    // branch, so a matching entity takes only its single pen width and pattern.
                    if( entity is SingleLine )
                    {
                        SingleLine info = ( SingleLine )entity;

                        panelDisplay.Color = info.PenColor;
                        panelDisplay.Width = info.SinglePenWidth;
                        panelDisplay.Pattern = info.SinglePenPattern;
                        sPoint = true;
                        panelDisplay.SpuitButtonChecked = false;
                    }
                    else if( entity is FacilityEntity )
                    {
                        FacilityEntity info = ( FacilityEntity )entity;
                        panelDisplay.Color = info.PenColor;

                        // A facility entity uses its single pen only when it is shown as single in
                        // the current viewport. With no current viewport, it falls back to its
                        // normal pen width and pattern and sPoint stays false.
                        if( CurrentViewport != null && info.IsSingle( CurrentViewport.ID ) == true )
                        {
                            panelDisplay.Width = info.SinglePenWidth;
                            panelDisplay.Pattern = info.SinglePenPattern;
                            sPoint = true;
                        }
                        else
                        {
                            panelDisplay.Width = info.PenWidth;
                            panelDisplay.Pattern = info.PenPattern;
                        }
                        panelDisplay.SpuitButtonChecked = false;
                    }
                    else
                    {
                        // Only H-type beams carry resist-cover values here, and they are copied
                        // only while the style panel's resist-cover option is on. For any other
                        // entity, the cover values keep whatever they held after the reset above.
                        ABeam beam;
                        beam = entity as ABeam;
                        if( beam != null && beam.Type == ABeam.BeamType.H )
                        {
                            if( panelStyle.IsResistCover == true )
                            {
                                panelDisplay.CoverColor = beam.ResistCoverColor;
                                panelDisplay.CoverWidth = beam.ResistCoverWidth;
                                panelDisplay.CoverPattern = beam.ResistCoverPattern;
                                panelDisplay.CoverPaint = beam.ResistCoverPaint;
                            }
                        }

                        APillar pillar;
                        pillar = entity as APillar;
                        if( pillar != null )
                        {
                            // Both H-type and O-type pillars carry resist-cover values, under the
                            // same IsResistCover condition as beams.
                            if( pillar.Type == APillar.PillarType.H || pillar.Type == APillar.PillarType.O )
                            {
                                if( panelStyle.IsResistCover == true )
                                {
                                    panelDisplay.CoverColor = pillar.ResistCoverColor;
                                    panelDisplay.CoverWidth = pillar.ResistCoverWidth;
                                    panelDisplay.CoverPattern = pillar.ResistCoverPattern;
                                    panelDisplay.CoverPaint = pillar.ResistCoverPaint;
                                }
                            }
                        }


                        // The generic pen copy runs for every entity in this branch, beams and
                        // pillars included, after their cover values are taken.
                        Entity info;
                        info = entity as Entity;
                        if( info != null )
                        {
                            panelDisplay.Color = info.PenColor;
                            panelDisplay.Width = info.PenWidth;
                            panelDisplay.Pattern = info.PenPattern;
                            panelDisplay.SpuitButtonChecked = false;
                        }
                    }

                    //使用しない場合は取得しない
                    if( panelDisplay.UseDisplayDesign == true )
                    {
                        // Layer fallback: each value that is still zero after the first pass is
                        // taken from the entity's layer. For example, a SingleLine with
                        // SinglePenWidth 0 leaves Width at 0, sPoint is true, so Width becomes
                        // LayerSinglePenWidth.
                        Entity info;
                        info = entity as Entity;
                        if( info != null )
                        {
                            // Color falls back to the same LayerPenColor whether or not the entity
                            // is single-line; only width and pattern depend on sPoint.
                            if( panelDisplay.Color == 0 )
                            {
                                panelDisplay.Color = info.LayerPenColor;
                            }

                            if( panelDisplay.Width == 0 )
                            {
                                if( sPoint == false )
                                {
                                    panelDisplay.Width = info.LayerPenWidth;
                                }
                                else
                                {
                                    panelDisplay.Width = info.LayerSinglePenWidth;
                                }
                            }

                            if( panelDisplay.Pattern == 0 )
                            {
                                if( sPoint == false )
                                {
                                    panelDisplay.Pattern = info.LayerPenPattern;
                                }
                                else
                                {
                                    panelDisplay.Pattern = info.LayerSinglePenPattern;
                                }
                            }

                            // Cover fallback for H-type beams: color, width and pattern are set
                            // only when still zero. CoverPaint is always overwritten because it
                            // has no zero check.
                            ABeam beam;
                            beam = entity as ABeam;
                            if( beam != null && beam.Type == ABeam.BeamType.H )
                            {
                                if( panelStyle.IsResistCover == true )
                                {
                                    if( panelDisplay.CoverColor == 0 )
                                    {
                                        panelDisplay.CoverColor = beam.ResistCoverColor;
                                    }
                                    if( panelDisplay.CoverWidth == 0 )
                                    {
                                        panelDisplay.CoverWidth = beam.ResistCoverWidth;
                                    }
                                    if( panelDisplay.CoverPattern == 0 )
                                    {
                                        panelDisplay.CoverPattern = beam.ResistCoverPattern;
                                    }
                                    panelDisplay.CoverPaint = beam.ResistCoverPaint;
                                }
                            }


                            // The same cover fallback for H-type and O-type pillars, again gated
                            // on the style panel's resist-cover option.
                            APillar pillar;
                            pillar = entity as APillar;
                            if( pillar != null )
                            {
                                if( pillar.Type == APillar.PillarType.H || pillar.Type == APillar.PillarType.O )
                                {
                                    if( panelStyle.IsResistCover == true )
                                    {
                                        if( panelDisplay.CoverColor == 0 )
                                        {
                                            panelDisplay.CoverColor = pillar.ResistCoverColor;
                                        }
                                        if( panelDisplay.CoverWidth == 0 )
                                        {
                                            panelDisplay.CoverWidth = pillar.ResistCoverWidth;
                                        }
                                        if( panelDisplay.CoverPattern == 0 )
                                        {
                                            panelDisplay.CoverPattern = pillar.ResistCoverPattern;
                                        }
                                        panelDisplay.CoverPaint = pillar.ResistCoverPaint;
                                    }
                                }
                            }

                        }
                    }

                    // A non-negative startedRibbonSelectedIndex puts the ribbon back on the page
                    // it showed when the command started. A negative value leaves the ribbon where
                    // it is.
                    if( startedRibbonSelectedIndex >= 0 )
                    {
                        MainForm.RibbonSelectedIndex = startedRibbonSelectedIndex;
                    }
                    // Reopens the ribbon item form that hosts panelDisplay, then its drop-down, so
                    // the user sees the copied values straight away.
                    if( RibbonPage != null )
                    {
                        RibbonItem item = RibbonPage.GetRibbonItem( panelDisplay );
                        if( item != null )
                        {
                            item.ShowRibbonItemForm();
                        }
                    }
                    panelDisplay.ShowDropDown();
                }
            }
            // Clears the spuit button for every key, not only the design key handled above.
            panelDisplay.SpuitButtonChecked = false;
        }

        /// <summary>
        /// A cancelled spuit pick only unchecks the spuit button; the panel values are left
        /// unchanged.
        /// </summary>
        public override void OnCancelSpuitEntity( string key )
        {
            panelDisplay.SpuitButtonChecked = false;
        }

        /// <summary>
        /// When option settings change, the steel size list on the style panel is refreshed.
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            panelStyle.UpdateSteelSize();
        }

        /// <summary>
        /// Switches the creation style. It sets the design panel's value type, the layer key and
        /// the command ID for that style, then rebuilds the layer defaults and the resist-cover
        /// visibility. Call order matters: pending entity updates are cancelled and the panel
        /// parameters are handled before the style's layer is installed, and AcquireParameters runs
        /// last.
        /// </summary>
        public void SetDesignPanelValueType( FrameCreateStyles style )
        {
            // Cancels pending entity updates before frameStyle changes, so no update is applied
            // under the new style.
            CancelUpdateEntities();
            frameStyle = style;

            // UpdateParameters runs while ValueType still holds the previous style's value type,
            // before the switch below replaces it.
            panelDisplay.UpdateParameters();

            // A style not listed here leaves ValueType, layerName and ID as they were, and the
            // layer setup below then reuses the previous layer.
            switch( frameStyle )
            {
                case FrameCreateStyles.BeamCube:
                    panelDisplay.ValueType = DesignPanelValueType.Beam;
                    layerName = BeamLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.BeamCube";
                    break;
                case FrameCreateStyles.BeamArcType:
                    panelDisplay.ValueType = DesignPanelValueType.Beam;
                    layerName = BeamLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.BeamArcType";
                    break;
                // BeamHType has its own layer key, while BeamCube and BeamArcType share
                // BeamLayerInitialKey.
                case FrameCreateStyles.BeamHType:
                    panelDisplay.ValueType = DesignPanelValueType.Beam;
                    layerName = BeamHTypeLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.BeamHType";
                    break;

                case FrameCreateStyles.PillarCube:
                    panelDisplay.ValueType = DesignPanelValueType.Pillar;
                    layerName = PillarLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.PillarCube";

                    break;
                case FrameCreateStyles.PillarCylinder:
                    panelDisplay.ValueType = DesignPanelValueType.Pillar;
                    layerName = PillarLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.PillarCylinder";

                    break;
                case FrameCreateStyles.PillarHType:
                    panelDisplay.ValueType = DesignPanelValueType.Pillar;
                    layerName = PillarHTypeLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.PillarHType";
                    break;
                // PillarOType uses the same layer key as PillarHType, so both styles share one
                // layer's initial settings.
                case FrameCreateStyles.PillarOType:
                    panelDisplay.ValueType = DesignPanelValueType.Pillar;
                    layerName = PillarHTypeLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.PillarOType";
                    break;

                case FrameCreateStyles.WallNormal:
                    panelDisplay.ValueType = DesignPanelValueType.Wall;
                    layerName = WallLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.WallNormal";

                    break;
                case FrameCreateStyles.WallArcType:
                    panelDisplay.ValueType = DesignPanelValueType.Wall;
                    layerName = WallLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.WallArcType";

                    break;

                case FrameCreateStyles.Floor:
                    panelDisplay.ValueType = DesignPanelValueType.Floor;
                    layerName = FloorLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.Floor";

                    break;
                case FrameCreateStyles.Ceiling:
                    panelDisplay.ValueType = DesignPanelValueType.Ceiling;
                    layerName = CeilingLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.Ceiling";

                    break;
                case FrameCreateStyles.Roof:
                    panelDisplay.ValueType = DesignPanelValueType.Roof;
                    layerName = RoofLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.Roof";

                    break;

                case FrameCreateStyles.FootingCube:
                    panelDisplay.ValueType = DesignPanelValueType.Footing;
                    layerName = FootingLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.FootingCube";

                    break;
                case FrameCreateStyles.FootingCubeLean:
                    panelDisplay.ValueType = DesignPanelValueType.Footing;
                    layerName = FootingLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.FootingCubeLean";

                    break;
                // All three footing styles share FootingLayerInitialKey; only the value type and
                // the command ID tell them apart.
                case FrameCreateStyles.FootingHType:
                    panelDisplay.ValueType = DesignPanelValueType.Footing;
                    layerName = FootingLayerInitialKey;
                    ID = "Cmd.Architecture.FrameCreate.FootingHType";

                    break;

            }

            // Beam styles get a default layer width of 3 and every other value type gets 1. This
            // width is passed to SetDefaultLayerInfo.
            int width;
            if( panelDisplay.ValueType == DesignPanelValueType.Beam )
            {
                width = 3;
            }
            else
            {
                width = 1;
            }

            // Registers the default layer settings for layerName before SetLayerInitial applies
            // the layer, so a layer without stored settings starts from these values.
            SetDefaultLayerInfo( layerName, ( byte )171, ( byte )1, width );
            SetLayerInitial( layerName );

            bool initBool;
            // Only BeamHType, PillarHType and PillarOType show the resist-cover controls. These
            // are the same styles that ResistCoverChanged handles.
            switch( frameStyle )
            {
                case FrameCreateStyles.BeamHType:
                case FrameCreateStyles.PillarHType:
                case FrameCreateStyles.PillarOType:
                    initBool = true;
                    break;
                default:
                    initBool = false;
                    break;
            }
            panelDisplay.ShowResistCover = initBool;

            // Reads the panel parameters after the new value type, layer and cover visibility are
            // all in place.
            panelDisplay.AcquireParameters();
        }

        /// <summary>
        /// Sets OperationMessage for the current style, input mode and progress. The item name and
        /// the two dimension phrases are chosen first. A chain of mode tests is then checked in
        /// order, and the first that matches picks the prompt text by selectPoint.Count. If no test
        /// matches, or the count has no case, the previous message stays.
        /// </summary>
        public void SetOperationMessage()
        {
            // These defaults serve the three beam styles, which have no branch of their own below.
            string itemName = "Beam";
            string lengthMessage = "Length of beam";
            string widthMessage = "Width of the beam";

            if( frameStyle == FrameCreateStyles.PillarCube )
            {
                itemName = "Column";
                lengthMessage = "Width of column";
                widthMessage = "Length of column";
            }
            else if( frameStyle == FrameCreateStyles.PillarCylinder )
            {
                itemName = "Column";
                // A cylinder has one dimension, so both phrases use the diameter text.
                string diameterText = "Diameter of column";
                lengthMessage = diameterText;
                widthMessage = diameterText;
            }
            else if( frameStyle == FrameCreateStyles.PillarHType )
            {
                itemName = "Column";
                lengthMessage = "Width of column";
                widthMessage = "Length of column";
            }
            else if( frameStyle == FrameCreateStyles.PillarOType )
            {
                itemName = "Column";
                lengthMessage = "Width of column";
                widthMessage = "Length of column";
            }
            else if( frameStyle == FrameCreateStyles.WallNormal )
            {
                itemName = "Wall";
                lengthMessage = "Width of wall";
                widthMessage = "Length of wall";
            }
            else if( frameStyle == FrameCreateStyles.WallArcType )
            {
                itemName = "Wall";
                lengthMessage = "Width of wall";
                widthMessage = "Length of wall";
            }
            else if( frameStyle == FrameCreateStyles.Floor )
            {
                itemName = "Floor";
                lengthMessage = "Width of floor";
                widthMessage = "Length of floor";
            }
            else if( frameStyle == FrameCreateStyles.Ceiling )
            {
                itemName = "Ceiling";
                lengthMessage = "Width of ceiling";
                widthMessage = "Length of ceiling";
            }
            else if( frameStyle == FrameCreateStyles.Roof )
            {
                itemName = "Roof";
                lengthMessage = "Width of roof";
                widthMessage = "Vertical width of roof";
            }
            else if( frameStyle == FrameCreateStyles.FootingCube ||
                     frameStyle == FrameCreateStyles.FootingCubeLean ||
                     frameStyle == FrameCreateStyles.FootingHType )
            {
                itemName = "Footing";
                lengthMessage = "Width of footing";
                widthMessage = "Vertical width of footing";
            }

            // Four-side mode takes four clicks. Counts 0 to 3 each have a prompt, and any higher
            // count keeps the last message. BeamArcType, WallArcType and PillarCylinder are not
            // listed, so they never reach this branch.
            if( ( frameStyle == FrameCreateStyles.PillarCube && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.PillarHType && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.PillarOType && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.BeamCube && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.BeamHType && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.WallNormal && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.Floor && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.Ceiling && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.Roof && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.FootingCube && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.FootingCubeLean && IsFourSideMode() == true ) ||
                ( frameStyle == FrameCreateStyles.FootingHType && IsFourSideMode() == true ) )
            {
                // With no points picked yet, the prompt asks for the start of the four-sided
                // outline.
                if( selectPoint.Count == 0 )
                {

                    OperationMessage = string.Format( " Specify 4 positions becoming four sides of {0}. " +
                                                      " As first point, " +
                                                      " specify position to start drawing {0}.  " +
                                                      "(cannot specify from section view) ", itemName );

                }
                else
                    if( selectPoint.Count == 1 )
                {
                    // After the first point, the second point sets the length phrase; for example,
                    // "Width of column" for PillarCube.
                    OperationMessage = string.Format( " Specifies {0} by 2nd point ", lengthMessage );
                }
                else
                        if( selectPoint.Count == 2 )
                {
                    OperationMessage = string.Format( " Specifies {0} by 3rd point ", widthMessage );
                }
                else
                            if( selectPoint.Count == 3 )
                {
                    OperationMessage = string.Format( " Specify 4 positions becoming four sides of {0}. " +
                                                      " As first point,  specify position to start drawing {0}.  " +
                                                      "(cannot specify from section view) ",
                                                     widthMessage, lengthMessage );
                }
            }
            else
                if( ( frameStyle == FrameCreateStyles.PillarCube && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.PillarHType && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.PillarOType && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.BeamCube && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.BeamHType && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.WallNormal && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.Floor && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.Ceiling && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.Roof && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.FootingCube && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.FootingCubeLean && IsOpposingCornerMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.FootingHType && IsOpposingCornerMode() == true ) )
            {

                // Opposing-corner mode needs two diagonal points; counts of 2 or more keep the
                // previous message.
                if( selectPoint.Count == 0 )
                {
                    OperationMessage =
                        string.Format( " Specify 2 positions becoming opposite angle point of {0}.  Specify " +
                                       "rectangular top viewing from floor plan.  (cannot specify from section view)",
                                       itemName );
                }
                else
                            if( selectPoint.Count == 1 )
                {
                    OperationMessage = "Specify other top equal to diagonal";
                }
            }
            else
                if( ( frameStyle == FrameCreateStyles.PillarCylinder && IsCenterAndRadiusMode() == true ) )
            {

                // The cylinder's center-and-radius mode (RadioType 0) uses the same two-point
                // diagonal prompts as opposing-corner mode.
                if( selectPoint.Count == 0 )
                {
                    OperationMessage =
                        string.Format( " Specify 2 positions becoming opposite angle point of {0}.  Specify " +
                                       "rectangular top viewing from floor plan.  (cannot specify from section view)",
                                       itemName );
                }
                else
                            if( selectPoint.Count == 1 )
                {
                    OperationMessage = "Specify other top equal to diagonal";
                }
            }
            else
                if( ( frameStyle == FrameCreateStyles.BeamCube && IsEdgeMode() == true ) ||
                    ( frameStyle == FrameCreateStyles.BeamHType && ( IsEdgeMode() == true || IsEdgeSizeMode() == true ) ) ||
                    ( frameStyle == FrameCreateStyles.WallNormal && IsEdgeMode() == true ) )
            {


                // Edge mode takes both ends of a line. The first prompt appears only while no
                // point is picked and no base point is kept from a previous segment.
                if( selectPoint.Count == 0 && isSetBasePoint == false )
                {
                    OperationMessage =
                        string.Format( " Specify 2 positions becoming both ends of {0}. " +
                                       "As First point specify position to start drawing {0} ", itemName );
                }
                else
                            if( selectPoint.Count <= 1 )
                {
                    // Reached when at most one point is picked. For example, with a count of 0 and
                    // isSetBasePoint true, the kept base point already counts as the start, so
                    // this second-point prompt is shown. Counts of 2 or more leave the message
                    // unchanged.
                    OperationMessage =
                        string.Format( " Specifies {0} by 2nd point.  " +
                                       "Please specify by [alignment] of ribbon which side of appointment " +
                                       "line {1} is drawn ",
                                       lengthMessage, itemName );
                }


            }
            else
                    if( ( frameStyle == FrameCreateStyles.BeamCube && IsContinuouslyEdgeMode() == true ) ||
                        ( frameStyle == FrameCreateStyles.BeamHType && ( IsContinuouslyEdgeMode() == true || IsContinuouslyEdgeSizeMode() == true ) ) ||
                        ( frameStyle == FrameCreateStyles.WallNormal && IsContinuouslyEdgeMode() == true ) )
            {
                // Continuous-edge modes follow the same first-point rule as edge mode. Later
                // prompts describe segments that go on from the previous end.
                if( selectPoint.Count == 0 && isSetBasePoint == false )
                {
                    OperationMessage =
                        string.Format( " Specify 2 positions becoming both ends of {0}. " +
                                       "As First point specify position to start drawing {0} ", itemName );
                }
                else
                    if( selectPoint.Count <= 1 )
                {
                    // The continuous prompt is used for counts of 0 (with a base point kept) and
                    // 1, as each new point extends the run.
                    OperationMessage =
                        string.Format( " Points after the second specify {0} and place continuously. " +
                                       "Please specify line which draw {1} with [Alignment] on the ribbon.",
                                       lengthMessage, itemName );
                }
            }
            else
                        if( ( frameStyle == FrameCreateStyles.PillarCube && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.PillarCylinder && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.PillarHType && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.PillarOType && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.Floor && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.Ceiling && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.Roof && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.FootingCube && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.FootingCubeLean && IsOnePointMode() == true ) ||
                            ( frameStyle == FrameCreateStyles.FootingHType && IsOnePointMode() == true ) )
            {
                // One-point mode places the item with a single click. The ribbon's standard
                // position decides which part of the item lands on that point.
                OperationMessage =
                    string.Format( " Specify position to place {0}. " +
                                   " Position that is specified by [standard position] of ribbon becomes standard ",
                                   itemName );
            }
            else
                            if( ( frameStyle == FrameCreateStyles.Floor && IsMultiPointMode() == true ) ||
                                ( frameStyle == FrameCreateStyles.Ceiling && IsMultiPointMode() == true ) ||
                                ( frameStyle == FrameCreateStyles.Roof && IsMultiPointMode() == true ) )
            {
                // Multi-point mode, available to floor, ceiling and roof, asks for the next
                // endpoint whatever the point count.
                OperationMessage =
                    string.Format( " Specify position becoming endpoint of {0}. ", itemName );
            }
            else
                                if( frameStyle == FrameCreateStyles.WallArcType ||
                                    frameStyle == FrameCreateStyles.BeamArcType )
            {
                // Arc styles are tested last. Edge-and-offset (RadioType 2) is checked before edge
                // mode, so it wins if both report true. Its third point sets the gap of the arc.
                if( IsEdgeAndOffsetMode() == true )
                {
                    if( selectPoint.Count == 0 )
                    {

                        OperationMessage =
                            string.Format( " Specify 2 positions becoming both ends of {0}. " +
                                           "As First point specify position to start drawing {0} ", itemName );
                    }
                    else
                                    if( selectPoint.Count == 1 )
                    {
                        OperationMessage =
                            string.Format( " Specifies {0} by 2nd point.  Please specify by [alignment] " +
                                           "of ribbon which side of appointment line {1} is drawn ",
                                           lengthMessage, itemName );

                    }
                    else
                                    if( selectPoint.Count == 2 )
                    {
                        OperationMessage = "Specifies third point for quantity of gap of arc.";
                    }
                }
                else
                    if( IsEdgeMode() == true )
                {
                    // Edge mode for arc styles stops after two prompts; a count of 2 keeps the
                    // previous message.
                    if( selectPoint.Count == 0 )
                    {

                        OperationMessage =
                            string.Format( " Specify 2 positions becoming both ends of {0}. " +
                                           "As First point specify position to start drawing {0} ", itemName );
                    }
                    else
                                    if( selectPoint.Count == 1 )
                    {
                        OperationMessage =
                            string.Format( " Specifies {0} by 2nd point.  Please specify by [alignment] " +
                                           "of ribbon which side of appointment line {1} is drawn ",
                                           lengthMessage, itemName );
                    }
                }
                else
                {
                    // Any other mode on an arc style takes center, start and end in that order. A
                    // count above 2 keeps the last prompt.
                    switch( selectPoint.Count )
                    {
                        case 0:
                            OperationMessage =
                                string.Format( " Specify center point of {0} ", itemName );
                            break;
                        case 1:
                            OperationMessage =
                                string.Format( " Specify start point of {0} ", itemName );
                            break;
                        case 2:
                            OperationMessage =
                                string.Format( " Specify end point of {0} ", itemName );
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The mode queries below are what SetOperationMessage and RadioChanged use. Some delegate
        /// to the style panel; the others compare panelStyle.RadioType with a fixed value.
        /// </summary>
        public bool IsOpposingCornerMode()
        {
            return panelStyle.IsOpposingCornerMode();
        }

        /// <summary>
        /// True when RadioType is 0; for PillarCylinder, SetOperationMessage treats this as
        /// center-and-radius input.
        /// </summary>
        public bool IsCenterAndRadiusMode()
        {
            return ( panelStyle.RadioType == 0 );
        }

        /// <summary>
        /// Tests the same RadioType value, 0, as IsCenterAndRadiusMode, so both report the same
        /// mode.
        /// </summary>
        public bool IsCenterAndSEPointMode()
        {
            return ( panelStyle.RadioType == 0 );
        }

        public bool IsEdgeMode()
        {
            return panelStyle.IsEdgeMode();
        }

        public bool IsContinuouslyEdgeMode()
        {
            return panelStyle.IsContinuouslyEdgeMode();
        }

        public bool IsEdgeSizeMode()
        {
            return panelStyle.IsEdgeSizeMode();
        }

        public bool IsContinuouslyEdgeSizeMode()
        {
            return panelStyle.IsContinuouslyEdgeSizeMode();
        }

        /// <summary>
        /// RadioType 1 marks single-click placement. RadioChanged switches selectPoint to
        /// world-point picking for this mode.
        /// </summary>
        public bool IsOnePointMode()
        {
            return ( panelStyle.RadioType == 1 );
        }

        public bool IsFourSideMode()
        {
            return panelStyle.IsFourSideMode();
        }

        /// <summary>
        /// RadioType 2 selects the three-point edge-and-offset input for arc styles.
        /// </summary>
        public bool IsEdgeAndOffsetMode()
        {
            return ( panelStyle.RadioType == 2 );
        }

        /// <summary>
        /// RadioType 3 selects the endpoint-by-endpoint input used by floor, ceiling and roof.
        /// </summary>
        public bool IsMultiPointMode()
        {
            return ( panelStyle.RadioType == 3 );
        }

        /// <summary>
        /// Runs when the input-mode radio selection changes. It throws away every picked point,
        /// every kept base point and every rubber-band preview, then refreshes the prompt and the
        /// picking mode for the new input.
        /// </summary>
        private void RadioChanged( object sender, EventArgs e )
        {
            // The point list is cleared and its base point reset first, so selectPoint.Count is 0
            // when the prompt is rebuilt below.
            selectPoint.Clear();
            selectPoint.SetBasePoint();

            keepBasePoints.Clear();
            keepIDs.Clear();
            // Clearing isSetBasePoint along with keepBasePoints makes edge modes show their
            // first-point prompt again rather than the continuation prompt.
            isSetBasePoint = false;
            // Makes selectPoint the active selection item again, in case another selection item
            // was in use.
            SelectItem = selectPoint;
            rubberItem.Clear();

            SetEntityNullptr();

            // Must come after the resets above, because the prompt depends on selectPoint.Count
            // and isSetBasePoint.
            SetOperationMessage();

            // World-point picking is turned on only for one-point placement styles, the same set
            // that SetOperationMessage gives the one-point prompt. It is turned off for every
            // other combination.
            if( ( frameStyle == FrameCreateStyles.PillarCube && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.PillarCylinder && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.PillarHType && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.PillarOType && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.Floor && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.Ceiling && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.Roof && IsOnePointMode() == true ) ||

                 ( frameStyle == FrameCreateStyles.FootingCube && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.FootingCubeLean && IsOnePointMode() == true ) ||
                 ( frameStyle == FrameCreateStyles.FootingHType && IsOnePointMode() == true ) )
            {
                selectPoint.PointOnWorldMode = true;
            }
            else
            {
                selectPoint.PointOnWorldMode = false;
            }

        }

        /// <summary>
        /// Keeps the display panel's resist-cover controls enabled only when the style-specific
        /// sub-panel has resist cover turned on. Styles other than the three cases below leave
        /// EnabledResistCover unchanged.
        /// </summary>
        private void ResistCoverChanged( object sender, EventArgs e )
        {
            switch( frameStyle )
            {
                case FrameCreateStyles.BeamHType:
                    panelDisplay.EnabledResistCover = panelStyle.beamHTypeCreatePanel.IsResistCover;
                    break;
                case FrameCreateStyles.PillarHType:
                    panelDisplay.EnabledResistCover = panelStyle.pillarHTypeCreatePanel.IsResistCover;
                    break;
                case FrameCreateStyles.PillarOType:
                    panelDisplay.EnabledResistCover = panelStyle.pillarOTypeCreatePanel.IsResistCover;
                    break;
            }
        }

    }
}
