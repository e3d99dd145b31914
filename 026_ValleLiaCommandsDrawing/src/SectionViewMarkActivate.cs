/*
 * Finds the first selected section view mark that has a target viewport and keeps that viewport's
 * ID, clearing the selection either way. On start it sends a stack command to the main form, moves
 * the document view to the viewport's layout and range with fitting on, and then asks the form for
 * a back button tagged with the ID. The command ends at once, whether or not the viewport was
 * found.
 */
using System;
using System.Drawing.Drawing2D;
using Entities = ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public class SectionViewMarkActivate : Command
	{
		/// <summary>
		/// Zero means no mark was found, and in that case OnInitialize returns false so OnStart
		/// never runs.
		/// </summary>
		private uint viewportID = 0;

		public SectionViewMarkActivate()
		{
		}

		public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
		{
			status.Enabled = true;
		}

		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			for ( int i = 0; i < selectEntity.Count; ++ i )
			{
				Entities.Drawing.SectionViewMark sectionViewMark = selectEntity[ i ].Entity as Entities.Drawing.SectionViewMark;
				if ( sectionViewMark != null && sectionViewMark.TargetViewport != null )
				{
					viewportID = sectionViewMark.TargetViewport.ID;
					break;
				}
			}

			// The selection is cleared even when no mark qualifies.
			selectEntity.Clear();

			return viewportID != 0;
		}

		public override void OnStart()
		{
			ValleLia.Drawing.Viewport viewport = Viewports[ viewportID ];
			// If the ID no longer resolves to a viewport, nothing is sent and the command only
			// ends.
			if ( viewport != null )
			{
				string cmd = "Child.StackDrawRange";
				Application.MainForm.OnCommand( cmd );

				ValleLia.Drawing.DrawEntityRangeInfo info = new ValleLia.Drawing.DrawEntityRangeInfo();
				info.Layout = viewport.Layout;
				info.Range = viewport.Range;
				info.Fit = true;
				( (ValleLia.Drawing.Document)Document ).LookAt( info );

				cmd = "Child.ShowBackButton|" + viewportID;
				Application.MainForm.OnCommand( cmd );
			}
			CommandEnd();
		}
	}
}
