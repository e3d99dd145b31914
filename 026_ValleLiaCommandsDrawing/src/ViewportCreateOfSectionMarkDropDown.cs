/*
 * A borderless pop-up form for editing a section mark's length, its arrow width and length, and
 * its text format, billboard and background settings. Its properties hold no state of their own;
 * each one reads or writes a control directly. A caller therefore sets them before showing the
 * form and reads them back in a ParamChanged handler. Every edit in these controls raises
 * ParamChanged with the form as sender. The form registers with FormManager when shown, removes
 * itself when closed, and closes on Enter or Escape.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.ComponentModel;

using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities.Drawing;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	public class ViewportCreateOfSectionMarkDropDown : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.TextFormatSettingButton textFormatSettingButton;
		private ValleLia.Forms.Controls.ValueBox                markLengthValueBox;
		private ValleLia.Forms.Controls.ValueBox                markArrowLValueBox;
		private ValleLia.Forms.Controls.ValueBox                markArrowWValueBox;
		private System.Windows.Forms.Label                    label1;
		private System.Windows.Forms.Label                    label2;
		private System.Windows.Forms.Label                    label3;
		private System.Windows.Forms.Label                    label4;
		private System.ComponentModel.Container               components;


		public ViewportCreateOfSectionMarkDropDown()
		{
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);
				// Set after InitializeComponent, so it overrides the borderless style set there.
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

				// Preset choices only; the boxes are Editable, so other values can still be typed
				// in.
				this.markLengthValueBox.Items.Add( "6");
				this.markLengthValueBox.Items.Add( "8");
				this.markLengthValueBox.Items.Add( "10");
				this.markLengthValueBox.Items.Add( "12");
				this.markLengthValueBox.Items.Add( "14");

				this.markArrowLValueBox.Items.Add( "2");
				this.markArrowLValueBox.Items.Add( "3");
				this.markArrowLValueBox.Items.Add( "4");
				this.markArrowLValueBox.Items.Add( "5");
				this.markArrowLValueBox.Items.Add( "6");

				this.markArrowWValueBox.Items.Add( "1");
				this.markArrowWValueBox.Items.Add( "2");
				this.markArrowWValueBox.Items.Add( "3");
		}

		protected override void Dispose( bool disposing)
		{
				if( disposing)
				{
					if( components != null)
					{
						components.Dispose();
					}
				}

				base.Dispose( disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportCreateOfSectionMarkDropDown));
			this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
			this.markLengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.markArrowLValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.markArrowWValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// textFormatSettingButton
			// 
			resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
			this.textFormatSettingButton.ArchiBalloonATypeName = null;
			this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
			this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
			this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
			this.textFormatSettingButton.EnabledBillboard = true;
			this.textFormatSettingButton.EnabledStandardScale = false;
			this.textFormatSettingButton.Name = "textFormatSettingButton";
			this.textFormatSettingButton.VisibleHMargin = false;
			this.textFormatSettingButton.VisibleLnVacancy = false;
			this.textFormatSettingButton.VisibleVMargin = false;
			this.textFormatSettingButton.TextFormatSpuitButtonClick += new System.EventHandler(this.TextFormatSettingButton_TextFormatSpuitButtonClick);
			this.textFormatSettingButton.TextFormatChanged += new System.EventHandler(this.TextFormatSettingButton_TextFormatChanged);
			// 
			// markLengthValueBox
			// 
			resources.ApplyResources(this.markLengthValueBox, "markLengthValueBox");
			this.markLengthValueBox.Name = "markLengthValueBox";
			this.markLengthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.markLengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
			this.markLengthValueBox.ValueChanged += new System.EventHandler(this.MarkLengthValueBox_ValueChanged);
			// 
			// markArrowLValueBox
			// 
			resources.ApplyResources(this.markArrowLValueBox, "markArrowLValueBox");
			this.markArrowLValueBox.Name = "markArrowLValueBox";
			this.markArrowLValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.markArrowLValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
			this.markArrowLValueBox.ValueChanged += new System.EventHandler(this.MarkArrowLValueBox_ValueChanged);
			// 
			// markArrowWValueBox
			// 
			resources.ApplyResources(this.markArrowWValueBox, "markArrowWValueBox");
			this.markArrowWValueBox.Name = "markArrowWValueBox";
			this.markArrowWValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.markArrowWValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
			this.markArrowWValueBox.ValueChanged += new System.EventHandler(this.MarkArrowWValueBox_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label4.Name = "label4";
			// 
			// ViewportCreateOfSectionMarkDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.markLengthValueBox);
			this.Controls.Add(this.markArrowWValueBox);
			this.Controls.Add(this.textFormatSettingButton);
			this.Controls.Add(this.markArrowLValueBox);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewportCreateOfSectionMarkDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Raised with null event args on every value change, every text format change and the
		/// spuit button click. The sender is always this form.
		/// </summary>
		public event EventHandler ParamChanged;

		public double MarkLength
		{
			get
			{
				double length = this.markLengthValueBox.ValueDouble;
				return length;
			}
			set
			{
				this.markLengthValueBox.ValueDouble = value;
			}
		}

		public double MarkArrowW
		{
			get
			{
				double w = this.markArrowWValueBox.ValueDouble;
				return w;
			}
			set
			{
				this.markArrowWValueBox.ValueDouble = value;
			}
		}

		public double MarkArrowL
		{
			get
			{
				double l = this.markArrowLValueBox.ValueDouble;
				return l;
			}
			set
			{
				this.markArrowLValueBox.ValueDouble = value;
			}
		}
		
		public TextFormatSetting TextFormatSetting
		{
			get
			{
				TextFormatSetting setting = this.textFormatSettingButton.TextFormat;
				return setting;
			}
			set
			{
				this.textFormatSettingButton.TextFormat = value;
			}
		}

		public bool TextBillboard
		{
			get
			{
				return this.textFormatSettingButton.Billboard;
			}
			set
			{
				this.textFormatSettingButton.Billboard = value;
			}
		}

		public bool TextBackground
		{
			get
			{
				return this.textFormatSettingButton.Background;
			}
			set
			{
				this.textFormatSettingButton.Background = value;
			}
		}

		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			Size dropDownSize = new Size();
			dropDownSize.Width  = this.Width;
			dropDownSize.Height = this.Height;

			// When dropup is true, the form is placed above cellBounds, otherwise below it, using
			// the form's current size. The one-argument overload always places it below.
			if( dropup)
			{
				Rectangle popupBounds = ValleLia.Forms.ControlPaint.GetDropUpBounds( cellBounds, dropDownSize);
				this.Bounds = popupBounds;
			}
			else
			{
				Rectangle popupBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds( cellBounds, dropDownSize);
				this.Bounds = popupBounds;
			}
		}

		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds( cellBounds, false);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter and Escape both simply close the form. Edits have already gone out through
			// ParamChanged, so Escape does not undo them.
			if(keyData == Keys.Return)
			{
				this.Close();
				return true;
			}
			if(keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);

			// Pairs with FormManager.Remove in OnClosed, so the form stays registered only while
			// it is shown.
			FormManager.AddDropDown( this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			FormManager.Remove( this);
		}

		private void TextFormatSettingButton_TextFormatSpuitButtonClick(object sender, System.EventArgs e)
		{
				// The spuit click is reported the same way as a format change, so a listener
				// rereads every property after it.
				if( this.ParamChanged != null)
				{
					this.ParamChanged( this, null);
				}
		}

		private void TextFormatSettingButton_TextFormatChanged(object sender, System.EventArgs e)
		{
			if( this.ParamChanged != null)
			{
				this.ParamChanged( this, null);
			}
		}
		
		private void MarkLengthValueBox_ValueChanged(object sender, System.EventArgs e)
		{
				if( this.ParamChanged != null)
				{
					this.ParamChanged( this, null);
				}
		}

		private void MarkArrowWValueBox_ValueChanged(object sender, System.EventArgs e)
		{
				if( this.ParamChanged != null)
				{
					this.ParamChanged( this, null);
				}
		}

		private void MarkArrowLValueBox_ValueChanged(object sender, System.EventArgs e)
		{
				if( this.ParamChanged != null)
				{
					this.ParamChanged( this, null);
				}
		}
	}
}
