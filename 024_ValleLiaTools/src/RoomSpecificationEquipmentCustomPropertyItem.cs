namespace ValleLia.Tools
{
	/// <summary>
	/// Class to represent a user input survey equipment item.
	/// </summary>
	public class RoomSpecificationEquipmentCustomPropertyItem : RoomSpecificationEquipmentItem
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
			// Read-only as a grid cell; the caption text is held in the settable Value instead of
			// being derived from a type.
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
			// Clone relies on the inherited Copy, so only base fields and Aggregation are carried
			// over.
			RoomSpecificationEquipmentCustomPropertyItem item = new RoomSpecificationEquipmentCustomPropertyItem();

			item.Copy(this);

			return item;
		}
		#endregion
	}	// public class RoomSpecificationEquipmentCustomPropertyItem : RoomSpecificationEquipmentItem
}	// namespace ValleLia.Tools
