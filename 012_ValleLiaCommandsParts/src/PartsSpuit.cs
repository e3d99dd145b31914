/*
 * Replaces the part of selected equipment with the part of another entity picked with a dropper
 * cursor. The command works in two stages that share the SelectItem property: first the targets
 * are gathered in selectEntity, then OnEnter switches to the single-select spuitSelectEntity.
 * While the targets change, their class names are collected, and OnSelectingEntity uses that set
 * to limit which entities can be picked as the source. Once a source is picked, ReplaceParts
 * builds the part arguments from it through GetParameters and GetProperties, and the updates are
 * flushed or cancelled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public partial class PartsSpuit : Command
	{
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether the command began with entities already selected; OnBack
			// uses it to decide between ending the command and returning to the target stage.
			this.ObjectStart = selectEntity.Count >= 1;
			this.selectEntity = selectEntity;
			this.selectEntityClasses = new HashSet<string>();
			SelectEntity spuitSelectEntity = new SelectEntity();
			this.spuitSelectEntity = spuitSelectEntity;
			// The dropper selection is single-select, so OnSelectChangedEntity can act as soon as
			// its Count reaches one.
			spuitSelectEntity.SetSingleSelect();
			this.spuitSelectEntity.CursorName = "Dropper";
			return true;
		}

		public override void OnStart()
		{
			// The command starts in the target stage, using the selection it was given.
			this.SelectItem = this.selectEntity;
			this.OperationMessage = "置換する機器・器具を選択します。";
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
			SelectEntity selectEntity = this.selectEntity;
			// Enter only moves forward from the target stage; in the dropper stage it does
			// nothing.
			if (this.SelectItem == selectEntity)
			{
				this.SelectItem = this.spuitSelectEntity;
				this.OperationMessage = "置換先の部材を選択します。";
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			SelectEntity selectEntity = this.selectEntity;
			// Enter is offered only while targets are being chosen and at least one is selected,
			// so the dropper stage never starts with an empty target list.
			if (this.SelectItem == selectEntity && selectEntity.Count >= 1)
			{
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			SelectEntity spuitSelectEntity = this.spuitSelectEntity;
			if (this.SelectItem == spuitSelectEntity)
			{
				// When the command began with a preselection, there is no earlier stage to return
				// to, so Back ends the command.
				if (this.ObjectStart)
				{
					base.CommandEnd();
					return;
				}
				this.SelectItem = this.selectEntity;
				this.OperationMessage = "置換する機器・器具を選択します。";
				return;
			}
			else if (this.selectEntity.Count == 0)
			{
				// In the target stage, Back ends the command only when nothing is selected;
				// otherwise this method leaves everything as it is.
				base.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			SelectEntity spuitSelectEntity = this.spuitSelectEntity;
			// In the target stage, any equipment that passes IsTargetEntity can be selected.
			if (this.SelectItem != spuitSelectEntity)
			{
				bool isTarget = PartsSpuit.IsTargetEntity(entity);
				GC.KeepAlive(this);
				bool targetAccepted = isTarget;
				bool result = targetAccepted;
				return result;
			}
			if (!PartsSpuit.IsTargetEntity(entity))
			{
				GC.KeepAlive(this);
				return false;
			}
			string className = entity.ClassName;
			// A UserPart can always serve as the source, whatever classes the targets have.
			if (className == "UserPart")
			{
				GC.KeepAlive(this);
				return true;
			}
			// With one target class, the source must share that class, unless the targets are all
			// UserPart, which accepts any eligible class. For example, targets {Machine} accept a
			// Machine but not a Support.
			if (this.selectEntityClasses.Count == 1)
			{
				bool classMatches = this.selectEntityClasses.Contains(className) || this.selectEntityClasses.Contains("UserPart");
				GC.KeepAlive(this);
				bool classAccepted = classMatches;
				bool result2 = classAccepted;
				return result2;
			}
			// With two target classes, the source is accepted only when one of them is UserPart
			// and the other is the source's class. For example, {Machine, UserPart} accepts a
			// Machine, but {Machine, Support} accepts only a UserPart.
			if (this.selectEntityClasses.Count == 2)
			{
				int sameClassValue;
				if (this.selectEntityClasses.Contains(className) && this.selectEntityClasses.Contains("UserPart"))
				{
					sameClassValue = 1;
				}
				else
				{
					sameClassValue = 0;
				}
				GC.KeepAlive(this);
				bool sameClass = sameClassValue != 0;
				bool result3 = sameClass;
				return result3;
			}
			// An empty set, or three or more target classes, lets only a UserPart through, because
			// of the check above.
			GC.KeepAlive(this);
			return false;
		}

		public override void OnSelectChangedEntity()
		{
			SelectEntity spuitSelectEntity = this.spuitSelectEntity;
			if (this.SelectItem == spuitSelectEntity)
			{
				if (spuitSelectEntity.Count == 1)
				{
					SelectedEntity selectedEntity = spuitSelectEntity[0];
					DbEntity entity = selectedEntity.Entity;
					bool obj = false;
					// The out value is true only when the picked entity had no part, which keeps
					// the command open for another pick.
					bool replaced = this.ReplaceParts(this.selectEntity.GetEntities(), entity as FacilityEntity, out obj);
					if (replaced)
					{
						base.FlushUpdateEntities();
					}
					else
					{
						base.CancelUpdateEntities();
					}
					// Clearing the dropper selection lets the next pick raise Count to one again.
					this.spuitSelectEntity.Clear();
					if (!obj)
					{
						base.CommandEnd();
					}
				}
			}
			else
			{
				// The class set is rebuilt from scratch on every change, so it always reflects the
				// current targets.
				this.selectEntityClasses.Clear();
				foreach (SelectedEntity selectedEntity2 in this.selectEntity.Items)
				{
					this.selectEntityClasses.Add(selectedEntity2.Entity.ClassName);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gives the target entities the picked entity's part: its parts item (and design symbol
		/// item), its parameters when parametric and the properties GetProperties carries over.
		/// True when any entity was changed. The command stays open (continueCommand) only when
		/// the picked entity has no part to hand on, so another one can be picked.
		/// </summary>
		private bool ReplaceParts(DbEntities targets, FacilityEntity source, out bool continueCommand)
		{
			// A source that is null, or that has no part, leaves the targets untouched and keeps
			// the command open.
			PartsItem partsItem = (source != null) ? source.GetPartsItem() : null;
			continueCommand = (partsItem == null);
			if (partsItem == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			GeneratePartsArg generatePartsArg = new GeneratePartsArg(partsItem);
			generatePartsArg.DesignSymbolPartsItem = source.GetDesignSymbolPartsItem();
			generatePartsArg.ParametricParameters = this.GetParameters(source, partsItem);
			generatePartsArg.PartsProperties = this.GetProperties(source, partsItem);
			DbEntities changed = base.ChangeParts(false, targets, new ChangePartsArg(), generatePartsArg);
			GC.KeepAlive(this);
			// Success means ChangeParts returned at least one changed entity; an empty result
			// makes the caller cancel the updates.
			return changed.Count > 0;
		}

		private PartsDatas GetProperties(FacilityEntity entity, PartsItem partsItem)
		{
			PartsDatas partsDatas = new PartsDatas();
			this.CopyTo(entity, "PartsStemCode", partsDatas);
			// Of the source's property keys, only Link-typed ones are copied here; PartsCode and
			// PartsSubCode are always skipped.
			foreach (string text in entity.GetPropertyKeys(true))
			{
				string key = text;
				if (!(key == "PartsCode") && !(key == "PartsSubCode"))
				{
					if (entity.GetPropertyType(text, true) != PartsDataTypes.Link)
					{
						continue;
					}
					this.CopyTo(entity, text, partsDatas);
					continue;
				}
			}
			this.CopyTo(entity, "AggregateGroupKey", partsDatas);
			this.CopyTo(entity, "AggregateGroup1", partsDatas);
			this.CopyTo(entity, "AggregateGroup2", partsDatas);
			this.CopyTo(entity, "AggregateGroup3", partsDatas);
			this.CopyTo(entity, "電気_配線余長", partsDatas);
			this.CopyTo(entity, "UseElLoadCapacityW", partsDatas);
			this.CopyTo(entity, "電気_負荷容量[kW]", partsDatas);
			this.CopyTo(entity, "UseElLoadCapacityKVA", partsDatas);
			this.CopyTo(entity, "電気_負荷容量[VA]", partsDatas);
			this.CopyTo(entity, "電気_相", partsDatas);
			this.CopyTo(entity, "電気_電圧[V]", partsDatas);
			this.CopyTo(entity, "電気_運転時の定格電流[A]", partsDatas);
			this.CopyTo(entity, "電気_運転時の最大電流[A]", partsDatas);
			this.CopyTo(entity, "電気_始動方式_工事区分", partsDatas);
			this.CopyTo(entity, "電気_始動方式", partsDatas);
			this.CopyTo(entity, "電気_移動方法", partsDatas);
			this.CopyTo(entity, "電気_自動オフセット", partsDatas);
			string luminaireGroup = "Luminaire";
			// The lighting properties are copied only when the source's AggregateGroupKey is
			// Luminaire.
			if (entity.AggregateGroupKey == luminaireGroup)
			{
				this.CopyTo(entity, "Lp_Key", partsDatas);
				this.CopyTo(entity, "Lp_H_Name", partsDatas);
				this.CopyTo(entity, "Lp_Name1", partsDatas);
				this.CopyTo(entity, "Lp_Flux1", partsDatas);
				this.CopyTo(entity, "Lp_N1", partsDatas);
				this.CopyTo(entity, "Lp_Maint", partsDatas);
				this.CopyTo(entity, "Lp_Lamp_Color", partsDatas);
				this.CopyTo(entity, "Lp_Wat", partsDatas);
				this.CopyTo(entity, "Lp_Sunpo_D", partsDatas);
				this.CopyTo(entity, "Lp_Sunpo_W", partsDatas);
				this.CopyTo(entity, "Lp_Sunpo_H", partsDatas);
				this.CopyTo(entity, "Lp_Maker", partsDatas);
				this.CopyTo(entity, "Lp_ProtectData", partsDatas);
				this.CopyTo(entity, "Lp_UtilFactor", partsDatas);
				this.CopyTo(entity, "AttachmentAngle", partsDatas);
				this.CopyTo(entity, "Lp_EmergencyLighting.Illuminance", partsDatas);
				this.CopyTo(entity, "Lp_EmergencyLighting.Count", partsDatas);
				// The stored count decides how many indexed entries are copied. For example, a
				// count of 2 copies Lp_EmergencyLighting0 and Lp_EmergencyLighting1, while a count
				// of zero or less copies none.
				int lightingCount = StringConvert.ToInt32(entity.GetPropertyValue("Lp_EmergencyLighting.Count"));
				for (int i = 0; i < lightingCount; i++)
				{
					this.CopyTo(entity, "Lp_EmergencyLighting" + i, partsDatas);
				}
			}
			if (partsItem.IsParametric)
			{
				this.CopyTo(entity, "PartsIDParametric", partsDatas);
			}
			return partsDatas;
		}

		private SettingsProvider GetParameters(FacilityEntity entity, PartsItem partsItem)
		{
			// Only parametric parts carry the source's spot parameters; other parts get an empty
			// provider.
			if (partsItem.IsParametric)
			{
				SettingsProvider spotPartsParameters = entity.GetSpotPartsParameters();
				GC.KeepAlive(this);
				return spotPartsParameters;
			}
			GC.KeepAlive(this);
			return new SettingsProvider();
		}

		private void CopyTo(FacilityEntity entity, string key, PartsDatas properties)
		{
			PartsData partsData = null;
			// Keys that the entity cannot supply are skipped, so the result holds only properties
			// the source actually has.
			if (entity.TryGetPropertyPartsData(key, ref partsData))
			{
				properties.SetData(partsData);
			}
			GC.KeepAlive(this);
		}

		private static bool IsTargetEntity(DbEntity entity)
		{
			// An entity is eligible only when it is equipment of class UserPart, Machine, Support
			// or UBolt.
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity == null)
			{
				return false;
			}
			if (!facilityEntity.IsEquipment())
			{
				return false;
			}
			string className = entity.ClassName;
			if (className == "UserPart")
			{
				return true;
			}
			if (className == "Machine")
			{
				return true;
			}
			if (className == "Support")
			{
				return true;
			}
			bool isUBolt = className == "UBolt";
			return isUBolt;
		}

		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = false;
			// The command is enabled only when there are no external selections and every selected
			// entity is eligible. An empty selection passes, because the loop does not run.
			if (selectEntity.ExternalCount < 1)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (!PartsSpuit.IsTargetEntity(selectEntity[i].Entity))
					{
						return;
					}
				}
				status.Enabled = true;
			}
		}

		/// <summary>
		/// The targets whose part is replaced; the selection comes from the caller and is kept as
		/// the first-stage SelectItem.
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// The single-select dropper selection that holds the source entity in the second stage.
		/// </summary>
		private SelectEntity spuitSelectEntity;

		/// <summary>
		/// The class names of the current targets, used by OnSelectingEntity to filter source
		/// picks.
		/// </summary>
		private HashSet<string> selectEntityClasses;
	}
}
