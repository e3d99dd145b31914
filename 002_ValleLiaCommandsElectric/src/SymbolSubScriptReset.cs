using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Symbol sub-script reset.
	/// </summary>
	public class SymbolSubScriptReset : Command
	{
		#region Fields

		/// <summary>
		/// Select entity.
		/// </summary>
		private SelectEntity cmdSelectEntity;

		#endregion

		#region Methods

		#region IValleLiaCommand member

		/// <summary>
		/// Initializes this command.
		/// </summary>
		/// <param name="cmd">sub-command string array.</param>
		/// <param name="args">command arguments.</param>
		/// <param name="selectEntity">SelectEntity object.</param>
		/// <returns>Always true.</returns>
		[return: MarshalAs( UnmanagedType.U1 )]
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			cmdSelectEntity = selectEntity;

			return true;
		}

		/// <summary>
		/// Starts this command.
		/// </summary>
		public override void OnStart()
		{
			int i;
			for ( i = 0; i < this.cmdSelectEntity.Count; i++ ) 
			{
				FacilityEntity fent = this.cmdSelectEntity[ i ].Entity as FacilityEntity;
				if ( fent != null ) 
				{
					// Only the selected facility entities are reset; other selected items are
					// skipped.
					fent.ResetSymbolSubScript();
				}
			}

			// The changed entities are flushed once, after the loop has run over the whole
			// selection.
			this.FlushUpdateEntities();

			// Command finished
			this.CommandEnd();
		}

		#endregion

		/// <summary>
		/// Check whether if can be set multiple elements.
		/// </summary>
		/// <param name="selectEntity">Select entity.</param>
		/// <param name="status">Command status.</param>
		public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
		{
			// Permit enable/disable.
			status.IsCheckBtn = false;
			// Unlike the order command, this marks the command as present before the enabled state
			// is decided.
			status.Exists = true;

			// Enable it by default.
			status.SetEnabled( true );

			// An empty selection disables the command and stops before the per-entity checks.
			if ( selectEntity.Count == 0 )
			{
				status.SetEnabled(false);
				return;
			}

			// Check whether all selected elements can be handled.
			int i;
			for ( i = 0; i < selectEntity.Count; i++ ) 
			{
				// One entity that cannot be handled disables the command for the whole selection.
				if ( ! CanSelectEntity( selectEntity[ i ].Entity ) ) 
				{
					status.SetEnabled( false );
					return;
				}
			}
		}

		/// <summary>
		/// Select entity.
		/// </summary>
		/// <param name="entity">Element entity.</param>
		/// <returns>True if the sub-scripts of the entity can be reset.</returns>
		[return: MarshalAs( UnmanagedType.U1 )]
		public static bool CanSelectEntity( DbEntity entity )
		{
			// If not being the facility entity, the control to work cannot be done.
			FacilityEntity fent = entity as FacilityEntity;
			if ( fent != null )
			{
				// When electric box, it must be a single electric design symbol.
				if ( fent.IsElBox() )
				{
					// When not electric design symbol, disable it.
					if ( ! fent.IsElectricDesignSymbol() || ! fent.IsSingle( entity.CurrentViewportID ) )
					{
						return false;
					}

					// An electric design symbol that is single in its viewport passes without the
					// EnableSubscript check.
					return true;
				}

				// When not single element, disable it..
				if ( ! fent.IsSingle( entity.CurrentViewportID ) )
				{
					return false;
				}

				// Any other facility entity must be single in its viewport and must allow
				// sub-scripts.
				return fent.EnableSubscript();
			}

			// Anything that is not a facility entity, null included, cannot be reset.
			return false;
		}

		#endregion
	}
}
