/*
 * Keeps a fixed table of display strings for the controls and looks entries up by key, falling
 * back to the key itself.
 */
using System.Collections.Generic;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// コントロールが表示する文字列の表。キーから表示する文字列を引きます。
	/// </summary>
	internal static class DCLocalization
	{
		/// <summary>
		/// 文字列の表。
		/// </summary>
		internal static readonly Dictionary<string, string> stringResource = new Dictionary<string, string>
		{
			{ "colorCustomText", "カスタム..." },
		};

		/// <summary>
		/// 表からキーの文字列を返します。表になければキーをそのまま返します。
		/// </summary>
		internal static string GetString(Dictionary<string, string> resource, string key)
		{
			string text;
			// For example, "colorCustomText" returns its table entry, while an unknown key comes
			// back unchanged, so a missing entry shows the key instead of failing.
			return resource.TryGetValue(key, out text) ? text : key;
		}
	}
}
