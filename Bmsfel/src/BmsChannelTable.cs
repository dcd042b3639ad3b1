/*
 * Stores channels in one array slot per channel number, sized BmsWord.MAX.Value + 1, with empty
 * slots left null. Set files a channel under its Number and replaces whatever was there, and the
 * word, string and int indexers read that same slot back. foreach over the table uses
 * BmsChannelEnumerator, which skips null slots, so Clone sees only filled numbers.
 */
using System;
using System.Collections;

namespace Bmsfel
{
	public class BmsChannelTable: ICloneable, IEnumerable
	{
		private BmsChannel[] ary;
		
		public BmsChannelTable()
		{
			ary = new BmsChannel[BmsWord.MAX.Value + 1];
		}

		public virtual int Length
		{ 
			get 
			{
				return ary.Length;
			}
		}

		public virtual bool IsFixedSize
		{
			get 
			{
				return ary.IsFixedSize;
			}
		}

		public virtual bool IsReadOnly
		{
			get 
			{
				return ary.IsReadOnly;
			}
		}

		public virtual bool IsSynchronized
		{ 
			get 
			{
				return ary.IsSynchronized;
			}
		}

		public virtual object SyncRoot
		{ 
			get 
			{
				return ary.SyncRoot;
			}
		}

		public virtual BmsChannel this[BmsWord word]
		{
			get
			{
				return ary[word.Value];
			}
		}

		public virtual BmsChannel this[string str]
		{
			get
			{
				return ary[BmsWord.StrToShort(str)];
			}
		}

		public virtual BmsChannel this[int index]
		{
			get
			{
				return ary[index];
			}
		}

		public virtual int Count
		{
			get
			{
				int count = 0;
				foreach(BmsChannel ch in ary) if (ch != null) ++count;
				return count;
			}
		}

		public virtual BmsChannelTable Clone()
		{			
			BmsChannelTable result = new BmsChannelTable();
			foreach(BmsChannel ch in this) result.Set(ch.Clone());
			return result;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public virtual void CopyTo(BmsChannelTable dest, int index)
		{
			ary.CopyTo(dest.ary, index);
		}

		/// <summary>
		/// foreach binds to this typed method, so callers get only non-null channels; the explicit
		/// IEnumerable version below yields the raw slots, nulls included.
		/// </summary>
		public virtual BmsChannelEnumerator GetEnumerator()
		{
			return new BmsChannelEnumerator(ary.GetEnumerator());
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ary.GetEnumerator();
		}

		public virtual BmsChannel GetValue(BmsWord word)
		{
			return this[word];
		}

		public virtual BmsChannel GetValue(int index)
		{
			return this[index];
		}

		public virtual BmsChannel GetValue(string str)
		{
			return this[str];
		}

		public virtual void Set(BmsChannel channel)
		{
			ary[channel.Number.Value] = channel;
		}

		public virtual void SetValue(BmsChannel value)
		{
			Set(value);
		}

		public virtual void Clear()
		{
			Array.Clear(ary,0,ary.Length);
		}

		public int LastIndexOfNonZeroWord
		{
			get
			{
				// Starting at -1 means an empty table yields -1; each slot's NextChannel chain is
				// walked too, and the largest index found wins.
				int last = -1;

				foreach(BmsChannel ch in ary) {
					for(BmsChannel c = ch; c != null; c = c.NextChannel)
					{
						int i = c.LastIndexOfNonZeroWord;
						last = (i > last ? i : last);
					}
				}

				return last;
			}
		}

	}

	/// <summary>
	/// BmsChannelTable に対する列挙子です。
	/// </summary>
	public class BmsChannelEnumerator
	{
		private IEnumerator enumerator;

		internal BmsChannelEnumerator(IEnumerator enumerator)
		{
			this.enumerator = enumerator;
		}

		public BmsChannel Current
		{
			get
			{
				return (BmsChannel)enumerator.Current;
			}
		}

		/// <summary>
		/// Keeps advancing past null slots and returns false once the array runs out, so after a
		/// true result Current is never null.
		/// </summary>
		public bool MoveNext()
		{
			bool isSuccessToMove;
			do
			{
				isSuccessToMove = enumerator.MoveNext();
				if (!isSuccessToMove) break;
			} while(enumerator.Current == null);
			return isSuccessToMove;		
		}

		public void Reset()
		{
			enumerator.Reset();
		}
	}
}
