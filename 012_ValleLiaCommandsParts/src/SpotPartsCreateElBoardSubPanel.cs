/*
 * Lets the user choose a board classification from a fixed drop-down, type or pick a board name
 * from a remembered history, and toggle name display, all persisted through Parameters. The
 * constructor fills the classification list. AcquireParameters and UpdateParameters call
 * LastIndexOf on itemFullID, so SetItemFullID has to run before them. AcquireParameters restores
 * the classification, the history and the last name, defaulting to the parts name. SetBoardName
 * records a user-chosen name at the front of the history, and UpdateParameters writes the
 * classification and up to 20 history names back.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	public class SpotPartsCreateElBoardSubPanel : UserControl, ICommandChildPanel
	{
		private global::ValleLia.Forms.Controls.ValueBox boardClassComboBox;

		private global::ValleLia.Forms.Controls.ValueBox boardNameComboBox;

		private CheckBox dispNameCheckBox;

		private Container components;

		/// <summary>
		/// Name history, most recent first; it can grow past 20 entries, but only the first 20 are
		/// shown or stored.
		/// </summary>
		private List<string> names;

		private string itemFullID;

		private string partsName;

		/// <summary>
		/// True while the name box holds the parts-name default rather than a stored or
		/// user-entered name; SetBoardName records nothing while it is set.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		private bool isPartsName;

		/// <summary>
		/// Set around programmatic writes to BoardName so that BoardNameComboBox_ValueChanged
		/// leaves isPartsName alone.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)]
		private bool skipEvent;

		private ElectricBoardManagementInfo boardManagementInfo;

		public string BoardName
		{
			get
			{
				string value = boardNameComboBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				boardNameComboBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns the ID of the selected classification item, or 0 when nothing is selected. The
		/// setter selects the first item with a matching ID, and sets index -1 when no item
		/// matches.
		/// </summary>
		public uint BoardClassificationID
		{
			get
			{
				if (boardClassComboBox.SelectedIndex >= 0)
				{
					if (boardClassComboBox.SelectedIndex < ((System.Collections.ArrayList)boardClassComboBox.Items).Count)
					{
						uint id = ((ElectricBoardClassificationItem)((System.Collections.ArrayList)boardClassComboBox.Items)[boardClassComboBox.SelectedIndex]).ID;
						GC.KeepAlive(this);
						return id;
					}
				}
				GC.KeepAlive(this);
				return 0u;
			}
			set
			{
				for (int itemIndex = 0; itemIndex < ((System.Collections.ArrayList)boardClassComboBox.Items).Count; itemIndex++)
				{
					if (((ElectricBoardClassificationItem)((System.Collections.ArrayList)boardClassComboBox.Items)[itemIndex]).ID == value)
					{
						boardClassComboBox.SelectedIndex = itemIndex;
						return;
					}
				}
				boardClassComboBox.SelectedIndex = -1;
				GC.KeepAlive(this);
			}
		}

		public List<string> Names
		{
			get
			{
				return names;
			}
			set
			{
				names = value;
			}
		}

		public bool IsPartsName
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isPartsName;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				isPartsName = value;
			}
		}

		public bool SkipEvent
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return skipEvent;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				skipEvent = value;
			}
		}

		public bool DispName
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isChecked = dispNameCheckBox.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				dispNameCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public ElectricBoardManagementInfo BoardManagementInfo
		{
			get
			{
				return boardManagementInfo;
			}
			// Stores the result of value.Clone(). The classification drop-down is filled only by
			// the constructor, so assigning here does not change its items.
			set
			{
				boardManagementInfo = value.Clone();
				GC.KeepAlive(this);
			}
		}

		public SpotPartsCreateElBoardSubPanel(ElectricBoardManagementInfo boardManagementInfo)
		{
			bool constructed = default(bool);
			try
			{
				InitializeComponent();
				names = new List<string>();
				this.boardManagementInfo = boardManagementInfo;
				foreach (ElectricBoardClassificationItem boardClassificationItem in boardManagementInfo.BoardClassificationItems)
				{
					((System.Collections.ArrayList)boardClassComboBox.Items).Add((object)boardClassificationItem);
				}
				if (boardClassComboBox.SelectedIndex < 0 && ((System.Collections.ArrayList)boardClassComboBox.Items).Count >= 1)
				{
					boardClassComboBox.SelectedIndex = 0;
				}
				((UserControl)this).Text = "盤名称";
				constructed = true;
			}
			finally
			{
				// If any step above throws, constructed stays false and the partly built control
				// is disposed before the exception propagates.
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					Container container = components;
					if (container != null)
					{
						((IDisposable)container).Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SpotPartsCreateElBoardSubPanel));
			boardClassComboBox = new global::ValleLia.Forms.Controls.ValueBox();
			boardNameComboBox = new global::ValleLia.Forms.Controls.ValueBox();
			dispNameCheckBox = new CheckBox();
			((Control)this).SuspendLayout();
			resources.ApplyResources((object)boardClassComboBox, "boardClassComboBox");
			((Control)boardClassComboBox).Name = "boardClassComboBox";
			((global::ValleLia.Forms.Controls.ValueBox)boardClassComboBox).Style = ValueBoxStyle.DropDownList;
			resources.ApplyResources((object)boardNameComboBox, "boardNameComboBox");
			((Control)boardNameComboBox).Name = "boardNameComboBox";
			((global::ValleLia.Forms.Controls.ValueBox)boardNameComboBox).Style = ValueBoxStyle.DropDown;
			((global::ValleLia.Forms.Controls.ValueBox)boardNameComboBox).ValueChanged += new EventHandler(BoardNameComboBox_ValueChanged);
			resources.ApplyResources((object)dispNameCheckBox, "dispNameCheckBox");
			((Control)dispNameCheckBox).Name = "dispNameCheckBox";
			((ButtonBase)dispNameCheckBox).UseVisualStyleBackColor = true;
			resources.ApplyResources((object)this, "$this");
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).Controls.Add((Control)(object)dispNameCheckBox);
			((Control)this).Controls.Add((Control)(object)boardNameComboBox);
			((Control)this).Controls.Add((Control)(object)boardClassComboBox);
			((Control)this).Name = "SpotPartsCreateElBoardSubPanel";
			((Control)this).ResumeLayout(false);
			((Control)this).PerformLayout();
		}

		/// <summary>
		/// Moves the current name to the front of the history: [A, B, C] with B entered becomes [B,
		/// A, C], and a new D gives [D, A, B, C]. It then refreshes the list and stores the name as
		/// this item's last name.
		/// </summary>
		public void SetBoardName()
		{
			if (!isPartsName)
			{
				string boardName = BoardName;
				if (names.Contains(boardName))
				{
					names.Remove(boardName);
				}
				if (names.Count > 0)
				{
					names.Insert(0, boardName);
				}
				else
				{
					names.Add(boardName);
				}
				UpdateComboBox();
				string registryKeyName = "SpotPartsCreateElBoardSubPanel.LastName." + itemFullID;
				Parameters.set_String(registryKeyName, boardName);
				GC.KeepAlive(this);
			}
		}

		public void SetItemFullID(string itemFullID, string partsName)
		{
			this.itemFullID = itemFullID;
			this.partsName = partsName;
		}

		/// <summary>
		/// Refills the name drop-down with at most the first 20 history entries (25 names show
		/// entries 0 to 19) and selects the first one; an empty history sets no selection.
		/// </summary>
		public void UpdateComboBox()
		{
			boardNameComboBox.Items.Clear();
			int nameIndex = 0;
			if (nameIndex < names.Count)
			{
				while (true)
				{
					List<string> list = names;
					((System.Collections.ArrayList)boardNameComboBox.Items).Add((object)list[nameIndex]);
					nameIndex++;
					if (nameIndex >= 20 || nameIndex >= names.Count)
					{
						break;
					}
				}
			}
			if (((System.Collections.ArrayList)boardNameComboBox.Items).Count > 0)
			{
				boardNameComboBox.SelectedIndex = 0;
			}
			GC.KeepAlive(this);
		}

		public void SetComboBoxText(string value)
		{
			boardNameComboBox.Text = value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The history entries read here are appended to whatever names already holds.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string registryKeyName = "SpotPartsCreateElBoardSubPanel.";
			DispName = Parameters.GetBoolean(registryKeyName + "DispName", false);
			// The classification is remembered per parent of itemFullID: for A\B\C the key suffix
			// is A\B, and an ID with no backslash is used whole.
			string classificationKey = itemFullID;
			int separatorIndex = itemFullID.LastIndexOf('\\');
			if (separatorIndex >= 0)
			{
				classificationKey = itemFullID.Substring(0, separatorIndex);
			}
			string classificationName = Parameters.GetString(registryKeyName + "LastClassificationName." + classificationKey, "");
			// An empty stored name, or one no longer defined, falls back to the first
			// classification ID. The fallback is skipped when that ID list is empty.
			if (string.IsNullOrEmpty(classificationName) && boardManagementInfo.BoardClassificationIDs.Count >= 1)
			{
				BoardClassificationID = boardManagementInfo.BoardClassificationIDs[0];
			}
			else
			{
				ElectricBoardClassificationItem item = null;
				if (boardManagementInfo.TryGetBoardClassificationItem(classificationName, ref item))
				{
					BoardClassificationID = item.ID;
				}
				else if (boardManagementInfo.BoardClassificationIDs.Count >= 1)
				{
					BoardClassificationID = boardManagementInfo.BoardClassificationIDs[0];
				}
			}
			int nameCount = Parameters.GetInt32(registryKeyName + "NameCount", 0);
			for (int i = 0; i < nameCount; i++)
			{
				string value = Parameters.GetString(registryKeyName + "Name." + i, "");
				names.Add(value);
			}
			UpdateComboBox();
			string text = Parameters.GetString(registryKeyName + "LastName." + itemFullID, "");
			// With no stored last name, the parts name becomes the default and isPartsName is set,
			// so SetBoardName won't record it until the user edits the name.
			if (string.IsNullOrEmpty(text))
			{
				text = partsName;
				isPartsName = true;
			}
			else
			{
				isPartsName = false;
			}
			skipEvent = true;
			BoardName = text;
			skipEvent = false;
		}

		public virtual void UpdateParameters()
		{
			string registryKeyName = "SpotPartsCreateElBoardSubPanel.";
			Parameters.set_Boolean(registryKeyName + "DispName", DispName);
			ElectricBoardClassificationItem item = null;
			if (boardManagementInfo.TryGetBoardClassificationItem(BoardClassificationID, ref item))
			{
				string text = itemFullID;
				int separatorIndex = text.LastIndexOf('\\');
				if (separatorIndex >= 0)
				{
					text = itemFullID.Substring(0, separatorIndex);
				}
				Parameters.set_String(registryKeyName + "LastClassificationName." + text, item.Name);
			}
			int nameCount = names.Count;
			// Caps the stored history at 20: with 25 names, NameCount becomes 20 and keys Name.0
			// to Name.19 are written.
			int cappedCount = ((nameCount <= 20) ? nameCount : 20);
			nameCount = cappedCount;
			Parameters.set_Int32(registryKeyName + "NameCount", nameCount);
			for (int i = 0; i < nameCount; i++)
			{
				List<string> list = names;
				Parameters.set_String(registryKeyName + "Name." + i, list[i]);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Any value change not made under skipEvent counts as a user edit and clears isPartsName,
		/// which lets SetBoardName record the name.
		/// </summary>
		private void BoardNameComboBox_ValueChanged(object sender, EventArgs e)
		{
			if (!skipEvent)
			{
				isPartsName = false;
			}
		}
	}
}
