/*
 * Represents a two-digit base-36 id or value, "00" to "ZZ", stored as a short from 0 to 1295, so
 * note ids, channel numbers and registry slots can be compared and indexed as numbers. Text
 * converts through StrToShort and CharToShort, and numbers through the range-checked constructor
 * and Set. Msb, Lsb and ToString turn the number back into two characters. Comparison operators
 * accept BmsWord, int or string operands and convert strings first, so channel == "01" compares
 * values, not text.
 */
using System;

namespace Bmsfel
{
	/// <summary>
	///	このアプリケーション用の全ての int, short, byte 型、
	/// 及び音声ファイル名や小節位置、チャンネル番号、WAV, BMP などの ID 系は BmsWord 型を使用
	/// BMS の値と ID を扱う際に 10 進数的な取り扱いを 36 進数的に解釈する多重記録
	/// 用の型
	/// </summary>
	/// <remarks>
	/// ７３３の小節の３１６番に 0013 の音をおいたら <br/>
	///
	/// Bar Cha No
	///
	/// int value = 733;   // #000 ～ #999 なので 733 で OK
	/// int cha = 316;     // #00 ～ #FFなので 148 + 10 + 10 + ...
	///
	/// なんてやってられる自身はないので値保持型としても強欲な構造にしました。
	/// 「シート譜と楽譜を呼び分けられる」と思ってもらってけっこうです。
	/// </remarks>
	public struct BmsWord : IComparable
	{
		/// <summary>
		/// MIN is left at the default value 0.
		/// </summary>
		public static readonly BmsWord MIN;
		public static readonly BmsWord MAX;
		static BmsWord ()
		{
			MIN.val = 0;
			// TABLE has 36 characters, so MAX is 35 * 36 + 35 = 1295, the value of "ZZ".
			MAX.val = (short)(MIN.val + ((BmsWord.TABLE.Length - 1) * 36) + (BmsWord.TABLE.Length - 1));
		}
		
		/// <summary>
		///	解析テーブルと文字列を覚える
		/// <remarks>最大要素数が 1296, index範囲が 00 ～ ZZ であることを確認してください。</remarks>
		/// </summary>
		private const string TABLE = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// BmsWord として実際にインスタンスが保持する値
		/// </summary>
		private short val;

		/// <summary>
		/// 文字列を BmsWord に格納できるように変換する
		/// </summary>
		/// <param name="str">格納したい文字列</param>
		/// <returns>short 値へ変換した BMS値</returns>
		public static short StrToShort (string str) {
			char msb, lsb;
			// An empty string becomes "00" and a single character is taken as the low digit ("5"
			// gives 5). Only the first two characters of a longer string are read ("1Z9" gives
			// 71).
			switch(str.Length){
				case 0: msb = '0'; lsb = '0'; break;
				case 1: msb = '0'; lsb = Char.ToUpper(str[0]); break;
				default: msb = Char.ToUpper(str[0]); lsb = Char.ToUpper(str[1]); break;
			}
			return BmsWord.CharToShort(msb, lsb);
		}

		/// <summary>
		/// 文字列を BmsWord に格納できるように変換する
		/// </summary>
		/// <param name="msb">36進数の上位桁の値</param>
		/// <param name="lsb">36進数の下位桁の値</param>
		/// <returns>short 値へ変換した BMS値</returns>
		public static short CharToShort (char msb, char lsb) {
			if(!Char.IsLetterOrDigit(msb))
				throw new ArgumentOutOfRangeException("msb", msb, "文字列の上位が 0 ～ Z の値ではありません。");
			if(!Char.IsLetterOrDigit(lsb))
				throw new ArgumentOutOfRangeException("lsb", lsb, "文字列の下位が 0 ～ Z の値ではありません。");
			// Letters are offset by 55, so 'A' (65) becomes 10, and digits by 48, so '0' becomes
			// 0; "1Z" gives 1 * 36 + 35 = 71. Letters must be uppercase, which StrToShort and the
			// char constructor ensure.
			return (short)(
				((msb - (Char.IsLetter(msb) ? 55 : 48)) * 36) +
				(lsb - (Char.IsLetter(lsb) ? 55 : 48))
			);	
		}
		
		/// <summary>
		/// Bms の値を実際にインスタンスが保持する値へ変換する
		/// </summary>
		/// <param name="val">Bms の値</param>
		public BmsWord(int val) {
			// The check uses the int comparison operators, so -1 and 1296 throw.
			if(BmsWord.MIN > val || BmsWord.MAX < val)
				throw new ArgumentOutOfRangeException("val", val, "BmsWord として範囲外の値が指定されました。0 ～ 1295");
			
			this.val = (short)val;
		}

		/// <summary>
		/// Bms の値を実際にインスタンスが保持する値へ変換する
		/// </summary>
		/// <param name="str">Bms の値</param>
		public BmsWord(string str) {
			this.val = BmsWord.StrToShort(str);
		}
		
		/// <summary>
		/// Bms の値を実際にインスタンスが保持する値へ変換する
		/// </summary>
		/// <param name="msb">Bms の上位値</param>
		/// <param name="lsb">Bms の下位値</param>
		public BmsWord(char msb, char lsb) {
			this.val = BmsWord.CharToShort(Char.ToUpper(msb), Char.ToUpper(lsb));
		}

		/// <value>
		/// インスタンスが保持する Int 型の値
		/// </value>
		public short Value {
			get { return this.val; }
			set { this.Set(value); }
		}

		/// <value>
		/// 36 進数表記の上位桁の文字
		/// </value>
		public char Msb {
			get { return TABLE[val / 36]; }
			// Builds a two-character string from the new high digit and the current low digit and
			// reparses it, so setting Msb to '2' on "1Z" gives "2Z", 107.
			set { this.Set(new string(new char[2]{value, Lsb})); }
		}

		/// <value>
		/// 36 進数表記の下位桁の文字
		/// </value>
		public char Lsb {
			get { return TABLE[val % 36]; }
			set { this.Set(new string(new char[2]{Msb, value})); }
		}

		/// <summary>
		/// 値を、実際にインスタンスが保持する値として設定する
		/// </summary>
		/// <param name="val">Bms の値</param>
		public void Set(int val) {
			if(BmsWord.MIN > val || BmsWord.MAX < val)
				throw new ArgumentOutOfRangeException("val", val, "BmsWord として範囲外の値が指定されました。0 ～ 1295");
			this.val = (short)val;
		}
		public void Set(string str) {
			this.val = BmsWord.StrToShort(str);
		}
		
		/// <summary>
		/// Stores the value with no range check; an int outside the short range is truncated by the
		/// cast.
		/// </summary>
		public void ForcibleSet(int val) {
			this.val = (short)val;
		}
		
		/// <value>
		/// BmsWord ではなく値型の Int に戻す
		/// </value>
		public int ToInt32() { return this.val; }
		
		/// <summary>
		/// BmsWord の保持している値を BMS フォーマットに戻す
		/// </summary>
		/// <returns>BMS フォーマットのラージフォーマット</returns>
		public override string ToString()
		{
			// Always two characters: 10 gives "0A" and 0 gives "00".
			return new string(new char[2]{TABLE[val / 36], TABLE[val % 36]});
		}
		/// <summary>
		/// Another BmsWord compares by value, and a boxed short matches through val.Equals. Any
		/// other object matches when its text, read as base-36 digits through StrToShort, equals
		/// this value, so "0A" equals 10. Text whose first characters are not letters or digits
		/// makes that conversion throw.
		/// </summary>
		public override bool Equals(object o){
			if(o == null) return false;
			else if(o.GetType() == this.GetType()) return this == (BmsWord)o;
			else return val.Equals(o) || this == o.ToString();
		}
		public override int GetHashCode() { return val.GetHashCode(); }
		
		/// <summary>
		/// 値を比較する
		/// </summary>
		public int CompareTo(object value) {
			// A non-BmsWord argument goes to short.CompareTo, which accepts only a boxed short or
			// null and throws ArgumentException otherwise.
			if(value is BmsWord)
				return this.val.CompareTo(((BmsWord)value).val);
			return this.val.CompareTo(value);
		}
		
		public static bool operator == (BmsWord l, BmsWord r) { return l.val == r.val; }
		public static bool operator != (BmsWord l, BmsWord r) { return !(l.val == r.val); }
		public static bool operator < (BmsWord l, BmsWord r) { return l.val < r.val; }
		public static bool operator <= (BmsWord l, BmsWord r) { return l.val <= r.val; }
		public static bool operator > (BmsWord l, BmsWord r) { return l.val > r.val; }
		public static bool operator >= (BmsWord l, BmsWord r) { return l.val >= r.val; }
		
		public static bool operator == (BmsWord l, int r) { return l.val == r; }
		public static bool operator != (BmsWord l, int r) { return !(l.val == r); }
		public static bool operator < (BmsWord l, int r) { return l.val < r; }
		public static bool operator <= (BmsWord l, int r) { return l.val <= r; }
		public static bool operator > (BmsWord l, int r) { return l.val > r; }
		public static bool operator >= (BmsWord l, int r) { return l.val >= r; }
		
		public static bool operator == (int l, BmsWord r) { return l == r.val; }
		public static bool operator != (int l, BmsWord r) { return !(l == r.val); }
		public static bool operator < (int l, BmsWord r) { return l < r.val; }
		public static bool operator <= (int l, BmsWord r) { return l <= r.val; }
		public static bool operator > (int l, BmsWord r) { return l > r.val; }
		public static bool operator >= (int l, BmsWord r) { return l >= r.val; }
		
		/// <summary>
		/// The string operand goes through StrToShort, so a word of value 10 == "0a" is true.
		/// </summary>
		public static bool operator == (BmsWord l, string r) { return l == new BmsWord(r); }
		public static bool operator != (BmsWord l, string r) { return l != new BmsWord(r); }
		public static bool operator < (BmsWord l, string r) { return l < new BmsWord(r); }
		public static bool operator <= (BmsWord l, string r) { return l <= new BmsWord(r); }
		public static bool operator > (BmsWord l, string r) { return l > new BmsWord(r); }
		public static bool operator >= (BmsWord l, string r) { return l >= new BmsWord(r); }
		
		public static bool operator == (string l, BmsWord r) { return new BmsWord(l) == r; }
		public static bool operator != (string l, BmsWord r) { return new BmsWord(l) != r; }
		public static bool operator < (string l, BmsWord r) { return new BmsWord(l) < r; }
		public static bool operator <= (string l, BmsWord r) { return new BmsWord(l) <= r; }
		public static bool operator > (string l, BmsWord r) { return new BmsWord(l) > r; }
		public static bool operator >= (string l, BmsWord r) { return new BmsWord(l) >= r; }
		
		/// <summary>
		/// The int conversion is range-checked and throws outside 0 to 1295, while the string
		/// conversion only rejects characters that are not letters or digits.
		/// </summary>
		public static implicit operator BmsWord(int val) { return new BmsWord(val); }
		public static implicit operator BmsWord(string str) { return new BmsWord(str); }
	}
}
