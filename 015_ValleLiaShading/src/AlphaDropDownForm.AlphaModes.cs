namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ValleLia.Tools;

	/// <summary>
	/// The picks of the alpha drop-down: each picture shows the three modes (Alpha, Hide, Solid)
	/// side by side, image 1 to 3 marking the one in force; a click on a third picks that mode.
	/// </summary>
	public partial class AlphaDropDownForm : Form
	{
		/// <summary>The mode under a click: the picture's left, middle or right third.</summary>
		private static ShadingSettings.AlphaModes ModeAt(PictureBox pictureBox, MouseEventArgs e)
		{
			int width = Math.Max(1, pictureBox.ClientSize.Width);
			int index = Math.Min(2, Math.Max(0, e.X * 3 / width));
			return (ShadingSettings.AlphaModes)index;
		}

		/// <summary>The image marking the mode in force; the first one for a mode the pictures lack.</summary>
		private static Image ImageOf(ShadingSettings.AlphaModes mode, Image image1, Image image2, Image image3)
		{
			switch (mode)
			{
				case ShadingSettings.AlphaModes.Hide:
					return image2;
				case ShadingSettings.AlphaModes.Solid:
					return image3;
				default:
					return image1;
			}
		}

		private void RaiseAlphaModeChanged()
		{
			EventHandler handler = this.AlphaModeChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void AlphaInsulationWrapModePictureBox_Click(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			ValleLia.Application.ShadingSettings.AlphaOfInsulationWrapMode = ModeAt(this.alphaInsulationWrapModePictureBox, e);
			this.UpdateAlphaInsulationWrapImage();
			this.RaiseAlphaModeChanged();
		}

		private void AlphaResistCoverModePictureBox_Click(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			ValleLia.Application.ShadingSettings.AlphaOfResistCoverMode = ModeAt(this.alphaResistCoverModePictureBox, e);
			this.UpdateAlphaResistCoverImage();
			this.RaiseAlphaModeChanged();
		}

		private void AlphaCoverModePictureBox_Click(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			ValleLia.Application.ShadingSettings.AlphaOfCoverMode = ModeAt(this.alphaCoverModePictureBox, e);
			this.UpdateAlphaCoverImage();
			this.RaiseAlphaModeChanged();
		}

		private void UpdateAlphaInsulationWrapImage()
		{
			this.alphaInsulationWrapModePictureBox.Image = ImageOf(ValleLia.Application.ShadingSettings.AlphaOfInsulationWrapMode,
				this.alphaInsulationWrap1Image, this.alphaInsulationWrap2Image, this.alphaInsulationWrap3Image);
		}

		private void UpdateAlphaResistCoverImage()
		{
			this.alphaResistCoverModePictureBox.Image = ImageOf(ValleLia.Application.ShadingSettings.AlphaOfResistCoverMode,
				this.alphaResistCover1Image, this.alphaResistCover2Image, this.alphaResistCover3Image);
		}

		private void UpdateAlphaCoverImage()
		{
			this.alphaCoverModePictureBox.Image = ImageOf(ValleLia.Application.ShadingSettings.AlphaOfCoverMode,
				this.alphaCover1Image, this.alphaCover2Image, this.alphaCover3Image);
		}
	}
}
