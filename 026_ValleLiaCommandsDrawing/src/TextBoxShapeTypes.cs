namespace ValleLia.Commands.Drawing {

    /// <summary>
    /// TextBox の枠の形 (DrawingSet.DrawTextBox): Default は枠なし/矩形、Diamond と Ellipse は輪郭を別に描く
    /// </summary>
    public enum TextBoxShapeTypes {
        Default,
        Diamond,
        Ellipse,
    }
}
