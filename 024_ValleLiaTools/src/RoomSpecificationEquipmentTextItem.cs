/*
 * An editable equipment item whose Value is always the empty string; Clone builds a fresh instance
 * and fills it through Copy.
 */
namespace ValleLia.Tools
{
	public class RoomSpecificationEquipmentTextItem : RoomSpecificationEquipmentItem
	{
		public override bool IsReadOnly => false;
		public override string Value => "";
		public override RoomSpecificationItem Clone()
		{
			var clone = new RoomSpecificationEquipmentTextItem();
			clone.Copy(this);
			return clone;
		}
	}
}
