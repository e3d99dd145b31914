/*
 * Holds the editable sub-properties of a route information text entity and builds its edit
 * trackers and drawing primitives. Every property setter compares the new value with the current
 * one and returns early when they match; otherwise it calls Backup before writing, so only real
 * changes reach Backup. The OriginFormat and CustomizedBaseFloorName setters also rebuild the text
 * through CreateStringFormat. Each of the three sub strings keeps one offset shared by all
 * viewports plus an optional per-viewport dictionary that holds only offsets differing from the
 * shared one. The tracker builders pack layout, viewport and points into a pipe-separated info
 * string and pick a command name by text kind, while GetPrimitiveList chooses a link-based or
 * lead-line-based drawing path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ルート情報文字サブ属性のエンティティ
    /// </summary>
    public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
    {
        #region PublicProperty
        /// <summary>
        /// 文字列定義
        /// </summary>
        public virtual string OriginFormat
        {
            get { return this.originFormat; }
            set
            {
                // Returning before Backup means assigning the current definition records nothing,
                // leaves originFormats untouched and skips the rebuild.
                if (this.originFormat == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                // A dictionary with exactly one per-viewport definition is emptied, so the new
                // shared definition applies everywhere. With two or more entries the per-viewport
                // definitions are kept, and a null dictionary is left as it is.
                if (this.originFormats != null &&
                    this.originFormats.Count == 1)
                {
                    this.originFormats.Clear();
                }
                this.originFormat = value;
                // CreateStringFormat runs after the field is written, so the rebuild reads the new
                // definition rather than the old one.
                this.CreateStringFormat();
            }
        }
        /// <summary>
        /// ビューポート毎の文字列定義[ViewportID]
        /// </summary>
        public Dictionary<uint, string> OriginFormats
        {
            // Returns the stored dictionary instance itself, which may be null. Edits made through
            // it do not go through the Backup and CreateStringFormat calls that the OriginFormat
            // setter makes.
            get { return this.originFormats; }
        }
        /// <summary>
        /// 表示指示線種別
        /// </summary>
        public EdgeMark.Type ArrowType
        {
            // The arrow settings are stored on primitive rather than in fields of this class, so
            // this getter and the arrow properties below read and write primitive directly.
            get { return this.primitive.MarkType; }
            set
            {
                if (this.primitive.MarkType == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkType = value;
            }
        }
        /// <summary>
        /// 表示指示線長さ寸法
        /// </summary>
        public float ArrowL
        {
            get { return this.primitive.MarkSize.Length; }
            set
            {
                // Length, Width and Diameter are separate members of primitive.MarkSize. Each of
                // the three size properties compares and writes only its own member.
                if (this.primitive.MarkSize.Length == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Length = value;
            }
        }
        /// <summary>
        /// 表示指示線幅寸法
        /// </summary>
        public float ArrowW
        {
            get { return this.primitive.MarkSize.Width; }
            set
            {
                if (this.primitive.MarkSize.Width == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Width = value;
            }
        }
        /// <summary>
        /// 表示指示線直径寸法
        /// </summary>
        public float ArrowD
        {
            get { return this.primitive.MarkSize.Diameter; }
            set
            {
                if (this.primitive.MarkSize.Diameter == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Diameter = value;
            }
        }
        /// <summary>
        /// ダクト芯線接続区分
        /// </summary>
        public DuctLeadType DuctLead
        {
            get { return this.ductLead; }
            set
            {
                // The guard reads through the DuctLead getter, which returns the same ductLead
                // field, so it behaves like the direct field checks in the other setters.
                if (this.DuctLead == value)
                {
                    return;
                }
                this.Backup();
                this.ductLead = value;
            }
        }
        /// <summary>
        /// TextPositionを反対側に付加するか
        /// </summary>
        public virtual bool ReversePosition
        {
            get { return this.reversePosition; }
            set
            {
                if (this.ReversePosition == value)
                {
                    return;
                }
                this.Backup();
                this.reversePosition = value;
            }
        }
        /// <summary>
        /// 処理対象とするエンティティタイプ名称
        /// </summary>
        public virtual string EntityTypeName
        {
            get { return this.entityTypeName; }
            set
            {
                // String == compares contents, so assigning an equal string from another source
                // counts as no change and skips Backup.
                if (this.entityTypeName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.entityTypeName = value;
            }
        }
        /// <summary>
        /// 文字位置の位置を固定とするか
        /// </summary>
        public virtual bool TextPositionLocked
        {
            get { return this.textPositionLocked; }
            set
            {
                // Locking the text position only stores the flag here; nothing else is updated
                // when it changes.
                if (this.textPositionLocked == value)
                {
                    return;
                }
                this.Backup();
                this.textPositionLocked = value;
            }
        }
        /// <summary>
        /// 引き出し線接続丸の内側を接続端点とするか
        /// </summary>
        public bool UseConnectCenter
        {
            get { return this.useConnectCenter; }
            set
            {
                if (this.useConnectCenter == value)
                {
                    return;
                }
                this.Backup();
                this.useConnectCenter = value;
            }
        }

        /// <summary>
        /// 引出線の終端に装飾を自動で付加するかの有無
        /// </summary>
        public bool IsAutoExtendedDecoration
        {
            get { return this.isAutoExtendedDecoration; }
            set
            {
                if (this.isAutoExtendedDecoration == value)
                {
                    return;
                }
                this.Backup();
                this.isAutoExtendedDecoration = value;
                // The decoration is derived only when the flag is switched on. Switching it off
                // keeps whatever decoration type and space were in place.
                if (this.IsAutoExtendedDecoration)
                {
                    // Assigning through the ExtendedDecoration property applies that setter's own
                    // equality check, so an unchanged derived type causes no second Backup.
                    this.ExtendedDecoration = GetAutoExtendedDecoration(this.GetBaseLinkEntity());
                    // The space update runs after the derived decoration type has been stored.
                    this.UpdateExtendedDecorationSpace();
                }
            }
        }
        /// <summary>
        /// 引出線の終端に付加する装飾の種別
        /// </summary>
        public ExtendedDecorationType ExtendedDecoration
        {
            get { return this.extendedDecoration; }
            set
            {
                if (this.extendedDecoration == value)
                {
                    return;
                }
                this.Backup();
                this.extendedDecoration = value;
            }
        }
        /// <summary>
        /// 装飾幅
        /// </summary>
        public virtual double ExtendedDecorationSize
        {
            // Reads and writes the same extendedDecorationSizeW field as ExtendedDecorationSizeW,
            // so the two properties are aliases. Setting either one changes what both return.
            get { return this.extendedDecorationSizeW; }
            set
            {
                if (this.extendedDecorationSizeW == value)
                {
                    return;
                }
                this.Backup();
                this.extendedDecorationSizeW = value;
            }
        }
        /// <summary>
        /// 装飾幅
        /// </summary>
        public virtual double ExtendedDecorationSizeW
        {
            get { return this.extendedDecorationSizeW; }
            set
            {
                if (this.extendedDecorationSizeW == value)
                {
                    return;
                }
                this.Backup();
                this.extendedDecorationSizeW = value;
            }
        }
        /// <summary>
        /// 装飾高さ
        /// </summary>
        public virtual double ExtendedDecorationSizeH
        {
            get { return this.extendedDecorationSizeH; }
            set
            {
                if (this.extendedDecorationSizeH == value)
                {
                    return;
                }
                this.Backup();
                // The height has its own field, separate from the width shared by the two
                // properties above.
                this.extendedDecorationSizeH = value;
            }
        }
        /// <summary>
        /// 装飾の終端からの間隙
        /// </summary>
        public virtual double ExtendedDecorationSpace
        {
            get { return this.extendedDecorationSpace; }
            set
            {
                if (this.extendedDecorationSpace == value)
                {
                    return;
                }
                this.Backup();
                this.extendedDecorationSpace = value;
            }
        }
        /// <summary>
        /// 小文字列比率
        /// </summary>
        public double SubStringSize
        {
            // Size and the X and Y offset numbers of each sub string are plain stored values. They
            // are independent of the Point offsets kept per viewport further below.
            get { return subStringSize; }
            set
            {
                if (subStringSize == value)
                {
                    return;
                }
                this.Backup();
                subStringSize = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットX数値
        /// </summary>
        public double SubStringOffsetX
        {
            get { return subStringOffsetX; }
            set
            {
                if (subStringOffsetX == value)
                {
                    return;
                }
                this.Backup();
                subStringOffsetX = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットY数値
        /// </summary>
        public double SubStringOffsetY
        {
            get { return subStringOffsetY; }
            set
            {
                if (subStringOffsetY == value)
                {
                    return;
                }
                this.Backup();
                subStringOffsetY = value;
            }
        }
        /// <summary>
        /// 小文字列
        /// </summary>
        public string SubStringFormat
        {
            get { return subStringFormat; }
            set
            {
                if (subStringFormat == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                // Only the format is stored. The resolved text is computed fresh on every read of
                // SubStringText.
                subStringFormat = value;
            }
        }
        /// <summary>
        /// 小文字列文字列
        /// </summary>
        public string SubStringText
        {
            get
            {
                // With no format, the getter returns null at once without parsing.
                if (string.IsNullOrEmpty(SubStringFormat))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                StringCollection format = new StringCollection();
                StringCollection rule = new StringCollection();
                StringCollection constant = new StringCollection();
                StringCollection variable = new StringCollection();
                StringCollection value = new StringCollection();
                // DivStringFormat fills the five collections from the format. Only the value
                // collection is used afterwards; format, rule, constant and variable are
                // discarded.
                StringConvert.DivStringFormat(SubStringFormat, format, rule, constant, variable, value);
                // The joined values pass through ReviceString before the emptiness check, so a
                // revision that yields an empty string still ends as null.
                string ret = this.ReviceString(StringConvert.JoinStringFormat(value));
                // Callers therefore get null or a non-empty string, never "". For example, a
                // format whose revised result is empty returns null, just like a missing format.
                if (string.IsNullOrEmpty(ret))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return ret;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット(全ビューポート)
        /// </summary>
        public Point SubStringOffsetAllView
        {
            get { return subStringOffsetAllView; }
            set
            {
                // Points are compared with IsEqual rather than by reference, so a new Point with
                // the same coordinates counts as no change.
                if (subStringOffsetAllView.IsEqual(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                subStringOffsetAllView = value;
                // Discarding the override dictionary makes the new shared offset apply to every
                // viewport, so any earlier per-viewport positions are lost.
                subStringOffsets = null;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット
        /// </summary>
        public Point get_SubStringOffset(uint viewportID)
        {
            // A null dictionary means no viewport has its own offset, so every viewport gets the
            // shared one.
            if (subStringOffsets == null)
            {
                return subStringOffsetAllView;
            }
            if (subStringOffsets.ContainsKey(viewportID))
            {
                Point ret = subStringOffsets[viewportID];
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            // A viewport with no entry, including one whose entry was removed, falls back to the
            // shared offset.
            return subStringOffsetAllView;
        }
        public void set_SubStringOffset(uint viewportID, Point value)
        {
            // The comparison uses the effective offset the viewport currently shows, whether it is
            // an override or the shared one. Assigning that same value is a no-op with no Backup.
            Point present = this.get_SubStringOffset(viewportID);
            if (present.IsEqual(value))
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            if (subStringOffsets == null)
            {
                // The dictionary is created only on the first real per-viewport change.
                subStringOffsets = new Dictionary<uint, Point>();
            }
            // An override equal to the shared offset is removed rather than stored, so the
            // dictionary holds only differing offsets. Example: with shared (0,0), setting
            // viewport 5 to (3,1) stores an entry; setting it back to (0,0) removes the entry, and
            // the getter returns the shared (0,0). The dictionary may then stay empty but
            // non-null, which the getter handles.
            if (subStringOffsetAllView.IsEqual(value))
            {
                subStringOffsets.Remove(viewportID);
            }
            else
            {
                subStringOffsets[viewportID] = value;
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 小文字列比率
        /// </summary>
        public double SubString2Size
        {
            get { return subString2Size; }
            set
            {
                if (subString2Size == value)
                {
                    return;
                }
                this.Backup();
                subString2Size = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットX数値
        /// </summary>
        public double SubString2OffsetX
        {
            get { return subString2OffsetX; }
            set
            {
                if (subString2OffsetX == value)
                {
                    return;
                }
                this.Backup();
                subString2OffsetX = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットY数値
        /// </summary>
        public double SubString2OffsetY
        {
            get { return subString2OffsetY; }
            set
            {
                if (subString2OffsetY == value)
                {
                    return;
                }
                this.Backup();
                subString2OffsetY = value;
            }
        }
        /// <summary>
        /// 小文字列
        /// </summary>
        public string SubString2Format
        {
            get { return subString2Format; }
            set
            {
                if (subString2Format == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                subString2Format = value;
            }
        }
        /// <summary>
        /// 小文字列文字列
        /// </summary>
        public string SubString2Text
        {
            get
            {
                // Resolves the second sub string exactly as SubStringText does: null for a missing
                // format or an empty revised result.
                if (string.IsNullOrEmpty(SubString2Format))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                StringCollection format = new StringCollection();
                StringCollection rule = new StringCollection();
                StringCollection constant = new StringCollection();
                StringCollection variable = new StringCollection();
                StringCollection value = new StringCollection();
                // Only the value collection from the split is joined and revised; the other four
                // collections are discarded.
                StringConvert.DivStringFormat(SubString2Format, format, rule, constant, variable, value);
                string ret = this.ReviceString(StringConvert.JoinStringFormat(value));
                if (string.IsNullOrEmpty(ret))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return ret;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット(全ビューポート)
        /// </summary>
        public Point SubString2OffsetAllView
        {
            get { return subString2OffsetAllView; }
            set
            {
                if (subString2OffsetAllView.IsEqual(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                subString2OffsetAllView = value;
                // Replacing the shared offset drops every per-viewport override of the second sub
                // string.
                subString2Offsets = null;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット
        /// </summary>
        public Point get_SubString2Offset(uint viewportID)
        {
            // The same override lookup as the first sub string, using subString2Offsets with
            // subString2OffsetAllView as the fallback.
            if (subString2Offsets == null)
            {
                return subString2OffsetAllView;
            }
            if (subString2Offsets.ContainsKey(viewportID))
            {
                Point ret = subString2Offsets[viewportID];
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return subString2OffsetAllView;
        }
        public void set_SubString2Offset(uint viewportID, Point value)
        {
            // Comparing with the effective offset first makes repeating the current value free of
            // Backup.
            Point present = this.get_SubString2Offset(viewportID);
            if (present.IsEqual(value))
            {
                GC.KeepAlive(this);
                return;
            }
            this.Backup();
            if (subString2Offsets == null)
            {
                subString2Offsets = new Dictionary<uint, Point>();
            }
            // Storing only offsets that differ from the shared one keeps the dictionary free of
            // redundant entries, as for the first sub string.
            if (subString2OffsetAllView.IsEqual(value))
            {
                subString2Offsets.Remove(viewportID);
            }
            else
            {
                subString2Offsets[viewportID] = value;
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 小文字列比率
        /// </summary>
        public double SubString3Size
        {
            get { return subString3Size; }
            set
            {
                if (subString3Size == value)
                {
                    return;
                }
                this.Backup();
                subString3Size = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットX数値
        /// </summary>
        public double SubString3OffsetX
        {
            get { return subString3OffsetX; }
            set
            {
                if (subString3OffsetX == value)
                {
                    return;
                }
                this.Backup();
                subString3OffsetX = value;
            }
        }
        /// <summary>
        /// 小文字列座標オフセットY数値
        /// </summary>
        public double SubString3OffsetY
        {
            get { return subString3OffsetY; }
            set
            {
                if (subString3OffsetY == value)
                {
                    return;
                }
                this.Backup();
                subString3OffsetY = value;
            }
        }
        /// <summary>
        /// 小文字列
        /// </summary>
        public string SubString3Format
        {
            get { return subString3Format; }
            set
            {
                if (subString3Format == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                subString3Format = value;
            }
        }
        /// <summary>
        /// 小文字列文字列
        /// </summary>
        public string SubString3Text
        {
            get
            {
                // The third sub string uses the same null-for-missing-or-empty rule as the other
                // two.
                if (string.IsNullOrEmpty(SubString3Format))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                StringCollection format = new StringCollection();
                StringCollection rule = new StringCollection();
                StringCollection constant = new StringCollection();
                StringCollection variable = new StringCollection();
                StringCollection value = new StringCollection();
                // Only the value collection is joined and revised; the other parsed parts are
                // unused here.
                StringConvert.DivStringFormat(SubString3Format, format, rule, constant, variable, value);
                string ret = this.ReviceString(StringConvert.JoinStringFormat(value));
                if (string.IsNullOrEmpty(ret))
                {
                    GC.KeepAlive(this);
                    return null;
                }
                return ret;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット(全ビューポート)
        /// </summary>
        public Point SubString3OffsetAllView
        {
            get { return subString3OffsetAllView; }
            set
            {
                if (subString3OffsetAllView.IsEqual(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                subString3OffsetAllView = value;
                // Clearing subString3Offsets makes the new shared offset take effect in every
                // viewport.
                subString3Offsets = null;
            }
        }
        /// <summary>
        /// 小文字列座標オフセット
        /// </summary>
        [IndexerName("SubString3Offset")]
        public Point this[uint viewportID]
        {
            // This is an indexer whose IndexerName makes its accessors compile to
            // get_SubString3Offset and set_SubString3Offset, the same shape as the methods for the
            // other two sub strings. C# code reaches it as entity[viewportID]. The getter returns
            // the override when one exists, else the shared offset.
            get
            {
                if (subString3Offsets == null)
                {
                    return subString3OffsetAllView;
                }
                if (subString3Offsets.ContainsKey(viewportID))
                {
                    Point ret = subString3Offsets[viewportID];
                    GC.KeepAlive(this);
                    return ret;
                }
                GC.KeepAlive(this);
                return subString3OffsetAllView;
            }
            set
            {
                // Reads through this indexer's own getter, so the comparison uses the effective
                // offset including the shared fallback.
                Point present = this[viewportID];
                if (present.IsEqual(value))
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                if (subString3Offsets == null)
                {
                    subString3Offsets = new Dictionary<uint, Point>();
                }
                // An override equal to the shared offset is removed, leaving the viewport on the
                // shared value.
                if (subString3OffsetAllView.IsEqual(value))
                {
                    subString3Offsets.Remove(viewportID);
                }
                else
                {
                    subString3Offsets[viewportID] = value;
                }
                GC.KeepAlive(this);
                return;
            }
        }
        /// <summary>
        /// 基準床名表示名称
        /// </summary>
        public string CustomizedBaseFloorName
        {
            get
            {
                // A null field is reported as "", so callers of the getter never see null.
                if (baseFloorName == null)
                {
                    GC.KeepAlive(this);
                    return "";
                }
                return baseFloorName;
            }
            set
            {
                // The guard compares against the getter, which maps null to "". Example: with the
                // field null, assigning "" counts as unchanged and the field stays null, while
                // assigning null compares "" with null, so it passes the guard and triggers Backup
                // and a rebuild.
                if (this.CustomizedBaseFloorName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.baseFloorName = value;
                // The string format is rebuilt after the name changes, so the displayed text picks
                // up the new name.
                CreateStringFormat();
            }
        }

        /// <summary>
        /// ブロック要素ルート情報文字列が並べ替え中かの区分
        /// 立ち上げ管向けルート情報文字列
        /// </summary>
        public bool ForStandPipe
        {
            // Backed by the noSortOrder field; the property exposes that flag under a different
            // name.
            get { return noSortOrder; }
            set
            {
                if (ForStandPipe == value)
                {
                    return;
                }
                this.Backup();
                noSortOrder = value;
            }
        }

        /// <summary>
        /// ブロック要素ルート情報文字列(B16以降)に付加する装飾の種別
        /// </summary>
        public ExtendedDecorationTypeForBlinkPartition ExtendedDecorationForBlinkPartition
        {
            get { return this.extendedDecorationForBlinkPartition; }
            set
            {
                // This decoration type is stored independently of ExtendedDecoration and is not
                // affected by IsAutoExtendedDecoration.
                if (this.extendedDecorationForBlinkPartition == value)
                {
                    return;
                }
                this.Backup();
                this.extendedDecorationForBlinkPartition = value;
            }
        }

        #endregion
        #region ModifyPointTracker
        /// <summary>
        /// 文字列移動トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Tracker CreateMoveRouteInfomationTracker(IDrawingSurface drawingSurface, Point point)
        {
            Tracker ret;
            // The info string carries layout ID, viewport ID, the grab point and this.Vector,
            // separated by pipes, for the command that handles the drag.
            string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}", drawingSurface.LayoutID, drawingSurface.ViewportID, point, this.Vector);
            // The command name depends on the text kind: fabricate text gets its own variant, and
            // all other texts use the plain move command.
            if (this.IsFabricateText())
            {
                ret = this.CreateBasicTracker(drawingSurface, point, "Cmd.Facility.RouteInfomationMove.Fabricate", trackerInfo);
            }
            else if (this.IsCellNumberText())
            {
                // Cell number text gets no move tracker, so this method returns null for it.
                ret = null;
            }
            else
            {
                ret = this.CreateBasicTracker(drawingSurface, point, "Cmd.Facility.RouteInfomationMove", trackerInfo);
            }
            // A null tracker from CreateBasicTracker is passed on to the caller, who must expect
            // null.
            if (ret == null)
            {
                return null;
            }
            // A move tracker shows a temporary border with the Move cursor, unlike the modify
            // trackers below, which use temporary tracker mode.
            ret.ClientColorNo = SystemColorNo.ODPoint;
            ret.CursorName = "Move";
            ret.Mode = TrackerMode.TemporaryBorder;
            return ret;
        }

        /// <summary>
        /// 文字列移動トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected virtual Tracker CreateModifyRouteInfomationTracker(IDrawingSurface drawingSurface, string name, Point BasePoint, Point point, Point displayPoint)
        {
            Tracker ret;
            // The info carries the point name plus BasePoint and point, while the tracker itself
            // is placed at displayPoint. The position drawn and the positions reported to the
            // command can therefore differ.
            string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, name, BasePoint, point);
            // Three command variants are chosen here: fabricate, cell number and default. Unlike
            // the move tracker, cell number text does get a tracker.
            if (this.IsFabricateText())
            {
                ret = this.CreateBasicTracker(drawingSurface, displayPoint, "Cmd.Facility.RouteInfomationModifyPoint.Fabricate", trackerInfo);
            }
            else if (this.IsCellNumberText())
            {
                ret = this.CreateBasicTracker(drawingSurface, displayPoint, "Cmd.Facility.RouteInfomationModifyPoint.CellNumber", trackerInfo);
            }
            else
            {
                ret = this.CreateBasicTracker(drawingSurface, displayPoint, "Cmd.Facility.RouteInfomationModifyPoint", trackerInfo);
            }
            if (ret == null)
            {
                return null;
            }
            ret.ClientColorNo = SystemColorNo.FPoint;
            ret.CursorName = "ModifyPoint";
            ret.Mode = TrackerMode.TemporaryTracker;
            return ret;
        }

        /// <summary>
        /// 引出線オフセット移動トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Tracker CreateLeadLineOffsetTracker(IDrawingSurface drawingSurface, Point trackerPoint, Point basePoint)
        {
            Tracker ret;
            // The info string holds the tracker point and the base point, so the command receives
            // both ends of the offset being moved.
            string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}", drawingSurface.LayoutID, drawingSurface.ViewportID, trackerPoint, basePoint);
            // The command chosen follows the same three-way text kind split as the modify tracker.
            if (this.IsFabricateText())
            {
                ret = this.CreateBasicTracker(drawingSurface, trackerPoint, "Cmd.Facility.RouteInfomationLeadLineOffsetMove.Fabricate", trackerInfo);
            }
            else if (this.IsCellNumberText())
            {
                ret = this.CreateBasicTracker(drawingSurface, trackerPoint, "Cmd.Facility.RouteInfomationLeadLineOffsetMove.CellNumber", trackerInfo);
            }
            else
            {
                ret = this.CreateBasicTracker(drawingSurface, trackerPoint, "Cmd.Facility.RouteInfomationLeadLineOffsetMove", trackerInfo);
            }
            if (ret == null)
            {
                return null;
            }
            ret.ClientColorNo = SystemColorNo.FPoint;
            ret.CursorName = "ModifyPoint";
            ret.Mode = TrackerMode.TemporaryTracker;
            return ret;
        }

        /// <summary>
        /// 引出線オフセット移動トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Tracker CreateSubStringOffsetMoveTracker(IDrawingSurface drawingSurface, Point[] trackerPoints, int subStringNumber)
        {
            Tracker ret;
            // The info always reads trackerPoints[0] to [2], so the array must hold at least three
            // points. subStringNumber is appended as text after them.
            string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}", drawingSurface.LayoutID, drawingSurface.ViewportID, trackerPoints[0], trackerPoints[1], trackerPoints[2],subStringNumber.ToString());
            // subStringNumber is 1-based and selects where the tracker sits. For example, 2 places
            // it at trackerPoints[1], and a value outside 1 to 3 indexes outside the three points.
            // The same command is used whatever the text kind.
            ret = this.CreateBasicTracker(drawingSurface, trackerPoints[(subStringNumber) - 1], "Cmd.Facility.RouteInfomationSubStringOffsetMove.CircuitNumber", trackerInfo);
            if (ret == null)
            {
                return null;
            }
            ret.ClientColorNo = SystemColorNo.FPoint;
            // The tracker is drawn as a polyline and carries a fixed tool tip.
            ret.Type = TrackerType.Polyline;
            ret.CursorName = "ModifyPoint";
            ret.Mode = TrackerMode.TemporaryTracker;
            ret.ToolTipText = "添字の位置を変更します。";
            return ret;
        }
        #endregion
        #region Trackers
        /// <summary>
        /// 引出線のトラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Trackers CreateLeadLinePolylineTrackers(IDrawingSurface drawingSurface)
        {
            Trackers ret = new Trackers();
            // Without a lead line, an empty collection is returned rather than null.
            if (this.HaveLine == false)
            {
                return ret;
            }

            // The working list is LinePoints, with an optional base point at the front and the
            // lead line start point appended at the end.
            PointArray points = this.LinePoints;
            // offset counts the extra point inserted at the front. It is subtracted from indexes
            // so that pass point names stay numbered from 1 over the line's own points.
            int offset = 0;
            if (this.Offset.IsEmpty() == false)
            {
                Point basePoint = this.GetBaseLinkEntityLeadLinePoint(drawingSurface);
                points.Insert(0, basePoint);
                offset = 1;
            }

            // Appending the lead line start point closes the polyline, so its last segment reaches
            // the text.
            Point endPoint = this.GetLeadLineStartPoint(drawingSurface);
            points.Add(endPoint);
            int start;
            // The loop starts at offset, so an inserted base point never gets a move grip.
            // Example: two line points with a non-empty Offset give [base, P0, P1, end] and offset
            // 1; start runs 1 and 2, producing segment trackers named PassCenterPoints(1) and (2)
            // and grips named PassPoints(1) and (2).
            for (start = offset; start < points.Count - 1; start++)
            {
                Point prevPt = points[start + 1];
                Point nextPt = points[start];
                Line line = new Line(nextPt, prevPt);
                Point center = line.Middle;
                Point position = line.Middle;
                // Each segment gets a modify-offset tracker at its midpoint, named by the 1-based
                // segment index after offset is removed.
                Tracker tracker = this.CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassCenterPoints(start + 1 - offset), position, center);
                if (tracker != null)
                {
                    tracker.Mode = TrackerMode.TemporaryBorder;
                    tracker.ClientColorNo = SystemColorNo.ODJudgement;
                    ret.Add(tracker);
                }
                Point pt = new Point();
                // If no previous pass point is available, the grip's own point is used as the
                // reference point of its tracker.
                if (this.TryGetPolylinePreviousPassPoint(start - offset, ref pt) == false)
                {
                    pt = points[start];
                }
                Point ptGripPoint = points[start];
                Tracker tracker2 = this.CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassPoints(start + 1 - offset), ptGripPoint, pt);
                if (tracker2 != null)
                {
                    tracker2.Mode = TrackerMode.TemporaryBorder;
                    tracker2.Type = TrackerType.Polyline;
                    ret.Add(tracker2);
                }
            }
            // This loop covers every segment, including the one from the inserted base point. Each
            // segment gets a permanent add-point tracker at its midpoint.
            for (int i = 0; i < points.Count - 1; ++i)
            {
                Point next = points[i + 1];
                Point present = points[i];
                Line line = new Line(present, next);
                Point center = line.Middle;
                // The add-point names use i + 1 without subtracting offset. In the four-point
                // example above they run PassCenterPoints(1) to (3).
                Tracker tracker3 = this.CreateAddPointTracker(drawingSurface, PrmName.get_PassCenterPoints(i + 1), center, points[i]);
                if (tracker3 != null)
                {
                    tracker3.Mode = TrackerMode.PermanentTracker;
                    ret.Add(tracker3);
                }
                // Delete trackers skip the inserted base point. In the example, i = 1 and 2 give
                // PassPoints(1) and (2), and the appended end point never gets one because the
                // loop stops before the last index.
                if (i >= offset)
                {
                    Tracker tracker4 = this.CreateDeletePointTracker(drawingSurface, PrmName.get_PassPoints(-offset + (i + 1)), points[i], points[i]);
                    if (tracker4 != null)
                    {
                        tracker4.Mode = TrackerMode.PermanentTracker;
                        ret.Add(tracker4);
                    }
                }
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 文字列オフセット移動トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        protected Trackers CreateTextLineCenterTrackers(IDrawingSurface drawingSurface)
        {
            Trackers ret = new Trackers();

            Int32Collection lineWithValue = new Int32Collection();
            Int32Collection lineEmpty = new Int32Collection();
            // CRLF is normalised to LF before splitting, so both line-break styles yield the same
            // line list.
            string[] lines = StringFormat.Replace("\r\n", "\n").Split(new[] { '\n' });
            for (int intLine = 0; intLine < lines.Length; ++intLine)
            {
                // Lines holding only whitespace count as empty and are recorded apart from lines
                // with text.
                if (lines[intLine].Trim().Length == 0)
                {
                    lineEmpty.Add(intLine);
                }
                else
                {
                    lineWithValue.Add(intLine);
                }
            }
            // Split always returns at least one element, so single-line text ends here with an
            // empty collection.
            if (lines.Length <= 1)
            {
                GC.KeepAlive(this);
                return ret;
            }

            Tracker tracker;
            Tracker tracker2;
            // Center index i is matched against the line indexes recorded above, so each center is
            // assumed to line up with the line of the same index.
            PointArray lineCenter = this.GetLineCenterPoints(drawingSurface);
            for (int i = 0; i < lineCenter.Count; ++i)
            {
                Point points = lineCenter[i];
                // The label numbers lines from 1, and the info string identifies the entity by ID
                // together with that label.
                string label = string.Format("{0}({1})", "ReplacementTextPoint", i + 1);
                string trackerInfo = string.Format("TrackerInfo|{0}|{1}", this.ID, label);

                // A move tracker appears only when at least two lines have text and this line is
                // one of them. A lone text line therefore cannot be moved apart from the rest.
                if (lineWithValue.Count >= 2 && lineWithValue.Contains(i))
                {
                    tracker = this.CreateBasicTracker(drawingSurface, points, "Cmd.Facility.RouteInfomationModifyPieceMove", trackerInfo);
                    if (tracker != null)
                    {
                        tracker.ClientColorNo = SystemColorNo.FPoint;
                        tracker.Type = TrackerType.Polyline;
                        tracker.CursorName = "ModifyPoint";
                        tracker.Mode = TrackerMode.TemporaryBorder;
                        // The tool tip obtained from CreateBasicTracker is used as a format, and
                        // the 1-based line number fills its placeholder.
                        tracker.ToolTipText = string.Format(tracker.ToolTipText, i + 1);
                        ret.Add(tracker);
                    }
                }
                if ((lineWithValue.Count >= 2 && lineWithValue.Contains(i)) ||
                    lineEmpty.Contains(i))
                {
                    tracker2 = this.CreateBasicTracker(drawingSurface, points, "Cmd.Facility.RouteInfomationModifyPieceDelete", trackerInfo);
                    if (tracker2 != null)
                    {
                        tracker2.ClientColorNo = SystemColorNo.DXFillinDoubtHatch;
                        tracker2.CursorName = "DeletePoint";
                        tracker2.Mode = TrackerMode.PermanentTracker;
                        ret.Add(tracker2);
                    }
                }
            }
            GC.KeepAlive(this);
            return ret;
        }
        #endregion
        #region ICreatePrimitiveList
        /// <summary>プリミティブリスト作成</summary>
        protected PrimitiveList GetPrimitiveList(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
        {
            PrimitiveList ret = null;
            // The list is always created, so callers get an empty list rather than null when
            // nothing is drawn.
            ret = new PrimitiveList();
            // A non-tentative entity always draws. A tentative one is skipped when the mode is
            // FlashPlanOfAddTemporaryINSITEP or the surface is OrthographicDetail.
            if (this.Tentative == false ||
               (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.FlashPlanOfAddTemporaryINSITEP &&
                    drawingSurface.Type != DrawingSurfaceType.OrthographicDetail))
            {
                // A nonzero LinkID takes the link-based path and ignores any lead line entity IDs.
                if (this.LinkID != 0)
                {
                    this.CreateDrawEntityLink(ref ret, drawingSurface, createSettings);
                }
                else
                {
                    // Without a link, drawing needs at least one lead line entity ID; a null or
                    // empty list leaves the result empty.
                    List<uint> leadLines = this.leadLineEntIDs;
                    if (leadLines != null && leadLines.Count > 0)
                    {
                        this.CreateDrawEntityWithLeadLine(ref ret, drawingSurface);
                    }
                }
            }
            return ret;
        }
        public virtual PrimitiveList GetPrimitiveList(IDrawingSurface drawingSurface)
        {
            // The public overload passes null create settings to the protected builder.
            return this.GetPrimitiveList(drawingSurface, null);
        }
        #endregion
    }
}
