/*
 * Extends the note buffer with a channel number and a chain of further channels sharing that
 * number, and makes the buffer grow on demand. Every indexed read or write, GetValue, SetValue and
 * Merge first calls ExtendArrayOver so the target index fits. Growth happens in steps of 3840
 * cells, ten default bars of 384.
 */
using System;

namespace Bmsfel
{
	/// <summary>
	/// BmsBuffer にチャンネル番号の概念とかを追加した感じ
	/// </summary>
	public class BmsChannel : BmsBuffer, ICloneable, IComparable
	{
		/// <summary>初期時の長さ
		/// <remarks>
		/// BmsBar.DEFAULT.Value * 10 で、初期化されます。
		/// 規定では 3840 です。
		/// </remarks>
		/// </summary>
		private static readonly int DEFAULT_LENGTH = BmsBar.DEFAULT.Value * 10;
		/// <summary>拡張時の長さ
		/// <remarks>
		/// BmsBar.DEFAULT.Value * 10 で、初期化されます。
		/// 規定では 3840 です。
		/// </remarks>
		/// </summary>
		private static readonly int EXTEND_LENGTH = BmsBar.DEFAULT.Value * 10;

		/// <summary>チャンネル番号</summary>
		protected BmsWord number;
		
		/// <summary>
		/// 自分と同じチャンネル番号に対してのチェンジ
		/// </summary>
		protected BmsChannel next;

		/// <summary>
		/// "00" converts implicitly to a BmsWord with value 0.
		/// </summary>
		public BmsChannel () : this("00")
		{}

		public BmsChannel (BmsWord number) : base(DEFAULT_LENGTH)
		{
			this.number = number;
			next = null;
		}

		/// <value>
		/// チャンネル番号
		/// </value>
		public BmsWord Number {
			get{ return number; }
		}

		/// <summary>
		/// 自分と同じチャンネル番号に対しての変更
		/// </summary>
		public BmsChannel NextChannel {
			get{ return next; }
			set {
				// Only a channel with the same number may be chained; the end of the chain is a
				// null NextChannel.
				if(value.number != number)
					throw new ArgumentException("Nextに違うチャンネルのBmsChannelが渡されました。");
				next = value;
			}
		}

		/// <summary>
		/// Orders by channel number; a non-channel argument is passed on to BmsWord.CompareTo.
		/// </summary>
		public int CompareTo(object value)
		{
			if(value is BmsChannel)
				return number.CompareTo(((BmsChannel)value).number);
			return number.CompareTo(value);
		}
		
		public override bool IsFixedSize {
			get{ return false; }
		}

		/// <summary>
		/// ！実装上の注意！
		/// バッファの範囲外にアクセスした場合はバッファを拡張します
		/// </summary>
		public override BmsWord this[int index]
		{
			// Reading past the end also enlarges the array, so even a getter can change Length.
			get{
				ExtendArrayOver(index);
				return base[index];
			}
			set{
				ExtendArrayOver(index);
				base[index] = value;
			}
		}

		/// <summary>
		/// Clones the whole NextChannel chain recursively, so the copy shares no arrays with the
		/// original.
		/// </summary>
		public override BmsChannel Clone()
		{
			BmsChannel newInstance = new BmsChannel();
			newInstance.ary = (BmsWord[])ary.Clone();
			newInstance.number = number;
			if(next != null)
				newInstance.NextChannel = next.Clone();
			return newInstance;
		}
		
		object ICloneable.Clone()
		{ return this.Clone(); }

		public override BmsWord[] GetValue(params int[] indices)
		{
			foreach(int i in indices)
				ExtendArrayOver(i);
			return base.GetValue(indices);
		}

		public override void SetValue(BmsWord value, params int[] indices)
		{
			foreach(int i in indices)
				ExtendArrayOver(i);
			base.SetValue(value, indices);
		}
		
		public override BmsBuffer Merge(BmsBuffer inputBuffer)
		{
			// Growing first matters because base.Merge clones this channel and stops copying at
			// the clone's length; without it the tail of inputBuffer would be dropped.
			ExtendArrayOver(inputBuffer.Length);
			return base.Merge(inputBuffer);
		}

		public override BmsBuffer Merge(int nth, BmsBuffer inputBuffer)
		{
			ExtendArrayOver(nth + inputBuffer.Length);
			return base.Merge(nth, inputBuffer);
		}
		
		/// <summary>
		/// バッファの配列が指定された要素までアクセスできるか調べます。<br/>
		/// EXTEND_LENGTH の大きさを加えることで、配列を作り直して拡張します。
		/// </summary>
		/// <remarks>
		/// 最初は DEFAULT_LENGTH の大きさのバッファが確保されています。
		/// <table>
		/// 		<item>ex.)</item>
		///			<item>
		///				長さ 3840 のバッファで index == 4000 で ExtendArrayOver を呼ぶと、 EXTEND_LENGTH <br/>
		///				のおおきさだけ 1 回足されて 7680 の長さに拡張されます。
		///			</item>
		/// </table>
		/// </remarks>
		protected void ExtendArrayOver(int nth)
		{
			// Adds EXTEND_LENGTH until capacity exceeds nth: length 3840 with nth 8000 goes to
			// 7680, then 11520; old cells are copied and new ones stay at value 0.
			if (nth >= this.Length) {
				int capacity = Length;
				while(capacity <= nth)
					capacity += EXTEND_LENGTH;
				BmsWord[] tmpArray = new BmsWord[capacity];
				for(int i = 0; i < Length; i++)
					tmpArray[i] = ary[i];
				ary = tmpArray;
			}
		}
	}
}
