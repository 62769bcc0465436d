// The ActiveX timestamp control's interfaces as the wrapper in AxInterop.TsaActiveXver4Lib.cs calls them.
namespace TsaActiveXver4Lib
{
    /// <summary>
    /// Implemented in full by the TsaActiveXver4 class, which Attach sets into an AxTsaActiveXver4
    /// host so that the wrapper's calls have an object to reach.
    /// </summary>
    public interface _DTsaActiveXver4
    {
        string GetMD5ByStr(string plain);
        string GetSHA1ByStr(string plain);
        string SOF_CreateTimeStampRequestByPlain(string plain);
        int SOF_VerifyTimeStampByPlain(string plain, string tsResponseData);
        int VerifyTSAFileByPlain(string plain, string tokenPath);
        string GetTsaByHash(string md, string hashValue);
        void AboutBox();
        string GetMD5OfFile(string filePath);
        string GetSHA1OfFile(string filePath);
        int LoginByUsername(string username, string password);
        int LoginByUKey(string uKeyPassword);
        /// <summary>
        /// The digest is named per call here, and Program.cs passes "SHA1", while SetMD below picks
        /// one by a numeric code instead.
        /// </summary>
        int GetTsa(string inputFile, string md, string outputFile);
        int VerifyTSAFile(string filePath, string tokenPath);
        int DisplayTsa(string tokenPath, string outputFilePath);
        string SOF_CreateTimeStampRequest(string inData);
        string SOF_CreateTimeStampResponse(string inData);
        int SOF_VerifyTimeStamp(string content, string tsResponseData);
        string SOF_GetTimeStampInfo(string tsResponseData, int type);
        int SOF_GetLastError();
        int SOF_TimeStampSaveToFile(string file, string inData);
        /// <summary>
        /// Despite the parameter name, Program.cs passes the path of a token file, and the int
        /// picks the field it prints: 1 is labelled time and 2 serial.
        /// </summary>
        string GetTimeStampInfoFromFile(string inData, int type);
        int SetSystemParameter(string theServerIP, int theServerPort, int theSSLPort);
        string GetServerIP();
        int GetServerPort();
        int GetSSLPort();
        string GetCAPath();
        string GetLoginUser();
        int OpenCertFile(string inData);
        string Query(string startTime, string endTime, string serialNumber, string userID, string hash);
        string GetTestInfo();
        int SetMD(int md);
        string GetLastTsaFilePath();
        int LoadConf(string confFileUrl);
        int OpenCertFileFromTsaFile(string filePath);
        int TsaSaveToFile(string filePath, string response);
        int Loginout();
        int IsLogin();
        int GetTsaByPlain(string plain, string md, string outputFile);
    }

    /// <summary>
    /// The event interface has no members, so a host can subscribe to no events through it.
    /// </summary>
    public interface _DTsaActiveXver4Events
    {
    }
}
