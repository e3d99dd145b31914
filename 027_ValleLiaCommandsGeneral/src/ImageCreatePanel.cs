/*
 * Lets the user pick a picture or one PDF page to place, and set its scale, width, height and
 * placement options. A source comes from ShowFileDialog, LoadImageFromFile or
 * LoadImageFromClipboard. LoadImageFromFile opens PDFs, asking for a password and a page when
 * needed, or bitmap files. Each successful load ends in SetImage or SetPDFDocument. These keep
 * either an Image or a one-page PDFDocument and clear the other. They work out the natural size in
 * millimetres, call UpdateSize and raise ImageChanged. Edits to the setting controls raise
 * RadioTypeChanged, except on a compact copy made by InitContextPanel, which forwards each edit to
 * the panel it mirrors.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Clipboard = System.Windows.Forms.Clipboard;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.General
{
  /// <summary>
  /// 画像貼り付けパネル
  /// </summary>
  public class ImageCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
  {
    #region コンポーネント デザイナで生成されたコード

    private TextBoxWithHeadline heightTextBox;
    private TextBoxWithHeadline widthTextBox;
    private CheckBox		lockCheckBox;
    private CheckBox		backCheckBox;
    private FlatComboBox		radioTypeComboBox;
    private TextBoxWithHeadline	 fileTextBox;
    private ComboBoxWithHeadline 	scaleComboBox;
    private Button		selectButton;
    private TextBoxWithHeadline  sizeTextBox;
    private Label label1;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only an explicit dispose releases the PDF document and the designer container;
      // finalizer-driven disposal goes straight to the base class.
      if (disposing)
      {
        // The try/finally makes sure base.Dispose still runs if closing the PDF document throws.
        try
        {
          ReleaseResources();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageCreatePanel));
      heightTextBox = new TextBoxWithHeadline();
      widthTextBox = new TextBoxWithHeadline();
      lockCheckBox = new CheckBox();
      backCheckBox = new CheckBox();
      radioTypeComboBox = new FlatComboBox();
      fileTextBox = new TextBoxWithHeadline();
      scaleComboBox = new ComboBoxWithHeadline();
      selectButton = new Button();
      sizeTextBox = new TextBoxWithHeadline();
      label1 = new Label();
      SuspendLayout();
      resources.ApplyResources(heightTextBox, "heightTextBox");
      heightTextBox.Name = "heightTextBox";
      heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      heightTextBox.TextChanged += new System.EventHandler(heightTextBox_TextChanged);
      resources.ApplyResources(widthTextBox, "widthTextBox");
      widthTextBox.Name = "widthTextBox";
      widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      widthTextBox.TextChanged += new System.EventHandler(widthTextBox_TextChanged);
      resources.ApplyResources(lockCheckBox, "lockCheckBox");
      lockCheckBox.Name = "lockCheckBox";
      lockCheckBox.UseVisualStyleBackColor = true;
      lockCheckBox.CheckedChanged += new System.EventHandler(lockCheckBox_CheckedChanged);
      resources.ApplyResources(backCheckBox, "backCheckBox");
      backCheckBox.Name = "backCheckBox";
      backCheckBox.UseVisualStyleBackColor = true;
      backCheckBox.CheckedChanged += new System.EventHandler(backCheckBox_CheckedChanged);
      resources.ApplyResources(radioTypeComboBox, "radioTypeComboBox");
      radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.ReadOnly;
      radioTypeComboBox.FlatStyle = false;
      radioTypeComboBox.ItemImageKeyArray = new string[]
      {
              "OnTwoPoints",
              "CubeCenterToPoint",
              "CubeCenter"
    };
      radioTypeComboBox.ItemWidth = 60;
      radioTypeComboBox.Name = "radioTypeComboBox";
      radioTypeComboBox.Selected = 2;
      radioTypeComboBox.ShowImage = true;
      radioTypeComboBox.SelectedChanged += new System.EventHandler(RadioTypeComboBox_SelectedChanged);
      resources.ApplyResources(fileTextBox, "fileTextBox");
      fileTextBox.Name = "fileTextBox";
      fileTextBox.ReadOnly = true;
      resources.ApplyResources(scaleComboBox, "scaleComboBox");
      scaleComboBox.Name = "scaleComboBox";
      scaleComboBox.Style = ValueBoxStyle.DropDown;
      scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      scaleComboBox.TextChanged += new System.EventHandler(ScaleComboBox_TextChanged);
      resources.ApplyResources(selectButton, "selectButton");
      selectButton.Name = "selectButton";
      selectButton.UseVisualStyleBackColor = true;
      selectButton.Click += new System.EventHandler(SelectButton_Click);
      resources.ApplyResources(sizeTextBox, "sizeTextBox");
      sizeTextBox.Name = "sizeTextBox";
      sizeTextBox.ReadOnly = true;
      resources.ApplyResources(label1, "label1");
      label1.BackColor = System.Drawing.SystemColors.ControlDark;
      label1.Name = "label1";
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(label1);
      Controls.Add(sizeTextBox);
      Controls.Add(selectButton);
      Controls.Add(fileTextBox);
      Controls.Add(scaleComboBox);
      Controls.Add(radioTypeComboBox);
      Controls.Add(backCheckBox);
      Controls.Add(lockCheckBox);
      Controls.Add(widthTextBox);
      Controls.Add(heightTextBox);
      Name = nameof(ImageCreatePanel);
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
    /// <summary>
    /// Backing delegate for RadioTypeChanged. This event is raised for placement type, check box
    /// and width/height edits alike, so subscribers should treat it as a general "settings changed"
    /// signal.
    /// </summary>
    private EventHandler radioTypeChangedHandler;
    public event EventHandler RadioTypeChanged {
      // Add and remove are synchronized on the instance, so concurrent subscriptions cannot lose
      // one another's Delegate.Combine or Delegate.Remove result.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add {
        radioTypeChangedHandler = (EventHandler)Delegate.Combine(radioTypeChangedHandler, value);
        System.GC.KeepAlive(this);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove {
        radioTypeChangedHandler = (EventHandler)Delegate.Remove(radioTypeChangedHandler, value);
        System.GC.KeepAlive(this);
      }
    }
    protected void raise_RadioTypeChanged(System.Object value0, System.EventArgs value1)
    {
      // Copying the field to a local first means a handler removed on another thread between the
      // null check and the call cannot cause a null invocation.
      var eventHandler = this.radioTypeChangedHandler;
      eventHandler?.Invoke(value0, value1);
    }
    /// <summary>
    /// Backing delegate for ImageChanged, raised at the end of every SetImage and SetPDFDocument
    /// call, including calls that clear the source.
    /// </summary>
    private System.EventHandler imageChangedHandler;
    public event EventHandler ImageChanged {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add {
        imageChangedHandler = (EventHandler)Delegate.Combine(imageChangedHandler, value);
        System.GC.KeepAlive(this);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove {
        imageChangedHandler = (EventHandler)Delegate.Remove(imageChangedHandler, value);
        System.GC.KeepAlive(this);
      }
    }
    protected void raise_ImageChanged(System.Object value0, System.EventArgs value1)
    {
      var eventHandler = this.imageChangedHandler;
      eventHandler?.Invoke(value0, value1);
    }
    /// <summary>
    /// Receives a fresh GUID.NewID on every SetPDFDocument call, so each loaded PDF gets a new
    /// identifier even if the same file is chosen again.
    /// </summary>
    private string pdfID;
    /// <summary>
    /// Owned by this panel: it is closed when replaced by SetImage or SetPDFDocument and when the
    /// panel is disposed. After a multi-page choice it holds only the chosen page.
    /// </summary>
    private PDFDocument pdfDocument;
    private Image image;
    /// <summary>
    /// Natural size of the current source before scaling, in millimetres. For a bitmap with no
    /// resolution the value stays in pixels, and it is empty when nothing is loaded.
    /// </summary>
    private SizeF imageSize;
    /// <summary>
    /// Null on the main panel. On a compact copy it points to the panel being mirrored, and every
    /// change handler below then writes to that panel instead of raising events here.
    /// </summary>
    private ImageCreatePanel contextRibbon;
    /// <summary>
    /// Set only when a PDF page is loaded successfully; bitmap and clipboard loads leave the
    /// previous value in place.
    /// </summary>
    private SelectPDFArg selectPDFArg;
    public string CommandName;
    #region プロパティ

    /// <summary>
    /// 配置方法を取得します。
    /// </summary>
    public int RadioType
    {
      get
      {
        // Zero-based index of the placement choice; index 2 is the only one that enables the scale
        // and size controls.
        int result = radioTypeComboBox.Selected;
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 比率を保持しているか
    /// </summary>
    public bool IsLock
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        bool result = (bool)lockCheckBox.Checked;
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 背面か
    /// </summary>
    public bool IsBack
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        bool result = (bool)backCheckBox.Checked;
        System.GC.KeepAlive(this);
        return result;
      }
    }
    /// <summary>
    /// 画像を取得します。
    /// </summary>
    public Image Image
    {
      get
      {
        return image;
      }
    }

    /// <summary>
    /// PDFID を取得します。
    /// </summary>
    public string PDFID
    {
      get
      {
        return pdfID;
      }
    }

    /// <summary>
    /// PDF ドキュメントを取得します。
    /// </summary>
    public PDFDocument PDFDocument
    {
      get
      {
        return pdfDocument;
      }
    }

    /// <summary>
    /// 幅を取得します。
    /// </summary>
    public double ImageWidth
    {
      get
      {
        // Reads the value currently in the box, which UpdateSize fills from scale × natural width
        // but the user may have edited since.
        double result = (double)widthTextBox.ValueDouble;
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 高さを取得します。
    /// </summary>
    public double ImageHeight
    {
      get
      {
        double result = heightTextBox.ValueDouble;
        System.GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// PDF 選択結果を取得します。
    /// </summary>
    public SelectPDFArg SelectPDFArg
    {
      get
      {
        return selectPDFArg;
      }
    }
    #endregion

    #region メソッド

    /// <summary>
    /// 縮尺を設定します。
    /// </summary>
    public void SetScale(double scale)
    {
      // Clearing the list selection first keeps a selected list item from standing in for the
      // numeric value set next.
      scaleComboBox.SelectedIndex = -1;
      scaleComboBox.ValueDouble = scale;
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// 画像を読み込みます。
    /// </summary>
    public void LoadImageFromFile(string filename, string cloudFileName)
    {
      // A null, empty or missing path clears the current source through SetImage(null, null)
      // rather than reporting an error.
      if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
      {
          try
          {
            // The extension check ignores case, so ".PDF" also takes the PDF path.
            if (Path.GetExtension((string)filename).ToLowerInvariant() == ".pdf")
            {
              PDFDocument pDFDocument = new PDFDocument();

              // An empty password is tried first; only documents that report NeedPassword lead to
              // the prompt loop.
              PDFDocument.OpenResult openResult = pDFDocument.Open(filename, "");
              string text = "";

              // Prompts until the password is accepted or the dialog is cancelled; a wrong
              // password shows a warning and prompts again.
              while (openResult == PDFDocument.OpenResult.NeedPassword)
              {

                ImageCreatePasswordDialog imageCreatePasswordDialog = new ImageCreatePasswordDialog();

                // Cancelling closes the new document and returns without touching the currently
                // loaded source or raising ImageChanged.
                if (ValleLia.Application.ModalDialog.Show((Form)imageCreatePasswordDialog) != DialogResult.OK)
                {
                  pDFDocument.Close();
                  System.GC.KeepAlive(this);
                  return;

                }
                openResult = pDFDocument.Open(filename, imageCreatePasswordDialog.Password);

                // Keeps the most recent password so SelectPDFArg can record the one that opened
                // the file.
                text = imageCreatePasswordDialog.Password;

                if (openResult == PDFDocument.OpenResult.NeedPassword)
                {
                  ValleLia.Application.MessageBox.ShowWarning("パスワードが正しくありません。Caps Lock がオンでないことを確認した上で、入力し直してください。", CommandName);
                }
              }
              if (openResult == PDFDocument.OpenResult.Failed)
              {
                // The exception is caught below, which shows its message and clears the source.
                throw new Exception("PDFファイルが開けません。");
              }
              // A PDF with no pages clears the panel, closing the previously held document via
              // SetImage, and then closes the new one, which was never stored.
              if (pDFDocument.PageCount == 0)
              {
                SetImage(null, null);
                pDFDocument.Close();
                System.GC.KeepAlive(this);
              }
              else
              {

                // Page numbers here are 1-based: a single-page PDF uses page 1 without showing the
                // page dialog.
                int pageNo = 1;

                if (pDFDocument.PageCount > 1)
                {
                  ImageCreatePageDialog imageCreatePageDialog = new ImageCreatePageDialog();
                  imageCreatePageDialog.SetPDFDocument(pDFDocument);

                  if (ValleLia.Application.ModalDialog.Show((Form)imageCreatePageDialog) != DialogResult.OK)
                  {
                    pDFDocument.Close();
                    System.GC.KeepAlive(this);
                    return;
                  }
                  // Trims the document to the chosen page so that index 0 is that page for
                  // SetPDFDocument. For example, choosing page 3 of 5 calls DeletePageExcept(2)
                  // and records pageNo 3.
                  pDFDocument.DeletePageExcept(imageCreatePageDialog.Page - 1);
                  pageNo = imageCreatePageDialog.Page;
                }
                selectPDFArg = new SelectPDFArg(filename, cloudFileName, text, pageNo);
                SetPDFDocument(pDFDocument, Path.GetFileName(filename));
                // When a cloud name is given it replaces the local file name in the box, after
                // SetPDFDocument has written the local name.
                if (!string.IsNullOrEmpty(cloudFileName))
                {
                  fileTextBox.Text = cloudFileName;
                }
              }
            }
            else
            {
              // Any failure in CreateImage falls into the catch below and clears the source.
              Image image = Application.Tools.CreateImage(filename);
              fileTextBox.Text = Path.GetFileName(filename);
              SetImage(image, Path.GetFileName(filename));
              if (!string.IsNullOrEmpty(cloudFileName))
              {
                fileTextBox.Text = cloudFileName;
              }
            }
          }
          catch (System.Exception exc)
          {
            // Every error in the PDF or bitmap path ends here: the message is shown and the panel
            // is cleared, which still raises ImageChanged.
            ValleLia.Application.MessageBox.Show(this, exc.Message);
            SetImage(null, null);
          }
      }
      else
      {
        SetImage(null, null);
      }
    }

    /// <summary>
    /// 画像を読み込みます。
    /// </summary>
    public void LoadImageFromFile(string filename)
    {
      LoadImageFromFile(filename, null);
    }

    /// <summary>
    /// クリップボードから画像を読み込みます。
    /// </summary>
    public void LoadImageFromClipboard()
    {
      try
      {
        // Clipboard.GetImage returns null when the clipboard holds no image, which SetImage treats
        // as clearing the source.
        Image image = Clipboard.GetImage();
        SetImage(image, "クリップボード");
      }
      catch (System.Exception)
      {
        SetImage(null, null);
      }
      // The file select button is hidden after a clipboard load, whether or not an image was
      // found.
      selectButton.Visible = false;
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// 画像を設定します。
    /// </summary>
    public void SetImage(Image image, string name)
    {
      string text;

      PDFDocument pDFDocument = this.pdfDocument;

      // Any held PDF is closed first, because an Image and a PDFDocument are never kept together.
      pDFDocument?.Close();
      this.image = image;
      pdfDocument = null;
      if (name == null)
      {
        text = string.Empty;
      }
      else
      {
        text = name;
      }
      fileTextBox.Text = text;
      if (image != null)
      {
        // Starts from the pixel size and turns each axis into millimetres as 25.4 / dpi × pixels.
        // For example, 300 px at 96 dpi gives 79.375 mm, shown as "79.4".
        imageSize.Width = image.Width;
        imageSize.Height = image.Height;
        float mmPerInch = 25.4f;

        // A zero resolution leaves that axis in pixels instead of dividing by zero.
        if (image.HorizontalResolution > 0f)
        {
          double width = imageSize.Width;
          imageSize.Width = (float)(mmPerInch / image.HorizontalResolution * width);
        }
        if (image.VerticalResolution > 0f)
        {
          double height = imageSize.Height;
          imageSize.Height = (float)(mmPerInch / image.VerticalResolution * height);
        }
        // The "0.#" format shows at most one decimal place and drops a trailing ".0".
        string value = "{0:0.#} mm X {1:0.#} mm";
        sizeTextBox.Text = string.Format(value, imageSize.Width, imageSize.Height);
      }
      else
      {
        imageSize = System.Drawing.SizeF.Empty;
        sizeTextBox.Text = string.Empty;
      }
      // UpdateSize runs before ImageChanged, so subscribers read width and height already scaled
      // for the new source.
      UpdateSize();
      raise_ImageChanged(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// PDF ドキュメントを設定します。
    /// </summary>
    public void SetPDFDocument(PDFDocument pdfDocument, string name)
    {
      string text;

      PDFDocument pDFDocument = this.pdfDocument;
      pDFDocument?.Close();
      // A new ID is issued even when pdfDocument is null.
      pdfID = GUID.NewID;
      this.pdfDocument = pdfDocument;
      image = null;
      if (name == null)
      {
        text = string.Empty;
      }
      else
      {
        text = name;
      }
      fileTextBox.Text = text;
      if (pdfDocument != null)
      {
        // Page 0 is used because LoadImageFromFile trims multi-page documents to the chosen page.
        // The page size is stored and shown unchanged under the same mm format as bitmaps.
        SizeF size = pdfDocument.GetPageSize(0);
        imageSize = size;
        string value = "{0:0.#} mm X {1:0.#} mm";
        sizeTextBox.Text = string.Format(value, imageSize.Width, imageSize.Height);
      }
      else
      {
        imageSize = System.Drawing.SizeF.Empty;
        sizeTextBox.Text = string.Empty;
      }
      UpdateSize();
      raise_ImageChanged(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// 画像サイズを更新します。
    /// </summary>
    public void UpdateSize()
    {
      // Width and height are each scale × natural size, passed through Calc.Round. With no source
      // the natural size is empty, so both boxes get the rounded value of 0.
      double imageWidth = imageSize.Width;

      double scaledWidth = scaleComboBox.ValueDouble * imageWidth;
      widthTextBox.ValueDouble = Calc.Round(scaledWidth);
      double imageHeight = imageSize.Height;

      double scaledHeight = scaleComboBox.ValueDouble * imageHeight;
      heightTextBox.ValueDouble = Calc.Round(scaledHeight);
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// ファイル選択ダイアログを表示します。
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool ShowFileDialog(OpenDialogExtMode extMode)
    {
      // The dialog starts in the folder saved under "Doc.OtherDocumentFolder", and the folder of
      // the chosen file is written back there before loading.
      OpenFileDialog openFileDialog = new OpenFileDialog();

      string path = "Doc.OtherDocumentFolder";
      openFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(path);
      openFileDialog.RestoreDirectory = false;
      // SelectPDF offers PDF files only. Every other mode, None included, shows the combined
      // filter with the starting entry chosen in the switch below.
      if (extMode != OpenDialogExtMode.SelectPDF)
      {
        openFileDialog.Filter = "ファイル (*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png)|*.pdf;*.bmp;*.jpg;*.gif;*.tif;*.png|PDFファイル (*.pdf)|*.pdf|画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png";
        openFileDialog.Title = CommandName;
        switch (extMode)
        {
          case OpenDialogExtMode.All:
            openFileDialog.FilterIndex = 0;
            break;
          case OpenDialogExtMode.PDF:
            // 2 and 3 are the second and third entries of the filter string above: PDF files only
            // and image files only.
            openFileDialog.FilterIndex = 2;
            break;
          case OpenDialogExtMode.Image:
            openFileDialog.FilterIndex = 3;
            break;
        }
      }
      else
      {
        openFileDialog.Filter = "PDFファイル (*.pdf)|*.pdf";
        openFileDialog.Title = "読み込み";
      }

      // Returns false only when the dialog is cancelled. Once a file is chosen the result is true
      // even if the load then fails or its password or page dialog is cancelled.
      if (ValleLia.Application.ModalDialog.Show((CommonDialog)openFileDialog) != DialogResult.OK)
      {
        bool result = false;
        System.GC.KeepAlive(this);
        return result;

      }

      string path3 = "Doc.OtherDocumentFolder";
      ValleLia.Application.Parameters.set_String(path3, Path.GetDirectoryName(openFileDialog.FileName));
      LoadImageFromFile(openFileDialog.FileName);
      {
        bool result2 = true;
        System.GC.KeepAlive(this);
        return result2;
      }
    }

    #endregion

    #region ICommandChildPanel メンバ

    /// <summary>
    /// パラメータを取得します。
    /// </summary>
    public virtual void AcquireParameters()
    {
      string path = "CmdPanel.General.ImageCreatePanel.IsLock";
      // Defaults when nothing is saved: lock on, back off, placement index 2.
      lockCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(path, true);
      string path2 = "CmdPanel.General.ImageCreatePanel.IsBack";
      backCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(path2, false);
      string path3 = "CmdPanel.General.ImageCreatePanel.RadioType";
      radioTypeComboBox.Selected = ValleLia.Application.Parameters.GetInt32(path3, 2);
      // Applies the same enabling rule as RadioTypeComboBox_SelectedChanged, so the controls match
      // the restored choice whether or not setting Selected raises that event.
      bool isSizeEditable = (radioTypeComboBox.Selected == 2) ? true : false;
      scaleComboBox.Enabled = isSizeEditable;
      widthTextBox.Enabled = isSizeEditable;
      heightTextBox.Enabled = isSizeEditable;
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// パラメータを更新します。
    /// </summary>
    public virtual void UpdateParameters()
    {
      // Saves the same three values that AcquireParameters restores; scale, width and height are
      // not stored.
      string path1 = "CmdPanel.General.ImageCreatePanel.IsLock";
      ValleLia.Application.Parameters.set_Boolean(path1, lockCheckBox.Checked);
      string path2 = "CmdPanel.General.ImageCreatePanel.IsBack";
      ValleLia.Application.Parameters.set_Boolean(path2, backCheckBox.Checked);
      string path = "CmdPanel.General.ImageCreatePanel.RadioType";
      ValleLia.Application.Parameters.set_Int32(path, radioTypeComboBox.Selected);
      System.GC.KeepAlive(this);
    }
    #endregion

    #region IMoveFocusByEnterKey メンバ
    /// <summary>
    /// Enter キーによるフォーカスの移動を定義します。
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // Both size boxes are put in group 0 of the Enter-key focus list.
      list.Add((Control)heightTextBox, 0);
      list.Add((Control)widthTextBox, 0);
      System.GC.KeepAlive(this);
    }
    #endregion

    #region クイックアクセスツールバー用
    /// <summary>
    /// クイックツールバー用ユーザーコントロール初期化
    /// </summary>
    /// <param name="control"></param>
    public void InitContextPanel(ImageCreatePanel control)
    {
      // Turns this instance into a compact mirror of control: the file and size display controls
      // are hidden, and the rest are placed at fixed coordinates scaled by DpiHelper.ToDevice.
      SuspendLayout();
      fileTextBox.Visible = false;
      selectButton.Visible = false;
      sizeTextBox.Visible = false;
      label1.Visible = false;

      var width = radioTypeComboBox.Width;
      // The width fits the placement combo plus a 5-unit margin, and the height of 115 units
      // leaves room for the five rows laid out below at 22-unit steps.
      var size = new Size(DpiHelper.ToDevice(5) + width, DpiHelper.ToDevice(115));
      this.Size = size;

      var p = new Point(0, 0);
      radioTypeComboBox.Location = DpiHelper.ToDevice(p);

      p = new Point(0, 22);
      scaleComboBox.Location = DpiHelper.ToDevice(p);

      p = new Point(110, 22);
      heightTextBox.Location = DpiHelper.ToDevice(p);

      p = new Point(110, 44);
      widthTextBox.Location = DpiHelper.ToDevice(p);

      p = new Point(5, 66);
      lockCheckBox.Location = DpiHelper.ToDevice(p);

      p = new Point(5, 88);
      backCheckBox.Location = DpiHelper.ToDevice(p);

      // These copies run while contextRibbon is still null. Any change handlers they trigger
      // therefore act on this copy instead of writing back into control.
      lockCheckBox.Checked = control.lockCheckBox.Checked;
      backCheckBox.Checked = control.backCheckBox.Checked;
      radioTypeComboBox.Selected = control.radioTypeComboBox.Selected;
      scaleComboBox.ValueDouble = control.scaleComboBox.ValueDouble;
      heightTextBox.ValueDouble = control.heightTextBox.ValueDouble;
      widthTextBox.ValueDouble = control.widthTextBox.ValueDouble;

      // Called directly so the enabled state matches the copied placement choice; because
      // contextRibbon is still null, this also raises RadioTypeChanged on this copy with null
      // event arguments.
      RadioTypeComboBox_SelectedChanged(null, null);
      // From here on, edits on this copy are forwarded to control, whose own handlers then
      // recompute sizes or raise its events.
      contextRibbon = control;
      ResumeLayout(false);

      CommandName = control.CommandName;
    }

    private void ScaleComboBox_TextChanged(object sender, System.EventArgs e)
    {
      if (contextRibbon != null)
      {
        // On a compact copy the new scale goes to the main panel, whose handler then runs
        // UpdateSize there. On the main panel the size boxes are recomputed directly.
        contextRibbon.scaleComboBox.ValueDouble = scaleComboBox.ValueDouble;
      }
      else
      {
        UpdateSize();
      }
    }

    private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
    {
      // Scale, width and height can be edited only for placement index 2.
      var isSizeEditable = (radioTypeComboBox.Selected == 2) ? true : false;
      scaleComboBox.Enabled = isSizeEditable;
      widthTextBox.Enabled = isSizeEditable;
      heightTextBox.Enabled = isSizeEditable;
      if ((contextRibbon != null))
      {
        contextRibbon.radioTypeComboBox.Selected = radioTypeComboBox.Selected;
      }
      else
      {
        raise_RadioTypeChanged(this, e);
      }
    }

    /// <summary>
    /// Opens the dialog with the combined filter; the true/false result is ignored.
    /// </summary>
    private void SelectButton_Click(object sender, System.EventArgs e)
    {
      ShowFileDialog(OpenDialogExtMode.All);
    }

    private void backCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      if (contextRibbon != null)
      {
        contextRibbon.backCheckBox.Checked = backCheckBox.Checked;
      }
      else
      {
        raise_RadioTypeChanged(this, e);
      }
    }

    private void lockCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      if ((contextRibbon != null))
      {
        contextRibbon.lockCheckBox.Checked = lockCheckBox.Checked;
      }
      else
      {
        raise_RadioTypeChanged(this, e);
      }
    }

    private void heightTextBox_TextChanged(object sender, System.EventArgs e)
    {
      if ((contextRibbon != null))
      {
        contextRibbon.heightTextBox.ValueDouble = heightTextBox.ValueDouble;
      }
      else
      {
        raise_RadioTypeChanged(this, e);
      }
    }

    private void widthTextBox_TextChanged(object sender, System.EventArgs e)
    {
      if ((contextRibbon != null))
      {
        contextRibbon.widthTextBox.ValueDouble = widthTextBox.ValueDouble;
      }
      else
      {
        raise_RadioTypeChanged(this, e);
      }
    }
    #endregion
    /// <summary>
    /// Chooses the file filter used by ShowFileDialog. All, PDF and Image select the starting
    /// filter entry, and SelectPDF limits the dialog to PDFs.
    /// </summary>
    public enum OpenDialogExtMode
    {
      All,
      PDF,
      Image,
      SelectPDF,
      // ダイアログを開かない
      None
    }

    /// <summary>
    /// If any step before initialized is set throws, the finally block disposes the partly built
    /// control through the base class before the exception propagates.
    /// </summary>
    public ImageCreatePanel()
    {
      bool initialized = false;
      try
      {
        InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl)this);
        Text = "貼り付け方法";
        // The scale drop-down and the placement names are filled from application value lists; a
        // missing list leaves that combo box without items.
        ValueList valueList = Application.ValueLists["ScaleDenominator"];
        if (valueList != null)
        {
          scaleComboBox.Items.AddRange(valueList.GetValueArray());
        }
        valueList = Application.ValueLists["ImageCreatePanel.radioTypeComboBox"];
        if (valueList != null)
        {
          radioTypeComboBox.Items.AddRange(valueList.GetNameArray());
        }
        System.GC.KeepAlive((Object)this);
        initialized = true;
      }
      finally
      {
        if (!initialized)
        {
          base.Dispose(true);
        }
      }
    }

    private void ReleaseResources()
    {
      // Disposes the designer container, then closes and forgets any held PDF document, so a later
      // call finds nothing left to close.
      System.ComponentModel.Container container = components;

      container?.Dispose();
      PDFDocument obj = pdfDocument;
      if (obj != null)
      {
        obj.Close();
        pdfDocument = null;
      }
    }
  }
}
