/*
 * Private checks that Container uses on a node of its route graph. They decide whether the node's
 * neighbours agree on pipe material, purpose, layer and drawing attributes, whether a part counts
 * as standing alone, whether notch-related joints need updating, and whether cut lengths include
 * packing. Most methods visit the node's neighbours by index, resolve each one to its
 * FacilityEntity or PartsSubSet with FindFacilityEntity or FindEntity, and compare fields. Some
 * methods also read application settings and PlanMode, and CheckChainedItem moves the Point of the
 * ChainedItem passed to it. The two-argument IsSeparateSingleNode, the node-based IsUpdateNotch
 * and the node-based IsLapOver overloads delegate to their simpler siblings.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
   public partial class Container : SystemEntity, ValleLia.Entities.IMove, ValleLia.Entities.IFireCompartmentRoute
   {
      #region プライベートメソッド


      /// <summary>
      /// 同一管種のノードかどうかを検査する
      /// </summary>
      private bool IsSamePipeMaterial(ContainerNode node, PartsSubSet subset, bool flexibleRouteChackFlag)
      {
         // A null node counts as matching, so callers treat a missing node as no conflict.
         if(node == null)
            return true;

         ContainerNode routenode;
         PartsSubSet basesubset = null;
         // Indices 0 to ParentNodeCount + BranchNodeCount - 1 cover every parent and branch
         // neighbour. GetRouteNode may return null for an index, and such indices are skipped.
         for(int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i ++)
         {
            routenode = node.GetRouteNode(i);
            if(routenode == null)
               continue;

            // When flexibleRouteChackFlag is set, any flexible neighbour ends the check as "not
            // the same material", whatever its subset.
            if(flexibleRouteChackFlag && routenode.Movement.IsFlexible())
               return false;

            // The first non-null neighbour sets the reference subset. The subset passed in is
            // reused when its ID matches, which saves a lookup.
            if(basesubset == null)
            {
               basesubset = subset;
               if(subset == null || subset.ID != routenode.PartsSubSetID)
                  basesubset = FindEntity(routenode.PartsSubSetID) as PartsSubSet;
               continue;
            }

            // A neighbour with the same subset ID as the reference matches without comparing
            // pipes.
            if(basesubset.ID == routenode.PartsSubSetID)
               continue;

            PartsSubSet entsubset = subset;
            if(subset == null || subset.ID != routenode.PartsSubSetID)
               entsubset = FindEntity(routenode.PartsSubSetID) as PartsSubSet;
            // A neighbour whose subset can't be found, or a pair where either subset has no pipes,
            // is skipped rather than treated as a mismatch.
            if(entsubset == null)
               continue;

            if(basesubset.Pipes.Count <= 0 || entsubset.Pipes.Count <= 0)
               continue;

            // Material is compared by the FolderID of each subset's first pipe. For example,
            // subsets 10 and 12 whose first pipes both have FolderID 3 count as the same material
            // even though their IDs differ.
            if(basesubset.Pipes[0].FolderID != entsubset.Pipes[0].FolderID)
               return false;
         }

         // GC.KeepAlive keeps this container reachable until this point. The same call comes
         // before most of the returns below.
         GC.KeepAlive(this);
         return true;
      }

      /// <summary>
      /// ユニバーサルコネクションやスプレーパイプなどの、単独か判定する
      /// </summary>
      private bool IsSeparateSingleNode(ContainerNode node)
      {
         // This overload treats a null node or a route node as standing alone (true), the opposite
         // of the two-argument overload.
         if(node == null)
            return true;

         if(node.Movement.IsRoute())
            return true;

         FacilityEntity baseent, entity;
         ContainerNode basenode;

         List<ContainerNode> routenodes;

         basenode = null;
         FacilityEntity baseFEnt = null;
         ContainerNode bPBRouteNode = null;
         // For each neighbour index, GetNodesToRouteNode gives the chain of nodes leading toward
         // that route node. A chain needs at least two nodes, because both the last and the
         // second-to-last node are used below.
         for(int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i ++)
         {
            routenodes = node.GetNodesToRouteNode(i);
            if(routenodes == null)
               continue;
            if(routenodes.Count <= 1)
               continue;
            // The last node in the chain is the outer node whose entity is compared across
            // neighbours.
            basenode = routenodes[routenodes.Count - 1];
            if(basenode == null)
               continue;

            //自身より外部ノードの内容を確認
            baseent = FindFacilityEntity(basenode);

            if(baseent != null)
            {
               //配管が曲管配管+ヘッドの場合は、曲管配管種という内容で判断されるため処理しない
               if(baseent.IsPipeBendRoute())
                  return false;

               // The first outer entity found becomes the reference. Every later one must share
               // its joint subset ID and all sixteen attributes below; the first difference means
               // the node is not separate.
               if(baseFEnt == null)
               {
                  baseFEnt = baseent;
                  bPBRouteNode = basenode;
               } else
               {
                  //比較対象ノードの継ぎ手部品部品グループIDチェック
                  if(bPBRouteNode.PartsSubSetID != basenode.PartsSubSetID)
                     return false;

                  //因果１～１６までの情報

                  //因果１チェック
                  if(baseFEnt.LayerID != baseent.LayerID)
                     return false;

                  //因果２チェック
                  if(baseFEnt.PurposeID != baseent.PurposeID)
                     return false;

                  //因果３チェック（FacilityEntity.PenColor）
                  if(baseFEnt.PenColor != baseent.PenColor)
                     return false;

                  //因果４チェック（FacilityEntity.CGColor）
                  if(baseFEnt.CGColor != baseent.CGColor)
                     return false;

                  //因果５チェック（FacilityEntity.PenPattern）
                  if(baseFEnt.PenPattern != baseent.PenPattern)
                     return false;

                  //因果６チェック（FacilityEntity.PenWidth）
                  if(baseFEnt.PenWidth != baseent.PenWidth)
                     return false;

                  //因果７チェック（FacilityEntity.SinglePenWidth）
                  if(baseFEnt.SinglePenWidth != baseent.SinglePenWidth)
                     return false;

                  //因果８チェック（FacilityEntity.SinglePenPattern）
                  if(baseFEnt.SinglePenPattern != baseent.SinglePenPattern)
                     return false;

                  //因果９チェック（FacilityEntity.HatchStyle）
                  if(baseFEnt.HatchStyle != baseent.HatchStyle)
                     return false;

                  //因果１０チェック（FacilityEntity.HatchPitch）
                  if(baseFEnt.HatchPitch != baseent.HatchPitch)
                     return false;

                  //因果１１チェック（FacilityEntity.HatchWidth）
                  if(baseFEnt.HatchWidth != baseent.HatchWidth)
                     return false;

                  //因果１２チェック（FacilityEntity.Paint）
                  if(baseFEnt.Paint != baseent.Paint)
                     return false;

                  //因果１３チェック（FacilityEntity.BaseFloorName）
                  if(baseFEnt.BaseFloorName != baseent.BaseFloorName)
                     return false;

                  //因果１４チェック（FacilityEntity.UnfixedSize）
                  if(baseFEnt.UnfixedSize != baseent.UnfixedSize)
                     return false;

                  //因果１５チェック
                  if(baseFEnt.IsModule != baseent.IsModule)
                     return false;
                  //因果１６チェック
                  if(baseFEnt.ModuleID != baseent.ModuleID)
                     return false;
               }
            }

            // Whether or not an outer entity was found, ask the last chain node for the node on
            // its other side relative to the second-to-last node. A pipe bend there makes the node
            // not separate.
            int b,
            n;
            b = routenodes.Count - 2;
            n = routenodes.Count - 1;
            ContainerNode nextNode = routenodes[n].GetNodeToBranchingNodeOfOtherNodeSide(routenodes[b]);
            if(nextNode != null)
            {
               entity = FindFacilityEntity(nextNode);
               if(entity != null && entity.IsPipeBend())
                     return false;
            }
         }
         // Getting here without a mismatch gives true. This includes the case where no neighbour
         // had a chain of two or more nodes.
         GC.KeepAlive(this);
         return true;
      }


      /// <summary>
      /// ユニバーサルコネクションやスプレーパイプなどの、単独か判定する
      /// </summary>
      private bool IsSeparateSingleNode(ContainerNode node, ContainerNode routeNode)
      {
         // This overload answers false for a null node or a route node.
         if(node == null)
            return false;

         if(node.Movement.IsRoute())
         {
            GC.KeepAlive(this);
            return false;
         }

         // Only nodes that cannot follow, or that are their own main node, are examined. Every
         // other node returns false.
         if(!node.Movement.CanFollow() || object.ReferenceEquals(node.GetMainNode(), node))
         {
            // A false result from the one-argument overload (outer attributes differ, or a pipe
            // bend lies beyond) makes this overload return true.
            if(IsSeparateNode(node))
               return true;
            if(!this.IsSeparateSingleNode(node))
               return true;
            FacilityEntity baseent;
            int i;
            List<ContainerNode> routenodes;

            // For a proxy node, if any surrounding notch node has an entity that shows a single
            // mark, the node counts as separate.
            if(node.Movement.IsProxy())
            {
               routenodes = node.GetAroundNotchNodes();
               if(routenodes != null)
               {
                  for(i = 0; i < routenodes.Count; i ++)
                  {
                     #region 周辺部品で単独マーク表示の機能を持つ部品ノードが存在するか？

                     baseent = FindFacilityEntity(routenodes[i]);
                     if(baseent == null)
                        continue;

                     if(baseent.IsShowSingleMark() == false)
                        continue;

                     GC.KeepAlive(this);
                     return true;
                     #endregion
                  }
               }
            }

            // The node's own entity showing a single mark also makes it separate.
            FacilityEntity entity = this.FindFacilityEntity(node);
            if(entity != null)
            {
               if(entity.IsShowSingleMark())
               {
                  GC.KeepAlive(this);
                  return true;
               }

               // When routeNode is given, the port number it connects to on node is cast to short
               // and checked against the node's shape type. A mismatch makes the node separate.
               if(routeNode != null)
               {
                  int portNo = node.GetPortNo(routeNode);
                  if(!node.IsMatchPortNoForShapeType((short)portNo))
                  {
                     GC.KeepAlive(this);
                     return true;
                  }
               }
            }
         }

         return false;
      }


      /// <summary>
      /// 同一用途のノードかどうかを検査する
      /// </summary>
      private bool IsSamePurposeNode(ContainerNode node)
      {
         // A null node or a route node counts as having the same purpose.
         if(node == null)
         {
            GC.KeepAlive(this);
            return true;
         }

         if(node.Movement.IsRoute())
         {
            GC.KeepAlive(this);
            return true;
         }

         ContainerNode baserpnode;
         // Each non-null neighbour's PurposeID is compared with this node's own PurposeID, and the
         // first difference returns false. The values come from the nodes themselves, not from
         // their entities, unlike the layer check below.
         for(int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i ++)
         {
            baserpnode = node.GetRouteNode(i);
            if(baserpnode == null)
               continue;

            //比較対象ノードによって、用途の比較結果が他方又は自方が変わる
            if(node.PurposeID != baserpnode.PurposeID)
               return false;
         }

         GC.KeepAlive(this);
         return true;
      }


      /// <summary>
      /// 同一レイヤーのノードかどうかを検査する
      /// </summary>
      private bool IsSameLayerIDNode(ContainerNode node)
      {
         if(node == null)
         {
            GC.KeepAlive(this);
            return true;
         }

         if(node.Movement.IsRoute())
         {
            GC.KeepAlive(this);
            return true;
         }

         FacilityEntity baseent;
         // A layerid of 0 means no reference yet, and the first neighbour entity sets it. Only
         // neighbours are compared with each other, not with the node itself. If the first
         // entity's LayerID is 0, the next one becomes the reference: layers 0, 5, 7 give
         // reference 5 and then a mismatch at 7, so false.
         uint layerid = 0;

         ContainerNode baserpnode;
         for(int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i ++)
         {
            baserpnode = node.GetRouteNode(i);
            if(baserpnode == null)
               continue;

            // Neighbours without a facility entity are ignored.
            baseent = FindFacilityEntity(baserpnode);
            if(baseent == null)
               continue;

            if(layerid == 0)
            {
               layerid = baseent.LayerID;
               continue;
            }

            //比較対象ノードによって、レイヤーの比較結果が他方又は自方が変わる
            if(baseent.LayerID != layerid)
               return false;
         }

         GC.KeepAlive(this);
         return true;
      }


      /// <summary>
      /// レイヤーと用途が異なるかどうかを取得する。
      /// </summary>
      private bool IsDifferLayerIDAndPurposeID(ContainerNode baseNode, ContainerNode checkNode, ref uint layerID, ref uint purposeID)
      {
         // The outputs are reset first, so every false return leaves both at 0.
         layerID = 0;
         purposeID = 0;

         if(baseNode == null || checkNode == null)
            return false;

         FacilityEntity baseent = FindFacilityEntity(baseNode);
         if(baseent == null)
            return false;

         // If checkNode has no entity of its own but has exactly one neighbour, that neighbour's
         // entity is used in its place.
         FacilityEntity checkent = this.FindFacilityEntity(checkNode);
         if(checkent == null)
         {
            if(checkNode.ParentNodeCount + checkNode.BranchNodeCount == 1)
               checkent = FindFacilityEntity(checkNode.GetRouteNode(0));

            if(checkent == null)
            {
               GC.KeepAlive(this);
               return false;
            }
         }

         // If both layer and purpose are equal, the result is false. If either differs, the
         // outputs get the base entity's values. For example, layer 4 on both with purposes 2 and
         // 3 gives true, layerID 4 and purposeID 2.
         if(baseent.LayerID == checkent.LayerID && baseent.PurposeID == checkent.PurposeID)
            return false;
         layerID = baseent.LayerID;
         purposeID = baseent.PurposeID;
         GC.KeepAlive(this);
         return true;
      }

      /// <summary>
      /// レイヤーと用途を関知する設定かを取得する。
      /// </summary>
      private bool IsReferLayerInfoForAddEntity(FacilityEntity fent, uint layerID, uint purposeID, FacilityEntity addfent)
      {
         // The decision starts from the layer of addfent. A missing layer, a layer with PurposeID
         // 0, or a purpose that can't be found gives false.
         Layer layer = Database.Layers.FindLayer(addfent.LayerID);
         if(layer != null)
         {
            uint purposeid = layer.PurposeID;
            if(purposeid > 0)
            {
               Purpose purpose = FindEntity(purposeid) as Purpose;

               if(purpose != null)
               {
                  // For an electric purpose, the result is true only when addfent's layer has a
                  // parts subset and the layer named by layerID has none (PartsSubSetID 0).
                  if(purpose.IsElectric())
                  {
                     if(layer.PartsSubSetID != 0 && (Database.Layers.FindLayer(layerID).PartsSubSetID == 0))
                     {
                        GC.KeepAlive(this);
                        return true;
                     }
                  } else if(purpose.IsNoSetting() == false)
                  {
                     // For any other purpose that has a setting, addfent's kind (pipe, duct or
                     // electric) must match the purpose's kind. The result is then true when the
                     // purpose from purposeID is "no setting" or when fent has
                     // EnablePropertyPurpose turned off.
                     if( (addfent.IsPipe() && purpose.IsPipe()) ||
                        (addfent.IsDuct() && purpose.IsDuct()) ||
                         (addfent.IsElectric() && purpose.IsElectric()))
                     {
                        Purpose purposeOrigin = FindEntity(purposeID) as Purpose;
                        if((purposeOrigin != null && purposeOrigin.IsNoSetting()) ||
                           !fent.EnablePropertyPurpose)
                        {
                           GC.KeepAlive(this);
                           return true;
                        }
                     }
                  }
               }
            }
         }

         return false;
      }


      /// <summary>
      /// カットの切断線をパッキンを考慮した寸法を使用するか取得する。
      /// </summary>
      /// <param name="purposeID">用途のID</param>
      /// <param name="packingLength">パッキンの追加寸法</param>
      private bool IsUsePacking(uint purposeID, ref double packingLength)
      {
         // packingLength is filled in before deciding whether packing is used, so callers get a
         // length even when the method returns false.
         packingLength = 0;
         Purpose purpose = FindEntity(purposeID) as Purpose;

         // The forced-width setting overrides the purpose's packing length, with 3.0 passed as the
         // fallback value. Without it, an unknown purpose leaves the length at 0.
         if(Settings.GetBoolean("Facility.CutlengthM.PackingFoeceWidth", false))
         {
            packingLength = Settings.GetDouble("Facility.CutlengthM.PackingWidth", 3.0);
         } else if(purpose != null)
         {
            packingLength = purpose.PackingLength;
         }

         // The decision is made in order: first the purpose-independent setting, then PlanMode
         // (always false), then the purpose's UsePacking flag. An unknown purpose gives false.
         if(Settings.GetBoolean("Facility.CutlengthM.PackingIndependentPurpose", false))
         {
            GC.KeepAlive(this);
            return Settings.GetBoolean("Facility.CutlengthM.UsePacking", false);
         }

         if(Application.PlanMode)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(purpose != null)
         {
            GC.KeepAlive(this);
            return purpose.UsePacking;
         }

         return false;
      }

      /// <summary>
      /// カットの切断線をパッキンを考慮した寸法を使用するか取得する。
      /// </summary>
      /// <param name="purposeID">用途のID</param>
      private bool IsUsePacking(uint purposeID)
      {
         // Same decision order as the overload above, but no length is computed. The purpose is
         // looked up only when neither earlier rule decides.
         if(Settings.GetBoolean("Facility.CutlengthM.PackingIndependentPurpose", false))
         {
            GC.KeepAlive(this);
            return Settings.GetBoolean("Facility.CutlengthM.UsePacking", false);
         }

         if(Application.PlanMode)
         {
            GC.KeepAlive(this);
            return false;
         }

         Purpose purpose = FindEntity(purposeID) as Purpose;
         if(purpose == null)
            return false;

         GC.KeepAlive(this);
         return purpose.UsePacking;
      }


      /// <summary>
      /// ノッチが関係する部品グループか確認する
      /// </summary>
      private bool IsUpdateNotch(List<ContainerNode> notchs, PartsSubSet subset)
      {
         // A null or empty notch list gives false.
         if(notchs == null || notchs.Count == 0)
         {
            GC.KeepAlive(this);
            return false;
         }

         for(int i = 0; i < notchs.Count; i ++)
         {
            // Returns true as soon as the subset's first pipe lists a notch entity's parts folder
            // full ID among its joining methods. A null subset or a subset with no pipes never
            // gives true.
            FacilityEntity fent = FindEntity(notchs[i].ID) as FacilityEntity;
            if(fent != null && subset != null)
            {
               if(subset.Pipes.Count > 0 && subset.Pipes[0].ContainsJoiningMethods(fent.PartsID.FolderFullID))
                  return true;
            }
         }

         GC.KeepAlive(this);
         return false;
      }

      /// <summary>
      /// ノッチが関係する部品グループか確認する
      /// </summary>
      private bool IsUpdateNotch(ContainerNode jointNode, PartsSubSet subset)
      {
         // jointNode is dereferenced directly, so it must be non-null. Only joints on remake size
         // go on to check their surrounding notch nodes.
         if(jointNode.IsOnRemakeSize() == false)
         {
            GC.KeepAlive(this);
            return false;
         }

         bool value = this.IsUpdateNotch(jointNode.GetAroundNotchNodes(), subset);
         GC.KeepAlive(this);
         return value;
      }


      /// <summary>
      /// メインノードがノッチノードと同じかチェックする
      /// </summary>
      private bool IsMainNodeToNotch(ContainerNode mainNode, ContainerNode notchNode)
      {
         // A chain of guards in which any failure returns false. The main node must be a non-route
         // main node that can turn, has an S shape, has more than one neighbour, and whose entity
         // is not a design symbol.
         if(mainNode == null || mainNode.IsRoute())
         {
            GC.KeepAlive(this);
            return false;
         }

         if(!mainNode.IsMainNode())
         {
            GC.KeepAlive(this);
            return false;
         }

         if(!mainNode.Movement.CanTurn())
         {
            GC.KeepAlive(this);
            return false;
         }

         //直線まで形状かどうか。
         if(!mainNode.IsShapeS())
         {
            GC.KeepAlive(this);
            return false;
         }

         if((mainNode.ParentNodeCount + mainNode.BranchNodeCount) == 1)
         {
            GC.KeepAlive(this);
            return false;
         }

         FacilityEntity mainEntity = FindFacilityEntity(mainNode);
         if(mainEntity == null)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(mainEntity.IsDesignSymbol() == true)
         {
            GC.KeepAlive(this);
            return false;
         }

         // An exact type comparison, so subclasses of Joint are rejected. The entity must also
         // have no symbol parts path.
         if(typeof(Joint) != mainEntity.GetType())
         {
            GC.KeepAlive(this);
            return false;
         }

         if(!string.IsNullOrEmpty(mainEntity.GetSymbolPartsPath()))
         {
            GC.KeepAlive(this);
            return false;
         }

         // The notch node must be a non-route, non-main node whose entity is exactly a Joint.
         if(notchNode == null || notchNode.IsRoute() || notchNode.IsMainNode())
         {
            GC.KeepAlive(this);
            return false;
         }

         FacilityEntity notchEntity = this.FindFacilityEntity(notchNode);
         if(notchEntity == null)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(typeof(Joint) != notchEntity.GetType())
         {
            GC.KeepAlive(this);
            return false;
         }

         // The notch entity's port that faces the main node must be of clamp-connect type.
         ChainedItem item = notchEntity.GetChainedItem((short) notchNode.GetPortNo(mainNode));
         if(item == null)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(!item.IsClampConnectType())
         {
            GC.KeepAlive(this);
            return false;
         }

         // Picks the notch's other port: port 1 unless the facing port is 1, in which case port 2.
         // A facing port of 2 checks port 1, and a facing port of 1 checks port 2. If both ports
         // clamp, the result is true.
         int no = 1;
         if(item.No != 1)
            no = 1;
         else
            no = 2;

         ChainedItem nextitem;
         nextitem = notchEntity.GetChainedItem((short) no);
         if(nextitem == null)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(!nextitem.IsClampConnectType())
         {
            GC.KeepAlive(this);
            return false;
         }
         return true;
      }


      /// <summary>
      ///  ChainedItemがsizeを格納した、特定の部品と同じ位置であるか調べる
      /// 
      ///ダクトなど断面の大きさが含まれるノードを、流れ方向へ適切に移動し、整合性を保つ
      /// </summary>
      private bool CheckChainedItem(FacilityEntity entity, ChainedItem item, ChainedItem checkItem)
      {
         // A null argument, an empty or missing checkItem size, or PlanMode gives false, and item
         // is left unchanged.
         if(entity == null || item == null || checkItem == null)
         {
            GC.KeepAlive(this);
            return false;
         }

         if(checkItem.Size == null || checkItem.Size.IsEmpty() || Application.PlanMode)
         {
            GC.KeepAlive(this);
            return false;
         }

         Diffuser difp;
         Chamber chap = entity as Chamber;
         difp = entity as Diffuser;
         // Only Chambers and hood-type Diffusers are adjusted; every other entity falls through to
         // false.
         if(chap != null || (difp != null && difp.IsHood()))
         {
            // Builds a rectangle centred at item.Point with normal item.Vector and sized from
            // checkItem's size. Its edge points are then tested against the entity.
            Rectangle rect = new Rectangle();
            rect.Center = item.Point;
            rect.Normal = item.Vector;
            // For a rectangular duct, the outside width and height are swapped when item's Y axis
            // lies along checkItem's normal, or item's normal along checkItem's Y axis. For
            // example, 400 x 200 becomes width 200 and height 400.
            if(checkItem.Size.IsRectDuctType())
            {
               rect.Width = checkItem.Size.WOutside;
               rect.Height = checkItem.Size.HOutside;

               rect.Vector = item.YVector;
               if(item.YVector.IsParallel(checkItem.Normal) || item.Normal.IsParallel(checkItem.YVector))
               {
                  rect.Width = checkItem.Size.HOutside;
                  rect.Height = checkItem.Size.WOutside;
               }
            } else
            {
               // For other sizes the rectangle is square using Value2, or Value1 when Value2 is
               // near zero. For example, Value1 250 and Value2 0 give 250 x 250.
               rect.Width = checkItem.Size.Value2;
               rect.Height = checkItem.Size.Value2;

               if(Calc.IsNearZero(checkItem.Size.Value2))
               {
                  rect.Width = checkItem.Size.Value1;
                  rect.Height = checkItem.Size.Value1;
               }

               rect.Vector = item.YVector;
            }

            // If a left or right edge point fails the chamber's check, item.Point is replaced by
            // Line.Project on the line from item.Point along rect.Vector and the chamber's centre
            // point. The top and bottom test, along rect.YVector, runs only when left and right
            // pass, so at most one move happens per call.
            if(chap != null)
            {
               if(!chap.CheckChainedItem(rect.Left, item.Vector) ||
                  !chap.CheckChainedItem(rect.Right, item.Vector))
               {
                  Point lnormal = chap.GetCenterPoint(item.Vector);
                  Point lbeforeP;

                  lbeforeP = item.Point + rect.Vector;
                  item.Point = Line.Project(item.Point, lbeforeP, lnormal);
                  GC.KeepAlive(this);
                  return true;
               }

               if(!chap.CheckChainedItem(rect.Top, item.Vector) ||
                  !chap.CheckChainedItem(rect.Bottom, item.Vector))
               {
                  Point normal = chap.GetCenterPoint(item.Vector);
                  Point beforeP;

                  beforeP = item.Point + rect.YVector;
                  item.Point = Line.Project(item.Point, beforeP, normal);
                  GC.KeepAlive(this);
                  return true;
               }

               return false;
            }

            // The diffuser branch follows the chamber's steps. Here a null GetChainedItem at an
            // edge point counts as a failure, and the centre point is taken without a direction.
            if(difp != null)
            {
               if(difp.GetChainedItem(rect.Left, item.Vector) == null ||
                  difp.GetChainedItem(rect.Right, item.Vector) == null)
               {
                  Point lnormal = difp.GetCenterPoint();
                  Point lbeforeP;

                  lbeforeP = item.Point + rect.Vector;
                  item.Point = Line.Project(item.Point, lbeforeP, lnormal);
                  GC.KeepAlive(this);
                  return true;
               }

               if(difp.GetChainedItem(rect.Top, item.Vector) == null ||
                  difp.GetChainedItem(rect.Bottom, item.Vector) == null)
               {
                  Point normal = difp.GetCenterPoint();
                  Point beforeP;

                  beforeP = item.Point + rect.YVector;
                  item.Point = Line.Project(item.Point, beforeP, normal);
                  GC.KeepAlive(this);
                  return true;
               }
            }
         }

         return false;
      }

      /// <summary>
      /// ダクトが水平寸法を移動させるかを確認する
      /// </summary>
      private void CheckDuctJustifySide(FacilityEntity fent, Point baseNormal, ref int vertical, ref int horizontal)
      {
         // Zero outputs mean no flush side. The entity needs ports 1 and 2 with differing sizes
         // before anything else is computed.
         vertical = 0;
         horizontal = 0;
         if(fent != null && fent.ChainedItems != null && fent.ChainedItems.ContainsKey(1) && fent.ChainedItems.ContainsKey(2))
         {
            Size size = fent.ChainedItems[2].Size;
            if(fent.ChainedItems[1].Size != size)
            {
               double width1,
               width2;

               double height1,
               height2;
               Point ydir = new Point(),
               zdir = new Point();

               // When baseNormal is parallel to port 1's normal, Value1 is the width and Value2
               // the height, with height measured along Normal and width along YVector. Otherwise
               // both pairs swap roles.
               if(baseNormal.IsParallel(fent.ChainedItems[1].Normal))
               {
                  width1 = fent.ChainedItems[1].Size.Value1;
                  height1 = fent.ChainedItems[1].Size.Value2;

                  width2 = fent.ChainedItems[2].Size.Value1;
                  height2 = fent.ChainedItems[2].Size.Value2;

                  ydir = fent.ChainedItems[1].Normal;
                  zdir = fent.ChainedItems[1].YVector;
               } else
               {
                  width1 = fent.ChainedItems[1].Size.Value2;
                  height1 = fent.ChainedItems[1].Size.Value1;

                  width2 = fent.ChainedItems[2].Size.Value2;
                  height2 = fent.ChainedItems[2].Size.Value1;

                  ydir = fent.ChainedItems[1].YVector;
                  zdir = fent.ChainedItems[1].Normal;
               }

               // vertical becomes 1 when the "+" edges of both ports line up along port 1's
               // Vector, -1 when the "-" edges do, and stays 0 otherwise. For example, heights 300
               // and 200 with port 2 centred 50 further along ydir put both "+" edges at the same
               // offset, so p2 - p1 lies along Vector and vertical is 1.
               if(height1 != height2)
               {
                  Point p1,
                  p2;

                  p1 = fent.ChainedItems[1].CenterPoint + (ydir * height1 * 0.5);
                  p2 = fent.ChainedItems[2].CenterPoint + (ydir * height2 * 0.5);
                  if((p2 - p1).IsParallel(fent.ChainedItems[1].Vector))
                     vertical = 1;
                  else
                  {
                     p1 = fent.ChainedItems[1].CenterPoint - (ydir * height1 * 0.5);
                     p2 = fent.ChainedItems[2].CenterPoint - (ydir * height2 * 0.5);
                     if((p2 - p1).IsParallel(fent.ChainedItems[1].Vector))
                        vertical = -1;
                  }
               }

               // This compares width1 and width2, which may have been swapped above.
               if(width1 != width2)
               {
                  Point p1,
                  p2;

                  // The same edge test runs along zdir with the widths to set horizontal to 1, -1
                  // or 0.
                  p1 = fent.ChainedItems[1].CenterPoint + (zdir * width1 * 0.5);
                  p2 = fent.ChainedItems[2].CenterPoint + (zdir * width2 * 0.5);
                  if((p2 - p1).IsParallel(fent.ChainedItems[1].Vector))
                     horizontal = 1;
                  else
                  {
                     p1 = fent.ChainedItems[1].CenterPoint - (zdir * width1 * 0.5);
                     p2 = fent.ChainedItems[2].CenterPoint - (zdir * width2 * 0.5);
                     if((p2 - p1).IsParallel(fent.ChainedItems[1].Vector))
                        horizontal = -1;
                  }
               }

               GC.KeepAlive(this);
               return;
            }
         }

         GC.KeepAlive(this);
      }


      /// <summary>
      /// 可撓管などが寸法だし時、角度による突き差し寸法の増減の条件を満たしているかを取得する
      /// </summary>
      private bool IsLapOver(ChainedItem item0, ChainedItem item1, bool validCondition)
      {
         // A null item gives false. In PlanMode, sizes outside the El category use IsLapOver_Plan.
         // Otherwise IsLapOver_Part gets offset 1.0 only when either size is a rectangular duct
         // and validCondition is set.
         bool islapover = false;
         if(item0 != null && item1 != null)
         {
            if(Application.PlanMode && !item0.Size.IsElCategory())
               islapover = item0.IsLapOver_Plan(item1);
            else
            {
               double o = 0.0;
               if(item0.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory())
               {
                  if(validCondition)
                     o = 1.0;
               }
               islapover = item0.IsLapOver_Part(item1, o);
            }
         }

         GC.KeepAlive(this);
         return islapover;
      }

      /// <summary>
      /// 可撓管などが寸法だし時、角度による突き差し寸法の増減の条件を満たしているかを取得する
      /// </summary>
      private bool IsLapOver(ChainedItem item0, ChainedItem item1)
      {
         // Same as the overload above, except that a rectangular duct on either side always uses
         // offset 1.0.
         bool islapover = false;
         if(item0 != null && item1 != null)
         {
            if(Application.PlanMode && !item0.Size.IsElCategory())
               islapover = item0.IsLapOver_Plan(item1);
            else
            {
               double o = 0.0;
               if(item0.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory())
               {
                  o = 1.0;
               }
               islapover = item0.IsLapOver_Part(item1, o);
            }
         }

         GC.KeepAlive(this);
         return islapover;
      }

      /// <summary>
      /// 可撓管などが寸法だし時、角度による突き差し寸法の増減の条件を満たしているかを取得する
      /// </summary>
      private bool IsLapOver(short no0, ContainerNode routenode0, short no1, ContainerNode routenode1)
      {
         if(routenode0 != null && routenode1 != null)
         {
            // Looks up each route node's item for the given port number and uses the two-item
            // overload, so rectangular ducts always get offset 1.0.
            ChainedItem item0 = this.GetChainedItem(routenode0, no0);
            ChainedItem item1 = this.GetChainedItem(routenode1, no1);
            return this.IsLapOver(item0, item1);
         }

         return false;
      }

      /// <summary>
      /// 可撓管などが寸法だし時、角度による突き差し寸法の増減の条件を満たしているかを取得する
      /// </summary>
      private bool IsLapOver(ContainerNode routenode0, ContainerNode routenode1)
      {
         if(routenode0 != null && routenode1 != null)
         {
            // Same as the port-number overload, but uses each route node's default chained item.
            ChainedItem item0 = this.GetChainedItem(routenode0);
            ChainedItem item1 = this.GetChainedItem(routenode1);
            return this.IsLapOver(item0, item1);
         }

         return false;
      }


      /// <summary>
      /// 可撓管などが寸法だし時、大きさの向きを維持する条件を満たしているかを取得する
      /// </summary>
      private bool IsShapeKeepNode(ContainerNode node, ChainedItem item0, ChainedItem item1, bool shapeKeep)
      {
         // True only when shapeKeep is set, the node and both items are present, either size is a
         // rectangular duct, and the node moves flexibly.
         if(shapeKeep && item0 != null && item1 != null && node != null)
         {
            if(item0.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory())
            {
               if(node.Movement.IsFlexible())
               {
                  GC.KeepAlive(this);
                  return true;
               }
            }
         }

         return false;
      }


      /// <summary>
      /// 垂直が調整できる部品かを調べる
      /// </summary>
      private bool CanTilt(ContainerNode node)
      {
         // A null node cannot tilt; otherwise the node's own CanTilt answers.
         if(node != null)
         {
            bool value = node.CanTilt();
            GC.KeepAlive(this);
            return value;
         }

         GC.KeepAlive(this);
         return false;
      }


      /// <summary>
      /// 部品サブセットが変更されたデータが更新対象か確認する
      /// </summary>
      private bool IsUpPartsSubSetID(ContainerNode node, PartsSubSet subset, SizeType origtype)
      {
         string sizeCategory = null;
         // node is dereferenced, so it must be non-null. The subset passed in is reused only when
         // its ID matches the node's subset, and is otherwise looked up.
         if(subset == null || subset.ID != node.PartsSubSetID)
            subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
         sizeCategory = null;
         // The first pipe must give a size category. Sprinkler flex subsets are never updated.
         if(subset != null && subset.Pipes != null && subset.Pipes.Count > 0 && subset.Pipes[0].GetSizeCategory(ref sizeCategory))
         {
            if(subset.IsSprinklerFlex())
            {
               GC.KeepAlive(this);
               return false;
            }

            // True when the category's size type equals origtype, except for spiral duct
            // categories, which give false.
            if(Size.GetSizeType(sizeCategory) == origtype)
            {
               if(Size.IsSpiralDuctCategory(sizeCategory))
               {
                  GC.KeepAlive(this);
                  return false;
               }

               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// サブセットの変更で用途とレイヤーが更新対象か確認する
      /// </summary>
      private bool IsUpPurposeLayer(ContainerNode node, FacilityEntity facilityEntity)
      {
         // A null node gives false. A null facilityEntity is looked up by the node's ID before the
         // checks.
         if(node == null)
            return false;

         if(facilityEntity == null)
         {
            facilityEntity = FindEntity(node.ID) as FacilityEntity;
            if(facilityEntity == null)
            {
               GC.KeepAlive(this);
               return false;
            }
         }

         // Junction nodes qualify only when their entity is exactly a Joint or a Chamber;
         // subclasses are rejected.
         if(node.Movement.IsJunction() && typeof(Joint) != facilityEntity.GetType() && typeof(Chamber) != facilityEntity.GetType())
         {
            GC.KeepAlive(this);
            return false;
         }

         // Entities that report IsInpreMachine or IsPipe_Sprinkler are not updated. Everything
         // else that passes gives true.
         if(facilityEntity.IsInpreMachine())
         {
            GC.KeepAlive(this);
            return false;
         }
         if(facilityEntity.IsPipe_Sprinkler())
         {
            GC.KeepAlive(this);
            return false;
         }

         return true;
      }
      #endregion
   }
}
