/*
 * Edits the frame settings of one or more diffuser-with-box items that share an Anemo or Pan parts
 * type. The user picks a rectangle or circle shape, a parts item from a list, a code and the frame
 * sizes. InitializePanel loads the first item's parameters into the value boxes. It marks in
 * mixiedValueKeys each key whose value differs on a later item and blanks that key's box; editing
 * a box removes the mark. GetSpotPartsParameters writes the panel value for unmarked keys and each
 * item's own value for marked ones. Switching shape rebuilds the item list, and selecting an item
 * fills default sizes here and in the box panel. Parts-folder lookups rely on the cache, type and
 * language that InitializePanel sets.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    public class DiffuserWithBoxEditAnemoPanel : UserControl, IDiffuserWithBoxEditPanel, IDiffuserWithBoxEditPanelPartsItem, IDiffuserWithBoxEditPanelGuideImage
    {
        private GroupBox groupBox1;
        private RadioButton circleShapeRadioButton;
        private RadioButton rectShapeRadioButton;
        private ValueBox codeValueBox;
        private ValleLia.Forms.Controls.ListBox itemListBox;
        private ValueBox frameCircleHeightValueBox;
        private ValueBox frameCircleDiameterValueBox;
        private ValueBox frameDepthValueBox;
        private ValueBox frameHeightValueBox;
        private ValueBox frameWidthValueBox;
        private Panel framePanel;
        /// <summary>
        /// Designer component container, disposed in Dispose only when it was created.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Raised with null EventArgs after the item list is rebuilt for a shape, so listeners can
        /// fetch a new key from GetParameterGuideImageKey.
        /// </summary>
        public event EventHandler GuideImageChanged;

        /// <summary>
        /// Companion panel that receives the per-item parameter key and the box width, height,
        /// depth and elevation defaults when an item is selected.
        /// </summary>
        private DiffuserWithBoxEditBoxPanel boxEditPanel;
        /// <summary>
        /// Receives the surface-area text computed from the selected item's ID.
        /// </summary>
        private DiffuserWithBoxEditSimulationPanel simulationPanel;
        /// <summary>
        /// Prefix for the application parameter keys under which per-item values are looked up, set
        /// by InitializePanel.
        /// </summary>
        private string previousKey;
        /// <summary>
        /// True while InitializePanel fills the controls, so the change handlers neither clear
        /// mixed marks nor load defaults over the values being loaded.
        /// </summary>
        private bool isSkipEvent = false;

        /// <summary>
        /// Chosen from the first item in InitializePanel; with the shape it picks which parts
        /// folder GetPartsFolder returns.
        /// </summary>
        private DiffuserWithBoxEditAnemoPanel.PartsType partsType;
        /// <summary>
        /// Language of the first item's parts ID, used to localise parts IDs and to find the parts
        /// tree for the guide image key.
        /// </summary>
        private SpotPartsTreeLanguage currentPartsLanguage;
        private ValleLia.Databases.PartsSheets cachePartsSheets;

        /// <summary>
        /// Parameter keys (plus "ItemID") whose values differ between the edited items. A key in
        /// this set has a blank box, is skipped by IsValid, and keeps each item's own value in
        /// GetSpotPartsParameters.
        /// </summary>
        private StringCollection mixiedValueKeys;

        public DiffuserWithBoxEditAnemoPanel(DiffuserWithBoxEditBoxPanel boxEditPanel, DiffuserWithBoxEditSimulationPanel simulationPanel)
        {
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown.
            try
            {
                // Windows フォーム デザイナ サポートに必要です。
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.mixiedValueKeys = new StringCollection();
                this.boxEditPanel = boxEditPanel;
                this.simulationPanel = simulationPanel;
                // Binds each frame size box to its own "Anemo.*" entry key through
                // SpotPartsControl.
                SpotPartsControl.SetComboBoxItem(this.frameWidthValueBox, "Anemo.FrameWidth");
                SpotPartsControl.SetComboBoxItem(this.frameHeightValueBox, "Anemo.FrameHeight");
                SpotPartsControl.SetComboBoxItem(this.frameDepthValueBox, "Anemo.FrameDepth");
                SpotPartsControl.SetComboBoxItem(this.frameCircleDiameterValueBox, "Anemo.FrameCircleDiameter");
                SpotPartsControl.SetComboBoxItem(this.frameCircleHeightValueBox, "Anemo.FrameCircleHeight");                
                GC.KeepAlive(this);
            }
            catch
            {
                // Releases the designer components already created so a failed construction leaves
                // nothing undisposed.
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            GC.KeepAlive(this);
        }

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditAnemoPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.framePanel = new System.Windows.Forms.Panel();
            this.frameCircleDiameterValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameDepthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameCircleHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.itemListBox = new ValleLia.Forms.Controls.ListBox();
            this.codeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.circleShapeRadioButton = new System.Windows.Forms.RadioButton();
            this.rectShapeRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.framePanel.SuspendLayout();
            this.SuspendLayout();
            // groupBox1
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.framePanel);
            this.groupBox1.Controls.Add(this.itemListBox);
            this.groupBox1.Controls.Add(this.codeValueBox);
            this.groupBox1.Controls.Add(this.circleShapeRadioButton);
            this.groupBox1.Controls.Add(this.rectShapeRadioButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // framePanel
            resources.ApplyResources(this.framePanel, "framePanel");
            this.framePanel.Controls.Add(this.frameCircleDiameterValueBox);
            this.framePanel.Controls.Add(this.frameDepthValueBox);
            this.framePanel.Controls.Add(this.frameCircleHeightValueBox);
            this.framePanel.Controls.Add(this.frameHeightValueBox);
            this.framePanel.Controls.Add(this.frameWidthValueBox);
            this.framePanel.Name = "framePanel";
            // frameCircleDiameterValueBox
            resources.ApplyResources(this.frameCircleDiameterValueBox, "frameCircleDiameterValueBox");
            this.frameCircleDiameterValueBox.Name = "frameCircleDiameterValueBox";
            this.frameCircleDiameterValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Float;
            this.frameCircleDiameterValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameCircleDiameterValueBox.ValueChanged += new System.EventHandler(this.FrameCircleDiameterValueBox_ValueChanged);
            // frameDepthValueBox
            resources.ApplyResources(this.frameDepthValueBox, "frameDepthValueBox");
            this.frameDepthValueBox.Name = "frameDepthValueBox";
            this.frameDepthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Float;
            this.frameDepthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameDepthValueBox.ValueChanged += new System.EventHandler(this.FrameDepthValueBox_ValueChanged);
            // frameCircleHeightValueBox
            resources.ApplyResources(this.frameCircleHeightValueBox, "frameCircleHeightValueBox");
            this.frameCircleHeightValueBox.Name = "frameCircleHeightValueBox";
            this.frameCircleHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Float;
            this.frameCircleHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameCircleHeightValueBox.ValueChanged += new System.EventHandler(this.FrameCircleHeightValueBox_ValueChanged);
            // frameHeightValueBox
            resources.ApplyResources(this.frameHeightValueBox, "frameHeightValueBox");
            this.frameHeightValueBox.Name = "frameHeightValueBox";
            this.frameHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Float;
            this.frameHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameHeightValueBox.ValueChanged += new System.EventHandler(this.FrameHeightValueBox_ValueChanged);
            // frameWidthValueBox
            resources.ApplyResources(this.frameWidthValueBox, "frameWidthValueBox");
            this.frameWidthValueBox.Name = "frameWidthValueBox";
            this.frameWidthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Float;
            this.frameWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameWidthValueBox.ValueChanged += new System.EventHandler(this.FrameWidthValueBox_ValueChanged);
            // itemListBox
            resources.ApplyResources(this.itemListBox, "itemListBox");
            this.itemListBox.Name = "itemListBox";
            this.itemListBox.SelectedIndexChanged += new System.EventHandler(this.ItemListBox_SelectedIndexChanged);
            this.itemListBox.ItemDoubleClick += new System.EventHandler(this.ItemListBox_ItemDoubleClick);
            // codeValueBox
            resources.ApplyResources(this.codeValueBox, "codeValueBox");
            this.codeValueBox.Name = "codeValueBox";
            this.codeValueBox.ValueChanged += new System.EventHandler(this.CodeValueBox_ValueChanged);
            // circleShapeRadioButton
            resources.ApplyResources(this.circleShapeRadioButton, "circleShapeRadioButton");
            this.circleShapeRadioButton.Name = "circleShapeRadioButton";
            this.circleShapeRadioButton.TabStop = true;
            this.circleShapeRadioButton.UseVisualStyleBackColor = true;
            this.circleShapeRadioButton.CheckedChanged += new System.EventHandler(this.ShapeRadioButton_CheckedChanged);
            // rectShapeRadioButton
            resources.ApplyResources(this.rectShapeRadioButton, "rectShapeRadioButton");
            this.rectShapeRadioButton.Name = "rectShapeRadioButton";
            this.rectShapeRadioButton.TabStop = true;
            this.rectShapeRadioButton.UseVisualStyleBackColor = true;
            this.rectShapeRadioButton.CheckedChanged += new System.EventHandler(this.ShapeRadioButton_CheckedChanged);
            // DiffuserWithBoxEditAnemoPanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "DiffuserWithBoxEditAnemoPanel";
            this.groupBox1.ResumeLayout(false);
            this.framePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        /// <summary>
        /// Per-item parameter key prefix: previousKey plus ".FolderID.ItemID." of the selected
        /// item, for example previousKey "P", folder "F" and item "#25" give "P.F.#25.". With
        /// nothing selected it is just previousKey, so callers append suffixes such as "FrameWidth"
        /// directly.
        /// </summary>
        private string PreviousKeyEachItem
        {
            get
            {
                var key = this.previousKey;
                PartsItem pi = this.GetPartsItem();
                if (pi != null) key += "." + pi.FolderID + "." + pi.ItemID + ".";
                GC.KeepAlive(this);
                return key;
            }
        }

        /// <summary>
        /// Loads the given items into the panel and returns false when editing is not possible. The
        /// first item decides parts type, language, shape and selected list entry and supplies the
        /// box values. Each later item is compared key by key and any difference marks that key as
        /// mixed. An empty list returns true with nothing loaded.
        /// </summary>
        public virtual bool InitializePanel(Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage)
        {
            this.cachePartsSheets = database.CachePartsSheets;
            this.previousKey = previousKey;
            // Suppresses the change handlers for the whole load so the radio, list and box writes
            // below don't clear mixed marks or overwrite the loaded sizes with defaults.
            this.isSkipEvent = true;
            bool firstTime = true;
            foreach (DiffuserWithBoxEditItem item in diffuserItems)
            {
                // Reads the item's stored parameters; each missing key falls back to the default
                // passed here, e.g. 285 for both frame sides and 10 for depth.
                SettingsProvider param = item.Diffuser.GetSpotPartsParameters();
                string key;
                string diffuserCode;
                double diffuserFrameWidth;
                double diffuserFrameHeight;
                double diffuserFrameDepth;
                double diffuserFrameCircleDiameter;
                double diffuserFrameCircleHeight;
                key = "略号";
                // The code default is the box's current value, so an item without a "略号" entry
                // does not count as differing on that key.
                diffuserCode = param.GetString(key, this.DiffuserCode);
                key = "FW(外枠の横)";
                diffuserFrameWidth = param.GetDouble(key, 285);
                key = "FH(外枠の縦)";
                diffuserFrameHeight = param.GetDouble(key, 285);
                key = "FD(外枠の厚み)";
                diffuserFrameDepth = param.GetDouble(key, 10);
                key = "FD(外枠の直径)";
                diffuserFrameCircleDiameter = param.GetDouble(key, 290);
                key = "FH(外枠の厚み)";
                diffuserFrameCircleHeight = param.GetDouble(key, 10);
                PartsID partsID = item.Diffuser.PartsID;
                string itemID = partsID.ItemID;
                // Every item's parts language must have its language pack loaded; the first one
                // that doesn't aborts the load with a message.
                if (ValleLia.Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(partsID.GetPartsLanguage()) == false)
                {
                    errorMessage = "部材パックが読み込まれていないため編集できません。";
                    GC.KeepAlive(this);
                    return false;
                }
                if (firstTime)
                {
                    // Only Pan and Anemo diffusers can be edited here; any other type returns
                    // false without setting errorMessage.
                    if (item.Diffuser.IsPan2())
                        this.partsType = DiffuserWithBoxEditAnemoPanel.PartsType.Pan;
                    else if (item.Diffuser.IsAnemo2())
                        this.partsType = DiffuserWithBoxEditAnemoPanel.PartsType.Anemo;
                    else
                        return false;
                    // The language must be set before the GetPartsFolder calls below, which
                    // localise the parts ID with it.
                    this.currentPartsLanguage = partsID.GetPartsLanguage();
                    PartsFolder rectPartsFolder = this.GetPartsFolder(false);
                    // Each radio label gets the matching folder's "略号" appended in parentheses,
                    // e.g. " (X)", when that folder exists.
                    if (rectPartsFolder != null) this.rectShapeRadioButton.Text = this.rectShapeRadioButton.Text + " (" + rectPartsFolder.GetPropertyValue("略号") + ")";
                    PartsFolder circlePartsFolder = this.GetPartsFolder(true);
                    if (circlePartsFolder != null) this.circleShapeRadioButton.Text = this.circleShapeRadioButton.Text + " (" + circlePartsFolder.GetPropertyValue("略号") + ")";
                    // Rect-type parts IDs start the panel in rectangle mode; all other IDs start
                    // it in circle mode.
                    if (partsID.IsAnemoRect() == true || partsID.IsPanRect() == true)
                        this.IsShapeCircle = false;
                    else
                        this.IsShapeCircle = true;
                    // Called directly because setting Checked raises no CheckedChanged when the
                    // state is unchanged, and the item list must be filled for the current shape
                    // either way.
                    this.ShapeRadioButton_CheckedChanged(this, null);
                    // Selects the list entry whose ItemID equals the first item's; if none matches
                    // the load fails.
                    for (int i = 0; i < this.itemListBox.Items.Count; i++)
                    {
                        if (((PartsItem)this.itemListBox.Items[i]).ItemID != itemID) continue;
                        this.itemListBox.SelectedIndex = i;
                        break;
                    }
                    if (this.itemListBox.SelectedIndex == -1) return false;
                    // Written after the shape handler, which sets the code from the folder's "略号"
                    // property, so the item's own code replaces it.
                    this.DiffuserCode = diffuserCode;
                    this.DiffuserFrameWidth = diffuserFrameWidth;
                    this.DiffuserFrameHeight = diffuserFrameHeight;
                    this.DiffuserFrameDepth = diffuserFrameDepth;
                    this.DiffuserFrameCircleDiameter = diffuserFrameCircleDiameter;
                    this.DiffuserFrameCircleHeight = diffuserFrameCircleHeight;
                    firstTime = false;
                }
                else
                {
                    // Each key is marked at most once; the first mismatch blanks the box, and
                    // later items no longer compare against it.
                    if (this.mixiedValueKeys.Contains("略号") == false && this.DiffuserCode != diffuserCode)
                    {
                        this.mixiedValueKeys.Add("略号");
                        this.codeValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("FW(外枠の横)") == false && this.DiffuserFrameWidth != diffuserFrameWidth)
                    {
                        this.mixiedValueKeys.Add("FW(外枠の横)");
                        this.frameWidthValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("FH(外枠の縦)") == false && this.DiffuserFrameHeight != diffuserFrameHeight)
                    {
                        this.mixiedValueKeys.Add("FH(外枠の縦)");
                        this.frameHeightValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("FD(外枠の厚み)") == false && this.DiffuserFrameDepth != diffuserFrameDepth)
                    {
                        this.mixiedValueKeys.Add("FD(外枠の厚み)");
                        this.frameDepthValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("FD(外枠の直径)") == false && this.DiffuserFrameCircleDiameter != diffuserFrameCircleDiameter)
                    {
                        this.mixiedValueKeys.Add("FD(外枠の直径)");
                        this.frameCircleDiameterValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("FH(外枠の厚み)") == false && this.DiffuserFrameCircleHeight != diffuserFrameCircleHeight)
                    {
                        this.mixiedValueKeys.Add("FH(外枠の厚み)");
                        this.frameCircleHeightValueBox.Text = "";
                    }
                    // If the items use different parts items, the list selection is cleared so no
                    // single item is shown.
                    PartsItem selectedPartsItem = this.GetPartsItem();
                    if (selectedPartsItem != null)
                    {
                        if (this.mixiedValueKeys.Contains("ItemID") == false && selectedPartsItem.ItemID != itemID)
                        {
                            this.mixiedValueKeys.Add("ItemID");
                            this.itemListBox.SelectedIndex = -1;
                        }
                    }
                }
            }
            // Shows the surface area for the selected item, if any, once the load is complete.
            this.SetSimulationPanelToSurfaceArea();
            this.isSkipEvent = false;
            return true;
        }

        /// <summary>
        /// Builds a new parameter set for one edited item with all six keys, whatever the shape.
        /// Mixed keys keep that item's stored value, with "" or 0 if the item lacks the key; every
        /// other key takes the panel value shared by all items.
        /// </summary>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            SettingsProvider orgParam = diffuserItem.Diffuser.GetSpotPartsParameters();
            SettingsProvider param = new SettingsProvider();
            if (this.mixiedValueKeys.Contains("略号"))
                param.set_String("略号", orgParam.GetString("略号", ""));
            else
                param.set_String("略号", this.DiffuserCode);
            if (this.mixiedValueKeys.Contains("FW(外枠の横)"))
                param.set_Double("FW(外枠の横)", orgParam.GetDouble("FW(外枠の横)", 0));
            else
                param.set_Double("FW(外枠の横)", this.DiffuserFrameWidth);
            if (this.mixiedValueKeys.Contains("FH(外枠の縦)"))
                param.set_Double("FH(外枠の縦)", orgParam.GetDouble("FH(外枠の縦)", 0));
            else
                param.set_Double("FH(外枠の縦)", this.DiffuserFrameHeight);
            if (this.mixiedValueKeys.Contains("FD(外枠の厚み)"))
                param.set_Double("FD(外枠の厚み)", orgParam.GetDouble("FD(外枠の厚み)", 0));
            else
                param.set_Double("FD(外枠の厚み)", this.DiffuserFrameDepth);
            if (this.mixiedValueKeys.Contains("FD(外枠の直径)"))
                param.set_Double("FD(外枠の直径)", orgParam.GetDouble("FD(外枠の直径)", 0));
            else
                param.set_Double("FD(外枠の直径)", this.DiffuserFrameCircleDiameter);
            if (this.mixiedValueKeys.Contains("FH(外枠の厚み)"))
                param.set_Double("FH(外枠の厚み)", orgParam.GetDouble("FH(外枠の厚み)", 0));
            else
                param.set_Double("FH(外枠の厚み)", this.DiffuserFrameCircleHeight);
            GC.KeepAlive(this);
            return param;
        }

        /// <summary>
        /// Returns the selected list entry, or null when nothing is selected or the index is out of
        /// range.
        /// </summary>
        public virtual PartsItem GetPartsItem()
        {
            if (this.itemListBox.SelectedIndex >= 0 && this.itemListBox.SelectedIndex < this.itemListBox.Items.Count) 
            {
                PartsItem partsItem = (PartsItem)itemListBox.Items[itemListBox.SelectedIndex];
                GC.KeepAlive(this);
                return partsItem;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Builds the guide image key "CtrlClass.CmdID.CircleWithBox" or ".RectangleWithBox" from
        /// the parent of the parts tree node whose ID is the current folder's full ID. The language
        /// is set on every path, and "" is returned when the folder, tree, node or parent is
        /// missing.
        /// </summary>
        public virtual string GetParameterGuideImageKey(ref SpotPartsTreeLanguage language)
        {
            language = currentPartsLanguage;
            PartsFolder partsFolder = this.GetPartsFolder();
            if (partsFolder == null) return "";
            SpotPartsTree spotPartsTreeSystem = ValleLia.Application.get_SpotPartsTreeSystem(currentPartsLanguage);
            if (spotPartsTreeSystem == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            SpotPartsTreeItem partsTreeItem = spotPartsTreeSystem.FindTreeItemAll(partsFolder.FolderFullID);
            if (partsTreeItem == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            SpotPartsTree parseTree = partsTreeItem.Parent;
            if (parseTree == null) return "";
            string command = parseTree.CmdID;
            string key = parseTree.CtrlClass + ".";
            key += command;
            if (this.IsShapeCircle == true)
                key += ".CircleWithBox";
            else
                key += ".RectangleWithBox";
            GC.KeepAlive(this);
            return key;
        }

        /// <summary>
        /// Checks only the sizes shown for the current shape: width, height and depth for a
        /// rectangle, diameter and circle height for a circle. Any value below 1 fails, so 0 and a
        /// blanked box fail, but mixed keys are skipped.
        /// </summary>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            bool isValid = true;
            List<string> invalidItems = new List<string>();
            if (this.IsShapeCircle == false)
            {
                if (this.mixiedValueKeys.Contains("FW(外枠の横)") == false)
                {
                    if (this.DiffuserFrameWidth < 1)
                    {
                        isValid = false;
                        invalidItems.Add(this.frameWidthValueBox.Title);
                    }
                }
                if (this.mixiedValueKeys.Contains("FH(外枠の縦)") == false)
                {
                    if (this.DiffuserFrameHeight < 1)
                    {
                        isValid = false;
                        invalidItems.Add(this.frameHeightValueBox.Title);
                    }
                }
                if (this.mixiedValueKeys.Contains("FD(外枠の厚み)") == false)
                {
                    if (this.DiffuserFrameDepth < 1)
                    {
                        isValid = false;
                        invalidItems.Add(this.frameDepthValueBox.Title);
                    }
                }
            }
            else
            {
                if (this.mixiedValueKeys.Contains("FD(外枠の直径)") == false)
                {
                    if (this.DiffuserFrameCircleDiameter < 1)
                    {
                        isValid = false;
                        invalidItems.Add(this.frameCircleDiameterValueBox.Title);
                    }
                }
                if (this.mixiedValueKeys.Contains("FH(外枠の厚み)") == false)
                {
                    if (this.DiffuserFrameCircleHeight < 1)
                    {
                        isValid = false;
                        invalidItems.Add(this.frameCircleHeightValueBox.Title);
                    }
                }
            }
            // invalidMessages is written only on failure and then holds the Title of each failing
            // box, in check order.
            if (isValid == false) invalidMessages = invalidItems.ToArray();
            GC.KeepAlive(this);
            return isValid;
        }

        /// <summary>
        /// Maps parts type and shape to one of four base parts IDs, localises it to the current
        /// language and looks the folder up in the parts cache. Any step that yields null makes the
        /// result null.
        /// </summary>
        private PartsFolder GetPartsFolder(bool isShapeCircle)
        {
            PartsID partsID = null;
            switch (this.partsType)
            {
                case DiffuserWithBoxEditAnemoPanel.PartsType.Anemo:
                    if (isShapeCircle == true)
                        partsID = PartsID.GetAnemoCirclePartsID();
                    else
                        partsID = PartsID.GetAnemoRectPartsID();
                    break;
                case DiffuserWithBoxEditAnemoPanel.PartsType.Pan:
                    if (isShapeCircle == true)
                        partsID = PartsID.GetPanCirclePartsID();
                    else
                        partsID = PartsID.GetPanRectPartsID();
                    break;
            }
            if (partsID == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            partsID = partsID.GetPartsIDByLanguage(this.currentPartsLanguage);
            if (partsID == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            PartsFolder partsFolder = this.cachePartsSheets.GetPartsFolder(partsID);
            if (partsFolder == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            return partsFolder;
        }
        /// <summary>
        /// Folder for the shape that the radio buttons currently select.
        /// </summary>
        private PartsFolder GetPartsFolder()
        {
            return this.GetPartsFolder(this.IsShapeCircle);
        }

        /// <summary>
        /// Shows the selected item's surface area on the simulation panel; with no selection the
        /// panel is left unchanged.
        /// </summary>
        private void SetSimulationPanelToSurfaceArea()
        {
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                // The item ID's number without leading '#' is scaled by 10 and offset by 5, e.g.
                // "#25" gives 25 * 10 + 5 = 255.
                double area = StringConvert.ToDouble(partsItem.ItemID.TrimStart('#')) * 10 + 5;
                this.simulationPanel.SurfaceArea = SpotPartsCommandArg.GetDiffuserSurfaceAreaTextD(area);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The diffuser code read from and written to the code box as text.
        /// </summary>
        public string DiffuserCode
        {
            get
            {
                string code = this.codeValueBox.Value;
                GC.KeepAlive(this);
                return code;
            }
            set
            {
                this.codeValueBox.Value = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True when the circle radio is checked; the setter sets both radios so exactly one stays
        /// checked.
        /// </summary>
        public bool IsShapeCircle
        {
            get
            {
                bool isShapeCircle = this.circleShapeRadioButton.Checked;
                GC.KeepAlive(this);
                return isShapeCircle;
            }
            set
            {
                this.circleShapeRadioButton.Checked = value;
                this.rectShapeRadioButton.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Frame size properties wrap the value boxes' double values; a box blanked for a mixed key
        /// still reads some double, so IsValid and GetSpotPartsParameters check the mixed set
        /// first.
        /// </summary>
        public double DiffuserFrameWidth
        {
            get
            {
                double frameWidth = this.frameWidthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return frameWidth;
            }
            set
            {
                this.frameWidthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserFrameHeight
        {
            get
            {
                double frameHeight = this.frameHeightValueBox.ValueDouble;
                GC.KeepAlive(this);
                return frameHeight;
            }
            set
            {
                this.frameHeightValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserFrameDepth
        {
            get
            {
                double frameDepth = this.frameDepthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return frameDepth;
            }
            set
            {
                this.frameDepthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserFrameCircleDiameter
        {
            get
            {
                double frameCircleDiameter = this.frameCircleDiameterValueBox.ValueDouble;
                GC.KeepAlive(this);
                return frameCircleDiameter;
            }
            set
            {
                this.frameCircleDiameterValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserFrameCircleHeight
        {
            get
            {
                double frameCircleHeight = this.frameCircleHeightValueBox.ValueDouble;
                GC.KeepAlive(this);
                return frameCircleHeight;
            }
            set
            {
                this.frameCircleHeightValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        #region static
        /// <summary>
        /// Diffuser family being edited; it picks the Anemo or Pan pair of parts IDs in
        /// GetPartsFolder.
        /// </summary>
        enum PartsType
        {
            Anemo,
            Pan,
        }
        #endregion

        /// <summary>
        /// Wired to both radio buttons, so one user toggle runs it twice, once for each button
        /// whose state changed. It rebuilds the list from the folder for the current shape, swaps
        /// the visible frame boxes and selects the first item. With no folder the list is left
        /// empty and nothing else changes.
        /// </summary>
        private void ShapeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.itemListBox.Items.Clear();
            PartsFolder partsFolder = this.GetPartsFolder();
            if (partsFolder != null)
            {
                // Resets the code to the folder's "略号" property; InitializePanel overwrites this
                // afterwards with the item's own code.
                this.DiffuserCode = partsFolder.GetPropertyValue("略号");
                // Rectangle shape shows width, height and depth; circle shape shows diameter and
                // circle height. Hidden boxes are taken out of framePanel rather than only hidden.
                if (this.IsShapeCircle == false)
                {
                    this.framePanel.Controls.Remove(this.frameCircleDiameterValueBox);
                    this.framePanel.Controls.Remove(this.frameCircleHeightValueBox);
                    this.framePanel.Controls.Add(this.frameWidthValueBox);
                    this.framePanel.Controls.Add(this.frameHeightValueBox);
                    this.framePanel.Controls.Add(this.frameDepthValueBox);
                    this.frameWidthValueBox.Show();
                    this.frameHeightValueBox.Show();
                    this.frameDepthValueBox.Show();
                }
                else
                {
                    this.framePanel.Controls.Remove(this.frameWidthValueBox);
                    this.framePanel.Controls.Remove(this.frameHeightValueBox);
                    this.framePanel.Controls.Remove(this.frameDepthValueBox);
                    this.framePanel.Controls.Add(this.frameCircleDiameterValueBox);
                    this.framePanel.Controls.Add(this.frameCircleHeightValueBox);
                    this.frameCircleDiameterValueBox.Show();
                    this.frameCircleHeightValueBox.Show();
                }
                foreach (string itemID in partsFolder.ItemIDs)
                {
                    this.itemListBox.Items.Add(partsFolder.GetPartsItem(itemID));
                }
                // Selecting index 0 raises SelectedIndexChanged, which outside of loading fills
                // default sizes for that item.
                if (this.itemListBox.Items.Count >= 1) this.itemListBox.SelectedIndex = 0;
                // Copied to a local before the null check so a handler detached in between can't
                // cause a null call.
                EventHandler guideImageChanged = this.GuideImageChanged;
                if (guideImageChanged != null) guideImageChanged(this, null);
                // A user shape change picks a new item for all edited diffusers, so the item is no
                // longer mixed.
                if (this.isSkipEvent == false)
                {
                    this.mixiedValueKeys.Remove("ItemID");
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// A user edit of the code applies the typed value to every item, so the key is no longer
        /// mixed; during loading the mark is kept.
        /// </summary>
        private void CodeValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("略号");
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Besides clearing the mixed mark, width, height and diameter edits refresh the surface
        /// area shown on the simulation panel.
        /// </summary>
        private void FrameWidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("FW(外枠の横)");
                this.SetSimulationPanelToSurfaceArea();
            }
        }

        private void FrameHeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("FH(外枠の縦)");
                this.SetSimulationPanelToSurfaceArea();
            }
        }

        /// <summary>
        /// Depth and circle height edits only clear their mixed mark and don't touch the simulation
        /// panel.
        /// </summary>
        private void FrameDepthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("FD(外枠の厚み)");
                GC.KeepAlive(this);
            }
        }

        private void FrameCircleDiameterValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("FD(外枠の直径)");
                this.SetSimulationPanelToSurfaceArea();
            }
        }

        private void FrameCircleHeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == false)
            {
                this.mixiedValueKeys.Remove("FH(外枠の厚み)");
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Passes the per-item key to the box panel on every selection change, even while loading.
        /// Outside loading it computes shape-based defaults from the item ID and then prefers
        /// values stored under that key in the application parameters.
        /// </summary>
        private void ItemListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.boxEditPanel.SetPreviousKeyEachItem(this.PreviousKeyEachItem);
            if (this.isSkipEvent == false)
            {
                // Defaults used when no item is selected.
                double frameWidth = 285, frameHeight = 285, frameCircleDiameter = 290;
                double boxWidth = 300, boxHeight = 300, boxDepth = 300, boxElevation = 200;
                PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    // Base size is the item number times 10, without the +5 that the surface area
                    // uses.
                    double area = StringConvert.ToDouble(item.ItemID.TrimStart('#')) * 10;
                    if (this.IsShapeCircle == false)
                    {
                        // Rectangle example: item "#25" gives area 250, frame 410 by 410, box 500
                        // by 500 and depth 450. Elevation is 250 because the area is not under
                        // 200.
                        frameWidth = area + 160;
                        frameHeight = frameWidth;
                        boxWidth = area * 2;
                        boxHeight = boxWidth;
                        boxDepth = boxWidth - 50;
                        boxElevation = (area < 200) ? 200 : 250;
                    }
                    else
                    {
                        // Circle example: item "#25" gives box 450 by 450, depth 400 and elevation
                        // 250. The diameter comes from the item's "FD(外枠の直径)" property when it has
                        // one, otherwise 290.
                        string param = null;
                        if (item.TryGetPropertyValue("FD(外枠の直径)", ref param)) frameCircleDiameter = double.Parse(param);
                        boxWidth = area + 200;
                        boxHeight = boxWidth;
                        boxDepth = area + 150;
                        boxElevation = 250;
                    }
                }
                // Stored values under keys such as "P.F.#25.FrameWidth" override the computed
                // defaults. Frame depth and circle height boxes are not set here and keep their
                // current values.
                this.frameWidthValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "FrameWidth", frameWidth);
                this.frameHeightValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "FrameHeight", frameHeight);
                this.frameCircleDiameterValueBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "CircleDiameter", frameCircleDiameter);
                this.boxEditPanel.BoxWidth = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxWidth", boxWidth);
                this.boxEditPanel.BoxHeight = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxHeight", boxHeight);
                this.boxEditPanel.BoxDepth = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxDepth" , boxDepth);
                this.boxEditPanel.BoxElevation = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxElevation" , boxElevation);
                // Choosing an item explicitly applies it to all edited diffusers, so "ItemID" is
                // no longer mixed.
                this.mixiedValueKeys.Remove("ItemID");
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Double-clicking an item accepts the dialog: setting the parent form's DialogResult to OK
        /// closes it when it is shown modally. Nothing happens when no item is selected or the
        /// panel has no parent form.
        /// </summary>
        private void ItemListBox_ItemDoubleClick(object sender, EventArgs e)
        {
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem != null)
            {
                Form form = this.ParentForm;
                if (form != null)
                {
                    form.DialogResult = DialogResult.OK;
                    GC.KeepAlive(this);
                }
            }
        }
    }
}
