/*
 * Implements the entity behaviour of a flexible pipe or duct that runs through a list of vertices
 * between two chained end items, get_ChainedItem(1) upstream and get_ChainedItem(2) downstream
 * (also reached as items[1] and items[2]). Several methods branch first on whether both end items
 * exist and whether their points coincide, and fall back to question or point primitives
 * otherwise. GetPrimitives uses the parameterless GetExpandRouteInfo to place the flow indicator
 * on the longest straight segment, and reads hide areas keyed by the drawing surface's viewport
 * ID. Copy and Read fill the same state: size, vertices, straight lengths, code, direction, hide
 * areas, mark-hide flags, single-mark offsets and purpose mark points. GC.KeepAlive keeps the
 * entity reachable until each method returns.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;


namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// フレキシブル配管
	/// </summary>
	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
	{
		#region Entity

		//--------------------------------------------------
		//【関数】
		//--------------------------------------------------
		public override void AddHideAreaMoveTrackers(Trackers trackers, IDrawingSurface drawingSurface)
		{
			// Hide-area move trackers are only offered on PerspectiveCAD surfaces; on any other
			// surface type the method returns without adding trackers.
			if (drawingSurface.Type != DrawingSurfaceType.PerspectiveCAD)
			{
				//不正なビューポートタイプです。
				GC.KeepAlive(this);
				return;
			}

			// The areas are looked up by the surface's viewport ID, so a viewport with no entry or
			// an empty list gets no trackers.
			if (this.HideAreas != null)
			{
				if (this.HideAreas.ContainsKey(drawingSurface.ViewportID))
				{
					if (this.hideAreas[drawingSurface.ViewportID].Areas.Count > 0)
					{
						HideAreaList areas = this.hideAreas[drawingSurface.ViewportID];

						// Each area yields no tracker, one tracker, or two trackers, and its index
						// i is passed on so the tracker can refer back to that area.
						for (int i = 0; i < areas.Areas.Count; ++i)
						{
							//接続端の端点の場合
							if (areas.Areas[i].IsNear())
							{
								// 上流ダクト
								if (this.get_ChainedItem(1).ConnectEnd)
								{
									//接続端同士が近い点
									if (this.get_ChainedItem(1).Point.IsNear(areas.Areas[i].S))
									{
										// An area whose start lies on a connected end of the
										// upstream item is skipped entirely, so that end cannot be
										// dragged as a hide-area handle.
										continue;
									}
								}
								//下流ダクト
								if (this.get_ChainedItem(2).ConnectEnd)
								{
									//接続端同士が近い点
									if (this.get_ChainedItem(2).Point.IsNear(areas.Areas[i].S))
									{
										// The same skip applies to an area starting on a connected
										// end of the downstream item.
										continue;
									}
								}
							}
							// Zero-length area, where start and end coincide: a single tracker is
							// placed at RevicedE. It is tagged "E" when the point is at the
							// upstream item's center, and "S" otherwise.
							if (areas.Areas[i].E.IsNear(areas.Areas[i].S))
							{
								Point pe = this.get_ChainedItem(1).CenterPoint;
								if (pe.IsNear(areas.Areas[i].E))
								{
									string idE = "E";
									Tracker trackerE = CreateHideAreaMoveTracker(drawingSurface, areas.Areas[i].RevicedE, i,idE);
									trackers.Add(trackerE);
								}
								else
								{
									string idS = "S";
									Tracker trackerS = CreateHideAreaMoveTracker(drawingSurface, areas.Areas[i].RevicedE, i,idS);
									trackers.Add(trackerS);
								}
							}
							else
							{
								// A normal area gets two handles, "S" at RevicedS and "E" at
								// RevicedE, both carrying the same area index.
								string idS = "S";
								Tracker trackerS = CreateHideAreaMoveTracker(drawingSurface, areas.Areas[i].RevicedS, i,idS);
								trackers.Add(trackerS);
								string idE = "E";
								Tracker trackerE = CreateHideAreaMoveTracker(drawingSurface, areas.Areas[i].RevicedE, i,idE);
								trackers.Add(trackerE);
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

        /// <summary>
        /// Marks this entity as a route for callers that treat routes specially.
        /// </summary>
        public override System.Boolean IsRoute()
		{
			return true;
		}


        public override System.Boolean IsQuestionParts()
		{
			// A missing upstream or downstream item makes the pipe a question part.
			if (this.items[1] == null)
			{
				GC.KeepAlive(this);
				return true;
			}
			else if (this.items[2] == null)
			{
				GC.KeepAlive(this);
				return true;
			}
			else
			{
				//S0094 2本がくっついていたら質問部品にしない
				Point posS = this.items[2].Point;
				Point posE = this.items[1].Point;
				// When both ends are present, coincident end points mean the part is not a
				// question part whatever the vertex count. Otherwise fewer than 4 vertices is a
				// question part: 3 gives true, 4 gives false.
				Line newLine = new Line(posE, posS);
				if (Calc.IsNearZero(newLine.Length()))
				{
					{
						GC.KeepAlive(this);
						return false;
					}
				}

				//S0123
				return this.VertexCount < 4 ? true : false;
			}
		}


		//--------------------------------------------------
		//【関数】
		//--------------------------------------------------
		public override ExpandRouteInfo GetExpandRouteInfo(Point selectPoint, Viewport viewport)
		{
			// Finds the segment nearest the picked point in paper coordinates; the segment runs
			// from vertex index-1 to vertex index.
			ExpandRouteInfo info = new ExpandRouteInfo();
			Matrix toPaper = viewport.ToPaperMatrix;
			int index = this.GetNearLine(selectPoint, toPaper);
			int preIndex = index - 1;
			// Only indices 1 to VertexCount-1 name a real segment; any other result falls back to
			// the longest-segment overload.
			if (index > 0 && index < this.VertexCount)
			{
				Point pos = selectPoint * viewport.ToPaperMatrix;
				Point preV = this.get_VertexPoint(preIndex) * viewport.ToPaperMatrix;
				// The pick is projected onto the segment's line in paper space, then mapped back
				// to model space through ToModelMatrix.
				Point point = Line.ProjectXY(this.get_VertexPoint(index) * viewport.ToPaperMatrix, preV, pos);

				info.Point = point;
				info.Point *= viewport.ToModelMatrix;

				Point vertex = this.get_VertexPoint(preIndex);
				// UpperVector points along the segment from preIndex to index. WVector is
				// perpendicular to it via Vertical, and HVector is their cross product, giving an
				// orthonormal frame.
				info.UpperVector = (this.get_VertexPoint(index) - vertex).UnitVector();
				info.WVector = info.UpperVector.Vertical().UnitVector();
				info.HVector = Point.Cross(info.UpperVector, info.WVector).UnitVector();

				// Width comes from Size.Value2 and height is 0.
				info.W = this.Size.Value2;
				info.H = 0;

				vertex = this.get_VertexPoint(index);
				// L is the full segment length, not the distance to the picked point.
				info.L = (this.get_VertexPoint(preIndex) - vertex).Length();
				GC.KeepAlive(this);
				return info;
			}

			return this.GetExpandRouteInfo();
		}


		//--------------------------------------------------
		//【関数】
		//--------------------------------------------------
		public override ExpandRouteInfo GetExpandRouteInfo()
		{
			// Walks every segment, lets StraightPointIndex adjust both indices before measuring,
			// and keeps the longest one. Example: vertices (0,0,0), (3,0,0), (3,4,0) give lengths
			// 3 and 4, so Point becomes (3,2,0), UpperVector (0,1,0) and L is 4.
			ExpandRouteInfo info = new ExpandRouteInfo();
			int index = 1;
			double length = 0;
			int preIndex = 0;
			while (index < this.VertexCount)
			{
				this.StraightPointIndex(ref preIndex, ref index);
				double len = (this.get_VertexPoint(preIndex) - this.get_VertexPoint(index)).Length();

				// The comparison is strict, so on equal lengths the earlier segment is kept.
				if (length < len)
				{
					length = len;

					Point point = (this.get_VertexPoint(preIndex) + this.get_VertexPoint(index)) * 0.5;

					info.Point = point;

					info.UpperVector = (this.get_VertexPoint(index) - this.get_VertexPoint(preIndex)).UnitVector();
					info.WVector = info.UpperVector.Vertical().UnitVector();
					info.HVector = Point.Cross(info.UpperVector, info.WVector).UnitVector();
				}
				// The next segment starts where this one ended.
				preIndex = index;

				++index;
			}

			info.W = this.Size.Value2;
			info.H = 0;
			info.L = length;

			// When every segment has zero length, or there are fewer than two vertices, the base
			// implementation supplies the result.
			if (Calc.IsNearZero(length))
			{
				GC.KeepAlive(this);
				return base.GetExpandRouteInfo();
			}

			return info;
		}

        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// Only a base result of RemakeUnconditional is narrowed; any other flag passes through
			// unchanged.
			ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);
			if (workFlag == ContainerNode.WorkFlag.RemakeUnconditional)
			{
				// Pipe size or any property known to the size table needs only a size rebuild. The
				// four height names need a point rebuild, and any other name stays unconditional.
				if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
				{
					workFlag = ContainerNode.WorkFlag.RemakeSize;
				}
				else
				{
					//高さ変更があるか
					if (name == "Height1" || name == "Height2" ||
						name == "Height1_Flow" || name == "Height2_Flow")
					{
						workFlag = ContainerNode.WorkFlag.RemakePoint;
					};
				}
			}

			GC.KeepAlive(this);
			return workFlag;
		}


        //隠蔽エリアをもっているか
        public override System.Boolean CanHideAreas()
		{
			return true;
		}

        public override System.Boolean CanPurposeMarkPoints()
		{
			return true;
		}
		/// <summary>
		/// Rebuilds every stored purpose-mark array so its points follow the current route; nothing
		/// changes unless both end items exist.
		/// </summary>
		public override void RevicePurposeMarkPoints()
		{
			if (this.PurposeMarkPoints != null)
			{
				if (this.get_ChainedItem(1) != null )
				{
					if (this.get_ChainedItem(2) != null)
					{
						// The keys are copied into a list first, so the loop does not enumerate
						// the live key collection while each entry is replaced.
						foreach (uint key in new List<uint>(this.PurposeMarkPoints.Keys))
						{
							PointArray old = this.get_PurposeMarkPoints(key);
							PointArray points = new PointArray();
							// Segment i runs from vertex i-1 to vertex i, but the first starts at
							// the upstream item's center and the last ends at the downstream
							// center. Example: with 3 vertices, segment 1 is upstream center to
							// vertex 1 and segment 2 is vertex 1 to downstream center.
							for (int i = 1; i < this.VertexCount; ++i)
							{
								Point s;
								// When the stored array is null, no points are collected and the
								// key is reset to an empty array.
								if (old != null)
								{
									Point e;
									if (i == this.VertexCount - 1)
									{
										e = this.get_ChainedItem(2).CenterPoint;
									}
									else
									{
										e = this.get_VertexPoint(i);
									}
									if (i == 1)
									{
										s = this.get_ChainedItem(1).CenterPoint;
									}
									else
									{
										s = this.get_VertexPoint(i - 1);
									}


									PointArray nPoints = old.GetOnLinePoints(s, e);
									points.Add(nPoints);

								}
							}
							//重複している点を削除
							points.RemoveSamePoint();
							this.set_PurposeMarkPoints(key, points);
						}
					}
				}
			}
		}

		//--------------------------------------------------
		//【関数】
		//--------------------------------------------------
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Order of checks: a missing end item gives question primitives; coincident ends with
			// fewer than 5 vertices give a single "point" primitive; fewer than 2 vertices gives
			// question primitives; only then is the body drawn.
			Primitives.Primitives primitives = new Primitives.Primitives();

			ExpandRouteInfo info;
			ChainedItem ciS = this.items[1];
			ChainedItem ciE = this.items[2];

			if(ciS != null && ciE != null)
			{
				Line line = new Line(ciS.Point, ciE.Point);

				//2本がくっついていたら点図形にしちゃう
				if (Calc.IsNearZero(line.Length()) &&
					this.VertexCount < 5) //S0161 終点始点がくっついている折れ曲がりだったら除く
				{
					//形状
					string str;

					str = "point";
					primitives.Add(str, this.GetDummyPointPrimitive(ciS.Point));

					GC.KeepAlive(this);
					return primitives;
				}
			}
			else
			{
				GC.KeepAlive(this);
				return this.GetQuestionPrimitives(drawingSurface);
			}
			//配管要素
			if (this.VertexCount < 2)
			{
				return this.GetQuestionPrimitives(drawingSurface);
			}

			this.canSingleDepiction(drawingSurface);
			if (this.IsInversionRoute())
			{
				// For an inverted route the collection is replaced by the overlap-cross
				// primitives, and the body primitives are then added to it.
				primitives = this.GetOverLapCrossPrimitives(drawingSurface);
			}

			// Insulated ducts use the NewHope primitives; every other case uses the flexible body.
			if (IsDuct() && this.InsulationThickness > 0)
			{
				Primitives.Primitives primitive = this.GetPrimitivesNewHope(drawingSurface);
				foreach (string key in primitive.Keys)
				{
					primitives.Add(key, primitive[key]);
				}
			}
			else
			{
				Primitives.Primitives primitive = this.GetPrimitivesFlexible(drawingSurface);
				foreach (string key in primitive.Keys)
				{
					primitives.Add(key, primitive[key]);
				}
			}
			//流れを表現するか
			if (drawingSurface.IsNeedFlow &&
				drawingSurface.Type != DrawingSurfaceType.PerspectiveCADMid &&
				drawingSurface.Type != DrawingSurfaceType.PerspectiveCADMid2FLoor &&
				drawingSurface.Type != DrawingSurfaceType.PerspectiveCADTopFLoor &&
				IsFlowDisp() && this.VertexCount > 1)
			{
				//　中央点で検討　2021/10/4
				int index = ((this.VertexCount - 1) / 2);
				// The hide test uses the middle segment, (VertexCount-1)/2 to the next vertex;
				// e.g. 4 vertices test segment 1 to 2, and 2 vertices test 0 to 1. Because
				// VertexCount is above 1, index+1 always stays in range.
				Point mid = this.get_VertexPoint(index);
				Point nextPointMid = this.get_VertexPoint(index + 1);
				Line beamLine = new Line(mid, nextPointMid);
				bool isHide = false;
				if (this.hideAreas != null)
				{
					if (this.hideAreas.ContainsKey(drawingSurface.ViewportID))
					{
						HideAreaList areas = this.hideAreas[drawingSurface.ViewportID];
						Point center = beamLine.Middle;
						// If that segment's midpoint lies inside a hide area for this viewport,
						// the flow indicator is left out.
						if (areas.IsHide(center))
						{
							//隠蔽される
							isHide = true;
						}
					}
				}
				if (!isHide)
				{
					info = this.GetExpandRouteInfo();
					if (info != null)
					{
						// The indicator line spans the longest straight segment end to end, Point
						// minus and plus UpperVector*L/2. Example: Point (3,2,0), UpperVector
						// (0,1,0), L 4 gives (3,0,0) to (3,4,0).
						Point segW = info.UpperVector * info.L / 2;
						Point plus = info.Point + segW;
						Point minus = info.UpperVector * info.L / 2;
						Point minusPos = info.Point - minus;
						Line line = new Line(minusPos, plus);
						Primitives.Primitives flowP = this.GetFlowDispPrimitive(line, drawingSurface);
						if (flowP != null)
						{
							foreach (string key in flowP.Keys)
							{
								primitives.Add(key, flowP[key]);
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return primitives;
		}


		//-------------------------------------------------
		//【関数】
		//ToolTip表示するメッセージを返す
		//-------------------------------------------------
		public override string ToolTipMessage
		{
			get
			{
				// Start values ensure the first vertex replaces both bounds.
				double top = double.MinValue;
				double bottom = double.MaxValue;
				double modZ1 = 0;
				double modZ2 = 0;
				string floorName = null;
				string floorName2 = null;
				//図面のモードが平面図モードだったら返還されない対応 2022/12/23
				//施設名
				string message = "";
				// Height text is added only outside plan mode; the extended info below is appended
				// in either mode.
				if (!Application.PlanMode)
				{
					message = "";

					//　礎部品名（システム標準）
					string groupName = "PartsSubSet.PipeName";
					PropertyInfo property = Application.PropertyInfos[groupName];
					message += this.GetPropertyText(property);

					for (int i = 0; i < this.VertexCount; ++i)
					{
						top = System.Math.Max(top, this.get_VertexPoint(i).Z);
						bottom = System.Math.Min(bottom, this.get_VertexPoint(i).Z);
					}
					// Heights are rounded to one decimal before the equality test, so tiny
					// differences read as a flat pipe.
					top = Calc.Round(top, 1);
					bottom = Calc.Round(bottom, 1);

					//最大値と最小値が同じだったらピッタリの階を表示する
					if (Calc.IsNearValue(top, bottom))
					{
						floorName = null;
						// Without a base floor, GetReviceHeight picks the floor name and offset
						// for the height; otherwise the offset is measured from BaseFloorName.
						if (string.IsNullOrEmpty(this.BaseFloorName))
						{
							//基準階を求める
							this.GetReviceHeight(top, ref floorName, ref modZ1);
						}
						else
						{
							modZ1 = this.GetReviceHeightFromFloor(top, this.BaseFloorName);
							floorName = this.BaseFloorName;
						}
						string plus1;
						// A "+" is prefixed only to non-negative offsets, because negative numbers
						// already print their minus sign: 150 gives "+150", -200 gives "-200".
						if (modZ1 >= 0)
						{
							plus1 = "+";
						}
						else
						{
							plus1 = "";
						}

						message += "\n" + floorName + plus1 + modZ1;
					}
					else
					{
						// For a sloped pipe the range reads lowest to highest, bottom first and
						// top after the separator.
						if (top > bottom)
						{
							floorName = null;
							floorName2 = null;
							if (string.IsNullOrEmpty(this.BaseFloorName))
							{
								//基準階を求める
								this.GetReviceHeight(bottom, ref floorName, ref modZ1);
								this.GetReviceHeight(top, ref floorName2, ref modZ2);
							}
							else
							{
								modZ1 = this.GetReviceHeightFromFloor(bottom, this.BaseFloorName);
								modZ2 = this.GetReviceHeightFromFloor(top, this.BaseFloorName);
								floorName = this.BaseFloorName;
								floorName2 = this.BaseFloorName;
							}
							string plusz2;
							if (modZ2 >= 0)
							{
								plusz2 = "+";
							}
							else
							{
								plusz2 = "";
							}

							string plus;
							if (modZ1 >= 0)
							{
								plus = "+";
							}
							else
							{
								plus = "";
							}
							string add = "～";


							message += "\n" + floorName + plus + modZ1 + add + floorName2 + plusz2 + modZ2;
						}
					}
				}
				//S4834配管要素拡張情報表示
				if (Application.PartsOptionSettings.ExtendedInfoToolTip)
				{
					string s = this.GetDebugToolTipMessage();
					message += s;
				}

				GC.KeepAlive(this);
				return message;
			}
		}


		//--------------------------------------------------
		//【関数】集計に参加できるアイテムを返す
		//==================================================
		//S3557
		//--------------------------------------------------
		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}
		//--------------------------------------------------
		//【関数】集計用の情報を返す
		//--------------------------------------------------
		public override AggregateData[] GetAggregateData(AggregateArg arg,AggregateFile aggregateFile)
		{
			// When an aggregate file is given but lacks the "Steel.FlatType" group key, no data is
			// produced; a null file skips this check.
			if (aggregateFile != null)
			{
				if (!aggregateFile.ContainsGroupKey("Steel.FlatType"))
				{
					GC.KeepAlive(this);
					return null;
				}
			}

			// The result is always a single-element array.
			AggregateData[] myData = new AggregateData[1];
			AggregateDataPipeDuct newData = new AggregateDataPipeDuct();
			myData[0] = newData;

			const string FLEXIBLEPIPE_ENTITYTYPE = "Facility.FlexiblePipe.FlexiblePipe";
			// Pipes are measured by length, center-line or real per the argument. Ducts are
			// counted one per piece, with the length moved into Size with an "L" suffix. Other
			// entity types keep default group, item, size and value but still get the common
			// fields below.
			if(this.EntityType == FLEXIBLEPIPE_ENTITYTYPE)
			{
				newData.GroupKey = "FlexiblePipe";
				newData.Item = this.PartsName;
				PartsItem partsItem = this.GetPartsItem();
				if (partsItem != null)
				{
					SpotPartsTreeLanguage language = Application.SpotPartsTreeDefaultLanguage;
					// When FolderFullID starts with a "GUID" segment, the second segment selects
					// the language; otherwise the default language is used.
					string[] names = partsItem.FolderFullID.Split(new char[] { '\\' });
					//2022/11/14　存在しないGUIDが混入しているためエラー検出。
					if (names.Length > 1 && names[0] == "GUID")
					{
						language = PartsSheet.GetLanguage(names[1]);
					}
					SpotPartsTreeItem item = Application.get_SpotPartsTreeItemsSystem(language).FindRoute(partsItem.FolderFullID);
					if (item != null)
					{
						string groupname = "PartsSubSetOrder.GroupName";
						ValueList list = Application.get_ValueLists(language)[groupname];

						// The material name is looked up by the name of the item's grandparent
						// tree list and is set only when non-empty.
						string orderName = list.get_ValueOfName(item.Parent.ParentTreeList.Name);
						if (!string.IsNullOrEmpty(orderName))
						{
							newData.PipeMaterial = orderName;
						}


					}
				}
				newData.Size = this.FormatedSize;
				if (arg.IsLengthCenterPipe)
				{
					newData.Value = this.LengthCenterLines;
				}
				else
				{
					newData.Value = this.LengthRealLines;
				}
			}
			else
			{
				const string FLEXIBLEDUCT_ENTITYTYPE = "Facility.FlexiblePipe.FlexibleDuct";
				if (this.EntityType == FLEXIBLEDUCT_ENTITYTYPE)
				{
					newData.GroupKey = "FlexibleDuct";
					newData.Item = this.PartsName + " " + this.FormatedSize;
					if (arg.IsLengthCenterSpiral)
					{
						newData.Size = this.LengthCenterLines + "L";
					}
					else
					{
						newData.Size = this.LengthRealLines + "L";
					}
					newData.Value = 1;

				}
			}
			newData.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey,this.AggregateGroupKey);
			Layer layer = this.FindLayer(this.LayerID);
			string layerName = "";
			if(layer != null)
			{
				layerName = layer.Name;
			}
			newData.Layer = layerName;
			newData.Floor = BaseFloorAggregate;

			string purposeSystems;
			// Without a purpose, the display fields read "未設定", the key is empty and the order is
			// 0. Otherwise the key has the form Category|PurposeType.
			Purpose purpose = this.GetPurpose();
			if(purpose == null)
			{
				purposeSystems = "未設定";
			}
			else
			{
				purposeSystems = purpose.DisplayPurposeType;
			}
			newData.SystemPurpose = purposeSystems;

			string purposes;
			if (purpose == null)
			{
				purposes = "未設定";
			}
			else
			{
				purposes = purpose.Name;
			}
			newData.Purpose = purposes;

			string purposesKey;
			if (purpose == null)
			{
				purposesKey = "";
			}
			else
			{
				purposesKey = purpose.Category + "|" + purpose.PurposeType;
			}
			newData.PurposeKey = purposesKey;

			int order;
			if(purpose == null)
			{
				order = 0;
			}
			else
			{
				order = Application.PurposeList.GetOrderIndex(purpose.Category,purpose.PurposeType);
			}
			newData.PurposeOrder = order;
			newData.FullID = this.PartsID.FullID;
			newData.Insulation = GetAggregateInsulation();

		
			GC.KeepAlive(this);
			return myData; 
		}


        public override DbEntity Clone()
		{
			// The clone is built empty and filled by Copy, so Copy must cope with fields that were
			// never initialised.
			FlexiblePipe cloneItem = new FlexiblePipe();
			cloneItem.Copy(this);
			return cloneItem;
		}
		
        public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied first; the pipe-specific fields are copied only when the source
			// is a FlexiblePipe.
			base.Copy(sourceEntity);

			FlexiblePipe src = sourceEntity as FlexiblePipe;

			if (src != null)
			{
				// サイズ
				if (this.size == null)
				{
					this.size = new Size();
				}
				this.size.Copy(src.size);

				//折れ曲がり頂点
				if (src.vertexs != null)
				{
					// Vertices are rebuilt through the FlexibleVertex copy constructor, not by
					// sharing the source list.
					this.vertexs = new List<FlexibleVertex>();
					foreach (FlexibleVertex vertex in src.vertexs)
					{
						this.vertexs.Add(new FlexibleVertex(vertex));
					}
				}
				else
				{
					this.vertexs = null;
				}
				// 始点側生成部長さ
				this.straightLengthS = src.straightLengthS;

				// 終点側生成部長さ
				this.straightLengthE = src.straightLengthE;
				this.code = src.code;
				this.codePartsPathMode = src.codePartsPathMode;
				this.direction = src.direction;
				//隠蔽エリア
				if (src.hideAreas != null)
				{
					// An existing dictionary is cleared and refilled with cloned lists, so no
					// stale viewport keys from this entity survive.
					var hideAreaDic = this.hideAreas;
					if (hideAreaDic != null)
					{
						hideAreas.Clear();
					}
					else
					{
						hideAreas = new Dictionary<uint, HideAreaList>();
					}
					foreach (uint key in src.hideAreas.Keys)
					{
						this.hideAreas.Add(key, src.hideAreas[key].Clone());
					}
				}
				else
				{
					this.hideAreas = null;
				}

				this.markHide = src.markHide;

				//バルブ記号非表示ビューポートリスト
				if (src.markHideViewIDs != null)
				{
					this.markHideViewIDs = new List<uint>();
					foreach (uint key in src.markHideViewIDs)
					{
						this.markHideViewIDs.Add(key);
					}
				}
				else
				{
					this.markHideViewIDs = null;
				}

				//S4556 指摘単品記号配置距離が反映されない不具合
				if (src.singleMarkOffsets != null)
				{
					this.singleMarkOffsets = new Dictionary<uint, Point>();
					foreach (uint key in src.singleMarkOffsets.Keys)
					{
						Point point = src.singleMarkOffsets[key];
						this.singleMarkOffsets[key] = point;
					}
				}
				else
				{
					this.singleMarkOffsets = null;
				}

				//図面用途記号配置配置点
				if (src.purposeMarkPoints != null)
				{
					var dic = purposeMarkPoints;
					if (dic != null)
					{
						dic.Clear();
					}
					else
					{
						purposeMarkPoints = new Dictionary<uint, PointArray>();
					}
					foreach (uint key in src.purposeMarkPoints.Keys)
					{
						// Null point arrays in the source are dropped, so the copy can have fewer
						// keys than the source.
						if (src.purposeMarkPoints[key] != null)
						{
							this.purposeMarkPoints.Add(key, src.purposeMarkPoints[key].Clone());
						}
					}
				}
				else
				{
					this.purposeMarkPoints = null;
				}
			}
		}

        public override void Read(DictionaryReader reader)
		{
			base.Read(reader);


			// Every optional block begins with a boolean presence flag; when it reads false, the
			// field is set to null.
			bool ok = false;
			reader.ReadBoolean("Size", ref ok);
			if (ok)
			{
				// サイズ
				Size size = new Size();
				this.size = size;
				// The size fields are read under the "Size." prefix.
				size.Read(reader, "Size.");
			}
			else
			{
				this.size = null;
			}

			//隠蔽エリア
			ok = false;
			reader.ReadBoolean("HideAreas", ref ok);
			if (ok)
			{
				this.hideAreas = new Dictionary<uint, HideAreaList>();
				int count = 0;
				// Entries are keyed by position. With a count of 2, the keys are HideAreasKey.0
				// and HideAreasKey.1 and the lists are prefixed HideAreas.0. and HideAreas.1.
				reader.ReadInt32("HideAreasCount", ref count);
				for (int i = 0; i < count; ++i)
				{
					uint key = 0u;
					reader.ReadID("HideAreasKey." + i, ref key);
					HideAreaList list = new HideAreaList();
					list.Read(reader, "HideAreas." + i + ".");
					this.hideAreas.Add(key, list);
				}
			}
			else
			{
				this.hideAreas = null;
			}



			//折れ曲がり頂点
			ok = false;
			reader.ReadBoolean("Vertexs", ref ok);
			if (ok)
			{
				this.vertexs = new List<FlexibleVertex>();
				int count = 0;
				reader.ReadInt32("VertexsCount", ref count);
				for (int i = 0; i < count; ++i)
				{
					FlexibleVertex vetext = new FlexibleVertex();
					vetext.Read(reader, "Vertexs." + i + ".");
					this.vertexs.Add(vetext);
				}
			}
			else
			{
				this.vertexs = null;
			}

			// 始点側生成部長さ
			reader.ReadDouble("StraightLengthS", ref this.straightLengthS);

			// 終点側生成部長さ
			reader.ReadDouble("StraightLengthE", ref this.straightLengthE);

			reader.ReadBoolean("CodePartsPathMode", ref this.codePartsPathMode);

			reader.ReadString("Code", ref this.code);


			//指摘単品記号配置距離
			ok = false;
			reader.ReadBoolean("SingleMarkOffsets", ref ok);
			if (ok)
			{
				this.singleMarkOffsets = new Dictionary<uint, Point>();
				int count = 0;
				reader.ReadInt32("SingleMarkOffsetsCount", ref count);
				for (int i = 0; i < count; ++i)
				{
					uint key = 0u;
					reader.ReadID("SingleMarkOffsetsKey." + i, ref key);
					// The value starts as Point.Empty before the read.
					Point value = Point.Empty;
					reader.ReadPoint("SingleMarkOffsets." + i, ref value);
					this.singleMarkOffsets.Add(key, value);
				}
			}
			else
			{
				this.singleMarkOffsets = null;
			}

			reader.ReadDouble("Direction", ref this.direction);

			reader.ReadBoolean("MarkHide", ref this.markHide);

			//バルブ記号非表示ビューポートリスト
			ok = false;
			reader.ReadBoolean("MarkHideViewIDs", ref ok);
			if (ok)
			{
				this.markHideViewIDs = new List<uint>();
				int count = 0;
				reader.ReadInt32("MarkHideViewIDsCount", ref count);
				for (int i = 0; i < count; ++i)
				{
					uint uid = 0u;
					reader.ReadID("MarkHideViewIDs." + i, ref uid);
					this.markHideViewIDs.Add(uid);
				}
			}
			else
			{
				this.markHideViewIDs = null;
			}

            //図面用途記号配置配置点
            ok = false;
            reader.ReadBoolean("PurposeMarkPoints", ref ok);
            if (ok)
            {
                this.purposeMarkPoints = new Dictionary<uint, PointArray>();
                int count = 0;
                reader.ReadInt32("PurposeMarkPointsCount", ref count);
                for (int i = 0; i < count; ++i)
                {
                    uint key = 0u;
                    reader.ReadID("PurposeMarkPointsKey." + i, ref key);
                    PointArray pointArray = new PointArray();
                    int countC = 0;
                    //S4524 キーを指定するとハンドルエラーになる
                    reader.ReadInt32("PurposeMarkPoints." + i + ".Count", ref countC);
                    // One variable is reused for every point, and each read overwrites it before
                    // it is added.
                    Point point = default(Point);
                    for (int j = 0; j < countC; ++j)
                    {
                        reader.ReadPoint("PurposeMarkPoints." + i + "." + j, ref point);
                        pointArray.Add(point);
                    }
                    //S3961 エラー回避
                    this.purposeMarkPoints.Add(key, pointArray);
                }
            }
            else
            {
                this.purposeMarkPoints = null;
            }
        }
		#endregion
	}
}
