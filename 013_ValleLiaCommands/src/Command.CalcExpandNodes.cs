/*
 * Static helpers on the partial Command class that prepare piping data for lifting-height and
 * static-pressure calculations. The two Calc_ExpandNodes overloads grow a list of container nodes
 * outward from a seed. They follow nodes that have exactly two connections and stop at a
 * registered node, a divided-simulation junction, a wedge node or a repeat. They then register the
 * collected IDs in a shared exists dictionary, keyed by the database's external ID and node ID, so
 * later calls stop at that pipe. The name helpers turn a fitting's shape type or a valve's folder
 * keys into a short code, look the code up in the application's allocation table to get a result
 * kind, and turn the kind into a display name. The remaining helpers pick a pipe kind, find
 * neighbours for static-pressure lookup, drop bend-route members from an entity set and move line
 * end points to junction centres.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;

using ValleLia.Math;
using System.Runtime.InteropServices;

namespace ValleLia.Commands
{
	//ＣＡＤ機能共通クラス
	//このクラスは、ＣＡＤによるＰＤＦ出力などで継承する。
	public abstract partial class Command
	{

		#region Calculation methods in document editing terminals

		/// <summary>
		/// Calc_ExpandNodesは指定された配管（配管を構成するノード）を起点か終点に従って展開する
		/// </summary>
		/// <param name="isStart">True=起点に従って展開　false=終点に従って展開</param>
		/// <param name="database">数値処理用データ</param>
		/// <param name="nodes">展開対象配管を構成するノード</param>
		/// <param name="exists">排他用ノードのIDとDbEntity名によるDictionary</param>
		protected static void Calc_ExpandNodes(bool isStart, Database database, List<ContainerNode> nodes, Dictionary<EntityKey, bool> exists)
		{
			//展開側の端のノードをnode1に、その隣のノードをnode2に指定
			ContainerNode node1, node2;
			// node1 is the end being extended and node2 its inward neighbour, so nodes must hold
			// at least two entries; the overload below only calls this when Count is two or more.
			if (isStart)
			{
				node1 = nodes[0];
				node2 = nodes[1];
			}
			else
			{
				node1 = nodes[nodes.Count - 1];
				node2 = nodes[nodes.Count - 2];
			}

			Chamber body;
			// first lets the seed end pass the exists check once, so an end node registered
			// earlier can still start an expansion.
			bool first = true;
			// The walk continues only while the current end has NodeCount 2; an end with one
			// connection, or three or more, stops expansion.
			if (node1 != null)
				while (node1.NodeCount == 2)
				{
					//展開完了（既に登録済みのノードに達した場合の停止）
					EntityKey key = new EntityKey(database.ExternalID, node1.ID);
					// After the first pass, reaching a node that is already registered ends the
					// walk, so two pipes never share nodes through this path.
					if (exists.ContainsKey(key) && !first)
						break;

					first = false;

					//展開完了（分岐部が分割シミュレーション対象の場合の停止）
					if (node1.Movement.IsJunction())
					{
						// A junction whose Chamber entity is missing or has DivideSimulation set
						// ends the walk there, so the pipe is not carried through it.
						body = database.FindEntity(node1.ID) as Chamber;
						if (body == null || body.DivideSimulation)
							break;
					}

					// node0 is the next node beyond node1, on the side away from node2; null means
					// the chain ends here.
					ContainerNode node0 = node1.GetNodeToBranchingNodeOfOtherNodeSide(node2);
					if (node0 == null)
						break;

					// Only registered non-junction nodes stop the walk; a registered junction can
					// still be passed through.
					if (!node0.Movement.IsJunction())
					{
						key = new EntityKey(database.ExternalID, node0.ID);
						if (exists.ContainsKey(key))
							break;
					}
					
					// The window moves one step so that the next
					// GetNodeToBranchingNodeOfOtherNodeSide call sees the correct inward
					// neighbour.
					node2 = node1;

					node1 = node0;
					
					// node2 is now the previous end; a wedge node followed by a non-junction ends
					// the walk without adding node0.
					if (node2.IsWedgeNode() && !node0.Movement.IsJunction())
						break;

					if (!node0.Movement.IsJunction())
					{
						key = new EntityKey(database.ExternalID, node0.ID);
						if (exists.ContainsKey(key))
							break;
					}

					// A node already in the list means the path has closed on itself, and stopping
					// here prevents an endless loop.
					if (nodes.Contains(node0))
						break;

					// Prepending on the start side and appending on the end side keeps the list
					// ordered from start to end.
					if (isStart)
						nodes.Insert(0, node0);
					else
						nodes.Add(node0);
				}
		}

		/// <summary>
		/// Calc_ExpandNodesは指定された配管を構成(展開)する
		/// </summary>
		/// <param name="database">数値処理用データ</param>
		/// <param name="nodes">展開対象配管を構成するノード</param>
		/// <param name="exists">排他用ノードのIDとDbEntity名によるDictionary</param>
		protected static void Calc_ExpandNodes(Database database, List<ContainerNode> nodes, Dictionary<EntityKey, bool> exists)
		{
			//単独のノード
			if (nodes.Count == 1 && nodes[0].NodeCount < 3)
			{
				// A lone seed with fewer than three connections is first widened with its
				// unregistered direct neighbours. Parent-side neighbours go in front and the
				// others go behind, so a seed with a parent P and a child C gives [P, seed, C].
				uint id = nodes[0].PurposeID;
				ContainerNode node0 = nodes[0];
				for (int j = 0; j < node0.NodeCount; j++)
				{
					EntityKey key = new EntityKey(database.ExternalID, node0.get_Node(j).ID);
					if (!exists.ContainsKey(key))
					{
						if (node0.IsParentSide(node0.get_Node(j)))
							nodes.Insert(0, node0.get_Node(j));
						else
							nodes.Add(node0.get_Node(j));
					}
				}

				// If the seed's Purpose reports reverse flow, the list is reversed so that index 0
				// is where the flow starts.
				Purpose purpose = database.FindEntity(id) as Purpose;
				if (purpose != null)
				{
					if (purpose.IsFlowReverse())
						nodes.Reverse();
				}
			}

			//起点と終点を特定して配管要素を起点と終点から特定する
			if (nodes.Count >= 2)
			{
				// The start side is expanded before the end side. exists is only updated
				// afterwards, so overlap between the two sides is caught by the nodes.Contains
				// check.
				Calc_ExpandNodes(true, database, nodes, exists);
				Calc_ExpandNodes(false, database, nodes, exists);
			}

			foreach (ContainerNode node in nodes)
			{
				// Nodes with ID 0 are not registered; every other collected node is marked, so
				// later calls that share exists stop at this pipe.
				if (node.ID == 0)
					continue;

				EntityKey key = new EntityKey(database.ExternalID, node.ID);
				exists[key] = true;
			}
		}

		//継手の名称を取得する
		private static string Calc_GetJointObjectName(FacilityEntity fent, List<ContainerNode> nodes, 
			bool reverseFlow, ref LiftingHeightResult.ResultKinds kind)
		{
			// A part whose sheet ID (with its language prefix removed) and folder ID match the
			// listed values returns an empty name with kind 0.
			kind = 0;

			if (fent.PartsID != null)
			{
				string sheetID = PartsID.RemoveSheetIDLanguagePrifix(fent.PartsID.SheetID);
				if (sheetID == "2-01-01-01-015")
				{
					string folderID = fent.PartsID.FolderID;
					if (folderID == "136" || folderID == "137")
						return "";
				}
			}

			//管本体
			ContainerNode curNode = null, prevNode = null, nextNode = null;

			// The fitting is located in nodes by ID to find its neighbours; at either end of the
			// list the missing neighbour stays null.
			int ip;
			for (ip = 0; ip < nodes.Count; ip++)
				if (nodes[ip].ID == fent.ID)
					break;

			if (ip < nodes.Count)
			{
				curNode = nodes[ip];
				if (ip > 0)
					prevNode = nodes[ip - 1];
				if (ip < nodes.Count - 1)
					nextNode = nodes[ip + 1];
			}

			// curNode is only set when fent's ID is among nodes, so callers must pass the list
			// that contains the fitting.
			string shapeType = curNode.ShapeType;
			string separateType = fent.SeparateType;
			
			// The (U) and (D) markers are stripped, so "T(U)" is treated as "T".
			shapeType = shapeType.Replace("(U)", "");
			shapeType = shapeType.Replace("(D)", "");
			
			string reduceName = shapeType;

			string suffix = "";
			// For a tee, the suffix is D when either neighbour connects at port 3 and S otherwise;
			// for example, a next node on port 3 gives "TD".
			if (shapeType.StartsWith("T"))
			{
				if (prevNode != null && curNode.GetPortNo(prevNode) == 3)
					// T分流
					suffix = "D";
				else if (nextNode != null && curNode.GetPortNo(nextNode) == 3)
					suffix = "D";
				else
					// T直流
					suffix = "S";
			}
			else if (shapeType == "S")
			{
				// 管継手
				if (separateType == "F")
				{
					// A socket with separate type F becomes "F"; a socket whose chained items 1
					// and 2 differ in Size.Value1 becomes "R".
					reduceName = "F";
				}
				else
				{
					// 径違い
					if (fent.get_ChainedItem(1) != null && fent.get_ChainedItem(2) != null)
					{
						double size1 = fent.get_ChainedItem(1).Size.Value1;
						if (size1 != fent.get_ChainedItem(2).Size.Value1)
							reduceName = "R";
					}
				}
			}
			else if (shapeType.StartsWith("X"))
			{
				// 十字管
				if (prevNode != null && nextNode != null)
				{
					// For a cross, the two neighbours' port numbers are summed, and a sum of 3 or
					// 7 means S. Ports 1 and 2 give 3, which yields "XS"; ports 1 and 3 give 4,
					// which yields "XD".
					int port = curNode.GetPortNo(nextNode) + curNode.GetPortNo(prevNode);
				    switch (port)
				    {
				        case 3:
				        case 7:
				            suffix = "S";
				            break;
                        default:
				            suffix = "D";
				            break;
				    }
				}
				else
				{
					// With a neighbour missing, the cross is treated as S.
					suffix = "S";
				}
			}
			//＋管
			else if (shapeType.StartsWith("Z"))
			{
				if (prevNode != null && nextNode != null)
				{

					// Unlike the cross, the Z shape treats only a port sum of 3 as S.
					int port = curNode.GetPortNo(nextNode) + curNode.GetPortNo(prevNode);
					if (port == 3)
						// 直流
						suffix = "S";
					else
						// 分流・合流
						suffix = "D";
				}
				else
					suffix = "S";
			}
			else if (shapeType.StartsWith("B"))
			{
				// 管台
				suffix = "D";
			}

			// The combined code, such as "TD" or "R", is the key used in the allocation table.
			reduceName += suffix;

			//揚程計算の対象外になる管継手
			kind = 0;
			// A table entry takes priority; "F" falls back to Excluded only when the table has no
			// entry for it.
			if (Application.CalculationTables.LiftingHeightShapeTypeAllocation != null
				&& Application.CalculationTables.LiftingHeightShapeTypeAllocation.ContainsKey(reduceName))
				kind = Application.CalculationTables.LiftingHeightShapeTypeAllocation[reduceName];
			else if (reduceName == "F")
				kind = LiftingHeightResult.ResultKinds.Excluded;

			// Each recognised kind maps to a fixed display name, Excluded gives an empty string,
			// and None or an unlisted kind gives the part's own name.
			return kind switch
			{
				LiftingHeightResult.ResultKinds.None => fent.PartsName,
				LiftingHeightResult.ResultKinds.Elbow_90 => "90°エルボ",
				LiftingHeightResult.ResultKinds.Elbow_45 => "45°エルボ",
				LiftingHeightResult.ResultKinds.Tee_90_Branch => "90°T字管(分流)",
				LiftingHeightResult.ResultKinds.Tee_90_Socket => "90°T字管(直流)",
				LiftingHeightResult.ResultKinds.Socket_8 => "ソケット",
				LiftingHeightResult.ResultKinds.SizeChangingSocket => "径違いソケット",
				LiftingHeightResult.ResultKinds.Excluded => "",
				_ => fent.PartsName,
			};
		}

		/// <summary>
		/// 弁類の名称を取得する
		/// </summary>
		/// <param name="fent">配管施設構成管体</param>
		/// <param name="kind">揚程計算の継手種類</param>
		/// <returns>名称</returns>
		private static string Calc_GetValveObjectName(FacilityEntity fent, ref LiftingHeightResult.ResultKinds kind)
		{
			kind = 0;
			ContainerNode curNode = fent.GetContainerNode();

			string name;
			// Without a parts folder, the method returns an empty name with kind 0.
			PartsFolder folder = fent.GetPartsFolder();
			if (folder == null)
				return "";

			name = "";
			// A container node with an L shape is coded AV whatever its folder keys are.
			if (curNode != null && curNode.IsShapeL())
				name = "AV";
			else if (folder.DefaultFolderKey.Count > 2)
			{
				// Folder key index 2 holds the category. Check valves also read index 4 for the
				// subtype and default to CVS; if index 4 is absent, the name stays empty.
				if (folder.DefaultFolderKey[2] == "逆止弁")
				{
					if (folder.DefaultFolderKey.Count > 4)
					{
						if (folder.DefaultFolderKey[4].Contains("スイング"))
							// 逆止弁（スイング）
							name = "CVS";
						else if (folder.DefaultFolderKey[4].Contains("スモレンスキ") || folder.DefaultFolderKey[4].Contains("ウエハ"))
							// 逆止弁（スモレンスキ・ウエハ）
							name = "CVW";
						else
							name = "CVS";
					}
				}
				else if (folder.DefaultFolderKey[2] == "仕切弁")
					// 仕切弁
					name = "GV";
				else if (folder.DefaultFolderKey[2] == "玉形弁")
					// 玉形弁
					name = "SV";
				else if (folder.DefaultFolderKey[2] == "フート弁")
				{	// サクションカバー
					// A foot-valve folder whose index 3 names a suction cover returns early with
					// an empty name.
					if (folder.DefaultFolderKey.Count > 3)
						if (folder.DefaultFolderKey[3] == "サクションカバー")
							return "";
					// フート弁
					name = "FV";
				}
				else if (folder.DefaultFolderKey[2] == "ストレーナ")
					// ストレーナ
					name = "YS";
				else if (folder.DefaultFolderKey[2] == "バタフライ弁")
					// バタフライ弁
					name = "BV";
				else if (folder.DefaultFolderKey[2] == "ボール弁")
					// ボール弁
					name = "BAV";
				else if (folder.DefaultFolderKey[2] == "ダイヤフラム弁")
					// ダイヤフラム弁
					name = "DV";
				else if (folder.DefaultFolderKey[2] == "伸縮管継手")
					// 伸縮管継手
					name = "FF";
				else if (folder.DefaultFolderKey[2] == "二方弁")
					// 二方弁
					name = "M2V";
				else if (folder.DefaultFolderKey[2] == "三方弁")
					// 三方弁
					name = "M3V";
				else if (folder.DefaultFolderKey[2] == "電磁弁")
					// 電磁弁
					name = "EV";
				else if (folder.DefaultFolderKey[2] == "減圧弁")
					// 減圧弁
					name = "RV";
				else if (folder.DefaultFolderKey[2] == "圧力調整弁")
					// 圧力調整弁
					name = "PV";
				else if (folder.DefaultFolderKey[2] == "定流量弁")
					// 定流量弁
					name = "CV";
				else if (folder.DefaultFolderKey[2] == "止水栓")
					// 止水栓
					name = "STV";
				else if (folder.DefaultFolderKey[2] == "フレキシブルジョイント")
					// フレキシブルジョイント
					name = "FJ";
				else if (folder.DefaultFolderKey[2] == "緊急遮断弁")
					// 緊急遮断弁
					name = "ESV";
			}

			// A code that is missing from the table leaves kind at 0, which is handled as None
			// below.
			kind = 0;
			if (Application.CalculationTables.LiftingHeightShapeTypeAllocation != null
				&& Application.CalculationTables.LiftingHeightShapeTypeAllocation.ContainsKey(name))
				//Dictionaryに格納されているEnum値から導き出す。
				kind = Application.CalculationTables.LiftingHeightShapeTypeAllocation[name];

			// Excluded gives an empty name. None and Other use DefaultFolder at index 2, or the
			// part name if that index is absent. Every other kind is looked up in the value list
			// by its enum name.
			switch (kind)
			{
				//揚程計算の対象外
				case LiftingHeightResult.ResultKinds.Excluded:
					return "";
				case LiftingHeightResult.ResultKinds.None:
				case LiftingHeightResult.ResultKinds.Other:
					if (folder.DefaultFolderKey.Count > 2)
						return folder.DefaultFolder[2];
					return fent.PartsName;
			}

			string code = "CalculationLiftingHeightJointType";
			return Application.ValueLists[code].get_NameOfValue(kind.ToString());
		}

		/// <summary>
		/// 配管の管種を返す
		/// </summary>
		/// <param name="fent">配管施設構成管体</param>
		/// <returns>管種</returns>
		private static LiftingHeightInterval.PipeKinds Calc_GetPipeKind(FacilityEntity fent)
		{
			PartsFolder folder = fent.GetPartsFolder();
			// Steel pipe is split by index 3: a lining without heat resistance gives Spp, a lining
			// with heat resistance gives HeatResistantSpp, and otherwise Gpp. Unmatched categories
			// give None.
			if (folder.DefaultFolderKey.Count > 2)
			{
				if (folder.DefaultFolderKey[2] == "鋼管")
				{
					if (folder.DefaultFolderKey.Count > 3
						&& folder.DefaultFolderKey[3].Contains("ライニング"))
						return !folder.DefaultFolderKey[3].Contains("耐熱性")
							? LiftingHeightInterval.PipeKinds.Spp : LiftingHeightInterval.PipeKinds.HeatResistantSpp;
					return LiftingHeightInterval.PipeKinds.Gpp;
				}
				else if (folder.DefaultFolderKey[2] == "硬質塩化ビニル管")
					return LiftingHeightInterval.PipeKinds.Vp;
				else if (folder.DefaultFolderKey[2] == "ステンレス鋼管")
					return LiftingHeightInterval.PipeKinds.Ssp;
				else if (folder.DefaultFolderKey[2] == "銅管")
					return LiftingHeightInterval.PipeKinds.Cup;
				else if (folder.DefaultFolderKey[2] == "サニタリー管")
					return LiftingHeightInterval.PipeKinds.Tp;
				else if (folder.DefaultFolderKey[2] == "鉛管")
					return LiftingHeightInterval.PipeKinds.Lp;
				else if (folder.DefaultFolderKey[2] == "鋳鉄管")
					return LiftingHeightInterval.PipeKinds.Ip;
				else if (folder.DefaultFolderKey[2] == "ポリエチレン管")
					return LiftingHeightInterval.PipeKinds.Pep;
				else if (folder.DefaultFolderKey[2] == "架橋ポリエチレン管")
					return LiftingHeightInterval.PipeKinds.XlpP;
				else if (folder.DefaultFolderKey[2] == "ポリブテン管")
					return LiftingHeightInterval.PipeKinds.Pbp;
				else if (folder.DefaultFolderKey[2] == "フレキシブル管・ホース類")
					return LiftingHeightInterval.PipeKinds.FlZp;
			}
			return LiftingHeightInterval.PipeKinds.None;
		}

		/// <summary>
		/// 静圧計算に必要な各情報を取り出す
		/// </summary>
		/// <param name="fent">配管施設構成管体</param>
		/// <param name="nodes">指定された配管を構成するノード</param>
		/// <param name="purposeReverseFlow">系統の流れが逆向きか</param>
		/// <param name="reverseFlow">配管の流れが逆向きか</param>
		/// <param name="results">結果を格納する静圧計算結果</param>
		/// <returns>取得できた場合に真を返す</returns>
		private static bool Calc_GetStaticPressureResults(FacilityEntity fent,
			List<ContainerNode> nodes, bool purposeReverseFlow, bool reverseFlow, StaticPressureResults results)
		{

			bool ret = false;

			ContainerNode curNode = null;
			ContainerNode node1 = null, node2 = null;
			try
			{
				//対象ノードとその前後のノードを特定する
				int ip;
				// Only the first node with fent's ID is used; its previous and next nodes become
				// node1 and node2 where they exist.
				for (ip = 0; ip < nodes.Count; ip++)
					if (nodes[ip].ID == fent.ID)
					{
						curNode = nodes[ip];
						if (ip > 0)
							node1 = nodes[ip - 1];
						if (ip >= nodes.Count - 1)
							break;
						node2 = nodes[ip + 1];
						break;
					}
				if(curNode != null)
				{
					
					// With the fitting at the list's start, the missing side is inferred. If both
					// nodes can be trimmed, the method compares main nodes to choose curNode's
					// parent or its first branch; otherwise it uses the node beyond curNode away
					// from node2.
					if (node1 == null && node2 != null)
					{
						if (curNode.Movement.CanTrim() && node2.Movement.CanTrim())
						{
							if (node2.Parent != null && curNode.get_Branch(0) != null
								&& object.ReferenceEquals(node2.Parent.GetMainNode(), curNode.get_Branch(0).GetMainNode()))
								node1 = curNode.Parent;
							else if (node2.get_Branch(0) != null && curNode.Parent != null
								&& object.ReferenceEquals(node2.get_Branch(0).GetMainNode(), curNode.Parent.GetMainNode()))
								node1 = curNode.get_Branch(0);
							else
								node1 = curNode.GetNodeToBranchingNodeOfOtherNodeSide(node2);
						}
						else
							node1 = curNode.GetNodeToBranchingNodeOfOtherNodeSide(node2);
					}
					// This mirrors the previous case for a fitting at the list's end, deriving
					// node2 from node1.
					if (node2 == null && node1 != null)
					{
						if (curNode.Movement.CanTrim() && node1.Movement.CanTrim())
						{
							if (node1.Parent != null && curNode.get_Branch(0) != null
								&& object.ReferenceEquals(node1.Parent.GetMainNode(), curNode.get_Branch(0).GetMainNode()))
								node2 = curNode.Parent;
							else if (node1.get_Branch(0) != null && curNode.Parent != null
								&& object.ReferenceEquals(node1.get_Branch(0).GetMainNode(), curNode.Parent.GetMainNode()))
								node2 = curNode.get_Branch(0);
							else
								node2 = curNode.GetNodeToBranchingNodeOfOtherNodeSide(node1);
						}
						else
							node2 = curNode.GetNodeToBranchingNodeOfOtherNodeSide(node1);
					}
				}
				// Reverse flow swaps the upstream and downstream nodes passed to
				// GetStaticPressureResults.
				if (reverseFlow)
					ret = fent.GetStaticPressureResults(curNode, node2, node1, purposeReverseFlow, results);
				else
					ret = fent.GetStaticPressureResults(curNode, node1, node2, purposeReverseFlow, results);
			}
			catch (Exception ex)
			{
				// Any exception is logged with the fitting's ID and reported as a failure instead
				// of being thrown.
				Application.Message.Debug(
					string.Format("静圧計算情報取得失敗(ID={0})({1})", fent.ID, ex.Message));

				return false;
			}

			return ret;
		}

		/// <summary>
		/// 配管エントリから曲がり配管を取り除く
		/// </summary>
		/// <param name="entities">対象の要素</param>
		/// <param name="bendStartIDs">曲がり配管の起点となる管のID</param>
		private static void Calc_RemoveBendRoute(ref DbEntities entities, UInt32Collection bendStartIDs)
		{
			// An empty or null set returns at once, without clearing bendStartIDs.
			if (entities == null || entities.Count == 0)
				return;

			if (bendStartIDs != null)
				bendStartIDs.Clear();

			// bendIDs collects every route member except the pipe where the route was found, and
			// those members are skipped when met later. For example, pipe 5 with route [5,6,7]
			// records 5 as a start and removes 6 and 7.
			List<uint> bendIDs = new List<uint>();

			foreach (DbEntity ent in entities.Values)
			{
				//曲がり配管を構成する管
				if (bendIDs.Contains(ent.ID))
					continue;

				//曲がり管
				Pipe pipe = ent as Pipe;
				if (pipe == null)
					continue;
     
                List<uint> ids = pipe.GetBendRouteIDs();
				if (ids == null || ids.Count <= 1)
					continue;

				if (bendStartIDs != null)
					bendStartIDs.Add(pipe.ID);

				ids.Remove(pipe.ID);
				bendIDs.AddRange(ids);
			}
			// Removal waits until the loop ends, so entities is not modified while it is being
			// enumerated.
			if (bendIDs.Count > 0)
				foreach (uint id in bendIDs)
					entities.Remove(id);
		}

		/// <summary>
		/// 起点側・終点側が分岐部に接続する場合、その分岐部の中心を端点とする
		/// </summary>
		/// <param name="database"></param>
		/// <param name="nodeS"></param>
		/// <param name="nodeE"></param>
		/// <param name="rubberPoints"></param>
		private static void Calc_UpdatePointsToJunction(Database database,
			ContainerNode nodeS, ContainerNode nodeE, ref Line rubberPoints)
		{
			if (nodeS != null)
			{
				// If the start node's parent main node is a junction, the start point moves to the
				// median of that entity's bounding box.
				if(nodeS.Parent != null)
				{

					if (nodeS.Parent.GetMainNode().IsJunction())
					{
						//対象物品自身のMinMaxの平均位置を指定する
						FacilityEntity start = database.FindEntity(nodeS.Parent.GetMainNode().ID) as FacilityEntity;
						if (start != null)
						{
							Box box = start.GetBoundingBox();
							Point median = box.Median;
							rubberPoints.S = median;
						}
					}
				}
			}
			if (nodeE != null)
			{
				// The end side uses the end node's first branch in the same way; points are left
				// unchanged when there is no junction or no entity.
				if (nodeE.get_Branch(0) != null)
				{
					if (nodeE.get_Branch(0).GetMainNode().IsJunction())
					{
						//対象物品自身のMinMaxの平均位置を指定する
						FacilityEntity end = database.FindEntity(nodeE.get_Branch(0).GetMainNode().ID) as FacilityEntity;
						if (end != null)
						{
							Box box = end.GetBoundingBox();
							Point median = box.Median;
							rubberPoints.E = median;
						}
					}
				}
			}
		}
		#endregion
	}

}
