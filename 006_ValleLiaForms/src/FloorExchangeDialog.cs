/*
 * Shows a two-column grid that pairs each floor of an original floor-height setting with a floor
 * name picked from a changed setting, and converts between that grid and a FloorExchangeSetting.
 * The caller constructs the dialog with both settings, calls SetFloorExchangeSetting to build the
 * rows, and after closing reads the result through GetFloorExchangeSetting. As rows are added,
 * each second-column cell's drop-down button is wired to DropDownFloor, which opens a list of
 * changed floor names; FloorSelected writes the chosen name into the current cell. Closing with OK
 * is refused while any target cell is empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Forms{
/// <summary>
/// フロア読み替えダイアログ
/// </summary>
public class FloorExchangeDialog : Form{
	FloorHeightSetting originalFloorHeightSetting;
	FloorHeightSetting changedfloorHeightSetting;
	public FloorExchangeDialog(FloorHeightSetting original,FloorHeightSetting changed){
		InitializeComponent();
		// InitializeComponent sets the border style to None, so it is set again here, after that
		// call.
		FormBorderStyle=FormBorderStyle.FixedDialog;
		DpiHelper.SetupDefaultFont(this);

		//元のフロアリストの追加
		DataGridViewCustomTextColumn column1=new DataGridViewCustomTextColumn();
		column1.Name="ExternalDocumentFloorColumn";
		column1.HeaderText="元のフロア";
		column1.SortMode=DataGridViewColumnSortMode.NotSortable;
		column1.AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill;
		// Cells in this column cannot be typed into; the value comes only from the row data.
		column1.ReadOnly=true;
		floorDataGridView.Columns.Add(column1);

		//現在編集しているフロアリストの追加
		DataGridViewCustomTextColumn column2=new DataGridViewCustomTextColumn();
		column2.Name="CurrentDocumentFloorColumn";
		column2.HeaderText="変更後のフロア";
		column2.SortMode=DataGridViewColumnSortMode.NotSortable;
		column2.AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill;
		// Typing is blocked; a target name is set only from the drop-down list, whose selection
		// FloorSelected assigns in code.
		column2.ReadOnly=true;
		// The drop-down button raises DropDownButtonClicked, which FloorDataGridView_RowsAdded
		// hooks to DropDownFloor.
		column2.ShowDropDownButton=true;
		floorDataGridView.Columns.Add(column2);

		originalFloorHeightSetting=original;
		changedfloorHeightSetting=changed;
	}
/// <summary>
/// フロア読み替えのセッティングデータを取得する
/// </summary>
	public FloorExchangeSetting GetFloorExchangeSetting(){
		FloorExchangeSetting setting=new FloorExchangeSetting();
		// Rows are built from the highest floor index down, so walking them backwards adds pairs
		// in ascending floor order; with 3 floors the rows hold floors 2,1,0 and this loop visits
		// 0,1,2.
		for(int i=floorDataGridView.RowCount-1;i>=0;i--){
			string oldFloor=floorDataGridView[0,i].Value as string;
			string newFloor=floorDataGridView[1,i].Value as string;
			// A row with either name empty is left out of the result.
			if(!string.IsNullOrEmpty(oldFloor) && !string.IsNullOrEmpty(newFloor)){
				setting.Add(oldFloor,newFloor);
				// Only the base-floor row is made read-only in SetFloorExchangeSetting, so this
				// carries the base floor back out.
				if(floorDataGridView.Rows[i].ReadOnly){
					setting.BaseFloor=oldFloor;
				}
			}
		}
		return setting;
	}
/// <summary>
/// フロア読み替えのセッティングデータをセットする
/// </summary>
	public void SetFloorExchangeSetting(FloorExchangeSetting setting){
		// Clearing first lets repeated calls rebuild the list instead of appending to it.
		floorDataGridView.Rows.Clear();
		//元のフロア数はリストの行数になる
		for(int i=originalFloorHeightSetting.FloorCount-1;i>=0;i--){
			//元のフロア名
			string oldFloor=originalFloorHeightSetting.get_FloorName(i);
			//元のフロア名に対する読み替えフロア名
			string newFloor="";
			if(setting.Contains(oldFloor)){
				newFloor=setting.Exchange(oldFloor);
				//存在しないフロア名は破棄する
				if(!changedfloorHeightSetting.Contains(newFloor)){
					newFloor="";
				}
			}
			//リストに要素を追加
			int index=floorDataGridView.Rows.Add(
				new object[]{oldFloor,newFloor}
			);
			if(oldFloor==setting.BaseFloor){
				// The base floor's mapping is locked and its drop-down button hidden, so the user
				// cannot change it.
				floorDataGridView.Rows[index].ReadOnly=true;
				DataGridViewCustomTextCell cell=floorDataGridView[1,index] as DataGridViewCustomTextCell;
				if(cell!=null){
					cell.ShowDropDownButton=false;
				}
			}
		}
	}
/// <summary>
/// フォームを閉じる
/// </summary>
	protected override void OnFormClosing(FormClosingEventArgs e){
		// Only OK is checked; Cancel or closing the window skips validation.
		if(DialogResult==DialogResult.OK){
			for(int i=0;i<floorDataGridView.RowCount;i++){
				if(string.IsNullOrEmpty(floorDataGridView[1,i].Value as string)){
					// The first empty target cell is made current so the warning points at it, and
					// e.Cancel keeps the dialog open.
					floorDataGridView.CurrentCell=floorDataGridView[1,i];
					ValleLia.Application.MessageBox.ShowWarning("変更後のフロアが選択されていません。",Text);
					e.Cancel=true;
					return;
				}
			}
		}
	}
/// <summary>
/// フロアドロップダウンの表示
/// </summary>
	void DropDownFloor(object sender,DataGridViewCellEventArgs e){
		DataGridViewCustomTextCell cell=sender as DataGridViewCustomTextCell;
		if(cell!=null){
			//セルの表示位置を取得
			Rectangle rect=floorDataGridView.GetCellDisplayRectangle(cell.ColumnIndex,cell.RowIndex,true);
			//グリッドの位置をスクリーン座標に変換して加算する
			Point point=PointToScreen(floorDataGridView.Location);
			// The cell rectangle is relative to the grid; adding the grid's screen position gives
			// screen coordinates for CalcBounds.
			rect.Offset(point);
			//ドロップダウン領域をフォーム上に開くためのLIST BOXを作成しイベントを登録
			DropDownFormListBox dropDownList=new DropDownFormListBox();
			dropDownList.SetDropDownItems(changedfloorHeightSetting.GetNamesArray());
			dropDownList.CalcBounds(rect);
			// The chosen item is applied by FloorSelected to whichever cell is current at the time
			// of selection.
			dropDownList.Selected+=FloorSelected;
			dropDownList.Show();
		}
	}
/// <summary>
/// フロアの選択終了
/// </summary>
	void FloorSelected(object sender,SelectedIndexEventArgs e){
		// A negative index or one past the name list is ignored, as is a selection when no cell is
		// current.
		if(e.Index<0){
			return;
		}
		string[] lst=changedfloorHeightSetting.GetNamesArray();
		if(e.Index>=lst.Length){
			return;
		}
		DataGridViewCell current=floorDataGridView.CurrentCell;
		if(current==null){
			return;
		}
		current.Value=lst[e.Index];
	}
/// <summary>
/// フロアリストにアイテムが追加されたらイベントを登録する
/// </summary>
	void FloorDataGridView_RowsAdded(object sender,DataGridViewRowsAddedEventArgs e){
		// For RowIndex 3 and RowCount 2, last is 4, so rows 3 and 4 are hooked.
		int last=e.RowIndex+e.RowCount-1;
		for(int i=e.RowIndex;i<=last;i++){
			//ドロップダウン付きのテキストセルならイベントを登録する
			DataGridViewCustomTextCell cell=floorDataGridView.Rows[i].Cells[1] as DataGridViewCustomTextCell;
			if(cell!=null){
				cell.DropDownButtonClicked+=DropDownFloor;
			}
		}
	}

#region 自動生成部分
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		/// <remarks>
		/// ユーザが自分のクラスに何か挿入した場合は、必要に応じて失われる場合があります。
		/// </remarks>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.DataGridView floorDataGridView;


		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージアリソースが破棄される場合 true、破棄されない場合は false です。</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				try {
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}finally{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Forms.FloorExchangeDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.floorDataGridView = new ValleLia.Forms.Controls.DataGridView();
			((System.ComponentModel.ISupportInitialize)this.floorDataGridView).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// floorDataGridView
			// 
			this.floorDataGridView.AllowUserToAddRows = false;
			this.floorDataGridView.AllowUserToDeleteRows = false;
			this.floorDataGridView.AllowUserToResizeColumns = false;
			this.floorDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.floorDataGridView, "floorDataGridView");
			this.floorDataGridView.MultiSelect = false;
			this.floorDataGridView.Name = "floorDataGridView";
			this.floorDataGridView.RowHeadersVisible = false;
			this.floorDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.floorDataGridView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.FloorDataGridView_RowsAdded);
			// 
			// FloorExchangeDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.floorDataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FloorExchangeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.floorDataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

#endregion
}//class
}//namespace
