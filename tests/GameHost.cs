using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Starts the built host (play/) in its own process, as a player would, feeds it commands and reads what it prints.
public class GameHost
{
    /// <summary>
    /// Each GameHost has its own prefs file, so saves never leak between tests. Calling Run twice
    /// on one instance keeps them, which is how a save can outlive a run.
    /// </summary>
    public string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".txt");
    public Dictionary<string, string> Env = new Dictionary<string, string>();
    public string Output = "";
    public string Errors = "";

    // Boots to the title: the loading frames of scene 0 and scene 1.
    public const string Boot = "frames 240\n";

    // New game, read to the first choice, go to the market, read to the first mission (make a yellow crystal):
    // the bag is open, cell 1 holds a green crystal.
    public const string ToFirstMission = Boot + "click COPanelList.FromTitleToPlaying_newgame\nframes 60\n"
        + "click COPanelList.RushReadStory\nframes 60\nclick COPanelList.RushReadStory\nframes 90\nclick COPanelList.RushReadStory\nframes 10\n"
        + "click COMsgbox.ClickChoice 1\nframes 120\nclick COMsgbox.ClickChoice 1\nframes 100\n"
        + "click COPanelList.RushReadStory\nframes 100\nclick COPanelList.RushReadStory\nframes 100\nclick COPanelList.RushReadStory\nframes 100\n";

    public static string Tap(int x, int y) => "mouse " + x + " " + y + "\ndown\nframes 3\nup\nframes 60\n";

    public static string Drag(int x1, int y1, int x2, int y2) => "mouse " + x1 + " " + y1 + "\ndown\nframes 3\nmouse " + x2 + " " + y2 + "\nframes 3\nup\nframes 60\n";

    public GameHost Run(string commands)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Play.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // The host reads its player prefs from this file. Env entries are applied afterwards and
        // can override it.
        psi.Environment["UNITY_PLAYERPREFS"] = PrefsFile;
        foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
        using var p = Process.Start(psi);
        // stderr is drained asynchronously while stdout is read. Reading the two pipes one after
        // the other can block both processes once the unread pipe fills.
        var err = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(commands);
        // Closing stdin ends the command script; the host sees end of input after the last
        // command.
        p.StandardInput.Close();
        Output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Errors = err.Result;
        return this;
    }

    // The lines of each `texts` command's block, in order (names may repeat: bars, cells, floating texts).
    public List<List<string>> Blocks()
    {
        var blocks = new List<List<string>>();
        List<string> cur = null;
        // Lines are trimmed of '\r' so the markers still match when the host writes CRLF.
        foreach (string line in Output.Split('\n').Select(l => l.TrimEnd('\r')))
        {
            // A block opens at "== texts" and closes at "--". Lines outside a block are ignored,
            // and a block that never closes is dropped.
            if (line == "== texts") cur = new List<string>();
            else if (line == "--" && cur != null) { blocks.Add(cur); cur = null; }
            else cur?.Add(line);
        }
        return blocks;
    }

    // The shown texts of each `texts` command, in order, as name -> text (the last of a repeated name).
    public List<Dictionary<string, string>> Texts()
    {
        return Blocks().Select(b =>
        {
            var d = new Dictionary<string, string>();
            // Only the first ": " splits, so a text holding ": " stays whole. A line with no
            // separator or an empty name is skipped, and a repeated name keeps its last text.
            foreach (string l in b) { int i = l.IndexOf(": "); if (i > 0) d[l.Substring(0, i)] = l.Substring(i + 2); }
            return d;
        }).ToList();
    }

    /// <summary>
    /// Throws when the commands printed no texts block.
    /// </summary>
    public Dictionary<string, string> LastTexts() => Texts().Last();
}
