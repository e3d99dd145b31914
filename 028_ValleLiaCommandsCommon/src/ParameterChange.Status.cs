using System.Collections.Generic;

namespace ValleLia.Commands.Common
{
    public partial class ParameterChange
    {
        /// <summary>
        /// The command on the entity tree's selection is offered only while the tree has entities
        /// selected (OnInitialize reads the same list).
        /// </summary>
        private static bool EnableCommandByEntityTreeSelectEntityIDs(Databases.Database database, string[] args)
        {
            var document = (database != null) ? database.Document as ValleLia.Drawing.Document : null;
            if (document == null || document.EntityTreePanel == null)
            {
                return false;
            }
            List<uint> ids = document.EntityTreePanel.GetSelectedEntitiesOnDataGridView();
            return ids != null && ids.Count > 0;
        }
    }
}
