/*
 * Shows a modal list of commands from a CommandInfos collection, lets the user narrow it by
 * keyword, and returns the chosen CommandInfo. The static Show creates the dialog, calls
 * Initialize to fill the DataTable that the constructor bound to bindingSource, then runs it
 * through ModalDialog.Show. Enter or the start button sets bindingSource.Filter from the keyword.
 * When the dialog closes with OK, OnFormClosed copies the selected row's CommandInfo into
 * selectInfo, which Show returns. Initialize must run before the dialog is shown, because it adds
 * the table columns the grid binds to.
 */
#pragma warning disable 0108
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
//
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
namespace ValleLia.Forms
{

    /// <summary>
    /// コマンド検索ダイアログ
    /// </summary>
    public partial class CommandSearchDialog : Form, IMoveFocusByEnterKey
	{
        /// <summary>
        /// キーワード
        /// </summary>
		public string Keyword
		{
			get
			{
				var s1 = valueBoxKeyword.Value;
				GC.KeepAlive(this);
				return s1;
			}
		}

        /// <summary>
        /// 選択されたコマンド情報
        /// </summary>
		public ValleLia.Tools.CommandInfo SelectInfo
		{
			get => selectInfo;
		}

        /// <summary>
        /// Enterキー時のフォーカス移動カスタマイズ
        /// </summary>
        /// <param name="list">コントロールリスト</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(valueBoxKeyword, -1);
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 入力キーの処理
        /// </summary>
        /// <param name="keyData">キーデータ</param>
        /// <returns>true=作業を行った場合</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return is consumed here and runs the keyword search, so it does not reach the base
			// dialog-key handling.
			if (keyData == Keys.Return)
			{
				ButtonStart_ButtonClick(this, EventArgs.Empty);
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

        /// <summary>
        /// 閉じたとき
        /// </summary>
        /// <param name="e">イベントデータ</param>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);

			// Cleared first so that a cancelled close, or an OK with no selected row, leaves
			// SelectInfo null.
			selectInfo = null;

			if (DialogResult == DialogResult.OK)
			{
				if (dataGridView.SelectedRows.Count > 0)
				{
					// The grid row index is looked up in bindingSource.List, which holds only the
					// rows that pass the current filter, so it points at the filtered view and not
					// at the full table.
					int index = dataGridView.SelectedRows[0].Index;

					if (index < bindingSource.List.Count)
					{
						if (bindingSource.List[index] is DataRowView dv)
						{
							// The column name "CommandInfo" equals nameof(CommandInfo) used as
							// infoName in Initialize.
							selectInfo = dv["CommandInfo"] as CommandInfo;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 表示処理
        /// </summary>
        /// <param name="commandInfos">コマンドコレクション</param>
        /// <param name="mode">検索対象</param>
        /// <returns>コマンド情報</returns>
		public static CommandInfo Show(CommandInfos commandInfos, CommandSearchMode mode)
		{
			return Show(commandInfos, mode, "Forms.CommandSearchDialog.Size");
		}

        /// <summary>
        /// 表示処理
        /// </summary>
        /// <param name="commandInfos">コマンドコレクション</param>
        /// <param name="mode">検索対象</param>
        /// <param name="windowSizeKey">ウィンドウサイズキー</param>
        /// <returns>コマンド情報</returns>
		public static CommandInfo Show(CommandInfos commandInfos, CommandSearchMode mode, string windowSizeKey)
		{
			var dialog = new CommandSearchDialog();
			dialog.Initialize(commandInfos, mode);
			if (ModalDialog.Show(dialog, windowSizeKey) == DialogResult.OK)
			{
				return dialog.SelectInfo;
			}
			return null;
		}

        /// <summary>
        /// 表示初期化処理
        /// </summary>
        /// <param name="commandInfos">コマンドコレクション</param>
        /// <param name="mode">検索対象</param>
		public void Initialize(CommandInfos commandInfos, CommandSearchMode mode)
		{
			// Names come from nameof, so they match the grid columns' DataPropertyName values
			// "Name", "Category" and "CommandInfo".
			string nameName = nameof(ValleLia.Tools.CommandInfo.Name);
			dataTable.Columns.Add(nameName, typeof(string));

			string categoryName = nameof(ValleLia.Tools.CommandInfo.Category);
			dataTable.Columns.Add(categoryName, typeof(string));

			string infoName = nameof(ValleLia.Tools.CommandInfo);
			dataTable.Columns.Add(infoName, typeof(CommandInfo));


			foreach (var name in commandInfos.Keys)
			{
				var info = commandInfos[name];

				// A command is listed if any requested flag matches its property. For example,
				// with mode ShortcutKey|Library, a command with ShortcutKey false and Library true
				// still gets a row.
				bool result = false;

				if (mode.HasFlag(CommandSearchMode.ShortcutKey))
				{
					if (info.ShortcutKey)
					{
						result = true;
					}
				}

				if (mode.HasFlag(CommandSearchMode.ContextMenu))
				{
					if (info.ContextMenu)
					{
						result = true;
					}
				}

				if ((mode.HasFlag(CommandSearchMode.Library) && info.Library) || result)
				{
					var dr = dataTable.NewRow();

					dr[nameName] = info.Name;
					dr[categoryName] = info.Category;
					dr[infoName] = info;

					dataTable.Rows.Add(dr);
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// フィルタのエスケープ処理
        /// </summary>
        /// <param name="value">変換文字列</param>
        /// <returns>変換後の文字列</returns>
		private string EscapeFilter(string value)
		{
			// Single quotes are doubled so the value can sit inside a quoted literal in the filter
			// expression.
			value = value.Replace("'", "''");

			// Wraps [, ], * and % in brackets so LIKE treats them literally, e.g. "50%" becomes
			// "50[%]".
			value = Regex.Replace(value, @"[\[\]\*%]", @"[$0]");

			GC.KeepAlive(this);
			return value;
		}

        /// <summary>
        /// スタートボタンを押下したとき
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
		private void ButtonStart_ButtonClick(object sender, EventArgs e)
		{
			string keyword = Keyword;
			if (string.IsNullOrEmpty(keyword))
			{
				// A null filter shows every row again.
				bindingSource.Filter = null;
			}
			else
			{
				var keyword2 = EscapeFilter(keyword);

				var keywordList = new StringCollection();
				var list = new List<string>();

				// Splits on single spaces. Empty pieces from repeated spaces and duplicate words
				// are skipped, and the terms are joined with AND so every term must appear in
				// Name. For example, "copy  paste copy" yields "Name like '%copy%' AND Name like
				// '%paste%'".
				foreach (var text in keyword2.Split(' '))
				{
					if (!string.IsNullOrEmpty(text) && !keywordList.Contains(text))
					{
						keywordList.Add(text);

						list.Add(string.Format("Name like '%{0}%'", text));
					}
				}

				bindingSource.Filter = string.Join(" AND ", list);
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// 選択行が変更されたとき
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// OK stays disabled while no row is selected, so OK can only close the dialog with a
			// row to return.
			buttonOK.Enabled = dataGridView.SelectedRows.Count > 0;

			GC.KeepAlive(this);
		}

        /// <summary>
        /// セルがダブルクリックされたとき
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				if (e.RowIndex < dataGridView.Rows.Count)
				{
					// Only a selected row closes the dialog, and OnFormClosed then reads that
					// selection.
					if (dataGridView.Rows[e.RowIndex].Selected)
					{
						DialogResult = DialogResult.OK;
						Close();
					}
				}
			}
		}

		/// <summary>
		/// Releases the Whole Unmanaged and selected Managed Resources 
		/// </summary>
		/// <param name="disposing">Whether Calling Dispose explicitly or implicitly</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			// dv disposes the components container, which owns bindingSource. Base disposal runs
			// in finally so it happens even if that throws.
			if (disposing)
			{
				try
				{
					dv();
				}
				finally
				{
					base.Dispose(true);
				}

			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
