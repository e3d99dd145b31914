namespace ValleLia.Commands.General
{
    partial class PartsSearchPointCreatePanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchPointCreatePanel));
            checkBoxBasePoint = new System.Windows.Forms.CheckBox();
            checkBoxAutoCreate = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // checkBoxBasePoint
            // 
            resources.ApplyResources(checkBoxBasePoint, "checkBoxBasePoint");
            checkBoxBasePoint.Name = "checkBoxBasePoint";
            checkBoxBasePoint.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoCreate
            // 
            resources.ApplyResources(checkBoxAutoCreate, "checkBoxAutoCreate");
            checkBoxAutoCreate.Checked = true;
            checkBoxAutoCreate.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAutoCreate.Name = "checkBoxAutoCreate";
            checkBoxAutoCreate.UseVisualStyleBackColor = true;
            checkBoxAutoCreate.CheckedChanged += new System.EventHandler(checkBoxAutoCreate_CheckedChanged);
            // 
            // PartsSearchPointCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(checkBoxAutoCreate);
            Controls.Add(checkBoxBasePoint);
            Name = "PartsSearchPointCreatePanel";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxBasePoint;
        private System.Windows.Forms.CheckBox checkBoxAutoCreate;
    }
}
