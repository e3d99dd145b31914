/*
 * A Windows Forms panel that holds one circuit-number button and exposes that button's
 * circuit-number data as properties: board name, circuit type, name, three subscripts, the name
 * history and the board list. The constructor loads circuit-type settings from the command's
 * document settings and fills the subscript dropdowns from an application value list.
 * AcquireParameters and UpdateParameters move the same fields between the button and stored
 * parameters under one key prefix. A panel set up with InitContextPanel copies another panel's
 * state and then pushes its own button changes to that panel instead of raising ParamChanged.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    public class ElectricWireSymbolCreateSettingPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Prefix for every parameter key this panel reads and writes, so board name is stored
        /// under "CmdPanel.Electric.WiringPanel.BoardName".
        /// </summary>
        private const string CmdParamName = "CmdPanel.Electric.WiringPanel";

        /// <summary>
        /// The only child control; every property below reads from or writes to it, so the panel
        /// holds no circuit-number state of its own.
        /// </summary>
        private ValleLia.Forms.Controls.ElectricCircuitNumberInfoButton circuitNumberInfoButton;

        private IContainer components;

        private ElectricCommand command;

        /// <summary>
        /// Set only by InitContextPanel; when it is non-null, button changes are copied to that
        /// panel and ParamChanged is not raised.
        /// </summary>
        private ElectricWireSymbolCreateSettingPanel contextRibbon;

        /// <summary>
        /// Raised with null event args when the button's info changes and no contextRibbon is set.
        /// </summary>
        public event EventHandler ParamChanged;

        public ElectricCircuitNumberInfoEx CircuitNumberInfo
        {
            get
            {
                return circuitNumberInfoButton.CircuitNumberInfo;
            }
            set
            {
                circuitNumberInfoButton.CircuitNumberInfo = value;
            }
        }

        public string BoardName
        {
            get
            {
                return CircuitNumberInfo.ParentBoardName;
            }
            set
            {
                // Reads the whole info, changes one field, and assigns the whole value back so the
                // button's own setter runs; the other single-field setters follow the same
                // pattern.
                var info = CircuitNumberInfo;
                info.ParentBoardName = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public ElectricCircuitType CircuitType
        {
            get
            {
                return CircuitNumberInfo.CircuitType;
            }
            set
            {
                var info = CircuitNumberInfo;
                info.CircuitType = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public string CircuitNumberName
        {
            get
            {
                return CircuitNumberInfo.CircuitNumberName;
            }
            set
            {
                var info = CircuitNumberInfo;
                info.CircuitNumberName = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public string CircuitNumberSubScript
        {
            get
            {
                return CircuitNumberInfo.CircuitNumberSubScript;
            }
            set
            {
                var info = CircuitNumberInfo;
                info.CircuitNumberSubScript = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public string CircuitNumberSubScript2
        {
            get
            {
                return circuitNumberInfoButton.CircuitNumberInfo.CircuitNumberSubScript2;
            }
            set
            {
                var info = circuitNumberInfoButton.CircuitNumberInfo;
                info.CircuitNumberSubScript2 = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public string CircuitNumberSubScript3
        {
            get
            {
                return circuitNumberInfoButton.CircuitNumberInfo.CircuitNumberSubScript3;
            }
            set
            {
                var info = circuitNumberInfoButton.CircuitNumberInfo;
                info.CircuitNumberSubScript3 = value;
                circuitNumberInfoButton.CircuitNumberInfo = info;
            }
        }

        public List<string> CircuitNumberNameHistory
        {
            get
            {
                return circuitNumberInfoButton.CircuitNumberNameList;
            }
            set
            {
                this.circuitNumberInfoButton.CircuitNumberNameList = value;
            }
        }

        public List<string> BoardNameList
        {
            get
            {
                return circuitNumberInfoButton.ParentBoardNameList;
            }
            set
            {
                this.circuitNumberInfoButton.ParentBoardNameList = value;
            }
        }

        public ElectricWireSymbolCreateSettingPanel(ElectricCommand command)
        {
            InitializeComponent();
            // Runs after InitializeComponent so the default font is applied to controls that
            // already exist.
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            Text = "Setting";
            this.command = command;
            contextRibbon = null;


            var modify = new ElectricCircuitTypeSetting();
            var section = "ElectricCircuitTypeSetting.";
            // The section string is passed as a key prefix into the document settings; the same
            // prefix is used again when the board dialog is opened.
            modify.Load(command.DocumentSettings, section);
            circuitNumberInfoButton.CircuitTypeSetting = modify;

            //回路番号数値リスト
            var vlName = "CircuitNumberSubScript";
            var vl = Application.ValueLists[vlName];
            // If the "CircuitNumberSubScript" value list does not exist, the subscript dropdowns
            // keep whatever lists the button already has.
            if (vl != null)
            {
                var vlist = new List<string>();
                foreach (var val in vl)
                {
                    vlist.Add(val.Name);

                }

                // One list instance is shared by all three subscript dropdowns, so they offer the
                // same choices.
                circuitNumberInfoButton.CircuitNumberSubScriptList = vlist;
                circuitNumberInfoButton.CircuitNumberSubScript2List = vlist;
                circuitNumberInfoButton.CircuitNumberSubScript3List = vlist;

            }
        }

        /// <summary>
        /// The container is disposed only on explicit disposal; the finally block makes sure
        /// base.Dispose still runs if disposing the container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                   new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireSymbolCreateSettingPanel));
            this.circuitNumberInfoButton = new ValleLia.Forms.Controls.ElectricCircuitNumberInfoButton();
            this.SuspendLayout();
            // circuitNumberInfoButton
            resources.ApplyResources(this.circuitNumberInfoButton, "circuitNumberInfoButton");
            this.circuitNumberInfoButton.Name = "circuitNumberInfoButton";

            this.circuitNumberInfoButton.LoadDropDownButtonClicked += CircuitNumberInfoButton_LoadDropDownButtonClicked;
            this.circuitNumberInfoButton.CircuitNumberInfoChanged += CircuitNumberInfoButton_CircuitNumberInfoChanged;
            // ElectricWireSymbolCreateSettingPanel
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.circuitNumberInfoButton);
            this.Name = "ElectricWireSymbolCreateSettingPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Changes go to exactly one place: to the linked panel when there is one, otherwise to
        /// ParamChanged subscribers.
        /// </summary>
        void CircuitNumberInfoButton_CircuitNumberInfoChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.CircuitNumberInfo = CircuitNumberInfo;
            }
            else
            {
                if (ParamChanged != null)
                {
                    ParamChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Opens the board management dialog modally, seeded with the button's current info, and
        /// copies the selected circuit back only when the user presses OK.
        /// </summary>
        void CircuitNumberInfoButton_LoadDropDownButtonClicked(object sender, EventArgs e)
        {

            var valuelistName = "ExtendedDecoration";
            // Unlike the constructor, this setting is built from the "ExtendedDecoration" value
            // list before the stored values are loaded.
            var modify = new ElectricCircuitTypeSetting(Application.ValueLists[valuelistName]);
            string section = "ElectricCircuitTypeSetting.";
            modify.Load(command.DocumentSettings, section);

            ElectricBoardManagementInfo boardManagementInfo = null;
            var bm = command.GetElectricBoardManagementInfoEntity();
            // With no board-management entity, the dialog receives null board info.
            if (bm != null)
            {
                boardManagementInfo = bm.GetElectricBoardManagementInfo();
            }

            var dlg = new BoardManagementDialog(command, true, modify);
            // The dialog loads its stored parameters first, so the explicit assignments after this
            // line override anything it loaded.
            dlg.AcquireParameters();
            dlg.BoardTypeSetting = command.ElectricBoardTypeSetting;
            dlg.BoardManagementInfo = boardManagementInfo;
            var btn = circuitNumberInfoButton;
            dlg.SecondaryTablePanel.CircuitNumberInfo = btn.CircuitNumberInfo;
            var result = Application.ModalDialog.Show(dlg, "Cmd.Electric.BoardManagementDialog", true);

            if (result == DialogResult.OK)
            {
                circuitNumberInfoButton.CircuitNumberInfo = dlg.SecondaryTablePanel.SelectedCircuitNumberInfo;
            }

            // Runs whatever the dialog result was, so the dialog's own parameters are saved even
            // when the user cancels.
            dlg.UpdateParameters();

        }

        /// <summary>
        /// Builds a fresh info from stored parameters and replaces the button's info with it; the
        /// name history is read from a count key followed by indexed keys.
        /// </summary>
        public virtual void AcquireParameters()
        {
            var info = new ElectricCircuitNumberInfoEx();
            var boardName = "";
            var paramBoardName = CmdParamName + ".BoardName";
            boardName = Parameters.GetString(paramBoardName, boardName);
            // An empty stored board name leaves the new info's default board name in place instead
            // of setting it to an empty string.
            if (string.IsNullOrEmpty(boardName) == false)
            {
                info.ParentBoardName = boardName;
            }

            //回路種類
            var circuitType = ElectricCircuitType.Ac;
            var paramCircuitType = CmdParamName + ".CircuitType";
            // Falls back to Ac when no circuit type is stored; UpdateParameters writes this value
            // as the enum member's name.
            circuitType = Parameters.GetEnum(paramCircuitType, circuitType);
            info.CircuitType = circuitType;

            //回路番号名称履歴
            var circuitNumberNameHistories = new List<string>();
            var paramCircuitNumberNameHistoriesCount = CmdParamName + ".CircuitNumberNameHistoriesCount";
            var circuitNumberNameHistoriesCount = Parameters.GetInt32(paramCircuitNumberNameHistoriesCount, 0);
            // With a stored count of 3, the keys ".CircuitNumberNameHistory.0" through
            // ".CircuitNumberNameHistory.2" are read; a count of 0 gives an empty history.
            for (var i = 0; i < circuitNumberNameHistoriesCount; i++)
            {
                var circuitNumberNameHistoriesValue = "";
                var paramCircuitNumberNameHistory = CmdParamName + ".CircuitNumberNameHistory.";
                circuitNumberNameHistoriesValue = Parameters.GetString(paramCircuitNumberNameHistory + i, circuitNumberNameHistoriesValue);
                circuitNumberNameHistories.Add(circuitNumberNameHistoriesValue);
            }
            // The history list is assigned before the info, and the info is assigned once at the
            // end, so the button gets the complete value in a single assignment.
            circuitNumberInfoButton.CircuitNumberNameList = circuitNumberNameHistories;

            var circuitNumberName = "";
            var paramCircuitNumberName = CmdParamName + ".CircuitNumberName";
            info.CircuitNumberName = Parameters.GetString(paramCircuitNumberName, circuitNumberName);

            //回路番号下付1
            var circuitNumberSubScript = "";
            var paramCircuitNumberSubScript = CmdParamName + ".CircuitNumberSubScript";
            info.CircuitNumberSubScript = Parameters.GetString(paramCircuitNumberSubScript, circuitNumberSubScript);

            //回路番号下付2
            var circuitNumberSubScript2 = "";
            var paramCircuitNumberSubScript2 = CmdParamName + ".CircuitNumberSubScript2";
            info.CircuitNumberSubScript2 = Parameters.GetString(paramCircuitNumberSubScript2, circuitNumberSubScript2);

            //回路番号下付3
            var circuitNumberSubScript3 = "";
            var paramCircuitNumberSubScript3 = CmdParamName + ".CircuitNumberSubScript3";
            info.CircuitNumberSubScript3 = Parameters.GetString(paramCircuitNumberSubScript3, circuitNumberSubScript3);

            circuitNumberInfoButton.CircuitNumberInfo = info;
        }

        /// <summary>
        /// Writes the button's current values back under the same keys AcquireParameters reads, so
        /// a later AcquireParameters call restores this state.
        /// </summary>
        public virtual void UpdateParameters()
        {
            var info = CircuitNumberInfo;

            //盤名称
            var paramBoardName = CmdParamName + ".BoardName";
            Parameters.set_String(paramBoardName, info.ParentBoardName);

            //回路種類
            var paramCircuitType = CmdParamName + ".CircuitType";
            var circuitType = (ElectricCircuitType)info.CircuitType;
            Parameters.set_String(paramCircuitType, circuitType.ToString());

            //回路番号名称履歴
            var circuitNumberNameHistories = CircuitNumberNameHistory;
            // The history saved is capped at 20 entries: with 25 names, the count is written as 20
            // and only indices 0 to 19 are stored. Keys left over from an earlier, longer history
            // are not deleted, but AcquireParameters never reads past the count.
            var count = System.Math.Min(circuitNumberNameHistories.Count, 20);
            var paramCircuitNumberNameHistoriesCount = CmdParamName + ".CircuitNumberNameHistoriesCount";
            Parameters.set_Int32(paramCircuitNumberNameHistoriesCount, count);
            for (var i = 0; i < count; i++)
            {
                var paramCircuitNumberNameHistory = CmdParamName + ".CircuitNumberNameHistory.";
                Parameters.set_String(paramCircuitNumberNameHistory + i, circuitNumberNameHistories[i]);
            }

            //回路番号名称
            var paramCircuitNumberName = CmdParamName + ".CircuitNumberName";
            Parameters.set_String(paramCircuitNumberName, info.CircuitNumberName);

            //回路番号下付1
            var paramCircuitNumberSubScript = CmdParamName + ".CircuitNumberSubScript";
            Parameters.set_String(paramCircuitNumberSubScript, info.CircuitNumberSubScript);

            //回路番号下付2
            var paramCircuitNumberSubScript2 = CmdParamName + ".CircuitNumberSubScript2";
            Parameters.set_String(paramCircuitNumberSubScript2, info.CircuitNumberSubScript2);

            //回路番号下付3
            var paramCircuitNumberSubScript3 = CmdParamName + ".CircuitNumberSubScript3";
            Parameters.set_String(paramCircuitNumberSubScript3, info.CircuitNumberSubScript3);

        }

        /// <summary>
        /// Adds the current circuit-number name to the button's history list; UpdateParameters must
        /// run afterwards for the new entry to be stored.
        /// </summary>
        public void AddCircuiteNumberNameHistory()
        {
            //回路番号名称履歴
            var name = CircuitNumberInfo.CircuitNumberName;
            circuitNumberInfoButton.AddCircuitNumberNameHistory(name);
        }

        /// <summary>
        /// Loads the stored parameters first, then overwrites the lists and the info with the other
        /// panel's values, so the other panel's state takes precedence. contextRibbon is set last,
        /// so any change event raised during these assignments goes to ParamChanged rather than
        /// back to the other panel.
        /// </summary>
        public void InitContextPanel(ElectricWireSymbolCreateSettingPanel control)
        {

            AcquireParameters();
            BoardNameList = control.BoardNameList;
            CircuitNumberNameHistory = control.CircuitNumberNameHistory;
            CircuitNumberInfo = control.CircuitNumberInfo;

            contextRibbon = control;

        }
    }
}
