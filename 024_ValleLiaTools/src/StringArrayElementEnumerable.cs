/*
 * Yields one column from a sequence of string rows: for each row, the element at a fixed index. It
 * is lazy: each GetEnumerator call wraps a fresh enumerator of the rows, and MoveNext and Reset
 * are forwarded to it. The element is looked up only when Current is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools {
	public class StringArrayElementEnumerable : IEnumerable<string> {
		private IEnumerable<IEnumerable<string>> source;
		private int index;

		public StringArrayElementEnumerable(IEnumerable<IEnumerable<string>> source, int index) {
			this.source = source;
			this.index = index;
		}

		public IEnumerator<string> GetEnumerator() {
			var index_ = index;
            return new StringArrayElementEnumerator(source.GetEnumerator(), index_);
		}

		public virtual IEnumerator GetObjectEnumerator() {
            return this.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
            return this.GetObjectEnumerator();
		}

        private class StringArrayElementEnumerator : IEnumerator<string> {
            private IEnumerator<IEnumerable<string>> source;
            private int index;

            public StringArrayElementEnumerator(IEnumerator<IEnumerable<string>> source, int index) {
                this.source = source;
                this.index = index;
            }

			public string Current {
				get {
					// A null row yields null, and ElementAtOrDefault gives null when the index is
					// negative or past the row's end.
					var value = source.Current;
					if (value == null) {
						return null;
					}
					return value.ElementAtOrDefault(index);
				}
			}

            object System.Collections.IEnumerator.Current {
				get { return this.Current; }
			}

            public virtual bool MoveNext() {
                var succeeded = source.MoveNext();
				GC.KeepAlive(this);
                return succeeded;
            }

            public virtual void Reset() {
                source.Reset();
				GC.KeepAlive(this);
            }

			/// <summary>
			/// Only the disposing path releases the row enumerator; the class has no finalizer
			/// calling this with false.
			/// </summary>
			protected virtual void Dispose(bool disposing) {
				if (disposing) {
                    ReleaseSource();
				}
			}

            /// <summary>
            /// Nulling the field after disposing makes a second Dispose do nothing.
            /// </summary>
            private void ReleaseSource() {
                var source_ = source;
                if (source_ != null) {
                    source_.Dispose();
                    source = null;
                }
            }

			/* IDispose */
            public void Dispose() {
                Dispose(true);
                System.GC.SuppressFinalize(this);
				GC.KeepAlive(this);
            }
        }
	}
}
