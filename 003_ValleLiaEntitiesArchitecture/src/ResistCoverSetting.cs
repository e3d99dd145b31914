/*
 * Holds one set of drawing options for a cover: its shape, thickness, line color, width and
 * pattern, hatch style, pitch and width, and paint flags. It also holds a set of viewport IDs in
 * which the cover is hidden. The indexer, CopyViewportInfo and ReplacedEntityID change that set.
 * Read and Write store every value in a dictionary under names built from a caller-given key
 * prefix. Copy and Clone duplicate a setting, and Clear and CommandReset restore defaults, the
 * latter by filling fields from application Parameters.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// 耐火被覆選択項目
    /// </summary>
    [Serializable]
    public class ResistCoverSetting
    {
        #region 列挙型

        #region Shape

        /// <summary>
        /// 耐火被覆形状列挙型
        /// </summary>
        public enum Shape
        {
            /// <summary>
            /// HShape is implicitly 0 and Rectangle 1, so a field that is never assigned, such as
            /// coverShape after the constructor, reads as HShape.
            /// </summary>
            HShape,
            Rectangle,
            Parallel = 2,
            PolyLine = 3,
            ReverseOfParallel = 4,
            Round = 5,
            Signel = 6,
        }

        #endregion

        #endregion

        #region 定数

        /// <summary>
        /// These values are shared by the constructor, Clear and CommandReset, where they serve as
        /// the fallback when a parameter key yields nothing.
        /// </summary>
        public const Shape DefaultCoverShape = Shape.HShape;
        public const int DefaultThickness = 25;
        public const short DefaultColor = 0;
        public const short DefaultWidth = 1;
        public const short DefaultPattern = 2;
        public const short DefaultHatchStyleType = 0;
        public const float DefaultHatchPitch = 0f;
        public const short DefaultHatchWidth = 1;
        public const PaintFlags DefaultPaint = 0;

        #endregion

        #region 変数

        /// <summary>
        /// Viewport IDs in which the cover is hidden; an ID being present means hidden, absent
        /// means shown.
        /// </summary>
        private Tools.UInt32Collection nonShowViewIDs;
        private Shape coverShape;                     // 耐火被覆形状
        private int thickness;                          // 厚さ
        private short color;                            // 色
        private short width;                            // 線幅
        private short pattern;                          // 線種
        private short hatchStyleType;                 // ハッチング形状
        private float hatchPitch;                       // ハッチングピッチ
        private short hatchWidth;                   // ハッチング幅
        private PaintFlags paint;           // 耐火被覆塗りつぶし

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ResistCoverSetting()
        {
            // Every instance owns its own collection, which Copy relies on by refilling it instead
            // of sharing the source's.
            nonShowViewIDs = new Tools.UInt32Collection();
            thickness = DefaultThickness;
            color = DefaultColor;
            width = DefaultWidth;
            pattern = DefaultPattern;
            paint = DefaultPaint;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 非表示ビューポートコレクションを取得する
        /// </summary>
        public Tools.UInt32Collection NonShowViewIDs
        {
            get { return nonShowViewIDs; }
        }

        /// <summary>
        /// 非表示耐火被覆を取得または設定する
        /// </summary>
        /// <param name="viewID">ビューポートID</param>
        /// <returns>非表示耐火被覆フラグ</returns>
        [System.Runtime.CompilerServices.IndexerName("NonShowResistCover")]
        public bool this[uint viewID]
        {
            get
            {
                // Reading is a plain membership test, so any viewport not listed, including
                // unknown IDs, reports false (shown).
                bool b = nonShowViewIDs.Contains(viewID);
                GC.KeepAlive(this);
                return b;
            }
            set
            {
                // Adding only when absent and removing only when present keeps this setter from
                // creating duplicates, and repeated sets with the same value change nothing.
                if (value)
                {
                    if (!nonShowViewIDs.Contains(viewID))
                    {
                        nonShowViewIDs.Add(viewID);
                    }
                }
                else
                {
                    if (nonShowViewIDs.Contains(viewID))
                    {
                        nonShowViewIDs.Remove(viewID);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 耐火被覆形状を取得または設定する
        /// </summary>
        public Shape CoverShape
        {
            get { return coverShape; }
            set
            {
                coverShape = value;
            }
        }

        /// <summary>
        /// 厚さを取得または設定する
        /// </summary>
        public int Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        /// <summary>
        /// 色を取得または設定する
        /// </summary>
        public short Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// 線幅を取得または設定する
        /// </summary>
        public short Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 線種を取得または設定する
        /// </summary>
        public short Pattern
        {
            get { return pattern; }
            set { pattern = value; }
        }

        /// <summary>
        /// ハッチング線種を取得または設定する
        /// </summary>
        public short HatchStyleType
        {
            get { return hatchStyleType; }
            set { hatchStyleType = value; }
        }

        /// <summary>
        /// ハッチングピッチを取得または設定する
        /// </summary>
        public float HatchPitch
        {
            get { return hatchPitch; }
            set { hatchPitch = value; }
        }

        /// <summary>
        /// ハッチング幅を取得または設定する
        /// </summary>
        public short HatchWidth
        {
            get { return hatchWidth; }
            set { hatchWidth = value; }
        }

        /// <summary>
        /// 塗りつぶしを取得または設定する
        /// </summary>
        public PaintFlags Paint
        {
            get { return paint; }
            set { paint = value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// コピーを行う
        /// </summary>
        /// <param name="source">コピー元オブジェクト</param>
        public void Copy(ResistCoverSetting source)
        {
            // Clearing first makes this an overwrite rather than a merge; the IDs are copied one
            // by one so the two objects never share a collection.
            nonShowViewIDs.Clear();
            foreach (uint viewID in source.nonShowViewIDs)
            {
                nonShowViewIDs.Add(viewID);
            }

            // Every stored value is copied, including the hatch fields, so after Copy the two
            // settings write identical dictionaries.
            coverShape = source.coverShape;
            thickness = source.thickness;
            color = source.color;
            width = source.width;
            pattern = source.pattern;
            hatchStyleType = source.hatchStyleType;
            hatchPitch = source.hatchPitch;
            hatchWidth = source.hatchWidth;
            paint = source.paint;
        }

        /// <summary>
        /// クローンを返す
        /// </summary>
        /// <returns>クローン</returns>
        public ResistCoverSetting Clone()
        {
            // Going through Copy gives the clone an independent hidden-viewport collection.
            ResistCoverSetting clone = new ResistCoverSetting();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// 読み込みを行う
        /// </summary>
        /// <param name="reader">DictionaryReader</param>
        /// <param name="key">キー文字</param>
        public void Read(Tools.DictionaryReader reader, string key)
        {
            // Each value is looked up under key plus a fixed suffix, the same names Write
            // produces, so a prefix of "Beam" reads "Beam.CoverShape", "Beam.Thickness" and so on.
            reader.ReadEnum<Shape>(key + ".CoverShape", ref coverShape);
            reader.ReadInt32(key + ".Thickness", ref thickness);
            reader.ReadInt16(key + ".Color", ref color);
            reader.ReadInt16(key + ".Width", ref width);
            reader.ReadInt16(key + ".Pattern", ref pattern);
            reader.ReadInt16(key + ".HatchStyleType", ref hatchStyleType);
            reader.ReadSingle(key + ".HatchPitch", ref hatchPitch);
            reader.ReadInt16(key + ".HatchWidth", ref hatchWidth);
            reader.ReadEnum<PaintFlags>(key + ".Paint", ref paint);
            int n;
            int count = 0;
            // The count comes first and drives how many indexed entries are read; a count of 0 or
            // less skips the loop because of the guard below.
            reader.ReadInt32(key + ".NonShowViewIDCount", ref count);
            n = 0;
            uint viewID = 0;
            if (0 < count)
            {
                // Entries are read from index 0 to count-1, e.g. count 2 reads
                // "Beam.NonShowViewID.0" and "Beam.NonShowViewID.1". They are appended to whatever
                // the collection already holds, which is not cleared here.
                do
                {
                    reader.ReadUInt32(
                        key + ".NonShowViewID." +
                        n.ToString(),
                        ref viewID);
                    nonShowViewIDs.Add(viewID);
                    n++;
                } while (n < count);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書込みを行う
        /// </summary>
        /// <param name="writer">DictionaryWriter</param>
        /// <param name="viewports">ビューポートコレクション</param>
        /// <param name="key">キー文字</param>
        public void Write(
            Tools.DictionaryWriter writer,
            ValleLia.Drawing.Viewports viewports,
            string key)
        {
            // The scalar fields are written under the same suffixes Read uses, so a Write followed
            // by a Read with the same prefix restores them.
            Shape shape = coverShape;
            writer.WriteEnum<Shape>(key + ".CoverShape", shape);

            int tiny = thickness;
            writer.WriteInt32(key + ".Thickness", tiny);

            short small = color;
            writer.WriteInt16(key + ".Color", small);

            short medium = width;
            writer.WriteInt16(key + ".Width", medium);

            short long_sil = pattern;
            writer.WriteInt16(key + ".Pattern", long_sil);

            short grand = hatchStyleType;
            writer.WriteInt16(key + ".HatchStyleType", grand);

            float venti = hatchPitch;
            writer.WriteSingle(key + ".HatchPitch", venti);

            short huge = hatchWidth;
            writer.WriteInt16(key + ".HatchWidth", huge);

            PaintFlags flags = paint;
            writer.WriteEnum<PaintFlags>(key + ".Paint", flags);

            // n counts only the IDs actually written, so the indices stay contiguous and the final
            // count matches what Read will loop over.
            int n = 0;
            foreach (uint viewID in nonShowViewIDs)
            {
                // A nonzero ID is dropped when a viewport collection is supplied and has no entry
                // for it. ID 0 is kept, and with viewports null every ID is kept. Example: IDs {3,
                // 7, 0} with viewport 7 missing write .0=3 and .1=0, then a count of 2.
                if (0 < viewID &&
                    viewports != null &&
                    viewports[viewID] == null)
                {
                    continue;
                }
                writer.WriteUInt32(
                    key + ".NonShowViewID." + n.ToString(),
                    viewID);
                n++;
            }
            // The count is written after the entries because it is only known once skipped IDs
            // have been excluded.
            writer.WriteInt32(key + ".NonShowViewIDCount", n);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティIDを修正する
        /// </summary>
        /// <param name="info">交換情報</param>
        public void ReplacedEntityID(Databases.ReplacedInformation info)
        {
            // A fresh list is built so the old IDs can be translated without changing the
            // collection being enumerated.
            Tools.UInt32Collection list = new Tools.UInt32Collection();
            bool find = false;
            foreach (uint nonShowViewID in nonShowViewIDs)
            {
                // find is tested against the old, unmapped IDs, so it records whether the cover
                // was hidden in the copied viewport before remapping.
                if (nonShowViewID == info.CopyViewportID)
                {
                    find = true;
                }
                uint mapedViewID = 0;
                // Each ID is kept only if the dictionary maps it to a nonzero ID not already in
                // the list. Unmapped IDs are dropped, and two old IDs mapping to the same new ID
                // leave one entry.
                if (info.Dictionary.TryGetValue(
                    nonShowViewID,
                    out mapedViewID) &&
                    0 < mapedViewID &&
                    !list.Contains(mapedViewID))
                {
                    list.Add(mapedViewID);
                }
            }

            // With a copied viewport given, all same-name viewports follow its hidden state: if it
            // was hidden they are added, otherwise they are removed. Example: old {5}, 5 maps to
            // 12, CopyViewportID 5 and same-name IDs {12, 14} give {12, 14}.
            if (info.CopyViewportID != 0)
            {
                if (find)
                {
                    foreach (uint viewID in info.ViewportSameNameIDs)
                    {
                        if (0 < viewID &&
                            !list.Contains(viewID))
                        {
                            list.Add(viewID);
                        }
                    }
                }
                else
                {
                    foreach (uint viewID in info.ViewportSameNameIDs)
                    {
                        if (0 < viewID &&
                            list.Contains(viewID))
                        {
                            list.Remove(viewID);
                        }
                    }
                }
            }

            // The field now points to a new collection, so a reference obtained earlier from
            // NonShowViewIDs no longer reflects this setting.
            nonShowViewIDs = list;
        }

        /// <summary>
        /// ビューポート情報のコピーを行う
        /// </summary>
        /// <param name="sourceViewportID">コピー元ビューポートID</param>
        /// <param name="copyViewportID">コピー先ビューポートID</param>
        public void CopyViewportInfo(
            uint sourceViewportID,
            uint copyViewportID)
        {
            // Removing the target first and then adding it only when the source is hidden makes
            // the target mirror the source. When both IDs are equal, the removal makes the later
            // check fail and the viewport ends up shown.
            if (nonShowViewIDs.Contains(copyViewportID))
            {
                nonShowViewIDs.Remove(copyViewportID);
            }

            if (nonShowViewIDs.Contains(sourceViewportID))
            {
                nonShowViewIDs.Add(copyViewportID);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// クリアを行う
        /// </summary>
        public void Clear()
        {
            // Unlike the constructor, Clear also resets the hatch fields to their default
            // constants, so hatchWidth becomes 1 here.
            nonShowViewIDs.Clear();
            coverShape = Shape.HShape;
            thickness = DefaultThickness;
            color = DefaultColor;
            width = DefaultWidth;
            pattern = DefaultPattern;
            hatchStyleType = DefaultHatchStyleType;
            hatchPitch = DefaultHatchPitch;
            hatchWidth = DefaultHatchWidth;
            paint = DefaultPaint;
        }

        #endregion
        #region コマンド文メソッド

        #region CommandReset

        /// <summary>
        /// コマンドリセットを行う
        /// </summary>
        public void CommandReset()
        {
            // Clear runs first so the hidden-viewport set is emptied and any field not read from
            // Parameters starts from its default.
            Clear();

            string strKey;

            // 耐火被覆形状
            strKey = "CmdPanel.General.BeamHTypeCreatePanel.ResistCoverShape";
            // Shape and thickness come from command-panel keys, while color, width, pattern and
            // paint come from design-panel keys. Each falls back to its default constant when the
            // parameter lookup supplies none.
            coverShape =
                Parameters.GetEnum<Shape>(
                    strKey,
                    Shape.HShape);

            // 耐火被覆厚さ
            strKey = "CmdPanel.General.BeamHTypeCreatePanel.ResistCoverThickness";
            thickness = Parameters.GetInt32(strKey, DefaultThickness);

            // 耐火被覆色
            strKey = "DesignPanel.BeamHType.CoverColor";
            color = Parameters.GetInt16(strKey, DefaultColor);

            // 耐火被覆線幅
            strKey = "DesignPanel.BeamHType.CoverWidth";
            width = Parameters.GetInt16(strKey, DefaultWidth);

            // 耐火被覆線種
            strKey = "DesignPanel.BeamHType.CoverPattern";
            pattern = Parameters.GetInt16(strKey, DefaultPattern);

            // ハッチングスタイル
            hatchStyleType = DefaultHatchStyleType;

            // ハッチングピッチ
            hatchPitch = DefaultHatchPitch;

            // ハッチング幅
            hatchWidth = DefaultHatchWidth;

            // 耐火被覆塗りつぶし
            strKey = "DesignPanel.BeamHType.IsCoverPaint";
            paint = Parameters.GetEnum<PaintFlags>(
                strKey,
                DefaultPaint);

            GC.KeepAlive(this);
        }
        #endregion
        #endregion
    }
}
