/*
 * Keeps a list of sleeve-hole rules, each tied to a beam depth, plus one default rule for beams
 * the list does not cover. GetSleeveMaxDiameter sorts the list with
 * BeamPenetrationSleeveSettingComparer and applies the first entry whose depth is at least the
 * requested beam height, falling back to the default rule. Read and Write store the default under
 * key + ".Default." and each entry under key + "." + index + ".". Read, Add and Copy sort the list
 * after changing it.
 */
using System.Collections;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	/// <summary>
	///  梁貫通スリーブ 孔径 区間パラメータ　コレクションを保持します。
	/// </summary>
	public class BeamPenetrationSleeveSettings
	{
		/// <summary>
		/// The public field and the SleeveSettings property expose the same list. Edits made
		/// through either one skip the duplicate check and sorting that Add performs.
		/// </summary>
		public List<BeamPenetrationSleeveSetting> sleeveSettings;

		/// <summary>
		/// Created in the constructor and changed only in place by SetDefaultSetting, Copy and
		/// Read, so references to it handed out earlier stay current.
		/// </summary>
		public BeamPenetrationSleeveSetting defalutSetting;

		/// <summary>
		/// BeamPenetrationSleeveSettings クラスのインスタンスを初期化します。
		/// </summary>
		public BeamPenetrationSleeveSettings()
		{
			sleeveSettings = new List<BeamPenetrationSleeveSetting>();
			defalutSetting = new BeamPenetrationSleeveSetting();
		}

		/// <summary>
		///通常設定項目の表示文字を取得します。言語依存
		/// </summary>
		public string DefaultSettingText
		{
			get
			{
				// The default row's label is one string when the list is empty and another once
				// the list has any entries.
				string txt = "すべて";
				if (sleeveSettings.Count > 0)
				{
					txt = "それ以上";
				}
				return txt;

			}

		}

		/// <summary>
		/// 梁成のリストを取得します
		/// </summary>
		public List<BeamPenetrationSleeveSetting> SleeveSettings
		{
			get
			{
				return sleeveSettings;
			}

		}

		/// <summary>
		/// 通常の設定 BeamPenetrationSleeveParameter を取得します。
		/// </summary>
		public BeamPenetrationSleeveSetting DefaultSetting
		{
			get
			{
				return defalutSetting;
			}
		}

		/// <summary>
		/// 指定した梁成の設定を返します。
		/// </summary>
		/// <param name="value">梁成</param>
		/// <returns>設定のインスタンス</returns>
		public BeamPenetrationSleeveSetting this[double depth]
		{
			get
			{
				// Matches BeamDepthSize exactly as a double and returns the first match in list
				// order, or null when there is none.
				foreach (BeamPenetrationSleeveSetting sleeveSetting in sleeveSettings)
				{
					if (sleeveSetting.BeamDepthSize == depth)
					{
						return sleeveSetting;
					}
				}
				return null;
			}
			// 同じ梁せいの設定を置き換え、無ければ加える
			set
			{
				// Replaces the first entry with the same depth or appends, without sorting. The
				// given object is stored as is, and its own BeamDepthSize is not checked against
				// depth.
				int index = sleeveSettings.FindIndex(s => s.BeamDepthSize == depth);
				if (index >= 0) sleeveSettings[index] = value;
				else sleeveSettings.Add(value);
			}
		}

		/// <summary>
		/// BeamPenetrationSleeveSetting のリストとしてコレクションを返します
		/// </summary>
		/// <returns>IEnumerator</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return sleeveSettings.GetEnumerator();
		}

		/// <summary>
		/// リストインスタンス に　BeamHeightParameter の新規インスタンスを追加します
		/// </summary>
		/// <param name="beamHeight">梁成</param>
		/// <param name="enabledRatio">梁成に対する孔径の割合を有効にする</param>
		/// <param name="ratioValue">梁成に対する孔径の割合</param>
		/// <param name="enabledNumeric">直値で孔径を指定</param>
		/// <param name="numericValue">直値</param>
		public void Add(
			double beamHeight,
			bool enabledRatio,
			double ratioValue,
			bool enabledNumeric,
			double numericValue
			)
		{
			// A depth already in the list is ignored. A disabled ratio is stored as 1.0 and a
			// disabled numeric value as 0.0, whatever values were passed.
			if (!Contains(beamHeight))
			{


				BeamPenetrationSleeveSetting newItem = new BeamPenetrationSleeveSetting();
				newItem.BeamDepthSize = beamHeight;
				newItem.EnabledRatio = enabledRatio;
				if (enabledRatio)
				{
					newItem.RatioValue = ratioValue;
				}
				else
				{
					newItem.RatioValue = 1.0;
				}
				newItem.EnabledNumeric = enabledNumeric;
				if (enabledNumeric)
				{
					newItem.NumericValue = numericValue;
				}
				else
				{
					newItem.NumericValue = 0.0;
				}
				Add(newItem);
			}
		}

		/// <summary>
		/// リストインスタンス に　BeamPenetrationSleeveSetting のインスタンスを追加します
		/// </summary>
		public void Add(BeamPenetrationSleeveSetting setting)
		{
			if (sleeveSettings != null)
			{
				double beamHeight = setting.BeamDepthSize;
				// Only depth 0 is refused as a repeat here; any other setting is appended and the
				// list is re-sorted.
				if (beamHeight == 0 && Contains(beamHeight))
				{
					return;
				}
				sleeveSettings.Add(setting);
				Sort();
			}
		}

		/// <summary>
		/// リストインスタンス から　指定したデータインスタンスを削除します。
		/// </summary>
		/// <param name="beamHeightSize">梁成</param>
		public void Remove(double beamHeightSize)
		{
			// Removes only the first entry with that depth; nothing happens when the depth is not
			// found.
			int index = IndexOf(beamHeightSize);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		/// <summary>
		/// リストインスタンス から　指定したデータインスタンスを削除します。
		/// </summary>
		/// <param name="setting">削除する設定</param>
		public void Remove(BeamPenetrationSleeveSetting setting)
		{
			// Matches by depth rather than by reference, so the entry removed is the first one
			// with that depth, which need not be this object.
			double beamHeightSize = setting.BeamDepthSize;
			int index = IndexOf(beamHeightSize);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		/// <summary>
		/// リストインスタンス から　指定したインデックスのデータインスタンスを削除します。
		/// </summary>
		/// <param name="index">インデックス</param>
		public void RemoveAt(int index)
		{
			// Out-of-range indexes, including the -1 that IndexOf returns, are ignored.
			if (index >= 0 && index < sleeveSettings.Count)
			{
				sleeveSettings.RemoveAt(index);
			}
		}

		/// <summary>
		/// リストインスタンス から　指定した梁成のインデックスを取得します。
		/// </summary>
		/// <param name="beamHeightSize">梁成</param>
		/// <returns>インデックス</returns>
		public int IndexOf(double beamHeightSize)
		{

			for (int index = 0; index < sleeveSettings.Count; ++index)
			{
				if (sleeveSettings[index].BeamDepthSize == beamHeightSize)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// 通常の設定を更新します
		/// </summary>
		/// <param name="enabledRatio">梁成に対する孔径の割合を有効にする</param>
		/// <param name="ratioValue">梁成に対する孔径の割合</param>
		/// <param name="enabledNumeric">直値で孔径を指定</param>
		/// <param name="numericValue">直値</param>
		public void SetDefaultSetting(
			bool enabledRatio,
			double ratioValue,
			bool enabledNumeric,
			double numericValue)
		{

			// Ratio and numeric values are stored as given, unlike Add, which replaces disabled
			// values with 1.0 and 0.0.
			defalutSetting.EnabledRatio = enabledRatio;
			defalutSetting.RatioValue = ratioValue;
			defalutSetting.EnabledNumeric = enabledNumeric;
			defalutSetting.NumericValue = numericValue;
		}

		/// <summary>
		/// 通常の設定を更新します
		/// </summary>
		/// <param name="setting">コピー元の設定</param>
		public void SetDefaultSetting(BeamPenetrationSleeveSetting setting)
		{
			// Values are copied into the existing default object, so the argument itself is not
			// kept.
			defalutSetting.Copy(setting);
		}


		/// <summary>
		/// Each local starts with a default and is passed by ref, and whatever it holds after the
		/// call is assigned. Entries are added directly without Add's depth checks, then sorted
		/// once at the end.
		/// </summary>
		public void Read(SettingsProvider reader, string key)
		{
			//------------------------------------------
			//【1】通常の設定を取得します。
			//------------------------------------------
			bool enabledRatio = false;
			reader.GetValue(key + ".Default.EnabledRatio", ref enabledRatio);
			defalutSetting.EnabledRatio = enabledRatio;
			double ratioValue = 0;
			reader.GetValue(key + ".Default.RatioValue", ref ratioValue);
			defalutSetting.RatioValue = ratioValue;
			bool enabledNumeric = false;
			reader.GetValue(key + ".Default.EnabledNumeric", ref enabledNumeric);
			defalutSetting.EnabledNumeric = enabledNumeric;
			double numericValue = 0;
			reader.GetValue(key + ".Default.NumericValue", ref numericValue);
			defalutSetting.NumericValue = numericValue;

			//------------------------------------------
			//【2】梁成による区間設定を取得します。
			//------------------------------------------
			sleeveSettings.Clear();
			int count = 0;
			reader.GetValue(key + ".Count", ref count);
			for (int index = 0; index < count; ++index)
			{
				BeamPenetrationSleeveSetting item = new BeamPenetrationSleeveSetting();
				double beamDepthSize = 0;
				reader.GetValue(key + "." + index + ".BeamDepthSize", ref beamDepthSize);
				item.BeamDepthSize = beamDepthSize;
				bool itemEnabledRatio = false;
				reader.GetValue(key + "." + index + ".EnabledRatio", ref itemEnabledRatio);
				item.EnabledRatio = itemEnabledRatio;
				double itemRatioValue = 0;
				reader.GetValue(key + "." + index + ".RatioValue", ref itemRatioValue);
				item.RatioValue = itemRatioValue;
				bool itemEnabledNumeric = false;
				reader.GetValue(key + "." + index + ".EnabledNumeric", ref itemEnabledNumeric);
				item.EnabledNumeric = itemEnabledNumeric;
				double itemNumericValue = 0;
				reader.GetValue(key + "." + index + ".NumericValue", ref itemNumericValue);
				item.NumericValue = itemNumericValue;
				sleeveSettings.Add(item);
			}
			Sort();
		}

		public void Write(SettingsProvider writer, string key)
		{
			//------------------------------------------
			//【1】通常の設定を更新します。
			//------------------------------------------
			bool enabledRatio = defalutSetting.EnabledRatio;
			writer.SetValue(key + ".Default.EnabledRatio", enabledRatio);
			double ratioValue = defalutSetting.RatioValue;
			writer.SetValue(key + ".Default.RatioValue", ratioValue);
			bool enabledNumeric = defalutSetting.EnabledNumeric;
			writer.SetValue(key + ".Default.EnabledNumeric", enabledNumeric);
			double numericValue = defalutSetting.NumericValue;
			writer.SetValue(key + ".Default.NumericValue", numericValue);

			//------------------------------------------
			//【2】孔径梁成による区間設定
			//------------------------------------------
			int count = sleeveSettings.Count;
			// Entries are written in their current list order with consecutive indexes from 0,
			// matching the count that Read uses to visit them.
			writer.SetValue(key + ".Count", count);
			int index = 0;
			foreach (BeamPenetrationSleeveSetting item in sleeveSettings)
			{
				double beamDepthSize = item.BeamDepthSize;
				writer.SetValue(key + "." + index + ".BeamDepthSize", beamDepthSize);
				bool itemEnabledRatio = item.EnabledRatio;
				writer.SetValue(key + "." + index + ".EnabledRatio", itemEnabledRatio);
				double itemRatioValue = item.RatioValue;
				writer.SetValue(key + "." + index + ".RatioValue", itemRatioValue);
				bool itemEnabledNumeric = item.EnabledNumeric;
				writer.SetValue(key + "." + index + ".EnabledNumeric", itemEnabledNumeric);
				double itemNumericValue = item.NumericValue;
				writer.SetValue(key + "." + index + ".NumericValue", itemNumericValue);
				++index;
			}

		}

		/// <summary>
		/// copy
		/// </summary>
		public void Copy(BeamPenetrationSleeveSettings settings)
		{
			// The default's values are copied, but the list receives the source's own setting
			// objects, so both collections share those items afterwards.
			defalutSetting.Copy(settings.defalutSetting);
			sleeveSettings.Clear();
			foreach (BeamPenetrationSleeveSetting srcItem in settings.sleeveSettings)
			{
				sleeveSettings.Add(srcItem);
			}
			Sort();
		}

		/// <summary>
		/// 梁成を含んでいるか判定します
		/// </summary>
		/// <returns>含んでいたら true</returns>
		public bool Contains(double value)
		{
			foreach (BeamPenetrationSleeveSetting parameter in sleeveSettings)
			{
				if (parameter.BeamDepthSize == value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 並び替えを行います
		/// </summary>
		public void Sort()
		{
			BeamPenetrationSleeveSettingComparer comparer = new BeamPenetrationSleeveSettingComparer();
			sleeveSettings.Sort(comparer);
		}

		/// <summary>
		/// 梁成のリストを返します
		/// </summary>
		public List<double> GetBeamDepthSizeList()
		{

			List<double> returnList = new List<double>();
			foreach (BeamPenetrationSleeveSetting parameter in sleeveSettings)
			{
				returnList.Add(parameter.BeamDepthSize);
			}
			return returnList;
		}

		/// <summary>
		/// 指定梁サイズの最大孔径を取得します。
		/// </summary>
		/// <param name="beamHeight"></param>
		/// <returns></returns>
		public double GetSleeveMaxDiameter(double beamHeight)
		{
			if (sleeveSettings != null && sleeveSettings.Count > 0)
			{
				// Sorting on every call keeps the lookup in the comparer's order even after direct
				// list edits or indexer sets. For example, with entries of depth 600 and 900 in
				// that order and beamHeight 700, the 600 entry is skipped and the 900 entry's rule
				// is applied to 700. A beamHeight above every depth falls through to the default.
				Sort();
				foreach (BeamPenetrationSleeveSetting setting in sleeveSettings)
				{
					if (setting.BeamDepthSize >= beamHeight)
					{
						return setting.GetSleeveMaxDiameter(beamHeight);
					}
				}
			}
			if (defalutSetting != null)
			{
				return defalutSetting.GetSleeveMaxDiameter(beamHeight);
			}

			// Reached only when the public defalutSetting field has been set to null.
			return 0;
		}
	}
}
