/*
 * Re-sends every linkage named with the "TextLink" prefix on RouteInfomationText and Text
 * entities, so each entity gets its linked target again. Then it flushes the updated entities and
 * ends the command, all within OnStart.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 文字列情報をリンクする
	/// </summary>
	public class UpdateTextLink : Command
	{
		/// <summary>
		///UpdateLink
		/// </summary>
		public UpdateTextLink()
		{
		}

		#region OnInitialize(cmd,args) : 初期化
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド文字列</param>
		/// <param name="args">文字列配列</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return (true);
		}
		#endregion

		#region 実行サイクル

		#region OnStart() : 開始処理
		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			// Both entity types are gathered into one set; when the first type yields null, the
			// Text set is used alone.
			DbEntities entities = FindEntities(typeof(RouteInfomationText));

			if (entities != null)
			{
				entities.Add(FindEntities(typeof(Text)));
			}
			else
			{
				entities = FindEntities(typeof(Text));
			}

			if (entities != null && entities.Count > 0)
			{
				foreach (DbEntity entity in entities.Values)
				{
					for (int i = 0; i < entity.CountLinkageItem(); ++i)
					{
						LinkageItem item = entity.GetLinkageItem(i);
						// The prefix test matches any linkage name that begins with "TextLink",
						// not only that exact name.
						if (item.Name.StartsWith("TextLink"))
						{
							// The target is looked up by the item's ID and passed with both
							// parameters back to the owning entity.
							DbEntity target = FindEntity(item.ID);
							entity.NotifyLinkage(item.Name, target, item.Parameter1, item.Parameter2);
						}
					}
				}

				// Updates are flushed once, after all notifications.
				FlushUpdateEntities();

				CommandEnd();
			}
			else
			{
				// CommandEnd runs on both paths, so the command ends even when there is nothing to
				// update.
				CommandEnd();
			}
		}
		#endregion

		#region OnEnd() : 終了
		/// <summary>
		/// 終了
		/// </summary>
		public override void OnEnd()
		{
		}
		#endregion

		#region OnEnter() : 受渡し
		public override void OnEnter()
		{
		}
		#endregion

		#region OnShownContextForm(contextForm) : 文脈ウィンドウの表示
		/// <summary>
		/// 文脈ウィンドウの表示
		/// </summary>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}
		#endregion
		#endregion
	}
}
