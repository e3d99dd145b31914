/*
 * Holds the order settings for bulk marker placement: six mutually set radio buttons pick a
 * BasePositionType, a two-item dropdown picks horizontal or vertical, and a read-only box with a
 * button carries a property value and name. AcquireParameters and UpdateParameters move this state
 * to and from the application Parameters store under fixed keys. An instance linked to another
 * through InitContextPanel forwards its UI changes to that panel. An unlinked instance raises
 * OrderChanged instead.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RadioButton = ValleLia.Forms.Controls.RadioButton;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// MarkerBulkPlacementCmd　順序パネル用コントロール
	/// </summary>
	public class MarkerBulkPlacementOrderPanel : UserControl, ICommandChildPanel
	{
		private RadioButton radioButtonSelect;
		private ValueBox valueBoxDirection;
		private RadioButton radioButtonRightBottom;
		private RadioButton radioButtonLeftBottom;
		private RadioButton radioButtonRightTop;
		private RadioButton radioButtonLeftTop;
		private FlatButton propertyButton;
		private RadioButton radioButtonProperty;
		private ValueBox valueBoxProperty;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Linked panel set by InitContextPanel; while non-null, the UI handlers push changes into
		/// it instead of raising OrderChanged on this panel.
		/// </summary>
		public MarkerBulkPlacementOrderPanel contextRibbon;

		#region event
		/// <summary>
		/// Raised by the radio buttons and the direction box only when contextRibbon is null.
		/// </summary>
		public event EventHandler OrderChanged;
		protected void raise_OrderChanged(object value0, EventArgs value1) {
			if (OrderChanged!=null){
				OrderChanged(value0, value1);
			}
		}
		/// <summary>
		/// Raised by the property button after radioButtonProperty has been checked, so handlers
		/// already see BasePosition as Property.
		/// </summary>
		public event EventHandler PropertyButtonClicked;
		protected void raise_PropertyButtonClicked(object value0, EventArgs value1) {
			if (PropertyButtonClicked!=null){
				PropertyButtonClicked(value0, value1);
			}
		}
		#endregion event

		public MarkerBulkPlacementOrderPanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "順序";
			// Must follow InitializeComponent because it fills valueBoxDirection, giving index 0
			// horizontal and index 1 vertical.
			InitMarkerBulkPlacementOrderPanel();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerBulkPlacementOrderPanel));
			this.radioButtonSelect = new RadioButton();
			this.valueBoxDirection = new ValueBox();
			this.radioButtonRightBottom = new RadioButton();
			this.radioButtonLeftBottom = new RadioButton();
			this.radioButtonRightTop = new RadioButton();
			this.radioButtonLeftTop = new RadioButton();
			this.propertyButton = new FlatButton();
			this.radioButtonProperty = new RadioButton();
			this.valueBoxProperty = new ValueBox();
			this.SuspendLayout();
			// 
			// radioButtonSelect
			// 
			resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
			this.radioButtonSelect.Name = "radioButtonSelect";
			this.radioButtonSelect.TabStop = true;
			this.radioButtonSelect.UseVisualStyleBackColor = true;
			this.radioButtonSelect.CheckedChanged += new EventHandler(this.RadioButtonSelect_CheckedChanged);
			// 
			// valueBoxDirection
			// 
			resources.ApplyResources(this.valueBoxDirection, "valueBoxDirection");
			this.valueBoxDirection.ItemHeight = 20;
			this.valueBoxDirection.Name = "valueBoxDirection";
			this.valueBoxDirection.Style = ValueBoxStyle.DropDownList;
			this.valueBoxDirection.SelectedIndexChanged += new EventHandler(this.ValueBoxDirection_SelectedIndexChanged);
			// 
			// radioButtonRightBottom
			// 
			resources.ApplyResources(this.radioButtonRightBottom, "radioButtonRightBottom");
			this.radioButtonRightBottom.Name = "radioButtonRightBottom";
			this.radioButtonRightBottom.TabStop = true;
			this.radioButtonRightBottom.UseVisualStyleBackColor = true;
			this.radioButtonRightBottom.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonLeftBottom
			// 
			resources.ApplyResources(this.radioButtonLeftBottom, "radioButtonLeftBottom");
			this.radioButtonLeftBottom.Name = "radioButtonLeftBottom";
			this.radioButtonLeftBottom.TabStop = true;
			this.radioButtonLeftBottom.UseVisualStyleBackColor = true;
			this.radioButtonLeftBottom.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonRightTop
			// 
			resources.ApplyResources(this.radioButtonRightTop, "radioButtonRightTop");
			this.radioButtonRightTop.Name = "radioButtonRightTop";
			this.radioButtonRightTop.TabStop = true;
			this.radioButtonRightTop.UseVisualStyleBackColor = true;
			this.radioButtonRightTop.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonLeftTop
			// 
			resources.ApplyResources(this.radioButtonLeftTop, "radioButtonLeftTop");
			this.radioButtonLeftTop.Name = "radioButtonLeftTop";
			this.radioButtonLeftTop.TabStop = true;
			this.radioButtonLeftTop.UseVisualStyleBackColor = true;
			this.radioButtonLeftTop.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			// 
			// propertyButton
			// 
			resources.ApplyResources(this.propertyButton, "propertyButton");
			this.propertyButton.ButtonImageKey = "Cmd.Drawing.MarkerBulkPlacement.Property";
			this.propertyButton.FlatStyle = false;
			this.propertyButton.Name = "propertyButton";
			this.propertyButton.ShowImage = true;
			this.propertyButton.ShowText = false;
			this.propertyButton.ButtonClick += new EventHandler(this.PropertyButton_ButtonClick);
			// 
			// radioButtonProperty
			// 
			resources.ApplyResources(this.radioButtonProperty, "radioButtonProperty");
			this.radioButtonProperty.Name = "radioButtonProperty";
			this.radioButtonProperty.TabStop = true;
			this.radioButtonProperty.UseVisualStyleBackColor = true;
			this.radioButtonProperty.CheckedChanged += new EventHandler(this.RadioButtonSelect_CheckedChanged);
			// 
			// valueBoxProperty
			// 
			resources.ApplyResources(this.valueBoxProperty, "valueBoxProperty");
			this.valueBoxProperty.ItemHeight = 20;
			this.valueBoxProperty.Name = "valueBoxProperty";
			this.valueBoxProperty.ReadOnly = true;
			// 
			// MarkerBulkPlacementOrderPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.valueBoxProperty);
			this.Controls.Add(this.propertyButton);
			this.Controls.Add(this.radioButtonProperty);
			this.Controls.Add(this.radioButtonSelect);
			this.Controls.Add(this.valueBoxDirection);
			this.Controls.Add(this.radioButtonRightBottom);
			this.Controls.Add(this.radioButtonLeftBottom);
			this.Controls.Add(this.radioButtonRightTop);
			this.Controls.Add(this.radioButtonLeftTop);
			this.Name = "MarkerBulkPlacementOrderPanel";
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// 算出基準位置設定
		/// </summary>
		public enum BasePositionType
		{
			/// <summary>
			/// Member order must match the list built in the BasePosition setter, which checks the
			/// button at index (int)value; reordering either would check the wrong button.
			/// </summary>
			LeftTop,		// 左上
			RightTop,   // 右上
			LeftBottom, // 左下
			RightBottom, // 右下
			Select,	    // 選択
			Property,	//属性
		}
		/// <summary>
		/// 算出基準位置
		/// </summary>
		public  BasePositionType BasePosition{
			get
			{
				// The first checked button wins in LeftTop to Select order; if none of those five
				// is checked, Property is returned even when radioButtonProperty is unchecked.
				if		(radioButtonLeftTop.Checked)	return	BasePositionType.LeftTop;
				else if	(radioButtonRightTop.Checked)	return	BasePositionType.RightTop;
				else if	(radioButtonLeftBottom.Checked) return	BasePositionType.LeftBottom;
				else if	(radioButtonRightBottom.Checked) return  BasePositionType.RightBottom;
				else if	(radioButtonSelect.Checked)	return	BasePositionType.Select;
				else return BasePositionType.Property;
			}
			set
			{
				List<RadioButton> radioButtons = new List<RadioButton>();
				radioButtons.Add(this.radioButtonLeftTop);
				radioButtons.Add(this.radioButtonRightTop);
				radioButtons.Add(this.radioButtonLeftBottom);
				radioButtons.Add(this.radioButtonRightBottom);
				radioButtons.Add(this.radioButtonSelect);
				radioButtons.Add(this.radioButtonProperty);

				// Every button is assigned, true only at the matching index; e.g. Select (4)
				// checks radioButtonSelect and clears the other five. An out-of-range value clears
				// all six, which the getter then reports as Property. Each change fires the
				// CheckedChanged handlers, so setting this can raise OrderChanged or update the
				// linked panel.
				for (int caseSwitch = 0; caseSwitch < radioButtons.Count; ++caseSwitch) {
					radioButtons[caseSwitch].Checked = caseSwitch == (int)value;
				}	
			}
		}
	

		/// <summary>
		/// 横方向
		/// </summary>
		public bool Horizontal
		{
			// Any index other than 0, including -1 for no selection, reads as vertical.
			get{ return valueBoxDirection.SelectedIndex == 0;}
			set{ valueBoxDirection.SelectedIndex = value? 0:1;}
		}
	
		/// <summary>
		/// 基準位置選択使用
		/// </summary>
		public bool BasePositionTypeSelectEnabled
		{
			get{ return radioButtonSelect.Enabled;}
			set{ 
				this.radioButtonSelect.Enabled = value; 
				// Disabling Select while it is the current choice moves the choice to LeftTop so a
				// disabled option is never left checked.
				if(!radioButtonSelect.Enabled
					&& BasePosition == BasePositionType.Select ){
					BasePosition = BasePositionType.LeftTop;
				}
			}
		}

		/// <summary>
		/// ボタンに添付の属性
		/// </summary>
		public string PropertyValue
		{
			get{ return valueBoxProperty.Value;}
			set{valueBoxProperty.Value = value;}
		}

		/// <summary>
		/// 属性名称
		/// </summary>
		public string PropertyParameterName
		{
			// The name is kept in the value box's Tag; a Tag that is not a string reads back as
			// null.
			get{ return valueBoxProperty.Tag as string;}
			set{valueBoxProperty.Tag = value;}
		}
		
		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			#region CmdPanel.Architecture.MarkerBulkPlacementOrderPanel
			string kBasePosition = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.BasePosition";
			// Missing keys fall back to LeftTop and, below, to index 0 (horizontal) and empty
			// strings.
			this.BasePosition = Parameters.GetEnum<BasePositionType>(kBasePosition, BasePositionType.LeftTop);
			string kdirection = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.Direction";
			this.valueBoxDirection.SelectedIndex = Parameters.GetInt32(kdirection , 0);
			string kvPropertyValue = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.PropertyValue";
			const string propertyValueDefault = "";
			this.PropertyValue = Parameters.GetString(kvPropertyValue, propertyValueDefault);
			string kvPropertyName = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.PropertyParameterName";
			const string propertyNameDefault = "";
			this.PropertyParameterName = Parameters.GetString(kvPropertyName, propertyNameDefault);
			#endregion CmdPanel.Architecture.MarkerBulkPlacementOrderPanel
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			#region CmdPanel.Architecture.MarkerBulkPlacementOrderPanel
			string kBasePosition = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.BasePosition";
			// These keys must match those in AcquireParameters exactly or the settings will not
			// round-trip; the direction is stored as the raw index.
			Parameters.SetValue<BasePositionType>(kBasePosition, this.BasePosition);
			string kdirection = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.Direction";
			Parameters.set_Int32(kdirection, this.valueBoxDirection.SelectedIndex);
			string kvPropertyValue = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.PropertyValue";
			Parameters.set_String(kvPropertyValue , this.PropertyValue);
			string kvPropertyName = $"CmdPanel.Architecture.MarkerBulkPlacementOrderPanel.PropertyParameterName";
			Parameters.set_String(kvPropertyName , this.PropertyParameterName);

			#endregion CmdPanel.Architecture.MarkerBulkPlacementOrderPanel

		}
		/// <summary>
		/// The values are copied while contextRibbon is still null, so the handlers they fire raise
		/// OrderChanged here rather than writing back into control. The property value and name are
		/// not copied.
		/// </summary>
		public void InitContextPanel(MarkerBulkPlacementOrderPanel control){
			this.BasePosition = control.BasePosition; 
			this.Horizontal = control.Horizontal; 
			this.contextRibbon = control;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitMarkerBulkPlacementOrderPanel()
		{
			string s1 = "横方向";
			this.valueBoxDirection.Items.Add(s1);

			string s2 = "縦方向";
			this.valueBoxDirection.Items.Add(s2);
		}
	
		#region UI_event
		private void RadioButtonSelect_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				// Shared by the Select and Property buttons; only the Select state is pushed to
				// the linked panel.
				contextRibbon.radioButtonSelect.Checked = radioButtonSelect.Checked;
			}
			else
			{
				raise_OrderChanged(sender, e);
			}
			// Direction applies only to the four corner positions, so it is disabled while Select
			// or Property is chosen.
			valueBoxDirection.Enabled = !radioButtonSelect.Checked && !radioButtonProperty.Checked;
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				// Goes through the linked panel's BasePosition setter, which fires that panel's
				// handlers; if it has no link of its own, it raises its OrderChanged.
				contextRibbon.BasePosition = this.BasePosition;
			}
			else
			{
				raise_OrderChanged(sender, e);
			}
		}

		private void ValueBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.Horizontal = this.Horizontal;
			}
			else
			{
				raise_OrderChanged(sender, e);
			}
		}
		#endregion UI_event
	
		#region その他
		private void PropertyButton_ButtonClick(object sender, EventArgs e)
		{
			// Checking Property first runs the CheckedChanged handler, which syncs the panel or
			// raises OrderChanged and disables direction, before PropertyButtonClicked is raised.
			radioButtonProperty.Checked = true;
			raise_PropertyButtonClicked(sender, e);
		}
		#endregion その他
	}
}
