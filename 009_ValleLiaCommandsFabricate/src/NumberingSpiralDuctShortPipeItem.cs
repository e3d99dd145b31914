/*
 * Represents a spiral duct short pipe as a straight counting item. Its abbreviation, which is also
 * its name, is a translated base label. Flange and thickness notes are added in parentheses
 * according to the ShortPipe's InnerFlange and T16 flags.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// スパイラルダクトのショートパイプの集計アイテムクラス
    /// </summary>
    public class NumberingSpiralDuctShortPipeItem : NumberingSpiralDuctStraightItem
    {
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctShortPipeItem Create(Database database, EntityKey entityKey)
        {
            // A key that is not a FacilityEntity gives null. The entity does not have to be a
            // ShortPipe here.
            FacilityEntity entity = database.FindEntity(entityKey) as FacilityEntity;
            if (entity == null)
            {
                return null;
            }
            NumberingSpiralDuctShortPipeItem newItem = new NumberingSpiralDuctShortPipeItem();
            newItem.sourceEntity = entity;
            return newItem;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                // The name is the abbreviation.
                return Abbreviation;
            }
        }

        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                // A FacilityEntity that is not a ShortPipe gets an empty abbreviation, so the
                // casts below are never attempted.
                if (!(sourceEntity is ShortPipe))
                {
                    return string.Empty;
                }
                FacilityEntity shortPipeEntity = sourceEntity;
                // This cast holds because of the type test above.
                ShortPipe shortPipe = (ShortPipe)shortPipeEntity;
                // The base label is the translation looked up for the parts ID under the short
                // pipe key.
                string text = shortPipeEntity.GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");
                // Four cases. Inner flange with T16 adds flange and thickness, inner flange alone
                // adds flange, T16 alone adds thickness, and neither leaves the label unchanged.
                if (shortPipe.InnerFlange)
                {
                    if (shortPipe.T16)
                    {
                        // The T16 thickness is formatted with double.ToString, so the current
                        // culture sets the decimal separator.
                        double t = shortPipe.GetDuctThicknessT16();
                        string tag = "内フランジ";
                        // For example, label L with thickness 0.5 becomes L(内フランジ・t0.5).
                        text += string.Format("({0}・t" + t.ToString() + ")", tag);
                    }
                    else
                    {
                        text += string.Format("({0})", "内フランジ");
                    }
                }
                else
                {
                    if (shortPipe.T16)
                    {
                        double t = shortPipe.GetDuctThicknessT16();
                        // Without an inner flange, label L and thickness 0.5 give L(t0.5).
                        text += "(t" + t.ToString() + ")";
                    }
                }
                // When both flags are false, the label is returned without any suffix.
                return text;
            }
        }
    }
}
