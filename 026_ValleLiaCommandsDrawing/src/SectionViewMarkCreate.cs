/*
 * Places a section view mark that points at the section viewport whose ID arrives in args[1].
 * OnInitialize resolves that viewport and adds the layer, design, size and text-format panels, and
 * OnStart switches picking to viewport selection. While the pointer is over a viewport, a preview
 * mark is rebuilt on each move, and any panel change rebuilds it for the last hovered viewport. A
 * click checks layer and floor, builds the mark and either commits it with FlushUpdateEntities or
 * shows the error text. Enter ends the command and Back is disabled.
 */
using System;
using System.Drawing.Drawing2D;
using Entities = ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public partial class SectionViewMarkCreate : Command
	{
		/// <summary>
		/// The section viewport being marked; its ID is written into every mark built, and it is
		/// non-null once OnInitialize has returned true.
		/// </summary>
		private ValleLia.Drawing.Viewport sectionView = null;

		#region
		private SelectViewport selectViewport;
		private SectionViewMarkCreatePanel panel;
		private SectionViewMarkCreateTextFormatPanel formatPanel;
		private const string LayerInitialKey = "表示\\断面図記号\\";
		#endregion

		/// <summary>
		/// The viewport under the pointer, or null after leaving or selecting; with null, a panel
		/// change builds nothing because CreateEntity returns null.
		/// </summary>
		SelectedViewport cmdTempItem;

		public SectionViewMarkCreate()
		{
			RubberColorInRubberEntities = true;
		}

		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			selectEntity.Clear();

			// args[1] must parse to a nonzero ID that Viewports resolves; any failure returns
			// false before a panel is added.
			if ( args.Length < 2 )
				return false;

			uint id = StringConvert.ToUInt32( args[ 1 ] );
			if ( id == 0 )
				return false;

			sectionView = Viewports[ id ];
			if ( sectionView == null )
				return false;

			AddLayerPanel( LayerPanelValueType.ChangeOneLayer, LayerInitialKey );

			AddDesignPanel( DesignPanelValueType.ChangeOneDesign, true, true, true, false, false );

			panel = new SectionViewMarkCreatePanel();
			AddPanel( panel, 20 );
			panel.ParamChanged += Panel_ParamChanged;

			formatPanel = new SectionViewMarkCreateTextFormatPanel();
			AddPanel( formatPanel, 20 );
			formatPanel.ParamChanged += Panel_ParamChanged;

			selectViewport = new SelectViewport();
			return true;
		}

		public override void OnStart()
		{
			// The layer is preset from the same key given to the layer panel.
			SetLayerInitial( LayerInitialKey );

			SelectItem = selectViewport;

			OperationMessage = "断面図記号を作図するビューを選択します";
		}

		public override void OnEnter()
		{
			base.CommandEnd();
		}

		public override void OnEnterStatus( CommandStatus status )
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
		}

		public override void OnBackStatus( CommandStatus status )
		{
			status.Enabled = false;
		}

		public override void OnShownContextForm( ContextForm contextForm )
		{
			SectionViewMarkCreateContextPanel c = new SectionViewMarkCreateContextPanel( panel, formatPanel );
			contextForm.Panel = c;
		}

		public override void OnMoveViewport( SelectedViewport tempItem )
		{
			// The previous preview is cancelled before a new one is built, so at most one preview
			// mark is pending.
			CancelUpdateEntities();

			CreateEntity( tempItem );
			cmdTempItem = tempItem;
		}

		public override void OnLeaveViewport()
		{
			CancelUpdateEntities();
			cmdTempItem = null;
		}

		public override void OnSelectViewport( SelectedViewport item )
		{
			string msg = null;

			CancelUpdateEntities();

			// A nonzero result aborts the click without creating anything.
			if ( CheckLayerIDAndFloor( null ) != 0 )
				return;

			msg = null;
			// msg is filled only when the mark cannot fit the picked view, so the error branch
			// shows that text.
			if ( CreateEntity( item, ref msg ) != null )//断面図記号エンティティ作成
			{
				FlushUpdateEntities();
			}
			else
			{
				Message.Error( msg );
			}

			cmdTempItem = null;
		}

		private Entities.Drawing.SectionViewMark CreateEntity( SelectedViewport item )
		{
			string msg = null;
			return CreateEntity( item, ref msg );
		}

		/// <summary>
		/// Builds the mark of the section view on the picked view: the size from the panel, the
		/// text from the format panel, and the place and direction from the section view's range
		/// as seen on the picked view (UpdateForViewportClip). With nothing picked it returns null;
		/// when the section view gives no range on that view it returns null with msg set.
		/// </summary>
		private Entities.Drawing.SectionViewMark CreateEntity( SelectedViewport item, ref string msg )
		{
			if ( item == null || item.Viewport == null )
				return null;

			// Passing a Type selects the base command's entity factory rather than either
			// SelectedViewport overload here.
			Entities.Drawing.SectionViewMark mark = CreateEntity( typeof( Entities.Drawing.SectionViewMark ) ) as Entities.Drawing.SectionViewMark;
			if ( mark == null )
				return null;

			mark.TargetViewportID = sectionView.ID;
			mark.MarkLength = panel.MarkLength;
			mark.MarkArrowW = panel.MarkArrowW;
			mark.MarkArrowL = panel.MarkArrowL;

			// Font fields are copied only when a format exists, but the background flag is always
			// copied.
			TextFormatSetting textFormat = formatPanel.TextFormatSetting;
			if ( textFormat != null )
			{
				mark.TextFamilyName = textFormat.FamilyName;
				mark.TextBold = textFormat.Bold;
				mark.TextItalic = textFormat.Italic;
				mark.TextSize = textFormat.TextSize;
				mark.TextMagnification = textFormat.Magnification;
				mark.TextSpace = textFormat.Space;
			}
			mark.TextBackground = formatPanel.TextBackground;

			// When the section range gives no placement on the picked view, the half-built mark is
			// dropped and the message is set.
			if ( !mark.UpdateForViewportClip( item.Viewport ) )
			{
				msg = "選択したビューに断面図記号を作図できません";
				return null;
			}
			return mark;
		}

		private void Panel_ParamChanged( object sender, EventArgs e )
		{
			// This has the same cancel-then-rebuild order as OnMoveViewport, so panel edits
			// replace the preview in place.
			CancelUpdateEntities();
			CreateEntity( cmdTempItem );
		}
	}
}
