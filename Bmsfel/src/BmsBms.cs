/*
 * Holds one parsed chart: a case-insensitive header table, the WAV and BMP registries, the channel
 * table and the per-bar array, each created empty by the constructor. Setters reject null, and the
 * Wavs and Bmps setters also require the registry's Name to match, so a BMP registry cannot be put
 * in the WAV slot.
 */
using System;

namespace Bmsfel
{
	public class BmsBms
	{
		/// <summary>
		/// BMS のヘッダ
		/// (WAV, BMP, 配置情報は除外する)
		/// <list>
		/// 		<item>初期化時は Hashtable</item>
		/// </list>
		/// </summary>
		protected BmsHeader headers;
		protected BmsRegistArray wavs;
		protected BmsRegistArray bmps;
		protected BmsChannelTable channels;
		protected BmsBarArray bars;
		
		public BmsBms ()
		{
			headers = new BmsHeader ();
			wavs = new BmsRegistArray("WAV");
			bmps = new BmsRegistArray("BMP");
			channels = new BmsChannelTable ();
			bars = new BmsBarArray ();
		}

		/// <value>
		/// BMS のヘッダのアクセサ
		/// (想定するデフォルトの要素は上に述べたとおり)
		/// </value>
		public BmsHeader Headers{
			get { return headers; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value", "ヘッダが null です");
				headers = value;
			}
		}

		public BmsRegistArray Wavs{
			get { return wavs; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value", "WAV ヘッダ が null です");
				// Name is compared exactly, so the registry must carry the uppercase "WAV"; the
				// string constructor of BmsRegistArray uppercases it.
				if (value.Name != "WAV")
					throw new ArgumentException ("value", "BmsRegistArray の Name が WAV ではありません");
				wavs = value;
			}
		}

		public BmsRegistArray Bmps{
			get{ return bmps; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value", "BMP ヘッダ が null です");
				if (value.Name != "BMP")
					throw new ArgumentException ("value", "BmsRegistArray の Name が BMP ではありません");
				
				bmps = value;
			}
		}
		public BmsChannelTable Channels{
			get { return channels; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value", "チャンネルテーブルが null です");
				channels = value;
			}
		}

		/// <value>
		/// 各小節の情報(小節長と最初のチャンネル群の場所)の配列
		/// </value>
		public BmsBarArray Bars{
			get { return bars; }
			set {
				if (value == null)
					throw new ArgumentNullException ("value", "小節情報群が null です");
				bars = value;
			}
		}

		/// <value>
		/// 0 以外の音符が入っている末奥の小節番号
		/// </value>
		public int LastBarIndexOfNonZeroWord {
			// Walks bars from 0 and stops at the first whose channel position lies past the last
			// non-zero index of the channel table, returning the bar before it; if bar 2 is the
			// first such bar, the result is 1.
			get{
				int chLastIdx = this.channels.LastIndexOfNonZeroWord;
				for (int i = 0;; i++) {
					if (bars.GetChannelPositionAt(i) > chLastIdx)
						return i - 1;
				}
			}
		}
	}
}
