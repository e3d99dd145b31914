/*
 * Holds a symbol size text box and a split button tied to a standard scale value kept by the
 * panel. The main part of the button opens a StandardScaleDialog placed as a drop-down under the
 * button and passes it the current scale and size. The scale is taken back only when the dialog
 * returns OK. The arrow part opens a menu whose reset item raises EventSizeReset; the panel itself
 * changes nothing then. AcquireParameters and UpdateParameters load and save the scale in the
 * application parameters.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ValleLia.Forms.Controls;

using static ValleLia.Application;

namespace ValleLia.Commands.Parts {
	public class SymbolCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel {
		public double SymbolSize {
			get { return textBoxSize.ValueDouble; }
			set { textBoxSize.ValueDouble = value; }
		}

		/// <summary>
		/// A plain stored value. It reaches the user only through the dialog opened by the main
		/// button.
		/// </summary>
		public double StandardScale {
			get { return standardScale; }
			set { standardScale = value; }
		}

		/// <summary>
		/// Raised with this panel as sender and a null EventArgs, so handlers must not dereference
		/// e.
		/// </summary>
		public event System.EventHandler EventSizeReset;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize;
		private ValleLia.Forms.Controls.SplitFlatButton buttonEtc;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripReset;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemReset;

		#region Instance Variables
		/// <summary>
		/// デザイナー サポートに必要です
		/// </summary>
		private System.ComponentModel.IContainer components;

		private double standardScale;
		private StandardScaleDialog dlgStyle;

		/// <summary>
		///  ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public SymbolCreatePanel() {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			Text = "图例尺寸";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose (disposing);
			}
		}

		#endregion

		#region InitializeComponent
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SymbolCreatePanel));
			this.textBoxSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonEtc = new ValleLia.Forms.Controls.SplitFlatButton();
			this.contextMenuStripReset = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemReset = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripReset.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxSize
			// 
			resources.ApplyResources(this.textBoxSize, "textBoxSize");
			this.textBoxSize.Name = "textBoxSize";
			this.textBoxSize.ValueType = ValleLia.Forms.Controls.ValueType.Direct;
			// 
			// buttonEtc
			// 
			resources.ApplyResources(this.buttonEtc, "buttonEtc");
			this.buttonEtc.FlatStyle = false;
			this.buttonEtc.HelpTopic = null;
			this.buttonEtc.Name = "buttonEtc";
			this.buttonEtc.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Right;
			this.buttonEtc.DropDownButtonClick += new System.EventHandler(this.buttonReset_DropDownButtonClick);
			this.buttonEtc.ButtonClick += new System.EventHandler(this.buttonEtc_Click);
			// 
			// contextMenuStripReset
			// 
			resources.ApplyResources(this.contextMenuStripReset, "contextMenuStripReset");
			this.contextMenuStripReset.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemReset});
			this.contextMenuStripReset.Name = "contextMenuStripSetting";
			// 
			// toolStripMenuItemReset
			// 
			resources.ApplyResources(this.toolStripMenuItemReset, "toolStripMenuItemReset");
			this.toolStripMenuItemReset.Name = "toolStripMenuItemReset";
			this.toolStripMenuItemReset.Click += new System.EventHandler(this.toolStripMenuItemReset_Click);
			// 
			// SymbolCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonEtc);
			this.Controls.Add(this.textBoxSize);
			this.Name = "SymbolCreatePanel";
			this.contextMenuStripReset.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Instance Methods
		///<summary>
		/// Parameters/Regeditからに各設定値を読み出します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void AcquireParameters() {
			// -1 is passed as the default for when no value is stored.
			StandardScale
				= ValleLia.Application.Parameters.GetDouble(
					"CmdPanel.General.SymbolCreatePanel.StandardScale", -1);
		}

		///<summary>
		/// ParametersやRegeditへ各設定値を保存します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void UpdateParameters() {
			ValleLia.Application.Parameters.set_Double(
				"CmdPanel.General.SymbolCreatePanel.StandardScale", StandardScale);
		}
		#endregion

		private void buttonEtc_Click(object sender, System.EventArgs e) {
			System.Drawing.Rectangle rBounds;
			System.Drawing.Size sDropDown;

			dlgStyle = new StandardScaleDialog();
			sDropDown = dlgStyle.Size;
			rBounds = buttonEtc.Bounds; 

			// Converts the button bounds to screen coordinates, and GetDropDownBounds places a
			// rectangle of the dialog's size against them.
			rBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(
				this.RectangleToScreen(rBounds), sDropDown);

			dlgStyle.Bounds = rBounds;

			dlgStyle.StandardScale = this.StandardScale;
			// The dialog takes the size as text, so the double is converted here.
			string symbolSize = this.SymbolSize.ToString();
			dlgStyle.SymbolSize = symbolSize;
			if (ModalDialog.Show(dlgStyle) == DialogResult.OK) {
				// Cancel leaves StandardScale unchanged, and the size is never written back from
				// the dialog.
				this.StandardScale = dlgStyle.StandardScale;
			}
			// A new dialog is built on every click, and the field is cleared once it has closed.
			dlgStyle = null;
		}

		private void buttonReset_DropDownButtonClick(object sender, System.EventArgs e) {
			// Opens the menu at the button's lower-left corner, directly under it.
			contextMenuStripReset.Show(this.buttonEtc, 0, buttonEtc.Height);		
		}

		private void toolStripMenuItemReset_Click(object sender, System.EventArgs e) {
			// Copying to a local makes the null check and the call use the same handler list.
			EventHandler handler = EventSizeReset;
			if (handler != null) {
				handler(this, null);
			}
		}
	}
}
