/*
 * A developer dialog that walks every top-level parts tree in the application's
 * SpotPartsTreeSystem and either lists matching part properties in a grid or writes diagnostic CSV
 * files under the Log folder of the parts Develop directory. On the first tab, buttonSort_Click
 * takes a '|'-separated query and fills dataGridViewSort through the recursive SortParts, and
 * buttonSortCSV_Click writes that grid to a Shift_JIS file. Each button on the second tab runs its
 * own recursive walk (OutputProptyAllCSV, SetPartsInfoEntTypes with SavePartsInfo, OutputPrim) or
 * scans image folders, then writes UTF-8 or Shift_JIS CSVs. All walks share the partsSheets field
 * for folder lookups, and most handlers create it only when it is still null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands.Parts
{
	public class PartsCheckDialog : Form
	{
		private Button buttonOK;

		/// <summary>
		/// 詳細情報を出力するのに必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PartsCheckDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		#region 後始末

		/// <summary>
		/// Lazily created parts database that every walk uses for GetPartsFolder lookups.
		/// buttonSort_Click, buttonProptyAllCSV_Click and buttonImg_Click create it with
		/// debug_isAllPartsLoad set, and buttonPartsInfo_Click creates it without that flag.
		/// OutputPrim replaces it for each tree item. Because the handlers create it only when it
		/// is null, whichever instance exists first is reused by later clicks.
		/// </summary>
		private ValleLia.Databases.PartsSheets partsSheets;

		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only when disposing is true; base.Dispose runs in
			// both cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Must be assigned before buttonPartsInfo_Click runs, because SavePartsInfo calls
		/// Command.CreateDummyPartsEntity. If that call throws, the exception is caught per folder
		/// and only the folder path goes to the debug message.
		/// </summary>
		public Command Command;

		#region Visual Studio

		private System.Windows.Forms.Button buttonSort;
		/// <summary>
		/// Holds the search query that SortParts parses.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxSort;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsCheckDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonSort = new System.Windows.Forms.Button();
			this.textBoxSort = new System.Windows.Forms.TextBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.radioButtonSortOne = new System.Windows.Forms.RadioButton();
			this.radioButtonSortAll = new System.Windows.Forms.RadioButton();
			this.dataGridViewSort = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.buttonSortCSV = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.buttonPartsInfo = new System.Windows.Forms.Button();
			this.buttonImg = new System.Windows.Forms.Button();
			this.buttonPrim = new System.Windows.Forms.Button();
			this.buttonProptyAllCSV = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewSort)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonSort
			// 
			resources.ApplyResources(this.buttonSort, "buttonSort");
			this.buttonSort.Name = "buttonSort";
			this.buttonSort.UseVisualStyleBackColor = true;
			this.buttonSort.Click += new System.EventHandler(this.buttonSort_Click);
			// 
			// textBoxSort
			// 
			resources.ApplyResources(this.textBoxSort, "textBoxSort");
			this.textBoxSort.Name = "textBoxSort";
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.checkBox1);
			this.tabPage1.Controls.Add(this.radioButtonSortOne);
			this.tabPage1.Controls.Add(this.radioButtonSortAll);
			this.tabPage1.Controls.Add(this.dataGridViewSort);
			this.tabPage1.Controls.Add(this.textBoxSort);
			this.tabPage1.Controls.Add(this.buttonSortCSV);
			this.tabPage1.Controls.Add(this.buttonSort);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// radioButtonSortOne
			// 
			resources.ApplyResources(this.radioButtonSortOne, "radioButtonSortOne");
			this.radioButtonSortOne.Name = "radioButtonSortOne";
			this.radioButtonSortOne.TabStop = true;
			this.radioButtonSortOne.UseVisualStyleBackColor = true;
			// 
			// radioButtonSortAll
			// 
			resources.ApplyResources(this.radioButtonSortAll, "radioButtonSortAll");
			this.radioButtonSortAll.Checked = true;
			this.radioButtonSortAll.Name = "radioButtonSortAll";
			this.radioButtonSortAll.TabStop = true;
			this.radioButtonSortAll.UseVisualStyleBackColor = true;
			// 
			// dataGridViewSort
			// 
			resources.ApplyResources(this.dataGridViewSort, "dataGridViewSort");
			this.dataGridViewSort.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewSort.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column6,
            this.Column3,
            this.Column7,
            this.Column4,
            this.Column8,
            this.Column5,
            this.Column9});
			this.dataGridViewSort.Name = "dataGridViewSort";
			this.dataGridViewSort.RowHeadersVisible = false;
			this.dataGridViewSort.RowTemplate.Height = 21;
			// 
			// Column1
			// 
			this.Column1.FillWeight = 150F;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column6
			// 
			resources.ApplyResources(this.Column6, "Column6");
			this.Column6.Name = "Column6";
			this.Column6.ReadOnly = true;
			// 
			// Column3
			// 
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// Column7
			// 
			resources.ApplyResources(this.Column7, "Column7");
			this.Column7.Name = "Column7";
			this.Column7.ReadOnly = true;
			// 
			// Column4
			// 
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			// 
			// Column8
			// 
			resources.ApplyResources(this.Column8, "Column8");
			this.Column8.Name = "Column8";
			this.Column8.ReadOnly = true;
			// 
			// Column5
			// 
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			// 
			// Column9
			// 
			resources.ApplyResources(this.Column9, "Column9");
			this.Column9.Name = "Column9";
			// 
			// buttonSortCSV
			// 
			resources.ApplyResources(this.buttonSortCSV, "buttonSortCSV");
			this.buttonSortCSV.Name = "buttonSortCSV";
			this.buttonSortCSV.UseVisualStyleBackColor = true;
			this.buttonSortCSV.Click += new System.EventHandler(this.buttonSortCSV_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.buttonPartsInfo);
			this.tabPage2.Controls.Add(this.buttonImg);
			this.tabPage2.Controls.Add(this.buttonPrim);
			this.tabPage2.Controls.Add(this.buttonProptyAllCSV);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// buttonPartsInfo
			// 
			resources.ApplyResources(this.buttonPartsInfo, "buttonPartsInfo");
			this.buttonPartsInfo.Name = "buttonPartsInfo";
			this.buttonPartsInfo.UseVisualStyleBackColor = true;
			this.buttonPartsInfo.Click += new System.EventHandler(this.buttonPartsInfo_Click);
			// 
			// buttonImg
			// 
			resources.ApplyResources(this.buttonImg, "buttonImg");
			this.buttonImg.Name = "buttonImg";
			this.buttonImg.UseVisualStyleBackColor = true;
			this.buttonImg.Click += new System.EventHandler(this.buttonImg_Click);
			// 
			// buttonPrim
			// 
			resources.ApplyResources(this.buttonPrim, "buttonPrim");
			this.buttonPrim.Name = "buttonPrim";
			this.buttonPrim.UseVisualStyleBackColor = true;
			this.buttonPrim.Click += new System.EventHandler(this.buttonPrim_Click);
			// 
			// buttonProptyAllCSV
			// 
			resources.ApplyResources(this.buttonProptyAllCSV, "buttonProptyAllCSV");
			this.buttonProptyAllCSV.Name = "buttonProptyAllCSV";
			this.buttonProptyAllCSV.UseVisualStyleBackColor = true;
			this.buttonProptyAllCSV.Click += new System.EventHandler(this.buttonProptyAllCSV_Click);
			// 
			// PartsCheckDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonOK);
			this.Name = "PartsCheckDialog";
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewSort)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Depth-first search that fills dataGridViewSort with properties matching sortText.
		/// Children are searched before the node's own items. sheetIDs holds the FolderFullID of
		/// every folder already searched, so a folder referenced from several tree items is listed
		/// once per search. sortText has the form "key|value|key|value|...". The first key is
		/// matched against each property key, exactly when radioButtonSortAll is checked and as a
		/// substring otherwise. Its value must equal the property's value unless the value is given
		/// empty, and each later pair names another property of the same item.
		/// </summary>
		private void SortParts(SpotPartsTree spotPartsTree, string sortText, StringCollection sheetIDs)
		{

			foreach (SpotPartsTree tree in spotPartsTree)
			{
				SortParts(tree, sortText, sheetIDs);
			}

			// Example: "A|1|B|2" keeps items whose property matching A holds "1" and whose
			// property B holds "2", while "A||B" accepts any value of A as long as B is non-empty.
			string[] texts = sortText.Split('|');
			if (texts != null && texts.Length > 0)
			{

				// The first path segment is dropped for the grid's last column, so "Root\Sub\Leaf"
				// becomes "Sub\Leaf". A path with no backslash gives IndexOf -1 and index 0, and
				// stays unchanged.
				string path = spotPartsTree.FullPath;
				int index = path.IndexOf("\\") + 1;
				if (index > 0)
				{
					path = path.Substring(index);
				}

				for (int i = 0; i < spotPartsTree.TreeItemCount; i++)
				{
					var item = spotPartsTree.get_TreeItem(i);

					// Folders are looked up by the item's PartsID; items with no folder are
					// skipped silently.
					var folder = partsSheets.GetPartsFolder(item.PartsID);
					if (folder != null)
					{
						// The ID is recorded before the folder is scanned, so a folder with no
						// matches is not scanned again in this search either.
						if (!sheetIDs.Contains(folder.FolderFullID))
						{
							sheetIDs.Add(folder.FolderFullID);

							foreach (string key in folder.ItemIDs)
							{
								bool isMatch = false;
								PartsItem partsItem;
								partsItem = folder.GetPartsItem(key);
								if (partsItem != null)
								{
									foreach (string typeString in partsItem.GetPropertyKeys())
									{
										if (checkBox1.Checked)
										{
											isMatch = false;
										}

										// InitializeComponent checks radioButtonSortAll, so exact
										// key equality is the default.
										if (radioButtonSortAll.Checked)
										{
											isMatch = typeString == texts[0];
										}
										else
										{
											isMatch = typeString.IndexOf(texts[0]) >= 0;
										}
										if (isMatch)
										{

											string text = partsItem.GetPropertyValue(typeString);
											string unit = partsItem.GetPropertyUnit(typeString);
											ValleLia.Databases.PartsDataTypes type = partsItem.GetPropertyType(typeString);

											bool isTest = true;
											// With only a key given (texts.Length 1), every
											// matching key is accepted regardless of its value.
											if (texts.Length > 1)
											{
												if (text != texts[1])
												{
													if (!string.IsNullOrEmpty(texts[1]))
													{
														isTest = false;
													}
												}

												// The pairs start at index 2 and the loop advances
												// two at a time, once by the iSort++ at its end and
												// once by the for statement. So texts[2], texts[4]
												// and so on are keys, and the entry after each is
												// the wanted value. A key whose value on this item
												// is null or empty rejects the item, and a trailing
												// key with no value after it only has to be
												// non-empty.
												for (int iSort = 2; iSort < texts.Length; iSort++)
												{
													if (!isTest)
														break;
													string alphabetic = partsItem.GetPropertyValue(texts[iSort]);
													if (string.IsNullOrEmpty(alphabetic))
													{
														isTest = false;
														break;
													}
													{
														if (iSort + 1 < texts.Length)
														{
															if (alphabetic != texts[iSort + 1])
															{
																isTest = false;
																break;
															}
														}
														else
														{
															break;
														}
													}
													iSort++;
												}
											}

											if (isTest)
											{
												// The nine values fill the grid's nine columns in
												// order: SheetID, FolderID, ItemID, sheet name,
												// matched key, value, unit, data type and trimmed
												// tree path.
												dataGridViewSort.Rows.Add(new object[] { partsItem.SheetID, partsItem.FolderID, partsItem.ItemID, partsItem.ParentSheet.SheetName, typeString, text, unit, type, path });
											}

											// With checkBox1 unchecked, the scan of this item
											// stops at its first matching key, even when that
											// key's value test failed. With it checked, every
											// matching key of every item gives its own row.
											if (!checkBox1.Checked)
											{
												break;
											}
										}
									}
								}

								// isMatch keeps the result of the last key examined. So with
								// checkBox1 unchecked, the folder's scan ends at the first item
								// that had a key match, whatever its value test said, and the
								// items after it are not looked at.
								if (!checkBox1.Checked && isMatch)
								{
									break;
								}
							}
						}
					}
				}
				// GC.KeepAlive(this) keeps the dialog reachable up to this point and has no other
				// effect.
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Pre-order walk that gathers into the caller's collections an indented tree outline, one
		/// PartsData per distinct class/key/unit/type, the distinct property values, the distinct
		/// "key,value" pairs and the distinct parametric names. Unlike SortParts, the node's own
		/// items are processed before its children. There is no folder dedup, so a folder reached
		/// from several tree items is read each time; the Contains checks keep the string
		/// collections free of repeats.
		/// </summary>
		private void OutputProptyAllCSV(SpotPartsTree tree, System.Collections.Specialized.StringCollection treeNames, Dictionary<string, ValleLia.Databases.PartsData> propertyDatas, ValleLia.Tools.StringCollection propertyValues, ValleLia.Tools.StringCollection propertyItemValues, ValleLia.Tools.StringCollection parametricValues)
		{
			PartsData data;
			string text = ""; ;
			// The loop runs Level + 2 times, so a node at Level 0 gets two leading commas and a
			// node at Level 1 gets three, pushing deeper names one CSV column further right. The
			// folder names added below get no comma, and item names get one.
			for (int j = -2; j < tree.Level; j++)
			{
				text += ",";
			}
			treeNames.Add(text + tree.Name);
			for (int i = 0; i < tree.TreeItemCount; i++)
			{
				var item = tree.get_TreeItem(i);

				var folder = partsSheets.GetPartsFolder(item.PartsID);
				if (folder != null)
				{
					// Only names whose type is IsParametric are collected.
					foreach (string parametricName in folder.ParametricDatas.Keys)
					{
						ValleLia.Databases.PartsDataTypes type = folder.ParametricDatas.GetType(parametricName);

						if (type == ValleLia.Databases.PartsDataTypes.IsParametric)
						{

							if (!parametricValues.Contains(parametricName))
							{
								parametricValues.Add(parametricName);
							}
						}
					}

					// The folder's 名称 value is added to the outline only when
					// PartsLanguageConvert.IsText accepts it.
					string path = folder.GetPropertyValue("名称");
					if (PartsLanguageConvert.IsText(path))
					{
						treeNames.Add(path);
					}

					foreach (string key in folder.ItemIDs)
					{
						PartsItem partsItem;
						partsItem = folder.GetPartsItem(key);
						if (partsItem != null)
						{
							if (PartsLanguageConvert.IsText(partsItem.ItemName))
							{
								treeNames.Add("," + partsItem.ItemName);
							}
							foreach (string typeString in partsItem.GetPropertyKeys())
							{
								// The keys in these empty branches contribute nothing; every other
								// key goes to the final else branch.
								if (typeString == "旧データ[レイヤー名]")
								{
								}
								else if (typeString == "旧データ[部材ID]")
								{
								}
								else if (typeString == "旧データ[部材パス]")
								{
								}
								else if (typeString == "旧データ[分岐グループ]")
								{
								}
								else if (typeString == "図面フォルダ")
								{
								}
								else if (typeString == "基本図形")
								{
								}
								else if (typeString == "図面ファイル")
								{
								}
								else if (typeString == "名称")
								{
								}
								else
								{

									data = new ValleLia.Databases.PartsData();

									{
										data.Key = typeString;
										data.Value = partsItem.GetPropertyValue(typeString);
										data.Unit = partsItem.GetPropertyUnit(typeString);
										data.Type = partsItem.GetPropertyType(typeString);
										// Any value that IsNumber accepts becomes "0" and any that
										// IsPoint accepts becomes "0,0,0". Such values therefore
										// count as one value each in propertyValues and
										// propertyItemValues. The point text itself contains
										// commas.
										if (PartsLanguageConvert.IsNumber(data.Value))
										{
											data.Value = "0";
										}
										else if (PartsLanguageConvert.IsPoint(data.Value))
										{
											data.Value = "0,0,0";
										}

										if (!propertyValues.Contains(data.Value))
										{
											propertyValues.Add(data.Value);
										}

										// ',' joins key parts: key K with value V is stored as
										// "K,V", which becomes two cells when written.
										const char NotContainChar = ',';
										string value = data.Value;
										if (!propertyItemValues.Contains(data.Key + NotContainChar + value))
										{
											string valueText = data.Value;
											propertyItemValues.Add(data.Key + NotContainChar + valueText);
										}

										string key_new = data.Key;
										// The dictionary key is keyMCM (class,key) plus the unit
										// and the type name. Entries that differ only by SheetID
										// therefore overwrite each other, and the stored data.Key
										// "class,sheet,key" carries the SheetID of the last folder
										// visited.
										string keyMCM = folder.ClassName + NotContainChar + key_new;

										string keyClass = folder.ClassName + NotContainChar + folder.SheetID + NotContainChar + key_new;
										data.Key = keyClass;

										string dataClassFullName = keyMCM + data.Unit + ((ValleLia.Databases.PartsDataTypes)data.Type).ToString();
										propertyDatas[dataClassFullName] = (ValleLia.Databases.PartsData)data;

									}
								}
							}
						}
					}
				}
			}

			for (int i = 0; i < tree.Count; i++)
			{
				SpotPartsTree tree2 = tree[i] as SpotPartsTree;

				OutputProptyAllCSV(tree2, treeNames, propertyDatas, propertyValues, propertyItemValues, parametricValues);

			}
		}

		/// <summary>
		/// Runs the property dump. It walks every top-level tree except the five named in the chain
		/// below, writes five UTF-8 files named 部材情報(...).csv into the Log folder (overwriting
		/// earlier ones), and then opens the folder through the shell.
		/// </summary>
		private void OutputProptyAllCSV()
		{
			System.Collections.Specialized.StringCollection treeNames = new System.Collections.Specialized.StringCollection();
			Dictionary<string, ValleLia.Databases.PartsData> propertyDatas = new Dictionary<string, PartsData>();
			StringCollection propertyValues = new StringCollection();
			StringCollection propertyItemValues = new StringCollection();
			StringCollection parametricValues = new StringCollection();

			foreach (SpotPartsTree tree1 in ValleLia.Application.SpotPartsTreeSystem)
			{
				if (tree1.Name == "配管[データ]")
				{

				}
				else if (tree1.Name == "ダクト[データ]")
				{

				}
				else if (tree1.Name == "電気[データ]")
				{

				}
				else if (tree1.Name == "機器･器具[データ]")
				{

				}
				else if (tree1.Name == "記号[部材]")
				{

				}
				else
				{
					OutputProptyAllCSV(tree1, treeNames, propertyDatas, propertyValues, propertyItemValues, parametricValues);
				}

			}

			//Create Folder for debug data
			if (Directory.Exists(ValleLia.Application.Directories.Parts.Develop + "Log") == false)
			{
				// The Log folder is created on demand, because StreamWriter does not create
				// missing directories.
				Directory.CreateDirectory(ValleLia.Application.Directories.Parts.Develop + "Log");
			}


			//Create CSV for tree names
			StreamWriter writer = new StreamWriter(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報" + "(TreeName).csv", false, Encoding.UTF8);
			{
				foreach (string text in treeNames)
				{
					writer.WriteLine(text);
				}
			}
			writer.Close();

			//Create CSV for Property data 
			StreamWriter writerProperty = new StreamWriter(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報" + "(PropertyData).csv", false, Encoding.UTF8);
			// Each line comes out as "class,sheet,key,unit,type", since data.Key already holds
			// three comma-joined parts.
			foreach (ValleLia.Databases.PartsData data in propertyDatas.Values)
			{
				writerProperty.WriteLine(data.Key + "," + data.Unit + "," + ((ValleLia.Databases.PartsDataTypes)data.Type).ToString());
			}
			writerProperty.Close();

			//Create CSV for PropertyValue
			StreamWriter writerPropertyValue = new StreamWriter(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報" + "(PropertyValue).csv", false, Encoding.UTF8);
			foreach (string text in propertyValues)
			{
				writerPropertyValue.WriteLine(text);
			}
			writerPropertyValue.Close();


			//Create CSV for PropertyItemValue
			StreamWriter writerPropertyFolderPath = new StreamWriter(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報" + "(PropertyItemValue).csv", false, Encoding.UTF8);
			foreach (string text in propertyItemValues)
			{
				writerPropertyFolderPath.WriteLine(text);
			}
			writerPropertyFolderPath.Close();

			//Create CSV for Parametric name
			StreamWriter writerPartsParametric = new StreamWriter(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報" + "(Parametric).csv", false, Encoding.UTF8);
			foreach (string text in parametricValues)
			{
				writerPartsParametric.WriteLine(text);
			}
			writerPartsParametric.Close();




			//Start process
			System.Diagnostics.Process.Start(ValleLia.Application.Directories.Parts.Develop + (@"Log\"));

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Post-order walk that groups folders by entity type. For each tree node, the first tree
		/// item whose FolderFullID resolves to a folder adds that folder's FolderFullID under
		/// folder.EntityTypeName. The break at the end means the node's other items are ignored.
		/// Duplicate folder IDs under one type are dropped, so each list holds distinct folders in
		/// walk order.
		/// </summary>
		private void SetPartsInfoEntTypes(SpotPartsTree spotPartsTree, ref Dictionary<string, StringCollection> entTypes)
		{
			StringCollection entList = null;
			foreach (SpotPartsTree tree in spotPartsTree)
			{
				SetPartsInfoEntTypes(tree, ref entTypes);
			}

			for (int i = 0; i < spotPartsTree.TreeItemCount; i++)
			{
				var item = spotPartsTree.get_TreeItem(i);

				// Unlike the other walks, this lookup uses item.FolderFullID rather than
				// item.PartsID.
				var folder = partsSheets.GetPartsFolder(item.FolderFullID);

				if (folder != null)
				{
					string entName;

					entName = folder.EntityTypeName;

					string folderPath = folder.FolderFullID;


					entList = null;
					if (!entTypes.TryGetValue(entName, out entList))
					{
						entList = new StringCollection();
						entTypes[entName] = entList;
					}

					if (!entList.Contains(folderPath))
					{
						entList.Add(folderPath);
					}

					break;
				}
			}
			GC.KeepAlive(this);

		}



		/// <summary>
		/// Writes one CSV per entity type key into Log\部材情報, which buttonPartsInfo_Click creates
		/// first. Each folder in folderIDs contributes one row, built from a dummy entity of its
		/// first item. For each property the row holds the parameter value and the access state
		/// (System, R or R/W), with the columns grouped and sorted by property ID.
		/// </summary>
		private void SavePartsInfo(string key, StringCollection folderIDs)
		{

			StreamWriter writer;
			var info = ValleLia.Application.EntityInfos[key];

			// An unknown type key produces an empty marker file "Err - key - id.csv". Here id is
			// the first folder ID with backslashes turned into dots, so "A\B" gives "A.B"; with no
			// folder IDs the name ends in " - .csv".
			if (info == null)
			{
				string FolderID = "";
				foreach (string id in folderIDs)
				{
					FolderID = id.Replace("\\", ".");
					break;
				}
				writer = new StreamWriter(
					ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報\\" +
					"Err - " + key + " - " + FolderID + ".csv", false, Encoding.UTF8);

				writer.Close();
				GC.KeepAlive(this);
				return;
			}

			string savePath = ValleLia.Application.Directories.Parts.Develop + ("Log\\部材情報\\" + info.Category + " - " + info.Name + "　(" + info.ID + ").csv");
			// An existing file for this type is left untouched, so an old file must be deleted
			// before its type is written again.
			if (File.Exists(savePath))
			{
				GC.KeepAlive(this);
				return;
			}
			var names = new StringCollection();
			// lines and keyValueFolderPath are filled together under the same item FullID, so the
			// row loop below can look up both. lines holds access states plus the four (...)
			// summary entries, and keyValueFolderPath holds parameter values.
			var lines = new Dictionary<string /* FullID */, Dictionary<string /* Col */, string /* value */>>();

			var keyValueFolderPath = new Dictionary<string /* FullID */, Dictionary<string /* Col */, string /* value */>>();

			foreach (string path in folderIDs)
			{
				try
				{
					//Get the corresponding folder
					var folder = partsSheets.GetPartsFolder(path);
					if (folder == null)
					{
						continue;
					}

					// The i < 1 bound means only the folder's first item is turned into an entity.
					// item2, the last item, supplies only its name, and the item count is reported
					// alongside.
					for (int i = 0; i < folder.Count && i < 1; i++)
					{
						var item1 = folder[folder.ItemIDs[i]];
						int count = folder.ItemIDs.Count - 1;
						var item2 = folder[folder.ItemIDs[count]];

						if (item1 == null)
						{
							continue;
						}


						var entity = Command.CreateDummyPartsEntity(item1);

						var values = new Dictionary<string, string>();
						lines[item1.FullID] = values;

						var folderPaths = new Dictionary<string, string>();
						keyValueFolderPath[item1.FullID] = folderPaths;

						// A folder whose dummy entity is null still gets a row, carrying only
						// "nullptr" as the entity name.
						if (entity == null)
						{
							values["(EntityName)"] = "nullptr";
							continue;
						}

						var s = entity.GetPropertyIDs();

						values["(EntityName)"] = entity.Appellation;
						values["(partsItem)"] = item1.ItemName;
						values["(partsItemLast)"] = item2.ItemName;
						values["(partsItemCount)"] = folder.ItemIDs.Count.ToString();

						foreach (string id in s)
						{
							string propertyId = id;
							// Parametric properties are left out. "Parts_Debug." IDs are recorded
							// in names under their own ID but stored in values and folderPaths
							// under the "Parts." form, which is the form the title sorting below
							// looks them up by.
							if (!propertyId.StartsWith("Parametric_Debug.") &&
								!propertyId.StartsWith("Parametric."))
							{

								if (!names.Contains(propertyId))
									names.Add(propertyId);

								if (propertyId.StartsWith("Parts_Debug."))
								{
									propertyId = propertyId.Replace("Parts_Debug.", "Parts.");
									values[propertyId] = "System";
								}
								else
								{
									// States other than the three listed store no value, which
									// leaves the state cell empty.
									switch (entity.GetPropertyState(propertyId))
									{
										case ValleLia.Databases.DbEntity.PropertyState.All_Access:
											values[propertyId] = "System";
											break;
										case ValleLia.Databases.DbEntity.PropertyState.Only_Read:
											values[propertyId] = "R";
											break;
										case ValleLia.Databases.DbEntity.PropertyState.Read_And_Write:
											values[propertyId] = "R/W";
											break;
									}
								}

								string value = "";
								// The parameter name is the second valvavan-separated segment. For
								// example, "Parts.Width.X" passes "Width".
								string[] ss = propertyId.Split('.');
								if (ss.Length >= 2)
									entity.GetParameter(ss[1], ref value);
								folderPaths[propertyId] = value;
							}
						}

						// For Machine-class folders, item properties of type IsParametric (except
						// 名称) become "PartsProperty.<key>" columns holding the raw value and the
						// state R/W.
						if (item1.ParentFolder.ClassName == "Machine")
						{
							foreach (string pid in item1.GetPropertyKeys())
							{
								if (string.IsNullOrEmpty(pid) != true)
								{
									if (pid != "名称")
									{
										ValleLia.Databases.PartsDataTypes type = item1.GetPropertyType(pid);
										string value = item1.GetPropertyValue(pid);
										{
											if (type == ValleLia.Databases.PartsDataTypes.IsParametric)
											{
												string propKey = "PartsProperty." + pid;
												folderPaths[propKey] = value;
												values[propKey] = "R/W";

												if (!names.Contains(propKey))
													names.Add(propKey);
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// Any exception while reading a folder is swallowed after its path is logged.
					// Entries already added for that item stay and still produce a row.
					ValleLia.Application.Message.Debug(path);
				}
			}


			// The header is the category, name and ID on three lines, then two blank lines, the
			// tooltip line, the alias line and one more blank line before the data rows.
			writer = new StreamWriter(savePath, false, Encoding.UTF8);
			writer.WriteLine(info.Category);
			writer.WriteLine(info.Name);
			writer.WriteLine(info.ID);
			writer.WriteLine();
			writer.WriteLine();

			var keysParts = new List<string>();
			var keysProp = new List<string>();
			var keysHide = new List<string>();
			var keys = new List<string>();


			// Sorts the property IDs by insertion into four lists: "Parts.", "PartsProperty.",
			// hidden and the rest. Each name goes before the first entry that string.Compare
			// orders after it, so inserting "b" into [a, c] gives [a, b, c]. "Parts_Debug.X" is
			// renamed "Parts.X"; it is dropped when "Parts.X" also exists and otherwise joins the
			// hidden group.
			foreach (string nm in names)
			{
				string name = nm;
				List<string> keyList = null;
				bool isChange = false;

				if (name.StartsWith("Parts."))
				{
					keyList = keysParts;
				}
				else if (name.StartsWith("PartsProperty."))
				{
					keyList = keysProp;
				}
				else if (name.StartsWith("Parts_Debug."))
				{
					name = name.Replace("Parts_Debug.", "Parts.");

					if (names.Contains(name))
						continue;

					keyList = keysHide;
				}
				else
				{
					keyList = keys;
				}

				for (int i = 0; i < keyList.Count; i++)
				{
					if (string.Compare(keyList[i], name) > 0)
					{
						keyList.Insert(i, name);
						isChange = true;
						break;
					}
				}

				if (isChange == false)
				{
					keyList.Add(name);
				}
			}

			//Title Global
			var titles = new List<string>();
			// Groups are written in the order Parts., the 部材情報 marker, PartsProperty., hidden,
			// others. They are separated by three full-width-space titles that match no stored key
			// and so become empty columns.
			titles.AddRange(keysParts);
			titles.Add("　　");
			titles.Add("　　");
			titles.Add("　　");
			titles.Add("部材情報");
			titles.AddRange(keysProp);
			titles.Add("　　");
			titles.Add("　　");
			titles.Add("　　");
			titles.AddRange(keysHide);
			titles.Add("　　");
			titles.Add("　　");
			titles.Add("　　");
			titles.AddRange(keys);

			// Each title takes two CSV columns, parameter value then access state, after seven
			// fixed columns. Both header lines and every data row keep that seven-comma prefix, so
			// the columns line up. The alias line holds the PropertyInfos name where one exists.
			string tooltips = "GUID,名称,型番,型番,個数,PATH,,";
			string alias = ",,,,,,,";
			foreach (string title in titles)
			{
				tooltips += (title + ",,");
				ValleLia.Tools.PropertyInfo propInfo = ValleLia.Application.PropertyInfos.GetInfo(title);
				if (propInfo != null)
				{
					alias += (propInfo.Name);
				}
				alias += ",,";
			}
			writer.WriteLine(tooltips);
			writer.WriteLine(alias);

			writer.WriteLine();

			foreach (string folderID in lines.Keys)
			{
				var values = lines[folderID];
				var folderPaths = keyValueFolderPath[folderID];

				string s = "";

				// Row cells are item FullID, entity name, first item, last item, item count,
				// parent tree path and one empty cell. Commas in the text become "、" so that no
				// value can split a cell.
				s = (folderID.Replace(",", "、") + ",");

				if (values.ContainsKey("(EntityName)"))
				{
					s += (values["(EntityName)"].Replace(",", "、"));
				}
				s += (",");
				if (values.ContainsKey("(partsItem)"))
				{
					s += (values["(partsItem)"].Replace(",", "、"));
				}
				s += (",");
				if (values.ContainsKey("(partsItemLast)"))
				{
					s += (values["(partsItemLast)"].Replace(",", "、"));
				}
				s += (",");
				if (values.ContainsKey("(partsItemCount)"))
				{
					s += (values["(partsItemCount)"]);
				}
				s += (",");
				var treeItem = ValleLia.Application.SpotPartsTreeSystem.FindTreeItemAll(folderID);
				if (treeItem != null)
				{
					var parent = treeItem.Parent;
					if (parent != null)
					{
						s += (parent.FullPath.Replace(",", "、"));
					}
				}
				s += (",");
				s += (",");

				foreach (string titleKey in titles)
				{
					string value = "";
					if (titleKey == "(EntityName)" ||
						titleKey == "(partsItem)" ||
						titleKey == "(partsItemLast)" ||
						titleKey == "(partsItemCount)")
						continue;
					// A parameter that is present but empty prints "－"; an absent one leaves the
					// cell blank.
					if (folderPaths.TryGetValue(titleKey, out value))
					{
						if (string.IsNullOrEmpty(value))
							value = "－";
						s += (value.Replace(",", "、"));
					}
					s += ",";

					if (values.TryGetValue(titleKey, out value))
					{
						if (string.IsNullOrEmpty(value) == false)
							s += (value.Replace(",", "、"));
					}
					s += ",";
				}

				writer.WriteLine(s);
			}

			writer.Close();
			GC.KeepAlive(this);

		}


		/// <summary>
		/// Post-order walk that writes one line per distinct primitive of each folder: tree path,
		/// item FullID, primitive and view mask, each followed by a comma. sheetIDs skips folders
		/// already written anywhere in the run. The break after the first item with non-null Parts
		/// means only that item's primitives are listed.
		/// </summary>
		private void OutputPrim(SpotPartsTree spotPartsTree, StreamWriter writer, StringCollection sheetIDs)
		{
			foreach (SpotPartsTree tree in spotPartsTree)
			{
				OutputPrim(tree, writer, sheetIDs);
			}
			for (int i = 0; i < spotPartsTree.TreeItemCount; i++)
			{

				var item = spotPartsTree.get_TreeItem(i);
				// A fresh PartsSheets is assigned to the shared field for every tree item,
				// replacing whatever instance another button had created.
				partsSheets = new PartsSheets();

				var folder = partsSheets.GetPartsFolder(item.PartsID);
				if (folder != null)
				{

					if (sheetIDs.Contains(folder.FolderFullID))
						continue;
					sheetIDs.Add(folder.FolderFullID);

					var parts = new ValleLia.Tools.StringCollection();

					foreach (string id in folder.ItemIDs)
					{
						//Get the item
						var type = folder.GetPartsItem(id);
						if (type == null)
							continue;
						if (type.Parts == null)
							continue;

						foreach (string key in type.Parts.Keys)
						{

							string txt = "";

							ValleLia.Databases.Part prim = type.Parts[key];
							// Primitives are deduplicated by their text, within this folder only.
							if (!(parts.Contains(prim.Primitive.ToString())))
							{

								parts.Add(prim.Primitive.ToString());

								txt += spotPartsTree.FullPath + ",";
								txt += type.FullID + ",";
								txt += prim.Primitive.ToString() + ",";
								txt += prim.ViewMask.ToString() + ",";

								writer.WriteLine(txt);
							}
						}

						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Search handler that saves and restores the cursor. An empty query returns before the
		/// grid is cleared, so the previous results stay. A new sheetIDs per click lets folders
		/// listed in an earlier search appear again. Every top-level tree is searched, unlike the
		/// dumps that skip five trees.
		/// </summary>
		public void buttonSort_Click(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			this.Cursor = Cursors.WaitCursor;

			if (partsSheets == null)
			{
				partsSheets = new PartsSheets()
				{
					debug_isAllPartsLoad = true,
				};
			}
			string text = textBoxSort.Text;
			if (string.IsNullOrEmpty(text))
			{
				this.Cursor = cursor;
				GC.KeepAlive(this);
				return;
			}

			dataGridViewSort.Rows.Clear();

			StringCollection sheetIDs = new StringCollection();

			foreach (SpotPartsTree tree1 in ValleLia.Application.SpotPartsTreeSystem)
			{
				SortParts(tree1, text, sheetIDs);
			}

			this.Cursor = cursor;
		}

		/// <summary>
		/// Writes the grid's rows to a timestamped Shift_JIS file and opens it with the shell's
		/// default program. In each cell ',' is replaced by the full-width '，', and every cell is
		/// followed by a comma, so each row ends with a trailing comma; null cells stay empty. The
		/// timestamp has one-second resolution, so two clicks within the same second write the same
		/// file.
		/// </summary>
		public void buttonSortCSV_Click(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			this.Cursor = Cursors.WaitCursor;


			string dirPath = ValleLia.Application.Directories.Parts.Develop + "Log";

			if (Directory.Exists(dirPath) == false)
			{
				Directory.CreateDirectory(dirPath);
			}


			string filePath = ValleLia.Application.Directories.Parts.Develop + ("Log\\部材情報の確認 - 検索(" + DateTime.Now.ToString("yyMMdd_HHmmss") + ").csv");

			StreamWriter writer = new StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("Shift_JIS"));

			for (int row = 0; row < dataGridViewSort.RowCount; row++)
			{
				string text = "";
				for (int column = 0; column < dataGridViewSort.ColumnCount; column++)
				{
					//Convert , -> ，
					if (dataGridViewSort[column, row].Value != null)
						text += (dataGridViewSort[column, row].Value.ToString().Replace(",", "，"));
					text += (",");
				}
				writer.WriteLine(text);

			}

			writer.Close();

			System.Diagnostics.Process.Start(filePath);

			this.Cursor = cursor;
		}

		/// <summary>
		/// Ensures partsSheets exists, runs the property dump, restores the cursor and opens the
		/// Log folder.
		/// </summary>
		public void buttonProptyAllCSV_Click(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			this.Cursor = Cursors.WaitCursor;

			if (partsSheets == null)
			{
				partsSheets = new PartsSheets()
				{
					debug_isAllPartsLoad = true,
				};
			}

			OutputProptyAllCSV();

			this.Cursor = cursor;

			System.Diagnostics.Process.Start(ValleLia.Application.Directories.Parts.Develop + (@"Log"));

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Lists images from two fixed folders in one timestamped Shift_JIS CSV. Parametric image
		/// names are split on '_', and the first two parts locate a folder, so "X_Y_Z" looks up
		/// GetPartsFolder("X","Y"). A found folder adds its 名称, a category taken from the first
		/// segment of its 旧データ[部材パス], the second segment and its 図面ファイル. Otherwise the line is just
		/// the bare name.
		/// </summary>
		public void buttonImg_Click(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			this.Cursor = Cursors.WaitCursor;

			if (partsSheets == null)
			{
				partsSheets = new PartsSheets()
				{
					debug_isAllPartsLoad = true,
				};
			}

			if (Directory.Exists(ValleLia.Application.Directories.Parts.Develop + "Log") == false)
			{
				Directory.CreateDirectory(ValleLia.Application.Directories.Parts.Develop + "Log");
			}

			string filePath = ValleLia.Application.Directories.Parts.Develop + ("Log\\パラメトリック画像(" + DateTime.Now.ToString("yyMMdd_HHmmss") + ").csv");

			StreamWriter writer = new StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("Shift_JIS"));

			{
				string[] files = Directory.GetFiles(@"C:\Rebro_Develop\Rebro\PartsProgram\Images\Parametric\", "*.png");
				for (int cnt = 0; cnt < files.Length; cnt++)
				{
					string file = Path.GetFileNameWithoutExtension(files[cnt]);
					string txt = file;
					{
						string[] ss = file.Split('_');
						if (ss.Length >= 2)
						{
							PartsFolder folder = partsSheets.GetPartsFolder(ss[0], ss[1]);
							if (folder != null)
							{
								txt = file + "," +
									folder.GetPropertyValue("名称", folder.ParentSheet.SheetName) + ",";
								string path = folder.GetPropertyValue("旧データ[部材パス]");
								// A path with fewer than two segments adds nothing more. An
								// unmapped first segment leaves the category cell empty but still
								// adds the second segment.
								string[] path2 = path.Split('\\');
								if (path2.Length >= 2)
								{
									if (path2[0] == "機器･器具")
									{
										txt += "Machine";
									}
									else if (path2[0] == "電気器具")
									{
										txt += "Electric";
									}
									else if (path2[0] == "弁類･特殊継手")
									{
										txt += "Pipe";
									}
									else if (path2[0] == "継手")
									{
										txt += "Pipe";
									}
									txt += "," + path2[1];

									var fn = folder.GetPropertyValue("図面ファイル");
									txt +=  "," + fn;

								}
							}
						}
					}

					writer.WriteLine(txt);


				}



			}


			{
				{
					string[] files = Directory.GetFiles(@"C:\Rebro_Develop\Rebro\PartsProgram\Images\Ctrl\", "*.png");
					for (int cnt = 0; cnt < files.Length; cnt++)
					{
						string file = Path.GetFileNameWithoutExtension(files[cnt]);
						string txt = file + ",";

						// Control images get a category from their name prefix, followed by an
						// empty column, so "PipeCtrl.A.B" writes "PipeCtrl.A.B,Pipe,,A.B". A name
						// with no known prefix gets neither the category nor the empty cell, so
						// its text after the first dot lands in the second column instead of the
						// fourth.
						if (file.StartsWith("DuctCtrlCircle"))
						{
							txt += "Duct,,";
						}
						else if (file.StartsWith("DuctCtrl"))
						{
							txt += "Duct,,";
						}
						else if (file.StartsWith("ElectricCtrl"))
						{
							txt += "Electric,,";
						}
						else if (file.StartsWith("PipeCtrl"))
						{
							txt += "Pipe,,";
						}


						// The text after the first valvavan of the control image name goes in the last
						// column, with its inner dots kept.
						string[] name = file.Split('.');
						for (int i = 1; i < name.Length; i++)
						{
							if (i > 1)
								txt += ".";
							txt += name[i];
						}

						writer.WriteLine(txt);
					}
				}
			}

			writer.Close();

			this.Cursor = cursor;

			System.Diagnostics.Process.Start(ValleLia.Application.Directories.Parts.Develop + (@"Log"));

			GC.KeepAlive(this);
		}



		/// <summary>
		/// Builds the per-entity-type info files. It sets the global ShowAllPartsProperties option
		/// to true and leaves it set. It creates Log and Log\部材情報 first, since SavePartsInfo writes
		/// into the latter without checking. It then groups the folders of every top-level tree by
		/// entity type and calls SavePartsInfo once per type.
		/// </summary>
		public void buttonPartsInfo_Click(object sender, EventArgs e)
		{

			ValleLia.Application.PartsOptionSettings.ShowAllPartsProperties = true;

			Dictionary<string, StringCollection> entTypeIDs = null;
			{

				if (Directory.Exists(ValleLia.Application.Directories.Parts.Develop + "Log") == false)
				{
					Directory.CreateDirectory(ValleLia.Application.Directories.Parts.Develop + "Log");
				}

				if (Directory.Exists(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報") == false)
				{
					Directory.CreateDirectory(ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報");
				}

				if ( this.partsSheets == null)
				{
					// Created without debug_isAllPartsLoad when null; an instance left by another
					// button is used as it is.
					this.partsSheets = new PartsSheets();
				}
				entTypeIDs = new Dictionary<string, StringCollection>();
				foreach (SpotPartsTree tree1 in ValleLia.Application.SpotPartsTreeSystem)
				{
					SetPartsInfoEntTypes(tree1, ref entTypeIDs);
				}

			}

			foreach (string key in entTypeIDs.Keys)
			{
				SavePartsInfo(key, entTypeIDs[key]);

			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes 部材情報(Prim).csv into Log, next to the 部材情報 folder, overwriting any earlier file.
		/// It runs OutputPrim over every top-level tree except the five named below. One sheetIDs
		/// spans all trees, so each folder is written once per run. Unlike the other handlers it
		/// does not create partsSheets itself, because OutputPrim assigns one per tree item.
		/// </summary>
		public void buttonPrim_Click(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			this.Cursor = Cursors.WaitCursor;


			if (Directory.Exists(ValleLia.Application.Directories.Parts.Develop + "Log") == false)
			{
				Directory.CreateDirectory(ValleLia.Application.Directories.Parts.Develop + "Log");
			}


			{
				string filePath = ValleLia.Application.Directories.Parts.Develop + "Log\\部材情報";
				StringCollection sheetIDs = new StringCollection();
				StreamWriter writer = new StreamWriter(
					filePath + "(Prim).csv",
				false, Encoding.UTF8);
				foreach (SpotPartsTree tree1 in ValleLia.Application.SpotPartsTreeSystem)
				{
					if (tree1.Name == "配管[データ]")
					{

					}
					else if (tree1.Name == "ダクト[データ]")
					{

					}
					else if (tree1.Name == "電気[データ]")
					{

					}
					else if (tree1.Name == "機器･器具[データ]")
					{

					}
					else if (tree1.Name == "記号[部材]")
					{

					}
					else
					{
						OutputPrim(tree1, writer, sheetIDs);
					}
				}
				writer.Close();

			}

			this.Cursor = cursor;
		}

		private DataGridView dataGridViewSort;
		private RadioButton radioButtonSortOne;
		/// <summary>
		/// Checked by default, giving exact key matching in SortParts; radioButtonSortOne switches
		/// to substring matching.
		/// </summary>
		private RadioButton radioButtonSortAll;
		private Button buttonSortCSV;
		/// <summary>
		/// When checked, SortParts lists every matching key of every item instead of stopping at
		/// the first.
		/// </summary>
		private CheckBox checkBox1;
		/// <summary>
		/// Grid columns in display order are Column1, 2, 6, 3, 7, 4, 8, 5, 9. So SortParts' row
		/// values land as Column1 SheetID, Column2 FolderID, Column6 ItemID, Column3 sheet name,
		/// Column7 key, Column4 value, Column8 unit, Column5 type and Column9 path. Only Column9 is
		/// left editable.
		/// </summary>
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column6;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column7;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewTextBoxColumn Column8;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewTextBoxColumn Column9;
		private TabPage tabPage2;
		private Button buttonProptyAllCSV;
		private Button buttonImg;
		private Button buttonPartsInfo;
		private Button buttonPrim;
	}
}
