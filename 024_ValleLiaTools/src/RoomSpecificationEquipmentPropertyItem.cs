using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// Class to represent a user input survey equipment item.
	/// </summary>
	public partial class RoomSpecificationEquipmentPropertyItem : RoomSpecificationEquipmentItem
	{
		/// <summary>
		/// Set by the constructor and replaced by Copy or Load; Value throws for any type outside
		/// the five handled cases.
		/// </summary>
		protected RoomSpecificationEquipmentPropertyType propertyType;

		/// <summary>
		/// Initialize this class.
		/// </summary>
		/// <param name="propertyType">Define property type to survey.</param>
		public RoomSpecificationEquipmentPropertyItem(RoomSpecificationEquipmentPropertyType propertyType)
			: this("", propertyType)
		{
		}

		/// <summary>
		/// Get the property type to survey.
		/// </summary>
		public virtual RoomSpecificationEquipmentPropertyType PropertyType
		{
			get { return this.propertyType; }
		}

		#region Overridded methods
		/// <summary>
		/// Get the control can edit.
		/// </summary>
		/// <returns>
		/// true: Control can't editable. Otherwise, false.
		/// </returns>
		public override bool IsReadOnly
		{
			// Only PartsCount is editable; every other property type is read-only.
			get { return (propertyType == RoomSpecificationEquipmentPropertyType.PartsCount) ? false : true; }
		}

		/// <summary>
		/// Get the item string value.
		/// </summary>
		/// <returns>Item string value.</returns>
		public override string Value
		{
			get
			{
				string value;

				// Column captions are fixed per property type; a value added to the enum without a
				// case here makes Value throw ArgumentException.
				switch (this.propertyType)
				{
					case RoomSpecificationEquipmentPropertyType.PartsCode:
						value = "PartsCode";
						break;
					case RoomSpecificationEquipmentPropertyType.PartsNo:
						value = "型番";
						break;
					case RoomSpecificationEquipmentPropertyType.PartsName:
						value = "名称";
						break;
					case RoomSpecificationEquipmentPropertyType.AirVolume:
						value = "AirVolume";
						break;
					case RoomSpecificationEquipmentPropertyType.PartsCount:
						value = "台数";
						break;
					default:
						throw new System.ArgumentException("Unknown propertyType (" + this.propertyType.ToString() + ")");
				}

				return value;	// return value;
			}
		}

		/// <summary>
		/// クローンを生成する
		/// </summary>
		/// <returns>クローン RoomSpecificationItemになっているのでキャストして使う</returns>
		public override RoomSpecificationItem Clone()
		{
			// The current type is passed in at construction and Copy then sets it again from the
			// source.
			RoomSpecificationEquipmentPropertyItem item = new RoomSpecificationEquipmentPropertyItem(this.propertyType);

			item.Copy(this);

			return item;
		}

		public override void Copy(RoomSpecificationItem source)
		{
			base.Copy(source);

			RoomSpecificationEquipmentPropertyItem temp = source as RoomSpecificationEquipmentPropertyItem;

			// ここから下は、上のキャストが成功している場合だけ実行される
			if (temp != null)
			{
				this.propertyType = temp.propertyType;
			}
		}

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
			// A missing ".PropertyType" key leaves temp empty, and what ToEnum returns for that is
			// decided there.
			string temp = "";

			// 調査項目タイプを読み込む
			new_key = key + ".PropertyType";
			settings.GetValue(new_key, ref temp);
			// string型で待避されているので、そこから項目タイプに変換して保存しておく
			this.propertyType = StringConvert.ToEnum<RoomSpecificationEquipmentPropertyType>(temp);

			return true;
		}	// public override bool Load(string key, SettingsProvider settings)

		/// <summary>
		/// 設定データを書き込む
		/// </summary>
		/// <param name="key"></param>
		/// <param name="settings"></param>
		public override void Save(string key, SettingsProvider settings)
		{
			base.Save(key, settings);

			// 調査項目タイプを保存しておく
			RoomSpecificationEquipmentPropertyType temp = this.propertyType;
			// Written as the enum value; Load reads it back as a string and converts it with
			// ToEnum, so both must agree on the text form.
			settings.SetValue(key + ".PropertyType", temp);
		}	// public override void Save(string key, SettingsProvider settings)
		#endregion

		/// <summary>
		/// 送られて来た項目と同一かどうかをチェックする
		/// </summary>
		/// <param name="source">比較する相手</param>
		/// <returns>true = 同じ false = 違う</returns>
		public override bool Equals(RoomSpecificationItem source)
		{
			RoomSpecificationEquipmentPropertyItem dstsource = source as RoomSpecificationEquipmentPropertyItem;
			if (dstsource == null)
			{
				return false;
			}

			// 親クラスの比較
			if (!base.Equals(dstsource))
			{
				return false;
			}

			// タイプが一緒かどうか
			if (this.propertyType != dstsource.propertyType)
			{
				return false;
			}

			return true;
		}	// bool Equals(RoomSpecificationItem source)
	}	// public class RoomSpecificationEquipmentPropertyItem : RoomSpecificationEquipmentItem
}	// namespace ValleLia.Tools
