/*
 * Holds the drawing state for one layer ID: switches for display, search, paint and print,
 * settings for the pen and the round-guide pen, values overridden by a print design, and a
 * search-exclusion color. Initialize fills in defaults and picks where the exclusion color comes
 * from, depending on whether the layer is external. SetLayer copies pen settings from a Layer, and
 * SetDesign lays positive print-design values on top of them. SetMask can only turn the four
 * switches off. Every method writes fields of the same instance in place, so a later call
 * overwrites any field an earlier call also set.
 */
using static ValleLia.Application;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 描画に利用するレイヤ情報です。
    /// </summary>
    /// <remarks>usage historyへ</remarks>
    public class DrawLayer
    {
        #region 変数
        /// <summary>
        /// レイヤに対応するID情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public uint ID;
        /// <summary>
        /// trueなら、表示レイヤを有効にします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool Display;
        /// <summary>
        /// trueなら、検索対象とします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool Search;
        /// <summary>
        /// trueなら、描画レイヤを有効にします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool Paint;
        /// <summary>
        /// trueなら、印刷レイヤを有効にします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool Print;
        /// <summary>
        /// ペン色情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short PenColor;
        /// <summary>
        /// ペン幅情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short PenWidth;
        /// <summary>
        /// ペン線種情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short PenPattern;
        /// <summary>
        /// ラウンドガイドのペン幅情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short SinglePenWidth;
        /// <summary>
        /// ラウンドガイドのペン線種情報です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short SinglePenPattern;
        /// <summary>
        /// 図面設計で上書きするペン色です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short OverridePenColor;
        /// <summary>
        /// 図面設計で上書きするペン幅です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short OverridePenWidth;
        /// <summary>
        /// 図面設計で上書きするペン線種です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short OverridePenPattern;
        /// <summary>
        /// 図面設計で上書きするラウンドガイドペン幅です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short OverrideSinglePenWidth;
        /// <summary>
        /// 図面設計で上書きするラウンドガイドペン線種です。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short OverrideSinglePenPattern;
        /// <summary>
        /// ラウンドガイドを有効にします。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool EnabledSinglePen;
        /// <summary>
        /// ポイント選択レイヤかどうか
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool SearchPoint;
        /// <summary>
        /// 指定色で検索を除外するかどうか
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public bool UseNotSearchColor;
        /// <summary>
        /// 指定色で検索を除外する時の色
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public short NotSearchColor;
        #endregion

        #region 機能
        /// <summary>
        /// レイヤ情報を初期値で設定します。
        /// </summary>
        /// <param name="external">trueなら外部参照レイヤとして設定します</param>
        /// <remarks>usage historyへ</remarks>
        public void Initialize(bool external)
        {
            // Resets every field except ID and EnabledSinglePen, so those two keep whatever they
            // held before the call. All four switches start on, and SetMask can later only turn
            // them off.
            this.Display = true;
            this.Search = true;
            this.Paint = true;
            this.Print = true;
            this.PenColor = 1;
            this.PenWidth = 1;
            this.PenPattern = 1;
            this.SinglePenWidth = 1;
            this.SinglePenPattern = 1;
            // The override fields start at zero, and SetDesign only ever writes positive values
            // into them. A zero here therefore means no design override has been recorded for that
            // attribute.
            this.OverridePenColor = 0;
            this.OverridePenWidth = 0;
            this.OverridePenPattern = 0;
            this.OverrideSinglePenWidth = 0;
            this.OverrideSinglePenPattern = 0;
            this.SearchPoint = false;
            // Internal layers always start with exclusion enabled and the fixed value 8. External
            // layers copy both values from Application.StaticSettings, so a later change to those
            // settings affects only external layers initialized afterwards.
            if (!external)
            {
                this.UseNotSearchColor = true;
                this.NotSearchColor = 8;
            }
            else
            {
                this.UseNotSearchColor = Application.StaticSettings.IsUseNonSearchColorExternal;
                this.NotSearchColor = Application.StaticSettings.NonSearchColorExternal;
            }
        }
        /// <summary>
        /// マスクレイヤの情報を取得します。
        /// </summary>
        public void SetMask(Mask mask)
        {
            // Each switch can be narrowed but never widened, because the mask is asked only while
            // the switch is still true. If Display is false, it stays false even when
            // mask.get_Display returns true. If Display is true, it becomes whatever the mask
            // returns for this ID, so ID must be set before this call.
            if (this.Display)
            {
                this.Display = mask.get_Display(this.ID);
            }
            if (this.Search)
            {
                this.Search = mask.get_Search(this.ID);
            }
            if (this.Print)
            {
                this.Print = mask.get_Print(this.ID);
            }
            if (this.Paint)
            {
                this.Paint = mask.get_Paint(this.ID);
            }
        }
        /// <summary>
        /// Layerインスタンスをコピーして、DrawLayerインスタンスを作成します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void SetLayer(Layer layer, bool external)
        {
            // Copies only the pen, round-guide and SearchPoint settings; ID, the four switches and
            // the override fields keep their values. Calling this after SetDesign would overwrite
            // the pen values SetDesign set, but not the overrides it recorded.
            this.PenColor = layer.PenColor;
            this.PenWidth = layer.PenWidth;
            this.PenPattern = layer.PenPattern;
            this.EnabledSinglePen = layer.EnabledSinglePen;
            this.SinglePenWidth = layer.SinglePenWidth;
            this.SinglePenPattern = layer.SinglePenPattern;
            this.SearchPoint = layer.SearchPoint;
            // For external layers, the exclusion settings from Initialize are left as they are.
            // For other layers, UseNotSearchColor is copied from the layer, and a stored color of
            // 0 falls back to Application.StaticSettings.NonSearchColor: 0 becomes that setting,
            // while 5 stays 5.
            if (!external)
            {
                this.UseNotSearchColor = layer.UseNotSearchColor;
                short col = layer.NotSearchColor;
                this.NotSearchColor = (col == 0 ? Application.StaticSettings.NonSearchColor : col);
            }
            return;
        }
        /// <summary>
        /// 図面設計の情報を適用します。
        /// </summary>
        /// <remarks>usage historyへ</remarks>
        public void SetDesign(PrintDesign pd)
        {
            // Each design value is applied only when it is positive; zero or a negative value
            // leaves the layer's own value in place. For example, PenColor 3 sets PenColor to 3,
            // and also sets OverridePenColor to 3 when OverrideOfColor is true. PenColor 0 changes
            // neither field.
            short col = pd.PenColor;
            if (col > 0)
            {
                this.PenColor = col;
                if (pd.OverrideOfColor)
                {
                    this.OverridePenColor = pd.PenColor;
                }
            }
            short width = pd.PenWidth;
            if (width > 0)
            {
                this.PenWidth = width;
                if (pd.OverrideOfWidth)
                {
                    this.OverridePenWidth = pd.PenWidth;
                }
            }
            short pattern = pd.PenPattern;
            if (pattern > 0)
            {
                this.PenPattern = pattern;
                if (pd.OverrideOfPattern)
                {
                    this.OverridePenPattern = pd.PenPattern;
                }
            }
            // The round-guide width and pattern are governed by the same OverrideOfWidth and
            // OverrideOfPattern flags as the main pen, so one flag decides the override for both
            // pens.
            short singleWidth = pd.SinglePenWidth;
            if (singleWidth > 0)
            {
                this.SinglePenWidth = singleWidth;
                if (pd.OverrideOfWidth)
                {
                    this.OverrideSinglePenWidth = pd.SinglePenWidth;
                }
            }
            short singlePattern = pd.SinglePenPattern;
            if (singlePattern > 0)
            {
                this.SinglePenPattern = singlePattern;
                if (pd.OverrideOfPattern)
                {
                    this.OverrideSinglePenPattern = pd.SinglePenPattern;
                }
            }
        }
        #endregion
    }
}
