using System;
using System.Security.Cryptography;
using System.Text;

namespace ValleLia {
	public partial class MainForm {
		/// <summary>
		/// Printing and exporting put the drawing's information out: its current date and time is
		/// taken anew first.
		/// </summary>
		private bool CheckUpdatingCurrentDateTimeOnDrawingProperty(string[] commands) {
			return commands.Length >= 3 && commands[0] == "Cmd"
				&& (commands[2].StartsWith("Print", StringComparison.Ordinal) || commands[2].StartsWith("Export", StringComparison.Ordinal));
		}

		/// <summary>
		/// The texts that show the drawing information's current date and time are drawn again.
		/// </summary>
		private void UpdateCurrentDateTimeOnDrawingProperty() {
			Document document = ActiveDocument;
			if (document != null)
				document.SetRedrawLayout();
		}

		/// <summary>
		/// Reading a reference drawing or making one (the external reference commands) changes the
		/// drawing information the references show.
		/// </summary>
		private bool CheckUpdatingDrawingPropertyReference(string[] commands) {
			return commands.Length >= 3 && commands[0] == "Cmd" && commands[1] == "Drawing"
				&& commands[2].StartsWith("ExternalReference", StringComparison.Ordinal)
				&& commands[2] != "ExternalReferenceMove";
		}

		/// <summary>
		/// Encrypts (encrypt true) or decrypts a string the program keeps in its settings, such as a
		/// remembered password, for the user who runs it (the system's data protection); the text is
		/// kept as Base64. A value that does not decrypt gives an empty string.
		/// </summary>
		private static string CryptCore(string value, bool encrypt) {
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			try {
				if (encrypt)
					return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
				return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
			} catch (FormatException) {
				return string.Empty;
			} catch (CryptographicException) {
				return string.Empty;
			}
		}
	}
}
