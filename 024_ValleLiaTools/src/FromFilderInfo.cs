using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// FromFilder 用の入力情報 (FILDER から起動されたときのコマンドライン情報; ToFilderInfo の逆向き)
	/// </summary>
	public class FromFilderInfo
	{
		/// <summary>
		/// IFC エンティティ番号 (#番号) ごとの Pset シート情報
		/// </summary>
		public Dictionary<string, FromFilderPsetSheetInfo> IfcSheetInfoDic;

		public FromFilderInfo()
		{
			this.IfcSheetInfoDic = new Dictionary<string, FromFilderPsetSheetInfo>();
		}

		/// <summary>
		/// シート情報の親レイヤーグループ名 (CreateModelLayerGroupName) を重複なく集める
		/// </summary>
		public StringCollection GetModelLayerGroupNameCollection()
		{
			StringCollection names = new StringCollection();
			foreach (FromFilderPsetSheetInfo info in this.IfcSheetInfoDic.Values)
			{
				string name = info.CreateModelLayerGroupName();
				if (!names.Contains(name))
				{
					names.Add(name);
				}
			}
			return names;
		}
	}
}
