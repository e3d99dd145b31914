/*
 * Lets the user pick a printer and a print resolution for a PrintDocument passed in by the caller.
 * The constructor stores the document and fills the printer list at once. Every selection change
 * writes the chosen name straight into the document's PrinterSettings, so the choice reaches the
 * document whether or not the dialog ends with OK. Resolution is a track bar step from 1 to 20
 * multiplied by InitDPI and shown in resolutionLabel. The step is loaded from the application
 * parameters when printers are listed and saved back only when the dialog closes with OK. The
 * property button hands the document to ShadingForm when that field has been set.
 */
namespace ValleLia.Shading
{
    /// <summary>
    /// 著色印刷設定ダイアログクラスです。
    /// </summary>
    public class ShadingPrintDialog : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePrinterNames;
        private ValleLia.Forms.Controls.FlatButton flatButtonProperty;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TrackBar ratioTrackBar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label resolutionLabel;
        private System.ComponentModel.Container components;
        private System.Drawing.Printing.PrintDocument printDocument;

        /// <summary>
        /// 初期解像度を参照します。
        /// </summary>
        /// <value>
        /// 解像度を表す符号なし整数。
        /// </value>
        public const uint InitDPI = 50;

        /// <summary>
        /// 親ウィンドウを参照または設定します。
        /// </summary>
        /// <value>
        /// 親ウィンドウクラスのインスタンス。
        /// </value>
        public ShadingForm ShadingForm;

        /// <summary>
        /// 新しい著色印刷設定のインスタンスを初期化します。
        /// </summary>
        /// <param name="doc">
        /// 印刷アイテムを表す印刷ドキュメントクラスのインスタンス。
        /// </param>
        public ShadingPrintDialog(System.Drawing.Printing.PrintDocument doc) {
                        bool isInitialized = false;
                        try {
                            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // The designed size becomes the minimum, and the maximum keeps the current height with
            // a width of 1280 device units, so the form can only grow sideways.
            System.Drawing.Size minimumSize = Size;
            MinimumSize = minimumSize;
            System.Drawing.Size maximumSize;
            maximumSize = new System.Drawing.Size(ValleLia.Application.DpiHelper.ToDevice(1280), this.Height);
            MaximumSize = maximumSize;

            // Must be assigned before Initialize, which compares each installed printer against
            // this document's printer name.
            printDocument = doc;

            //	プリンタ情報を初期化する
            Initialize();
            isInitialized = true;
                        } finally {
                            if (!isInitialized) {
                                base.Dispose(true);
                            }
                        }
        }

        /// <summary>
        /// 使用されているすべてのリソースを破棄します。
        /// </summary>
        private void DisposeComponents() {
            if (components != null) {
                components.Dispose();
            }
            System.GC.KeepAlive(this);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingPrintDialog));
            this.comboBoxWithHeadlinePrinterNames = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.flatButtonProperty = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ratioTrackBar = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.resolutionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ratioTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlinePrinterNames
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePrinterNames, "comboBoxWithHeadlinePrinterNames");
            this.comboBoxWithHeadlinePrinterNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePrinterNames.Name = "comboBoxWithHeadlinePrinterNames";
            this.comboBoxWithHeadlinePrinterNames.TabStop = true;
            this.comboBoxWithHeadlinePrinterNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePrinterNames_SelectedIndexChanged);
            // 
            // flatButtonProperty
            // 
            resources.ApplyResources(this.flatButtonProperty, "flatButtonProperty");
            this.flatButtonProperty.FlatStyle = false;
            this.flatButtonProperty.Name = "flatButtonProperty";
            this.flatButtonProperty.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.flatButtonProperty.Click += new System.EventHandler(this.flatButtonProperty_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ratioTrackBar
            // 
            resources.ApplyResources(this.ratioTrackBar, "ratioTrackBar");
            this.ratioTrackBar.Maximum = 20;
            this.ratioTrackBar.Minimum = 1;
            this.ratioTrackBar.Name = "ratioTrackBar";
            this.ratioTrackBar.Value = 1;
            this.ratioTrackBar.ValueChanged += new System.EventHandler(this.RatioTrackBar_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // resolutionLabel
            // 
            resources.ApplyResources(this.resolutionLabel, "resolutionLabel");
            this.resolutionLabel.Name = "resolutionLabel";
            // 
            // $this
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.resolutionLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ratioTrackBar);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.flatButtonProperty);
            this.Controls.Add(this.comboBoxWithHeadlinePrinterNames);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingPrintDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ShadingPrintDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.ratioTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// 印刷ドキュメントクラスのインスタンスを参照します。
        /// </summary>
        /// <value>
        /// 印刷ドキュメントクラスのインスタンス。
        /// </value>
        public System.Drawing.Printing.PrintDocument PrintDocument {
            get {
                return printDocument;
            }
        }


        /// <summary>
        /// 印刷解像度を参照または設定します。
        /// </summary>
        /// <value>
        /// 印刷倍率を表す整数。
        /// </value>
        public int ResolutionRatio {
            get {
                        int result = ratioTrackBar.Value;
            System.GC.KeepAlive(this);
            return result;
            }
            set {
                // Values outside the track bar's 1 to 20 range make the setter throw.
                ratioTrackBar.Value = value;
                System.GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 著色印刷設定ダイアログを初期化します。
        /// </summary>
        private void Initialize() {
            //	プリンタ名表示コンボボックスを初期化する
            comboBoxWithHeadlinePrinterNames.Items.Clear();

            //	システムにインストールされているプリンタの一覧を取得する
            System.Drawing.Printing.PrinterSettings.StringCollection settingsCollection = null;
            
            
            // Set once the document's own printer is found in the list; otherwise the system
            // default printer and then the first printer are tried.
            bool isProcessed = false;
            try {
                settingsCollection = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            }
            catch (System.Exception) {
                // If the printer list cannot be read, the combo box stays empty and
                // AcquireParameters is skipped, so the track bar keeps its designer value of 1 and
                // the label keeps its resource text.
                settingsCollection = null;
            }
            if (settingsCollection != null) {
                for (int counter = 0; counter < settingsCollection.Count; counter += 1) {
                    var printerName = settingsCollection[counter];
                    comboBoxWithHeadlinePrinterNames.Items.Add(printerName);
                    if (printerName == printDocument.PrinterSettings.PrinterName) {
                        // Setting SelectedIndex raises SelectedIndexChanged, which writes the name
                        // back into printDocument; the loop continues so that every printer is
                        // still added.
                        comboBoxWithHeadlinePrinterNames.SelectedIndex = counter;
                        isProcessed = true;
                    }
                }


                //	プリンタが見つからなかった場合	システムにインストールされているプリンタのうち、標準プリンタを選択する
                if (!isProcessed) {
                    // A fresh PrintDocument starts with the system default printer, so its name is
                    // used as the fallback; selecting it also replaces the document's printer name
                    // through the change handler.
                    var defaultPrinterName = (new System.Drawing.Printing.PrintDocument()).PrinterSettings.PrinterName;
                    bool isDefaultFound = false;
                    for (int counter = 0; counter < settingsCollection.Count; counter += 1) {
                        if (settingsCollection[counter] == defaultPrinterName) {
                            comboBoxWithHeadlinePrinterNames.SelectedIndex = counter;
                            isDefaultFound = true;
                            break;
                        }
                    }

                    //	標準プリンタがインストールされていない場合は先頭のプリンタを選択する
                    if (!isDefaultFound && settingsCollection.Count > 0) {
                        // Last resort when the default printer is not in the list: the first
                        // listed printer, which then becomes the document's printer.
                        comboBoxWithHeadlinePrinterNames.SelectedIndex = 0;
                    }
                }

                AcquireParameters();
            }
        }

        /// <summary>
        /// 選択されている印刷解像度を得ます。
        /// </summary>
        /// <returns>
        /// 印刷解像度を表す符号なし整数。
        /// </returns>
        private uint GetResolution() {
                        // Each step is worth InitDPI, so the range 1 to 20 maps to 50 to 1000 DPI;
                        // for example, step 6 gives 300.
                        int ratio = ratioTrackBar.Value * (int)InitDPI;
            System.GC.KeepAlive(this);
            return (uint)ratio;
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        private void AcquireParameters() {
                        string paramName = ("ShadingPrintDialog.ResolutionRatio");
            // The stored ratio, or 6 (300 DPI) as the fallback passed to GetUInt32, goes straight
            // to the track bar, whose setter throws for values outside 1 to 20.
            ratioTrackBar.Value = (int)ValleLia.Application.Parameters.GetUInt32(paramName, 6);

            // Set explicitly because ValueChanged fires only when the value differs; a stored
            // ratio equal to the current value would otherwise leave the label unchanged.
            uint resolution = (uint)ratioTrackBar.Value * InitDPI;
            resolutionLabel.Text = resolution.ToString();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータを更新します。
        /// </summary>
        private void UpdateParameters() {
                        string paramName;
            var trackBar = ratioTrackBar;
            paramName="ShadingPrintDialog.ResolutionRatio";
                // Stores the step count, not the DPI, under the same key that AcquireParameters
                // reads.
                ValleLia.Application.Parameters.set_UInt32(paramName ,(uint)trackBar.Value);
            System.GC.KeepAlive(this);
        }


        /// <summary>
        /// 印刷に使用するプリンタが選択された場合の処理です。
        /// </summary>
        /// <param name="sender">
        /// ユーザインターフェース項目を参照するインスタンス。
        /// </param>
        /// <param name="e">
        /// ユーザインターフェース項目のイベントを格納するインスタンス。
        /// </param>
        private void comboBoxWithHeadlinePrinterNames_SelectedIndexChanged(System.Object sender, System.EventArgs e) {
            // With nothing selected, the document keeps its current printer name.
            if (comboBoxWithHeadlinePrinterNames.SelectedItem != null) {
                var comboBox = comboBoxWithHeadlinePrinterNames;
                printDocument.PrinterSettings.PrinterName = comboBox.SelectedItem.ToString();
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 印刷プロパティ設定ボタンがクリックされた場合の処理です。
        /// </summary>
        /// <param name="sender">
        /// プロパティ設定ボタンのインスタンス。
        /// </param>
        /// <param name="e">
        /// ボタンが押された際のイベントを格納するインスタンス。
        /// </param>
        private void flatButtonProperty_Click(System.Object sender, System.EventArgs e) {
            // Does nothing when the owner form has not been assigned.
            if (ShadingForm != null) {
                ShadingForm.SetPrinterProperty(this, printDocument);
            }
        }


        /// <summary>
        /// 印刷解像度用トラックバーが操作された場合の処理です。
        /// </summary>
        /// <param name="sender">
        /// トラックバーのインスタンス。
        /// </param>
        /// <param name="e">
        /// トラックバー操作時のイベントを格納するインスタンス。
        /// </param>
        private void RatioTrackBar_ValueChanged(System.Object sender, System.EventArgs e) {
            uint resolution = GetResolution();
            resolutionLabel.Text = resolution.ToString();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 印刷設定ダイアログが閉じられた際の処理です。
        /// </summary>
        /// <param name="sender">
        /// 印刷ダイアログのインスタンス。
        /// </param>
        /// <param name="e">
        /// 印刷ダイアログが終了された際のイベントを格納するインスタンス。
        /// </param>
        private void ShadingPrintDialog_FormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e) {
            // Only OK persists the ratio; cancelling keeps the stored value, although any printer
            // picked in the list has already been written to the document.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK) {
                UpdateParameters();
            }
        }


        /// <summary>
        /// 使用されているリソースをすべて解放します。
        /// </summary>
        /// <param name="disposing">
        /// マネージ リソースを解放するか否か。
        /// </param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            // base.Dispose(true) runs in the finally even if disposing the components throws, and
            // the return stops the trailing call from disposing the base a second time.
            if (disposing) {
                        try {
                            DisposeComponents();
                            return;
                        } finally {
                            base.Dispose(true);
                        }
            }

            base.Dispose(disposing);
        }
    }
}
