/*
 * Holds the text color chosen for measure entities inside the design dialog, using one color combo
 * box whose ColorNo is the text color and whose LayerColorNo is the color the entity itself
 * resolves to. The dialog drives the panel through the sub-panel callbacks: loading and color
 * changes refresh the resolved entity color, picking an entity copies its colors, and reset clears
 * the text color. The text color is saved to and restored from application parameters under one
 * fixed key.
 */
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text.Json;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;

using ValleLia.Entities.General;
namespace ValleLia.Commands.General
{
	/// <summary>
	/// Design dialog sub panel for the text color of measures.
	/// </summary>
	public class DesignSubPanelMeasure : System.Windows.Forms.UserControl,ICommandChildPanel,IDesignDialogSubPanel
	{
		private ValleLia.Forms.Controls.ColorComboBox comboBoxTextColor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;
		public DesignSubPanelMeasure()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSubPanelMeasure));
			comboBoxTextColor = new ValleLia.Forms.Controls.ColorComboBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// comboBoxTextColor
			// 
			resources.ApplyResources(comboBoxTextColor, "comboBoxTextColor");
			comboBoxTextColor.BoxOnly = false;
			comboBoxTextColor.ByPaper = true;
			comboBoxTextColor.Name = "comboBoxTextColor";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.BackColor = System.Drawing.SystemColors.ControlText;
			label2.Name = "label2";
			// 
			// DesignSubPanelMeasure
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(comboBoxTextColor);
			Name = "DesignSubPanelMeasure";
			ResumeLayout(false);

		}
		#endregion
		public ValleLia.Tools.Colors TextColors
		{
			get
			{
				return comboBoxTextColor.Colors;
			}
			set
			{
				comboBoxTextColor.Colors = value;
			}
		}
		/// <summary>
		/// Kept in the combo box's LayerColorNo, separate from TextColor, which lives in ColorNo.
		/// </summary>
		public short EntityColor
		{
			get
			{
				return comboBoxTextColor.LayerColorNo;
			}
			set
			{
				comboBoxTextColor.LayerColorNo = value;
			}
		}
		public short TextColor
		{
			get
			{
				return comboBoxTextColor.ColorNo;
			}
			set
			{
				comboBoxTextColor.ColorNo = value;
			}
		}
		public virtual void AcquireParameters()
		{
			// UpdateParameters must build the same key string, or a saved color is never read
			// back.
			string prefix = "Cmd.General.DesignSubPanelMasure";
			// Falls back to 0 when nothing has been stored.
			comboBoxTextColor.ColorNo = ValleLia.Application.Parameters.GetInt16(prefix + ".ColorNo",(short)0);
		}
		public virtual void UpdateParameters()
		{
			string prefix = "Cmd.General.DesignSubPanelMasure";
			ValleLia.Application.Parameters.set_Int16(prefix + ".ColorNo",comboBoxTextColor.ColorNo);
		}
		public virtual void DialogLoad(DesignDialog dialog)
		{
			// A dialog color of 0 is treated as unset, so the layer color is used instead; e.g.
			// dialog color 0 with layer color 5 gives EntityColor 5, while dialog color 3 gives 3.
			short c = dialog.Color;
			if(c == (short)0)
			{
				this.EntityColor = dialog.LayerColor;
			}
			else
			{
				this.EntityColor = c;
			}
		}

		public virtual void DialogClosed(DesignDialog dialog)
		{
		}

		/// <summary>
		/// Repeats the DialogLoad resolution so the entity color follows each color change made in
		/// the dialog.
		/// </summary>
		public virtual void ColorSelectedChanged(DesignDialog dialog)
		{
			short c = dialog.Color;
			if(c == (short)0)
			{
				this.EntityColor = dialog.LayerColor;
			}
			else
			{
				this.EntityColor = c;
			}
		}

		public virtual void WidthSelectedChanged(DesignDialog dialog)
		{
		}

		public virtual void PatternSelectedChanged(DesignDialog dialog)
		{
		}

		/// <summary>
		/// Copies colors from a picked entity; only Measure and AngleMeasure are read, and if both
		/// casts succeed the AngleMeasure values win because they are assigned second.
		/// </summary>
		public virtual void SpuitedEntity(DesignPanel designPanel,ValleLia.Databases.DbEntity entity)
		{
			ValleLia.Entities.General.Measure me = entity as ValleLia.Entities.General.Measure;
			ValleLia.Entities.General.AngleMeasure ame = entity as ValleLia.Entities.General.AngleMeasure;
			short textColorNo = (short)0;
			short entityColorNo = (short)0;
			if(me != null)
			{
				textColorNo = me.TextColor;
				// Pen color 0 resolves to the layer pen color, as in DialogLoad.
				if(me.PenColor == (short)0)
				{
					entityColorNo = me.LayerPenColor;
				}
				else
				{
					entityColorNo = me.PenColor;
				}
			}
			if(ame != null)
			{
				textColorNo = ame.TextColor;
				if(ame.PenColor == (short)0)
				{
					entityColorNo = ame.LayerPenColor;
				}
				else
				{
					entityColorNo = ame.PenColor;
				}
			}
			// Any other entity type clears the text color to 0.
			if(me == null && ame == null)
			{
				comboBoxTextColor.ColorNo = (short)0;
			}
			else if(designPanel.UseDisplayDesign && textColorNo == (short)0)
			{
				// With display design on, an unset text color is replaced by the entity's resolved
				// color; e.g. TextColor 0, PenColor 0 and LayerPenColor 7 give 7.
				comboBoxTextColor.ColorNo = entityColorNo;
			}
			else
			{
				comboBoxTextColor.ColorNo = textColorNo;
			}
		}
		public virtual void ResetButtonClicked(DesignDialog dialog)
		{
			// Clears the text color and re-syncs the entity color from the dialog's layer color.
			this.comboBoxTextColor.ColorNo = 0;
			this.comboBoxTextColor.LayerColorNo = dialog.LayerColor;
		}

	}
}
