/*
 * A modal dialog for choosing one connect type name from a drop-down list, which is filled when
 * the dialog is built from the application's GetElRackConnectTypeList. OK and Cancel close it with
 * the matching DialogResult. Callers preset or read the choice through ConnectTypeName.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
    public class PartsConnectingPortCreateElDlg : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private ValueBox comboBoxConnectTypeName;
        private Container components;

        public PartsConnectingPortCreateElDlg()
        {
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont( this );

            //------------------------------------------------------
            this.comboBoxConnectTypeName.Items.Clear();

            ValleLia.Tools.ValueList elRackList = ValleLia.Application.PartAttributeJudgeTable.GetElRackConnectTypeList();
            // If the table returns null, the list stays empty.
            if( elRackList != null )
            {
                this.comboBoxConnectTypeName.Items.AddRange( elRackList.ToArray() );
            }
            //------------------------------------------------------
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && this.components != null )
            {
                ( (IDisposable)this.components ).Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( PartsConnectingPortCreateElDlg ) );
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.comboBoxConnectTypeName = new ValueBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources( this.buttonCancel, "buttonCancel" );
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources( this.buttonOK, "buttonOK" );
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // comboBoxConnectTypeName
            // 
            resources.ApplyResources( this.comboBoxConnectTypeName, "comboBoxConnectTypeName" );
            this.comboBoxConnectTypeName.Name = "comboBoxConnectTypeName";
            this.comboBoxConnectTypeName.Style = ValueBoxStyle.DropDownList;
            // 
            // PartsConnectingPortCreateElDlg
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add( this.comboBoxConnectTypeName );
            this.Controls.Add( this.buttonCancel );
            this.Controls.Add( this.buttonOK );
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsConnectingPortCreateElDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout( false );
        }

        public string ConnectTypeName
        {
            get
            {
                var value = this.comboBoxConnectTypeName.Value;
                return value;
            }
            set
            {
                this.comboBoxConnectTypeName.Value = value;
                // If the assigned name matches no item and the list is not empty, the first item
                // is selected instead. With an empty list the selection stays at -1.
                if( this.comboBoxConnectTypeName.SelectedIndex < 0 && this.comboBoxConnectTypeName.Items.Count > 0 )
                {
                    this.comboBoxConnectTypeName.SelectedIndex = 0;
                }
            }
        }
    }
}
