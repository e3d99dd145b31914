/*
 * Links the selected access doors or maintenance spaces to one machine that the user picks next.
 * OnCommandStatus and OnInitialize check the pre-selection for the mode named in args[1].
 * OnInitialize keeps those sources and builds a single-pick selector, which OnStart installs and
 * OnSelectingEntity filters. OnEnter writes the links and ends the command, OnBack ends it without
 * changes, and OnEnd clears both selections.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	// 点検口、メンテナンススペースと機器のリンク.
	public class LinkWithEquipment : Command
	{
		public enum LinkSourceType { AccessDoor, MaintenanceSpace }

		public const string ArgAccessDoor = "AccessDoor";

		private LinkSourceType linkSourceType = LinkSourceType.AccessDoor;
		private DbEntities linkSourceEntities;
		private SelectEntity linkDestinationEntity;

		public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
		{
			// With no mode in args[1], any non-empty selection enables the command. Access-door
			// mode needs exactly one entity, and maintenance-space mode needs every entity to
			// qualify; an empty selection passes that loop.
			status.Enabled = selectEntity.Count >= 1;

			if (args.Length > 1 && args[1] == ArgAccessDoor)
			{
				status.Enabled = selectEntity.Count == 1;
			}
			else if (args.Length > 1 && args[1] == "MaintenanceSpace")
			{
				for (int i = 0; i < selectEntity.Count; ++i)
				{
					DbEntity entity = selectEntity[i].Entity;
					// An entity qualifies either as a MaintenanceSpaceBase or through the
					// user-part maintenance-space type name.
					if (typeof(MaintenanceSpaceBase).IsInstanceOfType(entity))
						continue;
					if (selectEntity[i].Entity.EntityType == "Facility.UserPart.MaintenanceSpace")
						continue;

					// 点検口、メンテナンススペース以外が指定されたので開始不可.
					status.Enabled = false;
					return;
				}

				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (args.Length < 2)
				return false;

			// 点検口にリンクする機器を選択.
			linkSourceType = args[1] == ArgAccessDoor ? LinkSourceType.AccessDoor : LinkSourceType.MaintenanceSpace;
			// Any args[1] other than ArgAccessDoor selects maintenance-space mode. Access doors
			// need exactly one source, maintenance spaces at least one.
			if (linkSourceType == LinkSourceType.AccessDoor && selectEntity.Count != 1)
				return false;

			// メンテナンススペースにリンクする機器を選択
			if (linkSourceType == LinkSourceType.MaintenanceSpace && selectEntity.Count < 1)
				return false;

			ObjectStart = true;
			linkSourceEntities = selectEntity.GetEntities();
			linkDestinationEntity = new SelectEntity();
			linkDestinationEntity.SelectMode = SelectEntity.SelectModeFlags.Entity;
			linkDestinationEntity.AppendMode = false;
			linkDestinationEntity.SetSingleSelect();

			// 開始可能.
			return true;
		}

		public override void OnStart()
		{
			OperationMessage = linkSourceType == LinkSourceType.AccessDoor ? "点検口にリンクする機器を選択します。" : "メンテナンススペースにリンクする機器を選択します。";
			SelectItem = linkDestinationEntity;
		}

		public override void OnEnd()
		{
			linkSourceEntities.Clear();
			linkDestinationEntity.Clear();
		}

		public override void OnEnter()
		{
			// 選択した機器.
			if (linkDestinationEntity.Count == 1 && linkDestinationEntity[0].Entity is FacilityEntity machine)
			{
				if (linkSourceType == LinkSourceType.AccessDoor)
				{
					// Every entity already linked to the machine first loses its access-door
					// linkage item; addresses that FindEntity cannot resolve are skipped.
					if (machine.GetLinkedList() is List<uint> list && list.Count > 0)
					{
						foreach (var address in list)
						{
							if (FindEntity(address) is Entity entity)
								entity.DeleteLinkageItem(ArgAccessDoor);
						}
					}

					// 選択された点検口.
					foreach (DbEntity accessdoor in linkSourceEntities)
					{
						if (!(accessdoor is Entity door))
							continue;

						// This is the offset from the machine's base point to the door's, stored
						// as text. For example, a door at (10,5,0) and a machine at (4,5,0) give
						// (6,0,0).
						Point param1 = door.BasePoint - machine.BasePoint;  // 機器からみた位置.

						// 逆方向.
						door.AddLinkageItem(ArgAccessDoor, machine, param1.ToString(), null);
					}
				}
				else if (linkSourceType == LinkSourceType.MaintenanceSpace)
				{
					foreach (DbEntity maintenanceSpace in linkSourceEntities)
					{
						if (maintenanceSpace is MaintenanceSpaceBase building)
							building.AddLinkForMaintenanceSpace(machine);
						else if (maintenanceSpace is UserPart userPart)
						{
							// User parts that fail the maintenance-space test are skipped, as are
							// sources of any other type.
							if (!FacilityEntity.IsMaintenanceSpace(userPart))
								continue;

							userPart.AddLinkForMaintenanceSpace(machine);
						}
					}
				}

				this.FlushUpdateEntities();
			}

			// The command ends even when no machine was picked, so confirming with an empty pick
			// just exits.
			CommandEnd();
		}

		// 開始可否.
		public override void OnEnterStatus(CommandStatus status)
		{
			// 実行可.
			status.Enabled = true;
		}

		public override void OnBack()
		{
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			// 実行可.
			status.Enabled = true;
		}

		// 機器選択されたら呼び出される.
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (entity == null)
				return false;

			// Access doors are refused only in access-door mode. Maintenance spaces and machine
			// foundations are always refused, and measurement ports are always accepted. Any other
			// PartsEntity is accepted only when its 動作タイプ property is Junction or Spot.
			if (linkSourceType == LinkSourceType.AccessDoor)
			{
				// 点検口.
				if (entity.EntityType == "Facility.Machine.Accessdoor")
					return false;
			}

			if (entity.EntityType == "Facility.UserPart.MaintenanceSpace")
				return false;

			if (entity.EntityType == "Facility.UserPart.MachineFoundation")
				return false;

			// 計測口.
			if (entity.EntityType == "Facility.Joint.AirVolumeMeasurementPort")
				return true;

			if (entity is PartsEntity facility)
			{
				var behavior = facility.GetPropertyValue("動作タイプ");
				if (behavior == "Junction" || behavior == "Spot")
					return true;	// 選択可能な機器.
			}

			return false;
		}

		public override void OnSelectChangedEntity()
		{
		}

		/// <summary>
		/// Applies Point.Valvavan to the offset with the machine's Vector, YVector and Normal in
		/// turn, and returns the three values as one Point string.
		/// </summary>
		private string GetMaintenanceSpaceLinkageItemParameter1(Entity maintenanceSpace, FacilityEntity machine)
		{
			Point param = maintenanceSpace.BasePoint - machine.BasePoint;
			double w = Point.Valvavan(param, machine.Vector);
			double v = Point.Valvavan(param, machine.YVector);
			double u = Point.Valvavan(param, machine.Normal);

			var result = new Point(w, v, u).ToString();
			return result;
		}

		private string GetMaintenanceSpaceLinkageItemParameter2(Entity maintenanceSpace, FacilityEntity machine)
		{
			string param = string.Empty;
			Point vector;
			// If the Vector or Normal parameter is missing, the X or Z unit vector is used
			// instead.
			if (maintenanceSpace.GetParameter("Vector", ref param))
				vector = Point.Parse(param);
			else
				vector = Point.XVector;

			param = string.Empty;
			Point normal;
			if (maintenanceSpace.GetParameter("Normal", ref param))
				normal = Point.Parse(param);
			else
				normal = Point.ZVector;

			// Both directions are multiplied by the matrix that ToPlane builds from the machine's
			// Normal and Vector, then joined as "normal|vector".
			var matrix = Matrix.ToPlane(machine.Normal, machine.Vector);
			var p1 = normal * matrix;
			var p2 = vector * matrix;

			string result = p1.ToString() + "|" + p2.ToString();
			return result;
		}
	}
}
