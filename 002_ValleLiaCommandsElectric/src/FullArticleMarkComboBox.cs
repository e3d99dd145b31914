/*
 * Lets the user pick an article mark by ID in a combo-style value box, and gives it a designer
 * that hides its data and inherited properties from the property grid. The selected ID is the only
 * selection state. Every change to it goes through the SelectedID setter, which raises
 * SelectedChanged and requests a repaint; the changes come from the arrow keys, a pick in the
 * drop-down list, or a switch to an unset group. The group list the arrow keys step through is
 * rebuilt from ArticleMarkSetting and the current ID on each access, and the drawing code reads it
 * too. Opening the drop-down builds a fresh DropDownArticleMark from the setting, the
 * construct-division setting and the patterns, and wires its events back to this control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ValleLia.Forms.Controls;
using ValleLia.Tools;



namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// FullArticleMarkComboBox のデザイナ
	/// </summary>
	public class FullArticleMarkComboBoxDesigner : ControlDesigner
	{
		/// <summary>
		/// ControlDesigner.PostFilterProperties プロパティの再定義。
		/// ValueBox から継承されている、FullArticleMarkComboBox で利用しない各プロパティを
		/// デザイナから削除
		/// </summary>
		/// <param name="Properties">デザイナにフィルタを適用する、コンポーネントのプロパティ</param>
		protected override void PostFilterProperties(IDictionary Properties)
		{
			// The base filter runs first, so the removals below act on its result; removing a name
			// that is not in the dictionary leaves the dictionary unchanged.
			base.PostFilterProperties(Properties);
			// This first group hides the control's own data properties, which hold runtime objects
			// and IDs, so the designer's property view does not show them.
			Properties.Remove("ArticleMarkInfoList");
			Properties.Remove("ArticleMarkSetting");
			Properties.Remove("ConstructDivisionSetting");
			Properties.Remove("Patterns");
			Properties.Remove("SelectedID");

			// This second group hides the text, style, item and value properties inherited from
			// ValueBox that this control does not use, since what it shows comes from the selected
			// ID.
			Properties.Remove("LabelText");
			Properties.Remove("HeadlineWidth");
			Properties.Remove("EmptyText");
			Properties.Remove("SubTexts");
			Properties.Remove("DropDownStyle");
			Properties.Remove("AutoUpdateDropDownWidth");
			Properties.Remove("FormattingEnabled");
			Properties.Remove("Style");
			Properties.Remove("TextAlign");
			Properties.Remove("Value");
			Properties.Remove("Text");
			Properties.Remove("ValueType");
			Properties.Remove("FormatString");
			Properties.Remove("EmptyValueDispleyText");
			Properties.Remove("EmptyValueDispleyGrayText");
			Properties.Remove("SelectedIndex");
			Properties.Remove("OwnerDropDown");
			Properties.Remove("Items");
			Properties.Remove("DispleyTexts");
			Properties.Remove("SuffixTexts");
			Properties.Remove("ItemHeight");
			Properties.Remove("OwnerDrawItem");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// デザイナのコンストラクタ
		/// </summary>
		public FullArticleMarkComboBoxDesigner()
		{
		}


		
	}


	/// <summary>
	/// 条数記号選択用コンボボックス
	/// </summary>
	[Designer(typeof(FullArticleMarkComboBoxDesigner))]
	public class FullArticleMarkComboBox : ValueBox
	{
		/// <summary>
		/// デザイナ使用変数
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// 選択されている条数記号ID
		/// </summary>
		private uint selectedID;
		/// <summary>
		/// 条数記号設定
		/// </summary>
		private ArticleMarkSetting articleMarkSetting;
		/// <summary>
		/// 施工分割情報プロパティ用変数
		/// </summary>
		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;
		/// <summary>
		/// パターン情報管理オブジェクト用プロパティ用変数
		/// </summary>
		private PatternsEx patterns;
		//--------------------------------------

		/// <summary>
		/// FullArticleMarkComboBox / 標準コンストラクタ
		/// </summary>
		public FullArticleMarkComboBox()
		{
			// If setting the style throws, the base class disposes the partly built control before
			// the exception is rethrown, so its resources are released.
			try
			{
				// DropDownStylをSimpleに変更
				this.Style = ValueBoxStyle.Simple;

			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// FullArticleMarkComboBox / 後始末
		/// </summary>
		private void DisposeMain()
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		//--------------------------------------


		/// <summary>
		/// 選択されている条数記号が変更された場合に発生します。
		/// </summary>
		[Category("FullArticleMarkComboBox"), Browsable(true)]
		[Description("選択されている条数記号が変更された場合に発生します。")]
		public event EventHandler SelectedChanged;
		//--------------------------------------

		/// <summary>
		/// 選択されている条数記号ID
		/// </summary>
		public uint SelectedID
		{
			get
			{
				return selectedID;
			}
			set
			{
				// The event fires on every assignment, even when the value is unchanged, so
				// handlers and the repaint also run when the same item is chosen again.
				this.selectedID = value;
				//記号の再描画イベントへ
				OnSelectedChanged(EventArgs.Empty);
			}
		}
		//--------------------------------------

		/// <summary>
		/// 条数記号管理オブジェクト
		/// </summary>
		public ArticleMarkSetting ArticleMarkSetting
		{
			get
			{
				return articleMarkSetting;
			}
			set
			{
				articleMarkSetting = value;
			}
		}
		//--------------------------------------

		/// <summary>
		/// 現在選択されている条数記号に対応した情報リスト
		/// </summary>
		public List<ArticleMarkInfo> ArticleMarkInfoList
		{
			get
			{
				// The list is derived on each read: the selected ID is looked up in Infos, and the
				// list for that entry's GroupID is returned, that is, every mark in the same
				// group. A new empty list comes back when there is no setting, no entry for the ID
				// or no list for the group, so callers never get null, and changes to that empty
				// list are not kept.
				if (null != this.ArticleMarkSetting)
				{
					ArticleMarkInfo pInfo = this.ArticleMarkSetting.Infos[SelectedID];
					if (null != pInfo)
					{
						if (null != this.ArticleMarkSetting.GetInfoList(pInfo.GroupID))
						{
							// GetInfoList is called a second time here to fetch the list whose
							// presence was just checked.
							List<ArticleMarkInfo> ret = this.ArticleMarkSetting.GetInfoList(pInfo.GroupID);
							GC.KeepAlive(this);
							return ret;
						}
					}
				}
				GC.KeepAlive(this);
				return new List<ArticleMarkInfo>();
			}
		}
		//--------------------------------------

		/// <summary>
		/// 施工分割情報プロパティ
		/// </summary>
		public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
		{
			get
			{
				return constructDivisionSetting;
			}
			set
			{
				constructDivisionSetting = value;
			}
		}
		//--------------------------------------

		/// <summary>
		/// パターン情報管理オブジェクトプロパティ
		/// </summary>
		public PatternsEx Patterns
		{
			get
			{
				return patterns;
			}
			set
			{
				patterns = value;
			}
		}
		//--------------------------------------


		/// <summary>
		/// ドロップダウン表示イベント処理関数
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnDropDown(EventArgs e)
		{
			//--- ドロップダウンリストの初期化 ---	
			DropDownArticleMark pDropDown = new DropDownArticleMark();
			pDropDown.SetItemMarkWidth(75);
			// A new list is built and filled from the current setting on every open. The selected
			// ID is passed on, but 0 and uint.MaxValue both count as unset and are sent as 0.
			pDropDown.SetDropDownItems(this.ArticleMarkSetting);
			//設定済みであれば、IDを
			if ((0 != this.SelectedID) && ((uint.MaxValue) != this.SelectedID))
			{
				//設定済みであれば、IDを 記号リストに送る。
				pDropDown.SetSelectedID(this.SelectedID);
			}
			else
			{
				//未設定であれば、未設定中身の判定として"0"を送る。
				pDropDown.SetSelectedID(0);
			}


			//自ボックスの画面上の矩形から記号リストの位置を算定する。
			Rectangle Rect = this.RectangleToScreen(this.ClientRectangle);
			// The list's bounds are computed from this box's client rectangle in screen
			// coordinates.
			pDropDown.CalcBounds(Rect);

			//施工分割情報設定
			pDropDown.ConstructSetting = this.ConstructDivisionSetting;
			//パターン情報管理設定
			pDropDown.Patterns = this.Patterns;
			//選択されたら、選択中の記号IDを更新する
			pDropDown.Selected += new DropDownArticleMark.DropDownArticleMarkSelectedEventHandler(this.ValueChangedFromDropDownArticleMark);
			//手形状が変更されたら、本体の表示を更新する
			pDropDown.GroupChanged += new DropDownArticleMark.DropDownArticleMarkGroupChangedEventHandler(this.GroupChangedFromDropDownArticleMark);

			//条数記号選択リストを表示する
			pDropDown.Show();
			//--- ドロップダウンリストの初期化 ---	
			GC.KeepAlive(this);
		}
		//--------------------------------------

		/// <summary>
		/// 矢印下キー'↓'イベント処理関数
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnNextItem(EventArgs e)
		{
			// Steps forward within the selected mark's group. A linear search finds the index of
			// SelectedID: with IDs 5, 7, 9 and SelectedID 7 the index is 1, and SelectedID becomes
			// 9. When SelectedID is 9 (the last) the index is 2; when it is missing the index is
			// 3. Both fail the Count-1 test, so nothing changes.
			int idx = 0;
			// Each use of ArticleMarkInfoList repeats the lookup in ArticleMarkSetting, and
			// SelectedID does not change until the search ends, so each access yields the same
			// list.
			if (0 < this.ArticleMarkInfoList.Count)
			{
				do
				{
					if (this.ArticleMarkInfoList[idx].ID == this.SelectedID)
					{
						break;
					}
					idx++;
				} while (idx < this.ArticleMarkInfoList.Count);

				if (-1 != idx)
				{
					if (idx < (this.ArticleMarkInfoList.Count-1))
					{
						this.SelectedID = this.ArticleMarkInfoList[idx + 1].ID;
					}
				}
			}

			GC.KeepAlive(this);
			//条数記号は単純に文字列を選択しているだけであり、
			//基本点の保存データ及び領域指定パターンの変更などは、各アプリケーションの記号選択ボタン処理等などで行う
		}
		//--------------------------------------

		/// <summary>
		/// 矢印上キー'↑'イベント処理関数
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnPrevItem(EventArgs e)
		{
			// This mirrors OnNextItem. With IDs 5, 7, 9 and SelectedID 7 the index is 1, and
			// SelectedID becomes 5. At index 0, or when the ID is missing (index 3, rejected by
			// the Count check), the selection stays.
			int idx = 0;
			if (0 < this.ArticleMarkInfoList.Count)
			{
				do
				{
					if (this.ArticleMarkInfoList[idx].ID == this.SelectedID)
					{
						break;
					}
					idx++;
				} while (idx < this.ArticleMarkInfoList.Count);

				if (-1 != idx && idx < this.ArticleMarkInfoList.Count)
				{
					if (0 < idx)
					{
						this.SelectedID = this.ArticleMarkInfoList[idx - 1].ID;
					}
				}
			}
			GC.KeepAlive(this);
			//条数記号は単純に文字列を選択しているだけであり、
			//基本点の保存データ及び領域指定パターンの変更などは、各アプリケーションの記号選択ボタン処理等などで行う
		}
		//--------------------------------------

		/// <summary>
		/// 項目の描画イベント処理関数
		/// </summary>
		/// <param name="e">項目描画イベントデータ</param>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			//項目を描く矩形の背景を描く
			e.DrawBackground();

			// Draws the selected mark's name when its ID is in the current group list. The list is
			// empty whenever ArticleMarkSetting is null, so the Infos lookup inside the loop only
			// runs when a setting is present.
			foreach (ArticleMarkInfo pInfo in this.ArticleMarkInfoList)
			{
				if (pInfo.ID == this.SelectedID)
				{
					//選択中の条数記号情報取得
					ArticleMarkInfo pWork = this.ArticleMarkSetting.Infos[this.SelectedID];
					//選択中の条数記号が未設定の場合、"未選択"を描く
					if (null != pWork)
					{
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, pWork.Name, e.Font, e.Bounds, e.ForeColor);
					}
					else
					{
						string defult = "without setting";
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, defult, e.Font, e.Bounds, e.ForeColor);
					}
					//選択中（フォーカスが当たっている）は、その範囲の周りを点線で囲む
					e.DrawFocusRectangle();
					GC.KeepAlive(this);
					//ベースクラスの描画処理は行わない。
					return;
				}
			}

			//ベースクラスの項目描画処理
			if (this.SelectedID != 0)
			{
				// An ID that is non-zero but not in the group list is left to ValueBox's own item
				// drawing.
				base.OnDrawItem(e);
				return;
			}

			//コンボが空の場合であっても、未選択の文字
			{
				// An ID of 0 that is not in the list, for example after switching to an unset
				// group or with no setting at all, shows the placeholder text.
				string defult = "without setting";
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, defult, e.Font, e.Bounds, e.ForeColor);
			}
			
			//選択中（フォーカスが当たっている）は、その範囲の周りを点線で囲む
			e.DrawFocusRectangle();
			GC.KeepAlive(this);
			return;
		}
		//--------------------------------------

		/// <summary>
		/// 選択条数記号の変更イベント処理関数
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected virtual void OnSelectedChanged(EventArgs e)
		{
			// Handlers run before the repaint is requested, so they see the new SelectedID, and
			// any state they change is in place when the control redraws.
			if (this.SelectedChanged != null)
			{
				this.SelectedChanged(this, e);
			}

			//再描画
			Invalidate();
		}

		/// <summary>
		/// ドロップダウンリストにおける条数記号選択変更イベント
		/// </summary>
		/// <param name="id">条数記号のID</param>
		protected void ValueChangedFromDropDownArticleMark(uint id)
		{
			// This is the handler for the drop-down's Selected event; assigning through the
			// property raises SelectedChanged for the chosen ID.
			this.SelectedID = id;
		}
		//--------------------------------------

		/// <summary>
		/// ドロップダウンリストにおける手形状選択変更イベントに伴う本体の表示変更
		/// </summary>
		/// <param name="groupId">グループID</param>
		/// <param name="isUnsetGroup">未登録グループとの切り替えか否か</param>
		protected void GroupChangedFromDropDownArticleMark(uint groupId, bool isUnsetGroup)
		{
			// 未登録グループに選択変更を行ったときには本体情報を削除する。
			if (isUnsetGroup)
			{
				// Switching to an unregistered group clears the selection to 0, which the drawing
				// code shows as the placeholder text. Switching between registered groups leaves
				// the ID as it is.
				this.SelectedID = 0;
			}
		}
		//--------------------------------------

		/// <summary>
		/// オブジェクト後始末処理
		/// </summary>
		/// <param name="bThis">後始末オプション</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bThis)
		{
			// On explicit disposal the owned components are released first, and the finally block
			// makes sure the base control is disposed even if that throws. Calls with false skip
			// DisposeMain and only pass false on.
			if (bThis)
			{
				try
				{
					DisposeMain();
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
	}//class
}//namespace
