/*
 * Shows a two-way choice inside panel1, point or entity, with point checked by default, and
 * exposes that choice as IsDividePoint. Both radio buttons feed one handler that re-raises
 * CheckedChanged with null arguments, so a listener must read IsDividePoint rather than the event
 * data.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
	public class DivideOnePointContextPanel : UserControl
	{
		RadioButton radioButtonEntity;
		RadioButton radioButtonPoint;

		Panel panel1;
		Container components = null;

		public event System.EventHandler CheckedChanged;

		public DivideOnePointContextPanel(bool isDivide)
		{

			// この呼び出しは、Windows Form デザイナで必要です。
			this.InitializeComponent();

			this.IsDividePoint = isDivide;
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// Dispose
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (this.components != null)
					this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// InitializeComponent
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DivideOnePointContextPanel));
			this.radioButtonEntity = new RadioButton();
			this.radioButtonPoint = new RadioButton();
			this.panel1 = new Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// radioButtonEntity
			//
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.RadioButtonPoint_CheckedChanged);
			//
			// radioButtonPoint
			//
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.RadioButtonPoint_CheckedChanged);
			//
			// panel1
			//
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonEntity);
			this.panel1.Controls.Add(this.radioButtonPoint);
			this.panel1.Name = "panel1";
			//
			// DivideOnePointContextPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.panel1);
			this.Name = "DivideOnePointContextPanel";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}

		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		// IsDividePoint
		//- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public bool IsDividePoint {
			get { return this.radioButtonPoint.Checked; }
			// Only the button for the wanted side is checked; the other one clears because radio
			// buttons that share panel1 exclude each other.
			set { if (value == true) { this.radioButtonPoint.Checked = true; } else { this.radioButtonEntity.Checked = true; } }
		}
		/// <summary>
		/// A switch changes the Checked state of two buttons, so CheckedChanged is raised twice per
		/// switch: once for the button losing its check and once for the one gaining it.
		/// </summary>
		void RadioButtonPoint_CheckedChanged (object sender, System.EventArgs e) { if (this.CheckedChanged != null) this.CheckedChanged(this, null); }
	}
}
