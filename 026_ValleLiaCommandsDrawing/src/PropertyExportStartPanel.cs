/*
 * Provides the start panel of a property export command. Three radio buttons pick the aggregation
 * scope, a start button begins the run, and a drop-down option button edits the WithExternal flag.
 * User actions are passed to the owning command through the ButtonStartClick,
 * AggregateType_CheckedChanged and WithExternalClick events, always with this panel as sender and
 * null event args. AcquireParameters restores the scope and flag from stored Parameters, and
 * UpdateParameters writes them back under the same two keys.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
   public class PropertyExportStartPanel : UserControl, ICommandChildPanel
   {
      public enum AggregateTypes
      {
         All,
         CurrentView,
         SelectEntities,
      }
      
      private RadioButton radioButtonAll;
      
      private FlatButton buttonStart;
      
      private RadioButton radioButtonSelectEntities;
      private RadioButton radioButtonCurrentView;
      private FlatButton flatButtonOption;

      private Container components;

      /// <summary>
      /// This flag is not shown on the panel itself. It is changed by AcquireParameters and by the
      /// option drop-down, and read by UpdateParameters and when the drop-down opens.
      /// </summary>
      public bool WithExternal;

      public PropertyExportStartPanel() {
         try {
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            this.Text = "開始";
         } catch {
            base.Dispose(true);
            throw;
         }
         
         return;
      }

      /// <summary>
      /// 使用されているリソースに後処理を実行します。
      /// </summary>
      private void Dispose_Local()
      {
         if (this.components != null) 
         {
            this.components.Dispose();
         }
         System.GC.KeepAlive(this);
         return ;
      }
		
      /// <summary>
      /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
      /// コード エディタで変更しないでください。
      /// </summary>
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyExportStartPanel));
         this.radioButtonCurrentView = new System.Windows.Forms.RadioButton();
         this.radioButtonAll = new System.Windows.Forms.RadioButton();
         this.buttonStart = new FlatButton();
         this.radioButtonSelectEntities = new System.Windows.Forms.RadioButton();
         this.flatButtonOption = new FlatButton();
         this.SuspendLayout();
         resources.ApplyResources(this.radioButtonCurrentView, "radioButtonCurrentView");
         this.radioButtonCurrentView.Name = "radioButtonCurrentView";
         this.radioButtonCurrentView.UseVisualStyleBackColor = true;
         this.radioButtonCurrentView.CheckedChanged += new EventHandler(this.AggregateTypeRadioButton_CheckedChanged);
         this.radioButtonAll.Checked = true;
         resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
         this.radioButtonAll.Name = "radioButtonAll";
         this.radioButtonAll.TabStop = true;
         this.radioButtonAll.UseVisualStyleBackColor = true;
         this.radioButtonAll.CheckedChanged += new EventHandler(this.AggregateTypeRadioButton_CheckedChanged);
         this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
         resources.ApplyResources(this.buttonStart, "buttonStart");
         this.buttonStart.FlatStyle = false;
         this.buttonStart.Name = "buttonStart";
         this.buttonStart.ShowImage = true;
         this.buttonStart.ButtonClick += new EventHandler(this.ButtonStart_Click);
         resources.ApplyResources(this.radioButtonSelectEntities, "radioButtonSelectEntities");
         this.radioButtonSelectEntities.Name = "radioButtonSelectEntities";
         this.radioButtonSelectEntities.UseVisualStyleBackColor = true;
         this.radioButtonSelectEntities.CheckedChanged += new EventHandler(this.AggregateTypeRadioButton_CheckedChanged);
         this.flatButtonOption.DropDownButton = true;
         this.flatButtonOption.FlatStyle = false;
         resources.ApplyResources(this.flatButtonOption, "flatButtonOption");
         this.flatButtonOption.Name = "flatButtonOption";
         this.flatButtonOption.ShowText = false;
         this.flatButtonOption.ButtonClick += new EventHandler(this.FlatButtonOption_ButtonClick);
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         System.Windows.Forms.Control controlLocal = this.flatButtonOption;
         this.Controls.Add(controlLocal);
         controlLocal = this.radioButtonSelectEntities;
         this.Controls.Add(controlLocal);
         controlLocal = this.radioButtonCurrentView;
         this.Controls.Add(controlLocal);
         controlLocal = this.radioButtonAll;
         this.Controls.Add(controlLocal);
         controlLocal = this.buttonStart;
         this.Controls.Add(controlLocal);
         this.Name = "PropertyExportStartPanel";
         this.ResumeLayout(false);
         return ;
      }

      /// <summary>
      /// 集計対象
      /// </summary>
      public PropertyExportStartPanel.AggregateTypes AggregateType {
         // The checks run in order, so SelectEntities is returned whenever neither of the first
         // two buttons is checked, even if no button is checked at all.
         get {
            if (this.radioButtonAll.Checked)
	         {
               System.GC.KeepAlive(this);
               return PropertyExportStartPanel.AggregateTypes.All;
	         }
	         if (this.radioButtonCurrentView.Checked)
	         {
               System.GC.KeepAlive(this);
               return PropertyExportStartPanel.AggregateTypes.CurrentView;
	         }
            return PropertyExportStartPanel.AggregateTypes.SelectEntities;
         }
         set {
            switch (value) {
               case PropertyExportStartPanel.AggregateTypes.All:
                  this.radioButtonAll.Checked = true;
                  break;
               case PropertyExportStartPanel.AggregateTypes.CurrentView:
                  this.radioButtonCurrentView.Checked = true;
                  break;
               // Any value other than All or CurrentView, including an undefined enum value,
               // selects SelectEntities.
               default:
                  this.radioButtonSelectEntities.Checked = true;
                  break;
            }
            System.GC.KeepAlive(this);
            return ;
         }
      }

      /// <summary>
      /// ButtonStartClick
      /// </summary>
      public event System.EventHandler ButtonStartClick;
		
      [System.Runtime.CompilerServices.SpecialNameAttribute()]
      protected void raise_ButtonStartClick(object value0, System.EventArgs value1) {
         System.EventHandler handler;
         // The handler is copied to a local first, so a subscriber removed after the null check
         // cannot make the invoke fail.
         handler = this.ButtonStartClick;
         if ((handler != null))
         {
            handler.Invoke(value0, value1);
         }
         return ;
      }

      /// <summary>
      /// WithExternalClick
      /// </summary>
      public event System.EventHandler WithExternalClick;
		
      [System.Runtime.CompilerServices.SpecialNameAttribute()]
      protected void raise_WithExternalClick(object value0, System.EventArgs value1) {
         System.EventHandler handler;
         handler = this.WithExternalClick;
         if ((handler != null))
         {
            handler.Invoke(value0, value1);
         }
         return ;
      }

      /// <summary>
      /// AggregateTypeCheckedChanged
      /// </summary>
      public event System.EventHandler AggregateType_CheckedChanged;

      [System.Runtime.CompilerServices.SpecialNameAttribute()]
      protected void raise_AggregateType_CheckedChanged(object value0, System.EventArgs value1) {
         System.EventHandler handler;
         handler = this.AggregateType_CheckedChanged;
         if ((handler != null))
         {
            handler.Invoke(value0, value1);
         }
         return ;
      }
      
      /// <summary>
      /// パラメータ復元
      /// </summary>
      public virtual void AcquireParameters() {
         string regKey = "CmdPanel.Drawing.PropertyExportStartPanel.AggregateType";
         // Setting AggregateType checks a radio button, which raises AggregateType_CheckedChanged
         // only if the selection actually changes. Restoring All on a fresh panel raises nothing,
         // because radioButtonAll is checked at design time.
         this.AggregateType = Parameters.GetEnum<PropertyExportStartPanel.AggregateTypes>(regKey, PropertyExportStartPanel.AggregateTypes.All);
         
         regKey = "CmdPanel.Drawing.PropertyExportStartPanel.WithExternal";
         // When the key is not found, the flag defaults to false, which leaves external data out.
         this.WithExternal = Parameters.GetBoolean(regKey, false);
         
         System.GC.KeepAlive(this);
         return ;
      }
      
      /// <summary>
      /// パラメータ保存
      /// </summary>
      public virtual void UpdateParameters() {
         string regKey = "CmdPanel.Drawing.PropertyExportStartPanel.AggregateType";
         // This writes the same keys that AcquireParameters reads, so the next panel restores this
         // state.
         Parameters.SetValue<PropertyExportStartPanel.AggregateTypes>(regKey, this.AggregateType);
         
         bool flagLocal = this.WithExternal;
         regKey = "CmdPanel.Drawing.PropertyExportStartPanel.WithExternal";
         Parameters.set_Boolean(regKey, flagLocal);
         
         System.GC.KeepAlive(this);
         return ;
      }

      /// <summary>
      /// 開始ボタン有効設定
      /// </summary>
      /// <param name="enable"></param>
      public void SetButtonStartEnable([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enable) {
         // The property is only assigned when the value really changes.
         if ((this.buttonStart.Enabled != enable))
         {
            this.buttonStart.Enabled = enable;
         }
         System.GC.KeepAlive(this);
         return ;
      }

      /// <summary>
      /// 集計対象有効設定
      /// </summary>
      /// <param name="enable"></param>
      public void SetAggregateTypeEnable([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enable) {
         if ((this.radioButtonAll.Enabled != enable))
         {
            this.radioButtonAll.Enabled = enable;
         }
         if ((this.radioButtonCurrentView.Enabled != enable))
         {
            this.radioButtonCurrentView.Enabled = enable;
         }
         if ((this.radioButtonSelectEntities.Enabled != enable))
         {
            this.radioButtonSelectEntities.Enabled = enable;
         }
         System.GC.KeepAlive(this);
         return ;
      }
      
      private void ButtonStart_Click(object sender, EventArgs e) {
         // Subscribers receive this panel as sender and null args, so they must read AggregateType
         // or WithExternal instead of the event data.
         this.raise_ButtonStartClick(this, null);
      }

      private void AggregateTypeRadioButton_CheckedChanged(object sender, EventArgs e) {
         RadioButton button = sender as RadioButton;
         if (button != null) {
            // CheckedChanged fires on both the button being cleared and the one being checked, so
            // filtering on Checked raises one event per change of selection.
            if (button.Checked) {
               raise_AggregateType_CheckedChanged(this, null);
            }
         }
      }

      private void FlatButtonOption_ButtonClick(object sender, EventArgs e) {
         // A new drop-down is made on every click and placed next to the option button, using that
         // button's bounds converted to screen coordinates.
         PropertyExportStartPanelDropDown form = new PropertyExportStartPanelDropDown();
         Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.flatButtonOption.Bounds), form.Size);
         form.Bounds = rect;
         form.WithExternal = this.WithExternal;
         form.WithExternalCheckedChanged += new EventHandler(this.PropertyExportStartPanelDropDown_OnWithExternalCheckedChanged);
			// Show(this) opens the drop-down without blocking, with this panel as owner. Its
			// changes come back only through the WithExternalCheckedChanged subscription above.
			form.Show(this);
      }

      private void PropertyExportStartPanelDropDown_OnWithExternalCheckedChanged(object sender, EventArgs e) {
         var dropdown = sender as PropertyExportStartPanelDropDown;
         if (dropdown != null) {
            // The flag is copied back before WithExternalClick is raised, so handlers already see
            // the new value.
            this.WithExternal = dropdown.WithExternal;
            raise_WithExternalClick(this, null);
         }
      }

      protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
         if (disposing) {
            // The finally block makes sure the base control is disposed even if disposing the
            // components throws.
            try {
               this.Dispose_Local();
            } finally {
               base.Dispose(true);
            }
         } else {
            base.Dispose(false);
         }
         return ;
      }
   }
}
