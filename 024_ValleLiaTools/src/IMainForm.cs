namespace ValleLia.Tools {
	/// <summary>
	/// ショートカットバー（MainForm.ShortcutBar）界面的見栄えを分かりやすくすることをサポートするインターフェースです。
	/// </summary>
	public interface IMainFormShortcutBar {
		/// <summary>
		/// ショートカットバーにパーツ等を登録します。
		/// </summary>
		/// <param name="command">登録するコマンドの名前を指定します。</param>
		/// <param name="argument">登録するコマンドの内部で使用する引数を指定します。</param>
		/// <param name="name">登録するコマンドの表示名を指定します。</param>
		/// <param name="group">登録するコマンドの属しているグループ名を指定します。</param>
		/// <param name="imageKey">登録するコマンドの表示名の前に表示する画像のキーを指定します。</param>
		/// <param name="userImageKey">登録するコマンドの表示名の前に表示する組み合わせ画像のキーを指定します。</param>
		void AddItem(string command, string argument, string name, string group, string imageKey, string userImageKey);

		/// <summary>ショートカットバーにパーツ等を登録します。</summary>
		/// <param name="command">登録するコマンドの名前を指定します。</param>
		/// <param name="argument">登録するコマンドの内部で使用する引数を指定します。</param>
		/// <param name="name">登録するコマンドの表示名を指定します。</param>
		/// <param name="group">登録するコマンドの属しているグループ名を指定します。</param>
		/// <param name="imageKey">登録するコマンドの表示名の前に表示する画像のキーを指定します。</param>
		/// <param name="isUserParts">True=ショートカットバーのパーツ一覧にあるパーツ,False=ショートカットバーの履歴項目にあるパーツ</param>
		void AddItemWithDialog(string command, string argument, string name, string group, string imageKey, bool isUserParts);

		/// <summary>ダイアログ記録指定ありのタグを追加します。</summary>
		/// <param name="command">コマンド名</param>
		/// <param name="argument">引数</param>
		/// <param name="isPaperEntity">backupParamList[1]の値</param>
		/// <param name="name">ショートカットバーの表記</param>
		/// <param name="group">属するグループ名</param>
		/// <param name="image">組み合わせ画像オブジェクト</param>
		/// <returns>追加したコマンドのタグを削除できる場合, true</returns>
		bool AddItemWithDialogCopy(string command, string argument, bool isPaperEntity, string name, string group, System.Drawing.Image image);

		/// <summary>組み合わせ画像を追加します</summary>
		/// <param name="imageKey">追加する画像のキー</param>
		/// <param name="image">追加する画像のイメージ</param>
		void AddUserImages(string imageKey, System.Drawing.Image image);

		/// <summary>
		/// Returns a file name for a new entry in the library folder; whether the file already
		/// exists when the name is returned is up to the implementation.
		/// </summary>
		string GetNewLibraryFilename();

        /// <summary>ショートカットパレットの情報を返します。</summary>
        /// <returns>ショートカットパレットの情報</returns>
        ShortcutPanelInfo GetShortcutPanelInfo();

        /// <summary>ショートカットパレットの情報を設定します。</summary>
        /// <param name="info">ショートカットパレットの情報</param>
        void SetShortcutPanelInfo(ShortcutPanelInfo info);

        /// <summary>ショートカットバーを使用するコマンドなどの情報をストリームにエクスポートします。</summary>
        /// <param name="stream">ショートカットバーを使用するコマンドなどの情報をエクスポートするストリーム</param>
        void Export(System.IO.Stream stream);
		/// <summary>
		/// Reads shortcut bar commands from a stream written by Export; the stream format is set by
		/// the implementation and should be kept in step with Export.
		/// </summary>
		void Import(System.IO.Stream stream);

		/// <summary>ショートカットバーを使用するコマンドなどの情報を初期化します。</summary>
		void Reset();

		/// <summary>ショートカットバーを制御するEditShortcutダイアログの表示状態を返します。</summary>
		/// <returns>true=ダイアログは表示されている,false=ダイアログは表示されない</returns>
		bool EditShortcut { get; }

		/// <summary>状態を共有しているクライアント動作を開始します。</summary>
		/// <param name="once">True=一回だけ、False=毎回</param>
		/// <returns>True=共有している,False=共有していない</returns>
		bool SharingStart(bool once);

		/// <summary>状態を共有しているクライアント動作を終了します。</summary>
		/// <returns>True=共有している,False=共有していない</returns>
		bool SharingEnd();

		/// <summary>ローカルな排他モードに移行します。</summary>
		void SetLocalMode();

		/// <summary>グループウェア・サーバーの排他モードに移行します。</summary>
		void SetSharingMode();

		/// <summary>libフォルダ中のファイルを全て削除することを促し、それを実行します。</summary>
		/// <remarks>
		/// ショートカットバー編集ダイアログの [ lib中のすべてのファイルを削除する ] ボタンの機能です。
		/// </remarks>
		void DeleteAllLibraryFiles();

		/// <summary>組み合わせ画像の収納領域を初期化します。</summary>
		void ClearUserImages();

		/// <summary>見出し切替パネルを初期化します。</summary>
		void ResetTabPanel();

		/// <summary>ショートカットバーの情報を読み込みます。</summary>
		void Load();
		/// <summary>
		/// Writes the shortcut bar information back; pair with Load so edits made through AddItem,
		/// AddUserImages or Reset persist.
		/// </summary>
		void Save();
	}

	/// <summary>
	/// ツールチップ (MainForm.ToolTip) の動作を制御するインターフェースです。
	/// </summary>
	public interface IMainFormToolTip {
		/// <summary>ツールチップ対象のコントロールが親に対して移動したことを、親階層数を指定して示します。</summary>
		/// <param name="control">対象のコントロール</param>
		/// <param name="toolTipInfoID">ツールチップ内部情報ID</param>
		/// <param name="offsetParentCount">対象のコントロールの親に対しての移動を考慮した親階層数</param>
		void Set(System.Windows.Forms.Control control, string toolTipInfoID, int offsetParentCount);

		/// <summary>ツールチップ対象のコントロールに対してタイトルと説明を設定します。</summary>
		/// <param name="control">対象のコントロール</param>
		/// <param name="title">表示させるツールチップ（大）</param>
		/// <param name="text">表示させるツールチップ（小）</param>
		/// <param name="offsetParentCount">対象のコントロールの親に対しての移動を考慮した親階層数</param>
		void Set(System.Windows.Forms.Control control, string title, string text, int offsetParentCount);

		/// <summary>対象のコントロール内のx,y位置がコマンドに対応したボタンの位置範囲にあることを指定して示します。</summary>
		/// <param name="control">対象のコントロール</param>
		/// <param name="commandID">コマンド識別子</param>
		/// <param name="offsetParentCount">対象のコントロールの親に対しての移動を考慮した親階層数</param>
		/// <param name="shortcutKey">ツールチップの最後にショートカットキーのキーを末尾に表示させる場合, true</param>
		void SetByCommand(System.Windows.Forms.Control control, string commandID, int offsetParentCount, bool shortcutKey);

		/// <summary>対象のコントロール内のx,y位置がコマンドに対応したボタンの位置範囲にあることを指定して示します。</summary>
		/// <param name="control">対象のコントロール</param>
		/// <param name="commandID">コマンド識別子</param>
		/// <param name="offsetParentCount">対象のコントロールの親に対しての移動を考慮した親階層数</param>
		void SetByCommand(System.Windows.Forms.Control control, string commandID, int offsetParentCount);
	}

	/// <summary>
	/// Implemented by panels that take mouse wheel input forwarded from the main form while the
	/// pointer is over them.
	/// </summary>
	public interface IMouseEnterPanel {
		/// <summary>
		/// Location is the pointer position and delta the wheel amount as given by Windows Forms,
		/// where one notch is 120 and the sign gives the direction.
		/// </summary>
		void OnMouseWheel(System.Drawing.Point location, int delta);
		/// <summary>
		/// Overload for the raw window message, so a panel can read the wheel data itself and
		/// change the message through the reference.
		/// </summary>
		void OnMouseWheel(ref System.Windows.Forms.Message m);
	}
}
