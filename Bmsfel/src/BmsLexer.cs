using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Bmsfel
{
	/// <summary>
	/// <description>
	/// 小節長変更対応の BMS 解析
	/// (ファイルフォーマットの Wiki がなんかごっちゃなのでその辺いろいろ変なとこあるかも)
	/// </description>
	/// <list type="bullet">
	///		<item>基本方針</item>
	///		<item>
	///			<list type="number">
	/// 			<item>Lexer にすることで完全に解析と内部演算の分離を目指す</item>
	/// 			<item>標準入出力に対する制限をなくす</item>
	/// 			<item>エラーハンドルの優越性を生かす</item>
	///			</list>
	///		</item>
	///		<item>小節長変更が入るので２回 Parse する必要あり</item>
	///		<item>
	///			<list type="number">
	///				<item>小節長と変更があるかの判定</item>
	///				<item>小節長変更を施して小節番目の計算</item>
	///			</list>
	///		</item>
	///		<item>
	///			完全に Regexp を使用した実装ではない
	/// 	</item>
	///		<item>要はどっちにしろ改ページコードなので１行単位での解析は予測しない。</item>
	///		<item>
	/// 		入出力は stream へ翻訳して変更できる</item>
	///		<item>一時変数を大量に使って処理をバラしています。</item>
	///		<item>見難い</item>
	///	</list>
	/// </summary>
	public partial class BmsLexer
	{
		/////////////////////
		// 静的メソッド	//
		/////////////////////

		/// <summary>指定したファイルを BMS として解析します</summary>
		/// <param name="path">ファイルへのパス</param>
		/// <returns>解析した BMS クラス</returns>
		public static BmsBms ParseFile(string path)
		{
			// The files are read as Shift_JIS. That code page is available only because the static
			// constructor registers CodePagesEncodingProvider.
			using(Stream stream = File.OpenRead(path)) {
				using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("shift_jis"))) {	
					return ParseReader(reader);
				}
			}
		}
		
		/// <summary>指定した reader を BMS として解析します</summary>
		/// <param name="reader">解析元</param>
		/// <returns>解析した BMS クラス</returns>
		public static BmsBms ParseReader(TextReader reader)
		{ return (new BmsLexer()).Parse(reader); }

		/// <summary>指定した Bms クラスをファイルへ保存します</summary>
		/// <param name="bms">保存元のBMSクラス</param>
		/// <param name="path">保存先のファイルへのパス</param>
		public static void WriteBmsToFile(BmsBms bms, string path)
		{
			// FileMode.Create truncates an existing file before writing.
			using(Stream stream = File.Open(path, FileMode.Create)) {
				using (StreamWriter writer = new StreamWriter(stream, Encoding.GetEncoding("shift_jis"))) {	
					WriteBmsToWriter(bms, writer);
				}
			}
		}

		/// <summary>指定した writer へ BMS クラスを文字列化し保存します</summary>
		/// <param name="bms">解析元</param>
		/// <param name="writer">解析から得られた文字列の保存先</param>
		public static void WriteBmsToWriter(BmsBms bms, TextWriter writer)
		{ (new BmsLexer()).WriteBms(bms, writer); }
		
		////////////////////
		// コンストラクタ //
		////////////////////
		
		/// <summary>
		/// ParseFile, WriteBmsToFile の shift_jis を使えるようにコードページを登録します
		/// </summary>
		static BmsLexer()
		{ Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

		private BmsLexer()
		{
			nextHandler = null;
			line = null;
			lineNumber = 0;
			bms = null;
			key = null;
			val = null;
			bar = 0;
			channelNumber = 0;
			barRatio = 1;
			// One counter per bar for how many 01 lines that bar has had. It is not reset between
			// passes, and only the second pass increments it.
			ch01Count = new int[BmsBarArray.LENGTH];
			isBarChangeLoaded = false;
		}

		/////////////////////
		// 型			//
		/////////////////////

		/// <summary>
		/// 再帰下降パーサのハンドラ型<br/>
		/// 内部で完結した処理の最終場所で、次に移行するハンドラを返す。<br/>
		/// 解析をあきらめる場合は<br/>
		/// 			debug  : null<br/>
		/// 			release: new LexHandler(GotoEndOfLine) を返す<br/>
		/// 注) 戻り値は解析成功の場合のみ、コードの軌道を示す重要事項であるため、<br/>
		/// 渡されたハンドラを返してはいけない<br/>
		///  </summary>
		private delegate LexHandler LexHandler();
		
		#region BmsLexer の各種フィールド
		/// <summary>
		/// 再帰下降パーサのハンドラ型" LexHandler "を保持します。
		/// </summary>
		private LexHandler nextHandler;
		/// <summary>
		/// 解析中の行のうち、まだ解析されていない残りの文字列です
		/// </summary>
		private string line;
		/// <summary>
		/// 解析中の行数を示す変数です。<br/>
		/// 解析は 2 回行うため、それぞれの解析の開始時に 0 に戻されます。
		/// </summary>
		private int lineNumber;
		/// <summary>
		/// 解析して生成した BmsBms クラスを一時的に保持します。
		/// </summary>
		private BmsBms bms;
		/// <summary>
		/// ハンドラが解析したヘッダ名が一時的に保持される場所
		/// </summary>
		private string key;
		/// <summary>
		/// ハンドラが解析したヘッダ値が一時的に保持される場所
		/// </summary>
		private string val;
		/// <summary>
		/// ハンドラが解析した小節番号が一時的に保持される場所
		/// </summary>
		private int bar;
		/// <summary>
		/// ハンドラが解析したチャンネルが一時的に保持される場所
		/// </summary>
		private BmsWord channelNumber;

		/// <summary>
		/// ハンドラが解析した小節長の倍率が一時的に保持される場所
		/// </summary>
		private double barRatio;
		/// <summary>
		/// ハンドラが解析した小節番号を保持するのに必要な配列の長さの計算に必要です
		/// </summary>
		private int[] ch01Count;
		/// <summary>
		/// 小節長の変更情報を読み込み済みかどうかを保持するフラグ
		/// </summary>
		private bool isBarChangeLoaded;
		#endregion

		/// <summary>
		/// 解析部のトップレベルハンドラ
		/// </summary>
		private BmsBms Parse (TextReader reader) {
			// All lines are read up front so that both passes can go over the same text.
			bms = new BmsBms();
			ArrayList lines = new ArrayList();
			// 無駄読みが起こるので先に外部化しました。
			while(reader.Peek() >= 0) 
				lines.Add(reader.ReadLine());
			
			#region 一度目の解析
			// The first pass reads only bar lengths (channel 02). An object's cell depends on the
			// start positions of all the bars before it, and a line further down may change an
			// earlier bar's length, so every length must be known before any object is placed.
			isBarChangeLoaded = false;
			lineNumber = 0;
			foreach(string l in lines) {
				line = l;
				lineNumber++;
				nextHandler = new LexHandler(this.BeginningOfLine);
				while(nextHandler != null) {
					// Each handler returns the next step, or null once the line is finished.
					nextHandler = nextHandler();
				}
			}
			#endregion
			#region 二度目の解析
			isBarChangeLoaded = true;
			// lineNumber restarts so that exceptions report the same line number in either pass.
			lineNumber = 0;
			foreach(string l in lines) {
				line = l;
				lineNumber++;
				nextHandler = new LexHandler(this.BeginningOfLine);
				while(nextHandler != null) {
					nextHandler = nextHandler();
				}
			}
			#endregion
			return bms;
		}

		/// <summary>
		/// 行頭に "#" があるかによって解析の方向性を決定します。
		/// </summary>
		private LexHandler BeginningOfLine() {
			// Lines that do not start with "#" after leading whitespace are skipped as free text.
			line = line.TrimStart();
			Match m = Regex.Match(line, @"^#");
			if(m.Success) {
				// Result("$'") keeps the text after the match, here everything after "#".
				line = m.Result("$'");
				return new LexHandler(this.IsHeaderOrBar);
			} else
				return new LexHandler(GotoEndOfLine);
		}

		/// <summary>
		/// 行頭の "#" の次の文字が数字かアルファベットかによって小節・ヘッダのやり分けを施します。
		/// </summary>
		private LexHandler IsHeaderOrBar() {
			// A "#" followed by nothing or by whitespace matches neither branch and throws.
			if(Regex.Match(line, @"^[0-9]").Success)
				return new LexHandler(this.Bar);
			else if(Regex.Match(line, @"^[a-zA-Z]").Success)
				return new LexHandler(this.HeaderKey);
			throw new BmsParseException("ヘッダのキーや小節番号の指定に英数字以外が指定されました。", null, lineNumber);
		}

		/// <summary>
		/// ヘッダに指定されたキー名を解析し、格納します
		/// </summary>
		private LexHandler HeaderKey() {
			// ヘッダは小節長の読み込みが済んだ二度目の解析でのみ処理します
			if(!isBarChangeLoaded)
				return null;
			// The key ends at whitespace or at a literal "$" (the class excludes both), e.g.
			// "WAV0A" out of "WAV0A kick.wav".
			Match m = Regex.Match(line, @"^[^\s$]+");
			key = m.Value.ToUpper();
			line = m.Result("$'").TrimStart();
			return new LexHandler(this.HeaderValue);
		}

		/// <summary>
		/// ヘッダに指定された値を解析し、格納し、即座に内部演算で処理します
		/// </summary>
		private LexHandler HeaderValue() {
			// A header with no value is left out entirely rather than stored empty.
			if(line == "")
				return null;
			// The value runs to the end of the line or to the first "$", and trailing spaces are
			// kept.
			val = Regex.Match(line, @"^[^\n$]+").Value;
			// For WAV and BMP keys the two characters after the three-letter prefix are the index,
			// so #WAV0A is stored under "0A".
			if(bms.Wavs.CanParse(key))
				bms.Wavs[key.Substring(3, 2)] = val;
			else if(bms.Bmps.CanParse(key))
				bms.Bmps[key.Substring(3, 2)] = val;
			else
				bms.Headers[key] = val;
			return null;
		}

		/// <summary>
		/// 小節を解析して小節番号を格納します。
		/// </summary>
		private LexHandler Bar() {
			// The bar number must be exactly three digits ("#001"); "#1" throws.
			// Convert.ToInt32("001") gives 1.
			Match m = Regex.Match(line, @"^[0-9]{3}");
			if(!m.Success)
				throw new BmsParseException("小節番号に数字が使われていません。", null, lineNumber);
			bar = Convert.ToInt32(m.Value);
			line = m.Result("$'");
			return new LexHandler(this.Channel);
		}
		
		/// <summary>
		/// チャンネルを解析し、格納します
		/// </summary>
		private LexHandler Channel() {
			Match m = Regex.Match(line, @"^[0-9a-zA-Z]{2}");
			if(!m.Success)
				throw new BmsParseException("チャンネル番号指定に英数字以外が使われました。", null, lineNumber);
			channelNumber = m.Value;
			line = m.Result("$'");
			return new LexHandler(this.Colon);
		}

		/// <summary>
		/// コロンを解析し、かつチャンネル番号が 02(小節長変更)かどうかで
		/// 処理を分岐します
		/// </summary>
		private LexHandler Colon() {
			if(line[0] != ':')
				throw new BmsParseException("小節とチャンネルと値の間のコロンにコロンが使われていません。", null, lineNumber);
			line = line.Substring(1);
			// Channel 02 holds a bar-length ratio rather than objects, so it goes to its own
			// handler.
			if(channelNumber == "02")
				return new LexHandler(this.BarChangeValue);
			return new LexHandler(this.ObjectArray);
		}
		
		/// <summary>
		/// 値を解析して、正しければ小節長を即座に演算(挿入)し
		/// 正しくなければ BmsParseException をスローします。
		/// </summary>
		private LexHandler BarChangeValue() {
			// 小節長は一度目の解析でのみ読み込みます
			if(isBarChangeLoaded)
				return null;
			try {
				// The invariant culture makes "0.75" parse the same way whatever the system locale
				// is.
				barRatio = Convert.ToDouble(line.Trim(), CultureInfo.InvariantCulture);
			} catch(FormatException e) {
				throw new BmsParseException("小節長変更の値指定が不正です。", e, lineNumber);
			}
			// A bar that was already set to exactly 1.0 still looks like the default, so a second
			// 02 line for that bar is accepted.
			if(bms.Bars[bar].IsNotDefault)
				throw new BmsParseException("小節長変更が2回指定されました。", null, lineNumber);
			// The double is converted through BmsBar's implicit operator, and the Ratio setter
			// throws for values of 0 or less.
			bms.Bars[bar] = barRatio;
			return null;
		}
		
		/// <summary>
		/// 値を 36 進数 2 桁ずつのオブジェとして解析し、小節内の位置へ即座に配置します。<br/>
		/// 01 チャンネルは同じ小節の k 行目を NextChannel の k 番目へ配置します。
		/// </summary>
		private LexHandler ObjectArray() {
			// オブジェは小節長の読み込みが済んだ二度目の解析でのみ処理します
			if(!isBarChangeLoaded)
				return null;
			string data = line.Trim();
			// An empty value fails this match and throws; the pairs must come in twos.
			if(!Regex.Match(data, @"^([0-9a-zA-Z]{2})+$").Success)
				throw new BmsParseException("オブジェの値に 36 進数 2 桁の並び以外が指定されました。", null, lineNumber);
			BmsChannel ch = bms.Channels[channelNumber];
			if(ch == null) {
				ch = new BmsChannel(channelNumber);
				bms.Channels.Set(ch);
			}
			if(channelNumber == "01") {
				// The k-th 01 line of a bar goes to the k-th node of the chain, which is created
				// when missing. The third 01 line of bar 5 walks two nodes.
				for(int k = 0; k < ch01Count[bar]; k++) {
					if(ch.NextChannel == null)
						ch.NextChannel = new BmsChannel(channelNumber);
					ch = ch.NextChannel;
				}
				ch01Count[bar]++;
			}
			// The bar is split into n equal slots. With length 384 and 5 words the offsets are 0,
			// 76, 153, 230 and 307, because of integer division.
			int n = data.Length / 2;
			int pos = bms.Bars.GetChannelPositionAt(bar);
			for(int i = 0; i < n; i++) {
				BmsWord word = data.Substring(i * 2, 2);
				// MIN words are skipped, so another line for the same channel and bar does not
				// clear earlier objects. On a shared cell the later non-MIN word wins.
				if(word != BmsWord.MIN)
					ch[pos + bms.Bars[bar].Value * i / n] = word;
			}
			return null;
		}

		/// <summary>
		/// 異常ルートから行末へ飛ぶためのハンドラ
		/// </summary>
		private LexHandler GotoEndOfLine() { return null; }
		
		/// <summary>
		/// 指定された BMS データを写像します。
		/// </summary>
		private void WriteBms(BmsBms bms, TextWriter writer) {
			// ヘッダ逐次保持
			BmsHeader headers = bms.Headers.Clone();
			// These three are always written first, with nothing after the name when absent. They
			// are removed from the copy so the loop below does not repeat them.
			foreach(string key in new string[]{"TITLE", "GENRE", "ARTIST"}) {
				writer.WriteLine("#{0} {1}", key, headers[key]);
				headers.Remove(key);
			}
			foreach(string key in headers.Keys)
				writer.WriteLine("#{0} {1}", key, headers[key]);
			
			// WAVS
			writer.WriteLine(string.Empty);
			// Entries are written in index order, and null slots are skipped.
			for(int i = 0; i <= BmsWord.MAX; i++)
				if(bms.Wavs[i] != null)
					writer.WriteLine("#{0}{1} {2}", bms.Wavs.Name, (BmsWord)i, bms.Wavs[i]);
			
			// BMPS
			writer.WriteLine(string.Empty);
			for(int i = 0; i <= BmsWord.MAX; i++)
				if(bms.Bmps[i] != null)	
					writer.WriteLine("#{0}{1} {2}", bms.Bmps.Name, (BmsWord)i, bms.Bmps[i]);
					
				
			// SONGS
			writer.WriteLine(string.Empty);
			// When no channel has a non-zero word this is -1 and no bar lines are written.
			int lastBarIndex = bms.LastBarIndexOfNonZeroWord;
			for(int i = 0; i <= lastBarIndex; i++) {
				if(bms.Bars[i].IsNotDefault)
					writer.WriteLine("#{0:D3}{1}:{2}", i, "02", bms.Bars[i].Ratio.ToString("F6", CultureInfo.InvariantCulture));
				foreach(BmsChannel chObj in bms.Channels)	
				for(BmsChannel ch = chObj; ch != null; ch = ch.NextChannel) {
					// Each bar is written at its shortest grid; a bar that is all MIN reduces to
					// the single word "00".
					string songStr = ch.ToStringLength(bms.Bars.GetChannelPositionAt(i), bms.Bars[i].Value);
					// 01 lines are written even when they are empty. On re-reading, the k-th 01
					// line fills the k-th chain node, and skipping an empty one would shift every
					// later node forward.
					if(ch.Number == "01" || songStr != "00")
						writer.WriteLine("#{0:D3}{1}:{2}", i, ch.Number, songStr);
				}
				writer.WriteLine(string.Empty);
			}
			
		}

	}
}
