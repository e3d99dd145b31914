/*
 * Part of the Joint entity: it applies edits to the joint's property values, builds the joint's
 * property sheet, compares a joint's shape with another joint, mirrors the joint and picks its IFC
 * class, together with a unit type that sets duct free-unit parameters from a joint. SetParameter
 * tries the shared note properties first, then the base class, then the joint-specific branches. A
 * size change resizes the matching chained ports, looks up a new PartsID with
 * PartsSubSet.FindByPath and passes the change to the owning Container. GetPropertyIDs chooses
 * which property IDs are listed and GetPropertyState chooses which are editable, and both derive
 * the size property ID from the size category in the same way. IsNearShape and
 * IsNearShapeForOverlapEntity compare alignment and port positions after shifting external
 * entities by their ExternalBasePoint.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using ValleLia.Math;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Forms.Controls;
    using ValleLia.Forms.Properties;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using ValleLia.Primitives;
    using ValleLia.Entities;
    using Point = ValleLia.Math.Point;
    using StringCollection = System.Collections.Specialized.StringCollection;

    /// <summary>
    /// サポートのジョイントのクラスです。
    /// </summary>
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        #region Public Methods
        #region Entity メンバ

		/// <summary>
		/// 特性値を変更します。
		/// </summary>
		/// <param name="name">特性値の名前</param>
		/// <param name="value">特性値</param>
        /// <returns>自身で変更したときにTrue</returns>
        public override bool SetParameter(string name, string value)
        {
            // The Japanese note name and "DrawingNote" hold one value. Both properties are written
            // so they stay equal. This check runs before the base class, so neither name is ever
            // handled by the base.
            if (name == "備考" || name == "DrawingNote")
            {
                SetPropertyValue("DrawingNote", value);
                SetPropertyValue("備考", value);
				return true;
            }
            // Only names the base class does not take reach the joint-specific branches below. The
            // result tells the caller whether this entity took the change.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            bool retValue = false;
            if (name == "PartsSubSetCode")
            {
                retValue = true;
                // A PartsSubSetCode edit is stored under the "略号" property.
                SetPropertyValue("略号", value);
            }
            else if (name == "NonAggregateOption")
            {
                this.NonAggregateOption = StringConvert.ToBoolean(value);
                retValue = true;
            }
            else if (name == "PipeSize"
                || Application.SizeTable.ContainsPropertyName(name)
                || name == "AirVolumeMeasurementPortSize")
            {
                // new_size is the string later passed to the container. It is the raw input unless
                // the measurement-port branch below rewrites it.
                string new_size = value;
                double pipe_size = StringConvert.ToDoubleFacilitySize(value);
                if (name == "AirVolumeMeasurementPortSize")
                {
                    // Measurement port sizes snap to two values: a parsed size up to 25 becomes
                    // 50, and anything larger becomes 75. For example, "20" gives 50 and "40"
                    // gives 75. An input that parses to 0 also becomes 50, so for this property
                    // the zero branch below is not reached.
                    pipe_size = (pipe_size <= 25) ? 50 : 75;
                    new_size = pipe_size.ToString();
                }

                // A size that parses to zero changes no parts. In plan mode the joint is marked as
                // having an unfixed size, and the change is still reported as handled.
                if (pipe_size == 0)
                {
                    if (Application.PlanMode)
                        this.UnfixedSize = true;
                    return true;
                }

                // Resizing needs chained ports and a non-zero current property size. A joint with
                // no chained items, or with an empty or zero current size, skips the resize and
                // reaches the return true below with nothing changed.
                if (this.ChainedItems != null && this.ChainedItems.Count > 0)
                {
                    string propertySize = this.GetPropertySize();
                    if (!string.IsNullOrEmpty(propertySize))
                    {
                        // optSize is the current size. Only ports whose first size value equals it
                        // are resized to the new size.
                        double optSize = StringConvert.ToDouble(propertySize);
                        if (optSize != 0)
                        {
                            // The part search runs on a separate ChainedItems instance filled by
                            // Copy. Ports removed below are removed from that instance, not from
                            // the joint's own collection.
                            ChainedItems chains = new ChainedItems();
                            chains.Copy(this.ChainedItems);

                            string shape = this.PartsShapeType;
                            List<short> removeList = new List<short>();
                            List<short> matchList = new List<short>();
                            foreach (ChainedItem chain in chains.Dictionary.Values)
                            {
                                // When a shape type is set, ports that
                                // Movement.IsMatchPortNoForShapeType rejects are queued for
                                // removal and skipped for resizing. Removal waits until after the
                                // loop because the dictionary is being enumerated.
                                if (!string.IsNullOrEmpty(shape)
                                    && !Movement.IsMatchPortNoForShapeType(shape, chain.No))
                                {
                                    removeList.Add(chain.No);
                                    continue;
                                }
                                Size chainSize = chain.Size;
                                if (chainSize != null
                                    && chainSize.Value1 == optSize)
                                {
                                    // Each matching port number is recorded once and later given
                                    // to the container so it resizes the same ports. Example: with
                                    // a current size of 100 and a new size of 150, ports 1 and 2
                                    // at 100 become 150 and are listed, while port 3 at 50 is left
                                    // alone.
                                    if (!matchList.Contains(chain.No))
                                    {
                                        matchList.Add(chain.No);
                                        chain.Size.Value1 = pipe_size;
                                    }
                                }
                            }
                            // 決められたポートでは使用していないポートを削除
                            foreach (short no in removeList)
                            {
                                chains.Remove(no);
                            }
                            // Searches the document's size table and the joint's parts sheets for
                            // a part that matches the current PartsID with the resized port set.
                            PartsID partsId = PartsSubSet.FindByPath
                                (Size.GetSizeTable(this.DocumentSettings),
                                this.PartsID, chains, this.GetPartsSheets()); 
                            // Any non-empty result counts as handled, but PartsID is replaced only
                            // when the result carries an ItemID.
                            if (partsId != null && !partsId.IsEmpty())
                            {
                                retValue = true;
                                if (!string.IsNullOrEmpty(partsId.ItemID))
                                {
                                    this.PartsID = partsId;

                                    // Only a joint outside any container (ContainerID 0) has its
                                    // unfixed-size mark cleared here.
                                    if (this.ContainerID == 0)
                                    {
                                        this.UnfixedSize = false;
                                    }
                                }
                            }
                            // When the joint belongs to a container, the container receives the
                            // original property name, the new_size string and the matched port
                            // numbers so it can change the route size.
                            Container container = this.FindEntity(this.ContainerID)
                                as Container;
                            if (container != null)
                            {
                                container.ChangeRouteSizeContainer
                                    (this, name, new_size, matchList.ToArray());
                                retValue = true;
                            }
                            // Returns false only when no part was found and there is no container.
                            return retValue;
                        }
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            else if (name == "T16")
            {
                // T16 can be set only when IsUseT16 allows it. Otherwise the change is reported as
                // not handled.
                if (!IsUseT16())
                    return retValue;
                T16 = StringConvert.ToBoolean(value);
                retValue = true;
            }
            else
            {
                // Remaining names go to SetContainerParameter first. MutationLength is checked
                // only when SetContainerParameter does not take the name.
                if (SetContainerParameter(name, value))
                    return true;
                if (name == "MutationLength")
                {
                    SetMutationLength(StringConvert.ToDouble(value));
                    GC.KeepAlive(this);
                    return true;
                }
            }
            // Names that no branch handled end here as false, as does a T16 edit that IsUseT16
            // does not allow.
            return retValue;
        }

        /// <summary>
        /// Extends the base property ID list with joint-specific IDs, each added only when its
        /// condition holds. GetPropertyState then decides whether each listed ID is editable.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection str_collect = base.GetPropertyIDs(arg);

            // The subset code and joint selection are listed only for joints inside a container.
            if (this.ContainerID > 0)
            {
                str_collect.Add("PartsSubSet.PartsSubSetCode");
                str_collect.Add("PartsSubSet.Joint");
            }
            // Junction-type joints get no size property. A measurement port lists its own size
            // property instead of the size list's.
            if (!IsEqualsPartsData("動作タイプ", "Junction"))
            {
                if (this.IsAirVolumeMeasurementPort())
                {
                    str_collect.Add("Route.AirVolumeMeasurementPortSize");
                }
                else
                {
                    // The size ID uses the first property name of the size list for the joint's
                    // size category. It falls back to Route.PipeSize when the category is empty or
                    // Application.SizeTable returns no list for it.
                    SizeList list;
                    string size_category = this.GetSizeCategory();
                    list = null;
                    if (!string.IsNullOrEmpty(size_category))
                        list = Application.SizeTable[size_category];
                    if (list != null)
                    {
                        string size_prefix = "Route" + ".";
                        str_collect.Add(size_prefix + list.PropertyName1);
                    }
                    else
                        str_collect.Add("Route.PipeSize");
                }
            }
            str_collect.Add("FormatedString.FormatedSize");
            // Aggregate options need the option flag in Application.Info and aggregation enabled
            // on the joint. The joint must also be included in aggregation, or the caller must ask
            // to ignore that exclusion. Electric joints never get these IDs.
            if (Application.Info.PolykanOption && this.EnableAggregate)
            {
                if (!this.NonAggregate || arg.IgnoreNonAggregate)
                {
                    if (!this.IsElectric())
                    {
                        str_collect.Add("Aggregate.NonAggregateOption");
                        str_collect.Add("Aggregate.OptionNames");
                        str_collect.Add("Aggregate.Options");
                    }
                }
            }
			if (this.IsDuct())
			{
				str_collect.Add("Calculation.AirVolume");
				str_collect.Add("Calculation.FlowVolumeDistribution");
                // Automatic distribution is offered only where flow can split: a joint with more
                // than two chained ports, or a wedge.
                if (ChainedItems.Count > 2 || IsWedge())
                {
                    str_collect.Add("Calculation.AutoDistributeAirVolume");
                }
			}
			else if (this.IsPipe())
			{
				str_collect.Add("Calculation.FlowVolume");
				str_collect.Add("Calculation.FlowVolumeDistribution");
                if (ChainedItems.Count > 2 || IsWedge())
                {
                    str_collect.Add("Calculation.AutoDistributeFlowVolume");
                }
			}
            // MutationLength is listed only when GetMutationChainedItemNo returns a positive port
            // number.
            if (GetMutationChainedItemNo() > 0)
            {
                str_collect.Add("Parts.MutationLength");
            }
            if (IsLooseFlange())
            {
                str_collect.Add("Parts.LooseFlangeTubeThickness");
            }
            // The note is always listed as Parts.DrawingNote. The Japanese-named duplicate is
            // removed so the value, which SetParameter keeps equal under both names, appears only
            // once.
            str_collect.Add("Parts.DrawingNote");
            if (str_collect.Contains("Parts.備考"))
            {
                str_collect.Remove("Parts.備考");
            }
            // 板厚(d)(単一項目)
            if (PartsID.IsSpiralDuctKurimotoSheetID(this.PartsSheetID) || PartsID.IsSpiralDuctFukagawaSheetID(this.PartsSheetID))
            {
                // The Contains checks keep each ID listed only once, in case the base list already
                // has it.
                if (!str_collect.Contains("Parts.ParameterWithUnit_板厚[mm]"))
                {
                    str_collect.Add("Parts.ParameterWithUnit_板厚[mm]");
                }
            }
            // 体系化情報
            if (!string.IsNullOrEmpty(systematicNameValveJoint) && systematicNumValveJoint > 0)
            {
                if (!str_collect.Contains("Fabricate.SystematicNumberingTypeName"))
                {
                    str_collect.Add("Fabricate.SystematicNumberingTypeName");
                }
                if (!str_collect.Contains("Fabricate.SystematicName"))
                {
                    str_collect.Add("Fabricate.SystematicName");
                }
                if (!str_collect.Contains("Fabricate.SystematicNumber"))
                {
                    str_collect.Add("Fabricate.SystematicNumber");
                }
            }
            GC.KeepAlive(this);
            // The base class merges the external parts property IDs into the final list.
            return base.UnionExternalPartsPropertyIDs(str_collect);
        }

        /// <summary>
        /// 特定のプロパティの状態を返します。
        /// </summary>
        /// <param name="propertyID">プロパティＩＤ</param>
        /// <returns>プロパティの状態コード</returns>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            // Starts from the base state and changes it only when the base reports ReadOnly, so
            // the joint can reopen chosen IDs for editing. Any other base state is kept as it is.
            DbEntity.PropertyState returnState =
                base.GetPropertyState(propertyID);

            if (returnState == DbEntity.PropertyState.ReadOnly)
            {
                string size_prefix, size_propertyId;
                // The size ID is derived exactly as in GetPropertyIDs, so whichever size ID the
                // list shows is the one made editable below.
                if (this.IsAirVolumeMeasurementPort())
                {
                    size_propertyId = "Route.AirVolumeMeasurementPortSize";
                }
                else
                {
                    SizeList list;
                    string size_category = this.GetSizeCategory();
                    list = null;
                    if (!string.IsNullOrEmpty(size_category))
                        list = Application.SizeTable[size_category];
                    if (list != null)
                    {
                        size_prefix = "Route" + ".";
                        size_propertyId = size_prefix + list.PropertyName1;
                    }
                    else
                        size_propertyId = "Route.PipeSize";
                }
                // IDs not named in this chain keep the ReadOnly state from the base.
                if (propertyID == size_propertyId)
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "PartsSubSet.PartsSubSetCode")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Route.PipeSize")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "PartsSubSet.Joint")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "FormatedString.FormatedSize")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Aggregate.NonAggregateOption")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Aggregate.OptionNames")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Aggregate.Options")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Calculation.FlowVolume")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Calculation.AirVolume")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Calculation.FlowVolumeDistribution")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Route.PipeDefaultDiameter")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Route.Pipe_1Diameter")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Parts.DrawingNote")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Parts.MutationLength")
                    returnState = DbEntity.PropertyState.Normal;
                else if (propertyID == "Parts.LooseFlangeTubeThickness")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Parts.ParameterWithUnit_板厚[mm]")
                {
                    returnState = DbEntity.PropertyState.ReadOnly;
                }
                // 体系化情報
                else if (propertyID == "Fabricate.NumberingIndividualName")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingIndividualNumber")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateName")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingFabricateNumber")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingUnitName")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingUnitNumber")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabName")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.NumberingPrefabNumber")
                    returnState = DbEntity.PropertyState.ReadOnly;
                else if (propertyID == "Fabricate.SystematicNumberingTypeName" 
                    || propertyID == "Fabricate.SystematicName" 
                    || propertyID == "Fabricate.SystematicNumber")
                {
                    if (!string.IsNullOrEmpty(systematicNameValveJoint) && systematicNumValveJoint > 0)
                    {
                        returnState = DbEntity.PropertyState.ReadOnly;
                    }
                    else
                    {
                        returnState = DbEntity.PropertyState.ReadOnly;
                    }
                }
            }
            // Any "Parts." ID that ends up Normal takes its final state from
            // GetExternalPartsPropertyState, with Normal passed as the default.
            if (returnState == DbEntity.PropertyState.Normal)
            {
                if (propertyID.StartsWith("Parts."))
                    returnState = this.GetExternalPartsPropertyState(
                        propertyID, (DbEntity.PropertyState.Normal));
            }
            return returnState;
        }

        /// <summary>
        /// Two joints count as near in shape only if the base test passes, their T16 flags agree,
        /// and their alignment and ports match in shared coordinates. An entity that is not a Joint
        /// is never near.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            Joint joint = entity as Joint;
            if (joint == null)
                return false;

            if (!base.IsNearShape(entity))
                return false;

            if (this.T16 != joint.T16)
            {
                GC.KeepAlive(this);
                return false;
            }
            // For an external entity, the alignment point is shifted by ExternalBasePoint so both
            // joints are compared in the same coordinates.
            PartsAlignmentInfo data1 = this.PartsAlignmentInfo;
            if (this.IsExternal)
            {
                Point externalBasePoint = this.ExternalBasePoint;
                data1.Point += externalBasePoint;
            }
            PartsAlignmentInfo data2 = joint.PartsAlignmentInfo;
            if (joint.IsExternal)
            {
                Point externalBasePoint = joint.ExternalBasePoint;
                data2.Point += externalBasePoint;
            }
            // Near-equal alignments still differ when only one joint is a mutation elbow. Two
            // mutation elbows must also have the same port count, and each port of this joint must
            // lie near the port with the same number on the other joint.
            if (data1.IsNearEqual(data2))
            {
                bool mutationElbow = this.IsMutationElbow();
                if (mutationElbow != joint.IsMutationElbow())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                else if (mutationElbow)
                {
                    if (this.ChainedItems.Count != joint.ChainedItems.Count)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    else if (this.ChainedItems.Count > 0)
                    {
                        ChainedItems chainedItems1 = this.ChainedItems;
                        if (this.IsExternal)
                        {
                            // An external joint's ports are moved by ExternalBasePoint on the
                            // result of Clone, not on the joint's own collection.
                            chainedItems1 = chainedItems1.Clone();
                            Point externalBasePoint = this.ExternalBasePoint;
                            chainedItems1.Move(externalBasePoint);
                        }
                        ChainedItems chainedItems2 = joint.ChainedItems;
                        if (joint.IsExternal)
                        {
                            chainedItems2 = chainedItems2.Clone();
                            Point externalBasePoint = joint.ExternalBasePoint;
                            chainedItems2.Move(externalBasePoint);
                        }
                        foreach (short portNo in chainedItems1.Keys)
                        {
                            ChainedItem chainedItem1 = chainedItems1[portNo];
                            // A port number missing on the other joint, or a port whose point is
                            // not near, makes the joints differ.
                            ChainedItem chainedItem2 = chainedItems2[portNo];
                            if (chainedItem2 != null)
                            {
                                if (chainedItem1.Point.IsNear(chainedItem2.Point))
                                    continue;
                                GC.KeepAlive(this);
                            }
                            else
                                GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            else if (!data1.Point.IsNear(data2.Point))
            {
                // The alignments differ and the alignment points are apart, so the shapes differ.
                GC.KeepAlive(this);
                return false;
            }
            else
            {
                
                // The alignments differ but their points are near. The joints still count as near
                // when their chained items, shifted for external joints, pass
                // IsNearShapeJointChainedItems.
                ChainedItems chainedItems1 = this.ChainedItems;
                if (this.IsExternal)
                {
                    chainedItems1 = chainedItems1.Clone();
                    Point externalBasePoint = this.ExternalBasePoint;
                    chainedItems1.Move(externalBasePoint);
                }
                ChainedItems chainedItems2 = joint.ChainedItems;
                if (joint.IsExternal)
                {
                    chainedItems2 = chainedItems2.Clone();
                    Point externalBasePoint = joint.ExternalBasePoint;
                    chainedItems2.Move(externalBasePoint);
                }
                if (!chainedItems1.IsNearShapeJointChainedItems(chainedItems2))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// dbEntityと重なっているかを返します。
        /// </summary>
        /// <param name="dbEntity">比較するdbEntity</param>
        /// <param name="drawingSurface">ビュー面インスタンス</param>
        /// <returns>近似条件に許容誤差で合致する場合にＴｒｕｅを返します</returns>
        public override bool IsNearShapeForOverlapEntity(
            DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            // Runs the same checks as IsNearShape. The only difference is the base test: the base
            // overlap test, which takes the drawing surface, replaces the base shape test.
            Joint joint = dbEntity as Joint;
            if (joint == null)
                return false;

            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
                return false;

            if (this.T16 != joint.T16)
            {
                GC.KeepAlive(this);
                return false;
            }
            PartsAlignmentInfo data1 = this.PartsAlignmentInfo;
            if (this.IsExternal)
            {
                Point externalBasePoint = this.ExternalBasePoint;
                data1.Point += externalBasePoint;
            }
            PartsAlignmentInfo data2 = joint.PartsAlignmentInfo;
            if (joint.IsExternal)
            {
                Point externalBasePoint = joint.ExternalBasePoint;
                data2.Point += externalBasePoint;
            }
            if (data1.IsNearEqual(data2))
            {
                bool mutationElbow = this.IsMutationElbow();
                if (mutationElbow != joint.IsMutationElbow())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                else if (mutationElbow)
                {
                    if (this.ChainedItems.Count != joint.ChainedItems.Count)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    else if (this.ChainedItems.Count > 0)
                    {
                        ChainedItems chainedItems1 = this.ChainedItems;
                        if (this.IsExternal)
                        {
                            chainedItems1 = chainedItems1.Clone();
                            Point externalBasePoint = this.ExternalBasePoint;
                            chainedItems1.Move(externalBasePoint);
                        }
                        ChainedItems chainedItems2 = joint.ChainedItems;
                        if (joint.IsExternal)
                        {
                            chainedItems2 = chainedItems2.Clone();
                            Point externalBasePoint = joint.ExternalBasePoint;
                            chainedItems2.Move(externalBasePoint);
                        }
                        foreach (short portNo in chainedItems1.Keys)
                        {
                            ChainedItem chainedItem1 = chainedItems1[portNo];
                            ChainedItem chainedItem2 = chainedItems2[portNo];
                            if (chainedItem2 != null)
                            {
                                if (chainedItem1.Point.IsNear(chainedItem2.Point))
                                    continue;
                                GC.KeepAlive(this);
                            }
                            else
                                GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            else if (!data1.Point.IsNear(data2.Point))
            {
                GC.KeepAlive(this);
                return false;
            }
            else
            {

                ChainedItems chainedItems1 = this.ChainedItems;
                if (this.IsExternal)
                {
                    chainedItems1 = chainedItems1.Clone();
                    Point externalBasePoint = this.ExternalBasePoint;
                    chainedItems1.Move(externalBasePoint);
                }
                ChainedItems chainedItems2 = joint.ChainedItems;
                if (joint.IsExternal)
                {
                    chainedItems2 = chainedItems2.Clone();
                    Point externalBasePoint = joint.ExternalBasePoint;
                    chainedItems2.Move(externalBasePoint);
                }
                if (!chainedItems1.IsNearShapeJointChainedItems(chainedItems2))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        
        /// <summary>
        /// 機器タイプに応じて、反転処理をします。
        /// </summary>
        /// <param name="arg">反転情報</param>
        public override void Reverse(ReverseArg arg)
        {
            // A joint in a container that is not a poly header is mirrored by the base class,
            // unless arg.NoContainerCheck is set. In every other case the joint is mirrored here.
            if (!IsPolyHeader() && ContainerID != 0 && !arg.NoContainerCheck)
            {
                base.Reverse(arg);
            }
            else
            {
                // The state is backed up before any change. The base point is offset by
                // arg.BasePoint while the alignment is mirrored and restored at the end, so the
                // mirror is taken about arg.BasePoint.
                base.Backup();
                this.BasePoint -= arg.BasePoint;
                PartsAlignmentInfo info = this.PartsAlignmentInfo;
                // For Y shapes, the Y vector is saved and mirrored on its own. After Vector and
                // Normal are mirrored, YVector is read again. If its component along the saved
                // vector is negative, Vector is replaced by the negated saved vector.
                if (PartsShapeType.StartsWith("Y"))
                {
                    info.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    Point vector12 = info.YVector;
                    vector12.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    info.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    info.Normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    Point zVector = info.YVector;
                    if (vector12.ComponentsOfVector(zVector) < 0)
                    {
                        Point vector2 = -vector12;
                        info.Vector = vector2;
                    }
                }
                else if (PartsShapeType.StartsWith("Z")
                    || PartsShapeType.StartsWith("T-90(D)")
                    || PartsShapeType.StartsWith("T-90(U)"))
                {
                    // Z and T-90 (D/U) shapes mirror with ReverseByYZ, and all other shapes with
                    // ReverseByXY.
                    info.ReverseByYZ(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                else
                {
                    info.ReverseByXY(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                // The mirrored alignment is assigned back before the base point is restored.
                this.PartsAlignmentInfo = info;
                this.BasePoint += arg.BasePoint;
                GC.KeepAlive(this);
            }
        }
        #endregion

        public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
        {
            // Unit charts take their IFC class from OriginEntityTypeName. Other joints use the
            // default lookup.
            if( IsUnitChart() )
            {
                // 単体図の場合
                return base.GetIfcEntityClass(
                    OriginEntityTypeName, representationType, schemaVersion);
            }

            return base.GetIfcEntityClass( representationType, schemaVersion);
        }

        #endregion
    }

    /// <summary>
    /// FabricateDuctUnitから機器タイプジョイントのダクトフリーユニットの生成パラメータを設定します。
    /// </summary>
	public partial class FabricateDuctUnitOfJoint : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfJoint()
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public FabricateDuctUnitOfJoint(Joint joint) : base(joint, false)
        {
            // Joint-specific settings are applied after the base constructor has set up the unit
            // from the joint.
            SetParameter(joint);
        }

        /// <summary>
        /// 複製元のデータをコピーします。
        /// </summary>
        /// <param name="ditem">複製元</param>
        public override void Copy(FabricateDuctUnit ditem)
        {
            // 複製元をコピーして保持します。
            base.Copy(ditem);
        }

        /// <summary>
        /// ダクトフリーユニットを複製します。
        /// </summary>
        public override FabricateDuctUnit Clone()
        {
            // Clone uses the parameterless constructor, which skips SetParameter. Copy then fills
            // the new unit, so its values come from this unit, not from a joint.
            FabricateDuctUnitOfJoint expansion = new FabricateDuctUnitOfJoint();
            expansion.Copy(this);
            return expansion;
        }

        /// <summary>
        /// ジョイントの場合の固有のパラメータを設定します。
        /// </summary>
        /// <param name="joint">ジョイント</param>
        private void SetParameter(Joint joint)
        {
			//            スパイラルの場合
            if (joint.PartsID.IsSpiralPartsSheet())
            {
                // For spiral parts sheets, a joint whose folder ID is "120" gets a duct thickness
                // of zero. Joints in other folders keep the value set by the base constructor.
                string folderId = "120";
                if (joint.PartsID.FolderID == folderId)
                {
                    ductThickness = 0;
                }
            }
        }
    }
}
