/*
 * Lets the user pick two floors and two heights, and offers a viewport-bar button and an
 * update-image button, in one of two roles. Unlinked, an instance raises HeightChanged and the two
 * click events itself. Once InitContextPanel links it to another instance, it takes that
 * instance's current values, pushes each later edit into the other instance's matching control,
 * and passes button clicks to the other instance's events before closing its own parent form. The
 * skipEvent flag stops SetHeight's updates from code from reaching the change handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public class InfiPointsImageCreateHeightPanel : UserControl, ICommandChildPanel
    {
        private FlatButton viewportBarButton;
        private ValueBox height2TextBox;
        private ValueBox height1TextBox;
        private FlatComboBox floor2FlatComboBox;
        private FlatComboBox floor1FlatComboBox;
        private FlatButton updateImageButton;
        private System.ComponentModel.Container components;

        #region フィールド

        /// <summary>
        /// Null until InitContextPanel runs; once set, every change and click handler forwards to
        /// that panel instead of raising this instance's events.
        /// </summary>
        private InfiPointsImageCreateHeightPanel ribbonPanel;

        /// <summary>
        /// True only while SetHeight writes the four controls; all four change handlers return at
        /// once while it is set.
        /// </summary>
        private bool skipEvent;

        #endregion

        #region イベント

        // HeightChangedイベント
        public event EventHandler HeightChanged;
        /// <summary>
        /// Carries no values and uses this panel as sender, so subscribers must read FloorName1/2
        /// and Height1/2 to get the new state.
        /// </summary>
        protected void OnHeightChanged(EventArgs e)
        {
            if (HeightChanged != null)
            {
                HeightChanged(this, e);
            }
        }

        public event EventHandler ViewportBarButtonClick;
        protected void OnViewportBarButtonClick(object sender, EventArgs e)
        {
            if (ViewportBarButtonClick != null)
            {
                ViewportBarButtonClick(sender, e);
            }
        }

        public event EventHandler UpdateImageButtonClick;
        protected void OnUpdateImageButtonClick(object sender, EventArgs e)
        {
            if (UpdateImageButtonClick != null)
            {
                UpdateImageButtonClick(sender, e);
            }
        }

        #endregion

        #region プロパティ

        public string FloorName1 { get { return floor1FlatComboBox.SelectedItem; } }

        public string FloorName2 { get { return floor2FlatComboBox.SelectedItem; } }

        public double Height1 { get { return height1TextBox.ValueDouble; } }

        public double Height2 { get { return height2TextBox.ValueDouble; } }

        #endregion

        #region メソッド

        public InfiPointsImageCreateHeightPanel(FloorHeightSetting floorSetting)
        {
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            Text = "高さ";

            // Both combo boxes are filled from the same setting, so either floor can be any of its
            // names.
            floor1FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());
            floor2FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfiPointsImageCreateHeightPanel));
            this.viewportBarButton = new ValleLia.Forms.Controls.FlatButton();
            this.height2TextBox = new ValleLia.Forms.Controls.ValueBox();
            this.height1TextBox = new ValleLia.Forms.Controls.ValueBox();
            this.floor2FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.floor1FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.updateImageButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // viewportBarButton
            // 
            resources.ApplyResources(this.viewportBarButton, "viewportBarButton");
            this.viewportBarButton.FlatStyle = false;
            this.viewportBarButton.Name = "viewportBarButton";
            this.viewportBarButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.viewportBarButton.ButtonClick += new System.EventHandler(this.ViewportBarButton_ButtonClick);
            // 
            // height2TextBox
            // 
            resources.ApplyResources(this.height2TextBox, "height2TextBox");
            this.height2TextBox.Name = "height2TextBox";
            this.height2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.height2TextBox.ValueChanged += new System.EventHandler(this.Height2TextBox_ValueChanged);
            // 
            // height1TextBox
            // 
            resources.ApplyResources(this.height1TextBox, "height1TextBox");
            this.height1TextBox.Name = "height1TextBox";
            this.height1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.height1TextBox.ValueChanged += new System.EventHandler(this.Height1TextBox_ValueChanged);
            // 
            // floor2FlatComboBox
            // 
            resources.ApplyResources(this.floor2FlatComboBox, "floor2FlatComboBox");
            this.floor2FlatComboBox.ItemImageKeyArray = new string[0];
            this.floor2FlatComboBox.ItemWidth = 60;
            this.floor2FlatComboBox.Name = "floor2FlatComboBox";
            this.floor2FlatComboBox.SelectedChanged += new System.EventHandler(this.Floor2FlatComboBox_SelectedChanged);
            // 
            // floor1FlatComboBox
            // 
            resources.ApplyResources(this.floor1FlatComboBox, "floor1FlatComboBox");
            this.floor1FlatComboBox.ItemImageKeyArray = new string[0];
            this.floor1FlatComboBox.ItemWidth = 60;
            this.floor1FlatComboBox.Name = "floor1FlatComboBox";
            this.floor1FlatComboBox.SelectedChanged += new System.EventHandler(this.Floor1FlatComboBox_SelectedChanged);
            // 
            // updateImageButton
            // 
            resources.ApplyResources(this.updateImageButton, "updateImageButton");
            this.updateImageButton.FlatStyle = false;
            this.updateImageButton.Name = "updateImageButton";
            this.updateImageButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
            this.updateImageButton.ButtonClick += new System.EventHandler(this.UpdateImageButton_ButtonClick);
            // 
            // InfiPointsImageCreateHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.updateImageButton);
            this.Controls.Add(this.viewportBarButton);
            this.Controls.Add(this.height2TextBox);
            this.Controls.Add(this.height1TextBox);
            this.Controls.Add(this.floor2FlatComboBox);
            this.Controls.Add(this.floor1FlatComboBox);
            this.Name = "InfiPointsImageCreateHeightPanel";
            this.ResumeLayout(false);
        }

        #endregion

        public virtual void AcquireParameters()
        {

        }

        public virtual void UpdateParameters()
        {

        }

        public void InitContextPanel(InfiPointsImageCreateHeightPanel ribbonPanel)
        {
            // Copies the linked panel's four values in first, with events suppressed by SetHeight,
            // and only then stores the link.
            SetHeight(ribbonPanel.FloorName1, ribbonPanel.Height1, ribbonPanel.FloorName2, ribbonPanel.Height2);
            this.ribbonPanel = ribbonPanel;

            // height1TextBoxとheight2TextBoxを同じ位置にそろえる
            Size size = new Size(height1TextBox.TitleWidth - height2TextBox.Left - height2TextBox.TitleWidth, height2TextBox.Height);
            // The offset's X is height1TextBox.TitleWidth − height2TextBox.Left −
            // height2TextBox.TitleWidth and its Y is one box height, so the second floor and
            // height pair moves sideways and down one row; e.g. title widths 40 and 30 with
            // height2 at Left 200 give X = 40 − 200 − 30 = −190.
            height2TextBox.Location = height2TextBox.Location + size;

            floor2FlatComboBox.Location = floor2FlatComboBox.Location + size;

            // The width changes by the same X offset and is then raised to updateImageButton.Right
            // if that would cut the button off; e.g. 400 − 190 = 210, raised to 250 when the
            // button's right edge is at 250.
            Width = Width + size.Width;
            int right = updateImageButton.Right;
            if (Width < right)
            {
                Width = updateImageButton.Right;
            }
        }

        public void SetHeight(string floorName1, double height1, string floorName2, double height2)
        {
            // Set around the four assignments so that setting values from code neither raises
            // HeightChanged nor copies values into a linked panel.
            skipEvent = true;

            floor1FlatComboBox.SelectedItem = floorName1;
            height1TextBox.ValueDouble = height1;
            floor2FlatComboBox.SelectedItem = floorName2;
            height2TextBox.ValueDouble = height2;

            skipEvent = false;
        }

        #endregion

        private void Height1TextBox_ValueChanged(object sender, EventArgs e)
        {
            // Unlinked, an edit raises HeightChanged. Linked, the value goes into the other
            // panel's first height box and this panel raises nothing; the other three change
            // handlers follow the same rule.
            if (skipEvent) return;

            if (ribbonPanel == null)
            {
                OnHeightChanged(e);
            }
            else
            {
                ribbonPanel.height1TextBox.Value = height1TextBox.Value;
            }
        }

        private void Floor1FlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (skipEvent) return;

            if (ribbonPanel == null)
            {
                OnHeightChanged(e);
            }
            else
            {
                ribbonPanel.floor1FlatComboBox.SelectedItem = floor1FlatComboBox.SelectedItem;
            }
        }

        private void Height2TextBox_ValueChanged(object sender, EventArgs e)
        {
            if (skipEvent) return;

            if (ribbonPanel == null)
            {
                OnHeightChanged(e);
            }
            else
            {
                ribbonPanel.height2TextBox.Value = height2TextBox.Value;
            }
        }

        private void Floor2FlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (skipEvent) return;

            if (ribbonPanel == null)
            {
                OnHeightChanged(e);
            }
            else
            {
                ribbonPanel.floor2FlatComboBox.SelectedItem = floor2FlatComboBox.SelectedItem;
            }

        }

        private void ViewportBarButton_ButtonClick(object sender, EventArgs e)
        {
            if(ribbonPanel == null)
            {
                OnViewportBarButtonClick(this, e);
            }
            else
            {
                // The other panel's event fires with this panel as sender. ParentForm must be
                // non-null here, since the hosting form is closed right after.
                ribbonPanel.OnViewportBarButtonClick(this, e);
                ParentForm.Close();
            }
        }

        private void UpdateImageButton_ButtonClick(object sender, EventArgs e)
        {
            if (ribbonPanel == null)
            {
                OnUpdateImageButtonClick(this, e);
            }
            else
            {
                // As with the viewport button, the other panel's UpdateImageButtonClick fires
                // first, and then this panel's host form closes.
                ribbonPanel.OnUpdateImageButtonClick(this, e);
                ParentForm.Close();
            }
        }
    }
}
