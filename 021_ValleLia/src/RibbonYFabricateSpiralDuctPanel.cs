/*
 * A ribbon panel of nine command buttons for spiral duct fabrication. Each button runs the command
 * named in its Command string. Their text, images, sizes and positions come from the class
 * resources through ComponentResourceManager. The constructor disposes the panel if setup fails.
 * UpdateState refreshes the buttons only when told that state has changed, and painting fills the
 * client area with BackColor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using Application = ValleLia.Application;

namespace ValleLia
{
	/// <summary>
	/// RibbonYFabricateSpiralDuctPanel の概要の説明です。
	/// </summary>
	public class RibbonYFabricateSpiralDuctPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		/// <summary>
		/// デザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Buttons set as large and vertical show big images, while the others, such as
		/// commandButton1 to commandButton3, use the default small style.
		/// </summary>
		private ValleLia.Forms.Controls.CommandButton commandButtonNumbering;
		private ValleLia.Forms.Controls.CommandButton commandButtonUnitChartSpiralDuctSave;
		private ValleLia.Forms.Controls.CommandButton setLengthButton;
		private ValleLia.Forms.Controls.CommandButton commandButton3;
		private ValleLia.Forms.Controls.CommandButton commandButton2;
		private ValleLia.Forms.Controls.CommandButton commandButton1;
		private ValleLia.Forms.Controls.CommandButton commandButtonYFabricateSpiralDuctCreateListStraightList;
		private ValleLia.Forms.Controls.CommandButton commandButtonYFabricateSpiralDuctCreateListJointList;
		private ValleLia.Forms.Controls.CommandButton commandButtonYFabricateSpiralDuctCreateListFlexibleList;

		public RibbonYFabricateSpiralDuctPanel()
		{
			// ok is set only after InitializeComponent, font setup and the caption all succeed;
			// otherwise the finally block disposes the half-built panel.
			bool ok = false;

			try
			{
				//
				// InitializeComponent 呼び出しを要求します。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// Default caption
				// (表示文字を設定します。)
				Text = "スパイラルダクト加工";

				ok = true;
			}
			finally
			{
				if ( !ok )
					Dispose( true );
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースを解放します。
		/// </summary>
		private void DisposeComponents() {
			if( components != null )
				components.Dispose();
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナ生成コード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonYFabricateSpiralDuctPanel));
			this.commandButtonUnitChartSpiralDuctSave = new ValleLia.Forms.Controls.CommandButton();
			this.setLengthButton = new ValleLia.Forms.Controls.CommandButton();
			this.commandButton3 = new ValleLia.Forms.Controls.CommandButton();
			this.commandButton2 = new ValleLia.Forms.Controls.CommandButton();
			this.commandButton1 = new ValleLia.Forms.Controls.CommandButton();
			this.commandButtonNumbering = new ValleLia.Forms.Controls.CommandButton();
			this.commandButtonYFabricateSpiralDuctCreateListFlexibleList = new ValleLia.Forms.Controls.CommandButton();
			this.commandButtonYFabricateSpiralDuctCreateListJointList = new ValleLia.Forms.Controls.CommandButton();
			this.commandButtonYFabricateSpiralDuctCreateListStraightList = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// commandButtonUnitChartSpiralDuctSave
			// 
			resources.ApplyResources(this.commandButtonUnitChartSpiralDuctSave, "commandButtonUnitChartSpiralDuctSave");
			this.commandButtonUnitChartSpiralDuctSave.Command = "Cmd.Drawing.YUnitChartSpiralDuctSave";
			this.commandButtonUnitChartSpiralDuctSave.LargeImage = true;
			this.commandButtonUnitChartSpiralDuctSave.Name = "commandButtonUnitChartSpiralDuctSave";
			this.commandButtonUnitChartSpiralDuctSave.ShowImage = true;
			this.commandButtonUnitChartSpiralDuctSave.Vertical = true;
			// 
			// setLengthButton
			// 
			resources.ApplyResources(this.setLengthButton, "setLengthButton");
			this.setLengthButton.Command = "Cmd.Facility.CutlengthM.SpiralDuct";
			this.setLengthButton.HelpTopic = "Cmd.Facility.SpiralDuct.CutlengthM";
			this.setLengthButton.LargeImage = true;
			this.setLengthButton.Name = "setLengthButton";
			this.setLengthButton.ShowImage = true;
			this.setLengthButton.Vertical = true;
			// 
			// commandButton3
			// 
			resources.ApplyResources(this.commandButton3, "commandButton3");
			this.commandButton3.Command = "Cmd.Drawing.YFabricateNumberList.SpiralDuct";
			this.commandButton3.Name = "commandButton3";
			this.commandButton3.ShowImage = true;
			// 
			// commandButton2
			// 
			resources.ApplyResources(this.commandButton2, "commandButton2");
			this.commandButton2.Command = "Cmd.Drawing.YFabricateNumberSpiralDuctDelete";
			this.commandButton2.Name = "commandButton2";
			this.commandButton2.ShowImage = true;
			// 
			// commandButton1
			// 
			resources.ApplyResources(this.commandButton1, "commandButton1");
			this.commandButton1.Command = "Cmd.Facility.RouteInfomationTextCreate.FabricateNumberSpiralDuct";
			this.commandButton1.Name = "commandButton1";
			this.commandButton1.ShowImage = true;
			// 
			// commandButtonNumbering
			// 
			resources.ApplyResources(this.commandButtonNumbering, "commandButtonNumbering");
			this.commandButtonNumbering.Command = "Cmd.Drawing.YFabricateNumberingSpiralDuct";
			this.commandButtonNumbering.LargeImage = true;
			this.commandButtonNumbering.Name = "commandButtonNumbering";
			this.commandButtonNumbering.ShowImage = true;
			this.commandButtonNumbering.Vertical = true;
			// 
			// commandButtonYFabricateSpiralDuctCreateListFlexibleList
			// 
			resources.ApplyResources(this.commandButtonYFabricateSpiralDuctCreateListFlexibleList, "commandButtonYFabricateSpiralDuctCreateListFlexibleList");
			this.commandButtonYFabricateSpiralDuctCreateListFlexibleList.Command = "Cmd.Drawing.YFabricateSpiralDuctCreateList.FlexibleList";
			this.commandButtonYFabricateSpiralDuctCreateListFlexibleList.Name = "commandButtonYFabricateSpiralDuctCreateListFlexibleList";
			this.commandButtonYFabricateSpiralDuctCreateListFlexibleList.ShowImage = true;
			// 
			// commandButtonYFabricateSpiralDuctCreateListJointList
			// 
			resources.ApplyResources(this.commandButtonYFabricateSpiralDuctCreateListJointList, "commandButtonYFabricateSpiralDuctCreateListJointList");
			this.commandButtonYFabricateSpiralDuctCreateListJointList.Command = "Cmd.Drawing.YFabricateSpiralDuctCreateList.JointList";
			this.commandButtonYFabricateSpiralDuctCreateListJointList.Name = "commandButtonYFabricateSpiralDuctCreateListJointList";
			this.commandButtonYFabricateSpiralDuctCreateListJointList.ShowImage = true;
			// 
			// commandButtonYFabricateSpiralDuctCreateListStraightList
			// 
			resources.ApplyResources(this.commandButtonYFabricateSpiralDuctCreateListStraightList, "commandButtonYFabricateSpiralDuctCreateListStraightList");
			this.commandButtonYFabricateSpiralDuctCreateListStraightList.Command = "Cmd.Drawing.YFabricateSpiralDuctCreateList.StraightList";
			this.commandButtonYFabricateSpiralDuctCreateListStraightList.Name = "commandButtonYFabricateSpiralDuctCreateListStraightList";
			this.commandButtonYFabricateSpiralDuctCreateListStraightList.ShowImage = true;
			// 
			// RibbonYFabricateSpiralDuctPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.commandButtonYFabricateSpiralDuctCreateListStraightList);
			this.Controls.Add(this.commandButtonYFabricateSpiralDuctCreateListJointList);
			this.Controls.Add(this.commandButtonYFabricateSpiralDuctCreateListFlexibleList);
			this.Controls.Add(this.commandButtonUnitChartSpiralDuctSave);
			this.Controls.Add(this.setLengthButton);
			this.Controls.Add(this.commandButton3);
			this.Controls.Add(this.commandButton2);
			this.Controls.Add(this.commandButton1);
			this.Controls.Add(this.commandButtonNumbering);
			this.Name = "RibbonYFabricateSpiralDuctPanel";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// ボタンの型を更新します。
		/// </summary>
		public virtual void UpdateState(bool stateChanged) {
			// When stateChanged is false, no button is touched and each keeps the state from its
			// last refresh.
			if(stateChanged) {
				commandButtonNumbering.UpdateState();
				commandButton1.UpdateState();
				commandButton2.UpdateState();
				commandButton3.UpdateState();
				setLengthButton.UpdateState();
				commandButtonUnitChartSpiralDuctSave.UpdateState();
				commandButtonYFabricateSpiralDuctCreateListStraightList.UpdateState();
				commandButtonYFabricateSpiralDuctCreateListJointList.UpdateState();
				commandButtonYFabricateSpiralDuctCreateListFlexibleList.UpdateState();
			}
			// Holds the panel alive until the method ends.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Skipping the background erase is safe only because OnPaint paints the full client
		/// rectangle.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint (e); 
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, ClientRectangle, BackColor);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing) {
			// Designer components are disposed first, and base.Dispose(true) runs in finally even
			// if that fails; finalizer calls go straight to the base.
			if(disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
