/*
 * Provides the shared base for spiral duct numbering items and the factory that picks which
 * concrete item to build for an entity. The base properties return empty strings or zero, and
 * derived item types override the ones they support; Name is built from Abbreviation and Size, so
 * it follows whatever those overrides return. CreateItem looks the entity up, then tests a fixed
 * sequence of cases: bent routes, straight routes, and finally part shape prefixes with
 * entity-specific checks inside them. The first case that matches decides the item type, and null
 * comes back when the entity is missing or no case fits. NumberingSpiralDuctRouteBaseItem adds a
 * route length that defaults to zero.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Fabricate
{
    //================================================================================
    /// <summary>
    /// スパイラルダクトの番号付け項目(基本クラス)
    /// </summary>
    public abstract class NumberingSpiralDuctItem : NumberingItem
    {
        //--------------------------------------------------
        // コンストラクタ
        public NumberingSpiralDuctItem()
            : base()
        {
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// チャート作成用名称
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Concatenates the overridable abbreviation and size, so with an abbreviation "SD"
                // and a size "200" the chart name is "SD200"; with both defaults it is an empty
                // string.
                String s = this.Abbreviation + this.Size;
                // GC.KeepAlive keeps this instance reachable until both virtual property reads
                // have finished.
                GC.KeepAlive( this );
                return s;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 部品名称(室症シートに使用)
        /// </summary>
        public virtual string PartName
        {
            // Every descriptive property in this base returns an empty or zero value, so an item
            // type that does not override one still yields a blank cell rather than null.
            get { return ""; }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 略号
        /// </summary>
        public virtual string Abbreviation
        {
            get { return ""; }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// サイズ
        /// </summary>
        public virtual string Size
        {
            get { return ""; }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// サイズ(単位つき)
        /// </summary>
        public virtual string SizeWithUnit
        {
            get { return ""; }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 板厚
        /// </summary>
        public virtual double Thickness
        {
            get { return 0; }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// 単品名称
        /// </summary>
        public virtual string IndividualName
        {
            get
            {
                return String.Empty;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 単品番号
        /// </summary>
        public virtual int IndividualNumber
        {
            get
            {
                return 0;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 加工名称
        /// </summary>
        public virtual string FabricateName
        {
            get
            {
                return String.Empty;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 加工番号
        /// </summary>
        public virtual int FabricateNumber
        {
            get
            {
                return 0;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 制作名称
        /// </summary>
        public virtual string UnitName
        {
            get
            {
                return String.Empty;
            }
        }
        //--------------------------------------------------------------------------------
        /// <summary>
        /// 制作番号
        /// </summary>
        public virtual int UnitNumber
        {
            get
            {
                return 0;
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// 番号付け項目のファクトリ
        /// </summary>
		public static NumberingSpiralDuctItem CreateItem( Database database, EntityKey entityKey, NumberingClassification numberingClassification )
        {
            // A missing key or a non-facility entity both end the factory with null, so callers
            // must handle a null item.
            FacilityEntity facilityEntity = database.FindEntity( entityKey ) as FacilityEntity;
            if( facilityEntity == null )
                return null;

			//--------------------------------------------------
			// 任意ルート(屈曲あり)
			Container container = facilityEntity.GetContainer();
			// Only entities held in a container can be treated as a bent route; all other entities
			// go straight to the straight-route and part tests.
			if( container != null )
			{
				// Bend route nodes of the container are counted below; two or more of them mark
				// the route as bent.
				List<ContainerNode> validContainerNodes =
					container.GetBendRouteNodes( facilityEntity );

                //フレキダクトの場合、屈曲ありのルートは取得しない。屈曲ありではない場合は、直ダクト同様取得する。
				if( numberingClassification != NumberingClassification.FlexibleRoute )//フレキダクト単品制チャートでは、なかに入れない
				{
					// A flexible duct, or a route with at least two bend nodes, becomes a flexible
					// route item. This test runs before IsRoute, so a bent route never reaches the
					// straight-route item unless the classification is FlexibleRoute, where it
					// falls through and is handled like a straight duct.
					if( ( facilityEntity.IsFlexibleDuct() || ( validContainerNodes != null && 2 <= validContainerNodes.Count ) ) )
					{
						return NumberingFlexSpiralDuctRouteItem.Create( database, entityKey );
					}
				}
			}

			//--------------------------------------------------
			// 直ルート
			if( facilityEntity.IsRoute() )
			{
                // Straight routes are caught before the shape-type tests, so a route entity never
                // becomes a part item even if it has a shape type.
                return NumberingSpiralDuctRouteItem.Create( database, entityKey );
			}

            //--------------------------------------------------
            // 部品種別
            string partsShapeType = facilityEntity.PartsShapeType;
            // An entity with no shape type that is neither kind of route matches nothing and gets
            // null at the end.
            if( !String.IsNullOrEmpty( partsShapeType ) )
            {
                //--------------------------------------------------
                // 継手
                if( partsShapeType.StartsWith( "S" ) )
                {
                    //--------------------------------------------------
                    // サイレンサー
                    if( facilityEntity.IsSilencer() )
                    {
						// Within the "S" prefix group the checks run in this order and the first
						// match wins. For example, an entity that is both a silencer and a canvas
						// becomes a silencer item.
						return NumberingSpiralDuctSilencerItem.Create( database, entityKey );
                    }

                    //--------------------------------------------------
                    // VAV & CAV
                    if( facilityEntity.EntityType == "Facility.AirVolume.VAV" ||
                        facilityEntity.EntityType == "Facility.AirVolume.CAV" )
                    {
						return NumberingSpiralDuctVAVCAVItem.Create( database, entityKey );
                    }


                    //--------------------------------------------------
                    // キャンバス
                    if( facilityEntity.IsCanvas() )
                    {
						return NumberingSpiralDuctCanvasItem.Create( database, entityKey );
                    }

                    //--------------------------------------------------
                    // ショートパイプ
                    if( facilityEntity.EntityType == "Facility.ShortPipe.ShortPipe" )
                    {
						return NumberingSpiralDuctShortPipeItem.Create( database, entityKey );
                    }

                    //--------------------------------------------------
                    // ニップル
                    if( facilityEntity.IsNipple() )
                    {
                        return NumberingSpiralDuctNippleItem.Create( database, entityKey );
                    }

                    //--------------------------------------------------
                    // 帯板エルボ-ウエッジ
                    if( facilityEntity.GetPropertyValue( "動作タイプ" ) == "Wedge" )
                    {
						// Compares the raw property string exactly against "Wedge"; any other
						// value, including a missing one, falls through to the generic joint item.
						return NumberingSpiralDuctWedgeItem.Create( database, entityKey );
                    }

                    //--------------------------------------------------
                    // その他
                    return NumberingSpiralDuctOtherJointItem.Create( database, entityKey );
                }
                //--------------------------------------------------
                // キャップ
                else
                    if( partsShapeType.StartsWith( "C" ) )
                    {
						// The prefix tests are exclusive and checked in the order S, C, L, T, X,
						// B, each looking only at the first character of the shape type.
						return NumberingSpiralDuctCapItem.Create( database, entityKey );
                    }
                //--------------------------------------------------
                // エルボ
                    else
                        if( partsShapeType.StartsWith( "L" ) )
                        {
                            //--------------------------------------------------
                            // サイレントエルボ
                            if( facilityEntity.IsSilentElbow() )
                            {
                                // Silent elbows are tested before plain elbows; every other "L"
                                // shape becomes an ordinary elbow item.
                                return NumberingSpiralDuctSilentElbowItem.Create( database, entityKey );
                            }

                            //--------------------------------------------------
                            // エルボ
                            return NumberingSpiralDuctElbowItem.Create( database, entityKey );
                        }
                //--------------------------------------------------
                // ティー
                        else
                            if( partsShapeType.StartsWith( "T" ) )
                            {
								return NumberingSpiralDuctTeeItem.Create( database, entityKey );
                            }
                //--------------------------------------------------
                // クロス
                            else
                                if( partsShapeType.StartsWith( "X" ) )
                                {
									return NumberingSpiralDuctCrossItem.Create( database, entityKey );
                                }
                //--------------------------------------------------
                // 枝管
                                else
                                    if( partsShapeType.StartsWith( "B" ) )
                                    {
										return NumberingSpiralDuctBranchJointItem.Create( database, entityKey );
                                    }
            }

            // Reached when a shape type starts with none of the handled prefixes.
            return null;
        }
    }

    //================================================================================
    /// <summary>
    /// スパイラルダクト(ルート系)の番号付け項目の基本クラス
    /// </summary>
    public abstract class NumberingSpiralDuctRouteBaseItem : NumberingSpiralDuctItem
    {
        //--------------------------------------------------
        // コンストラクタ
        public NumberingSpiralDuctRouteBaseItem()
            : base()
        {
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// 長さ
        /// (外周面の被覆材と保温材または外貼り断熱材の実線分の和)
        /// </summary>
        public virtual double LengthRealLines
        {
            get
            {
                // Route-based items override this with their real-line length; the base value of
                // zero is what the chart gets otherwise.
                return 0.0;
            }
        }
    }
}
