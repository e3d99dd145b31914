using ValleLia;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	/// <summary>
	/// Every nested size and pen-width object is created once in the constructor, and nothing in
	/// this class replaces it afterwards: Copy, Read and Load all write into the existing objects.
	/// References obtained from the indexer or from these fields therefore stay valid across a Copy
	/// or a reload.
	/// </summary>
	[Serializable]
	public class SingleLineSetting
	{
		/// <summary>
		/// The constructor and Load both fall back to Wave for pipes and for ducts.
		/// </summary>
		public enum HideMarkType
		{
			Wave,
			Slash,
			None
		}

		/// <summary>
		/// A const is baked into every assembly that reads it, so a changed value only reaches
		/// callers that are rebuilt.
		/// </summary>
		public const double SingleMarkDistance = 0.7;

		/// <summary>
		/// Load seeds this with the same font literal the constructor uses, so a file without the
		/// key ends up with the constructor's font.
		/// </summary>
		public string PurposeMarkFont;

		/// <summary>
		/// Kept in memory as a percentage (constructor default 80) but persisted as a fraction
		/// under the key PurposeMarkMagnificationt: 80 is written as 0.8, and Read and Load
		/// multiply the stored value back by 100.
		/// </summary>
		public double PurposeMarkRatio;

		/// <summary>
		/// Load replaces any stored value below 0.001, zero or negative included, with 80.
		/// </summary>
		public double PurposeMarkDistance;

		/// <summary>
		/// Load replaces any stored value below 0.001 with 25, the constructor default.
		/// </summary>
		public double PurposeMarkMinDistance;

		/// <summary>
		/// Defaults to 1 in both the constructor and Load.
		/// </summary>
		public int ReducerSingleType;

		/// <summary>
		/// Read explicitly resets this to 1 when ReadInt32 reports its key missing;
		/// ReducerSingleType gets no such reset.
		/// </summary>
		public int DuctReducerSingleType;

		public HideMarkType PipeHideMark;

		public HideMarkType DuctHideMark;

		public bool UseSolidLineJointBarb;

		public bool UseSolidLineValve;

		/// <summary>
		/// Threshold for IsDisplayBarb: a negative value means barbs are shown at every scale;
		/// otherwise they are shown for scales up to and including this value. The migration paths
		/// set it to -1 first and may then replace it with a scale derived from old negative pen
		/// widths.
		/// </summary>
		public double DisplayBarbScale;

		/// <summary>
		/// Threshold for IsDeleteBarb with the same rule: negative answers true at every scale;
		/// with the default 70, scale 70 gives true and 80 gives false.
		/// </summary>
		public double DeleteBarbScale;

		/// <summary>
		/// A percentage: GetMinRate divides it by 100, so the default 70 yields 0.7 for valve-like
		/// purposes when ValveMarkScaleFlag is set.
		/// </summary>
		public double MinValveScale;

		/// <summary>
		/// Chooses the answer of CanReduction and GetMinRate for the five valve-like purpose names.
		/// Read clears it before reading, so data without the key leaves it false rather than the
		/// constructor's true.
		/// </summary>
		public bool ValveMarkScaleFlag;

		/// <summary>
		/// Chooses the answer of CanReduction and GetMinRate for every other non-empty purpose name
		/// except the equipment name; Read also clears it before reading.
		/// </summary>
		public bool JointMarkScaleFlag;

		public bool UseValveWidth;

		/// <summary>
		/// Twelve slots in the order 10, 20, 30, 50, 60, 100, 200, 300, 400, 500, 600, other;
		/// Write(DictionaryWriter), Load and Save address them by integer index in that order.
		/// </summary>
		public SingleLinePurposeMarkSize PurposeMarkSize;

		/// <summary>
		/// Reached through the indexer under the general purpose name. The constructor values of
		/// this and every other size set equal the matching row of GetSymbolSizeDefault, so a
		/// change to one needs the same change to the other.
		/// </summary>
		public SingleLinePurposeSymbolSize PurposeSymbolSizeGeneral;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeDrain;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeDrain2;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeDrain3;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSewage;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeRefrigerative;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSpiral1;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSpiral3;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSpiral2;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSpiral;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeValves;

		/// <summary>
		/// Short pen widths per slot. In old data a -1 marks where barbs stop being shown; the
		/// migration code in Read and Load turns the first such slot into DisplayBarbScale and then
		/// replaces the marker with the slot default.
		/// </summary>
		public SingleLinePurposeSymbolPenWidth PurposeSymbolPenWidthGeneral;

		/// <summary>
		/// Load and Save keep these only under the general purpose name, with keys
		/// PurposeSymbolPenWidthR.&lt;name&gt;.&lt;suffix&gt;; no negative width is replaced when
		/// loading them.
		/// </summary>
		public SingleLinePurposeSymbolPenWidth PurposeSymbolPenWidthGeneralR;

		/// <summary>
		/// Defaults differ from the other two pen sets: 15 for slots 10 to 50, 13 for slots 60 to
		/// 400, and 0 for 500, 600 and other.
		/// </summary>
		public SingleLinePurposeSymbolPenWidth PurposeSymbolPenWidthGeneralV;

		/// <summary>
		/// Also serves as the source for VAV/CAV sizes whenever those are absent from loaded data.
		/// </summary>
		public SingleLinePurposeSymbolSize PurposeSymbolSizeDampers;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeCanvas;

		/// <summary>
		/// Rebuilt from the damper sizes times 2.5 when loaded data has no VAV/CAV 10 slot; the
		/// damper default 3.0 becomes 7.5, the default used here.
		/// </summary>
		public SingleLinePurposeSymbolSize PurposeSymbolSizeVAVCAV;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeDuctEdgeFlangeDistance;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeDuctEdgeFlangeSize;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeSilentElbow;

		/// <summary>
		/// The vertical sets are read separately, but when loaded data lacks the vertical-general
		/// 10 slot, Read and Load rebuild them from the matching horizontal sets. The duct width
		/// and height sets have no horizontal source and are never rebuilt that way.
		/// </summary>
		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialGeneral;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialDrain;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialDrain2;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialDrain3;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialSewage;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialRefrigerative;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialSpiral;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialSpiral1;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialSpiral2;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialSpiral3;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialDuctW;

		public SingleLinePurposeSymbolSize PurposeSymbolSizeVertialDuctH;

		public bool SocketDisplay;

		public bool FlangeDisplay;

		public bool CanvasDisplay;

		public bool VAVCAVPaperDisplay;

		public bool FlexUpDnMarkDisplay;

		public bool VertialDuctPaperSize;

		public bool HatchingForT16DuctSingleLine;

		public double HatchingWidth;

		public bool SilentElbowPaperDisplay;

		/// <summary>
		/// Method form of the string indexer; it returns exactly what this[key] returns.
		/// </summary>
		public SingleLinePurposeSymbolSize get_PurposeSymbolSize(string key) { return this[key]; }

		/// <summary>
		/// Maps a purpose name to its size object by exact, case-sensitive comparison and returns
		/// the stored object itself rather than a copy. Load relies on that when it assigns slot
		/// values with this[text][l] = value.
		/// </summary>
		public SingleLinePurposeSymbolSize this[string key]
		{
			get
			{
				// The names are tested one after another, but each test is an exact equality, so
				// at most one branch can match and reordering them would not change any result.
				bool isGeneral = key == "一般";
				checked
				{
					SingleLinePurposeSymbolSize result;
					if (isGeneral)
					{
						// GC.KeepAlive(this) only keeps this instance reachable up to this call;
						// it has no effect on the value returned, here or anywhere else in the
						// class.
						GC.KeepAlive(this);
						result = PurposeSymbolSizeGeneral;
						return result;
					}
					bool isDrain = key == "排水";
					if (isDrain)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDrain;
						return result;
					}
					bool isDrain2 = key == "排水2";
					if (isDrain2)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDrain2;
						return result;
					}
					bool isDrain3 = key == "排水3";
					if (isDrain3)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDrain3;
						return result;
					}
					bool isSewage = key == "汚水";
					if (isSewage)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSewage;
						return result;
					}
					bool isRefrigerative = key == "冷媒";
					if (isRefrigerative)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeRefrigerative;
						return result;
					}
					bool isSpiral1 = key == "スパイラル1";
					if (isSpiral1)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSpiral1;
						return result;
					}
					bool isSpiral3 = key == "スパイラル3";
					if (isSpiral3)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSpiral3;
						return result;
					}
					bool isSpiral2 = key == "スパイラル2";
					if (isSpiral2)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSpiral2;
						return result;
					}
					bool isSpiral = key == "スパイラル";
					if (isSpiral)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSpiral;
						return result;
					}
					bool isValves = key == "弁類";
					if (isValves)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeValves;
						return result;
					}
					bool isDampers = key == "ダンパー類";
					if (isDampers)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDampers;
						return result;
					}
					bool isCanvas = key == "キャンバス";
					if (isCanvas)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeCanvas;
						return result;
					}
					bool isVavCav = key == "VAV・CAV";
					if (isVavCav)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVAVCAV;
						return result;
					}
					bool isFlangeDistance = key == "フランジ止め・金網 (間隔)";
					if (isFlangeDistance)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDuctEdgeFlangeDistance;
						return result;
					}
					bool isFlangeSize = key == "フランジ止め・金網 (サイズ)";
					if (isFlangeSize)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeDuctEdgeFlangeSize;
						return result;
					}
					bool isSilentElbow = key == "消音エルボ";
					if (isSilentElbow)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeSilentElbow;
						return result;
					}
					// The vertical names each map to a field of their own here, while
					// GetSymbolSizeDefault groups them by their common suffix instead.
					bool isVerticalGeneral = key == "一般(竪)";
					if (isVerticalGeneral)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialGeneral;
						return result;
					}
					bool isVerticalDrain = key == "排水(竪)";
					if (isVerticalDrain)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialDrain;
						return result;
					}
					bool isVerticalDrain2 = key == "排水2(竪)";
					if (isVerticalDrain2)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialDrain2;
						return result;
					}
					bool isVerticalDrain3 = key == "排水3(竪)";
					if (isVerticalDrain3)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialDrain3;
						return result;
					}
					bool isVerticalSewage = key == "汚水(竪)";
					if (isVerticalSewage)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialSewage;
						return result;
					}
					bool isVerticalRefrigerative = key == "冷媒(竪)";
					if (isVerticalRefrigerative)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialRefrigerative;
						return result;
					}
					bool isVerticalSpiral = key == "スパイラル(竪)";
					if (isVerticalSpiral)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialSpiral;
						return result;
					}
					bool isVerticalSpiral1 = key == "スパイラル1(竪)";
					if (isVerticalSpiral1)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialSpiral1;
						return result;
					}
					bool isVerticalSpiral2 = key == "スパイラル2(竪)";
					if (isVerticalSpiral2)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialSpiral2;
						return result;
					}
					bool isVerticalSpiral3 = key == "スパイラル3(竪)";
					if (isVerticalSpiral3)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialSpiral3;
						return result;
					}
					bool isVerticalDuctW = key == "ダクトW(竪)";
					if (isVerticalDuctW)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialDuctW;
						return result;
					}
					bool isVerticalDuctH = key == "ダクトH(竪)";
					if (isVerticalDuctH)
					{
						GC.KeepAlive(this);
						result = PurposeSymbolSizeVertialDuctH;
						return result;
					}
					// Any other key, null included, gets a new object filled with the general
					// defaults on every call, so values written into it are not kept. The
					// equipment name, which GetSymbolSizeDefault does know, also lands here.
					result = new SingleLinePurposeSymbolSize(2.1, 2.1, 1.8, 1.8, 1.4, 1.4, 1.1, 1.1, 1.1, 1.1, 1.1, 1.1);
					return result;
				}
			}
		}

		/// <summary>
		/// Returns a new twelve-slot array of default sizes for a purpose name, in the same slot
		/// order as the size objects. Load uses it to seed each slot and to replace sizes below
		/// 0.001; Save uses it for the same replacement. Because every call allocates a fresh
		/// array, a caller may modify its copy without affecting later calls.
		/// </summary>
		public static double[] GetSymbolSizeDefault(string key)
		{
			// A null key matches none of the equality tests and reaches key.Contains further down,
			// which throws NullReferenceException.
			bool isGeneral = key == "一般";
			checked
			{
				double[] result;
				if (isGeneral)
				{
					result = new double[12]
					{
						2.1,
						2.1,
						1.8,
						1.8,
						1.4,
						1.4,
						1.1,
						1.1,
						1.1,
						1.1,
						1.1,
						1.1
					};
				}
				else
				{
					bool isDrain = key == "排水";
					if (isDrain)
					{
						result = new double[12]
						{
							2.1,
							2.1,
							1.8,
							1.8,
							1.4,
							1.4,
							1.1,
							1.1,
							1.1,
							1.1,
							1.1,
							1.1
						};
					}
					else
					{
						bool isDrain2 = key == "排水2";
						if (isDrain2)
						{
							result = new double[12]
							{
								2.1,
								2.1,
								1.8,
								1.8,
								1.4,
								1.4,
								1.1,
								1.1,
								1.1,
								1.1,
								1.1,
								1.1
							};
						}
						else
						{
							bool isDrain3 = key == "排水3";
							if (isDrain3)
							{
								result = new double[12]
								{
									2.1,
									2.1,
									1.8,
									1.8,
									1.4,
									1.4,
									1.1,
									1.1,
									1.1,
									1.1,
									1.1,
									1.1
								};
							}
							else
							{
								bool isSewage = key == "汚水";
								if (isSewage)
								{
									// Sewage defaults are the largest of the piping sets: 3.8 at
									// slot 10 against 2.1 for general and 3.0 for refrigerant or
									// spiral.
									result = new double[12]
									{
										3.8,
										3.8,
										3.1,
										3.1,
										2.5,
										2.5,
										2.0,
										2.0,
										2.0,
										2.0,
										2.0,
										2.0
									};
								}
								else
								{
									bool isRefrigerative = key == "冷媒";
									if (isRefrigerative)
									{
										result = new double[12]
										{
											3.0,
											3.0,
											2.5,
											2.5,
											2.0,
											2.0,
											1.6,
											1.6,
											1.6,
											1.6,
											1.6,
											1.6
										};
									}
									else
									{
										bool isSpiral1 = key == "スパイラル1";
										if (isSpiral1)
										{
											result = new double[12]
											{
												3.0,
												3.0,
												2.5,
												2.5,
												2.0,
												2.0,
												1.6,
												1.6,
												1.6,
												1.6,
												1.6,
												1.6
											};
										}
										else
										{
											bool isSpiral3 = key == "スパイラル3";
											if (isSpiral3)
											{
												result = new double[12]
												{
													3.0,
													3.0,
													2.5,
													2.5,
													2.0,
													2.0,
													1.6,
													1.6,
													1.6,
													1.6,
													1.6,
													1.6
												};
											}
											else
											{
												bool isSpiral2 = key == "スパイラル2";
												if (isSpiral2)
												{
													result = new double[12]
													{
														3.0,
														3.0,
														2.5,
														2.5,
														2.0,
														2.0,
														1.6,
														1.6,
														1.6,
														1.6,
														1.6,
														1.6
													};
												}
												else
												{
													bool isSpiral = key == "スパイラル";
													if (isSpiral)
													{
														result = new double[12]
														{
															3.0,
															3.0,
															2.5,
															2.5,
															2.0,
															2.0,
															1.6,
															1.6,
															1.6,
															1.6,
															1.6,
															1.6
														};
													}
													else
													{
														bool isValves = key == "弁類";
														if (isValves)
														{
															result = new double[12]
															{
																3.9,
																3.9,
																3.3,
																3.3,
																2.6,
																2.6,
																2.1,
																2.1,
																2.1,
																2.1,
																2.1,
																2.1
															};
														}
														else
														{
															bool isDampers = key == "ダンパー類";
															if (isDampers)
															{
																result = new double[12]
																{
																	3.0,
																	3.0,
																	2.5,
																	2.5,
																	2.0,
																	2.0,
																	1.6,
																	1.6,
																	1.6,
																	1.6,
																	1.6,
																	1.6
																};
															}
															else
															{
																bool isCanvas = key == "キャンバス";
																if (isCanvas)
																{
																	result = new double[12]
																	{
																		6.0,
																		6.0,
																		5.0,
																		5.0,
																		4.0,
																		4.0,
																		3.2,
																		3.2,
																		3.2,
																		3.2,
																		3.2,
																		3.2
																	};
																}
																else
																{
																	bool isVavCav = key == "VAV・CAV";
																	if (isVavCav)
																	{
																		result = new double[12]
																		{
																			7.5,
																			7.5,
																			6.25,
																			6.25,
																			5.0,
																			5.0,
																			4.0,
																			4.0,
																			4.0,
																			4.0,
																			4.0,
																			4.0
																		};
																	}
																	else
																	{
																		bool isFlangeDistance = key == "フランジ止め・金網 (間隔)";
																		if (isFlangeDistance)
																		{
																			result = new double[12]
																			{
																				1.0,
																				1.0,
																				0.8,
																				0.8,
																				0.7,
																				0.7,
																				0.5,
																				0.5,
																				0.5,
																				0.5,
																				0.5,
																				0.5
																			};
																		}
																		else
																		{
																			bool isFlangeSize = key == "フランジ止め・金網 (サイズ)";
																			if (isFlangeSize)
																			{
																				result = new double[12]
																				{
																					6.4,
																					6.4,
																					5.3,
																					5.3,
																					4.3,
																					4.3,
																					3.4,
																					3.4,
																					3.4,
																					3.4,
																					3.4,
																					3.4
																				};
																			}
																			else
																			{
																				bool isSilentElbow = key == "消音エルボ";
																				if (isSilentElbow)
																				{
																					result = new double[12]
																					{
																						7.5,
																						7.5,
																						6.25,
																						6.25,
																						5.0,
																						5.0,
																						4.0,
																						4.0,
																						4.0,
																						4.0,
																						4.0,
																						4.0
																					};
																				}
																				else
																				{
																					// The equipment name has a default row here but no
																					// field and no indexer entry.
																					bool isEquipment = key == "機器";
																					if (isEquipment)
																					{
																						result = new double[12]
																						{
																							1.25,
																							1.25,
																							1.25,
																							1.25,
																							1.0,
																							1.0,
																							0.8,
																							0.8,
																							0.8,
																							0.8,
																							0.8,
																							0.8
																						};
																					}
																					else
																					{
																						// Names not listed above are split by suffix: any
																						// name containing the vertical marker that also
																						// starts with the duct prefix gets the duct row (7.5
																						// at slot 10); any other vertical name gets the 2.4
																						// row, the same values the constructor gives the
																						// vertical fields.
																						bool isVertical = key.Contains("(竪)");
																						if (isVertical)
																						{
																							bool isDuct = key.StartsWith("ダクト");
																							if (isDuct)
																							{
																								result = new double[12]
																								{
																									7.5,
																									7.5,
																									6.3,
																									6.3,
																									5.0,
																									5.0,
																									4.0,
																									4.0,
																									4.0,
																									4.0,
																									4.0,
																									4.0
																								};
																							}
																							else
																							{
																								result = new double[12]
																								{
																									2.4,
																									2.4,
																									2.0,
																									2.0,
																									1.6,
																									1.6,
																									1.3,
																									1.3,
																									1.3,
																									1.3,
																									1.3,
																									1.3
																								};
																							}
																						}
																						else
																						{
																							// Any remaining name, including an empty string,
																							// gets the general row.
																							result = new double[12]
																							{
																								2.1,
																								2.1,
																								1.8,
																								1.8,
																								1.4,
																								1.4,
																								1.1,
																								1.1,
																								1.1,
																								1.1,
																								1.1,
																								1.1
																							};
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Sets the values that the load paths also fall back to, and creates each nested size and
		/// pen-width object exactly once.
		/// </summary>
		public SingleLineSetting()
		{
			PurposeMarkFont = "ＭＳ ゴシック";
			PurposeMarkRatio = 80.0;
			PurposeMarkDistance = 80.0;
			PurposeMarkMinDistance = 25.0;
			ReducerSingleType = 1;
			DuctReducerSingleType = 1;
			UseSolidLineJointBarb = true;
			UseSolidLineValve = true;
			DisplayBarbScale = 100.0;
			DeleteBarbScale = 70.0;
			MinValveScale = 70.0;
			ValveMarkScaleFlag = true;
			JointMarkScaleFlag = true;
			UseValveWidth = false;
			PipeHideMark = HideMarkType.Wave;
			DuctHideMark = HideMarkType.Wave;
			// The mark-size values equal markSizeDefaults in Load and Save.
			PurposeMarkSize = new SingleLinePurposeMarkSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeGeneral = new SingleLinePurposeSymbolSize(2.1, 2.1, 1.8, 1.8, 1.4, 1.4, 1.1, 1.1, 1.1, 1.1, 1.1, 1.1);
			PurposeSymbolSizeDrain = new SingleLinePurposeSymbolSize(2.1, 2.1, 1.8, 1.8, 1.4, 1.4, 1.1, 1.1, 1.1, 1.1, 1.1, 1.1);
			PurposeSymbolSizeDrain2 = new SingleLinePurposeSymbolSize(2.1, 2.1, 1.8, 1.8, 1.4, 1.4, 1.1, 1.1, 1.1, 1.1, 1.1, 1.1);
			PurposeSymbolSizeDrain3 = new SingleLinePurposeSymbolSize(2.1, 2.1, 1.8, 1.8, 1.4, 1.4, 1.1, 1.1, 1.1, 1.1, 1.1, 1.1);
			PurposeSymbolSizeSewage = new SingleLinePurposeSymbolSize(3.8, 3.8, 3.1, 3.1, 2.5, 2.5, 2.0, 2.0, 2.0, 2.0, 2.0, 2.0);
			PurposeSymbolSizeRefrigerative = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeSpiral1 = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeSpiral3 = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeSpiral2 = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeSpiral = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeValves = new SingleLinePurposeSymbolSize(3.9, 3.9, 3.3, 3.3, 2.6, 2.6, 2.1, 2.1, 2.1, 2.1, 2.1, 2.1);
			// The general pen widths 0, 0, 11, 11 and then 1 equal penDefaults in Load and the
			// values Read substitutes for -1 markers.
			PurposeSymbolPenWidthGeneral = new SingleLinePurposeSymbolPenWidth(0, 0, 11, 11, 1, 1, 1, 1, 1, 1, 1, 1);
			PurposeSymbolPenWidthGeneralR = new SingleLinePurposeSymbolPenWidth(0, 0, 11, 11, 1, 1, 1, 1, 1, 1, 1, 1);
			PurposeSymbolPenWidthGeneralV = new SingleLinePurposeSymbolPenWidth(15, 15, 15, 15, 13, 13, 13, 13, 13, 0, 0, 0);
			PurposeSymbolSizeDampers = new SingleLinePurposeSymbolSize(3.0, 3.0, 2.5, 2.5, 2.0, 2.0, 1.6, 1.6, 1.6, 1.6, 1.6, 1.6);
			PurposeSymbolSizeCanvas = new SingleLinePurposeSymbolSize(6.0, 6.0, 5.0, 5.0, 4.0, 4.0, 3.2, 3.2, 3.2, 3.2, 3.2, 3.2);
			PurposeSymbolSizeVAVCAV = new SingleLinePurposeSymbolSize(7.5, 7.5, 6.25, 6.25, 5.0, 5.0, 4.0, 4.0, 4.0, 4.0, 4.0, 4.0);
			PurposeSymbolSizeDuctEdgeFlangeDistance = new SingleLinePurposeSymbolSize(1.0, 1.0, 0.8, 0.8, 0.7, 0.7, 0.5, 0.5, 0.5, 0.5, 0.5, 0.5);
			PurposeSymbolSizeDuctEdgeFlangeSize = new SingleLinePurposeSymbolSize(6.4, 6.4, 5.3, 5.3, 4.3, 4.3, 3.4, 3.4, 3.4, 3.4, 3.4, 3.4);
			PurposeSymbolSizeSilentElbow = new SingleLinePurposeSymbolSize(7.5, 7.5, 6.25, 6.25, 5.0, 5.0, 4.0, 4.0, 4.0, 4.0, 4.0, 4.0);
			PurposeSymbolSizeVertialGeneral = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialDrain = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialDrain2 = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialDrain3 = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialSewage = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialRefrigerative = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialSpiral = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialSpiral1 = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialSpiral2 = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialSpiral3 = new SingleLinePurposeSymbolSize(2.4, 2.4, 2.0, 2.0, 1.6, 1.6, 1.3, 1.3, 1.3, 1.3, 1.3, 1.3);
			PurposeSymbolSizeVertialDuctW = new SingleLinePurposeSymbolSize(7.5, 7.5, 6.3, 6.3, 5.0, 5.0, 4.0, 4.0, 4.0, 4.0, 4.0, 4.0);
			PurposeSymbolSizeVertialDuctH = new SingleLinePurposeSymbolSize(7.5, 7.5, 6.3, 6.3, 5.0, 5.0, 4.0, 4.0, 4.0, 4.0, 4.0, 4.0);
			SocketDisplay = false;
			FlangeDisplay = false;
			CanvasDisplay = false;
			VAVCAVPaperDisplay = false;
			FlexUpDnMarkDisplay = true;
			VertialDuctPaperSize = false;
			HatchingForT16DuctSingleLine = false;
			HatchingWidth = 4.0;
			SilentElbowPaperDisplay = false;
		}

		/// <summary>
		/// Builds a new instance, which gets its own nested objects from the constructor, then
		/// overwrites every value with Copy; the clone therefore holds no reference to this
		/// instance's nested size objects.
		/// </summary>
		public SingleLineSetting Clone()
		{
			SingleLineSetting singleLineSetting = new SingleLineSetting();
			singleLineSetting.Copy(this);
			return singleLineSetting;
		}

		/// <summary>
		/// Scalars are assigned directly, while nested size and pen-width objects are filled
		/// through their own Copy, so this instance keeps its existing objects. A null source
		/// throws NullReferenceException at the first field read, before anything has been changed.
		/// </summary>
		public void Copy(SingleLineSetting source)
		{
			PurposeMarkFont = source.PurposeMarkFont;
			PurposeMarkRatio = source.PurposeMarkRatio;
			PurposeMarkDistance = source.PurposeMarkDistance;
			PurposeMarkMinDistance = source.PurposeMarkMinDistance;
			ReducerSingleType = source.ReducerSingleType;
			DuctReducerSingleType = source.DuctReducerSingleType;
			UseSolidLineJointBarb = source.UseSolidLineJointBarb;
			UseSolidLineValve = source.UseSolidLineValve;
			DisplayBarbScale = source.DisplayBarbScale;
			DeleteBarbScale = source.DeleteBarbScale;
			MinValveScale = source.MinValveScale;
			ValveMarkScaleFlag = source.ValveMarkScaleFlag;
			JointMarkScaleFlag = source.JointMarkScaleFlag;
			UseValveWidth = source.UseValveWidth;
			PipeHideMark = source.PipeHideMark;
			DuctHideMark = source.DuctHideMark;
			PurposeMarkSize.Copy(source.PurposeMarkSize);
			PurposeSymbolSizeGeneral.Copy(source.PurposeSymbolSizeGeneral);
			PurposeSymbolSizeDrain.Copy(source.PurposeSymbolSizeDrain);
			PurposeSymbolSizeDrain2.Copy(source.PurposeSymbolSizeDrain2);
			PurposeSymbolSizeDrain3.Copy(source.PurposeSymbolSizeDrain3);
			PurposeSymbolSizeSewage.Copy(source.PurposeSymbolSizeSewage);
			PurposeSymbolSizeRefrigerative.Copy(source.PurposeSymbolSizeRefrigerative);
			PurposeSymbolSizeSpiral1.Copy(source.PurposeSymbolSizeSpiral1);
			PurposeSymbolSizeSpiral3.Copy(source.PurposeSymbolSizeSpiral3);
			PurposeSymbolSizeSpiral2.Copy(source.PurposeSymbolSizeSpiral2);
			PurposeSymbolSizeSpiral.Copy(source.PurposeSymbolSizeSpiral);
			PurposeSymbolSizeValves.Copy(source.PurposeSymbolSizeValves);
			PurposeSymbolPenWidthGeneral.Copy(source.PurposeSymbolPenWidthGeneral);
			PurposeSymbolPenWidthGeneralR.Copy(source.PurposeSymbolPenWidthGeneralR);
			PurposeSymbolPenWidthGeneralV.Copy(source.PurposeSymbolPenWidthGeneralV);
			PurposeSymbolSizeDampers.Copy(source.PurposeSymbolSizeDampers);
			PurposeSymbolSizeCanvas.Copy(source.PurposeSymbolSizeCanvas);
			PurposeSymbolSizeVAVCAV.Copy(source.PurposeSymbolSizeVAVCAV);
			PurposeSymbolSizeDuctEdgeFlangeDistance.Copy(source.PurposeSymbolSizeDuctEdgeFlangeDistance);
			PurposeSymbolSizeDuctEdgeFlangeSize.Copy(source.PurposeSymbolSizeDuctEdgeFlangeSize);
			PurposeSymbolSizeSilentElbow.Copy(source.PurposeSymbolSizeSilentElbow);
			PurposeSymbolSizeVertialGeneral.Copy(source.PurposeSymbolSizeVertialGeneral);
			PurposeSymbolSizeVertialDrain.Copy(source.PurposeSymbolSizeVertialDrain);
			PurposeSymbolSizeVertialDrain2.Copy(source.PurposeSymbolSizeVertialDrain2);
			PurposeSymbolSizeVertialDrain3.Copy(source.PurposeSymbolSizeVertialDrain3);
			PurposeSymbolSizeVertialSewage.Copy(source.PurposeSymbolSizeVertialSewage);
			PurposeSymbolSizeVertialRefrigerative.Copy(source.PurposeSymbolSizeVertialRefrigerative);
			PurposeSymbolSizeVertialSpiral.Copy(source.PurposeSymbolSizeVertialSpiral);
			PurposeSymbolSizeVertialSpiral1.Copy(source.PurposeSymbolSizeVertialSpiral1);
			PurposeSymbolSizeVertialSpiral2.Copy(source.PurposeSymbolSizeVertialSpiral2);
			PurposeSymbolSizeVertialSpiral3.Copy(source.PurposeSymbolSizeVertialSpiral3);
			PurposeSymbolSizeVertialDuctW.Copy(source.PurposeSymbolSizeVertialDuctW);
			PurposeSymbolSizeVertialDuctH.Copy(source.PurposeSymbolSizeVertialDuctH);
			SocketDisplay = source.SocketDisplay;
			FlangeDisplay = source.FlangeDisplay;
			CanvasDisplay = source.CanvasDisplay;
			VAVCAVPaperDisplay = source.VAVCAVPaperDisplay;
			FlexUpDnMarkDisplay = source.FlexUpDnMarkDisplay;
			VertialDuctPaperSize = source.VertialDuctPaperSize;
			HatchingForT16DuctSingleLine = source.HatchingForT16DuctSingleLine;
			HatchingWidth = source.HatchingWidth;
			SilentElbowPaperDisplay = source.SilentElbowPaperDisplay;
		}

		/// <summary>
		/// Parses the stream into a SettingsProvider and then applies it with Load using an empty
		/// key prefix, so the data must carry unprefixed keys, unlike the data Load_Old expects.
		/// </summary>
		public void Read(Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.Read(stream);
			Load(settingsProvider, "");
		}

		/// <summary>
		/// Reads every setting under keys prefixed by key and records which old-format entries were
		/// absent. Gaps are repaired only after all values are in: 60 slots copy the 100 slot, mark
		/// sizes 300 to 600 copy other, DisplayBarbScale is inferred from pen widths, and the
		/// vertical and VAV/CAV sets are derived. Apart from the three flags cleared beforehand and
		/// DuctReducerSingleType, no fallback is assigned for an absent key.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			checked
			{
				// Set when DisplayBarbScale is absent, then cleared again below if the general pen
				// width .10 entry is also absent, so migration runs only for data that has pen
				// widths but no barb scale.
				bool migrateBarbScale = false;
				if (!reader.ReadDouble(key + "DisplayBarbScale", ref DisplayBarbScale))
				{
					migrateBarbScale = true;
				}
				reader.ReadDouble(key + "DeleteBarbScale", ref DeleteBarbScale);
				reader.ReadDouble(key + "MinValveScale", ref MinValveScale);
				// Cleared before the read so that data lacking the key leaves the flag false
				// instead of keeping whatever this instance held before.
				ValveMarkScaleFlag = false;
				reader.ReadBoolean(key + "ValveMarkScaleFlag", ref ValveMarkScaleFlag);
				JointMarkScaleFlag = false;
				reader.ReadBoolean(key + "JointMarkScaleFlag", ref JointMarkScaleFlag);
				UseValveWidth = false;
				reader.ReadBoolean(key + "UseValveWidth", ref UseValveWidth);
				reader.ReadString(key + "PurposeMarkFont", ref PurposeMarkFont);
				// The stored value is a fraction, so the multiplication by 100 happens only when a
				// value was actually read: 0.8 becomes 80. Multiplying unconditionally would turn
				// an existing 80 into 8000 when the key is missing.
				if (reader.ReadDouble(key + "PurposeMarkMagnificationt", ref PurposeMarkRatio))
				{
					PurposeMarkRatio *= 100.0;
				}
				reader.ReadDouble(key + "PurposeMarkDistance", ref PurposeMarkDistance);
				reader.ReadDouble(key + "PurposeMarkMinDistance", ref PurposeMarkMinDistance);
				reader.ReadInt32(key + "ReducerSingleType", ref ReducerSingleType);
				if (!reader.ReadInt32(key + "DuctReducerSingleType", ref DuctReducerSingleType))
				{
					DuctReducerSingleType = 1;
				}
				reader.ReadBoolean(key + "UseSolidLineJointBarb", ref UseSolidLineJointBarb);
				reader.ReadBoolean(key + "UseSolidLineValve", ref UseSolidLineValve);
				reader.ReadEnum<HideMarkType>(key + "PipeHideMark", ref PipeHideMark);
				reader.ReadEnum<HideMarkType>(key + "DuctHideMark", ref DuctHideMark);
				reader.ReadDouble(key + "PurposeMarkSize.10", ref PurposeMarkSize.Scale10);
				reader.ReadDouble(key + "PurposeMarkSize.20", ref PurposeMarkSize.Scale20);
				reader.ReadDouble(key + "PurposeMarkSize.30", ref PurposeMarkSize.Scale30);
				reader.ReadDouble(key + "PurposeMarkSize.50", ref PurposeMarkSize.Scale50);
				// Presence of the 60 and 300 to 600 slots is recorded now, so the fallbacks below
				// can run after the 100 and other slots have been read.
				bool hasMarkSizeScale60 = reader.ReadDouble(key + "PurposeMarkSize.60", ref PurposeMarkSize.Scale60);
				bool hasMarkSizeScale300 = reader.ReadDouble(key + "PurposeMarkSize.300", ref PurposeMarkSize.Scale300);
				bool hasMarkSizeScale400 = reader.ReadDouble(key + "PurposeMarkSize.400", ref PurposeMarkSize.Scale400);
				bool hasMarkSizeScale500 = reader.ReadDouble(key + "PurposeMarkSize.500", ref PurposeMarkSize.Scale500);
				bool hasMarkSizeScale600 = reader.ReadDouble(key + "PurposeMarkSize.600", ref PurposeMarkSize.Scale600);
				reader.ReadDouble(key + "PurposeMarkSize.100", ref PurposeMarkSize.Scale100);
				reader.ReadDouble(key + "PurposeMarkSize.200", ref PurposeMarkSize.Scale200);
				reader.ReadDouble(key + "PurposeMarkSize.other", ref PurposeMarkSize.ScaleOther);
				// Example: data without PurposeMarkSize.60 but with PurposeMarkSize.100 = 2.2 ends
				// with Scale60 = 2.2.
				if (!hasMarkSizeScale60)
				{
					PurposeMarkSize.Scale60 = PurposeMarkSize.Scale100;
				}
				if (!hasMarkSizeScale300)
				{
					// Missing 300, 400, 500 and 600 mark sizes each take the other slot; with
					// other = 1.8, all four become 1.8.
					PurposeMarkSize.Scale300 = PurposeMarkSize.ScaleOther;
				}
				if (!hasMarkSizeScale400)
				{
					PurposeMarkSize.Scale400 = PurposeMarkSize.ScaleOther;
				}
				if (!hasMarkSizeScale500)
				{
					PurposeMarkSize.Scale500 = PurposeMarkSize.ScaleOther;
				}
				if (!hasMarkSizeScale600)
				{
					PurposeMarkSize.Scale600 = PurposeMarkSize.ScaleOther;
				}
				// Each symbol-size block below repeats one pattern: twelve slots read in suffix
				// order, then a missing 60 slot filled from the 100 slot that was just read.
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.10", ref PurposeSymbolSizeGeneral.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.20", ref PurposeSymbolSizeGeneral.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.30", ref PurposeSymbolSizeGeneral.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.50", ref PurposeSymbolSizeGeneral.Scale50);
				bool hasGeneralScale60 = reader.ReadDouble(key + "PurposeSymbolSizeGeneral.60", ref PurposeSymbolSizeGeneral.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.100", ref PurposeSymbolSizeGeneral.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.200", ref PurposeSymbolSizeGeneral.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.300", ref PurposeSymbolSizeGeneral.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.400", ref PurposeSymbolSizeGeneral.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.500", ref PurposeSymbolSizeGeneral.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.600", ref PurposeSymbolSizeGeneral.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral.other", ref PurposeSymbolSizeGeneral.ScaleOther);
				if (!hasGeneralScale60)
				{
					PurposeSymbolSizeGeneral.Scale60 = PurposeSymbolSizeGeneral.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.10", ref PurposeSymbolSizeDrain.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.20", ref PurposeSymbolSizeDrain.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.30", ref PurposeSymbolSizeDrain.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.50", ref PurposeSymbolSizeDrain.Scale50);
				bool hasDrainScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain.60", ref PurposeSymbolSizeDrain.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.100", ref PurposeSymbolSizeDrain.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.200", ref PurposeSymbolSizeDrain.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.300", ref PurposeSymbolSizeDrain.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.400", ref PurposeSymbolSizeDrain.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.500", ref PurposeSymbolSizeDrain.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.600", ref PurposeSymbolSizeDrain.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain.other", ref PurposeSymbolSizeDrain.ScaleOther);
				if (!hasDrainScale60)
				{
					PurposeSymbolSizeDrain.Scale60 = PurposeSymbolSizeDrain.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.10", ref PurposeSymbolSizeDrain2.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.20", ref PurposeSymbolSizeDrain2.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.30", ref PurposeSymbolSizeDrain2.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.50", ref PurposeSymbolSizeDrain2.Scale50);
				bool hasDrain2Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain2.60", ref PurposeSymbolSizeDrain2.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.100", ref PurposeSymbolSizeDrain2.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.200", ref PurposeSymbolSizeDrain2.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.300", ref PurposeSymbolSizeDrain2.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.400", ref PurposeSymbolSizeDrain2.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.500", ref PurposeSymbolSizeDrain2.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.600", ref PurposeSymbolSizeDrain2.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2.other", ref PurposeSymbolSizeDrain2.ScaleOther);
				if (!hasDrain2Scale60)
				{
					PurposeSymbolSizeDrain2.Scale60 = PurposeSymbolSizeDrain2.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.10", ref PurposeSymbolSizeDrain3.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.20", ref PurposeSymbolSizeDrain3.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.30", ref PurposeSymbolSizeDrain3.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.50", ref PurposeSymbolSizeDrain3.Scale50);
				bool hasDrain3Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain3.60", ref PurposeSymbolSizeDrain3.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.100", ref PurposeSymbolSizeDrain3.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.200", ref PurposeSymbolSizeDrain3.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.300", ref PurposeSymbolSizeDrain3.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.400", ref PurposeSymbolSizeDrain3.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.500", ref PurposeSymbolSizeDrain3.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.600", ref PurposeSymbolSizeDrain3.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3.other", ref PurposeSymbolSizeDrain3.ScaleOther);
				if (!hasDrain3Scale60)
				{
					PurposeSymbolSizeDrain3.Scale60 = PurposeSymbolSizeDrain3.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.10", ref PurposeSymbolSizeSewage.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.20", ref PurposeSymbolSizeSewage.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.30", ref PurposeSymbolSizeSewage.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.50", ref PurposeSymbolSizeSewage.Scale50);
				bool hasSewageScale60 = reader.ReadDouble(key + "PurposeSymbolSizeSewage.60", ref PurposeSymbolSizeSewage.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.100", ref PurposeSymbolSizeSewage.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.200", ref PurposeSymbolSizeSewage.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.300", ref PurposeSymbolSizeSewage.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.400", ref PurposeSymbolSizeSewage.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.500", ref PurposeSymbolSizeSewage.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.600", ref PurposeSymbolSizeSewage.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage.other", ref PurposeSymbolSizeSewage.ScaleOther);
				if (!hasSewageScale60)
				{
					PurposeSymbolSizeSewage.Scale60 = PurposeSymbolSizeSewage.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.10", ref PurposeSymbolSizeRefrigerative.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.20", ref PurposeSymbolSizeRefrigerative.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.30", ref PurposeSymbolSizeRefrigerative.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.50", ref PurposeSymbolSizeRefrigerative.Scale50);
				bool hasRefrigerativeScale60 = reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.60", ref PurposeSymbolSizeRefrigerative.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.100", ref PurposeSymbolSizeRefrigerative.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.200", ref PurposeSymbolSizeRefrigerative.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.300", ref PurposeSymbolSizeRefrigerative.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.400", ref PurposeSymbolSizeRefrigerative.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.500", ref PurposeSymbolSizeRefrigerative.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.600", ref PurposeSymbolSizeRefrigerative.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative.other", ref PurposeSymbolSizeRefrigerative.ScaleOther);
				if (!hasRefrigerativeScale60)
				{
					PurposeSymbolSizeRefrigerative.Scale60 = PurposeSymbolSizeRefrigerative.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.10", ref PurposeSymbolSizeSpiral1.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.20", ref PurposeSymbolSizeSpiral1.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.30", ref PurposeSymbolSizeSpiral1.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.50", ref PurposeSymbolSizeSpiral1.Scale50);
				bool hasSpiral1Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.60", ref PurposeSymbolSizeSpiral1.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.100", ref PurposeSymbolSizeSpiral1.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.200", ref PurposeSymbolSizeSpiral1.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.300", ref PurposeSymbolSizeSpiral1.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.400", ref PurposeSymbolSizeSpiral1.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.500", ref PurposeSymbolSizeSpiral1.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.600", ref PurposeSymbolSizeSpiral1.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1.other", ref PurposeSymbolSizeSpiral1.ScaleOther);
				if (!hasSpiral1Scale60)
				{
					PurposeSymbolSizeSpiral1.Scale60 = PurposeSymbolSizeSpiral1.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.10", ref PurposeSymbolSizeSpiral3.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.20", ref PurposeSymbolSizeSpiral3.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.30", ref PurposeSymbolSizeSpiral3.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.50", ref PurposeSymbolSizeSpiral3.Scale50);
				bool hasSpiral3Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.60", ref PurposeSymbolSizeSpiral3.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.100", ref PurposeSymbolSizeSpiral3.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.200", ref PurposeSymbolSizeSpiral3.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.300", ref PurposeSymbolSizeSpiral3.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.400", ref PurposeSymbolSizeSpiral3.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.500", ref PurposeSymbolSizeSpiral3.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.600", ref PurposeSymbolSizeSpiral3.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3.other", ref PurposeSymbolSizeSpiral3.ScaleOther);
				if (!hasSpiral3Scale60)
				{
					PurposeSymbolSizeSpiral3.Scale60 = PurposeSymbolSizeSpiral3.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.10", ref PurposeSymbolSizeSpiral2.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.20", ref PurposeSymbolSizeSpiral2.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.30", ref PurposeSymbolSizeSpiral2.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.50", ref PurposeSymbolSizeSpiral2.Scale50);
				bool hasSpiral2Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.60", ref PurposeSymbolSizeSpiral2.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.100", ref PurposeSymbolSizeSpiral2.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.200", ref PurposeSymbolSizeSpiral2.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.300", ref PurposeSymbolSizeSpiral2.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.400", ref PurposeSymbolSizeSpiral2.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.500", ref PurposeSymbolSizeSpiral2.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.600", ref PurposeSymbolSizeSpiral2.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2.other", ref PurposeSymbolSizeSpiral2.ScaleOther);
				if (!hasSpiral2Scale60)
				{
					PurposeSymbolSizeSpiral2.Scale60 = PurposeSymbolSizeSpiral2.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.10", ref PurposeSymbolSizeSpiral.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.20", ref PurposeSymbolSizeSpiral.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.30", ref PurposeSymbolSizeSpiral.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.50", ref PurposeSymbolSizeSpiral.Scale50);
				bool hasSpiralScale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral.60", ref PurposeSymbolSizeSpiral.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.100", ref PurposeSymbolSizeSpiral.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.200", ref PurposeSymbolSizeSpiral.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.300", ref PurposeSymbolSizeSpiral.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.400", ref PurposeSymbolSizeSpiral.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.500", ref PurposeSymbolSizeSpiral.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.600", ref PurposeSymbolSizeSpiral.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral.other", ref PurposeSymbolSizeSpiral.ScaleOther);
				if (!hasSpiralScale60)
				{
					PurposeSymbolSizeSpiral.Scale60 = PurposeSymbolSizeSpiral.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeValves.10", ref PurposeSymbolSizeValves.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.20", ref PurposeSymbolSizeValves.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.30", ref PurposeSymbolSizeValves.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.50", ref PurposeSymbolSizeValves.Scale50);
				bool hasValvesScale60 = reader.ReadDouble(key + "PurposeSymbolSizeValves.60", ref PurposeSymbolSizeValves.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.100", ref PurposeSymbolSizeValves.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.200", ref PurposeSymbolSizeValves.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.300", ref PurposeSymbolSizeValves.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.400", ref PurposeSymbolSizeValves.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.500", ref PurposeSymbolSizeValves.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.600", ref PurposeSymbolSizeValves.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeValves.other", ref PurposeSymbolSizeValves.ScaleOther);
				if (!hasValvesScale60)
				{
					PurposeSymbolSizeValves.Scale60 = PurposeSymbolSizeValves.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.10", ref PurposeSymbolSizeDampers.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.20", ref PurposeSymbolSizeDampers.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.30", ref PurposeSymbolSizeDampers.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.50", ref PurposeSymbolSizeDampers.Scale50);
				bool hasDampersScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDampers.60", ref PurposeSymbolSizeDampers.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.100", ref PurposeSymbolSizeDampers.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.200", ref PurposeSymbolSizeDampers.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.300", ref PurposeSymbolSizeDampers.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.400", ref PurposeSymbolSizeDampers.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.500", ref PurposeSymbolSizeDampers.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.600", ref PurposeSymbolSizeDampers.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDampers.other", ref PurposeSymbolSizeDampers.ScaleOther);
				if (!hasDampersScale60)
				{
					PurposeSymbolSizeDampers.Scale60 = PurposeSymbolSizeDampers.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.10", ref PurposeSymbolSizeCanvas.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.20", ref PurposeSymbolSizeCanvas.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.30", ref PurposeSymbolSizeCanvas.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.50", ref PurposeSymbolSizeCanvas.Scale50);
				bool hasCanvasScale60 = reader.ReadDouble(key + "PurposeSymbolSizeCanvas.60", ref PurposeSymbolSizeCanvas.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.100", ref PurposeSymbolSizeCanvas.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.200", ref PurposeSymbolSizeCanvas.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.300", ref PurposeSymbolSizeCanvas.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.400", ref PurposeSymbolSizeCanvas.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.500", ref PurposeSymbolSizeCanvas.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.600", ref PurposeSymbolSizeCanvas.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeCanvas.other", ref PurposeSymbolSizeCanvas.ScaleOther);
				if (!hasCanvasScale60)
				{
					PurposeSymbolSizeCanvas.Scale60 = PurposeSymbolSizeCanvas.Scale100;
				}
				// Absence of the VAV/CAV 10 slot alone decides that the whole VAV/CAV set is
				// rebuilt from the dampers after all reads are done.
				bool vavCavMissing = false;
				if (!reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.10", ref PurposeSymbolSizeVAVCAV.Scale10))
				{
					vavCavMissing = true;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.20", ref PurposeSymbolSizeVAVCAV.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.30", ref PurposeSymbolSizeVAVCAV.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.50", ref PurposeSymbolSizeVAVCAV.Scale50);
				bool hasVavCavScale60 = reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.60", ref PurposeSymbolSizeVAVCAV.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.100", ref PurposeSymbolSizeVAVCAV.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.200", ref PurposeSymbolSizeVAVCAV.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.300", ref PurposeSymbolSizeVAVCAV.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.400", ref PurposeSymbolSizeVAVCAV.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.500", ref PurposeSymbolSizeVAVCAV.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.600", ref PurposeSymbolSizeVAVCAV.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeVAVCAV.other", ref PurposeSymbolSizeVAVCAV.ScaleOther);
				if (!hasVavCavScale60)
				{
					PurposeSymbolSizeVAVCAV.Scale60 = PurposeSymbolSizeVAVCAV.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.10", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.20", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.30", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.50", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale50);
				bool hasFlangeDistanceScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.60", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.100", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.200", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.300", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.400", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.500", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.600", ref PurposeSymbolSizeDuctEdgeFlangeDistance.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeDistance.other", ref PurposeSymbolSizeDuctEdgeFlangeDistance.ScaleOther);
				if (!hasFlangeDistanceScale60)
				{
					PurposeSymbolSizeDuctEdgeFlangeDistance.Scale60 = PurposeSymbolSizeDuctEdgeFlangeDistance.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.10", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.20", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.30", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.50", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale50);
				bool hasFlangeSizeScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.60", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.100", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.200", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.300", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.400", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.500", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.600", ref PurposeSymbolSizeDuctEdgeFlangeSize.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctEdgeFlangeSize.other", ref PurposeSymbolSizeDuctEdgeFlangeSize.ScaleOther);
				if (!hasFlangeSizeScale60)
				{
					PurposeSymbolSizeDuctEdgeFlangeSize.Scale60 = PurposeSymbolSizeDuctEdgeFlangeSize.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.10", ref PurposeSymbolSizeSilentElbow.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.20", ref PurposeSymbolSizeSilentElbow.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.30", ref PurposeSymbolSizeSilentElbow.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.50", ref PurposeSymbolSizeSilentElbow.Scale50);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.60", ref PurposeSymbolSizeSilentElbow.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.100", ref PurposeSymbolSizeSilentElbow.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.200", ref PurposeSymbolSizeSilentElbow.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.300", ref PurposeSymbolSizeSilentElbow.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.400", ref PurposeSymbolSizeSilentElbow.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.500", ref PurposeSymbolSizeSilentElbow.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.600", ref PurposeSymbolSizeSilentElbow.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSilentElbow.other", ref PurposeSymbolSizeSilentElbow.ScaleOther);
				// This read decides whether migration happens: without the .10 pen width there are
				// no old -1 markers to convert, so migrateBarbScale is cleared.
				if (!reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.10", ref PurposeSymbolPenWidthGeneral.Scale10))
				{
					migrateBarbScale = false;
				}
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.20", ref PurposeSymbolPenWidthGeneral.Scale20);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.30", ref PurposeSymbolPenWidthGeneral.Scale30);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.50", ref PurposeSymbolPenWidthGeneral.Scale50);
				bool hasPenWidthGeneralScale60 = reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.60", ref PurposeSymbolPenWidthGeneral.Scale60);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.100", ref PurposeSymbolPenWidthGeneral.Scale100);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.200", ref PurposeSymbolPenWidthGeneral.Scale200);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.300", ref PurposeSymbolPenWidthGeneral.Scale300);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.400", ref PurposeSymbolPenWidthGeneral.Scale400);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.500", ref PurposeSymbolPenWidthGeneral.Scale500);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.600", ref PurposeSymbolPenWidthGeneral.Scale600);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneral.other", ref PurposeSymbolPenWidthGeneral.ScaleOther);
				if (!hasPenWidthGeneralScale60)
				{
					PurposeSymbolPenWidthGeneral.Scale60 = PurposeSymbolPenWidthGeneral.Scale100;
				}
				// Only the vertical-general 10 slot is tested. When it is absent, every vertical
				// set except duct width and height is rebuilt below, overwriting whatever was read
				// for those sets.
				bool verticalSizesMissing = false;
				if (!reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.10", ref PurposeSymbolSizeVertialGeneral.Scale10))
				{
					verticalSizesMissing = true;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.20", ref PurposeSymbolSizeVertialGeneral.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.30", ref PurposeSymbolSizeVertialGeneral.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.50", ref PurposeSymbolSizeVertialGeneral.Scale50);
				// This 60 fallback still runs when the vertical sets are about to be rebuilt; the
				// rebuild then overwrites its result.
				bool hasVerticalGeneralScale60 = reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.60", ref PurposeSymbolSizeVertialGeneral.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.100", ref PurposeSymbolSizeVertialGeneral.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.200", ref PurposeSymbolSizeVertialGeneral.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.300", ref PurposeSymbolSizeVertialGeneral.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.400", ref PurposeSymbolSizeVertialGeneral.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.500", ref PurposeSymbolSizeVertialGeneral.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.600", ref PurposeSymbolSizeVertialGeneral.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeGeneral_V.other", ref PurposeSymbolSizeVertialGeneral.ScaleOther);
				if (!hasVerticalGeneralScale60)
				{
					PurposeSymbolSizeVertialGeneral.Scale60 = PurposeSymbolSizeVertialGeneral.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.10", ref PurposeSymbolSizeVertialDrain.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.20", ref PurposeSymbolSizeVertialDrain.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.30", ref PurposeSymbolSizeVertialDrain.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.50", ref PurposeSymbolSizeVertialDrain.Scale50);
				bool hasVerticalDrainScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.60", ref PurposeSymbolSizeVertialDrain.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.100", ref PurposeSymbolSizeVertialDrain.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.200", ref PurposeSymbolSizeVertialDrain.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.300", ref PurposeSymbolSizeVertialDrain.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.400", ref PurposeSymbolSizeVertialDrain.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.500", ref PurposeSymbolSizeVertialDrain.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.600", ref PurposeSymbolSizeVertialDrain.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain_V.other", ref PurposeSymbolSizeVertialDrain.ScaleOther);
				if (!hasVerticalDrainScale60)
				{
					PurposeSymbolSizeVertialDrain.Scale60 = PurposeSymbolSizeVertialDrain.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.10", ref PurposeSymbolSizeVertialDrain2.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.20", ref PurposeSymbolSizeVertialDrain2.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.30", ref PurposeSymbolSizeVertialDrain2.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.50", ref PurposeSymbolSizeVertialDrain2.Scale50);
				bool hasVerticalDrain2Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.60", ref PurposeSymbolSizeVertialDrain2.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.100", ref PurposeSymbolSizeVertialDrain2.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.200", ref PurposeSymbolSizeVertialDrain2.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.300", ref PurposeSymbolSizeVertialDrain2.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.400", ref PurposeSymbolSizeVertialDrain2.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.500", ref PurposeSymbolSizeVertialDrain2.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.600", ref PurposeSymbolSizeVertialDrain2.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain2_V.other", ref PurposeSymbolSizeVertialDrain2.ScaleOther);
				if (!hasVerticalDrain2Scale60)
				{
					PurposeSymbolSizeVertialDrain2.Scale60 = PurposeSymbolSizeVertialDrain2.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.10", ref PurposeSymbolSizeVertialDrain3.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.20", ref PurposeSymbolSizeVertialDrain3.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.30", ref PurposeSymbolSizeVertialDrain3.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.50", ref PurposeSymbolSizeVertialDrain3.Scale50);
				bool hasVerticalDrain3Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.60", ref PurposeSymbolSizeVertialDrain3.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.100", ref PurposeSymbolSizeVertialDrain3.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.200", ref PurposeSymbolSizeVertialDrain3.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.300", ref PurposeSymbolSizeVertialDrain3.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.400", ref PurposeSymbolSizeVertialDrain3.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.500", ref PurposeSymbolSizeVertialDrain3.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.600", ref PurposeSymbolSizeVertialDrain3.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDrain3_V.other", ref PurposeSymbolSizeVertialDrain3.ScaleOther);
				if (!hasVerticalDrain3Scale60)
				{
					PurposeSymbolSizeVertialDrain3.Scale60 = PurposeSymbolSizeVertialDrain3.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.10", ref PurposeSymbolSizeVertialSewage.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.20", ref PurposeSymbolSizeVertialSewage.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.30", ref PurposeSymbolSizeVertialSewage.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.50", ref PurposeSymbolSizeVertialSewage.Scale50);
				bool hasVerticalSewageScale60 = reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.60", ref PurposeSymbolSizeVertialSewage.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.100", ref PurposeSymbolSizeVertialSewage.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.200", ref PurposeSymbolSizeVertialSewage.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.300", ref PurposeSymbolSizeVertialSewage.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.400", ref PurposeSymbolSizeVertialSewage.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.500", ref PurposeSymbolSizeVertialSewage.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.600", ref PurposeSymbolSizeVertialSewage.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSewage_V.other", ref PurposeSymbolSizeVertialSewage.ScaleOther);
				if (!hasVerticalSewageScale60)
				{
					PurposeSymbolSizeVertialSewage.Scale60 = PurposeSymbolSizeVertialSewage.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.10", ref PurposeSymbolSizeVertialRefrigerative.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.20", ref PurposeSymbolSizeVertialRefrigerative.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.30", ref PurposeSymbolSizeVertialRefrigerative.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.50", ref PurposeSymbolSizeVertialRefrigerative.Scale50);
				bool hasVerticalRefrigerativeScale60 = reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.60", ref PurposeSymbolSizeVertialRefrigerative.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.100", ref PurposeSymbolSizeVertialRefrigerative.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.200", ref PurposeSymbolSizeVertialRefrigerative.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.300", ref PurposeSymbolSizeVertialRefrigerative.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.400", ref PurposeSymbolSizeVertialRefrigerative.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.500", ref PurposeSymbolSizeVertialRefrigerative.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.600", ref PurposeSymbolSizeVertialRefrigerative.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeRefrigerative_V.other", ref PurposeSymbolSizeVertialRefrigerative.ScaleOther);
				if (!hasVerticalRefrigerativeScale60)
				{
					PurposeSymbolSizeVertialRefrigerative.Scale60 = PurposeSymbolSizeVertialRefrigerative.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.10", ref PurposeSymbolSizeVertialSpiral.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.20", ref PurposeSymbolSizeVertialSpiral.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.30", ref PurposeSymbolSizeVertialSpiral.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.50", ref PurposeSymbolSizeVertialSpiral.Scale50);
				bool hasVerticalSpiralScale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.60", ref PurposeSymbolSizeVertialSpiral.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.100", ref PurposeSymbolSizeVertialSpiral.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.200", ref PurposeSymbolSizeVertialSpiral.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.300", ref PurposeSymbolSizeVertialSpiral.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.400", ref PurposeSymbolSizeVertialSpiral.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.500", ref PurposeSymbolSizeVertialSpiral.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.600", ref PurposeSymbolSizeVertialSpiral.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral_V.other", ref PurposeSymbolSizeVertialSpiral.ScaleOther);
				if (!hasVerticalSpiralScale60)
				{
					PurposeSymbolSizeVertialSpiral.Scale60 = PurposeSymbolSizeVertialSpiral.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.10", ref PurposeSymbolSizeVertialSpiral1.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.20", ref PurposeSymbolSizeVertialSpiral1.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.30", ref PurposeSymbolSizeVertialSpiral1.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.50", ref PurposeSymbolSizeVertialSpiral1.Scale50);
				bool hasVerticalSpiral1Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.60", ref PurposeSymbolSizeVertialSpiral1.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.100", ref PurposeSymbolSizeVertialSpiral1.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.200", ref PurposeSymbolSizeVertialSpiral1.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.300", ref PurposeSymbolSizeVertialSpiral1.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.400", ref PurposeSymbolSizeVertialSpiral1.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.500", ref PurposeSymbolSizeVertialSpiral1.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.600", ref PurposeSymbolSizeVertialSpiral1.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral1_V.other", ref PurposeSymbolSizeVertialSpiral1.ScaleOther);
				if (!hasVerticalSpiral1Scale60)
				{
					PurposeSymbolSizeVertialSpiral1.Scale60 = PurposeSymbolSizeVertialSpiral1.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.10", ref PurposeSymbolSizeVertialSpiral2.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.20", ref PurposeSymbolSizeVertialSpiral2.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.30", ref PurposeSymbolSizeVertialSpiral2.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.50", ref PurposeSymbolSizeVertialSpiral2.Scale50);
				bool hasVerticalSpiral2Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.60", ref PurposeSymbolSizeVertialSpiral2.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.100", ref PurposeSymbolSizeVertialSpiral2.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.200", ref PurposeSymbolSizeVertialSpiral2.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.300", ref PurposeSymbolSizeVertialSpiral2.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.400", ref PurposeSymbolSizeVertialSpiral2.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.500", ref PurposeSymbolSizeVertialSpiral2.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.600", ref PurposeSymbolSizeVertialSpiral2.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral2_V.other", ref PurposeSymbolSizeVertialSpiral2.ScaleOther);
				if (!hasVerticalSpiral2Scale60)
				{
					PurposeSymbolSizeVertialSpiral2.Scale60 = PurposeSymbolSizeVertialSpiral2.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.10", ref PurposeSymbolSizeVertialSpiral3.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.20", ref PurposeSymbolSizeVertialSpiral3.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.30", ref PurposeSymbolSizeVertialSpiral3.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.50", ref PurposeSymbolSizeVertialSpiral3.Scale50);
				bool hasVerticalSpiral3Scale60 = reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.60", ref PurposeSymbolSizeVertialSpiral3.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.100", ref PurposeSymbolSizeVertialSpiral3.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.200", ref PurposeSymbolSizeVertialSpiral3.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.300", ref PurposeSymbolSizeVertialSpiral3.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.400", ref PurposeSymbolSizeVertialSpiral3.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.500", ref PurposeSymbolSizeVertialSpiral3.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.600", ref PurposeSymbolSizeVertialSpiral3.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeSpiral3_V.other", ref PurposeSymbolSizeVertialSpiral3.ScaleOther);
				if (!hasVerticalSpiral3Scale60)
				{
					PurposeSymbolSizeVertialSpiral3.Scale60 = PurposeSymbolSizeVertialSpiral3.Scale100;
				}
				// The duct width and height vertical sets are never rebuilt from other sets, so
				// what is read here is what they keep.
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.10", ref PurposeSymbolSizeVertialDuctW.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.20", ref PurposeSymbolSizeVertialDuctW.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.30", ref PurposeSymbolSizeVertialDuctW.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.50", ref PurposeSymbolSizeVertialDuctW.Scale50);
				bool hasVerticalDuctWScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.60", ref PurposeSymbolSizeVertialDuctW.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.100", ref PurposeSymbolSizeVertialDuctW.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.200", ref PurposeSymbolSizeVertialDuctW.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.300", ref PurposeSymbolSizeVertialDuctW.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.400", ref PurposeSymbolSizeVertialDuctW.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.500", ref PurposeSymbolSizeVertialDuctW.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.600", ref PurposeSymbolSizeVertialDuctW.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctW_V.other", ref PurposeSymbolSizeVertialDuctW.ScaleOther);
				if (!hasVerticalDuctWScale60)
				{
					PurposeSymbolSizeVertialDuctW.Scale60 = PurposeSymbolSizeVertialDuctW.Scale100;
				}
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.10", ref PurposeSymbolSizeVertialDuctH.Scale10);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.20", ref PurposeSymbolSizeVertialDuctH.Scale20);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.30", ref PurposeSymbolSizeVertialDuctH.Scale30);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.50", ref PurposeSymbolSizeVertialDuctH.Scale50);
				bool hasVerticalDuctHScale60 = reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.60", ref PurposeSymbolSizeVertialDuctH.Scale60);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.100", ref PurposeSymbolSizeVertialDuctH.Scale100);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.200", ref PurposeSymbolSizeVertialDuctH.Scale200);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.300", ref PurposeSymbolSizeVertialDuctH.Scale300);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.400", ref PurposeSymbolSizeVertialDuctH.Scale400);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.500", ref PurposeSymbolSizeVertialDuctH.Scale500);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.600", ref PurposeSymbolSizeVertialDuctH.Scale600);
				reader.ReadDouble(key + "PurposeSymbolSizeDuctH_V.other", ref PurposeSymbolSizeVertialDuctH.ScaleOther);
				if (!hasVerticalDuctHScale60)
				{
					PurposeSymbolSizeVertialDuctH.Scale60 = PurposeSymbolSizeVertialDuctH.Scale100;
				}
				// Takes the first slot holding -1 and uses the scale of the slot before it: -1 at
				// .10 gives 0, at .50 gives 30, at .100 gives 60, and at other gives 600. If no
				// slot holds -1 the value stays -1, which IsDisplayBarb treats as showing barbs at
				// every scale.
				if (migrateBarbScale)
				{
					DisplayBarbScale = -1.0;
					if (PurposeSymbolPenWidthGeneral.Scale10 == -1)
					{
						DisplayBarbScale = 0.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale20 == -1)
					{
						DisplayBarbScale = 10.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale30 == -1)
					{
						DisplayBarbScale = 20.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale50 == -1)
					{
						DisplayBarbScale = 30.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale60 == -1)
					{
						DisplayBarbScale = 50.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale100 == -1)
					{
						DisplayBarbScale = 60.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale200 == -1)
					{
						DisplayBarbScale = 100.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale300 == -1)
					{
						DisplayBarbScale = 200.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale400 == -1)
					{
						DisplayBarbScale = 300.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale500 == -1)
					{
						DisplayBarbScale = 400.0;
					}
					else if (PurposeSymbolPenWidthGeneral.Scale600 == -1)
					{
						DisplayBarbScale = 500.0;
					}
					else if (PurposeSymbolPenWidthGeneral.ScaleOther == -1)
					{
						DisplayBarbScale = 600.0;
					}
					// After the threshold has been taken, every -1 becomes the constructor default
					// for its slot (0, 0, 11, 11, then 1), so no -1 marker remains in the general
					// pen widths. Only exactly -1 is replaced here, unlike Load, which replaces
					// any negative width.
					if (PurposeSymbolPenWidthGeneral.Scale10 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale10 = 0;
					}
					if (PurposeSymbolPenWidthGeneral.Scale20 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale20 = 0;
					}
					if (PurposeSymbolPenWidthGeneral.Scale30 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale30 = 11;
					}
					if (PurposeSymbolPenWidthGeneral.Scale50 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale50 = 11;
					}
					if (PurposeSymbolPenWidthGeneral.Scale60 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale60 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale100 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale100 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale200 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale200 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale300 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale300 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale400 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale400 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale500 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale500 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.Scale600 == -1)
					{
						PurposeSymbolPenWidthGeneral.Scale600 = 1;
					}
					if (PurposeSymbolPenWidthGeneral.ScaleOther == -1)
					{
						PurposeSymbolPenWidthGeneral.ScaleOther = 1;
					}
				}
				// Runs after all horizontal sets have been read, because they are the copy source;
				// each set is copied before it is scaled.
				if (verticalSizesMissing)
				{
					PurposeSymbolSizeVertialGeneral.Copy(PurposeSymbolSizeGeneral);
					PurposeSymbolSizeVertialDrain.Copy(PurposeSymbolSizeDrain);
					PurposeSymbolSizeVertialDrain2.Copy(PurposeSymbolSizeDrain2);
					PurposeSymbolSizeVertialDrain3.Copy(PurposeSymbolSizeDrain3);
					PurposeSymbolSizeVertialSewage.Copy(PurposeSymbolSizeSewage);
					PurposeSymbolSizeVertialRefrigerative.Copy(PurposeSymbolSizeRefrigerative);
					PurposeSymbolSizeVertialSpiral.Copy(PurposeSymbolSizeSpiral);
					PurposeSymbolSizeVertialSpiral1.Copy(PurposeSymbolSizeSpiral1);
					PurposeSymbolSizeVertialSpiral2.Copy(PurposeSymbolSizeSpiral2);
					PurposeSymbolSizeVertialSpiral3.Copy(PurposeSymbolSizeSpiral3);
					// The factor 1.142857142857143 is 8/7. On the default slot-10 values, 2.1 ×
					// 8/7 = 2.4, 3.8 × 0.64 = 2.432 and 3.0 × 0.8 = 2.4, so each derived vertical
					// set starts near the vertical default of 2.4.
					PurposeSymbolSizeVertialGeneral.Scale(1.142857142857143);
					PurposeSymbolSizeVertialDrain.Scale(1.142857142857143);
					PurposeSymbolSizeVertialDrain2.Scale(1.142857142857143);
					PurposeSymbolSizeVertialDrain3.Scale(1.142857142857143);
					PurposeSymbolSizeVertialSewage.Scale(0.64);
					PurposeSymbolSizeVertialRefrigerative.Scale(0.8);
					PurposeSymbolSizeVertialSpiral.Scale(0.8);
					PurposeSymbolSizeVertialSpiral1.Scale(0.8);
					PurposeSymbolSizeVertialSpiral2.Scale(0.8);
					PurposeSymbolSizeVertialSpiral3.Scale(0.8);
				}
				// Example: the damper defaults 3.0 and 2.5 become 7.5 and 6.25, exactly the
				// VAV/CAV defaults.
				if (vavCavMissing)
				{
					PurposeSymbolSizeVAVCAV.Copy(PurposeSymbolSizeDampers);
					PurposeSymbolSizeVAVCAV.Scale(2.5);
				}
				// The R and V pen sets are read after migration, so any -1 values in them stay as
				// read.
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.10", ref PurposeSymbolPenWidthGeneralR.Scale10);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.20", ref PurposeSymbolPenWidthGeneralR.Scale20);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.30", ref PurposeSymbolPenWidthGeneralR.Scale30);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.50", ref PurposeSymbolPenWidthGeneralR.Scale50);
				bool hasPenWidthGeneralRScale60 = reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.60", ref PurposeSymbolPenWidthGeneralR.Scale60);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.100", ref PurposeSymbolPenWidthGeneralR.Scale100);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.200", ref PurposeSymbolPenWidthGeneralR.Scale200);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.300", ref PurposeSymbolPenWidthGeneralR.Scale300);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.400", ref PurposeSymbolPenWidthGeneralR.Scale400);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.500", ref PurposeSymbolPenWidthGeneralR.Scale500);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.600", ref PurposeSymbolPenWidthGeneralR.Scale600);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralR.other", ref PurposeSymbolPenWidthGeneralR.ScaleOther);
				if (!hasPenWidthGeneralRScale60)
				{
					PurposeSymbolPenWidthGeneralR.Scale60 = PurposeSymbolPenWidthGeneralR.Scale100;
				}
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.10", ref PurposeSymbolPenWidthGeneralV.Scale10);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.20", ref PurposeSymbolPenWidthGeneralV.Scale20);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.30", ref PurposeSymbolPenWidthGeneralV.Scale30);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.50", ref PurposeSymbolPenWidthGeneralV.Scale50);
				bool hasPenWidthGeneralVScale60 = reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.60", ref PurposeSymbolPenWidthGeneralV.Scale60);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.100", ref PurposeSymbolPenWidthGeneralV.Scale100);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.200", ref PurposeSymbolPenWidthGeneralV.Scale200);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.300", ref PurposeSymbolPenWidthGeneralV.Scale300);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.400", ref PurposeSymbolPenWidthGeneralV.Scale400);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.500", ref PurposeSymbolPenWidthGeneralV.Scale500);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.600", ref PurposeSymbolPenWidthGeneralV.Scale600);
				reader.ReadInt16(key + "PurposeSymbolPenWidthGeneralV.other", ref PurposeSymbolPenWidthGeneralV.ScaleOther);
				if (!hasPenWidthGeneralVScale60)
				{
					PurposeSymbolPenWidthGeneralV.Scale60 = PurposeSymbolPenWidthGeneralV.Scale100;
				}
				// Display flags and the hatching width come last and get no reset or fallback in
				// this method.
				reader.ReadBoolean(key + "SocketDisplay", ref SocketDisplay);
				reader.ReadBoolean(key + "FlangeDisplay", ref FlangeDisplay);
				reader.ReadBoolean(key + "CanvasDisplay", ref CanvasDisplay);
				reader.ReadBoolean(key + "VAVCAVPaperDisplay", ref VAVCAVPaperDisplay);
				reader.ReadBoolean(key + "FlexUpDnMarkDisplay", ref FlexUpDnMarkDisplay);
				reader.ReadBoolean(key + "VertialDuctPaperSize", ref VertialDuctPaperSize);
				reader.ReadBoolean(key + "HatchingForT16DuctSingleLine", ref HatchingForT16DuctSingleLine);
				reader.ReadDouble(key + "HatchingWidth", ref HatchingWidth);
				reader.ReadBoolean(key + "SilentElbowPaperDisplay", ref SilentElbowPaperDisplay);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Builds the whole setting set in a SettingsProvider with an empty prefix before writing
		/// it to the stream, so nothing reaches the stream if Save throws. Read(Stream) is its
		/// counterpart.
		/// </summary>
		public void Write(Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			Save(settingsProvider, "");
			settingsProvider.Write(stream);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the flat key layout that Read(DictionaryReader) expects, for example
		/// PurposeSymbolSizeGeneral_V.10, and writes the mark ratio as a fraction under
		/// PurposeMarkMagnificationt.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteDouble(key + "DisplayBarbScale", DisplayBarbScale);
			writer.WriteDouble(key + "DeleteBarbScale", DeleteBarbScale);
			writer.WriteDouble(key + "MinValveScale", MinValveScale);
			writer.WriteBoolean(key + "ValveMarkScaleFlag", ValveMarkScaleFlag);
			writer.WriteBoolean(key + "JointMarkScaleFlag", JointMarkScaleFlag);
			writer.WriteBoolean(key + "UseValveWidth", UseValveWidth);
			writer.WriteString(key + "PurposeMarkFont", PurposeMarkFont);
			// The default 80 is stored as 0.8, the form Read multiplies back by 100.
			writer.WriteDouble(key + "PurposeMarkMagnificationt", PurposeMarkRatio / 100.0);
			writer.WriteDouble(key + "PurposeMarkDistance", PurposeMarkDistance);
			writer.WriteDouble(key + "PurposeMarkMinDistance", PurposeMarkMinDistance);
			writer.WriteInt32(key + "ReducerSingleType", ReducerSingleType);
			writer.WriteInt32(key + "DuctReducerSingleType", DuctReducerSingleType);
			writer.WriteBoolean(key + "UseSolidLineJointBarb", UseSolidLineJointBarb);
			writer.WriteBoolean(key + "UseSolidLineValve", UseSolidLineValve);
			writer.WriteEnum<HideMarkType>(key + "PipeHideMark", PipeHideMark);
			writer.WriteEnum<HideMarkType>(key + "DuctHideMark", DuctHideMark);
			// Two identical suffix lists follow: array keys the symbol sizes, and scaleSuffixes
			// keys the mark sizes and pen widths.
			string[] array = new string[12]
			{
				".10",
				".20",
				".30",
				".50",
				".60",
				".100",
				".200",
				".300",
				".400",
				".500",
				".600",
				".other"
			};
			string[] scaleSuffixes = new string[12]
			{
				".10",
				".20",
				".30",
				".50",
				".60",
				".100",
				".200",
				".300",
				".400",
				".500",
				".600",
				".other"
			};
			checked
			{
				for (int i = 0; i < scaleSuffixes.Length; i++)
				{
					// Pairs index i with suffix i, so PurposeMarkSize's integer indexer has to use
					// the same slot order as this list.
					writer.WriteDouble(key + "PurposeMarkSize" + scaleSuffixes[i], PurposeMarkSize[i]);
				}
				// The short names form the writer-side keys. Entry i is paired by position with
				// entry i of GetSymbolSubSetNames, which supplies the indexer name the value comes
				// from, so both lists must be in the same order, and GetSymbolSubSetNames must
				// return at least 29 entries or the lookup throws IndexOutOfRangeException.
				string[] shortNames = new string[29]
				{
					"General",
					"Drain",
					"Drain2",
					"Drain3",
					"Sewage",
					"Refrigerative",
					"Spiral3",
					"Spiral1",
					"Spiral2",
					"Spiral",
					"Valves",
					"Dampers",
					"VAVCAV",
					"Canvas",
					"DuctEdgeFlangeDistance",
					"DuctEdgeFlangeSize",
					"SilentElbow",
					"General_V",
					"Drain_V",
					"Drain2_V",
					"Drain3_V",
					"Sewage_V",
					"Refrigerative_V",
					"Spiral3_V",
					"Spiral1_V",
					"Spiral2_V",
					"Spiral_V",
					"DuctW_V",
					"DuctH_V"
				};
				string[] symbolSubSetNames = PurposeList.GetSymbolSubSetNames();
				for (int i = 0; i < shortNames.Length; i++)
				{
					string key2 = symbolSubSetNames[i];
					int suffixCount = array.Length;
					for (int j = 0; j < suffixCount; j++)
					{
						string k = array[j];
						string str = shortNames[i];
						string str2 = "PurposeSymbolSize";
						// Example: i = 0 and j = 0 write key + "PurposeSymbolSizeGeneral.10" from
						// slot 0 of the object that the first subset name maps to.
						writer.WriteDouble(key + str2 + str + k, this[key2][j]);
					}
				}
				// All three pen sets are written for each slot with the same suffix, producing the
				// General, GeneralR and GeneralV keys that Read looks up.
				for (int l = 0; l < scaleSuffixes.Length; l++)
				{
					writer.WriteInt16(key + "PurposeSymbolPenWidthGeneral" + scaleSuffixes[l], PurposeSymbolPenWidthGeneral[l]);
					writer.WriteInt16(key + "PurposeSymbolPenWidthGeneralR" + scaleSuffixes[l], PurposeSymbolPenWidthGeneralR[l]);
					writer.WriteInt16(key + "PurposeSymbolPenWidthGeneralV" + scaleSuffixes[l], PurposeSymbolPenWidthGeneralV[l]);
				}
				bool socketDisplay = SocketDisplay;
				writer.WriteBoolean(key + "SocketDisplay", socketDisplay);
				bool flangeDisplay = FlangeDisplay;
				writer.WriteBoolean(key + "FlangeDisplay", flangeDisplay);
				bool canvasDisplay = CanvasDisplay;
				writer.WriteBoolean(key + "CanvasDisplay", canvasDisplay);
				bool vAVCAVPaperDisplay = VAVCAVPaperDisplay;
				writer.WriteBoolean(key + "VAVCAVPaperDisplay", vAVCAVPaperDisplay);
				bool flexUpDnMarkDisplay = FlexUpDnMarkDisplay;
				writer.WriteBoolean(key + "FlexUpDnMarkDisplay", flexUpDnMarkDisplay);
				bool vertialDuctPaperSize = VertialDuctPaperSize;
				writer.WriteBoolean(key + "VertialDuctPaperSize", vertialDuctPaperSize);
				bool hatchingForT16DuctSingleLine = HatchingForT16DuctSingleLine;
				writer.WriteBoolean(key + "HatchingForT16DuctSingleLine", hatchingForT16DuctSingleLine);
				double hatchingWidth = HatchingWidth;
				writer.WriteDouble(key + "HatchingWidth", hatchingWidth);
				bool silentElbowPaperDisplay = SilentElbowPaperDisplay;
				writer.WriteBoolean(key + "SilentElbowPaperDisplay", silentElbowPaperDisplay);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Opens the file read-only and applies it through Read(Stream). Any exception, whether
		/// from opening, parsing or applying, is reported only as false. Values applied before a
		/// failure stay in place, because Load(SettingsProvider) assigns fields one by one.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string filename)
		{
			try
			{
				FileStream fileStream = File.Open(filename, FileMode.Open, FileAccess.Read);
				Read(fileStream);
				fileStream.Close();
			}
			catch (Exception)
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Applies every setting from a SettingsProvider, with keys prefixed by key and symbol
		/// sizes keyed as PurposeSymbolSize.&lt;name&gt;.&lt;suffix&gt;. Most GetValue calls are
		/// seeded with the constructor's value, but PurposeMarkRatio is seeded with 1.6 (160 after
		/// scaling) and the two solid-line flags with false. Vertical and VAV/CAV sizes that the
		/// data lacks are derived at the end.
		/// </summary>
		public void Load(SettingsProvider settings, string key)
		{
			bool migrateBarbScale = false;
			// Old data is recognised by a general-name pen-width entry with no DisplayBarbScale
			// entry; only then does the pen-width loop further down set the threshold from
			// negative widths.
			if (!settings.ContainsKey(key + "DisplayBarbScale") && settings.ContainsKey(key + "PurposeSymbolPenWidth.一般.10"))
			{
				migrateBarbScale = true;
			}
			string value = "ＭＳ ゴシック";
			string key2 = key + "PurposeMarkFont";
			settings.GetValue(key2, ref value);
			PurposeMarkFont = value;
			double value2 = 1.6;
			string key3 = key + "PurposeMarkMagnificationt";
			settings.GetValue(key3, ref value2);
			// A stored 0.8 becomes 80; if the key is missing, the seed gives 1.6 × 100 = 160
			// rather than the constructor's 80.
			PurposeMarkRatio = value2 * 100.0;
			double value3 = 80.0;
			string key4 = key + "PurposeMarkDistance";
			settings.GetValue(key4, ref value3);
			PurposeMarkDistance = value3;
			// A stored distance below 0.001, zero or negative, falls back to 80 rather than being
			// kept.
			if (value3 < 0.001)
			{
				PurposeMarkDistance = 80.0;
			}
			double value4 = 25.0;
			string key5 = key + "PurposeMarkMinDistance";
			settings.GetValue(key5, ref value4);
			PurposeMarkMinDistance = value4;
			if (value4 < 0.001)
			{
				PurposeMarkMinDistance = 25.0;
			}
			int value5 = 1;
			string key6 = key + "ReducerSingleType";
			settings.GetValue(key6, ref value5);
			ReducerSingleType = value5;
			int value6 = 1;
			key6 = key + "DuctReducerSingleType";
			settings.GetValue(key6, ref value6);
			DuctReducerSingleType = value6;
			// Both solid-line flags are seeded with false here, while the constructor sets them to
			// true.
			bool value7 = false;
			key6 = key + "UseSolidLineJointBarb";
			settings.GetValue(key6, ref value7);
			UseSolidLineJointBarb = value7;
			bool value8 = false;
			key6 = key + "UseSolidLineValve";
			settings.GetValue(key6, ref value8);
			UseSolidLineValve = value8;
			PipeHideMark = settings.GetEnum("PipeHideMark", HideMarkType.Wave);
			DuctHideMark = settings.GetEnum("DuctHideMark", HideMarkType.Wave);
			// A value of -1 makes IsDisplayBarb answer true at every scale, unless the pen-width
			// loop later finds a negative width and replaces it with a scale.
			if (migrateBarbScale)
			{
				DisplayBarbScale = -1.0;
			}
			else
			{
				double value9 = 100.0;
				key6 = key + "DisplayBarbScale";
				settings.GetValue(key6, ref value9);
				DisplayBarbScale = value9;
			}
			double value10 = 70.0;
			key6 = key + "DeleteBarbScale";
			settings.GetValue(key6, ref value10);
			DeleteBarbScale = value10;
			double value11 = 70.0;
			key6 = key + "MinValveScale";
			settings.GetValue(key6, ref value11);
			MinValveScale = value11;
			bool value12 = true;
			key6 = key + "ValveMarkScaleFlag";
			settings.GetValue(key6, ref value12);
			ValveMarkScaleFlag = value12;
			bool value13 = true;
			key6 = key + "JointMarkScaleFlag";
			settings.GetValue(key6, ref value13);
			JointMarkScaleFlag = value13;
			bool value14 = false;
			key6 = key + "UseValveWidth";
			settings.GetValue(key6, ref value14);
			UseValveWidth = value14;
			string[] array = new string[12]
			{
				".10",
				".20",
				".30",
				".50",
				".60",
				".100",
				".200",
				".300",
				".400",
				".500",
				".600",
				".other"
			};
			double[] markSizeDefaults = new double[12]
			{
				3.0,
				3.0,
				2.5,
				2.5,
				2.0,
				2.0,
				1.6,
				1.6,
				1.6,
				1.6,
				1.6,
				1.6
			};
			// The other slot is read first and stored as the last default entry, so slots that
			// later fall back to other, and slot 11 itself, use the stored value when there is
			// one.
			double value15 = 1.6;
			string key7 = key + "PurposeMarkSize.other";
			settings.GetValue(key7, ref value15);
			markSizeDefaults[checked(markSizeDefaults.Length - 1)] = value15;
			int lastMarkSlot = checked(array.Length - 1);
			// For each slot, the value is read with its default as the seed. If the slot key is
			// missing, a missing 60 takes the 100 key, seeded with 2.0, and any other missing slot
			// takes the other key. Example, with GetValue keeping the seed for an absent key: data
			// holding only PurposeMarkSize.other = 1.8 gives 1.8 for every slot except 60, which
			// gets 2.0.
			for (int i = 0; i <= lastMarkSlot; i++)
			{
				double value16 = markSizeDefaults[i];
				string key8 = array[i];
				key8 = key + "PurposeMarkSize" + key8;
				settings.GetValue(key8, ref value16);
				double markSize = value16;
				string key9 = array[i];
				if (!settings.ContainsKey(key + "PurposeMarkSize" + key9))
				{
					if (array[i] == ".60")
					{
						double value17 = markSizeDefaults[checked(i + 1)];
						key9 = array[checked(i + 1)];
						key9 = key + "PurposeMarkSize" + key9;
						settings.GetValue(key9, ref value17);
						markSize = value17;
					}
					else
					{
						double value18 = markSizeDefaults[checked(markSizeDefaults.Length - 1)];
						key9 = key + "PurposeMarkSize.other";
						settings.GetValue(key9, ref value18);
						markSize = value18;
					}
				}
				// A result below 0.001 reverts to the default entry for that slot; for the other
				// slot, that entry is itself the stored other value.
				if (markSize < 0.001)
				{
					markSize = markSizeDefaults[i];
				}
				PurposeMarkSize[i] = markSize;
			}
			string[] slotSuffixes = new string[12]
			{
				".10",
				".20",
				".30",
				".50",
				".60",
				".100",
				".200",
				".300",
				".400",
				".500",
				".600",
				".other"
			};
			// Shifted one position against the suffixes: slot n carries the scale of slot n-1,
			// with 0 for the first slot. That scale becomes DisplayBarbScale when slot n holds the
			// first negative pen width, for example 30 when .50 is the first negative slot.
			int[] slotScales = new int[12]
			{
				0,
				10,
				20,
				30,
				50,
				60,
				100,
				200,
				300,
				400,
				500,
				600
			};
			// One pass per purpose name. The name both forms the key and picks the target object
			// through the indexer, so a name the indexer does not know loads into an object that
			// is immediately discarded.
			string[] symbolSubSetNames = PurposeList.GetSymbolSubSetNames();
			int lastNameIndex = symbolSubSetNames.Length - 1;
			for (int j = 0; j <= lastNameIndex; j = checked(j + 1))
			{
				string text = symbolSubSetNames[j];
				// A fresh default row for each name, used as the seed for each slot and as the
				// replacement for sizes below 0.001.
				double[] symbolSizeDefault = GetSymbolSizeDefault(text);
				double value19 = symbolSizeDefault[checked(slotSuffixes.Length - 1)];
				string key10 = ".other";
				key10 = key + "PurposeSymbolSize." + text + key10;
				settings.GetValue(key10, ref value19);
				int sizeFillEnd = checked(symbolSizeDefault.Length - 2);
				for (int k = 12; k <= sizeFillEnd; k++)
				{
					symbolSizeDefault[k] = value19;
				}
				int lastSizeSlot = checked(slotSuffixes.Length - 1);
				// Slots are loaded in suffix order, so the 100 key is read directly whenever the
				// 60 slot needs its fallback.
				for (int l = 0; l <= lastSizeSlot; l++)
				{
					double value20 = symbolSizeDefault[l];
					string key11 = slotSuffixes[l];
					key11 = key + "PurposeSymbolSize." + text + key11;
					settings.GetValue(key11, ref value20);
					double symbolSize = value20;
					// Only the 60 slot has a fallback: when its own key is missing it takes the
					// 100 key, seeded with the 100 default. Every other slot is seeded with its
					// per-name default.
					if (slotSuffixes[l] == ".60")
					{
						string sizeKey = slotSuffixes[l];
						if (!settings.ContainsKey(key + "PurposeSymbolSize." + text + sizeKey))
						{
							double value21 = symbolSizeDefault[checked(l + 1)];
							sizeKey = slotSuffixes[checked(l + 1)];
							sizeKey = key + "PurposeSymbolSize." + text + sizeKey;
							settings.GetValue(sizeKey, ref value21);
							symbolSize = value21;
						}
					}
					if (symbolSize < 0.001)
					{
						symbolSize = symbolSizeDefault[l];
					}
					// Writes into the object the indexer returns; for a name the indexer maps,
					// that is the field itself, so the loaded value is kept.
					this[text][l] = symbolSize;
				}
				// Pen widths exist only under the general name, so all three pen sets are loaded
				// inside this branch and stay unchanged if GetSymbolSubSetNames lacks that name.
				if (text == "一般")
				{
					short[] penDefaults = new short[12]
					{
						0,
						0,
						11,
						11,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1
					};
					short value22 = 1;
					string key12 = ".other";
					key12 = key + "PurposeSymbolPenWidth." + text + key12;
					settings.GetValue(key12, ref value22);
					int penFillEnd = checked(penDefaults.Length - 2);
					for (int m = 12; m <= penFillEnd; m++)
					{
						penDefaults[m] = value22;
					}
					int lastPenSlot = checked(slotSuffixes.Length - 1);
					// For each slot: seed from penDefaults, let a missing 60 take the 100 key,
					// check the sign for migration, then replace any negative value with the slot
					// default.
					for (int n = 0; n <= lastPenSlot; n++)
					{
						short value23 = penDefaults[n];
						string key13 = slotSuffixes[n];
						key13 = key + "PurposeSymbolPenWidth." + text + key13;
						settings.GetValue(key13, ref value23);
						short penWidth = value23;
						if (slotSuffixes[n] == ".60")
						{
							string penKey = slotSuffixes[n];
							if (!settings.ContainsKey(key + "PurposeSymbolPenWidth." + text + penKey))
							{
								short value24 = penDefaults[checked(n + 1)];
								penKey = slotSuffixes[checked(n + 1)];
								penKey = key + "PurposeSymbolPenWidth." + text + penKey;
								settings.GetValue(penKey, ref value24);
								penWidth = value24;
							}
						}
						// Only the first negative pen width sets the threshold, because migrateBarbScale is
						// then cleared.
						if (migrateBarbScale)
						{
							if (penWidth < 0)
							{
								DisplayBarbScale = (double)slotScales[n];
								migrateBarbScale = false;
							}
						}
						// After the migration check, any negative width, not only -1, is replaced
						// with the slot default: -1 at .50 becomes 11.
						if (penWidth < 0)
						{
							penWidth = penDefaults[n];
						}
						PurposeSymbolPenWidthGeneral[n] = penWidth;
					}
					// The R widths use the same defaults as the general widths, but they get
					// neither a migration check nor any replacement of negative values.
					short[] penRDefaults = new short[12]
					{
						0,
						0,
						11,
						11,
						1,
						1,
						1,
						1,
						1,
						1,
						1,
						1
					};
					short value25 = 1;
					key12 = ".other";
					key12 = key + "PurposeSymbolPenWidthR." + text + key12;
					settings.GetValue(key12, ref value25);
					int penRFillEnd = checked(penRDefaults.Length - 2);
					for (int penRFillSlot = 12; penRFillSlot <= penRFillEnd; penRFillSlot++)
					{
						penRDefaults[penRFillSlot] = value25;
					}
					int lastPenRSlot = checked(slotSuffixes.Length - 1);
					for (int penRSlot = 0; penRSlot <= lastPenRSlot; penRSlot++)
					{
						short value26 = penRDefaults[penRSlot];
						string key14 = slotSuffixes[penRSlot];
						key14 = key + "PurposeSymbolPenWidthR." + text + key14;
						settings.GetValue(key14, ref value26);
						short penWidthR = value26;
						if (slotSuffixes[penRSlot] == ".60")
						{
							string penRKey = slotSuffixes[penRSlot];
							if (!settings.ContainsKey(key + "PurposeSymbolPenWidthR." + text + penRKey))
							{
								short value27 = penDefaults[checked(penRSlot + 1)];
								penRKey = slotSuffixes[checked(penRSlot + 1)];
								penRKey = key + "PurposeSymbolPenWidthR." + text + penRKey;
								settings.GetValue(penRKey, ref value27);
								penWidthR = value27;
							}
						}
						PurposeSymbolPenWidthGeneralR[penRSlot] = penWidthR;
					}
					// The V widths have their own defaults (15, then 13, then 0 by slot group) and
					// are stored exactly as read, with no replacement of negative values.
					short[] penVDefaults = new short[12]
					{
						15,
						15,
						15,
						15,
						13,
						13,
						13,
						13,
						13,
						0,
						0,
						0
					};
					int lastPenVSlot = checked(slotSuffixes.Length - 1);
					for (int penVSlot = 0; penVSlot <= lastPenVSlot; penVSlot++)
					{
						short value28 = penVDefaults[penVSlot];
						string key15 = slotSuffixes[penVSlot];
						key15 = key + "PurposeSymbolPenWidthV." + text + key15;
						settings.GetValue(key15, ref value28);
						short penWidthV = value28;
						if (slotSuffixes[penVSlot] == ".60")
						{
							string penVKey = slotSuffixes[penVSlot];
							if (!settings.ContainsKey(key + "PurposeSymbolPenWidthV." + text + penVKey))
							{
								short value29 = penDefaults[checked(penVSlot + 1)];
								penVKey = slotSuffixes[checked(penVSlot + 1)];
								penVKey = key + "PurposeSymbolPenWidthV." + text + penVKey;
								settings.GetValue(penVKey, ref value29);
								penWidthV = value29;
							}
						}
						PurposeSymbolPenWidthGeneralV[penVSlot] = penWidthV;
					}
				}
			}
			// This check uses the key argument as a prefix. The derived
			// vertical and VAV/CAV sizes follow the same ratios as in Read.
			if (!settings.ContainsKey(key + "PurposeSymbolSize.一般(竪).10"))
			{
				// Each vertical set is copied from the horizontal set just loaded before it is
				// scaled; scaling first would act on the stale vertical values and then be
				// overwritten by the copy.
				PurposeSymbolSizeVertialGeneral.Copy(PurposeSymbolSizeGeneral);
				PurposeSymbolSizeVertialDrain.Copy(PurposeSymbolSizeDrain);
				PurposeSymbolSizeVertialDrain2.Copy(PurposeSymbolSizeDrain2);
				PurposeSymbolSizeVertialDrain3.Copy(PurposeSymbolSizeDrain3);
				PurposeSymbolSizeVertialSewage.Copy(PurposeSymbolSizeSewage);
				PurposeSymbolSizeVertialRefrigerative.Copy(PurposeSymbolSizeRefrigerative);
				PurposeSymbolSizeVertialSpiral.Copy(PurposeSymbolSizeSpiral);
				PurposeSymbolSizeVertialSpiral1.Copy(PurposeSymbolSizeSpiral1);
				PurposeSymbolSizeVertialSpiral2.Copy(PurposeSymbolSizeSpiral2);
				PurposeSymbolSizeVertialSpiral3.Copy(PurposeSymbolSizeSpiral3);
				PurposeSymbolSizeVertialGeneral.Scale(1.142857142857143);
				PurposeSymbolSizeVertialDrain.Scale(1.142857142857143);
				PurposeSymbolSizeVertialDrain2.Scale(1.142857142857143);
				PurposeSymbolSizeVertialDrain3.Scale(1.142857142857143);
				PurposeSymbolSizeVertialSewage.Scale(0.64);
				PurposeSymbolSizeVertialRefrigerative.Scale(0.8);
				PurposeSymbolSizeVertialSpiral.Scale(0.8);
				PurposeSymbolSizeVertialSpiral1.Scale(0.8);
				PurposeSymbolSizeVertialSpiral2.Scale(0.8);
				PurposeSymbolSizeVertialSpiral3.Scale(0.8);
			}
			// VAV/CAV sizes are rebuilt from the dampers only when the VAV/CAV 10 key is absent,
			// overwriting whatever the loop above loaded for them.
			if (!settings.ContainsKey(key + "PurposeSymbolSize.VAV・CAV.10"))
			{
				PurposeSymbolSizeVAVCAV.Copy(PurposeSymbolSizeDampers);
				PurposeSymbolSizeVAVCAV.Scale(2.5);
			}
			// The display flags are seeded with false, except FlexUpDnMarkDisplay, which is seeded
			// with true as in the constructor.
			bool value30 = false;
			key6 = key + "SocketDisplay";
			settings.GetValue(key6, ref value30);
			SocketDisplay = value30;
			bool value31 = false;
			key6 = key + "FlangeDisplay";
			settings.GetValue(key6, ref value31);
			FlangeDisplay = value31;
			bool value32 = false;
			key6 = key + "CanvasDisplay";
			settings.GetValue(key6, ref value32);
			CanvasDisplay = value32;
			bool value33 = false;
			key6 = key + "VAVCAVPaperDisplay";
			settings.GetValue(key6, ref value33);
			VAVCAVPaperDisplay = value33;
			bool value34 = true;
			key6 = key + "FlexUpDnMarkDisplay";
			settings.GetValue(key6, ref value34);
			FlexUpDnMarkDisplay = value34;
			bool value35 = false;
			key6 = key + "VertialDuctPaperSize";
			settings.GetValue(key6, ref value35);
			VertialDuctPaperSize = value35;
			bool value36 = false;
			key6 = key + "HatchingForT16DuctSingleLine";
			settings.GetValue(key6, ref value36);
			HatchingForT16DuctSingleLine = value36;
			double value37 = 4.0;
			key6 = key + "HatchingWidth";
			settings.GetValue(key6, ref value37);
			HatchingWidth = value37;
			bool value38 = false;
			key6 = key + "SilentElbowPaperDisplay";
			settings.GetValue(key6, ref value38);
			SilentElbowPaperDisplay = value38;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// FileMode.Create truncates an existing file before Write runs, so an exception during
		/// writing can leave the file empty or partly written; any exception is reported as false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save(string filename)
		{
			try
			{
				FileStream fileStream = File.Open(filename, FileMode.Create, FileAccess.Write);
				Write(fileStream);
				fileStream.Close();
			}
			catch (Exception)
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Writes every setting in the SettingsProvider key layout that Load reads, storing the
		/// ratio as a fraction and replacing out-of-range sizes and widths before they are stored.
		/// </summary>
		public void Save(SettingsProvider settings, string key)
		{
			double value = DisplayBarbScale;
			string key2 = key + "DisplayBarbScale";
			settings.SetValue(key2, value);
			value = DeleteBarbScale;
			key2 = key + "DeleteBarbScale";
			settings.SetValue(key2, value);
			value = MinValveScale;
			key2 = key + "MinValveScale";
			settings.SetValue(key2, value);
			bool value2 = ValveMarkScaleFlag;
			key2 = key + "ValveMarkScaleFlag";
			settings.SetValue(key2, value2);
			bool value3 = JointMarkScaleFlag;
			key2 = key + "JointMarkScaleFlag";
			settings.SetValue(key2, value3);
			bool value4 = UseValveWidth;
			key2 = key + "UseValveWidth";
			settings.SetValue(key2, value4);
			string value5 = PurposeMarkFont;
			key2 = key + "PurposeMarkFont";
			settings.SetValue(key2, value5);
			value = PurposeMarkRatio / 100.0;
			key2 = key + "PurposeMarkMagnificationt";
			settings.SetValue(key2, value);
			value = PurposeMarkDistance;
			key2 = key + "PurposeMarkDistance";
			settings.SetValue(key2, value);
			value = PurposeMarkMinDistance;
			key2 = key + "PurposeMarkMinDistance";
			settings.SetValue(key2, value);
			int value6 = ReducerSingleType;
			key2 = key + "ReducerSingleType";
			settings.SetValue(key2, value6);
			value6 = DuctReducerSingleType;
			key2 = key + "DuctReducerSingleType";
			settings.SetValue(key2, value6);
			bool value7 = UseSolidLineJointBarb;
			key2 = key + "UseSolidLineJointBarb";
			settings.SetValue(key2, value7);
			bool value8 = UseSolidLineValve;
			key2 = key + "UseSolidLineValve";
			settings.SetValue(key2, value8);
			HideMarkType value9 = PipeHideMark;
			settings.SetValue("PipeHideMark", value9);
			value9 = DuctHideMark;
			settings.SetValue("DuctHideMark", value9);
			string[] array = new string[12]
			{
				".10",
				".20",
				".30",
				".50",
				".60",
				".100",
				".200",
				".300",
				".400",
				".500",
				".600",
				".other"
			};
			double[] markSizeDefaults = new double[12]
			{
				3.0,
				3.0,
				2.5,
				2.5,
				2.0,
				2.0,
				1.6,
				1.6,
				1.6,
				1.6,
				1.6,
				1.6
			};
			checked
			{
				int lastMarkSlot = array.Length - 1;
				// Mark sizes below 0.001 are written as the slot default, which is at least 1.6,
				// so this path never stores a mark size below 0.001.
				for (int i = 0; i <= lastMarkSlot; i++)
				{
					double value10 = PurposeMarkSize[i];
					if (value10 < 0.001)
					{
						value10 = markSizeDefaults[i];
					}
					key2 = key + "PurposeMarkSize" + array[i];
					settings.SetValue(key2, value10);
				}
				string[] slotSuffixes = new string[12]
				{
					".10",
					".20",
					".30",
					".50",
					".60",
					".100",
					".200",
					".300",
					".400",
					".500",
					".600",
					".other"
				};
				string[] symbolSubSetNames = PurposeList.GetSymbolSubSetNames();
				int lastNameIndex = symbolSubSetNames.Length - 1;
				// Symbol sizes use the same per-name defaults as Load. An unknown name writes the
				// general values, because the indexer hands back a fresh default object for it.
				for (int j = 0; j <= lastNameIndex; j++)
				{
					string text = symbolSubSetNames[j];
					double[] symbolSizeDefault = GetSymbolSizeDefault(text);
					int lastSizeSlot = checked(slotSuffixes.Length - 1);
					for (int k = 0; k <= lastSizeSlot; k++)
					{
						// this[text] is evaluated once per slot; for a known name it returns the
						// same field every time.
						double value11 = this[text][k];
						if (value11 < 0.001)
						{
							value11 = symbolSizeDefault[k];
						}
						key2 = slotSuffixes[k];
						key2 = key + "PurposeSymbolSize." + text + key2;
						settings.SetValue(key2, value11);
					}
					if (text == "一般")
					{
						int lastPenSlot = slotSuffixes.Length - 1;
						checked
						{
							for (int l = 0; l <= lastPenSlot; l++)
							{
								short value12 = PurposeSymbolPenWidthGeneral[l];
								// Widths below -1 are written as 0, while -1 itself is written
								// unchanged; since DisplayBarbScale is saved as well, Load later
								// skips migration and simply turns that -1 into the slot default.
								if (value12 < -1)
								{
									value12 = 0;
								}
								key2 = slotSuffixes[l];
								key2 = key + "PurposeSymbolPenWidth." + text + key2;
								settings.SetValue(key2, value12);
								short value13 = PurposeSymbolPenWidthGeneralR[l];
								if (value13 < -1)
								{
									value13 = 0;
								}
								key2 = slotSuffixes[l];
								key2 = key + "PurposeSymbolPenWidthR." + text + key2;
								settings.SetValue(key2, value13);
								short value14 = PurposeSymbolPenWidthGeneralV[l];
								if (value14 < -1)
								{
									value14 = 0;
								}
								key2 = slotSuffixes[l];
								key2 = key + "PurposeSymbolPenWidthV." + text + key2;
								settings.SetValue(key2, value14);
							}
						}
					}
				}
				bool value15 = SocketDisplay;
				key2 = key + "SocketDisplay";
				settings.SetValue(key2, value15);
				value15 = FlangeDisplay;
				key2 = key + "FlangeDisplay";
				settings.SetValue(key2, value15);
				value15 = CanvasDisplay;
				key2 = key + "CanvasDisplay";
				settings.SetValue(key2, value15);
				value15 = VAVCAVPaperDisplay;
				key2 = key + "VAVCAVPaperDisplay";
				settings.SetValue(key2, value15);
				value15 = FlexUpDnMarkDisplay;
				key2 = key + "FlexUpDnMarkDisplay";
				settings.SetValue(key2, value15);
				value15 = VertialDuctPaperSize;
				key2 = key + "VertialDuctPaperSize";
				settings.SetValue(key2, value15);
				value15 = HatchingForT16DuctSingleLine;
				key2 = key + "HatchingForT16DuctSingleLine";
				settings.SetValue(key2, value15);
				double value16 = HatchingWidth;
				key2 = key + "HatchingWidth";
				settings.SetValue(key2, value16);
				value15 = SilentElbowPaperDisplay;
				key2 = key + "SilentElbowPaperDisplay";
				settings.SetValue(key2, value15);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same as Load with the fixed prefix StaticSettings.Facility., the prefix Save_Old writes
		/// under.
		/// </summary>
		public void Load_Old(SettingsProvider settings)
		{
			Load(settings, "StaticSettings.Facility.");
		}

		/// <summary>
		/// Writes with the same fixed prefix that Load_Old reads.
		/// </summary>
		public void Save_Old(SettingsProvider settings)
		{
			Save(settings, "StaticSettings.Facility.");
		}

		/// <summary>
		/// True when DisplayBarbScale is negative; otherwise true when scale is at or below it.
		/// With 100, scale 100 gives true and 200 gives false. A NaN scale compares false, so it
		/// gives false unless the threshold is negative.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDisplayBarb(double scale)
		{
			double displayBarbScale = DisplayBarbScale;
			bool result;
			if (displayBarbScale < 0.0)
			{
				result = true;
			}
			else
			{
				int withinScale;
				if (scale <= displayBarbScale)
				{
					withinScale = 1;
				}
				else
				{
					withinScale = 0;
				}
				result = ((byte)withinScale != 0);
			}
			return result;
		}

		/// <summary>
		/// Same rule applied to DeleteBarbScale: with the default 70, scale 50 gives true and 100
		/// gives false, and any negative threshold gives true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDeleteBarb(double scale)
		{
			double deleteBarbScale = DeleteBarbScale;
			bool result;
			if (deleteBarbScale < 0.0)
			{
				result = true;
			}
			else
			{
				int withinScale;
				if (scale <= deleteBarbScale)
				{
					withinScale = 1;
				}
				else
				{
					withinScale = 0;
				}
				result = ((byte)withinScale != 0);
			}
			return result;
		}

		/// <summary>
		/// The five valve-like purpose names return ValveMarkScaleFlag; the equipment name, an
		/// empty string and null return true; every other name returns JointMarkScaleFlag.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CanReduction(string key)
		{
			bool isValveLike = key == "弁類" || key == "ダンパー類" || key == "キャンバス" || key == "VAV・CAV" || key == "消音エルボ";
			bool result;
			if (!isValveLike)
			{
				// string.IsNullOrEmpty sends null here; the earlier equality tests are simply
				// false for null and do not throw.
				bool isEquipmentOrEmpty = key == "機器" || string.IsNullOrEmpty(key);
				if (!isEquipmentOrEmpty)
				{
					GC.KeepAlive(this);
					result = JointMarkScaleFlag;
					return result;
				}
				result = true;
				return result;
			}
			GC.KeepAlive(this);
			result = ValveMarkScaleFlag;
			return result;
		}

		/// <summary>
		/// Valve-like names with ValveMarkScaleFlag set get MinValveScale / 100, so 70 gives 0.7.
		/// Other names with JointMarkScaleFlag set get 0.0. The equipment name, empty or null keys,
		/// and names whose flag is off get 1.0.
		/// </summary>
		public double GetMinRate(string key)
		{
			bool isValveLike = key == "弁類" || key == "ダンパー類" || key == "キャンバス" || key == "VAV・CAV" || key == "消音エルボ";
			double result;
			checked
			{
				if (!isValveLike)
				{
					bool isEquipmentOrEmpty = key == "機器" || string.IsNullOrEmpty(key);
					if (isEquipmentOrEmpty)
					{
						result = 1.0;
					}
					else if (!JointMarkScaleFlag)
					{
						result = 1.0;
					}
					else
					{
						result = 0.0;
					}
				}
				else if (ValveMarkScaleFlag)
				{
					// The value is not clamped: a MinValveScale of 150 gives 1.5, and a negative
					// one gives a negative rate.
					result = MinValveScale / 100.0;
				}
				else
				{
					result = 1.0;
				}
			}
			return result;
		}
	}
}
