/*
 * Assigns sizes to pipe or duct routes picked in the drawing. OnInitialize reads the fourth
 * command token to choose duct or pipe mode, builds the size panel and wires its events. OnStart
 * hands the shared selection set to the host, so picks pass through OnSelectingEntity for
 * filtering. Each selection change runs OnSelectChangedEntity. It expands the picks to routes and
 * bend nodes through GetEntities, applies the panel's property names and sizes container by
 * container, flushes, recalculates lifting head or static pressure, and clears the selection for
 * the next pick. OnBack undoes applied changes while FlushCount is positive and otherwise ends the
 * command.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// サイズ決めコマンド
	/// </summary>
	public class SetSize : FacilityCommand
	{
		/// <summary>
		/// Selection set handed over in OnInitialize; it is emptied on init, after each applied
		/// change, and on end unless ObjectStart is set.
		/// </summary>
		private SelectEntity selectEntity;
		private SetSizePanel panel;
		/// <summary>
		/// True when the fourth command token is "Duct"; it switches picking to ducts, the button
		/// to the ductulator, and recalculation to static pressure.
		/// </summary>
		private bool ductMode;

		/// <summary>
		/// サイズ決めコマンド
		/// </summary>
		public SetSize()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.selectEntity = selectEntity;
			this.ductMode = false;
			// With fewer than four tokens the command stays in pipe mode; for example, tokens [a,
			// b, c, "Duct"] set duct mode.
			if (cmd.Length > 3)
			{
				this.ductMode = cmd[3] == "Duct";
			}

			// The flow measure tab is shown only in pipe mode.
			if (!this.ductMode)
			{
				this.HvacMeasurePanel.IsShowFlowMeasureTab = true;
			}
			else
			{
				this.HvacMeasurePanel.IsShowFlowMeasureTab = false;
			}

			// The panel's mode and refrigerant setting are fixed when it is built; later
			// refrigerant changes are pushed in through SetRefrigerantSetting.
			this.panel = new SetSizePanel(this.ductMode, this.RefrigerantSizeSetting);
			this.panel.RefrigerantSettingClicked += this.OnRefrigerantSettingClicked;
			this.panel.DuctulatorButtonClick += this.DuctulatorButtonClick;
			this.panel.RadioButtonCheckedChanged += this.RadioButtonCheckedChanged;

			this.AddPanel(this.panel, 10);

			return true;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			// Assigning the shared selection lets the host route picks into OnSelectingEntity and
			// OnSelectChangedEntity.
			this.SelectItem = (SelectItem)this.selectEntity;
			if (this.ductMode)
			{
				this.OperationMessage = "サイズを定義するダクトを選択します";
			}
			else
			{
				this.OperationMessage = "サイズを定義する配管を選択します";
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnEnd()
		{
			// When ObjectStart is set the selection is kept; otherwise it is cleared so picks do
			// not outlive the command.
			if (!this.ObjectStart)
			{
				this.selectEntity.Clear();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// enterキー押した
		/// </summary>
		public override void OnEnter()
		{
			this.CommandEnd();
		}

		/// <summary>
		/// enterキー押した
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 戻るボタン押した
		/// </summary>
		public override void OnBack()
		{
			// While flushed changes exist, Back undoes them; only with a count of zero does it end
			// the command.
			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 戻るボタン押した
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンテキストフォームが表示された
		/// </summary>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context panel shares this.panel and receives the same refrigerant and ductulator
			// handlers, so its refrigerant button updates both panels.
			var container = new SetSizeContextPanel(this.ductMode, this.RefrigerantSizeSetting, this.panel);
			container.RefrigerantSettingClicked += this.OnRefrigerantSettingClicked;
			container.DuctulatorButtonClick += this.DuctulatorButtonClick;
			contextForm.Panel = container;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択中に要素が選択された
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// A pick must pass IsSelectableEntity, and a SingleLine must also resolve to a
			// connected route.
			if (!this.IsSelectableEntity(entity))
			{
				return false;
			}

			// 配管系だったらつながっている配管を取得する
			DbEntity routeEnt = entity;
			if (entity.GetType() == typeof(SingleLine))
			{
				uint viewportID;
				// The first picked item's viewport is used when one exists, so connected lines
				// resolve in the same viewport; with an empty selection the current viewport is
				// used, and an ID of 0 rejects the pick.
				if (this.selectEntity.Count == 0)
				{
					viewportID = this.CurrentViewportID;
				}
				else
				{
					viewportID = this.selectEntity[0].Viewport.ID;
				}

				if (viewportID == 0)
				{
					return false;
				}

				// 接続部材ではないシングルラインは選択対象にしない
				List<uint> ids = ((SingleLine)entity).GetSingleLineIDs(viewportID);
				if (ids == null)
				{
					return false;
				}

				// Stops at the first ID that is a route FacilityEntity; if no ID qualifies, the
				// last pass leaves routeEnt null and the pick is rejected.
				foreach (uint id in ids)
				{
					routeEnt = this.FindEntity(id);
					var fe = routeEnt as FacilityEntity;
					if (fe != null)
					{
						if (fe.IsRoute())
						{
							break;
						}
					}

					routeEnt = null;
				}
			}

			if (routeEnt == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 選択中に選択が変わった
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// Pending updates are dropped first, so the flush below carries only this size change.
			this.CancelUpdateEntities();

			// サイズ決めコマンドを実行する
			this.SetSizeEntity();

			// The head or pressure recalculation runs after the flush.
			this.FlushUpdateEntities();

			// 揚程計算
			if (!this.ductMode)
			{
				this.Calc_UpdateLiftingHeight();
			}
			else
			{
				this.Calc_UpdateStaticPressure();
			}

			// Clearing the selection readies the command for the next pick while it stays active.
			this.selectEntity.Clear();
			Application.MainForm.RepeatMouseMoveEnterDrawingPanel(true);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// TCLからのサイズ決め呼び出し
		/// </summary>
		/// <param name="args"></param>
		public override void OnSetHvacSize(string[] args)
		{
			// Sizes sent from TCL are ignored while the ductulator button is disabled. args[1]
			// must match the mode: in duct mode ["x","Duct","300","200"] sets both sizes, while a
			// "Pipe" request does nothing.
			if (!this.panel.IsDuctulatorButtonEnabled())
			{
				return;
			}

			if (args.Length > 2)
			{
				if (args[1] == "Pipe")
				{
					if (!this.ductMode)
					{
						this.panel.SetSize1(Math.StringConvert.ToDouble(args[2]));
					}
				}
				else if (args[1] == "Duct")
				{
					if (this.ductMode)
					{
						this.panel.SetSize1(Math.StringConvert.ToDouble(args[2]));
						if (args.Length > 3)
						{
							this.panel.SetSize2(Math.StringConvert.ToDouble(args[3]));
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		///  ステータス
		/// </summary>
		/// <param name="args"></param>
		/// <param name="status"></param>
		public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
		{
			status.Enabled = true;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択可能な要素か？
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		protected bool IsSelectableEntity(DbEntity ent)
		{
			var route = ent as FacilityEntity;
			// Unit charts and non-facility entities are rejected, then electric routes, cardboard
			// ducts and non-routes, in that order.
			if (route != null && !route.IsUnitChart())
			{
				if (route.IsElectric())
				{
					// 電線ルートは対象外
					return false;
				}

				if (route.IsCardboardDuct())
				{
					// 段ボールダクトは対象外
					return false;
				}

				if (!route.IsRoute())
				{
					// ルート以外は対象外
					return false;
				}

				// Duct mode accepts only ducts; pipe mode accepts only pipes, each gated by the
				// panel toggle for its kind.
				if (this.ductMode)
				{
					// ダクトは対象
					if (route.IsDuct())
					{
						return true;
					}
				}
				else
				{
					if (route.IsPipe())
					{
						// 冷媒配管
						if (route.IsRefrigerantPipe())
						{
							// Refrigerant is tested before copper refrigerant, so a pipe matching
							// both follows RefrigerantPipeMode.
							return this.panel.RefrigerantPipeMode;
						}

						// 銅管冷媒配管
						if (route.IsCopperRefrigerantPipe())
						{
							return this.panel.CopperRefrigerantPipeMode;
						}

						return this.panel.PipeMode;
					}
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// サイズ決めコマンドを実行する
		/// </summary>
		private void SetSizeEntity()
		{
			// Nothing changes when there is no selectable entity or no first property name.
			var ents = this.GetEntities(this.selectEntity);
			if (ents == null || ents.Count == 0)
			{
				return;
			}

			var propName1 = this.panel.PropertyName1;
			if (string.IsNullOrEmpty(propName1))
			{
				return;
			}

			// panel.Size1, Size2 and Size3 reach SetSize in that order.
			double size2 = this.panel.Size1;
			double size1 = this.panel.Size2;
			double size3 = this.panel.Size3;
			// サイズ0の円ダクトが指定されたときは、円ダクト形状とサイズを初期化する
			if (propName1 == "Duct_W")
			{
				// For Duct_W, a zero in either of the first two sizes zeroes both; for example,
				// 300 and 0 become 0 and 0.
				if (size2 == 0 || size1 == 0)
				{
					size2 = 0;
					size1 = 0;
				}
			}

			// Entities are grouped by container ID, and each container resizes its own routes.
			var containers = Container.GetContainerEntities(ents);
			// Messages raised during SetSize are stocked and flushed once, after all containers.
			ValleLia.Application.Message.Stock.Clear();
			foreach (uint id in containers.Keys)
			{
				var ent = this.FindEntity(id) as Container;
				if (ent != null)
				{
					var propName2 = this.panel.PropertyName2;
					var propName3 = this.panel.PropertyName3;
					ent.SetSize(containers[id], propName1, propName2, propName3, size2, size1, size3);
				}
			}

			ValleLia.Application.Message.Stock.Flush();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 処理対象のエンティティ一覧を取得する
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			// The target set holds directly picked routes, routes reached through picked
			// SingleLines, and then the bend nodes of their containers.
			var ents = new DbEntities();

			// 選択集合中のエンティティを取得する
			foreach (var item in selectEntity.Items)
			{
				if (item.Entity.GetType() == typeof(SingleLine))
				{
					// シングルラインだったらつながっている配管を取得する
					var ids = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
					if (ids != null)
					{
						foreach (uint id in ids)
						{
							// The Contains check keeps routes reached through several lines from
							// being added twice.
							if (ents.Contains(id))
							{
								continue;
							}

							var routeEnt = this.FindEntity(id);
							if (routeEnt != null)
							{
								if (this.IsSelectableEntity(routeEnt))
								{
									ents.Add(routeEnt);
								}
							}
						}
					}
				}
				else
				{
					if (this.IsSelectableEntity(item.Entity))
					{
						ents.Add(item.Entity);
					}
				}
			}

			var containers = Container.GetContainerEntities(ents);
			foreach (uint id in containers.Keys)
			{
				var container = this.FindEntity(id) as Container;
				if (container == null)
				{
					continue;
				}

				// 屈曲部分のルートも対象にする
				var bendIDs = new List<uint>();
				// Collects distinct, nonzero bend node IDs across the container's routes; a route
				// whose own ID is already collected is skipped.
				foreach (var route in containers[id].Values)
				{
					if (bendIDs.Contains(route.ID))
					{
						continue;
					}

					var nodes = container.GetBendRouteNodes(route);
					if (nodes == null || nodes.Count <= 0)
					{
						continue;
					}

					foreach (var node in nodes)
					{
						if (node.ID == 0)
						{
							continue;
						}

						if (bendIDs.Contains(node.ID))
						{
							continue;
						}

						bendIDs.Add(node.ID);
					}
				}

				if (bendIDs == null || bendIDs.Count <= 0)
				{
					continue;
				}

				foreach (var bendID in bendIDs)
				{
					if (ents.Contains(bendID))
					{
						continue;
					}

					var bend = this.FindEntity(bendID);
					if (bend == null)
					{
						continue;
					}

					// Bend nodes are added without the IsSelectableEntity filter.
					ents.Add(bend);
				}
			}

			GC.KeepAlive(this);

			return ents;
		}

		/// <summary>
		/// 冷媒配管の設定
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void OnRefrigerantSettingClicked(object sender, EventArgs e)
		{
			// The panels refresh only when the configure call returns true; the context panel is
			// updated only when it sent the click.
			if (this.RefrigerantSizeSettingConfigure(sender as Control))
			{
				this.panel.SetRefrigerantSetting(this.RefrigerantSizeSetting);
				var p = sender as SetSizeContextPanel;
				if (p != null)
				{
					p.SetRefrigerantSetting(this.RefrigerantSizeSetting);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ダクチュレーターボタン押した
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void DuctulatorButtonClick(object sender, EventArgs e)
		{
			// Duct mode opens the ductulator tab of the HVAC measure bar, and pipe mode opens the
			// flow measure tab.
			if (this.ductMode)
			{
				var message = "Main.HvacMeasureBar|Show|Ductulator";
				Application.MainForm.OnCommand(message);
			}
			else
			{
				var message = "Main.HvacMeasureBar|Show|FlowMeasure";
				Application.MainForm.OnCommand(message);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 丸ダクト、角ダクト。切り替え
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">EventArgs</param>
		private void RadioButtonCheckedChanged(object sender, EventArgs e)
		{
			// In duct mode, switching between round and rectangular looks up the parts folder for
			// the chosen shape and sets the duct parts path from its tree parent, with "材料"
			// removed.
			if (this.ductMode)
			{
				PartsFolder pf;
				if (!this.panel.CircleDuctMode)
				{
					pf = this.CachePartsSheets.GetPartsFolder("1-02-01-01-001", "100");
				}
				else
				{
					pf = this.CachePartsSheets.GetPartsFolder("1-02-01-02-001", "100");
				}

				// A missing folder or tree item leaves the path unchanged.
				if (pf != null)
				{
					var tree = SpotPartsTreeSystem.FindTreeItemAll(pf.FolderFullID);
					if (tree != null)
					{
						var path = tree.Parent.FullPath.Replace("材料", string.Empty);
						this.HvacMeasurePanel.PartsSubsetPathDuct = path;
					}
				}
			}

			GC.KeepAlive(this);
		}
	}
}
