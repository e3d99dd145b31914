/*
 * Part of the Container entity. It joins two chained containers in an L layout through an
 * expanding elbow or a hopper, and it holds the entity's move, fire-compartment, copy and
 * persistence members. The elbow helpers take two RutCntParameter records and compare in-plane
 * width, then height, to pick the side whose size changes. They then insert nodes, build a route
 * with ConnectContainerToNode, shift and trim it, and use the created joint's port to reposition
 * the original edge node. Read and Write share one scheme: each node from GetAllNodes gets an
 * index, the root's index is stored as RootID, and links between nodes resolve through that index
 * map.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// コンテナクラス
	/// 
	/// 配管経路
	/// 
	/// </summary>
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		#region Private Methods


		/// <summary>
		/// Picks width and height of chained item 1 as seen from the plane. If the absolute
		/// Valvavan of plane.Normal with the item's Normal is at least that with its YVector,
		/// Value1 is the width and Value2 the height. Otherwise the two are exchanged and true is
		/// returned. A tie keeps the unswapped order. Callers keep the returned flag to decide
		/// later whether a copied size must be swapped.
		/// </summary>
		private bool RutCnt_GetWidthHeightByConsiderSwap(Plane plane, RutCntParameter prm, ref double width, ref double height)
		{
			var swap = false;
			{
				Point htWork = (Point)prm.fEntity.get_ChainedItem(1).YVector;
				Point vecWork;
				vecWork = (Point)prm.fEntity.get_ChainedItem(1).Normal;
				if (System.Math.Abs(Point.Valvavan(plane.Normal, vecWork)) >= System.Math.Abs(Point.Valvavan(plane.Normal, htWork)))
				{
					width = prm.fEntity.get_ChainedItem(1).Size.Value1;
					height = prm.fEntity.get_ChainedItem(1).Size.Value2;
				}
				else
				{
					width = prm.fEntity.get_ChainedItem(1).Size.Value2;
					height = prm.fEntity.get_ChainedItem(1).Size.Value1;
					swap = true;
				}
			}
			GC.KeepAlive(this);
			return swap;
		}

		/// <summary>
		/// Joins two containers in an L on the plane through an expanding elbow. Returns null when
		/// the sizes already match or when the connected node is a route; otherwise it returns the
		/// new route node.
		/// </summary>
		private ContainerNode RutCnt_ConnectLPlaneWithElbowHopper(Plane plane,
		RutCntParameter prm1, RutCntParameter prm2, Point[] points)
		{
			ContainerNode edge2;
			double width1 = 0;
			double width2 = 0;
			double height1 = 0;
			double height2 = 0;
			var swap1 = RutCnt_GetWidthHeightByConsiderSwap(plane, prm1, ref width1, ref height1);
			var swap2 = RutCnt_GetWidthHeightByConsiderSwap(plane, prm2, ref width2, ref height2);
			RutCntParameter pOther;
			RutCntParameter pMine;
			Point Pmove;
			Point Pstay;
			bool bSwap;
			Point Cmove;
			Point Cstay;
			// The side with the smaller width becomes pMine, whose size changes, and the other
			// becomes pOther, whose size is copied. Equal widths fall back to height, and full
			// equality makes prm2 pMine. Example: width1 300 and width2 500 make prm1 pMine, with
			// Pmove points[2] and Pstay points[3].
			if (width1 < width2)
			{ // 対面 
				pOther = prm2;
				pMine = prm1;
				{
					Pmove = points[2];
					Pstay = points[3];
					bSwap = swap1;
				}
			}
			else
				if (width1 > width2)
				{ // 対面 
					pOther = prm1;
					pMine = prm2;
					{
						Pstay = points[2];
						Pmove = points[3];
						bSwap = swap2;
					}
				}
				else
					if (height1 < height2)
					{ // 対面 
						pOther = prm2;
						pMine = prm1;
						{
							Pmove = points[2];
							Pstay = points[3];
							bSwap = swap1;
						}
					}
					else
					{ // 対面 
						pOther = prm1;
						pMine = prm2;
						{
							Pstay = points[2];
							Pmove = points[3];
							bSwap = swap2;
						}
					}

				// When exactly one side was swapped by RutCnt_GetWidthHeightByConsiderSwap, width
				// and height of the cloned size are exchanged, so both sides are compared in the
				// same orientation.
				var size = (Size)pOther.fEntity.get_ChainedItem(1).Size.Clone() ;
				if ( ( swap1 && !swap2 ) || ( !swap1 && swap2 ) )
					size.SwapWHSize() ;
						
				// Sizes that are equal under the document's size table need no elbow, so no node
				// is created.
				if ( pMine.fEntity.get_ChainedItem(1).Size.IsEquals( size, Size.GetSizeTable(DocumentSettings)) ) 
				{
					GC.KeepAlive(this) ;
					return null ;
				}
				
				// ﾁｪｲﾝｶﾞｰｺﾝﾃﾅのｻｲｽﾞが違う時
				ContainerNode oldNode = pMine.edgeNode; 
				ContainerNode edge1 = oldNode ;

				// 拡張エルボ
				Point dPoint;
				Point vecWork,work ;
				// The new edge node sits DefaultHopperLength beyond Pmove along edge1's movement
				// vector. Example: with vector (1,0,0) and Pmove (x,y,z), it lands at (x+length,
				// y, z).
				vecWork = edge1.Movement.Vector ;
				dPoint = ( vecWork * DuctJoint.DefaultHopperLength ) ;
				work = Pmove + dPoint ;
				pMine.edgeNode = CreateNode( edge1, work ) ;

				var settings = new SettingsProvider() ;
				string key = "Length" ;
				settings.set_Double(key, DuctJoint.DefaultHopperLength) ;
				// Stores the hopper length under "Length" as edge1's work duct parameter.
				edge1.WorkDuctParameter = settings ;
				
				// edge2 is route node 0 of the new edge node and takes the copied size. sameSize
				// is true when edge1's parent-side route node is edge2 itself.
				edge2 = pMine.edgeNode.GetRouteNode( 0 ) ;
				edge2.SetWorkSize(size) ;
				var sameSize = (Object.ReferenceEquals(edge1.GetRouteNodeOfParentSide(), edge2)) ;
				
				ContainerNode newRoute = ConnectContainerToNode(pOther.edgeNode, Pmove, pMine.edgeNode, Pmove);
				if (newRoute.IsRoute())
					newRoute = null;
				else
				{
					Cmove=(Point)newRoute.GetVectorOfRouteNodeSide(pOther.routeNode);
					Cstay=(Point)newRoute.GetVectorOfRouteNodeSide(edge2);

					// When the two side vectors are not vertical, Cmove is replaced by edge2's
					// Normal (if pMine was swapped) or YVector, or by its reverse, whichever gives
					// a positive Valvavan with the original Cmove.
					if (!Cmove.IsVertical(Cstay))
					{
						Point workPoint;
						Point workPoint1;
						if (bSwap)
							workPoint=(Point)edge2.Movement.Normal;
						else
							workPoint=(Point)edge2.Movement.YVector;
						workPoint1 = workPoint;
						workPoint1.Reverse();
						Cmove = (ValleLia.Math.Point.Valvavan(Cmove, workPoint)>0)?workPoint:workPoint1;
					}
					Point cws ;
					// Shifts edge2 by half the width difference, then by Pstay minus Pmove.
					// Example: widths 300 and 500 give d = 100, so edge2 moves 100 along Cmove.
					double d=System.Math.Abs(width2 - width1) * 0.5;
					cws=Cmove*d;
					MoveNode(edge2, cws);
					cws=Pstay - Pmove;
					MoveNode(edge2 , cws);

					SetOrignPoint(newRoute);
					TrimNode(newRoute);

					// With a joint created, the chained item at edge2's port gives q. edge1 is
					// placed at q.Point minus edge2's vector times 0 (same size) or the hopper
					// length, then flagged RemakeUnconditional and trimmed.
					FacilityEntity j = CreateJoint(newRoute, null, 0, null);
					if (j != null)
					{
						short idx = (short)newRoute.GetPortNo(edge2);
						ChainedItem q = GetChainedItem(j.ID, idx);
						if (q != null)
						{
							double fWork ;
							if (sameSize)
								fWork = 0 ;
							else
								fWork = DuctJoint.DefaultHopperLength;
							Point hopperVector = edge2.Movement.Vector * fWork;
							work = q.Point - hopperVector;
							edge1.Movement.Set(work) ;
							edge1.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
							TrimNode(edge1);
						}
					}
				}
				return newRoute ;
		}

		/// <summary>
		/// Same elbow joining as the plane variant, with two differences. First, prm1 always gets
		/// two new nodes, at crossPoint and then at points[3], and that last node and its route
		/// node 0 become prm1's edge and route nodes. Second, the elbow is anchored at p1
		/// (points[3]), and edge2 is shifted only by the half-width offset.
		/// </summary>
		private ContainerNode RutCnt_ConnectLHeightWithElbowHopper(Plane plane,
			RutCntParameter prm1, RutCntParameter prm2, Point[] points, Point crossPoint)
		{
			double width1 = 0;
			double width2 = 0;
			double height1 = 0;
			double height2 = 0;
			var swap1 = RutCnt_GetWidthHeightByConsiderSwap(plane, prm1, ref width1, ref height1);
			var swap2 = RutCnt_GetWidthHeightByConsiderSwap(plane, prm2, ref width2, ref height2);
			RutCntParameter pOther;
			RutCntParameter pMine;
			bool bSwap;
			Point p1 ;
			ContainerNode node1 = CreateNode( prm1.edgeNode,  crossPoint ) ;
			prm1.edgeNode = node1 ;
			{
				p1 = points[3] ;
				ContainerNode e = CreateNode(node1, p1);
				prm1.edgeNode = e;
				prm1.routeNode = e.GetRouteNode(0);
			}
			if (width1 < width2)
			{ //対面
				pOther = prm2;
				pMine = prm1;
				bSwap = swap1;
			}
			else if (width1 > width2)
			{ // 対面
				pOther = prm1;
				pMine = prm2;
				bSwap = swap2;
			}
			else if(height1 < height2) 
			{ // 対面
				pOther = prm2;
				pMine = prm1;
				bSwap = swap1;
			}
			else
			{ // 対面
				pOther = prm1;
				pMine = prm2;
				bSwap = swap2;
			}

			var size = (Size)pOther.fEntity.get_ChainedItem(1).Size.Clone() ;
			if ( ( swap1 && !swap2 ) || ( !swap1 && swap2 ) )
				size.SwapWHSize() ;
					
			if ( pMine.fEntity.get_ChainedItem(1).Size.IsEquals( size, Size.GetSizeTable(DocumentSettings) ) ) 
			{
				GC.KeepAlive(this) ;
				return null ;
			}
			
			// ﾁｪｲﾝｶﾞｰｺﾝﾅのｻｲｽﾞが違う時
			ContainerNode oldNode = pMine.edgeNode ; 
			ContainerNode edge1 = oldNode ;
			// 拡張エルボ
			Point dPoint;
			Point vecWork,work;
			vecWork = edge1.Movement.Vector ;
			dPoint = ( vecWork * DuctJoint.DefaultHopperLength ) ;
			work = p1 + dPoint ;
			pMine.edgeNode = CreateNode( edge1, work ) ;

			var settings = new SettingsProvider() ;
			string key = "Length" ;
			settings.set_Double(key, DuctJoint.DefaultHopperLength) ;
			edge1.WorkDuctParameter = settings ;
			
			// 拡張エルボのRouteNode
			ContainerNode edge2 = pMine.edgeNode.GetRouteNode(0);

			edge2.SetWorkSize(size) ;
			var sameSize = Object.ReferenceEquals(edge1.GetRouteNodeOfParentSide(), edge2) ;
			
			ContainerNode newRoute = ConnectContainerToNode( pOther.edgeNode, p1, pMine.edgeNode, p1 ) ;
			if (newRoute.IsRoute())
			{
				newRoute = null;
			}
			else
			{
				Point Cmove=(Point)newRoute.GetVectorOfRouteNodeSide(pOther.routeNode);
				Point Cstay=(Point)newRoute.GetVectorOfRouteNodeSide(edge2);
				if (!Cmove.IsVertical(Cstay))
				{
					Point workPoint;
					Point workPoint1;
					if (bSwap)
						workPoint=(Point)edge2.Movement.Normal;
					else
						workPoint=(Point)edge2.Movement.YVector;
					workPoint1 = workPoint;
					workPoint1.Reverse();
					Cmove = (ValleLia.Math.Point.Valvavan(Cmove, workPoint)>0)?workPoint:workPoint1;
				}
				// Example: widths 200 and 600 give d = 200 along Cmove.
				double d=System.Math.Abs(width2 - width1) * 0.5;
				Point cws;
				cws = Cmove*d;
				MoveNode(edge2, cws);

				SetOrignPoint(newRoute);
				TrimNode(newRoute);

				FacilityEntity j = CreateJoint(newRoute, null, 0, null);
				if (j != null)
				{
					short idx = (short)newRoute.GetPortNo(edge2);
					ChainedItem q = GetChainedItem(j.ID, idx);
					if (q != null)
					{
						double fWork;
						if (sameSize)
							fWork = 0 ;
						else
							fWork = DuctJoint.DefaultHopperLength;
						Point hopperVector = edge2.Movement.Vector * fWork;
						work = q.Point - hopperVector;
						edge1.Movement.Set(work) ;
						edge1.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
						TrimNode(edge1);
					}
				}
			}
			return newRoute ;
		}

		private ContainerNode RutCnt_ConnectLPlaneWithHopper(
			Plane plane,
			RutCntParameter prm1,
			RutCntParameter prm2,
			Point[] points,
			bool hopper)
		{
			double dWork;
			Line line = prm2.line;
			{
				Point yVector = (Point)prm2.fEntity.get_ChainedItem(1).YVector;
				Point normal = (Point)prm2.fEntity.get_ChainedItem(1).Normal;
				if (System.Math.Abs(Point.Valvavan(plane.Normal, normal)) >= 
					System.Math.Abs(Point.Valvavan(plane.Normal, yVector)))
				{
					dWork = (prm2.fEntity.get_ChainedItem(1).Size.Value1 * 0.5);
					Point offset = prm2.fEntity.get_ChainedItem(1).YVector * dWork;
					line.Move(offset);
				}
				else
				{
					dWork = (prm2.fEntity.get_ChainedItem(1).Size.Value2 * 0.5);
					Point offset = prm2.fEntity.get_ChainedItem(1).Normal * dWork;
					line.Move(offset);
				}
			}

			Point crossPt = default(Point);
			// If the shifted line crosses prm1's line in XY, dWork becomes the XY distance from
			// points[2] to the crossing; otherwise it keeps the half size.
			if (line.GetCrossPointXY(prm1.line, ref crossPt))
			{
				Point diff = crossPt - points[2];
				dWork = diff.LengthXY();
			}
			string key = "StaticSettings.Facility.DuctMinimumLength";
			// The minimum duct length comes from the drawing settings, with 200 as the default.
			// prm1's edge is set to points[2] plus its vector times (minimum + dWork). Example:
			// 200 + 150 moves it 350.
			double fWork = DrawingSettings.GetDouble(key, 200.0);
			Point moveVector = prm1.edgeNode.Movement.Vector * (fWork + dWork);
			Point newPoint = points[2] + moveVector;
			prm1.edgeNode.Movement.Set(newPoint);
			prm1.edgeNode.Flag = ContainerNode.WorkFlag.RemakeUnconditional;
			TrimNode(prm1.edgeNode);
			// prm2's edge becomes a branch of prm1's route node, and the remake flag is spread to
			// the surrounding nodes.
			prm1.routeNode.AddBranch(prm2.edgeNode);
			prm1.routeNode.SetRemakeFlag_AroundNode(prm1.routeNode.Flag);
			
			// Only when hopper is true does prm2's edge get a work parts path.
			if ( hopper )
				prm2.edgeNode.SetWorkPath(RutCnt_GetPartsPath(prm1.edgeNode, "ドン付け(ホッパー)"));
			GC.KeepAlive(this);
			return prm2.edgeNode;
		}

		private ContainerNode RutCnt_ConnectLHeightWithHopper(
			Plane plane,
			RutCntParameter prm1,
			RutCntParameter prm2,
			Point[] points,
			Point crossPoint,
			bool hopper)
		{
			// Adds a node at crossPoint and then one at points[2] on prm2, so the node at
			// points[2] is prm2's edge before the plane variant runs.
			ContainerNode edge2 = CreateNode(prm2.edgeNode, crossPoint);
			prm2.edgeNode = edge2;
			prm2.edgeNode = CreateNode(edge2, points[2]);
			return RutCnt_ConnectLPlaneWithHopper(plane, prm1, prm2, points, hopper);
		}
		/// <summary>
		/// Tests whether the line's start point S lies within the duct's cross-section band. It
		/// counts as inside if its distance along YVector is at most half of Value1, or its
		/// distance along Normal is at most half of Value2, with near-equal values counted inside.
		/// An axis parallel to the line is skipped. Example: Value1 400 and distance 180 is within
		/// width. A null duct or missing item gives false.
		/// </summary>
		public static bool RutCnt_IsDuctRange(Duct duct, Line line)
		{
			if (duct != null && duct.get_ChainedItem(1) != null)
			{
				var chainedItem = duct.get_ChainedItem(1);
				bool withinWidth = false;
				bool withinHeight = false;
				double distance;

				Point vecWork ;
				vecWork=(Point)line.Vector;
				Point yVector = (Point)chainedItem.YVector;
				if (!yVector.IsParallel(vecWork))
				{
					distance = Plane.GetDistance(chainedItem.Point, chainedItem.YVector, line.S);
					double halfWidth = chainedItem.Size.Value1 * 0.5;
					if (distance <= halfWidth || Calc.IsNearValue(distance, halfWidth))
					{
						withinWidth = true;
					}
				}
				vecWork=(Point)line.Vector;
				if (!chainedItem.Normal.IsParallel(vecWork))
				{
					distance = Plane.GetDistance(chainedItem.Point, chainedItem.Normal, line.S);
					double halfHeight = chainedItem.Size.Value2 * 0.5;
					if (distance <= halfHeight || Calc.IsNearValue(distance, halfHeight))
					{
						withinHeight = true;
					}
				}
				return withinWidth || withinHeight;
			}
			return false;
		}
		#endregion

		#region IMove メンバ

		/// <summary>
		/// Backs up the entity, then moves every node's Movement by MoveVector. Nothing happens
		/// when Nodes or its node list is null.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			if(this.Nodes!=null)
			{
				// 全Nodeコレクションを取得
				List<ContainerNode> nodes = this.Nodes.GetAllNodes() ;

				if ( nodes == null )
					return ;

				base.Backup();
				
				// -----------------------------------------------------------
				//	Nodeコレクションを移動
				// -----------------------------------------------------------
				foreach ( ContainerNode sEdge in nodes )
				{
					sEdge.Movement.Move( arg.MoveVector ) ;
				}
			}
		}
		#endregion
		#region IFireCompartmentRoute メンバ
		/// <summary>
		/// Builds one item per route node whose ID resolves to a FacilityEntity. For external
		/// containers the line is shifted by ExternalBasePoint. Purpose fields stay unset when the
		/// entity has no purpose.
		/// </summary>
		public virtual FireCompartmentPenetrationArgs.RouteItem[] GetFireCompartmentRouteItems()
		{
			FireCompartmentPenetrationArgs.RouteItem item;
			FacilityEntity e;
			Line line;

			List<FireCompartmentPenetrationArgs.RouteItem> list = new List<FireCompartmentPenetrationArgs.RouteItem>();
			foreach (ContainerNode edge in this.GetAllNodes())
			{
				if (edge.IsRoute() && ((e = this.Database.FindEntity(edge.ID) as FacilityEntity) != null))
				{
					line = edge.Movement.GetLine();
					if (this.IsExternal)
					{
						Point externalBasePoint = (Point)this.ExternalBasePoint;
						line.Move(externalBasePoint);
					}
					item = new FireCompartmentPenetrationArgs.RouteItem();
					item.EntityKey = e.EntityKey;
					item.RouteLine = line;
					item.FormatedSize = e.GetParameter("FormatedSize");
					item.PartsSubSet = e.GetPartsSubSetText();
					Purpose purpose = e.GetPurpose();
					if (purpose != null)
					{
						item.PurposeEntityKey = purpose.EntityKey;
						item.PurposeCategory = purpose.PurposeCategory;
						item.PurposeName = purpose.PurposeName;
					}
					list.Add(item);
				}
			}
			FireCompartmentPenetrationArgs.RouteItem[] rItem = list.ToArray();
			GC.KeepAlive(this);
			return rItem;
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// エンティティのタイプ文字列を取得
		/// </summary>
		public override string EntityType
		{
			get
			{
				return "Facility.Container.Container";
			}
		}

		/// <summary>
		/// 完全な内部コピーを取得。
		/// </summary>
		/// <returns>エンティティのクローン</returns>
		public override DbEntity Clone()
		{
			// Clone delegates the node tree to Copy.
			Container newInstance = new Container();
			newInstance.Copy(this);
			return newInstance;
		}

		/// <summary>
		/// コピーしてくるメソッド
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(DbEntity sourceEntity)
		{
			// SystemEntityの分をコピー
			base.Copy(sourceEntity);

			Container spSource = sourceEntity as Container;
			if(spSource != null)
			{
				// ダイアグラム(の中にあるノードコレクション)をコピーして
				this.nodes = null;
				ContainerNode node = spSource.nodes;
				if ( node != null )
					this.nodes = node.Clone();
			}
			GC.KeepAlive(this);
		}

		public override void Read(DictionaryReader reader)
		{
			// SystemEntityの分を読み込み。
			base.Read(reader);
			// Without a Count entry only a debug message is written and nodes stays as it was.
			int n = 0;
			if (!reader.ReadInt32("Count", ref n))
			{
				Message.Debug("ノードの存在しないコンテナが読み込まれました。");
				GC.KeepAlive(this);
			}
			else
			{
				int i;
				List<ContainerNode> nodeList = new List<ContainerNode>();
				Dictionary<int, ContainerNode> dic = new Dictionary<int, ContainerNode>();
				// All nodes are created and indexed before any is read, so each node's Read can
				// resolve links to nodes at any index through dic.
				for (i = 0; i < n; ++i)
				{
					ContainerNode node = new ContainerNode();
					nodeList.Add(node);
					dic.Add(i, node);
				}
				for (i = 0; i < n; ++i)
					nodeList[i].Read(reader, i, dic);

				// If RootID is absent, the index stays 0 and the first node becomes the root.
				int rootID = 0;
				reader.ReadInt32("RootID", ref rootID);
				nodes = dic[rootID];
				GC.KeepAlive(this);
			}
		}

		public override void Write(DictionaryWriter writer)
		{
			// SystemEntityの分を書き込み。
			base.Write(writer);
			if (nodes == null)
			{
				Message.Debug("ノードの存在しないコンテナが保存されました。");
				GC.KeepAlive(this);
			}
			else
			{
				// Indices are positions in GetAllNodes. Count and RootID are written before the
				// nodes, the same order Read expects.
				List<ContainerNode> nodeList = nodes.GetAllNodes();
				writer.WriteInt32("Count", nodeList.Count);
				Dictionary<ContainerNode, int> dic = new Dictionary<ContainerNode, int>();
				for (int i = 0; i < nodeList.Count; ++i)
					dic.Add(nodeList[i], i);
				writer.WriteInt32("RootID", dic[nodes]);
				foreach (ContainerNode node in nodeList)
					node.Write(writer, dic);
				GC.KeepAlive(this);
			}
		}

		public override bool GetParameter(string name, ref string value)
		{
			return base.GetParameter(name, ref value);
		}

		public override bool SetParameter(string name, string value)
		{
			return base.SetParameter(name, value);
		}

		/// <summary>
		/// Always reports the parameters as valid; no check is made.
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			// 計算可能として
			return true;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			return base.GetPropertyIDs(arg);
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			return base.GetPropertyState(propertyID);
		}

		/// <summary>
		/// Passes the replacement info to every node in the tree once the base entity is updated.
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
			ContainerNode node = nodes;
			if (node != null)
			{
				List<ContainerNode> nodeList = node.GetAllNodes();
				foreach (ContainerNode n in nodeList)
					n.ReplacedEntityID(info);
				GC.KeepAlive(this);
			}
		}

		#endregion
	}
}
