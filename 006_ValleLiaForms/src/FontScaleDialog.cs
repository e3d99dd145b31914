/*
 * Lets the user view and edit a table of font-name to scale-ratio entries, with an optional
 * replacement-font column in import mode, and hands the result back as a FontScaleSettings.
 * Initialize must be called first: it sets the import flag, fills the grid with font rows and then
 * appends trailing catch-all rows (one normally, two in import mode). Every later method relies on
 * that layout and offsets row counts by 1 or 2. Ratios are held as fractions in settings but shown
 * multiplied by 100 in the grid. Add and edit go through FontScaleAddDialog and insert rows so
 * names stay sorted above the trailing rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Forms
{
	/// <summary>
	/// Grid columns are used by index: 0 is the font name, 1 the replacement font (its Tag holds
	/// the name saved to settings), 2 the ratio text.
	/// </summary>
	public class FontScaleDialog : Form
	{
		#region Fields

		private ValleLia.Forms.Controls.DataGridView dataGridView;

		private ValleLia.Forms.Controls.FlatButton addButton;

		private ValleLia.Forms.Controls.FlatButton delButton;

		private System.Windows.Forms.Button cancelButton;

		private System.Windows.Forms.Button okButton;

		private ValleLia.Forms.Controls.FlatButton editButton;

		private System.Windows.Forms.DataGridViewTextBoxColumn fontColumn;

		private System.Windows.Forms.DataGridViewTextBoxColumn replacementFontColumn;

		private System.Windows.Forms.DataGridViewTextBoxColumn ratioColumn;

		/// <summary>
		/// Holds designer-created components; DisposeComponents disposes it when the form is
		/// disposed.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Set by Initialize; decides whether column 1 is used and whether one or two trailing
		/// catch-all rows follow the font rows.
		/// </summary>
		private bool import;

		/// <summary>
		/// Cached so the same handler instance can be detached and reattached each time an editing
		/// control is shown.
		/// </summary>
		private PreviewKeyDownEventHandler previewKeyDownDelegate;

		#endregion


		#region Constructors

		public FontScaleDialog()
		{
			// If anything below throws, the finally block disposes the half-built form before the
			// exception propagates.
			bool constructed = false;
			try
			{
				this.InitializeComponent();

				// InitializeComponent sets the border style to None, so this assignment must come
				// after it to make the dialog resizable.
				FormBorderStyle = FormBorderStyle.Sizable;
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		#endregion


		#region Methods

		/// <summary>
		/// Disposes the components container, if any; called from Dispose(true) before the base
		/// disposal.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the buttons, the three read-only, non-sortable grid columns and the layout from
		/// resources, wiring the add, edit and delete buttons and the grid's double-click, editing
		/// and selection events.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontScaleDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.editButton = new ValleLia.Forms.Controls.FlatButton();
			this.delButton = new ValleLia.Forms.Controls.FlatButton();
			this.addButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.fontColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.replacementFontColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ratioColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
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
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.FlatStyle = false;
			this.editButton.Name = "editButton";
			this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.editButton.ButtonClick += new System.EventHandler(this.EditBtton_Click);
			// 
			// delButton
			// 
			resources.ApplyResources(this.delButton, "delButton");
			this.delButton.FlatStyle = false;
			this.delButton.Name = "delButton";
			this.delButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.delButton.ButtonClick += new System.EventHandler(this.DelButton_Click);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.FlatStyle = false;
			this.addButton.Name = "addButton";
			this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addButton.ButtonClick += new System.EventHandler(this.AddButton_Click);
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fontColumn,
            this.replacementFontColumn,
            this.ratioColumn});
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellDoubleClick);
			this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// fontColumn
			// 
			resources.ApplyResources(this.fontColumn, "fontColumn");
			this.fontColumn.Name = "fontColumn";
			this.fontColumn.ReadOnly = true;
			this.fontColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// replacementFontColumn
			// 
			resources.ApplyResources(this.replacementFontColumn, "replacementFontColumn");
			this.replacementFontColumn.Name = "replacementFontColumn";
			this.replacementFontColumn.ReadOnly = true;
			this.replacementFontColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ratioColumn
			// 
			this.ratioColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.ratioColumn, "ratioColumn");
			this.ratioColumn.Name = "ratioColumn";
			this.ratioColumn.ReadOnly = true;
			this.ratioColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// FontScaleDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.delButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FontScaleDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Display label for a non-.shx font with no replacement name; rows showing it get an empty
		/// Tag, and OnFormClosing rejects it for .shx rows.
		/// </summary>
		public static string DefaltFont
		{
			get
			{
				string str = "元のフォントのまま読み込む";
				return str;
			}
		}

		/// <summary>
		/// Display label for a .shx font with no replacement name; the row's Tag still keeps the
		/// empty setting value.
		/// </summary>
		public static string DefaultShxFont
		{
			get
			{
				string str = "ＭＳ ゴシック";
				return str;
			}
		}

		/// <summary>
		/// Name of the trailing catch-all row; it cannot be deleted and is compared by exact text.
		/// </summary>
		public static string OtherFont
		{
			get
			{
				string str = "その他";
				return str;
			}
		}

		/// <summary>
		/// Name of the second trailing catch-all row, added only in import mode.
		/// </summary>
		public static string OtherShxFont
		{
			get
			{
				string str = "その他(.shx)";
				return str;
			}
		}

		/// <summary>
		/// Fills the grid from setting; each ratio is shown as a percentage, so a scale of 0.75
		/// appears as "75".
		/// </summary>
		public void Initialize(FontScaleSettings setting, bool import)
		{
			this.import = import;
			string str="";
			if (!import)
			{
				ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridView;
				// Without import the replacement column is hidden, and the form shrinks by that
				// column's width so the remaining columns keep their space.
				base.Width = base.Width - dataGridView.Columns[1].Width;
				this.dataGridView.Columns[1].Visible = false;
				string str1 = "フォント名";
				this.dataGridView.Columns[0].HeaderText = str1;
			}
			foreach (string fontName in setting.GetFontNames())
			{
				if (!import)
				{
					object[] objArray = new object[] { fontName, str, null };
					double scale = setting.get_Scale(fontName);
					object[] objArray1 = objArray;
					int scaleColumn = 2;
					scale = scale * 100;
					objArray1[scaleColumn] = scale.ToString();
					int rows = this.dataGridView.Rows.Add(objArray);
				}
				else
				{
					// The Tag keeps the raw setting value (str2), while the visible cell may show
					// DefaltFont or DefaultShxFont instead of an empty name.
					str = setting[fontName];
					string str2 = str;
					if (string.IsNullOrEmpty(str))
					{
						string str3 = ".shx";
						if (!fontName.ToLower().EndsWith(str3))
						{
							str = FontScaleDialog.DefaltFont;
						}
						else
						{
							str = FontScaleDialog.DefaultShxFont;
						}
					}
					object[] objArray2 = new object[] { fontName, str, null };
					double percentScale = setting.get_Scale(fontName);
					object[] objArray3 = objArray2;
					int scaleColumn = 2;
					percentScale = percentScale * 100;
					objArray3[scaleColumn] = percentScale.ToString();
					int rows1 = this.dataGridView.Rows.Add(objArray2);
					this.dataGridView.Rows[rows1].Cells[1].Tag = str2;
				}
			}
			// Trailing rows: one OtherFont row without import; with import an OtherFont row and
			// then an OtherShxFont row, each showing a default label when its replacement name is
			// empty.
			if (!import)
			{
				object[] objArray4 = new object[] { FontScaleDialog.OtherFont, setting.OthersReplaceFontName, null };
				double othersScale = setting.OthersScale;
				object[] objArray5 = objArray4;
				int scaleColumn = 2;
				othersScale = othersScale * 100;
				objArray5[scaleColumn] = othersScale.ToString();
				int rows2 = this.dataGridView.Rows.Add(objArray4);
			}
			else
			{
				int rows3;
				if (string.IsNullOrEmpty(setting.OthersReplaceFontName))
				{
					object[] othersReplaceFontName = new object[] { FontScaleDialog.OtherFont, FontScaleDialog.DefaltFont, null };
					double othersScale1 = setting.OthersScale;
					object[] objArray6 = othersReplaceFontName;
					int scaleColumn = 2;
					othersScale1 = othersScale1 * 100;
					objArray6[scaleColumn] = othersScale1.ToString();
					rows3 = this.dataGridView.Rows.Add(othersReplaceFontName);
				}
				else
				{
					object[] linearTemplate = new object[] { FontScaleDialog.OtherFont, setting.OthersReplaceFontName, null };
					double othersScale2 = setting.OthersScale;
					object[] objArray7 = linearTemplate;
					int scaleColumn = 2;
					othersScale2 = othersScale2 * 100;
					objArray7[scaleColumn] = othersScale2.ToString();
					rows3 = this.dataGridView.Rows.Add(linearTemplate);
				}
				// Tags of the trailing rows store the raw setting names, which GetSettings reads
				// back.
				str = setting.OthersReplaceFontName;
				this.dataGridView.Rows[rows3].Cells[1].Tag = str;
				if (string.IsNullOrEmpty(setting.OthersShxReplaceFontName))
				{
					object[] othersShxReplaceFontName = new object[] { FontScaleDialog.OtherShxFont, FontScaleDialog.DefaultShxFont, null };
					double othersShxScale = setting.OthersShxScale;
					object[] objArray8 = othersShxReplaceFontName;
					int scaleColumn = 2;
					othersShxScale = othersShxScale * 100;
					objArray8[scaleColumn] = othersShxScale.ToString();
					rows3 = this.dataGridView.Rows.Add(othersShxReplaceFontName);
				}
				else
				{
					object[] objArray9 = new object[] { FontScaleDialog.OtherShxFont, setting.OthersShxReplaceFontName, null };
					double othersShxScale1 = setting.OthersShxScale;
					object[] objArray10 = objArray9;
					int scaleColumn = 2;
					othersShxScale1 = othersShxScale1 * 100;
					objArray10[scaleColumn] = othersShxScale1.ToString();
					rows3 = this.dataGridView.Rows.Add(objArray9);
				}
				str = setting.OthersShxReplaceFontName;
				this.dataGridView.Rows[rows3].Cells[1].Tag = str;
			}
			this.UpdateButtonStutas();
		}

		/// <summary>
		/// Rebuilds a FontScaleSettings from the grid; font rows are all rows except the trailing 1
		/// (or 2 with import), and the trailing rows supply the others values.
		/// </summary>
		public FontScaleSettings GetSettings()
		{
			int i;
			int count;
			FontScaleSettings fontScaleSetting = new FontScaleSettings();
			string str;
			double valueAsDouble;
			if (!this.import)
			{
				count = this.dataGridView.Rows.Count - 1;
			}
			else
			{
				count = this.dataGridView.Rows.Count - 2;
			}
			for (i = 0; i < count; i++)
			{
				string str1 = this.dataGridView.Rows[i].Cells[0].Value.ToString();
				str = "";
				valueAsDouble = 0;
				// Replacement names come from Tag, not the displayed text, so a row showing
				// DefaltFont saves an empty name.
				if (this.import && this.dataGridView.Rows[i].Cells[1].Tag!=null)
				{
					str = this.dataGridView.Rows[i].Cells[1].Tag.ToString();
				}
				if (this.dataGridView.Rows[i].Cells[2].Value != null)
				{
					// Converts the percentage text back to a fraction, for example "120" becomes
					// 1.2.
					valueAsDouble = StringConvert.ToDouble(this.dataGridView.Rows[i].Cells[2].Value.ToString()) / 100;
				}
				if (!string.IsNullOrEmpty(str1))
				{
					double ratio = valueAsDouble;
					// Rows with an empty name or a ratio of 0 or below, including an empty ratio
					// cell, are left out of the result.
					if (ratio > 0)
					{
                        fontScaleSetting.Add(str1, str, valueAsDouble);
					}
				}
			}
			if (!this.import)
			{
				DataGridViewRowCollection rows = this.dataGridView.Rows;
				int index = rows.Count - 1;
				double othersRatio = StringConvert.ToDouble(rows[index].Cells[2].Value.ToString()) / 100;
				fontScaleSetting.OthersScale = othersRatio;
			}
			else
			{
				// In import mode the second-last row is the OtherFont row and the last one the
				// OtherShxFont row.
				DataGridViewRowCollection rows1 = this.dataGridView.Rows;
				int index1 = rows1.Count - 2;
				fontScaleSetting.OthersReplaceFontName = rows1[index1].Cells[1].Tag.ToString();
				double othersFontRatio = StringConvert.ToDouble(rows1[index1].Cells[2].Value.ToString()) / 100;
				fontScaleSetting.OthersScale = othersFontRatio;
				int index2 = rows1.Count - 1;
				fontScaleSetting.OthersShxReplaceFontName = rows1[index2].Cells[1].Tag.ToString();
				double othersShxRatio = StringConvert.ToDouble(rows1[index2].Cells[2].Value.ToString()) / 100;
				fontScaleSetting.OthersShxScale = othersShxRatio;
			}
			GC.KeepAlive(this);
			return fontScaleSetting;
		}

		/// <summary>
		/// When closing with OK, checks each row in order and cancels the close with an error
		/// message at the first row that fails; other results close without checks.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// A missing ratio or a ratio of 0 or below fails; for example "0" gives 0/100 = 0 and
			// is rejected.
			if (base.DialogResult == DialogResult.OK)
			{
				int rowIndex = 0;
				if (0 < this.dataGridView.Rows.Count)
				{
					while (true)
					{
						if (this.dataGridView.Rows[rowIndex].Cells[2].Value == null)
						{
							e.Cancel = true;
							ValleLia.Application.MessageBox.ShowError("倍率に０以下の値は指定できません。", this.Text);
							break;
						}
						else
						{
							double ratio = StringConvert.ToDouble(this.dataGridView.Rows[rowIndex].Cells[2].Value.ToString()) / 100;
							if (ratio <= 0)
							{
								e.Cancel = true;
								ValleLia.Application.MessageBox.ShowError("倍率に０以下の値は指定できません。", this.Text);
								break;
							}
							else if (this.import)
							{
								string str = this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
								string str1 = this.dataGridView.Rows[rowIndex].Cells[1].Value.ToString();
								string str2 = ".shx";
								// In import mode a .shx row (name ending in ".shx" in any case, or
								// the OtherShxFont row) whose displayed replacement is DefaltFont
								// fails.
								if ((str.ToLower().EndsWith(str2) || str == FontScaleDialog.OtherShxFont) && str1 == FontScaleDialog.DefaltFont)
								{
									e.Cancel = true;
									ValleLia.Application.MessageBox.ShowError("shxフォントの場合、「元のフォントのまま読み込む」以外を指定して下さい。", this.Text);
									break;
								}
							}
							rowIndex++;
							if (rowIndex >= this.dataGridView.Rows.Count)
							{
								break;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens FontScaleAddDialog with the current settings and inserts the returned entry in
		/// name order among the font rows.
		/// </summary>
		private void AddButton_Click(object sender, EventArgs e)
		{
			int i;
			string fontName;
			string replaceFontName;
			double scale;
			double scaleValue;
			using (FontScaleAddDialog fontScaleAddDialog = new FontScaleAddDialog())
			{
				bool importMode=import;
				fontScaleAddDialog.Initialize(this.GetSettings(), importMode);
				if (ValleLia.Application.ModalDialog.Show(fontScaleAddDialog) != System.Windows.Forms.DialogResult.OK)
				{
					GC.KeepAlive(this);
				}
				else
				{
					fontName = fontScaleAddDialog.FontName;
					replaceFontName = fontScaleAddDialog.ReplaceFontName;
					scale = fontScaleAddDialog.Scale;
					// An empty font name or a scale of 0 or below adds nothing.
					if (!string.IsNullOrEmpty(fontName) && !(scale <= 0))
					{
						// i is the count of font rows, so inserting at i puts the new row just
						// above the trailing catch-all rows.
						if (!this.import)
						{
							i = this.dataGridView.Rows.Count - 1;
						}
						else
						{
							i = this.dataGridView.Rows.Count - 2;
						}
						int rowIndex = 0;
						while (rowIndex < i)
						{
							// Inserts before the first row whose name sorts after the new one;
							// with rows A, C, Other and new name B, row 0 compares below, row 1
							// above, so B goes in at index 1.
							if (string.Compare(this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString(), fontName) > 0)
							{
								scaleValue = scale;
								DataGridViewRowCollection rows = this.dataGridView.Rows;
								int insertIndex = rowIndex;
								if (this.import)
								{
									object[] linearTemplate = new object[] { fontName, replaceFontName, null };
									scaleValue = scale;
									object[] objArray = linearTemplate;
									int scaleColumn = 2;
									objArray[scaleColumn] = scaleValue.ToString();
									rows.Insert(insertIndex, linearTemplate);
									// The Tag stores an empty name when the user picked
									// DefaltFont, matching how Initialize records a missing
									// replacement.
									if (replaceFontName == FontScaleDialog.DefaltFont)
									{
										string str = "";
										this.dataGridView.Rows[rowIndex].Cells[1].Tag = str;
									}
									else
									{
										this.dataGridView.Rows[rowIndex].Cells[1].Tag = replaceFontName;
									}
								}
								else
								{
									object[] objArray1 = new object[] { fontName, "", null };
									scaleValue = scale;
									object[] objArray2 = objArray1;
									int scaleColumn = 2;
									objArray2[scaleColumn] = scaleValue.ToString();
									rows.Insert(insertIndex, objArray1);
								}
								GC.KeepAlive(this);
								return;
							}
							else
							{
								rowIndex++;
							}
						}
						// No existing name sorts after the new one, so it goes last among the font
						// rows, at index i.
						DataGridViewRowCollection dataGridViewRowCollection = this.dataGridView.Rows;
						int endIndex = i;
						if (this.import)
						{
							object[] objArray3 = new object[] { fontName, replaceFontName, null };
							double endScale = scale;
							object[] objArray4 = objArray3;
							int scaleColumn = 2;
							objArray4[scaleColumn] = endScale.ToString();
							dataGridViewRowCollection.Insert(endIndex, objArray3);
							if (replaceFontName == FontScaleDialog.DefaltFont)
							{
								string str1 = "";
								this.dataGridView.Rows[i].Cells[1].Tag = str1;
							}
							else
							{
								this.dataGridView.Rows[i].Cells[1].Tag = replaceFontName;
							}
						}
						else
						{
							object[] objArray5 = new object[] { fontName, "", null };
							double endScale = scale;
							object[] objArray6 = objArray5;
							int scaleColumn = 2;
							objArray6[scaleColumn] = endScale.ToString();
							dataGridViewRowCollection.Insert(endIndex, objArray5);
						}
						GC.KeepAlive(this);
					}
					else
					{
						GC.KeepAlive(this);
					}
				}
			}
		}

		/// <summary>
		/// Edits only when exactly one row is selected.
		/// </summary>
		private void EditBtton_Click(object sender, EventArgs e)
		{
			if (this.dataGridView.SelectedRows.Count != 1)
			{
				GC.KeepAlive(this);
				return;
			}
			else
			{
				this.ProcessEditDialog(this.dataGridView.SelectedRows[0].Index);
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Selected rows are collected first and removed afterwards because removing inside the
		/// index loop would shift later rows; the catch-all rows are skipped.
		/// </summary>
		private void DelButton_Click(object sender, EventArgs e)
		{
			int i;
			List<DataGridViewRow> dataGridViewRows = new List<DataGridViewRow>();
			for (i = 0; i < this.dataGridView.Rows.Count; i++)
			{
				DataGridViewRow selected = this.dataGridView.Rows[i];
				if (selected.Selected)
				{
					string str = this.dataGridView.Rows[i].Cells[0].Value.ToString();
					string otherFont = FontScaleDialog.OtherFont;
					if (str != otherFont)
					{
						string str1 = this.dataGridView.Rows[i].Cells[0].Value.ToString();
						string otherShxFont = FontScaleDialog.OtherShxFont;
						if (str1 != otherShxFont)
						{
							dataGridViewRows.Add(this.dataGridView.Rows[i]);
						}
					}
				}
			}
			foreach (DataGridViewRow dataGridViewRow in dataGridViewRows)
			{
				this.dataGridView.Rows.Remove(dataGridViewRow);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The grid reuses its editing control, so the handler is removed before it is added to
		/// keep it attached only once.
		/// </summary>
		private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control == null)
			{
				GC.KeepAlive(this);
				return;
			}
			else
			{
				if (this.previewKeyDownDelegate == null)
				{
					this.previewKeyDownDelegate = new PreviewKeyDownEventHandler(this.dataGridViewEditing_PreviewKeyDown);
				}
				PreviewKeyDownEventHandler mDelegate = this.previewKeyDownDelegate;
				e.Control.PreviewKeyDown -= mDelegate;
				PreviewKeyDownEventHandler mDelegate1 = this.previewKeyDownDelegate;
				e.Control.PreviewKeyDown += mDelegate1;
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// When Home or End is pressed while the whole text is selected, clears the selection
		/// before the key is handled.
		/// </summary>
		private void dataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				DataGridViewTextBoxEditingControl editingControl = this.dataGridView.EditingControl as DataGridViewTextBoxEditingControl;
				if (editingControl != null && editingControl.SelectionLength == editingControl.TextLength)
				{
					editingControl.DeselectAll();
				}
			}
			GC.KeepAlive(this);
		}

		private void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A negative row index means the column header was double-clicked.
			if (e.RowIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}
			else
			{
				this.ProcessEditDialog(e.RowIndex);
				GC.KeepAlive(this);
				return;
			}
		}

		private void dataGridView_SelectionChanged(object sender, EventArgs e)
		{
			this.UpdateButtonStutas();
		}

		/// <summary>
		/// Opens FontScaleAddDialog filled with the row's name, replacement (import mode only) and
		/// displayed percentage, then writes the result back.
		/// </summary>
		private void ProcessEditDialog(int index)
		{
			if (index < 0 || this.dataGridView.Rows.Count < index)
			{
				GC.KeepAlive(this);
				return;
			}
			else
			{
				string str = this.dataGridView[0, index].Value.ToString();
				string str1 = "";
				if (this.import)
				{
					str1 = this.dataGridView[1, index].Value.ToString();
				}
				// The value passed is the displayed percentage, not the fraction.
				double valueAsDouble = StringConvert.ToDouble(this.dataGridView[2, index].Value.ToString());
				string str2 = "";
				double scaleValue;
				using (FontScaleAddDialog fontScaleAddDialog = new FontScaleAddDialog())
				{
					bool importMode=import;
					fontScaleAddDialog.Initialize(this.GetSettings(), importMode, str, str1, valueAsDouble);
					if (ValleLia.Application.ModalDialog.Show(fontScaleAddDialog) != System.Windows.Forms.DialogResult.OK)
					{
						GC.KeepAlive(this);
					}
					else
					{
						string fontName = fontScaleAddDialog.FontName;
						if (this.import)
						{
							str2 = fontScaleAddDialog.ReplaceFontName;
						}
						else
						{
							str2 = "";
						}
						double scale = fontScaleAddDialog.Scale;
						if (!string.IsNullOrEmpty(fontName) && !(scale <= 0))
						{
							// In import mode an empty replacement name leaves the row unchanged.
							if (this.import && string.IsNullOrEmpty(str2))
							{
								GC.KeepAlive(this);
							}
							else
							{
								// A changed name needs the row removed and reinserted in sorted
								// order; an unchanged name is updated in place.
								if (!(fontName == str))
								{
									ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridView;
									this.dataGridView.Rows.Remove(dataGridView.Rows[index]);
									int rowIndex = 0;
									int tos;
									if (!this.import)
									{
										tos = this.dataGridView.Rows.Count - 1;
									}
									else
									{
										tos = this.dataGridView.Rows.Count - 2;
									}
									// Walks the font rows until one sorts after the new name or
									// the trailing rows are reached; with rows A, C, Other after
									// removal and new name D, the walk stops at index 2, above
									// Other.
									if (0 <= tos)
									{
										while (rowIndex != tos && (string.Compare(this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString(), fontName) <= 0))
										{
											rowIndex++;
										}
										DataGridViewRowCollection rows = this.dataGridView.Rows;
										int insertIndex = rowIndex;
										if (this.import)
										{
											object[] template = new object[] { fontName, str2, null };
											scaleValue = scale;
											object[] objArray = template;
											int scaleColumn = 2;
											objArray[scaleColumn] = scaleValue.ToString();
											rows.Insert(insertIndex, template);
											if (str2 == FontScaleDialog.DefaltFont)
											{
												string str3 = "";
												this.dataGridView.Rows[rowIndex].Cells[1].Tag = str3;
											}
											else
											{
												this.dataGridView.Rows[rowIndex].Cells[1].Tag = str2;
											}
										}
										else
										{
											object[] objArray1 = new object[] { fontName, "", null };
											scaleValue = scale;
											object[] objArray2 = objArray1;
											int scaleColumn = 2;
											objArray2[scaleColumn] = scaleValue.ToString();
											rows.Insert(insertIndex, objArray1);
										}
									}
								}
								else
								{
									// Updates the Tag (empty for DefaltFont) and the shown
									// replacement name together so GetSettings and OnFormClosing
									// agree.
									if (this.import)
									{
										if (str2 == FontScaleDialog.DefaltFont)
										{
											string str4 = "";
											this.dataGridView.Rows[index].Cells[1].Tag = str4;
										}
										else
										{
											this.dataGridView.Rows[index].Cells[1].Tag = str2;
										}
										this.dataGridView[1, index].Value = str2;
									}
									scaleValue = scale;
									this.dataGridView[2, index].Value = scaleValue.ToString();
								}
								GC.KeepAlive(this);
							}
						}
						else
						{
							GC.KeepAlive(this);
						}
					}
				}
			}
		}

		/// <summary>
		/// No selection enables only Add; one row enables Add and Edit, plus Delete unless the row
		/// is a catch-all row; two or more disable Add and Edit.
		/// </summary>
		private void UpdateButtonStutas()
		{
			if (this.dataGridView.SelectedRows.Count <= 0)
			{
				this.addButton.Enabled = true;
				this.editButton.Enabled = false;
				this.delButton.Enabled = false;
			}
			else if (this.dataGridView.SelectedRows.Count == 1)
			{
				this.addButton.Enabled = true;
				this.editButton.Enabled = true;
                if (this.dataGridView.SelectedRows[0].Cells[0].Value.ToString() != OtherFont &&
                    this.dataGridView.SelectedRows[0].Cells[0].Value.ToString() != OtherShxFont)
                {
                    this.delButton.Enabled = true;
                }
                else
                {
                    this.delButton.Enabled = false;
                }
			}
			else
			{
				this.addButton.Enabled = false;
				this.editButton.Enabled = false;
				// Three or more selected rows always enable Delete; with exactly two, Delete is
				// enabled only if at least one is not a catch-all row.
				if (this.dataGridView.SelectedRows.Count != 2)
				{
					this.delButton.Enabled = true;
				}
				else
				{
					int i = 0;
					while (true)
					{
						this.delButton.Enabled = false;
						if (this.dataGridView.SelectedRows[i].Cells[0].Value.ToString() != OtherFont &&
                            this.dataGridView.SelectedRows[i].Cells[0].Value.ToString() != OtherShxFont)
						{
							break;
						}
						i++;
						if (i >= 2)
						{
							GC.KeepAlive(this);
							return;
						}
					}
					this.delButton.Enabled = true;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With disposing true the components are disposed first, and the finally block still runs
		/// the base disposal if that throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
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

		#endregion
	}
}
