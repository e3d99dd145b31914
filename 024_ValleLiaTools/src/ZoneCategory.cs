/*
 * Keeps a named, ordered list of ZoneData entries, with lookup by position or by name, add and
 * remove, merging from another category, copying, and persistence through SettingsProvider keys.
 * Save writes "Name", "Count" and one key prefix per entry ("0.", "1.", …), and Load reads the
 * same keys back. ToDataEdit wraps every entry in ZoneDataEdit and FromDataEdit turns them back
 * into plain ZoneData. ZoneCategoryEdit casts entries to ZoneDataEdit in GetNewName, IsDeleted,
 * ClearEditData and Marge, so ToDataEdit has to run before those. Two reserved names mark the room
 * category and the board territory category.
 */
using System;
using System.IO;

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;

namespace ValleLia.Tools
{
    /// <summary>
    /// 用途の単位
    /// </summary>
    [Serializable]
    public class ZoneCategory : IEnumerable
    {
        /// <summary>
        /// 部屋のカテゴリ名
        /// </summary>
		public const string RoomCategoryName = "___ROOM___";

        /// <summary>
        /// 盤の管理範囲のカテゴリ名
        /// </summary>
		public const string BoardTerritoryCategoryName = "___BOARDTERRITORY___";

        /// <summary>
        /// 名前
        /// </summary>
        private string name;

        /// <summary>
        /// 属性リスト
        /// </summary>
        private List<ZoneData> datas;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">参照元の属性インスタンス</param>
		public ZoneCategory(ZoneCategory source)
        {
            // Each entry is copied through its Clone() rather than added as the same instance. Add
            // is not used here, so any duplicate names in the source are copied as they are.
            name = source.name;
            datas = new List<ZoneData>();
            foreach (ZoneData t in source.datas)
            {
                datas.Add(t.Clone());
            }
        }

        public ZoneCategory(string name)
        {
            this.name = name;
            datas = new List<ZoneData>();
        }

		/// <summary>
		/// Leaves name null until Name, Load or Clone sets it, so ToString returns null for a fresh
		/// instance.
		/// </summary>
		public ZoneCategory()
        {
            datas = new List<ZoneData>();
        }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// 添字でアクセスするプロパティ
        /// </summary>
        /// <param name="index">添え字</param>
		public ZoneData this[int index]
		{
			get
			{
                // An index out of range returns null instead of throwing. Equals only passes
                // indices below Count.
                if (index < 0) {
                    return null;
                }
                if (index >= datas.Count) {
                    return null;
                }
                return datas[index];
            }
		}

        /// <summary>
        /// 添字でアクセスする
        /// </summary>
        /// <param name="dataName">データ名</param>
        public ZoneData this[string dataName]
        {
            // データ取得
            get
            {
				// Linear search using string ==, so the first entry with a matching name wins and
				// a null dataName matches an entry whose name is null.
				foreach (ZoneData cat in datas)
                {
                    if (cat.Name == dataName)
                    {
                        return cat;
                    }
                }
				return null;
            }

            // データ設定
            set
            {
                // The setter replaces the first entry whose name matches, or appends when none
                // matches. Unlike Add, it checks neither for a null value nor whether the value's
                // own Name equals dataName.
                int index = 0;
                for (index = 0; index < datas.Count; index++)
                {
                    if (datas[index].Name == dataName)
                    {
                        break;
                    }
                }

                // The loop leaves index equal to datas.Count only when no name matched.
                if (index < datas.Count)
                {
                    datas[index] = value;
                }
                else
                {
                    datas.Add(value);
                }
            }
        }

        /// <summary>
        /// 数の取得
        /// </summary>
        public int Count => datas.Count;

        /// <summary>
        /// 部屋のカテゴリかどうかを判定する
        /// </summary>
		public bool IsRoomCategory => IsRoomCategoryName(Name);

		/// <summary>
        /// 盤の管理範囲のカテゴリかどうかを判定する
        /// </summary>
        public bool IsBoardTerritoryCategory => IsBoardTerritoryCategoryName(Name);

        /// <summary>
        /// 列挙型の取得
        /// </summary>
        /// <returns>列挙型</returns>
        public virtual IEnumerator GetEnumerator()
        {
            return datas.GetEnumerator();
        }

        /// <summary>
        /// 文字列への変換
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // The two reserved names are shown as display labels; any other name is returned
            // unchanged.
            if (IsRoomCategory)
            {
                // 部屋のカテゴリ
                return "部屋";
            }

            if (IsBoardTerritoryCategory)
            {
                // 盤の管理範囲のカテゴリ
                return "盤の管理範囲";
            }
			
			return name;
        }

        /// <summary>
        /// 等しいか判定する
        /// </summary>
        /// <param name="obj">判定対象オブジェクト</param>
        /// <returns>判定結果</returns>
        public override bool Equals(object obj)
        {
            // Two categories are equal only when the names, the counts and every entry at the same
            // position are equal, so the same entries in a different order compare unequal.
            if (!(obj is ZoneCategory source))
            {
                return false;
            }

            // 名前の判定
            if (this.name != source.name)
            {
                return false;
            }

            // 数の判定
            if (Count != source.Count)
            {
                return false;
            }

            // 要素の判定
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Equals(source[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 含まれているか判定する
        /// </summary>
        /// <param name="name">検索対象名称</param>
        /// <returns>検索結果</returns>
        public bool Contains(string name)
        {
            // Uses ordinal string ==, so names that differ only in case count as different.
            foreach (ZoneData data in datas)
            {
                if (data.Name == name)
                {
                    return true;
                }
            }
			return false;
        }

        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="data">属性のインスタンス</param>
        public bool Add(ZoneData data)
        {
            // Add returns false instead of throwing when the entry is null or its name is already
            // present.
            if (data == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(data.Name))
            {
                if (Contains(data.Name))
                {
                    // 既に登録されている
                    return false;
                }
            }

            // This check runs for null and empty names as well. For example, a second entry named
            // "" is rejected once one entry named "" exists.
            if (Contains(data.Name))
            {
                // 既に登録されている
                return false;
            }

            // The instance itself is stored, not a copy.
            datas.Add(data);
			return true;
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            datas.Clear();
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="name">データ名</param>
        /// <returns>成功したら true</returns>
        public bool Remove(string name)
        {
            // Only the first entry with that name is removed.
            int index = IndexOf(name);
			if (index >= 0) {
				RemoveAt(index);
				return true;
			}
			return false;
        }

        /// <summary>
        /// 指定した名前のインデックスの取得
        /// </summary>
        /// <param name="name">名前</param>
        /// <returns>インデックス</returns>
        public int IndexOf(string name)
        {
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 指定したインデックスのデータを削除する
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveAt(int index)
        {
            // An index out of range is silently ignored.
            if (index < 0)
            {
                return;
            }
            if (index >= datas.Count) {
                return;
            }
            datas.RemoveAt(index);
        }

        /// <summary>
        /// マージ処理
        /// </summary>
        /// <param name="zoneSetting">資料となる使用されているターゲットの設定</param>
        /// <param name="overWrite">上書きフラグ</param>
		public virtual void Marge(ZoneCategory zoneSetting, bool overWrite)
        {
			// 自分自身に足りないものをコピーする
			foreach (ZoneData c in zoneSetting)
			{
				// Add fails when an entry with the same name already exists. A successful Add
				// stores c itself, so newly added entries are the same instances held by
				// zoneSetting.
				if (!Add(c))
                {
                    // 追加に失敗した
                    if (overWrite)
                    {
                        // 上書き
                        Color color = c.Color;
                        // When overwriting, only Color is copied onto the existing entry; its
                        // other fields keep their current values.
                        this[c.Name].Color = color;
                    }
				}
			}
        }

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns>クローン インスタンス</returns>
		public virtual ZoneCategory Clone()
		{
			// Entries go through Add, so an entry whose name repeats an earlier one is dropped
			// from the clone, unlike the copy constructor, which keeps all of them.
			ZoneCategory clone = new ZoneCategory();
	        clone.name = this.name;
			foreach (ZoneData data in datas)
			{
				clone.Add(data.Clone());
			}
			return clone;
		}

        /// <summary>
        /// ファイルからの読込み
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成功したら true</returns>
        public bool Load(string filename)
        {
            FileStream fs = null;
            bool ret = true;
            try
            {
                // The file is opened for reading only. Any failure while opening, parsing or
                // loading makes this method return false, and the finally block closes the stream
                // if it was opened.
                fs = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                SettingsProvider settings = new SettingsProvider();
                settings.Read(fs);

                // The empty key means the keys are read without a prefix, for example "Name",
                // "Count" and "0.".
                Load("", settings);
            }
            catch (Exception)
            {
                ret = false;
                // Execution of the program is continued. 
            }
            finally
            {
                fs?.Close();
            }
            return ret;
        }

        /// <summary>
        /// 読込み
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="settings">配置情報</param>
        /// <returns>成功したら true</returns>
        public bool Load(string key, SettingsProvider settings)
        {
            // The ref variables start as "" and 0, so the category takes those values when
            // GetValue leaves them unchanged.
            string name = "";
            settings.GetValue(key + "Name", ref name);
            this.name = name;

            int count = 0;
            settings.GetValue(key + "Count", ref count);
            // Loaded entries are appended to the current list without clearing it and without the
            // duplicate-name check that Add performs.
            for (int i = 0; i < count; i++)
            {
                ZoneData zoneData = new ZoneData();
                // Entry prefixes are the key plus the position plus a dot. For example, key "Cat."
                // and i = 2 give "Cat.2.".
                zoneData.Load(key + i + ".", settings);
                datas.Add(zoneData);
            }
            return true;
        }

        /// <summary>
        /// ファイルへの保存
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成功したら true</returns>
        public bool Save(string filename)
        {
            FileStream fs = null;
			bool ret = true;
            try
            {
                // FileMode.Create truncates an existing file before the settings are built and
                // written.
                fs = System.IO.File.Open(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                SettingsProvider settings = new SettingsProvider();
                Save("", settings);
                settings.Write(fs);
            }
			catch (Exception)
			{
				ret = false;
                // Execution of the program is continued.
            }
			finally
            {
                fs?.Close();
            }
			return ret;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="settings">配置情報</param>
        public void Save(string key, SettingsProvider settings)
        {
            // These keys mirror the ones Load reads, so a list saved under a given key loads back
            // in the same order.
            settings.SetValue(key + "Name", name);
            int count = datas.Count;
            settings.SetValue(key + "Count", count);
            int cnt = 0;
            foreach (ZoneData zoneData in datas)
            {
                zoneData.Save(key + cnt + ".", settings);
                cnt++;
            }
        }

        /// <summary>
        /// 編集対象に変換する
        /// </summary>
        public void ToDataEdit()
        {
            // Replaces every entry with a ZoneDataEdit built from it. This prepares the list for
            // the edit-time Deleted and OldName checks.
            List<ZoneData> buff = new List<ZoneData>();
            foreach (ZoneData data in datas)
            {
                ZoneDataEdit clone = new ZoneDataEdit(data);
                buff.Add(clone);
            }
            datas = buff;
        }

        /// <summary>
        /// 編集対象から変換する
        /// </summary>
        public void FromDataEdit()
        {
            // Rebuilds the list as plain ZoneData. Entries with empty names and ZoneDataEdit
            // entries flagged Deleted are dropped. For example, [A, "", B (deleted)] becomes [A].
            List<ZoneData> buff = new List<ZoneData>();
            foreach (ZoneData data in datas)
            {
                if (string.IsNullOrEmpty(data.Name))
                {
                    // 名前が空だと使えないので無条件に排除
                    continue;
                }
                if (data is ZoneDataEdit clone )
                {
                    if (clone.Deleted)
                    {
                        // 削除フラグが立っていたら除去
						continue;
                    }
                }
                ZoneData zoneData = new ZoneData(data);
                buff.Add(zoneData);
            }
            datas = buff;
        }

        /// <summary>
        /// 取得済みターゲットリストの取得
        /// </summary>
        /// <returns>取得済みターゲットリスト</returns>
        public StringCollection GetUsingNames()
        {
            // Deleted and unnamed entries are skipped. A name held by two entries appears twice in
            // the result.
            StringCollection buff = new StringCollection();
            foreach (ZoneData data in datas)
            {

                if (data is ZoneDataEdit clone )
                {
                    if (clone.Deleted)
                    {
                        // 削除フラグが立っていたら取得済みにしない
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(data.Name))
                {
                    // 名前が空の場合はそもそも使われないので取得対象にはしない
                    buff.Add(data.Name);
                }
            }
            return buff;
        }

        /// <summary>
        /// 色の構成の取得
        /// </summary>
        /// <returns>含まれる色構成の取得</returns>
        public List<Color> GetUsingColors()
        {
			// Collects distinct colors in the order they first appear. Color equality also
			// compares the name and state, so a named color and the same ARGB value built with
			// FromArgb count as two colors.
			List<Color> buff = new List<Color>();
            foreach (ZoneData data in datas)
            {
                Color clr = data.Color;
                if (!buff.Contains(clr))
                {
                    Color color = data.Color;
                    buff.Add(color);
                }
            }
            return buff;
        }

        /// <summary>
        /// 部屋のカテゴリかどうかを判定する
        /// </summary>
        /// <param name="name">カテゴリ名</param>
        /// <returns>判定結果</returns>
		public static bool IsRoomCategoryName(string name)
		{
			// Exact ordinal comparison, so a null name is never a reserved name.
			return name == RoomCategoryName;
		}

        /// <summary>
        /// 盤の管理範囲のカテゴリかどうかを判定する
        /// </summary>
        /// <param name="name">カテゴリ名</param>
        /// <returns>判定結果</returns>
		public static bool IsBoardTerritoryCategoryName(string name)
		{
			return name == BoardTerritoryCategoryName;
		}
    }
    /// <summary>
    /// 使用されているターゲットの編集用の基本クラス
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class ZoneCategoryEdit : ZoneCategory
    {
        #region フィールド

        /// <summary>
        /// 削除フラグ
        /// </summary>
        public bool Deleted;

        /// <summary>
        /// 元の名前
        /// </summary>
        private string oldName;

        #endregion

        #region インスタンスの初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">参照元の属性インスタンス</param>
        public ZoneCategoryEdit(ZoneCategory source)
            : base(source)
        {
            // The name at construction becomes the baseline for IsUpdateName. The base constructor
            // clones the entries but does not wrap them in ZoneDataEdit.
            oldName = source.Name;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneCategoryEdit()
         {
            // oldName stays null, so IsUpdateName reports no rename for a category made this way.
            Deleted = false;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 元の名前
        /// </summary>
        public string OldName => oldName;

        #endregion
        #region 継承

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns>クローン インスタンス</returns>
        public override ZoneCategory Clone()
        {
			// The copy constructor sets oldName to the current Name, so the original oldName is
			// restored afterwards. Without that step, a renamed clone would lose its rename.
			ZoneCategoryEdit clone = new ZoneCategoryEdit(this);
			clone.Deleted = Deleted;
			clone.oldName = oldName;
			return clone;
        }

        /// <summary>
        /// 名前変更があったかを判定する
        /// </summary>
        /// <returns>変化あったら true</returns>
        public bool IsUpdateName()
        {
            // A deleted category, or one with no baseline name, is never reported as renamed. For
            // example, oldName "A" and Name "B" give true.
            if (Deleted)
            {
                return false;
            }
            if (string.IsNullOrEmpty(oldName))
            {
                return false;
            }
            return Name != oldName;
        }

        /// <summary>
        /// 新規の名前の取得
        /// </summary>
        /// <param name="oldName">元の名称</param>
        /// <returns>新規の名前</returns>
        public string GetNewName(string oldName)
        {
			// Each entry is cast to ZoneDataEdit, so an entry that is still plain ZoneData throws
			// InvalidCastException.
			foreach (ZoneData data in this)
			{
				ZoneDataEdit dataEdit = (ZoneDataEdit)data;
				// The first entry whose OldName matches decides the result: its current Name, or
				// the old name when that entry is deleted. An old name that matches nothing is
				// returned unchanged.
				if (dataEdit.OldName == oldName)
				{
					if (dataEdit.Deleted)
					{
						return oldName;
					}
					return data.Name;
				}
			}
            return oldName;
        }

        /// <summary>
        /// 削除したかを判定する
        /// </summary>
        /// <param name="oldName">元の名称</param>
        /// <returns>削除したら true</returns>
        public bool IsDeleted(string oldName)
		{
			// The foreach casts every entry to ZoneDataEdit. An old name that matches no entry
			// counts as deleted, which differs from GetNewName.
			foreach (ZoneDataEdit data in this)
			{
				if (data.OldName == oldName)
				{
					return data.Deleted;
				}
			}
            return true;
        }

        /// <summary>
        /// 編集画面で使用するデータのクリア
        /// </summary>
        public void ClearEditData()
        {
            // Resets the category's own edit state, then removes deleted entries and clears the
            // edit data of the rest.
            Deleted = false;
            oldName = null;
            for (int i = 0; i < Count; i++)
            {
                ZoneDataEdit dataEdit = (ZoneDataEdit)this[i];
                if (dataEdit.Deleted)
                {
                    RemoveAt(i);
                    // Stepping back re-examines the entry that shifted into slot i. For example,
                    // [A (deleted), B]: A is removed and i returns to 0, so B is checked next.
                    i--;
                }
                else
                {
                    dataEdit.ClearEditData();
                }
            }
        }

        /// <summary>
        /// マージ処理
        /// </summary>
        /// <param name="zoneSetting">資料となる使用されているターゲットの設定</param>
        /// <param name="overWrite">上書きフラグ</param>
		public override void Marge(ZoneCategory zoneSetting, bool overWrite)
        {
            // 削除フラグをオフにする
            Deleted = false;

			// 自分自身に足りないものをコピーする
			foreach (ZoneData c in zoneSetting)
			{
                // A wrapper is built for every source entry but used only when the name is not yet
                // present.
                ZoneDataEdit cDataEdit = new ZoneDataEdit(c);
				if (Contains(c.Name))
				{
                    // 既に同じ名前で登録されている
                    ZoneDataEdit dataEdit = (ZoneDataEdit)this[c.Name];
					if (overWrite || dataEdit.Deleted)
					{
                        // 上書きフラグがONの場合
						dataEdit.Color = c.Color;
					}
					dataEdit.Deleted = false;
				}
				else
				{
					// New entries are added as ZoneDataEdit copies, not as the source instances,
					// which keeps the later casts to ZoneDataEdit valid.
					Add(cDataEdit);
				}
			}
        }
        #endregion
    }
}
