/*
 * Joins two selected electric wires end to end. OnCommandStatus enables the command only when the
 * selection yields two usable wires. OnInitialize stores the selection, and OnStart reruns the
 * same search through CheckElectricWireMode to choose which end of each wire to join.
 * ConnectElectricWire then checks those ends and connects them, and OnStart flushes entity updates
 * with the auto-wiring hidden-line flags raised and redraws. The search is static and takes the
 * selection as a parameter so the status check needs no instance, while the instance overload
 * reads the stored field, so OnInitialize must run before OnStart.
 */
using System;

using System.Diagnostics.CodeAnalysis;

using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;


namespace ValleLia.Commands.Electric
{
	public class ElectricWireConnect : Command
	{
		#region ÉfÅ[É^ÉÅÉìÉo
		/// <summary>
		/// Selection handed in by OnInitialize; OnStart reads it and clears it when done.
		/// </summary>
		private SelectEntity						selectEntity;
		#endregion


		#region ÉRÉìÉXÉgÉâÉNÉ^
		public ElectricWireConnect()
		{
		}
		#endregion


		/// <summary>
        /// 対象デバイス指定
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="status"></param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
			// The command is always listed but starts disabled; it is enabled only with at least
			// two selected entries from which two wires with displayable points can be picked.
			status.Exists = true;
			status.Enabled = false;

			if(1 < selectEntity.Count)
			{
				if(CheckElectricWireMode(selectEntity))
				{
					status.Enabled = true;
				}
			}
        }


        #region Command É\Å[ÉhÉRÅ[Éh
        [SuppressMessageAttribute("Microsoft.Performance", "CA1811")]
        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
			this.selectEntity = selectEntity;
			return true;
        }


        [SuppressMessageAttribute("Microsoft.Performance", "CA1811")]
        public override void OnStart()
        {
			ElectricWire	ep0_conn = null;
			Boolean			start0  = false;
			ElectricWire	ep1_conn = null;
			Boolean			start1  = false;
			// The outputs name the two wires and, for each, true to join at its first display
			// point or false for its last.
			if(CheckElectricWireMode(ref ep0_conn, ref start0, ref ep1_conn, ref start1))
			{
				//	Ç€ÇΩÇ¢ÇÕçﬁÇΩ.
				ConnectElectricWire(ep0_conn, start0, ep1_conn, start1);

				// The two flags are raised only around FlushUpdateEntities and lowered right
				// after, so hidden-line updating of auto wiring is on just for this flush; the
				// flush runs whatever ConnectElectricWire returned.
				EnabledUpdateAutoWiringHiddenLine       = true;
				EnabledUpdateAutoWiringHiddenLineInEdit = true;
				FlushUpdateEntities();
				EnabledUpdateAutoWiringHiddenLine       = false;
				EnabledUpdateAutoWiringHiddenLineInEdit = false;
				Invalidate();
			}
			// The selection is cleared and the command ended on every path, including when no pair
			// was found.
			selectEntity.Clear();
			CommandEnd();
        }


        [SuppressMessageAttribute("Microsoft.Performance", "CA1811")]
        public override void OnEnd()
        {
        }
        #endregion


        #region Ç’Ç∆Ç§Ç°ÉÇÅ[Éhî€èÿãjîªíË
		/// <summary>
		/// Takes the first two selected entities whose exact type is ElectricWire, that have a
		/// viewport and at least two display points; later wires are ignored, and a wire with too
		/// few points is dropped so the next wire takes slot 0. It picks the closest pair of ends,
		/// then may swap the wires so the one whose chosen end lies nearer the pick point comes
		/// first. Returns true only when both slots are filled.
		/// </summary>
		private static Boolean CheckElectricWireMode(SelectEntity selectEntity, ref ElectricWire electricWire0,ref Boolean start0, ref ElectricWire electricWire1, ref Boolean start1)
		{
			// With fewer than two entries the ref outputs are returned unchanged.
			if(selectEntity.Count < 2)
			{
				return false;
			}

			electricWire0 = null;
			electricWire1 = null;
			start0        = false;
			start1        = false;

			//	êLí∑ê¸Ç‹ÇΩÇ¢ÇÕçﬁÇΩ.
			PointArray	pa0 = null;
			PointArray	pa1;
			Double		dist0;
			Double		dist1;
			Point		pt0;
			Point		pt1; 

			// SelectNo of the first wire when it was picked by point; stays -1 otherwise, and the
			// swap below needs the second wire to carry the same number.
			Int32		selNo = -1;
			for(Int32 c  = 0 ; c  < selectEntity.Count ; c ++)
			{
				if(selectEntity[c].Entity.GetType() == typeof(ElectricWire) && selectEntity[c].Viewport != null)
				{
					if(electricWire0 == null)
					{
						Drawing.Viewport	vport;

						electricWire0 = (ElectricWire)(selectEntity[c].Entity);
						vport         = selectEntity[c].Viewport;
						pa0           = electricWire0.GetDisplayPoints(vport);
						if(pa0 == null || pa0.Count < 2)
						{
							//	ï\é¶ç¿ïWçÏê¨ÇÃéÊìæÇ©Ç»Ç¢.
							pa0           = null;
							electricWire0 = null;
						}
						else
						{
							if(selectEntity[c].Method == SelectedEntity.SelectMethod.Point)
							{
								selNo = selectEntity[c].SelectNo;
							}
						}
					}
					else if(electricWire1 == null)
					{
						Drawing.Viewport	vport;

						electricWire1 = (ElectricWire)(selectEntity[c].Entity);
						vport         = selectEntity[c].Viewport;
						pa1           = electricWire1.GetDisplayPoints(vport);
						if(pa1 == null || pa1.Count < 2)
						{
							//	ï\é¶ç¿ïWçÏê¨ÇÃéÊìæÇ©Ç»Ç¢.
							electricWire1 = null;
						}
						else
						{
							//	ç≈í‹ÇÃë§Çå≈íË.
							start0 = true;
							// Pairings are tried start-start, start-end, end-start, end-end; a
							// later one wins only when strictly shorter, so ties keep the earlier.
							// Example: if wire 0's last point is nearest wire 1's first point, the
							// result is start0 false, start1 true.
							start1 = true;

							//	2-2.
							Point	s0 = pa0[0];
							Point	e0 = pa1[0];
							dist0 = s0.DistanceXY(e0);

							//	2-1.
							s0 = pa0[0];
							e0 = pa1[pa1.Count - 1];
							dist1 = s0.DistanceXY(e0);
							if(dist1 < dist0)
							{
								dist0  = dist1;
								start0 = true;
								start1 = false;
							}

							//	1-2.
							s0 = pa0[pa0.Count - 1];
							e0 = pa1[0];
							dist1 = s0.DistanceXY(e0);
							if(dist1 < dist0)
							{
								dist0  = dist1;
								start0 = false;
								start1 = true;
							}

							//	1-1.
							e0 = pa0[pa0.Count - 1];
							s0 = pa1[pa1.Count - 1];
							dist1 = s0.DistanceXY(e0);
							if(dist1 < dist0)
							{
								start0 = false;
								start1 = false;
							}

							//	êÊÇ…ëIëIÇµÇΩï˚ÇÃê¸Ç0èÍèäÇópÇ¢ÇÈ.
							if(selectEntity[c].Method == SelectedEntity.SelectMethod.Point && selNo == selectEntity[c].SelectNo)
							{
								Point	p_start0;
								Point	p_start1;
							
								p_start0 = new Point();
								p_start1 = new Point();
								if(start0)
								{
									p_start0 = pa0[0];
								}
								else
								{
									p_start0 = pa0[pa0.Count - 1];
								}
								if(start1)
								{
									p_start1 = pa1[0];
								}
								else
								{
									p_start1 = pa1[pa1.Count - 1];
								}
							
								// Both chosen ends go through the second wire's viewport matrix,
								// then scale, then offset, in that order, before being measured to
								// SelectPaperPoint2.
								p_start0 *= selectEntity[c].Viewport.TransformMatrix;
								p_start0 *= selectEntity[c].Viewport.TransformScale;
								p_start0 += selectEntity[c].Viewport.TransformOffset;
								p_start1 *= selectEntity[c].Viewport.TransformMatrix;
								p_start1 *= selectEntity[c].Viewport.TransformScale;
								p_start1 += selectEntity[c].Viewport.TransformOffset;

								pt0      = selectEntity[c].SelectPaperPoint2;
								pt1      = selectEntity[c].SelectPaperPoint2;
								// If wire 0's end is farther from the pick than wire 1's, the
								// wires and their start flags are swapped, so the wire whose end
								// is nearer the pick becomes wire 0.
								if(p_start0.DistanceXY(pt0) > p_start1.DistanceXY(pt1))
								{
									Boolean	bt;

									electricWire1 = electricWire0;
									electricWire0 = (ElectricWire)(selectEntity[c].Entity);

									bt     = start0;
									start0 = start1;
									start1 = bt;
								}
							}
						}
					}
				}
			}

			//	å©Ç¬ÇØÇÈ.
			if(electricWire0 != null && electricWire1 != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Status-check form: discards the found wires and reports only whether a pair exists.
		/// </summary>
		private static Boolean CheckElectricWireMode(SelectEntity selectEntity)
		{
			ElectricWire	ep0_conn = null;
			Boolean			start0  = false;
			ElectricWire	ep1_conn = null;
			Boolean			start1  = false;

			return CheckElectricWireMode(selectEntity, ref ep0_conn, ref start0, ref ep1_conn, ref start1);
		}


		private Boolean CheckElectricWireMode(ref ElectricWire electricWire0, ref Boolean start0, ref ElectricWire electricWire1, ref Boolean start1)
		{
			return CheckElectricWireMode(selectEntity, ref electricWire0, ref start0, ref electricWire1, ref start1);
		}
		#endregion


		#region Ç’Ç∆Ç§Ç°ÉÇÅ[Éhê⁄ë±
		/// <summary>
		/// The join is allowed only when the chosen end of each wire has no symbol link. Example:
		/// start0 true with wire 0's start free, start1 true but wire 1's start linked gives check
		/// false, so an error is stocked and false returned; otherwise the result of Connect is
		/// returned.
		/// </summary>
		private Boolean ConnectElectricWire(ElectricWire electricWire0, Boolean start0,  ElectricWire electricWire1, Boolean start1)
		{
			#region É`ÉFÉbÉNÇ∑ÇÈ
			Boolean	check = false;
			if(!electricWire0.IsLinkedSymbolS && start0)
			{
				if(!electricWire1.IsLinkedSymbolS) check |= start1;
				if(!electricWire1.IsLinkedSymbolE) check |= !start1;
			}
			if(!electricWire0.IsLinkedSymbolE && !start0)
			{
				if(!electricWire1.IsLinkedSymbolS) check |= start1;
				if(!electricWire1.IsLinkedSymbolE) check |= !start1;
			}
			if(!check)
			{
				Message.Stock.Error("Cannot combine endpoint connected with a symbol of single line.");
				return false;
			}
			#endregion

			return electricWire0.Connect(start0, electricWire1, start1, true);
		}
		#endregion
	}
}
