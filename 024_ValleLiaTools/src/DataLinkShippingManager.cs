/*
 * Maintains the shipped default data-link settings described by an XML manager file and merges
 * them into a user's DataLinkSettings. Initialize must run first. It checks the configured
 * folders, loads the XML with the root namespace bound to prefix "a", resolves the default
 * template folder and loads the default settings; only after that does AddSettings act.
 * AddSettings walks the XML history entries in ascending four-part version order. For each listed
 * type name that exists in the defaults, it adds a copy or reconciles the user's existing entry,
 * and it moves Excel paths into the local template folder. The XML editing methods change only the
 * in-memory document until Save writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Security.Cryptography;

using ValleLia.Math;


namespace ValleLia.Tools
{
    public partial class DataLinkShippingManager
    {
        /// <summary>
        /// These four paths must be assigned before Initialize, which requires each to be non-empty
        /// and to exist; ManagerFileName is also the file that Save overwrites.
        /// </summary>
        public string StartupPath;
        public string DefaultLocalDataPath;
        public string ManagerFileName;
        public string LocalDataPath;

        /// <summary>
        /// Set only when Initialize reaches its success path; while false, AddSettings returns
        /// without changing anything.
        /// </summary>
        private bool initialized;
        private XmlDocument xmlDoc;
        /// <summary>
        /// Created by Initialize; every XPath in this class uses the "a" prefix it maps, so the XML
        /// query and edit methods depend on Initialize having run.
        /// </summary>
        private XmlNamespaceManager xmlNsMngr;
        // バージョン毎のマッピング済みのデフォルト設定
        private DataLinkSettings shippingSettings;
        // 設定画面のデフォルトのESS帳票様式ファイルパス
        private string excelTemplatePath;
        // ESS側バージョン
        private string currentVersion;

        /// <summary>
        /// The version string is kept only when it parses as exactly four valvavan-separated integers;
        /// otherwise currentVersion stays null and GetLoadableVersions then applies every history
        /// entry without an upper bound.
        /// </summary>
        public DataLinkShippingManager(string currentVersion)
            : base()
        {
            xmlDoc = new XmlDocument();
            initialized = false;
            if (ParseVersion(currentVersion) != null)
            {
                this.currentVersion = currentVersion;
            }
        }

        /// <summary>
        /// ESS側で保持する帳票様式の格納パス
        /// </summary>
        public string ExcelTmplLocalPath
        {
            get
            {
                // Always the DataLinkTemplate subfolder of LocalDataPath; Initialize fails unless
                // it exists, and every relocated Excel path points into it.
                string ret = Path.Combine(LocalDataPath, "DataLinkTemplate");
                GC.KeepAlive(this);
                return ret;
            }
        }

        public string ExcelTmplDefaultLocalPath
        {
            get
            {
                // The folder resolved from the XML default template path during Initialize; null
                // until Initialize resolves it.
                return excelTemplatePath;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns>成否</returns>
        public bool Initialize()
        {
            // Any exception, such as an unreadable or malformed XML file, is swallowed and
            // reported as false.
            try
            {
                byte ret = 0;

                // Every path must be set and exist, including the template subfolder under
                // LocalDataPath; a missing one fails before the XML is touched.
                if (!string.IsNullOrEmpty(StartupPath) &&
                    !string.IsNullOrEmpty(DefaultLocalDataPath) &&
                    !string.IsNullOrEmpty(ManagerFileName) &&
                    !string.IsNullOrEmpty(LocalDataPath) &&
                    Directory.Exists(StartupPath) &&
                    Directory.Exists(DefaultLocalDataPath) &&
                    File.Exists(ManagerFileName) &&
                    Directory.Exists(LocalDataPath) &&
                    Directory.Exists(ExcelTmplLocalPath))
                {
                    ret = 1;
                }
                else
                {
                    return false;
                }

                // ESS配置フォルダとユーザーフォルダは常にやる必要あり
                xmlDoc.Load(ManagerFileName);
                // The root element's namespace URI is bound to prefix "a" so the prefixed paths
                // below match elements in that namespace.
                xmlNsMngr = new XmlNamespaceManager(xmlDoc.NameTable);
                string namesapceURI = xmlDoc.DocumentElement.NamespaceURI;
                string xmlNsPrefix = "a";
                xmlNsMngr.AddNamespace(xmlNsPrefix, namesapceURI);

                // Cleared first so a repeated call does not keep a folder from an earlier run when
                // the XML no longer names one.
                excelTemplatePath = null;
                {
                    XmlNode pathNode = xmlDoc.SelectSingleNode(@"/a:root/a:shippings/a:default/a:template/a:path", xmlNsMngr);
                    if (pathNode != null)
                    {
                        string path = pathNode.InnerText;
                        if (!string.IsNullOrEmpty(path))
                        {
                            // The XML path is taken relative to StartupPath (Path.Combine returns
                            // a rooted path unchanged) and must name an existing directory, or
                            // Initialize fails.
                            string path2 = Path.Combine(StartupPath, path);
                            if (Directory.Exists(path2))
                            {
                                excelTemplatePath = path2;
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(excelTemplatePath))
                {
                    return false;
                }

                shippingSettings = new DataLinkSettings();
                // The file name is appended to DefaultLocalDataPath without a separator. An empty
                // default set counts as failure and leaves initialized false.
                if (shippingSettings.Load(DefaultLocalDataPath + "DataLinkSettings.dat"))
                {
                    if (shippingSettings.Count() != 0)
                    {
                        initialized = true;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Does nothing until Initialize has succeeded; a null mappedElBoardTypes keeps board types
        /// as shipped.
        /// </summary>
        public void AddSettings(DataLinkSettings dataLinkSettings, Dictionary<string, string> mappedElBoardTypes)  
        {
            if (initialized)
            {
                // With a recorded version, only history versions newer than it and not newer than
                // currentVersion are applied, oldest first; a recorded version that is not four
                // integers applies nothing.
                if (!string.IsNullOrEmpty(dataLinkSettings.LoadedShippingVersion))
                {
                    List<string> loadableVersions = GetLoadableVersions(dataLinkSettings.LoadedShippingVersion);
                    // 既存のユーザー設定ファイルが存在する場合、配置ファイルのバージョンより古いユーザー設定ファイルがあったら
                    // マッピングを全部下位から適用する
                    foreach (var v in loadableVersions)
                    {
                        if (AddSetting(v, dataLinkSettings, mappedElBoardTypes))
                        {
                            dataLinkSettings.LoadedShippingVersion = v;
                        }
                    }
                }
                else
                {
                    // 新規でユーザー設定ファイルを作成するときはデフォルト配置にする
                    List<string> versions = GetVersionsFromXML();
                    // Holds the last version, in ascending order, whose list contained a type from
                    // the defaults; if none did, it stays empty and LoadedShippingVersion is left
                    // untouched.
                    string loadedVersion = "";
                    // すべてのバージョン
                    foreach (var v in versions)
                    {
                        List<string> typeNames = GetTypeNamesFromXML(v);
                        // 指定のバージョンのすべてのタイプ
                        foreach(var t in typeNames)
                        {
                            // 標準に含まれている
                            if(shippingSettings.Contains(t))
                            {
                                // すでに当該帳票の定義がある
                                if(dataLinkSettings.Contains(t))
                                {
                                    // An existing user entry of this type goes through
                                    // UpdateDataLinkSetting, which may overwrite it for a revision
                                    // or add the default under a numbered name.
                                    UpdateDataLinkSetting(v, dataLinkSettings, t);
                                }
                                else
                                {
                                    AddTypeNameSetting(dataLinkSettings, t, mappedElBoardTypes);
                                }
                                // 帳票のバージョンのロードしたバージョンの解釈がバグるので進める
                                loadedVersion = v;
                            }
                        }
                    }
                    // バージョンの更新
                    if (!string.IsNullOrEmpty(loadedVersion))
                    {
                        dataLinkSettings.LoadedShippingVersion = loadedVersion;
                    }
                }
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 配置ファイルに適用する
        /// </summary>
        public void AddSettings(DataLinkSettings dataLinkSettings)
        {
            AddSettings(dataLinkSettings, null);
        }

        public List<string> GetVersionsFromXML()
        {
            // Collects history version attributes that parse as four integers, skipping others and
            // any history without the attribute; duplicates are kept.
            List<string> ret = new List<string>();
            foreach (XmlNode node in xmlDoc.SelectNodes(@"/a:root/a:shippings/a:history", xmlNsMngr))
            {
                XmlAttribute attribute = node.Attributes["version"];
                if (attribute != null)
                {
                    if (ParseVersion(attribute.Value) != null)
                    {
                        ret.Add(attribute.Value);
                    }
                }
            }
            if (ret.Count >= 2)
            {
                ret.Sort(VersionComparer);
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 配置ファイルから指定のバージョンを取得する
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public string FindVersionFromXML(string typeName)
        {
            // Matches an item anywhere below shippings, including under default, whose whole text
            // equals typeName. Only the first match in document order is used. It yields a version
            // only when that item sits under a history element with a valid version attribute.
            XmlNode node = xmlDoc.SelectSingleNode(@"/a:root/a:shippings//a:item[text()=" + ToXPathLiteral(typeName) + @"]", xmlNsMngr);
            if (node != null)
            {
                XmlNode node2;
                if (node != null)
                {
                    node2 = node.SelectSingleNode("ancestor::a:history", xmlNsMngr);
                    if (node2 != null)
                    {
                        XmlAttribute attribute = node2.Attributes["version"];
                        if (attribute != null)
                        {
                            if (ParseVersion(attribute.Value) != null)
                            {
                                return attribute.Value;
                            }
                        }
                    }

                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// バージョン更新情報を削除する
        /// ※ローカル設定がリビジョンの場合に使用
        /// </summary>
        public void ClearVersionHistoryInXML()
        {
            // バージョン更新情報を削除する
            XmlNode shippingsNode = xmlDoc.SelectSingleNode(@"/a:root/a:shippings", xmlNsMngr);
            // Only the in-memory document changes until Save is called; entries under default are
            // not touched.
            if (shippingsNode != null) {
                // The selected nodes are copied into a list first, so removing each node while iterating it
                // does not skip entries.
                foreach (XmlNode node in xmlDoc.SelectNodes(@"/a:root/a:shippings/a:history", xmlNsMngr).Cast<XmlNode>().ToList())
                {
                    shippingsNode.RemoveChild(node);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定バージョンに新規項目を追記する
        /// </summary>
        public bool AddTypenameInXML(string version, string typeName)
        {
            // Looks up the typenames list of the history whose version attribute equals version as
            // exact text; a missing history or typenames element is created on the way.
            XmlNode versionNode = xmlDoc.SelectSingleNode(@"/a:root/a:shippings/a:history[@version=" + ToXPathLiteral(version) + @"]/a:typenames", xmlNsMngr);
            if (versionNode == null)
            {
                XmlNode historyNode = xmlDoc.SelectSingleNode(@"/a:root/a:shippings/a:history[@version=" + ToXPathLiteral(version) + @"]", xmlNsMngr);
                if (historyNode == null)
                {
                    // ノード追加
                    XmlNode shippingsNode = xmlDoc.SelectSingleNode(@"/a:root/a:shippings", xmlNsMngr);
                    if (shippingsNode != null)
                    {
                        string tagName = "history";
                        // New elements take the root's namespace URI so later "a:" queries find
                        // them. The version is not validated here, and GetVersionsFromXML ignores
                        // a history whose version is not four integers.
                        XmlElement newHistoryNode = xmlDoc.CreateElement(tagName, xmlDoc.DocumentElement.NamespaceURI);
                        XmlAttribute newAttr = xmlDoc.CreateAttribute("version");
                        newAttr.Value = version;
                        newHistoryNode.Attributes.Append(newAttr);
                        shippingsNode.AppendChild(newHistoryNode);
                        historyNode = newHistoryNode;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        // Fails only when the document has no shippings element.
                        return false;
                    }
                }

                // historyの下にtypenamesノードを追加
                string tagName2 = "typenames";
                XmlElement newTypenamesNode = xmlDoc.CreateElement(tagName2, xmlDoc.DocumentElement.NamespaceURI);
                historyNode.AppendChild(newTypenamesNode);
                versionNode = newTypenamesNode;
            }

            // itemノードを追加
            string tagName3 = "item";
            XmlElement newTypeNameNode = xmlDoc.CreateElement(tagName3, xmlDoc.DocumentElement.NamespaceURI);
            newTypeNameNode.InnerText = typeName;
            // Appended even if the same name is already listed; GetTypeNamesFromXML drops repeats
            // when reading.
            versionNode.AppendChild(newTypeNameNode);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 配置ファイルを保存
        /// </summary>
        /// <returns>成否</returns>
        public bool Save()
        {
            try
            {
                // Overwrites ManagerFileName with the current document; any I/O or serialization
                // exception becomes false.
                xmlDoc.Save(this.ManagerFileName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ユーザー提携ファイルロードで適用可能なバージョンを取得する
        /// </summary>
        /// <returns></returns>
        private List<string> GetLoadableVersions(string loadedVersion)
        {
            List<string> ret = new List<string>();
            // バージョン情報がちゃんとしてる！
            if (ParseVersion(loadedVersion) != null)
            {
                // ロードしたバージョンより新しいバージョンを取得する
                List<string> versions = GetVersionsFromXML();
                if (versions.Count != 0)
                {
                    foreach (var v in versions)
                    {
                        // リビジョン対応
                        if (string.IsNullOrEmpty(currentVersion) || VersionComparer(v, currentVersion) <= 0)
                        {
                            // Strictly newer than the recorded version, so the version already
                            // loaded is not applied again.
                            if (VersionComparer(v, loadedVersion) > 0)
                            {
                                ret.Add(v);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// mappedElBoardTypesを指定することでELのボード種別を置き換えてユーザー設定を作成することができます。
        /// </summary>
        /// <param name="version">JSONファイルのバージョン</param>
        /// <param name="dataLinkSettings">マッピングする既存のDataLinkSetting</param>
        /// <param name="mappedElBoardTypes">マッピング後の書き換えたい伝票区分</param>
        private bool AddSetting(string version, DataLinkSettings dataLinkSettings, Dictionary<string, string> mappedElBoardTypes)
        {
            // Every listed type that exists in the defaults is added through AddTypeNameSetting,
            // even one the user already has, which then yields a numbered entry. The result is
            // true when at least one type was added.
            List<string> typeNames = GetTypeNamesFromXML(version);
            bool ret = false;
            foreach (var n in typeNames)
            {
                if (shippingSettings.Contains(n))
                {
                    AddTypeNameSetting(dataLinkSettings, n, mappedElBoardTypes);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// すでに同一のユーザー設定がある場合は（2）をつけて登録する、
        /// EL2連携設定の場合は、ユーザー設定のミャクごとにボード種別が異なる場合があるので指定のボード種別に置き換える
        /// </summary>
        /// <param name="dataLinkSettings"></param>
        /// <param name="typeName"></param>
        private void AddTypeNameSetting(DataLinkSettings dataLinkSettings, string typeName, Dictionary<string, string> mappedElBoardTypes)
        {
            // Indexing by typeName relies on every caller having checked shippingSettings.Contains
            // first.
            DataLinkSetting shippingSetting = shippingSettings[typeName].Clone();
            // ユーザー設定内に同名のタイプがある
            if (dataLinkSettings.Contains(typeName))
            {
                // A same-named user entry is kept, and the default is stored under the first free
                // "Name(n)" name instead.
                shippingSetting.Name = UpdateTypeName(dataLinkSettings, shippingSetting.Name);
            }

            // ESS2連携設定が存在し、置き換える必要がある伝票区分が入っている
            if (mappedElBoardTypes != null && shippingSetting.ExcelSetting.ElBoardLink != null)
            {
                string before = shippingSetting.ExcelSetting.ElBoardLink.BoardType;
                // Only board types listed as keys are remapped; any other value keeps the shipped
                // board type.
                if (mappedElBoardTypes.ContainsKey(before))
                {
                    shippingSetting.ExcelSetting.ElBoardLink.BoardType = mappedElBoardTypes[before];
                }
            }

            // excelファイルパスをESS上のファイルパスに変更
            if (!string.IsNullOrEmpty(shippingSetting.ExcelFilePath))
            {
                string basePath = shippingSetting.ExcelFilePath;
                // The file name stays and the folder becomes the local template folder, e.g. a
                // path ending in old\Report.xlsx becomes
                // LocalDataPath\DataLinkTemplate\Report.xlsx, normalized.
                string newPath = ReplaceExcelFilePath(ExcelTmplLocalPath, basePath);
                shippingSetting.ExcelFilePath = newPath;

                // デフォルトと同じファイルの場合は、同名ファイルが存在することになり、変更しない場合に一瞬エラーが発生するので、配置をやめる
                if (shippingSetting.Name != typeName || !IsSameDefaultExcelFile(shippingSetting.ExcelFilePath))
                {
                    CopyShippingExcelFile(shippingSetting, false);
                }
            }

            // Keyed by the possibly renamed Name, replacing any entry already stored under that
            // key.
            dataLinkSettings.Setting[shippingSetting.Name] = shippingSetting;
            GC.KeepAlive(this);
        }

        private List<string> GetTypeNamesFromXML(string version)
        {
            List<string> ret = new List<string>();
            // Reads only the items of the history whose version matches exactly, in document order
            // with repeats removed; an unknown version gives an empty list.
            foreach (XmlNode node in xmlDoc.SelectNodes(@"/a:root/a:shippings/a:history[@version=" + ToXPathLiteral(version) + @"]/a:typenames/a:item", xmlNsMngr))
            {
                if (!ret.Contains(node.InnerText))
                {
                    ret.Add(node.InnerText);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 同名の定義が作成されないようにする
        /// </summary>
        /// <param name="dataLinkSettings">ユーザー設定用</param>
        /// <param name="typeName">帳票種別</param>
        /// <returns></returns>
        private string UpdateTypeName(DataLinkSettings dataLinkSettings, string typeName)
        {
            // Trace: if "Foo" is taken and "Foo(2)" is free, the first pass sees "Foo" taken and
            // switches to "Foo(2)", and the next pass finds it free and returns it. Suffixes are
            // always built on the original name, never nested as "Foo(2)(3)". If no free candidate
            // turns up before the limit, the original name is returned unchanged.
            string org = typeName;
            int n;
            for (n = 2; n < 10000; n++)
            {
                if (!dataLinkSettings.Contains(typeName))
                {
                    break;
                }
                typeName = string.Format("{0}({1})", org, n);
            }
            if (n < 10000)
            {
                GC.KeepAlive(this);
                return typeName;
            }
            return org;
        }

        /// <summary>
        /// excelファイルパスを置き換える
        /// </summary>
        /// <param name="excelFilePath"></param>
        /// <returns></returns>
        private string UpdateExcelFilePath(string excelFilePath)
        {
            return ReplaceExcelFilePath(ExcelTmplLocalPath, excelFilePath);
        }

        /// <summary>
        /// ファイル名はそのままで、ディレクトリパスを置き換える
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="excelFilePath"></param>
        /// <returns></returns>
        private string ReplaceExcelFilePath(string dir, string excelFilePath)
        {
            // Null or empty input is returned unchanged; otherwise only the file name is kept and
            // joined to dir, then normalized by GetFullPath.
            if (!string.IsNullOrEmpty(excelFilePath))
            {
                string excelFileName = System.IO.Path.GetFileName(excelFilePath);
                excelFilePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(dir, excelFileName));
            }

            GC.KeepAlive(this);
            return excelFilePath;
        }

        /// <summary>
        /// 配置ファイルにあるすでに配置しているものであればロード時の形式にあわせる
        /// </summary>
        /// <param name="version"></param>
        /// <param name="dataLinkSettings"></param>
        /// <param name="typeName"></param>
        private void UpdateDataLinkSetting(string version, DataLinkSettings dataLinkSettings, string typeName)
        {
            // この種類の帳票が標準とユーザー設定の両方に存在する
            if (shippingSettings.Contains(typeName) && dataLinkSettings.Contains(typeName))
            {
                DataLinkSetting shippingSetting = shippingSettings[typeName];
                DataLinkSetting dataLinkSetting = dataLinkSettings[typeName];

                // ユーザー設定にすでに同じ帳票があり、同じ検索条件を持っている
                if (!string.IsNullOrEmpty(dataLinkSetting.ExcelFilePath) && !dataLinkSetting.IsExcelRelativePath && dataLinkSetting.ExcelFilePath == shippingSetting.ExcelFilePath)
                {
                    // リビジョンの場合は、DayaLinkSettingを上書きする
                    if (IsRevision(version))
                    {
                        dataLinkSetting.Copy(shippingSetting);
                    }
                    // excelファイルパスをESS上パスに変更する
                    string newPath = ReplaceExcelFilePath(ExcelTmplLocalPath, dataLinkSetting.ExcelFilePath);
                    // Whether or not it was overwritten, the user entry ends up pointing at the
                    // same file name inside the local template folder.
                    dataLinkSetting.ExcelFilePath = newPath;

                    // 同じファイルではなかったら配置する
                    if (!IsSameDefaultExcelFile(dataLinkSetting.ExcelFilePath))
                    {
                        // ファイル配置する
                        CopyShippingExcelFile(dataLinkSetting, true);
                    }
                }
                else
                {
                    // リビジョンではないときに異なる こちら側にしか同名のファイルがある
                    string copiedFilePath = null;
                    // Diverging case: outside a revision, a user file given by absolute path that
                    // differs from the default template is copied out first. If that copy fails,
                    // the method stops without adding anything.
                    if (!IsRevision(version) && !string.IsNullOrEmpty(dataLinkSetting.ExcelFilePath) && !dataLinkSetting.IsExcelRelativePath)
                    {
                        // ローカルファイルにコピー
                        if (!IsSameDefaultExcelFile(dataLinkSetting.ExcelFilePath))
                        {
                            if (CopyShippingExcelFile(dataLinkSetting, false) == false)
                            {
                                GC.KeepAlive(this);
                                return;
                            }
                            // The new entry below reuses this path instead of the relocated
                            // default path.
                            copiedFilePath = dataLinkSetting.ExcelFilePath;
                        }
                    }
                    
                    // ユーザー設定にコピー
                    DataLinkSetting newSetting = shippingSetting.Clone();
                    // The default is added as a further entry under the first free numbered name,
                    // leaving the user's entry as it is.
                    newSetting.Name = UpdateTypeName(dataLinkSettings, newSetting.Name);

                    if (string.IsNullOrEmpty(copiedFilePath))
                    {
                        string newPath = ReplaceExcelFilePath(ExcelTmplLocalPath, newSetting.ExcelFilePath);
                        newSetting.ExcelFilePath = newPath;
                        // デフォルトのローカルフォルダ配下ではない場合で、同じファイルではなかったらコピーする
                        if (!IsSameDefaultExcelFile(newSetting.ExcelFilePath))
                        {
                            // ファイル配置する
                            CopyShippingExcelFile(newSetting, false);
                        }
                    }
                    else
                    {
                        newSetting.ExcelFilePath = copiedFilePath;
                    }

                    dataLinkSettings.Setting[newSetting.Name] = newSetting;
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 指定のファイルがデフォルトのテンプレートと同じファイルかを確認する
        /// </summary>
        /// <param name="path">初期化された決められたローカルフォルダの場所になければ存在していても違うとみなされる</param>
        /// <returns></returns>
        private bool IsSameDefaultExcelFile(string path)
        {
            // Compares path with the same-named file in the default template folder; the result is
            // false whenever path itself does not exist.
            string lowerPath = ReplaceExcelFilePath(excelTemplatePath, path);
            if (File.Exists(path) && IsSameExcelFile(lowerPath, path))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// バージョン情報かを確認して正しいバージョン情報を
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        private int[] ParseVersion(string ver)
        {
            if (!string.IsNullOrEmpty(ver))
            {
                List<int> ret = new List<int>();
                string[] splits = ver.Split('.');
                for (int n = 0; n < splits.Length; n++)
                {
                    string spl = splits[n];
                    int v = -1;
                    if (int.TryParse(spl, out v))
                    {
                        ret.Add(v);
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }

                if (ret.Count == 4)
                {
                    int[] vals = ret.ToArray();
                    GC.KeepAlive(this);
                    return vals;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// バージョン情報がただしいか正しいバージョン情報であるか確認する
        /// </summary>
        /// <param name="ver"></param>
        /// <returns>true: 正しい, false: 正しくない</returns>
        private bool IsValidVersion(string ver)
        {
            var v = ParseVersion(ver);
            return v != null;
        }

        /// <summary>
        /// バージョン情報を比較する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>x=yなら0 x>yなら正 x<yなら負</returns>
        private int VersionComparer(string x, string y)
        {
            int[] xVersions = ParseVersion(x);
            int[] yVersions = ParseVersion(y);
            if (xVersions != null && yVersions != null)
            {
                // バージョンの数は合っていないといけない
                int nLen = xVersions.Length;
                if (nLen == yVersions.Length)
                {
                    for (var n = 0; n < nLen; n++)
                    {
                        if (xVersions[n] != yVersions[n])
                        {
                            return xVersions[n] - yVersions[n];
                        }
                    }
                }
            }
            return 0;
        }

        private bool IsRevision(string ver)
        {
            int[] vers = ParseVersion(ver);
            if (vers != null)
            {
                if (vers[2] > 0)
                {
                    return true;
                }
                if (vers[3] > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// XPath式に埋め込む文字列リテラルを作成する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>XPathの文字列リテラル</returns>
        private static string ToXPathLiteral(string value)
        {
            // Chooses quoting the value cannot break out of: single quotes normally, double quotes
            // if the value holds an apostrophe, and concat() when it holds both, e.g. a'b"c
            // becomes concat('a',"'",'b"c'). Null gives '', which matches empty text.
            if (value == null)
            {
                return "''";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
