/*
 * A dialog that collects a floor and an area name for a smoke exhaust area, and on OK rejects an
 * empty name or one already used on the chosen floor. The constructor indexes the existing area
 * names by their base floor and fills the floor drop-down. Callers then set the floor and name
 * through the properties. They call SetEditMode when editing an existing area, or
 * SetDefaultAreaName to propose a free name, and may place the form under a cell with CalcBounds.
 * The FormClosing handler checks the name against the same per-floor index.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;

using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// SmokeExhaustAreaSettingAreaAddDialog の概要の説明です。
    /// </summary>
    public class SmokeExhaustAreaSettingAreaAddDialog : System.Windows.Forms.Form
    {
        private ValleLia.Forms.Controls.ValueBox floorNameValueBox;
        private ValleLia.Forms.Controls.ValueBox nameValueBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Maps a base floor name to the area names already taken on that floor, so names collide
        /// only within one floor.
        /// </summary>
        Dictionary<string, StringCollection> usedNames;
        Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting;

        public SmokeExhaustAreaSettingAreaAddDialog(Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting, FloorHeightSetting floorHeightSetting, bool isFixedControl)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            //フォントの調整
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Set after InitializeComponent, which assigns None, so this later assignment is the
            // one that takes effect.
            FormBorderStyle = FormBorderStyle.FixedDialog;

            this.smokeExhaustAreaSetting = smokeExhaustAreaSetting;

            usedNames = new Dictionary<string, StringCollection>();

            // Groups each existing area under its BaseFloorName, creating that floor's collection
            // when its first area is met.
            foreach (SmokeExhaustArea area in smokeExhaustAreaSetting)
            {
                StringCollection collection = null;
                if (usedNames.TryGetValue(area.BaseFloorName, out collection) == false)
                {
                    collection = new StringCollection();
                    usedNames[area.BaseFloorName] = collection;
                }

                collection.Add(area.Name);
            }

            foreach (FloorHeightSetting.FloorData floorData in floorHeightSetting)
            {
                floorNameValueBox.Items.Add(floorData);
            }
            
            // With no floors the drop-down keeps no selection, and SelectedBaseFloorName then
            // returns an empty string.
            if(floorNameValueBox.Items.Count > 0){
                floorNameValueBox.SelectedIndex = 0;
            }
            if(isFixedControl){
                floorNameValueBox.Enabled = false;
            }
        }

        public string SelectedBaseFloorName
        {
            get
            {
                FloorHeightSetting.FloorData floorData = floorNameValueBox.SelectedItem as FloorHeightSetting.FloorData;

                // No selected item, or one that is not a FloorData, yields an empty string rather
                // than null.
                if (floorData == null)
                {
                    return "";
                }
                else
                {
                    return floorData.Name;
                }
            }
            set
            {
                // Linear search by floor name; the cast relies on every item being a FloorData,
                // which is all the constructor adds.
                for (int i = 0; i < floorNameValueBox.Items.Count; ++i)
                {
                    if (((FloorHeightSetting.FloorData)floorNameValueBox.Items[i]).Name == value)
                    {
                        floorNameValueBox.SelectedIndex = i;
                        return;
                    }
                }

                // An unknown name clears the selection instead of keeping the previous floor.
                floorNameValueBox.SelectedIndex = -1;
            }
        }

        public string AreaName
        {
            get { return nameValueBox.Value; }
            set { nameValueBox.Value = value; }
        }

        /// <summary>
        /// For editing an existing area, this removes the area's current name from the selected
        /// floor's taken names, so confirming without renaming passes the duplicate check. Set
        /// SelectedBaseFloorName and AreaName before calling it.
        /// </summary>
        public void SetEditMode()
        {
            StringCollection collection = null;

            if (usedNames.TryGetValue(SelectedBaseFloorName, out collection))
            {
                if (collection.Contains(AreaName))
                {
                    collection.Remove(AreaName);
                }
            }
        }

        /// <summary>
        /// Sets AreaName to newName, then appends a counter starting at 2 until the name is free on
        /// the selected floor, so select the floor first. Example: with "Area" and "Area (2)"
        /// taken, the result is "Area (3)". If the floor has no entry, newName is kept.
        /// </summary>
        public void SetDefaultAreaName(string newName)
        {
            AreaName = newName;

            StringCollection nameCollection = null;

            if (usedNames.TryGetValue(SelectedBaseFloorName, out nameCollection))
            {
                int i = 2;

                while (nameCollection.Contains(AreaName))
                {
                    AreaName = newName + " (" + i + ")";
                    i++;
                }
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The finally block makes base.Dispose run even if disposing the components throws.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaSettingAreaAddDialog));
            this.floorNameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // floorNameValueBox
            // 
            resources.ApplyResources(this.floorNameValueBox, "floorNameValueBox");
            this.floorNameValueBox.Name = "floorNameValueBox";
            this.floorNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // nameValueBox
            // 
            resources.ApplyResources(this.nameValueBox, "nameValueBox");
            this.nameValueBox.Name = "nameValueBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SmokeExhaustAreaSettingAreaAddDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.nameValueBox);
            this.Controls.Add(this.floorNameValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaSettingAreaAddDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmokeExhaustAreaSettingAreaEditDialog_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 指定したサイズのドロップダウンの矩形を返す
        /// </summary>
        /// <param name="cellBounds">親の矩形</param>
        /// <param name="size">ドロップダウンのサイズ</param>
        public void CalcBounds(Rectangle cellBounds, Size size)
        {
            // A Manual start position makes the form keep the location assigned through Bounds
            // when shown.
            StartPosition = FormStartPosition.Manual;
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            Bounds = bounds;
        }

        /// <summary>
        /// Keeps the form's current size but widens it to at least the cell width. For example, a
        /// 200-wide form under a 300-wide cell becomes 300 wide, with the height unchanged.
        /// </summary>
        public void CalcBounds(Rectangle cellBounds)
        {
            StartPosition = FormStartPosition.Manual;
            Size size = Size;
            if (size.Width < cellBounds.Width)
            {
                size.Width = cellBounds.Width;
            }
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
            Bounds = bounds;
        }

        #region Input Validation

        /// <summary>
        /// Checks only an OK result; setting e.Cancel keeps the dialog open for correction. The
        /// empty check comes first, then the duplicate check against the selected floor's names. A
        /// floor with no existing areas accepts any non-empty name.
        /// </summary>
        private void SmokeExhaustAreaSettingAreaEditDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (string.IsNullOrEmpty(AreaName))
                {
                    ValleLia.Application.MessageBox.ShowError("Please input area name", Text);
                    e.Cancel = true;
                    return;
                }

                StringCollection collection = null;

                if (usedNames.TryGetValue(SelectedBaseFloorName, out collection))
                {
                    if (collection.Contains(AreaName))
                    {
                        ValleLia.Application.MessageBox.ShowError("An area with the same name already exists.", Text);
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }
        #endregion 
    }
}
#pragma warning restore 1591
