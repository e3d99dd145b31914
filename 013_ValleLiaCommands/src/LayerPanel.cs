using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands
{
	/// <summary>
	/// The layer panel of a drawing command: the layer that what the command makes is put on. The
	/// choice is kept in the drawing's settings under the panel's value type and layer key
	/// ("LayerPanel.Layer.&lt;type&gt;.&lt;key&gt;", the file under "LayerPanel.LayerFile.", the manual check under
	/// "LayerPanel.LayerManualChecked."), so the command finds it again next time. A change of the
	/// layer is passed on to the command's OnLayerChanged once EnabledEvent is on; the spuit button
	/// takes the layer of an entity from the drawing.
	/// </summary>
	public class LayerPanel : UserControl
	{
		private const string DefaultDivision = "汎用";

		private readonly FlowLayoutPanel flowPanel = new FlowLayoutPanel();
		private readonly CheckBox manualCheckBox = new CheckBox();
		private readonly LayerComboBox layerComboBox = new LayerComboBox();
		private readonly CheckBox spuitButton = new CheckBox();
		private readonly HelpIcon helpIcon = new HelpIcon();

		private Layers layers;
		private LayerComparer comparer;
		private DbEntities purposeMask;
		private LayerGroups layerGroups;
		private string layerKey = "";
		private string defaultLayerName = "";
		private bool purposeMode;
		private bool spuitCustomized;
		private bool updating;

		public LayerPanel(LayerPanelValueType valueType)
		{
			this.ValueType = valueType;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.flowPanel.AutoSize = true;
			this.flowPanel.WrapContents = false;
			this.flowPanel.Dock = DockStyle.Fill;

			this.manualCheckBox.Text = "手動";
			this.manualCheckBox.AutoSize = true;
			this.manualCheckBox.Visible = false;
			this.layerComboBox.Width = 200;
			this.layerComboBox.ValueType = valueType.ToString();
			this.spuitButton.Appearance = Appearance.Button;
			this.spuitButton.Text = "スポイト";
			this.spuitButton.AutoSize = true;
			this.helpIcon.Visible = false;

			this.manualCheckBox.Click += ManualCheckBox_Click;
			this.layerComboBox.SelectedChanged += LayerComboBox_SelectedChanged;
			this.layerComboBox.MaskStateChanged += MaskStateChanged;
			this.spuitButton.Click += SpuitButton_Click;

			this.flowPanel.Controls.AddRange(new Control[] { this.manualCheckBox, this.layerComboBox, this.spuitButton, this.helpIcon });
			this.Controls.Add(this.flowPanel);
		}

		/// <summary>The manual check box was clicked (its state is already changed).</summary>
		public event EventHandler ManualCheckClick;

		/// <summary>What the panel sets; its name is the type part of the settings keys.</summary>
		public LayerPanelValueType ValueType { get; private set; }

		/// <summary>The command the panel belongs to; it is told of every change of the layer.</summary>
		public Command Command
		{
			get { return this.layerComboBox.Command; }
			set { this.layerComboBox.Command = value; }
		}

		/// <summary>While off, a change of the layer is not passed on to the command.</summary>
		public bool EnabledEvent { get; set; }

		public Colors Colors { set { this.layerComboBox.Colors = value; } }
		public Widths Widths { get; set; }
		public PatternsEx Patterns { get; set; }
		public List<Purpose> Purposes { get; set; }
		public DbEntities PurposeEntities { get; set; }
		public Dictionary<uint, PartsSubSet> PartsSubSetDic { get; set; }
		public string SubKey { get; set; }

		/// <summary>The order of the layers in the list.</summary>
		public LayerComparer Comparer
		{
			set { this.comparer = value; UpdateList(); }
		}

		/// <summary>The layer groups; their names are the divisions a layer can be chosen from.</summary>
		public LayerGroups LayerGroups
		{
			get { return this.layerGroups; }
			set { this.layerGroups = value; }
		}

		/// <summary>In purpose mode only the layers of the purposes in PurposeMask are listed.</summary>
		public bool PurposeMode
		{
			set { this.purposeMode = value; UpdateList(); }
		}

		public DbEntities PurposeMask
		{
			get { return this.purposeMask; }
			set { this.purposeMask = value; UpdateList(); }
		}

		/// <summary>The layers of the drawing; setting them refills the list and keeps the chosen layer where it still stands.</summary>
		public Layers Layers
		{
			get { return this.layers; }
			set { this.layers = value; UpdateList(); }
		}

		public Layer SelectedLayer
		{
			get { return this.layerComboBox.SelectedLayer; }
			set { this.layerComboBox.SelectedLayer = value; }
		}

		/// <summary>
		/// The name of the chosen layer. Setting a name that no listed layer has leaves the choice as
		/// it is.
		/// </summary>
		public string LayerName
		{
			get { return this.layerComboBox.SelectedLayerName; }
			set
			{
				Layer layer = FindListedLayer(value);
				if (layer != null)
					this.SelectedLayer = layer;
			}
		}

		/// <summary>
		/// The key under which the choice is kept. Setting it chooses the layer kept for the key, or
		/// the default layer; when CreateLayerInSetLayerKey is on and no such layer stands, a new
		/// layer (ID 0, in the default design) is chosen, which GetLayerID creates when it is used.
		/// </summary>
		public string LayerKey
		{
			get { return this.layerKey; }
			set
			{
				this.layerKey = value ?? "";
				// A panel given only its key (Command.AddLayerPanel) takes the key's default layer name.
				if (string.IsNullOrEmpty(this.defaultLayerName) && this.layerKey.Length > 0)
					this.defaultLayerName = Application.get_DefaultLayerNames(this.layerKey) ?? "";
				SettingsProvider settings = GetSettings();
				string name = this.defaultLayerName;
				string file = "";
				bool manual = false;
				if (settings != null)
				{
					name = settings.GetString(SettingsKey("Layer"), name);
					file = settings.GetString(SettingsKey("LayerFile"), file);
					manual = settings.GetBoolean(SettingsKey("LayerManualChecked"), false);
				}
				this.updating = true;
				this.manualCheckBox.Checked = manual;
				this.updating = false;
				Layer layer = null;
				if (this.layers != null && !string.IsNullOrEmpty(name))
				{
					layer = this.layers.FindLayer(name, file) ?? FindListedLayer(name);
				}
				if (layer == null && this.CreateLayerInSetLayerKey && !string.IsNullOrEmpty(name))
				{
					layer = new Layer();
					layer.ID = 0;
					layer.Name = name;
					layer.Filename = "";
					layer.PenColor = (short)this.DefaultLayerPenColor;
					layer.PenWidth = (short)this.DefaultLayerPenWidth;
					layer.PenPattern = (short)this.DefaultLayerPenPattern;
				}
				if (layer != null)
					this.SelectedLayer = layer;
			}
		}

		/// <summary>While on, setting LayerKey makes the layer that does not stand yet.</summary>
		public bool CreateLayerInSetLayerKey { get; set; }

		/// <summary>The layer a key gets when none was chosen for it.</summary>
		public string DefaultLayerName { get { return this.defaultLayerName; } }

		/// <summary>The layer initial settings may choose the layer: it is not fixed by hand.</summary>
		public bool LayerInitialSetFlag { get { return !(this.ManualMode && this.ManualChecked); } }

		public int DefaultLayerPenColor { get; private set; } = 7;
		public int DefaultLayerPenWidth { get; private set; } = 1;
		public int DefaultLayerPenPattern { get; private set; } = 1;
		public int DefaultLayerSinglePenWidth { get; private set; } = 1;
		public int DefaultLayerSinglePenPattern { get; private set; } = 1;

		/// <summary>The command draws single lines: a new layer takes the single design.</summary>
		public bool SingleMode { get; set; }

		/// <summary>Manual mode shows the check box with which the layer is fixed by hand.</summary>
		public bool ManualMode
		{
			get { return this.manualCheckBox.Visible; }
			set { this.manualCheckBox.Visible = value; }
		}

		public bool ManualChecked
		{
			get { return this.manualCheckBox.Checked; }
			set
			{
				this.manualCheckBox.Checked = value;
				SaveSetting("LayerManualChecked", value);
			}
		}

		public bool SpuitButtonChecked
		{
			get { return this.spuitButton.Checked; }
			set { this.spuitButton.Checked = value; }
		}

		/// <summary>The division (layer group) the layers are chosen from.</summary>
		public string LayerDivision
		{
			get
			{
				SettingsProvider settings = GetSettings();
				return settings != null ? settings.GetString(SettingsKey("LayerDivision"), DefaultDivision) : DefaultDivision;
			}
			set
			{
				SaveSetting("LayerDivision", value ?? DefaultDivision);
				UpdateList();
			}
		}

		/// <summary>The names of the divisions.</summary>
		public string[] LayerDivisionItems
		{
			get
			{
				List<string> names = new List<string>();
				if (this.layerGroups != null)
				{
					foreach (LayerGroup group in this.layerGroups)
					{
						if (!names.Contains(group.Name))
							names.Add(group.Name);
					}
				}
				if (!names.Contains(DefaultDivision))
					names.Insert(0, DefaultDivision);
				return names.ToArray();
			}
		}

		/// <summary>On: only the layers of LayerDivision are listed.</summary>
		public bool LayerKubun
		{
			get
			{
				SettingsProvider settings = GetSettings();
				return settings != null && settings.GetBoolean(SettingsKey("LayerKubun"), false);
			}
			set
			{
				SaveSetting("LayerKubun", value);
				UpdateList();
			}
		}

		public void SetDefaultDesign(int penColor, int penWidth, int penPattern)
		{
			this.DefaultLayerPenColor = penColor;
			this.DefaultLayerPenWidth = penWidth;
			this.DefaultLayerPenPattern = penPattern;
		}

		public void SetDefaultSingleDesign(int penWidth, int penPattern)
		{
			this.DefaultLayerSinglePenWidth = penWidth;
			this.DefaultLayerSinglePenPattern = penPattern;
		}

		/// <summary>
		/// Sets the value type and the key; the default layer becomes the application's default
		/// layer name of the key, unless noChangeDefaultLayerName keeps the one set before.
		/// </summary>
		public void SetDefaultLayer(LayerPanelValueType valueType, string layerKey, bool noChangeDefaultLayerName)
		{
			this.ValueType = valueType;
			this.layerComboBox.ValueType = valueType.ToString();
			if (!noChangeDefaultLayerName)
			{
				this.defaultLayerName = string.IsNullOrEmpty(layerKey) ? "" : (Application.get_DefaultLayerNames(layerKey) ?? "");
			}
			this.LayerKey = layerKey;
		}

		/// <summary>The command takes the spuit over (it overrides StartSpuitLayer); the button then toggles through it.</summary>
		public void SpuitCommandCustomized()
		{
			this.spuitCustomized = true;
		}

		/// <summary>Chooses the layer as a script does: the command is told even while EnabledEvent is off.</summary>
		public void SetLayerForRebroScript(Layer layer)
		{
			bool enabledEvent = this.EnabledEvent;
			this.EnabledEvent = true;
			if (this.SelectedLayer == layer)
				LayerChanged();
			else
				this.SelectedLayer = layer;
			this.EnabledEvent = enabledEvent;
		}

		public void SetHelpIconPageName(string pageName)
		{
			this.helpIcon.PageName = pageName;
			this.helpIcon.Visible = !string.IsNullOrEmpty(pageName);
		}

		public void SetAllMask(uint id, string name, Mask mask)
		{
			this.layerComboBox.SetAllMask(id, name, mask);
		}

		public void AddLayoutMask(Layout layout)
		{
			this.layerComboBox.AddLayoutMask(layout);
		}

		public void SetCurrentLayoutMask(uint id)
		{
			this.layerComboBox.SetCurrentLayoutMask(id);
		}

		public void UpdateMask(Mask allMask, Layouts layouts, Viewports viewports)
		{
			this.layerComboBox.UpdateMask(allMask, layouts, viewports);
		}

		public void SetNewLayerMask(uint layerID, uint maskID, Mask mask)
		{
			this.layerComboBox.SetNewLayerMask(layerID, maskID, mask);
		}

		/// <summary>The drawing's layers changed (name, design): the list is drawn again.</summary>
		public void UpdateLayerInfo()
		{
			UpdateList();
			this.layerComboBox.Invalidate();
		}

		/// <summary>Another layer box (of a command's own panel) shows the same layers, choice and masks.</summary>
		public void CopyLayerComboBoxData(LayerComboBox comboBox)
		{
			comboBox.Copy(this.layerComboBox);
		}

		/// <summary>
		/// A mask of the layer was switched in a layer box: the flags of the layer go back to the
		/// drawing's masks (whole drawing, layouts, views) and the command is told.
		/// </summary>
		public void MaskStateChanged(object sender, Layer layer)
		{
			LayerComboBox comboBox = sender as LayerComboBox ?? this.layerComboBox;
			Command command = this.Command;
			if (layer == null || command == null || command.Database == null)
				return;
			Database database = command.Database;
			CopyLayerFlags(comboBox.AllMask.Mask, database.LayerMask, layer.ID);
			foreach (DropDownLayerComboBox.MaskItem item in comboBox.AllLayoutMasks)
			{
				Layout layout = database.Layouts[item.ID];
				if (layout != null)
					CopyLayerFlags(item.Mask, layout.LayerMask, layer.ID);
			}
			foreach (DropDownLayerComboBox.MaskItem item in comboBox.AllViewMasks)
			{
				Viewport viewport = database.Viewports[item.ID];
				if (viewport != null)
					CopyLayerFlags(item.Mask, viewport.LayerMask, layer.ID);
			}
			command.OnLayerMaskStateChanged();
		}

		private static void CopyLayerFlags(Mask from, Mask to, uint layerID)
		{
			if (from == null || to == null)
				return;
			to[layerID] = from[layerID];
		}

		private Layer FindListedLayer(string name)
		{
			List<Layer> list = this.layerComboBox.Layers;
			if (list == null || string.IsNullOrEmpty(name))
				return null;
			foreach (Layer layer in list)
			{
				if (layer.Name == name)
					return layer;
			}
			return null;
		}

		/// <summary>Fills the list: the drawing's layers, in purpose mode those of the allowed purposes, with a division on those of the division, in the comparer's order.</summary>
		private void UpdateList()
		{
			if (this.layers == null)
				return;
			List<Layer> list = new List<Layer>();
			bool kubun = this.LayerKubun;
			string division = kubun ? this.LayerDivision : null;
			foreach (Layer layer in this.layers.LayerCollection)
			{
				if (this.purposeMode && this.purposeMask != null && !this.purposeMask.Contains(layer.PurposeID))
					continue;
				if (kubun && division != DefaultDivision && layer.GroupName != division)
					continue;
				list.Add(layer);
			}
			if (this.comparer != null)
				list.Sort(this.comparer);
			Layer selected = this.SelectedLayer;
			this.updating = true;
			this.layerComboBox.Layers = list;
			if (selected != null)
			{
				Layer again = this.layers.FindLayer(selected.Name, selected.Filename);
				this.layerComboBox.SelectedLayer = again ?? selected;
			}
			this.updating = false;
		}

		private SettingsProvider GetSettings()
		{
			Command command = this.Command;
			return command != null && command.Database != null ? command.Database.Settings : null;
		}

		private string SettingsKey(string item)
		{
			return "LayerPanel." + item + "." + this.ValueType.ToString() + "." + this.layerKey;
		}

		private void SaveSetting(string item, string value)
		{
			SettingsProvider settings = GetSettings();
			if (settings != null)
				settings.SetValue(SettingsKey(item), value);
		}

		private void SaveSetting(string item, bool value)
		{
			SettingsProvider settings = GetSettings();
			if (settings != null)
				settings.SetBoolean(SettingsKey(item), value);
		}

		private void LayerChanged()
		{
			if (!this.EnabledEvent || this.Command == null)
				return;
			this.Command.OnLayerChanged();
		}

		private void LayerComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (this.updating)
				return;
			Layer layer = this.SelectedLayer;
			if (layer != null && this.EnabledEvent)
			{
				SaveSetting("Layer", layer.Name);
				SaveSetting("LayerFile", layer.Filename ?? "");
			}
			LayerChanged();
		}

		private void ManualCheckBox_Click(object sender, EventArgs e)
		{
			if (this.updating)
				return;
			SaveSetting("LayerManualChecked", this.manualCheckBox.Checked);
			this.ManualCheckClick?.Invoke(this, e);
		}

		private void SpuitButton_Click(object sender, EventArgs e)
		{
			Command command = this.Command;
			if (command == null)
				return;
			if (this.spuitCustomized)
			{
				// The command's StartSpuitLayer toggles the spuit and the button itself.
				this.spuitButton.Checked = !this.spuitButton.Checked;
				command.StartSpuitLayer();
			}
			else if (this.spuitButton.Checked)
				command.StartSpuitLayer();
			else
				command.CancelSpuit();
		}
	}
}
