/*
 * Debug command that does no work of its own: initialization always succeeds, start cancels and
 * then flushes pending entity updates, and Enter ends the command at once. CreatePoint builds a
 * diamond point entity at a given location on the current layout and viewport.
 */
using System;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities;

namespace ValleLia.Commands.Debug
{
	public class GeometryTest : Command
	{
		public GeometryTest()
		{
		}

		public override bool OnInitialize( string[] cmd , string[] args , SelectEntity selectEntity )
		{
			return true;
		}

		public override void OnStart()
		{
			// Cancel runs before flush; OnEnd repeats the cancel when the command finishes.
			this.CancelUpdateEntities();
			this.FlushUpdateEntities();
		}

		public override void OnEnd()
		{
			this.CancelUpdateEntities();
		}

		public override void OnModeChanged()
		{
		}

		public override void OnEnter()
		{
			this.CommandEnd();
		}

		public override void OnEnterStatus( CommandStatus status )
		{
			status.Enabled = true;
			// Keeps this command object reachable until the status has been set.
			GC.KeepAlive( this );
		}

		public override void OnBack()
		{
		}

		public override void OnBackStatus( CommandStatus status )
		{
			status.Enabled = true;
			GC.KeepAlive( this );
		}

		public void CreatePoint( ValleLia.Math.Point point )
		{
			ValleLia.Entities.General.Point pt = (ValleLia.Entities.General.Point)this.CreateEntity( typeof(ValleLia.Entities.General.Point) );
			pt.SetCommonMode( this.CurrentLayout , this.CurrentViewport , ModelMode.Attach );
			// Pen color, width and pattern are all set to zero.
			pt.PenColor = (Int16)0;
			pt.PenWidth = (Int16) 0;
			pt.PenPattern = (Int16) 0;
			pt.Location = point;
			pt.Type = ValleLia.Drawing.PointMark.Type.DIAMOND;

			GC.KeepAlive( this );
		}

	}
}
