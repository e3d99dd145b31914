/*
 * A WinForms panel that lets the user pick how a circle is drawn from an image combo box and enter
 * a radius or diameter. AcquireParameters and UpdateParameters load and save its state: the method
 * choice goes in a static field shared by every instance, and the radius and diameter flag go in
 * the application Parameters. After InitContextPanel binds a second panel to a primary one, edits
 * made in it are copied to the primary. Without that binding, edits raise RadioChanged or call
 * CommandOperation.RepeatTemp instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Forms;

namespace  ValleLia.Commands.General
{
    /// <summary>
    /// CircleCreatePanel の概要の説明です。
    /// </summary>
    public class CircleCreatePanel : UserControl,ICommandChildPanel
	{
		private FlatComboBox radioTypeComboBox;
		private RadiusTextBox radiusTextBox;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Static, so every panel shares one saved method choice for the life of the process, and
        /// it is never written to Parameters. It starts at 0, so the first AcquireParameters
        /// selects the first item.
        /// </summary>
        static int radioTypeBackup;

        private const string parameterRootPath = "CmdPanel.General.CreatePanel.";

        /// <summary>
        /// The panel this one mirrors. It is set only by InitContextPanel, and while it is non-null
        /// the handlers forward values to it instead of notifying listeners.
        /// </summary>
        private CircleCreatePanel contextRibbon;

        public CircleCreatePanel()
		{
            // この呼び出しは Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
			
			//DPIに対応したフォントに変更
			DpiHelper.SetupDefaultFont(this);

            this.Text = "作図方法";

            // The combo box looks up item images in this list by the keys in ItemImageKeyArray.
            ImageList imgs = SmallImages.CreateImageList(16, 16, new string[] 
            {"OnTwoPoints",
             "CircleCenterToPoint",
             "CircleCenter",
             "CirclePointToPoint",
             "CircleTwoPoints",
            });
            this.radioTypeComboBox.ImageList = imgs;
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CircleCreatePanel));
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            //
            // radioTypeComboBox
            //
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags flags;
            flags = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.DropDownStyle = flags;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] 
            {"CircleCenterToPoint",
             "CircleCenter",
             "CirclePointToPoint",
             "CircleTwoPoints",  
            };
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 1;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            //
            // radiusTextBox
            //
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 1000;
            this.radiusTextBox.SelectedChanged += new System.EventHandler(this.radiusTextBox_SelectedChanged);
            this.radiusTextBox.TextChanged += new System.EventHandler(this.radiusTextBox_TextChanged);
            //
            // helpIcon1
            //
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SphereCreate";
            //
            // CircleCreatePanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.radiusTextBox);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "CircleCreatePanel";
            this.ResumeLayout(false);
        }

        #endregion
        public event EventHandler RadioChanged;
        #region CircleCreatePanel メンバ
        public int RadioType
        {
            get { return radioTypeComboBox.Selected; }
            set
            {
                radioTypeComboBox.Selected = value;
            }
        }
        public double Radius
        {
            get { return radiusTextBox.Radius; }
            set
            {
                radiusTextBox.Radius = value;
            }
        }
        public bool Show
        {
            get { return helpIcon1.Visible; }
            set { helpIcon1.Visible = value; }
        }

        #endregion
        public bool IsDiameter
        {
            get { return radiusTextBox.IsDiameter; }
            set { radiusTextBox.IsDiameter = value; }
        }

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
            RadioType = radioTypeBackup;
            // If the key is missing, the radius defaults to 1000.
            Radius = Parameters.GetDouble(parameterRootPath + "EllipseRadiusX", 1000);
            radiusTextBox.IsDiameter = Parameters.get_Boolean(parameterRootPath + "IsDiameter");
        }

        public virtual void UpdateParameters()
        {
            radioTypeBackup = RadioType;
            Parameters.set_Double(parameterRootPath + "EllipseRadiusX", Radius);
            Parameters.set_Boolean(parameterRootPath + "IsDiameter", radiusTextBox.IsDiameter);
        }
      



        /// <summary>
        /// The values are copied before contextRibbon is assigned, so any change events these
        /// assignments raise are handled as if the panel were unbound. The height is 44 logical
        /// pixels, scaled to the current DPI.
        /// </summary>
        public void InitContextPanel(CircleCreatePanel control)
        {
            this.RadioType = control.RadioType;
            this.Radius = control.Radius;
            this.IsDiameter = control.IsDiameter;

            this.SuspendLayout();
            this.Height = DpiHelper.ToDevice(44);
            this.ResumeLayout(false);

            this.contextRibbon = control;
        }

        #endregion

        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Indexes follow ItemImageKeyArray. For example, 1 is CircleCenter and 3 is
            // CircleTwoPoints, and only these two methods enable radius entry. Index 0
            // (CircleCenterToPoint) and index 2 (CirclePointToPoint) disable it.
            bool enable = 
                (radioTypeComboBox.Selected == 1 || radioTypeComboBox.Selected == 3);

            this.radiusTextBox.Enabled = enable;

            if (contextRibbon != null)
            {
                contextRibbon.RadioType = RadioType;
            }
            else {
                if (RadioChanged != null)
                    RadioChanged(this, e);
            }
        }


        /// <summary>
        /// A bound panel copies the value to its primary. An unbound one calls RepeatTemp on every
        /// text change.
        /// </summary>
        private void radiusTextBox_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.Radius = Radius;
            }
            else
            {
                ValleLia.Application.CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Same routing as the text handler, but for switching between radius and diameter.
        /// </summary>
        private void radiusTextBox_SelectedChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.IsDiameter = IsDiameter;
            }
            else
            {
                ValleLia.Application.CommandOperation.RepeatTemp();
            }
        }
		
	}
}
