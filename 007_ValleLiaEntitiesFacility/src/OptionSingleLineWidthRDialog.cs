/*
 * Reuses the base width dialog under another caption, exposing Widths as HigeRWidths.
 */
namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 梯子(ひげ R)の描線幅を尺度ごとに設定するダイアログ
	/// </summary>
	public class OptionSingleLineWidthRDialog : OptionSingleLineWidthDialog
	{
		public OptionSingleLineWidthRDialog() : base("梯子の線幅")
		{
		}

		public short[] HigeRWidths
		{
			get { return Widths; }
			set { Widths = value; }
		}
	}
}
