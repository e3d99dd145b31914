/*
 * Hosts a two-item direction selector and a drop-down button that opens
 * InfiPointsImageCreateDirectionDialog to edit six distances: upper, lower, top, bottom, right and
 * left. Choosing item 1 switches distance mode on and enables the button. The distances go into
 * the dialog when it opens and come back through its ValueChanged handlers, each of which raises a
 * matching public event. A panel linked to another through InitContextPanel copies that panel's
 * state first, then writes every later selection and distance change straight into it. Only the
 * selection mode goes through Parameters.
 */
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// InfiPointsImageCreateDirectionPanel の概要の説明です。
	/// </summary>
	public class InfiPointsImageCreateDirectionPanel : UserControl, ICommandChildPanel
	{
        // 方向モード
        private ValueBox directionValueBox;
        private ValleLia.Forms.Controls.FlatButton buttonDistance;

		private System.ComponentModel.Container components;

        /// <summary>
        /// The panel this one mirrors, set by InitContextPanel; while it is null, selection changes
        /// raise DirectionValueBoxChanged instead of being forwarded.
        /// </summary>
        private InfiPointsImageCreateDirectionPanel ribbonPanel;
        /// <summary>
        /// The drop-down currently shown; it is replaced on each button click and cleared when it
        /// closes.
        /// </summary>
        private InfiPointsImageCreateDirectionDialog dlg;
        /// <summary>
        /// The distances are copied into the dialog when it opens and overwritten from it as its
        /// values change; AcquireParameters and UpdateParameters neither load nor store them.
        /// </summary>
        private double upperDistance;
        private double lowerDistance;
        private double topDistance;
        private double bottomDistance;
        private double rightDistance;
        private double leftDistance;

        public InfiPointsImageCreateDirectionPanel()
		{
			try {
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			//パネルのタイトル
			Text = "視点";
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
			resources = new System.ComponentModel.ComponentResourceManager( typeof( InfiPointsImageCreateDirectionPanel ) );
            this.directionValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.buttonDistance = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // directionValueBox
            // 
            this.directionValueBox.Items.AddRange(new object[] {
            resources.GetString( "directionValueBox.Items" ),
            resources.GetString( "directionValueBox.Items1" )});
            resources.ApplyResources(this.directionValueBox, "directionValueBox");
            this.directionValueBox.Name = "directionValueBox";
            this.directionValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.directionValueBox.SelectedIndexChanged += new System.EventHandler(this.DirectionValueBox_SelectedIndexChanged);
            //
            // buttonDistance
            //
            resources.ApplyResources( this.buttonDistance, "buttonDistance" );
			this.buttonDistance.DropDownButton = true;
			this.buttonDistance.FlatStyle = false;
			this.buttonDistance.Name = "buttonDistance";
			this.buttonDistance.ButtonClick += new System.EventHandler(this.ButtonDistance_Click);
			// 
			// InfiPointsImageCreateDirectionPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonDistance);
			this.Controls.Add(this.directionValueBox);
			this.Name = "InfiPointsImageCreateDirectionPanel";
			this.ResumeLayout(false);
		}
        #endregion

        public event EventHandler DirectionValueBoxChanged;
        public event EventHandler UpperDistanceChanged;
        public event EventHandler LowerDistanceChanged;
        public event EventHandler TopDistanceChanged;
        public event EventHandler BottomDistanceChanged;
        public event EventHandler RightDistanceChanged;
        public event EventHandler LeftDistanceChanged;
        /// <summary>方向</summary>
        public bool EnabledDistance
        {
            // Item 1 is the distance mode, so any other index, item 0 included, reads as false.
            get { return directionValueBox.SelectedIndex == 1; }
            set
            {
                if (value)
                {
                    this.directionValueBox.SelectedIndex = 1;
                }
                else
                {
                    this.directionValueBox.SelectedIndex = 0;
                }
            }
        }
        public double UpperDistance {
            get { return upperDistance; }
            set { upperDistance = value; }
        }
        public double LowerDistance
        {
            get { return lowerDistance; }
            set { lowerDistance = value; }
        }
        public double TopDistance
        {
            get { return topDistance; }
            set { topDistance = value; }
        }
        public double BottomDistance
        {
            get { return bottomDistance; }
            set { bottomDistance = value; }
        }
        public double RightDistance
        {
            get { return rightDistance; }
            set { rightDistance = value; }
        }
        public double LeftDistance
        {
            get { return leftDistance; }
            set { leftDistance = value; }
        }

        /// <summary>
        /// パラメータの取得
        /// </summary>
        virtual public void AcquireParameters()
        {
            // With nothing stored, the default false selects item 0, with distance mode off.
            this.EnabledDistance =
                Parameters.GetBoolean("Commands.General.InfiPointsImageCreateDirectionPanel.EnabledDistance", false);
        }
        /// <summary>
        /// パラメータの更新
        /// </summary>
        virtual public void UpdateParameters()
        {
            // Only the selection is written; the six distances are left out.
            Parameters.set_Boolean(
                "Commands.General.InfiPointsImageCreateDirectionPanel.EnabledDistance",
                this.EnabledDistance);
        }
        public void InitContextPanel(InfiPointsImageCreateDirectionPanel ribbonPanel)
        {
            // The source panel's values are copied before it is stored in ribbonPanel, so a
            // selection change caused by this copy takes the unlinked path and is not written back
            // into the source.
            this.SetDistance(ribbonPanel.UpperDistance, ribbonPanel.LowerDistance,
                ribbonPanel.TopDistance, ribbonPanel.BottomDistance,
                ribbonPanel.RightDistance, ribbonPanel.LeftDistance);
            this.EnabledDistance = ribbonPanel.EnabledDistance;
            this.ribbonPanel = ribbonPanel;

            // 高さ変更 : 44px
            this.Height -= DpiHelper.ToDevice(44);
        }

        /// <summary>
        /// Replaces all six distances at once and raises none of the change events; an open dialog
        /// keeps its own values.
        /// </summary>
        public void SetDistance(double upper, double lower, double top, double bottom, double right, double left)
        {
            upperDistance = upper;
            lowerDistance = lower;
            topDistance = top;
            bottomDistance = bottom;
            rightDistance = right;
            leftDistance = left;
        }
        private void ButtonDistance_Click(object sender, EventArgs e)
        {
            // A new dialog is built on every click and wired to this panel's handlers before it is
            // shown.
            this.dlg = new InfiPointsImageCreateDirectionDialog();

            // Closed
            this.dlg.DropDownClosed += new EventHandler(this.OnDropDownClosed);
            // Changed
            this.dlg.UpperValueChanged += new EventHandler(this.OnUpperValueChanged);
            this.dlg.LowerValueChanged += new EventHandler(this.OnLowerValueChanged);
            this.dlg.TopValueChanged += new EventHandler(this.OnTopValueChanged);
            this.dlg.BottomValueChanged += new EventHandler(this.OnBottomValueChanged);
            this.dlg.RightValueChanged += new EventHandler(this.OnRightValueChanged);
            this.dlg.LeftValueChanged += new EventHandler(this.OnLeftValueChanged);

            // The button's bounds are turned into screen coordinates and passed with the dialog's
            // size to GetDropDownBounds, which gives the place where the drop-down opens next to
            // the button.
            var droprect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.buttonDistance.Bounds), this.dlg.Size);
            this.dlg.Bounds = droprect;

            // The dialog starts from this panel's current distances, and later edits come back
            // through the ValueChanged handlers.
            this.dlg.UpperDistance = this.upperDistance;
            this.dlg.LowerDistance = this.lowerDistance;
            this.dlg.TopDistance = this.topDistance;
            this.dlg.BottomDistance = this.bottomDistance;
            this.dlg.RightDistance = this.rightDistance;
            this.dlg.LeftDistance = this.leftDistance;

            this.dlg.Show(this);
        }

        private void DirectionValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The distance button can be used only while item 1 is selected.
            this.buttonDistance.Enabled = this.EnabledDistance;
            // A linked panel hands the new mode to its source panel and raises no event of its
            // own; an unlinked one raises DirectionValueBoxChanged with the original sender.
            if (this.ribbonPanel == null)
            {
                this.DirectionValueBoxChanged?.Invoke(sender, e);
            }
            else
            {
                ribbonPanel.EnabledDistance = this.EnabledDistance;
            }
        }
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            // Once the reference is dropped, the value handlers stop reading from the dialog, and
            // any later call only passes on the stored value.
            this.dlg = null;
        }
        private void OnUpperValueChanged(object sender, EventArgs e)
        {
            // The edited value is pulled only while a dialog is open.
            if (this.dlg != null)
            {
                this.upperDistance = this.dlg.UpperDistance;
            }
            if (this.ribbonPanel != null)
            {
                // The source panel's field is written directly, so none of that panel's events are
                // raised; this panel raises UpperDistanceChanged either way.
                this.ribbonPanel.upperDistance = this.upperDistance;
            }

            this.UpperDistanceChanged?.Invoke(sender, e);
        }
        private void OnLowerValueChanged(object sender, EventArgs e)
        {
            // Works like the upper handler: copy from the open dialog, mirror into the source
            // panel, then raise LowerDistanceChanged.
            if (this.dlg != null)
            {
                this.lowerDistance = this.dlg.LowerDistance;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.lowerDistance = this.lowerDistance;
            }

            this.LowerDistanceChanged?.Invoke(sender, e);
        }
        private void OnTopValueChanged(object sender, EventArgs e)
        {
            // Works like the upper handler, for the top distance and TopDistanceChanged.
            if (this.dlg != null)
            {
                this.topDistance = this.dlg.TopDistance;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.topDistance = this.topDistance;
            }

            this.TopDistanceChanged?.Invoke(sender, e);
        }
        private void OnBottomValueChanged(object sender, EventArgs e)
        {
            // Works like the upper handler, for the bottom distance and BottomDistanceChanged.
            if (this.dlg != null)
            {
                this.bottomDistance = this.dlg.BottomDistance;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.bottomDistance = this.bottomDistance;
            }

            this.BottomDistanceChanged?.Invoke(sender, e);
        }
        private void OnRightValueChanged(object sender, EventArgs e)
        {
            // Works like the upper handler, for the right distance and RightDistanceChanged.
            if (this.dlg != null)
            {
                this.rightDistance = this.dlg.RightDistance;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.rightDistance = this.rightDistance;
            }

            this.RightDistanceChanged?.Invoke(sender, e);
        }
        private void OnLeftValueChanged(object sender, EventArgs e)
        {
            // Works like the upper handler, for the left distance and LeftDistanceChanged.
            if (this.dlg != null)
            {
                this.leftDistance = this.dlg.LeftDistance;
            }
            if (this.ribbonPanel != null)
            {
                this.ribbonPanel.leftDistance = this.leftDistance;
            }

            this.LeftDistanceChanged?.Invoke(sender, e);
        }
	}
}
