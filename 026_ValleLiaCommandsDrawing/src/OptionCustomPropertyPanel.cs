/*
 * Edits custom property settings grouped by category. A drop-down ValueBox holds one
 * CustomPropertySettingItem per category, with the unclassified "未設定" item kept at index 0, and
 * the DataGridView shows the rows of the selected category. The grid is the live view and the
 * items are the store, so UpdateValueBoxItemFromDatagridView copies grid rows back into the
 * selected item before items are read, saved or switched. LoadSettings fills the items from XML,
 * XLSX or local settings data, and SaveSettings and GetSettings rebuild settings from them. Add,
 * copy and edit use CustomPropertyCreateDialog; an Abort result keeps that dialog so
 * OwnerFormShown can resume it after the spuit tool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using SpreadsheetGear;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティ設定パネルクラス
	/// </summary>
	public class OptionCustomPropertyPanel :
		System.Windows.Forms.UserControl, ILocalSettingsCustomPropertyPanel
	{
		/// <summary>
		/// リストへの追加、コピーのメニュー表示時の処理
		/// </summary>
		/// <param name="sender">メニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ContextMenuStripList_Opened(object sender, EventArgs e)
		{
			//リスト全体の処理に伴うボタンの個数による制御を行う
			ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// リスト全体の処理に伴うボタンの個数による制御を行う。
		/// </summary>
		private void ChangeEnabledButtonByDataGridViewCount()
		{
			// The count is of the grid's rows, which means the selected category only. An empty
			// category therefore disables copy, edit and delete even when other categories hold
			// items.
			bool isEnable = datagridview.Rows.Count > 0;

			//項目の有無でボタンとメニューを制御する
			this.toolStripMenuItemCopy.Enabled = isEnable;
			this.splitflatbuttonEdit.Enabled = isEnable;
			this.splitflatbuttonDelete.Enabled = isEnable;
			this.toolStripMenuItemDelete.Enabled = isEnable;
		
			// メニュー表示中も制御するためリストのメニューもここで制御する
			this.toolStripMenuItemListCopy.Enabled = isEnable;
			// The list menu items are set here too. ContextMenuStripList_Opened calls this method,
			// so they match the row count each time that menu opens. DataCountChanged is raised on
			// every call, whether or not the count changed.
			this.toolStripMenuItemListEdit.Enabled = isEnable;
			this.toolStripMenuItemListDelete.Enabled = isEnable;
			
			// 項目数の変更を通知
			this.raise_DataCountChanged(this, null);
		}

		/// <summary>
		/// プロジェクトにインポートする。
		/// </summary>
		/// <param name="filename">ファイルのフルパス</param>
		private void Import(string filename)
		{
			// The file is loaded into a fresh settings object, so a file that fails to load leaves
			// the panel untouched. On success, LoadSettings replaces every category and row with
			// the file's content.
			ValleLia.Tools.CustomPropertySettings settings = new ValleLia.Tools.CustomPropertySettings();

			if (settings.Load(filename))
			{
				this.IsChangeValue = true;
				this.LoadSettings(settings);
			}
		}
		
		/// <summary>
		/// プロジェクトからエクスポートする。
		/// </summary>
		/// <param name="filename">ファイルのフルパス</param>
		private void Export(string filename)
		{
			// valueboxの選択中項目の更新をする
			UpdateValueBoxItemFromDatagridView();
			
			// SaveSettings does not pull the grid back into the category items by itself. The
			// UpdateValueBoxItemFromDatagridView call above does that, so edits still pending in
			// the grid reach the file.
			ValleLia.Tools.CustomPropertySettings settings = new ValleLia.Tools.CustomPropertySettings();
			this.SaveSettings(settings);

			settings.Save(filename);
		}

		/// <summary>
		/// Xmlファイルからインポートする。
		/// </summary>
		private void LoadFile()
		{
			// 読み込みファイル名取得
			string filename = this.GetFileNameForLoad();

			// GetFileNameForLoad returns an empty string when its dialog is cancelled, and that
			// ends the import with nothing changed.
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			// valueboxの選択中項目の更新をする
			UpdateValueBoxItemFromDatagridView();

			// 読み込み元設定作成
			ValleLia.Tools.CustomPropertySettings loadSettings = new ValleLia.Tools.CustomPropertySettings();
			// The file is read into a settings object that starts from the panel's current items
			// rather than from an empty one. That object then replaces the panel through
			// LoadSettings.
			this.SaveSettings(loadSettings);

			// 読み込む
			bool result = loadSettings.LoadCustomPropertyFile(filename, Application.EntityInfos);
				
			// When the load fails, only the error message is shown. IsChangeValue and the panel's
			// categories and rows stay as they were.
			if (!result)
			{
				ValleLia.Application.MessageBox.ShowError("カスタムプロパティ項目ファイルの読み込みに失敗しました。", "カスタムプロパティ項目ファイルの読み込み");
				return;
			}

			// データが変わった
			this.IsChangeValue = true;

			// 設定
			this.LoadSettings(loadSettings);
		}

		/// <summary>
		/// Xmlファイルにエクスポートする。
		/// </summary>
		private void SaveFile()
		{
			// 保存ファイル名取得
			string filename = this.GetFileNameForSave();

			// An empty name means the save dialog was cancelled, and nothing is written.
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			// valueboxの選択中項目の更新をする
			this.UpdateValueBoxItemFromDatagridView();

			// 保存元設定作成
			ValleLia.Tools.CustomPropertySettings saveSettings = new ValleLia.Tools.CustomPropertySettings();
			// The file is built from every category item, not only from the grid, which is why the
			// selected category is written back first.
			this.SaveSettings(saveSettings);

			//保存する
			bool result = saveSettings.SaveCustomPropertyFile(filename);

			if (!result)
			{
				ValleLia.Application.MessageBox.ShowError("カスタムプロパティ項目ファイルの保存に失敗しました。", "カスタムプロパティ項目ファイルの保存");
				return;
			}
		}

		/// <summary>
		/// Xmlファイルの名前を取得
		/// </summary>
		/// <returns>取得したXmlファイルのファイル名</returns>
		private string GetFileNameForLoad()
		{
			// The chosen folder is stored under the "Cmd.Drawing.OptionCustomPropertyPanel.Dir"
			// parameter and used as the start folder next time. The XLSX dialogs use a separate
			// key, so each kind of file remembers its own folder.
			OpenFileDialog dlg = new OpenFileDialog();
			
			//フィルタを設定
			dlg.InitialDirectory = Application.Parameters.GetDirectory("Cmd.Drawing.OptionCustomPropertyPanel.Dir");
			string filter = "カスタムプロパティ項目ファイル(*.RebroCustomProperty)|*.RebroCustomProperty";
			dlg.Filter = filter;

			//フィルタのインデックスを指定
			dlg.FilterIndex = 0;
			//復元を有効にする場合はTrue
			dlg.RestoreDirectory = true;
			dlg.Multiselect = false;
			// CheckFileExists makes the dialog refuse a name that does not exist, so a returned
			// path points to an existing file.
			dlg.CheckFileExists = true;

			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				
				// ディレクトリパラメータの保存
				Application.Parameters.set_String("Cmd.Drawing.OptionCustomPropertyPanel.Dir",Path.GetDirectoryName(dlg.FileName));

				return dlg.FileName;
			}

			// An empty string is the cancel signal that LoadFile tests with string.IsNullOrEmpty.
			return "";
		}

		/// <summary>
		/// Xmlファイルの保存先を確認
		/// </summary>
		/// <returns>保存先のファイル名</returns>
		private string GetFileNameForSave()
		{
			SaveFileDialog dlg = new SaveFileDialog();

			//フィルタを設定
			dlg.InitialDirectory = Application.Parameters.GetDirectory("Cmd.Drawing.OptionCustomPropertyPanel.Dir");;
			string filter = "カスタムプロパティ項目ファイル(*.RebroCustomProperty)|*.RebroCustomProperty";
			dlg.Filter = filter;

			//復元を有効にする場合はTrue
			dlg.RestoreDirectory = true;
			// DefaultExt adds the extension when the user types a name without one.
			dlg.DefaultExt = "RebroCustomProperty";
			// The suggested name is a fixed prefix plus today's date in the six-digit yyMMdd form,
			// with two digits each for year, month and day.
			dlg.FileName = "カスタムプロパティ項目" + DateTime.Today.ToString("yyMMdd");
			
			// GetUniqueFileName receives the start folder, the suggested name and the extension.
			// Its result replaces the suggestion before the dialog opens.
			dlg.FileName = Math.StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt);

			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				// ディレクトリパラメータの保存
				Application.Parameters.set_String("Cmd.Drawing.OptionCustomPropertyPanel.Dir", System.IO.Path.GetDirectoryName(dlg.FileName));

				return dlg.FileName;
			}

			return "";
		}

		/// <summary>
		/// 組み合わせでインポートする。
		/// </summary>
		public void ImportCombiFile()
		{
			//インポートファイル名
			string filename = this.GetFileNameForLoadCombi();
			
			// Cancelling the file dialog ends here, before any workbook is opened or settings are
			// built.
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}
			
			//選択項目の記録
			this.UpdateValueBoxItemFromDatagridView();
			//現在の設定を保管
			ValleLia.Tools.CustomPropertySettings saveSettings = new ValleLia.Tools.CustomPropertySettings();
			// saveSettings starts from the panel's current items. The workbook is read into this
			// object, not into the panel, so a failure below leaves the panel as it was.
			this.SaveSettings(saveSettings);

			//Xlsxの読み込み
			IWorkbook book = null;
			try
			{
				// If the workbook cannot be opened, the error is reported and the method returns
				// before the try block. The finally that calls book.Close therefore only runs for
				// a workbook that was opened.
				book =  SpreadsheetGear.Factory.GetWorkbook(filename);
			}
			catch (Exception e)
			{
				book = null;
				ValleLia.Application.Message.Error(string.Format("Excelの読み込みに失敗しました。: {0}", e.Message));
			}
			if (book == null)
			{
				return;
			}

			// SameNameCheckLoadCustomCombinationPropertyFile reports whether the workbook holds
			// names that already exist. Only then is the user asked how to handle them; without
			// duplicates the import stays in Add mode.
			try
			{

				// 読み込んだ結果
				ValleLia.Tools.CustomPropertySettings.ImportTypes importType = ValleLia.Tools.CustomPropertySettings.ImportTypes.Add;
				
				// 同じ項目名がないか
				if (saveSettings.SameNameCheckLoadCustomCombinationPropertyFile(book))
				{
					//同じ名前があるならアラート
					OverlapHandlingDialog dialog = new OverlapHandlingDialog();
					dialog.Text = "カスタムプロパティの読み込み";
					dialog.Message = "同名のカスタムプロパティが存在します。\n読み込み方法を選択してください。";

					// Cancelling the overlap dialog returns from inside the try. The finally still
					// closes the workbook, and the panel is not changed.
					if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
					{
						return;
					}
					// Overwrite maps to Update and rename maps to RenameLoad. If the dialog
					// reports neither, importType keeps its initial Add.
					if (dialog.OverwriteModeSelected)
					{
						importType = ValleLia.Tools.CustomPropertySettings.ImportTypes.Update;
					}
					else if (dialog.RenameModeSelected)
					{
						importType = ValleLia.Tools.CustomPropertySettings.ImportTypes.RenameLoad;
					}
				}

				//Xlsx読み込んで保存設定に追加
				if (saveSettings.LoadCustomCombinationPropertyFile(book, Application.PropertyInfos, Application.ValueLists, Application.EntityInfos, importType) == 1)
				{
					// A return value of 1 means some rows were skipped under the category name
					// rules listed in the message. The rest are still applied, because execution
					// goes on to LoadSettings afterwards.
					ValleLia.Application.MessageBox.Show("下記の制限で一部の項目が読み込めませんでした。\r\n空の分類は読み込めません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は分類名に使用できません。\r\n分類名の末尾に「_」は使用できません。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

			}
			catch (Exception e)
			{
				// Any exception while reading returns before IsChangeValue and LoadSettings, so
				// the panel stays unchanged. The finally below still closes the workbook.
				ValleLia.Application.Message.Error(string.Format("Excelの読み込みに失敗しました。: {0}", e.Message));
				return;
			}
			finally
			{
				book.Close();
			}

			// データが変わった
			this.IsChangeValue = true;

			// 設定
			this.LoadSettings(saveSettings);
		}
		
		/// <summary>
		/// 組み合わせでエクスポートする。
		/// </summary>
		public void ExportCombiFile()
		{
			// 保存ファイル名取得
			string filename = this.GetFileNameForSaveCombi();

			if (string.IsNullOrEmpty(filename))
			{
				return;
			}

			// valueboxの選択中項目の更新をする
			this.UpdateValueBoxItemFromDatagridView();

			// 保存元設定作成
			ValleLia.Tools.CustomPropertySettings saveSettings = new ValleLia.Tools.CustomPropertySettings();
			this.SaveSettings(saveSettings);

			//保存する
			string templateFilename = "CustomCombinationPropertyTemplate.xlsx";

			// The XLSX file is written from a template in the application's Templates directory,
			// together with the property and entity info tables. Success and failure each get
			// their own message.
			bool result = saveSettings.SaveCustomCombinationPropertyFile(filename, Application.Directories.Templates + templateFilename, Application.PropertyInfos, Application.EntityInfos);
			if (!result)
			{
				ValleLia.Application.Message.Error("Excelの保存に失敗しました。");
			}
			else
			{
				ValleLia.Application.MessageBox.ShowInformation("Excelファイルを出力しました。", "カスタムプロパティの編集");
			}
		}

		/// <summary>
		/// Xlsxファイルの読み込み名を取得
		/// </summary>
		/// <returns>取得したXlsxファイルのパス</returns>
		private string GetFileNameForLoadCombi()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			
			//フィルタを設定
			dlg.InitialDirectory = Application.Parameters.GetDirectory("Cmd.Drawing.OptionCustomPropertyPanel.DirCombi");
			string filter = "Microsoft Excelファイル(*.xlsx)|*.xlsx";
			dlg.Filter = filter;

			//フィルタのインデックスを指定
			dlg.FilterIndex = 0;
			//復元を有効にする場合はTrue
			dlg.RestoreDirectory = true;
			dlg.Multiselect = false;
			dlg.CheckFileExists = true;
			
			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				
				// ディレクトリパラメータの保存
				Application.Parameters.set_String("Cmd.Drawing.OptionCustomPropertyPanel.DirCombi",Path.GetDirectoryName(dlg.FileName));

				// The chosen folder is remembered under the separate "DirCombi" key before the
				// path is returned.
				return dlg.FileName;
			}
			
			return "";
		}

		/// <summary>
		/// Xlsxファイルの保存先を確認
		/// </summary>
		/// <returns>保存先のファイル名</returns>
		private string GetFileNameForSaveCombi()
		{
			SaveFileDialog dlg = new SaveFileDialog();

			//フィルタを設定
			dlg.InitialDirectory = Application.Parameters.GetDirectory("Cmd.Drawing.OptionCustomPropertyPanel.DirCombi");
			string filter = "Microsoft Excelファイル(*.xlsx)|*.xlsx";
			dlg.Filter = filter;

			//復元を有効にする場合はTrue
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = "xlsx";
			dlg.FileName = "カスタムプロパティの組み合わせ項目";

			// This call passes two extra true flags to GetUniqueFileName that the XML save dialog
			// does not. The suggested name here has no date part.
			dlg.FileName = Math.StringConvert.GetUniqueFileName(dlg.InitialDirectory, dlg.FileName, dlg.DefaultExt, true, true);

			if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
			{
				// ディレクトリパラメータの保存
				Application.Parameters.set_String("Cmd.Drawing.OptionCustomPropertyPanel.DirCombi", System.IO.Path.GetDirectoryName(dlg.FileName));

				return dlg.FileName;
			}

			return "";
		}

		/// <summary>
		/// 分類項目名を作成
		/// </summary>
		/// <param name="categoryName">分類名</param>
		/// <returns>分類項目名インスタンス</returns>
		private CustomPropertySettingItem CreateCategoryItem(string categoryName)
		{
			// A new category starts with an empty row list. CustomPropertySettingItem copies the
			// list it is given, so this list is not shared.
			List<RowPropertyItem> items = new List<RowPropertyItem>();

			return new CustomPropertySettingItem(categoryName, items);
		}

		/// <summary>
		/// Datagridview行データ追加
		/// </summary>
		/// <param name="isNew">新規ならtrue</param>
		/// <param name="rowItem">行項目に表示する要素</param>
		/// <returns>作成したDatagridviewの行データ</returns>
		private DataGridViewRow CreateRow(bool isNew, RowPropertyItem rowItem)
		{
			// The five cells are added in the same order as the grid's columns: name, old
			// category, old name, format and target. Other methods read them back as Cells[0],
			// [1], [2] and [4].
			DataGridViewRow rowdata = new DataGridViewRow();

			//プロパティ名
			DataGridViewTextBoxCell cellPName = new DataGridViewTextBoxCell();
			cellPName.Value = rowItem.Setting.PropertyName;
			
			//分類(旧)
			DataGridViewTextBoxCell cellBeforeCategoryName = new DataGridViewTextBoxCell();
			//プロパティ名(旧)
			DataGridViewTextBoxCell cellBeforePropertyName = new DataGridViewTextBoxCell();
			
			//項目追加の場合は空
			cellBeforeCategoryName.Value = string.Empty;
			// New rows get empty old-name cells rather than null. This matters because
			// UpdateValueBoxItemFromDatagridView drops any row whose old-name cells are not
			// strings.
			cellBeforePropertyName.Value = string.Empty;
			
			//新規ではない場合
			if (!isNew)
			{
				// Existing rows carry the category and name the setting had when it was loaded, so
				// a later rename or move can still be traced back to the original.
				cellBeforeCategoryName.Value = rowItem.BeforeCateogoryName;
				cellBeforePropertyName.Value = rowItem.BeforePropertyName;
			}

			//形式
			DataGridViewTextBoxCell cellFormat = new DataGridViewTextBoxCell();
			cellFormat.Value = string.Empty;

			// The format label is chosen by type tests in a fixed order. Any setting that is none
			// of the three specialised types is shown as text.
			if (rowItem.Setting is CustomCalculationPropertySetting)
			{
				cellFormat.Value = "計算式";
			}
			else if (rowItem.Setting is CustomExpressionsPropertySetting)
			{
				cellFormat.Value = "条件式";
			}
			else if (rowItem.Setting is CustomCombinationPropertySetting)
			{
				cellFormat.Value = "組み合わせ";
			}
			else
			{
				cellFormat.Value = "テキスト";
			}

			//適用先
			StringCollection list = new StringCollection();
			// Each target id becomes a display string. The literal "電気" is kept as it is. Any
			// other id takes the display name of the first entity info whose CategoryKey or
			// FullKey equals it, and an id that matches no entity adds nothing to the cell.
			foreach (string id in rowItem.Setting.TargetList)
			{
				if (id == "電気")
				{       //電気は特別
					list.Add(id);
				}
				else
				{
					foreach (EntityInfo entityinfo in Application.EntityInfos.Values)
					{
						// Within one entity info, the CategoryKey test comes before the FullKey
						// test. The first entity that matches either one ends the search for that
						// id.
						if (id == entityinfo.CategoryKey)
						{
							list.Add(entityinfo.DisplayCategory);
							break;
						}
						if (id == entityinfo.FullKey)
						{
							list.Add(entityinfo.DisplayFullName);
							break;
						}
					}
				}
			}

			DataGridViewTextBoxCell cellTarget = new DataGridViewTextBoxCell();
			cellTarget.Value = StringConvert.ToStringEntityList(list.ToArray());

			rowdata.Cells.Add(cellPName);
			rowdata.Cells.Add(cellBeforeCategoryName);
			rowdata.Cells.Add(cellBeforePropertyName);
			rowdata.Cells.Add(cellFormat);
			rowdata.Cells.Add(cellTarget);
			// The row's Tag holds the setting object itself. Edit, copy, move and write-back all
			// read the setting from Tag rather than from the cells.
			rowdata.Tag = rowItem.Setting;

			return rowdata;
		}

		/// <summary>
		/// 分類などの変更によって循環参照が発生するか
		/// 発生するならtrue
		/// </summary>
		/// <param name="settings">設定情報</param>
		/// <param name="circularReferenceCheckList">参照先の設定情報</param>
		/// <param name="afterCategoryName">変更後分類名</param>
		/// <param name="isAdd">追加なら true、移動なら false</param>
		/// <returns>発生するならtrue</returns>
		private bool IsCircularReferenceForCategoryChanged(CustomPropertySettings settings, List<CustomPropertySetting> circularReferenceCheckList, string afterCategoryName, bool isAdd)
		{
			//循環参照チェック対象リストを順に確認
			for (int i = 0; i < circularReferenceCheckList.Count; ++i)
			{
				// Only the three setting types that hold references are checked. For each one,
				// every referenced property id is tested with IsCircularReference against the
				// settings as they would be after the category change to afterCategoryName.
				CustomPropertySetting target = circularReferenceCheckList[i];

				if (target is CustomCalculationPropertySetting)
				{

					//計算式設定
					foreach (StringConvert.FormatComponent formatComponent in StringConvert.DivStringFormat(((CustomCalculationPropertySetting)target).RawValue))
					{
						
						//リンク設定があるなら
						if (formatComponent.LinkName != null)
						{
							// Only components with a non-null LinkName are references; the literal
							// parts of the formula are skipped.
							string propertyID = formatComponent.PropertyID;

							//循環参照が発生する
							if (CustomPropertySettings.IsCircularReference(settings, afterCategoryName, target.PropertyName, propertyID))
							{
								return true;
							}
						}
					}
				}
				else if (target is CustomExpressionsPropertySetting)
				{
					
					//条件設定
					foreach (CustomPropertyExpression expression in ((CustomExpressionsPropertySetting)target).Expressions)
					{
						// Every matching property of every expression is checked, one index at a
						// time from 0 to Count-1.
						for (int index = 0; index < expression.Count; ++index)
						{
							//循環参照が発生する
							if (CustomPropertySettings.IsCircularReference(settings, afterCategoryName, target.PropertyName, expression.get_MatchingProperty(index)))
							{
								return true;
							}
						}
					}
				}
				else if (target is CustomCombinationPropertySetting)
				{
					//組み合わせ設定
					foreach (string key in ((CustomCombinationPropertySetting)target).FormatedStringDictionary.Keys)
					{
						//末端かチェック
						System.Collections.Specialized.StringCollection keyList = CustomPropertySettings.GetCustomCombinationPropertyLinkPropertyIDs(key);
						// A key with no link ids is a leaf and has nothing to check. Null entries
						// inside a list are skipped as well.
						if (keyList == null)
						{
							continue;
						}
						
						foreach (string itemkey in keyList)
						{
							//nullは飛ばす
							if (itemkey == null)
							{
								continue;
							}
							
							if (CustomPropertySettings.IsCircularReference(settings, afterCategoryName, target.PropertyName, itemkey))
							{
								return true;
							}
						}
					}
				}
				else
				{
					//参照を持たないので対象外
					continue;
				}

				//変更後の分類で設定に追加
				CustomPropertySetting addItem = target.Clone();
				//分類名を変える
				addItem.CategoryName = afterCategoryName;
				// Once a target passes, a clone under the new category is added to settings. For a
				// move, the original is also removed, so later targets are checked against
				// settings that already include the earlier changes. Types without references are
				// skipped by the continue above and never added. settings is changed in place,
				// which is why callers pass a fresh GetSettings result.
				settings.Add(addItem);
				
				if (!isAdd)
				{
					//変更前の設定を消す。
					settings.Remove(target.CategoryName, target.PropertyName);
				}
			}
			
			//循環参照なし
			return false;
		}
		
		//パネルで使うもの
		private ValleLia.Forms.Controls.FlatButton buttonUp;
		private ValleLia.Forms.Controls.FlatButton buttonDown;
		private ValleLia.Forms.Controls.SplitFlatButton splitflatbuttonAdd;
		private ValleLia.Forms.Controls.SplitFlatButton splitflatbuttonDelete;
		private ContextMenuStrip contextMenuStripAdd;
		private ContextMenuStrip contextMenuStripDelete;
		private ContextMenuStrip contextMenuStripCategoryAdd;

		//メニュー
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopy;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
		
		//項目リスト
		private ValleLia.Forms.Controls.DataGridView datagridview;
		/// <summary>
		/// The column order matters. CreateRow adds cells in this order, and code elsewhere reads
		/// them as Cells[0] to Cells[4].
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;			// 1列目 項目名
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnOldCategoryName;	// 変更前の分類名
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnOldName; // 変更前の項目名
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFormat; 		// 形式
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTarget; 		// 適用先
		private ContextMenuStrip contextMenuStripList;		// 項目リストのメニュー
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemListAdd;	// 項目リストから項目の作成
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemListCopy;	// 項目リストから項目の複写
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemListEdit;	// 項目リストから項目の編集
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemListDelete;	// 項目リストから項目の削除

		//分類名
		private ValleLia.Forms.Controls.SplitFlatButton splitflatbuttonCategory;
		private ValleLia.Forms.Controls.ValueBox valueboxCategoryName;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCategoryCopy;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCategoryChangeName;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCategoryChangeSort;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCategoryDelete;
		
		//編集
		private ValleLia.Forms.Controls.SplitFlatButton splitflatbuttonEdit;
		private ContextMenuStrip contextMenuStripEdit;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEdit;

		/// <summary>
		/// Container that owns the context menus; Dispose releases it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// カスタムプロパティダイアログ表示中の特殊モードの制御用
		/// </summary>
		private SpuitPropertyMode spuitPropertyMode;

		/// <summary>
		/// 特殊モード時の保存用
		/// </summary>
		private Form abortForm;


		/// <summary>
		/// 選択項目変更イベント時に冗長処理を行わないための制御
		/// </summary>
		private bool NoUpdateFromDatagridView;


		/// <summary>
		/// カスタムプロパティダイアログに渡す読み込み済み外部プロパティ名
		/// </summary>
		public ValleLia.Tools.LoadedExternalPropertyNames LoadedExternalPropertyNames;



    	/// <summary>
    	/// 分類名
    	/// </summary>
    	public System.Collections.Specialized.StringCollection ZoneCategories;

		/// <summary>
		/// 変更時にtrue
		/// </summary>
		public bool IsChangeValue;


		/// <summary>
		/// スポイトの利用の有無
		/// </summary>
		public bool SpuitEnable;

		#region コンストラクタ

		/// <summary>
		/// カスタムプロパティ項目の設定パネルクラス コンストラクタ
		/// </summary>
		public OptionCustomPropertyPanel()
		{
			// succeeded stays false if InitializeComponent or any later step throws. The finally
			// then disposes the partly built control before the exception leaves the constructor.
			bool succeeded = false;
			try
			{
				// はじめにコンポーネントのスタイルを設定
				this.InitializeComponent();

				// 自動フォントサイズのセットアップ
				Application.DpiHelper.SetupDefaultFont(this);


				//レイアウト設定
				this.Text = "カスタムプロパティ";

				//分類を未設定で初期化
				const string unclassified = "未設定";

				// Index 0 is reserved for the unclassified category from here on.
				// AddValueBoxCategoryItem, EnableCategoryToolStripMenuItem and the sort and delete
				// handlers all rely on it being at that position.
				this.valueboxCategoryName.Items.Add(this.CreateCategoryItem(unclassified));
				this.valueboxCategoryName.SelectedIndex = 0;

				//カスタムプロパティ変更はないように
				this.IsChangeValue = false;
				//スポイトは使用不可能に
				this.SpuitEnable = false;
				
				succeeded = true;
			}
			finally
			{
				if (!succeeded) base.Dispose(true);
			}
		}
		#endregion

		/// <summary>
		/// Visual Studio Form のデザイナによって作成されたコード
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionCustomPropertyPanel));
			this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
			this.splitflatbuttonAdd = new ValleLia.Forms.Controls.SplitFlatButton();
			this.splitflatbuttonDelete = new ValleLia.Forms.Controls.SplitFlatButton();
			this.contextMenuStripAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripDelete = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.datagridview = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnOldCategoryName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnOldName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFormat = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnTarget = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.contextMenuStripList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemListAdd = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemListCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemListEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemListDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.splitflatbuttonCategory = new ValleLia.Forms.Controls.SplitFlatButton();
			this.valueboxCategoryName = new ValleLia.Forms.Controls.ValueBox();
			this.contextMenuStripCategoryAdd = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemCategoryCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemCategoryChangeName = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemCategoryChangeSort = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemCategoryDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.splitflatbuttonEdit = new ValleLia.Forms.Controls.SplitFlatButton();
			this.contextMenuStripEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStripAdd.SuspendLayout();
			this.contextMenuStripDelete.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.datagridview)).BeginInit();
			this.contextMenuStripList.SuspendLayout();
			this.contextMenuStripCategoryAdd.SuspendLayout();
			this.contextMenuStripEdit.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonUp
			// 
			resources.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.ButtonImageKey = "ArrowUp";
			this.buttonUp.FlatStyle = false;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.ShowImage = true;
			this.buttonUp.ShowText = false;
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.ButtonImageKey = "ArrowDown";
			this.buttonDown.FlatStyle = false;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.ShowImage = true;
			this.buttonDown.ShowText = false;
			// 
			// splitFlatButtonAdd
			// 
			resources.ApplyResources(this.splitflatbuttonAdd, "splitFlatButtonAdd");
			this.splitflatbuttonAdd.FlatStyle = false;
			this.splitflatbuttonAdd.HelpTopic = null;
			this.splitflatbuttonAdd.Name = "splitFlatButtonAdd";
			this.splitflatbuttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitflatbuttonAdd.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonAdd_DropDownButtonClick);
			this.splitflatbuttonAdd.ButtonClick += new System.EventHandler(this.SplitFlatButtonAdd_ButtonClick);
			// 
			// splitFlatButtonDelete
			// 
			resources.ApplyResources(this.splitflatbuttonDelete, "splitFlatButtonDelete");
			this.splitflatbuttonDelete.FlatStyle = false;
			this.splitflatbuttonDelete.HelpTopic = null;
			this.splitflatbuttonDelete.Name = "splitFlatButtonDelete";
			this.splitflatbuttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitflatbuttonDelete.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonDelete_DropDownButtonClick);
			this.splitflatbuttonDelete.ButtonClick += new System.EventHandler(this.SplitFlatButtonDelete_ButtonClick);
			// 
			// contextMenuStripAdd
			// 
			resources.ApplyResources(this.contextMenuStripAdd, "contextMenuStripAdd");
			this.contextMenuStripAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCopy});
			this.contextMenuStripAdd.Name = "contextMenuStripAdd";
			// 
			// toolStripMenuItemCopy
			// 
			resources.ApplyResources(this.toolStripMenuItemCopy, "toolStripMenuItemCopy");
			this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
			this.toolStripMenuItemCopy.Click += new System.EventHandler(this.ToolStripMenuItemCopy_Click);
			// 
			// contextMenuStripDelete
			// 
			resources.ApplyResources(this.contextMenuStripDelete, "contextMenuStripDelete");
			this.contextMenuStripDelete.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDelete});
			this.contextMenuStripDelete.Name = "contextMenuStrip1";
			// 
			// toolStripMenuItemDelete
			// 
			resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
			this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
			this.toolStripMenuItemDelete.Click += new System.EventHandler(this.ToolStripMenuItemDelete_Click);
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.datagridview, "dataGridView");
			this.datagridview.AllowDrop = true;
			this.datagridview.AllowUserToAddRows = false;
			this.datagridview.AllowUserToResizeRows = false;
			this.datagridview.BackgroundColor = System.Drawing.SystemColors.Window;
			this.datagridview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.datagridview.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnOldCategoryName,
            this.ColumnOldName,
            this.ColumnFormat,
            this.ColumnTarget});
			this.datagridview.ContextMenuStrip = this.contextMenuStripList;
			this.datagridview.DisplayDisabled = false;
			this.datagridview.EnabledRowsMoveInsertByDragDrop = true;
			this.datagridview.MultiSelect = false;
			this.datagridview.Name = "dataGridView";
			this.datagridview.RowHeadersVisible = false;
			this.datagridview.RowHeightTemplate = 12;
			this.datagridview.RowsDownButton = this.buttonDown;
			this.datagridview.RowsUpButton = this.buttonUp;
			this.datagridview.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.datagridview.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
			this.datagridview.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
			// 
			// ColumnName
			// 
			this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.ColumnName, "ColumnName");
			this.ColumnName.Name = "ColumnName";
			this.ColumnName.ReadOnly = true;
			this.ColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnOldCategoryName
			// 
			resources.ApplyResources(this.ColumnOldCategoryName, "ColumnOldCategoryName");
			this.ColumnOldCategoryName.Name = "ColumnOldCategoryName";
			// 
			// ColumnOldName
			// 
			resources.ApplyResources(this.ColumnOldName, "ColumnOldName");
			this.ColumnOldName.Name = "ColumnOldName";
			// 
			// ColumnFormat
			// 
			this.ColumnFormat.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.ColumnFormat, "ColumnFormat");
			this.ColumnFormat.Name = "ColumnFormat";
			this.ColumnFormat.ReadOnly = true;
			this.ColumnFormat.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColumnTarget
			// 
			this.ColumnTarget.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ColumnTarget, "ColumnTarget");
			this.ColumnTarget.Name = "ColumnTarget";
			this.ColumnTarget.ReadOnly = true;
			this.ColumnTarget.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// contextMenuStripList
			// 
			resources.ApplyResources(this.contextMenuStripList, "contextMenuStripList");
			this.contextMenuStripList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemListAdd,
            this.toolStripMenuItemListCopy,
            this.toolStripMenuItemListEdit,
            this.toolStripMenuItemListDelete});
			this.contextMenuStripList.Name = "contextMenuStrip1";
			this.contextMenuStripList.ShowImageMargin = false;
			this.contextMenuStripList.Opened += new System.EventHandler(this.ContextMenuStripList_Opened);
			// 
			// toolStripMenuItemListAdd
			// 
			resources.ApplyResources(this.toolStripMenuItemListAdd, "toolStripMenuItemListAdd");
			this.toolStripMenuItemListAdd.Name = "toolStripMenuItemListAdd";
			this.toolStripMenuItemListAdd.Click += new System.EventHandler(this.ToolStripMenuItemListAdd_Click);
			// 
			// toolStripMenuItemListCopy
			// 
			resources.ApplyResources(this.toolStripMenuItemListCopy, "toolStripMenuItemListCopy");
			this.toolStripMenuItemListCopy.Name = "toolStripMenuItemListCopy";
			this.toolStripMenuItemListCopy.Click += new System.EventHandler(this.ToolStripMenuItemListCopy_Click);
			// 
			// toolStripMenuItemListEdit
			// 
			resources.ApplyResources(this.toolStripMenuItemListEdit, "toolStripMenuItemListEdit");
			this.toolStripMenuItemListEdit.Name = "toolStripMenuItemListEdit";
			this.toolStripMenuItemListEdit.Click += new System.EventHandler(this.ToolStripMenuItemListEdit_Click);
			// 
			// toolStripMenuItemListDelete
			// 
			resources.ApplyResources(this.toolStripMenuItemListDelete, "toolStripMenuItemListDelete");
			this.toolStripMenuItemListDelete.Name = "toolStripMenuItemListDelete";
			this.toolStripMenuItemListDelete.Click += new System.EventHandler(this.ToolStripMenuItemListDelete_Click);
			// 
			// splitFlatButtonCategory
			// 
			resources.ApplyResources(this.splitflatbuttonCategory, "splitFlatButtonCategory");
			this.splitflatbuttonCategory.FlatStyle = false;
			this.splitflatbuttonCategory.HelpTopic = null;
			this.splitflatbuttonCategory.Name = "splitFlatButtonCategory";
			this.splitflatbuttonCategory.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitflatbuttonCategory.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonCategory_DropDownButtonClick);
			this.splitflatbuttonCategory.ButtonClick += new System.EventHandler(this.SplitFlatButtonCategory_ButtonClick);
			// 
			// valueBoxCategoryName
			// 
			resources.ApplyResources(this.valueboxCategoryName, "valueBoxCategoryName");
			this.valueboxCategoryName.Name = "valueBoxCategoryName";
			this.valueboxCategoryName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueboxCategoryName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxCategoryName_SelectedIndexChanged);
			this.valueboxCategoryName.SelectedIndexChanging += new System.ComponentModel.CancelEventHandler(this.ValueBoxCategoryName_SelectedIndexChanging);
			// 
			// contextMenuStripCategoryAdd
			// 
			resources.ApplyResources(this.contextMenuStripCategoryAdd, "contextMenuStripCategoryAdd");
			this.contextMenuStripCategoryAdd.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCategoryCopy,
            this.toolStripMenuItemCategoryChangeName,
            this.toolStripMenuItemCategoryChangeSort,
            this.toolStripMenuItemCategoryDelete});
			this.contextMenuStripCategoryAdd.Name = "contextMenuStripCategoryAdd";
			// 
			// toolStripMenuItemCategoryCopy
			// 
			resources.ApplyResources(this.toolStripMenuItemCategoryCopy, "toolStripMenuItemCategoryCopy");
			this.toolStripMenuItemCategoryCopy.Name = "toolStripMenuItemCategoryCopy";
			this.toolStripMenuItemCategoryCopy.Click += new System.EventHandler(this.ToolStripMenuItemCategoryCopy_Click);
			// 
			// toolStripMenuItemCategoryChangeName
			// 
			resources.ApplyResources(this.toolStripMenuItemCategoryChangeName, "toolStripMenuItemCategoryChangeName");
			this.toolStripMenuItemCategoryChangeName.Name = "toolStripMenuItemCategoryChangeName";
			this.toolStripMenuItemCategoryChangeName.Click += new System.EventHandler(this.ToolStripMenuItemCategoryChangeName_Click);
			// 
			// toolStripMenuItemCategoryChangeSort
			// 
			resources.ApplyResources(this.toolStripMenuItemCategoryChangeSort, "toolStripMenuItemCategoryChangeSort");
			this.toolStripMenuItemCategoryChangeSort.Name = "toolStripMenuItemCategoryChangeSort";
			this.toolStripMenuItemCategoryChangeSort.Click += new System.EventHandler(this.ToolStripMenuItemCategoryChangeSort_Click);
			// 
			// toolStripMenuItemCategoryDelete
			// 
			resources.ApplyResources(this.toolStripMenuItemCategoryDelete, "toolStripMenuItemCategoryDelete");
			this.toolStripMenuItemCategoryDelete.Name = "toolStripMenuItemCategoryDelete";
			this.toolStripMenuItemCategoryDelete.Click += new System.EventHandler(this.ToolStripMenuItemCategoryDelete_Click);
			// 
			// splitFlatButtonEdit
			// 
			resources.ApplyResources(this.splitflatbuttonEdit, "splitFlatButtonEdit");
			this.splitflatbuttonEdit.FlatStyle = false;
			this.splitflatbuttonEdit.HelpTopic = null;
			this.splitflatbuttonEdit.Name = "splitFlatButtonEdit";
			this.splitflatbuttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.splitflatbuttonEdit.DropDownButtonClick += new System.EventHandler(this.SplitFlatButtonEdit_DropDownButtonClick);
			this.splitflatbuttonEdit.ButtonClick += new System.EventHandler(this.SplitFlatButtonEdit_ButtonClick);
			// 
			// contextMenuStripEdit
			// 
			resources.ApplyResources(this.contextMenuStripEdit, "contextMenuStripEdit");
			this.contextMenuStripEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEdit});
			this.contextMenuStripEdit.Name = "contextMenuStrip1";
			// 
			// toolStripMenuItemEdit
			// 
			resources.ApplyResources(this.toolStripMenuItemEdit, "toolStripMenuItemEdit");
			this.toolStripMenuItemEdit.Name = "toolStripMenuItemEdit";
			this.toolStripMenuItemEdit.Click += new System.EventHandler(this.ToolStripMenuItemEdit_Click);
			// 
			// OptionCustomPropertyPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitflatbuttonEdit);
			this.Controls.Add(this.valueboxCategoryName);
			this.Controls.Add(this.splitflatbuttonCategory);
			this.Controls.Add(this.datagridview);
			this.Controls.Add(this.splitflatbuttonDelete);
			this.Controls.Add(this.splitflatbuttonAdd);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.buttonDown);
			this.Name = "OptionCustomPropertyPanel";
			this.contextMenuStripAdd.ResumeLayout(false);
			this.contextMenuStripDelete.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.datagridview)).EndInit();
			this.contextMenuStripList.ResumeLayout(false);
			this.contextMenuStripCategoryAdd.ResumeLayout(false);
			this.contextMenuStripEdit.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// データカウントが変更
		/// </summary>

		public event EventHandler DataCountChanged;

		/// <summary>
		/// データカウントが変更
		/// </summary>
		/// <param name="value0"></param>
		/// <param name="value1"></param>
		protected void raise_DataCountChanged(Object value0, EventArgs value1)
		{
			// The handler list is copied into a local before the null test. An unsubscribe between
			// the test and the call therefore cannot lead to invoking null.
			var temp = DataCountChanged;
			if (temp != null)
			{
				temp(value0, value1);
			}
		}

		/// <summary>
		/// 項目記憶のリストを取得する
		/// </summary>
		/// <returns>項目記憶のリスト</returns>
		public List<Tuple<string, string>> GetOldNameList()
		{
			// Pairs are read from the category items in list order. Rows that exist only in the
			// grid of the selected category appear only after UpdateValueBoxItemFromDatagridView
			// has run. Rows created as new give two empty strings.
			List<Tuple<string, string>> list = new List<Tuple<string, string>>();

			foreach (var setting in valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				foreach (var rowitem in setting.RowPropertyItems)
				{
					list.Add(new Tuple<string, string>(rowitem.BeforeCateogoryName, rowitem.BeforePropertyName));
				}
			}

			return list;
		}

		/// <summary>
		/// 編集項目の読込
		/// </summary>
		/// <param name="settings">編集設定</param>
		public void LoadSettings(CustomPropertySettings settings)
		{
			//必要なものを初期化
			this.datagridview.Rows.Clear();
			// Everything is rebuilt from settings. The current rows and categories are discarded
			// without being written back.
			this.valueboxCategoryName.Items.Clear();

			//未設定を初期化
			const string unclassified = "未設定";

			// The unclassified item is recreated first, so it is back at index 0 before any loaded
			// category is appended.
			this.valueboxCategoryName.Items.Add(this.CreateCategoryItem(unclassified));
			this.valueboxCategoryName.SelectedIndex = 0;

			//分類ごとに追加
			foreach (string category in settings.Keys)
			{
				// With isEdit true, each setting's current category and name are stored as its old
				// names. A category whose converted name is "未設定" is merged into item 0 instead of
				// becoming a new entry.
				this.AddValueBoxCategoryItem(CustomPropertySetting.ConvertCategoryName(category), settings.GetCustomPropertySettings(category), true);
            }

			//valueboxの選択項目に合わせる
			this.CreateDatagridView(this.valueboxCategoryName.Value);
		}

		#region 設定の保存

		/// <summary>
		/// 保存することができるかを取得
		/// </summary>
		/// <returns>保存できるならtrue</returns>
		public bool IsExistData
		{
			// Counts only the grid, which is the selected category; other categories are not
			// considered.
			get { bool value = this.datagridview.Rows.Count > 0; return value; }
		}

		/// <summary>
		/// 編集項目の保存
		/// </summary>
		/// <param name="settings">編集設定</param>
		public void SaveSettings(CustomPropertySettings settings)
		{
			//設定値の初期化
			settings.Clear();

			//要素を入れなおし
			foreach (var category in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				foreach (var rowitem in category.RowPropertyItems)
				{
					// Each setting is cloned into the output rather than added as the row's own
					// object. Rows that are still only in the grid are not seen here, so callers
					// write the grid back first.
					settings.Add(rowitem.Setting.Clone());
				}
			}
		}

		/// <summary>
		/// ローカル設定への登録項目の取得
		/// </summary>
		/// <returns>カスタムプロパティ設定用クラスインスタンス</returns>
		public CustomPropertySettings GetSettings()
		{
			//Valueboxの記録
			this.UpdateValueBoxItemFromDatagridView();

			//追加対象のブロック項目
			CustomPropertySettings settings = new CustomPropertySettings();

			//リストボックスのコピー
			foreach (var category in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				foreach (var rowitem in category.RowPropertyItems)
				{
					// Collects the same way as SaveSettings, but into a new object and after
					// writing the grid back itself, so callers need no preparation.
					settings.Add(rowitem.Setting.Clone());
				}
			}

			return settings;
		}

		#endregion 設定の保存

		#region パネルでの操作

		/// <summary>
		/// Xmlファイルからインポートする。
		/// </summary>
		public void ImportExternalFile()
		{
			// The buttons are refreshed afterwards even when the user cancels or the file fails to
			// load.
			this.LoadFile();

			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			ChangeEnabledButtonByDataGridViewCount();
		}
		
		/// <summary>
		/// Xmlファイルにエクスポートする。
		/// </summary>
		public void ExportExternalFile()
		{
			// valueboxの選択中項目の更新をする
			this.UpdateValueBoxItemFromDatagridView();

			// 1つでもカスタムプロパティの設定があるなら保存を許可
			bool isExist = false;
			// The check covers all categories. A file can be saved while the shown category is
			// empty, as long as another category has items.
			foreach (var box in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				if (box.RowPropertyItems.Count > 0)
				{
					isExist = true;
					break;
				}
			}
			
			if (!isExist)
			{
				ValleLia.Application.MessageBox.ShowError("カスタムプロパティの設定がありませんでした。","カスタムプロパティ項目ファイルの保存");
				return;
			}
			// SaveFile writes the grid back again, asks for the file name and reports its own
			// failures.
			SaveFile();
		}

		/// <summary>
		/// 初期化ファイルから読み込む
		/// </summary>
		public void ImportInitFile()
		{
			//確認
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("カスタムプロパティの設定を「図面の初期値」から読み込みます。", "「図面の初期値」から読み込む") != DialogResult.Yes)
			{
				// Declining still refreshes the buttons. On Yes, the grid is written back and
				// IsChangeValue is set before Import reads the .dat file from the local data
				// folder, so the flag is set even if that load fails.
				ChangeEnabledButtonByDataGridViewCount();
				return;
			}

			//選択項目の記録
			this.UpdateValueBoxItemFromDatagridView();

			//記録を変える
			this.IsChangeValue = true;

			//読み込むファイル
			string fileName = "CustomPropertySettings.dat";

			//読み込み
			Import(ValleLia.Application.Directories.LocalDataFiles + fileName);

			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// 初期化ファイルに上書きする。
		/// </summary>
		public void ExportInitFile()
		{
			//確認
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("カスタムプロパティの設定を「図面の初期値」に保存します。", "「図面の初期値」に保存する") != DialogResult.Yes)
			{
				return;
			}

			//更新するファイル
			string filename = "CustomPropertySettings.dat";

			//保存
			Export(ValleLia.Application.Directories.LocalDataFiles + filename);
		}

		/// <summary>
		/// 項目をコピーしたときの連番付きの名前を作るutility
		/// </summary>
		/// <param name="sourceName">コピー元</param>
		/// <param name="usedNameList">使用済みの名前リスト</param>
		/// <returns>コピー先</returns>
		private string GetCopyName(string sourceName, StringCollection usedNameList)
		{
			// The suffix " - コピー" is always appended, and numbering starts only if that name is
			// already taken. Example: source "Width" with "Width - コピー" in use gives "Width -
			// コピー(2)"; if that is also used, the loop goes on to "(3)". A null usedNameList
			// returns the suffixed name without any check.
			sourceName = sourceName + " - コピー";
			string copyName = sourceName; //後ろ番号
			if (usedNameList != null)
			{
				if (usedNameList.Contains(sourceName))
				{
					int countNo = 2; //数える数

					do
					{
						copyName = string.Format(sourceName + "({0})", (countNo));

						countNo++;
					} while (usedNameList.Contains(copyName));
				}
			}
			return copyName;
		}

		#endregion パネルでの操作

		#region 項目の編集

		/// <summary>
		/// カスタムプロパティを追加
		/// </summary>
		private void AddCustomProperty()
		{

			//すでにあるかどうか
			CustomPropertyCreateDialog dialog = this.abortForm as CustomPropertyCreateDialog;

			//未定義なら作る
			if (dialog == null)
			{
				// A new dialog is built only when no aborted one is waiting. A dialog kept in
				// abortForm is shown again with whatever the user had entered before using the
				// spuit tool.
				dialog = new CustomPropertyCreateDialog();
				dialog.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
				// GetSettings and GetUsedNameListDic both write the grid back first, so the dialog
				// sees the current state of every category.
				dialog.CustomPropertySettings = GetSettings();
				dialog.ZoneCategories = ZoneCategories;
				dialog.SpuitEnable = this.SpuitEnable;
				dialog.UsedNameDic = GetUsedNameListDic();
				//分類欄を初期化
				dialog.InitCategoryList();

				dialog.SelectedCategoryName = this.SelectedCategoryName;
			}

			DialogResult result = ValleLia.Application.ModalDialog.Show(dialog, "CustomPropertyCreateDialog.DialogSize");

			if (result == DialogResult.OK)
			{
				this.IsChangeValue = true;

				CustomPropertySetting addSetting = dialog.GetSetting();

				// UpdateTargetPath is applied against the entity info table before the setting is
				// placed anywhere.
				addSetting.UpdateTargetPath(Application.EntityInfos);
				
				//現在選択中の分類と一緒なら追加
				if (addSetting.CategoryName == this.SelectedCategoryName)
				{
					// When the new setting belongs to the shown category, it is only appended to
					// the grid and reaches the category item later through
					// UpdateValueBoxItemFromDatagridView. Otherwise AddRow stores it in its own
					// category and switches the view there.
					this.datagridview.Rows.Add(this.CreateRow(true,
						new RowPropertyItem(addSetting, new BeforeNameItem(/*追加*/))));

					//追加項目を選択
					int selectedIndex = this.datagridview.Rows.Count - 1;

					// The new row is the last one, so selecting Count-1 highlights it.
					this.datagridview.Rows[selectedIndex].Selected = true;
				}
				//違う分類
				else
				{
					this.AddRow(addSetting, new BeforeNameItem());
				}


				//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
				ChangeEnabledButtonByDataGridViewCount();
			}
			//特殊ダイアログ
			else if (result == DialogResult.Abort)
			{
				//特殊ダイアログモードを記憶
				this.spuitPropertyMode = SpuitPropertyMode.AddProperty;

				//記憶用
				this.abortForm = dialog;
				
                //スポイトの対象数を引き継ぐ
                (this.ParentForm as CustomPropertyDialog).SpuitMultiple = dialog.SpuitMultiple;

				//ここでダイアログを閉じてフォーム元で処理させるために
				//Abortをいれる
				this.ParentForm.DialogResult = DialogResult.Abort;
				// Closing the parent with Abort hands control to the form's owner for the spuit
				// tool. spuitPropertyMode and abortForm tell OwnerFormShown to reopen this dialog,
				// and the parent is cast to CustomPropertyDialog to pass SpuitMultiple on.
				this.ParentForm.Close();
				return;
			}
			// Any result other than Abort ends the pending operation, so the next add, copy or
			// edit builds a fresh dialog.
			abortForm = null;
		}

		/// <summary>
		/// カスタムプロパティをコピー
		/// </summary>
		/// <param name="index">変更操作を行うDatagridView内のindex</param>
		private void CopyCustomProperty(int index)
		{
			// Callers pass either the first selected row's index or a double-clicked RowIndex that
			// was already checked against the row count.
			DataGridViewRow row = this.datagridview.Rows[index];

			CustomPropertySetting setting = row.Tag as CustomPropertySetting;

			// A row without a setting in its Tag is ignored.
			if (setting == null)
			{
				return;
			}

			//すでにあるかどうか
			CustomPropertyCreateDialog dialog = this.abortForm as CustomPropertyCreateDialog;

			//未定義なら作る
			if (dialog == null)
			{

				// 現在の項目名でほかに使われているものがないかをリストにして
				//コピーの名前でリストにあるか確認しつつ項目名を作る
				StringCollection copyCheckNameList = new StringCollection();

				// 1行の数え
				int countRow;

				for (countRow = 0; countRow < this.datagridview.Rows.Count; ++countRow)
				{
					// Only names in the shown category are collected, so the copy's name is made
					// unique within that category. Cells[0] holds the property name.
					copyCheckNameList.Add(this.datagridview.Rows[countRow].Cells[0].Value.ToString());
				}

				//複写先
				CustomPropertySetting copySettings = setting.Clone();

				//複写先の項目名作成
				copySettings.SetPropertyName("UnCategorizedKey", this.GetCopyName(copySettings.PropertyName, copyCheckNameList));


				dialog = new CustomPropertyCreateDialog();
				dialog.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
				dialog.CustomPropertySettings = GetSettings();
				dialog.ZoneCategories = ZoneCategories;
				dialog.SpuitEnable = this.SpuitEnable;
				dialog.UsedNameDic = GetUsedNameListDic();
				//分類欄を初期化
				dialog.InitCategoryList();

				dialog.SelectedCategoryName = this.SelectedCategoryName;
				// The copy is preloaded into the dialog under its new name; the source setting is
				// not touched.
				dialog.SetSetting(copySettings, false);
			}

			DialogResult result = ValleLia.Application.ModalDialog.Show(dialog, "CustomPropertyCreateDialog.DialogSize");

			if (result == DialogResult.OK)
			{
				this.IsChangeValue = true;

				CustomPropertySetting copySetting = dialog.GetSetting();

				copySetting.UpdateTargetPath(Application.EntityInfos);
				//現在選択中の分類名と同じ場合は挿入
				if (copySetting.CategoryName == this.SelectedCategoryName)
				{
					// A copy in the same category is inserted directly below its source and
					// selected. Passing null as old names is harmless, because CreateRow with
					// isNew true leaves those cells empty.
					this.datagridview.Rows.Insert(index + 1, this.CreateRow(true, new RowPropertyItem(copySetting, null)));
					this.datagridview.Rows[index + 1].Selected = true;
				}
				else
				{
					// A copy sent to another category goes there with empty old names, like a new
					// item.
					this.AddRow(copySetting, new BeforeNameItem());
				}
			}
			//特殊ダイアログ
			else if (result == DialogResult.Abort)
			{
				//特殊ダイアログモードを記憶
				this.spuitPropertyMode = SpuitPropertyMode.CopyProperty;

				//記憶用
				this.abortForm = dialog;
				
                //スポイトの対象数を引き継ぐ
                (this.ParentForm as CustomPropertyDialog).SpuitMultiple = dialog.SpuitMultiple;


				//ここでダイアログを閉じてフォーム元で処理させるために
				//Abortをいれる
				this.ParentForm.DialogResult = DialogResult.Abort;
				this.ParentForm.Close();
				return;
			}
			abortForm = null;
		}

		/// <summary>
		/// カスタムプロパティを編集
		/// </summary>
		/// <param name="index">変更操作を行うDatagridView内のindex</param>
		private void EditCustomProperty(int index)
		{
			DataGridViewRow row = this.datagridview.Rows[index];

			CustomPropertySetting setting = row.Tag as CustomPropertySetting;

			if (setting == null)           
			{
				return;
			}


			//すでにあるかどうか
			CustomPropertyCreateDialog dialog = this.abortForm as CustomPropertyCreateDialog;

			//未定義なら作る
			if (dialog == null)
			{
				//使われている項目名リスト
				Dictionary<string, StringCollection> usedNameDic = this.GetUsedNameListDic();

				//今編集中の項目名を一時的に除く
				usedNameDic[setting.CategoryName].Remove(setting.PropertyName); //削除されたか無視


				// The setting's own name is removed from its category's used names, so saving
				// without renaming is not rejected as a duplicate. The dictionary key exists
				// because the write-back sets each setting's CategoryName to the name of its item.
				dialog = new CustomPropertyCreateDialog();
				dialog.LoadedExternalPropertyNames = this.LoadedExternalPropertyNames;
				dialog.CustomPropertySettings = GetSettings();
				dialog.ZoneCategories = ZoneCategories;
				dialog.SpuitEnable = this.SpuitEnable;
				dialog.UsedNameDic = usedNameDic;
				//分類欄を初期化
				dialog.InitCategoryList();

				dialog.SelectedCategoryName = this.SelectedCategoryName;
				// SetSetting loads the existing setting, and SetEditMode then switches the dialog
				// to editing.
				dialog.SetSetting(setting, false);
				dialog.SetEditMode();
			}

			DialogResult result = ValleLia.Application.ModalDialog.Show(dialog, "CustomPropertyCreateDialog.DialogSize");

			if (result == DialogResult.OK)
			{
				// An unchanged result, where Equals returns true, leaves the row and IsChangeValue
				// as they were.
				CustomPropertySetting editSetting = dialog.GetSetting();

				//差分があるなら
				if (!editSetting.Equals(setting))
				{
					this.IsChangeValue = true;

					// In the same category, only the name cell, the target cell and the Tag
					// change, and the old-name cells are kept. In another category, the row is
					// removed here and AddRow adds it there with the old names read from Cells[1]
					// and Cells[2], so the link to the loaded name survives the move.
					editSetting.UpdateTargetPath(Application.EntityInfos);

					//現在選択中の分類名と同じ場合は置き換え
					if (editSetting.CategoryName == this.SelectedCategoryName)
					{

						//名前が違う場合データグリッドビューの1列目も変更
						row.Cells[0].Value = editSetting.PropertyName;

						//Datagridviewのタグを変更先に変える
						row.Tag = editSetting;

						//対象が変わっているかもしれないので変更先対象をセットしておく
						StringCollection addEntityInfoDisplayList = new StringCollection();

						// The target cell is rebuilt with the same mapping CreateRow uses: "電気"
						// passes through, and other ids become the display name of the first
						// matching entity info.
						foreach (string str in editSetting.TargetList)
						{
							if (str == "電気")
							{       //電気は特別
								addEntityInfoDisplayList.Add("電気");
							}
							else
							{
								foreach (var entityinfo in Application.EntityInfos.Values)
								{
									if (str == entityinfo.CategoryKey)
									{
										addEntityInfoDisplayList.Add(entityinfo.DisplayCategory);
										break;
									}
									if (str == entityinfo.FullKey)
									{
										addEntityInfoDisplayList.Add(entityinfo.DisplayFullName);
										break;
									}
								}
							}
						}
						//設定する
						row.Cells[4].Value = StringConvert.ToStringEntityList(addEntityInfoDisplayList.ToArray());

						//選択中の表示を描写しなおし
						this.datagridview.Rows[index].Selected = true;
					}
					//違う分類名
					else
					{
						//データグリッドビューの変更前の名前を記憶しておく
						BeforeNameItem addBeforeName = new BeforeNameItem(row.Cells[1].Value.ToString(), row.Cells[2].Value.ToString());

						//選択した対象項目を削除
						this.datagridview.Rows.RemoveAt(index);

						//分類先に追加
						this.AddRow(editSetting, addBeforeName);
					}

				}
			}
			//特殊ダイアログ
			else if (result == DialogResult.Abort)
			{
				//特殊ダイアログモードを記憶
				this.spuitPropertyMode = SpuitPropertyMode.EditProperty;

				//記憶用
				this.abortForm = dialog;
				//スポイトの対象数を引き継ぐ
                (this.ParentForm as CustomPropertyDialog).SpuitMultiple = dialog.SpuitMultiple;

				//ここでダイアログを閉じてフォーム元で処理させるために
				//Abortをいれる
				this.ParentForm.DialogResult = DialogResult.Abort;
				this.ParentForm.Close();
				return;
			}
			abortForm = null;
		}

		/// <summary>
		/// カスタムプロパティを編集ダイアログに行かず分類移動させる
		/// </summary>
		private void EditCustomPropertyMoveCategory()
		{
			//移動先の分類名リストを作るために
			//現在の分類欄にあるところを列挙して

			List<string> categoryNameCheckList = new List<string>();

			// The display names of all categories, including "未設定", are passed to the move dialog
			// as candidates.
			int countNo;
			for (countNo = 0; countNo < this.valueboxCategoryName.Items.Count; ++countNo)
			{
				categoryNameCheckList.Add(this.valueboxCategoryName.Items[countNo].ToString());
			}


			// The loop repeats only after a circular reference error, which shows the dialog
			// again. Every other path, including Cancel, returns.
			while (true)
			{
				//移動先の名前と移動元項目リストを出す
				OptionCustomPropertyChangeCategoryDialog dialog = new OptionCustomPropertyChangeCategoryDialog(SelectedCategoryName, categoryNameCheckList, GetSettings());

				DialogResult result = ValleLia.Application.ModalDialog.Show(dialog, "OptionCustomPropertyChangeCategoryDialog.DialogSize");

				//OKなら
				if (result == DialogResult.OK)
				{
					//移動先分類名
					string categoryName = dialog.CategoryName;

					//同名なら何もしない
					if (this.SelectedCategoryName == categoryName)
					{
						// Moving into the same category, or with no property chosen, ends without
						// any change.
						return;
					}
					//項目が選択されているかどうか
					List<string> selection = dialog.SelectedProperties;

					//項目がないなら何もしない
					if (selection.Count == 0)
					{
						return;
					}

					//選択された行の設定項目リスト
					List<CustomPropertySetting> circularReferenceCheckList = new List<CustomPropertySetting>();
					//選択項目の個数分
					for (countNo = 0; countNo < this.datagridview.RowCount; ++countNo)
					{
						// Rows are matched to the dialog's selection by the name in Cells[0]. Rows
						// whose Tag holds no setting are left out.
						DataGridViewRow addRow = this.datagridview.Rows[countNo];

						// 項目名列に入っているか
						if (selection.Contains(addRow.Cells[0].Value.ToString()))
						{
							//設定値タグ取得
							CustomPropertySetting moveSetting = addRow.Tag as CustomPropertySetting;

							if (moveSetting != null)
							{
								//循環参照条件設定リストに加える
								circularReferenceCheckList.Add(moveSetting);
							}
						}
					}

					//循環参照するなら
					if (this.IsCircularReferenceForCategoryChanged(this.GetSettings(), circularReferenceCheckList, categoryName, false))
					{
						//NG
						ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n循環参照になるため設定できません。");

						// The check runs against a fresh GetSettings copy, so a rejected attempt
						// changes nothing before the dialog reappears.
						continue;
					}

					//項目名で再度ループ
					List<RowPropertyItem> rowList = new List<RowPropertyItem>();

					for (countNo = 0; countNo < this.datagridview.RowCount; ++countNo)
					{
						DataGridViewRow addRow = this.datagridview.Rows[countNo];

						// 項目名列に入っているか
						if (selection.Contains(addRow.Cells[0].Value.ToString()))
						{
							//設定値にチェックを行い
							CustomPropertySetting rowCustomSetting = addRow.Tag as CustomPropertySetting;

							//設定値があるなら
							if (rowCustomSetting != null)
							{
								//移動先の分類名にする
								rowCustomSetting.CategoryName = categoryName;
								// The grid row's own setting object is moved: its CategoryName is
								// set to the target before it goes into the row item. The old
								// names are carried over from Cells[1] and Cells[2].
								BeforeNameItem valueboxBeforeName =
									new BeforeNameItem(addRow.Cells[1].Value.ToString(), addRow.Cells[2].Value.ToString());

								//追加項目リストに加える
								rowList.Add(new RowPropertyItem(rowCustomSetting, valueboxBeforeName));
							}
						}
					}

					// 移動する項目をデータグリッドビューから削除
					foreach (var rowItem in rowList)
					{
						for (countNo = 0; countNo < this.datagridview.RowCount; ++countNo)
						{
							DataGridViewRow addRow = this.datagridview.Rows[countNo];
							// Each moved item removes the first grid row whose name matches.
							// RowPropertyItem.ToString returns the property name, so the
							// comparison is name against name.
							if (rowItem.ToString() == addRow.Cells[0].Value.ToString())
							{
								this.datagridview.Rows.RemoveAt(countNo);
								break;
							}
						}
					}

					CustomPropertySettingItem valueboxItem = null;

					//分類欄のCustomPropertySettingItemを洗い出しして記録する
					for (countNo = 0; countNo < this.valueboxCategoryName.Items.Count; ++countNo)
					{
						//移動先分類名と同一確認
						if (this.valueboxCategoryName.Items[countNo].ToString() == categoryName)
						{
							//存在していたらCustomPropertySettingItemを記録する
							valueboxItem = this.valueboxCategoryName.Items[countNo] as CustomPropertySettingItem;
							break;
						}
					}
					//ないならつくる
					if (valueboxItem == null)
					{
						// An unknown target name creates a new category at the end of the list.
						valueboxItem = this.CreateCategoryItem(categoryName);

						this.valueboxCategoryName.Items.Add(valueboxItem);
					}

					//項目を追加
					foreach (RowPropertyItem rowItem in rowList)
					{
						// The rows are appended straight to the target item's live list.
						valueboxItem.RowPropertyItems.Add(rowItem);
					}

					// Switching the selection first lets the Changing handler write the grid, now
					// without the moved rows, back into the source category. The Changed handler
					// then rebuilds the grid from the target, so the moved rows are at the end.
					this.valueboxCategoryName.Value = categoryName;

					//追加項目を選択
					int selectedIndex = this.datagridview.Rows.Count - 1;

					// Selecting Count-1 highlights the last moved row.
					this.datagridview.Rows[selectedIndex].Selected = true;

					this.IsChangeValue = true;

					//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
					this.ChangeEnabledButtonByDataGridViewCount();

				}
				return;
			}
		}

		/// <summary>
		/// カスタムプロパティを削除
		/// </summary>
		/// <param name="index">変更操作を行うDatagridView内のindex</param>
		private void DeleteCustomProperty(int index)
		{
			//削除
			this.datagridview.Rows.RemoveAt(index);

			//選択項目をできるだけ近接する項目に設定する

			//選択indexが最大numより多い場合は
			//一番後ろの項目にSelectedを変更する
			if (index > this.datagridview.Rows.Count - 1)
			{
				// Example: deleting index 2 of three rows leaves two rows, so index becomes 1, the
				// new last row. Deleting the only row makes index -1, and the range check below
				// skips the selection.
				index = this.datagridview.Rows.Count - 1;
			}

			//表示可能
			if (index >= 0 && index < this.datagridview.Rows.Count)
			{
				this.datagridview.Rows[index].Selected = true;
			}

			this.IsChangeValue = true;

			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			this.ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// カスタムプロパティをすべて削除
		/// </summary>
		private void DeleteAllCustomProperty()
		{
			// Only the shown category's rows are cleared. The item in the ValueBox keeps its rows
			// until the next write-back replaces them with the empty grid.
			this.datagridview.Rows.Clear();
			// 判定用
			this.IsChangeValue = true;
			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			this.ChangeEnabledButtonByDataGridViewCount();
		}

		#endregion 項目の編集

		#region 分類編集

		/// <summary>
		/// 設定項目を取得できるようにリストアイテムを作成して分類ボックスに追加する
		/// </summary>
		/// <param name="addCategoryName">追加する分類名</param>
		/// <param name="settings">項目の設定</param>
		/// <param name="isEdit">編集で作るならtrue</param>
		/// <returns>追加した分類の内部記憶の配列番号</returns>
		private int AddValueBoxCategoryItem(string addCategoryName, List<CustomPropertySetting> settings, bool isEdit)
		{
			//分類を項目化
			BeforeNameItem beforeNameItem;

			// Each setting is cloned into a row item. With isEdit true, its current category and
			// name become the old names; otherwise they stay empty.
			List<RowPropertyItem> list = new List<RowPropertyItem>();

			if (settings != null)
			{
				foreach (CustomPropertySetting setting in settings)
				{
					//追加
					beforeNameItem = new BeforeNameItem();
					//編集の場合は変更前情報を記入する
					if (isEdit)
					{
						beforeNameItem.CategoryName = setting.CategoryName;
						beforeNameItem.PropertyName = setting.PropertyName;
					}
					//編集などの場合に利用するカスタムプロパティ設定値のコピー
					list.Add(new RowPropertyItem(setting.Clone(), beforeNameItem));
				}
			}

			int index;
			//未設定の項目なら先頭のアイテムに入れる
			if (addCategoryName == "未設定")
			{
				//未設定は0番
				((CustomPropertySettingItem)this.valueboxCategoryName.Items[0]).RowPropertyItems.AddRange(list);

				// The unclassified name never creates a second entry: its rows are added to the
				// existing item 0, and 0 is returned.
				index = 0;
			}
			else
			{
				//Valueboxに格納するためにCustomPropertySettingItemにして表示する
				CustomPropertySettingItem item = this.CreateCategoryItem(addCategoryName);

				item.RowPropertyItems.AddRange(list);

				// Any other name is appended as a new item without looking for an existing one,
				// and its new index is returned.
				index = this.valueboxCategoryName.Items.Add(item);
			}

			return index;
		}

		/// <summary>
		/// Datagridviewを作成する
		/// </summary>
		/// <param name="categoryName">作成する分類名</param>
		private void CreateDatagridView(string categoryName)
		{
			//データグリッドビューのクリア
			this.datagridview.Rows.Clear();

			//分類を指定しないと未設定にする
			if (string.IsNullOrEmpty(categoryName))
			{
				// A null or empty name means the unclassified category.
				categoryName = "未設定";
			}

			//分類で指定された内容を呼び出してデータグリッドビューに追加する
			foreach (CustomPropertySettingItem item in this.valueboxCategoryName.Items)
			{
				//分類名が一緒なら出力
				if (categoryName == item.CategoryName)
				{
					//項目を追加
					foreach (RowPropertyItem rowitem in item.RowPropertyItems)
					{
						// isNew false fills the old-name cells from the stored row item.
						this.datagridview.Rows.Add(this.CreateRow(false, rowitem));
					}

					// Only the first item with a matching name is shown.
					break;
				}
			}
			
			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// ValueBoxデータの選択値をDatagridviewで更新する。
		/// </summary>
		private void UpdateValueBoxItemFromDatagridView()
		{
			CustomPropertySettingItem item = this.valueboxCategoryName.SelectedItem as CustomPropertySettingItem;

			if (item == null)
			{
				// Nothing is written when no category item is selected.
				return;
			}

			//選択中の分類
			string categoryName = item.CategoryName;

			List<RowPropertyItem> list = new List<RowPropertyItem>();

			// The grid's current row order becomes the item's order, including changes made by
			// drag and drop or the up/down buttons.
			for (int rowcount = 0; rowcount < this.datagridview.Rows.Count; ++rowcount)
			{
				//1行
				DataGridViewRow itemrow = this.datagridview.Rows[rowcount];
				//設定値
				CustomPropertySetting setting = itemrow.Tag as CustomPropertySetting;
				//変更前の分類名、項目名
				string name = itemrow.Cells[1].Value as string;
				string before = itemrow.Cells[2].Value as string;

				// A row is kept only if its Tag holds a setting and both old-name cells hold
				// strings. Empty strings count; a null cell drops the row.
				if ((setting != null) && (name != null) && (before != null))
				{
                    //選択中の分類と合わせる
					setting.CategoryName = categoryName;

					// Each setting is forced into the selected category, so every setting agrees
					// with the item that holds it.
					list.Add(new RowPropertyItem(setting, new BeforeNameItem(name, before)));
				}
			}
			// The setter copies the list into the item's own list, replacing what was there
			// before.
			item.RowPropertyItems = list;
		}

		/// <summary>
		/// 行を追加する
		/// </summary>
		/// <param name="setting">設定値</param>
		/// <param name="beforeNameItem">変更前の分類/項目名</param>
		private void AddRow(CustomPropertySetting setting, BeforeNameItem beforeNameItem)
		{
			CustomPropertySettingItem targetItem = null;

			//目的の分類名を検索
			string addcategoryName = setting.CategoryName;

			//目的の行を見つけたら
			for (int countNo = 0; countNo < valueboxCategoryName.Items.Count; ++countNo)
			{
				//検索する分類名と登録分類名が一致したら終了
				if (this.valueboxCategoryName.Items[countNo].ToString() == addcategoryName)
				{
					targetItem = this.valueboxCategoryName.Items[countNo] as CustomPropertySettingItem;

					break;
				}
			}


			//項目を追加するアイテムが見つからないなら分類リストに追加
			if (targetItem == null)
			{
				targetItem = this.CreateCategoryItem(addcategoryName);

				// An unknown category name becomes a new item at the end of the list.
				this.valueboxCategoryName.Items.Add(targetItem);
			}

			//項目を追加
			targetItem.RowPropertyItems.Add(new RowPropertyItem(setting.Clone(), beforeNameItem));

			//追加項目に移動
			this.valueboxCategoryName.Value = addcategoryName;

			//追加項目を選択
			int selectedIndex = this.datagridview.Rows.Count - 1;

			// A clone of the setting was added to the item's list. Setting Value then writes the
			// current grid back and rebuilds the grid from the target item, which puts the new row
			// last, so Count-1 selects it.
			this.datagridview.Rows[selectedIndex].Selected = true;
		}

		/// <summary>
		/// 使っている名前のリストの作成
		/// </summary>
		/// <returns>分類ごとの使用済み名</returns>
		private Dictionary<string, StringCollection> GetUsedNameListDic()
		{
			//分類の記録
			this.UpdateValueBoxItemFromDatagridView();

			// Names are grouped by category name. If two items share a name, their property names
			// go into one collection.
			Dictionary<string, StringCollection> dic = new Dictionary<string, StringCollection>();

			foreach (CustomPropertySettingItem category in this.valueboxCategoryName.Items)
			{

				// 辞書に分類のキーがあるかどうか
				if (!dic.ContainsKey(category.CategoryName))
				{
					// なければ新規追加
					StringCollection nameCollection = new StringCollection();
					dic[category.CategoryName] = nameCollection;
				}

				//項目を追加
				foreach (RowPropertyItem rowitem in category.RowPropertyItems)
				{
					dic[category.CategoryName].Add(rowitem.Setting.PropertyName);
				}
			}

			return dic;
		}

		/// <summary>
		/// 分類メニューの項目の有効/無効を設定する
		/// </summary>
		private void EnableCategoryToolStripMenuItem()
		{
			//並べ替えは未設定以外の分類が2つ以上あるときのみ
			this.toolStripMenuItemCategoryChangeSort.Enabled = this.valueboxCategoryName.Items.Count >= 3;

			//未設定は名前の変更、削除ができない
			bool isUnclassified = this.valueboxCategoryName.SelectedIndex == 0;
			// Index 0 is the unclassified item, which cannot be renamed or deleted. Sorting needs
			// at least three entries, meaning "未設定" plus two other categories.
			this.toolStripMenuItemCategoryChangeName.Enabled = !isUnclassified;
			this.toolStripMenuItemCategoryDelete.Enabled = !isUnclassified;
		}

        #endregion 分類編集

		#region フォーム処理

        /// <summary>
        /// DataGridViewのダブルクリック時処理
        /// プロパティ編集
        /// </summary>
        /// <param name="sender">操作対象のデータグリッドビュー</param>
        /// <param name="e">ダブルクリック引数</param>
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A double click on the header gives RowIndex -1 and is ignored.
			if ((e.RowIndex >= 0) && (e.RowIndex < this.datagridview.Rows.Count))
			{
			    //データグリッドビューのダブルクリック項目を項目編集します
				this.EditCustomProperty(e.RowIndex);
			}
		}

		/// <summary>
		/// Datagridview上で行の移動が起きた時
		/// </summary>
		/// <param name="sender">Datagridview</param>
		/// <param name="e">イベント情報</param>
		private void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			//変更ありにする
			this.IsChangeValue = true;
		}

		/// <summary>
		/// 項目リストの右クリックメニューの追加
		/// </summary>
		/// <param name="sender">メニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemListAdd_Click(object sender, EventArgs e)
		{	
			//項目追加
			AddCustomProperty();
		}

		/// <summary>
		/// 項目リストの右クリックメニューのコピー
		/// </summary>
		/// <param name="sender">メニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemListCopy_Click(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//複写
				CopyCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目リストの右クリックメニューの編集
		/// </summary>
		/// <param name="sender">メニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemListEdit_Click(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//編集
				EditCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目リストの右クリックメニューの削除
		/// </summary>
		/// <param name="sender">メニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemListDelete_Click(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//削除
				DeleteCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目登録追加ボタン
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonAdd_ButtonClick(object sender, EventArgs e)
		{
			//項目追加
			AddCustomProperty();
		}

		/// <summary>
		/// 項目登録追加ボタンのドロップダウンボタンクリック
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonAdd_DropDownButtonClick(object sender, EventArgs e)
		{
			//項目を選択中ならコピー可能
			if ((this.datagridview.SelectedCells != null) && (this.datagridview.SelectedCells.Count != 0))
			{
				// Copy is offered only when some cell is selected.
				this.toolStripMenuItemCopy.Enabled = true;
			}
			else
			{
				this.toolStripMenuItemCopy.Enabled = false;
			}
			// Showing at (0, Height) relative to the button opens the menu directly below it; the
			// edit, delete and category drop-downs do the same.
			Control headerSplitButton = this.splitflatbuttonAdd;

			//メニューを表示
			this.contextMenuStripAdd.Show(headerSplitButton, 0, this.splitflatbuttonAdd.Height);
		}

		/// <summary>
		/// 項目登録追加ボタンのメニューのコピー
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemCopy_Click(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//複写
				CopyCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目登録編集ボタン
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonEdit_ButtonClick(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//編集
				EditCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目登録編集ボタンのドロップダウンボタンクリック
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonEdit_DropDownButtonClick(object sender, EventArgs e)
		{
			Control headerSplitButton = this.splitflatbuttonEdit;

			//メニューを表示
			this.contextMenuStripEdit.Show(headerSplitButton, 0, this.splitflatbuttonEdit.Height);
		}

		/// <summary>
		/// 項目登録編集ボタンのメニューの分類移動
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemEdit_Click(object sender, EventArgs e)
		{
			//項目がない場合は何もしない
			if (this.datagridview.Rows.Count <= 0)
			{
				return;
			}

			//編集ダイアログに行かず分類の移動を行わせる
			this.EditCustomPropertyMoveCategory();
		}

		/// <summary>
		/// 項目登録削除ボタン
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonDelete_ButtonClick(object sender, EventArgs e)
		{
			//選択項目があり、項目が1つ以上あるなら
			if (datagridview.SelectedRows.Count > 0 && datagridview.Rows.Count > 0)
			{
				//削除
				DeleteCustomProperty(datagridview.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// 項目登録削除ボタンのドロップダウンボタンクリック
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonDelete_DropDownButtonClick(object sender, EventArgs e)
		{
			Control headerSplitButton = this.splitflatbuttonDelete;

			//メニューを表示
			this.contextMenuStripDelete.Show(headerSplitButton, 0, this.splitflatbuttonDelete.Height);
		}


		/// <summary>
		/// 項目登録削除ボタンのメニューのすべて削除
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemDelete_Click(object sender, EventArgs e)
		{
			//項目がない場合は何もしない
			if (this.datagridview.Rows.Count <= 0)
			{
				return;
			}

			//項目を削除します
			this.DeleteAllCustomProperty();
		}

		/// <summary>
		/// 分類追加ボタン
		/// </summary>
		/// <param name="sender">この操作をしたオブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonCategory_ButtonClick(object sender, EventArgs e)
		{
			string categoryName = null;

			System.Collections.Specialized.StringCollection checkName = new System.Collections.Specialized.StringCollection();

			// 現在の分類名を入れる
			foreach (var category in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				// All existing category names are passed to NameInputDialog so it can test the new
				// name against them.
				checkName.Add(category.CategoryName);
			}

			//追加したい分類名の命名
			if (NameInputDialog.Show("分類の追加", "分類名", "", checkName, ref categoryName) != DialogResult.OK)
			{
				return;
			}

			//命名規則に引っかかるならNG
			if (CustomPropertySetting.CheckNGCategory(categoryName))
			{
				// A name that fails CheckNGCategory is rejected with this message, and no category
				// is added.
				ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
				return;
			}


			// The new category starts empty. Selecting it writes the current grid back and shows
			// an empty grid.
			this.IsChangeValue = true;

			// valueboxに追加する
			int index = this.AddValueBoxCategoryItem(categoryName, null, false);

			//選択したらデータグリッドビューも変わる
			this.valueboxCategoryName.SelectedIndex = index;
		}

		/// <summary>
		/// 分類ドロップダウン
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void SplitFlatButtonCategory_DropDownButtonClick(object sender, EventArgs e)
		{
			//メニュー項目の有効化/無効化処理
			this.EnableCategoryToolStripMenuItem();
			Control headerSplitButton = this.splitflatbuttonCategory;

			//メニューを表示
			this.contextMenuStripCategoryAdd.Show(headerSplitButton, 0, this.splitflatbuttonCategory.Height);
		}

		/// <summary>
		/// 分類メニューの複写ボタンのイベント処理
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベントの引数</param>
		private void ToolStripMenuItemCategoryCopy_Click(object sender, EventArgs e)
		{
			//コピー分類
			string newCategoryName = null;

			//コピー名を作る
			int copyCount = 2;
			// The loop below always runs at least once, because the current name is in checkName.
			// Example: copying "A" when "A(2)" exists tries "A(2)", then settles on "A(3)". Each
			// try builds from the original name, so suffixes do not pile up.
			string copyName = this.valueboxCategoryName.Value;

			System.Collections.Specialized.StringCollection checkName = new System.Collections.Specialized.StringCollection();
			// 現在の分類名を入れる
			foreach (var category in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				checkName.Add(category.CategoryName);
			}

			while (checkName.Contains(copyName))
			{
				string closeParenthsis = ")";
				string openParenthsis = "(";
				copyName = this.valueboxCategoryName.Value + openParenthsis + copyCount + closeParenthsis;
				copyCount++;
			}

			//循環参照チェック
			List<CustomPropertySetting> circularReferenceCheckList = new List<CustomPropertySetting>();
			//チェック項目リスト
			for (int countRow = 0; countRow < this.datagridview.Rows.Count; ++countRow)
			{
				//行の設定値を取得
				CustomPropertySetting itemSetting = this.datagridview.Rows[countRow].Tag as CustomPropertySetting;
				//設定値があるなら
				if (itemSetting != null)
				{
					//リストに追加
					circularReferenceCheckList.Add(itemSetting);
				}
			}

			//分類複製ダイアログ
			while (true)
			{
				// The dialog repeats on an invalid or circular name. isAdd true keeps the source
				// settings in the check, since copying leaves them in place.
				if (NameInputDialog.Show("分類の複写", "分類名", copyName, checkName, ref newCategoryName) == DialogResult.OK)
				{
					//命名規則に引っかかるならNG
					if (CustomPropertySetting.CheckNGCategory(newCategoryName))
					{
						ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
						continue;
					}
					//循環参照するなら
					if (this.IsCircularReferenceForCategoryChanged(this.GetSettings(), circularReferenceCheckList, newCategoryName, true))
					{
						//NG
						ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n循環参照になるため設定できません。");

						continue;
					}
				}
				else
				{
                    //キャンセル
                    return;
				}
				break;
			}

			// The copies are taken from the source rows as shown in the grid. They are cloned with
			// the new category and empty old names, so they count as new items.
			this.IsChangeValue = true;

			//現在の項目を複写する
			List<RowPropertyItem> addRowList = new List<RowPropertyItem>();

            //行の列挙数
			for (int countRow = 0; countRow < this.datagridview.Rows.Count; ++countRow)
			{
				//行のタグの取得
				CustomPropertySetting itemSetting = this.datagridview.Rows[countRow].Tag as CustomPropertySetting;

				//設定値があるなら
				if (itemSetting != null)
				{
					//複写
					CustomPropertySetting addItemSetting = itemSetting.Clone();

					//新しい分類名に変更
					addItemSetting.CategoryName = newCategoryName;

					//複写項目をアイテムリストに足す
					addRowList.Add(new RowPropertyItem(addItemSetting, new BeforeNameItem()));
				}
			}

			//追加する複写アイテムを作成
			CustomPropertySettingItem addItem = new CustomPropertySettingItem(newCategoryName, addRowList);

			//分類名に足し
			int categoryCount = this.valueboxCategoryName.Items.Add(addItem);

			//新規追加した分類を選択
			this.valueboxCategoryName.SelectedIndex = categoryCount;
		}

		/// <summary>
		/// 分類メニューの名前変更ボタンのイベント処理
		/// </summary>
		/// <param name="sender">名前変更ボタン</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemCategoryChangeName_Click(object sender, EventArgs e)
		{
			//記憶
			string changeCategoryName = null;

			//分類名リストを作る
			System.Collections.Specialized.StringCollection categoryNameCheckList = new System.Collections.Specialized.StringCollection();
			// The category being renamed is left out of the list, so keeping its own name is not
			// flagged as a duplicate.
			foreach (var category in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
			{
				//自分の分類を省く
				if (category.CategoryName == this.SelectedCategoryName)
				{
					continue;
				}

				//記録することで対象分類名と一致する分類名がないかわかる
				categoryNameCheckList.Add(category.CategoryName);

			}

			//循環参照チェック
			List<CustomPropertySetting> circularReferenceCheckList = new List<CustomPropertySetting>();
			//チェック項目リスト
			for (int countRow = 0; countRow < this.datagridview.Rows.Count; ++countRow)
			{
				//行の設定値を取得
				CustomPropertySetting itemSetting = this.datagridview.Rows[countRow].Tag as CustomPropertySetting;
				//設定値があるなら
				if (itemSetting != null)
				{
					//リストに追加
					circularReferenceCheckList.Add(itemSetting);
				}
			}

			//分類名編集ダイアログ
			while (true)
			{
				string title = "分類名";
				// isAdd false in the circular check models a rename: the settings move to the new
				// name and are removed from the old one.
				if (NameInputDialog.Show("分類名の変更", title, this.valueboxCategoryName.Value, categoryNameCheckList, ref changeCategoryName) == DialogResult.OK)
				{
					//命名規則に引っかかるならNG
					if (CustomPropertySetting.CheckNGCategory(changeCategoryName))
					{
						ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n「CustomProperty」「Custom.CustomProperty」は分類名にできません。\r\n「__」「UnCategorizedKey」は使用できません。\r\n末尾に「_」は使用できません。");
						continue;
					}
					//循環参照するなら
					if (this.IsCircularReferenceForCategoryChanged(this.GetSettings(), circularReferenceCheckList, changeCategoryName, false))
					{
						//NG
						ValleLia.Application.MessageBox.ShowError("入力された分類名は使用できません。\r\n循環参照になるため設定できません。");

						continue;
					}
				}
				else
				{
					//キャンセル
					return;
				}
				// SetCategoryName below renames the selected item and every setting in its list.
				// Setting Value to the new name then reselects that same item.
				break;
			}

			//変更あり
			this.IsChangeValue = true;

			//CustomPropertySettingItemの名前を変更
			((CustomPropertySettingItem)this.valueboxCategoryName.SelectedItem).SetCategoryName(changeCategoryName);

			//選択したらデータグリッドビューも変わる
			this.valueboxCategoryName.Value = changeCategoryName;
		}

		/// <summary>
		/// 分類メニューの並び変えイベント処理
		/// </summary>
		/// <param name="sender">メニュー</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemCategoryChangeSort_Click(object sender, EventArgs e)
		{
			OptionSortSetNameDialog dialog = new OptionSortSetNameDialog();

			List<object> list = new List<object>();

			//分類の一覧
			foreach (var item in this.valueboxCategoryName.Items)
			{
				// All entries are collected, and then the first one, "未設定", is dropped, so only
				// user categories are sorted.
				list.Add(item);
			}

			//未設定を除く
			list.RemoveAt(0);

			//ソートダイアログへの追加
			dialog.SetItems(list);


			if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				return;
			}

			this.IsChangeValue = true;

			//選択中の分類
			string categoryName = this.valueboxCategoryName.Value;

			//未設定を残して分類を消す
			int removeAfter = this.valueboxCategoryName.Items.Count - 1; //未設定を残すために
			// Only index 0 is kept. Example: four entries give Count-1 = 3, and RemoveRange(1, 3)
			// leaves just "未設定".
			this.valueboxCategoryName.Items.RemoveRange(1, removeAfter);

			//並べ替えた順に追加
			foreach (var item in dialog.GetItems())
			{
				var customItem = item as CustomPropertySettingItem;

				if (customItem != null)
				{
					// Items returned by the dialog are appended in its order. Anything that is not
					// a CustomPropertySettingItem is skipped.
					this.valueboxCategoryName.Items.Add(customItem);
				}
			}

			//並べ替え後に今まで使っていた分類にする
			NoUpdateFromDatagridView = true;
			// The flag stops the Changing handler from writing the grid into whichever item is
			// selected right after the list was rebuilt. The previously selected category is then
			// chosen again by name.
			this.valueboxCategoryName.Value = categoryName;
			NoUpdateFromDatagridView = false;


			return;
		}

		/// <summary>
		/// 分類メニューの削除ボタンのイベント処理
		/// </summary>
		/// <param name="sender">この操作をしたメニューの項目</param>
		/// <param name="e">イベント引数</param>
		private void ToolStripMenuItemCategoryDelete_Click(object sender, EventArgs e)
		{
			//確認
			if (ValleLia.Application.MessageBox.ShowInformationYesNo("現在の分類を削除します。よろしいですか？", "分類の削除") != DialogResult.Yes)
			{
				return;
			}

			this.IsChangeValue = true;
			
			//削除
			ValueBox value = this.valueboxCategoryName;
			// The selected item and its rows are removed. The menu entry is disabled for index 0,
			// so the unclassified item stays.
			this.valueboxCategoryName.Items.RemoveAt(value.SelectedIndex);

			//未設定に戻す
			NoUpdateFromDatagridView = true;
			// With the flag set, the grid rows of the deleted category are not written into the
			// item selected while moving back to "未設定".
			this.valueboxCategoryName.SelectedIndex = 0;
			NoUpdateFromDatagridView = false;

			//ファイルインポートした場合などで項目数が変わったときはDataCountChangedを発火させて各ボタンの有無を更新させる
			this.ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// 分類が変わったのでデータグリッドビューを変更する
		/// </summary>
		/// <param name="sender">値操作を行うコンポーネント</param>
		/// <param name="e">操作された分類</param>
		private void ValueBoxCategoryName_SelectedIndexChanged(object sender, EventArgs e)
		{
		    //分類インデックスが変わったらデータグリッドビューを作り直し
			this.CreateDatagridView(this.valueboxCategoryName.Value);
		}

		/// <summary>
		/// 分類が変わる前の処理
		/// </summary>
		/// <param name="sender">値操作を行うコンポーネント</param>
		/// <param name="e">操作された分類</param>
		private void ValueBoxCategoryName_SelectedIndexChanging(object sender, CancelEventArgs e)
		{
			//並べ替え、削除時は更新しない
			if (!NoUpdateFromDatagridView)
			{
				//分類を変更してもいいようにデータを更新する
				this.UpdateValueBoxItemFromDatagridView();
			}
		}

		#endregion フォーム処理

		#region Dispose

		/// <summary>
		/// 使用中のリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージリソースを破棄する場合はtrue</param>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed inside try, so base.Dispose runs even if that throws.
			if (disposing)
			{
				try
				{
					//コンポーネントを破棄
					if (this.components != null)
					{
						this.components.Dispose();
					}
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


		#endregion

		#region プロパティ

		/// <summary>
		/// 選択中の分類名取得
		/// </summary>
		public string SelectedCategoryName
		{
			get
			{
				// With no items the name is empty. Otherwise it is the ValueBox text, which is the
				// shown category name.
				if (this.valueboxCategoryName.Items.Count == 0)
				{
					return String.Empty;
				}

				//今いる場所の分類名を記録
				string currentCategory = this.valueboxCategoryName.Text;

				return currentCategory;
			}
			set
			{
				if (this.valueboxCategoryName.Items.Count == 0)
				{
					return;
				}

				//選択項目指定
				int selectionCategoryIndex = 0;

				//アイテムを指定
				int countNo;
				for (countNo = 0; countNo < this.valueboxCategoryName.Items.Count; ++countNo)
				{
					// Matching uses each item's ToString, which is its category name. With no
					// match, the index stays at 0, the unclassified category.
					if (this.valueboxCategoryName.Items[countNo].ToString() == value)
					{
						selectionCategoryIndex = countNo;
						break;
					}
				}

				//現在の分類名を指定
				this.valueboxCategoryName.SelectedIndex = selectionCategoryIndex;

			}
		}

		#endregion プロパティ

		#region IDataImportable メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The host's local settings replace the panel's content through LoadSettings.
			this.LoadSettings(data.CustomPropertySettings);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// The status flag is set, then the grid is written back and all categories are saved
			// into data.
			status.ExportCustomPropertySettings = true;

			this.UpdateValueBoxItemFromDatagridView();

			this.SaveSettings(data.CustomPropertySettings);
		}

		#endregion

		#region ILocalSettingsPanel メンバ

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion

		#region ILocalSettingsCustomPropertyPanel メンバ

		public virtual Dictionary<string, List<string>> GetCustomPropertyNames()
		{
			// The grid is written back first, so the selected category's current rows are
			// included.
			this.UpdateValueBoxItemFromDatagridView();

			//分類ごとの項目名辞書
			Dictionary<string, List<string>> customPropertyNames = new Dictionary<string, List<string>>();

			const string unCategorizedKey = "未設定";
			// The "未設定" key is always present, even with no rows. Other categories appear only if
			// they hold at least one row. Example: 未設定 empty, A with x and y, B empty gives {未設定:
			// [], A: [x, y]}.
			customPropertyNames[unCategorizedKey] = new List<string>();

			//項目リスト
			foreach (CustomPropertySettingItem settingItem in this.valueboxCategoryName.Items)
			{
				//行を追加
				foreach (RowPropertyItem rowItem in settingItem.RowPropertyItems)
				{
					if (!customPropertyNames.ContainsKey(settingItem.CategoryName))
					{
						customPropertyNames[settingItem.CategoryName] = new List<string>();
					}
					customPropertyNames[settingItem.CategoryName].Add(rowItem.Name);
				}
			}

			return customPropertyNames;
		}
		#endregion
		
		#region Parameter Timing by spuit

		/// <summary>
		/// カスタムプロパティのスポイトツールで項目の読込
		/// </summary>
		/// <param name="propertyIDs">プロパティIDのコレクション</param>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			// Property ids picked with the spuit are passed on only while an aborted create dialog
			// is waiting in abortForm; otherwise they are dropped.
			CustomPropertyCreateDialog dialog = this.abortForm as CustomPropertyCreateDialog;
			if (dialog != null)
			{
				dialog.SpuitedProperty(propertyIDs);
			}
		}
		#endregion

		#region 自己フォーム依存

		/// <summary>
		/// カスタムプロパティダイアログ読み込み時に編集項目の更新
		/// </summary>
		public void OwnerFormShown()
		{
			// The mode is reset to None before resuming, so another Abort inside the resumed call
			// can set it again. Edit and copy resume on the grid's first selected row.
			switch (spuitPropertyMode)
			{
				case SpuitPropertyMode.AddProperty:
					this.spuitPropertyMode = SpuitPropertyMode.None;
					this.AddCustomProperty();
					break;
				case SpuitPropertyMode.EditProperty:
					//編集処理
					this.spuitPropertyMode = SpuitPropertyMode.None;
					this.EditCustomProperty(datagridview.SelectedRows[0].Index);
					break;
				case SpuitPropertyMode.CopyProperty:
					//複写処理
					this.spuitPropertyMode = SpuitPropertyMode.None;
					this.CopyCustomProperty(datagridview.SelectedRows[0].Index);
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// ダイアログOKボタン押下/閉じようとしたときの操作チェック
		/// </summary>
		/// <param name="e"></param>
		/// <param name="ownerDialogResultOK"></param>
		public void OwnerFormClosing(FormClosingEventArgs e, bool ownerDialogResultOK)
		{
			//キャンセルされておらずOKで閉じる場合のみ
			if (e.Cancel != true && ownerDialogResultOK == true)
			{
				//特殊処理の時は確認しない
				if (this.spuitPropertyMode == SpuitPropertyMode.None)
				{
					//valueboxの選択中項目の更新をする
					this.UpdateValueBoxItemFromDatagridView();
					// The question is asked only when some category other than "未設定" is empty. No
					// cancels the close; Yes lets it continue. The check is skipped while a spuit
					// operation is pending, since that close is the Abort path.
					foreach (var item in this.valueboxCategoryName.Items.OfType<CustomPropertySettingItem>())
					{
						//未設定は除外
						if (item.CategoryName == "未設定")
						{
							continue;
						}

						//項目のない分類があれば確認する
						if (item.RowPropertyItems.Count == 0)
						{
							DialogResult answer = ValleLia.Application.MessageBox.ShowQuestionYesNo("項目のない分類は削除されます。よろしいですか？", ValleLia.Application.Info.Description);

							if (answer != DialogResult.Yes)
							{
								e.Cancel = true;
							}
							// One answer covers all empty categories, so the loop stops after the
							// first one.
							break;
						}
					}

				}
			}
		}
		
		#endregion

		/// <summary>
		/// ダイアログ表示中のスポイト処理
		/// </summary>
		private enum SpuitPropertyMode
		{
			/// <summary>
			/// 何もしない
			/// </summary>
			None,
			/// <summary>
			/// カスタムプロパティを追加
			/// </summary>
			AddProperty,
			/// <summary>
			/// カスタムプロパティを編集
			/// </summary>
			EditProperty,
			/// <summary>
			/// カスタムプロパティを複写
			/// </summary>
			CopyProperty
		}

		#region 内部クラス

		/// <summary>
		/// Class to save the name before.
		/// </summary>
		private class BeforeNameItem
		{
			/// <summary>
			/// 変更前分類
			/// </summary>
			public string CategoryName;
			
			/// <summary>
			/// 変更前項目
			/// </summary>
			public string PropertyName;
			
			/// <summary>
			/// 分類名と項目名から変更前情報を作る
			/// </summary>
			/// <param name="categoryName">分類名</param>
			/// <param name="propertyName">項目名</param>
			public BeforeNameItem(string categoryName, string propertyName)
			{
				//変更前の分類名
				this.CategoryName = categoryName;

				//変更前の項目名
				this.PropertyName = propertyName;
			}
			
			/// <summary>
			/// デフォルトコンストラクタ
			/// </summary>
			public BeforeNameItem()
			{
				//変更前の分類名
				this.CategoryName = string.Empty;

				//変更前の項目名
				this.PropertyName = string.Empty;
			}
			
			/// <summary>
			/// 空かどうかを取得し空ならtrue
			/// </summary>
			public bool IsEmpty
			{
				// True for a default-constructed item, whose names are empty strings, and also for
				// null names.
				get { return string.IsNullOrEmpty(this.CategoryName) && string.IsNullOrEmpty(this.PropertyName); }
			}
		}

		/// <summary>
		/// 行の設定値と変更前の名前
		/// </summary>
		private class RowPropertyItem : Tuple<CustomPropertySetting, BeforeNameItem>
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="setting">設定値</param>
			/// <param name="beforeName">変更前の項目</param>
			public RowPropertyItem(CustomPropertySetting setting, BeforeNameItem beforeName)
				: base(setting, beforeName)
			{
			}

			/// <summary>
			/// 設定値
			/// </summary>
			public CustomPropertySetting Setting
			{
				get { return Item1; }
			}

			/// <summary>
			/// 変更前の項目
			/// </summary>
			public BeforeNameItem BeforeName
			{
				get { return Item2; }
			}

			/// <summary>
			/// プロパティ名称
			/// </summary>
			public string Name
			{
				get { return this.Item1.PropertyName; }
			}

			/// <summary>
			/// 変更前分類名
			/// </summary>
			public string BeforeCateogoryName
			{
				get { return this.Item2.CategoryName; }
			}

			/// <summary>
			/// 変更前項目
			/// </summary>
			public string BeforePropertyName
			{
				get { return this.Item2.PropertyName; }
			}

			/// <summary>
			/// プロパティ項目名
			/// </summary>
			/// <returns>プロパティ名の文字列</returns>
			public override string ToString()
			{
				// Returns the property name; the move code compares this with the name in the
				// grid's Cells[0].
				return this.Name;
			}
			
			/// <summary>
			/// オブジェクト同士が等しいかどうかを示します。
			/// </summary>
			/// <param name="val"></param>
			/// <returns>現在のオブジェクトと等しい場合はtrue、それ以外の場合はfalse 。</returns>
			public override bool Equals(object val)
			{
				RowPropertyItem value = val as RowPropertyItem;

				if (value == null)
				{
					return false;
				}

				// BeforeNameItem has no Equals override here, so old names compare by reference,
				// while settings compare with their own Equals.
				return (this.Item2 == value.Item2) && this.Item1.Equals(value.Item1);
			}
		}

		/// <summary>
		/// ValueBoxに登録するための分類項目クラス
		/// </summary>
		private class CustomPropertySettingItem
		{
			private string categoryName;
			private List<RowPropertyItem> rowList;
			
			public CustomPropertySettingItem(string categoryName, List<RowPropertyItem> rows)
			{
				this.categoryName = categoryName;

				// The given list is copied, so later changes to the caller's list do not affect
				// the item.
				this.rowList = new List<RowPropertyItem>();
				this.rowList.AddRange(rows);
			}

			/// <summary>
			/// 分類名
			/// </summary>
			public string CategoryName
			{
				get
				{
					return categoryName;
				}
			}

			/// <summary>
			/// 行の設定値
			/// </summary>
			public List<RowPropertyItem> RowPropertyItems
			{
				get
				{
					// Returns the live list; AddRow and the move code append to it directly.
					return this.rowList;
				}
				set
				{
					// Clear followed by AddRange copies the contents instead of keeping the
					// caller's list.
					this.rowList.Clear();
					this.rowList.AddRange(value);
				}
			}

			/// <summary>
			/// 分類名を変更する
			/// </summary>
			/// <param name="categoryName">変更後分類名</param>
			public void SetCategoryName(string categoryName)
			{
				// Null, empty or unchanged names are ignored.
				if (string.IsNullOrEmpty(categoryName) || this.categoryName == categoryName)
				{
					return;
				}

				//記録する
				this.categoryName = categoryName;

				//各項目を変更
				foreach (var row in this.rowList)
				{
					// Every setting in the list follows the new name, keeping the settings and the
					// item in agreement.
					row.Setting.CategoryName = categoryName;
				}
			}

			/// <summary>
			/// Valueboxで表示する文字列
			/// </summary>
			/// <returns>valueboxが表示する文字列</returns>
			public override string ToString()
			{
				// The ValueBox shows this text, and the Items[i].ToString() comparisons elsewhere
				// use it to find categories by name.
				return this.categoryName;
			}
		}

		#endregion 内部クラス
	}
}
