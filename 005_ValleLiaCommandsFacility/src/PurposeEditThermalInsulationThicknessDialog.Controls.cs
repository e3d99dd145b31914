/*
 * A fixed-size dialog for entering one size and its insulation thickness, used both to add a new
 * row and to edit an existing one. The caller fills SizeText and ThicknessText, then calls
 * InitDialogAdd or InitDialogEdit to store the size being edited and the sizes already in use.
 * When the dialog is closed with OK, the FormClosing handler checks these values and cancels the
 * close on empty, unparsable, out-of-range or duplicate input. InitDialogEdit reads the size box,
 * so SizeText must be set before that call.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility {
  public class PurposeEditThermalInsulationThicknessDialog : Form {
    private Container components = null;
    private Button cancelButton;
    private Button okButton;

    private ValueBox textBoxSize;
    private ValueBox textBoxThickness;
    /// <summary>
    /// Size the row had before editing, or -1 in add mode.
    /// </summary>
    private double editBaseSize;
    /// <summary>
    /// Sizes already defined, which the closing handler compares the entered size against.
    /// </summary>
    private List<double> usedSizelist;

    public PurposeEditThermalInsulationThicknessDialog() : base() {
      InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      Text = "保温厚の設定";
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    void InitializeComponent() {
      var resources = new ComponentResourceManager(typeof(PurposeEditThermalInsulationThicknessDialog));
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.textBoxSize = new ValleLia.Forms.Controls.ValueBox();
      this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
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
      // textBoxSize
      //
      resources.ApplyResources(this.textBoxSize, "textBoxSize");
      this.textBoxSize.Name = "textBoxSize";
      //
      // textBoxThickness
      //
      resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
      this.textBoxThickness.Name = "textBoxThickness";
      //
      // PurposeEditThermalInsulationThicknessDialog
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.textBoxThickness);
      this.Controls.Add(this.textBoxSize);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PurposeEditThermalInsulationThicknessDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PurposeEditThermalInsulationThicknessDialog_FormClosing);
      this.ResumeLayout(false);
    }

    public string SizeText {
      get { return textBoxSize.Text; }
      set { textBoxSize.Text = value; }
    }

    public string ThicknessText {
      get { return textBoxThickness.Text; }
      set { textBoxThickness.Text = value; }
    }

    /// <summary>
    /// 追加時のダイアログの初期化
    /// </summary>
    public void InitDialogAdd(List<double> usedSizelist, bool isRectDuctType) {
      editBaseSize = -1;
      this.usedSizelist = usedSizelist;

      if (isRectDuctType) {
        textBoxSize.Title = "長辺";
      }
    }

    /// <summary>
    /// 編集時のダイアログの初期化
    /// </summary>
    public void InitDialogEdit(List<double> usedSizelist, bool isRectDuctType) {
      // This reads the size box as it is now, so the caller must set SizeText first, or the stored
      // base size will be wrong.
      editBaseSize = StringConvert.ToDouble(textBoxSize.Text);
      this.usedSizelist = usedSizelist;
      string largeString = "それ以上";

      // An open-ended "それ以上" row cannot have its size changed, and a disabled size box makes the
      // closing handler skip every size check.
      if (textBoxSize.Text == largeString) {
        textBoxSize.Enabled = false;
      }

      if (isRectDuctType) {
        textBoxSize.Title = "長辺";
      }
    }

    public void PurposeEditThermalInsulationThicknessDialog_FormClosing(object sender, FormClosingEventArgs e) {
      // Only OK closes are validated; setting e.Cancel keeps the dialog open so the user can
      // correct the entry.
      if (DialogResult == DialogResult.OK) {
        if (string.IsNullOrEmpty(SizeText)) {
          MessageBox.ShowError("サイズが設定されていません。", Text);
          e.Cancel = true;
          return;
        }
        else if (string.IsNullOrEmpty(ThicknessText)) {
          MessageBox.ShowError("保温厚が設定されていません。", Text);
          e.Cancel = true;
          return;
        }
        else {
          double thickness = 0;

          // Zero thickness is accepted. Negative or non-numeric text is rejected, so "0" passes
          // and "-5" or "abc" fails.
          if (!double.TryParse(ThicknessText, out thickness) || (thickness < 0.0)) {
            MessageBox.ShowError("0以上の値を入力して下さい。", Text);
            e.Cancel = true;
            return;
          }

          // サイズチェックは編集不可の場合は不要
          if (!textBoxSize.Enabled) {
            return;
          }

          double sizeValue = 0;

          // The size must parse and be strictly positive; IsNearZero also rejects values that only
          // round to zero.
          if (!double.TryParse(SizeText, out sizeValue) || Calc.IsNearZero(sizeValue) || (sizeValue < 0.0)) {
            MessageBox.ShowError("0より大きい値を入力してください。", Text);
            e.Cancel = true;
            return;
          }

          // 編集時に同じサイズの場合はスルー
          if (Calc.IsNearValue(sizeValue, editBaseSize)) {
            return;
          }

          // Sizes are matched with a tolerance rather than exact equality, and any near match
          // blocks the close.
          foreach (var usedSize in usedSizelist) {
            if (Calc.IsNearValue(sizeValue, usedSize)) {
              MessageBox.ShowError("そのサイズはすでに定義されています。", Text);
              e.Cancel = true;
              return;
            }
          }
        }
      }
    }
  } // End of PurposeEditThermalInsulationThicknessDialog
} // End of namespace
