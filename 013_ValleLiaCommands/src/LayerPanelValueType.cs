using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Shading;
using SW = System.Windows;
using Application = ValleLia.Application;
using DBMath = ValleLia.Math;

namespace ValleLia.Commands {
	/// <summary>
	/// レイヤーパネルの取得パラメータの種類
	/// </summary>
	public enum LayerPanelValueType {
		/// <summary>
		/// レイヤーを持たない
		/// </summary>
		None,
		/// <summary>
		/// 汎用
		/// </summary>
		General,
		/// <summary>
		/// 鉄構造物 線
		/// </summary>
		Steel,
		/// <summary>
		/// 配管番号
		/// </summary>
		Sleeve,
		/// <summary>
		/// Insert情報
		/// </summary>
		Insert,
		/// <summary>
		/// 建築記号
		/// </summary>
		Architecture,
		/// <summary>
		/// 配管
		/// </summary>
		Pipe,
		/// <summary>
		/// ダクト
		/// </summary>
		Duct,
		/// <summary>
		/// 電気
		/// </summary>
		Electric,
		/// <summary>
		/// 機械
		/// </summary>
		Machine,
		/// <summary>
		/// 建築基準線
		/// </summary>
		ArchitectureBaseLine,
		/// <summary>
		/// ユーザー標準部品
		/// </summary>
		UserParts,
		/// <summary>
		/// 配管情報線
		/// </summary>
		RouteInfomationPipe,
		/// <summary>
		/// ダクト情報線
		/// </summary>
		RouteInfomationDuct,
		/// <summary>
		/// 電気情報線
		/// </summary>
		RouteInfomationElectric,
		/// <summary>
		/// 機械情報線
		/// </summary>
		RouteInfomationMachine,
		/// <summary>
		/// 配管番号情報線
		/// </summary>
		RouteInfomationSleeve,
		/// <summary>
		/// 建築情報線
		/// </summary>
		RouteInfomationArchitecture,
		/// <summary>
		/// 製作番号テキスト
		/// </summary>
		FabricateNumber,
		/// <summary>
		/// 細胞番号テキスト
		/// </summary>
		CellNumber,
		/// <summary>
		/// 領域を表すテキスト
		/// </summary>
		Zone,
		/// <summary>
		/// ビューポートからの図形作成
		/// </summary>
		ViewportCreateToShape,
		/// <summary>
		/// デザインシンボル汎用
		/// </summary>
		UserDesignSymbol,
		/// <summary>
		/// デザインシンボル電気
		/// </summary>
		ElectricUserDesignSymbol,
		/// <summary>
		/// 情報線用空間属性テキスト
		/// </summary>
		RouteInfomationSpaceAttribute,
		/// <summary>
		/// 設備件数表
		/// </summary>
		AutomaticConnection,
		/// <summary>
		/// 防火区画
		/// </summary>
		FireCompartment,
		/// <summary>
		/// 入出力（汎用のレイヤー）
		/// </summary>
		Output = General,
		// The kinds other versions of the parts commands name, each of its own.
		Default = FireCompartment + 1, Equipment, Kind_Doorstop, Layer, LayerInitial, LayerName, Local, One, Piping, Single, Standard, Symbol,
		// Names other commands give kinds listed above: building layers are architecture layers,
		// base-line groups the base-line layers, and the rest the general layers; Initial adds no kind.
		Building = Architecture, Intelligent = Architecture, MixedGroup = ArchitectureBaseLine, ManualInput = FireCompartment,
		EntityLayer = Steel, Initial = None, BasedOnOwnLayerMenuBarItem = General, 改行 = General,
		// The figure commands' names, all figure (general) layers; steel supports take the steel layers.
		Active = General, ByKubun = General, Circle = General, Create = General, Current = General, DesignLayer = General,
		DrawingLayer = General, Edit = General, Editable = General, Entity = General, Figure = General, Figure2D = General,
		Foreground = General, GeneralLayerIDOnly = General, InitialImized = General, LayerGroup = General, LayerID = General,
		LayerOnly = General, LayerPanelNoLayer = General, ManualCurrentOnly = General, Measure = General, ModelLocal = General,
		Normal = General, NORMAL = General, NotCreateNew = General, NotSelect = General, Nouse = General, Number = General,
		Ok = General, Path = General, Plane = General, Select = General, StructureCreate = General, TopOnly = General,
		Use = General, Value1 = General, ValueOnly = General, プロパティ情報青ハイフン = General, 表 = General, Pipes = Steel,
		GENERAL = General, GeometryColorLineWidthLineType = General, VisibleLayer = General, ChangeOneLayer = General, Level1 = General, PenColor = General,
		// The electric and facility commands' names: route texts are the route information lines of their kind,
		// viewport layers the viewport shapes', design the design symbols', lance parts their route's.
		RouteTextPipe = RouteInfomationPipe, RouteTextDuct = RouteInfomationDuct, RouteTextElectric = RouteInfomationElectric,
		RouteTextMachine = RouteInfomationMachine, RouteTextSleeve = RouteInfomationSleeve, RouteTextArchitecture = RouteInfomationArchitecture,
		RouteTextRoom = RouteInfomationSpaceAttribute, RouteText = General, RouteNumberText = General,
		ViewportLayer = ViewportCreateToShape, DefaultViewportLayer = ViewportCreateToShape, Design = UserDesignSymbol,
		MachineNumberLinkedLayer = Machine, DuctSinglePipeLancePart = Duct, SinglePipeLancePart = Pipe, Undefined = None,
		Parts = General, SingleKeyInitial = General, ColorWithBorder = General, DrawingKind = General,
	}
}
