/*
 * Helpers for the parts search dialog that turn parts into display rows, find their pictures and
 * restore previously saved values. CreateSearchItem builds a SearchItem from a PartsSearchItem,
 * letting keyed values in a SettingsProvider override its texts, hide properties, reorder them and
 * add extra ones. The two GetProperties overloads flatten an entity or a SearchItem into
 * name/value pairs, and GetBaseEntityKeyword unions the non-empty values of every page in
 * entityProperties. SetLightDistributionData restores the shared lightPanel through
 * GetPreviousString and GetEmergencyLightingDiffData, then copies every field into a PartsDatas as
 * text. UpdateHistories records the keyword and the condition grid in capped, most-recent-first
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts {
	/// <summary>
	/// 部材を抽出するウインドウです。
	/// 部材を抽出したり、条件（キーワード）を編集したりできます。
	/// </summary>
	
	public partial class PartsSearchDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey {
		#region Methods

		/// <summary>
		/// 抽出された部材情報を作成します。
		/// </summary>
		/// <param name="partsID">部材ID</param>
		/// <param name="basePartsID">基本情報ID</param>
		/// <param name="partsSearchItem">部材情報項目</param>
		/// <param name="spotPartsTreeItem">階層情報</param>
		/// <param name="previousValues">前回値</param>
		private SearchItem CreateSearchItem(PartsID partsID, PartsID basePartsID, PartsSearchItem partsSearchItem, SpotPartsTreeItem spotPartsTreeItem, SettingsProvider previousValues) {
			// Every saved value for this part is looked up under its FullID plus "|", e.g.
			// "<FullID>|Pro.Hide.<key>", so two parts never share a setting.
			string key = partsID.FullID + "|";
			
			// Each saved value, when present, wins over the value from partsSearchItem, which
			// serves only as the fallback.
			SearchItem searchItem = new SearchItem(partsID, basePartsID, previousValues.GetString(key + "AggregateGroupKey", partsSearchItem.AggregateGroupKey));
			searchItem.Properties.Add(new SearchProperty("名称", previousValues.GetString(key + "AggregateMachineName", partsSearchItem.Name)));
			searchItem.Properties.Add(new SearchProperty("型番", previousValues.GetString(key + "AggregateModelNumber", partsSearchItem.Model)));
			

			// Number of extra properties saved for this part; it also sizes the two lists below.
			int proAddCount = StringConvert.ToInt32(previousValues.GetString(key + "Pro.Add.Count", string.Empty));
			
			// sortedProperties and sortedOrder are parallel lists: sortedOrder[i] is the order
			// number of sortedProperties[i], so both are always inserted at the same index.
			List<SearchProperty> sortedProperties = new List<SearchProperty>(partsSearchItem.Properties.Count + proAddCount);
			List<int> sortedOrder = new List<int>(partsSearchItem.Properties.Count + proAddCount);

			// 表示する場合は、順番指定を考慮した配置をする。
			// 指示が、-1以下のものは、最後に配置。
			// 順番指定があるものは、0に近いものから並ぶ。0があったら、別の0の後に配置。
			foreach (PartsSearchProperty property in partsSearchItem.Properties) {
				// A hidden property is dropped entirely, so it gets neither a row nor an order
				// slot.
				bool hide = StringConvert.ToBoolean(previousValues.GetString(key + "Pro.Hide." + property.Key, string.Empty));
				if (hide) {
					continue;
				}

				SearchProperty searchProperty = new SearchProperty(property.Name, previousValues.GetString(key + "Pro." + property.Key, property.Value));

				// -1 marks "no order given"; such properties are appended and so stay after all
				// ordered ones, in arrival order.
				int sortOrder = -1;
				string sortOrderText = previousValues.GetString(key + "Pro.Sort.Order." + property.Key, string.Empty);
				if (!string.IsNullOrEmpty(sortOrderText)) {
					sortOrder = StringConvert.ToInt32(sortOrderText);

					if (sortOrder >= 0) {
						// Insert before the first entry that is unordered or has a larger number,
						// so equal numbers keep arrival order. Example: orders [0, 2, -1] and a
						// new 2 give i = 2 and [0, 2, 2, -1]; a new 1 gives i = 1.
						int i = sortedOrder.Count;
						for (int iCheck = 0; iCheck < sortedOrder.Count; iCheck++) {
							if (sortedOrder[iCheck] < 0 || sortOrder < sortedOrder[iCheck]) {
								i = iCheck;
								break;
							}
						}

						sortedProperties.Insert(i, searchProperty);
						sortedOrder.Insert(i, sortOrder);

						// Skips the append below, which would otherwise add the property a second
						// time.
						continue;
					}
				}

				sortedProperties.Add(searchProperty);
				sortedOrder.Add(sortOrder);
			}

			// Added properties use their saved key as the display name and default to an empty
			// value; a blank key is skipped but still uses up its index. They share the same
			// lists, so their order numbers interleave with the built-in properties.
			for (int iPro = 0; iPro < proAddCount; iPro++) {
				string proAddKey = previousValues.GetString(key + "Pro.Add.Key." + iPro, string.Empty);
				if (!string.IsNullOrEmpty(proAddKey)) {
					SearchProperty searchProperty = new SearchProperty(proAddKey, previousValues.GetString(key + "Pro." + proAddKey, string.Empty));

					int sortOrder = -1;
					string sortOrderText = previousValues.GetString(key + "Pro.Sort.Order." + proAddKey, string.Empty);
					if (!string.IsNullOrEmpty(sortOrderText)) {
						sortOrder = StringConvert.ToInt32(sortOrderText);

						if (sortOrder >= 0) {
							int i = sortedOrder.Count;
							for (int iCheck = 0; iCheck < sortedOrder.Count; iCheck++) {
								if (sortedOrder[iCheck] < 0 || sortOrder < sortedOrder[iCheck]) {
									i = iCheck;
									break;
								}
							}

							sortedProperties.Insert(i, searchProperty);
							sortedOrder.Insert(i, sortOrder);

							continue;
						}
					}

					sortedProperties.Add(searchProperty);
					sortedOrder.Add(sortOrder);
				}
			}

			// Ordered properties come after name and model and before the keywords and
			// classifications.
			searchItem.Properties.AddRange(sortedProperties);

			// キーワードを部材情報に追加する。
			// 「キーワードn」（nは1から始まる数字）とする。
			for (int iKeyword = 0; iKeyword < partsSearchItem.Keywords.Count; iKeyword++) {
				// Keywords are taken as they are, with no saved override, and named from 1 upwards
				// ("キーワード1", "キーワード2", ...).
				searchItem.Properties.Add(new SearchProperty(string.Format("キーワード{0}", iKeyword + 1), partsSearchItem.Keywords[iKeyword]));
			}

			searchItem.Properties.Add(new SearchProperty("大分類", previousValues.GetString(key + "AggregateGroup1", partsSearchItem.AggregateGroup1)));
			searchItem.Properties.Add(new SearchProperty("中分類", previousValues.GetString(key + "AggregateGroup2", partsSearchItem.AggregateGroup2)));
			searchItem.Properties.Add(new SearchProperty("小分類", previousValues.GetString(key + "AggregateGroup3", partsSearchItem.AggregateGroup3)));
			// The parts path is always recomputed from the tree and is never restored from saved
			// values.
			searchItem.Properties.Add(new SearchProperty("部材パス", GetPartsPath(spotPartsTreeItem)));

			// GC.KeepAlive(this) keeps the form reachable until this point; the same call ends
			// most methods here.
			GC.KeepAlive(this);
			return searchItem;
		}

		/// <summary>
		/// Builds display columns for an entity: name and model first, then only Numeric or
		/// Variable properties, with the unit in brackets. Example: key "W" with unit "mm" and no
		/// "Parts.W" entry in PropertyInfos gives the column "W[mm]".
		/// </summary>
		private List<KeyValuePair<string, string>> GetProperties(FacilityEntity entity) {
			List<KeyValuePair<string, string>> columnDataList = new List<KeyValuePair<string, string>>();

			// 静的な一覧で構成されているものは全て表示する（例外：以下5つ）
			// Parts.名称,Parts.型番,Parts.PartsCode/Parts.PartsSubCode/Parts.PartsStemCode
			KeyValuePair<string, string> machineNameKeyValuePair = new KeyValuePair<string, string>(GetPropertyName("名称"), entity.GetAggregateMachineName(true));
			columnDataList.Add(machineNameKeyValuePair);
			KeyValuePair<string, string> modelNumberKeyValuePair = new KeyValuePair<string, string>(GetPropertyName("型番"), entity.GetAggregateModelNumber(true));
			columnDataList.Add(modelNumberKeyValuePair);
			foreach (string key in entity.GetPropertyKeys(true)) {
				// Name and model are already the first two columns, and the three code keys are
				// never shown.
				if (key == "名称") continue;
				if (key == "型番") continue;
				if (key == "PartsCode") continue;
				if (key == "PartsSubCode") continue;
				if (key == "PartsStemCode") continue;
				
				PartsDataTypes type = entity.GetPropertyType(key, true);
				if (type != PartsDataTypes.Numeric && type != PartsDataTypes.Variable) {
					continue;
				}

				string propertyName = GetPropertyName(key);
				string propertyUnit = entity.GetPropertyUnit(key);
				if (!string.IsNullOrEmpty(propertyUnit)) {
					propertyName += ("[" + propertyUnit + "]");
				}

				KeyValuePair<string, string> columnData = new KeyValuePair<string, string>(propertyName, entity.GetPropertyValue(key, true));
				columnDataList.Add(columnData);
			}

			GC.KeepAlive(this);
			return columnDataList;
		}
		
		/// <summary>
		/// Copies the SearchItem's properties in their existing order, with names and values
		/// unchanged.
		/// </summary>
		private List<KeyValuePair<string, string>> GetProperties(SearchItem searchItem) {
			List<KeyValuePair<string, string>> columnDataList = new List<KeyValuePair<string, string>>(searchItem.Properties.Count);
			foreach (var property in searchItem.Properties) {
				KeyValuePair<string, string> columnData = new KeyValuePair<string, string>(property.Name, property.Value);
				columnDataList.Add(columnData);
			}

			GC.KeepAlive(this);
			return columnDataList;
		}

		/// <summary>
		/// 部材から、部材シートが存在していた格納庫を元に、イメージを返します。
		/// </summary>
		/// <param name="entity">部材</param>
		/// <param name="index">番号</param>
		/// <returns>イメージ</returns>
		private Image GetImage(FacilityEntity entity, int index) {
			// With no parts item, the shared "NoImage" picture is returned instead of null.
			PartsItem item = entity.GetPartsItem();
			if (item == null) {
				Image image = Application.OtherImages["NoImage"];
				GC.KeepAlive(this);
				return image;
			}
			
			ImageStore imageStore = null;
			// User parts try each sheet file type in turn and move on while the sheet is missing
			// or its revision differs from the item's; the two maker types are tried only when
			// parts sharing is enabled.
			if (item.IsUserParts()) {
				PartsSheetInfo partsSheetInfo = PartsSheet.GetPartsSheetInfo(item.SheetID, PartsSheetFileTypes.UserParts);
				if (partsSheetInfo == null || partsSheetInfo.SheetRevisionID != item.SheetRevisionID) {
					// ユーザー標準シートが更新されているかチェックする。
					partsSheetInfo = PartsSheet.GetPartsSheetInfo(item.SheetID, PartsSheetFileTypes.UserCustomParts);
				}
				if (Application.SharingSettings.EnabledSharingParts) {
					if (partsSheetInfo == null || partsSheetInfo.SheetRevisionID != item.SheetRevisionID) {
						partsSheetInfo = PartsSheet.GetPartsSheetInfo(item.SheetID, PartsSheetFileTypes.MakerParts);
					}
					if (partsSheetInfo == null || partsSheetInfo.SheetRevisionID != item.SheetRevisionID) {
						// メーカー標準シートが更新されているかチェックする。
						partsSheetInfo = PartsSheet.GetPartsSheetInfo(item.SheetID, PartsSheetFileTypes.MakerCustomParts);
					}
				}

				// An image store is chosen only when the sheet found has exactly the item's
				// revision; otherwise imageStore stays null.
				if (partsSheetInfo != null && partsSheetInfo.SheetRevisionID == item.SheetRevisionID) {
					switch (partsSheetInfo.FileType) {
					case PartsSheetFileTypes.UserParts: imageStore = ImageStoreUserLocal; break;
					case PartsSheetFileTypes.UserCustomParts: imageStore = ImageStoreMakerLocal; break;
					case PartsSheetFileTypes.MakerParts: imageStore = ImageStoreUserSharing; break;
					case PartsSheetFileTypes.MakerCustomParts: imageStore = ImageStoreMakerSharing; break;
					}
				}
			}
			else {
				// System parts take their store from the language derived from the sheet ID.
				SpotPartsTreeLanguage language = PartsID.GetPartsLanguage(item.SheetID);
				imageStore = this.get_ImageStoreSystem(language);
			}

			// Unlike a missing parts item, an unresolved store returns null, so callers must
			// handle a null image.
			if (imageStore == null) {
				return null;
			}

			string imageID;
			// User part images are keyed by sheet ID alone; system part images by sheet ID, "-"
			// and folder ID.
			if (item.IsUserParts()) {
				imageID = item.SheetID;
			}
			else {
				imageID = item.SheetID + "-" + item.FolderID;
			}
			Image image_ = imageStore.Find(imageID);

			GC.KeepAlive(this);
			return image_;
		}

		/// <summary>
		/// Collects every distinct non-empty value of every page in entityProperties; when
		/// pageIndex is non-negative it must be a valid page index.
		/// </summary>
		private HashSet<string> GetBaseEntityKeyword() {
			HashSet<string> baseEntityKeywords = new HashSet<string>();

			if (pageIndex >= 0) {
				foreach (KeyValuePair<string, string> kvp in entityProperties[pageIndex]) {
					if (!string.IsNullOrEmpty(kvp.Value)) {
						baseEntityKeywords.Add(kvp.Value);
					}
				}
			}

			for (int index = 0; index < entityProperties.Count; index++) {
				if (index != pageIndex) {
					foreach (KeyValuePair<string, string> kvp in entityProperties[index]) {
						if (!string.IsNullOrEmpty(kvp.Value)) {
							baseEntityKeywords.Add(kvp.Value);
						}
					}
				}
			}

			GC.KeepAlive(this);
			return baseEntityKeywords;
		}
		
		/// <summary>
		/// Walks up from the item's parent, prepending each name, until it reaches the tree marked
		/// IsTreeDialog, which is left out. Example: dialog tree &gt; A &gt; B &gt; item gives
		/// "A\B". When the direct parent is the dialog tree the result is null.
		/// </summary>
		private static string GetPartsPath(SpotPartsTreeItem spotPartsTreeItem) {
			string partsPath = null;

			SpotPartsTree parent = spotPartsTreeItem.Parent;

			if (!parent.IsTreeDialog) {
				do {
					if (partsPath == null)
						partsPath = parent.Name;
					else
						partsPath = parent.Name + @"\" + partsPath;
					parent = parent.Parent;
				} while (!parent.IsTreeDialog);
			}
			return partsPath;
		}

		/// <summary>
		/// Parts without an IFC parts ID are keyed by FullID. IFC parts are keyed by entity type,
		/// latest entity class ID, latest type class ID, name and model, joined by the U+001F unit
		/// separator, with empty text when there is no IFC information.
		/// </summary>
		private static string GetEntityKey(FacilityEntity entity) {
			if (string.IsNullOrEmpty(entity.IFCPartsID)) {
				return entity.PartsID.FullID;
			}
			else {
				IfcInformation ifcInformation = entity.GetIfcInformation();

				return entity.EntityType
				+ "\u001F" + (ifcInformation == null ? "" : ifcInformation.EntityClassIDOfLatestVersion)
				+ "\u001F" + (ifcInformation == null ? "" : ifcInformation.TypeClassIDOfLatestVersion)
				+ "\u001F" + entity.GetPropertyValue("名称") // 名前
				+ "\u001F" + entity.GetPropertyValue("型番"); // 型番
			}
		}
		
		/// <summary>
		/// Uses the registered display name of "Parts." + key when PropertyInfos has one, otherwise
		/// the raw key.
		/// </summary>
		private static string GetPropertyName(string key) {
			string partsKey = @"Parts." + key;
			if (Application.PropertyInfos.Contains(partsKey)) {
				return Application.PropertyInfos[partsKey].Name;
			}
			else {
				return key;
			}
		}
		
		/// <summary>
		/// 指定されたパスから画像を読込む。
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <param name="animationGif">
		/// 
		///		true の場合、ファイルをメモリに読込み、そのメモリを保持したまま Image オブジェクトを作成します（Gifがアニメーションします）。
		///     
		///		false の場合、ファイルから直接 Image オブジェクトを作成します。
		///
		/// </param>
		/// <returns>読込んだ画像オブジェクト</returns>
		private static Image LoadImage(string path, bool animationGif) {
			// Read-only access with FileShare.Read lets other readers open the file at the same
			// time.
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				if (animationGif) {
					// メモリに読込み、そのメモリは画像が使用するため破棄しない。
					MemoryStream ms = new MemoryStream();
					try {
						// The memory stream is handed to the image on success, but it is disposed
						// here if decoding fails, before the exception is rethrown.
						fileStream.CopyTo(ms);
						return Image.FromStream(ms);
					}
					catch (Exception) {
						ms.Dispose();
						throw;
					}
				}
				else {
					// The copy no longer needs the stream, which is closed here, nor locks the file.
					using (Image image = Image.FromStream(fileStream)) {
						// The Bitmap is a separate copy, so disposing the decoded image and the
						// stream leaves it valid.
						return new Bitmap(image);
					}
				}
			}
		}
		
		/// <summary>
		/// Null gives default(T) (0, false or null); any other object is cast directly and throws
		/// InvalidCastException if it is not a T.
		/// </summary>
		private static T Unboxing<T>(object obj) {
			if (obj == null) return default(T);

			return (T)obj;
		}

		/// <summary>
		/// Returns false with value unchanged for null or empty text; otherwise it parses normally,
		/// then retries after converting to half-width digits with minus. A failed retry leaves
		/// value at 0.
		/// </summary>
		private static bool TryParseDouble(string s, ref double value) {
			if (String.IsNullOrEmpty(s)) {
				return false;
			}
			if (double.TryParse(s, out value)) {
				return true;
			}
			else {
				return double.TryParse(StringConvert.ToHalfNumber(s, StringConvert.NumberType.HalfWithMinus), out value);
			}
		}
		
		/// <summary>
		/// lightPanel is created once and reused, so values left from an earlier call act as
		/// defaults. Each field is restored through GetPreviousString and then written into
		/// properties as Text under the same key.
		/// </summary>
		private void SetLightDistributionData(SettingsProvider previousValues, string keyPrefix, FacilityEntity dummyEntity, PartsDatas properties) {
			string key = GetPreviousString(keyPrefix, "Lp_Key", previousValues, dummyEntity, null);

			if (lightPanel == null) {
				// 初回のみ 配光データ情報のパネルクラスをインをスタンスします。
				lightPanel = new LightDistributionDataPanel(new LightDistributionDatas(), this.Language, false);
			}
			
			// 誘導灯の配光データの抽出か残置の配光データの抽出かを識別する区分を誘導灯にセットする。
			lightPanel.EmergencyLightingPanelType = true;
			// key comes from GetPreviousString with a null default; it also selects the
			// distribution file loaded at the end of this method.
			lightPanel.UniqueKey = key;
			lightPanel.H_Name = GetPreviousString(keyPrefix, "Lp_H_Name", previousValues, dummyEntity, lightPanel.H_Name);
			lightPanel.Name1 = GetPreviousString(keyPrefix, "Lp_Name1", previousValues, dummyEntity, lightPanel.Name1);
			lightPanel.Flux1String = GetPreviousString(keyPrefix, "Lp_Flux1", previousValues, dummyEntity, lightPanel.Flux1String);
			lightPanel.N1String = GetPreviousString(keyPrefix, "Lp_N1", previousValues, dummyEntity, lightPanel.N1String);
			lightPanel.MaintString = GetPreviousString(keyPrefix, "Lp_Maint", previousValues, dummyEntity, lightPanel.MaintString);
			lightPanel.LampColorString = GetPreviousString(keyPrefix, "Lp_Lamp_Color", previousValues, dummyEntity, lightPanel.LampColorString);
			lightPanel.WatString = GetPreviousString(keyPrefix, "Lp_Wat", previousValues, dummyEntity, lightPanel.WatString);
			lightPanel.SunpoDString = GetPreviousString(keyPrefix, "Lp_Sunpo_D", previousValues, dummyEntity, lightPanel.SunpoDString);
			lightPanel.SunpoWString = GetPreviousString(keyPrefix, "Lp_Sunpo_W", previousValues, dummyEntity, lightPanel.SunpoWString);
			lightPanel.SunpoHString = GetPreviousString(keyPrefix, "Lp_Sunpo_H", previousValues, dummyEntity, lightPanel.SunpoHString);
			lightPanel.Maker = GetPreviousString(keyPrefix, "Lp_Maker", previousValues, dummyEntity, lightPanel.Maker);
			lightPanel.ProtectDataString = GetPreviousString(keyPrefix, "Lp_ProtectData", previousValues, dummyEntity, lightPanel.ProtectDataString);

			// UtilFactor may be null; it is turned into text so it can be overridden, then parsed
			// back.
			string utilFactoreText = "";
			if (lightPanel.UtilFactor != null) {
				utilFactoreText = "" + lightPanel.UtilFactor;
			}
			utilFactoreText = GetPreviousString(keyPrefix, "Lp_UtilFactor", previousValues, dummyEntity, utilFactoreText);
			lightPanel.UtilFactor = UtilizationFactor.Parse(utilFactoreText);

			string attachmentAngleString = lightPanel.AttachmentAngle + "";
			attachmentAngleString = GetPreviousString(keyPrefix, "AttachmentAngle", previousValues, dummyEntity, attachmentAngleString);
			lightPanel.AttachmentAngle = StringConvert.ToDouble(attachmentAngleString);

			properties.SetData("Lp_Key", lightPanel.UniqueKey, "", PartsDataTypes.Text);
			properties.SetData("Lp_H_Name", lightPanel.H_Name, "", PartsDataTypes.Text);
			properties.SetData("Lp_Name1", lightPanel.Name1, "", PartsDataTypes.Text);
			properties.SetData("Lp_Flux1", lightPanel.Flux1String, "", PartsDataTypes.Text);
			properties.SetData("Lp_N1", lightPanel.N1String, "", PartsDataTypes.Text);
			properties.SetData("Lp_Maint", lightPanel.MaintString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Lamp_Color", lightPanel.LampColorString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Wat", lightPanel.WatString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Sunpo_D", lightPanel.SunpoDString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Sunpo_W", lightPanel.SunpoWString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Sunpo_H", lightPanel.SunpoHString, "", PartsDataTypes.Text);
			properties.SetData("Lp_Maker", lightPanel.Maker, "", PartsDataTypes.Text);
			properties.SetData("Lp_ProtectData", lightPanel.ProtectDataString, "", PartsDataTypes.Text);
			// A null utilization factor is stored as a null string rather than as empty text.
			if (lightPanel.UtilFactor != null) {
				properties.SetData("Lp_UtilFactor", lightPanel.UtilFactor + "", "", PartsDataTypes.Text);
			}
			else {
				properties.SetData("Lp_UtilFactor", (string)null, "", PartsDataTypes.Text);
			}
			double attachmentAngle = lightPanel.AttachmentAngle;
			properties.SetData("AttachmentAngle", attachmentAngle + "", "", PartsDataTypes.Text);

			// The loaded distribution data only tells GetEmergencyLightingDiffData whether
			// emergency lighting applies when no count was saved.
			LightDistributionData lightDistributionData = lightPanel.LightDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, Application.Directories.Parts.CommonLuminousPlanner, key, this.Language);
			lightPanel.EmergencyLightingData = this.GetEmergencyLightingDiffData(previousValues, keyPrefix, dummyEntity, lightDistributionData);
			if (lightPanel.AvailableEmergencyLighting) {
				EmergencyLightingItemList emergencyLightingData = lightPanel.EmergencyLightingData;
				// Illuminance is written only when positive; every item is written as
				// "Lp_EmergencyLighting0", "Lp_EmergencyLighting1", and so on, up to Count.
				if (emergencyLightingData.Illuminance > 0) {
					float illuminance = emergencyLightingData.Illuminance;
					properties.SetData("Lp_EmergencyLighting.Illuminance", illuminance + "", "", PartsDataTypes.Text);
				}
				int count = emergencyLightingData.Count;
				properties.SetData("Lp_EmergencyLighting.Count", count + "", "", PartsDataTypes.Text);
				int i = 0;
				foreach (EmergencyLightingItem item in emergencyLightingData) {
					properties.SetData("Lp_EmergencyLighting" + i, item + "", "", PartsDataTypes.Text);

					i++;
				}
			}
			else {
				// A count of -1 marks emergency lighting as off; GetEmergencyLightingDiffData
				// turns it back into null.
				properties.SetData("Lp_EmergencyLighting.Count", "-1", "", PartsDataTypes.Text);
			}

			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Decodes the saved emergency-lighting list. "-2", the default when nothing is saved,
		/// means an empty list if data has EmergencyLighting and null otherwise. Any other negative
		/// count gives null even with an illuminance. A count of n gives up to n items, skipping
		/// those Parse rejects. Empty or non-numeric counts give the list only if a positive
		/// illuminance was read.
		/// </summary>
		private EmergencyLightingItemList GetEmergencyLightingDiffData(SettingsProvider previousValues, string keyPrefix, FacilityEntity dummyEntity, LightDistributionData data) {
			EmergencyLightingItemList itemList = new EmergencyLightingItemList();

			bool successEnabledEmergencyLight = false;
			float illuminance;
			if (float.TryParse(GetPreviousString(keyPrefix, "Lp_EmergencyLighting.Illuminance", previousValues, dummyEntity, null), out illuminance)) {
				if (illuminance > 0) {
					itemList.Illuminance = illuminance;
					successEnabledEmergencyLight = true;
				}
			}

			string countString = GetPreviousString(keyPrefix, "Lp_EmergencyLighting.Count", previousValues, dummyEntity, "-2");
			int count = 0;
			if (!string.IsNullOrEmpty(countString)) {
				if (int.TryParse(countString, out count)) {
					if (count == -2) {
						if (data != null && data.EmergencyLighting) {
							count = 0;
						}
						else {
							GC.KeepAlive(this);
							return null;
						}
					}
					else if (count < 0) {
						GC.KeepAlive(this);
						return null;
					}

					// Example: count "3" with entry 1 unparsable yields a two-item list.
					for (int index = 0; index < count; index++) {
						EmergencyLightingItem item = EmergencyLightingItem.Parse(GetPreviousString(keyPrefix, "Lp_EmergencyLighting" + index, previousValues, dummyEntity, null));
						if (item != null) {
							itemList.Add(item);
						}
					}

					GC.KeepAlive(this);
					return itemList;
				}
			}
			GC.KeepAlive(this);
			if (successEnabledEmergencyLight) {
				return itemList;
			}
			else {
				return null;
			}
		}
		
		/// <summary>
		/// Two-level fallback: the setting saved under keyPrefix + key wins, then the dummy
		/// entity's property, then defaultValue.
		/// </summary>
		private string GetPreviousString(string keyPrefix, string key, SettingsProvider previousValues, FacilityEntity dummyEntity, string defaultValue) {
			string tempValue = dummyEntity.GetPropertyValue(key, defaultValue);
			string propertyValue = previousValues.GetString(keyPrefix + key, tempValue);
			
			GC.KeepAlive(this);
			return propertyValue;
		}
		
		/// <summary>
		/// 以前に入力した、検索文字列、列条件を履歴に記憶します。
		/// </summary>
		private void UpdateHistories() {
			// 検索文字列を記憶
			string keyword = keywordValueBox.Value;
			// Move-to-front history: an existing equal keyword is removed first, then the oldest
			// entry is dropped if 20 remain, so the list never exceeds 20.
			if (!string.IsNullOrEmpty(keyword)) {
				for (int index = 0; index < searchHistories.Count; index++) {
					if (searchHistories[index].Keyword == keyword) {
						searchHistories.RemoveAt(index);
						break;
					}
				}
				if (searchHistories.Count >= 20) {
					searchHistories.RemoveAt(20 - 1);
				}
				var searchHistory = new SearchHistory();
				searchHistory.Keyword = keyword;
				// Each history entry also stores the current grid conditions, so choosing it can
				// restore them.
				searchHistory.SearchConditions = GetConditions();
				searchHistories.Insert(0, searchHistory);

				// The keyword box list is rebuilt so its order matches the history.
				keywordValueBox.Items.Clear();
				keywordValueBox.Items.AddRange(searchHistories.ToArray());
			}

			// 列条件を記憶
			for (int index = 0; index < conditionDataGridView.RowCount; index++) {
				// Column 0 holds condition names and column 1 their values. Rows are processed top
				// to bottom, so the last row's texts end up at the front of both lists, each
				// capped at 20.
				string name = conditionDataGridView[0, index].Value as string;
				// 空文字列もしくは null，"*" は履歴に含めない。
				if (!string.IsNullOrEmpty(name) && name != @"*") {
					conditionNameHistories.Remove(name);
					if (conditionNameHistories.Count >= 20) {
						conditionNameHistories.RemoveAt(20 - 1);
					}
					conditionNameHistories.Insert(0, name);
				}
				
				string value = conditionDataGridView[1, index].Value as string;
				// 空文字列もしくは null を履歴に含めない。
				if (!string.IsNullOrEmpty(value)) {
					conditionValueHistories.Remove(value);
					if (conditionValueHistories.Count >= 20) {
						conditionValueHistories.RemoveAt(20 - 1);
					}
					conditionValueHistories.Insert(0, value);
				}
			}

			// A snapshot for replacing is kept only when at least one page of properties exists;
			// it may hold an empty keyword.
			if (entityProperties != null && entityProperties.Count >= 1) {
				SearchHistory search = new SearchHistory();
				searchHistoryByReplace = search;
				search.Keyword = keyword;
				searchHistoryByReplace.SearchConditions = this.GetConditions();
				// Distinct removes duplicate group keys and keeps their first-occurrence order.
				aggregateGroupKeysByReplace = entityAggregateGroupKeys.Distinct().ToList();
			}

			GC.KeepAlive(this);
		}
		#endregion
	}
}
