namespace ValleLia.Entities.Facility
{
	public partial class Pipe
	{
		/// <summary>
		/// 配管のチェーンアイテム番号の名前
		/// </summary>
		public static class ChainedItemName
		{
			/// <summary>配管のサイズを持つ接続口（始端、接続口1）</summary>
			public const short PartsSize = 1;
		}
	}
}
