/*
 * A static front loads a Direct3D implementation by reflection from an assembly named after the
 * chosen Version value and keeps one shared instance. Initialize must succeed before the
 * properties or device factories are used, because they use the shared field without a null check.
 * Release shuts the instance down and clears it, so Initialize can load it again. IDevice
 * describes the rendering device the panel works with, and IDirect3D describes the loaded back
 * end.
 */
namespace ValleLia.Shading
{
	using System;
	using System.Drawing;
	using ValleLia.Math;
	using Point = System.Drawing.Point;

	public abstract class DirectX
	{
		/// <summary>
		/// This is null before Initialize succeeds and after a failure or Release.
		/// </summary>
		private static DirectX.IDirect3D direct3D;

		public static bool EnabledPerforatedEntity { get { return DirectX.direct3D.EnabledPerforatedEntity; } }
		public static bool IsDirectX12 { get { return DirectX.direct3D.IsDirectX12; } }

		public static bool Initialize(Version version)
		{
			// The enum name picks the assembly, for example DirectX12 gives assembly
			// "ValleLia.Shading.DirectX12" and type "ValleLia.Shading.DirectX12.Direct3D".
			string AssemblyName = "ValleLia.Shading." + version.ToString();

			string ClassName = AssemblyName + ".Direct3D";
			try
			{
				AppDomain currentDomain = AppDomain.CurrentDomain;
				// If the type cannot be found or does not implement IDirect3D, the resulting
				// exception is caught below.
				DirectX.direct3D = (IDirect3D)currentDomain.CreateInstanceAndUnwrap(AssemblyName, ClassName);

				bool isInit = DirectX.direct3D.Initialize();
				if (!isInit)
				{
					// An instance that fails its own Initialize is dropped, and Initialize then
					// returns false.
					DirectX.direct3D = null;
				}
			}
			catch (Exception)
			{
				// Any load or cast exception becomes a false result instead of propagating.
				DirectX.direct3D = null;
			}

			return DirectX.direct3D == null ? false : true;
		}
		public static void Release()
		{
			// Once the field is cleared, later calls do nothing.
			if (DirectX.direct3D != null)
			{
				DirectX.direct3D.Release();
				DirectX.direct3D = null;
			}
		}

		public static IDevice CreateDevise(ShadingPanel shadingPanel)
		{
			return DirectX.direct3D.CreateDevise(shadingPanel);
		}
		public static IDevice CreateEmptyDevise(ShadingPanel shadingPanel)
		{
			return DirectX.direct3D.CreateEmptyDevise(shadingPanel);
		}
		
		public interface IDevice
		{
			bool Disabled { get; }
			bool IsRendering { get; }
			bool RedrawInPaint { get; }

			void Release();
			bool Check();

			void SetRedraw(bool notInterrupt);
			void Redraw();
			bool Present();
			Bitmap GetThumbnail(Size size);
			Bitmap CreateEntitiesImage(Size size, Color backColor, bool checkAntiAliasing);

			Point ModelToScreen(ValleLia.Math.PointF point);
			PointFArray ModelToScreenF(PointFArray points);
			ValleLia.Math.PointF ModelToScreenF(ValleLia.Math.PointF point);

			void SetWindowSize(int width, int height);

			void SetImage360(double azimuth, double slopeFrontBack, double slopeLeftRight);
			void SetupImage360Texture(string path);
			void ClearImage360Texture();

			void StartCheckAntiAliasing();
			void EndCheckAntiAliasing();

			void StartMeasureMode();

			ShadingEntity CreateShadingEntity();
			ShadingEntityBuffer CreateShadingEntityBuffer();
		}
		public interface IDirect3D
		{
			bool EnabledPerforatedEntity { get; }
			bool IsDirectX12 { get; }

			bool Initialize();
			void Release();

			IDevice CreateDevise(ShadingPanel shadingPanel);
			IDevice CreateEmptyDevise(ShadingPanel shadingPanel);
		}
		public enum Version
		{
			DirectX9 = 0,
			DirectX12 = 1,
		}
	}
}
