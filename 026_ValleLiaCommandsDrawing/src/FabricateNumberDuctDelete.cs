/*
 * Implements a command that clears fabrication information from duct-unit entities, and shows each
 * labelled duct or duct fitting as a temporary text overlay. OnInitialize records the selection,
 * OnStart and OnBack rebuild the overlay through ShowRubber, OnEnter clears the selected duct
 * units and flushes the changes, and OnEnd removes all overlays. The entities to label come from
 * SystematicsDuct's search callback, and AddRubber routes plain Duct objects and other facility
 * entities to separate builders. rubberItems has to track every item passed to AddRubberItem so
 * that each one can be removed later.
 */
using ValleLia.Entities.Facility;
using ValleLia.Entities;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using System.Runtime.CompilerServices;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 風管加工情報削除コマンド
	/// </summary>
	public class FabricateNumberDuctDelete : Command
	{
		#region =============Fields============

		//選択エンティティ
		private SelectEntity selectEntity;

		/// <summary>
		/// Overlay texts registered through AddRubberItem; the list is emptied on every ShowRubber
		/// call and in OnEnd.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;

		#endregion

		#region ==========Constructors==========

		/// <summary>
		/// Constructor
		/// </summary>
		public FabricateNumberDuctDelete()
		{
		}

		#endregion

		#region ==========Events==========

		#region ====コマンド状態取得関連====

		/// <summary>
		/// コマンドの状態を取得します
		/// </summary>
		/// <param name="status">状態表示用データ構造</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;

			// Enabled when nothing is selected or when any selected entity is a duct unit with
			// fabrication data. The loop's early break leaves i below Count only when a match was
			// found.
			if (selectEntity.Count > 0)
			{
				int i;
				for (i = 0; i < selectEntity.Count; i++)
				{
					if (IsNumberingEnable(selectEntity[i].Entity))
						break;
				}

				if (i < selectEntity.Count)
				{
					status.Enabled = true;
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		#endregion
		/// <summary>
		/// コマンド初期化イベント
		/// </summary>
		/// <param name="cmd">起動時コマンド</param>
		/// <param name="args">起動時引数</param>
		/// <param name="selectEntity">選択エンティティ</param>
		/// <returns>True:正常/False:異常</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			//変数初期化
			this.ObjectStart = (selectEntity.Count > 0);
			this.selectEntity = selectEntity;
			// With a preselection, ObjectStart makes OnEnter end the command after a single pass.
			this.EnterByObjectStart = false;
			this.rubberItems = new List<RubberOfRouteText>();
			return true;
		}

		/// <summary>
		/// コマンド開始イベント
		/// </summary>
		public override void OnStart()
		{
			this.OperationMessage = "指定要删除加工信息的风管";
			this.SelectItem = this.selectEntity;

			ShowRubber();
		}

		/// <summary>
		/// コマンド終了イベント
		/// </summary>
		public override void OnEnd()
		{
			DeleteRubber();
			this.selectEntity.Clear();
		}

		/// <summary>
		/// コマンドモード変更イベント
		/// </summary>
		public override void OnModeChanged()
		{
			//選択エンティティクリア
			this.selectEntity.Clear();
		}

		/// <summary>
		/// OnEnter Event
		/// </summary>
		public override void OnEnter()
		{
			if (this.selectEntity.Count > 0)
			{

				//選択エンティティを取得
				DbEntities entitiesForSelect = this.selectEntity.GetEntities();
				foreach (DbEntity value in entitiesForSelect.Values)
				{
					FacilityEntity fe = value as FacilityEntity;
					// Only duct units are cleared and other selected entities are ignored. Unlike
					// FabricateNumberDelete, no bend-route members are added to the selection.
					if (fe != null && fe.FablicateDuctUnit)
					{
						fe.ClearFabricate();
					}
				}

				// The whole overlay is rebuilt after clearing, rather than removing items by ID,
				// so that it reflects the cleared entities.
				ShowRubber();

				FlushUpdateEntities();
				selectEntity.Clear();

				if (this.ObjectStart)
				{
					// Without a preselection the command stays active for further picks.
					this.CommandEnd();
				}
			}
			else
			{
				// Pressing Enter with nothing selected finishes the command.
				this.CommandEnd();
			}
		}

		/// <summary>
		/// コマンド状態取得イベント
		/// </summary>
		/// <param name="status">状態表示用データ構造</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// 一つ戻り機能
		/// </summary>
		public override void OnBack()
		{
			// The overlays are rebuilt after Undo so the restored duct labels reappear.
			if (this.FlushCount > 0)
			{
				//戻るデータが存在する場合
				//元に戻る判定
				this.Undo();

				ShowRubber();
			}
			else
			{
				//最初のモードなので終了
				ReSelectOnEnd = true;
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 戻るボタンの状態取得
		/// </summary>
		/// <param name="status">状態表示用データ構造</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// エンティティ選択可否判定
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return IsNumberingEnable(entity);
		}

		/// <summary>
		/// OnSelectChanged Event
		/// </summary>
		public override void OnSelectChangedEntity()
		{
		}

		/// <summary>
		/// ショートカットキーのイベント
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		#endregion

		#region ==========Methods==========

		/// <summary>
		/// エンティティの加工情報取得制御判定
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns>True:番号情報が取得できる/False:番号情報が取得できない</returns>
		private static bool IsNumberingEnable(DbEntity entity)
		{
			// Only facility entities that are duct units and still hold fabrication data qualify.
			return entity is FacilityEntity fe && fe.FablicateDuctUnit && fe.HaveFabricateData();
		}

		/// <summary>
		/// ルーバーテキスト情報取得
		/// </summary>
		private void ShowRubber()
		{
			//該当ダクト一覧
			List<RubberOfRouteText> tempRubberItems = this.rubberItems;
			if (tempRubberItems != null)
			{
				foreach (RubberOfRouteText rot in tempRubberItems)
				{
					this.RemoveRubberItem(rot);
				}
				// Existing overlays are removed first, so rebuilding never produces duplicate
				// labels.
				this.rubberItems.Clear();

				DbEntities findFacilityEntities = null;

				if (this.CurrentViewport != null)
				{
					//工事対象風管の取得
					SystematicsDuct systematicsDuct = new SystematicsDuct();
					// A new SystematicsDuct instance supplies the filter callback; unlike the pipe
					// command, the results are not pruned by bend route.
					findFacilityEntities = FindEntities(systematicsDuct.FindEntitiesCallbackNumberinged);
					//一覧に登録
					foreach (DbEntity ent in findFacilityEntities.Values)
					{
						//表示範囲判定
						if (ent.IsDraw(CurrentViewport))
						{
							//ルーバー追加
							this.AddRubber(ent);
						}
					}
				}
			}
		}

		/// <summary>
		/// ルーバー追加
		/// </summary>
		/// <param name="ent">加工情報</param>
		private void AddRubber(DbEntity ent)
		{
			if(ent != null)
			{
				RubberOfRouteText item;
				// This is an exact type test, so only objects whose runtime type is Duct use
				// GetDuctRubberItem.
				if(ent.GetType() == typeof(Duct))
				{
					item = this.GetDuctRubberItem(ent);
				}
				else
				{
					item = this.GetFacilityRubberItem(ent);
				}

				//データチェック
				if(item != null)
				{
					this.AddRubberItem(item);
					rubberItems.Add(item);
				}
			}
		}

		/// <summary>
		/// ルーバーテキスト全削除
		/// </summary>
		private void DeleteRubber()
		{
			if(this.rubberItems != null)
			{
				foreach(RubberOfRouteText rot in this.rubberItems)
				{
					this.RemoveRubberItem(rot);
				}

				this.rubberItems.Clear();
			}
		}

		/// <summary>
		/// ルーバー削除（該当ダクトIDのみ）
		/// </summary>
		/// <param name="removeID">削除エンティティID</param>
		private void RemoveRubber(uint removeID)
		{
			// An ID of 0 never matches; matches are collected first and removed afterwards,
			// because a List cannot be changed while it is enumerated.
			if(removeID != 0 && this.rubberItems != null)
			{
				List<RubberOfRouteText> deleteItems = new List<RubberOfRouteText>();
				foreach(RubberOfRouteText rot in this.rubberItems)
				{
					if(rot.TargetID == removeID)
					{
						this.RemoveRubberItem(rot);
						deleteItems.Add(rot);
					}
				}

				foreach(RubberOfRouteText rot in deleteItems)
				{
					this.rubberItems.Remove(rot);
				}
			}
		}


		/// <summary>
		/// 加工情報を取得して描画要素にセットします
		/// </summary>
		private RubberOfRouteText GetDuctRubberItem(DbEntity ent)
		{
			Duct duct = ent as Duct;
			// A duct without a systematic name gets no label; labelled ducts have their text drawn
			// from the start point to the end point.
			if (duct != null && !string.IsNullOrEmpty(duct.SystematicName))
			{
				// 表示制御消去エリアにかかっているエンティティは表示しない
				if (duct.ContainsHideAreas(this.CurrentViewport))
				{
					return null;
				}
				RubberOfRouteText i = new RubberOfRouteText(duct.StartPoint, duct.EndPoint, duct.SystematicName + "-" + duct.SystematicNumber);
				i.DuctMode = true;
				i.TargetID = ent.ID;
				i.DrawingTargetIDOnly = true;
				i.DispTriangle = true;
				return i;
			}
			return null;
		}


		/// <summary>
		/// 加工情報を取得して描画要素にセットします
		/// </summary>
		private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
		{
			FacilityEntity fe = ent as FacilityEntity;
			if (fe != null)
			{
				// Only duct units with a systematic name are labelled.
				if (fe.FablicateDuctUnit && !string.IsNullOrEmpty(fe.SystematicName))
				{
					// 表示制御消去エリアにかかっているエンティティは表示しない
					if (CurrentViewport != null)
					{
						if (fe.ContainsHideAreas(this.CurrentViewport))
						{
							return null;
						}
					}

					Point basePoint = fe.BasePoint;
					Point basePt = basePoint;

					//並行チェック割れ防止の並行していない方を代入
					Point vector = fe.Vector;
					// For chained fittings the direction is the reverse of chain 1's vector,
					// switching to the viewport-transformed X axis when chain 2 is not parallel.
					// Unchained chambers and duct boxes always use that X axis, and other entities
					// keep their own Vector.
					if (fe.get_ChainedItem(1) != null)
					{
						//継ぎ手の場合のみ
						vector = -fe.get_ChainedItem(1).Vector;
						if (fe.get_ChainedItem(2) != null && !(fe.get_ChainedItem(2).Vector.IsParallel(vector)))
						{
							vector = Point.XVector;//縦に傾いている継手は２番の分岐が並行ではないこともあり得る、継手は管と水平垂直のみと考える
							if (this.CurrentViewport != null)
								vector *= this.CurrentViewport.TransformReverseMatrix;//画面のX方向
						}
					}
					else if (fe.IsChamber() || fe.IsDuctBox())
					{
						//チャンバー　ダクトボックス
						vector = Point.XVector;//縦に傾いている継手は２番の分岐が並行ではないこともあり得る、継手は管と水平垂直のみと考える
						if (this.CurrentViewport != null)
							vector *= this.CurrentViewport.TransformReverseMatrix;//画面のX方向
					}

					if (basePoint.IsNear(basePt))
					{
						//線数値データが一致した場合
						Point pt = fe.GetRouteInfomationBasePoint(true);
						// The label spans 10 times the vector on each side of the
						// route-information base point; with a unit vector along X the text is 20
						// units long.
						var v1 = vector * 10;
						basePoint = pt - v1;
						var v2 = vector * 10;
						basePt = pt + v2;
					}
					{
						RubberOfRouteText i = new RubberOfRouteText(basePoint, basePt, fe.SystematicName + "-" + fe.SystematicNumber);
						i.DuctMode = true;
						i.TargetID = ent.ID;
						i.DrawingTargetIDOnly = true;
						// Unlike the other labels, these set NoWidthCheck and do not set
						// DispTriangle.
						i.NoWidthCheck = true;
						return i;
					}
				}
			}
			return null;
		}
		#endregion
	}

}
