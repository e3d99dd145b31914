/*
 * Provides a WinForms command panel with two two-column lists, one for items before joining and
 * one for after, each showing a name and a count. It also has check boxes for limiting selection
 * to lines and polylines and for colouring joined polylines, plus OK, select-all and layer-colour
 * buttons. Button clicks and polyline check changes are relayed as public events with the panel as
 * sender. The owning command fills the lists through the add/clear methods and reads LineOnly and
 * IsLayerPenColor. AcquireParameters and UpdateParameters load and store both check boxes in
 * Parameters under fixed keys.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Common {
	 
	/// <summary>
	/// コマンドパネル
	/// </summary>
	public class AdjustConnectPanel : UserControl, ICommandChildPanel {

		/// <summary>
		/// 結合対象一覧
		/// </summary>
		private ListView listViewBefore;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;

		/// <summary>
		/// 結合後一覧
		/// </summary>
		private ListView listViewAfter;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		
		/// <summary>
		/// 結合
		/// </summary>
		private Button buttonOK;

		private Label label2;

		/// <summary>
		/// 線とポリラインのみ選択
		/// </summary>
		private CheckBox checkBoxPolyline;

		/// <summary>
		/// 全選択
		/// </summary>
		private Button buttonSelectAll;

		/// <summary>
		/// 結合したポリラインを色分け
		/// </summary>
		private CheckBox checkBoxPenColor;

		/// <summary>
		/// レイヤー色に変更
		/// </summary>
		private Button buttonLayerPenColor;

		/// <summary>
		/// Designer container that may stay null; Dispose checks for that.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AdjustConnectPanel() {
			// If InitializeComponent or tooltip setup throws, succeeded stays false and the
			// finally block disposes the control before the exception propagates.
			var succeeded = false;
			try {
				InitializeComponent();
				Text = "結合";
				
				// ツールチップ
				ValleLia.Application.ToolTip.Set(buttonSelectAll, "", "プロパティ項目[デザイン]-[太さ]が「レイヤー太さ」の同レイヤーの要素を端点が同じ場合、結合します。", 2);
				ValleLia.Application.ToolTip.Set(buttonOK, "", "プロパティ項目[デザイン]-[太さ]が「レイヤー太さ」の同レイヤーの要素を端点が同じ場合、結合します。", 2);
				ValleLia.Application.ToolTip.Set(buttonLayerPenColor, "", "プロパティ項目[デザイン]-[太さ]が「レイヤー太さ」の要素を「レイヤー色」に変更します。", 2);
				ValleLia.Application.ToolTip.Set(checkBoxPolyline, "", "チェックを入れると選択できる要素が線とポリラインのみになります。", 2);
				ValleLia.Application.ToolTip.Set(checkBoxPenColor, "", "チェックを入れると結合したポリラインを色分けします。", 2);
				GC.KeepAlive(this);
				succeeded = true;
			} finally {
				if (!succeeded) {
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// The designer container is disposed only on explicit disposal, and base.Dispose runs even
		/// if that throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					if (components != null) {
						components.Dispose();
					}
					GC.KeepAlive(this);
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Texts, sizes and positions come from the resource file. Both lists sort descending by
		/// item text, and only the before list selects on hover.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdjustConnectPanel));
			this.listViewBefore = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.buttonOK = new System.Windows.Forms.Button();
			this.listViewAfter = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxPolyline = new System.Windows.Forms.CheckBox();
			this.buttonSelectAll = new System.Windows.Forms.Button();
			this.checkBoxPenColor = new System.Windows.Forms.CheckBox();
			this.buttonLayerPenColor = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewBefore
			// 
			this.listViewBefore.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listViewBefore.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewBefore.HideSelection = false;
			this.listViewBefore.HoverSelection = true;
			resources.ApplyResources(this.listViewBefore, "listViewBefore");
			this.listViewBefore.Name = "listViewBefore";
			this.listViewBefore.Sorting = System.Windows.Forms.SortOrder.Descending;
			this.listViewBefore.UseCompatibleStateImageBehavior = false;
			this.listViewBefore.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// listViewAfter
			// 
			this.listViewAfter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
			this.listViewAfter.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewAfter.HideSelection = false;
			resources.ApplyResources(this.listViewAfter, "listViewAfter");
			this.listViewAfter.Name = "listViewAfter";
			this.listViewAfter.Sorting = System.Windows.Forms.SortOrder.Descending;
			this.listViewAfter.UseCompatibleStateImageBehavior = false;
			this.listViewAfter.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxPolyline
			// 
			resources.ApplyResources(this.checkBoxPolyline, "checkBoxPolyline");
			this.checkBoxPolyline.Name = "checkBoxPolyline";
			this.checkBoxPolyline.UseVisualStyleBackColor = true;
			this.checkBoxPolyline.CheckedChanged += new System.EventHandler(this.CheckBoxPolyline_CheckedChanged);
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.UseVisualStyleBackColor = true;
			this.buttonSelectAll.Click += new System.EventHandler(this.ButtonSelectAll_Click);
			// 
			// checkBoxPenColor
			// 
			resources.ApplyResources(this.checkBoxPenColor, "checkBoxPenColor");
			this.checkBoxPenColor.Name = "checkBoxPenColor";
			this.checkBoxPenColor.UseVisualStyleBackColor = true;
			// 
			// buttonLayerPenColor
			// 
			resources.ApplyResources(this.buttonLayerPenColor, "buttonLayerPenColor");
			this.buttonLayerPenColor.Name = "buttonLayerPenColor";
			this.buttonLayerPenColor.UseVisualStyleBackColor = true;
			this.buttonLayerPenColor.Click += new System.EventHandler(this.ButtonLayerPenColor_Click);
			// 
			// AdjustConnectPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonLayerPenColor);
			this.Controls.Add(this.checkBoxPenColor);
			this.Controls.Add(this.buttonSelectAll);
			this.Controls.Add(this.checkBoxPolyline);
			this.Controls.Add(this.listViewBefore);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.listViewAfter);
			this.Controls.Add(this.label2);
			this.Name = "AdjustConnectPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

#region ICommandChildPanel パラメータ操作

		/// <summary>
		/// 設定
		/// </summary>
		public virtual void AcquireParameters() {
			// Polyline-only defaults to checked when no value is stored.
			var keyPolyline = "CmdPanel.Common.AdjustConnectPanel.CheckBoxPolyline";
			checkBoxPolyline.Checked = Parameters.GetBoolean(keyPolyline, true);
			
			// Colour-by-join defaults to unchecked.
			var keyAfterLayer = "CmdPanel.Common.AdjustConnectPanel.CheckBoxPenColor";
			checkBoxPenColor.Checked = Parameters.GetBoolean(keyAfterLayer, false);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 取得
		/// </summary>
		public virtual void UpdateParameters() {
			// These keys must match the ones in AcquireParameters so the settings round-trip.
			var keyPolyline = "CmdPanel.Common.AdjustConnectPanel.CheckBoxPolyline";
			Parameters.set_Boolean(keyPolyline, checkBoxPolyline.Checked);

			var keyAfterLayer = "CmdPanel.Common.AdjustConnectPanel.CheckBoxPenColor";
			Parameters.set_Boolean(keyAfterLayer, checkBoxPenColor.Checked);
			GC.KeepAlive(this);
		}
		
#endregion

#region 結合パネル初期設定イベント

		public bool LineOnly {
			get {
				var lineOnly = checkBoxPolyline.Checked;	//	線とポリラインのみ対象
				GC.KeepAlive(this);
				return lineOnly;
			}
		}

		public bool IsLayerPenColor {
			get {
				// Inverted: returns true when the colour-by-join box is unchecked.
				var afterLayer = checkBoxPenColor.Checked == false;	//	結合後のポリラインを色分けしない
				GC.KeepAlive(this);
				return afterLayer;
			}
		}

		/// <summary>
		/// The name goes in the first column and the count in the second as text. Because the list
		/// sorts, items do not keep the order in which they were added.
		/// </summary>
		public void listViewBeforeAddItem(string name, int num) {
			var item = listViewBefore.Items.Add(name);
			item.SubItems.Add(num.ToString());
			GC.KeepAlive(this);
		}

		public void listViewBeforeClearItem() {
			listViewBefore.Items.Clear();
			GC.KeepAlive(this);
		}

		public void listViewAfterAddItem(string name, int num) {
			var item = listViewAfter.Items.Add(name);
			item.SubItems.Add(num.ToString());
			GC.KeepAlive(this);
		}

		public void listViewAfterClearItem() {
			listViewAfter.Items.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// OKボタンイベント
		/// </summary>
		public event EventHandler AdjustConnectPanel_ButtonOKClick;
		/// <summary>
		/// With no subscribers the click is simply ignored.
		/// </summary>
		protected void raise_AdjustConnectPanel_ButtonOKClick(object value0, EventArgs value1) {
			if (AdjustConnectPanel_ButtonOKClick != null) {
				AdjustConnectPanel_ButtonOKClick(value0, value1);
			}
		}

		/// <summary>
		/// 全て選択イベント
		/// </summary>
		public event EventHandler AdjustConnectPanel_ButtonSelectAllClick;
		protected void raise_AdjustConnectPanel_ButtonSelectAllClick(object value0, EventArgs value1) {
			if (AdjustConnectPanel_ButtonSelectAllClick != null) {
				AdjustConnectPanel_ButtonSelectAllClick(value0, value1);
			}
		}

		/// <summary>
		/// ポリラインチェックイベント
		/// </summary>
		public event EventHandler AdjustConnectPanel_CheckBoxPolylineCheckedChanged;
		protected void raise_AdjustConnectPanel_CheckBoxPolylineCheckedChanged(object value0, EventArgs value1) {
			if (AdjustConnectPanel_CheckBoxPolylineCheckedChanged != null) {
				AdjustConnectPanel_CheckBoxPolylineCheckedChanged(value0, value1);
			}
		}

		/// <summary>
		/// レイヤー色変更ボタンイベント
		/// </summary>
		public event EventHandler AdjustConnectPanel_ButtonLayerPenColorClick;
		protected void raise_AdjustConnectPanel_ButtonLayerPenColorClick(object value0, EventArgs value1) {
			if (AdjustConnectPanel_ButtonLayerPenColorClick != null) {
				AdjustConnectPanel_ButtonLayerPenColorClick(value0, value1);
			}
		}

		/// <summary>
		/// Each relay passes the panel itself as sender, not the clicked control.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			raise_AdjustConnectPanel_ButtonOKClick(this, e);
		}

		private void ButtonSelectAll_Click(object sender, EventArgs e) {
			raise_AdjustConnectPanel_ButtonSelectAllClick(this, e);
		}
		
		/// <summary>
		/// Also fires when AcquireParameters changes Checked from code, so subscribers can be
		/// notified during parameter loading.
		/// </summary>
		private void CheckBoxPolyline_CheckedChanged(object sender, EventArgs e) {
			raise_AdjustConnectPanel_CheckBoxPolylineCheckedChanged(this, e);
		}
		
		private void ButtonLayerPenColor_Click(object sender, EventArgs e) {
			raise_AdjustConnectPanel_ButtonLayerPenColorClick(this, e);
		}
		
#endregion
	}
}
