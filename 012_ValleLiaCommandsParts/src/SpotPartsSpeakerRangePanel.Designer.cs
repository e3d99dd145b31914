using Container = System.ComponentModel.Container;
namespace ValleLia.Commands.Parts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ValleLia;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using CheckBox = System.Windows.Forms.CheckBox;
    using Container = System.ComponentModel.Container;

    public class SpotPartsSpeakerRangePanel : UserControl, ICommandChildPanel
    {
        private CheckBox checkBoxShowRange;
        private ComboBoxWithHeadline comboBoxRadius;
        private Container components;
        private EventHandler panelChangedHandler;

        public event EventHandler PanelChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.panelChangedHandler = (EventHandler) Delegate.Combine(this.panelChangedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.panelChangedHandler = (EventHandler) Delegate.Remove(this.panelChangedHandler, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_PanelChanged(object value0, EventArgs value1)
        {
            EventHandler handler = this.panelChangedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        public SpotPartsSpeakerRangePanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "スピーカー範囲";
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            Container components = this.components;
            if (components != null)
            {
                ((IDisposable) components).Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpotPartsSpeakerRangePanel));
            this.checkBoxShowRange = new CheckBox();
            this.comboBoxRadius = new ComboBoxWithHeadline();
            base.SuspendLayout();
            resources.ApplyResources(this.checkBoxShowRange, "checkBoxShowRange");
            this.checkBoxShowRange.Checked = true;
            this.checkBoxShowRange.CheckState = CheckState.Checked;
            this.checkBoxShowRange.Name = "checkBoxShowRange";
            this.checkBoxShowRange.UseVisualStyleBackColor = true;
            this.checkBoxShowRange.CheckedChanged += new EventHandler(this.CheckBoxShowRange_CheckedChanged);
            resources.ApplyResources(this.comboBoxRadius, "comboBoxRadius");
            this.comboBoxRadius.Name = "comboBoxRadius";
            this.comboBoxRadius.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.comboBoxRadius.TextChanged += new EventHandler(this.ComboBoxRadius_TextChanged);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.comboBoxRadius);
            base.Controls.Add(this.checkBoxShowRange);
            base.Name = "SpotPartsSpeakerRangePanel";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public bool ShowSpeakerRange
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool check = this.checkBoxShowRange.Checked;
                GC.KeepAlive(this);
                return check;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.checkBoxShowRange.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public double Radius
        {
            get
            {
                double shownRadius = 0.0;
                if (double.TryParse(this.comboBoxRadius.Text, out shownRadius))
                {
                    GC.KeepAlive(this);
                    return (shownRadius * 1000.0);
                }
                return 0.0;
            }
            set
            {
                this.comboBoxRadius.ValueDouble = value / 1000.0;
                GC.KeepAlive(this);
            }
        }

        public virtual void AcquireParameters()
        {
            int radiusIndex;
            string prefix = "CmdPanel.Parts.SpotPartsSpeakerRangePanel.";
            this.ShowSpeakerRange = Parameters.GetBoolean(prefix + "Show", true);
            int radiusCount = Parameters.GetInt32(prefix + "Radius.Count", 0);
            if (radiusCount > 0)
            {
                radiusIndex = 0;
                do
                {
                    double radius;
                    string str2 = string.Empty;
                    string str = Parameters.GetString(prefix + "Radius." + radiusIndex, str2);
                    if (!string.IsNullOrEmpty(str) && (double.TryParse(str, out radius) && (radius >= 0.0)))
                    {
                        this.comboBoxRadius.Items.Add(radius);
                    }
                    radiusIndex++;
                }
                while (radiusIndex < radiusCount);
                if (radiusCount > 0)
                {
                    this.comboBoxRadius.ValueDouble = (double) this.comboBoxRadius.Items[0];
                }
            }
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            string prefix = "CmdPanel.Parts.SpotPartsSpeakerRangePanel.";
            Parameters.set_Boolean(prefix + "Show", this.ShowSpeakerRange);
            int count = this.comboBoxRadius.Items.Count;
            int savedCount = 0;
            int itemIndex = 0;
            if (itemIndex < count)
            {
                do
                {
                    double radius = (double) this.comboBoxRadius.Items[itemIndex];
                    if (radius >= 0.0)
                    {
                        Parameters.set_String(prefix + "Radius." + savedCount, radius.ToString());
                        savedCount++;
                    }
                    itemIndex++;
                }
                while (itemIndex < count);
            }
            Parameters.set_Int32(prefix + "Radius.Count", savedCount);
            GC.KeepAlive(this);
        }

        public void AddRadiusHistory()
        {
            if (this.ShowSpeakerRange)
            {
                double valueDouble = this.comboBoxRadius.ValueDouble;
                object[] array = new object[this.comboBoxRadius.Items.Count];
                this.comboBoxRadius.Items.CopyTo(array, 0);
                List<double> list = new List<double>();
                int itemIndex = 0;
                if (itemIndex < array.Length)
                {
                    do
                    {
                        object item = array[itemIndex];
                        list.Add((double) item);
                        itemIndex++;
                    }
                    while (itemIndex < array.Length);
                }
                list.Remove(valueDouble);
                list.Insert(0, valueDouble);
                this.comboBoxRadius.Items.Clear();
                int keptCount = System.Math.Min(10, list.Count);
                int historyIndex = 0;
                if (historyIndex < keptCount)
                {
                    do
                    {
                        this.comboBoxRadius.Items.Add(list[historyIndex]);
                        historyIndex++;
                    }
                    while (historyIndex < keptCount);
                }
                this.comboBoxRadius.ValueDouble = valueDouble;
                GC.KeepAlive(this);
            }
        }

        private void CheckBoxShowRange_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBoxRadius.Enabled = this.ShowSpeakerRange;
            this.raise_PanelChanged(this, null);
        }

        private void ComboBoxRadius_TextChanged(object sender, EventArgs e)
        {
            this.raise_PanelChanged(this, null);
        }
    }
}
