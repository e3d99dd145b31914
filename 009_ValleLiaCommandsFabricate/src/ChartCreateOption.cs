/*
 * Holds public flags that control how a chart is drawn, with two derived checks: whether any
 * dotted-line flag is on, and which dotted-line flag applies to a given facility entity by its
 * kind. Copy transfers every flag from another instance.
 */
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 帳票作成オプションのクラスです。
    /// </summary>
    public class ChartCreateOption
    {
        /// <summary>
        /// 同一ブロック上書き作成の有無です。
        /// </summary>
        public bool IsOverwriteSameBlock;

        /// <summary>
        /// 保安対象表示の有無です。
        /// </summary>
        public bool IsDisplayInsulation;

        /// <summary>
        /// ルート図示線の有無です。
        /// </summary>
        public bool IsRouteDottedLine;

        /// <summary>
        /// 継手単品図示線の有無です。
        /// </summary>
        public bool IsJointDottedLine;

        /// <summary>
        /// ユーザーパーツ図示線の有無です。
        /// </summary>
        public bool IsUserPartDottedLine;

        /// <summary>
        /// 機器図示線の有無です。
        /// </summary>
        public bool IsMachineDottedLine;

        /// <summary>
        /// 長さ全長図示の有無です。
        /// </summary>
        public bool IsMeasureSideNote;

        /// <summary>
        /// 継手寸法表示の有無です。
        /// </summary>
        public bool IsJointSideNote;

        /// <summary>
        /// 後のエンティティまで図示線が出るかを取得します。
        /// </summary>
        /// <returns>後のエンティティまで図示線が出る場合は true、それ以外は false。</returns>
        public bool IsVisibleNextEntityDottedLine
        {
            get
            {
                // True when at least one of the four dotted-line flags is set. The overwrite,
                // insulation and side-note flags play no part here.
                return IsRouteDottedLine || IsJointDottedLine || IsUserPartDottedLine || IsMachineDottedLine;
            }
        }

        /// <summary>
        /// 指定したエンティティの図示線を出すかどうかを取得します。
        /// </summary>
        /// <param name="facilityEntity">設備エンティティです。</param>
        /// <returns>図示線を出す場合は true、それ以外は false。</returns>
        public bool IsVisibleDottedLine(FacilityEntity facilityEntity)
        {
            // The tests run in order and the first match decides, so a UserPart gets
            // IsUserPartDottedLine even if its entity type would also pass the route or other
            // checks.
            if (facilityEntity is UserPart)
            {
                return IsUserPartDottedLine;
            }
            else if (facilityEntity is Machine)
            {
                return IsMachineDottedLine;
            }
            else if (NumberingUtility.IsPipeRoute(facilityEntity.EntityType) ||
                NumberingUtility.IsRectDuctRoute(facilityEntity.EntityType) ||
                NumberingUtility.IsSpiralDuctRoute(facilityEntity.EntityType))
            {
                // All three route checks share IsRouteDottedLine.
                return IsRouteDottedLine;
            }
            else if (NumberingUtility.IsPipeOther(facilityEntity.EntityType) ||
                NumberingUtility.IsRectDuctOther(facilityEntity.EntityType) ||
                NumberingUtility.IsSpiralDuctOther(facilityEntity.EntityType))
            {
                return IsJointDottedLine;
            }
            else
            {
                // An entity matching none of the categories always gets a dotted line, whatever
                // the flags. A null entity fails both is tests and then throws
                // NullReferenceException at EntityType.
                return true;
            }
        }

        /// <summary>
        /// 複製を作成します。
        /// </summary>
        /// <param name="option">コピー元です。</param>
        public virtual void Copy(ChartCreateOption option)
        {
            // The eight fields are copied one by one, so a field added to this class must also be
            // added here, or copies keep their old value for it. A null option throws
            // NullReferenceException.
            IsOverwriteSameBlock = option.IsOverwriteSameBlock;
            IsDisplayInsulation = option.IsDisplayInsulation;
            IsRouteDottedLine = option.IsRouteDottedLine;
            IsJointDottedLine = option.IsJointDottedLine;
            IsUserPartDottedLine = option.IsUserPartDottedLine;
            IsMachineDottedLine = option.IsMachineDottedLine;
            IsMeasureSideNote = option.IsMeasureSideNote;
            IsJointSideNote = option.IsJointSideNote;
        }
    }
}
