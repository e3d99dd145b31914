/*
 * Keeps an editing panel for a symbol's subscript in step with two other objects: the subscript
 * panel, which holds the text, and the format panel, which holds the text format, background,
 * billboard, standard scale, alignment and all-view flag. The constructor copies every value out
 * of those two objects while skipEvent is set, so loading the controls does not write anything
 * back. After that, each change handler pushes the user's edit into the matching object. The
 * billboard check box also raises ParamChanged, and the eyedropper button raises
 * TextFormatSpuitButtonClick and then closes the hosting form. Nine toggle buttons stand for the
 * alignment, and after BaseAlignment is set exactly one of them is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// ステンシルの記号下付文字  
    /// </summary>
    public class SymbolSubScriptEditContextPanel : UserControl
    {
        /// <summary>
        /// ステンシルの記号下付文字編集 初期化  
        /// </summary>
        /// <param name="panel">ステンシルの記号下付文字</param>
        /// <param name="formatPanel">ステンシルの記号下付文字設定</param>
        public SymbolSubScriptEditContextPanel(SymbolSubScriptEditPanel panel, SymbolSubScriptEditTextFormatPanel formatPanel)
        {
            // If any step throws, the partly built control is disposed and the exception is
            // rethrown, so the caller never gets a half-initialized panel.
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.panel = panel;
                this.formatPanel = formatPanel;

                // While skipEvent is true, the handlers fired by these assignments do not write
                // back to panel or formatPanel and do not raise ParamChanged. The flag must be
                // cleared at the end, or later user edits would be ignored.
                skipEvent = true;
                SubScriptText = panel.SubScriptText;
                // The TextFormat and StandardScale setters reset their undecided flags to false,
                // so the undecided flags are loaded afterwards. Moving them above those setters
                // would lose the loaded values.
                TextFormat = formatPanel.TextFormat;
                Background = formatPanel.Background;
                Billboard = formatPanel.Billboard;
                StandardScale = formatPanel.StandardScale;
                BaseAlignment = formatPanel.BaseAlignment;
                IsAllView = formatPanel.IsAllView;
                // The check box is synced from the button after Billboard is set. Its handler
                // still runs under skipEvent, but it only writes the value back to the button.
                billboardCheckBox.Checked = textFormatSettingButton.Billboard;
                UndecidedTextSize = formatPanel.UndecidedTextSize;
                UndecidedStandardScale = formatPanel.UndecidedStandardScale;
                skipEvent = false;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        
        /// <summary>
        /// ベースアラインメント取得/設定  
        /// </summary>
        public Alignment BaseAlignment
        {
            // Buttons are tested in a fixed order and the first checked one wins. LeftTop is not
            // tested and is the fallback, so it is returned both when its button is checked and
            // when none is.
            get
            {
                if (buttonAlignVTop.Checked)
                    return Alignment.Top;
                else if (buttonAlignVRightTop.Checked)
                    return Alignment.RightTop;
                else if (buttonAlignVLeft.Checked)
                    return Alignment.Left;
                else if (buttonAlignVCenter.Checked)
                    return Alignment.Center;
                else if (buttonAlignVRight.Checked)
                    return Alignment.Right;
                else if (buttonAlignVLeftBottom.Checked)
                    return Alignment.LeftBottom;
                else if (buttonAlignVBottom.Checked)
                    return Alignment.Bottom;
                else if (buttonAlignVRightBottom.Checked)
                    return Alignment.RightBottom;
                else
                    return Alignment.LeftTop;
            }
            // Clearing all nine buttons before checking one keeps exactly one checked, whatever
            // was checked before.
            set
            {
                buttonAlignVLeftTop.Checked = false;
                buttonAlignVTop.Checked = false;
                buttonAlignVRightTop.Checked = false;
                buttonAlignVLeft.Checked = false;
                buttonAlignVCenter.Checked = false;
                buttonAlignVRight.Checked = false;
                buttonAlignVLeftBottom.Checked = false;
                buttonAlignVBottom.Checked = false;
                buttonAlignVRightBottom.Checked = false;

                // The default branch covers LeftTop and any Alignment value not listed, so for
                // example Alignment.LeftTop checks buttonAlignVLeftTop.
                switch (value)
                {
                case Alignment.Top:
                    buttonAlignVTop.Checked = true;
                    break;
                case Alignment.RightTop:
                    buttonAlignVRightTop.Checked = true;
                    break;
                case Alignment.Left:
                    buttonAlignVLeft.Checked = true;
                    break;
                case Alignment.Center:
                    buttonAlignVCenter.Checked = true;
                    break;
                case Alignment.Right:
                    buttonAlignVRight.Checked = true;
                    break;
                case Alignment.LeftBottom:
                    buttonAlignVLeftBottom.Checked = true;
                    break;
                case Alignment.Bottom:
                    buttonAlignVBottom.Checked = true;
                    break;
                case Alignment.RightBottom:
                    buttonAlignVRightBottom.Checked = true;
                    break;
                default:
                    buttonAlignVLeftTop.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 下付文字 取得/設定  
        /// </summary>
        public string SubScriptText
        {
            get
            {
                return this.textBox.Text ;
            }
            set
            {
                this.textBox.Text = value ;
            }
        }

        /// <summary>
        /// テキスト形式 取得/設定  
        /// </summary>
        public TextFormatSetting TextFormat
        {
            get
            {
                return textFormatSettingButton.TextFormat ;
            }
            set
            {
                // Assigning a concrete format marks the text size as decided; setting it
                // afterwards is the only way to get both a format and an undecided size.
                textFormatSettingButton.TextFormat = value ;
                UndecidedTextSize = false ;
            }
        }

        /// <summary>
        /// 背景の有無 取得/設定  
        /// </summary>
        public bool Background
        {
            get
            {
                return textFormatSettingButton.Background ;
            }
            set
            {
                textFormatSettingButton.Background = value ;
            }
        }

        /// <summary>
        /// ビルボードの有無 取得/設定  
        /// </summary>
        public bool Billboard
        {
            get
            {
                return textFormatSettingButton.Billboard ;
            }
            set
            {
                textFormatSettingButton.Billboard = value ;
            }
        }

        /// <summary>
        /// 標準倍率 取得/設定  
        /// </summary>
        public double StandardScale
        {
            get
            {
                return textFormatSettingButton.StandardScale ;
            }
            set
            {
                // Assigning a concrete scale marks it as decided, in the same way TextFormat does
                // for the text size.
                textFormatSettingButton.StandardScale = value ;
                UndecidedStandardScale = false ;
            }
        }

        /// <summary>
        /// 全てのレイアウトに適用の有無 取得/設定  
        /// </summary>
        public bool IsAllView
        {
            get
            {
                return allViewCheckBox.Checked ;
            }
            set
            {
                allViewCheckBox.Checked = value ;
            }
        }

        /// <summary>
        /// 文字サイズ未定の有無 取得/設定  
        /// </summary>
        public bool UndecidedTextSize
        {
            get
            {
                return textFormatSettingButton.UndecidedTextSize ;
            }
            set
            {
                textFormatSettingButton.UndecidedTextSize = value ;
            }
        }

        /// <summary>
        /// 標準倍率未定の有無 取得/設定  
        /// </summary>
        public bool UndecidedStandardScale
        {
            get
            {
                return textFormatSettingButton.UndecidedStandardScale ;
            }
            set
            {
                textFormatSettingButton.UndecidedStandardScale = value ;
            }
        }
        
        /// <summary>
        /// テキスト形式の設定 スポイトボタンクリック時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void TextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // The event is raised with formatPanel as sender and null arguments, and its handlers
            // run before the hosting form is closed on the next line.
            this.TextFormatSpuitButtonClick?.Invoke(this.formatPanel, null);
            this.ParentForm.Close();
        }

        /// <summary>
        /// 下付文字 テキスト変更時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Only user edits reach panel; the value loaded in the constructor is not echoed back.
            if (!skipEvent)
                panel.SubScriptText = SubScriptText ;
        }

        /// <summary>
        /// テキスト形式の設定 テキスト形式変更時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void TextFormatSettingButton_TextFormatChanged(object sender, EventArgs e)
        {
            if (!skipEvent)
            {
                // Re-syncing the check box first fires its handler, which, with skipEvent false,
                // pushes Billboard to formatPanel and raises ParamChanged before the remaining
                // values are copied.
                billboardCheckBox.Checked = Billboard ;
                formatPanel.Background = Background ;
                formatPanel.StandardScale = StandardScale ;
                formatPanel.TextFormat = TextFormat ;
                formatPanel.UndecidedTextSize = UndecidedTextSize ;
                formatPanel.UndecidedStandardScale = UndecidedStandardScale ;
            }
        }

        /// <summary>
        /// ビルボードチェック変更時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void BillboardCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // This runs even under skipEvent so the button always follows the check box; only the
            // write to formatPanel and the event are gated.
            Billboard = billboardCheckBox.Checked ;
            if (!skipEvent)
            {
                formatPanel.Billboard = Billboard ;
                ParamChanged?.Invoke(this, null) ;
            }
        }

        /// <summary>
        /// アラインメントボタンクリック時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void ButtonAlign_ButtonClick(object sender, EventArgs e)
        {
            if (!skipEvent)
            {
                // Only FlatButton senders are handled; any other sender is ignored.
                FlatButton fBtn = sender as FlatButton;
                if (fBtn != null)
                {
                    string text = fBtn.Name;

                    // Strips the 12-character prefix "buttonAlignV" from the button's Name, for
                    // example "buttonAlignVRightBottom" gives "RightBottom", which is then
                    // converted to Alignment.RightBottom. This depends on every button's Name
                    // keeping that prefix followed by an Alignment member name.
                    text = text.Substring(12);
                    Alignment orientation = StringConvert.ToEnum<Alignment>(text);

                    // Setting BaseAlignment re-checks only the clicked button, clearing the
                    // others, before the value is copied to formatPanel.
                    BaseAlignment = orientation ;
                    formatPanel.BaseAlignment = orientation ;
                }
            }
        }

        /// <summary>
        /// [下付文字]のドロップダウンボタンをクリックされた時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void subscriptDropButton_Click(object sender, EventArgs e)
        {
            // The collection is created empty and handed to the drop-down along with the history
            // key string.
            StringCollection stringCollection = new StringCollection();
            
            // BoxBounds is in the text box's client coordinates and is converted to screen
            // coordinates, so the drop-down form is placed over the text box.
            Rectangle rect = textBox.BoxBounds;
            Rectangle rect2 = textBox.RectangleToScreen(rect);
            
            var dropDown = new DropDownFormPinList("Cmd.DesignSymbolSubscript.Text.History", stringCollection);

            dropDown.SetBounds(rect2);
            // The drop-down reports the chosen text through Closed rather than returning a value,
            // so the result is applied in subscriptDropDownHistoryClosed.
            dropDown.Closed += subscriptDropDownHistoryClosed;
            dropDown.Show(this);
        }
        /// <summary>
        /// 下付文字履歴ドロップダウンのクローズイベント  
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="checkes">未使用</param>
        private void subscriptDropDownHistoryClosed(string text, List<bool> checkes)
        {
            // A null or empty result leaves the current subscript unchanged.
            if (String.IsNullOrEmpty(text))
                return;

            // Setting the text raises TextBox_TextChanged, which forwards the chosen history entry
            // to panel.
            SubScriptText = text;
        }

        /// <summary>
        /// 全てのレイアウトに適用チェック変更時の処理  
        /// </summary>
        /// <param name="sender">送信元 のオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void AllViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Outside the constructor's load, the check state is copied straight to formatPanel;
            // no ParamChanged is raised here.
            if (!skipEvent)
                formatPanel.IsAllView = IsAllView ;
        }

        /// <summary>
        /// 必須のデザイナ変数です  
        /// </summary>
        private Container components;
        /// <summary>
        /// ステンシルの記号下付文字  
        /// </summary>
        private SymbolSubScriptEditPanel panel;
        /// <summary>
        /// ステンシルの記号下付文字設定  
        /// </summary>
        private SymbolSubScriptEditTextFormatPanel formatPanel;
        /// <summary>
        /// 再入防止フラグ  
        /// </summary>
        private bool skipEvent;

        // Events and Delegates (2) 

        /// <summary>
        /// テキスト形式の設定 スポイトボタンクリック時のイベント  
        /// </summary>
        public event EventHandler TextFormatSpuitButtonClick;

        /// <summary>
        /// 変更イベント
        /// </summary>
        public event EventHandler ParamChanged;

        /// <summary>
        /// 下付文字  
        /// </summary>
        private TextBoxWithHeadline textBox;
        /// <summary>
        /// ビルボード  
        /// </summary>
        private CheckBox billboardCheckBox;
        /// <summary>
        /// テキスト形式の設定  
        /// </summary>
        private TextFormatSettingButton textFormatSettingButton;
        /// <summary>
        /// アラインメント  
        /// </summary>
        private GroupBox groupBox1;
        /// <summary>
        /// アラインメント 右下  
        /// </summary>
        private FlatButton buttonAlignVRightBottom;
        /// <summary>
        /// アラインメント 下  
        /// </summary>
        private FlatButton buttonAlignVBottom;
        /// <summary>
        /// アラインメント 左下  
        /// </summary>
        private FlatButton buttonAlignVLeftBottom;
        /// <summary>
        /// アラインメント 右  
        /// </summary>
        private FlatButton buttonAlignVRight;
        /// <summary>
        /// アラインメント 中央  
        /// </summary>
        private FlatButton buttonAlignVCenter;
        /// <summary>
        /// アラインメント 左  
        /// </summary>
        private FlatButton buttonAlignVLeft;
        /// <summary>
        /// アラインメント 右上  
        /// </summary>
        private FlatButton buttonAlignVRightTop;
        /// <summary>
        /// アラインメント 上  
        /// </summary>
        private FlatButton buttonAlignVTop;
        /// <summary>
        /// アラインメント 左上  
        /// </summary>
        private FlatButton buttonAlignVLeftTop;
        /// <summary>
        /// 下付文字 ドロップダウンボタン  
        /// </summary>
        private FlatButton subscriptDropButton;
        /// <summary>
        /// イメージ  
        /// </summary>
        private PictureBox pictureBox3;
        /// <summary>
        /// 全てのレイアウトに適用  
        /// </summary>
        private CheckBox allViewCheckBox;

        // Instance Members (1) 

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします  
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is released only on the disposing path; base.Dispose runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。  
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolSubScriptEditContextPanel));
            this.textBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.billboardCheckBox = new System.Windows.Forms.CheckBox();
            this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
            this.subscriptDropButton = new ValleLia.Forms.Controls.FlatButton();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.allViewCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.MaxLength = 32766;
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // billboardCheckBox
            // 
            resources.ApplyResources(this.billboardCheckBox, "billboardCheckBox");
            this.billboardCheckBox.Name = "billboardCheckBox";
            this.billboardCheckBox.UseVisualStyleBackColor = true;
            this.billboardCheckBox.CheckedChanged += new System.EventHandler(this.BillboardCheckBox_CheckedChanged);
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
            this.textFormatSettingButton.TextFormatSpuitButtonClick += new System.EventHandler(this.TextFormatSettingButton_TextFormatSpuitButtonClick);
            this.textFormatSettingButton.TextFormatChanged += new System.EventHandler(this.TextFormatSettingButton_TextFormatChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVRight
            // 
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVCenter
            // 
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeft
            // 
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVRightTop
            // 
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVTop
            // 
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // buttonAlignVLeftTop
            // 
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.ButtonAlign_ButtonClick);
            // 
            // subscriptDropButton
            // 
            resources.ApplyResources(this.subscriptDropButton, "subscriptDropButton");
            this.subscriptDropButton.DropDownButton = true;
            this.subscriptDropButton.FlatStyle = false;
            this.subscriptDropButton.Name = "subscriptDropButton";
            this.subscriptDropButton.ButtonClick += new System.EventHandler(this.subscriptDropButton_Click);
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // allViewCheckBox
            // 
            resources.ApplyResources(this.allViewCheckBox, "allViewCheckBox");
            this.allViewCheckBox.Name = "allViewCheckBox";
            this.allViewCheckBox.UseVisualStyleBackColor = true;
            this.allViewCheckBox.CheckedChanged += new System.EventHandler(this.AllViewCheckBox_CheckedChanged);
            // 
            // SymbolSubScriptEditContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.allViewCheckBox);
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.subscriptDropButton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.billboardCheckBox);
            this.Controls.Add(this.textFormatSettingButton);
            this.Controls.Add(this.textBox);
            this.Name = "SymbolSubScriptEditContextPanel";
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
