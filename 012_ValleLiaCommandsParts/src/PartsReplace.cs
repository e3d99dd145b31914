/*
 * Implements a command that replaces selected equipment and fixtures with a part chosen in a
 * search dialog. Selection is limited to machine entities, and the command is stored at initialize
 * time. When the user enters, a search dialog loops until a replacement is confirmed in a second
 * check dialog or the search is cancelled. On success, pending updates are flushed and the
 * drawing's parts search panel is pointed at the new entity IDs. The dialog's sharing and language
 * choices are saved back to the application in either case.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public partial class PartsReplace : Command
	{
		private SelectEntity selectEntity;

		public PartsReplace()
		{
		}

		/// <summary>
		/// Disabled when the external count is exactly one or when any selected item is not a
		/// machine; an empty selection leaves it enabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			if (selectEntity.ExternalCount == 1)
			{
				status.Enabled = false;
			}
			else
			{
				foreach (SelectedEntity selectedEntity in selectEntity.Items)
				{
					if (!IsMachine(selectedEntity.Entity))
					{
						status.Enabled = false;
						return;
					}
				}
				
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Starts on objects only when something is already preselected.
			ObjectStart = (selectEntity.Count >= 1);
			this.selectEntity = selectEntity;
			return true;
		}

		public override void OnStart()
		{
			SelectItem = selectEntity;
			OperationMessage = "置換する機器・器具を選択します。";
		}

		public override void OnEnd()
		{
			// Clears the shared selection so it does not carry into the next command.
			selectEntity.Clear();
		}

		public override void OnEnter()
		{
			DbEntities items = selectEntity.GetEntities();
			var dialog = new PartsSearchDialog(this, "EditParts");
			dialog.Text = "機器器具の置換";
			dialog.UseSharing = ValleLia.Application.SharingSettings.SharingModeParts;
			dialog.Language = ValleLia.Application.SpotPartsTreeLanguage;
			dialog.SetEntities(items);
			DbEntities entities = null;
			// Reopens the search dialog after a cancelled check dialog, so the user can pick
			// another part; leaving the search dialog with anything but OK exits the loop.
			while (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				PartsItem partsItem = dialog.SelectedPartsItem;
				var planes = dialog.GetPropertyData();
				var param = dialog.GetParametricParameters();

				var isSame = dialog.IsSamePartsReplace;

				if (isSame)
				{
					// With the same-parts option, entities found for the current items are
					// appended before replacing.
					var theSameItems = GetSamePartsEntities(items);

					items.Add(theSameItems);
				}

				entities = null;

				if (ReplaceParts(items, partsItem, planes, param, ref entities))
				{
					FlushUpdateEntities();

					if (entities.Count >= 2)
					{
						ValleLia.Application.MessageBox.ShowInformation(string.Format("{0}台の機器器具を置換しました。", items.Count), "機器器具の置換");
					}

					var lst = new List<uint>(items.Count);

					foreach (DbEntity entity in entities)
					{
						lst.Add(entity.ID);
					}

					var spl = "[Replace Parts]";
					((ValleLia.Drawing.Document)Document).PartsSearchPanel.SearchKey = spl;

					// For new IDs 5 and 9, the joined command is
					// "Cmd.Drawing.PartsSearch.EntityView|0|5|0|9".
					var seq = "Cmd.Drawing.PartsSearch.EntityView|0|";
					var stb = "|0|";
					((ValleLia.Drawing.Document)Document).OnCommand(seq + string.Join(stb, lst));

					break;
				}
				else
				{
					// Discards the pending entity updates from this attempt before the dialog is
					// shown again.
					CancelUpdateEntities();
				}
			}

			// Runs after success and after cancel, so the dialog's settings persist either way.
			ValleLia.Application.SharingSettings.SharingModeParts = dialog.UseSharing;
			ValleLia.Application.SpotPartsTreeLanguage = dialog.Language;
			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is available once at least one entity is selected.
			status.Enabled = (selectEntity.Count >= 1);
		}

		public override void OnBack()
		{
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			return IsMachine(entity);
		}

		public override void OnSelectChangedEntity()
		{
		}

		/// <summary>
		/// Returns false without touching newEntities when the check dialog is cancelled; otherwise
		/// the dialog fills both argument objects and ChangeParts produces the replacements.
		/// </summary>
		private bool ReplaceParts(DbEntities entities, PartsItem partsItem, PartsDatas properties, SettingsProvider parameters,
			ref DbEntities newEntities)
		{
			var arg = new GeneratePartsArg(partsItem);
			arg.ParametricParameters = parameters;
			arg.PartsProperties = properties;
			
			var changeArg = new ChangePartsArg();
			changeArg.IsClearDesignSymbol = true;
			
			var dialog = new SpotPartsEditCheckDialog("Cmd.Parts.ReplaceParts");
			{
				// The check dialog is initialized with no extra transform.
				var initMatrix = Matrix.Identity;
				dialog.InitializeChangePartsInformation(arg, this, entities, initMatrix);
			}
			
			if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
				return false;
			
			dialog.SetArgByDialog(ref changeArg, ref arg);
			
			newEntities = ChangeParts(false, entities, changeArg, arg);
			
			return true;
		}


		/// <summary>
		/// The branch depends only on the base entity's IFC parts ID, so the other entity may be
		/// IFC-based or not.
		/// </summary>
		private bool IsSameParts(FacilityEntity baseEntity, FacilityEntity entity)
		{
			const string kindOfParts = "PartsIDParametric";
			if (baseEntity.IFCPartsID == null)
			{
				// Each entity is queried for the parametric parts property with its own full parts
				// ID as the second argument.
				if (baseEntity.GetPropertyValue(kindOfParts, baseEntity.PartsID.FullID) !=
				    entity.GetPropertyValue(kindOfParts, entity.PartsID.FullID))
				{
					return false;
				}
			}
			else
			{
				if (baseEntity.EntityType != entity.EntityType)
				{
					return false;
				}

				const string nameProp = "名称";
				if (baseEntity.GetPropertyValue(nameProp) != entity.GetPropertyValue(nameProp))
				{
					return false;
				}

				var ifcParent = baseEntity.GetIfcInformation();
				var ifcTarg = entity.GetIfcInformation();
				// Exactly one entity carrying IFC information means they differ; when both lack
				// it, the later checks are skipped.
				if ((ifcParent == null) ^ (ifcTarg == null))
				{
					return false;
				}

				if (ifcParent != null)
				{
					if (ifcParent.EntityClassIDOfLatestVersion != ifcTarg.EntityClassIDOfLatestVersion)
						return false;
					if (ifcParent.TypeClassIDOfLatestVersion != ifcTarg.TypeClassIDOfLatestVersion)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts only facility entities that report themselves as machines, excluding machine
		/// foundations.
		/// </summary>
		private static bool IsMachine(DbEntity entity)
		{
			var facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null)
			{
				return false;
			}

			const string MachineFoundation = "Facility.MachineFoundation";
			if (facilityEntity.EntityType == MachineFoundation)
			{
				return false;
			}

			return facilityEntity.IsMachine();
		}
	}
}
