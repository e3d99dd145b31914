/*
 * A small borderless bar window that opens without taking activation and holds expand and
 * narrow-down command buttons plus a split button for the viewport bar. The constructor builds the
 * controls, sets the font and tooltips, and disposes the form if any of those steps throws. The
 * bar registers with FormManager when shown and removes itself when closed. UpdateState refreshes
 * the two command buttons, and SetProperty ignores its arguments.
 */
using System;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Tools;
using System.Windows.Forms;
using ToolTip = ValleLia.Application.ToolTip;
using ContextMenu = ValleLia.Application.ContextMenu;

namespace ValleLia.Forms
{
	/// <summary>
	/// SelectEntityPropertyNormalBar の概要の説明です。
	/// </summary>
	public class SelectEntityPropertyNormalBar : Form, IMainFormSelectBarItem, IHelpTopic
	{
		private ValleLia.Forms.Controls.MiniTitle miniTitle1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.CommandButton expandButton;
        private ValleLia.Forms.Controls.SplitFlatButton viewportBarSplitButton;
        private ValleLia.Forms.Controls.CommandButton narrowDownButton;

		public SelectEntityPropertyNormalBar()
		{
			// Stays false until every setup step has finished, so the finally block can tell
			// whether construction failed.
			bool succeeded = false;
			try {
				//
				// デザイナ サポートに必要です。
				//
				InitializeComponent();

				// ウィンドウの枠状態
				FormBorderStyle = FormBorderStyle.FixedToolWindow;

				// フォント
				DpiHelper.SetupDefaultFont( this );

				Application.ToolTip.SetByCommand( expandButton, expandButton.Command );
                Application.ToolTip.SetByCommand(narrowDownButton, narrowDownButton.Command);
                Application.ToolTip.Set(viewportBarSplitButton, "SelectEntityBar.ViewportBar");

                GC.KeepAlive(this);
				succeeded = true;
			}
			finally {
				if( !succeeded ) {
					// A half-built form is disposed here and the exception still propagates to the
					// caller.
					Dispose( true );
				}
			}
		}

		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityPropertyNormalBar));
			this.miniTitle1 = new ValleLia.Forms.Controls.MiniTitle();
			this.label2 = new System.Windows.Forms.Label();
			this.expandButton = new ValleLia.Forms.Controls.CommandButton();
            this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
            this.viewportBarSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.SuspendLayout();
			// 
			// miniTitle1
			// 
			resources.ApplyResources(this.miniTitle1, "miniTitle1");
			this.miniTitle1.Name = "miniTitle1";
			this.miniTitle1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label2.Name = "label2";
			this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// expandButton
			// 
			resources.ApplyResources(this.expandButton, "expandButton");
			this.expandButton.CaptionButtonMode = false;
			this.expandButton.Command = "Cmd.Operation.Expand";
			this.expandButton.Name = "expandButton";
			this.expandButton.ShowImage = true;
			this.expandButton.ShowText = false;
			this.expandButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // narrowDownButton
            // 
            resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
            this.narrowDownButton.CaptionButtonMode = false;
            this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
            this.narrowDownButton.Name = "narrowDownButton";
            this.narrowDownButton.ShowImage = true;
            this.narrowDownButton.ShowText = false;
            this.narrowDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            // 
            // viewportBarSplitButton
            // 
            resources.ApplyResources(viewportBarSplitButton, "viewportBarSplitButton");
            viewportBarSplitButton.ButtonImageKey = "Cmd.Drawing.ViewportBarShow";
            viewportBarSplitButton.HelpTopic = null;
            viewportBarSplitButton.Name = "viewportBarSplitButton";
            viewportBarSplitButton.ShowImage = true;
            viewportBarSplitButton.ShowText = false;
            viewportBarSplitButton.DropDownButtonClick += new System.EventHandler(this.ViewportBarSplitButton_DropDownButtonClick);
            viewportBarSplitButton.ButtonClick += new System.EventHandler(this.ViewportBarSplitButton_ButtonClick);
            // 
            // SelectEntityPropertyNormalBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
            this.Controls.Add(viewportBarSplitButton);
			this.Controls.Add(this.expandButton);
            this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.miniTitle1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SelectEntityPropertyNormalBar";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion
		
		#region IMainFormSelectBarItem メンバ
		public Form Form
		{
			get
			{
				return this;
			}
		}
		#endregion
		#region IMainFormSelectBarItem メンバ

		public void UpdateState()
		{
			expandButton.UpdateState();
            narrowDownButton.UpdateState();
            GC.KeepAlive(this);
		}

		public void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator)
		{
		}

		#endregion
		#region IHelpTopic メンバ
		public string GetHelpTopic()
		{
			return "Guide.MiniToolBar";
		}
		#endregion

		#region override
		// clicked したとき非ActiveにするControlを指定する。
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			
			// 表示されていると非クライアント部分の図形が残っているので移動させて再描画。
			Left = Left + 1;
			Left = Left - 1;

            // Registration happens on first show, so a bar that is never shown is never added;
            // OnClosed removes it.
            FormManager.AddBar(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			FormManager.Remove(this);
		}

		#endregion

        void Control_MouseDown(object sender, MouseEventArgs e)
		{
			// 非ActiveにしているのでMiniBarがfocusを得ていたらMainFormにfocusを渡す。
			if( ContainsFocus ) {
				Application.MainForm.Activate();
			}

			// 右
			if( e.Button == MouseButtons.Right ) {
				// Closing runs OnClosed, which also unregisters the bar from FormManager.
				Close();
			}
		}

        void ViewportBarSplitButton_ButtonClick(object sender, EventArgs e)
        {
            // This is the same key the button uses as its image key, so the icon and the command
            // match.
            string command = "Cmd.Drawing.ViewportBarShow";
            Application.MainForm.OnCommand( command );
            GC.KeepAlive(this);
        }

        private void ViewportBarSplitButton_DropDownButtonClick(object sender, EventArgs e)
        {
            var menu = ViewportBarMenuPanel.CreateContextMenuStrip(true);

            Rectangle btnRect = viewportBarSplitButton.ClientRectangle;
            Rectangle rect = viewportBarSplitButton.ClientRectangle;
            // The point is in the button's client coordinates, so the menu opens under its
            // bottom-left corner; for a 24x20 button it is (0, 20).
            var pt = new System.Drawing.Point( rect.Left, btnRect.Bottom );
            Application.ContextMenu.Show(menu, viewportBarSplitButton, pt);
            GC.KeepAlive(this);
        }
	}
}
