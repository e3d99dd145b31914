using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.Dropbox
{
    /// <summary>
    /// Dropbox's content hash: the stream is cut in blocks of 4 MiB, each block is hashed with
    /// SHA-256, and the hashes one after another are hashed again; the result is lower-case hex.
    /// A seekable stream is put back where it was, so it can be sent afterwards.
    /// </summary>
    public static class DropboxContentHasher
    {
        public const int BlockSize = 4 * 1024 * 1024;

        public static async Task<string> ComputeHashAsync(Stream stream, CancellationToken cancellationToken)
        {
            var origin = stream.CanSeek ? stream.Position : 0;
            var block = new byte[BlockSize];
            using (var overall = SHA256.Create())
            using (var sha = SHA256.Create())
            {
                while (true)
                {
                    var filled = 0;
                    int n;
                    while (filled < BlockSize && (n = await stream.ReadAsync(block, filled, BlockSize - filled, cancellationToken).ConfigureAwait(false)) > 0)
                    {
                        filled += n;
                    }
                    if (filled == 0)
                    {
                        break;
                    }
                    var blockHash = sha.ComputeHash(block, 0, filled);
                    overall.TransformBlock(blockHash, 0, blockHash.Length, null, 0);
                    if (filled < BlockSize)
                    {
                        break;
                    }
                }
                overall.TransformFinalBlock(new byte[0], 0, 0);
                if (stream.CanSeek)
                {
                    stream.Position = origin;
                }
                var text = new StringBuilder(64);
                foreach (var b in overall.Hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }
        }
    }
}
