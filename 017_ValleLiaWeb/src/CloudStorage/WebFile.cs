/*
 * Describes a plain HTTP resource as a read-only IFile, built once from the headers of an HTTP
 * response. The constructor fills the name, modification time, size and hash from
 * Content-Disposition, Last-Modified or Date, Content-Length and ETag. Id and Path are both the
 * URI's absolute path, and the file has no parent and cannot be written.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace ValleLia.Web.CloudStorage
{
    public class WebFile : IFile
    {
        #region Properties
        public Uri Uri { get; private set; }

        public string Id => Uri.AbsolutePath;

        public string Name { get; private set; }

        public string Path => Uri.AbsolutePath;

        public bool HasParent => false;

        public bool CanRead => true;

        public bool CanWrite => false;

        public string Extension => System.IO.Path.GetExtension(Name);

        public DateTimeOffset? ModifiedAt { get; private set; }

        public ulong? Size { get; private set; }

        public string Hash { get; private set; }
        #endregion

        #region Helpers
        /// <summary>
        /// WebFileClient builds this after a request for the URI returns 200; only the response
        /// headers are read.
        /// </summary>
        internal WebFile(Uri uri, HttpResponseMessage response)
        {
            Uri = uri;
            Name = GetFileName(uri, response);
            ModifiedAt = GetModifiedAt(response);
            Size = GetSize(response);
            Hash = GetHash(response);
        }

        /// <summary>
        /// Tries in order: filename* from Content-Disposition, then the plain filename with its
        /// quotes trimmed, then the last path segment, then an MD5 hash of the path. For example
        /// "/docs/a.pdf" gives "a.pdf". "/docs/" has an empty last segment, so it falls through to
        /// the hash, which is hyphen-separated hex with no dot, and Extension is then empty.
        /// </summary>
        private static string GetFileName(Uri uri, HttpResponseMessage response)
        {
            var contentDisposition = response.Content.Headers.ContentDisposition;
            if (contentDisposition != null)
            {
                if (contentDisposition.FileNameStar != null)
                {
                    return contentDisposition.FileNameStar;
                }

                if (contentDisposition.FileName != null)
                {
                    return contentDisposition.FileName.Trim('"');
                }
            }

            var path = uri.AbsolutePath;
            var index = path.LastIndexOf("/", StringComparison.Ordinal);
            if (index >= 0)
            {
                var result = path.Substring(index + 1);
                if (result.Length >= 1)
                {
                    return result;
                }
            }

            using (var hash = MD5.Create())
            {
                return BitConverter.ToString(hash.ComputeHash(Encoding.UTF8.GetBytes(path)));
            }
        }

        private static DateTimeOffset? GetModifiedAt(HttpResponseMessage response)
        {
            var lastModified = response.Content.Headers.LastModified;
            if (lastModified != null)
            {
                return lastModified.Value;
            }

            // Falls back to the response's Date header, which records when the server sent the
            // response rather than when the file changed.
            var date = response.Headers.Date;
            if (date != null)
            {
                return date.Value;
            }

            return null;
        }

        private static ulong? GetSize(HttpResponseMessage response)
        {
            var length = response.Content.Headers.ContentLength;
            if (length != null)
            {
                // ContentLength is a long, cast directly to ulong.
                return (ulong)length.Value;
            }

            return null;
        }

        private static string GetHash(HttpResponseMessage response)
        {
            // Returns the first ETag value as sent by the server, quotes included.
            if (response.Headers.TryGetValues("ETag", out var values))
            {
                return values.FirstOrDefault();
            }

            return null;
        }
        #endregion
    }
}
