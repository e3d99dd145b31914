/*
 * Adds a point to the selected marker-shape entities at positions the user picks, with a live
 * preview while the pointer moves. OnInitialize keeps only IMarker entries with IsMarkerShape set
 * and reads the symbol name, multiple mode and optional base point from args. OnMovePoint cancels
 * the previous tentative edit and calls Add again. OnSelectChangedPoint flushes that edit, then
 * either ends the command or, in multiple mode, starts the next pick. When a base point was given,
 * each picked point becomes the next base point, and OnBack undoes one addition and restores the
 * earlier base point.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common {

	/// <summary>
	/// AddPoint
	/// </summary>
	public class AddPoint : Command {

		/// <summary>
		/// 一つ前の位置？
		/// </summary>
		private PointArray backPoints;

		/// <summary>
		/// 選択した要素
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// 要素集合
		/// </summary>
		private DbEntities entities;

		/// <summary>
		/// 位置選択情報
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 配置文字列
		/// </summary>
		private string name;

		/// <summary>
		/// 基準位置
		/// </summary>
		private Point basePoint;

		/// <summary>
		/// 複数モード？
		/// </summary>
		private bool multipleMode;

		/// <summary>
		/// Holds the result of the last Add; when true, OnSelectChangedPoint ends the command. Add
		/// as shown only returns false, so multiple mode continues until Enter or Back.
		/// </summary>
		private bool endFlag;

		/// <summary>
		/// 配線情報マーク移動時の属性を保持するタグ
		/// </summary>
		private class TagArticleMarkPoint {
			/// <summary>
			/// Both fields are filled in Add by the wire's Lerp call: Point is the mark position
			/// snapped onto the wire, and LineNo is the index of the segment it lay on before the
			/// edit.
			/// </summary>
			public Point Point;	// 位置情報
			public int LineNo;	// 線分情報（配線要素）
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AddPoint() {
		}

		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">
		/// [0] MakeMark or MakeMarkLine or MakeMarkArea
		/// </param>
		/// <param name="args">
		/// [0] MakeMark or MakeMarkLine or MakeMarkArea
		/// [1] TrackerInfo
		/// [2] 記号名
		/// [3] MultipleMode
		/// [4] BasePoint
		/// </param>
		/// <param name="selectEntity">
		/// 選択した要素
		/// </param>
		/// <returns>
		/// true:初期化成功, false:初期化失敗
		/// </returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			
			// 選択状態を取得する。
			var removeIDs = new UInt32Collection();
			// IDs are collected first and removed after the loop, so the selection is not changed
			// while it is being enumerated.
			foreach (var entry in selectEntity.Items) {
				var entity = entry.Entity as IMarker;
				if (entity == null || !(entity.IsMarkerShape)) {
					removeIDs.Add(entry.Entity.ID);
				}
			}
			selectEntity.Remove(removeIDs);
			this.selectEntity = selectEntity;
			
			// 選択した要素を取得する
			// ※独自の要素のためそのまま利用する
			DbEntities entities = selectEntity.GetEntities();
			// Kept for every later preview, since OnMovePoint passes this same set to Add each
			// time.
			this.entities = entities;

			// 選択した要素があるかどうか
			if (entities.Count <= 0) {
				GC.KeepAlive(this);
				return false;
			}

			// 引数の数が適切かどうか
			if (args.Length < 3) {
				// args[2] is the symbol name, so at least three arguments are required.
				return false;
			}
			
			// 引数がコマンドモード移行以外かどうか
			if (args[1] != "TrackerInfo") {
				GC.KeepAlive(this);
				return false;
			}

			// 記号名
			this.name = args[2];

			// 位置選択情報を作成
			this.selectPoint = new SelectPoint();

			// 引数の数が適切かどうか
			if (args.Length >= 4) {
				this.multipleMode = StringConvert.ToBoolean(args[3]);
			}
			
			// 引数の数が適切かどうか
			if (args.Length >= 5) {
				// backPoints is only created here, so base point chaining and its undo in OnBack
				// work only when args[4] was supplied.
				var basePoint = Point.Parse(args[4]);
				this.basePoint = basePoint;
				
				// 基準点を位置選択情報に登録
				this.selectPoint.SetBasePoint(this.basePoint);

				// 一つ前の位置を初期化
				this.backPoints = new PointArray();
			}

			endFlag = false;
			return true;
		}

		/// <summary>
		/// コマンド開始
		/// </summary>
		public override void OnStart() {
			this.OperationMessage = "追加する点の位置を指定します";
			this.SelectItem = this.selectPoint;
		}

		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void OnEnd() {
		}

		/// <summary>
		/// エンター時
		/// </summary>
		public override void OnEnter() {
			this.CommandEnd();
		}

		/// <summary>
		/// エンター時の状態
		/// </summary>
		public override void OnEnterStatus(CommandStatus status) {
			// Enter is enabled only after at least one addition has been flushed.
			if (this.FlushCount > 0) {
				status.Enabled = true;
			} else {
				status.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る時
		/// </summary>
		public override void OnBack() {
			// With nothing flushed, Back ends the command and asks for reselection; otherwise it
			// undoes the last addition. For example, with base A and picks B then C, backPoints is
			// [A, B] and the base is C; one Back restores base B and leaves [A].
			if (this.FlushCount == 0) {
				this.ReSelectOnEnd = true;
				this.CommandEnd();
			} else {
				this.Undo();

				// 一つ前に移動
				if (this.backPoints != null) {
					var pos = this.backPoints.Count - 1;
					this.basePoint = this.backPoints[pos];
					this.selectPoint.SetBasePoint(this.basePoint);
				
					// 要素を削除
					var index = this.backPoints.Count - 1;
					this.backPoints.RemoveAt(index);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻る時の状態
		/// </summary>
		public override void OnBackStatus(CommandStatus status) {
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動する時
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem) {
			
			// データベースが格納されている要素へ追加
			this.CancelUpdateEntities();
			// Cancelling first means only one tentative addition exists at a time as the pointer
			// moves.
			this.endFlag = this.Add(this.entities, tempItem);

			// 全体再描画を要求
			this.SetRedrawRubber();
		}

		/// <summary>
		/// 移動が終わった時
		/// </summary>
		public override void OnLeavePoint() {
			
			// データベースが格納されている要素への追加をキャンセル
			this.CancelUpdateEntities();

			// 全体再描画を要求
			this.SetRedrawRubber();
		}

		/// <summary>
		/// 位置選択が変更された時
		/// </summary>
		public override void OnSelectChangedPoint() {
			
			// データベースが格納されている要素への追加を確定
			this.FlushUpdateEntities();

			// 複数指定ならば、次の位置指定へ
			if (this.multipleMode && this.endFlag == false) {
				// Chaining happens only with a base point and exactly one picked point: the old
				// base is pushed and the pick becomes the new base. The selection is then cleared
				// for the next pick.
				if (this.backPoints != null && this.selectPoint.Count == 1) {
					
					// 一つ前の位置として記憶
					this.backPoints.Add(this.basePoint);

					// マウスの位置に更新
					var selectedPoint = this.selectPoint[0];
					this.basePoint = selectedPoint.Point;
					this.selectPoint.SetBasePoint(this.basePoint);
				}
				this.selectPoint.Clear();
			} else {
				
				// コマンドを終了
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 選択した要素が変更された時
		/// </summary>
		/// <returns>
		/// true:選択する, false:選択しない
		/// </returns>
		public override bool OnSelectingEntity(DbEntity entity) {
			var marker = entity as IMarker;
			if (marker != null && marker.IsMarkerShape) {
				return base.OnSelectingEntity(entity);
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 指定位置に追加
		/// </summary>
		/// <returns>
		/// true:追加確定, false:追加継続
		/// </returns>
		private bool Add(DbEntities entities, SelectedPoint selectPoint) {
			
			// 要素を選択している状態で配置する。
			var arg = new AddPointArg();
			// Every IAddPoint entity receives the same argument: the symbol name plus the picked
			// point and viewport.
			arg.Name = this.name;
			arg.Point = selectPoint.Point;
			arg.Viewport = selectPoint.Viewport;

			// 各要素情報を追加
			foreach (var entity in entities.Values) {
				var addPoint = entity as IAddPoint;
				if (addPoint != null) {

					//-----------------
					// 編集前の位置情報
					//-----------------

					// 結線でマークが配線線分からずれた場合線分に合わせる。
					var tagArticleMarks = (Dictionary<Int16, TagArticleMarkPoint>)null;
					// For wires, each article mark's position is snapped onto the wire and its
					// segment index is recorded before the edit, so the mark can be re-placed
					// against that segment afterward.
					var wire = entity as ElWire;
					if (wire != null) {
						tagArticleMarks = new Dictionary<Int16, TagArticleMarkPoint>();
						var articleMarks = wire.GetArticleMarkIDs();
						for (int idIndex = 0; idIndex < articleMarks.Length; ++idIndex) {
							var id = articleMarks[idIndex];
							var tag = new TagArticleMarkPoint();
							var base_pos = default(Point);
							tag.Point = wire.Lerp(wire.OwnerDrawingSurface, wire.get_ArticleMarkPosition(id), ref base_pos, ref tag.LineNo);
							tagArticleMarks[id] = tag;
						}
					}

					//----------
					// 要素操作
					//----------

					// 要素に項目を追加
					addPoint.AddPoint(arg);

					//-----------------
					// 編集前後の差分
					//-----------------

					// 結線でマークが配線線分からずれた場合線分に合わせる。
					if (wire != null) {
						var articleMarks = wire.GetArticleMarkIDs();
						for (int idIndex = 0; idIndex < articleMarks.Length; ++idIndex) {
							var id = articleMarks[idIndex];
							int line_no = tagArticleMarks[id].LineNo;
							var line = wire.GetLine(wire.OwnerDrawingSurface, line_no);
							var point = tagArticleMarks[id].Point;
							// The mark is projected onto the segment at its recorded pre-edit
							// index, now taken from the edited wire. A mark that falls before the
							// start of segment 0 (e.g. param -0.2) or past the end of the last
							// segment (param above 1) is removed. Any other mark, such as param
							// 1.3 on a middle segment, is moved to line.Lerp(param).
							double param = line.GetProjectInterpolater(point);
							
							// マークがもとの線分より大きく外れた場合はマークを削除する。
							if (param < 0 && tagArticleMarks[id].LineNo == 0
							 || param > 1 && tagArticleMarks[id].LineNo == wire.GetLineCount() - 1) {
								wire.RemoveArticleMark(id);
								continue;
							}
							
							// マークを元の線分上に投影した位置へ移動する。
							var projectPoint = line.Lerp(param);
							wire.SetArticleMarkPoint(wire.OwnerDrawingSurface, id, projectPoint);
						}
					}
				}
			}

			//----------------
			// [共通] 回線更新
			//----------------

			// ワイヤー更新
			foreach (var entity in entities.Values) {
				var wire = entity as ElWire;
				if (wire != null) {
					wire.UpdateHiddenLineMarks();
				}
			}

			// 単数処理
			GC.KeepAlive(this);
			// Always false, so endFlag stays false.
			return false;
		}
	}
}
