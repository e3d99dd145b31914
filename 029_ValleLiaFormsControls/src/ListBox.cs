/*
 * Extends the WinForms ListBox so that every item is owner-drawn at one configurable height,
 * raises ItemClick and ItemDoubleClick only when the pointer lands on a selected item, and lets
 * the user reorder selected rows by drag and drop or with an up and a down button. A drag begins
 * in OnMouseMove, which passes the selected indexes to DoDragDrop. While it runs, OnDragOver and
 * DoScroll compute an insertion target that OnDrawItem paints as a line, and OnQueryContinueDrag
 * decides whether to continue, drop or cancel. OnDragDrop or a button handler then hands the
 * indexes and target to InsertOrders. Subscribers can veto or redirect a target through RowsMove,
 * and can do the move themselves by setting Manually in RowsMoveInsert. Most re-declared
 * properties only add designer attributes and pass straight through to the base control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.CompilerServices;

using ValleLia.Tools;
using Cursors = System.Windows.Forms.Cursors;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// The designer opens on the Name property, and double-clicking the control in the designer
	/// creates an ItemClick handler.
	/// </summary>
	[
		DefaultProperty("Name"),
		DefaultEvent("ItemClick"),
		Designer(typeof(ValleLia.Forms.Controls.ListBoxDesigner))
	]
	public class ListBox : System.Windows.Forms.ListBox,
		IHelpTopic
    {
		#region イベント

	    /// <summary>
	    /// アイテムを左クリックされた場合に発生するイベント　※アイテムが選択されていない場合は発生しません。
	    /// </summary>
		[
			Category("1.アイテム"),
			Description("アイテムを左クリックされた場合に発生するイベント　※アイテムが選択されていない場合は発生しません。")
		]
		public event EventHandler ItemClick;

	    /// <summary>
	    /// アイテムを左ダブルクリックされた場合に発生するイベント　※アイテムが選択されていない場合は発生しません。
	    /// </summary>
		[
			Category("1.アイテム"),
			Description("アイテムを左ダブルクリックされた場合に発生するイベント　※アイテムが選択されていない場合は発生しません。")
		]
		public event EventHandler ItemDoubleClick;

		#endregion イベント

		
		#region 公開メンバ変数

		/// <summary>
		/// Handlers are stored on the base event, but they run only when OwnerDrawItem is true,
		/// because otherwise OnDrawItem draws the text itself and never calls the base method.
		/// </summary>
		[
			Category("1.アイテム"),
			Browsable(true),
			Description("アイテムに描画が必要な時に発生します。")
		]
		public new event DrawItemEventHandler DrawItem
		{
			add
			{
				base.DrawItem += value;
			}
			remove
			{
				base.DrawItem -= value;
			}
		}

		/// <summary>
		/// Handlers run after OnMeasureItem has already set e.ItemHeight from the ItemHeight
		/// property, so a handler can still change the height of a single item.
		/// </summary>
		[
			Category("1.アイテム"),
			Browsable(true),
			Description("オーナー描画 ListBox が作成され、リスト項目のサイズが決定されると発生します。")
		]
		public new event MeasureItemEventHandler MeasureItem
		{
			add
			{
				base.MeasureItem += value;
			}
			remove
			{
				base.MeasureItem -= value;
			}
		}

		/// <summary>
		/// Besides the normal selection changes, this event is also raised by OnMouseMove just
		/// before a row drag starts.
		/// </summary>
		[
			Category("1.アイテム"),
			Browsable(true),
			Description("SelectedIndexが変更された時に発生します。")
		]
		public new event EventHandler SelectedIndexChanged
		{
			add
			{
				base.SelectedIndexChanged += value;
			}
			remove
			{
				base.SelectedIndexChanged -= value;
			}
		}

		#region 並び替え用

		/// <summary>
		/// Raised from OnDragOver with the proposed target row and edge. Setting RowsMove to false
		/// hides the line and sets the drop effect to None, and changing TargetRowIndex or
		/// DropToUpper moves the line. It is also raised from OnQueryContinueDrag with index -1, to
		/// ask whether releasing the button should drop.
		/// </summary>
		[
			Category("2.並び替え"),
			Description("DragOver時の挿入線を表示する前に発生するイベント")
		]
		public event ListBoxRowsMoveEventHandler RowsMove;
		/// <summary>
		/// Raised before the built-in reorder, after a drop or a button click. Setting Manually
		/// skips InsertOrders and RowsMoveInserted, so the handler must reorder Items itself.
		/// </summary>
		[
			Category("2.並び替え"),
			Description("行を順序変更された場合のイベント")
		]
		public event ListBoxRowsMoveInsertEventHandler RowsMoveInsert;
		/// <summary>
		/// Raised only after InsertOrders has actually moved the rows.
		/// </summary>
		[
			Category("2.並び替え"),
			Description("行を順序変更された直後に発生するイベント")
		]
		public event ListBoxRowsMoveInsertEventHandler RowsMoveInserted;
		/// <summary>
		/// Raised on every mouse move that qualifies as a drag start. It fires before the selection
		/// is checked, so it can fire even when no drag follows.
		/// </summary>
		[
			Category("2.並び替え"),
			Description("ドラッグアンドドロップ開始前に発生するイベント")
		]
		public event MouseEventHandler PreDragDrop;
		/// <summary>
		/// Raised at the end of every drop made in row-moving mode, whether or not any rows moved.
		/// </summary>
		[
			Category("2.並び替え"),
			Description("ドロップ後に発生するイベント")
		]
		public event EventHandler AfterDragDrop;

		#endregion 並び替え用

		#endregion 公開メンバ変数


		#region メンバ変数

		#region 並び替え用

		/// <summary>
		/// Checked by OnMouseMove. It only decides whether a drag starts; drops still need
		/// AllowDrop to be true, because WinForms sends drag events only to controls that accept
		/// drops.
		/// </summary>
		private bool enabledRowsMoveInsertByDragDrop;
		/// <summary>
		/// The ButtonClick of each button is wired through the RowsUpButton and RowsDownButton
		/// setters.
		/// </summary>
		private FlatButton rowsUpButton;
		private FlatButton rowsDownButton;
		/// <summary>
		/// The row the insertion line belongs to, or -1 when no line is shown. It can equal
		/// Items.Count, which means after the last row.
		/// </summary>
		private int dropRowsMoveInsertTargetIndex;
		/// <summary>
		/// True puts the line on the top edge of the target row (insert before it). False puts it
		/// on the bottom edge, and OnDragDrop then inserts after that row.
		/// </summary>
		private bool dropRowsMoveInsertTargetUpper;
		/// <summary>
		/// True from just before DoDragDrop until the drop, Escape, cancel or mouse up. While it is
		/// set, the drag overrides run the reorder logic instead of the base behaviour.
		/// </summary>
		private bool dragDropRowsMoving;
		/// <summary>
		/// Set on mouse down and cleared on mouse up, mouse leave and drop. A drag can start only
		/// while this is set and the pointer has moved from clickStartLocation.
		/// </summary>
		private bool validClickStartLocation;
		private Point clickStartLocation;
		/// <summary>
		/// Set when the selection includes the add-row placeholder. It blocks drag starts until
		/// OnMouseUp clears it.
		/// </summary>
		private bool clickNewRow;
		/// <summary>
		/// When true, the last item is treated as a placeholder for a new row: it is never dragged,
		/// and targets past it are pulled back onto it.
		/// </summary>
		private bool allowUserToAddRows;
		/// <summary>
		/// Used as a one-shot cooldown for auto-scroll. DoScroll scrolls only while the timer is
		/// off, and DragTimerTick stops it, so at most one row scrolls per Interval.
		/// </summary>
		private Timer dragTimer;

		#endregion 並び替え用

		private bool enableDragDropScroll;
		/// <summary>
		/// When true, drawing goes to DrawItem handlers instead of the built-in text rendering.
		/// </summary>
		private bool ownerDrawItem;
		private bool selectedByMouseMove;
		private string helpTopic;
		/// <summary>
		/// The height given to every item in OnMeasureItem, because DrawMode is OwnerDrawVariable.
		/// The ItemHeight property reads and writes this field rather than the base value.
		/// </summary>
		private int itemHeight;

		#endregion メンバ変数


		#region プロパティ

		#region Window プロパティ

		/// <summary>
		/// Like the other re-declared Window properties below, this one hides the base member only
		/// to attach a designer category and description. Get and set forward to base unchanged.
		/// </summary>
		[
			Browsable(true),
			Category("0.名前"),
			Description("コントロールの名前を取得または設定します。")
		]
		public new string Name
		{
			get
			{
				return base.Name;							
			}
			set
			{
				base.Name = value;
			}
		}

		// System.Windows.Forms.Control
		#region 配置

		[
			Localizable(true),
			Category("1.配置"),
			Browsable(true),
			Description("コンテナーの左上隅に対する相対座標として、コントロールの左上隅の座標を取得または設定します。")
		]
		public new Point Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				base.Location = value;
			}
		}

		[
			Localizable(true),
			Category("1.配置"),
			Browsable(true),
			Description("コントロールの高さと幅を取得または設定します。")
		]
		public new Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}

		[
			Category("1.配置"),
			Browsable(true),
			Description("コントロールがバインドされるコンテナーの端を取得または設定し、親のサイズ変更時に、コントロールのサイズがどのように変化するかを決定します。")
		]
		public override AnchorStyles Anchor
		{
			get
			{
				return base.Anchor;
			}
			set
			{
				base.Anchor = value;
			}
		}

		[
			Browsable(true),
			Category("1.配置"),
			Description("コントロールがバインドされるコンテナーの端を取得または設定し、親のサイズ変更時に、コントロールのサイズがどのように変化するかを決定します。")
		]
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				base.Dock = value;
			}
		}

		[
			Localizable(true),
			Category("1.配置"),
			Browsable(true),
			Description("Tab キーで、このコントロールにフォーカスを移すことができるかどうかを示す値を取得または設定します。")
		]
		public new int TabIndex
		{
			get
			{
				return base.TabIndex;
			}
			set
			{
				base.TabIndex = value;
			}
		}

		[
			Localizable(true),
			Category("1.配置"),
			Browsable(true),
			Description("Tab キーで、このコントロールにフォーカスを移すことができるかどうかを示す値を取得または設定します。")
		]
		public new bool TabStop
		{
			get
			{
				return base.TabStop;
			}
			set
			{
				base.TabStop = value;
			}
		}
		#endregion 配置

		#region スタイル

		[
			Category("2.スタイル"),
			Browsable(true),
			Description("コントロールがユーザーとの対話に応答できるかどうかを示す値を取得または設定します。")
		]
		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}

		[
			Browsable(true),
			Category("2.スタイル"),
			Description("コントロールが表示されているかどうかを示す値を取得または設定します。")
		]
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		[
			Browsable(true),
			Category("2.スタイル"),
			DefaultValue(false),
			Description("一部の項目しか表示されない状況を避けるために、コントロールのサイズを変更するかどうかを示す値を取得または設定します。")
		]
		public new bool IntegralHeight
		{
			get
			{
				return base.IntegralHeight;
			}
			set
			{
				base.IntegralHeight = value;
			}
		}

		[
			Browsable(true),
			Category("2.スタイル"),
			Description("複数列をサポートするかどうかを示す値を取得または設定します。")
		]
		public new bool MultiColumn
		{
			get
			{
				return base.MultiColumn;
			}
			set
			{
				// The base ListBox rejects a multi-column list with OwnerDrawVariable, so DrawMode
				// changes to OwnerDrawFixed before MultiColumn is turned on. When turning it off,
				// MultiColumn is cleared before variable drawing comes back.
				if (base.MultiColumn != value)
				{
					if (value == true)
					{
						base.DrawMode = DrawMode.OwnerDrawFixed;
						base.MultiColumn = value;
					}
					else
					{
						base.MultiColumn = false;
						base.DrawMode = DrawMode.OwnerDrawVariable;
					}
				}
			}
		}
		
		[
			Category("2.スタイル"),
			Browsable(true),
			Description("垂直スクロール バーを常に表示するかどうかを示す値を取得または設定します。")
		]
		public new bool ScrollAlwaysVisible
		{
			get
			{
				return base.ScrollAlwaysVisible;
			}
			set
			{
				base.ScrollAlwaysVisible = value;
			}
		}

		[
			Category("2.スタイル"),
			Browsable(true),
			Description("水平スクロール バーをコントロールに表示するかどうかを示す値を取得または設定します。")
		]
		public new bool HorizontalScrollbar
		{
			get
			{
				return base.HorizontalScrollbar;
			}
			set
			{
				base.HorizontalScrollbar = value;
			}
		}

		[
			Category("2.スタイル"),
			Browsable(true),
			Description("ListBox の水平スクロール バーでスクロールできる幅を取得または設定します。")
		]
		public new int HorizontalExtent
		{
			get
			{
				return base.HorizontalExtent;
			}
			set
			{
				base.HorizontalExtent = value;
			}
		}

		[
			Browsable(true),
			Category("2.スタイル"),
			Description("項目を選択する方法を取得または設定します。")
		]
		public override SelectionMode SelectionMode
		{
			get
			{
				return base.SelectionMode;
			}
			set
			{
				base.SelectionMode = value;
			}
		}

		[
			Browsable(true),
			Category("2.スタイル"),
			Description("ListBox の周囲に描画される境界線の種類を取得または設定します。")
		]
		public new BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			set
			{
				base.BorderStyle = value;
			}
		}

		#endregion スタイル

		#region アイテム

		[
			Browsable(true),
			Category("3.アイテム"),
			Description("コレクションを表すオブジェクトを取得します。"),
			DefaultValue(""),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design", typeof(UITypeEditor)),
			Localizable(true),
			TypeConverter(typeof(CollectionConverter))
		]
		public new ObjectCollection Items
		{
			// Returns the base collection. The attributes let the designer edit the items as
			// strings and serialize their contents.
			get
			{
				return base.Items;
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("アイテムを追加するオプションがユーザーに表示されるかどうかを示します。"),
			DefaultValue(false)
		]
		public bool AllowUserToAddRows
		{
			// Read by OnMouseMove, OnDragOver and DoScroll to keep the last row out of drags and
			// insertion targets.
			get
			{
				return allowUserToAddRows;
			}
			set
			{
				allowUserToAddRows = value;
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("アイテムの高さを指定します。"),
			DefaultValue(16)
		]
		public override int ItemHeight
		{
			get
			{
				return itemHeight;
			}
			// RefreshItems is needed so that the list measures its items again and the new height
			// takes effect on existing items.
			set
			{
				itemHeight = value;
				RefreshItems();
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("複数列の ListBox の列幅を取得または設定します。"),
			DefaultValue(0)
		]
		public new int ColumnWidth
		{
			get
			{
				return base.ColumnWidth;
			}
			set
			{
				// Invalidate repaints the list with the new column width straight away.
				base.ColumnWidth = value;
				base.Invalidate();
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("DrawItemイベントを発生させるようにします。"),
			DefaultValue(false)
		]
		public bool OwnerDrawItem
		{
			get
			{
				return ownerDrawItem;
			}
			set
			{
				ownerDrawItem = value;
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("MouseMoveでアイテムを選択します。"),
			DefaultValue(false)
		]
		public bool SelectedByMouseMove
		{
			get
			{
				return selectedByMouseMove;
			}
			set
			{
				selectedByMouseMove = value;
			}
		}

		[
			Category("3.アイテム"),
			Browsable(true),
			Description("ListBox 内の項目をアルファベット順に並べ替えるかどうかを示す値を取得または設定します。"),
			DefaultValue(false)
		]
		public new bool Sorted
		{
			get
			{
				return base.Sorted;
			}
			set
			{
				base.Sorted = value;
			}
		}

		#endregion アイテム

		#region 並び替え

		[
			DefaultValue(false),
			Category("4.並び替え"),
			Browsable(true),
			Description("行をドラッグ・ドロップで移動できるかどうかの有効・無効を指定します。")
		]
		public bool EnabledRowsMoveInsertByDragDrop
		{
			get
			{
				return enabledRowsMoveInsertByDragDrop;
			}
			set
			{
				enabledRowsMoveInsertByDragDrop = value;
			}
		}

		[
			Category("4.並び替え"),
			Browsable(true),
			DefaultValue(100),
			Description("行をドラッグで移動した時にスクロールが発生した場合の間隔時間。")
		]
		public int IntervalScrollByDragDrop
		{
			// The timer interval in milliseconds. It is the minimum gap between two auto-scroll
			// steps while dragging rows past the top or bottom edge.
			get
			{
				int ret = dragTimer.Interval;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				dragTimer.Interval = value;
				GC.KeepAlive(this);
			}
		}

		[
			DefaultValue(null),
			Category("4.並び替え"),
			Browsable(true),
			Description("行を上に移動させるボタンを指定します。")
		]
		public FlatButton RowsUpButton
		{
			get
			{
				return rowsUpButton;
			}
			// The old button is unhooked before the new one is hooked, so an earlier button stops
			// moving rows. Assigning null only unhooks.
			set
			{
				if (rowsUpButton != null)
				{
					rowsUpButton.ButtonClick -= new EventHandler(OnButtonClickRowsUp);
				}
				rowsUpButton = value;
				if (value != null)
				{
					rowsUpButton.ButtonClick += new EventHandler(OnButtonClickRowsUp);
				}
				GC.KeepAlive(this);
			}
		}

		[
			DefaultValue(null),
			Category("4.並び替え"),
			Browsable(true),
			Description("行を下に移動させるボタンを指定します。")
		]
		public FlatButton RowsDownButton
		{
			get
			{
				return rowsDownButton;
			}
			set
			{
				if (rowsDownButton != null)
				{
					rowsDownButton.ButtonClick -= new EventHandler(OnButtonClickRowsDown);
				}
				rowsDownButton = value;
				if (value != null)
				{
					rowsDownButton.ButtonClick += new EventHandler(OnButtonClickRowsDown);
				}
				GC.KeepAlive(this);
			}
		}
		#endregion 並び替え
		#region ヘルプ

		[
			Category("8.ヘルプ"),
			Browsable(true),
			Description("ヘルプのトピック"),
			DefaultValue("")
		]
		public string HelpTopic
		{
			// The same value is returned by GetHelpTopic.
			get
			{
				return helpTopic;
			}
			set
			{
				helpTopic = value;
			}
		}

		#endregion ヘルプ
		#region その他

		// System.Windows.Forms.Control
		[
			Localizable(true),
			Category("9.その他"),
			Browsable(true),
			Description("ユーザーがコントロールにドラッグしたデータを、そのコントロールが受け入れることができるかどうかを示す値を取得または設定します。")
		]
		public override bool AllowDrop
		{
			get
			{
				return base.AllowDrop;
			}
			set
			{
				base.AllowDrop = value;
			}
		}

		[
			Category("9.その他"),
			Browsable(true),
			Description("コントロールの IME (Input Method Editor) モードを取得または設定します。")
		]
		public new ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
				base.ImeMode = value;
			}
		}

		[
			Category("9.その他"),
			Browsable(true),
			Localizable(true),
			Description("コントロールの上限のサイズを取得または設定します。")
		]
		public override Size MaximumSize
		{
			get
			{
				return base.MaximumSize;
			}
			set
			{
				base.MaximumSize = value;
			}
		}

		[
			Category("9.その他"),
			Browsable(true),
			Localizable(true),
			Description("コントロールの指定できる下限のサイズを取得または設定します。")
		]
		public override Size MinimumSize
		{
			get
			{
				return base.MinimumSize;
			}
			set
			{
				base.MinimumSize = value;
			}
		}

		#endregion その他

		#endregion Window プロパティ

		/// <summary>
		/// Hides the base SelectedValue with a string view built from the indexer. With nothing
		/// selected the index is -1, and the indexer returns an empty string.
		/// </summary>
		public string SelectedValue
		{
			get
			{
				return this[this.SelectedIndex];
			}
			set
			{
				// Uses a linear search with string equality, and the first match wins. For items
				// "A", "B", "A", setting "A" selects index 0, and a value that matches nothing
				// clears the selection.
				for(int i = 0 ; i < Items.Count ; i++)
				{
					if (this[i] == value)
					{
						SelectedIndex = i;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>
		/// Returns Value for a ValueListItem and ToString for any other item. Any index outside
		/// 0..Count-1, including -1, gives an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ItemValue")]
		public string this[int index]
		{
			get
			{
				if (index >= 0 && index < Items.Count)
				{
					ValueListItem item = Items[index] as ValueListItem;
					if (item != null)
					{
						string ret = item.Value;
						GC.KeepAlive(this);
						return ret;
					}
					else
					{
						string ret = Items[index].ToString();
						GC.KeepAlive(this);
						return ret;
					}
				}
				GC.KeepAlive(this);
				return string.Empty;
			}
		}

		#endregion プロパティ


		#region コンストラクタ・デストラクタ

		public ListBox()
			: base()
		{
			// If any step below throws, the finally block disposes the half-built control before
			// the exception propagates.
			bool initializeFailed = true;
			try
			{
				ResizeRedraw = true;
				// Goes through the overridden setter, so the field becomes 16 and the items are
				// refreshed.
				ItemHeight = 16;
				IntegralHeight = false;

				// Variable owner drawing makes the list call OnMeasureItem for each item, and that
				// is where itemHeight is applied.
				DrawMode = DrawMode.OwnerDrawVariable;
				helpTopic = string.Empty;
				this.dragTimer = new Timer();
				this.dragTimer.Tick += new EventHandler(this.DragTimerTick);
				// Starts with no insertion line, and with the top-edge mode used by OnDragOver.
				this.dropRowsMoveInsertTargetIndex = -1;
				this.dropRowsMoveInsertTargetUpper = true;
				this.validClickStartLocation = false;
				initializeFailed = false;
			}
			finally
			{
				if (initializeFailed)
				{
					Dispose(true);
				}
			}
		}

		#endregion コンストラクタ・デストラクタ


		#region 公開メソッド

		public virtual string GetHelpTopic()
		{
			return helpTopic;
		}

		/// <summary>
		/// Measures each item's ToString with the current Font, keeps the widest, and adds the same
		/// 5-unit horizontal margin that OnDrawItem uses, on both sides. If the widest item is 120
		/// and ToDevice(5) gives 5, the result is 130; an empty list returns only the margins.
		/// </summary>
		public int GetMaxItemWidth()
		{
			int maxItemWidth = 0;
			foreach (object o in Items)
			{
				Size s = TextRenderer.MeasureText(o.ToString(), Font);
				if (s.Width > maxItemWidth)
				{
					maxItemWidth = s.Width;
				}
			}

			int marginWidth = Application.DpiHelper.ToDevice(5);
			GC.KeepAlive(this);
			return (marginWidth * 2) + maxItemWidth; 
		}

		/// <summary>
		/// Uses ToDevice(1000) as the upper bound.
		/// </summary>
		public int CalcWindowWidth(int min)
		{
			int ret = CalcWindowWidth(min, Application.DpiHelper.ToDevice(1000));
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Width is the border and non-client part (Width minus ClientSize.Width) plus the widest
		/// item plus a vertical scrollbar. For example, 4 + 130 + 17 = 151, and with min 200 the
		/// result is 200. The max is applied after the min, so it wins when min is larger than max.
		/// </summary>
		public int CalcWindowWidth(int min, int max)
		{
			int ret;

			Size s = ClientSize;
			ret = Width - s.Width;
			ret += GetMaxItemWidth();
			ret += SystemInformation.VerticalScrollBarWidth;
			if (ret < min)
			{
				ret = min;
			}
			if (ret > max)
			{
				ret = max;
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Repaints only one row's rectangle, and only when the row is at least partly in view.
		/// Before a handle exists, or for an index out of range, nothing is repainted.
		/// </summary>
		public void Invalidate(int index)
		{
			if (this.IsHandleCreated)
			{
				if (index >= 0 && index < Items.Count)
				{
					Rectangle itemBounds = GetItemRectangle(index);
					Rectangle clientBounds = this.ClientRectangle;
					if (itemBounds.IntersectsWith(clientBounds))
					{
						base.Invalidate(itemBounds);
					}
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		#endregion 公開メソッド


		#region 保護メソッド

		/// <summary>
		/// Only the BoundsSpecified.All case scales, and every other value skips scaling entirely.
		/// The size is taken before base scaling, ItemHeight and ColumnWidth are scaled by
		/// factor.Height, and then Size is set from the old size times the factors. At factor 1.5,
		/// a height of 16 becomes 24 and 200x100 becomes 300x150.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			if (specified == BoundsSpecified.All)
			{
				Size orgSize = this.Size;
				base.ScaleControl(factor, BoundsSpecified.All);
				double itemHeight = this.ItemHeight;
				this.ItemHeight = (int)System.Math.Round(factor.Height * itemHeight);
				double columnWidth = this.ColumnWidth;
				this.ColumnWidth = (int)System.Math.Round(factor.Height * columnWidth);
				double width = orgSize.Width;
				orgSize.Width = (int)System.Math.Round(factor.Width * width);
				double height = orgSize.Height;
				orgSize.Height = (int)System.Math.Round(factor.Height * height);
				this.Size = orgSize;
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Set before calling base, so MeasureItem handlers see this height and may still
			// change it.
			e.ItemHeight = itemHeight;
			base.OnMeasureItem(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (OwnerDrawItem)
			{
				base.OnDrawItem(e);
			}
			else
			{
				// An index of -1 occurs when an empty list is painted, and nothing but the
				// insertion line can apply then.
				if (e.Index >= 0)
				{
					e.DrawBackground();

					Rectangle r = e.Bounds;
					int margine = Application.DpiHelper.ToDevice(5);
					int marginh = Application.DpiHelper.ToDevice(2);
					// Indents the text by the horizontal margin and the vertical margin. Bounds of
					// 0,0,200,16 with margins 5 and 2 give a text box of 5,2,191,12.
					r.X += margine;
					r.Y += marginh;
					r.Width += 1 - (margine * 2);
					r.Height -= marginh * 2;
					Color color = e.ForeColor;
					// NoPrefix shows '&' literally, and EndEllipsis cuts long text with '...'
					// instead of wrapping it.
					TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(),
						e.Font, r, color,
						TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter |
						TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
				}
			}
			// Drawn after the item content in both branches, so the drag line always ends up above
			// the text or the custom drawing.
			DrawRowsMoveInsertLine(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving the control cancels a pending drag start, so re-entering with the button
			// held does not begin a drag.
			this.validClickStartLocation = false;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			validClickStartLocation = true;
			Point p = e.Location;
			clickStartLocation = p;
			GC.KeepAlive(this);
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{
			validClickStartLocation = false;
			// Normal clicks go to the base handler and clear the add-row guard. If a row drag is
			// still flagged, only the drag state is reset and the base handler is skipped.
			if (!dragDropRowsMoving)
			{
				base.OnMouseUp(e);
				clickNewRow = false;
			}
			else
			{
				dragDropRowsMoving = false;
				dropRowsMoveInsertTargetIndex = -1;
				dragTimer.Stop();
				GC.KeepAlive(this);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// A drag starts only if reordering is enabled, the left button is held, the press
			// began inside this control, the pointer has moved, and the add-row placeholder is not
			// in the selection.
			if (enabledRowsMoveInsertByDragDrop &&
				(e.Button & MouseButtons.Left) != 0 &&
				validClickStartLocation &&
				e.Location != clickStartLocation &&
				!this.clickNewRow)
			{			
				this.RaisePreDragDrop(this, e);

				//ドラッグ （含 続けて複数行選択）開始
				List<int> selectedRowIndexes = new List<int>();

				int r = 0;
				for (r = 0; r < this.Items.Count; r++)
				{
					bool selected = this.GetSelected(r);
					if (selected)
					{
						// The selected placeholder row is never moved. It sets clickNewRow, so
						// later moves stop trying to start a drag until the button is released.
						if (r == Items.Count - 1 && this.allowUserToAddRows)
						{
							this.clickNewRow = true;
						}
						else
						{
							selectedRowIndexes.Add(r);
						}
					}
				}
				if (selectedRowIndexes.Count > 0)
				{
					// Listeners get the final selection before the drag starts, because DoDragDrop
					// blocks until the drop completes.
					this.OnSelectedIndexChanged(e);
					int[] selectedRowIndexesArray = selectedRowIndexes.ToArray();
					// Must be set before DoDragDrop, because the drag callbacks on this same
					// control run inside that call and check this flag.
					this.dragDropRowsMoving = true;
					this.DoDragDrop(selectedRowIndexesArray,
						DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
				}
				else
				{
					base.OnMouseMove(e);
				}
			}
			else
			{
				base.OnMouseMove(e);
				// Hover selection applies only while no button is held, so it does not interfere
				// with clicks or drags.
				if (this.selectedByMouseMove && e.Button == System.Windows.Forms.MouseButtons.None)
				{
					Point cp = e.Location;
					int index = this.IndexFromPoint(cp);
					if(index >= 0 && index < Items.Count)
					{
						Point p = e.Location;
						Rectangle itemBounds = this.GetItemRectangle(index);
						if (itemBounds.Contains(p) == true)
						{
							if (index != this.SelectedIndex)
							{
								Rectangle itemRect = this.GetItemRectangle(index);
								Rectangle clientRect = this.ClientRectangle;
								// An item that is fully visible is simply selected. A partly
								// visible one is selected with drawing suspended, and TopIndex is
								// restored so that the base control's scroll-into-view does not
								// shift the list under the pointer.
								if (clientRect.Contains(itemRect))
								{
									this.SetSelected(index, true);
								}
								else
								{
									Application.Windows.SuspendDrawing(this);
									int topIndex = this.TopIndex;
									this.SelectedIndex = index;
									if (this.TopIndex != topIndex)
									{
										this.TopIndex = topIndex;
									}
									Application.Windows.ResumeDrawing(this, true);
								}
							}
						}
					}
				}
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (!dragDropRowsMoving)
			{
				base.OnDragDrop(drgevent);
			}
			else
			{
				int[] rowIndexes;
				int dragTargetIndex;
				int dropTargetIndex;
				bool handled = false;

				//ドラッグドロップ移動
				drgevent.Data.GetData(typeof(int[]));
				dropTargetIndex = dropRowsMoveInsertTargetIndex;
				dragTargetIndex = dropTargetIndex;
				// A line on the bottom edge of a row means inserting after that row, so the
				// insertion index becomes the next row.
				if (dropRowsMoveInsertTargetUpper != true)
				{
					dragTargetIndex = dropTargetIndex + 1;
				}
				// The drag state is cleared before any event is raised, so handlers see no row
				// drag in progress.
				dropRowsMoveInsertTargetIndex = -1;
				dragDropRowsMoving = false;
				this.validClickStartLocation = false;
				if (dragTargetIndex >= 0)
				{
					if (drgevent.Data.GetDataPresent(typeof(int[])))
					{
						rowIndexes = drgevent.Data.GetData(typeof(int[])) as int[];
						if (rowIndexes != null)
						{
							ListBoxRowsMoveInsertEventArgs e = new ListBoxRowsMoveInsertEventArgs(rowIndexes, dragTargetIndex);
							e.DragDrop = true;
							this.RaiseRowsMoveInsert(this, e);
							// The built-in reorder runs only when no RowsMoveInsert handler set
							// Manually.
							if (!e.Manually)
							{
								InsertOrders(rowIndexes, dragTargetIndex);
								this.RaiseRowsMoveInserted(this, e);
							}
							handled = true;
						}
					}
					// Repaints the rows around the old line so that it disappears.
					this.InvalidateDragDropTargetRows(dragTargetIndex);
				}
				dragTimer.Stop();
				// A drop with no target, or without int[] data, goes to the base handler.
				if (!handled)
				{
					base.OnDragDrop(drgevent);
				}
				this.RaiseAfterDragDrop(this, drgevent);
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			if (!dragDropRowsMoving)
			{
				base.OnDragLeave(e);
			}
			else
			{
				//ドラッグドロップ移動
				int lastTargetIndex = dropRowsMoveInsertTargetIndex;
				Point mp = Control.MousePosition;
				Point p = this.PointToClient(mp);
				// Leaving sideways removes the line. Leaving past the top or bottom keeps the
				// target, so auto-scroll can keep using it.
				if (p.X < 0 || p.X >= this.Width)
				{
					dropRowsMoveInsertTargetIndex = -1;
				}
				if (lastTargetIndex != dropRowsMoveInsertTargetIndex)
				{
					if (lastTargetIndex != -1)
					{
						this.InvalidateDragDropTargetRows(lastTargetIndex);
					}
					int i = dropRowsMoveInsertTargetIndex;
					if (i != -1)
					{
						this.InvalidateDragDropTargetRows(i);
					}
				}
			}
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			if (!dragDropRowsMoving)
			{
				base.OnDragOver(drgevent);
			}
			else
			{
				//ドラッグドロップ移動
				drgevent.Effect = DragDropEffects.Move;

				// The event coordinates are screen coordinates, and they are converted to client
				// coordinates.
				Point p4 = new Point(drgevent.X, drgevent.Y);
				Point p = this.PointToClient(p4);
				if (!MultiColumn)
				{
					// In a single-column list the X is pinned inside the rows, so the row is found
					// even when the pointer is far to the right.
					p.X = 10;
				}
				int r1 = IndexFromPoint(p);

				int i = r1;
				bool upper;

				// Inside a row, the top half inserts before it and the bottom half before the next
				// row, so upper always ends up true. For example, for row 3 at top 48 with height
				// 16, Y 58 is 10 into the row, which is at least 8, so the target is 4.
				if (p.Y < this.ClientSize.Height && p.Y > 0 && r1 >= 0 && r1 < Items.Count)
				{
					Rectangle b1 = GetItemRectangle(r1);
					double y = p.Y - b1.Top;
					upper = (y < b1.Height * 0.5) ? true : false;
					if (upper == false)
					{
						i = r1 + 1;
						upper = true;
					}
					else
					{
						i = r1;
					}
				}
				else if (!this.MultiColumn)
				{
					// Outside any row in a single-column list, a point above the top visible row
					// targets TopIndex.
					upper = true;
					int topItemY = 0;
					if (this.TopIndex >= 0)
					{
						Rectangle itemRect = GetItemRectangle(this.TopIndex);
						topItemY = itemRect.Top;
					}
					if (p.Y <= topItemY)
					{
						i = this.TopIndex;
					}
					else
					{
						// Otherwise the code counts the rows from TopIndex whose total height
						// still fits the control. The target is just after the last of those rows;
						// with 5 rows that all fit, the target is 5, the end of the list.
						int totalHeight = 0;
						int lastIndex = this.TopIndex;
						int index;
						for (index = this.TopIndex; index < Items.Count; index++)
						{
							Rectangle b = GetItemRectangle(index);
							totalHeight += b.Height;
							if (totalHeight > this.Height)
							{
								break;
							}
							lastIndex++;
						}
						if (lastIndex <= Items.Count)
						{
							i = lastIndex;
						}
					}
				}
				else
				{
					// A multi-column list has no target outside its rows.
					upper = true;
					i = -1;
				}
				// Keeps the add-row placeholder last by inserting before it rather than after it.
				if (i == Items.Count && allowUserToAddRows)
				{
					i = i - 1;
				}

				ListBoxRowsMoveEventArgs e = new ListBoxRowsMoveEventArgs(p, i, upper);
				this.RaiseRowsMove(this, e);
				if (!e.RowsMove)
				{
					i = -1;
					drgevent.Effect = DragDropEffects.None;
				}
				else
				{
					i = e.TargetRowIndex;
					upper = e.DropToUpper;
				}

				int lastTargetIndex = dropRowsMoveInsertTargetIndex;
				// Only a change of target or edge repaints anything, and both the old and the new
				// line positions are repainted.
				if ((lastTargetIndex != i || dropRowsMoveInsertTargetUpper != upper))
				{
					int lastDropTargetIndex = lastTargetIndex;
					dropRowsMoveInsertTargetIndex = i;
					dropRowsMoveInsertTargetUpper = upper;
					this.InvalidateDragDropTargetRows(lastDropTargetIndex);
					this.InvalidateDragDropTargetRows(i);
				}
			}
		}

		/// <summary>
		/// Runs repeatedly on this control, the drag source, while its own drag is in progress, and
		/// decides whether to continue, drop or cancel.
		/// </summary>
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent)
		{
			bool stratScroll;
			if(!this.dragDropRowsMoving)
			{
				base.OnQueryContinueDrag(qcdevent);
			}
			else
			{
				//ドラッグドロップ移動
				if(qcdevent.EscapePressed)
				{
					// Escape removes the line, resets the drag state, stops auto-scroll and
					// cancels the drag.
					int lastDropTargetIndex = dropRowsMoveInsertTargetIndex;
					dropRowsMoveInsertTargetIndex = -1;
					InvalidateDragDropTargetRows(lastDropTargetIndex);
					this.dragDropRowsMoving = false;
					this.validClickStartLocation = false;
					dragTimer.Stop();
					qcdevent.Action = DragAction.Cancel;
					GC.KeepAlive(this);
				}
				else
				{
					Point mp;
					mp = Control.MousePosition;
					Point p = this.PointToClient(mp);
					if (p.X >= 0 && p.X <= this.ClientSize.Width && 
						p.Y >= 0 && p.Y <= this.ClientSize.Height)
					{
						// Inside the client area auto-scroll stops. RowsMove is asked with index
						// -1 whether releasing the button here may drop.
						dragTimer.Stop();

						ListBoxRowsMoveEventArgs e = new ListBoxRowsMoveEventArgs(p, -1, false);
						this.RaiseRowsMove(this, e);
						if (e.RowsMove)
						{
							this.Cursor = Cursors.Default;
							if ((Control.MouseButtons & MouseButtons.Left) != 0)
							{
								qcdevent.Action = DragAction.Continue;
							}
							else
							{
								// After the drop is accepted here, OnDragDrop resets the drag
								// state.
								qcdevent.Action = DragAction.Drop;
							}
						}
						else
						{
							if ((Control.MouseButtons & MouseButtons.Left) != 0)
							{
								qcdevent.Action = DragAction.Continue;
							}
							else
							{
								// A refused release cancels the drag and clears the line and the
								// drag state.
								int lastDropTargetIndex = dropRowsMoveInsertTargetIndex;
								dropRowsMoveInsertTargetIndex = -1;
								InvalidateDragDropTargetRows(lastDropTargetIndex);
								this.dragDropRowsMoving = false;
								this.validClickStartLocation = false;
								qcdevent.Action = DragAction.Cancel;
							}
						}
					}
					else if ((Control.MouseButtons & MouseButtons.Left) == 0)
					{
						// Releasing the button outside the control cancels the drag.
						int lastDropTargetIndex = dropRowsMoveInsertTargetIndex;
						dropRowsMoveInsertTargetIndex = -1;
						InvalidateDragDropTargetRows(lastDropTargetIndex);
						this.dragDropRowsMoving = false;
						this.validClickStartLocation = false;
						dragTimer.Stop();
						qcdevent.Action = DragAction.Cancel;
					}
					else
					{
						qcdevent.Action = DragAction.Continue;
						// While the button is held, a pointer that is horizontally inside the list
						// but above or below it scrolls the list toward the pointer.
						if (p.X >= 0 && p.X < this.ClientSize.Width && (p.Y < 0 || p.Y > this.ClientSize.Height))
						{
							stratScroll = (p.Y < 0) ? true : false;
							DoScroll(stratScroll);
						}
					}
					GC.KeepAlive(this);
				}
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// The base handlers may dispose the control, so it is checked before any item is
			// hit-tested.
			if (!this.IsDisposed)
			{
				Point cp = e.Location;
				int index = this.IndexFromPoint(cp);
				if (index >= 0 && index < Items.Count)
				{
					if (GetSelected(index))
					{
						Point p = e.Location;
						Rectangle itemBounds = GetItemRectangle(index);
						// The index is also checked against the actual item bounds, and the event
						// fires only when the clicked item is already selected.
						if (itemBounds.Contains(p) == true)
						{
							this.OnItemClick(EventArgs.Empty);
						}
					}
				}
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (!this.IsDisposed)
			{
				Point cp = e.Location;
				int index = this.IndexFromPoint(cp);
				if (index >= 0 && index < Items.Count)
				{
					if (GetSelected(index))
					{
						Point p = e.Location;
						Rectangle itemBounds = GetItemRectangle(index);
						if (itemBounds.Contains(p) == true)
						{
							this.OnItemDoubleClick(EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// A virtual hook, so a derived control can react to item clicks before or instead of
		/// subscribers.
		/// </summary>
		protected virtual void OnItemClick(EventArgs e)
		{
			this.RaiseItemClick(this, e);
		}

		protected virtual void OnItemDoubleClick(EventArgs e)
		{
			this.RaiseItemDoubleClick(this, e);
		}

		#endregion 保護メソッド

		
		#region 内部メソッド

		protected void DrawRowsMoveInsertLine(DrawItemEventArgs e)
		{
			if (e.Index < 0)
			{
				return;
			}
			else
			{
				// In bottom-edge mode the line sits at the bottom of the target row, with
				// arrowheads above and below it at both ends.
				if (!this.dropRowsMoveInsertTargetUpper)
				{
					int tragetIndex = dropRowsMoveInsertTargetIndex;
					if (e.Index == tragetIndex)
					{
						int y = e.Bounds.Bottom - 1;
						int x1 = e.Bounds.Left;
						int x2 = e.Bounds.Right;
						Pen pen = new Pen(System.Drawing.SystemColors.ControlText, 2);
						e.Graphics.DrawLine(pen, x1, y, x2, y);
						Point[] leftArrow = new Point[3];
						leftArrow[0] = new Point(x1, y);
						leftArrow[1] = new Point(x1 + 3, y);
						leftArrow[2] = new Point(x1, y + 3);
						e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, leftArrow);
						Point[] rightArrow = new Point[3];
						rightArrow[0] = new Point(x2, y);
						rightArrow[1] = new Point(x2 - 3, y);
						rightArrow[2] = new Point(x2, y + 3);
						e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, rightArrow);
						Point[] leftArrowUpper = new Point[3];
						leftArrowUpper[0] = new Point(x1, y - 1);
						leftArrowUpper[1] = new Point(x1 + 3, y - 1);
						leftArrowUpper[2] = new Point(x1, y - 4);
						e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, leftArrowUpper);
						Point[] rightArrowUpper = new Point[3];
						rightArrowUpper[0] = new Point(x2, y - 1);
						rightArrowUpper[1] = new Point(x2 - 3, y - 1);
						rightArrowUpper[2] = new Point(x2, y - 4);
						e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, rightArrowUpper);
					}
				}
				else
				{
					// In top-edge mode the target row draws the line at its top with arrowheads
					// pointing down. The row above draws the upper arrowheads at its bottom, so
					// the mark spans the boundary between them.
					if (this.dropRowsMoveInsertTargetIndex != -1)
					{
						int tragetIndex = this.dropRowsMoveInsertTargetIndex;
						if (e.Index == tragetIndex)
						{
							int y = e.Bounds.Top + 1;
							int x1 = e.Bounds.Left;
							int x2 = e.Bounds.Right;
							Pen pen = new Pen(System.Drawing.SystemColors.ControlText, 2);
							e.Graphics.DrawLine(pen, x1, y, x2, y);
							Point[] leftArrow = new Point[3];
							leftArrow[0] = new Point(x1, y);
							leftArrow[1] = new Point(x1 + 3, y);
							leftArrow[2] = new Point(x1, y + 3);
							e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, leftArrow);
							Point[] rightArrow = new Point[3];
							rightArrow[0] = new Point(x2, y);
							rightArrow[1] = new Point(x2 - 3, y);
							rightArrow[2] = new Point(x2, y + 3);
							e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, rightArrow);
						}
						else
						{
							int y;
							Pen pen;
							if (e.Index == this.dropRowsMoveInsertTargetIndex - 1)
							{
								y = e.Bounds.Bottom + 1;
								int x1 = e.Bounds.Left;
								int x2 = e.Bounds.Right;
								Point[] leftArrow = new Point[3];
								leftArrow[0] = new Point(x1, y - 1);
								leftArrow[1] = new Point(x1 + 3, y - 1);
								leftArrow[2] = new Point(x1, y - 4);
								e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, leftArrow);
								Point[] rightArrow = new Point[3];
								rightArrow[0] = new Point(x2, y - 1);
								rightArrow[1] = new Point(x2 - 3, y - 1);
								rightArrow[2] = new Point(x2, y - 4);
								e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, rightArrow);
								// A target equal to Items.Count has no row of its own, so the last
								// row also draws the line just below its bottom.
								if (dropRowsMoveInsertTargetIndex == this.Items.Count)
								{
									pen = new Pen(System.Drawing.SystemColors.ControlText, 2);
									e.Graphics.DrawLine(pen, x1, y, x2, y);
									Point[] leftArrowRow = new Point[3];
									leftArrowRow[0] = new Point(x1, y);
									leftArrowRow[1] = new Point(x1 + 3, y);
									leftArrowRow[2] = new Point(x1, y + 3);
									e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, leftArrowRow);
									Point[] rightArrowRow = new Point[3];
									rightArrowRow[0] = new Point(x2, y);
									rightArrowRow[1] = new Point(x2 - 3, y);
									rightArrowRow[2] = new Point(x2, y + 3);
									e.Graphics.FillPolygon(System.Drawing.SystemBrushes.ControlText, rightArrowRow);
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Repaints the target row and the row above it, because the insertion mark is drawn by
		/// both. A target past the last row repaints from that row's bottom down to the end of the
		/// client area. For -1, nothing is repainted.
		/// </summary>
		private void InvalidateDragDropTargetRows(int targetIndex)
		{
			if (targetIndex != -1)
			{
				if (targetIndex >= this.Items.Count)
				{
					Rectangle tr = GetItemRectangle(targetIndex - 1);
					Rectangle regionRect = new Rectangle();
					regionRect.X = tr.Left;
					regionRect.Y = tr.Bottom;
					regionRect.Width = tr.Width;
					regionRect.Height = this.ClientSize.Height - tr.Bottom;
					base.Invalidate(regionRect);
				}
				else
				{
					Rectangle rtr = GetItemRectangle(targetIndex);
					base.Invalidate(rtr);
				}
				if (targetIndex >= 1)
				{
					Rectangle ltr = GetItemRectangle(targetIndex - 1);
					base.Invalidate(ltr);
				}
			}
		}

		/// <summary>
		/// Takes the moved item objects in index order, removes each one by reference, and inserts
		/// them together at the target. Every removal before the target shifts the target down one.
		/// For A B C D E, moving rows 1 and 3 to 5 gives A C E B D, and index 3 is selected.
		/// </summary>
		private void InsertOrders(int[] rowIndexes, int targetIndex)
		{
			int dropTargetIndex = targetIndex;
			int i, j, k;

			int cnt = rowIndexes.Length;
			object[] rowObjs = new object[cnt];
			for (i = 0; i < rowIndexes.Length; i++)
			{
				int index = rowIndexes[i];
				object obj = Items[index];
				rowObjs[i] = obj;
			}
			for (i = 0; i < Items.Count; i++)
			{
				for (j = 0; j < rowObjs.Length; j++)
				{
					if (rowObjs[j] == Items[i])
					{
						Items.RemoveAt(i);
						if (i < dropTargetIndex)
						{
							dropTargetIndex--;
						}
						i--;
						break;
					}
				}
			}
			for (k = 0; k < rowObjs.Length; k++)
			{
				object obj = rowObjs[k];
				Items.Insert(k + dropTargetIndex, obj);
			}
			// This finds the first index of the inserted block, which is dropTargetIndex, and
			// selects it.
			i = 0;
			while (i < Items.Count && (i < dropTargetIndex || i >= rowObjs.Length + dropTargetIndex))
			{
				i++;
			}
			if (i < Items.Count)
			{
				this.SelectedIndex = i;
			}
		}

		private void DoScroll(bool upper)
		{
			// Scrolls at most one row per call, and only while the cooldown timer is off; the
			// timer is then started.
			if (dragDropRowsMoving)
			{
				int index;

				Point p = Control.MousePosition;
				Point cp = this.PointToClient(p);
				if (cp.Y < 0)
				{
					// Above the list, the view moves up one row when possible, and the target
					// follows the new top row.
					if (!dragTimer.Enabled)
					{
						if (this.TopIndex > 0)
						{
							this.TopIndex = this.TopIndex - 1;
							dropRowsMoveInsertTargetIndex = this.TopIndex;
							this.Invalidate();
						}
						dragTimer.Enabled = true;
						dragTimer.Start();
					}
				}
				else if (cp.Y > this.ClientSize.Height)
				{
					if (!dragTimer.Enabled)
					{
						// Below the list, putIndex becomes the first row that is not fully
						// visible. The target is placed after it, pulled back before the
						// placeholder, and the view moves down one row.
						int totalHeight = 0;
						int putIndex = this.TopIndex;
						for (int i = this.TopIndex; i < Items.Count; i++)
						{
							Rectangle itemRect = this.GetItemRectangle(i);
							totalHeight += itemRect.Height;
							if (totalHeight > this.ClientSize.Height)
							{
								break;
							}
							putIndex++;
						}
						if (putIndex < this.Items.Count)
						{
							index = putIndex + 1;
							if (index == Items.Count && allowUserToAddRows)
							{
								index--;
							}
							this.TopIndex = this.TopIndex + 1;
							dropRowsMoveInsertTargetIndex = index;
							this.Invalidate();
						}
						dragTimer.Enabled = true;
						dragTimer.Start();
					}
				}
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Moves the selected rows as one block to just before the row above the first selected
		/// row. Selecting rows 2 and 3 of A B C D gives target 1 and the result A C D B. If row 0
		/// is selected, the block stays at the top.
		/// </summary>
		private void OnButtonClickRowsUp(object sender, EventArgs e)
		{
			int mi = this.Items.Count;
			int i;
			ListBoxRowsMoveInsertEventArgs ri;
			int[] rowIndexes;

			List<int> selected = new List<int>();
			for (i = 0; i < Items.Count; i++)
			{
				if (GetSelected(i))
				{
					if (mi > i)
					{
						mi = i;
					}
					selected.Add(i);
				}
			}
			rowIndexes = selected.ToArray();
			if (rowIndexes.Length > 0)
			{
				if (mi > 0)
				{
					mi -= 1;
				}
				ri = new ListBoxRowsMoveInsertEventArgs(rowIndexes, mi);
				this.RaiseRowsMoveInsert(this, ri);
				if (!ri.Manually)
				{
					InsertOrders(rowIndexes, mi);
					this.RaiseRowsMoveInserted(this, ri);
				}
			}
		}

		/// <summary>
		/// The target is the first selected index plus 2, which InsertOrders reduces by one after
		/// removing the row. Selecting row 1 of A B C D gives target 3 and the result A C B D. If
		/// the first selected row is the last row, the target stays put.
		/// </summary>
		private void OnButtonClickRowsDown(object sender, EventArgs e)
		{
			int mi = this.Items.Count;
			int i;
			ListBoxRowsMoveInsertEventArgs ri;
			int[] rowIndexes;

			List<int> selected = new List<int>();
			for (i = 0; i < Items.Count; i++)
			{
				if (GetSelected(i))
				{
					if (mi > i)
					{
						mi = i;
					}
					selected.Add(i);
				}
			}
			rowIndexes = selected.ToArray();
			if (rowIndexes.Length > 0)
			{
				if (mi < Items.Count - 1)
				{
					mi += 2;
				}
				ri = new ListBoxRowsMoveInsertEventArgs(rowIndexes, mi);
				this.RaiseRowsMoveInsert(this, ri);
				if (!ri.Manually)
				{
					InsertOrders(rowIndexes, mi);
					this.RaiseRowsMoveInserted(this, ri);
				}
			}
		}

		#endregion 内部メソッド

	
		#region イベント発生メソッド

		/// <summary>
		/// This and the other Raise methods below skip the call when no handler is attached.
		/// </summary>
		protected void RaiseItemClick(object sender, EventArgs e)
		{
			if (this.ItemClick != null)
			{
				ItemClick(sender, e);
			}
		}

		protected void RaiseItemDoubleClick(object sender, EventArgs e)
		{
			if (this.ItemDoubleClick != null)
			{
				ItemDoubleClick(sender, e);
			}
		}

		protected void RaiseRowsMove(object sender, ListBoxRowsMoveEventArgs e)
		{
			if (this.RowsMove != null)
			{
				this.RowsMove(sender, e);
			}
		}

		protected void RaiseRowsMoveInsert(object sender, ListBoxRowsMoveInsertEventArgs e)
		{
			if (this.RowsMoveInsert != null)
			{
				this.RowsMoveInsert(sender, e);
			}
		}

		protected void RaiseRowsMoveInserted(object sender, ListBoxRowsMoveInsertEventArgs e)
		{
			if (this.RowsMoveInserted != null)
			{
				this.RowsMoveInserted(sender, e);
			}
		}

		protected void RaisePreDragDrop(object sender, MouseEventArgs e)
		{
			if (this.PreDragDrop != null)
			{
				this.PreDragDrop(sender, e);
			}
		}

		protected void RaiseAfterDragDrop(object sender, EventArgs e)
		{
			if (this.AfterDragDrop != null)
			{
				this.AfterDragDrop(sender, e);
			}
		}

		#endregion イベント発生メソッド


		#region イベントメソッド

		private void DragTimerTick(object sender, EventArgs e)
		{
			// The first tick stops the timer, which ends the scroll cooldown checked by DoScroll.
			this.dragTimer.Stop();
			GC.KeepAlive(this);
		}

		#endregion イベントメソッド
	}
}
