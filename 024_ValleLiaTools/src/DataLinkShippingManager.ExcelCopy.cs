/*
 * Places a report's Excel file in the local template folder and points the setting at it. If the
 * file the setting names is missing, or already sits at the destination, it copies from the
 * shipped template folder instead. A different file already at the destination is not overwritten
 * unless asked; the copy gets a numbered name. IsSameExcelFile compares the contents byte for byte
 * so that an identical file is reused.
 */
using System;
using System.IO;

namespace ValleLia.Tools
{
    public partial class DataLinkShippingManager
    {
        /// <summary>
        /// 帳票のExcelファイルをローカルの帳票フォルダへ配置し、設定のパスをそこに向ける。
        /// 元は設定が指すファイル（既に配置先なら出荷時のテンプレートフォルダの同名ファイル）。
        /// overwrite が false で配置先に別のファイルがあれば、番号を付けた名前で配置する。
        /// </summary>
        private bool CopyShippingExcelFile(DataLinkSetting setting, bool overwrite)
        {
            string destination = ReplaceExcelFilePath(ExcelTmplLocalPath, setting.ExcelFilePath);
            if (string.IsNullOrEmpty(destination)) return false;
            string source = setting.ExcelFilePath;
            // Only the source is made absolute before the case-insensitive comparison, so
            // destination is assumed to be a full path already.
            if (!File.Exists(source) || string.Equals(Path.GetFullPath(source), destination, StringComparison.OrdinalIgnoreCase))
            {
                source = ReplaceExcelFilePath(excelTemplatePath, setting.ExcelFilePath);
            }
            if (string.IsNullOrEmpty(source) || !File.Exists(source)) return false;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                // An existing file with the same contents is reused under its own name; only a
                // different one causes numbering.
                if (!overwrite && File.Exists(destination) && !IsSameExcelFile(source, destination))
                {
                    string directory = Path.GetDirectoryName(destination);
                    string name = Path.GetFileNameWithoutExtension(destination);
                    string extension = Path.GetExtension(destination);
                    // Tries "name(1).ext", then "name(2).ext", and so on, and takes the first free
                    // name.
                    for (int number = 1; File.Exists(destination); number++)
                    {
                        destination = Path.Combine(directory, name + "(" + number + ")" + extension);
                    }
                }
                if (!string.Equals(Path.GetFullPath(source), destination, StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(source, destination, true);
                }
                setting.ExcelFilePath = destination;
                return true;
            }
            catch (Exception)
            {
                // Any IO failure returns false and leaves setting.ExcelFilePath unchanged, since
                // it is assigned only after the copy.
                return false;
            }
        }

        /// <summary>二つのファイルの中身が同じかどうか</summary>
        private static bool IsSameExcelFile(string path1, string path2)
        {
            try
            {
                FileInfo info1 = new FileInfo(path1), info2 = new FileInfo(path2);
                // Files of different length are rejected before any contents are read.
                if (!info1.Exists || !info2.Exists || info1.Length != info2.Length) return false;
                // Both files are read whole into memory, and equal lengths make the index valid
                // for both arrays.
                byte[] bytes1 = File.ReadAllBytes(path1), bytes2 = File.ReadAllBytes(path2);
                for (int i = 0; i < bytes1.Length; i++)
                {
                    if (bytes1[i] != bytes2[i]) return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
