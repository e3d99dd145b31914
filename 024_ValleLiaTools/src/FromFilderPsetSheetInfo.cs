namespace ValleLia.Tools
{
	/// <summary>
	/// FromFilder 用の IFC エンティティの Pset シート情報
	/// </summary>
	public class FromFilderPsetSheetInfo
	{
		/// <summary>
		/// シート名
		/// </summary>
		public string SheetName;

		/// <summary>
		/// レイヤーグループ名
		/// </summary>
		public string LayerGroupName;

		/// <summary>
		/// 親レイヤーグループ名を生成する (IFC の読み込みと同じ「シート名 + レイヤーグループ名 + .ifc」)
		/// </summary>
		public string CreateModelLayerGroupName()
		{
			return this.SheetName + this.LayerGroupName + ".ifc";
		}
	}
}
