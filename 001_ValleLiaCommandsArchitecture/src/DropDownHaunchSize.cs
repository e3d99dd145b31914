/*
 * Shows a pop-up tool window for editing a grid cell value made of three comma-separated numbers:
 * breadth, back and length. SetCellData places the window over the cell's drop-down area, stores
 * the callback and splits the value into the three boxes. Return closes the window and keeps the
 * edits, while Escape closes it and discards them. When the window closes, the callback receives
 * the joined text only if Escape was not pressed and all three boxes are non-empty. DropDownClosed
 * is raised on every close, and FormManager tracks the window from the moment it is shown until it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Architecture;
using Font = System.Drawing.Font;

namespace ValleLia.Commands.Architecture
{
	public class DropDownHaunchSize : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxLength;
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxBreadth;
		// テキスト ボックス
		private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxBack;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Makes OnClosed deliver the callback at most once, even if it runs again.
		/// </summary>
		private bool closed;
		/// <summary>
		/// Set only by the Escape key; tells OnClosed to skip the callback.
		/// </summary>
		private bool escape;
		/// <summary>
		/// Receives the combined "breadth,back,length" text when the window closes.
		/// </summary>
		private ValueChangedEventHandler eventHandler;
            
		public DropDownHaunchSize () : base()
		{
			bool register = false;
			try {
				this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                register = true;
			}
			finally {
				if (register == false) {
					base.Dispose(true);
				}
			}
		}
        #region 終了処理
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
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

        #region Windows フォーム デザイナで生成されたコード 

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(DropDownHaunchSize));
            this.textBoxBreadth = new TextBoxWithHeadline();
            this.textBoxLength = new TextBoxWithHeadline();
            this.textBoxBack = new TextBoxWithHeadline();
            base.SuspendLayout();
            resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
            this.textBoxBreadth.MaxLength = 23;
            this.textBoxBreadth.Name = "textBoxBreadth";
            this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.textBoxLength, "textBoxLength");
            this.textBoxLength.MaxLength = 23;
            this.textBoxLength.Name = "textBoxLength";
            this.textBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.textBoxBack, "textBoxBack");
            this.textBoxBack.MaxLength = 23;
            this.textBoxBack.Name = "textBoxBack";
            this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.textBoxBack);
            this.Controls.Add(this.textBoxLength);
            this.Controls.Add(this.textBoxBreadth);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.Name = "DropDownHaunchSize";
            this.ShowInTaskbar = false;
            base.ResumeLayout(false);
        }
        #endregion
        #endregion

        public event System.EventHandler DropDownClosed;
		
		/// <summary>
		/// Copies the delegate to a local before the null check and invokes it with the given
		/// arguments.
		/// </summary>
		protected void raise_DropDownClosed (object value0, global::System.EventArgs value1)
		{
			System.EventHandler eventDelegate = this.DropDownClosed;
			if (eventDelegate != null) {
				eventDelegate(value0, value1);
			}
		}
		
		/// <summary>
		/// Reads and writes the box's parsed value directly, without going through the callback or
		/// the comma format.
		/// </summary>
		public double Breadth
		{
			get
			{
				double valueDouble = this.textBoxBreadth.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxBreadth.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		
		public double Back
		{
			get
			{
				double valueDouble = this.textBoxBack.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxBack.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		
		public double Length
		{
			get
			{
				double valueDouble = this.textBoxLength.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.textBoxLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The window widens to the cell width when it is narrower but never shrinks. An empty
		/// value clears all three boxes. A non-empty value needs at least three comma-separated
		/// parts; for example "200,50,300" fills breadth 200, back 50 and length 300, and any parts
		/// beyond the third are ignored.
		/// </summary>
		public void SetCellData (System.Drawing.Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
		{
			this.eventHandler = eventHandler;
			string[] array = value.Split(new char[] {
				','
			});
			if (cellBounds.Width > this.Width) {
				this.Width = cellBounds.Width;
			}
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);
			base.Bounds = dropDownBounds;
			if (string.IsNullOrEmpty(value)) {
				this.textBoxBreadth.Text = "";
				this.textBoxBack.Text = "";
				this.textBoxLength.Text = "";
			}
			else {
				this.textBoxBreadth.Text = array[0];
				this.textBoxBack.Text = array[1];
				this.textBoxLength.Text = array[2];
			}
			GC.KeepAlive(this);
		}
		
		public void SetEnabled ([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool mode, ValleLia.Entities.Architecture.ABeam.HaunchStyle haunchStyle)
		{
			// Back and length are always editable; breadth is editable only when mode is true and
			// the haunch style is Horizontal or VerticalAndHorizontal.
			this.textBoxBack.Enabled = true;
			this.textBoxLength.Enabled = true;
			if (mode && (
				haunchStyle == ValleLia.Entities.Architecture.ABeam.HaunchStyle.Horizontal
				|| haunchStyle == ValleLia.Entities.Architecture.ABeam.HaunchStyle.VerticalAndHorizontal
				)) {
				this.textBoxBreadth.Enabled = true;
			}
			else {
				this.textBoxBreadth.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returning true consumes Return and Escape, so the form does not process them further;
		/// all other keys get the default handling.
		/// </summary>
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		protected override bool ProcessDialogKey (System.Windows.Forms.Keys keyData)
		{
			if (keyData == System.Windows.Forms.Keys.Return) {
                Close();
                return true;
			}
			if (keyData == System.Windows.Forms.Keys.Escape) {
				this.escape = true;
                Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		
		protected override void OnShown ( System.EventArgs e )
		{
			base.OnShown(e);
            // Registered only after the base OnShown has run; OnClosed removes the registration.
            ValleLia.Application.FormManager.AddDropDown(this);
		}
		
		protected override void OnClosed ( System.EventArgs e )
		{
			base.OnClosed(e);
            ValleLia.Application.FormManager.Remove(this);
			if (!this.closed) {
				this.closed = true;
				// Example: boxes holding "200", "50" and "" give no callback, because the length
				// box is empty.
				if (!this.escape
					&& this.eventHandler != null
					&& !string.IsNullOrEmpty(this.textBoxBreadth.Text)
					&& !string.IsNullOrEmpty(this.textBoxBack.Text)
					&& !string.IsNullOrEmpty(this.textBoxLength.Text)) {
					this.eventHandler(this.textBoxBreadth.Text + "," + this.textBoxBack.Text + "," + this.textBoxLength.Text);
				}
			}
			// Raised whether or not the callback ran, including after Escape.
			raise_DropDownClosed(null, null);
		}

		/// <summary>
		/// Enter moves focus through length, breadth and back, in that order.
		/// </summary>
		public virtual void MoveFocusByEnterKey (MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxLength, 0);
			list.Add(this.textBoxBreadth, 0);
			list.Add(this.textBoxBack, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the designer components first, and the finally block makes sure
		/// base.Dispose(true) runs even if that throws.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				try {
                    this.DisposeComponents();
                }
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
	}
}
