using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// IFC読込の設定の床の材質の区分け一覧: the property set entries that give a 床 its material
	/// (one of the floorMaterialInfos' names). Each row is edited in IfcImportSettingsFloorMaterialInfoEditDialog; the rows
	/// can be read from and saved to a CSV file.
	/// </summary>
	public class IfcImportSettingsFloorMaterialInfoDialog : IfcImportSettingsItemListDialog
	{
		private readonly IfcInformation informationParameters;
		private readonly FloorMaterialInfos floorMaterialInfos;

		public IfcImportSettingsFloorMaterialInfoDialog(IfcInformation informationParameters, FloorMaterialInfos floorMaterialInfos)
			: base(LanguageText.IfcImportSettingsInfoDialog.Text05, LanguageText.IfcImportSettingsInfoDialog.Text11, true)
		{
			this.informationParameters = informationParameters;
			this.floorMaterialInfos = floorMaterialInfos;
		}

		public void SetFloorMaterialInfos(IfcItemList<string> list)
		{
			SetRows(list);
		}

		public IfcItemList<string> GetFloorMaterialInfos()
		{
			return GetRows<string>();
		}

		protected override bool EditRow(Row row, bool isNew)
		{
			using (var dialog = new IfcImportSettingsFloorMaterialInfoEditDialog(this.informationParameters, this.floorMaterialInfos))
			{
				if (!isNew)
				{
					dialog.PsetName = row.PsetName;
					dialog.PsetItem = row.PsetItem;
					dialog.PsetValue = row.PsetValue;
					dialog.FloorMaterialName = row.MappingValue as string;
				}
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
				{
					return false;
				}
				row.PsetName = dialog.PsetName;
				row.PsetItem = dialog.PsetItem;
				row.PsetValue = dialog.PsetValue;
				row.MappingValue = dialog.FloorMaterialName;
				return true;
			}
		}

		protected override string GetMappingText(object mappingValue)
		{
			return (mappingValue as string) ?? "";
		}

		/// <summary>A CSV line's material is taken when it is one of the floorMaterialInfos' names.</summary>
		protected override object ParseMappingText(string text)
		{
			if (this.floorMaterialInfos != null)
			{
				foreach (FloorMaterialInfo info in this.floorMaterialInfos.Infos)
				{
					if (info.FloorMaterialName == text)
					{
						return text;
					}
				}
			}
			return null;
		}
	}
}
