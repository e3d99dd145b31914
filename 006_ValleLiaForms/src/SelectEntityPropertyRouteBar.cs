/*
 * A borderless tool-window bar shows up to three editable size values and one refrigerant pipe
 * size for a selected route, next to buttons for route-selection commands and the viewport bar.
 * SetProperty fills the boxes through InitControl and stores each parameter name with its
 * committed value. The edit handlers compare box text against those stored values and send only
 * real changes to the main form as command||parameter|value. Escape, opening a drop-down and
 * opening the calculator all restore the stored value. Clicks, Return and finished selections hand
 * focus back to the main form, and the bar registers with the form manager from OnShown until
 * OnClosed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms
{
	/// <summary>
	/// SelectEntityPropertyRouteBar の概要の説明です。
	/// </summary>
	public class SelectEntityPropertyRouteBar : Form, IMainFormSelectBarItem, IHelpTopic
	{
		private MiniTitle miniTitle1;
		private ValueBox size1ComboBox;
		private ValueBox size2ComboBox;
		private Label label1;
		private CommandButton routeBetweenButton;
		private Label label2;
		private Label label4;
		private CommandSplitButton routeAllButton;
		private CommandButton expandButton;
		private CommandButton narrowDownButton;
		private SplitFlatButton viewportBarSplitButton;
		private ValueBox sizeRefrigerantPipeComboBox;
		private FlatButton refrigerantPipeSizeflatButton;
		private ValueBox size3ComboBox;

		/// <summary>
		/// Prefix of every value-change command sent to the main form; SetProperty replaces it on
		/// each call.
		/// </summary>
		private String command;

		/// <summary>
		/// 配管径寸法パラメータ名
		/// </summary>
		private string size1ParameterName;
		/// <summary>
		/// 配管径寸法値
		/// </summary>
		private string size1Value;

		/// <summary>
		/// 配管径寸法パラメータ名
		/// </summary>
		private string size2ParameterName;
		/// <summary>
		/// 配管径寸法値
		/// </summary>
		private string size2Value;

		/// <summary>
		/// 配管径寸法パラメータ名
		/// </summary>
		private string size3ParameterName;
		/// <summary>
		/// 配管径寸法値
		/// </summary>
		private string size3Value;

		/// <summary>
		/// 冷媒配管サイズパラメータ名
		/// </summary>
		private string refrigerantSizeParameterName;
		/// <summary>
		/// 冷媒配管サイズ寸法値
		/// </summary>
		private string refrigerantSizeValue;

		private int size1ComboBoxWidth;
		private int size1ComboBoxLeft;
		private int size1ComboBoxTop;
		private int size2ComboBoxWidth;

		public SelectEntityPropertyRouteBar()
		{
			try
			{
				// Designer setup must come first, because the lines below read the controls it
				// creates.
				InitializeComponent();

				// ウインドウスタイル欄
				FormBorderStyle = FormBorderStyle.FixedToolWindow;

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// The split button's drop-down entries are grouped by AddSeparator; its main click
				// keeps the designer's command Cmd.Operation.RouteSamePurposeBoth.
				routeAllButton.Add("Cmd.Operation.RouteSamePurposeAcrossJunction", string.Empty, "系統選択(機器器具をまたいで同じ用途)", "Cmd.Operation.RouteSamePurpose");
				routeAllButton.AddSeparator();
				routeAllButton.Add("Cmd.Operation.RouteStraight", string.Empty, "直管部分");
				routeAllButton.Add("Cmd.Operation.RouteNoBranch", string.Empty, "枝管除く");
				routeAllButton.Add("Cmd.Operation.RouteNoVertical", string.Empty, "竪管まで");
				routeAllButton.AddSeparator();
				routeAllButton.Add("Cmd.Operation.RouteSamePurpose", string.Empty, "同じ用途");
				routeAllButton.Add("Cmd.Operation.RouteSameSize", string.Empty, "同じサイズ");
				routeAllButton.Add("Cmd.Operation.RouteSameHeight", string.Empty, "同じ高さ");
				routeAllButton.Add("Cmd.Operation.RouteSameTilt", string.Empty, "同じ勾配");
				routeAllButton.AddSeparator();
				routeAllButton.Add("Cmd.Operation.RouteAllNoJunction", string.Empty, "末端まで");
				routeAllButton.Add("Cmd.Operation.RouteAll", string.Empty, "機器器具含め末端まで");

				// The split button takes its tooltip from a fixed key, while the three plain
				// buttons take theirs from their own command names.
				ValleLia.Application.ToolTip.Set(routeAllButton, "SelectEntityPanel.Root", 1);
				ValleLia.Application.ToolTip.SetByCommand(routeBetweenButton, routeBetweenButton.Command, 1);
				ValleLia.Application.ToolTip.SetByCommand(expandButton, expandButton.Command, 1);
				ValleLia.Application.ToolTip.SetByCommand(narrowDownButton, narrowDownButton.Command, 1);
				ValleLia.Application.ToolTip.Set(viewportBarSplitButton, "SelectEntityBar.ViewportBar", 1);

				
				size1ComboBoxLeft = size1ComboBox.Left;
				size1ComboBoxTop=size1ComboBox.Left;
				size1ComboBoxWidth = size1ComboBox.Width;
				size2ComboBoxWidth = size2ComboBox.Width;
			}
			finally
			{
				// GC.KeepAlive keeps this form reachable until the end of the constructor, even
				// when setup throws; the same call ends most methods below.
				GC.KeepAlive(this);
			}
		}
		void ReleaseResources()
		{
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// With disposing true, base.Dispose(true) sits in a finally block, so base disposal
			// still runs if ReleaseResources throws.
			if (disposing)
			{
				try
				{
					ReleaseResources();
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
		#region Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEntityPropertyRouteBar));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.routeBetweenButton = new ValleLia.Forms.Controls.CommandButton();
			this.size2ComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.size1ComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.miniTitle1 = new ValleLia.Forms.Controls.MiniTitle();
			this.routeAllButton = new ValleLia.Forms.Controls.CommandSplitButton();
			this.expandButton = new ValleLia.Forms.Controls.CommandButton();
			this.narrowDownButton = new ValleLia.Forms.Controls.CommandButton();
			this.size3ComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.viewportBarSplitButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.sizeRefrigerantPipeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label1.Name = "label1";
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
			// routeBetweenButton
			// 
			resources.ApplyResources(this.routeBetweenButton, "routeBetweenButton");
			this.routeBetweenButton.CaptionButtonMode = false;
			this.routeBetweenButton.Command = "Cmd.Operation.RouteBetween";
			this.routeBetweenButton.Name = "routeBetweenButton";
			this.routeBetweenButton.ShowImage = true;
			this.routeBetweenButton.ShowText = false;
			this.routeBetweenButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// size2ComboBox
			// 
			resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
			this.size2ComboBox.Name = "size2ComboBox";
			this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Text;
			this.size2ComboBox.CalculateSelected += new System.EventHandler(this.Size2ComboBox_CalculateSelected);
			this.size2ComboBox.CalculateOpening += new System.EventHandler(this.Size2ComboBox_CalculateOpening);
			this.size2ComboBox.DropDownSelected += new System.EventHandler(this.Size2ComboBox_DropDownSelected);
			this.size2ComboBox.DropDown += new System.EventHandler(this.Size2ComboBox_DropDown);
			this.size2ComboBox.ValueEditEnd += new System.EventHandler(this.Size2ComboBox_ValueEditEnd);
			// 
			// size1ComboBox
			// 
			resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
			this.size1ComboBox.Name = "size1ComboBox";
			this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Text;
			this.size1ComboBox.CalculateSelected += new System.EventHandler(this.Size1ComboBox_CalculateSelected);
			this.size1ComboBox.CalculateOpening += new System.EventHandler(this.Size1ComboBox_CalculateOpening);
			this.size1ComboBox.DropDownSelected += new System.EventHandler(this.Size1ComboBox_DropDownSelected);
			this.size1ComboBox.DropDown += new System.EventHandler(this.Size1ComboBox_DropDown);
			this.size1ComboBox.ValueEditEnd += new System.EventHandler(this.Size1ComboBox_ValueEditEnd);
			// 
			// miniTitle1
			// 
			resources.ApplyResources(this.miniTitle1, "miniTitle1");
			this.miniTitle1.Name = "miniTitle1";
			this.miniTitle1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
			// 
			// routeAllButton
			// 
			resources.ApplyResources(this.routeAllButton, "routeAllButton");
			this.routeAllButton.Command = "Cmd.Operation.RouteSamePurposeBoth";
			this.routeAllButton.HorizontalSplitSize = 20;
			this.routeAllButton.HelpTopic = null;
			this.routeAllButton.Name = "routeAllButton";
			this.routeAllButton.ShowImage = true;
			this.routeAllButton.ShowText = false;
			this.routeAllButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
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
			this.size3ComboBox.Name = "size3ComboBox";
			this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.size3ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Text;
			this.size3ComboBox.CalculateSelected += new System.EventHandler(this.Size3ComboBox_CalculateSelected);
			this.size3ComboBox.CalculateOpening += new System.EventHandler(this.Size3ComboBox_CalculateOpening);
			this.size3ComboBox.DropDownSelected += new System.EventHandler(this.Size3ComboBox_DropDownSelected);
			this.size3ComboBox.DropDown += new System.EventHandler(this.Size3ComboBox_DropDown);
			this.size3ComboBox.ValueEditEnd += new System.EventHandler(this.Size3ComboBox_ValueEditEnd);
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
			// sizeRefrigerantPipeComboBox
			// 
			resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
			this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
			this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
			this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sizeRefrigerantPipeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
			this.sizeRefrigerantPipeComboBox.DropDownSelected += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDownSelected);
			this.sizeRefrigerantPipeComboBox.DropDown += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDown);
			this.sizeRefrigerantPipeComboBox.ValueChanged += new System.EventHandler(this.sizeRefrigerantPipeComboBox_ValueChanged);
			// 
			// refrigerantPipeSizeflatButton
			// 
			resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
			this.refrigerantPipeSizeflatButton.FlatStyle = false;
			this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
			this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
			// 
			// SelectEntityPropertyRouteBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.refrigerantPipeSizeflatButton);
			this.Controls.Add(this.sizeRefrigerantPipeComboBox);
			this.Controls.Add(this.viewportBarSplitButton);
			this.Controls.Add(this.expandButton);
			this.Controls.Add(this.narrowDownButton);
			this.Controls.Add(this.routeAllButton);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.routeBetweenButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.size1ComboBox);
			this.Controls.Add(this.miniTitle1);
			this.Controls.Add(this.size2ComboBox);
			this.Controls.Add(this.size3ComboBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SelectEntityPropertyRouteBar";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#region IMainFormSelectBarItem メンバ

		/// <summary>
		/// Returns this bar itself, so callers of the interface get the bar as a Form.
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
			// Every stored name and value is cleared first, so a box that receives no property
			// keeps a null name and its ValueEditEnd sends nothing.
			this.command = command;
			this.size1ParameterName = this.size2ParameterName = this.size3ParameterName = this.refrigerantSizeParameterName = null;
			this.size1Value = this.size2Value = this.size3Value = this.refrigerantSizeValue = null;
			// The three size boxes are filled in this fixed order, which decides which stored name
			// and value each one gets.
			ValueBox[] boxes = { this.size1ComboBox, this.size2ComboBox, this.size3ComboBox };
			string[] names = new string[3];
			string[] values = new string[3];
			int count = 0;
			bool refrigerant = false;
			// Example: for the list [PipeSize, RefrigerantGas, Thickness], PipeSize goes to size1,
			// RefrigerantGas to the refrigerant box and Thickness to size2, and size3 is hidden. A
			// second ID containing "Refrigerant" falls through to the next size box, and any
			// properties after the third size are ignored.
			foreach (PropertyData data in dataList)
			{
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
					// InitControl already sets Text and ReadOnly; this branch also sets Enabled
					// from ReadOnly.
					this.InitControl(boxes[count], data, valueListCreator);
					boxes[count].Text = data.Value;
					boxes[count].Enabled = !data.ReadOnly;
					names[count] = data.Info.ID;
					values[count] = data.Value;
					count++;
				}
			}
			// Visibility follows count, so with two sizes only size1 and size2 are shown.
			for (int i = 0; i < boxes.Length; i++)
				boxes[i].Visible = i < count;
			this.sizeRefrigerantPipeComboBox.Visible = refrigerant;
			// The local arrays are copied into the fields only after the loop, and any unused slot
			// stays null.
			this.size1ParameterName = names[0];
			this.size1Value = values[0];
			this.size2ParameterName = names[1];
			this.size2Value = values[1];
			this.size3ParameterName = names[2];
			this.size3Value = values[2];
		}

		/// <summary>
		/// Refreshes only the four command buttons; the viewport button and the value boxes are
		/// left as they are.
		/// </summary>
		public virtual void UpdateState()
		{
			this.routeAllButton.UpdateState();
			this.routeBetweenButton.UpdateState();
			this.expandButton.UpdateState();
			this.narrowDownButton.UpdateState();
			System.GC.KeepAlive(this);
		}

		#endregion

		#region IHelpTopic メンバ

		/// <summary>
		/// Returns the same fixed help key whatever the bar currently shows.
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return "Guide.MiniToolBar";
		}
		#endregion

		/// <summary>
		/// valueListCreator==null : valueList
		/// valueListCreator!=null : valueListCreator.CreateValueList(data.Info.ValueListID);
		/// </summary>
		public void InitControl(ValueBox comboBox, PropertyData data, IMainFormSelectBarValueListCreator valueListCreator)
		{
			// Clearing the items first means a property without a ValueListID ends up with an
			// empty list.
			comboBox.Items.Clear();

			// The format string is the first entry of the value list named by FormatID. It stays
			// null when FormatID is empty or no such list exists, and then items are added without
			// formatting.
			string valueOfIndex = null;
			if (!string.IsNullOrEmpty(data.Info.FormatID))
			{
				ValueList valueList1 = ValleLia.Application.ValueLists[data.Info.FormatID];
				if (valueList1 != null)
				{
					valueOfIndex = valueList1.get_ValueOfIndex(0);
				}
			}
			comboBox.FormatString = valueOfIndex;
			if (!string.IsNullOrEmpty(data.Info.ValueListID))
			{
				ValueList valueList = new ValueList();
				// A supplied creator replaces the application-wide value list as the source of
				// items.
				if (valueListCreator != null)
				{
					valueList.AddRange(valueListCreator.CreateValueList(data.Info.ValueListID));
				}
				else
				{
					valueList.AddRange(ValleLia.Application.ValueLists[data.Info.ValueListID]);
				}
				// The placeholder entry サイズ未定 is added only in plan mode, only without a creator,
				// and only when the ValueListID is none of the eight IDs named here.
				if ((!ValleLia.Application.PlanMode || valueListCreator != null || string.Equals(data.Info.ValueListID, "ElRack_WH") || string.Equals(data.Info.ValueListID, "ElDuct_WH") || string.Equals(data.Info.ValueListID, "ElLaceway_WH") || string.Equals(data.Info.ValueListID, "ElBusduct_WH.KYTEC") || string.Equals(data.Info.ValueListID, "ElBusduct_WH.SCHNEIDER") || string.Equals(data.Info.ValueListID, "ElBusduct_WH.NEGUROSU") || string.Equals(data.Info.ValueListID, "Pipe_ElThin") ? false : !string.Equals(data.Info.ValueListID, "Pipe_ElThick")))
				{
					string valueListID1 = "サイズ未定";
					valueList.Add(valueListID1, valueListID1);
				}
				if (valueList != null)
				{
					// With no format string the items go in as they are; otherwise each item's
					// display name is rebuilt from its value.
					if (string.IsNullOrEmpty(comboBox.FormatString))
					{
						comboBox.Items.AddRange(valueList);
					}
					else
					{
						ValueList valueList2 = new ValueList();
						foreach (ValueListItem valueListItem in valueList)
						{
							String valueListItems = "サイズ未定";
							// The placeholder entry keeps its name as it is. Every other item gets
							// its name from the format string and keeps its value: a format of
							// "{0}A" turns value 25 into the name 25A.
							if (string.Equals(valueListItem.Name, valueListItems))
							{
								valueList2.Add(valueListItem);
							}
							else
							{
								valueList2.Add(string.Format(comboBox.FormatString, valueListItem.Value), valueListItem.Value);
							}
						}
						comboBox.Items.AddRange(valueList2);
					}
				}
			}
			// Text and ReadOnly are set after the items, so the box shows the property's current
			// value.
			comboBox.Text = data.Value;
			comboBox.ReadOnly = data.ReadOnly;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returning true lets the bar be shown without taking activation away from the main form.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return never reaches the child controls. When focus is inside the bar it goes back
			// to the main form, and true marks the key as handled.
			if (keyData == Keys.Return)
			{
				if (this.ContainsFocus)
				{
					ValleLia.Application.MainForm.Activate();
				}
				GC.KeepAlive(this);
				return true;
			}
			if (keyData == Keys.Escape)
			{
				// Escape puts the stored value back into the focused size box, discarding the
				// unsent edit, then hands focus to the main form. The refrigerant box is not
				// reverted here.
				if (this.ContainsFocus)
				{
					// 編集中の値を元に戻す
					if (size1ComboBox.ContainsFocus)
					{
						size1ComboBox.Text = size1Value;
					}
					else if (size2ComboBox.ContainsFocus)
					{
						size2ComboBox.Text = size2Value;
					}
					else if (size3ComboBox.ContainsFocus)
					{
						size3ComboBox.Text = size3Value;
					}
					ValleLia.Application.MainForm.Activate();
				}
				GC.KeepAlive(this);
				return true;
			}
			// Keys other than Return and Escape get the default dialog-key handling.
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The one-pixel move and move back leave the position unchanged but still change Left
			// twice.
			this.Left = this.Left + 1;
			this.Left = this.Left - 1;
			// Registration here is matched by Remove in OnClosed.
			ValleLia.Application.FormManager.AddBar(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);
		}

		/// <summary>
		/// 冷媒配管サイズのドロップダウン幅を取得します。
		/// </summary>
		private int GetRefrigerantPipeComboBoxDropDownWidth()
		{
			Size size = sizeRefrigerantPipeComboBox.Size;
			for (int i = 0; i < sizeRefrigerantPipeComboBox.Items.Count; i++)
			{
				Size textSize = TextRenderer.MeasureText(sizeRefrigerantPipeComboBox.Items[i].ToString(), sizeRefrigerantPipeComboBox.Font);
				if (size.Width < textSize.Width)
				{
					size.Width = textSize.Width;
				}
			}
			int width = size.Width;
			GC.KeepAlive(this);
			return width;
		}

		/// <summary>
		/// 冷媒配管サイズ用にコントロールを配置します。
		/// </summary>
		private void ArrangementRefrigerantSize(bool isGasSizeFirst, bool triple)
		{
			if (size1ComboBox.TitleWidth != 0)
			{
				size1ComboBox.Width = size1ComboBox.Width - size1ComboBox.TitleWidth;
				size2ComboBox.Width = size2ComboBox.Width - size2ComboBox.TitleWidth;
				size3ComboBox.Width = size3ComboBox.Width - size2ComboBox.TitleWidth;
				size1ComboBox.TitleWidth = 0;
				size2ComboBox.TitleWidth = 0;
				size3ComboBox.TitleWidth = 0;
				sizeRefrigerantPipeComboBox.Location = size1ComboBox.Location;
				refrigerantPipeSizeflatButton.Top = sizeRefrigerantPipeComboBox.Top;
				refrigerantPipeSizeflatButton.Left = sizeRefrigerantPipeComboBox.Right;
				this.Width = size1ComboBox.Width + size2ComboBox.Width + size3ComboBox.Width + sizeRefrigerantPipeComboBox.Width + refrigerantPipeSizeflatButton.Width + refrigerantPipeSizeflatButton.Width;
			}
			if (isGasSizeFirst)
			{
				size1ComboBox.Left = refrigerantPipeSizeflatButton.Right;
				size2ComboBox.Left = size1ComboBox.Right;
				size3ComboBox.Left = size2ComboBox.Right;
			}
			else if (triple)
			{
				size3ComboBox.Left = refrigerantPipeSizeflatButton.Right;
				size1ComboBox.Left = size3ComboBox.Right;
				size2ComboBox.Left = size1ComboBox.Right;
			}
			else
			{
				size2ComboBox.Left = refrigerantPipeSizeflatButton.Right;
				size1ComboBox.Left = size2ComboBox.Right;
				size3ComboBox.Left = size1ComboBox.Right;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shared MouseDown handler for the title, labels and command buttons.
		/// </summary>
		private void Control_MouseDown(object sender, MouseEventArgs e)
		{
			if (this.ContainsFocus)
			{
				// A press on routeAllButton's drop-down part does not reactivate the main form;
				// every other press does while the bar holds focus.
				if (sender != routeAllButton || !routeAllButton.IsHotDropDownButton())
				{
					ValleLia.Application.MainForm.Activate();
				}
			}
			// A right-click anywhere on these controls closes the bar.
			if (e.Button == MouseButtons.Right)
			{
				Close();
			}
		}

		/// <summary>
		/// Opening the list resets the text to the stored value, so unsent edits are dropped before
		/// a choice is made; the CalculateOpening handlers do the same for the calculator.
		/// </summary>
		private void Size1ComboBox_DropDown(object sender, EventArgs e)
		{
			size1ComboBox.Text = size1Value;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// BeginInvoke posts the activation to the message queue, so it runs after the box has
		/// finished handling the selection.
		/// </summary>
		private void Size1ComboBox_DropDownSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		private void Size1ComboBox_CalculateOpening(object sender, EventArgs e)
		{
			size1ComboBox.Text = size1Value;
			GC.KeepAlive(this);
		}

		private void Size1ComboBox_CalculateSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		/// <summary>
		/// Sends a change only when the box holds a property, its text is not empty and the text
		/// differs from the stored value. Example: stored 25 and typed 32 send command||name|32.
		/// The same logic is repeated for size2 and size3.
		/// </summary>
		private void Size1ComboBox_ValueEditEnd(object sender, EventArgs e)
		{
			if (size1ParameterName != null && !string.IsNullOrEmpty(size1ComboBox.Text))
			{
				if (size1ComboBox.Text != size1Value)
				{
					// The command carries ValueDouble formatted with ToString, not the raw text,
					// so a formatted display such as 32A goes out as its number.
					double value = size1ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(command + "||" + size1ParameterName + "|" + value.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		private void Size2ComboBox_DropDown(object sender, EventArgs e)
		{
			size2ComboBox.Text = size2Value;
			GC.KeepAlive(this);
		}

		private void Size2ComboBox_DropDownSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		private void Size2ComboBox_CalculateOpening(object sender, EventArgs e)
		{
			size2ComboBox.Text = size2Value;
			GC.KeepAlive(this);
		}

		private void Size2ComboBox_CalculateSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		private void Size2ComboBox_ValueEditEnd(object sender, EventArgs e)
		{
			if (size2ParameterName != null && !string.IsNullOrEmpty(size2ComboBox.Text))
			{
				if (size2ComboBox.Text != size2Value)
				{
					double value = size2ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(command + "||" + size2ParameterName + "|" + value.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		private void Size3ComboBox_DropDown(object sender, EventArgs e)
		{
			size3ComboBox.Text = size3Value;
			GC.KeepAlive(this);
		}

		private void Size3ComboBox_DropDownSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		private void Size3ComboBox_CalculateOpening(object sender, EventArgs e)
		{
			size3ComboBox.Text = size3Value;
			GC.KeepAlive(this);
		}

		private void Size3ComboBox_CalculateSelected(object sender, EventArgs e)
		{
			this.BeginInvoke(new InvokeDelegate(MainFormActivate));
		}

		private void Size3ComboBox_ValueEditEnd(object sender, EventArgs e)
		{
			if (size3ParameterName != null && !string.IsNullOrEmpty(size3ComboBox.Text))
			{
				if (size3ComboBox.Text != size3Value)
				{
					double value = size3ComboBox.ValueDouble;
					ValleLia.Application.MainForm.OnCommand(command + "||" + size3ParameterName + "|" + value.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DropDown(object sender, EventArgs e)
		{
			// The refrigerant box is set through Value, not Text, because it is a DropDownList.
			sizeRefrigerantPipeComboBox.Value = refrigerantSizeValue;
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DropDownSelected(object sender, EventArgs e)
		{
			// BeginInvoke needs a window handle, so without one no activation is posted.
			if (this.IsHandleCreated)
			{
				this.BeginInvoke(new InvokeDelegate(MainFormActivate));
			}
		}

		private void sizeRefrigerantPipeComboBox_ValueChanged(object sender, EventArgs e)
		{
			if (refrigerantSizeParameterName != null && !string.IsNullOrEmpty(sizeRefrigerantPipeComboBox.Text))
			{
				// Compares Value, not Text, with the stored value and sends Value unchanged, with
				// no numeric conversion.
				if (sizeRefrigerantPipeComboBox.Value != refrigerantSizeValue)
				{
					ValleLia.Application.MainForm.OnCommand(command + "||" + refrigerantSizeParameterName + "|" + sizeRefrigerantPipeComboBox.Value.ToString());
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The main part of the split button runs the show command directly.
		/// </summary>
		private void ViewportBarSplitButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.ViewportBarShow");
			GC.KeepAlive(this);
		}

		private void ViewportBarSplitButton_DropDownButtonClick(object sender, EventArgs e)
		{
			// The drop-down part opens the viewport context menu, anchored at the button's
			// bottom-left corner.
			ContextMenuStrip menu = ViewportBarMenuPanel.CreateContextMenuStrip(true);
			Rectangle clientRectangle = viewportBarSplitButton.ClientRectangle;
			Point location = new Point(clientRectangle.Left, clientRectangle.Bottom);
			ValleLia.Application.ContextMenu.Show(menu, viewportBarSplitButton, location);
			GC.KeepAlive(this);
		}

		private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Application.MainForm.OnCommand("Cmd.Facility.RefrigerantSizeSetting");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Owner draw for the refrigerant box: list rows show the item text, and the edit part uses
		/// the box's own Text.
		/// </summary>
		private void sizeRefrigerantPipeComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string text = sizeRefrigerantPipeComboBox.Text;
			if (e.Index >= 0 && e.Index < sizeRefrigerantPipeComboBox.Items.Count)
			{
				text = sizeRefrigerantPipeComboBox.Items[e.Index].ToString();
			}
			// エディット部分には先頭の値のみ表示
			if ((e.State & DrawItemState.ComboBoxEdit) != 0)
			{
				// The edit part shows only the text before the first space. Example: "9.52 15.88"
				// is drawn as 9.52, and text without a space is drawn in full.
				string[] strArrays = sizeRefrigerantPipeComboBox.Text.Split(new char[] { ' ' });
				if (strArrays != null && strArrays.Length > 1)
				{
					text = strArrays[0];
				}
			}
			// The background is filled first so that text from the previous draw is cleared.
			ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
			ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, e.ForeColor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Target of the deferred BeginInvoke calls in the selection handlers.
		/// </summary>
		private void MainFormActivate()
		{
			ValleLia.Application.MainForm.Activate();
			GC.KeepAlive(this);
		}
	}
}
