/*
 * Caches images by case-insensitive key. Each image is loaded on first request from a PNG in one
 * folder and redrawn, scaled from 96 DPI to the configured DPI. The indexer fills the cache
 * lazily, while Add, Remove and Clear edit it directly. Every key is lowercased with the invariant
 * culture first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ValleLia.Tools
{
    // 画像格納オブジェクトクラス
    public class Images
    {
        private Dictionary<string, Image> images;
        private string folder;
        /// <summary>
        /// Target resolution; loaded images are scaled by dpi / 96.
        /// </summary>
        private int dpi;

        // コンストラクタ
        public Images(int dpi, string folder)
        {
            // 初期化
            this.images = new Dictionary<string, Image>();
            this.folder = folder;
            this.dpi = dpi;
        }

        // 添え字アクセスプロパティ
        public Image this[string key]
        {
            get
            {
                // キーがなかったら終了
                if (String.IsNullOrEmpty(key))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                key = key.ToLowerInvariant();
                // キーのイメージがないとき
                if (!images.ContainsKey(key))
                {
                    // Null is cached as well when the file is missing or unreadable, so later
                    // requests for that key return null without touching the disk.
                    Image image = null;
                    // The folder is joined by plain concatenation, so it must end with a
                    // separator: folder C:\img\ and key "Open" give C:\img\open.png.
                    string ext = ".png";
                    // ファイル名作成
                    string name = folder + key + ext;
                    // ファイルが存在しているなら
                    if (File.Exists(name))
                    {
                        try
                        {
                            // ファイルを取り込む
                            image = Image.FromFile(name);
                        }
                        catch(Exception)
                        {
                            // A file that exists but fails to load is treated the same as a
                            // missing one.
                            image = null;
                        }
                    }
                    // イメージが取得できたら
                    if (image != null)
                    {
                        // 指定されたDPIで書き出すイメージを作る
                        double zx = (double)image.Width;
                        // The scaled size is rounded: at 144 DPI a 20-pixel width becomes 144 / 96
                        // × 20 = 30.
                        int width = Convert.ToInt32(System.Math.Round((double)this.dpi / 96.0 * zx));
                        double zy = (double)image.Height;
                        int height = Convert.ToInt32(System.Math.Round((double)this.dpi / 96.0 * zy));
                        Bitmap newBmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        Graphics g = Graphics.FromImage(newBmp);
                        // 背景を透過色にして転写
                        g.Clear(Color.Transparent);
                        g.DrawImage(image, 0, 0, width, height);
                        // 元のイメージの破棄
                        g.Dispose();
                        // Redrawing into a new bitmap lets the loaded image be disposed, which
                        // releases the file that Image.FromFile opened.
                        image.Dispose();
                        image = newBmp;
                    }
                    // イメージの記録
                    images.Add(key, image);
                }
                // イメージの取得
                Image image2 = this.images[key];
                GC.KeepAlive(this);
                return image2;
            }
        }

        // め イメージ追加
        public void Add(string key, Image image)
        {
            // Replaces any image already cached under the key; the old image is not disposed here.
            key = key.ToLowerInvariant();
            // 追加
            images[key] = image;
            GC.KeepAlive(this);
        }

        // め イメージ削除
        public void Remove(string key)
        {
            key = key.ToLowerInvariant();
            // イメージが存在していたら削除
            if (this.images.ContainsKey(key))
            {
                this.images.Remove(key);
            }
            GC.KeepAlive(this);
        }

        // め クリア
        public void Clear()
        {
            // Drops every entry without disposing the images.
            images.Clear();
            GC.KeepAlive(this);
        }
    }
}
