namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 作図を取り消す理由です: the bits of Command.CheckLayerIDAndFloor's result
	/// (a hidden layer, a hidden floor, or both); NoCanceling lets the drawing go ahead.
	/// </summary>
	internal static class ErrorCanceling
	{
		public const int NoCanceling = 0;
		public const int HiddenLayer = 1;
		public const int HiddenFloor = 2;
	}
}
