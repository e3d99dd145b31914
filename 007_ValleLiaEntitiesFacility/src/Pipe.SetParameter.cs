/*
 * Handles two jobs for a pipe or duct route: applying one named property value, and building the
 * list of property IDs the route shows. SetParameter tries the container, then the base class,
 * then its own names; it returns true when one of them handles the name. A size change copies the
 * current Size, edits the copy, looks up a matching part and applies it. For ducts with an
 * equal-side flag inside a container, it also shifts the container node. GetPropertyIDs builds its
 * list from the base list plus entries chosen by route kind, size table, flow direction and
 * settings, and several of those IDs map back to names SetParameter accepts.
 */
#region Using

using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

using ValleLia.Forms;
using ValleLia.Tools;

using ValleLia.Math;
using ValleLia.Drawing;

using ValleLia.Databases;

using ValleLia.Entities.FacilityItems;
using StringCollection = System.Collections.Specialized.StringCollection;

#endregion

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配管経路
    /// </summary>
    public partial class Pipe : FacilityEntity
        , IRoute, IIFCExportInsulationThickness
        , IModifyOnAxis, IRotate, IReverse, IShowSectionMark
        , IDordeNoExport
    {
        /// <summary>
        /// 配管経路のプロパティ設定
        /// </summary>
        /// <param name="name">連想辞書プロパティ名</param>
        /// <param name="value">連想辞書プロパティ値</param>
        /// <returns>プロパティ設定が成功した場合は(true)を、失敗した場合は(false)を返します。</returns>
        public override bool SetParameter(string name, string value)
        {
            // tSize is the copy that gets edited and applied. tSize1 keeps the size as it was, and
            // its Value2 drives the duct shift further down.
            ValleLia.Entities.FacilityItems.Size tSize = null;
            ValleLia.Entities.FacilityItems.Size tSize1 = null;
            double tDoubleBuf = 0.0;

            // Holds the result. Each branch that handles the name sets it to true; names that no
            // branch matches leave it false.
            bool a = false;

            // Container parameters take priority: a name the container accepts never reaches the
            // base class or the branches below.
            if (SetContainerParameter(name, value)) { return true; }

            // When the base class accepts the name, the floor-name cell update and the
            // collecting-pipe redraw run before returning. Each helper receives the name and is
            // called in either case.
            if (base.SetParameter(name, value))
            {
                SetParameter_BaseFloorNameToCellUpdate(name);
                SetParameter_CollectingPipeReDraw(name);
                return true;
            }

            #region サイズ表プロパティ

            // This branch covers the plain size, the flag for the default width and height, and
            // any property name the application size table knows. Examples are Pipe_Gas or Pipe_2W
            // when they appear in that table.
            if ((name == "PipeSize") || ValleLia.Application.SizeTable.ContainsPropertyName(name) || (name == "PipeDefaultWH") )
            {
                tSize = new ValleLia.Entities.FacilityItems.Size();        // 新サイズ
                tSize1 = new ValleLia.Entities.FacilityItems.Size();       // 旧サイズ
                // Both copies start from the current Size, so any field the branch below does not
                // touch keeps its present value.
                tSize.Copy(this.Size);
                tSize1.Copy(this.Size);

                //======( プロパティ値変更 )======
                if (name == "PipeDefaultWH")
                {
                    // Only the default width/height flag changes; no numeric field is touched, so
                    // the part lookup below runs on the other values unchanged.
                    tSize.RefrigerantDefaultWH = StringConvert.ToBoolean(value);
                }
                else
                {
                    // A converted value of zero changes no size field but still counts as handled.
                    // In plan mode it also sets UnfixedSize, and GetPropertyIDs then hides the
                    // Pipe_2W, Pipe_2H, Pipe_3W and Pipe_3H entries and PipeDefaultWH.
                    tDoubleBuf = StringConvert.ToDoubleFacilitySize(value);
                    if (tDoubleBuf == 0.0)
                    {
                        a = true;
                        if (Application.PlanMode)
                        {
                            UnfixedSize = true;
                        }
                    }
                    else if ((name == "Pipe_Gas") || (name == "Pipe_InGas"))
                    {
                        tSize.GasInside = tDoubleBuf;
                    }
                    else if ((name == "Pipe_Liquid") || (name == "Pipe_3Liquid"))
                    {
                        tSize.LiquidInside = tDoubleBuf;
                    }
                    else if (name == "Pipe_OutGas")
                    {
                        tSize.Gas2Inside = tDoubleBuf;
                    }
                    else if (name == "Pipe_2W")
                    {
                        tSize.RefrigerantPipe2W = tDoubleBuf;
                    }
                    else if (name == "Pipe_2H")
                    {
                        tSize.RefrigerantPipe2H = tDoubleBuf;
                    }
                    else if (name == "Pipe_3W")
                    {
                        tSize.RefrigerantPipe3W = tDoubleBuf;
                    }
                    else if (name == "Pipe_3H")
                    {
                        tSize.RefrigerantPipe3H = tDoubleBuf;
                    }
                    else
                    {
                        // A size-table name not matched above, or the plain "PipeSize", writes
                        // into Value1.
                        tSize.Value1 = tDoubleBuf;
                    }
                }

                // The part stays null when there is no PartsSubSet, so the size is then neither
                // applied nor counted as handled.
                PartsID tPartsID = null;
                PartsSubSet tPartsSubSet = GetPartsSubSet();
                if (tPartsSubSet != null)
                {
                    //-----( テーブルからサイズ部品取得 )-----
                    tPartsID = tPartsSubSet.FindPipeSize(new PartsID(PartsFolderFullID), tSize);
                }

                // 見付かった場合
                if ((tPartsID != null) && (!tPartsID.IsEmpty()))
                {
                    // The name counts as handled only when a non-empty part ID is found. Finding
                    // no match and a non-zero value leave the result false, though the duct shift
                    // below can still run.
                    a = true;

                    // Both chained items are read before PartsID is replaced. Each is then passed
                    // to UpdateChainedItem after the new part is set.
                    ChainedItem tChainedItem1 = this.get_ChainedItem(1);
                    ChainedItem tChainedItem2 = this.get_ChainedItem(2);

                    PartsID = tPartsID;
                    UpdateChainedItem(tChainedItem1);
                    UpdateChainedItem(tChainedItem2);

                    // The edited size is applied only together with a matching part. Otherwise
                    // this.Size keeps its earlier value.
                    Set(tSize);
                }

                // This shift is checked whether or not a part was found. It needs a duct, a
                // non-zero equal-side flag, a container holding this route, and a node for this
                // ID.
                if (IsDuct())
                {
                    EqualSideFlag tDuctSide2 = this.GetEqualSide();

                    if (tDuctSide2 != 0)
                    {
                        // フランジ寸法用 コンテナにあるならば
                        Container tContainer = this.FindEntity(this.ContainerID) as Container;
                        if (tContainer != null)
                        {
                            ContainerNode tConNode = null;
                            tConNode = tContainer.GetNode(this.ID);

                            if (tConNode != null)
                            {
                                // 接続方向が (x,y)面ならば何もしない、 (z)ならば考慮する
                                ValleLia.Math.Point tVector = tConNode.Movement.Vector;
                                // Nodes whose connection vector lies near the XY plane are left in
                                // place. Only a connection with a vertical component moves.
                                if (!tVector.IsNearXY())
                                {
                                    // The container is backed up before its node moves.
                                    tContainer.Backup();

                                    //======( 移動処理 )======
                                    ValleLia.Math.Point dt0 = new ValleLia.Math.Point(0.0, 0.0, 0.0);
                                    double dbOldPipeSize = 0.0;
                                    // Reads the "外径" property, with the edited Value1 as the
                                    // fallback text when the property is missing.
                                    dbOldPipeSize = StringConvert.ToDouble(this.GetPropertyValue("外径", tSize.Value1.ToString()));
                                    //--------------------
                                    // z
                                    //--------------------
                                    if ((tDuctSide2 & EqualSideFlag.DirectionTop) != 0)
                                    {
                                        // The shift is half the difference between that value and
                                        // the old Value2. For example, 200 and 150 give (200 −
                                        // 150) × 0.5 = 25 along YVector, and Bottom gives the same
                                        // length in the opposite direction.
                                        dt0 = tConNode.Movement.YVector * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                    }
                                    else if ((tDuctSide2 & EqualSideFlag.DirectionBottom) != 0)
                                    {
                                        dt0 = (-tConNode.Movement.YVector) * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                    }

                                    //--------------------
                                    // x
                                    //--------------------
                                    if ((tDuctSide2 & EqualSideFlag.DirectionRight) != 0)
                                    {
                                        // These checks assign dt0 again instead of adding to it. A
                                        // flag with both Top and Right set therefore moves only
                                        // along Normal.
                                        dt0 = tConNode.Movement.Normal * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                    }
                                    else if ((tDuctSide2 & EqualSideFlag.DirectionLeft) != 0)
                                    {
                                        dt0 = (-tConNode.Movement.Normal) * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                    }

                                    // dt0 stays zero when no direction bit matches, so Move then
                                    // receives a zero vector.
                                    tConNode.Movement.Move(dt0);
                                }
                            }
                        }
                    }
                }
            }
            else if (name == "PipeInnerSize")
            {
                // Inner-size input applies only to pipe-type sizes. For other types nothing
                // changes and the result stays false.
                if (Size.IsPipeType())
                {
                    tSize = new ValleLia.Entities.FacilityItems.Size();        // 新サイズ
                    tSize1 = new ValleLia.Entities.FacilityItems.Size();       // 旧サイズ
                    tSize.Copy(this.Size);
                    tSize1.Copy(this.Size);

                    double tInnerSize = StringConvert.ToDouble(value);

                    PartsID tPartsID = null;
                    PartsSubSet tPartsSubSet = GetPartsSubSet();
                    if ((tPartsSubSet != null) && (tPartsSubSet.Pipes != null) && (tPartsSubSet.Pipes.Count > 0))
                    {
                        //-----( テーブルから内径で部品取得 )-----
                        tPartsID = tPartsSubSet.Pipes[0].FindByInnerSize(tInnerSize);
                    }

                    // 見付かった場合
                    if ((tPartsID != null) && (!tPartsID.IsEmpty()))
                    {
                        a = true;

                        ChainedItem tChainedItem1 = this.get_ChainedItem(1);
                        ChainedItem tChainedItem2 = this.get_ChainedItem(2);

                        PartsID = tPartsID;
                        UpdateChainedItem(tChainedItem1);
                        UpdateChainedItem(tChainedItem2);

                        // Value1 is taken from the found part's ItemID parsed as a number. The
                        // size is then stored through SetPartsSystemData_Size, whereas the
                        // size-table branch uses Set.
                        tSize.Value1 = StringConvert.ToDouble(tPartsID.ItemID);
                        this.SetPartsSystemData_Size(tSize);
                    }

                    if (IsDuct())
                    {
                        EqualSideFlag tDuctSide2 = this.GetEqualSide();

                        if (tDuctSide2 != 0)
                        {
                            // フランジ寸法用 コンテナにあるならば
                            Container tContainer = this.FindEntity(this.ContainerID) as Container;
                            if (tContainer != null)
                            {
                                ContainerNode tConNode = tContainer.GetNode(this.ID);

                                if (tConNode != null)
                                {
                                    // 接続方向が (x,y)面ならば何もしない、 (z)ならば考慮する
                                    ValleLia.Math.Point tVector = tConNode.Movement.Vector;
                                    if (!tVector.IsNearXY())
                                    {
                                        tContainer.Backup();

                                        //======( 移動処理 )======
                                        ValleLia.Math.Point dt0 = new ValleLia.Math.Point(0.0, 0.0, 0.0);
                                        // The fallback text here comes from the current
                                        // Size.Value1, read after SetPartsSystemData_Size may have
                                        // run. The first branch falls back to the edited copy
                                        // instead.
                                        double dbOldPipeSize = StringConvert.ToDouble(this.GetPropertyValue("外径", Size.Value1.ToString()));
                                        //--------------------
                                        // z
                                        //--------------------
                                        if ((tDuctSide2 & EqualSideFlag.DirectionTop) != 0)
                                        {
                                            dt0 = tConNode.Movement.YVector * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                        }
                                        else if ((tDuctSide2 & EqualSideFlag.DirectionBottom) != 0)
                                        {
                                            dt0 = (-tConNode.Movement.YVector) * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                        }

                                        //--------------------
                                        // x
                                        //--------------------
                                        if ((tDuctSide2 & EqualSideFlag.DirectionRight) != 0)
                                        {
                                            dt0 = tConNode.Movement.Normal * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                        }
                                        else if ((tDuctSide2 & EqualSideFlag.DirectionLeft) != 0)
                                        {
                                            dt0 = (-tConNode.Movement.Normal) * ((dbOldPipeSize - tSize1.Value2) * 0.5);
                                        }

                                        tConNode.Movement.Move(dt0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (name == "PartsSubSetCode")
            {
                a = true;
                // Both the code and the name are stored as plain property values under their own
                // property keys.
                SetPropertyValue("略号", value);
            }
            else if (name == "PipeName")
            {
                a = true;
                SetPropertyValue("名称", value);
            }
            // 配管経路断面表示 Display:(Have),Hide:(Have not or none)
            else if (name == "ShowSectionMark")
            {
                a = true;
                // "Display" and "Hide" change only the current viewport. The "All" forms clear the
                // per-view settings first and then set the shared flag, so every view follows it.
                // Any other text changes nothing but still returns true.
                if (value == "Display")
                {
                    set_ShowSectionMark(CurrentViewportID, true);
                }
                else if (value == "Hide")
                {
                    set_ShowSectionMark(CurrentViewportID, false);
                }
                else if (value == "DisplayAll")
                {
                    ClearPipeSectionMarkViews();

                    ShowSectionMark = true;
                }
                else if (value == "HideAll")
                {
                    ClearPipeSectionMarkViews();

                    ShowSectionMark = false;
                }
            }
            else if (name == "NonAggregateOption")
            {
                NonAggregateOption = StringConvert.ToBoolean(value);
            }
            else if (name == "FakedLengthRealLines")
            {
                a = true;
                this.FakedLengthLines = StringConvert.ToDouble(value);
            }
            else if (name == "HideMarkScale")
            {
                a = true;
                double m_HideMarkScaleBuf;
                m_HideMarkScaleBuf = StringConvert.ToDouble(value);
                // The input is a percentage: "150" becomes a scale of 1.5.
                HideMarkScale = m_HideMarkScaleBuf / 100;
            }
            else if (name == "HideMarkHide")
            {
                a = true;
                HideMarkHide = ValleLia.Math.StringConvert.ToBoolean(value);
            }
            else if (name == "Height1_Flow")
            {
                a = true;
                // Each *_Flow name maps to an end number through IsReverseFlowDirection. When that
                // returns false, end 1 in flow terms is "Height2" and end 2 is "Height1". The
                // recursive call's result is ignored, and this branch always reports true.
                if (IsReverseFlowDirection())
                {
                    SetParameter("Height1", value);
                }
                else
                {
                    SetParameter("Height2", value);
                }
            }
            else if (name == "Height2_Flow")
            {
                a = true;
                if (IsReverseFlowDirection())
                {
                    SetParameter("Height2", value);
                }
                else
                {
                    SetParameter("Height1", value);
                }
            }
            else if (name == "TopHeight1_Flow")
            {
                a = true;
                if (IsReverseFlowDirection())
                {
                    SetParameter("TopHeight1", value);
                }
                else
                {
                    SetParameter("TopHeight2", value);
                }
            }
            else if (name == "TopHeight2_Flow")
            {
                a = true;
                if (IsReverseFlowDirection())
                {
                    SetParameter("TopHeight2", value);
                }
                else
                {
                    SetParameter("TopHeight1", value);
                }
            }
            else if (name == "BottomHeight1_Flow")
            {
                a = true;
                if (IsReverseFlowDirection())
                {
                    SetParameter("BottomHeight1", value);
                }
                else
                {
                    SetParameter("BottomHeight2", value);
                }
            }
            else if (name == "BottomHeight2_Flow")
            {
                a = true;
                if (IsReverseFlowDirection())
                {
                    SetParameter("BottomHeight2", value);
                }
                else
                {
                    SetParameter("BottomHeight1", value);
                }
            }
            else if (name == "DrawingNote")
            {
                a = true;
                SetPropertyValue(name, value);
            }
            // ダクト経路 T16
            else if (name == "T16")
            {
                // T16 is accepted only when IsUseT16 allows it, and the container is then notified
                // of the change. Otherwise the value is dropped and false is returned.
                if (IsUseT16())
                {
                    T16 = StringConvert.ToBoolean(value);
                    this.SetAfterContainerParameter(name);
                    a = true;
                }
            }
            else if ( name == "RefrigerantSize" )
            {
                // The result comes entirely from SetParameterForRefrigerantSize.
                a = SetParameterForRefrigerantSize(value);
            }
            #endregion

            return a;
        }

        /// <summary>
        /// 所有プロパティID群を取得する。
        /// </summary>
        /// <param name="arg">取得に必要な引数を格納した引数クラス</param>
        /// <returns>所有プロパティ名コレクション</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Starts from the base class list. Every entry added here has the form
            // "Category.Name", and StringCollection keeps duplicates and insertion order.
            StringCollection a = base.GetPropertyIDs(arg);

            // An electric cable pipe shows only its cable outer size and skips the size-table
            // fields.
            if (IsElCablePipe())
            {
                a.Add("Parts.CableOutSize");
            }
            else
            {
                // サイズ表
                SizeList tSizeList = null;
                // The size list is chosen by the route's "サイズ種類" property. A missing list, or a
                // list with no first property name, falls back to the single "Route.PipeSize"
                // entry.
                tSizeList = ValleLia.Application.SizeTable.get_SizeLists(base.GetPropertyValue("サイズ種類"));
                if ((tSizeList != null) && (!string.IsNullOrEmpty(tSizeList.PropertyName1)))
                {
                    if (IsRefrigerantPipe())
                    {
                        //冷媒配管サイズオーダー入力
                        a.Add("Route.RefrigerantSize");
                        a.Add("Route.RefrigerantSizeOrder");
                    }                   

                    if (!string.IsNullOrEmpty(tSizeList.PropertyName1)) { a.Add("Route." + tSizeList.PropertyName1); }
                    if (!string.IsNullOrEmpty(tSizeList.PropertyName2)) { a.Add("Route." + tSizeList.PropertyName2); }

                    if (!string.IsNullOrEmpty(tSizeList.PropertyName3))
                    {
                        // With UnfixedSize set, the second and third width and height fields are
                        // left out. These are the same names whose zero value sets UnfixedSize in
                        // plan mode.
                        if (!(this.UnfixedSize && (tSizeList.PropertyName3 == "Pipe_2W")))
                        {
                            a.Add("Route." + tSizeList.PropertyName3);
                        }
                    }
                    if (!string.IsNullOrEmpty(tSizeList.PropertyName4))
                    {
                        if (!(this.UnfixedSize && ((tSizeList.PropertyName4 == "Pipe_2H") || (tSizeList.PropertyName4 == "Pipe_3W"))))
                        {
                            a.Add("Route." + tSizeList.PropertyName4);
                        }
                    }
                    if (!string.IsNullOrEmpty(tSizeList.PropertyName5))
                    {
                        if (!(this.UnfixedSize && (tSizeList.PropertyName5 == "Pipe_3H")))
                        {
                            a.Add("Route." + tSizeList.PropertyName5);
                        }
                    }

                    // The default width/height toggle appears only for the two-pipe and three-pipe
                    // refrigerant categories, and only while the size is fixed.
                    if (((Size.IsRefrigerantPipe2Category(tSizeList.Name)) || (Size.IsRefrigerantPipe3Category(tSizeList.Name))) && (!this.UnfixedSize))
                    {
                        a.Add("Route.PipeDefaultWH");
                    }

                }
                else
                {
                    // 通常配管強制
                    a.Add("Route.PipeSize");
                }
            }

            // The insulation thickness entry is listed only for insulated ducts.
            if (InsulationFlag && IsDuct())
            {
                // 保温厚さ追加
                a.Add("Insulation.InsulationThickness");
            }

            // Electric routes get lengths and the formatted size only. All other routes also get a
            // slope (pipe or duct form), the parts code and the name, which SetParameter stores as
            // property values.
            if (IsElectric())
            {
                a.Add("Route.LengthRealLines");
                a.Add("Route.LengthCenterLines");
                a.Add("FormatedString.FormatedSize");
            }
            else
            {
                if (IsPipe())
                {
                    a.Add("Route.Slope");
                }
                else
                {
                    a.Add("Route.Slope_Duct");
                }
                a.Add("Route.LengthRealLines");
                a.Add("Route.LengthCenterLines");
                // The module length is listed only for pipes that are not unit charts.
                if (IsPipe() && !IsUnitChart())
                {
                    a.Add("Route.ModuleLengthCenterLines");
                }

                a.Add("FormatedString.FormatedSize");
                a.Add("PartsSubSet.PartsSubSetCode");
                a.Add("PartsSubSet.PipeName");
            }
            // Bend lengths appear for bent routes that are not circular ducts. They also appear
            // for unit charts whose FablicateSettings contain the bend-length key.
            if ((!IsCircleDuct() && IsBendRoute())
                || (IsUnitChart() && FablicateSettings != null && FablicateSettings.ContainsKey("BendPartLengthRealLines")))
            {
                a.Add("Route.BendPartLengthRealLines");
                a.Add("Route.BendPartLengthCenterLines");
                if (IsPipe() && !IsUnitChart())
                {
                    a.Add("Route.ModuleBendPartLengthCenterLines");
                }
            }

            if (HaveFakedLength()) { a.Add("Route.FakedLengthRealLines"); }

            // A flat route uses single top and bottom heights unless either chained end is
            // cell-connected. In that case, or for non-flat routes, the plain height is replaced
            // by per-end flow-direction heights.
            if (this.IsFlatRoute()
                && !(this.get_ChainedItem(1) != null && this.get_ChainedItem(1).IsCellConnectType())
                && !(this.get_ChainedItem(2) != null && this.get_ChainedItem(2).IsCellConnectType()))
            {
                a.Add("Route.TopHeight");
                a.Add("Route.BottomHeight");

                // Heights including insulation appear only when the thickness is non-zero, and
                // never for electric routes.
                if (!this.IsElectric() && !Calc.IsNearZero(this.InsulationThickness))
                {
                    a.Add("Route.TopHeightWithInsulation");
                    a.Add("Route.BottomHeightWithInsulation");
                }
            }
            else
            {
                a.Remove("Route.Height");
                a.Add("Route.Height1_Flow");
                a.Add("Route.Height2_Flow");
                // A vertical route lists only the two end heights, with no top or bottom variants.
                if (!this.IsVerticalRoute())
                {
                    a.Add("Route.TopHeight1_Flow");
                    a.Add("Route.TopHeight2_Flow");
                    a.Add("Route.BottomHeight1_Flow");
                    a.Add("Route.BottomHeight2_Flow");
                    if (!this.IsElectric() && !Calc.IsNearZero(this.InsulationThickness))
                    {
                        a.Add("Route.TopHeight1WithInsulation_Flow");
                        a.Add("Route.TopHeight2WithInsulation_Flow");
                        a.Add("Route.BottomHeight1WithInsulation_Flow");
                        a.Add("Route.BottomHeight2WithInsulation_Flow");
                    }
                }
            }
            a.Add("Route.ShowSectionMark");  // 配管経路断面表示 Display:(Have),Hide:(Have not or none)

            // 配管経路 通計対応
            if (Application.Info.PolykanOption && this.IsPipe() && this.EnableAggregate)
            {
                // The aggregate options are listed only for pipes with aggregation enabled under
                // the application flag. A route marked NonAggregate still gets them when the
                // caller asks to ignore that mark.
                if (!this.NonAggregate || arg.IgnoreNonAggregate)
                {
                    a.Add("Aggregate.NonAggregateOption");
                    a.Add("Aggregate.OptionNames");
                    a.Add("Aggregate.Options");
                }
            }

            if (this.IsPipe())
            {
                a.Add("Parts.DrawingNote");
            }

            // ここから計算
            if (IsDuct())
            {
                a.Add("Calculation.AirVolume");
                a.Add("Calculation.AirVelocity");
                a.Add("Calculation.FlowVolumeDistribution");
                // The automatic distribution entry depends on EnablePropertyAutoDistributeVolume
                // for both ducts and pipes.
                if (EnablePropertyAutoDistributeVolume)
                {
                    a.Add("Calculation.AutoDistributeAirVolume");
                }
            }
            else if (IsPipe())
            {
                a.Add("Calculation.FlowVolume");
                a.Add("Calculation.FlowVelocity");
                a.Add("Calculation.FlowVolumeDistribution");
                if (EnablePropertyAutoDistributeVolume)
                {
                    a.Add("Calculation.AutoDistributeFlowVolume");
                }
            }

            if (!this.IsElectric())
            {
                if (IsPipe())
                {
                    // For pipes, the "UseDW" setting (default true) picks exactly one pressure
                    // loss entry. Ducts always get PressureLossUnit.
                    if (Application.Settings.GetBoolean("StaticSettings.Facility.Calculation.Sizing.UseDW", true))
                    {
                        a.Add("Calculation.PressureLossUnit");
                    }
                    else
                    {
                        a.Add("Calculation.PressureLossUnitHW");
                    }
                }
                else
                {
                    a.Add("Calculation.PressureLossUnit");
                }
            }
            // With the "計算" debug switch on, pipes get both pressure loss entries. The Contains
            // checks stop the one already added above from appearing twice.
            if (Application.get_Debug("計算") && !this.IsElectric())
            {
                a.Add("Calculation.ReynoldsNumber");
                a.Add("Calculation.FrictionCoefficient");
                if (IsPipe())
                {
                    if (!a.Contains("Calculation.PressureLossUnitHW")) { a.Add("Calculation.PressureLossUnitHW"); }
                    if (!a.Contains("Calculation.PressureLossUnit")) { a.Add("Calculation.PressureLossUnit"); }
                }
                if (IsDuct()) { a.Add("Calculation.RoughnessDegreeRevice"); }
            }

            // Weight is listed for unit charts and for ordinary pipes that are neither ducts nor
            // electric.
            if (IsUnitChart() || (!this.IsDuct() && !this.IsElectric() && IsPipe())) { a.Add("Parts.重量[kg]"); }

            // These removals must come after every add above. StringCollection.Remove drops only
            // the first matching entry and ignores names that are absent.
            if (IsUnitChart())
            {
                a.Remove("Route.LengthRealLines");
                a.Remove("Route.LengthCenterLines");
                a.Remove("Route.BendPartLengthRealLines");
                a.Remove("Route.BendPartLengthCenterLines");
                a.Remove("Route.FakedLengthRealLines");
            }

            // A neck route also shows the ID of its parent diffuser.
            if (this.IsNeck())
            {
                a.Add("Identification.ParentDiffuserID");
            }
            GC.KeepAlive(this);
            // The list built here is passed through UnionExternalPartsPropertyIDs, and its result
            // is what callers receive.
            return UnionExternalPartsPropertyIDs(a);
        }
    }
}
