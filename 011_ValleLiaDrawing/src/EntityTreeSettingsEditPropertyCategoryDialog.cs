/*
 * A modal dialog that edits an ordered list of property IDs. The constructor copies
 * settings.GetListParams into keys, and the list box shows each key through
 * EntityTreeSettingsDialog.PropertyName. Add, remove and move edit keys and then redraw the list
 * through UpdateList. A new ID is built from the category and property combo boxes with
 * EntityTreeSettingsDialog.PropertyID. The categories are filled once in OnLoad, so
 * CustomPropertySettings and ZoneCategories must be set before the dialog is shown. Only OK writes
 * keys back; Cancel and the spuit button (Abort) close without writing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using LangText = ValleLia.Drawing.LanguageText.EntityTreeSettingsEditPropertyCategoryDialog;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The properties the entity list of the selected kind shows as columns: chosen by category and
	/// name (the spaces also offer the zone categories), ordered, removed. OK writes them with
	/// EntityTreeSettings.SetListValueList; Abort asks the command to pick a property from an
	/// element (SpuitedProperty then adds it).
	/// </summary>
	public class EntityTreeSettingsEditPropertyCategoryDialog : Form
	{
		private readonly EntityTreeSettings settings;
		private readonly PropertyInfos propertyInfos;
		private readonly LoadedExternalPropertyNames loadedExternalPropertyNames;
		/// <summary>
		/// keys is the working copy; settings stays unchanged until OK is pressed.
		/// </summary>
		private readonly List<string> keys = new List<string>();
		private bool categoriesFilled;

		private ListBox keyListBox;
		private ComboBox categoryComboBox;
		private ComboBox propertyComboBox;
		private Button addButton;
		private Button removeButton;
		private Button upButton;
		private Button downButton;
		private Button spuitButton;
		private Button okButton;
		private Button cancelButton;

		public EntityTreeSettingsEditPropertyCategoryDialog(EntityTreeSettings settings, PropertyInfos propertyInfos, LoadedExternalPropertyNames loadedExternalPropertyNames)
		{
			try
			{
				this.settings = settings;
				this.propertyInfos = propertyInfos ?? Application.PropertyInfos;
				this.loadedExternalPropertyNames = loadedExternalPropertyNames;
				InitializeComponent();
				// A null from GetListParams gives an empty list.
				keys.AddRange(settings.GetListParams() ?? new string[0]);
				// With no keys, Min(0, -1) sets SelectedIndex to -1, which disables remove, up and
				// down.
				UpdateList(0);
			}
			catch
			{
				// The half-built form is disposed before the exception is rethrown, so its
				// controls are released.
				Dispose(true);
				throw;
			}
		}

		/// <summary>The zone categories of the drawing and its references, offered under the spaces.</summary>
		public System.Collections.Specialized.StringCollection ZoneCategories { get; set; }

		/// <summary>The drawing's custom properties, whose categories are offered too.</summary>
		public CustomPropertySettings CustomPropertySettings { get; set; }

		private void InitializeComponent()
		{
			keyListBox = new ListBox();
			categoryComboBox = new ComboBox();
			propertyComboBox = new ComboBox();
			addButton = new Button();
			removeButton = new Button();
			upButton = new Button();
			downButton = new Button();
			spuitButton = new Button();
			okButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			keyListBox.IntegralHeight = false;
			keyListBox.SetBounds(12, 12, 270, 220);
			keyListBox.SelectedIndexChanged += (s, e) => UpdateButtons();
			categoryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			categoryComboBox.SetBounds(12, 240, 130, 23);
			categoryComboBox.SelectedIndexChanged += CategoryComboBox_SelectedIndexChanged;
			propertyComboBox.SetBounds(148, 240, 134, 23);
			addButton.Text = "追加";
			addButton.SetBounds(288, 239, 84, 24);
			addButton.Click += AddButton_Click;
			removeButton.Text = "削除";
			removeButton.SetBounds(288, 12, 84, 24);
			removeButton.Click += RemoveButton_Click;
			upButton.Text = "▲";
			upButton.SetBounds(288, 42, 40, 24);
			upButton.Click += (s, e) => Move(-1);
			downButton.Text = "▼";
			downButton.SetBounds(332, 42, 40, 24);
			downButton.Click += (s, e) => Move(1);
			spuitButton.Text = "スポイト";
			spuitButton.SetBounds(288, 72, 84, 24);
			spuitButton.DialogResult = DialogResult.Abort;
			okButton.Text = "OK";
			okButton.SetBounds(216, 278, 75, 24);
			okButton.Click += OkButton_Click;
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(297, 278, 75, 24);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(384, 314);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "一覧のプロパティ";
			CancelButton = cancelButton;
			Controls.AddRange(new Control[] { keyListBox, categoryComboBox, propertyComboBox, addButton, removeButton, upButton, downButton, spuitButton, okButton, cancelButton });
			ResumeLayout(false);
		}

		/// <summary>
		/// A property picked from an element is added at the end.
		/// </summary>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			// Only the first ID is used: the loop breaks after one AddKey. An empty sequence adds
			// nothing, and a duplicate shows the error message.
			foreach (string id in propertyIDs)
			{
				AddKey(id);
				break;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The categories wait for CustomPropertySettings, which the command sets after construction.
			if (!categoriesFilled)
			{
				// The flag is set before filling, so a second OnLoad does not add the categories
				// twice.
				categoriesFilled = true;
				foreach (string category in CustomPropertySettings != null ? propertyInfos.GetCategoryList(loadedExternalPropertyNames, CustomPropertySettings) : propertyInfos.GetCategoryList(loadedExternalPropertyNames))
				{
					categoryComboBox.Items.Add(category);
				}
				if (categoryComboBox.Items.Count > 0)
				{
					// Selecting index 0 raises CategoryComboBox_SelectedIndexChanged, which fills
					// the property box for the first category.
					categoryComboBox.SelectedIndex = 0;
				}
			}
		}

		private void CategoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			string category = categoryComboBox.SelectedItem as string;
			propertyComboBox.Items.Clear();
			propertyComboBox.Text = "";
			if (category == null)
			{
				return;
			}
			// The Text03 branch has no return. The zone categories are listed first, and then the
			// normal names of that category are appended after them.
			if (category == LangText.Text03 && ZoneCategories != null)
			{
				foreach (string zoneCategory in ZoneCategories)
				{
					propertyComboBox.Items.Add(zoneCategory);
				}
			}
			else if ((category == LangText.Text02 || category.StartsWith(LangText.Text02 + "[")) && CustomPropertySettings != null)
			{
				// This covers the plain Text02 title and titles that start with Text02 followed by
				// "[". The title is turned into a category name before its custom properties are
				// listed.
				foreach (CustomPropertySetting setting in CustomPropertySettings.GetCustomPropertySettings(CustomPropertySetting.ToCategoryNameFromCategoryTitle(category)))
				{
					propertyComboBox.Items.Add(setting.PropertyName);
				}
				return;
			}
			foreach (string name in propertyInfos.GetNameList(category, true))
			{
				// Names already listed, for example a zone category with the same text, are
				// skipped.
				if (!propertyComboBox.Items.Contains(name))
				{
					propertyComboBox.Items.Add(name);
				}
			}
		}

		private void UpdateList(int selected)
		{
			keyListBox.BeginUpdate();
			keyListBox.Items.Clear();
			foreach (string key in keys)
			{
				keyListBox.Items.Add(EntityTreeSettingsDialog.PropertyName(key));
			}
			keyListBox.EndUpdate();
			// Clamping keeps a valid selection after a removal. Example: keys a,b,c with c
			// selected; removing c calls UpdateList(2), and Min(2, 1) selects b.
			keyListBox.SelectedIndex = System.Math.Min(selected, keys.Count - 1);
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			int selected = keyListBox.SelectedIndex;
			removeButton.Enabled = selected >= 0;
			upButton.Enabled = selected > 0;
			downButton.Enabled = selected >= 0 && selected < keys.Count - 1;
		}

		private void AddKey(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}
			if (keys.Contains(key))
			{
				ValleLia.Application.MessageBox.ShowError(LangText.Text01);
				return;
			}
			keys.Add(key);
			UpdateList(keys.Count - 1);
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			string category = categoryComboBox.SelectedItem as string;
			// The property box is not a drop-down list, so a typed name is accepted too.
			// Surrounding spaces are trimmed.
			string name = propertyComboBox.Text.Trim();
			if (category == null || name.Length == 0)
			{
				return;
			}
			AddKey(EntityTreeSettingsDialog.PropertyID(category, name));
		}

		private void RemoveButton_Click(object sender, EventArgs e)
		{
			int selected = keyListBox.SelectedIndex;
			if (selected >= 0)
			{
				keys.RemoveAt(selected);
				UpdateList(selected);
			}
		}

		private void Move(int step)
		{
			int selected = keyListBox.SelectedIndex;
			int target = selected + step;
			if (selected < 0 || target < 0 || target >= keys.Count)
			{
				return;
			}
			// Example: keys a,b,c with c selected and step -1 become a,c,b, and the selection
			// moves to index 1.
			string key = keys[selected];
			keys[selected] = keys[target];
			keys[target] = key;
			UpdateList(target);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal dialog after the keys are written.
			settings.SetListValueList(keys);
			DialogResult = DialogResult.OK;
		}
	}
}
