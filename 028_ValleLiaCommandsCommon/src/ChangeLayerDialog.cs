/*
 * A dialog for choosing a target layer for a set of source layers, with the option to create new
 * layers before choosing. Initialize must run after construction and before the dialog is shown:
 * it collects group names, fills the left list with the source layers grouped by file, and
 * restores the saved mode and division. The mode combo decides whether the division combo offers a
 * configured value list or group names. A change of division rebuilds the right list through
 * SetLayers. Layers created here are kept in newLayerList and shown next to the existing ones, and
 * closing with OK saves the mode and division.
 */
namespace ValleLia.Commands.Common;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System.Windows.Forms;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Images = ValleLia.Application.Images;

public partial class ChangeLayerDialog : Form {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private ValleLia.Forms.Controls.SplitContainer splitContainer1;
    /// <summary>
    /// Public lookup tables and the comparer are set by the caller before the dialog is used;
    /// Colors is indexed when drawing rows, Comparer sorts the target list and maps categories to
    /// divisions, and the rest are handed on to LayerSettingDialog.
    /// </summary>
    public ValleLia.Tools.Colors Colors;
    public ValleLia.Tools.Widths Widths;
    public ValleLia.Tools.PatternsEx Patterns;
    public ValleLia.Tools.PartsSubSetOrder PartsSubSetOrder;
    public Dictionary<uint, PartsSubSet> PartsSubSetDic;
    public List<Purpose> Purposes;
    public ValleLia.Drawing.LayerComparer Comparer;
    private Button cancelButton;
    private Button okButton;
    private PictureBox pictureBox1;
    private ValleLia.Forms.Controls.FlatButton createLayerButton;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineDivision;
    private ValleLia.Forms.Controls.ListBox listBox;
    private ValleLia.Forms.Controls.ListBox listBoxSelected;
    private ValleLia.Forms.Controls.FlatComboBox comboBoxKubun;
    private System.ComponentModel.Container components;

    /// <summary>
    /// Mode flag backed by the combo's selected index: index 0 reads as true and lists layers by
    /// division, while any other index reads as false and lists them by group name; the setter maps
    /// true to 0 and false to 1.
    /// </summary>
    public bool LayerKubun {
        [return: MarshalAs(UnmanagedType.U1)]
        get {
            bool bl = this.comboBoxKubun.Selected == 0;
            GC.KeepAlive(this);
            return bl;
        }

        [param: MarshalAs(UnmanagedType.U1)]
        set {
            int selected = value ? 0 : 1;
            this.comboBoxKubun.Selected = selected;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Builds a path-like string from the selection. For example, layer "Wall" in file "a.dwg"
    /// gives "\a.dwg\Wall", a layer with no file gives "\Wall", a selected file header row "a.dwg"
    /// gives "a.dwg\", and no selection gives "".
    /// </summary>
    public string SelectedName {
        get {
            if (this.listBox.SelectedItem is Layer layer) {
                if (string.IsNullOrEmpty(layer.Filename)) {
                    return $"\\{layer.Name}";
                }
                return $@"\{layer.Filename}\{layer.Name}";
            }
            if (this.listBox.SelectedItem == null) {
                return "";
            }
            return $@"{this.listBox.SelectedItem.ToString()}\";
        }
    }

    /// <summary>
    /// Plain field-by-field snapshot of a layer's settings, so callers can read the choice without
    /// holding the Layer object.
    /// </summary>
    public class LayerItem {
        public string Name;
        public Layer.LayerCategory Category;
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public uint PurposeID;
        public uint PartsSubSetID;
        public short SinglePenWidth;
        public short SinglePenPattern;
        public uint CGColor;
        public string GroupName;
        public bool SearchPoint;
        public bool HideOfCreateLayout;
        public bool UseNotSearchColor;
        public short NotSearchColor;
    }

    /// <summary>
    /// Returns null when nothing is selected or when the selected row is a file header string
    /// rather than a Layer.
    /// </summary>
    public LayerItem SelectedLayerItem {
        get {
            if (this.listBox.SelectedItem is Layer layer) {
                LayerItem layerItem = new LayerItem();
                layerItem.Name = layer.Name;
                layerItem.Category = layer.Category;
                layerItem.PenColor = layer.PenColor;
                layerItem.PenWidth = layer.PenWidth;
                layerItem.PenPattern = layer.PenPattern;
                layerItem.PurposeID = layer.PurposeID;
                layerItem.SinglePenWidth = layer.SinglePenWidth;
                layerItem.SinglePenPattern = layer.SinglePenPattern;
                layerItem.CGColor = layer.CGColor;
                layerItem.GroupName = layer.GroupName;
                layerItem.PartsSubSetID = layer.PartsSubSetID;
                layerItem.UseNotSearchColor = layer.UseNotSearchColor;
                layerItem.NotSearchColor = layer.NotSearchColor;
                layerItem.SearchPoint = layer.SearchPoint;
                layerItem.HideOfCreateLayout = layer.HideOfCreateLayout;
                return layerItem;
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the selected object itself, which may be a layer from newLayerList that is not yet
    /// part of the layers collection.
    /// </summary>
    public Layer SelectedLayer {
        get {
            if (this.listBox.SelectedItem is Layer layer) {
                return layer;
            }
            return null;
        }
    }

    /// <summary>
    /// The setter ignores values the combo does not contain, so a saved division that is no longer
    /// offered leaves the current selection unchanged.
    /// </summary>
    public string Division {
        get {
            string division = this.comboBoxWithHeadlineDivision.Value;
            return division;
        }
        set {
            if (this.comboBoxWithHeadlineDivision.ContainsValue(value)) {
                this.comboBoxWithHeadlineDivision.Value = value;
            }
        }
    }

    /// <summary>
    /// The flag stays false if InitializeComponent or the image lookup throws, and the finally
    /// block then disposes the partly built form before the exception propagates.
    /// </summary>
    public ChangeLayerDialog() {
        bool bl = false;
        try {
            this.InitializeComponent();
            // Overrides the None border style assigned in InitializeComponent, so the dialog can
            // be resized.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            DpiHelper.SetupDefaultFont(this);
            string resName = "Direction1";
            this.pictureBox1.Image = ValleLia.Application.LargeImages[resName];
            GC.KeepAlive(this);
            bl = true;
        }
        finally {
            if (!bl) {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Disposes the designer container when one exists; called from Dispose only when disposing is
    /// true.
    /// </summary>
    void DisposeComponents() {
        IContainer iContainer = this.components;
        if (iContainer != null) {
            iContainer.Dispose();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The left panel holds the source list, which uses SelectionMode.None and so is display only.
    /// The right panel holds the mode combo, the target list, the division combo and the create
    /// button. Both lists share ListBox_DrawItem, and the OK and Cancel buttons close the dialog by
    /// setting DialogResult.
    /// </summary>
    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangeLayerDialog));
        this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
        this.listBoxSelected = new ValleLia.Forms.Controls.ListBox();
        this.label1 = new System.Windows.Forms.Label();
        this.comboBoxKubun = new ValleLia.Forms.Controls.FlatComboBox();
        this.listBox = new ValleLia.Forms.Controls.ListBox();
        this.comboBoxWithHeadlineDivision = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.createLayerButton = new ValleLia.Forms.Controls.FlatButton();
        this.pictureBox1 = new PictureBox();
        this.label2 = new System.Windows.Forms.Label();
        this.cancelButton = new Button();
        this.okButton = new Button();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
        this.SuspendLayout();
        // 
        // splitContainer1
        // 
        resources.ApplyResources(this.splitContainer1, "splitContainer1");
        this.splitContainer1.Name = "splitContainer1";
        // 
        // splitContainer1.Panel1
        // 
        resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
        this.splitContainer1.Panel1.Controls.Add(this.listBoxSelected);
        this.splitContainer1.Panel1.Controls.Add(this.label1);
        // 
        // splitContainer1.Panel2
        // 
        resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
        this.splitContainer1.Panel2.Controls.Add(this.comboBoxKubun);
        this.splitContainer1.Panel2.Controls.Add(this.listBox);
        this.splitContainer1.Panel2.Controls.Add(this.comboBoxWithHeadlineDivision);
        this.splitContainer1.Panel2.Controls.Add(this.createLayerButton);
        this.splitContainer1.Panel2.Controls.Add(this.pictureBox1);
        this.splitContainer1.Panel2.Controls.Add(this.label2);
        // 
        // listBoxSelected
        // 
        resources.ApplyResources(this.listBoxSelected, "listBoxSelected");
        this.listBoxSelected.Name = "listBoxSelected";
        this.listBoxSelected.OwnerDrawItem = true;
        this.listBoxSelected.SelectionMode = SelectionMode.None;
        this.listBoxSelected.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // comboBoxKubun
        // 
        resources.ApplyResources(this.comboBoxKubun, "comboBoxKubun");
        this.comboBoxKubun.ItemImageKeyArray = new string[0];
        this.comboBoxKubun.ItemWidth = 60;
        this.comboBoxKubun.Name = "comboBoxKubun";
        this.comboBoxKubun.SelectedChanged += new EventHandler(ComboBoxKubun_SelectedChanged);
        // 
        // listBox
        // 
        resources.ApplyResources(this.listBox, "listBox");
        this.listBox.Name = "listBox";
        this.listBox.OwnerDrawItem = true;
        this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
        // 
        // comboBoxWithHeadlineDivision
        // 
        resources.ApplyResources(this.comboBoxWithHeadlineDivision, "comboBoxWithHeadlineDivision");
        this.comboBoxWithHeadlineDivision.Name = "comboBoxWithHeadlineDivision";
        this.comboBoxWithHeadlineDivision.Style = ValueBoxStyle.DropDownList;
        this.comboBoxWithHeadlineDivision.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineDivision_SelectedIndexChanged);
        // 
        // createLayerButton
        // 
        resources.ApplyResources(this.createLayerButton, "createLayerButton");
        this.createLayerButton.ButtonImageKey = "CreateLayer";
        this.createLayerButton.FlatStyle = false;
        this.createLayerButton.Name = "createLayerButton";
        this.createLayerButton.ShowImage = true;
        this.createLayerButton.ButtonClick += new EventHandler(CreateLayerButton_Click);
        // 
        // pictureBox1
        // 
        resources.ApplyResources(this.pictureBox1, "pictureBox1");
        this.pictureBox1.Name = "pictureBox1";
        this.pictureBox1.TabStop = false;
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // ChangeLayerDialog
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        CancelButton = this.cancelButton;
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.splitContainer1);
        FormBorderStyle = FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ChangeLayerDialog";
        ShowIcon = false;
        ShowInTaskbar = false;
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
        this.splitContainer1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
        this.ResumeLayout(false);

    }
    /// <summary>
    /// State filled by Initialize and by layer creation: counter supplies the element counts shown
    /// in the source list. newLayerList and newNames stay null until the first layer is created.
    /// groupNames is the union of the known group names.
    /// </summary>
    Layers layers;
    List<Layer> sourceLayers;
    UInt32Counter counter;
    string currentDivision;
    List<Layer> layerList;
    List<Layer> newLayerList;
    List<string> newNames;
    List<string> groupNames;

    /// <summary>
    /// Stores the inputs and builds groupNames: first the layer group names in order, then any
    /// non-empty GroupName found on existing layers that is not already listed. Duplicates are
    /// skipped in both passes.
    /// </summary>
    public void Initialize(List<Layer> source, UInt32Counter counter, Layers layers, LayerGroups layerGroups) {
        this.layers = layers;
        sourceLayers = source;
        this.counter = counter;
        this.groupNames = new List<string>();

        foreach (var layerGroup in layerGroups) { 
            if (this.groupNames.Contains(layerGroup.Name) == false)
                this.groupNames.Add(layerGroup.Name);
        }

        foreach (var layer in layers.LayerCollection) {
            var name = layer.GroupName;
            if (string.IsNullOrEmpty(name) == false) {
                if (this.groupNames.Contains(name) == false) {
                    this.groupNames.Add(name);
                }
            }
        }

        SetSourceLayers();
        {
            string category = "CmdPanel.Common.ChangeLayerDialog.LayerKubun";
            bool defaultValue = true;
            // Restores the saved mode, defaulting to true (division mode) when nothing is stored.
            LayerKubun = Parameters.GetBoolean(category, defaultValue);
        }
        {
            string defaultValue = "汎用";
            string category = "CmdPanel.Common.ChangeLayerDialog.Division";
            // Restores the saved division with "汎用" as the default; through the Division setter it
            // only takes effect if the combo contains that value.
            Division = Parameters.GetString(category, defaultValue);
        }
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Saves the settings only after OK, so cancelling keeps whatever was stored before.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e) {
        base.OnFormClosed(e);
        if (DialogResult == DialogResult.OK) {
            {
                string category = "CmdPanel.Common.ChangeLayerDialog.LayerKubun";
                Parameters.set_Boolean(category, LayerKubun);
            }
            {
                string category = "CmdPanel.Common.ChangeLayerDialog.Division";
                string division = Division;
                Parameters.set_String(category, division);
            }
        }
        GC.KeepAlive(this);
    }


    /// <summary>
    /// Rebuilds the target list in the form that matches the current mode.
    /// </summary>
    void SetLayers() {
        if (LayerKubun) {
            SetLayersByKubun();
        } else {
            SetLayersByGroup();
        }
    }

    /// <summary>
    /// Collects existing and newly created layers whose GroupName equals the current division and
    /// sorts them with Comparer, after setting its Division to "すべて". It then buckets them by file
    /// name, treating null as "", and sorts the file names. Layers with no file come first with no
    /// header, and each other bucket follows its header row in comparer order. Example: W1 (no
    /// file), A1 (file "b") and A2 (file "a") list as W1, "a", A2, "b", A1. If layers is null, the
    /// list is left empty.
    /// </summary>
    void SetLayersByGroup() {
        listBox.Items.Clear();
        if (layers != null) {
            Comparer.Division = "すべて";
            layerList = new List<Layer>();
            // Iterates over an array snapshot of the collection.
            foreach (var layer in layers.LayerCollection.ToArray()) {
                if (layer.GroupName == Division) {
                    layerList.Add(layer);
                }
            }

            if (newLayerList != null) {
                foreach (var layer in newLayerList) {
                    if (layer.GroupName == Division) {
                        layerList.Add(layer);
                    }
                }
            }

            layerList.Sort(Comparer);

            var names = new List<string>();
            var d = new Dictionary<string, List<Layer>>();
            foreach (var layer in layerList) {
                var f = layer.Filename;
                if (f == null) {
                    f = "";
                }

                if (d.ContainsKey(f) == false) {
                    d[f] = new List<Layer>();
                    names.Add(f);
                }

                d[f].Add(layer);
            }

            names.Sort();
            foreach (var name in names) {
                if (string.IsNullOrEmpty(name) == false) {
                    listBox.Items.Add(name);
                }

                listBox.Items.AddRange(d[name].ToArray());
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Same file grouping as SetSourceLayers' target counterpart, but with no filter and no sort
    /// within a file, so the source layers keep their given order inside each bucket.
    /// </summary>
    void SetSourceLayers() {
        listBoxSelected.Items.Clear();
        if (sourceLayers != null) {
            var names = new List<string>();
            var d = new Dictionary<string, List<Layer>>();
            foreach (var layer in sourceLayers) {
                var f = layer.Filename;
                if (f == null) {
                    f = "";
                }

                if (d.ContainsKey(f) == false) {
                    d[f] = new List<Layer>();
                    names.Add(f);
                }

                d[f].Add(layer);
            }

            names.Sort();
            foreach (var name in names) {
                if (string.IsNullOrEmpty(name) == false) {
                    listBoxSelected.Items.Add(name);
                }

                listBoxSelected.Items.AddRange(d[name].ToArray());
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// Refills the division combo for the new mode. In division mode it loads the configured value
    /// list, and in group mode it loads groupNames. It then selects the first entry so a division
    /// is always chosen after a switch.
    /// </summary>
    private void ComboBoxKubun_SelectedChanged(object? sender, EventArgs e) {
        comboBoxWithHeadlineDivision.Items.Clear();

        if (this.LayerKubun) {
            const string key = "ChangeLayerDialog.Division";
            var valueList = ValleLia.Application.ValueLists[key];
            if (valueList != null) {
                for (int i = 0; i < valueList.Count; i++) {
                    comboBoxWithHeadlineDivision.Items.Add(valueList[i]);
                }
            }
        } else {
            foreach (var name in groupNames) {
                comboBoxWithHeadlineDivision.Items.Add(name);
            }
        }
        comboBoxWithHeadlineDivision.SelectedIndex = 0;
        GC.KeepAlive(this);
    }

    private void ComboBoxWithHeadlineDivision_SelectedIndexChanged(object? sender, EventArgs e) {
        SetLayers();
    }

    /// <summary>
    /// Draws Layer rows as a colour swatch with the name, and draws any other row as a file header
    /// with an icon on an AliceBlue background, which changes to the normal back colour when the
    /// row has focus.
    /// </summary>
    private void ListBox_DrawItem(object? sender, DrawItemEventArgs e) {
        e.DrawBackground();

        // The index is checked because DrawItem can be raised with an index outside the item
        // range, for example -1 on an empty list.
        if (sender is System.Windows.Forms.ListBox listBox && e.Index >= 0 && e.Index < listBox.Items.Count) {
            if (listBox.Items[e.Index] is Layer layer) {

                Color color = default;
                // Pen colour 0 is drawn with table entry 7, the same colour new layers get by
                // default.
                if (layer.PenColor == 0) {
                    color = Colors![7].Color;
                } else {
                    color = Colors![layer.PenColor].Color;
                }

                string name;
                // Only the source list shows element counts, looked up from counter by layer ID.
                if (sender == this.listBoxSelected) {
                    var objectName = layer.Name;
                    name = $"{objectName}   (要素数：{counter.GetCount(layer.ID)})";
                } else {
                    name = layer.Name;
                }

                var rect = e.Bounds;
                // Layers listed under a file header are indented by 20 logical pixels, converted
                // to device pixels for the current DPI.
                if (string.IsNullOrEmpty(layer.Filename) == false) {
                    var n = DpiHelper.ToDevice(20);
                    rect.X += n;
                    rect.Width -= n;
                }

                ControlPaint.DrawColorItem(e.Graphics, DrawColorType.Fill, color, name, e.Font, rect, e.ForeColor, e.BackColor);
                if (e.State.HasFlag(DrawItemState.Focus))
                    e.DrawFocusRectangle();
            } else {
                var category = listBox.Items[e.Index].ToString();
                Color backColor = Color.AliceBlue;
                if (e.State.HasFlag(DrawItemState.Focus))
                    backColor = e.BackColor;

                var rect = e.Bounds;
                var image = Images.GetFileIcon(category);
                ControlPaint.DrawImageItem(e.Graphics, image, category, e.Font, rect, listBox.ForeColor, backColor);
                if (e.State.HasFlag(DrawItemState.Focus))
                    e.DrawFocusRectangle();
            }
        }
        GC.KeepAlive(this);
    }

    // 新規レイヤー作成。
    private void CreateLayerButton_Click(object? sender, EventArgs e) {
        // レイヤ設定ダイアログに各値を設定し、レイヤを新規登録する
        var dlg = new LayerSettingDialog();
        {
            // Hands the dialog's shared tables and the current group names to the layer settings
            // dialog; non-search colours reuse the same Colors table.
            dlg.Colors = Colors;
            dlg.Widths = Widths;
            dlg.Patterns = Patterns;
            dlg.Purposes = Purposes;
            dlg.PartsSubSetDic = PartsSubSetDic;
            dlg.GroupNames = this.groupNames;

            dlg.IsUseNonSearchColor = StaticSettings.IsUseNonSearchColor;
            dlg.NonSearchColors = Colors;
            dlg.NonSearchColor = StaticSettings.NonSearchColor;

            // Adds the names of layers created earlier in this dialog to the existing layer names,
            // so the settings dialog sees both sets as already used.
            var names = layers!.GetLayerNames();
            if (this.newNames != null) {
                foreach (string name in this.newNames) {
                    if (!names.Contains(name)) {
                        names.Add(name);
                    }
                }
            }

            dlg.UsedNames = names;
            dlg.SetDefaultName();

            // Defaults for a new layer: pen colour 7, with width 1 and pattern 1 for both the
            // normal and the single pen.
            dlg.PenColor = (Int16)7;
            dlg.PenWidth = (Int16)1;
            dlg.PenPattern = (Int16)1;
            dlg.SinglePenWidth = (Int16)1;
            dlg.SinglePenPattern = (Int16)1;
            dlg.PurposeID = 0;
            var partsSubSetOrder = PartsSubSetOrder;
            if (partsSubSetOrder != null) {
                dlg.SetPartsSubSetSorter(new PartsSubSet.TreeComboBoxSorter(partsSubSetOrder));
            }

            // In division mode, "汎用" maps to General, "建築" to Architecture, any other non-empty
            // division to Facility, and an empty one to General. In group mode the category is
            // General and the group is preset to the current division.
            if (this.LayerKubun) {
                if (string.IsNullOrEmpty(this.Division) == false) {
                    if (this.Division == "汎用") {
                        dlg.Category = Layer.LayerCategory.General;
                    } else if (this.Division == "建築") {
                        dlg.Category = Layer.LayerCategory.Architecture;
                    } else {
                        dlg.Category = Layer.LayerCategory.Facility;

                    }
                } else {
                    dlg.Category = Layer.LayerCategory.General;
                }
            } else {
                dlg.Category = Layer.LayerCategory.General;
                dlg.GroupName = this.Division;
            }

        }
        if (ModalDialog.Show(dlg, this) == DialogResult.OK) {
            var name = dlg.LayerName;
            // The new layer is kept only in newLayerList and newNames and is not added to the
            // layers collection here.
            Layer newLayer = new Layer();
            {
                newLayer.Name = dlg.LayerName;
                newLayer.GroupName = dlg.GroupName;
                newLayer.PurposeID = dlg.PurposeID;
                newLayer.PartsSubSetID = dlg.PartsSubSetID;
                newLayer.PenColor = dlg.PenColor;
                newLayer.PenPattern = dlg.PenPattern;
                newLayer.PenWidth = dlg.PenWidth;
                newLayer.SinglePenPattern = dlg.SinglePenPattern;
                newLayer.SinglePenWidth = dlg.SinglePenWidth;
                newLayer.CGColor = dlg.CGColor;
                newLayer.Category = dlg.Category;
                newLayer.UseNotSearchColor = dlg.IsUseNonSearchColor;
                newLayer.NotSearchColor = dlg.NonSearchColor;
                newLayer.SearchPoint = dlg.SearchPoint;
                newLayer.HideOfCreateLayout = dlg.HideOfCreateLayout;

                if (this.newLayerList == null)
                    this.newLayerList = new List<Layer>();
                this.newLayerList.Add(newLayer);

                if (this.newNames == null) {
                    this.newNames = new List<string>();
                }

                if (this.newNames.Contains(newLayer.Name) == false) {
                    this.newNames.Add(newLayer.Name);
                }

                // A new group name is added to the combo only in group mode, because in division
                // mode the combo holds the value list.
                if (this.groupNames.Contains(newLayer.GroupName) == false) {
                    this.groupNames.Add(newLayer.GroupName);
                    if (LayerKubun == false) {
                        this.comboBoxWithHeadlineDivision.Items.Add(newLayer.GroupName);
                    }
                }
            }

            // Works out where the new layer will appear: in division mode Comparer derives the
            // division from its category and purpose, and in group mode it is the group chosen in
            // the dialog.
            string division;
            if (LayerKubun) {
                division = Comparer.GetDivision(newLayer.Category, newLayer.PurposeID);
            } else {
                division = dlg.GroupName;
            }
            // Changing Division relies on the combo's change handler to rebuild the list. When the
            // division is unchanged no change event follows, so SetLayers is called directly to
            // make the new layer visible.
            if (Division != division) {
                Division = division;
            } else {
                SetLayers();
            }
            // Selects the new layer, so SelectedLayer returns it if the user then presses OK.
            this.listBox.SelectedItem = newLayer;
            GC.KeepAlive(this);
        }
    }


    /// <summary>
    /// When disposing, the components are released first, and base disposal runs in finally so it
    /// still happens if releasing the components throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            try {
                this.DisposeComponents();
            } finally {
                base.Dispose(true);
            }
        } else {
            base.Dispose(false);
        }

    }
}
