/*
 * A user control holding one flat button that stands in for the whole panel. The write-only
 * properties pass text, image key and image straight to that button. A click on the button is
 * raised again as ButtonOpenClick, with the panel as sender. The constructor builds the button
 * from resources and disposes the control if any setup step throws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General;

/// <summary>
/// 図形の設定パネル
/// </summary>
public class Figure3DCreatePanel : UserControl {
  #region "Constructor"
  public Figure3DCreatePanel() {
    // This flag turns true only after every setup step succeeds, so an exception leaves it false
    // and the finally block disposes the half-built control.
    bool bDispose = false;
    try {
      InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      this.Text = "図形の変更";
      imgNull = null;
      bDispose = true;
    } finally {
      if (bDispose == false) {
        base.Dispose(true);
      }
    }
  }

  #region Dispose
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
    if (disposing) {
      try {
        // The finally block makes base disposal run even if releasing the designer container
        // throws.
        this.PrePostDispose();
      }
       finally {
        base.Dispose(true);
      }
    } else {
      base.Dispose(false);
    }
  }

  private void PrePostDispose() {
    if (this.components != null) {
      this.components.Dispose();
    }
    GC.KeepAlive(this);
  }
  #endregion
  #endregion
  #region "プロパティ"
  #region "ボタン文字列"
  /// <summary>
  /// ボタン文字列
  /// </summary>
  public string MsgText {
    set {
      this.buttonOpenDlg.ButtonText = value;
    }
  }
  #endregion
  #region "ボタンイメージキー"
  /// <summary>
  /// ボタンイメージキー
  /// </summary>
  public string ButtonImageKey {
    set {
      this.buttonOpenDlg.ButtonImageKey = value;
    }
  }
  #endregion
  #region "ボタンイメージ"
  private Bitmap imgNull;
  /// <summary>
  /// ボタンイメージ
  /// </summary>
  public Image ButtonImage {
    set {
      // A null image is swapped for one blank 32x32 bitmap, created on first use and reused
      // afterwards, so the button always gets an image.
      if (value == null) {
        if (imgNull == null) {
          imgNull = new Bitmap(32, 32);
        }
        value = imgNull;
      }
      buttonOpenDlg.Image = value;
    }
  }
  #endregion
  #endregion
  #region "イベント"
  #region "ボタンが押された場合"

  /// <summary>
  /// 開くボタンが押された場合
  /// </summary>
  public event System.EventHandler? ButtonOpenClick;
  protected void raise_ButtonOpenClick(object? value0, EventArgs value1) {
    // With no subscribers the click is silently dropped.
    if (ButtonOpenClick != null) {
      ButtonOpenClick(value0, value1);
    }
  }

  /// <summary>
  /// 開くボタン押された場合
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  private void buttonOpenDlg_Click(object sender, EventArgs e) {
    // Handlers receive the panel rather than the button as sender, and null event args, so they
    // must not dereference e.
    this.raise_ButtonOpenClick(this, null);
  }
  #endregion
  #endregion
  #region "Windows フォーム デザイナで生成されたコード "

  private ValleLia.Forms.Controls.FlatButton buttonOpenDlg;

  // この呼び出しは Windows フォーム デザイナで必要です。
  private System.ComponentModel.Container? components;

  /// <summary>
  /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
  /// コード エディタで変更しないでください。
  /// </summary>
  private void InitializeComponent() {
    ComponentResourceManager resources = new(typeof(Figure3DCreatePanel));
    this.buttonOpenDlg = new ValleLia.Forms.Controls.FlatButton();
    this.SuspendLayout();
    //
    //  buttonOpenDlg
    //
    resources.ApplyResources(this.buttonOpenDlg, "buttonOpenDlg");
    this.buttonOpenDlg.FlatStyle = false;
    this.buttonOpenDlg.LargeImage = true;
    this.buttonOpenDlg.Name = "buttonOpenDlg";
    this.buttonOpenDlg.ShowImage = true;
    this.buttonOpenDlg.Click += new System.EventHandler(buttonOpenDlg_Click);
    //
    //  Figure3DCreatePanel
    //
    resources.ApplyResources(this, "$this");
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
    this.Controls.Add(this.buttonOpenDlg);
    this.Name = "Figure3DCreatePanel";
    this.ResumeLayout(false);
  }

  #endregion
}
