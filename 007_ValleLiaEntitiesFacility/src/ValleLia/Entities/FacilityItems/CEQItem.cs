/*
 * Holds one scheduled equipment item: its identifying codes, layer and load flags, and one or more
 * category objects (pipe, duct, diffuser, electric, machine, architecture) plus a shared Facility
 * object carrying connections, nodes and box/cell data. Which category reference is non-null
 * decides the item's type, and the many Is… predicates classify the item by combining that type
 * with either the full BECode string or its split parts BECodeT/L/M/S. Clone builds a copy,
 * IsFlange consults the parts lookup of the owning collection, and GetNotchNode and
 * GetBoxSideNeckRectangle walk the Facility connections to neighbouring items to derive a notch
 * node or an opening rectangle. The GC.KeepAlive calls only keep the instance reachable up to that
 * point and do not change any result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 予定品（項目）
    /// </summary>
    [Serializable]
    public class CEQItem
    {
        #region Enum
        /// <summary>
        /// オブジェクトタイプ
        /// </summary>
        public enum ItemTypes
        {
            None,
            Pipe,
            Duct,
            Diffuser,
            Electric,
            Architecture,
            Machine
        }
        #endregion
        #region public value
        public double Version;										        //IFC 各要素の入力バージョン
        public double PsetVersion;                                          //IFCファイルに入っている予定品のバージョン
        public string DataClass;                                            //電気の配管種別　や、看板の看板種別　など
        public string BlockName;                                            //ブロック名　記録用

        public uint LayerID;
        public string IfcLayerName;
        public string IfcTfasSheetName;
        public int LayerNo;                                                 //図面No.     
        public ValleLia.Tools.FromFilderPsetSheetInfo IfcFilderSheetInfo;
        public string LayerName;      	                                    //親レイヤ名　一意　
        public string IfcBaseFloor;
        public Point IfcBaseFloorPoint;
        public bool IsRevitLoad;
        public bool IsInfiPointsLoad;
        public bool IsCreate;					                            //作成時にチェックするためのメンバ
        public bool IsCreateFake;           				                //作成された削減のための偽アイテム
        public bool IsUnion;					                            //統合フラグ
        public bool IsConvert;					                            //置き換えを行うフラグ　置き換え優先で　出力　置き換えの無い場合
        public bool IsDivide;					                            //コンポーネント分割を行うかのフラグ
        public bool IsOther;                                                //未知様式
        public bool IsFlexibleDivide;                                       //フレキシブル分割
        public bool IsUnuonFlange;                                          //フランジ半径統合　排水(MBFT07)を排水(MBFT09)に変換するために全て置き換えしない
        public bool IsPipeOpening;                                          //開口パイプフラグ
        public bool IsError;                                                //エラーフラグ
        public int RelationNo;
        public string CEQNo;                                                //IFCの電気設備品番（Code）
        public string VenderCode;                                           //ベンダー用の予定品コード　現時点　設計レベルのベンダー品番はできないのでIFCのメンバ
        public string VenderVersion;                                        //ベンダー用バージョン　当然　設計入力レベルの情報
        /// <summary>
        /// Which of these category references is non-null decides ItemType and the Is…Item
        /// properties; Facility is not a category but supplies the connection, node, box and cell
        /// data that Entity, GetNotchNode, GetBoxSideNeckRectangle and GetUnionConnectItems read.
        /// </summary>
        public CEQDuctItem Duct;
        public CEQDiffuserItem Diffuser;
        public CEQPipeItem Pipe;
        public CEQElectricItem Electric;
        public CEQMachineItem Machine;
        public CEQFacilityItem Facility;
        public CEQArchitectureItem Architecture;
        /// <summary>
        /// Nothing in this class derives BECodeT/L/M/S from BECode, so whoever sets one form must
        /// keep the other consistent; the predicates below read the full string for some categories
        /// and the split parts for others.
        /// </summary>
        public string BECode;                                               //BECode   
        public string BECodeBefore;                                         //BECode  置き換え前の情報を保存
        /// <summary>
        /// BECode種別
        /// </summary>
        /// <code>A,B,C,,,</code>
        public string BECodeT;
        /// <summary>
        /// BECode大分類
        /// </summary>
        /// <code>50,61,81,,,</code>
        public int BECodeL;
        /// <summary>
        /// BECode中分類
        /// </summary>
        /// <code>01,11,21,,,</code>
        public int BECodeM;
        /// <summary>
        /// BECode小分類
        /// </summary>
        /// <code>06,04,05,,,</code>
        public int BECodeS;
        public string EstimateData;                                         //見積データ表示用
        public CEQPartsList MappingPartsList;                               //エンティティを構成する部材一覧
        /// <summary>
        /// Replacement items inspected by IsConvertCreate; the constructor creates it empty, so it
        /// is non-null unless reassigned.
        /// </summary>
        public List<CEQItem> ConvertItems;
        /// <summary>
        /// Returned by Entity when IsOther is set and no box or cell is present.
        /// </summary>
        public CommonEntity EntityOther;
        #endregion
        public CEQItem()
        {
            ConvertItems = new List<CEQItem>();
            IsCreate = false;
            Duct = null;
            Pipe = null;
            Electric = null;
            Facility = null;
        }

        /// <summary>
        /// Checks run in a fixed priority, so an item holding both Pipe and Duct reports Pipe; an
        /// item that only has Facility reports None. IsFlange uses this value as the parts lookup
        /// key.
        /// </summary>
        public ItemTypes ItemType
        {
            get
            {
                if (Pipe != null) return ItemTypes.Pipe;
                if (Duct != null) return ItemTypes.Duct;
                if (Diffuser != null) return ItemTypes.Diffuser;
                if (Electric != null) return ItemTypes.Electric;
                if (Architecture != null) return ItemTypes.Architecture;
                if (Machine != null) return ItemTypes.Machine;
                return ItemTypes.None;
            }
        }

        /// <summary>
        /// 配管か
        /// </summary>
        public bool IsPipeItem { get { return (Pipe != null); } }
        /// <summary>
        /// ダクトか
        /// </summary>
        public bool IsDuctItem { get { return (Duct != null); } }
        /// <summary>
        /// 空調・換気投込みか
        /// </summary>
        public bool IsDiffuserItem { get { return (Diffuser != null); } }
        /// <summary>
        /// 電気か
        /// </summary>
        public bool IsElectricItem { get { return (Electric != null); } }              //電気
        public bool IsMachineItem { get { return (Machine != null); } }
        /// <summary>
        /// 造作か
        /// </summary>
        public bool IsArchitectureItem { get { return (Architecture != null); } }
        /// <summary>
        /// 点検口のIfc設備品番記載かどうか
        /// </summary>
        public bool IsBox
        {
            get
            {
                // Entity prefers the box's entity whenever this returns true, ahead of the cell
                // and the category entities.
                if (this.Facility == null) return false;
                if (this.Facility.Box == null) return false;
                return (true);
            }
        }
        /// <summary>
        /// 配管ボックスのIfc設備品番記載かどうか
        /// </summary>
        public bool IsExistCellItem
        {
            get
            {
                if (this.Facility == null) return false;
                if (this.Facility.Cell == null) return false;
                return (true);
            }
        }
        /// <summary>
        /// 入力位置からBump込みで接続される要素か
        /// </summary>
        public bool IsBumpEntity
        {
            get
            {
                // Pipe is tested first, so a pipe item never reaches the duct or electric checks;
                // for pipes only the type letter and major class matter, e.g. T "B", L 17 with any
                // M and S counts as bump.
                if (Pipe != null) return (BECodeT == "B" && BECodeL == 17);//Bump込の判定
                if (Duct != null)
                {
                    // Duct and electric items compare the whole BECode string, so the split parts
                    // play no role here.
                    var isBump = (this.BECode == "0706"
                    || this.BECode == "0707"
                    || this.BECode == "0708"
                    || this.BECode == "0803");
                    GC.KeepAlive(this);
                    return (isBump);
                }
                if (Electric != null)
                {
                    var isBump = this.BECode == "D0108";//Bump込の判定
                    GC.KeepAlive(this);
                    return (isBump);
                }
                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>
        /// このアイテムが　置き換えをする　状態であり　置き換え先が　作られたか
        /// </summary>
        public bool IsConvertCreate
        {
            get
            {
                // True only when conversion is requested and at least one non-null entry in
                // ConvertItems has IsCreate set; an empty list or a list of only null or uncreated
                // entries gives false.
                if (IsConvert == true)
                {
                    foreach (var i in ConvertItems)
                    {
                        if (i != null && i.IsCreate == true)
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsWHSizeRevise
        {
            get
            {
                // Applies only to electric items and ignores BECodeM: each listed T/L pair allows
                // a fixed set of minor classes, e.g. T "B", L 2, S 10 is true but S 7 is false,
                // and any T/L pair not listed gives false.
                if (Electric != null)
                {
                    if (BECodeT == "B" && BECodeL == 1)
                    {
                        if (BECodeS == 5 || BECodeS == 6) return true;
                        return false;
                    }
                    if (BECodeT == "B" && BECodeL == 2)
                    {
                        if (BECodeS == 8 || BECodeS == 9 || BECodeS == 10 || BECodeS == 11 || BECodeS == 12 || BECodeS == 13) return true;
                        return false;
                    }
                    if (BECodeT == "C" && BECodeL == 1)
                    {
                        if (BECodeS == 3 || BECodeS == 5 || BECodeS == 7) return true;
                        return false;
                    }
                    if (BECodeT == "D" && BECodeL == 1)
                    {
                        if (BECodeS == 11 || BECodeS == 12 || BECodeS == 13 || BECodeS == 14 || BECodeS == 16) return true;
                        return false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 設備ルートCodeか
        /// </summary>
        public bool IsRouteCode
        {
            get
            {
                // Pipe items accept any code of type "A"; duct items must match one of three full
                // codes; electric items only look at BECodeS == 1, whatever T, L or M hold.
                if (Pipe != null)
                {
                    var boResult = BECodeT == "A";
                    GC.KeepAlive(this);
                    return (boResult);
                }
                if (Duct != null)
                {
                    var boResult = BECode == "0301"   //ガス管　FGFの情報からｶｲﾘも切り出すことが出来る
                       || BECode == "1301"          //水道管
                       || BECode == "1701";             //ダクトルート
                    GC.KeepAlive(this);
                    return (boResult);
                }
                if (Electric != null)
                {
                    return BECodeS == 1;//電線管
                }
                return false;
            }
        }
        /// <summary>
        /// 方形ダクトか
        /// </summary>
        public bool IsRectangleCode {
            get
            {
                if (Duct != null)
                {
                    // Any major class below 11 counts as rectangular, e.g. 10 is true and 11
                    // false; an unset BECodeL of 0 also passes.
                    return BECodeL < 11;//方形ダクト
                }
                if (Diffuser != null)
                {
                    // Diffuser items are rectangular only for the listed major class values; every
                    // other value falls through to false.
                    switch (BECodeL)
                    {
                        case 103:
                        case 104:
                        case 106:
                        case 107:
                        case 109:
                        case 110:
                        case 111:
                            return true;
                    }
                    return false;
                }
                return false;
            }
        }
        /// <summary>
        /// 冷媒管Codeか
        /// </summary>
        public bool IsRefrigerantCode
        {
            get
            {
                if (Pipe != null)
                {
                    // Only pipe items with exactly one of these four full codes count as
                    // refrigerant pipe.
                    var boResult = BECode == "A050104"
                    || BECode == "A050204"
                    || BECode == "A050211"
                    || BECode == "A050221";
                    GC.KeepAlive(this);
                    return (boResult);
                                   }
                GC.KeepAlive(this);
                return false;
            }
        }
        /// <summary>
        /// セルCodeか
        /// </summary>
        public bool IsCellCode
        {
            get
            {
                if (Pipe == null) return false;
                return (BECodeT == "D" && BECodeL == 51);
            }
        }
        /// <summary>
        /// スプリンクラーCodeか
        /// </summary>
        public bool IsSprinklerCode
        {
            get
            {
                // Sprinkler, gauge, plumbing-fitting and metal-fitting tests all need a pipe item
                // and check only the type letter and the major class.
                if (Pipe == null) return false;
                return (BECodeT == "C" && BECodeL == 81);
            }
        }
        /// <summary>
        /// ゲージか
        /// </summary>
        public bool IsGaugeCode
        {
            get
            {
                if (Pipe == null) return false;
                return (BECodeT == "D" && BECodeL == 1);
            }
        }
        /// <summary>
        /// 配管金物か
        /// </summary>
        public bool IsPlumbingFittingsCode
        {
            get
            {
                if (Pipe == null) return false;
                return (BECodeT == "D" && BECodeL == 21);
            }
        }
        /// <summary>
        /// 金属加工品か
        /// </summary>
        public bool IsMetalFittingCode
        {
            get
            {
                if (Pipe == null) return false;
                return (BECodeT == "D" && BECodeL == 31);
            }
        }
        /// <summary>
        /// Uトラップか
        /// </summary>
        public bool IsUTrapCode
        {
            get
            {
                if (Pipe == null) return false;
                // U-trap and drain trap are both subsets of IsPlumbingFittingsCode (T "D", L 21),
                // told apart by the middle class: 6 for U-trap, 4 for drain trap.
                return (BECodeT == "D" && BECodeL == 21 && BECodeM == 6);
            }
        }
        /// <summary>
        /// ドレントラップか
        /// </summary>
        public bool IsDrainTrapCode
        {
            get
            {
                if (Pipe == null) return false;
                return (BECodeT == "D" && BECodeL == 21 && BECodeM == 4);
            }
        }
        /// <summary>
        /// ドレントラップの指定口径か
        /// </summary>
        public bool IsDrainTrapAngleCode
        {
            get
            {
                if (Pipe != null)
                {
                    if (IsDrainTrapCode)
                    {
                        // A drain trap qualifies from minor class 3 upward, e.g. S 2 is false and
                        // S 3 is true.
                        return (BECodeS >= 3);
                    }
                }
                return false;
            }
        }
        public bool IsGauge_OneConnectType
        {
            get
            {
                if (Pipe != null)
                {
                    if (IsGaugeCode)
                    {
                        // Within gauge codes, middle class 1 qualifies only up to minor class 2,
                        // and middle class 2 qualifies for every minor class; e.g. M 1, S 3 is
                        // false while M 2, S 9 is true.
                        switch (BECodeM)
                        {
                            case 1:
                                return (BECodeS <= 2);
                            case 2:
                                return true;
                        }
                        return false;
                    }
                }
                return false;
            }
        }
        public bool IsGauge_BackPipeType
        {
            get
            {
                if (Pipe != null)
                {
                    // Narrows IsGauge_OneConnectType further: middle class 1 now needs exactly
                    // minor class 2, and middle class 2 needs minor class 3 to 6, e.g. M 2, S 7 is
                    // false.
                    if (IsGauge_OneConnectType)
                    {
                        switch (BECodeM)
                        {
                            case 1:
                                if (BECodeS != 2) return false;
                                break;
                            case 2:
                                if (BECodeS <= 2) return false;
                                if (BECodeS >= 7) return false;
                                break;
                            default:
                                return false;
                        }
                        return true;
                    }
                }
                return false;
            }
        }
        public bool IsGauge_BackPipeType_LStem
        {
            get
            {
                // A subset of the back-pipe gauges: only middle class 2 with minor class 3 or 4; M
                // 1, S 2 passes IsGauge_BackPipeType but returns false here.
                if (IsGauge_BackPipeType == false) return false;
                if (BECodeM == 2)
                {
                    if (BECodeS == 3) return true;
                    if (BECodeS == 4) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 線分材の情報を管理するエンティティ
        /// </summary>
        public Entity Entity
        {
            get
            {
                // The order sets priority: box, then cell, then the IsOther entity, then the
                // pipe's joint entity, diffuser, machine and architecture; a duct or electric item
                // without box, cell or IsOther gets null.
                if (IsBox == true) return Facility.Box.Entity;
                if (IsExistCellItem == true) return Facility.Cell.Entity;
                if (IsOther) return (EntityOther);
                CEQPipeItem pipeItem = this.Pipe;
                if (pipeItem != null) return pipeItem.EntityJoint; 
                CEQDiffuserItem diffuserItem = this.Diffuser;
                if (diffuserItem != null) return diffuserItem.Entity;
                CEQMachineItem machineItem = this.Machine;
                if (machineItem != null) return machineItem.Entity;
                CEQArchitectureItem architectureItem = this.Architecture;
                if (architectureItem != null) return architectureItem.Entity;
                return null;
            }
        }
        /// <summary>
        /// Value fields and strings are copied by assignment; any fields not assigned here keep the
        /// new instance's constructor defaults, including an empty ConvertItems list.
        /// </summary>
        public CEQItem Clone()
        {
            CEQItem itemClone = new CEQItem();
            itemClone.Version = Version;
            itemClone.PsetVersion = PsetVersion;
            itemClone.DataClass = DataClass;
            itemClone.BlockName = BlockName;
            itemClone.RelationNo = RelationNo;
            itemClone.CEQNo = CEQNo;
            itemClone.VenderCode = VenderCode;
            itemClone.VenderVersion = VenderVersion;
            itemClone.LayerNo = LayerNo;
            itemClone.LayerID = LayerID;
            itemClone.IfcLayerName = IfcLayerName;
            itemClone.IfcTfasSheetName = IfcTfasSheetName;
            itemClone.LayerName = LayerName;
            itemClone.IfcBaseFloor = IfcBaseFloor;
            itemClone.IsRevitLoad = IsRevitLoad;
            itemClone.IsInfiPointsLoad = IsInfiPointsLoad;
            itemClone.IsCreate = IsCreate;
            itemClone.IsCreateFake = IsCreateFake;
            itemClone.IsError = IsError;
            itemClone.IsUnion = IsUnion;
            itemClone.IsFlexibleDivide = IsFlexibleDivide;
            itemClone.IsConvert = IsConvert;
            itemClone.IsDivide = IsDivide;
            itemClone.IsOther = IsOther;
            itemClone.BECode = BECode;
            itemClone.BECodeBefore = BECodeBefore;
            itemClone.BECodeT = BECodeT;
            itemClone.BECodeL = BECodeL;
            itemClone.BECodeM = BECodeM;
            itemClone.BECodeS = BECodeS;
            itemClone.EstimateData = EstimateData;

            // Duct, Pipe, Electric and Facility are copied through their own Clone methods.
            if (Duct != null) itemClone.Duct = Duct.Clone();
            if (Pipe != null) itemClone.Pipe = Pipe.Clone();
            if (Electric != null) itemClone.Electric = Electric.Clone();
            if (Facility != null) itemClone.Facility = Facility.Clone();
            if (MappingPartsList != null)
            {
                // The clone gets its own CEQPartsList instance, filled from the source with
                // AddRange, so adding or removing entries on one list leaves the other list
                // unchanged.
                var clonePartsList = new CEQPartsList();
                itemClone.MappingPartsList = clonePartsList;
                clonePartsList.AddRange(this.MappingPartsList);
            }
            GC.KeepAlive(this);
            return itemClone;
        }
        /// <summary>
        /// When called through interop the bool return is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFlange(CEQItems items)
        {
            CEQPartsList partsList = null;
            bool boResult = false;
            // The parts lookup is keyed by ItemType and the full BECode; a failed lookup, a null
            // list or an empty list all give false, otherwise the first part decides. items and
            // items.File must be non-null.
            if (items.File.TryGetParts(ItemType, BECode, ref partsList) == true && partsList != null && 0 < partsList.Count)
            {
                boResult = partsList[0].IsFlange;
            }
            GC.KeepAlive(this);
            return boResult;
        }
        public int GetRefrigerantCount()
        {
            // Counts how many of the three pipe sizes have a non-zero first element, giving 0 to
            // 3; e.g. Size1[0] 9.52, Size2[0] 15.88, Size3[0] 0 gives 2. Non-pipe items give 0.
            int count = 0;
            if (Pipe != null)
            {
                // Equivalent to the two if statements below: the count only grows when the size is
                // not near zero.
                count = ValleLia.Math.Calc.IsNearZero(Pipe.Size1[0]) == true ? count : count + 1;
                if (ValleLia.Math.Calc.IsNearZero(Pipe.Size2[0]) == false) count++;
                if (ValleLia.Math.Calc.IsNearZero(Pipe.Size3[0]) == false) count++;
            }
            GC.KeepAlive(this);
            return count;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFlexibleSizeEqual(CEQItem itemNext)
        {
            // itemNext must carry the same category object as this item, because its Pipe, Duct or
            // Electric is dereferenced without a check; values are compared with exact equality,
            // so 100.0 and 100.0000001 differ.
            if (Pipe != null)
            {
                bool boResult = ((Pipe.Size1[0] == itemNext.Pipe.Size1[0]) && (Pipe.Size2[0] == itemNext.Pipe.Size2[0]) && (Pipe.Size3[0] == itemNext.Pipe.Size3[0]));
                GC.KeepAlive(this);
                return boResult;
            }
            if (Duct != null)
            {
                // Duct items are compared only for code "1701", using the "DA" shape value with 0
                // as default; other duct codes skip the electric branch and give false.
                if (BECode == "1701")
                {
                    var boResult = (Duct.ShapeDatas.GetDouble("DA", 0d) == itemNext.Duct.ShapeDatas.GetDouble("DA", 0d));
                    GC.KeepAlive(this);
                    return boResult;
                }
            }
            else if (Electric != null)
            {
                if (BECode == "A0101" || BECode == "A0201")
                {
                    var boResult = Electric.ShapeDatas.GetDouble("DA", 0d) == itemNext.Electric.ShapeDatas.GetDouble("DA", 0d);
                    GC.KeepAlive(this);
                    return boResult;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        public ContainerNode GetNotchNode()
        {
            // Collects the parent item of every linked neighbour found through
            // Facility.ConnectItems; Facility must be non-null, and the same parent can appear
            // twice if two connections lead to it.
            var parents = new List<CEQItem>();
            foreach (var i in this.Facility.ConnectItems)
            {
                if (i != null)
                {
                    if (i.NextItem != null)
                    {
                        if (i.NextItem.Parent != null)
                        {
                            parents.Add(i.NextItem.Parent);
                        }
                    }
                }
            }
            // Only one or two neighbours are handled; none, or three and more, give null.
            if (parents.Count != 1 && parents.Count != 2)
            {
                GC.KeepAlive(this);
                return null;
            }
            List<int> counts = new List<int>();
            ContainerNode nodeToNotch = null;
            // For each neighbour taken as source, with the other as target, first count how many
            // items lie between the source's linking connection and this item.
            if (parents.Count == 2)//管材に挟まれる
            {
                //どちらがどつちか判定
                for (int i = 0; i < parents.Count; i++)
                {
                    var boSource = (i == 0) ? 1 : 0;
                    var itemSource = parents[i];
                    var itemTarget = parents[boSource];

                    CEQConnectItem NODE_LINK_itemSource = null;
                    List<CEQConnectItem> listSource = itemSource.GetUnionConnectItems();
                    List<CEQConnectItem> listTarget = itemTarget.GetUnionConnectItems();

                    foreach (var backup in listSource)
                    {
                        foreach (var target in listTarget)
                        {
                            // With IsUnuonFlange, a source link and target link match when their
                            // next items share one parent; otherwise the source link's next item
                            // must be the target itself.
                            if (this.IsUnuonFlange)
                            {
                                if (backup.NextItem == null || target.NextItem == null) continue;
                                if (backup.NextItem.Parent != target.NextItem.Parent) continue;
                            }
                            else
                            {
                                if (backup.NextItem != target) continue;
                            }

                            NODE_LINK_itemSource = backup;
                            break;
                        }

                        if (NODE_LINK_itemSource != null) break;
                    }

                    // If the two neighbours have no linking connection the whole search gives
                    // null.
                    if (NODE_LINK_itemSource == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                    var itemSourceParent = NODE_LINK_itemSource.Parent as CEQItem;
                    var itemActive = NODE_LINK_itemSource.BackupNextItem.Parent as CEQItem;
                    // Walks item by item from the item behind the source link toward this item,
                    // each time taking the connection slot that does not lead back; e.g. source →
                    // A → this gives count 2, and a link straight to this gives 1. Each visited
                    // item needs Facility with at least two ConnectItems.
                    int count = 1;
                    while (itemActive != null && itemActive != this)
                    {
                        CEQItem next = null;
                        for (int c = 0; c < 2; c++)
                        {
                            var link = itemActive.Facility.ConnectItems[c];
                            if (link == null) continue;
                            if (link.BackupNextItem == null) continue;
                            var itemBackup = link.BackupNextItem.Parent as CEQItem;
                            if (itemBackup == itemSourceParent) continue;
                            next = itemBackup;
                        }
                        itemSourceParent = itemActive;
                        itemActive = next; count++;
                        if (next == null) break;
                    }
                    counts.Add(count);
                }
                //どちらがどの方向へ伸びるのかを判定
                List<ContainerNode> rdNodes = new List<ContainerNode>();
                {
                    for (int i = 0; i < counts.Count; i++)
                    {
                        var boSource = (i == 0) ? 1 : 0;
                        CEQItem itemSource = parents[i];
                        CEQItem itemTarget = parents[boSource];
                        // Second phase: for each neighbour, use its count as an index into the
                        // routes leaving the neighbour's node and look for a route that reaches
                        // the other neighbour's node.
                        ContainerNode nodeBase = itemSource.Facility.Node;
                        if (nodeBase == null) continue;

                        int repeat = counts[i];
                        //行先判定
                        int count = nodeBase.ParentNodeCount + nodeBase.BranchNodeCount;
                        for (int c = 0; c < count; c++)
                        {
                            var nodes = nodeBase.GetNodesToRouteNode(c);//ルートノードを起点に
                            if (nodes == null) continue;
                            for (int k = 0; k < nodes.Count; k++)
                            {
                                // Chip and proxy movement nodes are dropped first, so the counted
                                // index refers only to the remaining nodes on the route.
                                if (nodes[k].Movement is MvChip || nodes[k].Movement is MvProxy)
                                {
                                    nodes.RemoveAt(k); k--;
                                }
                            }
                            if (nodes.Count <= repeat) continue;

                            // The target's node must lie at or after the counted index; then the
                            // node at that index is taken and the walk moves back toward index 0
                            // until a notch movement is found.
                            for (int n = repeat; n < nodes.Count; n++)
                            {
                                //nodeSourceからの移動がtarge
                                if (nodes[n] == itemTarget.Facility.Node)
                                {
                                    ContainerNode nodeNotch = nodes[repeat];
                                    int layer = repeat;
                                    // E.g. repeat 2 with nodes[1] a notch yields nodes[1]; if no
                                    // notch lies between, the walk stops at nodes[0], which is
                                    // added even though it is not a notch.
                                    while (nodeNotch.Movement is MvNotch == false)
                                    {
                                        if (1 <= layer) layer--;
                                        else break;
                                        nodeNotch = nodes[layer];
                                        if (nodeNotch.Movement is MvNotch) break;
                                    }
                                    rdNodes.Add(nodeNotch);
                                    break;
                                }
                            }
                        }
                    }

                    // Every candidate from every route must be the same node; any mismatch gives
                    // null, and no candidates leave the result null.
                    if (rdNodes.Count != 0)
                    {
                        ContainerNode nodeMain = rdNodes[0];
                        for (int i = 1; i < rdNodes.Count; i++)
                        {
                            if (nodeMain != rdNodes[i])
                            {
                                GC.KeepAlive(this);
                                return null;
                            }
                        }
                        nodeToNotch = nodeMain;
                    }
                }
            }
            else if (parents.Count == 1 && parents[0].Facility.Node != null)//片方のパラレルが自身で直の可能性を考慮
            {
                //自身から一番近い地点を取得すれば場合分けの必要性無し

                double distance = 0;
                // Single-neighbour case: among the neighbour's parent and branch nodes, pick the
                // one whose route's first remaining node lies nearest this item's
                // Facility.BasePoint. repeat -1 marks no pick yet, so the first candidate is
                // always taken, and the strict comparison keeps the earlier index on a tie.
                int repeat = -1;

                for (int k = 0; k < parents[0].Facility.Node.ParentNodeCount + parents[0].Facility.Node.BranchNodeCount; k++)
                {
                    var nodes = parents[0].Facility.Node.GetNodesToNotchNodeOfNodeSide(parents[0].Facility.Node.get_Node(k));//ルートノードを起点に
                    if (nodes == null) continue;
                    for (int c = 0; c < nodes.Count; c++)
                    {
                        if (nodes[c].Movement is MvChip || nodes[c].Movement is MvProxy)
                        {
                            nodes.RemoveAt(c); c--;
                        }
                    }
                    if (nodes.Count == 0) continue;
                    Point point = nodes[0].Movement.OrignPoint;
                    var distanceNext = Facility.BasePoint.Distance(point);
                    if (repeat == -1 || distanceNext < distance)
                    {
                        repeat = k;
                        distance = distanceNext;
                    }
                }
                if (repeat != -1)
                {
                    // The result is the neighbour's adjacent node at the chosen index, not a node
                    // taken from the route; a single neighbour without a node leaves the result
                    // null.
                    nodeToNotch = parents[0].Facility.Node.get_Node(repeat);
                }
            }

            GC.KeepAlive(this);
            return nodeToNotch;
        }

        public Rectangle GetBoxSideNeckRectangle()
        {
            // Codes of neighbouring items that make this duct's far end count as the opening side.
            var neckNames = new List<string>();
            neckNames.Add("1011");//風雨突出(給気)
            neckNames.Add("1012");//風雨突出(排気)
            neckNames.Add("1021");//風雨突出(上)
            neckNames.Add("1022");//風雨突出(下)
            neckNames.Add("1031");//風雨突出(壁面)
            neckNames.Add("1041");//風雨突出
            neckNames.Add("1061");//壁立ガラリ
            neckNames.Add("1062");//壁立ガラリ(雨返し付)
            neckNames.Add("1064");//壁立ガラリ(雨返し付)
            int layer;
            Rectangle rectangle = new Rectangle();
            // Non-duct items, or ducts without both connections set, return the default Rectangle;
            // a duct item must have Facility set.
            if (this.Duct != null)
            {
                var connectItems = this.Facility.ConnectItems;
                if (connectItems[0] != null && connectItems[1] != null)
                {
                    layer = -1;
                    for (int i = 0; i < 2; i++)
                    {
                        // Takes the first connection whose next CEQ number starts with "H"; if its
                        // linked item's BECode is not in the list, layer resets to -1 so slot 1 is
                        // still tried. A missing or non-CEQItem link keeps the slot without
                        // checking the code.
                        if (layer < 0)
                        {
                            if (string.IsNullOrEmpty(this.Facility.ConnectItems[i].NextCEQNo) == false && this.Facility.ConnectItems[i].NextCEQNo.StartsWith("H"))
                            {
                                layer = i;
                                var links = this.Facility.ConnectItems[i].NextItem;
                                if (links != null)
                                {
                                    var item = links.Parent as CEQItem;
                                    if (item != null)
                                        layer = neckNames.Contains(item.BECode) ? layer : -1;
                                }
                            }
                        }
                    }
                    if (layer >= 0)
                    {
                        // The rectangle sits on the opposite connection, e.g. a match on slot 0
                        // places it at slot 1, facing against that connection's vector.
                        layer = layer == 0 ? 1 : 0;
                        var connect = this.Facility.ConnectItems[layer];
                        rectangle.Center = connect.Point;
                        var normal = connect.Vector;
                        normal = -normal;
                        rectangle.Normal = normal;
                        rectangle.Vector = this.Facility.MinorVector;


                        // With a "WA" entry the width and height come from WA and WH; otherwise DA
                        // is used as the width and the height stays 0.
                        if (Duct.ShapeDatas.ContainsKey("WA"))
                        {
                            rectangle.Width = Duct.ShapeDatas.get_Double("WA");
                            rectangle.Height = Duct.ShapeDatas.get_Double("WH");
                        }
                        else
                        {
                            rectangle.Width = Duct.ShapeDatas.get_Double("DA");
                            rectangle.Height = 0;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return (rectangle);
        }

        /// <summary>
        /// Used by GetNotchNode to find linking connections: a machine's connections take
        /// precedence over Facility's, which must then be non-null, and only non-null links with a
        /// BackupNextItem are returned.
        /// </summary>
        internal List<CEQConnectItem> GetUnionConnectItems()
        {
            var items = new List<CEQConnectItem>();
            var machineItem = this.Machine;
            if (machineItem != null)
            {
                foreach (var link in machineItem.ConnectItems)
                {
                    if (link != null && link.BackupNextItem != null)
                        items.Add(link);
                }
            }
            else
            {
                var facilityItem = this.Facility;
                foreach (var link in facilityItem.ConnectItems)
                {
                    if (link != null && link.BackupNextItem != null)
                        items.Add(link);
                }
            }
            GC.KeepAlive(this);
            return (items);
        }
    }
}
