/*
 * A sharing panel caption and two status messages for continuous reading and writing of the
 * current file.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class TestSharing
				{
					public const string PanelText01 = "共有設定";
					public const string Message01 = "現在ファイルに連続読み込みを行っています。";
					public const string Message02 = "現在ファイルに連続書き込みを行っています。";
				}
			}
		}
	}
}
