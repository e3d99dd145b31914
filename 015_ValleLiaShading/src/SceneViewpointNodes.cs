/*
 * Pairs a Scene with its viewpoint tree nodes and an expand flag. The list's Find returns the
 * first entry whose Scene compares equal with == to the given one, or null if none does.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace ValleLia.Shading
{
	public class SceneViewpointNodes
	{
		public Scene Scene;
		public bool Expand;
		public List<TreeNode> ViewpointNodeList;


		public SceneViewpointNodes()
		{
			ViewpointNodeList= new List<TreeNode>();
		}
	}


	[System.Reflection.DefaultMember("Item")]
	public class SceneViewpointNodesList  : List<SceneViewpointNodes>
	{
	    public SceneViewpointNodes Find(Scene Scene)
		{
			foreach (SceneViewpointNodes f in this)
			{
				if (f.Scene == Scene)
					return f;
			}
			return null;
		}
	}
}
