using ValleLia.Math;

namespace ValleLia.Primitives
{
	/// <summary>
	/// Options for exploding a primitive into 3D primitives: the 3D scale that mark sizes are
	/// divided by, and how curves are divided into meshes.
	/// </summary>
	public class Explode3DSettings
	{
		public double Scale = 1.0;
		public DivideSetting DivideSetting;
	}
}
