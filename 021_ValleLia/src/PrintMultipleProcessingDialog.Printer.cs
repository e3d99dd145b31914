using System.Drawing.Printing;
using System.Windows.Forms;

namespace ValleLia
{
	public partial class PrintMultipleProcessingDialog
	{
		/// <summary>
		/// The dialog's orientation into the printer's page settings; with isShowDlg the printer's
		/// own settings (the print dialog) are shown first.
		/// </summary>
		private void SetPrinterProperty1( bool isShowDlg )
		{
			DefaultPageSettings.Landscape = IsLandscape;
			if( isShowDlg )
			{
				using( PrintDialog dialog = new PrintDialog() )
				{
					dialog.Document = PrintDocument;
					dialog.UseEXDialog = true;
					dialog.AllowSomePages = false;
					if( dialog.ShowDialog( this ) == DialogResult.OK )
					{
						IsLandscape = DefaultPageSettings.Landscape;
					}
				}
			}
			System.GC.KeepAlive( this );
		}

		/// <summary>
		/// As SetPrinterProperty1, with the page setup dialog (paper, orientation, margins) in place
		/// of the print dialog ("Print.SetPrinterProperty" 2).
		/// </summary>
		private void SetPrinterProperty2( bool isShowDlg )
		{
			DefaultPageSettings.Landscape = IsLandscape;
			if( isShowDlg )
			{
				using( PageSetupDialog dialog = new PageSetupDialog() )
				{
					dialog.Document = PrintDocument;
					dialog.AllowPrinter = true;
					if( dialog.ShowDialog( this ) == DialogResult.OK )
					{
						IsLandscape = DefaultPageSettings.Landscape;
					}
				}
			}
			System.GC.KeepAlive( this );
		}
	}
}
