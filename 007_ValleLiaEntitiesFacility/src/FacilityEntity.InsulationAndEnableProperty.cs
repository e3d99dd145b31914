/*
 * Holds the part of a facility part entity that deals with chained connection items and the values
 * shown on its property panel. The short-key indexer looks up chained items, and the connection
 * checks, the fabrication flags and the single-line flags all build on it. Setters for insulation,
 * pen and purpose values call Backup before changing a field. The insulation properties depend on
 * one another: IsInsulation is derived from InsulationThickness, which in turn depends on
 * IsAutoInsulation. Most Enable* getters combine type tests, EntityType strings and the sizes of
 * chained items 1 and 2 to decide whether an input field appears.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    #region FacilityEntity
    /// <summary>
    /// ダクト、パイプ、機器類の様な部品図形の親クラスです。
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        #region アイテム操作

        /// <summary>
        /// 指定された番号のアイテムを返します。
        /// </summary>
        /// <param name="no">インデックス番号です。</param>
        /// <returns>チェーン図形です。</returns>
        public ChainedItem get_ChainedItem(short index) { return this[index]; }

        /// <summary>
        /// Same lookup as get_ChainedItem; both forward to the indexer, so all three return the
        /// same item or null for a given key.
        /// </summary>
        public ChainedItem GetItem(short no) { return this[no]; }

        /// <summary>
        /// Returns the chained item stored under the given key, or null when the item dictionary is
        /// missing or has no such key. Keys are looked up as-is and are not positions, so an entity
        /// with items 1 and 2 returns null for 0.
        /// </summary>
        public virtual ChainedItem this[short no]
        {
            get
            {
                if (items != null && items.ContainsKey(no))
                {
                    ChainedItem chainedItem = items[no];
                    // GC.KeepAlive keeps this entity reachable until after the item has been read;
                    // the same call appears before most returns in this class.
                    GC.KeepAlive(this);
                    return chainedItem;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        #endregion

        #region 他の部品に接続されているかどうか

        /// <summary>
        /// Checks whether the connect item of the other entity lies on the line that starts at the
        /// connection position and runs along the connection vector. It passes when targetItem is
        /// null or the other entity has free chained items, and it fails when the other entity has
        /// no item under connectItemNo.
        /// </summary>
        private bool CanContainerConnectedEntity_Position(ChainedItem targetItem, FacilityEntity facilityEntity, short connectItemNo)
        {
            if (targetItem != null && !facilityEntity.IsFreeChainedItemParts())
            {
                ChainedItem chainedItem = facilityEntity[connectItemNo];
                if (chainedItem == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // GetConnectedVectorAndPosition fills point2 and point3 by reference and returns
                // the direction vector. point5 is a second point on the line, and point6 is point2
                // projected onto the line through point3 and point5. For example, with point3 =
                // (0,0), vector (10,0) and point2 = (5,0), the projection is (5,0), so the check
                // passes; point2 = (5,3) projects to (5,0) and fails.
                Point point2 = new Point(), point3 = new Point(),
                    point4 = GetConnectedVectorAndPosition(targetItem, facilityEntity, chainedItem, ref point2, ref point3),
                    point5 = point3 + point4,
                    point6 = Line.Project(point3, point5, point2);
                bool flag = point6.IsNear(point2);
                GC.KeepAlive(this);
                return flag;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Compares the size of targetItem with the size of the other entity's connect item, using
        /// the size table from the document settings. The early true and false returns follow the
        /// same rules as the position check.
        /// </summary>
        private bool CanContainerConnectedEntity_Size(ChainedItem targetItem, FacilityEntity facilityEntity, short connectItemNo)
        {
            if (targetItem != null && !facilityEntity.IsFreeChainedItemParts())
            {
                ChainedItem targetItem2 = facilityEntity[connectItemNo];
                if (targetItem2 == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                bool boolean;
                // When both sizes are duct types, the comparison goes through the chained item's
                // IsEqualsSize. Any other pair is compared with Size.IsEquals on the two sizes.
                if (targetItem.Size.IsDuctType() && targetItem2.Size.IsDuctType())
                {
                    boolean = targetItem.IsEqualsSize(targetItem2, Size.GetSizeTable(DocumentSettings));
                    GC.KeepAlive(this);
                    return boolean;
                }
                Size size = targetItem2.Size;
                boolean = targetItem.Size.IsEquals(size, Size.GetSizeTable(DocumentSettings));
                GC.KeepAlive(this);
                return boolean;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Decides whether the layers allow a connection. The checks pass straight away when either
        /// entity is a machine, when either is not on an up-purpose layer, or when both already
        /// have a nonzero ContainerID. Only if none of these holds do the layer IDs have to match.
        /// </summary>
        private bool CanContainerConnectedEntity_Layer(FacilityEntity facilityEntity, ReplacedInformation replacedInfo)
        {
            if (IsMachine() || facilityEntity.IsMachine())
            {
                GC.KeepAlive(this);
                return true;
            }
            if (!IsUpPurposeLayer(true) || !facilityEntity.IsUpPurposeLayer(true))
            {
                GC.KeepAlive(this);
                return true;
            }
            if (ContainerID != 0U && facilityEntity.ContainerID != 0U)
            {
                GC.KeepAlive(this);
                return true;
            }
            // The other entity's layer ID is mapped through replacedInfo when it has an entry. For
            // example, with a mapping of 7 to 12 and this LayerID of 12, an entity on layer 7
            // passes.
            uint key = facilityEntity.LayerID;
            if (replacedInfo != null && replacedInfo.Dictionary.ContainsKey(key))
                key = replacedInfo.Dictionary[key];
            int boolean;
            if (LayerID == key)
                boolean = 1;
            else
                boolean = 0;
            return( boolean != 0 );
        }

        #endregion

        #region 寸法単位

        /// <summary>
        /// Starts from "A" and, when the entity belongs to a container tree, lets
        /// GetNextFormatedSizeUnit replace the value by reference, starting from the node returned
        /// by GetContainerNode. A fresh dictionary is passed on every read. With no container node
        /// the result stays "A".
        /// </summary>
        public virtual string FormatedSizeUnit
        {
            get
            {
                string formatedSizeUnit = "A";
                ContainerNode rootContainerNode = GetContainerNode();
                if (rootContainerNode != null)
                {
                    Dictionary<uint, ContainerNode> dictionary = new Dictionary<uint, ContainerNode>();
                    GetNextFormatedSizeUnit(dictionary, rootContainerNode, ref formatedSizeUnit);
                }
                return formatedSizeUnit;
            }
        }

        #endregion
        
        #region 保冷

        /// <summary>保冷厚さです。</summary>
        public virtual double InsulationThickness
        {
            // In auto mode the thickness is computed each time by GetAutoInsulationThickness and
            // the stored field is ignored. The setter always writes the stored field, even in auto
            // mode.
            get
            {
                if (IsAutoInsulation)
                    return GetAutoInsulationThickness();
                else
                    return insulationThickness;
            }
            set
            {
                // Compares against the stored field rather than the getter's result, so Backup
                // runs only when the stored value actually changes.
                if (insulationThickness != value )
                {
                    Backup();
                    insulationThickness = value;
                }
            }
        }

        public virtual bool InsulationFlag
        {
            get
            {
                return insulationFlag;
            }
            set
            {
                if( insulationFlag != value )
                {
                    Backup();
                    insulationFlag = value;
                }
            }
        }

        /// <summary>
        /// 自動保冷。
        /// </summary>
        public virtual bool IsAutoInsulation
        {
            get
            {
                return isAutoInsulation;
            }
            // Turning auto mode off copies the currently computed thickness into the stored field,
            // so the displayed value stays the same. If that value is near zero, insulation is
            // also switched off.
            set
            {
                if( isAutoInsulation != value )
                {
                    Backup();
                    this.isAutoInsulation = value;

                    if(!value)
                    {
                        // This runs after isAutoInsulation has been cleared, so the
                        // InsulationThickness setter stores the computed value, and the getter
                        // then reads it back from the field.
                        InsulationThickness = GetAutoInsulationThickness();
                        if(Calc.IsNearZero(InsulationThickness))
                            IsInsulation = false;
                    }
                }
            }
        }

        /// <summary>
        /// 保冷。
        /// </summary>
        public virtual bool IsInsulation
        {
            get
            {
                // Insulation counts as on exactly when the effective thickness is positive. In
                // auto mode it therefore follows the computed thickness.
                return (byte)(((InsulationThickness > 0)?1:0)) != 0;
            }
            // Only manual mode changes the thickness: switching on sets 25 and switching off sets
            // 0. In auto mode the call only runs Backup, and the value read back is still taken
            // from the computed thickness.
            set
            {
                if (IsInsulation != value)
                {
                    Backup();

                    if(!IsAutoInsulation)
                    {
                        InsulationThickness = (value ? 25d : 0);
                    }
                }
            }
        }

        /// <summary>保冷基礎表示フラグです。</summary>
        public virtual bool InsulationBasicNotDisp
        {
            get
            {
                return insulationBasicNotDisp;
            }
            set
            {
                if (insulationBasicNotDisp != value)
                {
                    Backup();
                    insulationBasicNotDisp = value;
                }
            }
        }

        /// <summary>保冷表示フラグです。</summary>
        /// <remarks>プロパティパネルでは、こっちが保冷です。</remarks>
        public virtual bool InsulationDisp
        {
            // Both paths return IsInsulationDisp for the current viewport, so the result depends
            // only on that call.
            get
            {
                if (IsInsulation && IsInsulationDisp(CurrentViewportID))
                    return true;
                return IsInsulationDisp(CurrentViewportID);
            }
        }

        #endregion

        #region 1線線幅と線種

        /// <summary>1線線幅です。</summary>
        public virtual short SinglePenWidth
        {
            get
            {
                return singlePenWidth;
            }
            // The pen width and pen pattern setters follow the same rule: Backup runs only when
            // the stored short actually changes.
            set
            {
                if (singlePenWidth != value)
                {
                    Backup();
                    singlePenWidth = value;
                }
            }
        }

        /// <summary>1線線種です。</summary>
        public virtual short SinglePenPattern
        {
            get
            {
                return singlePenPattern;
            }
            set
            {
                if (singlePenPattern != value)
                {
                    Backup();
                    singlePenPattern = value;
                }
            }
        }

        #endregion

        #region 先回工
        public virtual uint ContainerID
        {
            // Starts from the stored ID, and GetBackupContainerID may replace it by reference, so
            // the value read can differ from the field.
            get
            {
                uint containerID = this.containerID;
                GetBackupContainerID(ref containerID);
                return containerID;
            }
			// The comparison uses the stored field, not the getter's result.
			set
			{
				Damper damper;
				Joint damper2;
				uint containerID = this.containerID;
                if (containerID != value)
                {
                    // Clearing the container runs Backup and SetConnectEnd(true) and resets
                    // per-type state: a Joint gets loose flange tube thickness 0 and a Damper gets
                    // ResetPrimitivesReverse. Setting a nonzero ID instead passes the previous
                    // stored ID to BackupContainerID and does not call Backup.
                    if (value == 0U)
                    {
                        Backup();
                        SetConnectEnd(true);
                        if ((damper2 = this as Joint) != null)
                        {
                            Point point = new Point();
                            damper2.SetLooseFlangeTubeThickness(0.0, ref point);
                        }

                        if ((damper = this as Damper) != null)
                        {
                            damper.ResetPrimitivesReverse();
                        }
                    }
                    else
                    {
                        BackupContainerID(containerID);
                    }
                    this.containerID = value;
                }
			}
        }

        public virtual uint PurposeID
        {
            get
            {
                return purposeID;
            }
            // Backup runs only when the purpose ID actually changes.
            set
            {
                if (purposeID != value)
                {
                    Backup();
                    purposeID = value;
                }
            }
        }

        #endregion

        #region 行き先

        public virtual string Destination
        {
            // When the destination field is enabled, a non-empty "行き先" property value wins.
            // Otherwise the "主管" entry is read from the PartsLaunguageKeys list that matches the
            // parts language: the JP list for JP, the EN list for EN, and the CN list for every
            // other language.
            get
            {
                if (EnablePropertyDestination)
                {
                    string destination = null;
                    if (TryGetPropertyValue("行き先", ref destination) && !string.IsNullOrEmpty(destination))
                    {
                        GC.KeepAlive(this);
                        return destination;
                    }
                }
                ValueList valueList;
                SpotPartsTreeLanguage language = PartsID.GetPartsLanguage();
                if (language == ValleLia.Tools.SpotPartsTreeLanguage.JP)
                    valueList = Application.ValueLists_JP["PartsLaunguageKeys"];
                else if (language == ValleLia.Tools.SpotPartsTreeLanguage.EN)
                    valueList = Application.ValueLists_EN["PartsLaunguageKeys"];
                else
                    valueList = Application.ValueLists_CN["PartsLaunguageKeys"];
                string temp = valueList.get_ValueOfName("主管");
                GC.KeepAlive(this);
                return temp;
            }
            // When the destination field is disabled, the value is dropped without any error.
            // Otherwise it is written as the "行き先" parts system data.
            set
            {
                if (EnablePropertyDestination)
                    set_PartsSystemData("行き先", value);
            }
        }

        #endregion

        public virtual bool IsLibraryCache
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the point of PartsAlignmentInfo on each access.
        /// </summary>
        public virtual Point MarkPoint
        {
            get
            {
                PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
                return partsAlignmentInfo.Point;
            }
        }

        #region プロパティパネル表示制御

        /// <summary>保冷入力フィールドを表示するか</summary>
        public virtual bool EnablePropertyInsulation
        {
            // The insulation input appears for every entity that is not electric.
            get { return (byte)(((!IsElectric()) ? 1 : 0)) != 0; }
        }

        /// <value>保冷自動入力フィールドを表示するか</value>
        public virtual bool EnablePropertyAutoInsulation
        {
            // Follows the insulation field, so the auto checkbox appears and disappears together
            // with the thickness input.
            get { return EnablePropertyInsulation; }
        }

        public virtual bool EnablePropertyPurpose
        {
            get { return true; }
        }

        public virtual bool EnablePropertyPartsSubSet
        {
            get
            {
                // Non-electric entities always get the subset field. Among electric entities, only
                // pipes, cable pipes, busducts and racks get it.
                return (byte)(((!IsElectric() || IsElPipe() || IsElCablePipe() ||
                    IsElBusduct() || IsElRack()) ? 1 : 0)) != 0;
            }
        }

        public virtual bool EnablePropertyDoubleSingle
        {
            get
            {
                // Narrower than the subset rule: among electric entities only pipes and cable
                // pipes qualify, so busducts and racks are left out.
                return (byte)(((!IsElectric() || IsElPipe() || IsElCablePipe()) ? 1 : 0)) != 0;
            }
        }

        public virtual bool EnablePropertySingleID
        {
            get
            {
                // Needs the double/single rule and additionally leaves out unit charts.
                return (byte)(((EnablePropertyDoubleSingle && !IsUnitChart()) ? 1 : 0)) != 0;
            }
        }

        public string SingleIDForProperty
        {
            // For an entity in a route container that has single IDs, the result lists only the
            // IDs that resolve to a SingleLine, sorted in ascending order. For example, IDs 12 and
            // 5 give "5, 12". If none of them resolves, the result is an empty string. In every
            // other case the entity's own ID is returned as text.
            get
            {
                ContainerNode containerNode = GetContainerNode();
                if (containerNode != null && containerNode.Movement.IsRoute() && containerNode.SingleIDCount > 0)
                {
                    List<uint> value = new List<uint>();
                    for (int i = 0; i < containerNode.SingleIDCount; ++i)
                    {
                        DbEntity dbEntity = FindEntity(containerNode.get_SingleID(i));
                        if (dbEntity is SingleLine)
                            value.Add(containerNode.get_SingleID(i));
                    }
                    value.Sort();
                    string temp = string.Join(", ", value);
                    GC.KeepAlive(this);
                    return temp;
                }
                else
                {
                    string temp = ID.ToString();
                    GC.KeepAlive(this);
                    return temp;
                }
            }
        }

        public virtual bool EnablePropertySingleSizeAxis
        {
            get
            {
                // Reads SymbolSizeX and SymbolSizeY from the symbol parts item, defaulting each to
                // "0". The axis field appears only when a parts item exists and at least one of
                // the two sizes is not near zero.
                PartsItem partsItem = GetSymbolPartsItem();
                if (partsItem == null)
                    return false;
                double value1 = StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeX", "0"));
                double value2 = StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeY", "0"));
                if (Calc.IsNearZero(value1) && Calc.IsNearZero(value2))
                    return false;
                GC.KeepAlive(this);
                return true;
            }
        }

        public virtual bool EnablePropertyFlowDisp
        {
            get
            {
                // Flow display is offered only for entities that are neither electric nor
                // machines.
                return (byte)((!IsElectric() && !IsMachine()) ? 1 : 0) != 0;
            }
        }

        public virtual bool EnablePropertyDestination
        {
            // The checks run in order, and the first one that fails returns false. Only pipes
            // qualify, and never in plan mode. A question part with a purpose that is not a pipe
            // purpose fails. A junction (shape "J" or action type Junction) must be a poly header
            // or poly header part. Finally, the entity needs a destination or the Polykan option.
            get
            {
                if (!IsPipe())
                    return false;
                if (Application.PlanMode)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (GetPurpose() != null && IsQuestionParts() && !IsPipePurpose())
                    return false;
                if (PartsShapeType == "J" || IsEqualsPartsData("動作タイプ", "Junction"))
                {
                    if (!IsPolyHeader() && !IsPolyHeaderParts())
                        return false;
                }
                if (!HaveDestination() && !Application.Info.PolykanOption)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
        }

        public virtual bool EnablePropertySingleScale
        {
            get
            {
                // External entities never show the single scale field. For all others the answer
                // comes from EnablePropertySingleScaleEntity.
                if (this.IsExternal)
                {
                    return false;
                }
                return EnablePropertySingleScaleEntity;
            }
        }

        public virtual bool EnablePropertySingleHide
        {
            get
            {
                // Machines, junctions, electric entities other than pipe bends, and routes never
                // get the hide option.
                if (IsMachine() || PartsShapeType == "J" || IsEqualsPartsData("動作タイプ", "Junction"))
                    return false;
                if (IsElectric() && !IsPipeBend())
                    return false;
                if (IsRoute())
                    return false;
                // Ducts qualify only when their runtime type is exactly one of the listed classes.
                // The checks compare with GetType, so a subclass of these classes is not accepted.
                if (IsDuct() && GetType() != typeof(DuctJoint) && GetType() != typeof(Joint) && GetType() != typeof(Damper) && GetType() != typeof(SilentElbow) && GetType() != typeof(Silencer) && GetType() != typeof(PipeBend) && GetType() != typeof(FreeJoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // Every entity that passes these checks gets the option only while it is drawn as
                // single line in the current viewport.
                return (byte)(((IsSingle(CurrentViewportID)) ? 1 : 0)) != 0;
            }
        }

        public virtual bool EnablePropertyFlangeType
        {
            get
            {
                // Applies only to non-unit-chart ducts that are not diffusers. For Pipe, Duct and
                // Chamber the result depends on one specific EntityType string each, and the types
                // are matched exactly.
                if (!IsUnitChart() && IsDuctNotDiffuser())
                {
                    if (GetType() == typeof(Pipe))
                    {
                        bool value = EntityType == "Facility.Pipe.CircleDuct";
                        GC.KeepAlive(this);
                        return value;
                    }
                    if (GetType() == typeof(Duct))
                    {
                        bool value = EntityType == "Facility.Duct.Duct";
                        GC.KeepAlive(this);
                        return value;
                    }
                    if (GetType() == typeof(Chamber))
                    {
                        bool value = EntityType == "Facility.Chamber.ConnectingDuct";
                        GC.KeepAlive(this);
                        return value;
                    }
                    if (GetType() == typeof(DuctJoint))
                    {
                        GC.KeepAlive(this);
                        // For a duct joint, edge flange, edge woven wire and cardboard duct
                        // variants have no flange type.
                        return ((EntityType != "Facility.DuctJoint.EdgeFlange" && EntityType != "Facility.DuctJoint.EdgeWovenWire" && !IsCardboardDuct()) ? 1 : 0) != 0;
                    }
                    // An air volume part needs adjustable size and a rectangular duct size on
                    // chained item 1 or item 2. A null item or a null size counts as not
                    // rectangular.
                    if (GetType() == typeof(AirVolume))
                    {
                        if (!((AirVolume)this).IsAdjustAirVolumeSize)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        int boolean;
                        if ((this[1] != null && this[1].Size != null && this[1].Size.IsRectDuctType())
                            || (this[2] != null && this[2].Size != null && this[2].Size.IsRectDuctType()))
                            boolean = 1;
                        else
                            boolean = 0;
                        GC.KeepAlive(this);
                        return (byte)boolean != 0;
                    }
                    // All other duct types except Joint, PipeBend and Gasket qualify when item 1
                    // or item 2 is in the rectangular metal duct category. Joint, PipeBend and
                    // Gasket fall through to false.
                    if (!(GetType() == typeof(Joint) || GetType() == typeof(PipeBend) || GetType() == typeof(Gasket)))
                    {
                        int boolean;
                        if ((this[1] != null && this[1].Size != null && this[1].Size.IsRectMetalDuctCategory())
                            || (this[2] != null && this[2].Size != null && this[2].Size.IsRectMetalDuctCategory()))
                            boolean = 1;
                        else
                            boolean = 0;
                        GC.KeepAlive(this);
                        return (byte)boolean != 0;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
                else
                    return false;
            }
        }

        public virtual bool EnablePropertyDisplayLevel
        {
            get
            {
                // Uses the same rule as the beam type, so both fields appear together.
                return EnablePropertyElBeamType;
            }
        }

        public virtual bool EnablePropertyElBeamType
        {
            get
            {
                int boolean;
                // True only for the eight listed rack, rack bend, branch, splitter and fitting
                // entity types, compared as exact strings.
                if (EntityType == "Facility.ElRack.Rack" ||
                    EntityType == "Facility.ElRackBend.RackElbow" ||
                    EntityType == "Facility.ElRackBranch.RackBranch" ||
                    EntityType == "Facility.ElRackSplitter.RackSplitter" ||
                    EntityType == "Facility.ElRackSpBranch.RackSpBranch" ||
                    EntityType == "Facility.ElRackStraight.RackFitting" ||
                    EntityType == "Facility.ElRackSpBranch.RackFittingSpBranch" ||
                    EntityType == "Facility.ElRackBend.RackFittingElbow")
                    boolean = 1;
                else
                    boolean = 0;
                GC.KeepAlive(this);
                return (byte)boolean != 0;
            }
        }

        public virtual bool EnablePropertySingleSize
        {
            get
            {
                // Routes never get the single size field. Every other entity gets it in single
                // paper mode or when it is a design symbol.
                return (byte)((IsRoute() ? 0 : ((SinglePaperMode || IsDesignSymbol()) ? 1 : 0))) != 0;
            }
        }

        public virtual bool EnablePropertySingleSizeVerticalPipe
        {
            get
            {
                // Rectangular ducts, rectangular duct parts, diffusers, chambers, duct boxes,
                // connecting ducts, pipe boxes, electric boxes, silent elbows and machines are
                // excluded.
                if (!IsMachine()
                    && !IsRectDuct()
                    && !this.IsRectDuctParts()
                    && !IsDiffuser()
                    && !(this).IsChamber()
                    && !(this).IsDuctBox()
                    && !(this).IsConnectingDuct()
                    && !IsPipeBox()
                    && !IsElBox()
                    && !(this).IsSilentElbow()
                    )
                {

                    // Every other entity qualifies unless one of its chained items has a
                    // rectangular duct size. An entity with no chained items qualifies.
                    if (this.ChainedItems !=  null)
                    {
                        if (this.ChainedItems.Count > 0)
                        {
                            foreach (var item in this.ChainedItems.Values)
                            {
                                var size = item.Size;
                                if(size != null)
                                {
                                    if(size.IsRectDuctType())
                                    {
                                        GC.KeepAlive(this);
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    return true;
                }
                else
                    return false;
            }
        }

        public virtual bool EnablePropertySingleSizeVerticalDuct
        {
            get
            {
                // Machines, diffusers, chambers, duct boxes and connecting ducts are excluded, and
                // every other entity also needs the VertialDuctPaperSize setting to be on.
                if (!IsMachine()
                    && !IsDiffuser()
                    && !(this).IsChamber()
                    && !(this).IsDuctBox()
                    && !(this).IsConnectingDuct()
                    )
                {
                    if (!this.SingleLineSetting.VertialDuctPaperSize)
                        return false;

                    // Rectangular ducts, rectangular duct parts and silent elbows always qualify
                    // at this point. All other entities qualify only when a chained item has a
                    // rectangular duct size, which is the opposite of the vertical pipe rule.
                    if (!IsRectDuct()
                    && !this.IsRectDuctParts() 
                    && !(this).IsSilentElbow()
                    )
                    {
                        if (this.ChainedItems != null)
                        {
                            if (this.ChainedItems.Count > 0)
                            {
                                foreach (var item in this.ChainedItems.Values)
                                {
                                    var size = item.Size;
                                    if (size != null)
                                    {
                                        if (size.IsRectDuctType())
                                        {
                                            GC.KeepAlive(this);
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        return false;
                    }
                    return true;
                }
                else
                    return false;
            }
        }

        public virtual bool EnablePropertyDuctFabricate
        {
            get
            {
                // Bump hoppers of either kind always qualify.
                if (IsBumpHopper() || IsCubeCylinderBumpHopper())
                {
                    return true;
                }
                else if (!(IsEdgeFlange() || IsEdgeWovenWire() || GetType() == typeof(Damper) || GetType() == typeof(AirVolume) || GetType() == typeof(ShortPipe)) ||
                    this[1] != null && this[1].Size != null && this[1].Size.IsRectDuctType())
                {
                    // A circle canvas is excluded. For every other entity the answer is the
                    // IsNumberingDuct flag registered for its EntityType, or false when no entry
                    // is found.
                    if (IsCanvas() && ((Canvas)this).GetEntityTypeEx() == "Facility.Canvas.CircleCanvas")
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    EntityInfo entityInfo = Application.EntityInfos[EntityType];
                    if (entityInfo != null)
                        return entityInfo.IsNumberingDuct;
                    GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
        }

        public virtual bool EnablePropertyDuctFabricateReinforcingHV
        {
            get
            {
                // Reinforcement fields apply to rectangular metal ducts that are not necks.
                return IsRectMetalDuct() && !IsNeck() ? true : false;
            }
        }

        public virtual bool EnablePropertyDuctFabricateOpening
        {
            // The opening group appears whenever either the width/height field or the diameter
            // field is shown.
            get { return (byte)((!(EnablePropertyDuctFabricateOpeningWH || EnablePropertyDuctFabricateOpeningD) ? 0 : 1)) != 0; }
        }

        public virtual bool EnablePropertyDuctFabricateOpeningWH
        {
            get
            {
                // Bump hoppers always get width/height openings. Otherwise the field follows the
                // reinforcement rule: a rectangular metal duct that is not a neck.
                if (IsBumpHopper() || IsCubeCylinderBumpHopper())
                {
                    return true;
                }
                return IsRectMetalDuct() && !IsNeck() ? true : false;
            }
        }

        public virtual bool EnablePropertyDuctFabricateOpeningD
        {
            get
            {
                // The diameter opening applies only to spiral T collars.
                return IsSpiralTCollar();
            }
        }

        public virtual bool EnablePropertyPipeFabricate
        {
            get
            {
                // Only entities that are neither ducts nor electric are considered. Among those,
                // only exact Pipe instances and nipples can qualify.
                if (!IsDuct() && !IsElectric())
                {
                    if (GetType() == typeof(Pipe))
                    {
                        Pipe pipe = (Pipe)this;
                        // A pipe needs both chained items 1 and 2 and must not be an inversion
                        // route. It then qualifies when its ends are apart, when both ends have
                        // the "オス" insert type, or when its bend length exceeds 0.001. A
                        // zero-length pipe without any of these does not qualify.
                        if (pipe[1] != null && pipe[2] != null)
                        {
                            if (pipe.IsInversionRoute())
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                            else
                            {
                                if (!pipe[1].Point.IsNear(pipe[2].Point))
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                                else if (pipe[1].InsertTypeName == "オス" && pipe[2].InsertTypeName == "オス")
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                                else if (pipe.BendLengthRealLines > 0.001)
                                {
                                    GC.KeepAlive(this);
                                    return true;
                                }
                            }
                        }
                        GC.KeepAlive(this);
                        return false;
                    }
                    else if (this.IsNipple())
                    {
                        // A nipple needs a container node and at least one pipe from GetPipes. Its
                        // parent-side route pipe and its first branch-side route pipe are then
                        // looked up among those pipes.
                        ContainerNode containerNode = GetContainerNode();
                        if (containerNode == null)
                            return false;
                        List<FacilityEntity> pipes = GetPipes();
                        if (pipes == null || pipes.Count == 0)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        DbEntities entities = new DbEntities();
                        foreach (FacilityEntity facilityEntity in pipes)
                            entities.Add(facilityEntity);
                        if (containerNode.GetRouteNodeOfParentSide() != null)
                        {
                            Pipe parentPipe = (Pipe)entities.Find(containerNode.GetRouteNodeOfParentSide().ID);
                            if (parentPipe != null)
                            {
                                // A neighbouring pipe found there rules the nipple out when it
                                // lacks item 1 or item 2, when its ends are apart, or when both
                                // ends have the "メス" insert type. A neighbour that is missing or
                                // not found does not block.
                                if (parentPipe[1] == null || parentPipe[2] == null || !parentPipe[1].Point.IsNear(parentPipe[2].Point) || parentPipe[1].InsertTypeName == "メス" && parentPipe[2].InsertTypeName == "メス")
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        if (containerNode.GetRouteNodeOfBranchSide(0) != null)
                        {
                            Pipe branchPipe = (Pipe)entities.Find(containerNode.GetRouteNodeOfBranchSide(0).ID);
                            if (branchPipe != null)
                            {
                                if (branchPipe[1] == null || branchPipe[2] == null || !branchPipe[1].Point.IsNear(branchPipe[2].Point) || branchPipe[1].InsertTypeName == "メス" && branchPipe[2].InsertTypeName == "メス")
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
        }

        public virtual bool EnablePropertyPartsID
        {
            // The parts ID field is hidden for bolt holes, access doors and symbol entities,
            // matched by exact EntityType string.
            get { return (byte)(((EntityType != "Facility.Machine.BoltHole" && EntityType != "Facility.Machine.Accessdoor" && EntityType != "Facility.Symbol.Symbol") ? 1 : 0)) != 0; }
        }

        public virtual bool EnablePropertyAutoDistributeVolume
        {
            get
            {
                // Chambers and entities outside a container tree are never offered automatic
                // volume distribution.
                if (this.IsChamber())
                {
                    return false;
                }

                var containerNode = this.GetContainerNode();

                if (containerNode == null)
                {
                    return false;
                }

                // Automatic distribution is offered when the parent node, or the first branch
                // node, has ID 0 and is a wedge node. The parent is checked first.
                if (containerNode.Parent != null && containerNode.Parent.ID == 0 && containerNode.Parent.IsWedgeNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }

                if (containerNode.get_Branch(0) != null && containerNode.get_Branch(0).ID == 0 && containerNode.get_Branch(0).IsWedgeNode())
                {
                    GC.KeepAlive(this);
                    return true;
                }
                
                return false;
            }
        }

        #endregion
    }
    #endregion
}
