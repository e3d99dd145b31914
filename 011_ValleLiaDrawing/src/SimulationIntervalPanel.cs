/*
 * A collapsible WinForms panel that lists the calculation rows of one interval: either a
 * lifting-height (pipe) interval or a static-pressure (duct) interval, chosen by which constructor
 * ran. The interval setter stores the model, fills the header labels, rebuilds the grid columns,
 * and then calls UpdateDataGridView, which adds one tagged row per result sum. UpdatePanelSize
 * then fits the control height to those rows and to the collapse state kept in labelPM's image
 * key. Double-click, the context menu and the Delete key lead to EditValue or HideSum, which
 * change the tagged sums, recolour rows and raise ValueOverwrited. Row highlighting is switched on
 * and off by swapping the grid's selection colours, and changes reach the owner through the public
 * events.
 */
namespace ValleLia.Drawing
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using CheckBox = System.Windows.Forms.CheckBox;
	using Label = System.Windows.Forms.Label;
	using Point = System.Drawing.Point;
	using SystemColors = System.Drawing.SystemColors;
	using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
	using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;
	using Application = ValleLia.Application;

	/// <summary>
	/// The constructors bind only one of pipeInterval and ductInterval, and the data methods branch
	/// on which of them is non-null, most of them testing the pipe interval first.
	/// </summary>
	public class SimulationIntervalPanel : UserControl
	{
		// Methods
		public SimulationIntervalPanel(StaticPressureInterval interval, bool sumUp)
		{
			// succeeded stays false if any step throws, so the finally block disposes the
			// half-built control before the exception leaves the constructor.
			bool succeeded = false;
			try
			{
				// init is true while the setter fills the grid, so dataGridView1_CellEnter skips
				// its IME switch and its CellEnter event during setup.
				this.init = true;
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.Dock = DockStyle.Top;
				this.sumUp = sumUp;
				String[] imageNames = new String[] { "FolderPlus", "FolderMinus" };
				this.labelPM.ImageList = Application.Images.CreateSmallIconList(imageNames);
				// Selection colours start equal to the normal colours, so a selected row looks
				// unselected. UpdateSelectionColor(true) later swaps in the system highlight, and
				// IsSelectionColorDefault reads that swap back as the highlighted state.
				this.dataGridView.DefaultCellStyle.SelectionBackColor = this.dataGridView.BackgroundColor;
				this.dataGridView.DefaultCellStyle.SelectionForeColor = this.dataGridView.ForeColor;
				// The setter builds the columns and rows and reads labelPM and the grid, so it
				// must run after InitializeComponent and after the image list is assigned.
				this.StaticPressureInterval = interval;
				this.init = false;
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same sequence as the duct constructor, but it binds a lifting-height interval and so
		/// builds the two-column pipe layout.
		/// </summary>
		public SimulationIntervalPanel(LiftingHeightInterval interval, bool sumUp)
		{
			bool succeeded = false;
			try
			{
				this.init = true;
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.Dock = DockStyle.Top;
				this.sumUp = sumUp;
				String[] imageNames = new String[] { "FolderPlus", "FolderMinus" };
				this.labelPM.ImageList = Application.Images.CreateSmallIconList(imageNames);
				this.dataGridView.DefaultCellStyle.SelectionBackColor = this.dataGridView.BackgroundColor;
				this.dataGridView.DefaultCellStyle.SelectionForeColor = this.dataGridView.ForeColor;
				this.LiftingHeightInterval = interval;
				this.init = false;
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Rebuilds rows only when the flag actually changes. sumUp is passed to GetResultSum, and
		/// it also decides whether EditValue copies an edit to other rows of the same kind.
		/// </summary>
		public void ChangeSumUp(bool sumUp)
		{
			if (this.sumUp != sumUp)
			{
				this.sumUp = sumUp;
				this.UpdateDataGridView();
			}
		}

		/// <summary>
		/// Reports the rubber checkbox, which mirrors the bound interval's DisplayRubber.
		/// </summary>
		public bool Checked
		{
			get
			{
				return checkBox.Checked;
			}
		}

		/// <summary>
		/// Records whether a mouse button is down at the moment the selection changes, so the
		/// following CellMouseClick on the same row can tell a fresh selection from a repeat click.
		/// </summary>
		public void CheckSelectChangedByMouse()
		{
			isSelectChangedByMouse = Control.MouseButtons != MouseButtons.None ? true : false;
		}

		/// <summary>
		/// Stores the collapsed state on the bound interval, where the setters read it back from
		/// PanelCollapse on the next bind. It also switches labelPM's image key, which
		/// UpdatePanelSize treats as the collapse flag.
		/// </summary>
		public void Collapse()
		{


			if (this.pipeInterval != null)
			{
				this.pipeInterval.PanelCollapse = true;
			}
			if (this.ductInterval != null)
			{
				this.ductInterval.PanelCollapse = true;
			}
			this.labelPM.ImageKey = "FolderPlus";
			this.UpdatePanelSize();
		}

		/// <summary>
		/// Reverse of Collapse; the FolderMinus key makes UpdatePanelSize include the grid rows in
		/// the height.
		/// </summary>
		public void Expand()
		{
			if (this.pipeInterval != null)
			{
				this.pipeInterval.PanelCollapse = false;
			}
			if (this.ductInterval != null)
			{
				this.ductInterval.PanelCollapse = false;
			}
			this.labelPM.ImageKey = "FolderMinus";
			this.UpdatePanelSize();
		}

		/// <summary>
		/// Returns the pipe interval's IDs if one is bound, else the duct interval's, else an empty
		/// array; the result is never null.
		/// </summary>
		public uint[] GetEntityIDs()
		{
			if (this.pipeInterval != null)
			{
				return this.pipeInterval.IDs.ToArray();
			}
			if (this.ductInterval != null)
			{
				return this.ductInterval.IDs.ToArray();
			}
			return new uint[0];
		}

		/// <summary>
		/// Same priority as GetEntityIDs; returns 0 when no interval is bound.
		/// </summary>
		public uint GetEntityExternalID()
		{
			if (this.pipeInterval != null)
			{
				return this.pipeInterval.ExternalID;
			}
			if (this.ductInterval != null)
			{
				return this.ductInterval.ExternalID;
			}
			return 0;
		}

		/// <summary>
		/// Builds an ID-to-info map for the entities behind one row. An index outside the rows, or
		/// a row whose tag is not the expected sum type, gives an empty map, and a duplicate ID
		/// keeps its first entry.
		/// </summary>
		public Dictionary<uint, EntityInfo> GetEntityInfos(int rowIndex)
		{
			Dictionary<uint, EntityInfo> entityInfos = new Dictionary<uint, EntityInfo>();
			if (rowIndex >= 0 && rowIndex < this.dataGridView.Rows.Count)
			{
				if (this.pipeInterval != null)
				{
					LiftingHeightResultSum tag = this.dataGridView.Rows[rowIndex].Tag as LiftingHeightResultSum;
					if (tag == null)
					{
						return entityInfos;
					}
					foreach (LiftingHeightResult result in tag.Results)
					{
						if (!entityInfos.ContainsKey(result.ID))
						{
							EntityInfo item = new EntityInfo();
							item.IsRoute = result.IsPipe();
							item.BoundingBox = result.BoundingBox;
							entityInfos.Add(result.ID, item);
						}
					}
				}
				else if (this.ductInterval != null)
				{
					// Duct sums carry only IDs, so the per-entity data is looked up in the
					// interval's Results map, and IDs missing from that map are skipped.
					StaticPressureResultSum resultSum = this.dataGridView.Rows[rowIndex].Tag as StaticPressureResultSum;
					if (resultSum == null)
					{
						return entityInfos;
					}
					StaticPressureInterval interval = this.ductInterval;
					if (interval == null)
					{
						return entityInfos;
					}
					Dictionary<uint, StaticPressureResults> results = interval.Results;
					foreach (uint entityId in resultSum.Ids)
					{
						if (results.ContainsKey(entityId) && !entityInfos.ContainsKey(entityId))
						{
							StaticPressureResults results2 = results[entityId];
							EntityInfo item = new EntityInfo();
							item.IsRoute = results2.IsDuct();
							item.BoundingBox = results2.BoundingBox;
							entityInfos.Add(entityId, item);
						}
					}
				}
				return entityInfos;
			}
			return entityInfos;
		}

		/// <summary>
		/// Marks the sum hidden on its model, removes its row and resizes the panel. The duct
		/// branch refuses duct rows itself; the pipe branch does not test IsPipe, so its callers
		/// keep pipe rows away from it (the Delete key test and the hidden menu item).
		/// </summary>
		private void HideSum(int rowIndex)
		{
			if (this.pipeInterval != null)
			{
				LiftingHeightResultSum tag = this.dataGridView.Rows[rowIndex].Tag as LiftingHeightResultSum;
				if (tag != null)
				{
					tag.SetHide(true);
					this.dataGridView.Rows.RemoveAt(rowIndex);
				}
			}
			else if (this.ductInterval != null)
			{
				StaticPressureResultSum sum = this.dataGridView.Rows[rowIndex].Tag as StaticPressureResultSum;
				if ((sum != null) && !sum.IsDuct())
				{
					sum.SetHide(true);
					this.dataGridView.Rows.RemoveAt(rowIndex);
				}
			}
			this.UpdatePanelSize();
		}

		/// <summary>
		/// True only while UpdateSelectionColor(true) is in effect, that is while the panel shows
		/// its selection.
		/// </summary>
		public bool IsSelectionColorDefault()
		{
			return (this.dataGridView.DefaultCellStyle.SelectionBackColor == SystemColors.Highlight);
		}

		/// <summary>
		/// Write-only, and value must not be null because its Name is read at once. Binds a pipe
		/// interval, fills the title and the flow line, restores the checkbox and collapse state
		/// from the model, then rebuilds the two columns (item, equivalent length) and all rows.
		/// </summary>
		public LiftingHeightInterval LiftingHeightInterval
		{
			set
			{
				this.pipeInterval = value;
				this.labelTitle.Text = value.Name;
				// A zero flow volume shows a fixed message instead of figures. Otherwise the #,###
				// format prints a flow of 1500 as 1,500, and the velocity passes through
				// Calc.Round with 2.
				if (this.pipeInterval.FlowVolume == 0.0)
				{
					this.labelSum.Text = "流量が設定されていません";
				}
				else
				{
					LiftingHeightInterval interval = this.pipeInterval;
					LiftingHeightInterval interval2 = this.pipeInterval;
                    this.labelSum.Text = String.Format("流量 {0:#,###} L/min 流速 {1} m/s", interval2.FlowVolume, Calc.Round(interval.Velocity, 2));
				}
				// Assigning Checked can fire checkBox_CheckedChanged, but that handler returns
				// early because the model already holds the same value, so no CheckedChanged event
				// escapes during binding.
				this.checkBox.Checked = this.pipeInterval.DisplayRubber;
				this.labelPM.ImageKey = this.pipeInterval.PanelCollapse ? "FolderPlus" : "FolderMinus";

				ValleLia.Drawing.SimulationIntervalPanel panel2 = this;
				panel2.dataGridView.Columns.Clear();
				DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column2.HeaderText = "局部抵抗の種類";
				column2.Name = this.pipeInterval.Name + "Column1";
				column2.ReadOnly = true;
				column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				column.HeaderText = "相当長";
				column.Name = this.pipeInterval.Name + "Column2";
				// Column index 1 holds the equivalent length as a double; UpdateDataGridView and
				// EditValue write pipe lengths there, and the format shows 1234.5 as 1,234.50 m.
				column.Width = Application.DpiHelper.ToDevice(50);
				column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				DataGridViewCellStyle style = new DataGridViewCellStyle();
				style.Format = "#,##0.00 m";
				column.DefaultCellStyle = style;
				DataGridViewColumn[] columns = new DataGridViewColumn[] { column2, column };
				panel2.dataGridView.Columns.AddRange(columns);
				this.UpdateDataGridView();
			}
		}

		/// <summary>
		/// Duct counterpart of the pipe setter. It shows the air volume (or a fixed message when it
		/// is zero) and builds three columns, item name, velocity text and resistance, before
		/// filling the rows.
		/// </summary>
		public StaticPressureInterval StaticPressureInterval
		{
			set
			{
				this.ductInterval = value;
				this.labelTitle.Text = value.Name;
				if (this.ductInterval.AirVolume == 0.0)
				{
					this.labelSum.Text = "風量が設定されていません";
				}
				else
				{
					this.labelSum.Text = String.Format("風量 {0:#,###} m³/h", this.ductInterval.AirVolume);
				}

				this.checkBox.Checked = this.ductInterval.DisplayRubber;
				this.labelPM.ImageKey = this.ductInterval.PanelCollapse ? "FolderPlus" : "FolderMinus";

				this.dataGridView.Columns.Clear();
				DataGridViewTextBoxColumn column3 = new DataGridViewTextBoxColumn();
				DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column3.HeaderText = "局部抵抗の種類";
				column3.Name = this.ductInterval.Name + "Column1";
				column3.ReadOnly = true;
				column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				column2.HeaderText = "風速";
				column2.Name = this.ductInterval.Name + "Column2";
				column2.ReadOnly = true;
				column2.Width = Application.DpiHelper.ToDevice(60);
				column2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				// Index 2 holds the resistance as a double, which EditValue writes for duct rows;
				// the format shows 12.3 as 12.30 Pa.
				column.HeaderText = "抵抗";
				column.Name = this.ductInterval.Name + "Column3";
				column.Width = Application.DpiHelper.ToDevice(70);
				DataGridViewCellStyle style = new DataGridViewCellStyle();
				style.Format = "#,##0.00 Pa";
				column.DefaultCellStyle = style;
				column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				DataGridViewColumn[] columns = new DataGridViewColumn[] { column3, column2, column };
				this.dataGridView.Columns.AddRange(columns);
				this.UpdateDataGridView();
			}
		}

		/// <summary>
		/// Every in-grid edit is cancelled, so values change only through the dialogs opened by
		/// EditValue.
		/// </summary>
		private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Opens the dialog for the row's kind (pipe joint, pipe, duct fitting, duct) and, on OK,
		/// writes the result into the tagged sums and the grid. When sumUp is false, the edit also
		/// reaches every other row with the same object name (pipes) or the same result type
		/// (ducts). The dictionary keyed by row index holds the edited row plus those matches
		/// without duplicates, and ValueOverwrited is raised afterwards.
		/// </summary>
		private void EditValue(int rowIndex)
		{
			if (this.pipeInterval != null)
			{
				LiftingHeightResultSum tag = this.dataGridView.Rows[rowIndex].Tag as LiftingHeightResultSum;
				if (tag != null)
				{
					if (!tag.IsPipe())
					{
						SimulationEditJointDialog dialog = new SimulationEditJointDialog(tag.DisplayName, tag.ObjectName, tag.Length, tag.DefaultLength, tag.Count, this.pipeInterval.PressureLossUnit, tag.CalcPartsID);
						if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
						{
							// With the apply-to-all option the panel changes nothing itself and
							// raises AllValueOverwrite with the dialog as sender.
							if (dialog.UpdateAllValue)
							{
								this.raise_AllValueOverwrite(dialog, null);
							}
							else
							{
								Dictionary<int, LiftingHeightResultSum> dictionary = new Dictionary<int, LiftingHeightResultSum>();
								dictionary[rowIndex] = tag;
								if (!this.sumUp)
								{

									for (int i = 0; i < this.dataGridView.RowCount; i++)
									{
										if (i != rowIndex)
										{
											LiftingHeightResultSum sum2 = this.dataGridView.Rows[i].Tag as LiftingHeightResultSum;
											if (tag.ObjectName == sum2.ObjectName)
											{
												dictionary[i] = sum2;
											}
										}
									}
								}
								// Each matched sum stores the new length and name, column 1 shows
								// its new total, and the colour is blue when the length is
								// overwritten, red when the total is 0, otherwise the default.
								foreach (int index in dictionary.Keys)
								{
									dictionary[index].OverwriteLength(dialog.Length);
									dictionary[index].OverwriteName(dialog.DisplayName);
									double allLength = dictionary[index].GetAllLength();
									this.dataGridView[1, index].Value = allLength;
									string str2 = "    ";
									this.dataGridView[0, index].Value = str2 + tag.ToString();
									if (dictionary[index].IsOverwritedLength())
									{
										Color blue = Color.Blue;
										this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = blue;
										Color color2 = Color.Blue;
										this.dataGridView.Rows[index].DefaultCellStyle.SelectionForeColor = color2;
									}
									else if (allLength == 0.0)
									{
										Color color3 = Color.Red;
										this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = color3;
										Color color4 = Color.Red;
										this.dataGridView.Rows[index].DefaultCellStyle.SelectionForeColor = color4;
									}
									else
									{
										this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = Color.Empty;
										this.dataGridView.Rows[index].DefaultCellStyle.SelectionForeColor = Color.Empty;
									}
								}
								this.raise_ValueOverwrited(this, null);
							}
						}
					}
					else
					{
						SimulationEditPipeDialog dialog2 = new SimulationEditPipeDialog(tag.GetAllLength(), this.pipeInterval.PressureLossUnit, tag.GetAllLengthDefault(), this.pipeInterval.DefaultPressureLossUnit);
						if (Application.ModalDialog.Show(dialog2, this) == DialogResult.OK)
						{
							// The pressure-loss unit is stored on the interval itself, so it
							// applies to all its pipe rows, not only the matched ones.
							this.pipeInterval.OverwritePressureLossUnit = dialog2.PressureUnit;
							Dictionary<int, LiftingHeightResultSum> dictionary2 = new Dictionary<int, LiftingHeightResultSum>();
							dictionary2[rowIndex] = tag;
							if (!this.sumUp)
							{
								for (int j = 0; j < this.dataGridView.RowCount; j++)
								{
									if (j != rowIndex)
									{
										LiftingHeightResultSum sum3 = this.dataGridView.Rows[j].Tag as LiftingHeightResultSum;
										if (tag.ObjectName == sum3.ObjectName)
										{
											dictionary2[j] = sum3;
										}
									}
								}
							}
							// The new length goes to the edited sum only; each matched row is then
							// redrawn from its own sum's total.
							tag.OverwriteLength(dialog2.Length);
							foreach (int matchRow in dictionary2.Keys)
							{
								double totalLength = dictionary2[matchRow].GetAllLength();
								// With an unfixed size the label shows the size-undetermined
								// wording instead of the size taken from ObjectName.
								if (this.pipeInterval.UnfixedSize)
								{
									string str4 = "管径 (サイズ未定)";
									string str5 = "    ";
									this.dataGridView[0, matchRow].Value = str5 + str4;
								}
								else
								{
									string str3 = "管径 ";
									string str = "    ";
									this.dataGridView[0, matchRow].Value = str + str3 + tag.ObjectName;
								}
								this.dataGridView[1, matchRow].Value = totalLength;
								// Blue marks a row whose length or the interval's pressure-loss
								// unit has been overwritten; otherwise a zero total turns it red.
								if ((!dictionary2[matchRow].IsOverwritedLength() && !this.pipeInterval.OverwritedPressureLossUnit))
								{
									if (totalLength == 0.0)
									{
										Color color5 = Color.Red;
										this.dataGridView.Rows[matchRow].DefaultCellStyle.ForeColor = color5;
										Color color6 = Color.Red;
										this.dataGridView.Rows[matchRow].DefaultCellStyle.SelectionForeColor = color6;
									}
									else
									{
										this.dataGridView.Rows[matchRow].DefaultCellStyle.ForeColor = Color.Empty;
										this.dataGridView.Rows[matchRow].DefaultCellStyle.SelectionForeColor = Color.Empty;
									}
								}
								else
								{
									Color color7 = Color.Blue;
									this.dataGridView.Rows[matchRow].DefaultCellStyle.ForeColor = color7;
									Color color8 = Color.Blue;
									this.dataGridView.Rows[matchRow].DefaultCellStyle.SelectionForeColor = color8;
								}
							}
							this.raise_ValueOverwrited(this, null);
						}
					}
				}
			}
			else if (this.ductInterval != null)
			{
				StaticPressureResultSum resultSum = this.dataGridView.Rows[rowIndex].Tag as StaticPressureResultSum;
				if (resultSum != null)
				{
					if (!resultSum.IsDuct())
					{
						SimulationEditDuctJointDialog dialog3 = new SimulationEditDuctJointDialog(resultSum.DisplayName, resultSum.ObjectName, resultSum.Coefficient, resultSum.DefaultCoefficient, resultSum.Count, resultSum.GetDynamicPressure());
						if (Application.ModalDialog.Show(dialog3, this) == DialogResult.OK)
						{
							Dictionary<int, StaticPressureResultSum> dictionary3 = new Dictionary<int, StaticPressureResultSum>();
							dictionary3[rowIndex] = resultSum;
							if (!this.sumUp)
							{
								for (int k = 0; k < this.dataGridView.RowCount; k++)
								{
									if (k != rowIndex)
									{
										StaticPressureResultSum sum4 = this.dataGridView.Rows[k].Tag as StaticPressureResultSum;
										// The match reads Results[0] of both sums, so each tagged
										// duct sum must hold at least one result.
										if (resultSum.Results[0].IsSameType(sum4.Results[0]))
										{
											dictionary3[k] = sum4;
										}
									}
								}
							}
							// Each matched sum gets the dialog's pressure and name, and column 2
							// shows the new pressure: blue if overwritten, red if 0.
							foreach (int matchRow2 in dictionary3.Keys)
							{
								dictionary3[matchRow2].OverwritePressure(dialog3.Pressure);
								dictionary3[matchRow2].OverwriteName(dialog3.DisplayName);
								double pressure = dictionary3[matchRow2].GetPressure();
								this.dataGridView[2, matchRow2].Value = pressure;
								string str6 = "    ";
								this.dataGridView[0, matchRow2].Value = str6 + dictionary3[matchRow2].ToString();
								if (dictionary3[matchRow2].IsOverwritedPressure())
								{
									Color color9 = Color.Blue;
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.ForeColor = color9;
									Color color10 = Color.Blue;
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.SelectionForeColor = color10;
								}
								else if (pressure == 0.0)
								{
									Color color11 = Color.Red;
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.ForeColor = color11;
									Color color12 = Color.Red;
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.SelectionForeColor = color12;
								}
								else
								{
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.ForeColor = Color.Empty;
									this.dataGridView.Rows[matchRow2].DefaultCellStyle.SelectionForeColor = Color.Empty;
								}
							}
							this.raise_ValueOverwrited(this, null);
						}
					}
					else
					{
						SimulationEditDuctDialog dialog4 = new SimulationEditDuctDialog(resultSum.GetAllLength(), resultSum.PressureLossUnit, resultSum.GetDefaultAllLength(), resultSum.DefaultPressureLossUnit);
						if (Application.ModalDialog.Show(dialog4, this) == DialogResult.OK)
						{
							Dictionary<int, StaticPressureResultSum> dictionary4 = new Dictionary<int, StaticPressureResultSum>();
							dictionary4[rowIndex] = resultSum;
							if (!this.sumUp)
							{
								for (int m = 0; m < this.dataGridView.RowCount; m++)
								{

									if (m != rowIndex)
									{
										StaticPressureResultSum sum5 = this.dataGridView.Rows[m].Tag as StaticPressureResultSum;
										if (resultSum.Results[0].IsSameType(sum5.Results[0]))
										{
											dictionary4[m] = sum5;
										}
									}
								}
							}
							// The dialog length is stored on the edited sum only, while the
							// pressure-loss unit is applied to every matched sum before its
							// pressure is re-read into column 2.
							resultSum.OverwriteLength(dialog4.Length);
							foreach (int matchRow3 in dictionary4.Keys)
							{
								dictionary4[matchRow3].OverwritePressure(dialog4.PressureUnit);
								double lossRate = dictionary4[matchRow3].GetPressure();
								this.dataGridView[2, matchRow3].Value = lossRate;
								// Blue when either pressure or length is overwritten on that sum;
								// otherwise a zero loss turns the row red.
								if ((!dictionary4[matchRow3].IsOverwritedPressure() && !dictionary4[matchRow3].IsOverwritedLength()))
								{
									if (lossRate == 0.0)
									{
										Color color13 = Color.Red;
										this.dataGridView.Rows[matchRow3].DefaultCellStyle.ForeColor = color13;
										Color color14 = Color.Red;
										this.dataGridView.Rows[matchRow3].DefaultCellStyle.SelectionForeColor = color14;
									}
									else
									{
										this.dataGridView.Rows[matchRow3].DefaultCellStyle.ForeColor = Color.Empty;
										this.dataGridView.Rows[matchRow3].DefaultCellStyle.SelectionForeColor = Color.Empty;
									}
								}
								else
								{
									Color color15 = Color.Blue;
									this.dataGridView.Rows[matchRow3].DefaultCellStyle.ForeColor = color15;
									Color color16 = Color.Blue;
									this.dataGridView.Rows[matchRow3].DefaultCellStyle.SelectionForeColor = color16;
								}
							}
							this.raise_ValueOverwrited(this, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears and refills the grid from the bound interval, tagging each row with its sum so
		/// later handlers can cast the tag back. Colour rule: blue for overwritten values, red when
		/// the value is 0 or the size is unfixed, otherwise the grid's fore colour. It ends by
		/// resizing the grid and panel and raising RowSelectionChanged, because clearing the rows
		/// drops the selection.
		/// </summary>
		private void UpdateDataGridView()
		{
			this.dataGridView.Rows.Clear();
			if (this.pipeInterval != null)
			{
				foreach (LiftingHeightResultSum sum in this.pipeInterval.GetResultSum(this.sumUp))
				{

					double all = sum.GetAllLength();
					int item = -1;
					if (sum.IsPipe())
					{
						if (pipeInterval.UnfixedSize)
						{
							// Item names are indented by four spaces, the same prefix EditValue
							// writes when it redraws a row.
							item = this.dataGridView.Rows.Add("    " + "管径 (サイズ未定)", all);
						}
						else
						{
							item = this.dataGridView.Rows.Add("    " + "管径 " + sum.ObjectName, all);
						}
					}
					else
					{
						item = this.dataGridView.Rows.Add("    " + sum.ToString(), all);
					}
					if (item >= 0)
					{
						// A pipe row also counts as overwritten when the interval's pressure-loss
						// unit was overwritten; joint rows look only at their own length.
						if (!sum.IsOverwritedLength() && (!sum.IsPipe() || !this.pipeInterval.OverwritedPressureLossUnit))
						{
							if (all == 0.0 || this.pipeInterval.UnfixedSize)
							{
								Color color = Color.Red;
								this.dataGridView.Rows[item].DefaultCellStyle.ForeColor = color;
								Color color2 = Color.Red;
								this.dataGridView.Rows[item].DefaultCellStyle.SelectionForeColor = color2;
							}
							else
							{
								this.dataGridView.Rows[item].DefaultCellStyle.ForeColor = this.dataGridView.ForeColor;
							}
						}
						else
						{
							Color blue = Color.Blue;
							this.dataGridView.Rows[item].DefaultCellStyle.ForeColor = blue;
							Color color4 = Color.Blue;
							this.dataGridView.Rows[item].DefaultCellStyle.SelectionForeColor = color4;
						}
						this.dataGridView.Rows[item].Tag = sum;
					}
				}
			}
			else
			{
				StaticPressureInterval ductInterval = this.ductInterval;
				if (ductInterval != null)
				{
					foreach (StaticPressureResultSum sum2 in ductInterval.GetResultSum(this.sumUp))
					{
						// Sums hidden by HideSum get no row.
						if (!sum2.Hide)
						{
							double pressure = sum2.GetPressure();
							// Velocity goes into column 1 as text, so 3.456 shows as 3.46 m/s,
							// while pressure goes into column 2 as a double.
							int index = this.dataGridView.Rows.Add("    " + sum2.ObjectNameByPanel, string.Format("{0:#,##0.00} m/s", sum2.Velocity), pressure);
							if (index >= 0)
							{
								if ((!sum2.IsOverwritedPressure() && !sum2.IsOverwritedLength()))
								{
									if ((pressure == 0.0) || sum2.UnfixedSize)
									{
										Color color5 = Color.Red;
										this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = color5;
										Color color6 = Color.Red;
										this.dataGridView.Rows[index].DefaultCellStyle.SelectionForeColor = color6;
									}
									else
									{
										this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = this.dataGridView.ForeColor;
									}
								}
								else
								{
									Color color7 = Color.Blue;
									this.dataGridView.Rows[index].DefaultCellStyle.ForeColor = color7;
									Color color8 = Color.Blue;
									this.dataGridView.Rows[index].DefaultCellStyle.SelectionForeColor = color8;
								}
								this.dataGridView.Rows[index].Tag = sum2;
							}
						}
					}
				}
			}

			// Grid height is ToDevice(10) plus one row height per row. With 20-pixel rows, 3 rows
			// and ToDevice(10) giving 10, the grid is 70 tall. Row 0's height stands for every
			// row.
			if (this.dataGridView.RowCount > 0)
			{
				int rowCount = this.dataGridView.RowCount;
				int height = this.dataGridView[0, 0].Size.Height;
				int gridHeight = Application.DpiHelper.ToDevice(10) + (height * rowCount);
				this.dataGridView.Height = gridHeight;
			}
			else
			{
				this.dataGridView.Height = Application.DpiHelper.ToDevice(10);
			}
			this.UpdatePanelSize();
			this.raise_RowSelectionChanged(this, null);
		}

		/// <summary>
		/// Sizes the control from label2's position rather than from the grid. Expanded (key
		/// FolderMinus), the height is ToDevice(10) + label2's bottom + rows times row height. For
		/// example, label2 at Y=40 and 20 tall, three 20-pixel rows and ToDevice(10)=10 give
		/// 10+60+60 = 130; collapsed, the same layout stops at 60.
		/// </summary>
		private void UpdatePanelSize()
		{
			if (this.labelPM.ImageKey == "FolderMinus")
			{
				if (this.dataGridView.RowCount > 0)
				{
					Point location = this.label2.Location;
					int height = this.dataGridView[0, 0].Size.Height;
					int rowCount = this.dataGridView.RowCount;
					int rowsHeight = height * rowCount;
					int bottomOffset = this.label2.Height + rowsHeight;
					int gridBottom = location.Y + bottomOffset;
					this.Height = Application.DpiHelper.ToDevice(10) + gridBottom;
				}
				else
				{
					Point point2 = this.label2.Location;
					int labelHeight = this.label2.Height;
					int labelBottom = point2.Y + labelHeight;
					this.Height = Application.DpiHelper.ToDevice(10) + labelBottom;
				}
			}
			else
			{
				Point point3 = this.label2.Location;
				int labelHeight2 = this.label2.Height;
				this.Height = point3.Y + labelHeight2;
			}
		}

		/// <summary>
		/// Focused: shows the system highlight and remembers the selected row in selectRowIndex.
		/// Unfocused: makes the selection invisible and resets selectRowIndex to -1. Both cases
		/// raise RowSelectionChanged.
		/// </summary>
		public void UpdateSelectionColor(bool focused)
		{
			if (focused)
			{
				this.dataGridView.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
				this.dataGridView.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
				this.selectRowIndex = this.SelectedRowIndex;
			}
			else
			{
				this.dataGridView.DefaultCellStyle.SelectionBackColor = this.dataGridView.BackgroundColor;
				this.dataGridView.DefaultCellStyle.SelectionForeColor = this.dataGridView.ForeColor;
				this.selectRowIndex = -1;
			}
			this.raise_RowSelectionChanged(this, null);
		}

		/// <summary>
		/// Raises DataChanged once a cell value has been stored.
		/// </summary>
		private void Updated()
		{
			this.raise_DataChanged(this, null);
		}

		/// <summary>
		/// Picks a starting row. For pipes, it takes the first row whose sum holds the first result
		/// not of the インターバル境界 kind; if every result is of that kind, id stays 0. For ducts, it
		/// takes the row with the highest velocity, where ties keep the earlier row and the first
		/// tagged row is taken even at zero. The highlight is turned on only if a row was found.
		/// </summary>
		public void SetSelectedMaxFlowSpeedResultSum()
		{
			DataGridViewRow targetRow = null;
			if (this.pipeInterval != null)
			{
				uint id = 0;
				foreach (LiftingHeightResult result in this.pipeInterval.GetAllResultList())
				{
					if (result.ObjectKind != LiftingHeightResult.ResultKinds.インターバル境界)
					{
						id = result.ID;
						break;
					}
				}
				foreach (DataGridViewRow row in this.dataGridView.Rows)
				{
					if (targetRow != null)
					{
						break;
					}
					LiftingHeightResultSum tag = row.Tag as LiftingHeightResultSum;
					if (tag != null)
					{
						foreach (LiftingHeightResult result2 in tag.Results)
						{
							if (result2.ID == id)
							{
								targetRow = row;
								break;
							}
						}
					}
				}
			}
			if (this.ductInterval != null)
			{
				double maxVelocity = 0.0;
				foreach (DataGridViewRow row2 in this.dataGridView.Rows)
				{
					StaticPressureResultSum sum2 = row2.Tag as StaticPressureResultSum;
					if (sum2 != null)
					{
						if ((targetRow == null) || (maxVelocity < sum2.Velocity))
						{
							targetRow = row2;
							maxVelocity = sum2.Velocity;
						}
					}
				}
			}
			if (targetRow != null)
			{
				this.dataGridView.Focus();
				targetRow.Selected = true;
				this.UpdateSelectionColor(true);
			}
		}

		/// <summary>
		/// Copies the checkbox into the bound interval's DisplayRubber and raises CheckedChanged.
		/// It returns silently when the model already matches, which is the case when the setters
		/// assign Checked.
		/// </summary>
		private void checkBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.pipeInterval != null)
			{
				byte checkedValue = (byte)(this.checkBox.Checked ? 1 : 0);
				if ((this.pipeInterval.DisplayRubber ? 1 : 0) == checkedValue)
				{
					return;
				}
				this.pipeInterval.DisplayRubber = this.checkBox.Checked;
			}
			StaticPressureInterval ductInterval = this.ductInterval;
			if (ductInterval != null)
			{
				byte rubberValue = (byte)(ductInterval.DisplayRubber ? 1 : 0);
				if (rubberValue == (this.checkBox.Checked ? 1 : 0))
				{
					return;
				}
				this.ductInterval.DisplayRubber = this.checkBox.Checked;
			}
			this.raise_CheckedChanged(sender, e);
		}

		/// <summary>
		/// Opens the menu only over a cell and cancels it elsewhere, selecting and highlighting
		/// that row first so the items act on it. The delete item is hidden for pipe and duct rows,
		/// matching the Delete key test. The debug items show only when Application.Debug is set.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
		{
			System.Windows.Forms.DataGridView.HitTestInfo info = this.dataGridView.HitTest(dataGridView.PointToClient(MousePosition).X, dataGridView.PointToClient(MousePosition).Y);
			if (info.Type == DataGridViewHitTestType.Cell)
			{
				this.dataGridView.Focus();
				this.dataGridView[info.ColumnIndex, info.RowIndex].Selected = true;
				this.UpdateSelectionColor(true);
				if (this.pipeInterval != null)
				{
					LiftingHeightResultSum tag = this.dataGridView.Rows[info.RowIndex].Tag as LiftingHeightResultSum;
					if ((tag != null))
					{
						if (tag.IsPipe())
						{
							this.toolStripMenuItemDel.Visible = false;
						}
						else
						{
							this.toolStripMenuItemDel.Visible = true;
						}
					}
				}
				else if (this.ductInterval != null)
				{
					StaticPressureResultSum sum2 = this.dataGridView.Rows[info.RowIndex].Tag as StaticPressureResultSum;
					if (sum2 != null)
					{
						if (sum2.IsDuct())
						{
							this.toolStripMenuItemDel.Visible = false;
						}
						else
						{
							this.toolStripMenuItemDel.Visible = true;
						}
					}
				}
				if (Application.Debug)
				{
					bool hasPipe = (this.pipeInterval != null);
					bool hasDuct = this.ductInterval != null;
					this.debugToolStripSeparator.Visible = (hasPipe || hasDuct) ? true : false;
					this.debugToolStripMenuItemPipeInterval.Visible = hasPipe;
					this.debugToolStripMenuItemDuctInterval.Visible = hasDuct;
				}
				else
				{
					this.debugToolStripSeparator.Visible = false;
					this.debugToolStripMenuItemPipeInterval.Visible = false;
					this.debugToolStripMenuItemDuctInterval.Visible = false;
				}
			}
			else
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// A double-click on a cell highlights the selection and opens the edit dialog for that
		/// row; clicks outside cells are ignored.
		/// </summary>
		private void dataGridView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			System.Windows.Forms.DataGridView.HitTestInfo info = this.dataGridView.HitTest(e.Location.X, e.Location.Y);
			if (info.Type == DataGridViewHitTestType.Cell)
			{
				this.UpdateSelectionColor(true);
				this.EditValue(info.RowIndex);
			}
		}

		/// <summary>
		/// While highlighted, a new selection is recorded and announced. Otherwise selectRowIndex
		/// is reset to -1, so the next click on any row turns the highlight on.
		/// </summary>
		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (this.IsSelectionColorDefault())
			{
				CheckSelectChangedByMouse();
				this.selectRowIndex = this.SelectedRowIndex;
				this.raise_RowSelectionChanged(this, null);
			}
			else
			{
				this.selectRowIndex = -1;
			}
		}

		/// <summary>
		/// Skipped while init is set. Columns from index 1 hold numbers, so the IME is turned off
		/// there; the name column leaves the IME alone.
		/// </summary>
		private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (!this.init)
			{
				if (e.ColumnIndex >= 1)
				{
					this.dataGridView.ImeMode = ImeMode.Off;
				}
				else
				{
					this.dataGridView.ImeMode = ImeMode.NoControl;
				}
				this.raise_CellEnter(this, null);
			}
		}

		private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView view = this.dataGridView;
			this.dataGridView[e.ColumnIndex, e.RowIndex].Value = StringConvert.ToDouble(view[e.ColumnIndex, e.RowIndex].Value.ToString());
			this.Updated();
		}

		/// <summary>
		/// A click on the recorded row toggles the highlight, except right after a mouse-driven
		/// selection change. Example: clicking row 2 while row 1 is highlighted makes
		/// SelectionChanged record 2 and set the flag, so this handler only clears the flag. A
		/// second click on row 2 turns the highlight off and sets -1, and a third click finds -1 ≠
		/// 2 and turns it back on.
		/// </summary>
		private void dataGridView1_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (this.selectRowIndex == e.RowIndex)
			{
				if (this.isSelectChangedByMouse)
				{
					this.isSelectChangedByMouse = false;
				}
				else if (this.IsSelectionColorDefault())
				{
					this.UpdateSelectionColor(false);
				}
				else
				{
					this.UpdateSelectionColor(true);
				}
			}
			else
			{
				this.UpdateSelectionColor(true);
			}
		}

		/// <summary>
		/// Delete hides the first selected row only when it is a joint or fitting row; pipe and
		/// duct rows stay, and nothing is raised for them.
		/// </summary>
		private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if ((((e.KeyCode == Keys.Delete) && (this.dataGridView.SelectedRows != null)) && (this.dataGridView.SelectedRows.Count > 0)))
			{
				int index = this.dataGridView.SelectedRows[0].Index;
				if (this.pipeInterval != null)
				{
					LiftingHeightResultSum tag = this.dataGridView.Rows[index].Tag as LiftingHeightResultSum;
					if (tag != null)
					{
						if (!tag.IsPipe())
						{
							this.HideSum(index);
							this.raise_ValueOverwrited(this, null);
						}
					}
				}
				else if (this.ductInterval != null)
				{
					StaticPressureResultSum resultSum = this.dataGridView.Rows[index].Tag as StaticPressureResultSum;
					if (resultSum != null)
					{
						if (!resultSum.IsDuct())
						{
							this.HideSum(index);
							this.raise_ValueOverwrited(this, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Disposes the designer container; GC.KeepAlive keeps this instance reachable until that
		/// call returns.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager manager = new ComponentResourceManager(typeof(SimulationIntervalPanel));
			this.label2 = new Label();
			this.labelPM = new Label();
			this.checkBox = new CheckBox();
			this.labelSum = new Label();
			this.labelTitle = new Label();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.contextMenuStrip1 = new ValleLia.Forms.Controls.ContextMenuStrip();
			this.toolStripMenuItem1 = new ToolStripMenuItem();
			this.toolStripMenuItemDel = new ToolStripMenuItem();
			this.debugToolStripSeparator = new ToolStripSeparator();
			this.debugToolStripMenuItemPipeInterval = new ToolStripMenuItem();
			this.debugToolStripMenuItemDuctInterval = new ToolStripMenuItem();
			((ISupportInitialize)this.dataGridView).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			base.SuspendLayout();
			manager.ApplyResources(this.label2, "label2");
			this.label2.BackColor = Color.AliceBlue;
			this.label2.Name = "label2";
			this.label2.Click += new EventHandler(this.label_Click);
			manager.ApplyResources(this.labelPM, "labelPM");
			this.labelPM.BackColor = Color.AliceBlue;
			this.labelPM.Name = "labelPM";
			this.labelPM.Click += new EventHandler(this.labelPM_ButtonClick);
			manager.ApplyResources(this.checkBox, "checkBox");
			this.checkBox.BackColor = Color.AliceBlue;
			this.checkBox.Name = "checkBox";
			this.checkBox.UseVisualStyleBackColor = false;
			this.checkBox.CheckedChanged += new EventHandler(this.checkBox_CheckedChanged);
			manager.ApplyResources(this.labelSum, "labelSum");
			this.labelSum.BackColor = Color.AliceBlue;
			this.labelSum.Name = "labelSum";
			this.labelSum.Click += new EventHandler(this.label_Click);
			manager.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.BackColor = Color.AliceBlue;
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Click += new EventHandler(this.label_Click);
			manager.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeColumns = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = SystemColors.Window;
			this.dataGridView.BorderStyle = BorderStyle.None;
			this.dataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			this.dataGridView.ColumnHeadersVisible = false;
			this.dataGridView.ContextMenuStrip = this.contextMenuStrip1;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowTemplate.Height = 20;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView_CellBeginEdit);
			this.dataGridView.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
			this.dataGridView.CellEnter += new DataGridViewCellEventHandler(this.dataGridView1_CellEnter);
			this.dataGridView.CellMouseClick += new DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseClick);
			this.dataGridView.SelectionChanged += new EventHandler(this.dataGridView_SelectionChanged);
			this.dataGridView.MouseDoubleClick += new MouseEventHandler(this.dataGridView_MouseDoubleClick);
			this.dataGridView.PreviewKeyDown += new PreviewKeyDownEventHandler(this.dataGridView1_PreviewKeyDown);
			manager.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItem1, this.toolStripMenuItemDel, this.debugToolStripSeparator, this.debugToolStripMenuItemPipeInterval, this.debugToolStripMenuItemDuctInterval });
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);
			manager.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Click += new EventHandler(this.toolStripMenuItem1_Click);
			manager.ApplyResources(this.toolStripMenuItemDel, "toolStripMenuItemDel");
			this.toolStripMenuItemDel.Name = "toolStripMenuItemDel";
			this.toolStripMenuItemDel.Click += new EventHandler(this.toolStripMenuItemDel_Click);
			manager.ApplyResources(this.debugToolStripSeparator, "debugToolStripSeparator");
			this.debugToolStripSeparator.Name = "debugToolStripSeparator";
			manager.ApplyResources(this.debugToolStripMenuItemPipeInterval, "debugToolStripMenuItemPipeInterval");
			this.debugToolStripMenuItemPipeInterval.Name = "debugToolStripMenuItemPipeInterval";
			this.debugToolStripMenuItemPipeInterval.Click += new EventHandler(this.debugToolStripMenuItemPipeInterval_Click);
			manager.ApplyResources(this.debugToolStripMenuItemDuctInterval, "debugToolStripMenuItemDuctInterval");
			this.debugToolStripMenuItemDuctInterval.Name = "debugToolStripMenuItemDuctInterval";
			this.debugToolStripMenuItemDuctInterval.Click += new EventHandler(this.debugToolStripMenuItemDuctInterval_Click);
			manager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Window;
			
			this.Controls.Add(this.checkBox);
			this.Controls.Add(this.labelPM);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.labelSum);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dataGridView);
			base.Name = "SimulationIntervalPanel";
			this.Enter += new EventHandler(this.SimulationIntervalPanel_Enter);
			this.Leave += new EventHandler(this.SimulationIntervalPanel_Leave);
			((ISupportInitialize)this.dataGridView).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			base.ResumeLayout(false);

		}

		/// <summary>
		/// Clicks on the header labels raise SelectedChanged with this panel as sender.
		/// </summary>
		private void label_Click(object sender, EventArgs e)
		{
			this.raise_SelectedChanged(this, e);
		}

		/// <summary>
		/// Toggles the image key, which serves as the collapse flag, and mirrors it to the model's
		/// PanelCollapse. It then resizes and raises ExpandButtunClicked.
		/// </summary>
		private void labelPM_ButtonClick(object sender, EventArgs e)
		{
			if (this.labelPM.ImageKey == "FolderPlus")
			{
				this.labelPM.ImageKey = "FolderMinus";
			}
			else
			{
				this.labelPM.ImageKey = "FolderPlus";
			}
			if (this.pipeInterval != null)
			{
				this.pipeInterval.PanelCollapse = this.labelPM.ImageKey == "FolderPlus";
			}
			if (this.ductInterval != null)
			{
				this.ductInterval.PanelCollapse = this.labelPM.ImageKey == "FolderPlus";
			}
			this.UpdatePanelSize();
			this.raise_ExpandButtunClicked(this, null);
		}

		private void SimulationIntervalPanel_Enter(object sender, EventArgs e)
		{
		}

		private void SimulationIntervalPanel_Leave(object sender, EventArgs e)
		{
		}

		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if ((this.dataGridView.SelectedRows != null) && (this.dataGridView.SelectedRows.Count > 0))
			{
				EditValue(this.dataGridView.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// Works on the first selected row; the Opening handler has already hidden this item for
		/// pipe and duct rows.
		/// </summary>
		private void toolStripMenuItemDel_Click(object sender, EventArgs e)
		{
			if ((this.dataGridView.SelectedRows != null) && (this.dataGridView.SelectedRows.Count > 0))
			{
				this.HideSum(this.dataGridView.SelectedRows[0].Index);
				this.raise_ValueOverwrited(this, null);
			}
		}
		/// <summary>
		/// Debug menu items, shown only when Application.Debug is set, open a dump of the bound
		/// interval.
		/// </summary>
		private void debugToolStripMenuItemPipeInterval_Click(object sender, EventArgs e)
		{
			DumpObjectDialog.ShowObject(this.pipeInterval);
		}

		private void debugToolStripMenuItemDuctInterval_Click(object sender, EventArgs e)
		{
			DumpObjectDialog.ShowObject(this.ductInterval);
		}
		private void CalculateDialog_Selected(string value)
		{
			if (((this.calculateCell != null) && !string.IsNullOrEmpty(value)) && (this.calculateCell.DataGridView != null))
			{
				this.calculateCell.Value = value;
				int lastRow = this.calculateCell.DataGridView.Rows.Count - 1;
				if (this.calculateCell.RowIndex == lastRow)
				{   
					this.calculateCell.DataGridView.Focus();
				}
				this.Updated();
			}
		}

		// Properties
		public event EventHandler DataChanged;

		public event EventHandler CheckedChanged;

		public event EventHandler SelectedChanged;

		public event EventHandler ValueOverwrited;

		public event EventHandler ExpandButtunClicked;

		public event EventHandler CellEnter;

		public event EventHandler AllValueOverwrite;

		public event EventHandler RowSelectionChanged;

		/// <summary>
		/// Each raise_ method copies the delegate to a local before the null test, so a handler
		/// removed between the test and the call cannot cause a call through null.
		/// </summary>
		protected void raise_DataChanged(object value0, EventArgs value1)
		{
			EventHandler handler = this.DataChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_CheckedChanged(object value0, EventArgs value1)
		{
			EventHandler handler = this.CheckedChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_SelectedChanged(object value0, EventArgs value1)
		{
			EventHandler handler = this.SelectedChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ValueOverwrited(object value0, EventArgs value1)
		{
			EventHandler handler = this.ValueOverwrited;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ExpandButtunClicked(object value0, EventArgs value1)
		{
			EventHandler handler = this.ExpandButtunClicked;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_CellEnter(object value0, EventArgs value1)
		{
			EventHandler handler = this.CellEnter;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_AllValueOverwrite(object value0, EventArgs value1)
		{
			EventHandler handler = this.AllValueOverwrite;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_RowSelectionChanged(object value0, EventArgs value1)
		{
			EventHandler handler = this.RowSelectionChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		/// <summary>
		/// Getter returns the first selected row's index or -1; the setter ignores indexes outside
		/// the rows.
		/// </summary>
		public int SelectedRowIndex
		{
			get
			{
				if (((this.dataGridView.SelectedRows != null) && (this.dataGridView.SelectedRows.Count > 0)))
				{
					return this.dataGridView.SelectedRows[0].Index;
				}
				return -1;
			}
			set
			{
				if ((value >= 0) && (value < this.dataGridView.Rows.Count))
				{
					this.dataGridView.Rows[value].Selected = true;
				}
			}
		}

		/// <summary>
		/// Managed teardown disposes the designer components first and still calls base.Dispose if
		/// that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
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

		/// <summary>
		/// IsRoute comes from the result's IsPipe or IsDuct, and BoundingBox comes from the result;
		/// both are filled by GetEntityInfos.
		/// </summary>
		public struct EntityInfo
		{
			public bool IsRoute;
			public Box BoundingBox;
		}


		// Fields
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		/// <summary>
		/// Its bottom edge anchors the panel height in UpdatePanelSize.
		/// </summary>
		private Label label2;
		/// <summary>
		/// Its ImageKey, FolderPlus or FolderMinus, is the collapse flag read by UpdatePanelSize.
		/// </summary>
		private Label labelPM;
		private CheckBox checkBox;
		private Label labelSum;
		private Label labelTitle;
		private ValleLia.Forms.Controls.ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem toolStripMenuItemDel;
		private ToolStripMenuItem debugToolStripMenuItemPipeInterval;
		private ToolStripMenuItem debugToolStripMenuItemDuctInterval;
		private ToolStripSeparator debugToolStripSeparator;
		private IContainer components;
		/// <summary>
		/// At most one of these is bound by a constructor, and it decides which branch the data
		/// methods take.
		/// </summary>
		private LiftingHeightInterval pipeInterval;
		private StaticPressureInterval ductInterval;
		private DataGridViewCell calculateCell;
		private bool init;
		/// <summary>
		/// Passed to GetResultSum; when false, EditValue spreads an edit to matching rows.
		/// </summary>
		private bool sumUp;
		/// <summary>
		/// Row last recorded as highlighted, or -1; compared with the clicked row in
		/// dataGridView1_CellMouseClick.
		/// </summary>
		private int selectRowIndex;
		/// <summary>
		/// Set from the mouse state on each highlighted selection change and cleared by the next
		/// click on that row.
		/// </summary>
		private bool isSelectChangedByMouse;
	}
}
