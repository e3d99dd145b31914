/*
 * Combines several equality comparers into one. Two values count as equal only when every stored
 * comparer agrees. The hash code mixes each comparer's hash in array order. Every constructor
 * rejects null comparers, and the array and sequence forms also reject empty input. The validated
 * comparers go into one private array, which Equals and GetHashCode both read.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValleLia.Tools
{
	public sealed class CombinedEqualityComparer<T> : IEqualityComparer<T>
	{
		/// <summary>
		/// Never empty and free of nulls once a constructor returns. Its order sets the order in
		/// which Equals consults comparers and the order in which GetHashCode mixes hashes.
		/// </summary>
		private IEqualityComparer<T>[] comparers;




		public CombinedEqualityComparer(IEqualityComparer<T> comparer1)
		{
			if (comparer1 == null)
			{
				throw new ArgumentNullException();
			}
			comparers = new IEqualityComparer<T>[] { comparer1 };
		}
		public CombinedEqualityComparer(IEqualityComparer<T> comparer1, IEqualityComparer<T> comparer2)
		{
			if (comparer1 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer2 == null)
			{
				throw new ArgumentNullException();
			}
			comparers = new IEqualityComparer<T>[] { comparer1, comparer2 };
		}
		public CombinedEqualityComparer(IEqualityComparer<T> comparer1, IEqualityComparer<T> comparer2, IEqualityComparer<T> comparer3)
		{
			if (comparer1 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer2 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer3 == null)
			{
				throw new ArgumentNullException();
			}
			comparers = new IEqualityComparer<T>[] { comparer1, comparer2, comparer3 };
		}
		public CombinedEqualityComparer(IEqualityComparer<T> comparer1, IEqualityComparer<T> comparer2, IEqualityComparer<T> comparer3, IEqualityComparer<T> comparer4)
		{
			if (comparer1 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer2 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer3 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer4 == null)
			{
				throw new ArgumentNullException();
			}
			comparers = new IEqualityComparer<T>[] { comparer1, comparer2, comparer3, comparer4 };
		}
		public CombinedEqualityComparer(IEqualityComparer<T> comparer1, IEqualityComparer<T> comparer2, IEqualityComparer<T> comparer3, IEqualityComparer<T> comparer4, IEqualityComparer<T> comparer5)
		{
			if (comparer1 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer2 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer3 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer4 == null)
			{
				throw new ArgumentNullException();
			}
			if (comparer5 == null)
			{
				throw new ArgumentNullException();
			}
			comparers = new IEqualityComparer<T>[] { comparer1, comparer2, comparer3, comparer4, comparer5 };
		}
		/// <summary>
		/// A null array throws ArgumentNullException, while an empty array or any null element
		/// throws ArgumentException. Changes the caller makes to the passed array afterwards do not
		/// reach this comparer.
		/// </summary>
		public CombinedEqualityComparer(params IEqualityComparer<T>[] comparers)
		{
			if (comparers == null)
			{
				throw new ArgumentNullException();
			}
			int length = comparers.Length;
			if (length == 0)
			{
				throw new ArgumentException();
			}
			for (int i = 0; i < length; i++)
			{
				if (comparers[i] == null)
				{
					throw new ArgumentException();
				}
			}

			this.comparers = comparers.ToArray();	// copy
		}
		/// <summary>
		/// The sequence is enumerated exactly once by ToArray, and then the same empty and
		/// null-element checks as the params form run on that array.
		/// </summary>
		public CombinedEqualityComparer(IEnumerable<IEqualityComparer<T>> comparers)
		{
			if (comparers == null)
			{
				throw new ArgumentNullException();
			}


			IEqualityComparer<T>[] array = comparers.ToArray();	// copy
			this.comparers = array;

			int length = array.Length;
			if (length == 0)
			{
				throw new ArgumentException();
			}
			for (int i = 0; i < length; i++)
			{
				if (array[i] == null)
				{
					throw new ArgumentException();
				}
			}
		}




		/// <summary>
		/// Advances i past each comparer that reports equal and stops at the first that does not.
		/// The result is true only if i reached the end. With three comparers where the second says
		/// unequal, i stops at 1, 1 != 3 gives false, and the third is never called.
		/// </summary>
		public bool Equals(T x, T y)
		{
			IEqualityComparer<T>[] comparers;
			int i = 0;
			for (; ; )
			{
				comparers = this.comparers;
				if (
					(i < comparers.Length) &&
					comparers[i].Equals(x, y)
				) {
					i++;
					continue;
				}
				break;
			}
			return i == comparers.Length;
		}
		/// <summary>
		/// Folds hashes left to right as hash = h ^ (hash * 33), starting from 0. With comparer
		/// hashes 5 then 2, the result is 5 after the first step and 2 ^ 165 = 167 after the
		/// second.
		/// </summary>
		public int GetHashCode(T obj)
		{
			int hashCode = 0;
			IEqualityComparer<T>[] comparers;
			for (int i = 0; ; i++)
			{
				comparers = this.comparers;
				if (i > comparers.Length - 1)
				{
					break;
				}
				hashCode = comparers[i].GetHashCode(obj) ^ (hashCode * 33);
			}

			return hashCode;
		}
	}
}
