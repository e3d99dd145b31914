/*
 * Stores named images in a dictionary whose keys are always lower-cased with the invariant
 * culture, so every lookup, add and removal ignores case. Images come from single files, from
 * every PNG in a folder, or from an Image passed in directly, and a key already present is
 * overwritten. Null or empty keys are rejected quietly by returning null, false or nothing instead
 * of throwing. Clear disposes every stored image, while Remove only drops the entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ValleLia.Tools
{
    // イメージコレクションクラス
    [Serializable]
    public class ImageCollection
    {
        // コレクションインスタンス
        private Dictionary<string, Image> images;

        // コンストラクタ
        public ImageCollection()
        {
            // 初期化
            images = new Dictionary<string, Image>();
        }

        #region プロパティ

        // イメージ取得
        public Image this[string key]
        {
            get
            {
                // キーが無効なら終了
                if (String.IsNullOrEmpty(key))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // Lower-casing here matches how Add stores keys, so "Icon" and "ICON" both find
                // the entry stored as "icon".
                key = key.ToLowerInvariant();
                // キーが存在しないなら終了
                if (!images.ContainsKey(key))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // イメージが取得されたとき
                Image image = images[key];
                GC.KeepAlive(this);
                return image;
            }
        }

        // キーコレクションプロパティ
        public Dictionary<string, Image>.KeyCollection Keys
        {
            get
            {
                Dictionary<string, Image>.KeyCollection keys = images.Keys;
                GC.KeepAlive(this);
                return keys;
            }
        }

        // 値コレクションプロパティ
        public Dictionary<string, Image>.ValueCollection Values
        {
            get
            {
                Dictionary<string, Image>.ValueCollection values = images.Values;
                GC.KeepAlive(this);
                return values;
            }
        }

        #endregion

        #region メソッド

        // キー確認メソッド
        public bool ContainsKey(string key)
        {
            // キーが無効なら終了
            if (String.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Mirrors the indexer's normalisation so ContainsKey agrees with what the indexer
            // would return.
            key = key.ToLowerInvariant();
            // キーの存在を返却
            bool contains = images.ContainsKey(key);
            GC.KeepAlive(this);
            return contains;
        }

        // 通常イメージ追加メソッド
        public bool Add(string imageFile)
        {
            // ファイル名をキーにして指定されたファイルを追加
            bool res = Add(Path.GetFileNameWithoutExtension(imageFile), imageFile);
            // The key is the file name without folder or extension, so "C:\img\Icon.PNG" is stored
            // as "icon".
            GC.KeepAlive(this);
            return res;
        }

        // イメージ追加メソッド
        public bool Add(string key, string imageFile)
        {
            // キーが無効なら終了
            if (String.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return false;
            }            
            // Returns false without changing the collection when the key is empty or the file
            // cannot be loaded for any reason.
            Image image = null;
            // イメージ取り出しに成功したら
            try
            {
                // Image.FromFile keeps the image tied to the file it was read from, which is why a
                // clone is stored below and the loaded instance is disposed.
                image = Image.FromFile(imageFile);
            }
            catch (Exception)
            {
                return false;
            }
            // Normalised only after a successful load; an existing entry under the same key is
            // replaced without disposing its old image.
            key = key.ToLowerInvariant();
            // イメージが取得できたら追加
            if (image != null)
            {
                // イメージ登録
                images[key] = (Image)image.Clone();
                // イメージ開放
                image.Dispose();
            }
            GC.KeepAlive(this);
            return true;
        }

        // イメージ追加メソッド
        public void Add(string key, Image image)
        {
            // キーが無効なら終了
            if (String.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return;
            }
            // Stores the caller's Image reference itself, so a later Clear disposes that same
            // object.
            key = key.ToLowerInvariant();
            // イメージ登録
            images[key] = image;
            GC.KeepAlive(this);
        }

        // イメージ削除
        public void Remove(string key)
        {
            // キーが無効なら終了
            if (String.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return;
            }
            // Only the dictionary entry is removed; the Image is not disposed here, so disposing
            // it is left to the caller.
            key = key.ToLowerInvariant();
            // 存在しないなら終了
            if (!images.ContainsKey(key))
            {
                GC.KeepAlive(this);
                return;
            }
            // イメージ削除
            images.Remove(key);
            GC.KeepAlive(this);
        }

        // コレクッションクリアメソッド
        public void Clear()
        {
            // すべてのイメージを破棄する
            foreach (Image image in images.Values)
            {
                // Null values can reach the dictionary through Add(string, Image), so they are
                // skipped before disposing.
                if (image != null)
                {
                    image.Dispose();
                }
            }
            // アイテムを消去する
            images.Clear();
            GC.KeepAlive(this);
        }

        // フォルダロードメソッド
        public void Load(string folderName)
        {
            // フォルダがないなら終了
            if (!Directory.Exists(folderName))
            {
                // A folder that does not exist leaves the collection unchanged.
                GC.KeepAlive(this);
                return;
            }
            // フォルダ内のファイルに
            string[] files = Directory.GetFiles(folderName, "*.png");
            // Only *.png files directly in the folder are read; files that fail to load are
            // skipped because Add returns false, and names differing only in case overwrite one
            // another.
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                // イメージ追加
                Add(Path.GetFileNameWithoutExtension(file), file);
                GC.KeepAlive(this);
            }
        }
        #endregion
    }
}
