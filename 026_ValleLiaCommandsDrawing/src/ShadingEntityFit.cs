/*
 * Fits the shading view to one entity's "BasePoint" parameter. OnInitialize opens the shading
 * form, takes the entity from args[1] or else from the first selected entity, and parses that
 * parameter into a point. It returns false if any of these steps yields nothing. OnStart clears
 * the operation message, calls ShadingPanelEntityFit with the point and ends the command.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;


namespace ValleLia.Commands.Drawing
{
	public class ShadingEntityFit : Command
	{
        Point point;

        public ShadingEntityFit()
        {
		}

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            Application.MainForm.OnCommand("Main.ShadingForm"); // マウス操作同等

            DbEntity entity = null;
            // An ID argument takes priority over the selection, and only the first selected entity
            // is used.
            if (args.Length >= 2)
            {
                entity = FindEntity(StringConvert.ToUInt32(args[1]));
            }
            else if (selectEntity.Count > 0)
            {
                entity = selectEntity[0].Entity;
            }

            string str = null;
            // Initialization fails when no entity is found or it has no BasePoint parameter,
            // leaving point unset.
            if (entity != null && entity.GetParameter("BasePoint", ref str) == true)
            {
                Point pt = Point.Parse(str);
                point = pt;
                return true;
            }

            return false;
        }

        public override void OnStart()
        {
            this.OperationMessage = "";
            ShadingPanelEntityFit(point, 1000, true);
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
	}
}
