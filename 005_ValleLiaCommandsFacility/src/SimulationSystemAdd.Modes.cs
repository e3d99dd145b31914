using static ValleLia.Application;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Facility
{
	public partial class SimulationSystemAdd
	{
		/// <summary>
		/// 単体選択: the picked span becomes one system of the document of the command's
		/// classification (pipe resistance for the lifting height document, static pressure for
		/// the duct ones); in auto mode the span runs on to the end of the route.
		/// </summary>
		private bool SelectEntity_SingleMode(bool isAutoMode)
		{
			if (this[this.classification] is SimulationDocumentLiftingHeight)
			{
				return this.SingleSelectEntity_PipeResistance(isAutoMode);
			}
			return this.SingleSelectEntity_Duct(isAutoMode);
		}

		/// <summary>
		/// 複数選択: every path from the picked fixture is offered (the highest pressure, the longest
		/// and the largest flow) and the checked ones are added, for the document of the command's
		/// classification.
		/// </summary>
		private bool SelectEntity_MultipleMode()
		{
			if (this[this.classification] is SimulationDocumentLiftingHeight)
			{
				return this.MultipleSelectEntity_PipeResistance();
			}
			return this.MultipleSelectEntity_DuctStaticPressure();
		}

		/// <summary>
		/// ダクト静圧設計明細用の要素を複数選択したときの処理です: the duct counterpart of
		/// MultipleSelectEntity_PipeResistance (paths from the picked fixture, the three candidates
		/// in the selection dialog, the fan code to the selected group).
		/// </summary>
		private bool MultipleSelectEntity_DuctStaticPressure()
		{
			var simulationDocumentForAdd = this[this.classification] as SimulationDocumentDuct;
			var groupToSet = simulationDocumentForAdd == null ? null : simulationDocumentForAdd.SelectedSystemGroup;
			FacilityEntity fixtureEntity = groupToSet == null ? null : this.GetSelectBaseEntity();
			if (fixtureEntity == null)
			{
				return false;
			}

			var createSystemEnts = new List<List<AddSystemEntity>>();
			// The candidates are built in a working document of the target's kind.
			SimulationDocumentDuct simulationDocumentDuct = simulationDocumentForAdd is SimulationDocumentSmokeExhaust
				? (SimulationDocumentDuct)new SimulationDocumentSmokeExhaust() : new SimulationDocumentStaticPressure();
			if (!this.ReMultipleSelectEntity_DuctStaticPressure(fixtureEntity, new List<AddSystemEntity>(), createSystemEnts, new HashSet<ContainerNode>())
				|| createSystemEnts.Count == 0 || !this.CreateSystem_StaticPressure(simulationDocumentDuct, createSystemEnts))
			{
				MessageBox.ShowInformation("追加できる系統は見つかりませんでした。", this.Name);
				return false;
			}

			SimulationSystem maxPressureSystem = null;
			SimulationSystem maxLengthSystem = null;
			SimulationSystem maxFlowVolumeSystem = null;
			bool maxFlowIsReverse = false;
			foreach (var system in simulationDocumentDuct.GetSortedSystems())
			{
				if (maxPressureSystem == null || maxPressureSystem.TotalPressure < system.TotalPressure)
				{
					maxPressureSystem = system;
				}
				if (maxLengthSystem == null || maxLengthSystem.TotalLength < system.TotalLength)
				{
					maxLengthSystem = system;
				}
				bool isReverse = false;
				this.Document.TryGetPurposeIsFlowReverse(system.GetEndSideEntityKey(), ref isReverse);
				if (maxFlowVolumeSystem == null || maxFlowVolumeSystem.get_FixtureFlowVolume(maxFlowIsReverse) < system.get_FixtureFlowVolume(isReverse))
				{
					maxFlowVolumeSystem = system;
					maxFlowIsReverse = isReverse;
				}
			}
			if (maxPressureSystem == null)
			{
				return false;
			}

			var systemIDs = new UInt32Collection();
			foreach (var system in new[] { maxPressureSystem, maxLengthSystem, maxFlowVolumeSystem })
			{
				if (!systemIDs.Contains(system.ID))
				{
					systemIDs.Add(system.ID);
				}
			}
			var dialog = new SimulationSystemMultiSelectDialog(this.Document, simulationDocumentDuct, systemIDs, this.classification);
			if (ModalDialog.Show(dialog, "Cmd.Facility.SimulationSystemMultiSelectDialog") != DialogResult.OK)
			{
				return false;
			}

			foreach (var system in dialog.GetCheckedSystems())
			{
				var newSystem = simulationDocumentForAdd.AddSystem(system.Name, groupToSet.ID);
				var checkedDuct = system as SimulationSystemDuct;
				var newDuct = newSystem as SimulationSystemDuct;
				if (checkedDuct != null && newDuct != null)
				{
					var newName = newDuct.Name;
					newDuct.SetStaticPressureSet(checkedDuct.GetStaticPressureSet());
					newDuct.SetName(newName);
				}
			}

			var groupDuct = groupToSet as SimulationSystemGroupDuct;
			if (groupDuct != null)
			{
				if (groupToSet.IsDefaultGroup)
				{
					simulationDocumentForAdd.SetFanCodeOfDefaultGroup(dialog.FanCode);
				}
				else
				{
					groupDuct.SetFanCode(dialog.FanCode);
				}
			}

			this.Document.SetDirtyOfCalculations();
			this.Calc_UpdateStaticPressure();
			this.SimulationPanel.SimulationUpdateList();
			return true;
		}
	}
}
