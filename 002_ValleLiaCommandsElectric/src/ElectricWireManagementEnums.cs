/*
 * Enumerations shared by the wire management command: the drawing operation it waits for, the
 * operation its dialog closes to request, the route panel's edit mode, the tab opened at startup,
 * and the column order of the main line and wire grids. Underlying values follow declaration order
 * from 0, so inserting or reordering members changes every later value.
 */
namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線管理コマンドが図面上で待っている操作
	/// </summary>
	public enum ElectricWireManagementAction
	{
		/// <summary>
		/// None is 0, which is the value an unassigned field of this type holds.
		/// </summary>
		None,
		SelectPoint,
		SelectEntity,
		SelectEntities,
		AddRoutePoint,
		AddRoutePointWithTracker,
		AddRouteEntity,
		AddRouteEntityWithTracker,
		EditRouteStartPoint,
		EditRouteEndPoint,
		EditRoutePoint,
		EditRouteEntity,
		EditRouteTracker,
		RemoveRouteTracker,
		ConvertRouteTracker,
		SwapRouteFirstTracker,
		SwapRouteSecondTracker,
		PreviewRoute,
	}

	/// <summary>
	/// 配線管理ダイアログを閉じてコマンドに頼む操作 (CurrentAction)
	/// </summary>
	public enum ElectricWireManagementDialogAction
	{
		None,
		SelectingStartPoint,
		SelectingEndPoint,
		SelectingStartEntity,
		SelectingEndEntity,
		SelectingEndEntities,
		SelectingRoute,
		SelectingAddRoutePoint,
		SelectingAddRouteEntity,
		SelectingEditRoutePoint,
		SelectingEditRouteEntity,
		SelectRouteEntityAndPoint,
		PreviewRoute,
		PreviewCircuitDivision,
		LaunchBoardManagement,
	}

	/// <summary>
	/// 経路選択パネルの編集モード
	/// </summary>
	public enum ElectricWireManagementMode
	{
		AddRouteEntity,
		AddRoutePoint,
		EditRoute,
		RemoveRoute,
		ConvertRoute,
		SwapRoute,
	}

	/// <summary>
	/// 配線管理コマンドの起動時に開くタブ (コマンド引数 args[1])
	/// </summary>
	public enum ElectricWireManagementStartupMode
	{
		Default,
		MainLine,
		Wire,
	}

	/// <summary>
	/// 幹線グリッドの列 (列番号から 2 を引いた値、MainLineDiagramColumnIndex から並ぶ)
	/// </summary>
	public enum MainLineColumnIndex
	{
		/// <summary>
		/// DiagramColor is 0 and Remark is 17. Route, for example, is 12, which the minus-2 rule
		/// places at grid column 14.
		/// </summary>
		DiagramColor,
		GroupName,
		BranchNumber,
		CType,
		CNumber,
		Layer,
		Material,
		Size,
		Pipe,
		ConstructDivision,
		FromFEntity,
		ToFEntity,
		Route,
		ExtraLength,
		Length,
		VoltageDrop,
		Impedance,
		Remark,
	}

	/// <summary>
	/// 配線グリッドの列 (WireElBoardColumnIndex から WireRemarkColumnIndex までと同じ並び)
	/// </summary>
	public enum WireColumnIndex
	{
		ElBoard,
		Floor,
		CType,
		CNumber,
		Layer,
		Material,
		ConstructDivision,
		FromElBoard,
		ToElBoard,
		Route,
		ExtraLength,
		Length,
		Remark,
	}
}
