/*
 * Describes one hyperlink by name and path, plus a wish to store the path relative to a base
 * folder, and moves it to and from a property bag. Write turns the path into a relative one when
 * asked and able, and records in a separate flag whether it did. Read uses that flag, not the
 * stored wish, to decide whether to turn the path back into an absolute one. Every value is stored
 * under the key passed in plus a fixed suffix, which lets HyperLinks give each link its own
 * prefix.
 */
using ValleLia.Math;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// ハイパーリンクを保持します。
    /// </summary>
    [Serializable()]
    public class HyperLink
    {
        /// <summary>
        /// リンク名。
        /// </summary>
        public string Name;

        /// <summary>
        /// リンク先のパス。
        /// </summary>
        public string Path;

        /// <summary>
        /// パスへの保存が相対指定されているかどうかを表す値。
        /// </summary>
        public bool RelativePath;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public HyperLink()
        {
        }

        /// <summary>
        /// この値の複製を作成する
        /// </summary>
        /// <returns>複製されたインスタンス</returns>
        public HyperLink Clone()
        {
            HyperLink result = new HyperLink();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 指定されたインスタンスの値をこの値に設定する
        /// </summary>
        /// <param name="source">この値の設定に参照するインスタンス</param>
        public void Copy(HyperLink source)
        {
            // Copies all three fields, so a clone always compares equal to its source under
            // IsEqual.
            Name = source.Name;
            Path = source.Path;
            RelativePath = source.RelativePath;
        }

        /// <summary>
        /// 指定スタンスの値とこの値が等しいかどうかを判定する
        /// </summary>
        /// <param name="source">判定元のインスタンス</param>
        /// <returns>
        /// 次のような場合に true、そうでない場合は false を返す
        ///  - 名称、パス値、相対設定の判定が等しいとき
        /// </returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsEqual(HyperLink source)
        {
            // String == compares by value and is case-sensitive, and two null names or paths count
            // as equal.
            return ((Name == source.Name) && (Path == source.Path) && (RelativePath == source.RelativePath));
        }

        /// <summary>
        /// プロパティバッグから読み込む
        /// </summary>
        /// <param name="reader">プロパティバッグ</param>
        /// <param name="key">属性名</param>
        public void Read(DictionaryReader reader, string key)
        {
            string absolute;
            // Stays false unless the stored Relative key says the written path was made relative,
            // so data without that key keeps its path as stored.
            bool relative = false;
            // With the key Link0. these calls read Link0.Name, Link0.Path, Link0.RelativePath and
            // Link0.Relative.
            reader.ReadString(key + "Name", ref Name);
            reader.ReadString(key + "Path", ref Path);
            reader.ReadBoolean(key + "RelativePath", ref RelativePath);
            reader.ReadBoolean(key + "Relative", ref relative);
            // A relative path is resolved against the reader's base folder only when no cloud
            // storage service is set; with a service, the stored path is kept. The stored path is
            // also kept when MakeAbsolutePath returns null.
            if (relative && string.IsNullOrEmpty(reader.CloudStorageService))
            {
                string path = Path;
                absolute = StringConvert.MakeAbsolutePath(reader.BasePath, path);
                if (absolute != null)
                {
                    Path = absolute;
                }
            }
        }

        /// <summary>
        /// プロパティバッグに書き込む
        /// </summary>
        /// <param name="writer">プロパティバッグ</param>
        /// <param name="key">属性名</param>
        public void Write(DictionaryWriter writer, string key)
        {
            string path = Path;
            string relative;
            bool isRelative = false;
            // RelativePath holds the wish, and isRelative records whether the written path was
            // actually converted. Conversion happens only without a cloud storage service and when
            // MakeRelativePath returns a value; otherwise the path is written unchanged.
            if (RelativePath && string.IsNullOrEmpty(writer.CloudStorageService))
            {
                relative = StringConvert.MakeRelativePath(writer.BasePath, path);
                if (relative != null)
                {
                    path = relative;
                    isRelative = true;
                }
            }
            string name = Name;
            writer.WriteString(key + "Name", name);
            writer.WriteString(key + "Path", path);
            bool relativePath = RelativePath;
            writer.WriteBoolean(key + "RelativePath", relativePath);
            writer.WriteBoolean(key + "Relative", isRelative);
            GC.KeepAlive(this);
        }
    }
}
