/*
 * Models a duct gasket: a short straight piece between two connection ends, whose own datum is a
 * length kept in Data[0]. SetChainedItem rebuilds both ends from the incoming pair and, unless
 * they are kinked, gives them the same size, normal and base point, then moves each by half the
 * length along its own Vector. GetPrimitives draws a box or cylinder of that length from end 1
 * toward end 2, or falls back to a question shape when the ends are kinked. Parameters,
 * aggregation, property IDs and tooltips all read the length from Data[0] and the duct size from
 * ends 1 and 2. The length is persisted under the key "Width", defaulting to 5.0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
    /// ガスケットのクラスです。　
	/// </summary>
    [Serializable()]
    public class Gasket : DuctParts
    {
        /// <summary>
        /// コンストラクタです。 
        /// </summary>
		public Gasket()
		{
        }

        #region パブリック プロパティ

        /// <summary>
        /// Reads Data[0] as a double and gives 0.0 when the data list is null or empty.
        /// </summary>
        public double Length
		{
			get
			{
                List<object> dataList = Data;
                if(dataList != null && dataList.Count > 0)
                {
                    return (double)Data[0];
                }
                return 0.0;
            }
		}

        #endregion

        #region オーバーライドメソッド（部品共通）

        /// <summary>
        /// データリストを初期化します。 
        /// </summary>
        public override void InitializeData()
        {
            // ガスケット長
            string svName = "StaticSettings.Facility.GasketLength";
            // The local named Length shadows the property; 5.0 is passed as the fallback for the
            // drawing setting.
            double Length = this.DrawingSettings.GetDouble(svName, 5.0);

            // The resulting list carries the length as its first element, which Length, Write,
            // ToString and the parameter methods read back as Data[0].
            Data = DuctParts.GetDataList(Length);
        }

		/// <summary>
		/// 単独図のみ 
		/// </summary>
		/// <returns></returns>
		public override bool IsShowSingleMark()
		{
			// Returns false in every case.
			return false;
		}

        /// <summary>
        /// パーツID固有のデータ初期化を行うかどうかを返します。 
        /// </summary>
        /// <param name="partsID"></param>
        protected override bool IsInitializeData(PartsID partsID)
        {
            // Returns true for every partsID, so the part-specific data initialization is always
            // requested.
            return true;
        }

		/// <summary>
		/// 取り出した部品の設置が確定前ならtrue 
		/// </summary>
		/// <returns></returns>
		public override bool IsQuestionParts()
		{
            // The part counts as unconfirmed whenever its chained ends are kinked; GetPrimitives
            // uses the same test to decide between the real shape and the question shape.
            return IsKinkChainedItem(ChainedItems);
        }

		/// <summary>
		/// プロパティ名からつなぎ端の番号を取得する 
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public override short GetConnectPointNo(string propertyName)
		{
			// These names match the search points built in CreateSearchPoints ("ChipConnectPoint"
			// plus the end number), so a snapped point maps back to end 1 or 2; any other name
			// gives 0.
			if(propertyName == "ChipConnectPoint1")
			{
				return 1;
			}
			if(propertyName == "ChipConnectPoint2")
			{
				return 2;
			}
			return 0;
		}

        /// <summary>
        /// プリミティブズ
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            Primitives.Primitives primitives = null;
            // There are three outcomes: kinked ends leave primitives null and yield question
            // primitives; unkinked ends with canSingleDepiction false yield the gasket shape plus
            // a DummyPoint at BasePoint; unkinked ends with canSingleDepiction true return null,
            // so nothing is drawn.
            if(IsKinkChainedItem(ChainedItems) == false)
            {
                if(canSingleDepiction(drawingSurface) == false)
                {
                    primitives = this.GetPrimitivesGasket();

                    primitives.Add("DummyPoint",GetDummyPointPrimitive(BasePoint));
                }
                else
                {
                    return null;
                }
            }
            if(primitives == null)
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            return primitives;                
        }

        #endregion

        #region マーク番号

        /// <summary>
        /// マーク番号の継承設定
        /// </summary>
        /// <param name="name">属性名</param>
        /// <returns></returns>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // The base flag is returned whenever it is not RemakeUnconditional; otherwise
            // RemakeUnconditional is returned both for Length and for every other name.
            ContainerNode.WorkFlag basicFlag = base.GetContainerNodeWorkFlag(name);
            if(basicFlag != ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return basicFlag;
            }
            if(name == "Length")
            {
                return ContainerNode.WorkFlag.RemakeUnconditional;
            }
            return ContainerNode.WorkFlag.RemakeUnconditional;
        }

		/// <summary>
		/// 属性データを取得します。 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool GetParameter(string name,ref string value)
		{
            // Shared attributes are resolved by the base class first, and the gasket-specific
            // names are tried only when the base does not handle the name.
            if(base.GetParameter(name,ref value) == true)
            {
                return true;
            }
            return this.GetParameterGasket(name,ref value);
		}

        /// <summary>
        /// 属性データを設定します。 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetParameter(string name,string value)
        {
            // Same order as GetParameter: the base setter gets the first chance, then the
            // gasket-specific names.
            if(base.SetParameter(name,value) == true)
            {
                return true;
            }
            return this.SetParameterGasket(name,value);
        }
        #endregion

        #region オーバーライドメソッド（部品共通）

        #region 集計

        /// <summary>
        /// 集計情報を取得する
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="aggregateFile"></param>
        /// <returns></returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg,AggregateFile aggregateFile)
        {
            // With an aggregate file, the gasket contributes nothing unless the file holds the
            // "Gasket" group key; a null file skips this check.
            if(aggregateFile != null)
            {
                if(aggregateFile.ContainsGroupKey("Gasket") == false)
                {
                    return null;
                }
            }
            // Each gasket yields one record; datas already holds aggData, so every field set below
            // appears in the returned array.
            AggregateDataPipeDuct aggData = new AggregateDataPipeDuct();
            AggregateData[] datas = new AggregateData[]{aggData};

            aggData.GroupKey = "Gasket";
            aggData.AssortGroup = this.GetAggregateGroupName(AggregateBunruiKey,AggregateGroupKey);
            Layer layer = this.FindLayer(this.LayerID);
            string layerName = "";
            if(layer != null)
            {
                layerName = layer.Name;
            }
            aggData.Layer = layerName;
            aggData.Floor = BaseFloorAggregate;

            // Without a purpose, the system purpose and the purpose name show "未設定", the key is
            // empty and the order is 0.
            Purpose purpose = GetPurpose();
            string sysPurpose;
            if(purpose == null)
            {
                sysPurpose = "未設定";
            }
            else
            {
                sysPurpose = purpose.DisplayPurposeType;
            }
            aggData.SystemPurpose = sysPurpose;
            string purName;
            if(purpose == null)
            {
                purName = "未設定";
            }
            else
            {
                purName = purpose.Name;
            }
            aggData.Purpose = purName;
            string purKey;
            if(purpose == null)
            {
                purKey = "";
            }
            else
            {
                // The key joins category and purpose type with a pipe, as "Category|PurposeType".
                purKey = purpose.Category + "|" + purpose.PurposeType;
            }
            aggData.PurposeKey = purKey;
            int purOrder;
            if(purpose == null)
            {
                purOrder = 0;
            }
            else
            {
                purOrder = Application.PurposeList.GetOrderIndex(purpose.Category,purpose.PurposeType);
            }
            aggData.PurposeOrder = purOrder;

            aggData.Item = this.PartsName;
            // Size text always ends with the length. An unfixed size gives "[サイズ未定]×" plus the
            // length. A round end 1 gives diameter×length, so a diameter text "200" with length 5
            // gives "200×5". Otherwise the text is W×H×length; this includes the case where end 1
            // is missing.
            if(UnfixedSize == true)
            {
                aggData.Size = "[サイズ未定]" + "×" + this.get_Data(0);
            }
            else
            {
                if(this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Size.IsRectDuctType() == false)
                {
                    //丸ダクト
                    aggData.Size = this.GetDuctPhi("",new short[]{1,2}) + "×" + this.get_Data(0);
                }
                else
                {
                    //矩形
                    aggData.Size = this.GetDuctW("",new short[]{1,2}) + "×" + this.GetDuctH("",new short[]{1,2}) + "×" + this.get_Data(0);
                }
            }
            this.SetAggregateCustomPropertyZoneData(arg,aggData);
            aggData.FullID = this.PartsID.FullID;
            aggData.Insulation = this.GetAggregateInsulation();

            // Each gasket counts as one piece.
            aggData.Value = 1.0;

            return datas;
		}


        #endregion

        #region クリップ(コピー、切り取り、貼り付け)の設定

        /// <summary>
        /// 複製機能の実行。
        /// </summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            // The clone gets its state through Copy, which delegates entirely to base.Copy.
            Gasket obj = new Gasket();
            obj.Copy(this);
            return obj;
		}

		/// <summary>
		/// プロパティの値をコピーし、オプションでEntityをクローン。
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(DbEntity sourceEntity)
		{
            base.Copy(sourceEntity);
        }

		#endregion

		#region ファイル読み込み処理、書き込み処理

		/// <summary>
		/// ファイルから読み込む 
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
            base.Read(reader);
            // The data is reset to a default list with length 5.0 before reading, so a file
            // without "Width" gets 5.0 regardless of the drawing setting used by InitializeData.
            this.data = GetDataList(5.0);
            double dValue = 0;
            if(reader.ReadDouble("Width",ref dValue) == true)
            {
                // The length is stored under the key "Width", which is the same key Write uses.
                this.data[0] = dValue;
            }
        }

		/// <summary>
		/// ファイルに書き込む 
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
            base.Write(writer);
            // The key is skipped when the list is empty or its first element is null; a later Read
            // then falls back to 5.0.
            if(this.data.Count > 0 && this.data[0] != null)
            {
                double dValue = (double)(this.data[0]);
			    writer.WriteDouble("Width",dValue);
            }
		}

		#endregion

		#region 属性関連の設定関数
        /// <summary>
        /// 属性の収集。 
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ids = base.GetPropertyIDs(arg);
            // Facility.Length is always listed. The size IDs depend on end 1: W and H for a
            // rectangular size, and Phi for a round size or when end 1 or its size is missing.
            ids.Add("Facility.Length");

            ChainedItem CI = this.get_ChainedItem(1);
            if(CI != null)
            {
                FacilityItems.Size size = CI.Size;
                if(size != null && size.IsRectDuctType() == true)
                {
                    ids.Add("Route.Duct_W");
                    ids.Add("Route.Duct_H");
                }
                else
                {
                    ids.Add("Route.Duct_Phi");
                }
            }
            else
            {
                ids.Add("Route.Duct_Phi");
            }
            //追加部品属性
            return base.UnionExternalPartsPropertyIDs(ids);
		}
     
        /// <summary>
        /// 属性の編集可否状態をパブリックに入手  
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // The gasket overrides the state only when the base returns None: length and duct
            // sizes become read-only, and the two fabricate numbering IDs become editable. When
            // the base returns ReadOnly, "Parts." IDs are resolved through the external parts
            // state with ReadOnly as the default. Any other state passes through unchanged.
            PropertyState ret = base.GetPropertyState(propertyID);
            if(ret == PropertyState.None)
            {
                if(propertyID == "Facility.Length")
                {
                    return PropertyState.ReadOnly;
                }
                if(propertyID == "Route.Duct_W")
                {
                    return PropertyState.ReadOnly;
                }
                if(propertyID == "Route.Duct_H")
                {
                    return PropertyState.ReadOnly;
                }
                if(propertyID == "Route.Duct_Phi")
                {
                    return PropertyState.ReadOnly;
                }
                if(propertyID == "Fabricate.NumberingFabricateName")
                {
                    return PropertyState.Normal;
                }
                if(propertyID == "Fabricate.NumberingFabricateNumber")
                {
                    return PropertyState.Normal;
                }
            }
            else if(ret == PropertyState.ReadOnly)
            {
                if(propertyID.StartsWith("Parts.") == true)
                {
                    ret = base.GetExternalPartsPropertyState(propertyID,PropertyState.ReadOnly);
                }
            }
            return ret;
		}
		#endregion

		#region 補助点、つかみ点の作成 

		/// <summary>
		/// トラッカーの作成 
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Trackers exist only on a route surface, and even there the collection is empty, so
			// the gasket offers no grips.
			if(drawingSurface.Type != DrawingSurfaceType.Route)
			{
				return null;
			}
			return new Trackers();
        }

        /// <summary>
        /// 参照点（つなぎ点など）を求める 
        /// </summary>
        /// <param name="drawingSurface"></param>
        /// <returns></returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
			// Search points exist only on a route surface, one for each chained end with
			// ConnectEnd set. For example, end 2 yields "ChipConnectPoint2", which
			// GetConnectPointNo maps back to 2.
			if(drawingSurface.Type != DrawingSurfaceType.Route)
			{
				return null;
			}
            SearchPoints searchPoints = new SearchPoints();
            foreach(ChainedItem chain in items.Dictionary.Values)
            {
                if(chain.ConnectEnd == true)
                {
                    searchPoints.AddPoint("ChipConnectPoint" + chain.No,chain.Point,drawingSurface);
                }
            }
            return searchPoints;
        }
		#endregion
     
        /// <summary>
		/// 同じ図面内において、判定する種別同士が限定される 
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool IsNearShape(Entity entity)
		{
			// Only another Gasket can match. After the base shape test passes, the two lengths
			// must also agree within Calc.IsNearValue; when this gasket's data is empty, the
			// lengths are not compared.
			Gasket entityFacility = entity as Gasket;
			if(entityFacility == null)
			{
				return false;
			}
            if(base.IsNearShape(entity) == false)
            {
                //共通判定に失敗した。　
                return false;
            }
			if(this.Data.Count > 0)
			{
				double dvalue = ((double)entityFacility.data[0]);
				if(Calc.IsNearValue(((double)data[0]),dvalue) == false)
				{
					return false;
				}
			}
            return true;
		}

        public override String EntityType
        {
            get{return EntityTypeName;}
        }

        public override string ToolTipMessage
        {
            get
            {
                return base.ToolTipMessage;
            }
        }

        public override bool HideAppellationInToolTipText
        {
            get
            {
                // The appellation is hidden from the tooltip exactly when the application is in
                // plan mode.
                return Application.PlanMode;
            }
        }

        public override bool EnableAggregate
        {
            get
            {
                // Always true, so gaskets always take part in aggregation through
                // GetAggregateData.
                return true;
            }
        }
        /// <summary>
		/// 単位付きでEntity記号,内包Objectの内容を文字列で返す 
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The result is the type name followed by the length, so a length of 5 gives the type
			// name plus "(幅=5)".
			string ret = EntityTypeName;
			ret += "(幅=" + data[0] + ")";
			return ret;
        }
        #endregion

        #region ガスケット固有処理

        /// <summary>
        /// ガスケット固有の属性データを取得します。 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool GetParameterGasket(string name,ref string value)
        {
            bool ret = false;
            // GetUnfixedSizeText takes the name by ref, so it can change name before the
            // comparisons below; its returned text is passed to the duct size getters, while
            // Length ignores it.
            string unfixedText = GetUnfixedSizeText(ref name);
            if(name == "Length")
            {
                ret = true;
                double length = (double)this.get_Data(0);
                value = length.ToString();
            }
            else if(name == "Duct_W")
            {
                ret = true;
                value = this.GetDuctW(unfixedText,new short[]{1,2});
            }
            else if(name == "Duct_H")
            {
                ret = true;
                value = this.GetDuctH(unfixedText,new short[]{1,2});
            }
            else if(name == "Duct_Phi")
            {
                ret = true;
                value = this.GetDuctPhi(unfixedText,new short[]{1,2});
            }
            return ret;
        }

        /// <summary>
        /// ガスケット固有の属性データを設定します。 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool SetParameterGasket(string name,string value)
        {
            bool ret = false;
            if(name == "Length")
            {
                ret = true;
                this.set_Data(0,StringConvert.ToDouble(value));
            }
            else if(name == "Duct_W")
            {
                ret = true;
                this.SetDuctW(value,new short[]{1,2});
            }
            else if(name == "Duct_H")
            {
                ret = true;
                this.SetDuctH(value,new short[]{1,2});
            }
            else if(name == "Duct_Phi")
            {
                ret = true;
                this.SetDuctPhi(value,new short[]{1,2});
            }
            return ret;
        }

        /// <summary>
        /// ガスケットの形状を作成します。 
        /// </summary>
        /// <returns></returns>
        private Primitives.Primitives GetPrimitivesGasket()
        {
            Primitives.Primitives primitives = new Primitives.Primitives();
            // The caller reaches this only when the ends are not kinked. The normal is the unit
            // vector from end 1's point to end 2's point, and the shape starts at end 1's point
            // and extends the gasket length along that normal.
            ChainedItem chain1 = this.get_ChainedItem(1);
            ChainedItem chain2 = this.get_ChainedItem(2);
            Point normal = (chain2.Point - chain1.Point).UnitVector();
            double length = (double)data[0];
            // The size comes from end 1 only: Value1 and Value2 are used as width and height for a
            // rectangular duct, and Value1 as the diameter for a round one.
            if(chain1.Size.IsRectDuctType() == true)
            {
                //矩形
                primitives.Add("Duct",GetPrimitivesDuct(chain1.Size.Value1,chain1.Size.Value2,length,chain1.Point,normal,chain1.YVector));
            }
            else
            {
                //丸ダクト
                primitives.Add("Duct",GetPrimitivesCircleDuct(chain1.Size.Value1,length,chain1.Point,normal,chain1.YVector));
            }
            return primitives;
        }

        /// <summary>
        /// 矩形ダクトの形状を作成します。 
        /// </summary>
        private Primitive GetPrimitivesDuct(double width,double height,double length,Point lowerCenter,Point normal,Point vector)
        {
            Cube cube = new Cube();
            // Both end faces are hidden, so only the side surfaces of the sleeve are drawn.
            cube.HideShapeOfLower = true;
            cube.HideShapeOfUpper = true;
            cube.Depth = length;
            cube.ShapeOfLower.Center = lowerCenter;
            cube.ShapeOfLower.Normal = normal;
            cube.ShapeOfLower.Vector = vector;
            cube.ShapeOfLower.Width = width;
            cube.ShapeOfLower.Height = height;
            return cube;
        }

        /// <summary>
        /// 丸ダクトの形状を作成します。 
        /// </summary>
        private Primitive GetPrimitivesCircleDuct(double size,double length,Point lowerCenter,Point normal,Point vector)
        {
            Cylinder cylinder = new Cylinder();
            cylinder.HideShapeOfLower = true;
            cylinder.HideShapeOfUpper = true;
            cylinder.Depth = length;
            cylinder.ShapeOfLower.Center = lowerCenter;
            cylinder.ShapeOfLower.Normal = normal;
            cylinder.ShapeOfLower.Vector = vector;
            // Value1 is treated as the diameter, so a size of 200 gives a radius of 100.
            cylinder.ShapeOfLower.Radius = size * 0.5;
            return cylinder;
        }

        /// <summary>
        /// つなぎ情報を設定します。 
        /// </summary>
        /// <param name="chains"></param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // The state is backed up before items is replaced. Because items is reset first, any
            // count other than two leaves the gasket with no ends and only logs a debug message.
            base.Backup();
            items = new ChainedItems();
            if(chains.Count == 2)
            {
                SetChainedItemGasket(chains[1],chains[2]);
            }
            else
            {
                Application.Message.Debug("Developer","ガスケットのチェインアイテム設定がおかしい");
            }
        }

        /// <summary>
        /// ガスケットのつなぎ情報を設定します。 
        /// </summary>
        /// <param name="chain1"></param>
        /// <param name="chain2"></param>
        private void SetChainedItemGasket(ChainedItem chain1,ChainedItem chain2)
        {
            // The incoming pair is renumbered as ends 1 and 2, and CircleToRectChainedItem is
            // applied to both ends before the kink test.
            ChainedItem first = MakeChainedItem(1,chain1);
            ChainedItem second = MakeChainedItem(2,chain2);
            CircleToRectChainedItem(first,second,null,null);
            // For a straight gasket, end 2 copies end 1's size, normal and point, and then each
            // end moves by half the length along its own Vector. For example, a length of 5 gives
            // each end a Length of 2.5 and shifts its point by 2.5. Kinked ends are added exactly
            // as they were made.
            if(IsKinkChainedItem(new ChainedItem[]{first,second}) == false)
            {
                second.Size.Value1 = first.Size.Value1;
                second.Size.Value2 = first.Size.Value2;
                second.Normal = first.Normal;
                second.Point = first.Point;

                double firstLength = (double)this.get_Data(0) * 0.5;
                first.Length = firstLength;
                first.Point += first.Vector * firstLength;

                double secondLength = (double)this.get_Data(0) * 0.5;
                second.Length = secondLength;
                second.Point += second.Vector * secondLength;
            }
            items.Add(first);
            items.Add(second);
        }

        #endregion
    }
}
