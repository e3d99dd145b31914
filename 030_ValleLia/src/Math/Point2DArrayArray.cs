/*
 * A growable collection of Point2DArray items that wraps a List<Point2DArray> and passes adding,
 * inserting, removing, indexing and enumeration straight through to it. Copy and Clone build a new
 * Point2DArray for each item, while the List constructor, Add, Insert and the indexer store the
 * given items as they are. Contains matches by IsNear with tolerance 0.001 rather than by
 * identity, and GetOpeningBoundaryData gathers each item's GetOpeningBoundaries result into one
 * flat collection. Most members end with GC.KeepAlive(this), which keeps the instance reachable
 * until that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Math
{
    /// <summary>
    /// Point2DArrayの配列
    /// </summary>
    [Serializable]
    public class Point2DArrayArray : IEnumerable
    {
        #region メンバ変数
        /// <summary>
        /// Both constructors assign a new list here, so it is not null after construction.
        /// </summary>
        private List<Point2DArray> pointsList = null;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Point2DArrayArray(List<Point2DArray> source)
        {
            //領域確保
            this.pointsList = new List<Point2DArray>();

            //値コピー
            foreach (Point2DArray array in source)
            {
                // Items are added as they are, without building new Point2DArray objects as Copy
                // does; a null source throws from the foreach.
                Point2DArray copyArray = array;

                this.pointsList.Add(copyArray);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Point2DArrayArray()
        {
            this.pointsList = new List<Point2DArray>();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// コレクションを反復処理する列挙子を返します。
        /// </summary>
        /// <returns>IEnumerable は、コレクションを反復処理するために使用できる IEnumerator を返します。</returns>
        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator ienum = this.pointsList.GetEnumerator();

            GC.KeepAlive(this);
            return ienum;
        }

        /// <summary>
        /// Point2DArrayの配列を追加する
        /// </summary>
        /// <param name="arArray">Point2DArray</param>
        public void Add(Point2DArray[] arArray)
        {
            this.pointsList.AddRange(arArray);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Point2DArrayArrayの配列を追加する
        /// </summary>
        /// <param name="arArray">Point2DArrayArray</param>
        public void Add(Point2DArrayArray arArray)
        {
            // The items are taken as an array first, so adding an instance to itself appends one
            // copy of its current items.
            Point2DArray[] array = arArray.pointsList.ToArray();

            GC.KeepAlive(arArray);

            this.pointsList.AddRange(array);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Point2DArray追加
        /// </summary>
        /// <param name="ar">Point2DArray</param>
        public void Add(Point2DArray ar)
        {
            this.pointsList.Add(ar);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Point2DArrayの配列を挿入する
        /// </summary>
        /// <param name="index">挿入位置</param>
        /// <param name="arArray">Point2DArray</param>
        public void Insert(int index, Point2DArray[] arArray)
        {
            // index must lie in 0..Count, or List.InsertRange throws ArgumentOutOfRangeException;
            // the same holds for the other Insert overloads.
            this.pointsList.InsertRange(index, arArray);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Point2DArrayArrayの配列を挿入する
        /// </summary>
        /// <param name="index">挿入位置</param>
        /// <param name="arArray">Point2DArray</param>
        public void Insert(int index, Point2DArrayArray arArray)
        {
            Point2DArray[] array = arArray.pointsList.ToArray();

            GC.KeepAlive(arArray);

            this.pointsList.InsertRange(index, array);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Point2DArrayの挿入する
        /// </summary>
        /// <param name="index">挿入位置</param>
        /// <param name="ar">Point2DArray</param>
        public void Insert(int index, Point2DArray ar)
        {
            this.pointsList.Insert(index, ar);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した Point2D のオブジェクトを下限インデックスから数えて
        ///  index 番目の要素を削除します。
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveAt(int index)
        {
            this.pointsList.RemoveAt(index);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 要素をすべて削除する
        /// </summary>
        public void Clear()
        {
            this.pointsList.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <returns>コピー</returns>
        public Point2DArrayArray Clone()
        {
            Point2DArrayArray pointsArray = new Point2DArrayArray();

            // The clone gets its own list and its own Point2DArray objects through Copy.
            pointsArray.Copy(this);

            return pointsArray;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">Point2DArrayArray</param>
        public void Copy(Point2DArrayArray source)
        {
            // Clears first, then for each source item creates a new Point2DArray filled with
            // Add(array), so this collection holds its own item objects rather than the source's.
            this.pointsList.Clear();

            foreach (Point2DArray array in source.pointsList)
            {
                Point2DArray copyArray = new Point2DArray();

                copyArray.Clear();
                copyArray.Add(array);

                this.pointsList.Add(copyArray);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 含んでいるかどうか
        /// </summary>
        /// <param name="ar">Point2D</param>
        /// <returns>含んでいるか</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Point2DArray ar)
        {
            // Enumerates through GetEnumerator and uses IsNear at 0.001, so an array that is only
            // nearly equal counts as contained.
            foreach (Point2DArray array in this)
            {
                if (array.IsNear(ar, 0.001))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region 開口部
        /// <summary>
        /// 開口部
        /// </summary>
        /// <returns>開口部</returns>
        public Point2DArrayArray GetOpeningBoundaryData()
        {
            Point2DArrayArray array = new Point2DArrayArray();

            // Each item's opening boundaries are appended in item order.
            foreach (Point2DArray pa in this)
            {
                Point2DArrayArray pointsArray = pa.GetOpeningBoundaries();

                array.Add(pointsArray);
            }

            GC.KeepAlive(this);

            return array;
        }
        #endregion

        #region 変換
        /// <summary>
        /// 配列化
        /// </summary>
        /// <returns>配列</returns>
        public Point2DArray[] ToArray()
        {
            Point2DArray[] array = this.pointsList.ToArray();

            GC.KeepAlive(this);

            return array;
        }

        /// <summary>
        /// リスト化
        /// </summary>
        /// <returns>リスト</returns>
        public List<Point2DArray> ToList()
        {
            // ToList and ToArray return new containers, so adding to or removing from them does
            // not change this collection.
            List<Point2DArray> list = new List<Point2DArray>();

            foreach (Point2DArray pa in this)
            {
                list.Add(pa);
            }

            GC.KeepAlive(this);

            return list;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 要素数
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.pointsList.Count;

                GC.KeepAlive(this);

                return count;
            }
        }

        /// <summary>
        /// indexerプロパティ
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>対象</returns>
        public Point2DArray this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the
                // underlying list.
                Point2DArray array = this.pointsList[index];

                GC.KeepAlive(this);

                return array;
            }

            set
            {
                this.pointsList[index] = value;

                GC.KeepAlive(this);
            }
        }
        #endregion
    }
}
