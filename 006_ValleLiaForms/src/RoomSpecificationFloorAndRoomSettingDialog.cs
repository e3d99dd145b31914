/*
 * A dialog for picking a group, a floor and a room from dropdown lists to add or edit room names
 * or room specification links. The constructor fills the lists and sets the title from the Mode.
 * Before showing, the caller may set SelectedIndexes and UsedGroups. When entries are selected,
 * Shown pre-fills the values they share and records them in BfEditGroup and bfEditKeyPair. On OK,
 * FormClosing validates the chosen floor and room against usedRoomKeyPairs and cancels the close
 * on a conflict.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.Linq;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Forms
{
	public class RoomSpecificationFloorAndRoomSettingDialog : Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// LinkEdit hides the group box and skips the duplicate checks; Add and Edit differ here
		/// only in the title.
		/// </summary>
		public enum Mode
		{
			Add,
			Edit,
			LinkEdit
		}

		private Button buttonCancel;

		private Button buttonOK;

		private ValueBox floorValueBox;

		private ValueBox roomValueBox;

		private ValueBox groupValueBox;

        private IContainer components;

		/// <summary>
		/// Indexes into usedRoomKeyPairs and UsedGroups for the entries being edited; null or empty
		/// takes the defaulting path in Shown.
		/// </summary>
		public int[] SelectedIndexes;

		/// <summary>
		/// Matched to usedRoomKeyPairs by index. An index beyond its length counts as having no
		/// group.
		/// </summary>
		public string[] UsedGroups;

		public string BfEditGroup;

		/// <summary>
		/// Stays null unless Shown runs with a selection. It then holds the shared floor and room,
		/// left empty where the selected entries differ.
		/// </summary>
		private FloorAndRoomKeyPair bfEditKeyPair;

		private FloorAndRoomKeyPair[] usedRoomKeyPairs;

		private Mode dialogMode;

		public string Group
		{
			get
			{
                var ret = groupValueBox.Value;
				return ret;
			}
			set
			{
				groupValueBox.Value = value;
			}
		}

		public string Floor
		{
			get
			{
                var ret = floorValueBox.Value;
				return ret;
			}
			set
			{
				floorValueBox.Value = value;
			}
		}

		public string Room
		{
			get
			{
                var ret = roomValueBox.Value;
				return ret;
			}
		}

		public RoomSpecificationFloorAndRoomSettingDialog(string[] groups, string[] floors, string[] rooms, FloorAndRoomKeyPair[] usedRoomKeyPairs, Mode dialogMode)
		{
			try
			{
				InitializeComponent();
				FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				// groups may be null; floors and rooms are added without a null check.
				if (groups != null)
				{
					groupValueBox.Items.AddRange(groups);
				}
				floorValueBox.Items.AddRange(floors);
				roomValueBox.Items.AddRange(rooms);
				this.usedRoomKeyPairs = usedRoomKeyPairs;
				this.dialogMode = dialogMode;
				switch (dialogMode)
				{
				case Mode.Add:
					Text = "部屋名の追加";
					break;
				case Mode.Edit:
					Text = "部屋名の編集";
					break;
				case Mode.LinkEdit:
					Text = "部屋諸元のリンクの編集";
					break;
				}
			}
			catch
			{
                Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RoomSpecificationFloorAndRoomSettingDialog));
			buttonCancel = new Button();
			buttonOK = new Button();
			floorValueBox = new ValueBox();
			roomValueBox = new ValueBox();
			groupValueBox = new ValueBox();
			SuspendLayout();
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(buttonOK, "buttonOK");
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Name = "buttonOK";
			buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(floorValueBox, "floorValueBox");
			floorValueBox.Name = "floorValueBox";
			floorValueBox.Style = ValueBoxStyle.DropdownList;
			resources.ApplyResources(roomValueBox, "roomValueBox");
			roomValueBox.Name = "roomValueBox";
			roomValueBox.Style = ValueBoxStyle.DropdownList;
			resources.ApplyResources(groupValueBox, "groupValueBox");
			groupValueBox.Name = "groupValueBox";
			groupValueBox.Style = ValueBoxStyle.DropdownList;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = buttonCancel;
			Controls.Add(groupValueBox);
			Controls.Add(roomValueBox);
			Controls.Add(floorValueBox);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "RoomSpecificationFloorAndRoomSettingDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(RoomSpecificationFloorAndRoomSettingDialog_FormClosing);
			Shown += new System.EventHandler(RoomSpecificationFloorAndRoomSettingDialog_Shown);
			ResumeLayout(false);
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(groupValueBox, 0);
			list.Add(floorValueBox, 0);
			list.Add(roomValueBox, 0);
		}

		private void RoomSpecificationFloorAndRoomSettingDialog_Shown(object sender, System.EventArgs e)
		{
			// Shifts the floor and room boxes up by the hidden group box's height and shrinks the
			// form by the same amount.
			if (dialogMode == Mode.LinkEdit)
			{
				groupValueBox.Visible = false;
				floorValueBox.Location = new Point(floorValueBox.Location.X, floorValueBox.Location.Y - groupValueBox.Height);
				roomValueBox.Location = new Point(roomValueBox.Location.X, roomValueBox.Location.Y - groupValueBox.Height);
				Size = new Size(Size.Width, Size.Height - groupValueBox.Height);
			}
            if (SelectedIndexes != null && SelectedIndexes.Length > 0)
			{
				// The first selection seeds each value, and any later entry that differs blanks
				// it. Example: floors "1F","1F" with rooms "A","B" yield floor "1F" and an empty
				// room.
				int firstIndex = SelectedIndexes[0];
				string group = string.Empty;
				if (UsedGroups != null && firstIndex < UsedGroups.Length)
				{
					group = UsedGroups[firstIndex];
				}
				FloorAndRoomKeyPair firstKeyPair = usedRoomKeyPairs[firstIndex];
				string floor = firstKeyPair.Floor;
				string room = firstKeyPair.Room;

				for (int i = 1; i < SelectedIndexes.Length; i++)
				{
					int index = SelectedIndexes[i];
					// Once a value is blank it stays blank. This also means UsedGroups is never
					// read when it is null, because group is then already empty.
					if (!string.IsNullOrEmpty(group) && (index >= UsedGroups.Length || group != UsedGroups[index]))
					{
						group = string.Empty;
					}
					if (!string.IsNullOrEmpty(floor) && floor != usedRoomKeyPairs[index].Floor)
					{
						floor = string.Empty;
					}
					if (!string.IsNullOrEmpty(room) && room != usedRoomKeyPairs[index].Room)
					{
						room = string.Empty;
					}
				}
				groupValueBox.Value = group;
				floorValueBox.Value = floor;
				roomValueBox.Value = room;
				BfEditGroup = group;
                this.bfEditKeyPair = new FloorAndRoomKeyPair(floor, room);
			}
			else
			{
				// Without a selection, the group and floor fall back to the first list item when
				// the current value is not in the list.
				if (groupValueBox.Items.IndexOf(Group) < 0)
				{
					groupValueBox.SelectedIndex = 0;
				}
				if (floorValueBox.Items.IndexOf(Floor) < 0)
				{
					floorValueBox.SelectedIndex = 0;
				}
				roomValueBox.Focus();
			}
		}

		private void RoomSpecificationFloorAndRoomSettingDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			// Handles a multi-entry edit where the floor or room was left blank because the
			// entries differed. Each selected entry takes the new value where one was given and
			// keeps its own otherwise; unselected entries are unchanged. The close fails if
			// FloorAndRoomKeyPair equality then finds fewer distinct pairs. Example:
			// (1F,A),(1F,B),(2F,A) with the first two set to floor 2F gives two distinct pairs for
			// three entries, so it fails.
			if (bfEditKeyPair != null && (string.IsNullOrEmpty(bfEditKeyPair.Floor) || string.IsNullOrEmpty(bfEditKeyPair.Room)))
			{
				if (dialogMode == Mode.LinkEdit)
				{
					return;
				}
				List<FloorAndRoomKeyPair> keyPairs = new List<FloorAndRoomKeyPair>();
				for (int i = 0; i < usedRoomKeyPairs.Length; i++)
				{
					if (Array.IndexOf(SelectedIndexes, i) >= 0)
					{
						string room = string.IsNullOrEmpty(Room) ? usedRoomKeyPairs[i].Room : Room;
						string floor = string.IsNullOrEmpty(Floor) ? usedRoomKeyPairs[i].Floor : Floor;
						keyPairs.Add(new FloorAndRoomKeyPair(floor, room));
					}
					else
					{
						keyPairs.Add(usedRoomKeyPairs[i]);
					}
				}
				if (keyPairs.Distinct().Count() != usedRoomKeyPairs.Length)
				{
					MessageBox.ShowError("指定されたフロア名・部屋名は既に使用されています。", Text);
					e.Cancel = true;
				}
				return;
			}
			// Otherwise both fields are required, and focus moves to the first empty one.
			if (string.IsNullOrEmpty(Floor))
			{
				MessageBox.ShowError("フロア名が入力されていません。", Text);
				e.Cancel = true;
				floorValueBox.Focus();
			}
			else if (string.IsNullOrEmpty(Room))
			{
				MessageBox.ShowError("部屋名が入力されていません。", Text);
				e.Cancel = true;
				roomValueBox.Focus();
			}
			else if (dialogMode != Mode.LinkEdit)
			{
				FloorAndRoomKeyPair item = new FloorAndRoomKeyPair(Floor, Room);
				// A pair already in use is rejected unless it equals the pair being edited, so
				// saving an entry unchanged passes.
				if (Array.IndexOf(usedRoomKeyPairs, item) >= 0 && (bfEditKeyPair == null || !bfEditKeyPair.Equals(item)))
				{
					MessageBox.ShowError("指定されたフロア名・部屋名は既に使用されています。", Text);
					e.Cancel = true;
				}
			}
		}
	}
}
