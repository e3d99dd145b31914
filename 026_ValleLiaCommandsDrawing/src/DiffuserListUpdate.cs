/*
 * Refreshes the content of selected diffuser-list charts. The command can be started only with a
 * non-empty selection, because OnInitialize returns false otherwise, and it accepts only
 * DiffuserList1 or DiffuserList2 entities. When the selection changes, each chart first re-links
 * rooms if AutoInputOfRoomName is set and then updates its text. After that the view is
 * invalidated, updates are flushed and the selection is cleared.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public class DiffuserListUpdate : Command
    {
        SelectEntity selectEntity = null;

        public DiffuserListUpdate()
        : base()
        {
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Uses `is`, so derived types enable the command here, unlike the exact type check in
            // OnSelectingEntity.
            status.Exists = true;
            status.Enabled = false;
            for(int i = 0; i < selectEntity.Count;i++)
            {
                if(selectEntity[i].Entity is DiffuserList1)
                {
                    status.Enabled = true;
                    break;
                }
                else if(selectEntity[i].Entity is DiffuserList2)
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An empty selection makes initialization fail; otherwise ObjectStart is set to true.
            var result = ObjectStart = selectEntity.Count > 0;
            if(!result)
            {
                return false;
            }

            this.selectEntity = selectEntity;

            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "内容を更新する制気口リストを指定します";
            SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            this.selectEntity.Clear();
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            if(entity.GetType() != typeof(DiffuserList1) && entity.GetType() != typeof(DiffuserList2))
            {
                return false;
            }

            return true;
        }

        public override void OnSelectChangedEntity()
        {
            if(this.selectEntity.Count > 0)
            {
                foreach(var pair in this.selectEntity.GetEntities())
                {
                    var entity = pair;
                    if(entity is DiffuserList1 chart1)
                    {
                        // When room names are entered automatically, the room links are refreshed
                        // before UpdateText runs.
                        if(chart1.AutoInputOfRoomName)
                        {
                            chart1.UpdateLinkToRooms();
                        }

                        chart1.UpdateText();
                    }

                    if(entity is DiffuserList2 chart2)
                    {
                        if(chart2.AutoInputOfRoomName)
                        {
                            chart2.UpdateLinkToRooms();
                        }

                        chart2.UpdateText();
                    }
                }

                Invalidate();
                FlushUpdateEntities();
                this.selectEntity.Clear();
                // Ends the command only when ObjectStart is set; after a successful OnInitialize
                // that flag is always true.
                if(ObjectStart)
                {
                    CommandEnd();
                }
            }
        }
    }
}
