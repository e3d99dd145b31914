using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Shading;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// Pipe・Duct クラスです
    /// </summary>
    public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
    {
        #region メソッド

        #region CEQ連携	
        private string[] GetCEQFormatDuct(string[] format, CEQExportFile ceqFile)
        {
            if ((EntityType == "Facility.Pipe.Neck") && (ceqFile.FileVersion <= 5))
            {
                // 巡回ダクトは出力しない
                GC.KeepAlive(this);
                return null;
            }

            // 接続しているアイテムと端点を配列にしたもの
            CEQExportChain[] chains = GetCEQExportChains(ceqFile);
            if (ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse == true)
            {
                var chain = chains[1];
                chains[1] = chains[2];
                chains[2] = chain;
            }

            format[4] = "13";   // be_major_code
            format[5] = "1";    // be_minor_code
            if (chains[1].Item.Size.IsCircleDuctType())
            {
                format[6] = "DA=" + chains[1].Item.Size.Diameter;    // be_specific_code 直径
            }
            else
            {
                format[6] = "DA=" + chains[1].Item.Size.Inside;    // be_specific_code 管内径
            }
            format[7] = "0";
            format[8] = "0";
            format[9] = "0";
            format[10] = "0";
            format[11] = "0";    // be_user_code
            format[11] = "0";    // me_force_calculate_code
            format[12] = "0";    // me_exsit_vent_code
            format[13] = "0";    // me_internal_pressure
            format[14] = "0";    // me_resistance
            format[15] = "0";    // me_resistance2
            format[16] = "0";    // vrf_attribute
            format[17] = "0";    // vrf_attribute
            format[18] = "0";    // vrf_efficiency_be_ 
            format[19] = "0";    // vrf_air_resistance
            format[20] = "0";    // vrf_temperature
            format[21] = "0";    // vrf_correct_air_volume
            format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);    // vrf_integrated_info
            format[23] = GetCEQFormatDuctMaterial(ceqFile);    // vrf_material_code
            format[24] = "";                                    // be_insulation_code  Pipeでは保温情報を設定しない
            format[25] = GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID); // single_code
            if (ceqFile.FileVersion == 2)
            {
                // 孔明ダクトはアイテムの中間座標を取得する
                Point p = (chains[1].Item.Point + chains[2].Item.Point) / 2;
                format[26] = GetCEQPoint(ceqFile, p);   // install_point
            }
            else
            {
                format[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);//Point
            }
            format[27] = GetCEQFormatChains(ceqFile, chains[1]); // be1_block_code
            format[28] = GetCEQFormatChains(ceqFile, chains[2]); // be2_block_code
            format[29] = "0";       // be1_angle
            format[30] = "0";       // be2_angle
            Point up = (chains[2].Item.Point - chains[1].Item.Point).UnitVector();       // be1_updown
            format[31] = up.ToCEQString();
            Point right = chains[2].Item.YVector;        // be2_updown
            format[32] = right.ToCEQString();
            format[33] = GetCEQPurposeCode(ceqFile);    // air_purpose
            format[34] = GetCEQAirVolume(); // air_valume
            // 圧力 断熱情報
            string dcp = "-1,-1";
            string end = chains[2].Construction;
            format[35] = chains[1].Construction + "," + end + "," + dcp;
            // ダクト鋼板厚指定
            double d = 0;
            if (IsPipeDuct() == false)
            {
                d = this.GetDuctThickness();
            }
            format[36] = d.ToString() + ",0,0";
            GC.KeepAlive(this);
            return format;
        }
        private string[] GetCEQFormatElectric(string[] format, CEQExportFile ceqFile)
        {
            CEQExportChain[] chains = GetCEQExportChains(ceqFile);// 接続しているアイテムと端点を配列にしたもの
            if (ceqFile.EntityInfoDict[this.ExternalID].Items[ID].Reverse == true)
            {
                CEQExportChain chain = chains[1];
                chains[1] = chains[2];
                chains[2] = chain;
            }
            string[] strs = this.GetCEQBeCode(ceqFile);
            format[4] = strs[0];
            format[5] = strs[1];
            format[6] = "DA=" + chains[1].Item.Size.Value1 + "," + chains[1].Item.Size.Value2;   // be_code // e.g."DA=20.3,27.9,D=1500.0,G=20"
            format[7] = "CPN=0";       // be_floor
            format[8] = "0";       // up_idx
            format[9] = "0";       // down_idx
            format[10] = "0";       // fw
            format[11] = "0";    // be_user
            format[11] = "0";    // me_force
            format[12] = "0";    // me_exsit_vent
            format[13] = "0";    // me_int_pressure
            format[14] = "0";    // me_resistance
            format[15] = "0";    // me_resistance2
            format[16] = "0";    // vrf_attr
            format[17] = "0";    // vrf_attr
            format[18] = "0";    // vrf_eff
            format[19] = "0";    // vrf_air_res
            format[20] = "0";    // vrf_temp
            format[21] = "0";    // vrf_cor_air_vol
            format[22] = "0";    // vrf_integrated_info
            format[23] = "0";    // vrf_material
            format[24] = "";                                    // be_insulation
            format[25] = "0";    // single_code
            format[26] = GetCEQPoint(ceqFile, chains[1].Item.Point); // install_point
            format[27] = GetCEQFormatChains(ceqFile, chains[1]); // be1_block_code
            format[28] = GetCEQFormatChains(ceqFile, chains[2]); // be2_block_code
            format[29] = "0";       // be1_angle
            format[30] = "0";       // be2_angle
            Point de1 = chains[1].Item.Vector * -1;                          // be1_up
            format[31] = de1.ToCEQString();
            Point de2 = chains[2].Item.Vector;                     // be2_up
            format[32] = de2.ToCEQString();
            format[33] = this.GetCEQELWorkCode();                          // elec_w_code
            format[34] = GetCEQMaterialCode(ceqFile);        // material_code
            format[35] = "0";         // junc_be
            if (ceqFile.FileVersion < 7)
            {
                format[36] = "0";     // junc_be_cnt
            }
            else
            {
                format[36] = "";
            }
            GC.KeepAlive(this);
            return format;
        }
        /// <summary>
        /// Pipe.CEQ出力用のフォーマット情報配列を取得します
        /// </summary>
        /// <param name="ceqFile">CEQ出力ファイル</param>
        /// <param name="chains">接続エンティティ</param>
        /// <param name="format">フォーマット配列</param>
        /// <param name="points">中心線点列</param>
        /// <param name="blockNoS">Node_Sの課題No</param>
        /// <param name="blockNoE">Node_Eの課題No</param>
        private void GetCEQFormatsPipe(CEQExportFile ceqFile, CEQExportChain[] chains, string[] format, PointRArray points, string blockNoS, string blockNoE, Point vecS, Point vecE)
        {
            string[] beCode = GetCEQBeCode(ceqFile);
            format[4] = beCode[0];
            format[5] = beCode[1];
            format[6] = beCode[2];
            format[7] = GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID);
            format[8] = "0";

            // がす
            if (chains[1].Item.Size.IsRefrigerantPipe2Category() == true)
            {
                format[9] = chains[1].Item.Size.LiquidInside + "," + chains[1].Item.Size.GasInside + ",";
                format[10] = chains[2].Item.Size.LiquidInside + "," + chains[2].Item.Size.GasInside + ",";
            }
            else if (chains[1].Item.Size.IsRefrigerantPipe3Category() == true)
            {
                format[9] = chains[1].Item.Size.LiquidInside + "," + chains[1].Item.Size.GasInside + "," + chains[1].Item.Size.Gas2Inside;
                format[10] = chains[2].Item.Size.LiquidInside + "," + chains[2].Item.Size.GasInside + "," + chains[2].Item.Size.Gas2Inside;
            }
            else
            {
                if (format[4] == "A06" && (format[5] == "15" || format[5] == "16") && format[6] == "01")
                {
                    // ミリ単位に出力するパターン
                    format[9] = "," + chains[1].Item.Size.MillimeterInside;
                    format[10] = "," + chains[2].Item.Size.MillimeterInside;
                }
                else if (format[4] == "A05" && ((format[5] == "01" && format[6] == "04") || (format[5] == "02" && (format[6] == "04" || format[6] == "11" || format[6] == "21"))))
                {
                    // 屋内消火栓
                    format[9] = chains[1].Item.Size.Inside + ",,";
                    format[10] = chains[2].Item.Size.Inside + ",,";
                }
                else
                {
                    format[9] = chains[1].Item.Size.MillimeterInside + "," + chains[1].Item.Size.Outside; // be_code 直管サイズ
                    format[10] = chains[2].Item.Size.MillimeterInside + "," + chains[2].Item.Size.Outside;
                }
            }
            format[11] = "0";       // be_floor
            format[12] = "0";       // up_idx
            format[13] = "0";       // down_idx
            format[14] = "0";       // fw
            format[15] = "0";       // be_user
            format[16] = "0";       // me_force
            format[17] = "0";       // me_exsit_vent
            format[18] = "0";       // me_int_pressure
            format[19] = "0";       // me_resistance
            format[20] = "0";       // me_resistance2
            format[21] = "0";       // vrf_attr
            format[22] = "0";       // vrf_attr
            format[23] = "0";       // vrf_eff
            if (ceqFile.FileVersion < 7)
            {
                format[24] = "0";       // vrf_material
            }
            else
            {
                format[24] = "";       // vrf_material
            }
            if (3 <= ceqFile.FileVersion)
            {
                // 折れ点情報
                CEQExportItem ceqItem = ceqFile.EntityInfoDict[ExternalID].Items[ID];
                int index = 0;
                int perGroup = (points.Count - 2) / 10;
                int remainder = (points.Count - 2) % 10;
                int cpNo = 1;
                int sumCnt = 1;
                while (index < points.Count - 2)
                {
                    string work = "";
                    if (0 < perGroup)
                    {
                        index += perGroup;
                        for (int cnt = perGroup; cnt > 0; cnt--)
                        {
                            if (string.IsNullOrEmpty(work) == false)
                            {
                                work += ",";
                            }
                            work += GetCEQPoint(ceqFile, points.get_Item(sumCnt));
                            ceqItem.BendRadiusList.Add(points.get_Radius(sumCnt));
                            sumCnt++;
                        }
                    }
                    if (cpNo <= remainder)
                    {
                        if (string.IsNullOrEmpty(work) == false)
                        {
                            work += ",";
                        }
                        work += GetCEQPoint(ceqFile, points.get_Item(sumCnt));
                        ceqItem.BendRadiusList.Add(points.get_Radius(sumCnt));
                        index++;
                        sumCnt++;
                    }
                    format[cpNo + 11] = work;
                    cpNo++;
                    if (10 < cpNo)
                    {
                        break;
                    }
                }
                format[11] = index.ToString(); // cp_ctrl
            }
            format[25] = vecS.ToCEQString();     // be1_up		始点方向
            format[26] = vecE.ToCEQString();     // be2_up		終点方向
            if (ceqFile.FileVersion == 2)
            {
                format[27] = GetCEQPoint(ceqFile, points.get_Item(1));  // install_point	折れ点[孔明ダクトは2点目を配置点とする]
            }
            else
            {
                Point p = (points.get_Item(0) + points.get_Item(points.Count - 1)) * 0.5;
                format[27] = GetCEQPoint(ceqFile, p);  // install_point
            }

            // 課題№の指定
            format[28] = GetCEQPoint(ceqFile, points.get_Item(0)) + "," + blockNoS;   // be1_block_code 始点の一番近いCCEへ置く
            format[29] = GetCEQPoint(ceqFile, points.get_Item(points.Count - 1)) + "," + blockNoE; // be2_block_code 終点の一番近いCCEへ置く
            format[30] = "0"; // be1_angle
            format[31] = "0"; // be2_angle
            string dcp = "-1,-1";
            string end = chains[2].Construction;
            format[32] = chains[1].Construction + "," + end + "," + dcp;
            format[33] = "0"; // junc_be
            format[34] = GetCEQPurposeCode(ceqFile);    // air_purpose
            format[35] = GetCEQFlowVolume(); // air_valume
            if (ceqFile.FileVersion < 7)
            {
                format[36] = "0"; //info_be
            }
            else
            {
                format[36] = "";
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Pipe.CEQ出力用のフォーマット情報配列を取得します
        /// </summary>
        /// <param name="ceqFile">CEQ出力ファイル</param>
        /// <param name="chains">接続エンティティ</param>
        /// <param name="format">フォーマット配列</param>
        /// <param name="points">中心線点列</param>
        /// <param name="blockNoS">Node_Sの課題No</param>
        /// <param name="blockNoE">Node_Eの課題No</param>
        private void GetCEQFormatsDuct(CEQExportFile ceqFile, CEQExportChain[] chains, string[] format, PointRArray points, string blockNoS, string blockNoE, Point vecS, Point vecE)
        {
            format[4] = "17";   // be_major_code
            format[5] = "1";    // be_minor_code
            format[6] = "DA=" + chains[1].Item.Size.Value1;             // be_specific_code 始点寸法
            format[7] = this.IsNewhope() ? "FG=1" : "FG=0"; // be_floor	ニューホープ設定(他注釈を設定していたケースがあるので区切り文字を“＝”としている。be_floorには設定値名を含める必要があります)
            format[8] = "0";
            format[9] = "0";
            format[10] = "0";
            format[11] = "0";    // be_user
            format[11] = "0";    // me_force_calculate_code
            format[12] = "0";    // me_exsit_vent_code
            format[13] = "0";    // me_internal_pressure
            format[14] = "0";    // me_resistance
            format[15] = "0";    // me_resistance2
            format[16] = "0";    // vrf_attribute
            format[17] = "0";    // vrf_attribute
            format[18] = "0";    // vrf_efficiency_be_ 
            format[19] = "0";    // vrf_air_resistance
            format[20] = "0";    // vrf_temperature
            format[21] = "0";    // vrf_correct_air_volume
            format[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);    // vrf_integrated_info
            format[23] = GetCEQFormatDuctMaterial(ceqFile);    // vrf_material_code

            // 折れ点情報
            if (3 <= ceqFile.FileVersion)
            {
                CEQExportItem ceqItem = ceqFile.EntityInfoDict[ExternalID].Items[ID];
                int index = 0;
                int perGroup = (points.Count - 2) / 10;
                int remainder = (points.Count - 2) % 10;
                int cpNo = 1;
                int sumCnt = 1;
                while (index < points.Count - 2)
                {
                    string work = "";
                    if (0 < perGroup)
                    {
                        index += perGroup;
                        for (int cnt = perGroup; cnt > 0; cnt--)
                        {
                            if (string.IsNullOrEmpty(work) == false)
                            {
                                work += ",";
                            }
                            work += GetCEQPoint(ceqFile, points.get_Item(sumCnt));
                            ceqItem.BendRadiusList.Add(points.get_Radius(sumCnt));
                            sumCnt++;
                        }
                    }
                    if (cpNo <= remainder)
                    {
                        if (string.IsNullOrEmpty(work) == false)
                        {
                            work += ",";
                        }
                        work += GetCEQPoint(ceqFile, points.get_Item(sumCnt));
                        ceqItem.BendRadiusList.Add(points.get_Radius(sumCnt));
                        index++;
                        sumCnt++;
                    }
                    format[cpNo + 8] = "CP" + cpNo + "=" + work;
                    cpNo++;
                    if (10 < cpNo)
                    {
                        break;
                    }
                }
                format[8] = "CPN=" + index;    // 折れ点数
            }

            format[24] = "";                                    // be_insulation
            format[25] = GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID) ;           // single_code
            format[26] = GetCEQPoint(ceqFile, points.get_Item(0));
            format[27] = GetCEQPoint(ceqFile, points.get_Item(0)) + "," + blockNoS;   // be1_block_code 始点の一番近いCCEへ置く
            format[28] = GetCEQPoint(ceqFile, points.get_Item(points.Count - 1)) + "," + blockNoE; // be2_block_code 終点の一番近いCCEへ置く
            format[29] = "0"; // be1_angle
            format[30] = "0"; // be2_angle
            format[31] = vecS.ToCEQString();     // be1_updown		下流ダクト方向
            format[32] = vecE.ToCEQString();     // be2_updown		取出しダクト方向
            format[33] = GetCEQPurposeCode(ceqFile);    // air_purpose
            format[34] = GetCEQAirVolume() ; // air_valume
            // 圧力 断熱情報
            string dcp = "-1,-1";
            string end = chains[2].Construction;
            format[35] = chains[1].Construction + "," + end + "," + dcp;
            // ダクト鋼板厚指定
            double d = this.GetDuctThickness();
            format[36] = d.ToString() + ",0,0";
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Pipe.CEQ出力用のフォーマット情報配列を取得します
        /// </summary>
        /// <param name="ceqFile">CEQ出力ファイル</param>
        /// <param name="chains">接続エンティティ</param>
        /// <param name="format">フォーマット配列</param>
        /// <param name="points">中心線点列</param>
        /// <param name="blockNoS">Node_Sの課題No</param>
        /// <param name="blockNoE">Node_Eの課題No</param>
        private void GetCEQFormatsElectric(CEQExportFile ceqFile, CEQExportChain[] chains, string[] format, PointRArray points, string blockNoS, string blockNoE, Point vecS, Point vecE)
        {
            string[] beCode = GetCEQBeCode(ceqFile);
            format[4] = beCode[0];
            format[5] = beCode[1];
            format[6] = "DA=" + chains[1].Item.Size.Value1 + "," + chains[1].Item.Size.Value2;   // be_code // e.g."DA=20.3,27.9,D=1500.0,G=20"
            format[7] = "0";
            format[8] = "0";
            format[9] = "0";       // up_idx
            format[10] = "0";       // down_idx
            format[11] = "0";    // be_user
            format[11] = "0";    // me_force
            format[12] = "0";    // me_exsit_vent
            format[13] = "0";    // me_int_pressure
            format[14] = "0";    // me_resistance
            format[15] = "0";    // me_resistance2
            format[16] = "0";    // vrf_attr
            format[17] = "0";    // vrf_attr
            format[18] = "0";    // vrf_eff
            format[19] = "0";    // vrf_air_res
            format[20] = "0";    // vrf_temp
            format[21] = "0";    // vrf_cor_air_vol
            format[22] = "0";    // vrf_integrated_info
            format[23] = "0";    // vrf_material

            // 折れ点
            int plusCount = 0;
            int prevCount = (points.Count - 2) / 10;
            int remainCount = (points.Count - 2) % 10;
            int idx = 1;
            int count = 1;
            while (plusCount < points.Count - 2)
            {
                string work = "";
                if (0 < prevCount)
                {
                    plusCount += prevCount;
                    for (int cnt = prevCount; cnt > 0; cnt--)
                    {
                        if (string.IsNullOrEmpty(work) == false)
                        {
                            work += ",";
                        }
                        work += GetCEQPoint(ceqFile, points.get_Item(idx)) + "," + points.get_Radius(idx);
                        idx++;
                    }
                }
                if (count <= remainCount)
                {
                    if (string.IsNullOrEmpty(work) == false)
                    {
                        work += ",";
                    }
                    work += GetCEQPoint(ceqFile, points.get_Item(idx)) + "," + points.get_Radius(idx);
                    plusCount++;
                    idx++;
                }
                format[count + 7] = "CP" + count + "=" + work;
                count++;
                if (10 < count)
                {
                    break;
                }
            }
            format[7] = "CPN=" + plusCount;

            format[24] = "";                                    // be_insulation
            format[25] = "0";  // single_code
            format[26] = GetCEQPoint(ceqFile, points.get_Item(0)); // install_point
            format[27] = GetCEQPoint(ceqFile, points.get_Item(0)) + "," + blockNoS;   // be1_block_code 始点の一番近いCCEへ置く
            format[28] = GetCEQPoint(ceqFile, points.get_Item(points.Count - 1)) + "," + blockNoE; // be2_block_code 終点の一番近いCCEへ置く
            format[29] = "0"; // be1_angle
            format[30] = "0"; // be2_angle
            format[31] = vecS.ToCEQString();     // elec_up
            format[32] = vecE.ToCEQString();     // elec_down
            format[33] = GetCEQELWorkCode();                          // elec_w_code
            format[34] = GetCEQMaterialCode(ceqFile);        // material_code
            format[35] = "0";       // junc_be
            if (ceqFile.FileVersion < 7)
            {
                format[36] = "0";     // junc_be_cnt
            }
            else
            {
                format[36] = "";     // junc_be_cnt
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// CEQ出力用の中心線座標リストを取得します
        /// </summary>
        /// <param name="points">中心線座標リスト</param>
        /// <param name="chains">接続エンティティ</param>
        private void GetCEQPoints(PointRArray points, CEQExportChain[] chains, CEQExportFile ceqFile)
        {
            // 中心線座標リストと接続ノード情報を取得する
            points.Add(chains[1].Item.Point, 0); // 始点

            Point center = (chains[1].Item.Point + chains[2].Item.Point) / 2;
            points.Add(center, 0);
            points.Add(chains[2].Item.Point, 0); // 終点

            // 自身ルート上で連続する左右のラインの座標を取得し、配列に格納。前/後（サイクル順）に作成したCEQ処理に応じて登録と更新処理を行います。
            // また前向き（始点終点を入れ替えて座標情報を結合する。）、後ろ向き、重複するエンティティを考慮し、一時的に配管重複対象の登録ID番号リストを用意します。
            var routes = GetBendRouteIDs();
            int navigationIndex = routes.IndexOf(ID);
            if (0 <= navigationIndex)
            {
                var ceqItem = ceqFile.EntityInfoDict[ExternalID].Items[ID];

                // 自身の前後エンティティから取得した配管重複情報のID番号を格納します
                List<uint> dups = new List<uint>();

                // 重複と重複先親エンティティを登録させる
                for (int i = (navigationIndex - 1); 0 <= i; --i)
                {
                    var id = routes[i];
                    var e = FindFacilityEntity(id);
                    if (e == null)
                    {
                        continue;
                    }
                    if (BaseFloorName != e.BaseFloorName) { break; }
                    if (e.IsDisplayPrimitive() == true)
                    {
                        if (!ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(id) ||
                            ceqFile.EntityInfoDict[ExternalID].Items[id].UnionID > 0)
                        {
                            break;
                        }
                        if (SetCEQPoints(ceqFile.EntityInfoDict[ExternalID].Items[id], chains, points, false, ceqFile) == false)
                        {
                            break;
                        }
                    }

                    // 未登録の
                    dups.Add(id);

                    // 配管重複情報かつ重複先エンティティは登録しない
                    if (ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(id))
                    {
                        CEQExportItem parentCeqItem = ceqFile.EntityInfoDict[ExternalID].Items[id];
                        foreach (uint unionChildId in parentCeqItem.UnionChildIDs)
                        {
                            dups.Add(unionChildId);
                        }

                        // 重複先エンティティIDをクリア
                        parentCeqItem.UnionChildIDs.Clear();
                    }
                }
                for (int i = (navigationIndex + 1); i < routes.Count; i++)
                {
                    var id = routes[i];
                    var e = FindFacilityEntity(id);
                    if (e == null)
                    {
                        continue;
                    }
                    if (BaseFloorName != e.BaseFloorName) { break; }
                    if (e.IsDisplayPrimitive() == true)
                    {
                        if (!ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(id) ||
                            ceqFile.EntityInfoDict[ExternalID].Items[id].UnionID > 0)
                        {
                            break;
                        }
                        if (SetCEQPoints(ceqFile.EntityInfoDict[ExternalID].Items[id], chains, points, true, ceqFile) == false)
                        {
                            break;
                        }
                    }

                    // 未登録の
                    dups.Add(id);

                    // 配管重複情報かつ重複先エンティティは登録しない
                    if (ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(id))
                    {
                        CEQExportItem parentCeqItem = ceqFile.EntityInfoDict[ExternalID].Items[id];
                        foreach (uint unionChildId in parentCeqItem.UnionChildIDs)
                        {
                            dups.Add(unionChildId);
                        }

                        // 重複先エンティティIDをクリア
                        parentCeqItem.UnionChildIDs.Clear();
                    }
                }

                // 配管重複先で作成した情報に自身IDを登録し、配管重複として登録させる
                foreach (uint dup in dups)
                {
                    if (ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(dup))
                    {
                        ceqFile.EntityInfoDict[ExternalID].Items[dup].UnionID = ID;
                    }
                    ceqItem.UnionChildIDs.Add(dup);
                    // 重複先の子要素のうち未登録のものを配管重複対象として登録します
                    FacilityEntity dupEntity = FindFacilityEntity(dup);
                    var dupEntityContanerNode = dupEntity?.ContainerNode;
                    if( dupEntityContanerNode != null)
                    {
                        for (int childId = 0; childId < dupEntityContanerNode.SingleIDCount; childId++)
                        {
                            var unionChildId = dupEntityContanerNode.get_SingleID(childId);
                            if (ceqFile.EntityInfoDict[ExternalID].Items.ContainsKey(unionChildId) == false ||
                                ceqFile.EntityInfoDict[ExternalID].Items[unionChildId].UnionID <= 0)
                            {
                                ceqItem.UnionChildIDs.Add(unionChildId);
                            }
                        }
                    }
                }


#if true // 2024/11/12 汎用継手が点列間に存在するときのCEQ出力仕様
                // ズレ吸収対象の要素を取得する
                for(int index = 1; index <= 2; index++)
                {
                    var chain = chains[index];
                    if (chain.Item == null) { continue; }
                    var node = chain.Node;
                    if (node == null || node.ID == 0) { continue; }
                    var separator = FindEntity(chain.Node.ID) as Separator;
                    if (separator == null) { continue; }
                    var pointsArray = separator.GetCEQChainPoints();
                    int i = 0;
                    if (0 < pointsArray.Length)
                    {

                        PointArray foundPointArray = null;
                        for (; i < pointsArray.Length; i++)
                        {
                            foundPointArray = pointsArray[i];
                            if (foundPointArray == null) { continue; }
                            var pointObj = foundPointArray[foundPointArray.Count - 1];
                            if (chain.Item.Point.IsNear(pointObj))
                            {
                                break;
                            }
                        }
                        if (i >= pointsArray.Length) { continue; }
                        if(index == 1)
                        {
                            for (int j = foundPointArray.Count - 1; j >= 0; j--)
                            {
                                var foundPoint = foundPointArray[j];
                                var point = points.get_Item(0);
                                if (true == point.IsNear(foundPoint)) { continue; }
                                var _point = foundPointArray[j];
                                points.Insert(0, _point, 0);
                            }
                        }
                        else 
                        {
                            for (int j = foundPointArray.Count - 1; j >= 0; j--)
                            {
                                var foundPoint = foundPointArray[j];
                                var point = points.get_Item(points.Count - 1);
                                if (true == point.IsNear(foundPoint)) { continue; }
                                var _point = foundPointArray[j];
                                points.Add(_point, 0);
                            }
                        }
                    }
                }
#endif

            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// CEQ出力必要点を配管重複情報へ登録もしくは更新を行います
        /// </summary>
        /// <param name="item">配管重複情報保管</param>
        /// <param name="chains">ラインに繋がってる4方向情報。[0]始点、[1]接続-始点、[2]接続-終点、[3]終点</param>
        /// <param name="ceqFile">CEQ出力ファイル</param>
        /// <param name="isAfter">後ろで重複するかどうか</param>
        /// <returns>登録もしくは更新失敗する場合、false。</returns>
        /// <remarks>CEQ出力時の条件が「1m以内で同位置なら重複として登録又は始点終点情報に登録する」としているので重複しているかの判定基準はIsNear=1mで行っている。</remarks>
        private bool SetCEQPoints(CEQExportItem item, CEQExportChain[] chains, PointRArray points, bool isAfter, CEQExportFile ceqFile)
        {
            string telpL = null;
            CEQExportChain chain1, chain2;

            // ペアリングした領域に保管しているアイテム情報を取得
            var csEntity = FindEntity(item.ID) as FacilityEntity;
            if (csEntity is null) { return false; }

            // 接続情報を取得　インデックス1:始点端点、インデックス2:終点端点
            var chains2 = csEntity.GetCEQExportChains(ceqFile);
            if ((chains2 is null) || (chains2.Length < 2))
            {
                GC.KeepAlive(this);
                return false;
            }

            chain1 = chains2[1];
            chain2 = chains2[2];
            if ((chain1 is null) || (chain1.Item is null) || (chain2 is null) || (chain2.Item is null)) { return false; }


            // パイプベンド寸法取得
            telpL = "";

            if (csEntity.GetType() == typeof(PipeBend))
            {
                // パイプベンド(配管用鋼管用可とう管)
                csEntity.GetParameter("PropertyBendRadius", ref telpL);
            }
            else if (csEntity.GetType() == typeof(ElPipeBend))
            {
                // パイプベンド(電機用 配管用鋼管用可とう管)
                csEntity.GetParameter("BendRadius", ref telpL);
            }

            double telpLNum = StringConvert.ToDouble(telpL);


            // 配管重複情報は間隔情報を含む基準ポイント登録を行う
            if (isAfter == true)
            {
                if(chain1.Item.Point.IsNear(points.get_Item(points.Count - 1), 1) == true)
                {
                    points.Add(csEntity.BasePoint, telpLNum);
                    points.Add(chain2.Item.Point, 0);
                    chains[2] = chain2;
                }
                else if (chain2.Item.Point.IsNear(points.get_Item(points.Count - 1), 1) == true)
                {
                    points.Add(csEntity.BasePoint, telpLNum);
                    points.Add(chain1.Item.Point, 0);
                    chains[2] = chain1;
                }
                else if (chain1.Item.Point.IsNear(points.get_Item(0), 1) == true)
                {
                    points.Insert(0, csEntity.BasePoint, telpLNum);
                    points.Insert(0, chain2.Item.Point, 0);
                    chains[1] = chain2;
                }
                else if (chain2.Item.Point.IsNear(points.get_Item(0), 1) == true)
                {
                    points.Insert(0, csEntity.BasePoint, telpLNum);
                    points.Insert(0, chain1.Item.Point, 0);
                    chains[1] = chain1;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }

            }
            else
            {
                if (chain1.Item.Point.IsNear(points.get_Item(0), 1) == true)
                {
                    points.Insert(0, csEntity.BasePoint, telpLNum);
                    points.Insert(0, chain2.Item.Point, 0);
                    chains[1] = chain2;
                }
                else if (chain2.Item.Point.IsNear(points.get_Item(0), 1) == true)
                {
                    points.Insert(0, csEntity.BasePoint, telpLNum);
                    points.Insert(0, chain1.Item.Point, 0);
                    chains[1] = chain1;
                }
                else if (chain1.Item.Point.IsNear(points.get_Item(points.Count - 1), 1) == true)
                {
                    points.Add(csEntity.BasePoint, telpLNum);
                    points.Add(chain2.Item.Point, 0);
                    chains[2] = chain2;
                }
                else if (chain2.Item.Point.IsNear(points.get_Item(points.Count - 1), 1) == true)
                {
                    points.Add(csEntity.BasePoint, telpLNum);
                    points.Add(chain1.Item.Point, 0);
                    chains[2] = chain1;
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        #endregion // CEQ連携

        #endregion // メソッド

        #region プロパティ

        #region アクセス
        /// <summary>保温の有効・無効情報を取得します</summary>
        public override bool EnablePropertyInsulation
        {
            get
            {
                if (IsElectric() == false && InsulationFlag == false && IsRefrigerantPipe() == false && IsPolygonCardboardDuct() == false)
                {
                    return true;
                }
                return false;
            }
        }



        #endregion // アクセス


        #endregion // プロパティ
    }
}
