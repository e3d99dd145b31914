using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ValleLia.Shading.DirectX12
{
	/// <summary>
	/// 4x4行列 (行ベクトル: v' = v * M、m[行 * 4 + 列])
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct MATRIX
	{
		public fixed float m[16];
	}

	/// <summary>
	/// シェーダーに渡すビュー行列と射影行列 (128バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MATRICES
	{
		public MATRIX View;
		public MATRIX Projection;
	}

	/// <summary>
	/// 断面 (6面、各面 a, b, c, d: ax + by + cz + d &gt; 0 の側を切る、96バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CUTPLANES
	{
		public fixed float Planes[24];
	}

	/// <summary>
	/// 光源 (float4 5個、80バイト)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct LIGHT
	{
		public fixed float Diffuse[4];
		public fixed float Ambient[4];
		public fixed float Specular[4];
		public fixed float Direction[4];
		public fixed float Power[4];
	}

	/// <summary>
	/// 材質 (r, g, b, a: 0～1)
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MATERIAL
	{
		public float r, g, b, a;
	}

	/// <summary>
	/// 位置と色の頂点
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POSITION_COLORED
	{
		public float x, y, z;
		public uint color;
	}

	/// <summary>
	/// 中断可能な描画: FlushClock ミリ秒ごとに途中経過を表示し、Cancel で打ち切る
	/// </summary>
	public class InterruptRender
	{
		private Stopwatch stopwatch = Stopwatch.StartNew();

		public bool Cancel { get; set; }
		public bool EndSceneException { get; set; }
		public int FlushClock { get; set; }

		public bool IsFlushTimeOver()
		{
			return stopwatch.ElapsedMilliseconds >= FlushClock;
		}
		public void Flush()
		{
			stopwatch.Restart();
		}
	}

	/// <summary>
	/// 行列の共通処理
	/// </summary>
	public static unsafe class RendererCommon
	{
		public static void Identity(MATRIX* matrix)
		{
			for (int i = 0; i < 16; i++)
				matrix->m[i] = i % 5 == 0 ? 1 : 0;
		}
		/// <summary>result = a * b (result may be a or b)</summary>
		public static void Multiply(MATRIX* a, MATRIX* b, MATRIX* result)
		{
			MATRIX r;
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float s = 0;
					for (int k = 0; k < 4; k++)
						s += a->m[i * 4 + k] * b->m[k * 4 + j];
					r.m[i * 4 + j] = s;
				}
			*result = r;
		}
		/// <summary>axis 0: X, 2: Z; angle in radians</summary>
		public static void Rotation(int axis, float angle, MATRIX* matrix)
		{
			Identity(matrix);
			float c = (float)System.Math.Cos(angle), s = (float)System.Math.Sin(angle);
			int i = axis == 0 ? 1 : 0, j = axis == 0 ? 2 : 1;
			matrix->m[i * 5] = c;
			matrix->m[i * 4 + j] = s;
			matrix->m[j * 4 + i] = -s;
			matrix->m[j * 5] = c;
		}
		public static void Translation(float x, float y, float z, MATRIX* matrix)
		{
			Identity(matrix);
			matrix->m[12] = x;
			matrix->m[13] = y;
			matrix->m[14] = z;
		}
		/// <summary>
		/// ビルボードのワールド行列: 仰角で X 軸回りに起こし、方位角で Z 軸回りに向け、基点へ移す
		/// </summary>
		public static void GetWorldMatrixForBillboard(float elevation, float direction, float x, float y, float z, MATRIX* matrix)
		{
			MATRIX rotation, translation;
			Rotation(0, elevation, matrix);
			Rotation(2, direction, &rotation);
			Multiply(matrix, &rotation, matrix);
			Translation(x, y, z, &translation);
			Multiply(matrix, &translation, matrix);
		}
		/// <summary>
		/// ビュー行列: 視点へ移し、方位角と仰角を戻す (ShadingPanel.GetPoint の逆)
		/// </summary>
		public static void GetViewMatrix(ValleLia.Math.PointF position, float elevation, float direction, MATRIX* matrix)
		{
			MATRIX rotation;
			Translation(-position.X, -position.Y, -position.Z, matrix);
			Rotation(2, (float)ValleLia.Math.Angle.ToRadian(direction), &rotation);
			Multiply(matrix, &rotation, matrix);
			Rotation(0, (float)ValleLia.Math.Angle.ToRadian(-elevation), &rotation);
			Multiply(matrix, &rotation, matrix);
		}
		/// <summary>
		/// 右手系の透視射影 (視線は -Z)
		/// </summary>
		public static void GetProjectionMatrix(float fieldOfViewY, float aspect, float zNear, float zFar, MATRIX* matrix)
		{
			float h = 1.0f / (float)System.Math.Tan(ValleLia.Math.Angle.ToRadian(fieldOfViewY * 0.5));
			for (int i = 0; i < 16; i++)
				matrix->m[i] = 0;
			matrix->m[0] = h / aspect;
			matrix->m[5] = h;
			matrix->m[10] = zFar / (zNear - zFar);
			matrix->m[11] = -1;
			matrix->m[14] = zNear * zFar / (zNear - zFar);
		}
	}
}
