/*
 * Checks the ini reader and writer, the typed ini wrappers, culture-independent decimal parsing,
 * and how the proxy kind is chosen from the PROXY section. Every ini file lives in a per-instance
 * temp folder that Ini creates on demand. A test that never writes one leaves no folder, which is
 * why Dispose checks first.
 */
using System.Globalization;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Helper;
using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;
using Xunit;
using static Jalnolin.EA20.Storage.USB.Transfer.Library.Tools.IniFile;

public sealed class ToolsTests : IDisposable
{
    private readonly string _Dir = Path.Combine(Path.GetTempPath(), "ToolsTests_" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_Dir)) { Directory.Delete(_Dir, true); }
    }

    private string Ini(string text)
    {
        Directory.CreateDirectory(_Dir);
        string file = Path.Combine(_Dir, "test.ini");
        File.WriteAllText(file, text);
        return file;
    }

    [Fact]
    public void Read_GivesDefault_ForMissingFileSectionOrKey_ButEmptyForPresentEmptyKey()
    {
        // A missing file, even with its folder missing, gives the default rather than an error.
        Assert.Equal("def", ReadFromIni(Path.Combine(_Dir, "no", "such.ini"), INI_SECTION.GUI, "Language", "def"));
        string ini = Ini("[GUI]\r\nLanguage=\r\n");
        // Language exists only under GUI, so asking in GEO gives the default.
        Assert.Equal("def", ReadFromIni(ini, INI_SECTION.GEO, "Language", "def"));
        Assert.Equal("def", ReadFromIni(ini, INI_SECTION.GUI, "UnitSystem", "def"));
        // A null default comes back as an empty string.
        Assert.Equal("", ReadFromIni(ini, INI_SECTION.GUI, "UnitSystem", null));
        // A key that is present with nothing after '=' yields "", not the default.
        Assert.Equal("", ReadFromIni(ini, INI_SECTION.GUI, "Language", "def"));
    }

    [Fact]
    public void Write_ThenRead_MatchesSectionAndKeyWithoutCase_AndKeepsOtherLines()
    {
        // A lower-case section and key with spaces around '=' still match, and the quotes around
        // "fr" are removed on read.
        string ini = Ini("; comment\n[gui]\nlanguage = \"fr\"\nToolbarSize=LARGE\n[MAPS]\nProvider=Google\n");
        Assert.Equal("fr", ReadFromIni(ini, INI_SECTION.GUI, "Language", "x"));

        // The rewritten line takes the caller's key spelling and loses the spaces and quotes, as
        // the final file shows.
        Assert.True(WriteToIni(ini, INI_SECTION.GUI, "LANGUAGE", "de"));
        WriteToIni(ini, INI_SECTION.GUI, "UnitSystem", "metric");
        // The value itself contains '='; on read-back only the first '=' separates key from value.
        WriteToIni(ini, INI_SECTION.MAPS, "X-UA-Compatible", "IE=10");
        // GEO is absent from the file, so it is appended at the end with its key.
        WriteToIni(ini, INI_SECTION.GEO, "CurLatitude", "48.1");

        Assert.Equal("de", ReadFromIni(ini, INI_SECTION.GUI, "language", "x"));
        Assert.Equal("LARGE", ReadFromIni(ini, INI_SECTION.GUI, "ToolbarSize", "x"));
        Assert.Equal("metric", ReadFromIni(ini, INI_SECTION.GUI, "UnitSystem", "x"));
        Assert.Equal("IE=10", ReadFromIni(ini, INI_SECTION.MAPS, "X-UA-Compatible", "x"));
        Assert.Equal("48.1", ReadFromIni(ini, INI_SECTION.GEO, "CurLatitude", "x"));
        // New keys go at the end of their own section (UnitSystem before [MAPS]). The comment and
        // untouched lines stay where they were.
        Assert.Equal(new[] { "; comment", "[gui]", "LANGUAGE=de", "ToolbarSize=LARGE", "UnitSystem=metric", "[MAPS]", "Provider=Google", "X-UA-Compatible=IE=10", "[GEO]", "CurLatitude=48.1" },
                     File.ReadAllLines(ini));
    }

    [Fact]
    public void Write_CreatesFolderAndFile()
    {
        string ini = Path.Combine(_Dir, "new", "user.ini");
        // Writing creates the missing "new" folder and the file. The empty value is stored as
        // present, so the read gives "" rather than "x".
        Assert.True(WriteToIni(ini, INI_SECTION.UPDATE, "Ignore", ""));
        Assert.Equal("", ReadFromIni(ini, INI_SECTION.UPDATE, "Ignore", "x"));
    }

    [Fact]
    public void Wrappers_ReadListBooleanAndEmptyString()
    {
        // FtpServer has spaces and a trailing ';'; the list wrapper trims the items and drops the
        // empty one.
        string ini = Ini("[DATA]\nFtpServer=ftp1; ftp2;\nFtpAllowed=true\nUsbAllowed=yes\n[MAPS]\nProvider=\nBrowserEngine=x\n");
        Assert.Equal(new[] { "ftp1", "ftp2" }, new IniFileList(ini, INI_SECTION.DATA, "FtpServer").Value);
        Assert.Empty(new IniFileList(ini, INI_SECTION.DATA, "Missing").Value);
        Assert.True(new IniFileBoolean(ini, INI_SECTION.DATA, "FtpAllowed").Value);
        // "yes" does not count as true here; the result equals the false default.
        Assert.False(new IniFileBoolean(ini, INI_SECTION.DATA, "UsbAllowed", false).Value);
        Assert.True(new IniFileBoolean(ini, INI_SECTION.DATA, "Missing", true).Value);
        // An empty Provider falls back to the wrapper's default, unlike ReadFromIni on an empty
        // key. The wrapper converts implicitly to string.
        Assert.Equal(MAP_PROVIDER.GOOGLE, (string)new IniFileString(ini, INI_SECTION.MAPS, "Provider", MAP_PROVIDER.GOOGLE));
        // The non-numeric "x" gives the default 1.
        Assert.Equal(1, new IniFileInt32(ini, INI_SECTION.MAPS, "BrowserEngine", 1).Value);
    }

    [Theory]
    [InlineData("de-DE")]
    [InlineData("en-US")]
    public void ConvertToDecimal_TakesCommaAndDot_WhateverTheCulture(string culture)
    {
        // The culture is restored in finally so other tests on the same thread are unaffected.
        CultureInfo before = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            // In both cultures a comma and a dot are each taken as the decimal separator, never as
            // a thousands separator.
            Assert.Equal(48.137154m, Helper.ConvertToDecimal("48,137154"));
            Assert.Equal(-2.5m, Helper.ConvertToDecimal("-2.5"));
        }
        finally
        {
            CultureInfo.CurrentCulture = before;
        }
    }

    [Theory]
    [InlineData("UseDefaultProxy=True\nUseProxy=True\nUser=u", Proxy.KIND_OF_PROXY.PROXY_DEFAULT)]
    [InlineData("UseDefaultProxy=False\nUseProxy=True\nUser=u", Proxy.KIND_OF_PROXY.PROXY_SERVER)]
    [InlineData("UseProxy=False\nUser=u", Proxy.KIND_OF_PROXY.NETWORK)]
    [InlineData("UseProxy=False\nUser=", Proxy.KIND_OF_PROXY.NONE)]
    public void ProxyGet_GivesKindFromProxySection(string keys, Proxy.KIND_OF_PROXY kind)
    {
        // Host, Port and Pwd come back exactly as written; Port stays the string "3128".
        Proxy proxy = Proxy.Get(Ini("[PROXY]\nHost=proxy.local\nPort=3128\nPwd=secret\n" + keys + "\n"));
        // UseDefaultProxy wins over UseProxy. Without a proxy, a non-empty User selects NETWORK
        // and an empty one selects NONE.
        Assert.Equal(kind, proxy.KindOfProxy);
        Assert.Equal(("proxy.local", "3128", "secret"), (proxy.Host, proxy.Port, proxy.Password));
    }
}
