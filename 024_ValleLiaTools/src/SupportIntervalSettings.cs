/*
 * Keeps support interval tables for pipe supports, one per material name, and answers interval and
 * hanger bolt lookups from them. Tables come in through Load from XML, Read from a binary stream,
 * or Copy from another instance, and go out through Save to XML and Write to binary, where Write
 * must produce exactly the byte layout Read consumes. A lookup first finds the material's
 * SupportIntervalItems, snaps the requested size to a stored size with GetNearestValue, then picks
 * one column of that row from the support type, direction and horizontal or purpose kind.
 * Exclusion limits can make the antiseismic horizontal lookup return the caller's default instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// Holds one SupportIntervalItems per material name in allSupportIntervals, created empty by
    /// the constructor; Load and Copy clear it first, while Read merges into it and replaces only
    /// entries whose name repeats.
    /// </summary>
    public class SupportIntervalSettings
    {
        /// <summary>
        /// 全支持間隔設定値
        /// </summary>
        private Dictionary<string, SupportIntervalItems> allSupportIntervals;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SupportIntervalSettings()
        {
            // 全支持間隔設定値
            this.allSupportIntervals = new Dictionary<string, SupportIntervalItems>();
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <param name="xmlFilename">読込むXMLファイル名</param>
        /// <returns>true:成功、false:失敗</returns>
        public bool Load(string xmlFilename)
        {
            // Both checks below run before the Clear, so when the Xml helper returns no document
            // or the document has no root element, Load returns false and the current tables stay
            // untouched.
            XmlDocument xmlDocument = Xml.OpenXmlDocument(xmlFilename);
            if (xmlDocument == null)
                return false;

            XmlElement rootElement = xmlDocument.DocumentElement;
            if (rootElement == null)
                return false;

            // 全支持間隔設定値
            this.allSupportIntervals.Clear();

            // XMLファイルからサイズによる支持間隔の設定
            foreach (XmlNode childNode in rootElement.ChildNodes)
            {
                // Children that are not elements, such as comments, are skipped, as are elements
                // with any name other than SupportIntervalGroup.
                XmlElement xmlElement = childNode as XmlElement;
                if (xmlElement == null)
                    continue;

                const string nodeGroupName = "SupportIntervalGroup";
                if (xmlElement.Name != nodeGroupName)
                    continue;

                // 素材名ごとに追加
                string materialName = xmlElement.GetAttribute("ID");

                // SupportIntervalItems parses the group element itself; assigning through the
                // indexer rather than Add lets a later group with the same ID replace an earlier
                // one instead of throwing.
                SupportIntervalItems supportInterval = new SupportIntervalItems(xmlElement);
                this.allSupportIntervals[materialName] = supportInterval;
            }

            // True even when the root held no group at all, in which case the table is left empty.
            return true;
        }

        /// <summary>
        /// 出力
        /// </summary>
        /// <param name="xmlFilename">出力するXMLファイル名</param>
        /// <returns>true:成功、false:失敗</returns>
        public bool Save(string xmlFilename)
        {
            // Save needs the document from the Xml helper to already carry a root element, which
            // every group is appended to; the file is written only after all materials are added.
            XmlDocument xmlDocument = Xml.CreateXmlDocument();
            if (xmlDocument == null)
                return false;

            XmlElement rootElement = xmlDocument.DocumentElement;
            if (rootElement == null)
                return false;

            // XMLファイルからサイズによる支持間隔の設定
            for (var materialNameEnumerator = this.allSupportIntervals.Keys.GetEnumerator(); materialNameEnumerator.MoveNext();)
            {
                // Each material becomes one SupportIntervalGroup element with ID and Rectangle
                // attributes, holding a SupportInterval element per size followed by up to four
                // exclusion elements.
                string materialName = materialNameEnumerator.Current;

                // 素材ごとに要素を追加
                const string nodeSupportIntervalGroup = "SupportIntervalGroup";
                // Elements are created in the root's namespace so the whole tree shares it.
                XmlElement elementSupportIntervalGroup = xmlDocument.CreateElement(nodeSupportIntervalGroup, rootElement.NamespaceURI);
                if (elementSupportIntervalGroup == null)
                    continue;

                // The group is appended and given its ID before the null check below, so a
                // material whose table is null still leaves a group element with only an ID in the
                // output.
                rootElement.AppendChild(elementSupportIntervalGroup);
                elementSupportIntervalGroup.SetAttribute("ID", materialName);

                SupportIntervalItems supportInterval = this.allSupportIntervals[materialName];
                if (supportInterval == null)
                    continue;

                const string attributeRectangle = "Rectangle";
                elementSupportIntervalGroup.SetAttribute(attributeRectangle, supportInterval.IsRectangle.ToString());

                // Sizes are written in ascending order, each as a SupportInterval element whose
                // Size attribute is the key and whose single SupportIntervalItem child carries all
                // ten values as attributes.
                foreach (var no in supportInterval.GetKeysOrderByAsc())
                {
                    SupportIntervalItem item = supportInterval[no];
                    if (item == null)
                        continue;

                    // サイズごとに要素を追加
                    const string nodeSupportInterval = "SupportInterval";
                    XmlElement elementSupportInterval = xmlDocument.CreateElement(nodeSupportInterval, rootElement.NamespaceURI);
                    if (elementSupportInterval == null)
                        continue;

                    elementSupportIntervalGroup.AppendChild(elementSupportInterval);
                    // Sizes and values are turned into text with ToString, which formats doubles
                    // using the current culture.
                    elementSupportInterval.SetAttribute("Size", no.ToString());

                    // 支持種別ごとに要素を追加
                    const string nodeSupportIntervalItem = "SupportIntervalItem";
                    XmlElement elementSupportIntervalItem = xmlDocument.CreateElement(nodeSupportIntervalItem, rootElement.NamespaceURI);
                    if (elementSupportIntervalItem == null)
                        continue;

                    elementSupportInterval.AppendChild(elementSupportIntervalItem);

                    // 対震横
                    const string attributeAntiseismicHorizontal = "AntiseismicHorizontal";
                    elementSupportIntervalItem.SetAttribute(attributeAntiseismicHorizontal, item.AntiseismicHorizontal.ToString());

                    // 対震エルボ
                    const string attributeAntiseismicEdge = "AntiseismicEdge";
                    elementSupportIntervalItem.SetAttribute(attributeAntiseismicEdge, item.AntiseismicEdge.ToString());

                    // 対震分岐
                    const string attributeAntiseismicBranch = "AntiseismicBranch";
                    elementSupportIntervalItem.SetAttribute(attributeAntiseismicBranch, item.AntiseismicBranch.ToString());

                    // 対震縦（空配管）
                    const string attributeAntiseismicVerticalEmpty = "AntiseismicVerticalEmpty";
                    elementSupportIntervalItem.SetAttribute(attributeAntiseismicVerticalEmpty, item.AntiseismicVerticalEmpty.ToString());

                    // 対震縦（充満配管）
                    const string attributeAntiseismicVerticalFull = "AntiseismicVerticalFull";
                    elementSupportIntervalItem.SetAttribute(attributeAntiseismicVerticalFull, item.AntiseismicVerticalFull.ToString());

                    // 標準横
                    const string attributeStandardHorizontal = "StandardHorizontal";
                    elementSupportIntervalItem.SetAttribute(attributeStandardHorizontal, item.StandardHorizontal.ToString());

                    // 標準エルボ（縦横）
                    const string attributeStandardEdge = "StandardEdge";
                    elementSupportIntervalItem.SetAttribute(attributeStandardEdge, item.StandardEdge.ToString());

                    // 標準分岐（縦横）
                    const string attributeStandardBranch = "StandardBranch";
                    elementSupportIntervalItem.SetAttribute(attributeStandardBranch, item.StandardBranch.ToString());

                    // 標準縦
                    const string attributeStandardVertical = "StandardVertical";
                    elementSupportIntervalItem.SetAttribute(attributeStandardVertical, item.StandardVertical.ToString());

                    // 吊り長さ
                    const string attributeHangerBolt = "HangerBolt";
                    elementSupportIntervalItem.SetAttribute(attributeHangerBolt, item.HangerBolt.ToString());

                }// サイズ

                // Each exclusion condition is written only when it is set, as an element named
                // after the condition with Enabled and Value attributes added by AppendChildToXML;
                // a null condition produces no element.
                if (supportInterval.OuterDiameter != null)
                {
                    double value = supportInterval.OuterDiameter.Value;
                    bool enabled = supportInterval.OuterDiameter.Enabled;

                    const string nodeOuterDiameter = "OuterDiameter";
                    XmlElement elementOuterDiameter = xmlDocument.CreateElement(nodeOuterDiameter, rootElement.NamespaceURI);
                    AppendChildToXML(elementSupportIntervalGroup, elementOuterDiameter, enabled, value);
                }

                if (supportInterval.Perimeter != null)
                {
                    double value = supportInterval.Perimeter.Value;
                    bool enabled = supportInterval.Perimeter.Enabled;

                    const string nodePerimeter = "Perimeter";
                    XmlElement elementPerimeter = xmlDocument.CreateElement(nodePerimeter, rootElement.NamespaceURI);
                    AppendChildToXML(elementSupportIntervalGroup, elementPerimeter, enabled, value);
                }

                if (supportInterval.SupportWidth != null)
                {
                    double value = supportInterval.SupportWidth.Value;
                    bool enabled = supportInterval.SupportWidth.Enabled;

                    const string nodeSupportWidth = "SupportWidth";
                    XmlElement elementSupportWidth = xmlDocument.CreateElement(nodeSupportWidth, rootElement.NamespaceURI);
                    AppendChildToXML(elementSupportIntervalGroup, elementSupportWidth, enabled, value);
                }

                if (supportInterval.HangerLength != null)
                {
                    double value = supportInterval.HangerLength.Value;
                    bool enabled = supportInterval.HangerLength.Enabled;

                    const string nodeHangerLength = "HangerLength";
                    XmlElement elementHangerLength = xmlDocument.CreateElement(nodeHangerLength, rootElement.NamespaceURI);
                    AppendChildToXML(elementSupportIntervalGroup, elementHangerLength, enabled, value);
                }

            }// 素材

            // セーブ
            xmlDocument.Save(xmlFilename);
            // True once XmlDocument.Save finishes; an I/O failure there surfaces as an exception,
            // not as false.
            return true;
        }

        /// <summary>
        /// バイナリから読込
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(Stream stream)
        {
            // Read expects the layout Write produces: an Int32 material count, then per material a
            // length-prefixed name, the IsRectangle flag, an Int32 size count with each size's
            // double key, an Int32 column count and the doubles for the columns from
            // StandardHorizontal up to that count, and finally four optional exclusion blocks. The
            // BinaryReader is never disposed, so the caller's stream stays open.
            BinaryReader fadinStream = new BinaryReader(stream);

            int materialCount = fadinStream.ReadInt32();
            for (int materialNo = 0; materialNo < materialCount; ++materialNo)
            {
                // Entries are merged into the existing table without clearing it, so a name
                // already present is replaced by the one read here.
                string materialName = fadinStream.ReadString();
                SupportIntervalItems supportInterval = new SupportIntervalItems();
                this.allSupportIntervals[materialName] = supportInterval;

                // Field order must match Write exactly; the stream carries no markers, so any
                // mismatch shifts every later value.
                supportInterval.IsRectangle = fadinStream.ReadBoolean();

                int sizeCount = fadinStream.ReadInt32();
                for (int sizeNo = 0; sizeNo < sizeCount; ++sizeNo)
                {
                    double size = fadinStream.ReadDouble();
                    // The row for each size is taken from the new group's indexer and then filled
                    // column by column.
                    SupportIntervalItem item = supportInterval[size];

                    int columnCount = fadinStream.ReadInt32();
                    // The loop uses the same bounds as Write, from StandardHorizontal up to the
                    // count, and Write always stores 10, so each double lands in the column it was
                    // written from.
                    for (SupportIntervalItem.ListIndex column = SupportIntervalItem.ListIndex.StandardHorizontal; column < (SupportIntervalItem.ListIndex)columnCount; ++column)
                    {
                        item.SetValue(column, fadinStream.ReadDouble());
                    }
                }// サイズ数

                // Each exclusion block starts with a presence flag; only when it is true do an
                // Enabled flag and a double limit follow, in the fixed order OuterDiameter,
                // Perimeter, SupportWidth, HangerLength.
                if (fadinStream.ReadBoolean())
                {
                    bool enabled = fadinStream.ReadBoolean();
                    double value = fadinStream.ReadDouble();
                    supportInterval.OuterDiameter = new SupportIntervalExcludeCondition(enabled, value);
                }

                if (fadinStream.ReadBoolean())
                {
                    bool enabled = fadinStream.ReadBoolean();
                    double value = fadinStream.ReadDouble();
                    supportInterval.Perimeter = new SupportIntervalExcludeCondition(enabled, value);
                }
                        
                if (fadinStream.ReadBoolean())
                {
                    bool enabled = fadinStream.ReadBoolean();
                    double value = fadinStream.ReadDouble();
                    supportInterval.SupportWidth = new SupportIntervalExcludeCondition(enabled, value);
                }

                if (fadinStream.ReadBoolean())
                {
                    bool enabled = fadinStream.ReadBoolean();
                    double value = fadinStream.ReadDouble();
                    supportInterval.HangerLength = new SupportIntervalExcludeCondition(enabled, value);
                }

            }// 素材数
        }

        /// <summary>
        /// バイナリへ出力
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(Stream stream)
        {
            // Write emits the binary layout Read consumes, one material block after another in
            // dictionary key order.
            BinaryWriter fadinStream = new BinaryWriter(stream);

            // The count is taken from Keys and the loop below walks the same Keys, so the two
            // agree as long as the table is not changed during the call.
            fadinStream.Write(this.allSupportIntervals.Keys.Count);
            foreach (var materialName in this.allSupportIntervals.Keys)
            {
                fadinStream.Write(materialName);

                SupportIntervalItems supportInterval = this.allSupportIntervals[materialName];
                fadinStream.Write(supportInterval.IsRectangle);

                // サイズ数
                fadinStream.Write(supportInterval.GetKeysOrderByAsc().Count);
                // GetKeysOrderByAsc is called once for the count and again for the loop, so sizes
                // go out ascending and the count matches the entries that follow.
                foreach (var size in supportInterval.GetKeysOrderByAsc())
                {
                    SupportIntervalItem item = supportInterval[size];

                    // サイズ
                    fadinStream.Write(size);

                    // 列数
                    int columnCount = 10;
                    // The column count is fixed at 10 and stored with every size so that Read runs
                    // the same loop bound; each value comes from GetValue with 0 as the fallback.
                    fadinStream.Write(columnCount);
                    for (SupportIntervalItem.ListIndex column = SupportIntervalItem.ListIndex.StandardHorizontal; column < (SupportIntervalItem.ListIndex)columnCount; ++column)
                    {
                        double value = item.GetValue(column, 0);
                        fadinStream.Write(value);
                    }
                }

                // 除外項目分
                byte needData = (byte)(supportInterval.OuterDiameter != null ? 1 : 0);
                // A presence flag precedes each exclusion condition: false alone when the
                // condition is null, or true followed by Enabled and Value.
                fadinStream.Write(needData != 0);
                if (supportInterval.OuterDiameter != null)
                {
                    fadinStream.Write(supportInterval.OuterDiameter.Enabled);
                    fadinStream.Write(supportInterval.OuterDiameter.Value);
                }

                needData = (byte)(supportInterval.Perimeter != null ? 1 : 0);
                fadinStream.Write(needData != 0);
                if (supportInterval.Perimeter != null)
                {
                    fadinStream.Write(supportInterval.Perimeter.Enabled);
                    fadinStream.Write(supportInterval.Perimeter.Value);
                }

                needData = (byte)(supportInterval.SupportWidth != null ? 1 : 0);
                fadinStream.Write(needData != 0);
                if (supportInterval.SupportWidth != null)
                {
                    fadinStream.Write(supportInterval.SupportWidth.Enabled);
                    fadinStream.Write(supportInterval.SupportWidth.Value);
                }

                needData = (byte)(supportInterval.HangerLength != null ? 1 : 0);
                fadinStream.Write(needData != 0);
                if (supportInterval.HangerLength != null)
                {
                    fadinStream.Write(supportInterval.HangerLength.Enabled);
                    fadinStream.Write(supportInterval.HangerLength.Value);
                }

            }// 素材数

            // Flush pushes the buffered bytes to the stream; the writer itself is not disposed, so
            // the stream remains open for the caller.
            fadinStream.Flush();
        }

        /// <summary>
        /// 設備支持間隔設定を複製します
        /// </summary>
        /// <returns>設備支持間隔設定</returns>
        public SupportIntervalSettings Clone()
        {
            // Clone returns a new instance filled through Copy, so it holds its own
            // SupportIntervalItems objects rather than the source's.
            SupportIntervalSettings setting = new SupportIntervalSettings();
            setting.Copy(this);
            return setting;
        }

        /// <summary>
        /// 設備支持間隔設定を複製します
        /// </summary>
        /// <param name="source">複製元の設備支持間隔設定</param>
        public void Copy(SupportIntervalSettings source)
        {
            // Copy first empties this table, then makes a new SupportIntervalItems per source
            // material and fills it through SupportIntervalItems.Copy, so the group objects in the
            // two settings are separate instances.
            this.allSupportIntervals.Clear();

            foreach (var materialName in source.allSupportIntervals.Keys)
            {
                SupportIntervalItems sourceSupportInterval = source.allSupportIntervals[materialName];

                SupportIntervalItems addSupportInterval = new SupportIntervalItems();
                addSupportInterval.Copy(sourceSupportInterval);

                this.allSupportIntervals[materialName] = addSupportInterval;
            }
        }

        /// <summary>
        /// サイズから支持間隔情報を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <returns>支持間隔情報</returns>
        public SupportIntervalItem GetSupportIntervalItem(string materialName, double size)
        {
            // Returns null for an unknown material; otherwise the requested size is snapped to a
            // stored key with GetNearestValue and the row under that key is returned.
            SupportIntervalItems supportIntervalItems = this.GetSupportIntervalItems(materialName);
            if (supportIntervalItems == null)
                return null;

            double no = this.GetNearestValue(supportIntervalItems, size);

            SupportIntervalItem supportIntervalItem = supportIntervalItems[no];
            return supportIntervalItem;
        }

        /// <summary>
        /// 素材名から支持間隔情報群を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <returns>支持間隔情報群</returns>
        public SupportIntervalItems GetSupportIntervalItems(string materialName)
        {
            // ContainsKey guards the lookup, so an unknown material returns null instead of
            // throwing KeyNotFoundException.
            if (this.allSupportIntervals.ContainsKey(materialName))
            {
                SupportIntervalItems supportIntervalItems = this.allSupportIntervals[materialName];
                return supportIntervalItems;
            }

            return null;
        }

        /// <summary>
        /// サイズから支持間隔を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <param name="supportType">支持種別</param>
        /// <param name="direction">向き指定</param>
        /// <param name="horizontalType">横指定</param>
        /// <param name="purposeType">縦配管目的</param>
        /// <param name="isSupportOnlyOne">12m程度で支持が１箇所か</param>
        /// <param name="outerDiameter">外径</param>
        /// <param name="perimeter">周長</param>
        /// <param name="hangerLength">吊長さ</param>
        /// <param name="supportWidth">支保工幅</param>
        /// <returns>支持間隔</returns>
        public double GetSupportInterval(string materialName, double size, SupportIntervalItem.SupportType supportType ,SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType, bool isSupportOnlyOne, double outerDiameter, double perimeter, double hangerLength, double supportWidth)
        {
            // Passes 0 as the default, so callers get 0 when the material is unknown, no row is
            // found or an exclusion limit applies.
            return this.GetSupportInterval(materialName, size, supportType, direction, horizontalType, purposeType, isSupportOnlyOne, outerDiameter, perimeter, hangerLength, supportWidth, 0);
        }

        /// <summary>
        /// サイズから支持間隔を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <param name="supportType">支持種別</param>
        /// <param name="direction">向き指定</param>
        /// <param name="horizontalType">横指定</param>
        /// <param name="purposeType">縦配管目的</param>
        /// <param name="isSupportOnlyOne">12m程度で支持が１箇所か</param>
        /// <param name="outerDiameter">外径</param>
        /// <param name="perimeter">周長</param>
        /// <param name="hangerLength">吊長さ</param>
        /// <param name="supportWidth">支保工幅</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>支持間隔</returns>
        public double GetSupportInterval(string materialName, double size, SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType, bool isSupportOnlyOne, double outerDiameter, double perimeter, double hangerLength, double supportWidth, double defaultValue)
        {
            // 除外項目の確認
            SupportIntervalItems supportIntervalItems = this.GetSupportIntervalItems(materialName);
            if (supportIntervalItems == null)
                return defaultValue;

            // Exclusion limits only apply to antiseismic supports on horizontal runs; every other
            // combination goes straight to the table lookup.
            if (supportType == SupportIntervalItem.SupportType.Antiseismic &&  direction == SupportIntervalItem.SupportDirection.Horizontal)
            {
                // Each exclusion returns the default when its condition exists, is enabled, and
                // the measured value lies between 0 and the limit inclusive. With an enabled
                // Perimeter limit of 300, a perimeter of 250 or 300 returns the default, 301 does
                // not, and -1 skips the check. The outer diameter check also needs
                // isSupportOnlyOne to be true.
                if (isSupportOnlyOne && supportIntervalItems.OuterDiameter != null && supportIntervalItems.OuterDiameter.Enabled && 0 <= outerDiameter &&  outerDiameter <= supportIntervalItems.OuterDiameter.Value)
                    return defaultValue;

                if (supportIntervalItems.Perimeter != null && supportIntervalItems.Perimeter.Enabled && 0 <= perimeter && perimeter <= supportIntervalItems.Perimeter.Value)
                    return defaultValue;

                if (supportIntervalItems.SupportWidth != null && supportIntervalItems.SupportWidth.Enabled && 0 <= supportWidth && supportWidth <= supportIntervalItems.SupportWidth.Value)
                    return defaultValue;

                if (supportIntervalItems.HangerLength != null && supportIntervalItems.HangerLength.Enabled && 0 <= hangerLength && hangerLength <= supportIntervalItems.HangerLength.Value)
                    return defaultValue;
            }

            // 支持間隔項目
            double retValue = this.GetSupportInterval(materialName, size, supportType, direction, horizontalType, purposeType, defaultValue);
            // When no exclusion applies, the seven-parameter overload picks the column and reads
            // the value.
            return retValue;
        }

        /// <summary>
        /// サイズから支持間隔を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <param name="supportType">支持種別</param>
        /// <param name="direction">向き指定</param>
        /// <param name="horizontalType">横指定</param>
        /// <param name="purposeType">縦配管目的</param>
        /// <returns>支持間隔</returns>
        public double GetSupportInterval(string materialName, double size, SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType)
        {
            // Passes 0 as defaultValue, so an unknown material or a missing row gives 0.
            return this.GetSupportInterval(materialName, size, supportType, direction, horizontalType, purposeType, 0);
        }

        /// <summary>
        /// サイズから支持間隔を取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <param name="supportType">支持種別</param>
        /// <param name="direction">向き指定</param>
        /// <param name="horizontalType">横指定</param>
        /// <param name="purposeType">縦配管目的</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>支持間隔</returns>
        public double GetSupportInterval(string materialName, double size, SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType, double defaultValue)
        {
            // A null row returns defaultValue before any column is chosen.
            SupportIntervalItem item = this.GetSupportIntervalItem(materialName, size);
            if (item == null)
                return defaultValue;

            // The column follows from three choices: antiseismic or not, horizontal or not, then
            // the kind of horizontal run or the vertical purpose. Any horizontalType other than
            // Horizontal or Edge maps to a Branch column, any purposeType other than Empty maps to
            // AntiseismicVerticalFull, and the standard vertical column ignores purposeType; for
            // example Antiseismic, vertical and Empty give AntiseismicVerticalEmpty.
            SupportIntervalItem.ListIndex column;

            if (supportType == SupportIntervalItem.SupportType.Antiseismic)
            {
                if (direction == SupportIntervalItem.SupportDirection.Horizontal)
                    column = horizontalType == SupportIntervalItem.SupportHorizontalType.Horizontal ? SupportIntervalItem.ListIndex.AntiseismicHorizontal : (horizontalType == SupportIntervalItem.SupportHorizontalType.Edge ? SupportIntervalItem.ListIndex.AntiseismicEdge : SupportIntervalItem.ListIndex.AntiseismicBranch);
                else
                    column = purposeType == SupportIntervalItem.SupportPurposeType.Empty ? SupportIntervalItem.ListIndex.AntiseismicVerticalEmpty : SupportIntervalItem.ListIndex.AntiseismicVerticalFull;
            }
            else
            {
                if (direction == SupportIntervalItem.SupportDirection.Horizontal)
                    column = horizontalType == SupportIntervalItem.SupportHorizontalType.Horizontal ? SupportIntervalItem.ListIndex.StandardHorizontal : (horizontalType == SupportIntervalItem.SupportHorizontalType.Edge ? SupportIntervalItem.ListIndex.StandardEdge : SupportIntervalItem.ListIndex.StandardBranch);
                else
                    column = SupportIntervalItem.ListIndex.StandardVertical;
            }

            // The chosen column is read through GetValue, which also receives defaultValue.
            double value = item.GetValue(column, defaultValue);
            return value;
        }

        /// <summary>
        /// サイズからつり元ボルトサイズを取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>つり元ボルトサイズ</returns>
        public double GetHangerBoltSize(string materialName, double size, double defaultValue)
        {
            // The bolt size comes from the HangerBolt property of the nearest-size row;
            // defaultValue is returned only when no row is found, not when HangerBolt itself is
            // zero.
            SupportIntervalItem item = this.GetSupportIntervalItem(materialName, size);
            if (item == null)
                return defaultValue;

            double value = item.HangerBolt;
            return value;
        }

        /// <summary>
        /// サイズからつり元ボルトサイズを取得
        /// </summary>
        /// <param name="materialName">素材名</param>
        /// <param name="size">口径</param>
        /// <returns>つり元ボルトサイズ</returns>
        public double GetHangerBoltSize(string materialName, double size)
        {
            // Same lookup as the overload above, with 0 in place of a caller default.
            SupportIntervalItem item = this.GetSupportIntervalItem(materialName, size);
            if (item == null)
                return 0;

            double value = item.HangerBolt;
            return value;
        }

        /// <summary>
        /// 指定されたサイズから有効な値を取得する
        /// (指定値が定義ボード内の値以上で最大の値を取得)
        /// </summary>
        private double GetNearestValue(SupportIntervalItems items, double size)
        {
            // Returns the largest stored size not above size, the smallest stored size when size
            // is below all of them, and the only key when there is one. With keys 15, 20, 25, 32:
            // size 22 stops at 25 and returns 20; size 20 also returns 20; size 10 returns 15;
            // size 40 runs past the loop and returns 32.
            if (items != null && !(size < 0))
            {   
                List<double> keys = items.GetKeysOrderByAsc();
                // With no key, 0 is returned. A negative size
                // or null items also gives 0.
                if (keys.Count == 0)
                    return 0;

                // The loop relies on the keys being ascending: the first key greater than size
                // marks the step, and the key before it is the answer.
                for (int no = 1; no < keys.Count; ++no)
                {
                    if (size < keys[no])
                        return keys[no - 1];
                }

                return keys[keys.Count - 1];
            }

            return 0;
        }

        /// <summary>
        /// 列インデックスを取得
        /// </summary>
        private SupportIntervalItem.ListIndex GetColumnIndex(SupportIntervalItem.SupportType supportType, SupportIntervalItem.SupportDirection direction, SupportIntervalItem.SupportHorizontalType horizontalType, SupportIntervalItem.SupportPurposeType purposeType)
        {
            // Maps the same four choices to a column as the seven-parameter GetSupportInterval
            // does inline, including a Branch column for any horizontal kind other than Horizontal
            // or Edge.
            if (supportType == SupportIntervalItem.SupportType.Antiseismic)
            {
                if (direction == SupportIntervalItem.SupportDirection.Horizontal)
                    return horizontalType == SupportIntervalItem.SupportHorizontalType.Horizontal ? SupportIntervalItem.ListIndex.AntiseismicHorizontal : (horizontalType == SupportIntervalItem.SupportHorizontalType.Edge ? SupportIntervalItem.ListIndex.AntiseismicEdge : SupportIntervalItem.ListIndex.AntiseismicBranch);
                else
                    return purposeType == SupportIntervalItem.SupportPurposeType.Empty ? SupportIntervalItem.ListIndex.AntiseismicVerticalEmpty : SupportIntervalItem.ListIndex.AntiseismicVerticalFull;
            }
            else
            {
                if (direction == SupportIntervalItem.SupportDirection.Horizontal)
                    return horizontalType == SupportIntervalItem.SupportHorizontalType.Horizontal ? SupportIntervalItem.ListIndex.StandardHorizontal : (horizontalType == SupportIntervalItem.SupportHorizontalType.Edge ? SupportIntervalItem.ListIndex.StandardEdge : SupportIntervalItem.ListIndex.StandardBranch);
                else
                    return SupportIntervalItem.ListIndex.StandardVertical;
            }
        }

        private void AppendChildToXML(XmlElement xmlElementParent, XmlElement xmlElementChild, bool enabled, double value)
        {
            // Nothing is written when either element is null; otherwise the child is attached
            // first and then gets Enabled and Value attributes as text.
            if (xmlElementParent != null && xmlElementChild != null)
            {
                xmlElementParent.AppendChild(xmlElementChild);

                const string attributeEnabled = "Enabled";
                bool _enabled = enabled;
                xmlElementChild.SetAttribute(attributeEnabled, _enabled.ToString());

                const string attributeValue = "Value";
                double _value = value;
                xmlElementChild.SetAttribute(attributeValue, _value.ToString());
            }
        }

        /// <summary>
        /// 素材支持間隔設定を追加します
        /// </summary>
        /// <param name="source">AWS支持設定</param>
        /// <param name="addMaterialName">追加素材名</param>
        private void AddMaterialSetting(SupportIntervalSettings source, string addMaterialName)
        {
            // A material missing from source leaves this table as it is; a found one is copied
            // into a new SupportIntervalItems and replaces any entry of the same name here.
            SupportIntervalItems supportIntervalItems = source.GetSupportIntervalItems(addMaterialName);
            if (supportIntervalItems != null)
            {
                SupportIntervalItems newSupportIntervalItems = new SupportIntervalItems();
                newSupportIntervalItems.Copy(supportIntervalItems);
                this.allSupportIntervals[addMaterialName] = newSupportIntervalItems;
            }
        }

        /// <summary>
        /// AWS-支持設定と同じ素材のみを設定します。
        /// </summary>
        public void AddMaterialSettings_RefrigerantAluminumPipe(SupportIntervalSettings source)
        {
            // Copies just the one material named here from source and keeps every other material
            // already present.
            this.AddMaterialSetting(source, "冷媒用アルミ管");
        }
    }
}
