/*
 * Holds one frame of a movie: a name, a shading view, a speed weighting and an optional reference
 * to a scene tab and viewpoint. The nested Scene record stores that reference and compares it by
 * value. Copy and Clone give the copy its own Scene instance, so editing the copy's reference
 * leaves the source alone. SafeFrameSpeed clamps the stored speed, and GetInterferenceView builds
 * a camera set back from a given point using the angle and length in Application.ShadingSettings.
 */
using System;
using System.Xml.Serialization;
using ValleLia.Drawing;

namespace ValleLia.Shading
{
	[Serializable()]
	public class MovieFrame
	{
		[Serializable()]
		public class Scene
		{
			public string TabName;
			public string Guid;
			public int ViewpointIndex;

			public void Copy(Scene source)
			{
				TabName = source.TabName;
				Guid = source.Guid;
				ViewpointIndex = source.ViewpointIndex;
			}

			public Scene Clone()
			{
				var clone = new Scene();
				clone.Copy(this);
				return clone;
			}

			/// <summary>
			/// Null-aware value comparison that hides object.Equals: two nulls are equal, one null
			/// is not, otherwise TabName, Guid and ViewpointIndex must all match, with strings
			/// compared by content.
			/// </summary>
			new public static bool Equals(Scene o0, Scene o1)
			{
				if (ReferenceEquals(o0, null))
				{
					return ReferenceEquals(o1, null);
				}
				if (ReferenceEquals(o1, null))
				{
					return false;
				}
				if (o0.TabName != o1.TabName)
				{
					return false;
				}
				if (o0.Guid != o1.Guid)
				{
					return false;
				}
				if (o0.ViewpointIndex != o1.ViewpointIndex)
				{
					return false;
				}
				return true;
			}
		}

		public uint InterferenceID = 0u;
		public int InterferenceNo = 0;
		// 見出し
		public System.String Name;
		// フレーム作成時の視点情報 
		public ShadingView View;
		//フレームへの移動しやすさ 1.0f:標準 <1.0f:移動しやすい >1.0f:移動しにくい 
		public float FrameSpeed;
		// 参照するタブと視点番号
		public Scene RefScene;

		/// <summary>
		/// FrameSpeed starts at 0, which SafeFrameSpeed reads as the standard speed 1.0.
		/// </summary>
		public MovieFrame(ShadingView view, System.String name)
		{
			View = view;
			Name = name;
			FrameSpeed = 0.0f;
			RefScene = null;
		}

		/// <summary>
		/// Clone creates frames through this constructor, then fills every field with Copy.
		/// </summary>
		public MovieFrame()
		{
			InterferenceID = 0u;
			InterferenceNo = 0;
		}

		public float SafeFrameSpeed
		{
			get
			{
				var result = FrameSpeed;
				// Worked values: 0 or below gives 1.0, 0.005 gives 0.01, 25 gives 10, and 2.5 is
				// returned unchanged.
				if (result <= 0.0f)
				{
					return 1.0f;
				}
				else if (result <= 0.01f)
				{
					return 0.01f;
				}
				else if (result >= 10.0f)
				{
					return 10f;
				}
				else
				{
					return result;
				}
			}
		}

		/// <summary>
		/// 干渉箇所視点の取得 干渉箇所から水平・垂直方向
		/// にInterferenceDistance分の動いた位置に移動
		/// </summary>
		public ShadingView GetInterferenceView(ValleLia.Math.Point point)
		{
			var interferenceView = new ShadingView();
			ValleLia.Math.Point position;
			interferenceView.Position = (ValleLia.Math.PointF)point;
			interferenceView.Direction = 0.0f;
			interferenceView.Elevation = (float)Application.ShadingSettings.InterferenceAngle;
			double interferenceDistance = Application.ShadingSettings.InterferenceLength;
			// The offset's length is always InterferenceLength. For angle 60, elevationSign is
			// -30, so y = -cos30°·L ≈ -0.866L and z = +0.5L; for angle 120, the magnitudes are the
			// same but z is -0.5L.
			double elevationSign = Application.ShadingSettings.InterferenceAngle - 90.0;
			double radian = ValleLia.Math.Angle.ToRadian(System.Math.Abs(elevationSign));
			var yBuf = (System.Math.Cos(radian) * interferenceDistance);
			var zBuf = (System.Math.Sin(radian) * interferenceDistance);
			if (0.0 > elevationSign)
			{
				position = new ValleLia.Math.Point(0.0, -yBuf, zBuf);
				interferenceView.Position += (ValleLia.Math.PointF)position;
			}
			else
			{
				position = new ValleLia.Math.Point(0.0, -yBuf, -zBuf);
				interferenceView.Position += (ValleLia.Math.PointF)position;
			}

			return interferenceView;
		}

		/// <summary>
		/// 参照するシーンを設定します。
		/// </summary>
		public void SetRefScene(ValleLia.Shading.Scene scene, int viewpointIndex)
		{
			// A null scene leaves any existing RefScene as it was; it is not cleared.
			if (!ReferenceEquals(scene, null))
			{
				RefScene = new Scene();
				RefScene.TabName = scene.TabName;
				RefScene.Guid = scene.Guid;
				RefScene.ViewpointIndex = viewpointIndex;
			}
		}

		/// <summary>
		/// Always replaces RefScene, even when the strings are null.
		/// </summary>
		public void SetRefScene(string tabName, string guid, int viewpointIndex)
		{
			RefScene = new Scene();
			RefScene.TabName = tabName;
			RefScene.Guid = guid;
			RefScene.ViewpointIndex = viewpointIndex;
		}

		/// <summary>
		/// Returns null when the frame has no reference or no collection is given; otherwise the
		/// lookup by Guid and tab name is left to scenes.Find.
		/// </summary>
		public ValleLia.Shading.Scene GetScene(Scenes scenes)
		{
			var refScene = RefScene;
			if ((!ReferenceEquals(refScene, null)) && (!ReferenceEquals(scenes, null)))
			{
				return scenes.Find(refScene.Guid, refScene.TabName);
			}
			return null;
		}

		public void Copy(MovieFrame source)
		{
			InterferenceID = source.InterferenceID;
			InterferenceNo = source.InterferenceNo;
			Name = source.Name;
			View = source.View;
			FrameSpeed = source.FrameSpeed;
			// Null stays null; otherwise a fresh Scene is filled, so the two frames never share
			// one reference object.
			var sceeneReference = source.RefScene;
			if (!ReferenceEquals(sceeneReference, null))
			{
				var s = sceeneReference;
				var clone = new Scene();
				clone.Copy(s);
				RefScene = clone;
			}
			else
			{
				RefScene = null;
			}
		}
		public MovieFrame Clone()
		{
			var clone = new MovieFrame();
			clone.Copy(this);
			return clone;
		}
	}
}
