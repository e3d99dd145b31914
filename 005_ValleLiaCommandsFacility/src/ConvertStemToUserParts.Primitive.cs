using System.Collections.Generic;
using System.IO;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Commands.Facility
{
	public partial class ConvertStemToUserParts
	{
		/// <summary>
		/// The STEM record's drawing files in the order of the views they hold (the order of the
		/// register log's columns): top, front, back, left, right, bottom, 3D.
		/// </summary>
		private static readonly Part.ViewMaskFlags[] StemViewMasks =
		{
			Part.ViewMaskFlags.Top, Part.ViewMaskFlags.Front, Part.ViewMaskFlags.Back,
			Part.ViewMaskFlags.Left, Part.ViewMaskFlags.Right, Part.ViewMaskFlags.Bottom,
			Part.ViewMaskFlags.Other,
		};

		/// <summary>
		/// 図形の読み込み: each of the parts' drawing files (GetEntities: the layers asked for, the
		/// 3D file's detail) becomes the primitives of its view in the user part. The side views
		/// are drawn upright: turned 90° about X, then the back, left and right views by 180°, -90°
		/// and 90° about Z (as the STEM parts create places them). The log records which views had a
		/// file that loaded. False when no view could be read.
		/// </summary>
		private bool LoadPartsPrimitive(StemParts stemParts, PartsItem partsItem, HashSet<string> layers, RegisterInfo info)
		{
			string[] dxfFiles = stemParts.GetDxfFiles();
			Matrix[] rotations =
			{
				Matrix.Identity,
				Matrix.RotationX(90.0),
				Matrix.RotationX(90.0) * Matrix.RotationZ(180.0),
				Matrix.RotationX(90.0) * Matrix.RotationZ(-90.0),
				Matrix.RotationX(90.0) * Matrix.RotationZ(90.0),
				Matrix.Identity,
				Matrix.Identity,
			};
			bool?[] loaded = new bool?[StemViewMasks.Length];
			bool result = false;
			for (int view = 0; view < StemViewMasks.Length && view < dxfFiles.Length; view++)
			{
				string path = stemParts.BasePath + dxfFiles[view];
				if (string.IsNullOrEmpty(dxfFiles[view]) || !File.Exists(path))
				{
					loaded[view] = false;
					continue;
				}
				bool is3D = view == StemViewMasks.Length - 1;
				DbEntities entities = GetEntities(path, is3D, false, layers, stemParts.MakerCode);
				int count = 0;
				if (entities != null)
				{
					int entityNo = 0;
					foreach (DbEntity entity in entities.Values)
					{
						if (!is3D && entity is Entities.IRotate rotate)
						{
							Entities.RotateArg rotateArg = new Entities.RotateArg();
							rotateArg.RotateMatrix = rotations[view];
							rotate.Rotate(rotateArg);
						}
						if (entity is Entities.ICreatePrimitiveList createPrimitiveList)
						{
							PrimitiveList primitiveList = createPrimitiveList.CreatePrimitiveList();
							for (int i = 0; primitiveList != null && i < primitiveList.Count; i++)
							{
								Part part = new Part();
								primitiveList[i].SetPenColor(0);
								primitiveList[i].HL_NotHiddenInEntity = true;
								part.Primitive = primitiveList[i];
								part.ViewMask = StemViewMasks[view];
								partsItem.Parts.Add(entity.LayerName + "." + view + "." + entityNo + "." + i, part);
								count++;
							}
						}
						entityNo++;
					}
				}
				// The loaded drawing's entities were only the source of the primitives.
				CancelUpdateEntities();
				loaded[view] = count > 0;
				result |= count > 0;
			}
			info.HasTopShape = loaded[0];
			info.HasFrontShape = loaded[1];
			info.HasBackShape = loaded[2];
			info.HasLeftShape = loaded[3];
			info.HasRightShape = loaded[4];
			info.HasBottomShape = loaded[5];
			info.Has3DShape = loaded[6];
			return result;
		}
	}
}
