/*
 * Runs an interactive command that places cylindrical or box-shaped sleeve entities, choosing
 * among fourteen integer variants that fall into four groups: round horizontal, box horizontal,
 * round vertical and box vertical. Horizontal variants take two picked points that give the axis
 * and length. Vertical variants take one point plus the panel length and, for boxes, an optional
 * rotation. Each mouse move rebuilds one reused preview entity through the Create helpers. A final
 * pick runs CheckParameters, then either flushes the entity with its interference link or cancels
 * the pending update. Shared state is the option panel, the two preview fields, the last hovered
 * point and the box rotation matrix, so OnInitialize must run before any handler reads panel.
 */
using System;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using System.Collections.Specialized;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// スリーブ作図コマンドのクラスです。
	/// </summary>
	public class SleeveCreate : Command
	{
		/// <summary>
		/// Holds the picked points; its Count tells each handler which stage it is in, with one
		/// held point meaning a horizontal sleeve is waiting for its second end.
		/// </summary>
		private SelectPoint selectPoint;
		/// <summary>
		/// Preview cylinder reused across mouse moves; while it is null the next Create call asks
		/// CreateEntity for a new one, which is why it is reset to null after every flush or
		/// cancel.
		/// </summary>
		private ValleLia.Entities.Architecture.SleeveCylinder entityCylinder;
		/// <summary>
		/// Preview box for the corner and cube variants, reused and reset the same way as
		/// entityCylinder.
		/// </summary>
		private ValleLia.Entities.Architecture.SleeveCube entityCube;
		/// <summary>
		/// Option panel whose SleeveType, sizes, height rules and position settings every Create
		/// helper reads; it is built in OnInitialize and stays null before that.
		/// </summary>
		private SleeveCreatePanel panel;
		/// <summary>
		/// Layer keys handed to SetDefaultLayerInfo and SetLayerInitial: round horizontal variants
		/// use the beam key, box horizontal variants the wall key, and all vertical variants the
		/// ceiling key.
		/// </summary>
		private const string BeamLayerInitialKey="スリーブ･インサート\\スリーブ\\梁";
		private const string WallLayerInitialKey="スリーブ･インサート\\スリーブ\\壁";
		private const string CeilingLayerInitialKey="スリーブ･インサート\\スリーブ\\床";
		/// <summary>
		/// Extra rotation for vertical boxes; identity after OnInitialize and replaced by the
		/// rotate control's PlaneMatrix in ButtonClickEvent. It is applied after each CreateCubeV
		/// call because CreateCubeV resets orientation from the picked point.
		/// </summary>
		private Matrix cubeMatrix;
		/// <summary>
		/// Copy of the last hovered point, taken in OnMovePoint, so a panel or rotation change can
		/// rebuild the preview at the cursor without waiting for another mouse move.
		/// </summary>
		private SelectedPoint tempPointBak;
		/// <summary>
		/// Assigned only in OnShownContextForm for vertical box variants, so OnSpuitedLine and
		/// ButtonClickEvent depend on that form having been shown.
		/// </summary>
		private SpotPartsRotateControl rotateContext=null;
		/// <summary>
		/// 円形横（上）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundHorizonKami=0;
		/// <summary>
		///円形横（実）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundHorizonZitu=1;
		/// <summary>
		///円形横（実･ツバ）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundHorizonZituTuba=2;
		/// <summary>
		/// 円形横（Ｖと表示される断面）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundHorizonVU=3;
		/// <summary>
		/// 円形横（鉄のスリーブ）の作図を表します。
		/// </summary>
		public const int SleeveTypeRoundHorizonTetu=4;
		/// <summary>
		///角形横のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeCornerHorizon=5;
		/// <summary>
		///角形横の実どうの作図を表します。
		/// </summary>
		public const int SleeveTypeCubeZituHorizon=6;
		/// <summary>
		/// 円形縦（上）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundVerticalKami=7;
		/// <summary>
		///円形縦（実）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundVerticalZitu=8;
		/// <summary>
		/// 円形縦（実･ツバ）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundVerticalZituTuba=9;
		/// <summary>
		/// 円形縦（Ｖと表示される断面）のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeRoundVerticalVU=10;
		/// <summary>
		///円形縦（鉄のスリーブ）作図を表します。
		/// </summary>
		public const int SleeveTypeRoundVerticalTetu=11;
		/// <summary>
		/// 角形縦のスリーブ作図を表します。
		/// </summary>
		public const int SleeveTypeCornerVertical=12;
		/// <summary>
		/// 角形縦の実どうの作図を表します。
		/// </summary>
		public const int SleeveTypeCubeZituVertical=13;
		/// <summary>
		/// SleeveCreate クラスのコンストラクタです。
		/// </summary>
		public SleeveCreate()
			: base()
		{
		}
		/// <summary>
		/// 水平線かどうかの判定を取得します。
		/// </summary>
		public bool IsHorizon
		{
			// True for variants 0 through 6; any other value, including one outside the declared
			// constants, gives false.
			get
			{
				bool ret=false;

				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
						ret=true;
						break;
				}
				return ret;
			}
		}
		/// <summary>
		/// 垂直線かどうかの判定を取得します。
		/// </summary>
		public bool IsVertical
		{
			// True for variants 7 through 13; a value outside 0 to 13 makes both IsHorizon and
			// IsVertical false.
			get
			{
				bool ret=false;

				switch(panel.SleeveType)
				{
					case SleeveTypeRoundVerticalKami:
					case SleeveTypeRoundVerticalZitu:
					case SleeveTypeRoundVerticalZituTuba:
					case SleeveTypeRoundVerticalVU:
					case SleeveTypeRoundVerticalTetu:
					case SleeveTypeCornerVertical:
					case SleeveTypeCubeZituVertical:
						ret=true;
						break;
				}
				return ret;
			}
		}
		/// <summary>
		/// スリーブシリンダーであるか判定を取得します。
		/// </summary>
		public bool IsSleeveCylinder
		{
			// Covers the round variants of both orientations, 0 to 4 and 7 to 11; SetEntityNullptr
			// uses it to choose which preview field to release.
			get
			{
				bool ret=false;

				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
					case SleeveTypeRoundVerticalKami:
					case SleeveTypeRoundVerticalZitu:
					case SleeveTypeRoundVerticalZituTuba:
					case SleeveTypeRoundVerticalVU:
					case SleeveTypeRoundVerticalTetu:
						ret=true;
						break;
				}
				return ret;
			}
		}
		/// <summary>
		/// スリーブキューブであるか判定を取得します。
		/// </summary>
		public bool IsSleeveCube
		{
			// Covers the box variants 5, 6, 12 and 13; together with IsSleeveCylinder it splits
			// the fourteen variants into round and box.
			get
			{
				bool ret=false;

				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCornerVertical:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
					case SleeveCreate.SleeveTypeCubeZituVertical:
						ret=true;
						break;
				}
				return ret;
			}
		}

		/// <summary>
		/// コマンドの作図機能の初期化を行います。
		/// </summary>
		/// <param name="cmd">
		/// コマンド文字列情報
		/// </param>
		/// <param name="args">
		/// 引数
		/// </param>
		/// <param name="selectEntity">
		/// 選択エンティティ情報 
		/// </param>
		/// <returns>
		/// 正常に初期化できたらtrue
		/// 異常があった場合はfalseで返却
		/// </returns>
		public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
		{
			// Any entity selected before the command starts is discarded; the command works only
			// from its own picked points.
			selectEntity.Clear();
			int sleeveType=0;
			// With three or fewer command tokens, or an unknown token, sleeveType stays 0, which is
			// round horizontal Kami.
			if(cmd.Length>3)
			{
				if(cmd[3]=="RoundHorizon")
				{
					string item="SleeveCreate.SleeveTypeRound";
					// The stored setting is written by OnEnd as one of the horizontal round
					// constants 0 to 4, so a horizontal start uses it unchanged.
					sleeveType=Application.Settings.GetInt32(item,SleeveCreate.SleeveTypeRoundHorizonKami);
				}
				else if(cmd[3]=="RoundVertical")
				{
					string item="SleeveCreate.SleeveTypeRound";
					// Adding 7 turns a stored horizontal round constant into its vertical twin,
					// e.g. stored 2 (RoundHorizonZituTuba) becomes 9 (RoundVerticalZituTuba). This
					// depends on the two blocks of round constants keeping the same order, seven
					// apart.
					sleeveType=Application.Settings.GetInt32(item,SleeveCreate.SleeveTypeRoundHorizonKami)+7;
				}
				else if(cmd[3]=="RoundHorizonKami")
				{
					sleeveType=SleeveCreate.SleeveTypeRoundHorizonKami;
				}
				else if(cmd[3]=="RoundHorizonZitu")
				{
					sleeveType=SleeveCreate.SleeveTypeRoundHorizonZitu;
				}
				else if(cmd[3]=="RoundHorizonZituTuba")
				{
					sleeveType=SleeveCreate.SleeveTypeRoundHorizonZituTuba;
				}
				else if(cmd[3]=="RoundHorizonVU")
				{
					sleeveType=SleeveCreate.SleeveTypeRoundHorizonVU;
				}
				else if(cmd[3]=="RoundHorizonTetu")
				{
					sleeveType=SleeveCreate.SleeveTypeRoundHorizonTetu;
				}
				else if(cmd[3]=="RoundVerticalKami")
				{
					sleeveType=SleeveTypeRoundVerticalKami;
				}
				else if(cmd[3]=="RoundVerticalZitu")
				{
					sleeveType=SleeveTypeRoundVerticalZitu;
				}
				else if(cmd[3]=="RoundVerticalZituTuba")
				{
					sleeveType=SleeveTypeRoundVerticalZituTuba;
				}
				else if(cmd[3]=="RoundVerticalVU")
				{
					sleeveType=SleeveTypeRoundVerticalVU;
				}
				else if(cmd[3]=="RoundVerticalTetu")
				{
					sleeveType=SleeveTypeRoundVerticalTetu;
				}
				else if(cmd[3]=="CornerHorizon")
				{
					sleeveType=SleeveCreate.SleeveTypeCornerHorizon;
				}
				else if(cmd[3]=="CornerVertical")
				{
					sleeveType=SleeveTypeCornerVertical;
				}
				else if(cmd[3]=="CubeZituHorizon")
				{
					sleeveType=SleeveCreate.SleeveTypeCubeZituHorizon;
				}
				else if(cmd[3]=="CubeZituVertical")
				{
					sleeveType=SleeveTypeCubeZituVertical;
				}
			}
			// The layer panel is added and its default layer chosen from the parsed variant before
			// the option panel exists, so SetLayerName must take the variant as an argument rather
			// than read panel.
			this.AddLayerPanel(LayerPanelValueType.LayerName,"",30,1,1);
			SetLayerName(sleeveType);
			// Color, pattern, width and paint from this design panel are copied onto the preview
			// entity by each Create helper on every rebuild.
			this.AddDesignPanel(DesignPanelValueType.Color
				|DesignPanelValueType.Pattern
				|DesignPanelValueType.Width
				|DesignPanelValueType.Paint
				,true
				,true
				,true
				,true
				,false
				);
			// The option panel gets the floor height and document settings it needs to list floors
			// and apply the height rules.
			panel=new SleeveCreatePanel(this.Database.Settings);
			panel.floorHeightSetting=this.FloorHeightSetting;
			panel.documentSettings = this.Settings;
			panel.Widths=this.Widths;
			// From here on panel.SleeveType holds the variant that every handler switches on.
			panel.SetSleeveSplitButton(sleeveType);
			this.AddPanel(panel,20);
			panel.SetData();
			// Identity keeps vertical boxes unrotated until the rotate control changes the matrix;
			// tempPointBak starts as an empty point so later handlers that read it never meet
			// null.
			cubeMatrix=Matrix.Identity;
			tempPointBak=new SelectedPoint();

			selectPoint=new SelectPoint();
			selectPoint.SelectMode=SelectPoint.SelectModeFlags.MoveBC;
			return true;

		}
		/// <summary>
		/// コマンドの作図機能の開始を行います。
		/// </summary>
		public override void OnStart()
		{
			// The panel gets a back reference to this command, and its four change events are
			// hooked so that variant, height type, value and vertical position changes reach the
			// handlers below.
			panel.SleeveCreateCommond=this;
			panel.RadioChanged+=new EventHandler(RadioChanged);
			panel.HeightTypeChanged+=new EventHandler(HeightTypeChanged);
			panel.PanelChanged+=new EventHandler(PanelChanged);
			panel.PositionVChanged+=new EventHandler(PositionVChanged);
			this.SelectItem=selectPoint;
			// Vertical variants pick points in world mode; RadioChanged repeats this each time the
			// variant changes.
			selectPoint.PointOnWorldMode=IsVertical;
			SetOperationMessage();
			// Picks the initial layer by group; both vertical groups share the ceiling key.
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					this.SetLayerInitial(BeamLayerInitialKey);
					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					this.SetLayerInitial(WallLayerInitialKey);
					break;
				case SleeveTypeRoundVerticalKami:
				case SleeveTypeRoundVerticalZitu:
				case SleeveTypeRoundVerticalZituTuba:
				case SleeveTypeRoundVerticalVU:
				case SleeveTypeRoundVerticalTetu:
					this.SetLayerInitial(CeilingLayerInitialKey);
					break;
				case SleeveTypeCornerVertical:
				case SleeveTypeCubeZituVertical:
					this.SetLayerInitial(CeilingLayerInitialKey);
					break;
			}
		}
		/// <summary>
		/// コマンドの作図機能の終了を行います。
		/// </summary>
		public override void OnEnd()
		{
			// Saves the last round variant as its horizontal constant for either orientation, e.g.
			// RoundVerticalTetu (11) is saved as 4, so the +7 in OnInitialize can restore both
			// orientations. Box variants save nothing.
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveTypeRoundVerticalKami:
				{
					string item="SleeveCreate.SleeveTypeRound";
					Application.Settings.set_Int32(item,SleeveCreate.SleeveTypeRoundHorizonKami);
					break;
				}
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveTypeRoundVerticalZitu:
				{
					string item="SleeveCreate.SleeveTypeRound";
					Application.Settings.set_Int32(item,SleeveCreate.SleeveTypeRoundHorizonZitu);
					break;
				}
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveTypeRoundVerticalZituTuba:
				{
					string item="SleeveCreate.SleeveTypeRound";
					Application.Settings.set_Int32(item,SleeveCreate.SleeveTypeRoundHorizonZituTuba);
					break;
				}
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveTypeRoundVerticalVU:
				{
					string item="SleeveCreate.SleeveTypeRound";
					Application.Settings.set_Int32(item,SleeveCreate.SleeveTypeRoundHorizonVU);
					break;
				}
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
				case SleeveTypeRoundVerticalTetu:
				{
					string item="SleeveCreate.SleeveTypeRound";
					Application.Settings.set_Int32(item,SleeveCreate.SleeveTypeRoundHorizonTetu);
					break;
				}
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveTypeCornerVertical:
				{
					break;
				}
				case SleeveCreate.SleeveTypeCubeZituHorizon:
				case SleeveCreate.SleeveTypeCubeZituVertical:
				{
					break;
				}
			}
			// Any held point is dropped when the command ends.
			selectPoint.Clear();
		}
		/// <summary>
		/// ２ポイントモードに変わった時によばれます。
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode switch restarts the pick: held points are cleared, the base point reset and
			// any preview cancelled through SetEntityNullptr.
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			SetEntityNullptr();
		}
		/// <summary>
		///     Enterキーが押された場合呼び出されます。</summary>
		///     <remarks>
		///     派生クラスはこの処理をオーバーライドすることによって
		///     EnterKeyが押されたときの処理を行います。</remarks>
		///
		public override void OnEnter()
		{
			// Enter ends the command only when no point is held; with a first point pending it
			// does nothing, which matches the state OnEnterStatus reports.
			if(selectPoint.Count==0)
			{
				CommandEnd();
			}
		}
		/// <summary>
		/// Enterが押されたときにStatus設定を行います。
		/// </summary>
		/// <param name="status">ステータス情報</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled=(selectPoint.Count==0);

		}
		/// <summary>
		/// BackSpaceが押された場合呼び出されます。
		/// BackSpaceキーが押された場合の処理コマンドは、
		/// OnBackStatusプロパティでEnabledをｔｒｕｅに返さない限りよばれません。
		/// </summary>
		public override void OnBack()
		{
			// Both previews are dropped first so the next Create call starts from a new entity
			// rather than one the undo may have touched.
			this.entityCylinder=null;
			this.entityCube=null;
			// While FlushCount is above zero Back undoes; with nothing flushed it ends the command
			// instead.
			if(this.FlushCount>0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}
		/// <summary>
		/// Backspaceが押されたときにステータス設定を行います。
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is enabled unconditionally, leaving OnBack to choose between undo and ending.
			status.Enabled=true;
		}
		/// <summary>
		/// ３Dビューでマウス移動の処理を行います。
		/// </summary>
		/// <param name="tempItem">一時選択ポイント情報</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The tooltip shows floor and height only when the hovered viewport's normal is
			// parallel to Z and heights are enabled; every other case, including a null point or
			// viewport, clears it.
			if(selectPoint!=null)
			{
				if(tempItem!=null)
				{
					if(tempItem.Viewport!=null)
					{
						Point pz=Point.ZVector;
						Point normal=tempItem.Viewport.Normal;
						if(normal.IsParallel(pz))
						{
							if(panel.IsHeightEnabled)
							{
								string ch;
								// A sign is added only for zero or positive heights, e.g. Height
								// 300 shows the floor name followed by "+300", while -50 shows
								// "-50" because the number already carries its minus sign.
								if(panel.Height>=0)
								{
									ch="+";
								}
								else
								{
									ch="";
								}
								selectPoint.ToolTipText=panel.SelectedFloorName+ch+panel.Height;
							}
							else
							{
								selectPoint.ToolTipText="";
							}
						}
						else
						{
							selectPoint.ToolTipText="";
						}
					}
					else
					{
						selectPoint.ToolTipText="";
					}
				}
				else
				{
					selectPoint.ToolTipText="";
				}
			}
			// Saved so PanelChanged, ContextPanelChanged and ButtonClickEvent can rebuild the
			// preview at the last cursor position.
			tempPointBak.Copy(tempItem);
			// Horizontal variants preview only once the first point is held, stretching from it to
			// the cursor; vertical variants preview at the cursor on every move.
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					switch(selectPoint.Count)
					{
						case 1:
							CreateCylinderH(selectPoint[0],tempItem);
							break;
						default:
							break;
					}

					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					switch(selectPoint.Count)
					{
						case 1:
							CreateCubeH(selectPoint[0],tempItem);
							break;
						default:
							break;
					}
					break;
				case SleeveTypeRoundVerticalKami:
				case SleeveTypeRoundVerticalZitu:
				case SleeveTypeRoundVerticalZituTuba:
				case SleeveTypeRoundVerticalVU:
				case SleeveTypeRoundVerticalTetu:
					CreateCylinderV(tempItem);
					break;
				case SleeveTypeCornerVertical:
				case SleeveTypeCubeZituVertical:
					CreateCubeV(tempItem);
					// The rebuilt box is turned by cubeMatrix about the cursor so the preview
					// shows the rotation chosen in the rotate control.
					RotateControlPlane(tempItem.Point,cubeMatrix);
					break;
			}
			SetRedrawRubber();
		}
		/// <summary>
		/// ポイント選択時の処理を行います。
		/// </summary>
		/// <param name="tempItem">一時選択ポイント情報</param>
		/// <returns>正常に処理できたら true を返却.
		///          異常があったら false で返却します</returns>
		public override bool OnSelectingPoint(SelectedPoint tempItem)
		{
			// Builds the entity at the pick only to read its floor name; with no point held a
			// horizontal pick passes the same point as both ends, which gives a zero-length
			// preview.
			DbEntity ent=null;
			string floor=null;
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					switch(selectPoint.Count)
					{
						case 1:
							ent=CreateCylinderH(selectPoint[0],tempItem);
							break;
						default:
							ent=CreateCylinderH(tempItem,tempItem);
							break;
					}
					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					switch(selectPoint.Count)
					{
						case 1:
							ent=CreateCubeH(selectPoint[0],tempItem);
							break;
						default:
							ent=CreateCubeH(tempItem,tempItem);
							break;
					}
					break;
				case SleeveTypeRoundVerticalKami:
				case SleeveTypeRoundVerticalZitu:
				case SleeveTypeRoundVerticalZituTuba:
				case SleeveTypeRoundVerticalVU:
				case SleeveTypeRoundVerticalTetu:
					ent=CreateCylinderV(tempItem);
					break;
				case SleeveTypeCornerVertical:
				case SleeveTypeCubeZituVertical:
					ent=CreateCubeV(tempItem);
					RotateControlPlane(tempItem.Point,cubeMatrix);
					break;
			}
			// レイヤが固定でない場合において選択した形状の層と違う場合は配置しない
			floor="";
			// When no entity is built, which happens only for a variant outside the known
			// constants, floor stays empty; the point is accepted only when CheckLayerIDAndFloor
			// returns 0.
			if(ent!=null)
			{
				ent.GetParameter("BaseFloorName",ref floor);
			}

			if(CheckLayerIDAndFloor(floor)==0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// マウスが移動しポイント選択が解除された時に呼ばれます。
		/// </summary>
		public override void OnLeavePoint()
		{
			// Leaving the point cancels the preview so no stale shape stays drawn.
			SetEntityNullptr();
		}
		/// <summary>
		/// ポイントが移動した場合呼ばれます。
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// Two held points finish a horizontal sleeve; vertical variants never get here because
			// they finish on their first point.
			if(selectPoint.Count>=2)
			{
				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
					{
						// Rebuilds with both final points and validates; on success the entity is
						// flushed with its interference link, otherwise the messages gathered in
						// sc are shown and the pending update is cancelled.
						DbEntity entity1=CreateCylinderH(selectPoint[0],selectPoint[1]);
						StringCollection sc=new StringCollection();
						if(entityCylinder.CheckParameters(sc))
						{
							FlushUpdateEntitiesAndInterference(entity1);
						}
						else
						{
							Message.Error(sc);
							CancelUpdateEntities();
						}
						SetRedrawRubber();
						// Cleared so the next sleeve gets a fresh entity instead of editing the
						// one just flushed or cancelled.
						entityCylinder=null;
						break;
					}
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
					{
						DbEntity entity1=CreateCubeH(selectPoint[0],selectPoint[1]);
						StringCollection sc=new StringCollection();
						if(entityCube.CheckParameters(sc))
						{
							FlushUpdateEntitiesAndInterference(entity1);
						}
						else
						{
							Message.Error(sc);
							CancelUpdateEntities();
						}
						SetRedrawRubber();
						entityCube=null;
						break;
					}
				}
				// Clearing the points and resetting the base point starts the next sleeve from
				// scratch.
				selectPoint.Clear();
				selectPoint.SetBasePoint();
			}
			else if(selectPoint.Count==1)
			{
				// Hatching with a pitch under 0.1 only raises a message here; the Create helpers
				// separately turn hatching off in that case.
				if(panel.HatchStyleType>0 && panel.HatchPitch < 0.1f)
				{
					Message.Error("Pitch of hatching is not right.");
				}
				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
						// Making the first point the base point lets the rubber band run from it
						// to the cursor.
						this.selectPoint.SetBasePoint(selectPoint[0].Point);
						break;
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
						this.selectPoint.SetBasePoint(selectPoint[0].Point);
						break;
					case SleeveTypeRoundVerticalKami:
					case SleeveTypeRoundVerticalZitu:
					case SleeveTypeRoundVerticalZituTuba:
					case SleeveTypeRoundVerticalVU:
					case SleeveTypeRoundVerticalTetu:
					{
						// A vertical round sleeve is complete with one point, so it is validated
						// and flushed or cancelled right away.
						DbEntity entity2=CreateCylinderV(selectPoint[0]);
						StringCollection sc=new StringCollection();
						if(entityCylinder.CheckParameters(sc))
						{
							FlushUpdateEntitiesAndInterference(entity2);
						}
						else
						{
							Message.Error(sc);
							CancelUpdateEntities();
						}
						entityCylinder=null;
						selectPoint.Clear();
						selectPoint.SetBasePoint();
						break;
					}
					case SleeveTypeCornerVertical:
					case SleeveTypeCubeZituVertical:
					{
						StringCollection sc=new StringCollection();
						// A vertical box also completes on one point, with cubeMatrix applied
						// about that point before validation so the stored box keeps the chosen
						// rotation.
						DbEntity entity1=CreateCubeV(selectPoint[0]);
						//回転部の情報渡し
						Point point=selectPoint[0].Point;
						RotateControlPlane(point,cubeMatrix);
						if(entityCube.CheckParameters(sc))
						{
							FlushUpdateEntitiesAndInterference(entity1);
						}
						else
						{
							Message.Error(sc);
							CancelUpdateEntities();
						}
						entityCube=null;
						selectPoint.Clear();
						selectPoint.SetBasePoint();
						// Making the point selector the active item again matters because
						// SetOperationMessage picks the vertical box prompt by checking
						// SelectItem.
						this.SelectItem=selectPoint;
						SetOperationMessage();
						break;
					}
				}
			}
			else
			{
				// With no point held any preview is dropped and the base point reset.
				SetEntityNullptr();
				selectPoint.SetBasePoint();
			}
			// The prompt is refreshed after every branch because the point count or active item
			// may have changed.
			SetOperationMessage();
		}
		/// <summary>
		/// 回転コントロールで回転角度を動的に求めるときに呼ばれます。
		/// </summary>
		/// <param name="tempItem">回転情報</param>
		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
			// Rebuilds the vertical box at the first held point and turns it about Z by the live
			// angle; this path reads selectPoint[0], so a point must be held, and cubeMatrix is
			// not applied here.
			CreateCubeV(this.selectPoint[0]);

			double angle=tempItem.Angle;
			Point point=selectPoint[0].Point;
			RotateCubeV(point,angle);
			SetRedrawRubber();
		}
		/// <summary>
		/// 回転操作中に別の操作に移行した場合に呼ばれます。
		/// </summary>
		public override void OnLeaveAngleOnPlane()
		{
			// Leaving the angle pick cancels the rotated preview and clears the field.
			if(entityCube!=null)
			{
				CancelUpdateEntities();
				entityCube=null;
				SetRedrawRubber();
			}
		}
		/// <summary>
		/// 回転コントロールで回転角度が正式に確定したときに呼ばれます。
		/// </summary>
		/// <param name="item">回転情報</param>
		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			// Repeats the build and rotation of OnMoveAngleOnPlane with the final angle, then
			// validates, flushes or cancels, and returns to point picking with a fresh prompt.
			StringCollection sc=new StringCollection();
			DbEntity entity1=CreateCubeV(this.selectPoint[0]);

			double angle=item.Angle;
			Point point=selectPoint[0].Point;
			RotateCubeV(point,angle);

			if(entityCube.CheckParameters(sc))
			{
				FlushUpdateEntitiesAndInterference(entity1);
			}
			else
			{
				Message.Error(sc);
				CancelUpdateEntities();
			}
			entityCube=null;
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			this.SelectItem=selectPoint;
			SetOperationMessage();
		}
		/// <summary>
		/// 配置レイヤが変更された時によばれます。
		/// </summary>
		public override void OnLayerChanged()
		{
		}
		/// <summary>
		/// コンテクストフォームが表示される前に呼ばれます。
		/// </summary>
		/// <param name="contextForm">
		/// コンテクスト
		/// </param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel pnl=new ContextPanel();
			// A second panel is filled from the main one through InitContextPanel, with both sizes
			// copied over, for display in the context form.
			SleeveCreatePanel panel2=new SleeveCreatePanel(this.Database.Settings);
			panel2.Widths=this.Widths;
			panel2.InitContextPanel(panel);
			panel2.Size1=panel.Size1;
			panel2.Size2=panel.Size2;

			pnl.AddControl(panel2);
			// The rotate control is offered only for vertical box variants; its matrix is seeded
			// from the last hovered viewport, Normal passed as the x vector and Vector as the z
			// vector, together with the current cubeMatrix.
			if((panel.SleeveType==SleeveTypeCornerVertical)||(panel.SleeveType==SleeveTypeCubeZituVertical))
			{
				rotateContext = new SpotPartsRotateControlPlane();
				if(tempPointBak!=null)
				{
					if(tempPointBak.Viewport!=null)
					{
						Point xVec=tempPointBak.Viewport.Normal;
						Point zVec=tempPointBak.Viewport.Vector;
						rotateContext.SetMatrix(zVec,xVec,cubeMatrix);
					}
				}

				// The button applies the control's matrix through ButtonClickEvent; the line
				// button starts a line pick that is answered in OnSpuitedLine.
				rotateContext.ButtonClickEvent+=new EventHandler(ButtonClickEvent);
				rotateContext.ButtonRotateByLineClickEvent+=new EventHandler(ContextRotateByLineClick);
				pnl.AddControl(rotateContext);
			}
			contextForm.Panel=pnl;
			// Rebuilds the preview with current values once the form's panel is in place.
			ContextPanelChanged();
		}
		public override void OnOptionSettingsChanged()
		{
			// Guarded because panel is null until OnInitialize has run; refreshes the size choices
			// after option settings change.
			if(this.panel!=null)
			{
				this.panel.UpdateSizeTypes();
			}
		}

		/// <summary>
		/// 回転コントロールの回転方向を決める線分をスポイトツールで指示した場合に呼ばれます。
		/// </summary>
		/// <param name="key"></param>
		/// <param name="item"></param>
		public override void OnSpuitedLine(string key,SelectedLine item)
		{
			// The picked line is used only when the viewport's base plane normal passes IsNearXY;
			// otherwise nothing happens.
			Point planeNormal=item.Viewport.BasePlaneNormal;

			if(planeNormal.IsNearXY()==false)
			{
			}
			else
			{
			Line line = item.Line;

			// Angle between the current preview box and the picked line; a result of exactly zero
			// leaves the rotation unchanged.
			double angle = GetRotateAngleWithEntityToLine(this.entityCube, line, item.Viewport);
			if(angle==0)
			{
			}
			else
			{
			// The Z rotation is multiplied into the rotate control's matrix, then ButtonClickEvent
			// copies that matrix into cubeMatrix and rebuilds the preview as if the button had
			// been pressed.
			Matrix m = Matrix.RotationZ(angle);

			this.rotateContext.MultipleMatrix(m);

			this.ButtonClickEvent(this, null);

			}
			}
		}

		/// <summary>
		///  回転コントロールの回転方向を決める線分のスポイト指示をキャンセルした場合に呼ばれます。
		/// </summary>
		/// <param name="key"></param>
		public override void OnCancelSpuitLine(string key)
		{
		}

		/// <summary>
		/// A variant switch drops the preview of the current kind, restarts picking, resets world
		/// mode for vertical variants and refreshes the prompt.
		/// </summary>
		private void RadioChanged(Object sender,EventArgs e)
		{
			SetEntityNullptr();
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			this.SelectItem=selectPoint;
			selectPoint.PointOnWorldMode=IsVertical;
			SetOperationMessage();

		}

		/// <summary>
		/// A height type change only alters the prompt; the preview picks up the new type on the
		/// next rebuild.
		/// </summary>
		private void HeightTypeChanged(Object sender,EventArgs e)
		{
			SetOperationMessage();

		}

		/// <summary>
		/// Builds or updates the horizontal cylinder from two points: axis from sp1 to sp2, length
		/// as their distance, style from the design panel, size from the panel and floor and height
		/// from the rules below. It returns the same object stored in entityCylinder.
		/// </summary>
		private DbEntity CreateCylinderH(SelectedPoint sp1,SelectedPoint sp2)
		{
			double height=0.0;
			Point point1=sp1.Point;
			Point point2=sp2.Point;
			string floorName=null;

			// With heights off, when both picks hit the same entity in a view whose normal passes
			// IsNearXY, both ends take the mean Z of the two hit points, e.g. 2800 and 3000 give
			// 2900, so the axis lies level.
			if(sp2!=null
				&&sp2.Viewport!=null
				&&sp2.Normal.IsNearXY()
				&&!panel.IsHeightEnabled
				)
			{
				DbEntity search=sp1.SearchEntity;
				if(search==sp2.SearchEntity&&search!=null)
				{
					double height1=(sp1.SearchPoint.Z+sp2.SearchPoint.Z)*0.5;
					point1.Z=height1;
					point2.Z=height1;
				}
			}
			// With floor type Entity the floor comes from the first pick's FacilityEntity, falling
			// back to the second; GetHeightFiveRound then measures the height from that floor
			// instead of finding one itself.
			if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
			{
				FacilityEntity fe1=sp1.SearchEntity as FacilityEntity;
				if(fe1==null)
				{
					fe1=sp2.SearchEntity as FacilityEntity;
				}
				if(fe1!=null)
				{
					floorName=fe1.BaseFloorName;
				}
			}
			if(entityCylinder==null)
			{
				entityCylinder=(ValleLia.Entities.Architecture.SleeveCylinder)this.CreateEntity(typeof(ValleLia.Entities.Architecture.SleeveCylinder));
			}
			entityCylinder.PenColor=this.DesignPanel.Color;
			entityCylinder.PenWidth=this.DesignPanel.Width;
			entityCylinder.PenPattern=this.DesignPanel.Pattern;
			entityCylinder.Paint=this.DesignPanel.Paint;
			// Hatching with a pitch under 0.1 is replaced by no hatch, pitch 0 and width 1, e.g.
			// pitch 0.05 gives an unhatched sleeve; otherwise the panel's hatch values are copied.
			if(panel.HatchStyleType>0 && panel.HatchPitch < 0.1f)
			{
				entityCylinder.HatchStyleType=0;
				entityCylinder.HatchPitch=0;
				entityCylinder.HatchWidth=1;
			}
			else
			{
				entityCylinder.HatchStyleType=panel.HatchStyleType;
				entityCylinder.HatchPitch=panel.HatchPitch;
				entityCylinder.HatchWidth=panel.HatchWidth;
			}

			// Both orientations of a round variant map to the same SleeveTypeCylinder value; this
			// runs before the outer diameter lookup, which reads SleeveType.
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundVerticalKami:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Kami;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundVerticalZitu:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Zitu;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.ZituTuba;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundVerticalVU:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.VU;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
				case SleeveCreate.SleeveTypeRoundVerticalTetu:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Tetu;
					break;
				default:
					break;
			}

			entityCylinder.IsVertical=false;
			entityCylinder.SleeveNominalDiameterSize=panel.SizeOutside1;

			// Outer diameter comes from the application's settings table for this cylinder type
			// and nominal size.
			entityCylinder.DiameterOutSide
				=Application.SleeveOuterDiameterSettings.GetOuterDiameter(entityCylinder.SleeveType,panel.SizeOutside1);

			entityCylinder.Length=point1.Distance(point2);
			// Normal is the unit direction from the first point to the second, and Vector is
			// derived from it by Vertical().
			Point Vector=point2-point1;
			entityCylinder.Normal=Vector.UnitVector();
			entityCylinder.Vector=entityCylinder.Normal.Vertical();
			entityCylinder.TubaRadiusOffset=Application.SleeveSettings.TubaRadiusOffset;
			entityCylinder.TubaThickness=Application.SleeveSettings.TubaThickness;
			// In a view whose normal passes IsNearXY with heights on, HeightType chooses the
			// reference: 0 sets Height directly, 1 shifts the base by half the size along YVector
			// and stores IntervalFromTop, 2 shifts it the other way and stores IntervalFromBottom;
			// e.g. size 100 moves the base 50.
			if(sp2.Viewport!=null)
			{
				if(sp2.Viewport.Normal.IsNearXY()&&panel.IsHeightEnabled)
				{
					entityCylinder.BasePoint=point1;
					if(panel.HeightType==0)
					{
						entityCylinder.Height=panel.Height;
					}
					else if(panel.HeightType==1)
					{
						Point offset=entityCylinder.YVector * panel.SizeOutside1/2;
						Point basePoint=entityCylinder.BasePoint+offset;
						entityCylinder.BasePoint=basePoint;
						entityCylinder.IntervalFromTop=panel.Height;
					}
					else if(panel.HeightType==2)
					{
						Point offset=entityCylinder.YVector * panel.SizeOutside1/2;
						Point basePoint=entityCylinder.BasePoint-offset;
						entityCylinder.BasePoint=basePoint;
						entityCylinder.IntervalFromBottom=panel.Height;
					}
					entityCylinder.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					// In other views, heights on keep point1 and the panel's floor; heights off
					// snap Z through GetHeightFiveRound and store the floor it returns.
					if(panel.IsHeightEnabled)
					{
						entityCylinder.BaseFloorName=panel.SelectedFloorName;
						entityCylinder.BasePoint=point1;
					}
					else
					{
						GetHeightFiveRound(point1.Z,ref floorName,ref height);
						entityCylinder.BaseFloorName=floorName;
						point1.Z=height;
						entityCylinder.BasePoint=point1;
					}
				}
			}
			else
			{
				if(panel.IsHeightEnabled)
				{
					entityCylinder.BaseFloorName=panel.SelectedFloorName;
					entityCylinder.BasePoint=point1;
				}
				else
				{
					GetHeightFiveRound(point1.Z,ref floorName,ref height);
					entityCylinder.BaseFloorName=floorName;
					point1.Z=height;
					entityCylinder.BasePoint=point1;
				}
			}
			// Horizontal cylinders take GetLayerID, while the other three Create helpers use
			// GetLayerIDAndFloorCheck with the floor name.
			entityCylinder.LayerID = GetLayerID();
			return entityCylinder;
		}
		/// <summary>
		/// Builds or updates a vertical cylinder at one point: normal and vector come from the
		/// picked point, length from the panel, and the height rule decides where the point sits
		/// along the axis.
		/// </summary>
		private DbEntity CreateCylinderV(SelectedPoint sp1)
		{
			double height=0.0;
			Point point1=sp1.Point;
			string floorName=null;
			if(entityCylinder==null)
			{
				entityCylinder=(ValleLia.Entities.Architecture.SleeveCylinder)this.CreateEntity(typeof(ValleLia.Entities.Architecture.SleeveCylinder));
			}
			entityCylinder.PenColor=this.DesignPanel.Color;
			entityCylinder.PenWidth=this.DesignPanel.Width;
			entityCylinder.PenPattern=this.DesignPanel.Pattern;
			entityCylinder.Paint=this.DesignPanel.Paint;
			if(panel.HatchStyleType>0 && panel.HatchPitch < 0.1f)
			{
				entityCylinder.HatchStyleType=0;
				entityCylinder.HatchPitch=0;
				entityCylinder.HatchWidth=1;
			}
			else
			{
				entityCylinder.HatchStyleType=panel.HatchStyleType;
				entityCylinder.HatchPitch=panel.HatchPitch;
				entityCylinder.HatchWidth=panel.HatchWidth;
			}

			entityCylinder.IsVertical=true;
			entityCylinder.Normal=sp1.Normal;
			entityCylinder.Vector=sp1.Vector;
			entityCylinder.SleeveNominalDiameterSize=panel.SizeOutside1;

			entityCylinder.DiameterOutSide
				=Application.SleeveOuterDiameterSettings.GetOuterDiameter(entityCylinder.SleeveType,panel.SizeOutside1);
			// Length comes from the panel because a vertical sleeve is placed from a single point.
			entityCylinder.Length=panel.Length;
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundVerticalKami:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Kami;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundVerticalZitu:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Zitu;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.ZituTuba;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundVerticalVU:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.VU;
					break;
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
				case SleeveCreate.SleeveTypeRoundVerticalTetu:
					entityCylinder.SleeveType=ValleLia.Tools.SleeveTypeCylinder.Tetu;
					break;
				default:
					break;
			}

			entityCylinder.TubaRadiusOffset=Application.SleeveSettings.TubaRadiusOffset;
			entityCylinder.TubaThickness=Application.SleeveSettings.TubaThickness;

			Viewport vp=sp1.Viewport;
			if(vp!=null)
			{
				// In a view whose normal passes IsNearXY with heights on, HeightType 0 adds half
				// the length to Height, e.g. Height 100 and Length 200 give 200; 1 uses Height as
				// is; 2 stores it as IntervalFromBottom.
				if(vp.Normal.IsNearXY() && panel.IsHeightEnabled)
				{
					entityCylinder.BasePoint=point1;
					if(panel.HeightType==0)
					{
						double ofst=panel.Length*0.5;
						entityCylinder.Height=panel.Height+ofst;
					}
					else if(panel.HeightType==1)
					{
						entityCylinder.Height=panel.Height;
					}
					else if(panel.HeightType==2)
					{
						entityCylinder.IntervalFromBottom=panel.Height;
					}
					entityCylinder.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					if(panel.IsHeightEnabled)
					{
						entityCylinder.BasePoint=point1;
						// In other views heights on move the base up along Z: half the length for
						// type 0 and the full length for type 2, e.g. 100 or 200 for Length 200;
						// type 1 keeps the picked point.
						if(panel.HeightType==0)
						{
							Point ofsPoint=Point.ZVector*panel.Length*0.5;
							Point bPoint=entityCylinder.BasePoint+ofsPoint;
							entityCylinder.BasePoint=bPoint;

						}
						else if(panel.HeightType==2)
						{
							Point ofsPoint=Point.ZVector*panel.Length;
							Point bPoint=entityCylinder.BasePoint+ofsPoint;
							entityCylinder.BasePoint=bPoint;
						}
						entityCylinder.BaseFloorName=panel.SelectedFloorName;
					}
					else
					{
						// With heights off the floor comes from the FacilityEntity under the pick
						// when floor type is Entity, otherwise GetHeightFiveRound fills it; only
						// the floor name from that call is used and BasePoint keeps point1.
						floorName=null;
						if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
						{
							FacilityEntity fe=sp1.SearchEntity as FacilityEntity;
							if(fe!=null)
							{
								floorName=fe.BaseFloorName;
							}
						}

						GetHeightFiveRound(point1.Z,ref floorName,ref height);
						entityCylinder.BasePoint=point1;
						entityCylinder.BaseFloorName=floorName;
					}
				}
			}
			else
			{
				if(panel.IsHeightEnabled)
				{
					entityCylinder.BasePoint=point1;
					if(panel.HeightType==0)
					{
						Point ofsPoint=Point.ZVector*panel.Length*0.5;
						Point bPoint=entityCylinder.BasePoint+ofsPoint;
						entityCylinder.BasePoint=bPoint;
					}
					else if(panel.HeightType==2)
					{
						Point ofsPoint=Point.ZVector*panel.Length;
						Point bPoint=entityCylinder.BasePoint+ofsPoint;
						entityCylinder.BasePoint=bPoint;
					}
					entityCylinder.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					floorName=null;
					if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
					{
						FacilityEntity fe=sp1.SearchEntity as FacilityEntity;
						if(fe!=null)
						{
							floorName=fe.BaseFloorName;
						}
					}

					GetHeightFiveRound(point1.Z,ref floorName,ref height);
					entityCylinder.BasePoint=point1;
					entityCylinder.BaseFloorName=floorName;
				}
			}
			// Layer is chosen together with a check against the sleeve's floor name.
			entityCylinder.LayerID = GetLayerIDAndFloorCheck(entityCylinder.BaseFloorName);
			return entityCylinder;
		}
		/// <summary>
		/// Builds or updates a horizontal box from two points, following CreateCylinderH for axis,
		/// floor and height, and adding width and height sizes, wall thickness and a sideways
		/// shift.
		/// </summary>
		private DbEntity CreateCubeH(SelectedPoint sp1,SelectedPoint sp2)
		{
			double height=0.0;
			Point point1=sp1.Point;
			Point point2=sp2.Point;
			string floorName=null;

			if(sp2!=null
				&&sp2.Viewport!=null
				&&sp2.Normal.IsNearXY()
				&&!panel.IsHeightEnabled
				)
			{
				DbEntity search=sp1.SearchEntity;
				if(search==sp2.SearchEntity&&search!=null)
				{
					double height1=(sp1.SearchPoint.Z+sp2.SearchPoint.Z)*0.5;
					point1.Z=height1;
					point2.Z=height1;
				}
			}

			if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
			{
				FacilityEntity fe1=sp1.SearchEntity as FacilityEntity;
				if(fe1==null)
				{
					fe1=sp2.SearchEntity as FacilityEntity;
				}
				if(fe1!=null)
				{
					floorName=fe1.BaseFloorName;
				}
			}
			if(entityCube==null)
			{
				entityCube=(ValleLia.Entities.Architecture.SleeveCube)this.CreateEntity(typeof(ValleLia.Entities.Architecture.SleeveCube));
			}
			entityCube.PenColor=this.DesignPanel.Color;
			entityCube.PenWidth=this.DesignPanel.Width;
			entityCube.PenPattern=this.DesignPanel.Pattern;
			entityCube.Paint=this.DesignPanel.Paint;
			if(panel.HatchStyleType>0 && panel.HatchPitch < 0.1f)
			{
				entityCube.HatchStyleType=0;
				entityCube.HatchPitch=0;
				entityCube.HatchWidth=1;
			}
			else
			{
				entityCube.HatchStyleType=panel.HatchStyleType;
				entityCube.HatchPitch=panel.HatchPitch;
				entityCube.HatchWidth=panel.HatchWidth;
			}

			entityCube.IsVertical=false;

			Point Vector=point2-point1;
			entityCube.Normal=Vector.UnitVector();
			entityCube.Vector=entityCube.Normal.Vertical();

			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCornerVertical:
					entityCube.SleeveType=ValleLia.Tools.SleeveTypeCube.Kaku;
					break;
				case SleeveCreate.SleeveTypeCubeZituHorizon:
				case SleeveCreate.SleeveTypeCubeZituVertical:
					entityCube.SleeveType=ValleLia.Tools.SleeveTypeCube.Zitu;
					break;
			}

			// SizeOutside1 is the nominal width and SizeOutside2 the nominal height.
			entityCube.SleeveNominalDiameterWidthSize=panel.SizeOutside1;
			entityCube.SleeveNominalDiameterHeightSize=panel.SizeOutside2;

			// Thickness is looked up for the larger of the two sizes and added twice to each, e.g.
			// 200 by 300 uses 300, and if GetOuterThickness returns 5 the outer size is 210 by
			// 310.
			double size;
			if(panel.SizeOutside1<panel.SizeOutside2)
			{
				size=panel.SizeOutside2;
			}
			else
			{
				size=panel.SizeOutside1;
			}
			double thickness=Application.SleeveOuterDiameterSettings.GetOuterThickness(entityCube.SleeveType,size)*2;
			entityCube.WidthOutSide=panel.SizeOutside1+thickness;
			thickness=Application.SleeveOuterDiameterSettings.GetOuterThickness(entityCube.SleeveType,size)*2;
			entityCube.HeightOutSide=panel.SizeOutside2+thickness;

			entityCube.Length=point1.Distance(point2);
			if(sp2.Viewport!=null)
			{
				if(sp2.Viewport.Normal.IsNearXY()&&panel.IsHeightEnabled)
				{
					entityCube.BasePoint=point1;
					if(panel.HeightType==0)
					{
						entityCube.Height=panel.Height;
					}
					else if(panel.HeightType==1)
					{
						// Top and bottom height references shift by half the box height,
						// SizeOutside2, along YVector.
						Point offset=entityCube.YVector * panel.SizeOutside2/2;
						Point basePoint=entityCube.BasePoint+offset;
						entityCube.BasePoint=basePoint;
						entityCube.IntervalFromTop=panel.Height;
					}
					else if(panel.HeightType==2)
					{
						Point offset=entityCube.YVector * panel.SizeOutside2/2;
						Point basePoint=entityCube.BasePoint-offset;
						entityCube.BasePoint=basePoint;
						entityCube.IntervalFromBottom=panel.Height;
					}
					entityCube.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					if(panel.IsHeightEnabled)
					{
						entityCube.BasePoint=point1;
						entityCube.BaseFloorName=panel.SelectedFloorName;
					}
					else
					{
						GetHeightFiveRound(point1.Z,ref floorName,ref height);
						entityCube.BaseFloorName=floorName;
						point1.Z=height;
						entityCube.BasePoint=point1;
					}
				}
			}
			else
			{
				if(panel.IsHeightEnabled)
				{
					entityCube.BasePoint=point1;
					entityCube.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					GetHeightFiveRound(point1.Z,ref floorName,ref height);
					entityCube.BaseFloorName=floorName;
					point1.Z=height;
					entityCube.BasePoint=point1;
				}
			}

			// PositionH 1 moves the base half the width along Vector, 2 the same distance the
			// other way, any other value keeps the centre; e.g. width 400 moves it 200.
			if(panel.PositionH==1)
			{
				Point offset=entityCube.Vector * panel.SizeOutside1/2;
				Point basePoint=entityCube.BasePoint+offset;
				entityCube.BasePoint=basePoint;
			}
			else if(panel.PositionH==2)
			{
				Point offset=entityCube.Vector * panel.SizeOutside1/2;
				Point basePoint=entityCube.BasePoint-offset;
				entityCube.BasePoint=basePoint;
			}
			// Layer is chosen together with a check against the box's floor name.
			entityCube.LayerID = GetLayerIDAndFloorCheck(entityCube.BaseFloorName);
			return entityCube;
		}
		/// <summary>
		/// Builds or updates a vertical box at one point; normal and vector come from the pick, and
		/// tangent, their cross product, is the second in-plane axis used by the PositionV corner
		/// shifts.
		/// </summary>
		private DbEntity CreateCubeV(SelectedPoint sp1)
		{
			Point point1=sp1.Point;
			double height=0.0;
			string floorName=null;
			if(entityCube==null)
			{
				entityCube=(ValleLia.Entities.Architecture.SleeveCube)this.CreateEntity(typeof(ValleLia.Entities.Architecture.SleeveCube));
			}
			entityCube.PenColor=this.DesignPanel.Color;
			entityCube.PenWidth=this.DesignPanel.Width;
			entityCube.PenPattern=this.DesignPanel.Pattern;
			entityCube.Paint=this.DesignPanel.Paint;
			if(panel.HatchStyleType>0 && panel.HatchPitch < 0.1f)
			{
				entityCube.HatchStyleType=0;
				entityCube.HatchPitch=0;
				entityCube.HatchWidth=1;
			}
			else
			{
				entityCube.HatchStyleType=panel.HatchStyleType;
				entityCube.HatchPitch=panel.HatchPitch;
				entityCube.HatchWidth=panel.HatchWidth;
			}

			entityCube.IsVertical=true;
			Point normal=sp1.Normal;
			Point vector=sp1.Vector;
			Point tangent=Point.Cross(vector,normal);

			entityCube.Normal=normal;
			entityCube.Vector=vector;

			entityCube.SleeveNominalDiameterWidthSize=panel.SizeOutside1;
			entityCube.SleeveNominalDiameterHeightSize=panel.SizeOutside2;

			double size;
			if(panel.SizeOutside1<panel.SizeOutside2)
			{
				size=panel.SizeOutside2;
			}
			else
			{
				size=panel.SizeOutside1;
			}
			// Outer width and height are worked out as in CreateCubeH, from the larger nominal
			// size.
			double thickness=Application.SleeveOuterDiameterSettings.GetOuterThickness(entityCube.SleeveType,size)*2;
			entityCube.WidthOutSide=panel.SizeOutside1+thickness;
			thickness=Application.SleeveOuterDiameterSettings.GetOuterThickness(entityCube.SleeveType,size)*2;
			entityCube.HeightOutSide=panel.SizeOutside2+thickness;

			// Length comes from the panel because the box is placed from a single point.
			entityCube.Length=panel.Length;
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCornerVertical:
					entityCube.SleeveType=ValleLia.Tools.SleeveTypeCube.Kaku;
					break;
				case SleeveCreate.SleeveTypeCubeZituHorizon:
				case SleeveCreate.SleeveTypeCubeZituVertical:
					entityCube.SleeveType=ValleLia.Tools.SleeveTypeCube.Zitu;
					break;
			}

			Viewport vp=sp1.Viewport;
			if(vp!=null)
			{
				// Height rules match CreateCylinderV: in an IsNearXY view Height or
				// IntervalFromBottom is stored, elsewhere the base moves up by half or all of the
				// length.
				if(vp.Normal.IsNearXY()&&panel.IsHeightEnabled)
				{
					entityCube.BasePoint=point1;
					if(panel.HeightType==0)
					{
						double ofst=panel.Length*0.5;
						entityCube.Height=panel.Height+ofst;
					}
					else if(panel.HeightType==1)
					{
						entityCube.Height=panel.Height;
					}
					else if(panel.HeightType==2)
					{
						entityCube.IntervalFromBottom=panel.Height;
					}
					entityCube.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					if(panel.IsHeightEnabled)
					{
						entityCube.BasePoint=point1;
						if(panel.HeightType==0)
						{
							Point ofsPoint=Point.ZVector*panel.Length*0.5;
							Point bPoint=entityCube.BasePoint+ofsPoint;
							entityCube.BasePoint=bPoint;
						}
						else if(panel.HeightType==2)
						{
							Point ofsPoint=Point.ZVector*panel.Length;
							Point bPoint=entityCube.BasePoint+ofsPoint;
							entityCube.BasePoint=bPoint;
						}
						entityCube.BaseFloorName=panel.SelectedFloorName;
					}
					else
					{
						floorName=null;
						if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
						{
							FacilityEntity fe=sp1.SearchEntity as FacilityEntity;
							if(fe!=null)
							{
								floorName=fe.BaseFloorName;
							}
						}

						GetHeightFiveRound(point1.Z,ref floorName,ref height);
						entityCube.BasePoint=point1;
						entityCube.BaseFloorName=floorName;
					}
				}
			}
			else
			{
				if(panel.IsHeightEnabled)
				{
					entityCube.BasePoint=point1;
					if(panel.HeightType==0)
					{
						Point ofsPoint=Point.ZVector*panel.Length*0.5;
						Point bPoint=entityCube.BasePoint+ofsPoint;
						entityCube.BasePoint=bPoint;
					}
					else if(panel.HeightType==2)
					{
						Point ofsPoint=Point.ZVector*panel.Length;
						Point bPoint=entityCube.BasePoint+ofsPoint;
						entityCube.BasePoint=bPoint;
					}
					entityCube.BaseFloorName=panel.SelectedFloorName;
				}
				else
				{
					floorName=null;
					if(panel.FloorType==SleeveCreatePanel.FloorTypes.Entity)
					{
						FacilityEntity fe=sp1.SearchEntity as FacilityEntity;
						if(fe!=null)
						{
							floorName=fe.BaseFloorName;
						}
					}

					GetHeightFiveRound(point1.Z,ref floorName,ref height);
					entityCube.BasePoint=point1;
					entityCube.BaseFloorName=floorName;
				}
			}
			// PositionV 1 to 4 move the base from the centre to a corner by half the width along
			// plus or minus vector and half the height along plus or minus tangent; e.g. width 400
			// and height 200 with PositionV 1 give +200 along vector and -100 along tangent. Other
			// values keep the centre.
			if(panel.PositionV==1)
			{
				Point vOffset=tangent * panel.SizeOutside2 *0.5;
				Point hOffset=vector * panel.SizeOutside1 *0.5;
				Point offset=hOffset-vOffset;
				Point basePoint=entityCube.BasePoint+offset;
				entityCube.BasePoint=basePoint;
			}
			else if(panel.PositionV==2)
			{
				Point vOffset=tangent * panel.SizeOutside2 *0.5;
				Point hOffset=vector * panel.SizeOutside1 *0.5;
				Point offset=hOffset+vOffset;
				Point basePoint=entityCube.BasePoint+offset;
				entityCube.BasePoint=basePoint;
			}
			else if(panel.PositionV==3)
			{
				Point vOffset=tangent * panel.SizeOutside2 *0.5;
				Point hOffset=-vector * panel.SizeOutside1 *0.5;
				Point offset=hOffset-vOffset;
				Point basePoint=entityCube.BasePoint+offset;
				entityCube.BasePoint=basePoint;
			}
			else if(panel.PositionV==4)
			{
				Point vOffset=tangent * panel.SizeOutside2 *0.5;
				Point hOffset=-vector * panel.SizeOutside1 *0.5;
				Point offset=hOffset+vOffset;
				Point basePoint=entityCube.BasePoint+offset;
				entityCube.BasePoint=basePoint;
			}
			// Layer is chosen together with a check against the box's floor name.
			entityCube.LayerID = GetLayerIDAndFloorCheck(entityCube.BaseFloorName);
			return entityCube;
		}

		/// <summary>
		/// Turns the preview box about the Z axis through point by angle; nothing happens when
		/// entityCube is null or does not implement IRotate.
		/// </summary>
		private void RotateCubeV(Point point, double angle)
		{
			RotateArg rotateArg=new RotateArg();
			Matrix profileMatrix=Matrix.RotationV(Point.ZVector,angle);
			rotateArg.RotateMatrix=profileMatrix;
			rotateArg.BasePoint=point;
			IRotate rt=entityCube as IRotate;
			if(rt!=null)
			{
				rt.Rotate(rotateArg);
			}
		}
		/// <summary>
		/// Applies a whole matrix about point, used with cubeMatrix after each rebuild so the
		/// preview keeps the chosen rotation.
		/// </summary>
		private void RotateControlPlane(Point point, Matrix mat)
		{
			RotateArg rotateArg=new RotateArg();
			rotateArg.RotateMatrix=mat;
			rotateArg.BasePoint=point;
			IRotate rt=entityCube as IRotate;
			if(rt!=null)
			{
				rt.Rotate(rotateArg);
			}
		}

		/// <summary>
		/// Starts a line pick under this key; the picked line arrives in OnSpuitedLine and a cancel
		/// in OnCancelSpuitLine.
		/// </summary>
		private void ContextRotateByLineClick(object sender, System.EventArgs e)
		{
			this.StartSpuitLine("Command.SleeveCreate.SpuitLine");
		}

		/// <summary>
		/// Turns a raw Z into a floor name and a rounded height; floorName is filled when empty,
		/// and reviceHeight receives the value callers write back into Z.
		/// </summary>
		private void GetHeightFiveRound(double height,ref string floorName,ref double reviceHeight)
		{
			FloorHeightSetting floorHedge=this.FloorHeightSetting;
			// With no floor name FloorHeightSetting picks the floor and relative height, using
			// panel.IsLookup; a return of -1 keeps the raw Z.
			if(string.IsNullOrEmpty(floorName))
			{
				if(-1==floorHedge.GetReviceHeight(this.panel.IsLookup,height,ref floorName,ref reviceHeight))
				{
					reviceHeight=height;
				}
			}
			else
			{
				// With a known floor its level is subtracted from Z to give a height relative to
				// that floor.
				reviceHeight=height;
				double floorLevel=height;
				floorHedge.GetFloorLevel(floorName,ref floorLevel);
				reviceHeight=reviceHeight-floorLevel;
			}
			// Rounds to a multiple of the absolute RoundPich, so a negative pitch acts as
			// positive; e.g. 1234 with pitch 50 gives 24.68, Calc.Round to zero digits, then times
			// 50, which is 1250 if that rounds to 25. Zero height or zero pitch skips rounding.
			double pitch=System.Math.Abs(panel.RoundPich);

			if(reviceHeight!=0 && pitch!=0)
			{
				double rh=(double)reviceHeight/(double)pitch;
				reviceHeight=rh;
				reviceHeight=Calc.Round(rh,0)*pitch;
			}
			// The rounded value is passed through GetHeight with the floor name, and that result
			// is what callers store.
			reviceHeight=floorHedge.GetHeight(floorName,reviceHeight);
		}

		/// <summary>
		/// Chooses the prompt by variant and stage: horizontal variants by held point count,
		/// vertical round by whether heights are on, and vertical boxes by whether the point
		/// selector or the angle pick is active.
		/// </summary>
		private void SetOperationMessage()
		{
			switch(panel.SleeveType)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					if(selectPoint.Count==1)
					{
						OperationMessage="Specifies second point for length of sleeve";
					}
					else
					{
						OperationMessage="Specify two positions of both ends of sleeve. Specifies first point for starting position of drawing sleeve";
					}
					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
					if(selectPoint.Count==1)
					{
						OperationMessage="Specifies second point for length of boxing.  Please choose / right, center, left / of [position to specify coordinates] of  ribbon for drawing which side of specified line";
					}
					else
					{
						OperationMessage="Specify two positions becoming both ends of boxing.  Specifies first point as position to start drawing boxing";
					}
					break;
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					if(selectPoint.Count==1)
					{
						OperationMessage="Specifies second point for length of real pipe (for duct).  Please choose / right, center, left / of [position to specify coordinates] of  ribbon for drawing which side of specified line";
					}
					else
					{
						OperationMessage="Specify position to locate boxing.  Center of bottom end becomes base";
					}
					break;
				case SleeveCreate.SleeveTypeRoundVerticalKami:
				case SleeveCreate.SleeveTypeRoundVerticalZitu:
				case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
				case SleeveCreate.SleeveTypeRoundVerticalVU:
				case SleeveCreate.SleeveTypeRoundVerticalTetu:
					if(panel.IsHeightEnabled)
					{
						OperationMessage = string.Format("Specify position to locate sleeve. Center of {0} becomes base", panel.TextHeightType);
					}
					else
					{
						OperationMessage="Specify position to locate boxing.  Center of top end becomes base";
					}
					break;
				case SleeveTypeCornerVertical:
					if(this.SelectItem==selectPoint)
					{
						if(panel.IsHeightEnabled)
						{
							OperationMessage = string.Format("Specify position to locate boxing.  {1} of {0} becomes base"
								, panel.TextHeightType, panel.TextVHeightPosition);
						}
						else
						{
							OperationMessage = string.Format("Specify position to locate boxing.  Center of {0} becomes base"
								, panel.TextVHeightPosition);
						}
					}
					else
					{
						OperationMessage="Specify a rotary angle";
					}
					break;
				case SleeveTypeCubeZituVertical:
					if(this.SelectItem==selectPoint)
					{
						if(panel.IsHeightEnabled)
						{
							OperationMessage = string.Format("Specify position to locate real pipe (for duct).  {1} of {0} becomes base"
								, panel.TextHeightType, panel.TextVHeightPosition);
						}
						else
						{
							OperationMessage = string.Format("Specify position to locate real pipe.  Center of {0} becomes base"
								, panel.TextVHeightPosition);
						}
					}
					else
					{
						OperationMessage="Specify a rotary angle";
					}

					break;
			}

		}
		/// <summary>
		/// Only ISleeve entities are handled here; for any other entity nothing is linked or
		/// flushed.
		/// </summary>
		private void FlushUpdateEntitiesAndInterference(DbEntity dbEntity)
		{
			var sleeve = dbEntity as ISleeve;
			if (sleeve != null)
			{
                // The first InterferenceSleeve found is reused, and one is created only when none
                // exists, so the sleeve is added to a single interference entity.
                DbEntities ents = FindEntities(typeof(InterferenceSleeve));
				InterferenceSleeve interferenceSleeve=null;
				if(ents!=null && ents.Count>0)
				{
					foreach(DbEntity ent in ents.Values)
					{
						interferenceSleeve=ent as InterferenceSleeve;
						break;
					}
				}
				else
				{
					interferenceSleeve=(InterferenceSleeve)CreateEntity(typeof(InterferenceSleeve));
				}
				// The sleeve is linked under a name built from its ID before FlushUpdateEntities
				// is called.
				interferenceSleeve.AddLinkageItem(PrmName.get_InterferenceTagets((int)dbEntity.ID),dbEntity,null,null);
				FlushUpdateEntities();
			}
		}
		/// <summary>
		/// Any panel change drops both previews and cancels pending updates, then refreshes the
		/// tooltip, where zero gets no "+" unlike OnMovePoint. While point picking is active it
		/// rebuilds the preview at tempPointBak and resets the default layer for the group.
		/// </summary>
		private void PanelChanged(Object sender,EventArgs e)
		{
			entityCylinder=null;
			entityCube=null;
			this.CancelUpdateEntities();
			if(this.selectPoint!=null)
			{
				string ch;
				if(panel.Height>0)
				{
					ch="+";
				}
				else
				{
					ch="";
				}
				this.selectPoint.ToolTipText
					=panel.SelectedFloorName+ch+panel.Height;
			}

			if(this.SelectItem==this.selectPoint)
			{
				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
						if(selectPoint.Count==1)
						{
							// A horizontal preview is rebuilt only when a first point is held,
							// since it needs both ends.
							SelectedPoint sp2=this.tempPointBak;
							CreateCylinderH(selectPoint[0],sp2);
						}
						this.SetDefaultLayerInfo(BeamLayerInitialKey);
						this.SetLayerInitial(BeamLayerInitialKey);
						break;
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
						if(selectPoint.Count==1)
						{
							SelectedPoint sp2=this.tempPointBak;
							CreateCubeH(selectPoint[0],sp2);
						}
						this.SetDefaultLayerInfo(WallLayerInitialKey);
						this.SetLayerInitial(WallLayerInitialKey);
						break;
					case SleeveCreate.SleeveTypeRoundVerticalKami:
					case SleeveCreate.SleeveTypeRoundVerticalZitu:
					case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
					case SleeveCreate.SleeveTypeRoundVerticalVU:
					case SleeveCreate.SleeveTypeRoundVerticalTetu:
						CreateCylinderV(this.tempPointBak);
						this.SetDefaultLayerInfo(CeilingLayerInitialKey);
						this.SetLayerInitial(CeilingLayerInitialKey);
						break;
					case SleeveCreate.SleeveTypeCornerVertical:
					case SleeveCreate.SleeveTypeCubeZituVertical:
						CreateCubeV(this.tempPointBak);
						RotateControlPlane(tempPointBak.Point,cubeMatrix);
						this.SetDefaultLayerInfo(CeilingLayerInitialKey);
						this.SetLayerInitial(CeilingLayerInitialKey);
						break;
				}
				this.SetRedrawRubber();
			}
		}
		/// <summary>
		/// Same rebuild as PanelChanged but without cancelling first or resetting layers, so an
		/// existing preview is updated in place.
		/// </summary>
		private void ContextPanelChanged()
		{
			if(this.selectPoint!=null)
			{
				string ch;
				if(panel.Height>0)
				{
					ch="+";
				}
				else
				{
					ch="";
				}
				this.selectPoint.ToolTipText
					=panel.SelectedFloorName+ch+panel.Height;
			}

			if(this.SelectItem==this.selectPoint)
			{
				switch(panel.SleeveType)
				{
					case SleeveCreate.SleeveTypeRoundHorizonKami:
					case SleeveCreate.SleeveTypeRoundHorizonZitu:
					case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
					case SleeveCreate.SleeveTypeRoundHorizonVU:
					case SleeveCreate.SleeveTypeRoundHorizonTetu:
						if(selectPoint.Count==1)
						{
							SelectedPoint sp2=this.tempPointBak;
							CreateCylinderH(selectPoint[0],sp2);
						}
						break;
					case SleeveCreate.SleeveTypeCornerHorizon:
					case SleeveCreate.SleeveTypeCubeZituHorizon:
						if(selectPoint.Count==1)
						{
							SelectedPoint sp2=this.tempPointBak;
							CreateCubeH(selectPoint[0],sp2);
						}
						break;
					case SleeveCreate.SleeveTypeRoundVerticalKami:
					case SleeveCreate.SleeveTypeRoundVerticalZitu:
					case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
					case SleeveCreate.SleeveTypeRoundVerticalVU:
					case SleeveCreate.SleeveTypeRoundVerticalTetu:
						CreateCylinderV(this.tempPointBak);
						break;
					case SleeveCreate.SleeveTypeCornerVertical:
					case SleeveCreate.SleeveTypeCubeZituVertical:
						CreateCubeV(this.tempPointBak);
						RotateControlPlane(tempPointBak.Point,cubeMatrix);
						break;
				}
				this.SetRedrawRubber();
			}
		}

		/// <summary>
		/// Adopts the rotate control's matrix as cubeMatrix and rebuilds the vertical box preview
		/// at the last cursor position with it.
		/// </summary>
		private void ButtonClickEvent(object sender, System.EventArgs e)
		{
			if(rotateContext!=null)
			{
				cubeMatrix=rotateContext.PlaneMatrix;
				CreateCubeV(tempPointBak);
				RotateControlPlane(tempPointBak.Point,cubeMatrix);
				SetRedrawRubber();
			}
		}

		/// <summary>
		/// A vertical position change only alters the prompt; the preview picks up the new position
		/// on the next rebuild.
		/// </summary>
		private void PositionVChanged(Object sender,EventArgs e)
		{
			SetOperationMessage();

		}


		/// <summary>
		/// SleeveCylinder又はSleeveCubeのEntityをヌルにします。
		/// </summary>
		public void SetEntityNullptr()
		{
			// Only the preview field matching the current variant kind is cancelled and cleared;
			// the other field is left as it is.
			if(this.IsSleeveCylinder)
			{
				if(entityCylinder!=null)
				{
					CancelUpdateEntities();
					entityCylinder=null;
					SetRedrawRubber();
				}
			}
			else if(this.IsSleeveCube)
			{
				if(entityCube!=null)
				{
					CancelUpdateEntities();
					entityCube=null;
					SetRedrawRubber();
				}
			}
		}

		/// <summary>
		/// rbuttonクリック時にコマンド名・表示データのフラグが変わるための判定をします。
		/// </summary>
		/// <param name="flag"></param>
		public void SetTypeFlag(int flag)
		{
			// Sets the command ID by group; a value outside 0 to 13 leaves the ID unchanged.
			switch(flag)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					this.ID="Cmd.Architecture.SleeveCreate.RoundHorizon";
					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					this.ID="Cmd.Architecture.SleeveCreate.CornerHorizon";
					break;
				case SleeveCreate.SleeveTypeRoundVerticalKami:
				case SleeveCreate.SleeveTypeRoundVerticalZitu:
				case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
				case SleeveCreate.SleeveTypeRoundVerticalVU:
				case SleeveCreate.SleeveTypeRoundVerticalTetu:
					this.ID="Cmd.Architecture.SleeveCreate.RoundVertical";
					break;
				case SleeveCreate.SleeveTypeCornerVertical:
				case SleeveCreate.SleeveTypeCubeZituVertical:
					this.ID="Cmd.Architecture.SleeveCreate.CornerVertical";
					break;
			}
		}
		/// <summary>
		/// 配置レイヤ名称を設定します。
		/// </summary>
		/// <param name="flag"></param>
		public void SetLayerName(int flag)
		{
			// Chooses the default layer key by group, matching the keys OnStart and PanelChanged
			// use for the same variants.
			string name="";
			switch(flag)
			{
				case SleeveCreate.SleeveTypeRoundHorizonKami:
				case SleeveCreate.SleeveTypeRoundHorizonZitu:
				case SleeveCreate.SleeveTypeRoundHorizonZituTuba:
				case SleeveCreate.SleeveTypeRoundHorizonVU:
				case SleeveCreate.SleeveTypeRoundHorizonTetu:
					name=BeamLayerInitialKey;
					break;
				case SleeveCreate.SleeveTypeCornerHorizon:
				case SleeveCreate.SleeveTypeCubeZituHorizon:
					name=WallLayerInitialKey;
					break;
				case SleeveCreate.SleeveTypeRoundVerticalKami:
				case SleeveCreate.SleeveTypeRoundVerticalZitu:
				case SleeveCreate.SleeveTypeRoundVerticalZituTuba:
				case SleeveCreate.SleeveTypeRoundVerticalVU:
				case SleeveCreate.SleeveTypeRoundVerticalTetu:
					name=CeilingLayerInitialKey;
					break;
				case SleeveCreate.SleeveTypeCornerVertical:
				case SleeveCreate.SleeveTypeCubeZituVertical:
					name=CeilingLayerInitialKey;
					break;
			}
			this.SetDefaultLayerInfo(name);
		}
	}
}
