/*
 * Deletes one named text line from a route information text in a single step, without user input.
 * OnInitialize requires args[1] to be "TrackerInfo" when it is present, reads the entity ID from
 * args[2] and the line name from args[3], and finds the matching RouteInfomationText in the
 * selection. OnStart then deletes the line, flushes and ends the command at once.
 */
namespace ValleLia.Commands.Facility
{
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Primitives;

    /// <summary>
    /// [コマンドパネル]ルート情報の文字高さの記入の記入個所削除
    /// </summary>
    public class RouteInfomationModifyPieceDelete : Command
    {
        /// <summary>
        /// 配線ルート情報
        /// </summary>
        private RouteInfomationText routeText;

        /// <summary>
        /// 記入個所
        /// </summary>
        private string name;

        /// <summary>
        /// データを初期化します(引数あり)
        /// </summary>
        /// <param name="cmd">コマンド</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択要素</param>
        /// <returns>初期化成功ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // With fewer than two arguments this check is skipped, but fewer than four still fail
            // at the final return.
            if (args.Length >= 2)
            {
                if (args[1] != "TrackerInfo")
                {
                    global::System.GC.KeepAlive(this);
                    return false;
                }
            }

            if (args.Length >= 4)
            {
                // 配線ルート情報を検索する。
                this.routeText = null;
                uint id = 0;
                // A non-numeric ID leaves routeText null and initialization fails. If IDs repeat,
                // the first matching text is used.
                if (uint.TryParse(args[2], out id))
                {
                    var entities = selectEntity.GetEntities();
                    foreach (DbEntity entity in entities)
                    {
                        var rt = entity as RouteInfomationText;
                        if (rt != null)
                        {
                            if (rt.ID == id)
                            {
                                this.routeText = rt;
                                break;
                            }
                        }
                    }
                }

                if (this.routeText == null)
                {
                    return false;
                }

                // 記入個所
                this.name = args[3];
                return true;
            }

            return false;
        }

        public override void OnStart()
        {
            // テキスト行を削除する
            this.routeText.DeleteTextLine(this.name);
            // Flushing right after the deletion commits it before the command ends.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }

        public override void OnEnd()
        {
        }
    }
}
