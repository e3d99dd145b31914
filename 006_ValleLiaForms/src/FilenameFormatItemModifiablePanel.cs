using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// Raised by FilenameFormatItemModifiablePanel for a link component: a new one to add
	/// (ButtonAddClicked) or an existing one to change (LinkParameterClicked). Whoever handles it
	/// fills Component and calls Apply to put it into the panel.
	/// </summary>
	public class FilenameFormatLinkClickedArgs : EventArgs
	{
		private readonly FilenameFormatItemModifiablePanel panel;

		public FilenameFormatLinkClickedArgs(FilenameFormatItemModifiablePanel panel, FilenameFormatComponent component, bool isNew)
		{
			this.panel = panel;
			Component = component;
			IsNew = isNew;
		}

		/// <summary>
		/// The component to fill (a new one, or the clicked one)
		/// </summary>
		public FilenameFormatComponent Component { get; private set; }

		/// <summary>
		/// True when Component is not yet in the format
		/// </summary>
		public bool IsNew { get; private set; }

		/// <summary>
		/// The link items the component may take
		/// </summary>
		public List<FilenameFormatLinkItem> LinkItems
		{
			get { return panel.LinkItems; }
		}

		/// <summary>
		/// Puts Component into the panel: a new one after the selected component (at the end
		/// when none is selected), a changed one in place.
		/// </summary>
		public void Apply()
		{
			panel.ApplyComponent(Component, IsNew);
			IsNew = false;
		}
	}

	/// <summary>
	/// Raised when another format is chosen in the name box; SelectItem is the chosen format, or
	/// null when the name matches none.
	/// </summary>
	public class FilenameFormatNameSelectChangedArgs : EventArgs
	{
		public FilenameFormatNameSelectChangedArgs(FilenameFormatItem selectItem)
		{
			SelectItem = selectItem;
		}

		public FilenameFormatItem SelectItem { get; private set; }
	}

	/// <summary>
	/// Edits one filename format: its name (a text box, or a list of the formats in FormatItems)
	/// and its components, link items and literal text in order. The edits reach Item on Flush.
	/// </summary>
	[Designer(typeof(FilenameFormatItemModifiablePanelDesigner))]
	public class FilenameFormatItemModifiablePanel : UserControl
	{
		private readonly FilenameFormatItem item = new FilenameFormatItem();
		private readonly List<FilenameFormatLinkItem> linkItems = new List<FilenameFormatLinkItem>();
		private readonly List<FilenameFormatItem> formatItems = new List<FilenameFormatItem>();
		private readonly List<FilenameFormatComponent> components = new List<FilenameFormatComponent>();
		private ValueBox nameBox;
		private System.Windows.Forms.ListBox componentListBox;
		private TextBox textBox;
		private Button addLinkButton;
		private Button addTextButton;
		private Button removeButton;
		private bool updating;

		public FilenameFormatItemModifiablePanel()
		{
			nameBox = new ValueBox();
			componentListBox = new System.Windows.Forms.ListBox();
			textBox = new TextBox();
			addLinkButton = new Button();
			addTextButton = new Button();
			removeButton = new Button();
			SuspendLayout();
			nameBox.SetBounds(0, 0, 300, 22);
			nameBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			nameBox.SelectedIndexChanged += new EventHandler(NameBox_SelectedIndexChanged);
			componentListBox.SetBounds(0, 28, 220, 96);
			componentListBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
			componentListBox.DoubleClick += new EventHandler(ComponentListBox_DoubleClick);
			textBox.SetBounds(0, 130, 220, 22);
			textBox.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
			addLinkButton.Text = "項目の追加";
			addLinkButton.SetBounds(226, 28, 74, 24);
			addLinkButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			addLinkButton.Click += (sender, e) => OnLinkClicked(ButtonAddClicked, new FilenameFormatComponent(), true);
			removeButton.Text = "削除";
			removeButton.SetBounds(226, 58, 74, 24);
			removeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			removeButton.Click += new EventHandler(RemoveButton_Click);
			addTextButton.Text = "文字の追加";
			addTextButton.SetBounds(226, 129, 74, 24);
			addTextButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			addTextButton.Click += new EventHandler(AddTextButton_Click);
			Size = new Size(300, 156);
			Controls.AddRange(new Control[] { nameBox, componentListBox, textBox, addLinkButton, removeButton, addTextButton });
			ResumeLayout(false);
		}

		public event EventHandler<FilenameFormatLinkClickedArgs> ButtonAddClicked;

		public event EventHandler<FilenameFormatLinkClickedArgs> LinkParameterClicked;

		public event EventHandler<FilenameFormatNameSelectChangedArgs> NameSelectChanged;

		/// <summary>
		/// The format being edited
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FilenameFormatItem Item
		{
			get { return item; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<FilenameFormatLinkItem> LinkItems
		{
			get { return linkItems; }
		}

		/// <summary>
		/// The formats listed in the name box
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<FilenameFormatItem> FormatItems
		{
			get { return formatItems; }
		}

		/// <summary>
		/// Set by the local settings dialog while it edits its own list of formats
		/// </summary>
		[Browsable(false)]
		public bool LocalSettingMode { get; set; }

		public ValueBoxStyle NameBoxStyle
		{
			get { return nameBox.Style; }
			set { nameBox.Style = value; }
		}

		public bool NameEnabled
		{
			get { return nameBox.Enabled; }
			set { nameBox.Enabled = value; }
		}

		/// <summary>
		/// Shows Item and the names of FormatItems
		/// </summary>
		public void Initialize()
		{
			UpdateNameList(item.Name);
			LoadComponents();
		}

		/// <summary>
		/// Lists the names of FormatItems again and shows name in the name box
		/// </summary>
		public void UpdateNameList(string name)
		{
			updating = true;
			nameBox.Items.Clear();
			foreach (FilenameFormatItem formatItem in formatItems)
				nameBox.Items.Add(formatItem.Name);
			nameBox.Value = name ?? string.Empty;
			updating = false;
		}

		/// <summary>
		/// The name in the name box
		/// </summary>
		public string GetSelectedName()
		{
			return nameBox.Value;
		}

		/// <summary>
		/// Takes the format of that name from FormatItems into Item; false when there is none.
		/// </summary>
		public bool SelectName(string name)
		{
			return Select(formatItems.Find(formatItem => formatItem.Name == name));
		}

		/// <summary>
		/// Takes the first format of FormatItems with that string format into Item; false when
		/// there is none.
		/// </summary>
		public bool SelectNameByFormat(string format)
		{
			return Select(formatItems.Find(formatItem => formatItem.GetStringFormat() == format));
		}

		/// <summary>
		/// Writes the name and the components into Item
		/// </summary>
		public void Flush()
		{
			Flush(true);
		}

		/// <summary>
		/// Writes the components into Item, and the name when withName is true
		/// </summary>
		public void Flush(bool withName)
		{
			if (withName)
				item.Name = nameBox.Value;
			List<StringConvert.FormatComponent> formats = new List<StringConvert.FormatComponent>();
			foreach (FilenameFormatComponent component in components)
				formats.Add(component.GetFormatComponent());
			item.UpdateByStringFormat(StringConvert.JoinStringFormat(formats));
		}

		internal void ApplyComponent(FilenameFormatComponent component, bool isNew)
		{
			if (isNew)
			{
				int index = componentListBox.SelectedIndex;
				index = (index < 0) ? components.Count : index + 1;
				components.Insert(index, component);
				ShowComponents(index);
			}
			else
			{
				ShowComponents(components.IndexOf(component));
			}
		}

		private bool Select(FilenameFormatItem formatItem)
		{
			if (formatItem == null)
				return false;
			item.Copy(formatItem);
			updating = true;
			nameBox.Value = formatItem.Name;
			updating = false;
			LoadComponents();
			NameSelectChanged?.Invoke(this, new FilenameFormatNameSelectChangedArgs(formatItem));
			return true;
		}

		private void LoadComponents()
		{
			components.Clear();
			foreach (FilenameFormatComponent component in item.Components)
				components.Add(component.Clone());
			ShowComponents(-1);
		}

		private void ShowComponents(int selectedIndex)
		{
			componentListBox.BeginUpdate();
			componentListBox.Items.Clear();
			foreach (FilenameFormatComponent component in components)
				componentListBox.Items.Add(component.Linked ? "[" + component.LinkItem.Name + "]" : component.Text);
			componentListBox.SelectedIndex = (selectedIndex < components.Count) ? selectedIndex : -1;
			componentListBox.EndUpdate();
		}

		private void OnLinkClicked(EventHandler<FilenameFormatLinkClickedArgs> handler, FilenameFormatComponent component, bool isNew)
		{
			handler?.Invoke(this, new FilenameFormatLinkClickedArgs(this, component, isNew));
		}

		private void NameBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating)
				return;
			if (!SelectName(nameBox.Value))
				NameSelectChanged?.Invoke(this, new FilenameFormatNameSelectChangedArgs(null));
		}

		private void ComponentListBox_DoubleClick(object sender, EventArgs e)
		{
			int index = componentListBox.SelectedIndex;
			if (index < 0)
				return;
			FilenameFormatComponent component = components[index];
			if (component.Linked)
			{
				OnLinkClicked(LinkParameterClicked, component, false);
			}
			else
			{
				textBox.Text = component.Text;
			}
		}

		private void AddTextButton_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(textBox.Text))
				return;
			FilenameFormatComponent component = new FilenameFormatComponent();
			component.Text = textBox.Text;
			ApplyComponent(component, true);
			textBox.Text = string.Empty;
		}

		private void RemoveButton_Click(object sender, EventArgs e)
		{
			int index = componentListBox.SelectedIndex;
			if (index < 0)
				return;
			components.RemoveAt(index);
			ShowComponents(System.Math.Min(index, components.Count - 1));
		}
	}
}
