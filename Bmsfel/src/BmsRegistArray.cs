/*
 * Stores WAV or BMP definitions as strings in a fixed array of 1296 slots, one per two-digit
 * base-36 id from "00" to "ZZ", with an undefined id holding null. Slots are reached by BmsWord,
 * by its text or by raw index, all landing on the same cell. CanParse decides whether a header key
 * such as "WAV0A" belongs to this registry, and BmsRegistEnumerator walks only the filled slots.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Bmsfel
{
	/// <summary>
	/// WAV, BMP 等の Array のなんちゃって継承元
	/// </summary>
	public class BmsRegistArray : ICloneable, IEnumerable
	{
		/// <summary>
		/// 実際にデータが入っているアレイ
		/// </summary>
		/// <remarks>
		/// データ規格が文字列系のだけなので String にしてしまいました。
		/// </remarks>
		protected string[] ary;
	
		/// <summary>
		/// WAV か BMP か格納
		/// </summary>
		protected string name;

        public BmsRegistArray() : this(null)
        { }

		public BmsRegistArray (string name)
		{
			// The name is uppercased because BmsBms compares it with "WAV" and "BMP" exactly; a
			// null name stays null.
			this.name = name == null ? null : name.ToUpper();
			// MAX is 1295, so the array has 1296 slots.
			ary = new string[BmsWord.MAX.Value + 1];
		}

		public virtual string Name {
			get { return name; }
			// The setter stores the value as given, without the uppercasing the constructor
			// applies.
			set { name = value; }
		}
		
		public virtual int Length {
			get { return this.ary.Length; }
		}
		public virtual bool IsFixedSize { 
			get { return this.ary.IsFixedSize; }
		}
		public virtual bool IsReadOnly { 
			get { return ary.IsReadOnly; }
		}
		public virtual bool IsSynchronized { 
			get { return this.ary.IsSynchronized; }
		}
		public virtual object SyncRoot {
			get { return this.ary.SyncRoot; }
		}
		public virtual string this[BmsWord word] { 
			get { return ary[word.Value]; }
			set { 
				ary[word.Value] = value;
			}
		}
		public virtual string this[string str] { 
			// The key goes through StrToShort, so "0a" and "0A" both reach slot 10 and only the
			// first two characters count.
			get { return ary[BmsWord.StrToShort(str)]; }
			set {
				ary[BmsWord.StrToShort(str)] = value;
			}
		}
		public virtual string this[int index] { 
			get { return ary[index]; }
			set {
				ary[index] = value;
			}
		}

		/// <summary>
		/// Counts defined ids, not the fixed Length.
		/// </summary>
		public virtual int Count {
			get {
				int count = 0;
				foreach(string cell in ary) {
					if(cell != null)
						count++;
				}
				return count;
			}
		}

		public virtual BmsRegistArray Clone() {
			BmsRegistArray newInstance = new BmsRegistArray(Name);
			// Copies the array of references; strings are immutable, so the copy can be changed
			// independently.
			newInstance.ary = (string[])ary.Clone();
			return newInstance;
		}
		object ICloneable.Clone() {
			return this.Clone();
		}
		public virtual void CopyTo(BmsRegistArray dest, int index) {
			this.ary.CopyTo(dest.ary, index);
		}
		/// <summary>
		/// This enumerator skips null slots, while the non-generic IEnumerable one below yields
		/// every slot, nulls included.
		/// </summary>
		public virtual BmsRegistEnumerator GetEnumerator() {
			return new BmsRegistEnumerator(this.ary.GetEnumerator());
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.ary.GetEnumerator();
		}

		public virtual string GetValue(BmsWord word) {
			return this[word];
		}
		public virtual string GetValue(int index) {
			return this[index];
		}
		public virtual string GetValue(string str) {
			return this[str];
		}
		public virtual void SetValue(string value, BmsWord word) {
			this[word] = value;
		}
		public virtual void SetValue(string value, int index) {
			this[index] = value;
		}
		public virtual void SetValue(string value, string str) {
			this[str] = value;
		}
		public virtual void Clear() {
			Array.Clear(this.ary, 0, ary.Length);
		}

		/// <summary>
		///  検索対象の配列要素で指定された文字列にマッチする
		///  要素のうち最初に見つかった要素のインデックスを返す
		/// </summary>
		public virtual int IndexOf(string value) {
			return this.IndexOf(value, 0, ary.Length);
		}
		public virtual int IndexOf(string value, int startIndex) {
			// Searches from startIndex to the end; startIndex 1290 covers the last 6 slots.
			return this.IndexOf(value, startIndex, ary.Length - startIndex);
		}
		public virtual int IndexOf(string value, int startIndex, int count) {
			return Array.IndexOf(ary, value, startIndex, count);
		}

		/// <summary>
		///  検索対象の配列要素で指定された文字列にマッチする
		///  要素のうち最後に見つかった要素のインデックスを返す
		/// </summary>
		public virtual int LastIndexOf(string value) {
			return this.LastIndexOf(value, ary.Length - 1, ary.Length);
		}
		public virtual int LastIndexOf(string value, int startIndex) {
			// Searches backward from startIndex down to slot 0, covering startIndex + 1 elements.
			return this.LastIndexOf(value, startIndex, startIndex + 1);
		}
		public virtual int LastIndexOf(string value, int startIndex, int count) {
			return Array.LastIndexOf(ary, value, startIndex, count);
		}

		/// <summary>
		/// str を指定された Array の記述フォーマットで名前付けされたヘッダをパースできるか調べます
		/// </summary>
		/// <remarks>
		/// 検索でオーバーヘッドが怖いので、パースできないと想定できれば false、
		/// できると想定できれば true を返します。
		/// </remarks>
		public virtual bool CanParse(string str) {
			// The name is placed in the pattern and case is ignored; "wav01" and "WAV01 x.wav"
			// match, but "WAV012" does not because the id must be followed by whitespace or the
			// end.
			return Regex.Match(str, String.Format("^{0}[a-zA-Z0-9][a-zA-Z0-9](\\s|$)", this.name), RegexOptions.IgnoreCase).Success;
		}
	}

	/// <summary>
	/// BmsRegistArray の列挙型子用の IEnumerator のラッパークラス
	/// </summary>
	public class BmsRegistEnumerator
	{
		private System.Collections.IEnumerator enumerator;

		// コンストラクタは" internal BmsRegistArray "だけ。
		internal BmsRegistEnumerator(System.Collections.IEnumerator enumerator)
		{ this.enumerator = enumerator; }

		/// <summary>IEnumerator.Current の現在要素用のラッパーメソッド</summary>
		public string Current { get{return (string)enumerator.Current;} }
		
		/// <summary>
		/// IEnumerator.MoveNext を呼び出して
		/// 要素が null なら繰り返し null でなくなるまで呼び出すラッパーメソッド
		/// </summary>
		public bool MoveNext() {
			// Keeps advancing past null slots; over [null, "a", null] it stops once on "a" and
			// then returns false.
			bool status;
			do {
				status = enumerator.MoveNext();
				if(!status) break;
			} while(enumerator.Current == null);
			return status;
		}
		
		/// <summary>IEnumerator.Reset のラッパーメソッド</summary>
		public void Reset(){ enumerator.Reset(); }
	}
}
