/*
 * Holds two Japanese interface strings as constants: a panel caption meaning "edit method" and a
 * prompt asking for the destination position.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class ArchiBaseLineModifyAngle
				{
					/// <summary>
					/// The partial outer classes let each file add one nested class, so this value
					/// is reached as
					/// LanguageText.Commands.Architecture.ArchiBaseLineModifyAngle.PanelText01.
					/// </summary>
					public const string PanelText01 = "編集方法";
					public const string Operation01 = "変更先の位置を指定します";
				}
			}
		}
	}
}
