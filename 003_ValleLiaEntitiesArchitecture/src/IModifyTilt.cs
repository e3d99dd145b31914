namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// An entity whose tilt (the slope of its upper face, named by arg.Name) 001's ModifyTilt
	/// command changes by arg.Value.
	/// </summary>
	public interface IModifyTilt
	{
		void ModifyTilt(ModifyTiltArg arg);
	}
}
