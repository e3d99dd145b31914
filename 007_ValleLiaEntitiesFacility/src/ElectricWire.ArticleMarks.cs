/*
 * Manages the annotation marks attached to an electric wire, together with its hidden-line
 * crossing items and its end linkages to symbols. Each mark in articleMarkItems has a unique short
 * ID, a position along the wire as a 0–1 fraction of its length, and per-viewport dictionaries for
 * text scale, subscript scale and subscript offset; a missing scale entry reads as 1.0. The
 * property-panel helpers turn a percent string into those dictionaries for CurrentViewport. Every
 * mutating method except RemoveAllArticleMark calls Backup before changing a mark.
 * BackupArticleMarkPoints records each mark's world point and segment, and ReNewArticleMarkPoints
 * maps such a record back onto the wire's current points.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Shading;

using System.Windows.Forms;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 電線
	/// </summary>
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale ,IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
        /// <summary>
        /// 注記表示スケール書式設定文字列を元に設定値のコレクションから現在の設定値を取得する
        /// </summary>
        /// <returns>現在の設定値</returns>
        string GetArticleMarkScaleByProperty()
        {
            // With no active viewport there is no per-viewport value to show, so the result is an
            // empty string, the same value returned below when the marks disagree.
            if (CurrentViewportID == 0)
            {
                return "";
            }

            // The suffix comes from the "PercentFormat" entry of the "FormatUnit" value list and
            // follows a space, so a ratio of 0.5 is shown as 50, a space and the suffix.
            ValueList formatUnit = Application.ValueLists["FormatUnit"];
            string percentFormat = formatUnit.get_ValueOfName("PercentFormat");

            //検索する注記はなくなる場合は、「100％」を返す
            if (GetArticleMarkCount() == 0)
            {
                // With no marks the default ratio 1.0 is reported, which is shown as 100 followed
                // by the suffix.
                return StringConvert.ToDouble("1") * 100 + " " + percentFormat;
            }

            string scale = "";
            // A mark with no entry for this viewport counts as 1.0. The values are compared as
            // strings: if all marks agree, the common value is shown, and the first mismatch
            // returns an empty string. For example, scales 0.5 and 0.5 give 50, while 0.5 and 1.0
            // give an empty string.
            foreach (ArticleMarkItem archMarkItem in articleMarkItems)
            {
                double s = 1.0;
                if (archMarkItem.Scales.ContainsKey(CurrentViewportID))
                {
                    s = archMarkItem.Scales[CurrentViewportID];
                }
                if (string.IsNullOrEmpty(scale) == true)
                {
                    scale = s.ToString();
                }
                else
                if (scale != s.ToString())
                {
                    return "";
                }
            }

            return (StringConvert.ToDouble(scale) * 100) + " " + percentFormat;
        }


        /// <summary>
        /// 注記表示スケール書式設定文字列を元に設定値のコレクションに設定値を更新する
        /// </summary>
        /// <param name="scale">注記表示スケール書式設定文字列</param>
        void SetArticleMarkScaleByProperty(string scale)
        {
            // Calls with no active viewport, an empty input or no marks return before any Backup,
            // so none of them changes a dictionary.
            if (CurrentViewportID == 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(scale) == true)
            {
                return;
            }
            
            if (GetArticleMarkCount() == 0)
            {
                return;
            }

            //尺度は「%」を取る
            ValueList formatUnit = Application.ValueLists["FormatUnit"];
            string sPercentFormat = formatUnit.get_ValueOfName("PercentFormat");
            if (scale.Contains(sPercentFormat) == true)
            {
                scale = scale.Substring(0, scale.IndexOf(sPercentFormat));
                scale = scale.Replace(sPercentFormat, "");
            }
            scale = scale.Replace(" ", "");

            //和尺度を求める（割合）
            double fUiScale = StringConvert.ToDouble(scale) / 100;

            // For each mark the old scale s is read before SetArticleMarkScale overwrites it. The
            // subscript is then multiplied by s and divided by the new ratio, which keeps the
            // product of subscript and scale unchanged. Example: old scale 1.0, subscript 1.0,
            // input 50 → subscript 1.0 × 1.0 / 0.5 = 2.0, and the product stays 2.0 × 0.5 = 1.0.
            foreach (ArticleMarkItem archMarkItem in articleMarkItems)
            {
                double s = 1.0;
                if (archMarkItem.Scales.ContainsKey(CurrentViewportID))
                {
                    s = archMarkItem.Scales[CurrentViewportID];
                }

                SetArticleMarkScale(CurrentViewport, archMarkItem.ID, fUiScale);

                //新しな尺度を計算
                double subScale = 1.0;
                if (archMarkItem.SubscriptScales.ContainsKey(CurrentViewportID))
                {
                    subScale = archMarkItem.SubscriptScales[CurrentViewportID];
                }
                // A non-positive old scale is left out of the product, and a non-positive new
                // ratio is never divided by, so an input of 0 does not divide by zero.
                if (s > 0)
                {
                    subScale = subScale * s;
                }
                if (fUiScale > 0)
                {
                    subScale = subScale / fUiScale;
                }
                
                SetArticleMarkSubscriptScale(CurrentViewport, archMarkItem.ID, subScale);
            }
        }


        /// <summary>
        /// 注記文字列を大きさの％表示取得
        /// </summary>
        /// <returns></returns>
        string GetArticleMarkSubscriptScaleByProperty()
        {
            // Uses the same guards and default as the scale getter: no viewport gives an empty
            // string, and no marks give 100 with the suffix.
            if (CurrentViewportID == 0)
            {
                return "";
            }

            //検索する注記はなくなる場合は、「100％」を返す
            ValueList formatUnit = Application.ValueLists["FormatUnit"];
            string percentFormat = formatUnit.get_ValueOfName("PercentFormat");
            if (GetArticleMarkCount() == 0)
            {
                return StringConvert.ToDouble("1") * 100 + " " + percentFormat;
            }

            string scale = "";
            // The value compared here is the effective text size, subscript × scale, each taken as
            // 1.0 when the viewport has no entry. For example, scale 0.5 and subscript 2.0 give
            // 1.0, shown as 100. Any mark whose value differs as a string makes the result empty.
            foreach (ArticleMarkItem archMarkItem in articleMarkItems)
            {
                double s = 1.0;
                if (archMarkItem.Scales.ContainsKey(CurrentViewportID))
                {
                    s = archMarkItem.Scales[CurrentViewportID];
                }

                //含めて後尺度を求める
                double subScale = 1.0;
                if (archMarkItem.SubscriptScales.ContainsKey(CurrentViewportID))
                {
                    subScale = archMarkItem.SubscriptScales[CurrentViewportID];
                }
                if (s > 0)
                {
                    subScale = subScale * s;
                }


                //すべてのリストの注記は同じ場合は、表示結果リスト中で指定した大きさを戻す
                if (string.IsNullOrEmpty(scale) == true)
                {
                    scale = subScale.ToString();
                }
                else
                    if (scale != subScale.ToString())
                    {
                        return "";
                    }
            }

            return (StringConvert.ToDouble(scale) * 100) + " " + percentFormat;
        }


        /// <summary>
        /// 入力した注記大きさを代理店のリストへ書き込む
        /// </summary>
        /// <param name="subscriptScale"></param>
        void SetArticleMarkSubscriptScaleByProperty(string subscriptScale)
        {
            // Returns without a Backup or any change when there is no active viewport, the input
            // is empty or the wire has no marks.
            if (CurrentViewportID == 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(subscriptScale) == true)
            {
                return;
            }

            if (GetArticleMarkCount() == 0)
            {
                return;
            }

            //尺度は「%」を取る
            ValueList formatUnit = Application.ValueLists["FormatUnit"];
            string sPercentFormat = formatUnit.get_ValueOfName("PercentFormat");
            if (subscriptScale.Contains(sPercentFormat) == true)
            {
                subscriptScale = subscriptScale.Substring(0, subscriptScale.IndexOf(sPercentFormat));
                subscriptScale = subscriptScale.Replace(sPercentFormat, "");
            }
            subscriptScale = subscriptScale.Replace(" ", "");

            double fUiScale = StringConvert.ToDouble(subscriptScale) / 100;
            // The entered ratio is the wanted effective size, so the stored subscript is the ratio
            // divided by the mark's scale. With scale 0.5 and input 100, the stored subscript is
            // 1.0 / 0.5 = 2.0, and GetArticleMarkSubscriptScaleByProperty reads back 2.0 × 0.5 =
            // 1.0. A non-positive scale stores the ratio as it is.
            foreach (ArticleMarkItem archMarkItem in articleMarkItems)
            {
                //尺度
                double s = 1.0;
                if (archMarkItem.Scales.ContainsKey(CurrentViewportID))
                {
                    s = archMarkItem.Scales[CurrentViewportID];
                }


                //尺度の和を求める
                double subScale = fUiScale;
                if (s > 0)
                {
                    subScale = fUiScale / s;
                }
                
                SetArticleMarkSubscriptScale(CurrentViewport, archMarkItem.ID, subScale);
            }
        }

        /// <summary>
        /// 注記の個数を取得
        /// </summary>
        /// <returns></returns>
        public int GetArticleMarkCount()
        {
            int nIDCount = articleMarkItems.Count;

            return nIDCount;
        }

        /// <summary>
        /// 注記のIDリストを取得（配列に含める）
        /// </summary>
        /// <returns></returns>
        public short[] GetArticleMarkIDs()
        {
            int i;
            // IDs are copied in list order, the same order that GetArticleMarkIDList returns.
            short[] IDs = new short[articleMarkItems.Count];

            //---------------------------------------
            //注記数のリスト中のIDを取る
            i = 0;
            foreach (ArticleMarkItem item in articleMarkItems)
            {
                IDs[i] = item.ID;
                i++;
            }

            return IDs;
        }

        /// <summary>
        /// 注記のIDリストを取得（リストに含める）
        /// </summary>
        /// <returns></returns>
        public List<short> GetArticleMarkIDList()
        {
            List<short> IDs = new List<short>();

            foreach (ArticleMarkItem item in articleMarkItems)
            {
                IDs.Add(item.ID);
            }

            return IDs;
        }

        /// <summary>
        /// 最も近い注記オフセットのポイント
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <returns></returns>
        public Point GetArticleMarkPoint(IDrawingSurface drawingSurface, short id, ref Point vector, ref Point normal, ref bool isOnLine)
        {
            //---------------------------------------
            //注記IDからリストの番号を検索
            ArticleMarkItem archMarkItem = GetArticleMarkItem(id);

            // An unknown ID returns Point.Empty and leaves vector, normal and isOnLine as the
            // caller passed them.
            if (archMarkItem == null)
            {
                return Point.Empty;
            }

            //---------------------------------------
            //注記のポイントを求める
            int lineNo = 0;
            // The mark's 0–1 position is turned into a point on the wire for this surface. The
            // helper also fills the direction vector, the segment index (discarded here) and
            // whether the point lies on the line.
            Point point = PointsLerpToOtherOnLinePoint(drawingSurface, archMarkItem.Position, false, true, ref vector, ref lineNo, ref isOnLine);
            
            //法線ベクトルを得る
            Viewport   otherPositionSurface = drawingSurface as Viewport ;
            // The normal is the viewport's when the surface is a Viewport and the wire's own
            // Normal otherwise. GetArticleMarkVector then adjusts the vector and the normal in
            // place.
            if (otherPositionSurface != null)
            {
                normal = otherPositionSurface.Normal ;
            }
            else
            {
                normal = Normal ;
            }

            //注記属性の向きを変更する
            GetArticleMarkVector(drawingSurface, ref vector, ref normal);

            return point;
        }
        /// <summary>
        /// Overload for callers that need only the point. The vector, normal and on-line flag start
        /// at default values and are discarded afterwards.
        /// </summary>
        public Point GetArticleMarkPoint(IDrawingSurface drawingSurface, short id)
        {
            //---------------------------------------
            //注記IDからリストの番号を検索
            bool isOnLine = false;
            Point vector;
            Point normal;
            vector = default(Point);
            normal = default(Point);

            return GetArticleMarkPoint(drawingSurface, id, ref vector, ref normal, ref isOnLine);
        }

        /// <summary>
        /// 注記を任意の点に移動
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="point">点</param>
        public void SetArticleMarkPoint(IDrawingSurface drawingSurface, short id, Point point)
        {
            //---------------------------------------
            //入力図面空間ー＞ワールド空間へ
            double position = 0;
            // The point is projected onto the wire to get a 0–1 position. If the projection fails,
            // the mark keeps the position it already had.
            if (GetRealPointsProjectInterpolater(drawingSurface, point, false, ref position, false) == true)
            {
                this.set_ArticleMarkPosition(id, position);
            }
        }

        /// <summary>
        /// 注記IDから設定値を取得
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="scale">注記指示文字の大きさ設定値</param>
        /// <returns></returns>
        public bool TryGetArticleMarkScale(IDrawingSurface drawingSurface, short id, ref double scale)
        {
            // Scales are keyed by viewport ID, so any surface that is not a Viewport returns
            // false. On false the ref argument is not touched, so the caller's starting value
            // serves as the default.
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {


                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);

                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //現在で図の注記指定文字の大きさを求める
                    if (archMarkItem.Scales != null && archMarkItem.Scales.ContainsKey(otherPositionSurface.ID))
                    {
                        scale = archMarkItem.Scales[otherPositionSurface.ID];
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 注記の指定文字の尺度を設定
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="scale">注記指示文字の大きさ設定値</param>
        public void SetArticleMarkScale(IDrawingSurface drawingSurface, short id, double scale)
        {
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {
                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);
                // Backup runs only once both the Viewport and the mark are found, so a call that
                // changes nothing records no prior state.
                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //前状態を作成
                    Backup();

                    //---------------------------------------
                    //設定を更新
                    if (archMarkItem.Scales == null)
                    {
                        archMarkItem.Scales = new Dictionary<uint, double>();
                    }
                    // The dictionary holds only non-default scales. Setting exactly 1.0 removes
                    // the viewport's entry, any other value is stored, and readers treat a missing
                    // entry as 1.0.
                    if (archMarkItem.Scales.ContainsKey(otherPositionSurface.ID))
                    {
                        if (scale == 1.0)
                        {
                            archMarkItem.Scales.Remove(otherPositionSurface.ID);
                        }
                    }
                    if (scale != 1.0)
                    {
                        archMarkItem.Scales[otherPositionSurface.ID] = scale;
                    }
                }
            }
        }


        /// <summary>
        /// 注記の大きさ設定値
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="scale">注記指示文字の大きさ設定値</param>
        public bool TryGetArticleMarkSubscriptScale(IDrawingSurface drawingSurface, short id, ref double scale)
        {
            // Same lookup rules as TryGetArticleMarkScale, applied to the subscript dictionary.
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {


                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);

                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //現在で図の注記の大きさ設あるかを検索
                    if (archMarkItem.SubscriptScales != null && archMarkItem.SubscriptScales.ContainsKey(otherPositionSurface.ID))
                    {
                        scale = archMarkItem.SubscriptScales[otherPositionSurface.ID];
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// 注記の大きさ設定値
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="scale">注記指示文字の大きさ設定値</param>
        public void SetArticleMarkSubscriptScale(IDrawingSurface drawingSurface, short id, double scale)
        {
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {

                
                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);
                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //前状態を作成
                    Backup();

                    //---------------------------------------
                    //設定を更新
                    if (archMarkItem.SubscriptScales == null)
                    {
                        archMarkItem.SubscriptScales = new Dictionary<uint, double>();
                    }
                    // Unlike the text scale, a subscript of exactly 1.0 is removed only when the
                    // mark has no text-scale entry for this viewport. While a scale entry exists,
                    // the subscript is stored even at 1.0.
                    if (archMarkItem.SubscriptScales.ContainsKey(otherPositionSurface.ID))
                    {
                        if (scale == 1.0 && !archMarkItem.Scales.ContainsKey(otherPositionSurface.ID))
                        {
                            archMarkItem.SubscriptScales.Remove(otherPositionSurface.ID);
                        }
                    }
                    if (scale != 1.0 || archMarkItem.Scales.ContainsKey(otherPositionSurface.ID))
                    {
                        archMarkItem.SubscriptScales[otherPositionSurface.ID] = scale;
                    }
                }
            }
        }
        /// <summary>
        /// 注記IDからオフセット位置を取得
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="offset">注記のオフセット位置</param>
        /// <returns></returns>
        public bool TryGetArticleMarkSubscriptOffset(IDrawingSurface drawingSurface, short id, ref Point offset)
        {
            // Returns false for non-Viewport surfaces, unknown IDs and viewports with no stored
            // offset. GetArticleMarkSubscriptTextCenterPoints uses that false result to fall back
            // to the text rectangle's centre.
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {


                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);

                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //現在で図の注記のオフセット位置の有無を判別
                    if (archMarkItem.SubscriptOffsets != null && archMarkItem.SubscriptOffsets.ContainsKey(otherPositionSurface.ID))
                    {
                        offset = archMarkItem.SubscriptOffsets[otherPositionSurface.ID];
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// 注記のオフセット位置を設定
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <param name="id">注記ID</param>
        /// <param name="offset">注記のオフセット位置</param>
        public void SetArticleMarkSubscriptOffset(IDrawingSurface drawingSurface, short id, Point offset)
        {
            Viewport otherPositionSurface = drawingSurface as Viewport;
            if (otherPositionSurface != null)
            {

                
                //---------------------------------------
                //注記IDからリストの番号を検索
                ArticleMarkItem archMarkItem = GetArticleMarkItem(id);
                if (archMarkItem != null)
                {
                    //---------------------------------------
                    //前状態を作成
                    Backup();

                    //---------------------------------------
                    //設定を更新
                    if (archMarkItem.SubscriptOffsets == null)
                    {
                        archMarkItem.SubscriptOffsets = new Dictionary<uint, Point>();
                    }
                    // Offsets have no default-removal rule: every value is stored or overwritten
                    // under the viewport ID.
                    archMarkItem.SubscriptOffsets[otherPositionSurface.ID] = offset;
                }
            }
        }


        /// <summary>
        /// Clears the subscript offsets for every viewport at once by replacing the dictionary
        /// after a Backup. An unknown ID does nothing.
        /// </summary>
        public void RemoveArticleMarkSubscriptOffset(short id)
        {
            //---------------------------------------
            //注記IDからリストの番号を検索
            ArticleMarkItem archMarkItem = GetArticleMarkItem(id);
            
            if (archMarkItem != null)
            {
                //---------------------------------------
                //前状態を作成
                Backup();
                
                //---------------------------------------
                //設定を更新
                archMarkItem.SubscriptOffsets = new Dictionary<uint, Point>();
            }
        }

        /// <summary>
        /// 注記画像の中心を辞書で取得
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <returns></returns>
        public Dictionary<short, Point> GetArticleMarkSubscriptTextCenterPoints(IDrawingSurface drawingSurface)
        {
            // The result has one entry for each mark text that GetPrimitives_ArticleMarks places
            // in the cache, so a mark that yields no text gets no entry.
            Dictionary<short, Point> hitPoints = new Dictionary<short, Point>();
            //---------------------------------------
            //図面スケールを表示スケールに変更
            double drawingScale = 1.0;
            if (drawingSurface != null)
            {
                // The display scale is the inverse of the surface's transform scale, so
                // TransformScale 2 gives 0.5. A null surface uses 1.0.
                drawingScale = 1 / drawingSurface.TransformScale;
            }
            Dictionary<short, Text> cacheArticleMarkTexts = new Dictionary<short, Text>();
            GetPrimitives_ArticleMarks(drawingSurface, drawingScale, GetArticleMarkIDList(), false, false, cacheArticleMarkTexts);
            Point textCenter;
            foreach (short id in cacheArticleMarkTexts.Keys)
            {
                Point offset = default(Point);
                //---------------------------------------
                //オフセット位置が設定されているか探す
                if (TryGetArticleMarkSubscriptOffset(drawingSurface, id, ref offset) == true)
                {
                    //---------------------------------------
                    //オフセット位置は画像の中心に格納される
                    hitPoints.Add(id, cacheArticleMarkTexts[id].Point);
                }
                else
                {
                    //---------------------------------------
                    //指定文字の長方形を求める
                    Point[] rect = cacheArticleMarkTexts[id].GetEdge(drawingSurface);
                    //注釈画像の対角線から中心を求める
                    textCenter = (rect[0] + rect[2]) * 0.5f;
                    //辞書へ追加
                    hitPoints.Add(id, textCenter);
                }
            }

            return hitPoints;
        }
        
        /// <summary>
        /// 新注記を追加
        /// </summary>
        /// <returns>注記ID</returns>
        public short AddArticleMark()
        {
            //---------------------------------------
            //前状態を作成
            Backup();

            //---------------------------------------
            //新ID番号を発行
            //ID番号は電線全体を通して一意にする
            short id = 1;
            // The smallest unused ID counting up from 1 is issued, so existing IDs 1, 2 and 4 give
            // 3, and IDs freed by RemoveArticleMark are reused.
            if (ContainsArticleMarkID(1))
            {
                do
                {
                    id++;
                }
                while (ContainsArticleMarkID(id));
            }

            //詳細注記情報に注記アイテムを追加
            ArticleMarkItem item = new ArticleMarkItem();
            item.ID = id;  
            // A new mark starts at position 0.5, halfway along the wire's length. It also gets
            // empty per-viewport dictionaries, so the scale and offset setters find them already
            // created.
            item.Position = 0.5f;

            //読み込む時に指示文状態の大きさが設定しないから
            item.Scales = new Dictionary<uint, double>();
            item.SubscriptScales = new Dictionary<uint, double>();
            item.SubscriptOffsets = new Dictionary<uint, Point>();

            //詳細注記情報にリストに追加
            articleMarkItems.Add(item);

            //新ID番号を戻す
            return id;
        }

        /// <summary>
        /// 注記を削除
        /// </summary>
        /// <param name="id">注記ID</param>
        public void RemoveArticleMark(short id)
        {
            //---------------------------------------
            //注記IDから注記アイテムを探す
            ArticleMarkItem archMarkItem = GetArticleMarkItem(id);
            
            // An unknown ID is ignored, and no Backup is taken.
            if (archMarkItem != null)
            {
                //---------------------------------------
                //前状態を作成
                Backup();
                
                //---------------------------------------
                //注記IDを削除
                articleMarkItems.Remove(archMarkItem);
            }
        }
        
        /// <summary>
        /// 全ての注記を削除
        /// </summary>
        public void RemoveAllArticleMark()
        {
            //---------------------------------------
            //前状態を作成
            //アイコンを削除する時に前状態を作成するので、此処で前状態を作成しない。

            //---------------------------------------
            //注記IDを削除
            //すべての詳細で指定文字の情報を消す
            articleMarkItems.Clear();
        }

        /// <summary>
        /// 注記詳細がない場合は指定文を消す
        /// </summary>
        public void RemoveAllArticleMarkIfNoArticleMark()
        {
            // Marks are cleared only when the detail equals a freshly created empty detail. No
            // Backup is taken here because RemoveAllArticleMark takes none.
            if (this.ArticleMarkDetail.Equals(
                ArticleMarkDetail.CreateEmptyMarkDetail()))
            {
                //---------------------------------------
                //注記情報を消去（全ての詳細で）
                this.RemoveAllArticleMark();
            }
        }
        
        /// <summary>
        /// 指示文を設定する
        /// </summary>
        /// <param name="articleMarkInfoID">物品情報コード</param>
        /// <param name="alignment">水平垂直配置</param>
        /// <param name="reverse">逆配置を適用するか</param>
        /// <param name="drawingSurface">電線を準備した図面サーフェイス</param>
        /// <param name="point">指示文原点のワールド空間上の点</param>
        public void SetArticleMark(uint articleMarkInfoID, Alignment alignment , bool  reverse , 
            IDrawingSurface drawingSurface, Point point)
        {
            // The order matters. The mark must exist before its reverse flag and alignment can be
            // set by ID, and its position is set last by projecting the world point onto the wire
            // as seen on drawingSurface.
            ArticleMarkInfoID = articleMarkInfoID; 

            //---------------------------------------
            //注記IDを追加
            short nArticleMarkID = AddArticleMark();
            
            //---------------------------------------
            //注記アイテムの各変数を設定
            this.set_ArticleMarkReverse(nArticleMarkID, reverse);
            this.set_ArticleMarkSubscriptAlignment(nArticleMarkID, alignment);
            //---------------------------------------
            //注記を任意の点に移動
            this.SetArticleMarkPoint(drawingSurface, nArticleMarkID, point);
        }
        
        /// <summary>
        /// 注記IDで保存した注記点
        /// </summary>
        /// <returns></returns>
        public ArticleMarkPoints BackupArticleMarkPoints()
        {
            ArticleMarkPoints backup = new ArticleMarkPoints();
            // For Bezier wires an empty record is returned, and ReNewArticleMarkPoints treats an
            // empty record as nothing to restore.
            if (IsBezier)
            {
                //- ベジェ曲線は非対応

                //ベジェorOtherPositionの位置は、それぞれで別の値となっているため
                //バックアップできない。出力時は注釈の尺度を固定値にします。
                return backup;
            }
            short[] IDs = this.GetArticleMarkIDs();

            // Each mark's world point and segment index are computed on OwnerDrawingSurface and
            // stored under the mark's ID.
            for (int i = 0; i < IDs.Length; i++)
            {
                short id = IDs[i];
                TagArticleMarkPoint mark = new TagArticleMarkPoint();
                Point vector = default(Point);
                Point point = RealPointsLerp(OwnerDrawingSurface, get_ArticleMarkPosition(id), false, ref vector, ref mark.LineNo);
                mark.Point = point;
                backup[(short)id] = mark;


            }

            return backup;
        }
        /// <summary>
        /// 注記IDの情報に復元
        /// </summary>
        /// <param name="backupArticleMarkPoints"></param>
        public void ReNewArticleMarkPoints(ArticleMarkPoints backupArticleMarkPoints)
        {
            //ベジェorOtherPositionの位置は、それぞれで別の値となっているため
            //バックアップできないし、情報を復元もできない。尺度を優先します
            if (backupArticleMarkPoints != null && backupArticleMarkPoints.Count > 0)
            {

                //---------------------------------------
                //各IDの復元を行う
                short[] IDs = this.GetArticleMarkIDs();
                // The IDs are read once before the loop, so marks removed inside it do not change
                // what is iterated.
                for (int i = 0; i < IDs.Length; i++)
                {
                    short id = IDs[i];

                    //---------------------------------------
                    //注記点の対応線が存在しないならIDを削除
                    if ((backupArticleMarkPoints[id].LineNo < 0) || (backupArticleMarkPoints[id].LineNo >= GetLineCount()))
                    {
                        RemoveArticleMark(id);
                    }
                    else
                    {
                        //(格納する電線直線の増減を考慮した)長さから
                        //復元点と対応する位置の線が注記の位置を計算
                        Line line = GetLine(backupArticleMarkPoints[id].LineNo);
                        Point point = backupArticleMarkPoints[id].Point;
                        double position = line.GetProjectInterpolater(point);
                        // A parameter outside 0–1, or at either end, means the point no longer
                        // falls inside its segment. On any wire that does not have exactly two
                        // points, such a mark is removed.
                        if ((position < 0) || (position > 1) || position.IsNearZero() || position.IsNearValue(1.0))
                        {
                            //始線終線も復元点と垂直でないのに注記同士がほぼ同じ位置なら消す
                            if (Points.Count != 2)
                            {
                                RemoveArticleMark(id);
                                continue;
                            }
                        
                            //対応線がない
                            //注記の点の始終線が復元対象だったか、（重なってたとき線の向きがおかしかったか？）
                            if (position.IsNearZero() || position.IsNearValue(1.0))
                            {
                                position = 0.5f;
                            }
                            Point RestPoint = line.Lerp(position);

                            //注記位置保存
                            SetArticleMarkPoint(OwnerDrawingSurface, id, RestPoint);

                            //注記ＩＤ数取得（１含む）
                            int nIDCount = IDs.Length;
                            //削除確認
                            if (nIDCount > 1)
                            {
                                for (int j = 0; j < IDs.Length; j++)
                                {
                                    short ids = IDs[j];
                                    if (id != ids)
                                    {
                                        //比較点
                                        Point ComPoint = this.GetArticleMarkPoint(OwnerDrawingSurface, ids);
                                        //対象点
                                        Point CurPoint = this.GetArticleMarkPoint(OwnerDrawingSurface, id );
                                        //ほぼ同じなら
                                        if (CurPoint.IsNear(ComPoint))
                                        {
                                            RemoveArticleMark(id);
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            //電線全体の長さに対する位置を計算
                            double length = 0;
                            for (int lineNo = 0; lineNo < backupArticleMarkPoints[id].LineNo; lineNo++)
                            {
                                length += GetLine(Points, lineNo).Length();
                            }
                            length += GetLine(Points, backupArticleMarkPoints[id].LineNo).Length() * position;
                            double newPosition = length / GetLength(Points);
                            if (newPosition < 0)
                            {
                                newPosition = 0;
                            }
                            else if (newPosition > 1)
                            {
                                newPosition = 1;
                            }

                            //指す位置を設定
                            set_ArticleMarkPosition(id, newPosition);
                        }
                    }
                }
            }
        }

        /************************************************/
        #region 自動隠線差分情報の操作

        /// <summary>
        /// 自動隠線差分情報IDから相方情報あるか
        /// </summary>
        /// <param name="id">交点情報の指定文字ID</param>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <returns></returns>  
        public short ExchangeAutoHiddenLineDiffItem(short id, IDrawingSurface drawingSurface)
        {
            //交点情報はこの電気配線から相方の電気配線情報を決します。

            //情報のを登録しているViewport上の自動隠線情報へ

            //IDから自動隠線情報アイテムを検索
            AutoHiddenLineDiffItem autoHiddenLineDiffItem = GetAutoHiddenLineDiffItem(id);

            // An ID that names an existing diff item toggles its Exchange flag and its partner's
            // flag. The method returns 0 when the partner wire is not found, the item belongs to a
            // different viewport, or the partner item is missing, so 0 always means nothing was
            // changed.
            if (autoHiddenLineDiffItem != null)
            {
                ElectricWire otherElectricWire 
                    = FindEntity(autoHiddenLineDiffItem.EntityID) as ElectricWire;

                if (otherElectricWire == null )
                {
                    //-層がロックしている。
                    return 0;
                }
            
                //-ポリシー：操作中の自動隠線あるビューに絞る。
                if (autoHiddenLineDiffItem.ViewportID == drawingSurface.ViewportID)
                {
                    AutoHiddenLineDiffItem otherAutoHiddenLineDiffItem =
                        otherElectricWire.GetAutoHiddenLineDiffItem(autoHiddenLineDiffItem.OtherID);


                    if (otherAutoHiddenLineDiffItem != null == false)
                    {
                        return 0;
                    }


                    //---------------------------------------
                    //前状態を保存
                    this.Backup();
                    otherElectricWire.Backup();


                    //自動隠線差分情報アイテムの指定文の配置方向を交換する
                    autoHiddenLineDiffItem.Exchange = !autoHiddenLineDiffItem.Exchange;
                    otherAutoHiddenLineDiffItem.Exchange = !otherAutoHiddenLineDiffItem.Exchange;

                    //交換したID(差分情報中の指定文の問題ではないが応急）
                    return id;
                }
                else
                {
                    return 0;
                }
            }

            //---------------------------------------
            //見える指定文を格納しているリストから該当する指定文を探す
            if (id < 0) //IDが０より作図年用に作った交点情報
            {
                List<HiddenLineMarkViewItem> hiddenLineMarkViewItems
                    = GetHiddenLineMarkViewItems(drawingSurface);
                HiddenLineMarkViewItem hiddenLineMarkViewItem = null;
                foreach (HiddenLineMarkViewItem item in hiddenLineMarkViewItems)
                {
                    if (item.ID == id)
                    {
                        hiddenLineMarkViewItem = item;
                        break;
                    }
                }

                if (hiddenLineMarkViewItem != null)
                {
                    //---------------------------------------
                    //相手の交点を操作しようとした場合は処理しない
                    ElectricWire otherElectricWire
                        = FindEntity(hiddenLineMarkViewItem.OtherEntityID) as ElectricWire;

                    if (otherElectricWire == null)
                    {
                        //-層がロックしている
                        return 0;
                    }

                    //---------------------------------------
                    //交点の情報加工のために、位置を纏める
                    Point point = hiddenLineMarkViewItem.Point;
                    
                    //---------------------------------------
                    //ID番号を発行
                    //ID番号は電線全体を通して一意にする
                    //-- 自隠線差分情報の登録時、負のIDにする
                    short resultId = AddAutoHiddenLineDiffItem(
                        drawingSurface, hiddenLineMarkViewItem.LineNo , 
                        hiddenLineMarkViewItem.OtherEntityID , hiddenLineMarkViewItem.OtherLineNo , point ,true );

                    return resultId;
                }
            }

            // Any other ID, including a non-negative one with no diff item, returns 0.
            return 0;
        }

        /// <summary>
        /// 交点情報設定文字列の辞書（交点情報ＩＤ，位置）を作成
        /// </summary>
        /// <param name="drawingSurface">図面サーフェイス</param>
        /// <returns>設定文字列の辞書</returns>
        public Dictionary<short, Point> GetAutoHiddenLinePointsDictionary(IDrawingSurface drawingSurface)
        {
            
            //見える交点情報の設定文のリスト取得
            List<HiddenLineMarkViewItem> hiddenLineMarkViewItems
                = GetHiddenLineMarkViewItems(drawingSurface);

            // Keys are crossing item IDs. Assignment through the indexer means a repeated ID
            // overwrites the earlier point instead of throwing.
            Dictionary<short, Point> pointDic = new Dictionary<short, Point>();
            //---------------------------------------
            //交点情報IDから交点（現在サーフェイス用に変換されている）を取得

            foreach (HiddenLineMarkViewItem item in hiddenLineMarkViewItems)
            {
                //見える交点情報の位置を現在サーフェイス用に変換して取得
                Point insertPoint = item.Point;
                //辞書に追加(交点情報ＩＤ＝ｋｅｙ)
                pointDic[item.ID] = insertPoint;
            }
            return pointDic;
        }
        #endregion
        /************************************************/

        #region 端部補正・連結情報・接続情報


        /// <summary>
        /// 端部補正
        /// </summary>
        /// <param name="start">始点方向（true:始点方向 false:終点方向）</param>
        /// <param name="linkEntity">連結図形</param>
        /// <returns>正常に登録できたか</returns>
        public bool SetAutoOffset(bool start, DbEntity linkEntity)
        {
            // Only a FacilityEntity counts here. The start or end disable flag is set to the
            // opposite of the symbol's auto-offset setting, and any other entity, or null, returns
            // false with both flags unchanged.
            FacilityEntity FE = linkEntity as FacilityEntity;
            if (FE != null)
            {
                if (start)
                {
                    disableAutoOffsetS = !FE.IsElectricSymbolIsAutoOffsetForElectricWire();
                }
                else
                {
                    disableAutoOffsetE = !FE.IsElectricSymbolIsAutoOffsetForElectricWire();
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// （電気配線向けの）連結情報の追加
        /// </summary>
        /// <param name="start">始点方向</param>
        /// <param name="linkEntity">連結図形</param>
        /// <param name="parameter1">連結接続部名称</param>
        /// <param name="parameter2">予備文字</param>
        /// <param name="setAutoOffset">端部補正を設定するか</param>
        public bool AddSymbolLinkageItem(bool start, DbEntity linkEntity, string parameter1, string parameter2 , bool setAutoOffset )
        {
            // A null entity or a link to this wire itself is rejected, and parameter1 must contain
            // one of the two electric connecting-port markers. Otherwise the method returns false
            // and adds nothing.
            if (linkEntity != null && linkEntity.ID != ID)
            {
                //対象の連結情報は電気配線向けのものか
                if (parameter1.IndexOf("DesignSymbolConnectingPortElectric")
                    >= 0 ||
                    parameter1.IndexOf("ConnectingPortElectricWire") >= 0)
                {
                    //連結接続部名称を部品名のみにして登録
                    int pos1 = parameter1.Length;
                    int pos2 = parameter1.IndexOf("(") + 1;
                    int pos3 = parameter1.IndexOf("[") - 1;
                    if (pos3 < 0)
                    {
                        pos3 = pos1 - 1;
                    }
                    string SymName = parameter1.Substring(pos2, pos3 - pos2);
                    AddLinkageItem(GetLinkageName(start), linkEntity, SymName, parameter2);

                    //端部補正を設定
                    if (setAutoOffset)
                    {
                        SetAutoOffset(start, linkEntity);
                    }

                    //高さ表現機器だったら、電線の情報に基づいて色が変わります。
                    if ((this.IsHeightChangeSymbol(linkEntity as FacilityEntity)))
                    {
                        Machine selectedItemMachine = linkEntity as Machine;
                        if (selectedItemMachine != null)
                        {
                            //連結電線あるから設備のの高さはこの電線　のコードになる。
                            selectedItemMachine.UpdateHeightChangeSymbol();
                        }
                    }


                    return true;
                }
            }
            return false;
        }
        public bool AddSymbolLinkageItem(bool start, DbEntity linkEntity, string parameter1, string parameter2)
        {
            // Passes true for setAutoOffset, so this overload always updates the end's auto-offset
            // flag.
            return AddSymbolLinkageItem(start, linkEntity, parameter1, parameter2 , true);
        }

        /// <summary>
        /// （電気配線向けの）連結情報の追加（実際の配管の情報を残す場合：修正はしない）
        /// </summary>
        /// <param name="start">始点方向</param>
        /// <param name="linkEntity">連結図形</param>
        /// <param name="parameter1">連結接続部名称</param>
        public bool AddSymbolLinkageItemNoRevision(bool start, DbEntity linkEntity, string parameter1)
        {
            if (linkEntity != null && linkEntity.ID != ID)
            {
                //対象の連結情報は電気配線向けのものか
                if (parameter1.IndexOf("DesignSymbolConnectingPortElectric")
                    >= 0 ||
                    parameter1.IndexOf("ConnectingPortElectricWire") >= 0)
                {
                    // Unlike AddSymbolLinkageItem, this stores the full parameter1 with a null
                    // second parameter and leaves the end's auto-offset flags alone.
                    AddLinkageItem(GetLinkageName(start), linkEntity, parameter1, null);

                    //高さ表現機器だったら、電線の情報に基づいて色が変わります。
                    if ((this.IsHeightChangeSymbol(linkEntity as FacilityEntity)))
                    {
                        Machine selectedItemMachine = linkEntity as Machine;
                        if (selectedItemMachine != null)
                        {
                            //連結電線あるから設備のの高さはこの電線　のコードになる。
                            selectedItemMachine.UpdateHeightChangeSymbol();
                        }
                    }

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// （電気配線向けの）連結情報の削除
        /// </summary>
        /// <param name="start">始点方向</param>        
        public void DeleteSymbolLinkageItem(bool start)
        {
            //前状態を作成 => 親クラスで実行するのので不要か(なっているか)
            DeleteLinkageItem(GetLinkageName(start));

        }
        /// <summary>
        /// 連結情報が同じかどうか
        /// </summary>
        /// <param name="id"></param>
        /// <param name="Parameter"></param>
        /// <returns></returns>
        public bool IsSameLinkPoint(uint id, string Parameter)
        {
            //---------------------------------------
            //始点の記号確認
            LinkageItem linkageItemS = GetLinkageItem(GetLinkageName(true));
            
            //記号名とリンク点か
            if (linkageItemS != null &&
                (linkageItemS.Parameter1 == Parameter && linkageItemS.ID == id))
            {
                  return true;
            }
            
            //終点の記号確認
            LinkageItem linkageItemE = GetLinkageItem(GetLinkageName(false));
            // The end linkage is checked only when the start did not match, and a missing linkage
            // at either end simply fails that check.
            if (linkageItemE != null &&
               (linkageItemE.Parameter1 == Parameter && linkageItemE.ID == id))
            {
                return true;
            }
                
            return false;
        }

        /// <summary>
        /// 電気配線に連結している記号を所得する
        /// </summary>
        /// <param name="start">始点か否か</param>
        /// <returns>連結している高さ表現記号を戻す</returns>
        public ElectricWireHeightSymbol GetLinkageElectricWireHeightSymbol(bool start)
        {
            LinkageItem Link = null;
            // Returns null when no entity is linked at that end or the linked entity is not an
            // ElectricWireHeightSymbol. The linkage item that the lookup fills is not used.
            DbEntity entity = GetLinkageEntity(start, ref Link);
            ElectricWireHeightSymbol height = entity as ElectricWireHeightSymbol;

            return height; 
        }

        #endregion

	}
}
