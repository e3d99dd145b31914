/*
 * Form that hosts a symbol ratio panel built from a symbol size, given either as one value or as a
 * separate width and height, and lets the caller read the edited ratio back. Each constructor with
 * sizes first runs the parameterless one, which builds the OK and Cancel buttons. It then creates
 * the panel and gives it the starting ratio. The panel is added to the form and the client area is
 * sized only when the form loads. The getters read from the panel field, which stays null if only
 * the parameterless constructor is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Tools;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
	public class UserPartsCreateItemSymbolRatioDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		private EventHandler dropDownClosed;
		private ISymbolRatioByViewScalePanel symbolRatioByViewScalePanel;

		/// <summary>
		/// If setup throws, the finally block disposes the base form before the exception leaves.
		/// The flag is set only after every step has run.
		/// </summary>
		public UserPartsCreateItemSymbolRatioDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
            bool dispose = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // Replaces the borderless style set in InitializeComponent, so the form shows a
                // fixed single border.
                this.FormBorderStyle = FormBorderStyle.FixedSingle;

                dispose = true;
            }
            finally
            {
                if (!dispose)
                {
                    base.Dispose(true);
                }
            }
		}
		public UserPartsCreateItemSymbolRatioDialog(SymbolRatioByViewScale symbolRatioByViewScale, double symbolSizeW, double symbolSizeH)
			:this()
		{
            bool dispose = false;
            // Creates the panel with separate width and height sizes and gives it the starting
            // ratio. Any exception disposes the whole form through IDisposable.
            try
            {
                (symbolRatioByViewScalePanel = SymbolRatioByViewScalePanel.Create(false, symbolSizeW, symbolSizeH)).SymbolRatioByViewScale = symbolRatioByViewScale;
                GC.KeepAlive(this);
                dispose = true;
            }
            finally
            {
                if (!dispose)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        public UserPartsCreateItemSymbolRatioDialog(SymbolRatioByViewScale symbolRatioByViewScale, double symbolSize)
            : this()
        {
            bool dispose = false;
            // Same as above, but for a single symbol size.
            try
            {
                (symbolRatioByViewScalePanel = SymbolRatioByViewScalePanel.Create(false, symbolSize)).SymbolRatioByViewScale = symbolRatioByViewScale;
                GC.KeepAlive(this);
                dispose = true;
            }
            finally
            {
                if (!dispose)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }


		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void Dispose_()
		{
			// InitializeComponent never assigns components, so this check guards the release.
			if( components != null )
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateItemSymbolRatioDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// buttonCancel
			//
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            //
			// buttonOK
			//
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            //
			// UserPartsCreateItemSymbolRatioDialog
			//
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UserPartsCreateItemSymbolRatioDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.UserPartsCreateItemSymbolRatioDialog_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reads the ratio from the panel at call time, so it reflects edits made while the form
		/// was shown. The W and H variants below read the separate width and height ratios the same
		/// way.
		/// </summary>
		public SymbolRatioByViewScale GetSymbolRatioByViewScale()
		{
			SymbolRatioByViewScale ratio = symbolRatioByViewScalePanel.SymbolRatioByViewScale;
			GC.KeepAlive(this);
			return ratio;
		}
		public SymbolRatioByViewScale GetSymbolRatioByViewScaleW()
		{
			SymbolRatioByViewScale ratio = symbolRatioByViewScalePanel.SymbolRatioByViewScaleW;
			GC.KeepAlive(this);
			return ratio;
		}
		public SymbolRatioByViewScale GetSymbolRatioByViewScaleH()
		{
			SymbolRatioByViewScale ratio = symbolRatioByViewScalePanel.SymbolRatioByViewScaleH;
			GC.KeepAlive(this);
			return ratio;
		}
		public bool IsSymbolSizeWH()
		{
			bool isWHMode = symbolRatioByViewScalePanel.IsWHMode;
			GC.KeepAlive(this);
			return isWHMode;
		}

		/// <summary>
		/// A disposing call releases components first and still reaches the base form in finally if
		/// that throws. A finalizer call goes straight to the base.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
                try
                {
                    this.Dispose_();
                }
                finally
                {
                    base.Dispose(true);
                }
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void UserPartsCreateItemSymbolRatioDialog_Load(object sender, System.EventArgs e)
		{
            // Only a panel that is a UserControl is shown and sized. Otherwise the form keeps its
            // designer size.
            UserControl view = symbolRatioByViewScalePanel as UserControl;
            if (view != null)
            {
                // Places the panel 12 logical pixels from the top-left corner. The client size
                // then adds 24 for both margins, plus the OK button height and 4 more. For
                // example, where ToDevice leaves values unchanged, a 200x100 panel with a 23-pixel
                // button gives a client area of 224 by 151.
                Point location = Application.DpiHelper.ToDevice(new Point(12, 12));
                view.Location = location;
                view.TabIndex = 1;
                Controls.Add(view);

                Size clientSize = view.ClientSize;
                clientSize.Width += Application.DpiHelper.ToDevice(24);
                clientSize.Height += Application.DpiHelper.ToDevice(24);
                int num = this.buttonOK.Height;
                int height = clientSize.Height + num;
                clientSize.Height = Application.DpiHelper.ToDevice(4) + height;
                ClientSize = clientSize;
            }
        }

        public event EventHandler DropDownClosed
        {
            // Synchronized locks the instance, so concurrent add and remove calls cannot lose a
            // handler while combining delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.dropDownClosed = (EventHandler)Delegate.Combine(this.dropDownClosed, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.dropDownClosed = (EventHandler)Delegate.Remove(this.dropDownClosed, value);
                GC.KeepAlive(this);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DropDownClosed(object value0, System.EventArgs value1)
        {
            // Copies the delegate first, so a handler removed on another thread between the check
            // and the call cannot cause a null invocation.
            EventHandler eventHandler = this.dropDownClosed;
            if (eventHandler != null)
            {
                eventHandler(value0, value1);
            }
        }
    }
}
