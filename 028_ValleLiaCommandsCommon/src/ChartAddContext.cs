/*
 * Context-form panel that mirrors ChartAddPanel's insert count and offers counts from 1 to 10.
 * Once InitContextPanel has linked it, each edit is written back to the panel, whose own change
 * handler then fires.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
	public class ChartAddContext : UserControl , ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineCount;
		private System.ComponentModel.Container components = null;
		private ChartAddPanel panelChartAdd = null;

		public ChartAddContext(bool columnMode)
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "編集方法";

			// Only column mode sets the label; row mode keeps the label applied from resources.
			if(columnMode)
			{
				comboBoxWithHeadlineCount.LabelText = "追加する列数";
			}
			int i;
			for(i = 1;i <= 10;i++)
			{
				comboBoxWithHeadlineCount.Items.Add((int)i);
			}
		}

		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartAddContext));
			this.comboBoxWithHeadlineCount = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			//
			// comboBoxWithHeadlineCount
			//
			resources.ApplyResources(this.comboBoxWithHeadlineCount, "comboBoxWithHeadlineCount");
			this.comboBoxWithHeadlineCount.Name = "comboBoxWithHeadlineCount";
			this.comboBoxWithHeadlineCount.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.comboBoxWithHeadlineCount.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineCount_TextChanged);
			//
			// ChartAddContext
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineCount);
			this.Name = "ChartAddContext";
			this.ResumeLayout(false);

		}
		#endregion

		public int Count
		{
			get
			{
				return comboBoxWithHeadlineCount.ValueInteger;
			}
			set
			{
				comboBoxWithHeadlineCount.ValueInteger = value;
			}
		}

		/// <summary>
		/// Left empty here; ChartAddPanel stores the count in the application parameters.
		/// </summary>
		public virtual void AcquireParameters()
		{
		}

		public virtual void UpdateParameters()
		{
		}

		public void InitContextPanel(ChartAddPanel panel)
		{
			// Count is copied before the panel is linked, so a TextChanged raised by this
			// assignment does not write back.
			Count = panel.Count;
			panelChartAdd = panel;
		}

		/// <summary>
		/// Forwards the edited count to the linked panel; before InitContextPanel runs it does
		/// nothing.
		/// </summary>
		private void comboBoxWithHeadlineCount_TextChanged(object sender, System.EventArgs e)
		{
			if(panelChartAdd != null)
			{
				panelChartAdd.Count = Count;
			}
		}
	}
}
