/*
 * Holds one SettingsProvider of template parameters and stores it as Template.xml in a
 * PolyPipeTemplate subfolder of the folder passed in. Load and Save go through that provider,
 * while the static Reset deletes the template files from disk without touching any instance. Every
 * file-system error is swallowed: Load reports it as false, and Save and Reset report nothing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// ポリパイプ設定テンプレートクラス
    /// </summary>
    public class PolyPipeTemplates
    {
        /// <summary>
        /// パラメータ
        /// </summary>
        SettingsProvider parameters;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PolyPipeTemplates()
        {
            parameters = new SettingsProvider();
        }

        #region プロパティ
        /// <summary>
        /// パラメータ
        /// </summary>
        public SettingsProvider Parameters
        {
            get { return parameters; }
        }

        #endregion
        #region メソッド
        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="userSettingsFolder">アプリケーションフォルダ</param>
        /// <returns>ロード結果(true=成功, false=失敗)</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string userSettingsFolder)
        {
            try
            {
                // The folder is joined by plain concatenation, so it must already end with a path
                // separator; the provider's own result is returned.
                return parameters.Load(userSettingsFolder + @"PolyPipeTemplate\Template.xml");
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// セーブ
        /// </summary>
        /// <param name="userSettingsFolder">アプリケーションフォルダ</param>
        public void Save(string userSettingsFolder)
        {
            try
            {
                // The subfolder is created first so that saving into it does not fail when it is
                // missing.
                if (!Directory.Exists(userSettingsFolder + @"PolyPipeTemplate\"))
                {
                    Directory.CreateDirectory(userSettingsFolder + @"PolyPipeTemplate\");
                }

                parameters.Save(userSettingsFolder + @"PolyPipeTemplate\Template.xml");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// リセット(初期化)
        /// </summary>
        /// <param name="userSettingsFolder">ユーザーアプリケーションデータフォルダ</param>
        /// <param name="optionSettings">オプション設定値</param>
        public static void Reset(string userSettingsFolder, SettingsProvider optionSettings)
        {
            try
            {
                // A missing folder throws here and the catch skips every later step. On Windows a
                // three-letter extension pattern such as this also matches longer extensions that
                // begin with it.
                string[] files = Directory.GetFiles(
                    userSettingsFolder + @"PolyPipeTemplate", "Template*.xls");

                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i];

                    // The read-only bit is known to be set here, so XOR clears it and File.Delete
                    // can remove the file.
                    if ((File.GetAttributes(file) & FileAttributes.ReadOnly) != 0)
                    {
                        File.SetAttributes(
                            file, File.GetAttributes(file) ^ FileAttributes.ReadOnly);
                    }

                    File.Delete(file);
                }

                // Template.xml is handled last; if it does not exist, GetAttributes throws and the
                // catch ends Reset quietly after the other files are gone.
                string file2 = userSettingsFolder + @"PolyPipeTemplate\Template.xml";

                if ((File.GetAttributes(file2) & FileAttributes.ReadOnly) != 0)
                {
                    File.SetAttributes(
                        file2, File.GetAttributes(file2) ^ FileAttributes.ReadOnly);
                }

                File.Delete(file2);
            }
            catch (Exception) { }
        }
        #endregion
    }
}
