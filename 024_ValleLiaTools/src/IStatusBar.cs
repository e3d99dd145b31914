namespace ValleLia.Tools {
	/// <summary>
	/// ステータスバー (MainForm.StatusBar) の動作を制御するインターフェースです。
	/// </summary>
	/// <remarks>
	/// ステータスバーは、状態を示す役割を持っています。
	/// </remarks>
	public interface IStatusBar {
		/// <summary>True=コマンド実行中は、ウェイトカーソルの表示を無効化, False=コマンド実行中は、ウェイトカーソルの表示を有効化</summary>
		bool DisabledWaitCursor { get; set; }

		/// <summary>
		/// ステータスバーの右端のプログレスバーの使用状態を取得します。</summary>
		bool EnabledProgress { get; }

		/// <summary>
		/// ステータスバーの右端のプログレスバーのキャンセル状態を設定します。</summary>
		/// <value>キャンセルを要求しているならtrueに設定します。</value>
		bool StopProgress { get; set; }

		/// <summary>
		/// ダイアログを表示させるために必要なメインフォームオブジェクトを取得します。</summary>
		System.Windows.Forms.Form Dialog { get; }

		/// <summary>カーソルの位置をステータスバーに表示します。</summary>
		/// <param name="x">X座標を文字列形式で指定します。</param>
		/// <param name="y">Y座標を文字列形式で指定します。</param>
		/// <param name="z">Z座標を文字列形式で指定します。</param>
		void SetPoint(string x, string y, string z);

		/// <summary>カーソルの位置を表示していたものを消去します。</summary>
		void SetPoint();

		/// <summary>引数で指定したメッセージをステータスバーの右上に表示します。</summary>
		/// <param name="msg">表示するメッセージを指定します。</param>
		void ShowMessage(string msg);

		/// <summary>ステータスバーの右上に表示していたメッセージを消去します。</summary>
		void HideMessage();

		/// <summary>右下（ステータスバーの右下）にプログレスバーを表示します。</summary>
		/// <param name="startPosition">進み始めの位置を示します。</param>
		/// <param name="endPosition">進み終わりの位置を示します。</param>
		/// <param name="minimum">プログレスバーが示す左端の位置を示します。</param>
		/// <param name="maximum">プログレスバーが示す右端の位置を示します。</param>
		/// <param name="step">プログレスバーのピクセル単位ではなく、値（位置に対応する）の単位を示します。</param>
		void StartProgress(int startPosition, int endPosition, int minimum, int maximum, int step);

		/// <summary>
		/// Overloads taking enableCancel and message let the user stop the work; callers poll
		/// IsCancelProgress or StopProgress. The dialogTitle and owner overloads show the progress
		/// in a dialog owned by that form.
		/// </summary>
		void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step, string dialogTitle, System.Windows.Forms.Form owner);
		/// <summary>
		/// Same as the dialog overload but without a title or owner, so the progress appears in the
		/// status bar.
		/// </summary>
		void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step);
		/// <summary>
		/// Overloads without startPosition and endPosition take the range from minimum and maximum
		/// alone.
		/// </summary>
		void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step, string dialogTitle, System.Windows.Forms.Form owner);
		/// <summary>
		/// Range only, with no dialog title or owner.
		/// </summary>
		void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step);
		/// <summary>
		/// Only a message and a cancel flag; the range and step are left to the implementation.
		/// Always end with EndProgress.
		/// </summary>
		void StartProgress(bool enableCancel, string message);

		/// <summary>ステータスバーの右下にあるプログレスバーの値に設定します。</summary>
		/// <param name="value">この値に設定します。</param>
		/// <returns>プログレスバーの表示を行っている場合, true</returns>
		bool SetProgressValue(int value);

		/// <summary>ステータスバーの右下にあるプログレスバーの現在の値を取得します。</summary>
		int GetProgressValue();

		/// <summary>
		/// ステータスバーの右下にあるプログレスバーのゲージを、設定されているステップ分だけ進めます。</summary>
		/// <returns>プログレスバーの表示を行っている場合, true</returns>
		bool PerformStepProgressValue();

		/// <summary>
		/// ステータスバーの右下にあるプログレスバーの値に設定します。</summary>
		/// <param name="value">この値に設定します。</param>
		/// <returns>プログレスバーの表示を行っている場合, true</returns>
		bool SetProgressValueForParallel(int value);

		/// <summary>
		/// ステータスバーの右下にあるプログレスバーのゲージを、設定されているステップ分だけ進めます。</summary>
		/// <returns>プログレスバーの表示を行っている場合, true</returns>
		bool PerformStepProgressValueForParallel();

		/// <summary>ステータスバー右下にあるプログレスバーでキャンセルが要求されているかどうかを取得します。</summary>
		/// <returns>要求の状態を返します。キャンセルが要求されていない場合はfalseを返し、要求されている場合はtrueを返します。</returns>
		bool IsCancelProgress();

		/// <summary>ステータスバーの右下に表示されていたプログレスバーを削除します。</summary>
		/// <param name="update">ステータスバーが表示されているならば、更新する場合, true</param>
		void EndProgress(bool update);

		/// <summary>Esc キーが押されたことを待ち行列に書きます。</summary>
		void EscapeKeyDown();

		/// <summary>待ち行列に Esc キーが押されたことが書かれているかを取得します。</summary>
		/// <returns>存在する場合, true</returns>
		bool IsEscapeKeyDown();

		/// <summary>待ち行列に書かれたEscキーが押されたことを消します。</summary>
		void ClearEscapeKeyDown();

		/// <summary>プログレスバーを再描画する関係上、再描画できない事象を解消するため、特定のコントロールの再描画を行います。</summary>
		/// <param name="control">再描画を行うコントロールを指定します。</param>
		void SetInvalidateControl(System.Windows.Forms.Control control);
	}
}
