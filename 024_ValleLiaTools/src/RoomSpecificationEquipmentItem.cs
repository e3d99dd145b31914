namespace ValleLia.Tools
{
	/// <summary>
	/// Class to represent a user input survey equipment item.
	/// </summary>
	public abstract class RoomSpecificationEquipmentItem : RoomSpecificationItem
	{
		/// <summary>
		/// Indicates whether to aggregate items with the same key.
		/// </summary>
		public bool Aggregation = false;

		/// <summary>
		/// Copy to clone and this.
		/// </summary>
		/// <param name="source">Copy source</param>
		public override void Copy(RoomSpecificationItem source)
		{
			base.Copy(source);

			// Copy from a non-equipment item copies only the base fields and keeps this
			// Aggregation.
			RoomSpecificationEquipmentItem temp = source as RoomSpecificationEquipmentItem;

			// ここから下は、上のキャストが成功している場合だけ実行される
			if (temp != null)
			{
				this.Aggregation = temp.Aggregation;
			}
		}	// public override void Copy(RoomSpecificationItem source)

		/// <summary>
		/// 設定データを読み込む
		/// </summary>
		/// <param name="key"></param>
		/// <param name="settings"></param>
		/// <returns></returns>
		public override bool Load(string key, SettingsProvider settings)
		{
			base.Load(key, settings);

			string new_key;
			// A missing ".Aggregation" key loads as false.
			bool temp = false;
			new_key = key + ".Aggregation";
			settings.GetValue(new_key, ref temp);
			this.Aggregation = temp;

			return true;
		}	// bool Load(string key, SettingsProvider settings)

		/// <summary>
		/// 設定データを書き込む
		/// </summary>
		/// <param name="key"></param>
		/// <param name="settings"></param>
		public override void Save(string key, SettingsProvider settings)
		{
			base.Save(key, settings);

			string new_key;
			bool temp = this.Aggregation;
			new_key = key + ".Aggregation";
			settings.SetValue(new_key, temp);
		}	// public override void Save(string key, SettingsProvider settings)

		/// <summary>
		/// 送られて来た項目と同一かどうかをチェックする
		/// </summary>
		/// <param name="source">比較する相手</param>
		/// <returns>true = 同じ false = 違う</returns>
		public override bool Equals(RoomSpecificationItem source)
		{
			RoomSpecificationEquipmentItem dstsource = source as RoomSpecificationEquipmentItem;
			if (dstsource == null)
			{
				return false;
			}

			// 親クラスの比較
			if (!base.Equals(dstsource))
			{
				return false;
			}

			// 集約フラグが一緒かどうか
			if (this.Aggregation != dstsource.Aggregation)
			{
				return false;
			}

			return true;
		}	// bool Equals(RoomSpecificationItem source)
	}	// public abstract class RoomSpecificationEquipmentItem : RoomSpecificationItem
}	// namespace ValleLia.Tools
