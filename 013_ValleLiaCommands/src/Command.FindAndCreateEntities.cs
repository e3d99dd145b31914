/*
 * Finds drawing entities for commands by pick point, by type, by callback or in an external
 * reference, creates new entities from models, types, names or primitives, and breaks entities
 * into 2D entities for a viewport. Pick-point searches walk a surface's DrawEntities from Tail
 * back through Prev. Before the walk they set the surface's SearchPointInfo with the pick range,
 * and after it they clear it, keeping entities whose search points fall inside that range. Most
 * other finders and creators pass straight to the command's database and then call
 * GC.KeepAlive(this). The 2D explosion either copies an entity whole or turns its export
 * primitives back into general entities through CreateEntitiesPrimitiveBase, handling external
 * reference databases first and then the drawing's own entities.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;

namespace ValleLia.Commands
{
	/// <summary>
	/// コマンド実装基底クラス
	/// </summary>
	public abstract partial class Command
	{
		#region メソッド
		/// <summary>
		/// 図形検索（システム予約用）
		/// </summary>
		protected DbEntities FindEntities(SelectedPoint selectedPoint)
		{
			// Every return path gives this collection, so a missing panel or layout yields an
			// empty result rather than null.
			DbEntities entities		= new DbEntities();
			if( selectedPoint.DrawingPanel == null){
				return entities;
			}
			Layout layout = selectedPoint.Layout;
			if( layout == null){
				return entities;
			}
			System.Drawing.Point point = new System.Drawing.Point();
			System.Drawing.RectangleF range = new System.Drawing.RectangleF();
			Viewport viewport = selectedPoint.Viewport;
			IDrawingSurface drawingSurface;
			DrawEntities drawEntities;
			// With no viewport the pick is made on the layout itself. With a viewport the model
			// point is first mapped to paper with PointToPaper, then to window pixels, and the
			// viewport is also passed to GetSearchRange.
			if( viewport == null){
				drawingSurface = layout;
				drawEntities = layout.DrawEntities;
				point = selectedPoint.DrawingPanel.PointToWindow( (System.Drawing.PointF)selectedPoint.Point);
				range = SelectItem.GetSearchRange( selectedPoint.DrawingPanel, point);
			}
			else{
				drawingSurface = viewport;
				drawEntities = viewport.DrawEntities;
				point = selectedPoint.DrawingPanel.PointToWindow( (System.Drawing.PointF)selectedPoint.Viewport.PointToPaper( selectedPoint.Point));
				range = SelectItem.GetSearchRange( selectedPoint.DrawingPanel, point, selectedPoint.Viewport);
			}
			//外形線の接続判定のための情報初期化
			drawingSurface.SearchPointInfo = new SearchPointInfo();
			// The range is stored on the surface that CreateSearchPointsBeforeEditing receives,
			// before any entity is tested, and is set back to null once the walk ends.
			drawingSurface.SearchPointInfo.SearchRange = range;
			//外形検索
			DrawEntity drawEntity = drawEntities.Tail;
			// The walk starts at Tail and follows Prev, so matching entities are added from the
			// end of the list toward its head; an empty list skips the loop and leaves the result
			// empty.
			if ( drawEntity != null ) {
				do {
					//検索
					if ( drawEntity.IsSearchPoint( range, selectedPoint.DrawingPanel.Scale, false ) ) {
						//検索点作成
						SearchPoints searchPoints = drawEntity.Entity.CreateSearchPointsBeforeEditing( drawingSurface );
						// An entity is added only when its own IsSearchPoint test passes and at
						// least one of its search points lies in the range; a null SearchPoints
						// counts as no hit.
						if ( searchPoints != null ) {
							if ( searchPoints.FindAll( range ).Count > 0 ) {
								entities.Add( drawEntity.Entity as DbEntity );
							}
						}
					}
					drawEntity = drawEntity.Prev;
				} while(drawEntity != null);
			}
			//外形線の接続判定のための情報解放
			drawingSurface.SearchPointInfo = null;
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive(this);
			return entities;
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		protected DbEntities FindEntities(ValleLia.Databases.FindEntities find)
		{
			// Only the find object is passed on; no pick range or surface state is touched here.
			DbEntities entities	= this.database.FindEntities( find);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		/// <param name="externalID">
		/// 外部参照ID　
		/// 0	図面内
		/// 1以上	外部参照図面内図形のID
		/// </param>
		protected DbEntities FindEntities( uint externalID, FindEntitiesCallback callback)
		{
			// externalID 0 searches this drawing. Any other ID searches that external reference
			// database, and an ID not held in ExternalReferenceDatabases yields an empty
			// collection rather than null.
			DbEntities entities = null;
			if( externalID == 0){
				entities	= this.database.FindEntities( callback);
			}
			else{
				if( this.database.ExternalReferenceDatabases.Contains( externalID)){
					Database extDB	= this.database.ExternalReferenceDatabases.Find( externalID).Database;
					entities	= extDB.FindEntities( callback);
				}
				else{
					entities = new DbEntities();
				}
			}
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		protected DbEntities FindEntities( FindEntitiesCallback callback)
		{
			// Same as passing externalID 0, so only this drawing's database is searched.
			return this.FindEntities( 0, callback);
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		/// <param name="exclusionTypes">除外するクラス名の配列</param>
		protected DbEntities FindEntities( System.Type[] types, System.Type[] exclusionTypes)
		{
			// types and exclusionTypes are passed through unchanged to the database search.
			DbEntities entities	= this.database.FindEntities( types, exclusionTypes);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		/// <param name="exclusionTypes">除外するクラス名の配列</param>
		protected DbEntities FindEntities( System.Type type, System.Type[] exclusionTypes)
		{
			DbEntities entities	= this.database.FindEntities( type, exclusionTypes);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 図形検索
		/// </summary>
		protected DbEntities FindEntities( System.Type type)
		{
			// Unlike the pick-point search, this search does not depend on any viewport or pick
			// range.
			DbEntities entities	= this.database.FindEntities( type);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// べての図形検索
		/// </summary>
		protected DbEntities FindEntities()
		{
			DbEntities entities	= this.database.FindEntities();
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 配管図形初配置時専用の図形検索
		/// </summary>
		/// <param name="selectedPoint">指示点</param>
		/// <param name="searchEntNo">0:線・1:設備図形・2:配管経路</param>
		protected DbEntity FindEntityForPipingCreate( SelectedPoint selectedPoint, int searchEntNo)
		{
			//作図情報確認1
			if( selectedPoint.DrawingPanel == null){
				return null;
			}
			//作図情報確認2
			if( selectedPoint.Layout == null){
				return null;
			}
			//作図情報確認3
			if( selectedPoint.Viewport == null){
				// Unlike FindEntities(SelectedPoint), a viewport is required here, and without one
				// null is returned before any range is built.
				return null;
			}
			//作図情報取得
			Viewport viewport = selectedPoint.Viewport;
			DrawEntities drawEntities = viewport.DrawEntities;
			//指示点を取り囲む矩形を取得
			System.Drawing.RectangleF range = new System.Drawing.RectangleF();
			// While a script runs, the range is a square in paper space, built after subtracting
			// the viewport offset, with a side of Viewport.Scale times 5 centred on the point. For
			// example, scale 2 gives side 10 and half 5, so an offset-adjusted point (100, 50)
			// gives X 95, Y 45, width and height 10.
			if( Application.Script.Start){
				Point point	= selectedPoint.Viewport.PointToPaper( selectedPoint.Point);
				point -= selectedPoint.Viewport.Offset;
				double wid		= selectedPoint.Viewport.Scale * 5.0;
				double half		= wid * 0.5;
				range.X			= (float)( point.X - half);
				range.Y			= (float)( point.Y - half);
				float f			= (float)wid;
				range.Width		= f;
				range.Height	= f;
            } else{
				//マウス位置からビューポートまでの範囲選択取得
				System.Drawing.Point point = new System.Drawing.Point();
				// Otherwise the range comes from the point's window position, as in
				// FindEntities(SelectedPoint) with a viewport.
				point = selectedPoint.DrawingPanel.PointToWindow( (System.Drawing.PointF)selectedPoint.Viewport.PointToPaper( selectedPoint.Point));
				range = SelectItem.GetSearchRange( selectedPoint.DrawingPanel, point, selectedPoint.Viewport);
			}
			//外形線の接続判定のための情報初期化
			viewport.SearchPointInfo				= new SearchPointInfo();
			viewport.SearchPointInfo.SearchRange	= range;
			//位置で保存対象を選ぶ
			Matrix matrix = viewport.TransformMatrix;
			// targetZ is the pick point's depth after the viewport's transform matrix, and
			// candidates are ranked by how far their search point's depth lies from it.
			double targetZ	= ( selectedPoint.Point * matrix).Z;
			// -1 is never compared on its own, because the target == null test lets the first hit
			// in.
			double minimum = -1;
			DbEntity target = null;
			for( DrawEntity drawEntity = viewport.DrawEntities.Tail; drawEntity != null; drawEntity = drawEntity.Prev){
                //属性確認
                switch ( searchEntNo ) {
                    case 0:
                        if ( !( drawEntity.Entity is ElectricWire ) ) {
                            continue;
                        }
                        break;
                    default:
                        if ( !( drawEntity.Entity is FacilityEntity ) ) {
                            continue;
                        }
                        if ( searchEntNo == 2 ) {
                            if ( !( (FacilityEntity)drawEntity.Entity ).IsRoute() ) {
                                continue;
                            }
                        }
                        break;
                }
                //検索
                if ( drawEntity.IsSearchPoint( range, selectedPoint.DrawingPanel.Scale, false ) ) {
                    //検索点作成
                    SearchPoints searchPoints = drawEntity.Entity.CreateSearchPointsBeforeEditing( viewport );
                    if ( searchPoints != null ) {
                        List<SearchPoint> list = searchPoints.FindAll( range );
                        if ( list.Count > 0 ) {
                            for ( int i = 0 ; i < list.Count ; ++i ) {
                                //指定線上の点を強制的にスナップ
                                Point point;
                                // For an on-line search point whose line direction is near the Z
                                // vector, the pick point itself is used when it lies on that line,
                                // giving the pick's own depth; otherwise the search point's
                                // position is used.
                                if ( list[ i ] is SearchOnLinePoint ) {
                                    SearchOnLinePoint searchOnLinePoint = list[ i ] as SearchOnLinePoint;
                                    Point unit = Point.ZVector;
                                    Point vector = searchOnLinePoint.Line.Vector;
                                    if ( vector.IsNear( unit ) && searchOnLinePoint.Line.IsOnLine( selectedPoint.Point ) ) {
                                        point = selectedPoint.Point;
                                    } else {
                                        point = list[ i ].Point;
                                    }
                                } else {
                                    point = list[ i ].Point;
                                }
                                //最優先抽出
                                Matrix transformMatrix = selectedPoint.Viewport.TransformMatrix;
                                // A strictly smaller distance is needed to replace the current
                                // target, so on a tie the entity met first in the Tail-to-head
                                // walk wins. Example: with targetZ 0 and hits at depth 3 and then
                                // -1, the second one is kept, at distance 1.
                                double z = System.Math.Abs( ( point * transformMatrix ).Z - targetZ );
                                if ( target == null || minimum > z ) {
                                    target = (DbEntity)drawEntity.Entity;
                                    minimum = z;
                                    // A near-zero distance ends only the loop over this entity's
                                    // search points. The outer walk goes on, but a later entity
                                    // can take over only with a still smaller distance.
                                    if ( Calc.IsNearZero( z ) ) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
			}
			//外形線の接続判定のための情報解放
			viewport.SearchPointInfo	= null;
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			// null here means that no entity of the wanted kind had a search point inside the
			// range.
			return target;
		}
		/// <summary>
		/// 線図形検索
		/// </summary>
		/// <param name="selectedPoint">指示点</param>
		/// <returns>検索線図形群</returns>
		protected ElectricWire FindElectricWireEntity( SelectedPoint selectedPoint)
		{
			// The as cast gives null both when nothing is found and when the found entity is not
			// an ElectricWire.
			return FindEntity( selectedPoint, 0) as ElectricWire;
		}
		/// <summary>
		/// 配管図形を検索
		/// </summary>
		/// <param name="selectedPoint">指示点</param>
		/// <returns>検索配管図形群</returns>
		protected FacilityEntity FindFacilityEntity( SelectedPoint selectedPoint)
		{
			// Kind 1 is passed; the as cast turns a non-FacilityEntity result into null.
			return FindEntity( selectedPoint, 1) as FacilityEntity;
		}
		/// <summary>
		/// 配管図形初配置時専用の配管図形検索
		/// </summary>
		/// <param name="selectedPoint">指示点</param>
		/// <returns>検索配管図形群</returns>
		protected FacilityEntity FindFacilityEntityForPipingCreate( SelectedPoint selectedPoint)
		{
			// Uses the piping-create search with kind 1, so among FacilityEntity hits the one
			// nearest the pick depth is returned.
			return FindEntityForPipingCreate( selectedPoint, 1) as FacilityEntity;
		}
		/// <summary>
		/// 配管経路を検索
		/// </summary>
		/// <param name="selectedPoint">指示点</param>
		/// <returns>検索配管配管経路群</returns>
		protected FacilityEntity FindRouteEntity( SelectedPoint selectedPoint)
		{
			// Kind 2 is passed; a result that is not a FacilityEntity becomes null through the as
			// cast.
			return FindEntity( selectedPoint, 2) as FacilityEntity;
		}
		/// <summary>
		/// 建築図形・壁を検索
		/// </summary>
		/// <param name="viewport">対象ビューポート</param>
		/// <param name="fixture">存在基準図形</param>
		/// <param name="searchEntity">存在確認用指定図形、null指定可</param>
		/// <returns>検索壁図形</returns>
		protected ValleLia.Entities.Architecture.AWall FindArchitectureWallEntity( ValleLia.Drawing.Viewport viewport, ValleLia.Entities.Architecture.Fixture fixture, DbEntity searchEntity)
		{
			//無条件チェック
			if( viewport == null){
				// A null viewport gives null before the fixture's range is built.
				return null;
			}
			//結果確認
			ValleLia.Entities.Architecture.AutoEnvelopeRangeInfo fixtureRange	= fixture.CreateAutoEnvelopeRangeInfo();
			//優先確認
			if( searchEntity != null){
				// A given searchEntity that is an AWall with a box overlapping the fixture's box
				// is returned at once, without the IsDraw check or a database search.
				ValleLia.Entities.Architecture.AWall wall		= searchEntity as ValleLia.Entities.Architecture.AWall;
				if( wall != null){
					ValleLia.Entities.Architecture.AutoEnvelopeRangeInfo wallRange		= wall.CreateAutoEnvelopeRangeInfo();
					// Two boxes overlap when, on each of X, Y and Z, each minimum is at most the
					// other's maximum. Touching counts, so a wall X from 0 to 10 and a fixture X
					// from 10 to 20 overlap.
					if( wallRange.Minimum.X <= fixtureRange.Maximum.X && wallRange.Minimum.Y <= fixtureRange.Maximum.Y && wallRange.Minimum.Z <= fixtureRange.Maximum.Z && wallRange.Maximum.X >= fixtureRange.Minimum.X && wallRange.Maximum.Y >= fixtureRange.Minimum.Y && wallRange.Maximum.Z >= fixtureRange.Minimum.Z){
						GC.KeepAlive( this);
						return wall;
					}
				}
			}
			//クラスタイプ
			System.Type type				= typeof( ValleLia.Entities.Architecture.AWall);
			//図形検索
			ValleLia.Databases.DbEntities	entities	= this.database.FindEntities( type);
			GC.KeepAlive( this);
			// The first AWall, in the database's order, that is drawn in this viewport and whose
			// box overlaps the fixture's is returned. Walls that are not drawn, or that have a
			// null range, are skipped.
			foreach( ValleLia.Databases.DbEntity entity in entities.Values){
				ValleLia.Entities.Architecture.AWall wall				= (ValleLia.Entities.Architecture.AWall)entity;
				if( wall.IsDraw( viewport)){
					//結果確認
					ValleLia.Entities.Architecture.AutoEnvelopeRangeInfo entityRange		= wall.CreateAutoEnvelopeRangeInfo();
					if( entityRange != null && fixtureRange != null && entityRange.Minimum.X <= fixtureRange.Maximum.X && entityRange.Minimum.Y <= fixtureRange.Maximum.Y && entityRange.Minimum.Z <= fixtureRange.Maximum.Z && entityRange.Maximum.X >= fixtureRange.Minimum.X && entityRange.Maximum.Y >= fixtureRange.Minimum.Y && entityRange.Maximum.Z >= fixtureRange.Minimum.Z){ 
						GC.KeepAlive( this);
						return wall;
					}
				}
			}
			// null means no drawn wall overlaps the fixture, or the fixture has no range.
			return null;
		}
		/// <summary>
		/// 図形作成
		/// </summary>
		/// <param name="entity">新規図形のモデル図形</param>
		/// <param name="guidCopy">GUIDコピー区分</param>
		/// <returns>新規図形</returns>
		protected DbEntity CreateEntity( DbEntity entity, bool guidCopy)
		{	
			// guidCopy is passed through unchanged to the database's copy.
			DbEntity createEntity	= this.database.CreateEntity( entity, guidCopy);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntity;
		}
		/// <summary>
		/// 図形作成・GUID引き継ぎ
		/// </summary>
		/// <param name="entity">新規図形のモデル図形</param>
		/// <returns>新規図形</returns>
		protected DbEntity CreateEntity( DbEntity entity)
		{
			DbEntity createEntity	= this.database.CreateEntity( entity);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntity;
		}
		/// <summary>
		/// 図形作成
		/// </summary>
		/// <param name="type">新規図形の図形Class</param>
		/// <returns>新規図形</returns>
		protected DbEntity CreateEntity( System.Type type)
		{
			// The new entity's class is given by type; callers in this file cast the result to
			// that same type.
			DbEntity entity	= this.database.CreateEntity( type);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entity;
		}
		/// <summary>
		/// 図形作成
		/// </summary>
		/// <param name="projectName">図形のプロジェクト名</param>
		/// <param name="className">図形のクラス名</param>
		/// <param name="guid">図形の本体GUID</param>
		/// <returns>新規図形</returns>
		protected DbEntity CreateEntity( string projectName, string className, string guid)
		{
			DbEntity entity	= this.database.CreateEntity( projectName, className, guid);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entity;
		}
		/// <summary>
		/// 図形作成
		/// </summary>
		/// <param name="projectName">図形のプロジェクト名</param>
		/// <param name="className">図形のクラス名</param>
		/// <returns>新規図形</returns>
		protected DbEntity CreateEntity( string projectName, string className)
		{
			DbEntity entity	= this.database.CreateEntity( projectName, className);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return entity;
		}
		/// <summary>
		/// 図形群をコピーして参照ポイントをひとまとめで移動
		/// </summary>
		/// <param name="entities">src',dst'の図形群</param>
		/// <param name="info">srcの参照ポインタ情報</param>
		/// <param name="guidCopy">guidのコピー区分</param>
		/// <returns>ポインタコピー後の図形群src'へ</returns>
		protected DbEntities CreateEntities( DbEntities entities, ReplacedInformation info, bool guidCopy)
		{
			// Entities, info and guidCopy are passed unchanged to the database, which returns the
			// new collection.
			DbEntities createEntities = this.database.CreateEntities( entities, info, guidCopy);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntities;
		}
		/// <summary>
		/// 図形群をコピーして参照ポイントをひとまとめで移動
		/// </summary>
		/// <param name="entities">src',dst'の図形群</param>
		/// <param name="info">srcの参照ポインタ情報</param>
		/// <returns>ポインタコピー後の図形群src'へ</returns>
		protected DbEntities CreateEntities( DbEntities entities, ReplacedInformation info)
		{
			DbEntities createEntities = this.database.CreateEntities( entities, info);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntities;
		}
		/// <summary>
		/// 図形群をコピーして参照ポイントをひとまとめで移動
		/// </summary>
		/// <param name="entities">src',dst'の図形群</param>
		/// <param name="guidCopy">guidのコピー区分</param>
		/// <returns>ポインタコピー後の図形群src'へ</returns>
		protected DbEntities CreateEntities( DbEntities entities, bool guidCopy)
		{
			DbEntities createEntities = this.database.CreateEntities( entities, guidCopy);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntities;
		}
		/// <summary>
		/// 図形群をコピーして参照ポイントをひとまとめで移動(GUID引き継ぎ)
		/// </summary>
		/// <param name="entities">src',dst'の図形群</param>
		/// <returns>ポインタコピー後の図形群src'へ</returns>
		protected DbEntities CreateEntities( DbEntities entities)
		{
			DbEntities createEntities = this.database.CreateEntities( entities);
			//メモリ保存抑止（いやよけりゃ破棄しちゃうから。悪意メソッドできちゃうからなぁ。）
			GC.KeepAlive( this);
			return createEntities;
		}
		/// <summary>
		/// ビューポートを考慮して図形の配置を図形で作成
		/// </summary>
		/// <param name="primBase">PrimBase</param>
		protected DbEntities CreateEntitiesPrimitiveBase( Primitive primBase)
		{
			// A null key is passed; CreateEntitiesPrimitiveBase does not read key in any branch.
			return CreateEntitiesPrimitiveBase( primBase, null);
		}
		/// <summary>
		/// 図形の要素から汎用図形を作成する
		/// <para>
		/// The general entity of the primitive's kind is created with the primitive's shape, pen,
		/// hatch and paint: lines, arcs, circles, paint areas, polylines, texts, points, polygon
		/// meshes and luminaires. Other kinds give no entity. key is the primitive's name in the
		/// Primitives it came from; the entities made do not keep it.
		/// </para>
		/// </summary>
		/// <param name="primBase">PrimBase</param>
		/// <param name="key">要素名</param>
		protected DbEntities CreateEntitiesPrimitiveBase( Primitive primBase, string key)
		{
			// Each branch makes one entity through CreateEntity(Type) and fills it from the
			// primitive. The first matching is test wins, and a primitive of no listed kind yields
			// an empty collection, not null.
			DbEntities entities = new DbEntities();
			if( primBase is ValleLia.Primitives.Line line){
				// The Line, Arc, Circle, PaintArea and Polyline branches copy shape and pen values
				// one by one, while Lines, Text, Points, PolygonMesh and Luminaire hand the whole
				// primitive to SetPrimitive.
				ValleLia.Entities.General.Line entity = (ValleLia.Entities.General.Line)this.CreateEntity( typeof( ValleLia.Entities.General.Line));
				entity.StartPoint = line.Shape.S;
				entity.EndPoint = line.Shape.E;
				entity.PenColor = line.PenColor;
				entity.PenWidth = line.PenWidth;
				entity.PenPattern = line.PenPattern;
				entity.CGColor = line.CGColor;
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Lines lines){
				ValleLia.Entities.General.Lines entity = (ValleLia.Entities.General.Lines)this.CreateEntity( typeof( ValleLia.Entities.General.Lines));
				entity.SetPrimitive( lines);
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Arc arc){
				ValleLia.Entities.General.Arc entity = (ValleLia.Entities.General.Arc)this.CreateEntity( typeof( ValleLia.Entities.General.Arc));
				entity.Normal = arc.Shape.Normal;
				entity.Vector = arc.Shape.Vector;
				entity.CenterPoint = arc.Shape.Center;
				entity.Radius = arc.Shape.Radius;
				entity.StartAngle = arc.Shape.StartAngle;
				entity.SweepAngle = arc.Shape.SweepAngle;
				entity.PenColor = arc.PenColor;
				entity.PenWidth = arc.PenWidth;
				entity.PenPattern = arc.PenPattern;
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Circle circle){
				ValleLia.Entities.General.Circle entity = (ValleLia.Entities.General.Circle)this.CreateEntity( typeof( ValleLia.Entities.General.Circle));
				entity.Normal = circle.Shape.Normal;
				entity.Vector = circle.Shape.Vector;
				entity.CenterPoint = circle.Shape.Center;
				entity.Radius = circle.Shape.Radius;
				entity.PenColor = circle.PenColor;
				entity.PenWidth = circle.PenWidth;
				entity.PenPattern = circle.PenPattern;
				entity.HatchStyle = circle.HatchStyle;
				entity.HatchPitch = circle.HatchPitch;
				entity.HatchWidth = circle.HatchWidth;
				entity.CGColor = circle.CGColor;
				entity.Paint = circle.Paint;
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.PaintArea paintArea){
				ValleLia.Entities.General.PaintArea entity = (ValleLia.Entities.General.PaintArea)this.CreateEntity( typeof( ValleLia.Entities.General.PaintArea));
				// IsSplines may be shorter than Points, and a point with no flag is added as not
				// spline. With 4 points and flags [true, false], the points get true, false,
				// false, false.
				for( int i = 0; i < paintArea.Points.Count; i++){
					bool isSpline = i < paintArea.IsSplines.Count && paintArea.IsSplines[i];
					entity.AddPoint( paintArea.Points[i], isSpline);
				}
				entity.PenColor = paintArea.PenColor;
				entity.PenWidth = paintArea.PenWidth;
				entity.PenPattern = paintArea.PenPattern;
				entity.HatchStyle = paintArea.HatchStyle;
				entity.HatchPitch = paintArea.HatchPitch;
				entity.HatchWidth = paintArea.HatchWidth;
				entity.FrameDisplay = paintArea.FrameDisplay;
				entity.FrameColor = paintArea.FrameColor;
				entity.FrameWidth = paintArea.FrameWidth;
				entity.FramePattern = paintArea.FramePattern;
				entity.Paint = paintArea.Paint;
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Polyline polyline){
				ValleLia.Entities.General.Polyline entity = (ValleLia.Entities.General.Polyline)this.CreateEntity( typeof( ValleLia.Entities.General.Polyline));
				// The whole point list is added in one call, before Closed and the pen and paint
				// values are set.
				entity.Add( polyline.Points);
				entity.Closed = polyline.Closed;
				entity.PenColor = polyline.PenColor;
				entity.PenWidth = polyline.PenWidth;
				entity.PenPattern = polyline.PenPattern;
				entity.HatchStyle = polyline.HatchStyle;
				entity.HatchPitch = polyline.HatchPitch;
				entity.HatchWidth = polyline.HatchWidth;
				entity.CGColor = polyline.CGColor;
				entity.Paint = polyline.Paint;
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Text text){
				ValleLia.Entities.General.Text entity = (ValleLia.Entities.General.Text)this.CreateEntity( typeof( ValleLia.Entities.General.Text));
				entity.SetPrimitive( text);
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Points points){
				ValleLia.Entities.General.Points entity = (ValleLia.Entities.General.Points)this.CreateEntity( typeof( ValleLia.Entities.General.Points));
				entity.SetPrimitive( points);
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.PolygonMesh polygonMesh){
				ValleLia.Entities.General.PolygonMesh entity = (ValleLia.Entities.General.PolygonMesh)this.CreateEntity( typeof( ValleLia.Entities.General.PolygonMesh));
				entity.SetPrimitive( polygonMesh);
				entities.Add( entity);
			}
			else if( primBase is ValleLia.Primitives.Luminaire luminaire){
				ValleLia.Entities.General.Luminaire entity = (ValleLia.Entities.General.Luminaire)this.CreateEntity( typeof( ValleLia.Entities.General.Luminaire));
				entity.SetPrimitive( luminaire);
				entities.Add( entity);
			}
			GC.KeepAlive( this);
			return entities;
		}
		/// <summary>
		/// 2次元図面用の図形に分解する
		/// </summary>
		/// <param name="entity">対象図形</param>
		/// <param name="viewport">出力ビューポート</param>
		/// <param name="layerID">出力レイヤーのID　0はレイヤーIDを引き継ぐ</param>
		/// <param name="viewportName">ビューポートに関連付ける名称</param>
		/// <param name="viewportCreateToShape">外枠</param>
		/// <param name="cuttingLayoutInfoDic">用紙切断情報のキャッシュ保存場所</param>
		protected DbEntities Explode2DEntity( Entity entity, Viewport viewport, uint layerID, string viewportName, bool viewportCreateToShape, System.Collections.Generic.Dictionary<uint, CuttingLayoutInfoForExport2D> cuttingLayoutInfoDic)
		{
			// Paint is turned on for every export. The range is the viewport's margin range when
			// the entity is clipped by the margin, and the full viewport range otherwise.
			Export2DSettings settings		= new Export2DSettings();
			settings.Paint					= true;
			if( entity.IsMarginClip( viewport)){
				System.Drawing.RectangleF range	= viewport.MarginRange;
				Rectangle rectangle				= new Rectangle( range);
				settings.Range					= rectangle;
			}
			else{
				Rectangle rectangle				= new Rectangle( viewport.Range);
				settings.Range					= rectangle;
			}
			// Cutting info is built once per layout ID and kept in the caller's dictionary, so
			// later entities on that layout reuse it. The settings of the entity that first fills
			// an entry are the ones used to build it.
			if( !cuttingLayoutInfoDic.ContainsKey( viewport.Layout.ID)){
				uint id		= viewport.Layout.ID;
				cuttingLayoutInfoDic[id]	= this.CreateCuttingLayoutInfoForExport2D( viewport.Layout, settings);
			}
			CuttingLayoutInfoForExport2D cuttingLayoutInfo	= cuttingLayoutInfoDic[ viewport.Layout.ID];
			viewport.CreateDrawEntityMode	= CreateDrawEntityMode.CheckNot;
			// ペン情報
			short penColor			= entity.PenColor;
			// For each of colour, pattern and width, a value of 0 on the entity is replaced by the
			// layer's value for this viewport.
			if( penColor == 0){
				penColor			= entity.GetLayerPenColor( viewport);
			}
			short penPattern		= entity.PenPattern;
			if( penPattern == 0){
				penPattern			= entity.GetLayerPenPattern( viewport);
			}
			short penWidth			= entity.PenWidth;
			if( penWidth == 0){
				penWidth			= entity.GetLayerPenWidth( viewport);
			}
            // A FacilityEntity that can be drawn as a single depiction in this viewport takes its
            // single pattern and width instead, again falling back to the layer when 0. The colour
            // keeps the value found above.
            switch (entity) {
                case FacilityEntity facilityEntity:
                    //設備図形
                    if (viewport != null && facilityEntity.canSingleDepiction(viewport)) {
                        penPattern = facilityEntity.SinglePenPattern;
                        if (penPattern == 0) {
                            penPattern = facilityEntity.GetLayerSinglePenPattern(viewport);
                        }
                        penWidth = facilityEntity.SinglePenWidth;
                        if (penWidth == 0) {
                            penWidth = facilityEntity.GetLayerSinglePenWidth(viewport);
                        }
                    }
                    break;

                default:
                    break;
            }
            PrimitiveList plist = entity.GetExport2DPrimitiveList(viewport, settings, cuttingLayoutInfo);
			// A null primitive list makes nothing for this entity and returns null, which both
			// callers test for.
			if( plist == null){
				return null;
			}
			// In outer-frame mode every Line primitive is first set to the base point's depth. The
			// list then goes through SimplifyPolyLine, CompoundLines and SimplifyPaintArea in that
			// order, each one replacing plist.
			if( viewportCreateToShape){
				//外枠
				AlignLineZpoint( plist, viewport, entity.BasePoint);
			}
			plist = SimplifyPolyLine( plist, viewport, entity.BasePoint, viewportCreateToShape);
			plist = CompoundLines( plist, layerID, viewportName);
			//空色空白パターン除去
			plist = SimplifyPaintArea( plist, viewport, entity.BasePoint);
			DbEntities entities = new DbEntities();
			foreach ( Primitive primitive in plist ) {
				//ビューポートからページまで飛ばす
				primitive.Move( -viewport.TransformOffset);
				primitive.Scale( 1.0 / viewport.TransformScale);
				primitive.Rotate( viewport.TransformReverseMatrix);
				//図形作成
				DbEntities updataEntities	= new DbEntities();
				// Only a primitive whose exact type is Lines takes this branch, and its pen width
				// is made non-negative before SetPrimitive. Any other primitive, subclasses of
				// Lines included, goes through CreateEntitiesPrimitiveBase.
				if( primitive.GetType() == typeof( ValleLia.Primitives.Lines)){
					//2次元Lines特格処理
					ValleLia.Primitives.Lines lines	= primitive as ValleLia.Primitives.Lines;
					ValleLia.Entities.General.Lines entity2D	= (ValleLia.Entities.General.Lines)this.CreateEntity( typeof( ValleLia.Entities.General.Lines));
					entity2D.PenColor	= lines.PenColor;
					entity2D.PenWidth	= System.Math.Abs( lines.PenWidth);
					entity2D.PenPattern	= lines.PenPattern;
					entity2D.CGColor	= lines.CGColor;
					entity2D.SetPrimitive( lines);
					updataEntities.Add( entity2D);
				}
				else{
					updataEntities		= CreateEntitiesPrimitiveBase( primitive);
				}
				foreach( DbEntity dbEntity in updataEntities){
					CommonEntity ent	= dbEntity as CommonEntity;
					// Only CommonEntity results are kept. A layerID of 0 copies the source
					// entity's layer, and the pen values resolved above are applied through
					// SetEntityPenInfo.
					if( ent != null){
						//レイヤ
						if( layerID != 0){
							ent.LayerID	= layerID;
						}
						else{
							ent.LayerID	= entity.LayerID;
						}
						ent.ViewportName		= viewportName;
						SetEntityPenInfo( ent, penColor, penPattern, penWidth);
						entities.Add( ent);
					}
				}
			}
			// Grouping runs only outside outer-frame mode when plist held more than one primitive;
			// the count is of primitives, not of entities made.
			if( !viewportCreateToShape && plist.Count > 1){
				this.Grouping( entities);
			}
			return entities;
		}
		/// <summary>
		/// 2次元図面用の図形に分解する
		/// </summary>
		/// <param name="viewport">外部参照情報付きビューポート</param>
		/// <param name="layerID">出力レイヤーのID　0はレイヤーIDを引き継ぐ</param>
		/// <param name="viewportName">ビューポートに関連付ける名称</param>
		/// <param name="version">図面バージョン</param>
		/// <param name="viewportCreateToShape">外枠</param>
		/// <param name="cuttingLayoutInfoDic">用紙切断情報のキャッシュ保存場所</param>
		protected DbEntities Explode2DEntity( Viewport viewport, uint layerID, string viewportName, uint version, bool viewportCreateToShape, System.Collections.Generic.Dictionary<uint, CuttingLayoutInfoForExport2D> cuttingLayoutInfoDic)
		{
			// External reference databases are handled first and this drawing's own entities
			// after, so an internal entity whose ID is already in the result is skipped later.
			DbEntities entities	= new DbEntities();
			//外部参照図形の分解
			foreach( ExternalReferenceDatabases.Item externalReferenceItem in this.database.ExternalReferenceDatabases)
			{
				ExternalReferenceSetting.Item externalReferenceSettingItem	= externalReferenceItem.SettingItem;
				uint referenceViewportID	= externalReferenceSettingItem.ReferenceViewportID;
				// BeginExternal switches the viewport to the external database's referenced
				// viewport. The finally block calls EndExternal and restores OriginOffset even
				// when handling an entity throws.
				viewport.BeginExternal( externalReferenceItem.Database.Viewports[referenceViewportID], externalReferenceSettingItem);
				Point baseOriginOffset = viewport.OriginOffset;

				try {
					Matrix transformMatrix = viewport.TransformMatrix;
					// The reference base point is scaled by TransformScale, multiplied by the
					// transform matrix and added to the saved origin offset for as long as this
					// reference is being handled.
					Point refBasePoint = externalReferenceSettingItem.BasePoint * viewport.TransformScale * transformMatrix;
					viewport.OriginOffset = baseOriginOffset + refBasePoint;
				foreach ( DbEntity entity in externalReferenceItem.Database.Entities ) {
					Entity ent	= entity as Entity;
					if( ent == null){
						continue;
					}
					//外部参照の出力対象でない場合
					if(!ent.IsEnableExport( viewport)){
						continue;
					}
					// Copy-type entities are cloned whole and keep their kind, and all others are
					// exploded into general entities. In both cases the results are then moved by
					// MoveExternalReferenceEntity.
					if( IsCopyExplode2DEntity( ent, version, viewportCreateToShape)){
						//図形をコピー
						//描画提示できない場合
						if(!CanExplode2DEntity( viewport, ent)){
							continue;
						}
						// コピー図形作成
						Entity newEntity; // 外部参照から外した図面図形
						newEntity	= (Entity)this.CreateEntity( ent);
						//属性をコピー
						this.SetEntityPenInfo( viewport, newEntity, ent);
						newEntity.LayerID		= layerID;
						// A CommonEntity copy gets ViewportName, otherwise a Symbol copy gets
						// ShowViewportName, and other kinds get neither.
						CommonEntity ent2D		= newEntity as CommonEntity;
						if( ent2D != null){
							ent2D.ViewportName		= viewportName;
						}
						else{
							Symbol symbol	= newEntity as Symbol;
							if( symbol != null){
								symbol.ShowViewportName	= viewportName;
							}
						}
						entities.Add( newEntity);
						//外部参照移動
						if( newEntity != null){
							this.MoveExternalReferenceEntity( externalReferenceItem, newEntity as IMove);
						}
					}
					else{
						//分解シェイプを作成
						DbEntities createEntities = this.Explode2DEntity( ent, viewport, layerID, viewportName, viewportCreateToShape, cuttingLayoutInfoDic);
						// A null result from the explosion adds and moves nothing for this entity.
						if( createEntities != null){
							entities.Add( createEntities);
							foreach( DbEntity dbEntity in createEntities){
								if( dbEntity != null){
									//外部参照移動
									this.MoveExternalReferenceEntity( externalReferenceItem, dbEntity as IMove);
								}
							}
						}
					}
                            
				} // 外部参照データべースから図形検索
				}finally{
					viewport.EndExternal();
					viewport.OriginOffset = baseOriginOffset;
				}
			} // べての外部参照データべースから図形検索
			
			//図面から図形検索
			DbEntities internalEntities	= this.database.FindEntities( typeof( ValleLia.Entities.Entity));
			// Every Entity in this drawing goes through the same export, copy and explode checks
			// as above, but its copies and exploded pieces are not moved by any external
			// reference.
			foreach ( Entity ent in internalEntities) {
				//外部参照の出力対象でない場合
				if(!ent.IsEnableExport( viewport)){
					continue;
				}
				//分解済みの場合
				if( entities.Contains(ent.ID)){
					continue;
				}
				// This uses the same copy rules as the external pass, with version deciding how
				// Measure entities are treated.
				if( IsCopyExplode2DEntity( ent, version, viewportCreateToShape)){
					//図形をコピー
					//描画提示できない場合
					if(!CanExplode2DEntity( viewport, ent)){
						continue;
					}
					// コピー図形作成
					Entity newEntity; // 外部参照から外した図面図形
					newEntity	= (Entity)this.CreateEntity( ent);
					this.SetEntityPenInfo( viewport, newEntity, ent);
					newEntity.LayerID		= layerID;
					CommonEntity ent2D		= newEntity as CommonEntity;
					if( ent2D != null){
						ent2D.ViewportName		= viewportName;
					}
					else{
						Symbol symbol	= newEntity as Symbol;
						if( symbol != null){
							symbol.ShowViewportName	= viewportName;
						}
					}
					entities.Add( newEntity);
				}
				else{
					//分解シェイプを作成
					DbEntities createEntities = this.Explode2DEntity( ent, viewport, layerID, viewportName, viewportCreateToShape, cuttingLayoutInfoDic);
					if( createEntities != null){
						entities.Add( createEntities);
					}
				}
			}
			return entities;
		}
		/// <summary>
		/// Types are compared exactly, so subclasses of Text, Image, Symbol or Measure are never
		/// copied and are exploded instead. In outer-frame mode Symbol and Measure are exploded
		/// too.
		/// </summary>
		protected bool IsCopyExplode2DEntity( Entity entity, uint version, bool viewportCreateToShape)
		{
			//コピー区分
			System.Type type	= entity.GetType();
			if( viewportCreateToShape){
				//ビューポートの外枠用
				if( type == typeof( ValleLia.Entities.General.Text) || type == typeof( ValleLia.Entities.General.Image)){
					return true;
				}
			}
			else{
				//およそ図面用
				if( type == typeof( ValleLia.Entities.General.Text) || type == typeof( ValleLia.Entities.General.Image) || type == typeof( ValleLia.Entities.Facility.Symbol)){
					return true;
				}
				else if( type == typeof( ValleLia.Entities.General.Measure)){
					ValleLia.Entities.General.Measure measure	= (ValleLia.Entities.General.Measure)entity;
					// Below the higher version constant, an affix-enabled Measure is exploded.
					// Otherwise a Measure below the lower constant is copied only under the
					// conditions noted below, and from the lower constant on it is copied.
					if( version < 0x9010000 && measure.IsAffixEnabled){
						return false;
					}
					else{
						// Below this version a measure is copied only when it does not use
						// automatic WH notation and its text is placed at the left bottom.
						if( version < 0x4010000){
							if( measure.IsInWHNotationOnAuto){
								return false;
							}
							//位置が左下以外は自動変更された図面として表示する
							if( measure.TextAlignment != ValleLia.Drawing.Text.Alignment.LeftBottom){
								return false;
							}
							return true;
						}
						else{
							//constructionは図面で自動補正するのでそのままのコピー
							return true;
						}
					}
				}
			}
			// Every type not listed above, in either mode, is exploded.
			return false;
		}
		/// <summary>
		/// 2次元図面作成時のシェイプの調整
		/// </summary>
		/// <param name="primList">シェイプ線群</param>
		/// <param name="viewport">シェイプ表示位置情報</param>
		/// <param name="basePoint">代表点</param>
		protected void AlignLineZpoint( ValleLia.Primitives.PrimitiveList primList, ValleLia.Drawing.Viewport viewport, ValleLia.Math.Point basePoint)
		{
			// The base point is taken into output space in the order the explosion later reverses:
			// transform matrix, then TransformScale, then TransformOffset.
			Point p;
			p	= basePoint;
			Matrix transformMatrix = viewport.TransformMatrix;
			p *= transformMatrix;
			p *= viewport.TransformScale;
			p += viewport.TransformOffset;
			// Only Line primitives get both end Z values set to that depth; all other primitives
			// in the list are left as they are.
			foreach ( Primitive currerntPrim in primList ) {
				ValleLia.Primitives.Line currentLine = currerntPrim as ValleLia.Primitives.Line;
				if ( currentLine != null ) {
					currentLine.Shape.S.Z = p.Z;
					currentLine.Shape.E.Z = p.Z;
				}
			}
		}
		#endregion
	}

}
