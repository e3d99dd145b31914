/*
 * Shows a modal dialog for editing the fabrication numbers of piping systems. A combo box picks
 * one system, and a grid lists that system's pipes with number, length, joint names and count. The
 * dialog works either on a plain list of systems, with four checkboxes that filter by numbering
 * type and are saved in Parameters, or on a YSystematics collection, with the filters hidden. All
 * edits are made in place on the objects passed in: numbers shift by one only after a trial on a
 * clone passes the overlap check, pipes and systems are only flagged for deletion and update, and
 * renames go through YFabricateNumberingSetNameDialog. Spiral duct systems take separate paths,
 * because their joint-only rows carry the number on the before joint and every joint sharing that
 * number must follow.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 製作用連番編集ダイアログクラス
	/// </summary>
	public class YFabricateNumberingDialog : System.Windows.Forms.Form
	{
		#region DesignerControl
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label nameLabel;
		private System.Windows.Forms.Button buttonInc;
		private System.Windows.Forms.Button buttonDec;
		private System.Windows.Forms.Button buttonChangeName;
		private System.Windows.Forms.Button buttonDel;
		/// <summary>
		/// Items are the YSystematic objects themselves; SetNames also passes a parallel array of
		/// display strings through DispleyTexts, and a change of selection reloads the grid.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineNames;
		/// <summary>
		/// Full-row selection, so every selected row adds one cell per column to SelectedCells;
		/// each row's Tag holds its YSystematicPipe.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.Button buttonDelSys;
		/// <summary>
		/// Columns follow the Rows.Add order: number (a short, or empty), length shown with the
		/// #,##0mm format, before joint name, next joint name, count.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
		/// <summary>
		/// labelKind and the four checkboxes filter the combo box by NumberingType; they are hidden
		/// when the dialog edits a YSystematics collection.
		/// </summary>
		private Label labelKind;
		private CheckBox checkBoxPipeGroup;
		private CheckBox checkBoxPipeUnit;
		private CheckBox checkBoxPipeFabricate;
		private CheckBox checkBoxPipeSingle;
		/// <summary>
		/// Contains every editing control, so the YSystematics constructor can move them all up
		/// over the hidden filter row as one block.
		/// </summary>
		private Panel panel1;
		/// <summary>
		/// InitializeComponent never assigns it, so Dispose skips it while it is null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Member
		/// <summary>
		/// Source in list mode, null in collection mode; SetNames, GetListOrder and the closing
		/// handler test it first, so it decides which mode is active.
		/// </summary>
		private List<YSystematic> ySystematicList;
		/// <summary>
		/// Source in collection mode, null in list mode; the systems in its SystematicsDic are
		/// edited in place.
		/// </summary>
		private YSystematics ySystematics;
		#endregion

		/// <summary>
		/// Collection mode has no numbering-type filter, so the filter row is hidden and the panel
		/// is moved up to the label's top and grown by the label's height. For example, a label at
		/// Y=10 with height 20 and a panel at Y=40 with height 300 give a panel at Y=10 with height
		/// 320.
		/// </summary>
		public YFabricateNumberingDialog(YSystematics ySystematics)
		{
			// On any failure the partly built form is disposed before the exception is rethrown,
			// so the caller is never left with a half-initialized dialog.
			try
			{
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				labelKind.Visible = false;
				checkBoxPipeFabricate.Visible = false;
				checkBoxPipeUnit.Visible = false;
				checkBoxPipeGroup.Visible = false;
				checkBoxPipeSingle.Visible = false;

				Point lblLKind_oldLoc = this.labelKind.Location;
				Point panel_oldLoc = this.panel1.Location;
				panel1.Location = new Point(panel_oldLoc.X, lblLKind_oldLoc.Y);
				int pnl_height = this.panel1.Height;
				int lblKind_height = this.labelKind.Height;
				panel1.Height = lblKind_height + pnl_height;

				// Clearing the list makes SetNames take the collection branch.
				ySystematicList = null;
				this.ySystematics = ySystematics;

				// Fills the combo box; selecting its first entry then fills the grid.
				SetNames();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// List mode: the four filters are shown and start from the saved Parameters values, which
		/// default to checked.
		/// </summary>
		public YFabricateNumberingDialog(List<YSystematic> ySystematicList)
		{
			try
			{
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				// The source is stored before the checkboxes are set, because giving Checked a new
				// value raises CheckedChanged, and that handler rebuilds the combo box from
				// ySystematicList.
				this.ySystematicList = ySystematicList;
				this.ySystematics = null;

				string pathObj;
				pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeFabricate";
				checkBoxPipeFabricate.Checked = Parameters.GetBoolean(pathObj, true);

				pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeUnit";
				checkBoxPipeUnit.Checked = Parameters.GetBoolean(pathObj, true);

				pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeGroup";
				checkBoxPipeGroup.Checked = Parameters.GetBoolean(pathObj, true);

				pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeSingle";
				checkBoxPipeSingle.Checked = Parameters.GetBoolean(pathObj, true);

				// Called even if no checkbox value changed, so the combo box is always filled at
				// least once.
				SetNames();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 編集された系統リスト取得を取得します。
		/// </summary>
		public List<YSystematic> EditedSystematicList
		{
			// Returns the list instance that was passed in, whose items this dialog edits in
			// place; null in collection mode.
			get
			{
				return ySystematicList;
			}
		}

		/// <summary>
		/// 編集された系統コレクションを取得します。
		/// </summary>
		public YSystematics EditedSystematics
		{
			// Returns the collection that was passed in, edited in place; null in list mode.
			get
			{
				return ySystematics;
			}
		}

		/// <summary>
		/// 現在表示されている系統インスタンスを取得します。
		/// </summary>
		public YSystematic CurrentSystematic
		{
			get
			{
				// Null when nothing is selected, as with an empty combo box, or when the selected
				// item is not a YSystematic.
				if (comboBoxWithHeadlineNames.SelectedIndex < 0)
					return null;
				return comboBoxWithHeadlineNames.Items[comboBoxWithHeadlineNames.SelectedIndex] as YSystematic;
			}
		}

		/// <summary>
		/// Selects the first entry whose ToString equals name, which is not the NameAndSubCode text
		/// shown for spiral ducts; if nothing matches, the selection is left unchanged.
		/// </summary>
		public void SetName(string name)
		{
			for (int i = 0; i < comboBoxWithHeadlineNames.Items.Count; ++i)
			{
				if (comboBoxWithHeadlineNames.Items[i].ToString() == name)
				{
					comboBoxWithHeadlineNames.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Rebuilds the combo box from whichever source is set and skips systems flagged
		/// DeleteFlag. It then selects the first entry so the grid follows, and updates the control
		/// states.
		/// </summary>
		private void SetNames()
		{
			comboBoxWithHeadlineNames.Items.Clear();
			// display is sized for every entry, but only the first j slots are filled; the slots
			// of skipped systems stay null.
			string[] display;
			int j = 0;
			if (ySystematicList != null)
			{
				display = new string[ySystematicList.Count];
				foreach (YSystematic ySys in ySystematicList)
				{
					if (ySys.DeleteFlag)
						continue;
					// Each unchecked filter hides its NumberingType; the default type is hidden
					// only when both Fabricate and Unit are unchecked.
					if (false == checkBoxPipeFabricate.Checked && ySys.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Fabricate)
						continue;
					if (false == checkBoxPipeUnit.Checked && ySys.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Unit)
						continue;
					if (false == checkBoxPipeFabricate.Checked && false == checkBoxPipeUnit.Checked && ySys.NumberingType == default(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag))
						continue;
					if (false == checkBoxPipeGroup.Checked && ySys.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group)
						continue;
					if (false == checkBoxPipeSingle.Checked && ySys.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Single)
						continue;

					string text = ySys.ToString();
					// Spiral duct systems are shown by name and sub code instead of ToString.
					if (ySys is YSystematicForSpiralDuct printSys)
						text = printSys.NameAndSubCode;
					display[j] = text;
					++j;
					comboBoxWithHeadlineNames.Items.Add(ySys);
				}
			}
			else if (ySystematics != null)
			{
				display = new string[ySystematics.SystematicsDic.Count];
				foreach (YSystematic ySys in ySystematics.SystematicsDic.Values)
				{
					if (ySys.DeleteFlag)
						continue;

					string text = ySys.ToString();
					if (ySys is YSystematicForSpiralDuct printSys)
						text = printSys.NameAndSubCode;
					display[j] = text;
					++j;
					comboBoxWithHeadlineNames.Items.Add(ySys);
				}
			}
			else
			{
				// With no source nothing is listed, and the editing controls are only disabled.
				UpdateEnableFromComboBox();
				return;
			}

			comboBoxWithHeadlineNames.DispleyTexts = display;

			// Setting SelectedIndex raises SelectedIndexChanged, which calls SetList. With no
			// items there is no selection to trigger that, so SetList is called directly to empty
			// the grid.
			if (comboBoxWithHeadlineNames.Items.Count > 0)
				comboBoxWithHeadlineNames.SelectedIndex = 0;
			else
			{
				comboBoxWithHeadlineNames.Text = "";
				SetList();
			}

			UpdateEnableFromComboBox();
		}

		/// <summary>
		/// Called by the filter checkboxes: rebuilds the list and keeps the previous system
		/// selected if it is still shown, matching on both Name and NumberingType.
		/// </summary>
		private void UpdateNameVisible_NumberingType()
		{
			// Captured before SetNames, which moves the selection to the first entry.
			var ysystematic = CurrentSystematic;
			SetNames();
			if (ysystematic != null)
			{
				// Starts at 1 because SetNames has already selected entry 0.
				for (int i = 1; i < comboBoxWithHeadlineNames.Items.Count; ++i)
				{
					if (((YSystematic)comboBoxWithHeadlineNames.Items[i]).Name == ysystematic.Name)
					{
						if (((YSystematic)this.comboBoxWithHeadlineNames.Items[i]).NumberingType == ysystematic.NumberingType)
						{
							this.comboBoxWithHeadlineNames.SelectedIndex = i;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Empties the grid and refills it for the selected system; spiral duct systems also need
		/// their joint-only rows handled.
		/// </summary>
		private void SetList()
		{
			this.dataGridView.Rows.Clear();
			if (((this.comboBoxWithHeadlineNames.SelectedIndex >= 0)))
			{
				if (CurrentSystematic is YSystematicForSpiralDuct)
				{
					SetList_ForSpiralDuct();
				}
				else
				{
					SetList_ForPipe();
				}
			}
		}

		/// <summary>
		/// Pipes with a negative Number are joint-only rows. They are listed only when
		/// CheckOnlyJoint accepts the before joint's ID, and they show that joint's
		/// SystematicNumber in the number column with no length and no next joint.
		/// </summary>
		private void SetList_ForSpiralDuct()
		{
			if (CurrentSystematic is YSystematicForSpiralDuct ysystematic)
			{
				int rowIndex;
				foreach (YSystematicPipeForSpiralDuct ysystematicpipe in ysystematic.Pipes)
				{
					if (ysystematicpipe.Delete)
						continue;
					if (ysystematicpipe.Number < 0 && false == ysystematic.CheckOnlyJoint(ysystematicpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.ID))
						continue;

					if (ysystematicpipe.Number >= 0)
						rowIndex = dataGridView.Rows.Add(
							(ysystematicpipe.Number),
							Math.Calc.RoundUp(ysystematicpipe.Data.Pipe.LengthRealLines, 0),
							ysystematicpipe.Data.BeforeJoint.Name,
							ysystematicpipe.Data.NextJoint.Name,
							ysystematicpipe.Count);
					else
						rowIndex = dataGridView.Rows.Add(
							((short)ysystematicpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber),
							"",
							ysystematicpipe.Data.BeforeJoint.Name,
							"",
							ysystematicpipe.Count);

					// The Tag links the row back to its pipe for buttonDel_Click.
					this.dataGridView.Rows[rowIndex].Tag = ysystematicpipe;
				}

				// Sorted ascending by number, so joint-only rows sit among the pipe rows that
				// share their number.
				var newColumn = dataGridView.Columns[0];
				this.dataGridView.Sort(newColumn, ListSortDirection.Ascending);

				// Making the first cell current gives the selection-based buttons a row to start
				// from.
				if (dataGridView.Rows.Count > 0)
					this.dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
			}
		}


		/// <summary>
		/// Lists a plain system's pipes that are not deleted, in stored order. A pipe with a
		/// negative Number gets an empty number cell, which the increment, decrement and
		/// button-state code skip.
		/// </summary>
		private void SetList_ForPipe()
		{
			var ysystematic = CurrentSystematic;
			int rowIndex;
			if (ysystematic != null)
			{
				foreach (var ysystematicpipe in ysystematic.Pipes)
				{
					if (ysystematicpipe.Delete)
						continue;

					if (ysystematicpipe.Number >= 0)
						rowIndex = dataGridView.Rows.Add(
							(ysystematicpipe.Number),
							Math.Calc.RoundUp(ysystematicpipe.Data.Pipe.LengthRealLines, 0),
							ysystematicpipe.Data.BeforeJoint.Name,
							ysystematicpipe.Data.NextJoint.Name,
							ysystematicpipe.Count
							);
					else
						rowIndex = dataGridView.Rows.Add(
							"",
							Math.Calc.RoundUp(ysystematicpipe.Data.Pipe.LengthRealLines, 0),
							ysystematicpipe.Data.BeforeJoint.Name,
							ysystematicpipe.Data.NextJoint.Name,
							ysystematicpipe.Count);

					this.dataGridView.Rows[rowIndex].Tag = ysystematicpipe;
				}
			}
		}

		/// <summary>
		/// Builds the keys of all systems for the rename dialog, including systems flagged as
		/// deleted, and returns null when the active source is empty. List entries combine Name
		/// with the dictionary key of their NumberingType; collection entries combine Name with
		/// SubCode for spiral ducts and with an empty string otherwise.
		/// </summary>
		private string[] GetListOrder()
		{
			if (ySystematicList != null && ySystematicList.Count > 0)
			{
				var display = new string[ySystematicList.Count];
				int j = 0;
				foreach (YSystematic ysystematic in ySystematicList)
				{
					display[j]
						= YSystematics.CreateSystematicsKey(
							ysystematic.Name,
							ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ysystematic.NumberingType));
					++j;
				}
				return display;
			}
			else if (ySystematics != null && ySystematics.SystematicsDic.Count > 0)
			{
				var display = new string[ySystematics.SystematicsDic.Count];
				int j = 0;
				foreach (YSystematic ysystematic in ySystematics.SystematicsDic.Values)
				{
					if (ysystematic is YSystematicForSpiralDuct sptPipe)
					{
						string fullname = sptPipe.SubCode;
						string k = YSystematics.CreateSystematicsKey(sptPipe.Name, fullname);
						display[j] = k;
					}
					else
					{
						string fullname = "";
						string k = YSystematics.CreateSystematicsKey(ysystematic.Name, fullname);
						display[j] = k;
					}
					++j;
				}
				return display;
			}
			return null;
		}

		private void UpdateEnableFromComboBox()
		{
			// Every editing control depends only on whether the combo box has any entry.
			bool b = 0 == comboBoxWithHeadlineNames.Items.Count ? false : true;
			comboBoxWithHeadlineNames.Enabled = b;
			buttonChangeName.Enabled = b;
			buttonDelSys.Enabled = b;
			buttonDec.Enabled = b;
			buttonInc.Enabled = b;
			buttonDel.Enabled = b;
			dataGridView.Enabled = b;
		}

		/// <summary>
		/// Enables Inc and Dec only when shifting every selected number by one in a cloned system
		/// passes CheckNumberOverlap. The buttons therefore reflect the same check that the
		/// increment and decrement methods run again on click.
		/// </summary>
		private void UpdateEnableFromDataGridView_ForPipe()
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count != 0)
			{
				buttonDel.Enabled = true;

				var ysystematic = this.CurrentSystematic;
				if (ysystematic == null)
				{
					this.buttonDel.Enabled = false;
					this.buttonInc.Enabled = false;
					this.buttonDec.Enabled = false;
				}
				else
				{
					// Two clones let both directions be tried without touching the real system.
					var ysytemPluse = ysystematic.Clone();
					var ysytemMinus = ysystematic.Clone();
					var numbers = new List<short>();
					// Full-row selection gives one cell per column for each row, so numbers are
					// collected per row and duplicates dropped; two rows numbered 3 and 5 give [3,
					// 5].
					foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						// Rows with an empty number cell, meaning a negative Number, are left out.
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					bool overMinus = false;
					int i;
					// For [3, 5] the minus clone gets 2 and 4 and the plus clone gets 4 and 6. A
					// number that would fall below 0 is set to 0 and marks overMinus.
					for (i = 0; i < numbers.Count; ++i)
					{
						var pipe = ysytemMinus[numbers[i]];
						var numberMinus = (short)(pipe.Number - 1);
						pipe.Number = numberMinus;
						if (numberMinus < 0)
						{
							overMinus = true;
							pipe.Number = 0;
						}
						var pipe2 = ysytemPluse[numbers[i]];
						pipe2.Number = (short)(pipe2.Number + 1);
					}

					// A true result from CheckNumberOverlap enables the button; Dec stays off
					// whenever any number would become negative.
					buttonInc.Enabled = ysytemPluse.CheckNumberOverlap();
					if (overMinus)
						buttonDec.Enabled = false;
					else
						buttonDec.Enabled = ysytemMinus.CheckNumberOverlap();
				}
			}
			else
			{
				this.buttonDel.Enabled = false;
				this.buttonInc.Enabled = false;
				this.buttonDec.Enabled = false;
			}
		}


		/// <summary>
		/// Same trial as the pipe version, but joint-only rows (Number -1) shift the before joint's
		/// SystematicNumber instead of Number, and CheckNumberOverlapForSpiralDuct decides.
		/// </summary>
		private void UpdateEnableFromDataGridView_ForSpiralDuct()
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count != 0)
			{
				buttonDel.Enabled = true;

				if (CurrentSystematic is not YSystematicForSpiralDuct ysystematic)
				{
					buttonDel.Enabled = false;
					buttonInc.Enabled = false;
					buttonDec.Enabled = false;
				}
				else
				{
					var sysPlus = (YSystematicForSpiralDuct)ysystematic.Clone();
					var sytemMinus = (YSystematicForSpiralDuct)ysystematic.Clone();
					var numbers = new List<short>();
					foreach (DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					bool overMinus = false;
					int i;
					for (i = 0; i < numbers.Count; ++i)
					{
						var jointpipeMinus = sytemMinus[numbers[i]];
						// The lookup can yield null here, and those numbers are skipped.
						if (jointpipeMinus is null)
							continue;
						var numberMinus = jointpipeMinus.Number;

						// For a joint-only row whose before joint holds 2, the minus clone gets 1
						// and the plus clone gets 3.
						if (numberMinus == -1)
						{
							if (jointpipeMinus.DataForSpiralDcut is not null && 
								jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct is not null)
							{
								--jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
								if (jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber < 0)
								{
									overMinus = true;
									jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber = 0;
								}

								var jointpipe2 = sysPlus[numbers[i]];
								++jointpipe2.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
							}
						}
						else
						{
							short numberMinus2 = (short)(numberMinus - 1);
							jointpipeMinus.Number = numberMinus2;
							if (numberMinus2 < 0)
							{
								overMinus = true;
								jointpipeMinus.Number = 0;
							}

							var jointpipe2 = sysPlus[numbers[i]];
							++jointpipe2.Number;
						}
					}

					buttonInc.Enabled = sysPlus.CheckNumberOverlapForSpiralDuct();
					if (overMinus)
						buttonDec.Enabled = false;
					else
						buttonDec.Enabled = sytemMinus.CheckNumberOverlapForSpiralDuct();
				}
			}
			else
			{
				buttonDel.Enabled = false;
				buttonInc.Enabled = false;
				buttonDec.Enabled = false;
			}
		}

		/// <summary>
		/// Renumbers each before or next joint of the pipe's data that still holds
		/// systematicNumber, along with that joint's OverJoints, and collects their IDs. It then
		/// gives the new number to every joint-only row of the current system whose before joint
		/// has one of those IDs, and flags that row for update. Moving pipe 3 to 4, for example,
		/// relabels both end joints still numbered 3 and the joint-only rows showing them.
		/// </summary>
		private void UpdateSystematicNumberForSpiralDuct(YSystematicPipeForSpiralDuct pipe, short systematicNumber, short updateNumber)
		{
			var UpdateIDs = new ValleLia.Tools.UInt32Collection();
			foreach (var item in pipe.IDs.Values)
			{
				if (item is YFabricateDataForSpiralDuct SptData)
				{
					// Joints with ID 0 are skipped, and only joints still holding the old number
					// change, so a joint already numbered for another pipe keeps its number.
					if (SptData.BeforeJointForSpiralDuct.ID != 0
						&& SptData.BeforeJointForSpiralDuct.SystematicNumber == systematicNumber)
					{
						SptData.BeforeJointForSpiralDuct.SystematicNumber = updateNumber;
						if (false == UpdateIDs.Contains(SptData.BeforeJointForSpiralDuct.ID))
						{
							UpdateIDs.Add(SptData.BeforeJointForSpiralDuct.ID);
						}
						// The OverJoints of a matched joint take the new number without a check of
						// their own current number.
						if (SptData.BeforeJointForSpiralDuct.OverJoints is not null)
						{
							for (int i = 0; i < SptData.BeforeJointForSpiralDuct.OverJoints.Count; i++)
							{
								if (SptData.BeforeJointForSpiralDuct.OverJoints[i] is YFabricateJointForSpiralDuct item2)
								{
									item2.SystematicNumber = updateNumber;
									if (false == UpdateIDs.Contains(item2.ID))
									{
										UpdateIDs.Add(item2.ID);
									}
								}
							}
						}
					}
					if (SptData.NextJointForSpiralDuct.ID != 0
						&& SptData.NextJointForSpiralDuct.SystematicNumber == systematicNumber)
					{
						SptData.NextJointForSpiralDuct.SystematicNumber = updateNumber;
						if (false == UpdateIDs.Contains(SptData.NextJointForSpiralDuct.ID))
						{
							UpdateIDs.Add(SptData.NextJointForSpiralDuct.ID);
						}
						if (SptData.NextJointForSpiralDuct.OverJoints is not null)
						{
							for (int i = 0; i < SptData.NextJointForSpiralDuct.OverJoints.Count; i++)
							{
								if (SptData.NextJointForSpiralDuct.OverJoints[i] is YFabricateJointForSpiralDuct item2)
								{
									item2.SystematicNumber = updateNumber;
									if (false == UpdateIDs.Contains(item2.ID))
									{
										UpdateIDs.Add(item2.ID);
									}
								}
							}
						}
					}
				}
			}
			// Relies on CurrentSystematic being the system that owns pipe; setting Update makes
			// the joint-only rows count as changed.
			var ysystematic = CurrentSystematic;
			for (int i = 0; i < ysystematic.Pipes.Count; i++)
			{
				if (ysystematic.Pipes[i].Number == -1)
				{
					if (ysystematic.Pipes[i].Data.BeforeJoint is YFabricateJointForSpiralDuct SptJoint
						&& UpdateIDs.Contains(SptJoint.ID))
					{
						SptJoint.SystematicNumber = updateNumber;
						ysystematic.Pipes[i].Update = true;
					}
				}
			}
		}

		/// <summary>
		/// Tries +1 on a clone and shows an error if CheckNumberOverlapForSpiralDuct fails.
		/// Otherwise it applies +1 to the real system, passes the number on to linked joints,
		/// reloads the grid and selects the moved rows again.
		/// </summary>
		private void IncrementNumber_ForSpiralDuct()
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count != 0)
			{
				if (CurrentSystematic is YSystematicForSpiralDuct ysystematic)
				{
					var ysytemMinus = (YSystematicForSpiralDuct)ysystematic.Clone();
					var numbers = new List<short>();
					foreach (DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					for (int i = 0; i < numbers.Count; ++i)
					{
						var jointpipeMinus = ysytemMinus[numbers[i]];
						if (jointpipeMinus is not null)
						{
							var numberMinus = jointpipeMinus.Number;

							if (numberMinus == -1)
							{
								if (jointpipeMinus.DataForSpiralDcut is not null &&
									jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct is not null)
								{
									++jointpipeMinus.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
								}
							}
							else
							{
								jointpipeMinus.Number = (short)(numberMinus + 1);
							}
						}
					}

					if (!ysytemMinus.CheckNumberOverlapForSpiralDuct())
					{
						MessageBox.ShowError("既に使用されている番号になるため、変更できません。");
					}
					else
					{
						// The real pipes are looked up by their old numbers, the same keys used on
						// the clone.
						for (int i = 0; i < numbers.Count; ++i)
						{
							short UpdateNumber;
							short SystematicNumber;
							var jointpipe = ysystematic[numbers[i]];
							if (jointpipe != null)
							{
								var number = jointpipe.Number;

								if (number == -1)
								{
									if (jointpipe.DataForSpiralDcut == null
										|| jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct == null)
										continue;
									// The old number is read before the increment, because
									// UpdateSystematicNumberForSpiralDuct matches joints that
									// still hold it.
									SystematicNumber = (short)jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
									jointpipe.Update = true;
									UpdateNumber = (short)++jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
								}
								else
								{
									SystematicNumber = number;
									jointpipe.Update = true;
									UpdateNumber = (short)++jointpipe.Number;
								}
								UpdateSystematicNumberForSpiralDuct(jointpipe, SystematicNumber, UpdateNumber);
							}
						}
						// SetList rebuilds every row, so the selection is restored by value: a row
						// is selected when its number minus one was selected. Rows 3 and 5, for
						// example, now show as 4 and 6.
						SetList();
						//選択解除→選択
						this.dataGridView.ClearSelection();

						foreach (DataGridViewRow row in dataGridView.Rows)
						{
							if (row.Cells.Count != 0)
							{
								if (row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
								{
									var unitNo = ((short)row.Cells[0].Value);

									if (numbers.Contains((short)(unitNo - 1)))
									{
										row.Selected = true;
									}
								}
							}
						}
						if (this.dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
						{
							// Scrolls so that the topmost selected row is the first one displayed.
							int rowIndex = this.dataGridView.Rows.Count;
							foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
							{
								if (item.RowIndex < rowIndex)
									rowIndex = item.RowIndex;
							}
							if (rowIndex >= 0 && rowIndex < dataGridView.RowCount)
								this.dataGridView.FirstDisplayedScrollingRowIndex = (int)rowIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// Pipe version of the increment: the same trial-then-apply flow with CheckNumberOverlap,
		/// and pipes whose Number is -1 stay unchanged.
		/// </summary>
		private void IncrementNumber_ForPipe()
		{
			if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count != 0)
			{
				var ysystematic = CurrentSystematic;
				if (ysystematic != null)
				{
					var ysytemPlus = ysystematic.Clone();
					var numbers = new List<short>();
					foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					int i;
					for (i = 0; i < numbers.Count; ++i)
					{
						var pipe = ysytemPlus[numbers[i]];
						pipe.Number = ((short)(pipe.Number + 1));
					}

					if (!ysytemPlus.CheckNumberOverlap())
					{
						MessageBox.ShowError("既に使用されている番号になるため、変更できません。");
					}
					else
					{
						for (i = 0; i < numbers.Count; ++i)
						{
							var pipe = ysystematic[numbers[i]];
							var number = pipe.Number;
							if (number != -1)
							{
								short systematicNumber = number;
								pipe.Update = true;
								short updateNumber = (short)++pipe.Number;

								if (ysystematic is YSystematicForSpiralDuct)
								{
									if (pipe is YSystematicPipeForSpiralDuct SptPipe)
									{
										UpdateSystematicNumberForSpiralDuct(SptPipe, systematicNumber, updateNumber);
									}
								}
							}
						}

						SetList();
						//選択解除→選択
						this.dataGridView.ClearSelection();

						foreach (DataGridViewRow row in dataGridView.Rows)
						{
							if (row.Cells.Count != 0)
							{
								if (row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
								{
									var unitNo = ((short)row.Cells[0].Value);

									// Reselects the moved rows by number minus one, as the spiral
									// duct version does.
									if (numbers.Contains((short)(unitNo - 1)))
									{
										row.Selected = true;
									}
								}
							}
						}
						if (this.dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
						{
							int rowIndex = this.dataGridView.Rows.Count;
							foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
							{
								if (item.RowIndex < rowIndex)
									rowIndex = item.RowIndex;
							}
							if (rowIndex >= 0 && rowIndex < dataGridView.RowCount)
								this.dataGridView.FirstDisplayedScrollingRowIndex = (int)rowIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries -1 on a clone, with every result clamped at 0, and applies it only when
		/// CheckNumberOverlapForSpiralDuct passes; the error text covers both clashes and negative
		/// values.
		/// </summary>
		private void DecrementNumber_ForSpiralDuct()
		{
			if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count != 0)
			{
				if (CurrentSystematic is YSystematicForSpiralDuct ysystematic)
				{
					var ysytemMius = (YSystematicForSpiralDuct)ysystematic.Clone();
					var numbers = new List<short>();
					foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					int i;
					for (i = 0; i < numbers.Count; ++i)
					{
						var jointpipe = ysytemMius[numbers[i]];
						if (jointpipe is not null)
						{
							var number = jointpipe.Number;

							if (number == -1)
							{
								if (jointpipe.DataForSpiralDcut is not null &&
									jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct is not null)
								{
									// Joint-only rows shift their before joint's SystematicNumber,
									// clamped at 0.
									--jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
									if (jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber < 0)
									{
										jointpipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber = 0;
									}
								}
							}
							else
							{
								short updateNumberMinus = (short)(number - 1);
								jointpipe.Number = updateNumberMinus;
								if (updateNumberMinus < 0)
								{
									jointpipe.Number = 0;
								}
							}
						}
					}

					if (!ysytemMius.CheckNumberOverlapForSpiralDuct())
					{
						MessageBox.ShowError("既に使用されている番号、または負の値になるため、変更できません。");
					}
					else
					{
						for (i = 0; i < numbers.Count; ++i)
						{
							YSystematicPipeForSpiralDuct pipe = ysystematic[numbers[i]];
							if (pipe is not null)
							{
								short systematicNumber;
								var number = pipe.Number;
								short updateNumber;

								if (number == -1)
								{
									if (pipe.DataForSpiralDcut is null
										|| pipe.DataForSpiralDcut.BeforeJointForSpiralDuct is null)
										continue;
									// The old number is kept for matching, and the new one is read
									// after clamping, so a joint at 0 passes 0 as both values.
									systematicNumber = (short)pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
									pipe.Update = true;
									--pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
									if (pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber < 0)
									{
										pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber = 0;
									}
									updateNumber = (short)pipe.DataForSpiralDcut.BeforeJointForSpiralDuct.SystematicNumber;
								}
								else
								{
									systematicNumber = number;
									pipe.Update = true;
									short updateNumberMinus = (short)(number - 1);
									pipe.Number = updateNumberMinus;
									if (updateNumberMinus < 0)
									{
										pipe.Number = 0;
									}
									updateNumber = pipe.Number;
								}
								UpdateSystematicNumberForSpiralDuct(pipe, systematicNumber, updateNumber);
							}
						}

						SetList();
						//選択解除→選択
						this.dataGridView.ClearSelection();

						foreach (DataGridViewRow row in dataGridView.Rows)
						{
							if (row.Cells.Count != 0)
							{
								if (row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
								{
									var unitNo = ((short)row.Cells[0].Value);

									// Moved rows are found by number plus one: rows 4 and 6 now
									// show as 3 and 5.
									if (numbers.Contains((short)(unitNo + 1)))
									{
										row.Selected = true;
									}
								}
							}
						}
						if (this.dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
						{
							int rowIndex = this.dataGridView.Rows.Count;
							foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
							{
								if (item.RowIndex < rowIndex)
									rowIndex = item.RowIndex;
							}
							if (rowIndex >= 0 && rowIndex < dataGridView.RowCount)
								this.dataGridView.FirstDisplayedScrollingRowIndex = (int)rowIndex;
						}
					}
				}
			}
		}

		/// <summary>
		/// Pipe version of the decrement: a trial on a clone with CheckNumberOverlap, after which
		/// each real pipe except those numbered -1 loses 1, clamped at 0.
		/// </summary>
		private void DecrementNumber_ForPipe()
		{
			if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count != 0)
			{
				var ysystematic = CurrentSystematic;
				if (ysystematic != null)
				{
					var ysytemMinus = ysystematic.Clone();
					var numbers = new List<short>();
					foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
					{
						if (false == string.IsNullOrEmpty(dataGridView[0, item.RowIndex].Value.ToString()))
						{
							var number = (short)dataGridView[0, item.RowIndex].Value;
							if (false == numbers.Contains(number))
							{
								numbers.Add(number);
							}
						}
					}

					int i;
					for (i = 0; i < numbers.Count; ++i)
					{
						var pipe = ysytemMinus[numbers[i]];
						short updateNumberMinus = (short)(pipe.Number - 1);
						pipe.Number = updateNumberMinus;
						if (updateNumberMinus < 0)
						{
							pipe.Number = 0;
						}
					}

					if (!ysytemMinus.CheckNumberOverlap())
					{
						MessageBox.ShowError("既に使用されている番号、または負の値になるため、変更できません。");
					}
					else
					{
						for (i = 0; i < numbers.Count; ++i)
						{
							var pipe = ysystematic[numbers[i]];
							var number = pipe.Number;
							if (number != -1)
							{
								pipe.Update = true;
								short systematicNumber = number;
								short updateNumber = (short)(number - 1);
								pipe.Number = updateNumber;
								if (updateNumber < 0)
								{
									pipe.Number = 0;
								}

								if (ysystematic is YSystematicForSpiralDuct)
								{
									if (pipe is YSystematicPipeForSpiralDuct SptPipe)
									{
										UpdateSystematicNumberForSpiralDuct(SptPipe, systematicNumber, pipe.Number);
									}
								}
							}

						}

						SetList();
						//選択解除→選択
						this.dataGridView.ClearSelection();

						foreach (DataGridViewRow row in dataGridView.Rows)
						{
							if (row.Cells.Count != 0)
							{
								if (row.Cells[0] != null && row.Cells[0].Value != null && !string.IsNullOrEmpty(row.Cells[0].Value.ToString()))
								{
									var unitNo = ((short)row.Cells[0].Value);

									if (numbers.Contains((short)(unitNo + 1)))
									{
										row.Selected = true;
									}
								}
							}
						}
						if (this.dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
						{
							int rowIndex = this.dataGridView.Rows.Count;
							foreach (System.Windows.Forms.DataGridViewTextBoxCell item in dataGridView.SelectedCells)
							{
								if (item.RowIndex < rowIndex)
									rowIndex = item.RowIndex;
							}
							if (rowIndex >= 0 && rowIndex < dataGridView.RowCount)
								this.dataGridView.FirstDisplayedScrollingRowIndex = (int)rowIndex;
						}
					}
				}
			}
		}

		private void YFabricateNumberingDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Saves the four filter states only in list mode and only when the dialog is not
			// cancelled, so cancelling keeps the filters saved before.
			if (DialogResult != System.Windows.Forms.DialogResult.Cancel)
			{
				if (this.ySystematicList is not null)
				{
					string pathObj;
					pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeFabricate";
					Parameters.set_Boolean(pathObj, this.checkBoxPipeFabricate.Checked);

					pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeUnit";
					Parameters.set_Boolean(pathObj, this.checkBoxPipeUnit.Checked);

					pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeGroup";
					Parameters.set_Boolean(pathObj, this.checkBoxPipeGroup.Checked);

					pathObj = "StaticSettings.Drawing.FabricateNumberingDialog.PipeSingle";
					Parameters.set_Boolean(pathObj, this.checkBoxPipeSingle.Checked);
				}
			}
		}

		/// <summary>
		/// The grid is refreshed first, so subscribers to SelectedIndexChanged see the new system's
		/// rows; the combo box is passed on as sender.
		/// </summary>
		private void comboBoxWithHeadlineNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetList();
			OnSelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Marks the selected pipes Delete and Update instead of removing them, and SetList then
		/// leaves them out. Deleting a spiral duct pipe also deletes every joint-only row whose
		/// before joint has a nonzero ID and carries that pipe's Number.
		/// </summary>
		private void buttonDel_Click(object sender, System.EventArgs e)
		{
			if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
			{
				// The scroll position is saved because SetList rebuilds the rows, and it is
				// restored only if it is still in range.
				var rowFirstIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
				for (int i = 0; i < dataGridView.SelectedCells.Count; ++i)
				{
					// Each row appears once per column in SelectedCells, so the same pipe can be
					// flagged several times; the flags are simply set again.
					var dv = dataGridView.Rows[dataGridView.SelectedCells[i].RowIndex].Tag;
					if (dv is YSystematicPipe ysystematicpipe)
					{
						ysystematicpipe.Delete = true;
						ysystematicpipe.Update = true;

						if (dataGridView.Rows[dataGridView.SelectedCells[i].RowIndex].Tag is YSystematicPipeForSpiralDuct)
						{
							var ysstm = CurrentSystematic;
							for (int j = 0; j < ysstm.Pipes.Count; j++)
							{
								if (ysstm.Pipes[j].Number == -1)
								{
									if (ysstm.Pipes[j].Data.BeforeJoint is YFabricateJointForSpiralDuct SptJoint)
									{
										if (SptJoint.ID != 0 && SptJoint.SystematicNumber == ysystematicpipe.Number)
										{
											ysstm.Pipes[j].Delete = true;
											ysstm.Pipes[j].Update = true;
										}
									}
								}
							}
						}
					}
				}

				this.SetList();
				if (rowFirstIndex >= 0 && rowFirstIndex < dataGridView.RowCount)
					this.dataGridView.FirstDisplayedScrollingRowIndex = rowFirstIndex;
			}
		}

		/// <summary>
		/// Opens the rename dialog with every key from GetListOrder. Plain systems pass their
		/// NumberingType and an empty sub code; spiral ducts pass their SubCode and true. On OK,
		/// the name (and sub code) is set, SetUpdateAll is called and the list is rebuilt.
		/// </summary>
		private void buttonChangeName_Click(object sender, System.EventArgs e)
		{
			var ysystematic = this.CurrentSystematic;
			if (ysystematic != null)
			{
				if (ysystematic is not YSystematicForSpiralDuct)
				{
					var display = GetListOrder();
					if (display == null)
						return;
					string tempName = "";
					using (var dlg = new YFabricateNumberingSetNameDialog(
								display,
								ysystematic.Name,
								tempName,
								ysystematic.NumberingType))
					{
						if (ModalDialog.Show(dlg, this) == System.Windows.Forms.DialogResult.OK)
						{
							// SetNames selects entry 0, so the old index is restored afterwards.
							// The rebuild uses the same source and filters, so the index points at
							// the same system.
							int numberIndex = comboBoxWithHeadlineNames.SelectedIndex;
							ysystematic.Name = dlg.SystematicName;
							ysystematic.SetUpdateAll();
							SetNames();
							comboBoxWithHeadlineNames.SelectedIndex = numberIndex;
						}
					}
				}
				else
				{
					if (ysystematic is not YSystematicForSpiralDuct sptPipe)
						return;
					var display = GetListOrder();
					if (display == null)
						return;
					string fullname = sptPipe.SubCode;
					using (var dlg = new YFabricateNumberingSetNameDialog(
								display,
								sptPipe.Name,
								fullname,
								true))
					{
						if (ModalDialog.Show(dlg, this) == System.Windows.Forms.DialogResult.OK)
						{
							int numberIndex = comboBoxWithHeadlineNames.SelectedIndex;
							sptPipe.Name = dlg.SystematicName;
							sptPipe.SubCode = dlg.SystematicSubCode;
							sptPipe.SetUpdateAll();
							SetNames();
							comboBoxWithHeadlineNames.SelectedIndex = numberIndex;
						}
					}
				}
			}
		}

		private void buttonInc_Click(object sender, System.EventArgs e)
		{
			// Dispatches on the type of the selected system.
			if (CurrentSystematic is YSystematicForSpiralDuct)
			{
				IncrementNumber_ForSpiralDuct();
			}
			else
			{
				IncrementNumber_ForPipe();
			}
		}

		private void buttonDec_Click(object sender, System.EventArgs e)
		{
			if (CurrentSystematic is YSystematicForSpiralDuct)
			{
				DecrementNumber_ForSpiralDuct();
			}
			else
			{
				DecrementNumber_ForPipe();
			}
		}

		private void buttonDelSys_Click(object sender, System.EventArgs e)
		{
			var ysystematic = this.CurrentSystematic;
			if (ysystematic != null)
			{
				string name = ysystematic.Name;

				// A spiral duct system is named with its sub code in the confirmation, matching
				// its combo box text.
				if (ysystematic is YSystematicForSpiralDuct)
				{
					if (ysystematic is YSystematicForSpiralDuct sptPipe)
					{
						name = sptPipe.NameAndSubCode;
					}
				}

				if (MessageBox.ShowInformationYesNo(string.Format("[{0}]系統を完全に削除しますか？", name), "削除") == System.Windows.Forms.DialogResult.Yes)
				{
					// The system is only flagged and stays in its source; SetNames leaves it out
					// of the list.
					ysystematic.DeleteFlag = true;
					ysystematic.Update = true;
					SetNames();
				}
			}
		}


		/// <summary>
		/// Recomputes whether Del, Inc and Dec are available each time the grid selection changes.
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			if (CurrentSystematic is YSystematicForSpiralDuct)
			{
				UpdateEnableFromDataGridView_ForSpiralDuct();
			}
			else
			{
				UpdateEnableFromDataGridView_ForPipe();
			}
		}

		private void CheckBoxPipeFabricate_CheckedChanged(object sender, EventArgs e)
		{
			// Each filter change rebuilds the combo box and keeps the current system where it is
			// still shown.
			UpdateNameVisible_NumberingType();
		}

		private void CheckBoxPipeUnit_CheckedChanged(object sender, EventArgs e)
		{
			UpdateNameVisible_NumberingType();
		}

		private void CheckBoxPipeGroup_CheckedChanged(object sender, EventArgs e)
		{
			UpdateNameVisible_NumberingType();
		}

		private void CheckBoxPipeSingle_CheckedChanged(object sender, EventArgs e)
		{
			UpdateNameVisible_NumberingType();
		}

		#region 自動的に生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YFabricateNumberingDialog));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineNames = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonInc = new System.Windows.Forms.Button();
			this.buttonDec = new System.Windows.Forms.Button();
			this.buttonChangeName = new System.Windows.Forms.Button();
			this.buttonDel = new System.Windows.Forms.Button();
			this.buttonDelSys = new System.Windows.Forms.Button();
			this.labelKind = new System.Windows.Forms.Label();
			this.checkBoxPipeGroup = new System.Windows.Forms.CheckBox();
			this.checkBoxPipeUnit = new System.Windows.Forms.CheckBox();
			this.checkBoxPipeFabricate = new System.Windows.Forms.CheckBox();
			this.checkBoxPipeSingle = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.panel1.SuspendLayout();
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
			// comboBoxWithHeadlineNames
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineNames, "comboBoxWithHeadlineNames");
			this.comboBoxWithHeadlineNames.MaxLength = 32766;
			this.comboBoxWithHeadlineNames.Name = "comboBoxWithHeadlineNames";
			this.comboBoxWithHeadlineNames.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineNames_SelectedIndexChanged);
			this.comboBoxWithHeadlineNames.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2,
			this.Column3,
			this.Column4,
			this.Column5});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column1
			// 
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			dataGridViewCellStyle1.Format = "#,##0mm";
			this.Column2.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// buttonInc
			// 
			resources.ApplyResources(this.buttonInc, "buttonInc");
			this.buttonInc.Name = "buttonInc";
			this.buttonInc.UseVisualStyleBackColor = true;
			this.buttonInc.Click += new System.EventHandler(this.buttonInc_Click);
			// 
			// buttonDec
			// 
			resources.ApplyResources(this.buttonDec, "buttonDec");
			this.buttonDec.Name = "buttonDec";
			this.buttonDec.UseVisualStyleBackColor = true;
			this.buttonDec.Click += new System.EventHandler(this.buttonDec_Click);
			// 
			// buttonChangeName
			// 
			resources.ApplyResources(this.buttonChangeName, "buttonChangeName");
			this.buttonChangeName.Name = "buttonChangeName";
			this.buttonChangeName.UseVisualStyleBackColor = true;
			this.buttonChangeName.Click += new System.EventHandler(this.buttonChangeName_Click);
			// 
			// buttonDel
			// 
			resources.ApplyResources(this.buttonDel, "buttonDel");
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.UseVisualStyleBackColor = true;
			this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
			// 
			// buttonDelSys
			// 
			resources.ApplyResources(this.buttonDelSys, "buttonDelSys");
			this.buttonDelSys.Name = "buttonDelSys";
			this.buttonDelSys.UseVisualStyleBackColor = true;
			this.buttonDelSys.Click += new System.EventHandler(this.buttonDelSys_Click);
			// 
			// labelKind
			// 
			resources.ApplyResources(this.labelKind, "labelKind");
			this.labelKind.Name = "labelKind";
			// 
			// checkBoxPipeGroup
			// 
			resources.ApplyResources(this.checkBoxPipeGroup, "checkBoxPipeGroup");
			this.checkBoxPipeGroup.Name = "checkBoxPipeGroup";
			this.checkBoxPipeGroup.UseVisualStyleBackColor = true;
			this.checkBoxPipeGroup.CheckedChanged += new System.EventHandler(this.CheckBoxPipeGroup_CheckedChanged);
			// 
			// checkBoxPipeUnit
			// 
			resources.ApplyResources(this.checkBoxPipeUnit, "checkBoxPipeUnit");
			this.checkBoxPipeUnit.Name = "checkBoxPipeUnit";
			this.checkBoxPipeUnit.UseVisualStyleBackColor = true;
			this.checkBoxPipeUnit.CheckedChanged += new System.EventHandler(this.CheckBoxPipeUnit_CheckedChanged);
			// 
			// checkBoxPipeFabricate
			// 
			resources.ApplyResources(this.checkBoxPipeFabricate, "checkBoxPipeFabricate");
			this.checkBoxPipeFabricate.Name = "checkBoxPipeFabricate";
			this.checkBoxPipeFabricate.UseVisualStyleBackColor = true;
			this.checkBoxPipeFabricate.CheckedChanged += new System.EventHandler(this.CheckBoxPipeFabricate_CheckedChanged);
			// 
			// checkBoxPipeSingle
			// 
			resources.ApplyResources(this.checkBoxPipeSingle, "checkBoxPipeSingle");
			this.checkBoxPipeSingle.Name = "checkBoxPipeSingle";
			this.checkBoxPipeSingle.UseVisualStyleBackColor = true;
			this.checkBoxPipeSingle.CheckedChanged += new System.EventHandler(this.CheckBoxPipeSingle_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.comboBoxWithHeadlineNames);
			this.panel1.Controls.Add(this.buttonChangeName);
			this.panel1.Controls.Add(this.buttonDelSys);
			this.panel1.Controls.Add(this.dataGridView);
			this.panel1.Controls.Add(this.buttonInc);
			this.panel1.Controls.Add(this.buttonDec);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.buttonDel);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Name = "panel1";
			// 
			// YFabricateNumberingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.checkBoxPipeSingle);
			this.Controls.Add(this.labelKind);
			this.Controls.Add(this.checkBoxPipeGroup);
			this.Controls.Add(this.checkBoxPipeUnit);
			this.Controls.Add(this.checkBoxPipeFabricate);
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "YFabricateNumberingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.YFabricateNumberingDialog_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Raised after the grid has been reloaded for a newly selected system.
		/// </summary>
		public event System.EventHandler SelectedIndexChanged;

		protected void OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
			SelectedIndexChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// components is disposed inside try, so base.Dispose still runs if that call throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
						components.Dispose();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
