/*
 * Groups Japanese constants for a grid-line setup dialog: full-width digit and letter sets, quote
 * characters, captions, tooltips, eyedropper prompts and validation messages. All fields are
 * const, so each reference is replaced by the literal when it is compiled, and a changed value
 * only appears in code that is rebuilt.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class ArchiBaseLineSettingCreate
				{
					/// <summary>
					/// The ten full-width digits run from zero to nine, so a character's index
					/// equals its digit value; index 3 is the full-width three.
					/// </summary>
					public const string fullNumbers = "０１２３４５６７８９";
					/// <summary>
					/// Each alphabet has 26 full-width letters in a-to-z order, so index 0 is a and
					/// index 25 is z in both the lowercase and uppercase sets.
					/// </summary>
					public const string fullAlphaS = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ";
					public const string fullAlphaL = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";
					/// <summary>
					/// Four quote characters: the ASCII apostrophe, the ASCII double quote, and the
					/// right single and right double curly quotes.
					/// </summary>
					public const string dashCode = "'\"’”";

					public const string Text01 = "建築";
					public const string Text02 = "通り芯";

					public const string ToolTipText01 = "リストの上下を入替え";
					public const string ToolTipText02 = "下に移動";
					public const string ToolTipText03 = "上に移動";
					public const string ToolTipText04 = "他の要素から書式､直径､間隔を取得します。";
					public const string ToolTipText05 = "文字間や記号の方向を設定します。";
					public const string ToolTipText06 = "ラバー表示の設定を開きます。";

					public const string ToolTipTitleText01 = "スポイト";
					public const string ToolTipTitleText02 = "詳細設定";
					public const string ToolTipTitleText03 = "設定";

					/// <summary>
					/// The three eyedropper prompts narrow in scope: circle, text or grid line,
					/// then circle or text only, then any element to reference.
					/// </summary>
					public const string SpuitText01 = "直径を参照する円、または書式を参照する文字、または通り芯を選択します";
					public const string SpuitText02 = "直径のサイズを参照する円、または書式を参照する文字を選択します";
					public const string SpuitText03 = "参照する要素を選択します";

					public const string Operation01 = "通り芯の左下の交点を指定します。";

					/// <summary>
					/// Zero spacing is a yes/no warning, while Error02 rejects anything below zero.
					/// </summary>
					public const string Warning01 = "間隔に０の値が設定されています。作図しますか？";
					public const string Error01 = "１つも通り芯が設定されていません。";
					public const string Error02 = "間隔に０未満の値は指定できません。";
				}
			}
		}
	}
}
