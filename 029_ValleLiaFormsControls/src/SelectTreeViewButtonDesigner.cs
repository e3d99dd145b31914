/*
 * Designer for SelectTreeView that removes DrawMode from the design-time property list, so the
 * owner-draw mode set in the constructor cannot be changed there.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ButtonListBoxコントロールのデザイナ クラスです。
	/// </summary>
	public class SelectTreeViewButtonDesigner:System.Windows.Forms.Design.ControlDesigner
	{
		#region メソッド
		/// <summary>
		/// 設計時フォームからコントロールの直列化を解除するプロパティを構成します。
		/// </summary>
		protected override void PostFilterProperties(System.Collections.IDictionary Properties)
		{
			base.PostFilterProperties(Properties);
			Properties.Remove( "DrawMode"       );
		}
		#endregion
	}
}
