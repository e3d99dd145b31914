/*
 * Implements an interactive command that branches a new electric wire off an existing one, moving
 * through three steps held in SelectItem: pick candidate wires (selectEntity), pick the branch
 * position on one of them (selectPoint), then pick the new wire's vertices (selectPointAdd). While
 * the pointer moves in the last step, a preview wire is rebuilt on each event by cancelling
 * pending updates and calling CreateBranchEntity. That method copies the parent's attributes and
 * dispatches to the branch builder or the connector builder chosen on the panel. The parent wire,
 * segment index, branch point and direction found by SearchDivideTarget are kept in fields and
 * read by the builders, so the position step must succeed before any vertex is built. The preview
 * is flushed on Enter, at command end, or as soon as the new wire's end links to a symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	///  電線を分岐するコマンド
	/// </summary>
	public class DivideBranch : ElectricCommand
	{
		/// <summary>
		/// 構築情報形態を変更するパネル
		/// </summary>
		private DivideBranchPanel panel;

		/// <summary>
		/// 選択エンティティ群
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// 選択されたエンティティ群
		/// </summary>
		private DbEntities entities;

		/// <summary>
		/// 基となる電線
		/// </summary>
		private ElectricWire parentWireEntity = null;

		/// <summary>
		/// 基となる電線上の分岐点
		/// </summary>
		private Point parentWirePoint;

		/// <summary>
		/// 基となる電線の線番号
		/// </summary>
		private int parentWireLineNo = 0;

		/// <summary>
		/// 基となる線の反転。
		/// </summary>
		private bool parentWireReverse;

		/// <summary>
		/// シンボルに接続して分岐した
		/// </summary>
		private bool isCreateToSymbol = false;

		/// <summary>
		/// 点の選択１(分割する点)
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 点の選択２(追加点)
		/// </summary>
		private SelectPoint selectPointAdd;

		/// <summary>
		/// ラバーのコマンド情報
		/// </summary>
		private RubberOfPrimitive rubberItem;

		/// <summary>
		/// 分離点
		/// </summary>
		private Primitives.Point rubberPoint;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DivideBranch()
			: base()
		{
			this.EnabledUpdateAutoWiringHiddenLine = true;
			this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
		}

		/// <summary>
		/// メニューに表示されるのときの状態を設定する
		/// </summary>
		/// <param name="selectEntity">選択エンティティ群</param>
		/// <param name="status">コマンドステータス</param>
		public static void OnCommandStatus(SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
		{
			// Disabled by default. It is enabled when nothing is preselected, because the wire is
			// then picked inside the command, or when at least one preselected entity is exactly
			// an ElectricWire; a preselection with no wire greys the item out.
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (CheckEntity(selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// コマンドが実行される前（コマンドの初期化）
		/// </summary>
		/// <param name="cmd">コマンド</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">選択エンティティ群</param>
		/// <returns>falseを戻すとFatalな状態になるので、trueを戻すこと。</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether the command began with a preselection. It later decides
			// whether Enter and Back end the command after one branch, and whether OnEnd clears
			// the selection.
			this.ObjectStart = (selectEntity.Count > 0);
			this.selectEntity = selectEntity;

			//コンテキストフォームになるパネル[
			this.panel = new DivideBranchPanel();
			// Any parameter change on the panel calls OnParamChanged, so the current state is
			// re-run with the panel's new mode and direction settings.
			this.panel.ParamChanged += new EventHandler(this.OnParamChanged);
			this.AddPanel(this.panel, 20);

			//モードごとに必要なクラスの用意[
			{	//点の選択１
				// Two separate SelectPoint objects keep the branch position and the new wire's
				// vertices apart; each accepts one point per pick.
				SelectPoint selectPoint = new SelectPoint();
				this.selectPoint = selectPoint;
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.One;
			}
			{	//点の選択２
				SelectPoint selectPoint = new SelectPoint();
				this.selectPointAdd = selectPoint;
				selectPoint.SelectMode = SelectPoint.SelectModeFlags.One;
			}
			//]

			//ラバー用意[
			this.rubberItem = new RubberOfPrimitive();
			Color rubberColor = ValleLia.Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(rubberColor);
			// The rubber is a single star mark that SetDivideRubber moves onto the projected
			// branch position while the position step is active.
			Primitives.Point rubberPoint = new Primitives.Point();
			this.rubberPoint = rubberPoint;
			rubberPoint.PenColor = 7;
			rubberPoint.PenPattern = 1;
			rubberPoint.PenWidth = 1;
			rubberPoint.Type = PointMark.Type.Star1;
			this.rubberItem.Add(rubberPoint);
			//]

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// コマンドが開始された時
		/// </summary>
		public override void OnStart()
		{
			// Starts in the entity step. After a preselected start, selectEntity already holds the
			// wires, so Enter can move on at once.
			this.AddRubberItem(this.rubberItem);
			this.OperationMessage = "Select a electrical wire to divergence.";
			this.SelectItem = this.selectEntity;
			return;
		}

		/// <summary>
		/// コマンドが終了された時
		/// </summary>
		public override void OnEnd()
		{
			// When the preview end has already linked to a symbol, OnSelectChangedPoint has
			// flushed it and ended the command, so only an unlinked branch still in the vertex
			// step is flushed here. CancelUpdateEntities first discards the last hover preview, so
			// the wire is rebuilt from the confirmed points alone.
			if (!this.isCreateToSymbol)
			{
				if ((object)this.SelectItem == this.selectPointAdd)
				{
					SelectPoint selectPoint = this.selectPointAdd;
					if (selectPoint.Count >= 1)
					{
						this.CancelUpdateEntities();

						ElectricWire dividedWireEntity = null;
						ElectricWire wireEntity = this.CreateBranchEntity(selectPointAdd[0].Point, null, ref dividedWireEntity);
						if (wireEntity != null)
						{
							this.FlushUpdateWireEntity(wireEntity, dividedWireEntity, panel.IsConnectorMode);
						}
						else
						{
							this.CancelUpdateEntities();
						}
					}
				}
			}

			// This cleanup runs on every exit: temporary selections left by the straddle walk are
			// dropped, a selection made inside the command is cleared, and the divide rubber is
			// hidden.
			this.ClearDummySelectEntity();
			if (!this.ObjectStart)
			{
				this.selectEntity.Clear();
			}
			this.rubberItem.Visible = false;
		}

		/// <summary>
		/// コマンドのモードが変更された時
		/// </summary>
		public override void OnModeChanged()
		{
			// Changing mode drops the current entity selection.
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンターキーが押された時
		/// </summary>
		public override void OnEnter()
		{
			// Enter in the entity step snapshots the selected wires into entities, which
			// SearchDivideTarget searches later. With an empty selection the command ends, unless
			// it started preselected and nothing has been flushed yet.
			if (this.SelectItem == this.selectEntity)
			{
				SelectEntity selectEntity = this.selectEntity;
				if (selectEntity.Count > 0)
				{
					this.entities = this.selectEntity.GetEntities();
					this.OperationMessage = "Specify the divergence position.";
					this.SelectItem = this.selectPoint;
				}
				else if ((!this.ObjectStart) || (this.FlushCount > 0))
				{
					this.CommandEnd();
				}
			}
			else if (this.SelectItem == this.selectPointAdd)
			{
				// Enter in the vertex step commits the branch built from the confirmed points
				// only; tempItem is null, so the hover point is left out. It then returns to the
				// entity step for another branch, and a preselected start ends after the first
				// branch.
				SelectPoint selectPoint = this.selectPointAdd;
				if (selectPoint.Count >= 1)
				{
					this.isCreateToSymbol = false;
					this.CancelUpdateEntities();

					ElectricWire dividedWireEntity = null;
					ElectricWire wireEntity = this.CreateBranchEntity(selectPointAdd[0].Point, null, ref dividedWireEntity);
					if (wireEntity != null)
					{
						this.FlushUpdateWireEntity(wireEntity, dividedWireEntity, panel.IsConnectorMode);
					}
					else
					{
						this.CancelUpdateEntities();
					}
					this.selectPointAdd.Clear();
					this.OperationMessage = "Select a electrical wire to divergence.";
					this.SelectItem = this.selectEntity;
					this.ClearDummySelectEntity();
				}
				if (this.ObjectStart) { this.CommandEnd(); }
			}
		}

		/// <summary>
		///  入った時のメニューの制御
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			// Enter is offered only in the entity and vertex steps; in the position step a point
			// must be picked instead.
			status.Enabled = ((this.SelectItem == this.selectEntity) || (this.SelectItem == this.selectPointAdd));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// バック時に選択状態を戻す
		/// </summary>
		public override void OnBack()
		{
			// Back moves one stage at a time. The position step returns to entity selection, or
			// ends and restores the selection after a preselected start. The vertex step drops the
			// preview and returns to the position step. The entity step undoes the last flushed
			// branch, or ends when none was flushed.
			if (this.SelectItem == this.selectPoint)
			{
				if (this.ObjectStart)
				{
					this.ReSelectOnEnd = true;
					this.CommandEnd();
				}
				else
				{
					this.SelectItem = this.selectEntity;
					this.rubberItem.Visible = false;
				}
			}
			else if (this.SelectItem == this.selectPointAdd)
			{
				this.isCreateToSymbol = false;

				this.CancelUpdateEntities();
				this.OperationMessage = "Specify the divergence position.";
				this.SelectItem = this.selectPoint;
				this.ClearDummySelectEntity();
			}
			else
			{
				if (this.FlushCount > 0)
				{
					this.Undo();
				}
				else
				{
					this.CommandEnd();
				}
			}
		}

		/// <summary>
		/// クリックした時のメニューの制御
		/// </summary>
		/// <param name="status">コマンドステータス</param>
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンテキストメニューの表示
		/// </summary>
		/// <param name="contextForm">サブパネル</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context panel wraps the same DivideBranchPanel instance, so changes made there
			// reach the builders through this.panel.
			DivideBranchContextPanel contextPanel = new DivideBranchContextPanel(this.panel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択エンティティの選択直前に呼ばて、使用するエンティティだけ選択されるようにする
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns>true:使用する / false:使用しない</returns>
		public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
		{
			bool result = DivideBranch.CheckEntity(entity);	// 電線であれば、trueを戻す
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// ポイントに印つけした時
		/// </summary>
		/// <param name="tempItem">選択の能動的な点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// During the position step the pointer only moves the star rubber to the nearest
			// projected point; nothing is built.
			if (this.SelectItem == this.selectPoint)
			{
				this.rubberItem.Visible = false;
				this.SetDivideRubber(tempItem, this.entities);
			}
			else if (this.SelectItem == this.selectPointAdd)
			{
				// In the vertex step each move discards the previous preview and temporary
				// selections before building a new one, so at most one preview wire exists.
				// isCreateToSymbol is reset here and set again only if this preview's end links to
				// a symbol.
				this.isCreateToSymbol = false;

				this.ClearDummySelectEntity();
				this.CancelUpdateEntities();

				Point addPoint0;
				// addPoint0 decides where the branch leaves the parent. Before any vertex is
				// confirmed it is the hover point; afterwards it is the first confirmed vertex, so
				// the start on the parent stops following the pointer once a vertex is fixed.
				if (selectPointAdd.Count == 0)
				{
					addPoint0 = tempItem.Point;
				}
				else
				{
					addPoint0 = selectPointAdd[0].Point;
				}

				ElectricWire wireEntity = this.CreateBranchEntity(addPoint0, tempItem);
				if (wireEntity == null)
				{
					this.CancelUpdateEntities();
				}
			}
		}

		/// <summary>
		/// ポイントから離れる直前に呼ばれる
		/// </summary>
		public override void OnLeavePoint()
		{
			if (this.SelectItem == this.selectPoint)
			{
				this.rubberItem.Visible = false;
			}
			else if (this.SelectItem == this.selectPointAdd)
			{
				// Leaving a point in the vertex step removes the hover preview and its temporary
				// selections.
				this.isCreateToSymbol = false;

				// 作成途中の点の図面を消去
				this.ClearDummySelectEntity();
				this.CancelUpdateEntities();
			}
		}

		/// <summary>
		/// 選択点が確定された時
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (this.SelectItem == this.selectPoint)
			{
				if (this.selectPoint.Count >= 1)
				{
					this.rubberItem.Visible = false;	// 分割点のラバーを非表示

					ElectricWire targetEntity = null;
					int targetLineNo = 0;
					Point targetPoint = new Point();
					bool targetReverse = false;

					// Only the last picked point is used. On a hit, the parent wire, segment,
					// projected point and direction are stored for the builders, the pick is
					// cleared, and the vertex step starts with its rubber based at the branch
					// point. On a miss the command stays in the position step.
					int index = this.selectPoint.Count - 1;
					if (this.SearchDivideTarget(this.selectPoint[index], this.entities, ref targetEntity, ref targetLineNo, ref targetPoint, ref targetReverse))
					{
						this.rubberItem.Visible = false;
						this.parentWireEntity = targetEntity;
						this.parentWireLineNo = targetLineNo;
						this.parentWirePoint = targetPoint;
						this.parentWireReverse = targetReverse;

						this.selectPoint.Clear();
						this.OperationMessage = "Specifies vertices of the electrical wire.";
						this.selectPointAdd.SetBasePoint(targetPoint);
						this.SelectItem = this.selectPointAdd;
					}
				}
			}
			else if (this.SelectItem == this.selectPointAdd)
			{
				if (this.selectPointAdd.Count >= 1)
				{
					// isCreateToSymbol was set by a hover preview whose end linked to a symbol, so
					// this pick finishes the branch: it rebuilds from the confirmed points,
					// flushes the result and ends the command.
					if (this.isCreateToSymbol)
					{
						this.CancelUpdateEntities();

						ElectricWire dividedWireEntity = null;
						ElectricWire wireEntity = this.CreateBranchEntity(selectPointAdd[0].Point, null, ref dividedWireEntity);
						if (wireEntity != null)
						{
							this.FlushUpdateWireEntity(wireEntity, dividedWireEntity, panel.IsConnectorMode);
						}
						else
						{
							this.CancelUpdateEntities();
						}
						this.selectPointAdd.Clear();
						this.CommandEnd();
					}
					else
					{
						// Otherwise the pick only adds a vertex. The preview is rebuilt from the
						// confirmed points, and the rubber base moves to the newest vertex for the
						// next segment.
						this.isCreateToSymbol = false;

						this.CancelUpdateEntities();
						ElectricWire wireEntity = this.CreateBranchEntity(selectPointAdd[0].Point, null);
						if (wireEntity == null)
						{
							this.CancelUpdateEntities();
						}
						int index = this.selectPointAdd.Count - 1;
						this.selectPointAdd.SetBasePoint(selectPointAdd[index].Point);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 分割点のラバーを表示する
		/// </summary>
		/// <param name="p">選択点</param>
		/// <param name="entities">検査対象のエンティティ群</param>
		public void SetDivideRubber(SelectedPoint p, ValleLia.Databases.DbEntities entities)
		{
			ElectricWire targetEntity = null;
			int targetLineNo = 0;
			Point targetPoint = Point.Empty;
			bool targetReverse = false;

			// On a hit the star is placed at the projected point. In a viewport the model point is
			// converted to paper coordinates first, and the rubber is tied to the layout of p.
			if (this.SearchDivideTarget(p, entities, ref targetEntity, ref targetLineNo, ref targetPoint, ref targetReverse))
			{
				//分割点を表示する[
				{
					Viewport viewport = p.Viewport;
					if (viewport != null)
					{
						Point pp = viewport.PointToPaper(targetPoint);
						this.rubberPoint.Location = pp;
					}
					else
					{
						this.rubberPoint.Location = targetPoint;
					}
					this.rubberItem.LayoutID = p.Layout.ID;
					this.rubberItem.Visible = true;
				}
				//]
			}
		}

		/// <summary>
		/// 分割対象を探し出す
		/// </summary>
		/// <param name="p">選択点</param>
		/// <param name="entities">検査対象のエンティティ群</param>
		/// <param name="targetEntity">線の基となったエンティティ</param>
		/// <param name="targetLineNo">線の基となった線番号</param>
		/// <param name="targetPoint">線と選択点から垂直に下ろした位置</param>
		/// <param name="targetReverse">線の反転。</param>
		/// <returns>見つかった (true:見つかった/false:見つからなかった)</returns>
		public bool SearchDivideTarget(SelectedPoint p, DbEntities entities, ref ElectricWire targetEntity, ref int targetLineNo, ref Point targetPoint, ref bool targetReverse)
		{
			// minDistance of -1 means nothing has been found yet. The first wire whose projection
			// succeeds is always taken, and a later wire replaces it only when strictly closer in
			// XY, so on a tie the earlier wire wins.
			ElectricWire nearEntity = null;
			int nearLineNo = -1;
			double nearInterpolater = -1;
			Point nearPoint = Point.Empty;
			double minDistance = -1;

			// 最小値を求める[
			foreach (DbEntity entity in entities)
			{
				ElectricWire wireEntity = entity as ElectricWire;
				double interpolater = 0;
				if (wireEntity.GetPointsProjectInterpolater(p.Viewport, p.Point, true, ref interpolater, true))
				{
					int lineNo = 0;
					Point lerpPoint = new Point();
					// PointsLerp turns the interpolation parameter into the projected point and
					// the index of the segment it falls on; that index becomes parentWireLineNo.
					Point projectPoint = wireEntity.PointsLerp(p.Viewport, interpolater, true, ref lerpPoint, ref lineNo);

					double distance = p.Point.DistanceXY(projectPoint);
					if ((minDistance < 0) || (distance < minDistance))
					{
						nearEntity = wireEntity;
						nearInterpolater = interpolater;
						minDistance = distance;
						nearLineNo = lineNo;
						nearPoint = projectPoint;
					}
				}
			}
			// ]

			if (nearEntity == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			targetEntity = nearEntity;
			targetLineNo = nearLineNo;
			targetPoint = nearPoint;
			// 分岐点が電線の始点側にある時は、反転して使用する
			targetReverse = (nearInterpolater < 0.5);
			return true;
		}

		#region 電線分岐[

		/// <summary>
		/// この種類のエンティティかどうか
		/// </summary>
		/// <param name="entity">エンティティ</param>
		/// <returns>true:この種類のエンティティ / false:ほかの種類のエンティティ</returns>
		private static bool CheckEntity(DbEntity entity)
		{
			if (entity == null) { return false; }
			// The exact type is compared, so subclasses of ElectricWire are rejected, and so is
			// null.
			return entity.GetType() == typeof(ElectricWire);
		}

		/// <summary>
		/// 新しい電線を作成する
		/// </summary>
		/// <param name="wireEntitySrc">複写元</param>
		/// <returns>新しい電線</returns>
		private ElectricWire CreateNewElectricWire(ElectricWire wireEntitySrc)
		{
			// Only attributes are copied from the source; the new wire starts without points, and
			// the builders fill them in. ArticleMarkDetail is taken through Clone() instead of
			// being assigned.
			ElectricWire wireEntity = (ElectricWire)this.CreateEntity(typeof(ElectricWire));

			wireEntity.CopyCommonMember(wireEntitySrc);
			wireEntity.Normal = wireEntitySrc.Normal;
			wireEntity.BendRadius = wireEntitySrc.BendRadius;
			wireEntity.ArticleMarkInfoID = wireEntitySrc.ArticleMarkInfoID;
			wireEntity.ArticleMarkDetail = wireEntitySrc.ArticleMarkDetail.Clone();
			wireEntity.ArticleMarkBackground = wireEntitySrc.ArticleMarkBackground;
			wireEntity.ArticleMarkSubscriptBackground = wireEntitySrc.ArticleMarkSubscriptBackground;
			wireEntity.ConstructDivisionID = wireEntitySrc.ConstructDivisionID;
			wireEntity.BoardName = wireEntitySrc.BoardName;
			wireEntity.CircuitType = wireEntitySrc.CircuitType;
			wireEntity.CircuitNumberName = wireEntitySrc.CircuitNumberName;
			wireEntity.CircuitNumberSubScript = wireEntitySrc.CircuitNumberSubScript;
			wireEntity.CircuitNumberSubScript2 = wireEntitySrc.CircuitNumberSubScript2;
			wireEntity.CircuitNumberSubScript3 = wireEntitySrc.CircuitNumberSubScript3;

			GC.KeepAlive(this);
			return wireEntity;
		}

		/// <summary>
		/// 更新中のエンティティ群をＦｌｕｓｈする
		/// </summary>
		/// <param name="wireEntity">更新対象のエンティティ</param>
		/// <param name="dividedWireEntity">分割された電線エンティティ。分割されていなければnull、</param>
		/// <param name="isConnectorMode">コネクタモード。</param>
		private void FlushUpdateWireEntity(ElectricWire wireEntity, ElectricWire dividedWireEntity, bool isConnectorMode)
		{
			// Pending updates are committed first. Only in connector mode is the draw order then
			// changed: the new branch goes to the front and the remaining piece of the divided
			// parent goes behind.
			this.FlushUpdateEntities();
			if (isConnectorMode)
			{
				DbEntities baseEntities = new DbEntities();

				baseEntities.Add(wireEntity);
				this.EntityToFront(baseEntities);
				if (dividedWireEntity != null)
				{
					DbEntities dividedWireEntities = new DbEntities();

					dividedWireEntities.Add(dividedWireEntity);
					this.EntityToBack(dividedWireEntities);
				}
			}
		}

		/// <summary>
		/// 新しい端子（機器）を取り付ける分岐エンティティを作成する
		/// </summary>
		/// <param name="addPoint0">追加した最初の点</param>
		/// <param name="tempItem">対象位置</param>
		/// <param name="dividedWireEntity">分割された電線エンティティ。分割されていなければnull、</param>
		/// <returns>作成した電線。作成できなかった時はnull</returns>
		private ElectricWire CreateBranchEntity(Point addPoint0, SelectedPoint tempItem, ref ElectricWire dividedWireEntity)
		{
			// Reset so a caller never sees a value from an earlier call; only the connector
			// builder sets it.
			dividedWireEntity = null;
			Viewport viewport;
			// Geometry uses the hover point's viewport when previewing, otherwise the viewport of
			// the last confirmed vertex. With neither a hover point nor a confirmed vertex there
			// is nothing to build, and null is returned.
			if (tempItem != null)
			{
				viewport = tempItem.Viewport;
			}
			else
			{
				if (this.selectPointAdd.Count == 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				int index = this.selectPointAdd.Count - 1;
				viewport = this.selectPointAdd[index].Viewport;
			}

			// The new wire copies parentWireEntity's attributes, so the position step must have
			// set parentWireEntity before this runs.
			ElectricWire wireEntity = this.CreateNewElectricWire(parentWireEntity);

			bool ok;
			if (this.panel.IsConnectorMode)
			{
				ok = this.CreateBranchEntity_SetConnector(viewport, wireEntity, addPoint0, tempItem, ref dividedWireEntity);
			}
			else
			{
				ok = this.CreateBranchEntity_SetBranch(viewport, wireEntity, addPoint0, tempItem);
			}
			// On failure the created entity is not returned; callers answer null with
			// CancelUpdateEntities.
			if (!ok)
			{
				return null;
			}
			return wireEntity;
		}

		/// <summary>
		/// 新しい端子（機器）を取り付ける分岐エンティティを作成する
		/// </summary>
		/// <param name="addPoint0">追加した最初の点</param>
		/// <param name="tempItem">対象位置</param>
		/// <returns>作成した電線。作成できなかった時はnull</returns>
		private ElectricWire CreateBranchEntity(Point addPoint0, SelectedPoint tempItem)
		{
			// Overload for callers that don't need the divided piece: hover previews and vertex
			// confirmations in branch mode.
			ElectricWire dividedWireEntity = null;
			return this.CreateBranchEntity(addPoint0, tempItem, ref dividedWireEntity);
		}

		/// <summary>
		/// 端子（機器）を取り付ける分岐エンティティの設定
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="wireEntity">電線エンティティ</param>
		/// <param name="addPoint0">追加した最初の点</param>
		/// <param name="tempItem">対象位置</param>
		/// <returns>成功(true)/失敗(false)</returns>
		private bool CreateBranchEntity_SetBranch(Viewport viewport, ElectricWire wireEntity, Point addPoint0, SelectedPoint tempItem)
		{
			// isReverse is true when exactly one of two flags is set: the direction found by
			// SearchDivideTarget and the panel toggle. It decides which end of the parent the
			// copied vertices and the start linkage come from.
			bool isReverse = (this.parentWireReverse != this.panel.IsReverse);

			//電線オフセットをオフにする
			bool isNegative;
			{
				// The parent's auto offset at the used end is converted to a manual gap before its
				// gap values are read below. isNegative is true, meaning the start end, when
				// isReverse is false.
				isNegative = !isReverse;
				var entities = new Dictionary<uint, bool>();
				entities[this.parentWireEntity.ID] = isNegative;
				this.ConvertElectricWireAutoOffsetToManualGap(viewport, entities);
			}

			// 基となる線に接続している端子（機器）を調べる
			LinkageItem connectLinkage;
			bool isConnected;
			{
				isNegative = !isReverse;
				connectLinkage = this.parentWireEntity.GetConnectLinkageItem(isNegative);

				//高さ記号は接続先として扱わない
				if (connectLinkage != null)
				{
					// A height symbol at that end does not count as a connection, so the branch
					// then starts unlinked and with a zero gap offset.
					if (FindEntity(connectLinkage.ID) is ElectricWireHeightSymbol)
					{
						connectLinkage = null;
					}
				}

				isConnected = connectLinkage != null;
				if (isConnected)
				{
					// 基となる線に端子（機器）が接続している
					string connectKey = connectLinkage.Parameter1;
					// The new wire's start is linked to the same symbol under the same connection
					// key. Its gap comes from the parent: parentWireEntity[0] for a reversed copy,
					// get_StartGap(0) otherwise. Auto offset at the new start is disabled so that
					// this gap is kept.
					wireEntity.AddSymbolLinkageItemNoRevision(true, this.FindEntity(connectLinkage.ID), connectKey);

					if (isReverse)
					{
						wireEntity.SetStartGap(0, this.parentWireEntity[0]);
					}
					else
					{
						wireEntity.SetStartGap(0, this.parentWireEntity.get_StartGap(0));
					}
					wireEntity.DisableAutoOffsetS = true;
				}
			}

			bool isCW;
			int lengthLineCount = 0;
			PointArray remainPointArray = new PointArray();
			{
				Point offsetVector = Point.Empty;

				//外積が時計回りかどうか調べる。
				isCW = !isReverse;

				if (isReverse)
				{
					// Reversed copy: n runs from the last point index down to parentWireLineNo+1,
					// and the end of segment n-1 is point n, so the vertices after the branch
					// segment are added in reverse. Example: with 4 points and a branch on segment
					// 1, points 3 and 2 are added and lengthLineCount is 2.
					for (int n = parentWireEntity.Points.Count - 1; n > parentWireLineNo; n--)
					{
						int index = n == 0 ? 0 : n - 1;
						Line line = this.parentWireEntity.GetLine(viewport, index);
						if (n == 0)
						{
							remainPointArray.Add(line.S);
						}
						else
						{
							remainPointArray.Add(line.E);
						}
						lengthLineCount++;
					}
					if (parentWireEntity.Points.Count >= 3)
					{
						int index = parentWireEntity.Points.Count - 2;
						Point p1 = parentWireEntity.Points[index];
						int index2 = parentWireEntity.Points.Count - 3;
						Point v2 = parentWireEntity.Points[index2] - p1;
						int index3 = parentWireEntity.Points.Count - 1;
						Point p3 = parentWireEntity.Points[index3];
						int index4 = parentWireEntity.Points.Count - 2;
						Point v4 = parentWireEntity.Points[index4] - p3;
						isCW = v4.IsRightVectorXY(v2);
					}

					if (connectLinkage != null)
					{
						// offsetVector is perpendicular to the end segment, in the plane of the
						// parent's normal, and is scaled by the gap just copied. It stays zero
						// when no symbol is linked.
						Point normal = parentWireEntity.Normal;
						int index = parentWireEntity.Points.Count - 1;
						Point p1 = parentWireEntity.Points[index];
						int index2 = parentWireEntity.Points.Count - 2;
						Point cross = Point.Cross(parentWireEntity.Points[index2] - p1, normal);
						offsetVector = cross.UnitVector() * wireEntity.get_StartGap(0);
					}
				}
				else
				{
					// Forward copy: the start points of segments 0 to parentWireLineNo, i.e. the
					// vertices before the branch point. Example: a branch on segment 1 adds points
					// 0 and 1, and lengthLineCount is 2.
					for (int n = 0; n <= parentWireLineNo; n++)
					{
						Line line = this.parentWireEntity.GetLine(viewport, n);
						remainPointArray.Add(line.S);
						lengthLineCount++;
					}
					if (parentWireEntity.Points.Count >= 3)
					{
						Point v0 = parentWireEntity.Points[1] - parentWireEntity.Points[0];
						isCW = v0.IsRightVectorXY(parentWireEntity.Points[2] - parentWireEntity.Points[1]);
					}

					if (connectLinkage != null)
					{
						Point normal = parentWireEntity.Normal;
						int index = 0;
						Point p1 = parentWireEntity.Points[index];
						int index2 = 1;
						Point cross = Point.Cross(parentWireEntity.Points[index2] - p1, normal);
						offsetVector = cross.UnitVector() * wireEntity.get_StartGap(0);
					}
				}

				Point p0 = new Point();
				// The branch point p0 on the parent segment follows the copied vertices. After it
				// come the confirmed vertices and, when previewing, the hover point.
				if (!this.GetBranchStartPoint(viewport, addPoint0, ref p0))
				{
					return false;
				}
				remainPointArray.Add(p0);

				for (int n = 0; n < selectPointAdd.Count; n++)
				{
					Point p = selectPointAdd[n].Point;
					remainPointArray.Add(p);
				}
				if (tempItem != null)
				{
					remainPointArray.Add(tempItem.Point);
				}

				// 継ぎ足した線の必要長さを求めて平行かどうか確認する
				// 平行だったら、継ぎ足し点の始点を削除する
				if ((lengthLineCount >= 1) && (remainPointArray.Count > lengthLineCount + 1))
				{
					Point l00 = remainPointArray[lengthLineCount - 1];
					Point l01 = (remainPointArray[lengthLineCount]) - l00;

					Point l10 = remainPointArray[lengthLineCount];
					Point l11 = (remainPointArray[lengthLineCount + 1]) - l10;

					if (l11.IsParallelXY(l01))
					{
						remainPointArray.RemoveAt(lengthLineCount);

						this.parentWireEntity.GetLine(viewport, this.parentWireLineNo);
						if (Calc.IsNearZero(remainPointArray.LengthXY(false)))
						{
							GC.KeepAlive(this);
							return false;
						}
					}
				}

				// 点が２以上ないとだめ
				if (remainPointArray.Count <= 1)
				{
					GC.KeepAlive(this);
					return false;
				}

				// ギャップ分ずらす
				remainPointArray[0] += offsetVector;
				remainPointArray[1] += offsetVector;
			}

			// Zを基となる線に合わせる
			{
				if (this.parentWireEntity.Points.Count >= 1)
				{
					Point p = this.parentWireEntity.Points[0];
					// After ZClear with the Z of the parent's first point and RemoveOnLinePoint,
					// fewer than two points means there is no usable segment, and building fails.
					remainPointArray.ZClear(p.Z);
				}
				remainPointArray.RemoveOnLinePoint(false, 1.523086712301197e-06);
				if (remainPointArray.Count <= 1)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			//新しい電線を作成する
			wireEntity.Points = remainPointArray;

			// 基となる線の向きと合わせる
			if (connectLinkage != null)
			{
				// If the new wire's first turn goes the other way from the parent's turn at the
				// used end, the start gap's sign is flipped. With fewer than three points the
				// default equals isCW's default, so no flip happens.
				bool isCW2 = (this.parentWireReverse == this.panel.IsReverse);
				if (wireEntity.Points.Count >= 3)
				{
					Point v0 = wireEntity.Points[1] - wireEntity.Points[0];
					isCW2 = v0.IsRightVectorXY(wireEntity.Points[2] - wireEntity.Points[1]);
				}
				if (isCW2 != isCW)
				{
					wireEntity.SetStartGap(0, -wireEntity.get_StartGap(0));
				}
			}

			//端子（機器）に接続する
			CommandCommon.ElectricLinkItem branchLinkItem;
			{
				// The end candidate is the hover point when previewing, otherwise the last
				// confirmed vertex.
				SelectedPoint endTempItem = tempItem;
				if (endTempItem == null)
				{
					if (selectPointAdd.Count >= 1) {
						int index = selectPointAdd.Count - 1;
						endTempItem = selectPointAdd[index];
					}
				}

				if ((endTempItem != null) && (remainPointArray.Count >= 2))
				{
					// CreateElectricLinkItem decides whether the end lands on something linkable.
					// When it returns null the wire ends freely, and isCreateToSymbol stays false.
					branchLinkItem = this.CreateElectricLinkItem(endTempItem);
					if (branchLinkItem != null)
					{
						//シフトキーが押されているときは、この作業を実行しない
						var addPointArg = new AddPointArg();
						addPointArg.Name = "EndPoint";
						addPointArg.Point = branchLinkItem.Point;

						// Unless Shift is held, the end may be moved. IsRevisePoint checks the
						// direction of the last display segment, and GetRevisePoint's result
						// replaces the link point unless IsNotUseRevisePoint rejects it.
						if (!branchLinkItem.isShiftKey)
						{
							PointArray displayPointArray = wireEntity.GetDisplayPoints(endTempItem.Viewport);

							// ワイヤの終点を削除する
							displayPointArray.RemoveAt(displayPointArray.Count - 1);
							if (displayPointArray.Count >= 2)
							{
								// 表示線の最終点から差分を求める
								Point p0;
								Point v2;
								{
									int index = displayPointArray.Count - 2;
									Point p1 = displayPointArray[index];
									int index2 = displayPointArray.Count - 1;
									v2 = displayPointArray[index2] - p1;
									int index3 = displayPointArray.Count - 1;
									p0 = displayPointArray[index3];
									v2 = v2.UnitVector();
								}

								// 選択点間の交点に最終点を移動する
								double ang0 = 0;
								if (this.IsRevisePoint(endTempItem.Viewport, this.selectPoint, p0, v2, endTempItem.Point, ref ang0))
								{
									// 表示線の最終点から差分を求める
									Point p3;
									{
										int index = displayPointArray.Count - 2;
										Point p4 = displayPointArray[index];
										int index2 = displayPointArray.Count - 1;
										Point v5 = displayPointArray[index2] - p4;
										v5 = v5.UnitVector();
										int index3 = displayPointArray.Count - 1;
										Point p6 = displayPointArray[index3];
										p3 = this.GetRevisePoint(endTempItem.Viewport, p6, v5, endTempItem.Point, ang0);
									}

									// 表示線の始点とエンドポイントの交差を検査する
									Point p04 = displayPointArray[displayPointArray.Count - 2];
									Point pn0 = displayPointArray[displayPointArray.Count - 1];
									bool isNotUsePoint = this.IsNotUseRevisePoint(pn0, p04, branchLinkItem.Point, p3);

									if (!isNotUsePoint)
									{
										addPointArg.Point = p3;
									}
								}
							}
						}

						// The last point is replaced by the named EndPoint, and a negative index
						// from AddPoint aborts the build. A successful end linkage lets the wire
						// adjust its points to the linked entity.
						wireEntity.DeletePoint(wireEntity.Points.Count - 1);
						int point2 = wireEntity.AddPoint(addPointArg);
						if (point2 < 0)
						{
							GC.KeepAlive(this);
							return false;
						}
						if (wireEntity.AddSymbolLinkageItem(false, branchLinkItem.Entity, branchLinkItem.Key, null))
						{
							wireEntity.AdjustmentPointByLinkedEntity(false);
						}

						// Marks the preview as linked to a symbol, so the next confirmed pick
						// flushes the branch and ends the command.
						isCreateToSymbol = true;
					}
				}
			}

			//端末部をまたげるかどうか
			if (!panel.IsStraddleEndOfUse)
			{
				GC.KeepAlive(this);
				return true;
			}


			{
				DbEntities passedEntities = new DbEntities();
				Tuple<ElectricWire, bool> result = new Tuple<ElectricWire, bool>(this.parentWireEntity, isReverse);
				HashSet<uint> dummySelectEntityIDs = new HashSet<uint>();
				// Each step returns the next wire and its direction, or null to stop.
				// passedEntities records visited machines so the walk cannot loop. New wires are
				// collected as IDs, and only those still found are added as temporary selections.
				while (result != null)
				{
					result = this.CreateBranchEntity_SetBranchStraddleEndOfUse(viewport, result.Item1, result.Item2, passedEntities, dummySelectEntityIDs);
				}

				foreach (uint id in dummySelectEntityIDs)
				{
					if (this.FindEntity(id) != null)
					{
						this.AddDummySelectEntity(id);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 端末部をまたいで分岐する
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="wireEntity0">基となる電線</param>
		/// <param name="isReverse">基となる向きを反対にする</param>
		/// <param name="passedEntities">一度通ったエンティティ</param>
		/// <param name="dummySelectEntityIDs">一時選択エンティティ</param>
		/// <returns>通った電線</returns>
		private Tuple<ElectricWire, bool> CreateBranchEntity_SetBranchStraddleEndOfUse(Viewport viewport, ElectricWire wireEntity0, bool isReverse, DbEntities passedEntities, HashSet<uint> dummySelectEntityIDs)
		{
			// Reads the linkage at the end of wireEntity0 chosen by isReverse, the same convention
			// the branch builder uses. The step stops unless that entity is a Machine that reports
			// IsEndOfUse and has not been visited.
			bool isNegative = !isReverse;

			var linkageItem = wireEntity0.GetConnectLinkageItem(isNegative);
			if (linkageItem == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			//機器が端末であるかを調べる
			var machineEntity = FindEntity(linkageItem.ID) as Machine;
			if ((machineEntity == null) || (!machineEntity.IsEndOfUse()))
			{
				GC.KeepAlive(this);
				return null;
			}

			if (passedEntities.Contains(machineEntity.ID))
			{
				GC.KeepAlive(this);
				return null;
			}
			passedEntities.Add(machineEntity);

			//基点と、電線の向きに直交するベクトルを求める
			Point p0;
			uint k1;
			// p0 is the wire end at the machine, and vector0 is the reversed edge direction there.
			// crossVector is the unit vector perpendicular to it in the plane of the wire's
			// normal, used to compare how far sideways each connected wire sits.
			if (isReverse)
			{
				p0 = wireEntity0.GetEndPoint(viewport);
				k1 = 0;
			}
			else
			{
				p0 = wireEntity0.GetStartPoint(viewport);
				k1 = 1;
			}
			Point vector0 = -wireEntity0.GetEdgeVector(k1 != 0);
			Point normalV = wireEntity0.Normal;
			Point cv = Point.Cross(vector0, normalV);
			Point crossVector = cv.UnitVector();

			//機器に接続している線
			var connectedWires = machineEntity.GetConnectedElectricWires(linkageItem.Parameter1, vector0);
			if ((connectedWires == null) || (connectedWires.Count == 0))
			{
				GC.KeepAlive(this);
				return null;
			}

			//近似した位置にある電線を求める(CrossVectorと直行した点の近さ)
			ElectricWire nearW = null;
			double nearA = 0;
			bool nearR = false;
			foreach (var key1 in connectedWires.Keys)
			{
				var connectedWire = this.FindEntity(key1) as ElectricWire;
				if (connectedWire == null)
				{
					continue;
				}

				{
					bool isR1 = (!connectedWires[key1]);
					Point p1 = isR1 ? connectedWire.GetStartPoint(viewport) : connectedWire.GetEndPoint(viewport);
					double dist = System.Math.Abs(Point.Valvavan(p1 - p0, crossVector));
					// The candidate with the smallest absolute Valvavan value against crossVector
					// is chosen. The first candidate always sets the minimum, and a tie keeps the
					// earlier one.
					if ((nearW == null) || (dist < nearA))
					{
						nearW = connectedWire;
						nearA = dist;
						nearR = isR1;
					}
				}
			}

			if (nearW == null)
			{
				GC.KeepAlive(this);
				return null;
			}

			//電線オフセットをオフにする
			{
				var entities = new Dictionary<uint, bool>();
				entities[nearW.ID] = nearR;
				// The chosen wire's end, selected by nearR, is converted to a manual gap, and
				// dummySelectEntityIDs is passed along.
				this.ConvertElectricWireAutoOffsetToManualGap(viewport, entities, dummySelectEntityIDs);
			}

			//新しい電線を作成する
			ElectricWire wireEntity = this.CreateNewElectricWire(nearW);
			// The copy of nearW is ordered so that its last point is the candidate end next to the
			// machine. That end takes nearW's manual gap on that side and is linked to the machine
			// with the same key.
			if (nearR)
			{
				//逆順に点を追加する
				for (int i = nearW.Points.Count - 1; i >= 0; i--)
				{
					Point p = nearW.Points[i];
					wireEntity.Points.Add(p);
				}
				wireEntity.SetEndGap(0, nearW.CalcManualGapS(viewport));
			}
			else
			{
				for (int i = 0; i < nearW.Points.Count; i++)
				{
					Point p = nearW.Points[i];
					wireEntity.Points.Add(p);
				}
				wireEntity.SetEndGap(0, nearW.CalcManualGapE(viewport));
			}

			wireEntity.AddSymbolLinkageItemNoRevision(false, machineEntity, linkageItem.Parameter1);
			wireEntity.DisableAutoOffsetE = true;

			//接続先がシンボルだったら接続する
			{
				// If nearW's far end is linked to a symbol, that end is also converted, and the
				// copy's start takes its gap and linkage, so the copy joins the same two entities
				// as nearW.
				bool isNegativeS = !nearR;
				var connectLinkage2 = nearW.GetConnectLinkageItem(isNegativeS);
				if (connectLinkage2 != null)
				{
					// 基となる線電線オフセットをオフにする
					{
						bool isNegativeE = !nearR;
						var entities = new Dictionary<uint, bool>();
						entities[nearW.ID] = isNegativeE;
						ConvertElectricWireAutoOffsetToManualGap(viewport, entities, dummySelectEntityIDs);
					}

					if (nearR)
					{
						wireEntity.SetStartGap(0, nearW.CalcManualGapE(viewport));
					}
					else
					{
						wireEntity.SetStartGap(0, nearW.CalcManualGapS(viewport));
					}

					//端子（機器）をリンクする
					string connectKey = connectLinkage2.Parameter1;
					wireEntity.AddSymbolLinkageItemNoRevision(true, this.FindEntity(connectLinkage2.ID), connectKey);

					wireEntity.DisableAutoOffsetS = true;
				}
			}

			//一時的に選択エンティティを選択しておく
			if (!dummySelectEntityIDs.Contains(wireEntity.ID))
			{
				dummySelectEntityIDs.Add(wireEntity.ID);
			}

			GC.KeepAlive(this);
			// The next step continues from nearW, with nearR as its direction flag.
			return new Tuple<ElectricWire, bool>(nearW, nearR);
		}

		/// <summary>
		/// 新しい端子（機器）を取り付け、基となる線を分岐点で分割する分岐エンティティの設定
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="wireEntity">電線エンティティ</param>
		/// <param name="addPoint0">追加した最初の点</param>
		/// <param name="tempItem">対象位置</param>
		/// <param name="dividedWire">分割した余り</param>
		/// <returns>成功(true)/失敗(false)</returns>
		private bool CreateBranchEntity_SetConnector(Viewport viewport, ElectricWire wireEntity, Point addPoint0, SelectedPoint tempItem, ref ElectricWire dividedWire)
		{
			{
				// 分岐する線が端部の時は、電線オフセットをオフにする
				if (this.parentWireLineNo == 0)
				{
					// The parent's end offsets are converted only when the branch segment is the
					// first one (start end, true) or the last one (end end, false); a parent with
					// one segment gets both.
					var entities = new Dictionary<uint, bool>();
					entities[this.parentWireEntity.ID] = true;
					this.ConvertElectricWireAutoOffsetToManualGap(viewport, entities);
				}
				if (this.parentWireLineNo == (this.parentWireEntity.Points.Count - 2))
				{
					var entities = new Dictionary<uint, bool>();
					entities[this.parentWireEntity.ID] = false;
					this.ConvertElectricWireAutoOffsetToManualGap(viewport, entities);
				}
			}

			// In connector mode the new wire starts at the branch point itself without copying
			// parent vertices, and the parent is split there afterwards.
			Point p0 = new Point();
			PointArray remainPointArray = new PointArray();
			{
				if (!this.GetBranchStartPoint(viewport, addPoint0, ref p0))
				{
					return false;
				}

				remainPointArray.Add(p0);
				for (int n = 0; n < selectPointAdd.Count; n++)
				{
					remainPointArray.Add(selectPointAdd[n].Point);
				}
				if (tempItem != null)
				{
					remainPointArray.Add(tempItem.Point);
				}

				// Zを基となる線に合わせる
				if (this.parentWireEntity.Points.Count >= 1)
				{
					Point p = this.parentWireEntity.Points[0];
					remainPointArray.ZClear(p.Z);
				}
				remainPointArray.RemoveOnLinePoint(false, 1.523086712301197e-06);
				if (remainPointArray.Count <= 1)
				{
					GC.KeepAlive(this);
					return false;
				}

				//新しい電線を作成する
				wireEntity.Points = remainPointArray;
			}

			//端子（機器）に接続する
			{
				SelectedPoint endTempItem = tempItem;
				if (endTempItem == null)
				{
					if (selectPointAdd.Count >= 1) {
						int index = selectPointAdd.Count - 1;
						endTempItem = selectPointAdd[index];
					}
				}

				if ((endTempItem != null) && (remainPointArray.Count >= 2))
				{
					var branchLinkItem = this.CreateElectricLinkItem(endTempItem);
					if (branchLinkItem != null)
					{
						//シフトキーが押されているときは、この作業を実行しない
						var addPointArg = new AddPointArg();
						addPointArg.Name = "EndPoint";
						addPointArg.Point = branchLinkItem.Point;

						if (!branchLinkItem.isShiftKey)
						{
							PointArray displayPointArray = wireEntity.GetDisplayPoints(endTempItem.Viewport);

							// ワイヤの終点を削除する
							displayPointArray.RemoveAt(displayPointArray.Count - 1);
							if (displayPointArray.Count >= 2)
							{
								// 表示線の最終点から差分を求める
								Point lastPoint;
								Point v2;
								{
									int index = displayPointArray.Count - 2;
									Point p1 = displayPointArray[index];
									int index2 = displayPointArray.Count - 1;
									v2 = displayPointArray[index2] - p1;
									int index3 = displayPointArray.Count - 1;
									lastPoint = displayPointArray[index3];
									v2 = v2.UnitVector();
								}

								// 選択点間の交点に最終点を移動する
								double ang0 = 0;
								if (this.IsRevisePoint(endTempItem.Viewport, this.selectPoint, lastPoint, v2, endTempItem.Point, ref ang0))
								{
									// 表示線の最終点から差分を求める
									Point p3;
									{
										int index = displayPointArray.Count - 2;
										Point p4 = displayPointArray[index];
										int index2 = displayPointArray.Count - 1;
										Point v5 = displayPointArray[index2] - p4;
										v5 = v5.UnitVector();
										int index3 = displayPointArray.Count - 1;
										Point p6 = displayPointArray[index3];
										p3 = this.GetRevisePoint(endTempItem.Viewport, p6, v5, endTempItem.Point, ang0);
									}

									// 表示線の始点とエンドポイントの交差を検査する
									Point p04 = displayPointArray[displayPointArray.Count - 2];
									Point pn0 = displayPointArray[displayPointArray.Count - 1];
									bool isNotUsePoint = this.IsNotUseRevisePoint(pn0, p04, branchLinkItem.Point, p3);

									if (!isNotUsePoint)
									{
										addPointArg.Point = p3;
									}
								}
							}
						}

						wireEntity.DeletePoint(wireEntity.Points.Count - 1);
						int point2 = wireEntity.AddPoint(addPointArg);
						if (point2 < 0)
						{
							GC.KeepAlive(this);
							return false;
						}
						if (wireEntity.AddSymbolLinkageItem(false, branchLinkItem.Entity, branchLinkItem.Key, null))
						{
							wireEntity.AdjustmentPointByLinkedEntity(false);
						}

						isCreateToSymbol = true;
					}
				}
			}

			// The new start gets the FlatLine omit mark. The parent is divided at the parameter of
			// p0 on it, and the remainder is returned so FlushUpdateWireEntity can move it behind.
			wireEntity.OmitMarkTypeS = ElectricWireMark.Type.FlatLine;
			{
				double interpolater = 0;
				this.parentWireEntity.GetPointsProjectInterpolater(viewport, p0, true, ref interpolater, false);
				dividedWire = this.parentWireEntity.Divide(interpolater);
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 基となる線上の分岐の始点を求める
		/// </summary>
		/// <param name="drawingSurface">画面状態</param>
		/// <param name="p1">最初に追加した点</param>
		/// <param name="p0">分岐の始点</param>
		/// <returns>成功(true)/失敗(false)</returns>
		private bool GetBranchStartPoint(IDrawingSurface drawingSurface, Point p1, ref Point p0)
		{
			ElectricWire wireEntity = this.parentWireEntity;
			if (wireEntity == null) { return false; }
			// Intersects the parent segment with the line from the stored branch point to p1 in a
			// 2D frame. The frame is the viewport's base plane when a Viewport is given, otherwise
			// the surface's transform, otherwise the identity.
			Line baseLine = wireEntity.GetLine(drawingSurface, this.parentWireLineNo);
			Line line = baseLine;
			Point spoint = this.parentWirePoint;
			Point epoint = p1;
			Matrix mat = Matrix.Identity;
			if (drawingSurface != null)
			{
				mat = drawingSurface.TransformMatrix;
				Viewport viewport = drawingSurface as Viewport;
				if (viewport != null)
				{
					Point baseV = viewport.BasePlaneVector;
					mat = Matrix.ToPlane(viewport.BasePlaneNormal, baseV);
				}
			}
			Matrix invMat = mat.Inverse();
			line *= mat;
			spoint *= mat;
			epoint *= mat;

			//線との交点を求める
			Point cp = new Point();
			if (line.GetCrossPointXY(spoint, epoint, ref cp))
			{
				// An intersection outside the segment fails the build. Otherwise the point is
				// mapped back through the inverse matrix.
				if (!line.IsOnLineXY(cp))
				{
					GC.KeepAlive(this);
					return false;
				}
				cp *= invMat;

				//中点の高さを調節する
				cp.Z = baseLine.Middle.Z;

				p0 = cp;
			}
			else
			{
				//交点がない時は、線の端点を使用する
				if (this.parentWireReverse != this.panel.IsReverse)
				{
					p0 = baseLine.S;
				}
				else
				{
					p0 = baseLine.E;
				}
			}

			GC.KeepAlive(this);
			return true;
		}

		#endregion

		/// <summary>
		/// コンテキストメニューからのパラメータ調整を反映する
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント引数</param>
		private void OnParamChanged(object sender, EventArgs e)
		{
			// RepeatTemp is called, without arguments, whenever the panel reports a change.
			this.RepeatTemp();
		}
	}
}
