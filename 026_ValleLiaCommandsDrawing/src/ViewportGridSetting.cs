/*
 * Lets the user edit a viewport's grid pitch, pitch mode and origin in a modal dialog, and
 * optionally pick the origin as a point on the drawing. OnInitialize looks up the viewport from
 * the ID in args[1], and OnStart fills the dialog from it and shows it. A Retry result switches to
 * point picking. OnSelectChangedPoint then writes the picked point into the same dialog instance
 * and reopens it. OK copies the values back and commits them, and any other result ends the
 * command without changes.
 */
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューのグリッド線(点)の設定を行うコマンドクラスです。
	/// </summary>

	public class ViewportGridSetting : Command
	{
		/// <summary>
		/// Set in OnInitialize, which returns false when it stays null, so OnStart can read it
		/// without a null check.
		/// </summary>
		private Entities.Drawing.Viewport viewport;
		private SelectPoint selectPoint;
		/// <summary>
		/// Kept in a field so that values typed before a Retry are still there when
		/// OnSelectChangedPoint reopens the dialog.
		/// </summary>
		private ViewportGridSettingDialog dlg;

		//////////////////////////////////////////////////////////////////////
		// コンストラクタ

		/// <summary>
		/// ビューのグリッド線(点)の設定を行うコマンドクラスのインスタンスを作成します。
		/// </summary>

		public ViewportGridSetting()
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
			// The viewport ID comes from args[1]; with fewer than two arguments the command is
			// refused.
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

			// The cast yields null both for a missing entity and for an entity that is not a
			// Viewport, and both cases refuse the command.
			viewport = FindEntity(id) as Entities.Drawing.Viewport;
			if (viewport == null)
			{
				return false;
			}

			//////////////////////////////////////////////////
			// 各要素の初期化を行います

			this.selectPoint = new SelectPoint();

			return true;
		}

		/// <summary>
		/// コマンド実行時の処理を行います。
		/// </summary>

		public override void OnStart()
		{
			// 画面を作成する
			dlg = new ViewportGridSettingDialog();
			dlg.PitchPaperMode = viewport.GridPitchPaperMode;
			dlg.Pitch = viewport.GridPitch;
			dlg.Origin = viewport.GridOrigin;

			// 画面を表示する
			DialogResult result = ModalDialog.Show(dlg);
			// Retry comes from the dialog's set-on-paper button; assigning selectPoint starts
			// point picking, and the result is handled again in OnSelectChangedPoint.
			if (result == DialogResult.Retry)
			{
				SelectItem = selectPoint;
			}
			else if (result == DialogResult.OK)
			{
				// 図形の情報を変更し、再描画する

				viewport.GridPitchPaperMode = dlg.PitchPaperMode;
				viewport.GridPitch = dlg.Pitch;
				viewport.GridOrigin = dlg.Origin;
				// The grid is switched on only for a nonzero pitch, e.g. pitch 10 enables it and
				// pitch 0 turns it off.
				viewport.EnabledGrid = viewport.GridPitch != 0 ? true : false;
				FlushUpdateEntities();

				// コマンドを中止する
				CommandEnd();
			}
			else
			{
				// コマンドを中止する
				CommandEnd();
			}
		}

		/// <summary>
		/// コマンド終了時の処理を行います。
		/// </summary>

		public override void OnEnd()
		{
		}

		/// <summary>
		/// 選択した点を変更したときの処理を行います。
		/// </summary>

		public override void OnSelectChangedPoint()
		{
			// Nothing happens until exactly one point has been picked.
			if (selectPoint.Count == 1)
			{
				// 図形の情報を変更する

				dlg.Origin = selectPoint[0].Point;
				// The selection is cleared and picking stopped before reshowing, so another Retry
				// starts a fresh pick.
				selectPoint.Clear();
				SelectItem = null;

				// 画面を表示する
				DialogResult result = ModalDialog.Show(dlg);
				if (result == DialogResult.Retry)
				{
					SelectItem = selectPoint;
				}
				else if (result == DialogResult.OK)
				{
					// 図形の情報を変更し、再描画する

					viewport.GridPitchPaperMode = dlg.PitchPaperMode;
					viewport.GridPitch = dlg.Pitch;
					viewport.GridOrigin = dlg.Origin;
					viewport.EnabledGrid = viewport.GridPitch != 0 ? true : false;
					FlushUpdateEntities();

					// コマンドを中止する
					CommandEnd();
				}
				else
				{
					// コマンドを中止する
					CommandEnd();
				}
			}
		}
	}
}
