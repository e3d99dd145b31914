using System;
using System.Runtime.Serialization.Formatters.Binary;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove,
		IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName,
		ValleLia.Entities.IPrivateViewport, ValleLia.Entities.IElBoard, ValleLia.Entities.ISymbolSubscript, ISharedViewport

	{
	}
}
