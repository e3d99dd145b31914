/*
 * Builds a numbering overview of fabrication data for the whole drawing, lets the user edit it in
 * a modal dialog, and writes the edits back to the entities. OnInitialize collects every entity
 * into a Systematics object, using spiral-duct mode when the fourth command token is "SpiralDuct".
 * It then sorts that object by the first SystematicOrder entity found, or with null when there is
 * none. OnStart labels numbered pipes, flexible pipes and nipple joints with route-text rubbers
 * and opens the dialog. On OK, UpdateSystematics applies the delete and update flags, flushes once
 * and redraws the labels. OnEnd removes whatever rubbers remain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 施工情報一覧コマンド
	/// </summary>
	public class FabricateNumberList : Command
	{
		/// <summary>
		/// 施工情報
		/// </summary>
		private Systematics systematics;
		/// <summary>
		/// ラバー
		/// </summary>
		private List< RubberOfRouteText > rubberItems;

		/// <summary>
		/// スパイラルダクトの施工か
		/// </summary>
		private bool isSpiralDuctFabricate = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FabricateNumberList()
		{
		}

		///<summary>
		///コマンドの初期化
		///</summary>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			// The pre-selection is dropped because this command reads every entity found in the
			// drawing rather than the selection.
			selectEntity.Clear();

			//スパイラルダクトの施工かを判定
			if(3 < cmd.Length)
			{
				// The length check above guards this index, so a command with three or fewer
				// tokens keeps the normal, non-spiral mode.
				if( cmd[3] == "SpiralDuct")
				{
					this.isSpiralDuctFabricate = true;
				}
			}

			//施工情報を作成
			this.systematics = new Systematics(this.isSpiralDuctFabricate);
			//処理が遅いのでエンティティをキャッシュしておく
			this.BeginBufferingOfEntities();
			//施工情報に、配管、フランジ、溶接、ダクト、フレキ、を入れる
			this.systematics.Add(FindEntities());
			// This pairs with BeginBufferingOfEntities, so the entity cache covers only the Add
			// call that walks the whole drawing.
			this.EndBufferingOfEntities();

			//ソートする為に製図順心情報を取得しておく
			DbEntities entities = null;
			SystematicOrder systematicOrder = null; //製図順心情報
			entities = FindEntities(typeof(SystematicOrder));
			if(null != entities && 0 < entities.Count)
			{
				// 先頭の値を取の得
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator e =  entities.Values.GetEnumerator();
				// Only the first SystematicOrder in enumeration order is used; any further ones
				// are ignored.
				if( e.MoveNext())
				{
					systematicOrder = (SystematicOrder)e.Current;
				}
			}
			//製図順心で並び替えをする
			if( null != systematicOrder)
			{	//製図順心の設定がある場合
				this.systematics.Sort(systematicOrder.Order);
			}
			else
			{	//製図順心の設定がない場合
				// Sort is still called, with null, when the drawing has no order entity, so the
				// list goes through Sort in both cases.
				this.systematics.Sort(null);
			}

			//ラバーのリスト
			this.rubberItems = new List<RubberOfRouteText>();

			// Initialization always succeeds; rubberItems must already exist before OnStart
			// because ShowRubber does nothing while it is null.
			return true;
		}

		/// <summary>
		/// コマンドの開始
		/// </summary>
		public override void OnStart()
		{
			//ダイアログに施工情報を渡す
			ShowRubber();
			FabricateNumberingDialog dialog;
			// The dialog works on a clone, so this.systematics keeps its sorted contents if the
			// dialog is cancelled; only the OK path replaces it.
			dialog = new FabricateNumberingDialog(this.systematics.Clone());
			if( DialogResult.OK == ModalDialog.Show(dialog))
			{	//編集した施工情報をリストに反映
				UpdateSystematics(dialog.EditedSystematics); 
			}
			// The command ends right after the dialog whatever its result, and OnEnd then removes
			// the labels shown above.
			CommandEnd();
		}

		/// <summary>
		/// コマンドの終了
		/// </summary>
		public override void OnEnd()
		{
			DeleteRubber();
		}

		/// <summary>
		/// 有効モードが変更された
		/// </summary>
		public override void OnModeChanged()
		{
		}
			


		/// <summary>
		/// 編集した作業情報をリストに反映
		/// </summary>
		/// <param name="systematics"></param>
		private void UpdateSystematics( Systematics systematics )
		{
			// A null result from the dialog leaves entities and labels unchanged.
			if(null != systematics)
			{
				//変更を加えたかフラグ
				bool fabrication = false;

				// Each systematic goes through two phases: a drawing-wide clear when it is flagged
				// for deletion, then per-pipe updates or deletions for its pipe entries.
				foreach(Systematic systematic in systematics.SystematicsDic.Values)
				{	//施工情報の数分
					//施工情報削除 削除指定があるかつ更新フラグが立っている
					if(systematic.Update && systematic.DeleteFlag)
					{	//施工情報
						foreach(DbEntity ent in FindEntities())
						{
							// Entities with the valve-joint interface are matched by their
							// valve-joint systematic name, because they cannot be found by ID. If
							// that name differs, they fall through to the ordinary SystematicName
							// test.
							var fabricateListUpForValveJoint = ent as IFabricateListUpForValveJoint;

							//伸縮管ジョイントの施工情報はID指定で取得できない
							// システマティック情報から削除するため、条件にマッチしたものを施工情報からクリアする
							if(fabricateListUpForValveJoint != null &&  fabricateListUpForValveJoint.SystematicNameForValveJoint == systematic.Name)
							{
								((FacilityEntity)ent).ClearFabricate();
							}
							else
							{
								FacilityEntity fac = ent as FacilityEntity;
								//既に設定されている系統が消された時
								if( null != fac
								   && false == String.IsNullOrEmpty(fac.SystematicName)
								   && fac.SystematicName==systematic.Name)
								{
									fac.ClearFabricate();
								}
							}
						}
					}

					//配管の数分
					foreach(SystematicPipe pipe in systematic.Pipes)
					{
						// A pipe entry is processed when either its whole systematic or that one
						// pipe is marked as updated.
						if(systematic.Update || pipe.Update)
						{	//系統に対するdictionaryの数分
							foreach(uint id in pipe.IDs.Keys)
							{
								FacilityEntity entity = FindEntity(id) as FacilityEntity;
								if(null != entity)
								{	//エンティティが見つかった
									// A deletion flag on either the pipe or its systematic sends
									// the entity to FabricateDeleteEntities instead.
									if(false == pipe.Delete && false == systematic.DeleteFlag)
									{	//削除指定がない
										var isSpiralDuct = this.isSpiralDuctFabricate;
										if(isSpiralDuct)
										{
											//施工で取得してきた情報がスパイラルダクトの情報である

											if(-1 != pipe.Number)
											{	//継手番号範囲リストがある
												var useBeforeJoint = pipe.UseBeforeJoint;
												Systematics.FabricateUpdateEntities(entity, systematic.Name,pipe.Number,useBeforeJoint,useBeforeJoint,this.CurrentViewport, isSpiralDuct);
											}
											else
											{
												//ユニット番号をぶち込む
												var fabricationJoint = pipe.Data.BeforeJoint as FabricateJointForSpiralDuct;
												// When Number is -1 in spiral-duct mode, the entity
												// takes the name and the preceding joint's
												// systematic number directly. If BeforeJoint is not
												// a FabricateJointForSpiralDuct, nothing is written,
												// but the entity still counts as changed.
												if(fabricationJoint != null)
												{
													// データ登録の判定に使うカートリッジ番号を使用しているのでここではID値を使用しない
													entity.SystematicName = systematic.Name;
													// The cast to short keeps only the low 16 bits if
													// the joint number is outside the short range.
													entity.SystematicNumber = (short)fabricationJoint.SystematicNumber;
												}
											}
										}
										else
										{
											//施工番号をコネクタで群化するか
											var useBeforeJoint = pipe.UseBeforeJoint;
											Systematics.FabricateUpdateEntities(entity, systematic.Name,pipe.Number,useBeforeJoint,useBeforeJoint,this.CurrentViewport, false);
										}
									}
									else
									{
										Systematics.FabricateDeleteEntities(entity);
									}
									// This is set for every found entity in a processed entry,
									// whether it was updated or deleted, so one flush covers all
									// the changes.
									fabrication = true;
								}
							}
						}
					}
				}
				if(true == fabrication)
				{
					// The changes are flushed once, after all loops; Clean and the label refresh
					// run only when at least one entity was touched.
					FlushUpdateEntities();

					//不要な管路曲線を削除
					systematics.Clean();

					// 修正する番号表示させるのにそのメソッドをやってる
					this.systematics = systematics;
					// ShowRubber rebuilds the labels from the entities' updated names and numbers,
					// not from the systematics object.
					ShowRubber();
				}

			}
		}


		/// <summary>
		/// ラバーの表示
		/// </summary>
		private void ShowRubber()
		{
			// All current labels are removed first, even when there is no viewport; new ones are
			// added only when CurrentViewport is set.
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
					// ラバーの描画
					entities = FindEntities(typeof( Pipe));
					// entities is passed by ref, so the loop below iterates whatever collection
					// RemoveBendRoute leaves.
					Systematics.RemoveBendRoute(ref entities);
					foreach(DbEntity  entity in entities.Values)
					{
						if( entity.IsDraw(CurrentViewport))
						{
							RubberOfRouteText item;
							item = GetPipeRubberItem(entity);
							if( null != item )
							{
								AddRubberItem(item);
								this.rubberItems.Add(item);
							}
						}
					}

					entities = FindEntities(typeof( FlexiblePipe));
					foreach(DbEntity  entity in entities.Values)
					{
						if( entity.IsDraw(CurrentViewport))
						{
							RubberOfRouteText item;
							item = GetFlexiblePipeRubberItem(entity);
							if( null != item )
							{
								AddRubberItem(item);
								this.rubberItems.Add(item);
							}
						}
					}


					entities = FindEntities(typeof( Joint ));
					foreach(DbEntity  entity in entities.Values)
					{
						RubberOfRouteText item;

						if( entity.IsDraw(CurrentViewport))
						{
							item = GetJointRubberItem(entity);
							if( null != item )
							{
								AddRubberItem(item);
								this.rubberItems.Add(item);
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// ラバーの削除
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
		/// ラバーの取得
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		private RubberOfRouteText GetPipeRubberItem( DbEntity ent)
		{
			Pipe pipe = ent as Pipe;
			// Only pipes with a systematic name that lie outside the viewport's hide areas get a
			// label.
			if( null != pipe &&  false == string.IsNullOrEmpty(pipe.SystematicName) 
				&& false == pipe.ContainsHideAreas(CurrentViewport))
			{
				RubberOfRouteText text;
				double offset = 0.0;

				// The label is offset by half the outside size for pipe types or half the diameter
				// for round ducts, otherwise 0. For example, Outside 60 gives OffsetY 30.
				if( pipe.Size.IsPipeType())
				{
					offset = pipe.Size.Outside / 2.0;
				}
				else if(pipe.Size.IsCircleDuctType())
				{
					offset = pipe.Size.Diameter / 2.0;
				}

				Point sp = pipe.StartPoint;
				Point ep = pipe.EndPoint;
				// The label is "name-number", e.g. name A and number 3 give "A-3".
				string labelText = pipe.SystematicName + "-" + pipe.SystematicNumber.ToString();
				text = new RubberOfRouteText(sp, ep, labelText);
				text.OffsetY = (float)offset;
				text.TargetID = ent.ID;
				return text;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// ラバーの取得
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		private RubberOfRouteText GetFlexiblePipeRubberItem(DbEntity ent)
		{
			FlexiblePipe flexible = ent as FlexiblePipe;
			if( null != flexible &&  false == string.IsNullOrEmpty(flexible.SystematicName) 
				&& false == flexible.ContainsHideAreas(CurrentViewport))
			{
				RubberOfRouteText text;
				double offset = 0.0;

				if( flexible.Size.IsPipeType())
				{
					offset = flexible.Size.Outside / 2.0;
				}
				else if(flexible.Size.IsCircleDuctType())
				{
					offset = flexible.Size.Diameter / 2.0;
				}
				
				string labelText;
				// Spiral-duct-unit flexible pipes also append the joint number ("A-3-2"). Both
				// branches span the middle line from parameter 0 to 1.
				if(flexible.FablicateSpiralDuctUnit)
				{
					Point sp = flexible.get_OnLinePoint(flexible.GetMiddleLine(), 0.0);
					Point ep = flexible.get_OnLinePoint(flexible.GetMiddleLine(), 1.0);
					labelText = flexible.SystematicName + "-" + flexible.SystematicNumber.ToString() + "-" + flexible.SystematicJointNumber.ToString();
					text = new RubberOfRouteText(sp, ep, labelText);
				}
				else
				{
					Point ep = flexible.get_OnLinePoint(flexible.GetMiddleLine(), 1.0);
					labelText = flexible.SystematicName + "-" + flexible.SystematicNumber.ToString();
					text = new RubberOfRouteText(flexible.get_OnLinePoint(flexible.GetMiddleLine(), 0.0), ep, labelText);
				}
				
				text.OffsetY = (float)offset;
				text.TargetID = ent.ID;
				return text;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// ラバーの取得
		/// </summary>
		/// <param name="ent"></param>
		/// <returns></returns>
		private RubberOfRouteText GetJointRubberItem(DbEntity ent)
		{
			Joint joint = ent as Joint;

			// Only nipple joints are labelled; the label runs between chained items 1 and 2 and
			// gets no OffsetY.
			if( null != joint &&  false == string.IsNullOrEmpty(joint.SystematicName) 
				&& joint.IsNipple() && false == joint.ContainsHideAreas(CurrentViewport))
			{
				RubberOfRouteText text;
				Point sp = joint.get_ChainedItem((short)1).Point;
				Point ep = joint.get_ChainedItem((short)2).Point;

				string labelText;
				if(joint.FablicateSpiralDuctUnit)
				{  
					labelText = joint.SystematicName + "-" + joint.SystematicNumber.ToString() + "-" + joint.SystematicJointNumber.ToString();
					text = new RubberOfRouteText(sp, ep, labelText);
				}
				else
				{
					labelText = joint.SystematicName + "-" + joint.SystematicNumber.ToString();
					text = new RubberOfRouteText(sp, ep, labelText);
				}
				
				text.TargetID = ent.ID;
				return text;
			}
			else
			{
				return null;
			}
		}




	}//FabricateNumberList--
}//namespace--
