/*
 * Builds the argument object handed to container creation from the setting, condition, up/down and
 * flow panels, the shape fields and the start type-change and destination info, and answers small
 * yes/no questions by reading those panels. GetCreateContainerArg first resolves shapeType and
 * shapePath through the shared ductJointData provider, then copies them and the Top* counterparts
 * into the argument. It also changes the current container's CommandName and PipeSectionMarkType
 * as side effects. GetEntityData finds the entity, port, container node and slope-reference port
 * at a connection point. SetEntitySizeData then copies that connection's size into the creation
 * panel.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管作成コマンドを表します。
	/// </summary>
	public partial class PipingCreate : ValleLia.Commands.FacilityCommand
	{
		/// <summary>
		/// Container.Createに渡すためのデータを作成します。戻り値のCreateContainerArgには様々な処理で使用される
		/// データが格納されています。
		/// </summary>
		ValleLia.Entities.Facility.CreateContainerArg GetCreateContainerArg()
		{
			// Vertical alignment always comes from the setting panel, while horizontal alignment
			// stays 0 unless every test below passes.
			int alignmentV = settingPanel.VerticalAlignment;
			int alignmentH = 0;
			// Horizontal alignment is read only when materialMode is neither 0 nor 6, IsSingle
			// reports false, and the condition panel exists with alignment enabled; with
			// materialMode 6, for example, alignmentH is always 0.
			if (materialMode != 0 && !this.IsSingle() && materialMode != 6)
			{
				PipingCreateConditionPanel panel2 = this.conditionPanel;
				if (panel2 != null && panel2.EnabledAlignment)
				{
					alignmentH = this.conditionPanel.Alignment;
				}
			}
			// The size is fetched once and reused for the argument, for the text mode and for the
			// refrigerant check further down.
			ValleLia.Entities.FacilityItems.Size size = this.GetSize();
			ValleLia.Entities.Facility.CreateContainerArg createContainerArg = new ValleLia.Entities.Facility.CreateContainerArg();
			createContainerArg.Size = size;
			createContainerArg.AlignmentV = alignmentV;
			createContainerArg.AlignmentH = alignmentH;
			// These are defaults: OffsetLength may be replaced by the condition panel's value when
			// connecting, and DuctJointData may be replaced by a clone of the provider.
			createContainerArg.OffsetLength = 0.0;
			createContainerArg.ConnectHeight = false;
			createContainerArg.Direction = direction;
			createContainerArg.DuctJointData = null;
			createContainerArg.TextMode = IsRouteInfomationTextWithHeight(size);
			// The provider is created on first use and kept on the instance, so later calls reuse
			// the same object that LoadTypePath and GetContextPlanCapPath fill.
			if (this.ductJointData == null)
			{
				this.ductJointData = new SettingsProvider();
			}
			// LoadTypePath writes shapeType and shapePath by ref from the change fields, and
			// GetContextPlanCapPath may then adjust shapePath again. Both must run before the
			// fields are copied into the argument, or the argument would carry the previous
			// values.
			LoadTypePath(
				this.changeSubsetID,
				this.changeShapeType,
				this.changeShapePath,
				ref this.shapeType,
				ref this.shapePath,
				this.ductJointData);
			GetContextPlanCapPath(changeShapeType, ref this.shapePath, this.ductJointData);
			// An offset length is taken only when connecting to an existing entity with pipeKind 1
			// or 2. An "S" prefix on either shape type decides it first. Otherwise the parts
			// folder of shapePath is checked for a three-way branch or separater type.
			// changeShapePath is consulted only when shapePath is empty.
			if ((this.connectID != 0u) && ((this.pipeKind == 1) || (this.pipeKind == 2)))
			{
				if ((!string.IsNullOrEmpty(this.shapeType) && this.shapeType.StartsWith("S")) || (!string.IsNullOrEmpty(this.changeShapeType) && this.changeShapeType.StartsWith("S")))
				{
					createContainerArg.OffsetLength = this.conditionPanel.OffsetLength;
				}
				else if (!string.IsNullOrEmpty(this.shapePath))
				{
					PartsFolder partsFolder = base.CachePartsSheets.GetPartsFolder(this.shapePath);
					if ((partsFolder != null) && (FacilityEntity.IsBranch3(partsFolder.EntityTypeName) || FacilityEntity.IsSeparater2(partsFolder.EntityTypeName)))
					{
						createContainerArg.OffsetLength = this.conditionPanel.OffsetLength;
					}
				}
				else if (!string.IsNullOrEmpty(this.changeShapePath))
				{
					PartsFolder partsFolder = base.CachePartsSheets.GetPartsFolder(this.changeShapePath);
					if (partsFolder != null)
					{
						if (FacilityEntity.IsBranch3(partsFolder.EntityTypeName) || FacilityEntity.IsSeparater2(partsFolder.EntityTypeName))
						{
							createContainerArg.OffsetLength = this.conditionPanel.OffsetLength;
						}
					}
				}
			}
			createContainerArg.Reverse = reverse;
			createContainerArg.UseSaddle = useSaddle;
			createContainerArg.ShapePath = shapePath;
			createContainerArg.ShapeType = shapeType;
            // For pipeKind 0 only the "CapPath" entry reaches the argument. Other kinds get the
            // result of Clone() on the provider instead of the instance this object keeps and
            // refills.
            SettingsProvider provider = this.ductJointData;
			if (provider != null)
			{
				if (this.pipeKind == 0)
				{
					createContainerArg.CapShapePath = provider["CapPath"];
				}
                else
                {
    				createContainerArg.DuctJointData = provider.Clone();
                }
			}
			// The shape type prefix overrides the saddle flag: "B" forces a saddle, "T" forbids
			// it, and any other prefix or a null type keeps the useSaddle field.
			if ((createContainerArg.ShapeType != null) && createContainerArg.ShapeType.StartsWith("B"))
			{
				createContainerArg.UseSaddle = true;
			}
			if ((createContainerArg.ShapeType != null) && createContainerArg.ShapeType.StartsWith("T"))
			{
				createContainerArg.UseSaddle = false;
			}
			// When the start type change is enabled, the Top* fields get the same treatment as the
			// main ones: CapPath or a cloned provider, then the "B" or "T" saddle override.
			PipingCreateTypeChangeInfo startTypeChangeInfo = this.startTypeChangeInfo;
			if (startTypeChangeInfo.Enabled)
			{
				createContainerArg.TopReverse = startTypeChangeInfo.Reverse;
				createContainerArg.TopUseSaddle = startTypeChangeInfo.UseSaddle;
				createContainerArg.TopShapePath = startTypeChangeInfo.ShapePath;
				createContainerArg.TopShapeType = startTypeChangeInfo.ShapeType;
                SettingsProvider topProvider = startTypeChangeInfo.DuctJointData;
				if (topProvider != null)
				{
					if (pipeKind == 0)
					{
						createContainerArg.TopCapShapePath = topProvider["CapPath"];
					}
					else
					{
						createContainerArg.TopDuctJointData = topProvider.Clone();
					}
				}
				if ((createContainerArg.TopShapeType != null) && createContainerArg.TopShapeType.StartsWith("B"))
				{
					createContainerArg.TopUseSaddle = true;
				}
				if ((createContainerArg.TopShapeType != null) && createContainerArg.TopShapeType.StartsWith("T"))
				{
					createContainerArg.TopUseSaddle = false;
				}
				// An "S" prefix on the start info's shape types also pulls the offset length from
				// the condition panel, under the same connectID and pipeKind 1 or 2 conditions as
				// above.
				if (this.connectID != 0u)
				{
					int kind = this.pipeKind;
					if (((kind == 1) || (kind == 2)) && (((startTypeChangeInfo.ShapeType != null) && startTypeChangeInfo.ShapeType.StartsWith("S")) || ((startTypeChangeInfo.ChangeShapeType != null) && startTypeChangeInfo.ChangeShapeType.StartsWith("S"))))
					{
						createContainerArg.OffsetLength = this.conditionPanel.OffsetLength;
					}
				}
			}
			else
			{
                // Without a start type change, the top end copies the main end's saddle and
                // reverse, including any "B" or "T" override applied above. The Top shape path and
                // type are left unset.
                createContainerArg.TopUseSaddle = createContainerArg.UseSaddle;
				createContainerArg.TopReverse = createContainerArg.Reverse;
			}
			PipingCreateDestinationInfo destinationInfo = this.destinationInfo;
			// Destination fields are filled only when destination info is enabled; otherwise they
			// keep the argument's defaults.
			if (destinationInfo.Enabled)
			{
				createContainerArg.Destination = destinationInfo.Name;
				createContainerArg.DestinationPath = this.destinationInfo.Path;
				createContainerArg.DestinationShapeType = this.destinationInfo.ShapeType;
				createContainerArg.DestinationAngle = this.destinationInfo.Angle;
			}
			// These settings are fixed for every call regardless of panel state.
			createContainerArg.Error = ValleLia.Entities.Facility.ErrorChakeMode.End;
			createContainerArg.FittingMode = false;
			createContainerArg.Slope = this.verticalSlope;
			createContainerArg.Viewport = base.CurrentViewport;
			createContainerArg.FlexPointDeleteFlag = false;
			// This writes to the shared container's attribute rather than to the argument, setting
			// -1 whenever the size belongs to the refrigerant pipe category.
			if ((this.container != null) && (this.container.CommonAttribute != null) && (size != null) && size.IsRefrigerantPipeCategory())
			{
				this.container.CommonAttribute.PipeSectionMarkType = -1;
			}
			createContainerArg.LastCommandName = eCommandName;
			createContainerArg.s_newSubset = s_newSubset;
			createContainerArg.e_newSubset = e_newSubset;
			createContainerArg.AutoRemoveHeightDuct = this.settingPanel.BackupLevelUpHeight;
			// A canvas is requested only outside plan mode and only when lastCanvasflag is set.
			if (this.lastCanvasflag && !ValleLia.Application.PlanMode)
			{
				createContainerArg.AddCanvas = ValleLia.Entities.Facility.Canvas.DefaultCanvasMode;
			}
			// In plan mode with an up/down panel there are two cases. Material mode 1 without a
			// vertical vector, a non-zero up/down flag and pipeKind 3 appends eCommandName to the
			// container's command name, again on every call. Mode 0 with a non-zero up/down flag
			// empties all six shape fields that were set above. SameHeight is copied whenever the
			// panel exists.
			if (ValleLia.Application.PlanMode)
			{
				PipingCreateUpDnPanel panel3 = this.updnPanel;
				if (panel3 != null)
				{
					int mode = materialMode;
					if ((mode == 1) && !verticalVectorOn)
					{
						if ((panel3.UpDownFlag != 0) && (pipeKind == 3))
						{
                            container.CommandName = container.CommandName + eCommandName;
						}
					}
					else if ((mode == 0) && (panel3.UpDownFlag != 0))
					{
						createContainerArg.ShapeType = "";
						createContainerArg.ShapePath = "";
						createContainerArg.CapShapePath = "";
						createContainerArg.TopShapeType = "";
						createContainerArg.TopShapePath = "";
						createContainerArg.TopCapShapePath = "";
					}
					createContainerArg.SameHeight = this.sameHeight;
				}
			}
			// Manual flow display is always on, and flow direction is reversed only when the flow
			// panel exists and asks for it.
			createContainerArg.ManualFlowDisp = true;
			PipingCreateInsulationAndFlowPanel panel4 = this.insulationAndFlowPanel;
			if (panel4 != null)
			{
				createContainerArg.FlowReverse = panel4.FlowReverse;
			}
			GC.KeepAlive(this);
			return createContainerArg;
		}

		/// <summary>
		/// PipingCreatePanelの設定も含めて、サイズがシングルかどうかを判定します。
		/// </summary>
		bool IsSingle()
		{
			// Checks run in a fixed order: no panel gives false, and an El category that is not an
			// El pipe category gives false. An explicit Double or Single mode wins next. Otherwise
			// the layer purpose's "DoubleMinimum" option decides.
			if (panel != null)
			{
				if (ValleLia.Entities.FacilityItems.Size.IsElCategory(panel.SizeType) && !ValleLia.Entities.FacilityItems.Size.IsElPipeCategory(panel.SizeType))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (panel.SingleMode == PipingCreatePanel.SingleModeFlag.Double)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (panel.SingleMode == PipingCreatePanel.SingleModeFlag.Single)
				{
					GC.KeepAlive(this);
					return true;
				}
                ValleLia.Entities.Facility.Purpose purposeEntityOfLayer = GetPurposeEntityOfLayer();
				if (purposeEntityOfLayer != null)
				{
					string str3;
					double numerical;
					str3 = "DoubleMinimum";

					// With DoubleMinimum 50, a Size1 of 40 counts as single and 65 does not. If
					// the option is absent, the default 0.0 makes only sizes of 0 or less single.
					numerical = purposeEntityOfLayer.Option.GetDouble(str3, (double)0.0);
					if (panel.Size1 <= numerical)
					{
						GC.KeepAlive(this);
						return true;
					}
					return false;
				}

			}
			// Without a panel, or when the layer has no purpose entity, the size is not treated as
			// single.
			return false;
		}

		/// <summary>
		/// 無接続設備かどうかを判定します。
		/// </summary>
		bool IsNoConnect()
		{
			// Without a condition panel the entity is treated as connectable.
			PipingCreateConditionPanel panel = this.conditionPanel;
			if (panel != null)
			{
				bool noConnect = panel.NoConnect;
				GC.KeepAlive(this);
				return noConnect;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// ルートベースかどうかを判定します。
		/// </summary>
		bool IsRouteBase()
		{
			// Without a condition panel route base is off.
			PipingCreateConditionPanel panel = this.conditionPanel;
			if (panel != null)
			{
				bool routeBase = panel.RouteBase;
				GC.KeepAlive(this);
				return routeBase;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Tめねじかどうキャかを判定します。
		/// </summary>
		bool IsT16()
		{
			// Without the creation panel the T16 check box counts as unchecked.
			PipingCreatePanel panel = this.panel;
			if (panel != null)
			{
				bool t16CheckBoxChecked = panel.T16CheckBoxChecked;
				GC.KeepAlive(this);
				return t16CheckBoxChecked;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 接続先のエンティティと、その接続部、コンテナノード、勾配の参照に使う接続部を取得します。
		/// </summary>
		private void GetEntityData(uint connectID, short connectNo, ValleLia.Math.Point basepoint,
            ref ValleLia.Entities.Facility.FacilityEntity facilityEntity, ref ValleLia.Entities.FacilityItems.ChainedItem item, 
            ref ValleLia.Entities.Facility.ContainerNode node, ref ValleLia.Entities.FacilityItems.ChainedItem slopeItem)
		{
			// All outputs are cleared first, so a caller sees nulls for anything not found.
			// facilityEntity is null when the ID does not resolve to a FacilityEntity.
			node = null;
			item = null;
			slopeItem = null;
			FacilityEntity entity = FindEntity(connectID) as FacilityEntity;
			facilityEntity = entity;
			if (entity != null)
			{
				node = entity.ContainerNode;
				// Three cases follow. A positive connectNo names a port explicitly. A route entity
				// with a node is matched by its end points. Any other duct, pipe or electric
				// entity borrows a port from an adjoining route.
				if (connectNo > 0)
				{
					// The port is cloned, so projecting the base point onto it and replacing its
					// vector work on the copy.
					item = facilityEntity.get_ChainedItem(connectNo).Clone();
					if (item != null)
					{
						ValleLia.Math.Point point = item.Project(basepoint);
						item.Point = point;
						ContainerNode parentNode = node;
						if (parentNode != null)
						{
							// For the route attached to this port, end 1 is the slope reference
							// when the route's parent main node is this entity's node; otherwise
							// end 2 is. The port then takes that end's vector, so its direction
							// follows the route.
							ContainerNode routeNodeOfPortNoSide = parentNode.GetRouteNodeOfPortNoSide(item.No);
							if (routeNodeOfPortNoSide != null)
							{
								FacilityEntity entity2 = FindEntity(routeNodeOfPortNoSide.ID) as FacilityEntity;
								if (entity2 != null)
								{
									ContainerNode node4 = routeNodeOfPortNoSide.Parent;
									if (node4 != null)
									{
										node4 = node4.GetMainNode();
									}
									if (object.ReferenceEquals(node4, parentNode))
									{
										slopeItem = entity2.get_ChainedItem((short)1).Clone();
									}
									else
									{
										slopeItem = entity2.get_ChainedItem((short)2).Clone();
									}
									item.Vector = slopeItem.Vector;
								}
							}
						}
					}
				}
				else if (facilityEntity.IsRoute() && (node != null))
				{
					// End 1 is tried, then end 2. An end qualifies only if it is a connected end
					// lying near the base point; if neither qualifies, item stays null. Unlike the
					// other cases, no clone is made here.
					item = facilityEntity.get_ChainedItem((short)1);
					if (((item == null) || !item.ConnectEnd) || !item.Point.IsNear(basepoint))
					{
						item = facilityEntity.get_ChainedItem((short)2);
						if (((item == null) || !item.ConnectEnd) || !item.Point.IsNear(basepoint))
						{
							item = null;
						}
					}
				}
				else
				{
					if (facilityEntity.IsDuct() || facilityEntity.IsPipe() || facilityEntity.IsElectric())
					{
						ContainerNode parentNode = node;
						// Only a non-route node with connectNo exactly 0 is handled.
						if (((parentNode != null) && !parentNode.Movement.IsRoute()) && (connectNo == 0))
						{
							short no = 2;
							ContainerNode node3 = node.GetRouteNodeOfParentSide();
							// The parent-side route is preferred and uses end 2, but only if it is
							// not vertical (parallel to Z). Otherwise the first non-vertical
							// branch route is taken and uses end 1.
							if ((node3 != null) && node3.Movement.Vector.IsParallel(ValleLia.Math.Point.ZVector))
							{
								node3 = null;
							}
							int index = 0;
							while ((node3 == null) && (index < node.BranchNodeCount))
							{
								ContainerNode node2 = node.GetRouteNodeOfBranchSide(index);
								if ((node2 != null) && !node2.Movement.Vector.IsParallel(ValleLia.Math.Point.ZVector))
								{
									node3 = node2;
									no = 1;
								}
								index++;
							}
							if (node3 != null)
							{
								FacilityEntity entity3 = FindEntity(node3.ID) as FacilityEntity;
								if (entity3 != null)
								{
									// The borrowed port is cloned and placed at the base point
									// itself, without projection.
									item = entity3.get_ChainedItem(no).Clone();
									item.Point = basepoint;
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns whether the entity's layer carries a purpose. sameElSubset starts true for such
		/// layers and stays true when the purpose or its subset cannot be found or the subset has
		/// no pipes.
		/// </summary>
		private bool IsEntityLayerToPanel(ValleLia.Entities.Facility.FacilityEntity fent, ref bool sameElSubset)
		{
			PartsSubSet set;
			PartsSubSet set2;
			ValleLia.Drawing.Layer layer;
			ValleLia.Entities.Facility.Purpose purpose;
            bool hasPurposeLayer = false;
            sameElSubset = false;
            layer = this.Layers.FindLayer(fent.LayerID);
            if ((layer != null) && (layer.PurposeID != 0))
            {
                hasPurposeLayer = true;
                sameElSubset = true;
                purpose = FindEntity(layer.PurposeID) as Purpose;
                if (purpose != null)
                {
                    set = FindEntity(purpose.SubSetID) as PartsSubSet;
                    // Only the subset's first pipe decides. El machine or wire makes the subsets
                    // differ. An electric pipe is compared by material category with the current
                    // layer's subset, but only when that subset's first pipe is electric too.
                    if ((set != null) && (set.Pipes.Count > 0))
                    {
                        if (set.Pipes[0].IsElMachine() || set.Pipes[0].IsElWire())
                        {
                            sameElSubset = false;
                        }
                        else if (set.Pipes[0].IsElectric())
                        {
                            set2 = FindEntity(GetLayerPartsSubSetID()) as PartsSubSet;
                            if ((set2 != null) && (set2.Pipes.Count > 0) && (set2.Pipes[0].IsElectric()))
                            {
                                sameElSubset = set2.IsEqualsMaterialCategory(set);
                            }
                        }
                    }
                }
            }
			GC.KeepAlive(this);
			return hasPurposeLayer;
		}

        private void SetEntitySizeData(ValleLia.Entities.Facility.FacilityEntity facilityEntity, ValleLia.Entities.FacilityItems.ChainedItem item, ValleLia.Math.Point basepoint)
        {
            ValleLia.Entities.FacilityItems.ChainedItem dependentTaperHoodPort;
            ValleLia.Entities.FacilityItems.Size size;
            // Sizes are adopted in two situations. One is connect-size mode with no user-edited
            // size and no base-point flag. The other is any neck-connect port, whatever the panel
            // settings.
            if ((!editSize && !basePointFlag && (panel != null) && panel.ConnectSizeMode) || ((item != null) && item.IsNeckConnectType()))
            {
                if (item != null)
                {
                    size = item.Size;
                    if ((size != null))
                    {
                        // For a rectangular duct on a horizontal port whose normal has no Z part,
                        // height goes to Size1 and width to Size2. editSize is saved and restored
                        // so that it has the same value after these panel updates as before.
                        SetSize(size, item.IsNeckConnectType());
                        if (size.IsRectDuctType())
                        {
                            if (!item.Vector.IsParallel(ValleLia.Math.Point.ZVector) && ValleLia.Math.Calc.IsNearZero(item.Normal.Z))
                            {
                                bool editSizeTmp = this.editSize;
                                panel.Size1 = size.H;
                                panel.Size2 = size.W;
                                panel.EnabledNeckType(item.IsNeckConnectType());
                                panel.SetBusductSize();
                                this.editSize = editSizeTmp;
                            }
                        }
                        // A fixed (not unfixed) entity size also ticks the size check box.
                        if (facilityEntity != null && !facilityEntity.UnfixedSize)
                        {
                            panel.SizeCheckBoxChecked = true;
                        }
                    }
                }
                else
                {
                    // Without a port, a route entity gives its size as a Pipe, Duct or ElRack,
                    // tested in that order. Any other route type gives no size, but the check box
                    // is still ticked for a fixed size.
                    if (facilityEntity != null && facilityEntity.IsRoute())
                    {
                        ValleLia.Entities.Facility.Pipe pipe = facilityEntity as ValleLia.Entities.Facility.Pipe;
                        ValleLia.Entities.Facility.Duct duct = facilityEntity as ValleLia.Entities.Facility.Duct;
                        ValleLia.Entities.Facility.ElRack elRack = facilityEntity as ValleLia.Entities.Facility.ElRack;
                        if (pipe != null)
                        {
                            size = pipe.Size;
                        }
                        else if (duct != null)
                        {
                            size = duct.Size;
                        }
                        else if (elRack != null)
                        {
                            size = elRack.Size;
                        }
                        else
                        {
                            size = null;
                        }
                        if (size != null)
                        {
                            SetSize(size);
                        }
                        if (facilityEntity != null && !facilityEntity.UnfixedSize)
                        {
                            panel.SizeCheckBoxChecked = true;
                        }
                    }
                    else
                    {
                        // For a cell, a size is built in the category of the panel's parts subset.
                        // It is applied only when that category is a pipe type, with the cell's
                        // pipe size as the inside dimension.
                        ValleLia.Entities.Facility.Cell cell = facilityEntity as ValleLia.Entities.Facility.Cell;
                        if (cell != null)
                        {
                            ValleLia.Entities.Facility.PartsSubSet subset = FindEntity(panel.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                            if (subset != null)
                            {
                                string category = null;
                                if (subset.GetSizeCategory(ref category))
                                {
                                    size = new ValleLia.Entities.FacilityItems.Size()
                                    {
                                        Category = category
                                    };
                                    if (size.IsPipeType())
                                    {
                                        size.Inside = cell.CellPipeSize;
                                        this.SetSize(size);
                                    }
                                }
                            }
                        }
                        else
                        {
                            ValleLia.Entities.Facility.Diffuser diffuser = facilityEntity as ValleLia.Entities.Facility.Diffuser;
                            if (diffuser != null)
                            {
                                dependentTaperHoodPort = diffuser.GetChainedItemTaperHood();
                                // A diffuser's taper hood port size is used only when it is
                                // non-empty, the base point lies near the port, and the panel
                                // subset's size category equals the port's category.
                                if (dependentTaperHoodPort != null && !dependentTaperHoodPort.Size.IsEmpty() && basepoint.IsNear(dependentTaperHoodPort.Point))
                                {
                                    ValleLia.Entities.Facility.PartsSubSet subSet = FindEntity(panel.PartsSubSetID) as ValleLia.Entities.Facility.PartsSubSet;
                                    if (subSet != null)
                                    {
                                        string taperHoodSizeCategory = null;
                                        if (subSet.GetSizeCategory(ref taperHoodSizeCategory))
                                        {
                                            if (taperHoodSizeCategory == dependentTaperHoodPort.Size.Category)
                                            {
                                                SetSize(dependentTaperHoodPort.Size);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
	}
}
