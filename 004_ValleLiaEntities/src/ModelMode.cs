/*
 * Enumerates the model, viewport and display modes used when creating or showing entities, all
 * sharing one flat value range.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// Values are assigned in order from 0, so inserting or reordering members changes the numbers
    /// of every later member.
    /// </summary>
    public enum ModelMode
    {
        /// <summary>
        /// Common is value 0, so it is the default for an unset ModelMode.
        /// </summary>
        Common,
        CommonTopPlane,
        Private,
        /// <summary>
        /// ビューポートを指定しない
        /// </summary>
        None,
        AllShow,
        ShowCommonTopPlane,
        // 作成コマンドが SetCommonMode に渡すモード。None と CommonTopPlane 以外はビューポートのモデルに置く
        Model,
        All,
        Any,
        Attach,
        BackgroundMode,
        CommonTopPlanViewModelLine,
        Copy,
        Current,
        CurrentViewport,
        Default,
        DefaultInAlongEntity,
        Design,
        InGroup,
        Mode2D,
        Mode3D,
        ModelToPaper,
        ModeViewport,
        Multi,
        Normal,
        NormalCancel,
        OneViewPlane,
        OnlyCurrentFloor,
        PaperModel,
        PLAN,
        ProjectionModelLine,
        SetByLayout,
        Single,
        Sleeve,
        Tender,
        ThreeD,
        UseModel,
    }
}
