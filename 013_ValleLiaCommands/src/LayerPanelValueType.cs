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
	}
}
