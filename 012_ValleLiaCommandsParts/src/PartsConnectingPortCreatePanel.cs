/*
 * Provides the panel where the user picks a port's connect type with four radio buttons and
 * chooses a purpose and a size category from lists. Each connect type keeps its own remembered
 * settings in Application.Parameters, keyed by the type's enum name. On a type change,
 * radioButton_CheckedChanged saves the previous type's values, refills the lists for the new type,
 * restores its values into this panel and the shared size panel, and raises CheckedChanged.
 * AcquireParameters restores the last connect type, which starts this cycle, and UpdateParameters
 * stores the current one.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class PartsConnectingPortCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Type whose settings are currently loaded. It is compared against ConnectType so that the
        /// several CheckedChanged events fired by one switch run the reload only once.
        /// </summary>
        private PartsConnectingPort.ConnectingTypes type;
        /// <summary>
        /// Size panel supplied by the command; its values are saved and restored together with this
        /// panel's values for each type.
        /// </summary>
        private PartsConnectingPortCreateSizePanel panelSize;
        public PartsConnectingPort.ConnectingTypes ConnectType
        {
            // Reports the first checked button in this order, or None when no button is checked.
            get
            {
                if (radioButtonPipe.Checked) return PartsConnectingPort.ConnectingTypes.Pipe;
                if (radioButtonDuct.Checked) return PartsConnectingPort.ConnectingTypes.Duct;
                if (radioButtonElectric3D.Checked) return PartsConnectingPort.ConnectingTypes.Electric;
                if (radioButtonElectricWire.Checked) return PartsConnectingPort.ConnectingTypes.ElectricWire;
                return PartsConnectingPort.ConnectingTypes.None;
            }
            set
            {
                // All buttons are cleared first so that None leaves nothing checked. Each change
                // raises radioButton_CheckedChanged, which reloads only when the derived type
                // differs from the field.
                radioButtonPipe.Checked = false;
                radioButtonDuct.Checked = false;
                radioButtonElectric3D.Checked = false;
                radioButtonElectricWire.Checked = false;
                switch (value)
                {
                    case PartsConnectingPort.ConnectingTypes.Pipe:
                        radioButtonPipe.Checked = true;
                        break;
                    case PartsConnectingPort.ConnectingTypes.Duct:
                        radioButtonDuct.Checked = true;
                        break;
                    case PartsConnectingPort.ConnectingTypes.Electric:
                        radioButtonElectric3D.Checked = true;
                        break;
                    case PartsConnectingPort.ConnectingTypes.ElectricWire:
                        radioButtonElectricWire.Checked = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Raised after a type switch has finished reloading the lists and sizes.
        /// </summary>
        public event EventHandler CheckedChanged;
        public string PurposeName
        {
            get
            {
                return comboBoxPurposeName.Value;
            }
            set
            {
                comboBoxPurposeName.Value = value;
                // If the assigned value leaves no selection, such as a stored name not in the list
                // or an empty default, the first item is picked when the list has any.
                if (comboBoxPurposeName.SelectedIndex < 0 && comboBoxPurposeName.Items.Count > 0)
                {
                    comboBoxPurposeName.SelectedIndex = 0;
                }
            }
        }
        public string SizeCategory
        {
            get
            {
                return comboBoxSizeCategory.Value;
            }
            set
            {
                comboBoxSizeCategory.Value = value;
                if (comboBoxSizeCategory.SelectedIndex < 0 && comboBoxSizeCategory.Items.Count > 0)
                {
                    comboBoxSizeCategory.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// If setup fails, the partly built control is disposed before the exception is passed on.
        /// </summary>
        public PartsConnectingPortCreatePanel(PartsConnectingPortCreateSizePanel panelSize)
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                Text = "接続口\nの設定";
                this.panelSize = panelSize;
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        public bool IsPipe()
        {
            return ConnectType == PartsConnectingPort.ConnectingTypes.Pipe;
        }
        public bool IsDuct()
        {
            return ConnectType == PartsConnectingPort.ConnectingTypes.Duct;
        }
        public bool IsElectric3D()
        {
            return ConnectType == PartsConnectingPort.ConnectingTypes.Electric;
        }
        public bool IsElectricWire()
        {
            return ConnectType == PartsConnectingPort.ConnectingTypes.ElectricWire;
        }
        public virtual void AcquireParameters()
        {
            // Restores the type with Pipe as the default. Setting it fires the radio handler,
            // which loads that type's stored settings.
            var key = @"CmdPanel.General.PartsConnectingPortCreatePanel.ConnectType";
            ConnectType = Application.Parameters.GetEnum(key, PartsConnectingPort.ConnectingTypes.Pipe);
        }
        /// <summary>
        /// Saves this panel's and the size panel's values under keys ending in the given type name,
        /// for example "...PurposeName.Pipe".
        /// </summary>
        public void UpdateParameters(string key)
        {
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreatePanel.PurposeName." + key, PurposeName);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreatePanel.SizeCategory." + key, SizeCategory);
            Application.Parameters.set_Double("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size1." + key, panelSize.Size1);
            Application.Parameters.set_Double("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size2." + key, panelSize.Size2);
            Application.Parameters.set_Double("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size3." + key, panelSize.Size3);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreateSizePanel.ConnectTypeName." + key, panelSize.ConnectTypeName);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreateSizePanel.CanvasTypeName." + key, panelSize.CanvasTypeName);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreateSizePanel.InsertTypeName." + key, panelSize.InsertTypeName);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreateSizePanel.FlowDirection." + key, panelSize.FlowDirection);
            Application.Parameters.set_Double("CmdPanel.General.PartsConnectingPortCreateSizePanel.InsertLength." + key, panelSize.InsertLength);
            Application.Parameters.set_String("CmdPanel.General.PartsConnectingPortCreateSizePanel.PipeTypeName." + key, panelSize.PipeTypeName);
        }
        public virtual void UpdateParameters()
        {
            var key = @"CmdPanel.General.PartsConnectingPortCreatePanel.ConnectType";
            Application.Parameters.SetValue(key, ConnectType);
            // The int round trip yields the same enum value, so the key is the type's name.
            int index = (int)ConnectType;
            UpdateParameters(((PartsConnectingPort.ConnectingTypes)index).ToString());
        }
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
        }
        public void comboBoxSizeCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Wire ports have no size category, so the size panel gets an empty one.
            if(IsElectricWire())
            {
                panelSize.SetSizeCategory("");
            }
            else
            {
                panelSize.SetSizeCategory(SizeCategory);
            }
        }
        public void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (type != ConnectType)
            {
                // The outgoing type's values are saved before the new type's values are loaded; a
                // None type has nothing to save.
                if (type != PartsConnectingPort.ConnectingTypes.None)
                {
                    UpdateParameters(type.ToString());
                }
                string key = ConnectType.ToString();
                type = ConnectType;
                // The size panel learns the new type before any of its values are restored.
                panelSize.ConnectType = type;
                comboBoxPurposeName.Items.Clear();
                // Purpose choice is open only for pipe and duct, but both electric types still
                // list the electric purposes.
                comboBoxPurposeName.Enabled = (!IsElectric3D() && !IsElectricWire());
                foreach (PurposeCategory cg in Application.PurposeList)
                {
                    // Purpose categories are picked by kind: pipe takes kind 配管, duct takes ダクト,
                    // and both electric types take 電気.
                    if ((IsPipe() && cg.Kind == "配管") || (IsDuct() && cg.Kind == "ダクト") || ((IsElectric3D() || IsElectricWire()) && cg.Kind == "電気"))
                    {
                        foreach(PurposeItem pi in cg)
                        {
                            var item = new ValueListItem();
                            item.Value = pi.Name;
                            item.Name =  pi.DisplayName;
                            comboBoxPurposeName.Items.Add(item);
                        }
                    }
                }
                PurposeName = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreatePanel.PurposeName." + key, "");

                // The size category box is hidden for wire ports but still filled below.
                comboBoxSizeCategory.Visible = (!IsElectricWire());

                comboBoxSizeCategory.Items.Clear();

                // Size categories for the type come from the value list named ChainedSizeCategory
                // plus the type name; with no such list the box stays empty.
                var vl = Application.ValueLists["ChainedSizeCategory." + key];
                if (vl != null)
                {
                    for (int i = 0; i < vl.Count; i++)
                    {
                        comboBoxSizeCategory.Items.Add(vl[i]);
                    }
                }
                SizeCategory = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreatePanel.SizeCategory." + key, "");

                // Called directly so the size panel gets the restored category before its sizes
                // are restored.
                comboBoxSizeCategory_SelectedIndexChanged(null, null);
                panelSize.Size1 = Application.Parameters.GetDouble("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size1." + key, 0);
                panelSize.Size2 = Application.Parameters.GetDouble("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size2." + key, 0);
                panelSize.Size3 = Application.Parameters.GetDouble("CmdPanel.General.PartsConnectingPortCreateSizePanel.Size3." + key, 0);
                panelSize.ConnectTypeName = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreateSizePanel.ConnectTypeName." + key, "");
                panelSize.CanvasTypeName = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreateSizePanel.CanvasTypeName." + key, "");
                panelSize.InsertTypeName = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreateSizePanel.InsertTypeName." + key, "");
                panelSize.FlowDirection = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreateSizePanel.FlowDirection." + key, "");
                panelSize.InsertLength = Application.Parameters.GetDouble("CmdPanel.General.PartsConnectingPortCreateSizePanel.InsertLength." + key, 0);
                panelSize.PipeTypeName = Application.Parameters.GetString("CmdPanel.General.PartsConnectingPortCreateSizePanel.PipeTypeName." + key, "");
                // Lets the command refresh its operation message for the new type.
                CheckedChanged?.Invoke(this, e);
            }
        }
    }
}
