/*
 * Edits the register part of one or more diffuser-with-box items: a code, a width, a height, three
 * frame sizes and a parts item picked from a list. InitializePanel loads every item into the
 * panel. It shows the first item's values and blanks any field where a later item differs,
 * recording that field's key in mixiedValueKeys. GetSpotPartsParameters later writes values back
 * per item, keeping each item's own value for any key still in that set, and editing a field
 * removes its key. Width and height edits are pushed, plus an offset in steps of 50, to the box
 * edit panel, whose size events update that offset. Size edits also refresh the surface-area text
 * on the simulation panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class DiffuserWithBoxEditRegisterPanel : UserControl, IMoveFocusByEnterKey, IDiffuserWithBoxEditPanel, IDiffuserWithBoxEditPanelPartsItem, IDiffuserWithBoxEditPanelGuideImage
    {
        /// <summary>
        /// Sibling panels passed in by the caller; the box panel both receives size pushes and
        /// reports its own size changes back through events.
        /// </summary>
        private ValleLia.Commands.Parts.DiffuserWithBoxEditBoxPanel boxEditPanel;
        private ValleLia.Commands.Parts.DiffuserWithBoxEditSimulationPanel simulationPanel;

        /// <summary>
        /// Set only while InitializePanel loads values, so the change handlers do not treat loaded
        /// values as user edits.
        /// </summary>
        private bool isSkipEvent;
        private ValleLia.Tools.SpotPartsTreeLanguage currentPartsLanguage;
        private ValleLia.Databases.PartsSheets cachePartsSheets;
        /// <summary>
        /// Holds the keys of fields whose values differ between the edited items, plus "ItemID"
        /// when their parts items differ; editing a field removes its key.
        /// </summary>
        private StringCollection mixiedValueKeys;

        /// <summary>
        /// Offsets added to the diffuser width or height before it is pushed to the box panel;
        /// OnBoxSizeByDiffuser...Changed keeps them at multiples of 50, and they start at 0.
        /// </summary>
        private double plusBoxSizeByDiffuserWidth;
        private double plusBoxSizeByDiffuserHeight;

        /// <summary>
        /// InitializeComponent must run first because it creates the value boxes used below. The
        /// two box-panel events keep the size offsets in step with that panel.
        /// </summary>
        public DiffuserWithBoxEditRegisterPanel(
            ValleLia.Commands.Parts.DiffuserWithBoxEditBoxPanel boxEditPanel,
            ValleLia.Commands.Parts.DiffuserWithBoxEditSimulationPanel simulationPanel)
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.mixiedValueKeys = new StringCollection();
            this.boxEditPanel = boxEditPanel;
            this.boxEditPanel.BoxSizeByDiffuserWidthChanged += OnBoxSizeByDiffuserWidthChanged;
            this.boxEditPanel.BoxSizeByDiffuserHeightChanged += OnBoxSizeByDiffuserHeightChanged;
            this.simulationPanel = simulationPanel;

            // Each size box is passed to SpotPartsControl.SetComboBoxItem with its own key; the
            // code box gets no such call.
            SpotPartsControl.SetComboBoxItem(this.widthValueBox, "Register.Width");
            SpotPartsControl.SetComboBoxItem(this.heightValueBox, "Register.Height");
            SpotPartsControl.SetComboBoxItem(this.frameWidthValueBox, "Register.FrameWidth");
            SpotPartsControl.SetComboBoxItem(this.frameHeightValueBox, "Register.FrameHeight");
            SpotPartsControl.SetComboBoxItem(this.frameDepthValueBox, "Register.FrameDepth");
        }

        /// <summary>
        /// Returns false if an item's parts language pack is not enabled, with errorMessage set, or
        /// if the first item's ItemID is missing from its folder, with errorMessage left unchanged.
        /// previousKey is not used. The list is filled from the first item without being cleared
        /// first, so a second call appends the entries again. An empty item list leaves the fields
        /// untouched and returns true.
        /// </summary>
        public virtual bool InitializePanel(
            Database database,
            List<DiffuserWithBoxEditItem> diffuserItems,
            string previousKey,
            ref string errorMessage)
        {
            SettingsProvider spotPartsParameters;
            int selectedIndex;
            PartsID partsID;
            PartsItem partsItem;
            PartsFolder partsFolder;
            string itemID;
            string code;
            double width;
            double height;
            double frameWidth;
            double frameHeight;
            double frameDepth;
            string key;
            bool isFirst = true;

            // GetPartsFolder and GetParameterGuideImageKey read this cache later, so they rely on
            // this method having run.
            this.cachePartsSheets = database.CachePartsSheets;

            // The width and height handlers still push box sizes while this flag is set, because
            // they check it only after the push.
            this.isSkipEvent = true;
            foreach (DiffuserWithBoxEditItem diffuserItem in diffuserItems)
            {
                spotPartsParameters = diffuserItem.Diffuser.GetSpotPartsParameters();
                key = "略号";
                // When an item has no stored code, the code box's current value is used as the
                // default.
                code = spotPartsParameters.GetString(key, this.DiffuserCode);
                width = spotPartsParameters.GetDouble("横サイズ", 0.0);
                height = spotPartsParameters.GetDouble("縦サイズ", 0.0);
                frameWidth = spotPartsParameters.GetDouble("FW(外枠の横)", 0.0);
                frameHeight = spotPartsParameters.GetDouble("FH(外枠の縦)", 0.0);
                frameDepth = spotPartsParameters.GetDouble("FD(外枠の厚み)", 0.0);
                partsID = diffuserItem.Diffuser.PartsID;
                itemID = partsID.ItemID;
                // Checked for every item, not only the first, so one item without an enabled pack
                // rejects the whole list.
                if (ValleLia.Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(partsID.GetPartsLanguage()))
                {
                    if (isFirst)
                    {
                        // Only the first item's language is kept; the folder and guide-image
                        // lookups use it.
                        this.currentPartsLanguage = partsID.GetPartsLanguage();
                        partsFolder = diffuserItem.Diffuser.GetPartsFolder();
                        foreach (string partsItemID in partsFolder.ItemIDs)
                        {
                            this.itemListBox.Items.Add(partsFolder.GetPartsItem(partsItemID));
                        }
                        // Selects the first entry whose ItemID equals the item's own; with no
                        // match the method returns false.
                        for (selectedIndex = 0; selectedIndex < this.itemListBox.Items.Count; ++selectedIndex)
                        {
                            if (((PartsItem)this.itemListBox.Items[selectedIndex]).ItemID == itemID)
                            {
                                this.itemListBox.SelectedIndex = selectedIndex;
                                break;
                            }
                        }
                        if (this.itemListBox.SelectedIndex == -1)
                            return false;
                        // The first item's values become the common values that later items are
                        // compared against.
                        this.DiffuserCode = code;
                        this.DiffuserWidth = width;
                        this.DiffuserHeight = height;
                        this.DiffuserFrameWidth = frameWidth;
                        this.DiffuserFrameHeight = frameHeight;
                        this.DiffuserFrameDepth = frameDepth;
                        isFirst = false;
                    }
                    else
                    {
                        // On the first difference a key is recorded and its box blanked, and the
                        // Contains check stops later comparisons against that blank box. Example:
                        // widths 600, 600 and 800 leave width unmixed after the second item and
                        // mixed after the third.
                        if (!this.mixiedValueKeys.Contains("略号") && this.DiffuserCode != code)
                        {
                            this.mixiedValueKeys.Add("略号");
                            this.codeValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("横サイズ") && this.DiffuserWidth != width)
                        {
                            this.mixiedValueKeys.Add("横サイズ");
                            this.widthValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("縦サイズ") && this.DiffuserHeight != height)
                        {
                            this.mixiedValueKeys.Add("縦サイズ");
                            this.heightValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("FW(外枠の横)") && this.DiffuserFrameWidth != frameWidth)
                        {
                            this.mixiedValueKeys.Add("FW(外枠の横)");
                            this.frameWidthValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("FH(外枠の縦)") && this.DiffuserFrameHeight != frameHeight)
                        {
                            this.mixiedValueKeys.Add("FH(外枠の縦)");
                            this.frameHeightValueBox.Text = "";
                        }
                        if (!this.mixiedValueKeys.Contains("FD(外枠の厚み)") && this.DiffuserFrameDepth != frameDepth)
                        {
                            this.mixiedValueKeys.Add("FD(外枠の厚み)");
                            this.frameDepthValueBox.Text = "";
                        }

                        // After the selection is cleared GetPartsItem returns null, so later items
                        // skip this check.
                        partsItem = this.GetPartsItem();
                        if (partsItem != null && !this.mixiedValueKeys.Contains("ItemID") && partsItem.ItemID != itemID)
                        {
                            this.mixiedValueKeys.Add("ItemID");
                            this.itemListBox.SelectedIndex = -1;
                        }
                    }
                }
                else
                {
                    errorMessage = "部材パックが読み込まれていないため編集できません。";
                    return false;
                }
            }

            // Called here because the handlers that normally refresh the surface area return early
            // while isSkipEvent is set.
            SetSimulationPanelToSurfaceArea();
            this.isSkipEvent = false;
            return true;
        }

        /// <summary>
        /// For each key still in mixiedValueKeys the item keeps its own stored value, empty or 0.0
        /// if absent; otherwise the panel's common value is used. Example: widths 600 and 800 left
        /// unedited keep 600 and 800, but after the user types 700 both items get 700. The selected
        /// parts item is not part of the result.
        /// </summary>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            SettingsProvider provider = new SettingsProvider();
            SettingsProvider spotPartsParameters = diffuserItem.Diffuser.GetSpotPartsParameters();
            if (this.mixiedValueKeys.Contains("略号"))
                provider.set_String("略号", spotPartsParameters.GetString("略号", ""));
            else
                provider.set_String("略号", this.DiffuserCode);
            if (this.mixiedValueKeys.Contains("横サイズ"))
                provider.set_Double("横サイズ", spotPartsParameters.GetDouble("横サイズ", 0.0));
            else
                provider.set_Double("横サイズ", this.DiffuserWidth);
            if (this.mixiedValueKeys.Contains("縦サイズ"))
                provider.set_Double("縦サイズ", spotPartsParameters.GetDouble("縦サイズ", 0.0));
            else
                provider.set_Double("縦サイズ", this.DiffuserHeight);
            if (this.mixiedValueKeys.Contains("FW(外枠の横)"))
                provider.set_Double("FW(外枠の横)", spotPartsParameters.GetDouble("FW(外枠の横)", 0.0));
            else
                provider.set_Double("FW(外枠の横)", this.DiffuserFrameWidth);
            if (this.mixiedValueKeys.Contains("FH(外枠の縦)"))
                provider.set_Double("FH(外枠の縦)", spotPartsParameters.GetDouble("FH(外枠の縦)", 0.0));
            else
                provider.set_Double("FH(外枠の縦)", this.DiffuserFrameHeight);
            if (this.mixiedValueKeys.Contains("FD(外枠の厚み)"))
                provider.set_Double("FD(外枠の厚み)", spotPartsParameters.GetDouble("FD(外枠の厚み)", 0.0));
            else
                provider.set_Double("FD(外枠の厚み)", this.DiffuserFrameDepth);
            return provider;
        }

        /// <summary>
        /// Returns null when nothing is selected, including after InitializePanel cleared the
        /// selection because items differed.
        /// </summary>
        public virtual PartsItem GetPartsItem()
        {
            if (this.itemListBox.SelectedIndex >= 0)
            {
                if (this.itemListBox.SelectedIndex < this.itemListBox.Items.Count)
                    return (PartsItem)this.itemListBox.Items[this.itemListBox.SelectedIndex];
            }
            return null;
        }

        /// <summary>
        /// Returns an empty key if the folder, tree, tree item or its parent cannot be found.
        /// Otherwise the key is the parent's control class and command id joined by a valvavan, with the
        /// suffix "WithBox" added.
        /// </summary>
        public virtual string GetParameterGuideImageKey(
            ref SpotPartsTreeLanguage language)
        {
            // The language is set before any early return, so the caller receives it even when the
            // key comes back empty.
            language = this.currentPartsLanguage;
            string parameterGuideImageKey;
            SpotPartsTree parentTree;
            SpotPartsTreeItem spotPartsTreeItem;
            PartsFolder partsFolder = this.GetPartsFolder();
            if (partsFolder == null)
                return "";
            SpotPartsTree spotPartsTree = ValleLia.Application.get_SpotPartsTreeSystem(this.currentPartsLanguage);
            if (spotPartsTree == null)
                return "";
            spotPartsTreeItem = spotPartsTree.FindTreeItemAll(partsFolder.FolderFullID);
            if (spotPartsTreeItem == null)
                return "";
            parentTree = spotPartsTreeItem.Parent;
            if (parentTree != null)
            {
                string cmdId = parentTree.CmdID;
                string ctrlClass = parentTree.CtrlClass;
                parameterGuideImageKey = ctrlClass + "." + cmdId;
            }
            else
                return "";
            return parameterGuideImageKey + "WithBox";
        }

        /// <summary>
        /// Looks up the register folder for the language kept by InitializePanel. Returns null if
        /// the register ID has no variant for that language or the cached sheets lack the folder.
        /// </summary>
        public PartsFolder GetPartsFolder()
        {
            PartsID diffuserRegisterPartsId = PartsID.GetDiffuserRegisterPartsID();
            PartsID partsIdByLanguage = diffuserRegisterPartsId.GetPartsIDByLanguage(this.currentPartsLanguage);
            if (partsIdByLanguage == null)
                return null;
            PartsFolder partsFolder = this.cachePartsSheets.GetPartsFolder(partsIdByLanguage);
            if (partsFolder == null)
                return null;
            return partsFolder;
        }

        /// <summary>
        /// Each unmixed size below 1.0 adds its box title to the list. Mixed sizes are skipped
        /// because their boxes are blank and each item keeps its own value, and the code is not
        /// checked. invalidMessages is assigned only on failure. Example: width 0.5 with all other
        /// sizes at 10 returns false with only the width title.
        /// </summary>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            List<string> stringList = new List<string>();
            bool hasInvalid = false;
            if (!this.mixiedValueKeys.Contains("横サイズ") && this.DiffuserWidth < 1.0)
            {
                hasInvalid = true;
                stringList.Add(this.widthValueBox.Title);
            }
            if (!this.mixiedValueKeys.Contains("縦サイズ") && this.DiffuserHeight < 1.0)
            {
                hasInvalid = true;
                stringList.Add(this.heightValueBox.Title);
            }
            if (!this.mixiedValueKeys.Contains("FW(外枠の横)") && this.DiffuserFrameWidth < 1.0)
            {
                hasInvalid = true;
                stringList.Add(this.frameWidthValueBox.Title);
            }
            if (!this.mixiedValueKeys.Contains("FH(外枠の縦)") && this.DiffuserFrameHeight < 1.0)
            {
                hasInvalid = true;
                stringList.Add(this.frameHeightValueBox.Title);
            }
            if (!this.mixiedValueKeys.Contains("FD(外枠の厚み)") && this.DiffuserFrameDepth < 1.0)
            {
                hasInvalid = true;
                stringList.Add(this.frameDepthValueBox.Title);
            }
            if (hasInvalid)
                invalidMessages = stringList.ToArray();
            return !hasInvalid;
        }

        /// <summary>
        /// Registers the six value boxes in order from code to frame depth, all in group 0; the
        /// item list is not included.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.codeValueBox, 0);
            list.Add(this.widthValueBox, 0);
            list.Add(this.heightValueBox, 0);
            list.Add(this.frameWidthValueBox, 0);
            list.Add(this.frameHeightValueBox, 0);
            list.Add(this.frameDepthValueBox, 0);
        }

        /// <summary>
        /// The text is built only when width, height, frame width and frame height all have text;
        /// otherwise the empty string clears it. Only width and height enter the call, each reduced
        /// by 20, so 600 by 400 passes 580 by 380.
        /// </summary>
        private void SetSimulationPanelToSurfaceArea()
        {
            string str = "";
            if (!string.IsNullOrEmpty(this.widthValueBox.Text) && !string.IsNullOrEmpty(this.heightValueBox.Text) && !string.IsNullOrEmpty(this.frameWidthValueBox.Text) && !string.IsNullOrEmpty(this.frameHeightValueBox.Text))
            {
                double innerHeight = this.heightValueBox.ValueDouble - 20.0;
                str = SpotPartsCommandArg.GetDiffuserSurfaceAreaTextWH(this.widthValueBox.ValueDouble - 20.0, innerHeight);
            }
            this.simulationPanel.SurfaceArea = str;
        }

        /// <summary>
        /// These six properties read and write the boxes directly, so the boxes are the only
        /// storage for the panel's values.
        /// </summary>
        public string DiffuserCode
        {
            get => this.codeValueBox.Value;
            set => this.codeValueBox.Value = value;
        }

        public double DiffuserWidth
        {
            get => this.widthValueBox.ValueDouble;
            set => this.widthValueBox.ValueDouble = value;
        }

        public double DiffuserHeight
        {
            get => this.heightValueBox.ValueDouble;
            set => this.heightValueBox.ValueDouble = value;
        }

        public double DiffuserFrameWidth
        {
            get => this.frameWidthValueBox.ValueDouble;
            set => this.frameWidthValueBox.ValueDouble = value;
        }

        public double DiffuserFrameHeight
        {
            get => this.frameHeightValueBox.ValueDouble;
            set => this.frameHeightValueBox.ValueDouble = value;
        }

        public double DiffuserFrameDepth
        {
            get => this.frameDepthValueBox.ValueDouble;
            set => this.frameDepthValueBox.ValueDouble = value;
        }

        /// <summary>
        /// Picking an entry copies that item's code property into the code box. The ItemID mixed
        /// state is cleared even when no item is selected.
        /// </summary>
        private void ItemListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem != null)
                this.DiffuserCode = partsItem.GetPropertyValue("略号", "");
            this.mixiedValueKeys.Remove("ItemID");
        }

        /// <summary>
        /// Once the user changes the code, GetSpotPartsParameters writes the panel's code to every
        /// item.
        /// </summary>
        private void CodeValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("略号");
        }

        /// <summary>
        /// The box panel is updated before the flag check, so it follows the width even during
        /// loading. Example: width 600 with an offset of 100 pushes 700.
        /// </summary>
        private void WidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            double size = this.DiffuserWidth + this.plusBoxSizeByDiffuserWidth;
            this.boxEditPanel.SetBoxSizeByDiffuserWidth(size);
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("横サイズ");
            this.SetSimulationPanelToSurfaceArea();
        }

        /// <summary>
        /// Same order as the width handler, using the height offset.
        /// </summary>
        private void HeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            double size = this.DiffuserHeight + this.plusBoxSizeByDiffuserHeight;
            this.boxEditPanel.SetBoxSizeByDiffuserHeight(size);
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("縦サイズ");
            this.SetSimulationPanelToSurfaceArea();
        }

        /// <summary>
        /// Setting DialogResult to OK closes a form shown with ShowDialog; nothing happens without
        /// a selection or a parent form.
        /// </summary>
        private void ItemListBox_ItemDoubleClick(object sender, EventArgs e)
        {
            if (this.GetPartsItem() == null || this.ParentForm == null)
                return;
            this.ParentForm.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Frame width is one of the fields the surface-area text requires, so its edits refresh
        /// that text.
        /// </summary>
        private void FrameWidthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("FW(外枠の横)");
            this.SetSimulationPanelToSurfaceArea();
        }

        private void FrameHeightValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("FH(外枠の縦)");
            this.SetSimulationPanelToSurfaceArea();
        }

        /// <summary>
        /// Frame depth plays no part in the surface-area text, so only its mixed key is cleared.
        /// </summary>
        private void FrameDepthValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (this.isSkipEvent)
                return;
            this.mixiedValueKeys.Remove("FD(外枠の厚み)");
        }

        /// <summary>
        /// Stores how far the box panel's width exceeds the diffuser width, truncated to an int and
        /// then to a multiple of 50 toward zero; both branches of the conditional give that
        /// multiple. Example: box 730 and width 600 give 130, stored as 100; 150 stays 150; -130
        /// becomes -100. Nothing changes if the box panel reports no size.
        /// </summary>
        private void OnBoxSizeByDiffuserWidthChanged(object sender, EventArgs e)
        {
            double boxSizeByDiffuserWidth = 0.0;
            if (!this.boxEditPanel.TryGetBoxSizeByDiffuserWidth(ref boxSizeByDiffuserWidth))
                return;
            int plusSize = (int)(boxSizeByDiffuserWidth - this.DiffuserWidth);
            int roundedSize = plusSize / 50 * 50;
            int resultSize = plusSize - roundedSize != 0 ? roundedSize : plusSize;
            this.plusBoxSizeByDiffuserWidth = resultSize;
        }

        /// <summary>
        /// Same calculation as for width, applied to height and its own offset field.
        /// </summary>
        private void OnBoxSizeByDiffuserHeightChanged(object sender, EventArgs e)
        {
            double boxSizeByDiffuserHeight = 0.0;
            if (!this.boxEditPanel.TryGetBoxSizeByDiffuserHeight(ref boxSizeByDiffuserHeight))
                return;
            int plusSize = (int)(boxSizeByDiffuserHeight - this.DiffuserHeight);
            int roundedSize = plusSize / 50 * 50;
            int resultSize = plusSize - roundedSize != 0 ? roundedSize : plusSize;
            this.plusBoxSizeByDiffuserHeight = resultSize;
        }
    }
}
