/*
 * Keeps the controls of a beam arc-type context bar in sync with a BeamArcTypeCreatePanel, which
 * holds the actual settings. On construction InitParam copies the panel's floor list and values
 * into the controls and only then sets bStarted. After that, each change or click handler writes
 * the edited value straight back to the panel. Writes happen only when bStarted is true and the
 * panel is not null. The panel's RadioType also decides, through SetControlEnabled, whether the
 * arc offset box can be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// ビームコンテキストの円弧　幅設定 コントロール
	/// </summary>
	public class BeamArcTypeCreateContextPanel :  System.Windows.Forms.UserControl, IMoveFocusByEnterKey
	{
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxBack;
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxBreadth;
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxIntervalFromTop;
		// フラット ボタン
		private global::ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxOffsetOfArc;
		// フラット ボタン
		private global::ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		// ラベル
		private global::System.Windows.Forms.Label label2;
		// フラット ボタン
		private global::ValleLia.Forms.Controls.FlatButton buttonAlignmentRight;
		private global::ValleLia.Forms.Controls.FlatButton buttonAlignmentCenter;
		private global::ValleLia.Forms.Controls.FlatButton buttonAlignmentLeft;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Receives every edit made in this control; when it is null the controls keep their
		/// designer defaults and no handler writes anything.
		/// </summary>
		private BeamArcTypeCreatePanel panel;
		/// <summary>
		/// False while InitializeComponent and InitParam assign values, so the change events those
		/// assignments raise are not written back to the panel.
		/// </summary>
		private bool bStarted;

        public BeamArcTypeCreateContextPanel(BeamArcTypeCreatePanel panel ):  base()
        {
            // Stays false if InitializeComponent or InitParam throws, so the finally block
            // disposes the partly built control before the exception propagates.
            bool register = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.bStarted = false;
                this.panel = panel;
                this.InitParam();
                register = true;
            }
            finally
            {
                if (register == false)
                {
                    base.Dispose(true);
                }
            }
        }
		
        /// <summary>
        /// Called only from Dispose(true); disposes the designer container when one exists.
        /// </summary>
        private void DisposeComponents ()
        {
            global::System.ComponentModel.Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
            GC.KeepAlive(this);
        }

		#region コンポーネント デザイナで生成されたコード 

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(BeamArcTypeCreateContextPanel));
            this.textBoxBack = new TextBoxWithHeadline();
            this.textBoxBreadth = new TextBoxWithHeadline();
            this.textBoxIntervalFromTop = new TextBoxWithHeadline();
            this.flatComboBoxFL = new FlatComboBox();
            this.textBoxOffsetOfArc = new TextBoxWithHeadline();
            this.radioTypeComboBox = new FlatComboBox();
            this.label2 = new global::System.Windows.Forms.Label();
            this.buttonAlignmentRight = new FlatButton();
            this.buttonAlignmentCenter = new FlatButton();
            this.buttonAlignmentLeft = new FlatButton();
            base.SuspendLayout();
            resources.ApplyResources(this.textBoxBack, "textBoxBack");
            this.textBoxBack.Name = "textBoxBack";
            this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxBack.TextChanged += this.textBoxBack_TextChanged;
            resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
            this.textBoxBreadth.Name = "textBoxBreadth";
            this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxBreadth.TextChanged += this.textBoxBreadth_TextChanged;
            resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
            this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
            this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxIntervalFromTop.TextChanged += this.textBoxIntervalFromTop_TextChanged;
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.flatComboBoxFL.SelectedChanged += this.flatComboBoxFL_SelectedChanged;
            resources.ApplyResources(this.textBoxOffsetOfArc, "textBoxOffsetOfArc");
            this.textBoxOffsetOfArc.Name = "textBoxOffsetOfArc";
            this.textBoxOffsetOfArc.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxOffsetOfArc.TextChanged += this.textBoxOffsetOfArc_TextChanged;
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[]
        {
            "ArcCenterAndPoints",
            "LeftRightPoints",
            "ArcPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += this.radioTypeComboBox_SelectedChanged_1;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
            resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
            this.buttonAlignmentRight.Name = "buttonAlignmentRight";
            this.buttonAlignmentRight.ShowImage = true;
            this.buttonAlignmentRight.ShowText = false;
            this.buttonAlignmentRight.Click += this.buttonAlignmentRight_Click;
            this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
            resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
            this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
            this.buttonAlignmentCenter.ShowImage = true;
            this.buttonAlignmentCenter.ShowText = false;
            this.buttonAlignmentCenter.Click += this.buttonAlignmentCenter_Click;
            this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
            resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
            this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
            this.buttonAlignmentLeft.ShowImage = true;
            this.buttonAlignmentLeft.ShowText = false;
            this.buttonAlignmentLeft.Click += this.buttonAlignmentLeft_Click;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(label2);
            this.Controls.Add(buttonAlignmentRight);
            this.Controls.Add(buttonAlignmentCenter);
            this.Controls.Add(buttonAlignmentLeft);
            this.Controls.Add(radioTypeComboBox);
            this.Controls.Add(textBoxOffsetOfArc);
            this.Controls.Add(textBoxIntervalFromTop);
            this.Controls.Add(flatComboBoxFL);
            this.Controls.Add(textBoxBack);
            this.Controls.Add(textBoxBreadth);
            base.Name = "BeamArcTypeCreateContextPanel";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Enter moves focus through breadth, back and arc offset, all in group 0; the
        /// interval-from-top box is not in the cycle.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxBreadth, 0);
            list.Add(this.textBoxBack, 0);
            list.Add(this.textBoxOffsetOfArc, 0);
            GC.KeepAlive(this);
        }

		private void InitParam()
		{
			int selected;
			if (this.panel != null)
			{
				// The floor combo is filled only when a floor setting exists with at least one
				// floor; otherwise its list stays empty.
				if (this.panel.floorHeightSetting != null && this.panel.floorHeightSetting.FloorCount > 0)
				{
					global::ValleLia.Tools.FloorHeightSetting floorHeightSetting = this.panel.floorHeightSetting;
					this.flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
					// Example: FloorCount 5 and CurrentFloorNo 1 give 5 - 2 - 1 = 2, while
					// CurrentFloorNo 4 gives -1, which the next lines clamp to 0.
					selected = -2 - this.panel.floorHeightSetting.CurrentFloorNo + this.panel.floorHeightSetting.FloorCount;
					int clampedIndex;
					if (selected < 0)
					{
						clampedIndex = 0;
					}
					else
					{
						clampedIndex = selected;
					}
					selected = clampedIndex;
					this.flatComboBoxFL.Selected = selected;
				}
				this.radioTypeComboBox.Selected = this.panel.RadioType;
				this.textBoxBreadth.ValueDouble = this.panel.Breadth;
				this.textBoxBack.ValueDouble = this.panel.Back;
				this.textBoxOffsetOfArc.ValueDouble = this.panel.OffsetOfArc;
				this.textBoxIntervalFromTop.ValueDouble = this.panel.IntervalFromTop;
				// This runs after the derived index has been assigned, so the selection that
				// remains is the panel's SelectedFloor.
				this.flatComboBoxFL.Selected = this.panel.SelectedFloor;
				// All three buttons are cleared first, then the one matching Position is checked
				// (0 left, 1 center, 2 right); any other value leaves none checked.
				this.buttonAlignmentCenter.Checked = false;
				this.buttonAlignmentLeft.Checked = false;
				this.buttonAlignmentRight.Checked = false;
				switch (this.panel.Position)
				{
				case 0:
					this.buttonAlignmentLeft.Checked = true;
					break;
				case 1:
					this.buttonAlignmentCenter.Checked = true;
					break;
				case 2:
					this.buttonAlignmentRight.Checked = true;
					break;
				}
				// Brings the arc offset box's enabled state in line with the radio type just
				// restored.
				this.SetControlEnabled();
			}
			// Set even when the panel is null, so handlers react to user edits from here on.
			this.bStarted = true;
		}
		
		/// <summary>
		/// Radio types 0 and 2 disable the arc offset box and 1 enables it; any other index leaves
		/// its current state unchanged.
		/// </summary>
		private void SetControlEnabled ()
		{
			int selected = this.radioTypeComboBox.Selected;
			switch (selected)
			{
			case 0:
			case 2:
				this.textBoxOffsetOfArc.Enabled = false;
				break;
			case 1:
				this.textBoxOffsetOfArc.Enabled = true;
				break;
			}
			GC.KeepAlive(this);
		}

        private void radioTypeComboBox_SelectedChanged_1(object sender, EventArgs e)
        {
            if (this.bStarted && this.panel != null)
            {
                // The panel is updated before the enabled state is refreshed, and both happen only
                // after startup.
                this.panel.RadioType = this.radioTypeComboBox.Selected;
                this.SetControlEnabled();
            }
        }

        /// <summary>
        /// Reads the parsed ValueDouble of the box rather than its raw text; the remaining text and
        /// floor handlers follow the same pattern.
        /// </summary>
        private void textBoxBreadth_TextChanged( object sender, EventArgs e )
		{
			if ( this.bStarted )
			{
				if ( this.panel != null )
				{
					this.panel.Breadth = this.textBoxBreadth.ValueDouble;
				}
				GC.KeepAlive( this );
			}
		}
		
        private void textBoxBack_TextChanged( object sender, EventArgs e )
		{
			if ( this.bStarted )
			{
				if ( this.panel != null )
				{
					this.panel.Back = this.textBoxBack.ValueDouble;
				}
				GC.KeepAlive( this );
			}
		}
		
        private void textBoxIntervalFromTop_TextChanged( object sender, EventArgs e )
		{
			if ( this.bStarted )
			{
				if ( this.panel != null )
				{
					this.panel.IntervalFromTop = this.textBoxIntervalFromTop.ValueDouble;
				}
				GC.KeepAlive( this );
			}
		}
		
        private void flatComboBoxFL_SelectedChanged( object sender, EventArgs e )
		{
			if ( this.bStarted )
			{
				if ( this.panel != null )
				{
					this.panel.SelectedFloor = this.flatComboBoxFL.Selected;
				}
				GC.KeepAlive( this );
			}
		}
		
        private void textBoxOffsetOfArc_TextChanged( object sender, EventArgs e )
		{
			if ( this.bStarted )
			{
				if ( this.panel != null )
				{
					this.panel.OffsetOfArc = this.textBoxOffsetOfArc.ValueDouble;
				}
				GC.KeepAlive( this );
			}
		}
		
        /// <summary>
        /// The check marks change on every click, even before startup, so the three buttons act as
        /// one exclusive choice; Position is written only after startup.
        /// </summary>
        private void buttonAlignmentCenter_Click( object sender, EventArgs e )
        {
            this.buttonAlignmentCenter.Checked = true;
            this.buttonAlignmentLeft.Checked = false;
            this.buttonAlignmentRight.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = 1;
                }
                GC.KeepAlive(this);
            }
        }

        private void buttonAlignmentLeft_Click(object sender, EventArgs e)
        {
            this.buttonAlignmentCenter.Checked = false;
            this.buttonAlignmentLeft.Checked = true;
            this.buttonAlignmentRight.Checked = false;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = 0;
                }
                GC.KeepAlive(this);
            }
        }

        private void buttonAlignmentRight_Click(object sender, EventArgs e)
        {
            this.buttonAlignmentCenter.Checked = false;
            this.buttonAlignmentLeft.Checked = false;
            this.buttonAlignmentRight.Checked = true;
            if (this.bStarted)
            {
                if (this.panel != null)
                {
                    this.panel.Position = 2;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Disposes the designer components first; base.Dispose(true) still runs in the finally
        /// block if that throws.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try {
                    this.DisposeComponents();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}
	}
}
