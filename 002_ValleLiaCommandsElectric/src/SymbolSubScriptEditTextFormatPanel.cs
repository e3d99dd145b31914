/*
 * Groups the text-format controls for a symbol subscript: a format setting button, an alignment
 * drop-down, an all-view check box and an options button. Changes from any of them reach the owner
 * as one ParamChanged event, and the format button's spuit click is re-raised as
 * TextFormatSpuitButtonClick. The alignment and options drop-downs are shown without blocking and
 * report back through their close or change events, which write the result into BaseAlignment or
 * Billboard. IsAllView is the only value saved, loaded in AcquireParameters and stored in
 * UpdateParameters under one parameter key. While it is loaded, the initialize flag stops the
 * check box change from counting as a user edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Electric
{
    public class SymbolSubScriptEditTextFormatPanel : UserControl, ICommandChildPanel
    {
        public SymbolSubScriptEditTextFormatPanel(SettingsProvider databaseSettings)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.Text = "Format of text";
                this.databaseSettings = databaseSettings;	
            }
            catch (Exception)
            {
                Dispose(true);
                throw;
            }
		}

        private TextFormatSettingButton textFormatSettingButton;
        private FlatButton alignmentButton;
        private CheckBox allViewCheckBox;
        private FlatButton textFormatOptionButton;
		private Container components;

        /// <summary>
        /// Set only while AcquireParameters runs, so that loading the saved check state does not
        /// raise ParamChanged.
        /// </summary>
        bool initialize;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SymbolSubScriptEditTextFormatPanel));
            this.textFormatSettingButton = new TextFormatSettingButton();
            this.alignmentButton = new FlatButton();
            this.allViewCheckBox = new CheckBox();
            this.textFormatOptionButton = new FlatButton();
            this.SuspendLayout();
            // 
            // textFormatSettingButton
            // 
            resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
            this.textFormatSettingButton.ArchiBalloonATypeName = null;
            this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingButton.EnabledBillboard = true;
            this.textFormatSettingButton.EnabledSpuitButton = true;
            this.textFormatSettingButton.Name = "textFormatSettingButton";
            this.textFormatSettingButton.UndecidedStandardScale = false;
            this.textFormatSettingButton.UndecidedTextSize = false;
            this.textFormatSettingButton.TextFormatSpuitButtonClick += new EventHandler(this.TextFormatSettingButton_TextFormatSpuitButtonClick);
            this.textFormatSettingButton.TextFormatChanged += new EventHandler(this.TextFormatSettingButton_TextFormatChanged);
            // 
            // alignmentButton
            // 
            resources.ApplyResources(this.alignmentButton, "alignmentButton");
            this.alignmentButton.DropDownButton = true;
            this.alignmentButton.Name = "alignmentButton";
            this.alignmentButton.ShowImage = true;
            this.alignmentButton.ButtonClick += new EventHandler(this.AlignmentButton_ButtonClick);
            // 
            // allViewCheckBox
            // 
            resources.ApplyResources(this.allViewCheckBox, "allViewCheckBox");
            this.allViewCheckBox.Name = "allViewCheckBox";
            this.allViewCheckBox.UseVisualStyleBackColor = true;
            this.allViewCheckBox.CheckedChanged += new EventHandler(this.AllViewCheckBox_ChekedChanged);
            // 
            // textFormatOptionButton
            // 
            resources.ApplyResources(this.textFormatOptionButton, "textFormatOptionButton");
            this.textFormatOptionButton.DropDownButton = true;
            this.textFormatOptionButton.FlatStyle = false;
            this.textFormatOptionButton.Name = "textFormatOptionButton";
            this.textFormatOptionButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.textFormatOptionButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.textFormatOptionButton.ButtonClick += new EventHandler(this.TextFormatOptionButton_ButtonClick);
            // 
            // SymbolSubScriptEditTextFormatPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.textFormatOptionButton);
            this.Controls.Add(this.allViewCheckBox);
            this.Controls.Add(this.alignmentButton);
            this.Controls.Add(this.textFormatSettingButton);
            this.Name = "SymbolSubScriptEditTextFormatPanel";
            this.ResumeLayout(false);
        }

        #region メンバ
        private SettingsProvider databaseSettings;
        private TextCreatePanelAlignmentDropDown dlgAlignment;

        private Alignment baseAlignment;
        #endregion

        #region タグ
        public event EventHandler TextFormatSpuitButtonClick;
        public event EventHandler ParamChanged;
        #endregion

        #region プロパティ
        /// <summary>
        /// The setter refreshes the button image and always raises ParamChanged, even when the new
        /// value equals the old one.
        /// </summary>
        public Alignment BaseAlignment
        {
            get{ return(baseAlignment); }
            set
            {
                baseAlignment = value;
                UpdateBaseAlignmentImage();
                ParamChanged?.Invoke(this, null);
            }
        }
        public TextFormatSetting TextFormat
        {
            get { return(this.textFormatSettingButton.TextFormat); }
            set
            {
                // Assigning a concrete format marks the text size as decided, which clears any
                // "mixed values" state the button was showing.
                this.textFormatSettingButton.TextFormat = value;
                this.UndecidedTextSize = false;
            }
        }
        public bool Background
        {
            get { return(this.textFormatSettingButton.Background); }
            set { this.textFormatSettingButton.Background = value; }
        }
        public bool Billboard
        {
            get { return (this.textFormatSettingButton.Billboard); }
            set { this.textFormatSettingButton.Billboard = value; }
        }
        public bool TextFormatSpuitButtonChecked
        {
            get { return (this.textFormatSettingButton.TextFormatSpuitButtonChecked); }
            set { this.textFormatSettingButton.TextFormatSpuitButtonChecked = value; }
        }
        public double StandardScale
        {
            get { return (this.textFormatSettingButton.StandardScale); }
            set 
            { 
                // As with TextFormat, setting a scale value also clears the undecided-scale state.
                this.textFormatSettingButton.StandardScale = value;
                this.UndecidedStandardScale = false;
            }
        }
        public bool IsAllView
        {
            get { return(this.allViewCheckBox.Checked); }
            set { this.allViewCheckBox.Checked = value; }
        }
        public bool UndecidedTextSize
        {
            get { return(this.textFormatSettingButton.UndecidedTextSize); }
            set { this.textFormatSettingButton.UndecidedTextSize = value; }
        }
        public bool UndecidedStandardScale
        {
            get { return(this.textFormatSettingButton.UndecidedStandardScale); }
            set {  this.textFormatSettingButton.UndecidedStandardScale = value; }
        }
		#endregion

        #region ICommandChildPanel の実装
        public virtual void AcquireParameters()
        {
            this.initialize = true;

			string isAllView = "CmdPanel.SymbolSubScriptEditTextFormatPanel.IsAllView";
			// If the key has never been saved, the check box starts unchecked.
			this.IsAllView = Parameters.GetBoolean(isAllView, false);
			
			this.initialize = false;

		}

		public virtual void UpdateParameters()
		{
			string isAllView = "CmdPanel.SymbolSubScriptEditTextFormatPanel.IsAllView";
			// Writes to the same key that AcquireParameters reads, so the check state carries over
			// to the next time the panel is shown.
			Parameters.set_Boolean(isAllView, IsAllView);
		}
        #endregion

        /// <summary>
        /// Maps each of the nine vertical alignments to a button image key. VRightBottom and any
        /// value not listed share one branch, so an unknown value shows the right-bottom image.
        /// </summary>
        private void UpdateBaseAlignmentImage()
        {
            switch (this.baseAlignment)
            {
                case Alignment.VLeftBottom:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVLeftBottom";
                    break;
                case Alignment.VBottom:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVBottom";
                    break;
                case Alignment.VRightBottom:
                default:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVRightBottom";
                    break;
                case Alignment.VLeft:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVLeft";
                    break;
                case Alignment.VCenter:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVCenter";
                    break;
                case Alignment.VRight:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVRight";
                    break;
                case Alignment.VLeftTop:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVLeftTop";
                    break;
                case Alignment.VTop:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVTop";
                    break;
                case Alignment.VRightTop:
                    this.alignmentButton.ButtonImageKey = "SteelAlignVRightTop";
                    break;
            }
        }

        private void AlignmentButton_ButtonClick(object sender, EventArgs e)
        {
            // A new drop-down is created on each click and kept in a field so the close handler
            // can read the alignment the user picked.
            this.dlgAlignment = new TextCreatePanelAlignmentDropDown(false);
            this.dlgAlignment.DropDownClosed += new EventHandler(OnAlignmentDropDownClosed);
            // Places the drop-down below the button in screen coordinates, sized to the
            // drop-down's own size.
            Rectangle screenBounds = ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.alignmentButton.Bounds), this.dlgAlignment.Size);
            this.dlgAlignment.Bounds = screenBounds;
            // The drop-down starts from the current alignment. Because the BaseAlignment setter
            // does not compare values, closing without a change still raises ParamChanged.
            this.dlgAlignment.BaseAlignment = BaseAlignment;
            this.dlgAlignment.Show(this);
        }

        private void OnAlignmentDropDownClosed(object sender, EventArgs e)
        {
            TextCreatePanelAlignmentDropDown formList = this.dlgAlignment;
            if (formList != null)
            {
                BaseAlignment = formList.BaseAlignment;
            }
            // The field is cleared after use, so a second close notification finds null and
            // changes nothing.
            dlgAlignment = null;
        }

        private void TextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            TextFormatSpuitButtonClick?.Invoke(this, null);
        }

        private void TextFormatSettingButton_TextFormatChanged(object sender, EventArgs e)
        {
            ParamChanged?.Invoke(this, null);
        }
        #region テキスト一括のオプションボタン
        private void TextFormatOptionButton_ButtonClick(object sender, EventArgs e)
        {
            //ドロップダウンフォーム生成
            SymbolSubScriptEditTextFormatDialog dlg = new SymbolSubScriptEditTextFormatDialog(textFormatSettingButton.Billboard);
            // The dialog starts from the current Billboard state and is positioned like the
            // alignment drop-down. No reference to it is kept; its handler finds it through the
            // sender.
            Rectangle screenBounds = ControlPaint.GetDropDownBounds(RectangleToScreen(this.textFormatOptionButton.Bounds), dlg.Size);
            dlg.Bounds = screenBounds;
            dlg.ParamChanged += new EventHandler(SymbolSubScriptEditTextFormatDialog_ParamChanged);
            dlg.Show(this);

        }
        //パラメータが変更された
        private void SymbolSubScriptEditTextFormatDialog_ParamChanged(object sender, EventArgs e)
        {
            // The safe cast gives null for any other sender, and the handler then does nothing.
            SymbolSubScriptEditTextFormatDialog dlg = sender as SymbolSubScriptEditTextFormatDialog;
            if(!(dlg == null))
            {
                // Copies the dialog's Billboard choice back into the format button before telling
                // the owner that a value changed.
                textFormatSettingButton.Billboard = dlg.Billboard;
                ParamChanged?.Invoke(this, null);
            }
        }


        #endregion

        private void AllViewCheckBox_ChekedChanged(object sender, EventArgs e)
        {
            // Check changes made while saved values are being loaded are ignored; only user
            // changes raise ParamChanged.
            if (initialize)
            {
                return;
            }
            this.ParamChanged?.Invoke(this, null);
        }
    }
}
