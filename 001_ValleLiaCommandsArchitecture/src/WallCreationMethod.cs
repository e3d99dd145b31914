namespace ValleLia.Commands.Architecture {
    /// <summary>
    /// 壁作成の作図方法です。The values are the item indexes of WallNormalCreatePanel's
    /// drawing-type combo box (RectangleTwoPoints, LeftRightPoints, RectangleFourPoints, -, ContinuouslyPoints).
    /// </summary>
    public enum WallCreationMethod {
        /// <summary>矩形二点指定 (厚さは二点から)</summary>
        SpecifiedThicknessRectangleByTwoPoints = 0,
        /// <summary>左右二点指定 (指定厚さ)</summary>
        SpecifiedThicknessRectangleByLRPoints = 1,
        /// <summary>矩形四点指定 (厚さは四点から)</summary>
        SpecifiedThicknessRectangleByFourPoints = 2,
        /// <summary>連続指定 (指定厚さ)</summary>
        SpecifiedThicknessContinuously = 4,
    }
}
