/*
 * Reads the row, cell and style elements of an Excel XML spreadsheet into plain objects.
 * ExcelXmlRow.Load walks the Cell children of a row and has each ExcelXmlCell load its attributes
 * and data. It places cells by their Index and MergeAcross values, so list positions follow the
 * sheet's columns. ExcelXmlStyle.Load walks a style element and hands its Borders, Interior,
 * Alignment and Font children to the matching loader classes, which read attributes by local name
 * in the element's own namespace. Colors pass through ExcelXmlSpreadsheet.GetColor and numbers
 * through StringConvert, and several classes compute derived values, such as alignment names and
 * pen numbers, from the loaded strings.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// ExcelXmlセル
    /// </summary>
    public class ExcelXmlCell
    {
        /// <summary>
        /// スタイルID
        /// </summary>
        public string StyleID;
        /// <summary>
        /// 文字列
        /// </summary>
        public string StringData;
        /// <summary>
        /// 文字列か否か
        /// </summary>
        public bool IsString;
        /// <summary>
        /// 横方向に結合するセルの数
        /// </summary>
        public int MergeAcross;
        /// <summary>
        /// 下方向に結合するセルの数
        /// </summary>
        public int MergeDown;

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            XmlElement element;
            string attribute;
            string str;
            System.Collections.IEnumerator enumerator;
            System.IDisposable disposable;

            // StyleID is read by the qualified name ss:StyleID, while the merge counts below are
            // read by local name in the element's own namespace.
            this.StyleID = xmlElement.GetAttribute("ss:StyleID");
            string str2 = "MergeAcross";
            // MergeAcross and MergeDown come from StringConvert.ToInt32 on the attribute text.
            // MergeDown is only stored, while MergeAcross also drives the padding in
            // ExcelXmlRow.Load.
            this.MergeAcross = StringConvert.ToInt32(xmlElement.GetAttribute(str2, xmlElement.NamespaceURI));
            str = "MergeDown";
            this.MergeDown = StringConvert.ToInt32(xmlElement.GetAttribute(str, xmlElement.NamespaceURI));
            enumerator = xmlElement.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    // Non-element child nodes are skipped, and so are elements with names other
                    // than Data or ss:Data.
                    element = (enumerator.Current as XmlElement);
                    if (element != null)
                    {
                        string strg = "Data";
                        if (element.Name == strg)
                        {
                            string str3 = "Type";
                            attribute = element.GetAttribute(str3, element.NamespaceURI);
                            // A typed value other than String fills StringData only while it is
                            // still empty, so it never overwrites text already taken. For example,
                            // a Number-typed Data holding 5 gives StringData 5 and leaves IsString
                            // false.
                            if (!string.IsNullOrEmpty(attribute) && !(attribute == "String"))
                            {
                                if (string.IsNullOrEmpty(this.StringData))
                                {
                                    this.StringData = element.InnerText;
                                }
                            }
                            else
                            {
                                // A missing Type, or Type String, always overwrites StringData.
                                // Only the String case sets IsString, and nothing here resets it
                                // to false.
                                this.StringData = element.InnerText;
                                if (attribute == "String")
                                {
                                    this.IsString = true;
                                }
                            }
                        }
                        else
                        {
                            // Name includes the prefix, so Data and ss:Data compare as different
                            // names; this branch repeats the Data rules so that both forms load
                            // the same way.
                            string strs = "ss:Data";
                            if (element.Name == strs)
                            {
                                string str1 = "Type";
                                attribute = element.GetAttribute(str1, element.NamespaceURI);
                                if (!string.IsNullOrEmpty(attribute) && !(attribute == "String"))
                                {
                                    if (string.IsNullOrEmpty(this.StringData))
                                    {
                                        this.StringData = element.InnerText;
                                    }
                                }
                                else
                                {
                                    this.StringData = element.InnerText;
                                    if (attribute == "String")
                                    {
                                        this.IsString = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed in finally when it supports IDisposable, which also
                // covers the case where reading a child throws.
                disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// ExcelXml行
    /// </summary>
    public class ExcelXmlRow
    {
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height;
        /// <summary>
        /// スタイルID
        /// </summary>
        public string StyleID;
        /// <summary>
        /// セル
        /// </summary>
        public List<ExcelXmlCell> Cells;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExcelXmlRow()
        {
            this.Cells = new List<ExcelXmlCell>();
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            XmlElement element;
            int mergedIndex;
            ExcelXmlCell cell;
            int cellIndex;
            System.Collections.IEnumerator enumerator;
            System.IDisposable disposable;

            string str = "Height";
            // Height and StyleID are read by local name in the row element's namespace.
            this.Height = StringConvert.ToDouble(xmlElement.GetAttribute(str, xmlElement.NamespaceURI));
            string str1 = "StyleID";
            this.StyleID = xmlElement.GetAttribute(str1, xmlElement.NamespaceURI);
            enumerator = xmlElement.ChildNodes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    element = (enumerator.Current as XmlElement);
                    if (element != null)
                    {
                        string str2 = "Cell";
                        // Only children named exactly Cell are taken. Because Name includes any
                        // prefix, a prefixed cell element is skipped.
                        if (element.Name == str2)
                        {
                            string str3 = "Index";
                            // Index is the cell's 1-based column, and the loop below pads with
                            // nulls so the new cell lands at position Index - 1. For example, with
                            // one cell already held and Index 4, two nulls are added and the cell
                            // goes to position 3.
                            cellIndex = StringConvert.ToInt32(element.GetAttribute(str3, element.NamespaceURI));
                            // An Index of 0, or one not beyond the current end, adds no padding,
                            // so the cell is simply appended.
                            while (cellIndex != 0 && cellIndex - 1 > this.Cells.Count)
                            {
                                this.Cells.Add(null);
                            }
                            // Each Cell element gets a fresh ExcelXmlCell, so no data carries over
                            // from the previous cell.
                            cell = new ExcelXmlCell();
                            cell.Load(element);
                            this.Cells.Add(cell);
                            mergedIndex = 0;
                            // MergeAcross nulls follow the cell, so the next cell lands after the
                            // merged span; a cell with MergeAcross 2 takes three positions. Empty
                            // positions in Cells are therefore null, and callers must check for
                            // them.
                            while (mergedIndex < cell.MergeAcross)
                            {
                                this.Cells.Add(null);
                                mergedIndex = mergedIndex + 1;
                            }
                        }
                    }
                }
            }
            finally
            {
                disposable = (enumerator as IDisposable);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// ExcelXml列
    /// </summary>
    public class ExcelXmlColumn
    {
        /// <summary>
        /// 幅
        /// </summary>
        public double Width;
        /// <summary>
        /// スタイルID
        /// </summary>
        public string StyleID;
    }

    /// <summary>
    /// ExcelXml囲い線
    /// </summary>
    public class ExcelXmlBorder
    {
        /// <summary>
        /// 線種
        /// </summary>
        public string LineStyle;
        /// <summary>
        /// 線の太さ
        /// </summary>
        public int Weight;
        /// <summary>
        /// 色
        /// </summary>
        public System.Drawing.Color Color;

        /// <summary>
        /// ペンパターン番号
        /// </summary>
        public Int16 PenPatternNo
        {
            get
            {
                // Only Continuous maps to 1; an empty line style, or any other, gives 0.
                if (string.IsNullOrEmpty(this.LineStyle))
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else if (this.LineStyle == "Continuous")
                {
                    GC.KeepAlive(this);
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// ペン幅番号
        /// </summary>
        public Int16 PenWidthNo
        {
            get
            {
                // Weights 0 to 3 map to 0, 1, 9 and 13, and any other weight gives 0.
                switch (this.Weight)
                {
                    case 0:
                        return 0;
                    case 1:
                        return 1;
                    case 2:
                        return 9;
                    case 3:
                        return 13;
                }
                return 0;
            }
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        /// <returns>囲い線の方向</returns>
        public string Load(XmlElement xmlElement)
        {
            string direction;
            System.Drawing.Color color;

            string str = "Position";
            // Position decides the border's key. Without it, the element is ignored and the other
            // attributes are not read.
            direction = xmlElement.GetAttribute(str, xmlElement.NamespaceURI);
            if (string.IsNullOrEmpty(direction))
            {
                GC.KeepAlive(this);
                return direction;
            }
            string str1 = "LineStyle";
            this.LineStyle = xmlElement.GetAttribute(str1, xmlElement.NamespaceURI);
            string str2 = "Weight";
            this.Weight = StringConvert.ToInt32(xmlElement.GetAttribute(str2, xmlElement.NamespaceURI));
            string str3 = "Color";
            color = ExcelXmlSpreadsheet.GetColor(xmlElement.GetAttribute(str3, xmlElement.NamespaceURI));
            this.Color = color;
            // The two diagonal positions are renamed to BackSlash and Slash. Other positions, such
            // as Top or Left, are returned unchanged and become the key in ExcelXmlStyle.Borders.
            if (direction == "DiagonalLeft")
            {
                direction = "BackSlash";
            }
            else if (direction == "DiagonalRight")
            {
                direction = "Slash";
            }
            GC.KeepAlive(this);
            return direction;
        }
    }

    /// <summary>
    /// ExcelXml内部
    /// </summary>
    public class ExcelXmlInterior
    {
        /// <summary>
        /// 色か
        /// </summary>
        public bool HaveColor;
        /// <summary>
        /// 色
        /// </summary>
        public System.Drawing.Color Color;
        /// <summary>
        /// 模様
        /// </summary>
        public string Pattern;

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            string attribute;
            System.Drawing.Color color;

            string str = "Pattern";
            this.Pattern = xmlElement.GetAttribute(str, xmlElement.NamespaceURI);
            string str1 = "Color";
            attribute = xmlElement.GetAttribute(str1, xmlElement.NamespaceURI);
            // A #FFFFFF color together with a non-empty pattern is treated as no color, so
            // HaveColor ends up false for it.
            if (!string.IsNullOrEmpty(this.Pattern) && attribute == "#FFFFFF")
            {
                attribute = "";
            }
            // HaveColor reflects only whether a color string remains, and GetColor is still called
            // with that string, even when it is empty.
            this.HaveColor = !string.IsNullOrEmpty(attribute);
            color = ExcelXmlSpreadsheet.GetColor(attribute);
            this.Color = color;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// ExcelXml整列
    /// </summary>
    public class ExcelXmlAlignment
    {
        /// <summary>
        /// 垂直位置
        /// </summary>
        public string Vertical;
        /// <summary>
        /// 水平位置
        /// </summary>
        public string Horizontal;
        /// <summary>
        /// 垂直に文字を書く
        /// </summary>
        public bool VerticalText;
        /// <summary>
        /// インデント
        /// </summary>
        public int Indent;
        /// <summary>
        /// 自動的に縮小させる
        /// </summary>
        public bool ShrinkToFit;
        /// <summary>
        /// セル内で折り返す
        /// </summary>
        public bool WrapText;

        /// <summary>
        /// テキスト整列
        /// </summary>
        public string AlignmentText
        {
            get
            {
                string str;

                // Vertical Center, or a distributed vertical setting, goes to the last branches,
                // which give single-word results. Every other vertical value, including empty,
                // gives a Top or Bottom name. For example, Vertical Center with Horizontal Right
                // gives Right, and empty Vertical and Horizontal with VerticalText false give
                // LeftTop.
                if (!(this.Vertical == "Center") && !this.IsDistributedVertical())
                {
                    // Only Bottom selects the Bottom names; Top, an empty string or any other
                    // value falls through to the Top names below.
                    if (this.Vertical == "Bottom")
                    {
                        // Center, Distributed, JustifyDistributed and CenterAcrossSelection all
                        // count as centered here and give the bare vertical name.
                        if (!(this.Horizontal == "Center") && !this.IsDistributedHorizontal() && !(this.Horizontal == "CenterAcrossSelection"))
                        {
                            if (this.Horizontal == "Right")
                            {
                                str = "RightBottom";
                            }
                            else if (this.Horizontal == "Left")
                            {
                                str = "LeftBottom";
                            }
                            else if (this.VerticalText)
                            {
                                // With no Right or Left horizontal value, vertical text gets the
                                // bare vertical name, while ordinary text defaults to the left.
                                str = "Bottom";
                            }
                            else
                            {
                                str = "LeftBottom";
                            }
                        }
                        else
                        {
                            str = "Bottom";
                        }
                    }
                    else if (!(this.Horizontal == "Center") && !this.IsDistributedHorizontal() && !(this.Horizontal == "CenterAcrossSelection"))
                    {
                        if (this.Horizontal == "Right")
                        {
                            str = "RightTop";
                        }
                        else if (this.Horizontal == "Left")
                        {
                            str = "LeftTop";
                        }
                        else if (this.VerticalText)
                        {
                            str = "Top";
                        }
                        else
                        {
                            str = "LeftTop";
                        }
                    }
                    else
                    {
                        str = "Top";
                    }
                }
                else if (string.IsNullOrEmpty(this.Horizontal))
                {
                    // With vertical centering and no horizontal value, vertical text gives Center
                    // and other text gives Left.
                    if (this.VerticalText)
                    {
                        str = "Center";
                    }
                    else
                    {
                        str = "Left";
                    }
                }
                else if (!(this.Horizontal == "Center") && !this.IsDistributedHorizontal() && !(this.Horizontal == "CenterAcrossSelection"))
                {
                    // Here any horizontal value other than Right, such as Left or an unrecognized
                    // value, gives Left.
                    if (this.Horizontal == "Right")
                    {
                        str = "Right";
                    }
                    else
                    {
                        str = "Left";
                    }
                }
                else
                {
                    str = "Center";
                }
                return str;
            }
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            string str5 = "Vertical";
            // Vertical and Horizontal are kept as raw strings, and AlignmentText and the Is checks
            // interpret them later.
            this.Vertical = xmlElement.GetAttribute(str5, xmlElement.NamespaceURI);
            string str6 = "Horizontal";
            this.Horizontal = xmlElement.GetAttribute(str6, xmlElement.NamespaceURI);
            string str7 = "Indent";
            this.Indent = StringConvert.ToInt32(xmlElement.GetAttribute(str7, xmlElement.NamespaceURI));
            string str8 = "1";
            string str9 = "ShrinkToFit";
            // Each flag is true only when its attribute is exactly 1; a missing attribute, or any
            // other value, leaves it false.
            this.ShrinkToFit = xmlElement.GetAttribute(str9, xmlElement.NamespaceURI) == str8;
            string str10 = "1";
            string str11 = "WrapText";
            this.WrapText = xmlElement.GetAttribute(str11, xmlElement.NamespaceURI) == str10;
            string str12 = "1";
            string str13 = "VerticalText";
            this.VerticalText = xmlElement.GetAttribute(str13, xmlElement.NamespaceURI) == str12;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 水平方向に等間隔かを判定する
        /// </summary>
        /// <returns>水平方向に等間隔か</returns>
        public Boolean IsDistributedHorizontal()
        {
            // Both Distributed and JustifyDistributed count as distributed.
            Boolean distributed = this.Horizontal == "Distributed" || this.Horizontal == "JustifyDistributed";
            GC.KeepAlive(this);
            return distributed;
        }

        /// <summary>
        /// 垂直方向に等間隔かを判定する
        /// </summary>
        /// <returns>垂直方向に等間隔か</returns>
        public Boolean IsDistributedVertical()
        {
            Boolean distributed = this.Vertical == "Distributed" || this.Vertical == "JustifyDistributed";
            GC.KeepAlive(this);
            return distributed;
        }

        /// <summary>
        /// 選択範囲の中央か
        /// </summary>
        /// <returns>選択範囲の中央か</returns>
        public Boolean IsCenterAcrossSelection()
        {
            // AlignmentText makes the same comparison inline rather than calling this.
            Boolean centerAcross = this.Horizontal == "CenterAcrossSelection";
            GC.KeepAlive(this);
            return centerAcross;
        }
    }

    /// <summary>
    /// ExcelXmlフォント
    /// </summary>
    public class ExcelXmlFont
    {
        /// <summary>
        /// フォント名
        /// </summary>
        public string FontName;
        /// <summary>
        /// 大きさ
        /// </summary>
        public double Size;
        /// <summary>
        /// 色
        /// </summary>
        public System.Drawing.Color Color;
        /// <summary>
        /// 太字か
        /// </summary>
        public bool Bold;
        /// <summary>
        /// 斜体か
        /// </summary>
        public bool Italic;

        /// <summary>
        /// ミリメートル単位の大きさ
        /// </summary>
        public double SizeMM
        {
            get
            {
                // Size is multiplied by 0.3527 to give millimetres; for example, a size of 10
                // gives 3.527.
                return this.Size * 0.3527;
            }
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            string str5 = "FontName";
            this.FontName = xmlElement.GetAttribute(str5, xmlElement.NamespaceURI);
            string str6 = "Size";
            this.Size = StringConvert.ToDouble(xmlElement.GetAttribute(str6, xmlElement.NamespaceURI));
            string str7 = "Color";
            this.Color = ExcelXmlSpreadsheet.GetColor(xmlElement.GetAttribute(str7, xmlElement.NamespaceURI));
            string str8 = "1";
            string str9 = "Bold";
            this.Bold = xmlElement.GetAttribute(str9, xmlElement.NamespaceURI) == str8;
            string str10 = "1";
            string str11 = "Italic";
            this.Italic = xmlElement.GetAttribute(str11, xmlElement.NamespaceURI) == str10;
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// ExcelXmlスタイル
    /// </summary>
    public class ExcelXmlStyle
    {
        /// <summary>
        /// 囲い線
        /// </summary>
        public Dictionary<string, ExcelXmlBorder> Borders;
        /// <summary>
        /// 内部
        /// </summary>
        public ExcelXmlInterior Interior;
        /// <summary>
        /// 整列
        /// </summary>
        public ExcelXmlAlignment Alignment;
        /// <summary>
        /// フォント
        /// </summary>
        public ExcelXmlFont Font;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExcelXmlStyle()
        {
            // Borders starts empty rather than null. Interior, Alignment and Font stay null unless
            // their elements are found, so callers must check those three.
            this.Borders = new Dictionary<string, ExcelXmlBorder>();
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="xmlElement">XML要素</param>
        public void Load(XmlElement xmlElement)
        {
            XmlElement element;
            System.Collections.IEnumerator enumerator;
            XmlElement element1;
            System.Collections.IEnumerator enumerator1 = xmlElement.ChildNodes.GetEnumerator();
            System.IDisposable disposable;

            try
            {
                // Element names are matched with their prefix, so only unprefixed Borders,
                // Interior, Alignment and Font children are recognized; all other children are
                // skipped.
                while (enumerator1.MoveNext())
                {
                    element = (enumerator1.Current as XmlElement);
                    if (element == null)
                    {
                        continue;
                    }
                    string str = "Borders";
                    if (element.Name == str)
                    {
                        enumerator = element.ChildNodes.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                element1 = (enumerator.Current as XmlElement);
                                if (element1 != null)
                                {
                                    string str1 = "Border";
                                    // Each Border child is loaded, and only those with a non-empty
                                    // position are stored. A later Border with the same position
                                    // replaces the earlier one.
                                    if (element1.Name == str1)
                                    {
                                        ExcelXmlBorder excelXmlBorder = new ExcelXmlBorder();
                                        string str2 = excelXmlBorder.Load(element1);
                                        if (!string.IsNullOrEmpty(str2))
                                        {
                                            this.Borders[str2] = excelXmlBorder;
                                        }
                                    }
                                }
                            }
                            // Once a Borders element is handled, continue skips the Interior,
                            // Alignment and Font checks for it, and the finally block still
                            // disposes the inner enumerator.
                            continue;
                        }
                        finally
                        {
                            disposable = (enumerator as IDisposable);
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                    string strg = "Interior";
                    if (element.Name == strg)
                    {
                        ExcelXmlInterior excelXmlInterior = new ExcelXmlInterior();
                        // The new object is stored before Load runs, and a repeated Interior,
                        // Alignment or Font element replaces the earlier one.
                        this.Interior = excelXmlInterior;
                        excelXmlInterior.Load(element);
                    }
                    else
                    {
                        string str3 = "Alignment";
                        if (element.Name == str3)
                        {
                            ExcelXmlAlignment excelXmlAlignment = new ExcelXmlAlignment();
                            this.Alignment = excelXmlAlignment;
                            excelXmlAlignment.Load(element);
                        }
                        else
                        {
                            string str4 = "Font";
                            if (element.Name == str4)
                            {
                                ExcelXmlFont excelXmlFont = new ExcelXmlFont();
                                this.Font = excelXmlFont;
                                excelXmlFont.Load(element);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The outer enumerator is disposed here, which also covers the case where a child
                // loader throws.
                disposable = (enumerator1 as IDisposable);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }
    }
}
