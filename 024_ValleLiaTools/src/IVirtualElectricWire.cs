using System;
using ValleLia.Math;

namespace ValleLia.Tools {
	/// <summary> 仮想電線情報 </summary>
	public interface IVirtualElectricWire : IEquatable<IVirtualElectricWire> {
		/// <summary> 仮想電線を配管ライブラリに登録する際に使用されるレイヤID </summary>
		uint LayerID { get; }

		/// <summary> 開始側の配管ライブラリ外部ユニークID </summary>
		uint StartExternalID { get; }

		/// <summary> 開始側の配管ライブラリ内部オブジェクトID </summary>
		uint StartEntityID { get; }

		/// <summary> 開始側のエンティティキー </summary>
		EntityKey StartEntityKey { get; }

		/// <summary> 終了側の配管ライブラリ外部ユニークID </summary>
		uint EndExternalID { get; }

		/// <summary> 終了側の配管ライブラリ内部オブジェクトID </summary>
		uint EndEntityID { get; }

		/// <summary> 終了側のエンティティキー </summary>
		EntityKey EndEntityKey { get; }

		/// <summary> 始点座標 </summary>
		/// <value> Null を指定した場合、始点側機器の電気初期座標とする。 </value>
		Nullable<Point> StartPoint { get; }

		/// <summary> 終点座標 </summary>
		/// <value> Null を指定した場合、終点側機器の電気初期座標とする。 </value>
		Nullable<Point> EndPoint { get; }

		/// <summary> 長さ補正値 </summary>
		double ExtraLength { get; }

		/// <summary> プレビュー線色 </summary>
		/// <value> 既定色を利用する場合は 0 SystemColor 番映像の色とし、指定では色番号を0-255で指定する。 </value>
		short PreviewColor { get; }

		/// <summary> プレビュー文字列 </summary>
		/// <value> 既定値とする場合は null 、未設定は空文字を指定する。 </value>
		string PreviewText { get; }

		/// <summary> 経路の数 </summary>
		int RouteCount { get; }

		/// <summary> 経路設定 </summary>
		/// <param name="index"> 0基準の配列位置とする。要素数を超えた指定も可能とする。要素が存在しない時は既定値を返す。 </param>
		/// <returns> 引数が負数の場合、null を返却する。 </returns>
		[System.Runtime.CompilerServices.IndexerName("Route")]
		IVirtualElectricWireRoute this[int index] { get; }

		/// <summary> 経路設定を比較する。 </summary>
		/// <returns> true=のルートを含む経路設定は等しい、false=ルートを含む経路設定は等しくない。 </returns>
		bool EqualsRoutes(IVirtualElectricWire other);

		/// <summary> 複製する </summary>
		IVirtualElectricWire Clone();
	}

	/// <summary> 仮想電線経路 </summary>
	public interface IVirtualElectricWireRoute : IEquatable<IVirtualElectricWireRoute> {
		/// <summary> 配管ライブラリ構築ID </summary>
		uint ConstructionID { get; }

		/// <summary> 配管ライブラリ外部ユニークID </summary>
		uint ExternalID { get; }

		/// <summary> 配管ライブラリ内部オブジェクトID </summary>
		uint EntityID { get; }

		/// <summary> エンティティキー </summary>
		EntityKey EntityKey { get; }

		/// <summary> 流入点 </summary>
		Nullable<Point> StartPoint { get; }

		/// <summary> 流出点 </summary>
		Nullable<Point> EndPoint { get; }

		/// <summary> 複製する </summary>
		IVirtualElectricWireRoute Clone();
	}
}
