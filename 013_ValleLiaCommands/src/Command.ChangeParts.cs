/*
 * Replaces the part of facility entities in the drawing with another part item, or rebuilds them
 * from their own part. Each public overload registers the part items in the parts cache and makes
 * one mnlLinkList dictionary. It then runs the private core ChangeParts for each entity and calls
 * ChangeParts_CreateMachineNumberLinkeds once at the end. The core first runs every check that can
 * reject the entity, including CanChanged for entities in a container, and only then calls Backup.
 * It then takes links off, fills default attributes, sets the part ID, and either swaps the entity
 * type or updates it in place. After that it writes back the kept values and links. A rejection
 * comes back as null, with a heading/detail KeyValuePair<string,string> boxed in the ValueType
 * errorMessage when there is something to report.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		#region #M メソッド

		/// <summary>
		/// 指定された器具と形状を組み合わせ可能性を示す値を取得する
		/// </summary>
		/// <param name="selectEntity">形状を取得したい器具</param>
		/// <param name="newShapeType">変更する形状</param>
		/// <returns>組み合わせ可能なら true 不可能なら false</returns>
		protected static bool CanChanged(FacilityEntity selectEntity, string newShapeType)
		{
			// canChanged starts true and every rejecting branch sets it to false and returns at
			// once, so reaching the end means the combination is allowed; an entity with no
			// Container passes without any shape test.
			bool canChanged = true;

			#region 1.事前チェック

			// A null entity or an empty new shape type can never be combined.
			if (selectEntity == null || String.IsNullOrEmpty(newShapeType))
			{
				return false;
			}

			#endregion 1.事前チェック

			#region 2.伝送器具と形状属性の組み合わせの可能性チェック

			string oldShapeType = string.Empty;
			string oldFacilityShapeType;
			// When GetContainer yields nothing or something that is not a Container, the whole
			// shape test is skipped and the method returns true.
			var container = selectEntity.GetContainer() as Container;

			if (container != null)
			{
				// An entity that sits in a container but has no node in it is refused.
				var node = selectEntity.GetContainerNode(ref container);

				if(node == null)
                {
					return false;
                }

				// On a flexible run only pipe bends are checked further; every other entity there
				// is accepted by the early return.
				if (node.Movement.IsFlexible())
				{
					if (!selectEntity.IsPipeBend())//植込ベンド
					{
						// 可とう管もしくは鉄管の場合、「形状属性」は設定不可能のため、比較チェックは行わずに終了する。
						return canChanged;
					}

					// For a pipe bend both old values come from the container, so the prefix step
					// below makes them the same string.
					oldShapeType = container.GetShapeTypeContainer(selectEntity);
					oldFacilityShapeType = oldShapeType;
				}
				else
				{
					// On a rigid run the entity's own PartsShapeType and the container's shape
					// type are kept apart; a container shape "C" may never become "L".
					oldFacilityShapeType = selectEntity.PartsShapeType;
					oldShapeType = container.GetShapeTypeContainer(selectEntity);

					if (oldShapeType == "C" && newShapeType == "L")
					{
						canChanged = false;
						return canChanged;
					}
				}

				//保持形状、コンテナの新旧形状がどちらもnullの場合のため、ハイエンドチェック
				if (!String.IsNullOrEmpty(oldShapeType) && !String.IsNullOrEmpty(oldFacilityShapeType))
				{
					// Example: entity shape "J" and new shape "J" skips every further test and is
					// allowed.
					if (oldFacilityShapeType == newShapeType && oldFacilityShapeType == "J")
					{
						//プルボックスの屈曲は強制的にJとなる。
						//そのため何も処理を加えない。
					}
					else
					{

						//部材形状を-以下を消して比較する。
						if (oldShapeType.StartsWith(oldFacilityShapeType))
						{
							// Example: container shape "T-90-2" with entity shape "T-90" is cut to
							// "T-90" before the family tests.
							oldShapeType = oldFacilityShapeType;
						}

						// An old shape of exactly "C" skips all further tests and is allowed.
						if (oldShapeType != "C")
						{
							// The family and angle rules apply only when no shape carries "(U)" or
							// "(D)" and neither the entity's nor the new shape is "S(H)";
							// otherwise the else branch below decides.
							if (oldShapeType.IndexOf("(U)") < 0
								&& oldShapeType.IndexOf("(D)") < 0
								&& oldFacilityShapeType.IndexOf("(U)") < 0
								&& oldFacilityShapeType.IndexOf("(D)") < 0
								&& newShapeType.IndexOf("(U)") < 0
								&& newShapeType.IndexOf("(D)") < 0
								&& oldFacilityShapeType != "S(H)"
								&& newShapeType != "S(H)"
								)
							{
								//（U）（Ｄ）が入っていない場合OK
								if (oldShapeType != newShapeType
									&& oldFacilityShapeType != newShapeType
									)
								{
									// When the new shape equals either old value nothing is
									// tested. Otherwise the leading letter of the old shape picks
									// the rule: S may become S, T or X; L may become L, T or X; T
									// may become T or X; X only X; B only B.
									if (oldShapeType.StartsWith("S"))
									{
										if (!newShapeType.StartsWith("S")
											&& !newShapeType.StartsWith("T")
											&& !newShapeType.StartsWith("X")
											)
										{
											// Example: old "S-1" and new "L-90" is refused here,
											// because L is not among the letters S may become.
											canChanged = false;
											return canChanged;
										}
									}
									else if (oldShapeType.StartsWith("L"))
									{
										if (!newShapeType.StartsWith("L")
											&& !newShapeType.StartsWith("T")
											&& !newShapeType.StartsWith("X")
											)
										{
											canChanged = false;
											return canChanged;
										}
										// 新旧の両方の形状属性に、角度を示す文字列が設定されているかを判定する
										if ((oldShapeType.IndexOf("90") < 0 || (newShapeType.IndexOf("90") < 0))
											&& (oldShapeType.IndexOf("45") < 0 || (newShapeType.IndexOf("45") < 0))
											&& (oldShapeType.IndexOf("135") < 0 || (newShapeType.IndexOf("45") < 0))
											&& (oldShapeType.IndexOf("30") < 0 || (newShapeType.IndexOf("30") < 0))
											&& (oldShapeType.IndexOf("22.5") < 0 || (newShapeType.IndexOf("22.5") < 0))
											&& (oldShapeType.IndexOf("11.25") < 0 || (newShapeType.IndexOf("11.25") < 0))
											&& (oldShapeType.IndexOf("5.625") < 0 || (newShapeType.IndexOf("5.625") < 0))
											&& (oldShapeType.IndexOf("80") < 0 || (newShapeType.IndexOf("80") < 0))
											&& (oldShapeType.IndexOf("10") < 0 || (newShapeType.IndexOf("10") < 0))
											&& (oldShapeType.IndexOf("60") < 0 || (newShapeType.IndexOf("60") < 0))
											&& (oldShapeType.IndexOf("110") < 0 || (newShapeType.IndexOf("110") < 0))
											&& newShapeType != "L"
										)
										{
											// The angle test refuses unless some listed angle text
											// is found in both shapes ("135" in the old pairs with
											// "45" in the new), or the new shape is plain "L".
											// Example: old "L-90", new "L-45": each term lacks one
											// side, so it is refused.
											canChanged = false;
											return canChanged;
										}
									}
									else if (oldShapeType.StartsWith("T"))
									{
										if (!newShapeType.StartsWith("T")
											&& !newShapeType.StartsWith("X")
											)
										{
											canChanged = false;
											return canChanged;
										}
										// 新旧の両方の形状属性に、角度を示す文字列が設定されているかを判定する
										if ((oldShapeType.IndexOf("90") < 0 || (newShapeType.IndexOf("90") < 0))
											&& (oldShapeType.IndexOf("45") < 0 || (newShapeType.IndexOf("45") < 0))
											&& (oldShapeType.IndexOf("135") < 0 || (newShapeType.IndexOf("45") < 0))
										)
										{
											// T uses only the 90, 45 and 135-to-45 pairs, with no
											// plain-letter escape. Example: old "T-90" to new
											// "X-90" passes, old "T-90" to new "T-45" is refused.
											canChanged = false;
											return canChanged;
										}
									}
									else if (oldShapeType.StartsWith("X"))
									{
										if (!newShapeType.StartsWith("X")
											)
										{
											canChanged = false;
											return canChanged;
										}
										// 新旧の両方の形状属性に、角度を示す文字列が設定されているかを判定する
										if ((oldShapeType.IndexOf("90") < 0 || (newShapeType.IndexOf("90") < 0))
											&& (oldShapeType.IndexOf("45") < 0 || (newShapeType.IndexOf("45") < 0))
											&& (oldShapeType.IndexOf("135") < 0 || (newShapeType.IndexOf("45") < 0))
										)
										{
											// X keeps the same three angle pairs as T; old "X-45"
											// to new "X-45" never reaches here because equal
											// shapes skip the tests.
											canChanged = false;
											return canChanged;
										}
									}
									else if (oldShapeType.StartsWith("B"))
									{
										if (!newShapeType.StartsWith("B"))
										{
											canChanged = false;
											return canChanged;
										}
										if ((oldShapeType.IndexOf("90") < 0 || (newShapeType.IndexOf("90") < 0))
											&& (oldShapeType.IndexOf("45") < 0 || (newShapeType.IndexOf("45") < 0))
											&& (oldShapeType.IndexOf("135") < 0 || (newShapeType.IndexOf("45") < 0))
										)
										{
											// B keeps the same three angle pairs; old "B-135" to
											// new "B-45" passes through the 135-to-45 pair.
											canChanged = false;
											return canChanged;
										}
									}
									else
									{
										// An old shape starting with any other letter may only
										// stay as it is, which the equality test above already let
										// through.
										canChanged = false;
										return canChanged;
									}
								}
							}
							else
							{
								//T-90同士、T-45同士の場合以外は変更できない
								if (!(oldShapeType.StartsWith("T-90") && newShapeType.StartsWith("T-90")))
								{
									// Example: old "T-90(U)" to new "T-90(D)" passes; old "S(H)"
									// to anything else is refused, since neither shape starts with
									// "T-90" or "T-45".
									if (!(oldShapeType.StartsWith("T-45") && newShapeType.StartsWith("T-45")))
									{
										canChanged = false;
										return canChanged;
									}
								}
							}
						}
					}

				}
			}

			#endregion 2.伝送器具と形状属性の組み合わせの可能性チェック

			// Reached by every path that was not refused, including entities outside a container.
			return canChanged;
		}

		#endregion #M メソッド


		/// <summary>
		/// Finds the sheet info for the part's sheet ID and loads that sheet at the revision named
		/// by the sheet info, through a new PartsSheets set to its file type. It then takes the
		/// item by folder and item ID and registers a found item in the parts cache. A miss at any
		/// step gives null.
		/// </summary>
		private PartsItem ResetParts_GetNewRevisionPartsItem(PartsID partsID)
		{
			var partsSheetInfo = PartsSheets.GetPartsSheetInfo(partsID.SheetID);
			if (partsSheetInfo != null)
			{
				var partsSheets = new PartsSheets();
				partsSheets.FileType = partsSheetInfo.FileType;
				var partsSheet = partsSheets.GetPartsSheet(partsSheetInfo.SheetID, partsSheetInfo.SheetRevisionID);
				if (partsSheet != null)
				{
					var partsItem = partsSheet.GetPartsItem(partsID.FolderID, partsID.ItemID);
					if (partsItem != null)
					{
						this.ChangeParts_RegisterPartsCache(partsItem);
						return partsItem;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// When no item is found in the sheet, the given item is returned unchanged, so callers can
		/// use the result in place of the input.
		/// </summary>
		private PartsItem ResetParts_GetNewRevisionPartsItem(PartsItem partsItem)
		{
			var newRevisionPartsItem = this.ResetParts_GetNewRevisionPartsItem(partsItem.PartsID);
			if (newRevisionPartsItem == null)
			{
				newRevisionPartsItem = partsItem;
			}

			// GC.KeepAlive(this) keeps the command object reachable up to this point; the same
			// call follows most uses of this in the file.
			GC.KeepAlive(this);
			return newRevisionPartsItem;
		}


		/// <summary>
		/// 器具の部材を変更する　補完前に登録するためMachineNumberLinkedに結果を設定するインターフェース
		/// </summary>
		/// <param name="isResetParts">部材データで初期化なら true、現在の属性を保持なら false</param>
		/// <param name="isDesignSymbolMode">部材を取得するパーツシートが意匠図記号シートなら true、それ以外は false</param>
		/// <param name="fEntity">部材を変更したい器具</param>
		/// <param name="orgChangePartsArg">器具のアトリビュート情報</param>
		/// <param name="orgGeneratePartsArg">置き換え後の部材</param>
		/// <returns></returns>
		private FacilityEntity ChangeParts([MarshalAs(UnmanagedType.U1)] bool isResetParts, [MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, FacilityEntity fEntity, ChangePartsArg orgChangePartsArg, GeneratePartsArg orgGeneratePartsArg, Dictionary<uint, List<uint>> mnlLinkList, ref ValueType errorMessage)
		{
			// Set by ChangeParts_IsCanChangeParts; it later decides whether RemoveMeasureLink runs
			// and is passed on to ChangeParts_ReplaceEntityType.
			bool hasMeasureLink = false;

			// 変数の初期化
			var generatePartsArg = new GeneratePartsArg();
			// Defaults are filled into these fresh objects made by Copy, while the multi-entity
			// overloads hand the same caller objects over again for each entity.
			generatePartsArg.Copy(orgGeneratePartsArg);
			var changePartsArg = new ChangePartsArg();
			changePartsArg.Copy(orgChangePartsArg);

			// 置き換え後部材の状態 ↓
			if (generatePartsArg.PartsItem == null)
			{
				//部材IDによる部材指定がない場合に器具の部材を取得する
				var partsItem = fEntity.GetPartsItem();
				// With no part given, the entity is rebuilt from its own part; if it has none,
				// null is returned and no message is set.
				generatePartsArg.PartsItem = partsItem;
				//部材を取得できない場合はnullを返却する
				if (partsItem == null)
				{
					GC.KeepAlive(this);
					return null;
				}
			}

			// Checks run in order: part found and not an external reference, then the design
			// symbol (skipped when it is being cleared), then the plan and cell symbol; any
			// failure returns null before the entity is touched.
			if (!ChangeParts_IsCanChangeParts(fEntity, generatePartsArg.PartsItem, ref hasMeasureLink, ref errorMessage))
			{
				GC.KeepAlive(this);
				return null;
			}
			else if (!changePartsArg.IsClearDesignSymbol)
			{
				//部材を作り替えるのはOK
				PartsItem designSymbolPartsItem = generatePartsArg.DesignSymbolPartsItem;
				if (designSymbolPartsItem != null)
				{
					if (!ChangeParts_IsCanChangeDesignSymbol(fEntity, designSymbolPartsItem, ref errorMessage))
					{
						return null;
					}
				}
			}

			// A true result here means the change is refused.
			if (ChangeParts_IsNotPlanAndCellSymbolChange(fEntity, generatePartsArg, ref errorMessage))
			{
				return null;
			}


			// DbEntity基底クラスのBackupで所属するDrawingSpace情報がBackupDrawingSpaceOID属性にバックアップされる。
			// Databaseのメモリ閲覧クラスにはViewportを保持している為、DrawingSpaceをバックアップ時に取得する必要がある。
			Viewport spaceViewport = this.database.CurrentViewport;
			GC.KeepAlive(this);

			// 変数の初期化
			var backupInfo = new ChangePartsBackupInfo(fEntity, spaceViewport);

			// 追加部材の形状属性取得
			string strTemporaryShapeType = "";
			// The shape tests only apply to entities in a container that is not being removed;
			// strTemporaryShapeType is also passed on to ChangeParts_SameEntityClass.
			if (fEntity.ContainerID != 0 && !fEntity.IsRemoveContainer())
			{
				strTemporaryShapeType = generatePartsArg.PartsItem.GetPropertyValue("形状タイプ");
				if (!CanChanged(fEntity, strTemporaryShapeType))
				{
					//作り替えをしない
					if (changePartsArg.IsPasteMode)
					{
						// In paste mode a refusal is silent: null with no message, so the
						// multi-entity overloads record nothing for it.
						GC.KeepAlive(this);
						return null;
					}
					// Heading is the fixed text and detail reads "name [old shape] → type name
					// [new shape]"; the multi-entity overloads group details under the heading.
					errorMessage = new KeyValuePair<string, string>(
						"形状が異なるため、部材を変更できませんでした。",
						fEntity.EntityName + " [" + fEntity.PartsShapeType + "] → " + ChangeParts_GetEntityTypeName(generatePartsArg.PartsItem) + " [" + strTemporaryShapeType + "]"
					);
					GC.KeepAlive(this);
					return null;
				}
				// The entity and the new part's folder must both be RectJoint, or neither.
				if ((fEntity.IsRectJoint() ? 1 : 0) != (generatePartsArg.PartsItem.ParentFolder.ClassName == "RectJoint" ? 1 : 0))
				{
					//作り替えをしない
					if (changePartsArg.IsPasteMode)
					{
						GC.KeepAlive(this);
						return null;
					}
					errorMessage = new KeyValuePair<string, string>(
						"形状が異なるため、部材を変更できませんでした。",
						fEntity.EntityName + " → " + ChangeParts_GetEntityTypeName(generatePartsArg.PartsItem)
					);
					GC.KeepAlive(this);
					return null;
				}

				// An entity that fails IsChangePartsAroundModule is refused with just its name as
				// detail.
				if (!fEntity.IsChangePartsAroundModule())
				{
					//作り替えをしない
					if (changePartsArg.IsPasteMode)
					{
						GC.KeepAlive(this);
						return null;
					}
					errorMessage =
						new KeyValuePair<string, string>(
							"部材を変更できませんでした。",
							fEntity.EntityName
						);
					GC.KeepAlive(this);
					return null;
				}
			}

			// Every refusal above returns before this point, so a refused entity is left as it
			// was.
			fEntity.Backup();

			// Connects and links are gathered and taken off before the change and set again near
			// the end on fEntity, which may by then be a new entity made by
			// ChangeParts_ReplaceEntityType.
			var elConnectList = ChangeParts_GetElConnects(fEntity);

			fEntity.ClearSymbolHiddenLine();

			// The machine number links removed here are kept in mnlLinkList and made again by the
			// caller once all entities are done.
			ChangeParts_DeleteLinkFromMachineNumberLinked(mnlLinkList, fEntity);

			//ほか工程表記文字リンク
			var routeInfomationTextLinkList = new List<RouteInfomationTextLinkData>();
			ChangeParts_RemoveRouteInfomationTextLink(routeInfomationTextLinkList, fEntity);

			//ハンドホール外箱リンク
			var accessDoorLinkList = new List<AccessDoorLinkData>();
			ChangeParts_RemoveAccessDoorLink(accessDoorLinkList, fEntity);

			// 入力部材バックアップ をChangePartsArg.BackupPartsParametersにコピー
			if (changePartsArg.BackupPartsParameters == null)
			{
				// Only filled when the caller gave no backup parameters, so given ones win.
				changePartsArg.BackupPartsParameters = backupInfo.ParametricValues;
			}

			// 新規部材の未設定の属性を設定する。
			this.ChangeParts_SetDefaultPartsAttribute(isResetParts, isDesignSymbolMode, fEntity, backupInfo, changePartsArg, generatePartsArg);

			// 2.現在の器具の属性情報から、入れ替え器具へ属性を転記する。
			// 編集した属性一覧を取得する
			PartsDatas orgProperties = ChangeParts_GetEditProperties(isDesignSymbolMode, fEntity, generatePartsArg, backupInfo, changePartsArg.EditCheckDataKeys, changePartsArg.IsResetPartsInformation);

			// 編集された子アイテム情報を、新規部材の子アイテム情報に設定する。
			SettingsProvider orgChainedItems = ChangeParts_GetEditChainedItems(fEntity, generatePartsArg.ChainedItems, changePartsArg.EditCheckDataKeys);

			// 編集されたパラメータ情報を、新規部材のパラメータ情報に設定する。
			SettingsProvider orgParametricParameters = ChangeParts_GetEditParameters(fEntity, generatePartsArg.ParametricParameters, changePartsArg.EditCheckDataKeys);

			if (hasMeasureLink)
			{
				// The measure link is taken off after the edited values are gathered and before
				// the part ID changes.
				fEntity.RemoveMeasureLink();
			}

			bool isChangedRevisionID = false;

			if (generatePartsArg.PartsItem.IsNeedRevision())
			{
				// The revision ID is set again when the new part uses revisions and either a reset
				// is asked for or the part ID differs; otherwise only PartsID is set.
				if (changePartsArg.IsResetRevisionID || !fEntity.PartsID.IsEqual(generatePartsArg.PartsItem.PartsID))
				{
					isChangedRevisionID = true;
				}
			}
			if (isChangedRevisionID)
			{
				// 置き換え部材が改訂番号を使用する際は番号の振り直しを行う
				var pi = generatePartsArg.PartsItem;
				((PartsEntity)fEntity).SetPartsID(pi.PartsID, pi.SheetRevisionID);
			}
			else
			{
				fEntity.PartsID = generatePartsArg.PartsItem.PartsID;
			}

			var noBackupFlg = false;
			// noBackupFlg is true when there were no extra chained items, or when they were added
			// back here because the new part is in the same folder. It stays false only when extra
			// items exist and the folder differs.
			if (backupInfo.ExChainedItems.Count > 0)
			{
				if (backupInfo.PartsID.FolderFullID == generatePartsArg.PartsItem.FolderFullID)
				{
					//差し替え後の部材が元の部材と同一フォルダの場合、ここで子アイテムを戻す
					foreach (var ci in backupInfo.ExChainedItems.Values)
					{
						fEntity.ChainedItems.Add(ci);
					}
					noBackupFlg = true;
				}
			}
			else
			{
				noBackupFlg = true;
			}

			// 3.現在の器具の「一体型フラグ」を入れ替え後にも維持する。
			fEntity.NonAggregate = backupInfo.NonAggregate;

			// 一体型器具設定を初期化する場合は、指定された一体型器具設定を反映する。
			if (!changePartsArg.EditCheckDataKeys.Contains("NonAggregate") || generatePartsArg.AggregateType != AggregateTypes.None)
			{
				// The kept flag is overwritten only when IsResetAggregate is set and either
				// NonAggregate was not edited or an aggregate type was given.
				if (changePartsArg.IsResetAggregate)
				{
					// Example: AggregateType NonAggregate gives true; Aggregate or None gives
					// false.
					bool nonAggregateFlg = (generatePartsArg.AggregateType == AggregateTypes.NonAggregate);
					fEntity.NonAggregate = nonAggregateFlg;
				}
			}


			// 部材を入れ替えたので、入れ替えたアイテムの確保
			if (generatePartsArg.PartsItem.ParentFolder.ClassName != fEntity.ClassName)
			{
				// A different class makes ChangeParts_ReplaceEntityType return the entity to use
				// from here on, or null; the same class is updated in place, and only that path
				// can set errorMessage.
				fEntity = ChangeParts_ReplaceEntityType(isDesignSymbolMode, fEntity, changePartsArg, generatePartsArg, backupInfo, orgProperties, orgChainedItems, orgParametricParameters, hasMeasureLink, noBackupFlg, mnlLinkList);
			}
			else if (!ChangeParts_SameEntityClass(isDesignSymbolMode, fEntity, changePartsArg, generatePartsArg, backupInfo, orgProperties, orgChainedItems, orgParametricParameters, strTemporaryShapeType, isChangedRevisionID, noBackupFlg, mnlLinkList, ref errorMessage))
			{
				return null;
			}
			// At this point the backup and link removal have already been done on the entity.
			if (fEntity == null)
			{
				return null;
			}

			ChangeParts_ReviseBetweenLorvolin(fEntity, backupInfo);

			// Each IsReset flag left false writes the backed-up value back over the new part's
			// value: name, type number, the four aggregate values, and the part codes.
			if (!changePartsArg.IsResetName)
			{
				fEntity.SetParameter("名称", backupInfo.PartsName);
			}

			if (!changePartsArg.IsResetTypeNumber)
			{
				fEntity.SetParameter("型番", backupInfo.TypeNumber);
			}

			if (!changePartsArg.IsResetAggregate)
			{
				fEntity.SetParameter("AggregateGroupKey", backupInfo.AggregateGroupKey);
				fEntity.SetParameter("AggregateGroup1", backupInfo.AggregateGroup1);
				fEntity.SetParameter("AggregateGroup2", backupInfo.AggregateGroup2);
				fEntity.SetParameter("AggregateGroup3", backupInfo.AggregateGroup3);
			}

			// In design symbol mode the part codes are always kept, whatever IsResetPartsCode
			// says.
			if (!changePartsArg.IsResetPartsCode || isDesignSymbolMode)
			{
				fEntity.PartsCode = backupInfo.PartsCode;
				fEntity.PartsSubCode = backupInfo.PartsSubCode;
			}

			// The design symbol part is set first, then subscript, view-scale ratio and offset,
			// which work on the symbol now in place.
			ChangeParts_SetDesignSymbolPartsItem(isResetParts, fEntity, changePartsArg, generatePartsArg, backupInfo);

			ChangeParts_SetSymbolSubScript(fEntity, changePartsArg, generatePartsArg, backupInfo);
			//画像データが変わるので画像との比率も変更する。
			ChangeParts_SetSymbolRatioByViewScale(isResetParts, fEntity, changePartsArg, generatePartsArg, backupInfo);
			ChangeParts_SetSymbolOffset(fEntity, backupInfo);

			//意匠図記号の長さ判定
			if (fEntity.ChainedItems != null && changePartsArg.IsClearDesignSymbol == false)
			{
				// The single length is updated only when the entity had a design symbol before and
				// the new one differs by full ID, or by sheet revision for parts that use
				// revisions.
				if (generatePartsArg.DesignSymbolPartsItem != null)
				{
					if (!String.IsNullOrEmpty(backupInfo.DesignSymbolPartsID))
					{
						if (backupInfo.DesignSymbolPartsID != generatePartsArg.DesignSymbolPartsItem.PartsID.FullID
							|| (generatePartsArg.DesignSymbolPartsItem.IsNeedRevision() && backupInfo.DesignSymbolPartsRevID != generatePartsArg.DesignSymbolPartsItem.SheetRevisionID))
						{
							ChangeParts_UpdateSingleLengthForDesignSymbol(fEntity);
						}
					}
				}
			}

			//部材属性に風量入力があれば、さらに入力する
			if (backupInfo.AirVolume > 0 && fEntity.IsDiffuser())
			{
				// Air volume is carried over only when it is positive and the new entity is a
				// diffuser.
				fEntity.AirVolumeInput = backupInfo.AirVolume;
			}

			// 置き換え前の情報の電気属性が引き継がれない条件は、
			if (!changePartsArg.IsResetElectricAttribute && fEntity.EnabledPropertyElectricAttribute)
			{
				// 電気器具ごとの属性をEntity情報に転記
				foreach (var key in backupInfo.ElAppPropValDic.Keys)
				{
					// BlinkPartitionは別の処理
					if (key != "ElAppliances.BlinkPartition")
					{
						// Every kept electric value except BlinkPartition is written back as
						// read-write with an empty pattern.
						var pattern = "";
						((PartsEntity)fEntity).SetPropertyValue(key, backupInfo.ElAppPropValDic[key], pattern, PartsDataTypes.ReadWrite);
					}
				}
			}
            // 点滅仕切器具の属性は、通常の電気属性とは処理を分ける
            if (fEntity.IsBlinkPartitionEntity())
            {
                // BlinkPartition is written back for any blink partition entity whose backup holds
                // it, whatever IsResetElectricAttribute says.
                var blinkPatitionNum = "ElAppliances.BlinkPartition";
                var strValue = "";
                if (backupInfo.ElAppPropValDic.TryGetValue(blinkPatitionNum, out strValue))
                {
                    ((PartsEntity)fEntity).SetPropertyValue(blinkPatitionNum, strValue, "", PartsDataTypes.ReadWrite);
                }
            }





            // 非常器具の場合の処理
            if (isResetParts && !isDesignSymbolMode && changePartsArg.IsResetIllumination)
			{
				// 非常器具のプロパティ値を初期化する
				ChangeParts_ResetEmergencyLightingPropertyValue(fEntity);
			}
			// The ChangeParts overloads pass isResetParts false, so the emergency reset above only
			// runs from ResetParts; kept lighting values come back only for entities in the
			// "Luminaire" group.
			if (!changePartsArg.IsResetIllumination)
			{

                if(fEntity.AggregateGroupKey == "Luminaire")
                {
                    PartsDatas lp = backupInfo.LpLightingProperties;
                    foreach (string key in lp.Keys)
                    {
						((PartsEntity)fEntity).SetPropertyValue(key, lp.GetValue(key), lp.GetUnit(key), lp.GetType(key));
					}

                }

			}

			// AttachmentAngle is set for every "Luminaire" entity after the lighting values, so a
			// kept angle is replaced: "-90" when IsLpLuminousSheetUpper2025 holds, otherwise "0".
			if (fEntity.AggregateGroupKey == "Luminaire")
			{
				if (((PartsEntity)fEntity).PartsID.IsLpLuminousSheetUpper2025())
				{
					((PartsEntity)fEntity).SetPropertyValue("AttachmentAngle", "-90", "", PartsDataTypes.ReadWrite);
				}
				else
				{
					((PartsEntity)fEntity).SetPropertyValue("AttachmentAngle", "0", "", PartsDataTypes.ReadWrite);
				}
			}

			//ほか工程表記文字リンク
			ChangeParts_SetRouteInfomationTextLink(routeInfomationTextLinkList, fEntity);

			//ハンドホール外箱リンク
			ChangeParts_SetAccessDoorLink(accessDoorLinkList, fEntity);

			// The connects go back last, after the other links, onto the entity that is now in
			// place.
			ChangeParts_SetElConnects(elConnectList, fEntity);

			// A UserPart updates its stem code from its new part data.
			if (fEntity is UserPart)
			{
				((UserPart)fEntity).UpdatePartsStemCode();
			}

			// External properties are updated with the entity types that the database's settings
			// disable for all entities.
			var bufferForUdpateExternalProperties = new UpdateExternalPropertiesBuffer();
			var externalPropertySettings = this.database.ExternalPropertySettings;
			GC.KeepAlive(this);
			bufferForUdpateExternalProperties.CommonDisableEntityTypes =
				Application.EntityInfos.GetIDsOfKey(externalPropertySettings.CommonDisableEntities);
			fEntity.UpdateExternalProperties(bufferForUdpateExternalProperties);
			GC.KeepAlive(this);

			return fEntity;
		}

		/// <summary>
		/// 器具の部材を変更する
		/// </summary>
		/// <param name="entity">部材を変更したい器具</param>
		/// <param name="changePartsArg">器具のアトリビュート情報</param>
		/// <param name="generatePartsArg">置き換え後の部材</param>
		/// <returns></returns>
		protected FacilityEntity ChangeParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, FacilityEntity entity, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ref ValueType errorMessage)
		{
			#region 部材キャッシュ登録
			// Registers the parts, runs the core with isResetParts false, then makes the gathered
			// machine number links.
			ChangeParts_RegisterPartsCache(generatePartsArg);
			#endregion

			var mnlLinkList = new Dictionary<uint, List<uint>>();
			FacilityEntity ret = null;
			ret = ChangeParts(false, isDesignSymbolMode, entity, changePartsArg, generatePartsArg, mnlLinkList, ref errorMessage);
			ChangeParts_CreateMachineNumberLinkeds(mnlLinkList);
			return ret;
		}

		/// <summary>
		/// 器具の部材を切り替える
		/// </summary>
		/// <param name="entity">部材を変更したい器具</param>
		/// <param name="changePartsArg">器具のアトリビュート情報</param>
		/// <param name="generatePartsArg">置き換え後の部材</param>
		/// <returns></returns>
		protected FacilityEntity ChangeParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, FacilityEntity entity, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
		{
			#region 部材キャッシュ登録
			ChangeParts_RegisterPartsCache(generatePartsArg);
			#endregion

			// As the overload above, but any message is dropped.
			FacilityEntity ret = null;
			ValueType errorMessage = null;

			var mnlLinkList = new Dictionary<uint, List<uint>>();
			ret = ChangeParts(false, isDesignSymbolMode, entity, changePartsArg, generatePartsArg, mnlLinkList, ref errorMessage);
			ChangeParts_CreateMachineNumberLinkeds(mnlLinkList);
			return ret;

		}

		/// <summary>
		/// 器具の部材を切り替える（複数）
		/// <para>
		/// Each facility entity of entities gets the new part; the entities made are returned. For
		/// each one that cannot be changed, the detail of its message is gathered under the
		/// message's heading in errorMessages (made when the first one comes). The machine number
		/// links are made again once all are changed.
		/// </para>
		/// </summary>
		protected DbEntities ChangeParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, DbEntities entities, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ref Dictionary<string, List<string>> errorMessages)
		{
			// Registered once, as the same generatePartsArg serves every entity.
			ChangeParts_RegisterPartsCache(generatePartsArg);

			var result = new DbEntities();
			var mnlLinkList = new Dictionary<uint, List<uint>>();
			// The entities are taken first, as changing a part replaces entities in the drawing.
			var targets = new List<FacilityEntity>();
			foreach (DbEntity dbEntity in entities.Values)
			{
				FacilityEntity fEntity = dbEntity as FacilityEntity;
				if (fEntity != null)
				{
					targets.Add(fEntity);
				}
			}
			// Each entity gets a fresh message. A null result without a KeyValuePair, such as a
			// paste-mode refusal or an entity with no part, is not recorded. Example: two entities
			// refused with the same heading give one key with two details.
			foreach (FacilityEntity fEntity in targets)
			{
				ValueType errorMessage = null;
				FacilityEntity changed = ChangeParts(false, isDesignSymbolMode, fEntity, changePartsArg, generatePartsArg, mnlLinkList, ref errorMessage);
				if (changed != null)
				{
					result.Add(changed);
				}
				else if (errorMessage is KeyValuePair<string, string>)
				{
					var message = (KeyValuePair<string, string>)errorMessage;
					if (errorMessages == null)
					{
						errorMessages = new Dictionary<string, List<string>>();
					}
					List<string> details;
					if (!errorMessages.TryGetValue(message.Key, out details))
					{
						details = new List<string>();
						errorMessages[message.Key] = details;
					}
					details.Add(message.Value);
				}
			}
			// Machine number links are made once after every entity has been tried.
			ChangeParts_CreateMachineNumberLinkeds(mnlLinkList);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 器具の部材を切り替える（複数、変更した器具のID）: as the overload above; changedEntityIDs gets
		/// the IDs of the entities made, and true is returned when at least one was changed.
		/// </summary>
		protected bool ChangeParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, DbEntities entities, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg, ref List<uint> changedEntityIDs, ref Dictionary<string, List<string>> errorMessages)
		{
			DbEntities changed = ChangeParts(isDesignSymbolMode, entities, changePartsArg, generatePartsArg, ref errorMessages);
			// changedEntityIDs is always replaced by a new list, even when nothing changed.
			changedEntityIDs = new List<uint>();
			foreach (DbEntity dbEntity in changed.Values)
			{
				changedEntityIDs.Add(dbEntity.ID);
			}
			GC.KeepAlive(this);
			return changedEntityIDs.Count > 0;
		}

		/// <summary>
		/// 器具の部材を切り替える 戻り値をDbEntitiesにしたもの
		/// </summary>
		/// <param name="entities">部材を変更したい器具</param>
		/// <param name="changePartsArg">器具のアトリビュート情報</param>
		/// <param name="generatePartsArg">置き換え後の部材</param>
		/// <returns></returns>
		protected DbEntities ChangeParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, DbEntities entities, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
		{
			// The collected messages are discarded.
			Dictionary<string, List<string>> notTargetList = null;
			return this.ChangeParts(isDesignSymbolMode, entities, changePartsArg, generatePartsArg, ref notTargetList);
		}

		/// <summary>
		/// 器具を部材へ戻す（複数）
		/// <para>
		/// Each facility entity is changed again to its own part: with isResetParts from the part
		/// data (its newest revision), otherwise keeping its current attributes; with isResetSymbol
		/// its design symbol part comes back too. The IsReset* flags of changePartsArg decide which
		/// values go back to the part's. Errors are gathered per heading as ChangeParts does; the
		/// entities made are returned.
		/// </para>
		/// </summary>
		protected DbEntities ResetParts([MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, DbEntities entities, ChangePartsArg changePartsArg, [MarshalAs(UnmanagedType.U1)] bool isResetParts, [MarshalAs(UnmanagedType.U1)] bool isResetSymbol, ref Dictionary<string, List<string>> errorMessages)
		{
			var result = new DbEntities();
			var mnlLinkList = new Dictionary<uint, List<uint>>();
			// The entities are taken first, as changing a part replaces entities in the drawing.
			var targets = new List<FacilityEntity>();
			foreach (DbEntity dbEntity in entities.Values)
			{
				FacilityEntity fEntity = dbEntity as FacilityEntity;
				if (fEntity != null)
				{
					targets.Add(fEntity);
				}
			}
			foreach (FacilityEntity fEntity in targets)
			{
				// Each entity gets its own argument: its own part, or with isResetParts the item
				// found by ResetParts_GetNewRevisionPartsItem. With no part, the core tries again,
				// gets null, and records no message.
				var generatePartsArg = new GeneratePartsArg();
				var partsItem = fEntity.GetPartsItem();
				if (partsItem != null && isResetParts)
				{
					partsItem = ResetParts_GetNewRevisionPartsItem(partsItem);
				}
				generatePartsArg.PartsItem = partsItem;
				if (isResetSymbol)
				{
					// The design symbol is looked up again whenever isResetSymbol is set, whatever
					// isResetParts says.
					var designSymbolPartsItem = fEntity.GetDesignSymbolPartsItem();
					if (designSymbolPartsItem != null)
					{
						generatePartsArg.DesignSymbolPartsItem = ResetParts_GetNewRevisionPartsItem(designSymbolPartsItem);
					}
				}
				// Registered per entity, since each one brings its own part items.
				ChangeParts_RegisterPartsCache(generatePartsArg);

				ValueType errorMessage = null;
				// Unlike the ChangeParts overloads, isResetParts is passed through, which also
				// drives the emergency reset in the core.
				FacilityEntity changed = ChangeParts(isResetParts, isDesignSymbolMode, fEntity, changePartsArg, generatePartsArg, mnlLinkList, ref errorMessage);
				if (changed != null)
				{
					result.Add(changed);
				}
				else if (errorMessage is KeyValuePair<string, string>)
				{
					var message = (KeyValuePair<string, string>)errorMessage;
					if (errorMessages == null)
					{
						errorMessages = new Dictionary<string, List<string>>();
					}
					List<string> details;
					if (!errorMessages.TryGetValue(message.Key, out details))
					{
						details = new List<string>();
						errorMessages[message.Key] = details;
					}
					details.Add(message.Value);
				}
			}
			ChangeParts_CreateMachineNumberLinkeds(mnlLinkList);
			GC.KeepAlive(this);
			return result;
		}

        #region #M 切替部材情報

		private static string ChangeParts_GetEntityTypeName(PartsItem partsItem)
		{
			var typeName = partsItem.ParentFolder.EntityTypeName;
			if (partsItem.ParentFolder.ClassName == "UserPart")
			{
				var aggregateGroupKey = partsItem.GetPropertyValue("AggregateGroupKey");
				if (!string.IsNullOrEmpty(aggregateGroupKey))
				{
					// Replaces the last dotted segment with the aggregate group key, e.g.
					// "A.B.UserPart" with key "Luminaire" becomes "A.B.Luminaire". A name with no
					// valvavan is replaced by the key as a whole.
					typeName = typeName.Substring(0, typeName.LastIndexOf(".") + 1) + aggregateGroupKey;
				}
			}
			// The display name from EntityInfos is used when the type is known, otherwise the raw
			// type name; the result only goes into error details.
			var entityInfo = Application.EntityInfos[typeName];
			if (entityInfo == null)
			{
				return typeName;
			}
			return entityInfo.Name;
		}

		/// <summary>
		/// 部材を変更できるかを判定する
		/// <para>
		/// A part that cannot be found, or an element of a referenced drawing, cannot be changed
		/// (the message says which). hasMeasureLink tells whether a measure is tied to the element
		/// by a drag point, a link the change takes off.
		/// </para>
		/// </summary>
		private bool ChangeParts_IsCanChangeParts(FacilityEntity fEntity, PartsItem partsItem, ref bool hasMeasureLink, ref ValueType errorMessage)
		{
			if (partsItem == null)
			{
				errorMessage = new KeyValuePair<string, string>("部材が見つからないため、部材を変更できませんでした。", fEntity.EntityName);
				GC.KeepAlive(this);
				return false;
			}
			if (((DbEntity)fEntity).IsExternal)
			{
				errorMessage = new KeyValuePair<string, string>("外部参照の要素は部材を変更できません。", fEntity.EntityName);
				GC.KeepAlive(this);
				return false;
			}
			// Reset only after both checks pass; on a refusal the caller's value is left as it
			// was.
			hasMeasureLink = false;
			// Linked entities that no longer exist are skipped; the first one whose DragPoint0 or
			// DragPoint1 points back to this entity marks a measure link.
			List<uint> linkeds = ((DbEntity)fEntity).GetLinkedList();
			if (linkeds != null)
			{
				foreach (uint linkedID in linkeds)
				{
					DbEntity linked = FindEntity(linkedID);
					if (linked == null)
					{
						continue;
					}
					LinkageItem dragPoint0 = linked.GetLinkageItem("DragPoint0");
					LinkageItem dragPoint1 = linked.GetLinkageItem("DragPoint1");
					if ((dragPoint0 != null && dragPoint0.ID == ((DbEntity)fEntity).ID) || (dragPoint1 != null && dragPoint1.ID == ((DbEntity)fEntity).ID))
					{
						hasMeasureLink = true;
						break;
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 意匠図記号が更新可能化判定を行う
		/// </summary>
		/// <param name="fEntity"></param>
		/// <param name="designSymbolPartsItem"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		private bool ChangeParts_IsCanChangeDesignSymbol(FacilityEntity fEntity, PartsItem designSymbolPartsItem, ref ValueType errorMessage)
		{
			// 意匠図記号の参照部材で、部材を変更できるかを判定する。
			var partsDesignSymbolID = designSymbolPartsItem.GetDesignSymbolRefPartsID();
			PartsSheets caches = this.database.CachePartsSheets;
			GC.KeepAlive(this);
			// The design symbol's reference part is looked up in the database's cache of parts
			// sheets.
			var designSymbolPartsItemDummy = caches.GetPartsItem(partsDesignSymbolID);
			if (designSymbolPartsItemDummy == null)
			{
				// idで見つけられない場合はダミーを使う
				PartsSheets cacheMyStert = this.database.CachePartsSheets;
				GC.KeepAlive(this);
				// When the reference part is missing, the dummy part is used; if that is missing
				// too, false is returned with no message, so the caller returns null silently.
				designSymbolPartsItemDummy = cacheMyStert.GetPartsItem(PartsID.GetDummyPartsID());
				if (designSymbolPartsItemDummy == null)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			bool dummyHasMeasureLink = false;
			// Since the dummy item is not null here, only the external-reference test can refuse;
			// the measure flag found is thrown away.
			bool isSuccess = ChangeParts_IsCanChangeParts(fEntity, designSymbolPartsItemDummy, ref dummyHasMeasureLink, ref errorMessage);
			GC.KeepAlive(this);
			return isSuccess;
		}

		/// <summary>
		/// 器具へ部材属性で未設定の属性を設定する。
		/// </summary>
		/// <param name="isResetMode"></param>
		/// <param name="isDesignSymbolMode"> 意匠図記号設定かどうかのフラグ</param>
		/// <param name="fEntity"> 元の器具の情報</param>
		/// <param name="backupInfo"></param>
		/// <param name="changePartsArg"> 差し替え処理での操作</param>
		/// <param name="generatePartsArg"> 新規部材の情報</param>

		private void ChangeParts_SetDefaultPartsAttribute([MarshalAs(UnmanagedType.U1)] bool isResetMode, [MarshalAs(UnmanagedType.U1)] bool isDesignSymbolMode, FacilityEntity fEntity, ChangePartsBackupInfo backupInfo, ChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
		{
			// When parts use revisions, both items are swapped for what
			// ResetParts_GetNewRevisionPartsItem finds, falling back to the given ones. Only the
			// properties step uses the swapped items; parameters and chained items still read
			// generatePartsArg.PartsItem.
			var partsItem = generatePartsArg.PartsItem;
			if (partsItem.IsNeedRevision())
			{
				var newRevisionPartsItem = this.ResetParts_GetNewRevisionPartsItem(partsItem.PartsID);
				if (newRevisionPartsItem == null)
				{
					newRevisionPartsItem = partsItem;
				}
				GC.KeepAlive(this);
				partsItem = newRevisionPartsItem;
			}


			var designSymbolPartsItem = generatePartsArg.DesignSymbolPartsItem;
			if (designSymbolPartsItem != null &&
				designSymbolPartsItem.IsNeedRevision())
			{
				var newRevisionPartsItem = this.ResetParts_GetNewRevisionPartsItem(designSymbolPartsItem.PartsID);
				if (newRevisionPartsItem == null)
				{
					newRevisionPartsItem = designSymbolPartsItem;
				}
				GC.KeepAlive(this);
				designSymbolPartsItem = newRevisionPartsItem;
			}


			// Defaults are read from a dummy entity built from the part; when it is not a
			// FacilityEntity, nothing is filled.
			var pe = this.CreateDummyPartsEntity(partsItem) as FacilityEntity;
			if (pe != null)
			{
				// 2回目以降の連続置換で　一度意匠記号に登録した部材コードがリセットされないようにする
				if (generatePartsArg.PartsCode == null && isDesignSymbolMode == false)
				{
					var val = partsItem.PartsCode;
					generatePartsArg.PartsCode = val;
					if (val == null)
					{
						// A part with no code gives an empty string, so a second pass does not
						// treat it as unset.
						generatePartsArg.PartsCode = "";
					}
				}
				if (generatePartsArg.PartsSubCode == null && isDesignSymbolMode == false)
				{
					generatePartsArg.PartsSubCode = "";
				}

				// 一体型器具設定が null ならば、
				if (generatePartsArg.AggregateType == AggregateTypes.None)
				{
					// In design symbol mode with a symbol part, the symbol's "Aggregate" property
					// decides; otherwise the dummy entity's NonAggregate flag does.
					if (isDesignSymbolMode && designSymbolPartsItem != null)
					{
						// 指定された意匠図記号部材の置き換えは、意匠図記号部材の属性で一体型器具かどうかを判定する。
						generatePartsArg.AggregateType = StringConvert.ToBoolean(designSymbolPartsItem.GetPropertyValue("Aggregate")) ? AggregateTypes.Aggregate : AggregateTypes.NonAggregate;
					}
					else
					{
						// 連結の情報がなければ
						generatePartsArg.AggregateType = pe.NonAggregate ? AggregateTypes.NonAggregate : AggregateTypes.Aggregate;
					}
				}
				// 予備部材情報が null ならば、
				if (generatePartsArg.PartsProperties == null)
				{
					// Properties, parameters and chained items are each filled only when null, so
					// values the caller set stay.
					generatePartsArg.PartsProperties = ChangeParts_SetDefaultPartsAttribute_PartsProperties(isDesignSymbolMode, changePartsArg, partsItem, designSymbolPartsItem, fEntity, pe);
				}
				// パラメータ情報が null ならば、
				if (generatePartsArg.ParametricParameters == null)
				{
					generatePartsArg.ParametricParameters = ChangeParts_SetDefaultPartsAttribute_ParametricParameters(generatePartsArg.PartsItem);
				}

				//コネクター属性の取得
				if (generatePartsArg.ChainedItems == null)
				{
					generatePartsArg.ChainedItems = ChangeParts_SetDefaultPartsAttribute_ChainedItems(generatePartsArg.PartsItem);
				}
			}
		}
        #endregion

    }
}
