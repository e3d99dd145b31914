/*
 * Attaches a box part to each selected diffuser, joins the two with a newly built duct, and groups
 * the result with the diffuser's route. The command is enabled, and entities can be selected, only
 * when CheckEntity accepts a diffuser. OnInitialize stores the selection in cmdSelectEntity and
 * OnStart passes it to the base class. When the selection changes, AddBox runs once for each
 * diffuser. Quantities are then recalculated, pending updates are flushed and the command ends.
 * For each diffuser, AddBox resolves the box part, creates and positions the box entity, connects
 * it through ConnectEntity, and groups the entities. DiffuserWithBoxEditItem is a separate
 * read-only holder for a diffuser, its neck and its chamber.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Entities;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Parts
{
    // ディフューザーに接続したボックスを追加するコマンドクラスです
    public class DiffuserAddBox : Command
    {
        /// <summary>
        /// Selection captured by OnInitialize and read by AddBox and OnSelectChangedEntity; it is
        /// cleared after processing and again in OnEnd.
        /// </summary>
        private SelectEntity cmdSelectEntity;

        // DiffuserAddBoxコマンドクラスのオブジェクトを生成します
        public DiffuserAddBox() : base()
        {
        }

        // コマンドの状態を設定します
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The command always exists but stays disabled until at least one selected entity
            // passes CheckEntity.
            status.Exists = true;
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // The loop stops at the first match, so a selection of a duct followed by a
                    // valid diffuser enables the command at i = 1.
                    if (CheckEntity(selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
        }

        // 指定した部材ディフューザがボックスを追加できる有効な部材ディフューザかを調べます
        public static bool CheckEntity(DbEntity entity)
        {
            Diffuser diffuser = entity as Diffuser;
            if (diffuser == null)
            {
                return false;
            }

            // Only diffusers whose ContainerID is 0 qualify.
            if (diffuser.ContainerID != 0)
            {
                return false;
            }

            double height = 0.0;
            bool single = false;
            // The single and height outputs are discarded here; only whether parameters exist
            // matters, and AddBox calls the same method again to use them.
            if (diffuser.GetBoxParametersForAddBox(ref single, ref height) == null)
            {
                return false;
            }

            return true;
        }

        // このコマンドの初期化を行います
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // With an empty selection, initialization fails and ObjectStart is reset to false.
            if (selectEntity.Count == 0)
            {
                ObjectStart = false;
                return false;
            }

            ObjectStart = true;

            // The reference is kept rather than copied, so clearing it later clears the same
            // selection object.
            cmdSelectEntity = selectEntity;

            return true;
        }

        // このコマンドが実行する処理の最初に呼び出されます
        public override void OnStart()
        {
            base.SelectItem = cmdSelectEntity;
        }

        // このコマンドが実行する処理の終了に呼び出されます
        public override void OnEnd()
        {
            cmdSelectEntity.Clear();

            // GC.KeepAlive(this) only keeps this instance reachable up to this point and has no
            // other effect; the same holds for the later calls.
            GC.KeepAlive(this);
        }

        // 選択した要素が変更された時に呼び出されます
        public override void OnSelectChangedEntity()
        {
            // CommandEnd runs whether or not anything was selected.
            if (cmdSelectEntity.Count > 0)
            {
                // Boxes are added before quantities are calculated, so the calculation sees the
                // newly connected state.
                AddBox();

                // 要素の数量を算出する
                DbEntities cEnt = new DbEntities();

                // Only diffusers are collected for the quantity update; Calc_UpdateVolumeData is
                // skipped when none were selected.
                foreach (DbEntity entity in cmdSelectEntity.GetEntities())
                {
                    var diffuser = entity as Diffuser;
                    if (diffuser == null)
                    {
                        continue;
                    }

                    cEnt.Add(diffuser);
                }

                if (cEnt.Count > 0)
                {
                    Calc_UpdateVolumeData(1, cEnt);
                }

                // Applies the updates made by AddBox and the quantity step; if a connection
                // failed, AddBox has already called CancelUpdateEntities before this point.
                FlushUpdateEntities();

                cmdSelectEntity.Clear();
            }

            CommandEnd();
        }

        // 指定した要素が選択できるかどうか調べます
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Uses the same test as OnCommandStatus, so only diffusers that can take a box are
            // selectable.
            bool result = CheckEntity(entity);
            GC.KeepAlive(this);
            return result;
        }

        // ボックスを追加します
        private void AddBox()
        {
            // A diffuser is skipped when its box parameters, parts folder or box entity is
            // missing. A failed connection cancels pending updates and returns, and a null route
            // also returns, so no later diffuser is processed in either case.
            foreach (DbEntity entity in cmdSelectEntity.GetEntities())
            {
                var diffuser = entity as Diffuser;
                if (diffuser == null)
                {
                    continue;
                }

                // ボックスのパラメータを取得
                bool single = false;
                double height = 0.0;
                // The single flag chooses which box parts ID to use, and height becomes the offset
                // of the box along the diffuser normal.
                SettingsProvider boxParameters = diffuser.GetBoxParametersForAddBox(ref single, ref height);
                if (boxParameters == null)
                {
                    continue;
                }

                // ボックス部材の部材IDを求める
                PartsID boxPartsID = SpotPartsControl.GetDiffuserBoxPartsID(single, diffuser.PartsID.GetPartsLanguage());
                // 部材フォルダを求める（無い場合は既定の言語の部材IDで求める）
                PartsFolder partsFolder = CachePartsSheets.GetPartsFolder(boxPartsID.SheetID, boxPartsID.FolderID);
                if (partsFolder == null)
                {
                    // Falls back to the default language's parts ID when the diffuser's language
                    // has no folder for the box.
                    boxPartsID = SpotPartsControl.GetDiffuserBoxPartsID(single, PartsID.GetDefinLanguage());
                    partsFolder = CachePartsSheets.GetPartsFolder(boxPartsID.SheetID, boxPartsID.FolderID);
                    if (partsFolder == null)
                    {
                        // 部材フォルダが無い場合は次のディフューザへ
                        continue;
                    }
                }

                // 部材を決定するためのサイズ情報を作成
                double[] sd = new double[3];
                // Missing size keys read as 0.0; the three values select the box item from the
                // folder.
                sd[0] = boxParameters.GetDouble("WidthSize", 0.0);
                sd[1] = boxParameters.GetDouble("HeightSize", 0.0);
                sd[2] = boxParameters.GetDouble("DepthSize", 0.0);


                // 追加するボックス部材を求める
                PartsItem partsItem = SpotPartsControl.GetPartsItem(partsFolder, sd);

                // ボックス要素を作成
                FacilityEntity boxEntity = CreateBoxEntity(partsItem);
                // CreateBoxEntity returns null when the created entity is not a FacilityEntity.
                if (boxEntity == null)
                {
                    // ボックス部材要素が作成できない場合は次のディフューザへ
                    continue;
                }

                // ボックス要素に部材IDや位置情報などを設定
                SetAttributeToBoxEntity(boxEntity, boxParameters, diffuser, height);

                // ボックスとディフューザを接続する
                if (!ConnectEntity(diffuser, boxEntity))
                {
                    // Cancels the pending updates before showing the error, so the message reports
                    // a state with nothing half-connected committed by this command.
                    CancelUpdateEntities();
                    Message.Error("部材または材料サブセットがないため、接続できません");
                    GC.KeepAlive(this);
                    return;
                }

                // ディフューザ要素と同頂のダクトとボックスを含む全部材の要素リストを作成
                DbEntities entities = diffuser.GetRouteAll(null);
                if (entities == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // For each route entity that has a container node, this collects the entities
                // named by the node's single IDs; IDs that FindEntity cannot resolve are skipped.
                DbEntities rentities = new DbEntities();
                foreach (DbEntity value in entities.Values)
                {
                    FacilityEntity fe = value as FacilityEntity;
                    if (fe == null || !fe.IsRoute())
                    {
                        continue;
                    }
                    ContainerNode containerNode = fe.GetContainerNode();
                    if (containerNode == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < containerNode.SingleIDCount; i++)
                    {
                        DbEntity entry = FindEntity(containerNode.get_SingleID(i));
                        if (entry != null)
                        {
                            rentities.Add(entry);
                        }
                    }
                }
                if (rentities.Count > 0)
                {
                    // The extra entities are gathered separately and merged only after the
                    // enumeration of entities.Values has finished.
                    entities.Add(rentities);
                }

                // ディフューザに接続するボックスと全部材の要素をグループ化
                entities.Add(diffuser);
                Grouping(entities);
            }

            GC.KeepAlive(this);
        }

        // ボックス部材の要素を作成します
        private FacilityEntity CreateBoxEntity(PartsItem boxPartsItem)
        {
            // The parent folder supplies the DLL and class names used to instantiate the part,
            // plus its entity type name.
            PartsFolder parentFolder = boxPartsItem.ParentFolder;

            // 部材のDLLクラスから新規要素を作成
            FacilityEntity boxEntity = CreateEntity(parentFolder.DllName, parentFolder.ClassName) as FacilityEntity;
            // The as-cast yields null when the created object is not a FacilityEntity, which
            // AddBox treats as a skip.
            if (boxEntity == null)
            {
                return null;
            }

            // 部材エンティティタイプ名称を保存
            boxEntity.EntityTypeName = boxPartsItem.ParentFolder.EntityTypeName;
            // 指定した部材番号を要素に保存
            boxEntity.SetPartsID(boxPartsItem.PartsID, boxPartsItem.SheetRevisionID);

            GC.KeepAlive(this);
            return boxEntity;
        }

        // ボックス部材の要素に情報を設定します
        private void SetAttributeToBoxEntity(FacilityEntity boxEntity, SettingsProvider boxParameters, FacilityEntity diffuserEntity, double offSetHeight)
        {
            // ボックス要素に位置情報を設定
            PartsAlignmentInfo alignInfo = new PartsAlignmentInfo();

            // ディフューザから部材法線方向にオフセットした位置をボックスの基点とする
            Point offsetHeight = diffuserEntity.Normal * offSetHeight;
            // Example: BasePoint (0,0,2500), Normal (0,0,1) and offSetHeight 300 give a box base
            // point of (0,0,2800).
            Point point = diffuserEntity.BasePoint + offsetHeight;
            alignInfo.Point = point;

            alignInfo.Scale = 1.0;

            // 向きはディフューザの向きを継承
            Point vec = diffuserEntity.Vector;
            alignInfo.Vector = vec;

            // 方向はディフューザの方向を継承
            Point normal = diffuserEntity.Normal;
            alignInfo.Normal = normal;

            // ボックスに向き情報を設定する
            boxEntity.PartsAlignmentInfo = alignInfo;

            // ボックスのパラメータを設定する
            boxEntity.SetSpotPartsParameters(boxParameters, false);

            // ボックスにディフューザの属性を継承させる
            boxEntity.LayerID = diffuserEntity.LayerID;
            boxEntity.PurposeID = diffuserEntity.PurposeID;
            boxEntity.BaseFloorName = diffuserEntity.BaseFloorName;
            // Single is taken from the diffuser's IsSingle() without a viewport, unlike the duct
            // attributes in GetContainerForDiffuser.
            boxEntity.Single = diffuserEntity.IsSingle();
            boxEntity.Paint = diffuserEntity.Paint;

            GC.KeepAlive(this);
        }

        // ボックス部材にディフューザを接続します
        private bool ConnectEntity(FacilityEntity diffuserEntity, FacilityEntity boxEntity)
        {
            // Only connection item 1 of the diffuser is used. If the box has a port at that point
            // facing the opposite way, and either port's vector has a negative ComponentsOfVector
            // toward the other port, the method reports a stocked error. It then returns true, so
            // AddBox neither cancels nor stops.
            if (diffuserEntity.get_ChainedItem(1) != null)
            {
                Point p1 = diffuserEntity.get_ChainedItem(1).Point;
                Point normal = -diffuserEntity.get_ChainedItem(1).Vector;
                ChainedItem ndi = boxEntity.GetChainedItem(p1, normal);
                if (ndi != null)
                {
                    ChainedItem cid = diffuserEntity.get_ChainedItem(1);

                    Point vec1 = ndi.Point - cid.Point;
                    Point vec2 = -vec1;
                    if (cid.Vector.ComponentsOfVector(vec1) < 0 || ndi.Vector.ComponentsOfVector(vec2) < 0)
                    {
                        Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            // ディフューザとボックスを接続するダクトを作成する
            ValleLia.Entities.Facility.Container newCont = GetContainerForDiffuser(diffuserEntity, 1);
            if (newCont == null)
            {
                return false;
            }
            if (diffuserEntity.get_ChainedItem(1) != null)
            {
                Point pointJoin = -diffuserEntity.get_ChainedItem(1).Vector;
                ChainedItem contJoin = boxEntity.GetChainedItem(diffuserEntity.get_ChainedItem(1).Point, pointJoin);
                // The box must have a port at the diffuser's port point facing against it;
                // otherwise the connection fails.
                if (contJoin == null)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                PointArray vertexes = new PointArray();
                bool addDummy = false;
                // Coincident ports are handled only for the Smoke2 diffuser type. Its duct runs
                // from the port point to that point plus the port vector, with a dummy point
                // requested. Any other type records an error and returns true.
                if (diffuserEntity.get_ChainedItem(1).Point.IsNear(contJoin.Point) == true)
                {
                    string test = "Facility.Diffuser.Smoke2";
                    if (diffuserEntity.EntityType == test)
                    {
                        if (diffuserEntity.get_ChainedItem(1).Point.IsNear(contJoin.Point) == true)
                        {
                            vertexes.Clear();
                            vertexes.Add(diffuserEntity.get_ChainedItem(1).Point);
                            Point p = diffuserEntity.get_ChainedItem(1).Point + diffuserEntity.get_ChainedItem(1).Vector;
                            vertexes.Add(p);
                            addDummy = true;
                        }
                    }
                    else
                    {
                        Message.Stock.Error("接続可能な接続口を見つけることができませんでした");
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    // For separated ports, the duct is a straight run between the diffuser port
                    // and the box port.
                    vertexes.Add(diffuserEntity.get_ChainedItem(1).Point);
                    vertexes.Add(contJoin.Point);
                }
                // CreateContainer is called only with exactly two vertexes; any other count fails
                // the connection.
                if (vertexes != null && vertexes.Count == 2)
                {
                    uint id1 = diffuserEntity.ID;
                    // item1 is 1 to match the diffuser connection item used throughout this
                    // method.
                    short item1 = 1;
                    uint id2 = boxEntity.ID;
                    // 接続口からダクト作成パラメータを取得
                    CreateContainerArg cca = GetCreateContainerArg(diffuserEntity.get_ChainedItem(1));
                    cca.AddDummyPoint = addDummy;   // ディフューザの重なりでは追加点を作成する
                    List<uint> deleted = new List<uint>();
                    newCont.CommandName = "Cmd.Facility.Connect";
                    // If duct creation fails, false is returned and AddBox cancels the pending
                    // updates.
                    if (!newCont.CreateContainer(cca, vertexes, ref id1, ref item1, id2, -1, deleted))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        // 指定した部材ディフューザに接続する配管要素を作成します
        private Container GetContainerForDiffuser(FacilityEntity fentity, short no)
        {
            // A duct is built only for a Diffuser that has connection item no; every other case
            // returns null.
            if (fentity != null && fentity.get_ChainedItem(no) != null)
            {
                if (!(fentity is Diffuser))
                {
                    return null;
                }
                Container newCont = (Container)CreateEntity(typeof(Container));
                if (newCont.CommonAttribute == null)
                {
                    // CommonAttribute is created when missing, so the assignments below always
                    // have a target.
                    newCont.CommonAttribute = new FacilityCommonAttribute();
                }

                // 用途を取得
                newCont.CommonAttribute.PurposeID = GetPurposeID();

                // 使用可能材料
                newCont.CommonAttribute.PartsSubSetID = 0;

                // en holds every parts subset and enSub holds those matching the diffuser's parts
                // language. Each lookup below tries enSub first, then en.
                DbEntities en = FindEntities(typeof(PartsSubSet));
                DbEntities enSub = Container.FindPartsSubSetEntities(fentity.PartsID.GetPartsLanguage(), en);
                var sheetOrder = new PartsSubSetOrder();
                sheetOrder.Load(DocumentSettings);

                // The port size picks the category: rectangular sizes search "矩形ダクト系" with 0, and
                // other sizes search "スパイラルダクト系" with 1.
                if (fentity.get_ChainedItem(no).Size.IsRectDuctCategory() == true)
                {
                    newCont.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(enSub, sheetOrder, "矩形ダクト系", 0);
                    if (newCont.CommonAttribute.PartsSubSetID == 0)
                    {
                        newCont.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(en, sheetOrder, "矩形ダクト系", 0);
                    }
                }
                else
                {
                    newCont.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(enSub, sheetOrder, "スパイラルダクト系", 1);
                    if (newCont.CommonAttribute.PartsSubSetID == 0)
                    {
                        newCont.CommonAttribute.PartsSubSetID = Container.GetSubsetToSizeCategory(en, sheetOrder, "スパイラルダクト系", 1);
                    }

                }
                // A subset ID still at 0 means no usable material was found, so no duct is
                // returned.
                if (newCont.CommonAttribute.PartsSubSetID == 0)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // レイヤー
                newCont.CommonAttribute.LayerID = fentity.LayerID;
                // ペンカラー
                newCont.CommonAttribute.PenColor = fentity.PenColor;
                // ペン線種
                newCont.CommonAttribute.PenPattern = fentity.PenPattern;
                // ペン太さ
                newCont.CommonAttribute.PenWidth = fentity.PenWidth;
                // 色
                newCont.CommonAttribute.Paint = fentity.Paint;
                // Single is evaluated for the current viewport.
                newCont.CommonAttribute.Single = fentity.IsSingle(CurrentViewportID);
                // 保温厚さ
                newCont.CommonAttribute.InsulationThickness = fentity.InsulationThickness;
                // ベースフロア名
                newCont.CommonAttribute.BaseFloorName = fentity.BaseFloorName;

                // 用途はダクトに変更
                ValleLia.Entities.Facility.Purpose purpose = fentity.GetLayerPurpose();
                // The purpose from GetPurposeID is replaced by the layer's purpose when that
                // purpose is a duct purpose.
                if (purpose != null && purpose.IsDuct())
                {
                    newCont.CommonAttribute.PurposeID = purpose.ID;
                }

                GC.KeepAlive(this);
                return newCont;
            }

            GC.KeepAlive(this);
            return null;
        }

        // 用途を取得
        private uint GetPurposeID()
        {
            // Returns 0 when no Purpose entities exist at all.
            DbEntities cDbEntities = FindEntities(typeof(Purpose));
            if (cDbEntities == null || cDbEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return 0; //用途なし
            }

            // Returns the ID of the first Purpose whose PurposeType equals "未設定のダクト", or 0 if none
            // matches.
            foreach (Purpose entity in cDbEntities.Values)
            {
                if (entity.PurposeType == "未設定のダクト")
                {
                    GC.KeepAlive(this);
                    return entity.ID;
                }
            }

            GC.KeepAlive(this);
            return 0; //用途なし
        }

        // 指定したサイズからダクト作成パラメータを取得
        private CreateContainerArg GetCreateContainerArg(Size size)
        {
            // Builds duct creation arguments with fixed defaults for a given size; errors are
            // reported through user messages.
            CreateContainerArg cca = new CreateContainerArg();
            cca.Size = size;

            cca.UseSaddle = false;
            cca.TopUseSaddle = false;
            cca.AlignmentV = 0;
            cca.AlignmentH = -1;
            cca.ConnectHeight = false;
            cca.Direction = false;
            cca.AutoRemoveHeightDuct = 0.0;
            cca.Error = ErrorChakeMode.UserMessage;
            return cca;
        }

        // 指定した接続口からダクト作成パラメータを取得
        private CreateContainerArg GetCreateContainerArg(ChainedItem item)
        {
            // For a rectangular port whose vector is not near the XY plane, the width and height
            // are swapped when the port's Normal has a smaller Z component than its YVector.
            if (item.Size.IsRectDuctType() == true && item.Vector.IsNearXY() == false)
            {
                // 矩形Zダクトの場合、WとHの長さを入れ替える
                if (System.Math.Abs(item.Normal.ComponentsOfVector(Point.ZVector)) < System.Math.Abs(item.YVector.ComponentsOfVector(Point.ZVector)))
                {
                    // The swap works on a copy, so the port's own Size is left unchanged. For
                    // example, a 400×200 port with YVector (0,0,1) and a horizontal Normal gives 0
                    // < 1, so the duct is created with width 200 and height 400.
                    Size sz = new Size();
                    sz.Copy(item.Size);
                    sz.SwapWHSize();
                    GC.KeepAlive(this);
                    return GetCreateContainerArg(sz);
                }
            }
            return GetCreateContainerArg(item.Size);
        }
    }

    // ディフューザボックス情報
    public class DiffuserWithBoxEditItem
    {
        // インスタンス変数
        private Diffuser diffuser;	// ディフューザ
        /// <summary>
        /// The three references are set only by the constructor and exposed read-only, so an item
        /// never changes after creation.
        /// </summary>
        private FacilityEntity neck;		// ネック
        private Chamber chamber;	// チャンバー

        // DiffuserWithBoxEditItemクラスのオブジェクトを生成します
        public DiffuserWithBoxEditItem(Diffuser diffuser,
                                        FacilityEntity neck,
                                        Chamber chamber)
        {
            this.diffuser = diffuser;
            this.neck = neck;
            this.chamber = chamber;
        }

        // ディフューザ
        public Diffuser Diffuser
        {
            get
            {
                return diffuser;
            }
        }

        // ネック
        public FacilityEntity Neck
        {
            get
            {
                return neck;
            }
        }

        // チャンバー
        public Chamber Chamber
        {
            get
            {
                return chamber;
            }
        }

        /// <summary>
        /// The diffuser's display: single line (SingleTop) or double line; NotSet without a
        /// diffuser.
        /// </summary>
        public Command.SingleTypes GetSingleType()
        {
            if (diffuser == null)
            {
                return Command.SingleTypes.NotSet;
            }
            // The method yields only SingleTop or Double for an existing diffuser.
            return diffuser.IsSingle() ? Command.SingleTypes.SingleTop : Command.SingleTypes.Double;
        }
    }
}
