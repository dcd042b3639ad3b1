/*
 * End-to-end tests of the Sample program: each run starts Sample.dll under dotnet in a chosen
 * working directory, captures its standard output and exit code, and compares the printed summary
 * and the written mokyu.bme with the sample chart. Objects gives all test classes a compact text
 * of every channel link for comparing two charts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Bmsfel;
using Xunit;

namespace Bmsfel.Tests
{
	public class SampleTests
	{
		/// <summary>
		/// The sample chart is read from a data folder beside the test assembly.
		/// </summary>
		internal static readonly string Chart = Path.Combine(AppContext.BaseDirectory, "data", "sample.bms");

		/// <summary>チャンネルごと、NextChannel ごとのオブジェ列</summary>
		internal static string Objects(BmsBms bms)
		{
			StringBuilder builder = new StringBuilder();
			foreach(BmsChannel c in bms.Channels)
				for(BmsChannel r = c; r != null; r = r.NextChannel)
					builder.Append(r.Number).Append(':').Append(r.ToString()).Append(' ');
			return builder.ToString();
		}

		private static (int, string) Run(string dir, params string[] args)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Sample.dll"));
			foreach(string a in args) info.ArgumentList.Add(a);
			using(Process p = Process.Start(info)) {
				// Output is read to the end before WaitForExit so a full pipe cannot stall the
				// child process.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return (p.ExitCode, output);
			}
		}

		[Fact]
		public void PrintsSummaryAndWritesMokyu()
		{
			// A fresh temporary directory is the working directory, where the program writes
			// mokyu.bme.
			string dir = Directory.CreateTempSubdirectory().FullName;
			(int code, string output) = Run(dir, Chart);
			Assert.Equal(0, code);
			// 8 objects: two in the 01 chain, four in 11, one each in 04 and 12; the timing line
			// is checked only up to its label.
			foreach(string line in new[] { "TITLE       : テスト曲", "GENRE       : Test", "ARTIST      : Bmsfel", "BPM         : 120",
				"最終小節    : 2", "WAV登録数   : 3", "BMP登録数   : 1", "使用CHANNEL : 01 04 11 12", "オブジェ数  : 8", "処理時間    : " })
				Assert.Contains(line, output);
			BmsBms written = BmsLexer.ParseFile(Path.Combine(dir, "mokyu.bme"));
			BmsBms original = BmsLexer.ParseFile(Chart);
			Assert.Equal(Objects(original), Objects(written));
			Assert.Equal("テスト曲", written.Headers["TITLE"]);
			Assert.Equal(288, written.Bars[1].Value);
		}

		[Fact]
		public void NoArgumentPrintsUsage()
		{
			(int code, string output) = Run(Path.GetTempPath());
			// With no arguments the program prints just the usage line and still exits with 0.
			Assert.Equal(0, code);
			Assert.Equal("Usage : prog <bmsfile>", output.Trim());
		}
	}
}
