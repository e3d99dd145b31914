/*
 * Implements a command that clears fabrication information from selected pipes and fittings, and
 * shows each numbered entity's systematic label as a temporary text overlay. OnInitialize stores
 * the incoming selection and uses its size to decide whether the command ends after a single
 * Enter. OnStart and OnBack rebuild the overlay through ShowRubber, which filters the database
 * with FindEntitiesCallbackNumberinged and builds one text item per visible entity via AddRubber.
 * OnEnter adds bend-route members to the selection, clears their fabrication data, drops the
 * matching overlays and flushes the changes, which OnBack can undo. The rubberItems list has to
 * mirror every item registered with AddRubberItem so that DeleteRubber in OnEnd can remove them
 * all.
 */
using ValleLia.Entities.Facility;
using ValleLia.Entities;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 加工情報削除コマンド
	/// </summary>
	public class FabricateNumberDelete : Command
	{
		#region =============Fields============

		//選択エンティティ
		private SelectEntity selectEntity;

		/// <summary>
		/// Overlay texts currently registered with AddRubberItem, kept so they can be removed one
		/// at a time by target ID or all at once.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;

		#endregion

		#region ==========Constructors==========

		/// <summary>
		/// Constructor
		/// </summary>
		public FabricateNumberDelete()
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
			// The command always exists but starts disabled, and is enabled only when nothing is
			// selected or at least one selected entity passes IsNumberingEnable.
			status.Exists = true;
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				int i;
				for (i = 0; i < selectEntity.Count; i++)
				{
					if (IsNumberingEnable(selectEntity[i].Entity))
						break;
				}

				// The loop breaks on the first entity that qualifies, so i below Count means a
				// match was found. For example, with 3 entities selected and the second one
				// qualifying, i stops at 1.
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
			// With a preselection, ObjectStart makes OnEnter end the command after one deletion;
			// without one, the user can keep picking.
			this.EnterByObjectStart = false;

			this.selectEntity = selectEntity;

			//選択モジュール起動フラグ
			selectEntity.EnabledSelectModule = false;

			// Created here so that ShowRubber, RemoveRubber and DeleteRubber find an empty list
			// rather than null.
			this.rubberItems = new List<RubberOfRouteText>();
			return true;
		}

		/// <summary>
		/// コマンド開始イベント
		/// </summary>
		public override void OnStart()
		{
			this.OperationMessage = "指定要删除加工信息的管";
			this.SelectItem = this.selectEntity;

			// Labels every entity that still holds fabrication data, so the user can see what is
			// available to clear.
			ShowRubber();
		}

		/// <summary>
		/// コマンド終了イベント
		/// </summary>
		public override void OnEnd()
		{
			// Overlays are removed before the selection is cleared, so no label outlives the
			// command.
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
				DbEntities entities = this.selectEntity.GetEntities();
				// Collects the bend-route IDs of every selected facility entity, so a whole bend
				// route is cleared even when only one part of it was picked.
				List<uint> bendIds = new List<uint>();
				foreach (DbEntity value in entities.Values)
				{
					if (!bendIds.Contains(value.ID))
					{
						FacilityEntity fe = value as FacilityEntity;
						if (fe != null)
							bendIds.AddRange(fe.GetBendRouteIDs());
					}
				}
				foreach (uint id in bendIds)
				{
					// Adds route members that are not already selected, looking each one up by ID;
					// IDs that resolve to no entity are skipped.
					if (!entities.Contains(id))
					{
						DbEntity ent = FindEntity(id);
						if (ent != null)
						{
							entities.Add(ent);
						}
					}
				}

				foreach (DbEntity value in entities.Values)
				{
					FacilityEntity fe = value as FacilityEntity;
					// Duct units are left untouched here, because FabricateNumberDuctDelete clears
					// those.
					if (fe != null && !fe.FablicateDuctUnit)
					{
						fe.ClearFabricate();
						// Removes only this entity's overlay instead of rebuilding the whole
						// overlay.
						RemoveRubber(fe.ID);
					}
				}

				// Commits the cleared entities; FlushCount then lets OnBack undo them.
				FlushUpdateEntities();
				selectEntity.Clear();

				// Without a preselection the command stays active for further picks.
				if (this.ObjectStart)
				{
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
			// The overlays are rebuilt after Undo because the restored entities have fabrication
			// labels again.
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
			// Picking is limited to the same entities that enable the command in OnCommandStatus.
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
			//バルブ計算書出力支援ツールの使用確認と４種類判定
			var valve = entity as ValleLia.Entities.IFabricateListUpForValveJoint;
			// Valve joints that carry systematic values qualify whatever their facility flags are.
			if (valve != null && valve.IsExistSystematicValue())
			{
				return true;
			}

			FacilityEntity fe = entity as FacilityEntity;
			if (fe != null)
			{
				// Duct and spiral-duct units are excluded; other facility entities qualify only if
				// they hold fabrication data.
				if (fe.FablicateDuctUnit) return false;
				if (fe.FablicateSpiralDuctUnit) return false;
				if (fe.HaveFabricateData()) return true;
			}
			return false;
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

				// Without a current viewport nothing is collected, and the overlay stays empty.
				if (this.CurrentViewport != null)
				{
					//工事対象風管の取得
					findFacilityEntities = this.FindEntities(FindEntitiesCallbackNumberinged);
					// The found set is passed by ref to
					// Systematics.RemoveBendRouteWithoutLongestPipe together with the viewport;
					// only entities left in it afterwards get labels.
					Systematics.RemoveBendRouteWithoutLongestPipe(ref findFacilityEntities, this.CurrentViewport);
					//一覧に登録
					foreach (DbEntity ent in findFacilityEntities.Values)
					{
						//表示範囲判定
						if (ent.IsDraw(CurrentViewport))
						{
							//ルーバー追加
							AddRubber(ent);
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
			if (ent != null)
			{
				RubberOfRouteText item;
				// This is an exact type test, so subclasses of Pipe go through
				// GetFacilityRubberItem instead.
				if (ent.GetType() == typeof(Pipe))
				{
					item = this.GetPipeRubberItem(ent);

				}
				else
				{
					item = GetFacilityRubberItem(ent);
				}

				//データチェック
				if (item != null)
				{
					// Registering the item for display and tracking it in rubberItems happen
					// together, which keeps the two in step.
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
			if (this.rubberItems != null)
			{
				foreach (RubberOfRouteText rot in this.rubberItems)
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
			// An ID of 0 never matches anything.
			if (removeID != 0 && this.rubberItems != null)
			{
				// Matches are collected first and removed afterwards, because removing from a List
				// while enumerating it throws.
				List<RubberOfRouteText> deleteItems = new List<RubberOfRouteText>();
				foreach (RubberOfRouteText rot in this.rubberItems)
				{
					if (rot.TargetID == removeID)
					{
						this.RemoveRubberItem(rot);
						deleteItems.Add(rot);
					}
				}

				foreach (RubberOfRouteText rot in deleteItems)
				{
					this.rubberItems.Remove(rot);
				}
			}
		}

		/// <summary>
		/// 管の加工情報を取得して描画要素にセットします
		/// </summary>
		private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
		{
			Pipe pipe = ent as Pipe;
			// A pipe without a systematic name gets no label.
			if (pipe != null && !string.IsNullOrEmpty(pipe.SystematicName))
			{
				// 表示制御消去エリアにかかっているエンティティは表示しない
				if (pipe.ContainsHideAreas(this.CurrentViewport))
				{
					return null;
				}

				Point basePt1 = pipe.EndPoint;
				Point basePt = pipe.StartPoint;
				// A pipe whose start and end are near each other gets no label, since there is no
				// direction to draw the text along.
				if (!basePt.IsNear(basePt1))
				{
					// Only pipes that are displayed as primitives, or that are not connected at
					// both ends, are labelled.
					if (pipe.IsDisplayPrimitive() || !pipe.IsBothConnect())
					{
						// The label is the name and number joined by a hyphen; for example, "A"
						// and 3 give "A-3".
						RubberOfRouteText i = new RubberOfRouteText(pipe.StartPoint, pipe.EndPoint, pipe.SystematicName + "-" + pipe.SystematicNumber);
						i.OffsetY = 0;
						i.DuctMode = true;
						i.TargetID = ent.ID;
						i.DrawingTargetIDOnly = true;
						i.DispTriangle = true;

						return i;
					}
				}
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
				//バルブ計算書出力支援ツールの使用確認と４種類判定
				var valve = ent as ValleLia.Entities.IFabricateListUpForValveJoint;
				// An entity without valve systematic values needs a systematic name to be
				// labelled.
				if (valve == null || !valve.IsExistSystematicValue())
				{
					if (string.IsNullOrEmpty(fe.SystematicName)) return null;
				}

				// Duct units get no label in this command.
				if (!fe.FablicateDuctUnit)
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
					// For chained fittings the direction is the reverse of chain 1's vector. If
					// chain 2 is not parallel to it, the screen X axis mapped through the
					// viewport's reverse matrix is used instead.
					if (fe.get_ChainedItem(1) != null)
					{
						vector = -fe.get_ChainedItem(1).Vector;
						if (fe.get_ChainedItem(2) != null && !(fe.get_ChainedItem(2).Vector.IsParallel(vector)))
						{
							vector = Point.XVector;//縦に傾いている継手は２番の分岐が並行ではないこともあり得る、継手は管と水平垂直のみと考える
							if (this.CurrentViewport != null)
								vector *= this.CurrentViewport.TransformReverseMatrix;//画面のX方向
						}
					}

					if (basePoint.IsNear(basePt))
					{
						//線数値データが一致した場合
						Point pt = fe.GetRouteInfomationBasePoint(true);
						// This is the half-length of the label span: the mean distance from the
						// route-information base point to the points of chains 2 and 1. For
						// example, distances of 300 and 500 give 400, so the text runs from
						// pt−400·vector to pt+400·vector. Without both chains the value is 500.
						var v = fe.get_ChainedItem(1) != null && fe.get_ChainedItem(2) != null ? (pt.Distance(fe.get_ChainedItem(2).Point) + pt.Distance(fe.get_ChainedItem(1).Point)) * 0.5 : 500;
						var v1 = vector * v;
						basePoint = pt - v1;
						var v2 = vector * v;
						basePt = pt + v2;
					}

					RubberOfRouteText i;
					var valve1 = ent as ValleLia.Entities.IFabricateListUpForValveJoint;
					if (valve1 != null && valve.IsExistSystematicValue())
					{
						// The label text is chosen in this order: the valve-joint name and number,
						// then a nipple's name and number when the number is not -1, otherwise the
						// systematic name alone.
						i = new RubberOfRouteText(basePoint, basePt, valve1.SystematicNameForValveJoint + "-" + valve1.SystematicNumberForValveJoint);
					}
					else if (fe.IsNipple() && fe.SystematicNumber != -1)
					{
						i = new RubberOfRouteText(basePoint, basePt,
							fe.SystematicName + "-" + fe.SystematicNumber);
					}
					else
					{
						i = new RubberOfRouteText(basePoint, basePt, fe.SystematicName);
					}
					i.DuctMode = true;
					i.TargetID = ent.ID;
					i.DrawingTargetIDOnly = true;
					i.DispTriangle = true;
					return i;
				}
			}
			return null;
		}

		/// <summary>
		/// エンティティ取得アクション
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns>true:選択/false:未選択</returns>
		private bool FindEntitiesCallbackNumberinged(DbEntity entity)
		{
			FacilityEntity fle = entity as FacilityEntity;
			// Search filter used by ShowRubber: it accepts non-duct, non-spiral facility entities
			// that have either valve systematic values or a systematic name.
			if (fle != null && !fle.FablicateDuctUnit && !fle.FablicateSpiralDuctUnit)
			{
				//バルブ計算書出力支援ツールの使用確認と４種類判定
				var valve = entity as ValleLia.Entities.IFabricateListUpForValveJoint;
				if (valve != null && valve.IsExistSystematicValue())
				{
					return true;
				}
				return !string.IsNullOrEmpty(fle.SystematicName);
			}
			return false;
		}
		#endregion
	}

}
