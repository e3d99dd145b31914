/*
 * Lets the user view and edit the named image entries attached to drawing entities, and move image
 * files into or out of the document as embedded images. ImageSetting is a command: OnInitialize
 * records target IDs from its arguments, and OnStart either edits those at once or waits for a
 * selection that OnEnter then edits. ImageSettingEdit merges the image properties of all targets
 * into one name-keyed set of dialog entries and marks names that not every target shares. It then
 * shows ImageSettingDialog, whose embed and release events are handled by EmbeddedImagesInfo and
 * ReleaseImages. An OK result goes to ImageSettingUpdate, which writes the changes back to each
 * selected entity and flushes them once, while ImageSettingInformationDialog asks whether a
 * same-named entry may be overwritten.
 */
using System;
using System.Collections;
using ValleLia.Drawing;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Entities.Facility;
using ValleLia.Commands.Parts;
using System.IO;
using System.Runtime.ExceptionServices;
using ValleLia.Tools;
using Container = System.ComponentModel.Container;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// ImageSettingに対して表示されるコマンドコラスを提供します。
	/// </summary>
	public class ImageSetting : Command
	{
		#region メンバ变数
		/// <summary>
		/// 要素を選択するための変数
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// 変更を適用する要素へのIDと対応する図のIDを設定するための変数
		/// </summary>
		private Dictionary<uint, uint[]> entityIDs;
		#endregion // メンバ变数

		#region コンストラクション
		/// <summary>
		/// ImageSettingコマンドクラスのコンストラクタです。
		/// </summary>
		public ImageSetting()
		{
		}
		#endregion // コンストラクション

		#region メソッド
		/// <summary>
		/// イベント OnInitializeCommand()を捕らえる呼出し可能メソッドです。
		/// </summary>
		/// <param name="cmd">実行コマンド引数配列</param>
		/// <param name="args">引数配列</param>
		/// <param name="selectEntity">選択要素</param>
		/// <returns>このコマンドを続けて実行する場合は true を返します。</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			int i;
			uint key;

			// ObjectStart records whether entities were already selected when the command began.
			// OnEnter uses it to end after one edit instead of waiting for another selection.
			ObjectStart = (selectEntity.Count > 0);
			this.selectEntity = selectEntity;
			entityIDs = new Dictionary<uint, uint[]>();

			// Arguments from index 1 onward are read in pairs: a key, then a list of IDs under
			// that key. The loop runs only while a full pair remains, so a lone trailing argument
			// is ignored, and a repeated key keeps its last list. For example, with five arguments
			// the pairs at 1–2 and 3–4 are read and i stops at 5.
			i = 1;
			while (i < args.Length - 1)
			{
				key = StringConvert.ToUInt32(args[i]);
				entityIDs[key] = StringConvert.ToUInt32Array(args[i + 1]);
				i += 2;
			}

			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// イベント OnStart()を捕らえる呼出し可能メソッドです。
		/// </summary>
		public override void OnStart()
		{
			// Targets given as arguments are edited at once with no selection step. Otherwise the
			// command waits for the user to pick entities, and OnEnter does the edit.
			if (entityIDs.Count > 0)
			{
				ImageSettingEdit();
				CommandEnd();
			}
			else
			{
				SelectItem = selectEntity;
				OperationMessage = "イメージを設定する要素を選択してください";
			}
		}

		/// <summary>
		/// イベント OnEnd()を捕らえる呼出し可能メソッドです。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// イベント OnEnter()を捕らえる呼出し可能メソッドです。
		/// </summary>
		public override void OnEnter()
		{
			if (selectEntity.Count == 0)
			{
				CommandEnd();
			}
			else
			{
				// Key 0 holds the current selection. ImageSettingUpdate writes only to the
				// entities under this key, and the dialog is editable only when this key exists.
				entityIDs.Add(0, selectEntity.GetEntityIDs().ToArray());
				ImageSettingEdit();

				// With a preselection the command ends after one edit. Otherwise the IDs and
				// selection are cleared so the user can pick and edit another set. Clearing
				// entityIDs also means the next Add of key 0 does not meet an existing key, which
				// Dictionary.Add would reject.
				if (ObjectStart)
				{
					CommandEnd();
				}
				else
				{
					entityIDs.Clear();
					selectEntity.Clear();
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// イベント OnBack()を捕らえる呼出し可能メソッドです。
		/// </summary>
		public override void OnBack()
		{
			// When changes were flushed during this command, Back undoes them; when there are
			// none, Back leaves the command.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// イベント OnBackStatus()を捕らえる呼出し可能メソッドです。
		/// </summary>
		/// <param name="status">制御情報</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// イベント OnShownContextForm()を捕らえる呼出し可能メソッドです。
		/// </summary>
		/// <param name="contextForm">形状となるフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// イメージ設定編集時の処理を行います
		/// </summary>
		private void ImageSettingEdit()
		{
			bool isOk;
			int i;
			int relativeState;
			int index;
			uint id;
			uint[] ids;
			List<string> nameList;
			string path;
			string relative;
			string guid;
			ImageSettingDialog.TagImageSetting imageSetting;
			ImageProperty property;
			Entity entity;
			Dictionary<string, ImageSettingDialog.TagImageSetting> imageSettings;
			StringCollection usingByOtherEntities;
			ImageProperties imageProperties;
			ImageSettingDialog dialog;
			IEnumerator enumerator;
			IDisposable disposable;
			Dictionary<uint, uint[]>.KeyCollection.Enumerator eKey;

			// usingByOtherEntities collects names that some targets have and others lack.
			// imageSettings ends up holding only names present on every target found, and each
			// entry keeps one per-entity value in GUIDs, FileNames and Relatives.
			usingByOtherEntities = new StringCollection();
			imageSettings = new Dictionary<string, ImageSettingDialog.TagImageSetting>();

			Application.PropertyInfos.GetInfos("イメージ", false);

			isOk = false;
			// Each ID under a key is looked up with FindEntity(key, ID), and IDs with no Entity
			// are skipped. Per-entity data is stored under the entity ID, which ImageSettingUpdate
			// uses to read it back.
			eKey = entityIDs.Keys.GetEnumerator();
			while (eKey.MoveNext())
			{
				id = eKey.Current;
				ids = entityIDs[id];
				for (i = 0; i < ids.Length; i++)
				{
					uint key = ids[i];
					entity = FindEntity(id, key) as Entity;
					if (entity != null)
					{
						imageProperties = entity.GetImageProperties();
						if (imageProperties == null)
						{
							imageProperties = new ImageProperties();
						}
						// The first entity found seeds the entries; each later entity is merged
						// into them.
						if (!isOk)
						{
							enumerator = imageProperties.GetEnumerator();
							try
							{
								while (enumerator.MoveNext())
								{
									property = (ImageProperty)enumerator.Current;
									imageSetting = new ImageSettingDialog.TagImageSetting();
									imageSetting.Name = property.Name;
									imageSetting.Path = property.Path;
									// The seed RelativePath code is 1 for a relative path, 0 for
									// an absolute one, and 2 when the image is embedded. State is
									// 0 for embedded and 1 for a linked file.
									relativeState = (property.RelativePath) ? 1 : 0;
									imageSetting.RelativePath = relativeState;
									if (property.Embedded)
									{
										imageSetting.RelativePath = 2;
									}
									imageSetting.State = (property.Embedded) ? 0 : 1;
									imageSetting.GUIDs.Add(key, property.EmbeddedID);
									imageSetting.FileNames.Add(key, property.Path);
									imageSetting.Relatives.Add(key, imageSetting.RelativePath);
									imageSettings[property.Name] = imageSetting;
								}
							}
							finally
							{
								disposable = enumerator as IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
							isOk = true;
						}
						else
						{
							nameList = new List<string>();
							enumerator = imageProperties.GetEnumerator();
							try
							{
								while (enumerator.MoveNext())
								{
									property = (ImageProperty)enumerator.Current;
									// Names on this entity that the seed set lacks are only
									// recorded as not shared; they are never added as entries.
									if (!imageSettings.ContainsKey(property.Name))
									{
										if (!usingByOtherEntities.Contains(property.Name))
										{
											usingByOtherEntities.Add(property.Name);
										}
									}
								}
							}
							finally
							{
								disposable = enumerator as IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
							// A seeded name this entity lacks is queued in nameList and removed
							// after the loop. Removing it from imageSettings while enumerating its
							// Keys would break the enumeration.
							foreach (string kys in imageSettings.Keys)
							{
								imageSetting = imageSettings[kys];
								if (!imageProperties.Contains(imageSetting.Name))
								{
									nameList.Add(imageSetting.Name);
									if (!usingByOtherEntities.Contains(imageSetting.Name))
									{
										usingByOtherEntities.Add(imageSetting.Name);
									}
									continue;
								}
								index = imageProperties.Find(imageSetting.Name);
								path = imageSetting.Path;
								// Where entities disagree, the entry shows a mixed value: Path
								// becomes empty, State becomes 5, and RelativePath becomes 2. For
								// example, if one entity links a file relatively and another links
								// it absolutely, RelativePath becomes 2 while State stays 1.
								if (imageProperties[index].Path != path)
								{
									imageSetting.Path = "";
								}
								if (((!imageProperties[index].Embedded) ? 1 : 0) != imageSetting.State)
								{
									imageSetting.State = 5;
								}
								if ((!imageProperties[index].RelativePath && imageSetting.RelativePath == 1) || (imageProperties[index].RelativePath && imageSetting.RelativePath == 0))
								{
									imageSetting.RelativePath = 2;
								}
								// The per-entity code still records this entity's own value (0, 1,
								// or 2 for embedded), whatever the merged value became.
								relativeState = (imageProperties[index].RelativePath) ? 1 : 0;
								relativeState = (!imageProperties[index].Embedded) ? relativeState : 2;
								guid = imageProperties[index].EmbeddedID;
								imageSetting.GUIDs.Add(key, guid);
								relative = imageProperties[index].Path;
								imageSetting.FileNames.Add(key, relative);
								imageSetting.Relatives.Add(key, relativeState);
							}
							foreach (string nl in nameList)
							{
								imageSettings.Remove(nl);
							}
						}
					}
				}
			}

			// Marks linked entries whose file cannot be used with State 2 before the dialog shows
			// them.
			ImageSettingsStateCheck(imageSettings);

			dialog = new ImageSettingDialog();
			dialog.EmbeddedImagesInfo += new EventHandler<ImageSettingDialog.EmbeddedEventArgs>(EmbeddedImagesInfo);
			dialog.ReleaseImages += new EventHandler<ImageSettingDialog.EmbeddedEventArgs>(ReleaseImages);
			// BaseDirectory is set only when the document has a file name.
			if (!string.IsNullOrEmpty(DocumentFileName))
			{
				dialog.BaseDirectory = StringConvert.MakeBasePath(DocumentFileName);
			}
			dialog.UsingNamesOne = usingByOtherEntities;
			dialog.ImageSettings = imageSettings;
			// Without key 0, that is when the targets came only from arguments, the dialog opens
			// read-only.
			dialog.ReadOnly = !entityIDs.ContainsKey(0);

			// Changes are written only when the dialog closes with OK.
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				ImageSettingUpdate(dialog);
			}
		}

		/// <summary>
		/// イメージ設定の変更を要素に適用します
		/// </summary>
		/// <param name="dialog">イメージ設定ダイアログ</param>
		private void ImageSettingUpdate(ImageSettingDialog dialog)
		{
			bool isFirst;
			bool isEternal;
			bool relative_proper;
			int i;
			int index;
			int index1;
			int relativeState;
			int order_step;
			uint key;
			uint[] ids;
			string path;
			string guid;
			string nameAndOrder;
			string relativePath;
			Entity entity;
			ImageProperty property;
			ImageProperties imageProperties;
			ImageProperties temp_imageProperties;
			ImageSettingDialog.TagImageSetting imageSetting;
			Dictionary<string, ImageSettingDialog.TagImageSetting> imageSettings;
			Dictionary<uint, string> fileNameList;
			List<string> nameList;
			List<string> nameOrder;
			ImageSettingInformationDialog informationDialog;

			// Writes the dialog results to each entity under key 0 in this order: removed names,
			// edited entries, new entries, then the dialog's name order. isFirst and isEternal are
			// shared by every overwrite question in this call. Once the user ticks the checkbox,
			// the answer given then is reused for later conflicts without asking again.
			imageSettings = dialog.ImageSettings;
			isEternal = false;
			isFirst = false;

			ids = entityIDs[0];
			for (i = 0; i < ids.Length; i++)
			{
				key = ids[i];
				entity = FindEntity(key) as Entity;
				if (entity == null)
				{
					continue;
				}

				imageProperties = entity.GetImageProperties();
				if (imageProperties != null)
				{
					// Names the user deleted in the dialog are removed first, so the edit loop
					// below cannot find them.
					foreach (string ris in dialog.RemoveImageSettings)
					{
						index = imageProperties.Find(ris);
						if (index != -1)
						{
							imageProperties.Remove(index);
						}
					}
					nameList = new List<string>();
					foreach (string its in imageSettings.Keys)
					{
						imageSetting = imageSettings[its];
						// Any nonzero per-entity code, including 2 for embedded, counts as a
						// relative path.
						relative_proper = (imageSetting.Relatives[key] != 0) ? true : false;
						// Entries are matched by their dictionary key; an entity that lacks that
						// name is left unchanged for this entry.
						index1 = imageProperties.Find(its);
						if (index1 != -1)
						{
							nameAndOrder = imageSetting.Name;
							// A key that differs from the stored Name means the image was renamed.
							// If the new name already exists on the entity with the same path, the
							// old entry is dropped and the existing one kept. Otherwise the existing
							// one is overwritten only when the user agrees; a declined overwrite
							// leaves both entries as they are.
							if (imageProperties[index1].Name != nameAndOrder)
							{
								index = imageProperties.Find(imageSetting.Name);
								if (index != -1)
								{
									// The old entry is queued for removal, so after the loop only
									// the entry under the new name remains.
									nameList.Add(imageProperties[index1].Name);
									fileNameList = imageSetting.FileNames;
									if (imageProperties[index].Path == fileNameList[key] && imageProperties[index].RelativePath == relative_proper)
									{
										continue;
									}
									if (!isFirst)
									{
										informationDialog = new ImageSettingInformationDialog(imageSetting.Name);
										isEternal = ModalDialog.Show(informationDialog) == DialogResult.Yes;
										isFirst = informationDialog.Eternal;
									}
									if (!isEternal)
									{
										nameList.Remove(imageProperties[index1].Name);
										continue;
									}
									// After a Yes, the existing entry takes this entry's path and
									// relative flag and becomes the target of the updates below.
									index1 = index;
									relativePath = imageSetting.FileNames[key];
									imageProperties[index].Path = relativePath;
									imageProperties[index].RelativePath = relative_proper;
								}
								imageProperties[index1].Name = imageSetting.Name;
							}
							// The path, relative flag and embedded ID for this entity are copied
							// from the dialog's per-entity dictionaries, which must hold this
							// entity's ID.
							relativePath = imageSetting.FileNames[key];
							imageProperties[index1].Path = relativePath;
							imageProperties[index1].RelativePath = relative_proper;
							guid = imageSetting.GUIDs[key];
							imageProperties[index1].EmbeddedID = guid;
						}
					}
					// Renamed-away entries are removed only after every dialog entry has been
					// processed.
					foreach (string nls in nameList)
					{
						index = imageProperties.Find(nls);
						if (index != -1)
						{
							imageProperties.Remove(index);
						}
					}
				}
				else
				{
					// An entity with no image properties starts from an empty set and receives
					// only the new entries.
					imageProperties = new ImageProperties();
				}

				// If a new entry's name already exists on the entity, it is merged only when its
				// path or relative flag differs and the user agrees; otherwise the entity's entry
				// is kept. An unknown name is added. State 0 takes the embedded ID stored under
				// key 0 by EmbeddedImagesInfo; any other State gives a linked path, made relative
				// for any nonzero RelativePath.
				foreach (ImageSettingDialog.TagImageSetting imageSettingSetting in dialog.NewImageSettings)
				{
					relativeState = (imageSettingSetting.RelativePath == 0) ? 0 : 1;
					relative_proper = relativeState != 0;
					index = imageProperties.Find(imageSettingSetting.Name);
					if (index != -1)
					{
						path = imageSettingSetting.Path;
						if (imageProperties[index].Path != path || imageProperties[index].RelativePath != relative_proper)
						{
							if (!isFirst)
							{
								informationDialog = new ImageSettingInformationDialog(imageSettingSetting.Name);
								isEternal = ModalDialog.Show(informationDialog) == DialogResult.Yes;
								isFirst = informationDialog.Eternal;
							}
							if (isEternal)
							{
								imageProperties[index].Path = imageSettingSetting.Path;
								relativeState = (imageSettingSetting.RelativePath == 0) ? 0 : 1;
								relative_proper = relativeState != 0;
								imageProperties[index].RelativePath = relative_proper;
							}
						}
					}
					else
					{
						property = new ImageProperty();
						if (imageSettingSetting.State == 0)
						{
							property.Name = imageSettingSetting.Name;
							property.Path = imageSettingSetting.Path;
							property.EmbeddedID = imageSettingSetting.GUIDs[0];
						}
						else
						{
							property.Name = imageSettingSetting.Name;
							property.Path = imageSettingSetting.Path;
							relativeState = (imageSettingSetting.RelativePath == 0) ? 0 : 1;
							relative_proper = relativeState != 0;
							property.RelativePath = relative_proper;
						}
						imageProperties.Add(property);
					}
				}

				// Names in dialog.NameOrder are pulled out of a copy and inserted back at the
				// front in that order; the remaining names keep their order after them. For
				// example, [A,B,C] with NameOrder [C,A] leaves [B], and inserting C at 0 and A at
				// 1 gives [C,A,B]. Names the entity lacks are skipped.
				nameOrder = new List<string>();
				temp_imageProperties = imageProperties.Clone() as ImageProperties;

				foreach (string order in dialog.NameOrder)
				{
					if (temp_imageProperties.Contains(order))
					{
						nameOrder.Add(order);
						temp_imageProperties.Remove(temp_imageProperties.Find(order));
					}
				}

				order_step = 0;
				foreach (string test_string in nameOrder)
				{
					temp_imageProperties.Insert(order_step, imageProperties[imageProperties.Find(test_string)]);
					order_step++;
				}

				// The reordered copy replaces the entity's image properties.
				entity.SetImageProperties(temp_imageProperties);
			}

			// All entity changes are flushed once, after every selected entity has been updated.
			FlushUpdateEntities();
		}

		/// <summary>
		/// ImageSettingsの値を確認して状態の値を変更する
		/// </summary>
		/// <param name="imageSettings">
		/// ImageSettingsのインスタンス
		/// </param>
		private void ImageSettingsStateCheck(Dictionary<string, ImageSettingDialog.TagImageSetting> imageSettings)
		{
			Dictionary<string, ImageSettingDialog.TagImageSetting> maps;
			ImageSettingDialog.TagImageSetting imageSetting;

			// The loop walks a copy, so writing an updated setting back into imageSettings does
			// not alter the dictionary being enumerated.
			maps = new Dictionary<string, ImageSettingDialog.TagImageSetting>(imageSettings);

			foreach (string key in maps.Keys)
			{
				imageSetting = maps[key];

				// Only linked entries seen on at most one entity are checked; entries merged from
				// several entities keep their state. State becomes 2 when the file at Path does
				// not exist or its upper-cased extension is not in the list. For example, ".jpeg"
				// becomes ".JPEG", which is not listed, so the entry gets State 2 even if the file
				// exists.
				if (imageSetting.State == 1 && imageSetting.FileNames.Count <= 1)
				{
					if (!File.Exists(imageSetting.Path))
					{
						imageSetting.State = 2;
						imageSettings[key] = imageSetting;
					}
					else
					{
						string extension = Path.GetExtension(imageSetting.Path).ToUpperInvariant();
						if (extension != ".BMP" && extension != ".JPG" && extension != ".GIF" && extension != ".TIF" && extension != ".PNG" && extension != ".PDF" && extension != ".DXF" && extension != ".DWG")
						{
							imageSetting.State = 2;
							imageSettings[key] = imageSetting;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ImageSettingDialog.MyEmbeddedImagesInfo()イベントを捕らえる呼出し可能なメソッドです。
		/// </summary>
		/// <param name="sender">イベントを送信したオブジェクト</param>
		/// <param name="arg">イベントデータ</param>
		private void EmbeddedImagesInfo(object sender, ImageSettingDialog.EmbeddedEventArgs arg)
		{
			int index;
			string guid;
			// Both loops enumerate clones of the settings and write their results into the
			// settings held by arg.
			Dictionary<string, ImageSettingDialog.TagImageSetting> imageSettings = new Dictionary<string, ImageSettingDialog.TagImageSetting>();
			string path;
			Dictionary<int, ImageSettingDialog.TagImageSetting> newImageSettings;
			string imageSettingGuid;
			string filePath;

			foreach (string key in arg.ImageSettings.Keys)
			{
				imageSettings.Add(key, arg.ImageSettings[key].Clone() as ImageSettingDialog.TagImageSetting);
			}

			foreach (string imageSettingName in imageSettings.Keys)
			{
				foreach (uint key in imageSettings[imageSettingName].FileNames.Keys)
				{
					imageSettingGuid = imageSettings[imageSettingName].GUIDs[key];
					filePath = imageSettings[imageSettingName].FileNames[key];

					// Only per-entity files without an embedded ID are embedded. A null result
					// from AddEmbeddedImageInfo counts as an error and leaves the entry unchanged.
					// On success the entry switches to embedded (State 0, relative code 2), and
					// its path keeps only the file name, so a path ending in "logo.png" becomes
					// "logo.png".
					if (string.IsNullOrEmpty(imageSettingGuid))
					{
						guid = AddEmbeddedImageInfo(filePath);

						if (guid == null)
						{
							arg.ErrorCount++;
						}
						else
						{
							arg.ImageSettings[imageSettingName].GUIDs[key] = guid;
							arg.ImageSettings[imageSettingName].State = 0;
							arg.ImageSettings[imageSettingName].Relatives[key] = 2;
							arg.ImageSettings[imageSettingName].Path = Path.GetFileName(filePath);
							arg.ImageSettings[imageSettingName].FileNames[key] = Path.GetFileName(filePath);
						}
					}
				}
			}

			newImageSettings = new Dictionary<int, ImageSettingDialog.TagImageSetting>();

			foreach (int newKey in arg.NewImageSettings.Keys)
			{
				newImageSettings.Add(newKey, arg.NewImageSettings[newKey].Clone() as ImageSettingDialog.TagImageSetting);
			}

			// Every new entry is embedded from its Path, and the results are added under key 0,
			// which ImageSettingUpdate later reads as GUIDs[0].
			foreach (int newKey in newImageSettings.Keys)
			{
				index = newKey;
				path = newImageSettings[index].Path;
				guid = AddEmbeddedImageInfo(path);

				if (guid == null)
				{
					arg.ErrorCount++;
				}
				else
				{
					arg.NewImageSettings[index].GUIDs.Add(0, guid);
					arg.NewImageSettings[index].State = 0;
					arg.NewImageSettings[index].Relatives.Add(0, 2);
					arg.NewImageSettings[index].Path = Path.GetFileName(path);
					arg.NewImageSettings[index].FileNames.Add(0, Path.GetFileName(path));
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ImageSettingDialog.MyReleaseImages()イベントを捕らえる呼出し可能なメソッドです。
		/// </summary>
		/// <param name="sender">イベントを送信したオブジェクト</param>
		/// <param name="arg">イベントデータ</param>
		private void ReleaseImages(object sender, ImageSettingDialog.EmbeddedEventArgs arg)
		{
			int index;
			string guid;
			string fileName;
			string path;
			string foldPath = arg.Path;
			string resultPath;
			List<string> guidList;
			List<string> relativeFileNameList;
			Dictionary<string, ImageSettingDialog.TagImageSetting> imageSettings;
			Dictionary<int, ImageSettingDialog.TagImageSetting> newImageSettings;
			ImageSettingDialog.TagImageSetting setting;
			string imageSettingGuid;
			string filePath;

			// Without a target folder the event changes nothing.
			if (string.IsNullOrEmpty(foldPath))
			{
				GC.KeepAlive(this);
				return;
			}

			imageSettings = new Dictionary<string, ImageSettingDialog.TagImageSetting>();

			foreach (string key in arg.ImageSettings.Keys)
			{
				imageSettings.Add(key, arg.ImageSettings[key].Clone() as ImageSettingDialog.TagImageSetting);
			}

			// guidList and relativeFileNameList track what has already been written out in this
			// call. A file name that repeats gets a unique name in the folder, and an entry whose
			// ID and file name were both already seen is skipped.
			guidList = new List<string>();
			relativeFileNameList = new List<string>();
			foreach (string imageName in imageSettings.Keys)
			{
				foreach (uint key in imageSettings[imageName].FileNames.Keys)
				{
					imageSettingGuid = imageSettings[imageName].GUIDs[key];
					filePath = imageSettings[imageName].FileNames[key];

					if (!string.IsNullOrEmpty(imageSettingGuid) && !(guidList.Contains(imageSettingGuid) && relativeFileNameList.Contains(filePath)))
					{
						fileName = Path.GetFileName(filePath);

						// Only a file name already written in this call is renamed; the first file
						// with that name keeps it.
						if (relativeFileNameList.Contains(filePath))
						{
							char[] trimChars = new char[] { '.' };
							// The extension is passed without its leading valvavan and appended again
							// to the returned name.
							fileName = StringConvert.GetUniqueFileName(foldPath, Path.GetFileNameWithoutExtension(filePath), Path.GetExtension(filePath).TrimStart(trimChars));
							fileName = fileName + Path.GetExtension(filePath);
						}

						resultPath = foldPath + "\\" + fileName;

						if (ReleaseEmbeddedImageInfo(imageSettingGuid, resultPath) == false)
						{
							arg.ErrorCount++;
						}

						guidList.Add(imageSettingGuid);
						relativeFileNameList.Add(Path.GetFileName(resultPath));

						guid = "";
						// After release the entry becomes a linked file at the absolute
						// resultPath: its ID is cleared, State becomes 1 and the relative code
						// becomes 0.
						arg.ImageSettings[imageName].GUIDs[key] = guid;

						arg.ImageSettings[imageName].State = 1;
						arg.ImageSettings[imageName].Relatives[key] = 0;
						arg.ImageSettings[imageName].Path = resultPath;
						arg.ImageSettings[imageName].FileNames[key] = resultPath;
					}
				}
			}

			newImageSettings = new Dictionary<int, ImageSettingDialog.TagImageSetting>();

			foreach (int newKey in arg.NewImageSettings.Keys)
			{
				newImageSettings.Add(newKey, arg.NewImageSettings[newKey].Clone() as ImageSettingDialog.TagImageSetting);
			}

			foreach (int newKey in newImageSettings.Keys)
			{
				index = newKey;
				setting = newImageSettings[index];

				foreach (uint fileNameIndex in setting.FileNames.Keys)
				{
					guid = setting.GUIDs[fileNameIndex];
					fileName = setting.FileNames[fileNameIndex];

					// New entries always take a unique file name in the folder, whether or not
					// that name was used earlier in this call.
					if (!string.IsNullOrEmpty(guid) && !(guidList.Contains(guid) && relativeFileNameList.Contains(fileName)))
					{
						path = foldPath + "\\" + StringConvert.GetUniqueFileName(foldPath, Path.GetFileNameWithoutExtension(fileName), Path.GetExtension(fileName).TrimStart('.')) + Path.GetExtension(fileName);

						if (ReleaseEmbeddedImageInfo(guid, path) == false)
						{
							arg.ErrorCount++;
						}

						guidList.Add(guid);
						guidList.Add(Path.GetFileName(path));

						guid = "";
						// The new entry is switched to a linked file at the written path, just as
						// existing entries are above.
						arg.NewImageSettings[index].GUIDs[fileNameIndex] = guid;

						arg.NewImageSettings[index].State = 1;
						arg.NewImageSettings[index].Relatives[fileNameIndex] = 0;
						arg.NewImageSettings[index].Path = path;
						arg.NewImageSettings[index].FileNames[fileNameIndex] = path;
					}
				}
			}

			GC.KeepAlive(this);
		}
		#endregion // メソッド
	}

	/// <summary>
	/// A Yes/No question that ImageSettingUpdate shows when an image name already exists on an
	/// entity with a different setting. Its checkbox makes the answer apply to later conflicts in
	/// the same update.
	/// </summary>
	public class ImageSettingInformationDialog : Form
	{
		public ImageSettingInformationDialog(string name)
		{
			bool succeeded = false;

			// If building the form throws, the partly built form is disposed before the exception
			// leaves the constructor.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				// The name shown in the message is the image name that caused the conflict.
				messageLabel1.Text = string.Format("｢{0}｣は別の設定で既に要素に設定されています。", name);

				GC.KeepAlive(this);
				succeeded = true;
			}
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Builds the layout from the form's resources. The Yes and No buttons return
		/// DialogResult.Yes and DialogResult.No and also serve as the accept and cancel buttons, so
		/// Enter answers Yes and Esc answers No.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources;

			resources = new ComponentResourceManager(typeof(ImageSettingInformationDialog));
			messageLabel1 = new Label();
			eternalCheckBox = new CheckBox();
			messageLabel2 = new Label();
			noButton = new Button();
			yesButton = new Button();
			SuspendLayout();

			//
			// messageLabel1
			//
			resources.ApplyResources(messageLabel1, "messageLabel1");
			messageLabel1.Name = "messageLabel1";

			//
			// eternalCheckBox
			//
			resources.ApplyResources(eternalCheckBox, "eternalCheckBox");
			eternalCheckBox.Name = "eternalCheckBox";
			eternalCheckBox.UseVisualStyleBackColor = true;

			//
			// messageLabel2
			//
			resources.ApplyResources(messageLabel2, "messageLabel2");
			messageLabel2.Name = "messageLabel2";

			//
			// noButton
			//
			resources.ApplyResources(noButton, "noButton");
			noButton.DialogResult = DialogResult.No;
			noButton.Name = "noButton";
			noButton.UseVisualStyleBackColor = true;

			//
			// yesButton
			//
			resources.ApplyResources(yesButton, "yesButton");
			yesButton.DialogResult = DialogResult.Yes;
			yesButton.Name = "yesButton";
			yesButton.UseVisualStyleBackColor = true;

			//
			// ImageSettingInformationDialog
			//
			AcceptButton = yesButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			CancelButton = noButton;

			Button button;
			Button button2;
			CheckBox checkBox;
			Label label;
			Label label2;
			label = messageLabel1;
			Controls.Add(label);
			checkBox = eternalCheckBox;
			Controls.Add(checkBox);
			label2 = messageLabel2;
			Controls.Add(label2);
			button = noButton;
			Controls.Add(button);
			button2 = yesButton;
			Controls.Add(button2);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ImageSettingInformationDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// eternalCheckBox は チェックされているのなら、true,チェックされていないのなら false
		/// </summary>
		public bool Eternal => eternalCheckBox.Checked;

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// With disposing set, the components are released first, and the base form is still
			// disposed if that throws. Otherwise only the base cleanup runs.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void DisposeComponents()
		{
			IContainer container;

			container = components;
			if (container != null)
			{
				((IDisposable)container).Dispose();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Its checked state is read through Eternal after the dialog closes.
		/// </summary>
		private CheckBox eternalCheckBox;

		private Label messageLabel1;

		private Label messageLabel2;

		private Button noButton;

		private Button yesButton;

		private Container components;
	}
}
