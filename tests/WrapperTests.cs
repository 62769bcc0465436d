/*
 * Drives the control through the AxTsaActiveXver4 wrapper with xUnit and compares its hex and
 * Base64 output against digests computed with System.Security.Cryptography. Each test attaches a
 * fresh control through Control(), so per-instance settings such as the digest choice, login and
 * server values start over. The TSA key, certificate and issue log kept in the temp folder carry
 * across tests and runs. Failing calls are checked by their int result or, for string methods, by
 * an empty string together with SOF_GetLastError.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using AxTsaActiveXver4Lib;
using TsaActiveXver4Lib;
using Xunit;

public class WrapperTests
{
    /// <summary>
    /// Without Attach the wrapper has no control object behind it, and CallWithoutControlThrows
    /// shows its calls then throw InvalidActiveXStateException.
    /// </summary>
    private static AxTsaActiveXver4 Control()
    {
        var ax = new AxTsaActiveXver4();
        TsaActiveXver4.Attach(ax);
        return ax;
    }

    /// <summary>
    /// Lower-case hex of the UTF-8 bytes, the same form the control returns for digests and message
    /// imprints, so the two compare directly with Assert.Equal.
    /// </summary>
    private static string Hex(HashAlgorithm algorithm, string text) =>
        string.Concat(algorithm.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

    /// <summary>
    /// SOF_CreateTimeStampRequest and SOF_VerifyTimeStamp take their content Base64-encoded, so
    /// plain text goes through this first.
    /// </summary>
    private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    [Fact]
    public void CallWithoutControlThrows()
    {
        var ax = new AxTsaActiveXver4();
        Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.GetMD5ByStr("abc"));
    }

    [Fact]
    public void HashesTextAndFiles()
    {
        var ax = Control();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        // These are the known MD5 and SHA-1 digests of "abc"; File.WriteAllText writes UTF-8
        // without a BOM, so the file holds the same three bytes and its digests match the text's.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ax.GetMD5ByStr("abc"));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", ax.GetSHA1ByStr("abc"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ax.GetMD5OfFile(file));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", ax.GetSHA1OfFile(file));
    }

    [Fact]
    public void RequestResponseVerifyAndInfo()
    {
        var ax = Control();
        // The request uses the control's default SHA1 digest and is granted in process, and the
        // response comes back as Base64 DER.
        string response = ax.SOF_CreateTimeStampResponse(ax.SOF_CreateTimeStampRequest(Base64("hello")));
        Assert.Equal(0, ax.SOF_VerifyTimeStamp(Base64("hello"), response));
        // 3 is the mismatch code: the signature still validates, but the stored imprint differs
        // from the digest of "other".
        Assert.Equal(3, ax.SOF_VerifyTimeStamp(Base64("other"), response));
        Assert.Equal(Hex(SHA1.Create(), "hello"), ax.SOF_GetTimeStampInfo(response, 3));
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), ax.SOF_GetTimeStampInfo(response, 1).Substring(0, 10));
        Assert.StartsWith("CN=", ax.SOF_GetTimeStampInfo(response, 4));
        // Type 9 lies outside 1 to 4, so the string comes back empty and the last error becomes 1.
        Assert.Equal("", ax.SOF_GetTimeStampInfo(response, 9));
        Assert.Equal(1, ax.SOF_GetLastError());

        string byPlain = ax.SOF_CreateTimeStampResponse(ax.SOF_CreateTimeStampRequestByPlain("hello"));
        Assert.Equal(0, ax.SOF_VerifyTimeStampByPlain("hello", byPlain));
        Assert.Equal(3, ax.SOF_VerifyTimeStampByPlain("hello!", byPlain));
        // Empty input fails the Need check and gives 1; text that is not Base64 makes
        // Convert.FromBase64String throw a FormatException, which is no Fault, so the code is 2.
        Assert.Equal("", ax.SOF_CreateTimeStampRequest(""));
        Assert.Equal(1, ax.SOF_GetLastError());
        Assert.Equal("", ax.SOF_CreateTimeStampRequest("not base64!"));
        Assert.Equal(2, ax.SOF_GetLastError());
    }

    [Fact]
    public void TokenFilesFromFileAndText()
    {
        var ax = Control();
        string file = Path.GetTempFileName(), token = file + ".tsa", plainToken = file + ".plain.tsa", shown = file + ".txt";
        File.WriteAllText(file, "contract");
        // A successful stamp records its output path, which GetLastTsaFilePath then returns.
        Assert.Equal(0, ax.GetTsa(file, "SHA1", token));
        Assert.Equal(token, ax.GetLastTsaFilePath());
        Assert.Equal(0, ax.VerifyTSAFile(file, token));
        Assert.Equal(0, ax.DisplayTsa(token, shown));
        // DisplayTsa writes four lines: time, serial, digest name with the imprint, and signer
        // subject; the serial and digest lines are checked here.
        string[] lines = File.ReadAllLines(shown);
        Assert.Equal(ax.GetTimeStampInfoFromFile(token, 2), lines[1]);
        Assert.Equal("SHA1 " + Hex(SHA1.Create(), "contract"), lines[2]);

        // Appending changes the file's SHA-1, so the imprint stored in the token no longer matches
        // and verification returns 3.
        File.AppendAllText(file, " changed");
        Assert.Equal(3, ax.VerifyTSAFile(file, token));

        Assert.Equal(0, ax.GetTsaByPlain("memo", "SHA256", plainToken));
        Assert.Equal(plainToken, ax.GetLastTsaFilePath());
        Assert.Equal(0, ax.VerifyTSAFileByPlain("memo", plainToken));
        Assert.Equal(Hex(SHA256.Create(), "memo"), ax.GetTimeStampInfoFromFile(plainToken, 3));
    }

    [Fact]
    public void SavesResponseToFile()
    {
        var ax = Control();
        string response = ax.SOF_CreateTimeStampResponse(ax.SOF_CreateTimeStampRequestByPlain("saved"));
        string file = Path.GetTempFileName();
        // Both save methods write the decoded DER response, which VerifyTSAFileByPlain then reads
        // back from the file.
        Assert.Equal(0, ax.TsaSaveToFile(file, response));
        Assert.Equal(0, ax.VerifyTSAFileByPlain("saved", file));
        Assert.Equal(0, ax.SOF_TimeStampSaveToFile(file, response));
        Assert.Equal(Convert.FromBase64String(response), File.ReadAllBytes(file));
    }

    [Fact]
    public void TimestampsGivenHash()
    {
        var ax = Control();
        string hash = Hex(SHA256.Create(), "by hash");
        // GetTsaByHash stamps the given hex digest as it is, so verifying the plain text
        // recomputes SHA-256 and finds the same imprint.
        string response = ax.GetTsaByHash("SHA256", hash);
        Assert.Equal(hash, ax.SOF_GetTimeStampInfo(response, 3));
        Assert.Equal(0, ax.SOF_VerifyTimeStampByPlain("by hash", response));
        // "zz" is not hex, so decoding fails with code 2; "CRC" is not one of the accepted digest
        // names, so the next call gives 1.
        Assert.Equal("", ax.GetTsaByHash("SHA256", "zz"));
        Assert.Equal(2, ax.SOF_GetLastError());
        Assert.Equal("", ax.GetTsaByHash("CRC", hash));
        Assert.Equal(1, ax.SOF_GetLastError());
    }

    [Fact]
    public void SetMDChoosesDigest()
    {
        var ax = Control();
        // SetMD(1) selects SM3, so the imprint below is the SM3 digest of "abc" and verification
        // recomputes it with the same algorithm.
        Assert.Equal(0, ax.SetMD(1));
        string response = ax.SOF_CreateTimeStampResponse(ax.SOF_CreateTimeStampRequestByPlain("abc"));
        Assert.Equal("66c7f0f462eeedd9d1f2d46bdc10e4e24167c4875cf2f7a2297da02b8f4ba8e0", ax.SOF_GetTimeStampInfo(response, 3));
        Assert.Equal(0, ax.SOF_VerifyTimeStampByPlain("abc", response));
        // 3 has no mapping in SetMD, so the call returns 1 and the digest choice stays SM3.
        Assert.Equal(1, ax.SetMD(3));
    }

    [Fact]
    public void LoginAndLogout()
    {
        var ax = Control();
        // An empty password fails before the user name is stored, so IsLogin still reports 0.
        Assert.Equal(1, ax.LoginByUsername("alice", ""));
        Assert.Equal(0, ax.IsLogin());
        Assert.Equal(0, ax.LoginByUsername("alice", "secret"));
        Assert.Equal(1, ax.IsLogin());
        Assert.Equal("alice", ax.GetLoginUser());
        Assert.Equal(0, ax.Loginout());
        Assert.Equal(0, ax.IsLogin());
        Assert.Equal(1, ax.LoginByUKey(""));
        // LoginByUKey logs in under the fixed user name "UKey".
        Assert.Equal(0, ax.LoginByUKey("1234"));
        Assert.Equal("UKey", ax.GetLoginUser());
    }

    [Fact]
    public void SettingsAndConf()
    {
        var ax = Control();
        // An empty server IP is rejected with 1 before any of the three values is stored.
        Assert.Equal(1, ax.SetSystemParameter("", 80, 443));
        Assert.Equal(0, ax.SetSystemParameter("localhost", 8080, 8443));
        string conf = Path.GetTempFileName();
        // The file sets only the ports, so ServerIP keeps "localhost"; the missing path at the end
        // is not a file, so it goes to WebClient, whose failure becomes code 2.
        File.WriteAllText(conf, "ServerPort=9000\r\nSSLPort=9443\r\n");
        Assert.Equal(0, ax.LoadConf(conf));
        Assert.Equal("localhost", ax.GetServerIP());
        Assert.Equal(9000, ax.GetServerPort());
        Assert.Equal(9443, ax.GetSSLPort());
        Assert.StartsWith("ServerIP=localhost;ServerPort=9000;SSLPort=9443;User=;TSA=CN=", ax.GetTestInfo());
        // GetCAPath creates the TSA key and certificate on first use, so the file exists
        // afterwards.
        Assert.True(File.Exists(ax.GetCAPath()));
        Assert.Equal(2, ax.LoadConf(conf + ".missing"));
    }

    [Fact]
    public void QueryFindsTimestampByUserAndHash()
    {
        var ax = Control();
        // A new GUID user name keeps this test's log line apart from lines left by earlier runs,
        // since the issue log stays in the temp folder.
        string user = "user" + Guid.NewGuid().ToString("N"), file = Path.GetTempFileName();
        ax.LoginByUsername(user, "secret");
        Assert.Equal(0, ax.GetTsaByPlain("queried", "SHA1", file));
        string serial = ax.GetTimeStampInfoFromFile(file, 2), time = ax.GetTimeStampInfoFromFile(file, 1);
        // Upper-casing the hash shows that Query ignores case when the log holds it in lower case;
        // passing the same time as both bounds keeps only lines with exactly that second.
        string hash = Hex(SHA1.Create(), "queried").ToUpperInvariant();
        Assert.Equal(serial + "," + time + "," + user + "," + hash.ToLowerInvariant(), ax.Query(time, time, "", user, hash));
        // No line was logged for this user name, so the join of no lines is empty.
        Assert.Equal("", ax.Query("", "", "", user + "x", ""));
    }

    [Fact]
    public void OpenCertFileOnMissingFile()
    {
        var ax = Control();
        // Reading a missing file throws FileNotFoundException, which is no Fault, so both the
        // result and the last error are 2.
        Assert.Equal(2, ax.OpenCertFile(Path.GetTempFileName() + ".missing"));
        Assert.Equal(2, ax.SOF_GetLastError());
    }
}
