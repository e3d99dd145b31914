/*
 * A WinForms panel for a fire compartment parts command where the user picks a placement mode
 * (point, wall or floor), a wall thickness, a symbol size with a history dropdown, a part from a
 * classification tree and a certification number. AcquireParameters fills the controls from the
 * application's Parameters store, and UpdateParameters writes them back together with up to ten
 * recent symbol sizes. Part lists come from FireCompartmentPartsInfos loaded from application
 * Settings, and are reloaded after the settings dialog. InitContextPanel copies another panel's
 * state into this one and links the two, so later edits here are pushed into that panel. The
 * RadioChanged and ParamChanged events tell the owning command about edits.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Every public property reads or writes a child control directly, so the panel holds no copy
    /// of the values apart from the symbol size history and the loaded part list.
    /// </summary>
    public class FireCompartmentPartsCreatePanel : UserControl, ICommandChildPanel
    {
        public FireCompartmentPartsCreatePanel()
        {
            // If any step fails, the partly built control is disposed before the exception is
            // rethrown. InitializeComponent must run first, because SetDropDownItems fills
            // controls that it creates.
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                Text = "Drawing method";

                partsInfos = new FireCompartmentPartsInfos();
                partsInfos.Load(ValleLia.Application.Settings);
                histories = new List<double>();
                SetDropDownItems();
            }
            catch (Exception)
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Raised only from RadioButton_CheckedChanged, and only while events are not suppressed.
        /// </summary>
        public event EventHandler RadioChanged;
        /// <summary>
        /// Raised for thickness, symbol size and part selection edits. A certification number edit
        /// does not raise it.
        /// </summary>
        public event EventHandler ParamChanged;

        public enum RadioType
        {
            Point,
            Wall,
            Floor,
            // The command calls the point placement Symbol: a symbol of SymbolSize at the point.
            Symbol = Point
        }
        public RadioType CreateType
        {
            // Floor is the fallback whenever neither the point nor the wall button is checked.
            get
            {
                if (pointRadioButton.Checked) return RadioType.Point;
                if (wallRadioButton.Checked) return RadioType.Wall;
                return RadioType.Floor;
            }
            set
            {
                // Symbol has the same value as Point, so setting Symbol checks the point button.
                switch (value)
                {
                    case RadioType.Point: pointRadioButton.Checked = true; break;
                    case RadioType.Wall: wallRadioButton.Checked = true; break;
                    case RadioType.Floor: floorRadioButton.Checked = true; break;
                }
            }
        }

        public double Thickness
        {
            get { return thicknessValueBox.ValueDouble; }
            set { thicknessValueBox.ValueDouble = value; }
        }

        public double SymbolSize
        {
            get { return symbolSizeValueBox.ValueDouble; }
            set { symbolSizeValueBox.ValueDouble = value; }
        }

        public string Classification
        {
            get { return toolGroupComboBox.Classification; }
            set { toolGroupComboBox.Classification = value; }
        }
        public string Type
        {
            get { return toolGroupComboBox.Value; }
            set { toolGroupComboBox.Value = value; }
        }
        public string CertificationNumber
        {
            get { return certificationNumberValueBox.Value; }
            set { certificationNumberValueBox.Value = value; }

        }


        /// <summary>
        /// Defaults when nothing is stored: Point, a thickness of 100 and a symbol size of 5.
        /// </summary>
        public virtual void AcquireParameters()
        {
            var key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.CreateType";
            CreateType = ValleLia.Application.Parameters.GetEnum(key, RadioType.Point);
            // If the stored type matches the button that is already checked, no CheckedChanged
            // fires, so the thickness box state is set here explicitly.
            SetEnabled();

            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Thickness";
            Thickness = ValleLia.Application.Parameters.GetDouble(key, 100);

            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSize";
            SymbolSize = ValleLia.Application.Parameters.GetDouble(key, 5);

            // Reads history slots 0 to 9 and skips missing ones. Each slot goes through
            // AddHistory, so duplicate values collapse.
            for (int i = 0; i < 10; i++)
            {
                var history_key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSizetValueHistory.";
                if (ValleLia.Application.Parameters.ContainsKey(history_key + i))
                {
                    AddHistory(ValleLia.Application.Parameters.GetDouble(history_key + i, 0));
                }
            }

            // The part defaults come from the first entry in freshly loaded settings, or stay
            // empty strings when no parts are defined.
            var classification = "";
            var type = classification;
            var certificationNumber = classification;
            var ftoolGroup = new FireCompartmentPartsInfos();
            ftoolGroup.Load(ValleLia.Application.Settings);
            if (ftoolGroup.PartsInfos.Count > 0)
            {
                classification = ftoolGroup.PartsInfos[0].PartsType;
                type = ftoolGroup.PartsInfos[0].PartsName;
                certificationNumber = ftoolGroup.PartsInfos[0].CertificationNumber;
            }

            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Classification";
            Classification = ValleLia.Application.Parameters.GetString(key, classification);
            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Type";
            Type = ValleLia.Application.Parameters.GetString(key, type);
            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.CertificationNumber";
            CertificationNumber = ValleLia.Application.Parameters.GetString(key, certificationNumber);
        }


        public virtual void UpdateParameters()
        {
            var key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.CreateType";
            ValleLia.Application.Parameters.SetValue(key, CreateType);

            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Thickness";
            ValleLia.Application.Parameters.set_Double(key, Thickness);

            // Adding the current size first makes it the newest history entry before the slots are
            // written.
            AddHistory(SymbolSize);
            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSize";
            ValleLia.Application.Parameters.set_Double(key, SymbolSize);
            int sizeCount = (histories.ToArray()).Length;
            // Writes at most ten slots, holding the newest ten entries. Example with 12 entries:
            // slot 0 gets histories[2] and slot 9 gets histories[11]. With 4 entries, slots 0 to 3
            // get histories[0] to histories[3]. The in-memory list itself is not trimmed.
            for (int i = 0;i < sizeCount;i++)
            {
                if(sizeCount > 10)
                {
                    var history_key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSizetValueHistory.";
                    ValleLia.Application.Parameters.set_Double(history_key + i, histories[sizeCount-10+i]);

                } else
                {
                    var history_key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.SymbolSizetValueHistory.";
                    ValleLia.Application.Parameters.set_Double(history_key + i, histories[i]);
                }
                if (i >= 9) break;
            }
            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Classification";
            ValleLia.Application.Parameters.set_String(key, Classification);
            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.Type";
            ValleLia.Application.Parameters.set_String(key, Type);

            key = "Cmd.Architecture.FireCompartmentPartsCreatePanel.CertificationNumber";
            ValleLia.Application.Parameters.set_String(key, CertificationNumber);
        }

        public void InitContextPanel(FireCompartmentPartsCreatePanel control)
        {
            // Suppression keeps the handlers from echoing values back into the source panel or
            // raising events while they are copied.
            suppressEvent = true;
            CreateType = control.CreateType;
            SetEnabled();
            Thickness = control.Thickness;
            SymbolSize = control.SymbolSize;
            // The source dropdown items are sorted ascending, so this panel's history takes that
            // order rather than the source's recency order.
            foreach (double history in control.symbolSizeValueBox.Items)
            {
                AddHistory(history);
            }
            Classification = control.Classification;
            Type = control.Type;
            CertificationNumber = control.CertificationNumber;

            // Set directly because the suppressed CertificationNumberValueBox_ValueChanged would
            // not forward it to the combo.
            toolGroupComboBox.CertificationNumber = control.CertificationNumber;

            suppressEvent = false;
            // Linked only after suppression ends, so from now on user edits on this panel are
            // mirrored into the source panel.
            ribbonControl = control;

        }

        #region private members

        /// <summary>
        /// Symbol sizes in recency order, oldest first, with no duplicates.
        /// </summary>
        List<double> histories;
        bool suppressEvent = false;
        /// <summary>
        /// The panel that edits are mirrored into. It stays null until InitContextPanel runs.
        /// </summary>
        FireCompartmentPartsCreatePanel ribbonControl;
        FireCompartmentPartsInfos partsInfos;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A repeated value is moved to the newest end rather than added twice. Example: [5, 3]
        /// plus 5 gives [3, 5], and plus 10 gives [3, 5, 10]. The dropdown always shows a sorted
        /// copy, while the list keeps its recency order.
        /// </summary>
        public void AddHistory(double size)
        {
            if (histories.Contains(size))
            {
                histories.Remove(size);
            }
            histories.Add(size);
            // The current value is saved and restored around the rebuild so that clearing the
            // items does not change what the box holds.
            var value = symbolSizeValueBox.ValueDouble;
            symbolSizeValueBox.Items.Clear();
            var temps = new List<double>();
            temps.AddRange(histories);
            temps.Sort();
            foreach(var t in temps)
            {
                symbolSizeValueBox.Items.Add(t);
            }

            symbolSizeValueBox.ValueDouble = value;
        }

        void SetDropDownItems()
        {
            toolGroupComboBox.SetGroupItems(partsInfos);
            SetCertificationNumberItems();
        }

        /// <summary>
        /// Fills the dropdown with the distinct, non-empty certification numbers in first-seen
        /// order. With no parts, the list is left empty.
        /// </summary>
        void SetCertificationNumberItems()
        {
            certificationNumberValueBox.Items.Clear();
            if (partsInfos.PartsInfos.Count == 0) return;

            var pNumbers = new List<string>();
            foreach(var parts in partsInfos.PartsInfos)
            {
                string certificationNumber = parts.CertificationNumber;
                if (string.IsNullOrEmpty(certificationNumber)) continue;
                if (pNumbers.Contains(certificationNumber)) continue;
                pNumbers.Add(certificationNumber);
            }
            certificationNumberValueBox.Items.AddRange(pNumbers);
        }

        void SetEnabled()
        {
            // Thickness is editable only for wall placement.
            bool isEnable = (CreateType == RadioType.Wall);
            thicknessValueBox.Enabled = isEnable;
        }


        /// <summary>
        /// All three radio buttons share this handler. Switching from one button to another changes
        /// two buttons, so it runs twice and RadioChanged is raised twice.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                        ribbonControl.CreateType = CreateType;
                SetEnabled();
                RadioChanged?.Invoke(this, e);
            }
        }

        private void ThicknessValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                    ribbonControl.Thickness = Thickness;
                ParamChanged?.Invoke(this, e);
            }
        }

        private void SymbolSizeValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                    ribbonControl.SymbolSize = SymbolSize;
                ParamChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Wired to both TreeDropDownSelected and ValueChanged on the tree combo. The combo
        /// supplies the certification number for the chosen part.
        /// </summary>
        private void ToolGroupComboBox_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                CertificationNumber = toolGroupComboBox.CertificationNumber;
                // If the classification, type and number do not match a loaded part, the
                // classification is cleared.
                if(!partsInfos.Exists(new FireCompartmentPartsInfo(Classification,Type,CertificationNumber)))
                {
                    Classification = "";
                }
                // Only the classification and type are mirrored here.
                if (ribbonControl != null)
                {
                    ribbonControl.Classification = Classification;
                    ribbonControl.Type = Type;
                }
                ParamChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Runs after the options dialog closes, whatever the result. Reloading the settings and
        /// rebuilding the dropdowns makes part edits made in the dialog show up.
        /// </summary>
        private void SettingButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Application.ShowOptionSettingsDialog("Building", "Treatment material for fire protection compartment penetration");
            partsInfos = new FireCompartmentPartsInfos();
            partsInfos.Load(ValleLia.Application.Settings);
            SetDropDownItems();
        }

        private void CertificationNumberValueBox_ValueChanged(object sender, EventArgs e)
        {
            if (!suppressEvent)
            {
                if (ribbonControl != null)
                    ribbonControl.CertificationNumber = CertificationNumber;
                // Keeps the tree combo in step with a typed or picked certification number.
                // ParamChanged is not raised for this edit.
                toolGroupComboBox.CertificationNumber = CertificationNumber;
            }
        }

        #endregion

        #region initialize
        /// <summary>
        /// Builds the child controls and wires their events. The point button starts checked, and
        /// the tree combo keys its collapse and drop-size state by this panel's parameter prefix.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FireCompartmentPartsCreatePanel));
            this.pointRadioButton = new System.Windows.Forms.RadioButton();
            this.wallRadioButton = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.floorRadioButton = new System.Windows.Forms.RadioButton();
            this.thicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.symbolSizeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.settingButton = new ValleLia.Forms.Controls.FlatButton();
            this.toolGroupComboBox = new ValleLia.Forms.Controls.FireCompartmentPartsTreeComboBox();
            this.certificationNumberValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pointRadioButton
            // 
            resources.ApplyResources(this.pointRadioButton, "pointRadioButton");
            this.pointRadioButton.Checked = true;
            this.pointRadioButton.Name = "pointRadioButton";
            this.pointRadioButton.TabStop = true;
            this.pointRadioButton.UseVisualStyleBackColor = true;
            this.pointRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // wallRadioButton
            // 
            resources.ApplyResources(this.wallRadioButton, "wallRadioButton");
            this.wallRadioButton.Name = "wallRadioButton";
            this.wallRadioButton.UseVisualStyleBackColor = true;
            this.wallRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.floorRadioButton);
            this.panel1.Controls.Add(this.pointRadioButton);
            this.panel1.Controls.Add(this.wallRadioButton);
            this.panel1.Name = "panel1";
            // 
            // floorRadioButton
            // 
            resources.ApplyResources(this.floorRadioButton, "floorRadioButton");
            this.floorRadioButton.Name = "floorRadioButton";
            this.floorRadioButton.UseVisualStyleBackColor = true;
            this.floorRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // thicknessValueBox
            // 
            resources.ApplyResources(this.thicknessValueBox, "thicknessValueBox");
            this.thicknessValueBox.Name = "thicknessValueBox";
            this.thicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.thicknessValueBox.ValueChanged += new System.EventHandler(this.ThicknessValueBox_ValueChanged);
            // 
            // symbolSizeValueBox
            // 
            resources.ApplyResources(this.symbolSizeValueBox, "symbolSizeValueBox");
            this.symbolSizeValueBox.Name = "symbolSizeValueBox";
            this.symbolSizeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Selection;
            this.symbolSizeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.symbolSizeValueBox.ValueChanged += new System.EventHandler(this.SymbolSizeValueBox_ValueChanged);
            // 
            // settingButton
            // 
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ButtonClick += new System.EventHandler(this.SettingButton_ButtonClick);
            // 
            // toolGroupComboBox
            // 
            this.toolGroupComboBox.CertificationNumber = null;
            this.toolGroupComboBox.Classification = null;
            this.toolGroupComboBox.CollapseNamesKey = "Cmd.Architecture.FireCompartmentPartsCreatePanel";
            this.toolGroupComboBox.DropSizeKey = "Cmd.Architecture.FireCompartmentPartsCreatePanel";
            resources.ApplyResources(this.toolGroupComboBox, "toolGroupComboBox");
            this.toolGroupComboBox.Name = "toolGroupComboBox";
            this.toolGroupComboBox.TreeDropDownSelected += new System.EventHandler(this.ToolGroupComboBox_ValueChanged);
            this.toolGroupComboBox.ValueChanged += new System.EventHandler(this.ToolGroupComboBox_ValueChanged);
            // 
            // certificationNumberValueBox
            // 
            resources.ApplyResources(this.certificationNumberValueBox, "certificationNumberValueBox");
            this.certificationNumberValueBox.Name = "certificationNumberValueBox";
            this.certificationNumberValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Selection;
            this.certificationNumberValueBox.ValueChanged += new System.EventHandler(this.CertificationNumberValueBox_ValueChanged);
            // 
            // FireCompartmentPartsCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.certificationNumberValueBox);
            this.Controls.Add(this.thicknessValueBox);
            this.Controls.Add(this.toolGroupComboBox);
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.symbolSizeValueBox);
            this.Controls.Add(this.panel1);
            this.Name = "FireCompartmentPartsCreatePanel";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private RadioButton pointRadioButton;
        private RadioButton wallRadioButton;
        private Panel panel1;
        private ValueBox symbolSizeValueBox;
        private ValueBox thicknessValueBox;
        private FlatButton settingButton;
        private FireCompartmentPartsTreeComboBox toolGroupComboBox;
        private RadioButton floorRadioButton;
        private ValueBox certificationNumberValueBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The try/finally lets the base class dispose even if disposing the components
                // throws.
                try
                {
                    if (components != null)
                        components.Dispose();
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
        #endregion
    }

}
