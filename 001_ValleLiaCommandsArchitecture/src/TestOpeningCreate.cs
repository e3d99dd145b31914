/*
 * Cuts openings into selected walls, floors, roofs and ceilings, using selected polylines and
 * circles as the outline shapes. OnSelectingEntity limits what can be picked, and OnInitialize
 * stores the selection and notes whether the command began with objects already chosen.
 * OnInitialize must run first, because every later step reads the selectEntity field it sets. On
 * Enter, CreateOpening sorts the selection into structures and outlines, projects each outline
 * onto each structure's plane and adds it as an opening. The updates are then flushed and the
 * selection is cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Commands;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using Circle = ValleLia.Entities.General.Circle;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 開口部を作成するクラスです。
	/// </summary>
	public class TestOpeningCreate : Command
	{
		/// <summary>
		/// Selection shared by all steps; OnStart hands it to SelectItem so picks accumulate here,
		/// and CreateOpening and GetVectorOfFrame read it.
		/// </summary>
		private SelectEntity selectEntity;

		public TestOpeningCreate()
		{
		}

		/// <summary>
		/// コマンドの初期化処理
		/// </summary>
		/// <param name="cmd">コマンド文字列配列</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択された要素</param>
		/// <returns>成功すれば、true</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{

			// True when entities were preselected at launch; OnEnter then ends the command after
			// one pass instead of waiting for another selection.
			ObjectStart=selectEntity.Count>0;

			this.selectEntity=selectEntity;

			return true;
		}
		
		/// <summary>
		/// コマンドを開始する時の処理
		/// </summary>
		public override void OnStart()
		{
			// 要素選択を最初に行う
			this.SelectItem = this.selectEntity;

			OperationMessage = "Please choose structure made opening and polyline used as opening shape.";
		}

		/// <summary>
		/// コマンド実行が完了した時の処理
		/// </summary>
		public override void OnEnd()
		{	
		
		}

		/// <summary>
		/// [Enter]キーを押した時の処理
		/// </summary>
		public override void OnEnter()
		{
			// Pressing Enter with nothing selected ends the command, so a second Enter after a
			// cleared selection finishes it.
			if(this.selectEntity.Count==0)
			{
				CommandEnd();
				return;
			}

			CreateOpening();

			FlushUpdateEntities();

			// Clearing lets the user pick a new set for another opening when the command was
			// started without a preselection.
			selectEntity.Clear();

			if(ObjectStart)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// [Enter]キーのステータスが更新された時の処理
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// [BS]キーを押した時の処理
		/// </summary>
		public override void OnBack()
		{ 
		}

		/// <summary>
		/// [BS]キーのステータスが更新された時の処理
		/// </summary>
		/// <param name="status">ステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// エンティティー選択が変更された時の処理
		/// </summary>
		/// <param name="entity">エンティティー</param>
		/// <returns>成功すれば、true</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{		
			// Exact type comparison, so subclasses of these types are not selectable.
			if(entity.GetType()==typeof(AWall) || 
				entity.GetType()==typeof(AFloor) || 
				entity.GetType()==typeof(ARoof) || 
				entity.GetType()==typeof(ACeiling) ||
				entity.GetType()==typeof(Polyline) ||
				entity.GetType()==typeof(Circle)
				)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 開口部を作成します。
		/// </summary>
		private void CreateOpening()
		{
			DbEntities strWalls=new DbEntities();
       
			List<PointArray> polylineList=new List<PointArray>();

			// Structures go to strWalls; polylines contribute their point list directly; circles
			// are first converted into a polygon point list.
			for(int i=0;i<this.selectEntity.Count;i++)
			{
				Type type=this.selectEntity[i].Entity.GetType();

				if(type==typeof(AWall) || 
					type==typeof(AFloor) || 
					type==typeof(ARoof) || 
					type==typeof(ACeiling)
					)
				{
					strWalls.Add(this.selectEntity[i].Entity);
				}
				else if(type==typeof(Polyline))
				{
					Polyline pline=this.selectEntity[i].Entity as Polyline;
					polylineList.Add(pline.Points);
				}
				else if(type==typeof(Circle))
				{
					Circle circle=this.selectEntity[i].Entity as Circle;

					PointArray circleArray=new PointArray();
					// The circle becomes a polygon: each step rotates the radius vector about the
					// circle's normal by 360/divCount degrees. For example, if divCount is 36, the
					// step is 10 degrees and the loop adds 35 points after the first, 36 in total.
					int divCount=Calc.GetDivideCount(360,circle.Radius);
					Matrix matrix=Matrix.RotationV(circle.Normal,360.0/divCount);

					Point vect=circle.YVector*circle.Radius;

					// The polygon starts at the point one radius along the circle's YVector from
					// its base point.
					circleArray.Add(circle.BasePoint+vect);
					// When divCount is 1, only the start point is added.
					if(1<divCount)
					{
						for(int v=(divCount-1);v>0;v--)
						{
							vect=matrix.MultiplyTo(vect);
							circleArray.Add(circle.BasePoint+vect);
						}
					}

					polylineList.Add(circleArray);

				}
			}

			// Every outline is applied to every structure, so two structures and two outlines
			// produce four openings.
			foreach(ArchitectureEntity entWall in strWalls.Values)
			{
				foreach(PointArray polyline in polylineList)
				{
					AWall wall=entWall as AWall;
					AFloor floor=entWall as AFloor;
					ACeiling ceiling=entWall as ACeiling;
					ARoof roof=entWall as ARoof;

					PointArray aopArray=new PointArray();
					// A wall's points are projected onto the plane through its BasePoint, with
					// YVector as that plane's normal. Floors, ceilings and roofs use their Normal
					// instead.
					if(wall!=null)
					{
						//壁面を選択の時は射影する
						for(int i=0;i<polyline.Count;i++)
						{
							Point checkPoint=polyline[i];
							Point yvr=wall.YVector;
							Point prPoint=Plane.Project(wall.BasePoint,yvr,checkPoint);
                        
							aopArray.Add(prPoint);
						}
					}
					else if(floor!=null)
					{
						//床面を射影する
						for(int i=0;i<polyline.Count;i++)
						{
							Point checkPoint=polyline[i];
							Point yvr=floor.Normal;
							Point prPoint=Plane.Project(floor.BasePoint,yvr,checkPoint);
                        
							aopArray.Add(prPoint);
						}
					}
					else if(ceiling!=null)
					{
						//天井面を射影する
						for(int i=0;i<polyline.Count;i++)
						{
							Point checkPoint=polyline[i];
							Point yvr=ceiling.Normal;
							Point prPoint=Plane.Project(ceiling.BasePoint,yvr,checkPoint);
                        
							aopArray.Add(prPoint);
						}
					}
					else if(roof!=null)
					{
						//屋根面を射影する
						for(int i=0;i<polyline.Count;i++)
						{
							Point checkPoint=polyline[i];
							Point yvr=roof.Normal;
							Point prPoint=Plane.Project(roof.BasePoint,yvr,checkPoint);
                        
							aopArray.Add(prPoint);
						}
					}

					Point xv=new Point(),yv=new Point(),zv=new Point();
					GetVectorOfFrame(ref xv,ref yv,ref zv,entWall);

					// The projected points are passed to the matching structure's AddOpening; an
					// entity of none of the four types gets no opening.
					if(wall!=null)
					{
						//穴開け
						wall.AddOpening(aopArray);
					}
					else if(floor!=null)
					{
						//穴開け
						floor.AddOpening(aopArray);
					}
					else if(ceiling!=null)
					{
						//穴開け
						ceiling.AddOpening(aopArray);
					}
					else if(roof!=null)
					{
						//穴開け
						roof.AddOpening(aopArray);
					}
				}
			}
		}

		/// <summary>
		/// 基準になる壁の方向ベクトル
		/// </summary>
		/// <param name="xv">X方向ベクトルの返し値</param>
		/// <param name="yv">Y方向ベクトルの返し値</param>
		/// <param name="zv">Z方向ベクトルの返し値</param>
		/// <param name="entArchitecture">対象構造体</param>
		private void GetVectorOfFrame(ref Point xv,ref Point yv,ref Point zv,ArchitectureEntity entArchitecture)
		{
			// The axes come from the first selected entity, not from entArchitecture. If that
			// entity is not one of the four structure types, the ref arguments keep their incoming
			// values.
			AWall wall=selectEntity[0].Entity as AWall;
			AFloor floor=selectEntity[0].Entity as AFloor;
			ACeiling ceiling=selectEntity[0].Entity as ACeiling;
			ARoof roof=selectEntity[0].Entity as ARoof;

			if(wall!=null)
			{
				// For a wall, the second axis is its Normal and the third is its YVector. Floors,
				// ceilings and roofs swap these, using YVector second and Normal as the third
				// axis.
				xv=wall.Vector;
				yv=wall.Normal;
				zv=wall.YVector;
			}
			else if(floor!=null)
			{
				xv=floor.Vector;
				yv=floor.YVector;
				zv=floor.Normal;
			}
			else if(ceiling!=null)
			{
				xv=ceiling.Vector;
				yv=ceiling.YVector;
				zv=ceiling.Normal;
			}
			else if(roof!=null)
			{
				xv=roof.Vector;
				yv=roof.YVector;
				zv=roof.Normal;
			}
		}

		/// <summary>
		/// 開始要素に対して開口部を作る	
		/// </summary>
		private void OpeningToPolyfaceSolid()
		{
			// Collects PaintArea and Polyline entities by exact type from the selection.
			DbEntities strWalls=new DbEntities();
			DbEntities polylines=new DbEntities();

			for(int i=0;i<this.selectEntity.Count;i++)
			{
				if(this.selectEntity[i].Entity.GetType()==typeof(PaintArea))
				{
					strWalls.Add(this.selectEntity[i].Entity);
				}
				else if(this.selectEntity[i].Entity.GetType()==typeof(Polyline))
				{
					polylines.Add(this.selectEntity[i].Entity);
				}
			}

			string linkageName;
			foreach(PaintArea paintArea in strWalls.Values)
			{
				foreach(Polyline polyline in polylines.Values)
				{
				
					linkageName="Opening.";
					// Links each polyline to each paint area under a key made from "Opening." and
					// the polyline's ID, so one polyline gets a distinct key per area pairing.
					paintArea.AddLinkageItem(linkageName+polyline.ID,polyline,null,null);
				
				}
			}
		}
	}
}
