/*
 * A fixed tool window of grouped check boxes and one GUID text box, whose states are exposed as
 * boolean and string properties and saved to or loaded from a SettingsProvider. AcquireParameters
 * reads each value under a key, optionally prefixed, and pushes it into its control, then re-syncs
 * which break controls are enabled. UpdateParameters writes the same keys back in the same order,
 * so the two methods round-trip. Two public fields, UserRGFExcelBook and UserRGFExcelBookPath,
 * travel with the settings but have no control here. The form registers with FormManager when
 * shown, unregisters when closed, and closes on Enter or Escape.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Holds no settings state of its own: each property reads or writes a control, so the checked
    /// states are the stored values. Saving on close is up to the caller, which must call
    /// UpdateParameters.
    /// </summary>
    public class RevitImportSettingsDebugDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ImportManageProperty
        {
            // Like every accessor here, this works straight on the control and has no backing
            // field, so it only works after the constructor has run InitializeComponent.
            get
            {
                return managePropertyCheckBox.Checked;
            }
            set
            {
                managePropertyCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ReplacedArchitectureNotDelete
        {
            get
            {
                return replacedArchitectureNotDeleteCheckBox.Checked;
            }
            set
            {
                replacedArchitectureNotDeleteCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ReplacedFacilityNotDelete
        {
            get
            {
                return replacedFacilityNotDeleteCheckBox.Checked;
            }
            set
            {
                replacedFacilityNotDeleteCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool PolygonMeshNotDivide
        {
            get
            {
                return polygonMeshNotDivideCheckBox.Checked;
            }
            set
            {
                polygonMeshNotDivideCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool HVACZoneNotCombine
        {
            get
            {
                return hvacZoneNotCombineCheckBox.Checked;
            }
            set
            {
                hvacZoneNotCombineCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ReplaceColor
        {
            get
            {
                return replaceColorCheckBox.Checked;
            }
            set
            {
                replaceColorCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool WithinBuiltInCategory
        {
            get
            {
                return withinBuiltInCategoryCheckBox.Checked;
            }
            set
            {
                withinBuiltInCategoryCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool CreateMachineBoundingBox
        {
            get
            {
                return createMachineBoundingBoxCheckBox.Checked;
            }
            set
            {
                createMachineBoundingBoxCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ListupFailedReplaceEntities
        {
            get
            {
                return listupFailedReplaceEntitiesCheckBox.Checked;
            }
            set
            {
                listupFailedReplaceEntitiesCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool AllFamilyMapping
        {
            get
            {
                return allFamilyMappingCheckBox.Checked;
            }
            set
            {
                allFamilyMappingCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ExpandMappingColumns
        {
            get
            {
                return expandMappingColumnsCheckBox.Checked;
            }
            set
            {
                expandMappingColumnsCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ShowTypeMapping
        {
            get
            {
                return showTypeMappingCheckBox.Checked;
            }
            set
            {
                showTypeMappingCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ShowCEQMessage
        {
            get
            {
                return showCEQMessageCheckBox.Checked;
            }
            set
            {
                showCEQMessageCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool Revise225to250
        {
            get
            {
                return revise225to250CheckBox.Checked;
            }
            set
            {
                revise225to250CheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool NotReviseRouteGap
        {
            get
            {
                return notReviseRouteGapCheckBox.Checked;
            }
            set
            {
                notReviseRouteGapCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ReviseCEQAndo
        {
            get
            {
                return reviseCEQAndoCheckBox.Checked;
            }
            set
            {
                reviseCEQAndoCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool ParametricValueNotRead
        {
            get
            {
                return parametricValueNotReadCheckBox.Checked;
            }
            set
            {
                parametricValueNotReadCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool EntityBreak
        {
            get
            {
                // The EntityBreak properties are backed by the guidBreak controls, and their
                // settings keys use the EntityBreak names.
                return guidBreakCheckBox.Checked;
            }
            // Setting Checked to a different value raises CheckedChanged, which runs
            // GuidBreakCheckBox_CheckedChanged and updates the enabled state of the GUID box and
            // the three sub check boxes. Setting the same value raises nothing.
            set
            {
                guidBreakCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool EntityBreakSegregation
        {
            get
            {
                return guidBreakSegregationCheckBox.Checked;
            }
            set
            {
                guidBreakSegregationCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool EntityBreakArchitecture
        {
            get
            {
                return guidBreakArchitectureCheckBox.Checked;
            }
            set
            {
                guidBreakArchitectureCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public bool EntityBreakMEP
        {
            get
            {
                return guidBreakMEPCheckBox.Checked;
            }
            set
            {
                guidBreakMEPCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// String Property accessor
        /// </summary>
        public string EntityBreakGUID
        {
            // Returns the GUID box text even while the box is disabled, so a GUID typed earlier is
            // kept and saved after the master check box is cleared.
            get
            {
                return guidBreakTextBox.Text;
            }
            set
            {
                guidBreakTextBox.Text = value;
            }
        }

        /// <summary>
        /// Boolean Property accessor
        /// </summary>
        public Boolean MachineSingleView
        {
            // Declared as Boolean, which is the same type as bool, so it behaves like the other
            // flags.
            get
            {
                return machineSingleViewCheckBox.Checked;
            }
            set
            {
                machineSingleViewCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Controls created by InitializeComponent. groupBox2 holds the break controls, groupBox3
        /// the basic options and groupBox1 the equipment options.
        /// </summary>
        private System.Windows.Forms.CheckBox replacedArchitectureNotDeleteCheckBox;
        private System.Windows.Forms.CheckBox polygonMeshNotDivideCheckBox;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox withinBuiltInCategoryCheckBox;
        private System.Windows.Forms.CheckBox managePropertyCheckBox;
        private System.Windows.Forms.CheckBox replaceColorCheckBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox listupFailedReplaceEntitiesCheckBox;
        private System.Windows.Forms.CheckBox createMachineBoundingBoxCheckBox;
        private System.Windows.Forms.CheckBox replacedFacilityNotDeleteCheckBox;
        private System.Windows.Forms.CheckBox showCEQMessageCheckBox;
        private System.Windows.Forms.CheckBox allFamilyMappingCheckBox;
        private System.Windows.Forms.CheckBox expandMappingColumnsCheckBox;
        private System.Windows.Forms.CheckBox reviseCEQAndoCheckBox;
        private System.Windows.Forms.CheckBox revise225to250CheckBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox guidBreakCheckBox;
        private System.Windows.Forms.CheckBox guidBreakMEPCheckBox;
        private System.Windows.Forms.CheckBox guidBreakArchitectureCheckBox;
        private System.Windows.Forms.CheckBox guidBreakSegregationCheckBox;
        /// <summary>
        /// A project text box with a headline; InitializeComponent gives it the title "GUID" and
        /// starts it disabled until the break check box is checked.
        /// </summary>
        private ValleLia.Forms.Controls.TextBoxWithHeadline guidBreakTextBox;
        private System.Windows.Forms.CheckBox hvacZoneNotCombineCheckBox;
        private System.Windows.Forms.CheckBox parametricValueNotReadCheckBox;
        private System.Windows.Forms.CheckBox showTypeMappingCheckBox;
        private System.Windows.Forms.CheckBox notReviseRouteGapCheckBox;
        private System.Windows.Forms.CheckBox machineSingleViewCheckBox;
        
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;
        
        /// <summary>
        /// Every property depends on the controls built here. Reading or writing one before
        /// InitializeComponent has run would dereference a null field.
        /// </summary>
        public RevitImportSettingsDebugDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Standard dispose pattern. InitializeComponent does not assign components, so it
            // stays null and the check skips its Dispose.
            if (disposing)
            {
                // The finally block makes sure the base form is disposed even if disposing
                // components throws.
                try
                {
                    if (components != null)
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


        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.replacedArchitectureNotDeleteCheckBox = new System.Windows.Forms.CheckBox();
            this.polygonMeshNotDivideCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.hvacZoneNotCombineCheckBox = new System.Windows.Forms.CheckBox();
            this.withinBuiltInCategoryCheckBox = new System.Windows.Forms.CheckBox();
            this.managePropertyCheckBox = new System.Windows.Forms.CheckBox();
            this.replaceColorCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.notReviseRouteGapCheckBox = new System.Windows.Forms.CheckBox();
            this.machineSingleViewCheckBox = new System.Windows.Forms.CheckBox();
            this.showTypeMappingCheckBox = new System.Windows.Forms.CheckBox();
            this.parametricValueNotReadCheckBox = new System.Windows.Forms.CheckBox();
            this.reviseCEQAndoCheckBox = new System.Windows.Forms.CheckBox();
            this.revise225to250CheckBox = new System.Windows.Forms.CheckBox();
            this.expandMappingColumnsCheckBox = new System.Windows.Forms.CheckBox();
            this.allFamilyMappingCheckBox = new System.Windows.Forms.CheckBox();
            this.showCEQMessageCheckBox = new System.Windows.Forms.CheckBox();
            this.listupFailedReplaceEntitiesCheckBox = new System.Windows.Forms.CheckBox();
            this.createMachineBoundingBoxCheckBox = new System.Windows.Forms.CheckBox();
            this.replacedFacilityNotDeleteCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.guidBreakTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.guidBreakMEPCheckBox = new System.Windows.Forms.CheckBox();
            this.guidBreakArchitectureCheckBox = new System.Windows.Forms.CheckBox();
            this.guidBreakSegregationCheckBox = new System.Windows.Forms.CheckBox();
            this.guidBreakCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // replacedArchitectureNotDeleteCheckBox
            // 
            this.replacedArchitectureNotDeleteCheckBox.AutoSize = true;
            this.replacedArchitectureNotDeleteCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.replacedArchitectureNotDeleteCheckBox.Location = new System.Drawing.Point(18, 108);
            this.replacedArchitectureNotDeleteCheckBox.Name = "replacedArchitectureNotDeleteCheckBox";
            this.replacedArchitectureNotDeleteCheckBox.Size = new System.Drawing.Size(148, 16);
            this.replacedArchitectureNotDeleteCheckBox.TabIndex = 5;
            this.replacedArchitectureNotDeleteCheckBox.Text = "躯体の元形状を読み込む";
            this.replacedArchitectureNotDeleteCheckBox.UseVisualStyleBackColor = true;
            // 
            // polygonMeshNotDivideCheckBox
            // 
            this.polygonMeshNotDivideCheckBox.AutoSize = true;
            this.polygonMeshNotDivideCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.polygonMeshNotDivideCheckBox.Location = new System.Drawing.Point(18, 86);
            this.polygonMeshNotDivideCheckBox.Name = "polygonMeshNotDivideCheckBox";
            this.polygonMeshNotDivideCheckBox.Size = new System.Drawing.Size(182, 16);
            this.polygonMeshNotDivideCheckBox.TabIndex = 4;
            this.polygonMeshNotDivideCheckBox.Text = "ポリメッシュを1000面で分割しない";
            this.polygonMeshNotDivideCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.hvacZoneNotCombineCheckBox);
            this.groupBox3.Controls.Add(this.replacedArchitectureNotDeleteCheckBox);
            this.groupBox3.Controls.Add(this.withinBuiltInCategoryCheckBox);
            this.groupBox3.Controls.Add(this.polygonMeshNotDivideCheckBox);
            this.groupBox3.Controls.Add(this.managePropertyCheckBox);
            this.groupBox3.Controls.Add(this.replaceColorCheckBox);
            this.groupBox3.Location = new System.Drawing.Point(12, 152);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(290, 154);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "基本";
            // 
            // hvacZoneNotCombineCheckBox
            // 
            this.hvacZoneNotCombineCheckBox.AutoSize = true;
            this.hvacZoneNotCombineCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.hvacZoneNotCombineCheckBox.Location = new System.Drawing.Point(18, 130);
            this.hvacZoneNotCombineCheckBox.Name = "hvacZoneNotCombineCheckBox";
            this.hvacZoneNotCombineCheckBox.Size = new System.Drawing.Size(181, 16);
            this.hvacZoneNotCombineCheckBox.TabIndex = 6;
            this.hvacZoneNotCombineCheckBox.Text = "HVACゾーンの形状を結合しない";
            this.hvacZoneNotCombineCheckBox.UseVisualStyleBackColor = true;
            // 
            // withinBuiltInCategoryCheckBox
            // 
            this.withinBuiltInCategoryCheckBox.AutoSize = true;
            this.withinBuiltInCategoryCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.withinBuiltInCategoryCheckBox.Location = new System.Drawing.Point(18, 64);
            this.withinBuiltInCategoryCheckBox.Name = "withinBuiltInCategoryCheckBox";
            this.withinBuiltInCategoryCheckBox.Size = new System.Drawing.Size(202, 16);
            this.withinBuiltInCategoryCheckBox.TabIndex = 3;
            this.withinBuiltInCategoryCheckBox.Text = "レイヤー名にBuiltInCategoryを付ける";
            this.withinBuiltInCategoryCheckBox.UseVisualStyleBackColor = true;
            // 
            // managePropertyCheckBox
            // 
            this.managePropertyCheckBox.AutoSize = true;
            this.managePropertyCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.managePropertyCheckBox.Location = new System.Drawing.Point(18, 20);
            this.managePropertyCheckBox.Name = "managePropertyCheckBox";
            this.managePropertyCheckBox.Size = new System.Drawing.Size(160, 16);
            this.managePropertyCheckBox.TabIndex = 0;
            this.managePropertyCheckBox.Text = "要素の管理情報を読み込む";
            this.managePropertyCheckBox.UseVisualStyleBackColor = true;
            // 
            // replaceColorCheckBox
            // 
            this.replaceColorCheckBox.AutoSize = true;
            this.replaceColorCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.replaceColorCheckBox.Location = new System.Drawing.Point(18, 42);
            this.replaceColorCheckBox.Name = "replaceColorCheckBox";
            this.replaceColorCheckBox.Size = new System.Drawing.Size(202, 16);
            this.replaceColorCheckBox.TabIndex = 2;
            this.replaceColorCheckBox.Text = "汎用･建築･設備で要素の色を分ける";
            this.replaceColorCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.notReviseRouteGapCheckBox);
            this.groupBox1.Controls.Add(this.machineSingleViewCheckBox);
            this.groupBox1.Controls.Add(this.showTypeMappingCheckBox);
            this.groupBox1.Controls.Add(this.parametricValueNotReadCheckBox);
            this.groupBox1.Controls.Add(this.reviseCEQAndoCheckBox);
            this.groupBox1.Controls.Add(this.revise225to250CheckBox);
            this.groupBox1.Controls.Add(this.expandMappingColumnsCheckBox);
            this.groupBox1.Controls.Add(this.allFamilyMappingCheckBox);
            this.groupBox1.Controls.Add(this.showCEQMessageCheckBox);
            this.groupBox1.Controls.Add(this.listupFailedReplaceEntitiesCheckBox);
            this.groupBox1.Controls.Add(this.createMachineBoundingBoxCheckBox);
            this.groupBox1.Controls.Add(this.replacedFacilityNotDeleteCheckBox);
            this.groupBox1.Location = new System.Drawing.Point(315, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(290, 294);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "設備要素";
            // 
            // notReviseRouteGapCheckBox
            // 
            this.notReviseRouteGapCheckBox.AutoSize = true;
            this.notReviseRouteGapCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.notReviseRouteGapCheckBox.Location = new System.Drawing.Point(18, 196);
            this.notReviseRouteGapCheckBox.Name = "notReviseRouteGapCheckBox";
            this.notReviseRouteGapCheckBox.Size = new System.Drawing.Size(161, 16);
            this.notReviseRouteGapCheckBox.TabIndex = 10;
            this.notReviseRouteGapCheckBox.Text = "ルートの補正処理を行わない";
            this.notReviseRouteGapCheckBox.UseVisualStyleBackColor = true;
            // 
            // machineSingleViewCheckBox
            // 
            this.machineSingleViewCheckBox.AutoSize = true;
            this.machineSingleViewCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.machineSingleViewCheckBox.Location = new System.Drawing.Point(18, 262);
            this.machineSingleViewCheckBox.Name = "machineSingleViewCheckBox";
            this.machineSingleViewCheckBox.Size = new System.Drawing.Size(160, 16);
            this.machineSingleViewCheckBox.TabIndex = 10;
            this.machineSingleViewCheckBox.Text = "機器を単線表示で読み込む";
            this.machineSingleViewCheckBox.UseVisualStyleBackColor = true;
            // 
            // showTypeMappingCheckBox
            // 
            this.showTypeMappingCheckBox.AutoSize = true;
            this.showTypeMappingCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.showTypeMappingCheckBox.Location = new System.Drawing.Point(18, 64);
            this.showTypeMappingCheckBox.Name = "showTypeMappingCheckBox";
            this.showTypeMappingCheckBox.Size = new System.Drawing.Size(250, 16);
            this.showTypeMappingCheckBox.TabIndex = 9;
            this.showTypeMappingCheckBox.Text = "タイプを表示した状態でマッピングダイアログを開く";
            this.showTypeMappingCheckBox.UseVisualStyleBackColor = true;
            // 
            // parametricValueNotReadCheckBox
            // 
            this.parametricValueNotReadCheckBox.AutoSize = true;
            this.parametricValueNotReadCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.parametricValueNotReadCheckBox.Location = new System.Drawing.Point(18, 240);
            this.parametricValueNotReadCheckBox.Name = "parametricValueNotReadCheckBox";
            this.parametricValueNotReadCheckBox.Size = new System.Drawing.Size(236, 16);
            this.parametricValueNotReadCheckBox.TabIndex = 8;
            this.parametricValueNotReadCheckBox.Text = "マッピングされたパラメトリック値を読み込まない";
            this.parametricValueNotReadCheckBox.UseVisualStyleBackColor = true;
            // 
            // reviseCEQAndoCheckBox
            // 
            this.reviseCEQAndoCheckBox.AutoSize = true;
            this.reviseCEQAndoCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.reviseCEQAndoCheckBox.Location = new System.Drawing.Point(18, 218);
            this.reviseCEQAndoCheckBox.Name = "reviseCEQAndoCheckBox";
            this.reviseCEQAndoCheckBox.Size = new System.Drawing.Size(197, 16);
            this.reviseCEQAndoCheckBox.TabIndex = 7;
            this.reviseCEQAndoCheckBox.Text = "空衛の補正をアンドゥできるようにする";
            this.reviseCEQAndoCheckBox.UseVisualStyleBackColor = true;
            // 
            // revise225to250CheckBox
            // 
            this.revise225to250CheckBox.AutoSize = true;
            this.revise225to250CheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.revise225to250CheckBox.Location = new System.Drawing.Point(18, 174);
            this.revise225to250CheckBox.Name = "revise225to250CheckBox";
            this.revise225to250CheckBox.Size = new System.Drawing.Size(174, 16);
            this.revise225to250CheckBox.TabIndex = 6;
            this.revise225to250CheckBox.Text = "225の口径を250として読み込む";
            this.revise225to250CheckBox.UseVisualStyleBackColor = true;
            // 
            // expandMappingColumnsCheckBox
            // 
            this.expandMappingColumnsCheckBox.AutoSize = true;
            this.expandMappingColumnsCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.expandMappingColumnsCheckBox.Location = new System.Drawing.Point(18, 20);
            this.expandMappingColumnsCheckBox.Name = "expandMappingColumnsCheckBox";
            this.expandMappingColumnsCheckBox.Size = new System.Drawing.Size(157, 16);
            this.expandMappingColumnsCheckBox.TabIndex = 0;
            this.expandMappingColumnsCheckBox.Text = "マッピング設定時に列を拡張";
            this.expandMappingColumnsCheckBox.UseVisualStyleBackColor = true;
            // 
            // allFamilyMappingCheckBox
            // 
            this.allFamilyMappingCheckBox.AutoSize = true;
            this.allFamilyMappingCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.allFamilyMappingCheckBox.Location = new System.Drawing.Point(18, 42);
            this.allFamilyMappingCheckBox.Name = "allFamilyMappingCheckBox";
            this.allFamilyMappingCheckBox.Size = new System.Drawing.Size(196, 16);
            this.allFamilyMappingCheckBox.TabIndex = 1;
            this.allFamilyMappingCheckBox.Text = "すべてのファミリをマッピング対象にする";
            this.allFamilyMappingCheckBox.UseVisualStyleBackColor = true;
            // 
            // showCEQMessageCheckBox
            // 
            this.showCEQMessageCheckBox.AutoSize = true;
            this.showCEQMessageCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.showCEQMessageCheckBox.Location = new System.Drawing.Point(18, 86);
            this.showCEQMessageCheckBox.Name = "showCEQMessageCheckBox";
            this.showCEQMessageCheckBox.Size = new System.Drawing.Size(199, 16);
            this.showCEQMessageCheckBox.TabIndex = 2;
            this.showCEQMessageCheckBox.Text = "BE-Bridge内部メッセージを表示する";
            this.showCEQMessageCheckBox.UseVisualStyleBackColor = true;
            // 
            // listupFailedReplaceEntitiesCheckBox
            // 
            this.listupFailedReplaceEntitiesCheckBox.AutoSize = true;
            this.listupFailedReplaceEntitiesCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.listupFailedReplaceEntitiesCheckBox.Location = new System.Drawing.Point(18, 108);
            this.listupFailedReplaceEntitiesCheckBox.Name = "listupFailedReplaceEntitiesCheckBox";
            this.listupFailedReplaceEntitiesCheckBox.Size = new System.Drawing.Size(256, 16);
            this.listupFailedReplaceEntitiesCheckBox.TabIndex = 3;
            this.listupFailedReplaceEntitiesCheckBox.Text = "置き換えに失敗した要素を検索パネルに列挙する";
            this.listupFailedReplaceEntitiesCheckBox.UseVisualStyleBackColor = true;
            // 
            // createMachineBoundingBoxCheckBox
            // 
            this.createMachineBoundingBoxCheckBox.AutoSize = true;
            this.createMachineBoundingBoxCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.createMachineBoundingBoxCheckBox.Location = new System.Drawing.Point(35, 152);
            this.createMachineBoundingBoxCheckBox.Name = "createMachineBoundingBoxCheckBox";
            this.createMachineBoundingBoxCheckBox.Size = new System.Drawing.Size(177, 16);
            this.createMachineBoundingBoxCheckBox.TabIndex = 5;
            this.createMachineBoundingBoxCheckBox.Text = "機器のBoundingBoxを作成する";
            this.createMachineBoundingBoxCheckBox.UseVisualStyleBackColor = true;
            // 
            // replacedFacilityNotDeleteCheckBox
            // 
            this.replacedFacilityNotDeleteCheckBox.AutoSize = true;
            this.replacedFacilityNotDeleteCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.replacedFacilityNotDeleteCheckBox.Location = new System.Drawing.Point(18, 130);
            this.replacedFacilityNotDeleteCheckBox.Name = "replacedFacilityNotDeleteCheckBox";
            this.replacedFacilityNotDeleteCheckBox.Size = new System.Drawing.Size(143, 16);
            this.replacedFacilityNotDeleteCheckBox.TabIndex = 4;
            this.replacedFacilityNotDeleteCheckBox.Text = "置き換え前の形状を残す";
            this.replacedFacilityNotDeleteCheckBox.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.guidBreakTextBox);
            this.groupBox2.Controls.Add(this.guidBreakMEPCheckBox);
            this.groupBox2.Controls.Add(this.guidBreakArchitectureCheckBox);
            this.groupBox2.Controls.Add(this.guidBreakSegregationCheckBox);
            this.groupBox2.Controls.Add(this.guidBreakCheckBox);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(290, 134);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "要素";
            // 
            // guidBreakTextBox
            // 
            this.guidBreakTextBox.Enabled = false;
            this.guidBreakTextBox.Location = new System.Drawing.Point(30, 37);
            this.guidBreakTextBox.MaxLength = 32766;
            this.guidBreakTextBox.Name = "guidBreakTextBox";
            this.guidBreakTextBox.Size = new System.Drawing.Size(244, 22);
            this.guidBreakTextBox.TabIndex = 1;
            this.guidBreakTextBox.Title = "GUID";
            this.guidBreakTextBox.TitleWidth = 45;
            // 
            // guidBreakMEPCheckBox
            // 
            this.guidBreakMEPCheckBox.AutoSize = true;
            this.guidBreakMEPCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.guidBreakMEPCheckBox.Location = new System.Drawing.Point(40, 108);
            this.guidBreakMEPCheckBox.Name = "guidBreakMEPCheckBox";
            this.guidBreakMEPCheckBox.Size = new System.Drawing.Size(140, 16);
            this.guidBreakMEPCheckBox.TabIndex = 4;
            this.guidBreakMEPCheckBox.Text = "設備要素の読み込み時";
            this.guidBreakMEPCheckBox.UseVisualStyleBackColor = true;
            // 
            // guidBreakArchitectureCheckBox
            // 
            this.guidBreakArchitectureCheckBox.AutoSize = true;
            this.guidBreakArchitectureCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.guidBreakArchitectureCheckBox.Location = new System.Drawing.Point(40, 86);
            this.guidBreakArchitectureCheckBox.Name = "guidBreakArchitectureCheckBox";
            this.guidBreakArchitectureCheckBox.Size = new System.Drawing.Size(140, 16);
            this.guidBreakArchitectureCheckBox.TabIndex = 3;
            this.guidBreakArchitectureCheckBox.Text = "建築要素の読み込み時";
            this.guidBreakArchitectureCheckBox.UseVisualStyleBackColor = true;
            // 
            // guidBreakSegregationCheckBox
            // 
            this.guidBreakSegregationCheckBox.AutoSize = true;
            this.guidBreakSegregationCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.guidBreakSegregationCheckBox.Location = new System.Drawing.Point(40, 64);
            this.guidBreakSegregationCheckBox.Name = "guidBreakSegregationCheckBox";
            this.guidBreakSegregationCheckBox.Size = new System.Drawing.Size(215, 16);
            this.guidBreakSegregationCheckBox.TabIndex = 2;
            this.guidBreakSegregationCheckBox.Text = "要素の振り分け時／CEQItemの作成時";
            this.guidBreakSegregationCheckBox.UseVisualStyleBackColor = true;
            // 
            // guidBreakCheckBox
            // 
            this.guidBreakCheckBox.AutoSize = true;
            this.guidBreakCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.guidBreakCheckBox.Location = new System.Drawing.Point(18, 20);
            this.guidBreakCheckBox.Name = "guidBreakCheckBox";
            this.guidBreakCheckBox.Size = new System.Drawing.Size(213, 16);
            this.guidBreakCheckBox.TabIndex = 0;
            this.guidBreakCheckBox.Text = "指定の要素を読み込み時にブレークする";
            this.guidBreakCheckBox.UseVisualStyleBackColor = true;
            this.guidBreakCheckBox.CheckedChanged += new System.EventHandler(this.GuidBreakCheckBox_CheckedChanged);
            // 
            // RevitImportSettingsDebugDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(618, 316);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsDebugDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// ダイアログが表示されたときの動作を行います。
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // Calls the base first, so Shown subscribers run before the form is handed to
            // FormManager.AddDropDown.
            base.OnShown(e);
            ValleLia.Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// ダイアログが閉じられたときの動作を行います。
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Pairs with the AddDropDown call in OnShown, so the form is unregistered once it has
            // closed.
            ValleLia.Application.FormManager.Remove(this);
        }


        /// <summary>
        /// ControlBox is false and the form adds no buttons, so these two keys are how this class
        /// itself closes the dialog. Neither key sets a DialogResult, so the caller cannot tell
        /// them apart and must read the properties or call UpdateParameters itself.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // keyData includes modifier bits, so Shift+Enter (Return | Shift) does not match here
            // and goes to the base handler.
            if (keyData == Keys.Return)
            {
                this.Close();
                // Returning true marks the key as handled, so the base does not process it as
                // well.
                return true;
            }
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// パラメータ一式を取得します。
        /// </summary>
        public void AcquireParameters(SettingsProvider settings, bool isFullKey)
        {
            // Builds the key prefix. With isFullKey true, ReplaceColor is read from
            // "CmdPanel.RebroLink.RevitImportSettingsDialog.Debug.ReplaceColor"; with false, just
            // "ReplaceColor", for a provider already scoped to this dialog.
            string text;
            if (isFullKey)
            {
                text = "CmdPanel.RebroLink.RevitImportSettingsDialog.Debug.";
            }
            else
            {
                text = "";
            }

            // A missing key yields false. Each assignment goes through its property into the check
            // box, so the loaded values show in the UI at once.
            ReplaceColor = settings.GetBoolean(text + "ReplaceColor", false);
            ImportManageProperty = settings.GetBoolean(text + "ImportManageProperty", false);
            ReplacedArchitectureNotDelete = settings.GetBoolean(text + "ReplacedArchitectureNotDelete", false);
            ReplacedFacilityNotDelete = settings.GetBoolean(text + "ReplacedFacilityNotDelete", false);
            PolygonMeshNotDivide = settings.GetBoolean(text + "PolygonMeshNotDivide", false);
            HVACZoneNotCombine = settings.GetBoolean(text + "HVACZoneNotCombine", false);
            WithinBuiltInCategory = settings.GetBoolean(text + "WithinBuiltInCategory", false);
            CreateMachineBoundingBox = settings.GetBoolean(text + "CreateMachineBoundingBox", false);
            ListupFailedReplaceEntities = settings.GetBoolean(text + "ListupFailedReplaceEntities", false);
            AllFamilyMapping = settings.GetBoolean(text + "AllFamilyMapping", false);
            ExpandMappingColumns = settings.GetBoolean(text + "ExpandMappingColumns", false);
            ShowTypeMapping = settings.GetBoolean(text + "ShowTypeMapping", false);
            ShowCEQMessage = settings.GetBoolean(text + "ShowCEQMessage", false);
            Revise225to250 = settings.GetBoolean(text + "Revise225to250", false);
            NotReviseRouteGap = settings.GetBoolean(text + "NotReviseRouteGap", false);
            ReviseCEQAndo = settings.GetBoolean(text + "ReviseCEQAndo", false);
            ParametricValueNotRead = settings.GetBoolean(text + "ParametricValueNotRead", false);
            // If the stored value differs from the current state, this assignment raises
            // CheckedChanged on guidBreakCheckBox. If it is the same, no event fires.
            EntityBreak = settings.GetBoolean(text + "EntityBreak", false);
            EntityBreakSegregation = settings.GetBoolean(text + "EntityBreakSegregation", false);
            EntityBreakArchitecture = settings.GetBoolean(text + "EntityBreakArchitecture", false);
            EntityBreakMEP = settings.GetBoolean(text + "EntityBreakMEP", false);
            string stringValue;
            string defaultValue = "";
            // An absent GUID key loads as an empty string into the text box.
            EntityBreakGUID = settings.GetString(text + "EntityBreakGUID", defaultValue);

            // These two fields have no control. They are loaded here only so UpdateParameters can
            // write them back unchanged.
            UserRGFExcelBook = settings.GetBoolean(text + "UserRGFExcelBook", false);
            // Reuses the empty default for the path, so a missing path key also loads as an empty
            // string.
            stringValue = "";
            UserRGFExcelBookPath = settings.GetString(text + "UserRGFExcelBookPath", stringValue);
            MachineSingleView = settings.GetBoolean(text + "MachineSingleView", false);
            // Needed because a value that matches the current state raises no event. On a fresh
            // form EntityBreak loads as false onto an unchecked box, and without this call the
            // three sub check boxes would stay enabled (only the text box starts disabled). The
            // handler ignores its arguments, so null is accepted.
            GuidBreakCheckBox_CheckedChanged(this, null);
        }

        /// <summary>
        /// パラメータ一式を取得します。
        /// </summary>
        public void AcquireParameters(SettingsProvider settings)
        {
            // Uses unprefixed keys. Pair it with the matching UpdateParameters overload so reads
            // and writes hit the same names.
            AcquireParameters(settings, false);
        }

        /// <summary>
        /// パラメータ一式を格納します。
        /// </summary>
        public void UpdateParameters(SettingsProvider settings, bool isFullKey)
        {
            // Must build the same prefix as AcquireParameters for the same isFullKey, or saved
            // values would be read back from other keys.
            string text;
            if (isFullKey)
            {
                text = "CmdPanel.RebroLink.RevitImportSettingsDialog.Debug.";
            }
            else
            {
                text = "";
            }

            // Writes the current control states, so any change made in the dialog is only kept
            // once this method runs.
            settings.set_Boolean(text + "ReplaceColor", ReplaceColor);
            settings.set_Boolean(text + "ImportManageProperty", ImportManageProperty);
            settings.set_Boolean(text + "ReplacedArchitectureNotDelete", ReplacedArchitectureNotDelete);
            settings.set_Boolean(text + "ReplacedFacilityNotDelete", ReplacedFacilityNotDelete);
            settings.set_Boolean(text + "PolygonMeshNotDivide", PolygonMeshNotDivide);
            settings.set_Boolean(text + "HVACZoneNotCombine", HVACZoneNotCombine);
            settings.set_Boolean(text + "WithinBuiltInCategory", WithinBuiltInCategory);
            settings.set_Boolean(text + "CreateMachineBoundingBox", CreateMachineBoundingBox);
            settings.set_Boolean(text + "ListupFailedReplaceEntities", ListupFailedReplaceEntities);
            settings.set_Boolean(text + "AllFamilyMapping", AllFamilyMapping);
            settings.set_Boolean(text + "ExpandMappingColumns", ExpandMappingColumns);
            settings.set_Boolean(text + "ShowTypeMapping", ShowTypeMapping);
            settings.set_Boolean(text + "ShowCEQMessage", ShowCEQMessage);
            settings.set_Boolean(text + "Revise225to250", Revise225to250);
            settings.set_Boolean(text + "NotReviseRouteGap", NotReviseRouteGap);
            settings.set_Boolean(text + "ReviseCEQAndo", ReviseCEQAndo);
            settings.set_Boolean(text + "ParametricValueNotRead", ParametricValueNotRead);
            settings.set_Boolean(text + "EntityBreak", EntityBreak);
            settings.set_Boolean(text + "EntityBreakSegregation", EntityBreakSegregation);
            settings.set_Boolean(text + "EntityBreakArchitecture", EntityBreakArchitecture);
            settings.set_Boolean(text + "EntityBreakMEP", EntityBreakMEP);
            // Saved whatever the EntityBreak state, so the GUID survives while breaking is
            // switched off.
            settings.set_String(text + "EntityBreakGUID", EntityBreakGUID);

            settings.set_Boolean(text + "UserRGFExcelBook", UserRGFExcelBook);
            // Written from the field as it stands; only AcquireParameters or outside code sets it,
            // since no control edits it.
            var bookPath = UserRGFExcelBookPath;
            settings.set_String(text + "UserRGFExcelBookPath", bookPath);
            settings.set_Boolean(text + "MachineSingleView", MachineSingleView);
            // Keeps this form reachable by the garbage collector up to this call.
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// パラメータ一式を格納します。
        /// </summary>
        public void UpdateParameters(SettingsProvider settings)
        {
            // Unprefixed counterpart of the two-argument overload, mirroring the one-argument
            // AcquireParameters.
            UpdateParameters(settings, false);
        }

        /// <summary>
        /// Holds whatever instance was last passed to SetMEPRGFMappings. It starts as null.
        /// </summary>
        private RevitMEPRGFMappings mepRgfMappings;

        /// <summary>
        /// Replaces any earlier reference without checks, so passing null clears it.
        /// </summary>
        public void SetMEPRGFMappings(RevitMEPRGFMappings mepRgfMappings)
        {
            this.mepRgfMappings = mepRgfMappings;
        }

        /// <summary>
        /// The master check box enables or disables the GUID text box and the three sub check boxes
        /// together. Disabling leaves their values in place, so they are still saved. Wired to
        /// CheckedChanged in InitializeComponent and also called directly by AcquireParameters.
        /// </summary>
        private void GuidBreakCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.guidBreakTextBox.Enabled = this.guidBreakCheckBox.Checked;
            this.guidBreakSegregationCheckBox.Enabled = this.guidBreakCheckBox.Checked;
            this.guidBreakArchitectureCheckBox.Enabled = this.guidBreakCheckBox.Checked;
            this.guidBreakMEPCheckBox.Enabled = this.guidBreakCheckBox.Checked;
        }

        /// <summary>
        /// Public fields with no UI. They are carried through AcquireParameters and
        /// UpdateParameters under the UserRGFExcelBook and UserRGFExcelBookPath keys.
        /// </summary>
        public bool UserRGFExcelBook;
        public string UserRGFExcelBookPath;
    }
}
