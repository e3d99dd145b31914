/*
 * Holds seven lists of steel section items, each filled from a matching LightGaugeSteelType
 * section of an XML file, and offers sorted candidate values for each dimension. Load clears and
 * refills every list through the per-list loaders. Each loader finds its section with
 * GetXmlElement and turns every child element into an Item with GetItem. The Get...Values methods
 * pick one dimension from the JIS-flagged items of a list, drop repeats and pass the result to
 * GetValuesOrdered for ascending order. Item also round-trips through text: ToString writes the
 * "H×B×Lip×T [kg/m] (JIS)" form that Parse reads back, while Clone and Copy give deep copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    /// <summary>
    /// Keeps seven separate Item lists, one per section ID read from the XML file. The lists share
    /// no entries. Each list changes only through its loader, Copy, or callers editing it through
    /// the list properties.
    /// </summary>
    public class LightGaugeSteelSizeTable
    {
        #region fields

        /// <summary>
        /// Ｃ型鋼Ｃ項目リスト
        /// </summary>
        private List<Item> sBarTypeItems;
        /// <summary>
        /// ランナー項目リスト
        /// </summary>
        private List<Item> wBarTypeItems;
        /// <summary>
        /// Ｃ型鋼Ｕ項目リスト
        /// </summary>
        private List<Item> cChannelTypeItems;
        /// <summary>
        /// Ｃ型鋼Ｓ項目リスト
        /// </summary>
        private List<Item> runnerTypeItems;
        /// <summary>
        /// Ｃ型鋼Ａ項目リスト
        /// </summary>
        private List<Item> studTypeItems;
        /// <summary>
        /// Ｃ型鋼Ｂ項目リスト
        /// </summary>
        private List<Item> sStudTypeItems;
        /// <summary>
        /// 制振ダンパー項目リスト
        /// </summary>
        private List<Item> antiVibrarionTypeItems;
        #endregion

        #region constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LightGaugeSteelSizeTable()
        {
            // All seven lists are created here and never replaced afterwards, because Load and
            // Copy clear and refill them in place. So a list reference handed out by a property
            // stays the live list of this table for its whole life.
            this.sBarTypeItems = new List<Item>();
            this.wBarTypeItems = new List<Item>();
            this.cChannelTypeItems = new List<Item>();
            this.runnerTypeItems = new List<Item>();
            this.studTypeItems = new List<Item>();
            this.sStudTypeItems = new List<Item>();
            this.antiVibrarionTypeItems = new List<Item>();
        }

        #endregion

        #region properties

        /// <summary>
        /// Each count reads the live list, so it reflects the last load or copy. It is 0 after a
        /// clearing load whose section was missing or whose file name was null.
        /// </summary>
        public int CountSBar { get { return this.sBarTypeItems.Count; } }
        public int CountWBar { get { return this.wBarTypeItems.Count; } }
        public int CountCChannel { get { return this.cChannelTypeItems.Count; } }
        public int CountRunner { get { return this.runnerTypeItems.Count; } }
        public int CountStud { get { return this.studTypeItems.Count; } }
        public int CountSStud { get { return this.sStudTypeItems.Count; } }
        public int CountAntiVibrarion { get { return this.antiVibrarionTypeItems.Count; } }
        /// <summary>
        /// Ｃ型鋼Ｃ項目リストを取得する
        /// </summary>
        public List<Item> SBarTypeItems { get { return this.sBarTypeItems; } }
        /// <summary>
        /// ランナー項目リストを取得する
        /// </summary>
        public List<Item> WBarTypeItems { get { return this.wBarTypeItems; } }
        /// <summary>
        /// Ｃ型鋼Ｕ項目リストを取得する
        /// </summary>
        public List<Item> CChannelTypeItems { get { return this.cChannelTypeItems; } }
        /// <summary>
        /// Ｃ型鋼Ｓ項目リストを取得する
        /// </summary>
        public List<Item> RunnerTypeItems { get { return this.runnerTypeItems; } }
        /// <summary>
        /// Ｃ型鋼Ａ項目リストを取得する
        /// </summary>
        public List<Item> StudTypeItems { get { return this.studTypeItems; } }
        /// <summary>
        /// Ｃ型鋼Ｂ項目リストを取得する
        /// </summary>
        public List<Item> SStudTypeItems { get { return this.sStudTypeItems; } }
        /// <summary>
        /// 制振ダンパー項目リストを取得する
        /// </summary>
        public List<Item> AntiVibrarionTypeItems { get { return this.antiVibrarionTypeItems; } }
        #endregion

        #region methods

        /// <summary>
        /// Builds a fresh table with its own empty lists and lets Copy fill them, so the result
        /// shares no list or Item object with this one.
        /// </summary>
        public LightGaugeSteelSizeTable Clone()
        {
            LightGaugeSteelSizeTable result = new LightGaugeSteelSizeTable();
            result.Copy(this);
            return result;
        }
        /// <summary>
        /// 別オブジェクトからプロパティ値をコピーする
        /// </summary>
        /// <param name="source">コピー元オブジェクト</param>
        public void Copy(LightGaugeSteelSizeTable source)
        {
            // Target lists are emptied first so that Copy replaces rather than appends; only their
            // contents change, the list objects stay the same.
            this.sBarTypeItems.Clear();
            this.wBarTypeItems.Clear();
            this.cChannelTypeItems.Clear();
            this.runnerTypeItems.Clear();
            this.studTypeItems.Clear();
            this.sStudTypeItems.Clear();
            this.antiVibrarionTypeItems.Clear();

            // Each entry goes through Item.Clone, so later edits to an Item in either table do not
            // show in the other; order and duplicates are kept as in the source.
            foreach (Item item in source.sBarTypeItems) this.sBarTypeItems.Add(item.Clone());
            foreach (Item item in source.wBarTypeItems) this.wBarTypeItems.Add(item.Clone());
            foreach (Item item in source.cChannelTypeItems) this.cChannelTypeItems.Add(item.Clone());
            foreach (Item item in source.runnerTypeItems) this.runnerTypeItems.Add(item.Clone());
            foreach (Item item in source.studTypeItems) this.studTypeItems.Add(item.Clone());
            foreach (Item item in source.sStudTypeItems) this.sStudTypeItems.Add(item.Clone());
            foreach (Item item in source.antiVibrarionTypeItems) this.antiVibrarionTypeItems.Add(item.Clone());
        }
        /// <summary>
        /// XML要素から型鋼リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        public void Load(string filename)
        {
            // Each loader is passed clear = true, so every list is emptied even when its section
            // is missing. Each loader with a non-null file name opens the file again through
            // GetXmlElement, giving seven reads of the same file per Load.
            this.LoadSBarTypeItems(filename, true);
            this.LoadWBarTypeItems(filename, true);
            this.LoadCChannelTypeItems(filename, true);
            this.LoadRunnerTypeItems(filename, true);
            this.LoadStudTypeItems(filename, true);
            this.LoadSStudTypeItems(filename, true);
            this.LoadAntiVibrarionTypeItems(filename, true);
        }
        /// <summary>
        /// XML要素からＣ型鋼Ｃ項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadSBarTypeItems(string filename, bool clear)
        {
            // Clearing comes before the null check, so a null file name with clear = true leaves
            // the list empty. With clear = false, items are appended after the existing ones and
            // duplicates are not filtered.
            if (clear) this.sBarTypeItems.Clear();
            if (filename != null)
            {
                // The section is the first LightGaugeSteelType element under the root whose ID
                // attribute is "SBar". If none is found, the method returns with the list as the
                // clear step left it.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "SBar");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    // Only element children become items; text, comments and other node kinds
                    // between them are skipped. Each child's attributes are parsed by GetItem
                    // whatever the child element is named.
                    if (node is XmlElement xmlElementChild)
                    {
                        this.sBarTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素からランナー項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadWBarTypeItems(string filename, bool clear)
        {
            // Same flow as LoadSBarTypeItems: clear first if asked, then stop on a null file name.
            if (clear) this.wBarTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "WBar" into wBarTypeItems.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "WBar");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.wBarTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素からＣ型鋼Ｕ項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadCChannelTypeItems(string filename, bool clear)
        {
            if (clear) this.cChannelTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "CChannel" into cChannelTypeItems, with the same
                // clear, null and missing-section handling as the other loaders.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "CChannel");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.cChannelTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素からＣ型鋼Ｓ項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadRunnerTypeItems(string filename, bool clear)
        {
            if (clear) this.runnerTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "Runner" into runnerTypeItems.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "Runner");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.runnerTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素からＣ型鋼Ａ項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadStudTypeItems(string filename, bool clear)
        {
            if (clear) this.studTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "Stud" into studTypeItems.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "Stud");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.studTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素からＣ型鋼Ｂ項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadSStudTypeItems(string filename, bool clear)
        {
            if (clear) this.sStudTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "SStud" into sStudTypeItems.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "SStud");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.sStudTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// XML要素から制振ダンパー項目リストを読み込む
        /// </summary>
        /// <param name="filename">データ型鋼ファイル名</param>
        /// <param name="clear">元の項目リストをクリアするフラグ</param>
        public void LoadAntiVibrarionTypeItems(string filename, bool clear)
        {
            if (clear) this.antiVibrarionTypeItems.Clear();
            if (filename != null)
            {
                // Reads the section whose ID is "AntiVibrarion", spelled exactly so, into
                // antiVibrarionTypeItems.
                XmlElement xmlElementSub = this.GetXmlElement(filename, "AntiVibrarion");
                if (xmlElementSub == null) return;
                foreach (XmlNode node in xmlElementSub.ChildNodes)
                {
                    if (node is XmlElement xmlElementChild)
                    {
                        this.antiVibrarionTypeItems.Add(this.GetItem(xmlElementChild));
                    }
                }
            }
        }
        /// <summary>
        /// Ｃ型鋼Ｃのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSBarTypeHValues()
        {
            List<double> result = new List<double>();

            // Walks the list in stored order, and only items with JIS set contribute. A list with
            // no JIS items yields an empty result.
            for (int i = 0; i < this.sBarTypeItems.Count; i++)
            {
                Item item = this.sBarTypeItems[i];

                // Repeats are dropped by exact double equality, keeping the first occurrence. For
                // example, JIS H values 100, 75, 100, 65 collect as 100, 75, 65.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            // GetValuesOrdered then turns 100, 75, 65 into 65, 75, 100.
            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｃのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSBarTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sBarTypeItems.Count; i++)
            {
                Item item = this.sBarTypeItems[i];

                // Same JIS filter and de-duplication as the H variant, applied to B.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｃのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSBarTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sBarTypeItems.Count; i++)
            {
                Item item = this.sBarTypeItems[i];

                // T1 takes its values from Lip, not T; the T2 variant reads T.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }
            
            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｃのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSBarTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sBarTypeItems.Count; i++)
            {
                Item item = this.sBarTypeItems[i];

                // T2 reads the T field.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// ランナーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetWBarTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.wBarTypeItems.Count; i++)
            {
                Item item = this.wBarTypeItems[i];

                // Same selection as the SBar getters, applied to wBarTypeItems and H.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// ランナーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetWBarTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.wBarTypeItems.Count; i++)
            {
                Item item = this.wBarTypeItems[i];

                // B values of the JIS items in wBarTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// ランナーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetWBarTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.wBarTypeItems.Count; i++)
            {
                Item item = this.wBarTypeItems[i];

                // As with SBar, T1 here collects Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// ランナーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetWBarTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.wBarTypeItems.Count; i++)
            {
                Item item = this.wBarTypeItems[i];

                // T2 collects T.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｕのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetCChannelTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.cChannelTypeItems.Count; i++)
            {
                Item item = this.cChannelTypeItems[i];

                // H values of the JIS items in cChannelTypeItems, de-duplicated and then ordered.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｕのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetCChannelTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.cChannelTypeItems.Count; i++)
            {
                Item item = this.cChannelTypeItems[i];

                // B values from cChannelTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｕのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetCChannelTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.cChannelTypeItems.Count; i++)
            {
                Item item = this.cChannelTypeItems[i];

                // T1 again maps to Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｕのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetCChannelTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.cChannelTypeItems.Count; i++)
            {
                Item item = this.cChannelTypeItems[i];

                // T2 maps to T.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｓのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetRunnerTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.runnerTypeItems.Count; i++)
            {
                Item item = this.runnerTypeItems[i];

                // H values of the JIS items in runnerTypeItems.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｓのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetRunnerTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.runnerTypeItems.Count; i++)
            {
                Item item = this.runnerTypeItems[i];

                // B values from runnerTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｓのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetRunnerTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.runnerTypeItems.Count; i++)
            {
                Item item = this.runnerTypeItems[i];

                // T1 maps to Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｓのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetRunnerTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.runnerTypeItems.Count; i++)
            {
                Item item = this.runnerTypeItems[i];

                // T2 maps to T.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ａのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetStudTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.studTypeItems.Count; i++)
            {
                Item item = this.studTypeItems[i];

                // H values of the JIS items in studTypeItems.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ａのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetStudTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.studTypeItems.Count; i++)
            {
                Item item = this.studTypeItems[i];

                // B values from studTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ａのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetStudTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.studTypeItems.Count; i++)
            {
                Item item = this.studTypeItems[i];

                // T1 maps to Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ａのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetStudTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.studTypeItems.Count; i++)
            {
                Item item = this.studTypeItems[i];

                // T2 maps to T.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｂのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSStudTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sStudTypeItems.Count; i++)
            {
                Item item = this.sStudTypeItems[i];

                // H values of the JIS items in sStudTypeItems.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｂのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSStudTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sStudTypeItems.Count; i++)
            {
                Item item = this.sStudTypeItems[i];

                // B values from sStudTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｂのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSStudTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sStudTypeItems.Count; i++)
            {
                Item item = this.sStudTypeItems[i];

                // T1 maps to Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// Ｃ型鋼Ｂのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetSStudTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.sStudTypeItems.Count; i++)
            {
                Item item = this.sStudTypeItems[i];

                // T2 maps to T.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// 制振ダンパーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetAntiVibrarionTypeHValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.antiVibrarionTypeItems.Count; i++)
            {
                Item item = this.antiVibrarionTypeItems[i];

                // H values of the JIS items in antiVibrarionTypeItems.
                if (item.JIS && !result.Contains(item.H)) result.Add(item.H);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// 制振ダンパーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetAntiVibrarionTypeBValues()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.antiVibrarionTypeItems.Count; i++)
            {
                Item item = this.antiVibrarionTypeItems[i];

                // B values from antiVibrarionTypeItems.
                if (item.JIS && !result.Contains(item.B)) result.Add(item.B);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// 制振ダンパーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetAntiVibrarionTypeT1Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.antiVibrarionTypeItems.Count; i++)
            {
                Item item = this.antiVibrarionTypeItems[i];

                // T1 maps to Lip.
                if (item.JIS && !result.Contains(item.Lip)) result.Add(item.Lip);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// 制振ダンパーのデータ型鋼項目から値リストを取得する
        /// </summary>
        /// <returns></returns>
        public List<double> GetAntiVibrarionTypeT2Values()
        {
            List<double> result = new List<double>();

            for (int i = 0; i < this.antiVibrarionTypeItems.Count; i++)
            {
                Item item = this.antiVibrarionTypeItems[i];

                // T2 maps to T; an empty or all-non-JIS list returns an empty list.
                if (item.JIS && !result.Contains(item.T)) result.Add(item.T);
            }

            return this.GetValuesOrdered(result);
        }
        /// <summary>
        /// 指定した型鋼型鋼リストからXML要素を取得する
        /// </summary>
        /// <param name="type">ＰＳ型鋼型式</param>
        /// <returns>XML要素</returns>
        public XmlElement GetXmlElement(string filename, string type)
        {
            // The file is opened anew on every call through Xml.OpenXmlDocument. A null document
            // ends the search with null.
            XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);

            if (xmlDocument == null) return null;

            XmlElement xmlElementRoot = xmlDocument.DocumentElement;

            // A document without a root element also yields null.
            if (xmlElementRoot == null) return null;

            // Only direct children of the root are examined, so a LightGaugeSteelType element
            // nested deeper is not found.
            foreach (XmlNode node in xmlElementRoot.ChildNodes)
            {
                if (node is XmlElement xmlElementSub)
                {
                    if (xmlElementSub.Name == "LightGaugeSteelType")
                    {
                        // The ID match is an exact, case-sensitive string comparison. If the file
                        // repeats an ID, the first matching element wins.
                        if (xmlElementSub.GetAttribute("ID") == type)
                        {
                            return xmlElementSub;
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// 指定したXML要素を解釈して型鋼型式を取得する
        /// </summary>
        /// <param name="xmlElementChild">ＸＭＬ要素</param>
        /// <returns>Ｃ型鋼型式</returns>
        public Item GetItem(XmlElement xmlElementChild)
        {
            // Each attribute is read by name. A missing attribute gives an empty string from
            // GetAttribute, which is handed to StringConvert as is.
            Item result = new Item();
            result.H = ValleLia.Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("H"));
            result.B = ValleLia.Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("B"));
            result.Lip = ValleLia.Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("Lip"));
            result.T = ValleLia.Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("T"));
            // The weight comes from the lowercase attribute kg, unlike the other attributes, which
            // are read with the same names as the fields.
            result.Kg = ValleLia.Math.StringConvert.ToDouble(xmlElementChild.GetAttribute("kg"));
            result.JIS = ValleLia.Math.StringConvert.ToBoolean(xmlElementChild.GetAttribute("JIS"));
            // Every item built from the file is marked IsDefault, while Parse and a plain new
            // Item() leave it false.
            result.IsDefault = true;
            return result;
        }
        
        /// <summary>
        /// 項目はリストの何番目のインデックスであるとか
        /// </summary>
        /// <param name="item"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static int GetIndexOfItem(Item item, List<Item> items)
        {
            // Searches for the insertion position that keeps items ordered by H, then B, Lip, T
            // and Kg. A result of -1 means no entry sorts after item, so it belongs at the end.
            int result = -1;
            
            // The list is taken as already sorted in that order: the first entry greater than item
            // is returned, and entries less than item are passed over.
            for (int i = 0; i < items.Count; i++)
            {
                // Example: with entries 75×45×15×2.3 and 100×50×20×2.3 and item 75×45×15×3.2,
                // index 0 ties on H, B and Lip and its T of 2.3 is smaller, so the loop moves on.
                // At index 1, H 100 > 75, giving 1.
                if (items[i].H > item.H) {
                    result = i;
                    break;
                }

                // On a tie the next field decides, and a smaller value at any level falls through
                // to the next entry.
                if (items[i].H == item.H) { 
                    if (items[i].B > item.B) {
                        result = i;
                        break;
                    }
                    if (items[i].B == item.B)                     {
                        if (items[i].Lip > item.Lip) {
                            result = i;
                            break;
                        }

                        if (items[i].Lip == item.Lip) { 
                            if (items[i].T > item.T) {
                                result = i;
                                break;
                            }

                            if (items[i].T == item.T) { 
                                if (items[i].Kg > item.Kg) {
                                    result = i;
                                    break;
                                }
                                // When all five compared values match, -2 reports a duplicate at
                                // once. JIS and IsDefault play no part, as in Equals.
                                if (items[i].Kg == item.Kg) {
                                    return -2;
                                }
                            }
                        }
                    }
                }
            }
            

            // An empty list, or one with no entry after item, returns -1.
            return result;
        }
        /// <summary>
        /// リスト値をソートして返す
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public List<double> GetValuesOrdered(List<double> values)
        {
            // Builds a new ascending list by insertion: each value goes before the first placed
            // value that is strictly greater. The input list is left unchanged.
            List<double> result = new List<double>();

            for (int i = 0; i < values.Count; i++)
            {
                double value = values[i];
                int count = result.Count;
                int index = -1;

                // Each value scans the result from the start, so the work grows with the square of
                // the count. Because the test is strictly greater, equal values land after those
                // already present and repeats are kept.
                for (int j = 0; j < count; j++)
                {
                    if (result[j] > value)
                    {
                        index = j;
                        break;
                    }
                }

                // An index of -1 means no larger value exists yet, so the value goes to the end.
                // Example: input 100, 75, 65 gives [100], then 75 before 100 for [75, 100], then
                // 65 at 0 for [65, 75, 100].
                if (index != -1)
                {
                    result.Insert(index, value);
                }
                else
                {
                    result.Add(value);
                }
            }

            return result;
        }

        #endregion

        #region public class Item

        /// <summary>
        /// Plain data holder for one section size. All members are public fields, so two variables
        /// share one size until Clone is used.
        /// </summary>
        public class Item
        {
            #region fields

            /// <summary>
            /// Ｈ（ウェブ全高）
            /// </summary>
            public double H;
            /// <summary>
            /// Ｂ（フランジ下幅）
            /// </summary>
            public double B;
            /// <summary>
            /// Ｃ（リップ）
            /// </summary>
            public double Lip;
            /// <summary>
            /// ｔ（板厚）
            /// </summary>
            public double T;
            /// <summary>
            /// （重量）
            /// </summary>
            public double Kg;
            /// <summary>
            /// ミリ形型鋼かどうか
            /// </summary>
            public bool JIS;
            /// <summary>
            /// デフォルト型鋼かどうか
            /// </summary>
            public bool IsDefault;
            #endregion

            #region properties
            #endregion

            #region methods

            /// <summary>
            /// 文字列を取得する
            /// </summary>
            /// <returns>文字列を返却する</returns>
            public override string ToString()
            {
                // Joins the four dimensions with ×. Example: H 75, B 45, Lip 15, T 2.3, Kg 3.25
                // and JIS true give "75×45×15×2.3 [3.25kg/m] (JIS)".
                string result = string.Format("{0}×{1}×{2}×{3}", this.H, this.B, this.Lip, this.T);

                // A Kg of exactly 0 omits the bracketed weight; otherwise it is shown with at most
                // three decimals.
                if (this.Kg != 0.0)
                {
                    result = result + string.Format(" [{0:0.###}kg/m]", this.Kg);
                }

                // The " (JIS)" suffix is the marker Parse looks for to set JIS.
                if (this.JIS)
                {
                    result = result + " (JIS)";
                }

                return result;
            }
            /// <summary>
            /// 表示用の文字列を取得する
            /// </summary>
            /// <returns>文字列を返却する</returns>
            public string ToDisplayString()
            {
                // The display form has only H, B and T, each with at most three decimals, and ends
                // with t. Example: the values above give "75×45×2.3t".
                string result = string.Format("{0:0.###}×{1:0.###}×{2:0.###}t", H,  this.B, this.T);

                return result;
            }
            /// <summary>
            /// 文字列を解析する
            /// </summary>
            /// <param name="str">文字列</param>
            /// <returns>型鋼型式</returns>
            public static Item Parse(string str)
            {
                // Null or empty input returns null rather than an Item of zeros.
                if (string.IsNullOrEmpty(str)) return null;

                Item result = new Item();
                // The JIS marker is removed before splitting so that it cannot end up inside a
                // number.
                if (str.Contains(" (JIS)"))
                {
                    str = str.Replace(" (JIS)", "");
                    result.JIS = true;
                }
                // Kg is the text between [ and kg/m, and the string is then cut at [. Example:
                // "75×45×15×2.3 [3.25kg/m]" takes Kg from "3.25" and continues with "75×45×15×2.3
                // ".
                int index = str.IndexOf("[");
                if (index >= 0)
                {
                    result.Kg = ValleLia.Math.StringConvert.ToDouble(str.Substring(index + 1, str.IndexOf("kg/m") - index - 1));
                    str = str.Substring(0, index);
                }
                // Dimensions are split from the left at ×: H, then B, then Lip and T. Fields with
                // no text left keep 0; for example, "75×45" sets H to 75 and B to 45 and leaves
                // Lip and T at 0.
                index = str.IndexOf("×");
                if (index >= 0)
                {
                    result.H = ValleLia.Math.StringConvert.ToDouble(str.Substring(0, index));
                    str = str.Substring(index + 1);
                    index = str.IndexOf("×");
                    if (index >= 0)
                    {
                        result.B = ValleLia.Math.StringConvert.ToDouble(str.Substring(0, index));
                        str = str.Substring(index + 1);
                        index = str.IndexOf("×");
                        if (index > 0)
                        {
                            result.Lip = ValleLia.Math.StringConvert.ToDouble(str.Substring(0, index));
                            str = str.Substring(index + 1);
                            // T receives all text after the third ×.
                            result.T = ValleLia.Math.StringConvert.ToDouble(str);
                        }
                        else
                        {
                            result.Lip = ValleLia.Math.StringConvert.ToDouble(str);
                        }
                    }
                    else
                    {
                        result.B = ValleLia.Math.StringConvert.ToDouble(str);
                    }
                }
                else
                {
                    result.H = ValleLia.Math.StringConvert.ToDouble(str);
                }
                // Parsed items leave IsDefault false, which Equals ignores.
                return result;
            }
            /// <summary>
            /// 複製する
            /// </summary>
            /// <returns>Ｃ型鋼型式</returns>
            public Item Clone()
            {
                // Copies all seven fields, which are all value types, so the copy shares nothing
                // with the original.
                Item result = new Item();
                
                result.H = this.H;
                result.B = this.B;
                result.Lip = this.Lip;
                result.T = this.T;
                result.JIS = this.JIS;
                result.Kg = this.Kg;
                result.IsDefault = this.IsDefault;
                
                return result;
            }
            /// <summary>
            /// 自分自身（このオブジェクト）が、指定したオブジェクトと等しいかどうかを判別する
            /// </summary>
            /// <param name="obj">比較するオブジェクト</param>
            /// <returns>等しければ真</returns>
            public override bool Equals(Object obj)
            {
                if (obj == null)
                    return false;

                // Anything that is not an Item is unequal.
                Item item = obj as Item;
                if (item == null)
                    return false;

                // Equality is exact comparison of the five numeric fields and ignores JIS and
                // IsDefault. GetIndexOfItem uses the same rule to return -2.
                if (item.B == B && item.H == H && item.Lip == Lip && item.T == T && item.Kg == Kg)
                {
                    return true;
                }
                return false;
            }
            #endregion
        }
        #endregion
    }
}
