/*
 * Applies support selection table results to a support and reads values back from that table. A
 * changed parameter either triggers a material reselection or is solved from an additive
 * expression over other parameters. Tables come from Application.SupportSelectionTable, keyed by
 * the support's table name, and most lookups first build their inputs with
 * GetSupportSelectionParameters from the sleeve list per route. Neighbor collection walks the
 * linked route entities from the support point along the support's X axis, one direction per call,
 * and the weight variant keeps whichever direction yields the larger weight. Most methods end with
 * GC.KeepAlive(this), which keeps this instance reachable up to that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    /// <summary>部材</summary>
    public partial class Support :
        SteelParts,
        IModifyOnAxis,
        IModifyOnPlane,
        IModifyRectangleEdge,
        IMeasure,
        ISupport
    {
        /// <summary>選定表に設定されているパラメータになる場合に変更する。</summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        public void SetSupportSelectionParameter(string key, string value)
        {
            // Keys with an Insert_ or Anchor_ prefix take neither the material branch nor the
            // expression branch below.
            if (key.StartsWith("Insert_") || key.StartsWith("Anchor_"))
            {
                IEnumerable linkedInsertEntities = this.GetLinkedInsertEntities();

                foreach (DbEntity entity in linkedInsertEntities)
                {
                    ;
                }
            }
            else if (key.EndsWith(":Type"))
            {
                //材料の種類の変更要求
                string materialKey = key;
                // Cuts the key at its first colon, so "Material_a:Type" becomes "Material_a"; a
                // key ending in ":Type" always contains a colon, so the cut always happens.
                int separatorIndex = key.IndexOf(':');
                if (0 <= separatorIndex)
                {
                    materialKey = key.Substring(0, separatorIndex);
                }

                PartsID changedParts = null;
                // The part is replaced only when the lookup succeeds and also yields a part. A
                // successful lookup with a null part leaves the current part in place, and a
                // failed lookup is ignored here without the failure record that Reselection keeps.
                if (this.GetReselectionMaterialPartsID(materialKey, value, out changedParts))
                {
                    if (changedParts != null)
                    {
                        //別の部材で固定する
                        this.ReselectionParts(changedParts);
                    }
                }
            }
            else
            {
                //支持に対する算定結果を加算する
                const string APPENDOTHERBEGIN = "選定表[";
                const string APPENDOTHEREND = "]";
                // The expression is read from the property named 选定表[key], so key "W" reads the
                // property 选定表[W].
                string apepndOtherExpression = APPENDOTHERBEGIN + key + APPENDOTHEREND;
                string expression = this.GetPropertyValue(apepndOtherExpression);
                {
                    string calculateExpression = "";
                    string parameterKey = "";
                    string parameterValue = "";
                    string target = "";
                    int index = 0;
                    if (!string.IsNullOrEmpty(expression))
                    {
                        // Parses the expression as terms separated by + and -. The first term
                        // names the target parameter, and each later term is replaced by its
                        // current value with its sign inverted. For "A + B - C" with B = 10 and C
                        // = 4, the built string is "-10+4" and A becomes value - 10 + 4, which
                        // makes A + B - C equal value.
                        for (index = 0; index < expression.Length; index++)
                        {
                            char c = expression[index];
                            switch (c)
                            {
                                case '+':
                                case '-':
                                    parameterKey = parameterKey.Trim();
                                    if (string.IsNullOrEmpty(target))
                                    {
                                        target = parameterKey;
                                    }
                                    else
                                    {
                                        parameterValue = this.GetParameter(parameterKey);
                                        // A term whose parameter is missing or empty counts as 0.
                                        if (string.IsNullOrEmpty(parameterValue)) parameterValue = "0";
                                        calculateExpression += parameterValue;
                                    }
                                    // Each operator is appended inverted; the value of the term
                                    // after it is appended only when the next operator or the end
                                    // of the text is reached.
                                    if (c == '+') calculateExpression += "-";
                                    else calculateExpression += "+";
                                    parameterKey = "";
                                    break;
                                default:
                                    parameterKey += c;
                                    break;
                            }
                        }
                    }
                    // The text after the last operator is the final term. When the expression
                    // holds no operator at all, that text becomes the target itself and
                    // calculateExpression stays empty.
                    parameterKey = parameterKey.Trim();
                    if (string.IsNullOrEmpty(target))
                    {
                        target = parameterKey;
                    }
                    else
                    {
                        parameterValue = this.GetParameter(parameterKey);
                        if (string.IsNullOrEmpty(parameterValue)) parameterValue = "0";
                        calculateExpression += parameterValue;
                    }
                    // With an empty or missing expression there is no target and no parameter is
                    // written.
                    if (!string.IsNullOrEmpty(target))
                    {
                        //対象項目に対して計算式の結果を加算する
                        double newValue = StringConvert.ToDouble(value);
                        // Without further terms the target is set straight to value converted to a
                        // double.
                        if (!string.IsNullOrEmpty(calculateExpression))
                        {
                            bool dummy = false;
                            newValue = StringConvert.Calculate(calculateExpression, out dummy) + newValue;
                        }

                        // The new value is stored as text through double.ToString, which formats
                        // with the current culture.
                        this.SetParameter(target, newValue.ToString());
                    }
                }

            }
            GC.KeepAlive(this);
        }
        /// <summary>支持幅を取得します</summary>
        /// <param name="supportWeight">支持重量</param>
        /// <param name="supportWidth">支持幅</param>
        /// <returns>再選定後の支持幅</returns>
        public double GetSupportSelectionSupportWidth(double supportWeight, double supportWidth)
        {
            // The input width is the fallback. If the table name is empty, the table is missing,
            // or GetSupportWidth reports failure, a warning is shown and result is returned as it
            // stands, which in the first two cases is the input width.
            double result = supportWidth;
            bool success = false;

            string supportSelectionTableName = SupportSelectionTableName;
            if (!string.IsNullOrEmpty(supportSelectionTableName))
            {
                var supportSelectionPartsInfo = Application.SupportSelectionTable[supportSelectionTableName];
                if (supportSelectionPartsInfo != null)
                {
                    // GetSupportWidth receives the weight and the current width and may overwrite
                    // result through ref; its boolean return alone decides whether the warning
                    // appears.
                    success = supportSelectionPartsInfo.GetSupportWidth(supportWeight, supportWidth, ref result);
                }
            }
            if (!success) Application.Message.Warning("選定表に存在しないサイズです");

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>選定表から可搬重量が最も大きくなる支持幅を取得する</summary>
        /// <param name="isSupportingElectricRoute">電線管支持であるか</param>
        /// <returns>再選定後の支持幅</returns>
        public double GetSupportSelectionMaxSupportWidth(bool isSupportingElectricRoute)
        {
            // The table name comes from this class's bool indexer, so supports of electric routes
            // and other supports can use different tables. An empty name or an unknown table
            // yields 0 with no warning.
            string supportSelectionTableName = this[isSupportingElectricRoute];
            if (string.IsNullOrEmpty(supportSelectionTableName))
            {
                GC.KeepAlive(this);
                return 0;
            }

            var supportSelectionPartsInfo = Application.SupportSelectionTable[supportSelectionTableName];
            if (supportSelectionPartsInfo == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            double result = supportSelectionPartsInfo.GetMaxSupportWidth();
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>選定表から可搬重量が最も大きくなる支持幅を取得する</summary>
        /// <returns>再選定後の支持幅</returns>
        public double GetSupportSelectionMaxSupportWidth()
        {
            // Chooses the table by whether this support currently carries an electric route.
            double result = this.GetSupportSelectionMaxSupportWidth(this.IsSupportingElectricRoute);

            return result;
        }

        /// <summary>選定表を見て許容支持であるか</summary>
        /// <param name="isUnknown">致命的で記入漏れなら真</param>
        /// <returns>再選定後の成否</returns>
        public bool IsTolerableSupport(ref bool isUnknown, SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            // Only supports for which IsEnabledSupportMultiRoute holds are checked against the
            // table; any other support counts as tolerable.
            if (IsEnabledSupportMultiRoute())
            {
                var supportSelectionTableName = SupportSelectionTableName;
                if (string.IsNullOrEmpty(supportSelectionTableName))
                {
                    if (!IsEnabledSupportMultiRoute()) Application.Message.Error("Selection table name missing.");
                    GC.KeepAlive(this);
                    return false;
                }

                var supportSelectionPartsInfo = Application.SupportSelectionTable[supportSelectionTableName];
                // An absent table for a non-empty name is reported as an error and makes the
                // support not tolerable.
                if (supportSelectionPartsInfo == null)
                {
                    Application.Message.Error("Selection table tab missing.「" + supportSelectionTableName + "」");
                    GC.KeepAlive(this);
                    return false;
                }

                // The table decides from the parameters gathered for this support and its sleeves.
                // isUnknown is passed on by ref, so whatever the table sets there reaches the
                // caller.
                List<SupportSelectionParameter> parameters = GetSupportSelectionParameters(sleeveEntitiesByRoute);

                bool result = supportSelectionPartsInfo.IsEnabledMaterial(parameters, ref isUnknown);
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>支持と経路の材料とサイズを再選定する</summary>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <param name="fitInslationFlagsForUrethane">「保温筒内部に合わせる」フラグ (keyはスリーブのID、valueは「保温筒内部に合わせる」なら真)</param>
        /// <returns>再選定後の成否</returns>
        public bool Reselection(SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute, Dictionary<uint, bool> fitInslationFlagsForUrethane)
        {
            // Gathers every selection that could not be resolved. FindMaterialValues appends table
            // misses, and the steps below append parts or hanger materials that could not be
            // chosen. Any entry makes the method return false.
            List<string> failureSelections = new List<string>();

            if (IsEnabledSupportMultiRoute())
            {
                var supportSelectionTableName = SupportSelectionTableName;
                if (string.IsNullOrEmpty(supportSelectionTableName))
                {
                    if (!IsEnabledSupportMultiRoute()) Application.Message.Error("Selection table name missing.");
                    GC.KeepAlive(this);
                    return false;
                }

                var supportSelectionPartsInfo = Application.SupportSelectionTable[supportSelectionTableName];
                if (supportSelectionPartsInfo == null)
                {
                    Application.Message.Error("Selection table tab missing.「" + supportSelectionTableName + "」");
                    GC.KeepAlive(this);
                    return false;
                }

                List<SupportSelectionParameter> parameters = GetSupportSelectionParameters(sleeveEntitiesByRoute);
                // Turns the support's own parameters into the values chosen by the table and
                // records misses in failureSelections.
                List<SupportSelectionParameter> supportMaterialParameters = supportSelectionPartsInfo.FindMaterialValues(parameters, failureSelections);

                bool found = false;
                foreach (SupportSelectionParameter supportMaterialParameter in supportMaterialParameters)
                {
                    // Only keys of the form Material_x:Type pick a part; every returned key, these
                    // included, is also passed to SetReselectionSupportMaterialParameters below.
                    if (supportMaterialParameter.Key.StartsWith("Material_")
                        && supportMaterialParameter.Key.EndsWith(":Type"))
                    {
                        string materialKey = supportMaterialParameter.Key;
                        int separatorIndex = materialKey.IndexOf(':');
                        if (0 <= separatorIndex)
                        {
                            materialKey = materialKey.Substring(0, separatorIndex);
                        }

                        PartsID changedParts = null;
                        if (this.GetReselectionMaterialPartsID(materialKey, supportMaterialParameter.Value, out changedParts))
                        {
                            if (changedParts != null)
                            {
                                //別の部材で固定する
                                this.ReselectionParts(changedParts);
                            }
                        }
                        else
                        {
                            failureSelections.Add("Parts is not found composed of " + supportMaterialParameter.Value + ".");
                            // A material type without a matching part blocks writing the material
                            // and length parameters below. Parts already switched in earlier
                            // iterations stay switched.
                            found = true;
                        }
                    }

                }
                if (!found)
                {
                    // Table values are written before the length parameters, and the lengths are
                    // taken from the support's own parameters rather than from the table result.
                    this.SetReselectionSupportMaterialParameters(supportMaterialParameters);

                    this.SetReselectionSupportLengthParameters(parameters);

                }
            }
            else
            {
                //ハンガ支持はロッド材を合わせる
                if (this.ContainsSupportSelectionParameter("Material_a:Diameter"))
                {
                    //リンクしている経路を取得する
                    FacilityEntity supportingRouteEntity = null;
                    // On this path the rod diameter follows the hanger bolt size of the first
                    // linked FacilityEntity; any further linked entities are ignored.
                    IEnumerable linkedRouteEntities = this.GetLinkedRouteEntities();
                    foreach (DbEntity entity in linkedRouteEntities)
                    {
                        var facilityEntity = entity as FacilityEntity;
                        if (facilityEntity == null) continue;

                        supportingRouteEntity = facilityEntity;
                        break;
                    }

                    if (supportingRouteEntity != null)
                    {
                        //ハンガ支持のロッドの太さ
                        double boldDiameter = supportingRouteEntity.GetSupportHangerBoltSize();
                        this.SetSupportSelectionParameter("Material_a:Diameter", boldDiameter);
                    }
                }
                else if (IsHangingSupportUseSteelOfBolt)
                {
                    // Without a Material_a:Diameter parameter, a hanger flagged to use bolt steel
                    // records Material_a as unresolved.
                    failureSelections.Add("Material_a");
                }
            }

            // Linked routes are updated even when selections failed, so they reflect whatever
            // parts and parameters were set above. A null flag dictionary arrives from the
            // overload without flags.
            UpdateLinkRouteEntities(true, fitInslationFlagsForUrethane);

            if (failureSelections.Count > 0)
            {
                // Failures are listed to the user only in debug mode, joined as " a , b";
                // otherwise the false return is the only signal.
                if (Application.Debug == true)
                {
                    string message = "次の材料は再選定できませんでした。";
                    int count = 0;
                    foreach (string key in failureSelections)
                    {
                        if (count != 0) message += " ,";
                        message += " " + key;
                        count++;
                    }
                    Application.Message.Warning(message);
                }
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }
        /// <summary>支持と経路の材料とサイズを再選定する</summary>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <returns>再選定後の成否</returns>
        public bool Reselection(SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            // Passes null for the urethane insulation flags.
            return this.Reselection(sleeveEntitiesByRoute, null);
        }
        /// <summary>隣接支持ノード列情報</summary>
        /// <param name="reverse">距離のベクトルを反転するか</param>
        /// <param name="arg">引数</param>
        /// <returns></returns>
        public SupportNeighborInfo FindSupportNeighborInfo(bool reverse, FindSupportNeighborArg arg)
        {
            // Copies the search settings from arg into the result, which is then handed to
            // SupportNeighborInfo.Search together with the caches set below.
            var result = new SupportNeighborInfo(Database);
            result.isSupportForVerticalRoute = this.IsSupportForVerticalRoute;
            result.exceedToEdge = arg.ExceedToEdge;
            result.finishEntityIDs = arg.FinishEntityIDs;
            result.sleeveEntitiesByRoute = arg.SleeveEntitiesByRoute;

            // Any collect mode other than Standard or Antiseismic is taken from the support
            // itself: antiseismic supports collect in Antiseismic mode, all others in Standard
            // mode.
            switch (arg.CollectMode)
            {
                default:
                    if (this.IsAntiseismicSupport)
                    {
                        result.collectMode = FindSupportNeighborCollectMode.Antiseismic;
                    }
                    else
                    {
                        result.collectMode = FindSupportNeighborCollectMode.Standard;
                    }
                    break;
                case FindSupportNeighborCollectMode.Standard:
                case FindSupportNeighborCollectMode.Antiseismic:
                    result.collectMode = arg.CollectMode;
                    break;
            }

            //対象の経路のXYZ軸を取得する
            XYZAxisAndSize supportAxisAndSize = GetSupportRoutePrimitive();
            // Without the support's route primitive there is no axis to search along, so the
            // result comes back holding only its settings.
            if (supportAxisAndSize == null) return result;

            //リンクしている経路配管付属品を取得する
            DbEntities linkedRouteEntities;
            if (arg.UseLinkedRouteEntitiesReplaced)
            {
                linkedRouteEntities = this.GetLinkedRouteEntitiesReplaced();
            }
            else
            {
                linkedRouteEntities = this.GetLinkedRouteEntities();
            }

            // With no linked route entities, the result likewise carries only its settings.
            if (linkedRouteEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return result;
            }

            //支持の経路に自重をかける根拠
            //  隣接する支持の隔たりの半分まで参照する
            foreach (var entity in linkedRouteEntities)
            {
                var routeEntity = entity as FacilityEntity;
                if (routeEntity == null) continue;

                //親ノードを取得する
                ContainerNode parentNode = routeEntity.GetContainerNode();
                if (parentNode == null) continue;

                // Each route is searched from the support along the support's X axis, or against
                // it when reverse is set; the weight lookup below runs both directions.
                Point supportDirection = supportAxisAndSize.XVector;
                if (reverse) supportDirection *= -1;

                // In weight mode the limit is twice the route's maximum support interval. The
                // vertical or horizontal interval is used as the support demands, and the seismic
                // one when collecting antiseismic neighbors, so an interval of 1500 gives 3000.
                // Outside weight mode -1 is stored.
                if (arg.IsWeightMode)
                {
                    //固有に設定可能な支持の最大支持間隔の内、地震用の値
                    bool isSeismic = (result.collectMode == FindSupportNeighborCollectMode.Antiseismic);
                    double maxLength;
                    if (result.isSupportForVerticalRoute)
                    {
                        maxLength = routeEntity.GetSupportIntervalV(isSeismic);
                    }
                    else
                    {
                        maxLength = routeEntity.GetSupportIntervalH(isSeismic);
                    }
                    result.cacheLimitLength = maxLength * 2;
                }
                else
                {
                    result.cacheLimitLength = -1;
                }

                //終端の場合は、参照すべき経路位置をこの経路のみとする
                if (arg.ExceedToEdge)
                {
                    // With several routes, the purposeID of the last route that reaches this line
                    // is kept.
                    result.purposeID = routeEntity.PurposeID;
                }

                //キャッシュの初期化
                result.cachePassedNodes = new HashSet<ContainerNode>();
                // These caches, together with cachePassedNodes, are recreated for every route, so
                // nodes, route items and supports passed on one route do not carry over into the
                // next route's search.
                result.cachePassedRouteItems = new List<SupportNeighborRouteItem>();
                result.cachePassedSupports = new HashSet<Tuple<EntityKey, uint>>();

                {
                    //支持に対して連打できる同一の支持は以降に存在させない
                    EntityKey myEntityKey = new EntityKey(this.ExternalID, this.ID);
                    // The key pairs this support's external ID and ID with the route ID, so the
                    // mark applies only to the current route.
                    result.cachePassedSupports.Add(new Tuple<EntityKey, uint>(myEntityKey, routeEntity.ID));
                }

                Point supportPoint = default(Point);
                // Routes on which the support point cannot be found are skipped without a search.
                if (this.TryGetSupportRoutePoint(routeEntity, false, ref supportPoint))
                {
                    //支持の配置点に対して経路の中身の頂点をリンクを辿って見つける
                    SupportNeighborInfo.Search(result, parentNode, ID, SupportNeighborRouteEdge.Support, supportPoint, supportDirection);
                }
            }

            // In weight mode the route items from all searches are combined once, after the last
            // route.
            if (arg.IsWeightMode)
            {
                result.CombineRouteItems();
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>隣接支持ノード列情報</summary>
        /// <param name="reverse">距離のベクトルを反転するか</param>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <returns></returns>
        public SupportNeighborInfo FindSupportNeighborInfo(bool reverse, SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            // Builds a fresh argument that carries only the sleeve list, so every other setting
            // keeps FindSupportNeighborArg's defaults and the main overload resolves the collect
            // mode.
            var arg = new FindSupportNeighborArg();
            arg.SleeveEntitiesByRoute = sleeveEntitiesByRoute;

            SupportNeighborInfo result = this.FindSupportNeighborInfo(reverse, arg);
            return result;
        }
        /// <summary>隣接支持ノード列情報の支持重量が大きい方</summary>
        /// <param name="isAntiseismicSupport">耐震用の支持であるか</param>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <returns></returns>
        public SupportNeighborInfo GetSupportNeighborInfoForSupportingRouteWeight(bool isAntiseismicSupport, SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            var arg = new FindSupportNeighborArg();
            arg.IsWeightMode = true;
            // Antiseismic collection needs all three conditions: the caller asks for it, the
            // support is antiseismic, and its AntiseismicClass is not None. Otherwise standard
            // collection is used.
            if (isAntiseismicSupport && this.IsAntiseismicSupport && (this.AntiseismicClass != SupportSelectionAntiseismicClass.None))
            {
                //耐震用のみ参照
                arg.CollectMode = FindSupportNeighborCollectMode.Antiseismic;
            }
            else
            {
                //地震用が含まれる場合があるが、許容範囲とする
                //細かく見ると地震用のみになる場合も存在するが、大雑把で良い。
                arg.CollectMode = FindSupportNeighborCollectMode.Standard;
            }
            arg.SleeveEntitiesByRoute = sleeveEntitiesByRoute;


            double value0 = 0;
            double value1 = 0;

            // Searches forward and reversed along the support axis and keeps the side with the
            // larger Weight. A null result counts as weight 0, and a tie, such as 12.5 against
            // 12.5, returns the forward result.
            SupportNeighborInfo result0 = this.FindSupportNeighborInfo(false, arg);
            if (result0 != null) value0 = result0.Weight;

            SupportNeighborInfo result1 = this.FindSupportNeighborInfo(true, arg);
            if (result1 != null) value1 = result1.Weight;

            if (value0 >= value1)
            {
                GC.KeepAlive(this);
                return result0;
            }
            return result1;
        }

        /// <summary>隣接支持ノード列情報の支持重量が大きい方</summary>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <returns></returns>
        public SupportNeighborInfo GetSupportNeighborInfoForSupportingRouteWeight(SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            // Uses the support's own antiseismic flag as the request.
            var result = this.GetSupportNeighborInfoForSupportingRouteWeight(this.IsAntiseismicSupport, sleeveEntitiesByRoute);

            return result;
        }
        /// <summary>部材の選定のインサート値を求める</summary>
        /// <param name="sleeveEntitiesByRoute">経路毎のスリーブの一覧</param>
        /// <returns>部材の選定のパラメータ</returns>
        public List<SupportSelectionParameter> GetSupportSelectionParametersOfInsert(SupportNeighborSleeveEntitiesByRoute sleeveEntitiesByRoute)
        {
            var result = new List<SupportSelectionParameter>();
            // An unknown table name yields an empty list instead of an error.
            var supportSelectionPartsInfo = Application.SupportSelectionTable[this.SupportSelectionTableName];
            if (supportSelectionPartsInfo == null)
            {
                GC.KeepAlive(this);
                return result;
            }

            {
                List<SupportSelectionParameter> parameters = GetSupportSelectionParameters(sleeveEntitiesByRoute);

                List<string> failureSelections = new List<string>();
                List<SupportSelectionParameter> supportParameters = supportSelectionPartsInfo.FindMaterialValues(parameters, failureSelections);
                foreach (SupportSelectionParameter supportMaterialParameter in supportParameters)
                {
                    // The prefixes are checked without an underscore, so any key beginning with
                    // Insert or Anchor is returned. The misses recorded by FindMaterialValues are
                    // discarded.
                    if (supportMaterialParameter.Key.StartsWith("Insert")
                        || supportMaterialParameter.Key.StartsWith("Anchor")
                        )
                    {
                        result.Add(supportMaterialParameter);
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }
    }
}
