/*
 * Edits the color, width and pattern numbers and the paint flag for a speaker range, and persists
 * them under CmdPanel.Parts keys. As a design dialog sub-panel, it mirrors the dialog's selection
 * into each combo's layer number, and a dialog value of 0 means the dialog's layer value is used
 * instead. SpuitedEntity resets the three numbers to 0 and loads layer numbers from a design
 * panel. When the entity is a speaker, it also copies the entity's speaker range circle settings.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Container = System.ComponentModel.Container;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCreateSpeakerRangeSubDesignPanel : UserControl, ICommandChildPanel, IDesignDialogSubPanel
	{
		private CheckBox checkBoxSpeakerRangePaint;

		private global::ValleLia.Forms.Controls.PatternComboBox speakerRangePatternComboBox;

		private global::ValleLia.Forms.Controls.WidthComboBox speakerRangeWidthComboBox;

		private global::ValleLia.Forms.Controls.ColorComboBox speakerRangeColorComboBox;

		private Label labelSpeakerRange;

		private Label label1;

		private Label label2;

		private Container components;

		public Colors PanelColors;

		public Widths PanelWidths;

		/// <summary>
		/// ColorNo, WidthNo and PatternNo read and write the combos' selected numbers. The layer
		/// numbers set through the SetEntity methods are separate properties of the same combos.
		/// </summary>
		public short ColorNo
		{
			get
			{
				short colorNo = speakerRangeColorComboBox.ColorNo;
				GC.KeepAlive(this);
				return colorNo;
			}
			set
			{
				speakerRangeColorComboBox.ColorNo = value;
				GC.KeepAlive(this);
			}
		}

		public short WidthNo
		{
			get
			{
				short widthNo = speakerRangeWidthComboBox.WidthNo;
				GC.KeepAlive(this);
				return widthNo;
			}
			set
			{
				speakerRangeWidthComboBox.WidthNo = value;
				GC.KeepAlive(this);
			}
		}

		public short PatternNo
		{
			get
			{
				short patternNo = speakerRangePatternComboBox.PatternNo;
				GC.KeepAlive(this);
				return patternNo;
			}
			set
			{
				speakerRangePatternComboBox.PatternNo = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Any flag other than None checks the box, so the individual flag bits are not kept: a
		/// checked box reads back as a solid paint.
		/// </summary>
		public PaintFlags Paint
		{
			get
			{
				return checkBoxSpeakerRangePaint.Checked ? PaintFlags.Solid : PaintFlags.None;
			}
			set
			{
				byte b;
				if (value == PaintFlags.None)
				{
					b = 0;
				}
				else
				{
					b = 1;
				}
				byte b2 = b;
				checkBoxSpeakerRangePaint.Checked = b2 != 0;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// If InitializeComponent or the font setup throws, the half-built control is disposed
		/// before the exception propagates.
		/// </summary>
		public SpotPartsCreateSpeakerRangeSubDesignPanel()
		{
			bool constructed = default(bool);
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					Container container = components;
					if (container != null)
					{
						((IDisposable)container).Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					// This sits in finally so that base cleanup still runs if disposing the
					// container fails.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SpotPartsCreateSpeakerRangeSubDesignPanel));
			checkBoxSpeakerRangePaint = new CheckBox();
			speakerRangePatternComboBox = new global::ValleLia.Forms.Controls.PatternComboBox();
			speakerRangeWidthComboBox = new global::ValleLia.Forms.Controls.WidthComboBox();
			speakerRangeColorComboBox = new global::ValleLia.Forms.Controls.ColorComboBox();
			labelSpeakerRange = new Label();
			label1 = new Label();
			label2 = new Label();
			((Control)this).SuspendLayout();
			resources.ApplyResources((object)checkBoxSpeakerRangePaint, "checkBoxSpeakerRangePaint");
			((Control)checkBoxSpeakerRangePaint).Name = "checkBoxSpeakerRangePaint";
			((ButtonBase)checkBoxSpeakerRangePaint).UseVisualStyleBackColor = true;
			resources.ApplyResources((object)speakerRangePatternComboBox, "speakerRangePatternComboBox");
			((global::ValleLia.Forms.Controls.ValueBox)speakerRangePatternComboBox).BoxOnly = false;
			((Control)speakerRangePatternComboBox).Name = "speakerRangePatternComboBox";
			resources.ApplyResources((object)speakerRangeWidthComboBox, "speakerRangeWidthComboBox");
			((global::ValleLia.Forms.Controls.ValueBox)speakerRangeWidthComboBox).BoxOnly = false;
			((Control)speakerRangeWidthComboBox).Name = "speakerRangeWidthComboBox";
			resources.ApplyResources((object)speakerRangeColorComboBox, "speakerRangeColorComboBox");
			((global::ValleLia.Forms.Controls.ValueBox)speakerRangeColorComboBox).BoxOnly = false;
			speakerRangeColorComboBox.ByPaper = true;
			((Control)speakerRangeColorComboBox).Name = "speakerRangeColorComboBox";
			resources.ApplyResources((object)labelSpeakerRange, "labelSpeakerRange");
			labelSpeakerRange.Name = "labelSpeakerRange";
			resources.ApplyResources((object)label1, "label1");
			((Control)label1).BackColor = SystemColors.ControlText;
			((Control)label1).Name = "label1";
			resources.ApplyResources((object)label2, "label2");
			((Control)label2).BackColor = SystemColors.ControlText;
			((Control)label2).Name = "label2";
			resources.ApplyResources((object)this, "$this");
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).Controls.Add((Control)(object)label2);
			((Control)this).Controls.Add((Control)(object)label1);
			((Control)this).Controls.Add((Control)(object)checkBoxSpeakerRangePaint);
			((Control)this).Controls.Add((Control)(object)speakerRangePatternComboBox);
			((Control)this).Controls.Add((Control)(object)speakerRangeWidthComboBox);
			((Control)this).Controls.Add((Control)(object)speakerRangeColorComboBox);
			((Control)this).Controls.Add((Control)(object)labelSpeakerRange);
			((Control)this).Name = "SpotPartsCreateSpeakerRangeSubDesignPanel";
			((Control)this).ResumeLayout(false);
		}

		public void SetAllColors(Colors colors)
		{
			speakerRangeColorComboBox.Colors = colors;
			GC.KeepAlive(this);
		}

		public void SetAllWidths(Widths widths)
		{
			speakerRangeWidthComboBox.Widths = widths;
			GC.KeepAlive(this);
		}

		public void SetAllPatterns(PatternsEx patterns)
		{
			speakerRangePatternComboBox.Patterns = patterns;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The SetEntity methods set the combos' LayerColorNo, LayerWidthNo and LayerPatternNo and
		/// leave the selected numbers untouched.
		/// </summary>
		public void SetEntityColorNo(short colorNo)
		{
			speakerRangeColorComboBox.LayerColorNo = colorNo;
			GC.KeepAlive(this);
		}

		public void SetEntityWidthNo(short widthNo)
		{
			speakerRangeWidthComboBox.LayerWidthNo = widthNo;
			GC.KeepAlive(this);
		}

		public void SetEntityPatternNo(short patternNo)
		{
			speakerRangePatternComboBox.LayerPatternNo = patternNo;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The defaults are color 0, width 1, pattern 0 and no paint, which are the same values
		/// ResetButtonClicked applies.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string registryKeyName = "CmdPanel.Parts.SpotPartsCreateSpeakerRangeSubDesignPanel.";
			ColorNo = Parameters.GetInt16(registryKeyName + "ColorNo", 0);
			WidthNo = Parameters.GetInt16(registryKeyName + "WidthNo", 1);
			PatternNo = Parameters.GetInt16(registryKeyName + "PatternNo", 0);
			Paint = Parameters.GetEnum(registryKeyName + "Paint", PaintFlags.None);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters()
		{
			string registryKeyName = "CmdPanel.Parts.SpotPartsCreateSpeakerRangeSubDesignPanel.";
			Parameters.set_Int16(registryKeyName + "ColorNo", ColorNo);
			Parameters.set_Int16(registryKeyName + "WidthNo", WidthNo);
			Parameters.set_Int16(registryKeyName + "PatternNo", PatternNo);
			// Paint is saved as the enum, so any nonzero flags stored earlier read back here as
			// Solid after a load and save.
			Parameters.SetValue(registryKeyName + "Paint", Paint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pushes the dialog's layer value only where the dialog selection is 0. A nonzero
		/// selection is not pushed here, unlike in the selection-changed handlers.
		/// </summary>
		public virtual void DialogLoad(DesignDialog dialog)
		{
			if (dialog.Color == 0)
			{
				SetEntityColorNo(dialog.LayerColor);
			}
			if (dialog.Width == 0)
			{
				SetEntityWidthNo(dialog.LayerWidth);
			}
			if (dialog.Pattern == 0)
			{
				SetEntityPatternNo(dialog.LayerPattern);
			}
			GC.KeepAlive(this);
		}

		public virtual void DialogClosed(DesignDialog dialog)
		{
		}

		/// <summary>
		/// Pushes the dialog's color to the combo's layer color and resolves 0 to
		/// dialog.LayerColor; the width and pattern handlers below work the same way.
		/// </summary>
		public virtual void ColorSelectedChanged(DesignDialog dialog)
		{
			short color = dialog.Color;
			if (color == 0)
			{
				SetEntityColorNo(dialog.LayerColor);
			}
			else
			{
				SetEntityColorNo(color);
			}
		}

		public virtual void WidthSelectedChanged(DesignDialog dialog)
		{
			short width = dialog.Width;
			if (width == 0)
			{
				SetEntityWidthNo(dialog.LayerWidth);
			}
			else
			{
				SetEntityWidthNo(width);
			}
		}

		public virtual void PatternSelectedChanged(DesignDialog dialog)
		{
			short pattern = dialog.Pattern;
			if (pattern == 0)
			{
				SetEntityPatternNo(dialog.LayerPattern);
			}
			else
			{
				SetEntityPatternNo(pattern);
			}
		}

		/// <summary>
		/// Each number is first set to 0. The design panel's value is then resolved, with 0 falling
		/// back to its layer value, and passed to the combo as its layer number.
		/// </summary>
		public virtual void SpuitedEntity(DesignPanel designPanel, DbEntity entity)
		{
			ColorNo = 0;
			short colorNo = designPanel.Color;
			if (colorNo == 0)
			{
				colorNo = designPanel.LayerColor;
			}
			SetEntityColorNo(colorNo);
			WidthNo = 0;
			short widthNo = designPanel.Width;
			if (widthNo == 0)
			{
				widthNo = designPanel.LayerWidth;
			}
			SetEntityWidthNo(widthNo);
			PatternNo = 0;
			short patternNo = designPanel.Pattern;
			if (patternNo == 0)
			{
				patternNo = designPanel.LayerPattern;
			}
			SetEntityPatternNo(patternNo);
			// Only a speaker facility entity supplies values; any other entity leaves color, width
			// and pattern at 0 and Paint unchanged.
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && facilityEntity.IsSpeaker())
			{
				ColorNo = facilityEntity.SpeakerRangeCircleColor;
				// With UseDisplayDesign, a 0 from the entity is replaced by the resolved panel
				// value. For example, entity color 0, panel color 0 and layer color 5 give ColorNo
				// 5; without UseDisplayDesign, ColorNo stays 0.
				if (designPanel.UseDisplayDesign && ColorNo == 0)
				{
					ColorNo = colorNo;
				}
				WidthNo = facilityEntity.SpeakerRangeCircleWidth;
				if (designPanel.UseDisplayDesign && WidthNo == 0)
				{
					WidthNo = widthNo;
				}
				PatternNo = facilityEntity.SpeakerRangeCirclePattern;
				if (designPanel.UseDisplayDesign && PatternNo == 0)
				{
					PatternNo = patternNo;
				}
				Paint = facilityEntity.SpeakerRangeCirclePaint;
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Matches the AcquireParameters defaults and leaves the layer numbers set by the SetEntity
		/// methods as they are.
		/// </summary>
		public virtual void ResetButtonClicked(DesignDialog dialog)
		{
			ColorNo = 0;
			WidthNo = 1;
			PatternNo = 0;
			Paint = PaintFlags.None;
		}
	}
}
