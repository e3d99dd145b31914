using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    partial class MeasureCreatePanelStyleWholeDropDown
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components is object)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelStyleWholeDropDown));
            textBoxParallelOffset = new Forms.Controls.ValueBox();
            SuspendLayout();
            // 
            // textBoxParallelOffset
            // 
            resources.ApplyResources(textBoxParallelOffset, "textBoxParallelOffset");
            textBoxParallelOffset.Name = "textBoxParallelOffset";
            textBoxParallelOffset.ValueType = Forms.Controls.ValueType.Length;
            // 
            // MeasureCreatePanelStyleWholeDropDown
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(textBoxParallelOffset);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MeasureCreatePanelStyleWholeDropDown";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        #endregion

        private Forms.Controls.ValueBox textBoxParallelOffset;

        public double ParallelOffset
        {
            get
            {
                return textBoxParallelOffset.ValueDouble;
            }
            set
            {
                textBoxParallelOffset.ValueDouble = value;
            }
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // ドロップダウン処理
            FormManager.AddDropDown(this);
        }
        protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // 検知処理終了
            FormManager.Remove(this);
        }

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // リターンかエスケープで閉じる
            switch (keyData)
            {
                case System.Windows.Forms.Keys.Return:
                case System.Windows.Forms.Keys.Escape:
                    {
                        Close();
                        return true;
                    }
                default:
                    break;
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
