/*
 * Tooltip, panel and checkbox-style labels for a preview display: size and name labels and a route
 * preview.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class FrameCreateDisplay
				{
					public const string ToolTipText01 = "設定";
					/// <summary>
					/// The tooltip message says it opens the preview settings; the caption is
					/// ToolTipText01.
					/// </summary>
					public const string ToolTipMessage01 = "仮表示の設定を開きます。";

					public const string PanelText01 = "表示";

					public const string Text01 = "サイズ・名称記入";
					public const string Text02 = "ルート作図の仮表示";
				}
			}
		}
	}
}
