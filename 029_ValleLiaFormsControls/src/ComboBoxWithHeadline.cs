/*
 * A ValueBox preset as an editable combo box with a title width of 50, which keeps older combo-box
 * property and event names working by forwarding them to the ValueBox members (Title, TitleWidth,
 * EmptyValueDispleyText, SuffixTexts, Value, Style, SelectedIndexChanged, IndexOfValue). Each
 * legacy setter stores the current DesignMode in a private flag. While that flag is true, the
 * matching new property's setter ignores assignments, so a value loaded through the old name is
 * not overwritten by the new one. In design mode the legacy getters return their declared
 * defaults, so the designer treats them as unset and does not write them back.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ヘッドライン付きコンボボックスです。
	/// </summary>
	[Designer(typeof(ComboBoxWithHeadlineDesigner))]
	public class ComboBoxWithHeadline : ValleLia.Forms.Controls.ValueBox
	{
		/// <summary>
		/// Style is set on ValueBox directly; TitleWidth goes through this class's guarded setter,
		/// which applies here because its flag starts false.
		/// </summary>
		public ComboBoxWithHeadline()
			: base()
		{
			this.Style = ValueBoxStyle.ComboBox;
			this.TitleWidth = 50;
		}

		#region プロパティ

		[Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[Localizable(true)]
		[Category("3.タイトル")]
		[Description("タイトルの文字列を取得、設定します。")]
		public new string Title
		{
			get { return base.Title; }
			// Skipped once LabelText has been set while DesignMode was true.
			set { if (!designModeLabelText) base.Title = value; }
		}
		/// <summary>
		/// Holds the DesignMode value seen by the last LabelText set; true blocks the Title setter,
		/// and a later run-time LabelText set clears it again.
		/// </summary>
		private bool designModeLabelText;

		[Browsable(true)]
		[System.ComponentModel.DefaultValue(-1)]
		[Localizable(true)]
		[Category("3.タイトル")]
		[Description("タイトルの幅を取得、設定します。")]
		public new int TitleWidth
		{
			get { return base.TitleWidth; }
			// Skipped once HeadlineWidth has been set while DesignMode was true.
			set { if (!designModeHeadlineWidth) base.TitleWidth = value; }
		}
		private bool designModeHeadlineWidth;

		[Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[Localizable(true)]
		[Category("4.値")]
		[Description("値が空の時に表示される文字を設定します。")]
		public new string EmptyValueDispleyText
		{
			get { return base.EmptyValueDispleyText; }
			// Skipped once EmptyText has been set while DesignMode was true.
			set { if (!designModeEmptyText) base.EmptyValueDispleyText = value; }
		}
		private bool designModeEmptyText;

		[Browsable(true)]
		[Localizable(true)]
		[DefaultValue(null)]
		[Category("6.アイテム")]
		[Description("ドロップダウンに表示されるアイテムごとの接尾語")]
		public new string[] SuffixTexts
		{
			get { return base.SuffixTexts; }
			set { if (!designModeSubTexts) base.SuffixTexts = value; }
		}
		private bool designModeSubTexts;

		[Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[Localizable(true)]
		[Category("4.値")]
		[Description("値を取得、設定します。")]
		public new string Value
		{
			get { return base.Value; }
			// Ignored after Text was set in design mode, so a designer-loaded Text is not replaced
			// by a later Value assignment.
			set { if (!designModeText) base.Value = value; }
		}
		private bool designModeText;

		/// <summary>
		/// 値を取得、設定します。
		/// </summary>
		[Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[Localizable(true)]
		[Category("4.値")]
		[Description("値を取得、設定します。")]
		public override string Text
		{
			// Returns "" in design mode to match DefaultValue(""), so the designer does not
			// persist Text; at run time it reads ValueBox's Text.
			get { return DesignMode ? "" : base.Text; }
			// Records DesignMode before assigning; if this runs in the designer, the Value setter
			// stays blocked until Text is set again outside design mode.
			set { designModeText = DesignMode; base.Text = value; }
		}

		/// <summary>
		/// 廃止済みです。DropDownMaximumHeightを使用してください。
		/// </summary>
		[Browsable(true)]
		[System.ComponentModel.DefaultValue(300)]
		[Category("X.使用禁止")]
		[Description("DropDownMaximumHeightを使用してください")]
		public int DropDownHeight { get { return this.DesignMode ? 300 : DropDownMaximumHeight; } set { DropDownMaximumHeight = value; } }

		/// <summary>
		/// Titleを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Localizable(true)]
		[Category("X.使用禁止")]
		[Description("Titleを使用してください")]
		public string LabelText { get { return DesignMode ? "" : base.Title; } set { designModeLabelText = DesignMode; base.Title = value; } }

		/// <summary>
		/// TitleWidthを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(-1)]
		[Localizable(true)]
		[Category("X.使用禁止")]
		[Description("TitleWidthを使用してください")]
		public int HeadlineWidth { get { return DesignMode ? -1 : base.TitleWidth; } set { designModeHeadlineWidth = DesignMode; base.TitleWidth = value; } }

		/// <summary>
		/// EmptyValueDispleyTextを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Localizable(true)]
		[Category("X.使用禁止")]
		[Description("EmptyValueDispleyTextを使用してください")]
		public string EmptyText { get { return DesignMode ? "" : EmptyValueDispleyText; } set { designModeEmptyText = DesignMode; base.EmptyValueDispleyText = value; } }

		/// <summary>
		/// SuffixTextsを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Localizable(true)]
		[Category("X.使用禁止")]
		[Description("SuffixTextsを使用してください")]
		public string[] SubTexts { get { return SuffixTexts; } set { SuffixTexts = value; } }

		/// <summary>
		/// Styleを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(ComboBoxStyle.DropDown)]
		[Category("X.使用禁止")]
		[Description("Styleを使用してください")]
		public ComboBoxStyle DropDownStyle 
		{
			// Design mode always reports DropDown, the DefaultValue; otherwise ListComboBox reads
			// as DropDownList and every other Style reads as DropDown.
			get { return DesignMode ? ComboBoxStyle.DropDown : Style != ValueBoxStyle.ListComboBox ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
			// Only DropDown maps to ValueBoxStyle.ComboBox; DropDownList and Simple both become
			// ListComboBox, so setting Simple reads back as DropDownList.
			set { Style = value == ComboBoxStyle.DropDown ? ValueBoxStyle.ComboBox : ValueBoxStyle.ListComboBox; }
		}

		/// <summary>
		/// デフォルトで自動になっています。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("X.使用禁止")]
		[Description("デフォルトで自動になっています。")]
		public bool AutoUpdateDropDownWidth { get { return false; } set { } }

		/// <summary>
		/// ビルドを通すためにだけにあります。。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("X.使用禁止")]
		[Description("ビルドを通すためにだけにあります。")]
		public bool FormattingEnabled { get { return false; } set { } }
		#endregion

		#region イベント
		/// <summary>
		/// SelectedIndexChangedを使用してください。
		/// </summary>
		[Browsable(true)]
		[Category("X.使用禁止")]
		[Description("SelectedIndexChangedを使用してください")]
		public event EventHandler SelectedValueChanged { add { SelectedIndexChanged += value; } remove { SelectedIndexChanged -= value; } }

		#endregion
		#region パブリック メソッド
		/// <summary>
		/// Legacy name for IndexOfValue; both the search and the not-found result come from
		/// ValueBox.
		/// </summary>
		public int IndexOf(string value)
		{
			return IndexOfValue(value);
		}
		public void UpdateDropDownWidth()
		{
			//何もしない
		}
		#endregion
	}
}
