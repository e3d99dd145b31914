/*
 * Merges the floor-height list of the current drawing with that of a drawing being loaded. The
 * user picks a base floor in each, which side's names win, and whether unused current floors are
 * dropped. The constructor fills both combo boxes and preselects base floors. Each later change to
 * a combo box, priority radio button or checkbox rebuilds the read-only grid through
 * ReNewDataGridView, with isInit blocking rebuilds while controls are set up in code. After
 * closing, GetFloorHeightSetting reads the merged list back from the grid, and OnClosed stores the
 * two options for the next opening.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Summary description for FloorHeightSettingLoadDialog.
	/// </summary>
	public partial class FloorHeightSettingLoadDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Floors of the drawing being added into. Its rows are laid into the grid first, and every
		/// loaded floor is matched against them.
		/// </summary>
		private ValleLia.Tools.FloorHeightSetting currentFloorSetting = null;
		/// <summary>
		/// Floors of the drawing being loaded. ReNewFloorSettingForLoadFile shifts their heights in
		/// place on every grid rebuild.
		/// </summary>
		private ValleLia.Tools.FloorHeightSetting loadFileFloorSetting= null;
		/// <summary>
		/// True while controls are changed in code. Their change events would otherwise call
		/// ReNewDataGridView before both combo boxes and options are set.
		/// </summary>
		private bool isInit;
		/// <summary>
		/// Names of the current drawing that are in use. When IsDeleteNoUsedFloorName is on, only
		/// current floors named here get a grid row.
		/// </summary>
		private StringCollection usedFloorName;
		private System.Boolean loadType;

		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		/// <param name="current">current</param>
		/// <param name="loadFile">loadFile</param>
		/// <param name="usedFloorNames">usedFloorNames</param>
		/// <param name = "ctrType">ctrType</param>
		public FloorHeightSettingLoadDialog(ValleLia.Tools.FloorHeightSetting current, ValleLia.Tools.FloorHeightSetting loadFile, StringCollection usedFloorNames, System.Boolean ctrType)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            currentFloorSetting	= current;
			loadFileFloorSetting = loadFile;
			usedFloorName = usedFloorNames;
			loadType = ctrType;
			// With ctrType true, the loaded side is labelled with a fixed Japanese caption in both
			// the grid header and the priority radio button.
			if (ctrType)
			{
				this.Column11.HeaderText = "図面の初期値";
				this.radioButtonPriorityFile.Text = "図面の初期値";
			}
			// Initialize must run before SetComboBoxFloorName, so the restored options are in
			// place when the grid is first built at the end of SetComboBoxFloorName.
			this.Initialize();
			this.SetComboBoxFloorName();
		}

		/// <summary>
		/// 現行図面の基準階名を取得／設定します。
		/// </summary>
		/// <returns>現行図面の基準階名。</returns>
		public string CurrentBaseFloorName
		{
			// Returns the combo box text, which is used as the floor name to look up in the
			// current setting.
			get
			{
                GC.KeepAlive(this);
                return this.comboBoxFloorListForCurrent.Text;
            }
			set
			{
				this.comboBoxFloorListForCurrent.Text = value;
                GC.KeepAlive(this);
            }
		}

		/// <summary>
		/// 取込む図面の基準階名を取得／設定します。
		/// </summary>
		/// <returns>取込む図面の基準階名。</returns>
		public string LoadFileBaseFloorName
		{
			get
			{
                GC.KeepAlive(this);
                return this.comboBoxFloorListForFile.Text;
            }
			set
			{
				this.comboBoxFloorListForFile.Text = value;
                GC.KeepAlive(this);
            }
		}

		/// <summary>
		/// 優先階名を取得／設定します。
		/// </summary>
		/// <returns>優先階名。</returns>
		public PriortyName PriortyFloorName
		{
			get
			{
				// No "both" button is tested. Any state where neither of the other two buttons is
				// checked is reported as Both.
				if (this.radioButtonPriorityCurrent.Checked)
				{
                    GC.KeepAlive(this);
                    return PriortyName.Current;
                }
				else if (this.radioButtonPriorityFile.Checked)
				{
                    GC.KeepAlive(this);
                    return PriortyName.LoadFile;
                }
				else
				{
					return PriortyName.Both;
				}
			}
			set
			{
                // Values other than Current and LoadFile check the Both button. Setting Checked
                // raises RadioButtonPriority_CheckedChanged, so the grid is rebuilt unless isInit
                // is set.
                if (value == PriortyName.Current)
                    this.radioButtonPriorityCurrent.Checked = true;
                else if (value == PriortyName.LoadFile)
                    this.radioButtonPriorityFile.Checked = true;
                else
                    this.radioButtonPriorityBoth.Checked = true;
                GC.KeepAlive(this);
            }
		}

		/// <summary>
		/// 不要な階名の削除を行うかどうかを示す値を取得／設定します。
		/// </summary>
		/// <returns>不要な階名の削除を行う場合はtrue、行わない場合は false。</returns>
		public bool IsDeleteNoUsedFloorName
		{
			get
			{
                GC.KeepAlive(this);
                return this.checkBoxNoUsedFloorNameDelete.Checked;
            }
			set
			{
				this.checkBoxNoUsedFloorNameDelete.Checked = value;
                GC.KeepAlive(this);
            }
		}

        /// <summary>
        /// 使われている階名を取得／設定します。
        /// </summary>
        /// <returns>使われている階名。</returns>
        public StringCollection UsedFloorName
		{
			get
			{
				return this.usedFloorName;
			}
			set
			{
				this.usedFloorName = value;
			}
		}

		#region Private methods

		/// <summary>
		/// Restores the saved priority and delete options, defaulting to LoadFile and true. Setting
		/// them here raises change events, and isInit makes those events skip the rebuild.
		/// </summary>
		private void Initialize()
		{
			// UIの初期化
			this.isInit = true;

			// 優先階名
			string keyName = "Cmds.Drawing.FloorHeightSettingLoadDialog.PriortyFloorName";
			this.PriortyFloorName = (PriortyName)Application.Parameters.GetEnum<PriortyName>(keyName, PriortyName.LoadFile);

			// 不要な階名の削除
			keyName = "Cmds.Drawing.FloorHeightSettingLoadDialog.DeleteNoUsedFloorName";
			this.IsDeleteNoUsedFloorName = Application.Parameters.GetBoolean(keyName, true);

			this.isInit = false;
        }

		/// <summary>
		/// Fills both combo boxes and preselects a base floor in each, then builds the grid once.
		/// </summary>
		private void SetComboBoxFloorName()
		{
			this.isInit = true;

			// コンボボックスに現行データベースの階名を設定
			this.comboBoxFloorListForCurrent.Items.Clear();
			if (this.currentFloorSetting != null)
			{
				// Items are FloorData objects. Their ToString text is used below for name matching
				// and is what the Text properties return.
				foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.currentFloorSetting.GetReverseList())
				{
					this.comboBoxFloorListForCurrent.Items.Add(floor);
				}
			}

			// コンボボックスに取込図面データベースの階名を設定
			this.comboBoxFloorListForFile.Items.Clear();
			if (this.loadFileFloorSetting != null)
			{
				foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.loadFileFloorSetting.GetReverseList())
				{
					this.comboBoxFloorListForFile.Items.Add(floor);
				}
			}

			// 上階を基準に取込図面データベースの階名を選択
			for (int i = this.comboBoxFloorListForCurrent.Items.Count - 1; i >= 0; i--)
			{
				string targetFloorName = this.comboBoxFloorListForCurrent.Items[i].ToString();
				for (int j = this.comboBoxFloorListForFile.Items.Count - 1; j >= 0; j--)
				{
					if (this.comboBoxFloorListForFile.Items[j].ToString() == targetFloorName)
					{
						this.comboBoxFloorListForCurrent.SelectedIndex = i;
						this.comboBoxFloorListForFile.SelectedIndex = j;
						goto EXIT;
					}
				}
			}

 			// 一致する階名がない場合、高さ0の階を選択
			if (0 < this.comboBoxFloorListForCurrent.Items.Count)
			{
				// The loop does not stop at a hit, so the last item with height 0 is selected. If
				// no item has height 0, the box keeps no selection.
				for(int i = 0; i< this.comboBoxFloorListForCurrent.Items.Count; i++)
				{
					if ((this.comboBoxFloorListForCurrent.Items[i] as ValleLia.Tools.FloorHeightSetting.FloorData).Height==0)
					{
						this.comboBoxFloorListForCurrent.SelectedIndex = i;
					}
				}
			}
			if (0 < this.comboBoxFloorListForFile.Items.Count)
			{
				for(int i = 0; i< this.comboBoxFloorListForFile.Items.Count; i++)
				{
					if ((this.comboBoxFloorListForFile.Items[i] as ValleLia.Tools.FloorHeightSetting.FloorData).Height==0)
					{
						this.comboBoxFloorListForFile.SelectedIndex = i;
					}
				}
			}

			EXIT:
			this.isInit = false;
			this.ReNewDataGridView();
		}

		private void ReNewDataGridView()
		{
			if (this.isInit)
				return;
			// Column use: 0 current name, 1 loaded name, 3 arrow, 4 resulting name, 5 height text
			// from GetFloorText, 6 numeric height. Column 2 is not written.
			this.dataGridViewFloor.Rows.Clear();

			// 現図面データメーカー
			if (this.dataGridViewFloor.Columns[0].Visible)
			{
				foreach (ValleLia.Tools.FloorHeightSetting.FloorData floor in this.currentFloorSetting.GetReverseList())
				{
					// Each current floor gets a row unless deletion is on and its name is missing
					// from usedFloorName. Result name and height start as the current floor's own.
					if (this.IsDeleteNoUsedFloorName==false
						|| this.usedFloorName.Contains(floor.Name))
					{
						int row = this.dataGridViewFloor.Rows.Add();
						this.dataGridViewFloor[0, row].Value = floor.Name;
						this.dataGridViewFloor[3, row].Value = "⇒";
						this.dataGridViewFloor[4, row].Value = floor.Name;
						this.dataGridViewFloor[5, row].Value = this.GetFloorText(floor.Height);
						this.dataGridViewFloor[6, row].Value = floor.Height;
					}
				}
			}

			// Aligns the loaded heights so the chosen loaded base floor sits at the height of the
			// chosen current base floor.
			this.ReNewFloorSettingForLoadFile(this.currentFloorSetting, this.CurrentBaseFloorName, this.loadFileFloorSetting, this.LoadFileBaseFloorName);

			//取込図面データメーカー
			List<ValleLia.Tools.FloorHeightSetting.FloorData> loadFloorFloorSettingList = loadFileFloorSetting.GetList();
			ValleLia.Tools.FloorHeightSetting.FloorData loadFileBaseFloor = loadFileFloorSetting.GetFloorData(this.LoadFileBaseFloorName);
			// Two passes over the loaded floors, with j = 0 then j = 1. Pass 0 pairs a loaded
			// floor with a row of the same name and height. Pass 1 pairs it by height alone.
			// Floors paired in either pass are removed from the list, so pass 1 only sees those
			// left over.
			for (uint i = 2, j = 0; i > 0; i--, j++)
			{
				for (int loadFileFloorIndex = loadFloorFloorSettingList.Count - 1; loadFileFloorIndex >= 0; loadFileFloorIndex--)
				{
					ValleLia.Tools.FloorHeightSetting.FloorData loadFileFloor = loadFloorFloorSettingList[loadFileFloorIndex];

					int currentRow = 0;
					bool found = false;
					for (; currentRow < this.dataGridViewFloor.Rows.Count; currentRow++)
					{
						string floorName = (string)this.dataGridViewFloor[0, currentRow].Value;
						double floor = (double)this.dataGridViewFloor[6, currentRow].Value;
						if (j == 0)
						{
							if (loadFileFloor.Name == floorName && loadFileFloor.Height == floor)
							{
								found = true;
								break;
							}
						}
						else if (j == 1)
						{
							if (loadFileFloor.Height == floor)
							{
								found = true;
								break;
							}
						}
						// Stops at the first row lower than the loaded floor. An insert at that
						// index then keeps rows in descending height, as long as they already are.
						if (loadFileFloor.Height > floor)
						{
							break;
						}
					}
					if (found == false)
					{
						// An unpaired floor gets its own row in pass 1 only. In pass 0 it is left
						// for the height match.
						if (j == 1)
						{
							if (currentRow < this.dataGridViewFloor.Rows.Count)
							{
	                            this.dataGridViewFloor.Rows.Insert(currentRow, 1);
	                        }
	                        else
	                        {
	                            currentRow = this.dataGridViewFloor.Rows.Add();
	                        }
	                        this.dataGridViewFloor[1, currentRow].Value = loadFileFloor.Name;
	                        this.dataGridViewFloor[3, currentRow].Value = "⇒";
	                        this.dataGridViewFloor[4, currentRow].Value = loadFileFloor.Name;
	                        this.dataGridViewFloor[5, currentRow].Value = this.GetFloorText(loadFileFloor.Height);
	                        this.dataGridViewFloor[6, currentRow].Value = loadFileFloor.Height;
						}
						continue;
					}

					DataGridViewRow row = this.dataGridViewFloor.Rows[currentRow];
					if (j == 0)
					{
						// Fills the loaded-name column only when it is empty or already holds this
						// name. A row never gets a second loaded name in pass 0.
						if (String.IsNullOrEmpty((string)row.Cells[1].Value) || (string)row.Cells[1].Value == loadFileFloor.Name)
						{
							row.Cells[1].Value = loadFileFloor.Name;
						}
					}
					else if (this.PriortyFloorName != PriortyName.Both && (String.IsNullOrEmpty((string)row.Cells[1].Value) || (string)row.Cells[1].Value == this.LoadFileBaseFloorName))
					{
						// The height-matched floor shares its height with the loaded base floor.
						// If it is the base floor, it takes this row. Any other floor at that
						// height gets a new row below, named after the base floor for LoadFile
						// priority, or else after this row's result.
						if (loadFileBaseFloor != null && loadFileBaseFloor.Height == loadFileFloor.Height)
						{
							if (loadFileFloor.Name == this.LoadFileBaseFloorName)
							{
								row.Cells[1].Value = loadFileFloor.Name;
								if (this.PriortyFloorName == PriortyName.LoadFile)
								{
									row.Cells[4].Value = loadFileFloor.Name;
								}
							}
							else
							{
								int newRow = currentRow + 1;
                                this.dataGridViewFloor.Rows.Insert(newRow, 1);
                                DataGridViewRow newRowObject = dataGridViewFloor.Rows[newRow];
                                newRowObject.Cells[1].Value = loadFileFloor.Name;
                                newRowObject.Cells[3].Value = "⇒";
                                if (this.PriortyFloorName == PriortyName.LoadFile)
                                {
                                    newRowObject.Cells[4].Value = this.LoadFileBaseFloorName;
                                }
                                else
                                {
                                    newRowObject.Cells[4].Value = row.Cells[4].Value;
                                }
                                newRowObject.Cells[5].Value = this.GetFloorText(loadFileBaseFloor.Height);
                                newRowObject.Cells[6].Value = loadFileBaseFloor.Height;
                            }
						}
						else
						{
							row.Cells[1].Value = loadFileFloor.Name;
							if (this.PriortyFloorName == PriortyName.LoadFile)
							{
								row.Cells[4].Value = loadFileFloor.Name;
							}
						}
					}
					else if (this.PriortyFloorName == PriortyName.Both || String.IsNullOrEmpty((string)row.Cells[1].Value) == false && (string)row.Cells[1].Value != loadFileFloor.Name)
					{
						int newRow = currentRow + 1;
                        this.dataGridViewFloor.Rows.Insert(newRow, 1);
                        DataGridViewRow newRowObject = dataGridViewFloor.Rows[newRow];
                        newRowObject.Cells[1].Value = loadFileFloor.Name;
                        newRowObject.Cells[3].Value = "⇒";
                        if (this.PriortyFloorName != PriortyName.Both && String.IsNullOrEmpty((string)newRowObject.Cells[0].Value) == false)
                        {
                            newRowObject.Cells[4].Value = row.Cells[4].Value;
                        }
                        else
                        {
                            newRowObject.Cells[4].Value = loadFileFloor.Name;
                        }
                        newRowObject.Cells[5].Value = this.GetFloorText(loadFileFloor.Height);
                        newRowObject.Cells[6].Value = loadFileFloor.Height;
                    }
					// Removing by index is safe here because the loop walks the list from the end.
					loadFloorFloorSettingList.RemoveAt(loadFileFloorIndex);
				}
			}

			// For neighbouring rows with equal height text under LoadFile priority, a current-only
			// row takes the result name of the row above. Because the text is rounded, heights of
			// 3000.2 and 3000.4 both give "＋3,000" and count as equal.
			if (0 < this.dataGridViewFloor.Rows.Count - 1)
			{
				for (int i = 1; i - 1 < this.dataGridViewFloor.Rows.Count - 1; i++)
				{
					int i2 = i - 1;
					string currentString = (string)this.dataGridViewFloor[5, i2].Value;
					string loadFileString = (string)this.dataGridViewFloor[5, i].Value;
					if (currentString == loadFileString && PriortyName.LoadFile == this.PriortyFloorName)
					{
						string currentFloorName = (string)this.dataGridViewFloor[0, i].Value;
						string loadFileFloorName = (string)this.dataGridViewFloor[1, i].Value;
						if (String.IsNullOrEmpty(currentFloorName)==false && String.IsNullOrEmpty(loadFileFloorName)==true)
						{
							this.dataGridViewFloor[4, i].Value = this.dataGridViewFloor[4, i2].Value;
						}
					}
				}
			}

			// 同一階名チェック
			List<string> usedListForChg = new List<string>();
			for (int row = 0; row < dataGridViewFloor.RowCount; row++)
			{
				DataGridViewRow objRow = dataGridViewFloor.Rows[row];
				string currentName = objRow.Cells[0].Value as String;
				string loadFileName = objRow.Cells[4].Value as String;
				if (String.IsNullOrEmpty(currentName) == false && String.IsNullOrEmpty(loadFileName) == false && usedListForChg.Contains(loadFileName) == false)
				{
					usedListForChg.Add(loadFileName);
				}
			}

			for (int row = 0; row < this.dataGridViewFloor.RowCount; row++)
			{
				string currentName = dataGridViewFloor[0, row].Value as String;
				string loadFileName = dataGridViewFloor[4, row].Value as String;
				// A loaded-only row is left alone if another row has the same result name and
				// height. Otherwise it gets the first free name among name, name(2) up to
				// name(999). For example, "2F" already used becomes "2F(2)".
				if (String.IsNullOrEmpty(currentName) == true && String.IsNullOrEmpty(loadFileName) == false)
				{
					double loadFileLevel = (double)dataGridViewFloor[6, row].Value;
					int targetRow;
					for (targetRow = 0; targetRow < this.dataGridViewFloor.RowCount; targetRow++)
					{
						if (row == targetRow)
							continue;
						double floorForTarget = (double)this.dataGridViewFloor[6, targetRow].Value;
						string loadFileNameForTarget = (string)this.dataGridViewFloor[4, targetRow].Value;
						if (loadFileName == loadFileNameForTarget && loadFileLevel == floorForTarget)
							break;
					}
					if (targetRow != this.dataGridViewFloor.RowCount)
					{
						continue;
					}
					for (int postFix = 1; postFix < 1000; postFix++)
					{
						string changeName = loadFileName;
						if (postFix > 1)
						{
							changeName = '(' + postFix.ToString() + ')';
							changeName = loadFileName + changeName;
						}
						if (usedListForChg.Contains(changeName) == false)
						{
							usedListForChg.Add(changeName);
							dataGridViewFloor[4, row].Value = changeName;
							break;
						}
					}
				}
			}

			// Final pass over every row. A result name already seen above gets the first suffix,
			// from (2) up, that no row's result name holds. Two "RF" rows become "RF" and "RF(2)".
			List<String> checkedList = new List<string>();
			for (int i = 0; i < this.dataGridViewFloor.RowCount; i++)
            {
				string targetStr = (string)this.dataGridViewFloor[4, i].Value;
				if (checkedList.Contains(targetStr))
				{
					for (int j = 2; ; j++)
					{
						bool nameOk = true;
						string addStr = '(' + j.ToString() + ')';
						string newName = targetStr + addStr;
						for (int k = 0; k < this.dataGridViewFloor.RowCount; k++)
						{
							string newTargetStr = (string)this.dataGridViewFloor[4, k].Value;
							if (newName == newTargetStr)
							{
								nameOk = false;
								break;
							}
						}
						if (nameOk == true)
						{
							this.dataGridViewFloor[4, i].Value = newName;
							break;
						}
					}
				}
				else
				{
					checkedList.Add(targetStr);
				}
			}

            GC.KeepAlive(this);
        }

		/// <summary>
		/// 各階名の階データを取得します。
		/// </summary>
		/// <param name="editFloorNames">新しい階名、古い階名の辞書型データ</param>
		/// <returns>各階名の階データ</returns>
		public ValleLia.Tools.FloorHeightSetting GetFloorHeightSetting(Dictionary<string, string> editFloorNames)
		{
			ValleLia.Tools.FloorHeightSetting result = new ValleLia.Tools.FloorHeightSetting();
			for (int row = 0; row < this.dataGridViewFloor.RowCount; row++)
			{
				ValleLia.Tools.FloorHeightSetting.FloorData floorData = new ValleLia.Tools.FloorHeightSetting.FloorData();
				// Column 4 must hold a value in every row, or ToString throws here.
				floorData.Name = this.dataGridViewFloor[4, row].Value.ToString();
				floorData.Height = (double)(this.dataGridViewFloor[6, row].Value);
				result.SortFloorHeight(floorData);
				if (this.dataGridViewFloor[0, row].Value != null)
				{
					string name = this.dataGridViewFloor[0, row].Value.ToString();
					if (String.IsNullOrEmpty(name) == false)
					{
						editFloorNames[floorData.Name] = name;
					}
				}
			}
            GC.KeepAlive(this);
            return result;
		}

		/// <summary>
		/// 階表示文字列を作成します。
		/// </summary>
		/// <param name="level">高さ(mm)</param>
		/// <returns>階表示文字列</returns>
		public string GetFloorText(double level)
		{
			string result;
			if (level == 0.0)
			{
				result = "±";
			}
			else if (level > 0.0)
			{
				result = "＋";
			}
			else
			{
				result = "－";
			}
			double height = System.Math.Abs(level);
			result += height.ToString("#,##0");
            GC.KeepAlive(this);
            return result;
		}

		/// <summary>
		/// 各階名の階データを再設定します。
		/// </summary>
		/// <param name="currentSetting">ベースにおいた図面</param>
		/// <param name="currentFloorName">現図面の基準階名</param>
		/// <param name="loadFileSetting">読み込んだ図面</param>
		/// <param name="loadFloorFloorName">読み込んだ図面の基準階名</param>
		public void ReNewFloorSettingForLoadFile(ValleLia.Tools.FloorHeightSetting currentSetting, string currentFloorName, ValleLia.Tools.FloorHeightSetting loadFileSetting, string loadFloorFloorName)
		{
			// Does nothing unless both base names exist in their settings. The loaded side is not
			// shifted when a combo box has no selection.
			if (currentSetting.Contains(currentFloorName) == true && loadFileSetting.Contains(loadFloorFloorName) == true)
			{
				ValleLia.Tools.FloorHeightSetting.FloorData currentFloorData = currentSetting.GetFloorData(currentFloorName);
				ValleLia.Tools.FloorHeightSetting.FloorData loadFileFloorData = loadFileSetting.GetFloorData(loadFloorFloorName);

				// For example, a current base at 3000 and a loaded base at 3500 give a delta of
				// 500. Every loaded floor is lowered by 500, bringing the loaded base to 3000.
				double refLevelDelta = (loadFileFloorData.Height - currentFloorData.Height);

				foreach (ValleLia.Tools.FloorHeightSetting.FloorData loadFile in loadFileSetting)
				{
					loadFile.Height -= refLevelDelta; 
				}
                GC.KeepAlive(this);
            }
			else
			{
                GC.KeepAlive(this);
            }		
		}
		#endregion

		#region UI event handlers
		/// <summary>
		/// OnClosedのオーバーライド
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			// 優先階名の値を登録
			string keyName = "Cmds.Drawing.FloorHeightSettingLoadDialog.PriortyFloorName";
			// Stored under the same keys Initialize reads, so the next dialog opens with these
			// choices. The enum is stored as its integer value.
			Application.Parameters.set_Int32(keyName, (int)this.PriortyFloorName);
			// 不要な階名の削除の値を登録
			keyName = "Cmds.Drawing.FloorHeightSettingLoadDialog.DeleteNoUsedFloorName";
			Application.Parameters.set_Boolean(keyName, this.IsDeleteNoUsedFloorName);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// コンボボックス値変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxFloorList_SelectedIndexChanged(object sender, EventArgs e)
		{
			ReNewDataGridView();
		}

		/// <summary>
		/// 優先階名の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButtonPriority_CheckedChanged(object sender, EventArgs e)
		{
			// Switching radio buttons raises CheckedChanged on both the old and the new button.
			// Reacting only to the checked one rebuilds the grid once.
			System.Windows.Forms.RadioButton rb = sender as System.Windows.Forms.RadioButton;
			if (rb != null && rb.Checked == true)
			{
				ReNewDataGridView();
			}
		}

		/// <summary>
		/// 不要な階名の削除情報の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxNoUsedFloorNameDelete_CheckedChanged(object sender, EventArgs e)
		{
			ReNewDataGridView();
        }
        #endregion

        /// <summary>
        /// 優先階名の列挙型
        /// </summary>
        public enum PriortyName
        {
            /// <summary>
            /// 現在の図面
            /// </summary>
            Current = 0,
            /// <summary>
            /// ファイルから取り込んだ図面
            /// </summary>
            LoadFile = 1,
            /// <summary>
            /// 現在の図面とファイルから取り込んだ図面の両方
            /// </summary>
            Both = 2
        }
    }
}
