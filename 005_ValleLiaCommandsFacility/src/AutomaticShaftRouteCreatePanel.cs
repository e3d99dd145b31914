/*
 * A UserControl that keeps a settings object and a list of selected indexes into its FlowItemList,
 * and shows that selection in an owner-drawn value box. Opening the value box shows a flow
 * dropdown; each SelectionChanged from it replaces the list, updates the create button and raises
 * SelectFlowChanged. The create button is enabled only while at least one flow is selected, and it
 * raises ShaftCreateButtonClick. The option button opens a dropdown that is filled from two
 * document settings and writes them back when it closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility {
    
    public partial class AutomaticShaftRouteCreatePanel : UserControl, ICommandChildPanel {
        /// <summary>
        /// succeeded becomes true only after the last step, so if any earlier step throws, the
        /// finally block disposes the base control before the exception leaves the constructor.
        /// </summary>
        public AutomaticShaftRouteCreatePanel(ValleLia.Databases.Document document) {
			bool succeeded = false;
			try {
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "開始";
				this.document = document;
				this.automaticShaftRouteCreateSetting = new ValleLia.Tools.AutomaticShaftRouteCreateSetting();
				this.selectedFlowIndexs = new List<int>();
				succeeded = true;
			}
			finally {
                if (!succeeded) {
                    base.Dispose(true);
                }
            }
		}

		/// <summary>
		/// The component container is disposed first, and base disposal sits in a finally so it
		/// still runs if that throws; the finalizer path (disposing false) leaves the managed
		/// container alone.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					this.DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}

		private void DisposeComponents() {
			System.ComponentModel.Container container = this.components;
			if (container != null) {
				((System.IDisposable)container).Dispose();
			}
		}

		public event System.EventHandler ShaftCreateButtonClick;
		
		protected void RaiseShaftCreateButtonClick(object sender, System.EventArgs e) {
			// The delegate is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot leave a null to invoke.
			EventHandler eventHandler = this.ShaftCreateButtonClick;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		public event System.EventHandler SelectFlowChanged;
		
		protected void RaiseSelectFlowChanged(object sender, System.EventArgs e) {
			EventHandler eventHandler = this.SelectFlowChanged;
			if (eventHandler != null) {
				eventHandler(sender, e);
			}
		}

		public List<int> SelectedFlowIndexs {
			get {
				return this.selectedFlowIndexs;
			}
			// A non-null value is filtered against the current FlowItemList; with 3 flow items,
			// {2, 5, -1, 0} becomes {2, 0}, with duplicates and order kept. A null value selects
			// every flow instead, giving {0, 1, 2}. The button state, repaint and
			// SelectFlowChanged then follow whether or not anything changed.
			set {
				this.isSkipEvent = true;
				if (value != null) {
					this.selectedFlowIndexs.Clear();
					foreach (int index in new List<int>(value)) {
						if (index >= 0 && index < this.AutomaticShaftRouteCreateSetting.FlowItemList.Count) {
							this.selectedFlowIndexs.Add(index);
						}
					}
				}
				else {
					this.selectedFlowIndexs.Clear();
					int index = 0;
					while (index < this.AutomaticShaftRouteCreateSetting.FlowItemList.Count) {
						this.selectedFlowIndexs.Add(index);
						index++;
					}
				}
				this.isSkipEvent = false;
				this.UpdateControlEnabled();
				this.flowSelectValueBox.Invalidate();
				this.RaiseSelectFlowChanged(this, null);
			}
		}

		public AutomaticShaftRouteCreateSetting AutomaticShaftRouteCreateSetting {
	        get {
				return this.automaticShaftRouteCreateSetting;
			}
			// The incoming setting is copied into the held instance rather than replacing the
			// reference. Selected indexes past the new list end are then removed; with 2 items,
			// {0, 3, 1, 4} becomes {0, 1}. Unlike SelectedFlowIndexs, this setter neither updates
			// the create button nor raises SelectFlowChanged.
			set {
				this.automaticShaftRouteCreateSetting.Copy(value);
				int position = 0;
				// Indexes past the end of the new FlowItemList are removed; position is decremented
				// after RemoveAt so the element shifted into that slot is checked next.
				while (position < this.selectedFlowIndexs.Count) {
					AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting = this.automaticShaftRouteCreateSetting;
					if (this.selectedFlowIndexs[position] >= automaticShaftRouteCreateSetting.FlowItemList.Count) {
						this.selectedFlowIndexs.RemoveAt(position);
						position--;
					}
					position++;
				}
				this.flowSelectValueBox.Invalidate();
			}
		}

		public virtual void AcquireParameters() {
		}

		public virtual void UpdateParameters() {
		}

        void UpdateControlEnabled() {
			this.shaftCreateButton.Enabled = this.selectedFlowIndexs.Count != 0;
		}

        void ShaftCreateButton_ButtonClick(object sender, EventArgs e) {
			this.RaiseShaftCreateButtonClick(this, null);
		}

		/// <summary>
		/// The dropdown is positioned from the option button's bounds converted to screen
		/// coordinates. Its two values come from document settings, defaulting to true and an empty
		/// ID when those keys are absent.
		/// </summary>
		void ShaftCreateOptionButton_ButtonClick(object sender, EventArgs e) {
			Rectangle bounds = this.shaftCreateOptionButton.Bounds;
			this.document.GetCustomPropertySettings(false, 0u);
			AutomaticShaftRouteCreateOptionDropDown automaticShaftRouteCreateOptionDropDown = new AutomaticShaftRouteCreateOptionDropDown(this.document);
			string text = "Cmd.AutomaticShaftRouteCreate.IsUseAutomaticCustomProperty";
			automaticShaftRouteCreateOptionDropDown.IsUseAutomaticCustomProperty = this.document.Settings.GetBoolean(text, true);
			string defaultID = "";
			string customPropertyKey = "Cmd.AutomaticShaftRouteCreate.ManualCustomPropertyID";
			automaticShaftRouteCreateOptionDropDown.ManualCustomPropertyID = this.document.Settings.GetString(customPropertyKey, defaultID);
			automaticShaftRouteCreateOptionDropDown.Closed += this.ShaftCreateOptionButton_DropDownClosed;
			Rectangle rectangle = base.RectangleToScreen(bounds);
			automaticShaftRouteCreateOptionDropDown.CalcBounds(rectangle);
			automaticShaftRouteCreateOptionDropDown.Show(this);
		}

        /// <summary>
        /// Both dropdown values are written back to the document settings on every close, whether
        /// or not the user changed them.
        /// </summary>
        void ShaftCreateOptionButton_DropDownClosed(object sender, EventArgs e) {
			AutomaticShaftRouteCreateOptionDropDown automaticShaftRouteCreateOptionDropDown = (AutomaticShaftRouteCreateOptionDropDown)sender;
			string text = "Cmd.AutomaticShaftRouteCreate.IsUseAutomaticCustomProperty";
			this.document.Settings.set_Boolean(text, automaticShaftRouteCreateOptionDropDown.IsUseAutomaticCustomProperty);
			string customPropertyKey = "Cmd.AutomaticShaftRouteCreate.ManualCustomPropertyID";
			this.document.Settings.set_String(customPropertyKey, automaticShaftRouteCreateOptionDropDown.ManualCustomPropertyID);
		}

        /// <summary>
        /// The box bounds are widened to fit the dropdown: moved left by a DPI-scaled 6 and widened
        /// by 6 plus 16. At a scale factor of 1, X 10 and width 100 become X 4 and width 122.
        /// </summary>
        void FlowSelectValueBox_DropDown(object sender, EventArgs e) {
			Rectangle boxBounds = this.flowSelectValueBox.BoxBounds;
			int margin = DpiHelper.ToDevice(6);
			boxBounds.X -= margin;
			boxBounds.Width += margin;
			boxBounds.Width += DpiHelper.ToDevice(16);
			AutomaticShaftRouteCreateFlowDropDown automaticShaftRouteCreateFlowDropDown = new AutomaticShaftRouteCreateFlowDropDown(this.document, this.automaticShaftRouteCreateSetting);
			// The dropdown receives this panel's current list and setting object; its later
			// selection changes return through FlowSelectValueBox_SelectFlowChanged.
			automaticShaftRouteCreateFlowDropDown.SelectedFlowIndexs = this.selectedFlowIndexs;
			Rectangle rectangle = this.flowSelectValueBox.RectangleToScreen(boxBounds);
			automaticShaftRouteCreateFlowDropDown.CalcBounds(rectangle);
			automaticShaftRouteCreateFlowDropDown.SelectionChanged += this.FlowSelectValueBox_SelectFlowChanged;
			automaticShaftRouteCreateFlowDropDown.Show(this);
		}

        void FlowSelectValueBox_DrawItem(object sender, DrawItemEventArgs e) {
			// With zero or several selections, a summary label is drawn: "なし" when empty,
			// "すべての竪系統" when the count equals the FlowItemList count, and "複数の竪系統" otherwise.
			if (this.selectedFlowIndexs.Count != 1) {
				string label;
				if (this.selectedFlowIndexs.Count == 0) {
					label = "なし";
				}
				else {
					AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting = this.automaticShaftRouteCreateSetting;
					if (this.selectedFlowIndexs.Count == automaticShaftRouteCreateSetting.FlowItemList.Count) {
						label = "すべての竪系統";
					}
					else {
						label = "複数の竪系統";
					}
				}
				Color backColor = e.BackColor;
				Color foreColor = e.ForeColor;
				Rectangle bounds = e.Bounds;
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label, e.Font, bounds, foreColor, backColor);
			}
			else {
				// A single selected index is range-checked here, because the list taken from the
				// flow dropdown is not filtered the way the SelectedFlowIndexs setter filters.
				int flowIndex = this.selectedFlowIndexs[0];
				if (flowIndex < 0 || flowIndex >= this.automaticShaftRouteCreateSetting.FlowItemList.Count) {
					Color backColor2 = e.BackColor;
					Color foreColor2 = e.ForeColor;
					Rectangle bounds2 = e.Bounds;
					string text = "不明な竪系統";
					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds2, foreColor2, backColor2);
				}
				else {
					// A valid single flow is drawn with its RGB color swatch and the text "name
					// [layer]", falling back to "不明なレイヤー" when FindLayer returns null.
					AutomaticShaftRouteCreateFlowAttribute flowAttribute = this.automaticShaftRouteCreateSetting.FlowItemList[flowIndex].FlowAttribute;
					string layerName = "不明なレイヤー";
					ValleLia.Drawing.Layer layer = this.document.Layers.FindLayer(flowAttribute.LayerID);
					if (layer != null) {
						layerName = layer.Name;
					}
					Color backColor3 = e.BackColor;
					Color foreColor3 = e.ForeColor;
					Rectangle bounds3 = e.Bounds;
					Color rgbcolor = AutomaticShaftRouteCreateUtils.GetRGBColor(this.document, this.document.Database.Colors, flowAttribute);
					string closeBracket = "]";
					string openBracket = " [";
					string name = flowAttribute.Name;
					ValleLia.Forms.ControlPaint.DrawRGBColorItem(e.Graphics, (uint)rgbcolor.ToArgb(), name + openBracket + layerName + closeBracket, e.Font, bounds3, foreColor3, backColor3);
				}
			}
		}

		void FlowSelectValueBox_MeasureItem(object sender, MeasureItemEventArgs e) {
		}

		void FlowSelectValueBox_NextItem(object sender, System.EventArgs e) {
		}

		void FlowSelectValueBox_PrevItem(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// The dropdown's SelectedFlowIndexs becomes the panel's selection as it stands, without
		/// the range filtering done by the SelectedFlowIndexs setter. The button state, repaint and
		/// SelectFlowChanged then follow, as they do in that setter.
		/// </summary>
		void FlowSelectValueBox_SelectFlowChanged(object sender, System.EventArgs e) {
			AutomaticShaftRouteCreateFlowDropDown automaticShaftRouteCreateFlowDropDown = (AutomaticShaftRouteCreateFlowDropDown)sender;
			this.selectedFlowIndexs = automaticShaftRouteCreateFlowDropDown.SelectedFlowIndexs;
			this.UpdateControlEnabled();
			this.flowSelectValueBox.Invalidate();
			this.RaiseSelectFlowChanged(this, null);
		}

		private ValleLia.Databases.Document document;
		private bool isSkipEvent;
		private AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting;
		private List<int> selectedFlowIndexs;
    }
}
