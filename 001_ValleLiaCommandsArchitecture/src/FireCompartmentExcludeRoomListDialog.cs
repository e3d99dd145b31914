/*
 * Keeps a list of room names that are left out of damper drawing from one run to the next. Names
 * come from the zones given to the constructor and from the stored list. The excluded list holds
 * the checked names, and KeepChecks must copy the shown checks into it before any FillList
 * rebuild, because the rebuild clears the list box. OK writes excluded to Application.Settings.
 * Select rooms keeps the checks, raises SelectRoomClicked and closes with Cancel; the names picked
 * afterwards can come back through SetList. The second class only passes on its button click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 除外室名リストダイアログです: the rooms (of the drawing, or those seen in the current view) whose checked names
	/// get no damper from the automatic drawing of fire compartment penetrations. OK keeps the checked names in
	/// Application.Settings ("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count" and ".RoomName.n"), where
	/// the command reads them. [Select rooms] closes the dialog for picking rooms in the drawing; the command hands the
	/// picked names back through SetList and shows it again. The start check is kept in Parameters.
	/// </summary>
	public class FireCompartmentExcludeRoomListDialog : Form
	{
		private const string PARAM_COUNT = "Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count";
		private const string PARAM_ROOM = "Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName.";
		private const string PARAM_ON_START = "CmdPanel.FireComPartmentCreateDlg.CheckDispExcludeRoomList";

		/// <summary>
		/// The sorted, distinct, non-empty room names of each range, filled once in the
		/// constructor.
		/// </summary>
		private readonly List<string> allRoomNames;
		private readonly List<string> viewRoomNames;
		/// <summary>
		/// The checked names in the order they were checked. It may hold names that no room of
		/// either range has.
		/// </summary>
		private readonly List<string> excluded = new List<string>();

		private System.Windows.Forms.CheckedListBox listRooms;
		private System.Windows.Forms.CheckBox checkBoxView;
		private System.Windows.Forms.CheckBox checkBoxOnStart;
		private Button buttonSelectRoom;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>[室を選択]ボタンがクリックされた時に発生します</summary>
		public event EventHandler SelectRoomClicked;

		public FireCompartmentExcludeRoomListDialog(List<Zone> allRooms, List<Zone> viewRooms)
		{
			allRoomNames = RoomNames(allRooms);
			viewRoomNames = RoomNames(viewRooms);
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Rooms without fire dampers";
			int count = Settings.GetInt32(PARAM_COUNT, 0);
			for (int i = 0; i < count; i++)
			{
				// Missing or empty entries read as "" and are skipped, as are repeats.
				string name = Settings.GetString(PARAM_ROOM + i, "");
				if (!string.IsNullOrEmpty(name) && !excluded.Contains(name))
					excluded.Add(name);
			}
			checkBoxOnStart.Checked = Parameters.GetBoolean(PARAM_ON_START, true);
			FillList();
		}

		/// <summary>選択された室名を除外する室に加えます</summary>
		public void SetList(List<string> roomNames)
		{
			// Checks made before the pick are kept first, so FillList below does not lose them.
			KeepChecks();
			foreach (string name in roomNames)
			{
				if (!excluded.Contains(name))
					excluded.Add(name);
			}
			FillList();
		}

		private static List<string> RoomNames(List<Zone> rooms)
		{
			List<string> names = new List<string>();
			foreach (Zone zone in rooms)
			{
				// Null zones and rooms without a name are left out, and each name appears only
				// once.
				string name = zone != null ? zone.GetZoneName() : null;
				if (!string.IsNullOrEmpty(name) && !names.Contains(name))
					names.Add(name);
			}
			names.Sort();
			return names;
		}

		/// <summary>The list shows the rooms of the chosen range, and excluded names no room of it has.</summary>
		private void FillList()
		{
			listRooms.Items.Clear();
			List<string> names = new List<string>(checkBoxView.Checked ? viewRoomNames : allRoomNames);
			foreach (string name in excluded)
			{
				// Excluded names outside the range are appended after the sorted rooms, so their
				// checks stay visible and can be changed in either range.
				if (!names.Contains(name))
					names.Add(name);
			}
			foreach (string name in names)
				listRooms.Items.Add(name, excluded.Contains(name));
		}

		/// <summary>Takes the shown checks into the excluded names.</summary>
		private void KeepChecks()
		{
			for (int i = 0; i < listRooms.Items.Count; i++)
			{
				string name = (string)listRooms.Items[i];
				// Removing and then re-adding moves a checked name to the end. Names not shown are
				// left untouched, so switching the range keeps their state.
				excluded.Remove(name);
				if (listRooms.GetItemChecked(i))
					excluded.Add(name);
			}
		}

		private void ButtonOK_Click(object sender, EventArgs e)
		{
			KeepChecks();
			// The count is written first, then entries 0 to Count-1 under RoomName.0, RoomName.1
			// and so on.
			Settings.SetValue(PARAM_COUNT, excluded.Count);
			for (int i = 0; i < excluded.Count; i++)
				Settings.SetValue(PARAM_ROOM + i, excluded[i]);
			Parameters.SetValue(PARAM_ON_START, checkBoxOnStart.Checked);
			DialogResult = DialogResult.OK;
		}

		private void ButtonSelectRoom_Click(object sender, EventArgs e)
		{
			KeepChecks();
			if (SelectRoomClicked != null)
				SelectRoomClicked(this, e);
			DialogResult = DialogResult.Cancel;
		}

		private void InitializeComponent()
		{
			this.listRooms = new System.Windows.Forms.CheckedListBox();
			this.checkBoxView = new System.Windows.Forms.CheckBox();
			this.checkBoxOnStart = new System.Windows.Forms.CheckBox();
			this.buttonSelectRoom = new Button();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.checkBoxView.AutoSize = true;
			this.checkBoxView.Location = new System.Drawing.Point(10, 10);
			this.checkBoxView.Name = "checkBoxView";
			this.checkBoxView.Text = "Rooms in the current view only";
			this.checkBoxView.CheckedChanged += delegate { KeepChecks(); FillList(); };
			this.listRooms.CheckOnClick = true;
			this.listRooms.Location = new System.Drawing.Point(10, 35);
			this.listRooms.Size = new System.Drawing.Size(300, 220);
			this.listRooms.Name = "listRooms";
			this.buttonSelectRoom.Text = "Select rooms";
			this.buttonSelectRoom.Location = new System.Drawing.Point(10, 262);
			this.buttonSelectRoom.Size = new System.Drawing.Size(100, 23);
			this.buttonSelectRoom.Name = "buttonSelectRoom";
			this.buttonSelectRoom.Click += new EventHandler(this.ButtonSelectRoom_Click);
			this.checkBoxOnStart.AutoSize = true;
			this.checkBoxOnStart.Location = new System.Drawing.Point(10, 295);
			this.checkBoxOnStart.Name = "checkBoxOnStart";
			this.checkBoxOnStart.Text = "Show this list at start";
			this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
			this.Controls.AddRange(new Control[] { this.checkBoxView, this.listRooms, this.buttonSelectRoom, this.checkBoxOnStart });
			DialogLayout.SetUp(this, this.buttonOK, this.buttonCancel, new System.Drawing.Size(320, 355), false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

	/// <summary>防火防煙区画貫通部自動作図の作図方法パネルです: the button that opens the list of rooms without dampers.</summary>
	public class FireCompartmentPartsCreateAutoDrawingMethodPanel : UserControl
	{
		private FlatButton buttonExcludeRoomList;

		/// <summary>[除外室名リスト]ボタンがクリックされた時に発生します</summary>
		public event EventHandler OnButtonDispExcludeRoomList_Click;

		public FireCompartmentPartsCreateAutoDrawingMethodPanel()
		{
			this.buttonExcludeRoomList = new FlatButton();
			this.SuspendLayout();
			this.buttonExcludeRoomList.Location = new System.Drawing.Point(3, 3);
			this.buttonExcludeRoomList.Size = new System.Drawing.Size(120, 22);
			this.buttonExcludeRoomList.Name = "buttonExcludeRoomList";
			this.buttonExcludeRoomList.Text = "Room list";
			this.buttonExcludeRoomList.Click += delegate { if (OnButtonDispExcludeRoomList_Click != null) OnButtonDispExcludeRoomList_Click(this, EventArgs.Empty); };
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonExcludeRoomList);
			this.Name = "FireCompartmentPartsCreateAutoDrawingMethodPanel";
			this.Size = new System.Drawing.Size(126, 28);
			this.ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
			Text = "Drawing method";
		}
	}
}
