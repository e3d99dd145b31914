namespace ValleLia.Commands.Common
{
    partial class ModifyPieceMoveContextPanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true。それ以外の場合は false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.RadioButton radioButtonCurrentViewOnly;
        private System.Windows.Forms.RadioButton radioButtonAllViews;
        private System.Windows.Forms.CheckBox moveAllCheckBox;
    }
}
