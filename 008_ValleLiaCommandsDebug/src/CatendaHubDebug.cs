/*
 * Creates a batch of test topics on an issue board through CatendaHubClient, and gives each topic
 * a viewpoint and a comment. OnInitialize sets the inclusive index range. OnStart checks the
 * client's token, asks for a snapshot image, sets the board, user and camera fields, then calls
 * TopicCreate once per index. TopicCreate chains CreateTopic, CreateViewpoint and CreateComment.
 * Each of these blocks on its async call, logs any exception through Message.Debug and passes the
 * created ids on to the next step. All of them read the fields set in OnStart, so those fields
 * must be set before the loop starts.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Web;
using ValleLia.Web.CatendaHub;
using static ValleLia.Application;
using Image = System.Drawing.Image;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.Debug
{
    public class CatendaHubDebug : Command
    {
        /// <summary>
        /// Assigned from ServiceManager in OnStart; the three create methods call through it, so
        /// they only work after OnStart has set it.
        /// </summary>
        private CatendaHubClient catendaHubClient;
        /// <summary>
        /// Board and user used for every topic, viewpoint and comment request; both are assigned in
        /// OnStart just before the creation loop.
        /// </summary>
        private string currentIssueBoardID;
        private string userId;

        /// <summary>
        /// Snapshot loaded once from the chosen file and attached to every viewpoint created in the
        /// loop.
        /// </summary>
        Image addImage;

        /// <summary>
        /// Camera position passed, together with direction and upDirection, to the perspective
        /// camera of each viewpoint.
        /// </summary>
        private ValleLia.Math.Point point;

        /// <summary>
        /// 視線方向
        /// </summary>
        private ValleLia.Math.Point direction;

        /// <summary>
        /// 見上げベクトル
        /// </summary>
        private ValleLia.Math.Point upDirection;

        /// <summary>
        /// BCFのGUID
        /// </summary>
        private string guid;

        /// <summary>
        /// Inclusive range of indices to create; each index becomes a topic title, so the default 0
        /// to 100 creates 101 topics.
        /// </summary>
        int start;
        int end;

        /// <summary>
        /// コマンド初期化処理
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();

            // The defaults hold unless more than four command tokens are given; then tokens 3 and
            // 4 replace them, e.g. cmd[3] "10" and cmd[4] "12" create topics 10, 11 and 12.
            start = 0;
            end = 100;
            if (cmd.Length > 4)
            {
                start = ValleLia.Math.StringConvert.ToInt32(cmd[3]);
                end = ValleLia.Math.StringConvert.ToInt32(cmd[4]);
            }

            return true;
        }

        /// <summary>
        /// コマンド開始処理
        /// </summary>
        public override void OnStart()
        {
            catendaHubClient = ServiceManager.GetService<CatendaHubClient>(Application.Parameters);

            // The token comes from a fresh source that is never cancelled, and .Result blocks
            // until validation finishes.
            var cancellationToken = new CancellationTokenSource().Token;
            var result = catendaHubClient.ValidateTokenAsync(cancellationToken).Result;
            // A failed token check ends the command before any dialog opens or any request is
            // sent.
            if (!(result))
            {
                CommandEnd();
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            String directoryListKey = "Cmd.Drawing.AddSnapshotFolderFotCatendaHub";
            dialog.InitialDirectory = Application.Parameters.GetDirectory(directoryListKey);
            dialog.RestoreDirectory = true;
            dialog.Title = "ファイルを開く";
            dialog.Filter = "画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png";

            // Loading the image and the whole creation loop happen only when the user confirms a
            // file.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                addImage = Application.Tools.CreateImage(dialog.FileName);

                currentIssueBoardID = "YOUR_ISSUE_BOARD_ID";
                userId = "YOUR_USER_ID";

                point = new ValleLia.Math.Point(67068.52, -20621.28, 50321.12);
                // Direction and up vector are both unit length and perpendicular: their dot
                // product is 0.2357 + 0.2357 - 0.4714 = 0.
                direction = new ValleLia.Math.Point(-0.5773503, 0.5773503, -0.5773503);
                upDirection = new ValleLia.Math.Point(-0.4082482, 0.4082482, 0.8164965);

                // Runs one index at a time, because each TopicCreate blocks on its requests; a
                // failure for one index does not stop the later ones.
                for (int i = start; i <= end; i++)
                {
                    TopicCreate(i);
                }

                CommandEnd();
            }
        }

        /// <summary>
        /// Builds one Warning topic titled with the index and assigned to and requested by userId,
        /// then adds a viewpoint with the shared snapshot and camera and a comment linked to that
        /// viewpoint.
        /// </summary>
        private void TopicCreate(int i)
        {
            var topicArgument = new CatendaHubTopicArgument();
            topicArgument.Title = i.ToString();
            topicArgument.Description = "大量のトピックテスト";
            topicArgument.Status = "Open";
            topicArgument.Type = "Warning";
            topicArgument.AssignedUser = userId;
            topicArgument.RequestedUser = userId;
            var label = "大量のトピックテスト";
            topicArgument.Labels.Add(label);

            // トピックを作成
            var topicId = CreateTopic(topicArgument);
            // Without a topic id there is nothing to attach a viewpoint or comment to, so this
            // index is skipped.
            if (String.IsNullOrEmpty(topicId))
            {
                return;
            }

            var comment = "テスト";
            var viewpointArgument = new CatendaHubViewpointArgument();
            viewpointArgument.Snapshot = addImage;
            viewpointArgument.PerspectiveCamera = CatendaHubPerspectiveCamera.Create(point, direction, upDirection);

            // ビューポイントを作成
            var viewpointId = CreateViewpoint(viewpointArgument, topicId);
            // Runs even when CreateViewpoint returned null, and passes that null as the viewpoint
            // id.
            CreateComment(comment, viewpointId, topicId);
        }

        /// <summary>
        /// トピック作成
        /// </summary>
        /// <param name="topicArgument"></param>
        /// <returns></returns>
        private string CreateTopic(CatendaHubTopicArgument topicArgument)
        {
            // No cancellation is possible; task.Wait blocks until the service answers or fails.
            var cancellationToken = CancellationToken.None;
            var task = catendaHubClient.CreateTopicAsync(currentIssueBoardID, topicArgument, cancellationToken);
            try
            {
                // Wait rethrows a failed task's error wrapped in an AggregateException; the catch
                // logs it and the method returns null.
                task.Wait();
                var result = task.Result;
                return result.Id;
            }
            catch (Exception e)
            {
                Message.Debug(e.ToString());
            }

            return null;
        }

        /// <summary>
        /// ビューポイントの作成
        /// </summary>
        /// <param name="viewpointArgument"></param>
        /// <param name="topicId"></param>
        /// <returns></returns>
        private string CreateViewpoint(
            CatendaHubViewpointArgument viewpointArgument,
            string topicId)
        {
            // Same blocking pattern as CreateTopic: returns the new viewpoint's id, or null after
            // logging a failure.
            var cancellationToken = CancellationToken.None;
            var task = catendaHubClient.CreateViewpointAsync(currentIssueBoardID, topicId, viewpointArgument, cancellationToken);
            try
            {
                task.Wait();
                var result = task.Result;
                return result.Id;
            }
            catch (Exception e)
            {
                Message.Debug(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// コメントを作成
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="viewpointId"></param>
        /// <param name="topicId"></param>
        private void CreateComment(
            string comment,
            string viewpointId,
            string topicId)
        {
            var cancellationToken = CancellationToken.None;
            // The returned result is never read; a failed call is only logged.
            var task = catendaHubClient.CreateCommentAsync(currentIssueBoardID, topicId, comment, viewpointId, cancellationToken);
            try
            {
                task.Wait();
                var result = task.Result;
            }
            catch (Exception e)
            {
                Message.Debug(e.ToString());
            }
        }

        /// <summary>
        /// コマンド終了処理
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// モード切替処理
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// コマンド決定処理
        /// </summary>
        public override void OnEnter()
        {
            // Confirming just ends the command, because all the work happens in OnStart.
            CommandEnd();
        }

        /// <summary>
        /// 決定処理可否取得処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>元に戻す処理</summary>
        public override void OnBack()
        {
        }

        /// <summary>元に戻す処理可否取得処理</summary>
        /// <param name="status">コマンドステータスを返す</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
    }
}
