using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// IFC読込の設定の壁の材質の区分け一覧: the property set entries that give a 壁 its material
	/// (one of the wallInfos' names). Each row is edited in IfcImportSettingsWallInfoEditDialog; the rows
	/// can be read from and saved to a CSV file.
	/// </summary>
	public class IfcImportSettingsWallInfoDialog : IfcImportSettingsItemListDialog
	{
		private readonly IfcInformation informationParameters;
		private readonly WallInfos wallInfos;

		public IfcImportSettingsWallInfoDialog(IfcInformation informationParameters, WallInfos wallInfos)
			: base(LanguageText.IfcImportSettingsInfoDialog.Text04, LanguageText.IfcImportSettingsInfoDialog.Text10, true)
		{
			this.informationParameters = informationParameters;
			this.wallInfos = wallInfos;
		}

		public void SetWallInfos(IfcItemList<string> list)
		{
			SetRows(list);
		}

		public IfcItemList<string> GetWallInfos()
		{
			return GetRows<string>();
		}

		protected override bool EditRow(Row row, bool isNew)
		{
			using (var dialog = new IfcImportSettingsWallInfoEditDialog(this.informationParameters, this.wallInfos))
			{
				if (!isNew)
				{
					dialog.PsetName = row.PsetName;
					dialog.PsetItem = row.PsetItem;
					dialog.PsetValue = row.PsetValue;
					dialog.WallMaterialName = row.MappingValue as string;
				}
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
				{
					return false;
				}
				row.PsetName = dialog.PsetName;
				row.PsetItem = dialog.PsetItem;
				row.PsetValue = dialog.PsetValue;
				row.MappingValue = dialog.WallMaterialName;
				return true;
			}
		}

		protected override string GetMappingText(object mappingValue)
		{
			return (mappingValue as string) ?? "";
		}

		/// <summary>A CSV line's material is taken when it is one of the wallInfos' names.</summary>
		protected override object ParseMappingText(string text)
		{
			if (this.wallInfos != null)
			{
				foreach (WallInfo info in this.wallInfos.Infos)
				{
					if (info.WallMaterialName == text)
					{
						return text;
					}
				}
			}
			return null;
		}
	}
}
