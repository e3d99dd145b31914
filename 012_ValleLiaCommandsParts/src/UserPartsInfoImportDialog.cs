/*
 * Lets the user pick user-registered parts listed in one or more Excel workbooks and writes the
 * sheet's values back into those parts. On load, every parts ID under the parts-ID header is
 * collected, and a checkable tree is built that holds only the folders and items whose IDs appear
 * in the files. On OK, each file is parsed again into blocks of property keys and rows. The parse
 * uses either a tag column of markers such as <ITEM_NAME> and <VALUE>, or a layout where header
 * rows carry the keys. Each checked, writable part then has its system fields and attribute data
 * rebuilt, is saved and is re-registered for search with a fresh preview image. The parts-sheet
 * cache is created in the Load handler and is shared by the tree building and the update pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Modal dialog: the Load handler sets DialogResult to Cancel when nothing can be imported, and
	/// the OK handler sets it to OK once the import has run.
	/// </summary>
	public class UserPartsInfoImportDialog : Form, IMoveFocusByEnterKey
	{
		public UserPartsInfoImportDialog(SpotPartsCommandArg arg, string[] fileNames, StringCollection propertyKeysSystem)
		{
			try
			{
				// InitializeComponent leaves the border at None; the next line makes the form
				// resizable, and the designer size becomes the minimum size.
				this.InitializeComponent();
				this.FormBorderStyle = FormBorderStyle.Sizable;
				Size size = this.Size;
				base.MinimumSize = size;
				Application.DpiHelper.SetupDefaultFont(this);
				this.arg = arg;
				this.fileNames = fileNames;
				this.propertyKeysSystem = propertyKeysSystem;
				string key = "Cmd.Facility.PartsInfoOutputCSV";
				this.pictureBoxFile.Image = Application.SmallImages[key];
				string[] keys = new string[]
				{
					"Cmd.Parts.UserPartsCreateItemDialog.Dir4",
					"Cmd.Parts.UserPartsCreateItemDialog.Dir1",
					"Cmd.Parts.UserPartsCreateItemDialog.Dir2",
					"Cmd.Parts.UserPartsCreateItemDialog.Dir3",
					"Cmd.Parts.UserPartsCreateItemDialog.Dir4",
					"Cmd.Parts.UserPartsCreateItemDialog.Dir5"
				};
				// The image keys given here are the ones the tree nodes later refer to through
				// ImageKey and SelectedImageKey.
				this.treeViewDir.ImageList = Application.SmallImages.CreateImageList(16, 16, keys);
				GC.KeepAlive(this);
			}
			catch
			{
				// Disposes the half-built form before rethrowing, so a failed construction does
				// not leave its controls undisposed.
				base.Dispose(true);
				throw;
			}
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UserPartsInfoImportDialog));
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.treeViewDir = new ThreeStateCheckTreeView();
			this.checkallButton = new FlatButton();
			this.minusButton = new FlatButton();
			this.plusButton = new FlatButton();
			this.uncheckallButton = new FlatButton();
			this.labelFile = new Label();
			PictureBox pictureBox = new PictureBox();
			this.pictureBoxFile = pictureBox;
			((ISupportInitialize)this.pictureBoxFile).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += this.buttonOK_Click;
			resources.ApplyResources(this.treeViewDir, "treeViewDir");
			this.treeViewDir.CheckAllButton = this.checkallButton;
			this.treeViewDir.CollapseAllButton = this.minusButton;
			this.treeViewDir.ExpandAllButton = this.plusButton;
			this.treeViewDir.Name = "treeViewDir";
			this.treeViewDir.UncheckAllButton = this.uncheckallButton;
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.labelFile, "labelFile");
			this.labelFile.Name = "labelFile";
			resources.ApplyResources(this.pictureBoxFile, "pictureBoxFile");
			this.pictureBoxFile.Name = "pictureBoxFile";
			this.pictureBoxFile.TabStop = false;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = this.buttonCancel;
			Control[] controls = new Control[]
			{
				this.checkallButton,
				this.uncheckallButton,
				this.minusButton,
				this.plusButton,
				this.pictureBoxFile,
				this.labelFile,
				this.treeViewDir,
				this.buttonCancel,
				this.buttonOK
			};
			this.Controls.AddRange(controls);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsInfoImportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += this.UserPartsInfoImportDialog_Load;
			((ISupportInitialize)this.pictureBoxFile).EndInit();
			this.ResumeLayout(false);
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Makes the OK button the last stop when Enter moves focus through the controls.
			list.SetEndFocusControl(this.buttonOK);
			GC.KeepAlive(this);
		}

		private IWorksheet GetWorksheet(IWorkbook workBook)
		{
			// Selects the first worksheet and returns the active one, so only the workbook's first
			// sheet is ever read.
			workBook.Worksheets[0].Select();
			IWorksheet result = workBook.ActiveWorksheet;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns null when row 0 has no model-number header or the tag column is malformed;
		/// otherwise returns blocks of (keys, rows) limited to the IDs in partsIDs.
		/// </summary>
		private UserPartsInfoImportDialog.PartsProperiesList GetExcelFormatSkeletonInfo(IWorksheet sheet, int partsIDColumn, StringCollection partsIDs)
		{
			UserPartsInfoImportDialog.PartsProperiesList result = null;
			string look = "型番";
			// The search is limited to the first row; the property keys or the tag column start
			// one column to the right of the header that is found.
			IRange range = sheet.Cells[0, 0].EntireRow.Find(look, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range != null)
			{
				int propertyColumn = range.Column + 1;
				try
				{
					result = null;
					// A tag column takes priority; InvalidTagColumnException from a malformed tag
					// column makes the whole sheet count as invalid, not untagged.
					bool isTagged = this.TryCheckTagColumn(sheet, propertyColumn, partsIDColumn, partsIDs, ref result);
					if (isTagged)
					{
						GC.KeepAlive(this);
						return result;
					}
				}
				catch (UserPartsInfoImportDialog.InvalidTagColumnException)
				{
					GC.KeepAlive(this);
					return null;
				}
				UserPartsInfoImportDialog.PartsProperiesList partsProperiesList = new UserPartsInfoImportDialog.PartsProperiesList();
				partsProperiesList.PropertyColumn = propertyColumn;
				List<string> userPropertyKeys = this.GetUserPropertyKeys(0, propertyColumn, sheet);
				// Keys in row 0 mean a single flat layout: one block that uses those keys for
				// every data row, and where "[NULL]" cells are skipped.
				if (userPropertyKeys.Count > 0)
				{
					partsProperiesList.IsNullAware = true;
					// Passing false gives empty attribute and link lists, so IsValid only needs
					// keys and at least one row.
					UserPartsInfoImportDialog.PartsProperies partsProperies = new UserPartsInfoImportDialog.PartsProperies(false);
					partsProperies.UserPropertyKeys = userPropertyKeys;
					// Row 0 is the header row and is skipped; only rows whose ID is in the
					// selected set become positions.
					for (int row = 1; row < sheet.UsedRange.RowCount; row++)
					{
						string partsID = sheet.Cells[row, partsIDColumn].Text;
						if (partsIDs.Contains(partsID))
						{
							partsProperies.PosList.Add(new UserPartsInfoImportDialog.PartsPos(partsID, row));
						}
					}
					if (partsProperies.IsValid)
					{
						partsProperiesList.Add(partsProperies);
					}
				}
				else
				{
					List<string> currentPropertyKeys = null;
					UserPartsInfoImportDialog.PartsProperies currentProperies = null;
					// Grouped layout: a row with an empty ID cell is a header row whose keys apply
					// to the selected rows below it. For example, row 1 with keys A,B followed by
					// selected IDs in rows 2 and 3 gives one block with keys A,B and two rows.
					for (int row = 1; row < sheet.UsedRange.RowCount; row++)
					{
						string partsID = sheet.Cells[row, partsIDColumn].Text;
						if (string.IsNullOrEmpty(partsID))
						{
							if (currentProperies != null)
							{
								// A block closed here is added only when valid, like the final
								// block below.
								if (currentProperies.IsValid)
								{
									partsProperiesList.Add(currentProperies);
								}
								currentProperies = null;
							}
							// The keys are read even when no block is open, so the next block uses
							// the most recent header row. A selected ID seen before any header row
							// gets null keys, and its block is dropped as invalid.
							currentPropertyKeys = this.GetUserPropertyKeys(row, propertyColumn, sheet);
						}
						else if (partsIDs.Contains(partsID))
						{
							// Rows with IDs that are not selected are ignored without closing the
							// block, so selected rows on both sides of them share one block.
							if (currentProperies == null)
							{
								currentProperies = new UserPartsInfoImportDialog.PartsProperies(false);
								currentProperies.UserPropertyKeys = currentPropertyKeys;
							}
							currentProperies.PosList.Add(new UserPartsInfoImportDialog.PartsPos(partsID, row));
						}
					}
					if (currentProperies != null && currentProperies.IsValid)
					{
						partsProperiesList.Add(currentProperies);
					}
				}
				GC.KeepAlive(this);
				return partsProperiesList;
			}
			return null;
		}

		/// <summary>
		/// Scans column col from row 0 for markers. &lt;ITEM_NAME&gt; opens a block with keys from
		/// its row. &lt;ITEM_ID&gt; reads item IDs and, from the row below, link flags. An optional
		/// &lt;BLCJ_LINK&gt; row names linked keys. Each &lt;VALUE&gt; row adds a data row. Returns
		/// false when no &lt;ITEM_NAME&gt; occurs.
		/// </summary>
		private bool TryCheckTagColumn(IWorksheet sheet, int col, int partsIDColumn, StringCollection partsIDs, ref UserPartsInfoImportDialog.PartsProperiesList list)
		{
			list = null;
			UserPartsInfoImportDialog.PartsProperies partsProperies = null;
			bool isNullAware = false;
			bool hasOtherText = false;
			int nameRow = -1;
			for (int row = 0; row < sheet.UsedRange.RowCount; row++)
			{
				string tag = sheet.Cells[row, col].Text;
				if (!string.IsNullOrEmpty(tag))
				{
					tag = tag.Trim();
				}
				// When a new <ITEM_NAME> appears, the previous block is closed; a block that never
				// received <ITEM_ID> or any <VALUE> row is an error, not skipped.
				if (tag == "<ITEM_NAME>")
				{
					if (partsProperies != null)
					{
						if (!partsProperies.IsValid)
						{
							throw new UserPartsInfoImportDialog.InvalidTagColumnException();
						}
						if (list == null)
						{
							list = new UserPartsInfoImportDialog.PartsProperiesList();
						}
						list.Add(partsProperies);
					}
					partsProperies = new UserPartsInfoImportDialog.PartsProperies(true);
					partsProperies.UserPropertyKeys = this.GetUserPropertyKeys(row, col + 1, sheet);
					nameRow = row;
					if (row == 0)
					{
						// The "[NULL]" skip applies only when the first block's name row is row 0
						// of the sheet.
						isNullAware = true;
					}
				}
				else if (tag == "<ITEM_ID>")
				{
					// <ITEM_ID> must come below the name row, only once per block, and before any
					// <VALUE> row; any other position throws.
					if (partsProperies == null || nameRow < 0 || row < nameRow + 1 || partsProperies.UserPropertyKeys == null || partsProperies.SpecAttrItemPairList != null || partsProperies.PosList.Count != 0)
					{
						throw new UserPartsInfoImportDialog.InvalidTagColumnException();
					}
					partsProperies.SpecAttrItemPairList = this.GetSpecAttrItems(row, col + 1, sheet, partsProperies.UserPropertyKeys);
				}
				else if (tag == "<BLCJ_LINK>")
				{
					// A <BLCJ_LINK> row that is out of place is ignored instead of throwing; it
					// needs to be at least two rows under the name row, so the <ITEM_ID> row and
					// its flag row come first.
					if (partsProperies != null && nameRow >= 0 && row >= nameRow + 2 && partsProperies.UserPropertyKeys != null && partsProperies.SpecAttrItemPairList != null && partsProperies.PosList.Count == 0)
					{
						partsProperies.StemLinkProperties = this.GetStemLinkProperties(row, col + 1, sheet, partsProperies.UserPropertyKeys);
					}
				}
				else if (tag == "<VALUE>")
				{
					if (partsProperies == null)
					{
						throw new UserPartsInfoImportDialog.InvalidTagColumnException();
					}
					// In the tag layout every <VALUE> row needs a non-empty ID; rows for parts
					// that are not selected are kept here and removed at the end by
					// RemoveExceptedTargetParts.
					string partsID = sheet.Cells[row, partsIDColumn].Text;
					if (string.IsNullOrEmpty(partsID))
					{
						throw new UserPartsInfoImportDialog.InvalidTagColumnException();
					}
					partsProperies.PosList.Add(new UserPartsInfoImportDialog.PartsPos(partsID, row));
				}
				else
				{
					// Any other non-empty text in the tag column is noted; it makes the column
					// invalid only if at least one block was found.
					hasOtherText = (hasOtherText || !string.IsNullOrEmpty(tag));
				}
			}
			if (partsProperies != null)
			{
				if (hasOtherText)
				{
					throw new UserPartsInfoImportDialog.InvalidTagColumnException();
				}
				if (list == null)
				{
					list = new UserPartsInfoImportDialog.PartsProperiesList();
				}
				if (!partsProperies.IsValid)
				{
					throw new UserPartsInfoImportDialog.InvalidTagColumnException();
				}
				list.Add(partsProperies);
				// Attribute values sit one column right of the tag column, the same place the keys
				// were read from.
				list.PropertyColumn = col + 1;
				list.IsNullAware = isNullAware;
				list.RemoveExceptedTargetParts(partsIDs);
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the tree from scratch: a checked root named by the selection tree's path, then
		/// only the branches that lead to parts whose IDs are in partsIDs.
		/// </summary>
		private void SetTreeNode(StringCollection partsIDs)
		{
			TreeNode treeNode = new TreeNode();
			treeNode.Text = "ユーザー部材";
			treeNode.Name = this.arg.SelectTreeDialog.FullPath;
			treeNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";
			treeNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir0";
			this.treeViewDir.Nodes.Clear();
			this.treeViewDir.Nodes.Add(treeNode);
			this.treeViewDir.SetCheckBox(treeNode, true);
			foreach (object obj in this.arg.SelectTreeDialog)
			{
				SpotPartsTree tree = (SpotPartsTree)obj;
				this.AddTree(tree, treeNode, 0, partsIDs);
			}
			treeNode.Expand();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds a folder node only when the subtree has user parts and at least one of the wanted
		/// IDs. Folders at levels 0 and 1 are expanded, and item nodes are named by the part's full
		/// ID so the OK handler can pick them out.
		/// </summary>
		private void AddTree(SpotPartsTree tree, TreeNode node, int level, StringCollection partsIDs)
		{
			if (!tree.ExistUserParts())
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.ExistPartsIDs(tree, partsIDs))
			{
				TreeNode treeNode = new TreeNode();
				treeNode.Text = tree.Name;
				treeNode.Name = tree.FullPath;
				// The folder icon depends on depth: level 0, level 1, and one icon for all deeper
				// levels.
				switch (level)
				{
				case 0:
					treeNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
					treeNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir1";
					break;
				case 1:
					treeNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
					treeNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir2";
					break;
				default:
					treeNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir3";
					treeNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir4";
					break;
				}
				node.Nodes.Add(treeNode);
				this.treeViewDir.SetCheckBox(treeNode, true);
				if (level <= 1)
				{
					treeNode.Expand();
				}
				foreach (object obj in tree)
				{
					SpotPartsTree childTree = (SpotPartsTree)obj;
					this.AddTree(childTree, treeNode, level + 1, partsIDs);
				}
				for (int i = 0; i < tree.TreeItemCount; i++)
				{
					SpotPartsTreeItem spotPartsTreeItem = tree.get_TreeItem(i);
					if (spotPartsTreeItem.IsUserParts)
					{
						// Parts are looked up through the shared cache created in the Load
						// handler, so it must exist before the tree is built.
						PartsItem partsItem = this.cachePartsSheets.GetPartsItem(spotPartsTreeItem.SheetID, "Folder", "Item");
						if (partsItem != null && partsIDs.Contains(partsItem.FullID))
						{
							TreeNode itemNode = new TreeNode();
							itemNode.Text = partsItem.ItemName;
							itemNode.Name = partsItem.FullID;
							itemNode.ImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
							itemNode.SelectedImageKey = "Cmd.Parts.UserPartsCreateItemDialog.Dir5";
							treeNode.Nodes.Add(itemNode);
							this.treeViewDir.SetCheckBox(itemNode, true);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Depth-first search that returns on the first match; child folders are checked before
		/// this folder's own items.
		/// </summary>
		private bool ExistPartsIDs(SpotPartsTree tree, StringCollection partsIDs)
		{
			foreach (object obj in tree)
			{
				SpotPartsTree childTree = (SpotPartsTree)obj;
				if (this.ExistPartsIDs(childTree, partsIDs))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			for (int i = 0; i < tree.TreeItemCount; i++)
			{
				SpotPartsTreeItem spotPartsTreeItem = tree.get_TreeItem(i);
				if (spotPartsTreeItem.IsUserParts)
				{
					PartsItem partsItem = this.cachePartsSheets.GetPartsItem(spotPartsTreeItem.SheetID, "Folder", "Item");
					if (partsItem != null && partsIDs.Contains(partsItem.FullID))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Walks every node recursively, children included even under unchecked parents. It keeps
		/// only checked or indeterminate nodes whose name has the "GUID\" prefix, which in practice
		/// means item nodes named by full ID. Duplicates are skipped.
		/// </summary>
		private void GetSelectedPartsIDs(StringCollection partsIDs, TreeNodeCollection nodes)
		{
			foreach (object obj in nodes)
			{
				TreeNode treeNode = (TreeNode)obj;
				if (this.treeViewDir.IsCheckBoxCheckedOrIndeterminate(treeNode))
				{
					string prefix = "GUID\\";
					if (treeNode.Name.StartsWith(prefix) && !partsIDs.Contains(treeNode.Name))
					{
						partsIDs.Add(treeNode.Name);
					}
				}
				this.GetSelectedPartsIDs(partsIDs, treeNode.Nodes);
			}
			GC.KeepAlive(this);
		}

		private StringCollection GetSelectedPartsIDs()
		{
			StringCollection partsIDs = new StringCollection();
			this.GetSelectedPartsIDs(partsIDs, this.treeViewDir.Nodes);
			GC.KeepAlive(this);
			return partsIDs;
		}

		/// <summary>
		/// Processes each file in turn. Wrong extensions, a missing parts-ID header and a bad
		/// layout are each reported per file, and the loop goes on to the next file. The workbook
		/// is closed in the finally block even when an exception leaves the method.
		/// </summary>
		private void UpdatePartsInfo(StringCollection partsIDs, StringCollection updatePartsIDs, StringCollection readOnlyPartsIDs)
		{
			foreach (string filePath in this.fileNames)
			{
				string extension = Path.GetExtension(filePath).ToLower();
				if (extension != ".xlsx" && extension != ".xls" && extension != ".xlsm")
				{
					Application.Message.Error(this.GetInvalidFormatErrorMessage(filePath));
				}
				else
				{
					IWorkbook workbook = null;
					try
					{
						workbook = Factory.GetWorkbook(filePath, Thread.CurrentThread.CurrentUICulture);
						IWorksheet worksheet = this.GetWorksheet(workbook);
						string look = "部材ID";
						// Unlike the model-number search, this header is searched across the whole
						// sheet; its column supplies the ID for every row.
						IRange range = worksheet.Cells.Find(look, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
						if (range == null)
						{
							Application.Message.Error(this.GetInvalidFormatErrorMessage(filePath));
						}
						else
						{
							int column = range.Column;
							UserPartsInfoImportDialog.PartsProperiesList excelFormatSkeletonInfo = this.GetExcelFormatSkeletonInfo(worksheet, column, partsIDs);
							if (excelFormatSkeletonInfo == null)
							{
								Application.Message.Error(this.GetInvalidFormatErrorMessage(filePath));
							}
							else
							{
								foreach (object obj in excelFormatSkeletonInfo)
								{
									UserPartsInfoImportDialog.PartsProperies partsProperies = (UserPartsInfoImportDialog.PartsProperies)obj;
									foreach (object posObj in partsProperies.PosList)
									{
										UserPartsInfoImportDialog.PartsPos partsPos = (UserPartsInfoImportDialog.PartsPos)posObj;
										// IDs not found in the cache are skipped silently and are
										// not counted anywhere.
										PartsItem partsItem = this.cachePartsSheets.GetPartsItem(partsPos.PartsID);
										if (partsItem != null)
										{
											if (partsItem.ReadOnly)
											{
												// Read-only parts are only counted, once per ID, for
												// the summary message.
												if (!readOnlyPartsIDs.Contains(partsPos.PartsID))
												{
													readOnlyPartsIDs.Add(partsPos.PartsID);
												}
											}
											else
											{
												// Order matters: system fields are set first, then
												// the attribute set is rebuilt, and only then is the
												// sheet saved and the search entry refreshed from
												// the saved item.
												partsItem.SetCacheData();
												this.UpdateSystemItems(partsItem, worksheet, partsPos.Row);
												this.UpdateUserPropertyItems(partsItem, worksheet, partsProperies, partsPos);
												this.SavePartsItem(partsItem);
												this.ReflectPartsSearchDatabase(partsItem);
												if (!updatePartsIDs.Contains(partsPos.PartsID))
												{
													updatePartsIDs.Add(partsPos.PartsID);
												}
												// One step per updated row; the bar's maximum is the
												// number of selected IDs.
												Application.ProgressBar.PerformStep();
											}
										}
									}
								}
							}
						}
					}
					finally
					{
						if (workbook != null)
						{
							workbook.Close();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads keys rightwards from startColumn until the first empty cell; the loop is also
		/// bounded by the used range's column count.
		/// </summary>
		private List<string> GetUserPropertyKeys(int rowNumber, int startColumn, IWorksheet sheet)
		{
			List<string> list = new List<string>();
			for (int column = startColumn; column < sheet.UsedRange.ColumnCount; column++)
			{
				string key = sheet.Cells[rowNumber, column].Text;
				if (string.IsNullOrEmpty(key))
				{
					break;
				}
				list.Add(key);
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Pairs each key with (trimmed item ID from this row, link flag from the row below). A
		/// flag counts as true for any capitalisation of "TRUE". For example, keys [A,B] with cells
		/// "X1 ","" over "true","no" give A→("X1",true) and B→("",false).
		/// </summary>
		private List<KeyValuePair<string, KeyValuePair<string, bool>>> GetSpecAttrItems(int rowNumber, int startColumn, IWorksheet sheet, List<string> userPropertyKeys)
		{
			List<KeyValuePair<string, KeyValuePair<string, bool>>> list = new List<KeyValuePair<string, KeyValuePair<string, bool>>>();
			for (int column = startColumn; column < sheet.UsedRange.ColumnCount && column - startColumn < userPropertyKeys.Count; column++)
			{
				string itemID = sheet.Cells[rowNumber, column].Text;
				string trueText = "TRUE";
				bool isLinked = sheet.Cells[rowNumber + 1, column].Text.ToUpper() == trueText;
				if (string.IsNullOrEmpty(itemID))
				{
					itemID = "";
				}
				list.Add(new KeyValuePair<string, KeyValuePair<string, bool>>(userPropertyKeys[column - startColumn], new KeyValuePair<string, bool>(itemID.Trim(), isLinked)));
			}
			GC.KeepAlive(this);
			return list;
		}

		private List<string> GetStemLinkProperties(int rowNumber, int startColumn, IWorksheet sheet, List<string> userPropertyKeys)
		{
			List<string> list = new List<string>();
			// Collects the keys whose cell in this row reads TRUE, ignoring case, position by
			// position against userPropertyKeys.
			for (int i = 0; i < userPropertyKeys.Count && i + startColumn < sheet.UsedRange.ColumnCount; i++)
			{
				string trueText = "TRUE";
				if (sheet.Cells[rowNumber, i + startColumn].Text.ToUpper() == trueText)
				{
					list.Add(userPropertyKeys[i]);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Linear search of the "Machine" classification for a group with this display name;
		/// returns "" when there is no match, and the caller then leaves the group key unchanged.
		/// </summary>
		private string GetGroupKey(string groupName)
		{
			string result = "";
			string code = "Machine";
			AggregateInfosBunrui bunrui = Application.AggregateInfos.get_Bunrui(code);
			for (int i = 0; i < bunrui.GroupCount; i++)
			{
				if (bunrui.get_Group(i).Name == groupName)
				{
					result = bunrui.get_Group(i).Key;
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Each header is searched across the whole sheet, and its column gives the value in
		/// currentRow. A header that is missing leaves that field unchanged.
		/// </summary>
		private void UpdateSystemItems(PartsItem partsItem, IWorksheet sheet, int currentRow)
		{
			string look = "機器番号";
			IRange range = sheet.Cells.Find(look, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range != null)
			{
				string partsCode = sheet.Cells[currentRow, range.Column].Text;
				partsItem.PartsCode = partsCode;
			}
			string look2 = "機器分類コード";
			IRange found = sheet.Cells.Find(look2, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (found != null)
			{
				string oldChar = "-";
				string newChar = "";
				// Hyphens are removed first, so "12-34" is checked as "1234"; the code is stored
				// only if the stem table finds a category name for it.
				string categoryCode = sheet.Cells[currentRow, found.Column].Text.Replace(oldChar, newChar);
				if (!string.IsNullOrEmpty(Application.StemTable.GetLastCategoryNameWithCode(categoryCode)))
				{
					partsItem.StemCategoryCode = categoryCode;
				}
			}
			PartsDatas propertyDatasReferrer = partsItem.PropertyDatasReferrer;
			string look3 = "グループ";
			IRange range2 = sheet.Cells.Find(look3, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range2 != null)
			{
				string groupName = sheet.Cells[currentRow, range2.Column].Text;
				string groupKey = this.GetGroupKey(groupName);
				if (!string.IsNullOrEmpty(groupKey))
				{
					propertyDatasReferrer.SetData("AggregateGroupKey", groupKey, "", PartsDataTypes.SystemItem);
				}
			}
			string look4 = "大分類";
			IRange range3 = sheet.Cells.Find(look4, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range3 != null)
			{
				string group1 = sheet.Cells[currentRow, range3.Column].Text;
				// The three classification values are written even when empty, and each is also
				// passed to arg; SavePreviousValues runs after all three.
				propertyDatasReferrer.SetData("AggregateGroup1", group1, "", PartsDataTypes.SystemItem);
				this.arg.SetAggregateGroupValue("Group1", group1);
			}
			string look5 = "中分類";
			IRange range4 = sheet.Cells.Find(look5, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range4 != null)
			{
				string group2 = sheet.Cells[currentRow, range4.Column].Text;
				propertyDatasReferrer.SetData("AggregateGroup2", group2, "", PartsDataTypes.SystemItem);
				this.arg.SetAggregateGroupValue("Group2", group2);
			}
			string look6 = "小分類";
			IRange range5 = sheet.Cells.Find(look6, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range5 != null)
			{
				string group3 = sheet.Cells[currentRow, range5.Column].Text;
				propertyDatasReferrer.SetData("AggregateGroup3", group3, "", PartsDataTypes.SystemItem);
				this.arg.SetAggregateGroupValue("Group3", group3);
			}
			this.arg.SavePreviousValues();
			string look7 = "名称";
			IRange range6 = sheet.Cells.Find(look7, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range6 != null)
			{
				string machineName = sheet.Cells[currentRow, range6.Column].Text;
				if (!string.IsNullOrEmpty(machineName))
				{
					propertyDatasReferrer.SetData("AggregateMachineName", machineName, "", PartsDataTypes.SystemItem);
				}
			}
			string look8 = "型番";
			IRange range7 = sheet.Cells.Find(look8, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
			if (range7 != null)
			{
				string itemName = sheet.Cells[currentRow, range7.Column].Text;
				if (!string.IsNullOrEmpty(itemName))
				{
					// An empty model-number cell keeps the item's existing name.
					partsItem.ItemName = itemName;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a new attribute set from the sheet for every key that is not a system key.
		/// Non-attribute data is copied over unchanged, and the new set then replaces the item's
		/// data. An existing attribute that is not written here, such as one skipped as "[NULL]",
		/// is not carried over.
		/// </summary>
		private void UpdateUserPropertyItems(PartsItem partsItem, IWorksheet sheet, UserPartsInfoImportDialog.PartsProperies properies, UserPartsInfoImportDialog.PartsPos currentPos)
		{
			PartsDatas partsDatas = new PartsDatas();
			PartsDatas propertyDatasReferrer = partsItem.PropertyDatasReferrer;
			bool isStemLinkExported = this.GetIsStemLinkExported(sheet);
			for (int i = 0; i < properies.UserPropertyKeys.Count; i++)
			{
				string key = properies.UserPropertyKeys[i];
				if (!this.propertyKeysSystem.Contains(key))
				{
					// Column index is block start column plus key position; for example, start
					// column 5 and key index 2 read column 7.
					int column = properies.PropertiesList.PropertyColumn + i;
					int row = currentPos.Row;
					string value = sheet.Cells[row, column].Text;
					if (properies.PropertiesList.IsNullAware && value != null)
					{
						string nullText = "[NULL]";
						if (value.Trim() == nullText)
						{
							continue;
						}
					}
					PartsData data = propertyDatasReferrer.GetData(key);
					string stemInfoCode = this.GetStemInfoCode(data, key, properies, i);
					bool isStemLink = false;
					// When a <BLCJ_LINK> marker appears anywhere in the sheet, the link flag comes
					// from the sheet's flag row. Otherwise it comes from the part's existing
					// setting, and only when there is a stem code.
					if (isStemLinkExported)
					{
						if (properies.StemLinkProperties != null && StemLinkProperties.Parse(stemInfoCode) != StemLinkProperties.PropertyLinkStemCode.Nothing)
						{
							KeyValuePair<string, KeyValuePair<string, bool>> keyValuePair = properies.SpecAttrItemPairList[i];
							isStemLink = keyValuePair.Value.Value;
						}
					}
					else if (!string.IsNullOrEmpty(stemInfoCode))
					{
						isStemLink = partsItem.GetPropertyIsStemLinkProperties(key);
					}
					string unit;
					if (data != null)
					{
						unit = data.Unit;
					}
					else
					{
						// The unit is never read from the sheet; it is kept from the existing
						// data, or left empty for a new key.
						unit = "";
					}
					partsDatas.SetData(key, value, unit, PartsDataTypes.SpecAttributeListItem, stemInfoCode, isStemLink);
				}
			}
			foreach (string key in propertyDatasReferrer.Keys)
			{
				if (propertyDatasReferrer.GetType(key) != PartsDataTypes.SpecAttributeListItem)
				{
					partsDatas.SetData(propertyDatasReferrer.GetData(key));
				}
			}
			partsItem.PropertyDatasReferrer.Clear();
			partsItem.PropertyDatasReferrer.SetDatas(partsDatas);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the sheet's item ID when the pair at this index has the same key and the stem
		/// table accepts the ID. With a different key it falls back to the existing data's code,
		/// and in all other cases it returns "".
		/// </summary>
		private string GetStemInfoCode(PartsData partsData, string userPropertyKey, UserPartsInfoImportDialog.PartsProperies properies, int keyIndex)
		{
			if (properies.SpecAttrItemPairList.Count <= keyIndex)
			{
				GC.KeepAlive(this);
				return "";
			}
			KeyValuePair<string, KeyValuePair<string, bool>> keyValuePair = properies.SpecAttrItemPairList[keyIndex];
			if (keyValuePair.Key == userPropertyKey)
			{
				string key = properies.SpecAttrItemPairList[keyIndex].Value.Key;
				if (!string.IsNullOrEmpty(key) && Application.StemTable.IsValidFullItemID(key))
				{
					GC.KeepAlive(this);
					return key;
				}
			}
			else if (partsData != null)
			{
				return partsData.StemInfoCode;
			}
			return "";
		}

		/// <summary>
		/// Saving goes through the cache that still holds the sheet, so it has to happen before the
		/// sheet is removed from this cache and from arg.LoadPartsSheets.
		/// </summary>
		private void SavePartsItem(PartsItem partsItem)
		{
			string sheetID = partsItem.ParentSheet.SheetID;
			this.cachePartsSheets.SaveFileSheet(sheetID, true);
			string sheetID2 = partsItem.ParentSheet.SheetID;
			this.cachePartsSheets.Remove(sheetID2);
			string sheetID3 = partsItem.ParentSheet.SheetID;
			this.arg.LoadPartsSheets.Remove(sheetID3);
			GC.KeepAlive(this);
		}

		private void ReflectPartsSearchDatabase(PartsItem partsItem)
		{
			// The search sheet is added to and saved in the common user search database; a null
			// sheet skips only this part, and the preview image is still produced.
			PartsSearchSheet partsSearchSheet = partsItem.ParentSheet.CreatePartsSearchSheet(Application.PropertyPartsOrder);
			string commonUserSearchImages = Application.Directories.Parts.CommonUserSearchImages;
			PartsSearchDatabase partsSearchDatabase = new PartsSearchDatabase(Application.Directories.Parts.CommonUserSearchSheets, false);
			if (partsSearchSheet != null)
			{
				partsSearchDatabase.Add(partsSearchSheet);
				partsSearchDatabase.SaveSheet(partsSearchSheet.ID);
			}
			Color background = Color.FromArgb(209, 216, 194);
			Size size = new Size(150, 150);
			Image bitmap = this.arg.Command.CreateShadingPreviewBitmap(partsItem, size, background);
			if (bitmap != null)
			{
				string extension = ".png";
				// The file name is the images directory string, then the sheet ID, then ".png",
				// joined with no separator, so the directory value has to end with one.
				bitmap.Save(commonUserSearchImages + partsItem.SheetID + extension, ImageFormat.Png);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scans the whole used range for a trimmed &lt;BLCJ_LINK&gt; cell, stopping at the first
		/// match. It runs once per updated row.
		/// </summary>
		private bool GetIsStemLinkExported(IWorksheet sheet)
		{
			for (int row = 0; row < sheet.UsedRange.RowCount; row++)
			{
				for (int column = 0; column < sheet.UsedRange.ColumnCount; column++)
				{
					string text = sheet.Cells[row, column].Text;
					if (!string.IsNullOrEmpty(text))
					{
						text = text.Trim();
					}
					if (text == "<BLCJ_LINK>")
					{
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		private string GetInvalidFormatErrorMessage(string fileName)
		{
			string name = Path.GetFileName(fileName);
			string result = string.Format("ファイル形式が不正なため、読み込みに失敗しました。\"{0}\"", name);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Files with other extensions are skipped without a message here; UpdatePartsInfo reports
		/// them later. Row 0 is treated as the header and is not read.
		/// </summary>
		private void UserPartsInfoImportDialog_Load(object sender, EventArgs e)
		{
			StringCollection partsIDs = new StringCollection();
			foreach (string fileName in this.fileNames)
			{
				string extension = Path.GetExtension(fileName).ToLower();
				if (extension == ".xlsx" || extension == ".xls" || extension == ".xlsm")
				{
					IWorkbook workbook = null;
					try
					{
						workbook = Factory.GetWorkbook(fileName);
						IWorksheet worksheet = this.GetWorksheet(workbook);
						string look = "部材ID";
						IRange range = worksheet.Cells.Find(look, null, FindLookIn.Values, LookAt.Whole, SearchOrder.ByRows, SearchDirection.Next, true);
						if (range != null)
						{
							int column = range.Column;
							for (int row = 1; row < worksheet.UsedRange.RowCount; row++)
							{
								string partsID = worksheet.Cells[row, column].Text;
								if (!string.IsNullOrEmpty(partsID) && !partsIDs.Contains(partsID))
								{
									partsIDs.Add(partsID);
								}
							}
						}
					}
					catch (Exception)
					{
						// Any read failure cancels the whole dialog; setting DialogResult closes
						// the modal form once Load returns.
						Application.MessageBox.ShowError("ファイルの読み込みに失敗しました。", "部材情報の読み込み");
						this.DialogResult = DialogResult.Cancel;
						return;
					}
					finally
					{
						if (workbook != null)
						{
							workbook.Close();
						}
					}
				}
			}
			if (partsIDs.Count == 0)
			{
				this.DialogResult = DialogResult.Cancel;
			}
			else
			{
				// The cache has to exist before SetTreeNode, because AddTree and ExistPartsIDs
				// read parts through it.
				PartsSheets partsSheets = new PartsSheets();
				this.cachePartsSheets = partsSheets;
				partsSheets.FileType = this.arg.DlgFileType;
				this.SetTreeNode(partsIDs);
				// The root node always exists, so a count of 1 means no file ID matched any user
				// part, and the dialog cancels.
				if (this.treeViewDir.GetNodeCount(true) > 1)
				{
					this.treeViewDir.SelectedNode = this.treeViewDir.Nodes[0];
				}
				else
				{
					this.DialogResult = DialogResult.Cancel;
				}
			}
			GC.KeepAlive(this);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Only checked item nodes count; checking folders alone selects nothing unless their
			// items are checked too.
			StringCollection selectedPartsIDs = this.GetSelectedPartsIDs();
			if (selectedPartsIDs.Count == 0)
			{
				Application.MessageBox.ShowError("読み込むユーザー部材が選択されていません。", "ユーザー部材");
				GC.KeepAlive(this);
				return;
			}
			Cursor cursor = Application.Cursors["WaitCursor"];
			this.Cursor = cursor;
			Application.ProgressBar.Start(false, "部材情報の読み込み", 0, selectedPartsIDs.Count, 1, 1);
			StringCollection updatePartsIDs = new StringCollection();
			StringCollection readOnlyPartsIDs = new StringCollection();
			this.UpdatePartsInfo(selectedPartsIDs, updatePartsIDs, readOnlyPartsIDs);
			Application.ProgressBar.End();
			Cursor defaultCursor = Application.Cursors["Default"];
			this.Cursor = defaultCursor;
			string message = "";
			if (updatePartsIDs.Count >= 0)
			{
				// Reports updated and selected counts; for example, 5 selected with 3 updated and
				// 2 read-only gives the count line followed by the read-only line.
				message = string.Format("{0}個中{1}個読み込みました。", selectedPartsIDs.Count, updatePartsIDs.Count);
			}
			if (readOnlyPartsIDs.Count > 0)
			{
				if (!string.IsNullOrEmpty(message))
				{
					message += "\r\n";
				}
				string format = "{0}個読み込み専用のため読み込めませんでした。";
				message += string.Format(format, readOnlyPartsIDs.Count);
			}
			Application.MessageBox.ShowInformation(message, "部材情報の読み込み");
			this.DialogResult = DialogResult.OK;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure base disposal still runs when component disposal
			// throws.
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		private Button buttonCancel;

		private Button buttonOK;

		private ThreeStateCheckTreeView treeViewDir;

		private Label labelFile;

		private PictureBox pictureBoxFile;

		private FlatButton checkallButton;

		private FlatButton uncheckallButton;

		private FlatButton minusButton;

		private FlatButton plusButton;

		private IContainer components;

		/// <summary>
		/// Command context: supplies the folder tree, file type, aggregate group values, the
		/// loaded-sheets cache and the preview renderer.
		/// </summary>
		private SpotPartsCommandArg arg;

		private string[] fileNames;

		/// <summary>
		/// Keys that UpdateUserPropertyItems never writes from the sheet.
		/// </summary>
		private StringCollection propertyKeysSystem;

		/// <summary>
		/// Null until the Load handler finds IDs; used for all part lookups and saves after that.
		/// </summary>
		private PartsSheets cachePartsSheets;

		/// <summary>
		/// One sheet row holding a part's ID, with the 0-based row index used to read its cells.
		/// </summary>
		private class PartsPos
		{
			public PartsPos(string partsID, int row)
			{
				this.PartsID = partsID;
				this.Row = row;
			}

			public string PartsID;

			public int Row;
		}

		private class PartsPosList : List<UserPartsInfoImportDialog.PartsPos>
		{
		}

		/// <summary>
		/// One block of rows that share the same key list. Tag-based blocks (validTag true) start
		/// with null attribute and link lists that the tags must fill for IsValid. Layout-based
		/// blocks start with empty lists.
		/// </summary>
		private class PartsProperies
		{
			public PartsProperies(bool validTag)
			{
				this.PropertiesList = null;
				this.UserPropertyKeys = null;
				if (validTag)
				{
					this.SpecAttrItemPairList = null;
					this.StemLinkProperties = null;
				}
				else
				{
					this.SpecAttrItemPairList = new List<KeyValuePair<string, KeyValuePair<string, bool>>>();
					this.StemLinkProperties = new List<string>();
				}
				this.PosList = new UserPartsInfoImportDialog.PartsPosList();
			}

			public bool IsValid
			{
				get
				{
					bool result = this.UserPropertyKeys != null && this.SpecAttrItemPairList != null && this.PosList.Count > 0;
					GC.KeepAlive(this);
					return result;
				}
			}

			/// <summary>
			/// Set by PartsProperiesList.Add; UpdateUserPropertyItems reads the start column and
			/// the "[NULL]" setting through it.
			/// </summary>
			public UserPartsInfoImportDialog.PartsProperiesList PropertiesList;

			public List<string> UserPropertyKeys;

			public List<KeyValuePair<string, KeyValuePair<string, bool>>> SpecAttrItemPairList;

			public List<string> StemLinkProperties;

			public UserPartsInfoImportDialog.PartsPosList PosList;
		}

		private class PartsProperiesList
		{
			public PartsProperiesList()
			{
				this.partsPropList = new List<UserPartsInfoImportDialog.PartsProperies>();
			}

			/// <summary>
			/// Sets the back-reference before storing the block, so every block in a list can reach
			/// the list's settings.
			/// </summary>
			public void Add(UserPartsInfoImportDialog.PartsProperies prop)
			{
				prop.PropertiesList = this;
				this.partsPropList.Add(prop);
				GC.KeepAlive(this);
			}

			public IEnumerator<UserPartsInfoImportDialog.PartsProperies> GetEnumerator()
			{
				IEnumerator<UserPartsInfoImportDialog.PartsProperies> result = this.partsPropList.GetEnumerator();
				GC.KeepAlive(this);
				return result;
			}

			/// <summary>
			/// Keeps only rows whose ID is in partsIDs and drops blocks left with no rows; the
			/// surviving blocks get new row lists.
			/// </summary>
			public void RemoveExceptedTargetParts(StringCollection partsIDs)
			{
				List<UserPartsInfoImportDialog.PartsProperies> list = new List<UserPartsInfoImportDialog.PartsProperies>();
				foreach (UserPartsInfoImportDialog.PartsProperies partsProperies in this.partsPropList)
				{
					UserPartsInfoImportDialog.PartsPosList partsPosList = new UserPartsInfoImportDialog.PartsPosList();
					foreach (UserPartsInfoImportDialog.PartsPos partsPos in partsProperies.PosList)
					{
						if (partsIDs.Contains(partsPos.PartsID))
						{
							partsPosList.Add(partsPos);
						}
					}
					if (partsPosList.Count > 0)
					{
						partsProperies.PosList = partsPosList;
						list.Add(partsProperies);
					}
				}
				this.partsPropList = list;
			}

			private List<UserPartsInfoImportDialog.PartsProperies> partsPropList;

			public int PropertyColumn;

			public bool IsNullAware;
		}

		/// <summary>
		/// Thrown only inside TryCheckTagColumn; GetExcelFormatSkeletonInfo turns it into a null
		/// result, which is reported as an invalid file format.
		/// </summary>
		private class InvalidTagColumnException : Exception
		{
			public InvalidTagColumnException()
			{
			}

			public InvalidTagColumnException(string msg) : base(msg)
			{
			}

			public InvalidTagColumnException(string msg, Exception inner) : base(msg, inner)
			{
			}
		}
	}
}
