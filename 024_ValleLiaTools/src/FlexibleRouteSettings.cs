/*
 * Holds the bend radius table for one kind of flexible route and answers radius queries by size.
 * The constructor maps the type to a key word and fallback values. It then loads size/radius pairs
 * from the settings provider under keys built from that word, or fills built-in pairs through
 * SetDefault when no count is stored, and finally reads the upper and lower fallback radii.
 * GetRadius and GetMinRadius search the sorted table and treat Duct values as factors of the size,
 * while GetRadiusSingle reads no settings at all.
 */
namespace ValleLia.Tools {
    using System;
    using System.Collections.Generic;
    
    public class FlexibleRouteSettings
    {
        /// <summary>
        /// Members from DuctRoute on have no case in the constructor, SetDefault or
        /// GetRadiusSingle, so they take each default path.
        /// </summary>
        public enum FlexibleType
        {
            Poly,
            Refrigerant,
            Duct,
            ElPipe,
            Other,
            Sgp,
            Sus,
            Susthin
            ,
            // 呼び出し側が使う項目
            DuctRoute = 8,
            ElectricRouteNormal = 9,
            FlexibleDuctRoute = 10,
            PipeBend = 11,
            PipeFlexDefault = 12,
            PolyPipe = 13,
            RefrigerantPipeSize19AndLess = 14,
            SgpPipe = 15,
            Sus304Pipe = 16,
            Sus316LPipe = 17,
            冷媒 = 18,
            新ホープ = 19,
            通常 = 20,
        }

        double maxSizeRadius;
        double minSizeRadius;

        /// <summary>
        /// Kept sorted by size ascending, which GetRadius needs to stop at the first large enough
        /// size; the property returns this same instance, so caller changes alter later lookups.
        /// </summary>
        SortedList<double, double> radiusList;
        public SortedList<double, double> RadiusList { 
            get
            {
                return radiusList;
            }
        }

        public double MaxSizeRadius
        {
            get
            {
                return maxSizeRadius;
            }
        }



        public FlexibleRouteSettings(FlexibleType type,SettingsProvider settingsProvider){
            String typeKeyword = null;

            double defaultMaxSizeRadius =0 ;
            double defaultMinSizeRadius = 0;

            // A type with no case here keeps a null keyword, which concatenation treats as empty,
            // giving keys such as "StaticSettings.Facility.CornerCount"; its fallbacks stay 0.
            switch (type)
            {
                case FlexibleType.Poly:
                    typeKeyword = "Poly";
                    defaultMaxSizeRadius = 250;
                    break;
                case FlexibleType.Refrigerant:
                    typeKeyword = "Refrigerant";
                    defaultMaxSizeRadius = 300;
                    break;
                case FlexibleType.Duct:
                    typeKeyword = "FlexR";
                    defaultMaxSizeRadius = 3;
                    defaultMinSizeRadius = 1;
                    break;
                case FlexibleType.ElPipe:
                    typeKeyword = "ElPipe";
                    defaultMaxSizeRadius = 150;
                    break;
                case FlexibleType.Other:
                    typeKeyword = "Other";
                    defaultMaxSizeRadius = 300;
                    break;
                case FlexibleType.Sgp:
                    typeKeyword = "Sgp";
                    defaultMaxSizeRadius = 180;
                    break;
                case FlexibleType.Sus:
                    typeKeyword = "Sus";
                    defaultMaxSizeRadius = 180;
                    break;
                case FlexibleType.Susthin:
                    typeKeyword = "Susthin";
                    defaultMaxSizeRadius = 180;
                    break;
                default:
                    break;
            }


            
            
            radiusList = new SortedList<double, double>();
            // The -1 stays negative unless the provider writes a count, and a negative count
            // selects the built-in table; a stored 0 gives an empty table, so every query uses the
            // fallback radii.
            int cornerCount = -1;
            settingsProvider.GetValue("StaticSettings.Facility." + typeKeyword + "CornerCount", ref cornerCount);
            if (cornerCount < 0)
            {
                SetDefault(type);
            }
            else {
                
                // Each size and radius starts at 0 before its read; for duplicate sizes the first
                // one read wins, because later ones are skipped instead of reaching Add, which
                // would throw.
                for (int i = 0; i < cornerCount; i++)
                {
                    double size = 0;
                    settingsProvider.GetValue("StaticSettings.Facility." + typeKeyword + "CornerSize" + i, ref size);

                    double length = 0;
                    settingsProvider.GetValue("StaticSettings.Facility." + typeKeyword + "CornerRadius" + i, ref length);
                    if(!radiusList.ContainsKey(size))radiusList.Add(size, length);

                }
            }
            // Read after the table in both branches, so stored CornerRadiusLast and
            // CornerRadiusMin override the per-type defaults even with the built-in table.
            double tmpMaxSizeRadius = defaultMaxSizeRadius;
            settingsProvider.GetValue("StaticSettings.Facility." + typeKeyword + "CornerRadiusLast", ref tmpMaxSizeRadius);
            maxSizeRadius = tmpMaxSizeRadius;


            double tmpMinSizeRaidus = defaultMinSizeRadius;
            settingsProvider.GetValue("StaticSettings.Facility." + typeKeyword + "CornerRadiusMin", ref tmpMinSizeRaidus);
            minSizeRadius = tmpMinSizeRaidus;
        }

        /// <summary>
        /// デフォルトの設定。
        /// </summary>
        private void SetDefault(FlexibleType type) {
            // Built-in tables exist for Poly, Sgp, Sus and Susthin only, with Sgp and Sus sharing
            // one; any other type keeps an empty table and relies on the fallback radii.
            switch (type)
            {
                case FlexibleType.Poly:
                    {
                        radiusList.Add(13, 150);
                        radiusList.Add(16, 180);
                        radiusList.Add(20, 200);
                    }
                    break;
                case FlexibleType.Sgp:
                case FlexibleType.Sus:
                    {
                        radiusList.Add(15, 70);
                        radiusList.Add(20, 90);
                        radiusList.Add(25, 100);
                        radiusList.Add(32, 130);
                        radiusList.Add(40, 150);
                        radiusList.Add(50, 90);
                        radiusList.Add(65, 115);
                        radiusList.Add(80, 135);
                        radiusList.Add(100, 180);
                    }
                    break;
                case FlexibleType.Susthin:
                    {
                        radiusList.Add(20, 70);
                        radiusList.Add(25, 90);
                        radiusList.Add(30, 100);
                        radiusList.Add(40, 130);
                        radiusList.Add(50, 150);
                        radiusList.Add(60, 90);
                        radiusList.Add(75, 115);
                        radiusList.Add(80, 135);
                        radiusList.Add(100, 180);
                    }
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Returns the radius of the first key at least as large as size, multiplied by size for
        /// Duct, and otherwise the max fallback. With the Poly defaults, size 18 passes 13 and 16
        /// and stops at 20, giving 200, while size 25 passes every key and gives 250 unless
        /// CornerRadiusLast overrides it. A Duct with no stored table and size 200 gives 3 × 200 =
        /// 600. The type argument, not the constructor's, decides the multiplication.
        /// </summary>
        public double GetRadius(FlexibleType type,double size) {
            if (radiusList != null && radiusList.Count > 0) {

                foreach (double key in radiusList.Keys)
                {
                    if (size <= key) {

                        if (FlexibleType.Duct == type)
                        {
                            return ((double)radiusList[key] * size);
                        }
                        else {
                            return ((double)radiusList[key]);
                        }

                    }
                }
            }
            if (FlexibleType.Duct == type)
            {
                return maxSizeRadius * size;
            }
            else {
                return maxSizeRadius;
            }
        }

        /// <summary>
        /// Only Duct has its own lower bound, minSizeRadius × size, for example 1 × 200 = 200;
        /// other types return GetRadius.
        /// </summary>
        public double GetMinRadius(FlexibleType type,double size)
        {
            if (FlexibleType.Duct == type)
            {
                return minSizeRadius * size;
            }
            else
            {
                return GetRadius(type,size);
            }
        }

        /// <summary>
        /// Fixed values, independent of settings and of any instance table; types other than Poly,
        /// Refrigerant and Duct give 0.
        /// </summary>
        public static double GetRadiusSingle(FlexibleType type) {
            switch (type)
            {
                case FlexibleType.Poly:
                    return 100;
                case FlexibleType.Refrigerant:
                    return 200;
                case FlexibleType.Duct:
                    return 200;
                default:
                    return 0;
            }
        }



    }
}
