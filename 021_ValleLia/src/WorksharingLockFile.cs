/*
 * Reads and rewrites a small binary file holding two lists: save records, each a machine, process
 * and ID set, and per-process lock entries that also store a start index into the save list. Open
 * obtains the stream. Load must follow before the lists or the Add, Find and Remove methods are
 * used, since it creates the lists. Save writes the lists back and Close releases the stream. A
 * file left with no lock entries is emptied by Save and then deleted by Close.
 */
namespace ValleLia
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Threading;
	using ValleLia.Tools;

	public class WorksharingLockFile
	{
		private FileStream fileStream;
		private List<SavedInfo> savedInfos;
		private List<LockInfo> lockInfos;

		public class SavedInfo
		{
			public string MachineName;
			public int ProcessId;
			public UInt32Collection LockedEntityIDs;
		}

		public class LockInfo
		{
			public string MachineName;
			public int ProcessId;
			/// <summary>
			/// Index into the save list where this entry's conflict checks begin; earlier records
			/// are ignored.
			/// </summary>
			public int StartSavedInfoCount;
			public UInt32Collection LockedEntityIDs;
		}

		private WorksharingLockFile()
		{
		}

		public List<SavedInfo> SavedInfos { get => savedInfos; }

		public List<LockInfo> LockInfos { get => lockInfos; }

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool GetUpdateTime(string filename, ref System.DateTime updateTime)
		{
			// Any failure is swallowed and reported as false, leaving updateTime as it was.
			bool ret = false;

			try
			{
				updateTime = System.IO.File.GetLastWriteTime(filename);
				ret = true;
			}
			catch (System.Exception)
			{
			}

			return ret;
		}

		public static WorksharingLockFile Open(string filename)
		{
			WorksharingLockFile wsLockFile = new WorksharingLockFile();

			// The three-argument File.Open shares nothing, so holding the stream excludes other
			// processes until Close. Retry up to 100 times, 100 ms apart (about 10 seconds), then
			// make one last attempt whose exception reaches the caller.
			for (int count = 0; count < 100; count++)
			{
				try
				{
					wsLockFile.fileStream = System.IO.File.Open(filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
					return wsLockFile;
				}
				catch (System.Exception)
				{
					Thread.Sleep(100);
				}
			}

			wsLockFile.fileStream = System.IO.File.Open(filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);

			return wsLockFile;
		}

		public void Close()
		{
			string toDeleteName = null;

			// Length is read before closing because the closed stream cannot be queried; a
			// zero-length file is deleted.
			if (this.fileStream.Length == 0)
			{
				toDeleteName = this.fileStream.Name;
			}

			this.fileStream.Close();

			if (toDeleteName != null)
			{
				System.IO.File.Delete(toDeleteName);
			}

			GC.KeepAlive(this);
		}

		public void Load()
		{
			this.savedInfos = new List<SavedInfo>();
			this.lockInfos = new List<LockInfo>();

			// A zero-length, newly created file yields two empty lists.
			if (this.fileStream.Length == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			this.fileStream.Seek(0, System.IO.SeekOrigin.Begin);

			BinaryReader reader = new BinaryReader(this.fileStream);
			// The layout begins with an Int32 count of save records, each a length-prefixed
			// string, an Int32 process ID, an Int32 ID count and that many UInt32 IDs. An Int32
			// count of lock entries follows, in the same form with StartSavedInfoCount after the
			// process ID.
			int recordCount = reader.ReadInt32();

			for (int count = 0; count < recordCount; count++)
			{
				SavedInfo savedInfo = new SavedInfo();

				savedInfo.MachineName = reader.ReadString();
				savedInfo.ProcessId = reader.ReadInt32();
				savedInfo.LockedEntityIDs = new UInt32Collection();

				int idCount = reader.ReadInt32();

				for (int idCounter = 0; idCounter < idCount; idCounter++)
				{
					savedInfo.LockedEntityIDs.Add(reader.ReadUInt32());
				}

				this.savedInfos.Add(savedInfo);
			}

			recordCount = reader.ReadInt32();

			for (int count = 0; count < recordCount; count++)
			{
				LockInfo lockInfo = new LockInfo();

				lockInfo.MachineName = reader.ReadString();
				lockInfo.ProcessId = reader.ReadInt32();
				lockInfo.StartSavedInfoCount = reader.ReadInt32();
				lockInfo.LockedEntityIDs = new UInt32Collection();

				int idCount = reader.ReadInt32();

				for (int idCounter = 0; idCounter < idCount; idCounter++)
				{
					lockInfo.LockedEntityIDs.Add(reader.ReadUInt32());
				}

				this.lockInfos.Add(lockInfo);
			}

			GC.KeepAlive(this);
		}

		public void Save()
		{
			this.fileStream.Seek(0, System.IO.SeekOrigin.Begin);

			// With no lock entries the file is truncated to zero, discarding the save records too.
			if (lockInfos.Count == 0)
			{
				this.fileStream.SetLength(0);

				GC.KeepAlive(this);
				return;
			}

			BinaryWriter writer = new BinaryWriter(this.fileStream);

			writer.Write(savedInfos.Count);

			foreach (SavedInfo savedInfo in savedInfos)
			{
				writer.Write(savedInfo.MachineName);
				writer.Write(savedInfo.ProcessId);
				writer.Write(savedInfo.LockedEntityIDs.Count);

				foreach (UInt32 id in savedInfo.LockedEntityIDs)
				{
					writer.Write(id);
				}
			}

			writer.Write(lockInfos.Count);

			foreach (LockInfo lockInfo in lockInfos)
			{
				writer.Write(lockInfo.MachineName);
				writer.Write(lockInfo.ProcessId);
				writer.Write(lockInfo.StartSavedInfoCount);
				writer.Write(lockInfo.LockedEntityIDs.Count);

				foreach (UInt32 id in lockInfo.LockedEntityIDs)
				{
					writer.Write(id);
				}
			}

			GC.KeepAlive(this);
		}

		public SavedInfo AddSavedInfo(
			string machineName,
			int processId,
			UInt32Collection lockedEntityIDs)
		{
			SavedInfo savedInfo = new SavedInfo();

			savedInfo.MachineName = machineName;
			savedInfo.ProcessId = processId;
			// The IDs are copied into a new collection, so clearing the caller's collection
			// afterwards, as UnLockBySave does, leaves this record intact.
			savedInfo.LockedEntityIDs = new UInt32Collection();
			savedInfo.LockedEntityIDs.AddRange(lockedEntityIDs);

			this.savedInfos.Add(savedInfo);

			GC.KeepAlive(this);

			return savedInfo;
		}

		public LockInfo AddLockInfo(
			string machineName,
			int processId)
		{
			// StartSavedInfoCount begins at 0, so until the caller sets it every existing save
			// record counts as newer.
			LockInfo lockInfo = new LockInfo();

			lockInfo.MachineName = machineName;
			lockInfo.ProcessId = processId;
			lockInfo.LockedEntityIDs = new UInt32Collection();

			this.lockInfos.Add(lockInfo);

			GC.KeepAlive(this);

			return lockInfo;
		}

		/// <summary>
		/// Returns the first entry for this machine whose process ID no longer resolves to a
		/// running process; entries of live processes are skipped.
		/// </summary>
		public LockInfo FindLockInfo(string machineName)
		{
			foreach (LockInfo lockInfo in lockInfos)
			{
				if (lockInfo.MachineName == machineName)
				{
					try
					{
						System.Diagnostics.Process.GetProcessById(lockInfo.ProcessId);
					}
					catch (Exception)
					{
						GC.KeepAlive(this);
						return lockInfo;
					}
				}
			}

			return null;
		}

		public LockInfo FindLockInfo(string machineName, int processId)
		{
			foreach (LockInfo lockInfo in this.lockInfos)
			{
				if (lockInfo.MachineName == machineName &&
					lockInfo.ProcessId == processId)
				{
					GC.KeepAlive(this);
					return lockInfo;
				}
			}

			return null;
		}

		public void RemoveLockInfo(
			string machineName,
			int processId)
		{
			// Only the first matching entry is removed.
			for (int count = 0; count < lockInfos.Count; count++)
			{
				LockInfo lockInfo = lockInfos[count];

				if (lockInfo.MachineName == machineName && lockInfo.ProcessId == processId)
				{
					lockInfos.RemoveAt(count);
					break;
				}
			}

			GC.KeepAlive(this);
		}

		public void RemoveUnusedSavedInfo()
		{
			// The trim amount is the smallest start index across entries, capped at the number of
			// entries. Example: two entries starting at 2 and 3 give 2, so records 0 and 1 are
			// dropped and the starts become 0 and 1, keeping the indices aligned. With no entries
			// nothing is removed.
			int min = this.lockInfos.Count;

			foreach (LockInfo lockInfo in lockInfos)
			{
				int count = lockInfo.StartSavedInfoCount;

				if (count < min) min = count;
			}

			if (0 < min)
			{
				savedInfos.RemoveRange(0, min);

				foreach (LockInfo lockInfo in lockInfos)
				{
					lockInfo.StartSavedInfoCount -= min;
				}
			}

			GC.KeepAlive(this);
		}
	}
}
