/*
 * Keeps an ordered list of HyperLink objects with list-style editing, lookup by link name, deep
 * copying and comparison, and stores the whole list in a property bag. Read and Write number the
 * links under the given key: for the key HyperLink, the entries use the prefixes HyperLink0.,
 * HyperLink1. and so on, plus a HyperLinkCount entry. Clone and Copy create new HyperLink objects,
 * while Add, Insert and the indexer keep or hand out the caller's own objects.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// ハイパーリンクのコレクションを表し、値をリストとして操作する方法を提供します。
    /// </summary>
    [Serializable()]
    public class HyperLinks : IEnumerable
    {
        /// <summary>
        /// ハイパーリンクのリスト。
        /// </summary>
        private List<HyperLink> items;


        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public HyperLinks()
        {
            // List order is kept as links are added or inserted, and it decides both IsEqual and
            // the numbering used by Write.
            items = new List<HyperLink>();
        }

        /// <summary>
        /// 現在の項目の個数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                int result = items.Count;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 指定されたインデックス位置にあるハイパーリンクを参照します。
        /// </summary>
        /// <param name="index">値の取得または設定を行うハイパーリンクの、ゼロから始まるインデックス。</param>
        public HyperLink this[int index]
        {
            get
            {
                // Indexes below 0, or at Count and above, return null instead of throwing. The
                // object returned is the stored one, so changing it changes the list.
                if ((index >= 0) && (index < items.Count))
                {
                    HyperLink result = items[index];
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// この値の複製を作成する
        /// </summary>
        /// <returns>複製されたインスタンス</returns>
        public HyperLinks Clone()
        {
            HyperLinks result = new HyperLinks();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 指定されたインスタンスの値をこの値に設定する
        /// </summary>
        /// <param name="source">この値の設定に参照するインスタンス</param>
        public void Copy(HyperLinks source)
        {
            items.Clear();
            // Each element is copied into a new HyperLink, so later edits to the source's links do
            // not affect this list.
            foreach (HyperLink hyperLink in source.items)
            {
                HyperLink item = new HyperLink();
                item.Copy(hyperLink);
                items.Add(item);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定スタンスの値とこの値が等しいかどうかを判定する
        /// </summary>
        /// <param name="source">判定元のインスタンス</param>
        /// <returns>
        /// 次のような場合に true、そうでない場合は false を返す
        ///  - 名称、項目の判定が等しいとき
        /// </returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool IsEqual(HyperLinks source)
        {
            // Two lists are equal only with the same count and equal links at each position; the
            // same links in a different order compare unequal.
            int sourceCount = source.items.Count;
            if (items.Count != sourceCount)
            {
                GC.KeepAlive(this);
                return false;
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].IsEqual(source.items[i]))
                {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// リストの末尾にオブジェクトを追加します。
        /// </summary>
        /// <param name="item">String に追加するオブジェクト。このオブジェクトは 0 にすることができます。</param>
        public void Add(HyperLink item)
        {
            // The caller's object is stored without copying.
            items.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したインデックス位置にある要素を、コレクション内の指定した位置に挿入します。
        /// </summary>
        /// <param name="index">item を挿入する位置の、0 を基点とするインデックス。</param>
        /// <param name="item">挿入するオブジェクト。</param>
        public void Insert(int index, HyperLink item)
        {
            // index may run from 0 to Count; List.Insert throws outside that range.
            items.Insert(index, item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 特定のオブジェクトを ArrayList から削除します。
        /// </summary>
        /// <param name="item">ArrayList から削除する String。参照型の要素には null を設定できます。</param>
        public void Remove(HyperLink item)
        {
            // Removes the first element equal to item. HyperLink does not override Equals, so the
            // match is by reference, not by IsEqual.
            items.Remove(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定したインデックス位置にある要素を削除します。
        /// </summary>
        /// <param name="index">削除する要素の、0 を基点としたインデックス。</param>
        public void Remove(int index)
        {
            // Throws for an index outside 0 to Count - 1, unlike the indexer, which returns null.
            items.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ArrayList から全ての要素を削除します。
        /// </summary>
        public void Clear()
        {
            items.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 特定の要素が String に格納されているかどうかを判断します。
        /// </summary>
        /// <param name="name">検索するリンク名。</param>
        /// <returns>true：コレクションに格納されている場合、それ以外の場合は false。</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Contains(string name)
        {
            // Compares names exactly and stops at the first match.
            foreach (HyperLink item in items)
            {
                if (item.Name == name)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 特定の値を持つ要素の ArrayList 内でインデックスを返します。
        /// </summary>
        /// <param name="name">String で検索するオブジェクト。要素は 0 にすることができます。</param>
        public int Find(string name)
        {
            // Returns the index of the first link with that name, or -1 when none matches, so a
            // later link with a repeated name is never found.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Name == name)
                {
                    return i;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }

        /// <summary>
        /// ArrayList 全体を反復できる列挙子を返します。
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            // Enumerates the underlying list directly, so adding or removing links inside a
            // foreach over this collection makes List throw.
            IEnumerator enumerator = ((IEnumerable)items).GetEnumerator();
            GC.KeepAlive(this);
            return enumerator;
        }

        /// <summary>
        /// プロパティバッグから読み込む
        /// </summary>
        /// <param name="reader">プロパティバッグ</param>
        /// <param name="key">属性名</param>
        public void Read(DictionaryReader reader, string key)
        {
            // Existing links are discarded first, so Read replaces the list instead of appending
            // to it.
            items.Clear();
            int count = 0;
            reader.ReadInt32(key + "Count", ref count);
            for (int i = 0; i < count; i++)
            {
                string keyHead = key + i.ToString() + ".";
                HyperLink hyperLink = new HyperLink();
                hyperLink.Read(reader, keyHead);
                // Links whose path is null or empty after reading are dropped. The list can then
                // be shorter than the stored count, with later links moving down to fill the gaps.
                if (!string.IsNullOrEmpty(hyperLink.Path))
                {
                    items.Add(hyperLink);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// プロパティバッグに書き込む
        /// </summary>
        /// <param name="writer">プロパティバッグ</param>
        /// <param name="key">属性名</param>
        public void Write(DictionaryWriter writer, string key)
        {
            // Every link is written, including one with an empty path, which the next Read drops.
            writer.WriteInt32(key + "Count", items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                string keyHead = key + i.ToString() + ".";
                items[i].Write(writer, keyHead);
            }
            GC.KeepAlive(this);
        }
    }
}
