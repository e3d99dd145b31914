/*
 * Lets the user pick one named beam penetration area setting from those loaded out of the
 * application settings, and remembers the chosen name in Parameters. LoadSettings fills the
 * drop-down and reselects the previous name, AcquireParameters restores the saved name, and
 * SelectedSetting looks the chosen name up in the loaded settings. The button opens the options
 * dialog and then reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing {
    public partial class BeamPenetrationViewportCreateSettingPanel : UserControl, ICommandChildPanel {
        public BeamPenetrationArea SelectedSetting {
            get {
                return this.settings.GetBeamPenetrationArea(this.SelectedSettingName);
            }
        }

        /// <summary>
        /// Setting a name that is not in the list selects the first entry instead, and with no
        /// entries it clears the selection.
        /// </summary>
        public string SelectedSettingName {
            get {
                return this.settingValueBox.Value;
            }
            set {
                var index = this.settingValueBox.IndexOfValue(value);
                if( index >= 0 ) {
                    this.settingValueBox.SelectedIndex = index;
                }
                else if( this.settingValueBox.Items.Count >= 1 ) {
                    this.settingValueBox.SelectedIndex = 0;
                }
                else {
                    this.settingValueBox.SelectedIndex = -1;
                }
            }
        }
        
        public BeamPenetrationViewportCreateSettingPanel() {
            try {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.LoadSettings();
                this.Text = "梁貫通の設定";
            }
            catch {
                this.Dispose(true);
                
                throw;
            }
        }
        
        /// <summary>
        /// If the saved name is not in the list, the setter selects the first entry.
        /// </summary>
        public virtual void AcquireParameters() {
            string currentName = "";
            this.SelectedSettingName = Parameters.GetString("BeamPenetrationAreaSetting.CurrentSetting", currentName);
        }
        
        public virtual void UpdateParameters() {
            Parameters.set_Item("BeamPenetrationAreaSetting.CurrentSetting", this.SelectedSettingName);
        }
        
        public void LoadSettings() {
            // The name is read before the items are cleared, then applied again so the selection
            // survives a reload; if that name no longer exists, the first setting is chosen. The
            // box is disabled when there are no settings.
            var currentName = this.SelectedSettingName;
            this.settings = new BeamPenetrationAreaSettings();
            this.settings.Load(ValleLia.Application.Settings);
            this.settingValueBox.Items.Clear();
            this.settingValueBox.Items.AddRange(this.settings.SettingNameList);
            this.settingValueBox.Enabled = !(this.settingValueBox.Items.Count < 1);
            this.SelectedSettingName = currentName;
        }
        
        /// <summary>
        /// Settings are reloaded afterwards so that changes made in the dialog show.
        /// </summary>
        private void SettingButtonClick(System.Object sender, System.EventArgs e) {
            ValleLia.Application.ShowOptionSettingsDialog("スリーブ", "梁貫通");
            this.LoadSettings();
        }
        
        /// <summary>
        /// Replaced by a fresh instance on each LoadSettings call, and SelectedSetting reads from
        /// it.
        /// </summary>
        private ValleLia.Tools.BeamPenetrationAreaSettings settings;
    }
}
