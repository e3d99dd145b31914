using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Summary description for ChartFormatAddDialog.
    /// </summary>
    public class ChartFormatAddDialog : Form
    {
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private ValleLia.Forms.Controls.ValueBox textBoxFormatName;
        private ValleLia.Forms.Controls.ValueBox upDownCornersDigitNumber;
        private System.Windows.Forms.CheckBox checkBox1;
        private ValleLia.Forms.Controls.ValueBox comboBoxMeasure;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private bool panelCloseEsc;

        private int selectedindex;

        private ValueList items;

        public ChartFormatAddDialog(){
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			//Supports high DPI Fonts size
			DpiHelper.SetupDefaultFont(this);

			panelCloseEsc = false;

			SetMeasure();

              }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            return;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
              System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartFormatAddDialog));
              this.buttonOK = new System.Windows.Forms.Button();
              this.buttonCancel = new System.Windows.Forms.Button();
              this.textBoxFormatName = new ValleLia.Forms.Controls.ValueBox();
              this.upDownCornersDigitNumber = new ValleLia.Forms.Controls.ValueBox();
              this.checkBox1 = new System.Windows.Forms.CheckBox();
              this.comboBoxMeasure = new ValleLia.Forms.Controls.ValueBox();
              this.SuspendLayout();
              // 
              // buttonOK
              // 
              resources.ApplyResources(this.buttonOK, "buttonOK");
              this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
              this.buttonOK.Name = "buttonOK";
              this.buttonOK.UseVisualStyleBackColor = true;
              this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
              // 
              // buttonCancel
              // 
              resources.ApplyResources(this.buttonCancel, "buttonCancel");
              this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
              this.buttonCancel.Name = "buttonCancel";
              this.buttonCancel.UseVisualStyleBackColor = true;
              // 
              // textBoxFormatName
              // 
              resources.ApplyResources(this.textBoxFormatName, "textBoxFormatName");
              this.textBoxFormatName.Name = "textBoxFormatName";
              // 
              // upDownCornersDigitNumber
              // 
              resources.ApplyResources(this.upDownCornersDigitNumber, "upDownCornersDigitNumber");
              this.upDownCornersDigitNumber.Name = "upDownCornersDigitNumber";
              this.upDownCornersDigitNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDown;
              this.upDownCornersDigitNumber.UpDownMaximum = 8;
              this.upDownCornersDigitNumber.ValueType = ValleLia.Forms.Controls.ValueType.INTEGER;
              // 
              // checkBox1
              // 
              resources.ApplyResources(this.checkBox1, "checkBox1");
              this.checkBox1.Name = "checkBox1";
              this.checkBox1.UseVisualStyleBackColor = true;
              // 
              // comboBoxMeasure
              // 
              resources.ApplyResources(this.comboBoxMeasure, "comboBoxMeasure");
              this.comboBoxMeasure.Name = "comboBoxMeasure";
              this.comboBoxMeasure.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
              // 
              // ChartFormatAddDialog
              // 
              resources.ApplyResources(this, "$this");
              this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
              this.CancelButton = this.buttonCancel;
              this.Controls.Add(this.comboBoxMeasure);
              this.Controls.Add(this.checkBox1);
              this.Controls.Add(this.upDownCornersDigitNumber);
              this.Controls.Add(this.textBoxFormatName);
              this.Controls.Add(this.buttonCancel);
              this.Controls.Add(this.buttonOK);
              this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
              this.MaximizeBox = false;
              this.MinimizeBox = false;
              this.Name = "ChartFormatAddDialog";
              this.ShowIcon = false;
              this.ShowInTaskbar = false;
              this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChartFormatAddDialog_FormClosing);
              this.ResumeLayout(false);

          }
        #endregion

        public string FormatName
        {
            get
            { 
                return this.textBoxFormatName.Value;
            }
            set
            {
                this.textBoxFormatName.Value = value;
            }
       }

        public string Format
        {
            get
            { 
                string format = "{0:";
                if (checkBox1.Checked)
                {
                    format += "#,";
                }

                format += "##0";

                if (upDownCornersDigitNumber.ValueInteger > 0)
                {
                    format+= ".";
                    for (int i = 0 ; i < upDownCornersDigitNumber.ValueInteger ; i++)
                    {
                        format += "#";
                    }
                }

                format += "}";
                if (!string.IsNullOrEmpty(this.comboBoxMeasure.Value))
                {
                    format += comboBoxMeasure.Value;
                }
                return format; 
            }
            set
            {
                if (value.StartsWith("{0:"))
                {
                    if (value.IndexOf("#,")>0)
                    {
                        checkBox1.Checked = true;
                    }

                    int i = value.IndexOf(".");
                    if (i > 0)
                    {
                        int j = value.IndexOf("}",i);
                        upDownCornersDigitNumber.ValueInteger = j - i -1 ;
                    }

                    i = value.IndexOf("}");
                    if (i > 0)
                    {
                        string measure = value.Substring(i+1);
                        if (!string.IsNullOrEmpty(measure))
                        {
                            comboBoxMeasure.Value = measure;
                        }
                    }

                 }
            }
       }

        public ValueList Items
        {
            set{ items = value;}
        }

        public int SelectedIndex
        {
            set{selectedindex = value;}
        }

        public void SetMeasure()
        {
            string mm = "mm";
            comboBoxMeasure.Items.Add(mm);
            string m = "m";
            comboBoxMeasure.Items.Add(m);
            string kg = "kg";
            comboBoxMeasure.Items.Add(kg);
            string A = "A";
            comboBoxMeasure.Items.Add(A);
            string phi = "φ";
            comboBoxMeasure.Items.Add(phi);
            string Su = "Su";
            comboBoxMeasure.Items.Add(Su);
            string ko = "個";
            comboBoxMeasure.Items.Add(ko);
            string dai = "台";
            comboBoxMeasure.Items.Add(dai);
            string hon = "本";
            comboBoxMeasure.Items.Add(hon);
            string ge = "ヶ";
            comboBoxMeasure.Items.Add(ge);

        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(this.FormatName))
            {
                ValleLia.Application.MessageBox.ShowError("書式名を指定してください。");
                panelCloseEsc = true;
            }
            else if (this.items != null)
            {
                int index = items.get_IndexOfName(this.FormatName);
                if (index != -1 && (index != this.selectedindex))
                {
                    ValleLia.Application.MessageBox.ShowError("指定した書式名は既に登録されています。\n違う書式名を設定して下さい。");
                    panelCloseEsc = true;
                }

            }
        }

        private void ChartFormatAddDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (panelCloseEsc)
            {
                e.Cancel = true;
            }
            panelCloseEsc = false;
            }
        }


    }
