using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using LangText = ValleLia.Drawing.LanguageText.EntityTreeSettingsDialog;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 分類の設定ダイアログ: the name of the selected kind of the entity tree settings and its
	/// folders, either levels of properties (each level a property the elements are sorted by, the
	/// folder path built from the level names) or folders made by hand. OK writes them into the
	/// settings it was given; Abort asks the command to pick a property from an element
	/// (SpuitedProperty then adds it as a level).
	/// </summary>
	public class EntityTreeSettingsDialog : Form
	{
		private readonly Document document;
		private readonly EntityTreeSettings settings;
		private readonly int index;
		private readonly List<EntityTreeItem> items = new List<EntityTreeItem>();

		private TextBox nameTextBox;
		private ListBox itemListBox;
		private TextBox folderTextBox;
		private Button addLevelButton;
		private Button addFolderButton;
		private Button removeButton;
		private Button upButton;
		private Button downButton;
		private Button spuitButton;
		private Button okButton;
		private Button cancelButton;

		public EntityTreeSettingsDialog(Document document, EntityTreeSettings settings)
		{
			try
			{
				this.document = document;
				this.settings = settings;
				this.index = settings.SelectedIndex;
				InitializeComponent();
				nameTextBox.Text = settings.get_KindName(index);
				EntityTreeSetting setting = settings.get_ValueList(index);
				if (setting != null)
				{
					foreach (EntityTreeItem item in setting.List)
					{
						items.Add(Copy(item, item.TreeText));
					}
				}
				UpdateList(items.Count - 1);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		private void InitializeComponent()
		{
			var nameLabel = new Label();
			nameTextBox = new TextBox();
			itemListBox = new ListBox();
			folderTextBox = new TextBox();
			addLevelButton = new Button();
			addFolderButton = new Button();
			removeButton = new Button();
			upButton = new Button();
			downButton = new Button();
			spuitButton = new Button();
			okButton = new Button();
			cancelButton = new Button();
			SuspendLayout();
			nameLabel.Text = "分類名";
			nameLabel.SetBounds(12, 15, 70, 20);
			nameTextBox.SetBounds(88, 12, 284, 23);
			itemListBox.IntegralHeight = false;
			itemListBox.SetBounds(12, 44, 270, 220);
			itemListBox.SelectedIndexChanged += (s, e) => UpdateButtons();
			addLevelButton.Text = "仕分け追加";
			addLevelButton.SetBounds(288, 44, 84, 24);
			addLevelButton.Click += AddLevelButton_Click;
			removeButton.Text = "削除";
			removeButton.SetBounds(288, 74, 84, 24);
			removeButton.Click += RemoveButton_Click;
			upButton.Text = "▲";
			upButton.SetBounds(288, 104, 40, 24);
			upButton.Click += (s, e) => Move(-1);
			downButton.Text = "▼";
			downButton.SetBounds(332, 104, 40, 24);
			downButton.Click += (s, e) => Move(1);
			spuitButton.Text = "スポイト";
			spuitButton.SetBounds(288, 134, 84, 24);
			spuitButton.DialogResult = DialogResult.Abort;
			folderTextBox.SetBounds(12, 272, 270, 23);
			addFolderButton.Text = "フォルダ追加";
			addFolderButton.SetBounds(288, 271, 84, 24);
			addFolderButton.Click += AddFolderButton_Click;
			okButton.Text = "OK";
			okButton.SetBounds(216, 310, 75, 24);
			okButton.Click += OkButton_Click;
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(297, 310, 75, 24);
			var toolTip = new ToolTip();
			toolTip.SetToolTip(addLevelButton, LangText.ToolTipText01);
			toolTip.SetToolTip(removeButton, LangText.ToolTipText02);
			toolTip.SetToolTip(upButton, LangText.ToolTipText03);
			toolTip.SetToolTip(downButton, LangText.ToolTipText03);
			toolTip.SetToolTip(addFolderButton, LangText.ToolTipText04);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(384, 346);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "分類の設定";
			CancelButton = cancelButton;
			Controls.AddRange(new Control[] { nameLabel, nameTextBox, itemListBox, addLevelButton, removeButton, upButton, downButton, spuitButton, folderTextBox, addFolderButton, okButton, cancelButton });
			ResumeLayout(false);
		}

		/// <summary>
		/// The dialog edits the selected kind itself (Add and Copy edit the new kind made for them).
		/// </summary>
		public void SetEditMode()
		{
			Text = "分類の編集";
		}

		/// <summary>
		/// A property picked from an element becomes the last level.
		/// </summary>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			foreach (string id in propertyIDs)
			{
				AddLevel(id);
				break;
			}
		}

		private bool IsManual => items.Count >= 1 && string.IsNullOrEmpty(items[0].ParamKey);

		private static EntityTreeItem Copy(EntityTreeItem item, string treeText)
		{
			var copy = new EntityTreeItem(treeText, item.ParamKey);
			copy.Filter = item.Filter;
			copy.ShowAll = item.ShowAll;
			copy.HideUnset = item.HideUnset;
			copy.HideUnsupported = item.HideUnsupported;
			return copy;
		}

		/// <summary>
		/// The name of a level's key: a property's, else an entry of the "EntityTreeProperty" list
		/// (the default kinds' keys, such as BaseFloorName), else the key itself.
		/// </summary>
		internal static string PropertyName(string id)
		{
			PropertyInfo info = Application.PropertyInfos.FindInfo(id);
			if (info != null)
			{
				return info.Name;
			}
			ValueList list = Application.ValueLists["EntityTreeProperty"];
			string name = list != null ? list.get_NameOfValue(id) : null;
			return string.IsNullOrEmpty(name) ? id : name;
		}

		/// <summary>
		/// The key of a property chosen by category and name: its registered ID; a zone category of
		/// the spaces is "Zone.ZoneProperty_" and its name (as the entities give it); a free name is
		/// its own key.
		/// </summary>
		internal static string PropertyID(string category, string name)
		{
			var ids = Application.PropertyInfos.GetIDs(category, name, true);
			if (ids.Count > 0)
			{
				return ids[0];
			}
			return category == LangText.Text07 ? "Zone.ZoneProperty_" + name : name;
		}

		private void UpdateList(int selected)
		{
			itemListBox.BeginUpdate();
			itemListBox.Items.Clear();
			foreach (EntityTreeItem item in items)
			{
				// Levels show their property, indented by depth; hand-made folders their path depth.
				int depth = item.TreeText.Split('|').Length - 1;
				string text = new string(' ', depth * 2) + item.Text;
				if (item.Filter != null)
				{
					text += " [" + item.Filter + "]";
				}
				itemListBox.Items.Add(text);
			}
			itemListBox.EndUpdate();
			itemListBox.SelectedIndex = System.Math.Min(selected, items.Count - 1);
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			int selected = itemListBox.SelectedIndex;
			// A kind is either property levels or hand-made folders, never both.
			addLevelButton.Enabled = items.Count == 0 || !IsManual;
			spuitButton.Enabled = addLevelButton.Enabled;
			addFolderButton.Enabled = items.Count == 0 || IsManual;
			removeButton.Enabled = selected >= 0;
			upButton.Enabled = !IsManual && selected > 0;
			downButton.Enabled = !IsManual && selected >= 0 && selected < items.Count - 1;
		}

		/// <summary>
		/// The folder path of each level: the names of the levels above it and its own, joined by '|'.
		/// </summary>
		private void RebuildLevelPaths()
		{
			string path = null;
			for (int i = 0; i < items.Count; i++)
			{
				path = path == null ? items[i].Text : path + "|" + items[i].Text;
				items[i] = Copy(items[i], path);
			}
		}

		private void AddLevel(string id)
		{
			items.Add(new EntityTreeItem(PropertyName(id), id));
			RebuildLevelPaths();
			UpdateList(items.Count - 1);
		}

		private void AddLevelButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new EntityTreePropertySelectDialog(document.GetZoneSetting(false), document.GetCustomPropertySettings(false), document.GetLoadedExternalCustomPropertyNames()))
			{
				if (ValleLia.Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
				{
					return;
				}
				string id = PropertyID(dialog.SelectedCategory, dialog.SelectedProperty);
				if (string.IsNullOrEmpty(id))
				{
					return;
				}
				AddLevel(id);
				items[items.Count - 1].Filter = dialog.Filter;
				UpdateList(items.Count - 1);
			}
		}

		private void AddFolderButton_Click(object sender, EventArgs e)
		{
			string name = folderTextBox.Text.Trim().Replace("|", "");
			if (name.Length == 0)
			{
				return;
			}
			// A new folder goes under the selected one, else at the top.
			int selected = itemListBox.SelectedIndex;
			string path = selected >= 0 ? items[selected].TreeText + "|" + name : name;
			foreach (EntityTreeItem item in items)
			{
				if (item.TreeText == path)
				{
					ValleLia.Application.MessageBox.ShowError(string.Format(LangText.Error04, name));
					return;
				}
			}
			// Children follow their parent and its earlier children.
			int insert = selected + 1;
			while (selected >= 0 && insert < items.Count && items[insert].TreeText.StartsWith(items[selected].TreeText + "|"))
			{
				insert++;
			}
			if (selected < 0)
			{
				insert = items.Count;
			}
			items.Insert(insert, new EntityTreeItem(path, ""));
			folderTextBox.Text = "";
			UpdateList(insert);
		}

		private void RemoveButton_Click(object sender, EventArgs e)
		{
			int selected = itemListBox.SelectedIndex;
			if (selected < 0)
			{
				return;
			}
			if (IsManual)
			{
				// A folder goes with the folders below it.
				string path = items[selected].TreeText;
				items.RemoveAll(item => item.TreeText == path || item.TreeText.StartsWith(path + "|"));
			}
			else
			{
				items.RemoveAt(selected);
				RebuildLevelPaths();
			}
			UpdateList(selected);
		}

		private void Move(int step)
		{
			int selected = itemListBox.SelectedIndex;
			int target = selected + step;
			if (selected < 0 || target < 0 || target >= items.Count)
			{
				return;
			}
			EntityTreeItem item = items[selected];
			items[selected] = items[target];
			items[target] = item;
			RebuildLevelPaths();
			UpdateList(target);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			string name = nameTextBox.Text.Trim();
			if (name.Length == 0)
			{
				ValleLia.Application.MessageBox.ShowError(LangText.Error01);
				return;
			}
			int found = settings.FindKindNameIndex(name);
			if (found >= 0 && found != index)
			{
				ValleLia.Application.MessageBox.ShowError(LangText.Error02);
				return;
			}
			if (items.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError(LangText.Error03);
				return;
			}
			if (!IsManual)
			{
				var keys = new HashSet<string>();
				foreach (EntityTreeItem item in items)
				{
					if (!keys.Add(item.ParamKey))
					{
						ValleLia.Application.MessageBox.ShowError(string.Format(LangText.Error04, PropertyName(item.ParamKey)));
						return;
					}
				}
			}
			settings.set_KindName(index, name);
			EntityTreeSetting setting = settings.get_ValueList(index);
			setting.Clear();
			foreach (EntityTreeItem item in items)
			{
				setting.Add(item);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
