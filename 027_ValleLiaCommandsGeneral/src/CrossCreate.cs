/*
 * Runs an interactive command that places a cross of two lines of the panel's length, centred on a
 * picked point. While the mouse moves, CreateCross rebuilds a preview pair of Line entities held
 * in entityHorizon and entityVertical. When a point is selected, the pair is validated and then
 * either flushed into the drawing or cancelled. Leaving the point, changing mode or emptying the
 * selection discards the preview, and Back undoes committed crosses while any exist.
 */
using System;
using System.Runtime.CompilerServices;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 十字 のコマンドクラスです。
	/// </summary>
	public class CrossCreate : Command
	{
		/// <summary>
		/// Point picker that drives OnMovePoint and OnSelectChangedPoint; it is cleared on end, on
		/// mode change and after each placement.
		/// </summary>
		SelectPoint selectPoint;
		/// <summary>
		/// Preview lines of the cross; the cancel paths test them for null before calling
		/// CancelUpdateEntities.
		/// </summary>
		Line entityHorizon;
		Line entityVertical;
		CrossCreatePanel panel;

		private const string LayerInitialKey = "図形\\2D図形\\";

		public CrossCreate()
		{
			
		}

		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			panel = new CrossCreatePanel();
			AddLayerPanel( LayerPanelValueType.Path, LayerInitialKey );
			AddDesignPanel( DesignPanelValueType.Object, true, true, true, false, true );
			AddPanel( panel, 20 );
			AddHeightPanel( "Figure2D" );

			SelectPoint p = new SelectPoint();
			selectPoint = p;
			p.CheckLayerAndBaseFloor = true;
			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "十字を配置する位置を指定します";
			SelectItem = selectPoint;//マウスで指定可能
			SetLayerInitial( LayerInitialKey );
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
			GC.KeepAlive( this );	// デストラクタスレッドとの排他制御のため追加
		}

		public override void OnModeChanged()
		{
			selectPoint.Clear();
			if( entityHorizon != null && entityVertical != null )
			{
				CancelUpdateEntities();
				entityHorizon = null;
				entityVertical = null;
				Invalidate();
			}
		}

		public override void OnEnter()
		{
			base.CommandEnd();
		}

		public override void OnEnterStatus( CommandStatus status )
		{
			status.Enabled = true;

			GC.KeepAlive( this );	// デストラクタスレッドとの排他制御のため追加
		}

		public override void OnBack()
		{
			// Clearing the fields first means a later CreateCross creates fresh entities.
			entityHorizon = null;
			entityVertical = null;
			// With at least one flushed cross, Back undoes it; with none, Back ends the command.
			if( FlushCount > 0 )
			{
				Undo();
			}
			else
			{
				base.CommandEnd();
			}
		}

		public override void OnBackStatus( CommandStatus status )
		{
			status.Enabled = true;

			GC.KeepAlive( this );	// デストラクタスレッドとの排他制御のため追加
		}

		public override void OnMovePoint( SelectedPoint tempItem )
		{
			// 水平線と垂線を作成
			CreateCross( tempItem );

			Invalidate();
		}

		public override void OnLeavePoint()
		{
			if( entityHorizon != null && entityVertical != null )
			{
				CancelUpdateEntities();
				entityHorizon = null;
				entityVertical = null;
				Invalidate();
			}
		}

		public override void OnSelectChangedPoint()
		{
			// A pick commits a cross only if both lines pass CheckParameters and the length is
			// positive; otherwise the errors from both lines, collected in one StringCollection,
			// are shown and the preview is cancelled.
			if( 1 <= selectPoint.Count )
			{
				CreateCross( selectPoint[ 0 ]);
				System.Collections.Specialized.StringCollection errs = new System.Collections.Specialized.StringCollection();
				if( entityHorizon.CheckParameters( errs ) && entityVertical.CheckParameters( errs ) &&
					0 < panel.Length )
				{
					panel.AddHistory( panel.Length );
					FlushUpdateEntities();
				}
				else
				{
					if( panel.Length <= 0 )
					{
						Message.Error( "長さに負の値が指定されました " );
					}
					Message.Error( errs );
					CancelUpdateEntities();
				}
				Invalidate();
				// Resetting fields and selection after either outcome keeps the next mouse move
				// from editing a committed cross.
				entityHorizon = null;
				entityVertical = null;
				selectPoint.Clear();
			}
			else
			{
				if( entityHorizon != null && entityVertical != null )
				{
					CancelUpdateEntities();
					entityHorizon = null;
					entityVertical = null;
					Invalidate();
				}
			}
		}


		#region コンテキストメニュー
		public override void OnShownContextForm( ContextForm contextForm )
		{
			// コンテキストパネル
			ContextPanel contextPanel = new ContextPanel();

			// A separate panel instance is shown in the context form; InitContextPanel copies the
			// history and length from the command's panel and links the two.
			CrossCreatePanel control = new CrossCreatePanel();
			control.InitContextPanel( panel );
			contextPanel.AddControl( control );

			AddHeightPanelToContextPanel( contextPanel );

			contextForm.Panel = contextPanel;

			GC.KeepAlive( this );
		}

		#endregion

		/// <summary>十字を配置する</summary>
		private void CreateCross( SelectedPoint p1 )
		{
			// 水平線
			if( entityHorizon == null )
			{
				// Lines are created once per preview and reused across mouse moves; only their
				// geometry and pen settings change.
				entityHorizon = (Line)CreateEntity( typeof( Line ) );
			}

			// 垂線
			if( entityVertical == null )
			{
				entityVertical = (Line)CreateEntity( typeof( Line ) );
			}

			// Half the length goes on each side of the point: a length of 300 gives h = 150, so
			// with the point at the origin and a unit x vector the first line runs from (-150,0,0)
			// to (150,0,0).
			double h = panel.Length * 0.5;

			// 共通モード
			entityHorizon.SetCommonMode( p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor );
			entityHorizon.LayerID = GetLayerID();
			entityHorizon.PenColor = DesignPanel.Color;
			entityHorizon.PenWidth = DesignPanel.Width;
			entityHorizon.PenPattern = DesignPanel.Pattern;

			// 始点、終点
			entityHorizon.StartPoint = p1.Point - ( p1.Vector.UnitVector() * h );
			entityHorizon.EndPoint = p1.Point + ( p1.Vector.UnitVector() * h );

			// 共通モード
			entityVertical.SetCommonMode( p1.Layout, p1.Viewport, DesignPanel.ModelMode, p1.BaseFloor );
			entityVertical.LayerID = GetLayerID();
			entityVertical.PenColor = DesignPanel.Color;
			entityVertical.PenWidth = DesignPanel.Width;
			entityVertical.PenPattern = DesignPanel.Pattern;

			// 始点、終点
			entityVertical.StartPoint = p1.Point - ( Point.Cross( p1.Vector, p1.Normal ).UnitVector() * h );
			entityVertical.EndPoint = p1.Point + ( Point.Cross( p1.Vector, p1.Normal ).UnitVector() * h );

			// グループＩＤ
			uint groupID = GetNewGroupID();
			entityHorizon.GroupID = groupID;
			entityVertical.GroupID = groupID;

			GC.KeepAlive( this );
		}
	}
}
