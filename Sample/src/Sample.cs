/// <summary>
/// Parses the single BMS file named on the command line with BmsLexer.ParseFile, prints several
/// header values, the last bar index, WAV and BMP counts, the channel numbers used and a total
/// object count, then writes the parsed data to "mokyu.bme" and reports the elapsed seconds. With
/// any other argument count it prints usage and exits with code 0.
/// </summary>
class Test {
    public static void p(object o) => System.Console.WriteLine(o);
    public static void p(string o, params object[] obj) => System.Console.WriteLine(string.Format(o, obj));
    public static int Main(string[] args) {
        if(args.Length != 1) {
            p("Usage : prog <bmsfile>");
            System.Environment.Exit(0);
        }
        // The measured time covers parsing, printing and the file write.
        var s = System.DateTime.Now;
        Bmsfel.BmsBms bms = Bmsfel.BmsLexer.ParseFile(args[0]);
        p("--{0}-------------------------------", args[0]);
        p("TITLE       : {0}", bms.Headers["TITLE"]);
        p("GENRE       : {0}", bms.Headers["GENRE"]);
        p("ARTIST      : {0}", bms.Headers["ARTIST"]);
        p("BPM         : {0}", bms.Headers["BPM"]);
        p("最終小節    : {0}", bms.LastBarIndexOfNonZeroWord);
        p("{1}登録数   : {0}", bms.Wavs.Count, bms.Wavs.Name);
        p("{1}登録数   : {0}", bms.Bmps.Count, bms.Bmps.Name);
        System.Console.Write("使用CHANNEL :");
        foreach(var c in bms.Channels)
            System.Console.Write(" " + c.Number);
        p(string.Empty);
        int objcount = 0;
        foreach(Bmsfel.BmsChannel c in bms.Channels) {
            // Each channel heads a chain linked through NextChannel, so Count is summed over every
            // link rather than only the first.
            for(Bmsfel.BmsChannel r = c; r != null; r = r.NextChannel)
                objcount += r.Count;
        }
        p("オブジェ数  : {0}", objcount);
        Bmsfel.BmsLexer.WriteBmsToFile(bms, "mokyu.bme");
        p("処理時間    : {0}", (System.DateTime.Now - s).TotalSeconds);
        return 0;
    }
}
