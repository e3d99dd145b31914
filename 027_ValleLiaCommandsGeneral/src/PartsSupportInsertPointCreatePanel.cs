/*
 * Lets the user choose where an insert is placed, using a single combo box. The constructor fills
 * its items from the value list named "InsertArchitectureType". The selected index is saved to and
 * loaded from Parameters, and the ArchitectureType property exposes it as the entity's enum by a
 * direct cast.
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
	/// インサート基準点の作成に関するグループです。
	/// </summary>
	public class PartsSupportInsertPointCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ValueBox architectureTypeValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PartsSupportInsertPointCreatePanel()
		{
			// この呼び出しはデザイナ用で必要です。
			InitializeComponent();
			
			DpiHelper.SetupDefaultFont(this);

			{
				// If the value list is absent, the combo box stays empty.
				ValueList list = Application.ValueLists["InsertArchitectureType"];
				if (list != null) {
					foreach (ValueListItem item in list) {
						architectureTypeValueBox.Items.Add(item.Name);
					}
				}
			}
			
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
			this.architectureTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// architectureTypeValueBox
			// 
			this.architectureTypeValueBox.Location = new System.Drawing.Point(0, 0);
			this.architectureTypeValueBox.Name = "architectureTypeValueBox";
			this.architectureTypeValueBox.Size = new System.Drawing.Size(180, 22);
			this.architectureTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.architectureTypeValueBox.TabIndex = 11;
			this.architectureTypeValueBox.Title = "インサートの配置先";
			this.architectureTypeValueBox.TitleWidth = 100;
			this.architectureTypeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			// 
			// PartsSupportInsertPointCreatePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.architectureTypeValueBox);
			this.Name = "PartsSupportInsertPointCreatePanel";
			this.Size = new System.Drawing.Size(180, 66);
			this.ResumeLayout(false);
		}
		
		// このパネルの設定項目をパラメータから読みとってパネルに設定する。
		public virtual void AcquireParameters()
		{
			string key = "CmdPanel.General.PartsSupportInsertPointCreatePanel.ArchitectureType";
			// Reads the stored index with 0 as the fallback argument.
			architectureTypeValueBox.SelectedIndex = Parameters.GetInt32(key, 0);
			GC.KeepAlive(this);
		}
		
		// このパネルの設定項目をパネルから読みパラメタに記録する。
		public virtual void UpdateParameters()
		{
			string key;
			key = "CmdPanel.General.PartsSupportInsertPointCreatePanel.ArchitectureType";
			// Stores the raw index, so saved values depend on the order of the list items.
			Parameters.set_Int32(key, architectureTypeValueBox.SelectedIndex);
			GC.KeepAlive(this);
		}
		
		public PartsSupportInsertPoint.ArchitectureTypes ArchitectureType {
			get {
				int index = architectureTypeValueBox.SelectedIndex;
				GC.KeepAlive(this);
				// The index is cast directly, so the order of the list items must match the enum's
				// numeric values; the cast also passes through an index with no matching item
				// unchanged.
				return (PartsSupportInsertPoint.ArchitectureTypes)index;
			}
			set {
				architectureTypeValueBox.SelectedIndex = (int)value;
				GC.KeepAlive(this);
			}
		}
	}
}
