/*
 * A window that lists entities one per row, showing ID and type name. Each row's Tag holds its
 * DbEntity, and every selection accessor reads the entity back from that Tag. Setting Entities
 * rebuilds the rows. The owning command pushes the drawing's selection in through SelectEntities
 * and reads rows back through ID, IDs and GetSelectedEntities. The select-on-end check box is
 * persisted through AcquireParameters and UpdateParameters under a single key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Window of the dump database command: the entities by ID and type. Double-clicking one
    /// raises DoubleClick (the command dumps it), the delete button raises DeleteEntity for the
    /// selected IDs, and SelectEntityByEnd hands the selected entities back to the selection when
    /// the command ends.
    /// </summary>
    public class DumpDatabasePanel : Form
    {
        /// <summary>
        /// This declaration hides Control.DoubleClick. The event is raised from the list view only,
        /// only when a row is selected, and with this form as the sender.
        /// </summary>
        public new event EventHandler DoubleClick;
        public event EventHandler DeleteEntity;

        private ListView listView;
        private CheckBox selectByEndCheckBox;
        /// <summary>
        /// The field starts empty and the setter replaces null with an empty collection, so
        /// UpdateList never iterates null.
        /// </summary>
        private DbEntities entities = new DbEntities();

        public DumpDatabasePanel()
        {
            this.SuspendLayout();
            this.listView = new ListView();
            this.listView.View = View.Details;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Columns.Add("ID", 80);
            this.listView.Columns.Add("種類", 240);
            this.listView.Dock = DockStyle.Fill;
            this.listView.DoubleClick += (s, e) => { if (this.listView.SelectedItems.Count > 0) DoubleClick?.Invoke(this, e); };
            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 30;
            this.selectByEndCheckBox = new CheckBox();
            this.selectByEndCheckBox.Text = "終了時に選択";
            this.selectByEndCheckBox.SetBounds(4, 4, 120, 21);
            Button deleteButton = new Button();
            deleteButton.Text = "削除";
            deleteButton.SetBounds(128, 3, 75, 23);
            deleteButton.Click += (s, e) => { if (this.listView.SelectedItems.Count > 0) DeleteEntity?.Invoke(this, e); };
            bottom.Controls.Add(this.selectByEndCheckBox);
            bottom.Controls.Add(deleteButton);
            this.Controls.Add(this.listView);
            this.Controls.Add(bottom);
            this.ClientSize = new System.Drawing.Size(360, 420);
            this.ShowInTaskbar = false;
            this.Name = "DumpDatabasePanel";
            this.Text = "データベース";
            this.ResumeLayout(false);
        }

        public DbEntities Entities
        {
            get { return this.entities; }
            set
            {
                this.entities = value ?? new DbEntities();
                UpdateList();
            }
        }

        /// <summary>
        /// This class only stores the value and never reads it.
        /// </summary>
        public PartsSheets PartsSheets { get; set; }

        public bool SelectEntityByEnd
        {
            get { return this.selectByEndCheckBox.Checked; }
        }

        /// <summary>ID of the first selected entity; 0 when none is selected.</summary>
        public uint ID
        {
            // With several rows selected, the ID comes from the first item in SelectedItems.
            get { return (this.listView.SelectedItems.Count > 0) ? ((DbEntity)this.listView.SelectedItems[0].Tag).ID : 0; }
        }

        public List<uint> IDs
        {
            get
            {
                List<uint> ids = new List<uint>();
                foreach (ListViewItem item in this.listView.SelectedItems)
                {
                    ids.Add(((DbEntity)item.Tag).ID);
                }
                return ids;
            }
        }

        public DbEntities GetSelectedEntities()
        {
            DbEntities selected = new DbEntities();
            foreach (ListViewItem item in this.listView.SelectedItems)
            {
                selected.Add((DbEntity)item.Tag);
            }
            return selected;
        }

        /// <summary>
        /// Selects the rows of the given entity IDs (the drawing's selection); with
        /// ensureVisible the first of them is scrolled into view.
        /// </summary>
        public void SelectEntities(IEnumerable<uint> ids, bool ensureVisible)
        {
            // The set makes each row's test a constant-time lookup, and duplicate IDs in the input
            // are harmless. Rows not in the set are deselected, so the list's selection is
            // replaced rather than extended.
            HashSet<uint> set = new HashSet<uint>(ids);
            ListViewItem first = null;
            foreach (ListViewItem item in this.listView.Items)
            {
                item.Selected = set.Contains(((DbEntity)item.Tag).ID);
                if (item.Selected && first == null)
                {
                    first = item;
                }
            }
            if (ensureVisible && first != null)
            {
                first.EnsureVisible();
            }
        }

        public void UpdateList()
        {
            // BeginUpdate and EndUpdate keep the list from repainting for each row added. Clearing
            // the items also drops the current selection.
            this.listView.BeginUpdate();
            this.listView.Items.Clear();
            foreach (DbEntity entity in this.entities.Values)
            {
                // Rows follow the order of entities.Values.
                ListViewItem item = new ListViewItem(new string[] { entity.ID.ToString(), entity.GetType().Name });
                item.Tag = entity;
                this.listView.Items.Add(item);
            }
            this.listView.EndUpdate();
        }

        public virtual void AcquireParameters()
        {
            // The check box is off when no value has been stored.
            this.selectByEndCheckBox.Checked = Parameters.GetBoolean("CmdPanel.Common.DumpDatabasePanel.SelectEntityByEnd", false);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Boolean("CmdPanel.Common.DumpDatabasePanel.SelectEntityByEnd", SelectEntityByEnd);
        }
    }
}
