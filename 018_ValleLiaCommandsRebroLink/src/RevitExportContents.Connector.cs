using System;
using System.Collections.Generic;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.RebroLink
{
    public partial class RevitExportContents
    {
        /// <summary>
        /// The link connector of a chained item: a new connector ID, its kind and size from the
        /// item's size, its point and direction, and the system of the entity's purpose and
        /// container when one has been added (0 otherwise). Wedge items are numbered like the others.
        /// </summary>
        private RebroLinkForRevit.Documents.RevitConnector CreateRevitConnector(FacilityEntity fEntity, ChainedItem chainedItem, bool isWedge)
        {
            RebroLinkForRevit.Documents.RevitConnector revitConnector = new RebroLinkForRevit.Documents.RevitConnector();
            revitConnector.ID = this.GetNewConnectorGuid(chainedItem);
            revitConnector.Type = this.GetConnectorType(chainedItem);
            revitConnector.Size = this.GetConnectorSize(chainedItem);
            revitConnector.Point = chainedItem.Point;
            revitConnector.Vector = chainedItem.Vector;

            Purpose purpose = fEntity.GetPurpose();
            Container container = fEntity.GetContainer();
            if (purpose != null && container != null)
            {
                RebroLinkForRevit.Documents.RevitMEPSystem mepSystem = null;
                if (this.systemsDictionary.TryGetValue(purpose.ExternalID + @"\" + purpose.ID + @"\" + container.ID, out mepSystem))
                {
                    revitConnector.MEPSystemID = mepSystem.ID;
                }
            }
            return revitConnector;
        }

        /// <summary>
        /// Adds the geometry of each primitive to the parts, as RevitExportGeometry converts it.
        /// The primitives already hold the connector symbols when isConnectors was asked of
        /// RevitExportPartsCache.GetEntityPrimitives.
        /// </summary>
        private void AddElement_GetRevitParts_CreatePrimitive(RebroLinkForRevit.Documents.RevitParts revitParts,
            ValleLia.Primitives.Primitives primitives, ValleLia.Math.Point normal, ValleLia.Math.Point vector,
            bool isConnectors, bool isHoleFillPipe)
        {
            if (primitives == null)
                return;

            foreach (ValleLia.Primitives.Primitive primitive in primitives.Values)
            {
                RebroLinkForRevit.Geometries.RevitGeometries geometries =
                    RevitExportGeometry.Create(primitive, this.divideSetting, this.commandExport, this.exportSettings);
                if (geometries != null)
                {
                    revitParts.Geometries.AddRange(geometries);
                }
            }
        }
    }
}
