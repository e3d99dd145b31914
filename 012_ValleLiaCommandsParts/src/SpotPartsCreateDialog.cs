/*
 * Sets up the form for creating spot parts, which has tabs, lists, sharing options and layer value
 * boxes. The constructor first builds the designer controls and applies the default font. It then
 * fills in the sharing path, resizes the sharing split container and moves the target group box
 * into line with the purpose-layer boxes. Next it loads the button and menu icons and, in debug
 * mode, shows extra tools and a debug panel. If any step throws, the finally block disposes the
 * form before the exception propagates. DisposeComponents separately releases the designer's
 * component container when one exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCreateDialog : Form
    {
        private SpotPartsControl control;
        private ContextMenuStrip contextMenuStripList;
        private ToolStripMenuItem toolStripMenuListShortcut;
        private ContextMenuStrip contextMenuStripTabEdit;
        private ContextMenuStrip contextMenuStripListEdit;
        private ToolStripMenuItem toolStripMenuTabAdd;
        private ToolStripMenuItem toolStripMenuTabName;
        private ToolStripMenuItem toolStripMenuTabDelete;
        private ToolStripMenuItem toolStripMenuListAdd;
        private ToolStripMenuItem toolStripMenuListName;
        private ToolStripMenuItem toolStripMenuListDelete;
        private ToolStripMenuItem toolStripMenuTabIcon;
        private ToolStripMenuItem toolStripMenuListIcon;
        private FlatButton flatButtonDropDown;
        private FlatButton flatButtonCustomFolder;
        private ToolStripMenuItem toolStripMenuListShortcutEdit;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuListMove;
        private RadioButton radioButtonDataSystem;
        private RadioButton radioButtonDataUser;
        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
        private Panel panelCustom;
        private System.Windows.Forms.Label labelDataSharing;
        private ValleLia.Forms.Controls.Label labelSharingPath;
        private bool sizeSet;
        private FlatButton buttonMeasur;
        private ContextMenuStrip contextMenuStripAdd;
        private ToolStripMenuItem designSymbolAddCopyItemToolStripMenuItem;
        private Button buttonCancel;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline languageComboBox;
        private Button buttonOK;
        private System.Drawing.Point dragPoint;
        private bool isDragTab;
        private bool isDragList;
        private int dragIndexTab;
        private int dragIndexList;
        private Images images;
        private ToolStripMenuItem toolStripMenuTabCopy;
        private ContextMenuStrip contextMenuStripTabEditNotCustomize;
        private ToolStripMenuItem toolStripMenuTabCopyNotCustomize;
        private TabControl tabControlParts;
        private TabPage tabPage2;
        private ValleLia.Forms.Controls.SplitContainer splitContainerTab;
        private ValleLia.Forms.Controls.SplitContainer splitContainerEditList;
        private FlatButtonListBox listBoxParts;
        private Panel panelListBoxPartsWithLogo;
        private PictureBox manufcturLogo;
        private Button buttonListDown;
        private Button buttonListUp;
        private Button buttonListAdd;
        private TabPage tabPage3;
        private string linkURL;
        private RadioButton radioButtonDataMaker;
        private bool isInitEnd;
        private CheckBox checkBoxSharing;
        private GroupBox groupBoxTarget2;
        private RadioButton radioButtonSameParts2;
        private RadioButton radioButtonSelected2;
        private GroupBox groupBoxTarget1;
        private RadioButton radioButtonSameParts1;
        private RadioButton radioButtonSelected1;
        private ValueBox valueBoxSize;
        private ValueBox valueBoxPurposeLayer1;
        private HelpIcon helpIcon2;
        private HelpIcon helpIcon1;
        private ValueBox valueBoxPurposeLayer3;
        private ValueBox valueBoxPurposeLayer2;
        private FlatButton flatButtonSystemPartsInfoSave;
        private FlatButton flatButtonSystemDropDown;
        private RadioButton radioButtonDataUserDesignSymbol;
        private RadioButton radioButtonDataSystemDesignSymbol;
        private Panel panelPartsType;
        private ToolStripMenuItem toolStripMenuTabAllDelete;
        private ValleLia.Forms.Controls.SplitContainer splitContainerContents;
        private FlatButton flatButtonDebugInformation;
        private System.Windows.Forms.Label labelNothing;
        /// <summary>
        /// Designer component container; DisposeComponents releases it only when it is not null.
        /// </summary>
        private IContainer components = null;
    private bool isChangingRadio;
    private bool isChangingLanguage;
    private LightDistributionDataPanel lightPanel;
        private SpotPartsCtrlMakerDownload makerDownloadPanel;
        private SpotPartsCtrlMakerDownload makerLorvolinPanel;
        private SpotPartsCtrlDesignSymbolSharingEmtpy designSymbolSharingEmtpyPanel;
        private IAsyncResult resultSelectedIndex;
        private PartsSearchDialog spotPartsSearchDialog;
        private PartsSearchDialog partsSearchDialog;
        public string bfSelTabID = null;
        public string bfSelListID = null;

        public SpotPartsCommandArg Arg;

        public const string KeyLastSelect = "Cmd.Parts.UserPartsCreate.LastSelect.";
        public string StemFileName;

        public string[] SelectedOpenRebroLinkFamilyFromRevitFileNames;

        public SpotPartsCreateDialog.DialogCloseActions DialogCloseAction;
        public SpotPartsCreateDialog.DesignSymbolCopyAddArgClass DesignSymbolCopyAddArg;
        
        public SpotPartsCreateDialog()
        {
            // Set to true only as the very last step of the try block, so any exception thrown
            // earlier leaves it false and the finally block disposes the form.
            bool isSuccess = false;
            try
            {

            // Must run before anything else in the constructor, because every later line reads or
            // changes controls that only exist once this call returns.
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            labelSharingPath.Text = ValleLia.Application.SharingSettings.PathParts;
            // With ellipsis enabled, a long sharing path is shortened to fit the label instead of
            // being cut off.
            labelSharingPath.PathEllipsis = true;

            // Starts as false for every new dialog.
            sizeSet = false;

                this.languageComboBox.Visible = false;

                // groupBoxTarget1.Top is read here, before the group box is moved further down, so
                // the height is worked out from its original position.
                int headPartsTop = groupBoxTarget1.Top;
                int headDataSharingPanelHeight = splitContainerSharing.Height - headPartsTop;
                // For example, with a split container height of 300 and a group box top of 40, the
                // part below the group box is 260; with buttonOK.Top at 200, the new height is
                // 460.
                int fixedDataSharingPanelHeight = buttonOK.Top + headDataSharingPanelHeight;
                splitContainerSharing.Height = fixedDataSharingPanelHeight;

                // 用途別情報 と 保守部材グループの横位置調整
                int base1 = valueBoxPurposeLayer1.Left;
                // Worked example: layer1.Left 10, group Left 250 and layer2.Left 30 give an offset
                // of 240, so the new left is 270, and the box keeps the same offset from layer2
                // that it had from layer1.
                int newValue = groupBoxTarget1.Left - base1;
                int newLeft1 = valueBoxPurposeLayer2.Left + newValue;
                groupBoxTarget1.Left = newLeft1;

                groupBoxTarget1.Top = groupBoxTarget2.Top;

                int wideSub = valueBoxPurposeLayer2.Left;
                int newWidth = groupBoxTarget1.Width - wideSub;
                // With width 300, layer2.Left 30 and layer1.Left 10, the new width is 280, so the
                // right edge stays at 550 (250+300 before, 270+280 after).
                int newWidth2 = valueBoxPurposeLayer1.Left + newWidth;
                groupBoxTarget1.Width = newWidth2;

                // Moves layer2 under layer1 only after both calculations above have read its old
                // position.
                this.valueBoxPurposeLayer2.Left = this.valueBoxPurposeLayer1.Left;

                #region GUIのアイコンを設定
                // Holds the key of the image currently being looked up.
                string resID;
                // If any lookup throws, the empty catch swallows it, so that control and every one
                // after it keeps no image and the dialog still opens.
                try
                {
                    resID = "Cmd.Parts.UserPartsCreateItemDialog.AddList";
                    this.buttonListAdd.Image = ValleLia.Application.SmallImages[resID];
                    resID = "ArrowUp";
                    this.buttonListUp.Image = ValleLia.Application.SmallImages[resID];
                    resID = "ArrowDown";
                    this.buttonListDown.Image = ValleLia.Application.SmallImages[resID];
                    resID = "Cmd.Parts.UserPartsCreateItemDialog.AddTab";
                    this.toolStripMenuTabAdd.Image = ValleLia.Application.SmallImages[resID];
                    resID = "Cmd.Parts.UserPartsCreateItemDialog.AddList";
                    this.toolStripMenuListAdd.Image = ValleLia.Application.SmallImages[resID];
                    // The shortcut menu item and its edit counterpart use the same image key.
                    resID = "Cmd.Common.Copy.SaveToLibrary";
                    this.toolStripMenuListShortcut.Image = ValleLia.Application.SmallImages[resID];
                    resID = "Cmd.Common.Copy.SaveToLibrary";
                    this.toolStripMenuListShortcutEdit.Image = ValleLia.Application.SmallImages[resID];
                }
                catch (Exception)
                {
                }
                #endregion
                #region デバッグ情報
                // The debug-only delete-all menu item, the debug information button and the debug
                // panel are shown only when the application runs in debug mode.
                if (ValleLia.Application.Debug)
                {
                    this.toolStripMenuTabAllDelete.Visible = true;
                    this.flatButtonDebugInformation.Visible = true;
                    SpotPartsCreateDebugPanel debugPanel = new SpotPartsCreateDebugPanel(this);
                    debugPanel.Dock = DockStyle.Fill;
                    splitContainerContents.Panel2.Controls.Add(debugPanel);
                }
                #endregion
                #region 自動配置の制限解除
                // This needs debug mode and also the named debug switch; only then is the shortcut
                // menu text replaced.
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("自動配置の制限解除"))
                {
                    this.toolStripMenuListShortcut.Text = "CSVから一括配置";
                }
                #endregion

                // This runs whether or not debug mode is on, so Panel2 always starts collapsed.
                splitContainerContents.Panel2Collapsed = true;
                GC.KeepAlive(this);
                isSuccess = true;
            }
            finally
            {
                if (!isSuccess)
                {
                    // Runs only when the constructor failed part way through. It disposes the
                    // partly built form, and the exception still propagates to the caller.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Releases the designer's component container, if there is one.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            // Keeps the form reachable until the disposal above has finished.
            GC.KeepAlive(this);
        }
    }
}
