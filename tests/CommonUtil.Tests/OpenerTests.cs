using System;
using System.IO;
using System.Threading;
using CommonUtil;
using Xunit;

namespace CommonUtil.Tests;

/// <summary>Runs the jobs against stubs/xdg-open, first on PATH, which logs what it is asked to open.</summary>
public class OpenerTests
{
    private readonly string _log = Path.GetTempFileName();

    public OpenerTests()
    {
        var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
        var path = Environment.GetEnvironmentVariable("PATH");
        if (!path.StartsWith(stubs + ":"))
        {
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
        }
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", _log);
    }

    /// <summary>The opener runs as its own process, so wait for its line, then a little for any stray one.</summary>
    private string[] Opened()
    {
        for (var i = 0; i < 100 && new FileInfo(_log).Length == 0; i++)
        {
            Thread.Sleep(50);
        }
        Thread.Sleep(200);
        return File.ReadAllLines(_log);
    }

    [Fact]
    public void OpenUrlOpensOnlyHttpUrls()
    {
        "ftp://example.org".OpenUrl();
        "not a url".OpenUrl();
        "".OpenUrl();
        "https://example.org/a?b=1".OpenUrl();

        Assert.Equal(new[] { "https://example.org/a?b=1" }, Opened());
    }

    [Fact]
    public void RevealInFileManagerOpensTheFolder()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var file = Path.Combine(dir, "a.txt");

        Assert.Throws<FileNotFoundException>(() => FileUtil.RevealInFileManager(file));
        File.WriteAllText(file, "");
        FileUtil.RevealInFileManager(file);

        Assert.Equal(new[] { dir }, Opened());
    }
}
