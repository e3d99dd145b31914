/*
 * Runs a dialog for entering one smoke exhaust area: a base floor, a reference room on that floor,
 * a group, an area name, an area size and a passing air speed. The constructor groups the
 * document's rooms by base floor name once, fills the floor and group lists, and then builds the
 * reference room list for the selected floor. Changing the floor rebuilds that list. Choosing a
 * room other than the leading "なし" entry enables the auto name and auto size check boxes, which
 * copy that room's name and its scaled, rounded area. Closing with OK is refused when auto name is
 * off and the name is empty, and every close stores the air speed as the next default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using Rectangle = System.Drawing.Rectangle;
using Zone = ValleLia.Drawing.Zone;

namespace ValleLia.Commands.Parts {
	public class SmokeExhaustAreaEditAddDialog : Form {
		private ValleLia.Forms.Controls.ValueBox floorNameValueBox;
		private ValleLia.Forms.Controls.ValueBox areaNameValueBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		///	デザイナ変数です。
		///	</summary>
		private ValleLia.Forms.Controls.ValueBox referenceRoomValueBox;
		private ValleLia.Forms.Controls.ValueBox passingAirSpeedValueBox;
		private ValleLia.Forms.Controls.ValueBox areaSizeValueBox;
		private System.Windows.Forms.CheckBox autoAreaNameCheckBox;
		private System.Windows.Forms.CheckBox autoAreaSizeCheckBox;
		private ValleLia.Forms.Controls.ValueBox groupNameValueBox;

		private System.ComponentModel.Container components;
		/// <summary>
		/// Taken from the document and read only in the constructor, to fill the group list.
		/// </summary>
		private ValleLia.Tools.SmokeExhaustAreaSetting smokeExhaustAreaSetting;

		/// <summary>
		/// Maps a base floor name to the rooms on that floor. It is built once in the constructor,
		/// so the reference room list reflects the rooms as they were when the dialog opened.
		/// </summary>
		private Dictionary<string, List<Zone>> roomsByFloor;
		/// <summary>
		/// The fields must be filled in this order. document and roomsByFloor are set before any
		/// floor is selected, because a selection change can run UpdateReferenceRoomComboBox, which
		/// reads roomsByFloor.
		/// </summary>
		public SmokeExhaustAreaEditAddDialog(ValleLia.Drawing.Document document) {
			try {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				this.InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				// Replaces the None border style that InitializeComponent assigns.
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.smokeExhaustAreaSetting = document.SmokeExhaustAreaSetting;

				this.document = document;
				//基準階名の設定
				foreach (FloorHeightSetting.FloorData floorData in document.FloorHeightSetting.GetReverseList()) {
					this.floorNameValueBox.Items.Add(floorData);
				}

				roomsByFloor = new Dictionary<string, List<Zone>>();
				foreach (Zone room in document.GetRoomList(true)) {
					List<Zone> value = null;
					// The first room seen for a floor creates that floor's list, and later rooms
					// are appended to it.
					if (!this.roomsByFloor.TryGetValue(room.BaseFloorName, out value)) {
						// まだ存在していない場合は、新規作成
						value = new List<Zone>();
						this.roomsByFloor[room.BaseFloorName] = value;
					}
					value.Add(room);
				}

				// If the current floor name matches no item, the setter clears the selection, so
				// the fallback below picks the first entry of the reversed floor list.
				this.SelectedBaseFloorName = document.FloorHeightSetting.CurrentFloorName;
				if (this.floorNameValueBox.Items.Count != 0 && this.floorNameValueBox.SelectedIndex == -1) {
					this.floorNameValueBox.SelectedIndex = 0;
				}
				//グループ名の設定
				foreach (ValleLia.Tools.SmokeExhaustAreaGroup group in this.smokeExhaustAreaSetting.GetSortedAreaGroups(true)) {
					this.groupNameValueBox.Items.Add(group.Name);
					// The group with ID 0 is preselected; if several have ID 0, the last one wins.
					if (group.ID == 0) {
						this.SelectedAreaGroupName = group.Name;
					}
				}
				//参照室の設定
				this.UpdateReferenceRoomComboBox();
				
				string parameterName;
				parameterName = "SmokeExhaustArea.DefaultPassingAirSpeed";
				// Uses 10 when no value has been stored; FormClosed writes the value back.
				this.PassingAirSpeed = Parameters.GetDouble(parameterName, 10);
				//フォーカス
				this.areaNameValueBox.Select();
				GC.KeepAlive(this);
			}
			catch {
				base.Dispose(true);
				throw;
			}
		}

		private void DisposeComponents() {
			System.ComponentModel.Container container = this.components;
			if (container != null) {
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		///	デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		///	</summary>
		void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaEditAddDialog));
			this.floorNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.areaNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.referenceRoomValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.passingAirSpeedValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.areaSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.autoAreaNameCheckBox = new System.Windows.Forms.CheckBox();
			this.autoAreaSizeCheckBox = new System.Windows.Forms.CheckBox();
			this.groupNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// floorNameValueBox
			// 
			resources.ApplyResources(this.floorNameValueBox, "floorNameValueBox");
			this.floorNameValueBox.Name = "floorNameValueBox";
			this.floorNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.floorNameValueBox.SelectedIndexChanged += new System.EventHandler(this.FloorNameValueBox_SelectedIndexChanged);
			// 
			// areaNameValueBox
			// 
			resources.ApplyResources(this.areaNameValueBox, "areaNameValueBox");
			this.areaNameValueBox.Name = "areaNameValueBox";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// referenceRoomValueBox
			// 
			resources.ApplyResources(this.referenceRoomValueBox, "referenceRoomValueBox");
			this.referenceRoomValueBox.Name = "referenceRoomValueBox";
			this.referenceRoomValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.referenceRoomValueBox.SelectedIndexChanged += new System.EventHandler(this.ReferenceRoomValueBox_SelectedIndexChanged);
			// 
			// passingAirSpeedValueBox
			// 
			resources.ApplyResources(this.passingAirSpeedValueBox, "passingAirSpeedValueBox");
			this.passingAirSpeedValueBox.Name = "passingAirSpeedValueBox";
			this.passingAirSpeedValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// areaSizeValueBox
			// 
			resources.ApplyResources(this.areaSizeValueBox, "areaSizeValueBox");
			this.areaSizeValueBox.Name = "areaSizeValueBox";
			this.areaSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// autoAreaNameCheckBox
			// 
			resources.ApplyResources(this.autoAreaNameCheckBox, "autoAreaNameCheckBox");
			this.autoAreaNameCheckBox.Name = "autoAreaNameCheckBox";
			this.autoAreaNameCheckBox.UseVisualStyleBackColor = true;
			this.autoAreaNameCheckBox.CheckedChanged += new System.EventHandler(this.AutoAreaNameCheckBox_CheckedChanged);
			// 
			// autoAreaSizeCheckBox
			// 
			resources.ApplyResources(this.autoAreaSizeCheckBox, "autoAreaSizeCheckBox");
			this.autoAreaSizeCheckBox.Name = "autoAreaSizeCheckBox";
			this.autoAreaSizeCheckBox.UseVisualStyleBackColor = true;
			this.autoAreaSizeCheckBox.CheckedChanged += new System.EventHandler(this.AutoAreaSizeCheckBox_CheckedChanged);
			// 
			// groupNameValueBox
			// 
			resources.ApplyResources(this.groupNameValueBox, "groupNameValueBox");
			this.groupNameValueBox.Name = "groupNameValueBox";
			this.groupNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// SmokeExhaustAreaEditAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupNameValueBox);
			this.Controls.Add(this.autoAreaSizeCheckBox);
			this.Controls.Add(this.autoAreaNameCheckBox);
			this.Controls.Add(this.areaSizeValueBox);
			this.Controls.Add(this.passingAirSpeedValueBox);
			this.Controls.Add(this.referenceRoomValueBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.areaNameValueBox);
			this.Controls.Add(this.floorNameValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SmokeExhaustAreaEditAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SmokeExhaustAreaSettingAreaEditDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SmokeExhaustAreaEditAddDialog_FormClosed);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// グループ名
		/// </summary>
		public string SelectedAreaGroupName {
			get {
				string result;
				result = this.groupNameValueBox.Value;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.groupNameValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 基準階
		/// </summary>
		public string SelectedBaseFloorName {
			get {
				// Returns "" when nothing is selected; UpdateReferenceRoomComboBox then finds
				// rooms only if some room has an empty base floor name.
				FloorHeightSetting.FloorData item = this.floorNameValueBox.SelectedItem as FloorHeightSetting.FloorData;
				if (((object)item) == null) {
					GC.KeepAlive(this);
					return "";
				} else {
					return item.Name;
				}
			}
			set {
				// Every item is cast to FloorData, and the first item whose Name matches is
				// selected; no match clears the selection.
				for (int index = 0; index < this.floorNameValueBox.Items.Count; index++) {
					if (((FloorHeightSetting.FloorData)this.floorNameValueBox.Items[index]).Name == value) {
						floorNameValueBox.SelectedIndex = index;
						return;
					}
				}
				floorNameValueBox.SelectedIndex = -1;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 参照室
		/// </summary>
		public Zone SelectedReferenceRoom {
			get {
				if (this.referenceRoomValueBox.SelectedIndex == -1) {
					GC.KeepAlive(this);
					return null;
				}
				// Each item's Value holds "ExternalID,ID", which is parsed back into an EntityKey
				// and looked up in the document. The "なし" entry parses to 0 and 0.
				uint[] uint32s = StringConvert.ToUInt32Array(((ValueListItem)this.referenceRoomValueBox.Items[this.referenceRoomValueBox.SelectedIndex]).Value);
				EntityKey roomKey = new EntityKey(uint32s[0], uint32s[1]);
				Zone refRoom = this.document.FindRoom(roomKey);
				GC.KeepAlive(this);
				return refRoom;
			}
			set {
				// value is dereferenced on every item, so it must be non-null. The two numbers are
				// compared in the order UpdateReferenceRoomComboBox writes them.
				for (int i = 0; i < this.referenceRoomValueBox.Items.Count; i++) {
					uint[] uint32s = StringConvert.ToUInt32Array(((ValueListItem)this.referenceRoomValueBox.Items[i]).Value);
					if (uint32s[0] == value.ExternalID && uint32s[1] == value.ID) {
						this.referenceRoomValueBox.SelectedIndex = i;
						return;
					}
				}
				this.referenceRoomValueBox.SelectedIndex = -1;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// エリア名
		/// </summary>
		public string AreaName {
			get {
				string result;
				result = this.areaNameValueBox.Value;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.areaNameValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// エリア面積
		/// </summary>
		public double AreaSize {
			get {
				double result;
				result = this.areaSizeValueBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.areaSizeValueBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 風速
		/// </summary>
		public double PassingAirSpeed {
			get {
				double result;
				result = this.passingAirSpeedValueBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.passingAirSpeedValueBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// エリア名の自動入力
		/// </summary>
		///	<returns>自動入力にチェックが入っていれば true</returns>
		public bool IsAutoAreaName {
			get {
				bool result;
				result = this.autoAreaNameCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.autoAreaNameCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// エリア面積の自動入力
		/// </summary>
		///	<returns>自動入力にチェックが入っていれば true</returns>
		public bool IsAutoAreaSize {
			get {
				bool result;
				result = this.autoAreaSizeCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.autoAreaSizeCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}
		
		
		//基準階変更時の律速室にアイテム
		private void UpdateReferenceRoomComboBox() {
			// Index 0 is always the "なし" entry; ReferenceRoomValueBox_SelectedIndexChanged treats
			// index 0 as having no reference room.
			this.referenceRoomValueBox.Items.Clear();
			string noneValue = "0,0";
			string noneText = "なし";
			this.referenceRoomValueBox.Items.Add(new ValueListItem(noneText, noneValue));
			this.referenceRoomValueBox.SelectedIndex = 0;

		    List<Zone> roomList = null;
			// A floor with no rooms keeps only the "なし" entry.
			if (!this.roomsByFloor.TryGetValue(SelectedBaseFloorName, out roomList)) {
				GC.KeepAlive(this);
				return;
			}
            uint roomID;
            uint roomExternalID;
			string equalMark;
			string roomName;
			// Each room's item value is ExternalID, a comma, then ID. For example, ExternalID 3
			// and ID 42 give "3,42", which SelectedReferenceRoom splits back into a key.
			foreach (Zone room in roomList) {
				roomID	= room.ID;
				roomExternalID = room.ExternalID;
				equalMark = ",";
				roomName = room.ZoneName;
				this.referenceRoomValueBox.Items.Add(new ValueListItem(roomName,
                    roomExternalID .ToString() + equalMark + roomID.ToString()));
			}
			GC.KeepAlive(this);
		}

		
		//コンボの配置設定
		public void CalcBounds(Rectangle cellBounds, Size size) {
			this.StartPosition = FormStartPosition.Manual;
			Rectangle calcBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			this.Bounds = calcBounds;
			GC.KeepAlive(this);
		}

		//コンボの配置設定
		public void CalcBounds(Rectangle cellBounds) {
			this.StartPosition = FormStartPosition.Manual;

			Rectangle calcBounds;
			Size size = this.Size;
			if (size.Width < cellBounds.Width) {
				size.Width = cellBounds.Width;
			}
			calcBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			this.Bounds = calcBounds;
			GC.KeepAlive(this);
		}
		
		//OK押下時の確認
		private void SmokeExhaustAreaSettingAreaEditDialog_FormClosing(object sender, FormClosingEventArgs e) {
			// Only an OK close is checked; setting e.Cancel keeps the dialog open for correction.
			if (this.DialogResult == DialogResult.OK) {
				//エリア名
				if (!this.IsAutoAreaName && string.IsNullOrEmpty(this.AreaName)) {
					ValleLia.Application.MessageBox.ShowError("エリア名を入力してください", Text);
					e.Cancel = true;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Runs on every close, Cancel included, so an edited speed becomes the default either way.
		/// </summary>
		private void SmokeExhaustAreaEditAddDialog_FormClosed(object sender, FormClosedEventArgs e) {
			string parameterName;
			parameterName = "SmokeExhaustArea.DefaultPassingAirSpeed";
			Parameters.set_Double(parameterName, this.PassingAirSpeed);
			GC.KeepAlive(this);
		}

		/// <summary>
		///	Button をクリックしたときに発生するドロップダウンを閉じます。
		///	</summary>
		private void ReferenceRoomDropperButton_ButtonClick(object sender, EventArgs e) {
			// On a modal form this closes the dialog with Retry, which the caller can tell apart
			// from OK and Cancel.
			this.DialogResult = DialogResult.Retry;
		}
		//自動ラベルのチェック
		private void AutoAreaNameCheckBox_CheckedChanged(object sender, EventArgs e) {
			// Checking the box disables manual entry and copies the room name; unchecking it
			// re-enables the box but leaves the copied text in place.
			this.areaNameValueBox.Enabled = !this.autoAreaNameCheckBox.Checked;
			if (this.autoAreaNameCheckBox.Checked && this.SelectedReferenceRoom != null) {
				string name;
				name = this.SelectedReferenceRoom.ZoneName;

				this.areaNameValueBox.Value = name;
			}
			GC.KeepAlive(this);
		}
		//自動ラベルのチェック
		private void AutoAreaSizeCheckBox_CheckedChanged(object sender, EventArgs e) {
			this.areaSizeValueBox.Enabled = !this.autoAreaSizeCheckBox.Checked;
			if (this.autoAreaSizeCheckBox.Checked && this.SelectedReferenceRoom != null) {
				double size;
				// The room area is divided by 1,000,000 before rounding to 2 places; for example,
				// 12,345,678 becomes 12.345678 before Calc.Round.
				size = this.SelectedReferenceRoom.AreaSize / (1000 * 1000);
				
				this.areaSizeValueBox.ValueDouble = Calc.Round(size, 2);
			}
			GC.KeepAlive(this);
		}
		//参照室切り替え時、自動ラベルのチェック
		private void ReferenceRoomValueBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Any index other than 0, including -1, enables the check boxes. With -1,
			// SelectedReferenceRoom is null, so nothing is copied.
			if (this.referenceRoomValueBox.SelectedIndex != 0) {
				this.autoAreaNameCheckBox.Enabled = true;
				this.autoAreaSizeCheckBox.Enabled = true;
				if (this.autoAreaNameCheckBox.Checked && this.SelectedReferenceRoom != null) {
					string name;
					name = this.SelectedReferenceRoom.ZoneName;

					this.areaNameValueBox.Value = name;
				}
				if (this.autoAreaSizeCheckBox.Checked && this.SelectedReferenceRoom != null) {
					double size;
					size = this.SelectedReferenceRoom.AreaSize / (1000 * 1000);
					
					this.areaSizeValueBox.ValueDouble = Calc.Round(size, 2);
				}
			} else {
				// Unchecking raises the CheckedChanged handlers, which re-enable the name and size
				// boxes for manual entry.
				this.autoAreaNameCheckBox.Enabled = false;
				this.autoAreaSizeCheckBox.Enabled = false;
				this.autoAreaNameCheckBox.Checked = false;
				this.autoAreaSizeCheckBox.Checked = false;
			}
			GC.KeepAlive(this);
		}

		private void FloorNameValueBox_SelectedIndexChanged(object sender, EventArgs e) {
			// Rebuilding the list resets the reference room to "なし", which in turn clears both
			// auto check boxes.
			this.UpdateReferenceRoomComboBox();
		}

		#region Dispose
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// Managed components are released only on an explicit dispose. The finally block
			// ensures the base form is disposed even if a component's Dispose throws.
			if (disposing) {
				try {
				    DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
			    base.Dispose(false);
			}
		}

		#endregion
		
		/// <summary>
		/// Used by SelectedReferenceRoom to resolve the selected item's key to a room.
		/// </summary>
		ValleLia.Drawing.Document document;
	}
}
