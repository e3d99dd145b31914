/*
 * Works as a combo-style value box whose drop-down shows the group items as a tree and puts the
 * chosen leaf name into Value. SetGroupItems fills the pair list that OnDropDown passes to a new
 * DropDownFormTreeView each time it opens. Before showing, the drop-down's size and collapsed
 * groups are restored from Application.Parameters under DropSizeKey and CollapseNamesKey.
 * DropDown_Selected sets Value, and DropDown_Closed writes the size and collapsed names back under
 * the same keys for the next opening.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Tools;

using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// グループコンボボックスを扱います。
	/// </summary>
	[Designer(typeof(GroupComboBoxDesigner))]
	public partial class GroupComboBox : ValueBox
	{
		// Fields
		private StringPairList groupItems;
		private string dropSizeKey;
		private string collapseNamesKey;

		// Constructors
		#region コンストラクタ
		/// <summary>
		/// GroupComboBox クラスの新しいインスタンスを初期化します。
		/// </summary>
		public GroupComboBox() : base()
		{
			// Created once and reused; SetGroupItems clears and refills this same list instead of
			// replacing it.
			this.groupItems = new StringPairList();


			// Fixed to ComboBox here; the designer hides Style so it cannot be changed in the
			// property grid.
			this.Style = ValueBoxStyle.ComboBox;
		}
		#endregion

		// Events
		#region イベント
		// @event viz.イベント

		#region SelectedChanged
		/// <summary>
		/// 選択が変更された場合に発生します。
		/// </summary>
		[Category("2.値")]
		[Description("選択が変更された場合に発生します。")]
		[Browsable(true)]
		public event EventHandler SelectedChanged;
		#endregion

		#endregion

		// Properties
		#region プロパティ
		// @property viz.プロパティ

		#region DropSizeKey
		/// <summary>
		/// ドロップのサイズを記憶するキーを取得/設定します。
		/// </summary>
		[Category("5.ドロップダウン")]
		[Description("ドロップのサイズを記憶するキーを設定します。")]
		[Browsable(true)]
		[DefaultValue(false)]
		public string DropSizeKey
		{
			get
			{
				return this.dropSizeKey;
			}
			set
			{
				this.dropSizeKey = value;
			}
		}
		#endregion

		#region CollapseNames
		/// <summary>
		/// ドロップの閉じたグループを記憶するキーを取得/設定します。
		/// </summary>
		[Category("5.ドロップダウン")]
		[Description("ドロップの閉じたグループを記憶するキーを設定します。")]
		[Browsable(true)]
		[DefaultValue(false)]
		public string CollapseNamesKey
		{
			get
			{
				return this.collapseNamesKey;
			}
			set
			{
				this.collapseNamesKey = value;
			}
		}
		#endregion

		#endregion

		// Methods
		#region 処理
		/// <summary>
		/// 値ドロップの表示時に発生するイベントです。
		/// </summary>
		/// <param name="e">イベントデータ。</param>
		protected override void OnDropDown(EventArgs e)
		{
			DropDownFormTreeView dropdown;
			dropdown= new DropDownFormTreeView();
			dropdown.SetTreeViewNodes(this.groupItems, this.Value);

			// Size is restored only when a key is set, stored under the key plus ".DropSize".
			if(string.IsNullOrEmpty(dropSizeKey)==false)
			{
				Application.Parameters.GetWindowSize(dropSizeKey+".DropSize", dropdown);
			}

			System.Drawing.Rectangle r;
			//値のサイズと位置を画面座標系に変換
			System.Drawing.Rectangle rs=this.BoxBounds;
			// BoxBounds is in client coordinates, so it is converted to screen coordinates before
			// CalcBounds places the drop-down relative to the box.
			r=this.RectangleToScreen(rs);

			dropdown.CalcBounds(r);
			// Everything is expanded first and then only the saved names are collapsed, so a group
			// with no saved entry opens expanded.
			dropdown.ExpandAll();
			if(string.IsNullOrEmpty(collapseNamesKey)==false)
			{
				string key;
				int l;
				// With a stored count of 2, the entries ".CollapseNames.0" and ".CollapseNames.1"
				// are read, and any empty entry is skipped.
				l=Application.Parameters.GetInt32(collapseNamesKey+".CollapseNames.Count",0);
				for (int i=0; i<l; ++i)
				{
					key=Application.Parameters.GetString(collapseNamesKey+".CollapseNames."+i,"");
					if(string.IsNullOrEmpty(key) == false)
					{
						dropdown.Collapse(key);
					}
				}
			}

			dropdown.EnabledSelectFolder=false;
			// A new drop-down is built on every opening, so the handlers are attached to that
			// instance only.
			dropdown.Selected+=new DropDownFormTreeViewSelectedEventHandler(DropDown_Selected);
			dropdown.Closed+=new EventHandler(DropDown_Closed);
			dropdown.Show(this);
		}

		/// <summary>
		/// 選択が変更された場合に発生させます。
		/// </summary>
		/// <param name="e">イベントデータ。</param>
		protected virtual void OnSelectedChanged(EventArgs e)
		{
			//変更を知らせる
			if (this.SelectedChanged != null ) this.SelectedChanged(this, e );

			//変更を知らせる
			OnValueChanged(e);
		}

		/// <summary>
		/// ドロップの選択時に発生するイベントです。
		/// </summary>
		/// <param name="sender">イベント発生元。</param>
		/// <param name="name">選択された項目の名前。</param>
		private void DropDown_Selected(object sender, string name)
		{
			if(!string.IsNullOrEmpty(name))
			{
				string[] arr;
				// The selected name is a backslash path, for example "GroupA\Item1" gives Value
				// "Item1"; a name without a backslash is used whole.
				arr=name.Split('\\');
				if(arr!=null)
				{
					this.Value=arr[arr.Length-1];
				}
			}
		}
		/// <summary>
		/// ドロップの終了時に発生するイベントです。
		/// </summary>
		/// <param name="sender">イベント発生元。</param>
		/// <param name="e">イベントデータ。</param>
		private void DropDown_Closed(object sender, EventArgs e)
		{
			if(sender!=null)
			{
				DropDownFormTreeView dropdown;

				dropdown=sender as DropDownFormTreeView;
				if(dropdown!=null)
				{
					// Saving is not guarded by an empty-key check; a null key concatenates as an
					// empty string, giving names such as ".DropSize".
					Application.Parameters.SetWindowSize(dropSizeKey+".DropSize", dropdown);
					StringCollection col;
					string key;
					col= dropdown.GetCollapseNames();
					// The count is written before the indexed names, in the same layout OnDropDown
					// reads. Older entries past the new count stay stored but are not read,
					// because loading stops at Count.
					Application.Parameters.set_Int32(collapseNamesKey+".CollapseNames.Count",col.Count);
					for (int i=0; i<col.Count; ++i)
					{
						key=col[i];
						Application.Parameters.set_String(collapseNamesKey+".CollapseNames."+i,key);
					}
				}
			}
		}

		/// <summary>
		/// グループ項目を設定します。
		/// </summary>
		/// <param name="infos">部品情報一覧。</param>
		public void SetGroupItems(FireCompartmentPartsInfos infos)
		{
			groupItems.Clear();
			// Each part adds one pair of its type and name, in list order; a null infos throws
			// here.
			foreach (FireCompartmentPartsInfo info in infos.PartsInfos)
			{
				groupItems.Add(info.PartsType, info.PartsName);
			}
		}
		#endregion
	}
}
