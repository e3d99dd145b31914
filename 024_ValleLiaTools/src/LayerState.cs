/*
 * Holds the state of one drawing layer and moves it to and from a SettingsProvider under keys
 * built from a caller's base key plus short suffixes such as ".N" or ".PC". Save writes only
 * values that differ from the defaults, and Load seeds each read with those same defaults. The
 * four visibility flags share one byte, ".SF", stored inverted: a set bit means the flag is false,
 * and a byte of 0 means all four are true, which is why Save leaves it out then. IsEqualLayer,
 * IsExternal and IsFile answer identity questions from Name, FileNumber and ExternalID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// レイヤ状態の設定・取得
    /// </summary>
    public class LayerState
    {
        /// <summary>レイヤ名</summary>
        public string Name;
        /// <summary>レイヤが属しているファイル番号</summary>
        public Int32 FileNumber;
        /// <summary>外部参照レイヤのバインドID(0はバインドされていない)</summary>
        public Int32 ExternalID;

        /// <summary>表示
        /// true:表示する,false:表示しない
        /// </summary>
        public Boolean Display;
        /// <summary>検索表示,サーチ属性
        /// true:サーチする,false:サーチしない
        /// </summary>
        public Boolean Search;
        /// <summary>印刷
        /// true:印刷する,false:印刷しない
        /// </summary>
        public Boolean Print;
        /// <summary>塗りつぶし属性
        /// true:塗りつぶし有り,false:塗りつぶし無し
        /// </summary>
        public Boolean Paint;

        /// <summary>線色</summary>
        public Int16 PenColor;
        /// <summary>線幅</summary>
        public Int16 PenWidth;
        /// <summary>線種</summary>
        public Int16 PenPattern;
        /// <summary>単独線幅</summary>
        public Int16 SinglePenWidth;
        /// <summary>単独線種</summary>
        public Int16 SinglePenPattern;
        /// <summary>個別に線色を指定したか
        /// true:指定された,false:指定されていない
        /// </summary>
        public Boolean OverrideOfColor;
        /// <summary>個別に線幅を指定したか
        /// true:指定された,false:指定されていない
        /// </summary>
        public Boolean OverrideOfWidth;
        /// <summary>個別に線種を指定したか
        /// true:指定された,false:指定されていない
        /// </summary>
        public Boolean OverrideOfPattern;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LayerState()
        {
            // These defaults describe a master layer, with FileNumber -1 and ExternalID 0. Load's
            // seed of 0 for ".SF" yields all four flags true, unlike the false flags set here.
            // Copy, Load and both Save overloads each list every field by hand, so a new field
            // must be handled in all of them as well as here.
            this.Name = "";
            this.FileNumber = -1;
            this.ExternalID = 0;

            this.Display = false;
            this.Search = false;
            this.Print = false;
            this.Paint = false;
            this.PenColor = 0;
            this.PenWidth = 0;
            this.PenPattern = 0;
            this.SinglePenWidth = 0;
            this.SinglePenPattern = 0;
            this.OverrideOfColor = false;
            this.OverrideOfWidth = false;
            this.OverrideOfPattern = false;
        }

        /// <summary>
        /// レイヤの比較
        /// </summary>
        /// <param name="sourceName">比較対象レイヤ名</param>
        /// <param name="sourceFileName">比較対象ファイルパス</param>
        /// <param name="fileList">ファイルリスト</param>
        /// <param name="sourceExternalID">比較対象外部参照ID</param>
        /// <returns>
        /// 結果
        /// true:等しい,false:等しくない
        /// </returns>
        public Boolean IsEqualLayer(String sourceName, String sourceFileName, List<String> fileList, Int32 sourceExternalID)
        {
            const Boolean isNotEqual = false;
            const Boolean isEqual = true;

            String fileName = "";

            // A negative FileNumber or an index past the end of fileList leaves fileName empty, so
            // such a layer matches only a sourceFileName of "". Example: FileNumber 1 with
            // fileList {"a.dwg", "b.dwg"} compares against "b.dwg".
            if (this.FileNumber >= 0)
            {
                Int32 i = this.FileNumber;
                if (i < fileList.Count)
                {
                    fileName = (String)fileList[i];
                }
            }

            // All three must match; string Equals is ordinal and case-sensitive, so "Wall" and
            // "wall" differ.
            if (this.Name.Equals(sourceName) && fileName.Equals(sourceFileName) && this.ExternalID == sourceExternalID)
            {
                return isEqual;
            }

            return isNotEqual;
        }

        /// <summary>
        /// 外部参照図面上のレイヤ取得
        /// </summary>
        /// <returns>
        /// 結果
        /// true:外部参照図面上のレイヤ,false:外部参照図面上以外
        /// </returns>
        public Boolean IsExternal()
        {
            // Any non-zero ID, negative ones included, counts as external.
            return (this.ExternalID == 0) ? false : true;
        }

        /// <summary>
        /// ファイル添付レイヤ取得
        /// </summary>
        /// <returns>
        /// true:ファイル添付レイヤ,false:マスタレイヤ
        /// </returns>
        public Boolean IsFile()
        {
            // Only exactly -1 marks a master layer; every other value, other negatives included,
            // returns true.
            return (this.FileNumber == -1) ? false : true;
        }
        /// <summary>
        /// Copies all fifteen fields one by one, overwriting every value this object held.
        /// </summary>
        public void Copy(LayerState source)
        {
            this.Name = source.Name;
            this.FileNumber = source.FileNumber;
            this.ExternalID = source.ExternalID;

            this.Display = source.Display;
            this.Search = source.Search;
            this.Print = source.Print;
            this.Paint = source.Paint;
            this.PenColor = source.PenColor;
            this.PenWidth = source.PenWidth;
            this.PenPattern = source.PenPattern;
            this.SinglePenWidth = source.SinglePenWidth;
            this.SinglePenPattern = source.SinglePenPattern;
            this.OverrideOfColor = source.OverrideOfColor;
            this.OverrideOfWidth = source.OverrideOfWidth;
            this.OverrideOfPattern = source.OverrideOfPattern;
        }

        /// <summary>
        /// レイヤ情報を取得する
        /// </summary>
        /// <param name="baseKey">対象を指定する基点キー</param>
        /// <param name="settings">取得先</param>
        /// <returns>
        /// 取得した
        /// </returns>
        public Boolean Load(String baseKey, SettingsProvider settings)
        {
            String value1 = "";
            // Each local is seeded with the constructor default for its field before being passed
            // by ref. Save skips the non-name keys at exactly these defaults, so the seeds and
            // Save's skip tests have to stay in step.
            settings.GetValue(baseKey + ".N", ref value1);
            this.Name = value1;

            Int32 value2 = -1;
            settings.GetValue(baseKey + ".FN", ref value2);
            this.FileNumber = value2;

            Int32 value3 = 0;
            settings.GetValue(baseKey + ".EID", ref value3);
            this.ExternalID = value3;

            Byte value4 = 0;
            settings.GetValue(baseKey + ".SF", ref value4);

            // The ~ operator promotes the byte to int and inverts it, so a cleared bit 0 gives
            // Display true. Example: ".SF" = 0x05, with bits 0 and 2 set, gives Display false,
            // Search true, Print false and Paint true; a value of 0 makes all four true.
            this.Display = ((~value4 & 1) != 0)
                            ? true
                            : false;
            // The ~ operator applies first, then >>, then &, so this tests bit 1 of the inverted
            // byte; the next two lines test bits 2 and 3 the same way.
            this.Search = ((~value4 >> 1 & 1) != 0)
                            ? true
                            : false;
            this.Print = ((~value4 >> 2 & 1) != 0)
                            ? true
                            : false;
            this.Paint = ((~value4 >> 3 & 1) != 0)
                            ? true
                            : false;

            Int16 value5 = 0;
            settings.GetValue(baseKey + ".PC", ref value5);
            this.PenColor = value5;

            Int16 value6 = 0;
            settings.GetValue(baseKey + ".PW", ref value6);
            this.PenWidth = value6;

            Int16 value7 = 0;
            settings.GetValue(baseKey + ".PP", ref value7);
            this.PenPattern = value7;

            Int16 value8 = 0;
            settings.GetValue(baseKey + ".SPW", ref value8);
            this.SinglePenWidth = value8;

            Int16 value9 = 0;
            settings.GetValue(baseKey + ".SPP", ref value9);
            this.SinglePenPattern = value9;

            Boolean value10 = false;
            settings.GetValue(baseKey + ".OC", ref value10);
            this.OverrideOfColor = value10;

            Boolean value11 = false;
            settings.GetValue(baseKey + ".OW", ref value11);
            this.OverrideOfWidth = value11;

            Boolean value12 = false;
            settings.GetValue(baseKey + ".OP", ref value12);
            this.OverrideOfPattern = value12;

            // The result does not depend on which keys were found.
            return true;
        }
        /// <summary>
        /// レイヤ情報(状態ビット)を設定する。
        /// </summary>
        /// <param name="baseKey">設定情報を特定するためのキー</param>
        /// <param name="settings">設定先</param>
        /// <param name="stateMask">状態ビットマスク </param>
        public void Save(String baseKey, SettingsProvider settings, LayerStateMask stateMask)
        {
            // The name is written even when empty, unlike the other keys, which are skipped at
            // their defaults.
            settings.SetValue(baseKey + ".N", this.Name);
            Int32 value1 = this.FileNumber;
            if (value1 != -1)
            {
                settings.SetValue(baseKey + ".FN", value1);
            }
            Int32 value2 = this.ExternalID;
            if (value2 != 0)
            {
                settings.SetValue(baseKey + ".EID", value2);
            }

            // Bits 0 to 3 are set when Display, Search, Print and Paint are false. Flags excluded
            // by stateMask keep their bit clear, so Load reads them back as true.
            Byte value = 0;

            if (stateMask.Display == true)
            {
                // value is still 0 here, so assigning 0x01 is the same as OR-ing bit 0 in.
                value = this.Display ? value : (byte)0x01;//b0
            }
            if (stateMask.Search == true)
            {
                if (this.Search == false)
                {
                    value = (Byte)(value | 0x02);//b1
                }
            }
            if (stateMask.Print == true)
            {
                if (this.Print == false)
                {
                    value = (Byte)(value | 0x04);//b2
                }
            }
            if (stateMask.Paint == true)
            {
                if (this.Paint == false)
                {
                    value = (Byte)(value | 0x08);//b3
                }
            }

            // A byte of 0, meaning every included flag is true, is not written; this matches
            // Load's seed of 0.
            if (value != 0)
            {
                settings.SetValue(baseKey + ".SF", value);
            }


            // Pen attributes and override flags are written only when the mask includes Design;
            // otherwise this call sets none of their keys.
            if (stateMask.Design == true)
            {
                Int16 value3 = this.PenColor;
                if (value3 != 0)
                {
                    settings.SetValue(baseKey + ".PC", value3);
                }

                Int16 value4 = this.PenWidth;
                if (value4 != 0)
                {
                    settings.SetValue(baseKey + ".PW", value4);
                }

                Int16 value5 = this.PenPattern;
                if (value5 != 0)
                {
                    settings.SetValue(baseKey + ".PP", value5);
                }

                Int16 value6 = this.SinglePenWidth;
                if (value6 != 0)
                {
                    settings.SetValue(baseKey + ".SPW", value6);
                }

                Int16 value7 = this.SinglePenPattern;
                if (value7 != 0)
                {
                    settings.SetValue(baseKey + ".SPP", value7);
                }

                // An override flag is written only when there is a non-zero value it could apply
                // to. Example: PenWidth 0, SinglePenWidth 3 and OverrideOfWidth true write ".OW";
                // with both widths 0 the flag is dropped and no ".OW" key is stored.
                if (this.PenColor != 0 && this.OverrideOfColor)
                {
                    settings.SetValue(baseKey + ".OC", true);
                }
                if ((this.PenWidth != 0 || this.SinglePenWidth != 0) && this.OverrideOfWidth)
                {
                    settings.SetValue(baseKey + ".OW", true);
                }
                if ((this.PenPattern != 0 || this.SinglePenPattern != 0) && this.OverrideOfPattern)
                {
                    settings.SetValue(baseKey + ".OP", true);
                }
            }
        }
        /// <summary>
        /// レイヤ情報を設定する。
        /// </summary>
        /// <param name="baseKey">設定情報を特定するためのキー</param>
        /// <param name="settings">設定先</param>
        public void Save(String baseKey, SettingsProvider settings)
        {
            // Writes the same keys as the masked overload called with every mask member true,
            // including all pen attributes.
            settings.SetValue(baseKey + ".N", this.Name);
            Int32 value1 = this.FileNumber;
            if (value1 != -1)
            {
                settings.SetValue(baseKey + ".FN", value1);
            }
            Int32 value2 = this.ExternalID;
            if (value2 != 0)
            {
                settings.SetValue(baseKey + ".EID", value2);
            }

            // 状態ビットを求める。
            Byte value = 0;
            // As in the masked overload, bit n is set when the matching flag is false. Example:
            // Display true, Search false, Print true and Paint false give 0x02 | 0x08 = 0x0A.
            value = this.Display ? value : (byte)0x01;
            if (!this.Search)
            {
                value = (Byte)(value | 0x02);
            }
            if (!this.Print)
            {
                value = (Byte)(value | 0x04);
            }
            if (!this.Paint)
            {
                value = (Byte)(value | 0x08);
            }

            if (value != 0)
            {
                settings.SetValue(baseKey + ".SF", value);
            }

            Int16 value3 = this.PenColor;
            if (value3 != 0)
            {
                settings.SetValue(baseKey + ".PC", value3);
            }

            Int16 value4 = this.PenWidth;
            if (value4 != 0)
            {
                settings.SetValue(baseKey + ".PW", value4);
            }

            Int16 value5 = this.PenPattern;
            if (value5 != 0)
            {
                settings.SetValue(baseKey + ".PP", value5);
            }

            Int16 value6 = this.SinglePenWidth;
            if (value6 != 0)
            {
                settings.SetValue(baseKey + ".SPW", value6);
            }

            Int16 value7 = this.SinglePenPattern;
            if (value7 != 0)
            {
                settings.SetValue(baseKey + ".SPP", value7);
            }

            // Same rule as the masked overload: an override is stored only alongside a non-zero
            // colour, width or pattern.
            if (this.PenColor != 0 && this.OverrideOfColor)
            {
                settings.SetValue(baseKey + ".OC", true);
            }
            if ((this.PenWidth != 0 || this.SinglePenWidth != 0) && this.OverrideOfWidth)
            {
                settings.SetValue(baseKey + ".OW", true);
            }
            if ((this.PenPattern != 0 || this.SinglePenPattern != 0) && this.OverrideOfPattern)
            {
                settings.SetValue(baseKey + ".OP", true);
            }
        }
    }
}
