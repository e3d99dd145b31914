/*
 * Abstract base for CAD commands that merge the point list of one entity (combiEnt) into another
 * entity and then delete combiEnt. Subclasses supply the point storage through the virtual hooks
 * GetPoints, InsertPoint, DeletePoint, ResetCurve and GetRadius, and can react through
 * BeforeCombination and AfterCombination; the base versions do nothing or return null.
 * CombinationEntity picks a path. The closed path finds two joining vertex pairs, either from a
 * crossing edge pair or by nearest distance after trimming both lists, and splices all of
 * combiEnt's points in at one of them. The open path joins at the closest pair of end points. Both
 * paths finish by deleting combiEnt and applying both entities' measure link items to the merged
 * entity.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;

namespace ValleLia.Commands
{
	// CAD コマンドのサンプル
	//
	public abstract class PointsEditCommand : Command
	{
        public PointsEditCommand()
        {
        }

        /// <summary>
        /// Receives each merged point with its target index and radius; there is no entity
        /// parameter, so the override decides which point list it writes to.
        /// </summary>
        public virtual void InsertPoint(int index, Point point, double radius)
        {
        }

        public virtual void DeletePoint(DbEntity entity, int index)
        {
        }

        /// <summary>
        /// The merge paths index into the array this returns, and the default returns null, so a
        /// subclass has to override it.
        /// </summary>
        public virtual PointArray GetPoints(DbEntity entity)
        {
            return null;
        }

        /// <summary>
        /// Called first in both merge paths with combiEnt's measure link items, before any points
        /// are read.
        /// </summary>
        public virtual void BeforeCombination(MeasureLinkItems measureLinkItems)
        {
        }

        public virtual void AfterCombination()
        {

        }


        /// <summary>
        /// Called in the closed path once the joining indices are final, before GetRadius.
        /// </summary>
        public virtual void ResetCurve(int entityPoint1, int entityPoint2, int combPoint1, int combPoint2)
        {
        }

        /// <summary>
        /// Closed path only; a non-null list is indexed with combiPoints indices, so it needs at
        /// least combiPoints.Count entries, and null makes every inserted radius 0.0.
        /// </summary>
        public virtual List<double> GetRadius()
        {
            return null;
        }

        //FPMarkerUnitは領域が閉じていて、（頂点を時計回りに並んでいる必要有り）
        //DuctFittingUnit、DapmerFittingUnitは左右分割で領域が閉じていなく左から順番に並んでいる必要有り
        protected void CombinationEntity(DbEntity entity, DbEntity combiEnt, bool isClosed)
        {
            if (isClosed == true)
            {
                CombinationClosedEntity(entity, combiEnt);
            }
            else
            {
                CombinationOpenEntity(entity, combiEnt);
            }
        }

        private void CombinationClosedEntity(DbEntity entity, DbEntity combiEnt)
        {
            // Both link sets are captured before combiEnt is deleted, and both are applied to
            // entity at the end.
            var measureLinkItems = entity.GetMeasureLinkItems();
            MeasureLinkItems combiMeasureLinkItems = combiEnt.GetMeasureLinkItems();
            BeforeCombination(combiMeasureLinkItems);

            PointArray entityPoints = GetPoints(entity);
            PointArray combiPoints = GetPoints(combiEnt);

            //交差する交点間の線が見つからない場合は削除して最近の位置を探す
            int entityPoint1 = 0;
            int entityPoint2 = 0;
            int combPoint1 = 0;
            int combPoint2 = 0;
            // The index outputs stay 0 when no edges cross; in that case both entities are trimmed
            // first and the lists are read again, so the nearest-pair indices refer to the trimmed
            // points.
            if (GetCrossOverLinePoint(entityPoints, combiPoints, ref entityPoint1, ref entityPoint2, ref combPoint1, ref combPoint2) == false)
            {
                //余分なポイント削除
                //近い点で置き換える
                RemoveUnusedPoint(entity, combiEnt);
                //点の個数が同じ
                entityPoints = GetPoints(entity);
                combiPoints = GetPoints(combiEnt);
                GetLineMin(entityPoints, combiPoints, ref entityPoint1, ref entityPoint2, ref combPoint1, ref combPoint2);
            }

            //クッロス位置が以下のパターンある。
            //
            //entityPoints[entityPoint1]		combiPoints[combPoint1]
            //		・----------		・
            //		|		|
            //		|		|
            //		|		|
            //		・----------		・
            //entityPoints[entityPoint2]		combiPoints[combPoint2]	
            //
            //entityPoints[entityPoint1]		combiPoints[combPoint1]
            //		・----------		・
            //		|		   |
            //		|		   |
            //		|		   |
            //		・----------		・
            //entityPoints[entityPoint2]		combiPoints[combPoint2]
            //
            //
            //線交差が両方難しい場合には線が交わってしまう。
            //領域にめり込んでしまっている場合
            //そのような線を元に戻す。
            Point crossPoint = new Point();
            Point startPoint = combiPoints[combPoint1];
            Point endPoint = entityPoints[entityPoint1];
            Point startPoint1 = combiPoints[combPoint2];
            Point endPoint1 = entityPoints[entityPoint2];

            // The connectors run from entity[entityPoint1] to comb[combPoint1] and from
            // entity[entityPoint2] to comb[combPoint2]; when their crossing point lies on both
            // segments they form an X, and swapping the comb indices pairs the ends the other way.
            if (Line.GetCrossPointXY(endPoint, startPoint, endPoint1, startPoint1, ref crossPoint) == true)
            {
                if (Line.IsOnLineXY(endPoint, startPoint, crossPoint) == true)
                {
                    if (Line.IsOnLineXY(endPoint1, startPoint1, crossPoint) == true)
                    {
                        int temp = combPoint1;
                        combPoint1 = combPoint2;
                        combPoint2 = temp;
                    }
                }
            }
            //組み合わせメソッドを選択
            int method = CompPoint(entityPoints.Count, combiPoints.Count, entityPoint1, entityPoint2, combPoint1, combPoint2);

            //リセットポイント
            ResetCurve(entityPoint1, entityPoint2, combPoint1, combPoint2);

            // Fetched only after ResetCurve has run.
            List<double> newRadius = GetRadius();

            int count = 0;
            int index = 0;
            switch (method)
            {
                // Walks the combi points backwards from combPoint1 with wrap-around; e.g. 4 points
                // and combPoint1 1 give indices 1, 0, 3, 2, each passed with the same position
                // entityPoint1.
                case 1:
                    //パターン１
                    count = entityPoint1;
                    for (index = 0; index < combiPoints.Count; index++)
                    {
                        int i = 0;
                        if (combPoint1 >= index)
                        {
                            i = combPoint1 - index;
                        }
                        else
                        {
                            int wrapOffset = combPoint1 - index;
                            i = combiPoints.Count + wrapOffset;
                        }

                        double info;
                        // The radius comes from the same combi index i as the point, so each point
                        // keeps its own radius.
                        if (newRadius != null)
                        {
                            info = newRadius[i];
                        }
                        else
                        {
                            info = 0.0;
                        }

                        Point insertPoint = combiPoints[i];
                        InsertPoint(count, insertPoint, info);
                    }
                    break;
                // Walks forwards from combPoint1 with wrap-around; e.g. 4 points and combPoint1 1
                // give 1, 2, 3, 0, all passed with the fixed position entityPoint1.
                case 2:
                    //パターン２
                    count = entityPoint1;
                    for (index = 0; index < combiPoints.Count; index++)
                    {
                        int i = 0;
                        //一番後ろ
                        //後から数えた個数が現在の点数より大きい場合
                        if (index + combPoint1 >= combiPoints.Count)
                        {
                            i = index + combPoint1 - combiPoints.Count;
                        }
                        else
                        {
                            i = index + combPoint1;
                        }

                        double info;
                        if (newRadius != null)
                        {
                            info = newRadius[i];
                        }
                        else
                        {
                            info = 0.0;
                        }

                        Point insertPoint = combiPoints[i];
                        InsertPoint(count, insertPoint, info);
                    }
                    break;
                // Uses the same forward walk as pattern 2 (combPoint1 >= Count - index is the same
                // wrap test), but the position starts just after entityPoint1 and advances by one
                // per point.
                case 3:
                    //パターン３
                    count = entityPoint1 + 1;
                    for (index = 0; index < combiPoints.Count; index++)
                    {
                        int i = 0;
                        if (combPoint1 >= combiPoints.Count - index)
                        {
                            i = index + combPoint1 - combiPoints.Count;
                        }
                        else
                        {
                            i = index + combPoint1;
                        }
   
                        double info;
                        if (newRadius != null)
                        {
                            info = newRadius[i];
                        }
                        else
                        {
                            info = 0.0;
                        }
                        Point insertPoint = combiPoints[i];
                        InsertPoint(count, insertPoint, info);
                        count++;
                    }
                    break;
                // Uses the same backward walk as pattern 1, with the position starting at
                // entityPoint1 + 1 and advancing by one per point.
                case 4:
                    //パターン４			
                    count = entityPoint1 + 1;
                    for (index = 0; index < combiPoints.Count; index++)
                    {
                        int i = 0;
                        if (combPoint1 >= index)
                        {
                            i = combPoint1 - index;
                        }
                        else
                        {
                            int wrapOffset = combPoint1 - index;
                            i = combiPoints.Count + wrapOffset;
                        }

                        double info;
                        if (newRadius != null)
                        {
                            info = newRadius[i];
                        }
                        else
                        {
                            info = 0.0;
                        }

                        Point insertPoint = combiPoints[i];
                        InsertPoint(count, insertPoint, info);
                        count++;
                    }
                    break;
            }
            // Runs after every insert and before combiEnt is deleted.
            AfterCombination();

            //ポリラインを削除する
            DbEntities entities = new DbEntities();
            entities.Add(combiEnt);
            DeleteEntities(entities);
            entity.UpdateMeasureLinkItems(measureLinkItems);
            entity.UpdateMeasureLinkItems(combiMeasureLinkItems);
        }

        private void CombinationOpenEntity(DbEntity entity, DbEntity combiEnt)
        {
            var measureLinkItems = entity.GetMeasureLinkItems();
            MeasureLinkItems combiMeasureLinkItems = combiEnt.GetMeasureLinkItems();
            BeforeCombination(combiMeasureLinkItems);

            PointArray entityPoints = GetPoints(entity);
            PointArray combiPoints = GetPoints(combiEnt);

            // firstCombPoint holds the last combi point and lastCombPoint the first, and the
            // entity pair is set the same way, so GetCombMinLen receives entity first, entity
            // last, combi first and combi last.
            Point firstCombPoint = combiPoints[combiPoints.Count - 1];
            Point lastCombPoint = combiPoints[0];

            Point firstEntityPoint = entityPoints[entityPoints.Count - 1];
            Point lastEntityPoint = entityPoints[0];

            //結合する端点を選択
            int method = GetCombMinLen(lastEntityPoint, firstEntityPoint, lastCombPoint, firstCombPoint);

            int count = entityPoints.Count;

            switch (method)
            {
                // Each combi point in forward order is passed with index 0. Pattern 2 does the
                // same in reverse order, and patterns 3 and 4 pass rising indices starting at the
                // old entity count, forward and reverse. The open path never calls ResetCurve or
                // GetRadius and always passes radius 0.0.
                case 1:
                    for (int index = 0; index < combiPoints.Count; index++)
                    {
                        Point insertPoint = combiPoints[index];
                        InsertPoint(0, insertPoint, 0.0);
                    }
                    break;
                case 2:
                    for (int i = combiPoints.Count - 1; i >= 0; i--)
                    {
                        Point insertPoint = combiPoints[i];
                        InsertPoint(0, insertPoint, 0.0);
                    }
                    break;
                case 3:
                    for (int index = 0; index < combiPoints.Count; index++)
                    {
                        Point insertPoint = combiPoints[index];
                        InsertPoint(count, insertPoint, 0.0);
                        count++;
                    }
                    break;
                case 4:
                    for (int i = combiPoints.Count - 1; i >= 0; i--)
                    {
                        Point insertPoint = combiPoints[i];
                        InsertPoint(count, insertPoint, 0.0);
                        count++;
                    }
                    break;
            }

            AfterCombination();

            //ポリラインを削除する
            DbEntities entities = new DbEntities();
            entities.Add(combiEnt);
            DeleteEntities(entities);

            entity.UpdateMeasureLinkItems(measureLinkItems);
            entity.UpdateMeasureLinkItems(combiMeasureLinkItems);
        }

        /// <summary>
        /// Tests every entity edge against every combi edge, linking the last vertex back to vertex
        /// 0 so the closing edges are included, and stops at the first crossing pair. It returns
        /// false and leaves the ref values untouched when no edges cross or either list is empty.
        /// </summary>
        private bool GetCrossOverLinePoint(PointArray entityPoints, PointArray combiPoints, ref int entityPoint1, ref int entityPoint2, ref int combPoint1, ref int combPoint2)
		{
			//エンティティとそれと接触している組み込む板等の線が交差しているポイントを見つける
			for (int entCount = 0; entCount < entityPoints.Count; entCount++)
			{
				int entEnd = entCount + 1;
				if ((entCount + 1) == entityPoints.Count)
				{
					entEnd = 0;
				}

				for (int combCount = 0; combCount < combiPoints.Count; combCount++)
				{
					int combEnd = combCount + 1;
					if ((combCount + 1) == combiPoints.Count)
					{
						combEnd = 0;
					}

					//Combナレッジとの線と交差するときはOK
					Point combStart = combiPoints[combCount];
					Point combEndPoint = combiPoints[combEnd];
					Line combKnowledgeLine = new Line(combStart, combEndPoint);

					Point entStart = entityPoints[entCount];
					Point entEndPoint = entityPoints[entEnd];
					Line entityKnowledgeLine = new Line(entStart, entEndPoint);

					if (entityKnowledgeLine.IsCrossOverLine(combKnowledgeLine) == true)
					{
						Point entity1 = combiPoints[combEnd];
						Point entity2 = entityPoints[entEnd];

						Point comb1 = combiPoints[combEnd];
						Point comb2 = entityPoints[entCount];

						Point comb3 = combiPoints[combCount];
						Point comb4 = entityPoints[entEnd];

						Point comb5 = combiPoints[combCount];
						Point comb6 = entityPoints[entCount];

						// Compares the two ways of joining the crossing edges' ends: end-to-end
						// plus start-to-start, against entity end to combi start plus entity start
						// to combi end. The cheaper pairing wins; e.g. sums of 10 against 6 pair
						// entEnd with combCount.
						double distance = entity2.Distance(entity1) + comb6.Distance(comb5);
						if (distance > (comb4.Distance(comb3) + comb2.Distance(comb1)))
						{
							entityPoint1 = entEnd;
							entityPoint2 = entCount;
							combPoint1 = combCount;
							combPoint2 = combEnd;
						}
						else
						{
							entityPoint1 = entCount;
							entityPoint2 = entEnd;
							combPoint1 = combCount;
							combPoint2 = combEnd;
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// エンティティとそれと接触している組み込む板等の線の延長線間距離が最小になっているポイントを見つける
		/// </summary>
		private void GetLineMin(PointArray entityPoints, PointArray combiPoints, ref int entityPoint1, ref int entityPoint2, ref int combPoint1, ref int combPoint2)
		{
			// minLen -1 means no candidate yet. A pair is a candidate only if the straight segment
			// between its two vertices crosses neither point list. Among candidates the shortest
			// wins, and a tie keeps the earlier pair.
			double minLen = -1;
			for (int entCount = 0; entCount < entityPoints.Count; entCount++)
			{
				for (int combCount = 0; combCount < combiPoints.Count; combCount++)
				{
					Point compPoint1 = combiPoints[combCount];
					Point entityPoint = entityPoints[entCount];

					if (entityPoints.IsCrossLineXY(true, entityPoint, compPoint1, 0.001) == true)
					{
						continue;
					}

					Point compPoint2 = combiPoints[combCount];
					Point entityPoint3 = entityPoints[entCount];

					if (combiPoints.IsCrossLineXY(true, entityPoint3, compPoint2, 0.001) == true)
					{
						continue;
					}

					//比較対象ナレッジより近い距離
					if (minLen != -1.0)
					{
						Point comb2 = combiPoints[combCount];
						Point entity2 = entityPoints[entCount];
						if (minLen <= entity2.Distance(comb2))
						{
							continue;
						}
					}

					Point comb1 = combiPoints[combCount];
					Point entity1 = entityPoints[entCount];

					minLen = entity1.Distance(comb1);
					entityPoint1 = entCount;
					combPoint1 = combCount;
				}
			}

			// The second pass repeats the search but skips any pair that uses entityPoint1 or
			// combPoint1, which gives the next closest pair for entityPoint2 and combPoint2. If a
			// pass finds no candidate, its outputs keep the caller's values.
			minLen = -1;
			for (int entCount = 0; entCount < entityPoints.Count; entCount++)
			{
				if (entCount == entityPoint1)
				{
					continue;
				}

				for (int combCount = 0; combCount < combiPoints.Count; combCount++)
				{
					if (combCount == combPoint1)
					{
						continue;
					}

					Point compPoint1 = combiPoints[combCount];
					Point entityPoint = entityPoints[entCount];

					if (entityPoints.IsCrossLineXY(true, entityPoint, compPoint1, 0.001) == true)
					{
						continue;
					}

					Point compPoint2 = combiPoints[combCount];
					Point entityPoint3 = entityPoints[entCount];
					if (combiPoints.IsCrossLineXY(true, entityPoint3, compPoint2, 0.001) == true)
					{
						continue;
					}

					//比較対象ナレッジより近い距離
					if (minLen != -1.0)
					{
						Point comb2 = combiPoints[combCount];
						Point entity2 = entityPoints[entCount];
						if (minLen <= entity2.Distance(comb2))
						{
							continue;
						}
					}

					Point comb1 = combiPoints[combCount];
					Point entity1 = entityPoints[entCount];
					minLen = entity1.Distance(comb1);
					entityPoint2 = entCount;
					combPoint2 = combCount;
				}
			}
		}

		/// <summary>
		/// 余分なポイントを削除する
		/// </summary>
		private void RemoveUnusedPoint(DbEntity entity, DbEntity combiEnt)
		{
			PointArray entityPoints;
			PointArray combiPoints;
			int entityPoint1 = 0;
			int entityPoint2 = 0;
			int combPoint1 = 0;
			int combPoint2 = 0;

			entityPoints = GetPoints(entity);
			combiPoints = GetPoints(combiEnt);

			GetLineMin(entityPoints, combiPoints, ref entityPoint1, ref entityPoint2, ref combPoint1, ref combPoint2);

			// Each pair is sorted so it bounds an index range, with the points strictly between on
			// one side and the rest on the other; e.g. 6 entity points with indices 1 and 4 give
			// inside {2, 3} and outside {0, 5}.
			if (entityPoint1 > entityPoint2)
			{
				int temp = entityPoint1;
				entityPoint1 = entityPoint2;
				entityPoint2 = temp;
			}

			if (combPoint1 > combPoint2)
			{
				int temp = combPoint1;
				combPoint1 = combPoint2;
				combPoint2 = temp;
			}

			PointArray preRemovedPoints = new PointArray();
			PointArray removedPoints = new PointArray();
			for (int selectCount = 0; selectCount < entityPoints.Count; selectCount++)
			{
				if (selectCount == entityPoint1 || selectCount == entityPoint2)
				{
					continue;
				}

				if (selectCount >= entityPoint1 && selectCount <= entityPoint2)
				{
					removedPoints.Add(entityPoints[selectCount]);
					continue;
				}

				preRemovedPoints.Add(entityPoints[selectCount]);
			}

			//選択した点が選ぶべき点かどうか判断する
			Point combPoint2Point = combiPoints[combPoint2];
			Point combPoint1Point = combiPoints[combPoint1];
			Line line = new Line(combPoint1Point, combPoint2Point);

			// Whichever side has the smaller average distance to the midpoint of the combi segment
			// faces combiEnt and is deleted; equal averages delete the outside side.
			Point middle = line.Middle;
			//点列の点と線の距離の平均
			double preRemoveMiddleLen = GetAverageOfDistance(middle, preRemovedPoints);

			Point line1 = line.Middle;
			double removeMiddleLen = GetAverageOfDistance(line1, removedPoints);
			if (preRemoveMiddleLen > removeMiddleLen)
			{
				//残す
				int save = 0;
				List<int> saveIndex = new List<int>();
				for (save = 0; save < entityPoints.Count; save++)
				{
					if (save > entityPoint1 && save < entityPoint2)
					{
						saveIndex.Add(save);
					}
				}

				// Removing the highest index first means no removal shifts an index still waiting
				// in the list.
				saveIndex.Sort();
				saveIndex.Reverse();

				for (int removeIndex = 0; removeIndex < saveIndex.Count; removeIndex++)
				{
					DeletePoint(entity, saveIndex[removeIndex]);
				}

			}
			else
			{
				List<int> saveIndex = new List<int>();

				for (int save = 0; save < entityPoints.Count; save++)
				{
					if (save < entityPoint1 || save > entityPoint2)
					{
						saveIndex.Add(save);
					}
				}

				saveIndex.Sort();
				saveIndex.Reverse();

				for (int removeIndex = 0; removeIndex < saveIndex.Count; removeIndex++)
				{
					DeletePoint(entity, saveIndex[removeIndex]);
				}
			}

			//composition側
			Point line3 = entityPoints[entityPoint2];
			Point line2 = entityPoints[entityPoint1];

			Line line4 = new Line(line2, line3);

			PointArray hitPoints = new PointArray();
			PointArray hitPreRemovedPoints = new PointArray();
			for (int i = 0; i < combiPoints.Count; i++)
			{
				if (i == combPoint1 || i == combPoint2)
				{
					continue;
				}

				if (i >= combPoint1 && i <= combPoint2)
				{
					hitPoints.Add(combiPoints[i]);
					continue;

				}
				hitPreRemovedPoints.Add(combiPoints[i]);
			}

			Point line5 = line4.Middle;
			double removeMiddleLen1 = GetAverageOfDistance(line5, hitPreRemovedPoints);
			Point middle1 = line4.Middle;
			double preRemoveMiddleLen1 = GetAverageOfDistance(middle1, hitPoints);

			// Same rule as for the entity: the inside points are deleted when they are closer on
			// average, otherwise the outside points. An empty side averages 0, so with adjacent
			// indices and any outside points nothing is deleted.
			if (removeMiddleLen1 > preRemoveMiddleLen1)
			{
				//残す
				List<int> saveIndex = new List<int>();
				int index = 0;

				for (index = 0; index < combiPoints.Count; index++)
				{
					if (index > combPoint1 && index < combPoint2)
					{
						saveIndex.Add(index);
					}
				}

				saveIndex.Sort();
				saveIndex.Reverse();

				for (index = 0; index < saveIndex.Count; index++)
				{
					DeletePoint(combiEnt, saveIndex[index]);
				}
			}
			else
			{
				//削除する
				List<int> removeIndex = new List<int>();
				for (int index = 0; index < combiPoints.Count; index++)
				{
					if (index < combPoint1 || index > combPoint2)
					{
						removeIndex.Add(index);
					}
				}

				removeIndex.Sort();
				removeIndex.Reverse();

				for (int remove = 0; remove < removeIndex.Count; remove++)
				{
					DeletePoint(combiEnt, removeIndex[remove]);
				}
			}
		}

		//平均の距離を求める
		private double GetAverageOfDistance(Point point, PointArray points)
		{
			double distance = 0;
			for (int pointCount = 0; pointCount < points.Count; pointCount++)
			{
                Point point1 = points[pointCount];
				distance += point1.Distance(point);
			}

			double average;
			// An empty list averages 0 instead of dividing by zero.
			if (points.Count == 0)
			{
				average = 0;
			}
			else
			{
				average = distance / points.Count;
			}

			return average;
		}

		//位置を比較して挿入する場所を変える
		private int CompPoint(int entity_count, int points_count, int ent_num1, int ent_num2, int comb_num1, int comb_num2)
		{
			int method;


			// A pair counts as running backwards when its first index is larger, except for the
			// wrap pair (last, 0), which counts as forward; the pair (0, last) also counts as
			// backwards. With 5 points, (3, 2) and (0, 4) are backwards, while (4, 0) and (2, 3)
			// are forward. A backwards entity pair gives 2 or 1 and a forward one gives 3 or 4,
			// the first of each when the combi pair also runs backwards.
			if ((ent_num1 > ent_num2 && !(ent_num1 == entity_count - 1 && ent_num2 == 0)) ||
				(ent_num1 == 0 && ent_num2 == entity_count - 1))
			{
				if ((comb_num1 > comb_num2 && !(comb_num1 == points_count - 1 && comb_num2 == 0)
					) || (comb_num1 == 0 && comb_num2 == points_count - 1))
				{
					//パターン２
					method = 2;
				}
				else
				{
					//パターン１
					method = 1;
				}
			}
			else
			{
				if ((comb_num1 > comb_num2 && !(comb_num1 == points_count - 1 && comb_num2 == 0)
					) || (comb_num1 == 0 && comb_num2 == points_count - 1))
				{
					//パターン３
					method = 3;
				}
				else
				{
					//パターン４
					method = 4;
				}
			}

			return method;
		}

		//点の配列がエンティティの配列と同じポイントが昇順より降順か
		private bool IsAscend(int point1, int point2, int point_count)
		{
			bool ret = false;

			// Returns true for exactly the pairs that CompPoint treats as running backwards.
			if ((point1 > point2 && !(point1 == point_count - 1 && point2 == 0)) ||
				(point1 == 0 && point2 == point_count - 1))
			{
				ret = true;
			}

			return ret;
		}

		/// <summary>
		/// 結合する端点を選択
		/// </summary>
		private int GetCombMinLen(Point s1, Point e1, Point s2, Point e2)
		{
			//それぞれの距離を求める
			double[] dist = new double[4];
			dist[0] = s1.Distance(s2);
			dist[1] = s1.Distance(e2);
			dist[2] = e1.Distance(s2);
			dist[3] = e1.Distance(e2);

			//最小を探す
			int select = 0;
			int i;

			double temp = dist[0];
			// The strict comparison keeps the earliest of equal minima, so four equal distances
			// resolve to 1.
			for (i = 1; i < 4; i++)
			{
				if (temp > dist[i])
				{
					temp = dist[i];
					select = i;
				}

			}

			return select + 1;
		}
	}
}
