/*
 * Builds an on-screen preview of where each selected entity sits: a cube around its bounding box,
 * an XYZ axis at its base point, its connecting ports with labels and arrows, and in Revit mode
 * pipe route lines. OnInitialize creates the rubber band, the field port list and the options
 * panel. OnStart hands the selection in and calls OnSelectChangedEntity, which stores the chosen
 * entities in cacheEntities, clears the selection and calls ShowPreviewEntities.
 * ShowPreviewEntities cancels the previous preview and rebuilds it from cacheEntities, and
 * OnRadioChanged reruns it whenever a panel option changes. Frames and ports come from the entity
 * itself in Default mode, or from named property sets through GetCEQValueAtEntity and
 * GetCEQPointAtEntity in CEQ and Revit modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    ///  エンティティ情報プレビューコマンドです。
    /// </summary>
    public class PreviewEntityInfo : ValleLia.Commands.Command
    {
        #region メンバ変数

        /// <summary>選択した図形</summary>
        private ValleLia.Commands.SelectEntity selectEntities = null;

        /// <summary>図形キャッシュ</summary>
        private ValleLia.Databases.DbEntities cacheEntities;

        /// <summary> 表示するラバーバンド </summary>
        private ValleLia.Drawing.RubberOfPrimitive rubber = null;

        /// <summary>接続ポートリスト</summary>
        private List<ValleLia.Entities.General.ConnectingPort> ports;

        /// <summary> 情報コントロールパネル </summary>
        private PreviewEntityInfoPanel panel = null;


        /// <summary>ポートテキストリスト</summary>
        private List<ValleLia.Entities.General.Text> portTextEntities = null;

        /// <summary>丸数字文字列</summary>
        private const string numberTexts = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

        #endregion メンバ変数

        #region サブクラス

        #endregion サブクラス

        #region コンストラクタ／デストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PreviewEntityInfo()
            : base()
        {
        }
        #endregion コンストラクタ／デストラクタ

        #region アクセサ

        #endregion アクセサ

        #region public メソッド

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド文字列</param>
        /// <param name="args">引数文字列</param>
        /// <param name="selectEntity">選択クラス</param>
        /// <returns>正常に完了したかを返します</returns>
        public override bool OnInitialize(string[] cmd, string[] args, ValleLia.Commands.SelectEntity selectEntity)
        {
            //IFCオフィスライセンスをチェックする
            if (!Application.Info.OfficeLicense && !Application.Info.PartsOption)
            {
                // Without either the office license or the parts option the command does not
                // start: no rubber band, panel or handler is created.
                return false;
            }

            // This one rubber band holds only the XYZ axis primitives added in
            // ShowPreviewEntities; it is cleared at each rebuild rather than replaced, so it is
            // registered once here for the whole command.
            rubber = new ValleLia.Drawing.RubberOfPrimitive();
            rubber.Visible = true;
            base.AddRubberItem(rubber);

            // The selection object is kept so OnStart can assign it to SelectItem and
            // OnSelectChangedEntity can read it and then clear it.
            this.selectEntities = selectEntity;

            // The field list collects the ConnectingPort entities made in Default mode;
            // ShowPreviewEntities clears it at every rebuild, so it must exist before the first
            // preview.
            this.ports = new List<ValleLia.Entities.General.ConnectingPort>();

            // The panel supplies every option ShowPreviewEntities reads: whether to draw the
            // bounding box, whether to measure it from primitives, and the preview mode.
            panel = new PreviewEntityInfoPanel();
            base.AddPanel(panel, 20);

            // Any radio change on the panel reruns the whole preview through OnRadioChanged.
            panel.RadioChanged += new System.EventHandler(OnRadioChanged);

            return true;
        }

        /// <summary>
        /// 選択（要求）
        /// </summary>
        public override void OnStart()
        {
            // Setting SelectItem before previewing makes this command's selection the active one;
            // calling OnSelectChangedEntity at once previews whatever the selection already holds
            // when the command starts.
            this.SelectItem = this.selectEntities;
            OnSelectChangedEntity();
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
            // Cancels the preview entities created by the last ShowPreviewEntities call when the
            // command ends.
            base.CancelUpdateEntities();
        }
        /// <summary>
        /// 選択変更
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // ShowPreviewEntities and later OnRadioChanged calls read only cacheEntities, never
            // the selection, which is cleared right after the preview is built.
            this.cacheEntities = this.selectEntities.GetEntities();

            //プレビュー
            this.ShowPreviewEntities();

            //エンティティを解除しておく
            this.selectEntities.Clear();
        }

        /// <summary>
        /// プレビュー図形の表示
        /// </summary>
        private void ShowPreviewEntities()
        {
            //以前にプレビューしたものをクリアする
            base.CancelUpdateEntities();

            //ラバーを削除する
            rubber.Clear();

            //ポートリストをクリアする
            ports.Clear();

            // A fresh list per rebuild means port labels are checked for overlap only against
            // labels made in this pass, across all cached entities, and never against labels of an
            // earlier preview.
            portTextEntities = new List<ValleLia.Entities.General.Text>();

            // Each cached object is handled on its own; anything that is not an Entity is skipped
            // and contributes nothing to the preview.
            foreach (ValleLia.Databases.DbEntity dbEntity in cacheEntities)
            {
                ValleLia.Entities.Entity entity = dbEntity as ValleLia.Entities.Entity;
                if (entity == null)
                {
                    continue;
                }

                //バウンディングボックス
                if (panel.EnabledBoundingBox)
                {
                    // The cube is a preview entity sized to the chosen bounding box; if
                    // CreateEntity gives null no box is drawn, but the axis and port steps below
                    // still run for this entity.
                    ValleLia.Entities.General.Cube cube = (ValleLia.Entities.General.Cube)base.CreateEntity(typeof(ValleLia.Entities.General.Cube));
                    if (cube != null)
                    {
                        Box boundgin = new Box();
                        // Primitive mode measures the box in the entity's own frame (n, v) from
                        // its shape primitives; otherwise the entity's GetBoundingBox is used as
                        // it is.
                        if (panel.IsPrimitiveBoundingBox)
                        {
                            PrimitiveList primitives = null;

                            // n and v stay as new default points unless the entity supplies a
                            // normal and a vector below.
                            Point n = new Point();
                            Point v = new Point();

                            // Parts entities give their stored Normal and Vector and the
                            // primitives they produce for the current viewport.
                            if (typeof(ValleLia.Entities.PartsEntity).IsInstanceOfType(entity))
                            {
                                // *** 部材はオリジナルの図形の
                                // 読み込みを飛ばす
                                ValleLia.Entities.PartsEntity parts = (ValleLia.Entities.PartsEntity)entity;

                                primitives = new PrimitiveList();

                                n = parts.Normal;
                                v = parts.Vector;

                                ValleLia.Primitives.Primitives originalPrimitives = parts.GetPrimitives(base.CurrentViewport);
                                if (originalPrimitives != null)
                                {
                                    foreach (Primitive primitive in originalPrimitives.Values)
                                    {
                                        // Point primitives in a part's list are its connecting
                                        // ports; leaving them out keeps the box to the drawn
                                        // shape.
                                        if (typeof(ValleLia.Primitives.Point).IsInstanceOfType(primitive))
                                        {
                                            // *** 接続ポートは収集しない
                                            continue;
                                        }

                                        primitives.Add(primitive);
                                    }
                                }
                            }
                            else
                            {
                                //パーツ生成クラスか調べて生成された図形を取得する
                                ValleLia.Entities.ICreatePrimitiveList create = entity as ValleLia.Entities.ICreatePrimitiveList;
                                // Other entities must implement ICreatePrimitiveList to give
                                // primitives; their frame comes from the text parameters Normal
                                // and Vector, and a parameter that is not found leaves the
                                // matching default point.
                                if (create != null)
                                {
                                    string vector = "";

                                    if (entity.GetParameter("Normal", ref vector))
                                    {
                                        n = Point.Parse(vector);
                                    }

                                    if (entity.GetParameter("Vector", ref vector))
                                    {
                                        v = Point.Parse(vector);
                                    }

                                    primitives = create.CreatePrimitiveList();
                                }
                            }
                            // A null list means the entity is neither a part nor a primitive-list
                            // maker, so its own bounding box is used; an empty list leaves
                            // boundgin as newly constructed.
                            if (primitives != null)
                            {
                                foreach (ValleLia.Primitives.Primitive primitive in primitives)
                                {

                                    // The first primitive's box is turned into the n/v frame with
                                    // GetSameBox; each later primitive only widens that box by its
                                    // corner points through ExpandArea, so the frame is fixed by
                                    // the first primitive.
                                    Box tempBox = primitive.GetBoundingBox(n, v);
                                    if (boundgin.IsEmpty())
                                    {
                                        //かからなければ回転もさせる
                                        boundgin = tempBox.GetSameBox(n, v);
                                    }
                                    else
                                    {
                                        foreach (Point point in tempBox.GetEdges())
                                        {
                                            boundgin.ExpandArea(point);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                boundgin = entity.GetBoundingBox();
                            }
                        }
                        else
                        {
                            boundgin = entity.GetBoundingBox();
                        }

                        // The cube is centred on the box and takes its normal and vector, so a box
                        // measured in a rotated frame gives a cube in that same frame.
                        cube.BasePoint = boundgin.Center;
                        cube.Normal = boundgin.Normal;
                        cube.Vector = boundgin.Vector;

                        cube.Width = boundgin.Width;
                        cube.Height = boundgin.Height;
                        cube.Depth = boundgin.Depth;
                        cube.PenColor = 1;
                        cube.PenWidth = 1;
                        cube.PenPattern = 21;
                    }
                }


                // These per-entity values start as default points; the local list named ports
                // holds the chained items to show and hides the field of the same name, which is
                // reached as this.ports in the Default display branch.
                Point point1 = new Point();
                Point p1 = new Point();
                Point p2 = new Point();
                Point normal = new Point();
                //ポートリスト
                List<ValleLia.Entities.FacilityItems.ChainedItem> ports = new List<ValleLia.Entities.FacilityItems.ChainedItem>();
                // textDictionary maps a port number, 1 to 4, to the label drawn next to that port;
                // only the CEQ and Revit branches fill it.
                Dictionary<short, string> textDictionary = new Dictionary<short, string>();
                bool drawAxis = false;

                // part is null for anything that is not a FacilityEntity, and the IFC information
                // may also be null; GetCEQValueAtEntity handles both cases.
                ValleLia.Entities.Facility.FacilityEntity part = entity as ValleLia.Entities.Facility.FacilityEntity;
                //IFCデータ
                ValleLia.Entities.IfcInformation infomation = entity.GetIfcInformation();

                //入力する位置方法
                if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.Default)
                {
                    // Facility entities give base point, X (Vector), Y (YVector) and normal
                    // directly, and their non-null chained items become the ports to show.
                    if (part != null)
                    {
                        point1 = part.BasePoint;
                        p1 = part.Vector;
                        p2 = part.YVector;
                        normal = part.Normal;

                        //接続ポート
                        if (part.ChainedItems != null)
                        {
                            if (part.ChainedItems.Count > 0)
                            {
                                foreach (ValleLia.Entities.FacilityItems.ChainedItem item in part.ChainedItems.Dictionary.Values)
                                {
                                    if (item == null)
                                    {
                                        continue;
                                    }

                                    ports.Add(item);
                                }
                            }
                        }

                        // In Default mode the axis is drawn for every entity in both branches,
                        // even when parameters were missing and the points stayed at their
                        // defaults.
                        drawAxis = true;
                    }
                    else
                    {
                        // Entities that are not facility entities expose base point, normal and
                        // vector as text parameters, each parsed with Point.Parse when found.
                        String value = "";
                        if (entity.GetParameter("BasePoint", ref value))
                        {
                            point1 = ValleLia.Math.Point.Parse(value);
                        }

                        if (entity.GetParameter("Normal", ref value))
                        {
                            normal = Point.Parse(value);
                        }

                        if (entity.GetParameter("Vector", ref value))
                        {
                            p1 = Point.Parse(value);
                        }

                        // The Y axis is not read but derived as Cross(normal, p1), so it depends
                        // on both the Normal and Vector parameters having been found.
                        p2 = Point.Cross(normal, p1);

                        drawAxis = true;
                    }

                }
                else if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.CEQ)
                {
                    // CEQ mode reads from the Pset_BE-Bridge_Common property set, falling back to
                    // the facility entity's properties for each key.
                    String psetName = "Pset_BE-Bridge_Common";

                    String itemName = "setting_basis_point";
                    bool basis = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref point1);

                    itemName = "main_vecter";
                    bool main = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref p1);

                    itemName = "sub_vecter";
                    bool sub = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref p2);

                    // The normal is built only when both main and sub vectors were read, as their
                    // cross product scaled to unit length; otherwise it stays the default point,
                    // which the port items below also receive.
                    if (main && sub)
                    {
                        //法線を作成してみる
                        Point cross = Point.Cross(p1, p2);
                        normal = cross.UnitVector();
                    }

                    // The axis needs base point and both vectors; if any is missing the axis is
                    // suppressed while ports can still be shown.
                    bool axis = (basis && main && sub);
                    //接続ポートが最大４個
                    for (int i = 1; i <= 4; i++)
                    {
                        //接続ポートのポート座標
                        String data = null;
                        // Ports are probed by key connecting_point_1 to connecting_point_4; a
                        // missing key or the value "0" means no port at that number, so gaps are
                        // allowed, such as ports 1 and 3 only.
                        itemName = ("connecting_point_" + i);
                        if (!GetCEQValueAtEntity(psetName, itemName, entity, infomation, ref data))
                        {
                            continue;
                        }
                        if (data == "0")
                        {
                            continue;
                        }

                        // The value is a CSV list: the first three fields are X, Y and Z and an
                        // optional fourth is the label text. For example "10,20,30,0" gives the
                        // point (10,20,30) labelled なし, while fewer than three fields skip the
                        // port.
                        List<String> values = ValleLia.Math.StringConvert.SplitCsvString(data);
                        if (values.Count < 3)
                        {
                            continue;
                        }

                        Point p = new Point();
                        p.X = ValleLia.Math.StringConvert.ToDouble(values[0]);
                        p.Y = ValleLia.Math.StringConvert.ToDouble(values[1]);
                        p.Z = ValleLia.Math.StringConvert.ToDouble(values[2]);
                        if (values.Count >= 4)
                        {
                            if (values[3] == "0")
                            {
                                textDictionary[(short)i] = "なし";
                            }
                            else
                            {
                                textDictionary[(short)i] = values[3];
                            }
                        }
                        else
                        {
                            textDictionary[(short)i] = "なし";
                        }

                        // The CEQ port item carries only its number, position and the derived
                        // normal.
                        ValleLia.Entities.FacilityItems.ChainedItem chumon = new ValleLia.Entities.FacilityItems.ChainedItem();
                        chumon.No = (short)i;
                        chumon.Point = p;
                        chumon.Normal = normal;

                        ports.Add(chumon);
                    }

                    drawAxis = axis;
                }
                else if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.Revit)
                {
                    // Revit mode uses the same base point and vector keys as CEQ but from
                    // Pset_RebroLink_Revit_Common, and needs more keys per port.
                    String psetName = "Pset_RebroLink_Revit_Common";

                    String itemName = "setting_basis_point";
                    bool basis = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref point1);

                    itemName = "main_vecter";
                    bool main = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref p1);

                    itemName = "sub_vecter";
                    bool sub = GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref p2);

                    if (main && sub)
                    {
                        //法線を作成してみる
                        Point cross = Point.Cross(p1, p2);
                        normal = cross.UnitVector();
                    }

                    bool axis = (basis && main && sub);

                    // routePoints gathers at most one route_edge point per port number, in port
                    // order; route lines are drawn only when at least two were found.
                    PointArray routePoints = new PointArray();
                    //接続ポートが最大４個
                    for (int i = 1; i <= 4; i++)
                    {
                        //接続配管のポートIDを取得する
                        String portid = null;
                        // A port is kept only if its id, point, flow direction and vector are all
                        // present; each missing one skips the rest of that port number.
                        itemName = ("connecting_id_" + i);
                        if (!GetCEQValueAtEntity(psetName, itemName, entity, infomation, ref portid))
                        {
                            continue;
                        }

                        //接続ポートのポート座標
                        String data = null;
                        itemName = ("connecting_point_" + i);
                        if (!GetCEQValueAtEntity(psetName, itemName, entity, infomation, ref data))
                        {
                            continue;
                        }

                        List<String> values = ValleLia.Math.StringConvert.SplitCsvString(data);
                        if (values.Count < 3)
                        {
                            continue;
                        }

                        Point p = new Point();
                        p.X = ValleLia.Math.StringConvert.ToDouble(values[0]);
                        p.Y = ValleLia.Math.StringConvert.ToDouble(values[1]);
                        p.Z = ValleLia.Math.StringConvert.ToDouble(values[2]);

                        //方向を取得する
                        String flowDirection = null;
                        itemName = ("connecting_flow_direction_" + i);
                        if (!GetCEQValueAtEntity(psetName, itemName, entity, infomation, ref flowDirection))
                        {
                            continue;
                        }

                        //どっちも流れる場合には書き込まない
                        if (flowDirection == "Bidirectional")
                        {
                            // A Bidirectional flow adds nothing to the label and any other value
                            // is appended in parentheses, so id 12, target 34 and direction In
                            // give the label "12 → 34 (In)".
                            flowDirection = "";
                        }
                        else
                        {
                            flowDirection = " (" + flowDirection + ")";
                        }

                        // A fourth CSV field of "0", or no fourth field, shows なし as the target.
                        if (values.Count >= 4)
                        {
                            if (values[3] == "0")
                            {
                                textDictionary[(short)i] = portid + " → なし" + flowDirection;
                            }
                            else
                            {
                                textDictionary[(short)i] = portid + " → " + values[3] + flowDirection;
                            }
                        }
                        else
                        {
                            textDictionary[(short)i] = portid + " → なし" + flowDirection;
                        }

                        //配管のルートポイント
                        String routepoints = null;
                        // The label above and this route point are recorded before the vector
                        // lookup, so a port later dropped for lack of a vector still leaves both
                        // behind; labels are drawn only for ports that reach the list.
                        itemName = "route_edge_" + i;
                        if (GetCEQValueAtEntity(psetName, itemName, entity, infomation, ref routepoints))
                        {
                            Point v;

                            v = Point.Parse(routepoints);
                            routePoints.Add(v);
                        }

                        Point vector = new Point();
                        //接続ポートのベクトル座標
                        itemName = "connecting_vector_" + i;
                        // The vector goes through Point.TryParse; if the key is missing or its
                        // text does not parse, the port is not added.
                        if (!GetCEQPointAtEntity(psetName, itemName, entity, infomation, ref vector))
                        {
                            continue;
                        }

                        ValleLia.Entities.FacilityItems.ChainedItem revit = new ValleLia.Entities.FacilityItems.ChainedItem();
                        revit.No = (short)i;
                        revit.Point = p;
                        revit.Vector = vector;
                        revit.Normal = normal;

                        ports.Add(revit);
                    }

                    // With n route points CreateRouteLine draws n - 1 segments joining them in
                    // order, so two points give one line.
                    if (routePoints.Count >= 2)
                    {
                        this.CreateRouteLine(base.CurrentViewport, routePoints);
                    }

                    drawAxis = axis;
                }




                //XYZ軸を表示する
                if (drawAxis)
                {
                    // The axis is a rubber-band primitive rather than a preview entity, so
                    // rubber.Clear removes it at the next rebuild; Length sets its drawn length.
                    ValleLia.Primitives.XYZAxis axis1 = new ValleLia.Primitives.XYZAxis();
                    axis1.BasePoint = point1;
                    axis1.XVector = p1;
                    axis1.YVector = p2;
                    axis1.ZVector = normal;
                    axis1.Length = 5;
                    rubber.Add(axis1);
                }


                //ポートの座標を表示する
                if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.Default)
                {
                    // Each chained item becomes two ConnectingPort entities at the same point: one
                    // built on Vector with Length 10, and one with Vector and YVector swapped and
                    // Length 3. Both go into the field list this.ports, which the next rebuild
                    // clears.
                    foreach (ValleLia.Entities.FacilityItems.ChainedItem item in ports)
                    {

                        ValleLia.Entities.General.ConnectingPort port = (ValleLia.Entities.General.ConnectingPort)base.CreateEntity(typeof(ValleLia.Entities.General.ConnectingPort));
                        port.ConnectingPortNo = item.No;
                        port.Point = item.Point;
                        port.Vector = item.Vector;
                        port.YVector = item.YVector;
                        port.PointType = Drawing.PointMark.Type.Cross;
                        port.Length = 10;
                        port.PenColor = 40;
                        port.PenWidth = 15;
                        port.PenPattern = 0;
                        // Both marks are placed on the layer found by GetLayerID under the name
                        // PreviewEntityInfo.
                        port.LayerID = base.GetLayerID("PreviewEntityInfo");
                        port.ConnectingPortSize = 7;
                        this.ports.Add(port);

                        ValleLia.Entities.General.ConnectingPort portY = (ValleLia.Entities.General.ConnectingPort)base.CreateEntity(typeof(ValleLia.Entities.General.ConnectingPort));
                        portY.ConnectingPortNo = item.No;
                        portY.Point = item.Point;
                        portY.Vector = item.YVector;
                        portY.YVector = item.Vector;
                        portY.PointType = Drawing.PointMark.Type.Cross;
                        portY.Length = 3;
                        portY.PenColor = 40;
                        portY.PenWidth = 15;
                        portY.PenPattern = 0;
                        portY.LayerID = base.GetLayerID("PreviewEntityInfo");
                        portY.ConnectingPortSize = 7;
                        this.ports.Add(portY);
                    }


                }
                else if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.CEQ)
                {
                    // When sequence_number is present it labels the entity at its bounding box
                    // centre moved Depth times 0.5 along the box normal; with a unit normal and
                    // depth 200 the label sits 100 from the centre.
                    String psetName = "Pset_BE-Bridge_Common";
                    String propertyName = "sequence_number";
                    String sequenceNumber = null;
                    if (GetCEQValueAtEntity(psetName, propertyName, entity, infomation, ref sequenceNumber))
                    {
                        Box boundingBox = entity.GetBoundingBox();
                        Point offset2 = boundingBox.Normal * boundingBox.Depth * 0.5;//オフセットの設定
                        Point center = boundingBox.Center + offset2;

                        CreateNameText(base.CurrentViewport, sequenceNumber, center);
                    }

                    //接続ポートの表示
                    foreach (ValleLia.Entities.FacilityItems.ChainedItem port in ports)
                    {
                        string text = null;
                        // A port gets a text label only if textDictionary has an entry for its
                        // number, while the arrow and circled number are drawn for every port in
                        // the list.
                        if (textDictionary.TryGetValue(port.No, out text))
                        {
                            CreatePortText(base.CurrentViewport, text, port.Point);
                        }

                        int no = port.No;
                        CreatePortArrow(base.CurrentViewport, port.Point, port.Vector, no);
                    }
                }
                else if (panel.PreviewMode == PreviewEntityInfoPanel.PreviewModes.Revit)
                {
                    // Revit mode labels the entity the same way, using element_id as the name
                    // text.
                    String psetName = "Pset_RebroLink_Revit_Common";
                    String propertyName = "element_id";
                    String revitid = null;
                    if (GetCEQValueAtEntity(psetName, propertyName, entity, infomation, ref revitid))
                    {
                        Box boundingBox = entity.GetBoundingBox();
                        Point offset2 = boundingBox.Normal * boundingBox.Depth * 0.5;//オフセットの設定
                        Point center = boundingBox.Center + offset2;

                        CreateNameText(base.CurrentViewport, revitid, center);
                    }

                    //接続ポートの表示
                    foreach (ValleLia.Entities.FacilityItems.ChainedItem port in ports)
                    {
                        string text = null;
                        if (textDictionary.TryGetValue(port.No, out text))
                        {
                            CreatePortText(base.CurrentViewport, text, port.Point);
                        }

                        int no = port.No;
                        CreatePortArrow(base.CurrentViewport, port.Point, port.Vector, no);
                    }
                }
            }

            // A single Invalidate after all entities are processed requests the redraw of the
            // whole rebuilt preview.
            base.Invalidate();
        }
        #endregion public メソッド

        #region private メソッド

        /// <summary>
        /// プレビュー方法が変更した場合には
        /// プレビューを再設定する
        /// </summary>
        /// <param name="sender">送信元図形</param>
        /// <param name="e">イベント</param>
        private void OnRadioChanged(object sender, EventArgs e)
        {
            // Any option change rebuilds the preview from cacheEntities; the selection is not read
            // again.
            ShowPreviewEntities();
        }

        /// <summary>
        /// テキストを指定した位置に作成する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="string">文字列</param>
        /// <param name="point">位置</param>
        /// <param name="penColor">ペン色</param>
        private void CreateText(Drawing.IDrawingSurface drawingSurface, string @string, Point point, short penColor)
        {
            ValleLia.Primitives.Text name = new ValleLia.Primitives.Text();
            // Normal and Vector are the Z and X unit axes taken through the surface's reverse
            // transform matrix, so the text is laid out relative to the current view rather than
            // model axes.
            name.Normal = Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
            name.Vector = Math.Point.XVector * drawingSurface.TransformReverseMatrix;
            name.Point = point;
            name.TypeOfText = ValleLia.Primitives.Text.DrawingType.Valvavan;
            name.Decoration = ValleLia.Primitives.Text.DecorationType.None;
            name.PenColor = penColor;

            // Text is centred on the point at size 100 with Scaling off; the pen colour comes from
            // the caller, 150 for entity names and 40 for circled port numbers.
            ValleLia.Drawing.Text.Setting string1 = new ValleLia.Drawing.Text.Setting();
            string1.FamilyName = "ＭＳ ゴシック";
            string1.Fitting = ValleLia.Drawing.Text.Alignment.Center;
            string1.Scaling = false;
            string1.Size = 100;
            string1.String = @string;
            string1.Position = ValleLia.Drawing.Text.Alignment.Center;
            string1.Magnification = 1;
            name.Setting = string1;
            // Background and the HL_ flags are set the same way on every preview text, line and
            // arrow in this class.
            name.Background = true;
            name.HL_NoneHiddenLine = true;
            name.HL_NoneHideMesh = true;
            name.HL_NoneGapHideMesh = true;
            name.HL_NoneCrossLineMesh = true;
            name.HL_NoneHideMeshInEntity = true;
            name.HL_NoneCrossLineMeshInEntity = true;
            name.HL_NotHiddenInEntity = true;

            // The primitive is wrapped in a preview Text entity made through CreateEntity; the
            // returned entity is not stored anywhere.
            ValleLia.Entities.General.Text nameText = (ValleLia.Entities.General.Text)(base.CreateEntity(typeof(ValleLia.Entities.General.Text)));
            nameText.SetPrimitive(name);
        }

        /// <summary>
        /// 名称テキストを指定した位置に作成する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="string">名称</param>
        /// <param name="point">位置</param>
        private void CreateNameText(Drawing.IDrawingSurface drawingSurface, string @string, Point point)
        {
            // Entity names share CreateText and differ from port numbers only by pen colour 150.
            CreateText(drawingSurface, @string, point, 150);
        }

        /// <summary>
        /// テキストを指定した位置に作成する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="string">文字列</param>
        /// <param name="point">位置</param>
        private void CreatePortText(Drawing.IDrawingSurface drawingSurface, string @string, Point point)
        {
            // Port labels differ from CreateText: size 75, anchored at the bottom left, shifted 75
            // down in X and 150 in Y from the port, pushed further away until clear of earlier
            // labels, and joined back to the port by a leader line.
            ValleLia.Primitives.Text name = new ValleLia.Primitives.Text();
            name.Normal = Math.Point.ZVector * drawingSurface.TransformReverseMatrix;
            name.Vector = Math.Point.XVector * drawingSurface.TransformReverseMatrix;
            name.Point = point;
            name.TypeOfText = ValleLia.Primitives.Text.DrawingType.Valvavan;
            name.Decoration = ValleLia.Primitives.Text.DecorationType.None;

            ValleLia.Drawing.Text.Setting string1 = new ValleLia.Drawing.Text.Setting();
            string1.FamilyName = "ＭＳ ゴシック";
            string1.Fitting = ValleLia.Drawing.Text.Alignment.Center;
            string1.Scaling = false;

            string1.Size = 75;
            string1.String = @string;
            name.Point.X -= 75;
            name.Point.Y -= 150;


            string1.Position = ValleLia.Drawing.Text.Alignment.LeftBottom;
            string1.Magnification = 1;
            name.Setting = string1;
            name.Background = true;
            name.HL_NoneHiddenLine = true;
            name.HL_NoneHideMesh = true;
            name.HL_NoneGapHideMesh = true;
            name.HL_NoneCrossLineMesh = true;
            name.HL_NoneHideMeshInEntity = true;
            name.HL_NoneCrossLineMeshInEntity = true;
            name.HL_NotHiddenInEntity = true;

            //テキストが一部かぶらないこと
            if (this.portTextEntities != null)
            {
                // For each earlier label the gap between base points is measured along this
                // label's YVector; if it is below this label's box height plus 5 it counts as
                // overlapping. With a box height of 75, a gap of 60 is under 80 and forces a move,
                // while a gap of 150 passes.
                bool overlapped = true;
                while (overlapped)
                {
                    overlapped = false;
                    foreach (ValleLia.Entities.General.Text text in this.portTextEntities)
                    {
                        Point yvector = name.YVector;
                        Point basepoint = text.BasePoint;

                        Math.Point gap = (name.BasePoint - basepoint);

                        Box box = name.GetBoundingBox();

                        double d = System.Math.Abs(Point.Valvavan(gap, yvector));

                        if (d < box.Height + 5)
                        {
                            overlapped = true;
                            break;
                        }
                    }

                    if (overlapped)
                    {
                        // Each overlap moves the label 45 back along Vector and 90 back along
                        // YVector, and the scan restarts over all earlier labels; the loop ends
                        // only when none is within that distance.
                        name.Point = name.Point - name.Vector * 45 - name.YVector * 90;
                    }
                }
            }

            ValleLia.Entities.General.Text nameText = (ValleLia.Entities.General.Text)(base.CreateEntity(typeof(ValleLia.Entities.General.Text)));
            nameText.SetPrimitive(name);

            //ポイントへの線を表示する
            ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
            // The leader runs from the label's final position to the point the caller passed in,
            // and only its two end points are copied into the Line entity.
            line.Shape.S = name.Point;
            line.Shape.E = point;
            line.HL_NoneHiddenLine = true;
            line.HL_NoneHideMesh = true;
            line.HL_NoneGapHideMesh = true;
            line.HL_NoneCrossLineMesh = true;
            line.HL_NoneHideMeshInEntity = true;
            line.HL_NoneCrossLineMeshInEntity = true;
            line.HL_NotHiddenInEntity = true;

            ValleLia.Entities.General.Line lineEntityA = (ValleLia.Entities.General.Line)(base.CreateEntity(typeof(ValleLia.Entities.General.Line)));
            lineEntityA.StartPoint = line.Shape.S;//名称側
            lineEntityA.EndPoint = line.Shape.E;//ポート側
            // The label is recorded only after its final placement, so later labels in this
            // rebuild are tested against where it actually ended up.
            if (this.portTextEntities != null)
            {
                portTextEntities.Add(nameText);
            }
        }

        /// <summary>
        /// 矢印を作成する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="point">ポート</param>
        /// <param name="vector">矢印の向き</param>
        /// <param name="portNo">ポート番号</param>
        private void CreatePortArrow(Drawing.IDrawingSurface drawingSurface, Point point, Point vector, int portNo)
        {
            ValleLia.Primitives.LineArrowed arrow = new ValleLia.Primitives.LineArrowed();

            // The shaft runs from the port 120 units along vector, for a unit vector, and the
            // arrow head is on the start end, at the port.
            arrow.Shape.S = point;
            arrow.Shape.E = point + vector * 120;
            arrow.PenColor = 40;

            ValleLia.Drawing.EdgeMark.Size markSize = arrow.MarkSize;
            // Head width, diameter and length are 50, 25 and 60 times the surface's
            // TransformScale, while the shaft length of 120 is not scaled.
            markSize.Width = (float)(drawingSurface.TransformScale * 50);
            markSize.Diameter = (float)(drawingSurface.TransformScale * 25);
            markSize.Length = (float)(drawingSurface.TransformScale * 60);
            arrow.MarkSize = markSize;

            arrow.MarkTypeS = ValleLia.Drawing.EdgeMark.Type.Arrow;
            arrow.MarkTypeE = ValleLia.Drawing.EdgeMark.Type.None;
            arrow.HL_NoneHiddenLine = true;
            arrow.HL_NoneHideMesh = true;
            arrow.HL_NoneGapHideMesh = true;
            arrow.HL_NoneCrossLineMesh = true;
            arrow.HL_NoneHideMeshInEntity = true;
            arrow.HL_NoneCrossLineMeshInEntity = true;
            arrow.HL_NotHiddenInEntity = true;

            // The arrow is handed to the base class as a primitive instead of being wrapped in an
            // entity as the texts and lines are.
            base.CreateEntitiesPrimitiveBase(arrow);


            Point offset;
            // The circled number sits a further 75 along vector past the shaft end: for vector
            // (1,0,0) at port (0,0,0) the shaft ends at (120,0,0) and the number at (195,0,0).
            offset = vector * 75;
            Point textPoint;
            textPoint = arrow.Shape.E + offset;


            // portNo picks the character at index portNo - 1, so port 1 shows ① and port 4 shows
            // ④; callers here pass only port numbers 1 to 4.
            CreateText(drawingSurface, new String(numberTexts[portNo - 1], 1), textPoint, 40);
        }

        /// <summary>
        /// ルートラインを作成する
        /// </summary>
        /// <param name="drawingSurface">描画面</param>
        /// <param name="routePoints">配管の中心ルートリスト</param>
        private void CreateRouteLine(Drawing.IDrawingSurface drawingSurface, PointArray routePoints)
        {
            //接続ポートへのルータ線
            ValleLia.Primitives.Line routerLine;

            // Segment i joins point i to point i + 1, so three route points give two lines, each
            // drawn with pen colour 6.
            for (int i = 0; i < routePoints.Count - 1; i++)
            {
                routerLine = new ValleLia.Primitives.Line();
                routerLine.Shape.S = routePoints[i];
                routerLine.Shape.E = routePoints[i+1];
                routerLine.PenColor = 6;
                routerLine.HL_NoneHiddenLine = true;
                routerLine.HL_NoneHideMesh = true;
                routerLine.HL_NoneGapHideMesh = true;
                routerLine.HL_NoneCrossLineMesh = true;
                routerLine.HL_NoneHideMeshInEntity = true;
                routerLine.HL_NoneCrossLineMeshInEntity = true;
                routerLine.HL_NotHiddenInEntity = true;

                // The preview Line entity receives each segment's start and end points.
                ValleLia.Entities.General.Line routeEntity = (ValleLia.Entities.General.Line)(base.CreateEntity(typeof(ValleLia.Entities.General.Line)));
                routeEntity.StartPoint = routerLine.Shape.S;
                routeEntity.EndPoint = routerLine.Shape.E;
            }
        }

        /// <summary>
        /// CEQから値を取得する
        /// 図形からなければ部材を確認する
        /// </summary>
        /// <param name="psetName">プロパティセット</param>
        /// <param name="itemName">取得する項目名</param>
        /// <param name="entity">取得する図形</param>
        /// <param name="value">取得した値を返すための変数</param>
        /// <returns>値を取得できた場合にはtrueを返します</returns>
        private bool GetCEQValueAtEntity(String psetName, String itemName, ValleLia.Entities.Entity entity, ValleLia.Entities.IfcInformation ifcInformation, ref String value)
        {
            // Lookup order: the named item in the entity's IFC property set, taking index 0,
            // first; then, if that gives nothing and the entity is a FacilityEntity, a part
            // property keyed as the item name, a full-width space and the set name in full-width
            // brackets.
            ValleLia.Entities.Facility.FacilityEntity part = entity as ValleLia.Entities.Facility.FacilityEntity;

            //entityのifcからポートの座標を取得する
            value = null;
            // value is reset to null first, so a failed lookup never leaves an earlier value in
            // the caller's variable.
            if (ifcInformation != null)
            {
                value = ifcInformation.PropertySet.GetValue(psetName, itemName, 0);
            }

            //ifcがなければ部材から
            if (String.IsNullOrEmpty(value) && part != null)
            {
                value = part.GetPropertyValue(itemName + "　（" + psetName + "）");

            }

            //値が取得できなかったときは終了
            if (String.IsNullOrEmpty(value))
            {
                // Null and empty both count as not found, so an empty property is treated like a
                // missing one.
                return false;
            }

            return true;
        }

        /// <summary>
        /// CEQから座標値を取得する
        /// 図形からなければ部材を確認する
        /// </summary>
        /// <param name="psetName">プロパティセット</param>
        /// <param name="itemName">取得する項目名</param>
        /// <param name="entity">取得する図形</param>
        /// <param name="point">取得した座標値を返すための変数</param>
        /// <returns>座標値を取得できた場合にはtrueを返します</returns>
        private bool GetCEQPointAtEntity(String psetName, String itemName, ValleLia.Entities.Entity entity, ValleLia.Entities.IfcInformation ifcInformation, ref ValleLia.Math.Point point)
        {
            // Returns false without touching point when no text is found; otherwise returns
            // whatever Point.TryParse reports, so text that does not parse also gives false.
            String value = null;
            //値が取得できなかったときは終了
            if (!(GetCEQValueAtEntity(psetName, itemName, entity, ifcInformation, ref value)))
            {
                return false;
            }

            bool result = Point.TryParse(value, ref point);
            return result;
        }
        #endregion private メソッド
    }
}
