/*
 * Both properties follow the same chain: the database's simulation document of one classification,
 * then its selected system, then that system's calculation set. Any missing step or wrong type
 * gives null, so callers must check the result.
 */
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// 選択中の持ち上げ高さ系統の計算セット（系統が選ばれていなければnull）。
        /// The set is the system's own, so interval changes made on it stay in the system.
        /// </summary>
        protected LiftingHeightSet CurrentLiftingHeightSet
        {
            get
            {
                // The as-casts turn a document or system of another type into null instead of
                // throwing.
                SimulationDocumentLiftingHeight document = this.database.get_SimulationDocument(SimulationClassification.LiftingHeight) as SimulationDocumentLiftingHeight;
                SimulationSystemLiftingHeight system = document != null ? document.SelectedSystem as SimulationSystemLiftingHeight : null;
                return system != null ? system.GetLiftingHeightSet() : null;
            }
        }

        /// <summary>
        /// 選択中の静圧系統の計算セット（系統が選ばれていなければnull）。
        /// </summary>
        protected StaticPressureSet CurrentStaticPressureSet
        {
            get
            {
                SimulationDocumentStaticPressure document = this.database.get_SimulationDocument(SimulationClassification.StaticPressure) as SimulationDocumentStaticPressure;
                SimulationSystemStaticPressure system = document != null ? document.SelectedSystem as SimulationSystemStaticPressure : null;
                return system != null ? system.GetStaticPressureSet() : null;
            }
        }
    }
}
