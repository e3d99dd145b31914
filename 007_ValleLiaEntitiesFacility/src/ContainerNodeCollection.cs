/*
 * Holds sets of container nodes in two forms. ContainerNodeDictionary looks nodes up by their ID,
 * and a later Add with the same ID replaces the earlier node. ContainerNodeCollection keys each
 * node by the node object itself and skips a node that is already present. GetDictionary turns a
 * collection into an ID-keyed dictionary. Enumerating a collection yields its nodes in the order
 * of the underlying dictionary.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
	public class ContainerNodeDictionary
	{
		public int Count
		{
			get
			{
				int count = this.dictionary.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public Dictionary<uint, ContainerNode>.ValueCollection Values
		{
			get
			{
				Dictionary<uint, ContainerNode>.ValueCollection values = this.dictionary.Values;
				GC.KeepAlive(this);
				return values;
			}
		}

		public Dictionary<uint, ContainerNode>.KeyCollection Keys
		{
			get
			{
				Dictionary<uint, ContainerNode>.KeyCollection keys = this.dictionary.Keys;
				GC.KeepAlive(this);
				return keys;
			}
		}

		/// <summary>
		/// An unknown id gives null rather than an exception, so callers must check the result.
		/// </summary>
		public ContainerNode this[uint id]
		{
			get
			{
				ContainerNode result = null;
				if (this.dictionary.TryGetValue(id, out result))
				{
					GC.KeepAlive(this);
					return result;
				}
				return null;
			}
		}

		public bool Contains(uint id)
		{
			bool result = this.dictionary.ContainsKey(id);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Writing through the indexer rather than calling Dictionary.Add means a second node with
		/// the same ID overwrites the first instead of throwing. The node itself must not be null,
		/// because its ID is read first.
		/// </summary>
		public void Add(ContainerNode node)
		{
			this.dictionary[node.ID] = node;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Removing an id that is not present does nothing.
		/// </summary>
		public void Remove(uint id)
		{
			this.dictionary.Remove(id);
			GC.KeepAlive(this);
		}

		public ContainerNodeDictionary()
		{
			this.dictionary = new Dictionary<uint, ContainerNode>();
		}

		/// <summary>
		/// Maps each node ID to its node, so each ID holds at most one node.
		/// </summary>
		private Dictionary<uint, ContainerNode> dictionary;
	}

	public class ContainerNodeCollection : System.Collections.IEnumerable
	{
		public int Count
		{
			get
			{
				int count = this.dictionary.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		/// <summary>
		/// Each ID is followed by a comma, so nodes with IDs 3 and 7 give "IDs = 3,7," and an empty
		/// collection gives "IDs = ".
		/// </summary>
		public string DebugString
		{
			get
			{
				string debugString = "IDs = ";
				foreach (ContainerNode containerNode in this.dictionary.Values)
				{
					debugString = debugString + containerNode.ID.ToString() + ",";
				}
				GC.KeepAlive(this);
				return debugString;
			}
		}

		/// <summary>
		/// Membership is a key lookup on the node object, so it follows ContainerNode's own
		/// equality and hashing.
		/// </summary>
		public bool Contains(ContainerNode node)
		{
			bool result = this.dictionary.ContainsKey(node);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// A null list is ignored. Nodes already in the collection, including repeats within the
		/// list, are skipped instead of making Dictionary.Add throw.
		/// </summary>
		public void Add(List<ContainerNode> nodes)
		{
			bool hasNodes = nodes != null;
			if (hasNodes)
			{
				foreach (ContainerNode containerNode in nodes)
				{
					bool isNew = !this.dictionary.ContainsKey(containerNode);
					if (isNew)
					{
						this.dictionary.Add(containerNode, containerNode);
					}
				}
				GC.KeepAlive(this);
			}
		}

		public void Add(ContainerNodeCollection nodes)
		{
			bool hasNodes = nodes != null;
			if (hasNodes)
			{
				// Walks the other collection through its non-generic enumerator, so each element
				// has to be cast back to ContainerNode.
				foreach (object obj in nodes)
				{
					ContainerNode containerNode = (ContainerNode)obj;
					bool isNew = !this.dictionary.ContainsKey(containerNode);
					if (isNew)
					{
						this.dictionary.Add(containerNode, containerNode);
					}
				}
				GC.KeepAlive(this);
			}
		}

		public void Add(ContainerNode node)
		{
			bool isNew = !this.dictionary.ContainsKey(node);
			if (isNew)
			{
				this.dictionary.Add(node, node);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rebuilds the set from the nodes not found in the argument rather than removing them in
		/// place. An empty argument leaves everything unchanged, and a null argument throws at the
		/// Count check.
		/// </summary>
		public void Remove(ContainerNodeCollection nodes)
		{
			bool isEmpty = nodes.Count <= 0;
			if (isEmpty)
			{
				GC.KeepAlive(this);
			}
			else
			{
				Dictionary<ContainerNode, ContainerNode> localDictionary = new Dictionary<ContainerNode, ContainerNode>();
				foreach (ContainerNode containerNode in this.dictionary.Values)
				{
					bool keepNode = !nodes.dictionary.ContainsKey(containerNode);
					GC.KeepAlive(nodes);
					if (keepNode)
					{
						localDictionary.Add(containerNode, containerNode);
					}
				}
				// Swapping in the new dictionary means any enumerator taken before this call still
				// walks the old contents.
				this.dictionary = localDictionary;
			}
		}

		public void Remove(ContainerNode node)
		{
			this.dictionary.Remove(node);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			this.dictionary.Clear();
			GC.KeepAlive(this);
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.IEnumerator enumerator = this.dictionary.Values.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		/// <summary>
		/// Nodes with ID 0 are left out. If two nodes share an ID, the one enumerated later wins,
		/// because ContainerNodeDictionary.Add overwrites.
		/// </summary>
		public ContainerNodeDictionary GetDictionary()
		{
			ContainerNodeDictionary result = new ContainerNodeDictionary();
			foreach (ContainerNode containerNode in this.dictionary.Values)
			{
				bool hasID = containerNode.ID != 0U;
				if (hasID)
				{
					result.Add(containerNode);
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The copy gets its own dictionary, so later adds and removes on either collection do not
		/// affect the other, though both hold the same node references.
		/// </summary>
		public ContainerNodeCollection(ContainerNodeCollection nodes)
		{
			this.dictionary = new Dictionary<ContainerNode, ContainerNode>(nodes.dictionary);
		}

		/// <summary>
		/// A null list gives an empty collection; duplicates in the list are dropped by Add.
		/// </summary>
		public ContainerNodeCollection(List<ContainerNode> nodes)
		{
			this.dictionary = new Dictionary<ContainerNode, ContainerNode>();
			if (nodes != null)
			{
				this.Add(nodes);
			}
		}

		public ContainerNodeCollection()
		{
			this.dictionary = new Dictionary<ContainerNode, ContainerNode>();
		}

		private Dictionary<ContainerNode, ContainerNode> dictionary;
	}
}
