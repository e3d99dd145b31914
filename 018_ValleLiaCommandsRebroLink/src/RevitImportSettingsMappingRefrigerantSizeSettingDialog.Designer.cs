using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.RebroLink
{
    public class RevitImportSettingsMappingRefrigerantSizeSettingDialog : Form
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RevitImportSettingsMappingRefrigerantSizeSettingDialog));
            this.editButton = new ValleLia.Forms.Controls.FlatButton();
            this.delButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new ValleLia.Forms.Controls.FlatButton();
            this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.editButton.ButtonClick += new System.EventHandler(this.editButton_ButtonClick);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.FlatStyle = false;
            this.delButton.Name = "delButton";
            this.delButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.delButton.ButtonClick += new System.EventHandler(this.delButton_ButtonClick);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addButton.ButtonClick += new System.EventHandler(this.addButton_ButtonClick);
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.ButtonImageKey = "ArrowUp";
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.ShowImage = true;
            this.buttonUp.ShowText = false;
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.ButtonImageKey = "ArrowDown";
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.ShowImage = true;
            this.buttonDown.ShowText = false;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[0];
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.buttonDown;
            this.dataGridView.RowsUpButton = this.buttonUp;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.DoubleClick += new System.EventHandler(this.dataGridView_DoubleClick);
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
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 96.70049F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 70F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 96.70049F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // RevitImportSettingsMappingRefrigerantSizeSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.delButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.dataGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsMappingRefrigerantSizeSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RevitImportSettingsMappingRefrigerantSizeSettingDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private global::ValleLia.Forms.Controls.FlatButton editButton;

        private global::ValleLia.Forms.Controls.FlatButton delButton;

        private global::ValleLia.Forms.Controls.FlatButton addButton;

        private global::ValleLia.Forms.Controls.FlatButton buttonUp;

        private global::ValleLia.Forms.Controls.FlatButton buttonDown;

        private global::ValleLia.Forms.Controls.DataGridView dataGridView;

        private global::System.Windows.Forms.Button cancelButton;

        private global::System.Windows.Forms.Button okButton;

        private global::System.Windows.Forms.DataGridViewTextBoxColumn Column1;

        private global::System.Windows.Forms.DataGridViewTextBoxColumn Column2;

        private global::System.Windows.Forms.DataGridViewTextBoxColumn Column3;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(global::System.Boolean disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeManagedResources();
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

        private void DisposeManagedResources()
        {
            if ((this.components != null))
            {
                this.components.Dispose();
            }

            System.GC.KeepAlive(this);
        }

        #region フィールド

        /// <summary>
        /// 配管サイズ設定種類
        /// </summary>
        private Tools.RefrigerantSizeSetting.SizeViewTypeFlags sizeViewTypeFlags;

        /// <summary>
        /// RevitMEP配管要素パラメーターディクショナリー
        /// </summary>
        private Dictionary<string, List<string>> mepPipeElementParametersDic;

        #endregion

        #region コンストラクター

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="refrigerantSizeMapping">冷媒サイズマッピング</param>
        /// <param name="mepPipeElementParametersDic">RevitMEP配管要素パラメーターディクショナリー</param>
        /// <param name="sizeViewTypeFlags">配管サイズ設定</param>
        public RevitImportSettingsMappingRefrigerantSizeSettingDialog(RevitMEPRefrigerantSizeMapping refrigerantSizeMapping,
            Dictionary<string, List<string>> mepPipeElementParametersDic, Tools.RefrigerantSizeSetting.SizeViewTypeFlags sizeViewTypeFlags)
        {
            var isOk = false;
            try
            {
                //初期化
                InitializeComponent();

                //最小
                var minSize = this.Size;
                this.MinimumSize = minSize;

                //最大
                var maxSize = new Size(Application.DpiHelper.ToDevice(1280), Application.DpiHelper.ToDevice(1280));
                this.MaximumSize = maxSize;

                //フォント初期化
                Application.DpiHelper.SetupDefaultFont(this);

                //タイトル設定
                this.Text = "冷媒サイズの設定";

                //配管サイズ設定種類
                this.sizeViewTypeFlags = sizeViewTypeFlags;

                //パラメーター
                this.mepPipeElementParametersDic = mepPipeElementParametersDic;

                //パラメーター読込
                this.AcquireParameters();

                //冷媒サイズマッピング設定
                this.SetDataGridView(refrigerantSizeMapping, this.sizeViewTypeFlags);

                isOk = true;
            }
            finally
            {
                if (!isOk)
                {
                    base.Dispose(true);
                }
            }
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 冷媒サイズマッピングを取得します
        /// </summary>
        /// <returns>冷媒サイズマッピング</returns>
        public RevitMEPRefrigerantSizeMapping GetRefrigerantSizeMapping()
        {
            var refrigerantSizeMapping = new RevitMEPRefrigerantSizeMapping();

            for (var i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                var key = new RevitMEPRefrigerantSizeKey(this.dataGridView.Rows[i].Cells[0].Value.ToString(),
                                                         this.dataGridView.Rows[i].Cells[1].Value.ToString());
                if (refrigerantSizeMapping.ContainsRefrigerantSizeMapping(key)) continue;
                refrigerantSizeMapping.Add(new System.Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue>(key, (RevitMEPRefrigerantSizeValue) this.dataGridView.Rows[i].Tag));
            }
            
            return refrigerantSizeMapping;
        }

        #endregion

        #region プライベートメソッド


        /// <summary>
        /// パラメーター読込
        /// </summary>
        private void AcquireParameters()
        {
            foreach (DataGridViewColumn dataGridViewColumn in this.dataGridView.Columns)
            {
                var key = $"Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DataGridViewColumn{dataGridViewColumn.Index}";
                dataGridViewColumn.Width = Application.Parameters.GetDots(key, dataGridViewColumn.Width, false);
            }

            var key1 = "Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DialogWidth";
            this.Width = Application.Parameters.GetDots(key1, this.Width, false);

            var key2 = "Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DialogHeight";
            this.Height = Application.Parameters.GetDots(key2, this.Height, false);
        }
        
        /// <summary>
        /// パラメーター書込
        /// </summary>
        private void UpdateParameters()
        {
            foreach (DataGridViewColumn dataGridViewColumn in this.dataGridView.Columns)
            {
                var key = $"Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DataGridViewColumn{dataGridViewColumn.Index}";
                Application.Parameters.SetDots(key, dataGridViewColumn.Width);
            }

            var key1 = "Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DialogWidth";
            Application.Parameters.SetDots(key1, this.Width);

            var key2 = "Cmd.RebroLink.RevitImportSettingsMappingRefrigerantSizeSettingDialog.DialogHeight";
            Application.Parameters.SetDots(key2, this.Height);
        }

        /// <summary>
        /// 冷媒サイズマッピング設定
        /// </summary>
        /// <param name="refrigerantSizeMapping">冷媒サイズマッピング</param>
        /// <param name="sizeViewTypeFlags">配管サイズ設定</param>
        private void SetDataGridView(RevitMEPRefrigerantSizeMapping refrigerantSizeMapping, Tools.RefrigerantSizeSetting.SizeViewTypeFlags sizeViewTypeFlags)
        {
            //値が空なら、終了
            if (refrigerantSizeMapping.Count == 0) return;
                  
            //明細を表示する
            foreach (System.Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> keyValue in refrigerantSizeMapping)
            {
                var rowIndex = this.dataGridView.Rows.Add();
                this.dataGridView.Rows[rowIndex].Tag = keyValue.Item2;
                this.dataGridView.Rows[rowIndex].Cells[0].Value = keyValue.Item1.ParamName;
                this.dataGridView.Rows[rowIndex].Cells[1].Value = keyValue.Item1.ParamValue;

                //寸法＆２or３管種類
                if (keyValue.Item2 is RefrigerantPairSizeValue refrigerantPairSizeValue)
                {
                    //２管式
                    if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                    {
                        var liquidSize = refrigerantPairSizeValue.LiquidSize;
                        var gasSize = refrigerantPairSizeValue.GasSize;
                        this.dataGridView.Rows[rowIndex].Cells[2].Value = $"{gasSize}Φ×{liquidSize}Φ";
                    }
                    else
                    {
                        //非同伴式2管式							
                        var liquidSize = refrigerantPairSizeValue.LiquidSize;
                        var gasSize = refrigerantPairSizeValue.GasSize;
                        this.dataGridView.Rows[rowIndex].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ";
                    }
                }
                else
                {
                    //３管式
                    var refrigerantTripleSizeValue = keyValue.Item2 as RefrigerantTripleSizeValue;
                    if (refrigerantTripleSizeValue == null) continue;
					
                    if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                    {
                        var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                        var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                        var gasSize = refrigerantTripleSizeValue.GasSize;
                        this.dataGridView.Rows[rowIndex].Cells[2].Value = $"{gasSize}Φ×{gasSize2}Φ×{liquidSize}Φ";
                    }
                    else
                    {
                        var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                        var gasSize = refrigerantTripleSizeValue.GasSize;
                        var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                        this.dataGridView.Rows[rowIndex].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ×{gasSize2}Φ";
                    }
                }
            }
            
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 編集ダイアログを開く
        /// </summary>
        /// <param name="isAdd">追加モードの場合はtrue</param>
        private void EditSizeParameter(bool isAdd)
        {
            var dialog = new RevitImportSettingsMappingRefrigerantSizeSettingAddDialog(this.mepPipeElementParametersDic, this.sizeViewTypeFlags);

            //編集の場合は、データを引き渡しておく
            if (isAdd)
            {
                if (this.dataGridView.SelectedRows.Count > 0)
                {
                    //使用済みのコードをまとめたリスト
                    var usedKeys = new List<System.Tuple<string, string>>();
                    for (var i = 0; i < this.dataGridView.Rows.Count; i++)
                    {
                        usedKeys.Add(new System.Tuple<string, string>(this.dataGridView.Rows[i].Cells[0].Value.ToString(), this.dataGridView.Rows[i].Cells[1].Value.ToString()));
                    }

                    dialog.UsedKeys = usedKeys;
                    dialog.ParamName = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[0].Value.ToString();
                    dialog.ParamValue = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[1].Value.ToString();
                }
            }
            else
            {
                //使用済みのコードをまとめたリスト
                var usedKeys = new List<System.Tuple<string, string>>();

                //自分自身のindex=MAXは、管記号で空対象になるため
                var myIndex = -1;
                if (this.dataGridView.SelectedRows[0] != null)
                {
                    myIndex = this.dataGridView.SelectedRows[0].Index;
                }

                for (var i = 0; i < this.dataGridView.Rows.Count; i++)
                {
                    //自分自身は除外
                    if (i != myIndex)
                    {
                        usedKeys.Add(new System.Tuple<string, string>(this.dataGridView.Rows[i].Cells[0].Value.ToString(), this.dataGridView.Rows[i].Cells[1].Value.ToString()));
                    }
                }

                dialog.UsedKeys = usedKeys;
                dialog.ParamName = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[0].Value.ToString();
                dialog.ParamValue = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[1].Value.ToString();
                dialog.IsPair = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Tag is RefrigerantPairSizeValue;
                dialog.SizeValue = this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Tag as RevitMEPRefrigerantSizeValue;
            }
            
            //編集ダイアログ
            if (Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK) return;

            //追加
            if (isAdd)
            {
                //データ未設定状態なら追加
                if (this.dataGridView.Rows.Count == 0)
                {
                    var index = this.dataGridView.Rows.Add();
                    this.dataGridView.Rows[index].Cells[0].Value = dialog.ParamName;
                    this.dataGridView.Rows[index].Cells[1].Value = dialog.ParamValue;
                    
                    if (dialog.IsPair)
                    {
                        //寸法設定
                        if (!(dialog.SizeValue is RefrigerantPairSizeValue refrigerantPairSizeValue))
                        {
                            System.GC.KeepAlive(this);
                            return;
                        }
                        //２管式
                        if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                        {
                            var liquidSize = refrigerantPairSizeValue.LiquidSize;
                            var gasSize = refrigerantPairSizeValue.GasSize;
                            this.dataGridView.Rows[index].Cells[2].Value = $"{gasSize}Φ×{liquidSize}Φ";
                        }
                        else
                        {
                            //非同伴式2管式								
                            var liquidSize = refrigerantPairSizeValue.LiquidSize;
                            var gasSize = refrigerantPairSizeValue.GasSize;
                            this.dataGridView.Rows[index].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ";
                        }
                    }
                    else
                    {
                        //寸法設定							
                        if (!(dialog.SizeValue is RefrigerantTripleSizeValue refrigerantTripleSizeValue))
                        {
                            System.GC.KeepAlive(this);
                            return;
                        }
                        if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                        {
                            var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                            var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                            var gasSize = refrigerantTripleSizeValue.GasSize;
                            this.dataGridView.Rows[index].Cells[2].Value = $"{gasSize}Φ×{gasSize2}Φ×{liquidSize}Φ";                                    
                        }
                        else
                        {
                            var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                            var gasSize = refrigerantTripleSizeValue.GasSize;
                            var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                            this.dataGridView.Rows[index].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ×{gasSize2}Φ";
                        }
                    }

                    this.dataGridView.Rows[index].Tag = dialog.SizeValue;
                }
                else
                {
                    //指定位置挿入
                    int target;
                    if (this.dataGridView.SelectedRows.Count > 0)
                    {
                        target = this.dataGridView.SelectedRows[0].Index + 1;
                    }
                    else
                    {

                        target = 0;
                    }

                    if (dialog.IsPair)
                    {
                        //二管式
                        if (!(dialog.SizeValue is RefrigerantPairSizeValue refrigerantPairSizeValue))
                        {
                            System.GC.KeepAlive(this);
                            return;
                        }
                        if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                        {
                            var sizeStr = "";
                            var liquidSize = refrigerantPairSizeValue.LiquidSize;
                            var gasSize = refrigerantPairSizeValue.GasSize;
                            sizeStr = $"{gasSize}Φ×{liquidSize}Φ";
                            this.dataGridView.Rows.Insert(target, new object[] {dialog.ParamName, dialog.ParamValue, sizeStr});
                        }
                        else
                        {
                            var sizeStr = "";
                            var liquidSize = refrigerantPairSizeValue.LiquidSize;
                            var gasSize = refrigerantPairSizeValue.GasSize;
                            sizeStr = $"{liquidSize}Φ×{gasSize}Φ";
                            this.dataGridView.Rows.Insert(target, new object[] {dialog.ParamName, dialog.ParamValue, sizeStr});
                        }
                    }
                    else
                    {
                        //３管式
                        if (!(dialog.SizeValue is RefrigerantTripleSizeValue refrigerantTripleSizeValue))
                        {
                            System.GC.KeepAlive(this);
                            return;
                        }
                        if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                        {
                            var sizeStr = "";
                            var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                            var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                            var gasSize = refrigerantTripleSizeValue.GasSize;
                            sizeStr = $"{gasSize}Φ×{gasSize2}Φ×{liquidSize}Φ";
                            this.dataGridView.Rows.Insert(target, new object[] {dialog.ParamName, dialog.ParamValue, sizeStr});
                        }
                        else
                        {
                            var sizeStr = "";
                            var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                            var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                            var gasSize = refrigerantTripleSizeValue.GasSize;
                            sizeStr = $"{liquidSize}Φ×{gasSize}Φ×{gasSize2}Φ";
                            this.dataGridView.Rows.Insert(target, new object[] {dialog.ParamName, dialog.ParamValue, sizeStr});
                        }
                    }

                    this.dataGridView.Rows[target].Tag = dialog.SizeValue;

                    this.dataGridView.Rows[target].Selected = true;
                }
            }
            else
            {
                //編集
                //データ再設定
                this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Tag = dialog.SizeValue;
                this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[0].Value = dialog.ParamName;
                this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[1].Value = dialog.ParamValue;

                if (dialog.IsPair)
                {
                    //寸法設定
                    if (!(dialog.SizeValue is RefrigerantPairSizeValue refrigerantPairSizeValue))
                    {
                        System.GC.KeepAlive(this);
                        return;
                    }
                    //２管式
                    if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                    {
                        var liquidSize = refrigerantPairSizeValue.LiquidSize;
                        var gasSize = refrigerantPairSizeValue.GasSize;
                        this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[2].Value = $"{gasSize}Φ×{liquidSize}Φ";
                    }
                    else
                    {
                        //非同伴式2管式
                        var liquidSize = refrigerantPairSizeValue.LiquidSize;
                        var gasSize = refrigerantPairSizeValue.GasSize;
                        this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ";
                    }
                }
                else
                {
                    //寸法設定
                    if (!(dialog.SizeValue is RefrigerantTripleSizeValue refrigerantTripleSizeValue))
                    {
                        System.GC.KeepAlive(this);
                        return;
                    }
                    if (sizeViewTypeFlags == Tools.RefrigerantSizeSetting.SizeViewTypeFlags.LiquidPipeGasPipe)
                    {
                        var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                        var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                        var gasSize = refrigerantTripleSizeValue.GasSize;
                        this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[2].Value = $"{gasSize}Φ×{gasSize2}Φ×{liquidSize}Φ";
                    }
                    else
                    {
                        var gasSize2 = refrigerantTripleSizeValue.GasSize2;
                        var gasSize = refrigerantTripleSizeValue.GasSize;
                        var liquidSize = refrigerantTripleSizeValue.LiquidSize;
                        this.dataGridView.Rows[this.dataGridView.SelectedRows[0].Index].Cells[2].Value = $"{liquidSize}Φ×{gasSize}Φ×{gasSize2}Φ";
                    }
                }
            }
            
            System.GC.KeepAlive(this);
        }

        #endregion
        #region イベントハンドラー

        /// <summary>
        /// 追加ボタン押下時処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントパラメータ</param>
        private void addButton_ButtonClick(object sender, EventArgs e)
        {
            EditSizeParameter(true);
        }
        
        /// <summary>
        /// 編集ボタン押下時処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントパラメータ</param>
        private void editButton_ButtonClick(object sender, EventArgs e)
        {
            if (this.dataGridView.SelectedRows.Count == 0)
            {
                System.GC.KeepAlive(this);
                return;
            }
            
            EditSizeParameter(false);
        }

        /// <summary>
        /// 削除ボタン押下時処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントパラメータ</param>
        private void delButton_ButtonClick(object sender, EventArgs e)
        {
            //初回選択時の解除処置
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                this.dataGridView.Rows.RemoveAt(this.dataGridView.SelectedRows[0].Index);
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// フォーム閉じた後処理
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">イベントパラメータ</param>
        private void RevitImportSettingsMappingRefrigerantSizeSettingDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            //パラメーター保存
            this.UpdateParameters();
        }

      /// <summary>
      /// 一覧ダブルクリック時
      /// </summary>
      /// <param name="sender">イベント送信者</param>
      /// <param name="e">イベントパラメータ</param>
      private void dataGridView_DoubleClick(object sender, EventArgs e)
        {
            //選択からの編集
            if (this.dataGridView.SelectedRows.Count == 0)
            {
                System.GC.KeepAlive(this);
                return;
            }

            //編集
            this.EditSizeParameter(false);
        }



        #endregion

    }
}
