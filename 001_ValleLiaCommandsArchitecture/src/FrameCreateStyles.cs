namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Values are fixed explicitly because code elsewhere may rely on these numbers.
	/// </summary>
	public enum FrameCreateStyles
	{
		BeamCube = 0,
		BeamArcType = 1,
		BeamHType = 2,
		PillarCube = 3,
		PillarCylinder = 4,
		PillarHType = 5,
		PillarOType = 6,
		WallNormal = 7,
		WallArcType = 8,
		Floor = 9,
		Ceiling = 10,
		Roof = 11,
		FootingCube = 12,
		FootingCubeLean = 13,
		FootingHType = 14,
		// The BeamNormal command draws with the BeamCube style (FrameCreate.OnInitialize).
		BeamNormal = BeamCube
	}
}
