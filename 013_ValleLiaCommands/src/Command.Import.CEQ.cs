/*
 * Turns CEQ import items into drawing entities by editing the items in place and building
 * containers, boxes and joint entities from them. CEQImport_CreateItems is the main pass: for each
 * item it may reshape reducer sizes, build an other-box cube, build the container's nodes and
 * branches, and fall back to a single joint entity when no nodes result. It then moves and rotates
 * the result by the file's base point and records parts questions. The other methods fill -1 sizes
 * with file defaults, correct safety-valve directions, and replace notch-connected pipe entities
 * of union items with parts. Entities are looked up with FindEntity, and parts folders come from
 * database.CachePartsSheets.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Web;
using Cube = ValleLia.Entities.General.Cube;
using Point = ValleLia.Math.Point;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands
{
	/// <summary>
	/// コマンドクラス
	/// </summary>
	public abstract partial class Command
	{

		/// <summary>
		/// For each union item, follows every connection to its next item. When that next item
		/// belongs to a machine item and has a union parts path whose folder yields a parts item,
		/// the union item's notch node entity is converted to that part with ChangeParts. The notch
		/// node must be a non-junction S shape, and its entity class must match the folder class.
		/// Any failed check skips only that connection.
		/// </summary>
		private void CEQImport_CreateMachine_ReplaceNotch(CEQItems items)
		{
			ContainerNode containerNode;
			PartsFolder folder;
			int k;
			FacilityEntity? srcEnt;
			CEQConnectItem ceqItem;
			CEQConnectItem[] connectItems;
			CEQConnectItem? nextItem;
			CEQItem ceqItem1;
			CEQConnectItem ceqItem0;
			GeneratePartsArg genPartsArg;
			PartsItem? partsItem;

			foreach (var item in items.Values)
			{
				if (!item.IsUnion)
				{
					continue;
				}
				connectItems = item.Facility.ConnectItems;
				for (k = 0; k < connectItems.Length; k++)
				{
					ceqItem = connectItems[k];
					if (ceqItem == null)
					{
						continue;
					}
					nextItem = ceqItem.NextItem;
					if (nextItem == null)
					{
						continue;
					}
					ceqItem0 = nextItem;
					ceqItem1 = ceqItem0.Parent;
					if ((ceqItem1 == null) || ceqItem1.IsMachineItem == false)
					{
						continue;
					}
					if (string.IsNullOrEmpty(ceqItem0.UnionPartsPath))
					{
						continue;
					}
					//Parts
					PartsSheets partsSheets = database.CachePartsSheets;
					folder = partsSheets.GetPartsFolder(ceqItem0.UnionPartsPath);
					if (folder == null)
					{
						continue;
					}
					// Reset for each connection so a part found for an earlier connection is never
					// reused when this folder has no usable item.
					partsItem = null;
					// Takes the first item ID that resolves to a non-null parts item; an empty
					// folder, or one holding only null entries, leaves partsItem null and the
					// connection is skipped.
					foreach (string itemID in folder.ItemIDs)
					{
						partsItem = folder[itemID];
						if (partsItem != null)
						{
							break;
						}
					}
					if (partsItem == null)
					{
						continue;
					}
					//機械Item
					//機械とノッチ接続されている配管
					containerNode = item.GetNotchNode();
					//ジャンクション
					if ((containerNode == null) || containerNode.IsJunction() || (containerNode.IsShapeS() == false))
					{
						continue;
					}
					srcEnt = this.FindEntity(containerNode.ID) as FacilityEntity;
					if (srcEnt == null)
					{
						continue;
					}
					// The part replaces the entity only when both belong to the same class.
					if (folder.ClassName != srcEnt.ClassName)
					{
						continue;
					}

					//部材部品化のArg作成
					genPartsArg = new GeneratePartsArg(partsItem);
					//部材部品化
					ChangeParts(false, srcEnt, new ChangePartsArg(), genPartsArg);
				}
			}
		}

		/// <summary>
		/// CEQ取り込み オブジェクト作成
		/// </summary>
		/// <param name="items"></param>
		/// <param name="paintFlag"></param>
		private void CEQImport_CreateItems(CEQItems items, PaintFlags paintFlag)
		{
			CEQImportFile ceqFile;
			// Reassigned for each item; set to null after deletion so later steps see that no
			// container exists.
			Container container = null!;
			FacilityCommonAttribute facilityCommonAttribute;

			List<uint>? questionList = null;
			List<uint>? noChangeList = null;
			ceqFile = items.File;
			foreach (var item in items.Values)
			{
				// When PerformStep returns true the loop ends and the remaining items are left
				// unbuilt.
				if (Application.ProgressBar.PerformStep())
				{
					break;
				}
				// True only once a container with nodes exists; the catch block uses it to prefix
				// the error with "Flush".
				bool isCreate = false;

				try
				{
					// Items already created, united, converted or flagged as errors are not built
					// again.
					if ((!item.IsCreate) && (!item.IsUnion) && (!item.IsConvert) && (!item.IsError))
					{
						//IFCロードの場合 その他機器はスキップ
						if ((ceqFile.IsIfcLoad) && (item.IsOther))
						{
							continue;
						}

						container = (Container)CreateEntity(typeof(Container))!;
						//容器 共通属性設定・挿入
						facilityCommonAttribute = new FacilityCommonAttribute();
						container.CommonAttribute = facilityCommonAttribute;
						facilityCommonAttribute.Paint = paintFlag;

						//InfiPointファイル取込 鉄骨を除く JIW094,JIW095
						if (ceqFile.IsInfiPointsLoad)
						{
							// For InfiPoint loads, pipes and ducts with a positive insulation
							// thickness get auto insulation and InsulationBasicNotDisp turned off.
							if (item.IsPipeItem || item.IsDuctItem)
							{
								if (item.Facility.InsulationThickness > 0)
								{
									container.CommonAttribute.IsAutoInsulation = false;
									container.CommonAttribute.InsulationBasicNotDisp = false;
								}
							}
						}

						//異径形状
						if (item.IsPipeItem)
						{
							//異径 BECode = "B061513" || "B061613"
							if (item.BECode == "B061513" || item.BECode == "B061613")
							{
								// Reducer codes are forced into the other-box path, and Size1 is
								// rewritten as [0, second, min(first, second) capped at 100,
								// first]. For example, [150, 80] becomes [0, 80, 80, 150], and
								// [200, 150] becomes [0, 150, 100, 200]. With fewer than two sizes
								// Size1 stays unchanged, and CreateOtherBox later makes no cube
								// because it needs more than three entries.
								item.IsOther = true;

								var pipe = item.Pipe;
								if (pipe.Size1.Count >= 2)
								{
									double diameterValue0, diameterValue1;
									double diameterValue;

									//１径
									diameterValue0 = pipe.Size1[0];
									//２径
									diameterValue1 = pipe.Size1[1];
									diameterValue = System.Math.Min(diameterValue0, diameterValue1);
									//100を超えた場合100
									if (100 < diameterValue)
									{
										diameterValue = 100;
									}

									pipe.Size1.Clear();
									pipe.Size1.Add(0);
									pipe.Size1.Add(diameterValue1);
									pipe.Size1.Add(diameterValue);			//接続口1内径
									pipe.Size1.Add(diameterValue0);		

									var facility = item.Facility;
									// Shifts the base point back by half the capped diameter along
									// Cross(MinorVector, MajorVector); with a capped diameter of
									// 80 the shift is 40.
									ValleLia.Math.Point boxCenter = ValleLia.Math.Point.Cross(facility.MinorVector, facility.MajorVector) * (diameterValue * 0.5);
									facility.BasePoint -= boxCenter;
								}
							}
						}

						//Otherボックス作成
						if ((item.IsOther) && (!ceqFile.IsIfcLoad))
						{
							// Runs the import-layer callback for the item first, because the cube
							// takes item.LayerID. No box is built for IFC loads.
							this.CEQImport_SetImportLayerCallback(items, item);
							CEQImport_CreateOtherBox(item);
						}

						// CEQ_CreateNode fills this list with pairs of a facility item and a new
						// node. Each pair's node is then attached as a branch to that facility
						// item's existing node, and pairs with a missing part are skipped.
						var branches = new List<Tuple<CEQFacilityItem, ContainerNode>>();
						container.Nodes = container.CEQ_CreateNode(items, item, CEQImport_SetImportLayerCallback, branches);

						foreach (var branch in branches)
						{
							CEQFacilityItem? facilityItem = branch.Item1;
							ContainerNode? branchContainerNode = branch.Item2;
							if (facilityItem == null)
							{
								continue;
							}
							ContainerNode? exConNode = facilityItem.Node;
							if ((exConNode != null) && (branchContainerNode != null))
							{
								exConNode.AddBranch(branchContainerNode);
							}
						}
						#region 19.70.02.25 UnitCracker対応
						//機械Entity MachineItemの一つの配管がUnit定義なのでそれを絞るため
						if (ceqFile.MachineItems.Equals(items))
						{
							// When the items being built are the file's machine items, the machine
							// entity's ContainerID is cleared and Nodes is set to null, so the
							// container is deleted below.
							var partItem = item.Machine.Entity;
							if (partItem != null)
							{
								partItem.ContainerID = 0;
							}
							container.Nodes = null;
						}
						#endregion
						// A container without nodes is deleted. A pipe item with no route code, no
						// cell code and no entity then gets a single joint entity in its place.
						if (container.Nodes == null)
						{
							//ノード作成失敗なら容器をDELETE
							container.Delete();
							container = null!;
							//LDPTの場合、機械ITEMは単品作成がないので
							if (item.IsPipeItem && (item.IsRouteCode == false) && (item.Entity == null) && (!item.IsCellCode))
							{
								this.CEQImport_SetImportLayerCallback(items, item);
								CEQImport_CreateJointOnlyOne(item, ceqFile.PaintPipe);
							}
						}
						else
						{
							isCreate = true;
						}

						//移動・回転
						if((!ceqFile.BasePoint.IsEmpty()) || ceqFile.IsSetBasePointMatrix)
						{
							CEQImport_MoveItem(ceqFile, item, container);
						}

						#region 部品化有りの部材格納
						if (isCreate)
						{
							//部品化有りの部材格納
							questionList = new List<uint>();
							noChangeList = new List<uint>();
							container.CEQ_CreateParts(ref questionList, ref noChangeList);
							ceqFile.NotChangeDXFIDs.AddRange(questionList.ToArray());

							int questionCount = items.QuestionCount;
							items.QuestionCount = questionList.Count + questionCount;
						}
						#endregion

						#region IFC取込 ワークシートへ階名を書き込み
						if (!string.IsNullOrEmpty(ceqFile.BaseFloorName))
						{
							ceqFile.SetFloorName(item, container);
						}
						#endregion

					}
				}
				catch (Exception exc)
				{
					// Each failure is recorded and the loop goes on with the next item; the
					// message holds the CEQ number, the BE code and the exception text.
					string code;
					if (isCreate)
					{
						code = "Flush";
					}
					else
					{
						code = "";
					}
					items.ExceptionMessages.Add("作成エラー:" + item.CEQNo + "[" + item.BECode + "] " + code + exc.Message);
				}
			}
		}

		/// <summary>
		/// Builds a cube for an "other" item and stores it in item.EntityOther. Pipes take their
		/// height, width and depth from Size1[3], [1] and [2]; ducts and electric items take them
		/// from EBL, EBW and EBH. All three values must be positive. The cube's normal is
		/// Cross(MinorVector, MajorVector) and its vector is MinorVector. Items of other kinds get
		/// no cube.
		/// </summary>
		private void CEQImport_CreateOtherBox(CEQItem item)
		{
			if (item.IsPipeItem)
			{
				CEQPipeItem pipe = item.Pipe;
				if (pipe.Size1.Count > 3)
				{
					double size = pipe.Size1[3];
					double yWidth = pipe.Size1[1];
					double zHeight = pipe.Size1[2];

					if (size > 0 && yWidth > 0 && zHeight > 0)
					{
						var facility = item.Facility;

						Cube cube = (Cube)CreateEntity(typeof(Cube))!;
						cube.LayoutID = 0u;
						cube.LayerID = item.LayerID;
						cube.PenColor = 0;
						cube.PenWidth = 0;
						cube.PenPattern = 0;
						//本体情報
						Math.Point cubeNormal = Point.Cross(facility.MinorVector, facility.MajorVector);
						cube.Normal = cubeNormal;
						cube.Vector = facility.MinorVector;
						cube.Height = size;
						cube.Width = yWidth;
						cube.Depth = zHeight;
						cube.Paint = PaintFlags.Normal;
						cube.BaseFloor = item.IfcBaseFloor;

						ValleLia.Math.Point normalVector = cube.Normal;
						// The base point is first set half the depth back along the normal, e.g.
						// 40 for depth 80. If the cube's centre then is not near the facility base
						// point, the opposite side is used instead.
						double length3 = zHeight * 0.5;
						ValleLia.Math.Point dif = normalVector * length3;

						ValleLia.Math.Point boxCenter = facility.BasePoint - dif;
						cube.BasePoint = boxCenter;
						if (!cube.CenterPoint.IsNear(facility.BasePoint))
						{
							ValleLia.Math.Point dif2 = cube.Normal * length3;
							ValleLia.Math.Point boxCenter2 = facility.BasePoint + dif2;
							cube.BasePoint = boxCenter2;
						}
						item.EntityOther = cube;
					}
				}
			}
			else if (item.IsDuctItem)
			{
				CEQDuctItem duct = item.Duct;
				double size = duct.ShapeDatas.get_Double("EBL");
				double yWidth = duct.ShapeDatas.get_Double("EBW");
				double zHeight = duct.ShapeDatas.get_Double("EBH");
				if (size > 0 && yWidth > 0 && zHeight > 0)
				{
					var facility = item.Facility;

					Cube cube = (Cube)CreateEntity(typeof(Cube))!;
					cube.LayoutID = 0u;
					cube.LayerID = item.LayerID;
					cube.PenColor = 0;
					cube.PenWidth = 0;
					cube.PenPattern = 0;
					//本体情報
					Point cubeNormal = Point.Cross(facility.MinorVector, facility.MajorVector);
					cube.Normal = cubeNormal;
					cube.Vector = facility.MinorVector;
					cube.Height = size;
					cube.Width = yWidth;
					cube.Depth = zHeight;
					cube.Paint = PaintFlags.Normal;
					cube.BaseFloor = item.IfcBaseFloor;

					ValleLia.Math.Point normalVector = cube.Normal;
					double length3 = zHeight * 0.5;
					ValleLia.Math.Point dif = normalVector * length3;

					ValleLia.Math.Point boxCenter = facility.BasePoint - dif;
					cube.BasePoint = boxCenter;
					if (!cube.CenterPoint.IsNear(facility.BasePoint))
					{
						ValleLia.Math.Point dif2 = cube.Normal * length3;
						ValleLia.Math.Point boxCenter2 = facility.BasePoint + dif2;
						cube.BasePoint = boxCenter2;
					}
					item.EntityOther = cube;
				}
			}
			else if (item.IsElectricItem)
			{
				CEQElectricItem electric = item.Electric;
				double size = electric.ShapeDatas.get_Double("EBL");
				double yWidth = electric.ShapeDatas.get_Double("EBW");
				double zHeight = electric.ShapeDatas.get_Double("EBH");
				if (size > 0 && yWidth > 0 && zHeight > 0)
				{
					var facility = item.Facility;

					Cube cube = (Cube)CreateEntity(typeof(Cube))!;
					cube.LayoutID = 0u;
					cube.LayerID = item.LayerID;
					cube.PenColor = 0;
					cube.PenWidth = 0;
					cube.PenPattern = 0;
					//本体情報
					Point cubeNormal = Point.Cross(facility.MinorVector, facility.MajorVector);
					cube.Normal = cubeNormal;
					cube.Vector = facility.MinorVector;
					cube.Height = size;
					cube.Width = yWidth;
					cube.Depth = zHeight;
					cube.Paint = PaintFlags.Normal;
					cube.BaseFloor = item.IfcBaseFloor;

					ValleLia.Math.Point normalVector = cube.Normal;
					double length3 = zHeight * 0.5;
					ValleLia.Math.Point dif = normalVector * length3;

					ValleLia.Math.Point boxCenter = facility.BasePoint - dif;
					cube.BasePoint = boxCenter;
					if (!cube.CenterPoint.IsNear(facility.BasePoint))
					{
						ValleLia.Math.Point dif2 = cube.Normal * length3;
						ValleLia.Math.Point boxCenter2 = facility.BasePoint + dif2;
						cube.BasePoint = boxCenter2;
					}
					item.EntityOther = cube;
				}
			}
		}

		/// <summary>
		/// Creates one joint entity from the item's parts folder and stores it in
		/// item.Pipe.EntityJoint. Returns false, with nothing stored, when the item has no parts
		/// info, the folder is missing, the type is a packing, or the entity cannot be created.
		/// </summary>
		private bool CEQImport_CreateJointOnlyOne(CEQItem item, PaintFlags paintFlag)
		{

			FacilityEntity ent;
			if (item.Facility.Parts == null)
			{
				return false;
			}
			CEQParts ceqParts = item.Facility.Parts;
			//Parts
			PartsSheets partsSheets = database.CachePartsSheets;
			PartsFolder? folder = partsSheets.GetPartsFolder(ceqParts.PartsID);

			if (folder == null)
			{
				return false;
			}

			string dllName, className, entityName;
			dllName = folder.DllName;
			className = folder.ClassName;
			entityName = folder.EntityName;

			if (FacilityEntity.IsPacking(dllName + "." + className + "." + entityName))
			{
				return false;
			}
			ent = (CreateEntity(dllName, className) as FacilityEntity)!;
			if (ent == null)
			{
				return false;
			}
			// The item ID joins Size1 entries in the order [0], [2], [1], [3], [4] with "×". For
			// example, [50, 40, 30] gives "50×30×40".
			string itemID = "";

			if (0 < item.Pipe.Size1.Count)
			{
				var value = item.Pipe.Size1[0];
				itemID = value.ToString();
			}
			if (2 < item.Pipe.Size1.Count)
			{
				itemID += "×" + item.Pipe.Size1[2];
			}
			if (1 < item.Pipe.Size1.Count)
			{
				itemID += "×" + item.Pipe.Size1[1];
			}
			if (3 < item.Pipe.Size1.Count)
			{
				itemID += "×" + item.Pipe.Size1[3];
			}
			if (4 < item.Pipe.Size1.Count)
			{
				itemID += "×" + item.Pipe.Size1[4];
			}
			if (!string.IsNullOrEmpty(itemID))
			{
				// When the folder lacks that ID, the folder ID whose first SplitX field is
				// numerically closest to the first field of this ID is chosen. Ties keep the
				// earlier ID. For example, a first field of 50 against folder IDs starting with 40
				// and 65 picks the 40 entry, since 10 is less than 15.
				if (!folder.ContainsItem(itemID) && folder.Count > 0)
				{
					double dValue = StringConvert.ToDouble(StringConvert.SplitX(itemID)[0]);
					double target = StringConvert.ToDouble(StringConvert.SplitX(folder.ItemIDs[0])[0]);
					string potentialMatch = folder.ItemIDs[0];

					foreach (string itemID2 in folder.ItemIDs)
					{
						double temp = StringConvert.ToDouble(StringConvert.SplitX(itemID2)[0]);
						if (System.Math.Abs(dValue - target) > System.Math.Abs(dValue - temp))
						{
							target = temp;
							potentialMatch = itemID2;
						}
					}
					itemID = potentialMatch;
				}
			}

			ent.EntityTypeName = dllName + "." + className + "." + entityName;
			ent.PartsID = new PartsID(ceqParts.PartsID + "\\" + itemID);
			ent.PenColor = 0;
			ent.PenWidth = 0;
			ent.Paint = paintFlag;
			ent.LayerID = item.LayerID;
			ent.Single = item.Facility.IsSingle;

			Layer? l = this.FindEntity(item.LayerID) as Layer;
			if (l != null)
			{
				ent.PurposeID = l.PurposeID;
			}

			ValleLia.Math.Point center = ValleLia.Math.Point.Empty, vector = ValleLia.Math.Point.Empty;
			PartsAlignmentInfo alignInfo = default;

			alignInfo.Scale = 1;
			// The anchor is connection 0's point for base-point-1 or flange parts, and the
			// facility base point otherwise. The direction defaults to MajorVector and the second
			// axis to MinorVector.
			if (ceqParts.IsBasePoint1 || ceqParts.IsFlange)
			{
				alignInfo.Point = item.Facility.ConnectItems[0].Point;
			}
			else
			{
				alignInfo.Point = item.Facility.BasePoint;
			}
			vector = item.Facility.MajorVector;
			center = item.Facility.MinorVector;

			//継手のB50に対し、図面にはB（支管）、F（主管）の表記がない為、ダクトダウンBの接続座標点（ダクトダウンFの接続座標点）から見て、上記ダクトダウンBの基準座標点を配置する方法を確認
			if (item.BECodeT == "B")
			{
				var facility = item.Facility;
				CEQConnectItem f1Con = facility.ConnectItems[0];
				CEQConnectItem f2Con = facility.ConnectItems[1];

				if (f1Con != null)
				{
					ValleLia.Math.Point tempPoint = (facility.BasePoint - f1Con.Point);
					vector = tempPoint.UnitVector();
					if (vector.IsEmpty())
					{
						vector = Point.XVector;
					}
				}
				else if (center.IsEmpty())
				{
					vector = Point.XVector;
				}
				if (f2Con != null)
				{
					ValleLia.Math.Point tempPoint = (f2Con.Point - facility.BasePoint);
					center = tempPoint.UnitVector();

					if (vector.IsParallel(center))
					{
						center = -vector.Vertical();
					}
				}
				else if (center.IsEmpty())
				{
					center = -vector.Vertical();
				}
			}

			//変換で値が変わるので
			vector.Normalize();
			center.Normalize();
			//部品部品化方向
			alignInfo.Vector = vector;
			ValleLia.Math.Point tempPoint2 = ValleLia.Math.Point.Cross(vector, center)!;
			ValleLia.Math.Point normal = tempPoint2.UnitVector();
			//部品部品化法線
			alignInfo.Normal = normal;
			ent.PartsAlignmentInfo = alignInfo;
			ent.BaseFloorName = item.IfcBaseFloor;	//19.04.77 継手のみのIFC Box出た
			// Stores "CEQNo : BECode" on the entity as system data under CEQCodeNo.
			ent.set_PartsSystemData("CEQCodeNo", item.CEQNo + " : " + item.BECode);
			item.Pipe.EntityJoint = ent;
			// Marks the item created, so CEQImport_CreateItems does not build it again.
			item.IsCreate = true;

			return true;
		}

		/// <summary>
		/// For pipe items with a node, the correction is done by the container found through the
		/// node's entity. Pipe items without a node are corrected directly on item.Entity.
		/// </summary>
		private void CEQImport_ReviseAngleValveItems(CEQItems items)
		{
			ContainerNode? node;
			Container? container;
			FacilityEntity? entity1;
			foreach (var item in items.Values)
			{
				if (!item.IsPipeItem)
				{
					continue;
				}
				node = item.Facility.Node;
				if (node != null)
				{
					entity1 = this.FindEntity(node.ID) as FacilityEntity;
					if (entity1 != null)
					{
						container = entity1.GetContainer();
						if (container != null)
						{
							container.CEQ_ReviseAngleValve(item);
						}
					}
				}
				else
				{
					CEQImport_ReviseAngleValveItem(item);
				}
			}
		}

		/// <summary>
		/// Only safety-valve parts whose vector is not near the facility's MinorVector are changed.
		/// </summary>
		private void CEQImport_ReviseAngleValveItem(CEQItem item)
		{
			FacilityEntity? ent1 = item.Entity as FacilityEntity;
			if (ent1 == null)
			{
				return;
			}
			if (ent1.PartsID.IsSafetyValve() == false)
			{
				return;
			}

			var vector = ent1.Vector;
			if (!vector.IsNear(item.Facility.MinorVector))
			{
				//安全弁方向を逃がし弁方向に修正
				PartsAlignmentInfo alignmentInfo;

				// The alignment info is read, changed and assigned back to
				// ent1.PartsAlignmentInfo, since it is used as a value. Its vector becomes
				// MinorVector and its normal becomes Cross(MajorVector, MinorVector), while its
				// point and scale are kept.
				alignmentInfo = ent1.PartsAlignmentInfo;
				var facility = item.Facility;

				alignmentInfo.Vector = facility.MinorVector;
				ValleLia.Math.Point normal = ValleLia.Math.Point.Cross(facility.MajorVector, alignmentInfo.Vector);
				alignmentInfo.Normal = normal;
				ent1.PartsAlignmentInfo = alignmentInfo;
			}

			return;
		}

		/// <summary>
		/// CEQ取り込みサイズ０を規定値へ変更
		/// </summary>
		/// <param name="items"></param>
		private void CEQImport_SetSize0(CEQItems items)
		{
			// A size of -1 marks a missing value and is replaced by the file's single-size
			// defaults. Other items are skipped.
			CEQImportFile ceqFile = items.File;
			foreach (var item in items.Values)
			{
				if (item.IsOther)
				{
					continue;

				}
				if (item.IsPipeItem)
				{
					// Each -1 entry of Size1 is replaced, and the same index of Size2 and Size3 is
					// overwritten, so those lists must be at least as long as Size1. Refrigerant
					// pipes use the liquid size for Size1 and the gas size for Size2; other pipes
					// use the pipe size for both. Size3 is set to 0.
					for (int ct = 0; ct < item.Pipe.Size1.Count; ct++)
					{
						if (item.Pipe.Size1[ct] == -1)
						{
							if (item.IsRefrigerantCode)
							{
								//--L
								item.Pipe.Size1[ct] = ceqFile.SingleSizeRefrigerantLiquid;
								//--G
								item.Pipe.Size2[ct] = ceqFile.SingleSizeRefrigerantGas;
								item.Pipe.Size3[ct] = 0;
							}
							else
							{
								item.Pipe.Size1[ct] = ceqFile.SingleSizePipe;
								item.Pipe.Size2[ct] = ceqFile.SingleSizePipe;
								item.Pipe.Size3[ct] = 0;
							}
						}
					}
				}
				else if (item.IsDuctItem)
				{
					if (item.IsRectangleCode)
					{
						// A missing key reads as 0, not -1. If either WA or HA is -1, every W and
						// H key present from A to D is overwritten, including keys that already
						// held a real value.
						if (-1 == item.Duct.ShapeDatas.GetDouble("WA", 0) || -1 == item.Duct.ShapeDatas.GetDouble("HA", 0))
						{
							if (item.Duct.ShapeDatas.ContainsKey("WA"))
							{
								item.Duct.ShapeDatas.set_Double("WA", ceqFile.SingleSizeDuctW);
							}
							if (item.Duct.ShapeDatas.ContainsKey("HA"))
							{
								item.Duct.ShapeDatas.set_Double("HA", ceqFile.SingleSizeDuctH);
							}
							if (item.Duct.ShapeDatas.ContainsKey("WB"))
							{
								item.Duct.ShapeDatas.set_Double("WB", ceqFile.SingleSizeDuctW);
							}
							if (item.Duct.ShapeDatas.ContainsKey("HB"))
							{
								item.Duct.ShapeDatas.set_Double("HB", ceqFile.SingleSizeDuctH);
							}
							if (item.Duct.ShapeDatas.ContainsKey("WC"))
							{
								item.Duct.ShapeDatas.set_Double("WC", ceqFile.SingleSizeDuctW);
							}
							if (item.Duct.ShapeDatas.ContainsKey("HC"))
							{
								item.Duct.ShapeDatas.set_Double("HC", ceqFile.SingleSizeDuctH);
							}
							if (item.Duct.ShapeDatas.ContainsKey("WD"))
							{
								item.Duct.ShapeDatas.set_Double("WD", ceqFile.SingleSizeDuctW);
							}
							if (item.Duct.ShapeDatas.ContainsKey("HD"))
							{
								item.Duct.ShapeDatas.set_Double("HD", ceqFile.SingleSizeDuctH);
							}
						}
					}
					else
					{
						// Round ducts: when DA is -1, every D key present from A to D is set to
						// the round default.
						if (-1 == item.Duct.ShapeDatas.GetDouble("DA", 0))
						{
							if (item.Duct.ShapeDatas.ContainsKey("DA"))
							{
								item.Duct.ShapeDatas.set_Double("DA", ceqFile.SingleSizeDuctD);
							}
							if (item.Duct.ShapeDatas.ContainsKey("DB"))
							{
								item.Duct.ShapeDatas.set_Double("DB", ceqFile.SingleSizeDuctD);
							}
							if (item.Duct.ShapeDatas.ContainsKey("DC"))
							{
								item.Duct.ShapeDatas.set_Double("DC", ceqFile.SingleSizeDuctD);
							}
							if (item.Duct.ShapeDatas.ContainsKey("DD"))
							{
								item.Duct.ShapeDatas.set_Double("DD", ceqFile.SingleSizeDuctD);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers the other-box cube, each node's facility entity, item.Entity and the container,
		/// then applies the file's transform to each of them. An entity is moved by BasePoint when
		/// BasePoint is non-empty, then rotated by BasePointMatrix when that is set. Entities
		/// without IMove or IRotate are left as they are.
		/// </summary>
		private void CEQImport_MoveItem(CEQImportFile ceqFile, CEQItem item, Container container)
		{
			DbEntities ents;
			MoveArg ma;
			RotateArg ra;

			ents = new DbEntities();
			if (item.IsOther == true)
			{
				ents.Add(item.EntityOther);
			}
			if (container != null && container.Nodes != null)
			{
				var listNodes = container.Nodes.GetAllNodes();
				if (listNodes != null)
				{
					foreach (ContainerNode con in listNodes)
					{
						FacilityEntity? facilityEntity = this.FindEntity(con.ID) as FacilityEntity;
						if (facilityEntity != null)
						{
							ents.Add(facilityEntity);
						}
					}
				}
			}
			//部品付属出力時、併せ逃がし管等、出ないので
			if (item.Entity != null)
			{
				ents.Add(item.Entity);
			}
			if (container != null)
			{
				ents.Add(container);
			}

			ma = new MoveArg();
			ma.MoveVector = ceqFile.BasePoint;
			ra = new RotateArg();
			ra.RotateMatrix = ceqFile.BasePointMatrix;
			// Rotation is done about Point.Empty, not about the item's own position.
			ValleLia.Math.Point rotateCenter = ValleLia.Math.Point.Empty;
			ra.BasePoint = rotateCenter;
			foreach (var ent in ents.Values)
			{
				//移動
				if (!ceqFile.BasePoint.IsEmpty())
				{
					if (ent is IMove entMove)
					{
						entMove.Move(ma);
					}
				}
				//回転
				if (ceqFile.IsSetBasePointMatrix)
				{
					if (ent is IRotate entRotate)
					{
						entRotate.Rotate(ra);
					}
				}
			}
			return;
		}
	}
}
