/*
 * Hosts a COM ActiveX control in Windows Forms and exposes its dispatch interface as ordinary .NET
 * methods. AxHost creates the control from the CLSID, then calls AttachInterfaces, which stores
 * the control's interface in ocx; CreateSink then connects an event sink, and DetachSink
 * disconnects it again. Every public method follows the same steps: it throws if ocx is still
 * null, otherwise it passes its arguments to the control's member of the same name and returns
 * that member's result unchanged. No argument is validated or converted here, and the wrapper
 * keeps no state of its own beyond the control reference and the event connection.
 */
namespace AxTsaActiveXver4Lib
{
    [System.ComponentModel.DesignTimeVisibleAttribute(true)]
    [System.Windows.Forms.AxHost.ClsidAttribute("{78d8386f-bd6e-499c-9ead-87f3494bb436}")]
    public class AxTsaActiveXver4 : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Typed interface to the hosted control, set only by AttachInterfaces; it stays null until
        /// the control has been created, or if the cast there fails, and every public method checks
        /// it first.
        /// </summary>
        private TsaActiveXver4Lib._DTsaActiveXver4 ocx;
        /// <summary>
        /// Sink object handed to the control's connection point in CreateSink; it is kept in a
        /// field so it stays referenced for as long as the connection exists.
        /// </summary>
        private AxTsaActiveXver4EventMulticaster eventMulticaster;
        /// <summary>
        /// Connection handle from CreateSink that DetachSink uses to disconnect; it is null if
        /// CreateSink never ran or failed before the assignment.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// The base constructor receives the same CLSID as the class attribute; AxHost creates the
        /// COM object from it later, when the control is created, not here, so ocx is still null
        /// when this constructor returns.
        /// </summary>
        public AxTsaActiveXver4() : 
                base("78d8386f-bd6e-499c-9ead-87f3494bb436")
        {
            // Registers AboutBox with AxHost so the host's own about-box request goes through the
            // same null check as a direct call.
            SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(AboutBox));
        }
		
		/// <summary>
		/// Typical forwarding method: the null check raises InvalidActiveXStateException carrying
		/// the member name and MethodInvoke, so the error names which call was made too early;
		/// otherwise plain is passed as is, null included, and the control's string is returned.
		/// </summary>
		public virtual string GetMD5ByStr(string plain)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMD5ByStr", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetMD5ByStr(plain);
            return retVal;
        }
		
		public virtual string GetSHA1ByStr(string plain)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSHA1ByStr", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetSHA1ByStr(plain);
            return retVal;
        }
		
		public virtual string SOF_CreateTimeStampRequestByPlain(string plain)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_CreateTimeStampRequestByPlain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.SOF_CreateTimeStampRequestByPlain(plain);
            return retVal;
        }
		
		/// <summary>
		/// The int result is passed back unchanged; this wrapper gives no meaning to any particular
		/// value and throws nothing for a non-zero result.
		/// </summary>
		public virtual int SOF_VerifyTimeStampByPlain(string plain, string tsResponseData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_VerifyTimeStampByPlain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SOF_VerifyTimeStampByPlain(plain, tsResponseData);
            return retVal;
        }
		
		public virtual int VerifyTSAFileByPlain(string plain, string tokenPath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifyTSAFileByPlain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.VerifyTSAFileByPlain(plain, tokenPath);
            return retVal;
        }
		
		/// <summary>
		/// Both strings go to the control in the same order, md first; neither is checked here, so
		/// an empty or unexpected md value reaches the control as given.
		/// </summary>
		public virtual string GetTsaByHash(string md, string hashValue)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTsaByHash", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetTsaByHash(md, hashValue);
            return retVal;
        }
		
		/// <summary>
		/// Also reached through the delegate set in the constructor, so an about-box request before
		/// the control is attached throws the same exception as any other call.
		/// </summary>
		public virtual void AboutBox()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }
		
		public virtual string GetMD5OfFile(string filePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMD5OfFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetMD5OfFile(filePath);
            return retVal;
        }
		
		public virtual string GetSHA1OfFile(string filePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSHA1OfFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetSHA1OfFile(filePath);
            return retVal;
        }
		
		/// <summary>
		/// Username and password are forwarded as plain strings; nothing records the login here, so
		/// IsLogin and GetLoginUser answer by calling the control, not from a field of this class.
		/// </summary>
		public virtual int LoginByUsername(string username, string password)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoginByUsername", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.LoginByUsername(username, password);
            return retVal;
        }
		
		public virtual int LoginByUKey(string uKeyPassword)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoginByUKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.LoginByUKey(uKeyPassword);
            return retVal;
        }
		
		/// <summary>
		/// The three arguments are passed through in order; no path is checked for existence here,
		/// so a missing input file shows up only in whatever the control returns.
		/// </summary>
		public virtual int GetTsa(string inputFile, string md, string outputFile)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTsa", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.GetTsa(inputFile, md, outputFile);
            return retVal;
        }
		
		public virtual int VerifyTSAFile(string filePath, string tokenPath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VerifyTSAFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.VerifyTSAFile(filePath, tokenPath);
            return retVal;
        }
		
		public virtual int DisplayTsa(string tokenPath, string outputFilePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DisplayTsa", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.DisplayTsa(tokenPath, outputFilePath);
            return retVal;
        }
		
		public virtual string SOF_CreateTimeStampRequest(string inData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_CreateTimeStampRequest", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.SOF_CreateTimeStampRequest(inData);
            return retVal;
        }
		
		public virtual string SOF_CreateTimeStampResponse(string inData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_CreateTimeStampResponse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.SOF_CreateTimeStampResponse(inData);
            return retVal;
        }
		
		public virtual int SOF_VerifyTimeStamp(string content, string tsResponseData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_VerifyTimeStamp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SOF_VerifyTimeStamp(content, tsResponseData);
            return retVal;
        }
		
		/// <summary>
		/// The type code is forwarded without a range check; for example, type 5 reaches the
		/// control as 5 even if the control does not accept it.
		/// </summary>
		public virtual string SOF_GetTimeStampInfo(string tsResponseData, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_GetTimeStampInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.SOF_GetTimeStampInfo(tsResponseData, type);
            return retVal;
        }
		
		/// <summary>
		/// Reads the value straight from the control each time; because this class caches nothing,
		/// it reflects the control's state at the moment of the call.
		/// </summary>
		public virtual int SOF_GetLastError()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_GetLastError", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SOF_GetLastError();
            return retVal;
        }
		
		public virtual int SOF_TimeStampSaveToFile(string file, string inData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SOF_TimeStampSaveToFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SOF_TimeStampSaveToFile(file, inData);
            return retVal;
        }
		
		public virtual string GetTimeStampInfoFromFile(string inData, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTimeStampInfoFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetTimeStampInfoFromFile(inData, type);
            return retVal;
        }
		
		/// <summary>
		/// Both port numbers are plain ints with no range check, so 0 or 70000 is forwarded as
		/// given; GetServerIP, GetServerPort and GetSSLPort each ask the control again rather than
		/// reading back these arguments.
		/// </summary>
		public virtual int SetSystemParameter(string theServerIP, int theServerPort, int theSSLPort)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSystemParameter", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SetSystemParameter(theServerIP, theServerPort, theSSLPort);
            return retVal;
        }
		
		public virtual string GetServerIP()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetServerIP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetServerIP();
            return retVal;
        }
		
		public virtual int GetServerPort()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetServerPort", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.GetServerPort();
            return retVal;
        }
		
		public virtual int GetSSLPort()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSSLPort", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.GetSSLPort();
            return retVal;
        }
		
		public virtual string GetCAPath()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetCAPath", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetCAPath();
            return retVal;
        }
		
		public virtual string GetLoginUser()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLoginUser", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetLoginUser();
            return retVal;
        }
		
		public virtual int OpenCertFile(string inData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenCertFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.OpenCertFile(inData);
            return retVal;
        }
		
		/// <summary>
		/// All five parameters are strings passed by position, so swapping startTime and endTime or
		/// userID and hash compiles and is forwarded without any error here.
		/// </summary>
		public virtual string Query(string startTime, string endTime, string serialNumber, string userID, string hash)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Query", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.Query(startTime, endTime, serialNumber, userID, hash);
            return retVal;
        }
		
		public virtual string GetTestInfo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTestInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetTestInfo();
            return retVal;
        }
		
		/// <summary>
		/// The int is forwarded unchanged and the control's int result is returned; nothing here
		/// links this value to the md string parameters that other methods take.
		/// </summary>
		public virtual int SetMD(int md)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetMD", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.SetMD(md);
            return retVal;
        }
		
		public virtual string GetLastTsaFilePath()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLastTsaFilePath", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal =  this.ocx.GetLastTsaFilePath();
            return retVal;
        }
		
		/// <summary>
		/// The string is handed to the control untouched; this wrapper does not read, fetch or
		/// parse the configuration itself.
		/// </summary>
		public virtual int LoadConf(string confFileUrl)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LoadConf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.LoadConf(confFileUrl);
            return retVal;
        }
		
		public virtual int OpenCertFileFromTsaFile(string filePath)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("OpenCertFileFromTsaFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.OpenCertFileFromTsaFile(filePath);
            return retVal;
        }
		
		public virtual int TsaSaveToFile(string filePath, string response)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TsaSaveToFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.TsaSaveToFile(filePath, response);
            return retVal;
        }
		
		/// <summary>
		/// Like IsLogin, this only forwards the call; no login state in this class is cleared,
		/// because none is stored here.
		/// </summary>
		public virtual int Loginout()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Loginout", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.Loginout();
            return retVal;
        }
		
		public virtual int IsLogin()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsLogin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.IsLogin();
            return retVal;
        }
		
		public virtual int GetTsaByPlain(string plain, string md, string outputFile)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetTsaByPlain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal =  this.ocx.GetTsaByPlain(plain, md, outputFile);
            return retVal;
        }
		
        /// <summary>
        /// Runs after AttachInterfaces because it passes ocx to the connection point; the
        /// multicaster is built first since the cookie needs the sink object.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxTsaActiveXver4EventMulticaster(this);
                // Connects the sink to the control's _DTsaActiveXver4Events connection point; if
                // this throws, the exception is swallowed, cookie stays null and no events are
                // delivered, but method calls still work.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(TsaActiveXver4Lib._DTsaActiveXver4Events));
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Releases the event connection made in CreateSink; the empty catch also absorbs the
        /// NullReferenceException that occurs when cookie is null because the connection was never
        /// made.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }
        
        /// <summary>
        /// Casts the object from GetOcx to the typed interface; if the cast throws, the exception
        /// is swallowed, ocx stays null and every later public call throws
        /// InvalidActiveXStateException instead of failing here.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((TsaActiveXver4Lib._DTsaActiveXver4)(this.GetOcx()));
            }
            catch (System.Exception)
            {
            }
        }
    }
    
    /// <summary>
    /// ClassInterfaceType.None makes COM see this class only through the event interface it
    /// implements, which is what ConnectionPointCookie checks when CreateSink connects it.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class AxTsaActiveXver4EventMulticaster : TsaActiveXver4Lib._DTsaActiveXver4Events
    {
        /// <summary>
        /// The host control this sink was created for, set once in the constructor.
        /// </summary>
        private AxTsaActiveXver4 parent;
        
        /// <summary>
        /// CreateSink calls this with the host itself as parent, so each host instance gets its own
        /// sink.
        /// </summary>
        public AxTsaActiveXver4EventMulticaster(AxTsaActiveXver4 parent)
        {
            this.parent = parent;
        }
    }
}
