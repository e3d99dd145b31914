using System;
using System.Collections.Generic;
using System.Text;

namespace ValleLia.Databases
{
    #region Public class BackupDbEntities

    /// <summary>
    /// One step of the entity history (a command's edits between BeginBackup and EndBackup): the
    /// entities it created, the entities it removed and, for each edited entity, a copy of its
    /// state before the edit (status Backup, its backup field pointing at the live entity).
    /// </summary>
    public class BackupDbEntities
    {
        #region Private fields

        private DbEntities addEntities;
        private DbEntities removeEntities;
        private DbEntities backupEntities;
        private DbEntities updateDrawEntities;
        private Dictionary<uint, uint> containerIDs;

        #endregion

        #region Contructors

        public BackupDbEntities()
        {
            this.addEntities = new DbEntities();
            this.removeEntities = new DbEntities();
            this.backupEntities = new DbEntities();
            this.updateDrawEntities = new DbEntities();
            this.containerIDs = new Dictionary<uint, uint>();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The name shown in the undo and redo lists (the command's name).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The database's next entity ID when the step began, so undo restores the numbering.
        /// </summary>
        public uint NewEntityID { get; set; }

        /// <summary>
        /// Marks a step that belongs to the step before it; undo and redo take the chain together.
        /// </summary>
        public bool Attach { get; set; }

        public DbEntities AddEntities { get { return this.addEntities; } }
        public DbEntities RemoveEntities { get { return this.removeEntities; } }
        public DbEntities BackupEntities { get { return this.backupEntities; } }
        public DbEntities UpdateDrawEntities { get { return this.updateDrawEntities; } }

        /// <summary>
        /// Container IDs recorded before the edit, by entity ID.
        /// </summary>
        public Dictionary<uint, uint> ContainerIDs { get { return this.containerIDs; } }

        /// <summary>
        /// No entity was added, removed or edited. Entities only marked for redrawing do not count.
        /// </summary>
        public bool Empty
        {
            get
            {
                return (this.addEntities.Count == 0 && this.removeEntities.Count == 0 && this.backupEntities.Count == 0);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Whether the step holds the ID as added, removed or edited.
        /// </summary>
        public bool Contains(uint id)
        {
            return this.addEntities.Contains(id) || this.removeEntities.Contains(id) || this.backupEntities.Contains(id);
        }

        public void Clear()
        {
            this.addEntities.Clear();
            this.removeEntities.Clear();
            this.backupEntities.Clear();
            this.updateDrawEntities.Clear();
            this.containerIDs.Clear();
        }

        /// <summary>
        /// One line: the name and the counts of added, updated and removed entities.
        /// </summary>
        public string GetInfo()
        {
            return string.Format(LanguageText.Databases.BackupDbEntities.Format01, this.Name, this.addEntities.Count, this.backupEntities.Count, this.removeEntities.Count);
        }

        #endregion
    }

    #endregion

    #region Public class BackupDbEntitiesStack

    /// <summary>
    /// The undo (or redo) history: the last pushed step is the head.
    /// </summary>
    public class BackupDbEntitiesStack
    {
        private List<BackupDbEntities> list;

        public BackupDbEntitiesStack()
        {
            this.list = new List<BackupDbEntities>();
        }

        public int Count { get { return this.list.Count; } }

        /// <summary>
        /// The last pushed step, or null when the stack is empty.
        /// </summary>
        public BackupDbEntities Head
        {
            get { return (this.list.Count > 0) ? this.list[this.list.Count - 1] : null; }
        }

        public void Push(BackupDbEntities backup)
        {
            this.list.Add(backup);
        }

        /// <summary>
        /// Takes the head off the stack; null when the stack is empty.
        /// </summary>
        public BackupDbEntities Pop()
        {
            BackupDbEntities head = this.Head;
            if (head != null)
            {
                this.list.RemoveAt(this.list.Count - 1);
            }
            return head;
        }

        public void Clear()
        {
            this.list.Clear();
        }

        /// <summary>
        /// The names of the steps, head first. A chain of attached steps counts as one step, under
        /// the name of the one step of the chain that is not attached.
        /// </summary>
        public string[] GetNameArray()
        {
            List<string> names = new List<string>();
            for (int i = this.list.Count - 1; i >= 0; i--)
            {
                if (!this.list[i].Attach)
                {
                    names.Add(this.list[i].Name);
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// The number of steps and, per step (head first), its counts.
        /// </summary>
        public string GetInfo()
        {
            StringBuilder text = new StringBuilder();
            text.Append(this.list.Count).Append("\r\n");
            for (int i = this.list.Count - 1; i >= 0; i--)
            {
                BackupDbEntities item = this.list[i];
                text.Append(item.Name).Append('\t');
                text.Append(string.Format(LanguageText.Databases.BackupDbEntitiesStack.Format01, item.AddEntities.Count, item.BackupEntities.Count, item.RemoveEntities.Count));
            }
            return text.ToString();
        }
    }

    #endregion
}
