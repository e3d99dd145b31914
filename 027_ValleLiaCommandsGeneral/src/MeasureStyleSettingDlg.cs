/*
 * A modal Windows Forms dialog that creates or edits one measure style setting. On Load, a null
 * Setting field makes the dialog ask the settings collection for a new one and enter Add mode;
 * otherwise it enters Edit mode. Either way it copies every field of Setting into the controls
 * through the typed properties below. OK validates the name, confirms before overwriting another
 * style of the same name, writes the controls back into Setting and stores it with SetSetting.
 * Arrow combo changes enable only the size boxes that apply, and the three base-position buttons
 * behave as one exclusive group.
 */
using System;


using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.General {
	public class MeasureStyleSettingDlg : System.Windows.Forms.Form, IMoveFocusByEnterKey {
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxName;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxOffset;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxGap;
		private System.Windows.Forms.GroupBox groupBox2;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowDiameter;
		private ValleLia.Forms.Controls.EdgeMarkComboBox comboBoxArrow2;
		private ValleLia.Forms.Controls.EdgeMarkComboBox comboBoxArrow1;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowWidth;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxArrowLength;
    private System.Windows.Forms.CheckBox checkBoxDisplayComma;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxDigitNumber;
    private System.Windows.Forms.GroupBox groupBox3;
    private ValleLia.Forms.Controls.HelpIcon helpIcon1;
    private ValleLia.Forms.Controls.HelpIcon helpIcon2;
		private CheckBox checkBoxNoZero;
    private Label labelBasePosition;
    protected ValleLia.Forms.Controls.FlatButton bottomButton;
    protected ValleLia.Forms.Controls.FlatButton centerButton;
    protected ValleLia.Forms.Controls.FlatButton topButton;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components;

		/// <summary>
		/// Add when Load had to create a fresh setting, Edit when the caller supplied one;
		/// buttonOK_Click uses it to decide whether an existing name needs confirmation.
		/// </summary>
		public enum Modes {Edit, Add};

    private Modes mode;

    /// <summary>
    /// Collection given to the constructor; it creates the new setting in Add mode, answers
    /// name-clash checks and receives the edited setting on OK.
    /// </summary>
    private MeasureStyleSettings measureStyleSettings;

    private TextFormatSettings textFormatSettings;

    /// <summary>
    /// Set by the caller before showing the dialog to edit an existing style; left null, Load fills
    /// it with a new setting. After OK it holds the edited values.
    /// </summary>
    public MeasureStyleSetting Setting;

    /// <summary>
    /// リソースをクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureStyleSettingDlg));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelBasePosition = new System.Windows.Forms.Label();
			this.bottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.centerButton = new ValleLia.Forms.Controls.FlatButton();
			this.topButton = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxNoZero = new System.Windows.Forms.CheckBox();
			this.checkBoxDisplayComma = new System.Windows.Forms.CheckBox();
			this.comboBoxDigitNumber = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.textBoxOffset = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxGap = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxArrowDiameter = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxArrow2 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.comboBoxArrow1 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.textBoxArrowWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxArrowLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.labelBasePosition);
			this.groupBox1.Controls.Add(this.bottomButton);
			this.groupBox1.Controls.Add(this.centerButton);
			this.groupBox1.Controls.Add(this.topButton);
			this.groupBox1.Controls.Add(this.checkBoxNoZero);
			this.groupBox1.Controls.Add(this.checkBoxDisplayComma);
			this.groupBox1.Controls.Add(this.comboBoxDigitNumber);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// labelBasePosition
			// 
			resources.ApplyResources(this.labelBasePosition, "labelBasePosition");
			this.labelBasePosition.Name = "labelBasePosition";
			// 
			// bottomButton
			// 
			resources.ApplyResources(this.bottomButton, "bottomButton");
			this.bottomButton.ButtonImageKey = "SteelAlignVBottom";
			this.bottomButton.Name = "bottomButton";
			this.bottomButton.ShowImage = true;
			this.bottomButton.ShowText = false;
			this.bottomButton.Click += new System.EventHandler(this.BottomButton_Click);
			// 
			// centerButton
			// 
			resources.ApplyResources(this.centerButton, "centerButton");
			this.centerButton.ButtonImageKey = "SteelAlignVCenter";
			this.centerButton.Name = "centerButton";
			this.centerButton.ShowImage = true;
			this.centerButton.ShowText = false;
			this.centerButton.Click += new System.EventHandler(this.CenterButton_Click);
			// 
			// topButton
			// 
			resources.ApplyResources(this.topButton, "topButton");
			this.topButton.ButtonImageKey = "SteelAlignVTop";
			this.topButton.Name = "topButton";
			this.topButton.ShowImage = true;
			this.topButton.ShowText = false;
			this.topButton.Click += new System.EventHandler(this.TopButton_Click);
			// 
			// checkBoxNoZero
			// 
			resources.ApplyResources(this.checkBoxNoZero, "checkBoxNoZero");
			this.checkBoxNoZero.Name = "checkBoxNoZero";
			this.checkBoxNoZero.UseVisualStyleBackColor = true;
			// 
			// checkBoxDisplayComma
			// 
			resources.ApplyResources(this.checkBoxDisplayComma, "checkBoxDisplayComma");
			this.checkBoxDisplayComma.Name = "checkBoxDisplayComma";
			this.checkBoxDisplayComma.UseVisualStyleBackColor = true;
			// 
			// comboBoxDigitNumber
			// 
			resources.ApplyResources(this.comboBoxDigitNumber, "comboBoxDigitNumber");
			this.comboBoxDigitNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDigitNumber.Name = "comboBoxDigitNumber";
			// 
			// textBoxOffset
			// 
			resources.ApplyResources(this.textBoxOffset, "textBoxOffset");
			this.textBoxOffset.Name = "textBoxOffset";
			this.textBoxOffset.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxGap
			// 
			resources.ApplyResources(this.textBoxGap, "textBoxGap");
			this.textBoxGap.Name = "textBoxGap";
			this.textBoxGap.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxArrowDiameter);
			this.groupBox2.Controls.Add(this.comboBoxArrow2);
			this.groupBox2.Controls.Add(this.comboBoxArrow1);
			this.groupBox2.Controls.Add(this.textBoxArrowWidth);
			this.groupBox2.Controls.Add(this.textBoxArrowLength);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxArrowDiameter
			// 
			resources.ApplyResources(this.textBoxArrowDiameter, "textBoxArrowDiameter");
			this.textBoxArrowDiameter.Name = "textBoxArrowDiameter";
			this.textBoxArrowDiameter.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// comboBoxArrow2
			// 
			resources.ApplyResources(this.comboBoxArrow2, "comboBoxArrow2");
			this.comboBoxArrow2.Name = "comboBoxArrow2";
			this.comboBoxArrow2.Reverse = true;
			this.comboBoxArrow2.SelectedEdgeMarkName = "";
			this.comboBoxArrow2.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrow_SelectedIndexChanged);
			// 
			// comboBoxArrow1
			// 
			resources.ApplyResources(this.comboBoxArrow1, "comboBoxArrow1");
			this.comboBoxArrow1.Name = "comboBoxArrow1";
			this.comboBoxArrow1.Reverse = false;
			this.comboBoxArrow1.SelectedEdgeMarkName = "";
			this.comboBoxArrow1.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrow_SelectedIndexChanged);
			// 
			// textBoxArrowWidth
			// 
			resources.ApplyResources(this.textBoxArrowWidth, "textBoxArrowWidth");
			this.textBoxArrowWidth.Name = "textBoxArrowWidth";
			this.textBoxArrowWidth.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// textBoxArrowLength
			// 
			resources.ApplyResources(this.textBoxArrowLength, "textBoxArrowLength");
			this.textBoxArrowLength.Name = "textBoxArrowLength";
			this.textBoxArrowLength.ValueType = ValleLia.Forms.Controls.ValueType.DOUBLE;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.helpIcon1);
			this.groupBox3.Controls.Add(this.helpIcon2);
			this.groupBox3.Controls.Add(this.textBoxGap);
			this.groupBox3.Controls.Add(this.textBoxOffset);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "MeasureCreatePanel1_1";
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "MeasureCreatePanel1_2";
			// 
			// MeasureStyleSettingDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MeasureStyleSettingDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.MeasureStyleSettingDlg_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public MeasureStyleSettingDlg(MeasureStyleSettings measureStyleSettings, TextFormatSettings textFormatSettings) {
			// Becomes true only after every step below succeeds; if any step throws, the finally
			// block disposes the half-built form before the exception propagates.
			bool disposeFlag = false;// ハンドルの解放フラグ
			try {
				// Windows フォーム デザイナ サポートに必要です。
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

        ValueList valueList;

        // The digit combo lists the names from the "DigitNumber" value list; without that list it
        // stays empty, and setting DigitNumber to any index other than -1 would then throw.
        valueList = ValleLia.Application.ValueLists["DigitNumber"];
        if(valueList != null) {
          this.comboBoxDigitNumber.Items.AddRange(valueList.GetNameArray());
        }

        this.measureStyleSettings = measureStyleSettings;
        this.textFormatSettings = textFormatSettings;

        disposeFlag = true;
			} finally {
				if(disposeFlag == false) {
					Dispose(true);
				}
			}
		}

    public Modes Mode {
      get {
        return mode;
      }
      set {
        mode = value;
      }
    }

    /// <summary>
    /// Each property reads or writes a control directly, and GC.KeepAlive keeps the form reachable
    /// until the control access has finished.
    /// </summary>
    public double Gap {
      get {
        var _ = textBoxGap.ValueDouble;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxGap.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    public double Offset {
      get {
        var _ = textBoxOffset.ValueDouble;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxOffset.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    public string StyleName {
      get {
        var _ = textBoxName.Text;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxName.Text = value;
        GC.KeepAlive(this);
      }
    }

    public string ArrowType1 {
      get {
        var _ = comboBoxArrow1.Text;
        GC.KeepAlive(this);
        return _;
      }
      set {
        comboBoxArrow1.Text = value;
        GC.KeepAlive(this);
      }
    }

    public string ArrowType2 {
      get {
        var _ = comboBoxArrow2.Text;
        GC.KeepAlive(this);
        return _;
      }
      set {
        comboBoxArrow2.Text = value;
        GC.KeepAlive(this);
      }
    }

    public double ArrowWidth {
      get {
        var _ = textBoxArrowWidth.ValueDouble;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxArrowWidth.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    public double ArrowLength {
      get {
        var _ = textBoxArrowLength.ValueDouble;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxArrowLength.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    public double ArrowDiameter {
      get {
        var _ = textBoxArrowDiameter.ValueDouble;
        GC.KeepAlive(this);
        return _;
      }
      set {
        textBoxArrowDiameter.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// This is the zero-based position in the combo, not a digit count; for example, 2 selects the
    /// third name from the value list.
    /// </summary>
    public int DigitNumber {
      get {
        var _ = comboBoxDigitNumber.SelectedIndex;
        GC.KeepAlive(this);
        return _;
      }
      set {
        comboBoxDigitNumber.SelectedIndex = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// The check box has the opposite sense: it is checked when zeros are hidden, so ShowZero true
    /// leaves it unchecked and false checks it.
    /// </summary>
    public bool ShowZero {
      get {
        var _ = checkBoxNoZero.Checked == false;
        GC.KeepAlive(this);
        return _;
      }
      set {
        checkBoxNoZero.Checked = value == false;
        GC.KeepAlive(this);
      }
    }

    public bool ShowComma {
      get {
        var _ = checkBoxDisplayComma.Checked;
        GC.KeepAlive(this);
        return _;
      }
      set {
        checkBoxDisplayComma.Checked = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Top wins over center when both are checked; if neither top nor center is checked, even with
    /// bottom unchecked, Below is returned. The setter maps any value other than Above or Center to
    /// the bottom button.
    /// </summary>
    public MeasureStyleSetting.Alignment BasePosition {
      get {
        if (topButton.Checked) {
          GC.KeepAlive(this);
          return MeasureStyleSetting.Alignment.Above;
        }

        if (centerButton.Checked) {
          GC.KeepAlive(this);
          return MeasureStyleSetting.Alignment.Center;
        }
        return MeasureStyleSetting.Alignment.Below;
      }
      set {
        if (value == MeasureStyleSetting.Alignment.Above) {
          CheckTopBasePositionButton();
        } else if (value == MeasureStyleSetting.Alignment.Center) {
          CheckCenterBasePositionButton();
        } else {
          CheckBottomBasePositionButton();
        }
      }
    }

    /// <summary>
    /// Gap and offset form group 0 and the three arrow size boxes form group 1; Enter moves focus
    /// through these and ends on the OK button.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
      list.Add(this.textBoxGap, 0);
      list.Add(this.textBoxOffset, 0);

      list.Add(this.textBoxArrowWidth, 1);
      list.Add(this.textBoxArrowLength, 1);
      list.Add(this.textBoxArrowDiameter, 1);

      list.SetEndFocusControl(this.buttonOK);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// All three buttons are written together so that exactly one stays checked after each call.
    /// </summary>
    private void CheckBasePositionButtons(bool topCheck, bool centerCheck, bool bottomCheck) {
      this.topButton.Checked = topCheck;
      this.centerButton.Checked = centerCheck;
      this.bottomButton.Checked = bottomCheck;
      GC.KeepAlive(this);
    }

    private void CheckTopBasePositionButton() {
      CheckBasePositionButtons(true, false, false);
    }

    private void CheckCenterBasePositionButton() {
      CheckBasePositionButtons(false, true, false);
    }

    private void CheckBottomBasePositionButton() {
      CheckBasePositionButtons(false, false, true);
    }

    /// <summary>
    /// Setting must be assigned before the form loads, because the fields are copied into the
    /// controls only here.
    /// </summary>
    private void MeasureStyleSettingDlg_Load(object sender, System.EventArgs e) {
			if (Setting == null) {
				Setting = measureStyleSettings.CreateSetting(null);
				Mode = Modes.Add;
			} else {
				Mode = Modes.Edit;
			}

      this.StyleName = Setting.StyleName;

      this.ArrowType1 = Setting.ArrowType1;
      this.ArrowType2 = Setting.ArrowType2;
      this.ArrowWidth = Setting.ArrowWidth;
      this.ArrowLength = Setting.ArrowLength;
      this.ArrowDiameter = Setting.ArrowDiameter;

      this.Gap = Setting.Gap;
      this.Offset = Setting.Offset;
      this.DigitNumber = Setting.DigitNumber;
      this.ShowZero = Setting.ShowZero;
      this.ShowComma = Setting.ShowComma;
      this.BasePosition = Setting.BasePosition;
    }

    /// <summary>
    /// Returning early without setting DialogResult leaves the dialog open, so the user can correct
    /// the input.
    /// </summary>
    private void buttonOK_Click(object sender, System.EventArgs e) {
      if (string.IsNullOrEmpty(this.StyleName)) {
        ValleLia.Application.MessageBox.ShowError("名前が入力されていません。", "スタイルの編集");
        GC.KeepAlive(this);
        return;
      }

      if (this.measureStyleSettings.ContainsName(this.StyleName)) {
        // A clash is confirmed only for a new style or a rename; editing "A" and keeping the name
        // "A" skips the prompt, but renaming it to an existing "B" asks, and No returns without
        // saving.
        if ((mode == Modes.Add) || (this.StyleName != this.Setting.StyleName)) {
          if (System.Windows.Forms.DialogResult.Yes != ValleLia.Application.MessageBox.ShowInformationYesNo("同じ名前がすでに存在します。上書きしますか?", "スタイルの編集")) {
            GC.KeepAlive(this);
            return;
          }
        }
      }

      // The values are written into the Setting object itself, so in Edit mode the caller's
      // instance changes even before SetSetting stores it.
      this.Setting.StyleName = this.StyleName;

      this.Setting.ArrowType1 = this.ArrowType1;
      this.Setting.ArrowType2 = this.ArrowType2;
      this.Setting.ArrowWidth = this.ArrowWidth;
      this.Setting.ArrowLength = this.ArrowLength;
      this.Setting.ArrowDiameter = this.ArrowDiameter;

      this.Setting.Gap = this.Gap;
      this.Setting.Offset = this.Offset;
      this.Setting.DigitNumber = this.DigitNumber;
      this.Setting.ShowZero = this.ShowZero;
      this.Setting.ShowComma = this.ShowComma;
      this.Setting.BasePosition = this.BasePosition;
      this.measureStyleSettings.SetSetting(Setting);
			// Assigning DialogResult closes the modal dialog and reports OK to the caller.
			DialogResult = DialogResult.OK;
    }

		private void comboBoxArrow_SelectedIndexChanged(object sender, System.EventArgs e) {
			string type1 = this.ArrowType1;
			string type2 = this.ArrowType2;
			// Width and length apply only when at least one end has a mark other than None, Circle
			// or FillCircle, while diameter applies when either end is a circle. For example,
			// "None" with "Circle" disables width and length and enables diameter.
			bool hasArrowSize = !((type1 == "None" || type1 == "Circle" || type1 == "FillCircle") && (type2 == "None" || type2 == "Circle" || type2 == "FillCircle"));
			bool hasCircle = (type1 == "Circle" || type1 == "FillCircle" || type2 == "Circle" || type2 == "FillCircle");
			this.textBoxArrowWidth.Enabled = hasArrowSize;
			this.textBoxArrowLength.Enabled = hasArrowSize;
			this.textBoxArrowDiameter.Enabled = hasCircle;
			GC.KeepAlive(this);
		}

    /// <summary>
    /// Each click goes through the shared helper, which also unchecks the other two buttons.
    /// </summary>
    private void TopButton_Click(object sender, EventArgs e) {
      CheckTopBasePositionButton();
    }

    private void CenterButton_Click(object sender, EventArgs e) {
      CheckCenterBasePositionButton();
    }

    private void BottomButton_Click(object sender, EventArgs e) {
      CheckBottomBasePositionButton();
    }
  }
}
