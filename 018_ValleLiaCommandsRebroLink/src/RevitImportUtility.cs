/*
 * Converts Revit data into this CAD's objects for import. It turns a Revit UniqueID into a GUID
 * string, turns Revit triangle meshes into polygon-mesh entities grouped by colour alpha, and maps
 * MEP system classifications and categories to purpose names and group keys. It also joins curves
 * into one closed outline. SetupUserParts is the largest path: it gathers 3D, mesh, 2D, annotation
 * and connector primitives into named Parts, and gets its meshes from CreatePolygonMesh, which
 * flattens CreatePolygonMeshes. The members are static and share only the two constants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ValleLia.Commands.RebroLink.RevitEnum;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;
using PolygonMesh = ValleLia.Primitives.PolygonMesh;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// Revit から Dotdwg へインポートする機能を提供するユーティリティクラスです。
    /// </summary>
    public partial class RevitImportUtility
    {
    #region Constants

        /// <summary>
        /// ポリゴンメッシュのエッジを判定する際の角度です。
        /// </summary>
        private const double polygonMeshEdgeAngle = 45;

        /// <summary>
        /// ポリゴンメッシュの頂点を同一とみなす精度です。
        /// </summary>
        private const float polygonVertexEpsilon = 0.01f;

    #endregion

    #region 静的メソッド

        /// <summary>
        /// Revit の UniqueID を GUID に変換します。
        /// </summary>
        /// <param name="uniqueid">UniqueID</param>
        /// <param name="guid">GUID</param>
        /// <returns>変換に成功した場合は true</returns>
        public static bool UniqueidToGuid(string uniqueid, ref string guid)
        {
            // Null or empty input returns false and leaves guid unchanged.
            if (string.IsNullOrEmpty(uniqueid)) {
                return false;
            }

            // The input must be 36 characters of GUID text, one separator character and a hex
            // suffix. A shorter string or non-GUID or non-hex text makes Guid, Substring or
            // int.Parse throw, so the method does not return false in that case.
            Guid _guidA = new Guid(uniqueid.Substring(0, 36));

            // Everything after index 36 is read as hex. Values above 7FFFFFFF become negative
            // ints, and "x8" later prints them back as the same eight hex digits.
            int _andValue = int.Parse(uniqueid.Substring(37), NumberStyles.AllowHexSpecifier);

            // Takes the last eight hex digits of the GUID part (indices 28 to 35) and XORs them
            // with the suffix. For example, a GUID ending "0000001a" with suffix "00000f03" gives
            // 0x00000f19.
            int _xorValue = int.Parse(uniqueid.Substring(28, 8), NumberStyles.AllowHexSpecifier) ^ _andValue;

            string _s = "x8";

            // Rebuilds the GUID from the first 28 characters plus the XOR result as eight
            // lowercase hex digits. In the example above, the GUID now ends "00000f19".
            Guid _guidB = new Guid(uniqueid.Substring(0, 28) + _xorValue.ToString(_s));

            // The guid string and the return value both come from StringConvert.UuidToGuid on the
            // rebuilt GUID.
            return StringConvert.UuidToGuid(_guidB, ref guid);
        }

        /// <summary>
        /// RevitGeometries のポリゴンメッシュ（RevitPolygonMesh）からポリゴンメッシュを作成します。
        /// </summary>
        /// <param name="geometries">RevitGeometries</param>
        /// <param name="isEachByMatrialColor">マテリアルの色ごとにポリゴンを分ける場合は true</param>
        /// <param name="defaultMatrialColor">デフォルトのマテリアルの色</param>
        /// <returns>ポリゴンメッシュのリスト</returns>
        public static List<PolygonMesh> CreatePolygonMesh(RevitGeometries geometries, bool isEachByMatrialColor, uint defaultMatrialColor)
        {
            List<PolygonMesh> _polygonMeshList = new List<PolygonMesh>();

            // Uses only the values, so the alpha keys that CreatePolygonMeshes grouped by are
            // dropped, and the caller gets one flat list of mesh entities.
            Dictionary<int, List<PolygonMesh>>.ValueCollection _valueCollection =
                CreatePolygonMeshes(geometries, isEachByMatrialColor, defaultMatrialColor).Values;

            foreach (List<PolygonMesh> _polygonMeshes in _valueCollection) {
                _polygonMeshList.AddRange(_polygonMeshes);
            }

            return _polygonMeshList;
        }

        /// <summary>
        /// 3角形メッシュからポリゴンを作成します。
        /// </summary>
        /// <param name="geometries">RevitGeometries</param>
        /// <param name="isEachByMatrialColor">マテリアルの色ごとにポリゴンを分ける場合は true</param>
        /// <param name="defaultMatrialColor">デフォルトのマテリアルの色</param>
        /// <returns>色の不透明度をキーに分けたポリゴンのディクショナリ</returns>
        private static Dictionary<int, List<PolygonMesh>> CreatePolygonMeshes(RevitGeometries geometries, bool isEachByMatrialColor, uint defaultMatrialColor)
        {
            // All four edges of every added face start with these flags. The final pass then runs
            // CheckFaceEdge and SetEdgeFlag on each finished shape.
            ValleLia.Math.Mesh.FaceEdgeFlags _edgeFlag = ValleLia.Math.Mesh.FaceEdgeFlags.Invisible | ValleLia.Math.Mesh.FaceEdgeFlags.Outside;

            List<PolygonMesh> _polygonMeshList = null;
            // _polygonMesh is the entity being filled and _mathPolygonMesh is its shape. They are
            // set and cleared together, and every path that drops them first writes the shape back
            // with SetShape.
            PolygonMesh _polygonMesh = null;
            ValleLia.Math.PolygonMesh _mathPolygonMesh = null;
            Dictionary<uint, List<PolygonMesh>> _polygonMeshDic = null;

            List<PolygonMesh> _colorPolygonMeshList = null;

            // The result is keyed by colour alpha and gathers meshes from all geometries.
            Dictionary<int,List<PolygonMesh>> _polygonMeshListListDic = new Dictionary<int, List<PolygonMesh>>();

            List<PolygonMesh> _polygonMeshs = null;

            uint _newMaterialColor;

            foreach (RevitGeometry _geometry in geometries) {

                // A geometry with no visibility object counts as visible. It is skipped only when
                // its visibility says it is not shown at Fine detail.
                if (null != _geometry.GetVisibility() &&
                    !_geometry.GetVisibility().IsShownInFine) {
                    continue;
                }

                // Geometries that are not RevitPolygonMesh are ignored.
                RevitPolygonMesh _polygonMeshB = _geometry as RevitPolygonMesh;
                if (null == _polygonMeshB) {
                    continue;
                }

                //各マテリアル色
                _polygonMeshDic = new Dictionary<uint, List<PolygonMesh>>();

                // Each geometry starts with a fresh colour dictionary and no open entity, so faces
                // from different geometries never share an entity. The previous geometry's open
                // entity was written back at the end of its own pass.
                _polygonMesh = null;
                _mathPolygonMesh = null;

                //３角ポリゴン
                foreach (RevitPolygonMesh.Mesh _meshB in _polygonMeshB.Meshes) {

                    // With colour splitting, a change of material colour closes the current
                    // entity. It then reopens the last entity already made for the new colour, if
                    // any. Example: meshes coloured red, blue, red put the second red mesh back
                    // into the red entity, subject to the face limits below.
                    if (isEachByMatrialColor && null != _polygonMesh && _polygonMesh.CGColor != _meshB.MaterialColor) {
                        _polygonMesh.SetShape(_mathPolygonMesh);
                        _polygonMesh = null;
                        _mathPolygonMesh = null;
                        _polygonMeshList = null;

                        if (_polygonMeshDic.TryGetValue(_meshB.MaterialColor, out _polygonMeshList)) {
                            int _index = _polygonMeshList.Count - 1;
                            _polygonMesh = _polygonMeshList[_index];
                            _mathPolygonMesh = _polygonMesh.GetShape();
                        }
                    }

                    // Maps a Revit vertex index to a vertex of the current shape. It is new for
                    // each Revit mesh because indices belong to that mesh, and it is cleared when
                    // a new entity starts because its vertices belong to the old shape.
                    Dictionary<int, ValleLia.Math.PolygonMesh.Vertex> _verticesTable = new Dictionary<int, ValleLia.Math.PolygonMesh.Vertex>();

                    //ラップアップ
                    if (null != _polygonMesh) {
                        // Closes the entity early if this whole mesh would push it past 1000
                        // faces. Example: 900 existing faces plus 150 new ones gives 1050, so the
                        // mesh starts a new entity.
                        if (_meshB.Faces.Count + _mathPolygonMesh.FaceCount > 1000) {
                            _polygonMesh.SetShape(_mathPolygonMesh);
                            _polygonMesh = null;
                            _mathPolygonMesh = null;
                        }
                    }

                    foreach (RevitPolygonMesh.Mesh.Face _faceA in _meshB.Faces) {

                        // A new entity is made lazily on the first face that needs one, so a mesh
                        // with no faces creates nothing.
                        if (null == _polygonMesh) {
                            _colorPolygonMeshList = null;

                            _polygonMesh = new PolygonMesh();
                            _mathPolygonMesh = _polygonMesh.GetShape();
                            _polygonMesh.HL_NoneCrossLineMeshInEntity = true;//三角ポリゴンを含むエンティティは交点は無効

                            // With splitting, the key is the material colour, and colour 0 goes
                            // under key 0. CGColor is set only for a nonzero colour that differs
                            // from defaultMatrialColor. Without splitting, every entity goes under
                            // key 0.
                            if (isEachByMatrialColor) {
                                _newMaterialColor = _meshB.MaterialColor;
                                if (0 != _newMaterialColor) {
                                    if (defaultMatrialColor != _newMaterialColor) {
                                        _polygonMesh.CGColor = _newMaterialColor;
                                    }

                                    if (!_polygonMeshDic.TryGetValue(_meshB.MaterialColor, out _colorPolygonMeshList)) {
                                        _colorPolygonMeshList = new List<PolygonMesh>();
                                        _polygonMeshDic[_meshB.MaterialColor] = _colorPolygonMeshList;
                                    }
                                }
                                else {
                                    if (!_polygonMeshDic.TryGetValue(0, out _colorPolygonMeshList)) {
                                        _colorPolygonMeshList = new List<PolygonMesh>();
                                        _polygonMeshDic[0] = _colorPolygonMeshList;
                                    }
                                }
                            }
                            else if (!_polygonMeshDic.TryGetValue(0, out _colorPolygonMeshList)) {
                                _colorPolygonMeshList = new List<PolygonMesh>();
                                _polygonMeshDic[0] = _colorPolygonMeshList;
                            }

                            // The entity is listed before it is filled, and its shape is written
                            // back when it is closed.
                            _colorPolygonMeshList.Add(_polygonMesh);

                            _verticesTable.Clear();
                        }

                        // Each Revit corner is added to the shape once, and later faces reuse the
                        // stored vertex. The triangle is then added as a four-corner face whose
                        // fourth corner repeats the first.
                        if (!_verticesTable.ContainsKey(_faceA.GetIndex(0))) {
                            ValleLia.Math.PointF _point3 = (ValleLia.Math.PointF)_meshB.Vertexs[_faceA.GetIndex(0)];
                            _verticesTable[_faceA.GetIndex(0)] = _mathPolygonMesh.AddVertex(_point3, polygonVertexEpsilon, true);
                        }

                        if (!_verticesTable.ContainsKey(_faceA.GetIndex(1))) {
                            ValleLia.Math.PointF _point2 = (ValleLia.Math.PointF)_meshB.Vertexs[_faceA.GetIndex(1)];
                            _verticesTable[_faceA.GetIndex(1)] = _mathPolygonMesh.AddVertex(_point2, polygonVertexEpsilon, true);
                        }

                        if (!_verticesTable.ContainsKey(_faceA.GetIndex(2))) {
                            ValleLia.Math.PointF _point1 = (ValleLia.Math.PointF)_meshB.Vertexs[_faceA.GetIndex(2)];
                            _verticesTable[_faceA.GetIndex(2)] = _mathPolygonMesh.AddVertex(_point1, polygonVertexEpsilon, true);
                        }

                        //ポリゴンの追加
                        _mathPolygonMesh.AddFace(
                            _verticesTable[_faceA.GetIndex(0)],
                            _verticesTable[_faceA.GetIndex(1)],
                            _verticesTable[_faceA.GetIndex(2)],
                            _verticesTable[_faceA.GetIndex(0)],
                            _edgeFlag, _edgeFlag, _edgeFlag, _edgeFlag);

                        // A hard cap that can split one Revit mesh. Example: 5000 faces into an
                        // empty entity give entities of 2000, 2000 and 1000 faces.
                        if (_mathPolygonMesh.FaceCount >= 2000) {
                            _polygonMesh.SetShape(_mathPolygonMesh);
                            _polygonMesh = null;
                            _mathPolygonMesh = null;
                        }
                    }
                }

                // Writes back the entity still open after the last mesh of this geometry.
                if (null != _polygonMesh) {
                    _polygonMesh.SetShape(_mathPolygonMesh);
                }

                //_polygonMeshDic = 各マテリアルの色をポリゴンリストにしたもの
                foreach (int _colorB in _polygonMeshDic.Keys) {
                    // The foreach casts each uint key to int, and FromArgb takes alpha from the
                    // top byte. Example: key 0x80FF0000 gives alpha 128.
                    System.Drawing.Color _colorA = System.Drawing.Color.FromArgb(_colorB);
                    int _colorC = _colorA.A;
                    int _colorD;
                    // Alpha 0 is treated as 255. So key 0, used for meshes with no colour or with
                    // no splitting, is grouped under 255.
                    if (0 != _colorC) {
                        _colorD = _colorC;
                    }
                    else {
                        _colorD = 255;
                    }
                    _colorC = _colorD;

                    _polygonMeshs = null;
                    // A list for an alpha is created once and then shared by all later geometries
                    // with that alpha.
                    if (!_polygonMeshListListDic.TryGetValue(_colorC, out _polygonMeshs)) {
                        _polygonMeshs = new List<PolygonMesh>();
                        _polygonMeshListListDic[_colorC] = _polygonMeshs;
                    }

                    // The int is cast back to uint to index the dictionary. Each entity's shape
                    // gets CheckFaceEdge and then SetEdgeFlag with the 45-degree angle, and is
                    // then written back.
                    foreach (PolygonMesh _item in _polygonMeshDic[(uint)_colorB]) {
                        ValleLia.Math.PolygonMesh _prim = _item.GetShape();
                        _prim.CheckFaceEdge();
                        _prim.SetEdgeFlag(polygonMeshEdgeAngle);
                        _item.SetShape(_prim);
                        _polygonMeshs.Add(_item);
                    }
                }
            }

            return _polygonMeshListListDic;
        }

        /// <summary>
        /// MEP経路の種別と系統区分からDotCADの配管の用途を取得します。
        /// </summary>
        /// <param name="routeKind">MEP経路の種別</param>
        /// <param name="systemClassification">系統区分</param>
        /// <returns>用途</returns>
        public static string GetPurposeTypeByMEPSystemClassification(RevitMEPRouteKinds routeKind, RevitMEPSystemClassification systemClassification)
        {
            // Any classification not listed below returns an empty string. Undefined, Storm and
            // Recirculation also return an empty string explicitly.
            switch (systemClassification) {
            case RevitMEPSystemClassification.Undefined:
                return "";
            case RevitMEPSystemClassification.SupplyAir:
                return "給気";
            case RevitMEPSystemClassification.ReturnAir:
                return "還気";
            case RevitMEPSystemClassification.ExhaustAir:
                return "排気";
            case RevitMEPSystemClassification.OtherAir:
                return "未設定のダクト";
            case RevitMEPSystemClassification.OtherElectrical:
            case RevitMEPSystemClassification.PowerCircuit:
                return "電気";
            case RevitMEPSystemClassification.HydronicSupply:
                return "冷温水(往)";
            case RevitMEPSystemClassification.HydronicReturn:
                return "冷温水(還)";
            case RevitMEPSystemClassification.PowerBalanced:
            case RevitMEPSystemClassification.PowerUnBalanced:
            case RevitMEPSystemClassification.Telephone:
            case RevitMEPSystemClassification.FireAlarm:
            case RevitMEPSystemClassification.NurseCall:
            case RevitMEPSystemClassification.Controls:
                return "電気";
            case RevitMEPSystemClassification.Condensate:
                return "ドレン(空調)";
            case RevitMEPSystemClassification.Sanitary:
                return "雑排水";
            case RevitMEPSystemClassification.Vent:
                return "通気";
            case RevitMEPSystemClassification.Storm:
                return "";
            case RevitMEPSystemClassification.DomesticHotWater:
                return "給湯(往)";
            case RevitMEPSystemClassification.DomesticColdWater:
                return "給水";
            case RevitMEPSystemClassification.Recirculation:
                return "";
            case RevitMEPSystemClassification.OtherPipe:
                return "未設定の配管";
            case RevitMEPSystemClassification.FireProtectWet:
            case RevitMEPSystemClassification.FireProtectDry:
            case RevitMEPSystemClassification.FireProtectPreaction:
            case RevitMEPSystemClassification.FireProtectWetAlt:
                return "その他の配管(消火・往)";
            case RevitMEPSystemClassification.FireProtectOther:
                return "電気";
            // These two classifications carry no purpose, so the route kind decides. Any other
            // route kind gives an empty string.
            case RevitMEPSystemClassification.Global:
            case RevitMEPSystemClassification.NotDefined:
                switch (routeKind) {
                case RevitMEPRouteKinds.Pipe:
                    return "未設定の配管";
                case RevitMEPRouteKinds.Duct:
                    return "未設定のダクト";
                case RevitMEPRouteKinds.Cable:
                    return "電気";
                }
                return "";
            case RevitMEPSystemClassification.Security:
            case RevitMEPSystemClassification.Communication:
            case RevitMEPSystemClassification.Data:
                return "電気";
            default:
                return "";
            }
        }

        /// <summary>
        /// Revit のカテゴリからグループ化Keyを取得します。
        /// </summary>
        /// <param name="builtInCategory">カテゴリ</param>
        /// <returns>グループ化Key</returns>
        public static string GetAggregateGroupKeyByCategory(BuiltInCategory builtInCategory)
        {
            // Example: OST_FireAlarmDevices gives "ElectricalAppliances", and any category not
            // listed gives "Etc".
            switch (builtInCategory) {
            case BuiltInCategory.OST_LightingFixtures://照明器具
                return "Luminaire";
            case BuiltInCategory.OST_LightingDevices://スイッチ
                return "Switch";
            case BuiltInCategory.OST_ElectricalEquipment:
            case BuiltInCategory.OST_ElectricalFixtures:
            case BuiltInCategory.OST_FireAlarmDevices:
            case BuiltInCategory.OST_DataDevices:
            case BuiltInCategory.OST_CommunicationDevices:
            case BuiltInCategory.OST_SecurityDevices:
            case BuiltInCategory.OST_NurseCallDevices:
            case BuiltInCategory.OST_TelephoneDevices:
                return "ElectricalAppliances";
            default:
                return "Etc";
            }
        }

        /// <summary>
        /// Creates the PartsItem to use in the PARTS.
        /// </summary>
        /// <param name="partsItem">PartsItem</param>
        /// <param name="geometries">The geometries.</param>
        /// <param name="annotationGeometries">The annotation-geometries.</param>
        /// <param name="dwgAnnotationPrimitiveList">The dwg-annotation-primitive-list.</param>
        /// <param name="connectors">The connectors.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>True : Success, False : Failuer.</returns>
        public static bool SetupUserParts(
            PartsItem partsItem,
            RevitGeometries geometries,
            RevitGeometries annotationGeometries,
            PrimitiveList dwgAnnotationPrimitiveList,
            RevitConnectors connectors,
            RevitParameters parameters)
        {
            // A running counter used to build part keys such as "Prim(3)". It only increases, so
            // Dictionary.Add never sees a repeated key.
            int _entityIndex;

            // The OR of every part's view mask, later stored as the "ViewType" property.
            Part.ViewMaskFlags _viewType = 0;

            #region Create the Parts

            // Create parts
            _entityIndex = 0;
            Dictionary<string, Part> _parts = new Dictionary<string, Part>();

            //3次元ポリゴンメッシュ
            PrimitiveList _prims = CreateExtrusionPrimitiveList(geometries, true, 0);
            // Extrusion primitives become 3D-model parts.
            foreach (Primitive _prim in _prims) {

                Part _part = new Part();
                _part.Primitive = _prim;
                _part.ViewMask = Part.ViewMaskFlags.D3M;

                _parts.Add("Prim(" + _entityIndex + ")", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            List<PolygonMesh> _polygonMeshs;
            // Meshes are split by material colour with default 0, so any nonzero material colour
            // is set on its entity.
            _polygonMeshs = CreatePolygonMesh(geometries, true, 0);
            foreach (PolygonMesh _polygonMesh in _polygonMeshs) {

                Part _part = new Part();
                _part.Primitive = _polygonMesh;
                _part.ViewMask = Part.ViewMaskFlags.D3M;

                _parts.Add("Prim(" + _entityIndex + ")", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            //2次元
            foreach (Primitive _prim in SetupUserParts_Get2DPrimitiveList(geometries, null)) {

                // 2D primitives from the plain geometry, got with a null second argument, are also
                // tagged as 3D-model parts.
                Part _part = new Part();
                _part.Primitive = _prim;
                _part.ViewMask = Part.ViewMaskFlags.D3M;

                _parts.Add("Prim(" + _entityIndex + ")", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            //ValvavanCAD独自
            // 記号の線を作成
            PrimitiveList _prims2DMark = new PrimitiveList();
            // A second call on the same geometry. The list passed in, _prims2DMark, is later
            // turned into symbol-line parts.
            PrimitiveList _prims_2d = SetupUserParts_Get2DPrimitiveList(geometries, _prims2DMark);

            //ValvavanCAD独自
            // DWG文字列情報
            PrimitiveList _annotationPrims = new PrimitiveList();
            // Annotation geometry gives two lists: the returned one and _annotationPrims.
            PrimitiveList _annotationPrims2D = SetupUserParts_Get2DPrimitiveList(annotationGeometries, _annotationPrims);

            // Only Text items from the DWG list are taken, and as clones, so the later in-place
            // scaling does not touch the caller's list.
            foreach (Primitive _item in dwgAnnotationPrimitiveList) {
                if (_item is Text) {
                    _annotationPrims2D.Add(((Text)_item).Clone());
                }
            }

            // ３次元部品が無いか、記号文字列とだけの場合のみ
            if (0 == _prims.Count && 0 == _polygonMeshs.Count) {

                //ＤＷＧからの文字記号
                foreach (Primitive _prim in _annotationPrims2D) {
                    // Used only when there is no extrusion or mesh. The clones are scaled by 100
                    // for the 3D-model view, so the originals used later for the 2D symbol view
                    // keep their own scale.
                    Primitive _primItem = _prim.Clone();
                    Part _part = new Part();
                    _primItem.Scale(100.0);

                    _part.Primitive = _primItem;
                    _part.ViewMask = Part.ViewMaskFlags.D3M;

                    _parts.Add("Prim(" + _entityIndex + ")", _part);
                    _viewType |= _part.ViewMask;

                    ++_entityIndex;
                }

                //Revitから照明
                foreach (Primitive _prim in _prims_2d) {
                    // Cloned because the originals may be scaled in place by 1/100 further down
                    // for the 2D view.
                    Primitive _primItem = _prim.Clone();
                    Part _part = new Part();
                    _part.Primitive = _primItem;
                    _part.ViewMask = Part.ViewMaskFlags.D3M;

                    _parts.Add("Prim(" + _entityIndex + ")", _part);
                    _viewType |= _part.ViewMask;

                    ++_entityIndex;
                }
            }

            //ValvavanCAD独自
            // ＤＷＧからの記号、また文字記号の有無
            int _checkDWG;
            // _checkDWG is 1 when any DWG or annotation 2D primitive exists. It decides the
            // scaling below and the folder properties.
            if (1 > _annotationPrims2D.Count) {
                _checkDWG = 0;//ＤＷＧからの記号無し
            }
            else {
                _checkDWG = 1;//記号化済み注釈、記号線もＤＷＧ記号として認める
            }

            bool _checkRegisterDWG = (0 != _checkDWG);
            PrimitiveList _enableattributerList = new PrimitiveList();
            foreach (Primitive _prim in _annotationPrims2D) {

                Primitive _primItem = _prim;

                Part _part = new Part();

                // Primitives here are used without cloning, so any scaling changes the list's own
                // objects.
                if (!_checkRegisterDWG) {
                    //ＤＷＧからの記号
                    _primItem.Scale(100.0);
                }

                _part.Primitive = _primItem;
                _part.ViewMask = Part.ViewMaskFlags.D2M | Part.ViewMaskFlags.PROPERTIES | Part.ViewMaskFlags.SYMBOL;

                _parts.Add("Prim(" + _entityIndex + ")", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            // Annotation symbol primitives get a key with the "(ElectricSymbolHideArea)" suffix.
            foreach (Primitive _prim in _annotationPrims) {

                Primitive _primItem = _prim;
                Part _part = new Part();
                //ＤＷＧからの記号が無い
                if (!_checkRegisterDWG) {
                    _primItem.Scale(100.0);
                }

                _part.Primitive = _primItem;
                _part.ViewMask = Part.ViewMaskFlags.D2M | Part.ViewMaskFlags.PROPERTIES | Part.ViewMaskFlags.SYMBOL;

                _parts.Add("Prim(" + _entityIndex + ")(ElectricSymbolHideArea)", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            // With DWG symbols present, Revit-derived 2D symbols are shrunk by 100 to match the
            // annotation scale. Example: a line of length 500 becomes 5. Without DWG symbols they
            // keep their size, and annotation primitives are scaled up by 100 instead.
            foreach (Primitive _prim in _prims_2d) {
                Primitive _primItem = _prim;

                Part _part = new Part();

                //ＤＷＧからの記号が有る
                if (_checkRegisterDWG) {
                    //Revitから記号
                    _primItem.Scale(1.0 / 100.0);
                }

                _part.Primitive = _primItem;
                _part.ViewMask = Part.ViewMaskFlags.D2M | Part.ViewMaskFlags.PROPERTIES | Part.ViewMaskFlags.SYMBOL;

                _parts.Add("Prim(" + _entityIndex + ")", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            // Symbol lines follow the same 1/100 rule and the same hide-area key suffix as the
            // annotation symbols.
            foreach (Primitive _prim in _prims2DMark) {
                Primitive _primItem = _prim;

                Part _part = new Part();

                if (_checkRegisterDWG) {
                    //Revit記号
                    _primItem.Scale(1.0 / 100.0);
                }
                _part.Primitive = _primItem;
                _part.ViewMask = Part.ViewMaskFlags.D2M | Part.ViewMaskFlags.PROPERTIES | Part.ViewMaskFlags.SYMBOL;

                _parts.Add("Prim(" + _entityIndex + ")(ElectricSymbolHideArea)", _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            // Electric connector port primitives become symbol parts, scaled the same way as the
            // other Revit-derived 2D primitives.
            _enableattributerList.AddRange(SetupUserParts_GetElectricWirePortPrimitiveList(connectors));
            foreach (Primitive _prim in _enableattributerList) {

                Part _part = new Part();
                //ＤＷＧからの記号が有る
                if (_checkRegisterDWG) {
                    //Revitから記号
                    _prim.Scale(1.0 / 100.0);
                }
                _part.Primitive = _prim;
                _part.ViewMask = Part.ViewMaskFlags.D2M | Part.ViewMaskFlags.PROPERTIES | Part.ViewMaskFlags.SYMBOL;

                // The index appears twice in the key. Example:
                // "Prim(7)_7(DesignSymbolConnectingPortElectric)".
                _parts.Add(
                    "Prim(" + _entityIndex + ")_" + _entityIndex + "(DesignSymbolConnectingPortElectric)",
                    _part);
                _viewType |= _part.ViewMask;

                ++_entityIndex;
            }

            // Return if there are no parts.
            if (0 == _prims.Count &&
                0 == _polygonMeshs.Count &&
                0 == _prims_2d.Count &&
                0 == _annotationPrims2D.Count &&
                0 == _enableattributerList.Count) {
                // Returns false only when these five lists are all empty, and partsItem has not
                // been changed at that point.
                return false;
            }

            #endregion

            #region PartsProperty

            // Parameters whose key matches a system property key are not written in this first
            // pass.
            StringCollection _systemPropertyKeys = partsItem.GetSystemPropertyKeys();
            foreach (RevitParameter _param in parameters) {

                PartsData _propertyData = new PartsData();
                // The key is the name followed by the group in brackets with no space, for example
                // "Width(Dimensions)".
                _propertyData.Key = _param.Name + "(" + _param.Group + ")";
                _propertyData.Value = _param.Value;
                _propertyData.Unit = "";
                _propertyData.Type = PartsDataTypes.String;

                if (!_systemPropertyKeys.Contains(_propertyData.Key)) {
                    partsItem.PropertyDatasReferrer.SetData(_propertyData);
                }
            }

            // Add custom property data.
            partsItem.PropertyDatasReferrer.SetData("IsAggregate", (true).ToString(), "", PartsDataTypes.Bool);
            partsItem.PropertyDatasReferrer.SetData("名称", partsItem.ItemName, "", PartsDataTypes.String);
            // Stores the combined flags' name as text, typed as Bool.
            partsItem.PropertyDatasReferrer.SetData("ViewType", ((Part.ViewMaskFlags)_viewType).ToString(), "", PartsDataTypes.Bool);
            if (0 != _checkDWG) {
                // Set on the parent folder, not the item, and only when DWG or annotation symbols
                // exist.
                partsItem.ParentFolder.PropertyDatasReferrer.SetData("記号登録済み", "TRUE", "", PartsDataTypes.Bool);
                partsItem.ParentFolder.PropertyDatasReferrer.SetData("記号縮尺", "用紙", "", PartsDataTypes.Bool);
            }


            #endregion

            #region Setup parts and chained items

            // Set the parts to the parts-item.
            partsItem.Parts = _parts;

            // Setup the chained items.
            partsItem.ChainedItems.AddRange(SetupUserParts_GetPartsChainedItems(connectors));

            // Create a custom property.
            foreach (RevitParameter _param in parameters) {
                // Writes every parameter again under a key with a space before the bracket, with
                // no system-key filter.
                partsItem.PropertyDatasReferrer.SetData(_param.Name + " (" + _param.Group + ")", _param.Value, "", PartsDataTypes.String);
            }

            #endregion

            // Parts, properties and chained items are all set when true is returned.
            return true;
        }

        /// <summary>
        /// 曲線リストから多角形の頂点座標リストを作成します。
        /// </summary>
        /// <param name="curveList">曲線リスト</param>
        /// <param name="remainCurveList">繋げることができなかったRevitCurveを収めたリスト</param>
        /// <returns>多角形の頂点座標リスト</returns>
        private static PointArray CreatePointArrayByCurves(List<RevitCurve> curveList, ref List<RevitCurve> remainCurveList)
        {
            PointArray returnPointArray = new PointArray();
            // Works on a copy, so the caller's curveList is not changed.
            List<RevitCurve> _targetRevitCurveList = new List<RevitCurve>();
            _targetRevitCurveList.AddRange(curveList);

            bool _isFound;

            // Each pass appends one curve that touches the current end point. The loop stops when
            // no curve matches or none are left.
            do {

                _isFound = false;
                bool _isEquaSe = false;
                int _index = 0;

                //対象[Index] から２個目の辺はどれか。(0,1),(1,2),(2,3),(3,1) の組み合わせだから、
                //片方だけがあてはまるはず。
                for (; _index < _targetRevitCurveList.Count; _index++) {
                    RevitCurve _revitCurve = _targetRevitCurveList[_index];  //対象

                    // The first pass always takes the curve at index 0 as the starting piece.
                    if (0 == returnPointArray.Count) {
                        _isEquaSe = false;
                        _isFound = true;
                        break;
                    }

                    Point _lastPoint = returnPointArray[returnPointArray.Count - 1];  //対象
                    Point _sP = _revitCurve.PointS;
                    bool _isNearS = _lastPoint.IsNear(_sP);

                    Point _ePE = _revitCurve.PointE;
                    // If both ends are near the last point, _isEquaSe is true and the curve is
                    // reversed.
                    _isEquaSe = _lastPoint.IsNear(_ePE);

                    if (_isNearS || _isEquaSe) {
                        _isFound = true;
                        break;
                    }
                }

                if (_isFound) {
                    //逆周りかどうか
                    RevitCurve _revitCurveItem = _targetRevitCurveList[_index];

                    PointArray _revitPointArray = _revitCurveItem.Tessellate();
                    // A curve joined at its end point is reversed, so its points run from that end
                    // back to its start and the chain keeps one direction.
                    if (_isEquaSe) {
                        _revitPointArray.Reverse();
                    }
                    returnPointArray.Add(_revitPointArray);
                    _targetRevitCurveList.RemoveAt(_index);
                }
            } while (0 != _targetRevitCurveList.Count && _isFound);

            // Always replaced with the curves that could not be joined, including when the method
            // returns an empty array.
            remainCurveList = new List<RevitCurve>();
            remainCurveList.AddRange(_targetRevitCurveList);

            // An empty input list gives an empty array.
            if (0 == returnPointArray.Count) {
                return returnPointArray;
            }

            //開始と終わりが近い場合
            Point _lastPointItem = returnPointArray[returnPointArray.Count - 1];
            Point _sPoint = returnPointArray[0];
            // An outline whose first and last points are not near each other is not closed, so an
            // empty array is returned.
            if (!_sPoint.IsNear(_lastPointItem)) {
                return new PointArray();
            }

            //面がある。折れ線で、平行なもの
            returnPointArray.RemoveOnLinePoint(true);

            //逆周りは、CADの面処理上、天井で反転
            if (returnPointArray.IsClockwiseXY()) {
                // Clockwise results are reversed, so a returned outline always runs
                // counterclockwise in XY.
                returnPointArray.Reverse();
            }

            return returnPointArray;
        }

    #endregion

    }
}
