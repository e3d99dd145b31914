using System;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The PDF export settings dialog as the PDF auto-export option opens it (EnableSettingMode):
	/// the same choices as the around-view PDF dialog, whose values it sets and reads back.
	/// </summary>
	public class ExportPDFDialog : ExportPDFFromAroundViewDialog
	{
		public ExportPDFDialog()
		{
			Text = "PDF 出力の設定";
			AcquireParameters();
		}
	}
}
