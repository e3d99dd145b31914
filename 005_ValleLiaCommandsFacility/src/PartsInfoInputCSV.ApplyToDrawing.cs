using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	// The half of PartsInfoInputCSV that applies the read blocks to the drawing, and the records
	// of the blocks the file holds twice.
	public partial class PartsInfoInputCSV : Command
	{
		public partial class OverlapItems
		{
			/// <summary>
			/// Records a 機器番号 block that the list already holds (LoadCsv calls this before the
			/// block of that code is stored, and DataList keeps the first one).
			/// </summary>
			public void AddItem(DataList list, string code)
			{
				if (list == null || string.IsNullOrEmpty(code) || !list.ContainsKey(code)) return;
				Add(new OverlapItem { Code = code, SubCode = null });
			}

			/// <summary>
			/// Records a 枝番号 block that the code's block already holds (its rows are added to
			/// the first one).
			/// </summary>
			public void AddItem(DataItems items, string code, string subCode)
			{
				if (items == null || string.IsNullOrEmpty(subCode) || !items.ContainsKey(subCode)) return;
				Add(new OverlapItem { Code = code, SubCode = subCode });
			}
		}

		private const string NoSubCode = "nullptr";

		/// <summary>
		/// Writes the read part information into every equipment of this drawing whose 機器番号
		/// has a block: the rows of its 枝番号, or of the block's rows before any 枝番号. The 名称
		/// row is written only with isPartsName, the 型番 row only with isPartsNo; with isUpdate
		/// properties the equipment already has are overwritten, otherwise only missing ones are
		/// added; with isClear the equipment's hyperlinks are replaced by the file's, otherwise the
		/// file's are added. Blocks that match no equipment go to notFoundPartsNo as
		/// "機器番号\t枝番号"; fixCount counts the equipment written.
		/// </summary>
		private void SetPartsInfo(DataList list, bool isPartsName, bool isPartsNo, bool isClear, bool isUpdate, List<string> notFoundPartsNo, ref int fixCount)
		{
			var used = new HashSet<string>();
			foreach (DbEntity dbEntity in Database.get_Entities(typeof(FacilityEntity)))
			{
				var entity = dbEntity as FacilityEntity;
				if (entity == null || string.IsNullOrEmpty(entity.PartsCode)) continue;
				DataItems items;
				if (!list.TryGetValue(entity.PartsCode, out items)) continue;

				string subCode = string.IsNullOrEmpty(entity.PartsSubCode) ? NoSubCode : entity.PartsSubCode;
				DataSubItems subItems;
				if (!items.TryGetValue(subCode, out subItems))
				{
					subCode = NoSubCode;
					if (!items.TryGetValue(subCode, out subItems)) continue;
				}
				used.Add(entity.PartsCode + "\t" + subCode);

				DataSet data = GetDataSet(subItems, isPartsName, isPartsNo);
				foreach (string key in data.Properties.Keys)
				{
					string current = null;
					if (!isUpdate && entity.TryGetPropertyValue(key, ref current)) continue;
					PartsData partsData = data.Properties.GetData(key);
					if (partsData == null) continue;
					if (string.IsNullOrEmpty(partsData.Unit))
					{
						entity.SetPropertyValue(key, partsData.Value, false);
					}
					else
					{
						entity.SetPropertyValue(key, partsData.Value, partsData.Unit, PartsDataTypes.Private);
					}
				}
				if (isClear || data.Links.Count > 0)
				{
					HyperLinks links = isClear ? new HyperLinks() : (entity.GetHyperLinks() ?? new HyperLinks());
					foreach (HyperLink link in data.Links)
					{
						links.Add(link.Clone());
					}
					entity.SetHyperLinks(links);
				}
				fixCount++;
			}

			foreach (var code in list)
			{
				foreach (string subCode in code.Value.Keys)
				{
					if (used.Contains(code.Key + "\t" + subCode)) continue;
					notFoundPartsNo.Add(code.Key + "\t" + (subCode == NoSubCode ? "" : subCode));
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The properties and hyperlinks of one block. A column "name[unit]" is the property name
		/// with its unit; a ハイパーリンクの名称 row and the ハイパーリンクのアドレス row after it make
		/// one hyperlink.
		/// </summary>
		private DataSet GetDataSet(DataSubItems subItems, bool isPartsName, bool isPartsNo)
		{
			var data = new DataSet();
			HyperLink link = null;
			foreach (DataItem item in subItems)
			{
				string name = item.Name;
				if (string.IsNullOrEmpty(name) || IsPartsCode(name) || IsPartsSubCode(name)) continue;
				if (name == "ハイパーリンクの名称")
				{
					link = new HyperLink();
					link.Name = item.Value;
					continue;
				}
				if (name == "ハイパーリンクのアドレス")
				{
					if (link == null)
					{
						link = new HyperLink();
						link.Name = item.Value;
					}
					link.Path = item.Value;
					data.Links.Add(link);
					link = null;
					continue;
				}
				if (IsPartsName(name) && !isPartsName) continue;
				if (IsPartsModel(name) && !isPartsNo) continue;

				string unit = "";
				int open = name.LastIndexOf('[');
				if (open > 0 && name.EndsWith("]"))
				{
					unit = name.Substring(open + 1, name.Length - open - 2);
					name = name.Substring(0, open);
				}
				data.Properties.SetData(name, item.Value, unit, PartsDataTypes.Private);
			}
			return data;
		}
	}
}
