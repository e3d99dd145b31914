/*
 * A borderless drop-down form that hosts a ViewportBarMenuPanel filling panelView, with a button
 * and optional base-angle controls. The constructor sizes the form around that panel, and when
 * isViewportBar is false it hides the angle controls and moves the button, separator and panel
 * down by the value box height. Clicking a view button or button1 closes the form and then raises
 * the matching public event. Showing the form registers it with Application.FormManager, and
 * closing it unregisters it and raises the custom Closed event.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using System.ComponentModel;

namespace ValleLia.Drawing
{

	/// <summary>
	/// ViewportPanelViewDropDown の概要の説明です。
	/// </summary>
	public class ViewportPanelViewDropDown : Form
	{
		private System.Windows.Forms.Label separater1;
		private ValleLia.Forms.Controls.FlatButton button1;
		private System.Windows.Forms.Panel panelView;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ValleLia.Forms.Controls.ValueBox baseAngleValueBox;
		private System.Windows.Forms.CheckBox baseAngleCheckBox;

		/// <summary>
		/// Copied from the menu panel when a view button is clicked, so it is read after
		/// ButtonView_Clicked fires.
		/// </summary>
		public int ValueListsIndex = 0;

		public ViewportPanelViewDropDown(bool isViewportBar)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 境界線設定
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;

			// フォントの設定
			Application.DpiHelper.SetupDefaultFont(this);

			if(isViewportBar == false)
			{
				this.baseAngleValueBox.Visible = false;
				this.baseAngleCheckBox.Visible = false;

				// The hidden value box height is given to the panel, so the button and separator
				// shift down by the same amount.
				this.button1.Top = this.button1.Top + this.baseAngleValueBox.Height;
				this.separater1.Top = this.separater1.Top + this.baseAngleValueBox.Height;
				this.panelView.Height = this.panelView.Height + this.baseAngleValueBox.Height;
			}

			// ビューポートメニューパネル
			ViewportBarMenuPanel p = new ViewportBarMenuPanel(isViewportBar);
			p.Title = "";

			this.Width = p.Width + (this.Width - this.panelView.Width);
			this.Height = p.Height + (this.Height - this.panelView.Height);

			// 配置設定
			this.panelView.Controls.Add(p);
			// Fill is set after the form has been sized, so the panel takes the whole of
			// panelView.
			p.Dock = DockStyle.Fill;

			// イベントの作成
			p.ViewButtonClicked += new EventHandler(ViewportBarMenuPanel_ViewButton_Clicked);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally { base.Dispose(disposing); }
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{ 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportPanelViewDropDown));
			this.separater1 = new System.Windows.Forms.Label();
			this.button1 = new ValleLia.Forms.Controls.FlatButton();
			this.panelView = new System.Windows.Forms.Panel();
			this.baseAngleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.baseAngleCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// separater1
			// 
			resources.ApplyResources(this.separater1, "separater1");
			this.separater1.BackColor = System.Drawing.Color.Black;
			this.separater1.Name = "separater1";
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.ButtonClick += new System.EventHandler(this.Button1_Click);
			// 
			// panelView
			// 
			resources.ApplyResources(this.panelView, "panelView");
			this.panelView.Name = "panelView";
			// 
			// baseAngleValueBox
			// 
			resources.ApplyResources(this.baseAngleValueBox, "baseAngleValueBox");
			this.baseAngleValueBox.Name = "baseAngleValueBox";
			this.baseAngleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Angle;
			// 
			// baseAngleCheckBox
			// 
			resources.ApplyResources(this.baseAngleCheckBox, "baseAngleCheckBox");
			this.baseAngleCheckBox.Checked = true;
			this.baseAngleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.baseAngleCheckBox.Name = "baseAngleCheckBox";
			this.baseAngleCheckBox.UseVisualStyleBackColor = true;
			this.baseAngleCheckBox.CheckedChanged += new System.EventHandler(this.BaseAngleCheckBox_CheckedChanged);
			// 
			// ViewportPanelViewDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.baseAngleCheckBox);
			this.Controls.Add(this.baseAngleValueBox);
			this.Controls.Add(this.panelView);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.separater1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ViewportPanelViewDropDown";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private EventHandler buttonViewClicked = null;

		public string Button1Text
		{
			set 
			{
				this.button1.ButtonText = value;
			}
		}

		public bool EnabledBaseAngle
		{
			get
			{
				return baseAngleCheckBox.Checked;
			}

			set
			{
				baseAngleCheckBox.Checked = value;
			}
		}

		public double BaseAngle
		{
			get
			{
				return baseAngleValueBox.ValueDouble;
			}

			set
			{
				baseAngleValueBox.ValueDouble = value;
			}
		}

		public event EventHandler ButtonView_Clicked
		{
			add
			{
				buttonViewClicked += value;
			}

			remove
			{
				buttonViewClicked -= value;
			}
		}

		private EventHandler button1Clicked = null;

		public event EventHandler Button1_Clicked
		{
			add
			{
				button1Clicked += value;
			}

			remove
			{
				button1Clicked -= value;
			}
		}
		private EventHandler closed = null;

		/// <summary>
		/// Hides Form.Closed. Handlers added here are called only from OnFormClosed, with null
		/// event args.
		/// </summary>
		public new event EventHandler Closed
		{
			add
			{
				closed += value;
			}

			remove
			{
				closed -= value;
			}
		}

		/// <summary>
		/// Both Enter and Escape close the drop-down and report the key as handled, so the base
		/// class never sees them.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if( keyData == Keys.Enter )
			{
				this.Close();
				return true;
			}
			if( keyData == Keys.Escape )
			{
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			Application.FormManager.AddDropDown(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			Application.FormManager.Remove(this);
			if(closed != null)
			{
				closed(this, null);
			}
		}

		/// <summary>
		/// Places the drop-down relative to the control's client area in screen coordinates. A null
		/// control leaves the bounds unchanged.
		/// </summary>
		public void SetBounds(Control dropedControl)
		{
			if(dropedControl != null)
			{
				System.Drawing.Rectangle ClientRectangle = dropedControl.ClientRectangle;
				this.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(
					dropedControl.RectangleToScreen(ClientRectangle),
					this.Size);
			}
		}

		/// <summary>
		/// The form closes before the panel's index is stored, so listeners read ValueListsIndex
		/// after the drop-down is already closed.
		/// </summary>
		private void ViewportBarMenuPanel_ViewButton_Clicked(object sender, EventArgs e)
		{
			Close();
			this.ValueListsIndex = ((ViewportBarMenuPanel)sender).ValueListsIndex;
			if(buttonViewClicked != null)
			{
				buttonViewClicked(this, null);
			}
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			Close();
			if(button1Clicked != null)
			{
				button1Clicked(this, null);
			}
		}

		private void BaseAngleCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The angle value can be edited only while the checkbox is checked.
			baseAngleValueBox.Enabled = baseAngleCheckBox.Checked;
		}
	}
}
