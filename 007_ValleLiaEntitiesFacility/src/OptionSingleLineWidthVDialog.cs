/*
 * Reuses the base width dialog under another caption, exposing Widths as ValveWidths.
 */
namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 弁類の描線幅を尺度ごとに設定するダイアログ
	/// </summary>
	public class OptionSingleLineWidthVDialog : OptionSingleLineWidthDialog
	{
		public OptionSingleLineWidthVDialog() : base("弁類の線幅")
		{
		}

		public short[] ValveWidths
		{
			get { return Widths; }
			set { Widths = value; }
		}
	}
}
