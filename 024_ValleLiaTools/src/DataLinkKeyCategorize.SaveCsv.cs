/*
 * Writes each keyword category's key list as one CSV line to a UTF-8 file, overwriting any
 * existing file and keeping the order of the categories.
 */
using System.IO;
using System.Text;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public partial class DataLinkKeyCategorize
    {
        /// <summary>キーワード（分類ごとのキーの並び）を１分類１行のCSVで書き出す</summary>
        public void SaveKeyWordsToCSV(string path)
        {
            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                foreach (DataLinkKeyCategory category in this.dataLinkKeyWord)
                {
                    writer.WriteLine(StringConvert.GetCsvString(category.KeyCategories.ToArray()));
                }
            }
        }
    }
}
