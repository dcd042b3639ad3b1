/*
 * Unit tests for the data model: word buffers, channels with their NextChannel chains, bar
 * lengths, the lookup tables and BmsBms itself, plus the WAV/BMP channel checks. Each fact builds
 * small values in code, mostly through the Buffer helper, and asserts results; only
 * TablesLookUpAndEnumerateSetEntries goes through BmsLexer, to parse and write one line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bmsfel;
using Xunit;

namespace Bmsfel.Tests
{
	public class BmsDataTests
	{
		/// <summary>
		/// Builds a buffer exactly as long as the arguments, storing each int as the word at its
		/// own index.
		/// </summary>
		private static BmsBuffer Buffer(params int[] values)
		{
			BmsBuffer buffer = new BmsBuffer(values.Length);
			for(int i = 0; i < values.Length; i++) buffer[i] = values[i];
			return buffer;
		}

		/// <summary>
		/// Reads every slot back as an int, zeros included, so assertions compare whole buffers.
		/// </summary>
		private static int[] Values(BmsBuffer buffer)
		{ return Enumerable.Range(0, buffer.Length).Select(i => (int)buffer[i].Value).ToArray(); }

		[Fact]
		public void BufferMergeSliceSearchAndString()
		{
			BmsBuffer a = Buffer(1, 1, 1, 0, 2), b = Buffer(2, 0, 2, 3, 1);
			// Merge takes b's word where it is non-zero and keeps a's otherwise: slot 1 stays 1
			// because b[1] is 0.
			Assert.Equal(new[] { 2, 1, 2, 3, 1 }, Values(a.Merge(b)));
			// With an offset, b starts at that slot and the result keeps a's length of 5: Merge(1,
			// b) drops b[4], and Merge(3, b) keeps a[4]=2 because b[1] is 0.
			Assert.Equal(new[] { 1, 2, 1, 2, 3 }, Values(a.Merge(1, b)));
			Assert.Equal(new[] { 1, 1, 1, 2, 2 }, Values(a.Merge(3, b)));
			Assert.Equal(new[] { 1, 1, 1, 0, 2 }, Values(a));
			BmsBuffer c = Buffer(1, 2, 0, 2, 3, 1, 0, 0, 1);
			// SliceTo's end is inclusive, so (0, 4) yields 5 words, and (0, 9) on a 9-word buffer
			// pads a tenth slot with 0.
			Assert.Equal(new[] { 1, 2, 0, 2, 3 }, Values(c.SliceTo(0, 4)));
			Assert.Equal(new[] { 1, 2, 0, 2, 3, 1, 0, 0, 1, 0 }, Values(c.SliceTo(0, 9)));
			Assert.Equal(new[] { 0, 2, 3, 1, 0 }, Values(c.SliceLength(2, 5)));
			// Count is the number of non-zero words: 1, 2, 2, 3, 1, 1 gives 6.
			Assert.Equal(6, c.Count);
			Assert.Equal(1, c.IndexOf(2));
			// The second argument is where the search starts; LastIndexOf(2, 2) searches backward
			// from index 2 and finds 1.
			Assert.Equal(3, c.IndexOf(2, 2));
			Assert.Equal(-1, c.IndexOf(9));
			Assert.Equal(1, c.LastIndexOf(2, 2));
			Assert.Equal(3, c.LastIndexOf(2));
			Assert.Equal(new[] { 2, 3 }, c.GetValue(1, 4).Select(w => (int)w.Value));
			// ToString writes the fewest equal slots: 8 slots with words at 0 and 4 shrink to 2
			// pairs, 6 slots with words at 0, 2, 4 shrink to 3.
			Assert.Equal("0102", Buffer(1, 0, 0, 0, 2, 0, 0, 0).ToString());
			Assert.Equal("010203", Buffer(1, 0, 2, 0, 3, 0).ToString());
			// Only the given window is formatted: slots 4 to 7 hold 0, 0, 3, 0 and shrink to 0003;
			// an all-zero window still gives one 00.
			Assert.Equal("0003", Buffer(0, 0, 0, 1, 0, 0, 3, 0).ToStringLength(4, 4));
			Assert.Equal("00", Buffer(0, 0, 0, 1).ToStringLength(0, 3));
		}

		[Fact]
		public void ChannelGrowsAndClonesItsChain()
		{
			BmsChannel ch = new BmsChannel("01");
			// Writing past the end grows the channel; index 5000 makes Length 7680.
			ch[5000] = "0Z";
			Assert.Equal(7680, ch.Length);
			Assert.Equal(1, ch.Count);
			ch.NextChannel = new BmsChannel("01");
			ch.NextChannel[1] = 2;
			// A NextChannel must have its owner's number.
			Assert.Throws<ArgumentException>(() => ch.NextChannel = new BmsChannel("02"));
			// Clone copies the whole chain, so later writes to ch and its NextChannel leave the
			// clone at 0Z and 2.
			BmsChannel clone = ch.Clone();
			ch[5000] = 0;
			ch.NextChannel[1] = 0;
			Assert.True(clone.Number == "01" && clone[5000] == "0Z" && clone.NextChannel[1] == 2);
			Assert.NotSame(ch.NextChannel, clone.NextChannel);
			BmsChannel merged = Assert.IsType<BmsChannel>(clone.Merge(1, ch.NextChannel));
			Assert.True(merged.Number == "01" && merged[5000] == "0Z" && merged.NextChannel[1] == 2);
			// Reading up to 9000 grows ch too, from 7680 to 11520.
			Assert.True(ch.GetValue(5000, 9000).Length == 2 && ch.Length == 11520);
		}

		[Fact]
		public void BarsConvertRatiosAndShift()
		{
			// Value is the ratio times 384 slots: 0.75 gives 288.
			Assert.Equal(288, new BmsBar(0.75).Value);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under a decimal-comma culture the string is still read with a dot; the culture is
			// restored before asserting.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			double ratio = new BmsBar("1.5").Ratio;
			CultureInfo.CurrentCulture = culture;
			Assert.Equal(1.5, ratio);
			Assert.Throws<ArgumentOutOfRangeException>(() => new BmsBar(0.0));
			Assert.Throws<ArgumentOutOfRangeException>(() => { BmsBar bar = BmsBar.DEFAULT; bar.Value = 0; });
			BmsBarArray bars = new BmsBarArray();
			bars[999] = 0.25;
			// InsertAt shifts later bars up and returns the one pushed off the end, here the 0.25
			// bar from index 999 (96 slots).
			Assert.Equal(96, bars.InsertAt(1, 0.5).Value);
			Assert.Equal(new[] { 384, 192, 384 }, new[] { bars[0].Value, bars[1].Value, bars[2].Value });
			// The position of bar 3 is the sum of bars 0 to 2: 384 + 192 + 384 = 960.
			Assert.Equal(384 + 192 + 384, bars.GetChannelPositionAt(3));
			// DeleteAt returns the removed bar and shifts the rest down, filling index 999 with a
			// default bar, so bar 3 falls back to 3 × 384 = 1152.
			Assert.Equal(192, bars.DeleteAt(1).Value);
			Assert.True(bars[1].IsDefault && bars[999].IsDefault);
			Assert.Equal(384 * 3, bars.GetChannelPositionAt(3));
		}

		[Fact]
		public void TablesLookUpAndEnumerateSetEntries()
		{
			// ZZ は最後のチャンネル
			BmsBms zz = BmsLexer.ParseReader(new StringReader("#001ZZ:01"));
			// Bar 001 starts at slot 384, so the single word sits there.
			Assert.True(zz.Channels["ZZ"][384] == 1);
			StringWriter writer = new StringWriter();
			BmsLexer.WriteBmsToWriter(zz, writer);
			Assert.Contains("#001ZZ:01", writer.ToString());

			BmsChannelTable table = new BmsChannelTable();
			BmsChannel bgm = new BmsChannel("01");
			bgm[10] = 1;
			bgm.NextChannel = new BmsChannel("01");
			bgm.NextChannel[900] = 1;
			table.Set(bgm);
			// zz is filed under ZZ, which the int 1295 also finds.
			table.Set(new BmsChannel("zz"));
			Assert.Same(bgm, table[new BmsWord("01")]);
			Assert.Same(table["ZZ"], table[1295]);
			// An unset number yields null.
			Assert.Null(table["11"]);
			List<string> numbers = new List<string>();
			foreach(BmsChannel ch in table) numbers.Add(ch.Number.ToString());
			// Enumeration yields only set channels, in number order.
			Assert.Equal(new[] { "01", "ZZ" }, numbers);
			// The 900 comes from the chained channel, not bgm's own word at 10.
			Assert.Equal(900, table.LastIndexOfNonZeroWord);
			BmsChannelTable clone = table.Clone();
			bgm.NextChannel[900] = 0;
			// The clone keeps 900 after the original chain is cleared, so it does not share
			// channels.
			Assert.Equal(900, clone.LastIndexOfNonZeroWord);
			Assert.Equal(2, clone.Count);

			BmsRegistArray wavs = new BmsRegistArray("wav");
			// Keys are base-36: 0a is 10, ZZ is 1295.
			wavs["0a"] = "a.wav";
			wavs[new BmsWord("ZZ")] = "z.wav";
			Assert.True(wavs[10] == "a.wav" && wavs[1295] == "z.wav" && wavs.Count == 2);
			// The search runs backward from the second argument, so a name at 1295 is not found
			// from 1000.
			Assert.True(wavs.LastIndexOf("a.wav", 100) == 10 && wavs.LastIndexOf("z.wav", 1000) == -1);
			List<string> names = new List<string>();
			foreach(string name in wavs) names.Add(name);
			Assert.Equal(new[] { "a.wav", "z.wav" }, names);
			// The prefix matches in any case and must be followed by exactly two characters, then
			// the end or a space.
			Assert.True(wavs.CanParse("wav0A") && wavs.CanParse("WAV01 x"));
			Assert.False(wavs.CanParse("BMP01") || wavs.CanParse("WAV1") || wavs.CanParse("WAV012"));

			BmsHeader headers = new BmsHeader();
			headers["Title"] = "x";
			// Header keys ignore case for get, ContainsKey, Contains and Remove.
			Assert.True(headers["TITLE"] == "x" && headers.ContainsKey("title"));
			headers.Remove("tItle");
			Assert.False(headers.Contains("TITLE"));

			BmsBms bms = new BmsBms();
			// An empty chart reports -1 as its last bar holding a word.
			Assert.Equal(-1, bms.LastBarIndexOfNonZeroWord);
			Assert.Throws<ArgumentNullException>(() => bms.Headers = null);
			Assert.Throws<ArgumentNullException>(() => bms.Channels = null);
			Assert.Throws<ArgumentException>(() => bms.Wavs = new BmsRegistArray("BMP"));
			Assert.Throws<ArgumentException>(() => bms.Bmps = new BmsRegistArray("WAV"));
		}

		[Fact]
		public void WordsConvertAndCompare()
		{
			BmsWord w = new BmsWord("1a");
			Assert.Equal(46, w.Value);
			Assert.Equal(46, new BmsWord('1', 'A').Value);
			// Two base-36 digits in any case: 1a is 1 × 36 + 10 = 46, and z, a is 35 × 36 + 10 =
			// 1270.
			Assert.Equal(1270, new BmsWord('z', 'a').Value);
			Assert.Equal("1A", new BmsWord(46).ToString());
			// MAX is 36 × 36 − 1 = 1295; values outside 0 to 1295 throw.
			Assert.True(BmsWord.MAX == "ZZ" && BmsWord.MAX == 1295);
			Assert.Throws<ArgumentOutOfRangeException>(() => new BmsWord(1296));
			Assert.Throws<ArgumentOutOfRangeException>(() => new BmsWord(-1));
			Assert.True(w == new BmsWord(46) && w == 46 && w == "1A" && "1a" == w);
			Assert.True(w < "1B" && w > 45 && 47 > w && w != "1B" && w <= new BmsWord("1A"));
		}

		[Fact]
		public void ChannelKindsOfWavAndBmp()
		{
			// The lists fix which numbers count: 04 is a BMP channel but not a WAV one, and A5 is
			// BMP while 0B is not.
			foreach(string wav in new[] { "01", "11", "1Z", "29", "69" })
				Assert.True(BmsUtil.IsWavChannel(new BmsChannel(wav)), wav);
			foreach(string other in new[] { "02", "03", "04", "10", "20", "70" })
				Assert.False(BmsUtil.IsWavChannel(new BmsWord(other)), other);
			foreach(string bmp in new[] { "04", "06", "07", "0A", "A5" })
				Assert.True(BmsUtil.IsBmpChannel(new BmsChannel(bmp)), bmp);
			foreach(string other in new[] { "01", "05", "0B", "11" })
				Assert.False(BmsUtil.IsBmpChannel(new BmsWord(other)), other);
		}
	}
}
