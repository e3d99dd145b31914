/*
 * Shows a dialog that asks for a new template name and a base template to start from. The
 * constructor fills the base-template drop-down with two system templates followed by the caller's
 * custom templates and preselects one. When OK is clicked, the dialog stays open if the name is
 * empty or matches any listed template. The caller then reads SourceTemplate and NewName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
   public class AggregateTemplateNewFileDialog : Form {
      private Button cancelButton;
      
      private Button okButton;
      
      private ValueBox valueBoxTemplate;
      
      private ValueBox valueBoxBaseTemplate;
      
      private System.ComponentModel.Container components;
      
      /// <summary>
      /// selectedIndex indexes the combined list, where the two system templates come first, so
      /// custom template i sits at index i + 2.
      /// </summary>
      public AggregateTemplateNewFileDialog(List<AggregateTemplate> customTemplates, int selectedIndex) {
         try {
            this.InitializeComponent();
            // The minimum size is the designer size and the maximum keeps the same height, so the
            // user can only widen the dialog, up to DpiHelper.ToDevice(1280).
            Size minimumSize1 = this.Size;
            this.MinimumSize = minimumSize1;
            Size size = new Size((DpiHelper.ToDevice(1280)), this.Height);
            this.MaximumSize = size;
            DpiHelper.SetupDefaultFont(this);
            this.SetComboBox(customTemplates, selectedIndex);
         } catch {
            base.Dispose(true);
            throw;
         }
         
         return;
      }
      
      private void Dispose_Local() {
         System.ComponentModel.Container container = this.components;
         if ((container != null)) {
            container.Dispose();
         }
         System.GC.KeepAlive(this);
         return ;
      }
      
      private void InitializeComponent() {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AggregateTemplateNewFileDialog));
         this.cancelButton = new Button();
         this.okButton = new Button();
         this.valueBoxTemplate = new ValueBox();
         this.valueBoxBaseTemplate = new ValueBox();
         this.SuspendLayout();
         resources.ApplyResources(this.cancelButton, "cancelButton");
         this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.UseVisualStyleBackColor = true;
         resources.ApplyResources(this.okButton, "okButton");
         this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.okButton.Name = "okButton";
         this.okButton.UseVisualStyleBackColor = true;
         this.okButton.Click += new EventHandler(this.okButton_Click);
         resources.ApplyResources(this.valueBoxTemplate, "valueBoxTemplate");
         this.valueBoxTemplate.Name = "valueBoxTemplate";
         resources.ApplyResources(this.valueBoxBaseTemplate, "valueBoxBaseTemplate");
         this.valueBoxBaseTemplate.Name = "valueBoxBaseTemplate";
         this.valueBoxBaseTemplate.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         base.CancelButton = this.cancelButton;
         System.Windows.Forms.Control controlLocal = this.valueBoxBaseTemplate;
         this.Controls.Add(controlLocal);
         controlLocal = this.valueBoxTemplate;
         this.Controls.Add(controlLocal);
         controlLocal = this.cancelButton;
         this.Controls.Add(controlLocal);
         controlLocal = this.okButton;
         this.Controls.Add(controlLocal);
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "AggregateTemplateNewFileDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.ResumeLayout(false);
         return ;
      }
      
      public AggregateTemplate SourceTemplate {
         get {
            ValueBox local_2 = this.valueBoxBaseTemplate;
            // The chosen item is cast back to AggregateTemplate, which holds because SetComboBox
            // adds only AggregateTemplate items.
            AggregateTemplate result = ((AggregateTemplate)((object)(local_2.Items)[local_2.SelectedIndex]));
            System.GC.KeepAlive(this);
            return result;
         }
      }
      
      public string NewName {
         get {
            string result = this.valueBoxTemplate.Text;
            System.GC.KeepAlive(this);
            return result;
         }
      }
      
      private void SetComboBox(List<AggregateTemplate> customTemplates, int selectedIndex) {
         this.valueBoxBaseTemplate.Items.Clear();
         (this.valueBoxBaseTemplate.Items).Add(AggregateTemplate.GetSystemTemplate1());
         (this.valueBoxBaseTemplate.Items).Add(AggregateTemplate.GetSystemTemplate2());
         foreach (var customTemplate in customTemplates) {
            (this.valueBoxBaseTemplate.Items).Add(customTemplate);
         }
         this.valueBoxBaseTemplate.SelectedIndex = selectedIndex;
         System.GC.KeepAlive(this);
         return ;
      }
      
      /// <summary>
      /// okButton's DialogResult is OK, so the dialog closes after this handler unless a check
      /// resets DialogResult to None.
      /// </summary>
      private void okButton_Click(object sender, EventArgs e) {
         if ((string.IsNullOrEmpty(this.valueBoxTemplate.Text))) {
            this.DialogResult = System.Windows.Forms.DialogResult.None;
            ValleLia.Application.MessageBox.ShowError("テンプレート名を入力してください。");
            System.GC.KeepAlive(this);
            return ;
         }
         else {
            // The name is compared with each item's ToString using ordinal, case-sensitive
            // equality, so "abc" and "ABC" do not count as duplicates.
            foreach (var item in (this.valueBoxBaseTemplate.Items)) {
               ValueBox local_2 = this.valueBoxTemplate;
               if ((((item.ToString()) == (local_2.Text)))) {
                  this.DialogResult = System.Windows.Forms.DialogResult.None;
                  ValleLia.Application.MessageBox.ShowError("すでに、このテンプレート名は使用されています。");
                  System.GC.KeepAlive(this);
                  return ;
               }
            }
            System.GC.KeepAlive(this);
         }
         return ;
      }
      
      protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
         if (disposing) {
            // The finally block makes sure the base form is disposed even if disposing the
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
