/*
 * Sorts drawing entities into interference target types and decides which entity pairs and sleeves
 * take part in an interference check. GetInterferenceTargetType calls the detailed classifier,
 * which switches on the entity's category and then on exact EntityType strings, runtime types or
 * FacilityEntity predicates. It then folds several duct and electric kinds into broader values.
 * IsKeepInterferenceItem reads the application's interference settings and uses the static Check
 * helpers to drop pairs. GetSleevesOnView collects viewport entities from the own drawing and, if
 * allowed, from each external reference database, optionally filters them by draw-layer search
 * state, and then gathers the sleeves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Tools;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Primitives;
using CategoryTypes = ValleLia.Tools.EntityInfo.CategoryTypes;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 干渉チェックコマンド
	/// </summary>
	public abstract class InterferenceCommand : Command
	{
		/// <summary>
		/// 干渉対象となるエンティティのタイプ
		/// </summary>
		protected enum InterferenceTargetEntityType : ushort
		{
			#region // 不明なエンティティ	
			Unknown					= 0x0000,	// 不明なエンティティ
			Reserved				= 0x0001,	// リザーブ	
			#endregion
			#region // 配管
			Pipe					= 0x0100,	// 配管
			#endregion
			#region //ダクト
			UnknownDuct				= 0x0200,	// ダクトタイプ不明（ダクト全般）
			MetalRectDuct			= 0x0210,	// 角型金属ダクト
			CardboardRectDuct		= 0x0211,	// 角型ボードダクト
			CircleDuct				= 0x0220,	// 丸型金属ダクト
			CardboardCircleDuct		= 0x0221,	// 丸型ボードダクト
			SpiralDuct				= 0x0230,	// スパイラルダクト
			PipeDuct				= 0x0240,	// パイプダクト
			FlexibleDuct			= 0x0250,	// フレキシブルダクト
			#endregion
			#region //電気
			UnknownElectric			= 0x0300,	// 電気配線不明（電気配線全般）
			CableRack				= 0x0310,	// ケーブルラック
			CableDuct				= 0x0320,	// ケーブルダクト（ケーブルモール）
			Busduct					= 0x0330,	// バスダクト
			Raceway					= 0x0340,	// ライウェイ
			Conduit					= 0x0350,	// 電線管
			CablePipe				= 0x0360,	// ケーブル配管
			#endregion

			#region //建築
			General3D				= 0x8000,	// 2.5次元CADのプリミティブ
			Beam					= 0x8001,	// 梁
			Pillar					= 0x8002,	// 柱
			Wall					= 0x8003,	// 壁
			Ceiling					= 0x8004,	// 天井
			Floor					= 0x8005,	// 床
			Roof					= 0x8006,	// 屋根
			Fixture					= 0x8007,	// 建具（ドア/窓）
			Footing					= 0x8008,	// 基礎

			Steel					= 0x8010,	// 鉄骨
			LightGaugeSteel			= 0x8011,	// 軽量鉄骨
			Support					= 0x8012,	// サポート

			Sprinkler				= 0x8100,	// スプリンクラー
			MetalFitting			= 0x8200,	// メタルフィッティング
			#endregion

			#region //設備
			Diffuser				= 0x8800,	// ディフューザー

			Machine					= 0x9000,	// 装置
			MeterBox				= 0x9010,	// メーターボックス
			UserPart				= 0x9100,	// ユーザーパーツ
			MaintenanceSpace		= 0x9200,	// メンテナンススペース
			MachineFoundation		= 0x9210,	// 基礎
			#endregion

			#region //中継
			CollectingPipe			= 0x2000,	// 中継管
			Cell					= 0x2010,	// セル
			RefrigerantPipeRack		= 0x2020,	// 冷媒配管ラック
			#endregion

			#region // 干渉回避・干渉作成の種別（ルートは ARoute 以上 AObject 未満、オブジェクトは AObject のビットを持つ）
			/// <summary>
			/// None, FlexDuct, ElCableRack, Electric and most of the names from here down reuse the
			/// numbers of earlier members, so they compare equal to them. For example,
			/// Electric_Handwork equals Conduit (0x0350), so a switch cannot use both as separate
			/// cases.
			/// </summary>
			None					= Unknown,			// 干渉対象外
			ARoute					= 0x00F0,			// ルート全般（ルートの範囲の先頭）
			/// <summary>
			/// 0x0201 matches no detailed value, so only GetInterferenceTargetType produces Duct,
			/// by folding in the detailed duct kinds.
			/// </summary>
			Duct					= 0x0201,			// ダクト（丸・角・スパイラル・ボード）
			FlexDuct				= FlexibleDuct,		// フレキシブルダクト
			DuctPipe				= 0x0241,			// ダクト用配管
			Duct3D					= 0x0260,			// 3Dダクト
			Insulation3D			= 0x0270,			// 3D保温
			ElCableRack				= CableRack,		// ケーブルラック
			ElRack					= 0x0311,			// 電気ラック
			ElArm					= 0x0312,			// 電気アーム
			Electric				= UnknownElectric,	// 電気配線全般
			FirePiping3D			= 0x0400,			// 3D消火配管
			SprinklerArm			= 0x0410,			// スプリンクラーアーム
			AObject					= 0xC000,			// オブジェクト全般（0x8000 以上の種別とビットを共有）
			ElBox					= 0x9020,			// 電気ボックス
			ElEquip					= 0x9030,			// 電気機器
			WaterTower				= 0x9040,			// 受水槽

			// 干渉作成で使う名前（Handwork は作図した図形、Ifc は IFC から取り込んだ図形）
			Duct_Handwork			= PipeDuct,
			Duct_Ifc				= 0x0280,
			DuctInsulation_Ifc		= 0x0281,
			DuctInsulation_Handwork	= 0x0282,
			DuctAccessory_Ifc		= 0x0283,
			DuctAccessory_Handwork	= 0x0284,
			FlexibleDuct_Ifc		= FlexibleDuct,
			Electric_Handwork		= Conduit,
			ElectricCable_Handwork	= CablePipe,
			ElectricRack_Handwork	= CableRack,
			Electric_Ifc			= 0x0380,
			ElectricCable_Ifc		= 0x0381,
			ElectricRack_Ifc		= 0x0382,
			RefrigerantPipeRack_Ifc	= RefrigerantPipeRack,
			CollectingPipe_Ifc		= CollectingPipe,
			Cell_Ifc				= Cell,
			Steel_Ifc				= Steel,
			Support_Ifc				= Support,
			Machine_Ifc				= Machine,
			MachineFoundation_Ifc	= MachineFoundation,
			MaintenanceSpace_Ifc	= MaintenanceSpace,
			UserParts_Ifc			= UserPart,
			Diffuser_Ifc			= Diffuser,
			Sprinkler_Ifc			= Sprinkler,
			Fitting_Ifc				= MetalFitting,
			MeterBox_Handwork		= MeterBox,
			Entity3D				= General3D,
			ArchitectureBeam		= Beam,
			ArchitecturePillar		= Pillar,
			ArchitectureWall		= Wall,
			ArchitectureCeiling		= Ceiling,
			ArchitectureFloor		= Floor,
			ArchitectureRoof		= Roof,
			ArchitectureFixture		= Fixture,
			ArchitectureFooting		= Footing,
			ArchitectureLightGaugeSteel	= LightGaugeSteel,
			#endregion
		}

		/// <summary>
		/// InterferenceTargetEntityTypeを取得します。
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		protected static InterferenceTargetEntityType GetInterferenceTargetType( Entity entity )
		{
			// The detailed type is reduced here. For example, SpiralDuct 0x0230 becomes Duct
			// 0x0201. PipeDuct and FlexibleDuct are not in the duct list and pass through
			// unchanged. CableRack, Conduit and CablePipe are likewise not folded into Electric.
			InterferenceTargetEntityType type = GetInterferenceTargetTypeDetail( entity );
			switch( type ){
			// 丸・角・スパイラル・ボードのダクトは干渉回避と干渉作成ではダクトとして扱う
			case InterferenceTargetEntityType.UnknownDuct:
			case InterferenceTargetEntityType.MetalRectDuct:
			case InterferenceTargetEntityType.CardboardRectDuct:
			case InterferenceTargetEntityType.CircleDuct:
			case InterferenceTargetEntityType.CardboardCircleDuct:
			case InterferenceTargetEntityType.SpiralDuct:
				return InterferenceTargetEntityType.Duct;
			// ケーブルダクト・バスダクト・ライウェイは電気配線全般として扱う
			case InterferenceTargetEntityType.CableDuct:
			case InterferenceTargetEntityType.Busduct:
			case InterferenceTargetEntityType.Raceway:
				return InterferenceTargetEntityType.Electric;
			}
			// Every type not listed above is returned as classified, including Unknown for a null
			// entity.
			return type;
		}

		/// <summary>
		/// 詳細な InterferenceTargetEntityType を取得します。
		/// </summary>
		private static InterferenceTargetEntityType GetInterferenceTargetTypeDetail( Entity entity )
		{
			// Checked before any member is read, so a null entity classifies as Unknown rather
			// than throwing.
			if( entity == null ) return InterferenceTargetEntityType.Unknown;
			//
			FacilityEntity e = entity as FacilityEntity;
			// e is null when the entity is not a FacilityEntity. Branches that test it fall back
			// to a generic value, such as UnknownDuct or UnknownElectric.
			switch( entity.EntityCategoryType ){
			#region 不明
			case CategoryTypes.Unknown:			//不明
			case CategoryTypes.Point:			//点
			case CategoryTypes.Line:			//線
			case CategoryTypes.Rectangle:		//矩形
			case CategoryTypes.LabelDrawable:	//文字列(エディタ)
			case CategoryTypes.Polyline:		//折れ線
			case CategoryTypes.HelpLine:		//ヘルプライン
			case CategoryTypes.ColorBar:		//カラーバー
			case CategoryTypes.Image:			//画像
			case CategoryTypes.Frame:			//外枠
			case CategoryTypes.LayerMap:		//暗黙レイヤー全体図
				return InterferenceTargetEntityType.Unknown;
			#endregion
			#region 2.5次元CADのプリミティブ（これだけ）
			case CategoryTypes.General3D:		//2.5次元CADのプリミティブ
				return InterferenceTargetEntityType.General3D;
			#endregion
			#region サポートと鉄骨のみ
			case CategoryTypes.Steel:			//鉄骨と鉄骨に関連するもの（サポートと鉄骨のみ）
				// A Steel-category entity whose type string is one of the support types becomes
				// Support; every other entity in this category becomes Steel.
				if( IsSupportEntityType( entity ) ){
					return InterferenceTargetEntityType.Support;
				}else{
					return InterferenceTargetEntityType.Steel;
				}
			#endregion
			#region 設備系 以外の建築
			case CategoryTypes.ArchitectureFixture:	//建築系の設備
				// Type strings are matched exactly, in both the plain form and the "A" form. Roof
				// only has the ARoof form, and light gauge steel matches any type string with that
				// prefix.
				if( entity.EntityType == "Architecture.Beam.Beam" || entity.EntityType == "Architecture.ABeam.ABeam" ){
					return InterferenceTargetEntityType.Beam;
				}else if( entity.EntityType == "Architecture.Pillar.Pillar" || entity.EntityType == "Architecture.APillar.APillar" ){
					return InterferenceTargetEntityType.Pillar;
				}else if( entity.EntityType == "Architecture.Wall.Wall" || entity.EntityType == "Architecture.AWall.AWall" ){
					return InterferenceTargetEntityType.Wall;
				}else if( entity.EntityType == "Architecture.Floor.Floor" || entity.EntityType == "Architecture.AFloor.AFloor" ){
					return InterferenceTargetEntityType.Floor;
				}else if( entity.EntityType == "Architecture.Footing.Footing" || entity.EntityType == "Architecture.AFooting.AFooting" ){
					return InterferenceTargetEntityType.Footing;
				}else if( entity.EntityType == "Architecture.Ceiling.Ceiling" || entity.EntityType == "Architecture.ACeiling.ACeiling" ){
					return InterferenceTargetEntityType.Ceiling;
				}else if( entity.EntityType == "Architecture.ARoof.ARoof" ){
					return InterferenceTargetEntityType.Roof;
				}else if( entity.EntityType == "Architecture.Fixture.Door" || entity.EntityType == "Architecture.Fixture.Window" ){
					return InterferenceTargetEntityType.Fixture;
				}else if( entity.EntityType.StartsWith( "Architecture.LightGaugeSteel" ) ){
					return InterferenceTargetEntityType.LightGaugeSteel;
				}
				// An architecture entity that matches none of the strings leaves the switch and
				// ends up as Unknown.
				break;
			#endregion
            #region スプリンクラー
			case CategoryTypes.Sprinkler:		//スプリンクラー
				{
					//メタルフィッティング
					if( entity.EntityType == "Facility.Valve.MetalFitting" ){
						// The checks run in order and the first match wins. The Cell test compares
						// the exact runtime type, so a subclass of Cell is not matched. Any other
						// entity in this category, including a non-facility one, falls through to
						// Pipe.
						return InterferenceTargetEntityType.MetalFitting;
					}
					//スプリンクラー
					if( entity.EntityType == "Facility.Valve.Sprinkler" ){
						return InterferenceTargetEntityType.Sprinkler;
					}
					if( entity.GetType() == typeof( Cell ) ){
						return InterferenceTargetEntityType.Cell;
					}
					if( entity.EntityType == "Facility.Machine.CollectingPipe" ){
						return InterferenceTargetEntityType.CollectingPipe;
					}
					if( e != null ){
						if( e.IsRefrigerantPipeRack() || e.IsPipeCover() ){
							return InterferenceTargetEntityType.RefrigerantPipeRack;
						}
					}
					return InterferenceTargetEntityType.Pipe;
				}
			#endregion
            #region 空調関連
			case CategoryTypes.Ventilation:		//空調関連
				// Neck type strings, or an exact Diffuser runtime type, take priority over the
				// duct-shape tests below.
				if( entity.EntityType == "Facility.Duct.Neck" || entity.EntityType == "Facility.Pipe.Neck" || entity.GetType() == typeof( Diffuser ) ){
					return InterferenceTargetEntityType.Diffuser;	//ディフューザー
				}else if( entity.EntityType == "Facility.Pipe.FlexibleDuct" || entity.EntityType == "Facility.PipeBend.FlexibleDuctBend" ){
					return InterferenceTargetEntityType.FlexibleDuct;	//フレキシブルダクト
				}else{
					if( e != null ){
						// The rectangular test comes first, so a cardboard rectangular duct
						// becomes CardboardRectDuct. Any other cardboard duct becomes
						// CardboardCircleDuct before the spiral, pipe-duct and circle tests are
						// reached.
						if( e.IsRectDuct()){
							return ( e.IsCardboardDuct() ? InterferenceTargetEntityType.CardboardRectDuct : InterferenceTargetEntityType.MetalRectDuct );
						}else if( e.IsCardboardDuct()){
							return InterferenceTargetEntityType.CardboardCircleDuct;
						}else if( e.IsSpiralDuct()){
							return InterferenceTargetEntityType.SpiralDuct;
						}else if( e.IsPipeDuct() ){
							return InterferenceTargetEntityType.PipeDuct;
						}else{
							return ( e.IsCircleDuct() ? InterferenceTargetEntityType.CircleDuct : InterferenceTargetEntityType.UnknownDuct );
						}
					}
					// A ventilation entity that is not a FacilityEntity cannot be tested for
					// shape, so it is reported as a duct of unknown type.
					return InterferenceTargetEntityType.UnknownDuct;
				}
			#endregion
            #region 設備
			// IsInstanceOfType also matches subclasses of UserPart. Within user parts, the
			// AggregateGroupKey strings pick foundation or maintenance space before the rack and
			// cover test.
			case CategoryTypes.Facility:		//設備
				//ユーザーパーツ
				if( typeof( UserPart ).IsInstanceOfType( entity ) ){
					//基礎
					if( e.AggregateGroupKey == "MachineFoundation" ){
						return InterferenceTargetEntityType.MachineFoundation;
					}
					//メンテナンススペース
					if( e.AggregateGroupKey == "MaintenanceSpace" ){
						return InterferenceTargetEntityType.MaintenanceSpace;
					}
					if( e.IsRefrigerantPipeRack() || e.IsPipeCover() ){
						return InterferenceTargetEntityType.RefrigerantPipeRack;
					}
					return InterferenceTargetEntityType.UserPart;
                }
				//サポート
				if( IsSupportEntityType( entity ) ){
					return InterferenceTargetEntityType.Support;
				}
				//メーターボックス
				if( e != null ){
					if( e.IsSanitaryBox() ){
						return InterferenceTargetEntityType.MeterBox;
					}
					//基礎
					if( e.EntityType == "Facility.MachineFoundation" ){
						return InterferenceTargetEntityType.MachineFoundation;
					}
				}
				//それ以外（その他装置）
				return ( typeof( MaintenanceSpaceBase ).IsInstanceOfType( entity ) ? InterferenceTargetEntityType.MaintenanceSpace : InterferenceTargetEntityType.Machine );
			#endregion
            #region 電気配線
			case CategoryTypes.Electrical:		//電気配線
				// The electrical predicates are tried in order and the first true one decides. An
				// entity that matches none, or is not a FacilityEntity, becomes UnknownElectric.
				if( e != null ){
					if( e.IsElRack() ){
						return InterferenceTargetEntityType.CableRack;
					}else if( e.IsElDuct() ){
						return InterferenceTargetEntityType.CableDuct;
					}else if( e.IsElBusduct() ){
						return InterferenceTargetEntityType.Busduct;
					}else if( e.IsElLaceway() ){
						return InterferenceTargetEntityType.Raceway;
					}else if( e.IsElPipe() ){
						return InterferenceTargetEntityType.Conduit;
					}else{
						return ( e.IsElCablePipe() ? InterferenceTargetEntityType.CablePipe : InterferenceTargetEntityType.UnknownElectric );
               		}
				}
				return InterferenceTargetEntityType.UnknownElectric;
			#endregion
            #region 対象外
			// These categories and Equipment break out of the switch deliberately, so they are
			// classified as Unknown, like any category that has no case here.
			case CategoryTypes.Einb:
			case CategoryTypes.Attachment:
				break;
			#endregion
            #region 装備品
			case CategoryTypes.Equipment:		//装備品
				break;
			#endregion
			}
			return InterferenceTargetEntityType.Unknown;
		}

		/// <summary>
		/// サポートタイプかどうか
		/// </summary>
		/// <param name="entity">対象エンティティ</param>
		/// <returns>サポートタイプならtrue</returns>
		protected static bool IsSupportEntityType( Entity entity )
		{
			// Matches only these four exact, case-sensitive type strings, with no prefix matching.
			// It is used by both the Steel and the Facility branches of the classifier.
			if( entity.EntityType == "Facility.Support.Support" ){
				return true;
			}
			if( entity.EntityType == "Facility.Support.SupportSteel" ){
				return true;
			}
			if( entity.EntityType == "Facility.UBolt.UBolt" ){
				return true;
			}
			return ( entity.EntityType == "Facility.Machine.Support" );
		}

		#region Keep
		/// <summary>
		/// 干渉対象となるエンティティかどうかを判定
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>対象エンティティならtrue</returns>
		protected bool IsKeepInterferenceItem( Entity entity1, Entity entity2 )
		{
			//他図面を許可しない場合
			if( !Application.InterferenceSettings.External ){
				//外部参照かどうか
				if( CheckExternal( entity1, entity2 ) ){
					return false;
				}
			}
			//レイヤーについて
			//選択対象の場合
			if( this.InterferencePanel.TargetType == InterferencePanel.TargetTypes.Selection ){
				//レイヤーの検索設定を考慮する場合
				if( Application.InterferenceSettings.Layer ){
					//検索対象のレイヤーかどうか
					if( !CheckSearchLayer( entity1, entity2 ) )return false;
				}
			}
			//同一グループのレイヤーを許可しない場合
			if( !Application.InterferenceSettings.LayerGroup ){
				//干渉対象のレイヤーがグループ化されているか
				if( CheckSameLayerGroup( entity1, entity2 ) ){
					return false;
				}
			}
			//同一レイヤーの場合
			if( !Application.InterferenceSettings.SameLayer ){
				//干渉対象のレイヤーが同一かどうか
				if( CheckSameLayer( entity1, entity2 ) ){
					return false;
				}
			}
			//建築レイヤーの場合
			if( !Application.InterferenceSettings.ArchitectureLayer ){
				//建築レイヤーかどうか
				if( CheckArchitectureLayer( entity1, entity2 ) ){
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Check

		/// <summary>
		/// 外部参照かどうか
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>外部参照ならtrue、それ以外false</returns>
		protected static bool CheckExternal( Entity entity1, Entity entity2 )
		{
			// A pair counts as external if either entity has a nonzero ExternalID. So with
			// External off, a pair of one local entity and one referenced entity is dropped.
			if( ( entity1.ExternalID == 0 ) && ( entity2.ExternalID == 0 ) ){
				return false;
			}
			return true;
		}

		/// <summary>
		/// 一致するレイヤーかどうか
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>一致レイヤーならtrue、それ以外false</returns>
		protected bool CheckSearchLayer( Entity entity1, Entity entity2 )
		{
			//カレントビューポートを取得
			Viewport viewport = this.CurrentViewport;
			// Without a current viewport no draw state can be checked, so the pair is treated as
			// matching and kept.
			if( viewport == null ) return true;

			//両者のエンティティを配列化
			Entity[] entities = new Entity[2];
			entities[0] = entity1; entities[1] = entity2;

			//判定ループ
			for( int i = 0;i < entities.Length;i++ ){
				Entity entity = entities[i];

				//描画エンティティを取得
				DrawEntity drawEntity = null;
				if( entity.ExternalID == 0 ){
					// ExternalID 0 means the viewport's own draw entities, looked up by ID.
					// Otherwise the external draw-entity sets are scanned for the one whose
					// setting ID equals the ExternalID.
					drawEntity = viewport.DrawEntities[entity.ID];
				}else{
					for( int j = 0;j < viewport.ExternalDrawEntitiesList.Count;j++ ){
						ExternalDrawEntities extDrawEnts = (ExternalDrawEntities)viewport.ExternalDrawEntitiesList[j];
						if( extDrawEnts == null ) continue;
						if( extDrawEnts.SettingItem.ID == entity.ExternalID ){
							drawEntity = extDrawEnts.DrawEntities[entity.ID];
							break;
						}
					}
				}

				//レイヤーの整合チェック
				if( drawEntity == null ) return false;	//描画エンティティが無い場合は不一致扱い
				if( drawEntity.Entity.NotSearch ) return false;
				if( !drawEntity.Entity.IsStatusSearch ) return false;
				if( !drawEntity.DrawLayer.Search ) return false;
			}

			return true;
		}

		/// <summary>
		/// グループレイヤーに一致するレイヤーかどうか
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>グループレイヤーに一致するレイヤーならtrue、それ以外false</returns>
		protected static bool CheckSameLayerGroup( Entity entity1, Entity entity2 )
		{
			// Group and layer are compared only within the same drawing, so entities from
			// different drawings never match, even when their group names are equal. Being on the
			// same layer also counts as being in the same group.
			if( entity1.ExternalID == entity2.ExternalID ){
				if( entity1.LayerID == entity2.LayerID || entity1.LayerGroupName == entity2.LayerGroupName ){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 同一図面内の同一レイヤーかどうか
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>同一図面内の同一レイヤーならtrue、それ以外false</returns>
		protected static bool CheckSameLayer( Entity entity1, Entity entity2 )
		{
			//ただし同一図面内のみ判定する
			if( entity1.ExternalID == entity2.ExternalID ){
				//レイヤーの比較
				if(entity1.LayerID == entity2.LayerID ){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 建築レイヤーかどうか
		/// </summary>
		/// <param name="entity1">干渉判定対象エンティティ</param>
		/// <param name="entity2">干渉判定エンティティ</param>
		/// <returns>建築レイヤーならtrue、それ以外false</returns>
		protected static bool CheckArchitectureLayer( Entity entity1, Entity entity2 )
		{
			//ただし建築レイヤーのみ判定する
			if( entity1.LayerCategory == Layer.LayerCategory.Architecture && entity2.LayerCategory == Layer.LayerCategory.Architecture ){
				return true;
			}
			return false;
		}

		#endregion

		#region エンティティ取得
		/// <summary>
		/// エンティティを取得
		/// （描画レイヤーで検索にするエンティティのみ取得）
		/// </summary>
		protected List<DbEntities> GetEntitiesForDrawLayerSearch( List<DbEntities> list )
		{
			// Unlike CheckSearchLayer, a missing viewport here yields an empty result, which drops
			// every entity.
			if( CurrentViewport == null ) return new List<DbEntities>();

			List<DbEntities> entityList = new List<DbEntities>();

			foreach( DbEntities entities in list ){
				DbEntities resultEnts = new DbEntities();
				// Each entity is resolved to its draw entity the same way as in CheckSearchLayer.
				// It is kept only if it is searchable, has search status, and sits on a searchable
				// draw layer.
				foreach( DbEntity entity in entities ){
					//描画エンティティを取得
					DrawEntity drawEntity = null;
					if( entity.ExternalID == 0 ){
						drawEntity = CurrentViewport.DrawEntities[entity.ID];
					}else{
						for( int i = 0;i < CurrentViewport.ExternalDrawEntitiesList.Count;i++ ){
							ExternalDrawEntities extDrawEnts = (ExternalDrawEntities)CurrentViewport.ExternalDrawEntitiesList[i];
							if( extDrawEnts == null ) continue;
							if( extDrawEnts.SettingItem.ID == entity.ExternalID ){
								drawEntity = extDrawEnts.DrawEntities[entity.ID];
								break;
							}
						}
					}

					//検索対象かどうか
					if( drawEntity != null ){
						if( !drawEntity.Entity.NotSearch && drawEntity.Entity.IsStatusSearch && drawEntity.DrawLayer.Search ){
							resultEnts.Add( entity );
						}
					}
				}
				// Groups left empty are omitted, so the result can hold fewer groups than the
				// input, and positions no longer line up with the source databases.
				if( resultEnts.Count > 0 )
					entityList.Add( resultEnts );
			}

			return entityList;
		}

		/// <summary>
		/// スリーブを取得
		/// </summary>
		protected List<ISleeve> GetSleevesOnView( Viewport viewport, bool isCheckBeamPenetrationArea )
		{
			List<ISleeve> sleeves = new List<ISleeve>();

			//全エンティティリスト
			List<DbEntities> list;
			list = new List<DbEntities>();
			// The own drawing's entities come first, followed by each external reference database
			// in enumeration order when External is on.
			list.Add( this.FindViewportEntities( this.Database, viewport, true ) );//自図を取得

			//他図面参照するなら Add
			if( Application.InterferenceSettings.External ){
				foreach( ExternalReferenceDatabases.Item extRefDatabase in this.ExternalReferenceDatabases ){
					list.Add( this.FindViewportEntities( extRefDatabase.Database, viewport, true ) );//取得
				}
			}
			//全エンティティリスト チェック
			if( Application.InterferenceSettings.Layer ){ list = GetEntitiesForDrawLayerSearch( list ); }

			if( isCheckBeamPenetrationArea ){//梁貫通エリアチェックの場合
				//全スリーブをリストアップ (いったんキーだけ集める) 
				EntityKeys keys = Utility.GetSleevesForInterferenceBeamPenetrationArea( list );
				//リストからスリーブを取り出し
				sleeves = new List<ISleeve>();
				// Collected keys are resolved back through FindEntity by ExternalID and EntityID.
				// A key that finds nothing, or finds an entity that is not an ISleeve, is skipped.
				foreach( EntityKey key in keys ){
					ISleeve sleeve = this.FindEntity( key.ExternalID, key.EntityID ) as ISleeve;
					if( sleeve != null )
						sleeves.Add( sleeve );
				}

			}else{
				//通常の判定
				foreach( DbEntities entities in list ){
					// Sleeves are appended group by group, so the own drawing's sleeves come
					// before any external ones.
					sleeves.AddRange( Utility.GetSleeves( entities ) );
				}
			}

			return sleeves;
		}
		#endregion
	}
}
