/*
 * Registers layers and layer folders in two dictionaries keyed by uint ID, and answers lookups by
 * ID, name, file name and group name. Lookups by ID go straight to a dictionary. Lookups by name
 * or group scan the values, and those returning a single result return the first match in
 * enumeration order. Names are paths separated by backslashes, and a folder name ends with a
 * backslash. The static helpers rely on this to split a path into its folder part and its layer
 * name. GetFolderIDs builds each ancestor folder path of a layer name and resolves it through
 * FindLayerFolder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Drawing
{
    /// <summary>
    /// レイヤ情報を管理するオブジェクトです。
    /// </summary>

    /// <example>直接newで生成されることはなく、Layouts.Layersよりアクセスされます</example>
    /// <remarks>usage historyへ</remarks>

    public class Layers
    {
        /// <summary>
        /// 外部参照レイヤのルート階層に配置されるレイヤの作成日時です。
        /// </summary>
        public const uint ExternalRootLayerID = 0x80000000;

        /// <summary>
        /// レイヤ名に利用できない文字です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public static char[] NotUseChars
        {
            get
            {
                // A new array is built on each access, so a caller that changes the returned array
                // does not affect later calls.
                return new char[] { '\\' };
            }
        }
        /// <summary>
        /// レイヤフォルダ情報の一覧です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public Dictionary<uint, LayerFolder>.ValueCollection LayerFolderCollection
        {
            get
            {
                // Returns the dictionary's live ValueCollection, which reflects later additions
                // and removals. Modifying the folders while enumerating it throws
                // InvalidOperationException.
                Dictionary<uint, LayerFolder>.ValueCollection ret = this.layerFolders.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// レイヤ情報の一覧です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public Dictionary<uint, Layer>.ValueCollection LayerCollection
        {
            get
            {
                Dictionary<uint, Layer>.ValueCollection ret = this.layers.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// 新しくレイヤを登録します。
        /// </summary>
        /// <param name="layer">登録するレイヤ情報</param>
        /// <remarks>usage historyへ</remarks>
        public void AddLayer(Layer layer)
        {
            // Storing through the indexer replaces any layer already registered under the same ID
            // instead of throwing.
            this.layers[layer.ID] = layer;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// レイヤを削除します。
        /// </summary>
        /// <param name="id">レイヤの作成日時</param>
        /// <remarks>usage historyへ</remarks>
        public void RemoveLayer(uint id)
        {
            // Removing an unknown ID does nothing, and the layerFolders dictionary is not touched.
            this.layers.Remove(id);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// レイヤが存在するかどうかチェックします。
        /// </summary>
        /// <param name="id">レイヤの作成日時</param>
        /// <returns>trueならレイヤは登録済み</returns>
        /// <remarks>usage historyへ</remarks>
        public bool Contains(uint id)
        {
            bool ret = this.layers.ContainsKey(id);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤグループ名が使われているかどうかチェックします。
        /// </summary>
        /// <param name="groupName">レイヤグループ名</param>
        /// <returns>trueならレイヤグループ名情報は登録済み</returns>
        /// <remarks>usage historyへ</remarks>
        public bool ContainsGroup(string groupName)
        {
            // Uses ordinal, case-sensitive string equality, so a null groupName matches layers
            // whose GroupName is null. This gives the same answer as IsUsedLayerGroupName.
            Dictionary<uint, Layer> layers = this.layers;
            if (layers == null) return false;

            foreach (Layer layer in layers.Values)
            {
                if (layer.GroupName == groupName)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 名前とフィルタ情報より、レイヤを検索して取得します。
        /// </summary>
        /// <param name="name">レイヤ名</param>
        /// <param name="filename">フィルタ情報</param>
        /// <returns>見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public Layer FindLayer(string name, string filename)
        {
            Dictionary<uint, Layer> layers = this.layers;
            if (layers == null) return null;

            foreach (Layer layer in layers.Values)
            {
                // A layer matches only when the name is equal and the file names are equal, with
                // null and empty counted as the same. A layer with Filename null matches filename
                // "", but a layer with Filename "a" does not match filename null.
                if (layer.Name == name && (layer.Filename == filename || (string.IsNullOrEmpty(layer.Filename) && string.IsNullOrEmpty(filename))))
                {
                    GC.KeepAlive(this);
                    return layer;
                }
            }
            return null;
        }
        /// <summary>
        /// 名前より、レイヤを検索して取得します。
        /// </summary>
        /// <param name="name">レイヤ名</param>
        /// <returns>見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public Layer FindLayer(string name)
        {
            Dictionary<uint, Layer> layers = this.layers;
            if (layers == null) return null;

            // Layer names are not keys, so several layers may share one. The first one found in
            // dictionary enumeration order is returned, and Dictionary does not define that order.
            foreach (Layer layer in layers.Values)
            {
                if (layer.Name == name)
                {
                    GC.KeepAlive(this);
                    return layer;
                }
            }
            return null;
        }
        /// <summary>
        /// ID情報より、レイヤを検索して取得します。
        /// </summary>
        /// <param name="id">レイヤの作成日時</param>
        /// <returns>見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public Layer FindLayer(uint id)
        {
            Layer ret = null;
            // Looks up the key directly instead of scanning; a missing ID returns null.
            if (this.layers.TryGetValue(id, out ret))
            {
                GC.KeepAlive(this);
                return ret;
            }
            return null;
        }
        /// <summary>
        /// 新しくレイヤフォルダを登録します。
        /// </summary>
        /// <param name="layerFolder">レイヤフォルダ情報</param>
        /// <remarks>usage historyへ</remarks>
        public void AddLayerFolder(LayerFolder layerFolder)
        {
            // As in AddLayer, an existing folder with the same ID is replaced.
            this.layerFolders[layerFolder.ID] = layerFolder;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// レイヤフォルダを削除します。
        /// </summary>
        /// <param name="id">レイヤフォルダの作成日時</param>
        /// <remarks>usage historyへ</remarks>
        public void RemoveLayerFolder(uint id)
        {
            this.layerFolders.Remove(id);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 名前より、レイヤフォルダを検索して取得します。
        /// </summary>
        /// <param name="name">レイヤフォルダ名</param>
        /// <returns>見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public LayerFolder FindLayerFolder(string name)
        {
            // Matches the whole name exactly, so a folder path must include its trailing
            // backslash, as GetFolderIDs builds it, to be found.
            foreach (LayerFolder folder in this.layerFolders.Values)
            {
                if (folder.Name == name)
                {
                    GC.KeepAlive(this);
                    return folder;
                }
            }
            return null;
        }
        /// <summary>
        /// ID情報より、レイヤフォルダを検索して取得します。
        /// </summary>
        /// <param name="id">レイヤフォルダの作成日時</param>
        /// <returns>見つからなければnull</returns>
        /// <remarks>usage historyへ</remarks>
        public LayerFolder FindLayerFolder(uint id)
        {
            LayerFolder ret = null;
            if (this.layerFolders.TryGetValue(id, out ret))
            {
                GC.KeepAlive(this);
                return ret;
            }
            return null;
        }
        /// <summary>
        /// レイヤフォルダ名が使われているかどうかチェックします。
        /// </summary>
        /// <param name="name">レイヤフォルダ名</param>
        /// <returns>trueなら使用済み</returns>
        /// <remarks>usage historyへ</remarks>
        public bool IsUsedFolderName(string name)
        {
            // This is a prefix test, not an exact match, and StartsWith(string) compares using the
            // current culture. For example, "Ro" matches both "Road\" and "Ro\x". Layers are
            // searched before folders, and the first hit ends the search.
            foreach (Layer folder in this.layers.Values)
            {
                if (folder.Name.StartsWith(name))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            foreach (LayerFolder folder in this.layerFolders.Values)
            {
                if (folder.Name.StartsWith(name))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// ファイル名が使われているかどうかチェックします。
        /// </summary>
        /// <param name="name">ファイル名</param>
        /// <returns>trueなら使用済み</returns>
        /// <remarks>usage historyへ</remarks>
        public bool IsUsedFileName(string name)
        {
            // Uses exact equality only. Unlike FindLayer(name, filename), a null name does not
            // match layers whose Filename is the empty string.
            foreach (Layer layer in this.layers.Values)
            {
                if (layer.Filename == name )
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// レイヤグループ名が使われているかどうかチェックします。
        /// </summary>
        /// <param name="name">レイヤグループ名</param>
        /// <returns>trueなら使用済み</returns>
        /// <remarks>usage historyへ</remarks>
        public bool IsUsedLayerGroupName(string name)
        {
            foreach (Layer layer in this.layers.Values)
            {
                if (layer.GroupName == name)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 所属名より、所属しているレイヤ名を取得します。
        /// </summary>
        /// <param name="folderName">所属名</param>
        /// <param name="layerComparer">レイヤ名順のソートに利用するオブジェクト</param>
        /// <returns>指定された所属物のレイヤ名</returns>
        public StringCollection GetLayerNames(string folderName, LayerComparer layerComparer)
        {

            // Lists the direct children of one folder. With folderName "A\" and layers "A\x",
            // "A\B\y" and "C\z", the prefix keeps the first two. Cutting the prefix gives "x" and
            // "B\y", and only "x" is added, because "B\y" still contains a backslash.
            StringCollection ret = new StringCollection();

            var layers = new List<Layer>();

            foreach (Layer layer in this.layers.Values)
            {
                if (layer.Name.StartsWith(folderName))
                {
                    layers.Add(layer);
                }
            }

            // Sorting runs on the Layer objects before the prefix is cut off, so layerComparer
            // sees whole layers and the output keeps the sorted order.
            layers.Sort(layerComparer);

            foreach (Layer layer in layers)
            {
                // Every layer kept here starts with folderName, so removing folderName.Length
                // characters leaves only the part after the prefix.
                string layerName = layer.Name.Remove(0, folderName.Length);
                if (layerName.IndexOf('\\') < 0)
                {
                    ret.Add(layerName);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 外部参照系の所属を除く、すべてのレイヤ名を取得します。
        /// </summary>
        /// <returns>レイヤ名一式</returns>
        /// <remarks>usage historyへ</remarks>
        public StringCollection GetLayerNames()
        {
            StringCollection ret = new StringCollection();
            foreach (Layer layer in this.layers.Values)
            {
                // Lists only layers with a null or empty Filename; folder names are not included.
                if (string.IsNullOrEmpty(layer.Filename))
                {
                    ret.Add(layer.Name);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤ情報とレイヤフォルダ情報をクリアします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void Clear()
        {
            // Empties both dictionaries, so any LayerCollection or LayerFolderCollection views
            // held by callers become empty as well.
            this.layerFolders.Clear();
            this.layers.Clear();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 指定されたレイヤ名に属するフォルダのIDを取得します。
        /// </summary>
        /// <param name="oldLayerName">レイヤ名</param>
        /// <returns>指定したレイヤ名に対応するフォルダリスト</returns>
        /// <remarks>usage historyへ</remarks>
        public uint[] GetFolderIDs(string oldLayerName)
        {
            // Null or empty input gives an empty array rather than an exception.
            if (string.IsNullOrEmpty(oldLayerName))
            {
                GC.KeepAlive(this);
                return new uint[0];
            }

            string[] layers = oldLayerName.Split(new char[] { '\\' });
            int count = layers.Length;
            // The first segment serves only as a starting prefix and the last is the layer itself,
            // so only the segments in between are looked up. A name with two or fewer segments has
            // no folder to resolve.
            if (count <= 2)
            {
                GC.KeepAlive(this);
                return new uint[0];
            }

            // Worked example: "R\F\G\L" splits into 4 segments, so the result has 2 slots. The
            // prefix starts as "R\", then "R\F\" fills slot 0 and "R\F\G\" fills slot 1.
            uint[] ret = new uint[count - 2];
            string layername = layers[0] + "\\";
            for (int i = 1; i < layers.Length - 1; ++i)
            {
                layername += layers[i] + "\\";

                LayerFolder folder = this.FindLayerFolder(layername);
                if (folder != null)
                {
                    ret[i - 1] = folder.ID;
                }
                else
                {
                    // A folder path that is not registered yields 0 in its slot. The array
                    // therefore keeps one slot per level, and positions stay aligned with path
                    // depth.
                    ret[i - 1] = 0;
                }
            }
            return ret;
        }
        /// <summary>
        /// レイヤ名およびレイヤフォルダ名の一覧を取得します。
        /// </summary>
        /// <returns>レイヤ名およびレイヤフォルダの一覧</returns>
        /// <remarks>usage historyへ</remarks>

        public StringCollection GetNames()
        {

            // Layer names come first, then folder names, and duplicates are kept as they are.
            StringCollection ret = new StringCollection();

            var values = this.layers.Values;
            GC.KeepAlive(this);

            foreach (Layer layer in values)
            {
                ret.Add(layer.Name);
            }
            var folderValues = this.layerFolders.Values;
            GC.KeepAlive(this);

            foreach (LayerFolder folder in folderValues)
            {
                ret.Add(folder.Name);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤ名およびレイヤフォルダ名の一覧を、ID情報と組にして返します。
        /// </summary>
        /// <returns>レイヤ名およびレイヤフォルダの一覧</returns>
        /// <remarks>usage historyへ</remarks>
        public Dictionary<uint, string> GetNamesDictionary()
        {
            // Folders are written into the same ID-keyed dictionary after the layers. If a folder
            // and a layer share an ID, the folder's name is the one returned.
            Dictionary<uint, string> ret = new Dictionary<uint, string>();
            
            var layers = this.layers.Values;
            GC.KeepAlive(this);
            
            foreach (Layer layer in layers)
            {
                ret[layer.ID] = layer.Name;
            }
            var folders = this.layerFolders.Values;
            GC.KeepAlive(this);
            
            foreach (LayerFolder folder in folders)
            {
                ret[folder.ID] = folder.Name;
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 指定したレイヤグループに属するレイヤ情報一覧を取得します。
        /// </summary>
        /// <param name="layerGroupName">レイヤグループ名</param>
        /// <returns>レイヤグループに属するレイヤ情報</returns>
        /// <remarks>usage historyへ</remarks>
        public Tools.UInt32Collection GetLayerIDs(string layerGroupName)
        {
            // Collects every layer whose GroupName equals layerGroupName exactly, in dictionary
            // enumeration order; an unknown group gives an empty collection.
            Tools.UInt32Collection ret = new Tools.UInt32Collection();
            var layers = this.layers.Values;
            GC.KeepAlive( this );
            foreach (Layer layer in layers)
            {
                if (layer.GroupName == layerGroupName)
                {
                    ret.Add(layer.ID);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 登録されているすべてのレイヤのID一覧を取得します。
        /// </summary>
        /// <returns>レイヤのID一覧</returns>
        /// <remarks>usage historyへ</remarks>
        public Tools.UInt32Collection GetLayerIDs()
        {
            // Returns the IDs of all layers; folder IDs are not included.
            Tools.UInt32Collection ret = new Tools.UInt32Collection();

            var layers = this.layers.Values;
            GC.KeepAlive(this);

            foreach (Layer layer in layers)
            {
                ret.Add(layer.ID);
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤアクセスを簡潔にするために、レイヤ名をキーにIDを取得するための辞書を作成します。
        /// </summary>
        /// <returns>キーにレイヤ名、値にレイヤIDを持つ辞書</returns>
        /// <remarks>usage historyへ</remarks>
        public Tools.NameToIdConverter GetLayerNameToLayerIdConverter(bool fullname)
        {
            Tools.NameToIdConverter ret = new Tools.NameToIdConverter();
            var collection = this.layers.Values;
            GC.KeepAlive(this);
            
            foreach (Layer layer in collection)
            {
                // The fullname flag chooses the key: FullName when true, Name otherwise. The value
                // is always the layer ID.
                if (fullname)
                {
                    ret[layer.FullName] = layer.ID;
                }
                else
                {
                    ret[layer.Name] = layer.ID;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// レイヤ名の文字列が、レイヤフォルダ名であるか調べます。
        /// </summary>
        /// <param name="fullname">レイヤフォルダのパス</param>
        /// <returns>trueならフォルダ名</returns>
        /// <remarks>usage historyへ</remarks>
        public static bool IsLayerFolder(string fullname)
        {
            // A trailing backslash marks a folder: "A\B\" is a folder, "A\B" is not. A null
            // argument throws NullReferenceException.
            return fullname.EndsWith("\\");
        }
        /// <summary>
        /// レイヤフォルダのパスからレイヤ名を取得します。
        /// </summary>
        public static string GetLayerName(string fullname)
        {
            // Examples: "A\B\c" gives "c", "c" with no backslash gives "c", and a folder path such
            // as "A\" gives an empty string.
            if (fullname.EndsWith("\\"))
            {
                return string.Empty;
            }

            int r = fullname.LastIndexOf('\\');
            if (r < 0)
            {
                return fullname;
            }
            else
            {
                return fullname.Substring(r + 1);
            }
        }

        /// <summary>
        /// レイヤフォルダのパスから上層のレイヤフォルダ名を取得します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public static string GetLayerFolderName(string fullname)
        {
            // Examples: a folder path "A\B\" is returned unchanged, "A\B\c" gives "A\B\", and "c"
            // with no backslash gives "\".
            if (fullname.EndsWith("\\"))
            {
                return fullname;
            }

            int r = fullname.LastIndexOf('\\');
            if (r < 0)
            {
                return "\\";
            }
            else
            {
                return fullname.Substring(0, r + 1);
            }
        }

        #region 変数
        /// <summary>
        /// レイヤフォルダ情報を取得するための辞書
        /// </summary>
        /// <remarks>usage historyへ</remarks>

        private Dictionary<uint, LayerFolder> layerFolders;

        /// <summary>
        /// レイヤ情報を取得するための辞書
        /// </summary>
        /// <remarks>usage historyへ</remarks>

        private Dictionary<uint, Layer> layers;
        #endregion

        #region 機能
        /// <summary>
        /// コンストラクタです。
        /// </summary>

        public Layers()
        {
            // Both dictionaries are created here and never reassigned in this class, so the null
            // checks in the lookup methods are never hit after construction.
            this.layerFolders = new Dictionary<uint, LayerFolder>();
            this.layers = new Dictionary<uint, Layer>();
        }
        #endregion

    }
}
