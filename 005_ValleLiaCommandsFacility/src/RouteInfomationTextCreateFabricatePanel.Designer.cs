namespace ValleLia.Commands.Facility {
    partial class RouteInfomationTextCreateFabricatePanel {
        private ValleLia.Forms.Controls.FlatButton buttonEditPattern;
        private ValleLia.Forms.Controls.FlatButton buttonOptionSetting;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxPattern;
    }
}
