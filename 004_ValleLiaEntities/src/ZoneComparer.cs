/*
 * Orders zones: zones of different categories follow their categories' order in the setting;
 * within one category, zones follow their order in that category, or their names when the setting
 * lacks it.
 */
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Entities {
  class ZoneComparer : IComparer<IZone> {
    ZoneSetting setting;
    public ZoneComparer(ZoneSetting setting) {
      this.setting = setting;
    }

    public virtual int Compare(IZone x, IZone y) {
      string s = x.GetZoneCategoryName(), t;
      string xNam, yNam;
      string y2 = y.GetZoneCategoryName();
      if (s == y2) {
        xNam = x.GetZoneName();
        t = y.GetZoneName();
        ZoneCategory zoneCategory = this.setting[s];
        // The object cast skips any overloaded equality operator.
        if ((object)zoneCategory != null) {
          int categoryIndex = zoneCategory.IndexOf(xNam);
          return categoryIndex.CompareTo(zoneCategory.IndexOf(t));
        }
        // Culture-sensitive comparison.
        return xNam.CompareTo(t);
      }
      int settingIndex = setting.IndexOf(s);
      return settingIndex.CompareTo(setting.IndexOf(y2));
    }
  }
}
