/*
 * Edits the parameters of one or more linear diffusers with boxes in a single panel.
 * InitializePanel loads the first diffuser's code, length, width and frame sizes into value boxes
 * and its folder's items into a list. For each later diffuser, any value that differs is recorded
 * in mixiedValueKeys and its box is blanked. That set is the shared state: GetSpotPartsParameters
 * writes back each diffuser's own value for a mixed key, IsValid skips mixed keys, and editing a
 * box removes its key. Length, width and item changes push sizes to the box panel and recompute
 * the simulation panel's area and aperture ratio, and isSkipEvent suppresses most of this while
 * InitializePanel fills the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Keys = System.Windows.Forms.Keys;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// InitializePanel must run before the other public methods, since it sets cachePartsSheets,
    /// partsType and currentPartsLanguage.
    /// </summary>
    public class DiffuserWithBoxEditLinearPanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey, IDiffuserWithBoxEditPanel, IDiffuserWithBoxEditPanelPartsItem, IDiffuserWithBoxEditPanelGuideImage
    {
        private GroupBox groupBox1;
        private ValleLia.Forms.Controls.ListBox itemListBox;
        private ValleLia.Forms.Controls.ValueBox codeValueBox;
        private ValleLia.Forms.Controls.ValueBox widthValueBox;
        private ValleLia.Forms.Controls.ValueBox lengthValueBox;
        private ValleLia.Forms.Controls.ValueBox frameDepthValueBox;
        private ValleLia.Forms.Controls.ValueBox frameHeightValueBox;
        private ValleLia.Forms.Controls.ValueBox frameWidthValueBox;
        private Container components;

        private DiffuserWithBoxEditBoxPanel boxEditPanel;
        private DiffuserWithBoxEditSimulationPanel simulationPanel;
        private DiffuserWithBoxEditMethodPanel methodPanel;
        /// <summary>
        /// Prefix for keys in ValleLia.Application.Parameters; PreviousKeyEachItem extends it per
        /// selected item.
        /// </summary>
        private string previousKey;
        /// <summary>
        /// True only while InitializePanel fills the controls; change handlers check it and then
        /// skip clearing mixed keys and recomputing the simulation.
        /// </summary>
        private bool isSkipEvent;
        /// <summary>
        /// Taken from the first diffuser's folder and used by GetPartsFolder to choose the BL or CL
        /// parts ID.
        /// </summary>
        private PartsType partsType;
        private ValleLia.Tools.SpotPartsTreeLanguage currentPartsLanguage;
        private ValleLia.Databases.PartsSheets cachePartsSheets;
        /// <summary>
        /// Holds parameter keys whose values differ among the edited diffusers, plus "ItemID" when
        /// their items differ; a key present here means "leave each diffuser's own value".
        /// </summary>
        private ValleLia.Tools.StringCollection mixiedValueKeys;
        /// <summary>
        /// Offset, in whole multiples of 50, between the box panel's width-side size and
        /// DiffuserLength; added back when the length changes so the box keeps its margin.
        /// </summary>
        private double plusBoxSizeByDiffuserWidth;
        /// <summary>
        /// Same kind of offset as above, for the box panel's height-side size against
        /// DiffuserWidth.
        /// </summary>
        private double plusBoxSizeByDiffuserHeight;

        /// <summary>
        /// Subscribes to the box panel's two size events and the method panel's pitch type event,
        /// then attaches preset value lists to the five numeric boxes through SetComboBoxItem.
        /// </summary>
        public DiffuserWithBoxEditLinearPanel(DiffuserWithBoxEditBoxPanel boxEditPanel, DiffuserWithBoxEditSimulationPanel simulationPanel, DiffuserWithBoxEditMethodPanel methodPanel)
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.mixiedValueKeys = new ValleLia.Tools.StringCollection();

                this.boxEditPanel = boxEditPanel;
                this.boxEditPanel.BoxSizeByDiffuserWidthChanged += new EventHandler(this.OnBoxSizeByDiffuserWidthChanged);
                this.boxEditPanel.BoxSizeByDiffuserHeightChanged += new EventHandler(this.OnBoxSizeByDiffuserHeightChanged);
                this.simulationPanel = simulationPanel;
                this.methodPanel = methodPanel;
                this.methodPanel.PitchTypeChanged += new EventHandler(this.OnPitchTypeChanged);

                SpotPartsControl.SetComboBoxItem(this.lengthValueBox, "Linear.Length");
                SpotPartsControl.SetComboBoxItem(this.widthValueBox, "Linear.Width");
                SpotPartsControl.SetComboBoxItem(this.frameWidthValueBox, "Linear.FrameWidth");
                SpotPartsControl.SetComboBoxItem(this.frameHeightValueBox, "Linear.FrameHeight");
                SpotPartsControl.SetComboBoxItem(this.frameDepthValueBox, "Linear.FrameDepth");
                // GC.KeepAlive keeps this instance reachable up to this point; the same call
                // closes most members below.
                GC.KeepAlive(this);
            }
            catch
            {
                // Disposes the partly built control, then rethrows with a bare throw so the
                // original exception and stack trace reach the caller.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Designer components are disposed only on the disposing path; the finalizer path just
        /// passes false to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditLinearPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.frameDepthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.lengthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.itemListBox = new ValleLia.Forms.Controls.ListBox();
            this.codeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.frameDepthValueBox);
            this.groupBox1.Controls.Add(this.frameHeightValueBox);
            this.groupBox1.Controls.Add(this.frameWidthValueBox);
            this.groupBox1.Controls.Add(this.widthValueBox);
            this.groupBox1.Controls.Add(this.lengthValueBox);
            this.groupBox1.Controls.Add(this.itemListBox);
            this.groupBox1.Controls.Add(this.codeValueBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // frameDepthValueBox
            // 
            resources.ApplyResources(this.frameDepthValueBox, "frameDepthValueBox");
            this.frameDepthValueBox.Name = "frameDepthValueBox";
            this.frameDepthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Box;
            this.frameDepthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameDepthValueBox.ValueChanged += new System.EventHandler(this.FrameDepthValueBox_ValueChanged);
            // 
            // frameHeightValueBox
            // 
            resources.ApplyResources(this.frameHeightValueBox, "frameHeightValueBox");
            this.frameHeightValueBox.Name = "frameHeightValueBox";
            this.frameHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Box;
            this.frameHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameHeightValueBox.ValueChanged += new System.EventHandler(this.FrameHeightValueBox_ValueChanged);
            // 
            // frameWidthValueBox
            // 
            resources.ApplyResources(this.frameWidthValueBox, "frameWidthValueBox");
            this.frameWidthValueBox.Name = "frameWidthValueBox";
            this.frameWidthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Box;
            this.frameWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.frameWidthValueBox.ValueChanged += new System.EventHandler(this.FrameWidthValueBox_ValueChanged);
            // 
            // widthValueBox
            // 
            resources.ApplyResources(this.widthValueBox, "widthValueBox");
            this.widthValueBox.Name = "widthValueBox";
            this.widthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Box;
            this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.widthValueBox.ValueChanged += new System.EventHandler(this.WidthValueBox_ValueChanged);
            // 
            // lengthValueBox
            // 
            resources.ApplyResources(this.lengthValueBox, "lengthValueBox");
            this.lengthValueBox.Name = "lengthValueBox";
            this.lengthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Box;
            this.lengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.lengthValueBox.ValueChanged += new System.EventHandler(this.LengthValueBox_ValueChanged);
            // 
            // itemListBox
            // 
            resources.ApplyResources(this.itemListBox, "itemListBox");
            this.itemListBox.Name = "itemListBox";
            this.itemListBox.SelectedIndexChanged += new System.EventHandler(this.ItemListBox_SelectedIndexChanged);
            this.itemListBox.ItemDoubleClick += new System.EventHandler(this.ItemListBox_ItemDoubleClick);
            // 
            // codeValueBox
            // 
            resources.ApplyResources(this.codeValueBox, "codeValueBox");
            this.codeValueBox.Name = "codeValueBox";
            this.codeValueBox.ValueChanged += new System.EventHandler(this.CodeValueBox_ValueChanged);
            // 
            // DiffuserWithBoxEditLinearPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "DiffuserWithBoxEditLinearPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


        private string PreviousKeyEachItem
        {
            get
            {
                string key = this.previousKey;
                ValleLia.Databases.PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    key += "." + item.FolderID + "." + item.ItemID + ".";
                }
                GC.KeepAlive(this);
                return key;
            }
        }

        /// <summary>
        /// Returns false with a message when a diffuser's language pack is not loaded. It returns
        /// false without one when the first folder is neither BL nor CL, or when its item ID is not
        /// in the list.
        /// </summary>
        public virtual bool InitializePanel(ValleLia.Databases.Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage)
        {
            this.cachePartsSheets = database.CachePartsSheets;
            this.previousKey = previousKey;

            // Set before any control is filled so that handlers run by the assignments below do
            // not clear mixed keys or recompute the simulation for each diffuser.
            this.isSkipEvent = true;
            bool first = true;
            foreach (DiffuserWithBoxEditItem diffuserItem in diffuserItems)
            {
                ValleLia.Tools.SettingsProvider parameters = diffuserItem.Diffuser.GetSpotPartsParameters();
                // The current code box value is the fallback when a diffuser has no "略号"
                // parameter.
                string diffuserCode = parameters.GetString("略号", this.DiffuserCode);
                double diffuserLength = parameters.GetDouble("長さ", 0);
                double diffuserWidth = parameters.GetDouble("幅", 0);
                double diffuserFrameWidth = parameters.GetDouble("FW(外枠の横)", 0);
                double diffuserFrameHeight = parameters.GetDouble("FH(外枠の縦)", 0);
                double diffuserFrameDepth = parameters.GetDouble("FD(外枠の厚み)", 0);

                ValleLia.Tools.PartsID partsID = diffuserItem.Diffuser.PartsID;
                string itemID = partsID.ItemID;

                // Checked for every diffuser, not only the first, so one item without its pack
                // stops the whole edit.
                if (ValleLia.Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(partsID.GetPartsLanguage()) == false)
                {
                    errorMessage = "部材パックが読み込まれていないため編集できません。";
                    GC.KeepAlive(this);
                    return false;
                }

                // The first diffuser fixes partsType, language, list contents and the starting
                // values; later ones are only compared against them.
                if (first == true)
                {
                    if (ValleLia.Tools.PartsID.IsDiffuserBLFolderID(partsID.FolderID) == true)
                    {
                        this.partsType = PartsType.BL;
                    }
                    else if (ValleLia.Tools.PartsID.IsDiffuserCLFolderID(partsID.FolderID) == true)
                    {
                        this.partsType = PartsType.CL;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    this.currentPartsLanguage = partsID.GetPartsLanguage();
                    ValleLia.Databases.PartsFolder partsFolder = diffuserItem.Diffuser.GetPartsFolder();
                    // The list shows every item of the first diffuser's folder, in the folder's
                    // ItemIDs order.
                    foreach (String id in partsFolder.ItemIDs)
                    {
                        this.itemListBox.Items.Add(partsFolder.GetPartsItem(id));
                    }

                    // Linear search for the diffuser's item ID. Because isSkipEvent is true, the
                    // resulting selection change only passes the per-item key to the box panel.
                    int selectedIndex = 0;
                    if (selectedIndex < this.itemListBox.Items.Count)
                    {
                        for (; selectedIndex < this.itemListBox.Items.Count; selectedIndex++)
                        {
                            if (((ValleLia.Databases.PartsItem)this.itemListBox.Items[selectedIndex]).ItemID == itemID)
                            {
                                this.itemListBox.SelectedIndex = selectedIndex;
                                break;
                            }
                        }
                    }
                    // No matching item leaves the selection at -1, and initialization fails.
                    if (this.itemListBox.SelectedIndex == -1)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }

                    // The length and width assignments still push box sizes to the box panel,
                    // because those handlers do that before checking isSkipEvent.
                    this.DiffuserCode = diffuserCode;
                    this.DiffuserLength = diffuserLength;
                    this.DiffuserWidth = diffuserWidth;
                    this.DiffuserFrameWidth = diffuserFrameWidth;
                    this.DiffuserFrameHeight = diffuserFrameHeight;
                    this.DiffuserFrameDepth = diffuserFrameDepth;
                    first = false;
                }
                else
                {
                    // Each key is marked once, using exact comparison: lengths 600 and 600.0
                    // match, while 600 and 601 mark "長さ" as mixed and blank its box.
                    if (this.mixiedValueKeys.Contains("略号") == false && this.DiffuserCode != diffuserCode)
                    {
                        this.mixiedValueKeys.Add("略号");
                        this.codeValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("長さ") == false && this.DiffuserLength != diffuserLength)
                    {
                        this.mixiedValueKeys.Add("長さ");
                        this.lengthValueBox.Text = "";
                    }
                    if (this.mixiedValueKeys.Contains("幅") == false && this.DiffuserWidth != diffuserWidth)
                    {
                        this.mixiedValueKeys.Add("幅");
                        this.widthValueBox.Text = "";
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
                    // Once "ItemID" is mixed the selection is cleared, so GetPartsItem returns
                    // null and later diffusers are not compared again.
                    ValleLia.Databases.PartsItem item = this.GetPartsItem();
                    if (item != null && this.mixiedValueKeys.Contains("ItemID") == false && item.ItemID != itemID)
                    {
                        this.mixiedValueKeys.Add("ItemID");
                        this.itemListBox.SelectedIndex = -1;
                    }
                }
            }

            // With any of the four required boxes blanked as mixed, SetSimulationPanel leaves the
            // simulation panel unchanged.
            this.SetSimulationPanel();
            
            this.isSkipEvent = false;
            return true;
        }

        /// <summary>
        /// Returns a new provider holding the six size and code keys, without the item. For
        /// example, with lengths 600 and 900 mixed, each diffuser keeps its own length, while a
        /// shared width of 150 takes the box's value.
        /// </summary>
        public virtual ValleLia.Tools.SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            ValleLia.Tools.SettingsProvider diffuserParameters = diffuserItem.Diffuser.GetSpotPartsParameters();
            ValleLia.Tools.SettingsProvider parameters = new ValleLia.Tools.SettingsProvider();
            if (this.mixiedValueKeys.Contains("略号") == true)
            {
                // Mixed keys fall back to "" or 0 when the diffuser itself lacks the value.
                parameters.set_String("略号", diffuserParameters.GetString("略号", ""));
            }
            else
            {
                parameters.set_String("略号", this.DiffuserCode);
            }
            if (this.mixiedValueKeys.Contains("長さ") == true)
            {
                parameters.set_Double("長さ", diffuserParameters.GetDouble("長さ", 0));
            }
            else
            {
                parameters.set_Double("長さ", this.DiffuserLength);
            }
            if (this.mixiedValueKeys.Contains("幅") == true)
            {
                parameters.set_Double("幅", diffuserParameters.GetDouble("幅", 0));
            }
            else
            {
                parameters.set_Double("幅", this.DiffuserWidth);
            }
            if (this.mixiedValueKeys.Contains("FW(外枠の横)") == true)
            {
                parameters.set_Double("FW(外枠の横)", diffuserParameters.GetDouble("FW(外枠の横)", 0));
            }
            else
            {
                parameters.set_Double("FW(外枠の横)", this.DiffuserFrameWidth);
            }
            if (this.mixiedValueKeys.Contains("FH(外枠の縦)") == true)
            {
                parameters.set_Double("FH(外枠の縦)", diffuserParameters.GetDouble("FH(外枠の縦)", 0));
            }
            else
            {
                parameters.set_Double("FH(外枠の縦)", this.DiffuserFrameHeight);
            }
            if (this.mixiedValueKeys.Contains("FD(外枠の厚み)") == true)
            {
                parameters.set_Double("FD(外枠の厚み)", diffuserParameters.GetDouble("FD(外枠の厚み)", 0));
            }
            else
            {
                parameters.set_Double("FD(外枠の厚み)", this.DiffuserFrameDepth);
            }
            GC.KeepAlive(this);
            return parameters;
        }

        /// <summary>
        /// Returns null when nothing is selected or the index is outside the item list.
        /// </summary>
        public virtual ValleLia.Databases.PartsItem GetPartsItem()
		{
			if (this.itemListBox.SelectedIndex >= 0)
			{
				if (this.itemListBox.SelectedIndex < this.itemListBox.Items.Count)
				{
					ValleLia.Databases.PartsItem result=(ValleLia.Databases.PartsItem)this.itemListBox.Items[this.itemListBox.SelectedIndex];
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

        /// <summary>
        /// Sets language to the current parts language. It builds the key from the folder's parent
        /// tree node, so CtrlClass "A" and CmdID "B" give "A.BWithBox". An empty string is returned
        /// when the folder, tree, item or parent is missing.
        /// </summary>
        public virtual string GetParameterGuideImageKey(ref ValleLia.Tools.SpotPartsTreeLanguage language)
        {
            language = this.currentPartsLanguage;
            string file = "";

            ValleLia.Databases.PartsFolder partsFolder = this.GetPartsFolder();
            if (partsFolder == null)
            {
                return "";
            }
            ValleLia.Tools.SpotPartsTree tree = ValleLia.Application.get_SpotPartsTreeSystem(this.currentPartsLanguage);
            if (tree == null)
            {
                GC.KeepAlive(this);
                return "";
            }

            // Searches the whole tree of the current language by the folder's full ID.
            ValleLia.Tools.SpotPartsTreeItem item = tree.FindTreeItemAll(partsFolder.FolderFullID);
            if (item == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            ValleLia.Tools.SpotPartsTree parent = item.Parent;
            if (parent == null)
            {
                return "";
            }

            file = parent.CtrlClass + "." + parent.CmdID;

            file += "WithBox";

            GC.KeepAlive(this);
            return file;
        }

        /// <summary>
        /// Maps partsType to the BL or CL parts ID, converts it to the current language, and looks
        /// it up in the cached parts sheets. Any missing step returns null.
        /// </summary>
        public ValleLia.Databases.PartsFolder GetPartsFolder()
        {
            ValleLia.Tools.PartsID partsID = null;
            switch (this.partsType)
            {
                case PartsType.BL:
                    partsID = ValleLia.Tools.PartsID.GetDiffuserBLPartsID();
                    break;
                case PartsType.CL:
                    partsID = ValleLia.Tools.PartsID.GetDiffuserCLPartsID();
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
            ValleLia.Databases.PartsFolder partsFolder = this.cachePartsSheets.GetPartsFolder(partsID);
            if (partsFolder == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            return partsFolder;
        }

        /// <summary>
        /// Reports failure when any non-mixed size is below 1; the code box is not checked. Length
        /// 0.5 fails, while width 1 passes. invalidMessages receives the titles of failing boxes
        /// and is left untouched when every value passes.
        /// </summary>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            bool invalid = false;
            List<string> invalidKeys = new List<string>();
            if (this.mixiedValueKeys.Contains("長さ") == false)
            {
                if (this.DiffuserLength < 1)
                {
                    invalid = true;
                    invalidKeys.Add(this.lengthValueBox.Title);
                }
            }
            if (this.mixiedValueKeys.Contains("幅") == false)
            {
                if (this.DiffuserWidth < 1)
                {
                    invalid = true;
                    invalidKeys.Add(this.widthValueBox.Title);
                }
            }
            if (this.mixiedValueKeys.Contains("FW(外枠の横)") == false)
            {
                if (this.DiffuserFrameWidth < 1)
                {
                    invalid = true;
                    invalidKeys.Add(this.frameWidthValueBox.Title);
                }
            }
            if (this.mixiedValueKeys.Contains("FH(外枠の縦)") == false)
            {
                if (this.DiffuserFrameHeight < 1)
                {
                    invalid = true;
                    invalidKeys.Add(this.frameHeightValueBox.Title);
                }
            }
            if (this.mixiedValueKeys.Contains("FD(外枠の厚み)") == false)
            {
                if (this.DiffuserFrameDepth < 1)
                {
                    invalid = true;
                    invalidKeys.Add(this.frameDepthValueBox.Title);
                }
            }
            if (invalid == true)
            {
                invalidMessages = invalidKeys.ToArray();
            }
            GC.KeepAlive(this);
            return invalid == false;
        }

        /// <summary>
        /// Registers the six value boxes in editing order, all in group 0, for Enter-key focus
        /// movement; the item list is not included.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.codeValueBox, 0);
            list.Add(this.lengthValueBox, 0);
            list.Add(this.widthValueBox, 0);
            list.Add(this.frameWidthValueBox, 0);
            list.Add(this.frameHeightValueBox, 0);
            list.Add(this.frameDepthValueBox, 0);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs only when the length, width, frame width and frame height boxes all have text and
        /// an item is selected; frame depth plays no part.
        /// </summary>
        private void SetSimulationPanel()
        {
            if(string.IsNullOrEmpty(this.lengthValueBox.Text) == false && 
                string.IsNullOrEmpty(this.widthValueBox.Text) == false &&
                string.IsNullOrEmpty(this.frameWidthValueBox.Text) == false && 
                string.IsNullOrEmpty(this.frameHeightValueBox.Text) == false)
            {
                ValleLia.Databases.PartsItem item = this.GetPartsItem();
                if (item != null)
                {
                    if (item.ItemID.StartsWith("#"))// カットフリーの場合、拡大率で面積を計算するため
                    {
                        // ボックスの大きさを指定すると拡大していくことになるので吹出し口ボックスの本体部の大きさをもとに計算する
                        double boxLength = this.lengthValueBox.ValueDouble - 15;
                        // Length 600 and width 150 give 585 and 135, passed with the width-derived
                        // value first.
                        double boxHeight = this.widthValueBox.ValueDouble - 15;
                        this.simulationPanel.SurfaceArea = SpotPartsCommandArg.GetDiffuserSurfaceAreaTextWH(boxHeight, boxLength); 
                    }
                    else
                    {
                        // IDs other than the four named ones keep the count of 1.
                        int number = 1;
                        if (item.ItemID == "シングル")
                        {
                            number = 1;
                        }
                        else if (item.ItemID == "ダブル")
                        {
                            number = 2;
                        }
                        else if (item.ItemID == "トリプル")
                        {
                            number = 3;
                        }
                        else if (item.ItemID == "カルテット")
                        {
                            number = 4;
                        }
                        // ボックスの大きさを指定すると拡大していくことになるので吹出し口ボックスの本体部の大きさをもとに計算する
                        double boxLength = this.lengthValueBox.ValueDouble - 24;
                        this.simulationPanel.SurfaceArea = SpotPartsCommandArg.GetDiffuserSurfaceAreaTextWH(boxLength, number * 20);
                    }

                    // 吸込み口のとき開口比を切り替える
                    if (item.ItemID.StartsWith("#") && this.methodPanel.DiffuserPithType == "吸込口")
                    {
                        this.simulationPanel.ApertureRatio = ValleLia.Application.Parameters.GetString(this.PreviousKeyEachItem + "ApertureRatioInSuction", item.GetPropertyValue("開口比_吸込時", ""));
                    }
                    else
                    {
                        this.simulationPanel.ApertureRatio = ValleLia.Application.Parameters.GetString(this.PreviousKeyEachItem + "ApertureRatio", item.GetPropertyValue("開口比", ""));
                    }
                }
            }
        }

        /// <summary>
        /// Selected from the first diffuser's folder ID in InitializePanel; any other folder makes
        /// initialization fail.
        /// </summary>
        private enum PartsType
        {
            BL,
            CL
        }

        /// <summary>
        /// These six properties read and write their value boxes directly, so they hold no state of
        /// their own.
        /// </summary>
        public string DiffuserCode
        {
            get
            {
                string value = this.codeValueBox.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.codeValueBox.Value = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserLength
        {
            get
            {
                double value = this.lengthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.lengthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserWidth
        {
            get
            {
                double value = this.widthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.widthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double DiffuserFrameWidth
        {
            get
            {
                double value = this.frameWidthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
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
                double value = this.frameHeightValueBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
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
                double value = this.frameDepthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.frameDepthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The box panel receives the per-item key even during initialization, before the
        /// isSkipEvent check.
        /// </summary>
        private void ItemListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.boxEditPanel.SetPreviousKeyEachItem(this.PreviousKeyEachItem);

            if (this.isSkipEvent == true)
            {
                return;
            }
            ValleLia.Databases.PartsItem item = this.GetPartsItem();
            if (item != null)
            {
                this.DiffuserCode = item.GetPropertyValue("略号", "");
                // Code and width come from the chosen item's properties, replacing any typed
                // values.
                this.DiffuserWidth = ValleLia.Math.StringConvert.ToDouble(item.GetPropertyValue("幅", "0"));
                // Integer division rounds up past the width: width 150 gives (3 + 2) * 50 = 250,
                // and 170 gives the same 250. A BoxHeight stored under the per-item key overrides
                // this.
                double boxHeight = ((int)this.DiffuserWidth / 50 + 2) * 50;
                boxHeight = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + "BoxHeight", boxHeight);
                this.boxEditPanel.BoxHeight = boxHeight;
            }
            // Choosing an item ends "ItemID" mixing even when the selection was cleared because
            // items differed.
            this.mixiedValueKeys.Remove("ItemID");
            this.SetSimulationPanel();
        }

        /// <summary>
        /// Only unmarks the code as mixed; the code does not affect the simulation.
        /// </summary>
        private void CodeValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("略号");
            GC.KeepAlive(this);
        }

        private void LengthValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Runs before the isSkipEvent check, so it also applies during initialization: length
            // 600 with an offset of 100 sends 700.
            double boxSizeByDiffuserWidth = this.DiffuserLength + this.plusBoxSizeByDiffuserWidth;
            this.boxEditPanel.SetBoxSizeByDiffuserWidth(boxSizeByDiffuserWidth);
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("長さ");
            this.SetSimulationPanel();
        }

        private void WidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Adds the height-side offset to the width and passes the sum to
            // SetBoxSizeByDiffuserHeight, also before the isSkipEvent check.
            double boxSizeByDiffuserWidth = this.DiffuserWidth + this.plusBoxSizeByDiffuserHeight;
            this.boxEditPanel.SetBoxSizeByDiffuserHeight(boxSizeByDiffuserWidth);
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("幅");
            this.SetSimulationPanel();
        }

        /// <summary>
        /// With an item selected, a double-click sets the parent form's DialogResult to OK, which
        /// closes a modally shown form.
        /// </summary>
        private void ItemListBox_ItemDoubleClick(object sender, EventArgs e)
        {
            ValleLia.Databases.PartsItem item = this.GetPartsItem();
            if (item != null)
            {
                Form form = this.ParentForm;
                if (form != null)
                {
                    form.DialogResult = DialogResult.OK;
                    GC.KeepAlive(this);
                }
            }
        }

        private void FrameWidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("FW(外枠の横)");
            this.SetSimulationPanel();
        }

        private void FrameHeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("FH(外枠の縦)");
            this.SetSimulationPanel();
        }

        /// <summary>
        /// Only unmarks frame depth as mixed, since SetSimulationPanel does not use it.
        /// </summary>
        private void FrameDepthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent == true)
            {
                return;
            }
            this.mixiedValueKeys.Remove("FD(外枠の厚み)");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Keeps the box's margin over the length, truncated toward zero to a multiple of 50: box
        /// 730 with length 600 gives 130, then 100; a margin of -70 gives -50.
        /// </summary>
        private void OnBoxSizeByDiffuserWidthChanged(object sender, EventArgs e)
        {
            double boxSizeByDiffuserWidth = 0;
            if (this.boxEditPanel.TryGetBoxSizeByDiffuserWidth(ref boxSizeByDiffuserWidth))
            {
                int plusSize = (int)(boxSizeByDiffuserWidth - this.DiffuserLength);
                this.plusBoxSizeByDiffuserWidth = plusSize / 50 * 50;
            }
        }

        /// <summary>
        /// Same rounding against the width: box 280 with width 150 gives 130, then 100.
        /// </summary>
        private void OnBoxSizeByDiffuserHeightChanged(object sender, EventArgs e)
        {
            double boxSizeByDiffuserHeight = 0;
            if (this.boxEditPanel.TryGetBoxSizeByDiffuserHeight(ref boxSizeByDiffuserHeight))
            {
                int plusSize = (int)(boxSizeByDiffuserHeight - this.DiffuserWidth);
                this.plusBoxSizeByDiffuserHeight = plusSize / 50 * 50;
            }
        }

        /// <summary>
        /// Pitch type decides which aperture ratio key SetSimulationPanel reads, so the panel is
        /// recomputed.
        /// </summary>
        private void OnPitchTypeChanged(object sender, EventArgs e)
        {
            this.SetSimulationPanel();
        }
    }
}
