/*
 * Declares a system entity with a fixed entity type that holds four lists of String and int pairs,
 * all created empty by the constructor. Its database overrides pass copying, reading, writing and
 * parameter access straight to the base entity, so only the base state takes part in Clone and
 * persistence.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    //============================================================================
    /// <summary>
    /// 加工番号の順番をもっているオブジェクトです。
    /// </summary>
    [Serializable]
    public class FabricateNumberingOrder : SystemEntity
    {
        /// <summary>
        /// 配管加工番号設定属性です。
        /// </summary>
        private List<Tuple<String, int>> pipeFabricateOrder;

        private List<Tuple<String, int>> pipeUnitOrder;

        /// <summary>
        /// 矩形ダクト加工番号設定属性です。
        /// </summary>
        private List<Tuple<String, int>> rectDuctFabricateOrder;
        /// <summary>
        /// スパイラルダクト加工番号設定属性です。
        /// </summary>
        private List<Tuple<String, int>> spiralDuctFabricateOrder;


        public FabricateNumberingOrder()
        {
            // The lists start empty, so no member has to check them for null.
            pipeFabricateOrder = new List<Tuple<String, int>>();
            pipeUnitOrder = new List<Tuple<String, int>>();

            rectDuctFabricateOrder = new List<Tuple<String, int>>();
            spiralDuctFabricateOrder = new List<Tuple<String, int>>();

        }

        #region DbEntity の仮想関数

        /// <summary>
        /// 固有のタイプをデーターベース内で出力します。
        /// </summary>
        public override String EntityType
        {
            get
            {
                return "Drawing.FabricateNumberingOrder.FabricateNumberingOrder";
            }
        }

        /// <summary>
        /// 生成するためのメソッドです。
        /// </summary>
        public override DbEntity Clone()
        {
            // A new instance gets its own empty lists from the constructor; Copy then transfers
            // only what the base entity copies.
            FabricateNumberingOrder clone = new FabricateNumberingOrder();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// コピーするメソッドです。
        /// </summary>
        /// <param name="sourceEntity">コピー元のデーターベースのオブジェクトです。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Only base state is copied; the lists of this instance stay as they are.
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// データーベースから読み込みます。
        /// </summary>
        /// <param name="reader">読み込むリーダーオブジェクトです。</param>
        public override void Read(DictionaryReader reader)
        {
            // Reading restores only base data; the lists are not touched.
            base.Read(reader);
        }

        /// <summary>
        /// データーベースに書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライターオブジェクトです。</param>
        public override void Write(DictionaryWriter writer)
        {
            // Writing likewise emits only the base data.
            base.Write(writer);
        }

        /// <summary>
        /// 文字列から数値を取り出すオブジェクトを返すメソッドです。
        /// </summary>
        /// <param name="name">數値を取り出す文字列です。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value)
        {
            // The result is true only when the base entity recognizes the name; this class adds no
            // names of its own.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文字列から数値を取り出すメソッドです。
        /// </summary>
        /// <param name="name">文字列から数値を取り出すメソッドです。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value)
        {
            // Unknown names return false, and any name the base accepts returns true.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            return false;
        }
        #endregion // #region DbEntity の仮想関数
    }
}
