/*
 * Turns selected facility entities into general shapes, then deletes the originals. The user
 * either selects the entities before the command starts (ObjectStart) or picks them while it runs.
 * OnSelectChangedEntity does all the work each time the selection changes. It gathers the eligible
 * entities and renders their primitives into common entities, giving all pieces from one source
 * entity the same group ID. It renders either once for the view named in viewStr or, with no view,
 * once per non-bar viewport. It then detaches the originals from their containers, deletes them
 * and flushes once, so Esc can undo that flush.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Cube = ValleLia.Primitives.Cube;
using PaintArea = ValleLia.Entities.General.PaintArea;
using PartsSearchPoint = ValleLia.Entities.General.PartsSearchPoint;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 設備架空明細を汎用図形（線、矩形）に変換するコマンド
	/// </summary>
	public class DivideFacilityToGeneral : Command
	{
		/// <summary>
		/// Set when cmd[3] is "All". When true, every entity can be picked and every FacilityEntity
		/// is converted, whatever its type.
		/// </summary>
		private bool noMask;
		/// <summary>
		/// Rebuilt on every selection change. It holds the entities to convert, which are deleted
		/// at the end of that pass.
		/// </summary>
		private List<FacilityEntity> facilities;
		/// <summary>
		/// IDs already emitted in the all-viewport pass. Common top plane symbols and 3D-only parts
		/// are seen once per viewport but must be converted only once.
		/// </summary>
		private UInt32Collection facilities3D;

		SelectEntity selectEntity;
		/// <summary>
		/// View direction taken from args[1]. Null or empty selects the all-viewport mode in
		/// OnSelectChangedEntity.
		/// </summary>
		private string viewStr;

		/// <summary>
		/// 設備架空明細を汎用図形（線、矩形）に変換するコマンドのコンストラクタ
		/// </summary>
		public DivideFacilityToGeneral()
		{
		}
		/// <summary>
		/// Compares the exact runtime type, so a subclass of a listed type does not pass this
		/// check.
		/// </summary>
		static bool IsEnabledEntityType(DbEntity entity)
		{
			return entity.GetType() == typeof(Machine)
				|| entity.GetType() == typeof(Support)
				|| entity.GetType() == typeof(UBolt)
				|| entity.GetType() == typeof(SteelPlate)	//(2025/09/25追)
				|| entity.GetType() == typeof(BoltHole)		//(2025/09/25追)
				|| entity.GetType() == typeof(Stem)			//(2025/09/25追)
				|| entity.GetType() == typeof(Header)		//(2025/09/25追)
				|| entity.GetType() == typeof(UserPart)
				|| entity.GetType() == typeof(Symbol)
				|| entity.GetType() == typeof(MachineNumberLinked)	//(2026/01/07追)
				;
		}

		/// <summary>
		/// コマンド実行ボタン(分解対象機器選択ボタン)ボタンの制御メソッド
		/// </summary>
		/// <param name="selectEntity">オブジェクトの選択済リスト</param>
		/// <param name="status">ボタンの制御を行うインターフェイス</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// With no preselection the button is always enabled, so the user can pick inside the
			// command. With a selection, it is enabled only if at least one entity is a listed
			// type or an electrical box that can be drawn on its own.
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					// The first match is enough, so the loop stops there. The electrical box check
					// below needs CurrentViewport to be non-null before it is passed to
					// canSingleDepiction.
					if (IsEnabledEntityType(selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
					// (2025/09/25追) 単独表示できる電気集合配置箱
					if (selectEntity[i].Entity is FacilityEntity aObj
							&& aObj.CurrentViewport != null
							&& aObj.IsElBox()
							&& aObj.canSingleDepiction(aObj.CurrentViewport))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// コマンド開始時の初期化メソッド
		/// </summary>
		/// <param name="cmd">コマンド入力文字列配列（第0要素にコマンド名）</param>
		/// <param name="args">引数文字列配列</param>
		/// <param name="selectEntity">オブジェクトの選択済リスト</param>
		/// <returns>常にtrue</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Records whether the command began with a preselection. OnEnd and
			// OnSelectChangedEntity use it to decide whether to clear the selection and whether to
			// end after one conversion.
			ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			noMask = false;
			if (cmd.Length > 3)
			{
				// The mask switch is read only when cmd has at least four elements; otherwise
				// noMask stays false.
				noMask = cmd[3] == "All";
			}

			if (args.Length > 1)
			{
				viewStr = args[1];
			}

			return true;
		}

		/// <summary>
		/// コマンド開始直後のメッセージ表示
		/// </summary>
		public override void OnStart()
		{
			OperationMessage = "汎用図形に変換する部材を指定します。";
			SelectItem = selectEntity;
		}

		/// <summary>
		/// コマンド終了時の選択済リストのクリア
		/// </summary>
		public override void OnEnd()
		{
			// Only a selection made inside the command is cleared here; a preselection is left
			// alone.
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}
		}

		/// <summary>
		/// Enter(コマンド実行)キー押下メソッド
		/// </summary>
		public override void OnEnter()
		{
			CommandEnd();
		}
		/// <summary>
		/// Enter(コマンド実行)ボタン制御メソッド
		/// </summary>
		/// <param name="status">ボタンの制御を行うインターフェイス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// Esc(コンテキスト、一つ前操作に戻る)キー押下メソッド
		/// </summary>
		public override void OnBack()
		{
			// Each conversion ends with FlushUpdateEntities, so while any flush exists, Esc undoes
			// the latest conversion. Only with nothing to undo does Esc end the command, with
			// ReSelectOnEnd set.
			if (0 < FlushCount)
			{
				Undo();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}
		/// <summary>
		/// Esc(コンテキスト、一つ前操作に戻る)キー制御メソッド
		/// </summary>
		/// <param name="status">ボタンの制御を行うインターフェイス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// オブジェクト選択時イベント処理
		/// </summary>
		/// <param name="entity">選択されたオブジェクト</param>
		/// <returns>処理結果　true:選択　false:未選択</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// With noMask every entity is accepted. Otherwise a single-depiction electrical box is
			// accepted before the type list is checked, because it may not be a listed type.
			if (!noMask)
			{
				// (2025/09/25追) 単独表示できる電気集合配置箱
				if (entity is FacilityEntity aObj && aObj.IsElBox() && aObj.canSingleDepiction(aObj.CurrentViewport))
				{
					return true;
				}
				if (!IsEnabledEntityType(entity))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 選択リスト変更イベント処理
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// An empty selection returns at once, and the fields keep the values from the previous
			// pass.
			if (selectEntity.Count <= 0) return;
			// Ends up as the viewport of the last accepted facility, or CurrentViewport when none
			// was recorded. It is used for the view-direction pass and for 3D-only parts.
			IDrawingSurface viewport = null;

			facilities3D = new UInt32Collection();
			facilities = new List<FacilityEntity>();
			List<MachineNumberLinked> machineNumberLinked = new List<MachineNumberLinked>();
			List<Viewport> viewportMML = new List<Viewport>();

			for (int i = 0; i < selectEntity.Count; i++)
			{
				// (2026/01/07追) 機器記号・配置リンク
				if (selectEntity[i].Entity is MachineNumberLinked MNLEntity)
				{
					// Links are kept in two parallel lists, so index i pairs each link with the
					// viewport it was picked in.
					viewportMML.Add(selectEntity[i].Viewport);
					machineNumberLinked.Add(MNLEntity);
				}
				else if (selectEntity[i].Entity is FacilityEntity Entity)
				{
					if (noMask || IsEnabledEntityType(Entity))
					{
						viewport = selectEntity[i].Viewport;
						facilities.Add(Entity);
					}
					// (2025/09/25追) 単独表示できる電気集合配置箱
					else if (Entity is FacilityEntity aObj && aObj.IsElBox() && aObj.canSingleDepiction(aObj.CurrentViewport))
					{
						// An electrical box that fails the type check is still converted when it
						// can be drawn on its own.
						viewport = selectEntity[i].Viewport;
						facilities.Add(aObj);
					}
				}
			}
			if (viewport == null)
			{
				viewport = CurrentViewport;
			}

			// 表示方向が有る場合
			if (!string.IsNullOrEmpty(viewStr))
			{
				// The matrix turns the current view so the requested face lies in the viewport
				// plane. For "正面" it is ToPlane(-Y, X). For "３Ｄ" it stays the identity, and the
				// drawing surface is replaced by a new ShadingDrawingSurface.
				Matrix matrix = Matrix.Identity;
				if (viewStr == "平面") { matrix = Matrix.Identity; }
				if (viewStr == "単線") { matrix = Matrix.Identity; }
				else if (viewStr == "３Ｄ") { viewport = new ShadingDrawingSurface(); }
				else if (viewStr == "裏面") { matrix = Matrix.ToPlane(-Point.ZVector, Point.XVector); }
				else if (viewStr == "正面") { matrix = Matrix.ToPlane(-Point.YVector, Point.XVector); }
				else if (viewStr == "背面") { matrix = Matrix.ToPlane(Point.YVector, -Point.XVector); }
				else if (viewStr == "右面") { matrix = Matrix.ToPlane(Point.XVector, Point.YVector); }
				else if (viewStr == "左面") { matrix = Matrix.ToPlane(-Point.XVector, -Point.YVector); }

				foreach (FacilityEntity entity in facilities)
				{
					string viewName = "";
					if (viewStr != "３Ｄ")
					{
						// For non-3D views the entity itself is rotated about its base point,
						// first by FromPlane of the current viewport's normal and vector and then
						// by the face matrix. For 3D the model orientation is kept and viewName
						// stays empty.
						viewName = CurrentViewport.Name;

						RotateArg rotateArg = new RotateArg();
						rotateArg.BasePoint = entity.BasePoint;
						rotateArg.RotateMatrix = Matrix.FromPlane(CurrentViewport.Normal, CurrentViewport.Vector);
						rotateArg.RotateMatrix *= matrix;
						entity.Rotate(rotateArg);
					}
					// ビューポートIDを初期化
					entity.ViewportIDClear();

					// Single is true only for "単線". It is set before GetPrimitives, which receives
					// the entity in that state.
					bool single = viewStr == "単線";
					entity.Single = single;

					// 強制的に非連結とする
					if (entity.ChainedItems != null && entity.ChainedItems.Count > 0)
					{
						// Each chained end is marked as unconnected before rendering, after
						// Backup. The entity is deleted at the end of the pass.
						entity.Backup();
						foreach (ChainedItem item in entity.ChainedItems.Dictionary.Values)
						{
							item.ConnectEnd = false;
						}
					}

					Primitives.Primitives prims = entity.GetPrimitives(viewport);
					if (prims != null)
					{
						// One new group ID per entity is shared by every shape, search point and
						// port created from it.
						uint groupID = GetNewGroupID();

						Primitives.Primitives copyprims = new Primitives.Primitives();
						Primitives.Primitives connprims = new Primitives.Primitives();

						// Keys containing "(SearchPoint)" are dropped. Keys containing
						// "(ConnectingPortElectricWire)" are set aside to become port entities.
						// All other keys become shapes.
						foreach (string key in prims.Keys)
						{
							if (key.IndexOf("(SearchPoint)") == -1)
							{
								if (key.IndexOf("(ConnectingPortElectricWire)") >= 0)
								{
									connprims[key] = prims[key];
								}
								else
								{
									copyprims[key] = prims[key];
								}
							}
						}
						// The returned collection is used only to tag the new entities with their
						// source part in debug mode.
						DbEntities ents = CreateEntitiesByPrimitive(viewName, groupID, entity, copyprims);
						if (IsDebugCustomPropertyMode())
						{
							string key = "OrignPartsID";
							SetCustomProperty(ents, key, entity.PartsID.FullID);
							SetCustomProperty(ents, "OrignPartsView", viewStr);
						}
						if (viewStr == "３Ｄ")
						{
							// 機器のベースポイントの検知塗注記の生成
							PartsItem pitm = entity.GetPartsItem();
							// In 3D, the part's search points are moved from part-local to model
							// coordinates, rotated by the entity's orientation and then shifted by
							// its base point. Each one becomes a circle-marked search point with
							// an empty viewport name.
							if (pitm != null)
							{
								foreach (Primitive primitive in pitm.GetPrimitives(new string[] { "(SearchPoint)" }, entity.ValueParameter).Values)
								{
									ValleLia.Primitives.Point point = primitive as ValleLia.Primitives.Point;
									if (point != null)
									{
										point.Rotate(Matrix.FromPlane(entity.Normal, entity.Vector));
										point.Move(entity.BasePoint);
										PartsSearchPoint sp = (PartsSearchPoint)CreateEntity(typeof(PartsSearchPoint));
										sp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
										sp.ViewportName = "";
										sp.GroupID = groupID;
										sp.LayerID = entity.LayerID;
										sp.PenColor = entity.PenColor;
										sp.CGColor = entity.CGColor;
										sp.PenWidth = entity.PenWidth;
										sp.PenPattern = entity.PenPattern;
										sp.BasePoint = point.Location;
										sp.Type = PointMark.Type.Circle;
									}
								}
							}
							// 配管・ダクトの接続端末が無いので、生成する
							if (entity.ChainedItems != null && entity.ChainedItems.Dictionary != null)
							{
								// Creates one connecting port for each chained item that has parts
								// data. Pipe, duct or electric category sets the port type; any
								// other category leaves the port type at its default.
								foreach (short key in entity.ChainedItems.Dictionary.Keys)
								{
									ChainedItem item = entity.ChainedItems[key];
									if (item != null)
									{
										PartsChainedItem partsItem = item.GetPartsData();
										if (partsItem != null)
										{
											PartsConnectingPort cp = (PartsConnectingPort)CreateEntity(typeof(PartsConnectingPort));
											cp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
											cp.ViewportName = "";
											cp.GroupID = groupID;
											cp.LayerID = entity.LayerID;
											cp.PenColor = entity.PenColor;
											cp.CGColor = entity.CGColor;
											cp.PenWidth = entity.PenWidth;
											cp.PenPattern = entity.PenPattern;

											if (item.Size.IsPipeCategory())
											{
												cp.ConnectingType = PartsConnectingPort.ConnectingTypes.Pipe;
											}
											else if (item.Size.IsDuctCategory())
											{
												cp.ConnectingType = PartsConnectingPort.ConnectingTypes.Duct;
											}
											else if (item.Size.IsElCategory())
											{
												cp.ConnectingType = PartsConnectingPort.ConnectingTypes.Electric;
											}

											// An empty purpose name is filled in this order: the
											// entity's purpose type, then a fixed name for a pipe,
											// duct or electric size category. Otherwise it stays
											// empty.
											if (string.IsNullOrEmpty(partsItem.PurposeName))
											{
												Purpose purpose = entity.GetPurpose();
												if (purpose != null)
												{
													partsItem.PurposeName = purpose.PurposeType;
												}
												else if (ValleLia.Entities.FacilityItems.Size.IsPipeCategory(partsItem.SizeCategory))
												{
													partsItem.PurposeName = "未設定の配管";
												}
												else if (ValleLia.Entities.FacilityItems.Size.IsDuctCategory(partsItem.SizeCategory))
												{
													partsItem.PurposeName = "未設定のダクト";
												}
												else if (ValleLia.Entities.FacilityItems.Size.IsElCategory(partsItem.SizeCategory))
												{
													partsItem.PurposeName = "電気";
												}
											}
											cp.PartsChainedItem = partsItem;
										}
									}
								}
							}
						}
						// 3Dまたは単線表示
						if (viewStr == "３Ｄ" || viewStr == "単線")
						{
							// 配管・ダクト、電線接続端末
							foreach (Primitive primitive in connprims.Values)
							{
								// Electric wire ports are made only for 3D or "単線". Each sits at
								// its primitive's base point, with fixed X and Y axes.
								PartsConnectingPort cp = (PartsConnectingPort)CreateEntity(typeof(PartsConnectingPort));
								cp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
								cp.ViewportName = "";
								cp.GroupID = groupID;
								cp.LayerID = entity.LayerID;
								cp.PenColor = entity.PenColor;
								cp.CGColor = entity.CGColor;
								cp.PenWidth = entity.PenWidth;
								cp.PenPattern = entity.PenPattern;
								cp.ConnectingType = PartsConnectingPort.ConnectingTypes.ElectricWire;
								cp.BasePoint = primitive.GetBasePoint();
								cp.PurposeName = "電気";
								cp.Vector = Point.XVector;
								cp.YVector = Point.YVector;
							}
						}
					}
				}
			}
			else
			{
				// Maps a source entity ID to its group ID, so the pieces created for one entity in
				// different viewports join one group.
				Dictionary<uint, uint> groupID = new Dictionary<uint, uint>();

				// Viewports that share a name are processed only once, under the first one found.
				StringCollection viewNames = new StringCollection();
				// すべてのビューポートが対象
				foreach (Viewport viewport001 in Viewports.Values)
				{
					if (viewport001.IsViewportBar) continue;
					if (viewNames.Contains(viewport001.Name)) continue;
					viewNames.Add(viewport001.Name);
					foreach (FacilityEntity entity in facilities)
					{
						bool isCommonTopPlane = false;
						bool is3DPublic = false;

						// 全体平面図配置物
						if (entity is Symbol symbol)
						{
							// A symbol aimed at the common top plane is emitted once, only from a
							// viewport flagged CommonTopPlane, and is tagged with the marker name.
							// A symbol naming another viewport is skipped there. A symbol with no
							// name is drawn in every viewport.
							if (!string.IsNullOrEmpty(symbol.ShowViewportName))
							{
								// ビューポート名が共通を指している場合
								if (symbol.ShowViewportName == "#####_CommonTopPlane_$$$$$")
								{
									// 共通トッププレーンでない、またはすでに追加されているエンティティはスキップ
									if (!viewport001.CommonTopPlane || facilities3D.Contains(entity.ID)) continue;
									isCommonTopPlane = true;
									facilities3D.Add(entity.ID);
								}
								// 直接的な指示がある場合
								else if (symbol.ShowViewportName != viewport001.Name) continue;
							}
						}
						else if (entity.Is3DPartsOnly)
						{
							// A 3D-only part is emitted once. It is rendered through the picked
							// viewport, not the loop's viewport, and its viewport name is left
							// empty.
							if (facilities3D.Contains(entity.ID)) continue;
							is3DPublic = true;
							facilities3D.Add(entity.ID);
						}

						if (entity.ChainedItems != null && entity.ChainedItems.Count > 0)
						{
							entity.Backup();
							foreach (ChainedItem item in entity.ChainedItems.Dictionary.Values)
							{
								item.ConnectEnd = false;
							}
						}

						Primitives.Primitives prims;
						if (is3DPublic)
						{
							prims = entity.GetPrimitives(viewport);
						}
						else
						{
							prims = entity.GetPrimitives(viewport001);
						}
						if (prims != null)
						{
							uint groupId = 0;
							// Example: an entity drawn in three viewports gets its ID once, on the
							// first viewport, and the other two reuse it.
							if (!groupID.TryGetValue(entity.ID, out groupId))
							{
								groupId = GetNewGroupID();
								groupID.Add(entity.ID, groupId);
							}

							string viewname = viewport001.Name;

							// 3D施設配置に割り振られたビューポート
							if (is3DPublic)
							{
								viewname = "";
							}
							// 共通トッププレーン
							else if (isCommonTopPlane)
							{
								viewname = "#####_CommonTopPlane_$$$$$";
							}
							CreateEntitiesByPrimitive(viewname, groupId, entity, prims);
						}
					}
				}
				// Each link is converted only in the viewport it was picked in, and only in this
				// all-viewport mode.
				for (int i = 0; i < machineNumberLinked.Count; i++)
				{
					MachineNumberLinked MNLEntity = machineNumberLinked[i];
					Viewport viewport001 = viewportMML[i];

					Primitives.Primitives prims = MNLEntity.GetPrimitives(viewport001, null);

					if (prims != null)
					{
						uint groupId = 0;
						if (!groupID.TryGetValue(MNLEntity.ID, out groupId))
						{
							groupId = GetNewGroupID();
							groupID.Add(MNLEntity.ID, groupId);
						}
						CreateMachineNumberLinkedEntitiesByPrimitive(viewport001.Name, groupId, MNLEntity, prims);
					}
				}
			}
			// 元のエンティティは削除
			DbEntities ents001 = new DbEntities();
			// Container.GetContainerEntities groups the originals by container ID. Each container
			// removes its parts before the entities are deleted.
			foreach (FacilityEntity entity in facilities)
			{
				ents001.Add(entity);
			}
			DbEntities shareEntities = new DbEntities();
			// コンテナ取り外し
			Dictionary<uint, DbEntities> containerPartsDictionary = Container.GetContainerEntities(ents001);
			foreach (uint key in containerPartsDictionary.Keys)
			{
				if (FindEntity(key) is Container container)
				{
					container.DeletePart(containerPartsDictionary[key], ref shareEntities);
				}
			}
			foreach (FacilityEntity entity in facilities)
			{
				entity.Delete();
			}
			// Links are converted only when every viewport is the target, so they are removed only then.
			if (string.IsNullOrEmpty(viewStr))
			{
				foreach (MachineNumberLinked MNLEntity in machineNumberLinked)
				{
					MNLEntity.Delete();
				}
			}

			// A single flush per selection change makes the whole conversion one undo step for
			// OnBack.
			FlushUpdateEntities();

			selectEntity.Clear();
			// With a preselection the command converts once and ends. Otherwise it stays open for
			// further picks.
			if (ObjectStart)
			{
				CommandEnd();
			}
		}
		/// <summary>
		/// Builds a search point at the entity's base point and, in debug mode, a center point. It
		/// then converts each primitive and fills every attribute left at its unset value from the
		/// source entity. It returns everything it created.
		/// </summary>
		DbEntities CreateEntitiesByPrimitive(string viewName, uint groupID, FacilityEntity fEntity, Primitives.Primitives prims)
		{
			DbEntities ents = new DbEntities();

			// 探針を作成
			if (!fEntity.IsDesignSymbol())
			{
				// Design symbols get a DesignSymbolSearchPoint and other entities a
				// PartsSearchPoint. Both use an X mark.
				PartsSearchPoint sp = (PartsSearchPoint)CreateEntity(typeof(PartsSearchPoint));
				sp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
				sp.GroupID = groupID;
				sp.LayerID = fEntity.LayerID;
				sp.ViewportName = viewName;
				sp.PenColor = fEntity.PenColor;
				sp.CGColor = fEntity.CGColor;
				sp.PenWidth = fEntity.PenWidth;
				sp.PenPattern = fEntity.PenPattern;
				sp.BasePoint = fEntity.BasePoint;
				sp.Type = PointMark.Type.X;
				ents.Add(sp);
			}
			else
			{
				DesignSymbolSearchPoint sp = (DesignSymbolSearchPoint)CreateEntity(typeof(DesignSymbolSearchPoint));
				sp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
				sp.GroupID = groupID;
				sp.LayerID = fEntity.LayerID;
				sp.ViewportName = viewName;
				sp.PenColor = fEntity.PenColor;
				sp.CGColor = fEntity.CGColor;
				sp.PenWidth = fEntity.PenWidth;
				sp.PenPattern = fEntity.PenPattern;
				sp.BasePoint = fEntity.BasePoint;
				sp.Type = PointMark.Type.X;
				ents.Add(sp);
			}
			// 機器ベースポイント
			if (IsDebugCustomPropertyMode())
			{
				PartsCenterPoint sp = (PartsCenterPoint)CreateEntity(typeof(PartsCenterPoint));
				sp.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Copy);
				sp.GroupID = groupID;
				sp.LayerID = fEntity.LayerID;
				sp.ViewportName = viewName;
				sp.PenColor = fEntity.PenColor;
				sp.CGColor = fEntity.CGColor;
				sp.PenWidth = fEntity.PenWidth;
				sp.PenPattern = fEntity.PenPattern;
				sp.BasePoint = fEntity.BasePoint;
				ents.Add(sp);
			}

			foreach (string key in prims.Keys)
			{
				// Cubes with a near-zero dimension are flattened to a rectangle before conversion.
				Primitive primitive = RevisePrimitive(prims[key]);
				foreach (DbEntity ent in CreateEntitiesPrimitiveBase(primitive, key).Values)
				{
					if (ent is CommonEntity commonEntity)
					{
						commonEntity.LayerID = fEntity.LayerID;
						commonEntity.ViewportName = viewName;
						commonEntity.GroupID = groupID;

						// Paint is inherited only when unset, and not by connected-region entities
						// other than PaintArea.
						if (commonEntity.Paint == PaintFlags.None)
						{
							// 接続完了領域の描画属性は取らない
							if (commonEntity.EntityCategoryType != EntityInfo.CategoryTypes.ConnectedRegion
								|| commonEntity.GetType() == typeof(PaintArea))
							{
								commonEntity.Paint = fEntity.Paint;
							}
						}

						// Zero means unset for pen color, width and pattern, hatch style and
						// pitch, and CG color; for hatch width the unset value is 1. For example,
						// PenWidth 0 takes the entity's width, while PenWidth 2 is kept.
						if (commonEntity.PenColor == 0)
						{
							commonEntity.PenColor = fEntity.PenColor;
						}
						if (commonEntity.PenWidth == 0)
						{
							commonEntity.PenWidth = fEntity.PenWidth;
						}
						if (commonEntity.PenPattern == 0)
						{
							commonEntity.PenPattern = fEntity.PenPattern;
						}
						if (commonEntity.HatchStyle == 0)
						{
							commonEntity.HatchStyle = fEntity.HatchStyle;
						}
						if (commonEntity.HatchPitch == 0)
						{
							commonEntity.HatchPitch = fEntity.HatchPitch;
						}
						if (commonEntity.HatchWidth == 1)
						{
							commonEntity.HatchWidth = fEntity.HatchWidth;
						}
						if (commonEntity.CGColor == 0)
						{
							commonEntity.CGColor = fEntity.CGColor;
						}
						// BaseFloor is always copied, whatever the new entity had.
						commonEntity.BaseFloor = fEntity.BaseFloor;

						//(2025/11/04追加) 汎用図形の塗注記にそれぞれパーツの属性が入り、
						//                 　結果、パーツの塗注記で、汎用図形の塗注記を壊す様な場合があるのを
						//			       とりあえず回避(完全回避は手間暇がかかる為)
						if (commonEntity.GetType() == typeof(PaintArea)
							&& commonEntity.Paint == PaintFlags.None
							&& commonEntity.HatchStyle == 0)
						{
							// A paint area that, after inheritance, has neither paint nor hatch is
							// deleted. It is still added to the returned collection.
							commonEntity.Delete();
						}

						ents.Add(commonEntity);
					}
				}
			}
			return ents;
		}
		/// <summary>
		/// Checks depth, then width, then height. The first near-zero dimension picks the face
		/// kept: the lower shape for zero depth, the left shape for zero width, the front shape for
		/// zero height. For example, a cube with both depth and width zero keeps its lower shape.
		/// Anything that is not a cube is returned unchanged.
		/// </summary>
		static Primitive RevisePrimitive(Primitive primitive)
		{
			if (primitive is Cube cube)
			{
				// 奥行きの大きさがない場合
				if (Calc.IsNearZero(cube.Depth))
				{
					ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
					rect.Copy(cube);
					rect.Shape = cube.ShapeOfLower;
					return rect;
				}
				// 幅の大きさがない場合
				if (Calc.IsNearZero(cube.ShapeOfLower.Width))
				{
					ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
					rect.Copy(cube);
					rect.Shape = cube.ShapeOfLeft;
					return rect;
				}
				// 高さの大きさがない場合
				if (Calc.IsNearZero(cube.ShapeOfLower.Height))
				{
					ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
					rect.Copy(cube);
					rect.Shape = cube.ShapeOfFront;
					return rect;
				}
			}
			return primitive;
		}

		/// <summary>
		/// Works like CreateEntitiesByPrimitive but creates no search points and does not flatten
		/// cubes. It does not inherit Paint or BaseFloor, and it returns nothing.
		/// </summary>
		void CreateMachineNumberLinkedEntitiesByPrimitive(string viewName, uint groupID, MachineNumberLinked mnlEntity, Primitives.Primitives prims)
		{
			foreach (string key in prims.Keys)
			{
				Primitive primitive = prims[key];
				foreach (DbEntity ent in CreateEntitiesPrimitiveBase(primitive, key).Values)
				{
					if (ent is CommonEntity commonEntity)
					{
						commonEntity.LayerID = mnlEntity.LayerID;
						commonEntity.ViewportName = viewName;
						commonEntity.GroupID = groupID;
						if (commonEntity.PenColor == 0)
						{
							commonEntity.PenColor = mnlEntity.PenColor;
						}
						if (commonEntity.PenWidth == 0)
						{
							commonEntity.PenWidth = mnlEntity.PenWidth;
						}
						if (commonEntity.PenPattern == 0)
						{
							commonEntity.PenPattern = mnlEntity.PenPattern;
						}
						if (commonEntity.HatchStyle == 0)
						{
							commonEntity.HatchStyle = mnlEntity.HatchStyle;
						}
						if (commonEntity.HatchPitch == 0)
						{
							commonEntity.HatchPitch = mnlEntity.HatchPitch;
						}
						if (commonEntity.HatchWidth == 1)
						{
							commonEntity.HatchWidth = mnlEntity.HatchWidth;
						}
						if (commonEntity.CGColor == 0)
						{
							commonEntity.CGColor = mnlEntity.CGColor;
						}
					}
				}
			}
		}

		void SetCustomProperty(DbEntities ents, string customPropertyName, string customPropertyValue)
		{
			// Registers a text property under "UnCategorizedKey" when absent. If a property of
			// that name exists but is not a text setting, the method returns without tagging
			// anything.
			ValleLia.Entities.Drawing.CustomPropertySettings custom = GetCustomPropertySettingsEntity();
			ValleLia.Tools.CustomPropertySettings customPropertySettings = custom.GetCustomPropertySettings();
			CustomTextPropertySetting cs;
			if (!customPropertySettings.Contains("UnCategorizedKey", customPropertyName))
			{
				cs = new CustomTextPropertySetting();
				cs.SetPropertyName("UnCategorizedKey", customPropertyName);
				customPropertySettings.Add(cs);
			}
			else
			{
				cs = customPropertySettings.Find("UnCategorizedKey", customPropertyName) as CustomTextPropertySetting;
				if (cs == null)
				{
					return;
				}
			}
			string value = customPropertyValue;
			foreach (DbEntity ent in ents)
			{
				// Only Entity instances are tagged. A type key is added to the target list the
				// first time it is seen, and the settings are written back at once.
				if (ent is Entity)
				{
					EntityInfo info = ValleLia.Application.EntityInfos[ent.EntityType];
					if (info != null)
					{
						if (!cs.TargetList.Contains(info.FullKey))
						{
							cs.TargetList.Add(info.FullKey);
							custom.SetCustomPropertySettings(customPropertySettings);
						}
						string parameter = CustomPropertySetting.ToParameter("UnCategorizedKey", customPropertyName);
						ent.SetParameter(parameter, value);
					}
				}
			}
		}

		/// <summary>
		/// True only when the application is in debug mode and that debug flag is set.
		/// </summary>
		bool IsDebugCustomPropertyMode()
		{
			if (ValleLia.Application.Debug)
			{
				string key = "部材分解時に情報付加";
				if (ValleLia.Application.DebugFlags[key])
				{
					return true;
				}
			}
			return false;
		}
	}
}
