/*
 * A dialog for choosing a property by category and name and handing it back as one parameter
 * string. One of four Initialize overloads stores its name sources in fields and either fills the
 * category list or hides it. Changing the category refills the name choices from those fields.
 * Editing the name turns the OK button on or off. The Paramater property converts between the
 * parameter string and the two boxes, using ExternalProperties or CustomPropertySetting depending
 * on whether the category is an external one. An Initialize call should come before Paramater is
 * set, since the setter looks up and selects category items.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Tools;

using static ValleLia.Application;

namespace ValleLia.Forms
{
    /// <summary>
    /// CustomPropertySelectDialog の概要の説明です。
    /// </summary>
    public class CustomPropertySelectDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private Controls.ValueBox categoryValueBox;
        private Controls.ValueBox nameValueBox;

        /// <summary>
        ///  Required designer components declaration.
        /// </summary>
        private System.ComponentModel.Container? components = null;

        /// <summary>
        ///  Constructor of CustomPropertySelectDialog
        /// </summary>
        public CustomPropertySelectDialog()
        {
            //
            // Required for Windows Form Designer support.
            //
            bool failed = true;
            // If InitializeComponent or the font setup throws, failed stays true and the finally
            // block disposes the half-built form before the exception propagates.
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // InitializeComponent sets FormBorderStyle to None, so this must run after it for
                // the dialog to be resizable.
                FormBorderStyle = FormBorderStyle.Sizable;

                failed = false;
            }
            finally
            {
                if (failed == true)
                {
                    // Calls the base Dispose directly, skipping this class's override, so
                    // components is not disposed on this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure the base form is still disposed even if disposing
                // components throws.
                try
                {
                    if(components != null)
                    {
                        components.Dispose();
                    }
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
        #region "Component Designer generated code
        /// <summary>
        /// Method required for Designer support,
        /// This code can be edited by Code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new(typeof(CustomPropertySelectDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.categoryValueBox = new Controls.ValueBox();
            this.nameValueBox = new Controls.ValueBox();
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
            // categoryValueBox
            // 
            resources.ApplyResources(this.categoryValueBox, "categoryValueBox");
            this.categoryValueBox.Name = "categoryValueBox";
            this.categoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Select;
            this.categoryValueBox.SelectedIndexChanged += new System.EventHandler(this.CategoryValueBox_SelectedIndexChanged);
            // 
            // nameValueBox
            // 
            resources.ApplyResources(this.nameValueBox, "nameValueBox");
            this.nameValueBox.Name = "nameValueBox";
            this.nameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
            this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);
            // 
            // CustomPropertySelectDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.categoryValueBox);
            this.Controls.Add(this.nameValueBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomPropertySelectDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Category プロパティ
        /// </summary>
        public string Category
        {
            get => this.categoryValueBox.Value;
        }

        /// <summary>
        /// Name プロパティ
        /// </summary>
        public string Name
        {
            set
            {
                this.nameValueBox.Value = value;
            }
            get => this.nameValueBox.Value;
        }

        /// <summary>
        /// Paramater property
        /// </summary>
        public string Paramater
        {
            set
            {
                if(value.StartsWith("CustomProperty_"))
                {
                    // The category is selected before the name is assigned, so
                    // CategoryValueBox_SelectedIndexChanged rebuilds the name choices first.
                    this.categoryValueBox.SelectedIndex = 0;
                    this.categoryValueBox.Value = CustomPropertySetting.ToCategoryName(value);
                    this.nameValueBox.Value = CustomPropertySetting.ToPropertyName(value);
                }
                else
                {
                    // Any parameter without the custom prefix is treated as external. If its
                    // category is not among the items, the dialog falls back to the first category
                    // with an empty name.
                    int index = categoryValueBox.IndexOfValue(ExternalProperties.ToCategory(value));
                    if(index >= 0)
                    {
                        categoryValueBox.SelectedIndex = index;
                        nameValueBox.Value = ExternalProperties.ToName(value);
                    }
                    else
                    {
                        categoryValueBox.SelectedIndex = 0;
                        nameValueBox.Value = "";
                    }
                }
            }
            get
            {
                string parameter;
                // The encoder is chosen by category. A category found among the loaded external
                // names is encoded with ExternalProperties. Any other category, including every
                // case where no external names were loaded, is encoded with CustomPropertySetting.
                if(loadedExternalPropertyNames is not null && loadedExternalPropertyNames.ContainsKey(this.categoryValueBox.Value))
                {
                    parameter = ExternalProperties.ToParameter(categoryValueBox.Value, nameValueBox.Value);
                }
                else
                {
                    parameter = CustomPropertySetting.ToParameter(this.categoryValueBox.Value, this.nameValueBox.Value);
                }
                return parameter;
            }
        }

        /// <summary>
        /// These are the name sources read by CategoryValueBox_SelectedIndexChanged. Each
        /// Initialize overload sets only some of them and leaves the others as they were.
        /// </summary>
        Dictionary<string, StringCollection>? customPropertyDictionary;
        StringCollection? propertyNames;
        LoadedExternalPropertyNames? loadedExternalPropertyNames;
        /// <summary>
        /// Method of initialize displaying value
        /// </summary>
        public void Initialize(Dictionary<string, StringCollection> customPropertyDictionary, LoadedExternalPropertyNames? loadedExternalPropertyNames)
        {
            this.customPropertyDictionary = customPropertyDictionary;
            this.loadedExternalPropertyNames = loadedExternalPropertyNames;

            // Custom categories are added first, then external ones, and both get the same
            // "カスタム(...)" label format.
            ValueList values = new();

            if(customPropertyDictionary is not null)
            {
                foreach(string category in customPropertyDictionary.Keys)
                {
                    values.Add(String.Format("カスタム({0})", category), category);
                }
            }

            if(loadedExternalPropertyNames is not null)
            {
                foreach(string category in loadedExternalPropertyNames.Keys)
                {
                    values.Add(String.Format("カスタム({0})", category), category);
                }
            }

            this.categoryValueBox.Items.AddRange(values);

            // Index 0 requires at least one category to have been added from either source.
            this.categoryValueBox.SelectedIndex = 0;

            this.nameValueBox.Value = "";

            // The current size becomes the minimum, and the maximum height equals the current
            // height. As a result, only the width can grow, up to 1280 device-scaled pixels.
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(DpiHelper.ToDevice(1280), Height);
        }

        /// <summary>
        /// Method of initialize displaying value
        /// </summary>
        public void Initialize(LoadedExternalPropertyNames loadedExternalPropertyNames)
        {
            // Unlike the two-source overload, this adds the bare category names with no label.
            this.loadedExternalPropertyNames = loadedExternalPropertyNames;

            if(loadedExternalPropertyNames is not null)
            {
                foreach(string category in loadedExternalPropertyNames.Keys)
                {
                    this.categoryValueBox.Items.Add(category);
                }
            }

            this.categoryValueBox.SelectedIndex = 0;

            this.nameValueBox.Value = "";

            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(DpiHelper.ToDevice(1280), Height);
        }

        /// <summary>
        /// Method of initialize displaying value
        /// </summary>
        public void Initialize(StringCollection customPropertyNames)
        {
            this.propertyNames = customPropertyNames;

            // The form drops the category row by shrinking its height by the box's height and
            // moving the name box up the same amount. For example, with a 24 px box, a 150 px form
            // becomes 126 px and a name box at top 60 moves to 36.
            this.categoryValueBox.Visible = false;

            int dy = this.categoryValueBox.Height;
            this.Height = this.Height - dy;
            int top = this.nameValueBox.Top - this.categoryValueBox.Height;
            this.nameValueBox.Top = top;

            if(customPropertyNames is not null)
            {
                // Only this overload fills the name choices directly. propertyNames is also the
                // last fallback in CategoryValueBox_SelectedIndexChanged.
                this.nameValueBox.Items.AddRange(customPropertyNames);
            }

            this.nameValueBox.Value = "";

            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(DpiHelper.ToDevice(1280), Height);
        }

        /// <summary>
        /// Method of initialize displaying value
        /// </summary>
        public void Initialize(Dictionary<string, StringCollection> customPropertyDictionary)
        {
            this.customPropertyDictionary = customPropertyDictionary;

            // An editable category box lets the user type a category that is not in the
            // dictionary. When no external names are loaded, the Paramater getter encodes such a
            // category with CustomPropertySetting.
            this.categoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;

            if(customPropertyDictionary is not null)
            {
                foreach(string category in customPropertyDictionary.Keys)
                {
                    this.categoryValueBox.Items.Add(category);
                }
            }

            this.categoryValueBox.SelectedIndex = 0;

            this.nameValueBox.Value = "";

            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(DpiHelper.ToDevice(1280), Height);
        }

        private void CategoryValueBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            this.nameValueBox.Items.Clear();
            // Sources are checked in a fixed order: external names, then the custom dictionary,
            // then the flat name list. A category present in both dictionaries therefore shows the
            // external names.
            if(loadedExternalPropertyNames is not null && loadedExternalPropertyNames.ContainsKey(this.categoryValueBox.Value))
            {
                nameValueBox.Items.AddRange(loadedExternalPropertyNames[this.categoryValueBox.Value]);
            }
            else if(customPropertyDictionary is not null && customPropertyDictionary.ContainsKey(this.categoryValueBox.Value))
            {
                this.nameValueBox.Items.AddRange(customPropertyDictionary[this.categoryValueBox.Value]);
            }
            else if(propertyNames is not null)
            {
                this.nameValueBox.Items.AddRange(propertyNames);
            }
        }

        private void NameValueBox_ValueChanged(object? sender, EventArgs e)
        {
            // The flag is 1 for a non-empty name and 0 for a null or empty one. OK is enabled only
            // for a non-empty name, while Cancel stays available.
            byte isEnabled = (byte)(!String.IsNullOrEmpty(this.nameValueBox.Value) ? 1 : 0);
            this.okButton.Enabled = isEnabled != 0;
        }
    }
}
