/*
 * Extends the text format control so its detail dialog also edits measure styles. The base click
 * handler calls CreateDetailDialog, shows the dialog, and on OK calls ReadDetailDialog. These
 * overrides add the measure pages on the way in and pull MeasureStyle and the W×H values back out.
 * MeasureStyleChanged is raised before the base raises its own change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 寸法の書式を設定するコントロール。文字の書式に加えて、詳細設定ダイアログで寸法線と W×H 表記の書式を設定します。
	/// </summary>
	[Designer(typeof(MeasureStyleSettingButtonDesigner))]
	public class MeasureStyleSettingButton : TextFormatSettingButton
	{
		private MeasureStyleSetting measureStyle = new MeasureStyleSetting();

		public MeasureStyleSettingButton()
		{
			// Auto properties start false, so the constructor sets these three to match their
			// DefaultValue(true).
			VisibleBasePosition = true;
			VisiblenNoZeroInDecimalPart = true;
			VisibleCommaSeparated = true;
		}

		/// <summary>
		/// 詳細設定ダイアログを作る前に発生します。
		/// </summary>
		public event EventHandler StyleDialogBeforeCreate;

		/// <summary>
		/// 寸法の書式が変わった時に発生します。
		/// </summary>
		public event EventHandler MeasureStyleChanged;

		/// <summary>
		/// 寸法の書式。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MeasureStyleSetting MeasureStyle
		{
			get { return measureStyle; }
			// Null is replaced by a fresh setting, so assigning null never leaves the property
			// null.
			set { measureStyle = value ?? new MeasureStyleSetting(); }
		}

		[Browsable(false)]
		public bool PaperMode { get; set; }

		[DefaultValue(false)]
		public bool WHNotation { get; set; }

		[DefaultValue(false)]
		public bool IsWordwrapWH { get; set; }

		[DefaultValue(0.0)]
		public double LineVacancyWH { get; set; }

		public MeasureStyleSetting.Alignment BasePositionWH { get; set; }

		[DefaultValue(false)]
		public bool EnableMeasureArrow { get; set; }

		[DefaultValue(true)]
		public bool VisibleBasePosition { get; set; }

		[DefaultValue(true)]
		public bool VisiblenNoZeroInDecimalPart { get; set; }

		[DefaultValue(true)]
		public bool VisibleCommaSeparated { get; set; }

		/// <summary>
		/// 文字、寸法、(W×H 表記の時は)W×H、(使う項目があれば)その他のページを持つダイアログを作ります。
		/// </summary>
		protected override TextFormatSettingDetailDialog CreateDetailDialog()
		{
			// Raised before any property is read, so handlers can still change WHNotation or the
			// Enabled flags for this dialog.
			StyleDialogBeforeCreate?.Invoke(this, EventArgs.Empty);
			// Page order is text, then measure, then W×H when WHNotation is set, then Etc when any
			// of its three items is enabled.
			var pages = new List<TextFormatSettingDetailDialog.TabPageType> { TextFormatSettingDetailDialog.TabPageType.Size, TextFormatSettingDetailDialog.TabPageType.Measure };
			if (WHNotation) pages.Add(TextFormatSettingDetailDialog.TabPageType.MeasureWH);
			bool etc = EnabledStandardScale || EnabledBillboard || EnabledBackground;
			if (etc) pages.Add(TextFormatSettingDetailDialog.TabPageType.Etc);
			TextFormatSettingDetailDialog dialog = new TextFormatSettingDetailDialog(pages.ToArray());
			if (etc) dialog.InitilizeTabPageEtc(EnabledStandardScale, EnabledBillboard, EnabledBackground);
			dialog.InitilizeTabPageMeasure(VisibleBasePosition, VisiblenNoZeroInDecimalPart, VisibleCommaSeparated);
			if (WHNotation) dialog.InitilizeTabPageMeasureWH(IsWordwrapWH, LineVacancyWH, BasePositionWH);
			WriteDetailDialog(dialog);
			dialog.MeasureStyle = measureStyle;
			if (PaperMode) dialog.SetPaperMode();
			return dialog;
		}

		protected override void ReadDetailDialog(TextFormatSettingDetailDialog dialog)
		{
			base.ReadDetailDialog(dialog);
			measureStyle = dialog.MeasureStyle;
			// The W×H page exists only when WHNotation is set, so its values are read only then.
			if (WHNotation)
			{
				IsWordwrapWH = dialog.MeasureWHWordwrap;
				LineVacancyWH = dialog.MeasureWHLineVacancy;
				BasePositionWH = dialog.MeasureWHBasePosition;
			}
			MeasureStyleChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
