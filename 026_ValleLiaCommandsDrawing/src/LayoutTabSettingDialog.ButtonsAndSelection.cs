/*
 * Handles the buttons and grid selection of a layout tab settings dialog whose grid lists layout
 * group rows, layout rows and viewport rows, each row's Tag holding its ItemData. Several methods
 * rely on row order: a layout's viewport rows come after its layout row, and layout and viewport
 * rows are tied to the group row above them. Deleting runs in phases. It gathers the selected row
 * indices and the layout and viewport IDs, asks for confirmation where needed, adds entities to
 * DeleteEntities and removes IDs from itemIDSet, then removes the grid rows. Editing dispatches on
 * how many groups, layouts and viewports are selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Entities;
using EntityViewport = ValleLia.Entities.Drawing.Viewport;
using DrawingViewport = ValleLia.Drawing.Viewport;
using LayoutEntity = ValleLia.Entities.Drawing.Layout;

namespace ValleLia.Commands.Drawing
{
	public partial class LayoutTabSettingDialog : Form
	{
		/// <summary>
		/// Looks only at the first group row in grid order and reports whether that row is
		/// selected. It returns false when the grid has no group rows.
		/// </summary>
		private bool IsSelectedTopGroupRow()
		{
			int rowCount = dataGridView.Rows.Count;
			for( int rowIndex = 0; rowIndex < rowCount; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( itemData is LayoutGroupData )
				{
					return( dataGridView.Rows[rowIndex].Selected );
				}
			}
			return( false );
		}

		/// <summary>
		/// Mirror of IsSelectedTopGroupRow that scans from the end, so it reports the selection
		/// state of the last group row.
		/// </summary>
		private bool IsSelectedBottomGroupRow()
		{
			for( int rowIndex = dataGridView.Rows.Count - 1; rowIndex >= 0; rowIndex-- )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( itemData is LayoutGroupData )
				{
					return( dataGridView.Rows[rowIndex].Selected );
				}
			}
			return( false );
		}

		/// <summary>
		/// Returns true as soon as any selected row is a viewport whose Lock flag is set. Rows of
		/// other kinds never count.
		/// </summary>
		private bool IsSelectedLockView()
		{
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				if( dataGridView.Rows[rowIndex].Selected == true )
				{
					ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
					ViewportData viewportData = itemData as ViewportData;
					if( viewportData != null &&
						viewportData.Lock == true )
					{
						return( true );
					}
				}
			}
			return( false );
		}

		private void DataGridView_CellDoubleClick( object sender, DataGridViewCellEventArgs e )
		{
			// A row index of -1 is the column header row, so header double-clicks are ignored.
			// Editing is also refused while a locked viewport is selected.
			if( e.RowIndex >= 0 &&
				e.RowIndex < dataGridView.Rows.Count )
			{
				if( IsSelectedLockView() == false )
				{
					EditButton_Click( sender, e );
				}
			}
		}

		/// <summary>
		/// Clears the Collapse flag on every group and layout and makes all layout and viewport
		/// rows visible. Group rows are never hidden, so their visibility is left alone.
		/// </summary>
		private void ExpandButton_Click( object sender, EventArgs e )
		{
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( itemData is LayoutGroupData )
				{
					( ( LayoutGroupData )itemData ).Collapse = false;
				}
				else if( itemData is LayoutData )
				{
					( ( LayoutData )itemData ).Collapse = false;
					dataGridView.Rows[rowIndex].Visible = true;
				}
				else
				{
					dataGridView.Rows[rowIndex].Visible = true;
				}
			}
		}

		private void CollapseButton_Click( object sender, EventArgs e )
		{
			// groupRow tracks the most recent group row above the current row, so each hidden
			// child can hand its selection to the group it sits under.
			DataGridViewRow groupRow = null;
			// The current cell is captured before any row is hidden, so every call below receives
			// the cell as it was before collapsing began.
			DataGridViewCell currentCell = dataGridView.CurrentCell;
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( itemData is LayoutGroupData )
				{
					( ( LayoutGroupData )itemData ).Collapse = true;
					groupRow = dataGridView.Rows[rowIndex];
				}
				else if( itemData is LayoutData )
				{
					( ( LayoutData )itemData ).Collapse = true;
					dataGridView.Rows[rowIndex].Visible = false;
					// A selected row that is about to vanish passes its selection to its group
					// row. Rows above the first group row have no group and simply lose
					// visibility.
					if( dataGridView.Rows[rowIndex].Selected == true &&
						groupRow != null )
					{
						SelectLayoutGroupFromChildItem( groupRow, dataGridView.Rows[rowIndex], currentCell );
					}
				}
				else
				{
					dataGridView.Rows[rowIndex].Visible = false;
					if( dataGridView.Rows[rowIndex].Selected == true &&
						groupRow != null )
					{
						SelectLayoutGroupFromChildItem( groupRow, dataGridView.Rows[rowIndex], currentCell );
					}
				}
			}
		}

		private void AddButton_Click( object sender, EventArgs e )
		{
			LayoutTabSettingGroupAddDialog dialog = new LayoutTabSettingGroupAddDialog();
			dialog.InitializeControls( false );
			// The existing group names are handed to the dialog, which can use them to reject a
			// duplicate name.
			dialog.UsedNames = GetGroups();
			if( ModalDialog.Show( dialog, this ) == DialogResult.OK )
			{
				AddGroup( dialog.GroupName );
				dataGridView.ClearSelection();
				// After adding, the selection moves to the last grid row and the grid scrolls so
				// that row is the first one displayed.
				int lastIndex = dataGridView.Rows.Count - 1;
				dataGridView.Rows[lastIndex].Selected = true;
				int scrollIndex = dataGridView.Rows.Count - 1;
				dataGridView.FirstDisplayedScrollingRowIndex = scrollIndex;
			}
		}

		private void DelButton_Click( object sender, EventArgs e )
		{
			// Collection order matters. Selected viewports are gathered first, then selected
			// layouts together with their viewports, then groups together with every layout and
			// viewport they contain. indexList gathers the row indices to delete without
			// duplicates.
			UpdateDataGridItemDatas();
			List< UInt32 > indexList = new List< UInt32 >();
			int viewportCount = GetSelectedViewportCount();
			UInt32CollectionDictionary viewportIDDict = new UInt32CollectionDictionary();
			if( viewportCount > 0 )
			{
				GetSelectViewportIndexAndIDs( viewportIDDict, indexList );
			}
			int layoutCount = GetSelectedLayoutCount();
			UInt32Collection layoutIDs = new UInt32Collection();
			if( layoutCount > 0 )
			{
				GetSelectLayoutIndexAndIDs( layoutIDs, viewportIDDict, indexList );
			}
			if( GetSelectedGroupCount() > 0 )
			{
				StringCollection groupNames = new StringCollection();
				GetSelectLayoutGroupIndexAndNames( groupNames, indexList );
				bool hasLayouts = GetSelectLayoutIndexAndIDsFromLayoutGroup( groupNames, layoutIDs, viewportIDDict, indexList );
				// Deleting a group also deletes its layouts. When any layout is affected, the user
				// must answer Yes or the handler returns before anything has been changed.
				if( hasLayouts &&
					ValleLia.Application.MessageBox.ShowWarningYesNo( "レイアウトグループを削除すると、レイアウトグループに含まれるレイアウトもすべて削除されます。\n\n削除してよろしいですか？", "削除" ) != DialogResult.Yes )
				{
					return;
				}
			}
			if( Viewports != null )
			{
				List< ViewportData > viewportDatas = GetViewportDatas();
				UInt32CollectionDictionary remainViewportIDDict = new UInt32CollectionDictionary();
				// Viewports that are not being deleted are recorded so that their names can be
				// excluded from deleteNames. A name still used by a remaining viewport therefore
				// never triggers the private-entity prompt.
				foreach( ViewportData viewportData in viewportDatas )
				{
					if( viewportIDDict.Contains( viewportData.LayoutID, viewportData.ID ) == false )
					{
						remainViewportIDDict.Add( viewportData.LayoutID, viewportData.ID );
					}
				}
				StringCollection remainNames = GetViewportNames( remainViewportIDDict );
				StringCollection deleteNames = GetViewportNames( viewportIDDict, remainNames );
				DbEntities privateEntities = new DbEntities();
				if( deleteNames.Count > 0 )
				{
					// Entities bound by name to one of the deleted viewports are gathered so that
					// the user can choose whether they are deleted too.
					foreach( DbEntity entity in dbEntities )
					{
						IPrivateViewport privateViewport = entity as IPrivateViewport;
						if( privateViewport != null )
						{
							string viewportName = privateViewport.GetViewportName();
							if( string.IsNullOrEmpty( viewportName ) == false &&
								deleteNames.Contains( viewportName ) == true )
							{
								privateEntities.Add( entity );
							}
						}
					}
					if( privateEntities.Count > 0 )
					{
						ViewportDeleteDialog deleteDialog = new ViewportDeleteDialog();
						deleteDialog.Text = Text;
						deleteDialog.SetMessageLayouts( privateEntities.Count );
						// Cancelling this dialog aborts the whole delete before DeleteEntities,
						// itemIDSet or the grid are modified.
						if( ModalDialog.Show( deleteDialog ) != DialogResult.OK )
						{
							return;
						}
						if( deleteDialog.IsDelete == true )
						{
							foreach( DbEntity entity in privateEntities )
							{
								if( DeleteEntities.Contains( entity.ID ) == false )
								{
									DeleteEntities.Add( privateEntities );
								}
							}
						}
					}
				}
			}
			// Every common entity that belongs to a deleted layout is queued for deletion. The
			// Contains check keeps an entity from being queued twice.
			if( layoutIDs.Count > 0 )
			{
				foreach( DbEntity entity in dbEntities )
				{
					CommonEntity commonEntity = entity as CommonEntity;
					if( commonEntity != null &&
						layoutIDs.Contains( commonEntity.LayoutID ) == true &&
						DeleteEntities.Contains( entity.ID ) == false )
					{
						DeleteEntities.Add( commonEntity );
					}
				}
			}
			// Deleted viewport and layout entities are queued, and their IDs are dropped from
			// itemIDSet.
			foreach( DbEntity entity in dbEntities )
			{
				EntityViewport viewport = entity as EntityViewport;
				if( viewport != null &&
					viewportIDDict.Contains( viewport.LayoutID, entity.ID ) == true )
				{
					if( DeleteEntities.Contains( entity.ID ) == false )
					{
						DeleteEntities.Add( entity );
					}
					itemIDSet.Remove( entity.ID );
				}
				LayoutEntity layout = entity as LayoutEntity;
				if( layout != null &&
					layoutIDs.Contains( entity.ID ) == true )
				{
					if( DeleteEntities.Contains( entity.ID ) == false )
					{
						DeleteEntities.Add( entity );
					}
					itemIDSet.Remove( entity.ID );
				}
			}
			// Rows are removed from the highest index down so that each removal does not shift the
			// rows still pending. For example, [5, 2, 7] sorts to [2, 5, 7], and the rows are
			// removed in the order 7, 5, 2.
			indexList.Sort();
			for( int index = indexList.Count - 1; index >= 0; index-- )
			{
				dataGridView.Rows.RemoveAt( ( int )indexList[index] );
			}
		}

		/// <summary>
		/// Adds each selected viewport row to the dictionary under its layout ID and adds its row
		/// index to indexList.
		/// </summary>
		private void GetSelectViewportIndexAndIDs( UInt32CollectionDictionary viewportIDDict, List< UInt32 > indexList )
		{
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( dataGridView.Rows[rowIndex].Selected == true )
				{
					ViewportData viewportData = itemData as ViewportData;
					if( viewportData != null )
					{
						viewportIDDict.Add( viewportData.LayoutID, viewportData.ID );
						if( indexList.Contains( ( UInt32 )rowIndex ) == false )
						{
							indexList.Add( ( UInt32 )rowIndex );
						}
					}
				}
			}
		}

		private void GetSelectLayoutIndexAndIDs( UInt32Collection layoutIDs, UInt32CollectionDictionary viewportIDDict, List< UInt32 > indexList )
		{
			// UInt32.MaxValue marks that no selected layout has been seen yet. Viewport rows are
			// matched against the most recently selected layout, whether or not the viewports
			// themselves are selected. This relies on viewport rows following their layout row.
			UInt32 currentLayoutID = UInt32.MaxValue;
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( dataGridView.Rows[rowIndex].Selected == true )
				{
					LayoutData layoutData = itemData as LayoutData;
					if( layoutData != null )
					{
						UInt32 layoutID = layoutData.ID;
						currentLayoutID = layoutID;
						if( layoutIDs.Contains( layoutID ) == false )
						{
							layoutIDs.Add( layoutData.ID );
						}
						if( indexList.Contains( ( UInt32 )rowIndex ) == false )
						{
							indexList.Add( ( UInt32 )rowIndex );
						}
					}
				}
				// This check runs for every row, selected or not, so a selected layout carries all
				// the viewport rows under it into the deletion.
				ViewportData viewportData = itemData as ViewportData;
				if( viewportData != null )
				{
					UInt32 layoutID = viewportData.LayoutID;
					if( layoutID == currentLayoutID )
					{
						viewportIDDict.Add( layoutID, viewportData.ID );
						if( indexList.Contains( ( UInt32 )rowIndex ) == false )
						{
							indexList.Add( ( UInt32 )rowIndex );
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the distinct names of the selected group rows and adds those rows to indexList.
		/// </summary>
		private void GetSelectLayoutGroupIndexAndNames( StringCollection groupNames, List< UInt32 > indexList )
		{
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				if( itemData is LayoutGroupData &&
					dataGridView.Rows[rowIndex].Selected == true )
				{
					if( groupNames.Contains( itemData.Name ) == false )
					{
						groupNames.Add( itemData.Name );
					}
					if( indexList.Contains( ( UInt32 )rowIndex ) == false )
					{
						indexList.Add( ( UInt32 )rowIndex );
					}
				}
			}
		}

		/// <summary>
		/// Works the same way as GetSelectLayoutIndexAndIDs, but chooses layouts by membership in
		/// groupNames rather than by selection. The result is true only when at least one layout
		/// belongs to one of the named groups.
		/// </summary>
		private bool GetSelectLayoutIndexAndIDsFromLayoutGroup( StringCollection groupNames, UInt32Collection layoutIDs, UInt32CollectionDictionary viewportIDDict, List< UInt32 > indexList )
		{
			UInt32 currentLayoutID = UInt32.MaxValue;
			bool found = false;
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				LayoutData layoutData = itemData as LayoutData;
				if( layoutData != null )
				{
					if( groupNames.Contains( layoutData.Group ) == true )
					{
						UInt32 layoutID = layoutData.ID;
						currentLayoutID = layoutID;
						if( layoutIDs.Contains( layoutID ) == false )
						{
							layoutIDs.Add( layoutData.ID );
						}
						if( indexList.Contains( ( UInt32 )rowIndex ) == false )
						{
							indexList.Add( ( UInt32 )rowIndex );
						}
						found = true;
					}
				}
				else
				{
					ViewportData viewportData = itemData as ViewportData;
					if( viewportData != null )
					{
						UInt32 layoutID = viewportData.LayoutID;
						// currentLayoutID changes only on layouts from the named groups. A
						// viewport that follows a layout from another group does not match,
						// because its LayoutID differs from the one still tracked.
						if( layoutID == currentLayoutID )
						{
							viewportIDDict.Add( layoutID, viewportData.ID );
							if( indexList.Contains( ( UInt32 )rowIndex ) == false )
							{
								indexList.Add( ( UInt32 )rowIndex );
							}
						}
					}
				}
			}
			return( found );
		}

		/// <summary>
		/// Gathers the distinct non-empty names of the listed viewports, plus the names held by the
		/// matching Viewports entries, and skips any name found in excludeNames.
		/// </summary>
		private StringCollection GetViewportNames( UInt32CollectionDictionary viewportIDDict, StringCollection excludeNames )
		{
			StringCollection names = new StringCollection();
			for( int rowIndex = 0; rowIndex < dataGridView.Rows.Count; rowIndex++ )
			{
				ItemData itemData = ( ItemData )dataGridView.Rows[rowIndex].Tag;
				ViewportData viewportData = itemData as ViewportData;
				if( viewportData != null &&
					viewportIDDict.Contains( viewportData.LayoutID, viewportData.ID ) == true )
				{
					string name = viewportData.Name;
					// This placeholder name is resolved to the name derived from the viewport's
					// layout before it is compared.
					if( name == "(レイアウト名と同じ)" )
					{
						name = GetViewNameDependOnLayout( viewportData.LayoutID );
					}
					if( string.IsNullOrEmpty( name ) == false &&
						names.Contains( name ) == false &&
						excludeNames.Contains( name ) == false )
					{
						names.Add( name );
					}
					// Names that come from the Viewports entry are not checked for emptiness,
					// unlike the row name above.
					if( Viewports != null )
					{
						UInt32 viewportID = viewportData.ID;
						DrawingViewport viewport = Viewports[viewportID];
						if( viewport != null &&
							viewport.ViewportNames != null )
						{
							string[] viewportNames = viewport.ViewportNames;
							for( int nameIndex = 0; nameIndex < viewportNames.Length; nameIndex++ )
							{
								string viewportName = viewportNames[nameIndex];
								if( names.Contains( viewportName ) == false &&
									excludeNames.Contains( viewportName ) == false )
								{
									names.Add( viewportName );
								}
							}
						}
					}
				}
			}
			return( names );
		}

		private StringCollection GetViewportNames( UInt32CollectionDictionary viewportIDDict )
		{
			StringCollection excludeNames = new StringCollection();
			return( GetViewportNames( viewportIDDict, excludeNames ) );
		}

		/// <summary>
		/// Edits only a selection of a single kind: exactly one group with nothing else, only
		/// layouts, or only viewports. A mixed selection or more than one group does nothing.
		/// </summary>
		private void EditButton_Click( object sender, EventArgs e )
		{
			int groupCount = GetSelectedGroupCount();
			int layoutCount = GetSelectedLayoutCount();
			int viewportCount = GetSelectedViewportCount();
			if( groupCount == 1 )
			{
				if( layoutCount == 0 &&
					viewportCount == 0 )
				{
					EditLayoutGroup();
				}
			}
			else if( groupCount == 0 )
			{
				if( layoutCount > 0 &&
					viewportCount == 0 )
				{
					EditLayout();
				}
				else if( layoutCount == 0 &&
					viewportCount > 0 )
				{
					EditViewport();
				}
			}
		}

		private void EditLayoutGroup()
		{
			// The first selected row must be a group row. Otherwise the method returns without
			// opening the dialog.
			int selectedIndex = GetFirstSelectedIndex();
			if( selectedIndex < 0 )
			{
				return;
			}
			ItemData itemData = ( ItemData )dataGridView.Rows[selectedIndex].Tag;
			if( itemData is LayoutGroupData == false )
			{
				return;
			}
			LayoutTabSettingGroupAddDialog dialog = new LayoutTabSettingGroupAddDialog();
			dialog.InitializeControls( true );
			dialog.Text = "グループの編集";
			// usedNames is the same list the dialog holds. Removing the group's own name
			// afterwards lets the user keep the current name without it counting as a duplicate.
			List< string > usedNames = GetGroups();
			dialog.UsedNames = usedNames;
			usedNames.Remove( itemData.Name );
			dialog.GroupName = itemData.Name;
			LayoutGroupData groupData = ( LayoutGroupData )itemData;
			SettingsProvider printSetting = new SettingsProvider();
			// The print settings of every layout in the group are merged into one settings object,
			// which the dialog then starts from.
			foreach( LayoutData layoutData in GetLayoutDatasFromLayoutGroup( groupData.Name ) )
			{
				PickupCombinedPrintSettingBelongLayout( layoutData.ID, printSetting );
			}
			dialog.PrintSetting.Copy( printSetting );
			if( ModalDialog.Show( dialog, this ) == DialogResult.OK )
			{
				// On OK, every layout row in the old group is moved to the new name and receives
				// the edited print settings. The group item is renamed only after the loop,
				// because the loop compares each row against the old name.
				for( int rowIndex = 0; rowIndex < dataGridView.RowCount; rowIndex++ )
				{
					LayoutData layoutData = dataGridView.Rows[rowIndex].Tag as LayoutData;
					if( layoutData != null &&
						layoutData.Group == itemData.Name )
					{
						layoutData.Group = dialog.GroupName;
						UInt32 layoutID = layoutData.ID;
						UpdatePrintSettingBelongLayout( layoutID, dialog.PrintSetting );
					}
				}
				itemData.Name = dialog.GroupName;
				// Forces the grid to repaint so that the changed names appear.
				dataGridView.Invalidate();
			}
		}
	}
}
