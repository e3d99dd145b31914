/*
 * Holds design symbol items grouped into folders keyed by folder full ID. It loads them from a
 * file or stream, saves and restores them through dictionary readers and writers, and converts
 * stored user and system design symbols into parts sheets and SpotPartsTree nodes. Two static
 * tables map system folder full IDs to three-level tree paths in Japanese, Chinese and English,
 * and map those tree paths to command keys whose images become node icons. Each conversion loads a
 * symbol table file into a fresh instance and turns every qualifying item into a saved PartsItem
 * with a user tree item. It records old-to-new full IDs in the caller's dictionary and carries
 * each symbol's saved subscript values over to the new full ID in the caller's SettingsProvider.
 * The private merge helpers copy references, images or whole items from a second table into this
 * one, matching items by ItemID within one folder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Parts
{

	public partial class DesignSymbolTableForConvert : IEnumerable, IDisposable
	{
		/// <summary>
		/// Maps folder full ID to folder. Add, Read and the merge helpers key each folder by its
		/// own FolderFullID, but the indexer setter stores any value under the key it is given
		/// without checking that the two match. The default string comparer is used, so IDs that
		/// differ only in case are separate folders.
		/// </summary>
		private Dictionary<string, DesignSymbolFolderForConvert> folders;

		/// <summary>
		/// Builds the lookup from system folder full IDs, written as GUID\\&lt;code&gt;\\100, to
		/// three-segment tree paths. There are three parallel sets: plain codes with Japanese
		/// paths, the same codes prefixed CN- with Chinese lower segments, and the same codes
		/// prefixed EN- with English lower segments. In every set the root segment stays 単線記号[部材]
		/// or 電気単線記号[部材], so all languages land under one of those two roots. A '/' inside a middle
		/// segment is part of the name, since only backslash splits these paths.
		/// </summary>
		public static Dictionary<string,string> CreateSystemDesignSymbolTreePathOfFolderFullIDs()
		{
			// A fresh dictionary is built on each call, so a caller may add or remove entries
			// without affecting later calls.
			Dictionary<string,string> r_dictionary = new Dictionary<string, string>();
			r_dictionary["GUID\\2-07-02-04-001\\100"] = "単線記号[部材]\\機器器具\\搬送機器";
			r_dictionary["GUID\\2-07-02-04-003\\100"] = "単線記号[部材]\\機器器具\\空調機器(PAC)";
			r_dictionary["GUID\\2-07-02-04-004\\100"] = "単線記号[部材]\\機器器具\\空調機器(AHU・FCU)";
			r_dictionary["GUID\\2-07-02-04-005\\100"] = "単線記号[部材]\\機器器具\\空調機器(熱源・その他)";
			r_dictionary["GUID\\2-07-02-04-002\\100"] = "単線記号[部材]\\機器器具\\衛生器具・機器";
			r_dictionary["GUID\\2-07-02-02-004\\100"] = "単線記号[部材]\\機器器具\\消火器具";
			r_dictionary["GUID\\2-07-02-02-005\\100"] = "単線記号[部材]\\機器器具\\ガス器具";
			r_dictionary["GUID\\2-07-02-01-001\\100"] = "単線記号[部材]\\配管付属品\\弁類";
			r_dictionary["GUID\\2-07-02-01-002\\100"] = "単線記号[部材]\\配管付属品\\計器類";
			r_dictionary["GUID\\2-07-02-02-001\\100"] = "単線記号[部材]\\配管付属品\\水栓類";
			r_dictionary["GUID\\2-07-02-02-002\\100"] = "単線記号[部材]\\配管付属品\\排水金具";
			r_dictionary["GUID\\2-07-02-02-003\\100"] = "単線記号[部材]\\配管付属品\\排水桝類";
			r_dictionary["GUID\\2-07-02-01-005\\100"] = "単線記号[部材]\\配管付属品\\関連記号";
			r_dictionary["GUID\\2-07-02-03-001\\100"] = "単線記号[部材]\\ダクト付属品\\ダンパー";
			r_dictionary["GUID\\2-07-02-03-002\\100"] = "単線記号[部材]\\ダクト付属品\\制気口";
			r_dictionary["GUID\\2-07-02-03-003\\100"] = "単線記号[部材]\\ダクト付属品\\ダクト器具";
			r_dictionary["GUID\\2-07-02-03-004\\100"] = "単線記号[部材]\\ダクト付属品\\関連記号";
			r_dictionary["GUID\\2-07-04-01-001\\100"] = "電気単線記号[部材]\\一般配線・機器・記号\\配線";
			r_dictionary["GUID\\2-07-04-01-508\\100"] = "電気単線記号[部材]\\一般配線・機器・記号\\配線(実寸)";
			r_dictionary["GUID\\2-07-04-01-034\\100"] = "電気単線記号[部材]\\一般配線・機器・記号\\機器";
			r_dictionary["GUID\\2-07-04-01-035\\100"] = "電気単線記号[部材]\\一般配線・機器・記号\\一般記号";
			r_dictionary["GUID\\2-07-04-01-028\\100"] = "電気単線記号[部材]\\照明器具\\LED照明器具";
			r_dictionary["GUID\\2-07-04-01-528\\100"] = "電気単線記号[部材]\\照明器具\\LED照明器具(実寸)";
			r_dictionary["GUID\\2-07-04-01-002\\100"] = "電気単線記号[部材]\\照明器具\\照明器具";
			r_dictionary["GUID\\2-07-04-01-502\\100"] = "電気単線記号[部材]\\照明器具\\照明器具(実寸)";
			r_dictionary["GUID\\2-07-04-01-003\\100"] = "電気単線記号[部材]\\照明器具\\非常用照明";
			r_dictionary["GUID\\2-07-04-01-503\\100"] = "電気単線記号[部材]\\照明器具\\非常用照明(実寸)";
			r_dictionary["GUID\\2-07-04-01-004\\100"] = "電気単線記号[部材]\\コンセント・スイッチ\\コンセント";
			r_dictionary["GUID\\2-07-04-01-005\\100"] = "電気単線記号[部材]\\コンセント・スイッチ\\点滅器";
			r_dictionary["GUID\\2-07-04-01-006\\100"] = "電気単線記号[部材]\\コンセント・スイッチ\\開閉器・計器";
			r_dictionary["GUID\\2-07-04-01-029\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\配電盤";
			r_dictionary["GUID\\2-07-04-01-529\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\配電盤(実寸)";
			r_dictionary["GUID\\2-07-04-01-030\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\分電盤";
			r_dictionary["GUID\\2-07-04-01-530\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\分電盤(実寸)";
			r_dictionary["GUID\\2-07-04-01-031\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\制御盤";
			r_dictionary["GUID\\2-07-04-01-531\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\制御盤(実寸)";
			r_dictionary["GUID\\2-07-04-01-032\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\電灯動力盤";
			r_dictionary["GUID\\2-07-04-01-532\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\電灯動力盤(実寸)";
			r_dictionary["GUID\\2-07-04-01-033\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\その他盤類";
			r_dictionary["GUID\\2-07-04-01-533\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\その他盤類(実寸)";
			r_dictionary["GUID\\2-07-04-01-007\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\配電盤・分電盤";
			r_dictionary["GUID\\2-07-04-01-507\\100"] = "電気単線記号[部材]\\配電盤・分電盤\\配電盤・分電盤(実寸)";
			r_dictionary["GUID\\2-07-04-01-008\\100"] = "電気単線記号[部材]\\通信・情報\\電話・情報設備1";
			r_dictionary["GUID\\2-07-04-01-009\\100"] = "電気単線記号[部材]\\通信・情報\\電話・情報設備2";
			r_dictionary["GUID\\2-07-04-01-010\\100"] = "電気単線記号[部材]\\通信・情報\\警報・呼出・表示・ナースコール設備";
			r_dictionary["GUID\\2-07-04-01-011\\100"] = "電気単線記号[部材]\\通信・情報\\電気時計設備";
			r_dictionary["GUID\\2-07-04-01-012\\100"] = "電気単線記号[部材]\\通信・情報\\拡声・インターホン・映像設備";
			r_dictionary["GUID\\2-07-04-01-013\\100"] = "電気単線記号[部材]\\通信・情報\\テレビ共同受信設備";
			r_dictionary["GUID\\2-07-04-01-014\\100"] = "電気単線記号[部材]\\通信・情報\\駐車場管制設備";
			r_dictionary["GUID\\2-07-04-01-015\\100"] = "電気単線記号[部材]\\防災・防犯\\自動火災報知設備1";
			r_dictionary["GUID\\2-07-04-01-016\\100"] = "電気単線記号[部材]\\防災・防犯\\自動火災報知設備2";
			r_dictionary["GUID\\2-07-04-01-017\\100"] = "電気単線記号[部材]\\防災・防犯\\共同住宅用警報設備";
			r_dictionary["GUID\\2-07-04-01-018\\100"] = "電気単線記号[部材]\\防災・防犯\\非常警報設備";
			r_dictionary["GUID\\2-07-04-01-019\\100"] = "電気単線記号[部材]\\防災・防犯\\消火設備";
			r_dictionary["GUID\\2-07-04-01-020\\100"] = "電気単線記号[部材]\\防災・防犯\\自動閉鎖設備";
			r_dictionary["GUID\\2-07-04-01-021\\100"] = "電気単線記号[部材]\\防災・防犯\\ガス漏れ警報設備";
			r_dictionary["GUID\\2-07-04-01-022\\100"] = "電気単線記号[部材]\\防災・防犯\\無線通信補助設備";
			r_dictionary["GUID\\2-07-04-01-023\\100"] = "電気単線記号[部材]\\防災・防犯\\監視カメラ設備";
			r_dictionary["GUID\\2-07-04-01-024\\100"] = "電気単線記号[部材]\\防災・防犯\\機械警備設備";
			r_dictionary["GUID\\2-07-04-01-026\\100"] = "電気単線記号[部材]\\避雷・屋外\\避雷設備";
			r_dictionary["GUID\\2-07-04-01-027\\100"] = "電気単線記号[部材]\\避雷・屋外\\屋外設備";
			// The CN- block repeats the same codes with Chinese middle and leaf segments. These
			// strings must match the Chinese keys of CreateSystemDesignSymbolCmdKeyOfTreePaths
			// character for character for AddTree to find their icons.
			r_dictionary["GUID\\CN-2-07-02-04-001\\100"] = "単線記号[部材]\\设备器具\\输送设备";
			r_dictionary["GUID\\CN-2-07-02-04-003\\100"] = "単線記号[部材]\\设备器具\\空调机(PAC)";
			r_dictionary["GUID\\CN-2-07-02-04-004\\100"] = "単線記号[部材]\\设备器具\\空调机(AHU・FCU)";
			r_dictionary["GUID\\CN-2-07-02-04-005\\100"] = "単線記号[部材]\\设备器具\\空调机(热源、其他)";
			r_dictionary["GUID\\CN-2-07-02-04-002\\100"] = "単線記号[部材]\\设备器具\\卫生器具·设备";
			r_dictionary["GUID\\CN-2-07-02-02-004\\100"] = "単線記号[部材]\\设备器具\\消防器具";
			r_dictionary["GUID\\CN-2-07-02-02-005\\100"] = "単線記号[部材]\\设备器具\\燃气器具";
			r_dictionary["GUID\\CN-2-07-02-01-001\\100"] = "単線記号[部材]\\配管附件\\阀类";
			r_dictionary["GUID\\CN-2-07-02-01-002\\100"] = "単線記号[部材]\\配管附件\\仪表类";
			r_dictionary["GUID\\CN-2-07-02-02-001\\100"] = "単線記号[部材]\\配管附件\\水栓类";
			r_dictionary["GUID\\CN-2-07-02-02-002\\100"] = "単線記号[部材]\\配管附件\\排水构件";
			r_dictionary["GUID\\CN-2-07-02-02-003\\100"] = "単線記号[部材]\\配管附件\\排水井类";
			r_dictionary["GUID\\CN-2-07-02-01-005\\100"] = "単線記号[部材]\\配管附件\\相关图例";
			r_dictionary["GUID\\CN-2-07-02-03-001\\100"] = "単線記号[部材]\\风管附件\\风阀";
			r_dictionary["GUID\\CN-2-07-02-03-002\\100"] = "単線記号[部材]\\风管附件\\风口";
			r_dictionary["GUID\\CN-2-07-02-03-003\\100"] = "単線記号[部材]\\风管附件\\风管器具";
			r_dictionary["GUID\\CN-2-07-02-03-004\\100"] = "単線記号[部材]\\风管附件\\相关图例";
			r_dictionary["GUID\\CN-2-07-04-01-001\\100"] = "電気単線記号[部材]\\普通导线/设备/图例\\配线";
			r_dictionary["GUID\\CN-2-07-04-01-508\\100"] = "電気単線記号[部材]\\普通导线/设备/图例\\导线(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-034\\100"] = "電気単線記号[部材]\\普通导线/设备/图例\\设备";
			r_dictionary["GUID\\CN-2-07-04-01-035\\100"] = "電気単線記号[部材]\\普通导线/设备/图例\\通用图例";
			r_dictionary["GUID\\CN-2-07-04-01-028\\100"] = "電気単線記号[部材]\\灯具\\LED灯具";
			r_dictionary["GUID\\CN-2-07-04-01-528\\100"] = "電気単線記号[部材]\\灯具\\LED灯具(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-002\\100"] = "電気単線記号[部材]\\灯具\\灯具";
			r_dictionary["GUID\\CN-2-07-04-01-502\\100"] = "電気単線記号[部材]\\灯具\\灯具(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-003\\100"] = "電気単線記号[部材]\\灯具\\应急照明";
			r_dictionary["GUID\\CN-2-07-04-01-503\\100"] = "電気単線記号[部材]\\灯具\\应急照明(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-004\\100"] = "電気単線記号[部材]\\插座、开关\\插座";
			r_dictionary["GUID\\CN-2-07-04-01-005\\100"] = "電気単線記号[部材]\\插座、开关\\闪烁器";
			r_dictionary["GUID\\CN-2-07-04-01-006\\100"] = "電気単線記号[部材]\\插座、开关\\开闭器、仪表";
			r_dictionary["GUID\\CN-2-07-04-01-029\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\配电盘";
			r_dictionary["GUID\\CN-2-07-04-01-529\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\配电盘(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-030\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\分电盘";
			r_dictionary["GUID\\CN-2-07-04-01-530\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\分电盘(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-031\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\控制盘";
			r_dictionary["GUID\\CN-2-07-04-01-531\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\控制盘(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-032\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\照明动力盘";
			r_dictionary["GUID\\CN-2-07-04-01-532\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\照明动力盘(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-033\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\其他盘类";
			r_dictionary["GUID\\CN-2-07-04-01-533\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\其他盘类(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-007\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\配电盘、分电盘";
			r_dictionary["GUID\\CN-2-07-04-01-507\\100"] = "電気単線記号[部材]\\配电盘、分电盘\\配电盘、分电盘(实长)";
			r_dictionary["GUID\\CN-2-07-04-01-008\\100"] = "電気単線記号[部材]\\通信、网络\\电话、网络系统1";
			r_dictionary["GUID\\CN-2-07-04-01-009\\100"] = "電気単線記号[部材]\\通信、网络\\电话、网络系统2";
			r_dictionary["GUID\\CN-2-07-04-01-010\\100"] = "電気単線記号[部材]\\通信、网络\\报警，呼叫，显示，护士传呼系统";
			r_dictionary["GUID\\CN-2-07-04-01-011\\100"] = "電気単線記号[部材]\\通信、网络\\电时钟设备";
			r_dictionary["GUID\\CN-2-07-04-01-012\\100"] = "電気単線記号[部材]\\通信、网络\\扬声，门禁，视频设备";
			r_dictionary["GUID\\CN-2-07-04-01-013\\100"] = "電気単線記号[部材]\\通信、网络\\电视接收系统";
			r_dictionary["GUID\\CN-2-07-04-01-014\\100"] = "電気単線記号[部材]\\通信、网络\\停车场管理系统";
			r_dictionary["GUID\\CN-2-07-04-01-015\\100"] = "電気単線記号[部材]\\防火、防盗\\自动火灾报警装置1";
			r_dictionary["GUID\\CN-2-07-04-01-016\\100"] = "電気単線記号[部材]\\防火、防盗\\自动火灾报警装置2";
			r_dictionary["GUID\\CN-2-07-04-01-017\\100"] = "電気単線記号[部材]\\防火、防盗\\住宅小区用报警系统";
			r_dictionary["GUID\\CN-2-07-04-01-018\\100"] = "電気単線記号[部材]\\防火、防盗\\应急报警系统";
			r_dictionary["GUID\\CN-2-07-04-01-019\\100"] = "電気単線記号[部材]\\防火、防盗\\消防系统";
			r_dictionary["GUID\\CN-2-07-04-01-020\\100"] = "電気単線記号[部材]\\防火、防盗\\自动关闭系统";
			r_dictionary["GUID\\CN-2-07-04-01-021\\100"] = "電気単線記号[部材]\\防火、防盗\\燃气泄漏报警系统";
			r_dictionary["GUID\\CN-2-07-04-01-022\\100"] = "電気単線記号[部材]\\防火、防盗\\无线对讲辅助系统";
			r_dictionary["GUID\\CN-2-07-04-01-023\\100"] = "電気単線記号[部材]\\防火、防盗\\监控系统";
			r_dictionary["GUID\\CN-2-07-04-01-024\\100"] = "電気単線記号[部材]\\防火、防盗\\安防系统";
			r_dictionary["GUID\\CN-2-07-04-01-026\\100"] = "電気単線記号[部材]\\防雷、室外\\防雷设备";
			r_dictionary["GUID\\CN-2-07-04-01-027\\100"] = "電気単線記号[部材]\\防雷、室外\\室外设备";
			// The EN- block does the same with English segments; for example
			// GUID\\EN-2-07-04-01-028\\100 resolves to 電気単線記号[部材]\\Luminaire\\LED lighting
			// fixture.
			r_dictionary["GUID\\EN-2-07-02-04-001\\100"] = "単線記号[部材]\\Equipment\\Conveyance apparatus";
			r_dictionary["GUID\\EN-2-07-02-04-003\\100"] = "単線記号[部材]\\Equipment\\Air conditioning apparatus (PAC)";
			r_dictionary["GUID\\EN-2-07-02-04-004\\100"] = "単線記号[部材]\\Equipment\\Air conditioning apparatus (AHU・FCU)";
			r_dictionary["GUID\\EN-2-07-02-04-005\\100"] = "単線記号[部材]\\Equipment\\Air conditioning apparatus (heat source, others)";
			r_dictionary["GUID\\EN-2-07-02-04-002\\100"] = "単線記号[部材]\\Equipment\\Plumbing fixture or equipment";
			r_dictionary["GUID\\EN-2-07-02-02-004\\100"] = "単線記号[部材]\\Equipment\\Fire-fighting equipment";
			r_dictionary["GUID\\EN-2-07-02-02-005\\100"] = "単線記号[部材]\\Equipment\\Gas equipment";
			r_dictionary["GUID\\EN-2-07-02-01-001\\100"] = "単線記号[部材]\\Pipe accessories\\Valves";
			r_dictionary["GUID\\EN-2-07-02-01-002\\100"] = "単線記号[部材]\\Pipe accessories\\Measuring instruments";
			r_dictionary["GUID\\EN-2-07-02-02-001\\100"] = "単線記号[部材]\\Pipe accessories\\Faucets";
			r_dictionary["GUID\\EN-2-07-02-02-002\\100"] = "単線記号[部材]\\Pipe accessories\\Drainage metal fittings";
			r_dictionary["GUID\\EN-2-07-02-02-003\\100"] = "単線記号[部材]\\Pipe accessories\\Drainage pits";
			r_dictionary["GUID\\EN-2-07-02-01-005\\100"] = "単線記号[部材]\\Pipe accessories\\Related symbol";
			r_dictionary["GUID\\EN-2-07-02-03-001\\100"] = "単線記号[部材]\\Duct accessories\\Damper";
			r_dictionary["GUID\\EN-2-07-02-03-002\\100"] = "単線記号[部材]\\Duct accessories\\Vent terminal";
			r_dictionary["GUID\\EN-2-07-02-03-003\\100"] = "単線記号[部材]\\Duct accessories\\Duct accessory";
			r_dictionary["GUID\\EN-2-07-02-03-004\\100"] = "単線記号[部材]\\Duct accessories\\Related symbol";
			r_dictionary["GUID\\EN-2-07-04-01-001\\100"] = "電気単線記号[部材]\\General wire / equipment / symbol\\Wire";
			r_dictionary["GUID\\EN-2-07-04-01-508\\100"] = "電気単線記号[部材]\\General wire / equipment / symbol\\Wire (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-034\\100"] = "電気単線記号[部材]\\General wire / equipment / symbol\\Equipment";
			r_dictionary["GUID\\EN-2-07-04-01-035\\100"] = "電気単線記号[部材]\\General wire / equipment / symbol\\General symbol";
			r_dictionary["GUID\\EN-2-07-04-01-028\\100"] = "電気単線記号[部材]\\Luminaire\\LED lighting fixture";
			r_dictionary["GUID\\EN-2-07-04-01-528\\100"] = "電気単線記号[部材]\\Luminaire\\LED lighting fixture (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-002\\100"] = "電気単線記号[部材]\\Luminaire\\Lighting fixture";
			r_dictionary["GUID\\EN-2-07-04-01-502\\100"] = "電気単線記号[部材]\\Luminaire\\Lighting fixture (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-003\\100"] = "電気単線記号[部材]\\Luminaire\\Emergency lighting";
			r_dictionary["GUID\\EN-2-07-04-01-503\\100"] = "電気単線記号[部材]\\Luminaire\\Emergency lighting (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-004\\100"] = "電気単線記号[部材]\\Electric outlet Switch\\Electric outlet";
			r_dictionary["GUID\\EN-2-07-04-01-005\\100"] = "電気単線記号[部材]\\Electric outlet Switch\\Switch";
			r_dictionary["GUID\\EN-2-07-04-01-006\\100"] = "電気単線記号[部材]\\Electric outlet Switch\\Switch, instrument";
			r_dictionary["GUID\\EN-2-07-04-01-029\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard";
			r_dictionary["GUID\\EN-2-07-04-01-529\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-030\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Distribution board";
			r_dictionary["GUID\\EN-2-07-04-01-530\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Distribution board (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-031\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Control panel";
			r_dictionary["GUID\\EN-2-07-04-01-531\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Control panel (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-032\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Lighting and power panel";
			r_dictionary["GUID\\EN-2-07-04-01-532\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Lighting and power panel (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-033\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Other panels";
			r_dictionary["GUID\\EN-2-07-04-01-533\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Other panels (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-007\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard, and distributionboard";
			r_dictionary["GUID\\EN-2-07-04-01-507\\100"] = "電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard, and distributionboard (real size)";
			r_dictionary["GUID\\EN-2-07-04-01-008\\100"] = "電気単線記号[部材]\\Communication, and information\\Telephone, and information facilities 1";
			r_dictionary["GUID\\EN-2-07-04-01-009\\100"] = "電気単線記号[部材]\\Communication, and information\\Telephone, and information facilities 2";
			r_dictionary["GUID\\EN-2-07-04-01-010\\100"] = "電気単線記号[部材]\\Communication, and information\\Warning, call, indication, nurse call facilities";
			r_dictionary["GUID\\EN-2-07-04-01-011\\100"] = "電気単線記号[部材]\\Communication, and information\\Electric clock facilities";
			r_dictionary["GUID\\EN-2-07-04-01-012\\100"] = "電気単線記号[部材]\\Communication, and information\\Amplification, intercom, image facilities";
			r_dictionary["GUID\\EN-2-07-04-01-013\\100"] = "電気単線記号[部材]\\Communication, and information\\Master antenna TV system";
			r_dictionary["GUID\\EN-2-07-04-01-014\\100"] = "電気単線記号[部材]\\Communication, and information\\Parking control facilities";
			r_dictionary["GUID\\EN-2-07-04-01-015\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Automatic fire alarm facilities 1";
			r_dictionary["GUID\\EN-2-07-04-01-016\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Automatic fire alarm facilities 2";
			r_dictionary["GUID\\EN-2-07-04-01-017\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Alarm facilities for apartment house";
			r_dictionary["GUID\\EN-2-07-04-01-018\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Alarm facilities";
			r_dictionary["GUID\\EN-2-07-04-01-019\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Fire extinguishing facilities";
			r_dictionary["GUID\\EN-2-07-04-01-020\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Automatic closing facilities";
			r_dictionary["GUID\\EN-2-07-04-01-021\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Gas leak warning facilities";
			r_dictionary["GUID\\EN-2-07-04-01-022\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Wireless communication supporting facilities";
			r_dictionary["GUID\\EN-2-07-04-01-023\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Surveillance camera facilities";
			r_dictionary["GUID\\EN-2-07-04-01-024\\100"] = "電気単線記号[部材]\\Emergency safety control, and security control\\Electronic security alarm facilities";
			r_dictionary["GUID\\EN-2-07-04-01-026\\100"] = "電気単線記号[部材]\\Grounded lightning, the outdoors\\Lightning protection system";
			r_dictionary["GUID\\EN-2-07-04-01-027\\100"] = "電気単線記号[部材]\\Grounded lightning, the outdoors\\Outdoor facility";
			return r_dictionary;
		}

		/// <summary>
		/// Maps tree paths at every depth (root, middle, leaf) to command keys. AddTree looks up
		/// the path of each node it creates here and, on a hit, copies that command's large and
		/// small images as the node's icon. Leaf keys are the values produced by
		/// CreateSystemDesignSymbolTreePathOfFolderFullIDs, and electric paths keep their
		/// 電気単線記号[部材] root here even though AddTree files them under 単線記号[部材].
		/// </summary>
		public static Dictionary<string, string> CreateSystemDesignSymbolCmdKeyOfTreePaths()
		{
			Dictionary<string, string> r_dictionary = new Dictionary<string, string>();
			// Indexer assignment is used throughout. The two root keys are written again in the
			// Chinese and English blocks with the same value, and the indexer replaces an existing
			// entry where Dictionary.Add would throw.
			r_dictionary["単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgDesignSymbol";
			r_dictionary["単線記号[部材]\\機器器具"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolMachine";
			r_dictionary["単線記号[部材]\\機器器具\\搬送機器"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMachine";
			r_dictionary["単線記号[部材]\\機器器具\\空調機器(PAC)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolPac";
			r_dictionary["単線記号[部材]\\機器器具\\空調機器(AHU・FCU)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolAhuFcu";
			r_dictionary["単線記号[部材]\\機器器具\\空調機器(熱源・その他)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolHeat";
			r_dictionary["単線記号[部材]\\機器器具\\衛生器具・機器"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolSanitary";
			r_dictionary["単線記号[部材]\\機器器具\\消火器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolFireFighting";
			r_dictionary["単線記号[部材]\\機器器具\\ガス器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolGas";
			r_dictionary["単線記号[部材]\\配管付属品"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolValve";
			r_dictionary["単線記号[部材]\\配管付属品\\弁類"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolValve";
			r_dictionary["単線記号[部材]\\配管付属品\\計器類"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMeter";
			r_dictionary["単線記号[部材]\\配管付属品\\水栓類"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolWaterSupply";
			r_dictionary["単線記号[部材]\\配管付属品\\排水金具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainFittings";
			r_dictionary["単線記号[部材]\\配管付属品\\排水桝類"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainageEquipment";
			r_dictionary["単線記号[部材]\\配管付属品\\関連記号"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationPipe";
			r_dictionary["単線記号[部材]\\ダクト付属品"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolDuct";
			r_dictionary["単線記号[部材]\\ダクト付属品\\ダンパー"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDamper";
			r_dictionary["単線記号[部材]\\ダクト付属品\\制気口"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolVentilation";
			r_dictionary["単線記号[部材]\\ダクト付属品\\ダクト器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDuct";
			r_dictionary["単線記号[部材]\\ダクト付属品\\関連記号"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationDuct";
			r_dictionary["電気単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgElectricDesignSymbol";
			r_dictionary["電気単線記号[部材]\\一般配線・機器・記号"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric51";
			r_dictionary["電気単線記号[部材]\\一般配線・機器・記号\\配線"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring";
			// Real-size (実寸) leaves have their own command keys ending in -1 or 1-1, so they get
			// separate images from their ordinary siblings.
			r_dictionary["電気単線記号[部材]\\一般配線・機器・記号\\配線(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring-1";
			r_dictionary["電気単線記号[部材]\\一般配線・機器・記号\\機器"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMachine";
			r_dictionary["電気単線記号[部材]\\一般配線・機器・記号\\一般記号"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGeneral";
			r_dictionary["電気単線記号[部材]\\照明器具"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric52";
			r_dictionary["電気単線記号[部材]\\照明器具\\LED照明器具"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1";
			r_dictionary["電気単線記号[部材]\\照明器具\\LED照明器具(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1-1";
			r_dictionary["電気単線記号[部材]\\照明器具\\照明器具"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1";
			r_dictionary["電気単線記号[部材]\\照明器具\\照明器具(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1-1";
			r_dictionary["電気単線記号[部材]\\照明器具\\非常用照明"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1";
			r_dictionary["電気単線記号[部材]\\照明器具\\非常用照明(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1-1";
			r_dictionary["電気単線記号[部材]\\コンセント・スイッチ"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric53";
			r_dictionary["電気単線記号[部材]\\コンセント・スイッチ\\コンセント"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSocket";
			r_dictionary["電気単線記号[部材]\\コンセント・スイッチ\\点滅器"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBlink";
			r_dictionary["電気単線記号[部材]\\コンセント・スイッチ\\開閉器・計器"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBreaker";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric56";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\配電盤"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\配電盤(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\分電盤"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\分電盤(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1-1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\制御盤"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\制御盤(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1-1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\電灯動力盤"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\電灯動力盤(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1-1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\その他盤類"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\その他盤類(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1-1";
			// This combined leaf reuses the command keys of 配電盤 and its real-size form, so these
			// nodes receive copies of the same images.
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\配電盤・分電盤"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\配電盤・分電盤\\配電盤・分電盤(実寸)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\通信・情報"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric54";
			r_dictionary["電気単線記号[部材]\\通信・情報\\電話・情報設備1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation1";
			r_dictionary["電気単線記号[部材]\\通信・情報\\電話・情報設備2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation2";
			r_dictionary["電気単線記号[部材]\\通信・情報\\警報・呼出・表示・ナースコール設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAlarmSystem";
			r_dictionary["電気単線記号[部材]\\通信・情報\\電気時計設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolElectricClockEquipment";
			r_dictionary["電気単線記号[部材]\\通信・情報\\拡声・インターホン・映像設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSpeakerEquipment";
			r_dictionary["電気単線記号[部材]\\通信・情報\\テレビ共同受信設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTVreceiverEquipment";
			r_dictionary["電気単線記号[部材]\\通信・情報\\駐車場管制設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolParkingControlFacility";
			r_dictionary["電気単線記号[部材]\\防災・防犯"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric55";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\自動火災報知設備1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem1";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\自動火災報知設備2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem2";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\共同住宅用警報設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolApartmentHouseAlarmSystem";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\非常警報設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyAlarmSystem";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\消火設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFirefightingEquipment";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\自動閉鎖設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSelfClosingSystem";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\ガス漏れ警報設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGasLeakSensor";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\無線通信補助設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAnciliaryFacilitiesForRadioCommunication";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\監視カメラ設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMonitoringCameraSystem";
			r_dictionary["電気単線記号[部材]\\防災・防犯\\機械警備設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolCardkeySystem";
			r_dictionary["電気単線記号[部材]\\避雷・屋外"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric57";
			r_dictionary["電気単線記号[部材]\\避雷・屋外\\避雷設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightningArresterEquipment";
			r_dictionary["電気単線記号[部材]\\避雷・屋外\\屋外設備"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOutdoorEquipment";
			r_dictionary["単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgDesignSymbol";
			r_dictionary["単線記号[部材]\\设备器具"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolMachine";
			r_dictionary["単線記号[部材]\\设备器具\\输送设备"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMachine";
			r_dictionary["単線記号[部材]\\设备器具\\空调机(PAC)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolPac";
			r_dictionary["単線記号[部材]\\设备器具\\空调机(AHU・FCU)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolAhuFcu";
			r_dictionary["単線記号[部材]\\设备器具\\空调机(热源、其他)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolHeat";
			r_dictionary["単線記号[部材]\\设备器具\\卫生器具·设备"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolSanitary";
			r_dictionary["単線記号[部材]\\设备器具\\消防器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolFireFighting";
			r_dictionary["単線記号[部材]\\设备器具\\燃气器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolGas";
			r_dictionary["単線記号[部材]\\配管附件"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolValve";
			r_dictionary["単線記号[部材]\\配管附件\\阀类"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolValve";
			r_dictionary["単線記号[部材]\\配管附件\\仪表类"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMeter";
			r_dictionary["単線記号[部材]\\配管附件\\水栓类"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolWaterSupply";
			r_dictionary["単線記号[部材]\\配管附件\\排水构件"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainFittings";
			r_dictionary["単線記号[部材]\\配管附件\\排水井类"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainageEquipment";
			r_dictionary["単線記号[部材]\\配管附件\\相关图例"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationPipe";
			r_dictionary["単線記号[部材]\\风管附件"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolDuct";
			r_dictionary["単線記号[部材]\\风管附件\\风阀"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDamper";
			r_dictionary["単線記号[部材]\\风管附件\\风口"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolVentilation";
			r_dictionary["単線記号[部材]\\风管附件\\风管器具"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDuct";
			r_dictionary["単線記号[部材]\\风管附件\\相关图例"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationDuct";
			r_dictionary["電気単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgElectricDesignSymbol";
			// Chinese middle segments map to the same tab keys as their Japanese counterparts, so
			// icons match across languages.
			r_dictionary["電気単線記号[部材]\\普通导线/设备/图例"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric51";
			r_dictionary["電気単線記号[部材]\\普通导线/设备/图例\\配线"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring";
			r_dictionary["電気単線記号[部材]\\普通导线/设备/图例\\导线(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring-1";
			r_dictionary["電気単線記号[部材]\\普通导线/设备/图例\\设备"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMachine";
			r_dictionary["電気単線記号[部材]\\普通导线/设备/图例\\通用图例"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGeneral";
			r_dictionary["電気単線記号[部材]\\灯具"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric52";
			r_dictionary["電気単線記号[部材]\\灯具\\LED灯具"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1";
			r_dictionary["電気単線記号[部材]\\灯具\\LED灯具(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1-1";
			r_dictionary["電気単線記号[部材]\\灯具\\灯具"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1";
			r_dictionary["電気単線記号[部材]\\灯具\\灯具(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1-1";
			r_dictionary["電気単線記号[部材]\\灯具\\应急照明"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1";
			r_dictionary["電気単線記号[部材]\\灯具\\应急照明(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1-1";
			r_dictionary["電気単線記号[部材]\\插座、开关"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric53";
			r_dictionary["電気単線記号[部材]\\插座、开关\\插座"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSocket";
			r_dictionary["電気単線記号[部材]\\插座、开关\\闪烁器"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBlink";
			r_dictionary["電気単線記号[部材]\\插座、开关\\开闭器、仪表"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBreaker";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric56";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\配电盘"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\配电盘(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\分电盘"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\分电盘(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1-1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\控制盘"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\控制盘(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1-1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\照明动力盘"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\照明动力盘(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1-1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\其他盘类"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\其他盘类(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1-1";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\配电盘、分电盘"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\配电盘、分电盘\\配电盘、分电盘(实长)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\通信、网络"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric54";
			r_dictionary["電気単線記号[部材]\\通信、网络\\电话、网络系统1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation1";
			r_dictionary["電気単線記号[部材]\\通信、网络\\电话、网络系统2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation2";
			r_dictionary["電気単線記号[部材]\\通信、网络\\报警，呼叫，显示，护士传呼系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAlarmSystem";
			r_dictionary["電気単線記号[部材]\\通信、网络\\电时钟设备"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolElectricClockEquipment";
			r_dictionary["電気単線記号[部材]\\通信、网络\\扬声，门禁，视频设备"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSpeakerEquipment";
			r_dictionary["電気単線記号[部材]\\通信、网络\\电视接收系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTVreceiverEquipment";
			r_dictionary["電気単線記号[部材]\\通信、网络\\停车场管理系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolParkingControlFacility";
			r_dictionary["電気単線記号[部材]\\防火、防盗"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric55";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\自动火灾报警装置1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem1";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\自动火灾报警装置2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem2";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\住宅小区用报警系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolApartmentHouseAlarmSystem";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\应急报警系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyAlarmSystem";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\消防系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFirefightingEquipment";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\自动关闭系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSelfClosingSystem";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\燃气泄漏报警系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGasLeakSensor";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\无线对讲辅助系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAnciliaryFacilitiesForRadioCommunication";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\监控系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMonitoringCameraSystem";
			r_dictionary["電気単線記号[部材]\\防火、防盗\\安防系统"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolCardkeySystem";
			r_dictionary["電気単線記号[部材]\\防雷、室外"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric57";
			r_dictionary["電気単線記号[部材]\\防雷、室外\\防雷设备"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightningArresterEquipment";
			r_dictionary["電気単線記号[部材]\\防雷、室外\\室外设备"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOutdoorEquipment";
			r_dictionary["単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgDesignSymbol";
			r_dictionary["単線記号[部材]\\Equipment"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolMachine";
			r_dictionary["単線記号[部材]\\Equipment\\Conveyance apparatus"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMachine";
			r_dictionary["単線記号[部材]\\Equipment\\Air conditioning apparatus (PAC)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolPac";
			r_dictionary["単線記号[部材]\\Equipment\\Air conditioning apparatus (AHU・FCU)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolAhuFcu";
			r_dictionary["単線記号[部材]\\Equipment\\Air conditioning apparatus (heat source, others)"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolHeat";
			r_dictionary["単線記号[部材]\\Equipment\\Plumbing fixture or equipment"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolSanitary";
			r_dictionary["単線記号[部材]\\Equipment\\Fire-fighting equipment"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolFireFighting";
			r_dictionary["単線記号[部材]\\Equipment\\Gas equipment"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolGas";
			r_dictionary["単線記号[部材]\\Pipe accessories"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolValve";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Valves"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolValve";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Measuring instruments"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolMeter";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Faucets"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolWaterSupply";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Drainage metal fittings"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainFittings";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Drainage pits"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDrainageEquipment";
			r_dictionary["単線記号[部材]\\Pipe accessories\\Related symbol"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationPipe";
			r_dictionary["単線記号[部材]\\Duct accessories"] = "Cmd.Parts.SpotPartsCreate.TabDesignSymbolDuct";
			r_dictionary["単線記号[部材]\\Duct accessories\\Damper"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDamper";
			r_dictionary["単線記号[部材]\\Duct accessories\\Vent terminal"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolVentilation";
			r_dictionary["単線記号[部材]\\Duct accessories\\Duct accessory"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolDuct";
			r_dictionary["単線記号[部材]\\Duct accessories\\Related symbol"] = "Cmd.Parts.SpotPartsCreate.DesignSymbolRelationDuct";
			r_dictionary["電気単線記号[部材]"] = "Cmd.Parts.SpotPartsCreate.DlgElectricDesignSymbol";
			r_dictionary["電気単線記号[部材]\\General wire / equipment / symbol"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric51";
			r_dictionary["電気単線記号[部材]\\General wire / equipment / symbol\\Wire"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring";
			r_dictionary["電気単線記号[部材]\\General wire / equipment / symbol\\Wire (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolWiring-1";
			r_dictionary["電気単線記号[部材]\\General wire / equipment / symbol\\Equipment"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMachine";
			r_dictionary["電気単線記号[部材]\\General wire / equipment / symbol\\General symbol"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGeneral";
			r_dictionary["電気単線記号[部材]\\Luminaire"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric52";
			r_dictionary["電気単線記号[部材]\\Luminaire\\LED lighting fixture"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1";
			r_dictionary["電気単線記号[部材]\\Luminaire\\LED lighting fixture (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLedIllumination1-1";
			r_dictionary["電気単線記号[部材]\\Luminaire\\Lighting fixture"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1";
			r_dictionary["電気単線記号[部材]\\Luminaire\\Lighting fixture (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolIllumination1-1";
			r_dictionary["電気単線記号[部材]\\Luminaire\\Emergency lighting"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1";
			r_dictionary["電気単線記号[部材]\\Luminaire\\Emergency lighting (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyIllumination1-1";
			r_dictionary["電気単線記号[部材]\\Electric outlet Switch"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric53";
			r_dictionary["電気単線記号[部材]\\Electric outlet Switch\\Electric outlet"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSocket";
			r_dictionary["電気単線記号[部材]\\Electric outlet Switch\\Switch"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBlink";
			r_dictionary["電気単線記号[部材]\\Electric outlet Switch\\Switch, instrument"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBreaker";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric56";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Distribution board"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Distribution board (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolDistributionBoard1-1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Control panel"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Control panel (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolControlPanel1-1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Lighting and power panel"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Lighting and power panel (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightPowerBoard1-1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Other panels"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Other panels (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOtherBoards1-1";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard, and distributionboard"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard";
			r_dictionary["電気単線記号[部材]\\Switchboard, and distributionboard\\Switchboard, and distributionboard (real size)"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolBoard1-1";
			r_dictionary["電気単線記号[部材]\\Communication, and information"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric54";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Telephone, and information facilities 1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation1";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Telephone, and information facilities 2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTelephoneInstallation2";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Warning, call, indication, nurse call facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAlarmSystem";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Electric clock facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolElectricClockEquipment";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Amplification, intercom, image facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSpeakerEquipment";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Master antenna TV system"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolTVreceiverEquipment";
			r_dictionary["電気単線記号[部材]\\Communication, and information\\Parking control facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolParkingControlFacility";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric55";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Automatic fire alarm facilities 1"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem1";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Automatic fire alarm facilities 2"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFireAlarmSystem2";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Alarm facilities for apartment house"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolApartmentHouseAlarmSystem";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Alarm facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolEmergencyAlarmSystem";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Fire extinguishing facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolFirefightingEquipment";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Automatic closing facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolSelfClosingSystem";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Gas leak warning facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolGasLeakSensor";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Wireless communication supporting facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolAnciliaryFacilitiesForRadioCommunication";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Surveillance camera facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolMonitoringCameraSystem";
			r_dictionary["電気単線記号[部材]\\Emergency safety control, and security control\\Electronic security alarm facilities"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolCardkeySystem";
			r_dictionary["電気単線記号[部材]\\Grounded lightning, the outdoors"] = "Cmd.Parts.SpotPartsCreate.TabSymbolElectric57";
			r_dictionary["電気単線記号[部材]\\Grounded lightning, the outdoors\\Lightning protection system"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolLightningArresterEquipment";
			r_dictionary["電気単線記号[部材]\\Grounded lightning, the outdoors\\Outdoor facility"] = "Cmd.Parts.SpotPartsCreate.ElectricSymbolOutdoorEquipment";
			return r_dictionary;
		}

		/// <summary>
		/// Starts with no folders; a table is filled by Load, Read, Add or the merge helpers.
		/// </summary>
		public DesignSymbolTableForConvert()
		{
			this.folders = new Dictionary<string, DesignSymbolFolderForConvert>();
		}

		/// <summary>
		/// Gives direct folder access by full ID. The getter throws KeyNotFoundException for an
		/// absent ID, which is why ConvertUserDesignSymbol checks ContainsKey first. The setter
		/// adds or replaces without aligning value.FolderFullID with the key.
		/// </summary>
		public DesignSymbolFolderForConvert this[string folderFullID]
		{
			get
			{
				DesignSymbolFolderForConvert result = this.folders[folderFullID];
				// GC.KeepAlive(this) only keeps this instance reachable up to this point. It
				// changes no state, and the same call follows nearly every operation in the class.
				GC.KeepAlive(this);
				return(result);
			}
			set
			{
				this.folders[folderFullID] = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Counts folders, not items; a table with one folder of fifty items reports 1.
		/// </summary>
		public int Count
		{
			get
			{
				int result = this.folders.Count;
				GC.KeepAlive(this);
				return(result);
			}
		}

		/// <summary>
		/// Yields the folder objects, not their keys. Changing the table while a caller is
		/// enumerating invalidates the enumerator, as with any Dictionary.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator result = this.folders.Values.GetEnumerator();
			GC.KeepAlive(this);
			return(result);
		}

		/// <summary>
		/// True when a folder with exactly this ID, compared case-sensitively, is held; a null ID
		/// makes the dictionary throw ArgumentNullException.
		/// </summary>
		public bool ContainsKey(string folderFullID)
		{
			bool bResult = this.folders.ContainsKey(folderFullID);
			GC.KeepAlive(this);
			return(bResult);
		}

		/// <summary>
		/// Files an item under its FolderFullID and creates an empty folder for that ID on first
		/// use. Returns false and stores nothing when the item has no folder ID; Load relies on
		/// this to drop such items.
		/// </summary>
		public bool Add(DesignSymbolItemForConvert item)
		{
			if (string.IsNullOrEmpty(item.FolderFullID))
			{
				GC.KeepAlive(this);
				return(false);
			}
			// Creating the folder through Add(folder) keys it by the same ID, so the lookup on the
			// next line succeeds.
			if (!this.folders.ContainsKey(item.FolderFullID))
			{
				DesignSymbolFolderForConvert folder = new DesignSymbolFolderForConvert();
				folder.FolderFullID = item.FolderFullID;
				this.Add(folder);
			}
			this.folders[item.FolderFullID].Add(item);
			GC.KeepAlive(this);
			return(true);
		}

		/// <summary>
		/// Stores the folder under its own FolderFullID, replacing any folder already held for that
		/// ID together with that folder's items. A null FolderFullID makes the dictionary throw
		/// ArgumentNullException.
		/// </summary>
		public void Add(DesignSymbolFolderForConvert folder)
		{
			this.folders[folder.FolderFullID] = folder;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removing an absent ID does nothing.
		/// </summary>
		public void Remove(string folderFullID)
		{
			if (this.folders.ContainsKey(folderFullID))
				this.folders.Remove(folderFullID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Opens the file read-only and hands it to the stream overload. Any exception, from
		/// opening or from parsing, is swallowed: the stream is closed and false is returned.
		/// Because the stream overload reads everything before clearing, a failure inside the
		/// reader leaves the previous folders in place.
		/// </summary>
		public bool Load(string fileName, string programDefaultDir, string commonDir, bool convertSymbol, bool convertSymbolEl)
		{
			bool successed = true;
			FileStream fs = null;
			try
			{
				fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				this.Load(fs, programDefaultDir, commonDir, convertSymbol, convertSymbolEl);
				// Closed explicitly on success, and the catch closes it on failure, so the handle
				// is released on both paths.
				fs.Close();
			}
			catch(Exception)
			{
				if (fs != null)
					fs.Close();
				successed = false;
			}
			GC.KeepAlive(this);
			return(successed);
		}

		/// <summary>
		/// Reads the table from the stream: the items, each put into its folder, replace what the
		/// table held. This copy keeps no conversion steps for older versions, so the folders and
		/// flags are not used.
		/// </summary>
		public void Load(Stream stream, string programDefaultDir, string commonDir, bool convertSymbol, bool convertSymbolEl)
		{
			// The whole item list is read before anything is cleared, so a reader exception leaves
			// the table as it was.
			var reader = new DesignSymbolReaderForConvert(stream);
			var items = new List<DesignSymbolItemForConvert>();
			reader.Read(ref items);
			// Images of the old items are released before their folders are dropped. Every read
			// item is then regrouped by FolderFullID, and Add discards items without a folder ID.
			this.DeleteImage();
			this.folders.Clear();
			foreach (DesignSymbolItemForConvert item in items)
			{
				this.Add(item);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shortcut that passes false for both conversion flags and, like its target, returns false
		/// instead of throwing on failure.
		/// </summary>
		public bool Load(string fileName, string programDefaultDir, string commonDir)
		{
			return(this.Load(fileName, programDefaultDir, commonDir, false, false));
		}

		/// <summary>
		/// Unlike the file overload, this one always returns true; exceptions from the reader
		/// propagate to the caller.
		/// </summary>
		public bool Load(Stream stream, string programDefaultDir, string commonDir)
		{
			this.Load(stream, programDefaultDir, commonDir, false, false);
			return(true);
		}

		/// <summary>
		/// Parses the stream with the reader's parameterless Read and returns its Version as an
		/// int. The stream is left wherever the reader stopped, and exceptions propagate.
		/// </summary>
		public static int GetFileVersion(Stream stream)
		{
			DesignSymbolReaderForConvert reader = new DesignSymbolReaderForConvert(stream);
			reader.Read();
			return((int)reader.Version);
		}
		/// <summary>
		/// File form of GetFileVersion: returns -1 when the file cannot be opened or parsed, so -1
		/// also covers a missing file.
		/// </summary>
		public static int GetFileVersion(string fileName)
		{
			FileStream fs = null;
			int nVersion = -1;
			try
			{
				fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				nVersion = GetFileVersion(fs);
				fs.Close();
			}
			catch(Exception)
			{
				if (fs != null)
					fs.Close();
				nVersion = -1;
			}
			return(nVersion);
		}

		/// <summary>
		/// Restores the table from a DictionaryReader. The count is read from the key prefix
		/// followed by Count, then each folder from the prefix plus its index and a dot. With key
		/// "DS." and a count of 2, the folders are read from "DS.0." and "DS.1.". Images are
		/// released and folders cleared first, so the table ends up holding only what this call
		/// reads.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			
			this.DeleteImage();
			
			this.folders.Clear();
			
			DesignSymbolFolderForConvert folder;
			
			int nCount = 0;
			// nCount starts at 0, so if ReadInt32 leaves it untouched, no folders are read.
			reader.ReadInt32(key + "Count", ref nCount);
			for(int i = 0; i < nCount; ++i)
			{
				folder = new DesignSymbolFolderForConvert();
				folder.Read(reader,key + i.ToString() + ".");
				// Folders whose read-back FolderFullID is empty are skipped; when two share an ID,
				// the later one replaces the earlier.
				if (!string.IsNullOrEmpty(folder.FolderFullID))
				{
					this.folders[folder.FolderFullID] = folder;
				}
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the mirror of Read: the count under key + "Count", then each folder under key +
		/// index + ".". Indexes follow the dictionary's key order and carry no meaning on their
		/// own, since Read rekeys each folder by the FolderFullID it reads back.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			int i;
			string folderID, prefix;
			
			int nCount = this.folders.Count;
			writer.WriteInt32(key + "Count", nCount);
			i = 0;
			foreach(string folderID2 in this.folders.Keys)
			{
				folderID = folderID2;
				// The separator is always a dot, matching the prefix Read builds.
				prefix = ".";
				this.folders[folderID].Write(writer, key + i.ToString() + prefix);
			++i;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Deletes every *.PartsSheet file in the user and electric user sheet folders whose file
		/// name is not a referenced sheet ID. Referenced IDs are the caller's usedSheetIDs plus the
		/// SheetID of each non-empty RefSymbolID and RefPartsID on every item of every non-null
		/// table passed in. A failed delete makes the result false but the loop goes on, while an
		/// exception outside the per-file block replaces message and returns false at once.
		/// </summary>
		public static bool DeleteUnnecessarySheetFile(string userSymbolPath, string lpElectricUserPath, StringCollection deleteSheetNames, ref string message, HashSet<string> usedSheetIDs, params DesignSymbolTableForConvert[] symbolTables)
		{
			bool successed = true;
			
			// Works on a copy, so the caller's usedSheetIDs set is not modified. The copy uses the
			// default case-sensitive comparer, so a file named ABC.PartsSheet is kept only if ABC
			// appears with the same case.
			HashSet<string> usedSheetIDs2 = new HashSet<string>();
			if (usedSheetIDs != null)
				usedSheetIDs2.UnionWith(usedSheetIDs);
			
			foreach(DesignSymbolTableForConvert symbolTable in symbolTables)
			{
				if (symbolTable == null)
					continue;
				
				foreach(DesignSymbolFolderForConvert folder in symbolTable.folders.Values)
				{
					foreach(DesignSymbolItemForConvert item in folder)
					{
						// Either reference kind keeps a sheet; an ID that is null or reports
						// IsEmpty contributes nothing.
						if (item.RefSymbolID != null && !item.RefSymbolID.IsEmpty())
						{
							usedSheetIDs2.Add(item.RefSymbolID.SheetID);
						}
						if (item.RefPartsID != null && !item.RefPartsID.IsEmpty())
						{
							usedSheetIDs2.Add(item.RefPartsID.SheetID);
						}
					}
				}
			}
			
			try
			{
				List<string> pathes = new List<string>();
				// A missing user folder contributes no files rather than failing; Directory.Exists
				// also returns false for null.
				if (Directory.Exists(userSymbolPath))
				{
					pathes.AddRange(Directory.GetFiles(userSymbolPath, "*.PartsSheet"));
				}
				// The electric folder is optional, and a null path skips it.
				if(lpElectricUserPath!=null && Directory.Exists(lpElectricUserPath))
				{
					pathes.AddRange(Directory.GetFiles(lpElectricUserPath, "*.PartsSheet"));
				}
				foreach(string path in pathes)
				{
					string sheetID = Path.GetFileNameWithoutExtension(path);
					// This method never deletes files whose name begins with folder_, whether they
					// are referenced or not.
					if (sheetID.StartsWith("folder_"))
						
						continue;
					
					if (usedSheetIDs2.Contains(sheetID))
						continue;
					
					// The name is recorded before the delete is attempted, so it appears in
					// deleteSheetNames even when File.Delete fails.
					deleteSheetNames.Add(sheetID);
					
					try
					{
						File.Delete(path);
						message += string.Format("delete", path);
					}
					catch(Exception e)
					{
						message += string.Format("delete", path, e.Message);
						successed = false;
					}
				}
			}
			catch(Exception e)
			{
				// An exception here, such as from listing a directory, discards the accumulated
				// message text and ends the sweep; files already deleted stay deleted.
				message = string.Format("exception", e.Message);
				return(false);
			}
			return(successed);
		}

		/// <summary>
		/// Releases item images folder by folder; an empty or null folder map makes this a no-op.
		/// </summary>
		public void DeleteImage()
		{
			if (this.folders != null && this.folders.Count > 0)
			{
				foreach(DesignSymbolFolderForConvert folder in this.folders.Values)
					folder.DeleteImage();
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Collects the distinct non-empty Lp_Key values across all items of all folders. For
		/// example, items keyed A, A, empty and B give {A, B}.
		/// </summary>
		public HashSet<string> GetLpKeys()
		{
			HashSet<string> lpKeys = new HashSet<string>();
			
			foreach(DesignSymbolFolderForConvert folder in this.folders.Values)
				foreach(DesignSymbolItemForConvert item in folder)
				{
					if (string.IsNullOrEmpty(item.Lp_Key))
						continue;
					if (!lpKeys.Contains(item.Lp_Key))
						lpKeys.Add(item.Lp_Key);
				}
			
			GC.KeepAlive(this);
			return(lpKeys);
		}

		/// <summary>
		/// Copies part references from the same folder of another table into this one. For each
		/// item of the new folder, the first old item with an equal ItemID is updated only if the
		/// new item has a real RefPartsID (non-null and not IsDummy) and the old one has none (null
		/// or IsDummy). In that case RefPartsID and Parameters are replaced by clones and
		/// RotateMatrix by the new item's value. Old items that already hold a real reference keep
		/// it, new items without an old counterpart are not added, and nothing happens if either
		/// table lacks the folder.
		/// </summary>
		private void OverwriteRefParts(string folderID, DesignSymbolTableForConvert newDesignSymbolTable)
		{
			int i, j;
			DesignSymbolFolderForConvert newFolder, oldFolder;
			DesignSymbolItemForConvert newItem, oldItem;
			Matrix matrix;
			bool hasKey;

			bool bResult = newDesignSymbolTable.folders.ContainsKey(folderID);
			GC.KeepAlive(newDesignSymbolTable);
			if (bResult)
			{
				newFolder = newDesignSymbolTable.folders[folderID];
				GC.KeepAlive(newDesignSymbolTable);
				hasKey = this.folders.ContainsKey(folderID);
				GC.KeepAlive(this);
				if (hasKey)
				{
					oldFolder = this.folders[folderID];
					GC.KeepAlive(this);
					// The nested scan costs up to n times m ItemID comparisons for n new and m old
					// items.
					for(i = 0; i < newFolder.ItemCount; ++i)
					{
						newItem = (DesignSymbolItemForConvert)newFolder[i];
						for(j = 0; j < oldFolder.ItemCount; ++j)
						{
							oldItem = (DesignSymbolItemForConvert)oldFolder[j];
							if (newItem.ItemID == oldItem.ItemID)
							{
								if (newItem.RefPartsID != null && !newItem.RefPartsID.IsDummy())
								{
									if (oldItem.RefPartsID == null || oldItem.RefPartsID.IsDummy())
									{
										if (newItem.RefPartsID != null)
											oldItem.RefPartsID = (PartsID)newItem.RefPartsID.Clone();
										else
											oldItem.RefPartsID = null;
										// Parameters are replaced as a whole, and a null on the
										// new side clears the old item's parameters.
										if (newItem.Parameters != null)
											oldItem.Parameters = newItem.Parameters.Clone();
										else
											oldItem.Parameters = null;
										matrix = newItem.RotateMatrix;
										oldItem.RotateMatrix = matrix;
									}
								}
								// Only the first old item with the matching ItemID is considered,
								// even if the same ID occurs again later in the folder.
								break;
							}
						}
					}
					GC.KeepAlive(this);
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Works like OverwriteRefParts but without conditions. Every old item whose ItemID matches
		/// a new item gets the new item's RefSymbolID (a clone, or null when the new side has none)
		/// and its RotateMatrix, and then loses its image. Folders present in only one table are
		/// left alone, and unmatched items are neither added nor removed.
		/// </summary>
		private void OverwriteRefSymbols(string folderID, DesignSymbolTableForConvert newDesignSymbolTable)
		{
			int i, j;
			DesignSymbolFolderForConvert newFolder, oldFolder;
			DesignSymbolItemForConvert newItem, oldItem;
			Matrix matrix;
			bool hasKey;

			bool bResult = newDesignSymbolTable.folders.ContainsKey(folderID);
			GC.KeepAlive(newDesignSymbolTable);
			if (bResult)
			{
				newFolder = newDesignSymbolTable.folders[folderID];
				GC.KeepAlive(newDesignSymbolTable);
				hasKey = this.folders.ContainsKey(folderID);
				GC.KeepAlive(this);
				if (hasKey)
				{
					oldFolder = this.folders[folderID];
					GC.KeepAlive(this);
					for(i = 0; i < newFolder.ItemCount; ++i)
					{
						newItem = (DesignSymbolItemForConvert)newFolder[i];
						for(j = 0; j < oldFolder.ItemCount; ++j)
						{
							oldItem = (DesignSymbolItemForConvert)oldFolder[j];
							if (newItem.ItemID == oldItem.ItemID)
							{
								if (newItem.RefSymbolID != null)
									oldItem.RefSymbolID = (PartsID)newItem.RefSymbolID.Clone();
								else
									oldItem.RefSymbolID = null;
								matrix = newItem.RotateMatrix;
								oldItem.RotateMatrix = matrix;
								// The image is cleared after the symbol and rotation change, so no
								// image made before the update stays on the item.
								oldItem.DeleteImage();
								break;
							}
						}
					}
					GC.KeepAlive(this);
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Copies items that exist in the new table's folder but not in this one's, optionally
		/// restricted to the ItemIDs in newNames, where null means all. The destination folder is
		/// created here when absent. Each added item is a fresh DesignSymbolItemForConvert filled
		/// by Copy and placed right after the old position of the item that preceded it in the new
		/// folder. It is appended instead when that predecessor is missing, is the last old item,
		/// or does not exist.
		/// </summary>
		private void AddNewItems(string folderID, DesignSymbolTableForConvert newDesignSymbolTable, string[] newNames)
		{
			int i, j;
			DesignSymbolFolderForConvert newFolder, oldFolder;
			DesignSymbolItemForConvert newItem, oldItem, foundNewItem;
			bool hasKey;
			int index;
			bool exists;

			bool bResult = newDesignSymbolTable.folders.ContainsKey(folderID);
			GC.KeepAlive(newDesignSymbolTable);
			if (bResult)
			{
				newFolder = newDesignSymbolTable.folders[folderID];
				GC.KeepAlive(newDesignSymbolTable);
				// foundNames stays null when newNames is null, and the filter below reads that as
				// no restriction; an empty array instead allows nothing.
				List<string> foundNames = null;
				if (newNames != null)
				{
					foundNames = new List<string>();
					for(i = 0; i < newNames.Length; ++i)
					{
						foundNames.Add(newNames[i]);
					}
				}
				hasKey = this.folders.ContainsKey(folderID);
				GC.KeepAlive(this);
				if (hasKey)
				{
					oldFolder = this.folders[folderID];
					GC.KeepAlive(this);
				}
				else
				{
					// A missing destination folder is created and registered before the loop, so
					// it stays in this table even if every new item is filtered out.
					oldFolder = new DesignSymbolFolderForConvert();
					oldFolder.FolderFullID = folderID;
					this.folders[folderID] = oldFolder;
				}
				// foundNewItem is the previous item of the new folder, whether or not that item
				// was added, and it anchors where the next missing item goes.
				foundNewItem = null;
				for(i = 0; i < newFolder.ItemCount; ++i)
				{
					index = -1;
					exists = false;
					newItem = (DesignSymbolItemForConvert)newFolder[i];
					for(j = 0; j < oldFolder.ItemCount; ++j)
					{
						oldItem = (DesignSymbolItemForConvert)oldFolder[j];
						// index ends at the last scanned old position holding the predecessor's
						// ItemID. The scan stops early only at the new item's own match, and then
						// nothing is inserted.
						if (foundNewItem != null)
						{
							if (foundNewItem.ItemID == oldItem.ItemID)
							{
								index = j;
							}
						}
						if (newItem.ItemID == oldItem.ItemID)
						{
							exists = true;
							break;
						}
					}
					// Worked example: old [A,B,C], new [A,X,B,Y]. X follows A, which is found at
					// 0, and 0 < 2, so X is inserted at 1, giving [A,X,B,C]. Y follows B, now at
					// 2, and 2 < 3, so Y is inserted at 3, giving [A,X,B,Y,C].
					if (!exists && (foundNames == null || foundNames.Contains(newItem.ItemID)))
					{
					
						// When the predecessor is the last old item, index + 1 would equal
						// ItemCount; the else branch appends instead, which yields the same
						// position.
						if (index>=0 && index < oldFolder.ItemCount-1)
						{
							DesignSymbolItemForConvert newItem2 = new DesignSymbolItemForConvert();
							newItem2.Copy(newItem);
							oldFolder.Insert(index + 1, newItem2);
					}
					else
					{
							DesignSymbolItemForConvert newItem2 = new DesignSymbolItemForConvert();
							newItem2.Copy(newItem);
							oldFolder.Add(newItem2);
						}
					}
					// Set for every new item, so existing or filtered items still serve as anchors
					// for the next one.
					foundNewItem = newItem;
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Copies one item, found by ItemID in the source table, into this table. The folder ID is
		/// first mapped through PartsID.GetPartsIDByLanguage, and the mapped ID names both the
		/// source folder and the destination folder, which is created if absent. With
		/// overwritePriority, an existing item with the same ID is overwritten in place by Copy and
		/// nothing is inserted. Otherwise a new copy is inserted right after the item whose ID is
		/// beforeItemID, or appended when beforeItemID is empty or not found, so an existing item
		/// with that ID stays beside the new one.
		/// </summary>
		private void AddFrom(DesignSymbolTableForConvert source, string folderID, string itemID, string beforeItemID, bool overwritePriority)
		{
			int i;
			string srcFolderID;
			DesignSymbolFolderForConvert folder;
			DesignSymbolFolderForConvert srcFolder;
			DesignSymbolItemForConvert srcItem, srcItem2;
			int index;
			DesignSymbolItemForConvert item;
			// The folderID argument itself is never used as a key; only its language-mapped
			// FolderFullID is.
			PartsID id = new PartsID(folderID);
			PartsID languageID = id.GetPartsIDByLanguage();
			srcFolderID = languageID.FolderFullID;
			
			bool bResult = source.folders.ContainsKey(srcFolderID);
			GC.KeepAlive(source);
			if (!bResult)
			{
				
				GC.KeepAlive(this);
			}
			else
			{
				srcFolder = source.folders[srcFolderID];
				GC.KeepAlive(source);
				srcItem = null;
				// Only the first source item with the ID is used. A missing source folder or item
				// makes the call a no-op, and the destination folder is not created in that case.
				for(i = 0; i < srcFolder.ItemCount; ++i)
				{
					srcItem2 = (DesignSymbolItemForConvert)srcFolder[i];
					if (srcItem2.ItemID == itemID)
					{
						srcItem = srcItem2;
						break;
					}
				}
				if (srcItem == null)
				{
					
					GC.KeepAlive(this);
				}
				else
				{
					bResult = this.folders.ContainsKey(srcFolderID);
					GC.KeepAlive(this);
					if (bResult)
					{
						folder = this.folders[srcFolderID];
						GC.KeepAlive(this);
					}
					else
					{
						folder = new DesignSymbolFolderForConvert();
						folder.FolderFullID = srcFolderID;
						this.Add(folder);
					}
					if (overwritePriority)
					{
						for(i = 0; i < folder.ItemCount; ++i)
						{
							item = (DesignSymbolItemForConvert)folder[i];
							if (item.ItemID == itemID)
							{
								item.Copy(srcItem);
								// Returning here skips the insertion below, and only the first
								// item with the ID is overwritten.
								return;
							}
						}
					}
					// Example: destination [P,Q,R] with beforeItemID Q. Q is at 1, so the copy
					// goes in at 2, giving [P,Q,new,R]. With beforeItemID empty or absent, index
					// stays 3 and the copy is appended.
					index = folder.ItemCount;
					if (!string.IsNullOrEmpty(beforeItemID))
					{
						for(i = 0; i < folder.ItemCount; ++i)
							if (folder[i].ItemID == beforeItemID)
							{
								index = i + 1;
								break;
							}
					}
					item = new DesignSymbolItemForConvert();
					item.Copy(srcItem);
					folder.Insert(index, item);
					
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Insert-only form that never overwrites an existing item with the same ID.
		/// </summary>
		private void AddFrom(DesignSymbolTableForConvert source, string folderID, string itemID, string beforeItemID)
		{
			this.AddFrom(source, folderID, itemID, beforeItemID, false);
		}

		/// <summary>
		/// Copies an image rather than an item. The source item must match itemID, have a
		/// RefSymbolID equal to symbolID, and carry an Image. The image is cloned into the first
		/// destination item with the same ItemID and an equal RefSymbolID, with folder IDs
		/// language-mapped as in AddFrom. A missing destination folder is created empty, so no item
		/// receives the image, but the empty folder stays in this table.
		/// </summary>
		private void AddFromImageCopy2021(DesignSymbolTableForConvert source, string folderID, string itemID, PartsID symbolID)
		{
			int i;
			string srcFolderID;
			DesignSymbolFolderForConvert folder;
			DesignSymbolFolderForConvert srcFolder;
			DesignSymbolItemForConvert srcItem, srcItem2;
			int index;
			DesignSymbolItemForConvert item;
			PartsID id = new PartsID(folderID);
			PartsID languageID = id.GetPartsIDByLanguage();
			srcFolderID = languageID.FolderFullID;
			
			bool bResult = source.folders.ContainsKey(srcFolderID);
			GC.KeepAlive(source);
			if (!bResult)
			{
				
				GC.KeepAlive(this);
			}
			else
			{
				srcFolder = source.folders[srcFolderID];
				GC.KeepAlive(source);
				srcItem = null;
				for(i = 0; i < srcFolder.ItemCount; ++i)
				{
					srcItem2 = (DesignSymbolItemForConvert)srcFolder[i];
					// All three conditions must hold; an item with the right ID but no image is
					// passed over and the search goes on.
					if (srcItem2.ItemID == itemID && srcItem2.RefSymbolID.IsEqual(symbolID) && srcItem2.Image != null)
					{
						srcItem = srcItem2;
						break;
					}
				}
				if (srcItem == null)
				{
					
					GC.KeepAlive(this);
				}
				else
				{
					bResult = this.folders.ContainsKey(srcFolderID);
					GC.KeepAlive(this);
					if (bResult)
					{
						folder = this.folders[srcFolderID];
						GC.KeepAlive(this);
					}
					else
					{
						folder = new DesignSymbolFolderForConvert();
						folder.FolderFullID = srcFolderID;
						this.Add(folder);
					}
					// Only the first destination item matching both ID and symbol receives the
					// image.
					for(i = 0; i < folder.ItemCount; ++i)
					{
						item = (DesignSymbolItemForConvert)folder[i];
						if (item.ItemID == itemID && item.RefSymbolID.IsEqual(symbolID))
						{
							// Image.Clone gives the destination its own Image object, so disposing
							// either item's image leaves the other intact.
							item.Image = (Image)srcItem.Image.Clone();
							break;
						}
					}
					
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// Rebuilds a dash-separated sheet ID with its third segment replaced by 07. For example,
		/// A-B-C-D becomes A-B-07-D, while an ID with fewer than three segments, such as A-B, comes
		/// back unchanged.
		/// </summary>
		private static string GetConvertSystemSymbolSheetID(string sourceSheetID)
		{
			string result = "";
			string[] mp_split = sourceSheetID.Split('-');
			for(int index = 0; index < mp_split.Length;++index)
			{
				// A dash is written before each segment once something has been appended, which
				// rejoins the split parts.
				if(!string.IsNullOrEmpty(result))
					result += "-";

				if(index == 2)
				{
					result += "07";
				}
				else
				{
					result += mp_split[index];
				}
			}
			return result;
		}


		/// <summary>
		/// Copies a user icon pair, &lt;iconID&gt;.png and &lt;iconID&gt;_s.png, from iconPathSrc
		/// into the sharing or local user design-symbol icon folder, overwriting existing files.
		/// Each file is copied only if it exists, so a missing small icon does not stop the large
		/// one. Paths are joined by plain concatenation, so both folders must end with a separator,
		/// as the Icon\\ folder passed by the caller does.
		/// </summary>
		private static void CopyCommonDataFilesFrom2022_ConvertUserDesignSymbol_CopyIcon(string iconID, string iconPathSrc, bool isSharing)
		{
			if(!string.IsNullOrEmpty(iconID))
			{
				string fullPathDesignSymbolIconUser;
				// isSharing selects the sharing settings icon folder instead of the local user
				// one, matching the source parts folder the caller chose with the same flag.
				if(isSharing)
					fullPathDesignSymbolIconUser = ValleLia.Application.SharingSettings.FullPathDesignSymbolIcon;
				else
					fullPathDesignSymbolIconUser = ValleLia.Application.Directories.Parts.CommonUserDesignSymbolIcon;

				{
					string fileName = iconID + ".png";
					if(File.Exists(iconPathSrc + fileName))
					{
						File.Copy(iconPathSrc + fileName, fullPathDesignSymbolIconUser + fileName, true);
					}
				}
				{
					string fileName = iconID + "_s.png";
					if(File.Exists(iconPathSrc + fileName))
					{
						File.Copy(iconPathSrc + fileName, fullPathDesignSymbolIconUser + fileName, true);
					}
				}

			}
		}


		/// <summary>
		/// Converts user design symbols into the destination tree. It loads the user tree file from
		/// the sharing or common parts folder and takes its 単線記号[部材] and 電気単線記号[部材] subtrees. Their
		/// second- and third-level nodes are merged under one 単線記号[部材] node of treeFileDst, with
		/// icons copied as it goes. For every tree item of a third-level source node whose folder
		/// exists in the matching user table, each symbol item is converted to a PartsItem, saved,
		/// and listed under the merged node. Subscript values saved for the old item are then
		/// copied to its new full ID.
		/// </summary>
		public static void CopyCommonDataFilesFrom2022_ConvertUserDesignSymbol(SpotPartsTree treeFileDst, bool isSharing, ValleLia.Tools.SettingsProvider convertedPreviousValue, Dictionary<string,string> convertedItemKeyToSymbolPartsFullIDs)
		{
			string srcPath;
			if( isSharing)
				srcPath = ValleLia.Application.SharingSettings.FullPathParts;
			else
				srcPath = ValleLia.Application.Directories.Parts.Common;

			SpotPartsTree treeFileUser;
			{
				
				{
					treeFileUser = new SpotPartsTree();
					// If the file does not load, the lookups below can return null, and a null
					// subtree skips that table's node loop.
					treeFileUser.Load(srcPath + "SpotPartsTreeDesignSymbolUser.xml");//ignore error
				}

				
			}
			{
				// Each entry pairs a user table file, its previous-value file and the source
				// subtree. Their order fixes lpMode, with the piping entry first and the electric
				// entry second.
				Tuple<string,string,SpotPartsTree>[] items = new Tuple<string, string,SpotPartsTree>[2];
				
				{
					string designSymbolTable = "DesignSymbolTableUser.dat";
					string previousValue = "PreviousValue[DesignSymbolCtrl].dat";
					string lpDesignSymbolTreePath = "単線記号[部材]";
					// Looked up by full name; a missing subtree yields null, which later makes
					// this entry skip node merging.
					SpotPartsTree lpTree = treeFileUser.FindTreeByFullName(lpDesignSymbolTreePath);
					items[0] = new Tuple<string, string,SpotPartsTree>(srcPath + designSymbolTable, ValleLia.Application.Directories.Parts.LocalPrevious + previousValue, lpTree);
				}
				{
					string designSymbolTable = "ElectricDesignSymbolTableUser.dat";
					string previousValue = "ElectricPreviousValue[ElectricDesignSymbolCtrl].dat";
					string lpDesignSymbolTreePath = "電気単線記号[部材]";
					SpotPartsTree lpTree = treeFileUser.FindTreeByFullName(lpDesignSymbolTreePath);
					items[1] = new Tuple<string, string,SpotPartsTree>(srcPath + designSymbolTable, ValleLia.Application.Directories.Parts.LocalPrevious + previousValue, lpTree);
				}
				SpotPartsTree cmdTree;
				{
					// Both piping and electric user nodes are merged under this one root of
					// treeFileDst. If the root can be neither found nor added, nothing is
					// converted.
					string cmdKey = "単線記号[部材]";
					cmdTree = treeFileDst.FindTreeByName(cmdKey);
					if(cmdTree == null)
					{
						cmdTree = treeFileDst.AddByName(cmdKey);
						
						if(cmdTree == null)
							return;
					}
				}

				// A single PartsSheets with the sharing or local user file type is shared by every
				// converted item of both tables.
				PartsSheets miniSheets = new PartsSheets();
				if(isSharing)
				{
					miniSheets.FileType = PartsSheetFileTypes.AdditionalUserSharingSheets;
				}
				else
				{
					miniSheets.FileType = PartsSheetFileTypes.AdditionalUserSheets;
				}

				int lpMode = 0;
				// Each pass loads a fresh table, so the piping and electric tables never share
				// folders.
				foreach(var xItem in items)
				{
					DesignSymbolTableForConvert userTable = new DesignSymbolTableForConvert();
					
					// A table that fails to load is skipped, but lpMode still advances below, so
					// the electric entry keeps the electric sheet folder.
					if(userTable.Load(xItem.Item1, ValleLia.Application.Directories.Parts.ProgramDefault, srcPath,false,false))
					{
						PartsSheets Sheets = new PartsSheets();
						string path = srcPath;
						// lpMode 0 selects the piping sheet folder and any other value selects the
						// electric one. lpMode advances once for each table entry.
						if( lpMode == 0 )
							path += "SheetsUserSymbol\\";
						else
							path += "SheetsElectricUserSymbol\\";

						Sheets.SheetFilePath = path;

						Dictionary<string, string> lpNameOfSymbol = new Dictionary<string, string>();
						string previousValuePath = xItem.Item2;
						SettingsProvider oldPreviousValues = null;
						// Previous values are optional; without the file, items are still
						// converted but no subscript values are carried over.
						if(File.Exists(previousValuePath))
						{
							oldPreviousValues = new SettingsProvider();
							FileStream kFileStream = new FileStream(previousValuePath,  FileMode.Open, FileAccess.Read);
							oldPreviousValues.Read(kFileStream);
							kFileStream.Close();
							kFileStream.Dispose();
						}

						// A subtree missing from the user tree file skips node merging and
						// conversion for this table, and the subscript loop below then runs over
						// an empty map.
						if(xItem.Item3 != null)
						foreach(SpotPartsTree itemTree in xItem.Item3)
						{
							// Icons are read from the Icon folder inside the sheet folder chosen
							// by lpMode.
							string out_ImageDir = path + "Icon\\";
							// Second-level nodes merge by name. An existing destination node of
							// the same name is reused and keeps its own IconID; otherwise a copy
							// of the source node is added.
							SpotPartsTree destTree = cmdTree.FindTreeByName(itemTree.Name);
							if(destTree == null)
							{
								destTree = new SpotPartsTree();
								destTree.Copy(itemTree);
								destTree.Name = destTree.Name;
								cmdTree.Add(destTree);
							}
							// The icon copy runs for reused nodes too, using the destination
							// node's IconID.
							CopyCommonDataFilesFrom2022_ConvertUserDesignSymbol_CopyIcon(destTree.IconID, out_ImageDir, isSharing);

							foreach(SpotPartsTree sub1Tree in itemTree)
							{
								SpotPartsTree sub1DestTree = destTree.FindTreeByName(sub1Tree.Name);
								if(sub1DestTree == null)
								{
									sub1DestTree = new SpotPartsTree();
									sub1DestTree.Copy(sub1Tree);
									// Only newly added third-level nodes are marked as
									// DesignSymbolCtrl controls; reused ones keep their settings.
									sub1DestTree.CtrlType = "Ctrl";
									sub1DestTree.CtrlClass = "DesignSymbolCtrl";
									destTree.Add(sub1DestTree);
								}
								CopyCommonDataFilesFrom2022_ConvertUserDesignSymbol_CopyIcon(sub1DestTree.IconID, out_ImageDir, isSharing);

								// Tree items come from the source node, so a source node merged
								// into an existing destination node adds its converted items there
								// as well.
								for(int iTreeItemIndex = 0;iTreeItemIndex < sub1Tree.TreeItemCount; ++iTreeItemIndex)
								{
									string folderID = sub1Tree.get_TreeItem(iTreeItemIndex).FolderFullID;
									// Checked before the indexer, whose getter throws for an
									// absent ID.
									if (!userTable.ContainsKey(folderID))
										continue;
									DesignSymbolFolderForConvert folder = userTable[folderID];
									if(folder == null)
										continue;
									foreach(DesignSymbolItemForConvert item in folder)
									{
										// Items for which the converter returns null get no tree
										// item and no mapping.
										PartsItem convertedItem = item.CreateConvertedSymbolPartsItem(miniSheets, Sheets, false);
										if(convertedItem == null)
											continue;

										SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
										treeItem.ItemType = SpotPartsTreeItem.ItemTypes.User;
										treeItem.PartsID = convertedItem.PartsID;
										// The tree item refers to the converted part by PartsID
										// and is added to the merged destination node, not to the
										// source node.
										sub1DestTree.AddTreeItem(treeItem);

										// The sheet is saved for each converted item, with true
										// here against false in the system conversion.
										convertedItem.ParentSheet.SaveFile(true);
										// Only items with a RefSymbolID enter the old-to-new map
										// and the caller's dictionary. A later item with the same
										// PartsFullID overwrites the earlier mapping.
										if(item.RefSymbolID != null)
										{
											lpNameOfSymbol[item.PartsFullID] = convertedItem.FullID;
											convertedItemKeyToSymbolPartsFullIDs[item.PartsFullID] = convertedItem.FullID;

										}
									}
							}
						}
						}

						if (oldPreviousValues != null)
						{
							foreach (string itemFullID in lpNameOfSymbol.Keys)
							{
								// Example: for old full ID X with a count of 2, the keys
								// SymbolSubscript.X.Count, SymbolSubscript.X.0 and
								// SymbolSubscript.X.1 are rewritten for new full ID Y as
								// Y|SymbolSubscript.Count, .0 and .1. When sharing, Y\\UserSharing
								// comes before the bar.
								string k = "SymbolSubscript." + itemFullID + ".";

								string newItemFullID = lpNameOfSymbol[itemFullID];
								string wk = newItemFullID;
								if (isSharing)
								{
									wk += "\\UserSharing";
								}
								wk +="|SymbolSubscript.";
								int nCount = oldPreviousValues.GetInt32(k+  "Count", 0);
								// A count of zero or a missing count copies nothing, not even the
								// count.
								if (nCount >= 1)
								{
									convertedPreviousValue.SetValue<int>(wk + "Count",  nCount);
									for (int index = 0; index < nCount; ++index)
									{
										string wkValue = "";
										wkValue = oldPreviousValues.GetString(k+index.ToString(), wkValue);
										convertedPreviousValue.SetValue(wk +index.ToString(),  wkValue);
									}
								}
							}
						}
					}
					// Advanced for every entry, whether or not its table loaded.
					++lpMode;
				}
			}
		}

		/// <summary>
		/// Gives a new node icons from the built-in command images. &lt;iconCmdID&gt;.png from the
		/// large and small image folders becomes &lt;userIconID&gt;.png and
		/// &lt;userIconID&gt;_s.png in the local user design-symbol icon folder, overwriting
		/// existing files. An empty ID on either side skips both copies, and each copy runs only if
		/// its source exists.
		/// </summary>
		private static void CopyCommonDataFilesFrom2022_ConvertSystemDesignSymbol_CopyIcon(string iconCmdID, string userIconID)
		{
			if(!string.IsNullOrEmpty(iconCmdID) && !string.IsNullOrEmpty(userIconID))
			{

				{
					string fileName = iconCmdID + ".png";
					if(File.Exists(ValleLia.Application.Directories.LargeImages + fileName))
					{
						File.Copy(ValleLia.Application.Directories.LargeImages + fileName, ValleLia.Application.Directories.Parts.CommonUserDesignSymbolIcon + userIconID + ".png", true);
					}
				}
				{
					// The large and small images share one file name and differ only in folder;
					// the destination tells them apart by the _s suffix.
					string fileName = iconCmdID + ".png";
					if(File.Exists(ValleLia.Application.Directories.SmallImages + fileName))
					{
						File.Copy(ValleLia.Application.Directories.SmallImages + fileName, ValleLia.Application.Directories.Parts.CommonUserDesignSymbolIcon + userIconID + "_s.png", true);
					}
				}
			}
		}
		/// <summary>
		/// Converts the system design symbol tables, piping then electric, into user parts under
		/// treeFileDst. A folder is converted only if its full ID is in the folder-to-path map and
		/// IsNeedConvertSystemDesignSymbolFolder accepts it for needConvertItemKeys. Each item
		/// becomes a PartsItem saved to the common user sheet folder and is listed under the tree
		/// node built for the folder's path. Subscript values saved for the old full ID are copied
		/// to the new one.
		/// </summary>
		public static void CopyCommonDataFilesFrom2022_ConvertSystemDesignSymbol(SpotPartsTree treeFileDst, List<string> needConvertItemKeys, ValleLia.Tools.SettingsProvider convertedPreviousValue, Dictionary<string,string> convertedItemKeyToSymbolPartsFullIDs)
		{
			Dictionary<string, SpotPartsTree> lpCmdTree = null;
			
			// Entry order matters: the piping table comes first, so lpMode 0 pairs it with the
			// piping sheet folder.
			Tuple<string,string>[] items = new Tuple<string,string>[2];
			items[0] = new Tuple<string, string>( ValleLia.Application.Directories.Parts.Common + "DesignSymbolTable.dat" , ValleLia.Application.Directories.Parts.LocalPrevious+"PreviousValue[DesignSymbolCtrl].dat");
			items[1] = new Tuple<string, string>( ValleLia.Application.Directories.Parts.Common + "ElectricDesignSymbolTable.dat" , ValleLia.Application.Directories.Parts.LocalPrevious+"PreviousValue[ElectricDesignSymbolCtrl].dat");

			// Both maps are built once per call and reused for every folder.
			Dictionary<string,string> lpTreePathes = CreateSystemDesignSymbolTreePathOfFolderFullIDs();
			Dictionary<string,string> cdTreeCmdKeys = CreateSystemDesignSymbolCmdKeyOfTreePaths();
			
			{
				lpCmdTree = new Dictionary<string, SpotPartsTree>();
				// The property is read and its value discarded, so only what its getter does
				// matters here.
				_ = ValleLia.Application.SpotPartsTreeUserDesignSymbolLocal;

				// This conversion always uses the local user sheet type; unlike the user
				// conversion, it has no sharing case.
				PartsSheets treeSheets =new PartsSheets();
				treeSheets.FileType = PartsSheetFileTypes.AdditionalUserSheets;

				int lpMode = 0;
				foreach(var xItem in items)
				{
					
					
					DesignSymbolTableForConvert srcTable = new DesignSymbolTableForConvert();
					// lpMode is advanced only inside this branch, after a table has loaded.
					if(srcTable.Load(xItem.Item1,ValleLia.Application.Directories.Parts.ProgramDefault, ValleLia.Application.Directories.Parts.Common, false, false ))
					{
						PartsSheets cmdSheets = new PartsSheets();
						
						{
							// lpMode 0 writes converted sheets to SheetsUserSymbol under the
							// common parts folder, and any other value writes them to
							// SheetsElectricUserSymbol.
							string path = ValleLia.Application.Directories.Parts.Common;
							if( lpMode == 0 )
								path += "SheetsUserSymbol\\";
							else
								path += "SheetsElectricUserSymbol\\";
							cmdSheets.SheetFilePath = path;
						}

						Dictionary<string, string> lpNameOfSymbol = new Dictionary<string, string>();
						string previousValuePath = xItem.Item2;
						SettingsProvider oldPreviousValues = null;
						if(File.Exists(previousValuePath))
						{
							oldPreviousValues = new SettingsProvider();
							FileStream kFileStream = new FileStream(previousValuePath,  FileMode.Open, FileAccess.Read);
							oldPreviousValues.Read(kFileStream);
							kFileStream.Close();
							kFileStream.Dispose();
						}
						
						foreach(DesignSymbolFolderForConvert folder in srcTable.folders.Values)
						{
							string cmdKey;
							// cmdKey holds the tree path from the folder-to-path map, for example
							// 単線記号[部材]\\配管付属品\\弁類 for GUID\\2-07-02-01-001\\100; folders missing
							// from the map are skipped.
							if(!lpTreePathes.TryGetValue(folder.FolderFullID, out cmdKey))
								continue;

							// IsNeedConvertSystemDesignSymbolFolder decides from
							// needConvertItemKeys whether this folder is converted at all; a
							// rejected folder adds no nodes or items.
							if(!folder.IsNeedConvertSystemDesignSymbolFolder(needConvertItemKeys))
								continue;

							
							foreach(DesignSymbolItemForConvert item in folder)
							{
								SpotPartsTree userTree = null;
								// Nodes are built on the first item of a path and cached in
								// lpCmdTree across both tables, so a folder with no items adds no
								// node.
								if(!lpCmdTree.TryGetValue(cmdKey, out userTree))
								{
									userTree = CopyCommonDataFilesFrom2022_ConvertSystemDesignSymbol_AddTree(lpTreePathes, cdTreeCmdKeys, cmdKey, treeFileDst);
									// These properties are set when the node first enters the
									// cache; AddTree may return an existing node, which is then
									// marked as well.
									userTree.CtrlType =  "Ctrl";
									userTree.CtrlClass = "DesignSymbolCtrl";
									lpCmdTree[cmdKey] = userTree;
								}
								if(userTree == null)
									continue;
								// Passed true here, where the user conversion passes false; null
								// results are skipped.
								PartsItem convertedItem = item.CreateConvertedSymbolPartsItem(treeSheets, cmdSheets, true);
								if(convertedItem == null)
								{
									continue;
								}

								SpotPartsTreeItem treeItem = new SpotPartsTreeItem();
								treeItem.ItemType =  SpotPartsTreeItem.ItemTypes.User;
								treeItem.PartsID = convertedItem.PartsID;
								userTree.AddTreeItem(treeItem);

								convertedItem.ParentSheet.SaveFile(false);
								// As in the user conversion, only items with a RefSymbolID are
								// mapped, and a repeated PartsFullID keeps the last mapping.
								if(item.RefSymbolID != null)
								{
									lpNameOfSymbol[item.PartsFullID] = convertedItem.FullID;
									convertedItemKeyToSymbolPartsFullIDs[item.PartsFullID] = convertedItem.FullID;
								}
							}
						}

						// Subscripts are copied only for items with a RefSymbolID, since only
						// those entered lpNameOfSymbol.
						if (oldPreviousValues != null)
						{
							foreach (string itemFullID in lpNameOfSymbol.Keys)
							{
								string k = "SymbolSubscript." + itemFullID + ".";
								// Uses the same key rewrite as the user conversion but without a
								// UserSharing part: SymbolSubscript.X.0 becomes
								// Y|SymbolSubscript.0, and the count is written after the values.
								string wk = lpNameOfSymbol[itemFullID] + "|SymbolSubscript.";
								int nCount = oldPreviousValues.GetInt32(k + "Count", 0);
								if (nCount >= 1)
								{
									for (int index = 0; index < nCount; ++index)
									{
										string wkValue = "";
										wkValue = oldPreviousValues.GetString(k + index.ToString(), wkValue);
										convertedPreviousValue.SetValue(wk + index.ToString(), wkValue);
									}
									convertedPreviousValue.SetValue<int>(wk + "Count", nCount);
								}
							}
						}
						++lpMode;
					}
				}
			}
		}

		
		
		/// <summary>
		/// Finds or creates the node chain for a tree path under treeFileDst and returns the
		/// deepest node. For node names, an electric path's 電気単線記号[部材] root is renamed 単線記号[部材], so
		/// both kinds share one root, while icon lookups still use the original path. Each newly
		/// created node whose original partial path has a command key gets a new icon ID and copies
		/// of that command's images. Nodes that already exist keep their icons.
		/// </summary>
		private static SpotPartsTree CopyCommonDataFilesFrom2022_ConvertSystemDesignSymbol_AddTree(Dictionary<string,string> systemDesignSymbolTreePathOfFolderFullIDs, Dictionary<string,string> systemDesignSymbolCmdKeyOfTreePaths, string fullPath, SpotPartsTree treeFileDst)
		{
			SpotPartsTree currentTree = null;
			string path;
			string iconCmdID = null;


			path = fullPath;
			// An empty or null path yields no node.
			if(string.IsNullOrEmpty(fullPath))
				return null;
			// Example: 電気単線記号[部材]\\照明器具\\LED照明器具 has the root at 0 and its first backslash at 10,
			// so path becomes 単線記号[部材]\\照明器具\\LED照明器具. A piping path has no match, and a bare root
			// without a backslash keeps its name.
			int nPos = fullPath.IndexOf("電気単線記号[部材]");
			if(nPos>=0)
			{
				int nSep = fullPath.IndexOf('\\', nPos);
				if(nSep>=0)
				{
					const String rootName = "単線記号[部材]";
					path = fullPath.Substring(0, nPos) + rootName + fullPath.Substring(nSep);
				}
			}

			// paths and names have equal length, since only the root segment differs and it
			// contains no backslash.
			string[] paths = fullPath.Split('\\');
			string[] names = path.Split('\\');

			SpotPartsTree tree = treeFileDst;
			int nIndex;
			for(nIndex = 0; nIndex < names.Length; ++nIndex)
			{
				string name = names[nIndex];

				// Each level is looked up by name on the node reached so far and added when
				// absent.
				SpotPartsTree sub = tree.FindTreeByName(name);
				if(sub == null)
				{
					sub = tree.AddByName(name);
					

					// current is the original path up to this depth. In the example, depth 0 gives
					// 電気単線記号[部材] and depth 1 gives 電気単線記号[部材]\\照明器具, so electric command keys are
					// found even though the node is named 単線記号[部材]. Whichever path creates the
					// shared root decides its icon.
					string current = "";
					for(int sp = 0; sp <= nIndex; ++sp)
					{
						if(paths.Length == 0)
							break;
						if(!string.IsNullOrEmpty(current))
						{
							current +="\\";
						}
						current += paths[sp];

					}

					iconCmdID = null;
					// Only a hit in the command-key map gives the new node an icon; a created node
					// whose path has no key keeps whatever IconID it was created with.
					if(systemDesignSymbolCmdKeyOfTreePaths.TryGetValue(current, out iconCmdID))
					{

						// Each created node asks GUID.NewID for its own icon ID, so nodes sharing
						// a command key get separate icon files.
						string iconID = ValleLia.Math.GUID.NewID;
						
						CopyCommonDataFilesFrom2022_ConvertSystemDesignSymbol_CopyIcon(iconCmdID, iconID);
						sub.IconID = iconID;

					}
				}
				// The loop descends one level per name, so the node returned is the one for the
				// last segment.
				tree = sub;
			}
			return(tree);
		}

		/// <summary>
		/// Releases item images only when called from Dispose(); with false, nothing is done.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.DeleteImage();
		}

		/// <summary>
		/// Deletes the held images and suppresses finalization; the folders themselves stay in the
		/// map.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}



}
