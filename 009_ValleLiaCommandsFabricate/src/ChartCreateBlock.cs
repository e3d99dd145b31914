/*
 * Represents one block of a chart keyed by a NumberingKey. It owns a list of row objects, which
 * derived classes create through NewChartCreateItem, and a list of other keys recorded as
 * duplicates of this one. Initialize fills both lists; the base version sets only the duplicate
 * keys. LoadFromXml reads the layout SaveToXml writes: Name and Number attributes, one
 * DuplicateNumberingKeys element with NumberingKey children, then one Item element per row, each
 * handed to the row's own LoadFromXml or SaveToXml. The indexer, enumerator, ItemCount and
 * EntityKeySet all read the same row list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 図番ST工番帳票出力のブロッククラスです。
    /// </summary>
    public abstract class ChartCreateBlock : IEnumerable
    {
        /// <summary>
        /// 図番ST工番のキーを格納します。
        /// </summary>
        protected NumberingKey numberingKey;

        /// <summary>
        /// 行情報を格納します。
        /// </summary>
        protected List<ChartCreateItem> chartCreateItems;

        /// <summary>
        /// 重複する図番ST工番のキーを格納します。
        /// </summary>
        protected List<NumberingKey> duplicateNumberingKeys;

        #region 抽象メソッド

        /// <summary>
        /// 図番ST工番帳票出力の行データオブジェクトを新規作成して返します。
        /// </summary>
        /// <returns>
        /// 作成した図番ST工番帳票出力の行オブジェクトです。
        /// </returns>
        public abstract ChartCreateItem NewChartCreateItem();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="numberingKey">図番ST工番のキーです。</param>
        public ChartCreateBlock(NumberingKey numberingKey)
        {
            this.numberingKey = numberingKey;
            // Both lists start empty, so ItemCount is 0 and the indexer returns null until
            // Initialize or LoadFromXml adds rows.
            chartCreateItems = new List<ChartCreateItem>();
            duplicateNumberingKeys = new List<NumberingKey>();
        }

        #endregion

        #region パブリックプロパティ

        /// <summary>
        /// ブロックのキー情報を取得します。
        /// </summary>
        public NumberingKey BlockKey
        {
            // The key is set only by the constructor. LoadFromXml does not read the block's own
            // Name and Number attributes back, so a block rebuilt from XML takes its key from
            // whoever constructs it.
            get { return numberingKey; }
        }

        /// <summary>
        /// 重複する図番ST工番のキーを取得します。
        /// </summary>
        public List<NumberingKey> DuplicateBlockKeys
        {
            // Returns the field itself, so callers that add or remove keys change what SaveToXml
            // writes.
            get { return duplicateNumberingKeys; }
        }

        /// <summary>
        /// 行数を取得します。
        /// </summary>
        public int ItemCount
        {
            get
            {
                int ret = chartCreateItems.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 図番ST工番帳票出力の行データを取得します。
        /// </summary>
        /// <param name="index">インデックスです。</param>
        /// <returns>
        /// 図番ST工番帳票出力の行です。
        /// </returns>
        public ChartCreateItem this[int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing: with three rows, indexes 0
                // to 2 return rows, while -1 or 3 return null.
                if (index >= 0 && index < chartCreateItems.Count)
                {
                    ChartCreateItem ret = chartCreateItems[index];
                    GC.KeepAlive(this);
                    return ret;
                }

                GC.KeepAlive(this);
                return null;
            }
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 列挙子を返します。
        /// </summary>
        /// <returns>
        /// 行情報の列挙子です。
        /// </returns>
        public virtual IEnumerator GetEnumerator()
        {
            // The enumerator walks the row list directly, and a List<T> enumerator throws
            // InvalidOperationException if rows are added while it is in use.
            IEnumerator ret = chartCreateItems.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }

        #endregion

        #region オーバーライド

        /// <summary>
        /// 図番／ST工番に属しているエンティティキーの入った ID セットを返します。
        /// </summary>
        public virtual EntityKeySet EntityKeySet
        {
            get
            {
                // A new set is built on every read by merging the entity keys of all rows in row
                // order. A block with no rows yields an empty set.
                EntityKeySet entityKeySet = new EntityKeySet();

                foreach (ChartCreateItem item in chartCreateItems)
                {
                    entityKeySet.AddRange(item.EntityKeySet);
                }

                GC.KeepAlive(this);
                return entityKeySet;
            }
        }

        /// <summary>
        /// 本メソッドを継承したオブジェクトが派生クラスで実装されている場合に、
        /// 図番ST工番帳票出力の行データを初期化します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="numberingKeys">採番キーのリストです。</param>
        /// <param name="numberingBlocks">採番ブロックのリストです。</param>
        /// <param name="propertyKeys">プロパティキーのリストです。</param>
        /// <param name="entityTreeNodes">エンティティツリーノードです。</param>
        /// <param name="option">帳票作成オプションです。</param>
        /// <returns>
        /// 出力に成功した場合は true、それ以外は false。
        /// </returns>
        public virtual bool Initialize(Database database, List<NumberingKey> numberingKeys,
            List<NumberingBlock> numberingBlocks, IList<string> propertyKeys,
            EntityTreeNodes entityTreeNodes, ChartCreateOption option)
        {
            // 重複ブロックキーの設定
            foreach (NumberingKey numberingKey in numberingKeys)
            {
                // Every key for which != against this block's key is true is appended, so the
                // block's own key stays out of its duplicate list. Nothing is cleared first, so
                // calling Initialize twice, or after LoadFromXml, appends the keys again.
                if (this.numberingKey != numberingKey)
                {
                    duplicateNumberingKeys.Add(numberingKey);
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 本メソッドを継承したオブジェクトが派生クラスで実装されている場合に、
        /// Xml ファイルから情報を読み込みます。
        /// </summary>
        /// <param name="xmlElement">ElementXml の要素です。</param>
        /// <returns>
        /// 読み込みに成功した場合は true、それ以外は false。
        /// </returns>
        public virtual bool LoadFromXml(XmlElement xmlElement)
        {
            // 図番／ST工番の子に存在する情報を読み込む
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                // Text and comment nodes are skipped, and elements named anything other than Item
                // or DuplicateNumberingKeys are ignored, so the order of the children does not
                // matter to this reader.
                XmlElement element = childNode as XmlElement;
                if (element == null)
                {
                    continue;
                }

                // Item 要素
                if (element.Name == "Item")
                {
                    ChartCreateItem item = NewChartCreateItem();
                    {
                        // Loading stops at the first row that fails and returns false. Rows read
                        // before it stay in the list; the failing row is not added.
                        if (!item.LoadFromXml(element))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    chartCreateItems.Add(item);
                }

                // DuplicateNumberingKeys 要素
                else if (element.Name == "DuplicateNumberingKeys")
                {
                    foreach (XmlNode dupeKeyNode in element.ChildNodes)
                    {
                        XmlElement dupeKeyElement = dupeKeyNode as XmlElement;
                        if (dupeKeyElement == null)
                        {
                            continue;
                        }

                        if (dupeKeyElement.Name == "NumberingKey")
                        {
                            // GetAttribute returns an empty string for a missing attribute, so a
                            // NumberingKey element without Name is skipped by the check below.
                            // Keys that are read are appended to whatever the list already holds.
                            string name = dupeKeyElement.GetAttribute("Name");
                            int number = StringConvert.ToInt32(dupeKeyElement.GetAttribute("Number"));

                            if (string.IsNullOrEmpty(name))
                            {
                                continue;
                            }

                            NumberingKey dupeKey = new NumberingKey(name, number);
                            duplicateNumberingKeys.Add(dupeKey);
                        }
                    }
                }
            }

            // ここまで来たら成功
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 本メソッドを継承したオブジェクトが派生クラスで実装されている場合に、
        /// Xml ファイルへ情報を書き込みます。
        /// </summary>
        /// <param name="doc">XmlDocument の要素です。</param>
        /// <param name="xmlElement">ElementXml の要素です。</param>
        public virtual void SaveToXml(XmlDocument doc, XmlElement xmlElement)
        {
            // 図番ST工番名
            xmlElement.SetAttribute("Name", numberingKey.Name);
            // 図番ST工番番号
            xmlElement.SetAttribute("Number", numberingKey.Number.ToString());

            // DuplicateNumberingKeys 要素
            XmlElement dupeKeysElement = doc.CreateElement("DuplicateNumberingKeys", xmlElement.NamespaceURI);
            // The DuplicateNumberingKeys element is written even when the list is empty, and it
            // comes before the Item elements. Children are created in the parent's namespace URI.
            xmlElement.AppendChild(dupeKeysElement);
            foreach (NumberingKey numberingKey in duplicateNumberingKeys)
            {
                // NumberingKey 要素
                XmlElement dupeKeyElement = doc.CreateElement("NumberingKey", dupeKeysElement.NamespaceURI);
                dupeKeysElement.AppendChild(dupeKeyElement);

                // 図番ST工番名
                dupeKeyElement.SetAttribute("Name", numberingKey.Name);
                // 図番ST工番番号
                dupeKeyElement.SetAttribute("Number", numberingKey.Number.ToString());
            }

            // 行数分繰り返す
            foreach (ChartCreateItem item in chartCreateItems)
            {
                // Item 要素
                XmlElement itemElement = doc.CreateElement("Item", xmlElement.NamespaceURI);
                xmlElement.AppendChild(itemElement);

                // Each row writes its content inside its own Item element, the same element
                // LoadFromXml later passes to a new row.
                item.SaveToXml(doc, itemElement);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>
        /// 文字列表現です。
        /// </returns>
        public override string ToString()
        {
            string ret = numberingKey.ToString();
            GC.KeepAlive(this);
            return ret;
        }

        #endregion
    }
}
