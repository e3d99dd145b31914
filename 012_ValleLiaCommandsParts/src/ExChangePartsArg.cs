using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;

using ValleLia.Tools;
using ValleLia.Forms.Controls;

using ValleLia.Math;
using ValleLia.Shading;

using ValleLia.Drawing;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Adds settings to ChangePartsArg that apply only to fitting replacement under same pipe type
	/// free placement with IsExpandEntity.
	/// </summary>
	internal class ExChangePartsArg : ChangePartsArg
	{
		//======================
		//* サイズ拡張・移動の設定
		//****************

		/// <summary>
		/// 同一管種 自由配置の時 IsExpandEntity でのエレメントサイズ拡張可否を操作。true は可能。 False 不可能。
		/// </summary>
		public bool IsExpandEntityForFittingReplace = false;

		/// <summary>
		/// 同一管種 自由配置の時 IsExpandEntity でのエレメントサイズ拡張タイプを操作。SPOTとの連絡で使用。
		/// </summary>
		public SpotPartsCreateDialog.EditTargetSize ExpandEntitySizeTypeForFittingReplace;

		/// <summary>
		/// 同一管種 自由配置の時 IsExpandEntity でのエレメントサイズ拡張タイプを操作。Visionとの連絡で使用。
		/// </summary>
		public SpotPartsCreateDialog.EditTargetPurposeLayer ExpandEntityPurposeTypeForFittingReplace;

		/// <summary>
		/// 同一管種 自由配置の時 IsExpandEntity で設定前の拡張フィッティングの接続性チェックと納まり図参照フィッティング自動検索(サブルーチン連絡_0.1.7以降)「他部品へのスナップ」以外の目的レイヤーの場合のみ適用
		/// </summary>
		public bool IsEditBeforeSizeFitForFittingReplace = false;

	}
}
