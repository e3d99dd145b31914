/*
 * Lets the user pick the tab color of one layout sheet. The layout id and an optional screen point
 * come from the arguments, and the point is used to place the color dialog. The color is written
 * only on OK, after which the updates are flushed.
 */
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>タブ色変更コマンド</summary>
    public class LayoutTabColor : Command
    {
        private uint id;
        private bool selectColor;
        private uint color;
        private System.Drawing.Point point;

        /// <summary>コマンドライン文字列が入力されコマンドが起動された時に呼び出されます</summary>
        /// <param name="cmd">入力された文字列</param>
        /// <param name="args">省略区切りの配列化された文字列（メニューからによる起動ではcmdと同等のものが帰って来ます）</param>
        /// <param name="selectEntity">選択したエンティティ</param>
        /// <returns>成功した時はtrue。失敗した時はfalseを戻してコマンドを終了します</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            selectEntity.Clear();
            this.id = 0;
            // Returns false for a missing or zero id, which ends the command.
            if (args.Length >= 2) this.id = StringConvert.ToUInt32(args[1]);
            if (args.Length >= 4) 
            {
                this.point.X = StringConvert.ToInt32(args[2]);
                this.point.Y = StringConvert.ToInt32(args[3]);
            }
            return this.id != 0;
        }

        /// <summary>ユーザーによる入力を開始します</summary>
        public override void OnStart()
        {
            Layout sheet = this.FindEntity(this.id) as Layout;
            if (sheet != null)
            {
                LayoutTabColorDialog dialog = new LayoutTabColorDialog();
                dialog.SelectedColor = sheet.TabColor;
                // Places the dialog using the point from args[2] and args[3]. If those arguments
                // are absent, point is left as it was.
                dialog.CalcBounds(this.point);
                if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
                {
                    // The color is written and flushed only on OK.
                    sheet.TabColor = dialog.SelectedColor;
                    this.FlushUpdateEntities();
                }
            }
            // Reached on every path, including cancel and a missing layout.
            this.CommandEnd();
        }

    }
}
