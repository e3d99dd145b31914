using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Changes order of symbol sub script ellipse.
	/// </summary>
	public class SymbolSubScriptOrder : Command
	{
		#region Fields

		/// <summary>
		/// Select entity.
		/// </summary>
		private SelectEntity cmdSelectEntity;

		#endregion

		#region Methods

		/// <summary>
		/// Checks whether the command can be executed for the selected entities.
		/// </summary>
		/// <param name="selectEntity">Select entity.</param>
		/// <param name="status">Command status.</param>
		public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
		{
			// Permit enable/disable.
			status.IsCheckBtn = false;

			// Enable it by default.
			status.SetEnabled( true );

			// When not having clicked, disable it.
			if ( selectEntity.Count == 0 )
				status.SetEnabled( false );

			else
			{
				// When in not the electric facility, disable it.
				int i = 0;
				for ( i = 0; i < selectEntity.Count; i++ )
				{
					// Any selected item that is not a facility entity disables the command for the
					// whole selection.
					FacilityEntity fent = selectEntity[i].Entity as FacilityEntity;
					if ( fent == null )
					{
						status.SetEnabled( false );
						return;
					}

					// When electric box, it must be a single electric design symbol.
					if ( fent.IsElBox() )
					{
						// When not electric design symbol, disable it.
						if ( ! fent.IsElectricDesignSymbol() || ! fent.IsSingle( fent.CurrentViewportID ) )
						{
							status.SetEnabled( false );
							return;
						}
					}

					// When not single element or not enable sub-script, disable it.
					else
					{
						// Non-box entities must be single in their current viewport and must allow
						// sub-scripts.
						if ( ! fent.IsSingle( fent.CurrentViewportID ) )
						{
							status.SetEnabled( false );
							return;
						}

						if ( ! fent.EnableSubscript() )
						{
							status.SetEnabled( false );
							return;
						}
					}
				}

				// When the number of selected sub scripts is one or less, disable it.
				FacilityEntity tFacilityEntity = selectEntity.TrackerParam.Entity as FacilityEntity;
				// Only the tracker entity's count is checked, because the dialog lists that
				// entity's sub-scripts alone; with one or none there is nothing to reorder.
				if ( tFacilityEntity == null || tFacilityEntity.SymbolSubScriptCount <= 1 )
					status.SetEnabled( false );
			}
		}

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
			// The dialog is built from the tracker entity, and its order is then applied to every
			// selected entity whose sub-script texts equal it.
			FacilityEntity tFacilityEntity = cmdSelectEntity.TrackerParam.Entity as FacilityEntity;
			if ( tFacilityEntity != null ) 
			{
				// Display in the symbol sub script order dialog box.
				SymbolSubScriptOrderDialog dialog = new SymbolSubScriptOrderDialog( tFacilityEntity );
				// The string is a settings key for the dialog size, not text shown to the user.
				if ( ModalDialog.Show( dialog, "Cmd.Electric.SymbolSubScriptOrderDialog.Size" ) == DialogResult.OK ) 
				{
					// Gets equals symbol sub script text.
					List<FacilityEntity> list = new List<FacilityEntity>();
					int i;
					for ( i = 0; i < cmdSelectEntity.Count; i++ ) 
					{
						FacilityEntity fent = cmdSelectEntity[ i ].Entity as FacilityEntity;
						// Entities whose texts differ are skipped, since the dialog's row indexes
						// and texts describe the tracker entity only.
						if ( fent != null && tFacilityEntity.EqualsSymbolSubscriptText( fent ) ) 
						{
							list.Add( fent );
						}
					}

					foreach ( FacilityEntity fent in list ) 
					{
						if ( dialog.SwapPositionChecked ) 
						{
							// Swap position.
							for ( i = 0; i < fent.SymbolSubScriptCount; i++ ) 
							{
								// Swap mode writes the dialog's texts slot by slot, so each slot
								// keeps its position and only its text moves. This relies on each
								// matching entity having no more sub-scripts than the dialog has
								// rows.
								fent.set_SymbolSubScriptText( i, dialog.SubscriptTextList[ i ] );
							}
						}

						// Only change the order.
						else 
						{
							// Order mode passes the original indexes in their new row order, e.g.
							// {2,0,1} puts old slot 2 first.
							fent.OrderSymbolSubScripts( dialog.SubscriptIndexList );
						}
					}

					// Flushes once after all entities are changed, not after each one.
					FlushUpdateEntities();
				}
			}

			// Command finished.
			CommandEnd();
		}

		/// <summary>
		/// Completes this command.
		/// </summary>
		public override void OnEnd()
		{
		}

		#endregion

		#endregion
	}
}
