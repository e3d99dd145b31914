/*
 * Hosts a scrolling stack of SwitchPanel controls and addresses them by a logical index that runs
 * opposite to the Controls collection. Logical index i sits at child index Count - 1 - i, and the
 * add, insert and index methods all use that mapping. AllOpen and AllClose set every panel's
 * Switch. ScrollToControl is overridden so a focus change does not move the scroll position.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// スイッチページをまとめて管理できるユーザーコントロール
	/// </summary>
	public class SwitchListPanel : UserControl
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SwitchListPanel() : base()
		{
			AutoScroll = true;
		}

		/// <summary>
		/// スイッチパネルを追加する
		/// </summary>
		/// <param name="switchPanel">SwitchPanel</param>
		public void AddSwitchPanel(SwitchPanel switchPanel)
		{
			Controls.Add(switchPanel);
			// Child index 0 corresponds to logical index Count - 1, so the new panel becomes the
			// last one in logical order.
			Controls.SetChildIndex(switchPanel, 0);
		}

		/// <summary>
		/// 指定位置にスイッチパネルを挿入する
		/// </summary>
		/// <param name="index">挿入するインデクス</param>
		/// <param name="switchPanel">SwitchPanel</param>
		public void InsertSwitchPanel(int index, SwitchPanel switchPanel)
		{
			Controls.Add(switchPanel);
			// Count already includes the new panel here. With three panels, inserting at index 1
			// gives Count 4 and child index 2, which IndexSwitchPanel maps back to 4 - 1 - 2 = 1.
			Controls.SetChildIndex(switchPanel, Controls.Count - 1 - index);
		}

		/// <summary>
		/// スイッチパネルをコントロールのリストから削除する
		/// </summary>
		/// <param name="switchPanel">SwitchPanel</param>
		public void RemoveSwitchPanel(SwitchPanel switchPanel)
		{
			Controls.Remove(switchPanel);
		}

		/// <summary>
		/// 特定のクライアントコントロールからスイッチパネルを検索する
		/// </summary>
		/// <param name="clientPanel">クライアントコントロール</param>
		/// <returns>見つかったSwitchPanel/見つからない場合はnull</returns>
		public SwitchPanel FindSwitchPanel(Control clientPanel)
		{
			// Scans in child order. If several panels share a client control, the one with the
			// highest logical index is returned, and non-SwitchPanel children are skipped.
			foreach (Control xc in Controls)
			{
				var xsp = xc as SwitchPanel;

				if (xsp != null && xsp.ClientPanel == clientPanel)
					return xsp;
			}

			return null;
		}

		/// <summary>
		/// 特定のタイトル名からスイッチパネルを検索する
		/// </summary>
		/// <param name="title">パネルのタイトル</param>
		/// <returns>見つかったSwitchPanel/見つからない場合はnull</returns>
		public SwitchPanel FindSwitchPanel(string title)
		{
			foreach (Control xc in Controls)
			{
				var xsp = xc as SwitchPanel;

				if (xsp != null && xsp.Title == title)
					return xsp;
			}

			return null;
		}

		/// <summary>
		/// 特定のスイッチパネルのインデクスを検索する
		/// </summary>
		/// <param name="switchPanel">SwitchPanel</param>
		/// <returns>見つかったインデクス/見つからない場合は-1</returns>
		public int IndexSwitchPanel(SwitchPanel switchPanel)
		{
			int xindex = Controls.IndexOf(switchPanel);

			if (xindex < 0)
				return xindex;

			// Count includes any non-SwitchPanel children, so they take up logical positions too.
			int xrindex = Controls.Count - 1 - xindex;

			GC.KeepAlive(this);

			return xrindex;
		}

		/// <summary>
		/// フォーカス移動による、要素位置の自動スクロールを無効化する
		/// </summary>
		/// <param name="activeControl">フォーカスを受け取ったControl</param>
		/// <returns>判定後の座標</returns>
		protected override System.Drawing.Point ScrollToControl(Control activeControl)
		{
			// Returning the current position leaves the scroll offset unchanged when a child takes
			// focus, as SwitchPanel.Switch does on opening.
			return AutoScrollPosition;
		}

		/// <summary>
		/// 全てのパネルを開く
		/// </summary>
		public void AllOpen()
		{
			foreach (Control xc in Controls)
			{
				var xsp = xc as SwitchPanel;

				if (xsp != null)
					xsp.Switch = true;
			}
		}

		/// <summary>
		/// 全てのパネルを閉じる
		/// </summary>
		public void AllClose()
		{
			foreach (Control xc in Controls)
			{
				var xsp = xc as SwitchPanel;

				if (xsp != null)
					xsp.Switch = false;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">dispose中(true)/そうではない(false)</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Both branches only forward to base.Dispose with the same flag.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(disposing);
				}
				return;
			}

			base.Dispose(disposing);
		}
	}
}
