/*
 * Fills the two kinds of piping context panel with the shape-change options for the current
 * routing step. Before a first point or base point is picked, each panel is only reset. Once
 * routing is under way, each overload gets candidate joints for the current shape type, filters
 * them by entity type, and adds label/value pairs as type items. In plan mode with materialMode
 * below 2, the panels show flat buttons or a reverse-only layout instead of a type list. The
 * panels draw on the command's shared routing state, such as changeShapeType, changeSubsetID,
 * materialMode, the vertical-route flags and the parts-folder cache.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Commands;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate : ValleLia.Commands.FacilityCommand
	{
		void SetContextPanel(PipingCreateContextPanel2 contextPanel)
		{
			var mes = "SetContextPanel = " + changeShapeType + " ,  " + changeSubsetID + " ,  " + changeShapePath + " ,  " + changeVertical + " ,  " + elAddRoute + " ,  " + keepLastConnectID + " , " + connectID;
			ValleLia.Application.Message.Debug("DbMessage", mes);

			contextPanel.NoConnect = IsNoConnect();
			contextPanel.RouteBase = IsRouteBase();
			contextPanel.IsT16 = IsT16();
			contextPanel.RackCoverType = this.panel.RackCoverType;

			// The same-height option is shown only when a previous connection ID is kept
			// (nonzero).
			contextPanel.VisibleSameHeight = (keepLastConnectID != 0 ? true : false);
			contextPanel.SameHeight = sameHeight;

			// With no picked points and no base point there is nothing to change yet, so
			// parameters are cleared and the type list is disabled.
			if (selectPoint.Count == 0 && !basePointFlag)
			{
				 contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.None;
				if (ValleLia.Application.PlanMode && materialMode < 2)
				{
					contextPanel.ResizeHeightToAuto();
					contextPanel.EnabledType = false;
				}
				else
				{
					contextPanel.EnabledReverse = false;
					contextPanel.EnabledType = false;
				}
			}
			else
			{
				List<string> joints = null;
				// Joints are fetched only for T/B shapes, outside plan mode, for materialMode
				// above 1, or when a vertical-route button is active; in any other case joints
				// stays null and no type items are added.
				if (changeShapeType.StartsWith("T") || changeShapeType.StartsWith("B") || !ValleLia.Application.PlanMode || materialMode > 1 || verticalRouteSetButton || lastverticalRouteSetButton)
				{
					List<PartsSubSetJoint> partsSubSetJoints = null;
					if (!verticalRouteSetButton && !lastverticalRouteSetButton)
					{
						joints = GetChangeJoints(changeShapeType, ref partsSubSetJoints);
					}
					else
					{
						// An active vertical-route button always asks for "T" joints, whatever the
						// current shape type is.
						joints = GetChangeJoints("T", ref partsSubSetJoints);
					}
				}

				// The scroll position is read before ClearTypeItem and restored near the end, so
				// rebuilding the list does not make it jump.
				int topIndex = contextPanel.TopIndex;
				contextPanel.ClearTypeItem();
				contextPanel.EnabledType = true;
				if (joints == null || joints.Count == 0)
				{
					// In plan mode with materialMode below 2, the type area stays enabled even
					// with no joints, because the flat buttons below still use it.
					if (!ValleLia.Application.PlanMode || materialMode > 1)
					{
						contextPanel.EnabledType = false;
					}
				}

				contextPanel.Reverse = reverse;

				PartsFolder tf = null;
				string selectedType = null;
				string changeFacility = null;
				string trimChangeShapePath = null;
				SettingsProvider props = new SettingsProvider();

				if (contextPanel.EnabledType)
				{
					// LoadTypePath fills the trimmed path, the facility folder path and any extra
					// properties for the current subset.
					LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref trimChangeShapePath, ref changeFacility, props);
				}

				if (!string.IsNullOrEmpty(trimChangeShapePath))
				{
					tf = this.CachePartsSheets.GetPartsFolder(changeFacility);
					// The selection key is "facility|subsetID" followed by "|key|value" for each
					// property, e.g. facility "F", subset 5 and property ElbowType=RR give
					// "F|5|ElbowType|RR". This matches the values built below, which append the
					// same kind of suffix to joint strings.
					selectedType = changeFacility + "|" + changeSubsetID;

					if (props.Count > 0)
					{
						var keys = props.Keys;
						using (var ie = keys.GetEnumerator())
						{
							while (ie.MoveNext())
							{
								var key = ie.Current;
								var value = props.GetString(key, "");
								selectedType += "|"+key+"|"+value;

							}
						}
					}

				}
				else if (!string.IsNullOrEmpty(changeShapeType))
				{
					// With no type path, the folder of the shape path itself supplies the entity
					// type used for the parameter choice.
					string p = changeShapePath;
					tf = CachePartsSheets.GetPartsFolder(p);
				}



				string eType = "";
				if (tf != null) eType = tf.EntityTypeName;

				 contextPanel.ParamType = GetContextParamType(eType, props);

				// On the last canvas, parameter types are switched to their canvas variants: None
				// always becomes Canvas, and the other variants depend on pipeKind (1 for
				// curvature and silent elbow, 2 for circle elbow).
				if (this.lastCanvasflag)
				{
					if ( contextPanel.ParamType == PipingCreateContextPanel2.ParamTypeFlags.None)
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.Canvas;
					}
					else if (this.pipeKind == 1 &&  contextPanel.ParamType == PipingCreateContextPanel2.ParamTypeFlags.Curvature)
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.CurvatureCanvas;
					}
					else if (this.pipeKind == 1 && contextPanel.ParamType == PipingCreateContextPanel2.ParamTypeFlags.SilentElbow)
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.SilentElbowCanvas;
					}
					else if (this.pipeKind == 2 && contextPanel.ParamType == PipingCreateContextPanel2.ParamTypeFlags.CircleElbow)
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.CircleElbowCanvas;
					}
				}


				// Without a shape path, only a B-90 shape (Height) or a C shape with pipeKind 1
				// (Edge) gets a parameter type here.
				if (string.IsNullOrEmpty(changeShapePath) && contextPanel.ParamType == PipingCreateContextPanel2.ParamTypeFlags.None)
				{
					if (changeShapeType == "B-90")
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.Height;
					}
					else if (changeShapeType == "C" && this.pipeKind == 1)
					{
						contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.Edge; ;
					}
				}
				else
				{
					CheckJointsSize(joints);
				}

				if (ValleLia.Application.PlanMode && materialMode < 2)
				{
					 // Plan mode with materialMode below 2 never shows parameters; it only looks
					 // for a branch joint and a duct-bump joint to offer as wizard buttons.
					 contextPanel.ParamType = PipingCreateContextPanel2.ParamTypeFlags.None;
					string typeWizardDuctBranch = "";
					string typeWizardDuctBump = typeWizardDuctBranch;

					Purpose p = GetPurposeEntityOfLayer();
					// The joints are scanned only when the layer's purpose has this joint-mark
					// subset. When several joints match, the last branch and the last bump found
					// win.
					if (p != null && p.JointMarkSubSet == ("スパイラル"))
					{
						PartsID pid = PartsID.GetDuctBumpFolderPartsID();
						List<PartsID> pidList = PartsID.GetRectMetalDuctPartsSheets(new string[] { pid.FolderID });

						if (joints != null && joints.Count > 0)
						{
							for (int i = 0; i < joints.Count; i++)
							{
								string[] jts = joints[i].Split(new char[] { '|' });
								if (jts != null && jts.Length > 1)
								{
									string path = jts[0];

									PartsFolder jointFolder = CachePartsSheets.GetPartsFolder(path);
									if (jointFolder != null)
									{
										if (FacilityEntity.IsBranch(jointFolder.EntityTypeName))
										{
											typeWizardDuctBranch = joints[i];
										}
										else
										{
											var capPid = new PartsID(jointFolder.FolderFullID);
											if (capPid.IsEqualFolder(pidList))
											{
												typeWizardDuctBump = joints[i];
											}
										}
									}
								}
							}
						}
					}

					// With neither joint found and no vertical-route button active, the panel
					// shrinks to just the reverse control.
					if (string.IsNullOrEmpty(typeWizardDuctBranch) && string.IsNullOrEmpty(typeWizardDuctBump) && !verticalRouteSetButton && !lastverticalRouteSetButton)
					{
						contextPanel.ResizeHeightToReverse();
					}
					else
					{
						if (!string.IsNullOrEmpty(typeWizardDuctBranch) || !string.IsNullOrEmpty(typeWizardDuctBump))
						{
							// Both items are added together, so one of them can carry an empty
							// value when only the other joint was found.
							contextPanel.AddTypeItem("PipingCreateButtonImageDuctBranchType", typeWizardDuctBranch);
							contextPanel.AddTypeItem("PipingCreateButtonImageDuctBumpType", typeWizardDuctBump);
						}

						if (verticalRouteSetButton || lastverticalRouteSetButton)
						{
							// The last vertical-route button takes precedence over the current
							// one.
							if (lastverticalRouteSetButton)
							{
								contextPanel.SetFlatButton(lastverticalRouteShapeType);
							}
							else if (verticalRouteSetButton)
							{
								contextPanel.SetFlatButton(verticalRouteShapeType);
							}
						}
					}
				}
				else if ( contextPanel.ParamType != PipingCreateContextPanel2.ParamTypeFlags.Canvas)
				{
					// For a question-folder path with an S or S(H) shape, the joint list is
					// emptied so that no type items are offered.
					if (PartsID.IsQuestionFolderPartsID(new PartsID(changeShapePath)))
					{
						if (joints != null)
						{
							if (changeShapeType == "S" || changeShapeType == "S(H)")
							{
								joints.Clear();
							}
						}
					}
					else if (FacilityEntity.IsHopper(eType))
					{
						// A hopper with an S shape offers only itself (path|subsetID) as a single
						// item, and the remaining joints are dropped.
						if (changeShapeType == "S")
						{
							string jstPath = changeShapePath + "|" + changeSubsetID.ToString();
							string group1 = "ホッパー";
							contextPanel.AddTypeItem(group1, jstPath);

							if (joints != null) joints.Clear();
						}
					}

					if (joints != null && joints.Count > 0)
					{
						// For a cube-cylinder hopper, only joints of the same kind are kept.
						// Entries with fewer than two fields or an unknown folder are left in
						// place.
						if (FacilityEntity.IsCubeCylinderHopper(eType))
						{
							for (int i = 0; i < joints.Count; i++)
							{
								string[] jts = joints[i].Split(new char[] { '|' });
								if (jts != null && jts.Length > 1)
								{
									string path = jts[0];
									PartsFolder jointFolder = CachePartsSheets.GetPartsFolder(path);
									if (jointFolder != null)
									{
										if (!FacilityEntity.IsCubeCylinderHopper(jointFolder.EntityTypeName))
										{
											// Stepping i back after RemoveAt makes the loop
											// re-check the element that shifted into slot i, so it
											// is not skipped.
											joints.RemoveAt(i);
											i--;
										}
									}
								}
							}
						}
						else
						{
							bool isScurveExt = false;
							if (FacilityEntity.IsScurve(eType) ||
								FacilityEntity.IsHopper(eType) ||
								FacilityEntity.IsScurve2(eType) ||
								changeShapeType == "C" ||
								changeShapeType == "S" ||
								changeShapeType.StartsWith("L"))
							{
								isScurveExt = true;
							}

							// Elbows, S(H) shapes and S-curve-like shapes (including C, S and any
							// L* type) drop dodge-beam and cube-cylinder-hopper joints.
							if (FacilityEntity.IsElbow(eType) || changeShapeType.StartsWith("S(H)") || isScurveExt)
							{
								for (int i = 0; i < joints.Count; i++)
								{
									string[] jts = joints[i].Split(new char[] { '|' });
									if (jts != null && jts.Length > 1)
									{
										string path = jts[0];
										PartsFolder jointFolder = CachePartsSheets.GetPartsFolder(path);
										if (jointFolder != null)
										{
											if (FacilityEntity.IsDodgeBeam(jointFolder.EntityTypeName)
												|| FacilityEntity.IsCubeCylinderHopper(jointFolder.EntityTypeName))
											{
												joints.RemoveAt(i);
												i--;
											}
										}
									}
								}
							}
						}

						// Reordering happens before items are built, so the two rack hanger
						// variants appear next to each other in the list.
						RackSpBranchSort(joints);
						for (int i = 0; i < joints.Count; i++)
						{
							string[] jts = joints[i].Split(new char[] { '|' });
							if (jts != null && jts.Length > 1)
							{
								// pp holds alternating label/value entries, and the loop at the
								// end adds them to the panel in pairs.
								List<string> pp = new List<string>();
								string path = jts[0];
								// 形状のパーツフォルダを取得する
								tf = CachePartsSheets.GetPartsFolder(path);
								if (tf != null)
								{
									SpotPartsTreeLanguage pl = PartsID.GetPartsLanguage(tf.SheetID);
									string typeName = tf.GetPropertyValue("名称");

									// In materialMode 1 one joint can expand into several
									// variants, each tagged with a "|key|variant" suffix. Elbows
									// give six, separators and the second branch kind give three
									// (in different orders), bump hoppers give two, and anything
									// else gives one.
									if (materialMode == 1)
									{
										if (FacilityEntity.IsElbow(tf.EntityTypeName))
										{
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowRR", pl));
											string group2 = "|ElbowType|RR";
											pp.Add(joints[i] + group2);
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowSR", pl));
											group2 = "|ElbowType|SR";
											pp.Add(joints[i] + group2);
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowLR", pl));
											group2 = "|ElbowType|LR";
											pp.Add(joints[i] + group2);
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowLL", pl));
											group2 = "|ElbowType|LL";
											pp.Add(joints[i] + group2);
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowRL", pl));
											group2 = "|ElbowType|RL";
											pp.Add(joints[i] + group2);
											pp.Add(GetTranslateText("Facility.PipingCreate.ElbowSL", pl));
											group2 = "|ElbowType|SL";
											pp.Add(joints[i] + group2);

											// For L-90, two silent-elbow items are added. Their
											// values are built from the silent-elbow folder and
											// the current subset ID, not from the joint string.
											if (changeShapeType == "L-90")
											{
												pp.Add(GetTranslateText("Facility.PipingCreate.SilentElbowRL", pl));
												group2 = "|SilentElbowType|RL";
												string cliptPath = PartsID.GetDuctSilentElbowFolderPartsID().FolderFullID + "|" + this.changeSubsetID.ToString() + group2;
												pp.Add(cliptPath);
												pp.Add(GetTranslateText("Facility.PipingCreate.SilentElbowSL", pl));
												group2 = "|SilentElbowType|SL";
												cliptPath = PartsID.GetDuctSilentElbowFolderPartsID().FolderFullID + "|" + this.changeSubsetID.ToString() + group2;
												pp.Add(cliptPath);
											}
										}
										else if (FacilityEntity.IsSeparater(tf.EntityTypeName))
										{
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.RR", pl));
											string group2 = "|ElbowType2|RR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.SR", pl));
											group2 = "|ElbowType2|SR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.LR", pl));
											group2 = "|ElbowType2|LR";
											pp.Add(joints[i] + group2);
										}
										else if (FacilityEntity.IsBranch2(tf.EntityTypeName))
										{
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.SR", pl));
											string group2 = "|ElbowType2|SR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.LR", pl));
											group2 = "|ElbowType2|LR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.RR", pl));
											group2 = "|ElbowType2|RR";
											pp.Add(joints[i] + group2);
										}
										else if (FacilityEntity.IsSeparater3(tf.EntityTypeName))
										{
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.RR", pl));
											string group2 = "|ElbowType2|RR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.SR", pl));
											group2 = "|ElbowType2|SR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.LR", pl));
											group2 = "|ElbowType2|LR";
											pp.Add(joints[i] + group2);
										}
										else if (FacilityEntity.IsBumpHopper(tf.EntityTypeName))
										{
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.OneSide", pl));
											string group2 = "|BumpHopperType|OneSide";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.Both", pl));
											group2 = "|BumpHopperType|Both";
											pp.Add(joints[i] + group2);
										}
										else
										{
											pp.Add(typeName);
											pp.Add(joints[i]);
										}
									}
									else
									{
										// A rack elbow on a non-vertical L-90 gets three
										// branch-shape variants, and the unsuffixed label stands
										// for the RR variant.
										if (FacilityEntity.IsRackElbow(tf.EntityTypeName) && changeShapeType.StartsWith("L-90") && !changeVertical)
										{
											pp.Add(typeName);
											string group2 = "|分岐形状|RR";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.RL", pl));
											group2 = "|分岐形状|RL";
											pp.Add(joints[i] + group2);
											pp.Add(typeName + GetTranslateText("Facility.PipingCreate.LL", pl));
											group2 = "|分岐形状|LL";
											pp.Add(joints[i] + group2);
										}
										else if (FacilityEntity.IsRackSpBranch(tf.EntityTypeName))
										{
											string typepext = "(高さ同じ)";
											// A rack hanger gets the literal suffix in its label
											// unless it is the girder-height-up kind.
											if (IsGirderHeightUpSpBranch(tf)) typepext = "";
											pp.Add(typeName + typepext);
											pp.Add(joints[i]);
										}
										else
										{
											string folderID = tf.FolderID;
											// Joints whose parts ID reports the no-draw S type are
											// left out of the list.
											if (!new PartsID(tf.SheetID, folderID).IsElRackJointNoDrawSType())
											{
												pp.Add(typeName);
												pp.Add(joints[i]);
											}
										}
									}

									// The bound Count - 1 makes sure each index ip has a partner
									// ip + 1, so a trailing unpaired entry is ignored.
									for (int ip = 0; ip < pp.Count - 1; ip += 2)
									{
										contextPanel.AddTypeItem(pp[ip], pp[ip + 1]);
									}
								}
							}
						}
					}
				}

				bool isVisiblePin = true;
				// The pin is hidden for C shapes, and also for any S* shape whenever a parameter
				// type is shown.
				if (this.changeShapeType == "C")
				{
					isVisiblePin = false;
				}
				else if (contextPanel.ParamType != PipingCreateContextPanel2.ParamTypeFlags.None)
				{
					isVisiblePin = this.changeShapeType.StartsWith("S") ? false : isVisiblePin;
				}
				contextPanel.ShowPin = isVisiblePin;

				contextPanel.SelectedType = selectedType;
				contextPanel.TopIndex = topIndex;

				contextPanel.ResizeWidth();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Lays out the simpler panel. isNew decides how the panel is disabled when no joints are
		/// found outside plan mode: a new panel shrinks to auto height, while an existing one is
		/// only disabled.
		/// </summary>
		void SetContextPanel(PipingCreateContextPanel1 contextPanel, bool isNew)
		{
			contextPanel.NoConnect = IsNoConnect();
			contextPanel.RouteBase = IsRouteBase();

			contextPanel.VisibleSameHeight = (keepLastConnectID != 0 ? true : false);
			contextPanel.SameHeight = sameHeight;


			// 最初の形状を選択するまで高さを大きくしない
			if (selectPoint.Count == 0 && !basePointFlag)
			{
				contextPanel.EnabledType = false;
				contextPanel.EnabledReverse = false;
				contextPanel.ResizeHeightToSmall();
			}
			else
			{
				List<string> joints = null;
				List<PartsSubSetJoint> partsSubSetJoints = null;
				// Joints are fetched for L shapes, outside plan mode, for materialMode above 1, or
				// with a vertical-route button. In plan mode with a button active, "L" joints are
				// used and the size check is skipped.
				if (changeShapeType.StartsWith("L") || !ValleLia.Application.PlanMode || materialMode > 1 || verticalRouteSetButton || lastverticalRouteSetButton)
				{
					if (ValleLia.Application.PlanMode && materialMode < 2 && (verticalRouteSetButton || lastverticalRouteSetButton))
					{
						joints = GetChangeJoints("L", ref partsSubSetJoints);
					}
					else
					{
						joints = GetChangeJoints(changeShapeType, ref partsSubSetJoints);
						CheckJointsSize(joints);
					}
				}

				if (joints != null && joints.Count > 0)
				{
					string selectedType = null, capPath = null, jstPath = null;
					SettingsProvider props = new SettingsProvider();
					var strMes = ", path=";
					var strType = ", typ= ";
					ValleLia.Application.Message.Debug("DbMessage", "SetContextPanel Get　ID= " + this.changeSubsetID + strType + this.changeShapeType + strMes + changeShapePath);
					LoadTypePath(changeSubsetID, changeShapeType, changeShapePath, ref capPath, ref jstPath, props);

					if (!string.IsNullOrEmpty(capPath))
					{
						// The selection key "jstPath|subsetID" is only formed when LoadTypePath
						// produced a cap path.
						selectedType = jstPath + "|" + this.changeSubsetID;
					}


					if (props != null) {
						string capPathValue = props["CapPath"];
						if (!string.IsNullOrEmpty(capPathValue)) {
							selectedType += "|CapPath|" + capPathValue;
						}
					}
					contextPanel.ResizeHeightToLarge();
					contextPanel.EnabledType = true;
					contextPanel.Reverse = reverse;
					contextPanel.ClearTypeItem();

					bool isCap = false;
					// The default mark subset and cap flag are replaced by the layer purpose's
					// values unless its subset equals the excluded literal.
					string _jointMarkSubSet = "一般";
					Purpose purposeEntityOfLayer = GetPurposeEntityOfLayer();
					if (purposeEntityOfLayer != null)
					{
						if (purposeEntityOfLayer.JointMarkSubSet != ("冷媒"))
						{
							isCap = purposeEntityOfLayer.IsChangeCapParts();
							_jointMarkSubSet = purposeEntityOfLayer.JointMarkSubSet;
						}
					}

					string flatPath = "";
					string flagTitle = flatPath;
					string flagTyp = flatPath;
					// defIndex tracks the smallest non-negative default index found so far, and -1
					// means none has been found yet.
					int defIndex = -1;
					for (int i = 0; i < joints.Count; i++)
					{
						capPath = null;
						string elbowType = null;
						string cpsType = null;
						string additionalType = null;

						// Each joint string is split into a cap folder path, an optional elbow
						// path, an optional additional type and the subset part. The list value is
						// then "capPath|cpsType".
						PartsSubSet.SplitCapPath(joints[i], ref capPath, ref elbowType, ref additionalType, ref cpsType);

						// ホルダフォルダを検索する
						PartsFolder tf = CachePartsSheets.GetPartsFolder(capPath);
						if (tf != null)
						{
							var typeName = tf.GetPropertyValue("名称");

							string jointPath = capPath + "|" + cpsType;

							if (!string.IsNullOrEmpty(elbowType))
							{
								if (CheckCapJointsSize(elbowType))
								{
									// 形状のパーツフォルダを取得する
									var ef = CachePartsSheets.GetPartsFolder(elbowType);
									if (ef != null)
									{
										string elbowName = ef.GetPropertyValue("名称");
										// Shortens the elbow name by cutting the longest proper
										// prefix that also occurs in the cap name. For example,
										// cap "ABC" and elbow "ABX" give prefix "AB", so the elbow
										// name becomes "X". Replace removes every occurrence of
										// that prefix, not only the leading one.
										int length = elbowName.Length - 1;
										if (length > 0)
										{
											for (; length > 0; length--)
											{
												if (typeName.Contains(elbowName.Substring(0, length)))
												{
													string str = elbowName.Substring(0, length);
													elbowName = elbowName.Replace(str, "");
													break;
												}
											}
										}

										if (ValleLia.Application.PlanMode && materialMode < 2)
										{
											// In plan mode a cap joint only feeds flagTitle. The
											// first one seeds it, and a later joint replaces it
											// when GetDefTypeIndex gives a smaller non-negative
											// index.
											if (isCap)
											{
												if (flagTitle == "") flagTitle = jointPath + "|CapPath|" + elbowType;

												int val = GetDefTypeIndex(partsSubSetJoints, capPath, changeShapeType);
												if (defIndex < 0 || val < defIndex)
												{
													if (val >= 0)
													{
														defIndex = val;
														flagTitle = jointPath + "|CapPath|" + elbowType;
													}
												}
											}
										}
										else
										{
											string pt = typeName;
											string jt = jointPath;
											// Outside plan mode, the label becomes
											// "name[+additional]+elbow" and the value gets
											// "|CapPath|elbow", plus "+L-45" when there is an
											// additional type. An elbow name trimmed to empty
											// leaves the plain name and path.
											if (!string.IsNullOrEmpty(elbowName))
											{
												if (!string.IsNullOrEmpty(additionalType)) pt = typeName + "+" + additionalType;
												pt = pt + "+" + elbowName;
												jt = jointPath + "|CapPath|" + elbowType;
												if (!string.IsNullOrEmpty(additionalType)) jt = jt + "+L-45";
											}

											contextPanel.AddTypeItem(pt, jt);
										}

									}

								}
							}
							else
							{
								if (ValleLia.Application.PlanMode && materialMode < 2)
								{
									// Only the first pipe bend sets flagTitle, and only when caps
									// are off. Other joints whose shape-type property starts with
									// L set flagTyp, and the last of them wins.
									if (FacilityEntity.IsPipeBend(tf.EntityTypeName) && !isCap && flagTitle == "")
									{
										flagTitle = jointPath;
									}
									else
									{
										string atr = tf.GetPropertyValue("形状タイプ");
										if (!string.IsNullOrEmpty(atr) && (atr.StartsWith("L")))
										{
											flagTyp = jointPath;
										}
									}
								}
								else
								{
									contextPanel.AddTypeItem(typeName, jointPath);
								}
							}
						}
					}

					if (ValleLia.Application.PlanMode && materialMode < 2)
					{
						// Flat buttons are set only when an L-type joint was found; the third
						// argument tells whether a selection key exists.
						if (!string.IsNullOrEmpty(flagTyp))
						{
							contextPanel.SetFlatButton(isCap, GetJointMarkSubSetToImageKey(_jointMarkSubSet),
							!string.IsNullOrEmpty(selectedType), flagTitle);
						}

						if (verticalRouteSetButton || lastverticalRouteSetButton)
						{
							contextPanel.EnabledType = true;
							contextPanel.Reverse = reverse;

							if (lastverticalRouteSetButton)
							{
								contextPanel.SetFlatButton(lastverticalRouteShapeType);
							}
							else if (verticalRouteSetButton)
							{
								contextPanel.SetFlatButton(verticalRouteShapeType);
							}
						}
					}
					else
					{
						contextPanel.SelectedType = selectedType;
					}


				}
				else
				{
					// With no joints, plan mode keeps the panel enabled with only the reverse
					// control.
					if (ValleLia.Application.PlanMode && materialMode < 2)
					{
						contextPanel.ResizeHeightToReverse();
						contextPanel.EnabledType = true;
						contextPanel.Reverse = reverse;
					}
					else
					{
						if (isNew)
						{
							contextPanel.ResizeHeightToAuto();
							contextPanel.EnabledType = false;
						}
						else
						{
							contextPanel.SetEnabledType(false);
						}
					}
				}

				contextPanel.ResizeWidth();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ラック釣り金具のソートを行う。
		/// </summary>
		/// <param name="joints">ジョイントリスト。</param>
		void RackSpBranchSort(List<string> joints)
		{
			// Only the last index of each hanger kind is kept, and -1 means that kind was not
			// found.
			int indexSpBranchHeigitSame = -1;
			int indexSpBranchHeigitUp = -1;

			for (int i = 0; i < joints.Count; i++)
			{
				string[] jts = joints[i].Split(new char[] { '|' });
				if (jts != null && jts.Length > 1)
				{
					bool isGirderHeightUpSpBranch = false;
					if (IsRackSpBranch(jts[0], ref isGirderHeightUpSpBranch))
					{
						if (isGirderHeightUpSpBranch)
						{
							indexSpBranchHeigitUp = i;
						}
						else
						{
							indexSpBranchHeigitSame = i;
						}
					}
				}
			}


			// When both indexes are above zero, the height-up entry is moved to just before the
			// height-same entry. For example, [A,S,B,U] with same=1 and up=3 becomes [A,U,S,B,U]
			// after the insert; up shifts to 4, and removing it gives [A,U,S,B].
			if (indexSpBranchHeigitSame > 0 && indexSpBranchHeigitUp > 0)
			{
				joints.Insert(indexSpBranchHeigitSame, joints[indexSpBranchHeigitUp]);
				if (indexSpBranchHeigitSame < indexSpBranchHeigitUp) indexSpBranchHeigitUp++;
				joints.RemoveAt(indexSpBranchHeigitUp >= joints.Count ? indexSpBranchHeigitUp - 1 : indexSpBranchHeigitUp);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ラック釣り金具かどうか
		/// </summary>
		/// <param name="path">ラック釣り金具のパス。</param>
		/// <param name="isGirderHeightUpSpBranch">桁高さアップラック釣り金具フラグ。</param>
		/// <returns>true:ラック釣り金具　false:ラック釣り金具以外</returns>
		bool IsRackSpBranch(string path, ref bool isGirderHeightUpSpBranch)
		{
			// The flag is cleared first, so it is false on every path that returns false.
			isGirderHeightUpSpBranch = false;
			PartsFolder tf = CachePartsSheets.GetPartsFolder(path);
			if (tf != null)
			{
				if (FacilityEntity.IsRackSpBranch(tf.EntityTypeName))
				{
					isGirderHeightUpSpBranch = this.IsGirderHeightUpSpBranch(tf);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 桁高さアップのラック釣り金具かどうか
		/// </summary>
		/// <param name="partsFolder">部品フォルダ</param>
		/// <returns>true:	桁高さアップのラック釣り金具
		///			 false:	桁高さアップのラック釣り金具以外 </returns>
		bool IsGirderHeightUpSpBranch(PartsFolder partsFolder)
		{
			// Returns true only for a rack hanger folder whose connection-condition property
			// equals the literal value; a null folder or a missing property gives false.
			if (partsFolder != null)
			{
				if (FacilityEntity.IsRackSpBranch(partsFolder.EntityTypeName))
				{
					if (partsFolder.ContainsProperty("接続条件"))
					{
						var propertyName = "桁高さアップ";
						if (partsFolder.GetPropertyValue("接続条件") == propertyName)
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}

			return false;
		}
	}
}
