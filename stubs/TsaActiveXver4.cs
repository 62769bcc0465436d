// Stands in for the vendor's ActiveX timestamp control and for the timestamp (TSA) server that the
// control asks, neither of which can be had here. BouncyCastle does the RFC 3161 work in process:
// requests, a TSA with its own ECDSA key and self-signed certificate, responses and verification.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace TsaActiveXver4Lib
{
    [System.Runtime.InteropServices.Guid("78d8386f-bd6e-499c-9ead-87f3494bb436")]
    public class TsaActiveXver4 : _DTsaActiveXver4
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "TsaActiveXver4");
        private static readonly string CaPath = Path.Combine(Dir, "ca.cer");
        private static readonly string LogPath = Path.Combine(Dir, "issued.log");
        private static readonly string[] Digests = { "MD5", "SHA1", "SHA256", "SM3" };
        private static readonly SecureRandom Random = new SecureRandom();
        private static AsymmetricKeyParameter tsaKey;
        private static X509Certificate tsaCert;
        private static int issued;

        private int lastError;
        private string md = "SHA1";
        private string user = "";
        private string lastTsaFile = "";
        private string serverIP = "";
        private int serverPort;
        private int sslPort;

        /// <summary>
        /// Stands in for COM activation: sets a new control into AxHost's private field instance,
        /// which GetOcx() returns, and lets the host attach to it.
        /// </summary>
        public static void Attach(AxHost host)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // AxHost would create this object itself from the CLSID given to its constructor,
            // which needs the control registered with COM; here a new object is set straight into
            // that field, so no registration is involved and each host gets its own instance.
            typeof(AxHost).GetField("instance", flags).SetValue(host, new TsaActiveXver4());
            typeof(AxHost).GetMethod("AttachInterfaces", flags).Invoke(host, null);
        }

        private class Fault : Exception
        {
            public readonly int Code;
            public Fault(int code) { Code = code; }
        }

        // Result codes: 1 an empty argument or an unknown name, 2 unreadable or undecodable, 3 no match.
        private int Do(Func<int> job)
        {
            try { return job(); }
            catch (Exception e) { return lastError = (e as Fault)?.Code ?? 2; }
        }

        private string Do(Func<string> job)
        {
            try { return job(); }
            catch (Exception e) { lastError = (e as Fault)?.Code ?? 2; return ""; }
        }

        private static string Need(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new Fault(1);
            return value;
        }

        private static DerObjectIdentifier Oid(string md)
        {
            if (!Digests.Contains(md)) throw new Fault(1);
            return DigestUtilities.GetObjectIdentifier(md);
        }

        private static byte[] Utf8(string plain) => Encoding.UTF8.GetBytes(Need(plain));

        private static byte[] Base64(string data) => Convert.FromBase64String(Need(data));

        private static string HexDigest(string md, byte[] data) => Hex.ToHexString(DigestUtilities.CalculateDigest(md, data));

        private static string Local(DateTime time) => time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");

        private static void LoadTsa()
        {
            if (tsaCert != null) return;
            string keyPath = Path.Combine(Dir, "tsa.key");
            if (!File.Exists(keyPath) || !File.Exists(CaPath))
            {
                Directory.CreateDirectory(Dir);
                var keys = new ECKeyPairGenerator();
                keys.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, Random));
                var pair = keys.GenerateKeyPair();
                var name = new X509Name("CN=TsaActiveXver4 stand-in TSA");
                var cert = new X509V3CertificateGenerator();
                cert.SetSerialNumber(BigInteger.One);
                cert.SetIssuerDN(name);
                cert.SetSubjectDN(name);
                cert.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                cert.SetNotAfter(DateTime.UtcNow.AddYears(20));
                cert.SetPublicKey(pair.Public);
                cert.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
                using (var writer = File.CreateText(keyPath)) new PemWriter(writer).WriteObject(pair);
                File.WriteAllBytes(CaPath, cert.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", pair.Private, Random)).GetEncoded());
            }
            using (var reader = File.OpenText(keyPath)) tsaKey = ((AsymmetricCipherKeyPair)new PemReader(reader).ReadObject()).Private;
            tsaCert = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(CaPath));
            issued = File.Exists(LogPath) ? File.ReadAllLines(LogPath).Length : 0;
        }

        private static TimeStampRequest Request(DerObjectIdentifier oid, byte[] digest)
        {
            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            return generator.Generate(oid, digest, new BigInteger(64, Random));
        }

        /// <summary>The TSA: grants the request a token and logs it.</summary>
        private byte[] Grant(TimeStampRequest request)
        {
            LoadTsa();
            var tokens = new TimeStampTokenGenerator(tsaKey, tsaCert, DigestUtilities.GetObjectIdentifier("SHA256").Id, "2.5.29.32.0");
            tokens.SetCertificates(CollectionUtilities.CreateStore(new[] { tsaCert }));
            var response = new TimeStampResponseGenerator(tokens, TspAlgorithms.Allowed)
                .Generate(request, BigInteger.ValueOf(issued + 1), DateTime.UtcNow);
            var info = (response.TimeStampToken ?? throw new Fault(2)).TimeStampInfo;
            File.AppendAllLines(LogPath, new[] { string.Join(",", ++issued, Local(info.GenTime), user, Hex.ToHexString(info.GetMessageImprintDigest())) });
            return response.GetEncoded();
        }

        private static TimeStampRequest Over(string md, byte[] data) => Request(Oid(Need(md)), DigestUtilities.CalculateDigest(md, data));

        /// <summary>Timestamps the data into a token file.</summary>
        private int StampTo(string outputFile, byte[] data, string md)
        {
            File.WriteAllBytes(Need(outputFile), Grant(Over(md, data)));
            lastTsaFile = outputFile;
            return 0;
        }

        private static TimeStampToken Token(byte[] response) => new TimeStampResponse(response).TimeStampToken ?? throw new Fault(2);

        private static X509Certificate Signer(TimeStampToken token) => token.GetCertificates().EnumerateMatches(token.SignerID).First();

        private static int Verify(byte[] data, byte[] response)
        {
            var token = Token(response);
            LoadTsa();
            try { token.Validate(tsaCert); }
            catch (TspException) { throw new Fault(3); }
            var info = token.TimeStampInfo;
            if (!Arrays.AreEqual(info.GetMessageImprintDigest(), DigestUtilities.CalculateDigest(info.MessageImprintAlgOid, data))) throw new Fault(3);
            return 0;
        }

        private static string Info(TimeStampToken token, int type)
        {
            var info = token.TimeStampInfo;
            switch (type)
            {
                case 1: return Local(info.GenTime);
                case 2: return info.SerialNumber.ToString();
                case 3: return Hex.ToHexString(info.GetMessageImprintDigest());
                case 4: return Signer(token).SubjectDN.ToString();
                default: throw new Fault(1);
            }
        }

        private static int Save(string file, string response)
        {
            File.WriteAllBytes(Need(file), Base64(response));
            return 0;
        }

        /// <summary>A plain stand-in for the Windows certificate viewer.</summary>
        private static int Show(X509Certificate cert)
        {
            MessageBox.Show(string.Format("Subject: {0}\r\nIssuer: {1}\r\nSerial: {2}\r\nValid: {3} to {4}",
                cert.SubjectDN, cert.IssuerDN, cert.SerialNumber.ToString(16), Local(cert.NotBefore), Local(cert.NotAfter)), "Certificate");
            return 0;
        }

        private int LogIn(string name, string secret)
        {
            Need(secret);
            user = Need(name);
            return 0;
        }

        public string GetMD5ByStr(string plain) => Do(() => HexDigest("MD5", Encoding.UTF8.GetBytes(plain)));

        public string GetSHA1ByStr(string plain) => Do(() => HexDigest("SHA1", Encoding.UTF8.GetBytes(plain)));

        public string SOF_CreateTimeStampRequestByPlain(string plain) => Do(() => Convert.ToBase64String(Over(md, Utf8(plain)).GetEncoded()));

        public int SOF_VerifyTimeStampByPlain(string plain, string tsResponseData) => Do(() => Verify(Utf8(plain), Base64(tsResponseData)));

        public int VerifyTSAFileByPlain(string plain, string tokenPath) => Do(() => Verify(Utf8(plain), File.ReadAllBytes(Need(tokenPath))));

        public string GetTsaByHash(string md, string hashValue) => Do(() => Convert.ToBase64String(Grant(Request(Oid(md), Hex.Decode(Need(hashValue))))));

        public void AboutBox()
        {
            MessageBox.Show("TsaActiveXver4: a stand-in for the ActiveX timestamp control and its TSA server.", "About");
        }

        public string GetMD5OfFile(string filePath) => Do(() => HexDigest("MD5", File.ReadAllBytes(Need(filePath))));

        public string GetSHA1OfFile(string filePath) => Do(() => HexDigest("SHA1", File.ReadAllBytes(Need(filePath))));

        public int LoginByUsername(string username, string password) => Do(() => LogIn(username, password));

        public int LoginByUKey(string uKeyPassword) => Do(() => LogIn("UKey", uKeyPassword));

        public int GetTsa(string inputFile, string md, string outputFile) => Do(() => StampTo(outputFile, File.ReadAllBytes(Need(inputFile)), md));

        public int VerifyTSAFile(string filePath, string tokenPath) => Do(() => Verify(File.ReadAllBytes(Need(filePath)), File.ReadAllBytes(Need(tokenPath))));

        public int DisplayTsa(string tokenPath, string outputFilePath) => Do(() =>
        {
            var token = Token(File.ReadAllBytes(Need(tokenPath)));
            string oid = token.TimeStampInfo.MessageImprintAlgOid;
            string name = Digests.FirstOrDefault(d => DigestUtilities.GetObjectIdentifier(d).Id == oid) ?? oid;
            File.WriteAllLines(Need(outputFilePath), new[] { Info(token, 1), Info(token, 2), name + " " + Info(token, 3), Info(token, 4) });
            return 0;
        });

        public string SOF_CreateTimeStampRequest(string inData) => Do(() => Convert.ToBase64String(Over(md, Base64(inData)).GetEncoded()));

        public string SOF_CreateTimeStampResponse(string inData) => Do(() => Convert.ToBase64String(Grant(new TimeStampRequest(Base64(inData)))));

        public int SOF_VerifyTimeStamp(string content, string tsResponseData) => Do(() => Verify(Base64(content), Base64(tsResponseData)));

        public string SOF_GetTimeStampInfo(string tsResponseData, int type) => Do(() => Info(Token(Base64(tsResponseData)), type));

        public int SOF_GetLastError() => lastError;

        public int SOF_TimeStampSaveToFile(string file, string inData) => Do(() => Save(file, inData));

        public string GetTimeStampInfoFromFile(string inData, int type) => Do(() => Info(Token(File.ReadAllBytes(Need(inData))), type));

        public int SetSystemParameter(string theServerIP, int theServerPort, int theSSLPort) => Do(() =>
        {
            serverIP = Need(theServerIP);
            serverPort = theServerPort;
            sslPort = theSSLPort;
            return 0;
        });

        public string GetServerIP() => serverIP;

        public int GetServerPort() => serverPort;

        public int GetSSLPort() => sslPort;

        public string GetCAPath() => Do(() =>
        {
            LoadTsa();
            return Path.GetFullPath(CaPath);
        });

        public string GetLoginUser() => user;

        public int OpenCertFile(string inData) => Do(() => Show(new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Need(inData))) ?? throw new Fault(2)));

        public string Query(string startTime, string endTime, string serialNumber, string userID, string hash) => Do(() =>
        {
            if (!File.Exists(LogPath)) return "";
            return string.Join("\r\n", File.ReadAllLines(LogPath).Where(line =>
            {
                var f = line.Split(',');
                return (string.IsNullOrEmpty(startTime) || string.CompareOrdinal(f[1], startTime) >= 0)
                    && (string.IsNullOrEmpty(endTime) || string.CompareOrdinal(f[1], endTime) <= 0)
                    && (string.IsNullOrEmpty(serialNumber) || f[0] == serialNumber)
                    && (string.IsNullOrEmpty(userID) || f[2] == userID)
                    && (string.IsNullOrEmpty(hash) || string.Equals(f[3], hash, StringComparison.OrdinalIgnoreCase));
            }));
        });

        public string GetTestInfo() => Do(() =>
        {
            LoadTsa();
            return string.Format("ServerIP={0};ServerPort={1};SSLPort={2};User={3};TSA={4}", serverIP, serverPort, sslPort, user, tsaCert.SubjectDN);
        });

        public int SetMD(int md) => Do(() =>
        {
            switch (md)
            {
                case 1: this.md = "SM3"; break;
                case 2: this.md = "SHA1"; break;
                case 4: this.md = "SHA256"; break;
                default: throw new Fault(1);
            }
            return 0;
        });

        public string GetLastTsaFilePath() => lastTsaFile;

        public int LoadConf(string confFileUrl) => Do(() =>
        {
            string text = File.Exists(Need(confFileUrl)) ? File.ReadAllText(confFileUrl) : new WebClient().DownloadString(confFileUrl);
            foreach (var line in text.Split('\n'))
            {
                var pair = line.Trim().Split(new[] { '=' }, 2);
                if (pair.Length < 2) continue;
                switch (pair[0].Trim())
                {
                    case "ServerIP": serverIP = pair[1].Trim(); break;
                    case "ServerPort": serverPort = int.Parse(pair[1]); break;
                    case "SSLPort": sslPort = int.Parse(pair[1]); break;
                }
            }
            return 0;
        });

        public int OpenCertFileFromTsaFile(string filePath) => Do(() => Show(Signer(Token(File.ReadAllBytes(Need(filePath))))));

        public int TsaSaveToFile(string filePath, string response) => Do(() => Save(filePath, response));

        public int Loginout()
        {
            user = "";
            return 0;
        }

        public int IsLogin() => user.Length > 0 ? 1 : 0;

        public int GetTsaByPlain(string plain, string md, string outputFile) => Do(() => StampTo(outputFile, Utf8(plain), md));
    }
}
