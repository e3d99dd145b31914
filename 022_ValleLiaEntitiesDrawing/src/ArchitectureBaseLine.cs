/*
 * Stores an optional architecture base line setting on a system entity, with null meaning "no
 * setting". An empty setting becomes null both when it is set and when it is read. GetSetting
 * hands out clones and SetSetting stores a clone, so outside code never holds the stored instance.
 * SetSetting returns early when nothing would change and calls Backup before each real change.
 * Copy, Read and Write carry the setting through entity cloning and through dictionary persistence
 * under the "Item." prefix.
 */
namespace ValleLia.Entities.Drawing {
    [System.Serializable]
    public class ArchitectureBaseLine : SystemEntity {
        /// <summary>
        /// Null means no setting; SetSetting and Read both turn an empty setting (Count 0) into
        /// null.
        /// </summary>
        private ValleLia.Tools.ArchitectureBaseLineSetting setting;

        public ArchitectureBaseLine() {
        }

        public ValleLia.Tools.ArchitectureBaseLineSetting GetSetting() {
            ValleLia.Tools.ArchitectureBaseLineSetting e = setting;
            // With no stored setting a new default setting is returned instead of null, so callers
            // always get an object.
            if ((object)e == null) {
                return new ValleLia.Tools.ArchitectureBaseLineSetting();
            }
            // A clone is returned so caller edits cannot change the entity without passing through
            // SetSetting and its Backup.
            ValleLia.Tools.ArchitectureBaseLineSetting t = e.Clone();
            System.GC.KeepAlive((object)this);
            return t;
        }

        public void SetSetting(ValleLia.Tools.ArchitectureBaseLineSetting setting) {
            // An empty setting counts as a request to clear: passing one with Count 0 while a
            // setting is stored backs up and then stores null.
            if ((object)setting != null && setting.Count == 0) {
                setting = null;
            }
            if ((object)setting == null) {
                // Already clear, so there is nothing to back up or change.
                if ((object)this.setting == null) {
                    return;
                }
                // Backup runs before the field changes, so it still sees the old value.
                base.Backup();
                this.setting = null;
            } else {
                ValleLia.Tools.ArchitectureBaseLineSetting e = this.setting;
                // An equal setting is a no-op, so an unchanged value causes no backup.
                if ((object)e != null && e.IsEqual(setting)) {
                    return;
                }
                base.Backup();
                // The stored copy stays independent of the caller's instance.
                this.setting = setting.Clone();
            }
            SetupToDatabase();
        }

        protected void SetupToDatabase() {
        }

        public override string EntityType => "Drawing.ArchitectureBaseLine.ArchitectureBaseLine";

        public override ValleLia.Databases.DbEntity Clone() {
            ArchitectureBaseLine e = new ArchitectureBaseLine();
            e.Copy((ValleLia.Databases.DbEntity)this);
            return e;
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity) {
            base.Copy(sourceEntity);
            ValleLia.Tools.ArchitectureBaseLineSetting e;
            ArchitectureBaseLine t = (object)sourceEntity as ArchitectureBaseLine;
            // A source of another type leaves this setting as it was after base.Copy.
            if ((object)t != null) {
                e = t.setting;
                if ((object)e == null) {
                    setting = null;
                } else {
                    setting = e.Clone();
                }
            }
            System.GC.KeepAlive((object)this);
        }

        public override void Read(ValleLia.Tools.DictionaryReader reader) {
            base.Read(reader);
            // Read needs an instance to fill, so the existing one is reused if there is one.
            if ((object)setting == null) {
                setting = new ValleLia.Tools.ArchitectureBaseLineSetting();
            }
            setting.Read(reader, "Item.");
            // If nothing is found under "Item." the setting stays empty, and it is turned into
            // null just as SetSetting does.
            if (setting.Count <= 0) {
                setting = null;
            }
        }

        public override void Write(ValleLia.Tools.DictionaryWriter writer) {
            base.Write(writer);
            ValleLia.Tools.ArchitectureBaseLineSetting e = setting;
            // A null setting writes no "Item." keys, and Read turns that back into null.
            if ((object)e != null) {
                e.Write(writer, "Item.");
            }
            System.GC.KeepAlive((object)this);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value) {
            int e;
            // No parameters of its own are added; the base result is passed through an int flag,
            // and MarshalAs U1 marshals the bool as one byte.
            if (!base.GetParameter(name, ref value)) {
                e = 0;
            } else {
                e = 1;
            }
            return e != 0;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool SetParameter(string name, string value) {
            int e;
            if (!base.SetParameter(name, value)) {
                e = 0;
            } else {
                e = 1;
            }
            return e != 0;
        }

        public override void AddToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg) {
        }

        public override void RemoveToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg) {
        }

        public override void RestoreToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg) {
        }
    }
}
