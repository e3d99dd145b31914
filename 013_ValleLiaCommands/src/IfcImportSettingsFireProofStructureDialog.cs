/*
 * Edits the import-setting rows that map a property set name, item and value to a
 * FireProofStructure or, when isFireCompartment is set, to a FireCompartmentType. The caller loads
 * rows with the Set method for its kind and reads them back with the matching Get method after the
 * dialog closes. Grid, add, edit and delete handling come from IfcImportSettingsItemListDialog,
 * which calls EditRow here for each add or edit and GetMappingText for the mapping column.
 */
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// IFC読込の設定の防火性能部位 / 防火・防煙区画の区分け一覧: the property set entries that make a
	/// part fire proof (FireProofStructure) or, with isFireCompartment, a fire compartment of a type
	/// (FireCompartmentType). Each row is edited in IfcImportSettingsFireProofStructureEditDialog.
	/// </summary>
	public class IfcImportSettingsFireProofStructureDialog : IfcImportSettingsItemListDialog
	{
		/// <summary>
		/// Fixed at construction. It picks the title, the mapping column header and which
		/// edit-dialog property EditRow reads and writes, and so which Set/Get pair the caller must
		/// use.
		/// </summary>
		private readonly bool isFireCompartment;
		private readonly IfcInformation informationParameters;
		private readonly FireCompartmentTypes fireCompartmentTypes;

		/// <summary>
		/// The last base argument is false, so no CSV buttons are created, and ParseMappingText,
		/// which this class does not override, is never reached.
		/// </summary>
		public IfcImportSettingsFireProofStructureDialog(bool isFireCompartment, IfcInformation informationParameters, FireCompartmentTypes fireCompartmentTypes)
			: base(isFireCompartment ? LanguageText.IfcImportSettingsFireProofStructureDialog.Text01 : "防火性能部位の読み込み",
				isFireCompartment ? LanguageText.IfcImportSettingsFireProofStructureDialog.Text02 : "防火性能部位", false)
		{
			this.isFireCompartment = isFireCompartment;
			this.informationParameters = informationParameters;
			this.fireCompartmentTypes = fireCompartmentTypes;
		}

		public void SetFireProofStructureList(IfcItemList<FireProofStructure> list)
		{
			SetRows(list);
		}

		public IfcItemList<FireProofStructure> GetFireProofStructureList()
		{
			return GetRows<FireProofStructure>();
		}

		public void SetFireCompartmentList(IfcItemList<FireCompartmentType> list)
		{
			SetRows(list);
		}

		public IfcItemList<FireCompartmentType> GetFireCompartmentList()
		{
			return GetRows<FireCompartmentType>();
		}

		protected override bool EditRow(Row row, bool isNew)
		{
			// A new edit dialog is made on every call with the same three values and is disposed
			// when EditRow returns.
			using (var dialog = new IfcImportSettingsFireProofStructureEditDialog(this.isFireCompartment, this.informationParameters, this.fireCompartmentTypes))
			{
				if (!isNew)
				{
					dialog.PsetName = row.PsetName;
					dialog.PsetItem = row.PsetItem;
					dialog.PsetValue = row.PsetValue;
					if (this.isFireCompartment)
					{
						// as gives null when the row holds no FireCompartmentType. The
						// FireProofStructure branch casts instead, which requires the row to hold
						// one.
						dialog.FireCompartmentType = row.MappingValue as FireCompartmentType;
					}
					else
					{
						dialog.FireProofStructure = (FireProofStructure)row.MappingValue;
					}
				}
				// Cancel returns false before any field is written, so the row passed in stays as
				// it was.
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
				{
					return false;
				}
				row.PsetName = dialog.PsetName;
				row.PsetItem = dialog.PsetItem;
				row.PsetValue = dialog.PsetValue;
				if (this.isFireCompartment)
				{
					row.MappingValue = dialog.FireCompartmentType;
				}
				else
				{
					row.MappingValue = dialog.FireProofStructure;
				}
				return true;
			}
		}

		/// <summary>A compartment type by its name; a fire proof structure by its name in the FireProofStructureList value list.</summary>
		protected override string GetMappingText(object mappingValue)
		{
			if (mappingValue is FireProofStructure)
			{
				string value = mappingValue.ToString();
				ValueList valueList = Application.ValueLists["FireProofStructureList"];
				// When FireProofStructureList has an entry whose value is the structure's text,
				// its name is shown. With no such list, no such value or an empty name, the text
				// itself is shown.
				string name = (valueList != null && valueList.ContainsValue(value)) ? valueList.get_NameOfValue(value) : null;
				return string.IsNullOrEmpty(name) ? value : name;
			}
			// Compartment types and any other value show their ToString text, and null shows an
			// empty cell.
			return (mappingValue != null) ? mappingValue.ToString() : "";
		}
	}
}
