/*
 * Collects the lookups that Container's routing code uses on its nodes: output sizes, parts folder
 * paths, joining info, layer IDs, Newhope insulation thickness, maximum cut lengths, port numbers,
 * and the points and vectors of route nodes. Most methods take a ContainerNode and find its
 * FacilityEntity or PartsSubSet through FindFacilityEntity or FindEntity. When a lookup fails they
 * fall back to a default such as null, an empty string, zero, or the input point, instead of
 * throwing. Cut lengths are read from Application.CutLengthSettings first and then from the part's
 * own properties. Geometry helpers work from node.Movement (its line, vectors and origin) and from
 * the chained items (ports) of the entity.
 */
namespace ValleLia.Entities.Facility 
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Forms;
  using ValleLia.Math;
  using ValleLia.Primitives;
  using ValleLia.Shading;
  using ValleLia.Tools;
  using FacilityItems;
  using static ValleLia.Entities.Facility.FacilityEntity;
  using static ValleLia.Application;
  using Line = ValleLia.Math.Line;
  using Point = ValleLia.Math.Point;
  public partial class Container : SystemEntity,IMove,IFireCompartmentRoute
	{
    /// <summary>
    /// Starts from a copy of the top WorkSize entry. The entity's OutSize wins when it is set.
    /// Otherwise the node's parts subset converts the work size, and if that gives nothing the raw
    /// work size is returned. The result is null when the node has no work size and no entity
    /// OutSize.
    /// </summary>
    private Size GetOutSize(ContainerNode node)
    {
      Size returnSize = null;
      if (node != null && node.WorkSize != null && node.WorkSize.Count > 0)
      {
        returnSize = new Size();
        returnSize.Copy(node.WorkSize.Peek());
      }
      // This runs even when no work size was found, so an entity OutSize can still be returned for
      // a node with an empty WorkSize.
      FacilityEntity fent = FindFacilityEntity(node);
      if (fent != null)
      {
        Size size = fent.OutSize;
        if (size != null)
        {
          return size;
        }
      }
      if (returnSize != null)
      {
        // This is reached only when returnSize was built, which means node is non-null here.
        PartsSubSet subset = FindPartsSubSet(node.PartsSubSetID);
        if (subset != null)
        {
          Size outSize = subset.GetOutSize(returnSize);
          if (outSize != null)
          {
            return outSize;
          }
        }
      }
      return returnSize;
    }
    private Size GetPipeTypeOutSize(Size size,ContainerNode node)
    {
      // Only pipe-type sizes are converted. A null size, a missing subset, or a subset whose size
      // category does not map to size type 0 all return the input unchanged.
      if (size != null && size.IsPipeType())
      {
        var subset = FindEntity(node.PartsSubSetID) as PartsSubSet;
        if (subset == null)
        {
          return size;
        }
        if (0 != Size.GetSizeType(subset.GetSizeCategory()))
        {
          return size;
        }
        Size outSize = subset.GetOutSize(size);
        return outSize;

      }
      return size;
    }
    /// <summary>
    /// ag  ~͂́Cp[cp[ڂJ
    /// WwɍsTuZbgP@
    /// </summary>
    /// <param name="subest"></param>
    /// <param name="shapePath"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    private string GetPartsPath(PartsSubSet subest,string shapePath,Size size)
    {
      // A shape path ending in the NewFile\NewParts suffix is returned as it is, with no subset
      // lookup.
      if (shapePath.EndsWith("\\NewFile\\NewParts"))
      {
        return shapePath;
      }
      // Builds two chained items numbered 1 and 2 that carry the same size. The subset resolves
      // the shape path against them, and the FullID of the part it finds is returned. Both subest
      // and shapePath must be non-null.
      ChainedItems chainedItems = new ChainedItems();
      var item =  new ChainedItem();
      item.No = 1;
      item.Size.Copy(size);
      chainedItems.Add(item);
      item = new ChainedItem();
      item.No = 2;
      item.Size.Copy(size);
      chainedItems.Add(item);
      string returnstring =  subest.FindByPath(new PartsID(shapePath), chainedItems).FullID;
      return returnstring;
    }
    /// <summary>
    /// tԂ𓾂B
    /// </summary>
    /// <param name="node">ValleLia.Entities.Facility.ContainerNode</param>
    /// <param name="facilityEntity">ValleLia.Entities.Facility.FacilityEntity</param>
    /// <returns>ti̕啶Łj</returns>
    private string GetFolderFullID(ContainerNode node,FacilityEntity facilityEntity)
    {
      // The passed entity is used when it is given. Otherwise the entity is looked up from the
      // node, and an empty string is returned when neither exists.
      FacilityEntity fe = facilityEntity;
      if (facilityEntity == null)
      {
        fe = FindFacilityEntity(node);
        if (fe == null)
        {
          return "";
        }
      }
      return fe.PartsFolderFullID;
    }
    /// <summary>
    /// ڋGʂ𓾂B
    /// </summary>
    /// <param name="entity"></param>
    /// <returns>ValleLia.Entities.FacilityItems.ChainedItem</returns>
    private ChainedItem GetConnectInfo(FacilityEntity entity)
    {
      // Reads the parts folder from the database cache by the entity's sheet and folder IDs and
      // collects all its joining methods. It picks one with PartsSubSetPipe.GetJoiningMethod and
      // copies its construction, gender and material into a new ChainedItem. The result is null
      // for a null entity, a missing database or cache, an empty method list, or no chosen method.
      if(entity != null)
      {
        if(Database != null)
        {
          if(Database.CachePartsSheets != null)
          {
            var partsFolder = Database.CachePartsSheets.GetPartsFolder(entity.PartsSheetID,entity.PartsFolderID);
            var methods = PartsSubSetPipe.GetAllJointingMethod(partsFolder);
            if (methods != null)
            {
              if (methods.Count > 0)
              {
                PartsSubSetPipeJoiningMethod method;
                method = PartsSubSetPipe.GetJoiningMethod(methods);
                if (method != null)
                {
                  ChainedItem connectInfo;
                  connectInfo = new ChainedItem();
                  connectInfo.ConnectTypeName = method.PipeConstruction;
                  connectInfo.InsertTypeName = method.PipeGender;
                  connectInfo.PipeTypeName = method.PipeMaterial;
                  return connectInfo;
                }
              }
            }
            return null;

          }
        }
      }
      return null;

    }
    /// <summary>
    /// ValleLia.Entities.Facility.ContainerNodeВځA
    /// ɑΉڋGʂ𓾂B
    /// </summary>
    /// <param name="node">ValleLia.Entities.Facility.ContainerNode</param>
    /// <returns>ValleLia.Entities.FacilityItems.ChainedItem</returns>
    private ChainedItem GetConnectInfo(ContainerNode node)
    {
      if(node != null)
      {
        // Only route nodes yield joining info. Any other node, or null, gives null.
        if(node.Movement.IsRoute())
        {
          return GetConnectInfo(FindFacilityEntity(node));
        }
      }
      return null;
    }
    /// <summary>
    /// ValleLia.Entities.Facility.ContainerNodeВځA
    /// ɑΉڋGʂ𓾂B
    /// </summary>
    /// <param name="node">ValleLia.Entities.Facility.ContainerNode</param>
    /// <param name="subset">ValleLia.Entities.Facility.Parts.PartsSubSet</param>
    /// <returns>ValleLia.Entities.FacilityItems.ChainedItem</returns>
    private ChainedItem GetConnectInfo(ContainerNode node, PartsSubSet subset)
    {
      // The passed subset is reused only when its ID matches node.PartsSubSetID. Otherwise it is
      // fetched again by that ID. With a null node the passed subset is used unchanged.
      PartsSubSet subset1 = subset;
      if (node != null)
      {
        if (subset == null || node.PartsSubSetID != subset.ID)
        {
          subset1 = FindEntity(node.PartsSubSetID) as PartsSubSet;
        }
      }
      if (subset1 != null)
      {
        if (subset1.Pipes != null)
        {
          if (subset1.Pipes.Count > 0)
          {
            PartsSubSetPipe pipe;
            PartsSubSetPipe pipe1;
            pipe = subset1.Pipes[0];
            // The first pipe is the default. When there are several, the pipe matching the node's
            // size from GetSize(node, null) replaces it, and the first pipe is kept if none match.
            if (subset1.Pipes.Count > 1)
            {
              pipe1 = subset1.FindPartsSubSetPipe(GetSize(node,null));
              if (pipe1 != null)
              {
                pipe = pipe1;
              }
            }
            PartsSubSetPipeJoiningMethod method;
            // The joining method's construction, gender and material become the three type names,
            // the same mapping the entity overload uses.
            method = pipe.GetJoiningMethod();
            if (method != null)
            {
              ChainedItem connectInfo;
              connectInfo = new ChainedItem();
              connectInfo.ConnectTypeName = method.PipeConstruction;
              connectInfo.InsertTypeName = method.PipeGender;
              connectInfo.PipeTypeName = method.PipeMaterial;
              return connectInfo;
            }
          }
        }
      }
      return null;
    }
    private double GetMinBendLength(FacilityEntity fent)
    {
      if(fent != null)
      {
        // Returns the minimum bend length capped at MaxBendLength, plus NewHopeCollarLength for
        // Newhope bends. Example: a minimum of 300 with a maximum of 250 gives 250, then 250 plus
        // the collar length if the bend is Newhope. The result is 0 for null or non-bend entities.
        if(fent.IsPipeBend())
        {
          PipeBend pipeBend = fent as PipeBend;
          // IsPipeBend can be true for an entity that is not a PipeBend instance, and that case
          // also yields 0.
          if(pipeBend == null)
          {
            return 0d;
          }
          double minBendLength = pipeBend.GetMinBendLength();
          if(minBendLength > pipeBend.MaxBendLength)
          {
            minBendLength = pipeBend.MaxBendLength;
          }
          minBendLength = (pipeBend.IsNewhope() ? Pipe.NewHopeCollarLength : 0.0) + minBendLength;
          return minBendLength;
        }
      }
      return 0;
    }
    private uint GetLayerID(uint connectID)
    {
      // Returns 0 when the ID does not resolve to a FacilityEntity.
      FacilityEntity fens = FindEntity(connectID) as FacilityEntity;
      if(fens != null)
      {
        return fens.LayerID;
      }
      return 0;
    }
    private uint GetLayerID(ContainerNode node,FacilityEntity facilityEntity)
    {
      // Follows the same resolution as GetFolderFullID, but with 0 as the fallback layer.
      FacilityEntity fe = facilityEntity;
      if(facilityEntity == null)
      {
        fe = FindFacilityEntity(node);
        if(fe == null)
        {
          return 0;
        }
      }
      return fe.LayerID;
    }
    /// <summary>
    /// bĝ^IDtւ̃pX𓾂B
    /// </summary>
    /// <param name="node"></param>
    /// <param name="facilityEntity"></param>
    /// <returns></returns>
    private string GetRouteFolderFullID(ContainerNode node)
    {
      // Passes a null entity, so the entity is always looked up from the node.
      return GetRouteFolderFullID(node,null);
    }
    private string GetRouteFolderFullID(ContainerNode node,FacilityEntity facilityEntity)
    {
      if(node == null)
      {
        // Debug.Assert(false) flags a null node in debug builds. Release builds just return an
        // empty string.
        System.Diagnostics.Debug.Assert(false);
        return "";
      }
      FacilityEntity fe = facilityEntity;
      if(facilityEntity == null)
      {
        fe = FindFacilityEntity(node);
        if(fe == null)
        {
          return "";
        }
      }
      return fe.PartsFolderFullID;
    }
    /// <summary>
    /// bg̐̂p IDtւ̃pX𓾂B
    /// </summary>
    /// <param name="node"></param>
    /// <param name="subset"></param>
    /// <returns></returns>
    private string GetRouteFolderFullID(ContainerNode node,FacilityEntity facilityEntity,PartsSubSet subset)
    {
      if(node == null)
      {
        System.Diagnostics.Debug.Assert(false);
        return "";
      }
      // For nodes with the remake attribute or an ID of 0, the folder comes from the subset's pipe
      // folder for the node's current size. Otherwise, or when no subset is found, it comes from
      // the entity's PartsFolderFullID through the two-argument overload.
      if(node.IsOnRemakeAttribute() == true || node.ID == 0)
      {

        var pssize = GetSize(node,facilityEntity);
        if(subset != null)
        {
          // The passed subset is used only when it is the node's own subset. Otherwise the subset
          // is looked up by PartsSubSetID.
          if(subset.ID == node.PartsSubSetID)
          {
            return subset.GetPipeFolderFullID(pssize);
          }
        }
        var pss = base.FindEntity(node.PartsSubSetID) as PartsSubSet;
        if(pss != null)
        {
          return pss.GetPipeFolderFullID(pssize);
        }
      }
      return GetRouteFolderFullID(node,facilityEntity);
    }
    /// <summary>
    /// Xbĝ̐̂p ValleLia.Entities.FacilityItems.ChainedItemsD𓾂B
    /// </summary>
    /// <param name="neckRouteNode">ValleLia.Entities.Facility.ContainerNode</param>
    /// <param name="chamberNode">ValleLia.Entities.Facility.ContainerNode</param>
    /// <returns>ValleLia.Entities.FacilityItems.ChainedItemsD</returns>
    private ChainedItem GetNeckChainedItem(ContainerNode neckRouteNode,ContainerNode chamberNode)
    {
      FacilityEntity entity = null;
      ChainedItem chainedItem = null;
      FacilityEntity entityNeck = null;
      entity = null;
      if (neckRouteNode != null)
      {
        // A saved neck route (nonzero ID) must pass IsNeck with an entity, or null is returned.
        // With a chamber, the neck's port kOne is taken when the chamber is the route's parent,
        // and port kTwo otherwise. Without a chamber, a diffuser is searched at the parent-side
        // main node, then at the branch-side one.
        if(neckRouteNode.ID != kZero)
        {
          entityNeck = null;
          if(IsNeck(neckRouteNode,ref entityNeck))
          {
            if(entityNeck != null)
            {
              if(chamberNode != null)
              {
                if(object.ReferenceEquals(neckRouteNode.Parent,chamberNode))
                {
                  chainedItem = entityNeck.GetChainedItem(kOne);
                }
                else
                {
                  chainedItem = entityNeck.GetChainedItem(kTwo);
                }
                // If the route runs opposite to the neck entity's vector, the port's vector is
                // multiplied by -kOne. This changes the item that GetChainedItem returned in
                // place.
                Point paraVal = -entityNeck.Vector;
                Point paraVal1 = neckRouteNode.Movement.Vector;
                if (true == paraVal1.IsSameDirection(paraVal))
                {
                  chainedItem.Vector *= -kOne;
                }
              }
              else
              {
                entity = FindFacilityEntity(neckRouteNode.GetMainNodeOfParentSide());
                if(entity == null || entity.IsDiffuser() == false)
                {
                  entity = FindFacilityEntity(neckRouteNode.GetMainNodeOfBranchSide());
                }
              }
            }
            else
            {
              return null;
            }
          }
          else
          {
            return null;
          }
        }
        else
        {
          // An unsaved route (ID kZero) has no neck entity. With a chamber, the entity is taken
          // from the node reached toward the branching node on the side away from the chamber.
          if (chamberNode != null)
          {
            entity = FindFacilityEntity(neckRouteNode.GetNodeToBranchingNodeOfOtherNodeSide(chamberNode));
          }
          else
          {
            entity = FindFacilityEntity(neckRouteNode.GetMainNodeOfParentSide());
            if (entity == null || true != entity.IsDiffuser())
            {
              entity = FindFacilityEntity(neckRouteNode.GetMainNodeOfBranchSide());
            }
          }
        }
      }
      // Fallback path: only a diffuser's port kOne is accepted, and only when it is parallel to
      // the route's vector. A null route node leaves entity null, so null is returned.
      if (chainedItem == null)
      {
        if (entity != null)
        {
          if (entity.IsDiffuser())
          {
            chainedItem = entity.GetChainedItem(kOne);
            if (chainedItem != null)
            {
              if (true != chainedItem.Vector.IsParallel(neckRouteNode.Movement.Vector))
              {
                chainedItem = null;
              }
            }
          }
        }
      }
      return chainedItem;
    }
    private ChainedItem GetNeckChainedItem(ContainerNode routenode, ref PartsID partsID)
    {
      // Checks the parent side first, then branch 0. The first port whose connect type is a circle
      // or rectangular neck wins. partsID is set to the matching duct neck folder in the entity's
      // parts language, and a new ChainedItem built from that port is returned. When nothing
      // matches, partsID is left null; for a null route node it is left untouched.
      if (routenode != null)
      {
        partsID = null;
        ChainedItem chainedItem;
        FacilityEntity neckEntity;
        FacilityEntity fentP = FindFacilityEntity(routenode.Parent);
        chainedItem = GetChainedItem(routenode.Parent, routenode, fentP);
        if (chainedItem != null)
        {
          if (fentP != null)
          {
            if (chainedItem.IsCircleNeckConnectType())
            {
              partsID = PartsID.GetDuctCircleNeckFolderPartsID(fentP.PartsID.GetPartsLanguage());
              return new ChainedItem(chainedItem);
            }
            if (chainedItem.IsRectNeckConnectType())
            {
              partsID = PartsID.GetDuctRectNeckFolderPartsID(fentP.PartsID.GetPartsLanguage());
              return new ChainedItem(chainedItem);
            }
          }
        }
        neckEntity = FindFacilityEntity(routenode.get_Branch(0));
        chainedItem = GetChainedItem(routenode.get_Branch(0), routenode, neckEntity);
        if (chainedItem != null)
        {
          if (neckEntity != null)
          {
            if (chainedItem.IsCircleNeckConnectType())
            {
              partsID = PartsID.GetDuctCircleNeckFolderPartsID(neckEntity.PartsID.GetPartsLanguage());
              return new ChainedItem(chainedItem);
            }
            if (chainedItem.IsRectNeckConnectType())
            {
              partsID = PartsID.GetDuctRectNeckFolderPartsID(neckEntity.PartsID.GetPartsLanguage());
              return new ChainedItem(chainedItem);
            }
          }
        }
      }
      return null;
    }
    /// <summary>
    /// jĂ̒ljught𓾂B
    /// </summary>
    /// <param name="routeNode1"></param>
    /// <param name="routeNode2"></param>
    /// <param name="facilityEntity"></param>
    /// <param name="subset"></param>
    /// <param name="addLengh"></param>
    /// <returns></returns>
    private double GetNewhopeInsulationThickness(ContainerNode routeNode1,ContainerNode routeNode2,FacilityEntity facilityEntity,PartsSubSet subset,double addLengh)
    {
      FacilityEntity fe = facilityEntity;
      // Entities are searched in order: the given entity, then node 1, then node 2, for the first
      // Newhope (pre-insulated) one. fe may still end up not Newhope.
      if(facilityEntity == null || facilityEntity.IsNewhope() == false)
      {
        if(routeNode1 != null)
        {
          fe = FindFacilityEntity(routeNode1);
          if(fe == null || fe.IsNewhope() == false)
          {
            if(routeNode2 != null)
            {
              fe = FindFacilityEntity(routeNode2);
            }
          }

        }
      }
      if (fe != null)
      {
        // The entity's own thickness is used only when fe is Newhope and at least one non-null
        // node lacks the remake attribute. Example: a thickness of 25 with addLengh 5 returns 30.
        if ((routeNode1 != null && routeNode1.IsOnRemakeAttribute() != true) || (routeNode2 != null && routeNode2.IsOnRemakeAttribute() != true))
        {
          if (fe.IsNewhope() == true)
          {
            return fe.InsulationThickness + addLengh;
          }
        }
      }
      // Otherwise the thickness comes from routeNode1's subset when its first pipe is Newhope. It
      // is computed from the node's top work size or, failing that, from the entity's Size, and
      // addLengh is added. All other cases return 0.
      if (routeNode1 != null)
      {
        if(subset == null || routeNode1.PartsSubSetID != subset.ID)
        {
          subset = FindEntity(routeNode1.PartsSubSetID) as PartsSubSet;
        }        
        if(subset != null)
        {
          if(subset.Pipes != null)
          {
            if(subset.Pipes.Count > 0)
            {
              if(subset.Pipes[0].IsNewhope() == true)
              {
                if(routeNode1.WorkSize != null)
                {
                  if(routeNode1.WorkSize.Count > 0)
                  {
                    return subset.Pipes[0].GetNewhopeInsulationThickness(routeNode1.WorkSize.Peek()) + addLengh;
                  }
                }
                if(fe != null)
                {
                  if(fe.Size != null)
                  {
                    return subset.Pipes[0].GetNewhopeInsulationThickness(fe.Size) + addLengh;
                  }
                }
              }
            }
          }
        }
      }
      return 0;
    }
    /// <summary>
    /// bg̐,͂嗃Xp[𓾂B
    /// </summary>
    /// <param name="partsPath"></param>
    /// <param name="pipeInsert"></param>
    /// <returns></returns>
    private double GetMaximumLength(string partsPath,ref double pipeInsert)
    {
      // pipeInsert is reset first, so it reads 0 on every early return.
      pipeInsert = 0;
      // A configured cut length for the path wins. If it is 0, 定尺長さ is read as it is, or else
      // コイル長さ is multiplied by 1000. Example: a coil length of "50" gives 50000.
      double maximumLength = Application.CutLengthSettings.get_Length(partsPath);
      // The item is fetched even when a configured length exists, because the insertion allowance
      // below still needs it.
      var item = GetPartsItem(partsPath);
      if(maximumLength == 0.0)
      {
        if(item == null)
        {
          return maximumLength;
        }
        string sParameter;
        double dMulti = 1;
        sParameter = item.GetPropertyValue("定尺長さ");
        if (string.IsNullOrEmpty(sParameter))
        {
          sParameter = item.GetPropertyValue("コイル長さ");
          dMulti = 1000;
        }
        if (!string.IsNullOrEmpty(sParameter))
        {
          maximumLength = StringConvert.ToDouble(sParameter) * dMulti;
        }
      }
      if (item == null)
      {
        // With no parts item, the length is returned and pipeInsert stays 0.
        return maximumLength;
      }
      string s;
      // Sums the 差込み代 properties suffixed by a circled digit, for i from kOne up to but not
      // including kThree, picking the digit at index i - kOne. Example: values of "30" and "40"
      // give 70.
      for (int i = kOne; i < kThree; i++)
      {
        s = item.GetPropertyValue("差込み代" + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[i - kOne].ToString());
        if (string.IsNullOrEmpty(s) == false)
        {
          double d = pipeInsert;
          pipeInsert = StringConvert.ToDouble(s) + d;
        }
      }
      // When the numbered allowances give a total of 0, the unnumbered 差込み代 is used and doubled.
      // Example: "25" gives 50.
      if (pipeInsert == 0)
      {
        s = item.GetPropertyValue("差込み代");
        if (string.IsNullOrEmpty(s) == false)
        {
          pipeInsert = StringConvert.ToDouble(s) * 2;
        }
      }
      return maximumLength;
    }
    private double GetMaximumLength(string partsPath)
    {
      string sParameter;      
      // Same lookup as the overload with pipeInsert, but without insertion allowances. It returns
      // 0.0 when there is no setting and no parts item.
      double maximumLength = Application.CutLengthSettings.get_Length(partsPath);
      if (maximumLength == 0.0)
      {
        var item = GetPartsItem(partsPath);
        if (item == null)
        {
          return 0.0;
        }
        double dMulti = 1;
        sParameter = item.GetPropertyValue("定尺長さ");
        if (string.IsNullOrEmpty(sParameter))
        {
          sParameter = item.GetPropertyValue("コイル長さ");
          dMulti = 1000;
        }
        if (!string.IsNullOrEmpty(sParameter))
        {
          maximumLength = StringConvert.ToDouble(sParameter) * dMulti;
        }
      }
      return maximumLength;
    }
    /// <summary>
    /// ValleLia.Entities.Facility.FacilityEntityʂ𓾂B
    /// </summary>
    /// <param name="facilityEntity">ValleLia.Entities.Facility.FacilityEntity</param>
    /// <param name="pipeInsert">Xp[</param>
    /// <returns>͂嗃Xp[</returns>
    private double GetMaximumLength(FacilityEntity facilityEntity, ref double pipeInsert)
    {
      double length;
      short i;
      string s = null;
      // Insertion allowances are computed before any length source is tried, so pipeInsert is set
      // even when the length comes from the settings.
      pipeInsert = 0;
      if (facilityEntity == null)
      {
        return 0;
      }
      string parameterString = null;
      for (i = kOne; i < kThree; i++)
      {
        if (facilityEntity.TryGetPropertyValue("差込み代" + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[i - kOne].ToString(), ref parameterString))
        {
          double d = pipeInsert;
          pipeInsert = StringConvert.ToDouble(parameterString) + d;
        }
      }
      if (pipeInsert == 0 && facilityEntity.TryGetPropertyValue("差込み代", ref parameterString))
      {
        pipeInsert = StringConvert.ToDouble(parameterString) * 2;
      }
      // Length sources are tried in this order: settings by the parts FullID, then the option
      // cut-length key for route pipes, then the 定尺長さ or コイル長さ properties.
      length = Application.CutLengthSettings.get_Length(facilityEntity.PartsID.FullID);
      if (length > 0)
      {
        return length;
      }
      string optionKey;
      if (facilityEntity.IsRoute() && facilityEntity.IsPipe())
      {
        optionKey = facilityEntity.GetOptionCutLengthKey();
        double optionLength = Application.CutLengthSettings.get_Length(optionKey);
        if (optionLength > 0)
        {
          return optionLength;
        }
      }
      double dMulti = 1D;
      s = "";
      // If neither property is found, s stays empty and the settings value from above, which is
      // not positive here, is returned.
      if (facilityEntity.TryGetPropertyValue("定尺長さ", ref s) == false)
      {
        if (facilityEntity.TryGetPropertyValue("コイル長さ", ref s) == true)
        {
          // As in the other overloads, the coil value is scaled by 1000 and the standard length is
          // not.
          dMulti = 1000D;
        }
      }
      if (string.IsNullOrEmpty(s) == false)
      {
        length = StringConvert.ToDouble(s) * dMulti;
      }
      return length;
    }
    /// <summary>
    /// ValleLia.Entities.Facility.FacilityEntityʂ𓾂B
    /// </summary>
    /// <param name="facilityEntity">ValleLia.Entities.Facility.FacilityEntity</param>
    /// <returns>͂嗃Xp[</returns>
    private double GetMaximumLength(FacilityEntity facilityEntity)
    {
      if (facilityEntity == null)
      {
        return 0;
      }
      string sParameter;
      // Same order as the pipeInsert overload, but with no allowance and no option-key step.
      double maximumLength = Application.CutLengthSettings.get_Length(facilityEntity.PartsID.FullID);
      if (maximumLength > 0)
      {
        return maximumLength;
      }
      double dMulti = 1;
      sParameter = facilityEntity.GetPropertyValue("定尺長さ");
      if (string.IsNullOrEmpty(sParameter))
      {
        sParameter = facilityEntity.GetPropertyValue("コイル長さ");
        dMulti = 1000;
      }
      if (!string.IsNullOrEmpty(sParameter))
      {
        maximumLength = StringConvert.ToDouble(sParameter) * dMulti;
      }
      return maximumLength;
    }
    /// <summary>
    /// hX̎gpł,͂嗃Xp[𓾂B
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private double GetDuctJointMaximumLength(ContainerNode node)
    {
       var sParameter = "";
      // Only 定尺長さ is read, through GetParameter, with no coil fallback and no scaling. 1820 is
      // returned when the entity is missing or the parameter is absent or empty.
      FacilityEntity facilityEntity = FindFacilityEntity(node);
      if (facilityEntity == null)
      {
        return 1820;
      }
      sParameter = null;
      if (facilityEntity.GetParameter("定尺長さ", ref sParameter))
      {
        if (string.IsNullOrEmpty(sParameter) == false)
        {
          return StringConvert.ToDouble(sParameter);
        }
      }
      return 1820;
    }
    /// <summary>
    /// bȄ̐Vex[yʔԍ𓾂B
    // bȄꍇeپ[yʔԍ[Õ[yʔԍĂ
    /// </summary>
    /// <param name="node">ValleLia.Entities.Facility.ContainerNode</param>
    /// <returns>[yʔԍ</returns>
    private short GetParentPortNo(ContainerNode node)
    {
      // Uses the parent port number when the node has a parent, otherwise the first branch port,
      // otherwise 0. node must be non-null.
      if(node.Parent != null)
      {
        return node.PortNo.Parent;
      }
      if(node.PortNo.Branches.Count > 0)
      {
        return node.PortNo[0];
      }
      return 0;
    }
    /// <summary>
    /// pC𓾂ۂVex[yʔԍ
    /// </summary>
    /// <param name="node">ValleLia.Entities.Facility.ContainerNode</param>
    /// <returns>[yʔԍ</returns>
    private short GetFindPortNo(ContainerNode node)
    {
      // Same as GetParentPortNo, except that a node with the reverse flag set always gives 0.
      if(node.Movement.ReverseFlag == true)
      {
        return 0;
      }
      if(node.Parent != null)
      {
        return node.PortNo.Parent;
      }
      if(node.PortNo.Branches.Count > 0)
      {
        return node.PortNo[0];
      }
      return 0;
    }
    /// <summary>
    /// bȄ̃[gƂȎx炷XeۂĕԂ
    /// </summary>
    /// <param name="node"></param>
    /// <param name="routenode"></param>
    /// <returns></returns>
    private Point GetRouteNodeVector(ContainerNode node,ContainerNode routenode)
    {
      // Uses the lower vector when node is on routenode's parent side and the upper vector
      // otherwise. GetRouteNodePoint uses the same rule with the line's S and E points.
      if(routenode.IsParentSide(node))
      {
        return routenode.Movement.LowerVector;
      }
      return routenode.Movement.UpperVector;
    }    
    private bool GetRouteNodeVector(List<ContainerNode> nodelist,ref Point vector)
    {
      int routeSubscript;
      int parentSubscript;
      Point point = Point.Empty;
      vector = point;
      // Needs at least two nodes. A route at the front takes precedence and is read from the side
      // of node 1. Otherwise a route at the end is read from the side of the next-to-last node. If
      // neither end is a route, it returns false with Point.Empty.
      if(nodelist != null)
      {
        if(nodelist.Count > 1)
        {
          if(nodelist[0].Movement.IsRoute())
          {
            Point paraVal = GetRouteNodeVector(nodelist[kOne],nodelist[0]);
            vector = paraVal;
            return true;
          }
          if (nodelist[nodelist.Count - kOne].Movement.IsRoute())
          {
            routeSubscript = nodelist.Count - kOne;
            parentSubscript = nodelist.Count - kTwo;
            Point paraVal = GetRouteNodeVector(nodelist[parentSubscript],nodelist[routeSubscript]);
            vector = paraVal;
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// obcʒoxɕϊ|C𓾂B
    /// route͒vf̎ÔƂȎ̂̂胊^ĕԂ
    /// </summary>
    /// <param name="node">ۂ̃XeƂȎ̗̎Ձ@( ۂ̃vf̎Ձ@)</param>
    /// <param name="routenode">ۂXepĈ̂</param>
    /// <returns></returns>
    private Point GetRouteNodePoint(ContainerNode node, ContainerNode routenode)
    {
      // Returns the start of the route's line when node is on its parent side, and the end
      // otherwise.
      if(routenode.IsParentSide(node))
      {
        return routenode.Movement.GetLine().S;
      }
      return routenode.Movement.GetLine().E;
    }
    /// <summary>
    /// Ȃ[gƂȎ̂̌ʒu𓾂
    /// ĂȂ̂̕ꍇAStart,Endƈقʒu𓾂
    /// </summary>
    /// <param name="node">routesideȃwb_[ƂȎ̖{@OևڑڑʂƂ</param>
    /// <param name="routenode">[gƂXe</param>
    /// <returns>\ʂ</returns>
    private Point GetRouteNodePointNoPacking(ContainerNode node,ContainerNode routenode)
    {
      ContainerNode paraNode = node.GetMainNode();
      // Only a saved proxy main node of shape type "S" takes the port point from its entity. It
      // uses port kOne when its kOne-side route node is routenode, and port kTwo otherwise. Every
      // other case falls back to the line end from GetRouteNodePoint.
      if(paraNode.Movement.IsProxy())
      {
        string paraStr = "S";
        if(paraNode.ShapeType == paraStr)
        {
          if(paraNode.ID != 0)
          {
            short paraShrt;
            if(ReferenceEquals(paraNode.GetRouteNodeOfPortNoSide(kOne),routenode) == false)
            {
              paraShrt = kTwo;
            }
            else
            {
              paraShrt = kOne;
            }
            var paraFent = FindFacilityEntity(paraNode.ID);
            if(paraFent != null)
            {
              if(paraFent.GetChainedItem(paraShrt) != null)
              {
                return paraFent.GetChainedItem(paraShrt).Point;
              }
            }
          }
        }
      }
      return GetRouteNodePoint(node,routenode);
    }
    /// <summary>
    /// Ω^bgExpandECۂ̗_𓾂
    /// </summary>
    /// <param name="routeNode">route̓bgtߐXC</param>
    /// <param name="point">T_@뉽TꍇͤԂ@IݕԂȂ</param>
    /// <returns></returns>
    private Point GetFarWedgePoint(ContainerNode routeNode,Point point)
    {
      if(routeNode == null)
      {
        return point;
      }
      int count;
      Point rpoint;
      Line usline = routeNode.Movement.GetLine();
      rpoint = point;
      // Branch 0 is skipped, and only branches from index 1 onward are checked. Each endpoint
      // farther from point than the current best replaces it. Example: from (0,0,0), a wedge line
      // (1,0,0)-(3,0,0) makes (3,0,0) the result. With no usable branches, point itself is
      // returned.
      for(count = 1;count < routeNode.BranchNodeCount;count++)
      {
        var setLine = GetWedgeLine(routeNode.get_Branch(count),usline);
        // Wedge lines whose two ends nearly coincide are ignored.
        if(setLine.S.IsNear(setLine.E) == false)
        {
          if(setLine.S.Distance(point) > rpoint.Distance(point))
          {
            rpoint = setLine.S;
          }
          if(setLine.E.Distance(point) > rpoint.Distance(point))
          {
            rpoint = setLine.E;
          }

        }
      }

      return rpoint;
    }
    /// <summary>
    /// ύ׎̖ʒPxN
    /// </summary>
    /// <param name="route0"></param>
    /// <param name="route1"></param>
    /// <param name="retVector"></param>
    /// <returns></returns>
    private bool GetWorkSurface(ContainerNode route0,ContainerNode route1,ref Point retVector)
    {
      bool ret = true;
      Point cross;
      Point unitVector;
      Point vector0 = Point.ZVector;
      // The default is the Z vector with a return value of true. This holds for null nodes,
      // parallel routes, and normals that are not horizontal.
      retVector = vector0;
      if (route0 != null && route1 != null)
      {
        var vector1 = route1.Movement.Vector;
        var vector2 = route0.Movement.Vector;
        if (false == vector2.IsParallel(vector1))
        {
          var nextvector = route1.Movement.Vector;
          // Takes the cross product of the two route directions and normalizes it. It is accepted
          // only when its Z is near zero, which means both routes lie in a vertical plane. In that
          // case the method returns false with that normal.
          cross = Point.Cross(route0.Movement.Vector,nextvector);
          unitVector = cross.UnitVector();
          if (Calc.IsNearZero(unitVector.Z))
          {
            retVector = unitVector;
            ret = false;
          }
        }
      }
      return ret;
    }
    /// <summary>
    /// bg̎ȊOɂꍇɁAڑ̂ߏɂv
    /// ~₷悤LOFɐ
    /// </summary>
    /// <param name="routeNode">bg</param>
    /// <param name="node">wbX</param>
    /// <param name="planMode">[h</param>
    /// <returns></returns>
    private Point GetLockedFlangeVector(ContainerNode routeNode,ContainerNode node,bool planMode)
    {
      ChainedItem chainItem;
      List<ContainerNode> nodelist;
      ChainedItem chainItem1;
      Point point = new Point(0,0,0);
      // Plan mode always gets the zero vector.
      if (true == planMode)
      {
        return point;
      }
      if (routeNode != null)
      {
        if (node != null)
        {
          // Walks from routeNode toward node and takes the port between the first two nodes. The
          // port on nodelist[0] facing the opposite way must also be a rectangular duct. The
          // result is the offset from the first port's point to where its Project maps the second
          // port's point. Any failed step gives the zero vector.
          nodelist = routeNode.GetNodesToRouteOrMainNodeOfNodeSide(node);
          if (nodelist != null)
          {
            if (nodelist.Count > 1)
            {
              chainItem = GetChainedItem(nodelist[1],nodelist[0]);
              if (chainItem != null)
              {
                Size size;
                size = chainItem.Size;
                if (size != null)
                {
                  if (true == size.IsRectDuctCategory())
                  {
                    Point paraVal = -chainItem.Vector;
                    chainItem1 = GetChainedItem(nodelist[0],paraVal);
                    if (chainItem1 != null)
                    {
                      size = chainItem1.Size;
                      if (size != null)
                      {
                        if (size.IsRectDuctCategory())
                        {
                          return chainItem.Project(chainItem1.Point) - chainItem.Point;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return point;
    }
    private Point GetLockedFlangeVector(ContainerNode routeNode,ContainerNode node)
    {
      // Reads the plan mode from the application instead of taking it from the caller.
      return GetLockedFlangeVector(routeNode,node,ValleLia.Application.PlanMode);
    }
    /// <summary>
    /// dgbĝPʎ̼_𓾂
    /// </summary>
    /// <param name="wedgenode">WedgePIC</param>
    /// <param name="facilityEntity">ValleLia.Entities.Facility.FacilityEntity</param>
    /// <param name="viewport">ValleLia.Drawing.Viewport</param>
    /// <param name="point">Raw𓾂̈</param>
    /// <returns>܂:true,܂::false</returns>
    private bool GetExpandOrignPointAndSingleCheck(ContainerNode wedgenode,FacilityEntity facilityEntity,Viewport viewport,ref Point point)
    {
      if (viewport != null)
      {
        // Works only in plan mode with a viewport and when the wedge node's parts can change. The
        // entity comes from the argument, else from the saved wedge node, else from its parent
        // route node, and the method returns false if none is found.
        if (true == ValleLia.Application.PlanMode)
        {
          if (false == wedgenode.Movement.CanChangeParts())
          {
            return false;
          }
          FacilityEntity fent = facilityEntity;
          if (facilityEntity == null)
          {
            if (wedgenode.ID != 0)
            {
              fent = FindFacilityEntity(wedgenode);
            }
            if (fent == null)
            {
              ContainerNode routenode = wedgenode.GetWedgeParentRouteNode();
              fent = FindFacilityEntity(routenode);
              if (fent == null)
              {
                return false;
              }
            }
          }
          // Only an entity drawn single in this viewport but not at real size gets its expanded
          // origin written to point. All other cases return false and leave point unchanged.
          if (fent.IsSingle(viewport.ID) == true && fent.IsRealSizeSingle(viewport) == false)
          {
            Point paraPt = GetExpandOrignPoint(wedgenode);
            point = paraPt;
            return true;
          }
        }
      }
      return false;
    }
    private int GetNo(ContainerNode routenode,ContainerNode node)
    {
      // Returns 1 when routenode reports node as its parent, and 2 otherwise.
      if(routenode.IsParent(node) == true)
      {
        return 1;
      }
      return 2;
    }
    /// <summary>
    /// tԂ̒𓾂B
    /// </summary>
    /// <param name="node">g̊OԂSide̒[ɗnXN𖞂XÔhpwb_[Xe</param>
    /// <param name="subnode">g̊OԂSide̒[ɗnXN𖞂XÔhpwb_[ȊȂ0(Őݒ肵QȂ) sideĂ</param>
    /// <returns></returns>
    private double GetReverseRouteEntityLength(ContainerNode node,ContainerNode subnode)
    {
      DuctParts ducts;
      ChainedItem chainitem;
      double length;
      FacilityEntity entity;
      string parameterString = null;
      if (node != null)
      {
        if (subnode != null)
        {
          entity = FindFacilityEntity(node);
          if (entity == null)
          {
            return 0;
          }
          ducts = entity as DuctParts;
          if (ducts == null)
          {
            return 0;
          }
          if (false == ducts.IsReverseRouteEntity())
          {
            return 0;
          }
          parameterString = null;
          if (ducts.GetParameter("Length", ref parameterString))
          {
            if (false == ducts.IsSingleHideHopper(base.CurrentViewportID))
            {
              // Half the Length is returned positive when the port between node and subnode has
              // near-zero length, and negative otherwise. Example: a Length of "400" gives 200 or
              // -200.
              length = StringConvert.ToDouble(parameterString) * 0.5;
              chainitem = GetChainedItem(node,subnode);
              if (chainitem != null)
              {
                if (Calc.IsNearZero(chainitem.Length))
                {
                  return length;
                }
              }
              return -length;
            }
          }
        }
      }
      return 0;
    }
    /// <summary>
    /// 反転ルート要素（ルート上に逆向きに置くダクト部材）の原点を得る。
    /// 反転ルート要素なら接続口1と2の中点、それ以外は point をそのまま返す。
    /// </summary>
    private Point GetReverseRouteEntityOrignPoint(FacilityEntity entity, Point point)
    {
      DuctParts ducts = entity as DuctParts;
      if (ducts != null && ducts.IsReverseRouteEntity())
      {
        ChainedItem item1 = ducts.get_ChainedItem(1);
        ChainedItem item2 = ducts.get_ChainedItem(2);
        // Both ports must exist to form the midpoint. Otherwise the given point is kept.
        if (item1 != null && item2 != null)
        {
          return (item1.Point + item2.Point) * 0.5;
        }
      }
      return point;
    }
    private Point GetReverseRouteEntityOrignPoint(ContainerNode node, Point point)
    {
      // Null or unsaved nodes have no entity to adjust, so point passes through unchanged.
      if (node == null || node.ID == 0)
      {
        return point;
      }
      return GetReverseRouteEntityOrignPoint(FindFacilityEntity(node), point);
    }
    private double GetReverseRouteEntityLength(List<ContainerNode> list)
    {
      double length;
      int count;
      int second;
      if (list != null)
      {
        // Uses the last node as the entity node and the one before it as subnode. Lists shorter
        // than two give 0.
        if (list.Count >= kTwo)
        {
          second = list.Count - kTwo;
          count = list.Count - kOne;
          length = GetReverseRouteEntityLength(list[count],list[second]);
          return length;
        }
      }
      return 0;
    }
    /// <summary>
    /// Line from the expanded origin of node0 to that of node1 (each as GetExpandOrignPoint(node)).
    /// routenode is the route between them; the origins already lie on their own axes.
    /// </summary>
    private Line GetExpandOrignPoint(ContainerNode node0, ContainerNode node1, ContainerNode routenode)
    {
      Point s = GetExpandOrignPoint(node0);
      Point e = GetExpandOrignPoint(node1);
      return new Line(s, e);
    }
    private Point GetExpandOrignPoint(ContainerNode node)
    {
      // Wedge nodes return their cross point directly. Other nodes start from the movement origin,
      // moved to the reverse-route midpoint when there is one, and then projected onto the line
      // through the origin along the movement vector. Example: origin (0,0,0), vector (1,0,0) and
      // midpoint (5,2,0) give (5,0,0).
      if (node.IsWedgeNode())
      {
        return node.GetWedgeCrossPoint();
      }
      Point outVec;
      Point orginpoint = node.Movement.OrignPoint;
      outVec = GetReverseRouteEntityOrignPoint(node,orginpoint);
      Point vector = node.Movement.Vector;
      Point paraPt2 = node.Movement.OrignPoint + vector;
      outVec = Line.Project(node.Movement.OrignPoint,paraPt2,outVec);
      return outVec;
    }
  }
}
