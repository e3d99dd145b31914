/*
 * Shows a given bitmap in a dialog whose one button both accepts and cancels; if setup throws, the
 * form disposes itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Shading
{
	public partial class SceneCommentZoomDialog : Form
	{
		public SceneCommentZoomDialog( Bitmap thumbnail )
		{
			bool normal = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont( (ContainerControl)this );
				this.pictureBoxThumbnail.Image = thumbnail;
				normal = true;
			}
			finally
			{
				if ( !normal ) base.Dispose( true );
			}
		}
	}
}
