/*
 * A small tool-window form offers three alpha modes as picture boxes, and single and double clicks
 * on each box go to that mode's handler. Initialize loads three images per mode by language image
 * key, then positions the form next to the given cell and runs the three image updates. The
 * updates run only after all nine images are loaded. The form registers itself with the form
 * manager when shown and removes itself when closed.
 */
namespace ValleLia.Shading
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class AlphaDropDownForm : Form
	{
		public event EventHandler AlphaModeChanged;

		private PictureBox alphaInsulationWrapModePictureBox;
		private PictureBox alphaResistCoverModePictureBox;
		private PictureBox alphaCoverModePictureBox;
		/// <summary>
		/// Disposed only on the disposing path of Dispose, which checks it for null first.
		/// </summary>
		private Container components;
		/// <summary>
		/// Each mode has three images, numbered 1 to 3, all assigned in Initialize.
		/// </summary>
		private Image alphaInsulationWrap1Image;
		private Image alphaInsulationWrap2Image;
		private Image alphaInsulationWrap3Image;
		private Image alphaResistCover1Image;
		private Image alphaResistCover2Image;
		private Image alphaResistCover3Image;
		private Image alphaCover1Image;
		private Image alphaCover2Image;
		private Image alphaCover3Image;

		public AlphaDropDownForm()
		{
			// If InitializeComponent throws, the partly built form is disposed so its controls and
			// handles are released; the bare throw keeps the original stack trace.
			try
			{
				this.InitializeComponent();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Layout is suspended and each picture box is inside BeginInit/EndInit while
		/// ApplyResources sets its properties from the resource entry named after it.
		/// MouseDoubleClick is wired to the same handler as MouseClick, so a quick second click is
		/// still handled.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AlphaDropDownForm));
			this.alphaInsulationWrapModePictureBox = new PictureBox();
			this.alphaResistCoverModePictureBox = new PictureBox();
			this.alphaCoverModePictureBox = new PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.alphaInsulationWrapModePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.alphaResistCoverModePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.alphaCoverModePictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// alphaInsulationWrapModePictureBox
			// 
			resources.ApplyResources(this.alphaInsulationWrapModePictureBox, "alphaInsulationWrapModePictureBox");
			this.alphaInsulationWrapModePictureBox.Name = "alphaInsulationWrapModePictureBox";
			this.alphaInsulationWrapModePictureBox.TabStop = false;
			this.alphaInsulationWrapModePictureBox.MouseClick += new MouseEventHandler(this.AlphaInsulationWrapModePictureBox_Click);
			this.alphaInsulationWrapModePictureBox.MouseDoubleClick += new MouseEventHandler(this.AlphaInsulationWrapModePictureBox_Click);
			// 
			// alphaResistCoverModePictureBox
			// 
			resources.ApplyResources(this.alphaResistCoverModePictureBox, "alphaResistCoverModePictureBox");
			this.alphaResistCoverModePictureBox.Name = "alphaResistCoverModePictureBox";
			this.alphaResistCoverModePictureBox.TabStop = false;
			this.alphaResistCoverModePictureBox.MouseClick += new MouseEventHandler(this.AlphaResistCoverModePictureBox_Click);
			this.alphaResistCoverModePictureBox.MouseDoubleClick += new MouseEventHandler(this.AlphaResistCoverModePictureBox_Click);
			// 
			// alphaCoverModePictureBox
			// 
			resources.ApplyResources(this.alphaCoverModePictureBox, "alphaCoverModePictureBox");
			this.alphaCoverModePictureBox.Name = "alphaCoverModePictureBox";
			this.alphaCoverModePictureBox.TabStop = false;
			this.alphaCoverModePictureBox.MouseClick += new MouseEventHandler(this.AlphaCoverModePictureBox_Click);
			this.alphaCoverModePictureBox.MouseDoubleClick += new MouseEventHandler(this.AlphaCoverModePictureBox_Click);
			// 
			// AlphaDropDownForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.alphaCoverModePictureBox);
			this.Controls.Add(this.alphaResistCoverModePictureBox);
			this.Controls.Add(this.alphaInsulationWrapModePictureBox);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "AlphaDropDownForm";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.alphaInsulationWrapModePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.alphaResistCoverModePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.alphaCoverModePictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		public void Initialize(Rectangle cellBounds)
		{
			string languageName;

			languageName = "CG\\AlphaResistCover1";
			this.alphaResistCover1Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaResistCover2";
			this.alphaResistCover2Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaResistCover3";
			this.alphaResistCover3Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);

			languageName = "CG\\AlphaInsulationWrap1";
			this.alphaInsulationWrap1Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaInsulationWrap2";
			this.alphaInsulationWrap2Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaInsulationWrap3";
			this.alphaInsulationWrap3Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);

			languageName = "CG\\AlphaCover1";
			this.alphaCover1Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaCover2";
			this.alphaCover2Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);
			languageName = "CG\\AlphaCover3";
			this.alphaCover3Image = ValleLia.Application.OtherImages.get_LanguageImage(languageName);

			// The size here comes from the resources applied in InitializeComponent, so it must be
			// read before Bounds is replaced.
			Size size = this.Size;
			Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			this.Bounds = bounds;

			// These calls run after all nine image fields are filled above.
			this.UpdateAlphaResistCoverImage();
			this.UpdateAlphaInsulationWrapImage();
			this.UpdateAlphaCoverImage();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Registration happens only once the form is on screen, and OnClosed undoes it.
			ValleLia.Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			ValleLia.Application.FormManager.Remove(this);
		}

		/// <summary>
		/// Both branches pass the same disposing flag on to the base, and components is released
		/// only when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}

				base.Dispose(true);
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
