/*
 * A small tool-window drop-down without a control box that lets the user turn nine display options
 * on or off with check boxes and pick one of three power-supply choices from a list. Callers read
 * and write these values through the Stem* properties. Pressing Enter or Escape closes the window.
 * The form registers itself with FormManager when shown, and on close it unregisters and raises
 * DropDownClosed so the owner can collect the values. The Outline and Detail check-box handlers
 * keep at least one of those two options checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// DropDownStemSetting の概略の説明です。
	/// </summary>
	public class DropDownStemSetting : System.Windows.Forms.Form
	{
		ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
		System.Windows.Forms.GroupBox groupBoxDisp;
		System.Windows.Forms.CheckBox checkBoxEtc;
		System.Windows.Forms.CheckBox checkBoxServicespace;
		System.Windows.Forms.CheckBox checkBoxFix;
		System.Windows.Forms.CheckBox checkBoxArrange;
		System.Windows.Forms.CheckBox checkBoxNote;
		System.Windows.Forms.CheckBox checkBoxSize;
		System.Windows.Forms.CheckBox checkBoxBasis;
		System.Windows.Forms.CheckBox checkBoxDetail;
		System.Windows.Forms.CheckBox checkBoxOutline;
		private System.ComponentModel.Container components = null;

		public DropDownStemSetting()
		{
			// The combo box is created inside InitializeComponent, so the three choices can only
			// be added after that call.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			comboBoxWithHeadline1.Items.Add("50ヘルツ電源");
			comboBoxWithHeadline1.Items.Add("60ヘルツ電源");
			comboBoxWithHeadline1.Items.Add("条件なし");
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownStemSetting));
			this.comboBoxWithHeadline1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBoxDisp = new System.Windows.Forms.GroupBox();
			this.checkBoxEtc = new System.Windows.Forms.CheckBox();
			this.checkBoxServicespace = new System.Windows.Forms.CheckBox();
			this.checkBoxFix = new System.Windows.Forms.CheckBox();
			this.checkBoxArrange = new System.Windows.Forms.CheckBox();
			this.checkBoxNote = new System.Windows.Forms.CheckBox();
			this.checkBoxSize = new System.Windows.Forms.CheckBox();
			this.checkBoxBasis = new System.Windows.Forms.CheckBox();
			this.checkBoxDetail = new System.Windows.Forms.CheckBox();
			this.checkBoxOutline = new System.Windows.Forms.CheckBox();
			this.groupBoxDisp.SuspendLayout();
			this.SuspendLayout();
			//
			// comboBoxWithHeadline1
			//
			resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
			this.comboBoxWithHeadline1.MaxLength = 32766;
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			//
			// groupBoxDisp
			//
			resources.ApplyResources(this.groupBoxDisp, "groupBoxDisp");
			this.groupBoxDisp.Controls.Add(this.checkBoxEtc);
			this.groupBoxDisp.Controls.Add(this.checkBoxServicespace);
			this.groupBoxDisp.Controls.Add(this.checkBoxFix);
			this.groupBoxDisp.Controls.Add(this.checkBoxArrange);
			this.groupBoxDisp.Controls.Add(this.checkBoxNote);
			this.groupBoxDisp.Controls.Add(this.checkBoxSize);
			this.groupBoxDisp.Controls.Add(this.checkBoxBasis);
			this.groupBoxDisp.Controls.Add(this.checkBoxDetail);
			this.groupBoxDisp.Controls.Add(this.checkBoxOutline);
			this.groupBoxDisp.Name = "groupBoxDisp";
			this.groupBoxDisp.TabStop = false;
			//
			// checkBoxEtc
			//
			resources.ApplyResources(this.checkBoxEtc, "checkBoxEtc");
			this.checkBoxEtc.Name = "checkBoxEtc";
			this.checkBoxEtc.UseVisualStyleBackColor = true;
			//
			// checkBoxServicespace
			//
			resources.ApplyResources(this.checkBoxServicespace, "checkBoxServicespace");
			this.checkBoxServicespace.Name = "checkBoxServicespace";
			this.checkBoxServicespace.UseVisualStyleBackColor = true;
			//
			// checkBoxFix
			//
			resources.ApplyResources(this.checkBoxFix, "checkBoxFix");
			this.checkBoxFix.Name = "checkBoxFix";
			this.checkBoxFix.UseVisualStyleBackColor = true;
			//
			// checkBoxArrange
			//
			resources.ApplyResources(this.checkBoxArrange, "checkBoxArrange");
			this.checkBoxArrange.Name = "checkBoxArrange";
			this.checkBoxArrange.UseVisualStyleBackColor = true;
			//
			// checkBoxNote
			//
			resources.ApplyResources(this.checkBoxNote, "checkBoxNote");
			this.checkBoxNote.Name = "checkBoxNote";
			this.checkBoxNote.UseVisualStyleBackColor = true;
			//
			// checkBoxSize
			//
			resources.ApplyResources(this.checkBoxSize, "checkBoxSize");
			this.checkBoxSize.Name = "checkBoxSize";
			this.checkBoxSize.UseVisualStyleBackColor = true;
			//
			// checkBoxBasis
			//
			resources.ApplyResources(this.checkBoxBasis, "checkBoxBasis");
			this.checkBoxBasis.Name = "checkBoxBasis";
			this.checkBoxBasis.UseVisualStyleBackColor = true;
			//
			// checkBoxDetail
			//
			resources.ApplyResources(this.checkBoxDetail, "checkBoxDetail");
			this.checkBoxDetail.Name = "checkBoxDetail";
			this.checkBoxDetail.UseVisualStyleBackColor = true;
			this.checkBoxDetail.CheckedChanged += new System.EventHandler(this.checkBoxDetail_CheckedChanged);
			//
			// checkBoxOutline
			//
			resources.ApplyResources(this.checkBoxOutline, "checkBoxOutline");
			this.checkBoxOutline.Name = "checkBoxOutline";
			this.checkBoxOutline.UseVisualStyleBackColor = true;
			this.checkBoxOutline.CheckedChanged += new System.EventHandler(this.checkBoxOutline_CheckedChanged);
			//
			// DropDownStemSetting
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.comboBoxWithHeadline1);
			this.Controls.Add(this.groupBoxDisp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownStemSetting";
			this.ShowInTaskbar = false;
			this.groupBoxDisp.ResumeLayout(false);
			this.groupBoxDisp.PerformLayout();
			this.ResumeLayout(false);
		}

		#region 画面クローズ

		private void OnDispose()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Components are released only when disposing is true, and the try/finally makes sure
		/// base.Dispose still runs if releasing them throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					OnDispose();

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

		private bool closed = false;

		private bool escape = false;

		/// <summary>
		/// Enter and Escape are both handled here and return true, so the form consumes them and no
		/// child control receives them. Only Escape also sets the escape flag. All other keys go to
		/// the default processing.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if(keyData == Keys.Return)
			{
				this.Close ();
				return true;
			}
			else if(keyData == Keys.Escape)
			{
				escape = true;
				this.Close ();
				return true;
			}

			return base.ProcessDialogKey (keyData);
		}

		/// <summary>
		/// ドロップダウンウィンドウが表示される時のメソッドです。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);

			// This registration is undone by the FormManager.Remove call in OnClosed.
			ValleLia.Application.FormManager.AddDropDown(this);
		}

		/// <summary>
		/// ドロップダウンウィンドウが閉じられる時のメソッドです。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			ValleLia.Application.FormManager.Remove(this);

			// The event is raised after the form has been removed from FormManager, with a null
			// sender and null arguments, so handlers cannot rely on either.
			OnDropDownClosed(null,null);
		}

		/// <summary>
		/// ドロップダウンウィンドウが閉じられる時のイベントハンドラです。
		/// </summary>
		public event EventHandler DropDownClosed = null;

		protected void OnDropDownClosed(object sender, EventArgs e)
		{
			// Copying to a local means a handler that unsubscribes between the null check and the
			// call cannot cause a null invocation.
			EventHandler handler = DropDownClosed;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		#endregion

		#region セル設定

		ValleLia.Forms.ValueChangedEventHandler eventHandler = null;

		/// <summary>
		/// コンボボックスのプロパティを設定します。
		/// </summary>
		/// <param name="cellBounds">表示位置を示す矩形</param>
		/// <param name="value">コンボボックスの初期値</param>
		/// <param name="eventHandler">イベントハンドラ</param>
		public void SetCellData(System.Drawing.Rectangle cellBounds, string value
			, ValleLia.Forms.ValueChangedEventHandler eventHandler)
		{
		}

		#endregion

		/// <summary>
		/// Each Stem* property maps directly to one check box's Checked state. Setting StemOutline
		/// or StemDetail to false can trigger the handlers below, which turn the other option back
		/// on.
		/// </summary>
		public bool StemOutline
		{
			get
			{
				return checkBoxOutline.Checked;
			}
			set
			{
				checkBoxOutline.Checked = value;
			}
		}

		public bool StemDetail
		{
			get
			{
				return checkBoxDetail.Checked;
			}
			set
			{
				checkBoxDetail.Checked = value;
			}
		}

		public bool StemBasis
		{
			get
			{
				return checkBoxBasis.Checked;
			}
			set
			{
				checkBoxBasis.Checked = value;
			}
		}

		public bool StemSize
		{
			get
			{
				return checkBoxSize.Checked;
			}
			set
			{
				checkBoxSize.Checked = value;
			}
		}

		public bool StemNote
		{
			get
			{
				return checkBoxNote.Checked;
			}
			set
			{
				checkBoxNote.Checked = value;
			}
		}

		public bool StemArrange
		{
			get
			{
				return checkBoxArrange.Checked;
			}
			set
			{
				checkBoxArrange.Checked = value;
			}
		}


		public bool StemFix
		{
			get
			{
				return checkBoxFix.Checked;
			}
			set
			{
				checkBoxFix.Checked = value;
			}
		}

		public bool StemServicespace
		{
			get
			{
				return checkBoxServicespace.Checked;
			}
			set
			{
				checkBoxServicespace.Checked = value;
			}
		}

		public bool StemEtc
		{
			get
			{
				return checkBoxEtc.Checked;
			}
			set
			{
				checkBoxEtc.Checked = value;
			}
		}


		/// <summary>
		/// This returns and sets the combo box text rather than an index.
		/// </summary>
		public string StemElec
		{
			get
			{
				return comboBoxWithHeadline1.Text;
			}
			set
			{
				comboBoxWithHeadline1.Text = value;
			}
		}
		protected void checkBoxOutline_CheckedChanged(object sender, EventArgs e)
		{
        
			// Example: Outline is checked and Detail is not, and the user clears Outline. Both are
			// now false, so Detail is forced on. That change fires the Detail handler, which sees
			// Detail checked and does nothing, so the two handlers cannot loop.
			if(checkBoxOutline.Checked == false && checkBoxDetail.Checked == false)
			{
				checkBoxDetail.Checked = true;
			}
		}

		protected void checkBoxDetail_CheckedChanged(object sender, EventArgs e)
		{
        
			// This mirrors the Outline handler: clearing Detail while Outline is off turns Outline
			// back on.
			if(checkBoxOutline.Checked == false && checkBoxDetail.Checked == false)
			{
				checkBoxOutline.Checked = true;
			}
		}
	}
}
