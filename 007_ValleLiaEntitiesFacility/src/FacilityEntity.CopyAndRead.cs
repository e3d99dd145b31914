/*
 * Supplies FacilityEntity's display-related overrides and the two ways it takes on state from
 * elsewhere. The overrides cover the hidden category, the tooltip text, the 2D export sort
 * numbers, the selection bar and the interference filter. Copy takes facility fields from another
 * FacilityEntity, and Read loads the same fields by key from a DictionaryReader. Both run the base
 * implementation first, so base state is in place before facility fields are set. Copy empties and
 * refills most viewport collections and clones or rebuilds settings objects. Read rebuilds
 * collections from presence flags and counts, and it keeps fallbacks such as deriving the CG color
 * from the pen color and reading one legacy subscript item when no subscript count is stored.
 */
namespace ValleLia.Entities.Facility;

using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using static ValleLia.Tools.HiddenStates;

public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,  IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
{
    /// <summary>
    /// Starts from the base category and refines it in two stages. First, a SingleModel category is
    /// replaced by the category registered for OriginEntityTypeName in the application's entity
    /// infos, but only when that entry is non-null. Then Wire becomes SingleWire and Duct becomes
    /// SingleDuct when IsSingle() is true. Because the lookup runs first, a type whose registered
    /// category is Wire or Duct still gets the single-line refinement.
    /// </summary>
    public override ValleLia.Tools.HiddenStates.CategoryTypes HiddenCategoryType
    {
        get
        {
            ValleLia.Tools.HiddenStates.CategoryTypes retCategoryType = base.HiddenCategoryType;

            if( retCategoryType == CategoryTypes.SingleModel )
            {
                ValleLia.Tools.EntityInfo tmpEntityInfo = ValleLia.Application.EntityInfos[OriginEntityTypeName];

                if( tmpEntityInfo != null )
                {
                    retCategoryType = tmpEntityInfo.HiddenCategoryType;
                }
            }

            // Any category other than Wire or Duct passes through this step unchanged.
            if( retCategoryType == CategoryTypes.Wire )
            {                if( this.IsSingle() )
                {
                    retCategoryType = CategoryTypes.SingleWire;
                }
            }
            else if( retCategoryType == CategoryTypes.Duct )
            {                CategoryTypes tmpCategoryType = retCategoryType;

                // The temporary keeps the Duct value when the entity is not single, so the final
                // assignment leaves retCategoryType as Duct in that case.
                if( this.IsSingle() )
                {
                    tmpCategoryType = CategoryTypes.SingleDuct;
                }

                retCategoryType = tmpCategoryType;
            }

            return retCategoryType;
        }
    }

    /// <summary>
    /// Builds the tooltip by appending pieces in a fixed order: the parts code line, then floor and
    /// height text, then extra and fabrication text, then extended debug text. Each piece is
    /// skipped when its condition fails, so the result can be an empty string.
    /// </summary>
    public override string ToolTipMessage
    {
        get
        {
            string toolTipText = "";

            if( this.EnablePartsCode )
            {
                string partsCode = "";

                // Parts code and sub code are joined with a hyphen, so a code of "A1" and a sub
                // code of "2" give "A1-2". The hyphen is added whenever the sub code is non-empty,
                // so a sub code alone gives "-2".
                if( !( string.IsNullOrEmpty(this.PartsCode) ) )
                {
                    partsCode = partsCode + this.PartsCode;
                }

                if( !( string.IsNullOrEmpty(this.PartsSubCode) ) )
                {
                    string spChr = "-";
                    partsCode = partsCode + spChr + this.PartsSubCode;
                }

                // The newline is added only when some code text exists, so an entity with neither
                // code does not start the tooltip with a blank line.
                if( !( string.IsNullOrEmpty(partsCode) ) )
                {
                    toolTipText = toolTipText + partsCode + "\n";
                }
            }

            // Floor and height text appear whenever plan mode is off; in plan mode they appear
            // only for electric entities.
            if( ! ValleLia.Application.PlanMode || this.IsElectric() )
            {
                string baseFloorColumnPropertyKey = "Route.BaseFloorName";
                ValleLia.Tools.PropertyInfo tmpPropertyInfo = ValleLia.Application.PropertyInfos[baseFloorColumnPropertyKey];
                // No separator is inserted here between the floor text and the height text that
                // follows it.
                toolTipText = toolTipText + this.GetPropertyText(tmpPropertyInfo);

                string heightColumnPropertyKey = "Route.Height";
                tmpPropertyInfo = ValleLia.Application.PropertyInfos[heightColumnPropertyKey];
                // The "mm" suffix is removed so the height text can be parsed as a number and
                // shown with an explicit sign.
                string strHeight = this.GetPropertyText(tmpPropertyInfo).Replace("mm", "");

                // A non-negative height gets a leading plus sign, while a negative one already
                // carries its minus. For example, "1200mm" becomes "+1200" and "-300mm" becomes
                // "-300". Zero counts as non-negative, so "0mm" shows as "+0".
                if( 0 <= ValleLia.Math.StringConvert.ToDouble(strHeight) )
                {
                    toolTipText = toolTipText + "+" + strHeight;
                }
                else
                {
                    toolTipText = toolTipText + strHeight;
                }

                toolTipText = toolTipText + GetAddToolTipMessage();

                toolTipText = toolTipText + GetFabricateToolTipText();
            }

            // Extended information is appended whenever the parts option enables it, independent
            // of plan mode and of the electric check.
            if ( ValleLia.Application.PartsOptionSettings.ExtendedInfoToolTip )
            {
                toolTipText = toolTipText + GetDebugToolTipMessage();
            }

            // Keeps this entity reachable until the tooltip text has been fully built.
            GC.KeepAlive(this);

            return toolTipText;
        }
    }

    /// <summary>
    /// Uses a fixed number instead of the base value: 5 for symbol entities and 3 for all others,
    /// so symbols get the higher sort number in 2D export.
    /// </summary>
    public override int SortNoForExport2D
    {
        get
        {
            int sortNo;

            if ( !this.IsSymbol )
            {
                sortNo = 3;
            }
            else
            {
                sortNo = 5;
            }

            return sortNo;
        }
    }

    /// <summary>
    /// Starts from the base paint sort number and, for emergency lighting or speakers, recomputes
    /// it from the range paint mode. The result is 1 if the base number is already 1 or the range
    /// is painted as Modeling. Otherwise it is 2 if the base is 2 or the range is painted as
    /// Material, and otherwise -1. For example, a base of 2 with a Modeling range gives 1, because
    /// the first test accepts either condition. Entities that are neither keep the base number.
    /// </summary>
    public override int PaintSortNoForExport2D
    {
        get
        {
            int sortNo = base.PaintSortNoForExport2D;
            
            // Emergency lighting is tested before the speaker check, so an entity that is both is
            // ranked only by its emergency lighting range paint.
            if ( this.IsEmergencyLighting )
            {
                ValleLia.Drawing.PaintFlags emergencyLightingRangePaint = this.EmergencyLightingRangePaint;

                if( sortNo == 1 || emergencyLightingRangePaint == PaintFlags.Modeling )
                {
                    sortNo = 1;
                }
                else if( sortNo == 2 || emergencyLightingRangePaint == PaintFlags.Material )
                {
                  sortNo = 2;
                }
                else
                {
                    sortNo = -1;
                }
            }
            else if ( this.IsSpeaker() )
            {
                ValleLia.Drawing.PaintFlags speakerRangeCirclePaint = this.SpeakerRangeCirclePaint;

                if( sortNo == 1 || speakerRangeCirclePaint == PaintFlags.Modeling )
                {
                    sortNo = 1;
                }
                else if( sortNo == 2 || speakerRangeCirclePaint == PaintFlags.Material )
                {
                    sortNo = 2;
                }
                else
                {
                    sortNo = -1;
                }
            }

            return sortNo;
        }
    }

    /// <summary>
    /// Every facility entity reports the material design selection bar, regardless of its state.
    /// </summary>
    public override ValleLia.Tools.SelectBarType SelectBarType
    {
        get
        {
            return ValleLia.Tools.SelectBarType.MaterialDesign;
        }
    }

    /// <summary>
    /// Only a base category of 0 on a machine entity is reconsidered; any other base value is
    /// returned as is. Such a machine gets 0 when its IFC 2x3 entity info says not to output the
    /// CEQ property set, or when its layer division equals the building division. In all other
    /// cases it gets Equipment.
    /// </summary>
    public override ValleLia.Drawing.InterferenceFilterCategory InterferenceFilterCategory
    {
        get
        {
            ValleLia.Drawing.InterferenceFilterCategory tmpInterferenceFilterCategory = base.InterferenceFilterCategory;

            if ( tmpInterferenceFilterCategory == 0  && this.IsMachine() )
            {
                ValleLia.Tools.IfcEntityInfo ifcEntityInfo;
                // The IFC class ID and the info dictionary both use the IFC2x3 schema. When there
                // is no IFC information or no matching entity info, the decision falls through to
                // the layer division check.
                IfcInformation ifcInformation = this.GetIfcInformation();

                if ( ifcInformation != null )
                {
                    ifcEntityInfo = ValleLia.Application.IfcEntityInfosDic[ValleLia.Tools.IfcSchemaVersionInfo.Versions.IFC2x3].GetIfcEntityInfo(ifcInformation.get_EntityClassID(ValleLia.Tools.IfcSchemaVersionInfo.Versions.IFC2x3));

                    if ( ifcEntityInfo != null && !ifcEntityInfo.IsOutputPsetCEQ )
                    {
                        GC.KeepAlive(this);
                        return 0;
                    }
                }
                // FilterがObject以外となるケース

                string baseDivisionName = "建築";   // Building

                // This is an exact string comparison of LayerDivision against the division name
                // above.
                if( this.LayerDivision == baseDivisionName )
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else
                {
                    return ValleLia.Drawing.InterferenceFilterCategory.Equipment;  
                }
            }

            return tmpInterferenceFilterCategory;
        }
    }

    /// <summary>
    /// Runs the base copy first, then takes facility state only when the source is itself a
    /// FacilityEntity; any other DbEntity leaves the facility fields as they were. Plain value
    /// fields are assigned directly. Viewport lists and dictionaries are emptied and refilled from
    /// the source. Settings objects are taken through Clone, or through Copy into a fresh instance,
    /// and become null when the source has none.
    /// </summary>
    public override void Copy(DbEntity sourceEntity)
    {
        base.Copy(sourceEntity);

        FacilityEntity source_FacilityEntity = sourceEntity as FacilityEntity;

        if( source_FacilityEntity != null )
        {
            this.penColor = source_FacilityEntity.penColor;
            this.penWidth = source_FacilityEntity.penWidth;
            this.penPattern = source_FacilityEntity.penPattern;

            this.singlePenWidth = source_FacilityEntity.singlePenWidth;
            this.singlePenPattern = source_FacilityEntity.singlePenPattern;

            this.cgColor = source_FacilityEntity.cgColor;
            this.containerID = source_FacilityEntity.containerID;

            this.purposeID = source_FacilityEntity.purposeID;
            this.single = source_FacilityEntity.single;
            this.flowVolume = source_FacilityEntity.flowVolume;
            this.airVolume = source_FacilityEntity.airVolume;

            this.flowVolumeDistribution = source_FacilityEntity.flowVolumeDistribution;
            this.flowVolumeInput = source_FacilityEntity.flowVolumeInput;
            this.airVolumeInput = source_FacilityEntity.airVolumeInput;
            this.autoDistributeCalcVolume = source_FacilityEntity.autoDistributeCalcVolume;
            this.reverseFlowDirectionDisplay = source_FacilityEntity.reverseFlowDirectionDisplay;
            this.viewportName = source_FacilityEntity.viewportName;

            // When the source array is null, this field also becomes null.
            string[] sourcesharedViewportNames = source_FacilityEntity.sharedViewportNames;

            if ( sourcesharedViewportNames != null )
            {
                this.sharedViewportNames = sourcesharedViewportNames;
            }
            else
            {
                this.sharedViewportNames = null;
            }

            this.singleScaleX = source_FacilityEntity.singleScaleX;
            this.singleScaleY = source_FacilityEntity.singleScaleY;
            this.singleScaleZ = source_FacilityEntity.singleScaleZ;

            this.designSymbolPartsID = source_FacilityEntity.designSymbolPartsID;
            this.designSymbolPartsRevID = source_FacilityEntity.designSymbolPartsRevID;

            // The target list is reused when it exists and created when null, then cleared, so
            // afterwards it holds exactly the source IDs in the same order. A null source list
            // yields an empty list here, whereas Read stores null when the list flag is absent.
            List<uint> sourceViewportIDs = source_FacilityEntity.viewportIDs;

            if ( this.viewportIDs == null )
            {
                this.viewportIDs = new List<uint>();
            }

            this.viewportIDs.Clear();

            if ( sourceViewportIDs != null )
            {
                foreach ( uint sourceviewportID in sourceViewportIDs )
                {
                    this.viewportIDs.Add(sourceviewportID);
                }
            }

            // Hidden-viewport IDs follow the same reuse, clear and refill steps, so a null source
            // again leaves an empty list rather than null.
            if ( this.hideViewportIDs == null )
            {
                this.hideViewportIDs = new List<uint>();
            }

            this.hideViewportIDs.Clear();

            List<uint> sourceHideViewportIDs = source_FacilityEntity.hideViewportIDs;

            if ( sourceHideViewportIDs != null )
            {
                foreach ( uint sourceHideviewportID in sourceHideViewportIDs )
                {
                    this.hideViewportIDs.Add(sourceHideviewportID);
                }
            }

            // Insulation display viewport IDs use the same pattern as the two lists above.
            if ( this.insulationDispViewportIDs == null )
            {
                this.insulationDispViewportIDs = new List<uint>();
            }
            
            this.insulationDispViewportIDs.Clear();

            List<uint> sourceInsulationDispViewportIDs = source_FacilityEntity.insulationDispViewportIDs;

            if ( sourceInsulationDispViewportIDs != null )
            {
                foreach ( uint sourceInsulationDispViewportID in sourceInsulationDispViewportIDs )
                {
                    this.insulationDispViewportIDs.Add(sourceInsulationDispViewportID);
                }
            }

            // Per-viewport scales are rebuilt with Add after the Clear. The source keys come from
            // a dictionary and are therefore distinct, so Add cannot meet a duplicate here.
            if ( this.singleScales == null )
            {
                this.singleScales = new Dictionary<uint, double>();
            }

            this.singleScales.Clear();

            if ( source_FacilityEntity.singleScales != null )
            {
                foreach ( uint scaleViewportID in source_FacilityEntity.singleScales.Keys )
                {
                    this.singleScales.Add(scaleViewportID, source_FacilityEntity.singleScales[scaleViewportID]);
                }
            }

            // The general single scale and the three vertical scales are copied as they stand,
            // without the fallback to the general scale that Read applies.
            this.singleScale = source_FacilityEntity.singleScale;
            this.singleScaleVerticalPipe = source_FacilityEntity.singleScaleVerticalPipe;
            this.singleScaleVerticalDuctW = source_FacilityEntity.singleScaleVerticalDuctW;
            this.singleScaleVerticalDuctH = source_FacilityEntity.singleScaleVerticalDuctH;

            // Per-viewport hide flags are rebuilt the same way as the scales, but written through
            // the indexer.
            if ( this.singleHides == null )
            {
                this.singleHides = new Dictionary<uint, bool>();
            }

            this.singleHides.Clear();

            if ( source_FacilityEntity.singleHides != null )
            {
                foreach ( uint hideViewportID in source_FacilityEntity.singleHides.Keys )
                {
                    this.singleHides[hideViewportID] = source_FacilityEntity.singleHides[hideViewportID];
                }
            }

            // Flange types are reset to null and rebuilt only when this entity's
            // EnablePropertyFlangeType is true and the source has a dictionary. Copying into an
            // entity without that property therefore leaves no flange settings, even if the source
            // had some.
            this.flangeTypes = null;

            if ( this.EnablePropertyFlangeType && source_FacilityEntity.flangeTypes != null )
            {
                this.flangeTypes = new Dictionary<uint, FlangeTypeFlag>();

                foreach ( uint flangeViewportID in source_FacilityEntity.flangeTypes.Keys )
                {
                    this.flangeTypes[flangeViewportID] = source_FacilityEntity.flangeTypes[flangeViewportID];
                }
            }

            // Display levels follow the same rule, gated by EnablePropertyDisplayLevel on this
            // entity.
            this.displayLevels = null;

            if ( this.EnablePropertyDisplayLevel && source_FacilityEntity.displayLevels != null )
            {
                this.displayLevels = new Dictionary<uint, DisplayLevelFlag>();

                foreach ( uint displayLevelViewportID in source_FacilityEntity.displayLevels.Keys )
                {
                    this.displayLevels[displayLevelViewportID] = source_FacilityEntity.displayLevels[displayLevelViewportID];
                }
            }

            this.isSymbolSubScriptOldCompatibleMode = source_FacilityEntity.isSymbolSubScriptOldCompatibleMode;
            this.symbolSubscriptStandardScale = source_FacilityEntity.symbolSubscriptStandardScale;

            // Existing subscript items are discarded and replaced with clones of the source's
            // items, in the same order.
            this.symbolSubScriptItems.Clear();

            foreach ( SymbolSubScriptItem symbolSubScriptItem in source_FacilityEntity.symbolSubScriptItems )
            {
                this.symbolSubScriptItems.Add(symbolSubScriptItem.Clone());
            }

            // The items collection copies its contents from the source's collection through its
            // own Copy method.
            this.items.Copy(source_FacilityEntity.items);

            this.insulationFlag = source_FacilityEntity.insulationFlag;
            this.isAutoInsulation = source_FacilityEntity.isAutoInsulation;
            this.insulationThickness = source_FacilityEntity.insulationThickness;
            this.insulationBasicNotDisp = source_FacilityEntity.insulationBasicNotDisp;

            this.baseFloorName = source_FacilityEntity.baseFloorName;

            this.flowDisp = source_FacilityEntity.flowDisp;
            this.unfixedSize = source_FacilityEntity.unfixedSize;
            this.singleUnContinuumDisp = source_FacilityEntity.singleUnContinuumDisp;

            // Fabricate data becomes null when the source has none; otherwise each entry is cloned
            // under the same key.
            if ( source_FacilityEntity.yFabricateDatas == null )
            {
                this.yFabricateDatas = null;
            }
            else
            {
                this.yFabricateDatas = new Dictionary<string, YFabricateData>();

                foreach ( string key in source_FacilityEntity.yFabricateDatas.Keys )
                {
                    this.yFabricateDatas.Add(key, source_FacilityEntity.yFabricateDatas[key].Clone());
                }
            }

            // Cloned without a null check, so the source must have a non-null fabricateNumbering,
            // or this line throws NullReferenceException.
            this.fabricateNumbering = source_FacilityEntity.fabricateNumbering.Clone();

            this.floorDisplayCheckType = source_FacilityEntity.floorDisplayCheckType;

            // The method database, emergency lighting setting, circuit number info and old board
            // management info all follow one pattern. Each is cloned when the source has one and
            // set to null otherwise, so no earlier value on this entity survives the copy.
            MethodDB tmpMethodDB = source_FacilityEntity.methodDB;

            if ( tmpMethodDB != null )
            {
                this.methodDB = tmpMethodDB.Clone();
            }
            else
            {
                this.methodDB = null;
            }

            EmergencyLightingSetting tmpEmergencyLightingSetting = source_FacilityEntity.emergencyLightingSetting;

            if ( tmpEmergencyLightingSetting != null )
            {
                this.emergencyLightingSetting = tmpEmergencyLightingSetting.Clone();
            }
            else
            {
                this.emergencyLightingSetting = null;
            }

            ValleLia.Tools.ElectricCircuitNumberInfoEx tmpElCircuitNumberInfoEx = source_FacilityEntity.elCircuitNumberInfo;

            if ( tmpElCircuitNumberInfoEx != null )
            {
                this.elCircuitNumberInfo = tmpElCircuitNumberInfoEx.Clone();
            }
            else
            {
                this.elCircuitNumberInfo = null;
            }

            ValleLia.Tools.ElectricBoardManagementInfo_Old tmpElBoardManagementInfo_Old = source_FacilityEntity.elBoardManagementInfo_Old;

            if ( tmpElBoardManagementInfo_Old != null )
            {
                this.elBoardManagementInfo_Old = tmpElBoardManagementInfo_Old.Clone();
            }
            else
            {
                this.elBoardManagementInfo_Old = null;
            }

            // The speaker setting is rebuilt as a new instance filled through its own Copy method
            // rather than through Clone.
            if ( source_FacilityEntity.speakerSetting != null )
            {
                this.speakerSetting = new SpeakerSetting();
                this.speakerSetting.Copy(source_FacilityEntity.speakerSetting);
            }
            else
            {
                this.speakerSetting = null;
            }

            // The override-method map is copied entry by entry into a new dictionary, or set to
            // null when the source has none.
            if ( source_FacilityEntity.overWriteMethodDic != null )
            {
                this.overWriteMethodDic = new Dictionary<string, string>();
                foreach (string key in source_FacilityEntity.overWriteMethodDic.Keys)
                {
                    this.overWriteMethodDic[key] = source_FacilityEntity.overWriteMethodDic[key];
                }
            }
            else
            {
                this.overWriteMethodDic = null;
            }

            this.targetRooms = source_FacilityEntity.targetRooms;
        }
    }

    /// <summary>
    /// Returns the container ID that Copy and Read set and that RestoreContainerID replaces.
    /// </summary>
    public override uint GetContainerID()
    {
        return this.containerID;
    }

    /// <summary>
    /// Overwrites the container ID with the given value as is, with no check on it.
    /// </summary>
    public override void RestoreContainerID(uint newContainerID)
    {
        this.containerID = newContainerID;
    }

    /// <summary>
    /// Runs the base read, then reads every facility field by name from the dictionary reader in a
    /// fixed order. Several fields are preset just before their read, which gives the value they
    /// keep when the reader leaves the ref argument unchanged. Optional collections are stored as a
    /// presence flag or a count, followed by indexed keys.
    /// </summary>
    public override void Read(ValleLia.Tools.DictionaryReader reader)
    {
        base.Read(reader);

        reader.ReadInt16("PenColor", ref this.penColor);
        reader.ReadInt16("PenWidth", ref this.penWidth);
        reader.ReadInt16("PenPattern", ref this.penPattern);

        // When the CGColor read returns false, the CG color is derived from the pen color. A valid
        // palette index gives that palette color's ARGB value cast to uint, and an invalid index
        // gives 0. This fallback needs PenColor to be read first.
        if( ! reader.ReadUInt32("CGColor", ref this.cgColor) )
        {
            int tmpIndex = this.penColor;

            if ( ValleLia.Application.Colors.IsEnableIndex(tmpIndex) )
            {
                int index = this.penColor;
                this.cgColor = (uint)ValleLia.Application.Colors[index].Color.ToArgb();
            }
            else
            {
                this.cgColor = 0;
            }
        }

        reader.ReadID("ContainerID", ref this.containerID);
        reader.ReadBoolean("Single", ref this.single);

        bool tmpBool = false;

        // The ViewportIDs flag says whether the list exists at all. When it is true,
        // ViewportIDsCount entries follow under "ViewportIDs." plus the index, so a count of 3
        // reads keys ending .0, .1 and .2. A true flag with a count of 0 or less gives an empty
        // list, and a false flag gives null.
        reader.ReadBoolean("ViewportIDs", ref tmpBool);

        if( tmpBool )
        {
            this.viewportIDs = new List<uint>();

            int viewportIDsCount = 0;
            reader.ReadInt32("ViewportIDsCount", ref viewportIDsCount);

            int viewportIDsNo = 0;

            // The guard before the do-while stops a zero or negative count from reading an entry,
            // since a do-while body otherwise runs once before its test.
            if ( viewportIDsNo < viewportIDsCount )
            {
                do
                {
                    uint viewportID = 0;
                    reader.ReadID("ViewportIDs." + viewportIDsNo, ref viewportID);
                    this.viewportIDs.Add(viewportID);
                    ++viewportIDsNo;
                }
                while ( viewportIDsNo < viewportIDsCount );
            }
        }
        else
        {
            this.viewportIDs = null;
        }

        tmpBool = false;
        // Hidden-viewport IDs use the same flag, count and indexed-key layout under the
        // HideViewportIDs names.
        reader.ReadBoolean("HideViewportIDs", ref tmpBool);

        if ( tmpBool )
        {
            this.hideViewportIDs = new List<uint>();

            int hideViewportIDsCount = 0;
            reader.ReadInt32("HideViewportIDsCount", ref hideViewportIDsCount);

            int hideViewportIDsNo = 0;

            if ( hideViewportIDsNo < hideViewportIDsCount )
            {
                do
                {
                    uint viewportID = 0;
                    reader.ReadID("HideViewportIDs." + hideViewportIDsNo, ref viewportID);
                    this.hideViewportIDs.Add(viewportID);
                    ++hideViewportIDsNo;
                }
                while ( hideViewportIDsNo < hideViewportIDsCount );
            }
        }
        else
        {
            this.hideViewportIDs = null;
        }

        reader.ReadBoolean("InsulationFlag", ref this.insulationFlag);
        reader.ReadBoolean("AutoInsulation", ref this.isAutoInsulation);
        // Insulation settings are read before the insulation viewport list that follows.
        reader.ReadDouble("InsulationThickness", ref this.insulationThickness);
        reader.ReadBoolean("InsulationBasicNotDisp", ref this.insulationBasicNotDisp);

        tmpBool = false;
        // Insulation display viewport IDs use the same layout again under the
        // InsulationDispViewportIDs names.
        reader.ReadBoolean("InsulationDispViewportIDs", ref tmpBool);

        if ( tmpBool )
        {
            this.insulationDispViewportIDs = new List<uint>();

            int insulationDispViewportIDsCount = 0;
            reader.ReadInt32("InsulationDispViewportIDsCount", ref insulationDispViewportIDsCount);

            int insulationDispViewportIDsNo = 0;

            if ( insulationDispViewportIDsNo < insulationDispViewportIDsCount )
            {
                do
                {
                    uint viewportID = 0;
                    reader.ReadID("InsulationDispViewportIDs." + insulationDispViewportIDsNo, ref viewportID);
                    this.insulationDispViewportIDs.Add(viewportID);
                    ++insulationDispViewportIDsNo;
                }
                while ( insulationDispViewportIDsNo < insulationDispViewportIDsCount );
            }
        }
        else
        {
            this.insulationDispViewportIDs = null;
        }

        tmpBool = false;
        // Each single-scale entry pairs an ID key and a scale key with the same index, and 1.0 is
        // the scale for an entry whose scale the reader does not set. These entries are stored
        // with Add, so two entries with the same viewport ID make Add throw.
        reader.ReadBoolean("SingleScales", ref tmpBool);

        if ( tmpBool )
        {
            this.singleScales = new Dictionary<uint, double>();

            int singleScalesCount = 0;
            reader.ReadInt32("SingleScalesCount", ref singleScalesCount);

            int singleScalesNo = 0;

            if ( singleScalesNo < singleScalesCount )
            {
                do
                {
                    uint viewportID = 0;
                    double singleScale = 1.0;
                    reader.ReadID("SingleScaleID." + singleScalesNo, ref viewportID);
                    reader.ReadDouble("SingleScale." + singleScalesNo, ref singleScale);
                    this.singleScales.Add(viewportID, singleScale);
                    ++singleScalesNo;
                }
                while ( singleScalesNo < singleScalesCount );
            }
        }
        else
        {
            this.singleScales = null;
        }

        // The three vertical scales are set to the general single scale just read, then
        // overwritten by their own keys when the reader assigns them. These assignments must stay
        // between the SingleScale read and the vertical reads for that fallback to hold.
        reader.ReadDouble("SingleScale", ref this.singleScale);

        this.singleScaleVerticalPipe = this.singleScale;
        this.singleScaleVerticalDuctW = this.singleScale;
        this.singleScaleVerticalDuctH = this.singleScale;

        reader.ReadDouble("SingleScaleVerticalPipe", ref this.singleScaleVerticalPipe);
        reader.ReadDouble("SingleScaleVerticalDuctW", ref this.singleScaleVerticalDuctW);
        reader.ReadDouble("SingleScaleVerticalDuctH", ref this.singleScaleVerticalDuctH);

        reader.ReadString("DesignSymbolPartsID", ref this.designSymbolPartsID);
        reader.ReadString("DesignSymbolPartsRevID", ref this.designSymbolPartsRevID);

        tmpBool = false;
        // Unlike the scales, hide entries are stored through the indexer, so a repeated viewport
        // ID keeps the last value instead of throwing.
        reader.ReadBoolean("SingleHides", ref tmpBool);

        if ( tmpBool )
        {
            this.singleHides = new Dictionary<uint, bool>();

            int singleHidesCount = 0;
            reader.ReadInt32("SingleHidesCount", ref singleHidesCount);

            int singleHidesNo = 0;

            if ( singleHidesNo < singleHidesCount )
            {
                do
                {
                    uint viewportID = 0;
                    bool viewportHide = false;
                    reader.ReadID("SingleHideID." + singleHidesNo, ref viewportID);
                    reader.ReadBoolean("SingleHide." + singleHidesNo, ref viewportHide);
                    this.singleHides[viewportID] = viewportHide;
                    ++singleHidesNo;
                }
                while ( singleHidesNo < singleHidesCount );
            }
        }
        else
        {
            this.singleHides = null;
        }

        // Flange types have no presence flag. A positive count creates the dictionary, while a
        // count that stays 0 or is negative leaves the field null. Each entry's type starts as
        // Flange3 before its read.
        int flangeTypesCount = 0;
        reader.ReadInt32("FlangeTypesCount", ref flangeTypesCount);

        if ( flangeTypesCount > 0 )
        {
            this.flangeTypes = new Dictionary<uint, FlangeTypeFlag>();

            int flangeTypesNo = 0;

            if ( flangeTypesNo < flangeTypesCount )
            {

                do
                {
                    uint viewportID = 0;
                    FlangeTypeFlag defaultFlangeType = FlangeTypeFlag.Flange3;
                    reader.ReadID("FlangeTypeID." + flangeTypesNo, ref viewportID);
                    reader.ReadEnum<FlangeTypeFlag>("FlangeType." + flangeTypesNo, ref defaultFlangeType);
                    this.flangeTypes[viewportID] = defaultFlangeType;
                    ++flangeTypesNo;
                }
                while ( flangeTypesNo < flangeTypesCount );
            }
        }
        else
        {
            this.flangeTypes = null;
        }

        // Display levels use the same count-only layout, with each entry starting as Normal before
        // its read.
        int displayLevelsCount = 0;
        reader.ReadInt32("DisplayLevelsCount", ref displayLevelsCount);

        if ( displayLevelsCount > 0 )
        {
            this.displayLevels = new Dictionary<uint, DisplayLevelFlag>();

            int displayLevelsNo = 0;

            if ( displayLevelsNo < displayLevelsCount )
            {
                do
                {
                    uint viewportID = 0;
                    DisplayLevelFlag displayLevel = DisplayLevelFlag.Normal;
                    reader.ReadID("DisplayLevelID." + displayLevelsNo, ref viewportID);
                    reader.ReadEnum<DisplayLevelFlag>("DisplayLevel." + displayLevelsNo, ref displayLevel);
                    this.displayLevels[viewportID] = displayLevel;
                    ++displayLevelsNo;
                }
                while ( displayLevelsNo < displayLevelsCount );
            }
        }
        else
        {
            this.displayLevels = null;
        }

        int symbolSubScriptCount = 0;

        // A false return from the SymbolSubScriptCount read marks data without a stored count. In
        // that case every type other than Stem switches to old-compatible mode and reads one
        // legacy item, while a Stem reads none. Items are appended to symbolSubScriptItems, which
        // this method does not clear first.
        if( ! reader.ReadInt32("SymbolSubScriptCount", ref symbolSubScriptCount) )
        {
            // The test compares the exact runtime type, so only Stem itself skips the legacy item,
            // not a type derived from it.
            if ( GetType() != typeof(ValleLia.Entities.Facility.Stem) )
            {
                this.isSymbolSubScriptOldCompatibleMode = true;

                FacilityEntity.SymbolSubScriptItem symbolSubScriptItem = new FacilityEntity.SymbolSubScriptItem(this);

                symbolSubScriptItem.ReadOldVersion(reader);

                this.symbolSubScriptItems.Add(symbolSubScriptItem);
            }
        }
        else
        {

            int symbolSubScriptNo = 0;

            if ( symbolSubScriptNo < symbolSubScriptCount )
            {

                do
                {
                    SymbolSubScriptItem symbolSubScriptItem = new SymbolSubScriptItem(this);

                    symbolSubScriptItem.Read(reader, symbolSubScriptNo);

                    this.symbolSubScriptItems.Add(symbolSubScriptItem);
                    ++symbolSubScriptNo;
                }
                while ( symbolSubScriptNo < symbolSubScriptCount );
            }
        }

        reader.ReadDouble("SymbolSubscriptStandardScale", ref this.symbolSubscriptStandardScale);

        reader.ReadString("BaseFloorName", ref this.baseFloorName);

        reader.ReadBoolean("FlowDisp", ref this.flowDisp);
        reader.ReadBoolean("UnfixedSize", ref this.unfixedSize);
        reader.ReadBoolean("SingleUnContinuumDisp", ref this.singleUnContinuumDisp);

        reader.ReadInt16("SinglePenWidth", ref this.singlePenWidth);
        reader.ReadInt16("SinglePenPattern", ref this.singlePenPattern);

        reader.ReadID("PurposeID", ref this.purposeID);

        tmpBool = false;
        // When the FabricateData flag is true, up to three entries are read, for NoSet, PipeGroup
        // and PipeSingle, each under the key prefix from get_SystematicDicKey. An entry is added
        // only when its SystematicName read returns true, so the dictionary can stay empty. A
        // false flag leaves yFabricateDatas unchanged.
        reader.ReadBoolean("FabricateData", ref tmpBool);

        if ( tmpBool )
        {
            this.yFabricateDatas = new Dictionary<string, YFabricateData>();

            string keyName = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.NoSet);

            YFabricateData yFabricateData = new YFabricateData();

            if ( reader.ReadString(keyName + "SystematicName", ref yFabricateData.SystematicName) )
            {
                reader.ReadString(keyName + "SystematicSubCode", ref yFabricateData.SystematicSubCode);
                reader.ReadInt16(keyName + "SystematicNumber", ref yFabricateData.SystematicNumber);
                reader.ReadInt16(keyName + "SystematicJointNumber", ref yFabricateData.SystematicJointNumber);
                reader.ReadEnum<YFabricateData.NumberingTypeFlag>(keyName + "PipeNumberingType", ref yFabricateData.PipeNumberingType);
                reader.ReadEnum<YFabricateData.UnitChartFlag>(keyName + "UnitChartUse", ref yFabricateData.UnitChartUse);
                reader.ReadBoolean(keyName + "FablicateDuctUnit", ref yFabricateData.DuctUnit);
                reader.ReadBoolean(keyName + "FablicateSpiralDuctUnit", ref yFabricateData.SpiralDuctFabricate);

                yFabricateData.Settings.Read(reader, keyName + "FabricateSetting.");

                this.yFabricateDatas.Add(keyName, yFabricateData);
            }

            // This block uses the same field keys as the NoSet entry, under the PipeGroup prefix.
            keyName = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.PipeGroup);

            YFabricateData yFabricateDataJoint = new YFabricateData();

            if ( reader.ReadString(keyName + "SystematicName", ref yFabricateDataJoint.SystematicName) )
            {
                reader.ReadString(keyName + "SystematicSubCode", ref yFabricateDataJoint.SystematicSubCode);
                reader.ReadInt16(keyName + "SystematicNumber", ref yFabricateDataJoint.SystematicNumber);
                reader.ReadInt16(keyName + "SystematicJointNumber", ref yFabricateDataJoint.SystematicJointNumber);
                reader.ReadEnum<YFabricateData.NumberingTypeFlag>(keyName + "PipeNumberingType", ref yFabricateDataJoint.PipeNumberingType);
                reader.ReadEnum<YFabricateData.UnitChartFlag>(keyName + "UnitChartUse", ref yFabricateDataJoint.UnitChartUse);
                reader.ReadBoolean(keyName + "FablicateDuctUnit", ref yFabricateDataJoint.DuctUnit);
                reader.ReadBoolean(keyName + "FablicateSpiralDuctUnit", ref yFabricateDataJoint.SpiralDuctFabricate);

                yFabricateDataJoint.Settings.Read(reader, keyName + "FabricateSetting.");

                this.yFabricateDatas.Add(keyName, yFabricateDataJoint);
            }

            // This block uses the same field keys again, under the PipeSingle prefix.
            keyName = YFabricateData.get_SystematicDicKey(YFabricateData.NumberingTypeFlag.PipeSingle);

            YFabricateData yFabricateDataSingle = new YFabricateData();

            if ( reader.ReadString(keyName + "SystematicName", ref yFabricateDataSingle.SystematicName) )
            {
                reader.ReadString(keyName + "SystematicSubCode", ref yFabricateDataSingle.SystematicSubCode);
                reader.ReadInt16(keyName + "SystematicNumber", ref yFabricateDataSingle.SystematicNumber);
                reader.ReadInt16(keyName + "SystematicJointNumber", ref yFabricateDataSingle.SystematicJointNumber);
                reader.ReadEnum<YFabricateData.NumberingTypeFlag>(keyName + "PipeNumberingType", ref yFabricateDataSingle.PipeNumberingType);
                reader.ReadEnum<YFabricateData.UnitChartFlag>(keyName + "UnitChartUse", ref yFabricateDataSingle.UnitChartUse);
                reader.ReadBoolean(keyName + "FablicateDuctUnit", ref yFabricateDataSingle.DuctUnit);
                reader.ReadBoolean(keyName + "FablicateSpiralDuctUnit", ref yFabricateDataSingle.SpiralDuctFabricate);

                yFabricateDataSingle.Settings.Read(reader, keyName + "FabricateSetting.");

                this.yFabricateDatas.Add(keyName, yFabricateDataSingle);
            }
        }

        // Fabricate numbering is read under the "FabricateNumbering." prefix into the existing
        // instance, with no presence flag.
        this.fabricateNumbering.Read(reader, "FabricateNumbering.");

        // A MethodDB is always created and filled from the seven Method keys. It is reset to null
        // when IsEmpty reports true, so an entity without methods ends up with null, as Copy gives
        // for a source without one.
        MethodDB tmpMethodDB = new MethodDB();

        this.methodDB = tmpMethodDB;
        reader.ReadString("MethodWeld", ref tmpMethodDB.Weld);
        reader.ReadString("MethodFlare", ref this.methodDB.Flare);
        reader.ReadString("MethodGrooving", ref this.methodDB.Grooving);
        reader.ReadString("MethodExpansion", ref this.methodDB.Expansion);
        reader.ReadString("MethodClincher", ref this.methodDB.Clincher);
        reader.ReadString("MethodBend", ref this.methodDB.Bend);
        reader.ReadString("MethodBurring", ref this.methodDB.Burring);

        if ( this.methodDB.IsEmpty() )
        {
            this.methodDB = null;
        }
        
        reader.ReadDouble("FlowVolume", ref this.flowVolume);
        reader.ReadDouble("AirVolume", ref this.airVolume);

        // The distribution starts at 1, then the Distribution key and the FlowVolumeDistribution
        // key are read in turn, so when both supply a value the second one wins.
        this.flowVolumeDistribution = 1;
        reader.ReadDouble("Distribution", ref this.flowVolumeDistribution);
        reader.ReadDouble("FlowVolumeDistribution", ref this.flowVolumeDistribution);

        reader.ReadDouble("FlowVolumeInput", ref this.flowVolumeInput);
        reader.ReadDouble("AirVolumeInput", ref this.airVolumeInput);

        // The auto distribute flag is reset to false first, so its value from any earlier state
        // does not carry over.
        this.autoDistributeCalcVolume = false;
        reader.ReadBoolean("AutoDistributeCalcVolume", ref this.autoDistributeCalcVolume);

        reader.ReadBoolean("ReverseFlowDirectionDisplay", ref this.reverseFlowDirectionDisplay);

        reader.ReadString("ViewportName", ref this.viewportName);

        reader.ReadStringArray("SharedViewportNames", ref this.sharedViewportNames);

        reader.ReadDouble("SingleScaleX", ref this.singleScaleX);
        reader.ReadDouble("SingleScaleY", ref this.singleScaleY);
        reader.ReadDouble("SingleScaleZ", ref this.singleScaleZ);

        reader.ReadByte("FloorDisplayCheckType", ref this.floorDisplayCheckType);

        // Each optional setting below is guarded by its own Exist flag. When the flag is false,
        // the field keeps whatever it held before this call, unlike Copy, which sets it to null.
        bool tmpExist = false;

        reader.ReadBoolean("ExistEmergencyLightingSetting", ref tmpExist);

        if ( tmpExist )
        {
            EmergencyLightingSetting tmpEmergencyLightingSetting = new EmergencyLightingSetting();

            // The new setting is attached to the field before its own Read fills it from keys
            // under the "EmergencyLightingSetting" prefix.
            this.emergencyLightingSetting = tmpEmergencyLightingSetting;

            tmpEmergencyLightingSetting.Read(reader, "EmergencyLightingSetting");
        }
        
        tmpExist = false;
        reader.ReadBoolean("ExistCircuitNumberInfo", ref tmpExist);

        if ( tmpExist )
        {
            ValleLia.Tools.ElectricCircuitNumberInfoEx tmpElCircuitNumberInfoEx = new ValleLia.Tools.ElectricCircuitNumberInfoEx();

            this.elCircuitNumberInfo = tmpElCircuitNumberInfoEx;

            tmpElCircuitNumberInfoEx.Read(reader, "CircuitNumberInfo.");
        }
        tmpExist = false;
        reader.ReadBoolean("ExistBoardManagementInfo", ref tmpExist);

        if ( tmpExist )
        {
            ValleLia.Tools.ElectricBoardManagementInfo_Old tmpElBoardManagementInfo_Old = new ValleLia.Tools.ElectricBoardManagementInfo_Old();

            this.elBoardManagementInfo_Old = tmpElBoardManagementInfo_Old;

            tmpElBoardManagementInfo_Old.Read(reader, "BoardManagementInfo.");
        }

        // The items collection reads its own keys under the "Items." prefix.
        this.items.Read(reader, "Items.");

        bool speakerSettingExist = false;

        reader.ReadBoolean("ExistSpeakerSetting", ref speakerSettingExist);

        if ( speakerSettingExist )
        {
            SpeakerSetting tmpSpeakerSetting = new SpeakerSetting();

            this.speakerSetting = tmpSpeakerSetting;

            tmpSpeakerSetting.Read(reader, "SpeakerSetting");
        }

        // Unlike the other optional collections, the override-method dictionary is always created,
        // so it is empty rather than null when the count is 0 or missing. Keys are
        // "OverWriteMethod.Key" and "OverWriteMethod.Value" followed directly by the index, with
        // no dot before it. Entries are stored through the indexer, so a repeated key keeps the
        // last value.
        this.overWriteMethodDic = new Dictionary<string, string>();

        int overWidteMethodCount = 0;

        reader.ReadInt32("OverWriteMethodCount", ref overWidteMethodCount);

        int overWidteMethodNo = 0;

        if (overWidteMethodNo < overWidteMethodCount)
        {
            do
            {
                string overWriteMethodKey = string.Empty;
                string overWriteMethodValue = string.Empty;
                
                reader.ReadString("OverWriteMethod.Key" + overWidteMethodNo, ref overWriteMethodKey);
                reader.ReadString("OverWriteMethod.Value" + overWidteMethodNo, ref overWriteMethodValue);

                this.overWriteMethodDic[overWriteMethodKey] = overWriteMethodValue;

                ++overWidteMethodNo;
            }
            while (overWidteMethodNo < overWidteMethodCount);
        }

        // The target rooms text is the last value read, after all collections and settings.
        reader.ReadString("TargetRooms", ref this.targetRooms);

        // Keeps this entity reachable until every read above has finished.
        GC.KeepAlive(this);
    }
}
