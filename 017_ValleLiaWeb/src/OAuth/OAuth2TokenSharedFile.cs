/*
 * Stores one OAuth 2.0 token per key, encrypted with the Windows Data Protection API at
 * local-machine scope. OAuth2TokenSharedFile serializes the token to UTF-8 JSON and protects the
 * bytes, using the SHA-256 hash of its key as extra entropy. It then writes the result to the
 * given stream, and reading reverses these steps. So the data can be decrypted only on the same
 * machine and with the same key. OAuth2TokenSharedFiles holds the folder path and a concurrent map
 * from key to shared file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ValleLia.Web.Synchronization;

namespace ValleLia.Web.OAuth {
	/// <summary>
	/// Represents a token container in the file system.
	/// </summary>
	public sealed class OAuth2TokenSharedFiles : OAuth2TokenContainer, IDisposable {

		#region Fields

		/// <summary>
		/// Keyed by token key; the concurrent dictionary can be used from several threads without
		/// an outer lock.
		/// </summary>
		System.Collections.Concurrent.ConcurrentDictionary<string, OAuth2TokenSharedFile> sharedFiles;
		#endregion

		#region Properties

		/// <summary>
		/// Gets path of the folder.
		/// </summary>
		public string Path { get; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OAuth2TokenSharedFiles"/> class.
		/// </summary>
		/// <param name="path">A full path of the folder.</param>
		public OAuth2TokenSharedFiles(string path) {
			// Null and empty paths are rejected up front: null with ArgumentNullException, empty
			// with ArgumentException.
			if (path == null) {
				throw new ArgumentNullException(nameof(path));
			}
			if (path.Length == 0) {
				throw new ArgumentException(null, nameof(path));
			}
			this.Path = path;
			this.sharedFiles = new System.Collections.Concurrent.ConcurrentDictionary<string, OAuth2TokenSharedFile>();
		}
		#endregion

		#region Method overrides of TokenContainer

		/// <summary>
		/// Asynchronously retrieve the token.
		/// </summary>
		/// <param name="key">A key value that identifies the token.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/> representing the lock operation.</returns>
		public override Task<OAuth2Token> GetTokenAsync(string key, CancellationToken cancellationToken) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Asynchronously save the token.
		/// </summary>
		/// <param name="key">A key value that identifies the token.</param>
		/// <param name="token">A <see cref="OAuth2Token"/> to save.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/> representing the lock operation.</returns>
		public override Task SetTokenAsync(string key, OAuth2Token token, CancellationToken cancellationToken) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Asynchronously locks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the token.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/> representing the lock operation.</returns>
		public override Task LockTokenAsync(string key, CancellationToken cancellationToken) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Asynchronously unlocks the token with the exclusive access right to use.
		/// </summary>
		/// <param name="key">A key value that identifies the token.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/> representing the lock operation.</returns>
		public override Task UnlockTokenAsync(string key, CancellationToken cancellationToken) {
			throw new NotSupportedException();
		}
		#endregion

		#region Interface implementations of IDisposable

		/// <summary>
		/// Destructs this instance.
		/// </summary>
		public void Dispose() {
			if (this.sharedFiles == null) {
				return;
			}
			foreach (var sharedFile in this.sharedFiles.Values) {

			}
		}
		#endregion
	}
}

namespace ValleLia.Web.OAuth {
	/// <summary>
	/// Represents a file for sharing the token.
	/// </summary>
	public sealed class OAuth2TokenSharedFile : SharedFile<OAuth2Token> {

		#region Properties

		/// <summary>
		/// Gets the key for identify the token.
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// SHA-256 of the key's UTF-8 bytes, 32 bytes long, computed once in the constructor and
		/// passed to both Protect and Unprotect. A different key gives different entropy, so data
		/// written under one key will not decrypt under another.
		/// </summary>
		private byte[] Entropy { get; }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OAuth2TokenSharedFile"/> class.
		/// </summary>
		/// <param name="key">A key value that identifies the token.</param>
		/// <param name="path">A full path of the shared file.</param>
		public OAuth2TokenSharedFile(string key, string path) : base(path) {
			// The key is checked only after the base constructor has already run with the path;
			// null and empty keys both throw.
			if (key == null) {
				throw new ArgumentNullException(nameof(key));
			}
			if (key.Length == 0) {
				throw new ArgumentException(null, nameof(key));
			}
			this.Key = key;
			this.Entropy = GetEntropy(key);
		}
		#endregion

		#region Method overrides of SharedFile<OAuth2Token>

		/// <summary>
		/// Asynchronously reads the token.
		/// </summary>
		/// <param name="stream">The stream for reading.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/> for <see cref="Stream"/>.</returns>
		protected override Task<OAuth2Token> ReadAsyncCore(Stream stream, CancellationToken cancellationToken) {
			// Reads the rest of the stream, decrypts it with the same entropy and scope used when
			// writing, then parses the JSON. All of this runs synchronously and the result is
			// wrapped in a completed task. Data written under another key or on another machine
			// makes Unprotect throw a CryptographicException.
			return Task.FromResult(JsonSerializer.Deserialize<OAuth2Token>(ProtectedData.Unprotect(GetBytes(stream), this.Entropy, DataProtectionScope.LocalMachine), JsonSerializerOptions.Default));
		}

		/// <summary>
		/// Asynchronously writes the token.
		/// </summary>
		/// <param name="stream">The stream for writing.</param>
		/// <param name="value">The token to write.</param>
		/// <param name="cancellationToken">A <see cref="CancellationToken"/> for cancel the asynchronous work.</param>
		/// <returns>A <see cref="Task"/>.</returns>
		protected override Task WriteAsyncCore(Stream stream, OAuth2Token value, CancellationToken cancellationToken) {
			// Serialize first, then encrypt. The encrypted blob is written as is, with no length
			// prefix, so reading must take everything up to the end of the stream.
			var bytes = ProtectedData.Protect(JsonSerializer.SerializeToUtf8Bytes(value, JsonSerializerOptions.Default), this.Entropy, DataProtectionScope.LocalMachine);
			stream.Write(bytes, 0, bytes.Length);
			return Task.CompletedTask;
		}
		#endregion

		#region Methods

		private static byte[] GetBytes(Stream stream) {
			// For a seekable stream the buffer is presized to the full stream length. Copying
			// starts at the current position, so fewer bytes than that capacity may be read.
			var buffer = stream.CanSeek ? new MemoryStream((int)stream.Length) : new MemoryStream();
			stream.CopyTo(buffer);
			return buffer.ToArray();

		}

		private static byte[] GetEntropy(string key) {
			// The hasher is disposed after one use, and the same key always yields the same 32
			// bytes.
			using (var sha2 = SHA256.Create()) {
				var bytes = Encoding.UTF8.GetBytes(key);
				return sha2.ComputeHash(bytes);
			}
		}
		#endregion
	}
}
