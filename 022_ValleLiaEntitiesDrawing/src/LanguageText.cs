/*
 * Groups fixed interface text by feature in nested classes. Each nested class holds only const
 * strings, so code reads them through the class name and no instance carries any state.
 */
namespace ValleLia.Entities.Drawing {
    public class LanguageText {
        public LanguageText() {
        }

        public class Sample {
            public const string Message01 = "空文字は設定できません/";

            public Sample() {
            }
        }

        public class SectionViewMark {
            public const string SubParameter = " (自動)";

            public SectionViewMark() {
            }
        }

        public class Interference {
            public const string Text01 = "干渉位置(離隔距離)";
            public const string Text02 = "干渉位置";

            public Interference() {
            }
        }
    }
}
