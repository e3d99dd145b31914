/*
 * Scans every entity in the drawing once and reports consistency errors between containers, single
 * lines and facility entities. OnStart runs the whole check between a start message and an end
 * message, then ends the command itself, so no user input is involved. Containers and single lines
 * are matched by exact type and must hold at least one valid member reference. Any other
 * FacilityEntity is checked for consistency with its container node and with each single line that
 * node lists. Errors are only reported through Message.Error, and no entity is changed.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    public class CheckErrorEntity : Command
    {
        public CheckErrorEntity()
        {

        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        public override void OnStart()
        {
            Message.Information("図面のチェック開始");

            var entities = FindEntities();

            foreach (var ent in entities.Values)
            {
                // The exact type tests run before the FacilityEntity pattern, so each entity takes
                // only one branch.
                if (ent.GetType() == typeof(Container))
                {
                    CheckContainer(ent);
                }
                else if (ent.GetType() == typeof(SingleLine))
                {
                    CheckSingleLine(ent);
                }
                else if (ent is FacilityEntity fent)
                {
                    CheckFacilityEntity(fent);
                };
            }

            Message.Information("図面のチェック終了");

            CommandEnd();
        }

        public override void OnEnd()
        {
        }

        private void CheckContainer(DbEntity dbEntity)
        {
            if (dbEntity is Container cont)
            {
                // Counts nodes whose ID resolves to a FacilityEntity that points back to this
                // container. Nodes with ID 0 are skipped, and mismatched nodes are reported but
                // not counted.
                int okIDCount = 0;
                if (cont.Nodes != null)
                {
                    var nodeList = cont.Nodes.GetAllNodes();
                    for (int i = nodeList.Count - 1; i >= 0; --i)
                    {
                        var node = nodeList[i];
                        if (node.ID != 0)
                        {
                            if (!(FindEntity(node.ID) is FacilityEntity fent))
                            {
                                Message.Error(string.Format("コンテナ（{0}）のノードにFacilityEntity以外が設定されています。(node->ID={1})", cont.ID, node.ID));
                                continue;
                            }
                            else if (fent.ContainerID != cont.ID)
                            {
                                Message.Error(string.Format("コンテナ（{0}）のノードでコンテナと要素のIDが一致していないものがあります。(node->ID= {1} 、FacilityEntity::ContainerID= {2})", cont.ID, node.ID, fent.ContainerID));
                                continue;
                            }
                            else
                            {
                                // A missing Movement or a route mismatch is reported, but the node
                                // still counts toward okIDCount because its ID link is consistent.
                                if (node.Movement == null)
                                {
                                    Message.Error(string.Format("コンテナ（ {0} ）のノードでMovementがnullptrになっています。(node->ID= {1})", cont.ID, node.ID));
                                }
                                else if (fent.IsRoute() != node.Movement.IsRoute())
                                {
                                    Message.Error(string.Format("コンテナ（{0}）のノードで要素とルートかどうかの判定が食い違うものがあります。(node->ID={1}、FacilityEntity::ContainerID={2}、node->Movement->IsRoute()={3})", cont.ID, node.ID, fent.ContainerID, node.Movement.IsRoute()));
                                }
                                // ID が入っているもの→OK
                                ++okIDCount;
                            }
                        }
                    }
                    // One consistent node is enough for the container not to be empty. With none,
                    // or with Nodes null, the empty-container error below is raised. For example,
                    // two nodes that both have ID 0 give okIDCount 0 and an empty report.
                    if (okIDCount > 0)
                    {
                        return;
                    }
                }
                Message.Error(string.Format("空のコンテナ（{0}）があります。", cont.ID));
            }
        }

        private void CheckSingleLine(DbEntity dbEntity)
        {
            if (dbEntity is SingleLine sin)
            {
                // Follows the same rule as containers. IDs of 0 are skipped, and IDs that do not
                // resolve to a FacilityEntity are reported and not counted. A line with no counted
                // ID, or with OnLineIDs null, is reported as empty.
                int okIDCount = 0;
                if (sin.OnLineIDs != null)
                {
                    for (int i = 0; i < sin.OnLineIDs.Count; ++i)
                    {
                        if (sin.OnLineIDs[i] != 0)
                        {
                            if (!(FindEntity(sin.OnLineIDs[i]) is FacilityEntity))
                            {
                                Message.Error(string.Format("単線（{0}）にFacilityEntity以外が設定されています。(OnLineIDs[{1}]={2})", sin.ID, i, sin.OnLineIDs[i]));
                                continue;
                            }
                            ++okIDCount;
                        }
                    }
                    if (okIDCount > 0)
                    {
                        return;
                    }
                }
                Message.Error(string.Format("空の単線（{0}）があります。", sin.ID));
            }
        }

        private void CheckFacilityEntity(FacilityEntity fent)
        {
            // Entities with ContainerID 0 belong to no container and are not checked.
            if (fent.ContainerID != 0)
            {
                if (!(FindEntity(fent.ContainerID) is Container))
                {
                    Message.Error(string.Format("FacilityEntity({0})のContainerID({1})でコンテナを取得できませんでした。", fent.ID, fent.ContainerID));
                }
                else
                {
                    // The node is looked up only after the container itself has resolved, so a
                    // missing node is reported separately from a missing container.
                    var fentNode = fent.GetContainerNode();
                    if (fentNode == null)
                    {
                        Message.Error(string.Format("FacilityEntity({0})のコンテナ({1})に対応するノードがありませんでした。", fent.ID, fent.ContainerID));
                    }
                    else
                    {
                        // Each single line listed on the node must exist and must hold this
                        // entity's ID in OnLineIDs. This checks the link in the opposite direction
                        // to CheckSingleLine.
                        for (int i = 0; i < fentNode.SingleIDCount; ++i)
                        {
                            var sin = FindEntity(fentNode.get_SingleID(i)) as SingleLine;
                            if (sin == null)
                            {
                                Message.Error(string.Format("FacilityEntity({0})の単線({1})が取得できませんでした。", fent.ID, fentNode.get_SingleID(i)));
                            }
                            else
                            {
                                if (!sin.OnLineIDs.Contains(fent.ID))
                                {
                                    Message.Error(string.Format("FacilityEntity({0})の単線({1})に自分のIDが含まれていません。", fent.ID, fentNode.get_SingleID(i)));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
