/*
 * Handles events from two context panel types, PipingCreateContextPanel1 and
 * PipingCreateContextPanel2, during piping creation. Each handler copies the changed panel value
 * into the command's fields or sub-panels, and most of them then rebuild the preview through
 * ResetEntity. Handlers test the sender against both panel types and, where they branch on it,
 * ignore any other sender. The type-highlight handler applies a type path for a moment, saves type
 * paths derived from backupTypePathInfo, and then restores every field it touched. The picking
 * helpers check an entity against the current material mode and copy its parameters into the
 * panels.
 */
using static ValleLia.Application;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Message = ValleLia.Application.Message;
namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate : FacilityCommand
	{
		/// <summary>
		/// Snapshots the shape, change, subset-flag and joint state, lets ChangeTypePathFromContext
		/// apply the highlighted type, saves the backup type paths, then writes every snapshot
		/// back. Highlighting therefore records type paths but leaves the active selection
		/// unchanged.
		/// </summary>
		private void Context_TypeHilightChanged(object sender, System.EventArgs e)
		{
			string text = this.shapePath;
			string savedShapeType = this.shapeType;
			bool savedUseSaddle = this.useSaddle;
			SettingsProvider ductJointData = null;
			SettingsProvider ductJointData2 = this.ductJointData;
			if (ductJointData2 != null)
			{
				// The joint data is cloned so the restore uses its own copy; when the field is
				// null the snapshot stays null and null is restored.
				ductJointData = ductJointData2.Clone();
			}
			uint subsetID = this.changeSubsetID;
			string savedChangeShapePath = this.changeShapePath;
			string savedChangeShapeType = this.changeShapeType;
			// The chained items are copied into a new object, not referenced, so changes made by
			// ChangeTypePathFromContext cannot alter the snapshot.
			ChainedItems changeChainedItems = new ChainedItems();
			changeChainedItems.Copy(this.changeChainedItems);
			bool s_newSubset = this.s_newSubset;
			bool e_newSubset = this.e_newSubset;
			// isDefaultType starts true here but false in Context_TypeSelectedChanged;
			// ChangeTypePathFromContext may update it by reference.
			bool isDefaultType = true;
			this.ChangeTypePathFromContext(sender, ref isDefaultType);
			bool resetPreview = false;
			// A preview rebuild is requested only when the applied type left shapePath empty and
			// was reported as not default.
			if (string.IsNullOrEmpty(this.shapePath))
			{
				resetPreview |= !isDefaultType;
			}
			PipingCreateTypePathInfo pipingCreateTypePathInfo = this.backupTypePathInfo;
			if (pipingCreateTypePathInfo.Enabled)
			{
				// The backup entry is saved as stored first; the branches below may save further
				// entries derived from its key type and shape type.
				this.SaveTypePath(pipingCreateTypePathInfo.PartsSubSetID, pipingCreateTypePathInfo.KeyType, pipingCreateTypePathInfo.KeyPath, pipingCreateTypePathInfo.ShapeType, pipingCreateTypePathInfo.ShapePath, pipingCreateTypePathInfo.DuctJointData);
				if (this.backupTypePathInfo.KeyType.StartsWith("L") && this.backupTypePathInfo.ShapeType.StartsWith("S"))
				{
					this.backupTypePathInfo.KeyType = "C";
					this.backupTypePathInfo.KeyPath = "";
					PipingCreateTypePathInfo pipingCreateTypePathInfo2 = this.backupTypePathInfo;
					this.SaveTypePath(pipingCreateTypePathInfo2.PartsSubSetID, pipingCreateTypePathInfo2.KeyType, pipingCreateTypePathInfo2.KeyPath, "C", "", pipingCreateTypePathInfo2.DuctJointData);
				}
				else if (this.backupTypePathInfo.KeyType == "C" && this.backupTypePathInfo.ShapeType.StartsWith("S"))
				{
					// For key type "C" with an "S" shape type, the backup shape is saved under key
					// types "L", "L-45" and "L-90" for each folder returned for sheet "100". A
					// null list adds no entries.
					List<PartsID> rectMetalDuctPartsSheets = PartsID.GetRectMetalDuctPartsSheets(new string[]
					{
						"100"
					});
					if (rectMetalDuctPartsSheets != null)
					{
						for (int i = 0; i < rectMetalDuctPartsSheets.Count; i++)
						{
							PipingCreateTypePathInfo pipingCreateTypePathInfo3 = this.backupTypePathInfo;
							this.SaveTypePath(this.backupTypePathInfo.PartsSubSetID, "L", rectMetalDuctPartsSheets[i].FolderFullID, pipingCreateTypePathInfo3.ShapeType, pipingCreateTypePathInfo3.ShapePath, pipingCreateTypePathInfo3.DuctJointData);
							PipingCreateTypePathInfo pipingCreateTypePathInfo4 = this.backupTypePathInfo;
							this.SaveTypePath(this.backupTypePathInfo.PartsSubSetID, "L-45", rectMetalDuctPartsSheets[i].FolderFullID, pipingCreateTypePathInfo4.ShapeType, pipingCreateTypePathInfo4.ShapePath, pipingCreateTypePathInfo4.DuctJointData);
							PipingCreateTypePathInfo pipingCreateTypePathInfo5 = this.backupTypePathInfo;
							this.SaveTypePath(this.backupTypePathInfo.PartsSubSetID, "L-90", rectMetalDuctPartsSheets[i].FolderFullID, pipingCreateTypePathInfo5.ShapeType, pipingCreateTypePathInfo5.ShapePath, pipingCreateTypePathInfo5.DuctJointData);
						}
					}
				}
				// Mode 1 is the mode IsSpuitingEntity pairs with IsDuct. Key types starting with
				// "B" or "T" get one more save through SaveTypePath_RectDuctBType.
				if (this.materialMode == 1 && (this.backupTypePathInfo.KeyType.StartsWith("B") || this.backupTypePathInfo.KeyType.StartsWith("T")))
				{
					PipingCreateTypePathInfo pipingCreateTypePathInfo6 = this.backupTypePathInfo;
					this.SaveTypePath_RectDuctBType(pipingCreateTypePathInfo6.PartsSubSetID, pipingCreateTypePathInfo6.KeyType, pipingCreateTypePathInfo6.ShapeType, pipingCreateTypePathInfo6.ShapePath, pipingCreateTypePathInfo6.DuctJointData);
				}
			}
			// Restores all snapshots. changeChainedItems again receives a fresh object holding a
			// copy, so the snapshot object is never shared with the field.
			this.changeSubsetID = subsetID;
			this.changeShapeType = savedChangeShapeType;
			this.changeShapePath = savedChangeShapePath;
			this.changeChainedItems = new ChainedItems();
			this.changeChainedItems.Copy(changeChainedItems);
			this.s_newSubset = s_newSubset;
			this.e_newSubset = e_newSubset;
			this.ductJointData = ductJointData;
			this.useSaddle = savedUseSaddle;
			this.shapeType = savedShapeType;
			this.shapePath = text;
			// The rebuild runs only after the restore, so the preview reflects the restored state.
			if (resetPreview)
			{
				this.ResetEntity();
			}
		}

		/// <summary>
		/// Unlike highlighting, selection keeps what ChangeTypePathFromContext applied. Only panel
		/// 2 is refreshed through SetContextPanel.
		/// </summary>
		private void Context_TypeSelectedChanged(object sender, System.EventArgs e)
		{
			bool isDefaultType = false;
			this.ChangeTypePathFromContext(sender, ref isDefaultType);
			PipingCreateContextPanel2 pipingCreateContextPanel = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel != null)
			{
				this.SetContextPanel(pipingCreateContextPanel);
			}
		}

		/// <summary>
		/// A sender of neither panel type returns before ResetEntity, so nothing is rebuilt.
		/// </summary>
		private void Context_ReverseCheckedChanged(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.reverse = pipingCreateContextPanel.Reverse;
			}
			else
			{
				PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
				if (pipingCreateContextPanel2 == null)
				{
					return;
				}
				this.reverse = pipingCreateContextPanel2.Reverse;
			}
			this.ResetEntity();
		}

		/// <summary>
		/// The panel's vertical route shape type goes to lastverticalRouteShapeType when
		/// lastverticalRouteSetButton is set, otherwise to verticalRouteShapeType. Either way it is
		/// converted into the change shape type before the rebuild. An unknown sender returns early
		/// without a rebuild.
		/// </summary>
		private void Context_VerticalRouteButtonClicked(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel == null)
			{
				PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
				if (pipingCreateContextPanel2 != null)
				{
					if (this.lastverticalRouteSetButton)
					{
						string verticalRouteShapeType = pipingCreateContextPanel2.GetVerticalRouteShapeType();
						this.lastverticalRouteShapeType = verticalRouteShapeType;
						this.VerticalRouteShapeTypeToChangeShapeType(verticalRouteShapeType);
					}
					else
					{
						string verticalRouteShapeType2 = pipingCreateContextPanel2.GetVerticalRouteShapeType();
						this.verticalRouteShapeType = verticalRouteShapeType2;
						this.VerticalRouteShapeTypeToChangeShapeType(verticalRouteShapeType2);
					}
				}
				else
				{
					return;
				}
			}
			else if (this.lastverticalRouteSetButton)
			{
				string verticalRouteShapeType3 = pipingCreateContextPanel.GetVerticalRouteShapeType();
				this.lastverticalRouteShapeType = verticalRouteShapeType3;
				this.VerticalRouteShapeTypeToChangeShapeType(verticalRouteShapeType3);
			}
			else
			{
				string verticalRouteShapeType4 = pipingCreateContextPanel.GetVerticalRouteShapeType();
				this.verticalRouteShapeType = verticalRouteShapeType4;
				this.VerticalRouteShapeTypeToChangeShapeType(verticalRouteShapeType4);
			}
			this.ResetEntity();
		}

		/// <summary>
		/// Same pattern as the reverse handler: the flag comes from whichever panel raised the
		/// event, and any other sender skips the rebuild.
		/// </summary>
		private void Context_SameHeightButtonClicked(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.sameHeight = pipingCreateContextPanel.SameHeight;
			}
			else
			{
				PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
				if (pipingCreateContextPanel2 == null)
				{
					return;
				}
				this.sameHeight = pipingCreateContextPanel2.SameHeight;
			}
			this.ResetEntity();
		}

		/// <summary>
		/// panel.T16CheckBoxChecked is updated only for panel 2, but ResetEntity runs for every
		/// sender.
		/// </summary>
		private void Context_T16CheckedChanged(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel2 pipingCreateContextPanel = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel != null)
			{
				this.panel.T16CheckBoxChecked = pipingCreateContextPanel.IsT16;
			}
			this.ResetEntity();
		}

		/// <summary>
		/// Only forwards the cover type; no preview rebuild follows.
		/// </summary>
		private void Context_RackCoverTypeChanged(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel2 pipingCreateContextPanel = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel != null)
			{
				this.panel.RackCoverType = pipingCreateContextPanel.RackCoverType;
			}
		}

		/// <summary>
		/// Only forwards the flag to conditionPanel; the preview is not rebuilt.
		/// </summary>
		private void Context_NoConnectCheckedChanged(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.conditionPanel.NoConnect = pipingCreateContextPanel.NoConnect;
			}
			else
			{
				PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
				if (pipingCreateContextPanel2 != null)
				{
					this.conditionPanel.NoConnect = pipingCreateContextPanel2.NoConnect;
				}
			}
		}

		/// <summary>
		/// The preview is rebuilt first. The size is then read again unless a connect size is
		/// selected without a purpose size. Panel 1 is refreshed with false as the second argument,
		/// and panel 2 with the one-argument overload.
		/// </summary>
		private void Context_SizeTextChanged(object sender, System.EventArgs e)
		{
			this.ResetEntity();
			if (!this.panel.IsSelectedConnectSize() || this.panel.IsSelectedPurposeSize())
			{
				this.GetSize();
			}
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.SetContextPanel(pipingCreateContextPanel, false);
				return;
			}
			PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel2 != null)
			{
				this.SetContextPanel(pipingCreateContextPanel2);
			}
		}

		/// <summary>
		/// Clearing changeShapeType before ResetEntity lets ResetEntity's loop take its second
		/// pass.
		/// </summary>
		private void Context_BusDuctWhSelectButtonClicked(object sender, System.EventArgs e)
		{
			this.changeShapeType = "";
			this.ResetEntity();
		}

		/// <summary>
		/// A change shape type starting with "B" is cleared and rebuilt once before the general
		/// rebuild below, so ResetEntity can run twice here.
		/// </summary>
		private void Context_PartsSubSetSelectedChanged(object sender, System.EventArgs e)
		{
			if (!string.IsNullOrEmpty(this.changeShapeType) && this.changeShapeType.StartsWith("B"))
			{
				this.changeShapeType = "";
				this.ResetEntity();
			}
			this.ResetEntity();
			if (!this.panel.IsSelectedConnectSize() || this.panel.IsSelectedPurposeSize())
			{
				this.GetSize();
			}
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.SetContextPanel(pipingCreateContextPanel, false);
				return;
			}
			PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel2 != null)
			{
				this.SetContextPanel(pipingCreateContextPanel2);
			}
		}

		/// <summary>
		/// The flat button path is split on '|'. Element 0 is the folder path and element 1 is
		/// skipped; from index 2 the elements form key/value pairs. For example, "F|x|k1|v1|k2"
		/// gives path "F" and k1=v1, while the unpaired k2 is dropped because i must stay below the
		/// length. Without a '|', the settings stay null, the shape type stays empty and the whole
		/// string is saved as the path.
		/// </summary>
		private void Context_ButtonClicked(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				string text = "";
				string flatButtonPath = pipingCreateContextPanel.GetFlatButtonPath();
				SettingsProvider settingsProvider = null;
				string[] array = null;
				if (!string.IsNullOrEmpty(flatButtonPath))
				{
					array = flatButtonPath.Split(new char[]
					{
						'|'
					});
				}
				if (array != null && array.Length > 1)
				{
					flatButtonPath = array[0];
					settingsProvider = new SettingsProvider();
					for (int i = 3; i < array.Length; i += 2)
					{
						settingsProvider[array[i - 1]] = array[i];
					}
					PartsFolder partsFolder = this.CachePartsSheets.GetPartsFolder(flatButtonPath);
					if (partsFolder != null)
					{
						// Reads the folder property named by this key as the shape type. If the
						// folder is not found, the shape type stays empty.
						text = partsFolder.GetPropertyValue("形状タイプ");
					}
				}
				this.reverse = pipingCreateContextPanel.Reverse;
				// Saves under the current change subset, shape type and path, using the button's
				// shape type, path and settings.
				this.SaveTypePath(this.changeSubsetID, this.changeShapeType, this.changeShapePath, text, flatButtonPath, settingsProvider);
			}
			// A panel 2 sender skips the save and only rebuilds the preview.
			this.ResetEntity();
		}

		private void Context_BendTextChanged(object sender, System.EventArgs e)
		{
			this.ResetEntity();
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				this.SetContextPanel(pipingCreateContextPanel, false);
				return;
			}
			PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
			if (pipingCreateContextPanel2 != null)
			{
				this.SetContextPanel(pipingCreateContextPanel2);
			}
		}

		private void Context_SettingChanged(object sender, System.EventArgs e)
		{
			this.ResetEntity();
		}

		/// <summary>
		/// Both destination handlers apply the destination. A change only rebuilds the preview,
		/// while a selection calls OnEnter instead.
		/// </summary>
		private void Context_DestinationChanged(object sender, System.EventArgs e)
		{
			this.ChangeDestinationFromContext(sender);
			this.ResetEntity();
		}

		private void Context_DestinationSelected(object sender, System.EventArgs e)
		{
			this.ChangeDestinationFromContext(sender);
			this.OnEnter();
		}

		/// <summary>
		/// The same-height option is shown only while keepLastConnectID is nonzero. The stored
		/// vertical route shape type is pushed to the flat button and then read back, so the field
		/// ends up matching what the panel holds. With neither flag set, only the visibility
		/// changes, and no rebuild follows.
		/// </summary>
		private void Context_BaseFloorChanged(object sender, System.EventArgs e)
		{
			PipingCreateContextPanel1 pipingCreateContextPanel = sender as PipingCreateContextPanel1;
			if (pipingCreateContextPanel != null)
			{
				byte visibleSameHeight = (this.keepLastConnectID != 0u) ? (byte)1 : (byte)0;
				pipingCreateContextPanel.VisibleSameHeight = (visibleSameHeight != 0);
				if (this.lastverticalRouteSetButton)
				{
					pipingCreateContextPanel.SetFlatButton(this.lastverticalRouteShapeType);
					this.lastverticalRouteShapeType = pipingCreateContextPanel.GetVerticalRouteShapeType();
				}
				else if (this.verticalRouteSetButton)
				{
					pipingCreateContextPanel.SetFlatButton(this.verticalRouteShapeType);
					this.verticalRouteShapeType = pipingCreateContextPanel.GetVerticalRouteShapeType();
				}
			}
			else
			{
				PipingCreateContextPanel2 pipingCreateContextPanel2 = sender as PipingCreateContextPanel2;
				if (pipingCreateContextPanel2 != null)
				{
					byte visibleSameHeight2 = (this.keepLastConnectID != 0u) ? (byte)1 : (byte)0;
					pipingCreateContextPanel2.VisibleSameHeight = (visibleSameHeight2 != 0);
					if (this.lastverticalRouteSetButton)
					{
						pipingCreateContextPanel2.SetFlatButton(this.lastverticalRouteShapeType);
						this.lastverticalRouteShapeType = pipingCreateContextPanel2.GetVerticalRouteShapeType();
					}
					else if (this.verticalRouteSetButton)
					{
						pipingCreateContextPanel2.SetFlatButton(this.verticalRouteShapeType);
						this.verticalRouteShapeType = pipingCreateContextPanel2.GetVerticalRouteShapeType();
					}
				}
			}
		}

		/// <summary>
		/// The interval buttons forward to settingPanel's flat button handlers with null sender and
		/// arguments.
		/// </summary>
		private void Context_IntervalButtonUpper(object sender, System.EventArgs e)
		{
			this.settingPanel.FlatButtonUp_ButtonClick(null, null);
		}

		private void Context_IntervalButtonDown(object sender, System.EventArgs e)
		{
			this.settingPanel.FlatButtonDn_ButtonClick(null, null);
		}

		/// <summary>
		/// Returns true only for a FacilityEntity matching materialMode: 0 IsPipe, 1 IsDuct, 2
		/// IsElRack, 3 IsElDuct, 4 IsElLaceway, 5 IsElBusduct, 6 IsElPipe, 7 IsElectric, 8
		/// IsElCablePipe. Any other mode accepts every FacilityEntity, and a non-facility entity is
		/// rejected.
		/// </summary>
		private bool IsSpuitingEntity(DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				if (this.materialMode == 0 && !facilityEntity.IsPipe())
				{
					return false;
				}
				if (this.materialMode == 1 && !facilityEntity.IsDuct())
				{
					return false;
				}
				if (this.materialMode == 2 && !facilityEntity.IsElRack())
				{
					return false;
				}
				if (this.materialMode == 3 && !facilityEntity.IsElDuct())
				{
					return false;
				}
				if (this.materialMode == 4 && !facilityEntity.IsElLaceway())
				{
					return false;
				}
				if (this.materialMode == 5 && !facilityEntity.IsElBusduct())
				{
					return false;
				}
				if (this.materialMode == 6 && !facilityEntity.IsElPipe())
				{
					return false;
				}
				if (this.materialMode == 8 && !facilityEntity.IsElCablePipe())
				{
					return false;
				}
				if (this.materialMode == 7 && !facilityEntity.IsElectric())
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// For a SingleLine, the first entity among its IDs in the current viewport that is a route
		/// replaces the picked entity. If there is no route, the picked entity is kept.
		/// </summary>
		private void SpuitedEntityToPanel(DbEntity entity, bool selectDialog)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null)
			{
				SingleLine singleLine = facilityEntity as SingleLine;
				if (singleLine != null)
				{
					List<uint> singleLineIDs = singleLine.GetSingleLineIDs(base.CurrentViewportID);
					if (singleLineIDs != null)
					{
						using (List<uint>.Enumerator enumerator = singleLineIDs.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								uint current = enumerator.Current;
								DbEntity dbEntity = base.FindEntity(current);
								if (dbEntity != null)
								{
									FacilityEntity facilityEntity2 = dbEntity as FacilityEntity;
									if (facilityEntity2 != null && facilityEntity2.IsRoute())
									{
										facilityEntity = facilityEntity2;
										break;
									}
								}
							}
						}
					}
				}
			}
			List<ReferenceParameter> list = this.CreateReferenceParameter(facilityEntity);
			// A null parameter list skips both the dialog and the panel update.
			if (list != null)
			{
				string defaultParameterKeyName = "Piping.Create.";
				// With selectDialog set, the user picks parameters in a dialog, and any result
				// other than OK leaves the panels unchanged. Without it, every parameter except
				// Route.TopHeight is checked.
				if (selectDialog)
				{
					if (ModalDialog.Show(new ReferenceEntityParameterDialog(defaultParameterKeyName, base.Colors, base.Widths, base.Patterns, list)) != System.Windows.Forms.DialogResult.OK)
					{
						return;
					}
				}
				else
				{
					using (List<ReferenceParameter>.Enumerator enumerator2 = list.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							ReferenceParameter current2 = enumerator2.Current;
							string topHeightKey = "Route.TopHeight";
							if (!(current2.Key == topHeightKey))
							{
								current2.Check = true;
							}
						}
					}
				}
				// SetBusductSize runs after the parameters are applied, so it sees the copied
				// values.
				this.SetReferenceParameter(list, facilityEntity);
				this.panel.SetBusductSize();
			}
		}

		/// <summary>
		/// Cancels pending updates and disables select-by-enter, then rebuilds the preview entity
		/// with tempMode set, refreshes the view and updates the rubber text.
		/// </summary>
		private void ResetEntity()
		{
			base.CancelUpdateEntities();
			this.selectPoint.SelectByEnter = false;
			this.tempMode = true;
			int i = 0;
			do
			{
				// Each SetEntity attempt is bracketed by BackupCancelInfo and RestoreCancelInfo.
				this.BackupCancelInfo();
				bool hadNoChangeType = string.IsNullOrEmpty(this.changeShapeType);
				if (!this.SetEntity(null))
				{
					base.CancelUpdateEntities();
					this.selectPoint.SelectByEnter = false;
					// If SetEntity failed but set a change shape type that was empty before the
					// attempt, the cancel info is restored and one more attempt is made with that
					// type.
					if (hadNoChangeType && !string.IsNullOrEmpty(this.changeShapeType))
					{
						this.RestoreCancelInfo();
						this.BackupCancelInfo();
						if (!this.SetEntity(null))
						{
							base.CancelUpdateEntities();
							this.selectPoint.SelectByEnter = false;
						}
					}
				}
				i++;
				this.RestoreCancelInfo();
			}
			while (string.IsNullOrEmpty(this.changeShapeType) && i == 1);
			// tempMode stays true only while the rebuild runs.
			this.tempMode = false;
			base.Invalidate();
			if (this.textRubberItem != null)
			{
				// The rubber text comes from the message stock entry found by this prefix.
				this.textRubberItem.Text = Message.Stock.FindStartsWith("高さが変わりました");
			}
		}
	}
}
