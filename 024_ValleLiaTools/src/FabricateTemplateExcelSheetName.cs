using System.Windows.Forms;

namespace ValleLia.Tools
{
	/// <summary>
	/// Constant definition class for excel sheet name
	/// </summary>
	public class FabricateTemplateExcelSheetName
	{
		// 加工集計表
		public const string SheetNamePipeFabricate = "加工集計表";

		// リスト
		public const string SheetNameList = "リスト";
		// 直管リスト
		public const string SheetNameRouteList = "直管リスト";
		// 継手リスト
		public const string SheetNameJointList = "継手リスト";
		// フレキシブルダクトリスト
		public const string SheetNameFlexibleDuctList = "フレキシブルダクトリスト";

	}
}
