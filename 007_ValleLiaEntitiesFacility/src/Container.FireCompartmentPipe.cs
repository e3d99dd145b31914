/*
 * Edits the container's graph of route nodes: it splits a pipe at a fire compartment penetration,
 * syncs junction attributes, gathers a diffuser with its chamber, toggles spiral duct end shapes,
 * decides duct cross marks against intermediate supports, and merges chains of elbows or hoppers.
 * Each method looks up a ContainerNode by ID and its FacilityEntity, then walks neighbours through
 * main, route and port-side lookups. The methods that change nodes call Backup() before their
 * first change. The penetration and merge methods finish with CreateParts(0, null) so parts are
 * rebuilt from the node flags and sizes they set.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
	/// <summary> 函体クラス </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Walks out from the penetration point on up to two sides and gives every node within
		/// penetrationInfo.Length the parts subset for penetrationInfo.MaterialPath, dividing a
		/// route where the length ends inside it. Returns true only after nodes were changed and
		/// parts rebuilt. changePartsSubsetFailed is set true only when the node is a module route
		/// node.
		/// </summary>
		public bool FireCompartmentPenetrationForPipe(System.UInt32 routeID
												,Point 
												crossPoint,
												FireCompartmentPenetrationItem.PenetrationInfo 
												penetrationInfo, 
												ref bool 
												changePartsSubsetFailed)
		{
			string damperType = null;
			changePartsSubsetFailed = false;

			ContainerNode work = this.GetNode(routeID);

			if (work == null)
			{
				return false;
			}

			if (this.IsModuleRouteNode(work))
			{
				changePartsSubsetFailed = true;
				return false;
			}

			// Index 0 is the PortNo1 side and index 1 the opposite side; both start at the node
			// itself and at crossPoint, so a plain route needs no port adjustment.
			ContainerNode[] depart = new ContainerNode[2];
			depart[0] = work;
			depart[1] = work;

			double[] crossLength = new double[2];
			crossLength[0] = penetrationInfo.Length;
			crossLength[1] = penetrationInfo.Length;

			Point[] crossPoints = new Point[2];
			crossPoints[0] = crossPoint;
			crossPoints[1] = crossPoint;

			List<ContainerNode>[] cnList = { null, null };

			FacilityEntity fe = this.FindFacilityEntity(work);
			if (fe == null)
			{
				return false;
			}
			if (fe.IsRoute() == false)
			{
				ChainedItem tempCI = fe.get_ChainedItem(ChainedItem.PortNo1);
				if (tempCI == null)
				{
					System.GC.KeepAlive(this);
					return false;
				}

				ContainerNode dpNode = work.GetRouteNodeOfPortNoSide((short)ChainedItem.PortNo1);
				if (dpNode != null)
				{
					depart[0] = dpNode;

					cnList[0] = dpNode.GetFireCompartmentNodes(Database);

					if (cnList[0] != null)
					{
						// The list is reversed when needed so that it starts at the fitting's own
						// node and is walked outward from it.
						if (cnList[0][0].ID != fe.ID)
						{
							cnList[0].Reverse();
						}

						Point rcpo = tempCI.Project(crossPoint);
						double rcld = crossLength[0];

						// The remaining length is now measured from the port point rather than
						// from the penetration point: with a length of 200 and the port 50 from
						// crossPoint projected onto the port axis, 150 remains, starting at
						// tempCI.Point.
						crossLength[0] = rcld - ((tempCI.Point).Distance(rcpo));
						crossPoints[0] = tempCI.Point;
					}
				}

				// The second side is the port whose vector is opposite to PortNo1, i.e. the port
				// straight through the fitting.
				Point vector = -tempCI.Vector;
				tempCI = fe.get_ChainedItem((short)fe.ChainedItems.FindVector(vector));
				if (tempCI != null)
				{
					ContainerNode raNode = work.GetRouteNodeOfPortNoSide((short)tempCI.No);
					if (raNode != null)
					{
						depart[1] = raNode;

						cnList[1] = raNode.GetFireCompartmentNodes(Database);

						if (cnList[1] != null)
						{
							if (cnList[1][0].ID != fe.ID)
							{
								cnList[1].Reverse();
							}

							Point rcpo = tempCI.Project(crossPoint);
							double rcld = crossLength[1];

							crossLength[1] = rcld - ((tempCI.Point).Distance(rcpo));
							crossPoints[1] = tempCI.Point;
						}
					}
				}
			}
			else
			{
				// For a route both sides come from the same node; reversing the first list makes
				// the two sides run in opposite directions.
				cnList[0] = work.GetFireCompartmentNodes(Database);
				if (cnList[0] != null)
				{
					cnList[0].Reverse();
				}
				cnList[1] = work.GetFireCompartmentNodes(Database);
			}

			// Nothing is changed unless the first side holds at least three nodes.
			if (cnList[0] == null || cnList[0].Count < 3)
			{
				System.GC.KeepAlive(this);
				return false;
			}
			const double widthDmf = 0.0;

			ContainerNode cutter = null;
			Point cutrosspoint = new Point();
			double shareLength = 0.0;
			double shareLengthEx = 0.0;

			bool[] result = { true, true };
			if (this.InvestigationFireCompartment(cnList[0], crossPoints[0], crossLength[0], widthDmf, penetrationInfo.MaterialPath, ref cutter, ref cutrosspoint, ref shareLength, ref result[0], "") == false)
			{
				return false;
			}
			// The second investigation starts from the first side's flag and is the only one given
			// the damper type. If both flags stay true, the method returns false before any
			// backup.
			result[1] = result[0];
			damperType = penetrationInfo.Damper;

			if (cnList[1] != null)
			{
				if (this.InvestigationFireCompartment(cnList[1], crossPoints[1], crossLength[1], widthDmf, penetrationInfo.MaterialPath, ref cutter, ref cutrosspoint, ref shareLengthEx, ref result[1], damperType) == false)
				{
					return false;
				}
			}
			if (result[0] && result[1])
			{
				return false;
			}

			// Backup runs before the first node change.
			Backup();

			System.UInt32 psbID = this.GetPartsSubSetID(fe, penetrationInfo.MaterialPath);
			if (psbID == 0)
			{
				return false;
			}

			List<ContainerNode> cutList = new List<ContainerNode>();

			for (int i = 0; i < 2; i++)
			{
				if (cnList[i] != null && cnList[i].Count > 2)
				{
					List<ContainerNode> routeNodes = cnList[i];

					double crossLengthEx = crossLength[i];
					// fromState stays -1 until the walk reaches the route node holding the current
					// cross point; every node before that is skipped. Because of j - 1 >= 0, the
					// first node in the list can never start the walk.
					int fromState = -1;
					Point temporaryCrossPoint = crossPoints[i];

					for (int j = 0; j < routeNodes.Count; ++j)
					{
            if (routeNodes[j].IsRoute() && j - 1 >= 0)
            {
              if (fromState < 0)
              {
                var line = routeNodes[j].Movement;
                if (line.IsOnLine(temporaryCrossPoint, false) == true)
                {
                  fromState = 0;
                }
                else
                {
                  ContainerNode fromNode = routeNodes[j];
                  ContainerNode toNode = routeNodes[j - 1];

                  Point routePoint = fromNode.GetRoutePointOfNodeSide(toNode);
                  if (routePoint.IsNear(temporaryCrossPoint))
                  {
                    fromState = 0;
                  }
                }
              }
            }

            if (fromState < 0)
						{
							continue;
						}

						// A fitting reached after the start gets the parts subset directly and
						// uses up none of the remaining length.
						if (!routeNodes[j].IsRoute())
						{
							routeNodes[j].PartsSubSetID = psbID;
							routeNodes[j].FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
							continue;
						}

						// The segment end is the next node's main-node origin projected onto this
						// route's line, and cld is the distance from the current cross point to
						// that end.
						ContainerNode cnOnLIne = routeNodes[j + 1].GetMainNode();

						Point pointOnLineInterSection = cnOnLIne.Movement.OrignPoint;

						var ln = routeNodes[j].Movement;
						Point cpos = ln.GetOnLinePoint(pointOnLineInterSection);
						double cld = cpos.Distance(temporaryCrossPoint);

						// 接続エンティティの取付位置がO、S部材表面上の場合の誤差を抑制する
						if (ValleLia.Math.Calc.IsNearValue(cld, crossLengthEx))
						{
							cutList.Add(routeNodes[j]);
							break;
						}

						// The length runs out inside this segment, e.g. 150 left on a 400-long
						// segment, so the node is divided at 150 along the direction toward the
						// segment end. The piece between the new node and the previous node is
						// cut.
						if (cld > crossLengthEx)
						{
							/// 規定位置が線内のとき

							Point vec = cpos - temporaryCrossPoint;
							Point rtpos = temporaryCrossPoint + vec.UnitVector() * crossLengthEx;

							///　貫通位置で分割
							ContainerNode newNode = this.DivideNode(routeNodes[j], rtpos);
							ContainerNode rtn = GetBetweenRouteNode(newNode, routeNodes[j - 1]);

							if (rtn == null)
							{
								break;
							}

							cutList.Add(rtn);

							/// 防火区画計算のため、防火ダンパー側の始点ノードを再値設定する
							if (fe.IsRoute())
							{
								cnList[1] = rtn.GetFireCompartmentNodes(Database);
							}
							break;
						}

						// The whole segment is consumed, e.g. 150 - 100 leaves 50, and the next
						// segment is measured from this segment's end.
						cutList.Add(routeNodes[j]);
						crossLengthEx -= cld;
						temporaryCrossPoint = cpos;
					}
				}
			}

			const string partsname = "鋼管系";
			// The constant category is used when FindPartsSubSet finds nothing; otherwise
			// GetSizeCategory may replace it.
			string category = partsname;
			PartsSubSet pss = this.FindPartsSubSet(psbID);
			if (pss != null)
			{
				pss.GetSizeCategory(ref category);
			}

			if (cutList.Count > 0)
			{
				for (int k = 0; k < cutList.Count; ++k)
				{
					cutList[k].PartsSubSetID = psbID;

					cutList[k].FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
					FacilityEntity fcEntity = FindFacilityEntity(cutList[k]);
					if (fcEntity != null)
					{
						// The entity's size is copied, converted to the new category through the
						// document's parts-subset size table, and stored as the node's work size.
						Size size = new Size();

						size.Copy(fcEntity.Size);
						var table = Size.GetSizeTableByPartsSubSetChange(DocumentSettings);
						size = size.ExchangeSizeCategory(table, category);

						size.Category = category;
						cutList[k].SetWorkSize(size);
					}
					// A parent-side main node with exactly one connection and ID 0 takes the same
					// parts subset; any other is flagged RemakeUnconditional instead. The branch
					// side below follows the same rule.
					ContainerNode mymain = cutList[k].GetMainNodeOfParentSide();
					if ((mymain.ParentNodeCount + mymain.BranchNodeCount) == 1 && (cutList[k].GetMainNodeOfParentSide().ID == 0))
					{
						cutList[k].GetMainNodeOfParentSide().PartsSubSetID = psbID;
						cutList[k].GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
					}
					else
					{
						cutList[k].GetMainNodeOfParentSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
					ContainerNode mychild = cutList[k].GetMainNodeOfBranchSide();
					if ((mychild.ParentNodeCount + mychild.BranchNodeCount) == 1 && (cutList[k].GetMainNodeOfBranchSide().ID == 0))
					{
						cutList[k].GetMainNodeOfBranchSide().PartsSubSetID = psbID;
						cutList[k].GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.RemakeAttribute;
					}
					else
					{
						cutList[k].GetMainNodeOfBranchSide().FlagOr = ContainerNode.WorkFlag.RemakeUnconditional;
					}
				}
			}

			// Parts are rebuilt from the subset IDs, flags and work sizes set above.
			this.CreateParts(0, null);
			return true;
		}

		//----- ジャンクションの用途と部材小組IDを接続ルートに合わせる
		public void PurposeAndPartsSubSetIdChengeForJunction()
		{
			ContainerNodeCollection allNodes = this.GetAllNodes();
			if ((allNodes != null) && (allNodes.Count > 0))
			{
				foreach (ContainerNode node in allNodes)
				{
					if (!node.Movement.IsJunction())
					{
						continue;
					}

					// Each flag stays true only if every non-null route node differs from the
					// junction in that attribute. Example: routes with purposes A and B on a
					// junction with purpose C leave purposeDiffers true, but a route with purpose
					// C clears it.
					bool purposeDiffers = true;
					bool partsSubSetDiffers = true;
					for (int i = 0; i < node.NodeCount; i++)
					{
						ContainerNode routeNode = node.GetRouteNode(i);
						if (routeNode != null)
						{
							purposeDiffers = purposeDiffers && (routeNode.PurposeID != node.PurposeID);
							partsSubSetDiffers = partsSubSetDiffers && (routeNode.PartsSubSetID != node.PartsSubSetID);
						}
					}

					if (purposeDiffers || partsSubSetDiffers)
					{
						// The junction copies the purpose and parts subset from the
						// lowest-numbered port, 0 to 19, that has a route node.
						for (int portNo = 0; portNo < 20; portNo++)
						{
							ContainerNode portNode = node.GetRouteNodeOfPortNoSide((short)portNo);
							if (portNode != null)
							{
								// Backup is called again for each junction that is updated.
								this.Backup();
								node.PurposeID = portNode.PurposeID;
								node.PartsSubSetID = portNode.PartsSubSetID;
								FacilityEntity entity = FindFacilityEntity(node);
								if (entity != null)
								{
									entity.PurposeID = node.PurposeID;
								}
								break;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		//----- デュフーザーとチェンバーのコネクトに使用
		public DbEntities DiffuserAndBoxConnect(FacilityEntity fentity0, FacilityEntity fentity1)
		{
			// An empty collection is returned unless the pair is exactly one Chamber and one
			// Diffuser, compared by exact runtime type, or when a node lookup fails.
			DbEntities rtEntity = new DbEntities();

			FacilityEntity boxEntity = null;
			FacilityEntity diffEntity = null;

			if ((fentity0.GetType() == typeof(Chamber)) && (fentity1.GetType() == typeof(Diffuser)))
			{
				diffEntity = fentity1;
				boxEntity = fentity0;
			}
			else
			if ((fentity1.GetType() == typeof(Chamber)) && (fentity0.GetType() == typeof(Diffuser)))
			{
				diffEntity = fentity0;
				boxEntity = fentity1;
			}
			else
			{
				System.GC.KeepAlive(this);
				return rtEntity;
			}

			ContainerNode cn = this.GetNode(diffEntity.ID);
			if (cn == null)
			{
				System.GC.KeepAlive(this);
				return rtEntity;
			}

			ContainerNode dcs = cn.GetRouteNodeOfPortNoSide(ChainedItem.PortNo1);
			if (dcs == null)
			{
				System.GC.KeepAlive(this);
				return rtEntity;
			}
			// The collection holds the route entity on the diffuser's PortNo1 side and its single
			// IDs, then the diffuser, then the chamber. The route parts are added only if the
			// route entity is found.
			DbEntity dEntity = this.FindEntity(dcs.ID);
			if (dEntity != null)
			{
				rtEntity.Add(dEntity);
				for (int i = 0; i < dcs.SingleIDCount; i++)
				{
					DbEntity dtmp = this.FindEntity(dcs.get_SingleID(i));
					if (dtmp != null)
					{
						rtEntity.Add(dtmp);
					}
				}
			}
			rtEntity.Add(diffEntity);
			rtEntity.Add(boxEntity);
			System.GC.KeepAlive(this);
			return rtEntity;
		}
		//----- フープの端管属性をカットレングスノードに適用するかを調べて、必要に応じて属性変更する。
		//----- 変更を行った場合は、エンティティは変更されていない。
		public void SpiralDuctT16ChangeToCutLengthNode(UInt32 routeID)
		{
			ContainerNode cn = this.GetNode(routeID);
			if (cn == null)
			{
				System.GC.KeepAlive(this);
				return;
			}

			bool backupFlag = false;

			ContainerNode parentNode = cn.GetMainNodeOfParentSide();
			// The loop runs twice: first on the parent-side main node, then on the branch-side
			// main node set at the end of the pass.
			UInt32 count = 2;
			do
			{
				if ((parentNode != null) && parentNode.IsAvailableCutLengthNode())
				{

					// For spiral duct cut-length parts the shape follows the attribute check:
					// "S(S)" becomes "S" when attributes differ, and "S" becomes "S(S)" when they
					// are the same.
					if (IsSpiralDuctCutLengthParts(Database, parentNode) == true)
					{
						if (IsCutLengthNodeSameAttribute(Database, parentNode) == false)
						{
							const string shapeName_SS = "S(S)";
							if (parentNode.ShapeType == shapeName_SS)
							{
								// backupFlag limits Backup to a single call even when both sides
								// change.
								if (backupFlag == false)
								{
									this.Backup();
								}
								backupFlag = true;
								const string ShapeName_S = "S";
								parentNode.Movement.Set(ShapeName_S);
							}
						}
						else
						{
							const string ShapeName_S = "S";
							if (parentNode.ShapeType == ShapeName_S)
							{
								if (backupFlag == false)
								{
									this.Backup();
								}
								backupFlag = true;
								const string shapeName_SS = "S(S)";
								parentNode.Movement.Set(shapeName_SS);
							}
						}
					}
				}

				parentNode = cn.GetMainNodeOfBranchSide();
			} while (--count > 0);
			GC.KeepAlive(this);
		}

		//----- ダクト端部の矩形が中間支持金物の矩形内にあるかを調べ、十字表示の判定を返す
		public void DuctCheckApertureDisplayOfCrossMark(FacilityEntity routeEntity, ref bool isCrossMarkS, ref bool isCrossMarkE)
		{
			// Both marks default to false and stay false on every early return.
			isCrossMarkS = false;
			isCrossMarkE = false;

			const string file = "StaticSettings.Facility.CheckApertureDisplayOfCrossMark";

			//該当ルーチンがOFFなら十字の表示はそのままに
			if (this.DrawingSettings.GetBoolean(file, true) == false)
			{
				System.GC.KeepAlive(this);
				return;
			}
			if (routeEntity == null)
			{
				System.GC.KeepAlive(this);
				return;
			}

			//シェイプがダクトで無かったら、処理を抜ける
			if (!routeEntity.IsDuct())
			{
				System.GC.KeepAlive(this);
				return;
			}

			//ダクト要素を検索する
			ContainerNode cn = GetNode(routeEntity.ID);
			if (cn == null)
			{
				System.GC.KeepAlive(this);
				return;
			}

			bool isRoute = cn.IsRoute();
			bool isWedge = cn.IsWedgeNode();

			if (!isRoute && !isWedge)
			{
				System.GC.KeepAlive(this);
				return;
			}


			//チェインドアイテム取得　　⇒　　あとでダクト矩形って幅・高さ＋余裕の入ったRECTの作成に使用
			ChainedItem ci = routeEntity.GetChainedItem(ChainedItem.PortNo1);
			// For a wedge that is a bump hopper, its bump chained item replaces PortNo1 as the
			// duct section to test.
			if (isWedge)
			{
				if (routeEntity.IsBumpHopper() || routeEntity.IsCubeCylinderBumpHopper())
				{
					DuctJoint dj = routeEntity as DuctJoint;
					if (dj != null)
					{
						ci = dj.GetBumpChainItem();
					}
				}
			}
			if (ci == null)
			{
				System.GC.KeepAlive(this);
				return;
			}


			Size sz = ci.Size;
			if (sz == null)
			{
				System.GC.KeepAlive(this);
				return;
			}

			//形状が矩形ダクトなら TRUE  / 円ダクトなら FALSE
			bool isRectDuctType = sz.IsRectDuctType();

			//探査する矩形の領域・円の領域を初期化しておく
			Rectangle rectCheck = new Rectangle();
			Circle circCheck = new Circle();
			if (isRectDuctType == true)
			{
				/// 矩形ダクトの場合
				rectCheck = ci.GetRectangle();
				const string file2 = "StaticSettings.Facility.CheckApertureExtraLengthOfSuare";
				double exLength = this.DrawingSettings.GetDouble(file2, 30.0);
				// The duct rectangle grows by the extra length on each side: with the default 30,
				// width and height each grow by 60. A round duct's radius grows by 30.
				double overBothSide = exLength * 2.0;
				rectCheck.Width = rectCheck.Width + overBothSide;
				rectCheck.Height = rectCheck.Height + overBothSide;
			}
			else
			{
				/// 円ダクトの場合
				circCheck = ci.GetCircle(false);
				const string file2 = "StaticSettings.Facility.CheckApertureExtraLengthOfCircle";
				circCheck.Radius = this.DrawingSettings.GetDouble(file2, 30.0) + circCheck.Radius;
			}


			//始点側終点側それぞれ確認するため、調査対象の要素リストを作成。
			List<ContainerNode> cnList = new List<ContainerNode>();

			// A wedge checks only itself, so only isCrossMarkS is set. A route checks its parent
			// side (index 0, start) and its branch side (index 1, end).
			if (isWedge)
			{
				cnList.Add(cn);
			}
			else
			{
				cnList.Add(cn.GetMainNodeOfParentSide());
				cnList.Add(cn.GetMainNodeOfBranchSide());
			}

			for (int i = 0; i < cnList.Count; ++i)
			{
				ContainerNode ctn = cnList[i];
				if (isRoute)
				{
					// For a route, only unassigned wedge neighbours are tested.
					if (ctn == null || !ctn.IsWedgeNode()) continue;
					if (FindFacilityEntity(ctn) != null)
					{
						// 属性が割り当てられているウェッジは対象外とする
						continue;
					}
				}

				// The support rectangle takes the wedge parent route's PortNo1 section, is centred
				// midway between its two port points, and is turned so its normal follows the duct
				// direction.
				FacilityEntity fEntity = FindFacilityEntity(ctn.GetWedgeParentRouteNode());
				if (fEntity == null)
				{
					continue;
				}

				ChainedItem tmpCi = fEntity.GetChainedItem(ChainedItem.PortNo1);
				ChainedItem tmpCi2 = fEntity.GetChainedItem(ChainedItem.PortNo2);
				if ((tmpCi == null) || (tmpCi2 == null))
				{
					continue;
				}

				//探査する矩形の設定
				Rectangle rectCheckWork = tmpCi.GetRectangle();
				Line rLine = new Line(tmpCi.Point, tmpCi2.Point);
				Point rVec = rLine.Middle;
				rectCheckWork.Center = rVec;

				rectCheckWork.Vector = rectCheckWork.Normal;
				rectCheckWork.Normal = ci.Vector;
				Point vec = tmpCi.YVector;


				// The span between the support's ports becomes the width; when the support's Y
				// vector is not parallel to the duct, the original width moves to the height. Any
				// other orientation skips this side.
				if (vec.IsParallel(ci.Vector))
				{
					// 中間支持鋼材の×が支持鋼材の長辺に表示されるため調査矩形を調整する
					rectCheckWork.Width = rLine.Length();
				}
				else if (tmpCi.Normal.IsParallel(ci.Vector))
				{
					// 中間支持鋼材の×が支持鋼材の短辺に表示されるため調査矩形を調整する
					rectCheckWork.Height = rectCheckWork.Width;
					rectCheckWork.Width = rLine.Length();
				}
				else
				{
					continue;
				}

				// ダクトが円の場合、矩形を設定する
				if (isRectDuctType == false)
				{
					// 円ダクト
					rectCheck = rectCheckWork;
					rectCheck.Center = circCheck.Center;
					double dia = circCheck.Radius * 2.0;
					rectCheck.Width = dia;
					rectCheck.Height = dia;
				}

				bool after = false;
				//矩形・領域内に中間金物側の矩形が入っていないかを確認
				for (int j = 0; j < 4; j++)
				{
					//判定対象の座標を、矩形にて算出
					Point checkPoint = rectCheck.get_Edge(j);
					if (rectCheckWork.Contains3D(checkPoint) == Rectangle.ContainsRes.Enclosed)
					{
						//確認用矩形内に判定対象の点があったなら・・・
						after = true;
					}
				}

				if (i == 0)
				{
					isCrossMarkS = after;
				}
				else
				{
					isCrossMarkE = after;
				}
			}
			GC.KeepAlive(this);
		}

		public bool ElbowsToElbow(DbEntities entities, System.UInt32 trackerID)
		{
			System.UInt32 tid = trackerID;
			// GetNearDuctJoint returns the chain around the selection and may change tid. At least
			// five nodes are needed, because the first and last are dropped before merging.
			List<ContainerNode> cnList = this.GetNearDuctJoint(entities, false, ref tid);
			if ((cnList != null) && (cnList.Count >= 5))
			{
				double angle = 0.0;
				DuctJoint dj = null;

				foreach (ContainerNode work in cnList)
				{
					if (entities.Contains(work.ID))
					{
						DuctJoint djTemp = entities[work.ID] as DuctJoint;
						if (djTemp != null)
						{
							/// エルボの統合ができないとき
							if (!djTemp.CanDividAndJoinElbow(false))
							{
								Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
								System.GC.KeepAlive(this);
								return false;
							}

							if (dj != null)
							{
								if (!dj.IsJoinElbow(djTemp))
								{
									Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
									System.GC.KeepAlive(this);
									return false;
								}
							}
							else
							{
								dj = djTemp;
							}
							// Angles of the selected elbows are summed; a sum above 135 that is
							// not near 135 is rejected, e.g. 90 + 60 = 150 fails while 45 + 45
							// passes.
							angle += djTemp.ElbowAngle;
						}
					}
				}

				if ((!Angle.IsNear(angle, 135.0)) && (angle > 135.0))
				{
					Application.Message.Stock.Error("角度の合計が135度より大きいため、統合できません。");
					System.GC.KeepAlive(this);
					return false;
				}

				Backup();

				// IDs are swapped so that the tracker ID sits at index 1. After dropping the ends
				// and reversing, that node becomes the last element. Only interior nodes are
				// searched, so if tid is not found, no swap is made.
				if (cnList[1].ID != tid)
				{
					for (int i = 2; i < cnList.Count - 1; i++)
					{
						if (cnList[i].ID == tid)
						{
							cnList[i].ID = cnList[1].ID;
							cnList[1].ID = tid;
							break;
						}
					}
				}
				cnList.RemoveAt(0);
				cnList.RemoveAt(cnList.Count - 1);
				cnList.Reverse();

				// The last element, which carries the tracker ID, is passed with the others to
				// RemoveNodes, then re-origined and trimmed.
				ContainerNode last = cnList[cnList.Count - 1];

				this.RemoveNodes(cnList);
				this.SetOrignPoint(last);
				TrimNode(last);

				DuctJoint fEntity = FindEntity(last.ID) as DuctJoint;
				if (fEntity != null)
				{
					fEntity.ClearFabricate();
				}

				this.CreateParts(0, null);
				return true;
			}

			Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
			System.GC.KeepAlive(this);
			return false;
		}

		public bool HoppersToHopper(DbEntities entities, System.UInt32 trackerID)
		{
			System.UInt32 tid = trackerID;
			List<ContainerNode> cnList = this.GetNearDuctJoint(entities, false, ref tid);
			if ((cnList != null) && (cnList.Count >= 5))
			{
				foreach (ContainerNode work in cnList)
				{
					if (entities.Contains(work.ID))
					{
						DuctJoint djTemp = entities[work.ID] as DuctJoint;
						if ((djTemp != null) && !djTemp.CanDividAndJoinHopper())
						{
							Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
							System.GC.KeepAlive(this);
							return false;
						}
					}
				}

				// The outer sections are the port of the second node facing the first and the port
				// of the second-to-last node facing the last.
				short portNo1 = (short)cnList[1].GetPortNo(cnList[0]);
				ChainedItem cItm1 = GetChainedItem(cnList[1].ID, portNo1);
				int lastIndex = cnList.Count - 1;
				int secondLastIndex = cnList.Count - 2;
				short portNo2 = (short)cnList[secondLastIndex].GetPortNo(cnList[lastIndex]);
				ChainedItem cItm2 = GetChainedItem(cnList[cnList.Count - 2].ID, portNo2);
				if ((cItm1 == null) || (cItm2 == null))
				{
					Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
					GC.KeepAlive(this);
					return false;
				}
				Point projectPoint = cItm1.Project(cItm2.Point);
				// The merged length is the axial distance between the two outer port points, i.e.
				// cItm2's point projected onto cItm1's axis and measured to cItm1's point.
				double dimension = projectPoint.Distance(cItm1.Point);
				this.Backup();

				// As in ElbowsToElbow, the tracker ID is moved to index 1 so that it ends up on
				// the surviving last node.
				if (cnList[1].ID != tid)
				{
					for (int i = 2; i < cnList.Count - 1; i++)
					{
						if (cnList[i].ID == tid)
						{
							cnList[i].ID = cnList[1].ID;
							cnList[1].ID = tid;
							break;
						}
					}
				}
				cnList.RemoveAt(0);
				cnList.RemoveAt(cnList.Count - 1);
				cnList.Reverse();

				ContainerNode cn = cnList[cnList.Count - 1];

				RemoveNodes(cnList);

				DuctJoint dj = this.FindEntity(cn.ID) as DuctJoint;
				if (dj != null)
				{
					dj.SetParameter("Length", dimension.ToString());
					ChainedItem tempCItm = dj.GetChainedItem(ChainedItem.PortNo1);
					if (tempCItm != null)
					{
						// The surviving joint's PortNo1 point is snapped onto the node origin,
						// then the node is moved onto the axis of whichever outer port points the
						// same way: cItm1 if the vectors match, otherwise cItm2.
						Point crossPoint = cn.Movement.OrignPoint;
						Point onLinePoint = tempCItm.Project(crossPoint);
						tempCItm.Point = onLinePoint;
						if (tempCItm.Vector.IsSameDirection(cItm1.Vector))
						{
							Point projectPoint1 = cItm1.Project(tempCItm.Point);
							Point moveVector1 = cItm1.Point - projectPoint1;
							this.MoveNode(cn, moveVector1);
						}
						else
						{
							Point projectPoint2 = cItm2.Project(tempCItm.Point);
							Point moveVector2 = cItm2.Point - projectPoint2;
							this.MoveNode(cn, moveVector2);
						}
					}
					TrimNode(cn);
					dj.ClearFabricate();
				}
				CreateParts(0, null);
				return true;
			}
			//統合できないな
			Application.Message.Stock.Error("統合できない形状の要素が選択されました。");
			GC.KeepAlive(this);
			return false;
		}
	}
}
