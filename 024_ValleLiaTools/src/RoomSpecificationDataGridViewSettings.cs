using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// Class to manage the settings of RoomSpecificationDataGridView.
	/// </summary>
	public class RoomSpecificationDataGridViewSettings : Dictionary<string, RoomSpecificationDataGridViewSetting>
	{
		/// <summary>
		/// Initialize this class.
		/// </summary>
		public RoomSpecificationDataGridViewSettings() { }

		/// <summary>
		/// Read the setting data.
		/// </summary>
		/// <param name="settings">Setting provider pointer.</param>
		/// <returns>true = is seccess. Others, is failure.</returns>
		public bool Load(SettingsProvider settings)
		{
			if (settings == null)
			{
				return false;
			}
			string key = null;

			// とりあえず削除しておく
			this.Clear();

			int count = 0;
			// Each grid view setting is stored under "RoomSpecificationDataGridViewSetting.{i}",
			// and its grid tag is kept in ".Key".
			settings.GetValue("RoomSpecificationDataGridViewSettingCount", ref count);
			for (int i = 0; i < count; ++i)
			{
				key = "";
				string key_key = "RoomSpecificationDataGridViewSetting." + i + ".Key";
				settings.GetValue(key_key, ref key);
				string gridViewTag = key;

				RoomSpecificationDataGridViewSetting temp = new RoomSpecificationDataGridViewSetting();
				// The child Load always returns true, so every index is added; a duplicate or
				// missing tag overwrites the earlier entry.
				if (temp.Load("RoomSpecificationDataGridViewSetting." + i, settings))
				{
					// 読み込みが出来た場合に保存しておく
					this[gridViewTag] = temp;
				}
			}

			return true;
		}	// public bool Load(SettingsProvider settings)

		/// <summary>
		/// Write to setting data.
		/// </summary>
		/// <param name="settings">Setting provider pointer.</param>
		/// <returns>true = is seccess. Others, is failure.</returns>
		public bool Save(SettingsProvider settings)
		{
			if (settings == null)
			{
				return false;
			}

			int count = this.Count;
			settings.SetValue("RoomSpecificationDataGridViewSettingCount", count);
			{
				// スタート地点をゼロに設定しておく（最初だけ常に０を利用）
				int i = 0;
				foreach (string key in this.Keys)
				{
					string key_key = "RoomSpecificationDataGridViewSetting." + i + ".Key";
					settings.SetValue(key_key, key);
					// Key and settings share index i, so Load pairs each tag with its own
					// sub-settings.
					this[key].Save("RoomSpecificationDataGridViewSetting." + i, settings);
					++i;
				}
			}

			return true;
		}	// public bool Save(SettingsProvider settings)

		/// <summary>
		/// Clone to this class instance.
		/// </summary>
		/// <returns>Cloned class instance.</returns>
		public RoomSpecificationDataGridViewSettings Clone()
		{
			RoomSpecificationDataGridViewSettings clone = new RoomSpecificationDataGridViewSettings();

			clone.Copy(this);

			return clone;
		}	// public RoomSpecificationDataGridViewSettings Clone()
		
		/// <summary>
		/// Copy to clone the member.
		/// </summary>
		/// <param name="source">Copy source instance.</param>
		public void Copy(RoomSpecificationDataGridViewSettings source)
		{
			this.Clear();
			foreach (string key in source.Keys)
			{
				// Shallow: both collections share the same setting objects, so editing a copied
				// entry changes the source as well. Clone does not isolate them.
				this[key] = source[key];
			}
		}	// public void Copy(RoomSpecificationDataGridViewSettings source)

		/// <summary>
		/// Equals this values.
		/// </summary>
		/// <param name="source">This vectors agains by source.</param>
		/// <returns></returns>
		public bool Equals(RoomSpecificationDataGridViewSettings source)
		{
			// 件数が違ってたら即返し
			if (this.Count != source.Count)
			{
				return false;
			}

			foreach (string key1 in source.Keys)
			{
				if (!this.ContainsKey(key1))
				{
					return false;
				}
				else
				{
					// Compared with the setting's own Equals, so widths, sort keys and flags must
					// all match.
					if (!this[key1].Equals(source[key1]))
					{
						return false;
					}
				}
			}

			return true;
		}	// public bool Equals(RoomSpecificationDataGridViewSettings source)
	}	// public class RoomSpecificationDataGridViewSettings : Dictionary<string, RoomSpecificationDataGridViewSetting>
}	// namespace ValleLia.Tools
