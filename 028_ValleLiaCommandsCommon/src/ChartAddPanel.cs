/*
 * Command panel holding the number of rows or columns to insert, chosen from 1 to 10. columnMode,
 * fixed in the constructor, picks the label and the application parameter key. AcquireParameters
 * reads that key and UpdateParameters writes it. Each text change calls
 * CommandOperation.RepeatTemp.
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
	public class ChartAddPanel : UserControl , ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineCount;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Selects the ColumnCount key when true and the RowCount key when false.
		/// </summary>
		private bool columnMode;

		public ChartAddPanel(bool columnMode)
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "編集方法";

			this.columnMode = columnMode;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartAddPanel));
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
			// ChartAddPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineCount);
			this.Name = "ChartAddPanel";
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

		public virtual void AcquireParameters()
		{
			// Loads the stored count for this mode, passing 1 as the default.
			if(columnMode)
			{
				Count = ValleLia.Application.Parameters.GetInt32(
					"CmdPanel.Common.ChartAddPanel.ColumnCount", 1);
			}
			else
			{
				Count = ValleLia.Application.Parameters.GetInt32(
					"CmdPanel.Common.ChartAddPanel.RowCount", 1);
			}
		}

		public virtual void UpdateParameters()
		{
			if(columnMode)
			{
				// Writes to the same key AcquireParameters reads, so the next run starts from the
				// current count.
				ValleLia.Application.Parameters.set_Int32("CmdPanel.Common.ChartAddPanel.ColumnCount", Count);
			}
			else
			{
				ValleLia.Application.Parameters.set_Int32("CmdPanel.Common.ChartAddPanel.RowCount", Count);
			}
		}

		private void comboBoxWithHeadlineCount_TextChanged(object sender, System.EventArgs e)
		{
			// Runs for direct edits and also for counts forwarded from ChartAddContext.
			CommandOperation.RepeatTemp();
		}
	}
}
