/*
 * Supplies fixed part IDs for fittings, diffusers, pits, foundations and bolts, and converts part
 * IDs when a bus duct moves to another sheet. Each static getter builds a PartsID from hard-coded
 * sheet and folder strings, sometimes with a third text argument, and passes it through
 * GetPartsIDByLanguage. GetSymbolPartsID picks that pair from an entity type name.
 * GetSolvoRioEBDBusductBox works on an existing instance: it builds a pair table for the old and
 * new sheet, then reads this instance's FolderID against one side of that table.
 */
using System;
using ValleLia.Math;


namespace ValleLia.Tools
{
    public partial class PartsID
    {
        #region 指定したエンティティタイプのシンボルに対して部材IDを取得
        // 指定したエンティティタイプのシンボルに対して部材IDを取得
        public static PartsID GetSymbolPartsID(string entityTypeName, string itemID)
        {
            // Exact string comparisons, checked in order, so the first matching type wins; itemID
            // is passed on as the third constructor argument.
            if (entityTypeName == "Facility.Valve.Valve") return (new PartsID("2-07-01-03-001", "100", itemID)).GetPartsIDByLanguage();
            if (entityTypeName == "Facility.Valve.SpecialJoint") return (new PartsID("2-07-01-03-002", "100", itemID)).GetPartsIDByLanguage();
            if (entityTypeName == "Facility.Valve.Gauge") return (new PartsID("2-07-01-03-003", "100", itemID)).GetPartsIDByLanguage();
            if (entityTypeName == "Facility.Valve.MetalFitting") return (new PartsID("2-07-01-05-002", "100", itemID)).GetPartsIDByLanguage();  //金属継手
            // Two entity types from different groups share one sheet and folder pair, so both
            // return equal IDs for the same itemID.
            if (entityTypeName == "Facility.Valve.Sprinkler" || entityTypeName == "Facility.Machine.FireParts") return (new PartsID("2-07-01-05-005", "100", itemID)).GetPartsIDByLanguage();  //スプリンクラー
            // Four type names, spread over the Valve and Diffuser groups, all map to the same
            // pair.
            if ((entityTypeName == "Facility.Valve.PipeDuctDamper" || entityTypeName == "Facility.Diffuser.Nozzle" || entityTypeName == "Facility.Diffuser.Panker" || entityTypeName == "Facility.Diffuser.Bendcap"))
                return (new PartsID("2-07-01-04-001", "100", itemID)).GetPartsIDByLanguage();  //ダクト用部材
            if (entityTypeName == "Facility.Valve.WaterMeter" || entityTypeName == "Facility.Machine.WaterParts") return (new PartsID("2-07-01-05-001", "100", itemID)).GetPartsIDByLanguage();  //水道用部材
            if (entityTypeName == "Facility.Machine.Accessdoor") return (new PartsID("2-07-01-06-001", "100", itemID)).GetPartsIDByLanguage();  //人孔(点検口)

            // Any other type name, including null, matches none of the checks above and gets a
            // default-constructed PartsID.
            return (new PartsID()).GetPartsIDByLanguage();
        }
        #endregion


        #region アネモ
        // 角アネモの部材IDを取得
        public static PartsID GetAnemoRectPartsID()
        {
            return (new PartsID("2-02-01-05-001", "100")).GetPartsIDByLanguage();
        }
        // 丸アネモの部材IDを取得
        public static PartsID GetAnemoCirclePartsID()
        {
            // Round and rectangular anemos share one sheet and differ only in folder, "101"
            // against "100"; several groups below follow the same pattern.
            return (new PartsID("2-02-01-05-001", "101")).GetPartsIDByLanguage();
        }

        #endregion

        #region 吹き出し
        // 吹き出し（点状）の部材IDを取得
        public static PartsID GetBendcapCirclePartsID()
        {
            return (new PartsID("2-02-01-05-013", "101")).GetPartsIDByLanguage();
        }
        // 吹き出し（深型）の部材IDを取得
        public static PartsID GetBendcapDeepPartsID()
        {
            return (new PartsID("2-02-01-05-013", "102")).GetPartsIDByLanguage();
        }
        // 吹き出しのみ（フード無し）の部材IDを取得
        public static PartsID GetBendcapNonePartsID()
        {
            return (new PartsID("2-02-01-05-013", "100")).GetPartsIDByLanguage();
        }


        #endregion

        #region ノズル
        // ノズル（深型）の部材IDを取得
        public static PartsID GetNozzlePartsID()
        {
            return (new PartsID("2-02-01-05-011", "100")).GetPartsIDByLanguage();
        }
        // ノズル（2重）の部材IDを取得
        public static PartsID GetNozzleDoublePartsID()
        {
            return (new PartsID("2-02-01-05-011", "101")).GetPartsIDByLanguage();
        }
        #endregion

        #region パンカ
        // 角パンカの部材IDを取得
        public static PartsID GetPanRectPartsID()
        {
            return (new PartsID("2-02-01-05-002", "100")).GetPartsIDByLanguage();
        }
        // 丸パンカの部材IDを取得
        public static PartsID GetPanCirclePartsID()
        {
            return (new PartsID("2-02-01-05-002", "101")).GetPartsIDByLanguage();
        }

        #endregion

        #region 煙突
        // 煙突の部材IDを取得
        public static PartsID GetSmokePartsID()
        {
            return (new PartsID("2-02-01-05-006", "100")).GetPartsIDByLanguage();
        }


        #endregion

        #region 冷媒ヘッダー
        //冷媒ヘッダーの部材IDを取得
        public static PartsID GetRefrigerantHeaderPartsID()
        {
            // 通常の冷媒ヘッダーの場合は、フォルダIDが「冷媒ヘッダー」の部材を取得
            return (new PartsID("2-03-12-01-003", "100", "冷媒ヘッダー")).GetPartsIDByLanguage();
        }
        #endregion

        #region ガスパイプ (白)
        //ガスパイプ(白)の部材IDを取得
        public static PartsID GetPipeGasWhite()
        {
            return (new PartsID("1-01-01-01-001", "101", "")).GetPartsIDByLanguage();
        }
        #endregion

        #region レジスタ
        // レジスタの部材IDを取得
        public static PartsID GetDiffuserRegisterPartsID()
        {
            return (new PartsID("2-02-01-05-003", "100")).GetPartsIDByLanguage();
        }
        #endregion

        #region BL/CL
        // BLの部材IDを取得
        public static PartsID GetDiffuserBLPartsID()
        {
            return (new PartsID("2-02-01-05-004", "100")).GetPartsIDByLanguage();
        }
        // CLの部材IDを取得
        public static PartsID GetDiffuserCLPartsID()
        {
            return (new PartsID("2-02-01-05-004", "101")).GetPartsIDByLanguage();
        }
        #endregion

        #region 吹出口吹出１、２

        /// <summary>
        /// The four balloon and suction getters share sheet and folder, and differ only in the
        /// third argument text.
        /// </summary>
        public static PartsID GetDiffuserBalloon1FolderPartsID()
        {
            return (new PartsID("2-08-01-02-001", "100", "吹出1(シングル)")).GetPartsIDByLanguage();
        }
        public static PartsID GetDiffuserBalloon2FolderPartsID()
        {
            return (new PartsID("2-08-01-02-001", "100", "吹出2(シングル)")).GetPartsIDByLanguage();
        }

        public static PartsID GetDiffuserSuction1FolderPartsID()
        {
            return (new PartsID("2-08-01-02-001", "100", "吸込1(シングル)")).GetPartsIDByLanguage();
        }

        public static PartsID GetDiffuserSuction2FolderPartsID()
        {
            return (new PartsID("2-08-01-02-001", "100", "吸込2(シングル)")).GetPartsIDByLanguage();
        }
        #endregion

        #region 桝
        // コンクリート桝(角)
        public static PartsID GetCubeCellPartsID()
        {
            return (new PartsID("2-01-02-32-001", "100", "コンクリート桝(角)")).GetPartsIDByLanguage();
        }
        // コンクリート桝(丸)
        public static PartsID GetCylinderCellPartsID()
        {
            return (new PartsID("2-01-02-32-002", "100", "コンクリート桝(丸)")).GetPartsIDByLanguage();
        }
        // コンクリート桝(大型)
        public static PartsID GetBiggerCellPartsID()
        {
            return (new PartsID("2-01-02-32-003", "100", "コンクリート桝(大型)")).GetPartsIDByLanguage();
        }
        // 小口径塩ビ桝
        public static PartsID GetSmallerCellPartsID()
        {
            return (new PartsID("2-01-02-32-004", "100", "小口径塩ビ桝")).GetPartsIDByLanguage();
        }
        #endregion

        #region 機械基礎
        public static PartsID GetMachineFoundationPartsID()
        {
            return (new PartsID("2-03-17-01-001", "100", "機械基礎")).GetPartsIDByLanguage();
        }
        #endregion

        #region 配管(角度スプールシート付加／呼び径・保湿あり)
        // 自由角度配管シートの部材IDを取得
        public static PartsID GetFreeAnglePipeSheetPartsID()
        {
            return (new PartsID("2-01-01-14-002", "")).GetPartsIDByLanguage();
        }
        #endregion

        #region ボルト/全ねじ
        public static PartsID GetAllScrewBoltPartsID()
        {
            return (new PartsID("2-03-10-02-002", "100")).GetPartsIDByLanguage();
        }

        #endregion

        #region EBD用
        /// <summary>
        /// Bus duct kinds named for the EBD section; None is the default value 0.
        /// </summary>
        public enum ElBusDuctTypes
        {
            None,
            EBDIndoor,
            SST,
            EBDOutdoor
        }
        
        /// <summary>
        /// バスダクトのシートIDを変更する際に、フォルダIDを変更先のシートに対応するものへ変換した部材IDを取得
        /// 2-06-02-01-008 : EBD(防火)
        /// 2-06-02-01-009 : EBD(防水)
        /// 2-06-02-01-010 : SST(防火)
        /// </summary>
        public PartsID GetSolvoRioEBDBusductBox(string newSheetID)
        {
            // A new table is built on each call and stays empty for any sheet pair not listed
            // below, including a move to the same sheet. In that case the folder is kept at the
            // end.
            ValueList TecEBDBusductBoxList = new ValueList();
            // Sheet IDs are compared only after RemoveSheetIDLanguagePrifix. If either result is
            // null or empty, no mapping is tried and the current folder is kept.
            string oldSheetID = RemoveSheetIDLanguagePrifix(SheetID);
            if (String.IsNullOrEmpty(oldSheetID))
                return new PartsID(newSheetID, FolderID);

            string cSheetId = RemoveSheetIDLanguagePrifix(newSheetID);
            if (String.IsNullOrEmpty(cSheetId))
                return new PartsID(newSheetID, FolderID);

            // The table is written in one direction only: the first element belongs to the
            // fire-proof EBD sheet, or to the waterproof sheet when paired with SST. directionTer
            // marks the reverse move, so the lookup is made against the second element.
            bool directionTer = false;
            int cnt;

            #region EBD(防火) ⇔ EBD(防水)
            if ((oldSheetID == "2-06-02-01-008" && cSheetId == "2-06-02-01-009") ||
                (oldSheetID == "2-06-02-01-009" && cSheetId == "2-06-02-01-008"))
            {
                // Reverse move: the waterproof sheet is the source.
                directionTer = (oldSheetID == "2-06-02-01-009"); //EBD(防水) → EBD(防火)

                // Example, fire-proof to waterproof: folder "141" comes from the pair
                // ("141","140") and becomes "140", and "151" becomes "152". Going back, "152" is
                // matched as a second element and gives "151".
                TecEBDBusductBoxList.Add(new ValueListItem("140", "220"));
                for (cnt = 141; cnt <= 145; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt - 1).ToString()));
                for (cnt = 151; cnt <= 218; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt + 1).ToString()));
                // "219" and "220" wrap around into the gaps the loops leave at "145" and "151".
                TecEBDBusductBoxList.Add(new ValueListItem("219", "145"));
                TecEBDBusductBoxList.Add(new ValueListItem("220", "151"));
            }
            #endregion

            #region EBD(防火) ⇔ SST(防火)
            else if ((oldSheetID == "2-06-02-01-008" && cSheetId == "2-06-02-01-010") ||
                     (oldSheetID == "2-06-02-01-010" && cSheetId == "2-06-02-01-008"))
            {
                // Reverse move: the SST sheet is the source.
                directionTer = (oldSheetID == "2-06-02-01-010"); //SST(防火) → EBD(防火)

                TecEBDBusductBoxList.Add(new ValueListItem("180", "216"));
                TecEBDBusductBoxList.Add(new ValueListItem("216", "217"));
                // Folders "217" to "220" move up by 11, to "228" to "231". Folders "221" to "230"
                // move down by 3, to "218" to "227".
                for (cnt = 217; cnt <= 220; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt + 11).ToString()));
                for (cnt = 221; cnt <= 230; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt - 3).ToString()));
            }
            #endregion

            #region EBD(防水) ⇔ SST(防火)
            else if ((oldSheetID == "2-06-02-01-009" && cSheetId == "2-06-02-01-010") ||
                     (oldSheetID == "2-06-02-01-010" && cSheetId == "2-06-02-01-009"))
            {
                // Reverse move: the SST sheet is the source, and the waterproof EBD sheet is the
                // target.
                directionTer = (oldSheetID == "2-06-02-01-010"); //SST(防火) → EBD(防水)

                // "140" to "144" move up by one. "145" and "151" jump to "230" and "231". "152" to
                // "180" move down by one.
                for (cnt = 140; cnt <= 144; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt + 1).ToString()));
                TecEBDBusductBoxList.Add(new ValueListItem("145", "230"));
                TecEBDBusductBoxList.Add(new ValueListItem("151", "231"));
                for (cnt = 152; cnt <= 180; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt - 1).ToString()));

                // "181" goes to "216", then "182" to "216" move down by one, so "216" becomes
                // "215".
                TecEBDBusductBoxList.Add(new ValueListItem("181", "216"));
                for (cnt = 182; cnt <= 216; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt - 1).ToString()));

                TecEBDBusductBoxList.Add(new ValueListItem("218", "228"));
                TecEBDBusductBoxList.Add(new ValueListItem("219", "229"));
                // "220" wraps round to "140". "221" to "230" move down by 3, as in the SST section
                // above.
                TecEBDBusductBoxList.Add(new ValueListItem("220", "140"));
                for (cnt = 221; cnt <= 230; cnt++)
                    TecEBDBusductBoxList.Add(new ValueListItem(cnt.ToString(), (cnt - 3).ToString()));
            }
            #endregion

            // The count check skips the lookup when no sheet pair matched.
            if (TecEBDBusductBoxList.Count > 0)
            {
                string newFolderId;
                if (!directionTer)
                {
                    // Forward move: FolderID is matched against the first element of each pair,
                    // and the paired second element is taken.
                    newFolderId = TecEBDBusductBoxList.get_ValueOfName(FolderID);
                }
                else
                {
                    // Reverse move: FolderID is matched against the second element, and the first
                    // element is taken.
                    newFolderId = TecEBDBusductBoxList.get_NameOfValue(FolderID);
                }
                // A folder with no entry in the table yields a null or empty result and falls
                // through to the unchanged folder below.
                if (!String.IsNullOrEmpty(newFolderId))
                    return new PartsID(newSheetID, newFolderId);
            }

            // The new sheet ID is always applied. Only the folder can stay the same. Unlike the
            // static getters, this result is not passed through GetPartsIDByLanguage.
            return new PartsID(newSheetID, FolderID);
        }
        #endregion
    }
}
