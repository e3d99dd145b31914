/*
 * Holds the options for a pipe support point: a length box shown in millimetres and a combo box
 * with two fixed positions, centre and side of the pipe. AcquireParameters loads both from
 * Parameters, using 0 for the position index and 1000 for the length when nothing is stored.
 * UpdateParameters writes them back under the same keys. The AlignmentType property casts the
 * selected index to the entity's enum.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities.General;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 配管支持点の作成に関するグループです。
	/// </summary>
	public class PartsSupportRoutePointCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Support range in millimetres, as the format string shows. The designer starts it at "0",
		/// but AcquireParameters overwrites it.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox lengthValueBox;
		private ValleLia.Forms.Controls.ValueBox alignmentTypeValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PartsSupportRoutePointCreatePanel()
		{
			// この呼び出しはデザイナ用で必要です。
			InitializeComponent();
			
			DpiHelper.SetupDefaultFont(this);

			this.Text = "？？？？？";
		}
	
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing );
			GC.KeepAlive(this);
		}
		private void InitializeComponent() {
			this.lengthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.alignmentTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// lengthValueBox
			// 
			this.lengthValueBox.FormatString = "{0} mm";
			this.lengthValueBox.Location = new System.Drawing.Point(0, 22);
			this.lengthValueBox.Name = "lengthValueBox";
			this.lengthValueBox.Size = new System.Drawing.Size(180, 22);
			this.lengthValueBox.TabIndex = 10;
			this.lengthValueBox.Title = "支持する範囲";
			this.lengthValueBox.TitleWidth = 80;
			this.lengthValueBox.Value = "0";
			this.lengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// alignmentTypeValueBox
			// 
			this.alignmentTypeValueBox.Items.Add("配管の中心");
			this.alignmentTypeValueBox.Items.Add("配管の側面");
			this.alignmentTypeValueBox.Location = new System.Drawing.Point(0, 0);
			this.alignmentTypeValueBox.Name = "alignmentTypeValueBox";
			this.alignmentTypeValueBox.SelectedIndex = 0;
			this.alignmentTypeValueBox.Size = new System.Drawing.Size(180, 22);
			this.alignmentTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.alignmentTypeValueBox.TabIndex = 11;
			this.alignmentTypeValueBox.Title = "支持する位置";
			this.alignmentTypeValueBox.TitleWidth = 80;
			this.alignmentTypeValueBox.Value = "配管の中心";
			this.alignmentTypeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			// 
			// PartsSupportRoutePointCreatePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.alignmentTypeValueBox);
			this.Controls.Add(this.lengthValueBox);
			this.Name = "PartsSupportRoutePointCreatePanel";
			this.Size = new System.Drawing.Size(180, 66);
			this.ResumeLayout(false);
		}
		
		// このパネルの設定項目をパラメータから読みとってパネルに設定する。
		public virtual void AcquireParameters()
		{
			string key = "CmdPanel.General.PartsSupportRoutePointCreatePanel.AlignmentType";
			// Index 0 is "配管の中心" and 1 is "配管の側面", in the order the designer adds the items.
			alignmentTypeValueBox.SelectedIndex = Parameters.GetInt32(key, 0);
			
			key = "CmdPanel.General.PartsSupportRoutePointCreatePanel.Length";
			// The fallback of 1000 applies only when the key is missing, and it replaces the
			// designer's initial value of 0.
			lengthValueBox.ValueDouble = Parameters.GetDouble(key, 1000);
			GC.KeepAlive(this);
		}
		
		// このパネルの設定項目をパネルから読みパラメタに記録する。
		public virtual void UpdateParameters()
		{
			string key;
			key = "CmdPanel.General.PartsSupportRoutePointCreatePanel.AlignmentType";
			Parameters.set_Int32(key, alignmentTypeValueBox.SelectedIndex);
			
			key = "CmdPanel.General.PartsSupportRoutePointCreatePanel.Length";
			// Uses the same keys as AcquireParameters, so the values round-trip between runs of
			// the command.
			Parameters.set_Double(key, lengthValueBox.ValueDouble);
			GC.KeepAlive(this);
		}
		
		public double Length {
			get {
				double length = lengthValueBox.ValueDouble;
				GC.KeepAlive(this);
				return length;
			}
			set {
				lengthValueBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		
		public Entities.General.PartsSupportRoutePoint.SupportAlignmentType AlignmentType {
			get {
				int index = alignmentTypeValueBox.SelectedIndex;
				GC.KeepAlive(this);
				// The cast relies on the enum's values following the item order, with centre first
				// and side second.
				return (Entities.General.PartsSupportRoutePoint.SupportAlignmentType)index;
			}
			set {
				alignmentTypeValueBox.SelectedIndex = (int)value;
				GC.KeepAlive(this);
			}
		}
	}
}
