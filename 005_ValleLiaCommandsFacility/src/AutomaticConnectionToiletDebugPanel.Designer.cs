#pragma warning disable 1591

namespace ValleLia.Commands.Facility
{
    partial class AutomaticConnectionToiletDebugPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionToiletDebugPanel));
            this.tolerateEquipmentAngleValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.connectToTrunkRouteCheckBox = new System.Windows.Forms.CheckBox();
            this.createGroupingRectangleCheckBox = new System.Windows.Forms.CheckBox();
            this.createTrackersForOnlyOneEquipmentCheckBox = new System.Windows.Forms.CheckBox();
            this.adjustToMetalFittingDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // tolerateEquipmentAngleValueBox
            // 
            resources.ApplyResources(this.tolerateEquipmentAngleValueBox, "tolerateEquipmentAngleValueBox");
            this.tolerateEquipmentAngleValueBox.Name = "tolerateEquipmentAngleValueBox";
            this.tolerateEquipmentAngleValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.tolerateEquipmentAngleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.tolerateEquipmentAngleValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
            // 
            // connectToTrunkRouteCheckBox
            // 
            resources.ApplyResources(this.connectToTrunkRouteCheckBox, "connectToTrunkRouteCheckBox");
            this.connectToTrunkRouteCheckBox.Name = "connectToTrunkRouteCheckBox";
            this.connectToTrunkRouteCheckBox.UseVisualStyleBackColor = true;
            this.connectToTrunkRouteCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // createGroupingRectangleCheckBox
            // 
            resources.ApplyResources(this.createGroupingRectangleCheckBox, "createGroupingRectangleCheckBox");
            this.createGroupingRectangleCheckBox.Name = "createGroupingRectangleCheckBox";
            this.createGroupingRectangleCheckBox.UseVisualStyleBackColor = true;
            this.createGroupingRectangleCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // createTrackersForOnlyOneEquipmentCheckBox
            // 
            resources.ApplyResources(this.createTrackersForOnlyOneEquipmentCheckBox, "createTrackersForOnlyOneEquipmentCheckBox");
            this.createTrackersForOnlyOneEquipmentCheckBox.Name = "createTrackersForOnlyOneEquipmentCheckBox";
            this.createTrackersForOnlyOneEquipmentCheckBox.UseVisualStyleBackColor = true;
            this.createTrackersForOnlyOneEquipmentCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
            // 
            // adjustToMetalFittingDistanceValueBox
            // 
            resources.ApplyResources(this.adjustToMetalFittingDistanceValueBox, "adjustToMetalFittingDistanceValueBox");
            this.adjustToMetalFittingDistanceValueBox.Name = "adjustToMetalFittingDistanceValueBox";
            this.adjustToMetalFittingDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.adjustToMetalFittingDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.adjustToMetalFittingDistanceValueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
            // 
            // AutomaticConnectionToiletDebugPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.adjustToMetalFittingDistanceValueBox);
            this.Controls.Add(this.createTrackersForOnlyOneEquipmentCheckBox);
            this.Controls.Add(this.createGroupingRectangleCheckBox);
            this.Controls.Add(this.connectToTrunkRouteCheckBox);
            this.Controls.Add(this.tolerateEquipmentAngleValueBox);
            this.Name = "AutomaticConnectionToiletDebugPanel";
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox tolerateEquipmentAngleValueBox;
        private System.Windows.Forms.CheckBox connectToTrunkRouteCheckBox;
        private System.Windows.Forms.CheckBox createGroupingRectangleCheckBox;
        private System.Windows.Forms.CheckBox createTrackersForOnlyOneEquipmentCheckBox;
        private ValleLia.Forms.Controls.ValueBox adjustToMetalFittingDistanceValueBox;
    }
}
#pragma warning restore 1591
