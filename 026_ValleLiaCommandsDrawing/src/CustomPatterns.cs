/*
 * Command that opens the custom line pattern list dialog. On OK it writes the dialog's list into
 * the drawing's custom pattern entity, creating that entity when none exists, and then ends.
 */
namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 拡張線種を作成
	/// </summary>
	public class CustomPatterns : Command
	{
		public CustomPatterns()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "拡張線種を作成します";

			CustomPatternsDialog dialog = new CustomPatternsDialog();
			dialog.RestoreDialogState();

			dialog.Patterns = Patterns.Patterns;
			// The dialog edits the result of Clone(), and only the OK branch stores that list in
			// the entity.
			dialog.CustomPatterns = Patterns.CustomPatterns.Clone();

			if (ValleLia.Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK) {
				ValleLia.Entities.Drawing.CustomPatterns entity = (ValleLia.Entities.Drawing.CustomPatterns)FindEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
				if (entity == null) {
					entity = (ValleLia.Entities.Drawing.CustomPatterns)CreateEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
				}
				entity.Set(dialog.CustomPatterns);

				FlushUpdateEntities();
			}
			// The dialog state is saved whether the dialog closed with OK or not.
			dialog.SaveDialogState();

			CommandEnd();
		}
	}
}
