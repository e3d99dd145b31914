/*
 * Holds fixed Japanese message texts, nested under LanguageText as Container, for failures when
 * connecting, joining, avoiding, splitting or merging routes, inserting fittings into a route, and
 * creating a box or paddle plate on a short duct.
 */
namespace ValleLia.Entities.Facility
{
    public partial class LanguageText
    {
        public class Container
        {
            public const string Message01 = "部材または材料サブセットがないため、接続できません";
            public const string Error01 = "ルートを結合すると機器器具と接続が外れるため、結合できません。ルートの角度が補整できませんでした。";
            public const string Error02 = "ルートを接続すると機器器具と接続が外れるため、接続できません。ルートの角度が補整できませんでした。";
            public const string Error03 = "部材を変更できませんでした。";
            public const string Error04 = "回避できません。";
            public const string Error05 = "機器器具又は竪ルートや傾斜のあるルートと接続しているため回避できません。";
            public const string Error06 = "干渉範囲に分岐や移動しないルートがあるため回避できません。";
            /// <summary>
            /// Error07 to Error09 cover splitting an elbow: curvature that cannot be kept, a flange
            /// position that cannot be kept, and an angle larger than the source elbow's.
            /// </summary>
            public const string Error07 = "曲率が維持できないため、分割できません。";
            public const string Error08 = "フランジ位置が維持できないため、分割できません。";
            public const string Error09 = "分割元のエルボより大きい角度が入力されています。";
            public const string Error10 = "統合できない形状の要素が選択されました。";
            public const string Error11 = "角度の合計が135度より大きいため、統合できません。";
            public const string Error12 = "選択されている継手は、ルートに挿入できません。";
            public const string Error13 = "ダクトが短いためボックス・羽子板を作成できません。";
        }
    }
}
