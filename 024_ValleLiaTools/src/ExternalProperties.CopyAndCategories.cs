/*
 * Copies, merges and groups external property values held in the properties dictionary, where
 * ToCategory maps each parameter key to a category or to null.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public partial class ExternalProperties
    {
        /// <summary>内容を指定した外部プロパティと同じにする</summary>
        public void Copy(ExternalProperties source)
        {
            // Clearing first drops keys the source lacks, so afterwards both hold exactly the same
            // pairs.
            properties.Clear();
            foreach (KeyValuePair<string, string> pair in source.properties) properties[pair.Key] = pair.Value;
        }

        /// <summary>指定した外部プロパティの値を加える（同じ項目は指定した側の値になる）</summary>
        public void Add(ExternalProperties other)
        {
            foreach (KeyValuePair<string, string> pair in other.properties) properties[pair.Key] = pair.Value;
        }

        /// <summary>値を持つカテゴリー（重複なし、最初に現れた順）</summary>
        public List<string> GetCategories()
        {
            List<string> categories = new List<string>();
            foreach (string parameter in properties.Keys)
            {
                string category = ToCategory(parameter);
                // Parameters for which ToCategory returns null are skipped, and Contains keeps
                // only the first occurrence of each category in its original order.
                if (category != null && !categories.Contains(category)) categories.Add(category);
            }
            return categories;
        }

        /// <summary>指定したカテゴリーの値をすべて除く</summary>
        public void RemoveCategory(string category)
        {
            // Keys are gathered first because removing from a dictionary while enumerating its
            // Keys throws.
            List<string> removed = new List<string>();
            foreach (string parameter in properties.Keys)
            {
                if (ToCategory(parameter) == category) removed.Add(parameter);
            }
            foreach (string parameter in removed) properties.Remove(parameter);
        }
    }
}
