/*
 * Represents one row of a block: it keeps a reference to its parent block, a set of entity keys,
 * and a string-to-string dictionary of property values. Initialize fills these from a list of
 * numbering items and the database, taking properties only from the first item's entity.
 * LoadFromXml fills them from an element with Entities/Entity and Properties/Property children,
 * and SaveToXml writes that same layout. TryGetPropertyValue reads the dictionary, and RoundLength
 * is a static helper that picks one of three rounding modes by number.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 図番ST工番帳票出力の行クラスです。
    /// </summary>
    public abstract class ChartCreateItem
    {
        /// <summary>
        /// 行の出力に使用する図番ST工番ブロックのインスタンスを格納します。
        /// </summary>
        private ChartCreateBlock parentChartCreateBlock;

        /// <summary>
        /// 図番／ST工番に属しているエンティティキーの入った ID セットを格納します。
        /// </summary>
        private EntityKeySet entityKeySet;

        /// <summary>
        /// エンティティのプロパティ情報の辞書を格納します。
        /// </summary>
        private Dictionary<string, string> propertyValues;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="parentChartCreateBlock">
        /// 図番ST工番ブロックのインスタンスです。
        /// </param>
        public ChartCreateItem(ChartCreateBlock parentChartCreateBlock)
        {
            this.parentChartCreateBlock = parentChartCreateBlock;
            // Both collections start empty, so a row that is neither initialized nor loaded
            // reports no entity keys and finds no properties.
            entityKeySet = new EntityKeySet();
            propertyValues = new Dictionary<string, string>();
        }

        #endregion

        #region パブリックプロパティ

        /// <summary>
        /// 図番ST工番ブロックのインスタンスを返します。
        /// </summary>
        /// <returns>
        /// 図番ST工番ブロックのインスタンスです。
        /// </returns>
        protected ChartCreateBlock ParentChartCreateBlock
        {
            get { return parentChartCreateBlock; }
        }

        /// <summary>
        /// 図番／ST工番に属しているエンティティキーの入った ID セットを返します。
        /// </summary>
        public virtual EntityKeySet EntityKeySet
        {
            // Returns the stored set itself, which the parent block merges into its own
            // EntityKeySet on each read.
            get { return entityKeySet; }
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// プロパティ値を取得します。
        /// </summary>
        /// <param name="propertyKey">プロパティキーです。</param>
        /// <param name="value">プロパティ値です。</param>
        /// <returns>プロパティ値を取得できた場合は true、それ以外は false。</returns>
        public bool TryGetPropertyValue(string propertyKey, ref string value)
        {
            // When the key is missing, TryGetValue sets the out value to null, so the caller's
            // earlier value in the ref argument is overwritten rather than kept. A null
            // propertyKey makes Dictionary throw ArgumentNullException.
            bool ret = propertyValues.TryGetValue(propertyKey, out value);
            GC.KeepAlive(this);
            return ret;
        }

        #endregion

        #region オーバーライド

        /// <summary>
        /// 本メソッドを継承したオブジェクトが派生クラスで実装されている場合に、
        /// 図番ST工番帳票出力の行データを初期化します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="numberingItems">採番アイテムのリストです。</param>
        /// <param name="propertyKeys">プロパティキーのリストです。</param>
        /// <param name="entityTreeNodes">エンティティツリーノードです。</param>
        /// <returns>
        /// 出力に成功した場合は true、それ以外は false。
        /// </returns>
        public virtual bool Initialize(Database database, List<NumberingItem> numberingItems,
            IList<string> propertyKeys, EntityTreeNodes entityTreeNodes)
        {
            // The keys of every numbering item are added, but only the first item is used for
            // properties. An empty list leaves the dictionary untouched, and the method still
            // returns true.
            foreach (NumberingItem item in numberingItems)
            {
                entityKeySet.AddRange(item.EntityKeySet);
            }

            // 先頭の採番アイテムのキーで、エンティティのプロパティを取得する
            if (numberingItems.Count != 0)
            {
                EntityKey entityKey = numberingItems[0].ItemKey;
                // If the first item's key does not resolve to a FacilityEntity, the dictionary
                // keeps its previous contents.
                FacilityEntity facilityEntity = database.FindEntity(entityKey) as FacilityEntity;
                if (facilityEntity != null)
                {
                    // The dictionary is replaced as a whole, so properties set earlier are
                    // discarded rather than merged.
                    propertyValues = ChartCreateUtility.GetPropertyValues(database,
                        facilityEntity, propertyKeys, entityTreeNodes);
                }
            }

            // ここまで来たら成功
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
                XmlElement element = childNode as XmlElement;
                if (element == null)
                {
                    continue;
                }

                // Entities 要素
                if (element.Name == "Entities")
                {
                    foreach (XmlNode entityNode in element.ChildNodes)
                    {
                        XmlElement entityElement = entityNode as XmlElement;
                        if (entityElement == null)
                        {
                            continue;
                        }

                        // Entity 要素
                        if (entityElement.Name == "Entity")
                        {
                            // The EntityKey is built from external ID then entity ID, read from
                            // the same two attributes SaveToXml writes.
                            uint externalID = StringConvert.ToUInt32(entityElement.GetAttribute("ExternalID"));
                            uint entityID = StringConvert.ToUInt32(entityElement.GetAttribute("ID"));
                            EntityKey entityKey = new EntityKey(externalID, entityID);
                            entityKeySet.Add(entityKey);
                        }
                    }
                }

                // Properties 要素
                else if (element.Name == "Properties")
                {
                    foreach (XmlNode propertyNode in element.ChildNodes)
                    {
                        XmlElement propertyElement = propertyNode as XmlElement;
                        if (propertyElement == null)
                        {
                            continue;
                        }

                        // Property 要素
                        string key = propertyElement.GetAttribute("Key");
                        // Every child element of Properties is read as a property whatever its
                        // name, and its InnerText is the plain string SaveToXml stored.
                        string value = propertyElement.InnerText;

                        if (string.IsNullOrEmpty(key))
                        {
                            continue;
                        }

                        // Elements without a Key attribute were skipped above. When two elements
                        // share a Key, the later text wins because this assignment overwrites.
                        propertyValues[key] = value;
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
            // Entities 要素
            XmlElement entitiesElement = doc.CreateElement("Entities", xmlElement.NamespaceURI);
            xmlElement.AppendChild(entitiesElement);
            // One Entity element is written per key, in the set's enumeration order. The Entities
            // element is written even when the set is empty.
            foreach (EntityKey entityKey in entityKeySet)
            {
                // Entity 要素
                XmlElement entityElement = doc.CreateElement("Entity", entitiesElement.NamespaceURI);
                entitiesElement.AppendChild(entityElement);

                uint externalID = entityKey.ExternalID;
                entityElement.SetAttribute("ExternalID", externalID.ToString());

                uint entityID = entityKey.EntityID;
                entityElement.SetAttribute("ID", entityID.ToString());
            }

            // Propetries 要素
            XmlElement propertiesElement = doc.CreateElement("Properties", xmlElement.NamespaceURI);
            xmlElement.AppendChild(propertiesElement);
            // Properties are written in the dictionary's enumeration order. The reader does not
            // depend on this order, because it stores values by Key.
            foreach (string key in propertyValues.Keys)
            {
                // Property 要素
                XmlElement propertyElement = doc.CreateElement("Property", xmlElement.NamespaceURI);
                propertyElement.SetAttribute("Key", key);
                propertyElement.InnerText = propertyValues[key];
                propertiesElement.AppendChild(propertyElement);
            }

            GC.KeepAlive(this);
        }

        #endregion

        #region パブリック静的メソッド

        /// <summary>
        /// 長さを丸めて返します。
        /// </summary>
        /// <param name="lengthOrg">長さです。</param>
        /// <param name="digits">小数点以下の表示桁数です。</param>
        /// <param name="roundType">
        /// 端数処理方法です。0：四捨五入、1：切り上げ、2：切り捨てです。
        /// </param>
        /// <returns>
        /// 丸めた長さです。
        /// </returns>
        public static double RoundLength(double lengthOrg, int digits, int roundType)
        {
            double ret = lengthOrg;

            // roundType selects the mode: 0 rounds, 1 rounds up and 2 rounds down, to digits
            // decimal places through Calc. Any other value falls through the switch, so
            // RoundLength(12.345, 1, 3) returns 12.345 unchanged.
            switch (roundType)
            {
                // 四捨五入
                case 0: ret = Calc.Round(lengthOrg, digits);
                    break;
                // 切り上げ
                case 1: ret = Calc.RoundUp(lengthOrg, digits);
                    break;
                // 切り捨て
                case 2: ret = Calc.RoundDown(lengthOrg, digits);
                    break;
            }

            return ret;
        }

        #endregion
    }
}
