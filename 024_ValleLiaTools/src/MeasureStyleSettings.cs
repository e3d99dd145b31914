/*
 * Keeps an ordered list of dimension style settings identified by StyleName, with generation of
 * unused names, reordering, merging by name, and persistence through a SettingsProvider. Load
 * reads a saved list, or a default list when the saved count is negative. Each loaded entry goes
 * through SetSetting, so duplicate names collapse into one entry. Save always writes under the
 * non-default prefix, so once a saved count is found the default list is not read.
 */
using System;
using System.Collections.Generic;
namespace ValleLia.Tools
{
	/// <summary>寸法スタイル設定</summary>
	public class MeasureStyleSettings
	{
		List<MeasureStyleSetting> list;

		public MeasureStyleSettings()
		{
			this.list = new List<MeasureStyleSetting>();
		}

		#region プロパティ

		public int Count
		{
			get
			{
				int count = this.list.Count;
				return count;
			}
		}

		public MeasureStyleSetting this[int index]
		{
			get
			{
				MeasureStyleSetting setting = this.list[index];
				return setting;
			}
		}

		#endregion

		/// <summary>スタイル名を作成する</summary>
		/// <param name="baseName">ベースとする名前</param>
		/// <returns>付与する新しいスタイル名</returns>
		public string GetNewName(string baseName)
		{
			int i;
			string addMark;

			if (string.IsNullOrEmpty(baseName))
			{
				baseName = "";
				addMark = "新規スタイル";
			}
			else
			{
				addMark = "コピー";
			}

			i = 0;
			var currentNames = this.GetNames();

			string name;
			// Tries the label alone, then the label with "(1)", "(2)" and so on, each followed by
			// baseName, until the name is unused. Example: baseName "A" with "コピーA" taken gives
			// "コピー(1)A"; an empty baseName gives "新規スタイル", then "新規スタイル(1)".
			do
			{
				name = addMark;
				if (0 < i)
				{
					name += "(" + i + ")";
				}
				name += baseName;
				++i;
			} while (currentNames.Contains(name));

			return name;
		}

		/// <summary>既存のスタイル名をすべて取得する</summary>
		/// <returns>スタイル名が格納された文字列コレクション</returns>
		public System.Collections.Specialized.StringCollection GetNames()
		{
			var names = new System.Collections.Specialized.StringCollection();

			foreach (MeasureStyleSetting setting in this.list)
			{
				names.Add(setting.StyleName);
			}

			return names;
		}

		/// <summary>寸法スタイル設定を取得する</summary>
		/// <param name="copy">複製元の寸法スタイル設定</param>
		/// <returns>作成された寸法スタイルの設定</returns>
		public MeasureStyleSetting CreateSetting(MeasureStyleSetting copy)
		{
			// A null copy yields defaults with a generated new-style name. Otherwise the copy's
			// values are taken and its name gets the copy label, so the result never matches a
			// name already in the list.
			MeasureStyleSetting setting;
			if (copy == null)
			{
				setting = new MeasureStyleSetting();
			}
			else
			{
				setting = new MeasureStyleSetting();
				setting.Copy(copy);
			}

			setting.StyleName = GetNewName(setting.StyleName);
			return setting;
		}

		/// <summary>寸法スタイルの設定を削除する</summary>
		/// <param name="index">削除する設定のインデックス</param>
		public void RemoveAt(int index)
		{
			// Negative indexes are ignored; an index at or beyond Count still reaches
			// List.RemoveAt and throws there.
			if (0 <= index)
			{
				this.list.RemoveAt(index);
			}
		}

		/// <summary>寸法スタイルの設定を一つ繰り上げる</summary>
		/// <param name="index">繰り上げる設定のインデックス</param>
		public void SetIndexUp(int index)
		{
			// Index 0 is ignored, because the first entry cannot move up.
			if (0 < index)
			{
				var setting = this.list[index];
				this.list.RemoveAt(index);
				this.list.Insert(index - 1, setting);
			}
		}

		/// <summary>寸法スタイルの設定を一つ繰り下げる</summary>
		/// <param name="index">繰り下げる設定のインデックス</param>
		public void SetIndexDown(int index)
		{
			// The last index is ignored, because insertIndex would fall outside the list.
			int insertIndex = index + 1;
			if (insertIndex < this.Count)
			{
				var setting = this.list[index];
				this.list.RemoveAt(index);
				this.list.Insert(insertIndex, setting);
			}
		}

		/// <summary>指定したスタイル名の設定があるかを判定する</summary>
		/// <param name="name">判定するスタイル名</param>
		/// <returns>指定したスタイルの設定があるならtrue</returns>
		public bool ContainsName(string name)
		{
			foreach (MeasureStyleSetting current in this.list)
			{
				if (name == current.StyleName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>寸法スタイルの設定を更新する</summary>
		/// <param name="setSetting">設定する内容</param>
		public void SetSetting(MeasureStyleSetting setSetting)
		{
			// setIndex ends at the last entry with the same name that is a different object, or at
			// setSetting itself when it alone holds the name; currentIndex is setSetting's own
			// position by reference. Outcomes: an unknown name is appended; a name held by another
			// entry, with setSetting absent, is copied into that entry, which keeps its identity;
			// if setSetting is present and another entry shares its name, that other entry is
			// removed; otherwise nothing changes.
			int setIndex = -1;
			int currentIndex = -1;
			for (int i = 0; (i < this.list.Count); ++i)
			{
				var current = this.list[i];

				if (setSetting.StyleName == current.StyleName)
				{
					if ((setIndex == -1) || (setSetting != current))
					{
						setIndex = i;
					}
				}

				if (setSetting == current)
				{
					currentIndex = i;
				}
			}

			if (setIndex == -1)
			{
				if (currentIndex == -1)
				{
					this.list.Add(setSetting);
				}
			}
			else
			{
				if (setIndex != currentIndex)
				{
					if (currentIndex == -1)
					{
						this.list[setIndex].Copy(setSetting);
					}
					else
					{
						this.list.RemoveAt(setIndex);
					}
				}
			}
		}

		#region データ辞書アクセス
		public void Load(SettingsProvider settingsProvider)
		{
			// Clearing first means the list is rebuilt from the provider rather than merged with
			// the entries already held.
			this.list.Clear();

			string keyPrefix = "MeasureStyleSettings";

			int defaultCount = -1;
			settingsProvider.GetValue(keyPrefix + ".Count", ref defaultCount);

			int count = defaultCount;
			// A negative count, including the -1 seed if GetValue leaves it unchanged, switches to
			// the default prefix. That count is seeded with 0, so an absent default list loads
			// nothing.
			if (defaultCount < 0)
			{
				keyPrefix = "Default.MeasureStyleSettings";
				int resourceCount = 0;
				settingsProvider.GetValue(keyPrefix + ".Count", ref resourceCount);
				count = resourceCount;
			}

			for (int i = 0; (i < count); ++i)
			{
				var setting = new MeasureStyleSetting();
				setting.Load(keyPrefix + "." + i + ".", settingsProvider);
				// Entries without a name are skipped. Each entry is a new object, so SetSetting
				// either appends it or copies it into an earlier entry with the same name.
				if (!string.IsNullOrEmpty(setting.StyleName))
				{
					this.SetSetting(setting);
				}
			}
		}

		/// <summary>
		/// Writes the count first, then each entry under "MeasureStyleSettings.0.", ".1." and so
		/// on, matching the prefixes Load builds; entries beyond the count are not read back.
		/// </summary>
		public void Save(SettingsProvider settingsProvider)
		{
			int count = this.Count;
			settingsProvider.SetValue("MeasureStyleSettings" + ".Count", count);
			for (int i = 0; (i < count); ++i)
			{
				var setting = this.list[i];
				setting.Save("MeasureStyleSettings" + "." + i + ".", settingsProvider);
			}
		}
		#endregion

		/// <summary>
		/// Shares the source's setting objects instead of cloning them, so edits made through one
		/// collection show in the other, while the two lists can still be reordered independently.
		/// </summary>
		public void Copy(MeasureStyleSettings sourceSettings)
		{
			this.list.Clear();
			foreach (MeasureStyleSetting moduleData in sourceSettings.list)
			{
				this.list.Add(moduleData);
			}
		}
	}
}
