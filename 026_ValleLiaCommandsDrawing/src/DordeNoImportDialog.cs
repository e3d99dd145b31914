/*
 * Shows a modal grid that maps each incoming read item to a property category and a property item.
 * It also keeps named mapping presets that can be added, overwritten, renamed, copied, reordered,
 * deleted, and exchanged through files. On Load the presets are read from a per-type data file
 * into propertyImportSettings and mirrored one-to-one in comboBoxReadSetting, whose indices must
 * always match the collection's. The grid is then built from readItems plus the selected preset.
 * GetReadInfos turns the checked rows into PropertyImportReadInfos, used by the preset editing
 * handlers and after an OK close. Closing with OK validates the grid, may ask for marker settings
 * and stores per-item defaults in Parameters, and every close writes the presets back to the local
 * file.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
	public class DordeNoImportDialog : Form
	{
		/// <summary>
		/// Chooses the preset file name, the suffixes shown in column 1, the Type tag written to
		/// exported files, and whether OK opens the marker dialog. Any value other than Pressure
		/// uses the same file name as Illuminance.
		/// </summary>
		public enum DordeNoImportType
		{
			None = 0,
			Illuminance = 1,
			Pressure = 2
		}

		/// <summary>
		/// Grid column indices in the order InitializeDataGridView adds them; the rest of the code
		/// indexes cells with the matching literals 0 to 3.
		/// </summary>
		private const int colCheck = 0;

		private const int colReadItem = 1;

		private const int colPropertyCategory = 2;

		private const int colPropertyItem = 3;

		/// <summary>
		/// True while the combo box is being filled or reselected in code, so
		/// ComboBoxReadSetting_SelectedIndexChanged does not rebuild the grid halfway through.
		/// </summary>
		private bool initializing;

		/// <summary>
		/// Handed to DordeNoMakerSettingDialog when an Illuminance import is confirmed; it is never
		/// assigned inside this class.
		/// </summary>
		public MarkerManagementInfos markerManagementInfos;

		/// <summary>
		/// Item names supplied to the constructor; each becomes one editable grid row, except the
		/// entry GUID, which is skipped.
		/// </summary>
		private List<string> readItems;

		/// <summary>
		/// Maps a category key to its property names; the keys feed the category drop-down and the
		/// lists feed the property-item drop-down.
		/// </summary>
		private Dictionary<string, List<string>> customPropertyNamesDic;

		/// <summary>
		/// The preset list; its order must stay identical to comboBoxReadSetting.Items because
		/// indices and selected objects are used interchangeably between the two.
		/// </summary>
		private PropertyImportSettings propertyImportSettings;

		private string cmdID;

		private string classification;

		private string tab;

		private DordeNoImportType importType;

		private ValleLia.Forms.Controls.ValueBox comboBoxReadSetting;

		private FlatButton flatButtonSetting;

		private FlatButton flatButtonEdit;

		private Button buttonSelectAll;

		private Button buttonSelectAllOff;

		private ValleLia.Forms.Controls.DataGridView dataGridView;

		private Button buttonCancel;

		private Button buttonOK;

		private System.Windows.Forms.ContextMenuStrip editContextMenuStrip;

		private System.Windows.Forms.ToolStripMenuItem newAddToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem overWriteToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem nameEditToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem orderToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;

		private System.Windows.Forms.ContextMenuStrip settingContextMenuStrip;

		private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;

		private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;

		private Label label1;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set only when an Illuminance import is confirmed with OK, from the marker dialog's
		/// result; otherwise it stays null, and Tab behaves the same way.
		/// </summary>
		public string Classification
		{
			get
			{
				return classification;
			}
			set
			{
				classification = value;
			}
		}

		public string Tab
		{
			get
			{
				return tab;
			}
			set
			{
				tab = value;
			}
		}

		/// <summary>
		/// Only stores the inputs; presets are loaded and the grid is built in the Load handler.
		/// MinimumSize takes the designer size, so the now resizable form cannot shrink below its
		/// layout. If any step throws, the success flag makes the finally block dispose the partly
		/// built form before the exception propagates.
		/// </summary>
		public DordeNoImportDialog(List<string> readItems, Dictionary<string, List<string>> customPropertyNamesDic, string cmdID, DordeNoImportType importType)
		{
			bool success = false;
			try
			{
				InitializeComponent();
				FormBorderStyle = FormBorderStyle.Sizable;
				MinimumSize = base.Size;
				DpiHelper.SetupDefaultFont(this);
				this.readItems = readItems;
				this.customPropertyNamesDic = customPropertyNamesDic;
				propertyImportSettings = new PropertyImportSettings();
				this.cmdID = cmdID;
				this.importType = importType;
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(disposing: true);
				}
			}
		}

		/// <summary>
		/// Disables every preset-dependent action first, then re-enables them by preset count.
		/// Adding is always possible; overwrite, rename, copy, delete, save and OK need at least
		/// one preset; reordering needs two or more. With zero presets the OK button stays
		/// disabled.
		/// </summary>
		private void UpdateControls()
		{
			int count = propertyImportSettings.Count;
			newAddToolStripMenuItem.Enabled = false;
			overWriteToolStripMenuItem.Enabled = false;
			nameEditToolStripMenuItem.Enabled = false;
			copyToolStripMenuItem.Enabled = false;
			orderToolStripMenuItem.Enabled = false;
			deleteToolStripMenuItem.Enabled = false;
			saveToolStripMenuItem.Enabled = false;
			buttonOK.Enabled = false;
			newAddToolStripMenuItem.Enabled = true;
			if (count > 0)
			{
				overWriteToolStripMenuItem.Enabled = true;
				nameEditToolStripMenuItem.Enabled = true;
				copyToolStripMenuItem.Enabled = true;
				deleteToolStripMenuItem.Enabled = true;
				saveToolStripMenuItem.Enabled = true;
				buttonOK.Enabled = true;
			}
			if (count > 1)
			{
				orderToolStripMenuItem.Enabled = true;
			}
		}

		/// <summary>
		/// Builds the four columns once; it must run before SetDataGridView because AddRow walks
		/// the cells by column index. The check column uses the strings True and False as its
		/// values, which matches bool.ToString, so cells holding bools or those strings compare
		/// alike.
		/// </summary>
		private void InitializeDataGridView()
		{
			DataGridViewCheckBoxColumn column0 = new DataGridViewCheckBoxColumn();
			column0.Name = "checkBoxColumn";
			column0.HeaderText = "";
			column0.SortMode = DataGridViewColumnSortMode.NotSortable;
			column0.ReadOnly = false;
			column0.Frozen = true;
			column0.Width = DpiHelper.ToDevice(22);
			column0.TrueValue = "True";
			column0.FalseValue = "False";
			dataGridView.Columns.Add(column0);
			DataGridViewCustomTextColumn column1 = new DataGridViewCustomTextColumn();
			column1.Name = "readItemColumn";
			column1.HeaderText = "SPIDER+の項目";
			column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			column1.ReadOnly = true;
			column1.ShowDropDownButton = false;
			column1.Width = DpiHelper.ToDevice(130);
			dataGridView.Columns.Add(column1);
			DataGridViewCustomTextColumn column2 = new DataGridViewCustomTextColumn();
			column2.Name = "propertyCategoryColumn";
			column2.HeaderText = "プロパティカテゴリ";
			column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			column2.ReadOnly = false;
			column2.ShowDropDownButton = true;
			column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column2.Width = DpiHelper.ToDevice(90);
			dataGridView.Columns.Add(column2);
			DataGridViewCustomTextColumn column3 = new DataGridViewCustomTextColumn();
			column3.Name = "propertyItemColumn";
			column3.HeaderText = "プロパティ項目";
			column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			column3.ReadOnly = false;
			column3.ShowDropDownButton = true;
			column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column3.Width = DpiHelper.ToDevice(110);
			dataGridView.Columns.Add(column3);
		}

		/// <summary>
		/// Rebuilds all rows. It first adds one editable row per read item, prefilled from the
		/// selected preset. It then adds a greyed read-only row for each preset entry whose item is
		/// not in readItems, so entries the current data lacks stay visible.
		/// </summary>
		private void SetDataGridView()
		{
			dataGridView.Rows.Clear();
			foreach (string readItem in readItems)
			{
				if (readItem != "GUID")
				{
					AddRow(readItem);
				}
			}
			if (comboBoxReadSetting.Items.Count > 0)
			{
				PropertyImportSetting info = (PropertyImportSetting)comboBoxReadSetting.SelectedItem;
				for (int i = 0; i < info.ReadInfosCount; i++)
				{
					PropertyImportReadInfo readInfo = info[i];
					if (!readItems.Contains(readInfo.ReadItem))
					{
						AddRow(readInfo);
					}
				}
			}
			dataGridView.ClearSelection();
			// Puts the selection on the read-item cell of the first row rather than on the check
			// column.
			dataGridView.Rows[0].Cells[1].Selected = true;
		}

		/// <summary>
		/// Adds an informational row for a preset entry: unchecked, read-only and grey, showing the
		/// stored category and item without drop-down buttons. Such rows stay unchecked, because
		/// select-all and click toggling skip read-only rows, so GetReadInfos leaves them out.
		/// </summary>
		private int AddRow(PropertyImportReadInfo readInfo)
		{
			int row = dataGridView.Rows.Add();
			DataGridViewRow dataGridViewRow = dataGridView.Rows[row];
			foreach (DataGridViewCell cell in dataGridViewRow.Cells)
			{
				switch (cell.ColumnIndex)
				{
				case 0:
					((DataGridViewCheckBoxCell)cell).Value = false;
					break;
				case 1:
				{
					DataGridViewCustomTextCell customTextCell2 = (DataGridViewCustomTextCell)cell;
					if (importType == DordeNoImportType.Illuminance)
					{
						// For Illuminance the displayed name gets a bracketed suffix chosen by the
						// item, e.g. 実測照度 becomes 実測照度[測定ポイント]. GetReadInfos removes it again by
						// cutting at the first [.
						if (readInfo.ReadItem == "測定点No" || readInfo.ReadItem == "実測照度")
						{
							customTextCell2.Value = readInfo.ReadItem + "[測定ポイント]";
						}
						else
						{
							customTextCell2.Value = readInfo.ReadItem + "[測定結果]";
						}
					}
					else
					{
						customTextCell2.Value = readInfo.ReadItem;
					}
					break;
				}
				case 2:
				{
					DataGridViewCustomTextCell customTextCell3 = (DataGridViewCustomTextCell)cell;
					customTextCell3.ShowDropDownButton = false;
					customTextCell3.Value = readInfo.PropertyCategory;
					break;
				}
				case 3:
				{
					DataGridViewCustomTextCell customTextCell = (DataGridViewCustomTextCell)cell;
					customTextCell.ShowDropDownButton = false;
					customTextCell.Value = readInfo.PropertyItem;
					break;
				}
				}
			}
			dataGridViewRow.ReadOnly = true;
			dataGridViewRow.DefaultCellStyle.BackColor = SystemColors.Control;
			dataGridViewRow.DefaultCellStyle.ForeColor = SystemColors.GrayText;
			return row;
		}

		/// <summary>
		/// Adds an editable row for a read item. With no presets at all, the row is checked and
		/// filled with the defaults from Parameters. With a preset selected, the row is checked
		/// only if the preset has an entry for the item, and it then takes that entry's category
		/// and item.
		/// </summary>
		private int AddRow(string readItem)
		{
			PropertyImportReadInfo readInfo = null;
			bool hasSetting = comboBoxReadSetting.Items.Count > 0;
			readInfo = new PropertyImportReadInfo();
			bool infoFound = false;
			if (hasSetting)
			{
				// TryGetInfo fills readInfo only when it returns true; otherwise the cells fall
				// back to the Parameters defaults.
				infoFound = ((PropertyImportSetting)comboBoxReadSetting.SelectedItem).TryGetInfo(readItem, ref readInfo);
			}
			int row = dataGridView.Rows.Add();
			foreach (DataGridViewCell cell in dataGridView.Rows[row].Cells)
			{
				switch (cell.ColumnIndex)
				{
				case 0:
				{
					DataGridViewCheckBoxCell checkBoxCell = (DataGridViewCheckBoxCell)cell;
					if (hasSetting)
					{
						if (!infoFound)
						{
							checkBoxCell.Value = false;
						}
						else
						{
							checkBoxCell.Value = true;
							// Checks only earlier rows, since the new row is the last one and
							// AllowUserToAddRows is off. If a checked earlier row already targets
							// the same property item, the new row starts unchecked, avoiding a
							// duplicate that CheckPropertyItemColumn would reject. Example: A
							// mapped to Name is checked, then B also mapped to Name starts
							// unchecked.
							for (int i = 0; i < dataGridView.Rows.Count - 1; i++)
							{
								string trueValue = "True";
								if (!(dataGridView.Rows[i].Cells[0].Value.ToString() == trueValue))
								{
									continue;
								}
								string propertyItem = readInfo.PropertyItem;
								if (dataGridView.Rows[i].Cells[3].Value.ToString() == propertyItem)
								{
									checkBoxCell.Value = false;
									break;
								}
							}
						}
					}
					else
					{
						checkBoxCell.Value = true;
					}
					break;
				}
				case 1:
				{
					DataGridViewCustomTextCell customTextCell2 = (DataGridViewCustomTextCell)cell;
					if (importType == DordeNoImportType.Illuminance)
					{
						if (readItem == "測定点No" || readItem == "実測照度")
						{
							customTextCell2.Value = readItem + "[測定ポイント]";
						}
						else
						{
							customTextCell2.Value = readItem + "[測定結果]";
						}
					}
					else
					{
						customTextCell2.Value = readItem;
					}
					break;
				}
				case 2:
				{
					DataGridViewCustomTextCell customTextCell3 = (DataGridViewCustomTextCell)cell;
					// Drop-down handlers are attached per cell, so only rows created here open the
					// lists; read-only preset rows get none.
					customTextCell3.DropDownButtonClicked += DropDownCategoryItem;
					if (hasSetting && infoFound)
					{
						// The preset stores the category key while the grid shows its title;
						// GetReadInfos converts the title back to a key.
						customTextCell3.Value = CustomPropertySetting.ToCategoryTitleFromCategory(readInfo.PropertyCategory);
					}
					else
					{
						customTextCell3.Value = GetDefaultPropertyCategory(readItem);
					}
					break;
				}
				case 3:
				{
					DataGridViewCustomTextCell customTextCell = (DataGridViewCustomTextCell)cell;
					customTextCell.DropDownButtonClicked += DropDownPropertyItem;
					if (hasSetting && infoFound)
					{
						customTextCell.Value = readInfo.PropertyItem;
					}
					else
					{
						customTextCell.Value = GetDefaultPropertyName(readItem);
					}
					break;
				}
				}
			}
			return row;
		}

		/// <summary>
		/// Looks up the category last stored by UpdatePropertyParameters under
		/// cmdID.Category.&lt;item&gt;; a missing or empty value falls back to カスタム.
		/// </summary>
		private string GetDefaultPropertyCategory(string readItem)
		{
			string key = cmdID + ".Category." + readItem;
			if (Parameters.ContainsKey(key))
			{
				string empty = "";
				string @string = Parameters.GetString(key, empty);
				if (!string.IsNullOrEmpty(@string))
				{
					return @string;
				}
			}
			return "カスタム";
		}

		/// <summary>
		/// Same lookup under cmdID.PropertyName.&lt;item&gt;; without a stored non-empty value, the
		/// read item's own name is used.
		/// </summary>
		private string GetDefaultPropertyName(string readItem)
		{
			string key = cmdID + ".PropertyName." + readItem;
			if (Parameters.ContainsKey(key))
			{
				string empty = "";
				string @string = Parameters.GetString(key, empty);
				if (!string.IsNullOrEmpty(@string))
				{
					return @string;
				}
			}
			return readItem;
		}

		/// <summary>
		/// For each checked, fully filled row, stores its category title and property item in
		/// Parameters under keys built from cmdID and the column 1 text. Later dialogs can then
		/// prefill rows that no preset covers. Rows with a null cell are skipped silently.
		/// </summary>
		private void UpdatePropertyParameters()
		{
			foreach (DataGridViewRow item in dataGridView.Rows)
			{
				string falseValue = "False";
				if (item.Cells[0].Value.ToString() == falseValue || item.Cells[1].Value == null || item.Cells[3].Value == null || item.Cells[2].Value == null)
				{
					continue;
				}
				string text = item.Cells[1].Value.ToString();
				string propertyName = item.Cells[3].Value.ToString();
				string categoryItemTitle = item.Cells[2].Value.ToString();
				string key = cmdID + ".Category." + text;
				Parameters.set_String(key, categoryItemTitle);
				string key2 = cmdID + ".PropertyName." + text;
				Parameters.set_String(key2, propertyName);
			}
		}

		/// <summary>
		/// Validates the checked rows before they are stored or accepted. Each needs a non-empty
		/// property item, and no two checked rows may share one. The first problem found shows an
		/// error and returns false.
		/// </summary>
		private bool CheckPropertyItemColumn()
		{
			// Collects the property items of all checked rows so each row can be compared against
			// the others.
			List<string> list = new List<string>();
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				string falseValue = "False";
				if (dataGridView.Rows[i].Cells[0].Value.ToString() != falseValue && dataGridView.Rows[i].Cells[3].Value != null)
				{
					list.Add(dataGridView.Rows[i].Cells[3].Value.ToString());
				}
			}
			string caption = "SPIDER+からの読み込み";
			for (int j = 0; j < dataGridView.Rows.Count; j++)
			{
				string falseValue2 = "False";
				if (dataGridView.Rows[j].Cells[0].Value.ToString() == falseValue2)
				{
					continue;
				}
				if (dataGridView.Rows[j].Cells[3].Value == null)
				{
					MessageBox.ShowError("空白のプロパティ項目があります。", caption);
					return false;
				}
				string text = dataGridView.Rows[j].Cells[3].Value.ToString();
				if (string.IsNullOrEmpty(text))
				{
					MessageBox.ShowError("空白のプロパティ項目があります。", caption);
					return false;
				}
				// Removing one occurrence of the row's own value and still finding it means
				// another checked row uses it. Example: A, B, A becomes B, A after Remove, which
				// still contains A, so the duplicate is reported.
				List<string> otherItems = new List<string>();
				otherItems.AddRange(list);
				otherItems.Remove(text);
				if (otherItems.Contains(text))
				{
					MessageBox.ShowError("プロパティ項目が重複しています。", caption);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Converts every dictionary key to its display title, in key order. CategoryItemSelected
		/// relies on rebuilding the same order to map a picked index back to a title.
		/// </summary>
		private StringCollection GetPropertyCategoryList()
		{
			StringCollection stringCollection = new StringCollection();
			foreach (string key in customPropertyNamesDic.Keys)
			{
				stringCollection.Add(CustomPropertySetting.ToCategoryTitleFromCategory(key));
			}
			return stringCollection;
		}

		/// <summary>
		/// Returns the property names for a displayed category title. The plain title カスタム reads
		/// the 未設定 list through the indexer, so that key must exist. Any other title loses its last
		/// character and its first カスタム.Length + 1 characters to recover the key, e.g. カスタム(X)
		/// becomes X; an unknown key yields an empty list.
		/// </summary>
		private StringCollection GetPropertyItemList(string categoryName)
		{
			StringCollection stringCollection = new StringCollection();
			if (categoryName == "カスタム")
			{
				foreach (string item in customPropertyNamesDic["未設定"])
				{
					stringCollection.Add(item);
				}
			}
			else
			{
				categoryName = categoryName.Remove(categoryName.Length - 1);
				categoryName = categoryName.Substring("カスタム".Length + 1);
				if (customPropertyNamesDic.ContainsKey(categoryName))
				{
					foreach (string item2 in customPropertyNamesDic[categoryName])
					{
						stringCollection.Add(item2);
					}
				}
			}
			return stringCollection;
		}

		/// <summary>
		/// Turns every row whose check is not False into a PropertyImportReadInfo, in grid order.
		/// The read item is the text before the first [, which strips the Illuminance suffix. The
		/// category title is mapped back to a key by the same cutting as GetPropertyItemList,
		/// except that the plain title becomes UnCategorizedKey.
		/// </summary>
		public PropertyImportReadInfos GetReadInfos()
		{
			string text = "False";
			string category = string.Empty;
			PropertyImportReadInfos propertyImportReadInfos = new PropertyImportReadInfos();
			foreach (DataGridViewRow item in dataGridView.Rows)
			{
				if (!(item.Cells[0].Value.ToString() == text))
				{
					PropertyImportReadInfo readInfo = new PropertyImportReadInfo();
					string[] array = item.Cells[1].Value.ToString().Split('[');
					readInfo.ReadItem = array[0];
					category = item.Cells[2].Value.ToString();
					if (category == "カスタム")
					{
						category = "UnCategorizedKey";
					}
					else
					{
						category = category.Remove(category.Length - 1);
						category = category.Substring("カスタム".Length + 1);
					}
					readInfo.PropertyCategory = category;
					readInfo.PropertyItem = item.Cells[3].Value.ToString();
					propertyImportReadInfos.Add(readInfo);
				}
			}
			return propertyImportReadInfos;
		}

		/// <summary>
		/// Order matters here. The presets are loaded, and the combo box is filled and selected,
		/// under the initializing flag so no premature rebuild happens. Only then are the columns
		/// created, the rows filled and the actions enabled.
		/// </summary>
		private void DordeNoImportDialog_Load(object sender, EventArgs e)
		{
			initializing = true;
			base.Text = "SPIDER+からの読み込み";
			string text = "DordeNoImportJSON.dat";
			if (importType == DordeNoImportType.Pressure)
			{
				text = "DordeNoImportJSONForPressure.dat";
			}
			// The user's local copy wins; only if it cannot be loaded are the defaults read from
			// the default data directory.
			if (!propertyImportSettings.Load(Directories.LocalDataFiles + text))
			{
				propertyImportSettings.Load(Directories.DefaultLocalDataFiles + text);
			}
			for (int i = 0; i < propertyImportSettings.Count; i++)
			{
				comboBoxReadSetting.Items.Add(propertyImportSettings[i]);
			}
			// In this dialog the index is written only by an Illuminance OK close. A negative or
			// out-of-range value falls back to the first preset, and with no presets nothing is
			// selected.
			string key = "Cmd.Drawing.DordeNoImportDialog.DordeNo.SelectedIndex";
			int input = Parameters.GetInt32(key, 0);
			if (input < 0)
			{
				input = 0;
			}
			if (comboBoxReadSetting.Items.Count > input)
			{
				comboBoxReadSetting.SelectedIndex = input;
			}
			else if (comboBoxReadSetting.Items.Count > 0)
			{
				comboBoxReadSetting.SelectedIndex = 0;
			}
			InitializeDataGridView();
			SetDataGridView();
			UpdateControls();
			initializing = false;
		}

		/// <summary>
		/// On OK, pending cell edits are committed before validation, and a failed check or a
		/// cancelled marker dialog sets e.Cancel so the dialog stays open. The preset file is
		/// written on every close, so preset edits made through the menus persist even after
		/// Cancel.
		/// </summary>
		private void DordeNoImportDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (base.DialogResult == DialogResult.OK)
			{
				dataGridView.EndEdit();
				if (!CheckPropertyItemColumn())
				{
					e.Cancel = true;
					return;
				}
				if (importType == DordeNoImportType.Illuminance)
				{
					// The marker dialog receives the selected preset's display text; its
					// Classification and Tab are copied out only when it returns OK.
					DordeNoMakerSettingDialog dlg = new DordeNoMakerSettingDialog(markerManagementInfos, comboBoxReadSetting.SelectedItem.ToString());
					if (ValleLia.Application.ModalDialog.Show(dlg, "Cmd.Drawing.DordeNoImport.DordeNoMakerSettingDialog") != DialogResult.OK)
					{
						e.Cancel = true;
						return;
					}
					Classification = dlg.Classification;
					Tab = dlg.Tab;
					string key = "Cmd.Drawing.DordeNoImportDialog.DordeNo.SelectedIndex";
					Parameters.set_Int32(key, comboBoxReadSetting.SelectedIndex);
				}
				UpdatePropertyParameters();
			}
			string text = "DordeNoImportJSON.dat";
			if (importType == DordeNoImportType.Pressure)
			{
				text = "DordeNoImportJSONForPressure.dat";
			}
			propertyImportSettings.Save(Directories.LocalDataFiles + text, asVer1: false);
		}

		/// <summary>
		/// Also called directly with null arguments after preset changes to force a regrid; the
		/// arguments are never read.
		/// </summary>
		private void ComboBoxReadSetting_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!initializing)
			{
				SetDataGridView();
				UpdateControls();
			}
		}

		/// <summary>
		/// EndEdit commits an open cell edit before any menu action reads the grid; the menu opens
		/// just below the button.
		/// </summary>
		private void FlatButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			dataGridView.EndEdit();
			FlatButton flatButton = flatButtonEdit;
			editContextMenuStrip.Show(flatButton, 0, flatButtonEdit.Height);
		}

		/// <summary>
		/// Validates the grid, asks for a name not already in use, and stores the current checked
		/// rows as a new preset at the end of both lists. Selecting it triggers a regrid through
		/// SelectedIndexChanged, which rebuilds the rows from the just-saved preset.
		/// </summary>
		private void NewAddToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CheckPropertyItemColumn())
			{
				string initValue = string.Empty;
				StringCollection settingNames = propertyImportSettings.SettingNames;
				if (NameInputDialog.Show("読み込み方法の追加", "名前", initValue, settingNames, ref initValue) == DialogResult.OK)
				{
					PropertyImportSetting propertyImportSetting = new PropertyImportSetting();
					propertyImportSetting.SettingName = initValue;
					PropertyImportReadInfos readInfos = GetReadInfos();
					for (int i = 0; i < readInfos.Count; i++)
					{
						propertyImportSetting.AddReadInfo(readInfos[i]);
					}
					propertyImportSettings.Add(propertyImportSetting);
					comboBoxReadSetting.Items.Add(propertyImportSetting);
					int selectedIndex = comboBoxReadSetting.Items.Count - 1;
					comboBoxReadSetting.SelectedIndex = selectedIndex;
					UpdateControls();
				}
			}
		}

		/// <summary>
		/// Replaces the selected preset's entries with the current checked rows. It then forces a
		/// regrid so the display shows exactly what was stored, including greyed rows for entries
		/// outside readItems.
		/// </summary>
		private void OverWriteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (CheckPropertyItemColumn())
			{
				PropertyImportSetting propertyImportSetting = (PropertyImportSetting)comboBoxReadSetting.SelectedItem;
				propertyImportSetting.ClearReadInfos();
				PropertyImportReadInfos readInfos = GetReadInfos();
				for (int i = 0; i < readInfos.Count; i++)
				{
					propertyImportSetting.AddReadInfo(readInfos[i]);
				}
				ComboBoxReadSetting_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// Renames the selected preset. The current name is removed from the list of names given to
		/// the input dialog, so keeping it unchanged is accepted. The combo box is refilled to show
		/// the new text, with initializing set so the refill and reselection leave the unchanged
		/// grid alone.
		/// </summary>
		private void NameEditToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string result = null;
			initializing = true;
			PropertyImportSetting propertyImportSetting = (PropertyImportSetting)comboBoxReadSetting.SelectedItem;
			string settingName = propertyImportSetting.SettingName;
			result = string.Empty;
			StringCollection settingNames = propertyImportSettings.SettingNames;
			settingNames.Remove(settingName);
			if (NameInputDialog.Show("読み込み方法の変更", "名前", settingName, settingNames, ref result) == DialogResult.OK)
			{
				propertyImportSetting.SettingName = result;
				comboBoxReadSetting.Items.Clear();
				foreach (PropertyImportSetting info in propertyImportSettings.Infos)
				{
					comboBoxReadSetting.Items.Add(info);
				}
				comboBoxReadSetting.SelectedIndex = propertyImportSettings.IndexOf(result);
			}
			initializing = false;
		}

		/// <summary>
		/// Duplicates the selected preset under a new name. The suggested name appends (2), (3) and
		/// so on until it is unused. Because the selected name is always in the list, the loop
		/// always runs; e.g. A with A(2) taken suggests A(3).
		/// </summary>
		private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string result = null;
			PropertyImportSetting propertyImportSetting = (PropertyImportSetting)comboBoxReadSetting.SelectedItem;
			string text = propertyImportSetting.SettingName;
			string baseName = text;
			result = string.Empty;
			StringCollection settingNames = propertyImportSettings.SettingNames;
			int copyNo = 2;
			if (settingNames.Contains(text))
			{
				do
				{
					text = baseName + "(" + copyNo + ")";
					copyNo++;
				}
				while (settingNames.Contains(text));
			}
			if (NameInputDialog.Show("読み込み方法の複写", "名前", text, settingNames, ref result) == DialogResult.OK)
			{
				// The copy goes to the end of both lists and becomes the selection, which regrids
				// through SelectedIndexChanged. UpdateControls runs even when the name dialog is
				// cancelled.
				PropertyImportSetting propertyImportSetting2 = propertyImportSetting.Clone();
				propertyImportSetting2.SettingName = result;
				propertyImportSettings.Add(propertyImportSetting2);
				comboBoxReadSetting.Items.Add(propertyImportSetting2);
				int selectedIndex = comboBoxReadSetting.Items.Count - 1;
				comboBoxReadSetting.SelectedIndex = selectedIndex;
			}
			UpdateControls();
		}

		/// <summary>
		/// Lets the user reorder presets in a separate dialog that is handed a cloned collection;
		/// on cancel nothing changes. On OK both lists are rebuilt from the returned order, and the
		/// previously shown name is reselected by its text. The initializing flag keeps the grid as
		/// it is.
		/// </summary>
		private void OrderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			initializing = true;
			string value = comboBoxReadSetting.Value;
			PropertyImportSettings infos = propertyImportSettings.Clone();
			List<object> list = new List<object>();
			foreach (PropertyImportSetting info in infos.Infos)
			{
				list.Add(info);
			}
			OptionSortSetNameDialog dlg = new OptionSortSetNameDialog();
			dlg.SetItems(list);
			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				List<object> items = dlg.GetItems();
				comboBoxReadSetting.Items.Clear();
				propertyImportSettings.Infos.Clear();
				for (int i = 0; i < items.Count; i++)
				{
					PropertyImportSetting propertyImportSetting = (PropertyImportSetting)items[i];
					comboBoxReadSetting.Items.Add(propertyImportSetting);
					propertyImportSettings.Add(propertyImportSetting);
				}
				comboBoxReadSetting.SelectedIndex = propertyImportSettings.IndexOf(value);
			}
			initializing = false;
		}

		/// <summary>
		/// After confirmation, removes the selected preset from both lists. With presets left, the
		/// first one is selected and the grid is rebuilt explicitly. With none left, the grid is
		/// rebuilt from readItems alone and the combo box text is cleared.
		/// </summary>
		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (MessageBox.ShowInformationYesNo("現在の読み込み方法を削除します。よろしいですか？", "読み込み方法の削除") != DialogResult.Yes)
			{
				return;
			}
			PropertyImportSetting propertyImportSetting = (PropertyImportSetting)comboBoxReadSetting.SelectedItem;
			propertyImportSettings.Remove(propertyImportSetting);
			comboBoxReadSetting.Items.Remove(propertyImportSetting);
			if (propertyImportSettings.Count > 0)
			{
				comboBoxReadSetting.SelectedIndex = 0;
				ComboBoxReadSetting_SelectedIndexChanged(null, null);
			}
			else
			{
				ComboBoxReadSetting_SelectedIndexChanged(null, null);
				comboBoxReadSetting.Value = "";
			}
			UpdateControls();
		}

		/// <summary>
		/// Checks every editable row, while the greyed preset-only rows stay unchecked. The string
		/// True matches the column's TrueValue.
		/// </summary>
		private void ButtonSelectAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				if (!dataGridView.Rows[i].ReadOnly)
				{
					string value = "True";
					dataGridView.Rows[i].Cells[0].Value = value;
				}
			}
			dataGridView.Invalidate();
			UpdateControls();
		}

		/// <summary>
		/// Unchecks all rows, read-only ones included.
		/// </summary>
		private void ButtonSelectAllOff_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				string value = "False";
				dataGridView.Rows[i].Cells[0].Value = value;
			}
			dataGridView.Invalidate();
			UpdateControls();
		}

		/// <summary>
		/// Column 0 is declared a non-selectable column, so the grid reports clicks there through
		/// this event instead of editing the cell. The handler toggles the check itself, ignoring
		/// header clicks, right clicks and read-only rows.
		/// </summary>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0 && e.Button != MouseButtons.Right)
			{
				if (dataGridView.Rows[e.RowIndex].Cells[0] is DataGridViewCheckBoxCell dataGridViewCheckBoxCell && !dataGridViewCheckBoxCell.ReadOnly)
				{
					string trueValue = "True";
					if (dataGridViewCheckBoxCell.Value.ToString() == trueValue)
					{
						dataGridViewCheckBoxCell.Value = "False";
					}
					else
					{
						dataGridViewCheckBoxCell.Value = "True";
					}
					dataGridView.Invalidate();
					UpdateControls();
				}
			}
		}

		/// <summary>
		/// After a category is typed, a name flagged by CustomPropertySetting.CheckNGCategory is
		/// rejected and the cell reset to カスタム. Otherwise the typed key is replaced by its display
		/// title, so every category cell holds a title that GetReadInfos can convert back.
		/// </summary>
		private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			string text = "propertyCategoryColumn";
			if (!(dataGridView.Columns[e.ColumnIndex].Name == text))
			{
				return;
			}
			string key = "propertyCategoryColumn";
			string category = dataGridView[key, e.RowIndex].Value.ToString();
			if (CustomPropertySetting.CheckNGCategory(category))
			{
				MessageBox.ShowError("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
				string value = "カスタム";
				string key2 = "propertyCategoryColumn";
				dataGridView[key2, e.RowIndex].Value = value;
			}
			else
			{
				string key3 = "propertyCategoryColumn";
				dataGridView[key3, e.RowIndex].Value = CustomPropertySetting.ToCategoryTitleFromCategory(category);
			}
		}

		/// <summary>
		/// Opens a list of property names for the category shown in the same row, placed over the
		/// clicked cell. The cell rectangle is relative to the grid, so it is shifted into screen
		/// coordinates before the popup computes its bounds.
		/// </summary>
		private void DropDownPropertyItem(object sender, DataGridViewCellEventArgs e)
		{
			if (!(sender is DataGridViewCustomTextCell { ReadOnly: false } dataGridViewCustomTextCell))
			{
				return;
			}
			DataGridViewCustomTextCell dataGridViewCustomTextCell2 = dataGridView.Rows[dataGridViewCustomTextCell.RowIndex].Cells[2] as DataGridViewCustomTextCell;
			if (dataGridViewCustomTextCell2 == null)
			{
				return;
			}
			Rectangle cellDisplayRectangle = dataGridView.GetCellDisplayRectangle(dataGridViewCustomTextCell.ColumnIndex, dataGridViewCustomTextCell.RowIndex, cutOverflow: true);
			Point location = dataGridView.Location;
			Point point = PointToScreen(location);
			cellDisplayRectangle.Offset(point);
			DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
			StringCollection propertyItemList = GetPropertyItemList(dataGridViewCustomTextCell2.Value.ToString());
			dropDownFormListBox.SetDropDownItems(propertyItemList);
			dropDownFormListBox.CalcBounds(cellDisplayRectangle);
			dropDownFormListBox.Selected += PropertyItemSelected;
			dropDownFormListBox.Show();
		}

		/// <summary>
		/// Maps the picked index back to a name by rebuilding the same list from the current row's
		/// category. It then writes the name to column 3 and commits the edit. An index outside the
		/// rebuilt list is ignored.
		/// </summary>
		private void PropertyItemSelected(object sender, SelectedIndexEventArgs e)
		{
			if (e.Index >= 0 && dataGridView.CurrentRow != null && dataGridView.CurrentRow.Cells[2] is DataGridViewCustomTextCell dataGridViewCustomTextCell)
			{
				StringCollection propertyItemList = GetPropertyItemList(dataGridViewCustomTextCell.Value.ToString());
				if (e.Index < propertyItemList.Count)
				{
					dataGridView.CurrentRow.Cells[3].Value = propertyItemList[e.Index];
					dataGridView.EndEdit();
				}
			}
		}

		/// <summary>
		/// Uses the same placement as DropDownPropertyItem but lists all category titles. Read-only
		/// rows never reach it, because only the editable AddRow attaches this handler.
		/// </summary>
		private void DropDownCategoryItem(object sender, DataGridViewCellEventArgs e)
		{
			if (sender is DataGridViewCustomTextCell dataGridViewCustomTextCell)
			{
				Rectangle cellDisplayRectangle = dataGridView.GetCellDisplayRectangle(dataGridViewCustomTextCell.ColumnIndex, dataGridViewCustomTextCell.RowIndex, cutOverflow: true);
				Point location = dataGridView.Location;
				Point point = PointToScreen(location);
				cellDisplayRectangle.Offset(point);
				DropDownFormListBox dropDownFormListBox = new DropDownFormListBox();
				StringCollection propertyCategoryList = GetPropertyCategoryList();
				dropDownFormListBox.SetDropDownItems(propertyCategoryList);
				dropDownFormListBox.CalcBounds(cellDisplayRectangle);
				dropDownFormListBox.Selected += CategoryItemSelected;
				dropDownFormListBox.Show();
			}
		}

		/// <summary>
		/// Rebuilds the title list in the same order as the one shown and writes the picked title
		/// to column 2 of the current row. A negative index, a missing current row or an
		/// out-of-range index changes nothing.
		/// </summary>
		private void CategoryItemSelected(object sender, SelectedIndexEventArgs e)
		{
			if (e.Index >= 0)
			{
				DataGridViewRow currentRow = dataGridView.CurrentRow;
				if (currentRow == null)
				{
					return;
				}
				StringCollection propertyCategoryList = GetPropertyCategoryList();
				if (e.Index < propertyCategoryList.Count)
				{
					currentRow.Cells[2].Value = propertyCategoryList[e.Index];
					dataGridView.EndEdit();
				}
			}
		}

		/// <summary>
		/// Commits any open edit and opens the load/save menu under the button.
		/// </summary>
		private void FlatButtonSetting_Click(object sender, EventArgs e)
		{
			dataGridView.EndEdit();
			FlatButton flatButton = flatButtonSetting;
			settingContextMenuStrip.Show(flatButton, 0, flatButtonSetting.Height);
		}

		/// <summary>
		/// Imports presets from a settings file, remembering the chosen directory before reading.
		/// The file's Type entry must match importType; otherwise an error is shown and nothing is
		/// imported. Any exception while opening or parsing is reported the same way, also without
		/// changes.
		/// </summary>
		private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PropertyImportSetting info = null;
			string text = "Cmd.Drawing.PropertyImport.DordeNo.Setting.Directory";
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = Parameters.GetDirectory(text);
			openFileDialog.Filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport";
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Multiselect = false;
			openFileDialog.CheckFileExists = true;
			openFileDialog.Title = "設定の読み込み";
			if (ValleLia.Application.ModalDialog.Show(openFileDialog, this) != DialogResult.OK)
			{
				return;
			}
			string directoryName = Path.GetDirectoryName(openFileDialog.FileName);
			Parameters.set_String(text, directoryName);
			PropertyImportSettings settings = new PropertyImportSettings();
			FileStream fileStream = null;
			try
			{
				fileStream = File.Open(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
				SettingsProvider settingsProvider = new SettingsProvider();
				settingsProvider.Read(fileStream);
				string @string = settingsProvider.GetString("Type", "");
				if (importType == DordeNoImportType.Illuminance && @string != "Illuminance")
				{
					MessageBox.ShowError("読み込み可能な情報が存在しません。", "設定の読み込み");
					if (fileStream != null)
					{
						fileStream.Close();
					}
					return;
				}
				if (importType == DordeNoImportType.Pressure && @string != "Pressure")
				{
					MessageBox.ShowError("読み込み可能な情報が存在しません。", "設定の読み込み");
					if (fileStream != null)
					{
						fileStream.Close();
					}
					return;
				}
				settings.Load(settingsProvider);
			}
			catch (Exception)
			{
				MessageBox.ShowError("ファイルの読み込みに失敗しました。", "設定の読み込み");
				return;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			// The user picks which of the file's presets to import; an empty choice does nothing.
			ListSelectDialog listSelectDialog = new ListSelectDialog(sameNameOption: false);
			listSelectDialog.Text = "設定の読み込み";
			listSelectDialog.Title = "名前";
			listSelectDialog.SetItem(settings.SettingNames, null);
			if (ValleLia.Application.ModalDialog.Show(listSelectDialog, this) != DialogResult.OK)
			{
				return;
			}
			string[] selectNames = listSelectDialog.GetSelectNames();
			if (selectNames.Length == 0)
			{
				return;
			}
			// Keeps the currently shown name so it can be reselected after the merge.
			string previousName = "";
			if (comboBoxReadSetting.Items.Count > 0)
			{
				previousName = comboBoxReadSetting.SelectedItem.ToString();
			}
			for (int i = 0; i < selectNames.Length; i++)
			{
				string settingName = selectNames[i];
				PropertyImportSetting info2;
				// A preset whose name already exists replaces the old one at the same index in
				// both lists, keeping them aligned. Other presets are appended. Names the file
				// cannot supply are skipped.
				if (propertyImportSettings.SettingNames.Contains(settingName))
				{
					info = new PropertyImportSetting();
					if (!settings.TryGetSetting(settingName, ref info))
					{
						continue;
					}
					int settingIndex = propertyImportSettings.IndexOf(settingName);
					propertyImportSettings.RemoveAt(settingIndex);
					propertyImportSettings.Insert(settingIndex, info);
					comboBoxReadSetting.Items.RemoveAt(settingIndex);
					comboBoxReadSetting.Items.Insert(settingIndex, info);
				}
				else
				{
					info2 = new PropertyImportSetting();
					if (settings.TryGetSetting(settingName, ref info2))
					{
						propertyImportSettings.Add(info2);
						comboBoxReadSetting.Items.Add(info2);
					}
				}
			}
			// If the previous name no longer exists, or nothing was selected, the first preset is
			// selected. The explicit handler call then regrids even when the index did not change.
			int previousIndex = propertyImportSettings.IndexOf(previousName);
			if (previousIndex == -1)
			{
				comboBoxReadSetting.SelectedIndex = 0;
			}
			else
			{
				comboBoxReadSetting.SelectedIndex = previousIndex;
			}
			ComboBoxReadSetting_SelectedIndexChanged(null, null);
			UpdateControls();
		}

		/// <summary>
		/// Exports chosen presets. The user picks names, the matching presets are cloned into a new
		/// collection, and a file name is proposed. The collection is written with a Type entry
		/// matching importType, which LoadToolStripMenuItem_Click checks on import.
		/// </summary>
		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListSelectDialog listSelectDialog = new ListSelectDialog(sameNameOption: false);
			listSelectDialog.Text = "設定の保存";
			listSelectDialog.Title = "名前";
			listSelectDialog.SetItem(propertyImportSettings.SettingNames, null);
			if (ValleLia.Application.ModalDialog.Show(listSelectDialog, this) != DialogResult.OK)
			{
				return;
			}
			string[] selectNames = listSelectDialog.GetSelectNames();
			if (selectNames.Length == 0)
			{
				return;
			}
			PropertyImportSettings infos = new PropertyImportSettings();
			for (int i = 0; i < selectNames.Length; i++)
			{
				string text = selectNames[i];
				infos.Add(propertyImportSettings[propertyImportSettings.IndexOf(text)].Clone());
			}
			string directoryKey = "Cmd.Drawing.PropertyImport.DordeNo.Setting.Directory";
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = Parameters.GetDirectory(directoryKey);
			saveFileDialog.Filter = "RebroDordeNoからの読み込み設定ファイル (*.RebroDordeNoJSONImport)|*.RebroDordeNoJSONImport";
			saveFileDialog.RestoreDirectory = true;
			string fileTitle = "";
			switch (importType)
			{
			case DordeNoImportType.Illuminance:
				fileTitle = "SPIDER+読み込み設定(照度測定(一般照明))";
				break;
			case DordeNoImportType.Pressure:
				fileTitle = "SPIDER+読み込み設定(圧力試験)";
				break;
			}
			// The proposed name is the type title, a dash and today's date as yyMMdd, then made
			// unique within the start directory.
			saveFileDialog.FileName = fileTitle + "- " + DateTime.Today.ToString("yyMMdd");
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
			saveFileDialog.Title = "設定の保存";
			if (ValleLia.Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
			{
				return;
			}
			Parameters.set_String(directoryKey, Path.GetDirectoryName(saveFileDialog.FileName));
			SettingsProvider settingsProvider = new SettingsProvider();
			switch (importType)
			{
			case DordeNoImportType.Illuminance:
				settingsProvider.set_String("Type", "Illuminance");
				break;
			case DordeNoImportType.Pressure:
				settingsProvider.set_String("Type", "Pressure");
				break;
			}
			// Presets are serialised into the provider before the file is created, so a failure
			// here leaves no file behind.
			if (!infos.Save(settingsProvider, asVer1: false))
			{
				MessageBox.ShowError("SPIDER+からの読み込み設定ファイルの保存に失敗しました。", "設定の保存");
				return;
			}
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates an existing file; write errors are reported, and the
				// stream is closed in the finally block.
				fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
				settingsProvider.Write(fileStream);
				return;
			}
			catch (Exception)
			{
				MessageBox.ShowError("SPIDER+からの読み込み設定ファイルの保存に失敗しました。", "設定の保存");
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// Disposes the designer components only on explicit disposal, and the finally block lets
		/// the base form finish disposing even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(disposing: false);
				return;
			}
			try
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing: true);
			}
		}

		/// <summary>
		/// Designer layout: creates the controls and menus, wires every event handler, and takes
		/// texts and positions from the form resources. It sets FormBorderStyle to None, which the
		/// constructor then overrides with Sizable.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Drawing.DordeNoImportDialog));
			this.comboBoxReadSetting = new ValleLia.Forms.Controls.ValueBox();
			this.flatButtonSetting = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSelectAll = new System.Windows.Forms.Button();
			this.buttonSelectAllOff = new System.Windows.Forms.Button();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.editContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.overWriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nameEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.editContextMenuStrip.SuspendLayout();
			this.settingContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.comboBoxReadSetting, "comboBoxReadSetting");
			this.comboBoxReadSetting.Name = "comboBoxReadSetting";
			this.comboBoxReadSetting.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxReadSetting.SelectedIndexChanged += new System.EventHandler(this.ComboBoxReadSetting_SelectedIndexChanged);
			resources.ApplyResources(this.flatButtonSetting, "flatButtonSetting");
			this.flatButtonSetting.DropDownButton = true;
			this.flatButtonSetting.FlatStyle = false;
			this.flatButtonSetting.Name = "flatButtonSetting";
			this.flatButtonSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterMiddle;
			this.flatButtonSetting.ButtonClick += new System.EventHandler(this.FlatButtonSetting_Click);
			resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
			this.flatButtonEdit.DropDownButton = true;
			this.flatButtonEdit.FlatStyle = false;
			this.flatButtonEdit.Name = "flatButtonEdit";
			this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterMiddle;
			this.flatButtonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.CenterMiddle;
			this.flatButtonEdit.ButtonClick += new System.EventHandler(this.FlatButtonEdit_ButtonClick);
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.UseVisualStyleBackColor = true;
			this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);
			resources.ApplyResources(this.buttonSelectAllOff, "buttonSelectAllOff");
			this.buttonSelectAllOff.Name = "buttonSelectAllOff";
			this.buttonSelectAllOff.UseVisualStyleBackColor = true;
			this.buttonSelectAllOff.Click += new System.EventHandler(this.ButtonSelectAllOff_Click);
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[1] { 0 };
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(DataGridView_CellEndEdit);
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.editContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[6] { this.newAddToolStripMenuItem, this.overWriteToolStripMenuItem, this.nameEditToolStripMenuItem, this.copyToolStripMenuItem, this.orderToolStripMenuItem, this.deleteToolStripMenuItem });
			this.editContextMenuStrip.Name = "settingContextMenuStrip";
			resources.ApplyResources(this.editContextMenuStrip, "editContextMenuStrip");
			this.newAddToolStripMenuItem.Name = "newAddToolStripMenuItem";
			resources.ApplyResources(this.newAddToolStripMenuItem, "newAddToolStripMenuItem");
			this.newAddToolStripMenuItem.Click += new System.EventHandler(this.NewAddToolStripMenuItem_Click);
			this.overWriteToolStripMenuItem.Name = "overWriteToolStripMenuItem";
			resources.ApplyResources(this.overWriteToolStripMenuItem, "overWriteToolStripMenuItem");
			this.overWriteToolStripMenuItem.Click += new System.EventHandler(this.OverWriteToolStripMenuItem_Click);
			this.nameEditToolStripMenuItem.Name = "nameEditToolStripMenuItem";
			resources.ApplyResources(this.nameEditToolStripMenuItem, "nameEditToolStripMenuItem");
			this.nameEditToolStripMenuItem.Click += new System.EventHandler(NameEditToolStripMenuItem_Click);
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(CopyToolStripMenuItem_Click);
			this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
			resources.ApplyResources(this.orderToolStripMenuItem, "orderToolStripMenuItem");
			this.orderToolStripMenuItem.Click += new System.EventHandler(this.OrderToolStripMenuItem_Click);
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[2] { this.loadToolStripMenuItem, this.saveToolStripMenuItem });
			this.settingContextMenuStrip.Name = "settingContextMenuStrip";
			resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
			this.loadToolStripMenuItem.Click += new System.EventHandler(LoadToolStripMenuItem_Click);
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Click += new System.EventHandler(SaveToolStripMenuItem_Click);
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.label1);
			base.Controls.Add(this.comboBoxReadSetting);
			base.Controls.Add(this.flatButtonSetting);
			base.Controls.Add(this.flatButtonEdit);
			base.Controls.Add(this.buttonSelectAll);
			base.Controls.Add(this.buttonSelectAllOff);
			base.Controls.Add(this.dataGridView);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DordeNoImportDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(DordeNoImportDialog_FormClosing);
			base.Load += new System.EventHandler(DordeNoImportDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.editContextMenuStrip.ResumeLayout(false);
			this.settingContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
