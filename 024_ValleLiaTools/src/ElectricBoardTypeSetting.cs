/*
 * Keeps a list of electric board types, each an ElectricBoardTypeSettingTypeInfo with primary and
 * secondary item columns, plus a fixed root type that lives outside that list. New types take
 * sequential ids from nextTypeId. MergeWithOtherTypeList imports types from another setting by
 * name: it adds unknown names, and for a known name it overwrites in place, adds under a numbered
 * name, or skips, depending on ImportTypes. Persistence writes SettingsProvider keys Version,
 * NextTypeId, TypeCount and TypeInfo{i}., and the Stream and file methods wrap that same key
 * layout; Load_Old reads an older layout instead.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
	[Serializable]
	public class ElectricBoardTypeSetting
	{
		/// <summary>
		/// The root type always carries this id, far above the ids handed out from 100 upward, so
		/// TryGetTypeInfo(uint) can resolve it without a clash in ordinary use.
		/// </summary>
		public const uint RootBoardTypeId = 1000000u;
		/// <summary>
		/// Save and Write stamp this version; Load refuses data whose stored version is higher.
		/// </summary>
		public const int CurrentVersion = 4;

		/// <summary>
		/// Only user types go here; the root type is never added, so TypeNames, IndexOf and
		/// ContainsType do not see it.
		/// </summary>
		private List<ElectricBoardTypeSettingTypeInfo> typeList;
		/// <summary>
		/// Next id to give a new type; each add method uses it and then increments it, and nothing
		/// here decrements it, so removed ids are not handed out again.
		/// </summary>
		private uint nextTypeId;

		/// <summary>
		/// Built once per instance in the constructor and not touched by Copy or any load path, so
		/// every instance has the same six root columns.
		/// </summary>
		private ElectricBoardTypeSettingTypeInfo rootTypeInfo;

		public ElectricBoardTypeSetting()
		{
			// Same starting value that Load(SettingsProvider) falls back to when NextTypeId is
			// absent.
			nextTypeId = 100u;

			typeList = new List<ElectricBoardTypeSettingTypeInfo>();

			ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();
			rootTypeInfo = info;
			
			info.TypeName = "rootType";
			
			rootTypeInfo.AddSecondaryItemInfo("幹線No.", ElectricBoardTypeSettingSecondaryItemType.MainLineNumber);
			rootTypeInfo.AddSecondaryItemInfo("負荷名称", ElectricBoardTypeSettingSecondaryItemType.LoadName);
			rootTypeInfo.AddSecondaryItemInfo("kVA", ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kVA);
			rootTypeInfo.AddSecondaryItemInfo("kW", ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_kW);
			rootTypeInfo.AddSecondaryItemInfo("kA (定格)", ElectricBoardTypeSettingSecondaryItemType.OpeRatedCurrentAllSum_kA);
			rootTypeInfo.AddSecondaryItemInfo("kA (最大)", ElectricBoardTypeSettingSecondaryItemType.OpeMaxCurrentAllSum_kA);

			rootTypeInfo.TypeId = RootBoardTypeId;
		}



		/// <summary>
		/// Returns the live list, not a copy; note that Load and Read replace this list object, so
		/// a reference taken earlier goes stale after them.
		/// </summary>
		public List<ElectricBoardTypeSettingTypeInfo> TypeList
		{
			get { return this.typeList; }
		}

		public uint NextTypeId
		{
			get { return this.nextTypeId; }
			set { this.nextTypeId = value; }
		}

		/// <summary>
		/// Builds a fresh list on every call, so callers inside loops pay a full scan each time,
		/// and names added meanwhile are seen.
		/// </summary>
		public List<String> TypeNames
		{
			get
			{
				List<String> typeNameList = new List<String>();
				foreach (ElectricBoardTypeSettingTypeInfo info in this.typeList)
				{
					typeNameList.Add(info.TypeName);
				}
				return typeNameList;
			}
		}

		/// <summary>
		/// Only OverWrite and AddNewName change anything for an existing name during a merge; any
		/// other value leaves that type alone.
		/// </summary>
		public enum ImportTypes
		{
			OverWrite,
			AddNewName,
			NotAdd,
			// 呼び出し側が使う項目
			Multimatchcase = 3,
		}

		/// <summary>
		/// Deep copies each type through its own Copy, so the two settings share no type objects; a
		/// null argument leaves this instance unchanged.
		/// </summary>
		public void Copy(ElectricBoardTypeSetting boardTypeSetting)
		{
			if (boardTypeSetting != null)
			{
				this.nextTypeId = boardTypeSetting.nextTypeId;

				this.typeList.Clear();
				foreach (ElectricBoardTypeSettingTypeInfo item in boardTypeSetting.typeList)
				{
					ElectricBoardTypeSettingTypeInfo newInfo = new ElectricBoardTypeSettingTypeInfo();
					newInfo.Copy(item);
					this.typeList.Add(newInfo);
				}
			}
		}

		/// <summary>
		/// The new instance builds its own root type in the constructor, then takes over this list
		/// and nextTypeId through Copy.
		/// </summary>
		public ElectricBoardTypeSetting Clone()
		{
			ElectricBoardTypeSetting info = new ElectricBoardTypeSetting();
			info.Copy(this);

			return info;
		}

		/// <summary>
		/// Any TypeId already set on typeinfo is overwritten. Example: with nextTypeId at 100,
		/// three calls assign 100, 101 and 102 and leave 103.
		/// </summary>
		public void AddTypeInfo(ElectricBoardTypeSettingTypeInfo typeinfo)
		{
			typeinfo.TypeId = this.nextTypeId;
			this.nextTypeId++;

			this.typeList.Add(typeinfo);
		}

		/// <summary>
		/// Inserts at index rather than appending; List.Insert throws when index is below 0 or
		/// above Count.
		/// </summary>
		public void AddTypeInfo(int index, String name)
		{
			ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();
			info.TypeName = name;
			info.TypeId = this.nextTypeId;
			this.nextTypeId++;

			this.typeList.Insert(index, info);
		}

		public void AddTypeInfo(String name)
		{
			ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();
			info.TypeName = name;
			info.TypeId = this.nextTypeId;
			this.nextTypeId++;

			this.typeList.Add(info);
		}

		/// <summary>
		/// Builds the default type with nine fixed secondary columns, the same set Load_Old gives
		/// every old type before its free columns.
		/// </summary>
		public void AddUnsetTypeInfo()
		{
			ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();
			info.TypeName = "タイプ未設定";
			info.TypeId = this.nextTypeId;
			this.nextTypeId++;

			info.AddSecondaryItemInfo("種類", ElectricBoardTypeSettingSecondaryItemType.CircuitType);
			info.AddSecondaryItemInfo("回路番号", ElectricBoardTypeSettingSecondaryItemType.CircuitNumber);
			info.AddSecondaryItemInfo("添字", ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey);
			info.AddSecondaryItemInfo("負荷名称", ElectricBoardTypeSettingSecondaryItemType.LoadName);
			info.AddSecondaryItemInfo("電圧[V]", ElectricBoardTypeSettingSecondaryItemType.Voltage);
			info.AddSecondaryItemInfo("相", ElectricBoardTypeSettingSecondaryItemType.Phase);
			info.AddSecondaryItemInfo("負荷容量[VA]", ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA);
			info.AddSecondaryItemInfo("台数", ElectricBoardTypeSettingSecondaryItemType.PartCount);
			info.AddSecondaryItemInfo("負荷容量[VA] (個別)", ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA);

			this.typeList.Add(info);
		}

		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType)
		{
			MergeWithOtherTypeList(setting, importType, null, null, null);
		}

		/// <summary>
		/// The TypeIds gathered here are looked up by name in the source setting, and they filter
		/// the source list by its own TypeId.
		/// typeNames must not be null, or the foreach throws.
		/// </summary>
		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType, IEnumerable<string> typeNames, Dictionary<string, string> mappedTypeNames)
		{
			// Holds TypeIds of the source setting, not of this one, matching the filter in the
			// five-argument overload.
			List<uint> mergeTypes = new List<uint>();
			ElectricBoardTypeSettingTypeInfo info = null;
			foreach (string name in typeNames)
			{
				info = null;
				// Names not found in the source are dropped; if setting is null, mergeTypes stays
				// empty and the later merge then imports nothing.
				if (setting != null && setting.TryGetTypeInfo(name, ref info))
				{
					mergeTypes.Add(info.TypeId);
				}
			}

			MergeWithOtherTypeList(setting, importType, mergeTypes, null, mappedTypeNames);
		}

		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType, List<uint> notUpdateTypes)
		{
			MergeWithOtherTypeList(setting, importType, null, notUpdateTypes, null);
		}

		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType, Dictionary<string, string> mappedTypeNames)
		{
			MergeWithOtherTypeList(setting, importType, null, null, mappedTypeNames);
		}

		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType, List<uint> notUpdateTypes, Dictionary<string, string> mappedTypeNames)
		{
			MergeWithOtherTypeList(setting, importType, null, notUpdateTypes, mappedTypeNames);
		}

		/// <summary>
		/// Central merge. mergeTypes, when given, limits which source types are considered by
		/// source TypeId; notUpdateTypes protects types of this setting by their own TypeId from
		/// OverWrite; mappedTypeNames, when given, receives each rename made by AddNewName.
		/// </summary>
		public void MergeWithOtherTypeList(ElectricBoardTypeSetting setting, ImportTypes importType, List<uint> mergeTypes, List<uint> notUpdateTypes, Dictionary<string, string> mappedTypeNames)
		{
			ElectricBoardTypeSettingTypeInfo type;
			ElectricBoardTypeSettingTypeInfo newType;
			ElectricBoardTypeSettingTypeInfo oldType;

			if ((setting != null) && (setting.typeList != null))
			{
				for (int typeIndex = 0; typeIndex < setting.typeList.Count; typeIndex++)
				{
					type = setting.typeList[typeIndex];

					if ((mergeTypes != null) && !mergeTypes.Contains(type.TypeId)) continue;
				
					// TypeNames is rebuilt per pass, so a type added earlier in this same loop
					// counts as existing for later source types with the same name.
					if (!this.TypeNames.Contains(type.TypeName))
					{
						// Only titles and item types are copied; the Add calls give the new items
						// their own ids, and AddTypeInfo gives the type a new TypeId.
						newType = new ElectricBoardTypeSettingTypeInfo();
						newType.TypeName = type.TypeName;
							

						for (int pi = 0; pi < type.PrimaryItemList.Count; pi++)
						{
							string title = type.PrimaryItemList[pi].ItemTitle;
							newType.AddPrimaryItemInfo(title);
						}

						for (int si = 0; si < type.SecondaryItemList.Count; si++)
						{
							string title = type.SecondaryItemList[si].ItemTitle;
							ElectricBoardTypeSettingSecondaryItemType itemType = type.SecondaryItemList[si].ItemType;
							newType.AddSecondaryItemInfo(title, itemType);
						}

						this.AddTypeInfo(newType);
					}
					else
					{
						// Replaces the existing type at its current list index, so order and
						// TypeId are kept while the columns follow the source.
						if (importType == Tools.ElectricBoardTypeSetting.ImportTypes.OverWrite)
						{
							oldType = null;
							this.TryGetTypeInfo(type.TypeName, ref oldType);
							if (notUpdateTypes == null || !notUpdateTypes.Contains(oldType.TypeId))
							{
								ElectricBoardTypeSettingTypeInfo mergedTypeInfo = this.GetMergedTypeInfo_OverWrite(oldType, type);
								int index = typeList.IndexOf(oldType);
								typeList[index] = mergedTypeInfo;
							}

						}
						else if (importType == Tools.ElectricBoardTypeSetting.ImportTypes.AddNewName)
						{
							string typeName = type.TypeName;
							// Tries "Name(2)", "Name(3)" and so on. Example: with A and A(2)
							// already present, a source type A is added as A(3) and
							// mappedTypeNames["A"] becomes "A(3)".
							for (int i = 2; this.TypeNames.Contains(typeName); i++)
							{
								typeName = type.TypeName + "(" + i + ")";
							}

							// Only actual renames are recorded; a name that was free keeps no
							// entry.
							if (mappedTypeNames != null && type.TypeName != typeName)
							{
								mappedTypeNames[type.TypeName] = typeName;
							}

							newType = new ElectricBoardTypeSettingTypeInfo();
							newType.TypeName = typeName;
							

							for (int pi = 0; pi < type.PrimaryItemList.Count; pi++)
							{
								string title = type.PrimaryItemList[pi].ItemTitle;
								newType.AddPrimaryItemInfo(title);
							}

							for (int si = 0; si < type.SecondaryItemList.Count; si++)
							{
								string title = type.SecondaryItemList[si].ItemTitle;
								ElectricBoardTypeSettingSecondaryItemType itemType = type.SecondaryItemList[si].ItemType;
								newType.AddSecondaryItemInfo(title, itemType);
							}

							this.AddTypeInfo(newType);
						}
					}
				}
			}
		}


		/// <summary>
		/// Returns a new type that keeps the old name, TypeId and next item ids, takes its columns
		/// and their order from type, and reuses old item ids where a column can be matched, so
		/// data keyed by those ids keeps pointing at the right column. oldTypeInfo itself is not
		/// changed.
		/// </summary>
		public ElectricBoardTypeSettingTypeInfo GetMergedTypeInfo_OverWrite(ElectricBoardTypeSettingTypeInfo oldTypeInfo, ElectricBoardTypeSettingTypeInfo type)
		{
			ElectricBoardTypeSettingTypeInfo newType;
			ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo = null;
			ElectricBoardTypeSettingSecondaryItemType secondaryItemType;
			String secondaryItemName;
			uint secondaryItemID =0;
			List<uint> usedSecondaryItemIDs;

			uint primaryItemID =0;
			ElectricBoardTypeSettingPrimaryItemInfo primaryItemInfo = null;
			String primaryItemValue;
			ElectricBoardTypeSettingSecondaryItemInfo secondaryItemInfo2 = null;
			List<uint> usedPrimaryItemIDs;


			
			newType = new ElectricBoardTypeSettingTypeInfo();
			newType.TypeName = oldTypeInfo.TypeName;
			newType.TypeId = oldTypeInfo.TypeId;
			newType.NextPrimaryItemId = oldTypeInfo.NextPrimaryItemId;
			newType.NextSecondaryItemId = oldTypeInfo.NextSecondaryItemId;

			for (int pi = 0; pi < type.PrimaryItemList.Count; pi++)
			{
				primaryItemValue = type.PrimaryItemList[pi].ItemTitle;

				// Ids already placed in newType are handed to the lookup, so one old id can't be
				// given to two columns in the new type.
				usedPrimaryItemIDs = newType.GetUsedPrimaryItemIDs();
				// Matches by title; if no old item fits, a new id comes from newType's counter,
				// which starts from the old NextPrimaryItemId so it does not collide with old ids.
				if (oldTypeInfo.TryGetPrimaryItemID(primaryItemValue, ref primaryItemID, usedPrimaryItemIDs))
				{
					primaryItemInfo = null;
					if (oldTypeInfo.TryGetPrimaryItemInfo(primaryItemID, ref primaryItemInfo))
					{
						newType.AddPrimaryItemInfo(primaryItemValue, primaryItemID);
					}
					else
					{
						newType.AddPrimaryItemInfo(primaryItemValue);
					}
					
				}
				else
				{
					newType.AddPrimaryItemInfo(primaryItemValue);
				}

			}
						

			for (int si = 0; si < type.SecondaryItemList.Count; si++)
			{
				secondaryItemName = type.SecondaryItemList[si].ItemTitle;
				secondaryItemType = type.SecondaryItemList[si].ItemType;

				usedSecondaryItemIDs = newType.GetUsedSecondaryItemIDs();
				// A nonzero item type is matched by type alone, whatever the title, and keeps the
				// old id if that id is still unused in newType.
				if (secondaryItemType !=0)
				{
					secondaryItemInfo = null;
					if (oldTypeInfo.TryGetSecondaryItemInfo(secondaryItemType, ref secondaryItemInfo)
						&& !usedSecondaryItemIDs.Contains(secondaryItemInfo.ItemId))
					{
						newType.AddSecondaryItemInfo(secondaryItemName,secondaryItemType, secondaryItemInfo.ItemId);
					}
					else
					{
						newType.AddSecondaryItemInfo(secondaryItemName, secondaryItemType);
					}

				}
				else
				{
					// Item type zero is handled as a free column: matched by title, and the old id
					// is reused only if that old item is itself Free.
					if (oldTypeInfo.TryGetSecondaryItemID(secondaryItemName, ref secondaryItemID, usedSecondaryItemIDs))
					{
						secondaryItemInfo2 = null;
						if (oldTypeInfo.TryGetSecondaryItemInfo(secondaryItemID, ref secondaryItemInfo2) && secondaryItemInfo2.ItemType == ElectricBoardTypeSettingSecondaryItemType.Free)
						{
							newType.AddSecondaryItemInfo(secondaryItemName, ElectricBoardTypeSettingSecondaryItemType.Free, secondaryItemID);
						}
						else
						{
							newType.AddSecondaryItemInfo(secondaryItemName, ElectricBoardTypeSettingSecondaryItemType.Free);
						}
					}
					else
					{
						newType.AddSecondaryItemInfo(secondaryItemName, ElectricBoardTypeSettingSecondaryItemType.Free);
					}
				}
				


			}

			return newType;
		}






		/// <summary>
		/// The removed type's id stays consumed, because nextTypeId is not lowered.
		/// </summary>
		public void RemoveAt(int index)
		{
			this.typeList.RemoveAt(index);
		}

		/// <summary>
		/// Returns the first match by name or -1; the root type is not searched.
		/// </summary>
		public int IndexOf(String typeName)
		{
			for (int i = 0; i < typeList.Count; i++)
			{
				if (typeList[i].TypeName == typeName) return i;
			}
			return -1;
		}

		public int IndexOf(ElectricBoardTypeSettingTypeInfo typeInfo)
		{
			return typeList.IndexOf(typeInfo);
		}

		public void ClearTypes()
		{
			typeList.Clear();
		}

		/// <summary>
		/// Checks the root type first, so a lookup for its name returns the root even though it is
		/// not in typeList. On false, typeInfo is left as the caller passed it.
		/// </summary>
		public bool TryGetTypeInfo(String typeName, ref ElectricBoardTypeSettingTypeInfo typeInfo)
		{
			if (this.rootTypeInfo.TypeName == typeName)
			{
				typeInfo = this.rootTypeInfo;
				return true;
			}

			foreach (ElectricBoardTypeSettingTypeInfo info in typeList)
			{
				if (info.TypeName == typeName)
				{
					typeInfo = info;
					return true;
				}
			}
			
			return false;
		}

		public bool TryGetTypeInfo(uint typeId, ref ElectricBoardTypeSettingTypeInfo typeInfo)
		{
			if (this.rootTypeInfo.TypeId == typeId)
			{
				typeInfo = this.rootTypeInfo;
				return true;
			}

			foreach (ElectricBoardTypeSettingTypeInfo info in typeList)
			{
				if (info.TypeId == typeId)
				{
					typeInfo = info;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike TryGetTypeInfo(uint), this does not check the root type, so the root id reports
		/// false.
		/// </summary>
		public bool ContainsType(uint typeId)
		{
			foreach (ElectricBoardTypeSettingTypeInfo info in typeList)
			{
				if (info.TypeId == typeId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 設定をファイルから読み込む
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool Load(String filename)
		{
			// Any exception while opening or reading is caught and reported as false; the finally
			// block closes the stream on every path, and a second Close is harmless.
			FileStream fs = null;
			bool ret = false;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

				bool read = this.Read(fs);

				fs.Close();
				ret = read;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			return ret;
		}

		public bool Load(SettingsProvider settingsProvider, String key)
		{
			// Seeded with CurrentVersion before the lookup, so a missing Version key is read as
			// the current version.
			int savedVersion = CurrentVersion;
			settingsProvider.GetValue(key + "Version", ref savedVersion);

			// Rejected before anything is cleared, so a newer file leaves the current types
			// untouched.
			if (savedVersion > CurrentVersion)
			{
				return false;
			}

			// This clears the old list object, which any outside holder of TypeList still sees,
			// before typeList is pointed at a new list.
			typeList.Clear();

			List<ElectricBoardTypeSettingTypeInfo> newTypeList = new List<ElectricBoardTypeSettingTypeInfo>();

			uint nexttypeid = 100;
			settingsProvider.GetValue(key + "NextTypeId", ref nexttypeid);
			this.nextTypeId = nexttypeid;

			int count = 0;
			settingsProvider.GetValue(key + "TypeCount", ref count);

			for (int i = 0; i < count; i++)
			{
				String typeInfoKey = key + "TypeInfo" + i + ".";
				ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();

				// The stored version is passed down so each type can read older key layouts.
				info.Load(settingsProvider, typeInfoKey, savedVersion);
				newTypeList.Add(info);
			}

			typeList = newTypeList;

			return true;
		}

		public bool Load_Old(SettingsProvider settingsProvider, String key)
		{
			int version1 = 0;
			settingsProvider.GetValue(key + "Version", ref version1);
			// Only versions 0 and 1 are read here; newer data is left to Load.
			if (version1 >= 2)
			{
				return false;
			}
			
			// typeList must be empty here, because typeList[typeIndex] below relies on each
			// AddTypeInfo append landing at index typeIndex.
			typeList.Clear();


			int typeCount = 0;
			settingsProvider.GetValue(key + "TypeCount", ref typeCount);
			int version = version1;


			for (int typeIndex = 0; typeIndex < typeCount; typeIndex++)
			{
				string typeInfoKey = key + "Type." + typeIndex + ".";

				string typeName = "";
				settingsProvider.GetValue(typeInfoKey + "Name", ref typeName);
				// The type gets a new id from nextTypeId, which this path does not read from
				// storage.
				AddTypeInfo(typeName);

				//type initialize
				String itemName;
				ElectricBoardTypeSettingSecondaryItemType itemType;

				itemName = "種類";
				itemType = ElectricBoardTypeSettingSecondaryItemType.CircuitType;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "回路番号";
				itemType = ElectricBoardTypeSettingSecondaryItemType.CircuitNumber;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "添字";
				itemType = ElectricBoardTypeSettingSecondaryItemType.CircuitNumberSubscriptKey;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "負荷名称";
				itemType = ElectricBoardTypeSettingSecondaryItemType.LoadName;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "電圧[V]";
				itemType = ElectricBoardTypeSettingSecondaryItemType.Voltage;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "相";
				itemType = ElectricBoardTypeSettingSecondaryItemType.Phase;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "負荷容量[VA]";
				itemType = ElectricBoardTypeSettingSecondaryItemType.LoadCapacityAllSum_VA;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "台数";
				itemType = ElectricBoardTypeSettingSecondaryItemType.PartCount;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				itemName = "負荷容量[VA] (個別)";
				itemType = ElectricBoardTypeSettingSecondaryItemType.LoadCapacityIndividual_VA;
				typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				int colCount = 0;
				settingsProvider.GetValue(typeInfoKey + "Count", ref colCount);

				for (int colIndex = 0; colIndex < colCount; colIndex++)
				{
					string colName = "";
					string colKey = typeInfoKey + "ColumnName" + ".";
					settingsProvider.GetValue(colKey + colIndex, ref colName);

					@itemName = colName;
					// A single stored column name is replaced, but only in version 0 data, for
					// column 1 of the type with this exact name.
					if (version == 0 && colIndex == 1 && typeName == "配電盤" && itemName == "設置線")
						itemName = "接地線";
					itemType = ElectricBoardTypeSettingSecondaryItemType.Free;
					typeList[typeIndex].AddSecondaryItemInfo(itemName, itemType);

				}
			}

			return true;
		}


		/// <summary>
		/// 設定をファイルに書き込む
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool Save(String filename)
		{
			FileStream fs = null;
			bool ret = false;

			try
			{
				// FileMode.Create truncates an existing file, so a failure partway through can
				// leave it incomplete.
				fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
				this.Write(fs);

				fs.Close();
				ret = true;
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// Writes the key layout that Load(SettingsProvider) reads: Version, NextTypeId, TypeCount,
		/// then each type under TypeInfo{i}.
		/// </summary>
		public bool Save(SettingsProvider settingsProvider, String key)
		{
			settingsProvider.SetValue<int>(key + "Version", CurrentVersion);

			uint nextid = this.nextTypeId;
			settingsProvider.SetValue<uint>(key + "NextTypeId", nextid);

			int count = this.typeList.Count;
			settingsProvider.SetValue<int>(key + "TypeCount", count);

			for (int i = 0; i < this.typeList.Count; i++)
			{
				String typeInfoKey = key + "TypeInfo" + i + ".";
				typeList[i].Save(settingsProvider, typeInfoKey);
			}

			return true;
		}


		public bool Read(DictionaryReader reader, String key)
		{
			// The version is read but not used below, and no version check is made before the list
			// is replaced.
			int version = 0;
			reader.ReadInt32(key + "Version", ref version);

			typeList.Clear();

			List<ElectricBoardTypeSettingTypeInfo> newTypeList = new List<ElectricBoardTypeSettingTypeInfo>();

			// Defaults to 0 here, unlike Load, which defaults to 100.
			uint nexttypeid = 0;
			reader.ReadUInt32(key + "NextTypeId", ref nexttypeid);
			this.nextTypeId = nexttypeid;

			int count = 0;
			reader.ReadInt32(key + "TypeCount", ref count);

			for (int i = 0; i < count; i++)
			{
				String typeInfoKey = key + "TypeInfo" + i + ".";
				ElectricBoardTypeSettingTypeInfo info = new ElectricBoardTypeSettingTypeInfo();

				info.Read(reader, typeInfoKey);
				newTypeList.Add(info);
			}

			typeList = newTypeList;

			return true;
		}

		/// <summary>
		/// Reads the whole stream into a SettingsProvider first, then loads with an empty key
		/// prefix, so this and Write(Stream) share one layout.
		/// </summary>
		public bool Read(Stream stream)
		{
			SettingsProvider settings = new SettingsProvider();
			settings.Read(stream);

			return this.Load(settings, "");
		}

		public bool Write(DictionaryWriter writer, String key)
		{
			writer.WriteInt32(key + "Version", CurrentVersion);

			uint nextid = this.nextTypeId;
			writer.WriteUInt32(key + "NextTypeId", nextid);

			List<ElectricBoardTypeSettingTypeInfo> list = this.typeList;
			// The count key is prefixed with key just like the other keys, matching what
			// Read(DictionaryReader) expects.
			string countKey = "TypeCount";
			writer.WriteInt32(key + countKey, list.Count);

			for (int i = 0; i < this.typeList.Count; i++)
			{
				String typeInfoKey = key + "TypeInfo" + i + ".";
				typeList[i].Write(writer, typeInfoKey);
			}

			return true;
		}

		/// <summary>
		/// The return value comes from Save, which always returns true.
		/// </summary>
		public bool Write(Stream stream)
		{
			SettingsProvider settings = new SettingsProvider();
			bool ret = this.Save(settings, "");
			settings.Write(stream);

			return ret;
		}

		/// <summary>
		/// Forwards to each listed type's method of the same name; the root type is not included.
		/// </summary>
		public void RevisePrimaryItemIDsFor2024Alpha()
		{
			foreach (var info in typeList)
			{
				info.RevisePrimaryItemIDsFor2024Alpha();
			}
		}
	}
}
