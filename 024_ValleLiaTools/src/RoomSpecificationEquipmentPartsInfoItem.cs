namespace ValleLia.Tools
{
	/// <summary>
	/// Class to represent a user input survey equipment item.
	/// </summary>
	public class RoomSpecificationEquipmentPartsInfoItem : RoomSpecificationEquipmentItem
	{
		#region Overridden methods
		/// <summary>
		/// Get the control can edit.
		/// </summary>
		/// <returns>
		/// true: Control can't editable. Otherwise, false.
		/// </returns>
		public override bool IsReadOnly
		{
			// Always read-only; the caption comes from the stored value through the setter.
			get { return true; }
		}	// public override bool IsReadOnly

		/// <summary>
		/// Get the item string value.
		/// </summary>
		/// <returns>Item string value.</returns>
		public override string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}	// public override string Value

		/// <summary>
		/// クローンを生成する
		/// </summary>
		/// <returns>クローン RoomSpecificationItemになっているのでキャストして使う</returns>
		public override RoomSpecificationItem Clone()
		{
			// No fields of its own, so the inherited Copy carries all state into the clone.
			RoomSpecificationEquipmentPartsInfoItem item = new RoomSpecificationEquipmentPartsInfoItem();

			item.Copy(this);

			return item;
		}
		#endregion
	}	// public class RoomSpecificationEquipmentPartsInfoItem : RoomSpecificationEquipmentItem
}	// namespace ValleLia.Tools
