/*
 * Models a Dropbox folder on top of the shared entry fields and changes three answers: an Id of
 * "0" turns the path into the single-backslash root, a folder marked as opened from a URL reports
 * no parent, and read and write rights come from the sharing flags. Placeholder folders come only
 * from the GetDummyDirectory factories, which fix the write switch and the root Id.
 */
using System.Text.Json.Serialization;

namespace ValleLia.Web.Dropbox
{
    public sealed class DropboxDirectory : DropboxEntry, CloudStorage.IDirectory
    {
        public bool IsURLRoot { get; set; }


        public override string Path
        {
            get
            {
                // GetDummyDirectory gives a root the Id "0", so such a folder reports "\" whatever
                // path it holds.
                if (this.Id == "0")
                    return "\\";

                return base.Path;
            }
        }


        private bool isOpenFromURLDirectory;


        public override bool HasParent
        {
            get
            {
                // Once SetOpenFromURLDirectory has run, the folder is treated as the top of
                // navigation even if its raw path has parents.
                if (this.isOpenFromURLDirectory)
                    return false;

                return base.HasParent;
            }
        }


        public override bool CanRead
        {
            get
            {
                if (SharingInfo == null)
                    return true;

                return !SharingInfo.NoAccess;
            }
        }


        public override bool CanWrite
        {
            get
            {
                // The factory switch wins over sharing flags: a dummy made with canWrite false is
                // read-only even with no sharing info.
                if (!_canWrite)
                    return false;
                    
                if (this.SharingInfo == null)
                    return true;

                return !this.SharingInfo.ReadOnly && !this.SharingInfo.NoAccess;
            }
        }


        public void SetOpenFromURLDirectory()
        {
            this.isOpenFromURLDirectory = true;
        }


        #region Create Instance

        private bool _canWrite = true;


        private DropboxDirectory()
        {}


        internal static DropboxDirectory GetDummyDirectory()
        {
            return GetDummyDirectory(false);
        }


        internal static DropboxDirectory GetDummyDirectory(bool isRoot)
        {
            return GetDummyDirectory(true, isRoot);
        }


        internal static DropboxDirectory GetDummyDirectory(bool canWrite, bool isRoot)
        {
            return new DropboxDirectory()
            {
                _canWrite = canWrite,
                Id = isRoot ? "0" : null
            };
        }
        #endregion
    }
}
