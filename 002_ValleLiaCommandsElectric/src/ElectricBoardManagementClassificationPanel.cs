using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 盤の分類パネル: the board classifications of the board management info, and the boards of the
	/// chosen one in their order. Choosing a classification or a board raises BoardClassificationSelected
	/// or BoardSelected, unless the choice was made by code (SetSelected... without executeEvent).
	/// </summary>
	public class ElectricBoardManagementClassificationPanel : UserControl
	{
		private ComboBox classificationComboBox;
		private ListBox boardListBox;
		private ElectricBoardManagementInfo boardManagementInfo;
		private bool skipEvent;

		public event EventHandler BoardClassificationSelected;
		public event EventHandler BoardSelected;

		public ElectricBoardManagementClassificationPanel(ElectricBoardManagementInfo boardManagementInfo)
		{
			this.boardManagementInfo = boardManagementInfo;
			this.classificationComboBox = new ComboBox();
			this.classificationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.classificationComboBox.Dock = DockStyle.Top;
			this.classificationComboBox.SelectedIndexChanged += delegate
			{
				this.FillBoards();
				this.Raise(this.BoardClassificationSelected);
			};
			this.boardListBox = new ListBox();
			this.boardListBox.Dock = DockStyle.Fill;
			this.boardListBox.IntegralHeight = false;
			this.boardListBox.SelectedIndexChanged += delegate { this.Raise(this.BoardSelected); };
			this.Controls.Add(this.boardListBox);
			this.Controls.Add(this.classificationComboBox);
			this.UpdateClassifications();
		}

		private class Item
		{
			public readonly uint ID;
			private readonly string name;
			public Item(uint id, string name) { this.ID = id; this.name = name; }
			public override string ToString() { return this.name; }
		}

		/// <summary>0 when none is chosen.</summary>
		public uint SelectedBoardClassificationID
		{
			get { Item item = this.classificationComboBox.SelectedItem as Item; return item != null ? item.ID : 0; }
		}

		/// <summary>0 when none is chosen.</summary>
		public uint SelectedBoardID
		{
			get { Item item = this.boardListBox.SelectedItem as Item; return item != null ? item.ID : 0; }
		}

		/// <summary>Reads the classifications and their boards again, keeping the choice where it still exists.</summary>
		public void UpdateClassifications()
		{
			uint classificationID = this.SelectedBoardClassificationID;
			uint boardID = this.SelectedBoardID;
			this.skipEvent = true;
			this.classificationComboBox.Items.Clear();
			foreach (ElectricBoardClassificationItem item in this.boardManagementInfo.BoardClassificationItems)
			{
				int index = this.classificationComboBox.Items.Add(new Item(item.ID, item.Name));
				if (item.ID == classificationID)
				{
					this.classificationComboBox.SelectedIndex = index;
				}
			}
			if (this.classificationComboBox.SelectedIndex < 0 && this.classificationComboBox.Items.Count > 0)
			{
				this.classificationComboBox.SelectedIndex = 0;
			}
			this.FillBoards();
			this.SelectBoard(boardID);
			this.skipEvent = false;
		}

		public void SetSelectedBoardClassificationID(uint boardClassificationID)
		{
			this.skipEvent = true;
			for (int i = 0; i < this.classificationComboBox.Items.Count; i++)
			{
				if (((Item)this.classificationComboBox.Items[i]).ID == boardClassificationID)
				{
					this.classificationComboBox.SelectedIndex = i;
				}
			}
			// The board list is read again even when the classification stays, since its boards may have changed.
			this.FillBoards();
			this.skipEvent = false;
		}

		/// <summary>
		/// Chooses the board, and its classification first. force (or executeEvent) raises BoardSelected
		/// as a pick in the list does; otherwise the tables are left as they are.
		/// </summary>
		public void SetSelectedBoardID(uint boardID, bool force = false, bool executeEvent = false)
		{
			ElectricBoardManagementInfoBoardItem boardItem = this.boardManagementInfo.get_BoardItem(boardID);
			if (boardItem != null && boardItem.BoardClassificationID != this.SelectedBoardClassificationID)
			{
				this.SetSelectedBoardClassificationID(boardItem.BoardClassificationID);
			}
			this.skipEvent = true;
			this.SelectBoard(boardID);
			this.skipEvent = false;
			if (force || executeEvent)
			{
				this.Raise(this.BoardSelected);
			}
		}

		private void SelectBoard(uint boardID)
		{
			this.boardListBox.SelectedIndex = -1;
			for (int i = 0; i < this.boardListBox.Items.Count; i++)
			{
				if (((Item)this.boardListBox.Items[i]).ID == boardID)
				{
					this.boardListBox.SelectedIndex = i;
				}
			}
		}

		private void FillBoards()
		{
			bool skip = this.skipEvent;
			this.skipEvent = true;
			this.boardListBox.Items.Clear();
			ElectricBoardClassificationItem classification = null;
			if (this.boardManagementInfo.TryGetBoardClassificationItem(this.SelectedBoardClassificationID, ref classification))
			{
				foreach (ElectricBoardManagementInfoBoardItem board in classification.BoardItems)
				{
					this.boardListBox.Items.Add(new Item(board.ID, board.Name));
				}
			}
			this.skipEvent = skip;
		}

		private void Raise(EventHandler handler)
		{
			if (!this.skipEvent && handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
