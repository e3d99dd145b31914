/*
 * Moves the selected entities to another layer of the same part family, in one of two modes chosen
 * by the fourth command word. With "Entity" it hands the stored selection back as SelectItem and
 * waits. When the user then picks an entity, OnSelectChangedEntity maps each remembered entity
 * onto the picked entity's layer prefix while keeping the entity's own suffix. Any other word runs
 * LayerChange at once, which derives the part's base layer name from a PartsCenterPoint and sends
 * the entities to the view layer named by that word. OnInitialize must run first, since both paths
 * use the entities and selection it stores.
 */
using System;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class PartsLayerChange : Command
	{
		/// <summary>
		/// Snapshot of the selection taken in OnInitialize just before the selection is cleared;
		/// both modes move these entities.
		/// </summary>
		private DbEntities entities;
		private string command;
		private SelectEntity cmdSelectEntity;

		public PartsLayerChange()
		{
		}

		/// <summary>
		/// コマンド引数で初期化
		/// </summary>
		/// <param name="cmd">コマンド名</param>
		/// <param name="args">引数</param>
		/// <returns>初期化に成功>なら</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			entities = selectEntity.GetEntities();
			selectEntity.Clear();

			cmdSelectEntity = selectEntity;

			command = null;

            // cmd[3] is the mode word, and with fewer than four words initialization returns
            // false.
            if (3 < cmd.Length)
            {
                command = cmd[3];
            }

			return (command != null);
		}

		/// <summary>
		/// 起動時処理
		/// </summary>
		public override void OnStart()
		{
			if(command == "Entity")
			{
				this.SelectItem = cmdSelectEntity;
			}
			else
			{
				LayerChange();
			}
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// 図面要素などの変更イベント
		/// </summary>
		public override void OnSelectChangedEntity() 
		{
			if(cmdSelectEntity.Count == 0)
			{
				return;
			}
			// Only the first selected entity counts, and its layer name supplies the new prefix.
			Entity entity0 = (Entity)cmdSelectEntity[0].Entity;

			string entityidname = entity0.LayerName;
			if(!entityidname.Contains("-"))
			{
				return;
			}
			// The prefix is everything before the last '-'. Example: a picked layer "A-x-1" gives
			// "A-x". An entity on "B-2" keeps "-2" and moves to "A-x-2" if Layers.FindLayer finds
			// that layer; otherwise it stays where it is.
			entityidname = entityidname.Substring(0, entityidname.LastIndexOf("-"));

			string layername;
			ValleLia.Drawing.Layer layer;
			Entity entity;
			foreach(DbEntity e in entities.Values)
			{
				entity = e as Entity;

				layername = entity.LayerName;
				if(!layername.Contains("-"))
				{
					continue;
				}
				layername =layername.Substring(layername.LastIndexOf("-"));

				layer = Layers.FindLayer(entityidname + layername);

				if(layer != null)
				{
					entity.LayerID = layer.ID;
				}
			}

			FlushUpdateEntities();

			// A single pick finishes the command, with the layer updates flushed just before.
			CommandEnd();
		}

		private void LayerChange()
		{
			string layerNameBase = null;

            //もし部品中心点があれば、ベース部品名をセットする
            PartsCenterPoint pcp = null;
            // If the set holds several PartsCenterPoint entities, the last one enumerated becomes
            // the reference.
            foreach (DbEntity entity in entities.Values)
            {
                //移動前の図面要素の情報をバックアップする
                entity.Backup();
                if (entity.GetType() == typeof(PartsCenterPoint))
                {
                    pcp = entity as PartsCenterPoint;
                }

            }
            // Without a PartsCenterPoint nothing is moved or flushed, although the entities were
            // backed up and CommandEnd still runs.
            if (pcp != null)
            {
                DbEntities entities0 = FindEntities(typeof(Layer));

                layerNameBase = null;
                if (entities0 != null)
                {
                    foreach (DbEntity entity0 in entities0.Values)
                    {
                        Layer layer0 = entity0 as Layer;

                        //部品中心点と同じレイヤならベース部品名を取得
                        if (layer0.ID == pcp.LayerID)
                        {
                            // Only the center point's own layer is examined, and only if its name
                            // ends in one of six " - " view suffixes. The base is cut one
                            // character before the last '-' to drop the space: in "Part - 平面" the
                            // last '-' is at index 5, so Substring(0, 4) gives "Part".
                            if (layer0.Name.EndsWith(" - 平面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                            else if (layer0.Name.EndsWith(" - 裏面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                            else if (layer0.Name.EndsWith(" - 正面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                            else if (layer0.Name.EndsWith(" - 背面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                            else if (layer0.Name.EndsWith(" - 右面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                            else if (layer0.Name.EndsWith(" - 左面"))
                            {
                                layerNameBase = layer0.Name.Substring(0, layer0.Name.LastIndexOf('-') - 1);
                                break;
                            }
                        }
                    }
                }

                // The mode word picks the suffix to append; a word outside these six leaves the
                // bare base name, which is then looked up as a layer name itself.
                if (command == "Top")
                {
                    //平面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 平面";
                    }
                }
                else if (command == "Bottom")
                {
                    //裏面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 裏面";
                    }
                }
                else if (command == "Right")
                {
                    //右面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 右面";
                    }
                }
                else if (command == "Left")
                {
                    //左面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 左面";
                    }
                }
                else if (command == "Front")
                {
                    //正面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 正面";
                    }
                }
                else if (command == "Back")
                {
                    //背面図へ
                    if (layerNameBase != null)
                    {
                        layerNameBase += " - 背面";
                    }
                }
                // UInt32.MaxValue marks "no target layer". It remains if the base name is null or
                // no Layer has exactly that name, and then no entity is moved. entities0 is
                // non-null whenever layerNameBase is, because the base can only come from it.
                uint layerid = System.UInt32.MaxValue;
                if (layerNameBase != null)
                {
                    foreach (DbEntity entity0 in entities0.Values)
                    {
                        Layer layer0 = entity0 as Layer;

                        if(layer0.Name == layerNameBase)
                        {
                            layerid = layer0.ID;
                            break;
                        }
                    }
                }
                //移動する
                foreach (DbEntity entity in entities.Values)
                {
                    //レイヤ移動
                    if(layerid != System.UInt32.MaxValue)
                    {
                        (entity as Entity).LayerID = layerid;
                    }
                }

                this.FlushUpdateEntities();
            }
            this.CommandEnd();

        }

    }
}
