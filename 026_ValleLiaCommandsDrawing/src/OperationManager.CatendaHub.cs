/*
 * Keeps track of spreadsheet templates. A system template resolves to a fixed file under
 * Directories.Templates. A user template resolves to a file in the AggregateTemplate folder under
 * LocalDataFiles, copied there by CreateNewTemplateFile. AggregateTemplates holds the user list
 * and persists it as Template.xml in that folder, one Template element per entry with the name as
 * an attribute and the file name as text. SystemTemplate is not written to or read from the XML,
 * so loaded entries always resolve to the user folder. Export and Import move the whole folder
 * through a section file, and Import replaces the current folder.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Web;

using System.IO;

namespace ValleLia.Commands.Drawing {
    public class AggregateTemplate {
        /// <summary>
        /// Chooses which base directory FullPath uses. It is set only by the GetSystemTemplate
        /// factories.
        /// </summary>
        public bool SystemTemplate;
        public string Name;
        public string Filename;
        public bool UnitMode;

        /// <summary>
        /// Appends one Template element, in the root's namespace, holding Name and Filename.
        /// </summary>
        public void Save(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement root) {
            const string TemplateElement = "Template";
            var element = xmlDoc.CreateElement(TemplateElement, root.NamespaceURI);
            element.SetAttribute("Name", Name);
            element.InnerText = Filename;
            root.AppendChild(element);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rejects any element not named Template. Missing attributes come back as empty strings,
        /// and CheckParam then rejects them.
        /// </summary>
        public bool Load(System.Xml.XmlElement xmlElement) {
            const string TemplateElement = "Template";
            if (xmlElement.Name != TemplateElement) {
                GC.KeepAlive(this);
                return false;
            }

            this.Name = xmlElement.GetAttribute("Name");
            this.Filename = xmlElement.InnerText;
            GC.KeepAlive(this);
            return true;
        }

        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// A system file is Directories.Templates plus Filename. A user file is LocalDataFiles plus
        /// AggregateTemplate\ plus Filename.
        /// </summary>
        public string FullPath {
            get {
                if (SystemTemplate) {
                    var name = this.Filename;
                    string path = ValleLia.Application.Directories.Templates+ name;
                    GC.KeepAlive(this);
                    return path;
                } else {
                    const string DefaultFilename = AggregateTemplateFolder;
                    var name = this.Filename;
                    string path=Directories.LocalDataFiles+DefaultFilename + name;
                    GC.KeepAlive(this);
                    return path;
                }
            }
        }


        /// <summary>
        /// Copies an existing file into the user folder under the first free name from
        /// Template1.xlsx to Template99.xlsx. With Template1 and Template2 present, it picks
        /// Template3.xlsx. Returns false when the source is missing, all 99 names are taken or the
        /// copy throws. Filename is assigned before the copy and stays assigned if the copy fails.
        /// </summary>
        public bool CreateNewTemplateFile(string fullPath) {
            if (!System.IO.File.Exists(fullPath)) {
                GC.KeepAlive(this);
                return false;
            }
            for (int index = 1; index < 100; ++index) {
                string newFilename = string.Format(AggregateTemplateFilename, index);
                const string DefaultFilename = AggregateTemplateFolder;
                if (System.IO.File.Exists(Directories.LocalDataFiles + DefaultFilename + newFilename)) continue;
                this.Filename = newFilename;

                try {
                    const string DefaultDir = AggregateTemplateFolder;
                    if (!System.IO.Directory.Exists(Directories.LocalDataFiles + DefaultDir)) {
                        const string DefaultDir2 = AggregateTemplateFolder;
                        System.IO.Directory.CreateDirectory(Directories.LocalDataFiles + DefaultDir2);
                    }
                    // FullPath now points at the chosen name, which holds only while
                    // SystemTemplate is false. The two-argument File.Copy does not overwrite an
                    // existing file.
                    System.IO.File.Copy(fullPath, FullPath);
                    // XOR runs only when the read-only bit is set, so it always clears that bit
                    // and leaves the others unchanged.
                    if ((System.IO.File.GetAttributes(FullPath) & System.IO.FileAttributes.ReadOnly) != 0) {
                        int attribute = (int)System.IO.File.GetAttributes(FullPath) ^ (int)System.IO.FileAttributes.ReadOnly;
                        System.IO.File.SetAttributes(FullPath, (System.IO.FileAttributes)attribute);
                    }
                } catch (Exception) {
                    return false;
                }

                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// System templates are never deleted. Any IO error, including a missing file raised by
        /// GetAttributes, returns false.
        /// </summary>
        public bool DeleteTemplateFile() {
            if (SystemTemplate) {
                return false;
            }

            try {
                if ((System.IO.File.GetAttributes(FullPath) & System.IO.FileAttributes.ReadOnly) != 0) {
                    int attribute = (int)System.IO.File.GetAttributes(FullPath) ^ (int)System.IO.FileAttributes.ReadOnly;
                    System.IO.File.SetAttributes(FullPath, (System.IO.FileAttributes)attribute);
                }
                System.IO.File.Delete(FullPath);
            } catch (Exception) {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Valid only with a non-empty name, a non-empty file name and an existing file at
        /// FullPath.
        /// </summary>
        public bool CheckParam() {
            if (string.IsNullOrEmpty(this.Name)) {
                GC.KeepAlive(this);
                return false;
            }
            if (string.IsNullOrEmpty(this.Filename)) {
                GC.KeepAlive(this);
                return false;
            }

            return System.IO.File.Exists(this.FullPath);
        }

        public static AggregateTemplate GetSystemTemplate1() {
            var template = new AggregateTemplate();
            template.SystemTemplate = true;
            template.Name = "テンプレート1";
            template.Filename = "AggregateTemplate1.xlsx";
            return template;
        }

        public static AggregateTemplate GetSystemTemplate2() {
            var template = new AggregateTemplate();
            template.SystemTemplate = true;
            template.Name = "テンプレート2";
            template.Filename = "AggregateTemplate2.xlsx";
            return template;
        }

        public const string AggregateTemplateFolder = @"AggregateTemplate\";
        /// <summary>
        /// Formatted with the index, so 7 gives Template7.xlsx. Import matches these files with the
        /// Template*.xlsx pattern.
        /// </summary>
        public const string AggregateTemplateFilename = "Template{0:d}.xlsx";
    }

    [System.Reflection.DefaultMember("Item")]
    public class AggregateTemplates : List<AggregateTemplate> {
        private const string AggregateTemplateFolder = @"AggregateTemplate\";
        private const string AggregateTemplateXMLFile = "Template.xml";

        /// <summary>
        /// The list is cleared first, so a missing or unreadable Template.xml leaves it empty and
        /// returns false.
        /// </summary>
        public bool Load() {
            this.Clear();

            const string filename = AggregateTemplateXMLFile;
            const string DefaultFilename = AggregateTemplateFolder;
            string path = Directories.LocalDataFiles + DefaultFilename + filename;
            if (!System.IO.File.Exists(path)) {
                return false;
            }

            var xmlDoc = ValleLia.Tools.Xml.OpenXmlDocument(path);
            if (xmlDoc == null) {
                return false;
            }

            var root = xmlDoc.DocumentElement;
            if ((root == null) || (root.ChildNodes == null)) {
                return false;
            }

            // Non-element nodes such as comments and whitespace are skipped, and so are elements
            // that AggregateTemplate.Load refuses.
            foreach (System.Xml.XmlNode node in root.ChildNodes) {
                var element = node as System.Xml.XmlElement;
                if (element == null) {
                    continue;
                }
                var t = new AggregateTemplate();
                if (t.Load(element)) {
                    this.Add(t);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes every entry to Template.xml, creating the folder if needed. Returns false when
        /// the document cannot be created or saving throws.
        /// </summary>
        public bool Save() {
            var xmlDoc = ValleLia.Tools.Xml.CreateXmlDocument();
            if (xmlDoc == null) {
                return false;
            }

            var root = xmlDoc.DocumentElement;
            if (root == null) {
                return false;
            }

            foreach (var t in this) {
                t.Save(xmlDoc, root);
            }
            const string DefaultFilename = AggregateTemplateFolder;
            string path = Directories.LocalDataFiles + DefaultFilename;
            if (!System.IO.File.Exists(path)) {
                const string DefaultFilename2 = AggregateTemplateFolder;
                System.IO.Directory.CreateDirectory(Directories.LocalDataFiles + DefaultFilename2);
            }

            try {
                const string DefaultFilename2 = AggregateTemplateFolder;
                xmlDoc.Save(Directories.LocalDataFiles + DefaultFilename2 + AggregateTemplateXMLFile);
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the whole user template folder into the section file.
        /// </summary>
        public static void Export(SectionFileWriter swriter, string userSettingsFolder, SettingsProvider optionSettings) {
            var writer = new BinaryWriter(swriter.Stream);
            const string DefaultFilename = AggregateTemplateFolder;
            string path = Directories.LocalDataFiles + DefaultFilename;
            swriter.WriteFiles(path);
        }

        /// <summary>
        /// Any exception is swallowed, so a failed import reports nothing to the caller.
        /// </summary>
        public static void Import(SectionFileReader sreader, string userSettingsFolder, SettingsProvider optionSettings) {
            try {
                const string DefaultFilename = AggregateTemplateFolder;
                string path = Directories.LocalDataFiles + DefaultFilename;
                // The import is read into a separate folder first, so the current templates stay
                // in place when reading fails; then they are removed and the imported files
                // replace rather than merge with them.
                string importPath = path.TrimEnd('\\') + "_import";
                if (System.IO.Directory.Exists(importPath)) {
                    System.IO.Directory.Delete(importPath, true);
                }
                sreader.ReadFiles(importPath);
                if (System.IO.Directory.Exists(path)) {
                    // Read-only template files are made writable before deletion so that
                    // File.Delete does not throw on them.
                    string[] filePaths = System.IO.Directory.GetFiles(path, "Template*.xlsx");
                    for (int index = 0; index < filePaths.Length; ++index) {
                        string filePath = filePaths[index];
                        if ((System.IO.File.GetAttributes(filePath) & System.IO.FileAttributes.ReadOnly) != 0) {
                            System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) ^ System.IO.FileAttributes.ReadOnly);
                        }
                        System.IO.File.Delete(filePath);
                    }
                    System.IO.Directory.Delete(path, true);
                }
                // The trailing separator is trimmed, so the imported folder takes the exact name
                // the existing folder had.
                System.IO.Directory.Move(importPath, path.TrimEnd('\\'));
            } catch (Exception) {
            }
        }
    }
}
