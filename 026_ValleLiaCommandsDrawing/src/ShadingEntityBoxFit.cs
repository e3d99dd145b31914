/*
 * Collects the bounding boxes of entities named in the arguments or, failing that, of the current
 * selection, and fits the shading view to them. OnInitialize may open the shading form, then
 * builds a key list and turns each found entity into a box, shifted by its external base point
 * when it is external. OnStart passes the stored boxes to ShadingPanelEntityFit and ends the
 * command. Initialization returns true even when no box was collected.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	public class ShadingEntityBoxFit : Command
	{
        List<Box> boundingBoxes;

        public ShadingEntityBoxFit()
        {
		}

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // When args[1] parses as true, the shading form is opened before fitting.
            if (args.Length >= 2 && StringConvert.ToBoolean(args[1]))
            {
                Application.MainForm.OnCommand("Main.ShadingForm"); // マウス操作同等
            }

            EntityKeys keys = new EntityKeys();
            if (args.Length >= 3)
            {
                // From index 2 the arguments are read as source-ID/entity-ID pairs, with i
                // advanced twice per pass: with five arguments, indices 2 and 3 form one key and
                // index 4 is skipped because the loop stops before Length - 1. With exactly three
                // arguments no key is read and the selection is not used either.
                for (int i = 2; i < args.Length - 1; i++)
                {
                    uint sourceID = StringConvert.ToUInt32(args[i++]);
                    uint entityID = StringConvert.ToUInt32(args[i]);
                    EntityKey key = new EntityKey(sourceID, entityID);
                    keys.Add(key);
                }
            }
            else if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    DbEntity dbEntity = selectEntity[i].Entity;
                    DbEntity re = selectEntity[i].Entity;
                    // Both variables hold the same selected entity, so the key pairs its
                    // ExternalID with its own ID.
                    EntityKey key = new EntityKey(dbEntity.ExternalID, re.ID);
                    keys.Add(key);
                }
            }

            boundingBoxes = new List<Box>();
            foreach (EntityKey key in keys)
            {
                // A key whose entity can't be found adds no box.
                DbEntity entity = FindEntity(key.ExternalID, key.EntityID);
                if (entity != null)
                {
                    Box box = entity.GetBoundingBox();
                    if (entity.IsExternal == true)
                    {
                        Point offset = entity.ExternalBasePoint;
                        box += offset;
                    }
                    boundingBoxes.Add(box);
                } 
            }

            ReSelectOnEnd = true;
            
            return true;
        }

        public override void OnStart()
        {
            // The boxes are passed with the fixed values 500 and false, where ShadingEntityFit
            // passes 1000 and true.
            ShadingPanelEntityFit(boundingBoxes.ToArray(), 500, false);
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
	}
}
