/*
 * Runs CommonUtil's dialog, file and clipboard helpers in the headless app set up by TestApp,
 * where every dialog answers with the path queued on TestApp.Picker. Each test shows a main
 * window, queues a path inside its own temporary folder through Choose, runs a helper and checks
 * the bytes on disk. Calling the same helper again with nothing queued checks the cancelled case,
 * which gives null, an empty result or no file written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests;

public class DesktopTests
{
    /// <summary>
    /// The UTF-8 byte order mark that the CSV helpers are expected to write at the start of each
    /// file.
    /// </summary>
    private static readonly byte[] Bom = [0xEF, 0xBB, 0xBF];

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own fresh folder and
    /// never sees another test's files.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Queues the full path in the picker and returns it, so assertions can compare it with what
    /// the helper reports.
    /// </summary>
    private string Choose(string name)
    {
        var path = Path.Combine(_dir, name);
        TestApp.Picker.Choose(path);
        return path;
    }

    [AvaloniaFact]
    public async Task ClipboardRoundTripsText()
    {
        var window = TestApp.ShowMainWindow();
        await ClipboardUtil.SetText("hello");
        Assert.Equal("hello", await ClipboardUtil.GetText());

        // Once the window is closed, and again when the lifetime has no main window at all,
        // GetText gives an empty string rather than the earlier text or null.
        window.Close();
        await ClipboardUtil.SetText("closed");
        Assert.Equal("", await ClipboardUtil.GetText());

        ((ClassicDesktopStyleApplicationLifetime)Avalonia.Application.Current.ApplicationLifetime).MainWindow = null;
        Assert.Equal("", await ClipboardUtil.GetText());
    }

    [AvaloniaFact]
    public async Task ExportCsvWritesChosenFile()
    {
        TestApp.ShowMainWindow();
        var rows = new List<Dictionary<string, string>>
        {
            new() { ["a"] = "1" },
            new() { ["b"] = "2" },
        };
        var path = Choose("out.csv");

        // Headers are the union of all row keys in first-seen order, and a row missing a key gets
        // an empty field: rows {a=1} and {b=2} give the lines "1," and ",2", each ended by CRLF.
        Assert.Equal(path, await CsvUtil.ExportCsv("Export", "out", rows));
        Assert.Equal([.. Bom, .. "a,b\r\n1,\r\n,2\r\n"u8], File.ReadAllBytes(path));

        // With nothing queued the export is cancelled: it returns null and writes nothing, so the
        // folder still holds only out.csv.
        Assert.Null(await CsvUtil.ExportCsv("Export", "out", rows));
        Assert.Single(Directory.GetFiles(_dir));
    }

    [AvaloniaFact]
    public async Task ImportCsvReadsChosenFile()
    {
        TestApp.ShowMainWindow();
        var path = Choose("in.csv");
        // The file starts with a BOM and has a quoted field containing a comma; the row comes back
        // keyed by the header names.
        File.WriteAllText(path, "a,b\r\n1,\"x,y\"\r\n", new UTF8Encoding(true));

        var row = Assert.Single(await CsvUtil.ImportCsv());
        Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "x,y" }, row);

        // A cancelled import gives an empty list, not null.
        Assert.Empty(await CsvUtil.ImportCsv());
    }

    [AvaloniaFact]
    public async Task GetCsvWriterWritesChosenFile()
    {
        TestApp.ShowMainWindow();
        var path = Choose("w.csv");

        // The file is read only after the using block has disposed the writer.
        using (var csv = await CsvUtil.GetCsvWriter("Write", "w"))
        {
            csv.WriteField("x");
            await csv.NextRecordAsync();
        }

        Assert.Equal([.. Bom, .. "x\r\n"u8], File.ReadAllBytes(path));
    }

    [AvaloniaFact]
    public async Task SaveFileOverloadsWriteChosenFile()
    {
        TestApp.ShowMainWindow();
        var text = Choose("note.txt");
        // SaveFile returns the chosen file name and full path; the text is written as UTF-8
        // without a BOM, so é is exactly its two UTF-8 bytes.
        Assert.Equal(("note.txt", text), await FileUtil.SaveFile("note", "txt", "é"));
        Assert.Equal("é"u8.ToArray(), File.ReadAllBytes(text));

        var bin = Choose("data.bin");
        await FileUtil.SaveFile("data", "bin", new byte[] { 0, 255 });
        Assert.Equal(new byte[] { 0, 255 }, File.ReadAllBytes(bin));

        var streamed = Choose("s.txt");
        // This overload hands back an open stream over the chosen file, which the caller writes to
        // and disposes.
        await using (var stream = await FileUtil.SaveFile("s", new[] { "txt" }))
        {
            stream.Write("s"u8);
        }
        Assert.Equal("s", File.ReadAllText(streamed));

        string format = null;
        var report = Choose("report.csv");
        // The callback receives the open stream and the format taken from the chosen file's
        // extension, here csv for report.csv.
        await FileUtil.SaveFile("report", "csv", ["csv", "txt"], (s, f) => { format = f; return s.WriteAsync(new byte[] { 1 }).AsTask(); });
        Assert.Equal("csv", format);
        Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(report));

        var other = Choose("report.xml");
        // A chosen extension outside the allowed list writes nothing, so report.xml is never
        // created.
        await FileUtil.SaveFile("report", "csv", ["csv"], (_, _) => Task.CompletedTask);
        Assert.False(File.Exists(other));
    }

    [AvaloniaFact]
    public async Task CreateFileTruncatesChosenFile()
    {
        TestApp.ShowMainWindow();
        var path = Choose("empty.txt");
        File.WriteAllText(path, "old");

        // CreateFile empties an existing file to zero bytes and returns its full path.
        Assert.Equal(path, await FileUtil.CreateFile("empty", "txt"));
        Assert.Equal(0, new FileInfo(path).Length);
    }

    [AvaloniaFact]
    public async Task OpenDialogsReturnChosenFile()
    {
        TestApp.ShowMainWindow();
        var path = Choose("open.txt");
        File.WriteAllText(path, "ü", Encoding.Unicode);
        // The tuple holds the file name, the text decoded with the given encoding and the full
        // path; a cancelled dialog gives a tuple of three nulls, not null itself.
        Assert.Equal(Tuple.Create("open.txt", "ü", path), await FileUtil.OpenFile(new[] { "txt" }, Encoding.Unicode));
        Assert.Equal(Tuple.Create<string, string, string>(null, null, null), await FileUtil.OpenFile(new[] { "txt" }, Encoding.Unicode));

        File.WriteAllText(Choose("open.txt"), "plain");
        // The single-extension overload returns only the text, or null when cancelled.
        Assert.Equal("plain", await FileUtil.OpenFile("txt"));
        Assert.Null(await FileUtil.OpenFile("txt"));

        Assert.Equal(Choose("open.txt"), await FileUtil.OpenFilePath(new[] { "txt" }));
        Assert.Null(await FileUtil.OpenFilePath(new[] { "txt" }));

        // The folder picker draws on the same queue, so queueing the directory itself answers
        // OpenFolderAsync.
        TestApp.Picker.Choose(_dir);
        Assert.Equal(_dir, await FileUtil.OpenFolderAsync());
        Assert.Null(await FileUtil.OpenFolderAsync());
    }
}
