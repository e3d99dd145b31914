/*
 * Describes a branch piece for a cable rack that always joins exactly two chained items, numbered
 * 1 and 2. SetChainedItem fixes where those chains sit and how long the second one is, using the
 * ShowType (Rack or Clamp) and the rack dimensions. Every drawing, height, export and wedge
 * routine then reads the positions back through items[1] and items[2]. GetPrimitives checks the
 * parts and chains first, then hands off to a Rack or Clamp builder, with a lighter solid variant
 * for interference surfaces. GetCEQFormat moves the start point 12 units along Vector on export,
 * and CEQElectric_SetParameter takes the same 12 units back off on import.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 電気線ラックスパイダ用支線自在クランプ
	/// </summary>
	[Serializable]
	public class ElRackSpBranch : ElRackParts, IDordeNoExport
	{
		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ElRackSpBranch()
			: base()
		{
		}

		#endregion

		#region オーバレイド変数

		/// <summary>
		/// ラック部の角度
		/// </summary>
		public double RackAngle
		{
			// Gives the angle between the two chains as 180 minus the angle between their vectors.
			// For example, if Math.Point.Angle returns 120 the result is 60, and for opposite
			// vectors (180) it is 0. The Clamp code treats a result near zero as the straight
			// case.
			get
			{
				double result;
				//thisの桁をつかむ
				ChainedItem baseChain = get_ChainedItem(1);

                //反対側の桁
                ChainedItem oppositeChain= get_ChainedItem(2);

                //反対側の桁が無ければ全ての角度は９０度で終了
                result=90;

                // If either chain is missing, the default of 90 set just above is kept.
                if (baseChain!=null&&oppositeChain!=null)
                {
                    result = 180 - Math.Point.Angle(baseChain.Vector, oppositeChain.Vector);
                }

                GC.KeepAlive(this);
                return result;
            }
		}


        /// <summary>
        /// Bends can have their girder position inverted only while the piece is shown as a Rack.
        /// </summary>
        public override bool CanElRackBendInvertGirderPosition
        {
            get
            {
                return ShowType==ShowTypes.Rack;
            }
        }
		/// <summary>
		/// 頂部の高さ
		/// </summary>
		public override double TopHeight
		{
			get
			{
				// The result starts at the base point's Z. It changes only when both chains exist
				// and the first chain's size is a rectangular duct type.
				Math.Point basePoint = this.BasePoint;
				double z = basePoint.Z;
				ChainedItem firstChain = this.items[1];
				ChainedItem secondChain = this.items[2];
				if (firstChain != null && secondChain != null && firstChain.Size.IsRectDuctType())
				{
                        Math.Point normal = this.Normal;
                        // When the entity normal is parallel to Z, the top is simply half the rack
                        // height above the base point.
                        if (Math.Point.IsParallel(Math.Point.ZVector, normal))
                        {
                            z = this.RackHeight * 0.5 + z;
                        }
                        else
                        {
                            Math.Point yVector = firstChain.YVector;
                            double absNormalZ = System.Math.Abs(firstChain.Normal.Z);
                            // Otherwise the code picks whichever of the first chain's Normal and
                            // YVector has the larger vertical part. It then measures half the
                            // matching rack extent along that axis, starting from the first
                            // chain's point rather than the base point.
                            if (System.Math.Abs(yVector.Z) < absNormalZ)
                            {
                                // The sign follows the normal's Z, so the offset always points
                                // upward. For example, with Normal (0,0,-1) and RackHeight 100,
                                // the offset is (0,0,-1)*100*(-0.5) = (0,0,50).
                                double normalSign;
                                if (firstChain.Normal.Z < 0.0)
                                {
                                    normalSign = -0.5;
                                }
                                else
                                {
                                    normalSign = 0.5;
                                }
                                Math.Point point3 = (firstChain.Normal * this.RackHeight) * normalSign;
                                Math.Point point4 = firstChain.Point + point3;
                                z = point4.Z;
                            }
                            else
                            {
                                Math.Point point = firstChain.YVector;
                                double yVectorSign;
                                if (point.Z < 0.0)
                                {
                                    yVectorSign = -0.5;
                                }
                                else
                                {
                                    yVectorSign = 0.5;
                                }
                                // Same idea across the width: half of RackWidth along YVector,
                                // signed so the Z offset comes out positive.
                                Math.Point point2 = (firstChain.YVector * this.RackWidth) * yVectorSign;
                                Math.Point point5 = firstChain.Point + point2;
                                z = point5.Z;
                            }
                        }
				}
				GC.KeepAlive(this);
				return z;
			}
		}


		/// <summary>
		/// 底部の高さ
		/// </summary>
		public override double BottomHeight
		{
			get
			{
				Math.Point basePoint = this.BasePoint;
				// Mirror of TopHeight, with the same conditions and the same choice of axis. Only
				// the signs are flipped, so the offset points downward.
				double z = basePoint.Z;
				ChainedItem firstChain = this.items[1];
				ChainedItem secondChain = this.items[2];
				if (firstChain != null && secondChain != null && firstChain.Size.IsRectDuctType())
				{
					Math.Point normal = this.Normal;
					if (Math.Point.IsParallel(Math.Point.ZVector, normal))
					{
						z -= this.RackHeight * 0.5;
					}
					else
					{
						Math.Point yVector = firstChain.YVector;
						double absNormalZ = System.Math.Abs(firstChain.Normal.Z);
						if (System.Math.Abs(yVector.Z) < absNormalZ)
						{
							double normalSign;
                            // Negative Normal.Z gives +0.5, so the product has a negative Z
                            // component. With Normal (0,0,-1) and RackHeight 100 that is
                            // (0,0,-50).
                            if (firstChain.Normal.Z < 0.0)
                            {
                                normalSign = 0.5;
                            }
                            else
                            {
                                normalSign = -0.5;
                            }
							Math.Point point3 = (firstChain.Normal * this.RackHeight) * normalSign;
							Math.Point point4 = firstChain.Point + point3;
							z = point4.Z;
						}
						else
						{
							Math.Point point = firstChain.YVector;
							double yVectorSign;
							// Again the sign is inverted relative to TopHeight, so half of
							// RackWidth along YVector lowers Z.
							if (point.Z < 0.0)
							{
								yVectorSign = 0.5;
							}
							else
							{
								yVectorSign = -0.5;
							}
							Math.Point point2 = (firstChain.YVector * this.RackWidth) * yVectorSign;
							Math.Point point5 = firstChain.Point + point2;
							z = point5.Z;
						}
					}
				}
				GC.KeepAlive(this);
				return z;
			}
		}

		#endregion

		#region インターフェース( IDordeNoExport )メンバ
		/// <summary>
		/// スパイダ＋データ出力用：物体の座標
		/// </summary>
		public virtual Math.Point DordeNoBasePoint
		{
			get
			{
				Math.Point result;
				// External entities report their position shifted by ExternalBasePoint. Others
				// report BasePoint unchanged.
				if (base.IsExternal)
				{
					Math.Point externalBasePoint = base.ExternalBasePoint;
					result = BasePoint + externalBasePoint;
				}
				else
				{
					result = BasePoint;
				}
				return result;
			}
		}

		/// <summary>
		/// スパイダ＋用のデータ
		/// </summary>
		/// <param name="type">出力するスパイダ＋データの種類</param>
		/// <param name="exportCurrentLayout">出力時の表示レイアウト(レイアウト専用物体出力時などにのみ使用)</param>
		/// <param name="exportCurrentViewport">出力時の表示ビュー(出力時の表示属性取得などに使用)</param>
		/// <returns>項目名の入ったコンテンツの配列</returns>
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
		{
			string[] result;
			// Only the Indication export type produces a row. Every other type returns null.
			if (type != IDordeNoExport.DordeNoExportType.Indication)
			{
				result = null;
			}
			else
			{
				// The row has ten slots. Index 0 holds the GUID, 1 the appellation, 3 the purpose
				// name (empty when there is none) and 4 the base floor name. Slots 2 and 5 to 9
				// stay null.
				string[] array = new string[10];
				array[0] = base.GUID;
				array[1] = ((FacilityEntity)this).Appellation;
				Purpose purpose = GetPurpose();
				if (purpose != null)
				{
					array[3] = purpose.Name;
				}
				else
				{
					array[3] = "";
				}
				array[4] = BaseFloorName;
				result = array;
			}
			return result;
		}

        [return:MarshalAs(UnmanagedType.U1)]
        public bool IsGirderHeightUpElRackSpBranch()
        {
            // Reads the parts data: true only when the value stored under 接続条件 equals 桁高さアップ. The
            // Rack drawing code uses this, together with an unconnected first chain, to shorten or
            // trim beams, and CEQ export skips the D1 shape fields when it is true.
            return IsEqualsPartsData("接続条件","桁高さアップ");
        }
		#endregion

		#region オーバーライドエンティティ

        /// <summary>
        /// 集計できるエンティティであればtrue
        /// </summary>
        public override bool EnableAggregate
        {
            get { return true; }
        }

        /// <summary>
        /// 集計データを作成
        /// </summary>
        /// <param name="arg">集計アーギュメント</param>
        /// <param name="aggregateFile">集計プロパティファイル</param>
        /// <returns>集計データの配列</returns>
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // The aggregation is skipped with null when an aggregate file is given but has no
            // ElRack group. A null aggregateFile does not stop aggregation.
            string electricSize1 = null;
            string electricSize2 = null;
            string electricSize3 = null;
            string groupKey = "ElRack";

            if (aggregateFile != null && aggregateFile.ContainsGroupKey(groupKey)==false)
            {
                GC.KeepAlive(this);
                return null;
            }

            // The result always holds exactly one electric record, which counts this piece as one
            // item (Value is 1.0).
            AggregateData[] collectDatas = new AggregateData[1];

            AggregateDataElectric collectDataElectric = new AggregateDataElectric();

            collectDatas[0] = collectDataElectric;

            //集計品名
            collectDataElectric.AssortGroup = GetAggregateGroupName("Electric", groupKey);

            //レイヤ
            Layer layer = base.FindLayer(LayerID);
            // If the layer cannot be found, the layer name stays empty.
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }
            collectDataElectric.Layer = layerName;

            //グループキー
            collectDataElectric.GroupKey = "ElRack";

            //配線材料
            collectDataElectric.WiringMaterial = GetPropertyValue("拾い集計_材料");
            // Rack pieces get their size text from the parameters ElRackW1, ElRackW2 and ElRackH.
            // Other show types use FormatedSize.
            if (this.ShowType == ShowTypes.Rack)
			{
				collectDataElectric.ItemCategory = GetPartsIDLanguageTranslateText("Facility.ElRackSpBranch.TRack");
                // The locals are reset to null before each GetParameter call. Any parameter left
                // unset then concatenates as an empty string.
                electricSize1=null;
                electricSize2=null;
                electricSize3 =null;
               
                this.GetParameter("ElRackW1", ref electricSize1);
				this.GetParameter("ElRackW2", ref electricSize2);
				this.GetParameter("ElRackH", ref electricSize3);
				string text = electricSize1;
				string firstWidthMark = "W×";

				string firstHeight = electricSize3;
				string heightDash = "H-";

				string secondWidth = electricSize2;
				string secondWidthMark = "W×";

				string secondHeight = electricSize3;
				string heightMark = "H";
				// The text has the form W1×H-W2×H. For example, W1=300, W2=200 and H=100 give
				// "300W×100H-200W×100H".
				collectDataElectric.SizeElectric = text + firstWidthMark + firstHeight + heightDash + secondWidth + secondWidthMark + secondHeight + heightMark;
			}
			else
			{
				collectDataElectric.ItemCategory = GetPartsIDLanguageTranslateText("Facility.ElRackSpBranch.Multi");
				collectDataElectric.SizeElectric = FormatedSize;
			}
            collectDataElectric.ElectricMaterial = GetAggregateElectricMaterial();
            collectDataElectric.Floor = BaseFloorAggregate;

            // Zone and custom property data are filled in before Value is set and the array is
            // returned.
            this.SetAggregateCustomPropertyZoneData(arg, collectDataElectric);   
            collectDataElectric.Value = 1.0;
            GC.KeepAlive(this);
            return collectDatas;
        }

        

		/// <summary>
		/// デリート部分含めて正確に複製を行います。
		/// </summary>
		/// <returns></returns>
		public override DbEntity Clone()
		{
			// Builds a fresh instance and lets Copy transfer all state from this one.
			ElRackSpBranch sp = new ElRackSpBranch();
			sp.Copy(this);
			return sp;
		}

		/// <summary>
		/// プリミティブを取得
		/// </summary>
		/// <returns>プリミティブ</returns>
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
            // The question-mark placeholder is drawn in several cases: no parts item, a parts item
            // with no parts and no property data, a missing chain, question parts, or a chain
            // whose Value1 is smaller than its Value2.
            PartsItem partsItem = GetPartsItem();
            if (partsItem == null)
            {
                GC.KeepAlive(this);
                return GetQuestionPrimitives(drawingSurface);
            }

            if (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas())
            {
                GC.KeepAlive(this);
                return GetQuestionPrimitives(drawingSurface);
            }
            
            ChainedItem firstChain = items[1];
            ChainedItem secondChain = items[2];

            if (firstChain == null || secondChain == null || IsQuestionParts(firstChain, secondChain))
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            Primitives.Primitives result = null;
            // These are the same size checks that make SetChainedItem give both chains zero
            // length.
            if (firstChain.Size.Value1 < firstChain.Size.Value2 || secondChain.Size.Value1 < secondChain.Size.Value2)
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            // Interference surfaces get simplified solid shapes. All other surfaces get the full
            // drawing with isHidden set to false.
            ShowTypes showType = ShowType;
            switch (showType)
            {
                case ShowTypes.Rack:
                    {
                        if (drawingSurface.Type == DrawingSurfaceType.Interference)
                        {
                            result = GetPrimitivesInterferenceRack();
                        }
                        else
                        {
                            result = GetPrimitivesRack(drawingSurface, false);
                        }
                        break;
                    }
                case ShowTypes.Clamp:
                    {
                        if (drawingSurface.Type == DrawingSurfaceType.Interference)
                        {
                            result = GetPrimitivesInterferencesClamp();
                        }
                        else
                        {
                            result = GetPrimitivesClamp(drawingSurface, false);
                        }
                        break;
                    }
            }
            // A ShowType other than Rack or Clamp leaves result null, which also falls back to the
            // placeholder.
            if (result == null)
            {
                return GetQuestionPrimitives(drawingSurface);
            }
            // In debug mode, when the named debug flag is on and the surface is not an
            // interference surface, the interference solids are overlaid on the drawing.
            if (Application.Debug && Application.get_Debug("田村") && drawingSurface.Type != DrawingSurfaceType.Interference)
            {
                InterferenceItem item = GetInterferenceItem(null, false, false);
                if (item != null)
                {
                    using (List<Primitive>.Enumerator enumerator = item.Primitives.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            do
                            {
                                Primitive primitive = enumerator.Current;
                                // Overlay primitives are drawn with pen colour 3. Each one gets a
                                // key made from "prim" and the collection's current count.
                                primitive.SetPenColor(3);
                                string key = "prim";
                                result.Add(key + result.Count, primitive);
                            }
                            while (enumerator.MoveNext());
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }


		/// <summary>
		/// 削除表示時のプリミティブの取得
		/// </summary>
		/// <returns>プリミティブの配列</returns>
		public override Primitives.Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
		{
            // Nothing is drawn when the surface has hide areas that apply to this entity.
            if (drawingSurface != null && ContainsHideAreas(drawingSurface))
            {
                return null;
            }
			// Hidden drawing uses the same builders as normal drawing, but with isHidden set to
			// true. This adds filler solids of child-beam height.
			if (this.ShowType == ShowTypes.Rack)
			{
				return this.GetPrimitivesRack(drawingSurface,true);
			}
			if (this.ShowType == ShowTypes.Clamp)
			{
				return this.GetPrimitivesClamp(drawingSurface,true);
			}
			return null;
		}

		
		/// <summary>
		/// プロパティ名のリストを取得
		/// </summary>
		/// <returns>プロパティ名のリスト</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// In Clamp mode the Parts.半径 property is removed from the list. External parts
			// property IDs are then merged in.
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			if (this.ShowType == ShowTypes.Clamp)
			{
				propertyIDs.Remove("Parts.半径");
			}
			GC.KeepAlive(this);
			return base.UnionExternalPartsPropertyIDs(propertyIDs);
		}


		/// <summary>
		/// プロパティの状態を取得
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティの状態</returns>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState propertyState = base.GetPropertyState(propertyID);
			if (propertyState == PropertyState.Normal)            {
                if (this.ShowType == ShowTypes.Clamp && propertyID == "Parts.半径")
				{
					propertyState = PropertyState.Normal;
				}
			}
			else if (propertyState == PropertyState.ReadOnly && propertyID.StartsWith("Parts."))
			{
				propertyState = base.GetExternalPartsPropertyState(propertyID, propertyState);
			}
			return propertyState;
		}
		
		/// <summary>
		/// チェインアイテムの設定
		/// </summary>
		/// <param name="chains">チェインアイテム</param>
		public override void SetChainedItem(ChainedItems chains)
		{
			// Backup runs before items is replaced. The new collection stays empty unless exactly
			// two chains are supplied.
			this.Backup();
			this.items = new ChainedItems();
			if (chains.Count == 2)
			{
				ChainedItem firstChain = this.MakeChainedItem(chains, 1);
				ChainedItem secondChain = this.MakeChainedItem(chains, 2);
				firstChain.No = 1;
				secondChain.No = 2;
				// If the chains are bad (Value1 smaller than Value2 on either chain, or question
				// parts), both are still added but with zero length. GetPrimitives later draws
				// them as the placeholder.
				if (firstChain.Size.Value1 < firstChain.Size.Value2 || secondChain.Size.Value1 < secondChain.Size.Value2 || IsQuestionParts(new ChainedItem[]
				{
					firstChain,
					secondChain
				}))
				{
					firstChain.Length = 0.0;
					secondChain.Length = 0.0;
				}
				else
				{
					// The second chain takes over the first chain's size, so both ends share one
					// cross-section.
					secondChain.Size.Copy(firstChain.Size);
					double item = 0.0;
					ShowTypes showType = ShowType;
					switch (showType)
					{
						case ShowTypes.Rack:
							{
								// The Rack length is the straight run plus beam width plus bend
								// radius. For example, straight 100, beam 40 and radius 50 give
								// 190.
								double bendLength = this.BeamWidth + this.RackRadius;
								item = this.RackStraightLength + bendLength;
								break;
							}
						case ShowTypes.Clamp:
							{
								// skewAngle is the branch's offset from perpendicular. A 60° rack angle
								// gives 90 - 60 = 30°. At a rack angle of 90 the tangent is 0 and
								// the division below goes to infinity.
								double skewAngle = 90.0 - (180.0 - Math.Point.Angle(firstChain.Vector, secondChain.Vector));
								double skewSin = System.Math.Sin(Angle.ToRadian(skewAngle));
								double skewTan = System.Math.Tan(Angle.ToRadian(skewAngle));
								// Clamp worked example: RackAngle 60 gives skew 30, sin 0.5 and
								// tan about 0.577. With straight 100 the length is 200. Adding
								// half the beam (40/2=20) gives 220. With Value1 300 the half
								// width is 150, so (150-20)/0.577 ≈ 225.2 is added, for about
								// 445.2 in total.
								item = this.RackStraightLength / skewSin;
								item = this.BeamWidth * 0.5 + item;
								double halfWidth = secondChain.Size.Value1 * 0.5;
								item = (halfWidth - this.BeamWidth * 0.5) / skewTan + item;
								break;
							}
					}
					// The first chain's point is replaced by the result of Math.Plane.Project on
					// BasePoint with the first chain's vector and point.
					Math.Point point = Math.Plane.Project(this.BasePoint, firstChain.Vector, firstChain.Point);
					firstChain.Point = point;
					// The second chain is pushed out along its own vector by the computed length,
					// and that length is stored as well. The drawing code measures back from this
					// moved point.
					Math.Point point2 = secondChain.Vector * item;
					secondChain.Point.op_AdditionAssignment(point2);
					secondChain.Length = item;
				}
				this.items.Add(firstChain);
				this.items.Add(secondChain);
			}
			else
			{
				Application.Message.Debug("ElRackSpBranchのチェインアイテム設定がおかしい");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 端点ノードの作成
		/// </summary>
		/// <param name="drawingSurface">描画サーフェス</param>
		/// <returns>端点ノード</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Search points are built only for FullDesign surfaces, and only while both chains
			// exist.
			if (drawingSurface.Type != DrawingSurfaceType.FullDesign)
			{
				GC.KeepAlive(this);
				return null;
			}
			SearchPoints searchPoints = base.CreateSearchPoints(drawingSurface);
			ChainedItem firstChainedItem = this.items[1];
			ChainedItem secondChainedItem = this.items[2];
			if (firstChainedItem != null && secondChainedItem != null)
			{
				return searchPoints;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 近接している形状であれば true
		/// </summary>
		/// <param name="entity">対象形状</param>
		/// <returns>近接していれば true</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			// Shapes count as near only when the other entity is also this type, the base check
			// passes, width, height and straight length match, ShowType is the same, and (for Rack
			// only) the bend radius matches.
			ElRackSpBranch elRackSpBranch = entity as ElRackSpBranch;
			if (elRackSpBranch == null)
			{
				return false;
			}
			if (!base.IsNearShape(entity))
			{
				return false;
			}
			if (!Math.Calc.IsNearValue(this.RackWidth, elRackSpBranch.RackWidth))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Math.Calc.IsNearValue(this.RackHeight, elRackSpBranch.RackHeight))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.ShowType != elRackSpBranch.ShowType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.ShowType == ShowTypes.Rack && !Math.Calc.IsNearValue(this.RackRadius, elRackSpBranch.RackRadius))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Math.Calc.IsNearValue(this.RackStraightLength, elRackSpBranch.RackStraightLength))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		#endregion

		#region プライベートメソッド

		/// <summary>
		/// ラック用のプリミティブの作成
		/// </summary>
		/// <param name="drawingSurface">ビュー情報</param>
		/// <param name="isHidden">隠れエンティティの場合は true</param>
		/// <returns>Primitive[]</returns>
		private Primitives.Primitives GetPrimitivesRack(IDrawingSurface drawingSurface, bool isHidden)
		{
            Primitives.Primitives primitives = new Primitives.Primitives();
            ChainedItem firstChain = this.items[1];
            ChainedItem secondChain = this.items[2];
			FacilityEntity.DisplayLevelFlag displayLevelFlag;
			// Calc surfaces always use Normal detail. Other surfaces use the display level set for
			// their viewport.
			if (drawingSurface.Type == DrawingSurfaceType.Calc)
			{
				displayLevelFlag = FacilityEntity.DisplayLevelFlag.Normal;
			}
			else
			{
				displayLevelFlag = get_DisplayLevel(drawingSurface.ViewportID);
			}

			double beamWidth = BeamWidth;
			if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
			{
				// At reduced detail the beam becomes a thin line whose thickness depends on the
				// view scale. For example, a TransformScale of 0.1 gives a beam width of 0.1.
				beamWidth = 0.01 / drawingSurface.TransformScale;
			}

            CubeBend bend = new CubeBend();
            // Two 90° bends form the side beams. Each is centred at the second chain's point and
            // shifted sideways by (RackWidth - beamWidth)/2, so the beam's outer face lines up
            // with the rack edge. For example, width 300 and beam 40 give a shift of 130.
            bend.ShapeOfLower.Center = secondChain.Point;
            bend.ShapeOfLower.Normal = -this.Vector;
            bend.ShapeOfLower.Vector = -this.YVector;
            bend.ShapeOfLower.Center.op_AdditionAssignment(this.YVector * ((this.RackWidth - beamWidth) * 0.5));
            bend.StraightOfLower = this.RackStraightLength;
            bend.StraightOfUpper = this.RackStraightLength;
            bend.Deflection = this.RackRadius + beamWidth * 0.5;
            if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
            {
                // At reduced detail, a girder-height-up piece whose first chain is not at a
                // connected end keeps the plain radius. Any other piece instead has its lower
                // straight run lengthened by one beam width.
                if (IsGirderHeightUpElRackSpBranch() && !firstChain.ConnectEnd)
                {
                    bend.Deflection = RackRadius;
                }
                else
                {
                    bend.StraightOfLower = BeamWidth + bend.StraightOfLower;
                }
            }
            bend.Theta = 90.0;
            bend.ShapeOfLower.Height = this.RackHeight;
            bend.ShapeOfLower.Width = beamWidth;
            // The left bend is stored as a clone because the same object is then changed for the
            // right side. The right bend is stored as is, since nothing changes it afterwards.
            primitives.Add("bendL", bend.Clone());
            bend.ShapeOfLower.Vector = this.YVector;
            bend.ShapeOfLower.Center = secondChain.Point;
            bend.ShapeOfLower.Center.op_SubtractionAssignment(this.YVector * ((this.RackWidth - beamWidth) * 0.5));
            primitives.Add("bendR", bend);
            if (isHidden || displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
            {
                // Filler solids are only drawn for hidden or reduced-detail drawing. They get
                // child-beam height when hidden and zero height otherwise.
                double fillerHeight = ChildBeamHeight;
                if (isHidden == false)
                {
                    fillerHeight = 0;
                }
                
                Math.Point point = Normal * ((RackHeight - fillerHeight) * 0.5);
                // The filler is shifted half of (RackHeight - fillerHeight) along Normal. The
                // shift is reversed when InvertGirderPositionElRack reports an inverted girder.
                if (InvertGirderPositionElRack(0.0 < Normal.Z))//逆さの場合はスタート側が逆になる・手動の位置調整が反転してしまった
                {
                    point = -point;
                }


                CubeVarious cubeVar = new CubeVarious();
                cubeVar.ShapeOfLower.Normal = -this.Vector;
                cubeVar.ShapeOfLower.Vector = this.YVector;
                // Each filler covers half the rack width and is centred a quarter width to one
                // side of the chain point. cube2 repeats it on the other side.
                cubeVar.ShapeOfLower.Center = secondChain.Point - this.YVector * this.RackWidth * 0.25 + point;
                cubeVar.Theta = 90.0;
                cubeVar.ShapeOfLower.Width = this.RackWidth * 0.5;
                cubeVar.ShapeOfLower.Height = fillerHeight;
                if (isHidden==true)
                {
                    cubeVar.WidthOfUpper = this.BeamWidth;
                    cubeVar.DeflectionOfLower = this.RackRadius + this.BeamWidth * 0.5;
                    cubeVar.DeflectionOfUpper = this.BeamWidth * 0.5 + this.RackRadius + this.RackWidth * 0.25;
                }
                else
                {
                    cubeVar.WidthOfUpper = 0.0;
                    cubeVar.DeflectionOfLower = this.RackRadius + this.BeamWidth;
                    cubeVar.DeflectionOfUpper = this.RackRadius + this.RackWidth * 0.25;
                }

                // For a girder-height-up piece with an unconnected first chain, the upper width
                // goes to zero and the lower deflection sits just inside RackRadius.
                if (IsGirderHeightUpElRackSpBranch() && !firstChain.ConnectEnd)
                {
                    cubeVar.WidthOfUpper = 0;
                    cubeVar.DeflectionOfLower = RackRadius-0.001;
                }

                cubeVar.HeightOfUpper = fillerHeight;
                cubeVar.StraightOfLower = RackStraightLength;
                cubeVar.StraightOfUpper = RackStraightLength - BeamWidth * 0.5;
                cubeVar.Type = CubeVarious.TypeFlag.JY;
                cubeVar.NoneShowPartExceptHatch = true;
                cubeVar.NoneHidePart = true;
                primitives.Add("cube1", cubeVar.Clone());
                cubeVar.ShapeOfLower.Vector = -this.YVector;
                cubeVar.ShapeOfLower.Center = secondChain.Point  +  this.YVector * this.RackWidth * 0.25 + point;
                primitives.Add("cube2", cubeVar.Clone());
            }
			Math.Point point2=new Math.Point();
			// point2 sets the height offset of the cross beam. It is +RackHeight/2 along Normal
			// when inverted, -RackHeight/2 at reduced detail, and otherwise -(RackHeight/2 -
			// ChildBeamHeight), so the beam sits within the rack height.
			if (InvertGirderPositionElRack(0.0 < Normal.Z))//反転されていて
			{
				point2 = this.Normal * (this.RackHeight * 0.5);
			}
			else
			{
				if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
				{
					point2 = -this.Normal * (this.RackHeight * 0.5);
				}
				else
				{
					Math.Point point3 = this.Normal * (this.RackHeight * 0.5 - this.ChildBeamHeight);
					point2 = -point3;
				}
			}
			if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.MoreSimple)
			{
				// The cross beam runs between the side beams, so its width is RackWidth minus two
				// beam widths. It sits one straight length back from the chain point. MoreSimple
				// detail skips it and draws lines instead.
				Cube cube = new Cube();
				cube.ShapeOfLower.Normal = this.Normal;
				cube.ShapeOfLower.Vector = this.YVector;
				Math.Point point3 = this.Vector * this.RackStraightLength;
				Math.Point point4 = secondChain.Point - point3;
				Math.Point point5 = point2;
				cube.ShapeOfLower.Center = point4 - point5;
				cube.ShapeOfLower.Width = this.RackWidth - beamWidth * 2.0;
				if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
				{
					cube.ShapeOfLower.Height = 0.0;
					cube.Depth = 0.0;
				}
				else
				{
					cube.ShapeOfLower.Height = this.ChildBeamWidth;
					cube.Depth = this.ChildBeamHeight;
				}
				primitives.Add("cubeR1", this.ConvertDisplayLevelPrimitiveForBeam(displayLevelFlag, cube));
				if (displayLevelFlag == FacilityEntity.DisplayLevelFlag.Normal)
				{
					// The widths of the leaning cross piece come from circle geometry. For
					// example, R=50 and B=40 give d=8100 and halfChord = √5600 ≈ 74.83, so a ≈
					// -24.83 and the lower width is RackWidth - 49.66.
					double d = this.RackRadius + this.BeamWidth;
					d *= d;
					double halfChord = System.Math.Sqrt(d - this.RackRadius * this.RackRadius);
					double a = this.RackRadius - halfChord;
					double upperOffset = -this.BeamWidth;
					// The upper offset defaults to minus the beam width. It is recomputed only
					// when the radius exceeds the child beam width. For example, with
					// ChildBeamWidth 20 the inner radius is 30, b = √7200 ≈ 84.85, and the upper
					// offset is ≈ -34.85.
					if (this.RackRadius > this.ChildBeamWidth)
					{
						double innerRadius = this.RackRadius - this.ChildBeamWidth;
						double b = System.Math.Sqrt(d - (this.RackRadius - this.ChildBeamWidth) * innerRadius);
						upperOffset = this.RackRadius - b;
					}
					CubeLean cubeLean = new CubeLean();
					cubeLean.ShapeOfLower.Normal = this.Vector;
					cubeLean.ShapeOfLower.Vector = this.YVector;
					Math.Point point6 = this.Vector * (this.RackRadius + this.RackStraightLength);
					Math.Point point7 = secondChain.Point - point6;
					Math.Point point8 = point2;
					point7 -= point8;
					cubeLean.ShapeOfLower.Center = point7;
					// The lean piece is lifted half a child-beam height along Normal from the rung
					// position set by point2.
					cubeLean.ShapeOfLower.Center.op_AdditionAssignment(this.Normal * (this.ChildBeamHeight * 0.5));
					cubeLean.ShapeOfLower.Width = this.RackWidth + a * 2.0;
					cubeLean.WidthOfUpper = this.RackWidth + upperOffset * 2.0;
					cubeLean.ShapeOfLower.Height = this.ChildBeamHeight;
					cubeLean.HeightOfUpper = this.ChildBeamHeight;
					cubeLean.Depth = this.ChildBeamWidth;
					primitives.Add("cubeR2", cubeLean.Clone());
				}
				else
				{
					// At reduced detail the cross beam becomes a single line. Its width is
					// RackWidth2 plus twice the shortfall of the arc's half-chord. For example,
					// R=50, ChildBeamWidth 20 and B=40 give chordDistance 0, d2=50 and no
					// widening.
					double halfChildBeam = this.ChildBeamWidth * 0.5;
					double innerDistance = this.RackRadius - halfChildBeam;
					double chordDistance = innerDistance - this.BeamWidth;
					if (IsGirderHeightUpElRackSpBranch() && !firstChain.ConnectEnd)
					{
						chordDistance += BeamWidth;
					}
					// This is the half-chord of the arc at distance chordDistance from its centre. chordDistance
					// must not exceed RackRadius, or Sqrt returns NaN.
					double d2 = System.Math.Sqrt(System.Math.Pow(this.RackRadius, 2.0) - System.Math.Pow(chordDistance, 2.0));
					double chordWidening = (this.RackRadius - d2) * 2.0;
					double lineWidth = this.RackWidth2 + chordWidening;
					Primitives.Line line = new Primitives.Line();
					Math.Point point9 = this.YVector * lineWidth / 2.0;
					Math.Point point10 = this.Vector;
					double item = this.RackRadius + this.RackStraightLength;
					Math.Point point11 = point10 * (item - this.ChildBeamWidth * 0.5);
					Math.Point point12 = point11;
					Math.Point point13 = secondChain.Point;
					Math.Point point14 = point13 - point12;
					Math.Point point15 = point9;
					Math.Point point16 = point14 + point15;
					Math.Point point17 = point2;
					Math.Point r = point16 - point17;
					// The line ends sit at ±lineWidth/2 along YVector. They lie (R + straight -
					// ChildBeamWidth/2) back along Vector from the chain point, shifted by
					// -point2.
					line.Shape.S = r;
					Math.Point point18 = this.YVector * lineWidth / 2.0;
					Math.Point point19 = this.Vector;
					double item2 = this.RackRadius + this.RackStraightLength;
					Math.Point point20 = point19 * (item2 - this.ChildBeamWidth * 0.5);
					Math.Point point21 = point20;
					Math.Point point22 = secondChain.Point;
					Math.Point point23 = point22 - point21;
					Math.Point point24 = point18;
					Math.Point point25 = point23 - point24;
					Math.Point point26 = point2;
					Math.Point r2 = point25 - point26;
					line.Shape.E = r2;
					primitives.Add("lineR2", line.Clone());
				}
			}
			else
			{
				double item3 = this.RackRadius + this.RackStraightLength;
				// MoreSimple detail uses two lines. lineS is drawn first, lying a little less than
				// beam + radius + straight back along Vector, with one beam width less for a
				// girder-height-up piece whose first chain is unconnected.
				double lineLength = this.BeamWidth + item3 - 0.001;
				if (IsGirderHeightUpElRackSpBranch() && !firstChain.ConnectEnd)
				{
					lineLength -= BeamWidth;
				}

				Primitives.Line line2 = new Primitives.Line();
				Math.Point point27 = this.YVector;
				double halfRackWidth = this.RackWidth * 0.5;
				double item4 = this.RackRadius + halfRackWidth;
				// Both ends of lineS are placed (straight + R + RackWidth/2) to either side along
				// YVector.
				Math.Point point28 = point27 * (this.RackStraightLength + item4);
				Math.Point point29 = point28;
				Math.Point point30 = this.Vector;
				Math.Point point31 = point30 * lineLength;
				Math.Point point32 = point31;
				Math.Point point33 = secondChain.Point;
				Math.Point point34 = point33 - point32;
				Math.Point point35 = point29;
				Math.Point point36 = point34 + point35;
				Math.Point point37 = point2;
				Math.Point s = point36 - point37;
				line2.Shape.S = s;
				Math.Point point38 = this.YVector;
				double halfWidth = this.RackWidth * 0.5;
				double item5 = this.RackRadius + halfWidth;
				Math.Point point39 = point38 * (this.RackStraightLength + item5);
				Math.Point point40 = point39;
				Math.Point point41 = this.Vector;
				Math.Point point42 = point41 * lineLength;
				Math.Point point43 = point42;
				Math.Point point44 = secondChain.Point;
				Math.Point point45 = point44 - point43;
				Math.Point point46 = point40;
				Math.Point point47 = point45 - point46;
				Math.Point point48 = point2;
				Math.Point e = point47 - point48;
				line2.Shape.E = e;
				primitives.Add("lineS", line2);
				Primitives.Line line3 = new Primitives.Line();
				// lineE crosses the rack just behind the chain point. It runs 0.001 back along
				// Vector and reaches 0.001 past each half width.
				Math.Point point49 = this.YVector * (this.RackWidth * 0.5 + 0.001);
				Math.Point point50 = this.Vector * 0.001;
				Math.Point point51 = secondChain.Point - point50;
				Math.Point point52 = point51 + point49;
				Math.Point point53 = point2;
				Math.Point s2 = point52 - point53;
				line3.Shape.S = s2;
				Math.Point point54 = this.YVector * (this.RackWidth * 0.5 + 0.001);
				Math.Point point55 = this.Vector * 0.001;
				Math.Point point56 = secondChain.Point - point55;
				Math.Point point57 = point56 - point54;
				Math.Point point58 = point2;
				Math.Point e2 = point57 - point58;
				line3.Shape.E = e2;
				primitives.Add("lineE", line3);
			}
			GC.KeepAlive(this);
			return primitives;
		}
		
		/// <summary>
		/// クランプ用のプリミティブの作成
		/// </summary>
		/// <param name="isHidden">隠れエンティティの場合は true</param>
		/// <returns>Primitive[]</returns>
		private Primitives.Primitives GetPrimitivesClamp(IDrawingSurface drawingSurface, bool isHidden)
		{
            

			Primitives.Primitives primitives = new Primitives.Primitives();
			ChainedItem firstChain = this.items[1];
            ChainedItem secondChain = this.items[2];
			FacilityEntity.DisplayLevelFlag displayLevelFlag;
			if (drawingSurface.Type == DrawingSurfaceType.Calc)
			{
				displayLevelFlag = FacilityEntity.DisplayLevelFlag.Normal;
			}
			else
			{
				displayLevelFlag = get_DisplayLevel(drawingSurface.ViewportID);
			}

			double beamWidth = BeamWidth;
			// point is whichever of ±secondChain.YVector gives Math.Point.Valvavan a positive sign
			// with the direction from the first chain to the second. Everything below is laid out
			// relative to that side.
			Math.Point point = default(Math.Point);
			Math.Point point2 = secondChain.Point  - firstChain.Point;
			Math.Point p = point2.UnitVector();
			double sideDot = Math.Point.Valvavan(p, secondChain.YVector);
			if (sideDot > 0.0)
			{
				point = secondChain.YVector;
			}
			else
			{
				point = -secondChain.YVector;
			}
			// A RackAngle near zero means the chains run straight through. Both beams are then
			// plain cubes, whose depth is the straight length plus half a beam.
			if (Math.Calc.IsNearZero(RackAngle))
			{
				// At reduced detail the side offset uses a beam width of zero, so the cubes are
				// centred at exactly ±RackWidth/2. The width and depth still come from BeamWidth.
				if (displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
				{
					beamWidth = 0.0;
				}
				Cube cube = new Cube();
				cube.ShapeOfLower.Normal = -secondChain.Vector;
				cube.ShapeOfLower.Vector = -point;
				cube.Depth = this.RackStraightLength + this.BeamWidth * 0.5;
				Math.Point point3 = point * (this.RackWidth * 0.5 - beamWidth * 0.5);
				Math.Point center = secondChain.Point + point3;
				cube.ShapeOfLower.Center = center;
				cube.ShapeOfLower.Width = beamWidth;
				cube.ShapeOfLower.Height = this.RackHeight;
				primitives.Add("cube1", cube.Clone());
				Math.Point point4 = point * (this.RackWidth * 0.5 - beamWidth * 0.5);
				Math.Point point5 = secondChain.Point - point4;
				cube.ShapeOfLower.Center = point5;
				primitives.Add("cube2", cube.Clone());
			}
			else
			{
				// For angled chains each beam is a YX-type varied cube turned by RackAngle. The
				// first is centred (RackWidth - BeamWidth)/2 toward point.
				CubeVarious cubeVar = new CubeVarious();
				cubeVar.ShapeOfLower.Normal = -secondChain.Vector;
				cubeVar.ShapeOfLower.Vector = -point;
				cubeVar.DeflectionOfLower = this.BeamWidth * 0.5;
				cubeVar.DeflectionOfUpper = this.RackStraightLength;
				cubeVar.Theta = this.RackAngle;
				cubeVar.Type = CubeVarious.TypeFlag.YX;
				double halfWidth = this.RackWidth * 0.5;
				double beamOffset = halfWidth - this.BeamWidth * 0.5;
				Math.Point point6 = point * beamOffset;
				Math.Point center2 = secondChain.Point + point6;
				cubeVar.ShapeOfLower.Center = center2;
				cubeVar.ShapeOfLower.Width = this.BeamWidth;
				cubeVar.ShapeOfLower.Height = this.RackHeight;
				cubeVar.WidthOfUpper = this.BeamWidth;
				cubeVar.HeightOfUpper = this.RackHeight;
				if (displayLevelFlag == FacilityEntity.DisplayLevelFlag.Normal)
				{
					primitives.Add("cube1", cubeVar.Clone());
				}
				else
				{
					// At reduced detail the first beam becomes a 0.01-wide sliver. The code takes
					// the left corners of the lower pass, bend and upper pass and maps them into
					// the lower face's plane. The ratio of the lower-pass-to-bend distance over
					// the full path length is used to interpolate the pass tops. The rebuilt bend
					// point is then measured against lower-face edge 1 to get the sliver's lower
					// deflection.
					Math.Point edge = cubeVar.ShapeOfLower.get_Edge(1);
					Math.Point edgeLower = default(Math.Point);
					Math.Rectangle shapeOfPassLower = cubeVar.ShapeOfPassLower;
					Math.Rectangle shapeOfPassUpper = cubeVar.ShapeOfPassUpper;
					Math.Rectangle shapeOfBend = cubeVar.ShapeOfBend;
					Math.Matrix matrix = Math.Matrix.ToPlane(cubeVar.ShapeOfLower.YVector, cubeVar.ShapeOfLower.Vector);
					Math.Point point7 = shapeOfBend.Left * matrix;
					Math.Point left = shapeOfPassLower.Left * matrix;
					Math.Point p2 = shapeOfBend.Left * matrix;
					Math.Point left2 = shapeOfPassUpper.Left * matrix;
					double pathLength = left2.DistanceXY(p2) + left.DistanceXY(point7);
					Math.Point p3 = shapeOfBend.Left * matrix;
					Math.Point left3 = shapeOfPassLower.Left * matrix;
					double pathRatio = left3.DistanceXY(p3) / pathLength;
					Math.Point yVector = cubeVar.ShapeOfLower.YVector;
					Math.Point top = shapeOfPassLower.Top;
					Math.Point point8 = (shapeOfPassUpper.Top - top) * pathRatio;
					double yOffset = Math.Point.Valvavan(top + point8, yVector);
					double alongOffset = Math.Point.Valvavan(shapeOfBend.Left,cubeVar.ShapeOfLower.Vector);
					double valvavan = Math.Point.Valvavan(shapeOfBend.Left, cubeVar.ShapeOfLower.Normal);
					Math.Point point9 = cubeVar.ShapeOfLower.Normal * valvavan;
					Math.Point point10 = cubeVar.ShapeOfLower.YVector * yOffset;
					edgeLower = cubeVar.ShapeOfLower.Vector * alongOffset + point10 + point9;
					Math.Point p4 = edge - edgeLower;
					double lowerDeflection = p4.Length();
					CubeVarious cubeVar2 = new CubeVarious();
					cubeVar2.Copy(cubeVar);
					Math.Point val = point * this.BeamWidth * 0.5;
					cubeVar2.ShapeOfLower.Center.op_AdditionAssignment(val);
					cubeVar2.ShapeOfLower.Width = 0.01;
					cubeVar2.WidthOfUpper = 0.01;
					cubeVar2.DeflectionOfLower = lowerDeflection;
					// The sliver's upper deflection is trimmed by tan(RackAngle/2) times half the
					// beam width. For example, angle 60 and beam 40 give tan 30° * 20 ≈ 11.5.
					double a = this.RackAngle * 0.5;
					double halfBeam = this.BeamWidth * 0.5;
					double upperTrim = System.Math.Tan(Angle.ToRadian(a)) * halfBeam;
					cubeVar2.DeflectionOfUpper = this.RackStraightLength - upperTrim;
					primitives.Add("cube1", cubeVar2.Clone());
				}
				// The second beam moves to the opposite side, and its lower deflection grows by
				// (RackWidth - BeamWidth)·tan(RackAngle). For example, angle 30, width 300 and
				// beam 40 give 260·0.577 ≈ 150.1 extra.
				double tangent2 = System.Math.Tan(Angle.ToRadian(this.RackAngle));
				double halfRackWidth = this.RackWidth * 0.5;
				Math.Point point11 = point * (halfRackWidth - this.BeamWidth * 0.5);
				Math.Point center3 = secondChain.Point - point11;
				cubeVar.ShapeOfLower.Center = center3;
				double widthDeflection = (this.RackWidth - this.BeamWidth) * tangent2;
				cubeVar.DeflectionOfLower = cubeVar.DeflectionOfLower + widthDeflection;
				if (displayLevelFlag == FacilityEntity.DisplayLevelFlag.Normal)
				{
					primitives.Add("cube2", cubeVar.Clone());
				}
				else
				{
					// This is the same sliver construction as for the first beam, but using the
					// right corners and lower-face edge 0. The upper trim is added here instead of
					// subtracted.
					Math.Point edge2 = cubeVar.ShapeOfLower.get_Edge(0);
					Math.Point edgeRight = default(Math.Point);
					Math.Rectangle shapeOfPassLower2 = cubeVar.ShapeOfPassLower;
					Math.Rectangle shapeOfPassUpper2 = cubeVar.ShapeOfPassUpper;
					Math.Rectangle shapeOfBend2 = cubeVar.ShapeOfBend;
					Math.Matrix matrix2 = Math.Matrix.ToPlane(cubeVar.ShapeOfLower.YVector, cubeVar.ShapeOfLower.Vector);
					Math.Point point12 = shapeOfBend2.Right * matrix2;
					Math.Point right4 = shapeOfPassLower2.Right * matrix2;
					Math.Point point13 = shapeOfBend2.Right * matrix2;
					Math.Point right5 = shapeOfPassUpper2.Right * matrix2;
					double pathLength = right5.DistanceXY(point13) + right4.DistanceXY(point12);
					Math.Point point14 = shapeOfBend2.Right * matrix2;
					Math.Point right6 = shapeOfPassLower2.Right * matrix2;
					double pathRatio = right6.DistanceXY(point14) / pathLength;
					Math.Point yVector2 = cubeVar.ShapeOfLower.YVector;
					Math.Point top2 = shapeOfPassLower2.Top;
					Math.Point point15 = (shapeOfPassUpper2.Top - top2) * pathRatio;
					double yOffset = Math.Point.Valvavan(top2 + point15, yVector2);
					double alongOffset = Math.Point.Valvavan(shapeOfBend2.Right,cubeVar.ShapeOfLower.Vector);
					double valvavan2 = Math.Point.Valvavan(shapeOfBend2.Right,cubeVar.ShapeOfLower.Normal);
					Math.Point point16 = cubeVar.ShapeOfLower.Normal * valvavan2;
					Math.Point point17 = cubeVar.ShapeOfLower.YVector * yOffset;
					edgeRight = cubeVar.ShapeOfLower.Vector * alongOffset + point17 + point16;
					Math.Point p5 = edge2 - edgeRight;
					double lowerDeflection = p5.Length();
					CubeVarious cubeVar3 = new CubeVarious();
					cubeVar3.Copy(cubeVar);
					Math.Point val2 = point * this.BeamWidth * 0.5;
					cubeVar3.ShapeOfLower.Center.op_SubtractionAssignment(val2);
					cubeVar3.ShapeOfLower.Width = 0.01;
					cubeVar3.WidthOfUpper = 0.01;
					cubeVar3.DeflectionOfLower = lowerDeflection;
					double a2 = this.RackAngle * 0.5;
					double halfBeam = this.BeamWidth * 0.5;
					double upperTrim = System.Math.Tan(Angle.ToRadian(a2)) * halfBeam;
					cubeVar3.DeflectionOfUpper = this.RackStraightLength + upperTrim;
					primitives.Add("cube2", cubeVar3.Clone());
				}
			}
			if (isHidden || displayLevelFlag != FacilityEntity.DisplayLevelFlag.Normal)
			{
				double fillerHeight = ChildBeamHeight;
                if (isHidden == false)
                {
                    fillerHeight = 0;
                }

                // The filler shift is reversed whenever Normal points upward (Z > 0). Unlike the
                // Rack builder, this one does not consult InvertGirderPositionElRack.
                Math.Point point18 = this.Normal * ((this.RackHeight - fillerHeight) * 0.5);
				if (0.0 < Normal.Z)
				{
					point18 = -point18;
				}
				// A straight clamp gets a full-width filler cube. An angled clamp gets a varied
				// cube whose upper width stretches with the angle.
				if (Math.Calc.IsNearZero(RackAngle))
				{
					Cube cube2 = new Cube();
					cube2.ShapeOfLower.Normal = -secondChain.Vector;
					cube2.ShapeOfLower.Vector = -point;
					cube2.Depth = this.RackStraightLength + this.BeamWidth * 0.5;
					Math.Point point19 = secondChain.Point + point18;
					Math.Point center4 = point19;
					cube2.ShapeOfLower.Center = center4;
					cube2.ShapeOfLower.Width = this.RackWidth;
					cube2.ShapeOfLower.Height = fillerHeight;
					primitives.Add("cubeH1", cube2.Clone());
				}
				else
				{
					double tangent3 = System.Math.Tan(Angle.ToRadian(this.RackAngle));
					CubeVarious cubeVar4 = new CubeVarious();
					cubeVar4.ShapeOfLower.Normal = -secondChain.Vector;
					cubeVar4.ShapeOfLower.Vector = -point;
					cubeVar4.DeflectionOfLower = this.BeamWidth * 0.5;
					// The lower deflection adds half the remaining width times tan(angle). The
					// upper width adds (RackWidth - BeamWidth)/cos(angle). For example, angle 60,
					// width 300 and beam 40 give 40 + 260/0.5 = 560.
					double extraDeflection = (this.RackWidth - this.BeamWidth) * 0.5 * tangent3;
					cubeVar4.DeflectionOfLower = cubeVar4.DeflectionOfLower + extraDeflection;
					cubeVar4.DeflectionOfUpper = this.RackStraightLength;
					cubeVar4.Theta = this.RackAngle;
					cubeVar4.Type = CubeVarious.TypeFlag.YX;
					Math.Point point20 = secondChain.Point + point18;
					Math.Point center5 = point20;
					cubeVar4.ShapeOfLower.Center = center5;
					cubeVar4.ShapeOfLower.Width = this.RackWidth;
					cubeVar4.ShapeOfLower.Height = fillerHeight;
					cubeVar4.WidthOfUpper = this.BeamWidth;
					double extraWidth = this.RackWidth - this.BeamWidth;
					extraWidth /= System.Math.Cos(Angle.ToRadian(this.RackAngle));
					cubeVar4.WidthOfUpper = cubeVar4.WidthOfUpper + extraWidth;
					cubeVar4.HeightOfUpper = fillerHeight;
					primitives.Add("cubeH1", cubeVar4.Clone());
				}
			}
			
			GC.KeepAlive(this);
			return primitives;
		}
		
		/// <summary>
		/// ラック用のインターフェース用プリミティブの作成
		/// </summary>
		/// <returns>プリミティブの配列</returns>
		private Primitives.Primitives GetPrimitivesInterferenceRack()
		{
			// Interference solids use the full rack height with no detail levels or fillers. They
			// are two half-width bends centred a quarter width to either side of the second
			// chain's point.
			Primitives.Primitives primitives = new Primitives.Primitives();
			ChainedItem secondChain = this.items[2];
			CubeVarious cubeVar = new CubeVarious();
			cubeVar.ShapeOfLower.Normal = -this.Vector;
			cubeVar.ShapeOfLower.Vector = this.YVector;
			Math.Point point = this.YVector * this.RackWidth * 0.25;
			Math.Point point2 = secondChain.Point;
			Math.Point center = point2 - point;
			cubeVar.ShapeOfLower.Center = center;
			cubeVar.Theta = 90;
			cubeVar.ShapeOfLower.Width = this.RackWidth * 0.5;
			cubeVar.ShapeOfLower.Height = this.RackHeight;
			cubeVar.WidthOfUpper = this.BeamWidth;
			cubeVar.HeightOfUpper = this.RackHeight;
			cubeVar.StraightOfLower = this.RackStraightLength;
			cubeVar.StraightOfUpper = this.RackStraightLength - this.BeamWidth * 0.5;
			double halfBeam = this.BeamWidth * 0.5;
			cubeVar.DeflectionOfLower = this.RackRadius + halfBeam;
			double quarterWidth = this.RackWidth * 0.25;
			double num3 = this.RackRadius + quarterWidth;
			cubeVar.DeflectionOfUpper = this.BeamWidth * 0.5 + num3;
			cubeVar.Type = CubeVarious.TypeFlag.JY;
			string key = "cube1";
			primitives.Add(key, cubeVar.Clone());
			cubeVar.ShapeOfLower.Vector = -this.YVector;
			Math.Point point3 = this.YVector * this.RackWidth * 0.25;
			Math.Point point4 = secondChain.Point;
			Math.Point center2 = point4 + point3;
			cubeVar.ShapeOfLower.Center = center2;
			string key2 = "cube2";
			primitives.Add(key2, cubeVar.Clone());
			GC.KeepAlive(this);
			return primitives;
		}
		
		/// <summary>
		/// クランプのインターフェース用プリミティブの作成
		/// </summary>
		/// <returns>プリミティブの配列</returns>
		private Primitives.Primitives GetPrimitivesInterferencesClamp()
		{
			// The clamp interference solid picks its side direction the same way as the drawing
			// builder. It then makes one full-width solid, either straight or angled by RackAngle.
			Primitives.Primitives primitives = new Primitives.Primitives();
			ChainedItem firstChainedItem = this.items[1];
			ChainedItem secondChainedItem = this.items[2];
			Math.Point point = default(Math.Point);
			Math.Point point2 = secondChainedItem.YVector;
			Math.Point point3 = secondChainedItem.Point - firstChainedItem.Point;
			Math.Point point4 = point3.UnitVector();
			double sideDot = Math.Point.Valvavan(point4, point2);
			if (sideDot > 0.0)
			{
				point = secondChainedItem.YVector;
			}
			else
			{
				point = -secondChainedItem.YVector;
			}
			if (Math.Calc.IsNearZero(RackAngle))
			{
				Cube cube = new Cube();
				cube.ShapeOfLower.Normal = -secondChainedItem.Vector;
				cube.ShapeOfLower.Vector = -point;
				cube.Depth = this.RackStraightLength + this.BeamWidth * 0.5;
				Math.Point point5 = secondChainedItem.Point;
				Math.Point center = point5;
				cube.ShapeOfLower.Center = center;
				cube.ShapeOfLower.Width = this.RackWidth;
				cube.ShapeOfLower.Height = this.RackHeight;
				string key = "cube1";
				primitives.Add(key, cube.Clone());
			}
			else
			{
				double tangent = System.Math.Tan(Angle.ToRadian(this.RackAngle));
				CubeVarious cubeVar = new CubeVarious();
				cubeVar.ShapeOfLower.Normal = -secondChainedItem.Vector;
				cubeVar.ShapeOfLower.Vector = -point;
				cubeVar.DeflectionOfLower = this.BeamWidth * 0.5;
				double extraDeflection = (this.RackWidth - this.BeamWidth) * 0.5 * tangent;
				cubeVar.DeflectionOfLower = cubeVar.DeflectionOfLower + extraDeflection;
				cubeVar.DeflectionOfUpper = this.RackStraightLength;
				cubeVar.Theta = this.RackAngle;
				cubeVar.Type = CubeVarious.TypeFlag.YX;
				Math.Point point6 = secondChainedItem.Point;
				Math.Point center2 = point6;
				cubeVar.ShapeOfLower.Center = center2;
				cubeVar.ShapeOfLower.Width = this.RackWidth;
				cubeVar.ShapeOfLower.Height = this.RackHeight;
				cubeVar.WidthOfUpper = this.BeamWidth;
				double extraWidth = this.RackWidth - this.BeamWidth;
				extraWidth /= System.Math.Cos(Angle.ToRadian(this.RackAngle));
				cubeVar.WidthOfUpper = cubeVar.WidthOfUpper + extraWidth;
				cubeVar.HeightOfUpper = this.RackHeight;
				string key = "cube1";
				primitives.Add(key, cubeVar.Clone());
			}
			GC.KeepAlive(this);
			return primitives;
		}
		
		
		#endregion

        #region IRackTypeは逆USしか持って無い
        /// <summary>
        /// チェインアイテム数
        /// </summary>
        /// <returns>チェインアイテム数</returns>
        public override int GetElRackChainedCount()
        {
            // This piece always reports two chained items, which matches the two-chain requirement
            // in SetChainedItem.
            return 2;
        }


        /// <summary>
        /// ユーザ幅に対して実体の高さの入れ替えを行うIRackTypeのエンティティの場合はtrue
        /// 逆U、外側ひっかけ、の角度変更でのハンガー入れ替え
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsSizeSwap()
        {
            // Width and height are swapped only when Vector is not parallel to Z but YVector is,
            // for example a vertical cross-section with a horizontal hanger.
            if (Math.Point.IsParallel(this.Vector, Math.Point.ZVector) == false//断面が垂直で？
                && Math.Point.IsParallel(this.YVector, Math.Point.ZVector))//ハンガー部分が水平の場合
            {
                return true;
            }
            else
            {
                return false;
            }
        }


 
        /// <summary>
		/// IRacktype用パーツチェック
		/// </summary>
		/// <param name="itemChecks">チェイン</param>
        /// <returns>不明パーツの場合はtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsQuestionParts(params ChainedItem[] itemChecks)
        {
            if (base.IsQuestionParts(itemChecks)==true)
            {
                return true;
            }

            // On top of the base checks, a Rack needs the first two chain vectors to be parallel.
            // Callers must pass at least two items. Clamp adds no further check.
            if (ShowType == ShowTypes.Rack)
            {
                return (!itemChecks[0].Vector.IsParallel(itemChecks[1].Vector));
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region CEQ用

        /// <summary>
        /// CEQ形式のコンテンツの作成：CEQ収集ツール用
        /// 存在しない「場合」はnullを返します。null の場合は CEQ 出力されません。
        /// </summary>
        /// <returns>CEQ形式のコンテンツ</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // A null result from the base means this entity is not exported.
            string[] ceqContents = GetCEQFormatBase(ceqFile);
            if (ceqContents == null)
            {
                return null;
            }

            Purpose purpose = this.GetPurpose();//用途取得

            var ceqchains = GetCEQExportChains(ceqFile);


            // Fields 6 to 23 are cleared to "0" first. Only the D1 shape case below overwrites
            // some of them.
            for (int def = 6; def <= 23; def++)
            {
                ceqContents[def] = "0";
            }



            //形状コード
            String shapeCode = EntityType;
            // Only the plain RackSpBranch type, when not girder-height-up, writes shape code D1/8
            // along with width, height, radius, straight length and an up vector.
            if (shapeCode == "Facility.ElRackSpBranch.RackSpBranch"&&IsGirderHeightUpElRackSpBranch()==false)
            {
                ceqContents[4] =  "D1";
                ceqContents[5] =  "8";
                ceqContents[6] = "W="+ ceqchains[1].Item.Size.W;
                ceqContents[7] = "H="+ ceqchains[1].Item.Size.H;

                ceqContents[8] ="R="+ RackRadius;
                ceqContents[9]="N="+ RackStraightLength;
                // The V vector is negated when InvertGirderPositionElRack, called with Normal.Z <=
                // 0, reports inversion.
                if (InvertGirderPositionElRack(this.Normal.Z <= 0.0))//反転されていて
                {
                    ceqContents[10] = "V=" + (-this.Normal).ToCEQString(); 
                }
                else
                {
                    ceqContents[10] = "V=" + (this.Normal).ToCEQString();
                }

                // This moves the start point 12 units along Vector before field 26 is written.
                // CEQElectric_SetParameter subtracts the same 12 units on import.
                ceqchains[1].Item.Point.op_AdditionAssignment(this.Vector * 12);//始端部点座標をずらす
            }
            else if (shapeCode == "Facility.ElRackSpBranch.RackFittingSpBranch")
            {
                // The fitting variant is never exported. Other entity types fall through with only
                // the default zero fields.
                return null;
            }

            //準拠当て
            ceqContents[24] = "";//準拠当て

            ceqContents[25] = "0";//ステートメント開始位置

            //始端部点座標
            ceqContents[26] = GetCEQPoint(ceqFile ,ceqchains[1].Item.Point);

            //始端部取付方向
            ceqContents[27] = GetCEQFormatChains(ceqFile, ceqchains[1]);

            //終端取付方向
            ceqContents[28] = GetCEQFormatChains(ceqFile, ceqchains[2]);

         
            ceqContents[29] = "0";//斜度（X）
            ceqContents[30] = "0";//斜度（Y）

         

            //レイアウトX軸方向正向き（右）
            ceqContents[31] = this.Vector.ToCEQString();

            //レイアウトY軸方向正方向（上）, Y軸方向
            ceqContents[32] = (YVector * -1.0).ToCEQString();

            //電気工事コード
            ceqContents[33] = GetCEQELWorkCode();

            ceqContents[34] = "0";//断熱材有

            ceqContents[35] = "0";//保温材有


            // Field 36 is "0" for files older than version 7.0 and empty from 7.0 on.
            if (ceqFile.FileVersion < 7.0)
            {
                ceqContents[36] = "0";
            }
            else
            {
                
                ceqContents[36] = "";
            }

            return ceqContents;
        }


        /// <summary>
        /// ノードを記述して親子関係を表現する必要がある形状の場合に指定
        /// </summary>
        /// <param name="node">親子関係を表すノード</param>
        /// <param name="isParent">node が親を表す場合 = true。 node が子を表す場合 = false。</param>
        /// <param name="nodeBefore">既に書き出し済のノード。GUID一致で左右の並びをチェックするときに使用。</param>
        /// <param name="reverse">node と nodeBeforeで現物をみた時に反対に認識する場合 = true / そのまま = false</param>
        /// <returns>親子関係とフラグ</returns>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            var chains = base.GetCEQNodeChains();

            // reverse is only ever set to true here, never cleared, so a true value passed in
            // stays true. It is set when the previous node matches chain 1 while this node is the
            // parent, or matches chain 2 while this node is a child.
            if (nodeBefore != null)
            {
                if (chains[1].Node != null && chains[1].Node.ID == nodeBefore.ID)//１と前データの一致を確認
                {
                    if (isParent == true)
                    {
                        reverse = true;//反対と認識
                    }
                }
                else if (chains[2].Node != null && chains[2].Node.ID == nodeBefore.ID)//２番の一致で
                {
                    if (isParent == false)
                    {
                        reverse = true;
                    }
                }
            }

            // The two child nodes are returned in chain order 1, 2, or swapped to 2, 1 when
            // reversed.
            ContainerNode[] childs = new ContainerNode[2];

            if (reverse == false)
            {
                childs[0] = chains[1].Node;
                childs[1] = chains[2].Node;
            }
            else
            {
                childs[0] = chains[2].Node;
                childs[1] = chains[1].Node;
            }
            return childs;
        }




        /// <summary>
        /// 電気工事用CEQ
        /// エンティティタイプ毎にパラメータをセットします。
        /// </summary>
        /// <param name="item">CEQ制御エンティティ</param>
        /// <returns>パラメーターをセットしたらtrue,モノがあったらfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            CEQElectricItem electric = item.Electric;
            bool result = false;

            // Only items with codes D, 1 and 8 are handled. This matches the D1/8 written by
            // GetCEQFormat, and the method returns true only in that case.
            if (item.BECodeT == "D" && item.BECodeL == 1 && item.BECodeS == 8)
            {
                //Ｕハンガー
                result = true;


               // The radius parameter is the larger of the R and L shape values, each defaulting
               // to 0.
               electric.Parameters.set_Double("半径", System.Math.Max(
                       electric.ShapeDatas.GetDouble("R", 0), electric.ShapeDatas.GetDouble("L", 0)));//CEQのRとLの大きい方を半径とする
        

                electric.Parameters.set_Double("直部長さ", electric.ShapeDatas.GetDouble("N", 0));

                //始終端の向きを反転　もしくは　当時の格納式だと取り込み側で矢印関係無いので平行移動だけすればよい
                item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;//始端は１ｍ入ったところにポイントだすのではね返ってくる
                item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;//終端はポイントの箇所に吸い付く
                // The entity base point is the first connect point moved back 12 units along
                // MajorVector. This undoes the 12-unit shift written on export.
                item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;//エンティティの基準点
                item.Facility.NodeBasePoint -= item.Facility.MajorVector * 12;
            }

            return result;
        }


        #endregion

        #region 壁貫通管用

        /// <summary>
        /// くさび面を作成
        /// </summary>
        /// <param name="baseLine">基準線（天井線・地中梁上面線に直行）</param>
        /// <returns>くさび面</returns>
        public override Math.Line GetWedgeArea(Math.Line baseLine)
        {
            // Types other than Rack and Clamp get an empty line made from two Math.Point.Empty
            // ends.
            Math.Line line = new Math.Line(Math.Point.Empty, Math.Point.Empty);
            if (ShowType != ShowTypes.Rack && ShowType != ShowTypes.Clamp)
            {
                return line;
            }

            //エンティティは天井線（地中梁上面線）に直行する事を想定
            //２番目のチェインのみ使用
            ChainedItem secondChain = get_ChainedItem(2);


            //ラックの場合は角部分までをくさびとする
            double straightLength = 0;

            // For a Rack the wedge reaches the corner, at straight length plus radius. For a Clamp
            // the side points are taken at distance zero.
            if (ShowType == ShowTypes.Rack)
            {
                straightLength = RackStraightLength + RackRadius;
            }

            // With no second chain the empty line is returned.
            if (secondChain != null)
            {
                Math.Line stgy = new Math.Line();
                // The second chain's Normal gives the side direction when it is parallel to the
                // base line. Otherwise YVector is used. Both side points are then projected onto
                // the base line.
                if (secondChain.Normal.IsParallel(baseLine.Vector))
                {
                    Math.Point stgtmp = secondChain.GetSidePoint(1, secondChain.Normal, straightLength);
                    Math.Point lnstgy = baseLine.Project(stgtmp);
                    stgy.S = lnstgy;

                    Math.Point lntmp = secondChain.GetSidePoint(2, secondChain.Normal, straightLength);
                    Math.Point lylnstg = baseLine.Project(lntmp);
                    stgy.E = lylnstg;
                }
                else
                {
                    Math.Point ystg = secondChain.GetSidePoint(1, secondChain.YVector, straightLength);
                    Math.Point stgy1 = baseLine.Project(ystg);
                    stgy.S = stgy1;

                    Math.Point ycdv = secondChain.GetSidePoint(2, secondChain.YVector, straightLength);
                    Math.Point project = baseLine.Project(ycdv);
                    stgy.E = project;
                }
                
                Math.Point des;
                
                des = baseLine.Project(stgy.S);
                line.S = des;

                
                Math.Point des2;
                des2 = baseLine.Project(stgy.E);
                line.E = des2;
            }
            

            GC.KeepAlive(this);

            return line;
        }
        #endregion
    }
}
