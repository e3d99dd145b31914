/*
 * Tracks one process's share of entity locks for a document through a shared lock file that each
 * participating process reads and rewrites. Start must run first: it registers or adopts an entry
 * for this machine and process and records how many save records already exist. Lock claims IDs
 * only when no other entry, and no save record added since this entry's start point, holds them.
 * UnLockBySave publishes a save and releases this process's locks, and End can drop the entry.
 * Each call opens, loads, edits and closes the file, and the file's write time is cached so
 * CheckSavedDocument can skip rereads.
 */
namespace ValleLia
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using ValleLia.Tools;

	public class Worksharing
	{
		private string filename;
		private string machineName;
		private int processId;
		/// <summary>
		/// IDs this session may lock; Lock ignores any requested ID outside this set.
		/// </summary>
		private UInt32Collection sharingEntityIDs;
		/// <summary>
		/// IDs this process already holds, mirrored from its file entry, so repeat requests need no
		/// file access.
		/// </summary>
		private UInt32Collection lockingEntityIDs;
		/// <summary>
		/// Write time taken after this process's own last access to the file; CheckSavedDocument
		/// compares against it.
		/// </summary>
		private DateTime lockFileUpdateTime;
		/// <summary>
		/// Set once a save record appears after this entry's start point; stays true until
		/// UnLockBySave.
		/// </summary>
		private bool savedDocument;
		private bool lockable;
		private bool ended;

		public Worksharing(string filename)
		{
			this.filename = filename;
			this.machineName = System.Diagnostics.Process.GetCurrentProcess().MachineName;
			this.processId = System.Diagnostics.Process.GetCurrentProcess().Id;

			GC.KeepAlive(this);
		}

		public bool Lockable { [return: MarshalAs(UnmanagedType.U1)] get => lockable; [param: MarshalAs(UnmanagedType.U1)] set => lockable = value; }

		public UInt32Collection SharingEntityIDs => this.sharingEntityIDs;

		public bool SavedDocument { [return: MarshalAs(UnmanagedType.U1)] get => savedDocument; }

		public void Start(UInt32Collection entityIDs)
		{
			this.sharingEntityIDs = entityIDs;
			this.lockingEntityIDs = new UInt32Collection();

			WorksharingLockFile wsLockFile = WorksharingLockFile.Open(filename);
			wsLockFile.Load();

			WorksharingLockFile.LockInfo lockInfo = wsLockFile.FindLockInfo(machineName, processId);

			if (lockInfo == null)
			{
				// With no exact match, take over an entry left on this machine by a process that
				// is no longer running, inheriting its locked IDs.
				lockInfo = wsLockFile.FindLockInfo(machineName);

				if (lockInfo != null)
				{
					lockInfo.ProcessId = processId;
				}
				else
				{
					lockInfo = wsLockFile.AddLockInfo(machineName, processId);
				}
			}

			this.lockingEntityIDs.AddRange(lockInfo.LockedEntityIDs);

			// Save records below this index predate this session, so Lock does not treat them as
			// conflicts.
			lockInfo.StartSavedInfoCount = wsLockFile.SavedInfos.Count;

			wsLockFile.Save();
			wsLockFile.Close();

			WorksharingLockFile.GetUpdateTime(filename, ref this.lockFileUpdateTime);

			this.lockable = true;
		}

		public void End([MarshalAs(UnmanagedType.U1)] bool removeInfo)
		{
			if (!this.ended)
			{
				// With removeInfo false only local state changes and the file entry stays in
				// place.
				if (removeInfo)
				{
					WorksharingLockFile wsLockFile = WorksharingLockFile.Open(filename);
					wsLockFile.Load();

					wsLockFile.RemoveLockInfo(machineName, processId);
					wsLockFile.RemoveUnusedSavedInfo();

					wsLockFile.Save();
					wsLockFile.Close();
				}

				this.lockable = false;
				this.ended = true;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Lock(UInt32Collection ids)
		{
			bool ret;

			UInt32Collection newIds = new UInt32Collection();

			foreach (UInt32 id in ids)
			{
				if (this.sharingEntityIDs.Contains(id))
				{
					if (!this.lockingEntityIDs.Contains(id))
					{
						newIds.Add(id);
					}
				}
			}

			if (newIds.Count == 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			WorksharingLockFile wsLockFile = WorksharingLockFile.Open(filename);
			WorksharingLockFile.LockInfo lockInfo = null;

			wsLockFile.Load();

			ret = false;

			// Remember this process's own entry, and stop testing for conflicts once any other
			// entry is found holding one of the new IDs.
			foreach (WorksharingLockFile.LockInfo info in wsLockFile.LockInfos)
			{
				if (info.MachineName == machineName && info.ProcessId == processId)
				{
					lockInfo = info;
				}
				else if (!ret)
				{
					ret = info.LockedEntityIDs.ContainsOne(newIds);
				}
			}

			// Example: a start point of 2 with 4 save records means records 2 and 3 were added
			// since; either one holding a new ID also refuses the lock, and the document is
			// flagged as saved.
			if (lockInfo.StartSavedInfoCount < wsLockFile.SavedInfos.Count)
			{
				savedDocument = true;

				int counter = lockInfo.StartSavedInfoCount;

				while (counter < wsLockFile.SavedInfos.Count)
				{
					if (ret)
					{
						break;
					}
					else
					{
						ret = wsLockFile.SavedInfos[counter].LockedEntityIDs.ContainsOne(newIds);
						counter++;
					}
				}
			}

			// The file is rewritten only on success; a refused request leaves it unchanged and
			// returns false.
			if (!ret)
			{
				lockInfo.LockedEntityIDs.AddRange(newIds);
				lockingEntityIDs.AddRange(newIds);

				wsLockFile.Save();
			}

			wsLockFile.Close();

			WorksharingLockFile.GetUpdateTime(filename, ref this.lockFileUpdateTime);

			GC.KeepAlive(this);

			return !ret;
		}

		public void UnLockBySave(UInt32Collection entityIDs)
		{
			WorksharingLockFile wsLockFile = WorksharingLockFile.Open(filename);
			wsLockFile.Load();

			WorksharingLockFile.LockInfo lockInfo = wsLockFile.FindLockInfo(machineName, processId);

			// Publish the IDs held so far as a save record, then move the start point past it so
			// this process's own save never blocks its later locks.
			wsLockFile.AddSavedInfo(machineName, processId, lockInfo.LockedEntityIDs);
			lockInfo.StartSavedInfoCount = wsLockFile.SavedInfos.Count;
			lockInfo.LockedEntityIDs.Clear();

			wsLockFile.Save();
			wsLockFile.Close();

			WorksharingLockFile.GetUpdateTime(filename, ref this.lockFileUpdateTime);

			// The caller supplies a new shareable set; held IDs are cleared both in the file and
			// locally.
			this.sharingEntityIDs = entityIDs;
			this.lockingEntityIDs.Clear();

			this.savedDocument = false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckSavedDocument()
		{
			if (savedDocument)
			{
				return true;
			}

			// An unchanged write time means nothing touched the file since this process last did,
			// so the flag stays false without reading it.
			DateTime updateTime = new DateTime();
			if (WorksharingLockFile.GetUpdateTime(filename, ref updateTime))
			{
				if (this.lockFileUpdateTime == updateTime)
				{
					GC.KeepAlive(this);
					return false;
				}

				WorksharingLockFile wsLockFile = WorksharingLockFile.Open(filename);
				wsLockFile.Load();

				WorksharingLockFile.LockInfo lockInfo = wsLockFile.FindLockInfo(machineName, processId);

				if (lockInfo.StartSavedInfoCount < wsLockFile.SavedInfos.Count)
				{
					savedDocument = true;
				}

				wsLockFile.Close();

				WorksharingLockFile.GetUpdateTime(filename, ref this.lockFileUpdateTime);

				GC.KeepAlive(this);

				return savedDocument;
			}

			// Reached only when reading the write time threw.
			return false;
		}
	}
}
