/*
 * Holds the drawing's custom line patterns, keyed by short ids, and keeps the database's Patterns
 * table in step with them. Each changing method calls Backup first, then changes the private
 * collection, then passes that same instance to Database.Patterns.SetCustomPatterns.
 * AddToDatabaseEvent and RestoreToDatabaseEvent pass it again when the entity enters or returns to
 * a database. Query methods delegate straight to the collection. Get hands out a clone, so callers
 * cannot change the patterns without going through these methods.
 */
namespace ValleLia.Entities.Drawing {
    [System.Serializable]
    public class CustomPatterns : SystemEntity {
        /// <summary>
        /// Created in the constructor; Copy and both Set overloads fill it in place, so each
        /// SetCustomPatterns call passes the same object.
        /// </summary>
        private ValleLia.Tools.CustomPatterns customPatterns;

        public CustomPatterns() {
            customPatterns = new ValleLia.Tools.CustomPatterns();
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(short id) {
            bool e = customPatterns.Contains(id);
            System.GC.KeepAlive((object)this);
            return e;
        }

        public ValleLia.Tools.CustomPatterns Get() {
            // A clone is returned so caller edits do not bypass Backup and the database update.
            ValleLia.Tools.CustomPatterns e = customPatterns.Clone();
            System.GC.KeepAlive((object)this);
            return e;
        }

        public void Set(CustomPatterns patterns) {
            // A null entity is ignored and causes no backup; the other overload passes its
            // argument straight to Copy.
            if ((object)patterns != null) {
                base.Backup();
                // Copies from the other entity's private collection into this instance rather than
                // sharing it.
                customPatterns.Copy(patterns.customPatterns);
                ValleLia.Tools.CustomPatterns e = customPatterns;
                // The database receives the updated collection after every change.
                base.Database.Patterns.SetCustomPatterns(e);
                System.GC.KeepAlive((object)this);
            }
        }

        public void Set(ValleLia.Tools.CustomPatterns patterns) {
            base.Backup();
            customPatterns.Copy(patterns);
            ValleLia.Tools.CustomPatterns e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
        }

        public short Add(string name, float[] pattern) {
            base.Backup();
            ValleLia.Tools.CustomPatterns e;
            // The new id comes from the collection's Add and is returned only after the database
            // has been updated.
            short t = customPatterns.Add(name, pattern);
            e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
            return t;
        }

        /// <summary>
        /// The parameter shadows the field, so customPatterns.customPatterns is the other entity's
        /// collection. Each item goes through Add, so every item causes its own Backup and database
        /// update; for example, three source items cause three backups. Each item gets the id that
        /// Add assigns here, not its source id.
        /// </summary>
        public void AddRange(CustomPatterns customPatterns) {
            ValleLia.Tools.CustomPatterns.Item e;
            System.Collections.Generic.Dictionary<short, ValleLia.Tools.CustomPatterns.Item>.ValueCollection.Enumerator t = customPatterns.customPatterns.Dictionary.Values.GetEnumerator();
            if (t.MoveNext()) {
                do {
                    e = t.Current;
                    // Name and Pattern are read through the Patterns.Item base type.
                    Add(((ValleLia.Tools.Patterns.Item)e).Name, ((ValleLia.Tools.Patterns.Item)e).Pattern);
                } while (t.MoveNext());
            }
        }

        /// <summary>
        /// Backup runs before the removal so it records the collection as it was, and the database
        /// is updated afterwards.
        /// </summary>
        public void Remove(short id) {
            base.Backup();
            customPatterns.Remove(id);
            ValleLia.Tools.CustomPatterns e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
        }

        public void Clear() {
            base.Backup();
            customPatterns.Clear();
            ValleLia.Tools.CustomPatterns e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
        }

        /// <summary>
        /// All three Find overloads return whatever the collection returns, including its result
        /// when nothing matches.
        /// </summary>
        public short Find(string name, float[] pattern) {
            short e = customPatterns.Find(name, pattern);
            System.GC.KeepAlive((object)this);
            return e;
        }

        public short Find(float[] pattern) {
            short e = customPatterns.Find(pattern);
            System.GC.KeepAlive((object)this);
            return e;
        }

        public short Find(string name) {
            short e = customPatterns.Find(name);
            System.GC.KeepAlive((object)this);
            return e;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsEqualPattern(short id, float[] pattern) {
            bool e = customPatterns.IsEqualPattern(id, pattern);
            System.GC.KeepAlive((object)this);
            return e;
        }

        /// <summary>
        /// Returns a new list, so callers can add or remove entries without changing the stored
        /// collection.
        /// </summary>
        public System.Collections.Generic.List<ValleLia.Tools.CustomPatterns.Item> GetValues() {
            if ((object)customPatterns == null) {
                return null;
            }
            System.Collections.Generic.List<ValleLia.Tools.CustomPatterns.Item> e = new System.Collections.Generic.List<ValleLia.Tools.CustomPatterns.Item>();
            ValleLia.Tools.CustomPatterns.Item t;
            System.Collections.Generic.Dictionary<short, ValleLia.Tools.CustomPatterns.Item>.ValueCollection.Enumerator x = customPatterns.Values.GetEnumerator();
            if (x.MoveNext()) {
                do {
                    t = x.Current;
                    e.Add(t);
                } while (x.MoveNext());
            }
            System.GC.KeepAlive((object)this);
            return e;
        }

        public override string EntityType => "Drawing.CustomPatterns.CustomPatterns";

        public override ValleLia.Databases.DbEntity Clone() {
            CustomPatterns e = new CustomPatterns();
            e.Copy((ValleLia.Databases.DbEntity)this);
            return e;
        }

        public override void Copy(ValleLia.Databases.DbEntity sourceEntity) {
            // Patterns are copied into the existing instance with no Backup or database update;
            // only the add and restore events register them.
            base.Copy(sourceEntity);
            CustomPatterns e = (object)sourceEntity as CustomPatterns;
            if ((object)e != null) {
                customPatterns.Copy(e.customPatterns);
            }
            System.GC.KeepAlive((object)this);
        }

        public override void Read(ValleLia.Tools.DictionaryReader reader) {
            base.Read(reader);
            // Fills the existing collection from keys under the "Item." prefix; the database is
            // not updated until AddToDatabaseEvent or RestoreToDatabaseEvent.
            customPatterns.Read(reader, "Item.");
            System.GC.KeepAlive((object)this);
        }

        public override void Write(ValleLia.Tools.DictionaryWriter writer) {
            base.Write(writer);
            customPatterns.Write(writer, "Item.");
            System.GC.KeepAlive((object)this);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value) {
            int e;
            // Adds no parameters of its own and passes the base result through.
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
            // Adding the entity to a database registers its current patterns there.
            ValleLia.Tools.CustomPatterns e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
        }

        public override void RestoreToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg) {
            // Restoring the entity to a database registers its patterns again, so the table
            // matches the restored collection.
            ValleLia.Tools.CustomPatterns e = customPatterns;
            base.Database.Patterns.SetCustomPatterns(e);
            System.GC.KeepAlive((object)this);
        }
    }
}
