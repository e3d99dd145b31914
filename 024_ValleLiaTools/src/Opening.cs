namespace ValleLia.Tools {
	using ValleLia.Math;

	/// <summary> 開口情報 </summary>
	public interface Opening {
		/// <summary> 開口点を移動する </summary>
		void ModifyOpeningPoints(double xMove, double yMove);

		/// <summary> オブジェクトのコピーを生成する </summary>
		Opening Clone();

		/// <summary> 拡大縮小する </summary>
		/// <param name="scaleX"> X方向の拡大率 </param>
		/// <param name="scaleY"> Y方向の拡大率 </param>
		/// <param name="scaleZ"> Z方向の拡大率 </param>
		/// <param name="normal"> 平面の拡大率 </param>
		/// <param name="vector"> 拡大の向き </param>
		void Scale(double scaleX, double scaleY, double scaleZ, Point normal, Point vector);

		/// <summary> 拡大縮小する </summary>
		/// <param name="scale"> 拡大率 </param>
		void Scale(double scale);

		/// <summary> 回転する </summary>
		/// <param name="angle"> 回転させる角度 </param>
		void Rotate(double angle);

		/// <summary> 反転する </summary>
		/// <param name="x"> X方向に反転させるか </param>
		/// <param name="y"> Y方向に反転させるか </param>
		/// <param name="z"> Z方向に反転させるか </param>
		void Reverse(bool x, bool y, bool z);

		/// <summary> 他の開口と一致しているかどうか </summary>
		/// <param name="opening"> 比較する他の開口情報 </param>
		/// <returns> 一致している場合はtrue、そうでなければfalse </returns>
		bool IsNear(Opening opening);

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

		/// <summary> 時計回りにポイントを取得する </summary>
		/// <param name="divideCount"> 分割数 </param>
		/// <returns> ポイント </returns>
		Point2DArray GetClockwisePoints(int divideCount);

		/// <summary> 時計回りにポイントを取得する </summary>
		/// <param name="divideSetting"> 分割設定 </param>
		/// <returns> ポイント </returns>
		Point2DArray GetClockwisePoints(DivideSetting divideSetting);

		/// <summary>
		/// 指定点が開口の線上にあるかどうか
		/// </summary>
		/// <param name="point">判定する座標</param>
		/// <returns>線上にある場合、true</returns>
		bool IsOnLine(Point2D point);

		/// <summary>
		/// 開口に交差した座標を抜き出す
		/// </summary>
		/// <param name="points">座標</param>
		/// <param name="includeVertex">開口の頂点を含むか</param>
		/// <param name="divideSetting">分割設定</param>
		/// <returns>抜き出した座標</returns>
		Point2DArray PickoutCrossPoints(Point2DArray points, bool includeVertex, DivideSetting divideSetting);
	}
}
