/*
 * Holds an ordered list of RoomSpecificationSetting items, each identified by its Classification,
 * and persists them through a SettingsProvider. Save writes a version, a count and each item under
 * "RoomSpecificationSetting.i". Load clears the list and reads items 0..count-1 back, and Read and
 * Write wrap the same pair around a temporary SettingsProvider. Copy, Clone and DownConvertTo2025
 * rebuild the list from new items filled by RoomSpecificationSetting.Copy, so the result shares no
 * item instances with its source. AddDefSetting appends two built-in settings and writes a
 * matching column layout into a separate provider.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	[System.Reflection.DefaultMember("Item")]
	public class RoomSpecificationSettings : List<RoomSpecificationSetting>
	{
		private const int Version = 1;

		public RoomSpecificationSettings()
		{
		}

		/// <summary>
		/// Returns false only for a null provider. Items whose own Load fails are skipped, so the
		/// list can be shorter than the stored count, with later items shifting down.
		/// </summary>
		public bool Load(SettingsProvider settings)
		{
			if(settings == null) return false;

			this.Clear();

			int count = 0;
			settings.GetValue("RoomSpecificationSettingsCount", ref count);

			int i;
			for(i = 0; i < count; i++)
			{
				var s = new RoomSpecificationSetting();
				if(s.Load("RoomSpecificationSetting." + i, settings))
				{
					this.Add(s);
				}
			}

			return true;
		}

		/// <summary>
		/// Items are written at indices 0..Count-1. Keys from an earlier, longer save are not
		/// removed, but Load never reads past the new count.
		/// </summary>
		public bool Save(SettingsProvider settings)
		{
			if(settings == null) return false;

			settings.SetValue("RoomSpecificationSettingsVersion", Version);

			int count = this.Count;
			settings.SetValue("RoomSpecificationSettingsCount", count);

			int i = 0;
			foreach(var item in this)
			{
				item.Save("RoomSpecificationSetting." + i, settings);
				i++;
			}

			return true;
		}

		/// <summary>
		/// Read fills a fresh provider from the reader and then loads from it. Write is the mirror
		/// image: it saves first and writes afterwards.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			var settings = new SettingsProvider();
			settings.Read(reader, key);

			Load(settings);
		}

		public void Write(DictionaryWriter writer, string key)
		{
			SettingsProvider settings = new SettingsProvider();
			Save(settings);
			settings.Write(writer, key);
		}

		public RoomSpecificationSettings Clone()
		{
			var clone = new RoomSpecificationSettings();
			clone.Copy(this);
			return clone;
		}

		public void Copy(RoomSpecificationSettings source)
		{
			this.Clear();

			foreach(var sourceItem in source)
			{
				RoomSpecificationSetting newItem = new RoomSpecificationSetting();
				newItem.Copy(sourceItem);
				this.Add(newItem);
			}
		}

		/// <summary>
		/// The comparison is order-sensitive, so the same settings in another order are not equal.
		/// Each pair is compared with RoomSpecificationSetting.Equals.
		/// </summary>
		public bool Equals(RoomSpecificationSettings source)
		{
			if(this.Count != source.Count) return false;

			for(int i = 0; i < this.Count; i++)
			{
				if(!this[i].Equals(source[i])) return false;
			}

			return true;
		}

		/// <summary>
		/// Appends rather than replaces. Calling it twice gives two settings with each
		/// classification, and GetSetting and IndexOf then find only the first.
		/// </summary>
		public void AddDefSetting(SettingsProvider databaseSettings)
		{
			RoomSpecificationSetting setting;
			#region エアバランスシート
			setting = new RoomSpecificationSetting();
			setting.Classification = "エアバランス";
			setting.EnableEquipment = false;
			setting.AutoCollectEquipment = false;

			setting.AddRoomItem(new RoomSpecificationRoomGroupItem("グループ"));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("フロア名", RoomSpecificationRoomPropertyType.Floor));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋名", RoomSpecificationRoomPropertyType.RoomName));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("容積[m³]", RoomSpecificationRoomPropertyType.RoomVolume));
			setting.AddRoomItem(new RoomSpecificationRoomTextItem("系統"));
			setting.AddRoomItem(new RoomSpecificationRoomTextItem("空調-機器番号"));
			{
				var item = new RoomSpecificationRoomTextItem("空調-SA[m³/h]");
				item.AggregateType = RoomSpecificationAggregateType.Sum;
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("空調-RA[m³/h]");
				item.AggregateType = RoomSpecificationAggregateType.Sum;
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("空調-OA[m³/h]");
				item.AggregateType = RoomSpecificationAggregateType.Sum;
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("換気-OA-機器番号");
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("換気-OA[m³/h]");
				item.AggregateType = RoomSpecificationAggregateType.Sum;
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("換気-EA-機器番号");
				setting.AddRoomItem(item);
			}
			{
				var item = new RoomSpecificationRoomTextItem("換気-EA[m³/h]");
				item.AggregateType = RoomSpecificationAggregateType.Sum;
				setting.AddRoomItem(item);
			}

			this.Add(setting);

			// エアバランスシートの書き込み
			{
				// Writes thirteen panel slots, 0..12, each with a Check flag and a Title taken
				// from the room items added above. The RoomItemList indices rely on the
				// AddRoomItem order. Slots 2..9 take items 3..10, the room name (item 2) goes to
				// slot 10, and slots 11 and 12 take items 12 and 11. Reordering the AddRoomItem
				// calls changes which title lands in which slot.
				var baseKey = "RoomSpecificationTextCreateContentPanel.Bulk.Settings." + "エアバランス" + ".";
				databaseSettings.SetValue(baseKey + "Count", setting.Count);

				// グループ
				databaseSettings.SetValue(baseKey + "0.Check", false);
				var title = setting.RoomItemList[0].Title;
				databaseSettings.SetValue(baseKey + "0.Title", title);

				// フロア名
				databaseSettings.SetValue(baseKey + "1.Check", false);
				title = setting.RoomItemList[1].Title;
				databaseSettings.SetValue(baseKey + "1.Title", title);

				// 容積[m³]
				databaseSettings.SetValue(baseKey + "2.Check", false);
				title = setting.RoomItemList[3].Title;
				databaseSettings.SetValue(baseKey + "2.Title", title);

				// 系統
				databaseSettings.SetValue(baseKey + "3.Check", false);
				title = setting.RoomItemList[4].Title;
				databaseSettings.SetValue(baseKey + "3.Title", title);

				// 空調-機器番号
				databaseSettings.SetValue(baseKey + "4.Check", true);
				title = setting.RoomItemList[5].Title;
				databaseSettings.SetValue(baseKey + "4.Title", title);

				// 空調-SA[m³/h]
				databaseSettings.SetValue(baseKey + "5.Check", false);
				title = setting.RoomItemList[6].Title;
				databaseSettings.SetValue(baseKey + "5.Title", title);

				// 空調-RA[m³/h]
				databaseSettings.SetValue(baseKey + "6.Check", false);
				title = setting.RoomItemList[7].Title;
				databaseSettings.SetValue(baseKey + "6.Title", title);

				// 空調-OA[m³/h]
				databaseSettings.SetValue(baseKey + "7.Check", true);
				title = setting.RoomItemList[8].Title;
				databaseSettings.SetValue(baseKey + "7.Title", title);

				// 換気-OA-機器番号
				databaseSettings.SetValue(baseKey + "8.Check", true);
				title = setting.RoomItemList[9].Title;
				databaseSettings.SetValue(baseKey + "8.Title", title);

				// 換気-OA[m³/h]
				databaseSettings.SetValue(baseKey + "9.Check", true);
				title = setting.RoomItemList[10].Title;
				databaseSettings.SetValue(baseKey + "9.Title", title);

				// 部屋名
				databaseSettings.SetValue(baseKey + "10.Check", true);
				title = setting.RoomItemList[2].Title;
				databaseSettings.SetValue(baseKey + "10.Title", title);

				// Only slot 10, the room name, gets a Rectangle flag.
				var rectangleKey = $"{baseKey}10.Rectangle";
				databaseSettings.SetValue(rectangleKey, true);

				// 換気-EA[m³/h]
				rectangleKey = $"{baseKey}11.Check";
				databaseSettings.SetValue(rectangleKey, true);
				title = setting.RoomItemList[12].Title;
				databaseSettings.SetValue(baseKey + "11.Title", title);

				// 換気-EA-機器番号
				databaseSettings.SetValue(baseKey + "12.Check", true);
				title = setting.RoomItemList[11].Title;
				databaseSettings.SetValue(baseKey + "12.Title", title);
			}
			#endregion

			#region 機械室器具表
			setting = new RoomSpecificationSetting();
			setting.Classification = "機器器具一覧";
			setting.EnableEquipment = true;
			setting.AutoCollectEquipment = true;

			setting.AddRoomItem(new RoomSpecificationRoomGroupItem("グループ"));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("フロア名", RoomSpecificationRoomPropertyType.Floor));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋名", RoomSpecificationRoomPropertyType.RoomName));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋の天井高さ", RoomSpecificationRoomPropertyType.RoomHeight));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋の面積", RoomSpecificationRoomPropertyType.RoomArea));
			setting.AddRoomItem(new RoomSpecificationRoomPropertyItem("部屋の体積", RoomSpecificationRoomPropertyType.RoomVolume));

			setting.AddEquipmentItem(new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsCode) { Title = "機器番号" });
			setting.AddEquipmentItem(new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsNo) { Title = "型番" });
			setting.AddEquipmentItem(new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsName) { Title = "名称" });
			setting.AddEquipmentItem(new RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType.PartsCount) { Title = "台数" });

			// The equipment target comes from a fresh RoomSpecificationEquipmentTarget filled by
			// its AddDefSetting, then copied into the setting's own EquipmentTarget.
			var newTarget = new RoomSpecificationEquipmentTarget();
			newTarget.AddDefSetting();
			setting.EquipmentTarget.Copy(newTarget);

			this.Add(setting);
			#endregion
		}

		/// <summary>
		/// 分類名でソートする
		/// </summary>
		public bool SortByClassification(string[] classificationNamesOrder)
		{
			// The new order is built first and only then replaces the contents, so a missing name
			// returns false and leaves the list untouched. For example, [A,B,C] with order
			// ["C","A"] becomes [C,A]: B is dropped, and a name listed twice adds the same
			// instance twice.
			var newList = new List<RoomSpecificationSetting>();

			for(int i = 0; i < classificationNamesOrder.Length; ++i)
			{
				var classname = classificationNamesOrder[i];
				RoomSpecificationSetting setting = this.GetSetting(classname);

				if(setting == null) return false;

				newList.Add(setting);
			}

			this.Clear();
			this.AddRange(newList);

			return true;
		}

		public string[] GetAllClassifications()
		{
			var result = new List<string>();
			foreach(var setting in this)
			{
				result.Add(setting.Classification);
			}
			var ret = result.ToArray();
			GC.KeepAlive(this);
			return ret;
		}

		public RoomSpecificationSetting GetSetting(string classification)
		{
			// Returns the first setting whose Classification matches exactly. Null or empty input
			// and no match both give null.
			if(string.IsNullOrEmpty(classification)) return null;

			foreach(var setting in this)
			{
				if(setting.Classification == classification) return setting;
			}

			return null;
		}

		public int IndexOf(string classification)
		{
			// This is the position counterpart of GetSetting: it returns the first match, or -1
			// for null, empty or unknown input.
			if(string.IsNullOrEmpty(classification)) return -1;

			for(int i = 0; i < this.Count; i++)
			{
				if(this[i].Classification == classification) return i;
			}

			return -1;
		}

		/// <summary>
		/// 設定を2025向けに変換する
		/// </summary>
		public void DownConvertTo2025()
		{
			// Each existing item is converted in place before it is copied, and Copy then swaps in
			// the copies. References that callers held to old items see the conversion, but those
			// items are no longer in the list.
			RoomSpecificationSettings converted = new RoomSpecificationSettings();
			foreach(RoomSpecificationSetting setting in this)
			{
				setting.DownConvertTo2025();

				var newSetting = new RoomSpecificationSetting();
				newSetting.Copy(setting);
				converted.Add(newSetting);
			}

			this.Copy(converted);
		}
	}
}
