/*
 * Turns automatic hidden-line display on or off for drawing viewports, for one viewport or for all
 * of them, or edits one viewport's hidden-line settings through a dialog. The fourth command word
 * picks the target: Current, ViewMenu with the viewport ID in args[1], AllON or AllOFF. An
 * optional fifth word "Setting" switches to the dialog. OnCommandStatus reads the same words to
 * enable the menu item and set its check mark. OnInitialize stores them in the fields, and OnStart
 * then changes the viewport entities, flushes the updates and ends the command.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 自動隠線クラス
	/// </summary>
    public class AutoHiddenLine : Command
	{
        /// <summary>
        /// Entity ID of the single target viewport; it stays 0 for the AllON and AllOFF targets.
        /// </summary>
        uint id = 0;

        /// <summary>
        /// True for AllON and AllOFF; value then holds the state applied to every viewport.
        /// </summary>
        bool all = false;
        bool value = false;

        /// <summary>
        /// True when the fifth command word is "Setting", so OnStart opens the settings dialog
        /// instead of toggling.
        /// </summary>
        bool setting = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoHiddenLine()
        {
        }

        /// <summary>
		/// コマンドの状態
		/// </summary>
		/// <param name="database">データベース</param>
		/// <param name="cmd">コマンド配列</param>
		/// <param name="args">引数配列</param>
		/// <param name="status">コマンドの状態</param>
		public static void OnCommandStatus(Databases.Database database, string[] cmd, string[] args, CommandStatus status)
        {
            // Starts disabled and is enabled only when a target viewport is found or for the AllON
            // and AllOFF targets.
            status.Enabled = false;

            if (database != null)
            {
				// In check mode the item stays disabled.
				if (database.CheckMode == true)
				{
					return;
				}
            }


            // While clip-hidden entities are shown, the item stays disabled.
            if (ValleLia.Application.StaticSettings.ShowClipHideEntity == true)
			{
				return;
			}


			bool setting = false;

            if (cmd.Length > 4)
            {
                if (cmd[4] == "Setting")
                {
                    setting = true;
                }
            }


            if (cmd.Length > 3)
            {
                if (cmd[3] == "Current")
                {
                    // database is never null here: the only caller passes its own database, set in
                    // its constructor.
                    ValleLia.Entities.Drawing.Viewport viewport = database.FindEntity(database.CurrentViewportID) as ValleLia.Entities.Drawing.Viewport;
                    if (viewport != null)
                    {
                        status.Enabled = true;
                        // The check mark is set only for the toggle item, not for the "Setting"
                        // item that opens the dialog.
                        if (setting == false)
                        {
                            status.Checked = viewport.AutoHiddenLine;
                        }
                    }
                }
                else if (cmd[3] == "ViewMenu")
                {
                    if (args.Length > 1)
                    {
                        // args[1] carries the viewport entity ID as text.
                        uint id = StringConvert.ToUInt32(args[1]);
                        ValleLia.Entities.Drawing.Viewport viewport = database.FindEntity(id) as ValleLia.Entities.Drawing.Viewport;
                        if (viewport != null)
                        {
                            status.Enabled = true;
                            if (setting == false)
                            {
                                status.Checked = viewport.AutoHiddenLine;
                            }
                        }
                    }
                }
                else if (cmd[3] == "AllON")
                {
                    // The all-viewport targets are enabled without looking up any viewport.
                    status.Enabled = true;
                }
                else if (cmd[3] == "AllOFF")
                {
                    status.Enabled = true;
                }
            }
		}

		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">コマンド配列</param>
		/// <param name="args">引数配列</param>
		/// <param name="selectEntity">選択対象</param>
		/// <returns>初期化成功で真</returns>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An unrecognized fourth word leaves id at 0 and all false, so OnStart takes the
            // single-viewport path with ID 0.
            if (cmd.Length > 3)
            {
                if (cmd[3] == "Current")
                {
                    this.id = this.CurrentViewportID;
                }
                else if (cmd[3] == "ViewMenu")
                {
                    if (args.Length > 1)
                    {
                        this.id = StringConvert.ToUInt32(args[1]);
                    }
                }
                else if (cmd[3] == "AllON")
                {
                    this.all = true;
                    this.value = true;
                }
                else if (cmd[3] == "AllOFF")
                {
                    this.all = true;
                    this.value = false;
                }
            }

            if (cmd.Length > 4)
            {
                if (cmd[4] == "Setting")
                {
                    this.setting = true;
                }
            }

            // Always succeeds, even when no target word was recognized.
            return true;
		}

		/// <summary>
		/// コマンド開始
		/// </summary>
		public override void OnStart()
        {
            if (this.all == true)
            {
                // Every viewport entity gets the same on or off value.
                foreach (ValleLia.Entities.Drawing.Viewport viewport in (FindEntities(typeof(ValleLia.Entities.Drawing.Viewport))).Values)
                {
                    if (viewport != null)
                    {
						viewport.AutoHiddenLine = value;

                        // Clears the drawing viewport's timeout flag, so a later single toggle
                        // does not ask about an earlier timeout.
                        ValleLia.Drawing.Viewport drwViewport = Viewports[viewport.ID];
                        if (drwViewport != null)
                        {
                            drwViewport.TimeoutAutoHiddenLine = false;
                        }
					}
                }

				// Changes are flushed once, after all viewports are updated.
				FlushUpdateEntities();
			}
			else
            {
                //  単体

                ValleLia.Entities.Drawing.Viewport viewport = FindEntity(this.id) as ValleLia.Entities.Drawing.Viewport;
                if (viewport != null)
                {
                    if (setting == true)
                    {
                        //	ダイアログの設定

                        AutoHiddenLineSettingsDialog dialog = new AutoHiddenLineSettingsDialog();
                        dialog.EnabledReflect();
                        dialog.SetSettings(viewport.AutoHiddenLineSettings, false);
                        if (ValleLia.Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
                        {
                            AutoHiddenLineSettings settings = dialog.GetSettings();
                            viewport.AutoHiddenLineSettings = settings;

                            // With Reflect checked, the parts chosen in the dialog are copied to
                            // every other viewport.
                            if (dialog.Reflect == true)
                            {
                                //	対象へ反映する

                                foreach (ValleLia.Drawing.Viewport drwViewport in this.Viewports.Values)
                                {
                                    // Skips viewport bars and the viewport that was just edited.
                                    if (drwViewport.IsViewportBar != true)
                                    {
                                        uint vid = drwViewport.ID;
                                        if (vid != this.id)
                                        {
                                            ValleLia.Entities.Drawing.Viewport vp = FindEntity(vid) as ValleLia.Entities.Drawing.Viewport;

                                            // Reads the other viewport's settings, overwrites only
                                            // the parts selected by the dialog's reflect flags,
                                            // then assigns the result back to that viewport.
                                            AutoHiddenLineSettings copySettings = vp.AutoHiddenLineSettings;
                                            copySettings.Copy(settings, dialog.ReflectTarget, dialog.ReflectPattern, dialog.ReflectGap, dialog.ReflectPriority);

                                            vp.AutoHiddenLineSettings = copySettings;
                                        }
									}
                                }
                            }
                        }

                        // Flushes whether the dialog was accepted or cancelled.
                        FlushUpdateEntities();
                    }
                    else
                    {
						//	タイムアウトに関わらず自動隠線をONにしますか？

						ValleLia.Drawing.Viewport drwViewport = Viewports[viewport.ID];
						if (drwViewport != null)
						{
							// The prompt appears only if the last automatic hidden-line run timed
							// out and the feature is about to be turned on. Answering Yes lets the
							// next run go without a timeout.
							if (drwViewport.TimeoutAutoHiddenLine == true)
							{
								if (viewport.AutoHiddenLine == false)
								{
									if (ValleLia.Application.MessageBox.ShowInformationYesNo("前回タイムアウトしています。タイムアウトなしで自動隠線を行いますか？\n※タイムアウト時間は[設定]-[表示]-[自動隠線]で変更できます。", this.Name) == DialogResult.Yes)
									{
										drwViewport.NoTimeoutOnceWithAutoHiddenLine = true;
									}
								}

								// The timeout flag is cleared whether or not the user was asked,
								// and whatever they answered.
								drwViewport.TimeoutAutoHiddenLine = false;
							}
						}


						// Toggles the current state. If AutoHiddenLine was false, the byte becomes
						// 1 and the viewport is set to true. If it was true, the byte stays 0 and
						// the viewport is set to false.
						byte autoHiddenLine = 0;
                        if (viewport.AutoHiddenLine == false)
                        {
                            autoHiddenLine = (byte)1;	//	ON
                        }

                        viewport.AutoHiddenLine = (autoHiddenLine == 0) ? false : true;

                        FlushUpdateEntities();
                    }
                }
            }

        	// Reached on every path, so the command ends as soon as OnStart has run.
        	CommandEnd();
		}

		/// <summary>
		/// コマンド終了
		/// </summary>
		public override void OnEnd()
        {
        }
    }
}
