/*
 * Removes fabrication numbering from spiral-duct items the user picks, either before the command
 * starts or while it runs. OnCommandStatus and OnSelectingEntity both rely on IsNumberingEnable,
 * so only spiral-duct-unit facility entities that are not duct units and carry fabrication data
 * can be picked. On Enter, a spiral-duct Systematics built from the whole drawing widens the
 * selection with bend routes. It also adds the preceding and following joints, and their
 * over-joints, that share the item's systematic name and number. Each widened entity that is not a
 * duct unit has its fabrication cleared and its label removed. Labels are shown at start and
 * redrawn after each Back undo, then removed in OnEnd.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// スパイラルダクトの施工情報削除
	/// </summary>
	public class FabricateNumberSpiralDuctDelete : Command
	{
		/// <summary>
		/// 対象データ
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// ラバー
		/// </summary>
		private List< RubberOfRouteText > rubberItems;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FabricateNumberSpiralDuctDelete()
		{
		}


		/// <summary>
		/// コマンドステータス判定
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="status"></param>
		public static void OnCommandStatus(SelectEntity selectEntity,ValleLia.Tools.CommandStatus status)
		{
			// The command always exists. It is enabled when nothing is selected, or when at least
			// one selected entity passes IsNumberingEnable.
			status.Exists = true;
			status.Enabled = false;
			
			if(selectEntity.Count > 0)
			{
				for(int i= 0 ; i < selectEntity.Count ; i++)
				{
					if( IsNumberingEnable(selectEntity[i].Entity ))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				// An empty selection still enables the command so items can be picked after it
				// starts.
				status.Enabled = true;
			}
		}

		///<summary>
		///コマンドの初期化
		///</summary>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			// 開始前に選択されていたら対象を取得
			this.ObjectStart = (0 < selectEntity.Count);
			// ObjectStart records a pre-selection; OnEnter then ends the command after one
			// deletion, while a command started without one stays active for more picks.
			this.EnterByObjectStart = false;
			// This selection object is handed to the framework through SelectItem in OnStart, and
			// is cleared on Enter, on mode change and at the end.
			this.selectEntity = selectEntity;
			this.rubberItems = new List<RubberOfRouteText>();
			return true;
		}

		/// <summary>
		/// コマンドの開始
		/// </summary>
		public override void OnStart()
		{
			this.OperationMessage = "指定要删除加工信息的管";
			this.SelectItem = this.selectEntity;
			ShowRubber();
		}

		/// <summary>
		/// コマンドの終了
		/// </summary>
		public override void OnEnd()
		{
			//ラバーの削除
			DeleteRubber();
			//選択されたエンティティが所在するレイヤの選択状態を解除する
			this.selectEntity.Clear();
		}

		/// <summary>
		/// 有効モードが変更された
		/// </summary>
		public override void OnModeChanged()
		{
			//選択されたエンティティが所在するレイヤの選択状態を解除する
			this.selectEntity.Clear();
		}

		/// <summary>
		/// Enterキーが押された
		/// </summary>
		public override void OnEnter()
		{

			// Pressing Enter with nothing selected simply ends the command.
			if( 0 < this.selectEntity.Count)
			{
				FacilityEntity facility;
				DbEntities ents;
				// The systematics are rebuilt on every Enter from the current drawing, so the
				// joint links reflect deletions made earlier in the same command.
				Systematics systematics = CreateSystematicsForSpiralDuct();
				ents = selectEntity.GetEntities();
				// addIDs collects the extra IDs. A selected entity whose ID is already listed, for
				// example as an earlier item's joint, is not expanded again.
				List<uint> addIDs = new List<uint>();

				// 管路曲線と施工対象を探す
				foreach(DbEntity entity in ents.Values)
				{
					if( false == addIDs.Contains(entity.ID))
					{
						facility = entity as FacilityEntity;
						if( null != facility)
						{
							addIDs.AddRange(facility.GetBendRouteIDs());
							if(facility.IsSpiralDuct())
							{
								// The lookup is by name and number; a null entry or a missing ID
								// means only the bend routes are added for this entity.
								SystematicPipe pipe = systematics[facility.SystematicName,facility.SystematicNumber];
								if( null != pipe && pipe.IDs.ContainsKey(facility.ID))
								{
									if( null != pipe.IDs[facility.ID].BeforeJoint)
									{
										FacilityEntity beforeJoint = FindEntity(pipe.IDs[facility.ID].BeforeJoint.ID) as FacilityEntity;
										// A joint is added only when it carries the same name and
										// number, so joints belonging to a neighbouring numbered
										// run keep their data.
										if( null != beforeJoint 
										   && beforeJoint.SystematicName == facility.SystematicName 
										   && beforeJoint.SystematicNumber == facility.SystematicNumber)
										{
											addIDs.Add(pipe.IDs[facility.ID].BeforeJoint.ID);
											if( null!= pipe.IDs[facility.ID].BeforeJoint.OverJoints)
											{
												foreach(FabricateJoint joint in pipe.IDs[facility.ID].BeforeJoint.OverJoints )
												{
													FacilityEntity beforeOverJoint = FindEntity(joint.ID) as FacilityEntity;
													if( null != beforeOverJoint 
													   && beforeOverJoint.SystematicName == facility.SystematicName 
													   && beforeOverJoint.SystematicNumber == facility.SystematicNumber)
													{
														addIDs.Add(joint.ID);
													}
												}
											}
										}
									}
									if( null != pipe.IDs[facility.ID].NextJoint)
									{
										FacilityEntity nextJoint = FindEntity(pipe.IDs[facility.ID].NextJoint.ID) as FacilityEntity;
										if( null != nextJoint
										   && nextJoint.SystematicName == facility.SystematicName 
										   && nextJoint.SystematicNumber == facility.SystematicNumber)
										{
											addIDs.Add(pipe.IDs[facility.ID].NextJoint.ID);
											if( null!= pipe.IDs[facility.ID].NextJoint.OverJoints)
											{
												foreach(FabricateJoint joint in pipe.IDs[facility.ID].NextJoint.OverJoints )
												{
													FacilityEntity nextOverJoint = FindEntity(joint.ID) as FacilityEntity;
													if( null != nextOverJoint 
													   && nextOverJoint.SystematicName == facility.SystematicName 
													   && nextOverJoint.SystematicNumber == facility.SystematicNumber)
													{
														addIDs.Add(joint.ID);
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

				// addIDs may hold repeats; the Contains check keeps each entity in ents once, and
				// IDs with no entity are skipped.
				foreach(uint id in addIDs)
				{
					if( false == ents.Contains(id))
					{
						DbEntity target = FindEntity(id);
						if( null != target)
						{
							ents.Add(target);
						}
					}
				}

				// 管路曲線と施工対象に番号削除する
				foreach(DbEntity entity in ents.Values)
				{
					facility = entity as FacilityEntity;
					// Duct units are skipped here even if the expansion above added them.
					if( null != facility && false == facility.FablicateDuctUnit)
					{
						facility.ClearFabricate();
						// Labels are removed by TargetID so the deleted numbers vanish without a
						// full redraw. Flexible ducts also drop the labels of their bend-route
						// entities.
						RemoveRubber(facility.ID);

						if(facility.IsFlexibleDuct())
						{
							DbEntities bendEntities;
							bendEntities = facility.GetBendRouteEntities();
							if( null != bendEntities && 0 < bendEntities.Count)
							{
								foreach( DbEntity bendEntity in bendEntities.Values)
								{
									RemoveRubber(bendEntity.ID);
								}
							}
						}
					}
				}

				// Each Enter adds one flush, which OnBack checks through FlushCount before calling
				// Undo.
				FlushUpdateEntities();
				//選択されたエンティティが所在するレイヤの選択状態を解除する
				this.selectEntity.Clear();
	
				if( this.ObjectStart)
				{	//選択の後にコマンド開始
					CommandEnd();
				}
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Enterキーが押されたことの判定
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// 前へ
		/// </summary>
		public override void OnBack()
		{
			// After at least one flush, Back undoes and redraws the labels; with none, it sets
			// ReSelectOnEnd and ends the command.
			if (0 < FlushCount)
			{
				Undo();
				// ラバーを描画しなおす
				ShowRubber();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}

		/// <summary>
		/// 1つ前の処理が実行された
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
		}


		/// <summary>
		/// エンティティ選択
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSelectingEntity(ValleLia.Databases.DbEntity entity)
		{
			return IsNumberingEnable(entity);
		}

		/// <summary>
		/// 施工情報削除できるエンティティの判定
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private static bool IsNumberingEnable(DbEntity entity)
		{

			FacilityEntity fac = entity as FacilityEntity;
			if( null != fac)
			{
				// The checks run in order: duct units are rejected first, then anything that is
				// not a spiral-duct unit, and then fabrication data is required.
				if(fac.FablicateDuctUnit)
				{  //施工情報ダクトユニットは処理対象ではない
					return false;
				}
				if(false == fac.FablicateSpiralDuctUnit)
				{  //スパイラルダクトユニットでなければ処理対象ではない
					return false;
				}
				if( fac.HaveFabricateData() )
				{  //施工情報を持っている
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ラバーの表示
		/// </summary>
		private void ShowRubber()
		{
			DbEntities entities = null;
			// 既存のラバーを削除
			if( null != this.rubberItems )
			{
				foreach( RubberOfRouteText item in this.rubberItems)
				{
					RemoveRubberItem(item);
				}
				this.rubberItems.Clear();

				if( null != this.CurrentViewport )
				{
					// ラバーの作成
					entities = FindEntities(this.FindEntitiesCallbackNumberinged);
					// The callback keeps only numbered spiral-duct units that are not duct units,
					// before the bend-route filtering for this viewport.
					Systematics.RemoveBendRouteWithoutLongestPipe(ref entities, this.CurrentViewport);
					foreach(DbEntity  entity in entities.Values)
					{
						if( entity.IsDraw(CurrentViewport))
						{
							AddRubber(entity);
						}
					}
				}
			}

		}

		/// <summary>
		/// ラバー追加
		/// </summary>
		/// <param name="ent"></param>
		private void AddRubber(DbEntity ent)
		{
			if( null != ent)
			{
				RubberOfRouteText item;
				// Only the exact Pipe type, excluding the flexible-duct entity type, gets a pipe
				// label; everything else goes through GetFacilityRubberItem.
				if(ent.GetType() == typeof(Pipe) && ent.EntityType != "Facility.Pipe.FlexibleDuct")
				{
					item = GetPipeRubberItem(ent);
				}
				else
				{
					item = GetFacilityRubberItem(ent);
				}
				if( null != item )
				{
					AddRubberItem(item);
					this.rubberItems.Add(item);
				}
			}
		}

		/// <summary>
		/// ラバー削除
		/// </summary>
		private void DeleteRubber()
		{
			if( null != this.rubberItems )
			{
				foreach( RubberOfRouteText item in this.rubberItems)
				{
					RemoveRubberItem(item);
				}
				this.rubberItems.Clear();
			}
		}

		/// <summary>
		/// ラバー削除
		/// </summary>
		private void RemoveRubber(uint removeID)
		{
			// An ID of 0 is treated as having no target.
			if(removeID == 0 || null == this.rubberItems)
			{	// 削除データがない
				return;
			}
			// 検索して削除する
			List<RubberOfRouteText> removeItems = new List<RubberOfRouteText>();
			// Matches are collected first and removed afterwards, because removing from a List
			// during its foreach throws InvalidOperationException.
			foreach( RubberOfRouteText item in this.rubberItems)
			{
				if( item.TargetID == removeID)
				{
					RemoveRubberItem(item);
					removeItems.Add(item);
				}
			}

			foreach( RubberOfRouteText item in removeItems)
			{
				this.rubberItems.Remove(item);
			}
		}


		/// <summary>
		/// ラバー取得
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		private RubberOfRouteText GetPipeRubberItem( DbEntity ent)
		{
			Pipe pipe = ent as Pipe;
			if( null != pipe &&  false == string.IsNullOrEmpty(pipe.SystematicName) 
				&& false == pipe.ContainsHideAreas(CurrentViewport))
			{
				RubberOfRouteText text;
				Point sp = pipe.StartPoint;
				Point ep = pipe.EndPoint;
				// A near-zero-length pipe gets no label.
				if(sp.IsNear(ep))
				{//構成線が直線で距離が極端に短い場合は表示しない
					return null;
				}
				string labelText = pipe.SystematicName + "-" + pipe.SystematicNumber.ToString();
				text = new RubberOfRouteText(sp, ep, labelText);
				text.OffsetY = 0;
				text.DuctMode = true;
				text.TargetID = ent.ID;
				text.DispTriangle = true;
				text.DrawingTargetIDOnly = true;
				return text;
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// ラバー取得
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		private RubberOfRouteText GetFacilityRubberItem(DbEntity ent)
		{
			FacilityEntity fac = ent as FacilityEntity;
			if( null != fac &&  false ==fac.FablicateDuctUnit
			   &&  false ==  string.IsNullOrEmpty(fac.SystematicName))
			{

				if(null != CurrentViewport && fac.ContainsHideAreas(CurrentViewport))
				{
					return null;
				}
				RubberOfRouteText text;
				Point sp = fac.BasePoint;
				Point ep = fac.BasePoint;
				Point vector = fac.Vector;
				// The direction defaults to the entity's vector, then becomes the reverse of
				// chained item 1's vector. If item 2 is not parallel to that, it becomes the X
				// vector mapped through the viewport's reverse matrix.
				if(null != fac.get_ChainedItem(1))
				{	//後点
					vector = -fac.get_ChainedItem(1).Vector;
					if(null != fac.get_ChainedItem(2) && false == fac.get_ChainedItem(2).Vector.IsParallel(vector))
					{	//前点の ベクトルと後点のベクトルが平行でない
						vector = Point.XVector;
						if(null != CurrentViewport)
						{	//表示図面がある
							var mat = CurrentViewport.TransformReverseMatrix;
							vector *= mat;
						}
					}
				}
				// sp and ep both hold BasePoint here, so this branch rebuilds the segment around
				// the route base point.
				if( sp.IsNear(ep))//極端に距離がちかい場合はベクトルと始点をくっつける
				{
					Point bp;
					bp = fac.GetRouteInfomationBasePoint(true);
					
					// With both chained points present, size is the mean of their distances from
					// bp; e.g. 300 and 500 give 400. The segment then runs from bp - vector*400 to
					// bp + vector*400.
					double size = 500.0;
					if( null != fac.get_ChainedItem(1) &&  null != fac.get_ChainedItem(2))
					{	//後ろ点があるので、前点後点の距離からオフセットを求めてみる。
						size = ( bp.Distance(fac.get_ChainedItem(2).Point) 
						            + bp.Distance (fac.get_ChainedItem(1).Point ) ) / 2.0;
					}
					Point spVector = vector * size;
					sp = bp - spVector;
					Point epVector = vector * size;
					ep = bp + epVector;
				}

				// The label has three parts, e.g. "A-3-2".
				string labelText = fac.SystematicName+ "-"
							  + fac.SystematicNumber.ToString()+ "-"
							  + fac.SystematicJointNumber.ToString();
				text = new RubberOfRouteText(sp, ep, labelText);
				text.DuctMode = true;
				text.TargetID = ent.ID;
				text.DispTriangle = true;
				text.DrawingTargetIDOnly = true;
				return text;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 番号付けしているか
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private bool FindEntitiesCallbackNumberinged(DbEntity entity)
		{
			FacilityEntity fac = entity as FacilityEntity;
			if( null != fac && fac.FablicateDuctUnit == false && fac.FablicateSpiralDuctUnit &&
			   false == string.IsNullOrEmpty(fac.SystematicName))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 番号表示用の施工情報作成
		/// </summary>
		private Systematics CreateSystematicsForSpiralDuct()
		{
			//施工情報を作成
			Systematics systematics = new Systematics(true);
			//処理が遅いのでエンティティをキャッシュしておく
			this.BeginBufferingOfEntities();
			//施工情報に、配管、フランジ、溶接、スパイラルダクトを入れる
			systematics.Add(FindEntities(),false);
			this.EndBufferingOfEntities();

			//ソートする為に製図順心情報を取得しておく
			DbEntities entities = null;
			SystematicOrder systematicOrder = null; //製図順心情報
			entities = FindEntities(typeof(SystematicOrder));
			if(null != entities && 0 < entities.Count)
			{
				// 先頭の値を取の得
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator e =  entities.Values.GetEnumerator();
				if( e.MoveNext())
				{
					systematicOrder = (SystematicOrder)e.Current;
				}
			}
			//製図順心で並び替えをする
			if( null != systematicOrder)
			{	//製図順心の設定がある場合
				// As in the list command, only the first SystematicOrder found decides the order,
				// and null is passed when there is none.
				systematics.Sort(systematicOrder.Order);
			}
			else
			{	//製図順心の設定がない場合
				systematics.Sort(null);
			}
			return systematics;
		}


	}//FabricateNumberSpiralDuctDelete--
}//namespace--
