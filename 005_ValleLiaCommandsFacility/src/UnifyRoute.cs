/*
 * Implements an interactive command that, for facility routes picked in a drawing, either reverses
 * their flow direction through the owning Container or sets a FlowDisp parameter on or off.
 * OnInitialize builds two docked panels and a hidden rubber layer, and the panels' change events
 * refresh the prompt and keep the display mode and the radio modes apart. Each selection change
 * runs OnSelectChangedEntity, which expands the picked items into entities, finds their Container
 * and then either calls Disp or asks the container to unify the route. After unifying, it repairs
 * the ends of attached measures in ReviseMeasureLink, using direction vectors saved before the
 * change. A successful run recalculates volume, lifting height and static pressure and draws
 * arrows along the reversed routes; otherwise pending updates are cancelled.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// ルート属性統一の流れ方向反転用コマンドクラス
    /// </summary>
	public class UnifyRoute : Command
	{
		#region フィールド 
	    UnifyRoutePanel panel;
		UnifyRouteDispPanel dispPanel;
		SelectEntity selectEntity;
		RubberOfPrimitive rubber;

		/// <summary>
		/// Maps each measure attachment point name to its counterpart at the opposite end, in both
		/// directions; the pipe map crosses the first and third upper/lower points, while the duct
		/// map keeps them paired by number.
		/// </summary>
		Dictionary<string, string> pipeMeasurePointNamesDic;
		Dictionary<string, string> ductMeasurePointNamesDic;
		#endregion



		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnifyRoute()
		{
			// The name maps must exist before any selection is handled, because ReviseMeasureLink
			// reads them.
			this.InitializeMeasurePointNamesDic();
		}
		#endregion



		#region パブリック メソッド
		/// <summary>
		/// Exists is always set, but Enabled is cleared as soon as the selection holds an item, so
		/// the command can only start with nothing selected.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
		    status.Enabled = true;

            if(selectEntity.Count > 0)
		    {
		        status.Enabled = false;
		    }
		}


		/// <summary>
		/// Sets up the rubber, which starts hidden and uses the system rubber colour, and the two
		/// docked panels. A fourth command token, when present, becomes the route panel's initial
		/// UnifyRouteType, and each handler is attached after its panel is added.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// パネルをセットする
            selectEntity.Clear();
			this.ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			this.rubber = new RubberOfPrimitive();
			this.rubber.SetFixColor(Application.SystemColors.Rubber);
			this.rubber.Visible = false;
			this.AddRubberItem(this.rubber);

			this.panel = new UnifyRoutePanel(null);
			if (cmd.Length > 3)
			{
				this.panel.RouteType = StringConvert.ToEnum<UnifyRoutePanel.UnifyRouteType>(cmd[3]);
			}
			this.AddPanel(this.panel, PanelType.Docked);
			this.panel.RadioChanged += new EventHandler(this.RadioChanged);

			var panel = new UnifyRouteDispPanel();
			this.dispPanel = panel;
			this.AddPanel(panel, PanelType.Docked);
			this.dispPanel.Panel_Changed += new EventHandler(this.Panel_Changed);

			GC.KeepAlive(this);
			return true;
		}


		public override void OnStart()
		{
			if(Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}
			// OnBack compares SelectItem with this SelectEntity to decide whether it may undo or
			// end.
			this.SelectItem = selectEntity;
			this.OperationMessage = this.GetOperationMessage();
		}


		public override void OnEnd()
		{  
			this.selectEntity.Clear();
			this.rubber.Visible = false;
			this.rubber.Clear();
			GC.KeepAlive(this);
		}


		public override void OnEnter()
		{  
			this.CommandEnd();
		}


		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Back first hides and clears the arrows, then undoes the latest update if any has been
		/// flushed; otherwise it ends the command with ReSelectOnEnd set.
		/// </summary>
		public override void OnBack()
		{  
			if (this.SelectItem == this.selectEntity)
			{
				this.rubber.Visible = false;
				this.rubber.Clear();

				if (this.FlushCount > 0)
				{
					this.Undo();
				}
				else
				{
					this.ReSelectOnEnd = true;
					this.CommandEnd();
				}
			}
		}


		public override void OnBackStatus(CommandStatus status)
		{  
			status.Enabled = true;
			GC.KeepAlive(this);
		}


        /// <summary>
        /// 配置された右クリックメニューを表示したときに呼び出されます
        /// </summary>
        /// <param name="contextForm">右クリックメニュー</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// Only in reversal mode does the context menu get a route panel built from the current
			// one; in flow display mode no panel is assigned.
			if (!this.dispPanel.FlowDisplayMode)
			{
				contextForm.Panel = new UnifyRoutePanel(this.panel);
			}
			GC.KeepAlive(this);
		}


        /// <summary>
        /// OnSelectingEntity
        /// </summary>
        /// <param name="entity">DbEntity</param>
        /// <returns>判定結果</returns>
        public override bool OnSelectingEntity(DbEntity entity)
		{
			// Accepts only facility entities inside a container (ContainerID above zero). Routes
			// are always accepted; canvases are accepted only in flow display mode or when AllMode
			// is off.
			if (entity is FacilityEntity fEntity)
			{
				if (fEntity.ContainerID > 0)
				{
					if (fEntity.IsRoute() || ((this.dispPanel.FlowDisplayMode || !this.panel.AllMode) && fEntity.IsCanvas()))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			return false;
		}



        /// <summary>
        /// OnSelectChangedEntity
        /// </summary>
		public override void OnSelectChangedEntity()
		{
			if (this.selectEntity.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// SingleLine items are expanded into their underlying entities, so entities can hold
			// more items than were picked.
			var entities = this.GetEntities(this.selectEntity);
			bool unified = false;

			FacilityEntity facEntity = null;
			Container container = null;

			// ids collects the entity and node IDs already handled, so no pass processes them
			// twice and the loop ends once no unhandled route or canvas is left.
			var ids = new UInt32Collection();

			// backupEntities gathers the entities of the nodes touched by unification;
			// UpdateRubber later draws them as arrows.
			var backupEntities = new DbEntities();

			// With AllMode off the loop repeats, taking one unhandled route or canvas per pass
			// until none remains; with AllMode on it runs once.
			do
			{
				container = null;
				facEntity = null;
				// Picks the first entity not yet in ids that is a route or canvas; facEntity is
				// reset to null for every other entity, so it stays null when none is found.
				foreach (var ent in entities.Values)
				{
					if (!ids.Contains(ent.ID))
					{
						facEntity = ent as FacilityEntity;
						if (facEntity != null)
						{
							if (facEntity.IsRoute() || facEntity.IsCanvas())
							{
								break;
							}
						}
						facEntity = null;
					}
				}

				if (facEntity == null)
				{
					break;
				}
				container = this.FindEntity(facEntity.ContainerID) as Container;
				// An entity with no container is marked as handled, so the next pass moves on to
				// another entity.
				if (container == null)
				{
					ids.Add(facEntity.ID);
				}

				if (container != null)
				{
					if (this.dispPanel.FlowDisplayMode)
					{
						// In flow display mode the FlowDisp flags of the whole container are set
						// at once, and the loop stops after the first container.
						this.Disp(container, this.dispPanel.Display);
						this.FlushUpdateEntities();
						break;
					}
					else
					{
						// With several entities in AllMode, the scan looks for an unhandled entity
						// that the container marks as a unify route entity and switches facEntity
						// to it, adding every entity it passes to ids; if it reaches facEntity
						// itself first, facEntity is kept.
						if ((entities.Count > 1) && this.panel.AllMode)
						{
							foreach (var id in entities.Values)
							{
								if (!ids.Contains(id.ID))
								{ 
									ids.Add(id.ID); 

									if (container.IsUnifyRouteEntity(id.ID))
									{
                                        if (facEntity.ID == id.ID) break;
                                        var unifyEntity = id as FacilityEntity;
										if (unifyEntity != null)
										{
											facEntity = unifyEntity;
											break;
										}
									}
								}
							}
						}
                         else { ids.Add(facEntity.ID); }

                        // Unification goes ahead only for entities that return ExpandRouteInfo.
                        ExpandRouteInfo linkInfo = facEntity.GetExpandRouteInfo();
						if (linkInfo != null)
						{
							// The same search parameters are used before and after unification, so
							// both node sets cover the same range; PurposeFlag narrows that range
							// only when AllMode is off.
							var param = new GetRouteArg();
							param.UpperFlag = true;
							param.LowerFlag = true;
							if (!this.panel.AllMode)
							{
								param.PurposeFlag = true;
							}
							param.JunctionFlag = false;
							param.BoxFlag = true;
							param.DivideSimulationBoxFlag = true;

							var oldNodes = container.GetNodesWithParameter(param, facEntity.GetContainerNode());
							// Saves the vector of each linked route node before the change, keyed
							// by node ID; ReviseMeasureLink compares it with the new vector to
							// tell whether that node was reversed.
							var backupVectors = new Dictionary<uint, Point>();
							if (oldNodes != null)
							{
								foreach (ContainerNode node in oldNodes)
								{
									if (!node.Movement.IsRoute())
									{
										continue;
									}

									var ent = container.FindFacilityEntity(node);
									if (ent == null)
									{
										continue;
									}

									if (ent.GetLinkedList() == null)
									{
										continue;
									}

									Point vector = node.GetVector();
									backupVectors[node.ID] = vector;
								}
							}


							List<ContainerNode> list = null;
							
							// UnifyRouteContainer returns the nodes it touched through list; their
							// IDs are added to ids below so that later passes skip them.
							if (container.UnifyRouteContainer(facEntity, this.panel.SelectedDefault, this.panel.AllMode, ref list))
							{
								if (this.panel.AllMode)
								{
									container.UnifyRouteEdgeContainer(facEntity);
								}

								// 向き修正 //--------------------
								var addNode = facEntity.GetContainerNode();
								// Nodes are collected again after the change, starting from
								// facEntity's node, so measure links are checked against the
								// current vectors.
								var nodes = container.GetNodesWithParameter(param, addNode);
								if ((nodes != null) && (nodes.Count > 0))
								{
									foreach (ContainerNode node in nodes)
									{
										// 計測点の接続を調節する
										this.ReviseMeasureLink(container, node, backupVectors);
									}
								}
								//---------------------------- 

								foreach (var node in list)
								{
									if ((node.ID != 0) && (!ids.Contains(node.ID)))
									{
										ids.Add(node.ID);
									}
								}

								// unified records that at least one unification succeeded, so the
								// flow, lifting-height and static-pressure updates below run only
								// after a change.
								unified = true;
								if (nodes != null && nodes.Count > 0)
								{
									foreach (ContainerNode node in nodes)
									{  
										// Node ID 0 is skipped, and each entity is backed up at
										// most once however many passes reach it.
										if ((node.ID != 0) && (!backupEntities.Contains(node.ID)))
										{
											var ent = container.FindFacilityEntity(node);
											if (ent != null)
											{
												backupEntities.Add(ent);
											}
										}
									}
								}
							}
						}
					}
				}
			} while (!this.panel.AllMode);

			// Volume data for the picked entities is updated before the flush, and lifting height
			// and static pressure are recalculated after it.
			if (!this.dispPanel.FlowDisplayMode)
			{
				if (unified)
				{
					this.Calc_UpdateVolumeData(2, entities);
					this.FlushUpdateEntities();
					this.Calc_UpdateLiftingHeight();
					this.Calc_UpdateStaticPressure();
					this.UpdateRubber(backupEntities);
				}
				else
				{
					// Nothing changed, so the arrows are hidden, stocked messages are flushed and
					// pending entity updates are cancelled.
					this.rubber.Visible = false;
					this.rubber.Clear();
					Application.Message.Stock.Flush();
					this.CancelUpdateEntities();
				}
			}
			this.Invalidate();
			// Clearing the selection readies the command for the next pick; when ObjectStart is
			// set, the command ends after one run.
			this.selectEntity.Clear();

			if (this.ObjectStart)
			{
				this.CommandEnd();
			}
		}
		#endregion



		#region プライベート メソッド
        /// <summary>
        /// GetEntities
        /// </summary>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			// SingleLine items are replaced by the entities of their single-line IDs for the
			// item's viewport, skipping IDs already added or not found; every other item's entity
			// is added as it is.
			var rt = new DbEntities();

			foreach (var item in selectEntity.Items)
			{
				if (item.Entity.GetType() == typeof(SingleLine))
				{
					List<uint> ids = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
					if (ids != null)
					{
						foreach (var id in ids)
						{
							if (!rt.Contains(id))
							{
								var entity = this.FindEntity(id);
								if (entity != null)
								{
									rt.Add(entity);
								}
							}
						}
					}
				}
				else
				{
					rt.Add(item.Entity);
				}
			}

			GC.KeepAlive(this);
			return rt;
		}


		/// <summary>
		/// 視点上で点を直線に投影した位置にあたる直線上の点
		/// </summary>
		/// <param name="line">直線</param>
		/// <param name="point">任意の点</param>
		/// <param name="drawingSurface">視点</param>
		/// <returns>直線上の点</returns>
		private Point GetOnLinePoint(Line line, Point point, IDrawingSurface drawingSurface)
		{
			// Without a drawing surface the point comes back unchanged. Otherwise line and point
			// are transformed into view space, the point is projected onto the line in XY, and
			// that projection's interpolation factor is applied to the untransformed line, so the
			// result lies on the original line.
			if (drawingSurface == null)
			{   
				return point;
			}
  
			Line tmpLine = line;
  
			tmpLine *= drawingSurface.TransformMatrix;
			var tmpPoint = point * drawingSurface.TransformMatrix;
			Point spoint = tmpLine.ProjectXY(tmpPoint);
			double interpolater = tmpLine.GetProjectInterpolaterXY(spoint);
  
			var rt = line.Lerp(interpolater);
  
			GC.KeepAlive(this);
			return rt;
		}


		/// <summary>
		/// Shows the new flow direction of the reversed routes: an arrowed line along each route's
		/// centre line, from its start to its end.
		/// </summary>
		private void UpdateRubber(DbEntities entities)
		{
			// The rubber is rebuilt from scratch on each call and shown only when at least one
			// route received an arrow.
			this.rubber.Clear();
			foreach (DbEntity entity in entities)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null || !facilityEntity.IsRoute())
				{
					continue;
				}
				var arrow = new ValleLia.Primitives.LineArrowed();
				arrow.Shape = facilityEntity.GetRouteCenterLine();
				arrow.MarkTypeE = EdgeMark.Type.Arrow;
				this.rubber.Add(arrow);
			}
			this.rubber.Visible = this.rubber.Count > 0;
		}

		/// <summary>
		/// Disp
		/// </summary>
		/// <param name="container"></param>
		/// <param name="disp"></param>
		private void Disp(Container container, bool disp)
		{
			// Every route node's entity and each of its single-line entities get the flag; a
			// non-route node with a non-zero ID is handled the same way only when its entity's
			// type is exactly Canvas, not a subclass.
			if (container != null)
			{
				var nodeList = container.Nodes.GetAllNodes();

				if ((nodeList != null) && (nodeList.Count != 0))
				{
					foreach (var node in nodeList)
					{
						if (node.Movement.IsRoute())
						{
							this.SetParameter(container.FindFacilityEntity(node), disp);

							if (node.SingleIDCount > 0)
							{
								for (int i = 0; i < node.SingleIDCount; i++)
								{
									var entity = this.FindEntity(node.get_SingleID(i));
									if (entity != null)
									{
										this.SetParameter(entity as FacilityEntity, disp);
									}
								}
							}
						}
						else if(node.ID != 0)
						{
							var entity = container.FindFacilityEntity(node);
							if ((entity != null) && (entity.GetType() == typeof(Canvas)))
							{
								this.SetParameter(entity, disp);

								if (node.SingleIDCount > 0)
								{
									for (int i = 0; i < node.SingleIDCount; i++)
									{
										var ent = this.FindEntity(node.get_SingleID(i));
										if (ent != null)
										{
											this.SetParameter(ent as FacilityEntity, disp);
										}
                                    }
								}
							}
						}
					}
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}


		/// <summary>
		/// GetOperationMessage
		/// </summary>
		/// <returns></returns>
		private string GetOperationMessage()
		{
			// The prompt follows the active mode: flow display (show or hide), AllMode, or
			// reversal of a single section.
			if (this.dispPanel.FlowDisplayMode)
			{
				if (this.dispPanel.Display)
				{
					GC.KeepAlive(this);
					return "流れ方向を表示する配管・ダクトを指定してください";
				}
				else
				{
					return "流れ方向を非表示する配管・ダクトを指定してください";
				}
			}
			else if (this.panel.AllMode)
			{
				GC.KeepAlive(this);
				return "主管側の末端を指定してください";
			}
			else
			{
				return "流れを逆転する区間のルートを指定してください";
			}
		}


		/// <summary>
		/// パラメータの 流れ方向を表示する のセット
		/// </summary>
		/// <param name="ent">FacilityEntity</param>
		/// <param name="disp">表示するかどうか</param>
		private void SetParameter(FacilityEntity ent, bool disp)
		{
			// A null entity is ignored; FlowDisp is stored as the string True or False.
			if (ent != null)
			{
				// 流れ方向を表示する のセット
				if (disp)
				{
					ent.SetParameter("FlowDisp", "True");
				}
				else
				{
					ent.SetParameter("FlowDisp", "False");
				}
			}
			GC.KeepAlive(this);
		}


	    /// <summary>
	    /// 流れ方向を表示をする・しないを切り替えるたき
	    /// </summary>
	    /// <param name="sender">sender</param>
	    /// <param name="e">e</param>
	    private void Panel_Changed(object sender, System.EventArgs e)
	    {
	        // The prompt is refreshed first. Entering flow display mode clears the route panel's
	        // radio buttons and hides any reversal arrows; leaving it changes nothing else.
	        this.OperationMessage = this.GetOperationMessage();

	        if (this.dispPanel.FlowDisplayMode)
	        {
	            this.panel.RadioButtonCheckOff();
	        }

	        if (!this.dispPanel.FlowDisplayMode)
	        {
	            GC.KeepAlive(this);
	            return;
	        }
	        this.rubber.Visible = false;
	        this.rubber.Clear();
	        this.Invalidate();
	    }


        /// <summary>
        /// RadioChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
		private void RadioChanged(object sender, System.EventArgs e)
		{
			// Choosing area or all mode turns flow display mode off, so the two panels never stay
			// in conflicting modes.
			if (this.panel.AreaMode || this.panel.AllMode)
			{
				this.dispPanel.FlowDisplayMode = false;
			}
			this.OperationMessage = this.GetOperationMessage();
		}


		/// <summary>
		/// 計測要素の名称辞書とリストを初期化する
		/// </summary>
		private void InitializeMeasurePointNamesDic()
		{
            // dic lists one name per pair of ends, and each pair is entered both ways; for
            // example, EdgePointS maps to EdgePointE and EdgePointE maps back to EdgePointS.
            Dictionary<string, string> dic = new Dictionary<string, string>
            {
                ["EdgePointS"] = "EdgePointE",
                ["FlowInPoint"] = "FlowOutPoint",
                ["UpperPoint1"] = "LowerPoint1",
                ["UpperPoint2"] = "LowerPoint2",
                ["UpperPoint3"] = "LowerPoint3",
                ["UpperPoint4"] = "LowerPoint4",
                ["RightPointOfUpper"] = "LeftPointOfLower",
                ["TopPointOfUpper"] = "TopPointOfLower",
                ["LeftPointOfUpper"] = "RightPointOfLower",
                ["BottomPointOfUpper"] = "BottomPointOfLower",
                ["OnLineRightCenter"] = "OnLineLeftCenter",
                ["OnLineRightOfUpper"] = "OnLineLeftOfLower",
                ["OnLineTopOfUpper"] = "OnLineTopOfLower",
                ["OnLineLeftOfUpper"] = "OnLineRightOfLower",
                ["OnLineBottomOfUpper"] = "OnLineBottomOfLower"
            };

            // The duct map is built before the two pipe overrides below change dic, so it keeps
            // UpperPoint1 paired with LowerPoint1.
            this.ductMeasurePointNamesDic = new Dictionary<string, string>();
			foreach (var key in dic.Keys)
			{
				this.ductMeasurePointNamesDic[key] = dic[key];
				this.ductMeasurePointNamesDic[dic[key]] = key;
			}

			this.pipeMeasurePointNamesDic = new Dictionary<string, string>();
            // For pipes UpperPoint1 pairs with LowerPoint3 and UpperPoint3 with LowerPoint1; the
            // loop adds the reverse entries LowerPoint3 to UpperPoint1 and LowerPoint1 to
            // UpperPoint3.
            dic["UpperPoint1"] = "LowerPoint3";
            dic["UpperPoint3"] = "LowerPoint1";
			foreach (var key in dic.Keys)
			{
				this.pipeMeasurePointNamesDic[key] = dic[key];
				this.pipeMeasurePointNamesDic[dic[key]] = key;
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// 計測要素を再接続する
		/// </summary>
		/// <param name="container">Container</param>
		/// <param name="node">ContainerNode</param>
		/// <param name="backupVectors">配管・ダクトベクトル情報</param>
		private void ReviseMeasureLink(Container container, ContainerNode node, Dictionary<uint, Point> backupVectors)
		{
			string str = null;
			// Only route nodes whose entity exists and has a linked list are considered, and a
			// node with no saved vector is left alone.
			if (!node.Movement.IsRoute())
			{
				GC.KeepAlive(this);
				return;
			}

			var ent = container.FindFacilityEntity(node);
			if (ent == null)
			{
				GC.KeepAlive(this); 
				return;
			}
			var ids = ent.GetLinkedList();
			if (ids == null)
			{
				GC.KeepAlive(this);
				return;
			}

			if (backupVectors.ContainsKey(node.ID))
			{
				var vector = backupVectors[node.ID];
				// A non-negative valvavan product means the route still points the same way, or at
				// right angles to it, so the attached measures keep their ends. Only a real
				// reversal, where the valvavan product is below zero, remaps them.
				if (Point.Valvavan(node.GetVector(), vector) >= 0)
				{  
					GC.KeepAlive(this);
					return;
				}

				// Pipes use the crossed map; every other route uses the duct map.
				Dictionary<string, string> dic = this.ductMeasurePointNamesDic;
				if (ent is Pipe)
				{
					dic = this.pipeMeasurePointNamesDic;
				}

				foreach (var id in ids)
				{
					var measure = this.FindEntity(id) as Measure;
					if (measure == null)
					{
						continue;
					}

					// Each measure has two drag points, and only those linked to this route with a
					// non-empty Parameter1 are rewritten.
					for (int i = 0; i < 2; i++)
					{
						var item = measure.GetLinkageItem("DragPoint" + i);
						if ((item == null) || (item.ID != ent.ID) || String.IsNullOrEmpty(item.Parameter1))
						{
							continue;
						}
						else
						{
							str = null;
							bool changed = false;
							// The bare name is swapped for its counterpart. A name missing from
							// the map is kept, but it is still rewritten if it carries parentheses
							// or brackets; for example, on a duct, FlowInPoint with parenthesis
							// number 1 becomes FlowOutPoint(2).
							string param1 = StringConvert.GetParameterName(item.Parameter1);
							if (dic.TryGetValue(param1, out str))
							{
								changed = true;
							}
							else
							{
								str = param1;
							}

							if (item.Parameter1.IndexOf("(") >= 0)
							{
								// 1を2に、2を1に変更
								var parenthesisNo = StringConvert.GetParameterParenthesisToInt(item.Parameter1, 0);
								// Parenthesis numbers 1 and 2 are swapped, and any other number is
								// kept.
								if (parenthesisNo == 1)
								{
									parenthesisNo = 2;
								}
								else
								{
									parenthesisNo = (parenthesisNo == 2) ? 1 : parenthesisNo;
								}

								str = str + "(" + parenthesisNo + ")";
								changed = true;
							}

							if (item.Parameter1.IndexOf("[") >= 0)
							{
								int index = 0;
								// For "OnLineRidge" the first bracket holds an angle and the ratio
								// moves to the second bracket. The angle is mirrored about 90°.
								// For example, if the normalised value and its half are both 30,
								// then offsetAngle is 60 and the new angle is 30 + 120 = 150.
								if (param1 == "OnLineRidge")
								{
									// 反転
									var parameterBracketValue = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
									var half = Angle.ReviseHalf(parameterBracketValue);
									double offsetAngle;
									if (half > 0)
									{
										offsetAngle = 90 - half;
									}
									else
									{
										offsetAngle = (-90) - half;
									}
									var angle = Angle.Revise(parameterBracketValue) + (offsetAngle * 2);
									str = str + "[" + Angle.Revise360(angle) + "]";
									index = 1;
								}

								// 1-(パラメータブランケット吸い上げ値)
								var value = StringConvert.GetParameterBracketToDouble(item.Parameter1, index);
								str = str + "[" + (1 - value) + "]";
							}
							else if (!changed)
							{
								continue;
							}

							// The rewritten parameter is linked back to the same drag point index
							// it came from.
							if (i == 0)
							{
								measure.AddLink_DragPoint0(ent, str);
							}
							else
							{
								measure.AddLink_DragPoint1(ent, str);
							}
						}
					}
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
