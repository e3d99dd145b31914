/*
 * Groups several jobs on a facility entity. It can clear a design-symbol link, query parts items
 * and maintenance-space or door-link rules, and gather wire-management and cable material data by
 * route ID. It also finds route edge points and static-pressure, air-velocity and Reynolds values,
 * and builds extension chained items. Most neighbour lookups walk the container node graph
 * (GetContainerNode, GetNodeOfPortNoSide, GetRouteNodeOfNodeSide) and then resolve an entity by
 * node ID through FindEntity. The extension-item methods convert points and lengths between the
 * scaled single-line space and paper/view space using the single scales, BasePoint and the drawing
 * surface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Runtime.InteropServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	#region FacilityEntity

	/// <summary>
	/// It is the base class of the facility system part.
	/// </summary>
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
	{
		/// <summary>
		/// Unlinks the entity from its design symbol. It clears both symbol IDs, optionally resets
		/// the name and aggregation properties, and resets DefaultMatrix and type-specific
		/// properties. It then updates chained-item single lengths, sets all four single scales to
		/// 1.0 and clears NonAggregate on each facility at the around-notch nodes. Nothing happens,
		/// not even Backup, when IsDesignSymbol is false.
		/// </summary>
		public void ClearDesignSymbol([MarshalAs(UnmanagedType.U1)] bool isClearName)
		{
			if (!IsDesignSymbol())
			{
				return;
			}

			// Backup is called only after the guard has passed and before the first property is
			// changed.
			Backup();
			DesignSymbolPartsID = "";
			DesignSymbolPartsRevID = "";
			// With isClearName false, the six properties reset in this block keep their current
			// values; DefaultMatrix is reset either way.
			if (isClearName)
			{
				this.ResetPropertyValue("名称");
				this.ResetPropertyValue("型番");
				this.ResetPropertyValue("AggregateGroupKey");
				this.ResetPropertyValue("AggregateGroup1");
				this.ResetPropertyValue("AggregateGroup2");
				this.ResetPropertyValue("AggregateGroup3");
			}

			ResetPropertyValue("DefaultMatrix");

			// ダンパー・チャンバーの場合、固有のプロパティもリセットする。
			if (this.GetType() == typeof(Damper))
			{
				// The test is an exact type match, so classes derived from Damper or Chamber do
				// not get these extra resets.
				this.ResetPropertyValue("UsersCode");
			}
			else if (this.GetType() == typeof(Chamber))
			{
				this.ResetPropertyValue("Name");
			}

			// Chained-item single lengths are updated while the single scales still hold their old
			// values; the scales are set back to 1.0 only afterwards.
			UpdateChainedItem_SingleLength();

			this.SingleScale = 1.0;
			this.SingleScaleX = 1.0;
			this.SingleScaleY = 1.0;
			this.SingleScaleZ = 1.0;

			//コンテナノードを取得する
			var conNode = GetContainerNode();
			// Each missing piece on this path is skipped on its own: no container node, a null
			// around-notch list, or a node ID that resolves to no facility.
			if (conNode != null)
			{
				//周りのノードたちを取得する
				List<ContainerNode> aroundNotchNodes = conNode.GetAroundNotchNodes();
				if (aroundNotchNodes != null)
				{
					//周りのコンテナのノードたちの数だけ
					foreach (ContainerNode aroundNotchNode in aroundNotchNodes)
					{
						//ノードから機器設備を取得
						var AroundFacilitys = FindFacilityEntity(aroundNotchNode.ID);
						if (AroundFacilitys != null)
						{
							//識別を変更する
							AroundFacilitys.NonAggregate = false;
						}
					}
				}
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Delete a design symbol symbol
		/// </summary>
		public void ClearDesignSymbol()
		{
			// Parameterless form; always clears the name and aggregation properties as well.
			ClearDesignSymbol(true);
		}

		/// <summary>
		/// True is returned if a classified primitive such as a circuit is included.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsPrimitiveInPartsItem(Type primitiveType)
		{
			// Makes two passes, first over the parts item and then over the symbol parts item, and
			// skips a pass whose item is null. The match is on the exact runtime type, so a
			// primitive derived from primitiveType does not count.
			var partsItem = this.GetPartsItem();
			for (int index = 0; index < 2; ++index)
			{
				if (partsItem != null)
				{
					foreach (var targetPrimitive in partsItem.Parts.Values)
					{
						if (targetPrimitive.Primitive.GetType() == primitiveType)
							return true;
					}
				}
				partsItem = this.GetSymbolPartsItem();
			}

			return false;
		}

		/// <summary>
		/// Reset the offset of 1-wire.
		/// </summary>
		/// <param name="viewID"> View ID </param>
		public virtual void ResetSingleOffset(uint viewID)
		{
		}

		/// <summary>
		/// Does nothing here, like the viewID overload; types that keep single offsets override
		/// these.
		/// </summary>
		public virtual void ResetSingleOffset()
		{
		}

		/// <summary>
		/// True is returned when the offset of 1-wire is set.
		/// </summary>
		/// <param name="viewID"> View ID </param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsSingleOffset(uint viewID)
		{
			// Base default is false, meaning no offset is set for any view unless a derived type
			// overrides it.
			return false;
		}

		/// <summary>
		/// Same base default for the viewport-wide check.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsSingleOffsetExistByViewport()
		{
			return false;
		}

		/// <summary>
		/// Offsetsingleoffset.
		/// </summary>
		/// <param name="scale">Scale </param>
		public virtual void ScalingSingleOffset(double scale)
		{
		}

		/// <summary>
		/// Create a automatic wiring hidden line range information
		/// You have to define a bounding box size matching the symbol.
		/// </summary>
		/// <returns> Automatic wiring hidden line range information </returns>
		public AutoWiringHiddenLineRangeInfo CreateAutoWiringHiddenLineRangeInfo()
		{
			// Builds the hidden-line rectangle from a bounding box. With a current viewport the
			// box comes from that viewport, with the emergency-lighting circle flag passed as
			// false. Without one, a fresh InterferenceDrawingSurface is used with the entity's own
			// Vector as the view position and its Normal as the view direction.
			AutoWiringHiddenLineRangeInfo ret = null;
			Viewport vp;
			Box box = new Box();

			// ビューポートから、視点情報を取得する
			vp = this.CurrentViewport;
			if (vp != null)
			{
				// バウンディングボックス更新
				box = this.GetBoundingBoxByEnableEmergencyLightingCircle(vp, false);
			}
			else
			{
				var interference_ds = new InterferenceDrawingSurface();
				var viewPosition = base.Vector;
				var viewDirection = base.Normal;

				// 視線方向の向きの配置をする
				box = this.GetBoundingBox(interference_ds, viewDirection, viewPosition, false);
			}

			// バインディングボックスからXY矩形サイズを求めて、オートワイヤー用隠れ線を定義する
			var range = box.GetRangeOnXY();

			// 求めた矩形サイズは、中心点座標で計算して見る
			var rect = new ValleLia.Math.Rectangle(range);

			// オートワイヤー用隠れ線
			ret = new AutoWiringHiddenLineRangeInfo();
			ret.Entity = this;

			// dot単位で、必ずバウンディングボックスより大きく取るようにする
			ret.Minimum.X = rect.Center.X - rect.Width * 0.5 - 0.1;
			ret.Minimum.Y = rect.Center.Y - rect.Height * 0.5 - 0.1;
			ret.Maximum.X = rect.Center.X + rect.Width * 0.5 + 0.1;
			ret.Maximum.Y = rect.Center.Y + rect.Height * 0.5 + 0.1;

			return ret;
		}

		/// <summary>
		/// 記号化の隠れ線を削除する
		/// </summary>
		public void ClearSymbolHiddenLine()
		{
			// Only linked IDs that resolve to an ElectricWire have their hidden line cleared;
			// unresolved IDs and other entity kinds are skipped.
			var linkedList = GetLinkedList();
			if (linkedList != null)
			{
				foreach (var aroundID in linkedList)
				{
					var entityID = FindEntity(aroundID);
					if (entityID != null)
					{
						var singleLine = entityID as ElectricWire;
						if (singleLine != null)
						{
							singleLine.ClearSymbolHiddenLine();
						}
					}
				}
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 自身に所属している管理情報を取得します。
		/// </summary>
		public List<ElectricWireManagementInfo> GetMyElectricWireManagementInfo()
		{
			// When the cable-name property is disabled, an empty list is returned at once and no
			// lookup is made.
			if (this.EnablePropertyCableName == false)
				return new List<ElectricWireManagementInfo>();

			var targetID = this.ID;

			//単線の場合は複線ルートのIDを取得する
			var singleLine = this as SingleLine;
			// For a SingleLine with a double route, management info is looked up under the double
			// route's ID; otherwise the entity's own ID is used.
			if (singleLine != null)
			{
				var doubleRoute = singleLine.GetDoubleRoute();
				if (doubleRoute != null)
				{
					targetID = doubleRoute.ID;
				}
			}

			// A missing ElectricWireManagementInfos entity also yields an empty list, so the
			// method returns an empty list rather than null on both of its early exits.
			var wiringMana = FindEntity(typeof(ElectricWireManagementInfos)) as ElectricWireManagementInfos;
			if (wiringMana == null)
			{
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return new List<ElectricWireManagementInfo>();
			}

			// The list returned by FindByRouteID is changed in place: each slot is replaced by the
			// result of its Clone() call.
			var entityInfos = wiringMana.Value.FindByRouteID(targetID);
			for (var loop = 0; loop < entityInfos.Count; loop++)
			{
				entityInfos[loop] = entityInfos[loop].Clone();
			}


			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return entityInfos;
		}

		/// <summary>
		/// GetMyElectricWireManagementInfo + Common version. WiringMaterialInfo, circuit number
		/// </summary>
		/// <returns></returns>
		public List<Tuple<WiringMaterialInfo, string>> GetMyWiringMaterialInfos()
		{
			// Pairs each cable material with its circuit number. Entries with MaterialID 0 are
			// skipped, and so is any material whose IsKindCable() is false. The result is empty,
			// not null, when nothing matches.
			var result = new List<Tuple<WiringMaterialInfo, string>>();

			var infoList = this.GetMyElectricWireManagementInfo();
			if (infoList == null)
				return result;

			for (int i = 0; i < infoList.Count; ++i)
			{
				if (infoList[i].MaterialID == 0)
					continue;

				var materialInfo = this.ArticleMarkSetting.GetWiringMaterialInfo(infoList[i].MaterialID);
				if (materialInfo.IsKindCable() == false)
					continue;

				result.Add(Tuple.Create(materialInfo, infoList[i].CircuitNumber));
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// A null source leaves this entity's info untouched. A source whose info is null clears it
		/// here. Otherwise a clone is stored through an `as` cast, so a clone of any other type
		/// would store null.
		/// </summary>
		public void CopyElCircuitNumberInfo(FacilityEntity fEntity)
		{
			if (fEntity != null)
			{
				var info = fEntity.elCircuitNumberInfo;
				if (info != null)
				{
					elCircuitNumberInfo = info.Clone() as ValleLia.Tools.ElectricCircuitNumberInfoEx;
				}
				else
				{
					elCircuitNumberInfo = null;
				}
			}
		}

		/// <summary>
		/// Backup runs only when there is info to clear, so a call with nothing set changes
		/// nothing.
		/// </summary>
		public void ClearElCircuitNumberInfo()
		{
			if (elCircuitNumberInfo != null)
			{
				Backup();
				elCircuitNumberInfo = null;
			}
		}

		/// <summary>
		/// 判定方法
		/// ① このクラスとtargetの両方がメンテナンススペースでなければ、[false]を返却する
		/// ② このクラスとtargetの片方でもメンテナンススペースならば
		///   ② -1 このクラスとtargetの両方がメンテナンススペースならば
		///     ② -1-1 このクラスとtargetのリンク先を取得
		///     ② -1-2 リンク先のID番号が同じならば[true]を返却する
		///     ② -1-2以外は[false]を返却する
		///   
		///   ② -2 このクラスのみメンテナンススペースならば
		///     ② -2-1 このクラスのリンク先を取得する。
		///     ② -2-2 リンク先はnullの可能性があることを考慮し、リンク先のID番号とtargetのID番号が同じならば[true]を返却する
		///     ② -2-2以外は[false]を返却する
		///    
		///   ② -3 targetのみメンテナンススペースならば
		///     ② -3-1 targetのリンク先を取得する。
		///     ② -3-2 リンク先はnullの可能性があることを考慮し、リンク先のID番号とこのクラスのID番号が同じならば[true]を返却する
		///     ② -3-2以外は[false]を返却する
		///
		/// </summary>
		/// <param name="entity"></param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSkipInterferenceForMaintenanceSpace(Entity entity)
		{
			//このオブジェクトが
			//"General.MaintenanceSpaceCubeBend.MaintenanceSpaceCubeBend"
			//または
			//"General.MaintenanceSpacePolyfaceSolid.MaintenanceSpacePolyfaceSolid"
			//または
			//"Facility.UserPart.MaintenanceSpace"
			//であった場合一つの条件ってことにして
			//お互いのチェックを行う

			//①
			//このクラスとtargetの両方ともメンテナンススペースでなければ
			//[false]を返却する
			if (!(IsMaintenanceSpace(this)) && !(IsMaintenanceSpace(entity)))
			{
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return false;
			}

			//②
			//このクラスとtargetの片方でもメンテナンススペースならば処理する
			if (IsMaintenanceSpace(this))
			{
				//② -1
				//このクラスとtargetの両方がメンテナンススペースならば処理する
				if (IsMaintenanceSpace(entity))
				{
					//② -1-1
					//このクラスのリンク先を取得する
					var maintenanceSpaceLinkageItem = GetLinkageItem(
						 FacilityEntity.MaintenanceSpaceLinkageName
					 );

					//targetのリンク先を取得する
					var maintenanceSpaceLinkageItemByTarget = entity.GetLinkageItem(
						 FacilityEntity.MaintenanceSpaceLinkageName
					 );

					//② -1-2
					//リンク先が同じならば[true]を返却する
					if (
						maintenanceSpaceLinkageItem != null &&
						maintenanceSpaceLinkageItemByTarget != null &&
						maintenanceSpaceLinkageItem.ID == maintenanceSpaceLinkageItemByTarget.ID
					)
					{
						// 他の情報を取得する前に GC を行わないように
						GC.KeepAlive(this);
						// Both linkage items must exist; two null linkages are not treated as the
						// same link.
						return true;
					}
				}
				//② -2
				//このクラスのみメンテナンススペースならば
				else
				{
					//② -2-1
					//リンク先を取得する。
					var maintenanceSpaceLinkageItem = GetLinkageItem(
						FacilityEntity.MaintenanceSpaceLinkageName
					);

					//② -2-2
					//リンク先IDとtargetのID番号が同じならば[true]を返却する
					if (maintenanceSpaceLinkageItem != null)
					{
						var myThisLinkageEntityIDNumber = maintenanceSpaceLinkageItem.ID;

						// Example: this space links to entity ID 42 and the target's ID is 42, so
						// interference between them is skipped.
						if (entity.ID == myThisLinkageEntityIDNumber)
						{
							// 他の情報を取得する前に GC を行わないように
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			//② -3
			//targetのみメンテナンススペースならば
			else if (IsMaintenanceSpace(entity))
			{
				//② -3-1
				//targetのリンク先を取得する。
				var targetLinkageItem = entity.GetLinkageItem(
					 FacilityEntity.MaintenanceSpaceLinkageName
				 );

				//② -3-2
				//targetのリンク先IDとこのクラスのID番号が同じならば[true]を返却する
				if (targetLinkageItem != null)
				{
					var myThisEntityIDNumber = targetLinkageItem.ID;

					if (ID == myThisEntityIDNumber)
					{
						// 他の情報を取得する前に GC を行わないように
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			// Reached when one side is a maintenance space but no linkage matches.
			return false;
		}

		/// <summary>
		/// このクラスがメンテナンススペースであるかどうか。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMaintenanceSpace()
		{
			// Accepts only the "Facility.UserPart.MaintenanceSpace" type. A cube-bend or
			// polyface-solid maintenance space returns false here but true from the static
			// overload.
			var targetEntityType = "Facility.UserPart.MaintenanceSpace";

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);

			return this.EntityType == targetEntityType;
		}

		/// <summary>
		/// 指定したエンティティがメンテナンススペースであるかどうか。
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsMaintenanceSpace(Entity entity)
		{
			// Returns true when EntityType equals any of the three strings. A null entity throws,
			// since EntityType is read with no check.
			var entityTypeName = "General.MaintenanceSpaceCubeBend.MaintenanceSpaceCubeBend";
			if (entity.EntityType != entityTypeName)
			{
				entityTypeName = "General.MaintenanceSpacePolyfaceSolid.MaintenanceSpacePolyfaceSolid";
				if (entity.EntityType != entityTypeName)
				{
					entityTypeName = "Facility.UserPart.MaintenanceSpace";
					if (entity.EntityType != entityTypeName)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// ドアをリンクさせることのできるエンティティか否かを返します。
		/// 空調機器のエンティティタイプは、ドアをリンクさせることのできるコードとするか、
		/// または動作タイプがJunctionまたはSpotのものをリンクさせることができます。
		/// 全要素共通だが、動作タイプがないパーツは、空調機器で無いものなので、コレもNGとして処理する。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CanAccessDoorLink()
		{
			// The first check compares against "Facility.Machine.Accessdoor", whatever the
			// variable is called. Three types are refused first, and the air-volume measurement
			// port is accepted whatever its operation type.
			var typeNameElevator = "Facility.Machine.Accessdoor";
			if (this.EntityType == typeNameElevator)
				return false;

			var typeNameMaintenanceSpace = "Facility.UserPart.MaintenanceSpace";
			if (this.EntityType == typeNameMaintenanceSpace)
				return false;

			var typeNameMachineFoundation = "Facility.UserPart.MachineFoundation";
			if (this.EntityType == typeNameMachineFoundation)
				return false;

			var typeAirVolumeMeasurementPort = "Facility.Joint.AirVolumeMeasurementPort";
			if (this.EntityType == typeAirVolumeMeasurementPort)
			{
				return true;
			}

			// Any value other than exactly "Junction" or "Spot" refuses the link, and that
			// includes a missing or empty property.
			var operationType = this.GetPropertyValue("動作タイプ");

			if (operationType != "Junction" && operationType != "Spot")
				return false;

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Finds where the route toward neiborNode should end. It writes the result to point and
		/// returns true; on false, point is left unchanged. The cases are tried in order: a
		/// separate-point connect type, then cardboard ducts, then the entity's own insert length,
		/// then an insert length derived from the neighbour, and last a service cut length.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool GetRouteEdgePoint(ContainerNode myNode, ContainerNode neiborNode, ref Point point)
		{
			if (myNode == null || neiborNode == null)
				return false;

			// portNo is this node's port facing the neighbour; ConnectPortNo further down is the
			// neighbour's port facing this node.
			var portNo = (short)myNode.GetPortNo(neiborNode);

			if (get_ChainedItem(portNo) != null && get_ChainedItem(portNo).IsSeparatePointConnectType())
			{
				point = get_ChainedItem(portNo).Point;
				return true;
			}

			if (IsRectCardboardDuct() || IsPolygonCardboardDuct())
			{
				if (get_ChainedItem(portNo) == null)
					return false;

				var insertLength = get_ChainedItem(portNo).InsertLength;
				// Cardboard ducts move forward along the port vector. Example: point (0,0,0),
				// vector (1,0,0) and InsertLength 30 give (30,0,0).
				var vector = get_ChainedItem(portNo).Vector * insertLength;
				point = get_ChainedItem(portNo).Point + vector;
				return true;
			}
			else
			{
				var insertLength = GetInsertLength((int)portNo);
				if (insertLength > 0.0)
				{
					if (get_ChainedItem(portNo) == null)
						return false;

					// A positive own insert length moves the point backward. Example: point
					// (0,100,0), vector (0,1,0) and length 25 give (0,75,0).
					var vector = get_ChainedItem(portNo).Vector * (-insertLength);
					point = get_ChainedItem(portNo).Point + vector;
					// 他の情報を取得する前に GC を行わないように
					GC.KeepAlive(this);
					return true;
				}

				short ConnectPortNo = (short)neiborNode.GetPortNo(myNode);
				// A ConnectPortNo of 0 skips both the neighbour-based branch and the cut-length
				// branch, so the method returns false.
				if (ConnectPortNo != 0)
				{
					FacilityEntity neiborEntity = FindEntity(neiborNode.ID) as FacilityEntity;
					if (neiborEntity != null)
					{
						short neiborPortNo = (short)ConnectPortNo;
						// Both chained items and all four parts ID and folder strings must be
						// non-empty; if any is missing, control falls through to the cut-length
						// logic.
						if (neiborEntity.get_ChainedItem(neiborPortNo) != null &&
							get_ChainedItem(portNo) != null &&
							!string.IsNullOrEmpty(PartsID.FullID) &&
							!string.IsNullOrEmpty(PartsFolderFullID) &&
							!string.IsNullOrEmpty(neiborEntity.PartsID.FullID) &&
							!string.IsNullOrEmpty(neiborEntity.PartsFolderFullID))
						{
							var mainFolder = PartsFolderFullID;
							var connectFolder = neiborEntity.PartsFolderFullID;
							var insertTypeContent = ")";
							var insertType = neiborEntity.get_ChainedItem(neiborPortNo).InsertTypeName;
							var insertTypeLeftContent = @"(";
							// The lookup key is ConnectTypeName + "(" + InsertTypeName + ")"; for
							// example, "Flange" and "A" give "Flange(A)".
							var insertTypeFull = neiborEntity.get_ChainedItem(neiborPortNo).ConnectTypeName + insertTypeLeftContent + insertType + insertTypeContent;

							insertLength = 0.0;

							//挿入長さの取得
							if (!Application.PipeInsertLengthSettings.GetInsertLength(connectFolder, mainFolder, insertTypeFull, neiborEntity.get_ChainedItem(neiborPortNo).Size.Value1, ref insertLength))
							{
								// The fallback applies only when the settings lookup fails, and it
								// is chosen by exact neighbour type. A UserPart supplies its
								// chained-item InsertLength only for the "メス" insert type; for
								// other insert types the length stays as the failed lookup left
								// it.
								if (neiborEntity.GetType() == typeof(UserPart))
								{
									var buf = "メス";
									if (neiborEntity.get_ChainedItem(neiborPortNo).InsertTypeName == buf)
									{
										insertLength = neiborEntity.get_ChainedItem(neiborPortNo).InsertLength;
									}
								}
								else if (neiborEntity.GetType() == typeof(Machine))
								{
									var defaultFlange = FacilityEntity.ChainNumbers;
									// ChainNumbers is indexed by ConnectPortNo - 1, so neighbour
									// port 1 reads the parameter built from ChainNumbers[0].
									insertLength = StringConvert.ToDouble(neiborEntity.GetParameter(FacilityEntity.ConnectLength + defaultFlange[ConnectPortNo - 1]));
								}
								else
								{
									insertLength = GetInsertLength(neiborPortNo, neiborEntity.GetPartsItem());
								}
							}

							//緩みフランジ補正があったら
							var joint = neiborEntity as Joint;
							if (joint != null)
							{
								var key = "StaticSettings.Facility.LooseFlangeConstantThickness";
								// For Joint neighbours the loose-flange correction is subtracted
								// when this setting is on; the setting defaults to true when it is
								// absent.
								var isLooseFlangeConstantThickness = Settings.GetBoolean(key, true);
								if (isLooseFlangeConstantThickness)
								{
									insertLength -= joint.GetLooseFlangeCorrectionFactor();
								}
							}

							// The 1–19 range keeps the ChainNumbers index within 0–18. When the
							// neighbour's through flag for that chain number is "あり", the insert
							// length along the path to the branching node is added.
							if (ConnectPortNo >= 1 && ConnectPortNo <= 19)
							{
								string throughText = "貫通";
								string portNoStr = null;

								bool throughExists = neiborEntity.GetPartsSystemData(throughText + FacilityEntity.ChainNumbers[ConnectPortNo - 1], ref portNoStr);
								if (throughExists && portNoStr == "あり")
								{
									var serviceNode = neiborNode.GetNodeToBranchingNodeOfOtherNodeSide(myNode);
									insertLength = GetInsertLength(myNode, neiborNode, serviceNode) + insertLength;
								}

							}

							//当てたほうがオスだったらゼロ
							var buf2 = "オス";
							// The "オス" check comes after every other adjustment, so it overrides
							// them all and leaves the point exactly on the port.
							if (neiborEntity.get_ChainedItem(neiborPortNo).InsertTypeName == buf2)
							{
								insertLength = 0;
							}

							// When this entity's port item is missing, the point is taken from the
							// neighbour's port instead, moved back against that port's vector.
							if (get_ChainedItem(portNo) != null)
							{
								var vector = get_ChainedItem(portNo).Vector * insertLength;
								point = get_ChainedItem(portNo).Point + vector;
							}
							else
							{
								var vector = neiborEntity.get_ChainedItem(neiborPortNo).Vector * insertLength;
								point = neiborEntity.get_ChainedItem(neiborPortNo).Point - vector;
							}

							// 他の情報を取得する前に GC を行わないように
							GC.KeepAlive(this);
							return true;
						}
					}

					// cutLength stays 0 unless the neighbour node ID is 0. With a cut length of 0,
					// the edge point is the port point itself.
					double cutLength = 0.0;
					if (neiborNode.ID == 0)//今回の接続先がサービスなら
					{
						//サービスの端点に自身が空間を作成しないようにしているかどうか確認
						if (Container.IsCutLengthNode(Database, neiborNode))

						{
							ContainerNode nextNode = neiborNode.GetNodeToBranchingNodeOfOtherNodeSide(myNode);
							cutLength = GetInsertLength(myNode, neiborNode, nextNode);
						}
						else if (neiborNode.ShapeType == "S" &&
								 neiborNode.IsSeparate() == false)
						{
							//4方向の異径フランジ用のフランジ挿入長さ対応
							var nextNode = neiborNode.GetNodeToBranchingNodeOfOtherNodeSide(myNode);
							if (nextNode != null && nextNode.IsRoute() == true)
							{
								var pipe = FindEntity(nextNode.ID) as Pipe;
								if (pipe != null)
								{
									// For a non-separate node of shape "S", the cut length is the
									// next pipe's insert length on the port that faces that node.
									cutLength = pipe.GetInsertLength(nextNode.GetPortNo(neiborNode));
								}
							}
						}
					}

					if (get_ChainedItem(portNo) != null)
					{
						var vector = get_ChainedItem(portNo).Vector * cutLength;
						point = get_ChainedItem(portNo).Point + vector;
						// 他の情報を取得する前に GC を行わないように
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			// Reached when ConnectPortNo is 0, or when this port has no chained item on the
			// cut-length path.
			return false;
		}

		/// <summary>
		/// Returns an empty string when the entity has no purpose.
		/// </summary>
		public string GetPurposeType()
		{
			var purpose = GetPurpose();
			if (purpose != null)
			{
				var purposeType = purpose.GetPurposeType();
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return purposeType;
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// Returns two points, taken from chained items 1 and 2, falling back to the node's
		/// movement origin for either one. A null node gives an empty array.
		/// </summary>
		protected PointArray GetStaticPressureResultRubberPointsForShapeTypeS(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode)
		{
			var arr = new PointArray();

			if (node != null)
			{
				Point parentPoint;
				Point branchPoint;

				if (get_ChainedItem(1) != null)
					parentPoint = get_ChainedItem(1).Point;
				else
					parentPoint = node.Movement.OrignPoint;

				if (get_ChainedItem(2) != null)
					branchPoint = get_ChainedItem(2).Point;
				else
					branchPoint = node.Movement.OrignPoint;

				var isReverseStaticPressure = false;
				if (beforeNode != null)
					isReverseStaticPressure = node.GetPortNo(beforeNode) == 1 ? isReverseStaticPressure : true;

				// The && binds before ||. Example: before on port 1 and next on port 2 gives
				// parent then branch; before on port 2 gives branch then parent, whatever nextNode
				// is.
				if (nextNode != null && node.GetPortNo(nextNode) != 2 || isReverseStaticPressure)
				{
					arr.Add(branchPoint);
					arr.Add(parentPoint);
				}
				else
				{
					arr.Add(parentPoint);
					arr.Add(branchPoint);
				}
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return arr;
		}

		/// <summary>
		/// The size is read from the port toward nextNode. With no nextNode, the first port from 1
		/// to 5 that has a chained item and is not the port toward beforeNode is used. Port 1 is
		/// the default when node is null or both neighbours are null.
		/// </summary>
		protected StaticPressureResult CreatePressureResult(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, [MarshalAs(UnmanagedType.U1)] bool reverseFlow)
		{
			var result = new StaticPressureResult();

			result.Remark = "";

			short portNo = 1;

			if (node != null)
			{
				if (nextNode != null)
				{
					portNo = (short)node.GetPortNo(nextNode);
				}
				else
				{
					if (beforeNode != null)
					{
						portNo = (short)node.GetPortNo(beforeNode);

						// Example: beforeNode is on port 1 and items exist at ports 1 and 3, so
						// portNo becomes 3. If no other port has an item, portNo stays the
						// beforeNode port.
						for (int loop = 1; loop < 6; ++loop)
						{
							//移動前と同じならスルー
							if (loop == portNo)
								continue;

							//メインルートじゃなければスルー
							if (get_ChainedItem((short)loop) == null)
								continue;

							//メインルートを見つけたので、流れを戻す
							portNo = (short)loop;
							break;
						}
					}
				}
			}

			result.UnfixedSize = this.UnfixedSize;
			// Rectangular duct sizes fill W and H, other sizes fill D from Value1; with no item at
			// the port, none of them is set.
			var item = get_ChainedItem(portNo);
			if (item != null)
			{
				if (item.Size.IsRectDuctCategory())
				{
					result.W = item.Size.W;
					result.H = item.Size.H;
				}
				else
				{
					result.D = item.Size.Value1;
				}
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Resolves the route node on checkNode's side. If it is missing or has ID 0 and
		/// checkNode's main node is a wedge, it takes the wedge branch route when node is the
		/// wedge's parent route, otherwise the wedge parent route. Ducts and pipes then supply
		/// velocity and volume; any other entity gives 0.
		/// </summary>
		protected double GetAirVelocity(ContainerNode node, ContainerNode checkNode, [MarshalAs(UnmanagedType.U1)] bool useCircleSize, ref double volume)
		{
			// volume is reset first, so every exit from this overload, early or not, leaves it 0
			// unless a duct or pipe sets it.
			volume = 0.0;

			if (node == null || checkNode == null)
				return 0.0;

			var routeNode = node.GetRouteNodeOfNodeSide(checkNode);
			if (routeNode == null || routeNode.ID == 0)
			{
				if (checkNode.GetMainNode().IsWedgeNode())
				{
					if (node.IsWedgeParentRouteNode(checkNode.GetMainNode()))
					{
						routeNode = checkNode.GetMainNode().GetWedgeBranchRouteNode();
					}
					else
					{
						routeNode = checkNode.GetMainNode().GetWedgeParentRouteNode();
					}
				}

				if (routeNode == null || routeNode.ID == 0)
				{
					// 他の情報を取得する前に GC を行わないように
					GC.KeepAlive(this);
					return 0.0;
				}
			}

			var entity = FindEntity(routeNode.ID);

			var duct = entity as Duct;
			if (duct == null)
			{
				var pipe = entity as Pipe;
				if (pipe != null)
				{
					volume = pipe.AirVolume;
					var val = pipe.AirVelocity;
					GC.KeepAlive(this);
					return val;
				}

				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return 0.0;
			}
			else
			{
				volume = duct.AirVolume;

				// useCircleSize affects ducts only; a pipe always returns AirVelocity.
				if (useCircleSize)
				{
					var ductval = duct.AirCircleVelocity;
					GC.KeepAlive(this);
					return ductval;
				}
				else
				{
					var val = duct.AirVelocity;
					GC.KeepAlive(this);
					return val;
				}
			}
		}

		/// <summary>
		/// Convenience overload that discards the air volume.
		/// </summary>
		protected double GetAirVelocity(ContainerNode node, ContainerNode checkNode, [MarshalAs(UnmanagedType.U1)] bool useCircleSize)
		{
			var volume = 0.0;
			return GetAirVelocity(node, checkNode, useCircleSize, ref volume);
		}

		protected double GetAirVelocity(ContainerNode node, short portNo, [MarshalAs(UnmanagedType.U1)] bool useCircleSize, ref double volume)
		{
			// When node is null, this overload returns 0 without touching volume, so the caller's
			// value is kept.
			if (node == null)
				return 0.0;

			// A port with no neighbour passes a null checkNode, which the main overload turns into
			// 0.
			var val = GetAirVelocity(node, node.GetNodeOfPortNoSide(portNo), useCircleSize, ref volume);
			GC.KeepAlive(this);
			return val;
		}

		protected double GetAirVelocity(ContainerNode node, short portNo, [MarshalAs(UnmanagedType.U1)] bool useCircleSize)
		{
			if (node == null)
				return 0.0;

			var val = GetAirVelocity(node, node.GetNodeOfPortNoSide(portNo), useCircleSize);
			GC.KeepAlive(this);
			return val;
		}

		/// <summary>
		/// Uses the same route-node and wedge resolution as GetAirVelocity and reads ReynoldsNumber
		/// from a duct or pipe; anything else gives 0.
		/// </summary>
		protected double GetReynoldsNumber(ContainerNode node, ContainerNode checkNode)
		{
			if (node == null || checkNode == null)
				return 0.0;

			var routeNode = node.GetRouteNodeOfNodeSide(checkNode);
			if (routeNode == null || routeNode.ID == 0)
			{
				if (checkNode.GetMainNode().IsWedgeNode())
				{
					if (node.IsWedgeParentRouteNode(checkNode.GetMainNode()))
					{
						routeNode = checkNode.GetMainNode().GetWedgeBranchRouteNode();
					}
					else
					{
						routeNode = checkNode.GetMainNode().GetWedgeParentRouteNode();
					}
				}

				if (routeNode == null || routeNode.ID == 0)
				{
					// 他の情報を取得する前に GC を行わないように
					GC.KeepAlive(this);
					return 0.0;
				}
			}

			var entity = FindEntity(routeNode.ID);
			var duct = entity as Duct;
			if (duct == null)
			{
				var pipe = entity as Pipe;
				if (pipe != null)
				{
					var val = pipe.ReynoldsNumber;
					GC.KeepAlive(this);
					return val;
				}

				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return 0.0;
			}
			else
			{
				var val = duct.ReynoldsNumber;
				GC.KeepAlive(this);
				return val;
			}
		}

		/// <summary>
		/// A route entity returns itself. Otherwise the parent-side route node is tried first. With
		/// existsEntity true, a parent node with ID 0 is dropped so the first branch-side route is
		/// tried; with false it is kept and FindEntity(0) is called.
		/// </summary>
		public DbEntity GetRouteEntity([MarshalAs(UnmanagedType.U1)] bool existsEntity)
		{
			if (this.IsRoute())
				return this;

			ContainerNode routeNode = null;

			var conNode = GetContainerNode();
			if (conNode == null)
				return null;

			routeNode = conNode.GetRouteNodeOfParentSide();
			if (existsEntity)
			{
				if (routeNode == null || routeNode.ID == 0)
					routeNode = null;
			}

			if (routeNode == null)
			{
				routeNode = conNode.GetRouteNodeOfBranchSide(0);
			}

			if (routeNode == null)
			{
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return null;
			}

			var entity = FindEntity(routeNode.ID);
			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// Defaults existsEntity to false, so an ID-0 parent route node is not replaced by a
		/// branch-side route.
		/// </summary>
		public DbEntity GetRouteEntity()
		{
			return GetRouteEntity(false);
		}

		/// <summary>
		/// Looks at the neighbour on the given port and returns the route entity on that side; a
		/// missing neighbour, a missing route node or route ID 0 all give null.
		/// </summary>
		protected DbEntity GetRouteEntity(ContainerNode node, short portNo)
		{
			if (node == null)
				return null;

			var neiborNode = node.GetNodeOfPortNoSide(portNo);
			if (neiborNode == null)
			{
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return null;
			}

			var routeNode = node.GetRouteNodeOfNodeSide(neiborNode);
			if (routeNode != null && routeNode.ID != 0)
			{
				var entity = FindEntity(routeNode.ID);
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return entity;
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Commits the extension item and returns its number only when No is positive; 0 means
		/// nothing was updated.
		/// </summary>
		protected short UpdateExtendChainedItem(Point point, Point vector)
		{
			var chainedItem = GetExtendChainedItem(point, vector);
			if (chainedItem != null)
			{
				if (chainedItem.No > 0)
				{
					UpdateChainedItem(chainedItem);
					return chainedItem.No;
				}
			}

			return 0;
		}

		/// <summary>
		/// This moves the point back along the vector so its distance from BasePoint is the
		/// unscaled single-line distance. Example: a valvavan product of 100 with get_SingleScaleV times
		/// SingleScale equal to 2 gives 50, so the point moves back by 100 - 50 = 50. With a
		/// current viewport, that 50 is further divided by the viewport's single scale before the
		/// shift.
		/// </summary>
		public Point CreateExtendChainedItemPoint(Point point, Point vector)
		{
			var basePoint = point;

			// In single-paper mode the point is returned as given; GetPaperSingleLength does the
			// reverse and converts only in that mode.
			if (this.SinglePaperMode)
				return basePoint;

			var pointBase = BasePoint;
			var scaledVectorValvavanLength = Point.Valvavan(point - pointBase, vector);

			// get_SingleScaleV(vector) * SingleScale must be nonzero, or the double division gives
			// Infinity or NaN.
			var scaledVectorLength = scaledVectorValvavanLength / (this.get_SingleScaleV(vector) * SingleScale);
			if (this.CurrentViewport != null)
				scaledVectorLength = scaledVectorLength / this.get_SingleScale(this.CurrentViewport.ViewportID);

			var replaceFrom = vector * (scaledVectorValvavanLength - scaledVectorLength);
			basePoint -= replaceFrom;

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return basePoint;
		}

		/// <summary>
		/// Returns the single-line length given by the symbol size.
		/// </summary>
		/// <param name="vector"> Direction </param>
		/// <param name="defLength"> Default </param>
		protected double GetPaperSingleLength(Point vector, double defLength)
		{
			// A nonzero "記号サイズ" returns half of it whatever the vector, so 80 gives 40. Otherwise
			// the symbol-size axes are combined, halved and measured along vector. With no symbol
			// parts item, defLength is returned.
			var partsItem = this.GetSymbolPartsItem();
			if (partsItem != null)
			{
				var value = StringConvert.ToDouble(partsItem.GetPropertyValue("記号サイズ"));

				var symbolSizeX = StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeX"));
				var symbolSizeY = StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeY"));
				var symbolSizeZ = StringConvert.ToDouble(partsItem.GetPropertyValue("SymbolSizeZ"));

				if (value != 0)
				{
					// 他の情報を取得する前に GC を行わないように
					GC.KeepAlive(this);
					return value / 2.0;
				}
				else
				{
					var vectorZ = this.Normal * symbolSizeZ;
					var vectorY = this.YVector * symbolSizeY;

					var vectorSum = (this.Vector * symbolSizeX + vectorY + vectorZ) * 0.5;
					var length = System.Math.Abs(vectorSum.ComponentsOfVector(vector));
					// 他の情報を取得する前に GC を行わないように
					GC.KeepAlive(this);
					return length;
				}
			}
			else
			{
				// 他の情報を取得する前に GC を行わないように
				GC.KeepAlive(this);
				return defLength;
			}
		}

		protected double GetPaperSingleLength(Point point, Point vector, double defLength)
		{
			// If the current viewport is not an IDrawingSurface, the cast yields null and the
			// surface-free path is used.
			var drawsurface = this.CurrentViewport as IDrawingSurface;

			return GetPaperSingleLength(drawsurface, point, vector, defLength);
		}

		public double GetPaperSingleLength(IDrawingSurface drawingSurface, Point point, Point vector, double defLength)
		{
			// Outside single-paper mode the caller's default is returned unchanged.
			if (!this.SinglePaperMode)
				return defLength;

			var pointBase = BasePoint;
			var basePoint = point - pointBase;

			// （座標系のズーム率を非表示にするため）視線方向成分をゼロにする
			var viewDirection = Point.ZVector;
			if (drawingSurface != null)
			{
				var viewpointMatrix = drawingSurface.TransformMatrix;
				viewDirection = (Point.ZVector * viewpointMatrix).UnitVector();
			}
			// This is the part of the offset along the view direction. Subtracting it leaves only
			// the component in the drawing plane, so a point at depth 30 on the view axis adds
			// nothing to the valvavan product below.
			var vecLeng = viewDirection * Point.Valvavan(basePoint, viewDirection);
			basePoint.op_SubtractionAssignment(vecLeng);

			// 1線間隔によってスケーリングされたベクトルと点の内積から、1線端点までの距離を求める
			var scaledVectorValvavanLength = Point.Valvavan(basePoint, vector);

			// Example with a surface: valvavan length 80 and scales 2×1 give 40. A viewport single
			// scale of 2 gives 20, TransformScale 1.5 gives 30, and a symbol ratio of 3 gives 10.
			var scaledVectorLength = scaledVectorValvavanLength / (this.get_SingleScaleV(vector) * SingleScale);
			if (drawingSurface != null)
			{
				scaledVectorLength = scaledVectorLength / this.get_SingleScale(drawingSurface.ViewportID); // ZoomMatrix でズームされたあとの長さに補正

				scaledVectorLength = drawingSurface.TransformScale * scaledVectorLength; // view を反映

				scaledVectorLength = scaledVectorLength / this.GetSymbolRatioByViewScaleV(drawingSurface, vector); // view によって大きくなっているサイズを戻す

				if (!(this is IUseSymbolRatioByViewScale))// IUseSymbolRatioByViewScale を実装していない場合は推測で拡大率をもどす
				{
					scaledVectorLength = this.GetBasicScaleOfSymbolScaleKey() * scaledVectorLength;// 基本拡大率を反映

					// Only a debug message is written for other types; the basic-scale factor has
					// already been applied to every non-implementing type.
					var valveType = "Facility.Valve.MetalFitting";
					if (this.EntityTypeName != valveType)
					{
						var om = "]で呼ばれました。";
						ValleLia.Application.Message.Debug("FacilityEntity.GetPaperSingleLengthで、排水金具・防虫綱[\"Facility.Valve.MetalFitting\"]以外の要素でIUseSymbolRatioByViewScaleを継承していないクラス[" + this.EntityTypeName + om);
					}
				}
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return scaledVectorLength;
		}

		/// <summary>
		/// Creates an extension chained item at the given point and direction.
		/// </summary>
		/// <param name="point"> Coordinates </param>
		/// <param name="vector"> Direction </param>
		/// <returns></returns>
		protected ChainedItem GetExtendChainedItem(Point point, Point vector)
		{
			// Builds an unconnected item with the next free number, empty type names and purpose
			// "Extend". Its point is converted by CreateExtendChainedItemPoint.
			var chainedItem = new ChainedItem();
			chainedItem.No = this.GetNewChainedItemNo();
			var convertedPointOn1LinePort = CreateExtendChainedItemPoint(point, vector);
			chainedItem.Point = convertedPointOn1LinePort;
			chainedItem.Vector = vector;
			chainedItem.CreateNormal();
			chainedItem.ConnectEnd = false;
			chainedItem.ConnectTypeName = "";
			chainedItem.InsertTypeName = "";
			chainedItem.PipeTypeName = "";
			chainedItem.PurposeName = "Extend";
			// The item's own default SingleLength is passed as defLength, so outside single-paper
			// mode that default is kept.
			chainedItem.SingleLength = GetPaperSingleLength(point, vector, chainedItem.SingleLength);

			// Only for an exact Valve, Length is the distance from the item point to the
			// projection of BasePoint onto the item.
			if (typeof(Valve) == GetType())
			{
				var basePoint = BasePoint;
				var projPoint = chainedItem.Project(basePoint);
				chainedItem.Length = projPoint.Distance(chainedItem.Point);
			}

			// 他の情報を取得する前に GC を行わないように
			GC.KeepAlive(this);
			return chainedItem;
		}
	}

	#endregion FacilityEntity



}
