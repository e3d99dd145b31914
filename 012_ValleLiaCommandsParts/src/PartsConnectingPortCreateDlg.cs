/*
 * Shows a fixed-size dialog that collects the settings for a connecting port: connection member,
 * surrounding shape, insert-side shape, flow direction, pipe, insert length and, for one type, a
 * length. The caller constructs it and calls SetType. SetType fills the drop-down lists, hides and
 * rearranges the rows that do not apply, and stores the type. The caller then sets the properties
 * and reads them back after the dialog closes. Each property reads or writes its control directly,
 * and the Length getter and the connection-member handler both depend on the stored type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
    public class PartsConnectingPortCreateDlg : Form
    {
        private Button buttonCancel;
        private Button buttonOK;
        private ComboBoxWithHeadline comboBoxPipeTypeName;
        private TextBoxWithHeadline textBoxInsertLength;
        private ComboBoxWithHeadline comboBoxFlowDirection;
        private ComboBoxWithHeadline comboBoxInsertTypeName;
        private ComboBoxWithHeadline comboBoxCanvasTypeName;
        private ValueBox valueBoxLength;
        private ValueBox comboBoxConnectTypeName;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set only by SetType; until then it holds the enum's default value, which decides what
        /// Length returns and whether the change handler acts.
        /// </summary>
        private PartsConnectingPort.ConnectingTypes type;
        public PartsConnectingPortCreateDlg()
        {
            // If building the controls or applying the font fails, the half-built form is disposed
            // before the exception is passed on.
            try
            {
                InitializeComponent();

                // ダイアログフォント
                DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // 管理リソース破棄
                if (components != null) components.Dispose();
                // Keeps the form reachable until this point; the accessors and the handler below
                // end the same way.
                GC.KeepAlive(this);
            }
            // 基本リソース破棄
            base.Dispose(disposing);
        }

        public string ConnectTypeName
        {
            get
            {
                string value = comboBoxConnectTypeName.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxConnectTypeName.Value = value;
                // A name not found in the list leaves the selection at -1, so the first entry is
                // chosen instead, and an empty list leaves nothing selected. The lists are filled
                // by SetType, so assign this only after that call.
                if (comboBoxConnectTypeName.SelectedIndex < 0 && comboBoxConnectTypeName.Items.Count > 0)
                {
                    comboBoxConnectTypeName.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        public string CanvasTypeName
        {
            get
            {
                string value = comboBoxCanvasTypeName.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxCanvasTypeName.Value = value;
                // Same fallback to the first entry as ConnectTypeName; the insert-shape, flow and
                // pipe setters below repeat it.
                if (comboBoxCanvasTypeName.SelectedIndex < 0 && comboBoxCanvasTypeName.Items.Count > 0)
                {
                    comboBoxCanvasTypeName.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        public string InsertTypeName
        {
            get
            {
                string value = comboBoxInsertTypeName.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxInsertTypeName.Value = value;
                if (comboBoxInsertTypeName.SelectedIndex < 0 && comboBoxInsertTypeName.Items.Count > 0)
                {
                    comboBoxInsertTypeName.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        public string FlowDirection
        {
            get
            {
                string value = comboBoxFlowDirection.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxFlowDirection.Value = value;
                if (comboBoxFlowDirection.SelectedIndex < 0 && comboBoxFlowDirection.Items.Count > 0)
                {
                    comboBoxFlowDirection.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        public string PipeTypeName
        {
            get
            {
                string value = comboBoxPipeTypeName.Value;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                comboBoxPipeTypeName.Value = value;
                if (comboBoxPipeTypeName.SelectedIndex < 0 && comboBoxPipeTypeName.Items.Count > 0)
                {
                    comboBoxPipeTypeName.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        public double InsertLength
        {
            get
            {
                double value = textBoxInsertLength.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                textBoxInsertLength.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Length
        {
            get
            {
                // Only PipeCanvas shows the length box, so for any other type the getter returns 0
                // whatever the hidden box holds, while the setter writes the box regardless of
                // type.
                if (type == PartsConnectingPort.ConnectingTypes.PipeCanvas)
                {
                    double value = valueBoxLength.ValueDouble;
                    GC.KeepAlive(this);
                    return value;
                }
                GC.KeepAlive(this);
                return 0;
            }
            set
            {
                valueBoxLength.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Call once after construction and before setting the name properties. The controls are
        /// moved by offsets from their current positions, so a second call would move them and
        /// shrink the form again.
        /// </summary>
        public void SetType(PartsConnectingPort.ConnectingTypes value)
        {
            type = value;

            String typeName = value.ToString();

            // 接続部材

            comboBoxConnectTypeName.Items.Clear();
            ValueList connectList;
            // Only the connection-member list depends on the type here; every type other than Duct
            // and ElPipe, PipeCanvas included, gets the pipe list.
            switch (type)
            {
                case PartsConnectingPort.ConnectingTypes.Duct:
                    connectList = Application.PartAttributeJudgeTable.GetDuctConnectTypeList();
                    break;
                case PartsConnectingPort.ConnectingTypes.ElPipe:
                    connectList = Application.PartAttributeJudgeTable.GetElPipeConnectTypeList();
                    break;
                default:
                    connectList = Application.PartAttributeJudgeTable.GetPipeConnectTypeList();
                    break;
            }
            // A missing list leaves the combo empty rather than failing.
            if (connectList != null)
            {
                comboBoxConnectTypeName.Items.AddRange(connectList.ToArray());
            }
            // 周りの形状
            comboBoxCanvasTypeName.Items.Clear();
            // The surrounding-shape list always comes from the Duct key, whereas the pipe list
            // below appends the enum name, e.g. ChainedPipeTypeName.ElPipe for ElPipe.
            String canvasName = "ChainedCanvasTypeName.Duct";
            ValueList canvasList = Application.ValueLists[canvasName];
            if (canvasList != null)
            {
                comboBoxCanvasTypeName.Items.AddRange(canvasList.ToArray());
            }

            // 挿入側の形状
            comboBoxInsertTypeName.Items.Clear();
            String insertName = "ChainedInsertTypeName";
            ValueList insertList = Application.ValueLists[insertName];
            if (insertList != null)
            {
                comboBoxInsertTypeName.Items.AddRange(insertList.ToArray());
            }

            // 流れ方向
            comboBoxFlowDirection.Items.Clear();
            String flowDirectionName = "ChainedFlowDirection";
            ValueList flowDirectionList = Application.ValueLists[flowDirectionName];
            if (flowDirectionList != null)
            {
                comboBoxFlowDirection.Items.AddRange(flowDirectionList.ToArray());
            }

            // 配管
            comboBoxPipeTypeName.Items.Clear();
            String pipeName = "ChainedPipeTypeName.";
            ValueList pipeList = Application.ValueLists[pipeName + typeName];
            if (pipeList != null)
            {
                comboBoxPipeTypeName.Items.AddRange(pipeList.ToArray());
            }

            // Duct keeps the surrounding-shape row; for every other type it is hidden and only the
            // pipe row and the buttons close the gap.
            if (type != PartsConnectingPort.ConnectingTypes.Duct)
            {
                // Label以外を上にずらす
                comboBoxCanvasTypeName.Visible = false;
                Point cp = comboBoxCanvasTypeName.Location;
                Point tp = comboBoxConnectTypeName.Location;
                // With the designer positions this is 189 - 157 = 32, so the pipe box and the
                // buttons below the hidden box move 32 up and the form loses 32 in height.
                int space = cp.Y - tp.Y;

                comboBoxPipeTypeName.Top -= space;
                buttonOK.Top -= space;
                buttonCancel.Top -= space;

                this.Height = this.Height - space;
            }
            // The controls below the hidden length box and the buttons move up by its slot, and
            // the height shrinks by the same amount.
            if (type != PartsConnectingPort.ConnectingTypes.PipeCanvas)
            {
                valueBoxLength.Visible = false;
                Point ip = valueBoxLength.Location;
                Point cp = comboBoxConnectTypeName.Location;
                // The block above never moves the connection box, so this is still 157 - 128 = 29.
                // For a type that is neither Duct nor PipeCanvas both blocks run and the buttons
                // end 61 higher, at 201.
                int space = cp.Y - ip.Y;
                comboBoxConnectTypeName.Top -= space;
                comboBoxCanvasTypeName.Top -= space;
                comboBoxPipeTypeName.Top -= space;
                buttonOK.Top -= space;
                buttonCancel.Top -= space;
                this.Height = this.Height - space;
            }
            // ElPipe has already passed both blocks above; here the flow row is hidden and its
            // first entry forced, and the height changes by the flow row's Y minus the
            // insert-length row's Y without moving any control.
            if (type == PartsConnectingPort.ConnectingTypes.ElPipe)
            {
                Point fp = comboBoxFlowDirection.Location;
                Point ip = textBoxInsertLength.Location;
                int space = fp.Y - ip.Y;
                comboBoxFlowDirection.Visible = false;
                comboBoxFlowDirection.SelectedIndex = 0;	// 増し外形が中心
                this.Height = this.Height - space;
            }
        }

        #region Event handler
        private void comboBoxConnectTypeName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For Duct, the judge table maps the chosen member to a canvas type name, and a null
            // or empty result disables the surrounding-shape combo; for other types that combo is
            // already hidden by SetType.
            if (PartsConnectingPort.ConnectingTypes.Duct == type)
            {
                String name = Application.PartAttributeJudgeTable.GetCanvasTypeName(ConnectTypeName);
                // 1つもなければ、編集不可
                comboBoxCanvasTypeName.Enabled = !String.IsNullOrEmpty(name);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        ///  デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        ///  コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			this.comboBoxConnectTypeName = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxLength = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxCanvasTypeName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxPipeTypeName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.textBoxInsertLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxFlowDirection = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxInsertTypeName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// comboBoxConnectTypeName
			// 
			this.comboBoxConnectTypeName.Headline = "接続部材(R)";
			this.comboBoxConnectTypeName.Location = new System.Drawing.Point(8, 157);
			this.comboBoxConnectTypeName.Name = "comboBoxConnectTypeName";
			this.comboBoxConnectTypeName.Size = new System.Drawing.Size(224, 29);
			this.comboBoxConnectTypeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxConnectTypeName.TabIndex = 8;
			this.comboBoxConnectTypeName.SelectedIndexChanged += new System.EventHandler(this.comboBoxConnectTypeName_SelectedIndexChanged);
			// 
			// valueBoxLength
			// 
			this.valueBoxLength.Headline = "長さ";
			this.valueBoxLength.Location = new System.Drawing.Point(8, 128);
			this.valueBoxLength.Name = "valueBoxLength";
			this.valueBoxLength.Unit = "mm";
			this.valueBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxCanvasTypeName
			// 
			this.comboBoxCanvasTypeName.Headline = "周りの形状(V)";
			this.comboBoxCanvasTypeName.Location = new System.Drawing.Point(8, 189);
			this.comboBoxCanvasTypeName.Name = "comboBoxCanvasTypeName";
			this.comboBoxCanvasTypeName.Size = new System.Drawing.Size(224, 29);
			this.comboBoxCanvasTypeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxCanvasTypeName.TabIndex = 10;
			// 
			// comboBoxPipeTypeName
			// 
			this.comboBoxPipeTypeName.Headline = "配管(C)";
			this.comboBoxPipeTypeName.Location = new System.Drawing.Point(8, 221);
			this.comboBoxPipeTypeName.Name = "comboBoxPipeTypeName";
			this.comboBoxPipeTypeName.Size = new System.Drawing.Size(224, 29);
			this.comboBoxPipeTypeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxPipeTypeName.TabIndex = 12;
			// 
			// textBoxInsertLength
			// 
			this.textBoxInsertLength.Headline = "差し込み寸法";
			this.textBoxInsertLength.Location = new System.Drawing.Point(8, 36);
			this.textBoxInsertLength.Name = "textBoxInsertLength";
			this.textBoxInsertLength.Size = new System.Drawing.Size(224, 27);
			this.textBoxInsertLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxFlowDirection
			// 
			this.comboBoxFlowDirection.Headline = "流れ方向";
			this.comboBoxFlowDirection.Location = new System.Drawing.Point(8, 7);
			this.comboBoxFlowDirection.Name = "comboBoxFlowDirection";
			this.comboBoxFlowDirection.Size = new System.Drawing.Size(224, 29);
			this.comboBoxFlowDirection.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxFlowDirection.TabIndex = 4;
			// 
			// comboBoxInsertTypeName
			// 
			this.comboBoxInsertTypeName.Headline = "差し込み側の形状";
			this.comboBoxInsertTypeName.Location = new System.Drawing.Point(8, 66);
			this.comboBoxInsertTypeName.Name = "comboBoxInsertTypeName";
			this.comboBoxInsertTypeName.Size = new System.Drawing.Size(224, 29);
			this.comboBoxInsertTypeName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxInsertTypeName.TabIndex = 6;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(144, 262);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(88, 25);
			this.buttonCancel.TabIndex = 14;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(32, 262);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(88, 25);
			this.buttonOK.TabIndex = 13;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// PartsConnectingPortCreateDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(268, 297);
			this.Controls.Add(this.comboBoxConnectTypeName);
			this.Controls.Add(this.valueBoxLength);
			this.Controls.Add(this.comboBoxCanvasTypeName);
			this.Controls.Add(this.comboBoxPipeTypeName);
			this.Controls.Add(this.textBoxInsertLength);
			this.Controls.Add(this.comboBoxFlowDirection);
			this.Controls.Add(this.comboBoxInsertTypeName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Font = new System.Drawing.Font("MS UI Gothic", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsConnectingPortCreateDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "接続口生成";
			this.ResumeLayout(false);

        }
        #endregion
    }
}
