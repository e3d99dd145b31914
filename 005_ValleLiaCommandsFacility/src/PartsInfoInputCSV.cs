/*
 * Imports parts data from a Shift_JIS CSV file the user picks and applies it through SetPartsInfo.
 * OnStart asks for the file, then shows an options dialog whose four flags are read from and saved
 * back to Settings. It parses the file with LoadCsv into a DataList and applies it. It then shows
 * a summary with the record count, the fix count, the codes not found and the OverlapItems filled
 * while parsing, and finally flushes the updated entities. The nested DataList maps each code to
 * DataItems, which maps each sub code to its list of name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public partial class PartsInfoInputCSV : Command
	{
        //-------------------------------------------------------
        public PartsInfoInputCSV()
		{
		}
        //-------------------------------------------------------
        public class DataSet
        {
            public PartsDatas Properties;
            public HyperLinks Links;

            public DataSet()
            {
                Properties = new PartsDatas();
                Links = new HyperLinks();
            }
        }
        //-------------------------------------------------------
        public class DataItem
        {
            public string Name;
            public string Value;
            public DataItem()
            {
            }
        }
        //-------------------------------------------------------
        [DefaultMemberAttribute("Item")]
        public class DataSubItems : List<DataItem>
        {
            public DataSubItems()
            {
            }
        }
        //-------------------------------------------------------
        [DefaultMemberAttribute("Item")]
        public class DataItems : Dictionary<string, DataSubItems>
        {
            public void AddItem(string subCode, string name, string value)
            {
                DataSubItems subItems = null;
                // Name/value rows that come before any sub-code row have a null sub code and are
                // grouped under the key "nullptr"; an empty sub code discards the item entirely.
                if (subCode == null)
                {
                    subCode = "nullptr";
                }
                if (subCode != "")
                {
                    subItems = null;
                    if (!TryGetValue(subCode, out subItems))
                    {
                        // The first item for a sub code creates its list; later items with the
                        // same key are appended in file order.
                        subItems = new DataSubItems();
                        this[subCode] = subItems;
                    }
                    DataItem dataItem = new DataItem();
                    dataItem.Name = name;
                    dataItem.Value = value;
                    subItems.Add(dataItem);
                }
            }
            public DataItems()
            {
            }
        }
        [DefaultMemberAttribute("Item")]
        public class DataList : Dictionary<string, DataItems>
        {
            public void AddItems(string code, DataItems items)
            {
                // Null or empty codes are skipped, and a repeated code keeps its first block: with
                // two blocks for code A123, the second block's items are dropped.
                if (!(string.IsNullOrEmpty(code) || ContainsKey(code)))
                {
                    Add(code, items);
                }
            }
            public DataList()
            {
            }
        }
        //-------------------------------------------------------
        public class OverlapItem
        {
            public string Code;
            public string SubCode;
            public OverlapItem()
            {
            }
        }
        //-------------------------------------------------------
        [DefaultMemberAttribute("Item")]
        public partial class OverlapItems : List<OverlapItem>
        {
            public OverlapItems()
            {
            }
        }
        //-------------------------------------------------------
        private string GetFileName()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            string cmdName = "CmdPanel.Facility.PartsInfoInputCSV.DirName";
            openFileDialog.InitialDirectory = Settings.GetDirectory(cmdName);
            openFileDialog.Filter = "CSV（カンマ区切り）(*.csv)|*.csv";
            openFileDialog.FilterIndex = 0;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            if (ModalDialog.Show(openFileDialog) == System.Windows.Forms.DialogResult.OK)
            {
                cmdName = "CmdPanel.Facility.PartsInfoInputCSV.DirName";
                // Remembers the chosen folder so the next dialog opens there.
                Settings.set_String(cmdName, Path.GetDirectoryName(openFileDialog.FileName));
                return openFileDialog.FileName;
            }
            // An empty string means the dialog was cancelled; OnStart checks for it.
            return "";
        }
        //-------------------------------------------------------
        private DataList LoadCsv(string fileName, ref int maxCount, ref int nullCount, OverlapItems overlapItems)
		{
			DataList list = new DataList();
			try
			{
                // FileShare.ReadWrite lets the file be read even while another program has it open
                // for writing.
                StreamReader sr = new StreamReader(new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.GetEncoding("Shift_JIS"));
				string str;
				string str2 = "";
				string code = str2;
				string subCode = null;
				DataItems dataItems = null;
				// State 0 means the format is not yet known. The first code header sets it to 2
				// for the older header or 1 for the newer one, and only the newer format
				// recognises sub-code rows.
				int state = 0;
				int kind_CsvOld = 2;
				int kind_Csv = 1;
				while ((str = sr.ReadLine()) != null)
				{
					// Rows with fewer than two fields, including blank lines, are ignored.
					List<string> ar = StringConvert.SplitCsvString(str);
					if (ar.Count >= 2)
					{
						if (state == 0)
						{
							// Rows before the first code header leave state at 0 and find
							// dataItems still null, so they are dropped.
							state = IsPartsCodeOld(ar[0]) ? kind_CsvOld : state;
							state = IsPartsCode(ar[0]) ? kind_Csv : state;
						}
						if ((state == kind_CsvOld && IsPartsCodeOld(ar[0])) || (state == kind_Csv && IsPartsCode(ar[0])))
						{
							// The previous block is stored before a new one is started.
							if (!string.IsNullOrEmpty(code) && dataItems != null)
							{
								list.AddItems(code, dataItems);
							}
							// Counts every code row, including empty and repeated codes.
							maxCount++;
							code = ar[1];

							// Called while list holds only the earlier blocks, before the current
							// block is added.
							overlapItems.AddItem(list, code);
                            // The sub code resets, so name/value rows placed directly under a code
                            // row go to the "nullptr" group.
                            subCode = null;
                            dataItems = new DataItems();

                            // A block with an empty code is counted here and never reaches list,
                            // because both flush points require a non-empty code.
                            if (string.IsNullOrEmpty(code))
								nullCount++;
						}
						else if (state == kind_Csv && IsPartsSubCode(ar[0]))
						{
							// In the older format a branch-number row is not matched here; it is
							// stored as an ordinary name/value item.
							subCode = ar[1];
							overlapItems.AddItem(dataItems, code, subCode);
						}
						else if (!string.IsNullOrEmpty(ar[0]) && dataItems != null)
						{
							string name = ar[0];
							string value = ar[1];
							// Writes cubic metres with a superscript 3 in item names, so
							// "Flow[m3/h]" becomes "Flow[m³/h]".
							name = name.Replace("[m3/h]", "[m³/h]");
							name = name.Replace("[m3/min]", "[m³/min]");
							dataItems.AddItem(subCode, name, value);
						}
					}
				}
				// The last block has no following code row to flush it, so it is stored here.
				if (!string.IsNullOrEmpty(code) && dataItems != null)
				{
					list.AddItems(code, dataItems);
				}
				sr.Close();
				sr = null;
				return list;
			}
			catch (Exception ex)
			{
				// Any read or parse failure shows an error and returns null, which makes OnStart
				// skip applying the data and showing the summary.
				string str4 = "部材情報の読み込み";
				string str5 = "\n";
				MessageBox.ShowError("ＣＳＶファイルの読み込みに失敗しました。" + str5 + ex.Message, str4);
				return null;
			}
		}
        //-------------------------------------------------------
        private bool IsPartsCodeOld(string str)
		{
			return str == "部材コード";
		}
        //-------------------------------------------------------
        private bool IsPartsCode(string str)
		{
			return str == "機器番号" || str == "设备编号" || str == "Equipment number";
		}
        //-------------------------------------------------------
        private bool IsPartsSubCode(string str)
		{
			return str == "枝番号" || str == "子编号" || str == "Branch number";
		}
        //-------------------------------------------------------
        private bool IsPartsName(string str)
		{
			return str == "名称" || str == "Name";
		}
		//-------------------------------------------------------
		private bool IsPartsModel(string str)
		{
			return str == "型番" || str == "型号" || str == "Model number";
		}
		//-------------------------------------------------------
		private bool IsAggregateGroup1(string str)
		{
			return str == "大分類" || str == "大分类" || str == "Large classification";
		}
		//-------------------------------------------------------
		private bool IsAggregateGroup2(string str)
		{
			return str == "中分類" || str == "中分类" || str == "Middle classification";
		}
		//-------------------------------------------------------
		private bool IsAggregateGroup3(string str)
		{
			return str == "小分類" || str == "小分类" || str == "Small classification";
		}
        //-------------------------------------------------------
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The command works on the whole CSV rather than on a selection, so the selection is
			// cleared.
			selectEntity.Clear();
			return true;
		}
        //-------------------------------------------------------
        public override void OnStart()
		{
			string fileName = GetFileName();
            if (!string.IsNullOrEmpty(fileName))
            {
                PartsInfoInputCSVDialog partsInfo = new PartsInfoInputCSVDialog();
                string cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsPartsName";
                // The defaults are false for the name and number options and true for clear and
                // update.
                partsInfo.IsPartsName = Settings.GetBoolean(cmdName, false);
                cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsPartsNo";
                partsInfo.IsPartsNo = Settings.GetBoolean(cmdName, false);
                cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsClear";
                partsInfo.IsClear = Settings.GetBoolean(cmdName, true);
                cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsUpdate";
                partsInfo.IsUpdate = Settings.GetBoolean(cmdName, true);

                if (ModalDialog.Show(partsInfo) == System.Windows.Forms.DialogResult.OK)
                {
                    // Options are saved only when the dialog is accepted, so cancelling keeps the
                    // previous settings.
                    cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsPartsName";
                    Settings.set_Boolean(cmdName, partsInfo.IsPartsName);
                    cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsPartsNo";
                    Settings.set_Boolean(cmdName, partsInfo.IsPartsNo);
                    cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsClear";
                    Settings.set_Boolean(cmdName, partsInfo.IsClear);
                    cmdName = "CmdPanel.Facility.PartsInfoInputCSV.IsUpdate";
                    Settings.set_Boolean(cmdName, partsInfo.IsUpdate);

                    int maxCount = 0;
                    int nullCount = 0;
                    OverlapItems overlapItems = new OverlapItems();
                    // maxCount and nullCount are filled by LoadCsv through ref.
                    DataList list = LoadCsv(fileName, ref maxCount, ref nullCount, overlapItems);
                    if (list != null)
                    {
                        List<string> notFoundPartsNo = new List<string>();
                        int fixCount = 0;
                        SetPartsInfo(list, partsInfo.IsPartsName, partsInfo.IsPartsNo, partsInfo.IsClear, partsInfo.IsUpdate, notFoundPartsNo, ref fixCount);

                        PartsInfoInputCSVDialog2 partsInfo2 = new PartsInfoInputCSVDialog2();
                        partsInfo2.SetMsg(maxCount, fixCount, notFoundPartsNo, overlapItems);
                        ModalDialog.Show(partsInfo2);

                        // Runs after the summary dialog closes, applying the entity changes made
                        // by SetPartsInfo.
                        FlushUpdateEntities();
                    }
                }
            }
            // Reached on every path: a cancelled file choice, a cancelled dialog, a failed read
            // and a finished import.
            CommandEnd();

		}
        //-------------------------------------------------------
        public override void OnEnd()
		{
		}
	}
}
