/*
 * A WinForms panel for a box part, holding three size combo boxes and a name text box.
 * AcquireParameters picks the size choices from the selected tree item's name and then loads
 * stored values from Parameters under keys prefixed with prmKey; UpdateParameters writes them back
 * unless Arg.IsEdit is set. GetSpotPartsParameters and SetSpotPartsParameters move the same four
 * values to and from a SettingsProvider under their own keys. GetPartsItem passes the sizes on in
 * width, height, depth order, and IsValid reports the fields that are empty or below 1.
 */
using System;

using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;

using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using TextBox = System.Windows.Forms.TextBox;
using Button = System.Windows.Forms.Button;
using ValueType = ValleLia.Forms.Controls.ValueType;

namespace ValleLia.Commands.Parts
{
    public class ElectricCtrlElBox : SpotPartsControl, IMoveFocusByEnterKey
    {
        private ComboBoxWithHeadline comboBoxWidth;
        private ComboBoxWithHeadline comboBoxHeight;
        private ComboBoxWithHeadline comboBoxDepth;
        private System.Windows.Forms.GroupBox groupBox3;
        private TextBoxWithHeadline textBoxWithHeadlineName;

        /// <summary>
        /// Disposed by DisposeComponents when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ElectricCtrlElBox()
        {
            // Stays false if InitializeComponent or the font setup throws, so the finally block
            // disposes the half-built control before the exception propagates.
            bool constructed = false;

            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont((ContainerControl)this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = this.components;
            if (container != null)
                container.Dispose();
            // Keeps this instance reachable until the container has been disposed.
            GC.KeepAlive((object)this);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlElBox));
            this.comboBoxWidth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxHeight = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxDepth = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxWidth
            // 
            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxHeight
            // 
            resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
            this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxDepth
            // 
            resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
            this.comboBoxDepth.Name = "comboBoxDepth";
            this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxWidth);
            this.groupBox3.Controls.Add(this.comboBoxDepth);
            this.groupBox3.Controls.Add(this.comboBoxHeight);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // textBoxWithHeadlineName
            // 
            resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
            this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
            // 
            // ElectricCtrlElBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxWithHeadlineName);
            this.Controls.Add(this.groupBox3);
            this.Name = "ElectricCtrlElBox";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        public override void OnInitializeCtrl()
        {
           
        }



        public override SettingsProvider GetSpotPartsParameters()
        {
            // These keys end in "Size", unlike the Width, Height and Depth suffixes that
            // AcquireParameters and UpdateParameters use with Parameters, so the two stores never
            // share entries.
            var settings = new SettingsProvider();
            string widthKey = "WidthSize";
            settings.set_Double(widthKey, this.comboBoxWidth.ValueDouble);
            string heightKey = "HeightSize";
            settings.set_Double(heightKey, this.comboBoxHeight.ValueDouble);
            string depthKey = "DepthSize";
            settings.set_Double(depthKey, this.comboBoxDepth.ValueDouble);
            string nameKey = "BoxName";
            settings.set_String(nameKey, this.textBoxWithHeadlineName.Text);
            GC.KeepAlive((object)this);
            return settings;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            string widthKey = "WidthSize";
            // Each field passes its current value as the fallback when reading from @params.
            this.comboBoxWidth.ValueDouble = @params.GetDouble(widthKey, this.comboBoxWidth.ValueDouble);
            string heightKey = "HeightSize";
            this.comboBoxHeight.ValueDouble = @params.GetDouble(heightKey, this.comboBoxHeight.ValueDouble);
            string depthKey = "DepthSize";
            this.comboBoxDepth.ValueDouble = @params.GetDouble(depthKey, this.comboBoxDepth.ValueDouble);
            string nameKey = "BoxName";
            this.textBoxWithHeadlineName.Text = @params.GetString(nameKey, this.textBoxWithHeadlineName.Text);

            GC.KeepAlive((object)this);
        }

        public override PartsItem GetPartsItem()
        {
            List<double> list = new List<double>();
            list.Add(this.comboBoxWidth.ValueDouble);
            list.Add(this.comboBoxHeight.ValueDouble);
            list.Add(this.comboBoxDepth.ValueDouble);
            // The size array goes to the base GetPartsItem overload in width, height, depth order.
            PartsItem partsItem = this.GetPartsItem(list.ToArray());


            GC.KeepAlive((object)this);
            return partsItem;
        }

        public override bool IsChangeSize()
        {
            return false;
        }

        public override void AcquireParameters(string prmKey)
        {
            List<double> sizeList = new List<double>();
            // Fallback sizes apply when the tree item matches none of the three names below, or
            // when the size table returns null; in those cases the combo boxes get no items.
            double sizeW = 300;
            double sizeD = 300;
            double sizeH = 350;

            double[] array;
            if (Arg.SelectTreeList.Name == "ボックス")
            {
                string text = "矩形ダクト系";
                // The size table supplies the choices for the first name; the fallbacks stay at
                // 300, 300 and 350.
                array = Application.SizeTable.GetSizeArray(text);
                if (array != null)
                    sizeList.AddRange((IEnumerable<double>)array);
            }
            else if (Arg.SelectTreeList.Name == "プルボックス")
            {
                // This loop yields 11 choices: 100, 150, up to 600.
                for (int index = 100; index <= 600; index += 50)
                    sizeList.Add((double)index);
                sizeW = 100;
                sizeD = 100;
                sizeH = 100;
            }
            else if (Arg.SelectTreeList.Name == "ジョイントボックス")
            {
                // This loop yields 21 choices: 50, 55, up to 150.
                for (int index = 50; index <= 150; index = index + 5)
                    sizeList.Add((double)index);
                sizeW = 50;
                sizeD = 50;
                sizeH = 70;
            }

            // The lists are cleared first so that repeated calls do not stack duplicate entries.
            this.comboBoxWidth.Items.Clear();
            this.comboBoxHeight.Items.Clear();
            this.comboBoxDepth.Items.Clear();
            foreach (double size in sizeList)
            {
                this.comboBoxWidth.Items.Add((object)size);
                this.comboBoxHeight.Items.Add((object)size);
                this.comboBoxDepth.Items.Add((object)size);
            }

            // For this item type only the depth list gets an extra 50 at the front, giving it 12
            // entries against 11 for width and height.
            if (Arg.SelectTreeList.Name == "プルボックス")
                this.comboBoxDepth.Items.Insert(0, (object)50);
            string widthKey = "Width";
            // Stored values are read under prmKey + suffix, for example prmKey + "Width", and the
            // type-specific sizes are used when nothing is stored.
            this.comboBoxWidth.ValueDouble = Parameters.GetDouble(prmKey + widthKey, sizeW);
            string heightKey = "Height";
            this.comboBoxHeight.ValueDouble = Parameters.GetDouble(prmKey + heightKey, sizeD);
            string depthKey = "Depth";
            this.comboBoxDepth.ValueDouble = Parameters.GetDouble(prmKey + depthKey, sizeH);
            string treeItemName = Arg.SelectTreeList.Name;
            string nameKey = "BoxName";
            // The name defaults to the selected tree item's own name.
            this.textBoxWithHeadlineName.Text = Parameters.GetString(prmKey + nameKey, treeItemName);

            GC.KeepAlive((object)this);
        }

        public override void UpdateParameters(string prmKey)
        {
            // While an existing part is being edited, the stored values are left unchanged.
            if (Arg.IsEdit)
                return;
            string heightKey = "Height";
            Parameters.set_Double(prmKey + heightKey, this.comboBoxHeight.ValueDouble);
            string widthKey = "Width";
            Parameters.set_Double(prmKey + widthKey, this.comboBoxWidth.ValueDouble);
            string depthKey = "Depth";
            Parameters.set_Double(prmKey + depthKey, this.comboBoxDepth.ValueDouble);
            string nameKey = "BoxName";
            Parameters.set_String(prmKey + nameKey, this.textBoxWithHeadlineName.Text);

            GC.KeepAlive((object)this);
        }

        public override StringCollection IsValid()
        {
            StringCollection stringCollection = new StringCollection();
            // A field fails when its text is empty or its value is below 1.0, so 0.5 is rejected.
            // Each failure adds one label, and an empty collection means every field passed.
            if (string.IsNullOrEmpty(this.comboBoxHeight.Text) || this.comboBoxHeight.ValueDouble < 1.0)
                ((System.Collections.ObjectModel.Collection<string>)stringCollection).Add("W(幅)");
            if (string.IsNullOrEmpty(this.comboBoxWidth.Text) || this.comboBoxWidth.ValueDouble < 1.0)
                ((System.Collections.ObjectModel.Collection<string>)stringCollection).Add("L(長さ)");
            if (string.IsNullOrEmpty(this.comboBoxDepth.Text) || this.comboBoxDepth.ValueDouble < 1.0)
                ((System.Collections.ObjectModel.Collection<string>)stringCollection).Add("H(厚み)");
            // The name only needs to be non-empty.
            if (string.IsNullOrEmpty(this.textBoxWithHeadlineName.Text))
                ((System.Collections.ObjectModel.Collection<string>)stringCollection).Add("名称");

            GC.KeepAlive((object)this);
            return stringCollection;
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through height, width and depth, all in group 0. The name box is
            // not part of this chain.
            list.Add((Control)this.comboBoxHeight, 0);
            list.Add((Control)this.comboBoxWidth, 0);
            list.Add((Control)this.comboBoxDepth, 0);

            GC.KeepAlive((object)this);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                   // base.Dispose(true) sits in finally, so the base still runs if disposing the
                   // container throws.
                   this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

    }
}
