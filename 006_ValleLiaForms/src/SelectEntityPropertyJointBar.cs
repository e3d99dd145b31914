/*
 * Shows a borderless tool-window bar that lets the user edit up to three numeric size properties
 * and one refrigerant pipe size of the current selection, and sends each change to the main form
 * as a command string. SetProperty fills the boxes through InitControl and stores each property's
 * parameter name and original value. The edit handlers compare the box against those stored values
 * and send "command||parameter|value" only when something changed. The Enter and Escape keys, list
 * selections and mouse-downs all hand focus back to the main form, and Escape first restores the
 * stored value. The bar registers with FormManager when shown and unregisters when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms
{
	/// <summary>
	/// 選択したエンティティのプロパティ編集（継手）用バー。
	/// </summary>
	public class SelectEntityPropertyJointBar : Form, IMainFormSelectBarItem, IHelpTopic
	{
		private ValleLia.Forms.Controls.MiniTitle miniTitle1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size1ComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size2ComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.CommandSplitButton partsButton;
		private ValleLia.Forms.Controls.CommandButton expandButton;
		private ValleLia.Forms.Controls.CommandButton narrowDownButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline size3ComboBox;
		private ValleLia.Forms.Controls.SplitFlatButton viewportBarSplitButton;
		private ValleLia.Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline sizeRefrigerantPipeComboBox;
		private ValleLia.Forms.Controls.CommandButton routeBetweenButton;
		/// <summary>
		/// Prefix of every command this bar sends; SetProperty replaces it for each new selection.
		/// </summary>
		private string command;
		/// <summary>
		/// Parameter name and original text for each box, captured by SetProperty. A null name
		/// means the box has no property, and its edits are then ignored. The value is the baseline
		/// for change detection and is what Escape and drop-down opening restore.
		/// </summary>
		private string size1ParameterName;
		private string size1Value;
		private string size2ParameterName;
		private string size2Value;
		private string size3ParameterName;
		private string size3Value;
		private string refrigerantSizeParameterName;
		private string refrigerantSizeValue;
		/// <summary>
		/// Layout snapshot taken in the constructor after the DPI font setup.
		/// </summary>
		private int size1ComboBoxWidth;
		private int size1ComboBoxLeft;
		private int size1ComboBoxTop;
		private int size2ComboBoxWidth;

		/// <summary>
		/// Builds the designer controls, then adds the extra split-button commands and tooltips; on
		/// any failure the half-built form is disposed before the exception propagates.
		/// </summary>
		public SelectEntityPropertyJointBar()
		{
			try
			{
				InitializeComponent();
				// Runs after InitializeComponent, so it replaces the designer's
				// FormBorderStyle.None.
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				
				// Alternatives offered in the parts split button's drop-down; its main command,
				// Cmd.Operation.SameParts, comes from the designer.
				this.partsButton.Add("Cmd.Operation.SamePartsContainer", "", "同じ部材(系統内)");
				this.partsButton.Add("Cmd.Operation.SamePartsKind", "", "同じ種類");
				this.partsButton.Add("Cmd.Operation.SamePartsKindContainer", "", "同じ種類(系統内)");

				ValleLia.Application.ToolTip.SetByCommand(this.partsButton, this.partsButton.Command, 1);
				ValleLia.Application.ToolTip.SetByCommand(this.routeBetweenButton, this.routeBetweenButton.Command, 1);
				ValleLia.Application.ToolTip.SetByCommand(this.expandButton, this.expandButton.Command, 1);
				ValleLia.Application.ToolTip.SetByCommand(this.narrowDownButton, this.narrowDownButton.Command, 1);

				ValleLia.Application.ToolTip.Set(this.viewportBarSplitButton, "SelectEntityBar.ViewportBar", 1);
				
				this.size1ComboBoxLeft = this.size1ComboBox.Left;
				this.size1ComboBoxTop = this.size1ComboBox.Left;
				this.size1ComboBoxWidth = this.size1ComboBox.Width;
				this.size2ComboBoxWidth = this.size2ComboBox.Width;

				// Keeps the form reachable until this point; the same call ends most methods
				// below.
				GC.KeepAlive(this);
			}
			catch
			{
				// Releases the controls already created, and the bare throw keeps the original
				// exception and stack trace.
				this.Dispose();
				throw;
			}
		}

		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityPropertyJointBar));
			this.miniTitle1 = new ValleLia.Forms.Controls.MiniTitle();
			this.label1 = new System.Windows.Forms.Label();
			this.size1ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.size2ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.partsButton = new ValleLia.Forms.Controls.CommandSplitButton();
			this.expandButton = new ValleLia.Forms.Controls.CommandButton();
			this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
			this.size3ComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.routeBetweenButton = new ValleLia.Forms.Controls.CommandButton();
			this.viewportBarSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
			this.sizeRefrigerantPipeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// miniTitle1
			// 
			resources.ApplyResources(this.miniTitle1, "miniTitle1");
			this.miniTitle1.Name = "miniTitle1";
			this.miniTitle1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
			// 
			// size1ComboBox
			// 
			resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
			this.size1ComboBox.MaxLength = 23;
			this.size1ComboBox.Name = "size1ComboBox";
			this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.size1ComboBox.CalculateSelected += new System.EventHandler(this.Size1ComboBox_CalculateSelected);
			this.size1ComboBox.CalculateOpening += new System.EventHandler(this.Size1ComboBox_CalculateOpening);
			this.size1ComboBox.DropDownSelected += new System.EventHandler(this.Size1ComboBox_DropDownSelected);
			this.size1ComboBox.DropDown += new System.EventHandler(this.Size1ComboBox_DropDown);
			this.size1ComboBox.ValueEditEnd += new System.EventHandler(this.Size1ComboBox_ValueEditEnd);
			// 
			// size2ComboBox
			// 
			resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
			this.size2ComboBox.MaxLength = 23;
			this.size2ComboBox.Name = "size2ComboBox";
			this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.size2ComboBox.CalculateSelected += new System.EventHandler(this.Size2ComboBox_CalculateSelected);
			this.size2ComboBox.CalculateOpening += new System.EventHandler(this.Size2ComboBox_CalculateOpening);
			this.size2ComboBox.DropDownSelected += new System.EventHandler(this.Size2ComboBox_DropDownSelected);
			this.size2ComboBox.DropDown += new System.EventHandler(this.Size2ComboBox_DropDown);
			this.size2ComboBox.ValueEditEnd += new System.EventHandler(this.Size2ComboBox_ValueEditEnd);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label2.Name = "label2";
			this.label2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label4.Name = "label4";
			this.label4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// partsButton
			// 
			resources.ApplyResources(this.partsButton, "partsButton");
			this.partsButton.Command = "Cmd.Operation.SameParts";
			this.partsButton.HorizontalSplitSize = 20;
			this.partsButton.HelpTopic = null;
			this.partsButton.Name = "partsButton";
			this.partsButton.ShowImage = true;
			this.partsButton.ShowText = false;
			this.partsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// expandButton
			// 
			resources.ApplyResources(this.expandButton, "expandButton");
			this.expandButton.CaptionButtonMode = false;
			this.expandButton.Command = "Cmd.Operation.Expand";
			this.expandButton.Name = "expandButton";
			this.expandButton.ShowImage = true;
			this.expandButton.ShowText = false;
			this.expandButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// narrowDownButton
			// 
			resources.ApplyResources(this.narrowDownButton, "narrowDownButton");
			this.narrowDownButton.CaptionButtonMode = false;
			this.narrowDownButton.Command = "Cmd.Operation.NarrowDown";
			this.narrowDownButton.Name = "narrowDownButton";
			this.narrowDownButton.ShowImage = true;
			this.narrowDownButton.ShowText = false;
			this.narrowDownButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// size3ComboBox
			// 
			resources.ApplyResources(this.size3ComboBox, "size3ComboBox");
			this.size3ComboBox.MaxLength = 23;
			this.size3ComboBox.Name = "size3ComboBox";
			this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size3ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleValue;
			this.size3ComboBox.CalculateSelected += new System.EventHandler(this.Size3ComboBox_CalculateSelected);
			this.size3ComboBox.CalculateOpening += new System.EventHandler(this.Size3ComboBox_CalculateOpening);
			this.size3ComboBox.DropDownSelected += new System.EventHandler(this.Size3ComboBox_DropDownSelected);
			this.size3ComboBox.DropDown += new System.EventHandler(this.Size3ComboBox_DropDown);
			this.size3ComboBox.ValueEditEnd += new System.EventHandler(this.Size3ComboBox_ValueEditEnd);
			// 
			// routeBetweenButton
			// 
			resources.ApplyResources(this.routeBetweenButton, "routeBetweenButton");
			this.routeBetweenButton.CaptionButtonMode = false;
			this.routeBetweenButton.Command = "Cmd.Operation.RouteBetween";
			this.routeBetweenButton.Name = "routeBetweenButton";
			this.routeBetweenButton.ShowImage = true;
			this.routeBetweenButton.ShowText = false;
			// 
			// viewportBarSplitButton
			// 
			resources.ApplyResources(this.viewportBarSplitButton, "viewportBarSplitButton");
			this.viewportBarSplitButton.ButtonImageKey = "Cmd.Drawing.ViewportBarShow";
			this.viewportBarSplitButton.HelpTopic = null;
			this.viewportBarSplitButton.Name = "viewportBarSplitButton";
			this.viewportBarSplitButton.ShowImage = true;
			this.viewportBarSplitButton.ShowText = false;
			this.viewportBarSplitButton.DropDownButtonClick += new System.EventHandler(this.ViewportBarSplitButton_DropDownButtonClick);
			this.viewportBarSplitButton.ButtonClick += new System.EventHandler(this.ViewportBarSplitButton_ButtonClick);
			// 
			// refrigerantPipeSizeflatButton
			// 
			resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
			this.refrigerantPipeSizeflatButton.FlatStyle = false;
			this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
			this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
			// 
			// sizeRefrigerantPipeComboBox
			// 
			resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
			this.sizeRefrigerantPipeComboBox.MaxLength = 32766;
			this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
			this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
			this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sizeRefrigerantPipeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
			this.sizeRefrigerantPipeComboBox.DropDownSelected += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDownSelected);
			this.sizeRefrigerantPipeComboBox.DropDown += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDown);
			this.sizeRefrigerantPipeComboBox.ValueChanged += new System.EventHandler(this.sizeRefrigerantPipeComboBox_ValueChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.sizeRefrigerantPipeComboBox);
			this.Controls.Add(this.refrigerantPipeSizeflatButton);
			this.Controls.Add(this.viewportBarSplitButton);
			this.Controls.Add(this.routeBetweenButton);
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.partsButton);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.size1ComboBox);
			this.Controls.Add(this.miniTitle1);
			this.Controls.Add(this.size2ComboBox);
			this.Controls.Add(this.size3ComboBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SelectEntityPropertyJointBar";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// Lets callers that hold only the interface reach the window itself.
		/// </summary>
		public virtual System.Windows.Forms.Form Form
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Shows the route's size properties: the refrigerant pipe size (an ID containing
		/// "Refrigerant") in its own box, the others in the size boxes in list order. Boxes
		/// without a property are hidden; commands go out as command||parameter|value.
		/// </summary>
		public void SetProperty(PropertyDataList dataList, string command, IMainFormSelectBarValueListCreator valueListCreator)
		{
			this.command = command;
			// Clears every slot so names and values from a previous selection cannot be sent for
			// the new one.
			this.size1ParameterName = this.size2ParameterName = this.size3ParameterName = this.refrigerantSizeParameterName = null;
			this.size1Value = this.size2Value = this.size3Value = this.refrigerantSizeValue = null;
			ComboBoxWithHeadline[] boxes = { this.size1ComboBox, this.size2ComboBox, this.size3ComboBox };
			string[] names = new string[3];
			string[] values = new string[3];
			int count = 0;
			bool refrigerant = false;
			foreach (PropertyData data in dataList)
			{
				// Only the first property whose ID contains "Refrigerant" fills the refrigerant
				// box; any later match falls through to the size boxes. Example: [A,
				// RefrigerantGas, B, C, D] gives refrigerant=RefrigerantGas, boxes 1..3 = A, B, C,
				// and D is dropped.
				if (!refrigerant && data.Info.ID != null && data.Info.ID.Contains("Refrigerant"))
				{
					this.InitControl(this.sizeRefrigerantPipeComboBox, data, valueListCreator);
					this.refrigerantSizeParameterName = data.Info.ID;
					this.refrigerantSizeValue = data.Value;
					this.sizeRefrigerantPipeComboBox.Text = data.Value;
					this.sizeRefrigerantPipeComboBox.Enabled = !data.ReadOnly;
					refrigerant = true;
				}
				else if (count < boxes.Length)
				{
					this.InitControl(boxes[count], data, valueListCreator);
					boxes[count].Text = data.Value;
					boxes[count].Enabled = !data.ReadOnly;
					names[count] = data.Info.ID;
					values[count] = data.Value;
					count++;
				}
			}
			// With count 1, only size1ComboBox stays visible.
			for (int i = 0; i < boxes.Length; i++)
				boxes[i].Visible = i < count;
			this.sizeRefrigerantPipeComboBox.Visible = refrigerant;
			// Slots left unfilled keep null names, so their ValueEditEnd handlers send nothing.
			this.size1ParameterName = names[0];
			this.size1Value = values[0];
			this.size2ParameterName = names[1];
			this.size2Value = values[1];
			this.size3ParameterName = names[2];
			this.size3Value = values[2];
		}

		/// <summary>
		/// 各種ボタンの状態を更新する。
		/// </summary>
		public virtual void UpdateState()
		{
			this.partsButton.UpdateState();
			this.routeBetweenButton.UpdateState();
			this.expandButton.UpdateState();
			this.narrowDownButton.UpdateState();
			
			GC.KeepAlive(this);
		}

		public virtual string GetHelpTopic()
		{
			return "Guide.MiniToolBar";
		}

		/// <summary>
		/// Rebuilds a box's item list and display format from the property's metadata, then shows
		/// the property's current value and read-only state.
		/// </summary>
		public void InitControl(ComboBoxWithHeadline comboBox, PropertyData data, IMainFormSelectBarValueListCreator valueListCreator)
		{
			comboBox.Items.Clear();
			
			string formatString = null;
			// The display format is the first entry of the value list named by FormatID; a missing
			// ID or list leaves FormatString null, and items are then shown unformatted.
			if (data.Info.FormatID != (string)null && data.Info.FormatID != "")
			{
				string formatID = data.Info.FormatID;
				ValueList formatList = ValleLia.Application.ValueLists[formatID];
				if (formatList != (ValueList)null)
				        formatString = formatList.get_ValueOfIndex(0);
			}
			comboBox.FormatString = formatString;
			
			// Without a ValueListID the box gets no items and only shows the value as text.
			if (data.Info.ValueListID != (string)null && data.Info.ValueListID != "")
			{
				ValueList valueList = new ValueList();
				// A supplied creator takes precedence over the application's shared value lists.
				if (valueListCreator != (IMainFormSelectBarValueListCreator)null)
					valueList.AddRange(valueListCreator.CreateValueList(data.Info.ValueListID));
				else
					valueList.AddRange(ValleLia.Application.ValueLists[data.Info.ValueListID]);
					// In plan mode, with no creator, a placeholder item is appended unless the
					// list ID is one of the excluded IDs.
					if (ValleLia.Application.PlanMode && valueListCreator == (IMainFormSelectBarValueListCreator)null && 
					    data.Info.ValueListID != "ElRack_WH" && data.Info.ValueListID != "ElDuct_WH" &&
					    data.Info.ValueListID != "ElLaceway_WH"&& data.Info.ValueListID != "ElBusduct_WH.KYTEC" &&
					    data.Info.ValueListID != "ElBusduct_WH.SCHNEIDER"&& data.Info.ValueListID != "ElBusduct_WH.NEGUROSU" &&
					    data.Info.ValueListID != "Pipe_ElThin" && data.Info.ValueListID != "Pipe_ElThick")
					{
				       string zeroItemName = "サイズ未定";
				       valueList.Add(zeroItemName, zeroItemName);
					}
				if (valueList != null)
				{
				    // With a format string, each item's display name becomes string.Format(format,
				    // value) while the value is kept. With format "{0}A", value 50 is listed as
				    // "50A". The placeholder is copied unchanged.
				    if (!string.IsNullOrEmpty(comboBox.FormatString))
				     {
				         ValueList newValueList = new ValueList();
				         foreach (ValueListItem item in valueList)
				         {
							string zeroItem = "サイズ未定";
				            if (item.Name == zeroItem)
							{
								newValueList.Add(item);
							}
							else
							{
				            newValueList.Add(new ValueListItem(string.Format(comboBox.FormatString, item.Value), item.Value));
							}
				         }
				         comboBox.Items.AddRange(newValueList);
				     }
				     else
				     {
				         comboBox.Items.AddRange(valueList);
				     }
				}
			}
			
			comboBox.Text = data.Value;
			comboBox.ReadOnly = data.ReadOnly;
			
			GC.KeepAlive(this);
		}


		/// <summary>
		/// フォームの表示時にフォーカスを移動しない。
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Enter and Escape are consumed here (return true) so the form does no default dialog
		/// handling; all other keys go to the base class.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Return:
					if (this.ContainsFocus)
					{
						ValleLia.Application.MainForm.Activate();
					}
					
					GC.KeepAlive(this);
					return true;
				case Keys.Escape:
					// Escape discards an unsent edit by putting back the value stored by
					// SetProperty; the refrigerant box is not restored here.
					if (this.ContainsFocus)
					{
						if (this.size1ComboBox.ContainsFocus)
						{
							this.size1ComboBox.Text = this.size1Value;
						}
						else if (this.size2ComboBox.ContainsFocus)
						{
							this.size2ComboBox.Text = this.size2Value;
						}
						else if (this.size3ComboBox.ContainsFocus)
						{
							this.size3ComboBox.Text = this.size3Value;
						}
						ValleLia.Application.MainForm.Activate();
					}
					
					GC.KeepAlive(this);
					return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Moves the form one pixel and back to force a redraw, then registers the bar; OnClosed
		/// removes it again.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			//	このフォームを、MainFormSelectBarListの最上部に持ってくる。
			//	フォームの外枠の表示が正常になるためには、最上部にないとダメっぽい。
			//	それと、描画領域が白くなるバグに対して、微妙に再描画をかける
			//	ことでごまかす。
			this.Left = (Left + 1);
			this.Left = (Left - 1);
			ValleLia.Application.FormManager.AddBar(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			ValleLia.Application.FormManager.Remove(this);
		}

		/// <summary>
		/// サイズのコンボボックスのドロップダウンリストの幅解析を行う。
		/// </summary>
		/// <returns></returns>
		private int GetRefrigerantPipeComboBoxDropDownWidth()
		{
			// Starts from the box's own width and widens it to the widest measured item text, so
			// the result is never narrower than the box. Example: box 80, items measuring 60 and
			// 95, result 95.
			Size itemSize = this.sizeRefrigerantPipeComboBox.Size;
		
			for (int i = 0; i < this.sizeRefrigerantPipeComboBox.Items.Count; i++)
			{
				Size sizeTest = TextRenderer.MeasureText(this.sizeRefrigerantPipeComboBox.Items[i].ToString(), this.sizeRefrigerantPipeComboBox.Font);
				if (itemSize.Width < sizeTest.Width)
				{
					itemSize.Width = sizeTest.Width;
				}
			}
		
			int width = itemSize.Width;
		
			GC.KeepAlive(this);
			return width;
		}

		/// <summary>
		/// Places the refrigerant box and its button at size1's spot, then lines the size boxes up
		/// to the right of the button in an order chosen by the flags.
		/// </summary>
		private void ArrangementRefrigerantSize(bool isGasSizeFirst, bool triple)
		{
			// Runs only while size1 still has a title. Setting all title widths to 0 makes later
			// calls skip the resize and only reorder.
			if (this.size1ComboBox.TitleWidth != 0)
			{
				int defaultWidth = this.size1ComboBox.Width - this.size1ComboBox.TitleWidth;
				this.size1ComboBox.Width = defaultWidth;
			
				int sizeSubWidth = this.size2ComboBox.Width - this.size2ComboBox.TitleWidth;
				this.size2ComboBox.Width = sizeSubWidth;
			
				sizeSubWidth = this.size3ComboBox.Width - this.size2ComboBox.TitleWidth;
				this.size3ComboBox.Width = sizeSubWidth;
			
				this.size1ComboBox.TitleWidth = 0;
				this.size2ComboBox.TitleWidth = 0;
				this.size3ComboBox.TitleWidth = 0;
			
				Point sizeLoc = this.size1ComboBox.Location;
				this.sizeRefrigerantPipeComboBox.Location = sizeLoc;
			
				this.refrigerantPipeSizeflatButton.Top = this.sizeRefrigerantPipeComboBox.Top;
				this.refrigerantPipeSizeflatButton.Left = this.sizeRefrigerantPipeComboBox.Right;
			
				int refPipeCombowithButton = this.refrigerantPipeSizeflatButton.Width + this.refrigerantPipeSizeflatButton.Width;
				int refPipeCombowithButtonSize = this.sizeRefrigerantPipeComboBox.Width + refPipeCombowithButton;
				int spleatePipe3Size = this.size3ComboBox.Width + refPipeCombowithButtonSize;
				int spleatePipe2Size = this.size2ComboBox.Width + spleatePipe3Size;
			
				// Form width is the sum of the size box widths, the refrigerant box and twice the
				// button width.
				this.Width = this.size1ComboBox.Width + spleatePipe2Size;
			}
			
			// The order is 1,2,3 when isGasSizeFirst is set, 3,1,2 when triple is set, and
			// otherwise 2,1,3; each box starts at the previous one's right edge.
			if (isGasSizeFirst)
			{
				this.size1ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
				this.size2ComboBox.Left = this.size1ComboBox.Right;
				this.size3ComboBox.Left = this.size2ComboBox.Right;
			}
			else if(triple)
			{
				this.size3ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
				this.size1ComboBox.Left = this.size3ComboBox.Right;
				this.size2ComboBox.Left = this.size1ComboBox.Right;;
			}
			else
			{
				this.size2ComboBox.Left = this.refrigerantPipeSizeflatButton.Right;
				this.size1ComboBox.Left = this.size2ComboBox.Right;
				this.size3ComboBox.Left = this.size1ComboBox.Right;
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コントロールがマウスダウン時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_MouseDown(object sender, MouseEventArgs e)
		{
			// Returns focus to the main form, except when the press is on the parts button's hot
			// drop-down part, so that the drop-down can open.
			if (this.ContainsFocus)
			{
				if (sender != this.partsButton || !this.partsButton.IsHotDropDownButton())
				{
					ValleLia.Application.MainForm.Activate();
				}
			}
			// A right-click closes the bar, and OnClosed then unregisters it.
			if (e.Button == MouseButtons.Right)
			{
				this.Close();
			}
		}

		private void Size1ComboBox_DropDown(object sender, System.EventArgs e)
		{
			// Resets the text to the stored original before the list opens, dropping any typed
			// value that was never sent.
			this.size1ComboBox.Text = this.size1Value;
			
			GC.KeepAlive(this);
		}

		private void Size1ComboBox_DropDownSelected(object sender, System.EventArgs e)
		{
			// BeginInvoke defers activating the main form until the current selection event has
			// finished.
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		private void Size1ComboBox_CalculateOpening(object sender, System.EventArgs e)
		{
			this.size1ComboBox.Text = this.size1Value;
			
			GC.KeepAlive(this);
		}

		private void Size1ComboBox_CalculateSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		/// <summary>
		/// Sends only when the box has a parameter, is non-empty and differs from the stored text.
		/// The parsed double is sent, not the displayed text, so "50A" would go out as
		/// command||name|50.
		/// </summary>
		private void Size1ComboBox_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (this.size1ParameterName != (string)null && !string.IsNullOrEmpty(this.size1ComboBox.Text))
			{
				if (this.size1ComboBox.Text != this.size1Value)
				{
					double value = this.size1ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(this.command + "||" + this.size1ParameterName + "|" + value);
				}
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The same pattern as the size1 handlers, applied to slot 2.
		/// </summary>
		private void Size2ComboBox_DropDown(object sender, System.EventArgs e)
		{
			this.size2ComboBox.Text = this.size2Value;
			
			GC.KeepAlive(this);
		}

		private void Size2ComboBox_DropDownSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		private void Size2ComboBox_CalculateOpening(object sender, System.EventArgs e)
		{
			this.size2ComboBox.Text = this.size2Value;
			
			GC.KeepAlive(this);
		}

		private void Size2ComboBox_CalculateSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		/// <summary>
		/// Same rule as Size1ComboBox_ValueEditEnd, using size2ParameterName and size2Value.
		/// </summary>
		private void Size2ComboBox_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (this.size2ParameterName != (string)null && !string.IsNullOrEmpty(this.size2ComboBox.Text))
			{
				if (this.size2ComboBox.Text != this.size2Value)
				{
					double value = this.size2ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(this.command + "||" + this.size2ParameterName + "|" + value);
				}
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The same pattern as the size1 handlers, applied to slot 3.
		/// </summary>
		private void Size3ComboBox_DropDown(object sender, System.EventArgs e)
		{
			this.size3ComboBox.Text = this.size3Value;
			
			GC.KeepAlive(this);
		}

		private void Size3ComboBox_DropDownSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		private void Size3ComboBox_CalculateOpening(object sender, System.EventArgs e)
		{
			this.size3ComboBox.Text = this.size3Value;
			
			GC.KeepAlive(this);
		}

		private void Size3ComboBox_CalculateSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		/// <summary>
		/// Same rule as Size1ComboBox_ValueEditEnd, using size3ParameterName and size3Value.
		/// </summary>
		private void Size3ComboBox_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (this.size3ParameterName != (string)null && !string.IsNullOrEmpty(this.size3ComboBox.Text))
			{
				if (this.size3ComboBox.Text != this.size3Value)
				{
					double value = this.size3ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(this.command + "||" + this.size3ParameterName + "|" + value);
				}
			}
			
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DropDown(object sender, System.EventArgs e)
		{
			// Restores through Value rather than Text because this box is a drop-down list.
			this.sizeRefrigerantPipeComboBox.Value = this.refrigerantSizeValue;
			
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DropDownSelected(object sender, System.EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(this.MainFormActivate));
		}

		/// <summary>
		/// Unlike the size boxes, this one sends on ValueChanged, as soon as a list item is picked.
		/// It compares and sends the raw Value string with no numeric parsing.
		/// </summary>
		private void sizeRefrigerantPipeComboBox_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.refrigerantSizeParameterName != (string)null && !string.IsNullOrEmpty(this.sizeRefrigerantPipeComboBox.Text))
			{
				if (this.sizeRefrigerantPipeComboBox.Value != this.refrigerantSizeValue)
				{
					ComboBoxWithHeadline valueBuffer = this.sizeRefrigerantPipeComboBox;
					ValleLia.Application.MainForm.OnCommand(this.command
						+ "||" + this.refrigerantSizeParameterName
						+ "|" + valueBuffer.Value);
				}
			}
			
			GC.KeepAlive(this);
		}

		private void ViewportBarSplitButton_ButtonClick(object sender, System.EventArgs e)
		{
			string command = "Cmd.Drawing.ViewportBarShow";
			ValleLia.Application.MainForm.OnCommand(command);
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the viewport menu at the button's bottom-left corner, in the button's client
		/// coordinates.
		/// </summary>
		private void ViewportBarSplitButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			ContextMenuStrip menu = ViewportBarMenuPanel.CreateContextMenuStrip(true);

			Rectangle rect = this.viewportBarSplitButton.ClientRectangle;
			Point pt = new Point(this.viewportBarSplitButton.ClientRectangle.Left, rect.Bottom);
			ValleLia.Application.ContextMenu.Show(menu, this.viewportBarSplitButton, pt);
			
			GC.KeepAlive(this);
		}

		private void refrigerantPipeSizeflatButton_ButtonClick(object sender, System.EventArgs e)
		{
			string command = "Cmd.Facility.RefrigerantSizeSetting";
			ValleLia.Application.MainForm.OnCommand(command);
			
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Falls back to the box text when the index is -1 or out of range.
			string testString = sizeRefrigerantPipeComboBox.Text;
			if (e.Index >= 0)
			{

				if (e.Index < this.sizeRefrigerantPipeComboBox.Items.Count)
				{
					testString = this.sizeRefrigerantPipeComboBox.Items[e.Index].ToString();
				}
			}

			//エディット部分には先頭のサイズのみ表示する。
			if ((e.State & System.Windows.Forms.DrawItemState.ComboBoxEdit) != 0)
			{
				// In the edit portion, when the text has a space, only the part before the first
				// space is drawn: "12.7 6.35" is shown as "12.7".
				string[] valueSplit = sizeRefrigerantPipeComboBox.Text.Split(new char[] { ' ' });
				if (valueSplit != null && valueSplit.Length > 1)
				{
					testString = valueSplit[0];;
				}
			}

			Color controlColor;
			Color foreColor;
			Rectangle rect;

			rect = e.Bounds;
			controlColor = e.BackColor;
			// Uses the colors supplied with the event, so the selection highlight follows the
			// item's state.
			ControlPaint.FillRectangle(e.Graphics, rect, controlColor);
			rect = e.Bounds;
			foreColor = e.ForeColor;
			ControlPaint.DrawTextItem(e.Graphics, testString , e.Font, rect, foreColor);

			GC.KeepAlive(this);
		}

		private void MainFormActivate()
		{
			// Target of every deferred BeginInvoke call above.
			ValleLia.Application.MainForm.Activate();
			GC.KeepAlive(this);
		}
	}
}
