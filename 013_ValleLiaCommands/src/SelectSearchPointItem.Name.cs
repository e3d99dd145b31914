using System;
using ValleLia.Drawing;

namespace ValleLia.Commands {
	public abstract partial class SelectSearchPointItem {
		/// <summary>
		/// The name of the point the search found, for the tool tip: its name, the crossing line's
		/// name after it when the point is a crossing, and its extra title in brackets. Empty when
		/// no point is found.
		/// </summary>
		protected string GetSearchPointName() {
			SearchPoint point = this.searchSearchPoint;
			if(point == null || string.IsNullOrEmpty(point.Name)) {
				return string.Empty;
			}
			string name = point.Name;
			if(!string.IsNullOrEmpty(point.CrossName)) {
				name = name + " - " + point.CrossName;
			}
			if(!string.IsNullOrEmpty(point.PropertyName)) {
				name = name + " (" + point.PropertyName + ")";
			}
			GC.KeepAlive(this);
			return name;
		}
	}
}
