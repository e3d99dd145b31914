/*
 * Supplies a radio button that turns on visual-style back color when it is constructed and uses a
 * designer that hides that property from the property grid. It also adds a NoFocus property that
 * toggles the Selectable control style.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// デザイナ処理
    /// 背景色の適用プロパティを非表示とするため
    /// </summary>
    public class RadioButtonDesigner : ControlDesigner
    {
        /// <summary>コンストラクタ</summary>
        public RadioButtonDesigner() : base()
        {
        }

        /// <summary>
        /// プロパティが作成された直後に呼び出され、フィルタ処理されたディクショナリ キーの一覧を表す IDictionary を調整できます。
        /// </summary>
        /// <param name="Properties">
        /// 　プロパティを表す空の IDictionary。Hashtable を使用して、プロパティを挿入または取得することをお勧めしますが、Hashtable だけに制限されません。
        /// </param>
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
            // Base filtering runs first, so the removal acts on the finished property set;
            // removing a key that is not present leaves the dictionary unchanged.
            base.PostFilterProperties(Properties);
            // 説明
            // 背景色の適用プロパティを非表示とするため

            Properties.Remove("UseVisualStyleBackColor");
        }
    }

    /// <summary>
    /// ラジオボタン
    /// </summary>
    /// <remarks>
    /// UserControlを継承したクラスでないと、デザイナ用のカスタマイズできないため、
    /// カスタマイズを実施したプロパティが含まれる場合は、先ずこのクラスから派生してください。
    /// </remarks>
    [Designer(typeof(RadioButtonDesigner))]
    public class RadioButton : System.Windows.Forms.RadioButton
    {
        /// <summary>コンストラクタ</summary>
        public RadioButton()
        {
            try
            {
                this.UseVisualStyleBackColor = true;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>フォーカスを受け取らないようにするか取得、設定します。</summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("フォーカスを受け取らないよにするか取得、設定します。")]
        [Category("1.フォーカス")]
        public bool NoFocus
        {
            get
            {
                // Inverted: the default Selectable style yields false, which matches
                // DefaultValue(false). Setting true clears Selectable, so the button stops taking
                // focus.
                return !GetStyle(ControlStyles.Selectable);
            }
            set
            {
                bool bValue = !value;
                SetStyle(ControlStyles.Selectable, bValue);
            }
        }
    }
}
