/*
 * Feeds SentenceBank.LoadData inline packs and the shipped pack, then reads SentenceBank.errorId.
 * errorId is 0 on success and otherwise the 1-based number of the first bad line, with blank and
 * comment lines counted.
 */
using System;
using System.IO;
using Xunit;

// SentenceBank.LoadData: the language pack's key=value lines.
[Collection("game statics")]
public class LanguagePackTests
{
    [Fact]
    public void AGoodPackLoadsEveryKeySkippingCommentsAndBlankLines()
    {
        // A leading BOM, CRLF endings, # comments and blank lines do not break the load; only the
        // first '=' splits a line, a literal \n becomes a newline, and an empty value is kept.
        SentenceBank.LoadData("\uFEFF# 注释\r\nyes=是\r\n\r\nabyss_current_time=用时t，到达第n层\r\nx=a=b\\n第二行\r\nnone=\r\n");
        Assert.Equal(0, SentenceBank.errorId);
        Assert.Equal(4, SentenceBank.pack.sentences.Count);
        Assert.Equal("是", SentenceBank.pack.sentences["yes"]);
        Assert.Equal("用时1'02''00，到达第3层", SentenceBank.pack.sentences["abyss_current_time"].Replace("t", "1'02''00").Replace("n", "3"));
        Assert.Equal("a=b\n第二行", SentenceBank.pack.sentences["x"]);
        Assert.Equal("", SentenceBank.pack.sentences["none"]);
    }

    [Fact]
    public void ALineWithoutEqualsOrWithAnEmptyKeyGivesItsLineNumber()
    {
        SentenceBank.LoadData("yes=是\n# 注释\nno 否\nerror=错误");
        Assert.Equal(3, SentenceBank.errorId);
        SentenceBank.LoadData("=是");
        Assert.Equal(1, SentenceBank.errorId);
    }

    [Fact]
    public void TheShippedPackLoads()
    {
        SentenceBank.LoadData(File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_pack.txt"));
        Assert.Equal(0, SentenceBank.errorId);
    }
}
