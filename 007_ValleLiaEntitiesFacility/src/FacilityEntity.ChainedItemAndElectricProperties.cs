/*
 * Exposes a facility entity's per-viewport display settings, its symbol-scale and paper-mode
 * flags, its chained connection items, its electric board and circuit data, and its lighting
 * values. Most setters return early when the new value equals the current one, and call Backup
 * before they change state. Per-viewport maps use key 0 as the default for every viewport, and a
 * nonzero viewport key overrides that default. The lighting getters read a stored property string
 * first and fall back to LightDistributionData when the string is empty. Circuit data is held in
 * one lazily created ElectricCircuitNumberInfoEx that several properties share.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ValleLia.Databases;
using static ValleLia.Databases.PartsItem;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備機器エンティティクラスです。
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Scale along the axis that GetSymbolBaseSizeH reports through its ref argument. For
        /// example, when the reported axis is Y, both the getter and the setter work on
        /// SingleScaleY. When the axis is none of X, Y or Z, the getter returns 1.0 and the setter
        /// changes nothing.
        /// </summary>
        public double SingleScaleH {
            get {
                SymbolRegisterAxis axis = default( SymbolRegisterAxis );
                GetSymbolBaseSizeH( ref axis );
                switch ( axis ) {
                    case SymbolRegisterAxis.X:
                        return this.SingleScaleX;
                    case SymbolRegisterAxis.Y:
                        return this.SingleScaleY;
                    case SymbolRegisterAxis.Z:
                        return this.SingleScaleZ;
                }
                return 1.0;
            }
            set {
                SymbolRegisterAxis axis = default( SymbolRegisterAxis );
                GetSymbolBaseSizeH( ref axis );
                switch ( axis ) {
                    case SymbolRegisterAxis.X:
                        this.SingleScaleX = value;
                        break;
                    case SymbolRegisterAxis.Y:
                        this.SingleScaleY = value;
                        break;
                    case SymbolRegisterAxis.Z:
                        this.SingleScaleZ = value;
                        break;
                }
            }
        }
        /// <summary>盤部品のシンボル縮尺をした場合のパース表示をON/OFFにするかどうか</summary>
        public virtual bool SinglePaperMode {
            // Checked in this order: the symbol parts item decides if there is one, a circle duct
            // part is always true, and the base parts item needs both IsSingleExist and
            // SinglePaperMode to be true. With no parts item at all the result is true.
            get {
                PartsItem pi = this.GetSymbolPartsItem();
                if ( pi != null ) {
                    Boolean result =  pi.SinglePaperMode;
                    // GC.KeepAlive keeps this instance reachable until this point; the same call
                    // recurs throughout the class before returns.
                    GC.KeepAlive( this );
                    return result;
                }
                if ( this.IsCircleDuctParts() ) return true;
                pi = base.GetPartsItem();
                if ( pi != null ) {
                    Boolean result = pi.IsSingleExist && pi.SinglePaperMode ? true : false;
                    GC.KeepAlive( this );
                    return result;
                }
                GC.KeepAlive( this );
                return true;
            }
        }
        /// <summary>
        /// A viewport that IsSingleHideHopper reports is always hidden. Otherwise the result is
        /// false when there is no map or no entry for the viewport, and the stored flag when there
        /// is one.
        /// </summary>
        public Boolean get_SingleHide( UInt32 viewportID ) {
            if ( this.IsSingleHideHopper( viewportID ) ) return true;
            if ( this.singleHides == null ) return false;
            if ( !this.singleHides.ContainsKey( viewportID ) ) return false;
            return this.singleHides[ viewportID ];
        }
        /// <summary>
        /// Hopper viewports cannot be changed. Creating the map calls Backup before the field is
        /// assigned. The value is then compared with the effective value, so writing false to an
        /// unknown viewport stores nothing. The map may still have been created empty by that
        /// point.
        /// </summary>
        public void set_SingleHide( UInt32 viewportID, Boolean value ) {
            if ( this.IsSingleHideHopper( viewportID ) ) return;
            if ( this.singleHides == null ) {
                this.Backup();
                this.singleHides = new Dictionary< uint, bool >();
            }
            if ( this.get_SingleHide( viewportID ) == value ) return;
            this.Backup();
            this.singleHides[ viewportID ] = value;
        }
        /// <summary>ルート接続部品の連結部分を管理したクラスが取得できます。</summary>
        public ChainedItems ChainedItems
        {
            // Returns and replaces the items field directly; neither accessor calls Backup.
            get { 
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }
        /// <summary>
        /// 指定された階の床からのレベルを計算する
        /// </summary>
        public double RelativeHeight
        {
            get
            {
                // The Z of the base point is passed with BaseFloorName to
                // GetReviceHeightFromFloor, which turns the absolute height into a height relative
                // to that floor.
                Point basePoint = this.BasePoint;
                return GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
            }
        }
        public ContainerNode ContainerNode
        {
            get
            {
                // Recomputed by GetContainerNode on every read; nothing is cached here.
                return this.GetContainerNode();
            }
        }
        /// <summary>
        /// ChainedItem1 to ChainedItem4 pass indices 1 to 4, and ChainedItemM1 to ChainedItemM4
        /// pass -1 to -4, to get_ChainedItem.
        /// </summary>
        public ChainedItem ChainedItem1 { get { return this.get_ChainedItem(1); } }
        public ChainedItem ChainedItem2 { get { return this.get_ChainedItem(2); } }
        public ChainedItem ChainedItem3 { get { return this.get_ChainedItem(3); } }
        public ChainedItem ChainedItem4 { get { return this.get_ChainedItem(4); } }
        public ChainedItem ChainedItemM1 { get { return this.get_ChainedItem(-1); } }
        public ChainedItem ChainedItemM2 { get { return this.get_ChainedItem(-2); } }
        public ChainedItem ChainedItemM3 { get { return this.get_ChainedItem(-3); } }
        public ChainedItem ChainedItemM4 { get { return this.get_ChainedItem(-4); } }

        public string DesignSymbolName
        {
            get
            {
                // Reads the "名称" property through GetPropertyValue, while ElBoardName reads the
                // same key through GetParameter.
                return this.GetPropertyValue( "名称" );
            }
        }
        public string DesignSymbolPartsID
        {
            get
            {
                return this.designSymbolPartsID;
            }
            set
            {
                // The equality check prevents a Backup when the value is unchanged.
                if ( this.designSymbolPartsID == value ) return;
                this.Backup();
                this.designSymbolPartsID = value;
            }
        }
        public string DesignSymbolPartsRevID
        {
            get
            {
                return this.designSymbolPartsRevID;
            }
            set
            {
                // Same pattern as DesignSymbolPartsID: an unchanged value causes no Backup.
                if ( this.designSymbolPartsRevID == value ) return;
                this.Backup();
                this.designSymbolPartsRevID = value;
            }
        }

        public override Boolean EnableZoneProperty
        {
            get
            {
                // Returns true for this class; subclasses may override it.
                return true;
            }
        }

        public virtual string ElBoardName
        {
            // The setter compares against this getter and calls Backup only when the name actually
            // changes.
            get { return this.GetParameter("名称"); }
            set
            {
                if (this.ElBoardName == value) return;
                this.Backup();
                this.SetParameter("名称", value);
            }
        }
        public virtual ElectricBoardManagementInfo_Old ElBoardManagementInfo_Old
        {
            get
            {
                return this.elBoardManagementInfo_Old;
            }
            set
            {
                // The setter handles four cases. An existing value equal to the new one is a
                // no-op. An existing value with null clears the field after Backup. With no
                // existing value, a null value or one whose IsEmpty is true is ignored. Other
                // values are stored as a Clone rather than as the caller's instance.
                if ( this.elBoardManagementInfo_Old != null ) {
                    if ( value != null ) {
                        if ( this.elBoardManagementInfo_Old.Equals( value ) ) return;
                        this.Backup();
                        this.elBoardManagementInfo_Old = value.Clone();
                    } else {
                        this.Backup();
                        this.elBoardManagementInfo_Old = null;
                    }
                } else {
                    if ( value != null ) {
                        if ( value.IsEmpty() ) return;
                        this.Backup();
                        this.elBoardManagementInfo_Old = value.Clone();
                    }
                }
            }
        }
        /// <summary>
        /// True once any circuit setter or the ElParentBoardName setter has created the shared info
        /// object.
        /// </summary>
        public Boolean HasElCircuitNumberInfo { get { return this.elCircuitNumberInfo != null; } }
        public string ElParentBoardName_Original
        {
            get
            {
                // Returns an empty string when there is no circuit info. Unlike ElParentBoardName,
                // it does not fall back to the zone.
                string result = string.Empty;
                ElectricCircuitNumberInfoEx elCircuitNumberInfoEx = this.elCircuitNumberInfo;
                if (elCircuitNumberInfoEx != null)
                {
                    result = elCircuitNumberInfoEx.ParentBoardName;
                }
                return result;
            }
        }
        public string ElParentBoardName
        {
            get
            {
                string result = this.ElParentBoardName_Original;
                // With no stored parent board name, it falls back to the zone value under
                // "___BOARDTERRITORY___". The second argument of GetDependOnZone is passed as
                // true.
                if (string.IsNullOrEmpty(result))
                {
                    result = this.GetDependOnZone("___BOARDTERRITORY___", true);
                }
                return result;
            }
            set
            {
                // The comparison uses only the stored name, not the zone fallback. Setting a value
                // equal to the zone-derived name therefore still writes it into the circuit info.
                string currentName = string.Empty;
                ElectricCircuitNumberInfoEx elCircuitNumberInfoEx = this.elCircuitNumberInfo;
                if (elCircuitNumberInfoEx != null)
                {
                    currentName = elCircuitNumberInfoEx.ParentBoardName;
                }
                if (currentName == value)
                {
                    return;
                }
                this.Backup();
                // The info object is created lazily, only when a change is written.
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.ParentBoardName = value;
                // The name is also written to the zone property, so that the fallback in the
                // getter sees the same value.
                this.set_ZoneProperty("___BOARDTERRITORY___", value);
            }
        }
        public ElectricCircuitType ElCircuitType
        {
            get
            {
                ElectricCircuitNumberInfoEx elCircuitNumberInfoEx = this.elCircuitNumberInfo;
                if (elCircuitNumberInfoEx == null)
                {
                    // Returns the enum default when no circuit info exists. Reading never creates
                    // the object.
                    return default(ElectricCircuitType);
                }
                return elCircuitNumberInfoEx.CircuitType;
            }
            set
            {
                // Compared through the getter, so setting the default type on an entity without
                // info returns early and allocates nothing.
                if (this.ElCircuitType == value)
                {
                    return;
                }
                this.Backup();
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.CircuitType = value;
            }
        }
        public string ElCircuitNumberName
        {
            get
            {
                ElectricCircuitNumberInfoEx elCircuitNumberInfoEx = this.elCircuitNumberInfo;
                if (elCircuitNumberInfoEx == null)
                {
                    // An entity without circuit info reports an empty name. Setting "" therefore
                    // also returns early and creates no info object.
                    return "";
                }
                return elCircuitNumberInfoEx.CircuitNumberName;
            }
            set
            {
                if (this.ElCircuitNumberName == value)
                {
                    return;
                }
                this.Backup();
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.CircuitNumberName = value;
            }
        }

        public string ElCircuitNumberSubScript
        {
            get
            {
                // Returns an empty string when there is no info. The setter below creates the info
                // object only for a differing value.
                return this.elCircuitNumberInfo == null ? "" : this.elCircuitNumberInfo.CircuitNumberSubScript;
            }
            set
            {
                if (this.ElCircuitNumberSubScript == value) return;
                this.Backup();
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.CircuitNumberSubScript = value;
            }
        }

        public string ElCircuitNumberSubScript2
        {
            get
            {
                // Same empty-string default and lazy creation as ElCircuitNumberSubScript.
                if (this.elCircuitNumberInfo == null) return "";
                return this.elCircuitNumberInfo.CircuitNumberSubScript2;
            }
            set
            {
                if (this.ElCircuitNumberSubScript2 == value) return;
                this.Backup();
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.CircuitNumberSubScript2 = value;
            }
        }
        public string ElCircuitNumberSubScript3
        {
            get
            {
                // Same empty-string default and lazy creation as the other subscripts.
                if (this.elCircuitNumberInfo == null) return "";
                return this.elCircuitNumberInfo.CircuitNumberSubScript3;
            }
            set
            {
                if (this.ElCircuitNumberSubScript3 == value) return;
                this.Backup();
                if (this.elCircuitNumberInfo == null)
                {
                    this.elCircuitNumberInfo = new ElectricCircuitNumberInfoEx();
                }
                this.elCircuitNumberInfo.CircuitNumberSubScript3 = value;
            }
        }
        public UInt32 ElParentMainLineNumberID
        {
            get
            {
                // Returns 0 for any entity that IsElBoard does not accept.
                if ( !this.IsElBoard() ) return 0u;
                ValleLia.Tools.ElectricBoardManagementInfo elBrdMngInfo;
                // An external entity reads the board management info of the parent database
                // instead of its own.
                if ( this.IsExternal ) {
                    elBrdMngInfo = this.Database.ParentDatabase.ElectricBoardManagementInfo;
                } else {
                    elBrdMngInfo = this.ElectricBoardManagementInfo;
                }
                ElectricBoardManagementInfoBoardItem BoardInfo = null;
                UInt32Collection boardIDs = null;
                // Board IDs are looked up by EntityKey(ExternalID, ID). Each TryGetBoardItem call
                // may write BoardInfo, so with several IDs the result depends on the last lookup
                // in the loop.
                if ( elBrdMngInfo.TryGetBoardIDs( new EntityKey( this.ExternalID, this.ID ), ref boardIDs ) ) {
                    foreach ( UInt32 boardID in boardIDs ) {
                        elBrdMngInfo.TryGetBoardItem( boardID, ref BoardInfo );
                    }
                }
                if ( BoardInfo == null ) {
                    GC.KeepAlive( this );
                    return 0u;
                }
                // The result is the ID of the parent main line item of the board found. It is 0
                // when no board item was found.
                UInt32 boardMainLineID = BoardInfo.ParentMainLineItem.ID;
                GC.KeepAlive( this );
                return boardMainLineID;
            }
            set
            {
                // External entities and entities that are not boards are ignored, as is the case
                // where either management entity cannot be found.
                if ( this.IsExternal ) return;
                if ( !this.IsElBoard() ) return;
                ElectricBoardManagementInfoBoardItem NextItem = null;
                var entity1 = this.FindEntity( typeof( ElectricBoardManagementInfo ) ) as ElectricBoardManagementInfo;
                if ( entity1 == null ) {
                    GC.KeepAlive( this );
                    return;
                }
                var entity2 = this.FindEntity( typeof( ElectricMainLineManagementInfo ) ) as ElectricMainLineManagementInfo;
                if ( entity2 == null ) {
                    GC.KeepAlive( this );
                    return;
                }
                // Both management structures are taken from their entities, changed locally, and
                // written back only after a successful move.
                ValleLia.Tools.ElectricBoardManagementInfo elBrdMngInfo = entity1.GetElectricBoardManagementInfo();
                ValleLia.Tools.ElectricMainLineManagementInfo elMnlnMngInfo = entity2.GetElectricMainLineManagementInfo();
                NextItem = null;
                // When this entity is linked to a board item, its old branch is removed first. The
                // entity's row in the parent board's secondary table gives the parent main line ID
                // and the entry number. An entry number of 0 removes nothing, and root boards are
                // skipped entirely.
                if ( elBrdMngInfo.TryGetBoardItemFromLinkedBoapelreBex( this.EntityKey, ref NextItem ) ) {
                    if ( !NextItem.ParentBoardItem.IsRootBoard ) {
                        UInt32 selectBoardItemID = NextItem.ID;
                        int boardRowNo = NextItem.ParentBoardItem.BoardManagementSecondaryTable.IndexOfBoardRow( selectBoardItemID );
                        UInt32 mainLineItemID = 0;
                        Int32 entryNo = -1;
                        if ( NextItem.ParentBoardItem.BoardManagementSecondaryTable.Rows[ boardRowNo ].TryGetParentMainLineID( ref mainLineItemID, ref entryNo ) ) {
                            if ( entryNo != 0 ) {
                                UInt32 boardMainLineID = NextItem.ParentBoardItem.ID;
                                elMnlnMngInfo.RemoveBranch( boardMainLineID, mainLineItemID, entryNo );
                            }
                        }
                    }
                    // A branch is then added under the target main line's board, unless that board
                    // is the root board or value names no main line item.
                    var nextMainLineItem = elBrdMngInfo.get_MainLineItem( value );
                    if ( nextMainLineItem != null ) {
                        var nextBoardItem = nextMainLineItem.ParentBoardItem;
                        if ( !nextBoardItem.IsRootBoard ) {
                            elMnlnMngInfo.AddBranch( nextBoardItem.ID, nextMainLineItem.ID );
                        }
                    }
                }
                // Backup and the two Set calls run only when MoveLinkedBoapelreBex succeeds. On
                // failure an error message naming PartsName is shown and neither structure is
                // written back to its entity.
                if ( elBrdMngInfo.MoveLinkedBoapelreBex( new EntityKey( this.ExternalID, this.ID ), value ) ) {
                    this.Backup();
                    entity1.SetElectricBoardManagementInfo( elBrdMngInfo );
                    entity2.SetElectricMainLineManagementInfo( elMnlnMngInfo );
                } else {
                    ValleLia.Application.Message.Error( string.Format( "盤類({0})の接続する幹線を変更できませんでした。", this.PartsName ) );
                }
                GC.KeepAlive( this );
            }
        }

        public Boolean ConnectElParentMainLine
        {
            get
            {
                // False unless the entity allows the parent-board property and is a board. The
                // stored "盤の管理(接続)" string is read with "TRUE" as the default.
                if ( this.EnablePropertyElParentBoard && this.IsElBoard() ) {
                    Boolean value = ValleLia.Math.StringConvert.ToBoolean( this.GetPropertyValue( "盤の管理(接続)", "TRUE" ) );
                    GC.KeepAlive( this );
                    return value;
                }
                GC.KeepAlive( this );
                return false;
            }
            set
            {
                // Writes the flag as bool.ToString() through SetPropertyValue, using a string data
                // type and a final argument of true. External entities and entities that are not
                // boards are ignored, and Backup is not called.
                if ( this.IsExternal ) return;
                if ( this.EnablePropertyElParentBoard && this.IsElBoard() ) {
                    this.SetPropertyValue( "盤の管理(接続)", value.ToString(), ""/*カテゴリ*/, PartsDataTypes.String/*データ種別*/, "", true );
                }
                GC.KeepAlive( this );
            }
        }

        public Boolean Lp_ProtectData
        {
            get
            {
                // The flag is read from "Lp_ProtectData", with "FALSE" used when the property is
                // not set.
                Boolean value = ValleLia.Math.StringConvert.ToBoolean( this.GetPropertyValue( "Lp_ProtectData", "FALSE" ) );
                GC.KeepAlive( this );
                return value;
            }
        }
        public string Lp_H_Name
        {
            get
            {
                // A non-empty stored property wins. Otherwise the value comes from the light
                // distribution data, and "" is returned when there is none. Setting an empty
                // string brings the fallback back.
                string value = this.GetPropertyValue( "Lp_H_Name", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    GC.KeepAlive( this );
                    return value;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return "";
                value = light.H_Name;
                GC.KeepAlive( this );
                return value;
            }
            set
            {
                // Calls Backup on every assignment, even when the value is unchanged.
                this.Backup();
                this.SetPropertyValue( "Lp_H_Name", value, "", PartsDataTypes.String );
            }
        }
        public string Lp_Name1
        {
            get
            {
                // Same two-step lookup as Lp_H_Name, using the "Lp_Name1" property and Name1 from
                // the light data.
                string value = this.GetPropertyValue( "Lp_Name1", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    GC.KeepAlive( this );
                    return value;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return "";
                value = light.Name1;
                GC.KeepAlive( this );
                return value;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Name1", value, "", PartsDataTypes.String );
            }
        }
        public double Lp_All_Lmp_Flux1
        {
            get
            {
                // Uses the "Lp_Flux1" key. A stored "3200" returns 3200.0, and an empty string
                // falls back to All_Lmp_Flux1. A stored "0" is not empty, so 0 overrides the light
                // data.
                string value = this.GetPropertyValue( "Lp_Flux1", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                var result2 = light.All_Lmp_Flux1;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                // Stored as value.ToString(), which follows the current culture. Every setter in
                // the lighting group does the same.
                this.SetPropertyValue( "Lp_Flux1", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public Int32 Lp_All_Lmp_N1
        {
            get
            {
                // Uses the "Lp_N1" key. The fallback casts All_Lmp_N1 to Int32, and 0 is returned
                // when there is no light data.
                string value = this.GetPropertyValue( "Lp_N1", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    int result = ValleLia.Math.StringConvert.ToInt32( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0;
                var result2 = ( Int32 )light.All_Lmp_N1;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_N1", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_All_Maint
        {
            get
            {
                // Uses the "Lp_Maint" key, falling back to All_Maint cast to double.
                string value = this.GetPropertyValue( "Lp_Maint", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                double result2 = ( double )light.All_Maint;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Maint", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_Lamp_Color
        {
            get
            {
                // Same string-first, light-data-second lookup, falling back to Lamp_Color cast to
                // double.
                string value = this.GetPropertyValue( "Lp_Lamp_Color", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                double result2 = ( double )light.Lamp_Color;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Lamp_Color", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_Wat
        {
            get
            {
                // Falls back to All_Wat. Any value that has been set is stored, so it overrides
                // the light data from then on.
                string value = this.GetPropertyValue( "Lp_Wat", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                var result2 = light.All_Wat;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Wat", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_Sunpo_D
        {
            get
            {
                // Depth maps to SizeX of the light data when "Lp_Sunpo_D" is empty.
                string value = this.GetPropertyValue( "Lp_Sunpo_D", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                var result2 = light.SizeX;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Sunpo_D", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_Sunpo_W
        {
            get
            {
                // Width maps to SizeY of the light data when "Lp_Sunpo_W" is empty.
                string value = this.GetPropertyValue( "Lp_Sunpo_W", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                var result2 = light.SizeY;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Sunpo_W", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        public double Lp_Sunpo_H
        {
            get
            {
                // Height maps to SizeZ of the light data when "Lp_Sunpo_H" is empty.
                string value = this.GetPropertyValue( "Lp_Sunpo_H", "" );
                if ( !string.IsNullOrEmpty( value ) ) {
                    double result = ValleLia.Math.StringConvert.ToDouble( value );
                    GC.KeepAlive( this );
                    return result;
                }
                LightDistributionData light = GetLightDistributionData();
                if ( light == null ) return 0.0;
                var result2 = light.SizeZ;
                GC.KeepAlive( this );
                return result2;
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Sunpo_H", value.ToString(), "", PartsDataTypes.String );
                GC.KeepAlive( this );
            }
        }
        /// <summary>メーカー名取得</summary>
        public string Lp_Maker_Name
        {
            get
            {
                // Unlike the other lighting values, there is no light-data fallback. An unset
                // maker name reads as "".
                return this.GetPropertyValue( "Lp_Maker", "" );
            }
            set
            {
                this.Backup();
                this.SetPropertyValue( "Lp_Maker", value, "", PartsDataTypes.String );
            }
        }

        /// <summary>対象の部屋</summary>
        public string TargetRooms {
            get { return this.targetRooms; }
            set
            {
                // Backup is called on every assignment, even when the value is unchanged.
                this.Backup();
                this.targetRooms = value;
            }
        }

        /// <summary>
        /// Evaluates to true for any instance. Subclasses may override it because it is virtual.
        /// </summary>
        public virtual Boolean EnabledShaft { get { return this != null; } }
        /// <summary>階層の範囲から逸脱していても表示されるかどうか</summary>
        public virtual Boolean IsShaft
        {
            get
            {
                // Only a stored byte of 1 counts as a shaft. Any other stored value, such as 2,
                // reads as false.
                return this.floorDisplayCheckType == (Byte)1;
            }
            set
            {
                // A stored 2 reads as false, so setting false returns early and leaves the 2 in
                // place. Setting true stores 1.
                if ( this.IsShaft == value ) return;
                this.Backup();
                int floorDisplayCheckTypeCache = value ? ( int )1 : ( int )0;
                this.floorDisplayCheckType = ( byte )floorDisplayCheckTypeCache;
            }
        }

        /// <summary>
        /// The base value is Flange3 when the flange property is enabled and None when it is not.
        /// An entry under key 0 overrides it, and an entry for the given nonzero viewport overrides
        /// that. For example, with entries {0: A, 5: B}, viewport 5 gives B, viewport 7 gives A,
        /// and viewport 0 gives A.
        /// </summary>
        public FlangeTypeFlag get_FlangeType( UInt32 viewportID ) {
            FlangeTypeFlag value = FlangeTypeFlag.Flange3;
            value = this.EnablePropertyFlangeType ? value : FlangeTypeFlag.None;
            if ( this.EnablePropertyFlangeType ) {
                if ( this.flangeTypes != null ) {
                    FlangeTypeFlag vpValue = FlangeTypeFlag.Flange3;
                    value = this.flangeTypes.TryGetValue( 0u, out vpValue ) ? vpValue : value;
                    if ( viewportID != 0 ) value = this.flangeTypes.TryGetValue( viewportID, out vpValue ) ? vpValue : value;
                }
            }
            GC.KeepAlive( this );
            return value;
        }
        public void set_FlangeType( UInt32 viewportID, FlangeTypeFlag value )
        {
            // When enabled, the map is created on the first call, with its own Backup, even if
            // nothing is then stored.
            if ( !this.EnablePropertyFlangeType ) return;
            if ( this.flangeTypes == null ) {
                this.Backup();
                this.flangeTypes = new Dictionary<uint, FlangeTypeFlag>();
            }
            // When the effective value already matches, a nonzero viewport returns without adding
            // an entry. Viewport 0 also returns when the map is empty or holds only key 0.
            // Otherwise it falls through, so that the per-viewport overrides get cleared.
            if ( this.get_FlangeType( viewportID ) == value ) {
                if ( viewportID != 0 ) return;
                if ( this.flangeTypes != null && this.flangeTypes.Count == 0 ) {
                    GC.KeepAlive( this );
                    return;
                }
                if ( this.flangeTypes != null && this.flangeTypes.Count == 1 && this.flangeTypes.ContainsKey( 0u ) ) {
                    GC.KeepAlive( this );
                    return;
                }
            }
            this.Backup();
            // Writing viewport 0 clears every entry first, so the new default then applies to all
            // viewports. Writing a nonzero viewport adds or replaces only that viewport's entry.
            if ( viewportID == 0 ) this.flangeTypes.Clear();
            this.flangeTypes[ viewportID ] = value;
            GC.KeepAlive( this );
        }

        public DisplayLevelFlag get_DisplayLevel( UInt32 viewportID ) {
            // Same resolution order as get_FlangeType, except that the base value is Normal
            // whether or not the property is enabled.
            DisplayLevelFlag value = DisplayLevelFlag.Normal;
            if ( this.EnablePropertyDisplayLevel ) {
                if ( this.displayLevels != null ) {
                    DisplayLevelFlag vpValue = DisplayLevelFlag.Normal;
                    value = this.displayLevels.TryGetValue( 0u, out vpValue ) ? vpValue : value;
                    if ( viewportID != 0 ) value = this.displayLevels.TryGetValue( viewportID, out vpValue ) ? vpValue : value;
                }
            }
            GC.KeepAlive( this );
            return value;
        }
        public void set_DisplayLevel( UInt32 viewportID, DisplayLevelFlag value )
        {
            if ( !this.EnablePropertyDisplayLevel ) return;
            // The same early-return rules as set_FlangeType apply, but here a null map also
            // returns.
            if ( this.get_DisplayLevel( viewportID ) == value ) {
                if ( viewportID != 0 ) return;
                if ( this.displayLevels == null || this.displayLevels.Count == 0 ) {
                    GC.KeepAlive( this );
                    return;
                }
                if ( this.displayLevels.Count == 1 && this.displayLevels.ContainsKey( 0u ) ) {
                    GC.KeepAlive( this );
                    return;
                }
            }
            // Unlike set_FlangeType, the map is created only after Backup and only when a value is
            // actually written. Writing viewport 0 clears all overrides before storing the new
            // default.
            this.Backup();
            if ( this.displayLevels == null ) {
                this.displayLevels = new Dictionary< uint, DisplayLevelFlag >();
            }
            if ( viewportID == 0 ) this.displayLevels.Clear();
            this.displayLevels[ viewportID ] = value;
            GC.KeepAlive( this );
        }
    }
}
