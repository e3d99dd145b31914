using ValleLia.Databases;

namespace ValleLia.Commands {
	/// <summary>
	/// デザインダイアログに組み込まれるサブパネルが有
	/// すべき機能を定義する
	/// </summary>
	public interface IDesignDialogSubPanel {
		/// <summary>
		/// サブパネルにデザインダイアログである旨を伝える。
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void DialogLoad(DesignDialog dialog);

		/// <summary>
		/// デザインダイアログが閉じられたときに呼び出される。
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void DialogClosed(DesignDialog dialog);

		/// <summary>
		/// シンボルの色が選択されたときに呼び出される。
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void ColorSelectedChanged(DesignDialog dialog);

		/// <summary>
		/// シンボルの線幅が選択されたときに呼び出される。
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void WidthSelectedChanged(DesignDialog dialog);

		/// <summary>
		/// シンボルのパターンが選択されたときに呼び出される。
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void PatternSelectedChanged(DesignDialog dialog);

		/// <summary>
		/// デザインパネルでスポイトされて、そこで取得された
		/// シンボルを引き渡す。
		/// </summary>
		/// <param name="designPanel">デザインパネル</param>
		/// <param name="entity">取得されたシンボル</param>
		void SpuitedEntity(DesignPanel designPanel, DbEntity entity);

		/// <summary>
		/// リセットボタンが押されたときに呼ばれる
		/// </summary>
		/// <param name="dialog">デザインダイアログ</param>
		void ResetButtonClicked(DesignDialog dialog);
	}
}
