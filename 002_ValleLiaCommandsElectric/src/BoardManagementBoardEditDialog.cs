/*
 * Shows a modal dialog for adding or editing a board, where the user picks a classification from
 * the management info's list and, unless classOnly is set, enters a board name. The constructor
 * fills the drop-down and sets the title. In add mode, changing the classification before the user
 * has typed a name fills in a name built from the classification, with a numbered suffix if a
 * board of that name already exists. The isFormLoaded flag, set on Load, gates both that
 * auto-naming and the tracking of user edits. Callers read the result through
 * BoardClassificationID and BoardName.
 */
namespace ValleLia.Commands.Electric
{
	#region Using directives

	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using ValleLia.Tools;
	using Label = System.Windows.Forms.Label;

	#endregion Using directives

	public class BoardManagementBoardEditDialog : Form
	{
		private ValueBox boardClassComboBox;

		private Label label1;

		private Label label2;

		private ValueBox boardNameTextBox;

		private Button cancelButton;

		private Button okButton;

		private Container components;

		private ElectricBoardManagementInfo boardManagementInfo;

		private bool isAddMode;

		private bool isFormLoaded;

		private bool isChangeBoardName;

		/// <summary>
		/// classOnly hides and disables the name box and shrinks the form by the heights of its
		/// label and box; because the box is disabled, the empty-name check at closing is skipped.
		/// </summary>
		public BoardManagementBoardEditDialog(ElectricBoardManagementInfo boardManagementInfo, bool isAddMode, bool classOnly = false)
		{
			// If any step below throws, the finally block disposes the half-built form before the
			// exception propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				FormBorderStyle = FormBorderStyle.FixedDialog;
				this.boardManagementInfo = boardManagementInfo;
				foreach (ElectricBoardClassificationItem boardClassificationItem in boardManagementInfo.BoardClassificationItems)
				{
					boardClassComboBox.Items.Add(boardClassificationItem);
				}
				// Any SelectedIndexChanged raised by this selection does not auto-name the board,
				// because isFormLoaded is still false.
				if (boardClassComboBox.SelectedIndex < 0 && boardClassComboBox.Items.Count >= 1)
				{
					boardClassComboBox.SelectedIndex = 0;
				}
				this.isAddMode = isAddMode;
				string text;
				if (isAddMode)
				{
					text = "Add board";
				}
				else
				{
					text = "Edit board";
				}
				Text = text;
				if (classOnly)
				{
					label2.Visible = false;
					boardNameTextBox.Visible = false;
					boardNameTextBox.Enabled = false;
					int height = label2.Height;
					this.Height = Height - height - boardNameTextBox.Height;
				}
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(BoardManagementBoardEditDialog));
			boardClassComboBox = new ValleLia.Forms.Controls.ValueBox();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			boardNameTextBox = new ValleLia.Forms.Controls.ValueBox();
			cancelButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			SuspendLayout();
			componentResourceManager.ApplyResources(boardClassComboBox, "boardClassComboBox");
			boardClassComboBox.Name = "boardClassComboBox";
			boardClassComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			boardClassComboBox.SelectedIndexChanged += new System.EventHandler(BoardClassComboBox_SelectedIndexChanged);
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			componentResourceManager.ApplyResources(label2, "label2");
			label2.Name = "label2";
			componentResourceManager.ApplyResources(boardNameTextBox, "boardNameTextBox");
			boardNameTextBox.Name = "boardNameTextBox";
			boardNameTextBox.ValueChanged += new System.EventHandler(BoardNameTextBox_ValueChanged);
			componentResourceManager.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(okButton, "okButton");
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(label2);
			this.Controls.Add(boardNameTextBox);
			this.Controls.Add(label1);
			this.Controls.Add(boardClassComboBox);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BoardManagementBoardEditDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(BoardManagementBoardEditDialog_FormClosing);
			Load += new System.EventHandler(BoardManagementBoardEditDialog_Load);
			ResumeLayout(false);
		}

		/// <summary>
		/// Returns the ID of the selected item, or 0 when nothing is selected; FormClosing treats 0
		/// as "no classification".
		/// </summary>
		public uint BoardClassificationID
		{
			get
			{
				if (boardClassComboBox.SelectedIndex >= 0 && boardClassComboBox.SelectedIndex < boardClassComboBox.Items.Count)
				{
					uint iD = ((ElectricBoardClassificationItem)boardClassComboBox.Items[boardClassComboBox.SelectedIndex]).ID;
					GC.KeepAlive(this);
					return iD;
				}
				GC.KeepAlive(this);
				return 0u;
			}
			set
			{
				for (int itemIndex = 0; itemIndex < boardClassComboBox.Items.Count; itemIndex++)
				{
					if (((ElectricBoardClassificationItem)boardClassComboBox.Items[itemIndex]).ID == value)
					{
						boardClassComboBox.SelectedIndex = itemIndex;
						return;
					}
				}
				// When the value matches no listed item and equals 2147483649u, the root
				// classification item is appended and selected; it enters the list only through
				// this path.
				if (value == 2147483649u)
				{
					boardClassComboBox.Items.Add(boardManagementInfo.RootBoardClassificationItem);
					int lastIndex = boardClassComboBox.Items.Count - 1;
					boardClassComboBox.SelectedIndex = lastIndex;
					GC.KeepAlive(this);
					return;
				}
				// Any other unmatched value falls back to the first item, or clears the selection
				// if the list is empty.
				if (boardClassComboBox.Items.Count >= 1)
				{
					boardClassComboBox.SelectedIndex = 0;
				}
				else
				{
					boardClassComboBox.SelectedIndex = -1;
				}
				GC.KeepAlive(this);
			}
		}

		public string BoardName
		{
			get
			{
				string value = boardNameTextBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				boardNameTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Runs only for OK. The else-if shows at most one message per attempt, and setting
		/// e.Cancel keeps the dialog open for correction.
		/// </summary>
		private void BoardManagementBoardEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				if (BoardClassificationID == 0)
				{
					ValleLia.Application.MessageBox.ShowError("Please select a classification.", "Board management");
					e.Cancel = true;
				}
				else if (string.IsNullOrEmpty(BoardName) && boardNameTextBox.Enabled)
				{
					ValleLia.Application.MessageBox.ShowError("Please input name.", "Board management");
					e.Cancel = true;
				}
				GC.KeepAlive(this);
			}
		}

		private void BoardManagementBoardEditDialog_Load(object sender, EventArgs e)
		{
			isFormLoaded = true;
		}

		/// <summary>
		/// Edits count as user changes only after Load, so a BoardName set by the caller before
		/// showing the dialog does not stop auto-naming.
		/// </summary>
		private void BoardNameTextBox_ValueChanged(object sender, EventArgs e)
		{
			if (isFormLoaded)
			{
				isChangeBoardName = true;
			}
		}

		private void BoardClassComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isAddMode && !isChangeBoardName && isFormLoaded)
			{
				// Clearing isFormLoaded stops the BoardName assignment below from marking the name
				// as user-changed; the flag is restored afterwards.
				isFormLoaded = false;
				string text = "Board";
				ElectricBoardClassificationItem boardClassificationItem = null;
				// If the lookup fails, the name is "Board" with no duplicate check.
				if (boardManagementInfo.TryGetBoardClassificationItem(BoardClassificationID, ref boardClassificationItem))
				{
					text = boardClassificationItem.Name;
					// Example: for classification "Main" with boards "Main" and "Main(2)" present,
					// the suffix goes to 2, which is taken, and then to 3, which gives "Main(3)".
					int suffixNumber = 1;
					if (boardManagementInfo.ContainsBoardItem(text))
					{
						do
						{
							suffixNumber = suffixNumber + 1;
							text = string.Format(boardClassificationItem.Name + "({0})", suffixNumber);
						}
						while (boardManagementInfo.ContainsBoardItem(text));
					}
				}
				BoardName = text;
				isFormLoaded = true;
			}
		}

		/// <summary>
		/// Disposes the components container when disposing, and the finally block makes sure the
		/// base Form disposal runs even if that step throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}
	}
}
