/*
 * Routes command requests, given as a split command path (cmd) and an argument array (args), to
 * handlers on the document. Each command family has up to three entry points: execute, status
 * query (fills a CommandStatus) and drop-down (shows a popup at given bounds). OnCmdCommand
 * queries status first and only runs the command when the status is enabled. Operation commands
 * are forwarded to the current activeCommand object, Property commands go through propertyCommand,
 * and Doc commands drive document-level actions such as saving, undo/redo and worksharing. The
 * shared state read and written here is activeCommand, activeTracker, propertyCommand, database
 * and mainForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
using Rectangle = System.Drawing.Rectangle;
namespace ValleLia // 2019/11/01
{
	public partial class Document : ValleLia.Databases.Document // 2019/05/03
	{
		/// <summary>
		/// Runs a command after asking OnCmdCommandStatus with the same cmd and args. The segment
		/// cmd[1] picks the branch: "Operation", "Property", the layout-create shortcut, or
		/// otherwise CreateCommand, which receives both arrays unchanged.
		/// </summary>
		public void OnCmdCommand(string[] cmd,string[] args) // 2018/03/24
		{
			CommandStatus status=new CommandStatus();
			this.OnCmdCommandStatus(cmd,args,status);
			// A disabled status stops execution here with a system beep, so no handler below ever
			// runs for a command its status query rejects.
			if(!status.Enabled)
			{
				System.Media.SystemSounds.Beep.Play();
				// GC.KeepAlive keeps this Document instance reachable up to this point of the
				// call; the same call ends most handlers in this file.
				GC.KeepAlive(this); // 2018/09/22
				return;
			}
			// Operation commands need a third segment naming the operation, for example
			// cmd[2]=="Enter"; a two-segment Operation path does nothing.
			if(cmd[1]=="Operation") // 2010/01/17
			{
				if(cmd.Length>=3)
				{
					OnCmdOperation(cmd,args);
				}
			}
			else if(cmd[1]=="Property")
			{
				if(cmd.Length>=3)
				{
					// Mask only acts when the property command is itself the active command,
					// matching the enabled rule in OnCmdCommandStatus.
					if(cmd[2]=="Mask")
					{
						PropertyCommand command=this.propertyCommand;
						if((object)this.activeCommand==(object)command)
						{
							command.SetEntityMask();
						}
					}
					else if(cmd[2]=="Shading")
					{
						// Shading expects two IDs in args[1] and args[2]; with fewer than three
						// args it does nothing.
						if(args.Length>=3)
						{
							uint id1=StringConvert.ToUInt32(args[1]);
							uint id2=StringConvert.ToUInt32(args[2]);
							// When both IDs parse to 0, the IDs come from the entity under the
							// property tracker instead (its ExternalID and ID), so "0","0" means
							// "the tracked entity". If no entity is tracked, 0 and 0 are passed on
							// as they are.
							if(id1==0 && id2==0)
							{
								if((object)this.propertyCommand.SelectEntity.TrackerParam.Entity!=null)
								{
									id1=this.propertyCommand.SelectEntity.TrackerParam.Entity.ExternalID;
									id2=this.propertyCommand.SelectEntity.TrackerParam.Entity.ID;
								}
							}
							this.propertyCommand.SetReadOnlyProperty(id1,id2,true);
						}
					}
					else if(cmd[2]=="Viewport")
					{
						// Builds a two-element argument array {args[0], viewport ID} so
						// OnCmdProperty treats the current viewport as the single entity to show;
						// without a current viewport nothing happens.
						if((object)this.database.CurrentViewport!=null)
						{
							this.OnCmdProperty(new string[]{args[0],this.database.CurrentViewport.ID.ToString()});
						}
					}
				}
				else
				{
					// A plain Property command with no third segment passes args straight to
					// OnCmdProperty, which reads IDs from args[1] onward, so at least one ID is
					// required.
					if(args.Length>=2)
					{
						this.OnCmdProperty(args);
					}
				}
			}
			else if(args[0]=="Cmd.Drawing.LayoutCreate") // 2019/10/27
			{
				// Layout creation is handled by the active command only when it reports
				// EnabledCreateLayout; otherwise the request falls back to creating the command
				// normally.
				Command command=this.activeCommand;
				if((object)command!=null && command.EnabledCreateLayout)
				{
					CreateLayoutArgs cla=new CreateLayoutArgs();
					cla.InsertID=0;
					// InsertID stays 0 unless args[1] is given; TabGroup is set only when args[2]
					// exists.
					if(args.Length>=2)
					{
						cla.InsertID=StringConvert.ToUInt32(args[1]);
					}
					if(args.Length>=3)
					{
						cla.TabGroup=args[2];
					}
					this.activeCommand.OnCreateLayout(cla);
					GC.KeepAlive(this); // 2018/09/22
				}
				else
				{
					// Falls back to starting the command as a new command when no active command
					// accepts layout creation.
					this.CreateCommand(cmd,args);
				}
			}
			else
			{
				this.CreateCommand(cmd,args);
			}
		}
		/// <summary>
		/// Fills status for a command without running it. Nothing is set when cmd has fewer than
		/// two segments, so the caller's CommandStatus keeps whatever it had.
		/// </summary>
		public void OnCmdCommandStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			if(cmd.Length>=2)
			{
				// The selection used by the status checks is the property command's selection only
				// while the property command is active; otherwise an empty selection stands in, so
				// selection-based checks see a count of zero.
				SelectEntity sfc=this.emptySelectEntity;
				if(this.IsActivePropertyCommand) // 2020/07/28
				{
					sfc=this.propertyCommand.SelectEntity;
				}
				if(cmd[1]=="Operation") // 2010/01/17
				{
					if(cmd.Length>=3)
					{
						OnCmdOperationStatus(cmd,args,status);
					}
				}
				else if(cmd[1]=="Property")
				{
					if(cmd.Length>=3)
					{
						if(cmd[2]=="Mask")
						{
							// Mask is enabled exactly when activeCommand is the propertyCommand
							// object (reference comparison).
							byte enabled=((object)this.activeCommand==(object)this.propertyCommand ? (byte)1 : (byte)0);
							status.Enabled=(enabled!=0);
						}
						else if(cmd[2]=="Shading")
						{
							status.Enabled=true;
						}
						else if(cmd[2]=="Viewport")
						{
							status.Enabled=true;
						}
					}
					else
					{
						status.Enabled=true;
					}
				}
				else
				{
					// For generic commands the status starts disabled and Command.OnCommandStatus
					// gets the first chance; a true return means it handled the status and the
					// Drawing cases below are skipped.
					status.Enabled=false;
					if(Command.OnCommandStatus(cmd,args,this.database,sfc,status))
					{
						GC.KeepAlive(this); // 2018/09/22
					}
					else if(cmd.Length>=3 && cmd[1]=="Drawing")
					{
						// Each Drawing sub-command here has its own status routine, fed the
						// database, args and/or the selection as its signature needs.
						if(cmd[2]=="ViewportSort") // 2024/09/16
						{
							ValleLia.Commands.Drawing.ViewportSort.OnCommandStatus(this.database,cmd,args,status);
						}
						else if(cmd[2]=="ExternalReferenceMove") // 2024/09/26
						{
							ValleLia.Commands.Drawing.ExternalReferenceMove.OnCommandStatus(this.database,cmd,args,status);
						}
						else if(cmd[2]=="Interference") // 2024/09/27
						{
							// With external interference enabled, selected external items also
							// count: Count=0 and ExternalCount=2 enables the command, while with
							// the setting off the same selection leaves it disabled.
							if(Application.InterferenceSettings.External)
							{
								byte enabled=(sfc.Count+sfc.ExternalCount>0 ? (byte)1 : (byte)0);
								status.Enabled=(enabled!=0);
							}
							else
							{
								byte enabled=(sfc.Count>0 ? (byte)1 : (byte)0);
								status.Enabled=(enabled!=0);
							}
						}
						else if(cmd[2]=="ViewportEntityMask") // 2025/04/30
						{
							ValleLia.Commands.Drawing.ViewportEntityMask.OnCommandStatus(this.database,cmd,args,sfc,status);
						}
						else if(cmd[2]=="LayerInvisible") // 2025/12/12
						{
							ValleLia.Commands.Drawing.LayerInvisible.OnCommandStatus(sfc,status);
						}
						else if(cmd[2]=="ViewportClipReset") // 2026/01/09
						{
							ValleLia.Commands.Drawing.ViewportClipReset.OnCommandStatus(this.database,cmd,args,sfc,status);
						}
						else if(cmd[2]=="ViewportClipEdit") // 2026/01/16
						{
							ValleLia.Commands.Drawing.ViewportClipEdit.OnCommandStatus(this.database,args,status);
						}
						else if(cmd[2]=="ViewportClipDivide") // 2026/01/16
						{
							ValleLia.Commands.Drawing.ViewportClipDivide.OnCommandStatus(this.database,args,status);
						}
						else if(cmd[2]=="LayoutTabShow") // 2026/01/24
						{
							ValleLia.Commands.Drawing.LayoutTabShow.OnCommandStatus(this.database,cmd,args,status);
						}
						else if(cmd[2]=="DiffuserListCreate") // 2026/01/26
						{
							ValleLia.Commands.Drawing.DiffuserListCreate.OnCommandStatus(sfc,status);
						}
						else if(cmd[2]=="HiddenLine") // 2025/04/02
						{
							ValleLia.Commands.Drawing.HiddenLine.OnCommandStatus(this.database,cmd,args,status);
						}
						else if(cmd[2]=="AutoHiddenLine") // 2026/01/08
						{
							ValleLia.Commands.Drawing.AutoHiddenLine.OnCommandStatus(this.database,cmd,args,status);
						}
						else if(cmd[2]=="ViewportBarShow") // 2026/01/08
						{
							ValleLia.Commands.Drawing.ViewportBarShow.OnCommandStatus(cmd,sfc,status);
						}
						else if(cmd[2]=="InterferenceCreate") // 2026/01/10
						{
							ValleLia.Commands.Drawing.InterferenceCreate.OnCommandStatus(sfc,status);
						}
						else if(cmd[2]=="InterferenceAvoiding") // 2026/01/10
						{
							// The InterferenceAvoiding status receives the fourth path segment
							// when present, else an empty string.
							string subcmd=(cmd.Length>=4) ? cmd[3] : "";
							ValleLia.Commands.Drawing.InterferenceAvoiding.OnCommandStatus(subcmd,args,sfc,status);
						}
						else
						{
							// Any other Drawing sub-command not handled above is reported enabled.
							status.Enabled=true; // 2018/02/16
						}
					}
					else
					{
						// Any other command family not claimed by Command.OnCommandStatus is
						// reported enabled as well.
						status.Enabled=true; // 2018/02/16
					}
				}
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Only Operation paths open a drop-down; other paths are ignored.
		/// </summary>
		public void OnCmdCommandDropDown(string[] cmd,string[] args,Rectangle bounds,Form owner) // 2010/01/17
		{
			if(cmd[1]=="Operation")
			{
				if(cmd.Length>=3)
				{
					OnCmdOperationDropDown(cmd,args,bounds,owner);
				}
			}
		}
		/// <summary>
		/// Dispatches an operation to the active command; nothing happens without an active command
		/// or a third cmd segment. Named operations map to dedicated handlers, and any other name
		/// goes to activeCommand.Operation.
		/// </summary>
		public void OnCmdOperation(string[] cmd,string[] args)
		{
			if((object)activeCommand!=null)
			{
				if(cmd.Length>=3)
				{
					if((object)activeTracker!=null)
					{
						// While a tracker is active, Next, Prev and ChangeFlag are first offered
						// to the tracker as a space key press; if the tracker consumes it (true),
						// the operation is not dispatched further.
						if(cmd[2]=="Next" || cmd[2]=="Prev" || cmd[2]=="ChangeFlag")
						{
							if(activeTracker.SpaceKeyDown()) // 2020/07/09
							{
								GC.KeepAlive(this); // 2020/07/27
								return;
							}
						}
					}
					if(cmd[2]=="End")
					{
						OnCmdEnd();
					}
					else if(cmd[2]=="Cancel")
					{
						OnCmdCancel();
					}
					else if(cmd[2]=="Enter")
					{
						OnCmdEnter();
					}
					else if(cmd[2]=="Back")
					{
						this.OnCmdBack(false);
					}
					else if(cmd[2]=="Clear")
					{
						this.OnCmdBack(true);
					}
					else if(cmd[2]=="Recent")
					{
						this.OnCmdRecent();
					}
					else if(cmd[2]=="SetHvacSize") // 2020/07/13
					{
						this.OnCmdSetHvacSize(args);
					}
					else if(cmd[2]=="EntityTreeAfterSelect") // 2021/05/12
					{
						this.OnCmdEntityTreeAfterSelect();
					}
					else if(cmd[2]=="SetParameter") // 2021/05/18
					{
						this.OnCmdScriptSetParameter(args);
					}
					else if(cmd[2]=="SetPoint") // 2021/06/08
					{
						this.OnCmdScriptSetPoint(args);
					}
					else
					{
						// Unknown operation names are passed through with args[1] as the value, or
						// null when args holds no second element.
						if(args.Length>1)
						{
							activeCommand.Operation(cmd[2],args[1]);
						}
						else
						{
							activeCommand.Operation(cmd[2],null);
						}
					}
					GC.KeepAlive(this); // 2018/09/22
				}
			}
		}
		/// <summary>
		/// Status counterpart of OnCmdOperation, with the same routing; unknown names ask
		/// activeCommand.OperationStatus.
		/// </summary>
		public void OnCmdOperationStatus(string[] cmd,string[] args,CommandStatus status)
		{
			if((object)activeCommand!=null)
			{
				if(cmd.Length>=3)
				{
					if((object)activeTracker!=null)
					{
						// These three are always enabled while a tracker is active, because
						// OnCmdOperation can hand them to the tracker.
						if(cmd[2]=="Next" || cmd[2]=="Prev" || cmd[2]=="ChangeFlag")
						{
							status.Enabled=true;
							GC.KeepAlive(this); // 2020/07/27
							return;
						}
					}
					if(cmd[2]=="End")
					{
						status.Enabled=true;
					}
					else if(cmd[2]=="Cancel")
					{
						status.Enabled=true;
					}
					else if(cmd[2]=="Enter")
					{
						this.OnCmdEnterStatus(status);
					}
					else if(cmd[2]=="Back")
					{
						this.OnCmdBackStatus(false,status);
					}
					else if(cmd[2]=="Clear")
					{
						this.OnCmdBackStatus(true,status);
					}
					else if(cmd[2]=="Recent")
					{
						status.Enabled=true;
					}
					else if(cmd[2]=="SetHvacSize") // 2020/07/13
					{
						this.OnCmdSetHvacSizeStatus(args,status);
					}
					else if(cmd[2]=="EntityTreeAfterSelect") // 2021/05/12
					{
						status.Enabled=true;
					}
					else if(cmd[2]=="SetParameter") // 2021/05/18
					{
						status.Enabled=true;
					}
					else if(cmd[2]=="SetPoint") // 2021/06/08
					{
						status.Enabled=true;
					}
					else
					{
						// The active command decides the status of its own operations.
						activeCommand.OperationStatus(cmd[2],status);
					}
					GC.KeepAlive(this); // 2018/09/22
				}
			}
		}
		/// <summary>
		/// Opens the drop-down for an operation of the active command, anchored at bounds and owned
		/// by owner.
		/// </summary>
		public void OnCmdOperationDropDown(string[] cmd,string[] args,Rectangle bounds,Form owner) // 2010/01/17
		{
			if((object)activeCommand!=null && cmd.Length>=3)
			{
				if(cmd[1]=="Operation")
				{
					if(cmd.Length>=3)
					{
						activeCommand.OperationDropDown(cmd[2],bounds,owner);
					}
				}
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Loads a set of entity IDs into the property command and makes sure the property bar
		/// shows the selection. arg[1] is either "Document" or the first of the IDs.
		/// </summary>
		public void OnCmdProperty(string[] arg)
		{
			// Ends any running command before the property panel switches entities.
			DeleteCommand(true); // 2018/11/12
			string cmd=arg[1];
			UInt32Collection entityCollection=new UInt32Collection();
			// "Document" selects the document settings entity; if none is found, an empty
			// collection is passed.
			if(cmd=="Document")
			{
				ValleLia.Entities.Drawing.DocumentSettings documentSettingsEntity=this.propertyCommand.FindDocumentSettingsEntity();
				if((object)documentSettingsEntity != null)
				{
					entityCollection.Add(documentSettingsEntity.ID);
				}
			}
			else
			{
				// Every element from index 1 is parsed as an ID, so {"x","5","7"} gives the
				// collection [5, 7]; arg[0] is never read as an ID.
				for(int c=1; c<arg.Length; c++)
				{
					entityCollection.Add(StringConvert.ToUInt32(arg[c]));
				}
			}
			this.propertyCommand.SetEntityID(entityCollection);
			// IsShowSelected is switched on only when it is off, so a bar already showing the
			// selection is left as it is.
			if(!this.mainForm.PropertyBar.IsShowSelected) // 2018/08/25
			{
				this.mainForm.PropertyBar.IsShowSelected=true;
			}
			GC.KeepAlive(this); // 2018/09/22
		}
		/// <summary>
		/// Forwards Enter to the active command; with no active command nothing happens.
		/// </summary>
		public void OnCmdEnter()
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				command.Enter();
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Disabled without an active command. The command may fill the status; if it reports that
		/// it did not (Exists false), Enter defaults to enabled.
		/// </summary>
		public void OnCmdEnterStatus(CommandStatus status)
		{
			Command command=activeCommand;
			if((object)command==null)
			{
				status.Enabled=false;
				GC.KeepAlive(this); // 2018/09/22
			}
			else
			{
				command.EnterStatus(status);
				if(!status.Exists)
				{
					status.Enabled=true;
				}
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Forwards Back to the active command; ctrl true is the Clear variant used by
		/// OnCmdOperation.
		/// </summary>
		public void OnCmdBack([MarshalAs(UnmanagedType.U1)]bool ctrl)
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				command.Back(ctrl);
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Back and Clear are disabled without an active command; otherwise the command fills the
		/// status itself.
		/// </summary>
		public void OnCmdBackStatus([MarshalAs(UnmanagedType.U1)]bool ctrl,CommandStatus status)
		{
			Command command=activeCommand;
			if((object)command==null)
			{
				status.Enabled=false; // 2018/02/26
				GC.KeepAlive(this); // 2018/09/22
			}
			else
			{
				command.BackStatus(ctrl,status);
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Passes the full args array to the active command's SetHvacSize; nothing happens without
		/// an active command.
		/// </summary>
		public void OnCmdSetHvacSize(string[] args) // 2020/07/13
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				command.SetHvacSize(args);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Disabled without an active command; otherwise the command decides from args.
		/// </summary>
		public void OnCmdSetHvacSizeStatus(string[] args,CommandStatus status) // 2020/07/13
		{
			Command command=activeCommand;
			if((object)command==null)
			{
				status.Enabled=false; // 2020/07/13
				GC.KeepAlive(this); // 2018/09/22
			}
			else
			{
				command.SetHvacSizeStatus(args,status);
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		// 2024/09/12
		public void OnCmdEnd()
		{
			// Ends the active command by sending Enter, then deletes it only if it is still the
			// active one. Enter may replace or finish the command on its own, and the reference
			// check keeps a newly started command from being deleted.
			Command command=activeCommand;
			if((object)command!=null)
			{
				Command oldcommand=command;
				command.Enter();
				if((object)oldcommand==activeCommand)
				{
					this.DeleteCommand(false);
				}
			}
		}
		// 2024/09/12
		public void OnCmdCancel()
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				// The command is deleted only when its Cancel returns true, so a command can
				// refuse cancellation and stay active.
				if(command.Cancel())
				{
					this.DeleteCommand(false);
				}
			}
		}
		// 2026/01/20
		public void OnCmdRecent()
		{
			// Starts the most recent command other than the active one. IDs are scanned in the
			// order GetIDs returns them; the first one that passes the checks is sent to
			// mainForm.OnCommand and the loop stops, so at most one command is started.
			if((object)activeCommand!=null)
			{
				string[] ids=Application.RecentCommands.GetIDs();
				for(int i=0; i<ids.Length; i++)
				{
					string id=ids[i];
					// 自分自身を除く
					if(id==activeCommand.ID)
					{
						continue;
					}
					// Disabled属性をチェック
					// 電気チェックON or 電気チェック中の場合のみチェック
					if(Application.Info.ElectricOption || Application.ElectricMode)
					{
						// The Disabled flag is only consulted in electric option or electric mode,
						// and only when command info exists for that ID; IDs without info are
						// still started.
						if((object)Application.CommandInfos!=null)
						{
							string eid=ids[i];
							CommandInfo cmdInfo=Application.CommandInfos[eid];
							if((object)cmdInfo!=null && cmdInfo.Disabled)
							{
								continue;
							}
						}
					}
					this.mainForm.OnCommand(id);
					break;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Notifies the active command that the entity tree selection changed; nothing happens
		/// without one.
		/// </summary>
		public void OnCmdEntityTreeAfterSelect() // 2021/05/12
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				command.EntityTreeAfterSelect();
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		public void OnCmdScriptSetParameter(string[] args) // 2021/05/18
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				// A script parameter needs a name in args[1] and a value in args[2]; shorter args
				// are ignored.
				if(args.Length>2)
				{
					command.ScriptSetParameter(args[1],args[2]);
				}
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		public void OnCmdScriptSetPoint(string[] args) // 2021/06/08
		{
			Command command=activeCommand;
			if((object)command!=null)
			{
				// A script point needs its text in args[1]; without it nothing is passed.
				if(args.Length>1)
				{
					command.ScriptSetPoint(args[1]);
				}
				GC.KeepAlive(this); // 2018/09/22
			}
		}
		/// <summary>
		/// Dispatches document-level commands by cmd[1]; paths with fewer than two segments or
		/// unknown names do nothing.
		/// </summary>
		public void OnDocCommand(string[] cmd,string[] args)
		{
			if(cmd.Length>=2)
			{
				if(cmd[1]=="NewWindow")
				{
					OnNewWindow(cmd,args);
				}
				else if(cmd[1]=="SaveDocument")
				{
					OnSaveDocument(cmd,args);
				}
				else if(cmd[1]=="SaveAsDocument")
				{
					OnSaveAsDocument(cmd,args);
				}
				else if(cmd[1]=="SaveCopyAsDocument") // 2018/12/27
				{
					OnSaveCopyAsDocument(cmd,args);
				}
				else if(cmd[1]=="SaveAsCloudDocument") // 2018/09/05
				{
					OnSaveAsCloudDocument(cmd,args);
				}
				else if(cmd[1]=="UploadToCloudDocument") // 2018/12/25
				{
					OnUploadToCloudDocument(cmd,args);
				}
				else if(cmd[1]=="ImportCloudFile") // 2018/09/05
				{
					OnImportCloudFile(cmd,args);
				}
				else if(cmd[1]=="Worksharing")
				{
					OnWorksharing(cmd,args); // 2020/02/05
				}
				else if(cmd[1]=="Undo")
				{
					OnUndo(cmd,args);
				}
				else if(cmd[1]=="Redo")
				{
					OnRedo(cmd,args);
				}
				else if(cmd[1]=="Purge")
				{
					OnPurge(cmd,args);
				}
				else if(cmd[1]=="Purge2") // 2018/01/28
				{
					OnPurge2(cmd,args);
				}
				else if(cmd[1]=="ModeChange")
				{
					OnModeChange(cmd,args);
				}
				else if(cmd[1]=="AutoEnvelope")
				{
					OnAutoEnvelope(cmd,args);
				}
				else if(cmd[1]=="Settings")
				{
					OnSettings(cmd,args);
				}
				else if(cmd[1]=="DocumentSettings") // 2021/09/09
				{
					OnDocumentSettings(cmd,args);
				}
				else if(cmd[1]=="ViewportBar") // 2018/01/23
				{
					OnViewportBar(cmd,args);
				}
				else if(cmd[1]=="PartsSearch") // 2018/07/11
				{
					OnPartsSearch(cmd,args);
				}
				else if(cmd[1]=="MarkerSelect")
				{
					OnMarkerSelect(cmd,args);
				}
				else if(cmd[1]=="ShadingPartsOutlineSelectChanged")
				{
					OnShadingPartsOutlineSelectChanged(cmd,args);
				}
				else if(cmd[1]=="ShadingPartsOutlineUpdate")
				{
					OnShadingPartsOutlineUpdate(cmd,args);
				}
				else if(cmd[1]=="UpdateDrawEntity")
				{
					OnUpdateDrawEntity(cmd,args);
				}
				else if(cmd[1]=="PartsSerchEntity") // 道具ID検索
				{
					// Searches the parts panel for "ID=" followed by args[2], so args of at least
					// three elements are needed; args[2]="12" searches for "ID=12".
					if(args.Length>2)
					{
						string sEntityID=args[2];
						string searchText="ID="+sEntityID;
						this.PartsSearchPanel.Search(searchText);
					}
				}
				else if(cmd[1]=="CheckMode") // 2019/07/24
				{
					OnCheckModeChanged(cmd,args);
				}
				else if(cmd[1]=="CheckModeType") // 2019/07/24
				{
					OnCheckModeType(cmd,args);
				}
				else if(cmd[1]=="CheckModeSetting") // 2019/07/31
				{
					OnCheckModeSetting(cmd,args);
				}
				else if(cmd[1]=="ShadingWalkMode") // 2018/06/30
				{
					this.OnShadingWalkMode(cmd,args);
				}
				else if(cmd[1]=="MarkerAddDlgShow") // 2018/09/06
				{
					this.OnMarkerAddDlgShow(cmd,args);
				}
				else if(cmd[1]=="ProgressManagement") // 2018/10/26
				{
					this.OnProgressManagement(cmd,args);
				}
				else if(cmd[1]=="QuestionDisplay") // 2018/12/12
				{
					this.OnQuestionDisplay(cmd,args);
				}
				else if(cmd[1]=="CrossMarkDisplay") // 2021/02/14
				{
					this.OnCrossMarkDisplay(cmd,args);
				}
			}
		}
		/// <summary>
		/// Status counterpart of OnDocCommand; unknown names leave status unchanged. ContainsFocus
		/// and SelectPointViewportSetting exist only here and in the drop-down routing.
		/// </summary>
		public void OnDocCommandStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			if(cmd.Length>=2)
			{
				if(cmd[1]=="NewWindow")
				{
					OnNewWindowStatus(cmd,args,status);
				}
				else if(cmd[1]=="SaveDocument")
				{
					OnSaveDocumentStatus(cmd,args,status);
				}
				else if(cmd[1]=="SaveAsDocument")
				{
					OnSaveAsDocumentStatus(cmd,args,status);
				}
				else if(cmd[1]=="SaveCopyAsDocument") // 2018/12/27
				{
					OnSaveCopyAsDocumentStatus(cmd,args,status);
				}
				else if(cmd[1]=="SaveAsCloudDocument") // 2018/09/05
				{
					OnSaveAsCloudDocumentStatus(cmd,args,status);
				}
				else if(cmd[1]=="ImportCloudFile") // 2018/09/05
				{
					OnImportCloudFileStatus(cmd,args,status);
				}
				else if(cmd[1]=="Worksharing")
				{
					OnWorksharingStatus(cmd,args,status); // 2020/02/05
				}
				else if(cmd[1]=="Undo")
				{
					OnUndoStatus(cmd,args,status);
				}
				else if(cmd[1]=="Redo")
				{
					OnRedoStatus(cmd,args,status);
				}
				else if(cmd[1]=="Purge")
				{
					OnPurgeStatus(cmd,args,status);
				}
				else if(cmd[1]=="Purge2")
				{
					OnPurge2Status(cmd,args,status); // 2018/01/28
				}
				else if(cmd[1]=="ModeChange")
				{
					OnModeChangeStatus(cmd,args,status);
				}
				else if(cmd[1]=="AutoEnvelope")
				{
					OnAutoEnvelopeStatus(cmd,args,status);
				}
				else if(cmd[1]=="Settings")
				{
					OnSettingsStatus(cmd,args,status);
				}
				else if(cmd[1]=="DocumentSettings") // 2021/09/09
				{
					OnDocumentSettingsStatus(cmd,args,status);
				}
				else if(cmd[1]=="ViewportBar") // 2018/01/23
				{
					OnViewportBarStatus(cmd,args,status);
				}
				else if(cmd[1]=="SelectPointViewportSetting")
				{
					OnSelectPointViewportSettingStatus(cmd,args,status);
				}
				else if(cmd[1]=="PartsSearch") // 2018/07/11
				{
					OnPartsSearchStatus(cmd,args,status);
				}
				else if(cmd[1]=="MarkerSelect")
				{
					OnMarkerSelectStatus(cmd,args,status);
				}
				else if(cmd[1]=="ShadingPartsOutlineSelectChanged")
				{
					OnShadingPartsOutlineSelectChangedStatus(cmd,args,status);
				}
				else if(cmd[1]=="ShadingPartsOutlineUpdate")
				{
					OnShadingPartsOutlineUpdateStatus(cmd,args,status);
				}
				else if(cmd[1]=="UpdateDrawEntity")
				{
					OnUpdateDrawEntityStatus(cmd,args,status);
				}
				else if(cmd[1]=="ContainsFocus")
				{
					// ContainsFocus is enabled when the active child form's drawing panel, or any
					// viewport panel's drawing panel, holds keyboard focus; it never sets Enabled
					// to false itself.
					if((object)this.activeChildForm!=null)
					{
						if(this.activeChildForm.DrawingPanel.ContainsFocus)
						{
							status.Enabled=true;
						}
					}
					if(!status.Enabled)
					{
						// The viewport panels are checked only when the child form did not already
						// enable the status.
						for(int c=0; c<this.viewportPanels.Length; c++)
						{
							if(this.viewportPanels[c].DrawingPanel.ContainsFocus)
							{
								status.Enabled=true;
							}
						}
					}
				}
				else if(cmd[1]=="CheckMode") // 2019/07/24
				{
					OnCheckModeStatus(cmd,args,status);
				}
				else if(cmd[1]=="CheckModeType") // 2019/07/24
				{
					OnCheckModeTypeStatus(cmd,args,status);
				}
				else if(cmd[1]=="CheckModeSetting") // 2019/07/31
				{
					OnCheckModeSettingStatus(cmd,args,status);
				}
				else if(cmd[1]=="ShadingWalkMode") // 2018/06/30
				{
					this.OnShadingWalkModeStatus(cmd,args,status);
				}
				else if(cmd[1]=="MarkerAddDlgShow") // 2018/09/06
				{
					this.OnMarkerAddDlgShowStatus(cmd,args,status);
				}
				else if(cmd[1]=="ProgressManagement") // 2018/10/26
				{
					this.OnProgressManagementStatus(cmd,args,status);
				}
				else if(cmd[1]=="QuestionDisplay") // 2018/12/12
				{
					this.OnQuestionDisplayStatus(cmd,args,status);
				}
				else if(cmd[1]=="CrossMarkDisplay") // 2021/02/14
				{
					this.OnCrossMarkDisplayStatus(cmd,args,status);
				}
			}
		}
		/// <summary>
		/// Only Undo, Redo and SelectPointViewportSetting have drop-downs.
		/// </summary>
		public void OnDocCommandDropDown(string[] cmd,string[] args,Rectangle bounds,Form owner)
		{
			if(cmd.Length>=2)
			{
				if(cmd[1]=="Undo")
				{
					OnUndoDropDown(cmd,args,bounds,owner);
				}
				else if(cmd[1]=="Redo")
				{
					OnRedoDropDown(cmd,args,bounds,owner);
				}
				else if(cmd[1]=="SelectPointViewportSetting") // 2020/07/02
				{
					OnSelectPointViewportSettingDropDown(cmd,args,bounds,owner);
				}
			}
		}
		/// <summary>
		/// Opens another window on this document; the arguments are not used.
		/// </summary>
		public void OnNewWindow(string[] cmd,string[] args)
		{
			NewWindow();
		}
		public void OnNewWindowStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		/// <summary>
		/// Ends any running command, then saves. A document with a cloud storage service set is
		/// saved to the cloud; otherwise a worksharing document uses the worksharing save and any
		/// other document uses a normal Save.
		/// </summary>
		public void OnSaveDocument(string[] cmd,string[] args)
		{
			this.DeleteCommand(true);
			if(string.IsNullOrEmpty(documentInfo.CloudStorageService))
			{
				if(!this.IsWorksharing)
				{
					Save();
				}
				else
				{
					SaveWorksharing(false); // 2020/02/10
				}
			}
			else
			{
				SaveToCloud();
			}
		}
		public void OnSaveDocumentStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		public void OnSaveAsDocument(string[] cmd,string[] args)
		{
			this.DeleteCommand(true);
			// A third cmd segment is passed to SaveAs; any other length passes an empty string.
			if(cmd.Length==3) // 2013/02/07
			{
				SaveAs(false,cmd[2]);
			}
			else
			{
				SaveAs(false,"");
			}
		}
		public void OnSaveAsDocumentStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		// 2018/12/27
		public void OnSaveCopyAsDocument(string[] cmd,string[] args)
		{
			// Saves a copy to the location in args[1]; unlike the other save commands it does not
			// end the running command first.
			SaveCopyAs(args[1]);
		}
		// 2018/12/27
		public void OnSaveCopyAsDocumentStatus(string[] cmd,string[] args,CommandStatus status)
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		// 2018/09/05
		public void OnSaveAsCloudDocument(string[] cmd,string[] args)
		{
			// Ends the running command, then saves to the cloud under a new name.
			this.DeleteCommand(true);
			SaveToCloudAs(true);
		}
		// 2018/09/05
		public void OnSaveAsCloudDocumentStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		// 2018/12/25
		public void OnUploadToCloudDocument(string[] cmd,string[] args)
		{
			UploadToCloudDocument();
		}
		// 2018/12/25
		public void OnUploadToCloudDocumentStatus(string[] cmd,string[] args,CommandStatus status) // 2018/03/24
		{
			// Upload is always reported disabled, so OnCmdCommand never reaches the upload handler
			// through the status check.
			status.Enabled=false;
			GC.KeepAlive(this); // 2018/09/22
		}
		// 2018/09/05
		public void OnImportCloudFile(string[] cmd,string[] args)
		{
			// cmd[2] is always passed; args[1] is added when present.
			if(args.Length>=2)
			{
				ImportFromCloud(cmd[2],args[1]);
			}
			else
			{
				ImportFromCloud(cmd[2]);
			}
		}
		// 2018/09/05
		public void OnImportCloudFileStatus(string[] cmd,string[] args,CommandStatus status)
		{
			status.Enabled=true;
			GC.KeepAlive(this); // 2018/09/22
		}
		// 2020/02/05
		public void OnWorksharing(string[] cmd,string[] args)
		{
			// Handles the worksharing sub-commands CancelCommand, Save and Load.
			if(cmd.Length>=3)
			{
				if(cmd[2]=="CancelCommand")
				{
					// Cancelling rolls the undo stack back to the head stored in undoHead, clears
					// it and the temporary append data, re-enables temporary appends, then shows a
					// warning. Ending the command first keeps it from adding to the undo state
					// being restored.
					this.DeleteCommand(true);
					// 2024/10/10
					this.database.SetUndoHead(this.undoHead);
					this.undoHead=null;
					this.database.ClearAppendTemporary();
					this.stopAppendTemporaryWorksharing=false;
					//^ 2024/10/10
					Application.MessageBox.ShowWarning("他のPCで編集中の要素が含まれるため、この操作はキャンセルされました。");
				}
				else if(cmd[2]=="Save")
				{
					this.SaveWorksharing(false);
				}
				else if(cmd[2]=="Load")
				{
					// Reloads by asking the main form to open this same file through the
					// recent-document command.
					this.mainForm.OnCommand("Main.OpenDocument.Recent|"+this.documentInfo.FileName);
				}
			}
			GC.KeepAlive(this);
		}
		// 2020/05/26
		public void OnWorksharingStatus(string[] cmd,string[] args,CommandStatus status)
		{
			// CancelCommand is always enabled. Save and Load depend on whether the worksharing
			// file is already saved.
			if(cmd.Length>=3)
			{
				if(cmd[2]=="CancelCommand")
				{
					// -- 常に有効 --
					status.Enabled=true; // 2020/05/26
				}
				else if(cmd[2]=="Save" || cmd[2]=="Load")
				{
					// 2024/10/15
					DateTime currentTime=DateTime.Now;
					// The saved state is re-checked at most about once per second: a poll at time
					// t moves the next check to t + 1 s, and polls before then reuse the last
					// result.
					if(currentTime>this.checkTimeWorksharingFile)
					{
						this.worksharing.CheckSavedDocument();
						DateTime newTime=currentTime.AddSeconds(1.0);
						this.checkTimeWorksharingFile=newTime;
					}
					//^ 2024/10/15
					if(cmd[2]=="Save")
					{
						// Save and Load are opposites: Save is enabled only while the document is
						// not yet saved, Load only after it is.
						byte enabled=(!this.worksharing.SavedDocument ? (byte)1 : (byte)0);
						status.Enabled=(enabled!=0);
					}
					else
					{
						status.Enabled=this.worksharing.SavedDocument;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Ends the running command, undoes, then resets the property panel. Without an index one
		/// step is undone; with one, args[1]="2" undoes 3 steps, so 0 undoes one.
		/// </summary>
		public void OnUndo(string[] cmd,string[] args)
		{
			this.DeleteCommand(true);
			if(args.Length<2) // 2013/01/30
			{
				database.Undo(1);
			}
			else
			{
				int count;
				// A non-numeric args[1] is ignored and undoes nothing, though the panel is still
				// reset.
				if(int.TryParse(args[1],out count))
				{
					database.Undo(count+1);
				}
			}
			this.propertyCommand.ResetPropertyPanel(false,true);
			GC.KeepAlive(this); // 2018/09/22
		}
		/// <summary>
		/// A third argument "Shading" asks whether the next undo comes from shading; otherwise Undo
		/// is enabled while at least one undo entry exists.
		/// </summary>
		public void OnUndoStatus(string[] cmd,string[] args,CommandStatus status)
		{
			if(args.Length>=3 && args[2]=="Shading") // 2017/06/07
			{
				status.Enabled=database.IsUndoFromShading();
			}
			else
			{
				byte enabled=(database.UndoCount>0 ? (byte)1 : (byte)0); // 2023/02/17 Warning対応
				status.Enabled=(enabled!=0);
			}
			GC.KeepAlive(this); // 2018/09/22
		}
		/// <summary>
		/// Ends the running command, activates the main form and shows a stack drop-down of the
		/// undo list under the button bounds.
		/// </summary>
		public void OnUndoDropDown(string[] cmd,string[] args,Rectangle bounds,Form owner) // 2010/01/17
		{
			this.DeleteCommand(true);
			this.mainForm.Activate();
			ValleLia.Forms.StackSelectDropDown c=new ValleLia.Forms.StackSelectDropDown();
			c.Name="Doc.Undo";
			c.CounterFormat="元に戻す"+":{0:d} " + "操作";
			c.VisibleLinkLabel=true;
			c.List=this.Database.GetUndoList();
			// A selection in the list is handled by the main form's click handler; its name
			// "Doc.Undo" identifies the list.
			c.Selected+=this.mainForm.ClickEventHandler;
			c.Show(bounds.Left,bounds.Bottom);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Mirrors OnUndo for redo: no index redoes one step, and args[1]="2" redoes 3.
		/// </summary>
		public void OnRedo(string[] cmd,string[] args)
		{
			this.DeleteCommand(true);
			if(args.Length<2) // 2013/01/30
			{
				this.database.Redo(1);
			}
			else
			{
				int count;
				if(int.TryParse(args[1],out count))
				{
					this.database.Redo(count+1);
				}
			}
			this.propertyCommand.ResetPropertyPanel(false,true);
			GC.KeepAlive(this); // 2018/09/22
		}
		/// <summary>
		/// A third argument "Shading" asks whether the next redo comes from shading; otherwise Redo
		/// is enabled while at least one redo entry exists.
		/// </summary>
		public void OnRedoStatus(string[] cmd,string[] args,CommandStatus status)
		{
			if(args.Length>=3 && args[2]=="Shading") // 2017/06/07
			{
				status.Enabled=this.database.IsRedoFromShading();
			}
			else
			{
				byte enabled=(this.database.RedoCount>0 ? (byte)1 : (byte)0); // 2023/02/17 Warning対応
				status.Enabled=(enabled!=0);
			}
			GC.KeepAlive(this); // 2018/09/22
		}
	}
}
