/*
 * Resolves template property keys of the form **[class][name], optionally followed by digits, into
 * text values. It reads from a Database's document settings and from a facility entity, including
 * the entity's entity tree and zone membership. GetPropertyEntityTreeNodes runs first to fetch the
 * tree nodes named by keys in the 系統管理 class. GetPropertyValues then uses that map whenever a
 * candidate ID starts with EntityTree., walking the nodes with GetEntityTreePropertyValue.
 * ToViewportName is a separate string conversion, and NewChartCreateDocument leaves the concrete
 * document type to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Fabricate
{
    public abstract class ChartCreateUtility
    {
        protected Database database;

        public abstract ChartCreateDocument NewChartCreateDocument(Database database,
                                                              NumberingDictionary numberingDictionary,
                                                              TemplateDocumentInfo templateDocumentInfo,
                                                              Dictionary<string, string> documentAttributes,
                                                              ChartCreateOption option);

        public ChartCreateUtility()
        {
        }





        ///////////////////////////////////////////////////////////////////////////
        //----
        #region ■出力
        //----


        /// <summary>
        /// 属性テンプレートから属性パネルのツリー情報を取得します。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="propertyList"></param>
        /// <returns></returns>
        public static EntityTreeNodes GetPropertyEntityTreeNodes(Database database, IList<string> propertyList)
        {
            string message;
            EntityTreeNodes returnList;
            string[] matchGroups = null; // 0:完全一致, 1:第1グループ, 2:第2グループ, 3:第3グループ...

            // 属性がないのでツリーノードを取得する必要はない
            if (propertyList.Count == 0)
            {
                // Having no keys or no document both yield an empty map rather than null, so
                // callers can still look things up in the result.
                return new EntityTreeNodes();
            }

            // ドキュメントがないのでツリーノードを取得するのは無理
            if (database.Document == null)
            {
                return new EntityTreeNodes();
            }

            // 正規表現オブジェクトの作成
            Regex regObj = new Regex("^\\*\\*\\[(.+)\\]\\[(.+)\\]([0-9]*)$");

            returnList = new EntityTreeNodes();

            foreach (var key in propertyList)
            {
                // ノード名の取得
                matchGroups = null;
                // Keys that don't match the pattern are skipped. For **[A][B]2 the groups are A, B
                // and 2.
                if (!TemplateUtility.TryGetPropertyNameFormat(regObj, key, ref matchGroups))
                {
                    continue;
                }

                // Only keys in the 系統管理 class name entity tree nodes, and group 2 holds the node
                // name.
                if (matchGroups[1] != "系統管理")
                {
                    continue;
                }

                message = matchGroups[2];

                // すでに存在するネームの場合は処理しない
                if (returnList.ContainsKey(message))
                {
                    // The first key with a given node name wins, so suffixed variants such as
                    // **[系統管理][X]1 and **[系統管理][X]2 share one node.
                    continue;
                }

                // ツリーノードコレクションの取得。
                // EntityTreeNodeInfoValueに登録されていない場合は、処理が無駄に
                // 重いので、取得しない
                EntityTreeNode node
                            = database.Document.EntityTreePanel.GetEntityTreeNode(message);
                if (node == null)
                {
                    continue;
                }
                returnList.Add(message, node);
            }

            return returnList;
        }


        /// <summary>
        /// 属性エンティティからエンティティツリーの値を取得します。
        /// エンティティツリーは数字の大小を考慮して表示されるのではないので、
        /// ソートして、昇順にならないように注意。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="entity"></param>
        /// <param name="returnList"></param>
        public static void GetEntityTreePropertyValue(EntityTreeNode node,
                                                      Entity entity,
                                                      List<string> returnList)
        {
            // Only leaf nodes add results. A leaf matches when its Ids map has the entity's
            // ExternalID and that entry's list holds the entity's ID. Example: for an entity with
            // ExternalID 1 and ID 42, a leaf named A|B with Ids {1: [42]} adds A\B.
            if (node.Nodes.Count == 0)
            {
                Dictionary<uint, List<uint>> ids = node.Ids;
                if (ids != null)
                {
                    uint editorID = entity.ExternalID;
                    uint entityID = entity.ID;

                    if (ids.ContainsKey(editorID) &&
                        ids[editorID].Contains(entityID))
                    {
                        returnList.Add(node.Name.Replace("|", "\\"));
                    }
                }
            }

            // Recursion is depth-first in child order, so returnList follows tree order, and
            // GetPropertyValues takes the first match.
            foreach (EntityTreeNode child in node.Nodes)
            {
                GetEntityTreePropertyValue(child, entity, returnList);
            }
        }


        /// <summary>
        /// 属性テンプレートから属性値の情報を取得します。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="propertyKeys"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetPropertyValues(
                                        Database database,
                                        FacilityEntity fEntity,
                                        IList<string> propertyKeys,
                                        EntityTreeNodes entityTreeNodes)
        {
            string message;
            string tmp;
            StringEnumerator e;
            string key;
            Dictionary<string, string> returnDictionary;
            string[] matchGroups = null; // 0:完全一致, 1:第1グループ, 2:第2グループ, 3:第3グループ...

            returnDictionary = new Dictionary<string, string>();

            // 正規表現オブジェクトの作成
            Regex regObj = new Regex("^\\*\\*\\[(.+)\\]\\[(.+)\\]([0-9]*)$");

            DocumentSettings documentSettings = database.FindDocumentSettingsEntity()
                                                    as DocumentSettings;
            // Without a DocumentSettings entity no key can be resolved, so an empty dictionary is
            // returned even when an entity is given.
            if (documentSettings == null)
            {
                return returnDictionary;
            }

            GetPropertyIDsArg arg = new GetPropertyIDsArg();
            arg.IgnoreNonAggregate = true;
            // ids1 and ids2 list the property IDs that the settings and the entity hold. A
            // candidate ID is read through GetPropertyTextForCSVExport only from a source whose
            // list contains it.
            StringCollection ids1 = documentSettings.GetPropertyIDs(arg);

            // PropertyIDを文字列へ変換して取得
            StringCollection ids2;
            if (fEntity != null)
            {
                ids2 = fEntity.GetPropertyIDs(arg);
            }
            else
            {
                // With no entity, an empty collection keeps the later Contains checks valid.
                ids2 = new StringCollection();
            }

            foreach (var key1 in propertyKeys)
            {
                matchGroups = null;
                if (!TemplateUtility.TryGetPropertyNameFormat(regObj, key1, ref matchGroups))
                {
                    continue;
                }

                string className = matchGroups[1];
                string propertyName = matchGroups[2];

                // テンプレートに元々書いてあるキーを取得し直す。キーからユーティリティークラス情報を取る場合があるので。
                message = "";
                tmp = key1;
                // A numeric suffix marks a repeated key, and the result is stored under the key
                // without digits. So **[C][P]1 and **[C][P]2 fill one entry, and the second is
                // skipped once the first has found a value.
                if (!string.IsNullOrEmpty(matchGroups[3]))
                {
                    // 例）**[数量]
                    tmp = $"**[{className}][{propertyName}]";

                    // すでに項目値が取得されているなら、取得しない
                    if (returnDictionary.ContainsKey(tmp))
                    {
                        continue;
                    }
                }


                // キーから変換したIDを取得
                StringCollection strCollection = ValleLia.Application.PropertyInfos.GetIDs(className, propertyName);
                // A property with no registered IDs produces no entry at all, rather than an empty
                // value.
                if (strCollection.Count == 0)
                {
                    continue;
                }

                //--------------------------------------------------------------
                // 文字列ベースの文字列を探しているときには、
                // プロパティークラスには該当項目が多数インストールされている。
                // []で囲った項目の場合には、複数の文字列が格納される可能性がある。
                // ex)
                // PropertyClass ED プロパティー  = EditorClassObject.EditorID X PropertyClass.InfoedID   [*]次の行へ続く
                //                               EditorID VARCHAR PRIMARY KEY,   PropertyID VARCHAR PRIMARY KEY
                // PropertyClass ED uuu-74baf418 = 1                           X FA.WA.WA-9.TE.PI1
                // PropertyClass ED yyy-bdf1c528 = 1                           X FA.WA.WA-9.GL.TE
                // PropertyClass ED 07_8af69c5e  = 1                           X FA.WA.WA‐9.JO.AC
                //
                // その場合は、有効な値が出るまで調べる。
                //--------------------------------------------------------------
                e = strCollection.GetEnumerator();
                // Candidates are tried in order until one gives non-empty text. Because the loop
                // breaks at the first value, message stays empty across the candidates tried
                // before it.
                while (e.MoveNext())
                {
                    key = e.Current;

                    // 文書設定から通常の文字列取得
                    if (ids1.Contains(key))
                    {
                        // Document settings win over the entity for any ID that both hold.
                        message = documentSettings.GetPropertyTextForCSVExport(key);
                    }

                    // エンティティで各プロパティが見つからない場合は出力しない
                    else if (fEntity != null)
                    {
                        // エンティティツリー
                        if (key.StartsWith("EntityTree."))
                        {
                            string str1 = "EntityTree.EntityTreeProperty_";

                            // This uses the current candidate ID. The node name
                            // is the text after the prefix.
                            string str2 = key.Substring(str1.Length);
                            EntityTreeNode node;

                            // Only nodes prefetched by GetPropertyEntityTreeNodes can be read. If
                            // the prefetch skipped this name, the candidate yields nothing.
                            if (entityTreeNodes.TryGetValue(str2, out node))
                            {
                                List<string> valueList = new List<string>();
                                GetEntityTreePropertyValue(node, fEntity, valueList);

                                if (valueList.Count > 0)
                                {
                                    message = valueList[0];
                                }
                            }
                        }

                        // 存在ゾーンの算出
                        else if (key.StartsWith("Zone.ZoneProperty_") ||
                               key.StartsWith("Zone.DependZoneProperty_"))
                        {
                            string catchName;
                            if (key.StartsWith("Zone.ZoneProperty_"))
                            {
                                catchName = "Zone.ZoneProperty_";
                            }
                            else
                            {
                                catchName = "Zone.DependZoneProperty_";
                            }

                            string key3 = key.Substring(catchName.Length);
                            // Both zone prefixes resolve through the same call, with the text
                            // after the prefix passed as the zone property name.
                            string depend = ((Entity)fEntity).GetDependOnZoneWithOutsideZone(key3, true);
                            if (!string.IsNullOrEmpty(depend))
                            {
                                message = depend;
                            }
                        }
                        // 通常の文字列取得
                        else if (ids2.Contains(key))
                        {
                            message = fEntity.GetPropertyTextForCSVExport(key);
                        }
                    }

                    // When every candidate gives empty text, the key is left out of the result, so
                    // callers see a missing key rather than an empty string.
                    if (!string.IsNullOrEmpty(message))
                    {
                        returnDictionary[tmp] = message;
                        break;
                    }
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// ナンバリング名の区切り文字を全角に置き換えて、ビューポート名に変換します。
        /// </summary>
        /// <param name="numberingName"></param>
        /// <returns></returns>
        public static string ToViewportName(string numberingName)
        {
            string viewportName = numberingName;

            // Example: A|B,C becomes A｜B，C, with full-width forms replacing the ASCII separators.
            viewportName = viewportName.Replace("|", "｜");

            viewportName = viewportName.Replace(",", "，");

            return viewportName;
        }
        #endregion
    }
}
