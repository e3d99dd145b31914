/*
 * A dialog for entering a flow's name, color, layer division, layer and parts subset, which reads
 * the layers and parts subsets from the document's database. After construction it expects
 * Initialize, which fills the layer-by-division map that the division and layer handlers look up.
 * Picking a division selects its first layer, and ChangeSelectedLayer rebuilds the parts subset
 * list from that layer's purpose and proposes a name from it. The isSkipEvent flag, shared by the
 * handlers, keeps programmatic value changes from counting as user edits. When the dialog closes
 * with OK, an empty name or a name already in usedNames keeps it open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class AutomaticShaftRouteCreateFlowSettingEditDialog : Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.ValueBox nameValueBox;
		private ValleLia.Forms.Controls.ColorComboBox colorComboBox;
		private ValleLia.Forms.Controls.ValueBox layerDivisionValueBox;
		private PartsSubsetTreeComboBox partsSubSetComboBox;
		private ValleLia.Forms.Controls.Label operationLabel;
		private ValleLia.Forms.Controls.ValueBox layerValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// True while code sets control values itself, so NameValueBox_ValueChanged and
        /// LayerDivisionValueBox_SelectedIndexChanged ignore the events this raises.
        /// </summary>
        private bool isSkipEvent = false;
        /// <summary>
        /// Becomes true on the first name edit made outside isSkipEvent; after that,
        /// ChangeSelectedLayer no longer replaces the name with one derived from the layer.
        /// </summary>
        private bool isChangedAtDefaultName = false;

        ValleLia.Databases.Document document = null;
        /// <summary>
        /// Names that count as taken, both when proposing defaults and in the OK check.
        /// </summary>
        StringCollection usedNames = null;
        /// <summary>
        /// Keyed by purpose category group name, each list sorted by layer name; stays null until
        /// Initialize runs.
        /// </summary>
        Dictionary<string, List<Layer>> layersOfDivision = null;

        /// <summary>
        /// ID of the layer shown in layerValueBox, 0 when none; it is written only by
        /// ChangeSelectedLayer.
        /// </summary>
        uint selectedLayerID = 0;

        public AutomaticShaftRouteCreateFlowSettingEditDialog(ValleLia.Databases.Document document, Colors colors, bool isNotBlackBack, StringCollection usedNames)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
            bool success = false;
            // If any setup step throws, the finally block disposes the half-built form before the
            // exception leaves the constructor.
            try
            {
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

                this.document = document;
                this.usedNames = usedNames;

                if (isNotBlackBack)
                    this.colorComboBox.NotBlackBack = true;

                this.colorComboBox.Colors = colors;
                // Starts on color number 0, so the first ChangeSelectedLayer (with no previous
                // layer) leaves the flow color as set here or by FlowColor.
                this.colorComboBox.ColorNo = 0;
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }

		/// <summary>
		/// 使用されているリソースに対してクリーンアップを実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Designer components are released only on an explicit dispose, not from a finalizer.
            if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateFlowSettingEditDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.colorComboBox = new ValleLia.Forms.Controls.ColorComboBox();
			this.layerDivisionValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.operationLabel = new ValleLia.Forms.Controls.Label();
			this.layerValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.partsSubSetComboBox = new ValleLia.Commands.Facility.PartsSubsetTreeComboBox();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// nameValueBox
			// 
			resources.ApplyResources(this.nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.OwnerDropDown = true;
			this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);
			// 
			// colorComboBox
			// 
			resources.ApplyResources(this.colorComboBox, "colorComboBox");
			this.colorComboBox.BoxOnly = false;
			this.colorComboBox.Name = "colorComboBox";
			// 
			// layerDivisionValueBox
			// 
			resources.ApplyResources(this.layerDivisionValueBox, "layerDivisionValueBox");
			this.layerDivisionValueBox.Name = "layerDivisionValueBox";
			this.layerDivisionValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.layerDivisionValueBox.SelectedIndexChanged += new System.EventHandler(this.LayerDivisionValueBox_SelectedIndexChanged);
			// 
			// operationLabel
			// 
			resources.ApplyResources(this.operationLabel, "operationLabel");
			this.operationLabel.Name = "operationLabel";
			this.operationLabel.PathEllipsis = true;
			this.operationLabel.UseMnemonic = false;
			// 
			// layerValueBox
			// 
			resources.ApplyResources(this.layerValueBox, "layerValueBox");
			this.layerValueBox.Name = "layerValueBox";
			this.layerValueBox.OwnerDrawItem = true;
			this.layerValueBox.OwnerDropDown = true;
			this.layerValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.layerValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.LayerValueBox_DrawItem);
			this.layerValueBox.PrevItem += new System.EventHandler(this.LayerValueBox_PrevItem);
			this.layerValueBox.NextItem += new System.EventHandler(this.LayerValueBox_NextItem);
			this.layerValueBox.DropDown += new System.EventHandler(this.LayerValueBox_DropDown);
			// 
			// partsSubSetComboBox
			// 
			resources.ApplyResources(this.partsSubSetComboBox, "partsSubSetComboBox");
			this.partsSubSetComboBox.Expand = true;
			this.partsSubSetComboBox.IsBusduct = false;
			this.partsSubSetComboBox.Name = "partsSubSetComboBox";
			// 
			// AutomaticShaftRouteCreateFlowSettingEditDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.layerValueBox);
			this.Controls.Add(this.operationLabel);
			this.Controls.Add(this.partsSubSetComboBox);
			this.Controls.Add(this.layerDivisionValueBox);
			this.Controls.Add(this.colorComboBox);
			this.Controls.Add(this.nameValueBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticShaftRouteCreateFlowSettingEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutomaticShaftRouteCreateFlowSettingEditDialog_FormClosing);
			this.ResumeLayout(false);

		}
        #endregion

		/// <summary>
		/// True when either the electric option or electric mode is on; Initialize then keeps only
		/// electric purposes and the 電気 division.
		/// </summary>
		static bool IsElectricOnly
		{
			get
			{
				return ValleLia.Application.Info.ElectricOption || ValleLia.Application.ElectricMode;
			}
		}


        #region プロパティ

        public string FlowName
		{
			get { return this.nameValueBox.Value; }
			set { this.nameValueBox.Value = value; }
		}

		public short FlowColor
		{
			get { return this.colorComboBox.ColorNo; }
			set { this.colorComboBox.ColorNo = value; }
		}

		public uint LayerID
		{
			get { return this.selectedLayerID; }
			set
			{
                // The division is set before the layer, so the division box matches the layer's
                // purpose category; an unknown layer or purpose leaves no division selected
                // because of the clear just below.
                Layer layer = this.document.Database.Layers.FindLayer(value);
                this.PurposeCategoryGroupName = "";
                if (layer != null)
                {
                    uint purposeID = layer.PurposeID;
                    Purpose purpose = this.document.Database.FindEntity(purposeID) as Purpose;
                    if (purpose != null)
                        this.PurposeCategoryGroupName = purpose.PurposeCategory.GroupName;
                }

                // Called last, so value ends up as the selected layer whatever the division change
                // above did.
                this.ChangeSelectedLayer(value);
			}
		}

        public uint PartsSubSetID
        {
            get
            {
                // Returns 0 when nothing is selected or the selection is not a PartsSubSet; the
                // setter likewise clears the selection for an ID that is not a PartsSubSet.
                PartsSubSet partsSubSet = this.partsSubSetComboBox.SelectedObject as PartsSubSet;
                if (partsSubSet == null)
                    return 0;
                else
                    return partsSubSet.ID;
            }

            set
            {
                PartsSubSet partsSubSet = this.document.Database.FindEntity(value) as PartsSubSet;
                if (partsSubSet != null)
                {
                    this.partsSubSetComboBox.SelectedObject = partsSubSet;
                }
                else
                {
                    this.partsSubSetComboBox.SelectedObject = null;
                }
            }
        }

        public string PurposeCategoryGroupName
        {
            get
            {
                // Gives the item's Value (the group name), not the display name shown to the user.
                ValueListItem valueListItem = this.layerDivisionValueBox.SelectedItem as ValueListItem;
                if (valueListItem == null)
                    return "";

                return valueListItem.Value;
            }

            set
            {
                // Selects the first item whose value equals the given name; when none matches, the
                // index becomes -1 and nothing is selected.
                for (int i = 0; i < this.layerDivisionValueBox.Items.Count; i++)
                {
                    ValueListItem valueListItem = this.layerDivisionValueBox.Items[i] as ValueListItem;
                    if (valueListItem != null && value == valueListItem.Value)
                    {
                        this.layerDivisionValueBox.SelectedIndex = i;
                        return;
                    }
                }

                this.layerDivisionValueBox.SelectedIndex = -1;
            }
        }

        #endregion

        public bool Initialize()
        {
            // Events stay suppressed while the lists and the default name are filled, and are
            // re-enabled only near the end.
            this.isSkipEvent = true;

            PartsSubSetOrder partsSubSetOrder = new PartsSubSetOrder();
            partsSubSetOrder.Load(this.document.Database.DocumentSettings);
            // Orders the parts subset tree by the order stored in the document settings.
            this.partsSubSetComboBox.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(partsSubSetOrder);

            {
            	this.layersOfDivision = new Dictionary<string, List<Layer>>();

				DbEntities purposes = this.document.Database.FindEntities(typeof(Purpose));
				DbEntities elPurposes = new DbEntities();
				// Electric rack, duct, busduct, pipe and cable-pipe purposes are always kept;
				// other purposes are kept only when not in electric-only mode and they are pipe or
				// duct.
				foreach (Purpose purpose in purposes)
				{
					bool ret = false;
					if (purpose.IsElRack() || purpose.IsElDuct() || purpose.IsElBusduct() 
						|| purpose.IsElPipe() || purpose.IsElCablePipe())
					{
						ret = true;
					}
					if (!ret)
					{
						if (IsElectricOnly)
						{
							continue;
						}
						if (!(purpose.IsPipe() || purpose.IsDuct()))
						{
							continue;
						}
					}
					elPurposes.Add(purpose);
				}

                // Layers are grouped by the category group name of their purpose; layers whose
                // purpose was filtered out or has no category are left out, so every key in the
                // map has at least one layer.
                foreach (Layer layer in this.document.Layers.LayerCollection)
                {
                    if (elPurposes.Contains(layer.PurposeID))
                    {
						Purpose purpose = (Purpose)elPurposes[layer.PurposeID];
						PurposeCategory category = Application.PurposeList.GetPurposeCategory(purpose.PurposeType);
						if (category != null)
						{
							string div = category.GroupName;

							List<Layer> layers = null;
							if (!this.layersOfDivision.TryGetValue(div, out layers))
							{
								layers = new List<Layer>();
								this.layersOfDivision[div] = layers;
							}

							layers.Add(layer);
						}
					}
                }

                foreach (List<Layer> layers in this.layersOfDivision.Values)
                {
                    layers.Sort(this.document.GetLayerComparer(LayerOrder.Key.NameValue));
                }
            }

            {
                ValueList valuelist = new ValueList();

                // Divisions follow the order of Application.PurposeList and include only groups
                // that have layers; several categories can share a group, so each group is added
                // once.
                foreach (PurposeCategory purposeDivision in Application.PurposeList)
                {
					if (IsElectricOnly)
					{
						if (purposeDivision.GroupName != "電気")
							continue;
					}

                    if (!this.layersOfDivision.ContainsKey(purposeDivision.GroupName))
                        continue;

                    if (!valuelist.ContainsValue(purposeDivision.GroupName))
                        valuelist.Add(new ValueListItem(purposeDivision.DisplayGroupName, purposeDivision.GroupName));
                }

                foreach (ValueListItem item in valuelist)
                    this.layerDivisionValueBox.Items.Add(item);

                // With no usable division the method returns false without re-enabling events or
                // setting a name.
                if (this.layerDivisionValueBox.Items.Count == 0)
                    return false;

                this.layerDivisionValueBox.SelectedIndex = 0;
            }
			{
				string str;

				// Finds the first free default name: if the base name is taken it tries " (2)",
				// then " (3)" and so on; for example, when the base and " (2)" are both used, the
				// result is " (3)".
				int seq = 2;

				Int32 id;
				string name = "新規系統";
				string nameSeq = name;

				while (this.usedNames.Contains(nameSeq))
				{
					id = (seq);

					str = name + " (" + id + ")";

					nameSeq = str;
					seq++;
				}
				this.nameValueBox.Value = nameSeq;
			}

            this.isSkipEvent = false;

            // The division selection above was made while events were suppressed, so the handler
            // is run by hand here to select the first layer of the first division.
            this.LayerDivisionValueBox_SelectedIndexChanged(this, null);

            return true;
        }

        /// <summary>
        /// Only edits made while events are not suppressed mark the name as chosen by the user.
        /// </summary>
        private void NameValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;

            this.isChangedAtDefaultName = true;
        }

        private void LayerDivisionValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;

			string empty = "";
			// Nothing happens when no division is selected or its group has no entry in the map.
			if (this.layerDivisionValueBox.Value == empty)
                return;

            List<Layer> layers = null;
            if (!this.layersOfDivision.TryGetValue(((ValueListItem)this.layerDivisionValueBox.SelectedItem).Value, out layers))
                return;

            uint layerId;
            // The first layer in name order becomes the selection; an empty list would give layer
            // ID 0.
            if (layers.Count == 0)
                layerId = 0;
            else
                layerId = layers[0].ID;

            this.ChangeSelectedLayer(layerId);
            this.layerValueBox.Invalidate();
        }

        /// <summary>
        /// Instead of a plain list, a layer drop-down is placed over the box's screen bounds and
        /// filled with the current division's layers; the chosen layer comes back through
        /// LayerValueBox_DrowDownSelected.
        /// </summary>
        private void LayerValueBox_DropDown(object sender, EventArgs e)
        {
			string empty = "";
			if (this.layerDivisionValueBox.Value == empty)
                return;

            List<Layer> layers = null;
            if (!this.layersOfDivision.TryGetValue(((ValueListItem)this.layerDivisionValueBox.SelectedItem).Value, out layers))
                return;

            Rectangle rect = this.layerValueBox.BoxBounds;
            Rectangle screenRect = this.layerValueBox.RectangleToScreen(rect);

            DropDownLayer2 dropDownLayer = new DropDownLayer2(false);
            dropDownLayer.SetColors(this.document.Database.Colors);
            dropDownLayer.SetLayers(layers);
            dropDownLayer.SetOwnerBounds(screenRect);
            dropDownLayer.Selected += new EventHandler(LayerValueBox_DrowDownSelected);

            dropDownLayer.Show();
        }

        /// <summary>
        /// Ignores senders that are not the layer drop-down and closes without a chosen layer.
        /// </summary>
        private void LayerValueBox_DrowDownSelected(object sender, EventArgs e)
        {
            DropDownLayer2 dropDownLayer = sender as DropDownLayer2;
            if (dropDownLayer == null)
                return;

            Layer layer = dropDownLayer.SelectedLayer;
            if (layer == null)
                return;

            this.ChangeSelectedLayer(layer.ID);
            this.layerValueBox.Invalidate();
        }

        /// <summary>
        /// Draws the selected layer's name, with its pen color when that color index exists in the
        /// document colors, and an empty item when no layer is selected.
        /// </summary>
        private void LayerValueBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Layer layer = this.document.Database.Layers.FindLayer(this.selectedLayerID);
            if (layer != null)
            {
                if (this.document.Database.Colors.IsEnableIndex(layer.PenColor))
                {
                    Colors.ColorItem item = this.document.Database.Colors[layer.PenColor];
                    ValleLia.Forms.ControlPaint.DrawRGBColorItem(e.Graphics, (uint)item.Color.ToArgb(), layer.Name, e.Font, e.Bounds, e.ForeColor, e.BackColor);
                }
                else
                {
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, layer.Name, e.Font, e.Bounds, e.ForeColor, e.BackColor);
                }
            }
            else
            {
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, "", e.Font, e.Bounds, e.ForeColor, e.BackColor);
            }
        }

        private void LayerValueBox_NextItem(object sender, EventArgs e)
        {
        }

        private void LayerValueBox_PrevItem(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets the layer color and the subset list first, so an unknown ID still gets stored but
        /// leaves LayerColorNo at 0 and the subset list empty.
        /// </summary>
        private void ChangeSelectedLayer(uint layerID)
        {
            this.colorComboBox.LayerColorNo = 0;
            this.partsSubSetComboBox.SelectedObject = null;
            this.partsSubSetComboBox.Items.Clear();

            // The old layer is looked up before selectedLayerID changes, because the color rule
            // below compares against its pen color.
            Layer oldLayer = this.document.Database.Layers.FindLayer(this.selectedLayerID);

            this.selectedLayerID = layerID;

            Layer layer = this.document.Database.Layers.FindLayer(layerID);
            if (layer == null)
                return;

            this.colorComboBox.LayerColorNo = layer.PenColor;
            // The flow color follows the new layer only if it still equals the old layer's pen
            // color; for example, with old pen 3 and new pen 5, ColorNo 3 becomes 5, while ColorNo
            // 7 stays 7.
            if (oldLayer != null && this.colorComboBox.ColorNo == oldLayer.PenColor)
            {
                this.colorComboBox.ColorNo = layer.PenColor;
            }

            uint things = layer.PurposeID;
            Purpose purpose = this.document.Database.FindEntity(things) as Purpose;
            if (purpose == null)
                return;

            {
                Dictionary<string, object> purposes = new Dictionary<string, object>();

                foreach (DbEntity entity in this.document.Database.get_Entities(typeof(PartsSubSet)))
                {
                    PartsSubSet partsSubset = entity as PartsSubSet;
                    if (partsSubset == null)
                        continue;

                    // Keeps only parts subsets of the same kind as the layer's purpose, such as
                    // pipe with pipe or electric rack with electric rack.
                    if (purpose.IsPipe() && partsSubset.IsPipe()
                        || purpose.IsDuct() && partsSubset.IsDuct()
						|| purpose.IsElRack() && partsSubset.IsElRack()
						|| purpose.IsElDuct() && partsSubset.IsElDuct()
						|| purpose.IsElBusduct() && partsSubset.IsElBusduct()
						|| purpose.IsElPipe() && partsSubset.IsElPipe()
						|| purpose.IsElCablePipe() && partsSubset.IsElCablePipe())
                    {
                    }
                    else
                    {
                        continue;
                    }

                    string shortKey = partsSubset.GetSubsetShortKey();

                    // Short keys that collide get a suffix: the second gets "key(1)", the third
                    // "key(2)", up to "(99)"; a subset with no free suffix is not added.
                    if (!purposes.ContainsKey(shortKey))
                    {
                        purposes.Add(shortKey, partsSubset);
                    }
                    else
                    {
                        for (int i = 1; i < 100; i++)
                        {
                            string key = shortKey + "(" + i + ")";
                            if (!purposes.ContainsKey(key))
                            {
                                purposes.Add(key, partsSubset);
                                break;
                            }
                        }
                    }
                }

                this.partsSubSetComboBox.Items = purposes;
            }
            // The first item is selected as a fallback, then replaced by the layer's own parts
            // subset when that ID resolves to a PartsSubSet.
            this.partsSubSetComboBox.SelectFirstObject();
            {
                uint id = layer.PartsSubSetID;
                PartsSubSet partsSubset = this.document.Database.FindEntity(id) as PartsSubSet;
                if (partsSubset != null)
                {
                    this.partsSubSetComboBox.SelectedObject = partsSubset;
                }
            }

            // The proposed name is the layer name, then "name (2)", "name (3)" and so on until one
            // is not in usedNames; the counter starts at 1 and is increased before first use.
            if (this.isChangedAtDefaultName == false)
            {
                string flowName = layer.Name;
                string name = flowName;
                {
                    int number = 1;

                    while (this.usedNames.Contains(name))
                    {
                        number++;

                        name = flowName + " (" + number.ToString() + ")";
                    }
                }

                // The previous flag value is restored rather than cleared, so this set does not
                // count as a user edit and a caller that was already suppressing events stays
                // suppressed.
                bool isSkipEvent = this.isSkipEvent;
                this.isSkipEvent = true;
                this.nameValueBox.Value = name;
                this.isSkipEvent = isSkipEvent;
            }
        }

		private void AutomaticShaftRouteCreateFlowSettingEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only an OK close is checked; Cancel or other closes pass through, and an empty name
			// cancels the close without a message.
			if( this.DialogResult == DialogResult.OK )
			{	// 入力チェック
				if( string.IsNullOrEmpty( this.nameValueBox.Value ) )
				{	// 名前なし
					e.Cancel = true;
					return;
				}

				// 重複チェック
				if(this.usedNames.Contains(this.nameValueBox.Value))
				{	// 重複
					Application.MessageBox.ShowError("入力された名前は既に存在します。", this.Text);
					e.Cancel = true;
					return;
				}
			}
		}
    }
}
