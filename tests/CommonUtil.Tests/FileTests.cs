/*
 * Checks FileUtil.GetEncoding and the CSV helpers that need no window: building CSV text from rows
 * and reading a CSV file from a given path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests;

public class FileTests
{
    [Fact]
    public void GetEncodingResolvesNames()
    {
        // Named and default UTF-8 both come without a preamble, so files written with them have no
        // BOM; null and empty both mean UTF-8, utf-16 gives Encoding.Unicode itself, and an
        // unknown name throws an ArgumentException or a subclass of it.
        Assert.Empty(FileUtil.GetEncoding("UTF-8").GetPreamble());
        Assert.Equal(Encoding.UTF8.WebName, FileUtil.GetEncoding("").WebName);
        Assert.Empty(FileUtil.GetEncoding("").GetPreamble());
        Assert.Equal(Encoding.UTF8.WebName, FileUtil.GetEncoding(null).WebName);
        Assert.Empty(FileUtil.GetEncoding(null).GetPreamble());
        Assert.Equal(Encoding.Unicode, FileUtil.GetEncoding("utf-16"));
        Assert.ThrowsAny<ArgumentException>(() => FileUtil.GetEncoding("no-such-encoding"));
    }

    [Fact]
    public async Task GetCsvStringUnitesHeaders()
    {
        var rows = new List<Dictionary<string, string>>
        {
            new() { ["a"] = "1", ["b"] = "2" },
            new() { ["b"] = "3", ["c"] = "x,y" },
        };

        // Headers a, b, c are the union of keys in first-seen order, a missing key leaves an empty
        // field and a value containing a comma is quoted; no rows at all gives null rather than an
        // empty string.
        Assert.Equal("a,b,c\r\n1,2,\r\n,3,\"x,y\"\r\n", await CsvUtil.GetCsvString(rows));
        Assert.Null(await CsvUtil.GetCsvString(new List<Dictionary<string, string>>()));
    }

    [Fact]
    public async Task ImportCsvFromPathKeysRowsByHeader()
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "name,note\r\nAda,\"a, b\"\r\n", new UTF8Encoding(true));

        var rows = await CsvUtil.ImportCsv(path);

        // The file is deleted before the asserts, so a failing assert leaves no temporary file
        // behind.
        File.Delete(path);
        var row = Assert.Single(rows);
        Assert.Equal("Ada", row["name"]);
        Assert.Equal("a, b", row["note"]);
    }
}
