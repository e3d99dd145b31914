/*
 * Groups a font box, a size box, a ratio box and three flat buttons into one control that edits a
 * TextFormatSetting. textFormat holds the last applied format and the boxes show it; reading
 * TextFormat merges the boxes' current values back in. Programmatic box updates set skipEvent, so
 * only user edits raise TextFormatChanged. The list button applies a registered format. The detail
 * button runs CreateDetailDialog, WriteDetailDialog and ReadDetailDialog, which subclasses
 * override to add pages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 文字の書式を設定するコントロール。フォント、文字高さ、比率のボックスと、登録済みの書式を選ぶボタン、
	/// 詳細設定ダイアログを開くボタン、スポイトボタンを並べます。
	/// </summary>
	[Designer(typeof(TextFormatSettingButtonDesigner))]
	[DefaultEvent("TextFormatChanged")]
	public class TextFormatSettingButton : UserControl
	{
		private readonly FontComboBox fontComboBox;
		private readonly ComboBox sizeComboBox;
		private readonly ComboBox ratioComboBox;
		private readonly FlatButton fontDropDownButton;
		private readonly FlatButton fontDetailButton;
		private readonly FlatButton fontSpuitButton;
		/// <summary>
		/// Last format applied through the setter, the list or the dialog. Box edits are not
		/// written here but are merged on each TextFormat read.
		/// </summary>
		private TextFormatSetting textFormat = new TextFormatSetting();
		/// <summary>
		/// True while code fills the boxes, so their ValueChanged events are not reported as user
		/// changes.
		/// </summary>
		private bool skipEvent;

		public TextFormatSettingButton()
		{
			fontComboBox = new FontComboBox { BoxOnly = true };
			sizeComboBox = new ComboBox { BoxOnly = true, ValueType = ValueType.Double };
			ratioComboBox = new ComboBox { BoxOnly = true, ValueType = ValueType.Double, FormatString = "{0}%" };
			fontDropDownButton = new FlatButton { ButtonImageKey = "TextFormatList", DropDownButton = true };
			fontDetailButton = new FlatButton { ButtonImageKey = "TextFormatDetail" };
			fontSpuitButton = new FlatButton { ButtonImageKey = "Spuit", CheckOnClick = true };
			Control[] controls = { fontComboBox, sizeComboBox, ratioComboBox, fontDropDownButton, fontDetailButton, fontSpuitButton };
			// Each control gets its width plus a 2-pixel gap. The widths sum to 286, and 6 gaps of
			// 2 leave x at 298, which becomes the control width.
			int[] widths = { 110, 50, 50, 32, 22, 22 };
			int x = 0;
			for (int i = 0; i < controls.Length; i++)
			{
				controls[i].SetBounds(x, 0, widths[i], 22);
				x += widths[i] + 2;
				Controls.Add(controls[i]);
			}
			Size = new Size(x, 22);
			fontComboBox.ValueChanged += Box_ValueChanged;
			sizeComboBox.ValueChanged += Box_ValueChanged;
			ratioComboBox.ValueChanged += Box_ValueChanged;
			fontDropDownButton.ButtonClick += FontDropDownButton_ButtonClick;
			fontDetailButton.ButtonClick += FontDetailButton_ButtonClick;
			fontSpuitButton.ButtonClick += (sender, e) => TextFormatSpuitButtonClick?.Invoke(this, e);
			// These are set here to match their DefaultValue(true), since auto properties start
			// false.
			EnabledSpuitButton = true;
			EnabledStandardScale = true;
			VisibleHMargin = true;
			VisibleVMargin = true;
			VisibleLnVacancy = true;
			// Fills the boxes from the default format with skipEvent set, so construction raises
			// no TextFormatChanged.
			SetBoxes();
		}

		#region イベント
		/// <summary>
		/// 書式が変わった時に発生します。
		/// </summary>
		public event EventHandler TextFormatChanged;

		/// <summary>
		/// スポイトボタンがクリックされた時に発生します。
		/// </summary>
		public event EventHandler TextFormatSpuitButtonClick;

		/// <summary>
		/// 詳細設定ダイアログで値が決められた時に発生します。
		/// </summary>
		public event EventHandler StyleDialogChanged;
		#endregion

		#region 部品
		[Browsable(false)]
		public FontComboBox FontComboBox { get { return fontComboBox; } }

		[Browsable(false)]
		public ComboBox SizeComboBox { get { return sizeComboBox; } }

		[Browsable(false)]
		public ComboBox RatioComboBox { get { return ratioComboBox; } }

		[Browsable(false)]
		public FlatButton FontDropDownButton { get { return fontDropDownButton; } }

		[Browsable(false)]
		public FlatButton FontDetailButton { get { return fontDetailButton; } }

		[Browsable(false)]
		public FlatButton FontSpuitButton { get { return fontSpuitButton; } }
		#endregion

		#region 値
		/// <summary>
		/// 文字の書式。ボックスで変えた値を含みます。ボックスの値が元の書式と違えば名前のない Custom の書式です。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextFormatSetting TextFormat
		{
			get
			{
				TextFormatSetting format = textFormat.Clone();
				format.FamilyName = fontComboBox.FamilyName;
				format.TextSize = sizeComboBox.ValueDouble;
				// The ratio box shows percent, so 80 becomes a Magnification of 0.8.
				format.Magnification = ratioComboBox.ValueDouble * 0.01;
				// Any box value that differs from the stored format turns the result into an
				// unnamed custom format, while the stored format stays unchanged.
				if (!format.EqualsData(textFormat))
				{
					format.Custom = true;
					format.FormatName = "";
				}
				return format;
			}
			set
			{
				// Null resets to a default format, and the boxes are then refilled without raising
				// TextFormatChanged.
				textFormat = value == null ? new TextFormatSetting() : value.Clone();
				SetBoxes();
			}
		}

		[Browsable(false)]
		public double StandardScale { get; set; }

		[Browsable(false)]
		public bool UndecidedStandardScale { get; set; }

		/// <summary>
		/// 文字高さが決まっていないかどうか。決まっていなければ文字高さのボックスは空です。
		/// </summary>
		[Browsable(false)]
		public bool UndecidedTextSize
		{
			// An empty size box is the only sign of an undecided size. The stored TextSize is
			// kept, so turning undecided off restores the number.
			get { return string.IsNullOrEmpty(sizeComboBox.Value); }
			set
			{
				skipEvent = true;
				sizeComboBox.Value = value ? string.Empty : textFormat.TextSize.ToString();
				skipEvent = false;
			}
		}

		[Browsable(false)]
		public bool Billboard { get; set; }

		[Browsable(false)]
		public bool Background { get; set; }

		[Browsable(false)]
		public bool TextFormatSpuitButtonChecked
		{
			get { return fontSpuitButton.Checked; }
			set { fontSpuitButton.Checked = value; }
		}

		[DefaultValue(null)]
		public string ArchiBalloonTypeName { get; set; }

		[DefaultValue(null)]
		public string ArchiBalloonXTypeName { get; set; }

		[DefaultValue(null)]
		public string ArchiBalloonYTypeName { get; set; }

		[DefaultValue(null)]
		public string ArchiBalloonATypeName { get; set; }
		#endregion

		#region 詳細設定ダイアログの項目
		[DefaultValue(true)]
		public bool EnabledStandardScale { get; set; }

		[DefaultValue(false)]
		public bool EnabledBillboard { get; set; }

		[DefaultValue(false)]
		public bool EnabledBackground { get; set; }

		[DefaultValue(false)]
		public bool EnabledArchiType { get; set; }

		[DefaultValue(false)]
		public bool EnabledArchiXType { get; set; }

		[DefaultValue(false)]
		public bool EnabledArchiYType { get; set; }

		[DefaultValue(false)]
		public bool EnabledArchiAType { get; set; }

		[DefaultValue(false)]
		public bool ArchiXYText { get; set; }

		[DefaultValue(true)]
		public bool VisibleHMargin { get; set; }

		[DefaultValue(true)]
		public bool VisibleVMargin { get; set; }

		[DefaultValue(true)]
		public bool VisibleLnVacancy { get; set; }

		/// <summary>
		/// スポイトボタンを使えるかどうか。
		/// </summary>
		[DefaultValue(true)]
		public bool EnabledSpuitButton
		{
			get { return fontSpuitButton.Enabled; }
			set { fontSpuitButton.Enabled = value; }
		}
		#endregion

		#region 処理
		private void SetBoxes()
		{
			skipEvent = true;
			fontComboBox.FamilyName = textFormat.FamilyName;
			sizeComboBox.ValueDouble = textFormat.TextSize;
			// Magnification is shown as percent, so 0.8 appears as 80; this is the inverse of the
			// TextFormat getter.
			ratioComboBox.ValueDouble = textFormat.Magnification * 100;
			skipEvent = false;
		}

		protected virtual void OnTextFormatChanged(EventArgs e)
		{
			TextFormatChanged?.Invoke(this, e);
		}

		private void Box_ValueChanged(object sender, EventArgs e)
		{
			if (!skipEvent) OnTextFormatChanged(EventArgs.Empty);
		}

		/// <summary>
		/// 登録済みの書式の一覧を出し、選ばれた書式にします。
		/// </summary>
		private void FontDropDownButton_ButtonClick(object sender, EventArgs e)
		{
			TextFormatSettings settings = Application.TextFormatSettings;
			ContextMenuStrip menu = new ContextMenuStrip();
			for (int i = 0; i < settings.Count; i++)
			{
				TextFormatSetting setting = settings[i];
				ToolStripMenuItem item = new ToolStripMenuItem { Text = setting.FormatName };
				// Only a named, non-custom current format gets a check mark, matched by name.
				item.Checked = !textFormat.Custom && setting.FormatName == textFormat.FormatName;
				// setting is declared inside the loop, so each item applies its own format. The
				// setter suppresses box events, so TextFormatChanged is raised here explicitly.
				item.Click += (s, args) => { TextFormat = setting; OnTextFormatChanged(EventArgs.Empty); };
				menu.Items.Add(item);
			}
			// Disposal is posted with BeginInvoke rather than done inside the menu's own Closed
			// event.
			menu.Closed += (s, args) => BeginInvoke(new InvokeDelegate(menu.Dispose));
			menu.Show(fontDropDownButton, new Point(0, fontDropDownButton.Height));
		}

		/// <summary>
		/// 詳細設定ダイアログを開き、決められた値を取り込みます。
		/// </summary>
		private void FontDetailButton_ButtonClick(object sender, EventArgs e)
		{
			// Cancel returns before ReadDetailDialog, leaving every value as it was and raising no
			// events. The using block disposes the dialog either way.
			using (TextFormatSettingDetailDialog dialog = CreateDetailDialog())
			{
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK) return;
				ReadDetailDialog(dialog);
			}
			// Raised after the dialog is disposed, with TextFormatChanged first and then
			// StyleDialogChanged.
			OnTextFormatChanged(EventArgs.Empty);
			StyleDialogChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 今の値を入れた詳細設定ダイアログを作ります。
		/// </summary>
		protected virtual TextFormatSettingDetailDialog CreateDetailDialog()
		{
			TextFormatSettingDetailDialog dialog = new TextFormatSettingDetailDialog(false, false, EnabledStandardScale, EnabledBillboard, EnabledBackground,
				EnabledArchiXType, EnabledArchiYType, EnabledArchiType, ArchiXYText);
			WriteDetailDialog(dialog);
			return dialog;
		}

		/// <summary>
		/// 今の値を詳細設定ダイアログに入れます。
		/// </summary>
		protected void WriteDetailDialog(TextFormatSettingDetailDialog dialog)
		{
			dialog.InitilizeTabPageText(false, VisibleVMargin, VisibleHMargin, VisibleLnVacancy);
			// The value comes through the TextFormat getter, so box edits that have not yet been
			// applied still reach the dialog.
			dialog.TextFormat = TextFormat;
			dialog.UndecidedTextSize = UndecidedTextSize;
			dialog.StandardScale = StandardScale;
			dialog.UndecidedStandardScale = UndecidedStandardScale;
			dialog.Billboard = Billboard;
			dialog.Background = Background;
			// Balloon type names are passed only for the types enabled on this control.
			if (EnabledArchiType) dialog.ArchiBalloonTypeName = ArchiBalloonTypeName;
			if (EnabledArchiXType) dialog.ArchiBalloonXTypeName = ArchiBalloonXTypeName;
			if (EnabledArchiYType) dialog.ArchiBalloonYTypeName = ArchiBalloonYTypeName;
		}

		/// <summary>
		/// 詳細設定ダイアログで決められた値を取り込みます。
		/// </summary>
		protected virtual void ReadDetailDialog(TextFormatSettingDetailDialog dialog)
		{
			// TextFormat must be set before UndecidedTextSize, because the setter refills the size
			// box with a number and an undecided size then empties it again.
			TextFormat = dialog.TextFormat;
			UndecidedTextSize = dialog.UndecidedTextSize;
			StandardScale = dialog.StandardScale;
			UndecidedStandardScale = dialog.UndecidedStandardScale;
			Billboard = dialog.Billboard;
			Background = dialog.Background;
			if (EnabledArchiType) ArchiBalloonTypeName = dialog.ArchiBalloonTypeName;
			if (EnabledArchiXType) ArchiBalloonXTypeName = dialog.ArchiBalloonXTypeName;
			if (EnabledArchiYType) ArchiBalloonYTypeName = dialog.ArchiBalloonYTypeName;
		}
		#endregion
	}
}
