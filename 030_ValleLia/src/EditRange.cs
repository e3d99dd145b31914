/*
 * Caption and hints for copying, moving or deleting everything in a rectangle, with a base-point
 * and a destination prompt.
 */
namespace ValleLia
{
	public partial class LanguageText
	{
		public partial class Commands
		{
			public partial class Common
			{
				public class EditRange
				{
					public const string Text01 = "編集方法";

					/// <summary>
					/// For copy and move, 2D shapes are cut at the edge, while text and 3D shapes
					/// count when any part lies inside.
					/// </summary>
					public const string Operation01 = "指定した矩形範囲を複写します。２次元の図形は切り取り､文字や３次元の図形は一部が範囲に含まれると複写します";
					public const string Operation02 = "基準点を指定します。";
					public const string Operation03 = "複写先を指定します。";
					public const string Operation04 = "指定した矩形範囲を移動します。２次元の図形は切り取り､文字や３次元の図形は一部が範囲に含まれると移動します";
					/// <summary>
					/// Unlike copy and move, delete removes text and 3D shapes only when they lie
					/// wholly inside the rectangle.
					/// </summary>
					public const string Operation05 = "指定した矩形範囲を削除します。２次元の図形は切り取り､文字や３次元の図形は図形全体が範囲に含まれると削除します";
				}
			}
		}
	}
}
