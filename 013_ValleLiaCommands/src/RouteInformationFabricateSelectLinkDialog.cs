/*
 * Lets the user pick one property ID from a given list, showing each ID by its PropertyInfos name
 * where one exists. propertyIDs and the list box items stay in the same order, and PropertyID
 * converts between a selected index and an ID in both directions. The dialog returns OK from the
 * OK button or a double click, and the OK button is enabled only while something is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Application = ValleLia.Application;

namespace ValleLia.Commands
{
    /// <summary>
    /// Picks the property a link of a fabrication text shows, among the properties given (listed
    /// by name). OK is enabled while one is chosen; a double click chooses and closes.
    /// </summary>
    public class RouteInformationFabricateSelectLinkDialog : Form
    {
        /// <summary>
        /// Index i here matches list box item i, and both stay fixed after construction.
        /// </summary>
        private readonly List<string> propertyIDs;
        private readonly ListBox listBox = new ListBox();
        private readonly Button okButton = new Button();

        public RouteInformationFabricateSelectLinkDialog(List<string> propertyIDs)
        {
            // A null list counts as empty, which gives an empty list box and an OK button that
            // stays disabled.
            this.propertyIDs = propertyIDs ?? new List<string>();
            Text = "リンクする項目";
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(Application.DpiHelper.ToDevice(260), Application.DpiHelper.ToDevice(320));

            listBox.Dock = DockStyle.Fill;
            foreach (string id in this.propertyIDs)
            {
                PropertyInfo info = Application.PropertyInfos[id];
                // Shows the ID itself when the property is not found or has an empty name.
                listBox.Items.Add(info != null && !string.IsNullOrEmpty(info.Name) ? info.Name : id);
            }
            listBox.SelectedIndexChanged += (sender, e) => okButton.Enabled = listBox.SelectedIndex >= 0;
            listBox.DoubleClick += (sender, e) =>
            {
                if (listBox.SelectedIndex >= 0)
                {
                    // Setting DialogResult closes the modal dialog with the same result as the OK
                    // button.
                    DialogResult = DialogResult.OK;
                }
            };

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel };
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Enabled = false;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.Add(listBox);
            Controls.Add(buttons);
            Application.DpiHelper.SetupDefaultFont(this);
        }

        /// <summary>The property chosen; setting it selects that property when it is listed.</summary>
        public string PropertyID
        {
            get { return listBox.SelectedIndex >= 0 ? propertyIDs[listBox.SelectedIndex] : null; }
            // IndexOf gives -1 for an ID not in the list, which leaves nothing selected.
            set { listBox.SelectedIndex = propertyIDs.IndexOf(value); }
        }
    }
}
