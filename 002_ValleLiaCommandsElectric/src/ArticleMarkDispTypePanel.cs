/*
 * Offers two radio buttons that choose between applying to all marks or only to some. The choice
 * is kept in command.Settings under the OnlyView key. InitContextPanel links this panel to another
 * instance, shortens this panel and copies that panel's choice. After that, each radio change here
 * is copied to the linked panel.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkDispTypePanel : UserControl, ICommandChildPanel
	{
		#region フィールド
		RadioButton radioButtonAll;
		RadioButton radioButtonOnly;
		System.ComponentModel.Container components;
		Command command;
		/// <summary>
		/// The linked panel that mirrors this one's radio buttons; it stays null until
		/// InitContextPanel is called, and while null nothing is mirrored.
		/// </summary>
		ArticleMarkDispTypePanel contextRibbon=null;
		#endregion
		#region プロパティ
		public bool OnlyView
		{
			get
			{
				return radioButtonOnly.Checked;
			}
			set
			{
				radioButtonOnly.Checked =value;
			}
		}
		public bool AllView
		{
			get
			{
				return radioButtonAll.Checked;
			}
			set
			{
				radioButtonAll.Checked =value;
			}
		}
		#endregion
		#region コンストラクタ
		public ArticleMarkDispTypePanel(Command command)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Adaptation area";
			this.command=command;
		}
		#endregion
		#region パブリック メソッド
		public void InitContextPanel(ArticleMarkDispTypePanel control)
		{
			contextRibbon=control;
			// Shrinks the panel by a third using integer division, e.g. height 100 loses 33 and
			// becomes 67, then takes the linked panel's current choice.
			int num=Height / 3;
			Height -= num;
			OnlyView=contextRibbon.OnlyView;
			GC.KeepAlive(this);
		}
		public virtual void AcquireParameters()
		{
			string propertyName= "Cmd.Facility.ArticleMarkDispTypePanel.OnlyView";
			// The stored OnlyView defaults to true, whereas the designer starts with All checked.
			OnlyView = command.Settings.GetBoolean(propertyName, true);
			GC.KeepAlive(this);
		}
		public virtual void UpdateParameters()
		{
			string propertyName = "Cmd.Facility.ArticleMarkDispTypePanel.OnlyView";
			command.Settings.set_Boolean(propertyName, OnlyView);
			GC.KeepAlive(this);
		}
		#endregion
		#region プライベート メソッド
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkDispTypePanel));
			radioButtonAll = new RadioButton();
			radioButtonOnly = new RadioButton();
			SuspendLayout();
			resources.ApplyResources(radioButtonAll, "radioButtonAll");
			radioButtonAll.Checked = true;
			radioButtonAll.Name = "radioButtonAll";
			radioButtonAll.TabStop = true;
			radioButtonAll.UseVisualStyleBackColor = true;
			radioButtonAll.CheckedChanged += new EventHandler(RadioButtonAll_CheckedChanged);
			resources.ApplyResources(radioButtonOnly, "radioButtonOnly");
			radioButtonOnly.Name = "radioButtonOnly";
			radioButtonOnly.UseVisualStyleBackColor = true;
			radioButtonOnly.CheckedChanged += new EventHandler(RadioButtonOnly_CheckedChanged);
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(radioButtonAll);
			Controls.Add(radioButtonOnly);
			Name = "ArticleMarkDispTypePanel";
			ResumeLayout(false);
			PerformLayout();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		void RadioButtonAll_CheckedChanged(object sender, EventArgs e)
		{
			// Mirroring runs one way, from this panel to the linked one; this call does not link
			// the other panel back.
			if (contextRibbon != null)
			{
				contextRibbon.AllView = AllView;
			}
		}
		void RadioButtonOnly_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.OnlyView= OnlyView;
			}
		}
		#endregion
	}
}
