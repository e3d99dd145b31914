namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 設備部材の連結項目(ChainedItem)の番号です。ルートの始点側は1、終点側は2の連結項目です。
	/// </summary>
	public static class FacilityItem
	{
		/// <summary>ルートの始点側の連結項目の番号</summary>
		public const short RoutePortNoS = 1;

		/// <summary>ルートの終点側の連結項目の番号</summary>
		public const short RoutePortNoE = 2;
	}
}

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 部材の連結項目の番号です。
	/// </summary>
	public enum FacilityChainedItemKeyType : short
	{
		/// <summary>後端(連結の最後)の連結項目</summary>
		RearHead = 2,
	}
}
