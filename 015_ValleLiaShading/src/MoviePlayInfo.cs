/*
 * Tracks the scene and viewpoint in effect as frames play one after another, so the caller can
 * tell whether the 3D area must be redrawn. Update is called per frame, and CGAreaShouldUpdate
 * stays true after a change until IsCGAreaUpdated is set.
 */
namespace ValleLia.Shading
{
	public class MoviePlayInfo
	{
		public bool IsSame = false;
		//3Dエリアが更新済みかどうか
		public bool IsCGAreaUpdated = false;

		public Scene Scene = null;
		public int ViewpointIndex;

		public bool CGAreaShouldUpdate
		{
			get => (!IsSame) && (!IsCGAreaUpdated);
		}

		/// <summary>
		/// フレーム内容の変化を反映します。
		/// </summary>
		public void Update(MovieFrame frame, Scenes scenes)
		{
			// A frame with no reference keeps the previous scene, so it counts as unchanged.
			if (frame.RefScene != null)
			{
				MoviePlayInfo p = new MoviePlayInfo();
				var scene = frame.GetScene(scenes);
				p.Scene = scene;
				var viewpointIndex = frame.RefScene.ViewpointIndex;
				p.ViewpointIndex = viewpointIndex;
				// The scene is compared by object identity, not by content.
				if (!ReferenceEquals(Scene, scene) || (ViewpointIndex != viewpointIndex))
				{
					//前フレームとは違うシーンか視点の場合
					IsSame = false;
					IsCGAreaUpdated = false;

					Scene = p.Scene;
					ViewpointIndex = p.ViewpointIndex;
				}
				else
				{
					IsSame = true;
				}
			}
			else
			{
				IsSame = true;
			}
		}
	}
}
