using ValleLia.Math;

namespace ValleLia.Tools {
	/// <summary>
	/// Opening of a paint area. Unlike Opening it is tied to a surface and a base point, and it
	/// rotates by a matrix rather than by an angle.
	/// </summary>
	public interface PaintAreaOpening {
		/// <summary>
		/// 開口面
		/// </summary>
		OpeningSurface Surface { get; }

		/// <summary>
		/// True when the opening is a circle, so its clockwise points depend on the divide setting
		/// instead of fixed corners.
		/// </summary>
		bool IsCircle { get; }

		/// <summary>
		/// 開口点を移動する
		/// </summary>
		void ModifyOpeningPoints(Point vector);

		/// <summary>
		/// 開口点を移動する
		/// </summary>
		void ModifyOpeningPoints(double xMove, double yMove);

		/// <summary>
		/// 相対位置にある開口の座標を移動する
		/// </summary>
		/// <param name="vector">移動量</param>
		void MoveByBasePoint(Point vector);

		/// <summary>
		/// 開口のbasePointを更新する
		/// </summary>
		/// <param name="basePoint">新しいベースポイント</param>
		void UpdateBasePoint(Point basePoint);

		/// <summary>
		/// オブジェクトのコピーを生成する
		/// </summary>
		Opening Clone();

		/// <summary>
		/// 拡大縮小する
		/// </summary>
		/// <param name="scaleX">X方向の拡大率</param>
		/// <param name="scaleY">Y方向の拡大率</param>
		/// <param name="scaleZ">Z方向の拡大率</param>
		/// <param name="normal">平面の拡大率</param>
		/// <param name="vector">拡大の向き</param>
		void Scale(double scaleX, double scaleY, double scaleZ, Point normal, Point vector);

		/// <summary>
		/// 拡大縮小する
		/// </summary>
		/// <param name="scale">拡大率</param>
		void Scale(double scale);

		/// <summary>
		/// 反転する
		/// </summary>
		/// <param name="x">X方向に反転させるか</param>
		/// <param name="y">Y方向に反転させるか</param>
		/// <param name="z">Z方向に反転させるか</param>
		void Reverse(bool x, bool y, bool z);

		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="mat">回転させる角度</param>
		void Rotate(Matrix mat);

		/// <summary>
		/// 開口を囲む長方形のポイントを返す
		/// </summary>
		/// <returns>開口を長方形で囲んだ座標</returns>
		Point2DArray GetBoundingRectangle();

		/// <summary>
		/// 開口内にある座標かどうか
		/// </summary>
		/// <param name="pt">判定する座標</param>
		/// <returns>内にある場合、true</returns>
		bool Contains(Point2D pt);

		/// <summary>
		/// 開口が指定領域と交差しているかどうか
		/// </summary>
		/// <param name="area">領域</param>
		/// <returns>交差している場合、true</returns>
		bool IntersectWith(Point2DArray area);

		/// <summary>
		/// 2点を結ぶ線で開口を切る
		/// </summary>
		/// <param name="sp">線の始点</param>
		/// <param name="ep">線の終点</param>
		/// <returns>切った結果</returns>
		Point2DArrayArray Cut(Point2D sp, Point2D ep);

		/// <summary>
		/// 時計回りにポイントを取得する
		/// </summary>
		/// <param name="divideSetting">分割設定</param>
		/// <returns>ポイント</returns>
		Point2DArray GetClockwisePoints(DivideSetting divideSetting);
	}
}
