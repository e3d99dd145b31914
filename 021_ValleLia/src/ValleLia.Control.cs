/*
 * Builds a list of command ID strings for pipe, duct and part commands, fabrication numbering,
 * drawings and a few Main.* IDs, and keeps it for the life of the form.
 * GetInvalidCommandIDForElectricOption first checks the invalidCommandIDForElectricOption field.
 * When the field is null it creates a ValleLia.Tools.StringCollection, stores it in the field,
 * fills it from the hard-coded Add calls below, and returns it. On any later call it returns that
 * same stored instance without adding anything. The field is the only state involved, and no call
 * order is needed, because whichever caller comes first triggers the build.
 */
#region Import
using System;
using System.Windows.Forms;

#endregion Import

namespace ValleLia
{
    public partial class MainForm : ValleLia.Tools.MainForm, IChildFormContainer
    {
        /// <summary>
        /// Takes no input, so the result depends only on the field. Null means build the list;
        /// non-null means return the stored instance exactly as it is, even if a caller has emptied
        /// or changed it. Example: the first call creates instance A, adds every literal below and
        /// returns A. A second call returns A again with no new Add calls, so this method never
        /// appends its entries twice to the same collection.
        /// </summary>
        public ValleLia.Tools.StringCollection GetInvalidCommandIDForElectricOption()
        {
            // The lazy-cache check keeps repeated calls cheap and makes the long Add sequence run
            // at most once per form while the field stays set. If the field were reset to null,
            // the next call would rebuild the list from scratch as a new instance.
            if (this.invalidCommandIDForElectricOption != null) return this.invalidCommandIDForElectricOption;

            // The local only hands the new instance to the field. Every Add below goes through the
            // field, which refers to the same object, so both names see the same entries.
            ValleLia.Tools.StringCollection list = new ValleLia.Tools.StringCollection();
            // The field is set before any entry is added. A call that reaches this method while
            // the Adds are still running, or after one of them throws, finds the field non-null.
            // That call gets back the list as filled so far rather than starting a new one.
            this.invalidCommandIDForElectricOption = list;

            // 機械ライセンスにより非表示にするメニューのコマンドID一覧


            //配管作成系
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.Pipe");            //配管作成
            // Cmd.Facility.VerticalPipingCreate and its UpDown variant, added in the duct drawing
            // group, are different strings. Listing one does not cover the other, so each form is
            // added on its own.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.VerticalPipingCreate");     //縦配管作成
            // DlgPipe has a duct counterpart, Cmd.Parts.SpotPartsCreate.DlgDuct, which is added at
            // the start of the duct parts group. The two are independent literals, and removing
            // one leaves the other in the collection.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DlgPipe");                //配管パーツ作成
            // IDs that start with Tab, such as TabValve, are added just before the part IDs of the
            // same family. Later groups repeat this with TabJoint, TabGauge, TabCell, TabDuct and
            // others. A Tab entry and its members are separate strings, so each one is in the
            // collection only if it is written out here.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabValve");                //バルブ系
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SliceValve");              //スライスバルブ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.EggShape");                //たまご型
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Butterfly");               //バタフライ
            // Each part-creation ID shares the Cmd.Parts.SpotPartsCreate prefix and differs only
            // in its last segment. The list spells out each full ID one by one, so a new part
            // command is absent from the collection until its complete ID is added to this method.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.BallValve");               //ボール
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FancoilValve");            //ファンコイル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Diaphragm");               //ダイアフラム
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CheckValve");              //自動弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DecompressValve");         //減圧
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SafeValve");               //安全
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.AdjustPressureValve");     //圧力調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.AdjustWaterLevelValve");   //水位調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.EmergencyCrossingValve");  //緊急遮断
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.VacuumBreaker");           //バキュームブレーカ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FlowingQuantityValve");    //流量調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.AutomaticVentilatorValve"); //自動空気抜き
            // These IDs begin with a digit after the last valvavan. They must match the registered
            // command IDs exactly as written.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.2VectorValve");            //二方弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.3VectorValve");            //三方弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.ElectromagneticValve");    //電磁弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.HoodValve");               //フードバルブ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SeismicIsolationJoint");   //免震ジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.AlarmValve");              //アラーム弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DelugeValve");             //ディーラック逆流防止
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TerminalTestValve");       //終端試験弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FireHydrantValve");        //連結散水弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.GasTap");                  //ガス栓
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.AirCutValve");             //エアーカット弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Strainer");                //Ｙ形ストレーナー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SightGlasses");            //サイドグラス
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FlexibleJoint");           //フレキシブルジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.ExpandContractPipeValve"); //伸縮管付弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SteamTrapValve");          //スチームトラップ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.StopValve");               //止弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DrainCock");               //ドレンコック
            // The numbered Joint IDs after TabJoint are added out of numeric order (8, 3, 11, 7,
            // 1, 5, 10, 2, 9, 6, 4), with SanitaryJoint placed among them. This method adds them
            // in the order written and does not sort them.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabJoint");                //継手系
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint8");                  //八ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint3");                  //三ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint11");                 //ホースニップル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint7");                  //六角
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint1");                  //一ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint5");                  //五ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SanitaryJoint");           //ステンレス衛生配管継手
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint10");                 //セルフロック継手
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint2");                  //二ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint9");                  //アベネチア
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint6");                  //モルタルライニング鋼管継手
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Joint4");                  //四ラチ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PEJoint");                 //ＰＥ被覆管継手
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.MeterJoint");              //メーター継手
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FlexiblePipeAndHoseJoint"); //フレキシブル管及びホース用継手
            // The gauge, meter, drainage-fitting and cell entries that follow keep the same
            // Cmd.Parts.SpotPartsCreate prefix. Only the last segment changes from entry to entry.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabGauge");                                //計器類
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PressureGauge");                           //圧力計
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Thermometer");                             //温度計
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.FlowMeter");                               //流量計
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabMeter");                                //水道メーター
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.WaterGold");                               //まわり止め
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Cleaners");                                //掃除口
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeTrap");                                //パイプトラップ
            // The last segment of this ID is lower-case "trap", while PipeTrap just above uses a
            // capital T. An ID that differs only in letter case is a different string value, so
            // the literal must stay exactly as written.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.trap");                                    //トラップ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DrainageHopper");                          //排水ホッパー
            // Ventcap here and Bendcap in the duct diffuser group are different IDs, and each is
            // listed in its own group.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Ventcap");                                 //ベンドキャップ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.VentValve");                               //換気弁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabCell");                                 //セル系
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CubeCell");                                //セル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CylinderCell");                            //パイプセル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.BiggerCell");                              //大口径スライドセル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SmallerCell");                             //小口径スライドセル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SmallerPvcCell");                          //小口径スライドセル（ＰＶＣ）
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.RainwaterCell");                           //出隅セル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.RainwaterPenetrationCell");                //入隅セル
            // The collecting-pipe entries share the CollectingPipe stem: the bare form plus Top,
            // Bottom, Bend and Joint suffixes. Each suffix is its own ID, so all five are added
            // here along with the Tab entry.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabCollectingPipe");                       //集合管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CollectingPipe");                          //集合管本体
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CollectingPipeTop");                       //集合管ガス抜
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CollectingPipeBottom");                    //集合管水抜
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CollectingPipeBend");                      //集合管曲り管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CollectingPipeJoint");                     //集合管分岐
            // The refrigerant unit and rack part IDs are listed with the pipe parts. The related
            // Cmd.Facility.RefrigerantSizeSetting and Cmd.Drawing.RefrigerantSizeListCreate
            // entries come later, in the common group and the drawing group.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabRefrigerantUnit");                      //冷暖同時型ユニット
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.BsUnit");                                  //ＢＳユニット
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SplitController");                         //冷暖同時型分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.RefrigerantHeader");                       //ヘッダー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabRefrigerantPipeRack");                  //冷媒ラック配管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.RefrigerantPipeRack");                     //冷媒ラック
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeCover");                               //配管カバー
            // From here the pipe block switches from Cmd.Parts to Cmd.Facility IDs. Many of these
            // end in .Pipe and have a .Duct twin added in the duct block further down, such as
            // RouteConnect, Connect and BranchCreate. The two halves are listed independently, so
            // editing one does not change the other.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteConnect.Pipe");                    //配管接続
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Connect.Pipe");                         //配管接続
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchCreate.Pipe");                    //分岐作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchPointCreate.Pipe");               //分岐箇所作成
            // BranchPointCreate.Pipe and BranchDesignSymbolCreate.Pipe carry the same trailing
            // text but are different IDs, and both entries are needed for both strings to be
            // present.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchDesignSymbolCreate.Pipe");        //分岐箇所作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RealignmentParts.Pipe");                //配管再設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Divide.Pipe");                          //配管回り込み
            // Divide.Pipe.Plurality adds a fourth segment to Divide.Pipe. The longer ID is a
            // separate string and needs its own entry. AdjustHeight2Points.Pipe below follows the
            // same rule next to AdjustHeight.Pipe.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Divide.Pipe.Plurality");                //配管回り込み
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.TrimRouteEdge.Pipe");                   //配管端末トリミング
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AdjustHeight.Pipe");                    //高さ調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AdjustHeight2Points.Pipe");             //高さ調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.Pipe");                            //勾配配管作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.Delete.Pipe");                     //配管勾配解除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt45.Pipe");                          //傾斜45度
            // Cmd.Facility.Tilt.ShowTilt has no .Pipe suffix, while its duct counterpart later is
            // Cmd.Facility.Tilt.ShowTilt.Duct. The pair does not follow the same pattern as the
            // other tilt IDs, so each literal must be kept exactly as it is.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.ShowTilt");                        //配管勾配表示処理
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.UnifyRoute.Pipe");                      //ルート配管サイズ統一
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AxisReverse.Pipe");                     //反転
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Reset.Pipe");                           //再設定
            // PartsSubsetChange here and PartsSubSetConfigure in the common group differ in the
            // case of "Set" as well as in their last word. They are unrelated literals and neither
            // is built from the other.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PartsSubsetChange");                    //個別パーツ項目編集
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AttributeCopy.Pipe");                   //設備属性コピー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SingleChange.Single.Pipe");             //単管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SingleChange.Double.Pipe");             //複管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.InsulationWrap.Pipe");                  //保温カバーラップ巻き
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SetSize.Pipe");                         //サイズ表示
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.Pipe");       //配管記号作成
            // The RouteInfomationTextCreate IDs keep the spelling "Infomation". The base .Pipe ID
            // and each layout variant (LeadLine, LeadLineFixed, Center, Upper, Point) are separate
            // entries, and the duct block repeats the set with Duct in place of Pipe.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.PipeLeadLine");      //配管記号作成　　折り曲げ型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.PipeLeadLineFixed"); //配管記号作成　　折り曲げ固定型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.PipeCenter"); //配管記号作成　　センター型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.PipeUpper");  //配管記号作成　　上寄せ型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.PipePoint"); //配管記号作成　　指定型
            // HideAreaSet.EdgeMode.Pipe has an extra EdgeMode segment compared with
            // HideAreaSet.Pipe on the next line, so the two are added separately. The duct block
            // has the same pair.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaSet.EdgeMode.Pipe");            //連結配管対象
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaSet.Pipe");                     //非表示設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaDelete.Pipe");                  //非表示設定解除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkEdit.Pipe");                 //用途記号表示
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkDelete.Pipe");               //用途記号削除
            // Inside the pipe block, PurposeMarkDelete and PurposeMarkReset are each added in
            // three forms: .Pipe, .Duct and bare. All three variants of both commands are in the
            // collection from this group, not from the duct block.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkDelete.Duct");               //用途記号削除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkDelete");                    //用途記号削除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkReset.Pipe");                //用途記号リセット
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkReset.Duct");                //用途記号リセット
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkReset");                     //用途記号リセット
            // PurposeMarkMove is added only in its bare form. There is no .Pipe or .Duct variant
            // of it in this list.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkMove");                      //用途記号移動
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.StandPipeMarkCreate.Pipe");             //立て管記号作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.StandPipeMarkManualCreate.Pipe");       //立て管記号手動作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SizeChange.Pipe");                      //サイズ変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Sizing.Pipe");                          //サイズ調整
            // SetFlowVolume.Pipe closes the pipe facility commands. Its duct twin,
            // SetFlowVolume.Duct, is added near the end of the duct facility commands.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SetFlowVolume.Pipe");                   //流量設定
            // ダクトジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparatorToSeparator");        //セパレーター→セパレーター
            // JointChangeLToT and JointChangeTToL sit directly under Cmd.Facility, not under
            // DuctJointChange like the entry before them. The prefix differs, so each literal must
            // be kept as written.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.JointChangeLToT");                             //セパレーター→ＳＬセパレーター変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.JointChangeTToL");                             //ＳＬセパレーター→セパレーター変更
            //配管描画系
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.Duct1");      //ダクト描画１
            // Duct1, Duct2 and Duct3 are separate IDs under Cmd.Facility.PipingCreate, the same
            // prefix as the first entry in the list. Box and CardboardBox here are Facility IDs
            // and are not the same strings as the Parts IDs Cmd.Parts.SpotPartsCreate.Box and
            // CardboardBox added later.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.Duct2");      //ダクト描画２
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.Duct3");      //ダクト描画３
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.Box");        //ボックス（カットラップ）
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PipingCreate.CardboardBox");   //ボックス（ダンボール製）
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.VerticalPipingCreate.UpDown"); //上下ダクト作成
            // MachineToMachineRouteCreate has no Pipe or Duct suffix and no twin elsewhere in this
            // list.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.MachineToMachineRouteCreate"); //バルクエアー用のダクト作成
            //配管パーツ系
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DlgDuct");              //ダクトパーツ作成
            // TabDuct, TabDamper, TabBoxChamber, TabDiffuser, TabCircleDuct, TabCircleDuct2,
            // TabPipeDuct and TabCardboardDuct each come just before the part IDs of their own
            // family. This follows the same Tab pattern as the pipe parts.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabDuct");              //シートを切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Duct");                 //ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.ShortPipe");            //短管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Elbow");                //エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Elbow45");              //４５傾斜
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Branch");               //分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Branch2");              //２点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Branch3");              //三点分岐
            // Separater, Separater2, Separater3 and Separater4 use the "Separater" spelling. The
            // DuctJointChange entry at the start of the duct joint group uses "Separator". Both
            // spellings occur in this list, and each is a distinct string.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Separater");            //セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Separater2");           //セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Separater3");           //セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Separater4");           //セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Splitter");             //スプリッター
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Scurve");               //S管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Scurve2");              //S管２
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Hopper");               //ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CubeCylinderHopper");   //シリンダー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Canvas");               //キャンバス
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CubeCylinderCanvas");   //シリンダーキャンバス
            // DodgeBeam appears here as a part ID and again as the last variant of both the
            // DuctJointStraightLengthAdd and DuctJointStraightLengthDel families. Each of those
            // three is a separate entry.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.DodgeBeam");             //はぐし梁
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.BumpHopper");            //バンプ＋ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CubeCylinderBumpHopper");//シリンダー＋ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.EdgeFlange");           //フランジ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.EdgeWovenWire");         //編み金網
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabDamper");             //シートを切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Damper");                //ダンパー
            // VAV and CAV are separate IDs. Their circular forms, CircleVAV and CircleCAV, are
            // added under TabCircleDuct and are also separate.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.VAV");                   //風量調整ダンパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CAV");                   //風量調整ダンパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabBoxChamber");         //シートを切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Box");                   //ボックス
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.ConnectingDuct");        //連絡ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Chamber");               //チャンバー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.SilentElbow");           //消音エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Silencer");              //サイレンサー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabDiffuser");           //シートを切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Register");              //レジスタ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.LinearBL");              //線状吹き出し口のみ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.LinearCL");              //線状吹き出し口の複合品
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Anemo");                 //アネモ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Pan");                   //パン
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Nozzle");                //ノズル
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Panker");                //パンカー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Bendcap");               //ベンドキャップ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.WeatherCover");          //雨除け
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Gallery");               //外気取り入れ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Smoke");                 //排煙口
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.Hood");                  //ハード
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabCircleDuct");         //シートを切り替え
            // The Circle-prefixed IDs repeat several rectangular duct part names with a Circle
            // prefix: Damper, Canvas, ShortPipe, VAV, CAV, SilentElbow, Silencer and
            // EdgeWovenWire. Each circular form is a distinct string and is listed apart from its
            // rectangular counterpart.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleDuct");           //丸ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleDamper");          //丸ダンパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleCanvas");          //丸キャンバス
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleShortPipe");       //丸短管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleVAV");             //丸風量調整ダンパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleCAV");             //丸風量調整ダンパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleSilentElbow");     //丸消音エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleSilencer");        //丸サイレンサ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleEdgeWovenWire");   //丸編み金網
            // TabCircleDuct2 has its own set, including CircleDuct2 and the flange and woven-wire
            // entries ending in 2. These are added in addition to the entries under TabCircleDuct
            // and do not replace them.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabCircleDuct2");        //シートを切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleDuct2");           //丸ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleElbow");           //丸エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleElbow45");         //丸４５傾斜
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleHopper");          //丸ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleBranch");          //丸三点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleEdgeFlange2");     //丸フランジ２
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CircleEdgeWovenWire2");  //丸編み金網２
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabPipeDuct");           //ダクトボックスパイプ
            // The PipeJoint IDs are added in the order 1, 2, 6, 3, 4. The number in each ID is
            // part of the literal and is not computed anywhere.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeJoint1");            //ダクトジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeJoint2");            //スパイラルダクト用ダクトジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeJoint6");            //ＳＬダクトジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeJoint3");            //セパレーター→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PipeJoint4");            //ＳＬセパレーター→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.TabCardboardDuct");      //シートを切り替え
            // The cardboard duct IDs add a Cardboard marker in different positions:
            // RectCardboardDuct, PolygonCardboardDuct, CardboardRectElbow, CardboardBox. The
            // position of the marker varies, so each must be copied as written.
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.RectCardboardDuct");     //四角ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.PolygonCardboardDuct");  //五角ダクト
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardRectElbow");    //四角エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardRectSCurve");   //四角S管
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardRectHopper");   //四角ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardRectBranch");   //四角三点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardBox");          //ボックス
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardChamber");      //チャンバー
            this.invalidCommandIDForElectricOption.Add("Cmd.Parts.SpotPartsCreate.CardboardRectEdgeFlange");//四角フランジ
            // The duct block's Cmd.Facility entries mirror the pipe block's .Pipe entries, plus
            // some duct-only IDs such as FlangeDispType, CutlengthM.Duct, CutlengthDuct and the
            // ElbowToScurve pair. Adding a new pipe command to the list does not add its duct
            // twin.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteConnect.Duct");    //ダクト接続
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Connect.Duct");         //ダクト接続
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchCreate.Duct");    //分岐作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchPointCreate.Duct");       //分岐箇所作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BranchDesignSymbolCreate.Duct");       //分岐箇所作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RealignmentParts.Duct");//ダクト再設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Divide.Duct");          //ダクト回り込み
            // Divide.Duct.Plurality and AdjustHeight2Points.Duct follow the same extra-segment
            // rule as their pipe counterparts. Each is its own literal.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Divide.Duct.Plurality");          //ダクト回り込み
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.TrimRouteEdge.Duct");   //ダクト端末トリミング
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AdjustHeight.Duct");    //ダクト高さ調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AdjustHeight2Points.Duct");    //ダクト高さ調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.Duct");                       //勾配ダクト作成
            // Here the show-tilt ID carries a .Duct suffix, unlike the pipe version. The Delete
            // and 45 tilt entries are also in a different order than in the pipe block, which
            // changes only the order of the Add calls, not which IDs are included.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.ShowTilt.Duct");              //配管勾配表示処理
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt45.Duct");                     //傾斜45度
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Tilt.Delete.Duct");                //勾配ダクト削除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.UnifyRoute.Duct");      //ルート統一
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AxisReverse.Duct");     //反転
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Reset.Duct");           //再設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.AttributeCopy.Duct");   //設備属性コピー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SingleChange.Single.Duct"); //単管にする
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SingleChange.Double.Duct"); //複管にする
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.InsulationWrap.Duct");  //ダクト保温保冷ラップ巻き
            // FlangeDispType has no Pipe or Duct suffix and no pipe-block counterpart.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.FlangeDispType"); //フランジ表示の切り替え
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SetSize.Duct");         //サイズ表示
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.Duct");           //ダクト記号作成
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.DuctLeadLine");   //ダクト記号作成　　折り曲げ型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.DuctLeadLineFixed");     //ダクト記号作成　　折り曲げ固定型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.DuctCenter");     //ダクト記号作成　　センター型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.DuctUpper");      //ダクト記号作成　　上寄せ型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.DuctPoint");      //ダクト記号作成　　指定型
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaSet.EdgeMode.Duct");                //連結ダクト対象
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaSet.Duct");                         //非表示設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.HideAreaDelete.Duct");                      //非表示設定解除
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkEdit.Duct");                     //用途記号視認性設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.StandPipeMarkCreate.Duct");                 //記号（縦方向）
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.StandPipeMarkManualCreate.Duct");           //記号（縦方向）
            // Three related IDs exist: Cmd.Facility.CutlengthM.Duct here,
            // Cmd.Facility.CutlengthDuct a few entries below, and the bare Cmd.Facility.CutlengthM
            // in the drawing group. They are distinct strings, and all three are listed.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CutlengthM.Duct");                          //（◎◎◎◎ｍｍ）記号作成（ダクト用）
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SizeChange.Duct");                          //サイズ変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.Sizing.Duct");                              //サイズ調整
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SetFlowVolume.Duct");                       //流量設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CutlengthDuct");                            //自動数量表運用支援
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.ElbowToScurve");                            //エルボ→Ｓ字形変換
            // ElbowToScurve and ElbowToScurve.Scurve2 are both added. The longer one is not
            // implied by the shorter.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.ElbowToScurve.Scurve2");                            //エルボ→Ｓ字形変換
            //ダクトジョイント
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ScurveToElbow"); //エルボ→Ｓ短管変更
            // Each DuctJointChange ID names a source shape and a target shape as SourceToTarget.
            // Many conversions are written in both directions, for example ScurveToHopper and
            // HopperToScurve. A direction that is not written out here is not in the collection.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ScurveToHopper"); //ホッパー→Ｓ短管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ScurveToScurve2");    //Ｓ短管→Ｓ２短管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Scurve2ToElbow");    //エルボ→Ｓ２短管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Scurve2ToScurve");    //Ｓ短管→Ｓ２短管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Scurve2ToHopper");    //ホッパー→Ｓ２短管変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.HopperToScurve");    //Ｓ短管→ホッパー変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.HopperToScurve2");   //Ｓ２短管→ホッパー変更
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SilentElbowToElbow");    //エルボ→消音エルボ
            // SilentElbowToElbow and ElbowToSilentElbow make up one such two-way pair, and both
            // must be present for both directions to be covered.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ElbowToSilentElbow"); //消音エルボ→エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpHopperToBump");    //バンプホッパー→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpHopperToBranch");  //バンプホッパー→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpHopperToBranch2");  //バンプホッパー→２点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpHopperToBranch3");  //バンプホッパー→３点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpToBumpHopper");    //バンプ→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpToBranch");    //バンプ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpToBranch2");    //バンプ→２点分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BumpToBranch3");    //バンプ→３点分岐
            // The Collar conversions come as a two-way pair with CubeCylinderBumpHopper. Collar
            // appears nowhere else in this list.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.CubeCylinderBumpHopperToCollar"); //シリンダバンプホッパー→コラー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.CollarToCubeCylinderBumpHopper"); //コラー→シリンダバンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToBumpHopper");   //分岐→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToBump");     //分岐→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToSeparater");  //分岐→セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToBranch2");     //分岐管→２点管
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToBranch3");     //分岐管→３点管
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.BranchToSeparater3");  //分岐→セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToBumpHopper");   //分岐→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToBump");     //分岐→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToSeparater");  //分岐→セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToBranch");     //分岐点→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToBranch3");     //分岐管→３点管
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch2ToSeparater3");  //分岐→セパレータ
            // Branch, Branch2 and Branch3 each get six conversions: BumpHopper, Bump, Separater
            // and Separater3, plus two branch forms. For Branch those are Branch2 and Branch3, for
            // Branch2 they are Branch and Branch3, and for Branch3 they are Branch and Branch3
            // itself.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToBumpHopper");   //分岐→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToBump");     //分岐→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToSeparater");  //分岐→セパレータ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToBranch");     //分岐管→分岐管
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToBranch3");     //分岐管→３点管
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Branch3ToSeparater3");  //分岐→セパレータ
            // Separater and Separater3 each get six targets: BumpHopper, Bump, Branch, Branch2,
            // Branch3, and the other of the two separater forms.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToBumpHopper");   //セパレータ→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToBump");     //セパレータ→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToBranch");   //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToBranch2");  //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToBranch3");  //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SeparaterToSeparater3");   //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToBumpHopper");  //セパレータ→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToBump");    //セパレータ→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToBranch"); //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToBranch2"); //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToBranch3"); //セパレータ→分岐
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater3ToSeparater");  //セパレータ→分岐
            // Separater2 has only the BumpHopper and Bump targets here. Splitter and Splitter2
            // below also have just those two targets.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater2ToBumpHopper");  //セパレータ→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Separater2ToBump");    //セパレータ→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SplitterToBumpHopper");     //スプリッター→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.SplitterToBump");    //スプリッター→バンプ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Splitter2ToBumpHopper");     //スプリッタ２→バンプホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.Splitter2ToBump");    //スプリッタ２→バンプ
            // The ToChamber, ToBox and ToConnectingDuct IDs name only a target, with no source
            // shape in the string.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ToChamber");           //→チャンバー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ToBox");              //→ボックス
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointChange.ToConnectingDuct");   //→連絡ダクト
            // DuctJointStraightLengthAdd has a bare form plus Elbow, Hopper, Scurve, Scurve2 and
            // DodgeBeam variants. The Del entries below repeat those five variants and have no
            // bare form.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd");         //追加（◇mmで統一）
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd.Elbow");   //追加（◇mmで統一）エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd.Hopper");  //追加（◇mmで統一）ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd.Scurve");  //追加（◇mmで統一）Ｓ字
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd.Scurve2"); //追加（◇mmで統一）Ｓ２字
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthAdd.DodgeBeam"); //追加（◇mmで統一）はぐし梁        
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthDel.Elbow");   //削除（◇mmで統一）エルボ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthDel.Hopper");  //削除（◇mmで統一）ホッパー
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthDel.Scurve");  //削除（◇mmで統一）Ｓ字
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthDel.Scurve2"); //削除（◇mmで統一）Ｓ２字
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.DuctJointStraightLengthDel.DodgeBeam"); //削除（◇mmで統一）はぐし梁        
            //共通系
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.BurringHeightReset");                //配管高さ再計算
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PurposeMarkEdit");      //用途記号設定
            // PartsSubSetConfigure is spelled with a capital S in "SubSet", unlike
            // PartsSubsetChange in the pipe block. It must be kept in that exact form.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PartsSubSetConfigure"); //撤去：材料付属品範囲設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RefrigerantSizeSetting");        //冷媒管設定
            //保温カバーラップ
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.InsulationWrap");                        //保温保冷
            // 共通系
            this.invalidCommandIDForElectricOption.Add("Main.QuestionDisplay");              //タスクテーブル
            // The Main.* IDs use a different top-level prefix from the Cmd.* commands. The
            // collection mixes both kinds, so its entries cannot all be assumed to start with Cmd.
            this.invalidCommandIDForElectricOption.Add("Main.SimulationBar");                //器具計算シミュレーション
            this.invalidCommandIDForElectricOption.Add("Main.HvacMeasureBar");               //経路計算処理
            //用紙系
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.DiffuserListCreate");              //吹出口リスト
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.RefrigerantSizeListCreate");       //サイズ設定リスト
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CellNumber");                     //セル本数
            // Cmd.Facility.CellNumber and Cmd.Facility.RouteInfomationTextCreate.CellNumber share
            // a last segment but are different IDs, and both are listed.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.CellNumber"); //ｾﾙ本数
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.CellListCreate");                  //ｾﾙ本数集計表	
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.CellListAdd");                     //ｾﾙ本数集計表設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.PackingUpdate");                  //集合管部材確定処理
            // This bare CutlengthM entry is separate from CutlengthM.Duct and CutlengthDuct in the
            // duct block.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CutlengthM");                     //自動数量表運用支援
            //製作図面番号
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Create.Pipe");       //配管製作番号自動付番
            // The fabrication numbering IDs come in Create, NumberingListEdit and Delete forms
            // with a .Pipe, .RectDuct or .SpiralDuct suffix. Each set also has a
            // RouteInfomationTextCreate.FabricateNumber* ID, and the three sets are added in
            // separate groups.
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.NumberingListEdit.Pipe");      //配管製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.FabricateNumber"); //配管製作記号番号
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Delete.Pipe");       //配管製作番号付番抹消
            //配管製作図
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.PipeFabricateChartExportExcel"); //配管製作図エクスポート　処理指定
            // The pipe chart-save ID is PipeUnitChartSave, while the rectangular duct one below is
            // RectDuctPartChartSave. The naming differs, so neither can be built from the other.
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.PipeUnitChartSave");            //配管製作図ファイル保存
            //製作図面番号
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Create.RectDuct");       //ダクト製作番号自動付番
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.NumberingListEdit.RectDuct");      //ダクト製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.FabricateNumberDuct"); //ダクト製作記号番号
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Delete.RectDuct");       //ダクト製作番号付番抹消
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.RectDuctPartChartSave"); //配管製作図ファイル保存
            //配管リスト画面
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.PolyPipeListup");    //配管リスト画面
            // 配管属性設定系
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SetFakedLength"); //みなし管設定

            // CoverPipeEdit.SayaKan is the first of four CoverPipeEdit IDs in this list, along
            // with CeilingCap, Fireproof and UBpenet. Each one is added individually.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CoverPipeEdit.SayaKan");            //サヤ管

            //配線経路専用
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CoverPipeEdit.CeilingCap");                    //天カン設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteEdgeStartUp");                    //建物引込み口設定
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.ExchangeNameSetting");                    //配管種類一括変更
            // SayaPipeSetting and CoverPipeEdit.SayaKan above are separate IDs, and both are
            // listed.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.SayaPipeSetting");                    //サヤ管設定
            //メニュー一本化
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CoverPipeEdit.Fireproof");            //耐力性FP
            // Fireproof and UBpenet complete the CoverPipeEdit family. Their last segments are
            // kept in their exact mixed case.
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.CoverPipeEdit.UBpenet");            //UB貫通

            //スパイラルダクト製作図保存
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Create.SpiralDuct"); //スパイラルダクト製作番号自動付番
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.NumberingListEdit.SpiralDuct"); //スパイラルダクト製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Facility.RouteInfomationTextCreate.FabricateNumberSpiralDuct"); //スパイラルダクト製作記号（単独）
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.Numbering.Delete.SpiralDuct"); //スパイラルダクト製作番号付番抹消
            // The spiral duct group has an export ID, SpiralDuctFabricateChartExportExcel,
            // alongside the pipe export ID above. The spiral duct chart-save ID in this list is
            // the Y-prefixed one further down.
            this.invalidCommandIDForElectricOption.Add("Cmd.Fabricate.SpiralDuctFabricateChartExportExcel");  //スパイラル管製作図エクスポート　処理指定

            //Y型
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumbering");      //配管製作番号自動付番
            // The Y-prefixed Cmd.Drawing IDs form a set parallel to the Cmd.Fabricate numbering
            // commands: numbering, list, delete and chart-save IDs for pipe, duct and spiral duct.
            // Their naming is not uniform across the three, for example YFabricateNumberDuctList
            // versus YFabricateNumberList.SpiralDuct, so each literal must be copied exactly.
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberList");     //配管製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberDelete");   //配管製作番号付番抹消
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateListup");   //配管リスト画面
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YUnitChartSave");           //配管製作図ファイル保存

            // The duct Y IDs put Duct in the middle or at the end of the name, such as
            // YFabricateNumberingDuct and YUnitChartDuctSave, rather than adding a .Duct suffix.
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberingDuct");      //ダクト製作番号自動付番
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberDuctList");     //ダクト製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberDuctDelete");   //ダクト製作番号付番抹消
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YUnitChartDuctSave");           //ダクト製作図ファイル保存

            // The spiral duct Y IDs mix two forms. The first two end in .SpiralDuct, while the
            // delete and save IDs have SpiralDuct inside the name.
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumbering.SpiralDuct");     //スパイラルダクト製作番号自動付番
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberList.SpiralDuct");    //スパイラルダクト製作番号付番一覧
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YFabricateNumberSpiralDuctDelete");  //スパイラルダクト製作番号付番抹消
            this.invalidCommandIDForElectricOption.Add("Cmd.Drawing.YUnitChartSpiralDuctSave");          //スパイラルダクト製作図保存
            // GC.KeepAlive makes the garbage collector treat the form as referenced up to this
            // call. It does not touch the collection or the returned value.
            System.GC.KeepAlive(this);
            // Returns the field rather than the local. On a first call both refer to the instance
            // created above, and on later calls the early return hands back the same field.
            // Callers therefore share one instance, and changes they make to it are seen by every
            // later call.
            return this.invalidCommandIDForElectricOption;
        }
    }
}
