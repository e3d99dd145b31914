/*
 * Resolves the named point parameters of a zone's openings, keeps other entities' linkage items
 * pointing at the right opening vertex or line when opening vertices are removed or inserted, and
 * supplies the zone's overrides for type naming, tooltip, copying, serialization and parameter
 * lookup. Each parameter string is split with StringConvert into a name, parenthesis indexes and a
 * bracket value. The name picks the branch, and the indexes pick the opening and then the vertex,
 * line or edge inside it. Every "Upper" variant is the matching "Lower" point moved by Normal
 * times Depth. The link-maintenance methods all start from GetOpeningLinkedItems, which gathers,
 * per linked entity, the items that reference one opening of this zone.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;

namespace ValleLia.Entities.General
{
	public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation ,IZone ,IOpeningEdit
	{
		/// <summary>
		/// Answers circle-opening parameters by name; returns false when the name is not a circle
		/// form or the opening is not a circle, so the caller can fall back or fail. value is only
		/// written on success.
		/// </summary>
		private bool TryGetOpeningCircleParameterValue(string name, string prmName, ref string value)
		{

			// On-line form for a circle: exactly one parenthesis (the opening index) plus a
			// bracket value, so a name carrying a second index is rejected here.
			if (prmName == "OnLineOpeningOfLower" || prmName == "OnLineOpeningOfUpper")
			{
				//単円開口の線上点取得メソッド
				if (StringConvert.CountParameterParenthesis(name) == 1)
				{
					int index = StringConvert.GetParameterParenthesisToInt(name, 0);
					// The bracket value is a double, so the call below binds to the angle overload
					// of TryGetOpeningCirclePoint, not the edge-index overload; changing this
					// variable to int would silently switch overloads.
					double rate = StringConvert.GetParameterBracketToDouble(name, 0);
					Math.Point point = new Math.Point();
					if (TryGetOpeningCirclePoint(index, rate, ref point))
					{
						if (prmName == "OnLineOpeningOfUpper")
						{
							// Upper points sit on the top face: the lower point is shifted along
							// the zone normal by its depth, e.g. Normal (0,0,1) and Depth 300
							// lifts the point by 300 in Z.
							Math.Point revalue = this.Normal * Depth;
							point.op_AdditionAssignment(revalue);
						}
						value = point.ToString();
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			else
			{
				if (prmName == "OpeningCenterPointOfLower" || prmName == "OpeningCenterPointOfUpper")
				{
					//単円開口の0°-180°通過点の取得メソッド
					int index = StringConvert.GetParameterParenthesisToInt(name, 0);
					// Both indexes are ints, so this binds to the edge-index overload, which only
					// accepts edges 0 to 3; the parenthesis count is not checked in this branch.
					int pointindex = StringConvert.GetParameterParenthesisToInt(name, 1);
					Math.Point point = new Math.Point();
					if (TryGetOpeningCirclePoint(index, pointindex, ref point))
					{
						if (prmName == "OpeningCenterPointOfUpper")
						{
							Math.Point revalue = this.Normal * Depth;
							point.op_AdditionAssignment(revalue);
						}
						value = point.ToString();
						GC.KeepAlive(this);
						return true;
					}
				}

				//単円開口のいずれかの円弧の中心座標の取得メソッド
				if (prmName == "OpeningCenterOfLower" || prmName == "OpeningCenterOfUpper")
				{
					int index = StringConvert.GetParameterParenthesisToInt(name, 0);
					// Guarding with IsOpeningEditCircle keeps GetOpeningEditCircle from being
					// asked for an opening that is not a circle.
					if (IsOpeningEditCircle(index))
					{
						Math.Circle circle = GetOpeningEditCircle(index);
						// The circle centre is taken as the lower point; only the upper variant is
						// shifted by Normal times Depth.
						Math.Point point = circle.Center;
						if (prmName == "OpeningCenterOfUpper")
						{
							Math.Point revalue = this.Normal * Depth;
							point.op_AdditionAssignment(revalue);
						}

						value = point.ToString();
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			// Reached when the name matched no branch, the parenthesis count was wrong, or the
			// opening lookup failed.
			return false;
		}

			
		/// <summary>
		/// Answers rectangle (polygon) opening parameters; the on-line form needs two parenthesis
		/// indexes, opening then line, and a bracket ratio, and the pass-point form needs opening
		/// then vertex.
		/// </summary>
		private bool TryGetOpeningRectParameterValue(string name, string prmName, ref string value)
		{

			if (prmName == "OnLineOpeningOfLower" || prmName == "OnLineOpeningOfUpper")
			{
				//四辺形開口の線上の線上点取得メソッド
				if (StringConvert.CountParameterParenthesis(name) == 2)
				{
					int index = StringConvert.GetParameterParenthesisToInt(name, 0);
					int lineIndex = StringConvert.GetParameterParenthesisToInt(name, 1);
					double rate = StringConvert.GetParameterBracketToDouble(name, 0);
					Math.Point point = new Math.Point();
					// Fails, leaving value untouched, if the opening is a circle, the line index
					// is out of range or the ratio lies outside 0 to 1.
					if (TryGetOpeningRectLine(index, lineIndex, rate, ref point))
					{
						if (prmName == "OnLineOpeningOfUpper")
						{
							Math.Point revalue = this.Normal * Depth;
							point.op_AdditionAssignment(revalue);
						}
						value = point.ToString();
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			else
			{
				if (prmName == "OpeningPassPointOfLower" || prmName == "OpeningPassPointOfUpper")
				{
					//四辺形開口の頂点の座標点取得メソッド
					if (StringConvert.CountParameterParenthesis(name) == 2)
					{
						int index = StringConvert.GetParameterParenthesisToInt(name, 0);
						int pointindex = StringConvert.GetParameterParenthesisToInt(name, 1);
						Math.Point point = new Math.Point();
						// Fails when the opening is a circle or the vertex index is outside the
						// opening's point list.
						if (TryGetOpeningRectPoint(index, pointindex, ref point))
						{
							if (prmName == "OpeningPassPointOfUpper")
							{
								Math.Point revalue = this.Normal * Depth;
								point.op_AdditionAssignment(revalue);
							}
							value = point.ToString();
							GC.KeepAlive(this);
							return true;
						}
					}

				}
			}
			return false;
		}


		/// <summary>
		/// Edge-index form: only indexes 0 to 3 are accepted, so for example edgeIndex 4 or -1
		/// returns false without touching point.
		/// </summary>
		private bool TryGetOpeningCirclePoint(int index, int edgeIndex, ref Math.Point point)
		{
			if (IsOpeningEditCircle(index) && edgeIndex >= 0 && edgeIndex <= 3)
			{
				Math.Circle circle = GetOpeningEditCircle(index);
				Math.Point result = circle.get_Edge(edgeIndex);
				point = result;
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}


		/// <summary>
		/// Angle form: any double is passed through to GetPointInCircumference; no range check is
		/// made here.
		/// </summary>
		private bool TryGetOpeningCirclePoint(int index,double angle180, ref Math.Point point)
		{
			if (IsOpeningEditCircle(index))
			{
				Math.Circle circle = GetOpeningEditCircle(index);
				Math.Point result = circle.GetPointInCircumference(angle180);
				point = result;
				GC.KeepAlive(this);
				return true;
			}

			return false;
		}


		/// <summary>
		/// Converts the opening's points to lines and returns the point at the given ratio along
		/// one of them; circle openings are excluded because they are not stored as a point list
		/// here.
		/// </summary>
		private bool TryGetOpeningRectLine(int index, int lineIndex, double ratio,ref Math.Point point)
		{
			if (IsOpeningIndexInRange(index) && this.IsOpeningEditCircle(index) == false)
			{
				Math.Line[] lines = GetOpeningEditPoints(index).ToLines(true);
				// Both bounds are inclusive for the ratio, so 0 and 1.0 pass while 1.5 returns
				// false; lineIndex must be below the number of lines ToLines produced.
				if (lineIndex >= 0 && lineIndex < lines.Length && ratio >= 0 && ratio <= 1.0)
				{
					Math.Point result = lines[lineIndex].Lerp(ratio);
					point = result;
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns one stored vertex of a non-circle opening; the index must satisfy 0 &lt;=
		/// pointindex &lt; Count.
		/// </summary>
		private bool TryGetOpeningRectPoint(int index, int pointindex , ref Math.Point point)
		{
			if (IsOpeningIndexInRange(index) && this.IsOpeningEditCircle(index) == false)
			{
				PointArray pointArray = GetOpeningEditPoints(index);
				if (pointindex >=0 && pointindex < pointArray.Count)
				{
					Math.Point result = pointArray[pointindex];
					point = result;
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds, for one opening, a map from each linked entity to the linkage items it holds
		/// that target this zone; an empty map comes back when nothing is linked.
		/// </summary>
		private EntityKeyDictionary<List<ValleLia.Databases.LinkageItem>> GetOpeningLinkedItems(int openingIndex)
		{
			var result = new EntityKeyDictionary<List<ValleLia.Databases.LinkageItem>>();
			List<uint> linkedList = base.GetLinkedList();
			if (linkedList == null)
			{
				return result;
			}
		
			foreach (uint entityID in linkedList)
			{
				// Linked IDs whose entity can no longer be found are skipped rather than treated
				// as errors.
				var entity = base.FindEntity(entityID);
				if (entity == null)
				{
					continue;
				}
				var entitylinkageItems = entity.GetLinkageItems();
				if (entitylinkageItems == null)
				{
					continue;
				}
				foreach (var linkageItem in entitylinkageItems)
				{
					// An entity may hold links to several entities; only items whose ID is this
					// zone's ID are kept.
					if (linkageItem.ID != base.ID)
					{
						continue;
					}
					string paremterName = StringConvert.GetParameterName(linkageItem.Parameter1);
					// Non-opening parameters, such as the zone's own vertices, are left out so
					// later reindexing never rewrites them.
					if (!this.IsOpeningTypeParameterName(paremterName))
					{
						continue;
					}
					// Parenthesis 0 of an opening parameter is the opening index; items for other
					// openings of the same zone are dropped.
					if (StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 0) != openingIndex)
					{
						continue;
					}
					// One list per entity, so an entity that links several points of this opening
					// has them all grouped under its ID.
					if (!result.ContainsKey(entityID))
					{
						result[entityID] = new List<ValleLia.Databases.LinkageItem>();
					}
					result[entityID].Add(linkageItem);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Re-points or removes links after vertices were removed from one rectangle opening: links
		/// to a removed vertex or to a line touching it are deleted, links above it move down by
		/// one. removeIndexList is sorted in place in the caller's list.
		/// </summary>
		private void UpdateOpeningRectLinkedItems(int openingIndex, List<int> removeIndexList, PointArray prevpoints)
		{
			// Sorting descending means each removal is judged in the original numbering, since a
			// shift only affects indexes above the removed one. Example: {1,3} becomes {3,1}.
			if (removeIndexList.Count >= 2)
			{
				 removeIndexList.Sort();
				 removeIndexList.Reverse();
			}
			var lookuptable = this.GetOpeningLinkedItems(openingIndex);
			foreach (var entityID in lookuptable.Keys) //同値キーはない
			{
				var entity = this.FindEntity(entityID.EntityID);
				if (entity == null)
				{
					continue;
				}

				// Holds each link's index after earlier removals in this pass; -1 marks a link
				// already deleted.
				var currentIndexes = new Dictionary<string, int>();
				// Counts removals done so far, so the last-vertex index used for removeIndex 0
				// matches the shrunk shape.
				int removedCount = 0;
				foreach (int removeIndex in removeIndexList)
				{
					// The items come from the lookup taken before any change. Each link's current
					// index is carried from one removal to the next, and a deleted link is skipped.
					foreach (var linkageItem in lookuptable[entityID])
					{
						string paremterName = StringConvert.GetParameterName(linkageItem.Parameter1);
						if (paremterName == "OnLineOpeningOfLower" || paremterName == "OnLineOpeningOfUpper")
						{
							//線上点に維持リンクがかかっている。
							int rectPointIndex;
							if (!currentIndexes.TryGetValue(linkageItem.Name, out rectPointIndex))
							{
								rectPointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 1);
							}
							if (rectPointIndex < 0)
							{
								continue;
							}
							long extensionParameterLength = removeIndex;
							int maxPointIndex;
							// For removeIndex above 0, the line ending at the removed vertex is
							// the one before it; for removeIndex 0 it is the closing line from the
							// last vertex. Example: prevpoints.Count 5, nothing removed yet:
							// maxPointIndex is 4.
							if (extensionParameterLength > 0)
							{
								maxPointIndex = removeIndex - 1;
							}
							else
							{
								maxPointIndex = prevpoints.Count - 1 - removedCount;
							}

							if (rectPointIndex == maxPointIndex || rectPointIndex == removeIndex)
							{
								//線上点の指定点を削除したので維持リンクを解除する。
								entity.DeleteLinkageItem(linkageItem.Name);
								currentIndexes[linkageItem.Name] = -1;
							}
							else if (rectPointIndex > removeIndex)
							{
								//線上点より大きい場合はインデックスを１下げる。
								string parameter2 = linkageItem.Parameter2;
								string name = linkageItem.Name;
								string reMakedParameter = this.ReplaceOpeningRectLinkedParameterName
										(
											linkageItem.Parameter1, rectPointIndex - 1
										);
								// AddLinkageItem is called with the same name, so the existing
								// item on the entity is replaced by one carrying the new index.
								entity.AddLinkageItem(name, this, reMakedParameter, parameter2); //上書される。
								currentIndexes[name] = rectPointIndex - 1;
							}
						}
						else if (paremterName == "OpeningPassPointOfLower" || paremterName == "OpeningPassPointOfUpper")
						{
							//四辺角頂点に維持リンクがかかっている。
							int rectPointIndex;
							if (!currentIndexes.TryGetValue(linkageItem.Name, out rectPointIndex))
							{
								rectPointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 1);
							}
							if (rectPointIndex < 0)
							{
								continue;
							}

							// Vertex links only die when their own vertex is removed. Example with
							// removals {3,1}: a link on vertex 4 becomes 3, then 2.
							if (rectPointIndex == removeIndex)
							{
								//四辺角頂点の指定点を削除したので維持リンクを解除する。
								entity.DeleteLinkageItem(linkageItem.Name);
								currentIndexes[linkageItem.Name] = -1;
							}
							else if (rectPointIndex > removeIndex)
							{
								//四辺角頂点より大きい場合はインデックスを１下げる。
								string parameter2 = linkageItem.Parameter2;
								string name = linkageItem.Name;
								string reMakedParameter = this.ReplaceOpeningRectLinkedParameterName
										(
											linkageItem.Parameter1,rectPointIndex - 1
										);
								entity.AddLinkageItem(name, this, reMakedParameter, parameter2); //上書される。
								currentIndexes[name] = rectPointIndex - 1;
							}
						}
					}
					removedCount++;
				}
			}
		}

		/// <summary>
		/// Shifts links upward after vertices were inserted into one rectangle opening; nothing is
		/// deleted. insertIndexList is sorted descending in the caller's list so each insertion is
		/// judged in the original numbering.
		/// </summary>
		private void ReindexOpeningRectLinkedItems(int openingIndex, List<int> insertIndexList, PointArray prevpoints)
		{
			if (insertIndexList.Count >= 2)
			{
				insertIndexList.Sort();
				insertIndexList.Reverse();
			}
			var lookuptable = this.GetOpeningLinkedItems(openingIndex);
			foreach (var entityID in lookuptable.Keys) //同値キーはない
			{
				var entity = this.FindEntity(entityID.EntityID);
				if (entity == null)
				{
					continue;
				}

				var currentIndexes = new Dictionary<string, int>();
				foreach (int insertIndex in insertIndexList)
				{
					foreach (var linkageItem in lookuptable[entityID])
					{
						string paremterName = StringConvert.GetParameterName(linkageItem.Parameter1);
						if (paremterName == "OnLineOpeningOfLower" || paremterName == "OnLineOpeningOfUpper")
						{
							//線上点に維持リンクがかかっている。
							int rectPointIndex;
							if (!currentIndexes.TryGetValue(linkageItem.Name, out rectPointIndex))
							{
								rectPointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 1);
							}
							
							// Line links shift only when strictly above the insertion point:
							// inserting at 2 moves a line link from 3 to 4 but leaves one on 2.
							if (rectPointIndex > insertIndex)
							{
								//線上点より大きい場合はインデックスを１上げる。
								string parameter2 = linkageItem.Parameter2;
								string name = linkageItem.Name;
								string reMakedParameter = this.ReplaceOpeningRectLinkedParameterName
										(
											linkageItem.Parameter1, rectPointIndex + 1
										);
								entity.AddLinkageItem(name, this, reMakedParameter, parameter2); //上書される。
								currentIndexes[name] = rectPointIndex + 1;
							}
						}
						else if (paremterName == "OpeningPassPointOfLower" || paremterName == "OpeningPassPointOfUpper")
						{
							//四辺角頂点に維持リンクがかかっている。
							int rectPointIndex;
							if (!currentIndexes.TryGetValue(linkageItem.Name, out rectPointIndex))
							{
								rectPointIndex = StringConvert.GetParameterParenthesisToInt(linkageItem.Parameter1, 1);
							}

							// Vertex links shift from the insertion point upward: inserting at 2
							// moves a vertex link on 2 to 3, because the new vertex takes index 2.
							if (rectPointIndex >= insertIndex)
							{
								//四辺角頂点以上の場合はインデックスを１上げる。
								string parameter2 = linkageItem.Parameter2;
								string name = linkageItem.Name;
								string reMakedParameter = this.ReplaceOpeningRectLinkedParameterName
										(
											linkageItem.Parameter1, rectPointIndex + 1
										);
								entity.AddLinkageItem(name, this, reMakedParameter, parameter2); //上書される。
								currentIndexes[name] = rectPointIndex + 1;
							}
						}
					}
				}
			}
		}
		

		/// <summary>
		/// Rebuilds an opening parameter string with a new second index; oldIndex, read from
		/// parenthesis 0, is passed through unchanged as the first index. Unknown names come back
		/// as given.
		/// </summary>
		private string ReplaceOpeningRectLinkedParameterName(string parameterName, int newIndex)
		{
			var _name = StringConvert.GetParameterName(parameterName);
			var oldIndex = StringConvert.GetParameterParenthesisToInt(parameterName, 0);
			if (_name == "OnLineOpeningOfLower")
			{
				string result = PrmName.get_OnLinesOpeningOfLower(oldIndex, newIndex);
				GC.KeepAlive(this);
				return result;
			}
			else if (_name == "OnLineOpeningOfUpper")
			{
				string result = PrmName.get_OnLinesOpeningOfUpper(oldIndex, newIndex);
				GC.KeepAlive(this);
				return result;
			}
			else if (_name == "OpeningPassPointOfLower")
			{
				string result = PrmName.get_OpeningPassPointsOfLower(oldIndex, newIndex);
				GC.KeepAlive(this);
				return result;
			}
			else if (_name == "OpeningPassPointOfUpper")
			{
				string result = PrmName.get_OpeningPassPointsOfUpper(oldIndex, newIndex);
				GC.KeepAlive(this);
				return result;
			}

			GC.KeepAlive(this);
			return parameterName;
		}



		/// <summary>
		/// Removes every linkage item that any linked entity holds against the given opening of
		/// this zone.
		/// </summary>
		private void DeleteOpeningLinkedItems(int openingIndex)
		{
			var lookuptable = this.GetOpeningLinkedItems(openingIndex);
			foreach (var entityID in lookuptable.Keys) //同値キーはない
			{
				var entity = this.FindEntity(entityID.EntityID);
				if (entity == null)
				{
					continue;
				}
				foreach (var linkageItem in lookuptable[entityID])
				{
					entity.DeleteLinkageItem(linkageItem.Name);
				}
			}
			GC.KeepAlive(this);
		}


		#region オーバーライドプロパティ

		public override string EntityType
		{
			get {
				// IsRoom is checked first, so a zone that is both a room and a board territory
				// reports as a room.
				if (this.IsRoom) return "General.Zone.Room";
				if (this.IsBoardTerritory) return "Electric.Zone.BoardTerritory";
				return "General.Zone.Zone";
			}
		}

		public override string ToolTipMessage
		{
			get {
				// Non-negative heights get an explicit "+", negative ones rely on the minus from
				// formatting: 150 gives "Name+150", -20 gives "Name-20".
				double value = Calc.Round(FloorHeight,2);
				if (value >= 0)
				{
					string result = string.Format("{0}+{1}", BaseFloorName, value);
					GC.KeepAlive(this);
					return result;
				}
				else
				{
					string result = string.Format("{0}{1}", BaseFloorName, value);
					GC.KeepAlive(this);
					return result;
				}
			}
		}

		public override Boolean EnableGUID
		{get{return true;}}

		public override Boolean IsNeedForEntityTreeRecreate
		{get{return true;}}

        #endregion //オーバーライドプロパティ

        #region オーバーライドメソッド
		public virtual Math.Point OpeningEditBasePoint
		{
			get { return this.BasePoint; }
		}
		/// <summary>
		/// Builds a new Zone and fills it through Copy, so any state added to Copy is cloned too.
		/// </summary>
		public override DbEntity Clone()
		{
			Zone result = new Zone();
			result.Copy(this);
			return result;
		}
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);    //基底クラス
			Zone source = sourceEntity as Zone;
			if (source != null)
			{
				// The primitive is copied into this zone's existing instance rather than sharing
				// the source's.
				this.primitive.Copy(source.primitive);
				this.baseFloorName = source.baseFloorName;
				this.zoneCategory = source.zoneCategory;
				this.zoneName = source.zoneName;
				this.cgPointOfView = source.cgPointOfView;
				this.cgDirection = source.cgDirection;
				this.cgElevation = source.cgElevation;
				// A new OpeningList is made so the two zones never share one; a source without
				// openings leaves this zone with null.
				if (source.openingList != null)
				{

					this.openingList = new ValleLia.Tools.OpeningList();
					this.openingList.Copy(source.openingList);
				}
				else
				{
					this.openingList = null;
				}
			}
		}


		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);	//基底クラス

			primitive.Read(reader, "");

			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadString("ZoneCategory", ref this.zoneCategory);
			reader.ReadString("ZoneName", ref this.zoneName);

			reader.ReadPoint("CGPointOfView", ref this.cgPointOfView);
			reader.ReadSingle("CGDirection", ref this.cgDirection);
			reader.ReadSingle("CGElevation", ref this.cgElevation);

			// An empty opening list is stored as null, matching Write, which skips a null or empty
			// list, so the two states round-trip the same.
			OpeningList openingList = new ValleLia.Tools.OpeningList();
			openingList.Read(reader, "OpeningList");
			if (openingList.Count() > 0)
			{
				this.openingList = openingList;
			}
			else
			{
				this.openingList = null;
			}
		}


		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer, "");

			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteString("ZoneCategory", this.zoneCategory);
			writer.WriteString("ZoneName", this.zoneName);

			writer.WritePoint("CGPointOfView", this.cgPointOfView);
			writer.WriteSingle("CGDirection", this.cgDirection);
			writer.WriteSingle("CGElevation", this.cgElevation);

			// Nothing is written for null or empty openings; Read turns the absent list back into
			// null.
			if (openingList != null)
			{
				if (this.openingList.Count() > 0)
				{
					openingList.Write(writer, "OpeningList");
				}
			}

			GC.KeepAlive(this);
		}


		public override Boolean GetParameter(string name, ref string value)
		{
			// Base parameters win: a name the base class answers never reaches the zone branches
			// below.
			if (base.GetParameter(name, ref value)) { return true; }
			// Only the parameter name before any indexes is compared; the full name is still
			// passed on where indexes matter.
			string parameterName = StringConvert.GetParameterName(name);

			#region Normal

			if (parameterName == "Normal")
			{
				value = this.Normal.ToString();
			}

			#endregion //Normal

			#region Vector

			else if (parameterName == "Vector")
			{
				value = this.Vector.ToString();
			}

			#endregion //Vector

			#region YVector

			else if (parameterName == "YVector")
			{
				value = this.YVector.ToString();
			}

			#endregion //YVector

			#region PenWidth

			else if (parameterName == "PenWidth")
			{
				value = PenWidth.ToString();
			}

			#endregion //PenWidth

			#region PenPattern

			else if (parameterName == "PenPattern")
			{
				value = PenPattern.ToString();
			}

			#endregion //PenPattern

			#region HatchStyleType

			else if (parameterName == "HatchStyleType")
			{
				value = HatchStyleType.ToString();
			}

			#endregion //HatchStyleType

			#region HatchPitch

			else if (parameterName == "HatchPitch")
			{
				value = HatchPitch.ToString();
			}

			#endregion //HatchPitch

			#region HatchWidth

			else if (parameterName == "HatchWidth")
			{
				value = HatchWidth.ToString();
			}

			#endregion //HatchWidth

			#region Paint

			else if (parameterName == "Paint")
			{
				value = ((PaintFlags)this.Paint).ToString();
			}

			#endregion //Paint

			#region Depth

			else if (parameterName == "Depth")
			{
				double result = this.Depth;
				value = result.ToString();
			}

			#endregion //Depth

			#region Depth_Meter

			else if (parameterName == "Depth_Meter")
			{
				// Meter variants scale by 0.001, e.g. Depth 2500 gives 2.5; Depth itself is
				// reported without RoundEntity, unlike the heights below.
				double result = this.Depth * 0.001;
				value = result.ToString();
			}

			#endregion //Depth_Meter

			#region FloorHeight

			else if (parameterName == "FloorHeight")
			{
				double result = Calc.RoundEntity(this.FloorHeight);
				value = result.ToString();
			}

			#endregion //FloorHeight

			#region FloorTopHeight

			else if (parameterName == "FloorTopHeight")
			{
				// Top height is floor height plus depth, e.g. 100 + 300 gives 400.
				double result = Calc.RoundEntity(this.FloorHeight + this.Depth);
				value = result.ToString();
			}

			#endregion // FloorTopHeight

			#region FloorBottomHeight

			else if (parameterName == "FloorBottomHeight")
			{
				// Same value as FloorHeight; both names are kept as separate parameters.
				double result = Calc.RoundEntity(this.FloorHeight);
				value = result.ToString();
			}

			#endregion // FloorBottomHeight

			#region FloorTopHeight_Meter

			else if (parameterName == "FloorTopHeight_Meter")
			{
				double result = Calc.RoundEntity((this.FloorHeight + this.Depth) * 0.001);
				value = result.ToString();
			}

			#endregion // FloorTopHeight_Meter

			#region FloorBottomHeight_Meter

			else if (parameterName == "FloorBottomHeight_Meter")
			{
				double result = Calc.RoundEntity(this.FloorHeight * 0.001);
				value = result.ToString();
			}

			#endregion // FloorBottomHeight_Meter

			#region BaseFloorName

			else if (parameterName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}

			#endregion // BaseFloorName

			#region ZoneCategory

			else if (
				parameterName == "ZoneCategory")
			{
				value = this.ZoneCategory;
			}

			#endregion // ZoneCategory

			#region ZoneCategorySubParameter

			else if (
				parameterName ==
				"ZoneCategorySubParameter")
			{
				// Alias of ZoneCategory, as RoomName and BoardTerritoryName below are aliases of
				// ZoneName.
				value = this.ZoneCategory;
			}

			#endregion // ZoneCategorySubParameter

			#region ZoneName

			else if (parameterName == "ZoneName")
			{
				value = this.ZoneName;
			}

			#endregion // ZoneName

			#region RoomName

			else if (parameterName == "RoomName")
			{
				value = this.ZoneName;
			}
			
			#endregion // RoomName

			#region BoardTerritoryName

			else if (parameterName == "BoardTerritoryName")
			{
				value = this.ZoneName;
			}

			#endregion // BoardTerritoryName

			#region SpaceHeight

			else if (parameterName == "SpaceHeight")
			{
				double result = Calc.RoundEntity(this.SpaceHeight);
				value = result.ToString();
			}

			#endregion //SpaceHeight

			#region SpaceHeight_Meter

			else if (parameterName == "SpaceHeight_Meter")
			{
				double result = Calc.RoundEntity(this.SpaceHeight * 0.001);
				value = result.ToString();
			}

			#endregion //SpaceHeight_Meter

			#region RoomHeight

			else if (parameterName == "RoomHeight")
			{
				// Alias of SpaceHeight under another name.
				double result = Calc.RoundEntity(this.SpaceHeight);
				value = result.ToString();
			}

			#endregion //RoomHeight

			#region SpaceArea

			else if (parameterName == "SpaceArea")
			{
				// Divides by 1,000,000, e.g. an area of 2,000,000 becomes 2; the comment marks the
				// result as square meters.
				double result = this.SpaceArea / (1000 * 1000);    //Meter2
				value = result.ToString();
			}

			#endregion //SpaceArea

			#region SpaceVolume

			else if (parameterName == "SpaceVolume")
			{
				// Divides by 1,000,000,000, which still fits in int, so the product does not
				// overflow before the double division.
				double result = this.SpaceVolume / (1000 * 1000 * 1000);    //Meter3
				value = result.ToString();
			}

			#endregion //SpaceVolume

			#region CGPointOfView

			else if (parameterName == "CGPointOfView")
			{
				value = this.CGPointOfView.ToString();
			}

			#endregion //CGPointOfView

			#region CGDirection

			else if (parameterName == "CGDirection")
			{
				value = this.CGDirection.ToString();
			}

			#endregion //CGDirection

			#region CGElevation

			else if (parameterName == "CGElevation")
			{
				value = this.CGElevation.ToString();
			}

			#endregion //CGElevation

			#region BasePoint

			else if (parameterName == "BasePoint")
			{
				value = this.BasePoint.ToString();
			}
			
			#endregion //BasePoint

			#region CenterPointOfLower

			else if (parameterName == "CenterPointOfLower")
			{
				value = this.CenterPointOfLower.ToString();
			}
			
			#endregion//CenterPointOfLower

			#region CenterPointOfUpper

			else if (parameterName == "CenterPointOfUpper")
			{
				value = this.CenterPointOfUpper.ToString();
			}
				
			#endregion //CenterPointOfUpper

			#region CenterPoint

			else if (parameterName == "CenterPoint")
			{
				value = this.CenterPoint.ToString();
			}

			#endregion //CenterPoint

			#region PassPointOfLower

			else if (parameterName == "PassPointOfLower")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				// The vertex index must lie in 0 to Vertexs.Count - 1; otherwise the lookup fails
				// with value unchanged.
				if (index < 0 || index >= primitive.Vertexs.Count) { return false; }
				value = this.get_PassPointOfLower(index).ToString();
			}

			#endregion //PassPointOfLower

			#region PassPointOfUpper

			else if (parameterName == "PassPointOfUpper")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < 0 || index >= primitive.Vertexs.Count) { return false; }
				value = this.get_PassPointOfUpper(index).ToString();
			}

			#endregion //PassPointOfUpper

			#region OnLineOfLower

			else if (parameterName == "OnLineOfLower")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < 0 || index >= primitive.Vertexs.Count) { return false; }
				// The bracket value gives the position along the line that starts at the indexed
				// vertex.
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				value = this.get_OnLinePointOfLower(index, rate).ToString();
			}

			#endregion //OnLineOfLower

			#region OnLineOfUpper

			else if (parameterName == "OnLineOfUpper")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < 0 || index >= primitive.Vertexs.Count) { return false; }
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				value = this.get_OnLinePointOfUpper(index, rate).ToString();
			}

			#endregion //OnLineOfUpper

			#region OnLine
			else if (parameterName == "OnLine")
			{
				int index = StringConvert.GetParameterParenthesisToInt(name, 0);
				if (index < 0 || index >= primitive.Vertexs.Count) { return false; }
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				value = this.get_OnLinePoint(index,rate).ToString();
			}

			#endregion //OnLine

			#region 開口 OnLineOpeningOfUpper,OpeningPassPointOfUpper,OpeningCenterPointOfUpper　
			//     OnLineOpeningOfLower,OpeningPassPointOfLower,OpeningCenterPointOfLower
			else if (IsOpeningTypeParameterName(parameterName))
			{
				// Opening names are resolved by TryGetOpeningTypeParameterValue, and any failure
				// there fails the whole lookup.
				if (!TryGetOpeningTypeParameterValue(name, parameterName, ref value))
				{
					return false;
				}
			}
			#endregion //開口

			#region 部屋規格.で始まるパラメータ

			else if (name.StartsWith("RoomSpecification_"))
			{
				if (!this.TryGetRoomSpecificationProperty(name, ref value))
				{
					return false;
				}
			}
			#endregion // 部屋規格.で始まるパラメータ

			else
			{
				// Any name not matched above is reported as unknown.
				return false;
			}

			GC.KeepAlive(this);
			// Every matched branch that did not return false falls through to here with value set.
			return true;
		}

		#endregion //オーバーライドメソッド
	}
}
