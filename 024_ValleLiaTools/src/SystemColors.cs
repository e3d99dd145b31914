/*
 * Keeps a table of colour entries, one per SystemColorNo value, each with a normal colour, a
 * colour for a black background, a category and a name. Initialize reads the full definition from
 * XML, including categories and names. Load, Read and the flagged Copy then change colours only
 * for entries not marked Fix, and Save and Write store only those entries. The loops in Copy,
 * Save, Write and IsEqual cover slots 0 to 71. Named properties and get_Color return the normal
 * colour of a single entry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>アプリケーションで色を設定できる個所の色を集めたクラス</summary>
    [Serializable]
    public class SystemColors
    {
        /// <summary>アプリケーションで色を設定できる個所のリスト</summary>
        private aa[] items;

        public SystemColors()
        {
            // Each slot is indexed by the integer value of a SystemColorNo; the array covers every
            // value of the enum (at least the 73 the colour file holds).
            this.items = new aa[SlotCount];
            for (int i = 0; i < this.items.Count(); i++)
            {
                this.items[i] = new aa();
            }
        }

        /// <summary>SystemColorクラスの要素</summary>
        private static readonly int SlotCount = System.Math.Max(73, Enum.GetValues(typeof(SystemColorNo)).Cast<int>().Max() + 1);

        /// <summary>Colours asked for by name: the normal (white background) colour of the entry.</summary>
        public Color Paper { get { return this[SystemColorNo.Paper].NormalColor; } }
        /// <summary>
        /// Each named colour reads the entry for its SystemColorNo and returns its normal colour.
        /// The black-background colour is reached through this[SystemColorNo] instead.
        /// </summary>
        public Color RibonItemBorder { get { return this[SystemColorNo.RibonItemBorder].NormalColor; } }
        public Color RibonItemText { get { return this[SystemColorNo.RibonItemText].NormalColor; } }
        public Color Rubber { get { return this[SystemColorNo.Rubber].NormalColor; } }
        public Color CheckModeUnsetEntity { get { return this[SystemColorNo.CheckModeUnsetEntity].NormalColor; } }
        public Color ArchiBaseLine { get { return this[SystemColorNo.ArchiBaseLine].NormalColor; } }
        public Color ArchiBaseLineText { get { return this[SystemColorNo.ArchiBaseLineText].NormalColor; } }
        public Color ArchiBaseLineTextBack { get { return this[SystemColorNo.ArchiBaseLineTextBack].NormalColor; } }
        public Color AutoConnectionAvoidance { get { return this[SystemColorNo.AutoConnectionAvoidance].NormalColor; } }
        public Color AutoConnectionMainRoute { get { return this[SystemColorNo.AutoConnectionMainRoute].NormalColor; } }
        public Color AutoConnectionOtherRoom { get { return this[SystemColorNo.AutoConnectionOtherRoom].NormalColor; } }
        public Color AutoConnectionShaft { get { return this[SystemColorNo.AutoConnectionShaft].NormalColor; } }
        public Color AxisNone { get { return this[SystemColorNo.AxisNone].NormalColor; } }
        public Color AxisX { get { return this[SystemColorNo.AxisX].NormalColor; } }
        public Color AxisY { get { return this[SystemColorNo.AxisY].NormalColor; } }
        public Color AxisZ { get { return this[SystemColorNo.AxisZ].NormalColor; } }
        public Color CalcRubberBack { get { return this[SystemColorNo.CalcRubberBack].NormalColor; } }
        public Color CalcRubberFrame { get { return this[SystemColorNo.CalcRubberFrame].NormalColor; } }
        public Color CalcRubberRedBack { get { return this[SystemColorNo.CalcRubberRedBack].NormalColor; } }
        public Color CrossCursor { get { return this[SystemColorNo.CrossCursor].NormalColor; } }
        public Color DisableEntity { get { return this[SystemColorNo.DisableEntity].NormalColor; } }
        public Color DrawingsComparisonAdd { get { return this[SystemColorNo.DrawingsComparisonAdd].NormalColor; } }
        public Color DrawingsComparisonDelete { get { return this[SystemColorNo.DrawingsComparisonDelete].NormalColor; } }
        public Color EditingEntity { get { return this[SystemColorNo.EditingEntity].NormalColor; } }
        public Color FloorHeightLine { get { return this[SystemColorNo.FloorHeightLine].NormalColor; } }
        public Color FloorHeightLineText { get { return this[SystemColorNo.FloorHeightLineText].NormalColor; } }
        public Color FloorHeightLineTextBack { get { return this[SystemColorNo.FloorHeightLineTextBack].NormalColor; } }
        public Color InfipointsImageInnerRubber { get { return this[SystemColorNo.InfipointsImageInnerRubber].NormalColor; } }
        public Color InfipointsImageRubber { get { return this[SystemColorNo.InfipointsImageRubber].NormalColor; } }
        public Color Measure { get { return this[SystemColorNo.Measure].NormalColor; } }
        public Color PaperBackground { get { return this[SystemColorNo.PaperBackground].NormalColor; } }
        public Color PaperShadow { get { return this[SystemColorNo.PaperShadow].NormalColor; } }
        public Color PaperSizeText { get { return this[SystemColorNo.PaperSizeText].NormalColor; } }
        public Color PDFBackground { get { return this[SystemColorNo.PDFBackground].NormalColor; } }
        public Color ReadOnlyProperty { get { return this[SystemColorNo.ReadOnlyProperty].NormalColor; } }
        public Color SearchEntity { get { return this[SystemColorNo.SearchEntity].NormalColor; } }
        public Color SearchExternalEntity { get { return this[SystemColorNo.SearchExternalEntity].NormalColor; } }
        public Color SelectedEntity { get { return this[SystemColorNo.SelectedEntity].NormalColor; } }
        public Color SelectedExternalEntity { get { return this[SystemColorNo.SelectedExternalEntity].NormalColor; } }
        public Color ShadingMeasure { get { return this[SystemColorNo.ShadingMeasure].NormalColor; } }
        public Color ShadingSelectedEntity { get { return this[SystemColorNo.ShadingSelectedEntity].NormalColor; } }
        public Color Temporary { get { return this[SystemColorNo.Temporary].NormalColor; } }
        public Color ViewportClip { get { return this[SystemColorNo.ViewportClip].NormalColor; } }
        public Color ViewportFrame { get { return this[SystemColorNo.ViewportFrame].NormalColor; } }
        public Color ViewportGrid { get { return this[SystemColorNo.ViewportGrid].NormalColor; } }
        public Color LayerMaskLayout { get { return this[SystemColorNo.LayerMaskLayout].NormalColor; } }
        public Color LayerMaskViewport { get { return this[SystemColorNo.LayerMaskViewport].NormalColor; } }
        public Color LayerMaskAll { get { return this[SystemColorNo.LayerMaskAll].NormalColor; } }

        /// <summary>指定した番号の色（通常の背景の色）</summary>
        public Color get_Color(SystemColorNo no) { return this[no].NormalColor; }

        /// <summary>色の番号が表の範囲にあるかどうか</summary>
        public bool IsEnableIndex(int index) { return 0 <= index && index < this.items.Length; }

        /// <summary>色の番号（IsEnableIndexで確かめた番号）の色（通常の背景の色）</summary>
        public Color this[int index] { get { return this.items[index].NormalColor; } }

        /// <summary>
        /// Returns the stored entry itself, so setting its fields changes the table. An enum value
        /// whose integer is outside the table throws IndexOutOfRangeException.
        /// </summary>
        public SystemColors.aa this[SystemColorNo no]
        {
            get
            {
                return this.items[(int)no];
            }
        }

        /// <summary>
        /// includeFixd is true here, so Fix entries are copied too and slots 0 to 71 end up
        /// matching the source in all four fields.
        /// </summary>
        public SystemColors Clone()
        {
            SystemColors systemColors = new SystemColors();
            systemColors.Copy(this, true);
            return systemColors;
        }

        public void Copy(SystemColors colors)
        {
            // A null source leaves the table as it is.
            if (colors == null)
            {
                return;
            }

            // Slots 0 to 71 take the source's colours, category and name, Fix entries included.
            for (int i = 0; i < 72; i++)
            {
                this.items[i].Copy(colors.items[i]);
            }
        }

        public void Copy(SystemColors systemColors, bool includeFixd)
        {
            for (int i = 0; i < 72; i++)
            {
                aa item = this.items[i];
                // The category tested is this table's own, read before the copy. With includeFixd
                // false, a slot that is Fix here keeps all its fields even when the source slot is
                // not Fix.
                if (item.Category != SystemColorCategory.Fix || includeFixd)
                {
                    item.Copy(systemColors.items[i]);
                }
            }
        }

        /// <summary>
        /// Builds the full definition from XML, setting category and name as well as colours. It is
        /// the only method here that reads Category from a file, and Load, Read and the flagged
        /// Copy depend on those categories to leave Fix entries alone.
        /// </summary>
        public bool Initialize(string filename)
        {
            XmlElement itemElement;

            SystemColorNo index;
            XmlElement item;
            Color color;
            int blue;
            int green;
            int red;
            Color color2;
            int backBlue;
            int backGreen;
            int backRed;
            // If Xml.OpenXmlDocument gives back null, the result is false and the table is
            // unchanged.
            var xmlDocument = Xml.OpenXmlDocument(filename);
            if (xmlDocument == null)
            {
                return false;
            }

            var documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }

            // Only elements named SystemColor are used; any other node is skipped.
            foreach (var childNode in documentElement.ChildNodes)
            {
                if (childNode is XmlElement xmlElement)
                {
                    if (xmlElement.Name == "SystemColor")
                    {
                        // The ID attribute holds a SystemColorNo name, and the integer value of
                        // that enum member is the slot that gets written.
                        index = ValleLia.Math.StringConvert.ToEnum<SystemColorNo>(xmlElement.GetAttribute("ID"));
                        var items = this.items;
                        items[(int)index].Category = ValleLia.Math.StringConvert.ToEnum<SystemColorCategory>(xmlElement.GetAttribute("Category"));
                        this.items[(int)index].Name = xmlElement.GetAttribute("Name");
                        // Viewer="False" overrides the Category attribute and marks the entry Fix,
                        // so Load, Read, Save and Write later pass it by.
                        if (xmlElement.GetAttribute("Viewer") == "False")
                        {
                            this.items[(int)index].Category = SystemColorCategory.Fix;
                        }

                        // A missing BlackBackColor or NormalColor child leaves that colour as it
                        // was. Alpha is always 255, and Color.FromArgb throws ArgumentException
                        // for a component outside 0 to 255.
                        itemElement = xmlElement["BlackBackColor"];
                        if (itemElement != null)
                        {
                            backRed = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Red"));
                            backGreen = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Green"));
                            backBlue = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Blue"));
                            color2 = Color.FromArgb(255, backRed, backGreen, backBlue);
                            this.items[(int)index].BlackBackColor = color2;
                        }

                        item = xmlElement["NormalColor"];
                        if (item != null)
                        {
                            red = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Red"));
                            green = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Green"));
                            blue = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Blue"));
                            color = Color.FromArgb(255, red, green, blue);
                            this.items[(int)index].NormalColor = color;
                        }
                    }
                }
            }

            // True once the root element was found, however many entries were read.
            return true;
        }

        /// <summary>
        /// Reads the same XML layout as Initialize, but changes only the two colours and only for
        /// entries not marked Fix. The Category, Viewer and Name attributes in the file are
        /// ignored.
        /// </summary>
        public bool Load(string filename)
        {
            XmlElement item;
            SystemColorNo index;
            XmlElement itemElement;
            Color color;
            int blue;
            int green;
            int red;
            Color color2;
            int backBlue;
            int backGreen;
            int backRed;
            XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);
            if (xmlDocument == null)
            {
                return false;
            }

            XmlElement documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }

            foreach (XmlNode childNode in documentElement.ChildNodes)
            {
                if (childNode is XmlElement xmlElement)
                {
                    if (xmlElement.Name == "SystemColor")
                    {
                        index = ValleLia.Math.StringConvert.ToEnum<SystemColorNo>(xmlElement.GetAttribute("ID"));
                        // The category comes from the table, not the file, so the setting made
                        // earlier by Initialize decides whether an entry is kept.
                        if (this.items[(int)index].Category != SystemColorCategory.Fix)
                        {
                            itemElement = xmlElement["BlackBackColor"];
                            if (itemElement != null)
                            {
                                backRed = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Red"));
                                backGreen = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Green"));
                                backBlue = ValleLia.Math.StringConvert.ToInt32(itemElement.GetAttribute("Blue"));
                                color2 = Color.FromArgb(255, backRed, backGreen, backBlue);
                                this.items[(int)index].BlackBackColor = color2;
                            }

                            item = xmlElement["NormalColor"];
                            if (item != null)
                            {
                                red = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Red"));
                                green = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Green"));
                                blue = ValleLia.Math.StringConvert.ToInt32(item.GetAttribute("Blue"));
                                color = Color.FromArgb(255, red, green, blue);
                                this.items[(int)index].NormalColor = color;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one SystemColor element per non-Fix slot from 0 to 71, with its ID, its Name when
        /// not empty, and the RGB of both colours. Category and Viewer are not written, so the file
        /// fits Load, which does not read them.
        /// </summary>
        public bool Save(string filename)
        {
            short slot;
            XmlElement itemElement;
            XmlElement item;
            string namespaceURI;
            XmlElement xmlElement;

            var xmlDocument = Xml.CreateXmlDocument();
            if (xmlDocument == null)
            {
                return false;
            }

            var documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }

            // The loop covers slots 0 to 71.
            slot = 0;
            do
            {
                if (this.items[slot].Category != SystemColorCategory.Fix)
                {
                    namespaceURI = documentElement.NamespaceURI;
                    itemElement = xmlDocument.CreateElement("SystemColor", namespaceURI);
                    item = xmlDocument.CreateElement("NormalColor", namespaceURI);
                    xmlElement = xmlDocument.CreateElement("BlackBackColor", namespaceURI);
                    documentElement.AppendChild(itemElement);
                    itemElement.AppendChild(item);
                    itemElement.AppendChild(xmlElement);
                    // The ID is the enum name for the slot, which Load turns back into the slot. A
                    // slot with no named SystemColorNo value writes its number instead.
                    itemElement.SetAttribute("ID", ((SystemColorNo)slot).ToString());
                    if (!string.IsNullOrEmpty(this.items[slot].Name))
                    {
                        itemElement.SetAttribute("Name", this.items[slot].Name);
                    }

                    // Only R, G and B are written, and the loaders rebuild each colour with alpha
                    // 255.
                    item.SetAttribute("Red", this.items[slot].NormalColor.R.ToString());
                    item.SetAttribute("Green", this.items[slot].NormalColor.G.ToString());
                    item.SetAttribute("Blue", this.items[slot].NormalColor.B.ToString());
                    xmlElement.SetAttribute("Red", this.items[slot].BlackBackColor.R.ToString());
                    xmlElement.SetAttribute("Green", this.items[slot].BlackBackColor.G.ToString());
                    xmlElement.SetAttribute("Blue", this.items[slot].BlackBackColor.B.ToString());
                }

                slot++;
            }
            while (slot < 72);
            // XmlDocument.Save overwrites the file. An I/O error comes out as an exception rather
            // than a false result.
            xmlDocument.Save(filename);
            return true;
        }

        /// <summary>
        /// Reads the binary layout that Write produces: an Int32 record count, then for each record
        /// the enum name as a string and six Int32 values. Those are normal R, G, B, then
        /// black-background R, G, B.
        /// </summary>
        public void Read(Stream stream)
        {
            short slot;
            Color color;
            Color color2;
            int backBlue;
            int backGreen;
            int backRed;
            int blue;
            int green;
            int red;
            BinaryReader binaryReader = new BinaryReader(stream);
            int count = binaryReader.ReadInt32();

            // A count of 0 or less reads nothing further from the stream.
            if (0 < count)
            {
                var items = this.items;
                int remaining = count;
                do
                {
                    slot = (short)ValleLia.Math.StringConvert.ToEnum<SystemColorNo>(binaryReader.ReadString());
                    red = binaryReader.ReadInt32();
                    green = binaryReader.ReadInt32();
                    blue = binaryReader.ReadInt32();
                    backRed = binaryReader.ReadInt32();
                    backGreen = binaryReader.ReadInt32();
                    backBlue = binaryReader.ReadInt32();
                    // All six values are read before the Fix test, so the stream stays aligned on
                    // the next record even when this entry is skipped.
                    if (items[slot].Category != SystemColorCategory.Fix)
                    {
                        color = Color.FromArgb(255, red, green, blue);
                        items[slot].NormalColor = color;
                        color2 = System.Drawing.Color.FromArgb(255, backRed, backGreen, backBlue);
                        items[slot].BlackBackColor = color2;
                    }
                    remaining--;
                }
                while (remaining > 0);
            }
        }

        public void Write(Stream stream)
        {
            short slot;

            BinaryWriter binaryWriter = new BinaryWriter(stream);
            int count = 0;

            // Non-Fix entries are counted first because the count comes before the records and
            // Read uses it as its loop bound. Both passes use the same test, so the count and the
            // number of records written agree.
            for (int i = 0; i < 72; i++)
            {
                if (this.items[i].Category != SystemColorCategory.Fix)
                {
                    count++;
                }
            }

            binaryWriter.Write(count);
            slot = 0;
            do
            {
                if (this.items[slot].Category != SystemColorCategory.Fix)
                {
                    binaryWriter.Write(((SystemColorNo)slot).ToString());
                    binaryWriter.Write((int)this.items[slot].NormalColor.R);
                    binaryWriter.Write((int)this.items[slot].NormalColor.G);
                    binaryWriter.Write((int)this.items[slot].NormalColor.B);
                    binaryWriter.Write((int)this.items[slot].BlackBackColor.R);
                    binaryWriter.Write((int)this.items[slot].BlackBackColor.G);
                    binaryWriter.Write((int)this.items[slot].BlackBackColor.B);
                }
                slot++;
            }
            while (slot < 72);
            // Flushed but not disposed, so the buffered bytes reach the stream and the caller's
            // stream stays open.
            binaryWriter.Flush();
        }

        public bool IsEqual(SystemColors colors, SystemColorCategory category)
        {
            for (int i = 0; i < 72; i++)
            {
                aa item = this.items[i];
                // Only entries whose category in this table equals the given one are compared, on
                // both colours. Names are ignored, and entries of other categories never make the
                // result false.
                if (item.Category == category && (item.NormalColor != colors.items[i].NormalColor || this.items[i].BlackBackColor != colors.items[i].BlackBackColor))
                {
                    return false;
                }
            }

            return true;
        }

        public void Clear()
        {
            // Every entry is replaced with a fresh default one, which drops colours, categories
            // and names. After this, whether Load and Read leave Fix entries alone depends on a
            // new Initialize.
            this.items = new aa[SlotCount];
            for (int i = 0; i < this.items.Count(); i++)
            {
                this.items[i] = new aa();
            }
        }

        /// <summary>
        /// One colour entry. Its fields are public and are written directly by the loaders of the
        /// enclosing table.
        /// </summary>
        [System.Serializable]
        public class aa
        {
            public Color NormalColor;

            /// <summary>
            /// Second colour of the entry, saved and loaded together with NormalColor.
            /// </summary>
            public Color BlackBackColor;

            /// <summary>
            /// Fix marks an entry that Load, Read, Save, Write and Copy with includeFixd false all
            /// leave alone.
            /// </summary>
            public SystemColorCategory Category;

            public string Name;

            public bool UseBlackBack
            {
                get
                {
                    SystemColorCategory category = this.Category;
                    // CG and Other entries do not use the black-background colour; every other
                    // category, Fix included, does.
                    if (category == SystemColorCategory.CG || category == SystemColorCategory.Other)
                    {
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>An entry stands for its normal colour where a Color is wanted.</summary>
            public static implicit operator Color(SystemColors.aa item) { return item.NormalColor; }

            /// <summary>
            /// Copies all four fields, category and name included. Color is a struct, so the copied
            /// colours are independent values afterwards.
            /// </summary>
            public void Copy(SystemColors.aa item)
            {
                this.NormalColor = item.NormalColor;
                this.BlackBackColor = item.BlackBackColor;
                this.Category = item.Category;
                this.Name = item.Name;
            }

            public SystemColors.aa Clone()
            {
                SystemColors.aa aa = new SystemColors.aa();
                aa.Copy(this);
                return aa;
            }
        }
    }
}
