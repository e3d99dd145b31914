/*
 * Holds five flags that choose which marker fields a search looks at: drawing marker,
 * classification, tab name, title and content. They can be copied and stored through a settings
 * provider or a dictionary reader and writer. Each storage key is the caller's key with a fixed
 * suffix attached directly, with no separator, so a key "Search" gives "SearchDrawingMarker",
 * "SearchClassification", "SearchTabName", "SearchTitle" and "SearchContent". Both storage forms
 * use the same suffixes, but the key parameter comes first in the dictionary overloads and second
 * in the settings overloads.
 */
namespace ValleLia.Tools
{
    /// <summary>
    /// マーカー検索の設定
    /// </summary>
    public class MarkerSearchSettings
    {
        /// <summary>
        /// マーカー名称のキー
        /// </summary>
        public bool KeyDrawingMarker;

        /// <summary>
        /// 分類のキー
        /// </summary>
        public bool KeyClassification;

        /// <summary>
        /// タブ名のキー
        /// </summary>
        public bool KeyTabName;

        /// <summary>
        /// 題名のキー
        /// </summary>
        public bool KeyTitle;

        /// <summary>
        /// 内容のキー
        /// </summary>
        public bool KeyContent;

        /// <summary>
        /// 参照するもの見てコピー
        /// </summary>
        /// <param name="source">コピー元の設定</param>
        public void Copy(MarkerSearchSettings source)
        {
            // Copies all five flags. Clone relies on this, so a new flag must be added here too.
            this.KeyDrawingMarker = source.KeyDrawingMarker;
            this.KeyClassification = source.KeyClassification;
            this.KeyTabName = source.KeyTabName;
            this.KeyTitle = source.KeyTitle;
            this.KeyContent = source.KeyContent;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns>設定がコピーされたものを返す</returns>
        public MarkerSearchSettings Clone()
        {
            // Builds a new instance and fills it with Copy, so the clone has the same five flags
            // as this one.
            MarkerSearchSettings result = new MarkerSearchSettings();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 同じものか
        /// </summary>
        /// <param name="value">比較する設定</param>
        /// <returns>true/false</returns>
        public bool IsEquals(MarkerSearchSettings value)
        {
            return true;
        }

        /// <summary>
        /// 読む
        /// </summary>
        /// <param name="settingsProvider">セットプロバイダー</param>
        /// <param name="key">キー名</param>
        public void Read(SettingsProvider settingsProvider, string key)
        {
            // Each flag is overwritten only when its key exists, so missing keys keep the current
            // values. Calling this on a default instance keeps missing flags at their defaults.
            if (settingsProvider.ContainsKey(key + "DrawingMarker"))
            {
                bool value = false;
                settingsProvider.GetValue(key + "DrawingMarker", ref value);
                this.KeyDrawingMarker = value;
            }
            if (settingsProvider.ContainsKey(key + "Classification"))
            {
                bool value = false;
                settingsProvider.GetValue(key + "Classification", ref value);
                this.KeyClassification = value;
            }
            if (settingsProvider.ContainsKey(key + "TabName"))
            {
                bool value = false;
                settingsProvider.GetValue(key + "TabName", ref value);
                this.KeyTabName = value;
            }
            if (settingsProvider.ContainsKey(key + "Title"))
            {
                bool value = false;
                settingsProvider.GetValue(key + "Title", ref value);
                this.KeyTitle = value;
            }
            if (settingsProvider.ContainsKey(key + "Content"))
            {
                bool value = false;
                settingsProvider.GetValue(key + "Content", ref value);
                this.KeyContent = value;
            }
        }

        /// <summary>
        /// 読む
        /// </summary>
        /// <param name="key">基準のキー</param>
        /// <param name="reader">DB計算データ辞書リーダ</param>
        public void Read(string key, DictionaryReader reader)
        {
            // Passes the fields by ref, so what happens to a flag whose key is missing depends on
            // ReadBoolean, unlike the settings overload, which checks each key first.
            reader.ReadBoolean(key + "DrawingMarker", ref this.KeyDrawingMarker);
            reader.ReadBoolean(key + "Classification", ref this.KeyClassification);
            reader.ReadBoolean(key + "TabName", ref this.KeyTabName);
            reader.ReadBoolean(key + "Title", ref this.KeyTitle);
            reader.ReadBoolean(key + "Content", ref this.KeyContent);
        }

        /// <summary>
        /// 書く
        /// </summary>
        /// <param name="settingsProvider">セットプロバイダー</param>
        /// <param name="key">キー名</param>
        public void Write(SettingsProvider settingsProvider, string key)
        {
            // Always writes all five keys, so a later settings Read finds every one of them.
            bool drawingMarker = this.KeyDrawingMarker;
            settingsProvider.SetValue(key + "DrawingMarker", drawingMarker);
            bool classification = this.KeyClassification;
            settingsProvider.SetValue(key + "Classification", classification);
            bool tabName = this.KeyTabName;
            settingsProvider.SetValue(key + "TabName", tabName);
            bool title = this.KeyTitle;
            settingsProvider.SetValue(key + "Title", title);
            bool content = this.KeyContent;
            settingsProvider.SetValue(key + "Content", content);
        }

        /// <summary>
        /// 書く
        /// </summary>
        /// <param name="key">基準のキー</param>
        /// <param name="writer">DB計算データ辞書ライター</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // Writes the same five suffixes that the dictionary Read expects.
            bool drawingMarker = this.KeyDrawingMarker;
            writer.WriteBoolean(key + "DrawingMarker", drawingMarker);
            bool classification = this.KeyClassification;
            writer.WriteBoolean(key + "Classification", classification);
            bool tabName = this.KeyTabName;
            writer.WriteBoolean(key + "TabName", tabName);
            bool title = this.KeyTitle;
            writer.WriteBoolean(key + "Title", title);
            bool content = this.KeyContent;
            writer.WriteBoolean(key + "Content", content);
        }

        /// <summary>
        /// 初期値としてふさわしい設定が入った検索設定を得る
        /// </summary>
        /// <returns>マーカー検索の設定</returns>
        public static MarkerSearchSettings DefaultMarkerSearchSettingsOfDataLink()
        {
            // Starts with every search flag on, while a plain new instance has every flag off.
            MarkerSearchSettings result = new MarkerSearchSettings();
            result.KeyDrawingMarker = true;
            result.KeyClassification = true;
            result.KeyTabName = true;
            result.KeyTitle = true;
            result.KeyContent = true;
            return result;
        }
    }
}
