namespace ValleLia.Shading
{
	/// <summary>
	/// How a change of the view while a scene is edited acts on the scene's viewpoint.
	/// </summary>
	public enum SceneViewPointMoveType
	{
		/// <summary>The view moves for the time being; the viewpoint stays.</summary>
		Temporary,
		/// <summary>Only turning is allowed (the 360 image view).</summary>
		OnlyRotate,
		/// <summary>The moved view is saved into the viewpoint.</summary>
		Update,
		/// <summary>A temporary move ends; the view goes back to the viewpoint.</summary>
		EndTemporarily,
	}
}
