/*
 * A form that shows entities in a list box on the left and the chosen entity's properties in a
 * property grid on the right. All three SetList overloads reduce their input to a DbEntities and
 * end in the collection overload. That overload fills the list box and titles the form with the
 * count. It then selects the first row, whose SelectedIndexChanged handler puts that entity in the
 * grid. Closing the form reports to the owning command through PanelClosed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using static ValleLia.Application;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Window of the dump entity command: the entities handed to it, listed by type and ID, and
    /// the properties of the one chosen in a property grid. Closing it tells the command, which
    /// ends when its last window closes.
    /// </summary>
    public class DumpEntityPanel : Form
    {
        private readonly DumpEntity command;
        private readonly PartsSheets partsSheets;
        private ListBox listBox;
        private PropertyGrid propertyGrid;
        private CheckBox markCheckBox;
        private SplitContainer splitContainer;

        public DumpEntityPanel(PartsSheets partsSheets, DumpEntity command)
        {
            this.partsSheets = partsSheets;
            this.command = command;
            InitializeComponent();
        }

        /// <summary>
        /// The mark check box starts disabled, and only MarkSizeEnable turns it on.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.splitContainer = new SplitContainer();
            this.splitContainer.Dock = DockStyle.Fill;
            this.listBox = new ListBox();
            this.listBox.Dock = DockStyle.Fill;
            this.listBox.SelectedIndexChanged += (s, e) => this.propertyGrid.SelectedObject = (this.listBox.SelectedItem as Item)?.Entity;
            this.propertyGrid = new PropertyGrid();
            this.propertyGrid.Dock = DockStyle.Fill;
            this.splitContainer.Panel1.Controls.Add(this.listBox);
            this.splitContainer.Panel2.Controls.Add(this.propertyGrid);
            this.markCheckBox = new CheckBox();
            this.markCheckBox.Text = "マーク表示";
            this.markCheckBox.Dock = DockStyle.Bottom;
            this.markCheckBox.Enabled = false;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.markCheckBox);
            this.ClientSize = new System.Drawing.Size(520, 420);
            this.ShowInTaskbar = false;
            this.Name = "DumpEntityPanel";
            this.Text = "要素情報";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The list box displays each row through ToString as type name and ID, while the wrapper
        /// keeps the entity itself for the property grid.
        /// </summary>
        private class Item
        {
            public DbEntity Entity;

            public override string ToString()
            {
                return Entity.GetType().Name + " " + Entity.ID.ToString();
            }
        }

        /// <summary>Shows one entity.</summary>
        public void SetList(DbEntity entity)
        {
            DbEntities entities = new DbEntities();
            if (entity != null)
            {
                entities.Add(entity);
            }
            SetList(entities);
        }

        /// <summary>Lists the entities and shows the first.</summary>
        public void SetList(DbEntities entities)
        {
            this.listBox.Items.Clear();
            if (entities != null)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    this.listBox.Items.Add(new Item { Entity = entity });
                }
            }
            this.Text = "要素情報 (" + this.listBox.Items.Count.ToString() + ")";
            if (this.listBox.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which shows this entity in the
                // grid.
                this.listBox.SelectedIndex = 0;
            }
            else
            {
                // With no rows there is no selection event, so the grid is cleared here to avoid
                // leaving the previous entity on show.
                this.propertyGrid.SelectedObject = null;
            }
        }

        /// <summary>Lists the entities of external drawings, by drawing.</summary>
        public void SetList(Dictionary<uint, DbEntities> externalEntities)
        {
            DbEntities entities = new DbEntities();
            if (externalEntities != null)
            {
                foreach (DbEntities external in externalEntities.Values)
                {
                    // The entities of all external drawings are merged into one collection,
                    // drawing after drawing.
                    entities.Add(external);
                }
            }
            SetList(entities);
        }

        /// <summary>Offers the mark of the picked point only for entities picked in the drawing.</summary>
        public void MarkSizeEnable(bool enable)
        {
            this.markCheckBox.Enabled = enable;
            this.markCheckBox.Checked = enable;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // The base call runs first, so FormClosed subscribers are notified before the command
            // learns that this window is gone.
            this.command.PanelClosed(this);
        }

        public virtual void AcquireParameters()
        {
            // When no value has been stored, the splitter keeps its current position.
            this.splitContainer.SplitterDistance = Parameters.GetInt32("CmdPanel.Common.DumpEntityPanel.SplitterDistance", this.splitContainer.SplitterDistance);
        }

        public virtual void UpdateParameters()
        {
            Parameters.set_Int32("CmdPanel.Common.DumpEntityPanel.SplitterDistance", this.splitContainer.SplitterDistance);
        }
    }
}
