/*
 * A ValueBox preset as an editable combo box that shows only the box (BoxOnly), with older
 * combo-box property names kept as forwards to the ValueBox members. Setting Text while DesignMode
 * is true raises a private flag that makes the Value setter ignore later assignments. In design
 * mode Text reads as "", so the designer does not persist it. DropDownStyle converts between
 * ComboBoxStyle and ValueBoxStyle in both directions.
 */
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 単位(mm、cm、m)を表示するコンボボックス
	/// </summary>
	[Designer(typeof(ComboBoxWithUnitDesigner))]
	public class ComboBoxWithUnit : ValleLia.Forms.Controls.ValueBox
	{
		public ComboBoxWithUnit()
			: base()
		{
			this.Style = ValueBoxStyle.ComboBox;
			this.BoxOnly = true;
		}

		#region プロパティ

		[Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[Localizable(true)]
		[Category("4.値")]
		[Description("値を取得、設定します。")]
		public new string Value
		{
			get { return base.Value; }
			// Blocked once Text has been set in the designer.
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
			get { return DesignMode ? "" : base.Text; }
			// Stores DesignMode at the time of the call, so a later run-time set clears the flag
			// again.
			set { designModeText = DesignMode; base.Text = value; }
		}

		/// <summary>
		/// 廃止済みです。DropDownMaximumHeightを使用してください。
		/// </summary>
		[Browsable(true)]
		[DefaultValue(300)]
		[Category("X.使用禁止")]
		[Description("DropDownMaximumHeightを使用してください")]
		public int DropDownHeight { get { return DropDownMaximumHeight; } set { DropDownMaximumHeight = value; } }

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
			// This getter has no design-mode branch: ListComboBox reads as DropDownList and any
			// other Style as DropDown.
			get { return Style != ValueBoxStyle.ListComboBox ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList; }
			// DropDown gives ComboBox; DropDownList and Simple both give ListComboBox.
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
	}
}
