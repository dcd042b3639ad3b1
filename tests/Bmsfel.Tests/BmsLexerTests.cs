/*
 * Tests BmsLexer on the sample chart and on short strings: parsing puts objects at absolute slots,
 * with bar 1 of the sample shortened to 288, malformed lines raise BmsParseException carrying
 * their line number, and writing gives headers first and the shortest object lines, which read
 * back to the same objects.
 */
using System;
using System.Globalization;
using System.IO;
using Bmsfel;
using Xunit;

namespace Bmsfel.Tests
{
	public class BmsLexerTests
	{
		[Fact]
		public void ParseFilePlacesObjectsInBarsAndChains()
		{
			BmsBms bms;
			// 他のプログラムが読み取りで開いていても読める
			using(File.Open(SampleTests.Chart, FileMode.Open, FileAccess.Read, FileShare.Read))
				bms = BmsLexer.ParseFile(SampleTests.Chart);
			Assert.Equal("テスト曲", bms.Headers["title"]);
			Assert.Equal("120", bms.Headers["BPM"]);
			Assert.Equal("bgm.wav", bms.Wavs["03"]);
			Assert.Equal("back.bmp", bms.Bmps[1]);
			Assert.Equal(288, bms.Bars[1].Value);
			Assert.Equal(4, bms.Channels.Count);
			// 01 は 1 行ずつ NextChannel へ
			BmsChannel bgm = bms.Channels["01"];
			Assert.True(bgm[384] == "03" && bgm.Count == 1);
			// 0003 puts 03 halfway through the 288-slot bar, at 384 + 144.
			Assert.True(bgm.NextChannel[384 + 144] == "03" && bgm.NextChannel.Count == 1);
			Assert.Null(bgm.NextChannel.NextChannel);
			// 短い小節 1 の中に 4 等分、その後の小節は 384 + 288 から
			BmsChannel key = bms.Channels["11"];
			Assert.Equal("01020102", key.ToStringLength(384, 288));
			// Four pairs in 288 slots lie 72 apart: 384, 456, 528, 600.
			Assert.True(key[384] == 1 && key[456] == 2 && key[528] == 1 && key[600] == 2 && key.Count == 4);
			Assert.True(bms.Channels["04"][672] == 1);
			// Bar 2 keeps the default 384 slots, so its midpoint is 672 + 192.
			Assert.True(bms.Channels["12"][672 + 192] == 2);
			Assert.Equal(2, bms.LastBarIndexOfNonZeroWord);
		}

		[Theory]
		[InlineData("#TITLE x\n#!x", 2)]
		[InlineData("#TITLE x\n#01A11:01", 2)]
		[InlineData("#TITLE x\n#001-1:01", 2)]
		[InlineData("#TITLE x\n#00111;01", 2)]
		[InlineData("#TITLE x\n#00102:long", 2)]
		[InlineData("#00102:0.5\n#TITLE x\n#00102:0.75", 3)]
		[InlineData("#TITLE x\n#00111:010", 2)]
		[InlineData("#TITLE x\n#00111:01!2", 2)]
		public void MalformedLineReportsItsNumber(string text, int lineNumber)
		{
			BmsParseException e = Assert.Throws<BmsParseException>(() => BmsLexer.ParseReader(new StringReader(text)));
			Assert.Equal(lineNumber, e.LineNumber);
		}

		[Fact]
		public void WriteGivesShortestLinesThatReadBack()
		{
			// 小数点がカンマの文化圏でも小節長は . で読み書きする
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			BmsBms bms = BmsLexer.ParseFile(SampleTests.Chart);
			StringWriter writer = new StringWriter();
			BmsLexer.WriteBmsToWriter(bms, writer);
			CultureInfo.CurrentCulture = culture;
			string text = writer.ToString();
			// Headers come first, in the order TITLE, GENRE, ARTIST.
			Assert.StartsWith("#TITLE テスト曲" + writer.NewLine + "#GENRE Test" + writer.NewLine + "#ARTIST Bmsfel" + writer.NewLine, text);
			// The bar length has six decimals and a dot even under de-DE, and 0002 places a word
			// in the second half of bar 2.
			foreach(string line in new[] { "#BPM 120", "#WAV03 bgm.wav", "#BMP01 back.bmp", "#00102:0.750000",
				"#00101:03", "#00101:0003", "#00111:01020102", "#00204:01", "#00212:0002" })
				Assert.Contains(writer.NewLine + line + writer.NewLine, text);
			// Bar 2 has the default length and bar 3 is empty, so neither gets a line.
			Assert.DoesNotContain("#00202", text);
			Assert.DoesNotContain("#003", text);
			BmsBms again = BmsLexer.ParseReader(new StringReader(text));
			Assert.Equal(SampleTests.Objects(bms), SampleTests.Objects(again));
		}
	}
}
