using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューの固定 / 固定解除を行うコマンドクラスです。
	/// </summary>

	public class ViewportLock : Command
	{
		private Entities.Drawing.Viewport viewport;
		private bool reset;

		//////////////////////////////////////////////////////////////////////
		// コンストラクタ

		/// <summary>
		/// ビューの固定 / 固定解除を行うコマンドクラスのインスタンスを作成します。
		/// </summary>

		public ViewportLock()
		{
		}

		//////////////////////////////////////////////////////////////////////
		// メソッド

		/// <summary>
		/// コマンドが呼び出された時の処理を行います。
		/// </summary>
		/// <param name="cmd">
		/// コマンド配列に格納されている場合はコマンド識別文字列が格納された配列
		/// </param>
		/// <param name="args">
		/// コマンド配列に格納されている場合は入力されたコマンド識別文字列などが格納された配列
		/// </param>
		/// <param name="selectEntity">
		/// 選択されている図形
		/// </param>
		/// <returns>
		/// trueなら選択を受け付ける、falseなら受け付けない
		/// </returns>

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//////////////////////////////////////////////////
			// 各要素の初期化を行います

			selectEntity.Clear();

			//////////////////////////////////////////////////
			// ビューを検索します

			uint id;
			// The id rules match the other view commands: args[1] must be present, nonzero and a
			// viewport id.
			if (args.Length >= 2)
			{
				id = StringConvert.ToUInt32(args[1]);
			}
			else
			{
				return false;
			}

			if (id == 0)
			{
				return false;
			}

			viewport = FindEntity(id) as Entities.Drawing.Viewport;
			if (viewport == null)
			{
				return false;
			}

			//////////////////////////////////////////////////
			// 各要素の初期化を行います

			this.reset = false;

			// The mode comes from cmd[3], not args. Only the exact string "Reset" unlocks, and
			// anything else locks.
			if ((cmd.Length >= 4) && (cmd[3] == "Reset"))
			{
				this.reset = true;
			}

			return true;
		}

		/// <summary>
		/// コマンド実行時の処理を行います。
		/// </summary>

		public override void OnStart()
		{
			// 固定 / 固定解除を行い、再描画する

			viewport.Lock = reset ? false : true;
			// The scroll offset is saved only when locking, so the locked view keeps the position
			// it had. Unlocking leaves the saved offset untouched.
			if (!reset)
			{
				viewport.SaveOffsetByCurrentScrollPosition();
			}
			FlushUpdateEntities();

			// コマンドを中止する
			CommandEnd();
		}

		/// <summary>
		/// コマンド終了時の処理を行います。
		/// </summary>

		public override void OnEnd()
		{
		}
	}
}
