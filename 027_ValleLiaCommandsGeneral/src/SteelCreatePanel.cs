/*
 * Provides a WinForms panel where the user picks a steel section shape from an eleven-entry image
 * button list and a size from a drop-down, and reads back the chosen size's dimensions and unit
 * weight. The shape is held in typeFlag as 1 to 11. That value is the shape button index plus one,
 * and it selects one of eleven item lists that the constructor fills from the application's steel
 * size table. The last chosen size index for each shape sits in static fields shared by every
 * instance: SaveData stores the on-screen index before a shape change, SetData restores it
 * afterwards, and AcquireParameters and UpdateParameters load and persist those indexes through
 * the application parameters. InitContextPanel(control) stores control in this panel's
 * contextRibbon. From then on, this panel copies its shape and size selections into control, and
 * its UpdateSizeTable event makes control reload its lists after the settings dialog.
 */
namespace ValleLia.Commands.General
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    using ValleLia.Drawing;
    using ValleLia.Entities.General;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using ValleLia.Databases;
    using CheckBox = System.Windows.Forms.CheckBox;
    using Label = System.Windows.Forms.Label;
    using StringCollection = System.Collections.Specialized.StringCollection;

    /// <summary>
    /// 
    /// </summary>
    public class SteelCreatePanel : UserControl, ICommandChildPanel
    {
        // Fields //

        #region Fields

        /// <summary>
        /// 
        /// </summary>
        private FlatComboBox flatComboBox1;

        /// <summary>
        /// 
        /// </summary>
        private ComboBoxWithHeadline comboBoxSize;

        /// <summary>
        /// 
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 
        /// </summary>
        private FlatButton buttonSetting;

        /// <summary>
        /// 
        /// </summary>
        private Label labelSize;
        /// <summary>
        /// 
        /// </summary>
        private CheckBox checkBox;

        /// <summary>
        /// 
        /// </summary>
        private static bool checkedBackup;

        /// <summary>
        /// 
        /// </summary>
        private static int H_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int L_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int C_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int Lip_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int T_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int I_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int O_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int Cube_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int Cylinder_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int Flat_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private static int Dactor_selectedSize;

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> HTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> LTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> ITypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> CTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> TTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> OTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> CubeTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> CylinderTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> FlatTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> LipTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private List<SteelSizeTable.Item> DactorTypeItems = new List<SteelSizeTable.Item>();

        /// <summary>
        /// 
        /// </summary>
        private bool notChanged;

        /// <summary>
        /// 
        /// </summary>
        private bool connectDrawing;

        /// <summary>
        /// 
        /// </summary>
        private bool skipUpdateParameters;

        /// <summary>
        /// 
        /// </summary>
        private SteelCreatePanel contextRibbon;

        /// <summary>
        /// 
        /// </summary>
        public SteelCreate SteelCreateCommond;

        /// <summary>
        /// 
        /// </summary>
        public int typeFlag;

        #endregion

        // Constructors //

        #region Constructors

        /// <summary>
        /// 
        /// </summary>
        /// <param name="hideCheckBox"></param>
        public SteelCreatePanel(bool hideCheckBox)
            : this()
        {
            // Passing true both disables and hides the check box, which the chained parameterless
            // constructor has already created.
            checkBox.Enabled = !hideCheckBox;
            checkBox.Visible = !hideCheckBox;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="hideCheckBox"></param>
        /// <param name="skipUpdateParameters"></param>
        public SteelCreatePanel(bool hideCheckBox, bool skipUpdateParameters)
            : this()
        {
            // Does the same as the single-argument constructor, and also records whether
            // UpdateParameters should do nothing for this instance.
            checkBox.Enabled = !hideCheckBox;
            checkBox.Visible = !hideCheckBox;
            // When true, UpdateParameters returns at once, so this panel writes no sizes, check
            // state or shape back to the application parameters.
            this.skipUpdateParameters = skipUpdateParameters;
        }

        /// <summary>
        /// 
        /// </summary>
        public SteelCreatePanel()
        {
            // The controls must exist before the font setup below and before any member that
            // touches them.
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            Text = "鋼材の種類";

            // Each instance gets its own lists filled from the application's table. typeFlag is
            // still 0 here, so no sizes are shown until typeFlag is set and SetDropDownItems runs.
            CloneSizeTable(ValleLia.Application.SteelSizeTable);
            // GC.KeepAlive(this) keeps the instance reachable to the garbage collector up to this
            // point; many members below end with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void
        Dispose(bool disposing)
        {
            // With disposing true, cleanup runs first and base.Dispose(true) runs in finally, so
            // the base class still disposes even if cleanup throws.
            if (disposing)
                try
                {
                    DestroyObjects();
                }
                finally
                {
                    base.Dispose(true);
                }
            else
                base.Dispose(false);

            // The local cleanup hook has an empty body, so disposal releases only what the base
            // class handles.
            void
            DestroyObjects()
            {
            }
        }

        #endregion

        // Events //

        #region Events

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler SteelTypeChanged;

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler SteelSizeChanged;

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler UpdateSizeTable;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SteelCreatePanel));
            checkBox = new CheckBox();
            comboBoxSize = new ComboBoxWithHeadline();
            flatComboBox1 = new FlatComboBox();
            buttonSetting = new FlatButton();
            labelSize = new Label();
            SuspendLayout();
            // 
            // checkBox
            // 
            resources.ApplyResources(checkBox, "checkBox");
            checkBox.Name = "checkBox";
            checkBox.UseVisualStyleBackColor = true;
            // 
            // comboBoxSize
            // 
            resources.ApplyResources(comboBoxSize, "comboBoxSize");
            comboBoxSize.Name = "comboBoxSize";
            comboBoxSize.Style = ValueBoxStyle.ComboBoxNotEditable;
            comboBoxSize.SelectedIndexChanged += new EventHandler(comboBoxSize_SelectedIndexChanged);
            // 
            // flatComboBox1
            // 
            resources.ApplyResources(flatComboBox1, "flatComboBox1");
            flatComboBox1.ButtonBreakCount = 3;
            flatComboBox1.DropDownStyle = FlatComboBox.DropDownStyleFlags.Simple | FlatComboBox.DropDownStyleFlags.DropDown;
            flatComboBox1.FlatStyle = false;
            flatComboBox1.ItemImageKeyArray = new string[] {
            "Cmd.General.SteelCreate.HType",
            "Cmd.General.SteelCreate.LType",
            "Cmd.General.SteelCreate.CType",
            "Cmd.General.SteelCreate.LipType",
            "Cmd.General.SteelCreate.TType",
            "Cmd.General.SteelCreate.IType",
            "Cmd.General.SteelCreate.OType",
            "Cmd.General.SteelCreate.CubeType",
            "Cmd.General.SteelCreate.CylinderType",
            "Cmd.General.SteelCreate.FlatType",
            "Cmd.General.SteelCreate.DactorType"};
            flatComboBox1.ItemWidth = 110;
            flatComboBox1.LargeImage = true;
            flatComboBox1.Name = "flatComboBox1";
            flatComboBox1.Selected = 0;
            flatComboBox1.ShowImage = true;
            flatComboBox1.Vertical = true;
            flatComboBox1.SelectedChanged += new EventHandler(flatComboBox1_SelectedChanged);
            // 
            // buttonSetting
            // 
            resources.ApplyResources(buttonSetting, "buttonSetting");
            buttonSetting.ButtonImageKey = "Main.LocalSettings";
            buttonSetting.FlatStyle = false;
            buttonSetting.Name = "buttonSetting";
            buttonSetting.ShowImage = true;
            buttonSetting.ButtonClick += new EventHandler(buttonSetting_Click);
            // 
            // labelSize
            // 
            resources.ApplyResources(labelSize, "labelSize");
            labelSize.Name = "labelSize";
            // 
            // SteelCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(labelSize);
            Controls.Add(buttonSetting);
            Controls.Add(comboBoxSize);
            Controls.Add(checkBox);
            Controls.Add(flatComboBox1);
            Name = "SteelCreatePanel";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public SteelSizeTable.Item SelectedItem
        {
            get
            {
                // A blank selection (-1) falls back to the first item of the list, so the getter
                // still returns an item when nothing is selected; for example, SelectedSize -1
                // reads index 0.
                int selectedIndex = SelectedSize;
                selectedIndex = selectedIndex >= 0 ? selectedIndex : 0;
                // This empty Item is what comes back when typeFlag is outside 1 to 11, such as the
                // 0 it holds before AcquireParameters.
                SteelSizeTable.Item item = new SteelSizeTable.Item();

                // typeFlag maps to lists in shape button order: 1 H, 2 L, 3 C, 4 Lip, 5 T, 6 I, 7
                // O, 8 Cube, 9 Cylinder, 10 Flat, 11 Dactor. SetDropDownItems fills the drop-down
                // from the same list in the same order, so the combo index addresses the same
                // item.
                switch (typeFlag)
                {
                    case 1:
                        item = HTypeItems[selectedIndex];
                        break;
                    case 2:
                        item = LTypeItems[selectedIndex];
                        break;
                    case 3:
                        item = CTypeItems[selectedIndex];
                        break;
                    case 4:
                        item = LipTypeItems[selectedIndex];
                        break;
                    case 5:
                        item = TTypeItems[selectedIndex];
                        break;
                    case 6:
                        item = ITypeItems[selectedIndex];
                        break;
                    case 7:
                        item = OTypeItems[selectedIndex];
                        break;
                    case 8:
                        item = CubeTypeItems[selectedIndex];
                        break;
                    case 9:
                        item = CylinderTypeItems[selectedIndex];
                        break;
                    case 10:
                        item = FlatTypeItems[selectedIndex];
                        break;
                    case 11:
                        item = DactorTypeItems[selectedIndex];
                        break;
                    default:
                        break;
                }
                GC.KeepAlive(this);
                return item;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int SelectedSize
        {
            get
            {
                // Returns -1 when no size is selected; the other members treat -1 as the blank
                // state.
                int result = comboBoxSize.SelectedIndex;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                // Values at or past the item count fall back to 0, while negative values pass
                // through, so -1 clears the selection. With 20 items, 25 becomes 0 and 7 stays 7.
                int index = value < (int)comboBoxSize.Items.Count ? value : 0;
                comboBoxSize.SelectedIndex = index;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool ConnectDrawing
        {
            get
            {
                return connectDrawing;
            }

            set
            {
                // While connected, the size drop-down is disabled, so the size cannot be changed
                // from this panel.
                comboBoxSize.Enabled = !value;
                connectDrawing = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double HeightA
        {
            get
            {
                // Reads H of the selected item. Like HeightB, DepthC and DepthD, it goes through
                // SelectedItem, so a blank selection reports the first item's value.
                return SelectedItem.H;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double HeightB
        {
            get
            {
                return SelectedItem.B;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double DepthC
        {
            get
            {
                // DepthC and DepthD return T1 and T2 of the selected item, while HeightB returns
                // B.
                return SelectedItem.T1;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double DepthD
        {
            get
            {
                return SelectedItem.T2;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public double UnitWeight
        {
            get
            {
                // The unit weight is rounded to three decimals, so an item weight of 12.34567 is
                // reported as 12.346.
                double result = Math.Round(SelectedItem.Kg,3);
                GC.KeepAlive(this);
                return result;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool Checked
        {
            get
            {
                // This check state is loaded from and saved under the HaveBrokenLine parameter by
                // AcquireParameters and UpdateParameters.
                bool result = checkBox.Checked;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                checkBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private List<SteelSizeTable.Item> CurrentItems
        {
            get
            {
                // Uses the same typeFlag mapping as SelectedItem but returns the list itself, so
                // callers can append to it; any other typeFlag yields null.
                switch (typeFlag)
                {
                    case 1:
                        return this.HTypeItems;
                    case 2:
                        return this.LTypeItems;
                    case 3:
                        return this.CTypeItems;
                    case 4:
                        return this.LipTypeItems;
                    case 5:
                        return this.TTypeItems;
                    case 6:
                        return this.ITypeItems;
                    case 7:
                        return this.OTypeItems;
                    case 8:
                        return this.CubeTypeItems;
                    case 9:
                        return this.CylinderTypeItems;
                    case 10:
                        return this.FlatTypeItems;
                    case 11:
                        return this.DactorTypeItems;
                    default:
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="raisingArgs"></param>
        protected void raise_SteelTypeChanged(object sender, EventArgs raisingArgs)
        {
            // Copying the delegate before the null check keeps the check and the call on the same
            // handler list, even if a handler is removed in between.
            EventHandler __temp = this.SteelTypeChanged;
            if (__temp != null)
            {
                __temp(sender, raisingArgs);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="raisingArgs"></param>
        protected void raise_SteelSizeChanged(object sender, EventArgs raisingArgs)
        {
            // Raised only from comboBoxSize_SelectedIndexChanged, and only on a panel that has no
            // linked panel.
            EventHandler __temp = this.SteelSizeChanged;
            if (__temp != null)
            {
                __temp(sender, raisingArgs);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="raisingArgs"></param>
        protected void raise_UpdateSizeTable(object sender, EventArgs raisingArgs)
        {
            // Raised after the settings dialog closes. InitContextPanel subscribes the linked
            // panel's OnUpdateSizeTable here, so the partner reloads too.
            EventHandler __temp = this.UpdateSizeTable;
            if (__temp != null)
            {
                __temp(sender, raisingArgs);
            }
        }


        // Methods //

        #region Methods

        /// <summary>
        /// 
        /// </summary>
        /// <param name="steelSizeTable"></param>
        private void CloneSizeTable(SteelSizeTable steelSizeTable)
        {
            // Clearing first makes the method repeatable. buttonSetting_Click and
            // OnUpdateSizeTable call it again after the settings dialog, and sizes appended by
            // SetOrAddSizeFromSteelSizeTableItem are dropped unless the table holds them.
            HTypeItems.Clear();
            LTypeItems.Clear();
            ITypeItems.Clear();
            CTypeItems.Clear();
            TTypeItems.Clear();
            OTypeItems.Clear();
            CubeTypeItems.Clear();
            CylinderTypeItems.Clear();
            FlatTypeItems.Clear();
            LipTypeItems.Clear();
            DactorTypeItems.Clear();

            // Each entry is added as its Clone into lists owned by this panel, so appending a size
            // to them leaves the application table's own lists untouched.
            foreach (var item in steelSizeTable.HTypeItems)
            {
                HTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.LTypeItems)
            {
                LTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.ITypeItems)
            {
                ITypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.CTypeItems)
            {
                CTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.TTypeItems)
            {
                TTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.OTypeItems)
            {
                OTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.CubeTypeItems)
            {
                CubeTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.CylinderTypeItems)
            {
                CylinderTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.FlatTypeItems)
            {
                FlatTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.LipTypeItems)
            {
                LipTypeItems.Add(item.Clone());
            }
            foreach (var item in steelSizeTable.DactorTypeItems)
            {
                DactorTypeItems.Add(item.Clone());
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void AcquireParameters()
        {
            // The drop-down is filled for the typeFlag held at this moment. A typeFlag read from
            // the parameters below is not shown until SetDropDownItems runs again.
            SetDropDownItems();

            string parameterName;
            parameterName = "CmdPanel.General.SteelCreatePanel.HType.SelectedSize";
            // The per-shape indexes are static, so loading them here changes the remembered sizes
            // for every SteelCreatePanel instance, not only this one.
            H_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.LType.SelectedSize";
            L_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);

            parameterName = "CmdPanel.General.SteelCreatePanel.CType.SelectedSize";
            C_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);

            parameterName = "CmdPanel.General.SteelCreatePanel.LipType.SelectedSize";
            Lip_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);

            parameterName = "CmdPanel.General.SteelCreatePanel.TType.SelectedSize";
            T_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);

            parameterName = "CmdPanel.General.SteelCreatePanel.IType.SelectedSize";
            I_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.OType.SelectedSize";
            O_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.CubeType.SelectedSize";
            Cube_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.CylinderType.SelectedSize";
            Cylinder_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.FlatType.SelectedSize";
            Flat_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.DactorType.SelectedSize";
            Dactor_selectedSize = ValleLia.Application.Parameters.get_Int32(parameterName);
            
            parameterName = "CmdPanel.General.SteelCreatePanel.HaveBrokenLine";
            // Goes through the Checked property, so the check box itself is set.
            Checked = ValleLia.Application.Parameters.get_Boolean(parameterName);

            // A shape set earlier, for example by SetTypeFlagFromSteelEntity or InitContextPanel,
            // takes priority over the stored one. Only 0 triggers the read, and 1 (H) is passed to
            // GetInt32 as the fallback.
            if(typeFlag == 0)
            {
                parameterName = "CmdPanel.General.SteelCreatePanel.TypeFlag";
                typeFlag = ValleLia.Application.Parameters.GetInt32(parameterName, 1);
            }
            
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Panels constructed with skipUpdateParameters true write nothing.
            if (this.skipUpdateParameters) return;
            // Storing the current combo index first makes the value saved for the active shape
            // match what is on screen. A blank selection keeps the previously remembered index.
            SaveData();

            string parameterName;
            parameterName = "CmdPanel.General.SteelCreatePanel.HType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, H_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.LType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, L_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.CType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, C_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.LipType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, Lip_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.TType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, T_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.IType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, I_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.OType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, O_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.CubeType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, Cube_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.CylinderType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, Cylinder_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.FlatType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, Flat_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.DactorType.SelectedSize";
            ValleLia.Application.Parameters.set_Int32(parameterName, Dactor_selectedSize);

            parameterName = "CmdPanel.General.SteelCreatePanel.HaveBrokenLine";
            ValleLia.Application.Parameters.set_Boolean(parameterName, Checked);

            // A trailing blank shape entry, unless the early return inside
            // DeleteBlankFromSteelSplitButton applies, is removed before the entry count is
            // compared below.
            DeleteBlankFromSteelSplitButton();

            // The shape is stored only while typeFlag does not exceed the number of shape entries;
            // with 11 entries, typeFlag 11 is written and 12 is not.
            if (this.flatComboBox1.ItemArray.Length >= this.typeFlag)
            {
                parameterName = "CmdPanel.General.SteelCreatePanel.TypeFlag";
                ValleLia.Application.Parameters.set_Int32(parameterName, typeFlag);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="control"></param>
        public void InitContextPanel(SteelCreatePanel control)
        {
            // The linked panel reloads its own lists whenever this panel raises UpdateSizeTable
            // after its settings dialog.
            this.UpdateSizeTable += new EventHandler(control.OnUpdateSizeTable);
            // If the linked panel shows no shape, this panel appends a blank shape entry and
            // selects it. Otherwise it copies the linked panel's typeFlag, refills its sizes and
            // moves its shape button to match.
            if (control.IsBlankSelectedInSteelSplitButton())
            {
                // AddBlankToSteelSplitButton returns the blank's index, for example 11 when there
                // were 11 shapes. That index is selected before DeleteBlankFromSteelSplitButton
                // looks at the array.
                this.SetSteelSplitButtonSelected(this.AddBlankToSteelSplitButton());
                this.DeleteBlankFromSteelSplitButton();
            }
            else
            {
                this.typeFlag = control.typeFlag;
                // SetSteelSplitButton raises notChanged around the button change, so this
                // programmatic selection skips the save-and-reload steps in
                // flatComboBox1_SelectedChanged.
                this.SetDropDownItems();
                this.SetSteelSplitButton();
            }

            // The size follows the same rule: a blank stays blank; otherwise the linked panel's
            // item is found here by text or appended to this panel's list for the shape.
            if (control.IsBlankSelectedInSizeComboBox())
            {
                this.SelectBlankToSizeComboBox();
            }
            else
            {
                this.SetOrAddSizeFromSteelSizeTableItem(control.SelectedItem);
            }

            // Assigned last, so while contextRibbon is still null the change handlers triggered
            // above copy nothing into the linked panel.
            this.contextRibbon = control;
        }

        /// <summary>
        /// 
        /// </summary>
        public void UpdatetypeFlag()
        {
            if(this.SteelCreateCommond != null)
            {
                // The command receives the button index plus one, the same offset typeFlag uses.
                // Without an attached command nothing happens.
                int type = this.flatComboBox1.Selected + 1;
                SteelCreateCommond.SetTypeFlag(type);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetSteelSplitButton()
        {
            // notChanged makes flatComboBox1_SelectedChanged ignore the selection made here, so
            // typeFlag stays as the caller set it and no save, reload or event follows.
            this.notChanged = true;
            // typeFlag n selects button n-1, following the image key order H, L, C, Lip, T, I, O,
            // Cube, Cylinder, Flat, Dactor. Values outside 1 to 11 leave the button as it is.
            switch (typeFlag)
            {
                case 1:
                    this.flatComboBox1.Selected = 0;
                    break;
                case 2:
                    this.flatComboBox1.Selected = 1;
                    break;
                case 3:
                    this.flatComboBox1.Selected = 2;
                    break;
                case 4:
                    this.flatComboBox1.Selected = 3;
                    break;
                case 5:
                    this.flatComboBox1.Selected = 4;
                    break;
                case 6:
                    this.flatComboBox1.Selected = 5;
                    break;
                case 7:
                    this.flatComboBox1.Selected = 6;
                    break;
                case 8:
                    this.flatComboBox1.Selected = 7;
                    break;
                case 9:
                    this.flatComboBox1.Selected = 8;
                    break;
                case 10:
                    this.flatComboBox1.Selected = 9;
                    break;
                case 11:
                    this.flatComboBox1.Selected = 10;
                    break;
                default:
                    break;
            }
            this.notChanged = false;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SaveData()
        {
            // Nothing is stored while the size is blank (-1), so a remembered index is never
            // replaced by -1 and SetData can restore it later.
            if (SelectedSize >= 0)
            {
                // The index goes into the static field of the shape that is still active. This is
                // why callers run SaveData before they change typeFlag.
                switch (typeFlag)
                {
                    case 1:
                        H_selectedSize = SelectedSize;
                        break;
                    case 2:
                        L_selectedSize = SelectedSize;
                        break;
                    case 3:
                        C_selectedSize = SelectedSize;
                        break;
                    case 4:
                        Lip_selectedSize = SelectedSize;
                        break;
                    case 5:
                        T_selectedSize = SelectedSize;
                        break;
                    case 6:
                        I_selectedSize = SelectedSize;
                        break;
                    case 7:
                        O_selectedSize = SelectedSize;
                        break;
                    case 8:
                        Cube_selectedSize = SelectedSize;
                        break;
                    case 9:
                        Cylinder_selectedSize = SelectedSize;
                        break;
                    case 10:
                        Flat_selectedSize = SelectedSize;
                        break;
                    case 11:
                        Dactor_selectedSize = SelectedSize;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetData()
        {
            // Restores the remembered index for the current typeFlag through SelectedSize, which
            // turns an index at or past the item count into 0; for example, a stored 15 with only
            // 10 sizes selects the first size.
            switch (typeFlag)
            {
                case 1:
                    SelectedSize = H_selectedSize;
                    break;
                case 2:
                    SelectedSize = L_selectedSize;
                    break;
                case 3:
                    SelectedSize = C_selectedSize;
                    break;
                case 4:
                    SelectedSize = Lip_selectedSize;
                    break;
                case 5:
                    SelectedSize = T_selectedSize;
                    break;
                case 6:
                    SelectedSize = I_selectedSize;
                    break;
                case 7:
                    SelectedSize = O_selectedSize;
                    break;
                case 8:
                    SelectedSize = Cube_selectedSize;
                    break;
                case 9:
                    SelectedSize = Cylinder_selectedSize;
                    break;
                case 10:
                    SelectedSize = Flat_selectedSize;
                    break;
                case 11:
                    SelectedSize = Dactor_selectedSize;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int AddBlankToSteelSplitButton()
        {
            string[] temp = null;
            temp = this.flatComboBox1.ItemArray;
            // If the last entry is already empty, its index is returned and nothing is added, so
            // repeated calls keep a single blank.
            if (temp[temp.Length - 1] == "")
            {
                GC.KeepAlive(this);
                return temp.Length - 1;
            }
            // Otherwise the array grows by one empty entry and is assigned back; with 11 shapes it
            // becomes 12 long and 11 is returned.
            Array.Resize(ref temp, temp.Length + 1);
            temp[temp.Length - 1] = "";
            this.flatComboBox1.ItemArray = temp;
            GC.KeepAlive(this);
            return (temp.Length - 1);
        }

        /// <summary>
        /// 
        /// </summary>
        public void DeleteBlankFromSteelSplitButton()
        {
            int count;
            string[] buttonArray;
            string[] buttonArrayNew = null;
            buttonArray = this.flatComboBox1.ItemArray;
            count = buttonArray.Length;
            // Leaves the array untouched when Selected equals the entry count.
            if (this.flatComboBox1.Selected == count)
            {
                GC.KeepAlive(this);
                return;
            }
            // Only a trailing empty entry is removed, by copying the other entries into an array
            // one shorter; with 12 entries ending in a blank, entries 0 to 10 remain.
            if (buttonArray[count - 1] == "")
            {
                buttonArrayNew = new string[(buttonArray.Length) - 1];
                for (var cnt = 0; cnt < buttonArrayNew.Length; cnt++)
                {
                    buttonArrayNew[cnt] = buttonArray[cnt];
                }
                this.flatComboBox1.ItemArray = buttonArrayNew;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        public void SetSteelSplitButtonSelected(int index)
        {
            // Indexes at or past the entry count are ignored, and the current shape stays
            // selected.
            if(this.flatComboBox1.ItemArray.Length <= index)
            {
                GC.KeepAlive(this);
                return;
            }
            this.flatComboBox1.Selected = index;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsBlankSelectedInSteelSplitButton()
        {
            string blank = "";
            // True when the shape button's selected text is the empty string, which is the blank
            // entry that AddBlankToSteelSplitButton appends.
            bool result = this.flatComboBox1.SelectedText == blank;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="item"></param>
        public void SetOrAddSizeFromSteelSizeTableItem(SteelSizeTable.Item item)
        {
            // The list is rebuilt first, so the search below runs against the current shape's
            // sizes.
            SetDropDownItems();
            bool isExist = false;
            int index = 0;
            // The comparison drops the " (JIS)" suffix on both sides, so an item whose text is X
            // plus " (JIS)" matches an entry that reads just X, and the reverse also holds.
            string text = item.ToString().Replace(" (JIS)", "");
            foreach (string i in comboBoxSize.Items)
            {
                if(text == i.Replace(" (JIS)", ""))
                {
                    isExist = true;
                    break;
                }
                index++;
            }
            // On a match, the existing entry is selected and the list is left unchanged.
            if (isExist)
            {
                comboBoxSize.SelectedIndex = index;
                GC.KeepAlive(this);
                return;
            }

            // Otherwise the item is appended to this panel's list for the current shape and the
            // drop-down is rebuilt. Entries follow list order, so the new size comes last and
            // index count - 1 selects it.
            this.CurrentItems.Add(item);
            SetDropDownItems();
            int count = (int)comboBoxSize.Items.Count;
            comboBoxSize.SelectedIndex = count - 1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        public void SelectBlankToSizeComboBox()
        {
            // -1 is the blank state that IsBlankSelectedInSizeComboBox tests for and SaveData
            // skips.
            this.comboBoxSize.SelectedIndex = -1;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsBlankSelectedInSizeComboBox()
        {
            bool result = this.comboBoxSize.SelectedIndex == -1;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="targetEntity"></param>
        /// <returns></returns>
        public int GetTypeFlagFromSteelEntity(DbEntity targetEntity)
        {
            // Compares the entity's type string with the eleven steel entity types and returns
            // that shape's typeFlag in the same 1 to 11 order as the lists, or -1 for any other
            // entity.
            string typeName = targetEntity.EntityType;
            if("General.SteelOfHType.SteelOfHType" == typeName)
            {
                GC.KeepAlive(this);
                return 1;
            }
            if ("General.SteelOfLType.SteelOfLType" == typeName)
            {
                GC.KeepAlive(this);
                return 2;
            }
            if ("General.SteelOfCType.SteelOfCType" == typeName)
            {
                GC.KeepAlive(this);
                return 3;
            }
            if ("General.SteelOfLipType.SteelOfLipType" == typeName)
            {
                GC.KeepAlive(this);
                return 4;
            }
            if ("General.SteelOfTType.SteelOfTType" == typeName)
            {
                GC.KeepAlive(this);
                return 5;
            }
            if ("General.SteelOfIType.SteelOfIType" == typeName)
            {
                GC.KeepAlive(this);
                return 6;
            }
            if ("General.SteelOfOType.SteelOfOType" == typeName)
            {
                GC.KeepAlive(this);
                return 7;
            }
            if ("General.SteelOfCubeType.SteelOfCubeType" == typeName)
            {
                GC.KeepAlive(this);
                return 8;
            }
            if ("General.SteelOfCylinderType.SteelOfCylinderType" == typeName)
            {
                GC.KeepAlive(this);
                return 9;
            }
            if ("General.SteelOfFlatType.SteelOfFlatType" == typeName)
            {
                GC.KeepAlive(this);
                return 10;
            }
            if ("General.SteelOfDactorType.SteelOfDactorType" == typeName)
            {
                GC.KeepAlive(this);
                return 11;
            }
            return -1;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="targetEntity"></param>
        public void SetTypeFlagFromSteelEntity(DbEntity targetEntity)
        {
            // An unrecognised entity (-1) leaves typeFlag as it was. Only the field changes; the
            // button and drop-down follow only when the caller refreshes them.
            int tmpTypeFlag = GetTypeFlagFromSteelEntity(targetEntity);
            if(tmpTypeFlag != -1)
            {
                typeFlag = tmpTypeFlag;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SetDropDownItems()
        {
            // The current text and index are captured before clearing, so the selection can be
            // restored in the new list.
            var selectedText = comboBoxSize.Text;
            var selectedIndex = this.comboBoxSize.SelectedIndex;

            comboBoxSize.Items.Clear();

            // Entries are the ToString texts of the current shape's items in list order, so each
            // entry's index equals the item's index in its list. For any other typeFlag the
            // drop-down stays empty.
            switch (typeFlag)
            {
                case 1:
                    foreach (var item in HTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 2:
                    foreach (var item in LTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 3:
                    foreach (var item in CTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 4:
                    foreach (var item in LipTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 5:
                    foreach (var item in TTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 6:
                    foreach (var item in ITypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 7:
                    foreach (var item in OTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 8:
                    foreach (var item in CubeTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 9:
                    foreach (var item in CylinderTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 10:
                    foreach (var item in FlatTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                case 11:
                    foreach (var item in DactorTypeItems)
                    {
                        comboBoxSize.Items.Add(item.ToString());
                    }
                    break;
                default:
                    break;
            }

            // Restoration order is: the same text if it is still present, else the old index if it
            // is still in range, else the first entry. For example, a text that moved from index 3
            // to 5 selects 5, and a vanished text at old index 3 in a 10-entry list selects 3.
            if (!string.IsNullOrEmpty(selectedText))
            {
                // 事後ditemのcomment付き文字がitemsに存在するかどうか
                int index = this.comboBoxSize.Items.IndexOf(selectedText);
                if (index >= 0)
                {
                    this.comboBoxSize.SelectedIndex = index;
                }
                else if(selectedIndex >= 0 && selectedIndex < this.comboBoxSize.Items.Count)
                {
                    this.comboBoxSize.SelectedIndex = selectedIndex;
                }
                else
                {
                    this.comboBoxSize.SelectedIndex = 0;
                }
            }
            else if (this.comboBoxSize.Items.Count > 0)
            {
                // With no previous text, the first entry is selected whenever the list has one.
                this.comboBoxSize.SelectedIndex = 0;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="steelType"></param>
        public void SetSteelType(int steelType)
        {
            // Runs the same sequence as flatComboBox1_SelectedChanged, driven from code. It stores
            // the old shape's index, switches typeFlag and moves the shape button without
            // re-entering the change handler. It then refills the sizes, restores the new shape's
            // index, informs the command and raises SteelTypeChanged with null event args.
            SaveData();
            this.typeFlag = steelType;
            this.SetSteelSplitButton();
            this.SetDropDownItems();
            this.SetData();
            this.UpdatetypeFlag();
            raise_SteelTypeChanged(this, null);

        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public StringCollection GetSteelSizeItems()
        {
            // Copies the drop-down texts into a new collection, so changing the result leaves the
            // control's items as they are.
            StringCollection stringCollestion = new StringCollection();
            foreach (var item in comboBoxSize.Items)
            {
                stringCollestion.Add((string)item);
            }
            GC.KeepAlive(this);
            return stringCollestion;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enable"></param>
        public void SetCheckBoxEnable(bool enable)
        {
            // Only enables or disables the check box; the visibility set by the constructor is
            // unchanged.
            checkBox.Enabled = enable;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="steelSizies"></param>
        public void SetSteelSizeForRebroScript(double[] steelSizies)
        {
            // Expects H, B, T1 and T2 in that order, all above zero. A shorter array or any zero
            // or negative value leaves the selection unchanged.
            if (steelSizies.Length < 4 || steelSizies[0] <= 0 || steelSizies[1] <= 0 || steelSizies[2] <= 0 || steelSizies[3] <= 0) return;

            List<SteelSizeTable.Item> items = new List<SteelSizeTable.Item>();

            // Only shapes 1 (H), 2 (L) and 3 (C) are looked up; any other typeFlag returns without
            // changing anything.
            switch (typeFlag)
            {
                case 1:
                    items = this.HTypeItems;
                    break;
                case 2:
                    items = this.LTypeItems;
                    break;
                case 3:
                    items = this.CTypeItems;
                    break;
                default:
                    return;
            }

            // The counter advances over every item, so the index given to SelectedSize is the
            // position in the size list, where user items stand sorted among the default ones.
            int stlIndexReal = 0;
            // 完全一致、デフォルト
            foreach (var stlItem in items)
            {
                if (!stlItem.IsDefault) { stlIndexReal++; continue; }
                // All four values are compared as exact doubles. A matching default item is
                // selected by its position in the full list.
                if (stlItem.H == steelSizies[0] && stlItem.B == steelSizies[1] && stlItem.T1 == steelSizies[2] && stlItem.T2 == steelSizies[3])
                {
                    this.SelectedSize = stlIndexReal;
                    GC.KeepAlive(this);
                    return;
                }
                stlIndexReal++;
            }

            // The second pass looks for an exact match among user-defined items only, counting
            // positions among all items.
            int usrIndex = 0;
            // 完全一致、ユーザー定義
            foreach (var usrItem in items)
            {
                if (usrItem.IsDefault) { usrIndex++; continue; }
                if (usrItem.H == steelSizies[0] && usrItem.B == steelSizies[1] && usrItem.T1 == steelSizies[2] && usrItem.T2 == steelSizies[3])
                {
                    this.SelectedSize = usrIndex;
                    GC.KeepAlive(this);
                    return;
                }
                usrIndex++;
            }

            // If neither exact pass matches, the nearest default item is chosen by |ΔH| first,
            // with |ΔB|, |ΔT1| and |ΔT2| consulted only on ties. For example, for H 200 against
            // default H values 194, 198 and 250, the item with 198 (distance 2) wins.
            int nearIndex = 0;
            int minIndex = 0;
            double acq;
            double minAcq = double.MaxValue;
            double minAcqB = double.MaxValue;
            double minAcqT1 = double.MaxValue;
            double minAcqT2 = double.MaxValue;

            foreach (var stlItem in items)
            {
                if (!stlItem.IsDefault) 
                {
                    // デフォルトのみにする
                    nearIndex++;
                    continue;
                }
                // A strictly smaller H distance makes this item the candidate and resets the B, T1
                // and T2 minimums to double.MaxValue.
                acq = Math.Abs(stlItem.H - steelSizies[0]);
                if (acq < minAcq)
                {
                    minAcq = acq;
                    minIndex = nearIndex;
                    minAcqB = double.MaxValue;
                    minAcqT1 = double.MaxValue;
                    minAcqT2 = double.MaxValue;
                }
                else if (acq == minAcq)
                {
                    // On an equal H distance the B distance decides; a tie there passes on to T1,
                    // and a tie on T1 passes on to T2.
                    acq = Math.Abs(stlItem.B - steelSizies[1]);
                    if (acq < minAcqB)
                    {
                        minAcqB = acq;
                        minIndex = nearIndex;
                        minAcqT1 = double.MaxValue;
                        minAcqT2 = double.MaxValue;
                    }
                    else if (acq == minAcqB)
                    {
                        acq = Math.Abs(stlItem.T1 - steelSizies[2]);
                        if (acq < minAcqT1)
                        {
                            minAcqT1 = acq;
                            minIndex = nearIndex;
                            minAcqT2 = double.MaxValue;
                        }
                        else if (acq == minAcqT1)
                        {
                            acq = Math.Abs(stlItem.T2 - steelSizies[3]);
                            // When all four distances are equal, the earlier candidate stays,
                            // because only a strictly smaller distance changes minIndex.
                            if (acq < minAcqT2)
                            {
                                minAcqT2 = acq;
                                minIndex = nearIndex;
                            }
                        }
                    }
                }
                nearIndex++;
            }

            // minIndex starts at 0, so when items holds no default size, the first entry is
            // selected.
            this.SelectedSize = minIndex;
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// 
        /// </summary>
        private void flatComboBox1_SelectedChanged(object sender, EventArgs e)
        {
            // Skipped while SetSteelSplitButton moves the button, so only selections made outside
            // that method run the save-and-reload steps.
            if(!this.notChanged)
            {
                if (contextRibbon != null)
                {
                    // A linked panel is given the same shape index.
                    this.contextRibbon.flatComboBox1.Selected = this.flatComboBox1.Selected;
                }

                // SaveData must run before typeFlag changes, so the index is stored for the shape
                // being left; the new shape's list and remembered index are loaded afterwards.
                SaveData();
                // Button index 0 to 10 becomes typeFlag 1 to 11.
                this.typeFlag = this.flatComboBox1.Selected + 1;
                this.SetDropDownItems();
                this.SetData();
                this.UpdatetypeFlag();
                raise_SteelTypeChanged(sender, e);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonSetting_Click(object sender, EventArgs e)
        {
            // The blank state and the current item are captured before the dialog. The lists are
            // rebuilt from the application table afterwards, so the item is found again by text
            // rather than by its old index.
            bool isBlankSelect = this.SelectedSize == -1;
            SteelSizeTable.Item item = this.SelectedItem;

            // typeFlag 1 to 11 opens the matching steel page of the options dialog, in the same
            // shape order; any other value opens the steel section with an empty page name.
            switch (typeFlag - 1)
            {
                case 0:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "H 形鋼");
                    break;
                case 1:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "山形鋼");
                    break;
                case 2:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "溝形鋼");
                    break;
                case 3:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "リップ溝形鋼");
                    break;
                case 4:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "T 形鋼");
                    break;
                case 5:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "I 形鋼");
                    break;
                case 6:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "角パイプ");
                    break;
                case 7:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "角鋼");
                    break;
                case 8:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "丸鋼");
                    break;
                case 9:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "平鋼");
                    break;
                case 10:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "ダクター");
                    break;
                default:
                    ValleLia.Application.ShowOptionSettingsDialog("鋼材", "");
                    break;
            }


            // Linked panels reload first through UpdateSizeTable; then this panel reclones its
            // lists and rebuilds the drop-down.
            raise_UpdateSizeTable(this, EventArgs.Empty);
            CloneSizeTable(ValleLia.Application.SteelSizeTable);
            SetDropDownItems();
            // A previously selected size is found again by text, or appended if the table no
            // longer holds it; a blank selection is set back to blank.
            if (!isBlankSelect)
            {
                SetOrAddSizeFromSteelSizeTableItem(item);
            }
            else
            {
                this.SelectedSize = -1;
            }
        }

        private void comboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Without a linked panel, the change is reported through SteelSizeChanged. With one,
            // the index is copied into the linked panel's drop-down and this panel raises no
            // event.
            if (this.contextRibbon == null)
            {
                raise_SteelSizeChanged(sender, e);
            }
            else
            {
                this.contextRibbon.comboBoxSize.SelectedIndex = this.comboBoxSize.SelectedIndex;
            }

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateSizeTable(object sender, EventArgs e)
        {
            // Runs on the linked panel when its partner raises UpdateSizeTable. The current item
            // is taken before recloning and is then selected again by text or appended, so the
            // panel keeps its size across the reload; a blank selection is read by SelectedItem as
            // the first item.
            SteelSizeTable.Item currentItem = this.SelectedItem;
            CloneSizeTable(ValleLia.Application.SteelSizeTable);
            SetDropDownItems();
            SetOrAddSizeFromSteelSizeTableItem(currentItem);
        }

        #endregion
    }
}
