namespace ValleLia.Commands.General {
    partial class PolylineEditPanel {

        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolylineEditPanel));
            this.radioButtonPointAdd = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonPointMove = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonPointDelete = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonLineMove = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonCombi = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonDivide = new ValleLia.Forms.Controls.FlatRadioButton();
            this.SuspendLayout();
            // 
            // radioButtonPointAdd
            // 
            resources.ApplyResources(this.radioButtonPointAdd, "radioButtonPointAdd");
            this.radioButtonPointAdd.ButtonImageKey = "Cmd.General.PolylineEdit.PointAdd";
            this.radioButtonPointAdd.LargeImage = true;
            this.radioButtonPointAdd.Name = "radioButtonPointAdd";
            this.radioButtonPointAdd.ShowImage = true;
            this.radioButtonPointAdd.TabStop = true;
            this.radioButtonPointAdd.Vertical = true;
            this.radioButtonPointAdd.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonPointMove
            // 
            resources.ApplyResources(this.radioButtonPointMove, "radioButtonPointMove");
            this.radioButtonPointMove.ButtonImageKey = "Cmd.General.PolylineEdit.PointMove";
            this.radioButtonPointMove.LargeImage = true;
            this.radioButtonPointMove.Name = "radioButtonPointMove";
            this.radioButtonPointMove.ShowImage = true;
            this.radioButtonPointMove.TabStop = true;
            this.radioButtonPointMove.Vertical = true;
            this.radioButtonPointMove.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonPointDelete
            // 
            resources.ApplyResources(this.radioButtonPointDelete, "radioButtonPointDelete");
            this.radioButtonPointDelete.ButtonImageKey = "Cmd.General.PolylineEdit.PointDelete";
            this.radioButtonPointDelete.LargeImage = true;
            this.radioButtonPointDelete.Name = "radioButtonPointDelete";
            this.radioButtonPointDelete.ShowImage = true;
            this.radioButtonPointDelete.TabStop = true;
            this.radioButtonPointDelete.Vertical = true;
            this.radioButtonPointDelete.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonLineMove
            // 
            resources.ApplyResources(this.radioButtonLineMove, "radioButtonLineMove");
            this.radioButtonLineMove.ButtonImageKey = "Cmd.General.PolylineEdit.LineMove";
            this.radioButtonLineMove.Checked = true;
            this.radioButtonLineMove.LargeImage = true;
            this.radioButtonLineMove.Name = "radioButtonLineMove";
            this.radioButtonLineMove.ShowImage = true;
            this.radioButtonLineMove.TabStop = true;
            this.radioButtonLineMove.Vertical = true;
            this.radioButtonLineMove.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonCombi
            // 
            resources.ApplyResources(this.radioButtonCombi, "radioButtonCombi");
            this.radioButtonCombi.ButtonImageKey = "Cmd.General.PolylineEdit.Combination";
            this.radioButtonCombi.LargeImage = true;
            this.radioButtonCombi.Name = "radioButtonCombi";
            this.radioButtonCombi.ShowImage = true;
            this.radioButtonCombi.TabStop = true;
            this.radioButtonCombi.Vertical = true;
            this.radioButtonCombi.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonDivide
            // 
            resources.ApplyResources(this.radioButtonDivide, "radioButtonDivide");
            this.radioButtonDivide.ButtonImageKey = "Cmd.General.PolylineEdit.Division";
            this.radioButtonDivide.LargeImage = true;
            this.radioButtonDivide.Name = "radioButtonDivide";
            this.radioButtonDivide.ShowImage = true;
            this.radioButtonDivide.TabStop = true;
            this.radioButtonDivide.Vertical = true;
            this.radioButtonDivide.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // PolylineEditPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonCombi);
            this.Controls.Add(this.radioButtonDivide);
            this.Controls.Add(this.radioButtonPointAdd);
            this.Controls.Add(this.radioButtonPointMove);
            this.Controls.Add(this.radioButtonPointDelete);
            this.Controls.Add(this.radioButtonLineMove);
            this.Name = "PolylineEditPanel";
            this.ResumeLayout(false);

        }

        private Forms.Controls.FlatRadioButton radioButtonPointAdd;
        private Forms.Controls.FlatRadioButton radioButtonPointMove;
        private Forms.Controls.FlatRadioButton radioButtonPointDelete;
        private Forms.Controls.FlatRadioButton radioButtonLineMove;
        private Forms.Controls.FlatRadioButton radioButtonCombi;
        private Forms.Controls.FlatRadioButton radioButtonDivide;
    }
}
