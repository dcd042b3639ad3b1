using System;
using System.Collections;
using System.Text;

namespace Bmsfel
{
	/// <summary>
	/// <description>含まれる内容は全て BmsWord </description>
	/// </summary>
	public class BmsBuffer : ICloneable
	{
		/// <summary>
		/// ！実装上の注意！
		/// 値。すべて BmsWord です
		/// </summary>
		protected BmsWord[] ary;

		/// <summary>
		/// 初期長なしでバッファを初期化するコンストラクタ
		/// </summary>
		public BmsBuffer() : this(0)
		{}

		/// <summary>
		/// 初期長を指定してバッファを初期化するコンストラクタ
		/// </summary>
		public BmsBuffer(int length)
		{
			// A length of 0 is allowed and gives an empty buffer.
			ary = new BmsWord[length];
		}

		/// <value>
		/// バッファの長さ
		/// </value>
		public virtual int Length
		{
			get{ return ary.Length; }
		}

		/// <value>
		/// バッファ(BmsBufer, 得られた長さは固定です)
		/// </value>
		public virtual bool IsFixedSize
		{
			get{ return ary.IsFixedSize; }
		}

		/// <value>
		/// バッファが読み取り専用かどうか(BmsBufer, 常に false です)
		/// </value>
		public virtual bool IsReadOnly
		{
			get{ return ary.IsReadOnly; }
		}

		/// <value>
		/// バッファがスレッドセーフか(BmsBufer, 常に false です)
		/// </value>
		public virtual bool IsSynchronized
		{
			get{ return ary.IsSynchronized; }
		}

		/// <value>
		/// Synchronized なためのオブジェクト(BmsBufer, IsSynchronized = false なのでオブジェクト自身)
		/// </value>
		public virtual object SyncRoot
		{
			get{ return ary.SyncRoot; }
		}

		/// <value>
		/// 0 でない要素数 
		/// </value>
		public virtual int Count
		{
			// Only cells different from MIN are counted; the length of the array is not.
			get {
				int tmpCount = 0;
				foreach(BmsWord cell in ary) {
					if(cell != BmsWord.MIN)
						tmpCount++;
				}
				return tmpCount;
			}
		}

		/// <summary>
		/// ！実装上の注意！
		/// BmsWord です。BmsBuffer[int] のバッファアクセスで使います。
		/// </summary>
		public virtual BmsWord this[int index]
		{
			get{ return ary[index]; }
			set{ ary[index] = value; }
		}

		/// <summary>
		/// バッファのディープコピーを作成する
		/// </summary>
		public virtual BmsBuffer Clone()
		{
			BmsBuffer newInstance = new BmsBuffer();
			// The clone gets its own array, so writing a cell in one buffer does not show in the
			// other.
			newInstance.ary = (BmsWord[])ary.Clone();
			return newInstance;
		}

		/// <summary>
		/// バッファのディープコピーを作成する ICloneable 用
		/// </summary>
		object ICloneable.Clone()
		{ return this.Clone(); }

		/// <summary>
		/// バッファを指定された配列へ index の場所からコピーします。
		/// </summary>
		public virtual void CopyTo(BmsBuffer dest, int index)
		{ ary.CopyTo(dest.ary, index); }

		
		/// <summary>
		/// IEnumerator を返します
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{ return ary.GetEnumerator(); }

		/// <summary>
		/// 得られる値は BmsWord です
		/// </summary>
		public virtual BmsWord GetValue(int index)
		{ return this[index]; }
		/// <summary>
		/// 得られる値は BmsWord です
		/// </summary>
		public virtual BmsWord[] GetValue(params int[] indices)
		{ return Array.ConvertAll(indices, i => this[i]); }

		/// <summary>
		/// value には BmsWord が渡されることが前提です。
		/// </summary>
		public virtual void SetValue(BmsWord value, int index)
		{ this[index] = value; }
		/// <summary>
		/// value には BmsWord が渡されることが前提です。
		/// </summary>
		public virtual void SetValue(BmsWord value, params int[] indices)
		{ ary.SetValue(value, indices); }
		
		/// <summary>
		/// アレイを "00" で初期化します
		/// </summary>
		public virtual void Clear()
		{ Array.Clear(ary, BmsWord.MIN.ToInt32(), ary.Length); }
		
		/// <summary>
		/// 0 番目から [value] を検索し、なければ -1 を返し、あれば 0 以上の index を返す
		/// </summary>
		public virtual int IndexOf(BmsWord value)
		{ return IndexOf(value, 0, ary.Length); }

		/// <summary>
		/// startIndex 番目から [value] を検索し、なければ -1 を返し、あれば startIndex
		/// 以上の index を返す
		/// </summary>
		public virtual int IndexOf(BmsWord value, int startIndex)
		{ return IndexOf(value, startIndex, ary.Length - startIndex); }
		
		/// <summary>
		/// startIndex 番目から count 個の要素の値が [value] か調べて、
		/// なければ -1 を返し、あれば startIndex	以上の index を返す
		/// </summary>
		public virtual int IndexOf(BmsWord value, int startIndex, int count)
		{ return Array.IndexOf(ary, value, startIndex, count); }

		/// <summary>
		/// 末尾から [value] を検索し、なければ -1 を返し、
		/// あれば 0 以上の index を返す
		/// </summary>
		public virtual int LastIndexOf(BmsWord value)
		{ return LastIndexOf(value, ary.Length - 1, ary.Length); }

		/// <summary>
		/// startIndex 番目から [value] を検索し、なければ -1 を返し、
		/// あれば startIndex 以上の index を以下へ返す
		/// </summary>
		/// <remarks>
		/// 指定された index の要素まで調べます
		/// </remarks>
		public virtual int LastIndexOf(BmsWord value, int startIndex)
		{ return LastIndexOf(value, startIndex, startIndex + 1); }
		
		/// <summary>
		/// startIndex 番目から count 個の要素の値が [value] か
		/// 調べて、なければ -1 を返し、あれば startIndex 以上の index を以下へ返す
		/// </summary>
		public virtual int LastIndexOf(BmsWord value, int startIndex, int count)
		{ return Array.LastIndexOf(ary, value, startIndex, count); }
		
		/// <summary>
		/// バッファの文字列化します。
		/// </summary>
		public override string ToString()
		{
			// Finds the widest step that still lands on every non-zero cell: the gcd of the length
			// and each non-zero index. Index 0 is always on that grid. With length 384 and words
			// at 0, 96 and 192, the step is 96 and four words are written.
			int paddingLen = ary.Length;
			int n;
			for(n = 1; n < ary.Length; n++) {
				if(ary[n] != BmsWord.MIN)
					paddingLen = gcd(paddingLen, n);
			}

			// Each word is two characters, so the capacity is the number of grid points times 2.
			StringBuilder builder = new StringBuilder(ary.Length / paddingLen * 2);
			for(int i = 0; i < ary.Length; i += paddingLen) {
				builder.Append(ary[i].ToString());
			}
			return builder.ToString();
		}

		private int gcd(int x, int y)
		{
			// Callers pass only positive values here (the length and an index of 1 or more), so
			// the result is at least 1.
			if(x == 0 || y == 0)
				return 0;
			while(x != y) {
				if(x > y) x -= y;
				else      y -= x;
			}
			return x;
		}
		
		/// <summary>
		/// 指定された index 以下を文字列へ変換します
		/// </summary>
		public virtual string ToStringTo(int from, int to)
		{ return ToStringLength(from, to - from + 1); }

		/// <summary>
		/// 指定された index から length 個の配列を文字列へ変換します
		/// </summary>
		public virtual string ToStringLength(int from, int length)
		{
			// Same reduction as ToString, over the window [from, from + length). The reads go
			// through the virtual indexer, so a BmsChannel may grow while it is being printed.
			int paddingLen = length;
			int n;
			for(n = 1; n < length; n++) {
				if(this[from + n] != BmsWord.MIN)
					paddingLen = gcd(paddingLen, n);
			}
			
			StringBuilder builder = new StringBuilder(length / paddingLen * 2);
			for(int i = 0; i < length; i += paddingLen) {
				builder.Append(this[from + i].ToString());
			}
			return builder.ToString();
		}
		
		/// <summary>
		/// inputBuffer のデータを上書きマージします。
		/// 上書き規則は、より短いほうの長さまで重複している 0 以外を上書きします。
		/// </summary>
		/// <remarks>
		/// 例えば
		/// A:[ 1, 1, 1, 0, 2]<br/>
		/// B:[ 2, 0, 2, 3, 1]<br/>
		/// に対して <br />
		/// C = A.Merge(B) => [2, 1, 2, 3, 1]<br/>
		/// になります
		/// </remarks>
		public virtual BmsBuffer Merge(BmsBuffer inputBuffer)
		{ return this.Merge(0, inputBuffer); }

		/// <summary>
		/// inputBuffer のデータを nth の場所から上書きマージします。
		/// 上書き規則は、より短いほうの長さまで重複している 0 以外を上書きします。
		/// </summary>
		/// <remarks>
		/// 例えば
		/// A:[ 1, 1, 1, 0, 2]<br/>
		/// B:[ 2, 0, 2, 3, 1]<br/>
		/// に対して <br />
		/// C = A.Merge(1, B) => [1, 2, 1, 2, 3]<br/>
		/// D = A.Merge(3, B) => [1, 1, 1, 2, 2]<br/>
		/// になります
		/// </remarks>
		public virtual BmsBuffer Merge(int nth, BmsBuffer inputBuffer)
		{
			// Works on a clone; this buffer is left unchanged and the merged result is returned.
			BmsBuffer newInstance = this.Clone();
			// Input cells past the end of the clone are dropped, because the loop stops at the
			// shorter of the two ranges.
			for(int i = 0; nth + i < newInstance.ary.Length && i < inputBuffer.ary.Length; i++) {
				// MIN cells in the input never erase what is already there; only non-MIN cells
				// overwrite.
				if(inputBuffer[i] != BmsWord.MIN) newInstance[nth + i] = inputBuffer[i];
			}
			return newInstance;
		}
		
		/// <summary>
		/// バッファの要素数を調整します。
		/// 不足分は 0 で、超過分は切り捨てられた値が返ります。
		/// </summary>
		/// <remarks>
		/// 例:<br/>
		/// でバッファが
		/// A:[ 1, 2, 0, 2, 3, 1, 0, 0, 1]<br/>
		/// とした時に<br/>
		/// A.SliceTo(0, 4)がバッファの切り出しで<br/>
		/// B:[ 1, 2, 0, 2, 3]<br/>
		/// A.SliceTo(0, 9)がバッファの拡張で<br/>
		/// C:[ 1, 2, 0, 2, 3, 1, 0, 0, 1, 0]<br/>
		/// になります
		/// </remarks>
		public virtual BmsBuffer SliceTo(int from, int to)
		{ return SliceLength(from, to - from + 1); }

		/// <summary>
		/// バッファの要素数を調整します。
		/// 不足分は 0 で、超過分は切り捨てられた値が返ります。
		/// </summary>
		/// <remarks>
		/// 例:<br/>
		/// でバッファが
		/// A:[ 1, 2, 0, 2, 3, 1, 0, 0, 1]<br/>
		/// とした時に<br/>
		/// A.SliceLength(2, 5)がバッファの切り出しで<br/>
		/// B:[ 0, 2, 3, 1, 0]<br/>
		/// A.SliceLength(0, 10)がバッファの拡張で<br/>
		/// C:[ 1, 2, 0, 2, 3, 1, 0, 0, 1, 0]<br/>
		/// になります
		/// </remarks>
		public virtual BmsBuffer SliceLength(int from, int length)
		{
			// The result is always a plain BmsBuffer of the requested length, even when this is a
			// BmsChannel.
			BmsBuffer newInstance = new BmsBuffer(length);
			// Source cells past the end are not read, and MIN cells are not copied; both leave the
			// new array's default value in place.
			for(int i = 0; from + i < ary.Length && i < newInstance.ary.Length; i++) {
				if(this[from + i] != BmsWord.MIN) newInstance[i] = this[from + i];
			}
			return newInstance;
		}

		/// <value>
		/// 最後の 0 でない要素の index
		/// </value>
		public int LastIndexOfNonZeroWord {
			get {
				int i;
				// Returns -1 when every cell compares equal to 0 or the buffer is empty.
				for(i = this.Length - 1; i >= 0; i--) {
					if(this[i] != 0)
						break;
				}
				return i;
			}
		}
	}
}
