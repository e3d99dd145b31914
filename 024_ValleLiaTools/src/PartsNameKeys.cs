/*
 * Holds the string keys other code uses to read part parameters, and the sheet, folder and item
 * values that identify parts. Every field is a public const string, and the only methods are three
 * static helpers that append one character of portNoText, chosen by port index, to a base key.
 * Sheet values have five hyphen-separated number groups, most folder values are three-digit
 * strings, and item values are either literal names or patterns made of zeros. The final group of
 * constants names the columns of the parts definition, and several of those names end in the same
 * circled digits the helpers produce, such as 接続口① and 外径②. Nothing here holds state or needs
 * calls in a set order, but because the fields are const, assemblies built against them keep the
 * old values until they are rebuilt.
 */
namespace ValleLia.Tools
{
    // 部位パラメタのキー名を管理するクラス
    public class PartsNameKeys
    {
        // 接続口付け番文字列
        public const string portNoText = "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
        #region 共通パラメタのキー名
        // 接続口座標のキー名
        public const string ChainPoint = "接続口座標";
        // 接続口座標のキー名を取得
        public static string ChainPoints(int index)
        {
            // Builds the coordinate key for one port by appending the character at index in
            // portNoText. For example, index 1 gives 接続口座標① and index 3 gives 接続口座標③, while index
            // 0 gives the base name followed by a plain 0 rather than a circled digit. portNoText
            // is 21 characters long, so only indices 0 to 20 work. A negative index, or one above
            // 20, makes the string indexer throw IndexOutOfRangeException instead of returning a
            // key.
            return ChainPoint + portNoText[index];
        }
        // 接続口ベクトルのキー名
        public const string ChainVector = "接続口ベクトル";
        // 接続口ベクトルのキー名を取得
        public static string ChainVectors(int index)
        {
            // Uses the same index rule as ChainPoints, so a port's coordinate, vector and
            // secondary-axis vector keys all end in the same suffix. For example, index 2 gives
            // 接続口ベクトル② alongside 接続口座標②. Because all three helpers read the same table, one index
            // selects the matching set of three keys for a port.
            return ChainVector + portNoText[index];
        }
        // 接続口複軸ベクトルのキー名
        public const string ChainNormal = "接続口複軸ベクトル";
        // 接続口複軸ベクトルのキー名を取得
        public static string ChainNormals(int index)
        {
            // Completes the set of per-port key builders; index 4 gives 接続口複軸ベクトル④, and index 21
            // throws just as it does in the other two helpers. SingleChainPoint, declared next,
            // has no builder in this class, so any numbered form of that key has to be put
            // together elsewhere.
            return ChainNormal + portNoText[index];
        }
        // 接続口座標のキー名
        public const string SingleChainPoint = "単線接続口座標";
        #endregion
        #region 材料名、材料略称のシート、フォルダ定義
            #region 共通の部位
        /// <summary>
        /// 参照エラー定義
        /// </summary>
            public const string QuestionSheetID = "2-99-01-01-001";
            /// <summary>
            /// Together with QuestionSheetID, this folder value equals the one used by the overlap
            /// definition below, and both use the same sheet. The two definitions differ only in
            /// their item values, NG and CROSS, so any lookup that ignores the item value sees them
            /// as one entry.
            /// </summary>
            public const string QuestionFolderID = "100";
            /// <summary>
            /// This item value is a literal word rather than a zero pattern, so it names one fixed
            /// entry on the shared sheet and folder.
            /// </summary>
            public const string QuestionItemID = "NG";
        /// <summary>
        /// 重複定義
        /// </summary>
            public const string OverLapCrossSheetID = "2-99-01-01-001";
            /// <summary>
            /// The sheet and folder here repeat the reference-error pair exactly, which leaves the
            /// item value as the only field that separates the two entries.
            /// </summary>
            public const string OverLapCrossFolderID = "100";
            /// <summary>
            /// CROSS must stay different from NG, because on this sheet and folder the item value
            /// is the only field that distinguishes the overlap entry from the reference-error
            /// entry.
            /// </summary>
            public const string OverLapCrossItemID = "CROSS";
        /// <summary>
        /// 接続用のダミー部位
        /// </summary>
            public const string DummySheetID = "2-99-01-01-002";
            /// <summary>
            /// The dummy entry is the only one of the three shared entries that has its own sheet,
            /// yet it reuses folder 100. A folder value has meaning only together with its sheet,
            /// since folder 100 appears on many sheets throughout this class.
            /// </summary>
            public const string DummyFolderID = "100";
            /// <summary>
            /// Like NG and CROSS, DUMMY is a literal item name, so these three shared entries can
            /// be told apart by their item value alone, even where the sheet and folder match.
            /// </summary>
            public const string DummyItemID = "DUMMY";
            #endregion
            #region 衛生配管
            #region 内面被覆鋼管 5Kﾈｼﾞ込み
            /// <summary>
            /// 内面被覆鋼管 5Kﾈｼﾞ込み
            /// </summary>
            public const string PipePackingSheetID = "2-01-99-01-001";
            /// <summary>
            /// The inner-packing variant has its own sheet, but none of the folder constants that
            /// follow is tied by name to either sheet. The caller chooses the sheet and the
            /// pressure-class folder separately and combines them.
            /// </summary>
            public const string PipeInnerPackingSheetID = "2-01-99-01-003";
            public const string PipePacking5KFolderID = "100";
            public const string PipePacking10KFolderID = "101";
            public const string PipePacking16KFolderID = "102";
            public const string PipePacking20KFolderID = "103";
            public const string PipePacking30KFolderID = "104";
            public const string PipePacking40KFolderID = "105";
            public const string PipePacking63KFolderID = "106";
            /// <summary>
            /// After 106 the folder numbering resumes at 110 and no longer follows the order of the
            /// names. The PN63 and PN100 entries take 118 and 119, while 116 and 117 belong to the
            /// two constants named only by their number. The compiler accepts two constants with
            /// the same value, so a new class has to be checked by hand against every value already
            /// in this group.
            /// </summary>
            public const string PipePacking110FolderID = "110";
            public const string PipePackingPN6_GBFolderID = "111";
            public const string PipePackingPN10_GBFolderID = "112";
            public const string PipePackingPN16_GBFolderID = "113";
            public const string PipePackingPN25_GBFolderID = "114";
            public const string PipePackingPN40_GBFolderID = "115";
            public const string PipePackingPN63_GBFolderID = "118";
            public const string PipePackingPN100_GBFolderID = "119";
            public const string PipePacking116FolderID = "116";
            public const string PipePacking117FolderID = "117";

            /// <summary>
            /// 純水用配管 平梵
            /// </summary>
            public const string PureWaterPackingSheetID = "2-01-99-01-004";
            public const string PureWaterInnerPackingSheetID = "2-01-99-01-005";
            public const string PureWaterPackingFolderID = "100";
            /// <summary>
            /// This folder holds 101, the same text the packing group uses for its 10K folder. A
            /// folder constant read without its sheet therefore cannot tell which family it belongs
            /// to.
            /// </summary>
            public const string WellPacking14KFolderID = "101";

            /// <summary>
            /// 青銅弁使い フランジ＆ユニオン 接合端部
            /// </summary>
            public const string FlangeUnionPackingSheetID = "2-01-99-01-001";
            /// <summary>
            /// The flange and union end uses the same sheet value as PipePackingSheetID. Only
            /// folder 107, the first value after the 100 to 106 run used there, keeps it apart from
            /// the pressure-class entries. Changing it to any value from 100 to 106 would make it
            /// the same pair as one of those entries.
            /// </summary>
            public const string FlangeUnionPackingFolderID = "107";

            /// <summary>
            /// レデューサ・CF 接合端部
            /// </summary>
            public const string FlangeCFPackingSheetID = "2-01-99-01-006";
            public const string FlangeCFPackingFolderID = "100";

            /// <summary>
            /// 溶接点
            /// </summary>
            public const string PipeWeldPointSheetID = "2-01-99-01-002";
            public const string PipeWeldPointFolderID = "100";

            /// <summary>
            /// ダクト用ガスケット
            /// </summary>
            public const string DuctGasketSheetID = "2-02-01-99-001";
            public const string DuctGasketFolderID = "100";
            /// <summary>
            /// The item value 0～ is a pattern rather than a fixed name, and the same text appears
            /// again for rack fittings, cardboard boxes, chambers, flanges and hoppers further
            /// down. When item values are compared, this one only identifies a part together with
            /// its sheet and folder.
            /// </summary>
            public const string DuctGasketItemID = "0～";
            
            /// <summary>
            /// インサート
            /// </summary>
            public const string InsertSheetID = "2-07-01-99-001";
            public const string InsertFolderID = "100";
            #endregion
            #endregion
            #region 電線管
            /// <summary>
            /// The rack sheets follow a steady pattern: the base sheet ends in 001, the numbered
            /// variants 1 to 5 end in 011 to 015, and every rack entry uses folder 100. The joint
            /// sheets below mirror this with a base of 001 and variants 014 to 018. Variant n of
            /// the rack corresponds to variant n of the joint only through the names, not through
            /// any arithmetic on the values.
            /// </summary>
            public const string ElRackSheetID = "1-03-01-01-001";
            public const string ElRack1SheetID = "1-03-01-01-011";
            public const string ElRack2SheetID = "1-03-01-01-012";
            public const string ElRack3SheetID = "1-03-01-01-013";
            public const string ElRack4SheetID = "1-03-01-01-014";
            public const string ElRack5SheetID = "1-03-01-01-015";
            public const string ElRackFolderID = "100";
            public const string ElRackJointSheetID = "2-06-02-01-001";
            public const string ElRackJoint1SheetID = "2-06-02-01-014";
            public const string ElRackJoint2SheetID = "2-06-02-01-015";
            public const string ElRackJoint3SheetID = "2-06-02-01-016";
            public const string ElRackJoint4SheetID = "2-06-02-01-017";
            public const string ElRackJoint5SheetID = "2-06-02-01-018";
            /// <summary>
            /// The base joint sheet 2-06-02-01-001 is reused throughout the accessories region for
            /// elbows, branches, clamps and other fittings, each told apart by its folder. This
            /// joint entry and the elbow entry both use folder 100, so the two names give the same
            /// sheet and folder pair.
            /// </summary>
            public const string ElRackJointFolderID = "100";

            public const string ElDuctSheetID = "1-03-01-01-002";
            public const string ElDuctFolderID = "100";
            public const string ElDuctJointSheetID = "2-06-02-01-002";
            /// <summary>
            /// Duct, raceway and busduct follow the same layout as the rack. Each has a part sheet
            /// in 1-03-01-01 and a joint sheet in 2-06-02-01 with the same final sequence, 002, 003
            /// and 004, and both use folder 100. Their joint sheets come back in the accessories
            /// region with other folders; for example, the duct joint sheet is paired with folder
            /// 103 for its joint fittings.
            /// </summary>
            public const string ElDuctJointFolderID = "100";

            public const string ElLacewaySheetID = "1-03-01-01-003";
            public const string ElLacewayFolderID = "100";
            public const string ElLacewayJointSheetID = "2-06-02-01-003";
            public const string ElLacewayJointFolderID = "100";

            public const string ElBusductSheetID = "1-03-01-01-004";
            public const string ElBusductFolderID = "100";
            public const string ElBusductJointSheetID = "2-06-02-01-004";
            public const string ElBusductJointFolderID = "100";
            /// <summary>
            /// The busduct joint has a second folder, 101, on the same sheet. Choosing between the
            /// two joint forms is therefore a choice of folder, with the sheet unchanged.
            /// </summary>
            public const string ElBusductJointSTypeFolderID = "101";

            public const string ElPipeThinSheetID = "1-03-01-02-001";
            public const string ElPipeThinFolderID = "100";
            public const string ElPipeThinJointSheetID = "2-06-01-01-001";
            /// <summary>
            /// Thin and thick conduit each pair a 1-03-01-02 part sheet with a 2-06-01-01 joint
            /// sheet and share the final sequences 001 and 002. The thick-wall entry further down,
            /// with sequence 030, has no joint sheet in this class.
            /// </summary>
            public const string ElPipeThinJointFolderID = "100";

            public const string ElPipeThickSheetID = "1-03-01-02-002";
            public const string ElPipeThickFolderID = "100";
            public const string ElPipeThickJointSheetID = "2-06-01-01-002";
            public const string ElPipeThickJointFolderID = "100";

            public const string ElFlexiblePipeSheetID = "1-03-01-02-003";
            public const string ElFlexiblePipeFolderID = "100";

            public const string ElPipeThick2SheetID = "1-03-01-02-030";
            public const string ElPipeThick2FolderID = "100";

            /// <summary>
            /// ElPipe1 to ElPipe13 each have two sheets. The first sheet runs 004 to 016 in index
            /// order, but the second sheet's sequence does not follow the index: ElPipe1 uses 020,
            /// ElPipe4 uses 019 and ElPipe5 uses 017. Each index has only one folder constant, so
            /// both sheets of an index share folder 100.
            /// </summary>
            public const string ElPipe1SheetID = "1-03-01-02-004";
            public const string ElPipe1_2SheetID = "1-03-01-02-020";
            public const string ElPipe1FolderID = "100";

            public const string ElPipe2SheetID = "1-03-01-02-005";
            public const string ElPipe2_2SheetID = "1-03-01-02-025";
            public const string ElPipe2FolderID = "100";

            public const string ElPipe3SheetID = "1-03-01-02-006";
            public const string ElPipe3_2SheetID = "1-03-01-02-026";
            public const string ElPipe3FolderID = "100";

            public const string ElPipe4SheetID = "1-03-01-02-007";
            public const string ElPipe4_2SheetID = "1-03-01-02-019";
            public const string ElPipe4FolderID = "100";

            public const string ElPipe5SheetID = "1-03-01-02-008";
            public const string ElPipe5_2SheetID = "1-03-01-02-017";
            public const string ElPipe5FolderID = "100";

            public const string ElPipe6SheetID = "1-03-01-02-009";
            public const string ElPipe6_2SheetID = "1-03-01-02-018";
            public const string ElPipe6FolderID = "100";

            public const string ElPipe7SheetID = "1-03-01-02-010";
            public const string ElPipe7_2SheetID = "1-03-01-02-024";
            public const string ElPipe7FolderID = "100";

            public const string ElPipe8SheetID = "1-03-01-02-011";
            public const string ElPipe8_2SheetID = "1-03-01-02-022";
            public const string ElPipe8FolderID = "100";

            public const string ElPipe9SheetID = "1-03-01-02-012";
            public const string ElPipe9_2SheetID = "1-03-01-02-023";
            public const string ElPipe9FolderID = "100";

            public const string ElPipe10SheetID = "1-03-01-02-013";
            public const string ElPipe10_2SheetID = "1-03-01-02-029";
            public const string ElPipe10FolderID = "100";

            public const string ElPipe11SheetID = "1-03-01-02-014";
            public const string ElPipe11_2SheetID = "1-03-01-02-021";
            public const string ElPipe11FolderID = "100";

            public const string ElPipe12SheetID = "1-03-01-02-015";
            public const string ElPipe12_2SheetID = "1-03-01-02-027";
            public const string ElPipe12FolderID = "100";

            public const string ElPipe13SheetID = "1-03-01-02-016";
            public const string ElPipe13_2SheetID = "1-03-01-02-028";
            public const string ElPipe13FolderID = "100";

            /// <summary>
            /// The last conduit entry breaks the pattern above. Its sequence is 031, after the 017
            /// to 029 used by the second sheets and the 030 of the thick-wall entry, and it has no
            /// second sheet.
            /// </summary>
            public const string ElPipe14SheetID = "1-03-01-02-031";
            public const string ElPipe14FolderID = "100";

            public const string ElFlexiblePipeBendSheetID = "2-06-11-01-001";
            public const string ElFlexiblePipeBendFolderID = "100";

            /// <summary>
            /// The wire and machine sheets are in the 1-03-01-03 group with folder 100. Unlike the
            /// pipe and rack entries, neither has a joint sheet in this class.
            /// </summary>
            public const string ElWireSheetID = "1-03-01-03-001";
            public const string ElWireFolderID = "100";

            public const string ElMachineSheetID = "1-03-01-03-002";
            public const string ElMachineFolderID = "100";
            #endregion
            #region 付属品・パーツ
            /// <summary>
            /// Every fitting from here down to the clamp reuses the base rack joint sheet, so the
            /// folder alone selects the part: elbow 100, branch 101, special branch 103, clamp 104,
            /// fitting elbow 105, fitting special branch 106, girder-height special branch 107 and
            /// the no-draw fitting 108. No constant in this class uses folder 102 with this sheet.
            /// A new fitting on this sheet needs a folder that is not already in this list, or it
            /// will share a pair with an existing one.
            /// </summary>
            public const string ElRackElbowSheetID = "2-06-02-01-001";
            public const string ElRackElbowFolderID = "100";

            public const string ElRackFittingElbowSheetID = "2-06-02-01-001";
            public const string ElRackFittingElbowFolderID = "105";
            /// <summary>
            /// Among the rack fittings, only the fitting elbow declares an item value, the same 0～
            /// pattern used for the duct gasket. The other rack fittings are identified by sheet
            /// and folder alone.
            /// </summary>
            public const string ElRackFittingElbowItemID = "0～";

            public const string ElRackFittingSpBranchSheetID = "2-06-02-01-001";
            public const string ElRackFittingSpBranchFolderID = "106";

            public const string ElRackSpBranchSheetID = "2-06-02-01-001";
            public const string ElRackSpBranchFolderID = "103";

            public const string ElRackGirderHeightUpSpBranchSheetID = "2-06-02-01-001";
            public const string ElRackGirderHeightUpSpBranchFolderID = "107";

            public const string ElRackBranchSheetID = "2-06-02-01-001";
            /// <summary>
            /// The branch takes folder 101 on the shared joint sheet. Its special-branch relatives
            /// use 103, 106 and 107, so the branch variants are not grouped together by folder
            /// number.
            /// </summary>
            public const string ElRackBranchFolderID = "101";

            public const string ElRackFittingNoDrawSheetID = "2-06-02-01-001";
            public const string ElRackFittingNoDrawFolderID = "108";

            public const string ElRackFittingClampSheetID = "2-06-02-01-001";
            public const string ElRackFittingClampFolderID = "104";

            public const string ElDuctJointFittingsSheetID = "2-06-02-01-002";
            public const string ElDuctJointFittingsFolderID = "103";

            /// <summary>
            /// The junction box and the splitter share the raceway joint sheet, with folders 102
            /// and 101, and the raceway joint fittings take 103 on the same sheet. Together with
            /// the plain raceway joint at 100, this fills folders 100 to 103 with no value used
            /// twice.
            /// </summary>
            public const string ElJunctionBoxSheetID = "2-06-02-01-003";
            public const string ElJunctionBoxFolderID = "102";

            public const string ElLacewaySplitterSheetID = "2-06-02-01-003";
            public const string ElLacewaySplitterFolderID = "101";

            public const string ElLacewayJointFittingsSheetID = "2-06-02-01-003";
            public const string ElLacewayJointFittingsFolderID = "103";

            /// <summary>
            /// The busbar joiner sheets form several runs in 2-06-02-01. The group without Outdoor
            /// in its names uses 008 to 010 plus 022 and 023, the SST pair uses 012 and 013, and
            /// the Outdoor group uses 019 to 021 plus 024 and 025. None of these sheets has its own
            /// folder constant; the shared list of joiner folders that follows is the only folder
            /// set declared for them.
            /// </summary>
            public const string ElBusDuctJoinerKyodoKyTecEBD33SheetID = "2-06-02-01-008";
            public const string ElBusDuctJoinerKyodoKyTecEBD34SheetID = "2-06-02-01-009";
            public const string ElBusDuctJoinerKyodoKyTecEBD13SheetID = "2-06-02-01-010";
            public const string ElBusDuctJoinerKyodoKyTecEBDDC2SheetID = "2-06-02-01-022";
            public const string ElBusDuctJoinerKyodoKyTecEBDDC4SheetID = "2-06-02-01-023";

            public const string ElBusDuctJoinerKyodoKyTecSST33SheetID = "2-06-02-01-012";
            public const string ElBusDuctJoinerKyodoKyTecSST13SheetID = "2-06-02-01-013";

            public const string ElBusDuctJoinerKyodoKyTecEBDOutdoor33SheetID = "2-06-02-01-019";
            public const string ElBusDuctJoinerKyodoKyTecEBDOutdoor34SheetID = "2-06-02-01-020";
            public const string ElBusDuctJoinerKyodoKyTecEBDOutdoor13SheetID = "2-06-02-01-021";
            public const string ElBusDuctJoinerKyodoKyTecEBDOutdoorDC2SheetID = "2-06-02-01-024";
            public const string ElBusDuctJoinerKyodoKyTecEBDOutdoorDC4SheetID = "2-06-02-01-025";
            /// <summary>
            /// The joiner folder values are not contiguous. They are 100 to 103, then 105 to 107,
            /// then 110, then 115 and 116, so 104, 108, 109 and 111 to 114 are not used by any
            /// joiner constant in this class.
            /// </summary>
            public const string ElBusDuctJoinerKyodoKyTecVLFolderID = "100";
            public const string ElBusDuctJoinerKyodoKyTecHLFolderID = "101";
            public const string ElBusDuctJoinerKyodoKyTecHLVL_LFolderID = "102";
            public const string ElBusDuctJoinerKyodoKyTecHLVL_RFolderID = "103";
            public const string ElBusDuctJoinerKyodoKyTecVTFolderID = "105";
            public const string ElBusDuctJoinerKyodoKyTecNHTFolderID = "106";
            public const string ElBusDuctJoinerKyodoKyTecHTFolderID = "107";
            public const string ElBusDuctJoinerKyodoKyTecVZFolderID = "115";
            public const string ElBusDuctJoinerKyodoKyTecHZFolderID = "116";
            public const string ElBusDuctJoinerKyodoKyTecPluginJoinerFolderID = "110";
            #endregion
            #region 母線
            /// <summary>
            /// The busbar sheets are in 1-03-01-01, the same group as the rack, duct, raceway and
            /// busduct sheets. They use sequences 006 to 008, 010, 016 and 017, which fall around
            /// the rack variants 011 to 015. In this group, 005 and 009 are not used by any
            /// constant in this class, and none of the busbar entries declares a folder.
            /// </summary>
            public const string ElBusDuctKyodoKyTec33SheetID = "1-03-01-01-006";
            public const string ElBusDuctKyodoKyTec34SheetID = "1-03-01-01-007";
            public const string ElBusDuctKyodoKyTec13SheetID = "1-03-01-01-008";
            public const string ElBusDuctKyodoKyTecDC2SheetID = "1-03-01-01-016";
            public const string ElBusDuctKyodoKyTecDC4SheetID = "1-03-01-01-017";
            public const string ElBusDuctSchneiderSheetID = "1-03-01-01-010";
            #endregion
            #region 空調換気ダクト
            #region ニューフォーム
            public const string DuctNewhopeSheetID = "1-02-01-04-001";
            public const string DuctNewhopeFolderID = "100";
            #endregion
            #region フレキシブル類
            public const string DuctFlexibleSheetID = "1-02-01-04-002";
            public const string DuctFlexibleFolderID = "100";
            #endregion
            #region 吹出口
            /// <summary>
            /// The outlet neck sheets are numbered in the opposite order to their declaration: the
            /// round neck is 002 and the rectangular neck is 001, and both use folder 100.
            /// </summary>
            public const string DuctCircleNeckSheetID = "1-02-01-05-002";
            public const string DuctCircleNeckFolderID = "100";
            public const string DuctRectNeckSheetID = "1-02-01-05-001";
            public const string DuctRectNeckFolderID = "100";
            #endregion
            #region スパイラルダクト
            public const string DuctSpiralSheetID = "1-02-01-02-001";
            public const string DuctSpiralFolderID = "100";
            public const string DuctSpiralSusSheetID = "1-02-01-02-002";
            /// <summary>
            /// The spiral duct has three material sheets, but its folder constants overlap.
            /// DuctSpiralFolderID and DuctSpiralLowFolderID both hold 100 and the Hi folder holds
            /// 101, so a caller that selects the Low folder gets the same value as one that uses
            /// the plain constant.
            /// </summary>
            public const string DuctSpiralGalSheetID = "1-02-01-02-003";
            public const string DuctSpiralLowFolderID = "100";
            public const string DuctSpiralHiFolderID = "101";
            #endregion
            #region 角ダクト
            #region 東ダク
            /// <summary>
            /// In the rectangular duct block, Hi is declared before Low, but the values match the
            /// spiral, flange and round duct pairs. Wherever this class declares a Low and a Hi
            /// folder, Low is 100 and Hi is 101.
            /// </summary>
            public const string DuctTdcSheetID = "1-02-01-01-002";
            public const string DuctTdcHiFolderID = "101";
            public const string DuctTdcLowFolderID = "100";
            public const string DuctFlangeSheetID = "1-02-01-01-001";
            public const string DuctFlangeHiFolderID = "101";
            public const string DuctFlangeLowFolderID = "100";
            public const string DuctTdcSusSheetID = "1-02-01-01-004";
            public const string DuctFlangeSusSheetID = "1-02-01-01-003";
            public const string DuctTdcGalSheetID = "1-02-01-01-006";
            public const string DuctFlangeGalSheetID = "1-02-01-01-005";
            /// <summary>
            /// Each construction has four material sheets, and the flange form always takes the odd
            /// sequence just before its counterpart: 001 and 002, 003 and 004, 005 and 006, then
            /// 007 and 008.
            /// </summary>
            public const string DuctTdcVinylChlorideSheetID = "1-02-01-01-008";
            public const string DuctFlangeVinylChlorideSheetID = "1-02-01-01-007";
            #endregion
            #endregion
            #region 丸ダクト
            /// <summary>
            /// The round duct uses 001 for the plain sheet and 002 and 003 for the Sus and Gal
            /// variants. This is the same material order as the spiral duct sheets, and it shares
            /// the Low 100 and Hi 101 folder split.
            /// </summary>
            public const string DuctCircleDuctSheetID = "1-02-01-06-001";
            public const string DuctCircleDuctSusSheetID = "1-02-01-06-002";
            public const string DuctCircleDuctGalSheetID = "1-02-01-06-003";
            public const string DuctCircleDuctHiFolderID = "101";
            public const string DuctCircleDuctLowFolderID = "100";
            #endregion
            #region 非金属ダクト
            /// <summary>
            /// Although these three constants are named as folders, their values have the
            /// five-group form of the sheet constants, with sequences 001 to 003 under 1-02-01-03.
            /// This group has no separate folder constant.
            /// </summary>
            public const string DuctPipeDuctHardVinylChloridePipeFolderID = "1-02-01-03-001";
            public const string DuctPipeDuctVPVUHardVinylChloridePipeFolderID = "1-02-01-03-002";
            public const string DuctPipeDuctVMTwinPipelinePipeForVentilationFolderID = "1-02-01-03-003";
            #endregion
            #region ヒラボー段ボールダクト
            public const string DuctRectCardboardDuctSheetID = "1-02-01-07-001";
            public const string DuctRectCardboardDuctFolderID = "100";

            /// <summary>
            /// One polygon sheet covers three shapes, told apart only by folder: hexagon 100,
            /// octagon 101 and dodecagon 102. The rectangular cardboard duct has its own sheet with
            /// folder 100.
            /// </summary>
            public const string DuctPolygonCardboardDuctSheetID = "1-02-01-07-002";
            public const string DuctHexagonCardboardDuctFolderID = "100";
            public const string DuctOctagonCardboardDuctFolderID = "101";
            public const string DuctDodecagonCardboardDuctFolderID = "102";

            /// <summary>
            /// The cardboard joint sheet 2-02-01-07-001 is reused below for the rectangular bump,
            /// flange, hopper and collar fittings, at folders 108, 105, 104 and 107, while the
            /// plain joint keeps 100. No constant in this class pairs folders 101 to 103 or 106
            /// with this sheet.
            /// </summary>
            public const string DuctCardboardDuctJointSheetID = "2-02-01-07-001";
            public const string DuctCardboardDuctJointFolderID  = "100";
            #endregion
            #region 空調換気ダクト付属品
            #region 単独機器
            #region ダンパ
            /// <summary>
            /// Each standalone accessory has its own sheet in the 2-02-01-04 group, and all use
            /// folder 100. The sheets are chamber 001, silent elbow 002, damper 003, VAV 004, CAV
            /// 005, canvas 006, box 008, short pipe 009, connecting duct 010, cardboard chamber
            /// 012, cardboard box 013 and silencer 014. Sequences 007 and 011 are not used in this
            /// class, so the highest value plus one is not the only free number.
            /// </summary>
            public const string DuctDamperSheetID = "2-02-01-04-003";
            public const string DuctDamperFolderID = "100";
            #endregion
            #region VAV,CAV
            public const string DuctSilentVAVSheetID = "2-02-01-04-004";
            public const string DuctSilentVAVFolderID = "100";
            public const string DuctSilentCAVSheetID = "2-02-01-04-005";
            public const string DuctSilentCAVFolderID = "100";
            #endregion
            #region 消音短管
            public const string DuctShortPipeSheetID = "2-02-01-04-009";
            public const string DuctShortPipeFolderID = "100";
            #endregion
            #region 消音エルボ
            public const string DuctBoxSheetID = "2-02-01-04-008";
            public const string DuctBoxFolderID = "100";
            #endregion
            #region チャンバ
            public const string DuctChamberSheetID = "2-02-01-04-001";
            public const string DuctChamberFolderID = "100";
            #endregion
            #region 送り込み用ダクト
            public const string DuctConnectingDuctSheetID = "2-02-01-04-010";
            public const string DuctConnectingDuctFolderID = "100";
            #endregion
            #region ダンボールボックス型消音器
            public const string DuctCardboardBoxSheetID = "2-02-01-04-013";
            public const string DuctCardboardBoxFolderID = "100";
            /// <summary>
            /// The two cardboard accessories are the only ones in this group that declare an item
            /// value, the shared 0～ pattern. The other accessories here are identified by sheet and
            /// folder only.
            /// </summary>
            public const string DuctCardboardBoxItemID = "0～";
            #endregion
            #region ダンボールチャンバー
            public const string DuctCardboardChamberSheetID = "2-02-01-04-012";
            public const string DuctCardboardChamberFolderID = "100";
            public const string DuctCardboardChamberItemID = "0～";
            #endregion
            #region スパンター一体型エルボ
            public const string DuctSilentElbowSheetID = "2-02-01-04-002";
            public const string DuctSilentElbowFolderID = "100";
            #endregion
            #region 弾性消音器
            public const string DuctSilencerSheetID = "2-02-01-04-014";
            public const string DuctSilencerFolderID = "100";
            #endregion
            #region Tカラー
            /// <summary>
            /// The T collar uses sheet 2-02-01-02-001, which SpiralDuctSheetID also holds, with
            /// folder 120, well above the 100 used by the neighbouring accessories.
            /// </summary>
            public const string DuctTCollarSheetID = "2-02-01-02-001";
            public const string DuctTCollarFolderID = "120";
            #endregion
            #region キャンバス
            public const string DuctCanvasSheetID = "2-02-01-04-006";
            public const string DuctCanvasFolderID = "100";

            #endregion
            #endregion
            #region 接続部材
            #region 梁回避箱
            /// <summary>
            /// Apart from the cardboard fittings mixed in with them, the connecting parts from here
            /// down to the T cheese declare a folder but no sheet, so this class does not fix the
            /// sheet they are used with. Their folders are 100, 102, 105 to 111, 116 and 117, and
            /// no value is used twice within this set.
            /// </summary>
            public const string DuctDodgeBeamFolderID = "107";
            /// <summary>
            /// The item value 0～450 has a second number after the wave dash, so a plain text
            /// comparison with the 0～ used elsewhere does not match it.
            /// </summary>
            public const string DuctDodgeBeamItemID = "0～450";
            #endregion
            #region 接続エルボ
            public const string DuctElbowFolderID = "100";
            #endregion
            #region 吹付けホッパ
            public const string DuctHopperFolderID = "105";
            #endregion
            #region 円筒吹付けホッパ
            public const string CircleDuctHopperFolderID = "102";
            #endregion
            #region 角形Curve&円柱吹付けホッパ
            public const string DuctCubeCylinderHopperFolderID = "106";
            #endregion
            #region 継手S字カーブ
            public const string DuctScurveFolderID = "108";
            #endregion
            #region 吐出吸込ホッパ
            public const string DuctBumpHopperFolderID = "109";
            #endregion
            #region 角形Curve&円柱段ボール吐出吸込ホッパ
            public const string DuctCubeCylinderBumpHopperFolderID = "110";
            #endregion
            #region 吐出吸込
            public const string DuctBumpFolderID = "111";
            #endregion
            #region 矩形ダクト用吐出吸込
            public const string DuctCardboardRectBumpSheetID = "2-02-01-07-001";
            public const string DuctCardboardRectBumpFolderID = "108";
            #endregion
            #region 矩形ダクト用フランジ
            public const string DuctCardboardRectFlangeSheetID = "2-02-01-07-001";
            public const string DuctCardboardRectFlangeFolderID = "105";
            public const string DuctCardboardRectFlangeItemID = "0～";
            #endregion
            #region 段ボールダクト用吹付けホッパ
            public const string DuctCardboardRectPolygonHopperSheetID = "2-02-01-07-001";
            public const string DuctCardboardRectPolygonHopperFolderID = "104";
            public const string DuctCardboardRectPolygonHopperItemID = "0～";
            #endregion
            #region 段ボールダクト吹付けカラー
            public const string DuctCardboardCollarSheetID = "2-02-01-07-001";
            public const string DuctCardboardCollarFolderID = "107";
            /// <summary>
            /// The collar's item value 0×0 is a pattern with two zero fields, unlike the 0～ used by
            /// the flange and hopper on the same cardboard sheet.
            /// </summary>
            public const string DuctCardboardCollarItemID = "0×0";
            #endregion
            #region 分岐チーズ
            public const string DuctBranch2FolderID = "117";
            #endregion
            #region T型チーズ
            public const string DuctSeparater3FolderID = "116";
            #endregion
            #endregion
            #endregion
            #endregion
            #region 部位名称、シート番号、フォルダ番号 (返還プログラム作成者用)

            #region　角ダクト部位

            // 平鋼製/低圧 T24
            public const string RectDuctTLSheetID = "2-02-01-01-011";
            // 平鋼製/中高圧 T24
            public const string RectDuctTHSheetID = "2-02-01-01-012";

            // コーナーボルト工法/平鋼製/低圧 F24
            public const string RectDuctFLSheetID = "2-02-01-01-001";
            // コーナーボルト工法/平鋼製/中高圧 F24
            public const string RectDuctFHSheetID = "2-02-01-01-002";

            // 平鋼製/中高圧 T25(ステン鋼板製)
            public const string RectDuctTSusSheetID = "2-02-01-01-013";

            // コーナーボルト工法/平鋼製(特殊アングルフランジ)/中高圧 F25(ステン鋼板製)
            public const string RectDuctFSusSheetID = "2-02-01-01-003";

            // 平鋼製/中高圧 T25(亜鉛メッキ鋼板製)
            public const string RectDuctTGalSheetID = "2-02-01-01-015";

            // 平鋼製(特殊アングルフランジ)/中高圧 F25(亜鉛メッキ鋼板製)
            public const string RectDuctFGalSheetID = "2-02-01-01-005";

            // 平鋼製/中高圧 T26(塩化ビニール板製)
            public const string RectDuctTVinylChlorideSheetID = "2-02-01-01-018";

            // 平鋼製(特殊アングルフランジ)/中高圧 F26(亜鉛メッキ鋼板製)
            public const string RectDuctFVinylChlorideSheetID = "2-02-01-01-016";

            #endregion

            #region 丸ダクト部位

            // 鋼板製清掃用丸ダクト 
            public const string CircleDuctSheetID = "2-02-01-02-011";

            // ステン鋼板製清掃用丸ダクト
            public const string CircleDuctSusSheetID = "2-02-01-02-012";

            // 亜鉛メッキ鋼板製清掃用丸ダクト
            public const string CircleDuctGalSheetID = "2-02-01-02-015";

            // 丸ダクト継手(バルコ式)の継手フォルダ番号
            public const string CircleDuctElbowFolderID = "100";
            #endregion

            #region スピア線ダクト部位
            //スピア線ダクト名称
            public const string EdgeWovenWireFolderID = "113";
            #endregion

            #region スパイラルダクト部位

            // 鋼板製スパイラルダクト 
            public const string SpiralDuctSheetID = "2-02-01-02-001";

            // ステン鋼板製スパイラルダクト
            public const string SpiralDuctSusSheetID = "2-02-01-02-002";

            // 亜鉛メッキ鋼板製スパイラルダクト
            public const string SpiralDuctGalSheetID = "2-02-01-02-003";

            // 鋼板製スパイラルダクト(黒川式)
            public const string SpiralDuctKurimotoSheetID = "2-02-01-02-004";

            // ステン鋼板製スパイラルダクト(黒川式)
            public const string SpiralDuctSusKurimotoSheetID = "2-02-01-02-005";

            // 亜鉛メッキ鋼板製スパイラルダクト(黒川式)
            public const string SpiralDuctGalKurimotoSheetID = "2-02-01-02-006";

            // 鋼板製スパイラルダクト(深川式)
            public const string SpiralDuctFukagawaSheetID = "2-02-01-02-101";

            // ステン鋼板製スパイラルダクト(深川式)
            public const string SpiralDuctSusFukagawaSheetID = "2-02-01-02-102";

            // 亜鉛メッキ鋼板製スパイラルダクト(深川式)
            public const string SpiralDuctGalFukagawaSheetID = "2-02-01-02-103";

            // ニップル型ダクト継手
            public const string SpiralDuctJointNippleFolderID = "115";

            // ニップル型ダクト継手(深川式)
            public const string SpiralDuctJointScurveFolderID = "119";

            // ニップル型ダクト継手(深川式パラメトリック)
            public const string SpiralDuctJointScurveParametricFolderID = "129";
            #endregion

            #region 吹出口部位

            // 分岐(直線)角型ベースレス　丸型ノズル
            public const string DiffuserBLSheetID = "2-01-01-03-004";
            /// <summary>
            /// The two diffuser entries share sheet 2-01-01-03-004 and differ only in folder, 100
            /// and 101. BurringSheetID holds the same sheet value, so the sheet alone does not show
            /// which family a part belongs to.
            /// </summary>
            public const string DiffuserBLFolderID = "100";

            // 分岐(中心)角型ベースレス　丸型ノズル
            public const string DiffuserCLSheetID = "2-01-01-03-004";
            public const string DiffuserCLFolderID = "101";

            // 手動吹き出し／吸い込み
            public const string Diffuser2SheetID = "2-02-01-05-004";
            #endregion

            #region フレキシブルダクト部位

            // クッションゴム・ベルトナイロン 
            public const string FlexibleDuctBendSheetID = "2-02-01-06-001";
            /// <summary>
            /// The flexible duct bend uses sheet 2-02-01-06-001 with folder 100. The free-angle
            /// duct fittings below use the next sheet, 002, for all five of their shapes.
            /// </summary>
            public const string FlexibleDuctBendFolderID = "100";
            #endregion

            #region ロゴエルボ、Ｔ、十字、異径、蓋部位

            // ロゴエルボ
            public const string FreeAngleDuctElbowSheetID = "2-02-01-06-002";
            /// <summary>
            /// The five free-angle duct fittings share one sheet and take consecutive folders 100
            /// to 104, in the order elbow, T, cross, reducer and cap. Their item values are zero
            /// patterns with a different number of fields for each shape: two for the elbow and the
            /// reducer, three for the T, four for the cross and one for the cap. The free-angle
            /// pipe fittings further down use exactly these folders and item values on a sheet of
            /// their own.
            /// </summary>
            public const string FreeAngleDuctElbowFolderID = "100";
            public const string FreeAngleDuctElbowItemID = "0×0";
            // Ｔ
            public const string FreeAngleDuctTSheetID = "2-02-01-06-002";
            public const string FreeAngleDuctTFolderID = "101";
            public const string FreeAngleDuctTItemID = "0×0×0";
            // 十字
            public const string FreeAngleDuctCrossSheetID = "2-02-01-06-002";
            public const string FreeAngleDuctCrossFolderID = "102";
            public const string FreeAngleDuctCrossItemID = "0×0×0×0";
            // 異径
            public const string FreeAngleDuctReducerSheetID = "2-02-01-06-002";
            public const string FreeAngleDuctReducerFolderID = "103";
            public const string FreeAngleDuctReducerItemID = "0×0";
            // 蓋
            public const string FreeAngleDuctCapSheetID = "2-02-01-06-002";
            public const string FreeAngleDuctCapFolderID = "104";
            public const string FreeAngleDuctCapItemID = "0";
            #endregion

            #endregion

            #region 冷暖房・冷却水・冷凍配管部位

            // 鉄製螺子込み継手
            public const string WeldF5KSheetID = "2-01-01-02-002";
            /// <summary>
            /// The seven flange entries share sheet 2-01-01-02-002 and take folders 100 to 106 in
            /// declaration order: 5K, 10K, the thick 10K, 16K, 20K, 40K and 63K. There is no 30K
            /// entry here, whereas in the packing folders at the top of the class 30K has 104.
            /// </summary>
            public const string WeldF5KFolderID = "100";

            // 鉄製螺子込み継手
            public const string WeldF10KSheetID = "2-01-01-02-002";
            public const string WeldF10KFolderID = "101";

            // 鉄製螺子込み継手
            public const string WeldThickF10KSheetID = "2-01-01-02-002";
            /// <summary>
            /// Because the thick 10K entry takes 102, the folders for 16K and above are one higher
            /// than in the packing group, where 16K is 102. The same pressure class therefore does
            /// not have the same folder value in the two tables.
            /// </summary>
            public const string WeldThickF10KFolderID = "102";

            // 鉄製螺子込み継手
            public const string WeldF16KSheetID = "2-01-01-02-002";
            public const string WeldF16KFolderID = "103";

            // 鉄製螺子込み継手
            public const string WeldF20KSheetID = "2-01-01-02-002";
            public const string WeldF20KFolderID = "104";

            // 鉄製螺子込み継手
            public const string WeldF40KSheetID = "2-01-01-02-002";
            public const string WeldF40KFolderID = "105";

            // 鉄製螺子込み継手
            public const string WeldF63KSheetID = "2-01-01-02-002";
            public const string WeldF63KFolderID = "106";

            #region 黒継手（ランドあり）
            public const string WedgeBlackSocketSheetID = "2-01-01-03-001";
            /// <summary>
            /// The black and white sockets share sheet 2-01-01-03-001 and are told apart by folder,
            /// 100 for black and 101 for white.
            /// </summary>
            public const string WedgeBlackSocketFolderID = "100";
            #endregion
            #region 白継手（ランドあり）
            public const string WedgeSocketSheetID = "2-01-01-03-001";
            public const string WedgeSocketFolderID = "101";
            #endregion

            #region ヘッダ
            public const string MachineHeaderSheetID = "2-03-11-01-001";
            public const string MachineHeaderFolderID = "100";
            /// <summary>
            /// The header and the separator entries use a literal item name, the same word as their
            /// region heading, instead of a zero pattern. Their sheets are in the 2-03-11 and
            /// 2-01-01-13 groups.
            /// </summary>
            public const string MachineHeaderItemID = "ヘッダ";
            #endregion

            #region セパレータ
            public const string OldRefrigerantSeparatorSheetID = "2-01-01-13-001";
            public const string OldRefrigerantSeparatorFolderID = "100";
            /// <summary>
            /// The separator sheet 2-01-01-13-001 comes before the two refrigerant fitting sheets,
            /// 002 and 003, declared further down in the same group.
            /// </summary>
            public const string OldRefrigerantSeparatorItemID = "セパレータ";
            #endregion

            #region バーリング継手部位

            // フランジ溶接式銅継手(土台 含む)
            public const string BurringSheetID = "2-01-01-03-004";

            // スペヤー式銅継手
            public const string BurringSuSheetID = "2-01-01-03-005";

            // スペヤーT式
            public const string BurringSuTSheetID = "2-01-01-03-006";

            // T式黄銅継手
            public const string BurringSaSheetID = "2-01-01-03-007";

            // 継手類
            public const string SanitarySheetID = "2-01-01-05-101";

            // フェルール
            public const string FerruleFolderID = "111";

            // フェルール(D)
            public const string FerruleDFolderID = "112";

            // フェルール(H)
            public const string FerruleHFolderID = "113";
            #endregion

            #region スーパーマイト継手
            /// <summary>
            /// This sheet has no folder constant next to it. The housing folders that follow, 107
            /// and 108, are separate constants, so pairing them with this sheet is left to the
            /// calling code.
            /// </summary>
            public const string SusmateSheetID = "2-01-01-08-007";

            // エポキシ
            public const string JHousingEpoxyFolderID = "107";

            // ステンレスSUS304
            public const string JHousingSusFolderID = "108";
            #endregion

            #region ストロング継手

            // ステンレスSUS304
            public const string StrongJointSheetID = "2-01-01-08-008";

            // グルーブ(継手本体)	SUS 10K	Φ27.2
            public const string StrongSUS10KGrooveFolderID = "100";

            // リング(アウター管)	SUS 10K	Φ27.2
            public const string StrongSUS10KRingFolderID = "101";

            // グルーブ(継手本体)	ナイロン 10K	Φ27.2
            public const string StrongNylon10KGrooveFolderID = "102";

            // リング(アウター管)	ナイロン 10K	Φ27.2
            public const string StrongNylon10KRingFolderID = "103";

            // グルーブ(継手本体)	ホワイト 10K	Φ27.2
            public const string StrongWhite10KGrooveFolderID = "104";

            // リング(アウター管)	ホワイト 10K	Φ27.2
            public const string StrongWhite10KRingFolderID = "105";

            // グルーブ(継手本体)	SUS 20K	Φ34.0
            public const string StrongSUS20KGrooveFolderID = "106";

            // リング(アウター管)	SUS 20K	Φ34.0
            public const string StrongSUS20KRingFolderID = "107";

            // グルーブ(継手本体)	ナイロン 20K	Φ34.0
            public const string StrongNylon20KGrooveFolderID = "108";

            // リング(アウター管)	ナイロン 20K	Φ34.0
            public const string StrongNylon20KRingFolderID = "109";

            // グルーブ(継手本体)	ホワイト 20K	Φ34.0
            public const string StrongWhite20KGrooveFolderID = "110";

            // リング(アウター管)	ホワイト 20K	Φ34.0
            public const string StrongWhite20KRingFolderID = "111";

            // ソケット
            public const string StrongHousingSocketFolderID = "123";
            #endregion

            #region パワフル継手

            // ステンレスSUS304
            public const string PowerfulJointSheetID = "2-01-01-08-009";

            // グルーブ(継手本体)	SUS 10K	Φ27.2
            public const string PowerfulSUS10KFolderID = "101";

            // グルーブ(継手本体)	ナイロン 10K	Φ27.2
            public const string PowerfulNylon10KFolderID = "103";

            // グルーブ(継手本体)	ホワイト 10K	Φ27.2
            public const string PowerfulWhite10KFolderID = "105";

            // ソケット
            public const string PowerfulHousingSocketFolderID = "123";
            #endregion

            #region TOP継手

            // ステンレスSUS304
            public const string TopJointSheetID = "2-01-01-08-002";

            // ソケット
            public const string TopHousingSocketFolderID = "109";
            #endregion

            #region 冷媒配管部位

            // 冷媒配管(ハードタイプ)部位
            public const string Refrigerant2SheetID = "2-01-01-13-002";

            // 冷媒配管(ハードタイプ) 曲管(0～45゜)
            public const string Refrigerant2BendFolderID = "103";

            // 吸入トラップ
            public const string Refrigerant2SeparatorFolderID = "100";

            // 吸入トラップ
            public const string Refrigerant2SeparatorItemID = "0×0×0";

            // 吸入トラップ
            public const string Refrigerant2Separator2FolderID = "101";

            // 吸入トラップ
            public const string Refrigerant2Separator2ItemID = "0×0×0";

            // ヘアピントラップ
            public const string Refrigerant2Separator3FolderID = "102";

            // ヘアピントラップ
            public const string Refrigerant2Separator3ItemID = "0×0×0×0";

            //冷媒配管(被覆銅管) 部位
            public const string Refrigerant3SheetID = "2-01-01-13-003";

            // 冷媒配管(被覆銅管) 曲管(0～45゜)
            public const string Refrigerant3BendFolderID = "103";

            // 吸入トラップ
            public const string Refrigerant3SeparatorFolderID = "100";

            // 吸入トラップ
            public const string Refrigerant3SeparatorItemID = "0×0×0";

            // 吸入トラップ
            public const string Refrigerant3Separator2FolderID = "101";

            // 吸入トラップ
            public const string Refrigerant3Separator2ItemID = "0×0×0";

            // ヘアピントラップ
            public const string Refrigerant3Separator3FolderID = "102";

            // ヘアピントラップ
            public const string Refrigerant3Separator3ItemID = "0×0×0×0";

            //開き角度指定
            public const string BendSheetID = "2-01-01-14-001";
            /// <summary>
            /// The opening-angle bend has its own sheet, 2-01-01-14-001, with folder 100. The
            /// free-angle pipe sheet that follows is the next sequence, 002, in the same group.
            /// </summary>
            public const string BendFolderID = "100";
            #endregion

            #region  螺旋状に巻かれた金属ワモンビニールチューブ
            public const string SprinklerFlexSheetID = "1-01-01-10-003";
            #endregion

            #region  硬質塩化ビニ－ルライニング鋼管
            /// <summary>
            /// The lined pipe uses folder 101, while the pipe and copper entries around it use 100.
            /// </summary>
            public const string VinylVuSheetID = "1-01-01-03-001";
            public const string VinylVuFolderID = "101";
            #endregion

            #region 内面被覆鋼管（ダウロック継手式）
            /// <summary>
            /// This pipe sheet ends in 004, the same final sequence as the D-CIP-GX joint sheet
            /// further down, although the fourth group differs: 06 here and 09 for the joints.
            /// </summary>
            public const string DCipGXPipeSheetID = "1-01-01-06-004";
            public const string DCipGXPipeFolderID = "100";
            #endregion

            #region 銅管
            public const string CupPipeSheetID = "1-01-01-04-001";
            public const string CupPipeFolderID = "100";
            #endregion

            #region 銅管継手
            /// <summary>
            /// Copper pipe joints use sheet 001 and refrigerant copper joints use sheet 002 in the
            /// 2-01-01-07 group, and each has an elbow folder of 100.
            /// </summary>
            public const string CupJointSheetID = "2-01-01-07-001";
            public const string CupElbowJointFolderID = "100";
            #endregion

            #region 冷媒配管(銅管)継手
            public const string CupRefrigerantJointSheetID = "2-01-01-07-002";
            public const string CupRefrigerantElbowJointFolderID = "100";
            #endregion

            #region アタッチメント
            public const string MeterConnectionBracketSheetID = "2-01-01-12-001";
            #endregion

            #region フリー角度配管
            #region ロゴエルボ 
            /// <summary>
            /// FreeAnglePipeSheetID and FreeAnglePipeElbowSheetID hold the same value, and every
            /// other free-angle pipe shape repeats it, so six names give one sheet. The shapes
            /// differ only in folder, 100 to 104, and in their zero-pattern item values, which are
            /// the same as those of the free-angle duct fittings.
            /// </summary>
            public const string FreeAnglePipeSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeElbowSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeElbowFolderID = "100";
            public const string FreeAnglePipeElbowItemID = "0×0";
            #endregion
            #region Ｔ 
            public const string FreeAnglePipeTSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeTFolderID = "101";
            public const string FreeAnglePipeTItemID = "0×0×0";
            #endregion
            #region 十字
            public const string FreeAnglePipeCrossSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeCrossFolderID = "102";
            public const string FreeAnglePipeCrossItemID = "0×0×0×0";
            #endregion
            #region 異径
            public const string FreeAnglePipeReducerSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeReducerFolderID = "103";
            public const string FreeAnglePipeReducerItemID = "0×0";
            #endregion
            #region 蓋
            public const string FreeAnglePipeCapSheetID = "2-01-01-14-002";
            public const string FreeAnglePipeCapFolderID = "104";
            public const string FreeAnglePipeCapItemID = "0";
            #endregion
            #region 弁
            /// <summary>
            /// The free valve uses a sheet in the 2-01-99 group, the same group as the packing and
            /// weld-point sheets at the top of the class, rather than the 2-01-01-14 group of the
            /// other free-angle parts.
            /// </summary>
            public const string FreeValveSheetID = "2-01-99-02-001";
            public const string FreeValveFolderID = "100";
            #endregion
            #endregion
            #region メタルジョイント
            public const string MdJointSheetID = "2-01-01-01-015";
            public const string MdJointPacking1FolderID = "136";
            public const string MdJointPacking2FolderID = "137";
            #endregion
            #region メタコジョイント
            /// <summary>
            /// MdJointCoSheetID holds the same value as MdJointSheetID and declares no folder of
            /// its own. The only folders declared next to this sheet are the two packing folders,
            /// 136 and 137.
            /// </summary>
            public const string MdJointCoSheetID = "2-01-01-01-015";
            #endregion
            #region グロージョイントソケット挿し込み
            public const string GrowJointSocketSheetID = "2-01-01-05-007";
            /// <summary>
            /// Each of the three socket joints has its own sheet, but all three use folder 101
            /// rather than 100.
            /// </summary>
            public const string GrowJointSocketFolderID = "101";
            #endregion
            #region グロージョイント35ソケット挿し込み
            public const string GrowJoint35SocketSheetID = "2-01-01-05-008";
            public const string GrowJoint35SocketFolderID = "101";
            #endregion
            #region タスカルジョイントソケット挿し込み
            public const string TuscalJointSocketSheetID = "2-01-01-06-009";
            public const string TuscalJointSocketFolderID = "101";
            #endregion
            #region CIPジョイント
            public const string CipJointSheetID = "2-01-01-09-001";
            public const string CipJointPackingFolderID = "167";
            #endregion
            #region D-CIP-Tジョイント
            public const string DCipTJointSheetID = "2-01-01-09-002";
            /// <summary>
            /// The three D-CIP joints use consecutive sheets 002 to 004 after the CIP joint's 001
            /// and share packing folder 116, while the CIP joint uses 167. Folder 116 is therefore
            /// the packing folder on three different sheets.
            /// </summary>
            public const string DCipTJointPackingFolderID = "116";
            #endregion
            #region D-CIP-NSジョイント
            public const string DCipNSJointSheetID = "2-01-01-09-003";
            public const string DCipNSJointPackingFolderID = "116";
            #endregion
            #region D-CIP-GXジョイント
            public const string DCipGXJointSheetID = "2-01-01-09-004";
            public const string DCipGXJointPackingFolderID = "116";
            #endregion

            #region 耐火2層管（呼び径60～200）
            public const string PipeFireproofPipeSheetID = "1-01-01-03-005";
            public const string PipeFireproofPipeFolderID = "100";
            #endregion

            #region 特殊2層管（呼び径70～200）
            public const string PipeSoundproofPipeSheetID = "1-01-01-03-009";
            /// <summary>
            /// The special two-layer pipe sheet has five folders, 100 to 104, for combinations of
            /// VU and VP with the fireproof and straight variants. The Funen sheet below has only
            /// VU at 100 and VP at 101.
            /// </summary>
            public const string PipeSoundproofPipeVUFireproofFolderID = "100";
            public const string PipeSoundproofPipeVUFolderID = "101";
            public const string PipeSoundproofPipeVUStraightVPFolderID = "102";
            public const string PipeSoundproofPipeVPFolderID = "103";
            public const string PipeSoundproofPipeVPFireproofFolderID = "104";
            #endregion

            #region フネン2層管（呼び径80～200）
            public const string PipeFunenPipeSheetID = "1-01-01-03-010";
            public const string PipeFunenPipeVUFolderID = "100";
            public const string PipeFunenPipeVPFolderID = "101";
            #endregion

            #region 襟巻きドレンホース
            public const string DrainHosePipeSheetID = "1-01-01-10-002";
            public const string DrainHosePipeFolderID = "100";
            #endregion

            #region 冷媒配管(ハードタイプ)
            /// <summary>
            /// The digit in the refrigerant names does not give the pipe sheet's sequence.
            /// Refrigerant2PipeSheetID ends in 001 and Refrigerant3PipeSheetID ends in 002, while
            /// Refrigerant2SheetID and Refrigerant3SheetID end in 002 and 003. The parallel pipe
            /// takes 003, and the aluminium sheets take 011 and 012 with no folder.
            /// </summary>
            public const string Refrigerant2PipeSheetID = "1-01-01-11-001";
            public const string Refrigerant2PipeFolderID = "100";

            #endregion

            #region 冷媒配管(被覆銅管)
            public const string Refrigerant3PipeSheetID = "1-01-01-11-002";
            public const string Refrigerant3PipeFolderID = "100";
            #endregion
            #region 冷媒配管（アルミニウム多孔扁平管）
            public const string Refrigerant2AluminumPipeSheetID = "1-01-01-11-011";
            public const string Refrigerant3AluminumPipeSheetID = "1-01-01-11-012";
            #endregion

            #region 冷媒配管（平行管）
            public const string RefrigerantSinglePipeSheetID = "1-01-01-11-003";
            public const string RefrigerantSinglePipeFolderID = "100";
            #endregion

            #region 集合管（エルボ）
            /// <summary>
            /// The collecting elbow folders come in pairs by length, plain 100 and 101, Short 102
            /// and 103, and Long 104 and 105. In each pair the even value is the form without CO
            /// and the odd value is the WithCO form.
            /// </summary>
            public const string CollectingPipeBendSheetID = "2-03-14-01-015";
            public const string CollectingPipeBendFolderID = "100";
            public const string CollectingPipeBendWithCOCleanOutFolderID = "101";
            public const string CollectingPipeBendShortFolderID = "102";
            public const string CollectingPipeBendWithCOShortFolderID = "103";
            public const string CollectingPipeBendLongFolderID = "104";
            public const string CollectingPipeBendWithCOLongFolderID = "105";
            #endregion
            #region 弁類
            #region バタ弁
            /// <summary>
            /// The sanitary valve sheets are spread across the 2-01-02 groups 03, 04, 33 and 34,
            /// and none of them declares a folder, so only the sheet is given here.
            /// </summary>
            public const string SanitaryButterflyVSheetID = "2-01-02-03-502";

            #endregion

            #region ボール弁
            public const string SanitaryBallVSheetID = "2-01-02-04-504";
            #endregion

            #region ダイヤフラム弁
            public const string SanitaryDiaphragmVSheetID = "2-01-02-33-001";
            #endregion

            #region サイトグラス
            public const string SanitarySightGlassVSheetID = "2-01-02-34-001";
            #endregion
            #endregion
            #region 配管架台
            #region 設備用配管架台
            public const string RefrigerantPipeRackRectangleSheetID = "2-03-15-01-001";
            /// <summary>
            /// All the pipe rack folders are above 110: 111 and 115 for the rectangle sheet, and
            /// 113 and 116 for the mountain sheet. In each sheet, the WithSupport or WithBlock
            /// variant takes a higher folder than the plain stand.
            /// </summary>
            public const string RefrigerantPipeRackRectangleRDStandFolderID = "111";
            public const string RefrigerantPipeRackRectangleRDStandWithSupportFolderID = "115";
            #endregion
            #region 簡易架台
            public const string RefrigerantPipeRackMountainSheetID = "2-03-15-01-002";
            public const string RefrigerantPipeRackMountainGateStandFolderID = "113";
            public const string RefrigerantPipeRackMountainGateStandWithBlockFolderID = "116";
            #endregion
            #endregion
            #region 配管カバー
            #region 硬質発泡合成樹脂被覆材
            public const string PipeCoverRectangleSheetID = "2-03-15-01-003";
            /// <summary>
            /// The two cover sheets are 003 and 004 in the 2-03-15-01 group, the same group as the
            /// pipe racks above, and each declares a single straight folder at 100.
            /// </summary>
            public const string PipeCoverRectangleSDStraightFolderID = "100";
            #endregion
            #region グラスファイバー保温材
            public const string PipeCoverCircleSheetID = "2-03-15-01-004";
            public const string PipeCoverCirclePDStraightFolderID = "100";
            #endregion
            #endregion
            #endregion

            #region 支持類部位

            // ユーボルト吊り/通常管用
            public const string UBoltSheetID = "2-03-10-01-101";

            // ユーボルト吊り/通常管用/ウレタン巻き(ウレタンUP)
            public const string UBoltUrethaneRingSheetID = "2-03-10-01-109";

            // ユーボルト吊り/通常管用/ウレタン巻き(ウレタンリング)
            public const string UBoltUrethaneUPTypeSheetID = "2-03-10-01-110";

            // ユーボルト吊り/スパイラルダクト
            public const string UBoltForSpiralDuctSheetID = "2-03-10-01-112";

            // バンド吊り
            public const string SupportHangingBandSheetID = "2-03-10-02-104";

            // バンド吊り/防振架台装着形
            public const string SupportHangingBandWithSteadyRestSheetID = "2-03-10-02-106";

            // バンド吊り/防振架台装着形/横置き
            public const string SupportHangingBandWithSteadyRestSideSheetID = "2-03-10-02-112";

            // バンド吊り/通常管用/ウレタン巻き
            public const string SupportHangingBandUrethaneSheetID = "2-03-10-02-105";

            // バンド吊り/防振架台装着形/通常管用/ウレタン巻き
            public const string SupportHangingBandUrethaneWithSteadyRestSheetID = "2-03-10-02-107";

            // バンド吊り ツーボルト方式吊り金具
            public const string SupportHangerSheetID = "2-03-10-02-110";

            // バンド吊り/防振架台装着形 ツーボルト方式吊り金具
            public const string SupportHangerWithSteadyRestSheetID = "2-03-10-02-111";

            // バンド吊り/防火二重管用
            public const string SupportHangingBandForFireResitDoublePipeSheetID = "2-03-10-02-113";

            // バンド吊り/防火二重管用防振架台装着形
            public const string SupportHangingBandForFireResitDoublePipeWithSteadyRestSheetID = "2-03-10-02-114";

            // スパイラルダクト用バンド
            public const string SupportHangingBandForSpiralDuctSheetID = "2-03-10-02-115";

            // スパイラルダクト用バンド ツーポイントハンガー
            public const string SupportHangingBandForSpiralDuctTwoPointHangerSheetID = "2-03-10-02-117";

            // スパイラルダクト用バンド 鉄筋破断バンド(鉄筋カット)
            public const string SupportHangingBandForSpiralDuctIronStripBandSheetID = "2-03-10-02-118";

            // スパイラルダクト用バンド 鉄筋破断バンド(鉄筋カット)/ハンガーボルト装着形
            public const string SupportHangingBandForSpiralDuctIronStripBandWithHangingBoltSheetID = "2-03-10-02-119";

            // スパイラルダクト用バンド/防振架台装着形
            public const string SupportHangingBandForSpiralDuctWithSteadyRestSheetID = "2-03-10-02-116";

            // 横吊
            public const string SupportStandingBandSheetID = "2-03-10-01-111";

            // カットピン固定
            public const string SupportFloorBandSheetID = "2-03-10-01-108";

            // 天井吊ボルト四丁専用
            public const string SupportAllScrewBoltSheetID = "2-03-10-02-102";

            // 振止め金具
            public const string SupportSteadyRestForAirConditioningEquipmentSheetID = "2-03-10-03-102";

            // 防振架台
            public const string SupportBaseForIsolationFittingID = "2-03-10-04-101";

            #region ローラー吊
            /// <summary>
            /// The roller hanging sheets in 2-03-10-03 use sequences 101 and 103 to 105. They skip
            /// 102, which SupportSteadyRestForAirConditioningEquipmentSheetID holds. The old roller
            /// entries further down use 001 and 003 to 007 in the same group, and 002 belongs to
            /// the old steady rest.
            /// </summary>
            public const string SupportRollerHangingBandRectSheetID = "2-03-10-03-101";
            public const string SupportRollerHangingBandSetTypeSheetID = "2-03-10-03-103";
            public const string SupportRollerHangingBandRectWithSteadyRestSheetID = "2-03-10-03-104";
            public const string SupportRollerHangingBandSetTypeWithSteadyRestSheetID = "2-03-10-03-105";
            #endregion

            #region 鉄骨支持架台
            #region 手すり存在
            #region Ｌ型持ち出し部位
            public const string SupportSupportSteelBracketSheetID = "2-03-10-04-102";
            #endregion
            #region 受け金物部位
            /// <summary>
            /// The bracket, counter and steel sheets take 102 to 104 in the 2-03-10-04 group, right
            /// after the isolation base at 101. The hanging and vertical sheets continue from 105.
            /// Sequences 111 and 113 to 120 are not used by any constant in this class.
            /// </summary>
            public const string SupportSupportSteelCounterSheetID = "2-03-10-04-103";
            #endregion
            #region 鉄骨材部位
            public const string SupportSupportSteelSteelSheetID = "2-03-10-04-104";
            #endregion
            #region 鋼製吊り上げブラケット部位
            // ブラケット
            public const string SupportSupportSteelHangingBracketSheetID = "2-03-10-04-105";
            // ブラケット/梁へ
            public const string SupportSupportSteelHangingBracketToBeamSheetID = "2-03-10-04-106";
            #endregion
            #region 立上り支柱部位
            // Ｌ型ブラケット
            public const string SupportSupportSteelVerticalBracketSheetID = "2-03-10-04-107";
            // H鋼
            public const string SupportSupportSteelVerticalSteelForDuctToSlabSheetID = "2-03-10-04-109";
            // L型ブラケット エルボ
            public const string SupportSupportSteelVerticalBracketForDuctSheetID = "2-03-10-04-110";
            // 支柱鉄骨
            public const string SupportSupportSteelVerticalSteelToSlab1SheetID = "2-03-10-04-108";
            // 支柱鉄骨/埋め込み
            public const string SupportSupportSteelVerticalSteelToSlab2SheetID = "2-03-10-04-112";
            #endregion
            #endregion
            #region 手すり非事項
            #region 鋼製吊り上げブラケット部位
            // ブラケット
            public const string SupportSupportSteelHangingBracket_Duct1SheetID = "2-03-10-04-121";
            // ブラケット/梁へ
            public const string SupportSupportSteelHangingBracket1SheetID = "2-03-10-04-122";
            // ブラケット
            public const string SupportSupportSteelHangingBracketToBeam_Duct1SheetID = "2-03-10-04-123";
            // ブラケット/梁へ
            public const string SupportSupportSteelHangingBracketToBeam1SheetID = "2-03-10-04-124";

            // ブラケット
            public const string SupportSupportSteelHangingBracket_Duct2SheetID = "2-03-10-04-125";
            // ブラケット/梁へ
            public const string SupportSupportSteelHangingBracket2SheetID = "2-03-10-04-126";
            // ブラケット
            public const string SupportSupportSteelHangingBracketToBeam_Duct2SheetID = "2-03-10-04-127";
            // ブラケット/梁へ
            public const string SupportSupportSteelHangingBracketToBeam2SheetID = "2-03-10-04-128";

            #endregion
            #region 立上り支柱部位
            // 単位シングル
            public const string SupportSupportSteelOneVerticalMemberSheetID = "2-03-10-04-129";
            /// <summary>
            /// The one-vertical-member pair closes the steel support block with 129 and 130, after
            /// the hanging bracket run 121 to 128.
            /// </summary>
            public const string SupportSupportSteelOneVerticalMemberToBeamSheetID = "2-03-10-04-130";
            #endregion
            #endregion
            #endregion

            #region 鉄筋類
            // 鉄筋コーナーガセット
            public const string SteelPlateGussetSheetID = "2-03-13-02-001";
            // 鉄筋／四角
            public const string SteelPlateRibRectangleSheetID = "2-03-13-02-002";
            // 鉄筋／三角
            public const string SteelPlateRibTriangleSheetID = "2-03-13-02-003";
            // 鉄筋／丸穴
            public const string SteelBoltHoleCircularSheetID = "2-03-13-01-101";
            // 鉄筋／長穴
            public const string SteelBoltHoleOvalSheetID = "2-03-13-01-102";
            #endregion
            #endregion

            #region 以下、Vallelia.Mono旧部位
            #region 支持類

            // ユーボルト吊り/通常管用
            public const string OldSupportUBoltSheetID = "2-03-10-01-001";

            // ユーボルト吊り/通常管用/ウレタン巻き(ウレタンUP)
            public const string OldSupportUBoltUrethaneUPSheetID = "2-03-10-01-010";

            // ユーボルト吊り/通常管用/ウレタン巻き(ウレタンリング)
            public const string OldSupportUBoltUrethaneRingSheetID = "2-03-10-01-009";

            // サドルバンド式立吊/通常管用
            public const string OldSupportSaddleBandSheetID = "2-03-10-01-002";

            // バンド吊り
            public const string OldSupportHangingBandSheetID = "2-03-10-02-004";

            // バンド吊り/防振架台装着形
            public const string OldSupportHangingBandWithSteadyRestSheetID = "2-03-10-02-006";

            // バンド吊り/防振架台装着形/横置き
            public const string OldSupportHangingBandWithSteadyRestSideSheetID = "2-03-10-02-012";

            // バンド吊り/通常管用/ウレタン巻き
            public const string OldSupportHangingBandUrethaneSheetID = "2-03-10-02-005";

            // バンド吊り/防振架台装着形/通常管用/ウレタン巻き
            public const string OldSupportHangingBandUrethaneWithSteadyRestSheetID = "2-03-10-02-007";

            // バンド吊り ツーボルト方式吊り金具
            public const string OldSupportHangerSheetID = "2-03-10-02-010";

            // バンド吊り/防振架台装着形 ツーボルト方式吊り金具
            public const string OldSupportHangerWithSteadyRestSheetID = "2-03-10-02-011";

            // バンド吊り/防火二重管用
            public const string OldSupportHangingBandForFireResitDoublePipeSheetID = "2-03-10-02-013";

            // バンド吊り/防火二重管用防振架台装着形
            public const string OldSupportHangingBandForFireResitDoublePipeWithSteadyRestSheetID = "2-03-10-02-014";

            // 横吊
            public const string OldSupportStandingBandSheetID = "2-03-10-01-011";

            // カットピン固定
            public const string OldSupportFloorBandSheetID = "2-03-10-01-008";

            // 天井吊ボルト四丁専用
            public const string OldSupportAllScrewBoltSheetID = "2-03-10-02-002";

            // 振止め金具
            public const string OldSupportSteadyRestForAirConditioningEquipmentSheetID = "2-03-10-03-002";

            // 防振架台
            public const string OldSupportBaseForIsolationFitting = "2-03-10-04-001";
            #region ローラー吊
            // 方型◆
            public const string OldSupportRollerHangingBandRectSheetID = "2-03-10-03-001";
            // セットタイプ
            public const string OldSupportRollerHangingBandSetTypeSheetID = "2-03-10-03-003";
            // 方◆/防振架台装着形
            public const string OldSupportRollerHangingBandRectWithSteadyRestSheetID = "2-03-10-03-004";
            // セットタイプ/防振架台装着形
            public const string OldSupportRollerHangingBandSetTypeWithSteadyRestSheetID = "2-03-10-03-005";
            // プットタイプ
            public const string OldSupportRollerHangingBandPutTypeSheetID = "2-03-10-03-006";
            // プットタイプ/カバー付き
            public const string OldSupportRollerHangingBandPutTypeWithCoverSheetID = "2-03-10-03-007";
            #endregion
            #region 鉄筋類

            // 鉄筋／丸穴
            public const string OldSteelBoltHoleCircularSheetID = "2-03-13-01-001";

            // 鉄筋／長穴
            public const string OldSteelBoltHoleOvalSheetID = "2-03-13-01-002";
            #endregion
            #endregion
            #endregion

            #region 建築
            #region 機械基礎
            public const string MachineFoundationSheetID = "2-03-17-01-001";
            /// <summary>
            /// The machine foundation entry has a sheet and a literal item name but no folder
            /// constant.
            /// </summary>
            public const string MachineFoundationItemID = "機械基礎";
            #endregion
            #endregion

            #region 記号 2-07-01 部位
            #region 防災用ダンパ
            /// <summary>
            /// The fire damper, damper, canvas, VAV, CAV and silent elbow symbols all share sheet
            /// 2-07-01-04-001 and folder 100, so the item name is the only field that separates
            /// them. The pipe-shaft damper symbol below uses the same sheet and folder but declares
            /// no item name.
            /// </summary>
            public const string FireDamperSymbolSheetID = "2-07-01-04-001";
            public const string FireDamperSymbolFolderID = "100";
            /// <summary>
            /// On this shared sheet and folder, the item value is the only distinguishing field.
            /// Any change to its text, even to the trailing long-vowel mark, turns it into a
            /// different key.
            /// </summary>
            public const string FireDamperSymbolItemID = "防災用ダンパー";
            #endregion
            #region ダンパ
            public const string DamperSymbolSheetID = "2-07-01-04-001";
            public const string DamperSymbolFolderID = "100";
            public const string DamperSymbolItemID = "ダンパー";
            #endregion
            #region キャンバス
            public const string CanvasSymbolSheetID = "2-07-01-04-001";
            public const string CanvasSymbolFolderID = "100";
            public const string CanvasSymbolItemID = "キャンバス";
            #endregion
            #region VAV
            public const string VAVSymbolSheetID = "2-07-01-04-001";
            public const string VAVSymbolFolderID = "100";
            public const string VAVSymbolItemID = "可変風量ユニット";
            #endregion
            #region CAV
            public const string CAVSymbolSheetID = "2-07-01-04-001";
            public const string CAVSymbolFolderID = "100";
            public const string CAVSymbolItemID = "定風量ユニット";
            #endregion
            #region 消音エルボ
            public const string SilentElbowSymbolSheetID = "2-07-01-04-001";
            public const string SilentElbowSymbolFolderID = "100";
            public const string SilentElbowSymbolItemID = "消音エルボ";
            #endregion
            #region 目的別記号
            public const string PurposeSymbolSheetID = "2-07-01-01-001";
            public const string PurposeSymbolFolderID = "100";
            #endregion
            #region ファン
            /// <summary>
            /// The Joint0 to Joint4 symbols and the four duct joint symbols share sheet
            /// 2-07-01-02-001 and are told apart by folders 100 to 108, with no value used twice.
            /// The assignments are Joint0 100, Joint1 101, Joint4 102, DuctJoint 103, Joint2 104,
            /// Joint3 105, DuctJoint2 106, DuctJoint1 107 and DuctJoint3 108. The digit in each
            /// name therefore does not follow the folder order.
            /// </summary>
            public const string Joint0SymbolSheetID = "2-07-01-02-001";
            public const string Joint0SymbolFolderID = "100";
            #endregion
            #region 機械室内配管
            public const string Joint1SymbolSheetID = "2-07-01-02-001";
            public const string Joint1SymbolFolderID = "101";
            #endregion
            #region ダクト接続装置
            public const string Joint2SymbolSheetID = "2-07-01-02-001";
            public const string Joint2SymbolFolderID = "104";
            #endregion
            #region チラーユニット
            public const string Joint3SymbolSheetID = "2-07-01-02-001";
            public const string Joint3SymbolFolderID = "105";
            #endregion
            #region 冷却塔
            public const string Joint4SymbolSheetID = "2-07-01-02-001";
            public const string Joint4SymbolFolderID = "102";
            #endregion
            #region 分岐チーズ
            public const string DuctJointSymbolSheetID = "2-07-01-02-001";
            public const string DuctJointSymbolFolderID = "103";
            #endregion
            #region T継手チーズ
            public const string DuctJoint2SymbolSheetID = "2-07-01-02-001";
            public const string DuctJoint2SymbolFolderID = "106";
            #endregion
            #region 合流チーズ
            public const string DuctJoint1SymbolSheetID = "2-07-01-02-001";
            public const string DuctJoint1SymbolFolderID = "107";
            #endregion
            #region 分岐シューズ
            public const string DuctJoint3SymbolSheetID = "2-07-01-02-001";
            public const string DuctJoint3SymbolFolderID = "108";
            #endregion
            #region 弁類
            public const string ValveSymbolSheetID = "2-07-01-03-001";
            public const string ValveSymbolFolderID = "100";
            /// <summary>
            /// The valve and gauge symbols each have one folder, 100, plus literal item names for
            /// particular items; the gauge folder has two such names, for pressure and for
            /// temperature.
            /// </summary>
            public const string ValveSymbolAirVentItemID = "自動空気抜き弁";
            #endregion
            #region その他継手類
            public const string SpecialJointSymbolSheetID = "2-07-01-03-002";
            public const string SpecialJointSymbolFolderID = "100";
            #endregion
            #region 計器類
            public const string GaugeSymbolSheetID = "2-07-01-03-003";
            public const string GaugeSymbolFolderID = "100";
            public const string GaugeSymbolPressureItemID = "圧力計";
            public const string GaugeSymbolTemperatureItemID = "温度計";
            #endregion
            #region 金物類
            public const string MetalFittingSymbolSheetID = "2-07-01-05-002";
            public const string MetalFittingSymbolFolderID = "100";
            #endregion
            #region 防災用自動点検装置
            /// <summary>
            /// The metal fitting, fire parts, water parts and access door symbols each have their
            /// own sheet, with folder 100 and no item name.
            /// </summary>
            public const string FirePartsSymbolSheetID = "2-07-01-05-005";
            public const string FirePartsSymbolFolderID = "100";
            #endregion
            #region パイプシャフト内点検口設置部位　中点・パイプシャフト出入口部位
            public const string PipeDuctDamperSymbolSheetID = "2-07-01-04-001";
            public const string PipeDuctDamperSymbolFolderID = "100";
            #endregion
            #region 水設備
            public const string WaterPartsSymbolSheetID = "2-07-01-05-001";
            public const string WaterPartsSymbolFolderID = "100";
            #endregion
            #region アクセスドア(400角)
            public const string AccessdoorSymbolSheetID = "2-07-01-06-001";
            public const string AccessdoorSymbolFolderID = "100";
            #endregion
            #region エンド伏せ記号
            public const string EndOfUseSheetID = "2-06-02-99-001";
            public const string EndOfUseFolderID = "100";
            /// <summary>
            /// This end-of-use entry is on sheet 2-06-02-99-001 with the item エンド伏せ. The end-of-use
            /// symbol below uses 2-07-01-99-002 and three item names that add (角), (丸) or (なし) to
            /// the same base text, so the two sets share no sheet.
            /// </summary>
            public const string EndOfUseItemID = "エンド伏せ";

            /// <summary>
            /// The electric wire symbol takes the next sequence, 002, in the same 2-06-02-99 group
            /// as the end-of-use entry, and also uses folder 100.
            /// </summary>
            public const string ElectricWireSymbolSheetID = "2-06-02-99-002";
            public const string ElectricWireSymbolFolderID = "100";
            public const string ElectricWireSymbolItemID = "立上り・引下げ";
            #endregion
            #region エンド伏せ
            public const string EndOfUseSymbolSheetID = "2-07-01-99-002";
            public const string EndOfUseSymbolFolderID = "100";
            public const string EndOfUseSymbolRectItemID = "エンド伏せ(角)";
            public const string EndOfUseSymbolCircleItemID = "エンド伏せ(丸)";
            /// <summary>
            /// The three item names differ only in their bracketed suffix, so choosing a variant
            /// means choosing one of these three constants. Unlike the port keys at the top of the
            /// class, they have no builder method.
            /// </summary>
            public const string EndOfUseSymbolNoneItemID = "エンド伏せ(なし)";

            #endregion

            #region 圧力計・温度計

            /* 圧力計（垂直引出し型 タグ付）*/
            public const string ComVerticalPresGaugeSheetID = "2-01-02-24-001";

            #region ネジ込み平板型用の圧力計
            /* 　ネジ込み型立形平板型圧力計　*/
            public const string ScrewVerticalPlatePresGaugeSheetID = "2-01-02-24-501";
            /// <summary>
            /// The two screw-type pressure gauges share sheet 2-01-02-24-501 with folders 100 and
            /// 101. ComVerticalPresGaugeSheetID above uses the 001 sheet of the same group and has
            /// no folder.
            /// </summary>
            public const string ScrewVerticalPlatePresGaugeFolderID = "100";

            /* 　ネジ込み型立形平板型埋込圧力計　*/
            public const string ScrewFlushPresGaugeSheetID = "2-01-02-24-501";
            public const string ScrewFlushPresGaugeFolderID = "101";
            #endregion
            #region 温度計
            /* 　ネジ込み型I型温度計　*/
            public const string ScrewIstemThermoMeterSheetID = "2-01-02-24-502";
            /// <summary>
            /// The four thermometers share sheet 502 in the same group, with folders 100, 102, 107
            /// and 109. The values between these folders are not used by any constant in this
            /// class.
            /// </summary>
            public const string ScrewIstemThermoMeterFolderID = "100";

            /* 　フランジ型 I型温度計　*/
            public const string FlangeIstemThermoMeterSheetID = "2-01-02-24-502";
            public const string FlangeIstemThermoMeterFolderID = "102";

            /* 　ネジ込み型T型温度計　*/
            public const string ScrewTstemThermoMeterSheetID = "2-01-02-24-502";
            public const string ScrewTstemThermoMeterFolderID = "107";

            /* 　フランジ型 T型温度計　*/
            public const string FlangeTstemThermoMeterSheetID = "2-01-02-24-502";
            public const string FlangeTstemThermoMeterFolderID = "109";
            #endregion
            #endregion
            #endregion

            #region 系統図
            #region 系統図機器部位
            public const string DuctApparatusSheetID = "2-08-01-02-001";
            #endregion
            #region 吹出口風船図
            /// <summary>
            /// The balloon and suction folders both hold 100 and declare no sheet. In this region,
            /// DuctApparatusSheetID is the only sheet constant, and the numbered item names differ
            /// only in their 吹出 or 吸込 prefix and their digit.
            /// </summary>
            public const string DiffuserBalloonFolderID = "100";
            public const string DiffuserBalloon1ItemID = "吹出1(シングル)";
            public const string DiffuserBalloon2ItemID = "吹出2(シングル)";
            #endregion
            #region 吸込口丸付図
            public const string DiffuserSuctionFolderID = "100";
            public const string DiffuserSuction1ItemID = "吸込1(シングル)";
            public const string DiffuserSuction2ItemID = "吸込2(シングル)";
            #endregion
            #endregion

            #region 計測機器
            #region 標準接続計器取付け3ポイント
            /// <summary>
            /// The two conversion sheets are both in the 2-01-02-28 group but use sequences 001 and
            /// 506, and their names differ only in the trailing _1 and _2. Neither declares a
            /// folder.
            /// </summary>
            public const string Convert01060100_1SheetID = "2-01-02-28-001";
            public const string Convert01060100_2SheetID = "2-01-02-28-506";
            #endregion
            #endregion

        #endregion
        #region パーツ定義書の項目名
        /// <summary>
        /// 形状タイプ
        /// </summary>
        public const string ShapeType = "形状タイプ";
        /// <summary>
        /// メインサイズ
        /// </summary>
        public const string MainSize = "メインサイズ";
        /// <summary>
        /// 種類
        /// </summary>
        public const string RouteSizeCategory = "サイズ種類";
        /// <summary>
        /// 接続口種類
        /// </summary>
        public const string SizeCategory = "接続口種類";
        /// <summary>
        /// ルーツ番号
        /// </summary>
        public const string RootNo = "ルーツ位置";
        /// <summary>
        /// デフォルト
        /// </summary>
        public const string Default = "デフォルト";
        /// <summary>
        /// 通称
        /// </summary>
        public const string PopularName = "通称";
        /// <summary>
        /// 動作タイプ
        /// </summary>
        public const string BehaviorType = "動作タイプ";
        /// <summary>
        /// 名称
        /// </summary>
        public const string Name = "名称";
        /// <summary>
        /// 接合方法
        /// </summary>
        public const string JointMethod = "接合方法";
        /// <summary>
        /// 接合工法
        /// </summary>
        public const string JointConstruction = "接合工法タイプ";
        /// <summary>
        /// 接合工法
        /// </summary>
        public const string JointConstructionN = "接合工法タイプ(媒介含む)";
        /// <summary>
        /// 接合凹凸
        /// </summary>
        public const string JointGender = "接合凹凸タイプ";
        /// <summary>
        /// 接合凹凸
        /// </summary>
        public const string JointGenderN = "接合凹凸タイプ(媒介含む)";
        /// <summary>
        /// 接合材料
        /// </summary>
        public const string JointMaterial = "接合材料タイプ";
        /// <summary>
        /// 接合材料
        /// </summary>
        public const string JointMaterialN = "接合材料タイプ(媒介含む)";
        /// <summary>
        /// 接合角度
        /// </summary>
        public const string JointAngleN = "接合角度タイプ(媒介含む)";
        /// <summary>
        /// 管端の加工方法
        /// </summary>
        public const string FablicateType = "管端の加工方法";
        /// <summary>
        /// 媒介部材1
        /// </summary>
        public const string Notch1 = "媒介部材1";
        /// <summary>
        /// 媒介部材2
        /// </summary>
        public const string Notch2 = "媒介部材2";
        /// <summary>
        /// 媒介部材3
        /// </summary>
        public const string Notch3 = "媒介部材3";
        /// <summary>
        /// サイズ
        /// </summary>
        public const string InsideSize = "サイズ";
        /// <summary>
        /// 外径
        /// </summary>
        public const string OutsideSize = "外径";
        /// <summary>
        /// 接続口①
        /// </summary>
        public const string InsideSize1 = "接続口①";
        /// <summary>
        /// 接続口②
        /// </summary>
        public const string InsideSize2 = "接続口②";
        /// <summary>
        /// 外径①
        /// </summary>
        public const string OutsideSize1 = "外径①";
        /// <summary>
        /// 外径②
        /// </summary>
        public const string OutsideSize2 = "外径②";
        /// <summary>
        /// 単線距離①
        /// </summary>
        public const string SingleLineLength1 = "単線距離①";
        /// <summary>
        /// 単線距離②
        /// </summary>
        public const string SingleLineLength2 = "単線距離②";
        /// <summary>
        /// 単線距離③
        /// </summary>
        public const string SingleLineLength3 = "単線距離③";
        /// <summary>
        /// 単線距離④
        /// </summary>
        public const string SingleLineLength4 = "単線距離④";
        /// <summary>
        /// 板厚
        /// </summary>
        public const string DuctSheetThickness = "板厚";
        /// <summary>
        /// 絶対粗度
        /// </summary>
        public const string RoughnessDegree = "絶対粗度";
        /// <summary>
        /// フレキ最大半径
        /// </summary>
        public const string FlexMaxRadius = "フレキの最大半径";
        /// <summary>
        /// 保温外径
        /// </summary>
        public const string InsulationOutsideSize = "保温外径";
        /// <summary>
        /// 定尺長さ
        /// </summary>
        public const string RoutePitchLength = "定尺長さ";
        /// <summary>
        /// コイル長さ
        /// </summary>
        public const string FlexRoutePitchLength = "コイル長さ";
        /// <summary>
        /// 記号
        /// </summary>
        public const string SymbolPartsPath = "記号";
        /// <summary>
        /// 管端図形①
        /// </summary>
        public const string PipeEdgeFlagS = "管端図形①";
        /// <summary>
        /// 管端図形②
        /// </summary>
        public const string PipeEdgeFlagE = "管端図形②";
        /// <summary>
        /// 分岐異径
        /// </summary>
        public const string JointDifferentDiameter = "分岐異径";
        /// <summary>
        /// デフォルト継手
        /// </summary>
        public const string DefaultJoint = "デフォルト継手";
        /// <summary>
        /// 記号縮尺
        /// </summary>
        public const string SymbolScale = "記号縮尺";
        #endregion
    }
}
