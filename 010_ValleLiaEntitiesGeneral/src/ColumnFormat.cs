/*
 * Describes how one column of the drawing management table is shown: which parameter it displays,
 * its format string, whether it is read-only, whether values are shown in meters, and its
 * alignment. Clone copies all five fields into a new instance, and Read and Write persist them
 * under keys prefixed with "Col" plus the column number.
 */
using System;
using System.IO.Compression;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 図面管理表描画設定
    /// </summary>
    [Serializable]
    public class ColumnFormat
    {
        /// <summary>
        /// パラメータID.ParameterID
        /// </summary>
        public string ParameterID;

        /// <summary>
        /// 桁数
        /// </summary>
        public string Format;

        /// <summary>
        /// 書き込み禁止
        /// </summary>
        public bool ReadOnly = false;

        /// <summary>
        /// メートル表示
        /// </summary>
        public bool MeterMode = false;

        /// <summary>
        /// Persisted through ReadEnum and WriteEnum; until it is set it holds the type's default
        /// value.
        /// </summary>
        public Alignment Alignment;

        /// <summary>
        /// コピーを返す
        /// </summary>
        public ColumnFormat Clone()
        {
            ColumnFormat ret = new ColumnFormat();

            ret.ParameterID = ParameterID;
            ret.Format = Format;
            ret.ReadOnly = ReadOnly;
            ret.MeterMode = MeterMode;
            ret.Alignment = Alignment;

            return ret;
        }

        /// <summary>
        /// CSVファイルから読み込む
        /// </summary>
        /// <param name="no">ファイルに記録されているColumnFormat番号</param>
        /// <param name="reader">CSVファイル</param>
        public void Read(int no, DictionaryReader reader)
        {
            // Keys are "Col" + no + "." + a name, e.g. no = 0 gives "Col0.ParamID"; ParameterID is
            // stored under the shorter name ParamID, and Write must use the same names.
            string path = "Col" + no + ".";

            reader.ReadString(path + "ParamID",  ref ParameterID);
            reader.ReadString(path + "Format",  ref Format);
            reader.ReadBoolean(path + "ReadOnly",  ref ReadOnly);
            reader.ReadBoolean(path + "MeterMode",  ref MeterMode);
            reader.ReadEnum(path + "Alignment", ref Alignment);
        }
        /// <summary>
        /// CSVファイルに書き込む
        /// </summary>
        /// <param name="no">ファイルに記録されているColumnFormat番号</param>
        /// <param name="writer">CSVファイル</param>
        public void Write(int no, DictionaryWriter writer)
        {
            // Mirrors the key names in Read so a column written as number n is found again by Read
            // with the same n.
            string path = "Col" + no + ".";

            string parameterID = ParameterID;
            writer.WriteString(path + "ParamID", parameterID);
            string format = Format;
            writer.WriteString(path + "Format", format);
            bool readOnly = ReadOnly;
            writer.WriteBoolean(path + "ReadOnly", readOnly);
            bool meterMode = MeterMode;
            writer.WriteBoolean(path + "MeterMode", meterMode);
            Alignment alignment = Alignment;
            writer.WriteEnum(path + "Alignment", alignment);
        }
    }
}
