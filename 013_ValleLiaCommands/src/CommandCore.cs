/*
 * Converts drawing data from older database versions into the current form, grouped by version
 * step. Most steps have separate entry points for a full database conversion, for entities brought
 * in by a composite drawing, and for entities pasted from a library, and these call shared
 * workers. Each worker walks a DbEntities set and changes matching entities in place, calling
 * Backup(true) before each change. Some workers group entities by their Container so the container
 * converts its parts together. Others read old settings files or the database's settings and write
 * the result into a settings entity, and convertMessage, passed by reference, can gain a line
 * describing what changed.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		#region コンバート処理
		/// <summary>
		/// ダクトパーツの変換処理
		/// </summary>
		private void ConvertDuctParts01060000(DbEntities entities, DbEntities subsets, SettingsProvider documentSettings, ref string convertMessage)
		{
			// 円形ダクト用の部品サブセット情報を更新する
			// 最初に最も古い円形ダクトのサブセットを探す
			if (Container.GetSubsetToSizeCategory(subsets, null, "円形ダクト系", 0) == 0)
			{
				// 古い円形ダクトのサブセットがないので追加する
				PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
				// Loads the saved subset order first, so the new subset's name is added to it and
				// the whole order is saved back to the document settings.
				partsSubSetOrder.Load(documentSettings);

				// The subset is created through CreateEntity, then filled with the circle duct
				// parts under a name derived from the subsets that already exist.
				PartsSubSet partsSubSet = (PartsSubSet)this.CreateEntity(typeof(PartsSubSet));
				partsSubSet.CreateCircleDuctPartsSubSet(partsSubSet.GetCircleDuctPartsSubSetName(subsets));

				// Adding to subsets here matters because the same collection is passed to
				// DuctPartsConvertContainer below.
				subsets.Add(partsSubSet);

				partsSubSetOrder.Add(partsSubSet.Name);
				partsSubSetOrder.Save(documentSettings);
			}
			// With a null or empty set, only the subset step above has run and no message is
			// added.
			if (entities != null && entities.Count > 0)
			{
				// 容器配備するエンティティ
				DbEntities containers = new DbEntities();

				DbEntity entity;
				// Each entity goes through at most one branch, because every branch ends with
				// continue.
				foreach (DbEntity e in entities.Values)
				{
					// Only DodgeBeam and Canvas entities are collected for the container pass;
					// duct joints and machines are converted on the spot.
					entity = (DbEntity)e;

					// 梁避けとキャンバスなら変換対象に選択する
					if (entity.GetType() == typeof(DodgeBeam)) // 纏めキャンバスはキャンバスから派生しているので、完全一致する型で判断
					{
						containers.Add(entity);
						continue;
					}
					else if (entity.GetType() == typeof(Canvas))
					{
						containers.Add(entity);
						continue;
					}

					// ダクト継ぎ目なら変換対象に選択する
					DuctJoint ductJoint = entity as DuctJoint;
					// Duct joints are converted immediately and are not grouped by container.
					if (ductJoint != null)
					{
						// ダクト継ぎ目の足数を更新して形状を変更する
						ductJoint.ConvertDuctJointData();

						continue;
					}

					// 対象の機器なら、IDを変更せず、温水温熱器に差し替える
					Machine machine = entity as Machine;
					// Every Machine ends this iteration here, but only the six listed sheet IDs,
					// compared after the language prefix is removed, get the new type name.
					if (machine != null)
					{
						// IDを変更するパーツ
						if (PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-08-001" ||	// 空気調和機
							PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-08-002" ||	// 空気調和機(地中熱)
							PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-07-001" ||	// 冷暖房装置
							PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-07-002" ||	// 全熱・顕熱交換器
							PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-07-003" ||	// 全熱・顕熱交換器(地中熱・新聞室)
							PartsID.RemoveSheetIDLanguagePrifix(machine.PartsSheetID) == "2-03-01-09-001")		// 温水温熱器
						{
							// Backup(true) is called before any field changes, the same order used
							// by every worker in this file.
							machine.Backup(true);
							machine.EntityTypeName = "Facility.Machine.HotWaterHeater";
						}
						continue;
					}
				}

				// 容器のダクトパーツの変換
				uint lastIndex = 0;		//最後に使ったインデックスは後続のもので引き継ぐ
				// All three counters start at zero and are passed by reference through every
				// container in turn, so numbering continues across containers rather than
				// restarting.
				uint lastSubSetIndex = 0;
				uint lastPieceIndex = 0;
				bool isChanged = false;

				// Groups the collected beams and canvases by the id of the container that holds
				// them.
				Dictionary<uint, DbEntities> container = Container.GetContainerEntities(containers);
				foreach (uint id in container.Keys)
				{
					// An id with no Container entity is skipped and its entities stay unconverted.
					Container c = FindEntity(id) as Container;
					if (c != null)
					{
						// 容器配下にあるダクトパーツの変換
						if (c.DuctPartsConvertContainer(container[id], subsets, ref lastIndex, ref lastSubSetIndex, ref lastPieceIndex))
						{
							// One changed container is enough to set the flag, and a single
							// message line is added however many containers changed.
							isChanged = true;
						}

					}
				}

				if (isChanged)
				{
					// A newline goes in only when earlier steps have already written text, so
					// messages end up one per line with no leading blank line.
					if (!String.IsNullOrEmpty(convertMessage))
						convertMessage += "\n";
					convertMessage += "・機器とキャンバスで接続されているダクト(単線)";
				}
			}
			// Keeps this instance reachable until the method has finished.
			GC.KeepAlive(this);
		}
		#endregion
		#region コンバート処理
		/// <summary>
		/// 寸法の変換処理(違う画層・ビューポートにある隣接寸法とのリンケージを削除する)
		/// </summary>
		private void ConvertNeighborMeasure01060000(DbEntities entities, ref string convertMessage)
		{
			// Measures whose neighbour is in another viewport or on another layer lose that link
			// at both ends.
			Measure measure, neighbor0, neighbor1;

			uint neighbor0Id, neighbor1Id;
			// entities is enumerated without a null check, so callers must pass a collection.
			foreach (DbEntity entity in entities.Values)
			{
				// The exact type comparison excludes classes derived from Measure.
				if (entity.GetType() != typeof(Measure))
					continue;

				measure = (Measure)entity;

				// A neighbour id of 0 is treated as no link at that end.
				neighbor0Id = measure.NeighborId0;
				neighbor1Id = measure.NeighborId1;

				// 始点側のIDが登録されている場合は、違うビューポートか違う画層にあるなら、リンケージを削除する
				if (neighbor0Id > 0)
				{
					// 始点側に登録されているIDを探す
					neighbor0 = entities.Find(neighbor0Id) as Measure;
					// A neighbour that is not in entities, or is not a Measure, leaves the link
					// unchanged.
					if (neighbor0 != null)
					{
						// The link is kept only when both ViewportName and LayerID match; either
						// one differing removes it.
						if (measure.ViewportName != neighbor0.ViewportName || measure.LayerID != neighbor0.LayerID)
						{
							// 始点側のリンケージを削除する
							measure.DeleteLinkageItem("NeighborMeasure0");
							// The drag flag for the same end is cleared together with its linkage
							// item.
							measure.HideDrag0 = false;

							// 相手側のリンケージを削除する
							if (neighbor0.NeighborId0 == measure.ID)
							{
								// The neighbour can point back from either end, so only the end
								// whose id equals measure.ID is cleared; if neither matches, the
								// neighbour is left alone.
								neighbor0.DeleteLinkageItem("NeighborMeasure0");
								neighbor0.HideDrag0 = false;
							}
							else if (neighbor0.NeighborId1 == measure.ID)
							{
								neighbor0.DeleteLinkageItem("NeighborMeasure1");
								neighbor0.HideDrag1 = false;
							}
						}
					}
				}

				// 終点側のIDが登録されている場合は、違うビューポートか違う画層にあるなら、リンケージを削除する
				if (neighbor1Id > 0)
				{
					// 終点側に登録されているIDを探す
					neighbor1 = entities.Find(neighbor1Id) as Measure;
					if (neighbor1 != null)
					{
						// Same rule as the start side, applied to the end-side neighbour.
						if (measure.ViewportName != neighbor1.ViewportName || measure.LayerID != neighbor1.LayerID)
						{
							// 終点側のリンケージを削除する
							measure.DeleteLinkageItem("NeighborMeasure1");
							measure.HideDrag1 = false;

							// 相手側のリンケージを削除する
							if (neighbor1.NeighborId0 == measure.ID)
							{
								neighbor1.DeleteLinkageItem("NeighborMeasure0");
								neighbor1.HideDrag0 = false;
							}
							else if (neighbor1.NeighborId1 == measure.ID)
							{
								neighbor1.DeleteLinkageItem("NeighborMeasure1");
								neighbor1.HideDrag1 = false;
							}
						}
					}
				}

			}
			// Keeps this instance reachable until the loop has finished.
			GC.KeepAlive(this);
		}
		#endregion

		#region コンバート処理
		/// <summary>
		/// 01.06.01.00の変換処理(データベース変換時)
		/// </summary>
		private void ConvertDrawing01060100ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
		{
			// The single-line setting is converted in every open mode.
			ConvertSingleLineSetting0160100();
			// A modal dialog converts non-route parts and insert type names too; any other mode
			// passes viewer = true, which limits the edge route pass to routes.
			if (openMode == DatabaseConvertOpenMode.ModalDialog)
			{
				ConvertEdgeRoute01060100(this.FindEntities(), false, ref convertMessage);
				ConvertInsertTypeName01060100(this.FindEntities(), ref convertMessage);
			}
			else
			{
				ConvertEdgeRoute01060100(this.FindEntities(), true, ref convertMessage);
			}
		}

		/// <summary>
		/// 01.06.01.00の変換処理(複合図時)
		/// </summary>
		private void ConvertDrawing01060100ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
		{
			// Composite drawings always do the full pass with viewer = false.
			ConvertEdgeRoute01060100(newEntities, false, ref convertMessage);
			ConvertInsertTypeName01060100(newEntities, ref convertMessage);
		}

		/// <summary>
		/// 01.06.01.00の変換処理(ライブラリー貼り付け時)
		/// </summary>
		private void ConvertDrawing01060100ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
		{
			// Library pastes get the same full pass as composite drawings.
			ConvertEdgeRoute01060100(newEntities, false, ref convertMessage);
			ConvertInsertTypeName01060100(newEntities, ref convertMessage);
		}

		/// <summary>
		/// 一線図設定を変換する(機器毎の旧用途記号の倍率を設定する)
		/// </summary>
		private void ConvertSingleLineSetting0160100()
		{
			// Only one SingleLineSetting entity is looked up by type, and nothing happens if the
			// drawing has none.
			ValleLia.Entities.Facility.SingleLineSetting singleLineSetting = (ValleLia.Entities.Facility.SingleLineSetting)FindEntity(typeof(ValleLia.Entities.Facility.SingleLineSetting));
			if (singleLineSetting != null)
			{
				// All twelve scale factors of the old purpose symbol are set to 1.0.
				singleLineSetting.SetOldPurposeSymbolScaleMachines(new SingleLinePurposeSymbolSize(1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0));
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パイプパーツの変換処理(対向ルートを持つ部品のTタイプ反転フラグを反転させる)
		/// </summary>
		private void ConvertEdgeRoute01060100(DbEntities entities, bool viewer, ref string convertMessage)
		{
			// Routes whose end attributes disagree are grouped per container, and T-shaped
			// non-route parts are grouped separately.
			if (entities != null && entities.Count > 0)
			{
				FacilityEntity pipeDbEntity;
				// containers gets routes to reverse; valves gets T-shaped parts whose flag is
				// converted by the container.
				DbEntities containers = new DbEntities();
				DbEntities valves = new DbEntities();
				foreach (DbEntity entity in entities.Values)
				{
					// パイプの類似部品ならばルートの反転状態と対向端部分岐属性の状態を比べる
					pipeDbEntity = entity as FacilityEntity;
					// Entities that are not FacilityEntity are ignored.
					if (pipeDbEntity != null)
					{
						// Route entities are checked whether or not viewer is set; the non-route
						// branch below runs only when viewer is false.
						if (pipeDbEntity.IsRoute())
						{
							// ルートの反転状態と終点側の属性を比べる
							ValleLia.Entities.FacilityItems.ChainedItem chainedItem0 = null;
							ValleLia.Entities.FacilityItems.ChainedItem chainedItem1 = null;

							// Only exact Pipe and Duct types are read; any other route type leaves
							// both items null and is never collected.
							if (entity.GetType() == typeof(Pipe))
							{
								Pipe p = entity as Pipe;
								// Only inverted routes are compared, using chained items 1 and 2,
								// and an entity is collected when their ConnectEnd values differ.
								if (p.IsInversionRoute())
								{
									chainedItem0 = p.get_ChainedItem(1);
									chainedItem1 = p.get_ChainedItem(2);
								}
							}
							else if (entity.GetType() == typeof(Duct))
							{
								Duct d = entity as Duct;
								if (d.IsInversionRoute())
								{
									chainedItem0 = d.get_ChainedItem(1);
									chainedItem1 = d.get_ChainedItem(2);
								}
							}

							// 両方のルート属性を取得できたか
							if (chainedItem0 != null && chainedItem1 != null)
							{
								// 異なる場合、コンバート対象にする
								if (chainedItem0.ConnectEnd != chainedItem1.ConnectEnd)
									containers.Add(entity);
							}
						}
						else if (!viewer)
						{
							// ルートでないなら部品から変更するべきかを判断する
							if (pipeDbEntity.PartsID.IsConvert01060100())
							{
								// 金属継手に種類を変更する
								pipeDbEntity.Backup(true);
								// A part retyped to MetalFitting here is not also added to valves.
								pipeDbEntity.EntityTypeName = "Facility.Valve.MetalFitting";
							}
							else
							{
								// 仕切弁、丸形ダンパー、角形ダンパー、横引型防火ダンパー、横引防火鋼板製ダンパー？をコンバート対象にする
								string partsSheetId = pipeDbEntity.PartsShapeType;
								// The check uses PartsShapeType; a null or empty value, or one not
								// starting with T, is skipped.
								if (!String.IsNullOrEmpty(partsSheetId) && partsSheetId.StartsWith("T"))
									valves.Add(entity);
							}
						}
					}
				}

				// Both collections are grouped by the id of the container holding them.
				Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(containers);
				Dictionary<uint, DbEntities> valveEntities = Container.GetContainerEntities(valves);
				// 終点側の属性がルートの反転状態で異なるものに対して反転フラグを反転する
				foreach (uint id in containerEntities.Keys)
				{
					// Ids with no matching Container are skipped.
					Container c = FindEntity(id) as Container;
					if (c != null)
					{
						// コンテナ配備した終点側の属性がルートの反転状態と異なるパイプとダクトに対して部品の反転フラグを反転する
						c.EdgeRouteConvertContainer(containerEntities[id]);

						// A container with both kinds of part converts its T-type parts right
						// after its routes, and the entry is removed so the loop below does not
						// convert them a second time.
						if (valveEntities.ContainsKey(id))
						{
							// Tタイプのコンバート
							c.TtypeReverseFlagConvertContainer(valveEntities[id]);
							// Tタイプのコンバートを行ってしまったのでそれ以上のコンテナはいらなくなる
							valveEntities.Remove(id);
						}
					}
				}
				// What is left are containers that held only T-type parts.
				foreach (uint id in valveEntities.Keys)
				{
					// 仕切弁、丸形ダンパー、角形ダンパー、横引型防火ダンパー、横引防火鋼板製ダンパー？をコンバートする
					Container c = FindEntity(id) as Container;
					// As above, ids without a Container entity are skipped.
					if (c != null)
					{
						c.TtypeReverseFlagConvertContainer(valveEntities[id]);
					}
				}
			}
			// Keeps this instance reachable until the container passes have finished.
			GC.KeepAlive(this);
		}
		#endregion

		#region コンバート処理
		/// <summary>
		/// ダクトパーツの変換処理(差込タイプ名を設定する)
		/// </summary>
		private void ConvertInsertTypeName01060100(DbEntities entities, ref string convertMessage)
		{
			// Null or empty input does nothing besides the GC.KeepAlive call.
			if (entities != null && entities.Count != 0)
			{
				// ダクトパーツ"2-02-01-04-006"と短管の差込タイプ名を、接続先も含めて設定する
				foreach (DbEntity entity in entities.Values)
				{
					// Only DuctParts entities are considered; all others are skipped.
					DuctParts ductParts = entity as DuctParts;
					if (ductParts != null)
					{
						// connectInsertTypeName is set in both branches before orgFlag becomes
						// true, so its initial value is never written to a partner.
						bool orgFlag = false;
						string sizeCategory = null;
						string connectInsertTypeName = "メス";

						// For this sheet ID every non-spiral port gets an empty insert type name,
						// and matching partners get an empty name as well.
						if (PartsID.RemoveSheetIDLanguagePrifix(ductParts.PartsSheetID) == "2-02-01-04-006")
						{
							foreach (ValleLia.Entities.FacilityItems.ChainedItem ci in ductParts.ChainedItems.Values)
							{
								if (ci.Size.IsSpiralDuctCategory() == false)
								{
									// 差込タイプ名を変更する
									ductParts.Backup(true);

									// The port's own value and the value later given to partners
									// are set together, so the two ends stay consistent.
									ci.InsertTypeName = "";
									connectInsertTypeName = "";

									orgFlag = true;
									// With several matching ports, sizeCategory holds the last one
									// visited, and only partners of that category are updated.
									sizeCategory = ci.Size.Category;
								}
							}
						}
						else if (ductParts.EntityType == "Facility.ShortPipe.ShortPipe")
						{
							// For short pipes every spiral port becomes メス, and matching partners
							// become オス.
							foreach (ValleLia.Entities.FacilityItems.ChainedItem ci in ductParts.ChainedItems.Values)
							{
								if (ci.Size.IsSpiralDuctCategory())
								{
									// メスに変更する
									ductParts.Backup(true);

									ci.InsertTypeName = "メス";
									connectInsertTypeName = "オス";

									orgFlag = true;
									sizeCategory = ci.Size.Category;
								}
							}
						}
						else continue;
						// Parts with no matching port are left untouched, partners included.
						if (orgFlag)
						{
							// A part with no container node has no partners to update.
							ContainerNode containerNode = ductParts.GetContainerNode();
							if (containerNode != null)
							{
								short portNo;
								for (int i = 0; i < containerNode.NodeCount; i++)
								{
									// A null route node at an index is skipped.
									ContainerNode node = containerNode.GetRouteNode(i);
									if (node != null)
									{
										// 接続口を算出できるなら追加する(0なら算出できない)
										portNo = (short)node.GetPortNo(containerNode);
										if (portNo > 0)
										{
											// 接続先を取得する
											FacilityEntity connectEntity = entities.Find(node.ID) as FacilityEntity;
											if (connectEntity != null)
											{
												// 接続先に接続口が存在し、口径が同じなら接続先の差込タイプ名を設定する
												if (connectEntity.get_ChainedItem(portNo) != null &&
													connectEntity.get_ChainedItem(portNo).Size.Category == sizeCategory)
												{
													// Reached only when the partner has that port and
													// its size category equals sizeCategory.
													connectEntity.Backup(true);

													connectEntity.get_ChainedItem(portNo).InsertTypeName = connectInsertTypeName;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Keeps this instance reachable until the loop has finished.
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}
		#endregion

		#region コンバート処理
		/// <summary>
		/// 01.06.01.01の変換処理(データベース変換時)
		/// </summary>
		private void ConvertDrawing01060101ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
		{
			// Separators are converted only when the database is opened in a modal dialog.
			if (openMode == DatabaseConvertOpenMode.ModalDialog)
			{
				ConvertSeparatorChainedItem01060101(this.FindEntities(typeof(Separator)), ref convertMessage);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 01.06.01.01の変換処理(複合図時)
		/// </summary>
		private void ConvertDrawing01060101ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
		{
		}

		/// <summary>
		/// 01.06.01.01の変換処理(ライブラリー貼り付け時)
		/// </summary>
		private void ConvertDrawing01060101ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
		{
			// Library pastes always convert separators.
			ConvertSeparatorChainedItem01060101(newEntities, ref convertMessage);
		}

		/// <summary>
		/// 分岐部品の変換処理(接続口の情報を変換する)
		/// </summary>
		private void ConvertSeparatorChainedItem01060101(DbEntities entities, ref string convertMessage)
		{
			// Null or empty input does nothing besides the GC.KeepAlive call.
			if (entities != null && entities.Count != 0)
			{
				foreach (DbEntity entity in entities.Values)
				{
					// Only the exact Separator type is converted; derived types are skipped.
					if (entity.GetType() == typeof(Separator))
					{
						(entity as Separator).EntityConvert01060101();
					}
				}
				// Keeps this instance reachable until the loop has finished.
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}
		#endregion

		#region コンバート処理
		/// <summary>
		/// 01.06.01.02の変換処理(データベース変換時)
		/// </summary>
		private void ConvertDrawing01060102ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
		{
			// 躯体寸法コンバート処理
			ConvertFixtureOverlapFour01060102(this.FindEntities(typeof(Fixture)), ref convertMessage);
			// Fixtures and beams are converted in every open mode.
			ConvertABeamHaunchWithOffsetOfBack01060102(this.FindEntities(typeof(ABeam)), ref convertMessage);
			// The inner packing joint conversion runs only in a modal dialog.
			if (openMode == DatabaseConvertOpenMode.ModalDialog)
			{
				// 内装パッキン継ぎ手
				ConvertInnerPackingJoint01060102(this.FindEntities(typeof(Joint)));
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 01.06.01.02の変換処理(複合図時)
		/// </summary>
		private void ConvertDrawing01060102ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
		{
			// 躯体寸法コンバート処理
			ConvertFixtureOverlapFour01060102(newEntities, ref convertMessage);
			// Composite drawings skip the inner packing joint conversion; library pastes run it.
			ConvertABeamHaunchWithOffsetOfBack01060102(newEntities, ref convertMessage);
		}

		/// <summary>
		/// 01.06.01.02の変換処理(ライブラリー貼り付け時)
		/// </summary>
		private void ConvertDrawing01060102ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
		{
			// 躯体寸法コンバート処理
			ConvertFixtureOverlapFour01060102(newEntities, ref convertMessage);
			// Beams are converted after fixtures, the same order as the database conversion.
			ConvertABeamHaunchWithOffsetOfBack01060102(newEntities, ref convertMessage);
			// 内装パッキン継ぎ手のコンバート処理
			ConvertInnerPackingJoint01060102(newEntities);
		}

		/// <summary>
		/// 建具のコンバート処理(部品反転しているオフセット補正の建具のベクトルを反転する)
		/// </summary>
		private void ConvertFixtureOverlapFour01060102(DbEntities entities, ref string convertMessage)
		{
			// Null or empty input does nothing besides the GC.KeepAlive call.
			if (entities != null && entities.Count != 0)
			{
				foreach (DbEntity entity in entities.Values)
				{
					Fixture fixture = entity as Fixture;
					if (fixture != null)
					{
						// Both conditions are required: a reversed part whose fixture type is
						// OffsetRevise.
						if ((fixture.PartsReverse == true) & (fixture.FixtureType == Fixture.FixtureTypeFlags.OffsetRevise))
						{
							// The fixture is backed up first, then its parent wall if there is
							// one.
							fixture.Backup(true);

							AWall parent = fixture.GetParentWall();

							if (parent != null)
								parent.Backup(true);

							// 反転ベクトル
							ValleLia.Math.Point vector = fixture.Vector * -1.0;

							// Each component is negated, so a vector of (1, 0) becomes (-1, 0).
							fixture.Vector = vector;
						}
					}
				}
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// 梁のコンバート処理(背面オフセットがある場合にハンチを無効に変更する)
		/// </summary>
		private void ConvertABeamHaunchWithOffsetOfBack01060102(DbEntities entities, ref string convertMessage)
		{
			// Null or empty input does nothing besides the GC.KeepAlive call.
			if (entities != null && entities.Count != 0)
			{
				foreach (DbEntity entity in entities.Values)
				{
					ABeam beam = entity as ABeam;
					if (beam != null)
					{
						// Any nonzero back offset, positive or negative, qualifies.
						if (beam.OffsetOfBack != 0)
						{
							// The beam is backed up and changed only when at least one haunch is
							// not already Invalid, and then both are set to Invalid.
							if (beam.HaunchStyle1 != ABeam.HaunchStyle.Invalid ||
								beam.HaunchStyle2 != ABeam.HaunchStyle.Invalid)
							{
								beam.Backup(true);
								beam.HaunchStyle1 = ABeam.HaunchStyle.Invalid;
								beam.HaunchStyle2 = ABeam.HaunchStyle.Invalid;
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// パイプパーツの変換処理(内装パッキン継ぎ手の接続タイプ名を更新する)
		/// </summary>
		private void ConvertInnerPackingJoint01060102(DbEntities entities)
		{
			// 内装パッキン継ぎ手の部品ID
			Dictionary<string, bool> innterPackingJoint = new Dictionary<string, bool>();
			// Only the keys matter, since the dictionary is used as a set of 24 part folder IDs
			// checked with ContainsKey.
			innterPackingJoint["GUID\\2-01-01-05-001\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-05-001\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-05-001\\102"] = true;
			innterPackingJoint["GUID\\2-01-01-05-001\\103"] = true;
			innterPackingJoint["GUID\\2-01-01-05-002\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-05-002\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-05-002\\102"] = true;
			innterPackingJoint["GUID\\2-01-01-05-002\\103"] = true;
			innterPackingJoint["GUID\\2-01-01-05-003\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-05-003\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-05-003\\102"] = true;
			innterPackingJoint["GUID\\2-01-01-05-003\\103"] = true;
			innterPackingJoint["GUID\\2-01-01-05-004\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-05-004\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-05-004\\102"] = true;
			innterPackingJoint["GUID\\2-01-01-05-004\\103"] = true;
			innterPackingJoint["GUID\\2-01-01-05-005\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-05-005\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-05-005\\102"] = true;
			innterPackingJoint["GUID\\2-01-01-05-005\\103"] = true;
			innterPackingJoint["GUID\\2-01-01-06-001\\137"] = true;
			innterPackingJoint["GUID\\2-01-01-06-002\\100"] = true;
			innterPackingJoint["GUID\\2-01-01-06-002\\101"] = true;
			innterPackingJoint["GUID\\2-01-01-06-005\\137"] = true;
			FacilityEntity facilityDbEntity;
			// entities is enumerated without a null check, so callers must pass a collection.
			foreach (DbEntity entity in entities.Values)
			{
				// 対象の部品ならば、接続タイプ名を更新する
				facilityDbEntity = entity as FacilityEntity;
				// The match is made on FolderFullID_Original of the entity's PartsID.
				if (facilityDbEntity != null &&
					innterPackingJoint.ContainsKey(facilityDbEntity.PartsID.FolderFullID_Original))
				{
					facilityDbEntity.Backup(true);

					// The entity is backed up before its connect type names are updated.
					facilityDbEntity.UpdateChainedItem_ConnectTypeName();
				}
			}
			// Keeps this instance reachable until the loop has finished.
			GC.KeepAlive(this);
		}
		#endregion

		#region コンバート処理
		// シミュレーション変換処理でUpdateStaticPressureをよびだす
		/// <summary>
		/// ダクトパーツの変換処理(圧力損失単位長さ当たりの補正係数付与対応)
		/// </summary>
		private void ConvertDrawing01060105ForDatabaseConvert(DatabaseConvertOpenMode openMode)
		{
			// Runs only in a modal dialog and never writes to a convert message.
			if (openMode == DatabaseConvertOpenMode.ModalDialog)
			{
				// document is copied into a local variable before the cast and the null check.
				Document document0 = document;
				// Requires a document with a density simulation document that holds at least one
				// system.
				if (document0 != null && ((ValleLia.Drawing.Document)document0).get_SimulationDocument(SimulationClassification.Density) != null && ((ValleLia.Drawing.Document)document0).get_SimulationDocument(SimulationClassification.Density).SystemCount > 0)
				{
					// Static pressure is recalculated before the message is shown, so the message
					// describes values that have already been updated.
					this.Calc_UpdateStaticPressure();
					Application.Message.Error("圧力損失計算で、フレキ、スパイラルダクトに対して、単位抵抗に絶対粗度による補正係数がかかるようになったため、単位抵抗値が更新されます。シミュレーションの結果をご確認ください。");
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 変換処理
		/// <summary>
		/// 01.07.00.00.00以前に作成されたCAD図で必要となるであろう"DB変換"
		/// </summary>
		/// <param name="version">CAD図のデータベースバージョン</param>
		private void ConvertDrawingBefore2015ForDatabaseConvert(uint version)
		{
			// The two checks are independent; a version below the first threshold is also below
			// the second, so both conversions run, the older one first.
			if (version < 0x01070000u)
			{
				this.ConvertDrawing01070000ForDatabaseConvert();
			}
			// 2.0.0.2のコンバート
			if (version < 0x02000002u)
			{
				// Runs whenever the version is below the second threshold, whether or not the
				// first conversion ran.
				ConvertDrawing02000002ForDatabaseConvert();
			}

		}

		/// <summary>
		/// 01.07.00.00.00以前に作成されたCADデータから複合図したエンティティに必要となるであろう"DB変換"
		/// </summary>
		/// <param name="version">CAD図のデータベースバージョン</param>
		/// <param name="newEntities">複合図したエンティティ</param>
		private void ConvertDrawingBefore2015ForCompositeDrawing(uint version, DbEntities newEntities)
		{
			// The older step removes error route text and converts chart margins on the new
			// entities only.
			if (version < 0x01070000u)
			{
				this.RemoveErrorRouteInfomationText(newEntities);
				this.ConvertChartTextMarginToCellMargin01070000(newEntities);
			}
			// 2.0.0.2のコンバート
			if (version < 0x02000002u)
			{
				// Cell lists are converted for any version below the second threshold.
				ConvertCellList02000002(newEntities);
			}
		}

		/// <summary>
		/// 01.07.00.00.00以前に作成されたライブラリーのデータからペーストしたエンティティに必要となるであろう"DB変換"
		/// </summary>
		/// <param name="version">ライブラリーのデータベースバージョン</param>
		/// <param name="newEntities">ペーストしたエンティティ</param>
		private void ConvertDrawingBefore2015ForLibraryPaste(uint version, DbEntities newEntities)
		{
			// The same version rules as for composite drawings, applied to pasted entities.
			if (version < 0x01070000u)
			{
				this.RemoveErrorRouteInfomationText(newEntities);
				this.ConvertChartTextMarginToCellMargin01070000(newEntities);
			}
			// 2.0.0.2のコンバート
			if (version < 0x02000002u)
			{
				// Cell lists are converted for any version below the second threshold.
				ConvertCellList02000002(newEntities);
			}
		}

		/// <summary>
		/// 01.07.00.00の変換処理(データベース変換時)
		/// </summary>
		private void ConvertDrawing01070000ForDatabaseConvert()
		{
			// 設備符号設定を変更する
			this.ConvertArticleMarkSetting01070000();

			// 工区割設定を変更する
			this.ConvertConstructDivisionSetting01070000();

			// 設備符号リストを変更する
			this.ConvertArticleMarkList01070000(this.FindEntities(typeof(ArticleMarkList)));

			// エラールート情報の文字を削除する
			this.RemoveErrorRouteInfomationText(this.FindEntities());

			// チャートの文字余白をセル余白に変更する
			this.ConvertChartTextMarginToCellMargin01070000(this.FindEntities());

			// 給水配管のステインレスの径種別を配管標準形式に統一する
			this.ConvertSusDiameterType01070000();
		}

		/// <summary>
		/// 01.07.00.00の変換処理(複合図時)
		/// </summary>
		private void ConvertDrawing01070000ForCompositeDrawing(DbEntities newEntities)
		{
			// エラールート情報の文字を削除する
			this.RemoveErrorRouteInfomationText(newEntities);

			// チャートの文字余白をセル余白に変更する
			this.ConvertChartTextMarginToCellMargin01070000(newEntities);

		}

		/// <summary>
		/// 01.07.00.00の変換処理(ライブラリー貼り付け時)
		/// </summary>
		private void ConvertDrawing01070000ForLibraryPaste(DbEntities newEntities)
		{
			// エラールート情報の文字を削除する
			this.RemoveErrorRouteInfomationText(newEntities);

			// チャートの文字余白をセル余白に変更する
			this.ConvertChartTextMarginToCellMargin01070000(newEntities);
		}

		/// <summary>
		/// 設備符号設定を変換する
		/// </summary>
		private void ConvertArticleMarkSetting01070000()
		{
			// 古い設備符号設定
			ValleLia.Tools.ArticleMarkSetting articleMarkSettingOld = new ValleLia.Tools.ArticleMarkSetting();
			// The file name is appended to the default local data directory to form the path of
			// the old settings.
			string fileName = "ArticleMarkSetting.dat";

			// 古い設定をファイルから読み込む
			articleMarkSettingOld.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + fileName);

			// 新しい設備符号設定
			ValleLia.Entities.Facility.ArticleMarkSetting entity = (ValleLia.Entities.Facility.ArticleMarkSetting)FindEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));
			// A settings entity is created when the drawing has none, so the converted result
			// always has an entity to be written to.
			if (entity == null)
				entity = (ValleLia.Entities.Facility.ArticleMarkSetting)CreateEntity(typeof(ValleLia.Entities.Facility.ArticleMarkSetting));

			// 新しい設備符号設定
			ValleLia.Tools.ArticleMarkSetting articleMarkSetting = entity.Get();

			// This reads the database's construct division setting, and the database conversion
			// calls this method before ConvertConstructDivisionSetting01070000.
			ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = this.database.ConstructDivisionSetting;
			GC.KeepAlive(this);


			// The object returned by Get is converted with the old file settings and then written
			// back with Set.
			articleMarkSetting.Convert(articleMarkSettingOld, constructDivisionSetting);

			// 保存
			entity.Set(articleMarkSetting);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 工区割設定を変換する
		/// </summary>
		private void ConvertConstructDivisionSetting01070000()
		{
			// 古い工区割設定
			ValleLia.Tools.ConstructDivisionSetting constructDivisionSettingOld = new ValleLia.Tools.ConstructDivisionSetting();
			// The old settings come from this file in the default local data directory.
			string fileName = "ConstructDivisionSetting.dat";

			// 古い設定をファイルから読み込む
			constructDivisionSettingOld.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + fileName);

			// 新しい工区割設定
			ValleLia.Entities.Facility.ConstructDivisionSetting entity = (ValleLia.Entities.Facility.ConstructDivisionSetting)FindEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));
			// A settings entity is created when the drawing has none.
			if (entity == null)
				entity = (ValleLia.Entities.Facility.ConstructDivisionSetting)CreateEntity(typeof(ValleLia.Entities.Facility.ConstructDivisionSetting));

			// 新しい工区割設定
			ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = entity.Get();
			// The converted object is stored back into the entity with Set.
			constructDivisionSetting.Convert(constructDivisionSettingOld);

			// 保存
			entity.Set(constructDivisionSetting);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 設備符号を変換する
		/// </summary>
		private void ConvertArticleMarkList01070000(DbEntities entities)
		{
			// entities is enumerated without a null check; the database conversion passes the
			// result of FindEntities.
			foreach (DbEntity dbEntity in entities.Values)
			{
				ArticleMarkList articleMarkList = dbEntity as ArticleMarkList;

				if (articleMarkList != null)
				{
					// The setting is read again for each list; entities that are not
					// ArticleMarkList are skipped.
					ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = this.database.ConstructDivisionSetting;

					GC.KeepAlive(this);

					// 設備符号リストを変更する
					articleMarkList.Convert(constructDivisionSetting);
				}
			}
			// Keeps this instance reachable until the loop has finished.
			GC.KeepAlive(this);
		}
		#endregion
	}
}
