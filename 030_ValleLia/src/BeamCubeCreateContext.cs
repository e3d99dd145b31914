/*
 * Lists five Japanese combo-box labels: normal, haunch, drop, horizontal haunch and horizontal
 * drop.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Architecture
			{
				public class BeamCubeCreateContext
				{
					/// <summary>
					/// Each entry is a separate constant, so adding a label means adding a new
					/// field.
					/// </summary>
					public const string ComboBoxText01 = "通常";
					public const string ComboBoxText02 = "ハンチ";
					public const string ComboBoxText03 = "ドロップ";
					public const string ComboBoxText04 = "水平ハンチ";
					public const string ComboBoxText05 = "水平ドロップ";
				}
			}
		}
	}
}
