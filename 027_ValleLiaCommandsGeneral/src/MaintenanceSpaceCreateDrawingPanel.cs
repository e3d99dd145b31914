/*
 * Offers six drawing methods in an image combo box and exposes the chosen index as RadioType. That
 * index is loaded from and saved to Parameters, and each selection change is raised again as
 * RadioChanged.
 */
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// MaintenanceSpaceCreateDrawingPanel の概要の説明です。
	/// </summary>
	public class MaintenanceSpaceCreateDrawingPanel : UserControl, ICommandChildPanel, ValleLia.Forms.IMoveFocusByEnterKey
	{
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;

		private System.ComponentModel.Container components;

        public event EventHandler RadioChanged;

        public MaintenanceSpaceCreateDrawingPanel()
		{
			try {
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			//パネルのタイトル
			Text = "作図方法";
			} catch {
			Dispose( true );
			throw;
			}
		}
		
		/// <summary>
		/// クリーンアップ処理
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタで
		/// このメソッドの内容を変更しないでください。
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources;
			resources = new System.ComponentModel.ComponentResourceManager( typeof( MaintenanceSpaceCreateDrawingPanel ) );
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources( this.radioTypeComboBox, "radioTypeComboBox" );
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
				    "RectangleTwoPoints",
				    "CubeCenterToPoint",
				    "RectangleFourPoints",
				    "PolyfaceFreePoints",
				    "CircleCenterToPoint",
				    "CubeBendCenterAndPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler( this.radioTypeComboBox_SelectedChanged );
			//
			// MaintenanceSpaceCreateDrawingPanel
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add( this.radioTypeComboBox );
			this.Name = "MaintenanceSpaceCreateDrawingPanel";
			this.ResumeLayout( false );
		}
        #endregion

        /// <summary>
        /// The index follows the order of ItemImageKeyArray: 0 is RectangleTwoPoints and 5 is
        /// CubeBendCenterAndPoints.
        /// </summary>
        public int RadioType
        {
            get
            {
                return this.radioTypeComboBox.Selected;
            }

            set
            {
                this.radioTypeComboBox.Selected = value;
            }
        }

        /// <summary>
        /// True only for indices 4 and 5, the CircleCenterToPoint and CubeBendCenterAndPoints
        /// items; every other index gives false.
        /// </summary>
        public bool IsCreateTypeCubeBend
        {
            get
            {
                return (this.radioTypeComboBox.Selected == 4 || this.radioTypeComboBox.Selected == 5);
            }
        }

        /// <summary>
        /// パラメータの取得
        /// </summary>
        virtual public void AcquireParameters()
        {
            // With no stored value, the default 0 selects the first item, RectangleTwoPoints.
            this.RadioType = Parameters.GetInt32("CmdPanel.General.MaintenanceSpaceCreateDrawingPanel.RadioType", 0);
        }
        /// <summary>
        /// パラメータの更新
        /// </summary>
        virtual public void UpdateParameters()
        {
            // Saves the current index under the same key that AcquireParameters reads.
            Parameters.set_Int32(
                "CmdPanel.General.MaintenanceSpaceCreateDrawingPanel.RadioType",
                this.RadioType);
        }
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
        }

        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // The panel itself is passed as sender, so listeners get this panel rather than the
            // combo box.
            this.RadioChanged?.Invoke(this, e);
        }
	}
}
