/*
 * Lets callers reach the active document and its child form.
 */
using ValleLia;

namespace ValleLia {

	public interface IChildFormContainer {
		Document CurrentDocument { get; }
		ChildForm CurrentChildForm { get; }
	}
}
