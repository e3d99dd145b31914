using System;

namespace ValleLia.Databases
{
	/// <summary>
	/// Information about a file that cannot be referenced
	/// </summary>
	public class CannotReferenceFileInfo
	{
        /// <summary>
        /// Stores the three values as given; no argument is checked, so any may be null.
        /// </summary>
        public CannotReferenceFileInfo(string fileName, string referrerFile, string command)
        {
            FileName = fileName;
            ReferrerFile = referrerFile;
            Command = command;
        }

        /// <summary>
        /// Public fields, so they stay writable after construction.
        /// </summary>
        public String FileName;
		public String ReferrerFile;
		public String Command;
	}
}
