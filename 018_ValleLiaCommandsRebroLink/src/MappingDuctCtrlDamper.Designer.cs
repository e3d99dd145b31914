using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class MappingDuctCtrlDamper : MappingPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
    {
        public MappingDuctCtrlDamper()
        {
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.dataList = new DuctCtrlDamperDataList();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool flag)
        {
            if (flag)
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
            else
            {
                base.Dispose(false);
            }
        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MappingDuctCtrlDamper));
            this.groupBox3 = new GroupBox();
            this.nameComboBox = new ComboBoxWithHeadline();
            this.typeComboBox = new ComboBoxWithHeadline();
            this.displayLineComboBox = new ComboBoxWithHeadline();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.nameComboBox);
            this.groupBox3.Controls.Add(this.typeComboBox);
            this.groupBox3.Controls.Add(this.displayLineComboBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            componentResourceManager.ApplyResources(this.nameComboBox, "nameComboBox");
            this.nameComboBox.Name = "nameComboBox";
            this.nameComboBox.SelectedIndexChanged += new EventHandler(this.NameComboBox_SelectedIndexChanged);
            componentResourceManager.ApplyResources(this.typeComboBox, "typeComboBox");
            this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeComboBox.Name = "typeComboBox";
            componentResourceManager.ApplyResources(this.displayLineComboBox, "displayLineComboBox");
            this.displayLineComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.displayLineComboBox.Name = "displayLineComboBox";
            componentResourceManager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.groupBox3);
            base.Name = "MappingDuctCtrlDamper";
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public string DamperName
        {
            get
            {
                string text = this.nameComboBox.Text;
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                this.nameComboBox.Text = value;
                GC.KeepAlive(this);
            }
        }

        public string DamperType
        {
            get
            {
                ValueList valueList = ValleLia.Application.ValueLists["DamperType"];
                ValueList valueList_JP = ValleLia.Application.ValueLists_JP["DamperType"];
                if (valueList != null && valueList_JP != null)
                {
                    string result = valueList_JP.get_NameOfValue(valueList.get_ValueOfName(this.typeComboBox.Text));
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return "";
            }
            set
            {
                ValueList valueList = ValleLia.Application.ValueLists["DamperType"];
                ValueList valueList_JP = ValleLia.Application.ValueLists_JP["DamperType"];
                if (valueList != null && valueList_JP != null)
                {
                    this.typeComboBox.Text = valueList.get_NameOfValue(valueList_JP.get_ValueOfName(value));
                }
                GC.KeepAlive(this);
            }
        }

        public string DamperDisplayLines
        {
            get
            {
                string text = this.displayLineComboBox.Text;
                GC.KeepAlive(this);
                return text;
            }
            set
            {
                this.displayLineComboBox.Text = value;
                GC.KeepAlive(this);
            }
        }

        public override void OnInitializeCtrl()
        {
            try
            {
                this.dataList.Load(base.SelectedLanguage);
                ValueList valueList = ValleLia.Application.ValueLists["DamperMarkText"];
                if (valueList != null)
                {
                    this.nameComboBox.Items.AddRange(valueList.GetNameArray());
                }
                valueList = ValleLia.Application.ValueLists["DamperType"];
                if (valueList != null)
                {
                    this.typeComboBox.Items.AddRange(valueList.GetNameArray());
                }
                string item = "あり(実線)";
                this.displayLineComboBox.Items.Add(item);
                item = "あり(破線)";
                this.displayLineComboBox.Items.Add(item);
                item = "なし";
                this.displayLineComboBox.Items.Add(item);
                if (this.nameComboBox.Items.Count > 0)
                {
                    this.nameComboBox.SelectedIndex = 0;
                }
                if (this.displayLineComboBox.Items.Count > 0)
                {
                    this.displayLineComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
        }

        public override PartsFolder GetPartsFolder()
        {
            PartsID partsID = PartsID.GetDuctDamperFolderPartsID();
            PartsID partsIDByLanguage = partsID.GetPartsIDByLanguage(base.SelectedLanguage);
            PartsFolder result;
            if (partsIDByLanguage != null)
            {
                PartsFolder partsFolder = PartsCache.GetPartsFolder(base.Database, partsIDByLanguage.FolderFullID);
                GC.KeepAlive(this);
                result = partsFolder;
            }
            else
            {
                Database database = base.Database;
                PartsFolder partsFolder = PartsCache.GetPartsFolder(database, partsID.FolderFullID);
                GC.KeepAlive(this);
                result = partsFolder;
            }
            return result;
        }

        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider settingsProvider = new SettingsProvider();
            string keyName = "Parametric.名称";
            settingsProvider.set_String(keyName, this.DamperName);
            keyName = "Parametric.ダンパーの種類";
            settingsProvider.set_String(keyName, this.DamperType);
            keyName = "Parametric.羽の表示";
            settingsProvider.set_String(keyName, this.DamperDisplayLines);
            GC.KeepAlive(this);
            return settingsProvider;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            string keyName = "Parametric.名称";
            this.DamperName = @params.GetString(keyName, this.DamperName);
            keyName = "Parametric.ダンパーの種類";
            this.DamperType = @params.GetString(keyName, this.DamperType);
            keyName = "Parametric.羽の表示";
            this.DamperDisplayLines = @params.GetString(keyName, this.DamperDisplayLines);
            GC.KeepAlive(this);
        }

        public override void AcquireParameters(string prmKey)
        {
            this.DamperName = ValleLia.Application.Parameters.GetString(prmKey + "DamperName", this.DamperName);
            this.DamperType = ValleLia.Application.Parameters.GetString(prmKey + "DamperType", this.DamperType);
            this.DamperDisplayLines = ValleLia.Application.Parameters.GetString(prmKey + "DamperDisplayLines", this.DamperDisplayLines);
            GC.KeepAlive(this);
        }

        public override void UpdateParameters(string prmKey)
        {
            ValleLia.Application.Parameters.set_String(prmKey + "DamperName", this.DamperName);
            ValleLia.Application.Parameters.set_String(prmKey + "DamperType", this.DamperType);
            ValleLia.Application.Parameters.set_String(prmKey + "DamperDisplayLines", this.DamperDisplayLines);
            GC.KeepAlive(this);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.nameComboBox, 0);
            list.Add(this.typeComboBox, 0);
            list.Add(this.displayLineComboBox, 0);
            GC.KeepAlive(this);
        }

        private void NameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.dataList != null)
            {
                DuctCtrlDamperData data = this.dataList.GetData(this.nameComboBox.Text);
                if (data != null)
                {
                    this.typeComboBox.SelectedIndex = data.TypeIndex;
                }
                GC.KeepAlive(this);
            }
        }

        private GroupBox groupBox3;

        private ComboBoxWithHeadline nameComboBox;

        private ComboBoxWithHeadline typeComboBox;

        private ComboBoxWithHeadline displayLineComboBox;

        private Container components;

        private DuctCtrlDamperDataList dataList;
    }
}
