/*
 * Holds a fixed table of 29 named pitch patterns addressed by 1-based number. It supports lookup
 * by name or by name and pitches, an order by sort number, and XML save and load. Load sets each
 * entry's sort number from the order its Pattern element appears in the file, and GetSortedNumbers
 * turns those numbers into a display order. Save writes entries by number, so after a save and
 * reload each sort number equals its entry number.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{

    [Serializable]
    public partial class Patterns
    {
		#region 構造体の定義
		// 駒柄
		[Serializable]
        public class Item
		{
            /// <summary>
            /// Load sets this to the entry's position in the file among accepted elements; entries
            /// the file omits keep their old value.
            /// </summary>
            public Int16 SortNo;
			public String Name=null;
			public float[] Pattern=null;
			public Item(){}
		}
		#endregion

		#region 変数の定義
		// 駒柄
        private Item[] items;
		#endregion

		#region 基本メソッド
		// コンストラクタ
        public Patterns()
        {
            // Every slot starts with an empty Item, so lookups never meet a null slot unless the
            // indexer setter stores one.
            items = new Item[29];
            for (int i = 0; i < 29; i++)
            {
                items[i] = new Item();
            }
        }

		// 要素数
		public Int32 Count
		{
			get { return(29); }
		}

		// インデックスアドレッサ
		[System.Runtime.CompilerServices.IndexerName("Pattern")]
		public Item this[Int32 index]
		{
			// The index is 1-based: index 1 is items[0], and 0 or 30 throws
			// IndexOutOfRangeException. IsEnableIndex accepts exactly 1 to 29.
			get { return(items[index - 1]); }
			set{ items[index - 1] = value; }
		}

		// ソートした番号の配列取得
		public Int16[] GetSortedNumbers()
		{
			Int16[] sortedNumbers = new Int16[29];
			int j;
			for(int i=0; i< 29; i++)
			{
				j = i + 1;
				sortedNumbers[i] = (Int16)j;
			}
			// Sorts the numbers 1 to 29 by SortNo, breaking ties by number. If entries 3 and 5
			// have SortNo 1 and entry 2 has SortNo 2, the result starts 3, 5, 2.
			Array.Sort(sortedNumbers, (a, b) =>
			{
				int c = items[a - 1].SortNo.CompareTo(items[b - 1].SortNo);
				return (c != 0) ? c : a.CompareTo(b);
			});
			return(sortedNumbers);
		}

		// インデックスの有効無効
		public Boolean IsEnableIndex(Int32 index)
		{
			return((((index - 1) >=0) && ((index - 1) < 29)));
		}


		// 画柄の検索
		public Int16 Find(String name)
		{
			for(int i=0; i < 29; i++)
			{
				// The first match wins; 0 means no entry has that name.
				if(items[i].Name == name) return((Int16)(i + 1));
			}
			return(0);
		}

		// 画柄の検索
        public Int16 Find(String name, float[] pattern)
        {
         	for(int i=0; i < 29; i++)
		    {
       			Item item = items[i];
                if(item.Name == name)
                {
                    // A null pattern matches only an entry whose Pattern is null; otherwise the
                    // lengths and every value must be exactly equal.
                    if(pattern == null)
                    {
                        if (item.Pattern == null) return((Int16)(i + 1));
                    }
                    else
                    {
                        if(item.Pattern != null)
                        {
                            int size = pattern.Length;
                            if(size == item.Pattern.Length)
                            {
                                Boolean equals = true;
                                for(int k=0; k < size; k++)
                                {
                                    if(!equals) break;
                                    equals=(pattern[k] == item.Pattern[k]);
                                }
                                if(equals) return((Int16)(i + 1));
                            }
                        }
					}
                }
			}
            return 0;
        }

		// パターンファイルの保存
		public Boolean Save(String filename)
		{
		    // Returns false without writing if no document or root element is created; exceptions
		    // from doc.Save are not caught.
		    XmlDocument doc = Xml.CreateXmlDocument();
		    if (doc == null) return false;
		    XmlElement root = doc.DocumentElement;
		    if (root == null) return false;
		    XmlElement patternElement; 
		    XmlElement pitchElement;
		    for (Int32 i = 0; i < 29; i++)
		    {
		    	patternElement = doc.CreateElement("Pattern", root.NamespaceURI);
		    	if (patternElement != null)
		    	{
                    root.AppendChild(patternElement);
                    patternElement.SetAttribute("ID", ((i + 1)).ToString());
                    patternElement.SetAttribute("Name", items[i].Name);
		        	if (items[i].Pattern != null)
		        	{
		       			foreach (float pd in items[i].Pattern)
				        {
				        	pitchElement = doc.CreateElement("Pitch", root.NamespaceURI);
                            if (pitchElement != null)
                            {
                                patternElement.AppendChild(pitchElement);
                                // Values are written in the current culture's float format and
                                // read back by StringConvert.ToSingle.
                                pitchElement.SetAttribute("Value", pd.ToString());
                            }
				        }
					}
				}
			}
			doc.Save(filename);
			return true;
		}
		
		// パターンファイルの読込み
		public Boolean Load(String filename)
		{
            Int32 cadId = 0;
            XmlDocument document = Xml.OpenXmlDocument(filename);
            if (document == null) return false;
            XmlElement settingElement = document.DocumentElement;
            if (settingElement == null) return false;
            List<float> list = new List<float>(); ;
                Int16 index = 0;
                foreach (XmlNode node in settingElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null) continue;
                    if (element.Name != "Pattern") continue;
                    // Elements that are not Pattern, or whose ID is not an integer from 1 to 29,
                    // are skipped and do not advance the sort number. A repeated ID overwrites the
                    // earlier entry.
                    if (!Int32.TryParse(element.GetAttribute("ID"), out cadId)) continue;
                    if ((cadId <= 0) || (cadId > 29)) continue;
                    index++;
                    items[cadId - 1].SortNo = index;
                    items[cadId - 1].Name = element.GetAttribute("Name");
                    items[cadId - 1].Pattern = null;
                    list.Clear();
                    foreach (XmlNode node1 in node.ChildNodes)
                    {
                        XmlElement pitchElement = node1 as XmlElement;
                        if (pitchElement != null)
                        {
                            if (pitchElement.Name == "Pitch")
                            {
                                float pitch = ValleLia.Math.StringConvert.ToSingle(pitchElement.GetAttribute("Value"));
                                list.Add(pitch);
                            }
                        }
                    }
                    // An entry with no Pitch children gets a null Pattern, never an empty array.
                    if (list.Count > 0)
                    {
                        items[cadId - 1].Pattern = list.ToArray();
                    }
                    else
                    {
                        items[cadId - 1].Pattern = null;
                    }
                }
			return true;
        }
		#endregion
    }
}
