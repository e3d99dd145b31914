using ValleLia.Databases;

namespace ValleLia.Commands
{
	// Steps of the conversion of drawings saved by older versions that the callers name but that
	// nothing in the tree describes: what these versions' drawings held differently is not known
	// here. Each step leaves the drawing as it was read; the README lists them.
	public partial class Command
	{
		/// <summary>Old frame members to the A* architecture entities (before 1.4.4): not described; the old members stay as they are.</summary>
		private void ConvertArchitectureFrameToAFrame(DbEntities entities, ref string convertMessage)
		{
		}

		/// <summary>Layer initial settings of drawings before 7.1: not described.</summary>
		private void ConvertLayerInitial07010000()
		{
		}

		/// <summary>Board management information of drawings before 5.0.1: not described.</summary>
		private void ConvertBoardManagementInfo05000100(DbEntities entities)
		{
		}

		/// <summary>Board management information of a merged drawing before 5.1: not described.</summary>
		private void RemoveOldBoardManagementInfosForCompositeDrawing(DbEntities newEntities)
		{
		}

		/// <summary>Board management information of drawings before 8.1: not described.</summary>
		private void ConvertBoardManagementInfo08010000(DbEntities entities)
		{
		}

		/// <summary>Drawings from 9.1 to before 10.0: not described.</summary>
		private void ConvertDrawing09010000to0A000000ForDatabaseConvert(DatabaseConvertOpenMode openMode)
		{
		}

		/// <summary>Air volumes of smoke exhaust routes of drawings before 10.0.0.9: not described.</summary>
		private void ConvertCorrectSmokeExhaustRouteAirVolume0A000009(DbEntities entities)
		{
		}

		/// <summary>Database settings of drawings before 9.1: not described.</summary>
		private void ConvertDatabasesSettings09010000()
		{
		}

		/// <summary>Symbol sizes by view scale of drawings before 9.1: not described.</summary>
		private void ConvertSymbolSize09010000(DbEntities entities)
		{
		}

		/// <summary>Names of cells of drawings before 9.1: not described.</summary>
		private void ConvertCellName09010000(DbEntities entities)
		{
		}

		/// <summary>Layers of drawings before 9.1: not described.</summary>
		private void ConvertLayer09010000()
		{
		}
	}
}
