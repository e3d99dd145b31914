/*
 * Keeps insert lengths per pipe path, each path mapped to a PipeInsertLengthPipeSettings that
 * holds its length-type and size tables, with the reserved key "All" acting as the default entry.
 * Lookups try the named pipe first and fall back to the All entry. Setting a default therefore
 * clears the matching value from every pipe, so the default shows through. The same dictionary is
 * loaded from XML or a binary stream, written back in matching layouts, deep-copied, compared for
 * changes and re-keyed when paths are renamed. Each of these steps hands the per-pipe work to the
 * pipe settings class.
 */
namespace ValleLia.Tools {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    
    public class PipeInsertLengthJointSettings {
        
        /// <summary>
        /// Reserved key for the default settings; GetInsertLength falls back to it and Convert
        /// never renames it.
        /// </summary>
        public const string All = "All";
        
        /// <summary>
        /// Maps a pipe path to its settings, and the key All, when present, holds the defaults.
        /// Keys use the default string comparer, so matching is ordinal and case-sensitive.
        /// </summary>
        private Dictionary<string, PipeInsertLengthPipeSettings> pipes;
        
        /// <summary>
        /// Builds the table from the Pipe children of an element; other element names and
        /// non-element nodes are skipped. A null element gives an empty table.
        /// </summary>
        public PipeInsertLengthJointSettings(XmlElement xmlElement) {
            this.pipes = new Dictionary<string, PipeInsertLengthPipeSettings>();
            if (((xmlElement != null) 
                        && (xmlElement.ChildNodes != null))) {
                foreach (XmlNode xmlNode in xmlElement.ChildNodes) {
                    XmlElement xmlElement1 = (xmlNode as XmlElement);
                    if ((xmlElement1 == null)) {
                        continue;
                    }
                    if ((xmlElement1.Name == "Pipe")) {
                        PipeInsertLengthPipeSettings aColumnSetting = new PipeInsertLengthPipeSettings(xmlElement1);
                        // A Pipe with no Name attribute is stored under the empty string, because
                        // GetAttribute returns empty for a missing attribute. A repeated Name
                        // overwrites the earlier entry, so the last one wins.
                        this.pipes[xmlElement1.GetAttribute("Name")] = aColumnSetting;
                    }
                }
                GC.KeepAlive(this);
            }
            else {
                GC.KeepAlive(this);
            }
        }
        
        public PipeInsertLengthJointSettings() {
            this.pipes = new Dictionary<string, PipeInsertLengthPipeSettings>();
        }
        
        /// <summary>
        /// Returns null instead of throwing when the path has no entry, and does not fall back to
        /// All. A null path throws from ContainsKey.
        /// </summary>
        public PipeInsertLengthPipeSettings this[string pipePath] {
            get {
                if ((this.pipes.ContainsKey(pipePath) == false)) {
                    GC.KeepAlive(this);
                    return null;
                }
                PipeInsertLengthPipeSettings result = this.pipes[pipePath];
                GC.KeepAlive(this);
                return result;
            }
        }
        
        /// <summary>
        /// Null until an All entry exists, which SetDefaultInsertLength, Read or the XML
        /// constructor can add.
        /// </summary>
        public PipeInsertLengthPipeSettings DefaultSettings {
            get {
                return this[All];
            }
        }
        
        /// <summary>
        /// Exposes the live dictionary, so callers that change it change these settings directly.
        /// </summary>
        public Dictionary<string, PipeInsertLengthPipeSettings> Pipes {
            get {
                return this.pipes;
            }
        }
        
        /// <summary>
        /// Resolves a length in two steps: the named pipe first, then the All entry. Example: if
        /// pipe "P1" lacks size 50 and All holds 50 → 30, a call for "P1" and 50 sets insertLength
        /// to 30 and returns true. A null, empty or unknown path goes straight to All. When nothing
        /// matches, the method returns false and insertLength keeps the caller's value.
        /// </summary>
        public bool GetInsertLength(
                    string pipePath, 
                    string lengthType, 
                    double size, 
                    ref double insertLength) {
            if (((string.IsNullOrEmpty(pipePath) == false) 
                        && this.pipes.ContainsKey(pipePath))) {
                if (this.pipes[pipePath].GetInsertLength(lengthType, size, ref insertLength)) {
                    GC.KeepAlive(this);
                    return true;
                }
                else {
                    if (this.pipes.ContainsKey(All)) {
                        bool result = this.pipes[All].GetInsertLength(lengthType, size, ref insertLength);
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            else {
                if (this.pipes.ContainsKey(All)) {
                    bool result = this.pipes[All].GetInsertLength(lengthType, size, ref insertLength);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        
        /// <summary>
        /// Creates a settings entry for a new non-empty path before storing the value. A null or
        /// empty path is not created here and must already be a key, or the indexer below throws.
        /// </summary>
        public void SetInsertLength(
                    string pipePath, 
                    string lengthType, 
                    double size, 
                    double insertLength) {
            if ((string.IsNullOrEmpty(pipePath) == false) 
                        && (this.pipes.ContainsKey(pipePath) == false)) {
                this.pipes[pipePath] = new PipeInsertLengthPipeSettings();
            }
            this.pipes[pipePath].SetInsertLength(lengthType, size, insertLength);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Ensures an All entry exists, removes this length type and size from every pipe (All
        /// included), then stores the new default. Clearing first means a later GetInsertLength for
        /// any pipe finds no pipe-level value and falls back to this default.
        /// </summary>
        public void SetDefaultInsertLength(string lengthType, double size, double insertLength) {
            if ((this.pipes.ContainsKey(All) == false)) {
                this.pipes[All] = new PipeInsertLengthPipeSettings();
            }
            // This loop changes only the pipes' inner tables, not this dictionary, so enumerating
            // its keys stays valid.
            foreach (string pipePath in this.pipes.Keys) {
                this.pipes[pipePath].ClearInsertLength(lengthType, size);
            }
            this.pipes[All].SetInsertLength(lengthType, size, insertLength);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Removes the size from every length type of one pipe; an unknown path does nothing.
        /// </summary>
        public void ClearInsertLength(string pipePath, double size) {
            if (this.pipes.ContainsKey(pipePath)) {
                this.pipes[pipePath].ClearInsertLength(size);
            }
            GC.KeepAlive(this);
        }
        
        public void ClearInsertLength(string pipePath, string lengthType, double size) {
            if (this.pipes.ContainsKey(pipePath)) {
                this.pipes[pipePath].ClearInsertLength(lengthType, size);
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Removes the size from every pipe, All included, so neither a default nor a pipe value
        /// remains for it.
        /// </summary>
        public void ClearDefaultInsertLength(double size) {
            foreach (string pipePath in this.pipes.Keys) {
                this.pipes[pipePath].ClearInsertLength(size);
            }
            GC.KeepAlive(this);
        }
        
        public void ClearDefaultInsertLength(string lengthType, double size) {
            foreach (string pipePath in this.pipes.Keys) {
                this.pipes[pipePath].ClearInsertLength(lengthType, size);
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Appends one Pipe element per entry, in the parent's namespace, with the path in its Name
        /// attribute; this is the shape the XML constructor reads. The method always returns true.
        /// </summary>
        public bool Save(XmlDocument doc, XmlElement xmlElement) {
            foreach (string pipePath in this.pipes.Keys) {
                const string pipeKey = "Pipe";
                XmlElement pipeElement = doc.CreateElement(pipeKey, xmlElement.NamespaceURI);
                if ((pipeElement != null)) {
                    xmlElement.AppendChild(pipeElement);
                    const string pipeNameKey = "Name";
                    pipeElement.SetAttribute(pipeNameKey, pipePath);
                    this.pipes[pipePath].Save(doc, pipeElement);
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        
        /// <summary>
        /// Reads the layout Write produces: an Int32 count, then for each entry a length-prefixed
        /// path string followed by that pipe's own data. Entries merge into the current table and
        /// replace any entry with the same path. A count of zero or less reads nothing further.
        /// </summary>
        public void Read(System.IO.BinaryReader reader) {
            int pipeCount = reader.ReadInt32();
            if ((0 < pipeCount)) {
                int i1 = pipeCount;
                do {
                    string pipePath = reader.ReadString();
                    PipeInsertLengthPipeSettings pipeInsertLengthPipeSettings = new PipeInsertLengthPipeSettings();
                    pipeInsertLengthPipeSettings.Read(reader);
                    this.pipes[pipePath] = pipeInsertLengthPipeSettings;
                    i1 = (i1 - 1);
                }
                while ((i1 > 0));
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// The count comes first so Read knows how many path and settings pairs follow.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer) {
            int pipeCount = this.pipes.Count;
            writer.Write(pipeCount);
            foreach (string text in this.pipes.Keys) {
                writer.Write(text);
                this.pipes[text].Write(writer);
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Makes a deep copy: each pipe's settings are cloned, so changing the copy leaves this
        /// object unchanged.
        /// </summary>
        public PipeInsertLengthJointSettings Clone() {
            PipeInsertLengthJointSettings result = new PipeInsertLengthJointSettings();
            foreach (string text in this.pipes.Keys) result.pipes[text] = this.pipes[text].Clone();
            GC.KeepAlive(this);
            return result;
        }
        
        /// <summary>
        /// Returns true when the other settings differ in any way: a different number of pipes, a
        /// path missing from the other side, or a pipe whose own comparison finds a change. Equal
        /// counts plus every path present mean both sides hold the same paths, so the last loop can
        /// index the other table without a miss.
        /// </summary>
        public bool IsAllDrawingUpdate(PipeInsertLengthJointSettings newPipeInsertLengthJointSettings) {
            if ((this.pipes.Count != newPipeInsertLengthJointSettings.pipes.Count)) {
                GC.KeepAlive(this);
                return true;
            }
            foreach (string path in this.pipes.Keys) {
                if ((newPipeInsertLengthJointSettings.pipes.ContainsKey(path) == false)) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            foreach (string path in this.pipes.Keys) {
                if (this.pipes[path].IsAllDrawingUpdate(newPipeInsertLengthJointSettings.pipes[path])) {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Re-keys every path through pathConvertInfos while keeping All unchanged. The settings
        /// objects move over as they are, not copied. If two paths convert to the same new path,
        /// the one enumerated later replaces the other.
        /// </summary>
        public void Convert(PathConvertInfos pathConvertInfos) {
            Dictionary<string, PipeInsertLengthPipeSettings> newPaths = new Dictionary<string, PipeInsertLengthPipeSettings>();
            foreach (string path in this.pipes.Keys) {
                if ((path == All)) {
                    newPaths[path] = this.pipes[path];
                }
                else {
                    string newPath = pathConvertInfos.Convert(path);
                    newPaths[newPath] = this.pipes[path];
                }
            }
            this.pipes = newPaths;
        }
    }
}
