/*
 * Represents one parts item and answers questions about it. It loads the item's property values,
 * parametric values, connection-port lists and drawing shapes from its folder's sheet file on
 * first use. Property lookups search the item's own values first and fall back to the parent
 * folder's. Collection getters test their field, take lock(this), and call LoadItemInfo or
 * LoadItemParts. The save methods write the fields directly, so anything never loaded is written
 * as an empty collection unless SetCacheData ran first. Drawing requests go through GetViewMask,
 * which picks a view face from the placement's orientation, and then through GetPrimitives with
 * the placement info.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Calc = ValleLia.Math.Calc;
namespace ValleLia.Databases
{
    using Primitives = ValleLia.Primitives.Primitives;

    #region パーツ項目

    /// <summary>
    /// パーツ項目のクラスを提供します。
    /// </summary>
    [Serializable()]
    public partial class PartsItem : PartsItemBase
    {
        /// <summary>
        /// プロパティ値一覧の格納領域を参照します。
        /// </summary>
        private PartsDatas propertyDatas = null;
        /// <summary>
        /// パラメトリック値一覧の格納領域を参照します。
        /// </summary>
        private PartsDatas parametricValues = null;
        /// <summary>
        /// 連結項目一覧の格納領域を参照します。
        /// </summary>
        private PartsChainedItems chainedItems = null;
        /// <summary>
        /// 単線連結項目一覧の格納領域を参照します。
        /// </summary>
        private SinglePartsChainedItems singleChainedItems = null;
        /// <summary>
        /// パーツ一覧の格納領域を参照します。
        /// </summary>
        private Dictionary<string, Part> parts = null;

        /// <summary>
        /// パーツコードを参照します。
        /// </summary>
        private string partsCode = null;
        /// <summary>
        /// Stem用分類コードを参照します。
        /// </summary>
        private string stemCategoryCode = null;

        /// <summary>
        /// 親パーツフォルダの参照を参照します。
        /// </summary>
        public PartsFolder ParentFolder;

        /// <summary>
        /// パーツシステムIDを参照します。
        /// </summary>
        public PartsID PartsID
        {
            // Builds a fresh PartsID on every read from SheetID, FolderID and ItemID. The sheet
            // and folder parts fall back to empty strings when the item has no folder or sheet. A
            // detached item, such as a fresh Clone, therefore yields an ID with empty sheet and
            // folder parts.
            get
            {
                string itemID = this.ItemID;

                return new PartsID(this.SheetID, this.FolderID, itemID);
            }
        }
        /// <summary>
        /// 親パーツシートのパーツシートＩＤを参照します。
        /// </summary>
        public string SheetID
        {
            // Walks item, folder, sheet through ParentSheet. An empty string, not null, comes back
            // when any link is missing, so callers always get a non-null string.
            get
            {
                if (this.ParentSheet != null)
                {
                    return this.ParentSheet.SheetID;
                }
                return "";
            }
        }
        /// <summary>
        /// 親パーツシートのシートリビジョンＩＤを参照します。
        /// </summary>
        public string SheetRevisionID
        {
            // Same fallback rule as SheetID: empty string when there is no parent sheet.
            get
            {
                return (this.ParentSheet != null) ? this.ParentSheet.SheetRevisionID : "";
            }
        }
        /// <summary>
        /// 親パーツシートのシート更新日を参照します。
        /// </summary>
        public string SheetUpdateDate
        {
            // Same fallback rule as SheetID: empty string when there is no parent sheet.
            get
            {
                return (this.ParentSheet != null) ? this.ParentSheet.SheetUpdateDate : "";
            }
        }
        /// <summary>
        /// パーツフォルダのフォルダＩＤを参照します。
        /// </summary>
        public string FolderID
        {
            get
            {
                // Copies the public ParentFolder field into a local once, so the null test and the
                // read use the same reference even if the field is reassigned in between.
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null)
                {
                    return parentFolder.FolderID;
                }
                return "";
            }
        }
        /// <summary>
        /// パーツ項目のフルＩＤを参照します。
        /// </summary>
        public string FullID
        {
            get
            {
                // Each read rebuilds the PartsID and asks it for the full form. GC.KeepAlive(this)
                // keeps the instance reachable until the string has been produced; the same call
                // follows the last use of this throughout the class.
                string s = this.PartsID.FullID;

                GC.KeepAlive(this);

                return s;
            }
        }
        /// <summary>
        /// パーツ項目が所属するパーツフォルダのフルＩＤを参照します。
        /// </summary>
        public string FolderFullID
        {
            get
            {
                // Folder part of the same freshly built PartsID. The folder portion is empty when
                // the item has no folder.
                string s = this.PartsID.FolderFullID;

                GC.KeepAlive(this);

                return s;
            }
        }
        /// <summary>
        /// バージョン情報が省略されているパーツ項目のフルＩＤを参照します。
        /// </summary>
        public string FullIDWithoutGUID
        {
            get
            {
                // Form of the freshly built PartsID that leaves out the version part, as the
                // summary describes.
                string s = this.PartsID.FullIDWithoutGUID;

                GC.KeepAlive(this);

                return s;
            }
        }
        /// <summary>
        /// パーツ項目の項目名のキー(型番等)を参照します。
        /// </summary>
        public string ItemNameKey
        {
            get
            {
                // Uses the folder's key only when it is non-empty. A null folder, a null key and
                // an empty key all give the fixed default "型番".
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null && !string.IsNullOrEmpty(parentFolder.ItemNameKey))
                {
                    GC.KeepAlive(this);

                    return (this.ParentFolder.ItemNameKey);
                }
                return ("型番");
            }
        }
        /// <summary>
        /// プロパティ値一覧の格納領域を参照します。
        /// </summary>
        public PartsDatas PropertyDatasReferrer
        {
            get
            {
                // Double-checked lazy load: the unlocked test skips locking once loaded, and the
                // second test inside lock(this) stops two threads from both reading the file.
                // LoadItemInfo fills all four info collections (property, parametric, chained,
                // single-chained) in one pass, so the first access to any of them loads the others
                // too. When no reader is found it stores empty collections, so the load is not
                // retried.
                if (this.propertyDatas == null)
                {
                    lock (this)
                    {
                        if (this.propertyDatas == null)
                        {
                            this.LoadItemInfo(null);
                        }
                    }
                }

                return this.propertyDatas;
            }
        }
        /// <summary>
        /// パラメトリック値一覧の格納領域を参照します。
        /// </summary>
        public PartsDatas ParametricValues
        {
            get
            {
                // Shares the LoadItemInfo path with PropertyDatasReferrer. After the first load
                // from either getter this field is already set, and no lock is taken.
                if (this.parametricValues == null)
                {
                    lock (this)
                    {
                        if (this.parametricValues == null)
                        {
                            this.LoadItemInfo(null);
                        }
                    }
                }

                return this.parametricValues;
            }
        }
        /// <summary>
        /// パーツ一覧の格納領域を参照します。
        /// </summary>
        public Dictionary<string, Part> Parts
        {
            get
            {
                // Shapes live in a separate ".Parts" section and load through LoadItemParts, not
                // LoadItemInfo, so reading properties never pulls in shape data. If LoadItemParts
                // returns early because debug_isAllPartsLoad is true, the field stays null. Unless
                // the redirect below applies, the getter then returns null.
                if (this.parts == null)
                {
                    lock (this)
                    {
                        if (this.parts == null)
                        {
                            this.LoadItemParts(null);
                        }
                    }
                }

                /** パラメトリック図形を持つ図形は基本図形を表示するように修正 **/
                if (this.IsParametricReferrer)
                {
                    // For an item built from a parametric template, the folder's "基本図形" parametric
                    // value names the item whose shapes stand in for this one. The dictionary
                    // returned is that other item's own instance, not a copy, so changes made
                    // through it affect the base item. When the named item isn't found, the getter
                    // falls through and returns this item's own shapes.
                    string keyName = "基本図形";
                    string keyValue = this.ParentFolder.ParametricDatas.GetValue(keyName);
                    PartsItem partsItem = this.ParentFolder.GetPartsItem(keyValue);
                    if (partsItem != null)
                    {
                        Dictionary<string, Part> returnParts = partsItem.Parts;

                        GC.KeepAlive(this);

                        return (returnParts);
                    }
                }

                GC.KeepAlive(this);

                return (this.parts);
            }
            // Assigns the field directly, without the lock. Assigning null makes the next read
            // load from the file again, because the getter treats null as not loaded.
            set { this.parts = value; }
        }
        /// <summary>
        /// 連結項目一覧の格納領域を参照します。
        /// </summary>
        public PartsChainedItems ChainedItems
        {
            get
            {
                // Loaded by the same LoadItemInfo call as the property values. Both the read path
                // and the no-reader path store an instance, so after a load this field is set.
                if (this.chainedItems == null)
                {
                    lock (this)
                    {
                        if (this.chainedItems == null)
                        {
                            this.LoadItemInfo(null);
                        }
                    }
                }

                return this.chainedItems;
            }
        }
        /// <summary>
        /// 指定した連結項目を取得します。
        /// </summary>
        /// <param name="no">連結項目Ｎｏ。</param>
        [System.Runtime.CompilerServices.IndexerName("ChainedItem")]
        public PartsChainedItem this[int no]
        {
            get
            {
                // Searches by each entry's No value, not by position. With items numbered 1, 2 and
                // 4, this[4] returns the third entry and this[3] returns null. A match comes back
                // as a Clone, so editing the result doesn't change the stored list; an empty list
                // also gives null.
                PartsChainedItems chainedItems = this.ChainedItems;
                if (chainedItems == null)
                {
                    return null;
                }

                int i = 0;
                // The Count test guards the do/while, so an empty list never reaches
                // chainedItems[0].
                if (0 < chainedItems.Count)
                {
                    do
                    {
                        if (chainedItems[i].No != no)
                        {
                            i++;

                            continue;
                        }

                        PartsChainedItem partsChainedItem = chainedItems[i].Clone();

                        GC.KeepAlive(this);

                        return (partsChainedItem);
                    } while (i < chainedItems.Count);
                }

                GC.KeepAlive(this);

                return null;
            }
        }
        /// <summary>
        /// 単線連結項目一覧の格納領域を参照します。
        /// </summary>
        public SinglePartsChainedItems SingleChainedItems
        {
            get
            {
                // Unlike the other info getters, this one never returns null. If loading leaves
                // the field unset, an empty SinglePartsChainedItems is stored and returned, so
                // Copy and SetCacheData can read it directly.
                if (this.singleChainedItems == null)
                {
                    lock (this)
                    {
                        if (this.singleChainedItems == null)
                        {
                            this.LoadItemInfo(null);
                        }
                    }
                }

                if (this.singleChainedItems == null)
                {
                    this.singleChainedItems = new SinglePartsChainedItems();
                }

                return this.singleChainedItems;
            }
        }
        /// <summary>
        /// パーツ項目が読み取り専用かのフラグを参照します。
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                // Read-only, parametric and rotate-point status are folder-level settings. An item
                // without a folder reports false for each of them.
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null)
                {
                    bool b = parentFolder.ReadOnly;

                    GC.KeepAlive(this);

                    return b;
                }
                GC.KeepAlive(this);

                return false;
            }
        }
        /// <summary>
        /// パーツ項目がパラメトリック(指定ひな型)かのフラグを参照します。
        /// </summary>
        public bool IsParametric
        {
            get
            {
                // Delegates to the folder's flag; with no folder the item is not parametric.
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null)
                {
                    bool b = parentFolder.IsParametric;
                    GC.KeepAlive(this);

                    return b;
                }
                GC.KeepAlive(this);

                return false;
            }
        }
        /// <summary>
        /// パラメトリック項目を元に現在の項目が作成されたかのフラグを参照します。
        /// </summary>
        public bool IsParametricReferrer
        {
            get
            {
                // Compares this item's ID with the folder's "基本図形" parametric value. With base
                // value "A001" and ItemID "A002" the result is true. ItemID "A001", an empty
                // value, or the marker "NONE" all give false, because itemID then keeps this
                // item's own ID. Non-parametric folders return false before the folder's
                // parametric data is read.
                if (!this.IsParametric)
                {
                    return false;
                }

                string value = "基本図形";
                string parametricPartsID = this.ParentFolder.ParametricDatas.GetValue(value);
                string itemID = this.ItemID;
                if (!string.IsNullOrEmpty(parametricPartsID)
                    && parametricPartsID != "NONE")
                {
                    itemID = parametricPartsID;
                }

                bool b = (itemID != this.ItemID);

                GC.KeepAlive(this);

                return b;
            }
        }
        /// <summary>
        /// パーツを回転させる前に回転基準点を描画する項目かのフラグを参照します。
        /// </summary>
        public bool IsPartsRotate
        {
            get
            {
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null)
                {
                    bool b = parentFolder.IsPartsRotate;

                    GC.KeepAlive(this);

                    return b;
                }
                GC.KeepAlive(this);

                return false;
            }
        }
        /// <summary>
        /// 記号が存在するかの項目を参照します。
        /// </summary>
        public bool IsSingleExist
        {
            get
            {
                /** 記号にテキストが設定されている場合は記号作成を許可する！ **/
                {
                    // Checks run in order and the first hit wins. First a non-empty "記号" value,
                    // then a "記号登録済み" value of exactly "TRUE" (a case-sensitive match, unlike
                    // GetBooleanPropertyValue). Last, for plane-view single-mode items only, a
                    // view-mask check on the combined Top, Bottom and Other flags.
                    string singleString = "";
                    if (!this.TryGetPropertyValue("記号", ref singleString))
                    {
                        singleString = "";
                    }

                    if (!string.IsNullOrEmpty(singleString))
                    {
                        GC.KeepAlive(this);

                        return true;
                    }
                }

                /** 記号登録済みフラグが存在する場合は記号作成を許可する！ **/
                {
                    string registeredValue = "";
                    if (!this.TryGetPropertyValue("記号登録済み", ref registeredValue))
                    {
                        registeredValue = "";
                    }

                    if (registeredValue == "TRUE")
                    {
                        GC.KeepAlive(this);

                        return true;
                    }
                }

                // Items not drawn in plane view in single mode stop here with false, so the shape
                // check below applies only to plane-view items.
                if (this.IsPlaneViewInSingle == false)
                {
                    return false;
                }

                /** 単線モードで平面視作図項目が記号画面項目で無い場合、記号作成を許可する！ **/
                {
                    if (this.IsExistsPrimitiveByViewMask(
                        Part.ViewMaskFlags.Top
                        | Part.ViewMaskFlags.Bottom
                        | Part.ViewMaskFlags.Other))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 設備機器分類の項目かのフラグを参照します。
        /// </summary>
        public bool IsMachineCategory
        {
            get
            {
                // Only three folder class names count: "Machine", "BoltHole" and "UserPart". Any
                // other class name, or no folder, gives false. EnableSubscript builds on this
                // test.
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder == null)
                {
                    return false;
                }

                if (parentFolder.ClassName != "Machine"
                    && parentFolder.ClassName != "BoltHole"
                    && parentFolder.ClassName != "UserPart")
                {
                    return false;
                }

                GC.KeepAlive(this);

                return true;
            }
        }
        /// <summary>
        /// 親パーツシートの参照を参照します。
        /// </summary>
        public PartsSheet ParentSheet
        {
            get
            {
                // Reaches the sheet through the folder; an item without a folder has no sheet.
                PartsFolder parentFolder = this.ParentFolder;
                if (parentFolder != null)
                {
                    return parentFolder.ParentSheet;
                }

                return null;
            }
        }
        /// <summary>
        /// 親パーツシートの参照を参照します。
        /// </summary>
        public PartsSheets ParentSheets
        {
            get
            {
                // One more step up, from the sheet to its sheet collection; null when either link
                // is missing.
                if (this.ParentSheet != null)
                {
                    return this.ParentSheet.ParentSheets;
                }

                return null;
            }
        }
        /// <summary>
        /// パーツコードを参照および設定します。
        /// </summary>
        public string PartsCode
        {
            // Stored as given. ReadItemInfo and WriteItemInfo read and write it under "PartsCode",
            // and Copy copies it.
            get { return this.partsCode; }
            set { this.partsCode = value; }
        }
        /// <summary>
        /// Stem用分類コードを参照および設定します。
        /// </summary>
        public string StemCategoryCode
        {
            // Stored under "StemCategoryCode" in the item info section. GetPartsStemCode looks it
            // up in StemTable before falling back to entity defaults.
            get { return this.stemCategoryCode; }
            set { this.stemCategoryCode = value; }
        }
        /// <summary>
        /// 単線記号の表示方法を表すフラグを参照および設定します。
        /// </summary>
        public bool SinglePaperMode
        {
            get
            {
                // Plane-view items in single mode always report false. Otherwise the stored "記号縮尺"
                // value decides, through SinglePaperModeImp.
                if (this.IsPlaneViewInSingle)
                {
                    return (false);
                }

                return (this.SinglePaperModeImp);
            }
            set
            {
                // Writes "用紙" for true and "実寸" for false into the item's own property values as
                // SystemOnly. Reads go through TryGetPropertyValue, which checks the item first,
                // so this value takes precedence over a folder-level one.
                PartsDatas pds = this.PropertyDatasReferrer;
                string propertyValue = value ? "用紙" : "実寸";
                pds.SetData("記号縮尺", propertyValue, "", PartsDataTypes.SystemOnly);

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 単線記号の表示方法を表すフラグを参照および設定します。
        /// </summary>
        public bool SinglePaperModeImp
        {
            get
            {
                // Anything other than exactly "実寸" counts as paper mode, including a missing or
                // empty value. No value gives true, "実寸" gives false, and "用紙" gives true.
                string propertyValue = "";
                if (!this.TryGetPropertyValue("記号縮尺", ref propertyValue))
                {
                    propertyValue = "";
                }

                GC.KeepAlive(this);

                return (propertyValue != "実寸" ? true : false);
            }
        }
        /// <summary>
        /// 単線記号の基本縮尺を参照および設定します。
        /// </summary>
        public double SingleBaseScale
        {
            get
            {
                // A converted value of exactly 0.0 is replaced by 1.0, so the base scale never
                // comes back as zero. A stored "0" gives 1.0, and "0.5" gives 0.5.
                string propertyValue = "";
                if (!this.TryGetPropertyValue("SingleBaseScale", ref propertyValue))
                {
                    propertyValue = "";
                }

                double sbs = Math.StringConvert.ToDouble(propertyValue);
                if (sbs == 0.0)
                {
                    GC.KeepAlive(this);

                    return (1.0);
                }

                return (sbs);
            }
            set
            {
                // Stored as text under "SingleBaseScale" in the item's own values. Storing 0 reads
                // back as 1.0 through the getter.
                PartsDatas pds = this.PropertyDatasReferrer;
                string propertyName = "SingleBaseScale";
                double sbs = value;
                string propertyValue = sbs.ToString();
                pds.SetData(propertyName, propertyValue, "", PartsDataTypes.SystemOnly);

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 単線時に回転しない項目フラグ
        /// </summary>
        public bool NotRotate
        {
            get
            {
                // True whenever "記号非回転基準点" has any non-empty value. NotRotatePoint shares that
                // key, so assigning NotRotatePoint turns this flag on whenever the point's text
                // form is non-empty.
                string propertyValue = "";
                if (!this.TryGetPropertyValue("記号非回転基準点", ref propertyValue))
                {
                    propertyValue = "";
                }

                bool nr = !string.IsNullOrEmpty(propertyValue);

                GC.KeepAlive(this);

                return (nr);
            }
        }
        /// <summary>
        /// 単線用非回転時の基準点
        /// </summary>
        public Point NotRotatePoint
        {
            get
            {
                // Parses the same "記号非回転基準点" text with Point.Parse. A missing key is passed to
                // Point.Parse as an empty string.
                string propertyValue = "";
                if (!this.TryGetPropertyValue("記号非回転基準点", ref propertyValue))
                {
                    propertyValue = "";
                }

                Point np = Point.Parse(propertyValue);

                GC.KeepAlive(this);

                return (np);
            }
            set
            {
                // The stored text is Point.ToString's output, kept as a SystemOnly item-level
                // value that shadows any folder value under the same key.
                PartsDatas pds = this.PropertyDatasReferrer;
                string propertyValue = value.ToString();
                pds.SetData("記号非回転基準点", propertyValue, "", PartsDataTypes.SystemOnly);

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 単線用非回転時の基準マトリクス
        /// </summary>
        public Matrix NotRotateMatrix
        {
            get
            {
                // Same pattern as NotRotatePoint, with the "記号非回転基準マトリクス" key parsed by
                // Matrix.Parse. A missing key is passed to the parser as an empty string.
                string propertyValue = "";
                if (!this.TryGetPropertyValue("記号非回転基準マトリクス", ref propertyValue))
                {
                    propertyValue = "";
                }

                Matrix nm = Matrix.Parse(propertyValue);

                GC.KeepAlive(this);

                return nm;
            }
            set
            {
                PartsDatas pds = this.PropertyDatasReferrer;
                string propertyValue = value.ToString();
                pds.SetData(
                    "記号非回転基準マトリクス",
                    propertyValue,
                    "",
                    PartsDataTypes.SystemOnly);

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 機器項目が平面視図のみで作図される機器項目かを参照します。
        /// </summary>
        public bool IsPlaneViewInOther
        {
            get
            {
                // Two checks on the item's content override the "IsPlaneViewInOther" property: any
                // shape under the Other view mask, or any chained item, makes the answer false.
                // Only when neither exists does the property decide, defaulting to false.
                if (this.IsExistsPrimitiveByViewMask(Part.ViewMaskFlags.Other))
                {
                    return (false);
                }
                if (this.ChainedItems != null && this.ChainedItems.Count != 0)
                {
                    return false;
                }
                return this.GetBooleanPropertyValue("IsPlaneViewInOther", false);
            }
        }
        /// <summary>
        /// 機器項目が単線時に平面視図のみで作図される機器項目かを参照します。
        /// </summary>
        public bool IsPlaneViewInSingle
        {
            get
            {
                // A registered symbol turns plane-view drawing off; that means "記号登録済み" parses as
                // true in any letter case bool.TryParse accepts. Otherwise "IsPlaneViewInSingle"
                // decides, defaulting to false when missing or unparsable.
                if (this.GetBooleanPropertyValue("記号登録済み", false))
                {
                    return false;
                }
                return this.GetBooleanPropertyValue("IsPlaneViewInSingle", false);
            }
        }
        /// <summary>
        /// Returns ItemName as the text form of the item; a null ItemName gives null.
        /// </summary>
        public override string ToString()
        {

            return (ItemName);
        }
        /// <summary>
        /// パーツ項目のインスタンスを複製します。
        /// </summary>
        public PartsItem Clone()
        {
            // The new item gets copies of the data but no ParentFolder. Until ParentFolder is set,
            // folder-derived members on the clone behave as for a detached item: SheetID,
            // FolderID, ReadOnly, and the folder fallback in property lookups.
            PartsItem part = new PartsItem();
            part.Copy(this);

            return part;
        }
        /// <summary>
        /// 基準になるパーツ項目から、自分へパーツ項目を複製します。
        /// </summary>
        /// <param name="base">基準になるパーツ項目。</param>
        public void Copy(PartsItem @base)
        {
            // Reading each collection through @base's getters makes @base load anything still
            // unloaded before copying. Values go into fresh PartsDatas, chained lists are cloned,
            // and each Part is cloned per key, so the two items share none of these containers.
            // Because @base.Parts follows the "基本図形" redirect, a referrer's copy receives the base
            // item's shapes as its own.
            this.ItemID = @base.ItemID;
            this.ItemName = @base.ItemName;
            this.partsCode = @base.partsCode;
            this.stemCategoryCode = @base.stemCategoryCode;

            // Each field is nulled before its guarded copy. A source collection that comes back
            // null therefore leaves this item's field null, which the getters later treat as not
            // loaded.
            this.propertyDatas = null;
            if (@base.PropertyDatasReferrer != null)
            {
                this.propertyDatas = new PartsDatas();
                this.propertyDatas.SetDatas(@base.PropertyDatasReferrer);
            }
            this.parametricValues = null;
            if (@base.ParametricValues != null)
            {
                this.parametricValues = new PartsDatas();
                this.parametricValues.SetDatas(@base.ParametricValues);
            }
            this.chainedItems = null;
            if (@base.ChainedItems != null)
            {
                //	パーツ連結情報を格納するメモリ領域を確保します。

                chainedItems = @base.ChainedItems.Clone();
            }
            this.singleChainedItems = null;
            if (@base.SingleChainedItems != null)
            {
                this.singleChainedItems = @base.SingleChainedItems.Clone();
            }
            this.parts = null;
            if (@base.Parts != null)
            {
                this.parts = new Dictionary<string, Part>();
                // Keys are copied unchanged and each Part is cloned, so later edits to either
                // item's shapes stay separate.
                foreach (string key in @base.Parts.Keys)
                {
                    this.parts[key] = @base.Parts[key].Clone();
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 保存時に読んでる図形を保存するように LoadItemを読む前に呼ぶ必要がある。
        /// </summary>
        public void SetCacheData()
        {
            // Reading each Count goes through the lazy getters, so property, parametric, chained
            // and single-chained data and the shapes are all loaded. SaveFileItem and
            // SaveCacheItem write the fields directly. Without this call, an item never accessed
            // would be written with empty collections in place of its file data.
            int propertyDatasCount = this.PropertyDatasReferrer.Count;
            int parametricValuesCount = this.ParametricValues.Count;
            int chainedItemsCount = this.ChainedItems.Count;
            int singleChainedItemsCount = this.SingleChainedItems.Count;
            int partsCount = this.Parts.Count;
            GC.KeepAlive(this);
        }
        #region 問題ないユーザーパーツかのフラグを参照します。
        /// <summary>
        /// 問題ないユーザーパーツかのフラグを参照します。
        /// </summary>
        /// <returns>true:ユーザーパーツ、false:システムパーツ。</returns>
        public bool IsUserParts()
        {
            // Delegates to the folder. Without a folder the item counts as a system part (false).
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.IsUserParts();

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return false;
        }
        #endregion
        #region 問題ない単線用ユーザー記号かのフラグを参照します。
        /// <summary>
        /// 問題ない単線用ユーザー記号かのフラグを参照します。
        /// </summary>
        /// <returns>true:ユーザー記号、false:システム記号。</returns>
        public bool IsUserDesignSymbol()
        {
            // Delegates to the folder; false without a folder.
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.IsUserDesignSymbol();

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return false;
        }
        #endregion
        #region 問題ない単線用記号クラスかのフラグを参照します。
        /// <summary>
        /// 問題ない単線用記号クラスかのフラグを参照します。
        /// </summary>
        /// <returns>true:記号クラス、false:記号クラスでない。</returns>
        public bool IsDesignSymbolClass()
        {
            // Delegates to the folder; false without a folder.
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.IsDesignSymbolClass();

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return false;
        }
        #endregion
        #region 問題ない記号項目かのフラグを参照します。
        /// <summary>
        /// 問題ない記号項目かのフラグを参照します。
        /// </summary>
        /// <returns>true:問題ない記号項目。</returns>
        public bool IsNeedRevision()
        {
            // True when the folder reports either user parts or user design symbols. IsUserParts
            // is evaluated first and short-circuits the second call.
            return ((this.IsUserParts() || this.IsUserDesignSymbol()) ? true : false);
        }
        #endregion

        #region 指定した項目の値を取得します。
        /// <summary>
        /// 指定した項目の値を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="value">項目値を格納する変数。</param>
        public bool TryGetPropertyValue(string key, ref string value)
        {
            // Item-level values shadow folder-level ones: the item's own values are searched
            // first, and the folder is asked only on a miss. With folder "型番"="X" and item
            // "型番"="Y" the result is "Y"; without an item entry it is "X". Callers in this class
            // reset value to "" on false rather than relying on what a miss leaves in it.
            if (this.PropertyDatasReferrer.TryGetValue(key, ref value))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.TryGetPropertyValue(key, ref value);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        /// <summary>
        /// 指定した項目の値を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="defaultValue">項目値が存在しない場合の項目値。</param>
        public string GetPropertyValue(string key, string defaultValue)
        {
            // An existing but empty value is treated like a missing one: both return defaultValue.
            // So "" can't be read back through this overload unless defaultValue is "".
            string value = "";
            if (!this.TryGetPropertyValue(key, ref value))
            {
                value = "";
            }

            string obj = value;
            if (string.IsNullOrEmpty(value))
            {
                obj = defaultValue;
            }

            GC.KeepAlive(this);

            return obj;
        }
        /// <summary>
        /// 指定した項目の値を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        public string GetPropertyValue(string key)
        {
            // Returns the found value unchanged, which may be empty, or "" when neither the item
            // nor the folder has the key.
            string value = "";
            if (this.TryGetPropertyValue(key, ref value))
            {
                return value;
            }

            return "";
        }
        /// <summary>
        /// 指定した項目の値を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="defaultValue">項目値が存在しない場合の項目値。</param>
        public bool GetBooleanPropertyValue(string key, bool defaultValue)
        {
            // Falls back to defaultValue for a missing key, an empty value, or text bool.TryParse
            // rejects. bool.TryParse ignores letter case and surrounding white space, so "TRUE",
            // "true" and " True " all give true. "1" or "yes" give defaultValue.
            string value = null;
            if (!this.TryGetPropertyValue(key, ref value))
            {
                return defaultValue;
            }
            else if (string.IsNullOrEmpty(value))
            {
                GC.KeepAlive(this);

                return defaultValue;
            }

            bool b = false;
            if (!bool.TryParse(value, out b))
            {
                GC.KeepAlive(this);

                return defaultValue;
            }

            return b;
        }
        #endregion
        #region 指定した項目の型を取得します。
        /// <summary>
        /// 指定した項目の型を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="type">項目の型を格納する変数。</param>
        public bool TryGetPropertyType(string key, ref PartsDataTypes type)
        {
            // Same item-first, folder-second order as TryGetPropertyValue, applied to the data
            // type recorded for the key.
            if (this.PropertyDatasReferrer.TryGetType(key, ref type))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.TryGetPropertyType(key, ref type);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        /// <summary>
        /// 指定した項目の型を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        public PartsDataTypes GetPropertyType(string key)
        {
            // A missing key returns None, so a caller can't tell it apart from a key whose stored
            // type is None.
            PartsDataTypes value = PartsDataTypes.None;

            return this.TryGetPropertyType(key, ref value) ? value : PartsDataTypes.None;
        }
        #endregion
        #region 指定した項目の単位を取得します。
        /// <summary>
        /// 指定した項目の単位を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="unit">項目の単位を格納する変数。</param>
        public bool TryGetPropertyUnit(string key, ref string unit)
        {
            // Same item-first, folder-second order as TryGetPropertyValue, applied to the unit
            // text.
            if (this.PropertyDatasReferrer.TryGetUnit(key, ref unit))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.TryGetPropertyUnit(key, ref unit);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        /// <summary>
        /// 指定した項目の単位を取得します。
        /// </summary>
        /// <param name="unit">項目キー(名)。</param>
        public string GetPropertyUnit(string unit)
        {
            // The parameter named unit is the property key being looked up; "" comes back when no
            // unit is found at either level.
            string value = "";
            if (this.TryGetPropertyUnit(unit, ref value))
            {
                return value;
            }

            return "";
        }
        #endregion
        #region 指定した項目のStem情報コードを取得します。
        /// <summary>
        /// 指定した項目のStem情報コードを取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="code">項目のStem情報コードを格納する変数。</param>
        public bool TryGetPropertyStemInfoCode(string key, ref string code)
        {
            // Same item-first, folder-second order as TryGetPropertyValue, applied to the Stem
            // info code.
            if (this.PropertyDatasReferrer.TryGetStemInfoCode(key, ref code))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.TryGetPropertyStemInfoCode(key, ref code);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        /// <summary>
        /// 指定した項目のStem情報コードを取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        public string GetPropertyStemInfoCode(string key)
        {
            string value = "";
            if (this.TryGetPropertyStemInfoCode(key, ref value))
            {
                return value;
            }

            return "";
        }
        ///<summary>
        /// 指定したStem情報コードが設定されている項目キー(名)一覧を返します。
        /// </summary>
        /// <param name="code">指定Stem情報コード。</param>
        public System.Collections.Specialized.StringCollection LookupKeysByPropertyStemInfoCode(string code)
        {
            // Starts from the item's own matches and appends folder matches not already present.
            // Item keys come first, and a key found at both levels appears once.
            System.Collections.Specialized.StringCollection keys = this.PropertyDatasReferrer.LookupKeysByStemInfoCode(code);

            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                foreach (string key in parentFolder.LookupKeysByPropertyStemInfoCode(code))
                {
                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                }
            }

            GC.KeepAlive(this);

            return keys;
        }
        #endregion
        #region 指定した項目がStem連結情報かのフラグを取得します。
        /// <summary>
        /// 指定した項目がStem連結情報かのフラグ値を取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        /// <param name="isStemLinkProperties">項目値が存在する場合はtrue、無い場合はfalse。</param>
        public bool TryGetPropertyIsStemLinkProperties(string key, ref bool isStemLinkProperties)
        {
            // Same item-first, folder-second order, applied to the stem-link flag; the folder's
            // answer is returned as is on an item miss.
            if (this.PropertyDatasReferrer.TryGetIsStemLinkProperties(key, ref isStemLinkProperties))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.TryGetPropertyIsStemLinkProperties(key, ref isStemLinkProperties);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        /// <summary>
        /// 指定した項目がStem情報リンクの項目かのフラグを取得します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        public bool GetPropertyIsStemLinkProperties(string key)
        {
            // A key missing at both levels gives false, the same result as a stored false.
            bool value = false;
            bool b;
            if (!this.TryGetPropertyIsStemLinkProperties(key, ref value))
            {
                b = false;
            }
            else
            {
                b = value;
            }
            
            return b;
        }
        #endregion
        #region 項目一覧の項目数を参照します。
        /// <summary>
        /// 項目一覧の項目数を参照します。
        /// </summary>
        public int PropertyDatasCount
        {
            get
            {
                // Counts the merged key list, not just the item's own keys. Folder keys {a, b}
                // with item keys {b, c} give 3.
                int i = this.GetPropertyKeys().Count;

                GC.KeepAlive(this);

                return (i);
            }
        }
        #endregion
        #region 空のプロパティ値一覧領域かのフラグを取得します。
        /// <summary>
        /// 空のプロパティ値一覧領域かのフラグを取得します。
        /// </summary>
        public bool IsEmptyPropertyDatas()
        {
            // Empty only when both levels are empty: a non-empty folder returns false first, then
            // a non-empty item does. A missing folder counts as empty.
            PartsFolder pf = this.ParentFolder;
            if (pf != null && !pf.IsEmptyPropertyDatas())
            {
                GC.KeepAlive(this);

                return (false);
            }
            if (this.PropertyDatasReferrer != null && this.PropertyDatasReferrer.Count != 0)
            {
                GC.KeepAlive(this);

                return (false);
            }

            return (true);
        }
        #endregion
        #region 項目名一覧を返します。
        /// <summary>
        /// 項目名一覧を返します。
        /// </summary>
        public StringCollection GetPropertyKeys()
        {
            /** パーツフォルダのプロパティを読み込む **/
            StringCollection keys = this.ParentFolder.GetPropertyKeys();

            // Folder keys come first in folder order, then item-only keys in item order.
            // Duplicates are skipped with Contains, so a key defined at both levels appears once,
            // at the folder's position. The collection returned is the one the folder handed back,
            // with item keys appended to it.
            foreach (string key in this.PropertyDatasReferrer.Keys)
            {
                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }
            }

            GC.KeepAlive(this);

            return keys;
        }
        #endregion
        #region プロパティ値一覧を返します。
        /// <summary>
        /// プロパティ値一覧を返します。
        /// </summary>
        public PartsDatas GetPropertyDatas()
        {
            // Builds a new PartsDatas, applying the folder's values first and the item's values
            // second. This is the same folder-then-item layering the single-key lookups use.
            PartsDatas datas = new PartsDatas();
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                datas.SetDatas(parentFolder.PropertyDatasReferrer);
            }

            /** システムのプロパティ項目を取得 **/
            {
                if (this.PropertyDatasReferrer != null)
                {
                    datas.SetDatas(this.PropertyDatasReferrer);
                }
            }

            GC.KeepAlive(this);

            return datas;
        }
        #endregion
        #region 指定した項目が存在するかのフラグを返します。
        /// <summary>
        /// 指定した項目が存在するかのフラグを返します。
        /// </summary>
        /// <param name="key">項目キー(名)。</param>
        public bool ContainsProperty(string key)
        {
            // Item first, then folder. True if either level has the key, regardless of its value,
            // which may be empty.
            if (this.PropertyDatasReferrer.Contains(key))
            {
                GC.KeepAlive(this);

                return (true);
            }
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                bool b = parentFolder.ContainsProperty(key);

                GC.KeepAlive(this);

                return b;
            }

            GC.KeepAlive(this);

            return (false);
        }
        #endregion

        #region 指定パーツの指定連結口の座標を取得します。
        /// <summary>
        /// 指定パーツの指定連結口の座標を取得します。
        /// </summary>
        /// <param name="no">連結口Ｎｏ。</param>
        /// <param name="singleMode">単線モードならtrue、複線モードならfalse。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="portPoint">連結口座標。</param>
        /// <param name="portNormal">連結口法線。</param>
        /// <param name="portVector">連結口ベクトル。</param>
        public bool GetChainedItemPoint(
                int no,
                bool singleMode,
                ValueParameter valueParameter,
                ref Point portPoint,
                ref Point portNormal,
                ref Point portVector)
        {
            // The port has two sources. With a non-empty Parameter it is read from the generated
            // shapes; otherwise from fixed property keys. Either way the normal is rebuilt from
            // the vector at the end, and the result is false when the port can't be found.
            bool ret = true;

            if (valueParameter != null && valueParameter.Parameter != null && valueParameter.Parameter.Count > 0)
            {
                // Shape keys carry the port number before the suffix: for no 2 in single mode the
                // wanted key is "2(SingleConnectingPort)". A grouped shape also matches when its
                // key starts with "Grp" and ends with "_2(SingleConnectingPort)". The first match
                // in the collection's order wins and is cloned before its axes are read.
                var prefix = singleMode ? "(SingleConnectingPort)" : "(ConnectingPort)";
                Primitives primitives = this.GetPrimitives(
                    Part.ViewMaskFlags.None,
                    new string[] { string.Format("{0}{1}", no, prefix) },
                    valueParameter);
                Primitive primitive = null;
                foreach (string key in primitives.Keys)
                {
                    Primitive prim = primitives[key];
                    if (key.StartsWith("Grp"))
                    {
                        // ＩＤがＧｒｐで始まる場合
                        if (key.EndsWith(string.Format("_{0}{1}", no, prefix)))
                        {
                            primitive = prim.Clone();
                            break;
                        }
                    }
                    else if (key == string.Format("{0}{1}", no, prefix))
                    {
                        primitive = prim.Clone();
                        break;
                    }
                }

                if (primitive == null)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                // Only an XYZAxis shape carries a port: its BasePoint becomes the point, XVector
                // the direction and YVector the provisional normal. Any other shape type under
                // that key returns false.
                XYZAxis pt = primitive as XYZAxis;
                if (pt == null)
                {
                    return false;
                }

                portPoint = pt.BasePoint;
                portVector = pt.XVector;
                portNormal = pt.YVector;
            }
            else
            {
                /**********************************************/
                const string CircledNumbers = "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
                // Property keys end in a circled digit indexed by no, so only 1 through 20 are
                // valid; the leading "0" makes CircledNumbers[no] line up with the port number.
                // For no 3 in double-line mode the keys are "接続口座標③", "接続口ベクトル③" and "接続口複軸ベクトル③".
                if (0 < no && no <= 20)
                {
                    string connectingPointKey = singleMode ? "単線接続口座標" : "接続口座標";
                    string connectingVectorXKey = "接続口ベクトル";
                    string connectingVectorYKey = "接続口複軸ベクトル";
                    string currentConnectingPointKey = string.Format(
                        "{0}{1}",
                        connectingPointKey,
                        CircledNumbers[no]);
                    string vectorPointXKeyName = string.Format(
                        "{0}{1}",
                        connectingVectorXKey,
                        CircledNumbers[no]);
                    string vectorPointYKeyName = string.Format(
                        "{0}{1}",
                        connectingVectorYKey,
                        CircledNumbers[no]);
                    string pointKey = "";
                    // A missing key leaves the text empty, and Point.Parse is still called, so all
                    // three outputs are assigned. The return value alone records whether the point
                    // key existed, checked with ContainsProperty below.
                    if (!this.TryGetPropertyValue(currentConnectingPointKey, ref pointKey))
                    {
                        pointKey = "";
                    }
                    Point portPt = Point.Parse(pointKey);
                    portPoint = portPt;

                    string vectorKey = "";
                    if (!this.TryGetPropertyValue(vectorPointXKeyName, ref vectorKey))
                    {
                        vectorKey = "";
                    }
                    Point portVec = Point.Parse(vectorKey);
                    portVector = portVec;

                    string normalKey = "";
                    if (!this.TryGetPropertyValue(vectorPointYKeyName, ref normalKey))
                    {
                        normalKey = "";
                    }
                    Point portNor = Point.Parse(normalKey);
                    portNormal = portNor;

                    if (this.ContainsProperty(string.Format("{0}{1}", connectingPointKey, CircledNumbers[no])) == false)
                    {
                        ret = false;
                    }
                }
                else
                {
                    // Numbers outside 1–20 return false and leave the point and vector as the
                    // caller passed them. The normal is still recomputed below from that vector.
                    ret = false;
                }
                /**********************************************/
            }

            // A usable second axis becomes the normal through the cross product of vector and
            // axis: vector (1,0,0) with axis (0,1,0) gives (0,0,1). An empty or parallel axis
            // can't span a plane, so PartsChainedItem.CreateNormal derives a normal from the
            // vector alone.
            if (!portNormal.IsEmpty() && !portVector.IsParallel(portNormal))
            {
                Point nor = Point.Cross(portVector, portNormal);
                portNormal = nor;
            }
            else
            {
                Point nor = PartsChainedItem.CreateNormal(portVector);
                portNormal = nor;
            }

            GC.KeepAlive(this);

            return (ret);
        }
        /// <summary>
        /// 指定パーツの指定連結口の座標を取得します。
        /// </summary>
        /// <param name="no">連結口Ｎｏ。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="portPoint">連結口座標。</param>
        /// <param name="portNormal">連結口法線。</param>
        /// <param name="portVector">連結口ベクトル。</param>
        public bool GetChainedItemPoint(
                int no,
                ValueParameter valueParameter,
                ref Point portPoint,
                ref Point portNormal,
                ref Point portVector)
        {
            // Double-line form: the same lookup with singleMode false, so the "(ConnectingPort)"
            // suffix and the "接続口座標" keys are used.
            return this.GetChainedItemPoint(
                no, false, valueParameter, ref portPoint, ref portNormal, ref portVector);
        }
        #endregion
        /// <summary>
        /// Returns null, not an empty list, when no shape comes back. Shapes whose keys contain
        /// none of the names go first, in dictionary order. Matching shapes follow, ordered by the
        /// number parsed from the key, with unnumbered ones after the numbered ones in arrival
        /// order.
        /// </summary>
        private PrimitiveList GetSearchDatas(ValueParameter valueParameter, params string[] names)
        {
            PrimitiveList primitiveList = null;
            Primitives primitives = this.GetPrimitives(Part.ViewMaskFlags.None, names, valueParameter);
            if (primitives != null && primitives.Count > 0)
            {
                primitiveList = new PrimitiveList();
                PrimitiveList sortPrimitiveList = new PrimitiveList();
                List<int> sortNumber = new List<int>();
                foreach (string key in primitives.Keys)
                {
                    bool matched = false;
                    for (int iName = 0; iName < names.Length; iName++)
                    {
                        if (key.IndexOf(names[iName]) >= 0)
                        {
                            matched = true;
                            break;
                        }
                    }
                    if (!matched)
                    {
                        primitiveList.Add(primitives[key]);
                        continue;
                    }

                    // The number sits between the first or second underscore and the following
                    // "(". "Grp1_3(SearchPoint)" gives 3, and "Grp1_A_2(SearchLine)" gives 2
                    // because index2 moves to the second underscore. Keys without an underscore
                    // after the first character, or without a "(" after it, keep no = 0.
                    int no = 0;
                    int index = key.IndexOf("_");
                    if (0 < index)
                    {
                        int index2 = key.IndexOf("_", index + 1);
                        index2 = (0 <= index2) ? index2 : index;
                        int index3 = key.IndexOf("(", index + 1);
                        if (0 < index2 && index2 < index3)
                        {
                            ++index2;
                            no = Math.StringConvert.ToInt32(key.Substring(index2, index3 - index2));
                            if (0 < no)
                            {
                                bool inserted = false;
                                // Insertion sort: a positive number goes before the first entry
                                // that is larger or unnumbered, and equal numbers keep arrival
                                // order. Arrivals 3, 1, 0, 2 end as 1, 2, 3, 0. If no slot is
                                // found, the entry falls through and is appended.
                                for (int i = 0; i < sortNumber.Count; i++)
                                {
                                    if (sortNumber[i] <= 0
                                        || no < sortNumber[i])
                                    {
                                        sortPrimitiveList.Insert(i, primitives[key]);
                                        sortNumber.Insert(i, no);
                                        inserted = true;
                                        break;
                                    }
                                }
                                if (inserted)
                                {
                                    continue;
                                }
                            }
                            // A negative number marks the shape with NoneCreateAlignmentPoint. The
                            // shape is then appended after the numbered ones, in arrival order.
                            if (no < 0)
                            {
                                primitives[key].NoneCreateAlignmentPoint = true;
                            }
                        }
                    }
                    sortPrimitiveList.Add(primitives[key]);
                    sortNumber.Add(no);
                }
                // The sorted matching shapes go after the unmatched ones, giving the final order
                // of the returned list.
                for (int i = 0; i < sortPrimitiveList.Count; i++)
                {
                    primitiveList.Add(sortPrimitiveList[i]);
                }
            }

            GC.KeepAlive(this);

            return primitiveList;
        }
        #region 検索点、検索線、検索円弧の文字列リストを取得します。
        /// <summary>
        /// 検索点、検索線、検索円弧の文字列リストを取得します。
        /// </summary>
        /// <param name="valueParameter">適用パラメータ。</param>
        public PrimitiveList GetSearchDatas(
            ValueParameter valueParameter)
        {
            // Double-line search markers, each matched as a substring of shape keys in the sorting
            // step. The closing parenthesis keeps "(SearchPoint)" from matching a
            // "(SearchPointShow)" key, so each key is tested against the marker it really carries.
            string[] values = new string[] { 
                "(SearchPointShow)",
                "(SearchPoint)",
                "(SearchLine)",
                "(SearchEllipseArc)"};

            return this.GetSearchDatas(valueParameter, values);
        }
        #endregion
        #region 単線タイプ用の検索点を取得します。
        /// <summary>
        /// 単線タイプ用の検索点を取得します。
        /// </summary>
        /// <param name="valueParameter">適用パラメータ。</param>
        public PrimitiveList GetSingleSearchDatas(
            ValueParameter valueParameter)
        {
            // Single-line markers. Their trailing "S)" makes them distinct substrings from the
            // double-line markers, and "(DesignSymbolSearchPoint)" keys are sorted the same way.
            string[] values = new string[] {
                "(SearchPointShowS)",
                "(SearchPointS)",
                "(DesignSymbolSearchPoint)" };

            return (this.GetSearchDatas(valueParameter, values));
        }
        #endregion
        // パーツ項目の変換 (移行処理専用)
        #region 旧データ構造から新データ構造へパーツ項目を取得する。
        /// <summary>
        /// 旧データ構造から新データ構造へパーツ項目を取得する。
        /// </summary>
        /// <param name="oldParts">旧データ構造。</param>
        /// <param name="exchangeDic">旧キーの変換表。</param>
        public void SetFromOldParts(Parts oldParts, Dictionary<string, string> exchangeDic)
        {
            //	パーツデータを自己参照のデータメモリ領域にコピーします。
            if (oldParts.Part != null)
            {
                // Old shapes are cloned into a new dictionary that replaces whatever this item
                // held. If oldParts.Part is null, the existing field is kept.
                parts = new Dictionary<string, Part>();
                foreach (string key in oldParts.Part.Keys)
                {
                    parts[key] = oldParts.Part[key].Clone();
                }
            }

            //	パーツ項目データを自己参照のデータメモリ領域にコピーします。
            if (oldParts.Data != null)
            {
                //	ユーザー登録項目のデータかのフラグを取得します。
                bool isUser = this.IsUserParts();

                // For user parts, six old keys are stored under fixed new names and skip the
                // general path: "_IsAggregate" becomes "IsAggregate", "大分類", "中分類" and "小分類"
                // become "AggregateGroup1" to "AggregateGroup3", "_Bunrui" becomes
                // "AggregateGroupKey", and "名称" is kept. Every other key, and every key of a
                // system part, goes through AddFromOldKey with exchangeDic. Reading
                // PropertyDatasReferrer may trigger a file load first if the field is still null.
                foreach (string name in oldParts.Data.Keys)
                {
                    string value = (string)oldParts.Data[name];

                    if (isUser)
                    {
                        if (name == "_IsAggregate")
                        {
                            string newKey = "IsAggregate";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                        else if (name == "大分類")
                        {
                            string newKey = "AggregateGroup1";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                        else if (name == "中分類")
                        {
                            string newKey = "AggregateGroup2";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                        else if (name == "小分類")
                        {
                            string newKey = "AggregateGroup3";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                        else if (name == "名称")
                        {
                            string newKey = "名称";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                        else if (name == "_Bunrui")
                        {
                            string newKey = "AggregateGroupKey";
                            PropertyDatasReferrer.SetValue(newKey, value);
                            continue;
                        }
                    }

                    PropertyDatasReferrer.AddFromOldKey(name, value, exchangeDic);
                }

                //	連結項目一覧参照のデータメモリ領域を作成します。
                for (int i = 1; i < 21; i++)
                {
                    // Chained items are built for numbers 1 upward, stopping at the first number
                    // SetData rejects, so ports must be contiguous: with ports 1, 2 and 4 only 1
                    // and 2 are added. At most 20 are tried, the same range GetChainedItemPoint
                    // accepts. This runs after the properties are stored, since SetData receives
                    // this item.
                    PartsChainedItem partsChainedItem = new PartsChainedItem();
                    if (!partsChainedItem.SetData(i, this))
                    {
                        break;
                    }
                    this.ChainedItems.Add(partsChainedItem);
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region パーツ項目のStemコードを返します。
        /// <summary>
        /// パーツ項目のStemコードを返します。
        /// </summary>
        public string GetPartsStemCode()
        {
            // Resolution order: the StemTable code for stemCategoryCode comes first. Only when
            // that is empty does the item try the entity info's StemCode, then a non-empty
            // "Stemコード" property that overrides it, then the fixed code. A code from StemTable is
            // used without consulting the property.
            string code = StemTable.GetDivideCategoryCode(this.stemCategoryCode);

            /** Stemコード設定がない分類の場合はデフォルトコードを設定する **/
            if (string.IsNullOrEmpty(code))
            {
                string className = this.ParentFolder.EntityTypeName;
                // For user-part folders, the last dot-separated segment of the entity type name is
                // replaced by the item's "AggregateGroupKey", or "Etc" when that is empty. "X.Y.Z"
                // with group "Pump" becomes "X.Y.Pump". A name without a dot becomes just the
                // group key, since LastIndexOf returns -1 and the prefix is empty.
                if (ParentFolder.ClassName == "UserPart")
                {
                    string keyName = "AggregateGroupKey";
                    string groupKey = "";
                    if (!this.TryGetPropertyValue(keyName, ref groupKey))
                    {
                        groupKey = "";
                    }

                    string partGroupKey = groupKey;
                    if (groupKey == "")
                    {
                        partGroupKey = "Etc";
                    }

                    if (!string.IsNullOrEmpty(className))
                    {
                        className = className.Substring(0, className.LastIndexOf(".") + 1) + partGroupKey;
                    }
                }

                // A null entity info leaves code empty, so the "Stemコード" property or the fixed
                // code decides.
                EntityInfo entityInfo = Application.EntityInfos[className];
                if (entityInfo != null)
                {
                    code = entityInfo.StemCode;
                }

                /** 項目コードが定義あれば取得する **/
                code = GetPropertyValue("Stemコード", code);
                // The fixed code applies only when neither the entity info nor the "Stemコード"
                // property supplied a non-empty code.
                if (string.IsNullOrEmpty(code))
                {
                    code = "50-90-800-0000-000";
                }
            }
            string str = "";
            // Hyphens are removed before the category-name lookup: "50-90-800-0000-000" becomes
            // "50908000000000".
            string tmpStr = code.Replace("-", str);
            string ret = Application.StemTable.GetLastCategoryNameWithCode(tmpStr);

            GC.KeepAlive(this);

            return (ret);
        }
        #endregion
        #region パーツ項目がダミーIDのパーツ項目かのフラグを返します。
        /// <summary>
        /// パーツ項目がダミーIDのパーツ項目かのフラグを返します。
        /// </summary>
        public bool IsDummy()
        {
            // Built from the current sheet, folder and item IDs each time, so the answer follows
            // changes to ParentFolder or ItemID.
            bool b = this.PartsID.IsDummy();

            GC.KeepAlive(this);

            return b;
        }
        #endregion
        #region 設計項目の図形が存在するかのフラグを返します。
        /// <summary>
        /// 設計項目の図形が存在するかのフラグを返します。
        /// </summary>
        public bool IsDesignSymbolExistPrimitive()
        {
            // Uses the Parts getter, so for a parametric referrer the base item's shapes are
            // counted.
            bool r = (this.Parts.Count == 0 ? false : true);

            GC.KeepAlive(this);

            return (r);
        }
        #endregion
        #region 互換プロパティ
        /// <summary>
        /// Every non-empty key counts as a subscript key unless it starts with "NotSubScriptText".
        /// Null and empty keys give false.
        /// </summary>
        public static bool IsSymbolSubScriptKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;

            return (!key.StartsWith("NotSubScriptText") ? true : false);
        }

        /// <summary>
        /// 記号の添字プロパティ値を作成します。
        /// </summary>
        /// <param name="primitives">開始図形。</param>
        /// <param name="rotateMatrix">回転マトリックス。</param>
        /// <param name="text">文字列。</param>
        /// <param name="textFormatSetting">文字フォーマットの一覧。</param>
        /// <param name="background">背景設定。</param>
        /// <param name="drawingType">文字の種類。</param>
        /// <param name="position">文字の位置。</param>
        /// <returns>作成した文字図形。</returns>
        public static ValleLia.Primitives.Text CreateSymbolSubScriptPrimitive(
            ValleLia.Primitives.Primitives primitives,
            Matrix rotateMatrix,
            string text,
            TextFormatSetting textFormatSetting,
            bool background,
            Text.DrawingType drawingType,
            Alignment position)
        {
            // The new Text copies font, margin, size and spacing from textFormatSetting and forces
            // top-left fitting, scaling on and horizontal writing. A null text becomes "". It
            // starts in the XY plane (normal Z, vector X) at standard scale 1.0 until positioned
            // below.
            string s = (!string.IsNullOrEmpty(text) ? text : "");
            Text createText = new Text();

            Setting setting = createText.Setting;
            setting.Bold = textFormatSetting.Bold;
            setting.Italic = textFormatSetting.Italic;
            setting.FamilyName = textFormatSetting.FamilyName;
            setting.LeftRightMargin = textFormatSetting.LeftRightMargin;
            setting.TopBottomMargin = textFormatSetting.TopBottomMargin;
            setting.Size = textFormatSetting.TextSize;
            setting.LineSpace = textFormatSetting.LineSpace;
            setting.Magnification = textFormatSetting.Magnification;
            setting.Space = textFormatSetting.Space;
            setting.Position = position;
            setting.Fitting = Alignment.LeftTop;
            setting.Scaling = true;
            setting.Vertical = false;
            setting.String = s;

            createText.Setting = setting;

            createText.TypeOfText = drawingType;
            createText.Background = background;
            createText.Normal = Point.ZVector;
            createText.Vector = Point.XVector;
            createText.StandardScale = 1.0;

            List<Text> currentTexts = new List<Text>();
            PrimitiveList primitiveList = new PrimitiveList();
            // Shapes are cloned before rotating, so the caller's collection keeps its positions.
            // Rotated Text shapes with subscript keys become the lines to stack under; everything
            // else only contributes to the bounding box.
            foreach (string key in primitives.Keys)
            {
                Primitive info = primitives[key].Clone();

                /** 回転情報の設定 **/
                info.Rotate(rotateMatrix);

                if (info is Text && IsSymbolSubScriptKey(key))
                {
                    currentTexts.Add((Text)info);
                }
                else
                {
                    primitiveList.Add(info);
                }
            }

            /** 始点を決める！ **/
            if (currentTexts.Count == 0)
            {
                // With no existing subscript, a box around all other rotated shapes is grown from
                // their bounding-box corners, centred first on the first shape's box. Edge 0 of
                // the box's plane 1 is the starting point.
                Box currentBox = new Box();
                currentBox.Normal = Point.ZVector;
                currentBox.Vector = Point.XVector;

                bool first = true;
                foreach (Primitive info in primitiveList)
                {
                    Box engage = info.GetBoundingBox();
                    if (first == true)
                    {
                        currentBox.Center = engage.Center;
                        first = false;
                    }
                    foreach (Point pts in engage.GetEdges())
                    {
                        currentBox.ExpandArea(pts);
                    }
                }
                Rectangle rect = currentBox.get_Plane(1);
                Point tmpPoint1 = rect.get_Edge(0);
                createText.Point = tmpPoint1;

                // The offset uses half the text size. For size 4 and text "AB", v = 2, so the
                // point moves 2 × 0.5 × 2 = 2 along the box's X direction and 2 against its Y
                // direction.
                double v = setting.Size * 0.5;
                Point tmpPoint2 = currentBox.Vector * (v * 0.5) * s.Length;
                createText.Point += tmpPoint2;

                Point tmpPoint3 = currentBox.YVector * v;
                createText.Point -= tmpPoint3;
            }
            else
            {
                // Otherwise the new text takes the last subscript's normal and vector and sits one
                // text size below it, along that text's Y direction, so it lands under the last
                // line found.
                Text currentText = currentTexts[currentTexts.Count - 1];
                createText.Normal = currentText.Normal;
                createText.Vector = currentText.Vector;
                createText.Point = currentText.Point;

                Point tmpPoint4 = currentText.YVector * setting.Size;
                createText.Point -= tmpPoint4;
            }

            // The result is rotated back by the inverse of rotateMatrix. Its position was worked
            // out in the rotated frame, but it is returned in the same unrotated frame as the
            // input shapes.
            Matrix reverseRotateMatrix = rotateMatrix.Inverse();

            createText.Rotate(reverseRotateMatrix);


            return createText;
        }
        #endregion
        #region 記号の姿図の添字を取得します。
        /// <summary>
        /// 記号の姿図の添字を取得します。
        /// </summary>
        /// <param name="isDesignSymbolMode">単線記号モードならtrue。</param>
        public List<string> GetSubscriptTexts(
            bool isDesignSymbolMode)
        {
            // Text strings of the subscript shapes, in the same order GetSubscriptPrimitives
            // returns them.
            List<string> texts = new List<string>();

            foreach (Text text in this.GetSubscriptPrimitives(isDesignSymbolMode))
            {
                Setting setting = text.Setting;
                texts.Add(setting.String);
            }

            GC.KeepAlive(this);

            return (texts);
        }
        /// <summary>
        /// 記号の姿図の添字を取得します。
        /// </summary>
        /// <param name="isDesignSymbolMode">単線記号モードならtrue。</param>
        public List<Text> GetSubscriptPrimitives(
            bool isDesignSymbolMode)
        {
            // Keeps only shapes whose keys pass IsSymbolSubScriptKey. The cast to Text holds
            // because GetSingleTextPrimitives adds only Text instances.
            List<Text> result = new List<Text>();

            Primitives pris = this.GetSingleTextPrimitives(isDesignSymbolMode);
            foreach (string key in pris.Keys)
            {
                Primitive pri = pris[key];
                if (PartsItem.IsSymbolSubScriptKey(key))
                {
                    result.Add((Text)pri);
                }
            }

            GC.KeepAlive(this);

            return (result);
        }
        #endregion
        #region 生成時に文字を分割しなければならないかのフラグを返します。
        /// <summary>
        /// True only for machine-category items whose entity type is not one of the listed support,
        /// bolt and machine-accessory types and whose folder class is not "Stem". Every other item
        /// returns false.
        /// </summary>
        public bool EnableSubscript()
        {
            if (this.IsMachineCategory)
            {
                /*** 支持材、ボルト穴、複合図形、設備機器ユーザー分類の部材項目を判定 ***/

                PartsFolder parentFolder = this.ParentFolder;
                String entityName = parentFolder.EntityTypeName;
                if (entityName != "Facility.Support.Support"
                    && entityName != "Facility.Support.SupportSteel"
                    && entityName != "Facility.UBolt.UBolt"
                    && entityName != "Facility.BoltHole.BoltHole"
                    && entityName != "Facility.Machine.Accessdoor"
                    && entityName != "Facility.Machine.CollectingPipe"
                    && entityName != "Facility.Machine.WaterParts"
                    && entityName != "Facility.Machine.EndOfUse"
                    && entityName != "Facility.Machine.ElectricWireSymbol"
                    && entityName != "Facility.Machine.RefrigerantPipeRack"
                    && entityName != "Facility.Machine.PipeCover"
                    && entityName != "Facility.Machine.PipeTrap"
                    && parentFolder.ClassName != "Stem")
                {
                    GC.KeepAlive(this);

                    return (true);
                }
            }

            return (false);
        }
        /// <summary>
        /// True only when at least one "(SupportRoutePoint" shape is found and each of them is an
        /// XYZAxisAndSize with non-zero YSize. The first shape of another type, or with zero YSize,
        /// returns false, and finding no shapes also returns false.
        /// </summary>
        public bool IsSupportMultiRoute()
        {
            Primitives pl = new Primitives();
            pl = this.GetPrimitives(Part.ViewMaskFlags.None, new string[] { "(SupportRoutePoint" }, null);

            if (pl != null && pl.Count != 0)
            {
                foreach (string key in pl.Keys)
                {
                    XYZAxisAndSize xyz = pl[key] as XYZAxisAndSize;
                    if (xyz != null)
                    {
                        if (xyz.YSize != 0)
                        {
                            continue;
                        }
                        else
                        {
                            GC.KeepAlive(this);

                            return (false);
                        }
                    }
                    else
                    {
                        GC.KeepAlive(this);

                        return false;
                    }
                }

                return true;
            }

            GC.KeepAlive(this);

            return (false);
        }
        #endregion
        #region パーツ項目に属するパーツプログラムのパスを取得します。
        /// <summary>
        /// パーツ項目に属するパーツプログラムのパスを取得します。
        /// </summary>
        public string GetPartsProgramPath()
        {
            // The path comes from the parent sheet; an item with no sheet returns null.
            if (this.ParentSheet != null)
            {
                string path = this.ParentSheet.GetPartsProgramPath();

                GC.KeepAlive(this);
                
                return (path);
            }

            GC.KeepAlive(this);

            return (null);
        }
        #endregion


        /// <summary>
        /// True only when CheckPrimitiveByViewMasks returns exactly the mask passed in. A combined
        /// mask such as Top | Bottom | Other must therefore come back whole, not in part.
        /// </summary>
        public bool IsExistsPrimitiveByViewMask(Part.ViewMaskFlags mask)
        {
            return this.CheckPrimitiveByViewMasks(new Part.ViewMaskFlags[] { mask }) == mask;
        }
        #region GetParametricParameter
        /// <summary>
        /// 指定したパラメータにパラメトリック値とグループ規格値を取得する。
        /// </summary>
        /// <param name="parameter">指定したパラメータ。</param>
        private Tools.SettingsProvider GetParametricParameter(Tools.SettingsProvider parameter)
        {
            // Fills in only the parametric values the caller hasn't set, so caller values win: a
            // parameter with "W"=100 keeps 100 even if the item stores "W"=50. The parameter
            // object is modified in place, then passed to the folder, whose result is returned.
            foreach (string propertyName in this.ParametricValues.Keys)
            {
                if (!parameter.ContainsKey(propertyName))
                {
                    parameter.set_String(propertyName, this.ParametricValues.GetValue(propertyName));
                }
            }

            var result = this.ParentFolder.GetParametricParameter(parameter);

            GC.KeepAlive(this);

            return (result);
        }
        #endregion

        #region GetFileReader
        internal PartsSheetReader GetFileReader(string key)
        {
            // Returns null without a folder; otherwise the folder resolves the key. The keys this
            // class uses are the item's FullID and FullID plus ".Parts".
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder == null)
            {
                return null;
            }

            var result = parentFolder.GetFileReader(key);

            GC.KeepAlive(this);

            return (result);
        }
        #endregion

        #region パーツ項目を用意します。
        /// <summary>
        /// Reads the item-info section. A caller-supplied reader is used as given and left open;
        /// otherwise one is opened for this item's FullID and closed afterwards. If none can be
        /// opened, all four info collections get empty instances, so the lazy getters see them as
        /// loaded and don't retry.
        /// </summary>
        internal void LoadItemInfo(PartsSheetReader sheetReader)
        {
            bool mustClose = false;
            if (sheetReader == null)
            {
                // FullID names the item-info section; LoadItemParts asks for the same ID plus
                // ".Parts", matching the keys SaveFileItem records.
                sheetReader = this.GetFileReader(this.PartsID.FullID);
                if (sheetReader == null)
                {
                    this.parametricValues = new PartsDatas();
                    this.propertyDatas = new PartsDatas();
                    this.chainedItems = new PartsChainedItems();
                    this.singleChainedItems = new SinglePartsChainedItems();

                    return;
                }
                mustClose = true;
            }
            sheetReader.ReadFlush();
            this.ReadItemInfo(sheetReader);
            if (mustClose)
            {
                sheetReader.StreamClose();
            }

            GC.KeepAlive(this);
        }
        #endregion
        /// <summary>
        /// Reads the ".Parts" section SaveFileItem writes: a Count, then for each part its Key,
        /// Type name, ViewMask and FreeDirection, followed by the primitive's own data. A part
        /// whose type Primitive.CreateInstance can't create is left out. The new dictionary
        /// replaces parts only at the end; with no reader, parts becomes empty.
        /// </summary>
        internal void LoadItemParts(PartsSheetReader sheetReader)
        {
            if (this.ParentSheet != null && this.ParentSheet.ParentSheets != null)
            {
                // When the sheet collection's debug_isAllPartsLoad flag is true, the method
                // returns at once and leaves parts as it is.
                if (this.ParentSheet.ParentSheets.debug_isAllPartsLoad == true)
                {
                    return;
                }
            }
            bool mustClose = false;
            Dictionary<string, Part> newParts = new Dictionary<string, Part>();
            if (sheetReader == null)
            {
                sheetReader = this.GetFileReader(this.PartsID.FullID + ".Parts");
                mustClose = (sheetReader != null);
            }
            if (sheetReader != null)
            {
                string key = null;
                string type = null;
                int count = 0;
                sheetReader.ReadFlush();
                sheetReader.ReadInt32("Count", ref count);
                for (int i = 0; i < count; i++)
                {
                    Part part = new Part();
                    sheetReader.ReadFlush();
                    key = "";
                    sheetReader.ReadString("Key", ref key);
                    type = "";
                    sheetReader.ReadString("Type", ref type);
                    sheetReader.ReadEnum("ViewMask", ref part.ViewMask);
                    sheetReader.ReadPoint("FreeDirection", ref part.FreeDirection);
                    sheetReader.ReadFlush();
                    Primitive primitive = Primitive.CreateInstance(type);
                    part.Primitive = primitive;
                    if (primitive != null)
                    {
                        primitive.Read(sheetReader, "");
                        // Assigning through the indexer means a repeated key keeps the last part
                        // read under it.
                        newParts[key] = part;
                        Text text = part.Primitive as Text;
                        if (text != null && Application.MainForm != null)
                        {
                            // When a main form exists, reading DrawingData with the result
                            // discarded runs that getter for each text while loading.
                            var dummy = text.DrawingData;
                        }
                    }
                }
                if (mustClose)
                {
                    sheetReader.StreamClose();
                }
            }

            this.parts = newParts;
        }
        /// <summary>
        /// Writes two sections to the stream and records each start offset in seeks: FullID for the
        /// item info and FullID + ".Parts" for the shapes. These are the same keys LoadItemInfo and
        /// LoadItemParts pass to GetFileReader. Fields are written directly, so call SetCacheData
        /// first to include data not yet loaded.
        /// </summary>
        internal void SaveFileItem(FileStream stream, Dictionary<string, long> seeks)
        {
            seeks[this.PartsID.FullID] = stream.Position;

            PartsSheetWriter writer = new PartsSheetWriter(stream);

            writer.Begin();
            //	パーツ項目情報を書き出します。
            this.WriteItemInfo(writer);
            writer.WriteFlush();

            writer.End();

            seeks[this.PartsID.FullID + ".Parts"] = stream.Position;
            PartsSheetWriter partWriter = new PartsSheetWriter(stream);

            partWriter.Begin();
            // A null shape dictionary is replaced by an empty one, so the section still carries
            // Count = 0.
            if (this.parts == null)
            {
                this.parts = new Dictionary<string, Part>();
            }
            partWriter.WriteInt32("Count", this.parts.Count);
            partWriter.WriteFlush();

            foreach (string key in this.parts.Keys)
            {
                Part info = this.parts[key];
                partWriter.WriteString("Key", key);
                // The stored type is the primitive's short class name, the text LoadItemParts
                // passes to Primitive.CreateInstance.
                partWriter.WriteString("Type", info.Primitive.GetType().Name);
                partWriter.WriteEnum("ViewMask", info.ViewMask);
                // FreeDirection is written only when the part's ViewMask includes the
                // FreeDirection flag.
                if ((info.ViewMask & Part.ViewMaskFlags.FreeDirection) != 0)
                {
                    partWriter.WritePoint("FreeDirection", info.FreeDirection);
                }
                partWriter.WriteFlush();
                info.Primitive.Write(partWriter, "");
                partWriter.WriteFlush();
            }
            partWriter.End();

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same content as SaveFileItem, but in one writer the caller owns: item info, then Count
        /// and the parts. There is no Begin/End and no offsets are recorded. Like SaveFileItem, it
        /// writes the fields directly.
        /// </summary>
        internal void SaveCacheItem(PartsSheetWriter sheetWriter)
        {
            //	パーツ項目情報を書き出します。
            this.WriteItemInfo(sheetWriter);
            sheetWriter.WriteFlush();

            //	パーツ記号を書き出します。
            if (this.parts == null)
            {
                this.parts = new Dictionary<string, Part>();
            }
            sheetWriter.WriteInt32("Count", this.parts.Count);
            sheetWriter.WriteFlush();

            foreach (string key in this.parts.Keys)
            {
                Part info = this.parts[key];
                sheetWriter.WriteString("Key", key);
                sheetWriter.WriteString("Type", info.Primitive.GetType().Name);
                sheetWriter.WriteEnum("ViewMask", info.ViewMask);
                if ((info.ViewMask & Part.ViewMaskFlags.FreeDirection) != 0)
                {
                    sheetWriter.WritePoint("FreeDirection", info.FreeDirection);
                }
                sheetWriter.WriteFlush();
                info.Primitive.Write(sheetWriter, "");
                sheetWriter.WriteFlush();
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// Reads in the fixed order WriteItemInfo writes: the four strings, then parametric values
        /// under "Prm.", properties under "Pr.", chained items under "Chin." and single chained
        /// items under "SChin.". Each collection is read into a new instance that replaces the
        /// field.
        /// </summary>
        private void ReadItemInfo(DictionaryReader reader)
        {
            reader.ReadString("ItemID", ref this.ItemID);
            reader.ReadString("ItemName", ref this.ItemName);
            reader.ReadString("PartsCode", ref this.partsCode);
            reader.ReadString("StemCategoryCode", ref this.stemCategoryCode);
            PartsDatas p = this.parametricValues = new PartsDatas();
            p.Read(reader, "Prm.");
            this.parametricValues = p;
            PartsDatas pds = new PartsDatas();
            pds.Read(reader, "Pr.");
            this.propertyDatas = pds;
            // 連結項目一覧参照のデータメモリ領域を作成します。
            PartsChainedItems partsChainedItems = new PartsChainedItems();
            partsChainedItems.Read(reader, "Chin.");
            this.chainedItems = partsChainedItems;
            // 単線連結項目一覧参照のデータメモリ領域を作成します。
            SinglePartsChainedItems singlePartsChainedItems = new SinglePartsChainedItems();
            singlePartsChainedItems.Read(reader, "SChin.");
            this.singleChainedItems = singlePartsChainedItems;
        }
        /// <summary>
        /// Null collections are replaced by empty ones before writing, so every prefix is present
        /// for ReadItemInfo. As a side effect the fields become non-null, and the lazy getters no
        /// longer load from the file.
        /// </summary>
        private void WriteItemInfo(DictionaryWriter writer)
        {
            writer.WriteString("ItemID", this.ItemID);
            writer.WriteString("ItemName", this.ItemName);
            writer.WriteString("PartsCode", this.partsCode);
            writer.WriteString("StemCategoryCode", this.stemCategoryCode);
            if (this.parametricValues == null)
            {
                this.parametricValues = new PartsDatas();
            }
            this.parametricValues.Write(writer, "Prm.");
            if (this.propertyDatas == null)
            {
                this.propertyDatas = new PartsDatas();
            }
            this.propertyDatas.Write(writer, "Pr.");
            if (this.chainedItems == null)
            {
                this.chainedItems = new PartsChainedItems();
            }
            this.chainedItems.Write(writer, "Chin.");
            if (this.singleChainedItems == null)
            {
                //	単線連結項目一覧参照のデータメモリ領域を作成します。
                this.singleChainedItems = new SinglePartsChainedItems();
            }
            this.singleChainedItems.Write(writer, "SChin.");

            GC.KeepAlive(this);
        }
        // 旧仕様 (移行処理専用)
        public void ReadItemPropertyOld(Stream stream)
        {
            // 旧仕様（ＤｏｔＣＡＤ２００５まで）のパーツ項目プロパティ情報を読み込みます。
            // プロパティ情報を格納するメモリ領域を確保します。

            this.propertyDatas = new PartsDatas();

            // ファイルリーダーを取得します。
            PartsSheetReader reader = this.ParentFolder == null ? null : this.ParentFolder.GetReaderOld(stream, this.FolderID + "|" + this.ItemID + "|Property", "PartsItem::ReadProperty");
            GC.KeepAlive(this);
            // The reader key joins folder ID, item ID and section name with "|", for example
            // "F1|I1|Property". The properties were reset to an empty set above, so an item with
            // no folder or no matching section ends with empty properties. Otherwise they are read
            // under the "Prop." prefix.
            if (reader != null)
            {
                //	プロパティ一覧を読み込みます。
                this.propertyDatas.Read(reader, "Prop.");
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Returns null without a folder; otherwise passes the stream, key and data name to the
        /// folder.
        /// </summary>
        public PartsSheetReader GetReaderOld(Stream stream, string key, string dataName)
        {
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder == null)
            {
                return null;
            }

            var reader = parentFolder.GetReaderOld(stream, key, dataName);

            GC.KeepAlive(this);

            return (reader);
        }
        /// <summary>
        /// Resets the parametric values and chained items to empty first. If a reader is found for
        /// "FolderID|ItemID|Data", they are read under the "Parametric." and "ChainedItems."
        /// prefixes; without one both stay empty. Single chained items are left as they were.
        /// </summary>
        public void ReadItemDataOld(Stream stream)
        {
            // ＤｏｔＣＡＤ２００５までのパーツ項目データ情報を読み込みます。
            // パラメトリック値一覧参照のデータメモリ領域を作成します。
            this.parametricValues = new PartsDatas();

            // 連結項目一覧参照のデータメモリ領域を作成します。
            this.chainedItems = new PartsChainedItems();

            // ファイルリーダーを取得します。
            PartsSheetReader reader = this.ParentFolder == null ? null : this.ParentFolder.GetReaderOld(stream, this.FolderID + "|" + this.ItemID + "|Data", "PartsItem::ReadData");
            GC.KeepAlive(this);
            if (reader != null)
            {
                //	パラメトリック値のデータメモリ領域を作成します。
                this.parametricValues.Read(reader, "Parametric.");

                //	連結項目情報を読み込みます。
                this.chainedItems.Read(reader, "ChainedItems.");

                GC.KeepAlive(this);
            }

        }
        // ＤｏｔＣＡＤ２００５までの記号図形情報を読み込みます。
        public void ReadItemPartsOld(Stream stream)
        {
            // 標準パーツの場合は基本図形以外は読み込みを省略
            if (this.IsParametric)
            {
                // A parametric item whose folder names a different base item under "基本図形" loads no
                // shapes and keeps its current parts; the Parts getter reaches the base item's
                // shapes for it. Only the base item itself, or items in folders whose base value
                // is empty or "NONE", read their shapes here.
                string name = "基本図形";
                string code = this.ParentFolder.ParametricDatas.GetValue(name);
                if ((!string.IsNullOrEmpty(code) && code != "NONE") && this.ItemID != code)
                {
                    // 読み込みを行わない
                    GC.KeepAlive(this);

                    return;
                }
            }
            // 記号図形情報を格納するメモリ領域を確保します。
            this.parts = new Dictionary<string, Part>();

            // ファイルリーダーを取得します。
            PartsSheetReader reader = this.ParentFolder == null ? null : this.ParentFolder.GetReaderOld(stream, this.FolderID + "|" + this.ItemID + "|Parts", "PartsItem::ReadParts");
            GC.KeepAlive(this);
            if (reader != null)
            {
                // Old-format keys are numbered per part, "Key.0", "Type.0", "Value.0" and
                // "ViewMask.0" for the first. Entries with an empty type are skipped.
                // Dictionary.Add throws ArgumentException if two parts share a key.
                string key = null;
                string type = null;
                int count = 0;
                reader.ReadInt32("Count", ref count);
                for (int i = 0; i < count; i++)
                {
                    Part info = new Part();
                    key = null;
                    reader.ReadString("Key." + i, ref key);
                    type = null;
                    reader.ReadString("Type." + i, ref type);
                    if (!string.IsNullOrEmpty(type))
                    {
                        info.Primitive = Primitive.CreateInstance(type);
                        info.Primitive.Read(reader, "Value." + i);
                        reader.ReadEnum("ViewMask." + i, ref info.ViewMask);
                        this.parts.Add(key, info);
                    }
                }

                GC.KeepAlive(this);
            }
        }
        #region 計測結果の図形を移動する
        /// <summary>
        /// 計測結果を移動する
        /// </summary>
        private void MovePrimitives(Primitives prims, PartsAlignmentInfo info)
        {
            // Delegates entirely to the alignment info, which moves the given shapes in place.
            info.MovePrimitives(prims);
            GC.KeepAlive(this);
        }
        #endregion

        #region パーツ設置位置の向きの変更
        /// <summary>
        /// 指定した回転中心を基点として、図形を回転させます。
        /// </summary>
        /// <param name="primsRotatePoint">回転する目標となる図形。</param>
        /// <param name="prims">回転に使われる図形。</param>
        /// <param name="parameter">回転に使われる情報。</param>
        private void PartsRotate(Primitives primsRotatePoint, Primitives prims, SettingsProvider parameter)
        {
            // Runs only when all three inputs are non-null and the folder enables rotation points.
            // Each XYZAxis in primsRotatePoint is a pivot; its key decides which shapes turn and
            // which angle parameter is read.
            if (primsRotatePoint != null && prims != null && parameter != null && this.IsPartsRotate == true)
            {
                foreach (string keyName in primsRotatePoint.Keys)
                {
                    XYZAxis xyzaxis = primsRotatePoint[keyName] as XYZAxis;
                    if (xyzaxis != null)
                    {
                        Primitives pl = new Primitives();
                        /*** 多軸の場合(到達点を連結するために) ***/
                        if (keyName.StartsWith("Grp"))
                        {
                            /*** 文字列連結 ***/
                            int i = keyName.IndexOf("_");
                            // For a "Grp" key, the prefix up to and including the first underscore
                            // selects the shapes: "Grp2_5(Axis)" rotates only shapes whose keys
                            // start with "Grp2_". A "Grp" key with no underscore yields an empty
                            // prefix, which every key starts with, so all shapes turn. Other
                            // pivots act on every shape.
                            string gName = keyName.Substring(0, i + 1);

                            /*** 図形からキー名がGnameサーチ ***/
                            /*** Gnameの中から一致したプリミティブ項目を全て格納 ***/
                            foreach (string name in prims.Keys)
                            {
                                if (name.StartsWith(gName))
                                {
                                    pl.Add(name, prims[name]);
                                }
                            }

                        }
                        else
                        {
                            /*** 単軸のキー名設定 ***/
                            pl = prims;
                        }

                        /*** 回転させる [到達点(XYZAxis)、プリミティブ項目しか回転しない] ***/

                        /* プリミティブ項目の末尾の番号(""内は)でサーチをかける */
                        int no = 0;
                        //  (番号を取得するための検索開始点)		
                        int numberSearchBeginNumber = keyName.LastIndexOf("_");
                        // (番号+削除文字を取得するための検索開始点)
                        int numberAndTextSearchBeginNumber = keyName.LastIndexOf("(");
                        // The angle's number sits between the last "_" and the last "(":
                        // "Grp2_5(Axis)" reads 5 and fetches "回転角度5". Without that pattern no
                        // stays 0 and "回転角度0" is used. A missing angle defaults to 0.0, which
                        // skips the rotation.
                        if (0 <= numberSearchBeginNumber && numberSearchBeginNumber < numberAndTextSearchBeginNumber)
                        {
                            no = Math.StringConvert.ToInt32(keyName.Substring(numberSearchBeginNumber + 1, numberAndTextSearchBeginNumber - numberSearchBeginNumber - 1));
                        }

                        double theta = parameter.GetDouble(string.Format("{0}{1}", "回転角度", no), 0.0);

                        if (theta != 0.0) 
                        {
                            /*** 回転させる場合 ***/

                            /* 回転させるステップ */
                            Point currentPoint = xyzaxis.BasePoint;
                            // Each selected shape is moved so the pivot's BasePoint sits at the
                            // origin, rotated by theta about the pivot's Z axis, then moved back,
                            // which rotates it about the pivot point. Shapes change in place, so
                            // several pivots can act on the same shape in turn.
                            Matrix Mat = Matrix.RotationV(xyzaxis.ZVector, theta);
                            foreach (string name in pl.Keys)
                            {
                                //	プリミティブを基準位置からの始点位置へ移動します。
                                Primitive prim = pl[name];
                                Point pt = -currentPoint;
                                prim.Move(pt);
                                //	プリミティブを回転させます。
                                prim.Rotate(Mat);
                                //	プリミティブを始点位置から接続基準位置へ移動します。
                                prim.Move(currentPoint);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }
        #endregion
        #region 壁付の変更機能

        /// <summary>
        /// 指定した図形の基点を取得します
        /// </summary>
        /// <param name="prims">基点リストを持った図形。</param>
        /// <param name="basePoint">基点リスト。</param>
        private bool TryGetWallSidePrimitivesBasePoint(Primitives prims, ref Point basePoint)
        {
            // プリミティブ項目数を取得します。
            foreach (Primitive prim in prims.Values)
            {
                // Returns the BasePoint of the first Luminaire, in the collection's value order,
                // whose WallSide is non-zero. Other shape types and luminaires with WallSide 0 are
                // skipped. On false, basePoint is left as the caller passed it.
                if (!(prim is Luminaire))
                {
                    continue;
                }
                var value = ((Luminaire)prim);
                if (value.WallSide == 0)
                {
                    continue;
                }
                Point basePoint2 = ((Luminaire)prim).BasePoint;
                basePoint = basePoint2;

                GC.KeepAlive(this);

                return (true);
            }

            return (false);
        }
        /// <summary>
        /// 指定した情報でライトの図形を計算することにより、 壁付表示を行うかを決定するための基点を返す。
        /// </summary>
        /// <param name="prims">行列変換へ適用する図形。</param>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="basePoint">Luminaireの基点。</param>
        private bool TryGetWallSidePrimitivesBasePoint(Primitives prims, PartsAlignmentInfo info, ref Point basePoint)
        {
            // The base point is read twice. The first read, on the untransformed shapes, tests
            // whether a wall-side luminaire exists. The second read comes from a clone moved by
            // the placement info with all three scales set to 1, so the returned point carries the
            // placement without its scaling.
            if (TryGetWallSidePrimitivesBasePoint(prims, ref basePoint))
            {
                // プリミティブ項目の変換
                Primitives primitives = (Primitives)prims.Clone();

                /*** 変換リスト ***/
                PartsAlignmentInfo tmpInfo = info;
                /**************************/
                /*** 倍率を[1]に戻す！ ***/
                tmpInfo.ScaleX = 1.0;
                tmpInfo.ScaleY = 1.0;
                tmpInfo.ScaleZ = 1.0;
                /**************************/

                /*** 1を基準に戻った値と基準位置で図形を更新 ***/
                tmpInfo.MovePrimitives(primitives);

                GC.KeepAlive(this);

                /*** 1を基準に戻った図形リストから再取得 ***/
                TryGetWallSidePrimitivesBasePoint(primitives, ref basePoint);
                return true;
            }
            return false;
        }
        #endregion

        #region ビューマスクを取得します。
        /// <summary>
        /// ビューマスクを取得します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="drawingSurface">図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。追加適用する図面サーフェイスが無い場合はnull。</param>
        /// <param name="single">単線タイプの記号図形ならtrue、そうでなければfalse。</param>
        public Part.ViewMaskFlags GetViewMask(
                PartsAlignmentInfo info,
                IDrawingSurface drawingSurface,
                bool single)
        {
            Part.ViewMaskFlags mask = Part.ViewMaskFlags.None;
            // Group and boss-fix surfaces always use the Shading mask, and interference surfaces
            // the Interference mask, skipping the orientation test. Every other case, including a
            // null surface, picks a face from the placement.
            if (drawingSurface != null && (drawingSurface.Type == DrawingSurfaceType.Group || drawingSurface.Type == DrawingSurfaceType.BossFix))
            {
                mask = Part.ViewMaskFlags.Shading;
            }
            else if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Interference)
            {
                mask = Part.ViewMaskFlags.Interference;
            }
            else
            {
                // Each of the six face directions is transformed by the surface matrix when a
                // surface is given. The one with the largest Z component wins, provided it reaches
                // cos(PartsSettingAngle). If that angle were 30°, the threshold is about 0.866: a
                // TopVector of (0,0,1) selects Top, while a best Z of 0.7 selects nothing and
                // takes the fallback below.
                double theta = Calc.PartsSettingAngle;
                double z = System.Math.Cos(Angle.ToRadian(theta));
                Part.ViewMaskFlags viewMask = Part.ViewMaskFlags.None;
                Point normal = new Point();
                for (int i = 0; i < 6; i++)
                {
                    switch (i)
                    {
                    case 0:
                        normal = info.RightVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Right : Part.ViewMaskFlags.SingleRight);
                        break;

                    case 1:
                        normal = info.LeftVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Left : Part.ViewMaskFlags.SingleLeft);
                        break;

                    case 2:
                        normal = info.FrontVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Front : Part.ViewMaskFlags.SingleFront);
                        break;

                    case 3:
                        normal = info.BackVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Back : Part.ViewMaskFlags.SingleBack);
                        break;

                    case 4:
                        normal = info.TopVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Top : Part.ViewMaskFlags.SingleTop);
                        break;

                    case 5:
                        normal = info.BottomVector;
                        viewMask = (!single ? Part.ViewMaskFlags.Bottom : Part.ViewMaskFlags.SingleBottom);
                        break;
                    }

                    if (drawingSurface != null)
                    {
                        var matrix = drawingSurface.TransformMatrix;
                        normal *= matrix;
                    }
                    double t = normal.Z;
                    // Using >= and raising z to t means ties go to the later face, in the order
                    // right, left, front, back, top, bottom.
                    if (t >= z)
                    {
                        mask = viewMask;
                        z = t;
                    }
                }
            }
            // Single mode: no face gives SingleOther, and Vector is added unless the face is
            // SingleLeft or SingleRight. For a plane-view item that faces none of the four sides,
            // the Top or Bottom flags found among its shapes are added, or Other when there are
            // none.
            if (single)
            {
                mask = mask != Part.ViewMaskFlags.None ? mask : Part.ViewMaskFlags.SingleOther;
                if ((mask & (Part.ViewMaskFlags.SingleLeft | Part.ViewMaskFlags.SingleRight)) == 0)
                {
                    mask |= Part.ViewMaskFlags.Vector;
                }
                if (this.Parts != null && (mask & (Part.ViewMaskFlags.SingleLeft | Part.ViewMaskFlags.SingleRight | Part.ViewMaskFlags.SingleFront | Part.ViewMaskFlags.SingleBack)) == 0 && this.IsPlaneViewInSingle)
                {
                    Part.ViewMaskFlags viewMask = this.CheckPrimitiveByViewMasks(new Part.ViewMaskFlags[]
                    {
                        Part.ViewMaskFlags.Top,
                        Part.ViewMaskFlags.Bottom
                    });
                    if (viewMask != Part.ViewMaskFlags.None)
                    {
                        mask |= viewMask;
                    }
                    else
                    {
                        mask |= Part.ViewMaskFlags.Other;
                    }
                }
            }
            else
            {
                // Double-line mode: no face gives Other. The 3D-overlap option or the
                // "PartsRegistPreview.3D" parameter adds Other alongside the chosen face, and
                // Vector is added unless the face is Left or Right. An upright placement facing
                // Top with neither option set ends as Top | Vector. With no face flag and
                // plane-view drawing, the shapes' Top or Bottom flags are added.
                mask = ((mask != Part.ViewMaskFlags.None) ? mask : Part.ViewMaskFlags.Other);
                if (Application.PartsOptionSettings.OverlapParts3D || Application.Parameters.GetBoolean("PartsRegistPreview.3D", false))
                {
                    mask |= Part.ViewMaskFlags.Other;
                }
                if ((mask & (Part.ViewMaskFlags.Left | Part.ViewMaskFlags.Right)) == 0)
                {
                    mask |= Part.ViewMaskFlags.Vector;
                }
                if ((mask & (Part.ViewMaskFlags.Top | Part.ViewMaskFlags.Bottom | Part.ViewMaskFlags.Left | Part.ViewMaskFlags.Right | Part.ViewMaskFlags.Front | Part.ViewMaskFlags.Back)) == 0 && this.IsPlaneViewInOther)
                {
                    mask |= this.CheckPrimitiveByViewMasks(new Part.ViewMaskFlags[]
                    {
                        Part.ViewMaskFlags.Top,
                        Part.ViewMaskFlags.Bottom
                    });
                }
            }
            return mask;
        }
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="drawingSurface">回転行列を適用する図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。</param>
        /// <param name="single">単線タイプの記号図形ならtrue、そうでなければfalse。</param>
        public Primitives GetPrimitives(
                PartsAlignmentInfo info,
                ValueParameter valueParameter,
                IDrawingSurface drawingSurface,
                bool single)
        {
            /** ビューマスクを取得 **/
            Part.ViewMaskFlags mask = GetViewMask(info, drawingSurface, single);

            // Picks the view mask from the placement and surface, then delegates to the overload
            // that attaches the placement; single switches to the Single face flags.
            return (this.GetPrimitives(info, mask, valueParameter, drawingSurface));
        }
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="drawingSurface">回転行列を適用する図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。</param>
        public Primitives GetPrimitives(
                PartsAlignmentInfo info,
                ValueParameter valueParameter,
                IDrawingSurface drawingSurface)
        {
            // ビューマスクを取得します。
            Part.ViewMaskFlags mask = this.GetViewMask(info, drawingSurface, false);

            // Double-line variant of the overload above: the view mask is chosen with single
            // false.
            return this.GetPrimitives(info, mask, valueParameter, drawingSurface);
        }

        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="drawingSurface">回転行列を適用する図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。</param>
        /// <param name="single">単線タイプの記号図形ならtrue、そうでなければfalse。</param>
        public Primitives GetPrimitives(
                PartsAlignmentInfo info,
                IDrawingSurface drawingSurface,
                bool single)
        {
            // ビューマスクを取得します。
            Part.ViewMaskFlags mask = this.GetViewMask(info, drawingSurface, single);

            // Same as the overload with a ValueParameter, passing null for it.
            return (this.GetPrimitives(info, mask, null, drawingSurface));
        }
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="drawingSurface">回転行列を適用する図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。</param>
        public Primitives GetPrimitives(
                PartsAlignmentInfo info,
                IDrawingSurface drawingSurface)
        {
            // ビューマスクを取得します。
            Part.ViewMaskFlags mask = this.GetViewMask(info, drawingSurface, false);

            // Double-line form without parameters: the mask is chosen with single false and a null
            // ValueParameter is passed.
            return this.GetPrimitives(info, mask, null, drawingSurface);
        }
        #endregion
        #region パーツ項目を作図する為の一覧を返します。
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="mask">取得する図形ビューマスク。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        public Primitives GetPrimitives(
                PartsAlignmentInfo info,
                Part.ViewMaskFlags mask,
                ValueParameter valueParameter)
        {
            // プリミティブ項目を取得します。
            Primitives prims = this.GetPrimitives(mask, null, valueParameter);
            // Fetches the shapes for the mask with no name filter. Each shape then receives the
            // same rotation matrix, overall and per-axis scales, the three reverse flags and the
            // placement point through SetPartsAlignmentInfo.
            foreach (Primitive prim in prims.Values)
            {
                // プリミティブ項目の変換情報を設定します。
                Matrix r = info.RotateMatrix;
                prim.SetPartsAlignmentInfo(r, info.Scale, info.ScaleX, info.ScaleY, info.ScaleZ, info.ReverseX, info.ReverseY, info.ReverseZ, info.Point);
            }

            GC.KeepAlive(this);

            return prims;
        }
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="mask">取得する図形ビューマスク。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        public Primitives GetPrimitives(Part.ViewMaskFlags mask, ValueParameter valueParameter)
        {
            // Shapes for the mask with no name filter; the placement is not applied here.
            return GetPrimitives(mask, null, valueParameter);
        }
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="mask">取得する図形ビューマスク。</param>
        public Primitives GetPrimitives(Part.ViewMaskFlags mask)
        {
            // Shapes for the mask with neither a name filter nor parameters.
            return GetPrimitives(mask, null, null);
        }
        #endregion
        #region 指定したパーツ図形項目名一覧に該当する項目の図形を返します。
        /// <summary>
        /// 指定したパーツ図形項目名一覧に該当する項目の図形を返します。
        /// </summary>
        /// <param name="primitiveNames">パーツ図形項目名一覧。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        public Primitives GetPrimitives(string[] primitiveNames, ValueParameter valueParameter)
        {
            // Name filter only: mask None is passed with the names. GetChainedItemPoint,
            // GetSearchDatas and IsSupportMultiRoute make the same call directly.
            return GetPrimitives(Part.ViewMaskFlags.None, primitiveNames, valueParameter);
        }
        #endregion

        #region 照明系図形配置座標を指定におけるパーツ図形一覧を返します。
        /// <summary>
        /// 照明系図形配置座標を指定におけるパーツ図形一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="drawingSurface">図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。追加適用する図面サーフェイスが無い場合はnull。</param>
        /// <param name="single">単線タイプの記号図形ならtrue、そうでなければfalse。</param>
        public Primitives GetPrimitivesElectricSymbolOfCG(
                PartsAlignmentInfo info,
                ValueParameter valueParameter,
                IDrawingSurface drawingSurface,
                bool single)
        {
            // Chooses the face the same way GetViewMask does in its orientation test, but never
            // uses the Shading or Interference surface masks. It never adds the plane-view or
            // 3D-overlap flags; only the None fallback and the Vector flag are applied before the
            // shapes are fetched.
            Part.ViewMaskFlags mask = Part.ViewMaskFlags.None;

            double theta = Calc.PartsSettingAngle;
            double z = System.Math.Cos(Angle.ToRadian(theta));

            Part.ViewMaskFlags viewMask = Part.ViewMaskFlags.None;

            Point normal = new Point();
            for (int i = 0; i < 6; i++)
            {
                switch (i)
                {
                case 0:
                    normal = info.RightVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Right : Part.ViewMaskFlags.SingleRight);
                    break;
                case 1:
                    normal = info.LeftVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Left : Part.ViewMaskFlags.SingleLeft);
                    break;
                case 2:
                    normal = info.FrontVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Front : Part.ViewMaskFlags.SingleFront);
                    break;
                case 3:
                    normal = info.BackVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Back : Part.ViewMaskFlags.SingleBack);
                    break;
                case 4:
                    normal = info.TopVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Top : Part.ViewMaskFlags.SingleTop);
                    break;
                case 5:
                    normal = info.BottomVector;
                    viewMask = (!single ? Part.ViewMaskFlags.Bottom : Part.ViewMaskFlags.SingleBottom);
                    break;
                }

                if (drawingSurface != null)
                {
                    normal *= drawingSurface.TransformMatrix;
                }
                double t = normal.Z;
                if (t >= z)
                {
                    mask = viewMask;
                    z = t;
                }
            }

            if (single)
            {
                mask = (mask != Part.ViewMaskFlags.None) ? mask : Part.ViewMaskFlags.SingleOther;
                if ((mask & (Part.ViewMaskFlags.SingleLeft | Part.ViewMaskFlags.SingleRight)) == 0)
                {
                    mask |= Part.ViewMaskFlags.Vector;
                }
            }
            else
            {
                mask = (mask != Part.ViewMaskFlags.None) ? mask : Part.ViewMaskFlags.Other;
                if ((mask & (Part.ViewMaskFlags.Left | Part.ViewMaskFlags.Right)) == 0)
                {
                    mask |= Part.ViewMaskFlags.Vector;
                }
            }

            // プリミティブ項目を取得します。
            Primitives prims = this.GetPrimitives(info, mask, valueParameter, drawingSurface);

            GC.KeepAlive(this);

            return prims;
        }
        #endregion

        #region パーツ項目を作図する為の一覧を返します。
        /// <summary>
        /// パーツ項目を作図する為の一覧を返します。
        /// </summary>
        /// <param name="info">設置時の図形の位置を表す情報。</param>
        /// <param name="valueParameter">適用パラメータ。</param>
        /// <param name="drawingSurface">図面サーフェイスのＩｄｒａｗｉｎｇＳｕｒｆａｃｅインターフェイス。追加適用する図面サーフェイスが無い場合はnull。</param>
        /// <param name="mask">取得する図形ビューマスク。</param>
        public Primitives GetPrimitivesMachineCEQ(
                PartsAlignmentInfo info,
                ValueParameter valueParameter,
                IDrawingSurface drawingSurface,
                Part.ViewMaskFlags mask)
        {
	        // Fetches the shapes with the info's point emptied and its vector and normal reset to
	        // the X and Z axes. For a Viewport surface, those axes are first mapped through its
	        // reverse transform.
	        PartsAlignmentInfo tmpInfo	= info;
	        tmpInfo.Vector	= Point.XVector;
	        tmpInfo.Normal	= Point.ZVector;
	        tmpInfo.Point	= Point.Empty;

	        var vp = drawingSurface as Viewport;
	        if (vp != null) {
		        Point	vector	= Point.XVector	* vp.TransformReverseMatrix;
		        Point	normal	= Point.ZVector	* vp.TransformReverseMatrix;

		        tmpInfo.Vector	= vector;
		        tmpInfo.Normal	= normal;
	        }

	        // nextPrims is returned even when the mask matches no branch, so a combined mask such
	        // as Top | Vector gives an empty collection.
	        Primitives nextPrims	= new Primitives();
	        Primitives prims = this.GetPrimitives(tmpInfo, mask, valueParameter,drawingSurface);
	        // Each face is turned before re-keying: Front by -90 about the mapped X axis; Right by
	        // -90 about X then -90 about Y; Left by -90 about X then +90 about Y; Back by -90
	        // about X then 180 about Y; Bottom by 180 about X; Top as is. Suffixes such as "_TOP"
	        // and "_FRONT" keep keys from different faces distinct.
	        if (mask == Part.ViewMaskFlags.Top) {
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_TOP",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Front) {
		        var rot = vp.TransformReverseMatrix;
		        Matrix matrix = Matrix.RotationV(Point.XVector * rot, -90);
		        foreach (string key in prims.Keys) {
			        var prim = prims[key];
			        prim.Rotate(matrix);
		        }
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_FRONT",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Right) {
		        var rot = vp.TransformReverseMatrix;
		        Matrix matrix1 = Matrix.RotationV(Point.XVector * rot, -90);
		        var rot2 = vp.TransformReverseMatrix;
		        Matrix matrix2 = Matrix.RotationV(Point.YVector * rot2, -90);

		        foreach (string key in prims.Keys) {
			        Primitive prim = prims[key];
			        prim.Rotate(matrix1);
			        prim.Rotate(matrix2);
		        }
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_RIGHT",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Left) {
		        var rot = vp.TransformReverseMatrix;
		        Matrix matrix1 = Matrix.RotationV(Point.XVector * rot, -90);
		        var rot2 = vp.TransformReverseMatrix;
		        Matrix matrix2 = Matrix.RotationV(Point.YVector * rot2, 90);

		        foreach (string key in prims.Keys) {
			        Primitive prim = prims[key];
			        prim.Rotate(matrix1);
			        prim.Rotate(matrix2);
		        }
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_LEFT",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Back) {
		        var rot = vp.TransformReverseMatrix;
		        Matrix matrix1 = Matrix.RotationV(Point.XVector * rot, -90);
		        var rot2 = vp.TransformReverseMatrix;
		        Matrix matrix2 = Matrix.RotationV(Point.YVector * rot2, 180);

		        foreach (string key in prims.Keys) {
			        Primitive prim = prims[key];
			        prim.Rotate(matrix1);
			        prim.Rotate(matrix2);
		        }
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_BACK",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Bottom) {
		        var rot = vp.TransformReverseMatrix;
		        Matrix matrix = Matrix.RotationV(Point.XVector * rot, 180);
		        foreach (string key in prims.Keys) {
			        Primitive prim = prims[key];
			        prim.Rotate(matrix);
		        }
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_BOTTOM",	prims[key]);
		        }
	        } else if (mask == Part.ViewMaskFlags.Shading || mask == Part.ViewMaskFlags.Other) {
		        foreach (string key in prims.Keys) {
			        nextPrims.Add(key + "_OTHER",	prims[key]);
		        }
	        }

            GC.KeepAlive(this);

            return (nextPrims);
        }
        #endregion

        #region パーツ項目から親を含めたツリーが作る図形基本点の図形項目一覧を返します。
        /// <remarks>
        /// パーツ項目から親を含めたツリーが作る図形基本点の図形項目一覧を返します。
        /// </remarks>
        public List<int> GetTreeOrders()
        {
            // Builds the index path from the tree root to this item: each ancestor's index within
            // its parent, root side first, then the item's position in its folder. The tree
            // language comes from the folder ID's second segment when the first segment is "GUID";
            // otherwise the default language is used.
            List<int> treeOrders = new List<int>();

            SpotPartsTreeLanguage language = Application.SpotPartsTreeDefaultLanguage;
            string[] parts = this.PartsID.FolderFullID.Split(new char[] { '\\' });
            if (parts.Length > 1)
            {
                if (parts[0] == "GUID")
                {
                    language = PartsSheet.GetLanguage(parts[1]);
                }
            }

            /**** フルIDから名称データ取得 */
            SpotPartsTreeItem treeItem 
                = Application.get_SpotPartsTreeItemsSystem(language).FindPartsAndDatas(this.PartsID.FolderFullID);
            // An exact folder-ID match is tried first, then FindRoute. If both fail, the list is
            // returned empty, without the folder index.
            if (treeItem == null)
            {
                /** パーツフォルダのフルIDが一致しなかった場合は名称だけで取得 */
                treeItem = Application.get_SpotPartsTreeItemsSystem(language).FindRoute(this.PartsID.FolderFullID);
                if (treeItem == null)
                {
                    GC.KeepAlive(this);

                    return treeOrders;
                }
            }

            SpotPartsTree parentTree = treeItem.Parent;
            if (parentTree != null)
            {
                // Trace with root, A (index 1), B (index 2) and the tree item (index 3). This line
                // adds 3, the loop adds 2 for B and 1 for A, and it stops at the root, whose
                // parent is null. Reverse gives [1, 2, 3], and the folder's index of ItemID is
                // appended last.
                treeOrders.Add(parentTree.FindTreeItemIndex(treeItem));
            }

            SpotPartsTree tree = treeItem.Parent;
            if (tree != null)
            {
                do
                {
                    SpotPartsTree parentTree2 = tree.Parent;
                    if (parentTree2 != null)
                    {
                        treeOrders.Add(parentTree2.FindTreeIndex(tree));
                    }
                    tree = tree.Parent;
                } while (tree != null);
            }

            treeOrders.Reverse();

            // ここでパーツ情報を見ている
            PartsFolder parentFolder = this.ParentFolder;
            if (parentFolder != null)
            {
                treeOrders.Add(parentFolder.FindIndex(this.ItemID));
            }

            GC.KeepAlive(this);

            return treeOrders;
        }
        #endregion
        #region 作図用のシステム項目名一覧を返します。
        /// <summary>
        /// 作図用のシステム項目名一覧を返します。
        /// </summary>
        public StringCollection GetSystemPropertyKeys()
        {
            // Six fixed keys always lead the list in this order, even if the item lacks them.
            // Every other key from the merged key list follows unless its type resolves to
            // ReadWrite; keys with no known type are kept.
            StringCollection keys = new StringCollection();

            keys.Add("型番");
            keys.Add("名称");
            keys.Add("大分類");
            keys.Add("中分類");
            keys.Add("小分類");
            keys.Add("ViewType");

            foreach (string key in this.GetPropertyKeys())
            {
                if (!keys.Contains(key))
                {
                    PartsDataTypes type = PartsDataTypes.None;
                    if (this.TryGetPropertyType(key, ref type)
                        && type == PartsDataTypes.ReadWrite)
                    {
                        continue;
                    }
                    keys.Add(key);
                }
            }

            GC.KeepAlive(this);

            return keys;
        }
        #endregion

        #region 単線用の文字情報が存在する図形一覧を返します。
        /// <summary>
        /// 単線用の文字情報が存在する図形一覧を返します。
        /// </summary>
        /// <param name="isDesignSymbolMode">単線記号モードならtrue。</param>
        public Primitives GetSingleTextPrimitives(bool isDesignSymbolMode)
        {
            // Design-symbol mode takes Text shapes straight from Parts, following the parametric
            // redirect, with no view filtering. Otherwise GetPrimitives is asked for the Single
            // view mask. Either way only Text instances are kept, under their original keys.
            Primitives primitives = new Primitives();
            if (isDesignSymbolMode)
            {
                Dictionary<string, Part> parts = this.Parts;

                if (parts == null)
                {
                    return (primitives);
                }

                foreach (string key in parts.Keys)
                {
                    Primitive primitive = parts[key].Primitive;
                    if (typeof(Text).IsInstanceOfType(primitive))
                    {
                        primitives.Add(key, primitive);
                    }
                }
            }
            else
            {
                Primitives prims = this.GetPrimitives(Part.ViewMaskFlags.Single, null, null);
                foreach (string key in prims.Keys)
                {
                    Primitive prim = prims[key];
                    if (typeof(Text).IsInstanceOfType(prim))
                    {
                        primitives.Add(key, prim);
                    }
                }
            }

            GC.KeepAlive(this);

            return primitives;
        }
        #endregion

        #region 設計項目の互換情報を取得します。
        /// <summary>
        /// 互換記号かのフラグを返します。
        /// </summary>
        public bool IsCompatibleDesignSymbol()
        {
            // A symbol without a "HeightType" property at either level counts as compatible.
            return !this.ContainsProperty("HeightType");
        }
        /// <summary>
        /// 記号が参照するパーツ項目のパーツシステムIDを返します。
        /// </summary>
        public PartsID GetDesignSymbolRefPartsID()
        {
            // An empty or missing "RefPartsID" gives the dummy ID, which IsDummy on that PartsID
            // can detect; otherwise the text is parsed into a PartsID.
            string refPartsID = "";
            if (!this.TryGetPropertyValue("RefPartsID", ref refPartsID))
            {
                refPartsID = "";
            }

            PartsID partsID;
            if (string.IsNullOrEmpty(refPartsID))
            {
                partsID = PartsID.GetDummyPartsID();
            }
            else
            {
                partsID = new PartsID(refPartsID);
            }

            GC.KeepAlive(this);

            return partsID;
        }
        /// <summary>
        /// 記号の既定マトリクスが存在するかのフラグを返します。
        /// </summary>
        public bool ContainsDesignSymbolDefaultMatrix()
        {
            // True when "DefaultMatrix" exists at item or folder level, even if its text would not
            // parse.
            return this.ContainsProperty("DefaultMatrix");
        }
        /// <summary>
        /// 記号の既定マトリクスを返します。
        /// </summary>
        public Matrix GetDesignSymbolDefaultMatrix()
        {
            // A missing or unparsable "DefaultMatrix" gives the identity matrix. With no stored
            // matrix, GetDesignSymbolSizeWH therefore maps width to X and height to Y.
            string propertyValue = "";
            if (!this.TryGetPropertyValue("DefaultMatrix", ref propertyValue))
            {
                propertyValue = "";
            }

            Matrix matrix = default(Matrix);
            if (!Matrix.TryParse(propertyValue, ref matrix))
            {
                Matrix identity = Matrix.Identity;

                GC.KeepAlive(this);

                return identity;
            }

            GC.KeepAlive(this);

            return matrix;
        }
        /// <summary>
        /// 記号のパラメトリックパラメータを返します。
        /// </summary>
        public SettingsProvider GetDesignSymbolParametricParameters()
        {
            // Every merged key starting with "Param." becomes a parameter named by the text after
            // the first dot: "Param.Width" becomes "Width", and "Param.A.B" becomes "A.B".
            SettingsProvider parameters = new SettingsProvider();

            foreach (string key in this.GetPropertyKeys())
            {
                if (!key.StartsWith("Param."))
                {
                    continue;
                }

                string value = "";
                if (!this.TryGetPropertyValue(key, ref value))
                {
                    value = "";
                }

                string name = key.Substring(key.IndexOf(".") + 1);
                parameters.SetValue(name, value);
            }

            GC.KeepAlive(this);

            return parameters;
        }
        /// <summary>
        /// 記号の縮尺別倍率を返します。
        /// </summary>
        public SymbolRatioByViewScale GetDesignSymbolRatioByViewScale()
        {
            // An explicit "SymbolRatioByViewScale" value wins. Otherwise a
            // "SymbolRatioClassification" with the one recognised value returns its preset
            // instance. Any other classification, or none, returns a default-constructed ratio.
            // The W and H variants follow the same order with their own keys and the shared
            // classification.
            if (this.ContainsProperty("SymbolRatioByViewScale"))
            {
                string value = "";
                if (!this.TryGetPropertyValue("SymbolRatioByViewScale", ref value))
                {
                    value = "";
                }

                SymbolRatioByViewScale ratio = SymbolRatioByViewScale.Parse(value);

                GC.KeepAlive(this);

                return ratio;
            }
            if (this.ContainsProperty("SymbolRatioClassification"))
            {
                string classification = "";
                if (!this.TryGetPropertyValue("SymbolRatioClassification", ref classification))
                {
                    classification = "";
                }

                if (classification == "JECA")
                {
                    SymbolRatioByViewScale ratio = SymbolRatioByViewScale.NewInstanceByJECA();

                    GC.KeepAlive(this);

                    return ratio;
                }

                GC.KeepAlive(this);

                return new SymbolRatioByViewScale();
            }
            return new SymbolRatioByViewScale();
        }
        /// <summary>
        /// 記号の幅方向の縮尺別倍率を返します。
        /// </summary>
        public SymbolRatioByViewScale GetDesignSymbolRatioByViewScaleW()
        {
            // Width variant: "SymbolRatioByViewScaleW" first, then the shared classification, then
            // the default ratio.
            if (this.ContainsProperty("SymbolRatioByViewScaleW"))
            {
                string value = "";
                if (!this.TryGetPropertyValue("SymbolRatioByViewScaleW", ref value))
                {
                    value = "";
                }

                SymbolRatioByViewScale ratio = SymbolRatioByViewScale.Parse(value);

                GC.KeepAlive(this);

                return ratio;
            }
            if (this.ContainsProperty("SymbolRatioClassification"))
            {
                string classification = "";
                if (!this.TryGetPropertyValue("SymbolRatioClassification", ref classification))
                {
                    classification = "";
                }

                if (classification == "JECA")
                {
                    SymbolRatioByViewScale ratio = SymbolRatioByViewScale.NewInstanceByJECA();

                    GC.KeepAlive(this);

                    return ratio;
                }

                GC.KeepAlive(this);

                return new SymbolRatioByViewScale();
            }
            return new SymbolRatioByViewScale();
        }
        /// <summary>
        /// 記号の高さ方向の縮尺別倍率を返します。
        /// </summary>
        public SymbolRatioByViewScale GetDesignSymbolRatioByViewScaleH()
        {
            // Height variant: "SymbolRatioByViewScaleH" first, then the shared classification,
            // then the default ratio.
            if (this.ContainsProperty("SymbolRatioByViewScaleH"))
            {
                string value = "";
                if (!this.TryGetPropertyValue("SymbolRatioByViewScaleH", ref value))
                {
                    value = "";
                }

                SymbolRatioByViewScale ratio = SymbolRatioByViewScale.Parse(value);

                GC.KeepAlive(this);

                return ratio;
            }
            if (this.ContainsProperty("SymbolRatioClassification"))
            {
                string classification = "";
                if (!this.TryGetPropertyValue("SymbolRatioClassification", ref classification))
                {
                    classification = "";
                }

                if (classification == "JECA")
                {
                    SymbolRatioByViewScale ratio = SymbolRatioByViewScale.NewInstanceByJECA();

                    GC.KeepAlive(this);

                    return ratio;
                }

                GC.KeepAlive(this);

                return new SymbolRatioByViewScale();
            }
            return new SymbolRatioByViewScale();
        }
        /// <summary>
        /// 記号の照明率を返します。
        /// </summary>
        public UtilizationFactor GetDesignSymbolUtilizationFactor()
        {
            // A missing "Lp_UtilFactor" is passed to UtilizationFactor.Parse as an empty string.
            string propertyValue = "";
            if (!this.TryGetPropertyValue("Lp_UtilFactor", ref propertyValue))
            {
                propertyValue = "";
            }

            UtilizationFactor factor = UtilizationFactor.Parse(propertyValue);

            GC.KeepAlive(this);

            return factor;
        }
        /// <summary>
        /// 記号の非常照明データを返します。
        /// </summary>
        public EmergencyLightingItemList GetDesignSymbolEmergencyLightingData()
        {
            // Returns null when "Lp_EmergencyLighting.Count" is absent or converts to a negative
            // number, as with the "-1" that GetDesignSymbolPartsProperties writes when there is no
            // data. Otherwise every merged key starting with "Lp_EmergencyLighting" is copied
            // under its full name and read with the "Lp_" prefix.
            if (!this.ContainsProperty("Lp_EmergencyLighting.Count"))
            {
                return null;
            }

            string countValue = "";
            if (!this.TryGetPropertyValue("Lp_EmergencyLighting.Count", ref countValue))
            {
                countValue = "";
            }

            if (Math.StringConvert.ToInt32(countValue) < 0)
            {
                GC.KeepAlive(this);

                return null;
            }

            SettingsProvider settings = new SettingsProvider();
            foreach (string key in this.GetPropertyKeys())
            {
                if (!key.StartsWith("Lp_EmergencyLighting"))
                {
                    continue;
                }

                string value = "";
                if (!this.TryGetPropertyValue(key, ref value))
                {
                    value = "";
                }

                settings.set_Item(key, value);
            }

            EmergencyLightingItemList items = new EmergencyLightingItemList();
            items.ReadForDesignSymbol(settings, "Lp_");

            GC.KeepAlive(this);

            return items;
        }
        /// <summary>
        /// 記号から作成するパーツのプロパティ値一覧を返します。
        /// </summary>
        /// <param name="refPartsItem">記号が参照するパーツ項目。</param>
        public PartsDatas GetDesignSymbolPartsProperties(PartsItem refPartsItem)
        {
            // Builds the property set for a part created from this symbol, reading this symbol's
            // values plus refPartsItem's stem code and folder class. "名称" and "型番" are ReadWrite,
            // "PartsStemCode" is ReadOnly, and the rest are SystemOnly.
            PartsDatas datas = new PartsDatas();

            string refParametricID = this.GetPropertyValue("RefParametricID");
            if (!string.IsNullOrEmpty(refParametricID))
            {
                datas.SetData("PartsIDParametric", refParametricID, null, PartsDataTypes.SystemOnly);
            }
            datas.SetData("名称", this.ItemName, null, PartsDataTypes.ReadWrite);

            // The type number is used only when "IsSetTypeNumber" is true. An empty result is
            // stored as a single space rather than "", so "型番" is never empty.
            string typeNumber = this.GetBooleanPropertyValue("IsSetTypeNumber", false)
                ? this.GetPropertyValue("TypeNumber")
                : "";
            if (string.IsNullOrEmpty(typeNumber))
            {
                typeNumber = " ";
            }
            datas.SetData("型番", typeNumber, null, PartsDataTypes.ReadWrite);
            datas.SetData("PartsStemCode", refPartsItem.GetPartsStemCode(), "", PartsDataTypes.ReadOnly);

            /** 電気関連の項目 **/
            datas.SetData("電気_配線余長", this.GetPropertyValue("ElExtraLength"), "", PartsDataTypes.SystemOnly);
            datas.SetData("UseElLoadCapacityW", this.GetBooleanPropertyValue("UseElLoadCapacityW", false).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_負荷容量[kW]", Math.StringConvert.ToDouble(this.GetPropertyValue("ElLoadCapacityKW")).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("UseElLoadCapacityKVA", this.GetBooleanPropertyValue("UseElLoadCapacityKVA", false).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_負荷容量[VA]", Math.StringConvert.ToDouble(this.GetPropertyValue("ElLoadCapacityVA")).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_相", this.GetPropertyValue("ElPhase"), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_電圧[V]", Math.StringConvert.ToDouble(this.GetPropertyValue("ElVoltage")).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_運転時の定格電流[A]", Math.StringConvert.ToDouble(this.GetPropertyValue("ElOpeRatedCurrent")).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_運転時の最大電流[A]", Math.StringConvert.ToDouble(this.GetPropertyValue("ElOpeMaxCurrent")).ToString(), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_始動方式_工事区分", this.GetPropertyValue("ElConstructionSection"), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_始動方式", this.GetPropertyValue("ElStartMethod"), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_移動方法", this.GetPropertyValue("MoveWithWire"), "", PartsDataTypes.SystemOnly);
            datas.SetData("電気_自動オフセット", this.GetPropertyValue("IsAutoOffsetForElectricWire"), "", PartsDataTypes.SystemOnly);
            datas.SetData("DefaultMatrix", this.GetPropertyValue("DefaultMatrix"), "", PartsDataTypes.SystemOnly);
            datas.SetData("Aggregate", this.GetPropertyValue("Aggregate"), "", PartsDataTypes.SystemOnly);

            // Aggregate keys and luminaire data are added only when the referenced part's folder
            // class is "Machine" or "UserPart". An empty group key is stored as "Etc", the same
            // fallback GetPartsStemCode uses.
            if (refPartsItem.ParentFolder.ClassName == "Machine" || refPartsItem.ParentFolder.ClassName == "UserPart")
            {
                string groupKey = this.GetPropertyValue("AggregateGroupKey");
                if (string.IsNullOrEmpty(groupKey))
                {
                    datas.SetData("AggregateGroupKey", "Etc", "", PartsDataTypes.SystemOnly);
                }
                else
                {
                    datas.SetData("AggregateGroupKey", groupKey, "", PartsDataTypes.SystemOnly);
                }
                foreach (string key in new string[] { "AggregateGroup1", "AggregateGroup2", "AggregateGroup3" })
                {
                    datas.SetData(key, this.GetPropertyValue(key), "", PartsDataTypes.SystemOnly);
                }

                /** 照明器具の項目 **/
                if (groupKey == "Luminaire")
                {
                    // The luminaire block tests the raw groupKey, so an empty key stored as "Etc"
                    // never enters it.
                    string[] luminaireKeys = new string[] {
                        "Lp_Key",
                        "Lp_H_Name",
                        "Lp_Name1",
                        "Lp_Flux1",
                        "Lp_N1",
                        "Lp_Maint",
                        "Lp_Lamp_Color",
                        "Lp_Wat",
                        "Lp_Sunpo_D",
                        "Lp_Sunpo_W",
                        "Lp_Sunpo_H" };
                    foreach (string key in luminaireKeys)
                    {
                        datas.SetData(key, this.GetPropertyValue(key), "", PartsDataTypes.SystemOnly);
                    }

                    string maker = this.GetPropertyValue("Lp_Maker");
                    bool protectData = this.GetBooleanPropertyValue("Lp_ProtectData", false);
                    datas.SetData("Lp_Maker", maker, "", PartsDataTypes.SystemOnly);
                    datas.SetData("Lp_ProtectData", protectData.ToString(), "", PartsDataTypes.SystemOnly);
                    // Protected maker data is also exposed as a ReadWrite "メーカー名" entry;
                    // unprotected makers are stored only as SystemOnly "Lp_Maker".
                    if (protectData)
                    {
                        datas.SetData("メーカー名", maker, "", PartsDataTypes.ReadWrite);
                    }

                    UtilizationFactor factor = this.GetDesignSymbolUtilizationFactor();
                    if (factor != null)
                    {
                        datas.SetData("Lp_UtilFactor", factor.ToString(), "", PartsDataTypes.SystemOnly);
                    }

                    datas.SetData("AttachmentAngle", this.GetPropertyValue("AttachmentAngle"), "", PartsDataTypes.SystemOnly);

                    EmergencyLightingItemList emergencyLighting = this.GetDesignSymbolEmergencyLightingData();
                    // Items are stored as "Lp_EmergencyLighting0", "Lp_EmergencyLighting1" and so
                    // on, together with the count. Illuminance is kept only when positive;
                    // otherwise its key is removed. No data writes Count "-1", which
                    // GetDesignSymbolEmergencyLightingData reads back as null.
                    if (emergencyLighting != null)
                    {
                        datas.SetData("Lp_EmergencyLighting.Count", emergencyLighting.Count.ToString(), "", PartsDataTypes.SystemOnly);

                        int index = 0;
                        foreach (EmergencyLightingItem item in emergencyLighting)
                        {
                            datas.SetData("Lp_EmergencyLighting" + index.ToString(), item.ToString(), "", PartsDataTypes.SystemOnly);
                            index++;
                        }

                        string illuminanceKey = "Lp_EmergencyLighting.Illuminance";
                        if (emergencyLighting.Illuminance > 0f)
                        {
                            datas.SetData(illuminanceKey, emergencyLighting.Illuminance.ToString(), "", PartsDataTypes.SystemOnly);
                        }
                        else
                        {
                            datas.Remove(illuminanceKey);
                        }
                    }
                    else
                    {
                        datas.SetData("Lp_EmergencyLighting.Count", "-1", "", PartsDataTypes.SystemOnly);
                    }
                }
            }

            // Entries are reordered by Application.PropertyPartsOrder before the set is returned.
            datas.Sort(Application.PropertyPartsOrder);

            GC.KeepAlive(this);

            return datas;
        }
        /// <summary>
        /// 設備機器またはユーザー分類のエンティティタイプかのフラグを返します。
        /// </summary>
        public bool IsMachineOrUserPartEntityType()
        {
            // This and the following entity-type checks delegate to the folder without a null test
            // on ParentFolder.
            bool b = this.ParentFolder.IsMachineOrUserPartEntityType();

            GC.KeepAlive(this);

            return b;
        }
        /// <summary>
        /// 電気プロパティを持つエンティティタイプかのフラグを返します。
        /// </summary>
        public bool IsElectricPropertiesEntityType()
        {
            bool b = this.ParentFolder.IsElectricPropertiesEntityType();

            GC.KeepAlive(this);

            return b;
        }
        /// <summary>
        /// マーク追加が可能なエンティティタイプかのフラグを返します。
        /// </summary>
        public bool IsAddMarkAvailableEntityType()
        {
            bool b = this.ParentFolder.IsAddMarkAvailableEntityType();

            GC.KeepAlive(this);

            return b;
        }
        /// <summary>
        /// ボックス付き吹出口のエンティティタイプかのフラグを返します。
        /// </summary>
        public bool IsDiffuserWithBoxEntityType()
        {
            bool b = this.ParentFolder.IsDiffuserWithBoxEntityType();

            GC.KeepAlive(this);

            return b;
        }
        /// <summary>
        /// 縮尺別倍率を使用するエンティティタイプかのフラグを返します。
        /// </summary>
        public bool IsUseSymbolRatioByViewScaleEntityType()
        {
            bool b = this.ParentFolder.IsUseSymbolRatioByViewScaleEntityType();

            GC.KeepAlive(this);

            return b;
        }
        /// <summary>
        /// 記号サイズを返します。
        /// </summary>
        public double GetDesignSymbolSize()
        {
            // Converts the "記号サイズ" text; a missing key is converted from an empty string.
            string propertyValue = "";
            if (!this.TryGetPropertyValue("記号サイズ", ref propertyValue))
            {
                propertyValue = "";
            }

            double size = Math.StringConvert.ToDouble(propertyValue);

            GC.KeepAlive(this);

            return size;
        }
        /// <summary>
        /// 記号の幅を返します。
        /// </summary>
        /// <param name="axis">幅に対応する登録軸。</param>
        public double GetDesignSymbolSizeW(ref SymbolRegisterAxis axis)
        {
            // Computes both sizes and returns the width. When no symbol size is set, it returns
            // 0.0 and leaves axis as passed.
            double sizeW = 0.0;
            SymbolRegisterAxis axisW = SymbolRegisterAxis.None;
            double sizeH = 0.0;
            SymbolRegisterAxis axisH = SymbolRegisterAxis.None;
            if (!this.GetDesignSymbolSizeWH(ref sizeW, ref axisW, ref sizeH, ref axisH))
            {
                return 0.0;
            }

            axis = axisW;

            return sizeW;
        }
        /// <summary>
        /// 記号の幅を返します。
        /// </summary>
        public double GetDesignSymbolSizeW()
        {
            SymbolRegisterAxis axis = SymbolRegisterAxis.None;

            return this.GetDesignSymbolSizeW(ref axis);
        }
        /// <summary>
        /// 記号の高さを返します。
        /// </summary>
        /// <param name="axis">高さに対応する登録軸。</param>
        public double GetDesignSymbolSizeH(ref SymbolRegisterAxis axis)
        {
            // Computes both sizes and returns the height. When no symbol size is set, it returns
            // 0.0 and leaves axis as passed.
            double sizeW = 0.0;
            SymbolRegisterAxis axisW = SymbolRegisterAxis.None;
            double sizeH = 0.0;
            SymbolRegisterAxis axisH = SymbolRegisterAxis.None;
            if (!this.GetDesignSymbolSizeWH(ref sizeW, ref axisW, ref sizeH, ref axisH))
            {
                return 0.0;
            }

            axis = axisH;

            return sizeH;
        }
        /// <summary>
        /// 記号の高さを返します。
        /// </summary>
        public double GetDesignSymbolSizeH()
        {
            SymbolRegisterAxis axis = SymbolRegisterAxis.None;

            return this.GetDesignSymbolSizeH(ref axis);
        }
        /// <summary>
        /// 記号サイズ(X,Y,Z)が設定されているかのフラグを返します。
        /// </summary>
        public bool IsDesignSymbolSizeWH()
        {
            // True as soon as any of SymbolSizeX, SymbolSizeY or SymbolSizeZ converts to a
            // non-zero number. All three zero or missing gives false.
            string[] keys = new string[] { "SymbolSizeX", "SymbolSizeY", "SymbolSizeZ" };
            foreach (string key in keys)
            {
                string propertyValue = "";
                if (!this.TryGetPropertyValue(key, ref propertyValue))
                {
                    propertyValue = "";
                }

                if (Math.StringConvert.ToDouble(propertyValue) != 0.0)
                {
                    GC.KeepAlive(this);

                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// 記号の幅と高さを取得します。
        /// </summary>
        /// <param name="symbolSizeW">記号の幅。</param>
        /// <param name="axisW">幅に対応する登録軸。</param>
        /// <param name="symbolSizeH">記号の高さ。</param>
        /// <param name="axisH">高さに対応する登録軸。</param>
        public bool GetDesignSymbolSizeWH(
            ref double symbolSizeW,
            ref SymbolRegisterAxis axisW,
            ref double symbolSizeH,
            ref SymbolRegisterAxis axisH)
        {
            if (!this.IsDesignSymbolSizeWH())
            {
                return false;
            }

            // The default matrix is inverted, and the X and Y unit vectors are mapped through it
            // to find which registered axis each lies along. With the identity, width is
            // SymbolSizeX (axis X) and height SymbolSizeY (axis Y). If the inverse maps X onto the
            // Y axis, width becomes SymbolSizeY with axis Y. Directions parallel to no tested axis
            // fall back to X for width and Y for height.
            Matrix inverseMatrix = this.GetDesignSymbolDefaultMatrix().Inverse();

            double sizeX = Math.StringConvert.ToDouble(this.GetPropertyValue("SymbolSizeX"));
            double sizeY = Math.StringConvert.ToDouble(this.GetPropertyValue("SymbolSizeY"));
            double sizeZ = Math.StringConvert.ToDouble(this.GetPropertyValue("SymbolSizeZ"));

            /** 幅方向 **/
            Point vectorW = Point.XVector * inverseMatrix;
            if (Point.IsParallel(vectorW, Point.YVector))
            {
                symbolSizeW = sizeY;
                axisW = SymbolRegisterAxis.Y;
            }
            else if (Point.IsParallel(vectorW, Point.ZVector))
            {
                symbolSizeW = sizeZ;
                axisW = SymbolRegisterAxis.Z;
            }
            else
            {
                symbolSizeW = sizeX;
                axisW = SymbolRegisterAxis.X;
            }

            /** 高さ方向 **/
            Point vectorH = Point.YVector * inverseMatrix;
            if (Point.IsParallel(vectorH, Point.XVector))
            {
                symbolSizeH = sizeX;
                axisH = SymbolRegisterAxis.X;
            }
            else if (Point.IsParallel(vectorH, Point.ZVector))
            {
                symbolSizeH = sizeZ;
                axisH = SymbolRegisterAxis.Z;
            }
            else
            {
                symbolSizeH = sizeY;
                axisH = SymbolRegisterAxis.Y;
            }

            GC.KeepAlive(this);

            return true;
        }
        /// <summary>
        /// 記号の幅と高さを取得します。
        /// </summary>
        /// <param name="symbolSizeW">記号の幅。</param>
        /// <param name="symbolSizeH">記号の高さ。</param>
        public bool GetDesignSymbolSizeWH(ref double symbolSizeW, ref double symbolSizeH)
        {
            // Same result without reporting the axes; false, with both sizes untouched, when no
            // symbol size is set.
            SymbolRegisterAxis axisW = SymbolRegisterAxis.None;
            SymbolRegisterAxis axisH = SymbolRegisterAxis.None;

            return this.GetDesignSymbolSizeWH(ref symbolSizeW, ref axisW, ref symbolSizeH, ref axisH);
        }
        #endregion

        /// <summary>
        /// 適用パラメータのクラスを提供します。
        /// </summary>
        public class ValueParameter
        {
            /// <summary>
            /// パラメータを参照します。
            /// </summary>
            public SettingsProvider Parameter;
            /// <summary>
            /// パラメトリックパラメータを参照します。
            /// </summary>
            public SettingsProvider ParametricParameter;
        }

        /// <summary>
        /// 記号登録時の軸を表します。
        /// </summary>
        public enum SymbolRegisterAxis
        {
            None = 0,
            X = 1,
            Y = 2,
            Z = 3,
            /// <summary>
            /// None, Unknown and Unregistered share 0, and X_UP shares 1 with X. Comparisons can't
            /// tell these aliases apart, and Enum.ToString returns one of the names for a shared
            /// value.
            /// </summary>
            Unknown = None, Unregistered = None, X_UP = X,
        }
    } //class PartsItem
    #endregion //パーツ項目
} //namespace ValleLia.Databases
