/*
 * Holds a zone's display name and colour, compares zones by both, and reads and writes them as two
 * settings entries under a key chosen by the caller. ZoneDataEdit adds a deletion flag and the
 * name captured when editing began, so an editor can tell which zones were renamed.
 */
using System;
using System.Drawing;

/// <summary>
/// SDPing4について、計算部分で利用できるツール
/// </summary>
namespace ValleLia.Tools
{
    /// <summary>
    /// 区間情報
    /// </summary>
    [Serializable]
    public class ZoneData
    {
        private string          name;           //!< 区間名称
        private Color           color;          //!< 表示色

        public const string     CeilingSpaceName = "(天井裏)";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name"></param>
        public ZoneData(string name, Color color)
        {
            this.name = name;
            this.color = color;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source"></param>
        public ZoneData(ZoneData source)
        {
            this.name = source.name;
            this.color = source.color;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneData()
        {
            // The name stays null here.
            this.color = Color.Empty;
        }

        /// <summary>
        /// 区間名称
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// 表示色
        /// </summary>
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        public override string ToString()
        {
            return this.Name;
        }

        public override bool Equals(object obj)
        {
            // Null or non-ZoneData arguments give false; names compare by ordinal string equality
            // and colours by Color equality, which also checks whether a colour is named, so
            // Color.Red is not equal to Color.FromArgb(255, 0, 0).
            ZoneData data = obj as ZoneData;
            if (data == null) {
                return false;
            }
            //名前
            var dataName = data.name;
            if (this.name != dataName) {
                GC.KeepAlive(this);
                return false;
            }
            //カラー
            Color dataColor = data.color;
            if (this.color != dataColor) {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ** フルスペックのクローンメソッド **
        /// 外部で new をしなくても利用できるように、
        /// 自分自身の複製を作ってしまうメソッドです。
        /// </summary>
        /// <returns>自身のクローン</returns>
        public virtual ZoneData Clone()
        {
            ZoneData newData = new ZoneData(this);
            return newData;
        }

        /// <summary>
        /// XMLタグから自分自身の記録読み出し
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool Load(string key, SettingsProvider settings)
        {
            string str         = "";
            // For key "Zone1" the entries read are "Zone1Name" and "Zone1Color".
            string nameTag  = key + "Name";
            settings.GetValue(nameTag, ref str);
            this.name = str;

            uint value = 0;
            string colorTag =  key + "Color";
            settings.GetValue(colorTag, ref value);
            // The colour is stored as an unsigned ARGB value, and the cast to int keeps its bits;
            // the loaded colour is never a named colour. The method always returns true.
            Color color = Color.FromArgb((int)value);
            this.color = color;

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// XMLタグに自分の保持値を書き込み
        /// </summary>
        /// <param name="key"></param>
        /// <param name="settings"></param>
        public void Save(string key, SettingsProvider settings)
        {
            string name = this.name;
            string nameTag  = key + "Name";
            settings.SetValue(nameTag, name);

            // Mirrors Load: the signed result of ToArgb is stored as uint with its bits unchanged.
            uint value = (uint)this.color.ToArgb();
            string colorTag =  key + "Color";
            settings.SetValue(colorTag, value);

            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// 編集用区間情報
    /// </summary>
    public class ZoneDataEdit : ZoneData
    {
        /// <summary>
        /// Marks the zone as removed in the editor; a deleted zone never reports a rename.
        /// </summary>
        public bool Deleted;
        private string oldName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source"></param>
        public ZoneDataEdit(ZoneData source) : base(source)
        {
            //名称の原本情報取得
            this.oldName = source.Name;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneDataEdit()
        {
            // oldName stays null here, so any non-null name later counts as a rename.
            this.Deleted = false;
        }

        /// <summary>
        /// 名称の原本
        /// </summary>
        public string OldName
        {
            get {
                return ( this.oldName );
            }
        }

        /// <summary>
        /// ** フルスペックのクローンメソッド **
        /// </summary>
        /// <returns>自身のクローン</returns>
        public override ZoneData Clone()
        {
            ZoneDataEdit newData = new ZoneDataEdit( this );
            newData.Deleted = this.Deleted;
            // The copy constructor records the current name as oldName, so the original name has
            // to be set again afterwards.
            newData.oldName = this.oldName;
            return ( newData );
        }

        /// <summary>
        /// 名称が更新されたかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsUpdateName( )
        {
            if ( this.Deleted ) {
                return ( false );
            }
            var newName = this.Name;
            // A zone created from "A" and renamed to "B" gives true; after ClearEditData, oldName
            // is null, so any non-null name counts as updated.
            var isUpdated = newName != this.oldName;
            GC.KeepAlive(this);
            return ( isUpdated );
        }

        /// <summary>
        /// 編集状態クリア
        /// </summary>
        public void ClearEditData()
        {
            this.Deleted = false;
            // The captured name is cleared as well as the flag.
            this.oldName = null;
        }
    }
}
