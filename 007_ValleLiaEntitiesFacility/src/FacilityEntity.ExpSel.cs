/*
 * Remaps an entity's per-viewport state when it is copied with its frame into other viewports,
 * answers the export-select queries, and measures the entity's drawn extent. ReplacedEntityID
 * passes every stored ID (container, purpose, viewport lists and per-viewport dictionaries)
 * through info.Dictionary and drops entries with no mapping. When a source viewport is given, it
 * then either copies that viewport's setting to every ID in info.ViewportSameNameIDs or strips
 * those IDs. The export-select methods build string keys from ClassName, PartsID, aggregate
 * machine name, model number and size. GetExpandEntitiesGroup and GetExpandEntitiesItem compare
 * those keys across one container or across every entity of the same EntityType.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;

using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity
	{
		/// <summary>
		///		外枠に拘束されているエンティティが外枠情報のコピーペーストで
		///		他のビューポートにコピーされた場合にコールされます。
		/// </summary>
		/// <param name="info">置換情報。</param>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// The base class remaps its own IDs first; everything below handles only the fields
			// this class adds.
			base.ReplacedEntityID(info);

			uint newID;

			#region コンテナID対応
			// An ID with no entry in the mapping is reset to 0, which drops the link instead of
			// keeping an ID from the old context; purposeID follows the same rule.
			if (info.Dictionary.TryGetValue(this.containerID, out newID))
			{
				this.containerID = newID;
			}
			else
			{
				this.containerID = 0;
			}

			if (info.Dictionary.TryGetValue(this.purposeID, out newID))
			{
				this.purposeID = newID;
			}
			else
			{
				this.purposeID = 0;
			}
			#endregion

			#region ビューポート対応
			if (this.viewportIDs != null)
			{
				// Records whether the entity was listed in the source viewport. The comparison
				// uses the old ID, before the slot is overwritten by its remapped value a few
				// lines later.
				bool copyViewportMatch = false;
				for (int i = 0; i < this.viewportIDs.Count; i++)
				{
					if (this.viewportIDs[i] == info.CopyViewportID)
					{
						copyViewportMatch = true;
					}
					// Unmapped IDs are removed and i is stepped back so the element shifted into
					// slot i is still visited. Example: [5,7,9] with 7 unmapped gives [5',9], and
					// i returns to 1 to process 9.
					if (info.Dictionary.TryGetValue(this.viewportIDs[i], out newID))
					{
						this.viewportIDs[i] = newID;
					}
					else
					{
						this.viewportIDs.RemoveAt(i);
						i -= 1;
					}
				}

				// A CopyViewportID of 0 means there is no source viewport, so the list is only
				// remapped.
				if (info.CopyViewportID != 0)
				{
					// If the entity was in the source viewport, each nonzero same-name viewport is
					// added once, and Contains prevents duplicates. Otherwise every occurrence of
					// those IDs is removed. That loop runs backwards so RemoveAt never shifts an
					// unvisited element.
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && !this.viewportIDs.Contains(item))
							{
								this.viewportIDs.Add(item);
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								for (int i = this.viewportIDs.Count - 1; i >= 0; i--)
								{
									if (this.viewportIDs[i] == item)
									{
										this.viewportIDs.RemoveAt(i);
									}
								}
							}
						}
					}
				}
			}

			// 非表示ビューポート
			if (this.hideViewportIDs != null)
			{
				// Hidden-viewport list, handled with the same remap, drop and propagate steps as
				// the visible list.
				bool copyViewportMatch = false;
				for (int i = 0; i < this.hideViewportIDs.Count; i++)
				{
					if (this.hideViewportIDs[i] == info.CopyViewportID)
					{
						copyViewportMatch = true;
					}
					if (info.Dictionary.TryGetValue(this.hideViewportIDs[i], out newID))
					{
						this.hideViewportIDs[i] = newID;
					}
					else
					{
						this.hideViewportIDs.RemoveAt(i);
						i -= 1;
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && !this.hideViewportIDs.Contains(item))
							{
								this.hideViewportIDs.Add(item);
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								for (int i = this.hideViewportIDs.Count - 1; i >= 0; i--)
								{
									if (this.hideViewportIDs[i] == item)
									{
										this.hideViewportIDs.RemoveAt(i);
									}
								}
							}
						}
					}
				}
			}

			// 保温表示
			if (this.insulationDispViewportIDs != null)
			{
				// Insulation-display list, handled with the same steps again.
				bool copyViewportMatch = false;
				for (int i = 0; i < this.insulationDispViewportIDs.Count; i++)
				{
					if (this.insulationDispViewportIDs[i] == info.CopyViewportID)
					{
						copyViewportMatch = true;
					}
					if (info.Dictionary.TryGetValue(this.insulationDispViewportIDs[i], out newID))
					{
						this.insulationDispViewportIDs[i] = newID;
					}
					else
					{
						this.insulationDispViewportIDs.RemoveAt(i);
						i -= 1;
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && !this.insulationDispViewportIDs.Contains(item))
							{
								this.insulationDispViewportIDs.Add(item);
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								for (int i = this.insulationDispViewportIDs.Count - 1; i >= 0; i--)
								{
									if (this.insulationDispViewportIDs[i] == item)
									{
										this.insulationDispViewportIDs.RemoveAt(i);
									}
								}
							}
						}
					}
				}
			}
			#endregion

			#region 隠蔽領域対応
			// When CanHideAreas is false the hide areas are left untouched. When it is true but
			// HideAreas is null or empty, HideAreas ends up as an empty dictionary.
			if (CanHideAreas())
			{
				Dictionary<uint, HideAreaList> newHideAreas = new Dictionary<uint, HideAreaList>();
				if (this.HideAreas != null && this.HideAreas.Count > 0)
				{
					HideAreaList? copyHideArea = null;
					foreach (uint item in this.HideAreas.Keys)
					{
						if (item == info.CopyViewportID)
						{
							// The source entry is cloned so the same-name copies made below do not
							// share an object with the remapped entry.
							copyHideArea = this.HideAreas[item].Clone();
						}
						// The ContainsKey guard keeps only the first old key that maps to a given
						// new ID. The remapped entry reuses the existing HideAreaList object
						// without cloning it.
						if (info.Dictionary.ContainsKey(item) && !newHideAreas.ContainsKey(info.Dictionary[item]))
						{
							newHideAreas[info.Dictionary[item]] = this.HideAreas[item];
						}
					}

					if (info.CopyViewportID != 0)
					{
						if (copyHideArea != null)
						{
							foreach (uint item in info.ViewportSameNameIDs)
							{
								if (item != 0)
								{
									// Each same-name viewport gets its own clone, which overwrites
									// any entry the remap already placed at that ID.
									newHideAreas[item] = copyHideArea.Clone();
								}
							}
						}
						else
						{
							// The source viewport had no hide area, so same-name viewports lose
							// theirs as well.
							foreach (uint item in info.ViewportSameNameIDs)
							{
								if (item != 0 && newHideAreas.ContainsKey(item))
								{
									newHideAreas.Remove(item);
								}
							}
						}
					}
				}
				this.HideAreas = newHideAreas;
			}
			#endregion

			#region 用途記号位置対応
			// Purpose mark points follow the hide-area pattern. Unlike hide areas, a null or empty
			// dictionary is left exactly as it is.
			if (this.PurposeMarkPoints != null && this.PurposeMarkPoints.Count > 0)
			{
				Dictionary<uint, PointArray> newPurposeMarkPoints = new Dictionary<uint, PointArray>();
				PointArray? copyPurposeMarkPoints = null;
				foreach (uint item in this.PurposeMarkPoints.Keys)
				{
					if (item == info.CopyViewportID)
					{
						copyPurposeMarkPoints = this.PurposeMarkPoints[item].Clone();
					}
					if (info.Dictionary.ContainsKey(item) && !newPurposeMarkPoints.ContainsKey(info.Dictionary[item]))
					{
						newPurposeMarkPoints[info.Dictionary[item]] = this.PurposeMarkPoints[item];
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyPurposeMarkPoints != null)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								newPurposeMarkPoints[item] = copyPurposeMarkPoints.Clone();
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && newPurposeMarkPoints.ContainsKey(item))
							{
								newPurposeMarkPoints.Remove(item);
							}
						}
					}
				}
				this.PurposeMarkPoints = newPurposeMarkPoints;
			}
			#endregion

			#region スケール対応
			// The old dictionary is kept as beforeSingleScales while a new one is built. There is
			// no ContainsKey guard here, so if two old keys map to the same new ID, the later one
			// wins.
			if (this.singleScales != null && this.singleScales.Count > 0)
			{
				Dictionary<uint, double> beforeSingleScales = this.singleScales;
				this.singleScales = new Dictionary<uint, double>();

				bool copyViewportMatch = false;
				double copyViewportSizeScale = 0.0;
				foreach (uint item in beforeSingleScales.Keys)
				{
					if (item == info.CopyViewportID)
					{
						copyViewportSizeScale = beforeSingleScales[item];
						copyViewportMatch = true;
					}
					if (info.Dictionary.ContainsKey(item))
					{
						this.singleScales[info.Dictionary[item]] = beforeSingleScales[item];
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								// Every nonzero same-name viewport receives the source viewport's
								// scale, replacing any remapped value.
								this.singleScales[item] = copyViewportSizeScale;
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							// The guard checks the old keys, so an ID is removed only if it was
							// already a key before remapping.
							if (item != 0 && beforeSingleScales.ContainsKey(item))
							{
								this.singleScales.Remove(item);
							}
						}
					}
				}
			}
			#endregion

			#region 単体表示対応
			// Single-hide flags use the same scheme as scales, with the source viewport's boolean
			// copied to the same-name viewports.
			if (this.singleHides != null && this.singleHides.Count > 0)
			{
				Dictionary<uint, bool> beforeSingleHides = this.singleHides;
				this.singleHides = new Dictionary<uint, bool>();

				bool copyViewportMatch = false;
				bool copyViewportHide = false;
				foreach (uint item in beforeSingleHides.Keys)
				{
					if (item == info.CopyViewportID)
					{
						copyViewportHide = beforeSingleHides[item];
						copyViewportMatch = true;
					}
					if (info.Dictionary.ContainsKey(item))
					{
						this.singleHides[info.Dictionary[item]] = beforeSingleHides[item];
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								this.singleHides[item] = copyViewportHide;
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && beforeSingleHides.ContainsKey(item))
							{
								this.singleHides.Remove(item);
							}
						}
					}
				}
			}
			#endregion

			#region フランジ表示対応
			if (this.flangeTypes != null && this.flangeTypes.Count > 0)
			{
				Dictionary<uint, FlangeTypeFlag> beforeFlangeTypes = this.flangeTypes;
				this.flangeTypes = new Dictionary<uint, FlangeTypeFlag>();

				bool copyViewportMatch = false;
				// Flange3 is only an initial value; it is overwritten whenever copyViewportMatch
				// becomes true, which is the only case in which it is read.
				FlangeTypeFlag copyFlangeType = FlangeTypeFlag.Flange3;
				foreach (uint item in beforeFlangeTypes.Keys)
				{
					if (item == info.CopyViewportID)
					{
						copyFlangeType = beforeFlangeTypes[item];
						copyViewportMatch = true;
					}
					if (info.Dictionary.ContainsKey(item))
					{
						this.flangeTypes[info.Dictionary[item]] = beforeFlangeTypes[item];
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								this.flangeTypes[item] = copyFlangeType;
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && beforeFlangeTypes.ContainsKey(item))
							{
								this.flangeTypes.Remove(item);
							}
						}
					}
				}

				// 既定値（ID:0）は引き継ぐ
				if (beforeFlangeTypes.ContainsKey(0))
				{
					// Key 0 holds the default entry. It is copied back from the old dictionary
					// after the remap, overriding whatever the mapping may have placed at 0.
					this.flangeTypes[0] = beforeFlangeTypes[0];
				}
			}
			#endregion

			#region 表示レベル対応
			// Display levels follow the flange-type scheme, including restoring the key-0 default
			// at the end.
			if (this.displayLevels != null && this.displayLevels.Count > 0)
			{
				Dictionary<uint, DisplayLevelFlag> beforeDisplayLevels = this.displayLevels;
				this.displayLevels = new Dictionary<uint, DisplayLevelFlag>();

				bool copyViewportMatch = false;
				DisplayLevelFlag copyDisplayLevel = DisplayLevelFlag.Normal;
				foreach (uint item in beforeDisplayLevels.Keys)
				{
					if (item == info.CopyViewportID)
					{
						copyDisplayLevel = beforeDisplayLevels[item];
						copyViewportMatch = true;
					}
					if (info.Dictionary.ContainsKey(item))
					{
						this.displayLevels[info.Dictionary[item]] = beforeDisplayLevels[item];
					}
				}

				if (info.CopyViewportID != 0)
				{
					if (copyViewportMatch)
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0)
							{
								this.displayLevels[item] = copyDisplayLevel;
							}
						}
					}
					else
					{
						foreach (uint item in info.ViewportSameNameIDs)
						{
							if (item != 0 && beforeDisplayLevels.ContainsKey(item))
							{
								this.displayLevels.Remove(item);
							}
						}
					}
				}

				// 既定値（ID:0）は引き継ぐ
				if (beforeDisplayLevels.ContainsKey(0))
				{
					this.displayLevels[0] = beforeDisplayLevels[0];
				}
			}
			#endregion

			// 下つき文字
			foreach (SymbolSubScriptItem item in this.symbolSubScriptItems)
			{
				// Subscript items and the emergency-lighting and speaker settings remap their own
				// stored IDs through the same ReplacedInformation.
				item.ReplacedEntityID(info);
			}

			if (this.emergencyLightingSetting != null)
			{
				this.emergencyLightingSetting.ReplacedEntityID(info);
			}

			if (this.speakerSetting != null)
			{
				this.speakerSetting.ReplacedEntityID(info);
			}
		}

		#region エクスポートセレクト追加に伴うメソッド変更

		/// <summary>
		///		エクスポートセレクトの追加対象か否かを判定するメソッド。
		/// </summary>
		/// <returns>
		///		true 	... 追加対象
		///		false	... 追加対象外
		/// </returns>
		public override bool IsExpSelItem()
		{
			// 電線・ケーブルは単体でいいので、該当エンティティだけで判定を行う仕様にする
			return IsElectricWireSymbol() == false && IsExpSelElCablePipe() == false;
		}

		/// <summary>
		///		エクスポートセレクト用に分離した電気配線です。
		/// </summary>
		/// <returns>
		///		true	... 電気配線
		///		false	... 電気配線ではない
		/// </returns>
		public override bool IsExpSelElectricWireSymbol()
		{
			return IsElectricWireSymbol();
		}

		/// <summary>
		///		エクスポートセレクト用に分離した電線管か（プルボックスは除く）。
		/// </summary>
		/// <returns>
		///		true	... 電線管
		///		false	... 電線管ではない
		/// </returns>
		public override bool IsExpSelElCablePipe()
		{
			// Pull boxes (IsElBox) are excluded, so only plain cable pipes count as separated for
			// export selection.
			return IsElCablePipe() && IsElBox() == false;
		}

		/// <summary>
		///		EXKのフロアを取得します。<br/>
		///		フロア名には[基準フロア]が入ることがあります、
		/// </summary>
		/// <returns>
		///		フロア名を返します。
		/// </returns>
		public override string GetExpSelFloor()
		{
			return this.BaseFloorName;
		}

		/// <summary>
		///		EXKグループを取得します。
		/// </summary>
		/// <returns>
		///		EXKグループを返します。<br/>
		///		返された文字列は仕様項目と同一の値になります。
		/// </returns>
		public override string GetExpSelGroup()
		{
			// 機器・一般配管・スリーブ・配管保温・ダクト保温
			switch (this.ClassName)
			{
				// For Machine, UserPart and Stem, an IFCPartsID equal to the full parts ID makes
				// the aggregate machine name alone the group key. Otherwise the key is folder ID,
				// backslash, machine name; for example folder "A01" and machine "P-1" give
				// "A01\P-1".
				case "Machine":
				case "UserPart":
				case "Stem":
					if (!string.IsNullOrEmpty(this.IFCPartsID) && this.IFCPartsID == this.PartsID.FullID)
					{
						return this.AggregateMachineName;
					}
					else
					{
						string splitter = @"\";
						
						// 機器、配管の同一条件は、パーツID、親機器名、IFC-ID
						return this.PartsID.FolderFullID + splitter + this.AggregateMachineName;
					}
				// Packing groups by EntityType.
				case "Packing":
					// 保温は保温対象がEXK上の機器名(文字列)の場合があるので、数字変換は無理。
					return this.EntityType;
				// All other classes group by the folder part of the parts ID.
				default:
					// それ以外(スリーブなど)はPartsID
					return this.PartsID.FolderFullID;
			}
		}

		/// <summary>
		///		EXKアイテムを取得します。
		/// </summary>
		/// <returns>
		///		項目を返します。<br/>
		///		返された文字列は仕様項目と同一の値になります。
		/// </returns>
		public override string GetExpSelItem()
		{
			// 機器・一般配管・スリーブ・配管保温・ダクト保温
			switch (this.ClassName)
			{
				case "Machine":
				case "UserPart":
				case "Stem":
					// The item key adds the model number to the group pieces. In the IFC case it
					// is name\model; otherwise it is fullID\name\model.
					if (!string.IsNullOrEmpty(this.IFCPartsID) && this.IFCPartsID == this.PartsID.FullID)
					{
						string splitter = @"\";
						return this.AggregateMachineName + splitter + this.AggregateModelNumber;
					}
					else
					{
						string splitter1 = @"\";
						string splitter2 = @"\";

						// 機器、配管の同一条件は、パーツID、親機器名、親機器型式
						return this.PartsID.FullID + splitter1 + this.AggregateMachineName + splitter2 + this.AggregateModelNumber;
					}
				case "Packing":
					// 保温は保温対象がEXK上の機器名(文字列)の場合があるので、数字変換は無理。
					return this.PartsID.FullID;
				default:
					// Routes with a size append the size to the full parts ID with no separator,
					// for example FullID + "400×200" for a rectangular duct with Value1 400 and
					// Value2 200.
					if (this.IsRoute() && this.Size != null)
					{
						string item = this.PartsID.FullID;
						// An unfixed size switches to the folder ID plus a marker, so all
						// size-undecided parts of a folder share one key.
						if (this.UnfixedSize)
						{
							// サイズ未定の場合はフォルダIDに付記する
							item = this.PartsID.FolderFullID + "[サイズ未定]";
						}
						else
						{
							string times = "×";
							switch (this.Size.Type)
							{
								case SizeType.RefrigerantPipe:
									// Refrigerant pipes list gas×liquid, and the three-pipe type
									// lists gas×gas2×liquid; any other size type falls to the
									// default case and uses Value1 only.
									item += this.Size.GasInside + times + this.Size.LiquidInside;
									break;
								case SizeType.RefrigerantPipe3:
									item += this.Size.GasInside + times + this.Size.Gas2Inside + times + this.Size.LiquidInside;
									break;
								case SizeType.RectDuct:
									item += this.Size.Value1 + times + this.Size.Value2;
									break;
								default:
									item += this.Size.Value1.ToString();
									break;
							}
						}
						return item;
					}
					// Non-route entities, and routes with no size, use only the full parts ID.
					return this.PartsID.FullID;
			}
		}

		public override double GetExpSelItemThickness()
		{
			// Thickness is taken from GetDuctThickness regardless of ClassName.
			return GetDuctThickness();
		}

		/// <summary>
		///		EXKブリンク区画を取得します。
		/// </summary>
		/// <returns>
		///		ブリンク区画を返します。
		/// </returns>
		public override string GetExpSelBlinkPartition()
		{
			// Entities that are not blink-partition entities return null. The others return the
			// looked-up property value.
			if (IsBlinkPartitionEntity())
			{
				return GetPropertyValue("ElAppliances.BlinkPartition", "");
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		///		EXKグループの材料ID重複防止対応.
		/// </summary>
		/// <returns>
		///		材料グループ名を返します。
		/// </returns>
		public override string GetExpSelElCableWiringMaterialGroupName()
		{
			// Material ID 0 means no wiring material, and the method returns null. It also returns
			// null when FindInfo finds no entry.
			uint wiringMaterialID = GetCableWiringMaterialID();
			if (wiringMaterialID != 0)
			{
				// ArticleMarkSetting and MaterialCandidate are dereferenced with the
				// null-forgiving operator, without any check.
				WiringMaterialInfo info = ArticleMarkSetting!.MaterialCandidate!.FindInfo(wiringMaterialID);
				if (info != null)
				{
					return info.GroupName;
				}
			}
			return null;
		}

		/// <summary>
		///		EXKグループの材料ID重複防止対応.
		/// </summary>
		/// <returns>
		///		材料IDを返します。
		/// </returns>
		public override uint GetExpSelElCableWiringMaterialID()
		{
			return GetCableWiringMaterialID();
		}

		/// <summary>
		///		EXKグループを展開します。
		/// </summary>
		/// <param name="sameContainer">
		///		trueなら同じコンテナ内のエンティティを
		///		falseなら同じブループリント内のエンティティを
		/// </param>
		/// <returns>
		///		同じEXK項目を持つエンティティのコレクションを返します。
		/// </returns>
		public DbEntities GetExpandEntitiesGroup(bool sameContainer)
		{
			// The search is scoped to the container only when sameContainer is true and
			// ContainerID is positive. If the lookup does not yield a Container, the search falls
			// back to every entity of this EntityType.
			DbEntities entities = new DbEntities();

			Container? editedContainer = null;
			if (ContainerID > 0 && sameContainer)
			{
				editedContainer = this.FindEntity(this.ContainerID) as Container;
			}

			// The property value is discarded; only its getter runs.
			_ = this.PartsShapeType;
			FacilityEntity? entity;
			if (editedContainer != null)
			{
				foreach (ContainerNode node in editedContainer.Nodes.GetAllNodes())
				{
					// Node ID 0 and this entity's own ID are skipped, so the container search
					// never returns the caller itself.
					if (node.ID != 0 && node.ID != ID)
					{
						entity = this.FindEntity(node.ID) as FacilityEntity;
						if (entity != null &&
							entity.GetExpSelGroup() == GetExpSelGroup())
						{
							entities.Add(entity);
						}
					}
				}
			}
			else
			{
				// This branch has no ID check, so the caller's own entity is included when its key
				// matches. GetExpSelGroup is recomputed on both sides for every candidate.
				foreach (DbEntity item in FindEntities(new FindEntitiesByEntityType(this.EntityType)).Values)
				{
					entity = item as FacilityEntity;
					if (entity != null &&
						entity.GetExpSelGroup() == GetExpSelGroup())
					{
						entities.Add(item);
					}
				}
			}
			// An empty result is returned as null rather than as an empty collection, so callers
			// must test for null.
			if (entities.Count == 0)
			{
				return null;
			}
			return entities;
		}

		/// <summary>
		///		EXKアイテムを展開します。
		/// </summary>
		/// <param name="sameContainer">
		///		trueなら同じコンテナ内のエンティティを
		///		falseなら同じブループリント内のエンティティを
		/// </param>
		/// <returns>
		///		同じEXK項目を持つエンティティのコレクションを返します。
		/// </returns>
		public DbEntities GetExpandEntitiesItem(bool sameContainer)
		{
			// Same scoping, self-exclusion and null-on-empty rules as GetExpandEntitiesGroup, but
			// candidates are matched on GetExpSelItem.
			DbEntities entities = new DbEntities();

			Container? editedContainer = null;
			if (ContainerID > 0 && sameContainer)
			{
				editedContainer = this.FindEntity(this.ContainerID) as Container;
			}

			_ = this.PartsShapeType;
			FacilityEntity? entity;
			if (editedContainer != null)
			{
				foreach (ContainerNode node in editedContainer.Nodes.GetAllNodes())
				{
					if (node.ID != 0 && node.ID != ID)
					{
						entity = this.FindEntity(node.ID) as FacilityEntity;
						if (entity != null &&
							entity.GetExpSelItem() == GetExpSelItem())
						{
							entities.Add(entity);
						}
					}
				}
			}
			else
			{
				// Whole-type search; like the group version, it can include this entity itself.
				foreach (DbEntity item in FindEntities(new FindEntitiesByEntityType(this.EntityType)).Values)
				{
					entity = item as FacilityEntity;
					if (entity != null &&
						entity.GetExpSelItem() == GetExpSelItem())
					{
						entities.Add(item);
					}
				}
			}
			if (entities.Count == 0)
			{
				return null;
			}
			return entities;
		}
		#endregion

		#region 特殊リンク通知メソッド	ここから
		/// <summary>
		/// 特殊リンク情報との関連付けを通知するメソッドです。
		/// </summary>
		/// <param name="linkageName">リンク名</param>
		/// <param name="senderEntity">リンク元のエンティティ</param>
		/// <param name="parameter1">リンクパラメータ（機器符号等）</param>
		/// <param name="parameter2">リンクパラメータ（機器名称等）</param>
		/// <returns>返されたリンク情報を整理した場合 </returns>
		
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// The result simply mirrors the base class; this override adds no handling of its own.
			if (!base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 特殊リンクの関連付けが消失した場合の処理
		/// </summary>
		/// <param name="linkageName">リンク名</param>
		/// <param name="senderEntity">リンク参照先のエンティティ</param>
		/// <param name="parameter1">リンクパラメータ（機器符号等）</param>
		/// <param name="parameter2">リンクパラメータ（機器名称等）</param>
		/// <returns>返されたリンク情報を整理した場合 true</returns>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// base側の処理を優先して行う
			if (!base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
			{
				// As with NotifyLinkage, the base result is returned unchanged.
				return false;
			}

			return true;
		}
		#endregion

		/// <summary>
		/// エンティティが属する座標系で、指定されたスケール座標系上に投影したとき、
		/// 覆われる矩形枠を返します。
		/// </summary>
		/// <param name="drawingSurface">スケール情報</param>
		/// <returns>矩形枠</returns>
		public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			#region プリミティブの描画範囲取得処理 カスタマイズメソッドを追加
			ValleLia.Primitives.Primitives? primitives = null;
		
			// The node is passed by reference to GetPrimitives and ReviseNormalPrimitives, so the
			// second call sees any node set by the first.
			ContainerNode? _CurrentNode = null;	// GetPrimitivesのパラメータ

			// 描画プリミティブを取得。
			primitives = GetPrimitives(drawingSurface, ref _CurrentNode);

			// 保温表示の場合は保温用に補正する
			if (IsInsulationDisp(drawingSurface) && this.InsulationThickness > 0
				&& this.canSingleDepiction(drawingSurface) == false
				&& EnablePropertyInsulation)
			{
				// Insulation-adjusted primitives are used only when all four conditions hold:
				// insulation display is on, thickness is positive, the surface does not allow
				// single depiction, and EnablePropertyInsulation is set. Otherwise the normal
				// revision applies.
				primitives = ReviseInsulationPrimitives(primitives, drawingSurface);
			}
			else
			{
				primitives = ReviseNormalPrimitives(primitives, drawingSurface, ref _CurrentNode);
			}

			// Search-point primitives are added to the set by reference before the extent is
			// measured, so they count toward the range.
			GetPrimitivesSearchPoints(drawingSurface, ref primitives);

			// The starting rectangle has negative size. It survives unchanged if primitives is
			// non-null but empty.
			RectangleF rect = new RectangleF(0, 0, -1, -1);
			if (primitives != null)
			{
				bool first = true;
				foreach (Primitive p in primitives.Values)
				{
					if (first)
					{
						// The first primitive seeds the rectangle, and each later one is merged in
						// with RectangleF.Union. This keeps the negative-size start value out of
						// the union.
						rect = p.GetDrawRange(drawingSurface);
						first = false;
					}
					else
					{
						RectangleF rr = p.GetDrawRange(drawingSurface);
						rect = RectangleF.Union(rect, rr);
					}
				}
			}
			else
			{
				ValleLia.Math.Point p = BasePoint;
			
				// With no primitives at all, the range is that of a dummy point primitive at
				// BasePoint.
				rect = (GetDummyPointPrimitive(p)).GetDrawRange(drawingSurface);
			}
			#endregion

			return rect;
		}
	}

}
