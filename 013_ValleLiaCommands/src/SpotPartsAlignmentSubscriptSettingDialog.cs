using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Application = ValleLia.Application;
using Text = ValleLia.Primitives.Text;
using Texts = ValleLia.Commands.LanguageText.SpotPartsAlignmentSubscriptSettingDialog;

namespace ValleLia.Commands
{
    /// <summary>
    /// Drop-down for the subscripts of a parts symbol: up to six rows, each the text of one
    /// subscript, placed at the symbol's text points in order (a row past the points the symbol
    /// has is placed by the view). Every change is reported at once: SubscriptChanged (the
    /// dialog), FirstRowChanged (the first subscript's text as sender) and RowsCountChanged (the
    /// number of subscripts, boxed, as sender). Enter, Escape or leaving the drop-down closes it.
    /// </summary>
    public class SpotPartsAlignmentSubscriptSettingDialog : Form
    {
        private readonly TextBox[] textBoxes = new TextBox[6];
        private readonly List<Text> placements;
        private List<Tuple<string, Text>> subscriptList = new List<Tuple<string, Text>>();

        public event EventHandler FirstRowChanged;
        public event EventHandler RowsCountChanged;
        public event EventHandler SubscriptChanged;

        public SpotPartsAlignmentSubscriptSettingDialog(List<Tuple<string, Text>> subscriptList, List<Text> placements)
        {
            this.placements = placements != null ? new List<Text>(placements) : new List<Text>();
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;

            string[] titles = { Texts.Text01, Texts.Text02, Texts.Text03, Texts.Text04, Texts.Text05, Texts.Text06 };
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = titles.Length, AutoSize = true };
            for (int i = 0; i < titles.Length; i++)
            {
                table.Controls.Add(new Label { Text = titles[i], AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                textBoxes[i] = new TextBox { Width = Application.DpiHelper.ToDevice(120) };
                if (subscriptList != null && i < subscriptList.Count)
                {
                    textBoxes[i].Text = subscriptList[i].Item1;
                }
                textBoxes[i].TextChanged += TextBox_TextChanged;
                table.Controls.Add(textBoxes[i], 1, i);
            }
            Controls.Add(table);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Application.DpiHelper.SetupDefaultFont(this);
            BuildList();
        }

        /// <summary>The subscripts entered, each with the text point it is placed at (null for none).</summary>
        public List<Tuple<string, Text>> SubscriptList
        {
            get { return subscriptList; }
        }

        /// <summary>The rows up to the last one filled in; an empty row between keeps its place.</summary>
        private void BuildList()
        {
            int count = 0;
            for (int i = 0; i < textBoxes.Length; i++)
            {
                if (!string.IsNullOrEmpty(textBoxes[i].Text))
                {
                    count = i + 1;
                }
            }
            List<Tuple<string, Text>> list = new List<Tuple<string, Text>>();
            for (int i = 0; i < count; i++)
            {
                list.Add(new Tuple<string, Text>(textBoxes[i].Text, i < placements.Count ? placements[i] : null));
            }
            subscriptList = list;
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            BuildList();
            SubscriptChanged?.Invoke(this, EventArgs.Empty);
            FirstRowChanged?.Invoke(subscriptList.Count > 0 ? subscriptList[0].Item1 : string.Empty, EventArgs.Empty);
            RowsCountChanged?.Invoke(subscriptList.Count, EventArgs.Empty);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return || keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
        }
    }
}
