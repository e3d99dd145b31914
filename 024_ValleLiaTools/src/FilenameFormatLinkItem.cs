/*
 * Describes one link item of a filename format: an ID, a display name and a kind. It offers value
 * equality over all three fields with a hash code built from the same fields, plus copy and clone.
 * It converts to and from StringConvert.FormatComponent and loads from the attributes of an XML
 * element. Missing data ends up as empty strings and Unknown when loading.
 */
using System;
using System.Xml.XPath;
using ValleLia.Math;

namespace ValleLia.Tools
{
    #region リンク項目
    //-------------------------
    // リンク項目
    //-------------------------
    public class FilenameFormatLinkItem : IEquatable<FilenameFormatLinkItem>
    {
        public string ID;
        public string Name;
        public Type ItemType;

        /// <summary>
        /// Unknown is the first member and so the default value, so a new item starts as Unknown.
        /// </summary>
        public enum Type
        {
            Unknown,

            Normal,    ///< 通常
            DocumentInfoPrefix,  ///< 文書情報
            DrawingInfoPrefix,  ///< 図面情報
        };


        #region イコール判定
        //---------------------
        // Equals
        // スタティック等価判定
        //---------------------
        public static bool Equals(FilenameFormatLinkItem linkItemA, FilenameFormatLinkItem linkItemB)
        {
            // Two null items are equal; a null and a non-null item are not.
            if ((linkItemA != null) && (linkItemB != null))
            {
                if (!StringConvert.IsEqualString(linkItemA.ID, linkItemB.ID))
                {
                    return false;
                }
                if (!StringConvert.IsEqualString(linkItemA.Name, linkItemB.Name))
                {
                    return false;
                }
                if (linkItemA.ItemType != linkItemB.ItemType)
                {
                    return false;
                }

                return true;
            }
            else if ((linkItemA == null) && (linkItemB == null))
            {
                return true;
            }

            return false;
        }

        //--------
        // Equals
        // インスタンスが等しいか判定
        //--------
        public override bool Equals(object obj)
        {
            // An object of another type becomes null through as, and so compares unequal to this
            // non-null instance.
            return Equals(obj as FilenameFormatLinkItem);
        }

        //--------
        // Equals
        // インスタンスが等しいか判定
        //--------
        public virtual bool Equals(FilenameFormatLinkItem other)
        {
            return Equals(this, other);
        }
        #endregion
        #region ハッシュ変換
        //-------------
        // GetHashCode
        // ハッシュコードを得る
        //-------------
        public override int GetHashCode()
        {
            // The value tuple combines the three fields and tolerates null strings.
            int hashCode = (ID, Name, ItemType).GetHashCode();

            GC.KeepAlive(this);

            return hashCode;
        }
        #endregion

        //--------
        // ToString
        //--------
        public override string ToString()
        {
            // Returns null when Name was never set.
            return Name;
        }

        #region 更新処理

        //-------------
        // Copy
        // リンク項目を複製して取得
        //-------------
        public void Copy(FilenameFormatLinkItem source)
        {
            ID = source.ID;
            Name = source.Name;
            ItemType = source.ItemType;
        }

        //---------
        // Clone
        // インスタンスを複製して取得
        //---------
        public FilenameFormatLinkItem Clone()
        {
            var clone = new FilenameFormatLinkItem();
            clone.Copy(this);

            return clone;
        }

        // テキストリンクに変換した形式で取得
        public StringConvert.FormatComponent GetStringFormat()
        {
            var result = new StringConvert.FormatComponent();
            // The output always uses this fixed link name and empty entity and parameter fields.
            // Only ID (as PropertyID) and Name (as Value) are carried.
            result.LinkName = "TextLink(0)";
            result.EntityID = "";
            result.PropertyID = ID;
            result.ParameterType = "";
            result.Value = Name;

            return result;
        }

        // テキストリンクの形式からリンク項目を生成
        public static FilenameFormatLinkItem CreateFormatLinkItem(StringConvert.FormatComponent value)
        {
            // Any non-null link name is accepted, not only the one GetStringFormat writes. The
            // type is always set to Normal, so a DocumentInfoPrefix item comes back as Normal
            // after a round trip.
            if (value.LinkName != null)
            {
                var result = new FilenameFormatLinkItem();
                result.ID = value.PropertyID;
                result.Name = value.Value;
                result.ItemType = Type.Normal;

                return result;
            }

            return null;
        }
        #endregion

        #region 読み込み
        //------------
        // Load
        // XMLからリンク項目を取得(Child)
        //------------
        public void Load(XPathNavigator xNavi)
        {
            // Resetting first means attributes absent from the XML leave empty strings and Unknown
            // rather than earlier values.
            ID = "";
            Name = "";
            ItemType = Type.Unknown;

            // Working on a clone leaves the caller's navigator on its element.
            var navi = xNavi.Clone();
            if (navi.MoveToFirstAttribute())
            {
                do
                {
                    string tmp;
                    tmp = "ID";
                    Type tmpEnum;
                    // Attribute names are compared case-sensitively and unknown attributes are
                    // ignored. Inside do-while, continue jumps to the MoveToNextAttribute
                    // condition, so it moves on to the next attribute.
                    if (navi.Name == tmp)
                    {
                        this.ID = navi.Value;
                        continue;
                    }

                    tmp = "Name";
                    if (navi.Name == tmp)
                    {
                        this.Name = navi.Value;
                        continue;
                    }

                    tmp = "Type";
                    if (navi.Name == tmp)
                    {
                        tmpEnum = Type.Unknown;
                        // TryParse is case-sensitive here and also accepts numeric text. For
                        // example, "Normal" gives Normal and "2" gives DocumentInfoPrefix.
                        // Unparsable text leaves the type as it was.
                        if (Enum.TryParse(navi.Value, out tmpEnum))
                        {
                            this.ItemType = tmpEnum;
                        }
                        continue;
                    }
                }
                while (navi.MoveToNextAttribute());

                // Example: an element with ID="A1" and no Type attribute becomes Normal. An
                // element with no attributes at all skips this check and stays Unknown.
                if (!String.IsNullOrEmpty(ID) && ItemType == Type.Unknown)
                {
                    ItemType = Type.Normal;
                }
            }
        }
        #endregion
    }
    #endregion
}
