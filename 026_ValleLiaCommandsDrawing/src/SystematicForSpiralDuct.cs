/*
 * Collects spiral-duct fabrication data for one systematic as a list of entries. Routes that can
 * be numbered get entries under their systematic number, while joints, flexible-duct routes and
 * entities that cannot be numbered get unnumbered (-1) entries. Add and AddJoint build an entry
 * per entity and fill its before and next joint data. They then either merge the entity into an
 * existing entry with the same number and equal data, or append the entry; flexible ducts also
 * pass their number along their bend route. Once entries exist, SetFlexibleDuctData attaches
 * flexible-duct joints as over joints to the joints touching each duct, then calls
 * SetFlexibleDuctData2 to spread those lists to neighbouring route joints, both passes sharing one
 * set of handled joint IDs. UpdateUnitChartHide, Clone, CompareTo and Equals work on the finished
 * entry list.
 */
using System;
using System.Collections.Generic;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// SystematicForSpiralDuctクラスです。
	/// </summary>
	public class SystematicForSpiralDuct : Systematic
	{
		#region メソッド

		///<summary>
		///データを追加します。
		///</summary>
		///<param name="fent">追加するフィッテング、パーツ、ダクト</param>
		///<param name="overlap">丸かぶり判定する場合true</param>
		///<returns>true:成功 false:失敗</returns>
		public override bool Add(FacilityEntity fent, bool overlap)
		{
			if (fent == null) return false;

			// Builds a fresh entry holding this entity; at the end it is either appended or only
			// its entity is merged into an existing entry with the same number.
			SystematicPipeForSpiralDuct pipe = new SystematicPipeForSpiralDuct();
			pipe.Add(fent, pipe.Data);

			// Numberable routes take their number and joint-use flags from the entity; anything
			// else becomes an unnumbered entry using only the before joint, the same shape
			// AddJoint and AddFlexibleDuct produce.
			if (Systematics.CanNumberingRoute(fent))
			{
				pipe.Number = fent.SystematicNumber;
				pipe.UseBeforeJoint = fent.UnitChartUseBeforeJoint;
				pipe.UseNextJoint = fent.UnitChartUseNextJoint;
			}
			else
			{
				pipe.Number = -1;
				pipe.UseBeforeJoint = true;
				pipe.UseNextJoint = false;
			}

			DbEntities bendRoute = null;
            // A flexible duct records its bend route on the before joint instead of calling Set,
            // and keeps the route for SetSystematicForFlexibleDuct below; when
            // GetBendRouteEntities gives null, neither step happens.
            if (fent.IsFlexibleDuct())
            {
                bendRoute = fent.GetBendRouteEntities();

                // 接続口には情報を設定する
                FabricateDataForSpiralDuct tmp = pipe.Data as FabricateDataForSpiralDuct;
                if (tmp != null && bendRoute != null)
                {
                    ((FabricateJointForSpiralDuct)tmp.BeforeJoint).SetFlexibleDuct(bendRoute);
                }
            }
            else
            {
                (pipe.Data as FabricateDataForSpiralDuct).Set(fent, false);
            }

			//丸かぶりする場合、ルート番号は変更しない
			//【SF-12-002】丸かぶり対策
			if (overlap && pipe.Number > 0)
			{
				// Only entries starting with a positive number reach here; FindPipe looks for an
				// entry with equal data, and a result of 0 or more renumbers the entity through
				// FabricateUpdateEntities and makes the new entry adopt that number, so the merge
				// below adds the entity to the matching entry.
				short number = FindPipe(pipe.Data);
				if (number >= 0)
				{
					Systematics.FabricateUpdateEntities(fent, fent.SystematicName, number, pipe.UseBeforeJoint, pipe.UseNextJoint , null, true);
					pipe.Number = number;
				}
			}

			//フレキ管の場合, 屈曲経路は一緒にシステマティック番号を設定する.
			if (bendRoute != null) SetSystematicForFlexibleDuct(fent, bendRoute);

			// 2012-08-31 システマティック番号が-1場合、様々なデータがあるので区別することができないから共通の扱いはできないので、追加する.
			if (this[pipe.Number] != null && pipe.Number != -1)
			{
				// An existing entry with the same number takes the entity only when its data
				// equals the new data; otherwise Add returns false and the new entry is discarded,
				// so one number never holds two different data shapes.
				SystematicPipeForSpiralDuct tmp = this[pipe.Number] as SystematicPipeForSpiralDuct;
				if (tmp.Data.Equals(pipe.Data))
				{
					tmp.Add(fent, pipe.Data);
				}
				else
				{
					return false;
				}
			}
			else
			{
				Pipes.Add(pipe);
			}

            return true;
		}

		/// <summary>
		/// パイプの接合部を追加します。
		/// </summary>
		/// <param name="fent">配管エンティティ</param>
		/// <param name="fentPipe">パイプエンティティ</param>
		/// <param name="overlap">丸かぶり判定するならtrue</param>
		/// <returns>true:成功 false:失敗</returns>
		public bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, bool overlap)
		{
			if (fent == null) return false;

			// Joint entries are always unnumbered with only the before joint in use, whatever
			// number the entity carries; the fabricate data is filled as in Add.
			SystematicPipeForSpiralDuct pipe = new SystematicPipeForSpiralDuct();
			pipe.Add(fent, pipe.Data);

			//パイプ集合管理を設定します。
			pipe.Number = -1;
			pipe.UseBeforeJoint = true;
			pipe.UseNextJoint = false;

			DbEntities bendRoute = null;
            if (fent.IsFlexibleDuct())
            {
                bendRoute = fent.GetBendRouteEntities();

                // 接続口には情報を設定する
                FabricateDataForSpiralDuct tmp = pipe.Data as FabricateDataForSpiralDuct;
                if (bendRoute != null)
                {
                    ((FabricateJointForSpiralDuct)tmp.BeforeJoint).SetFlexibleDuct(bendRoute);
                }
            }
            else
            {
                (pipe.Data as FabricateDataForSpiralDuct).Set(fent, false);
            }

            // The owning route entry is found by fentPipe's systematic number. With overlap on, an
            // identical existing joint may lend its numbers; otherwise the owner's MaxJointNo is
            // advanced. With no owning entry the new joint entry's own counter moves instead, and
            // a null fentPipe changes no counter.
            if (fentPipe != null)
            {
                SystematicPipeForSpiralDuct tmp = this[fentPipe.SystematicNumber] as SystematicPipeForSpiralDuct;
                if (tmp != null)
                {
                	if (overlap)
                	{
                		SetSystematicJointNumberForSameParts(tmp, pipe, fent);
                	}
                	else
	                {    
    	            	tmp.MaxJointNo++;
	                }
                }
                else
                {
					pipe.MaxJointNo++;
				}
            }

			//フレキ管の場合, 屈曲経路は一緒にシステマティック番号を設定する.
			if (bendRoute != null) SetSystematicForFlexibleDuct(fent, bendRoute);

			// 2012-08-31 システマティック番号が-1場合、様々なデータがあるので区別することができないから共通の扱いはできないので、追加する.
			if (this[pipe.Number] != null && pipe.Number != -1)
			{
				SystematicPipeForSpiralDuct tmp = this[pipe.Number] as SystematicPipeForSpiralDuct;
				if (tmp.Data.Equals(pipe.Data))
				{
					tmp.Add(fent, pipe.Data);
				}
				else
				{
					return false;
				}
			}
			else
			{
				// pipe.Number was set to -1 above and nothing in this method changes it, so
				// AddJoint ends by appending the joint as its own entry.
				Pipes.Add(pipe);
			}

            return true;
		}

		/// <summary>
		/// Runs AddJoint without overlap matching, so each call that finds an owning entry advances
		/// that entry's MaxJointNo.
		/// </summary>
		public override bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe)
		{
			return AddJoint(fent, fentPipe, false);
		}

		#region システマティック非表示更新
		/// <summary>
		/// システマティック番号を非表示にします。
		/// </summary>
		public override void UpdateUnitChartHide()
		{
			//すべてを非表示
			foreach (SystematicPipe systematicPipe in this.Pipes)
			{
				// Only numbered entries are examined. A before or next joint whose own systematic
				// number differs from the entry's number gets HideUnitChart set, together with
				// every spiral-duct joint in its FollowJoints and OverJoints lists.
				if (systematicPipe.Number >= 0)
				{
					foreach (FabricateData fabricateData in systematicPipe.IDs.Values)
					{
						FabricateDataForSpiralDuct data = fabricateData as FabricateDataForSpiralDuct;

						if ((data.BeforeJoint is FabricateJointForSpiralDuct) && ((FabricateJointForSpiralDuct)data.BeforeJoint).SystematicNumber != systematicPipe.Number)
						{
							((FabricateJointForSpiralDuct)data.BeforeJoint).HideUnitChart = true;

							//枝線
							if (((FabricateJointForSpiralDuct)data.BeforeJoint).FollowJoints != null)
							{
								foreach (FabricateJoint follow in ((FabricateJointForSpiralDuct)data.BeforeJoint).FollowJoints)
								{
									FabricateJointForSpiralDuct followForSpi = follow as FabricateJointForSpiralDuct;
									if (followForSpi != null)
									{
										followForSpi.HideUnitChart = true;
									}
								}
							}

							//主線
							if (((FabricateJointForSpiralDuct)data.BeforeJoint).OverJoints != null)
							{
								foreach (FabricateJoint over in ((FabricateJointForSpiralDuct)data.BeforeJoint).OverJoints)
								{
									FabricateJointForSpiralDuct overForSpi = over as FabricateJointForSpiralDuct;
									if (overForSpi != null)
									{
										overForSpi.HideUnitChart = true;
									}
								}
							}
						}

						// The next joint is tested independently of the before joint, so an entry
						// can flag either end, both or neither.
						if ((data.NextJoint is FabricateJointForSpiralDuct) && ((FabricateJointForSpiralDuct)data.NextJoint).SystematicNumber != systematicPipe.Number)
						{
							((FabricateJointForSpiralDuct)data.NextJoint).HideUnitChart = true;

							//枝線
							if (((FabricateJointForSpiralDuct)data.NextJoint).FollowJoints != null)
							{
								foreach (FabricateJoint follow in ((FabricateJointForSpiralDuct)data.NextJoint).FollowJoints)
								{
									FabricateJointForSpiralDuct followForSpi = follow as FabricateJointForSpiralDuct;
									if (followForSpi != null)
									{
										followForSpi.HideUnitChart = true;
									}
								}
							}

							//主線
							if (((FabricateJointForSpiralDuct)data.NextJoint).OverJoints != null)
							{
								foreach (FabricateJoint over in ((FabricateJointForSpiralDuct)data.NextJoint).OverJoints)
								{
									FabricateJointForSpiralDuct overForSpi = over as FabricateJointForSpiralDuct;
									if (overForSpi != null)
									{
										overForSpi.HideUnitChart = true;
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// このインスタンスのコピーを作成します。
		/// </summary>
		/// <returns>作成したインスタンス</returns>
		public override Systematic Clone()
		{
			// Header fields are copied and only spiral-duct entries are cloned; an entry of any
			// other type in Pipes is not carried over, so the copy can hold fewer entries.
			SystematicForSpiralDuct copy = new SystematicForSpiralDuct();

			copy.Name = this.Name;
			copy.Output = this.Output;
			copy.DeleteFlag = this.DeleteFlag;
			copy.Update = this.Update;

			copy.Pipes.Capacity = this.Pipes.Count;
			foreach (SystematicPipe item in this.Pipes)
			{
				SystematicPipeForSpiralDuct pipe = item as SystematicPipeForSpiralDuct;
				if (pipe != null)
				{
					copy.Pipes.Add(pipe.Clone());
				}
			}

			return copy;
		}

        /// <summary>
        /// インスタンスの大小関係を示す整数を返します。
        /// </summary>
		/// <param name="obj">比較するオブジェクト</param>
        /// <returns>より小さいときは負の数、より大きいときは正の数、同じときは0</returns>
		/// <exception cref="ArgumentException">objがSystematicForSpiralDuctのインスタンスでない場合</exception>
		public override int CompareTo(object obj)
		{
			string systemName1 = null;
			string systemName2 = null;

			// The runtime type must match exactly, so a derived type also throws
			// ArgumentException; a null obj fails at GetType before that test.
			if (obj.GetType() == typeof(SystematicForSpiralDuct))
			{
				SystematicForSpiralDuct systematic = (SystematicForSpiralDuct)obj;
				if (this.Name == systematic.Name)
				{
					return 0;
				}

				int systemNo1 = 0;
				int systemNo2 = 0;
				// Each name is split into a text part and a number; differing text parts decide
				// the order, and only equal text parts fall back to the numeric compare. For
				// example, equal text parts with numbers 2 and 10 give a negative result, where
				// comparing digit strings would put 10 first.
				StringConvert.DivideStringNumber(this.Name, ref systemName1, ref systemNo1);
				StringConvert.DivideStringNumber(systematic.Name, ref systemName2, ref systemNo2);

				if (systemName1 != systemName2)
				{
					return systemName1.CompareTo(systemName2);
				}
				return systemNo1.CompareTo(systemNo2);
			}

			throw new ArgumentException("object is not a SystematicForSpiralDuct");
		}
		#endregion

		#region ヘルパメソッド
		/// <summary>
		/// このインスタンスが指定したオブジェクトと等しいかどうかを返します。
		/// </summary>
		/// <param name="obj">比較対象のオブジェクト</param>
		/// <returns>true:等しい false:等しくない</returns>
		public override bool Equals(object obj)
		{
			// Equality ignores names and header fields: the entry lists must have the same size,
			// and each entry here must pair with a distinct equal entry there, in any order.
			SystematicForSpiralDuct systematic = obj as SystematicForSpiralDuct;
			if (systematic == null)
			{
				return false;
			}

			if (this.Pipes.Count != systematic.Pipes.Count)
			{
				return false;
			}

			// matched holds indexes of the other list already paired, so one entry there cannot
			// serve two entries here; [A, A] against [A, B] fails because the second A finds index
			// 0 taken and B unequal.
			HashSet<int> matched = new HashSet<int>();
			bool find;
			for (int i = 0; i < this.Pipes.Count; i++)
			{
				find = false;
				for (int j = 0; j < systematic.Pipes.Count; j++)
				{
					if (matched.Contains(j) || !this.Pipes[i].Equals(systematic.Pipes[j]))
					{
						continue;
					}

                    // 天面同士、nullのもの同士、管径、長さなどが一致することは確認済みなので、違う枝分かれをしないかをチェックする
                    // 接続情報のない同士の比較の場合はこの処理を通さないようにする
                    if (this.Pipes[i].Data.Pipe != null && this.Pipes[i].Data.Pipe.Wedges != null)
                    {
                        // With wedges present, the branch route ID at each wedge position is
                        // resolved to an entry in each systematic. A nonzero ID whose entries
                        // differ, or resolve on only one side, returns false at once rather than
                        // trying the next candidate j; both sides resolving to null counts as a
                        // match.
                        List<uint> thisdists = this.Pipes[i].Data.Pipe.GetWedgeBranchRouteIDs();
                        List<uint> systemdists = systematic.Pipes[j].Data.Pipe.GetWedgeBranchRouteIDs();
                        for (int index = 0; index < thisdists.Count; index++)
                        {
                            if (thisdists[index] != 0)
                            {
                                SystematicPipeForSpiralDuct thisforspi = this.FindPipe(thisdists[index]) as SystematicPipeForSpiralDuct;
                                SystematicPipeForSpiralDuct systemforspi = systematic.FindPipe(systemdists[index]) as SystematicPipeForSpiralDuct;
                                if (thisforspi == null)
                                {
                                    if (systemforspi != null)
                                    {
                                        return false;
                                    }
                                }
                                else if (systemforspi == null || !thisforspi.Equals(systemforspi))
                                {
                                    return false;
                                }
                            }
                        }
                    }

					// Records the pairing and stops scanning candidates for entry i; an entry with
					// no partner makes Equals false immediately.
					matched.Add(j);
                    find = true;
					break;
				}

				if (!find)
				{
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// 対象配管を含む管路全体にシステマティック情報を設定する.(フレキ管対応)
        /// </summary>
        /// <param name="orgEntity">システマティック番号を設定したエンティティ</param>
        /// <param name="bendRoute">設定するフレキ管</param>
        private void SetSystematicForFlexibleDuct(FacilityEntity orgEntity, DbEntities bendRoute)
        {
            // Only flexible ducts and flexible-duct bends on the route take the originating
            // entity's name, number and joint number, so those route parts carry one number; other
            // route entities are skipped.
            foreach (DbEntity item in bendRoute)
            {
                FacilityEntity fent = item as FacilityEntity;
                if (fent == null) continue;
                if (!fent.IsFlexibleDuct() && fent.EntityType != "Facility.PipeBend.FlexibleDuctBend") continue;
                fent.SystematicName = orgEntity.SystematicName;
                fent.SystematicNumber = orgEntity.SystematicNumber;
                fent.SystematicJointNumber = orgEntity.SystematicJointNumber;
                fent.FablicateSpiralDuctUnit = true;		//帳票出力除外のフラグ
            }
        }

		/// <summary>
		/// 指定されたシステマティック、システマティックジョイントの番号を設定する。
		/// </summary>
		/// <param name="pipeOrg">指定するシステマティック</param>
		/// <param name="joint">指定されたパイプ</param>
		/// <param name="fentJoint">指定されたジョイントエンティティ</param>
		private void SetSystematicJointNumberForSameParts(SystematicPipeForSpiralDuct pipeOrg, SystematicPipeForSpiralDuct joint, FacilityEntity fentJoint)
		{
			// Scans unnumbered entries for one whose before joint has the joint entity's
			// systematic number and equals the new joint's before joint. Each match copies its
			// systematic and joint numbers onto the new joint and the entity; the scan never
			// breaks, so the last match in Pipes wins.
			bool find = false;
			int i;
			for (i = 0; i < this.Pipes.Count; i++)
			{
				SystematicPipeForSpiralDuct pipe = this.Pipes[i] as SystematicPipeForSpiralDuct;
				if (pipe != null)
				{
					if (pipe.Number == -1)
					{
						if (((joint.Data as FabricateDataForSpiralDuct).BeforeJoint) is FabricateJointForSpiralDuct)
						{
                            if ((((pipe.Data as FabricateDataForSpiralDuct).BeforeJoint) as FabricateJointForSpiralDuct).SystematicNumber == fentJoint.SystematicNumber)
                            {
                                FabricateJointForSpiralDuct forSpi = ((joint.Data as FabricateDataForSpiralDuct).BeforeJoint) as FabricateJointForSpiralDuct;
                                if ((((pipe.Data as FabricateDataForSpiralDuct).BeforeJoint) as FabricateJointForSpiralDuct).Equals(forSpi))
                                {
                                    forSpi = (pipe.Data as FabricateDataForSpiralDuct).BeforeJoint as FabricateJointForSpiralDuct;
                                    (((joint.Data as FabricateDataForSpiralDuct).BeforeJoint) as FabricateJointForSpiralDuct).SystematicNumber = forSpi.SystematicNumber;
									fentJoint.SystematicNumber = (short)forSpi.SystematicNumber;

                                    forSpi = (pipe.Data as FabricateDataForSpiralDuct).BeforeJoint as FabricateJointForSpiralDuct;
                                    (((joint.Data as FabricateDataForSpiralDuct).BeforeJoint) as FabricateJointForSpiralDuct).SystematicJointNumber = forSpi.SystematicJointNumber;
									fentJoint.SystematicJointNumber = (short)forSpi.SystematicJointNumber;

									find = true;
								}
							}
						}
					}
				}
			}

			// A joint number is reserved on the owning entry only when no identical joint was
			// found, so identical joints end up sharing one joint number.
			if (find == false)
			{
				pipeOrg.MaxJointNo++;
			}
		}
		#endregion
		#region フレキ管の経路もシステマティック番号を設定する。
		/// <summary>
		/// フレキ管の経路を登録する。
		/// </summary>
		/// <param name="fents">フレキ管の経路</param>
		/// <param name="pipe">接続しない場合はnull</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		public bool AddFlexibleDuct(DbEntities fents, FacilityEntity pipe)
		{
			if (fents == null)
				return false;
			SystematicPipeForSpiralDuct forSpi = new SystematicPipeForSpiralDuct();
			forSpi.AddFlexibleDuct(fents, forSpi.Data);
			forSpi.Number = -1;
			forSpi.UseBeforeJoint = true;
			forSpi.UseNextJoint = false;

			FabricateDataForSpiralDuct data = forSpi.Data as FabricateDataForSpiralDuct;
			if (data != null)
			{
				// The route and pipe are written to the data and the pipe part is set from the
				// same pipe; the next joint is then cleared, so only the before side describes the
				// route.
				data.SetFlexibleDuct(fents, pipe);
				data.Pipe.Set(pipe);
				data.NextJoint.Clear();
			}

			Pipes.Add(forSpi);

			return true;
		}
		/// <summary>
		/// フレキ管の経路を登録する。
		/// </summary>
		/// <param name="fents">フレキ管の経路</param>
		/// <returns>true:正常終了、false:異常終了</returns>
		public bool AddFlexibleDuct(DbEntities fents)
		{
			if (fents == null)
				return false;
			SystematicPipeForSpiralDuct forSpi = new SystematicPipeForSpiralDuct();
			forSpi.AddFlexibleDuct(fents, forSpi.Data);

			// Number is forced to -1 only when the route holds at least one facility entity;
			// otherwise the entry keeps the number a new SystematicPipeForSpiralDuct starts with.
			foreach (DbEntity ent in fents)
			{
				if (ent is FacilityEntity)
				{
					forSpi.Number = -1;
					break;
				}
			}

			forSpi.UseBeforeJoint = true;
			forSpi.UseNextJoint = false;

			FabricateDataForSpiralDuct data = forSpi.Data as FabricateDataForSpiralDuct;
			if ((data != null) && (fents != null))
			{
				((FabricateJointForSpiralDuct)data.BeforeJoint).SetFlexibleDuct(fents);
			}
			Pipes.Add(forSpi);

			return true;
		}
		#endregion

		/// <summary>
		/// 追加されたフレキ管経路の主管情報を追加する。
		/// </summary>
		/// <param name="ents">配管</param>
		/// <param name="joints">接続口</param>
		/// <param name="flexibleDucts">フレキ管</param>
		public void SetFlexibleDuctData(DbEntities ents, DbEntities joints, DbEntities flexibleDucts)
		{
			// Gathers the IDs of joint entities that receive flexible-duct over joints in this
			// pass; SetFlexibleDuctData2 gets the same collection, so FindRouteJoint will not pick
			// those joints as targets.
			Tools.UInt32Collection exitJointIDs = new Tools.UInt32Collection();
			//フレキ管のリストを調べる
			foreach (DbEntity item in flexibleDucts)
			{
				FacilityEntity flexibleDuct = item as FacilityEntity;
				// Only flexible ducts whose systematic name matches this systematic are processed;
				// the entry for the duct's number supplies the joints to inspect.
				if (!flexibleDuct.IsFlexibleDuct()) continue;
				if (flexibleDuct.SystematicName != this.Name) continue;

				// A joint counts as touching this duct when the parent or a branch of its
				// container node appears in the duct's bend route IDs.
				List<uint> bendRouteIDs = flexibleDuct.GetBendRouteIDs();

				//何番のフレキ管かを探す
				SystematicPipeForSpiralDuct pipe = this[flexibleDuct.SystematicNumber] as SystematicPipeForSpiralDuct;
				if (pipe == null) continue;

				foreach (uint id in pipe.IDs.Keys)
				{
					FabricateDataForSpiralDuct data = pipe.IDs[id] as FabricateDataForSpiralDuct;
					if (data == null) continue;

					//初めのジョイント
					if (data.BeforeJoint.ID != 0)
					{
						FacilityEntity ent0 = joints[data.BeforeJoint.ID] as FacilityEntity;
						if (ent0 != null)
						{
							ContainerNode node0 = ent0.GetContainerNode();
							if (node0 != null)
							{
								FabricateJointForSpiralDuct joint = data.BeforeJoint as FabricateJointForSpiralDuct;
								// The parent link is tested first, and branches only when the
								// parent is not on the route; each matching branch adds over
								// joints again, so one joint can collect repeated copies.
								if (node0.Parent != null && node0.Parent.ID != 0 && bendRouteIDs.Contains(node0.Parent.ID))
								{
									// The route end is added only after the duct's own joint was
									// added, so OverJoints reads duct joint then route end;
									// SetRouteOverJoints later reads the last element.
									if (AddFlexibleDuctOverJoint(joint, flexibleDuct, ent0, exitJointIDs))
									{
										AddBendRouteEndOverJoint(joint, flexibleDuct, node0);
									}
								}
								else
								{
									//枝分かれもすべて調べる
									for (int col = 0; col < node0.BranchCount; col++)
									{
										if (node0.Branches[col].ID != 0 && bendRouteIDs.Contains(node0.Branches[col].ID))
										{
											if (AddFlexibleDuctOverJoint(joint, flexibleDuct, ent0, exitJointIDs))
											{
												AddBendRouteEndOverJoint(joint, flexibleDuct, node0);
											}
										}
									}
								}
							}
						}
					}

					//終わりのジョイント
					if (data.NextJoint.ID != 0)
					{
						FacilityEntity ent1 = joints[data.NextJoint.ID] as FacilityEntity;
						if (ent1 != null)
						{
							ContainerNode node1 = ent1.GetContainerNode();
							if (node1 != null)
							{
								FabricateJointForSpiralDuct joint = data.NextJoint as FabricateJointForSpiralDuct;
								if (node1.Parent != null && node1.Parent.ID != 0 && bendRouteIDs.Contains(node1.Parent.ID))
								{
									if (AddFlexibleDuctOverJoint(joint, flexibleDuct, ent1, exitJointIDs))
									{
										AddBendRouteEndOverJoint(joint, flexibleDuct, node1);
									}
								}
								else
								{
									//枝分かれもすべて調べる
									for (int col = 0; col < node1.BranchCount; col++)
									{
										if (node1.Branches[col].ID != 0 && bendRouteIDs.Contains(node1.Branches[col].ID))
										{
											AddFlexibleDuctOverJoint(joint, flexibleDuct, ent1, exitJointIDs);
											AddBendRouteEndOverJoint(joint, flexibleDuct, node1);
										}
									}
								}
							}
						}
					}
				}
			}
			// The second pass must follow all over-joint attachment above, since it spreads each
			// joint's finished list to neighbouring route joints.
			SetFlexibleDuctData2(ents, joints, flexibleDucts, exitJointIDs);
		}

		/// <summary>
		/// フレキ管の接続口を主線として追加する。
		/// </summary>
		/// <param name="joint">追加先の接続口</param>
		/// <param name="flexibleDuct">フレキ管</param>
		/// <param name="jointEntity">接続口エンティティ</param>
		/// <param name="exitJointIDs">登録済みの接続口</param>
		/// <returns>true:追加した false:フレキ管の接続口がない</returns>
		private bool AddFlexibleDuctOverJoint(FabricateJointForSpiralDuct joint, FacilityEntity flexibleDuct, FacilityEntity jointEntity, Tools.UInt32Collection exitJointIDs)
		{
			// An over joint exists only if an earlier unnumbered entry has a before joint carrying
			// the duct's ID; without one nothing is added, and false makes the caller skip the
			// route end.
			FabricateJointForSpiralDuct over = GetFabricateJointForSpiralDuct(flexibleDuct.ID);
			if (over == null)
			{
				return false;
			}

			if (joint.OverJoints == null)
			{
				joint.OverJoints = new List<FabricateJoint>();
			}
			joint.OverJoints.Add(over.Clone());

			// Each joint entity ID is recorded once, even when several branches match.
			if (!exitJointIDs.Contains(jointEntity.ID))
			{
				exitJointIDs.Add(jointEntity.ID);
			}
			return true;
		}

		/// <summary>
		/// フレキ管経路の終端の接続口を主線として追加する。
		/// </summary>
		/// <param name="joint">追加先の接続口</param>
		/// <param name="flexibleDuct">フレキ管</param>
		/// <param name="node">接続口のノード</param>
		private void AddBendRouteEndOverJoint(FabricateJointForSpiralDuct joint, FacilityEntity flexibleDuct, ContainerNode node)
		{
			// The route for the node's ID is fetched with nipples, and its last ID is treated as
			// the route end.
			DbEntities route = flexibleDuct.GetBendRouteEntitiesWithNipple(node.ID);
			uint[] ids = route.ToIDArray();
			uint lastID = ids[ids.Length - 1];
			// The end is used only when it differs from the joint's node and the route has more
			// than one element; a route consisting of the node alone adds nothing.
			if (route.Contains(lastID) && lastID != node.ID && ids.Length > 1)
			{
				DbEntity last = route[lastID];
				// Like the duct joint, the end joint is looked up among unnumbered entries and
				// skipped when none holds it.
				FabricateJointForSpiralDuct over = GetFabricateJointForSpiralDuct(last.ID);
				if (over != null)
				{
					if (joint.OverJoints == null)
					{
						joint.OverJoints = new List<FabricateJoint>();
					}
					joint.OverJoints.Add(over.Clone());
				}
			}
		}

		/// <summary>
		/// 追加されたフレキ管経路の主管情報を追加する。
		/// </summary>
		/// <param name="ents">配管</param>
		/// <param name="joints">接続口</param>
		/// <param name="flexibleDucts">フレキ管</param>
		/// <param name="exitJointIDs">登録済みの接続口</param>
		public void SetFlexibleDuctData2(DbEntities ents, DbEntities joints, DbEntities flexibleDucts, Tools.UInt32Collection exitJointIDs)
		{
			// Every entry, numbered or not, spreads over joints from both ends; exitJointIDs comes
			// from SetFlexibleDuctData.
			for (int i = 0; i < Pipes.Count; i++)
			{
				SystematicPipeForSpiralDuct pipe = Pipes[i] as SystematicPipeForSpiralDuct;
				if (pipe != null)
				{
					FabricateDataForSpiralDuct data = pipe.Data as FabricateDataForSpiralDuct;

					//初めのジョイント
					SetRouteOverJoints(ents, data.BeforeJoint as FabricateJointForSpiralDuct, exitJointIDs);

					//終わりのジョイント
					SetRouteOverJoints(ents, data.NextJoint as FabricateJointForSpiralDuct, exitJointIDs);
				}
			}
		}

		/// <summary>
		/// 接続口の主線情報を接続先の配管の接続口に追加する。
		/// </summary>
		/// <param name="ents">配管</param>
		/// <param name="source">主線情報を持つ接続口</param>
		/// <param name="exitJointIDs">登録済みの接続口</param>
		private void SetRouteOverJoints(DbEntities ents, FabricateJointForSpiralDuct source, Tools.UInt32Collection exitJointIDs)
		{
			if (source.OverJoints == null || source.OverJoints.Count <= 0)
			{
				return;
			}

			// The last over joint is the one appended most recently; after SetFlexibleDuctData
			// this is the bend route end whenever one was found. Its entity's neighbours are
			// searched for the next route joint.
			FabricateJointForSpiralDuct lastJoint = source.OverJoints[source.OverJoints.Count - 1] as FabricateJointForSpiralDuct;
			if (lastJoint == null)
			{
				return;
			}

			FacilityEntity ent = ents[lastJoint.ID] as FacilityEntity;
			if (ent == null)
			{
				return;
			}

			ContainerNode node = ent.GetContainerNode();
			if (node == null)
			{
				return;
			}

			FabricateJointForSpiralDuct targetJoint = null;
			// The parent is tried first and branches only while no target is found, so at most one
			// joint receives the list.
			if (node.Parent != null && node.Parent.ID != 0 && ents.Contains(node.Parent.ID))
			{
				targetJoint = FindRouteJoint(ents, node.Parent.ID, lastJoint.ID, exitJointIDs);
			}

			//枝分かれもすべて調べる
			for (int col = 0; targetJoint == null && col < node.BranchCount; col++)
			{
				if (node.Branches[col].ID != 0 && ents.Contains(node.Branches[col].ID))
				{
					targetJoint = FindRouteJoint(ents, node.Branches[col].ID, lastJoint.ID, exitJointIDs);
				}
			}

			if (targetJoint != null)
			{
				MergeOverJoints(targetJoint, source);
			}
		}

		/// <summary>
		/// 配管のシステマティックから指定した接続口を探す。
		/// </summary>
		/// <param name="ents">配管</param>
		/// <param name="entityID">配管のID</param>
		/// <param name="jointID">接続口のID</param>
		/// <param name="exitJointIDs">登録済みの接続口</param>
		/// <returns>見つかった接続口、なければnull</returns>
		private FabricateJointForSpiralDuct FindRouteJoint(DbEntities ents, uint entityID, uint jointID, Tools.UInt32Collection exitJointIDs)
		{
			// Only numbered, non-flexible route entities qualify. Their entry is scanned for a
			// before or next joint with the given ID that is not in exitJointIDs, and the first
			// one found is returned. When a before joint matches by ID, the next joint of that
			// same data is not checked.
			FacilityEntity ent = ents[entityID] as FacilityEntity;
			if ((ent != null) && ent.IsRoute() && (ent.IsFlexibleDuct() == false) && (ent.SystematicNumber != -1))
			{
				SystematicPipeForSpiralDuct sp = this[ent.SystematicNumber] as SystematicPipeForSpiralDuct;
				if (sp != null)
				{
					foreach (FabricateData fabricateData in sp.IDs.Values)
					{
						FabricateDataForSpiralDuct item = (FabricateDataForSpiralDuct)fabricateData;
						FabricateJointForSpiralDuct joint = null;
						if ((item.BeforeJoint as FabricateJointForSpiralDuct).ID == jointID)
						{
							joint = item.BeforeJoint as FabricateJointForSpiralDuct;
						}
						else if ((item.NextJoint as FabricateJointForSpiralDuct).ID == jointID)
						{
							joint = item.NextJoint as FabricateJointForSpiralDuct;
						}
						if (joint != null && !exitJointIDs.Contains(joint.ID))
						{
							return joint;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 接続口の主線情報と接続口自身を追加先に登録する。
		/// </summary>
		/// <param name="targetJoint">追加先の接続口</param>
		/// <param name="source">主線情報を持つ接続口</param>
		private void MergeOverJoints(FabricateJointForSpiralDuct targetJoint, FabricateJointForSpiralDuct source)
		{
			if (targetJoint.OverJoints == null)
			{
				targetJoint.OverJoints = new List<FabricateJoint>();
			}

			// Source's over joints are copied in reverse order, skipping the target's own ID and
			// IDs already present; source itself is then appended unless present. Example: target
			// ID 9 with an empty list, and source ID 3 with over joints 5 and 9, leave the target
			// list as 5 then 3.
			for (int col = source.OverJoints.Count - 1; col >= 0; col--)
			{
				if (source.OverJoints[col].ID != targetJoint.ID)
				{
					bool isFind = false;
					for (int j = 0; j < targetJoint.OverJoints.Count; j++)
					{
						if (targetJoint.OverJoints[j].ID == source.OverJoints[col].ID)
						{
							isFind = true;
							break;
						}
					}
					if (!isFind)
					{
						targetJoint.OverJoints.Add(source.OverJoints[col].Clone());
					}
				}
			}

			for (int j = 0; j < targetJoint.OverJoints.Count; j++)
			{
				if (targetJoint.OverJoints[j].ID == source.ID)
				{
					return;
				}
			}
			targetJoint.OverJoints.Add(source.Clone());
		}

		/// <summary>
		/// Returns the before joint of the first unnumbered entry that has data under this ID and
		/// whose before joint carries the same ID, or null. Numbered entries are never searched, so
		/// the over-joint lookups above depend on -1 entries.
		/// </summary>
		public FabricateJointForSpiralDuct GetFabricateJointForSpiralDuct(uint id)
		{
			if (Pipes.Count > 0)
			{
				for (int i = 0; i < Pipes.Count; i++)
				{
					if (Pipes[i].Number == -1)
					{
						SystematicPipeForSpiralDuct forSpi = Pipes[i] as SystematicPipeForSpiralDuct;
						if (forSpi != null && forSpi.IDs.ContainsKey(id) && forSpi.IDs[id] != null)
						{
							FabricateDataForSpiralDuct forSpiData = forSpi.IDs[id] as FabricateDataForSpiralDuct;
							if (forSpiData != null && (forSpiData.BeforeJoint as FabricateJointForSpiralDuct).ID == id)
							{
								return forSpiData.BeforeJoint as FabricateJointForSpiralDuct;
							}
						}
					}
				}
			}
			return null;
		}
	}
}
