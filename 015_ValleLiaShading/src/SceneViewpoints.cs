/*
 * Holds an ordered list of viewpoints and a current index. Index 0 is the default viewpoint, and a
 * new or initialized instance holds just one default. Add, Insert and Copy store copies made with
 * SceneViewpoint.Copy, so the caller's objects are never kept. Viewpoints are linked to comments
 * by guid, and each guid lookup returns the first viewpoint that matches. Sort and BCFSort reorder
 * the list and move the current index so it follows the same viewpoint. Read and Write keep the
 * default under an empty key and the others under key plus "vpN.".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Tools;

namespace ValleLia.Shading
{
	[Serializable]
	public class SceneViewpoints: IEnumerable<SceneViewpoint>
	{
		public const int MaxViewpointCount = 9;

		List<SceneViewpoint> viewpoints;

		/// <summary>
		/// Not persisted; Read resets it to 0.
		/// </summary>
		[NonSerialized]
		int currentIndex;

		#region Constructor/Destructor
		public SceneViewpoints()
		{
			this.viewpoints= new List<SceneViewpoint>();
			this.Initialize();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Throws from the List indexer if RemoveAt has emptied the list.
		/// </summary>
		public SceneViewpoint Default
		{
			get
			{
				SceneViewpoint result;
			
				result= this.viewpoints[0];

				GC.KeepAlive(this);

				return result;
			}
		}

		public SceneViewpoint Current
		{
			get
			{
				SceneViewpoint result;
			
				result= this.viewpoints[this.CurrentIndex];

				GC.KeepAlive(this);

				return result;
			}
		}

		public SceneViewpoint Last
		{
			get
			{
				int index;
				SceneViewpoint result;

				index= this.Count- 1;
				result= this.viewpoints[index];

				GC.KeepAlive(this);

				return result;
			}
		}

		public int Count
		{
			get
			{
				int result;
			
				result= this.viewpoints.Count;

				GC.KeepAlive(this);
				
				return result;
			}
		}

		public SceneViewpoint this[int index]
		{
			get
			{
				SceneViewpoint result;

				result= this.viewpoints[index];

				GC.KeepAlive(this);
				
				return result;
			}
		}

		/// <summary>
		/// Negative values are ignored, and values past the end are clamped to the last index. For
		/// example, with Count 3, setting 7 gives 2 and setting -1 leaves the index unchanged.
		/// </summary>
		public int CurrentIndex
		{
			get
			{
				return this.currentIndex;
			}
			set
			{
				if(value>= 0)
				{
					if(value< this.Count)
						this.currentIndex= value;

					else
						this.currentIndex= this.Count- 1;
				}
			}
		}
		#endregion

		internal void Initialize()
		{
			this.viewpoints.Clear();

			this.currentIndex= 0;

			this.viewpoints.Add(new SceneViewpoint());

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The copy is appended at the end. With setCurrentIndex, the new entry becomes current.
		/// </summary>
		public void Add(SceneViewpoint vp, bool setCurrentIndex)
		{
			SceneViewpoint toAdd;
					
			toAdd= new SceneViewpoint();
			toAdd.Copy(vp);

			this.viewpoints.Add(toAdd);

			if(setCurrentIndex)
				this.CurrentIndex= this.Count- 1;
		}

		public void Insert(int index, SceneViewpoint vp)
		{
			SceneViewpoint toInsert;
					
			toInsert= new SceneViewpoint();
			toInsert.Copy(vp);

			// currentIndex is not shifted, so inserting at or before it makes the index point to a
			// different viewpoint.
			this.viewpoints.Insert(index, toInsert);

			GC.KeepAlive(this);
		}

		public void RemoveAt(int index)
		{
			if(index>= 0 && index< this.viewpoints.Count)
			{
				this.viewpoints.RemoveAt(index);

				// If the list becomes empty, currentIndex keeps its old value.
				if(this.currentIndex>= this.viewpoints.Count && this.viewpoints.Count> 0)
					this.currentIndex= this.viewpoints.Count- 1;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Walks backwards so that removing an entry does not skip the next one; every entry with a
		/// matching guid is removed, compared case-insensitively. The current index is only
		/// clamped to the last entry.
		/// </summary>
		public void Remove(string guid)
		{
			int index;
			
			index= this.Count- 1;
			if(index>= 0)
				do
				{
					if(String.Compare(this.viewpoints[index].Guid, guid, true)== 0)
						this.RemoveAt(index);

				}while(--index>= 0);
		}

		/// <summary>
		/// Matches with SceneViewpoint.Equals, so an equal copy is found as well as the same
		/// instance.
		/// </summary>
		public int IndexOf(SceneViewpoint vp)
		{
			int index;

			if(vp!= null)
				for(index= 0; index< this.Count; index++)
					if(this.viewpoints[index].Equals(vp))
					{
						GC.KeepAlive(this);

						return index;
					}

			GC.KeepAlive(this);

			return -1;
		}

		/// <summary>
		/// indexList[n] is the old position that moves to new position n, and the list must be a
		/// permutation of 0..Count-1. For example, with [2,0,1] and current 0, the new order is old
		/// 2, old 0, old 1. The current index becomes 1, the new position of old 0.
		/// </summary>
		public bool Sort(List<int> indexList)
		{
			int index, sort;
			SceneViewpoint[] buffer;
			Int32Collection checkSet;

			if(indexList.Count != this.Count)
				return false;

			checkSet= new Int32Collection();

			foreach(int i in indexList)
			{
				if(checkSet.Contains(i))
				{
					GC.KeepAlive(this);
					
					return false;
				}

				else if(i< 0 || i>= this.Count)
				{
					GC.KeepAlive(this);
					
					return false;
				}

				checkSet.Add(i);
			}

			buffer= new SceneViewpoint[this.Count];
			for(index= 0; index< this.Count; index++)
			{
				sort= indexList[index];

				buffer[index]= this.viewpoints[sort];
			}


			this.viewpoints.Clear();
			this.viewpoints.AddRange(buffer.OfType<SceneViewpoint>());

			index= indexList.IndexOf(this.currentIndex);
			if(index>= 0)
				this.currentIndex= index;

			return true;
		}

		public void PurgeMarkupItems()
		{
			MarkupItems markupItems;

			foreach(SceneViewpoint viewpoint in this.viewpoints)
			{
				markupItems= viewpoint.MarkupItems;
				
				if(markupItems!= null)
					markupItems.Purge();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// The guid is compared case-insensitively; null is returned when nothing matches.
		/// </summary>
		public SceneViewpoint Find(string guid)
		{
			SceneViewpoint result;

			foreach(SceneViewpoint vp in this.viewpoints)
			{
				if(String.Compare(vp.Guid, guid, true)== 0)
				{
					result= vp;

					GC.KeepAlive(this);

					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the position of the first viewpoint that holds the comment guid, or -1 if none
		/// does.
		/// </summary>
		public int GetViewpointIndex(string commentGuid)
		{
			int index;
			
			index= 0;
			foreach(SceneViewpoint vp in this.viewpoints)
			{
				if(vp.ContainsCommentGuid(commentGuid))
				{
					GC.KeepAlive(this);

					return index;
				}
				index+= 1;
			}

			return -1;
		}

		public SceneViewpoint GetViewpoint(string commentGuid)
		{
			SceneViewpoint result;

			foreach(SceneViewpoint vp in this.viewpoints)
			{
				if(vp.ContainsCommentGuid(commentGuid))
				{
					result= vp;

					GC.KeepAlive(this);

					return result;
				}
			}

			return null;
		}

		public bool ContainsCommentGuid(string commentGuid)
		{
			bool result;

			result= GetViewpoint(commentGuid)!= null;

			return result;
		}

		/// <summary>
		/// Returns false without changing anything when the index is out of range.
		/// </summary>
		public bool SetCommentGuid(int index, string commentGuid)
		{
			if(index>= 0 && index< this.viewpoints.Count)
			{
				this.viewpoints[index].AddCommentGuid(commentGuid);

				GC.KeepAlive(this);

				return true;
			}
			else
				return false;
		}

		public bool RemoveCommentGuid(int index, string commentGuid)
		{
			if(index>= 0 && index< this.viewpoints.Count)
			{
				this.viewpoints[index].RemoveCommentGuid(commentGuid);

				GC.KeepAlive(this);

				return true;
			}
			else
				return false;
		}

		public bool HasCommentGuid(int index)
		{
			bool result;

			if(index>= 0 && index< this.viewpoints.Count)
			{
				result= this.viewpoints[index].HasCommentGuid();
				GC.KeepAlive(this);

				return result;
			}

			GC.KeepAlive(this);
				
			return false;
		}

		/// <summary>
		/// Each viewpoint is copied deeply. currentIndex is taken over without checking it against
		/// the new count.
		/// </summary>
		public void Copy(SceneViewpoints source)
		{
			SceneViewpoint toCopy;

			this.viewpoints.Clear();

			foreach(SceneViewpoint vp in source.viewpoints)
			{
				toCopy= new SceneViewpoint();
				toCopy.Copy(vp);
				this.viewpoints.Add(toCopy);
			}

			this.currentIndex= source.currentIndex;
		}

		public SceneViewpoints Clone()
		{
			SceneViewpoints result;

			result= new SceneViewpoints();
			result.Copy(this);

			return result;
		}

		/// <summary>
		/// Compares the entries pairwise in order; currentIndex is not compared.
		/// </summary>
		public bool Equals(SceneViewpoints vp)
		{
			int index;

			if(vp== null)
				return false;

			if(this.Count!= vp.Count)
			{
				GC.KeepAlive(this);

				return false;
			}
			
			for(index= 0; index< this.Count; index++)
			{
				if(!this.viewpoints[index].Equals(vp.viewpoints[index]))
				{
					return false;
				}
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// For each comment guid on vp, removes that guid from the first viewpoint in this list
		/// that holds it, and only from that one.
		/// </summary>
		public void BCFNormalizeCommentGuid(SceneViewpoint vp)
		{
			SceneViewpoint equalVp;
			
			foreach(string commentGuid in vp.GetCommentGuids())
			{
				equalVp= this.GetViewpoint(commentGuid);

				if(equalVp!= null)
					equalVp.RemoveCommentGuid(commentGuid);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves the viewpoints found by the guids to the front in guid order, and the rest keep
		/// their relative order. For example, with [A,B,C], current 2 (C), and guids [C, A], the
		/// result is [C,A,B] with current 0. Guids that are not found are skipped. If the old
		/// current viewpoint can't be found again, the index falls back to 0.
		/// </summary>
		public void BCFSort(IList<string> guids)
		{
			SceneViewpoint vp, viewpoint;
			List<SceneViewpoint> links;
			int index, sVp;
			List<SceneViewpoint> sortList;

			sortList= new List<SceneViewpoint>(this.viewpoints);

			links= new List<SceneViewpoint>();
			viewpoint= this.Current;
			foreach(string guid in guids)
			{
				int compare;
				
				vp= this.Find(guid);
				
				if(vp!= null)
				{
					links.Add(vp);
					sortList.Remove(vp);

					compare= this.currentIndex;
					if(this.IndexOf(vp)== compare)
						viewpoint= vp;
				}
			}

			links.AddRange(sortList);

			index= links.IndexOf(viewpoint);
			this.viewpoints= links;

			sVp= (index>= 0 ? index: 0);
			this.currentIndex= sVp;
		}

		public virtual IEnumerator<SceneViewpoint> GetEnumerator()
		{
			IEnumerator<SceneViewpoint> result;

			result= this.viewpoints.GetEnumerator();

			GC.KeepAlive(this);

			return result;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// The default viewpoint is always read under an empty key, whatever key is passed,
		/// followed by vpCount further entries.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			int ix;
			SceneViewpoint vp;
			int localVpCount;
			string localKey;

			this.viewpoints.Clear();
			vp= new SceneViewpoint();
			vp.Read(reader, "");
			this.viewpoints.Add(vp);

			localVpCount= 0;
			reader.ReadInt32(key+ "vpCount", ref localVpCount);
			for(ix= 0; ix< localVpCount; ix++)
			{
				vp= new SceneViewpoint();

				localKey= key+"vp"+ix.ToString()+ ".";
				vp.Read(reader, localKey);
				
				this.viewpoints.Add(vp);
			}

			this.currentIndex= 0;
		}

		/// <summary>
		/// Entries after the default are renumbered from 0, and vpCount leaves out the default. For
		/// example, Count 3 writes the default, then vp0 (index 1) and vp1 (index 2), with vpCount
		/// 2.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			int ix, localVpCount;
			string localKey;

			if(this.viewpoints.Count> 0)
				this.viewpoints[0].Write(writer, "");

			localVpCount= 0;
			for(ix= 1; ix< this.viewpoints.Count; ix++)
			{
				localKey= key+ "vp"+ localVpCount.ToString()+ ".";
				this.viewpoints[ix].Write(writer, localKey);
				localVpCount+= 1;
			}

			writer.WriteInt32(key+ "vpCount", localVpCount);

			GC.KeepAlive(this);
		}
	}
}
