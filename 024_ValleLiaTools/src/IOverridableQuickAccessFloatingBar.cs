/*
 * Declares one argument-free yes/no query, IsOverridable, for implementers to answer.
 */
namespace ValleLia.Tools {
	public interface IOverridableQuickAccessFloatingBar {
		/// <summary>true=左/右/上/下のメニューを表示できる,false=左/右/上/下のメニューを表示できない</summary>
		bool IsOverridable();
	}
}
