/*
 * Sends one push message to a comma-separated list of device IDs, routing each ID by its prefix to
 * Apple's binary APNs gateway over TLS, to FCM by HTTP POST, to WNS with an OAuth
 * client-credentials token, or to the Chrome push endpoint with an OAuth token obtained from a
 * refresh token. Send is the entry point that ties these together. It fills the shared deviceID
 * and serviceGuid fields for each ID before calling the helpers, and BuildNotification must run
 * before WinSend because it sets the X-WNS-Type value. Each per-device failure is stored in
 * FailedDevices and logged through the caller's IWebEntryPoint. After all groups are tried, Send
 * throws one exception naming every failed ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Net.Security;
using System.Net;
using System.IO;

namespace com.obrivia
{
    /// <summary>
    /// Holds the message content and credentials as public fields that the caller sets before
    /// calling Send. An instance can be reused, since Send clears FailedDevices when it starts.
    /// </summary>
    public class IDNotification 
    {
        public String Title;
        public string Message;
        public string ImagePath;
        public string SoundPath;
        public string Payload;
        public string DNID;
        public string CertificatePath;
        public string CertificatePassword;
        /// <summary>
        /// DateTime.MinValue means unset. An unset ExpireDate makes Send use one month from now for
        /// both APNs and FCM.
        /// </summary>
        public DateTime FireDate = DateTime.MinValue;
        public DateTime ExpireDate = DateTime.MinValue;
        public bool Debug;
        /// <summary>
        /// The default -1 means no badge. APNs adds a badge key only for 0 or above, and the WNS
        /// badge sets a value only for 0 ("none") or above.
        /// </summary>
        public int BadgeNo = -1;

        /// <summary>
        /// Loaded anew for each APNs ID in Send and handed to the TLS handshake by
        /// selectLocalCertificate, so it must be set before AuthenticateAsClient runs.
        /// </summary>
        X509Certificate2 certificate = null;
        /// <summary>
        /// Replaced for each APNs ID. Its pending BeginRead fills ErrorCode with any status Apple
        /// sends back on that connection.
        /// </summary>
        MySslStream apnsStream;
        /// <summary>
        /// Bearer token for WNS and Chrome. An empty value makes Send fetch one, and a fetched
        /// token stays in this field for later sends on the same instance.
        /// </summary>
        public String AccessToken = "";
        public String ApiKey; //needed for android (GCM)
        public String ClientID = null;
        public String ClientSecret = null;
        /// <summary>
        /// Chooses which WNS notification BuildNotification builds, compared against the TOAST,
        /// BADGE and TILE constants below.
        /// </summary>
        public int Type;
        /// <summary>
        /// Set by BuildNotification and read by WinSend for the X-WNS-Type header.
        /// </summary>
        private String wnsType = "";
        /// <summary>
        /// Used together with ClientID and ClientSecret to get a Chrome access token through
        /// RefreshAccessToken.
        /// </summary>
        public String RefreshToken;
        /// <summary>
        /// Working value for the ID being sent, shared by Send, WinSend and BuildNotification.
        /// serviceGuid keeps its last value when an ID carries no third part.
        /// </summary>
        private string deviceID;
        private string serviceGuid;
        private const int TOAST = 0;
        private const int BADGE = 1;
        private const int TILE = 2;
        /// <summary>
        /// Keys are the full device IDs as they appear in DNID, and values are the reason text. A
        /// later failure for the same ID replaces the earlier reason.
        /// </summary>
        public IDMap FailedDevices = new IDMap();

        /// <summary>
        /// Where each push service is reached: the services' own hosts unless the application
        /// settings (web.config appSettings, e.g. IDNotification.FcmUrl) or the application set
        /// other ones, e.g. a stand-in on this machine.
        /// </summary>
        public static string ApnsHost = Setting("ApnsHost", "gateway.push.apple.com");
        public static string ApnsSandboxHost = Setting("ApnsSandboxHost", "gateway.sandbox.push.apple.com");
        /// <summary>
        /// Parsed once when the class is first used, so a non-numeric ApnsPort setting makes
        /// int.Parse throw during type initialization.
        /// </summary>
        public static int ApnsPort = int.Parse(Setting("ApnsPort", "2195"));
        public static string FcmUrl = Setting("FcmUrl", "https://fcm.googleapis.com/fcm/send");
        public static string WnsTokenUrl = Setting("WnsTokenUrl", "https://login.live.com/accesstoken.srf");
        public static string ChromeUrl = Setting("ChromeUrl", "https://www.googleapis.com/gcm_for_chrome/v1/messages");
        public static string GoogleTokenUrl = Setting("GoogleTokenUrl", "https://accounts.google.com/o/oauth2/token");
        /// <summary>
        /// Looks up the key "IDNotification." + name, so Setting("FcmUrl", ...) reads
        /// IDNotification.FcmUrl. A missing key gives null and the default is used, but an empty
        /// value is kept as it is.
        /// </summary>
        private static string Setting(string name, string def)
        {
            return System.Configuration.ConfigurationManager.AppSettings["IDNotification." + name] ?? def;
        }

        /// <summary>
        /// Validates the inputs, sorts the IDs into four groups by prefix and sends each group in
        /// turn: APNs, FCM, WNS, then Chrome. Failures are collected, and the method throws listing
        /// them only after the last group. Exceptions that are not caught per ID, such as a failed
        /// TLS connect or a failed WNS token request, leave Send at once.
        /// </summary>
        public void Send(IWebEntryPoint w)
        {
            // Clearing first keeps failures from an earlier call out of this call's exception.
            FailedDevices.Clear();

            // An empty DNID or Message fails before anything is sent.
            if (DNID == null || DNID.Length <= 0)
                throw new System.Exception("Missing Device Notification ID");

            if (Message == null || Message.Length <= 0)
                throw new System.Exception("Missing message");

            List<string> iOSIDs = new List<string>();
            List<string> androidIDs = new List<string>();
            List<string> winIDs = new List<string>();
            List<string> chromeIDs = new List<string>();

            //split in iOS and Android
            string[] ids = DNID.Split(',');
            // Prefix matching is case-sensitive, and IDs with any other prefix are skipped without
            // a failure entry. IDs starting with IOS go to the FCM group, and only apn IDs use the
            // binary gateway. Nothing is trimmed, so "apn1, apn2" gives a second ID that starts
            // with a space and matches no prefix.
            foreach (string id in ids)
            {
                if (id.StartsWith("apn"))
                {
                    iOSIDs.Add(id);
                }
                else if (id.StartsWith("IOS") || id.StartsWith("AND") || id.StartsWith("gcm"))
                {
                    androidIDs.Add(id);
                }
                else if (id.StartsWith("WIN"))
                {
                    winIDs.Add(id);
                }
                else if (id.StartsWith("CHR"))
                {
                    chromeIDs.Add(id);
                }
            }

            if (iOSIDs.Count > 0)
            {
                for (int idx = 0; idx < iOSIDs.Count; idx++)
                {
                    string id = iOSIDs[idx];
                    bool isInstalocal = false;

                    // For apn IDs the hex token starts after the three-letter prefix and one more
                    // character, so apn_0a1b gives 0a1b. No service GUID is read from this form.
                    if (id.StartsWith("apn"))
                    {
                        deviceID = id.Substring(4);
                        isInstalocal = true;
                    }
                    else
                    {
                        string[] pars = id.Split('_');

                        deviceID = pars[1];

                        if (pars.Length > 2)
                            serviceGuid = pars[2];

                        isInstalocal = false;
                    }

                    byte[] ioscert;
                    string password;
                    // A caller-set CertificatePath and CertificatePassword take priority.
                    // Otherwise one of the two built-in PKCS#12 arrays is chosen by isInstalocal.
                    if (CertificatePath != null)
                    {
                        // ReadAllBytes throws if the file cannot be read, which ends Send before
                        // this ID is sent.
                        ioscert = System.IO.File.ReadAllBytes(CertificatePath);
                        password = CertificatePassword;
                    }
                    else
                    {
                        ioscert = isInstalocal ? InstaLauncherIosCertificate : CaravelIosCertificate;
                        password = "CERTIFICATE_PASSWORD_PLACEHOLDER";//default
                    }
                
                    // The key is imported into the machine key store and persisted. The
                    // certificate then becomes the client certificate offered during the TLS
                    // handshake.
                    certificate = new X509Certificate2(ioscert, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                    X509CertificateCollection certificatesCollection = new X509CertificateCollection();
                    certificatesCollection.Add(certificate);
                   
                
                    string remoteHostName = "";
                    
                    Int32 remotePort =ApnsPort;

                    // Debug selects the sandbox gateway. Both hosts use ApnsPort.
                    if (Debug)
                        remoteHostName = ApnsSandboxHost;
                    else
                        remoteHostName = ApnsHost;
                        
                    // A new TCP and TLS connection is opened for every APNs device and closed at
                    // the end of its iteration.
                    TcpClient tcpClient = new TcpClient();
                    tcpClient.Connect(remoteHostName, remotePort);
                    
                    //Create a secure stream
                    apnsStream = new MySslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(validateServerCertificate), new LocalCertificateSelectionCallback(selectLocalCertificate));
                   
                    // The handshake requires TLS 1.2 and checks revocation, and
                    // validateServerCertificate makes it throw on any server certificate policy
                    // error. A six-byte read is then started before writing, so an error response
                    // lands in readBuffer.
                    apnsStream.AuthenticateAsClient(remoteHostName, certificatesCollection, SslProtocols.Tls12, true);
                    
                    //Start reading the error response of Apple.com.
                    IAsyncResult ar = apnsStream.BeginRead(apnsStream.readBuffer, 0, 6, new AsyncCallback(apnsStream.OnAsyncRead), null);
                    
                    //Notification fields to be sent
                    byte[] COMMAND = BitConverter.GetBytes((UInt32)IPAddress.HostToNetworkOrder((Int32)0x00000000));

                        

                    // The expiry goes out as whole seconds since 1970 UTC in a big-endian 32-bit
                    // field. An expiry 86400 seconds after the epoch becomes bytes 00 01 51 80,
                    // and ToUniversalTime converts a local DateTime first.
                    DateTime expiration;
                    if (ExpireDate != DateTime.MinValue)
                        expiration = ExpireDate;
                    else
                        expiration = DateTime.UtcNow.AddMonths(1);

                    DateTime expirationUTC = expiration.ToUniversalTime();
                    DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                    TimeSpan diff = expirationUTC - baseDate;

                    Int32 unixTimestamp = (Int32) diff.TotalSeconds;
                    
                    byte[] EXPIRATION = BitConverter.GetBytes((Int32)IPAddress.HostToNetworkOrder((Int32)unixTimestamp));

                    //hex string to byte[]
                    byte[] byteDNID = new byte[deviceID.Length / 2];
                    // The hex token becomes raw bytes two characters at a time, so "0a1b" gives
                    // {0x0A, 0x1B} and 64 hex characters give 32 bytes. An odd length makes the
                    // last Substring throw, and a non-hex pair makes Convert.ToByte throw.
                    for (var i = 0; i < deviceID.Length; i += 2)
                        byteDNID[i / 2] = Convert.ToByte(deviceID.Substring(i, 2), 16);

                    // Lengths are 16-bit big-endian, so a 32-byte token is written as 00 20.
                    // Convert.ToInt16 throws OverflowException above 32767.
                    byte[] DEVICEID_LENGTH = BitConverter.GetBytes((UInt16)IPAddress.HostToNetworkOrder(Convert.ToInt16(byteDNID.Length)));
                    
                    //Create the JSON String.
                    System.Text.StringBuilder payloadString = new StringBuilder("{\"aps\": {" +
                                "\"alert\": { " + 
                                    "\"body\": \"" + XMLDoc.SafeJSON(Message) + "\"," );
                    
                    // Title goes into the alert dictionary as action-loc-key, after the body.
                    if (Title != null && Title.Length > 0)
                        payloadString.Append("\"action-loc-key\": \"" + XMLDoc.SafeJSON(Title) + "\"," );

                    if (ImagePath != null && ImagePath.Length > 0)
                        payloadString.Append("\"launch-image\": \"" + ImagePath + "\"" );
                    
                     payloadString.Append("},");
                    
                    // The badge key appears only for 0 or above, so the default -1 sends no badge.
                    if (BadgeNo >= 0)
                        payloadString.Append("\"badge\": " + BadgeNo + ",");

                    if (SoundPath != null && SoundPath.Length > 0)
                        payloadString.Append("\"sound\": \"" + SoundPath + "\"");
  
                    // Custom data sits in a top-level payload object beside aps. It holds
                    // serviceGuid, which concatenation writes as an empty string when null, and
                    // Payload when set.
                    payloadString.Append(" }, \"payload\": {\"guid\": \"" + serviceGuid + "\"");
                  
                    if (Payload != null && Payload.Length > 0)
                    payloadString.Append(", \"data\": \"" + XMLDoc.SafeJSON(Payload) + "\""); 
                    payloadString.Append("}}");
                    
                    // The length is measured in UTF-8 bytes, not characters, so any non-ASCII
                    // character adds two to four bytes.
                    byte[] payload = System.Text.Encoding.UTF8.GetBytes(payloadString.ToString());
                    
                    byte[] PAYLOAD_LENGTH = BitConverter.GetBytes((UInt16)IPAddress.HostToNetworkOrder(Convert.ToInt16(payload.Length)));

                    //will add all the separate byte[] to a single one
                    List<byte[]> buffer = new List<byte[]>();
                    // Parts in wire order are command byte 1, a four-byte zero identifier, expiry,
                    // token length, token, payload length and payload. A 32-byte token with a
                    // 100-byte payload gives 1+4+4+2+32+2+100 = 145 bytes.
                    buffer.Add(new byte[] { 1 });
                    buffer.Add(COMMAND);
                    buffer.Add(EXPIRATION);
                    buffer.Add(DEVICEID_LENGTH);
                    buffer.Add(byteDNID);
                    buffer.Add(PAYLOAD_LENGTH);
                    buffer.Add(payload);

                    byte[] bufferToSend = BuildBufferFrom(buffer);
                    
                    //This writes it
                    apnsStream.Write(bufferToSend);

                    // ErrorCode is read only after the read has completed or the wait has run out.
                    // It stays 0 unless OnAsyncRead saw a six-byte response whose first byte is 8.
                    int errorCode = 0;
                    // If the read failed or timed out, the Errorcode could have been set to !0 by CloseCallback
                    // But we can only have one active BeginRead at any time and it's time for the next notification
                    if (!ar.IsCompleted)
                    {
                        // read did not complete yet. Could be because we're too fast. Wait another 2 seconds
                        ar.AsyncWaitHandle.WaitOne(2000);
                        errorCode = apnsStream.ErrorCode;
                        // If still no errorCode then abort the read
                        if (!ar.IsCompleted)
                            apnsStream.Dispose();
                    }
                    else
                    {
                        // Read completed. Get the responsecode.
                        errorCode = apnsStream.ErrorCode;
                    } 
                       
                    // Status codes 1 to 8 and 255 each add a FailedDevices entry and a logged
                    // message with the ID as parameter. Code 0 and any other value record nothing.
                    switch (errorCode) 
                    {
                        case 1:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Error processing notification");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Error processing notification");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 2:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Missing Device Token");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Missing Device Token");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 3:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Missing Topic");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Missing Topic");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 4:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Missing Payload");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Missing Payload");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 5:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Invalid Token Size");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Invalid Token Size");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 6:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Invalid Topic Size");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Invalid Topic Size");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 7:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Invalid Payload Size");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Invalid Payload Size");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 8:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Invalid Token");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Invalid Token");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 255:
					        FailedDevices[new IDVariant(id)] = new IDVariant("Unknown");
					        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Unknown");
					        w.getDTTObj().AddParameter("","","DNID",id);
                        break;
                        case 0://no error
                        break;
                    }
   
                    // Each close step is wrapped on its own, so a stream already disposed above or
                    // a socket already closed does not stop the remaining steps or the next ID.
                    try {apnsStream.Close();} catch {}
                    try {apnsStream.Dispose();} catch {}

                       
                    try {tcpClient.Client.Shutdown(SocketShutdown.Both);} catch {}
                    try {tcpClient.Client.Close();} catch {}
                    try {tcpClient.Close();} catch {}
                                        
                }
            }

            if (androidIDs.Count > 0)
            {
                for (int idx = 0; idx < androidIDs.Count; idx++)
                {
                    string id = androidIDs[idx];
                    string type;
                    bool isInstalocal = false;

                    // gcm IDs carry the token after the prefix and one more character. IOS_ and
                    // AND_ IDs split on underscores into type, hex-encoded token and optional
                    // service GUID. An ID with no underscore makes pars[1] throw outside the try
                    // below, which ends Send.
                    if (id.StartsWith("gcm"))
                    {
                        deviceID = id.Substring(4);
                        type = "AND";
                        isInstalocal = true;
                    }
                    else
                    {
                        string[] pars = id.Split('_');

                        type = pars[0];
                        deviceID = pars[1];

                        if (pars.Length > 2)
                            serviceGuid = pars[2];

                        isInstalocal = false;
                    }

                    string apiKey;
                    string gcm_url = FcmUrl;

                    // A caller-set ApiKey is used for every ID. Otherwise the built-in key is
                    // chosen by ID form.
                    if (ApiKey != null)
                        apiKey = ApiKey;
                    else if (isInstalocal)
                        apiKey = "LAUNCHER_FCM_SERVER_KEY_PLACEHOLDER";
                    else
                        apiKey = "APP_FCM_SERVER_KEY_PLACEHOLDER";

                    DateTime expiration;
                    if (ExpireDate != DateTime.MinValue)
                        expiration = ExpireDate;
                    else
                        expiration = DateTime.UtcNow.AddMonths(1);

                    DateTime expirationUTC = expiration.ToUniversalTime();
                    DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                    TimeSpan diff = expirationUTC - baseDate;

                    // diff counts seconds since 1970, and the time_to_live sent is capped at
                    // 2419200 seconds (28 × 86400).
                    long expiringTime = Math.Min((long)diff.TotalSeconds, 2419200);

                    System.Text.StringBuilder json = new StringBuilder("{\"time_to_live\": " + expiringTime);
                  
                    // gcm IDs put every field inside data. Other IDs put the display fields in a
                    // notification object and repeat them in a second data object built below.
                    if (isInstalocal)
                    {
                        json.Append(", \"data\": {");
         
                        if (Payload != null && Payload.Length > 0)
                        json.Append("\"payload\": \"" + XMLDoc.SafeJSON(Payload) + "\", ");
                    }
                    else
                    {
                        json.Append(", \"notification\": {");
                    }

                    json.Append(" \"body\": \"" + XMLDoc.SafeJSON(Message) + "\"");
                      
                    // click_action is added only for AND_ IDs, so IOS_ IDs get the same
                    // notification without it.
                    if (!isInstalocal && type == "AND")
                        json.Append(", \"click_action\": \"com.obrivia.notification.RECEIVE\"");

                    if (Title != null && Title.Length > 0)
                        json.Append(", \"title\": \"" + XMLDoc.SafeJSON(Title) + "\"");

                    // Non-gcm IDs fall back to the icon name notification_icon, and every ID falls
                    // back to the sound "default".
                    if (ImagePath != null && ImagePath.Length > 0)
                        json.Append(", \"icon\": \"" + XMLDoc.SafeJSON(ImagePath) + "\"");
                    else if(!isInstalocal){
                        json.Append(", \"icon\": \"notification_icon\"");
                    }
 
                    if (SoundPath != null && SoundPath.Length > 0)
                        json.Append(", \"sound\": \"" + XMLDoc.SafeJSON(SoundPath) + "\"");
                    else{
                        json.Append(", \"sound\": \"default\"");
                    }
                    
                    json.Append("}");

                    if(!isInstalocal){
                        json.Append(", \"data\": {\"guid\": \"" + serviceGuid + "\"");
         
                        if (Payload != null && Payload.Length > 0)
                        json.Append(", \"payload\": \"" + XMLDoc.SafeJSON(Payload) + "\"");
         
                        if (Title != null && Title.Length > 0)
                        json.Append(", \"title\": \"" + XMLDoc.SafeJSON(Title) + "\"");

                        json.Append(", \"message\": \"" + XMLDoc.SafeJSON(Message) + "\"");
                        
                        json.Append("}"); 

                        //hex string to string/device id
                        byte[] byteDNID = new byte[deviceID.Length / 2];
                            // For non-gcm IDs the hex token is decoded to UTF-8 text before it
                            // goes into registration_ids, so "616263" becomes "abc".
                            for (var i = 0; i < deviceID.Length; i += 2)
                            byteDNID[i / 2] = Convert.ToByte(deviceID.Substring(i, 2), 16);

                        deviceID = System.Text.Encoding.UTF8.GetString(byteDNID);
                    }

                    // Each request names a single registration token, so one HTTP call is made per
                    // ID.
                    json.Append(",\"registration_ids\":[\"" + deviceID + "\"]}");

                    //GCM_URL & NotificationJSon
                    IDMap request = new IDMap();
                    // Options for IDL.HttpRequest go in the map under ID_ keys. The body is the
                    // JSON text and the response comes back as text.
                    request[new IDVariant("ID_TYPE")] = new IDVariant("POST");
                    request[new IDVariant("ID_HEADERS")] = new IDVariant("Authorization: key=" + apiKey);
                    request[new IDVariant("ID_BODY")] = new IDVariant(json.ToString());
                    request[new IDVariant("ID_BODYTYPE")] = new IDVariant("application/json");
                    request[new IDVariant("ID_RESPONSETYPE")] = new IDVariant("TEXT");

                    try
                    {
                        IDVariant response = IDL.HttpRequest(w, new IDVariant(gcm_url), request);
                        string gcmResponse = (response.stringValue());
                        
                        // Any response text containing "error" anywhere counts as a failure, and
                        // the whole response is stored as the reason. Exceptions are caught per
                        // ID, so the remaining IDs still go out.
                        if (gcmResponse.Contains("error"))
                        {
                            FailedDevices[new IDVariant(id)] = new IDVariant(gcmResponse);
                            w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": " + gcmResponse);
                            w.getDTTObj().AddParameter("","","DNID", id);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        FailedDevices[new IDVariant(id)] = new IDVariant(ex.Message);
                        w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": " + ex.Message);
                        w.getDTTObj().AddParameter("","","DNID", id);
                    }

                  
                }
            }

            if (winIDs.Count > 0)
            {
                // A caller-supplied AccessToken is used as it is. Otherwise, if ClientID and
                // ClientSecret are both empty the built-in pair is used, and if only one is empty
                // the code throws. A token is then fetched once for the whole WIN group.
                if (AccessToken == null || AccessToken.Length <= 0)
                {
                    if ((ClientID == null || ClientID.Length <= 0) && (ClientSecret == null || ClientSecret.Length <= 0))
                    {
                        ClientID = "WNS_PACKAGE_SID_PLACEHOLDER";
                        ClientSecret = "WNS_CLIENT_SECRET_PLACEHOLDER";
                    }
                    else if (ClientID == null || ClientID.Length <= 0 || ClientSecret == null || ClientSecret.Length <= 0)
                        throw new System.Exception("Missing ClientID or ClientSecret");

                    AccessToken = GetWinToken(w);
                }
                
                for (int idx = 0; idx < winIDs.Count; idx++)
                {
                    // WIN IDs split on underscores into prefix, hex-encoded channel URI and
                    // optional service GUID. WinSend decodes the URI itself.
                    string[] parts = winIDs[idx].Split('_');
                    deviceID = parts[1];

                    if (parts.Length > 2)
                        serviceGuid = parts[2];

                    // BuildNotification runs before WinSend because it sets wnsType for the
                    // header. The same XML is reused for the retry.
                    string buffer = BuildNotification();
                    string response = WinSend(w, buffer);

                    // A non-empty result means WinSend caught a WebException. The token is then
                    // renewed and the send retried once, and only a failure of that retry is
                    // recorded.
                    if (response.Length > 0 && ClientID != null && ClientID.Length > 0 && ClientSecret != null && ClientSecret.Length > 0)
                    {
                        AccessToken = GetWinToken(w);
                        response = WinSend(w, buffer);

                        if (response.Length > 0)
                        {
                            FailedDevices[new IDVariant(winIDs[idx])] = new IDVariant(response);
                            w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": " + response);
                            w.getDTTObj().AddParameter("","","DNID", winIDs[idx]);
                        } 
                    }
                }
            }

            if (chromeIDs.Count > 0)
            {
                //for now will only call the chrome gcm server
                bool missingInfo = false;

                // Title and ImagePath are both required for Chrome. Each missing one logs once and
                // marks every Chrome ID, so when both are missing the stored reason is "Missing
                // Image", the later write.
                if ((Title == null || Title.Length <= 0))
                {
                    w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Missing Title");

                    for (int idx = 0; idx < chromeIDs.Count; idx++)
                    {
                        w.getDTTObj().AddParameter("","","DNID", chromeIDs[idx]);
                        FailedDevices[new IDVariant(chromeIDs[idx])] = new IDVariant("Missing Title");
                    }

                    missingInfo = true;
                }
                if (ImagePath == null || ImagePath.Length <= 0)
                {
                    w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Missing Image");

                    for (int idx = 0; idx < chromeIDs.Count; idx++)
                    {
                        w.getDTTObj().AddParameter("","","DNID", chromeIDs[idx]);
                        FailedDevices[new IDVariant(chromeIDs[idx])] = new IDVariant("Missing Image");
                    }

                    missingInfo = true;
                }

                if (!missingInfo)
                {
                    // Without a caller-supplied AccessToken, a token is obtained through
                    // RefreshAccessToken only when RefreshToken, ClientID and ClientSecret are all
                    // set. Otherwise every Chrome ID is marked failed and nothing is sent.
                    if (AccessToken == null || AccessToken.Length <= 0)
                    {
                        if (RefreshToken != null && RefreshToken.Length > 0 &&
                                    ClientID != null && ClientID.Length > 0 && ClientSecret != null && ClientSecret.Length > 0)
                        {
                            AccessToken = (RefreshAccessToken(w)).stringValue();
                        }
                        else
                        {
                            w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Unable to retrieve access token");
                            
                            for (int idx = 0; idx < chromeIDs.Count; idx++)
                            {
                                w.getDTTObj().AddParameter("","","DNID", chromeIDs[idx]);
                                FailedDevices[new IDVariant(chromeIDs[idx])] = new IDVariant("Unable to retrieve access token");
                            }

                            missingInfo = true;
                        }
                    }

                    if (!missingInfo)
                    {
                        string response = "";
                        for (int idx = 0; idx < chromeIDs.Count; idx++)
                        {
                            string id = chromeIDs[idx];
                            // CHR IDs split on underscores, and the second part is the hex-encoded
                            // channel ID, decoded to UTF-8 text before sending. A third part is
                            // not read here.
                            string[] pars = id.Split('_');

                            deviceID = pars[1];

                            byte[] byteDNID = new byte[deviceID.Length / 2];
                            
                            for (var i = 0; i < deviceID.Length; i += 2)
                                byteDNID[i / 2] = Convert.ToByte(deviceID.Substring(i, 2), 16);

                            deviceID = System.Text.Encoding.UTF8.GetString(byteDNID);

                            response = ChromeSend(w, deviceID);

                            // Any non-empty response body counts as a failure, and the token is
                            // refreshed and the send retried once. The refreshed token stays in
                            // AccessToken for the following IDs. If a refresh is impossible, every
                            // Chrome ID is marked failed and the loop stops.
                            if (response.Length > 0)
                            {
                                if (RefreshToken != null && RefreshToken.Length > 0 &&
                                    ClientID != null && ClientID.Length > 0 && ClientSecret != null && ClientSecret.Length > 0)
                                {
                                    AccessToken = (RefreshAccessToken(w)).stringValue();
                                }
                                else
                                {
                                    w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": Unable to retrieve access token, missing required parameters");
                            
                                    for (int idx2 = 0; idx2 < chromeIDs.Count; idx2++)
                                    {
                                        w.getDTTObj().AddParameter("","","DNID", chromeIDs[idx2]);
                                        FailedDevices[new IDVariant(chromeIDs[idx2])] = new IDVariant("Unable to retrieve access token, missing required parameters");
                                    }

                                    break;
                                }

                                response = ChromeSend(w, deviceID);

                                if (response.Length > 0)
                                {
                                    FailedDevices[new IDVariant(chromeIDs[idx])] = new IDVariant(response);
                                    w.getDTTObj().AddMsg(1, "", 700, "IDNotification::Send", ": " + response);
                                    w.getDTTObj().AddParameter("","","DNID", chromeIDs[idx]);
                                }
                            }
                        }
                    }
                }
            }

            //if failedDevices then throw new exception
            if(FailedDevices.Size() > 0)
            {
                // Joins the failed IDs with semicolons, so keys a, b and c give "a;b;c". The loop
                // adds all but the last with a trailing separator, then adds the last alone. The
                // size check above keeps keys.Size()-1 at 0 or more.
                string failedDevices = "";
                IDArray keys = FailedDevices.GetKeys();

                for (int i = 0; i < keys.Size() -1; i++)
                {
                    failedDevices += keys[new IDVariant(i)].stringValue() + ";";
                }

                failedDevices += keys[new IDVariant(keys.Size()-1)].stringValue();//add last

                throw new System.Exception("Failed to send notifications to: " + failedDevices);
            }
        }
     
        /// <summary>
        /// Accepts the gateway's certificate only when SslStream reports no policy error, so a name
        /// mismatch, an untrusted chain or a revocation failure aborts AuthenticateAsClient.
        /// </summary>
        private bool validateServerCertificate( object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Ignores the offered choices and presents the certificate loaded for the current APNs ID.
        /// It returns null if the field has not been loaded yet.
        /// </summary>
        private X509Certificate selectLocalCertificate(Object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            return certificate;
        }

        /// <summary>
        /// Concatenates the parts in list order in two passes: the first sums the lengths to size
        /// the array exactly, and the second copies each part at a running offset. Parts of 1, 4
        /// and 2 bytes land at offsets 0, 1 and 5 in a 7-byte array, and an empty list gives an
        /// empty array.
        /// </summary>
        private byte[] BuildBufferFrom(IList<byte[]> bufferParts)
        {
            var offset = 0;
            var length = 0;
            for (int i = 0; i < bufferParts.Count; i++)
            {
                length += bufferParts[i].Length;
            }

            //allocate a byte array big enough for all the byte sections
            byte[] result = new byte[length];

            for (int i = 0; i < bufferParts.Count; i++)
            {
                var part = bufferParts[i];
                Buffer.BlockCopy(bufferParts[i], 0, result, offset, part.Length);
                offset += part.Length;
            }

            return result;
        }

        /// <summary>
        /// Posts the XML to the channel URI held hex-encoded in deviceID, with AccessToken as
        /// bearer token and wnsType as X-WNS-Type. It returns an empty string on success and the
        /// exception message on a WebException; other exceptions pass to the caller.
        /// </summary>
        private string WinSend(IWebEntryPoint w, string notificationString)
        {
            try {
                byte[] byteDNID = new byte[deviceID.Length / 2];
                for (var i = 0; i < deviceID.Length; i += 2)
                    byteDNID[i / 2] = Convert.ToByte(deviceID.Substring(i, 2), 16);

                IDMap request = new IDMap();
                request[new IDVariant("ID_TYPE")] = new IDVariant("POST");//only POST for notifications is supported by WNS
                // Both headers travel in one string, separated by a newline.
                request[new IDVariant("ID_HEADERS")] = new IDVariant("Authorization: Bearer " + AccessToken +"\nX-WNS-Type: " + wnsType );
                request[new IDVariant("ID_BODY")] = new IDVariant(notificationString);
                request[new IDVariant("ID_BODYTYPE")] = new IDVariant("text/xml");
                request[new IDVariant("ID_RESPONSETYPE")] = new IDVariant("TEXT");

                IDL.HttpRequest(w, new IDVariant(System.Text.Encoding.UTF8.GetString(byteDNID)), request);
            }
            catch (System.Net.WebException ex)
            {
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Requests a WNS token with the client_credentials grant, putting ClientID, ClientSecret
        /// and the scope into the request map. It then cuts the token out of the JSON reply by
        /// position instead of parsing it.
        /// </summary>
        private string GetWinToken(IWebEntryPoint w)
        {
            IDMap request = new IDMap();
            request[new IDVariant("ID_TYPE")] = new IDVariant("POST");
            request[new IDVariant("ID_BODYTYPE")] = new IDVariant("application/x-www-form-urlencoded");
            request[new IDVariant("ID_RESPONSETYPE")] = new IDVariant("TEXT");
            request[new IDVariant("grant_type")] = new IDVariant("client_credentials"); 
            request[new IDVariant("client_id")] = new IDVariant(ClientID);
            request[new IDVariant("client_secret")] = new IDVariant(ClientSecret);
            request[new IDVariant("scope")] = new IDVariant("notify.windows.com");

            IDVariant response = IDL.HttpRequest(w, new IDVariant(WnsTokenUrl), request);
            
            string responseString = response.stringValue();

            // Takes the second comma-separated item and the text after its first colon, then
            // strips quotes. For {"token_type":"bearer","access_token":"abc","expires_in":86400}
            // that gives abc. The result depends on the token being the second field, and a reply
            // with no comma makes json1[1] throw.
            string[] json1 = responseString.Split(',');
            string json2 = json1[1];

            string[] json3 = json2.Split(':');

            responseString = json3[1];

            responseString = responseString.Replace("\"", "");

            return responseString;
        }

        /// <summary>
        /// Builds the WNS XML body for Type and sets wnsType to match; the returned string is what
        /// WinSend posts. Any other Type value adds no element and leaves wnsType as it was.
        /// </summary>
        private string BuildNotification()
        {
            XMLDoc xml = new XMLDoc();
            XMLNode node = null;

            if (Type == TOAST)
            {
                wnsType = "wns/toast";

                node = xml.AddNewElement("toast");
                
                // SoundPath is used as a Windows sound event name behind the ms-winsoundevent:
                // prefix.
                if (SoundPath != null && SoundPath.Length > 0)
                {
                    XMLNode audio = node.AddNewElement("audio");
                    audio.SetAttribute("src", "ms-winsoundevent:" + SoundPath);
                }

                // The launch attribute carries a JSON string with serviceGuid and whichever text
                // fields are set.
                string payload = "{\"notification\": {\"guid\": \"" + serviceGuid + "\"";
                    if (Payload != null && Payload.Length > 0)
                        payload += ", \"payload\": \"" + XMLDoc.SafeJSON(Payload) + "\""; 
                    if (Title != null && Title.Length > 0)
                    payload += ", \"title\": \"" + XMLDoc.SafeJSON(Title) + "\""; 
                    if (Message != null && Message.Length > 0)
                    payload += ", \"message\": \"" + XMLDoc.SafeJSON(Message) + "\""; 
                    payload += "}}";
  
                node.SetAttribute("launch", payload);

                XMLNode visual = node.AddNewElement("visual");
                XMLNode binding = visual.AddNewElement("binding");

                XMLNode imageText;

                // The template depends on what is set: image and title give ToastImageAndText02,
                // image alone ToastImageAndText01, title alone ToastText02, and neither
                // ToastText01. The text ids number the lines each template shows.
                if (ImagePath != null && ImagePath.Length > 0)
                {
                     XMLNode image = binding.AddNewElement("image");
                        image.SetAttribute("id", "1");
                        image.SetAttribute("src", ImagePath);

                    if (Title != null && Title.Length > 0)
                    {
                        imageText = binding.AddTextNode("text", Title);
                        imageText.SetAttribute("id", "1");

                        XMLNode messageImageText = binding.AddTextNode("text", Message);
                        messageImageText.SetAttribute("id", "2");

                        binding.SetAttribute("template", "ToastImageAndText02");
                    }
                    else
                    {
                        XMLNode messageText = binding.AddTextNode("text", Message);
                        messageText.SetAttribute("id", "1");
                        binding.SetAttribute("template", "ToastImageAndText01");
                    }
                }
                else if (Title != null && Title.Length > 0)
                {
                    imageText = binding.AddTextNode("text", Title);
                    imageText.SetAttribute("id", "1");

                    XMLNode messageText = binding.AddTextNode("text", Message);
                    messageText.SetAttribute("id", "2");

                    binding.SetAttribute("template", "ToastText02");
                }
                else
                {
                    XMLNode messageText = binding.AddTextNode("text", Message);
                    messageText.SetAttribute("id", "1");
                    binding.SetAttribute("template", "ToastText01");
                }

            }
            else if (Type == TILE)
            {
                wnsType = "wns/tile";

                node = xml.AddNewElement("tile");

                XMLNode visual = node.AddNewElement("visual");

                // Two bindings are added, a square peek template and a wide template, so the tile
                // has content for both sizes. Each template is chosen by whether ImagePath and
                // Title are set.
                XMLNode peek = visual.AddNewElement("binding");
                XMLNode wide = visual.AddNewElement("binding");

                XMLNode imageText;
                XMLNode messageText;
                XMLNode messageImageText;

                if (ImagePath != null && ImagePath.Length > 0)
                {
                    if (Title != null && Title.Length > 0)
                    {
                        XMLNode image2 = peek.AddNewElement("image");
                        image2.SetAttribute("src", ImagePath);
                        image2.SetAttribute("id", "1");

                         imageText = peek.AddTextNode("text", Title);
                        imageText.SetAttribute("id", "1");

                        messageImageText = peek.AddTextNode("text", Message);
                        messageImageText.SetAttribute("id", "2");

                        peek.SetAttribute("template", "TileSquarePeekImageAndText02");

                        //---/

                        XMLNode image = wide.AddNewElement("image");
                        image.SetAttribute("src", ImagePath);
                        image.SetAttribute("id", "1");

                        imageText = wide.AddTextNode("text", Title);
                        imageText.SetAttribute("id", "1");

                        messageImageText = wide.AddTextNode("text", Message);
                        messageImageText.SetAttribute("id", "2");

                        wide.SetAttribute("template", "TileWideSmallImageAndText04");
                    }
                    else
                    {
                        XMLNode image2 = peek.AddNewElement("image");
                        image2.SetAttribute("src", ImagePath);
                        image2.SetAttribute("id", "1");

                        XMLNode messageText2 = peek.AddTextNode("text", Message);
                        messageText2.SetAttribute("id", "1");

                        peek.SetAttribute("template", "TileSquarePeekImageAndText04");

                        //---/

                        XMLNode image = wide.AddNewElement("image");
                        image.SetAttribute("src", ImagePath);
                        image.SetAttribute("id", "1");

                        messageText = wide.AddTextNode("text", Message);
                        messageText.SetAttribute("id", "1");

                        wide.SetAttribute("template", "TileWideSmallImageAndText03");
                    }
                }
                else //no image
                {
                    if (Title != null && Title.Length > 0)
                    {
                        imageText = peek.AddTextNode("text", Title);
                        imageText.SetAttribute("id", "1");

                        messageImageText = peek.AddTextNode("text", Message);
                        messageImageText.SetAttribute("id", "2");

                        peek.SetAttribute("template", "TileSquareText02");

                        //--/
                        imageText = wide.AddTextNode("text", Title);
                        imageText.SetAttribute("id", "1");

                        messageImageText = wide.AddTextNode("text", Message);
                        messageImageText.SetAttribute("id", "2");

                        wide.SetAttribute("template", "TileWideText01");
                    }
                    else
                    {
                        messageText = peek.AddTextNode("text", Message);
                        messageText.SetAttribute("id", "1");

                        peek.SetAttribute("template", "TileSquareText04");

                        //--/
                        messageText = wide.AddTextNode("text", Message);
                        messageText.SetAttribute("id", "1");

                        wide.SetAttribute("template", "TileWideText04");
                    }
                }

            }
            else if (Type == BADGE)
            {
                wnsType = "wns/badge";

                node = xml.AddNewElement("badge");
                
                // ImagePath takes priority as the badge value. Otherwise a positive BadgeNo gives
                // the number, 0 clears the badge with "none", and a negative BadgeNo leaves value
                // unset.
                if (ImagePath != null && ImagePath.Length > 0)
                {
                    node.SetAttribute("value", ImagePath);
                }
                else if (BadgeNo > 0)
                {
                    node.SetAttribute("value", BadgeNo.ToString());
                }
                else if (BadgeNo == 0)
                    node.SetAttribute("value", "none");
            }

            return xml.SaveToString();
        }
        
        /// <summary>
        /// Posts one message to the Chrome push endpoint for a decoded channel ID, with AccessToken
        /// as bearer token, and returns the response body as text. Send treats any non-empty body
        /// as a failure.
        /// </summary>
        public string ChromeSend(IWebEntryPoint w, string channelID)
        {
            //GCM_URL & NotificationJSon
            string gcm_url = ChromeUrl;
            string payload;

            StringBuilder stringTmp = new StringBuilder();

            // The set fields are packed into one string of name=value pairs ended by semicolons,
            // so Title Hi and Message Yo give title=Hi;message=Yo;. That string becomes the
            // payload value in a body that uses single quotes and subchannel 0.
            if (Payload != null && Payload.Length > 0)
                stringTmp.Append("payload=" + XMLDoc.SafeJSON(Payload) + ";");
            if (Title != null && Title.Length > 0)
                stringTmp.Append("title=" + XMLDoc.SafeJSON(Title) + ";");
            if (Message != null && Message.Length > 0)
                stringTmp.Append("message=" + XMLDoc.SafeJSON(Message) + ";");
            if (ImagePath != null && ImagePath.Length > 0)
                stringTmp.Append("image=" + XMLDoc.SafeJSON(ImagePath));

            payload = "{'channelId': '" + channelID + "', 'subchannelId': '0', 'payload': '" + stringTmp.ToString() + "'}";

            IDMap request = new IDMap();
            request[new IDVariant("ID_TYPE")] = new IDVariant("POST");
            request[new IDVariant("ID_HEADERS")] = new IDVariant("Authorization: Bearer " + AccessToken);
            request[new IDVariant("ID_BODY")] = new IDVariant(payload);
            request[new IDVariant("ID_BODYTYPE")] = new IDVariant("application/json");
            request[new IDVariant("ID_RESPONSETYPE")] = new IDVariant("TEXT");
            request[new IDVariant("ID_NOERROR")] = new IDVariant(-1);
           
            IDVariant response = IDL.HttpRequest(w, new IDVariant(gcm_url), request);
            
            return response.stringValue();
        }
      
        /// <summary>
        /// Exchanges RefreshToken, ClientID and ClientSecret for a new access token with the
        /// refresh_token grant. It loads the reply text into an XMLDoc and returns the access_token
        /// attribute of the node GetNextNode yields.
        /// </summary>
        public IDVariant RefreshAccessToken(IWebEntryPoint w)
        {
            IDMap request = new IDMap();

            request[new IDVariant("client_id")] = new IDVariant(ClientID);
            request[new IDVariant("client_secret")] = new IDVariant(ClientSecret);
            request[new IDVariant("grant_type")] = new IDVariant("refresh_token");
            request[new IDVariant("refresh_token")] = new IDVariant(RefreshToken);
            request[new IDVariant("ID_TYPE")] = new IDVariant("POST");
             request[new IDVariant("ID_NOERROR")] = new IDVariant(-1);
            request[new IDVariant("ID_RESPONSETYPE")] = new IDVariant("TEXT");

            IDVariant response = IDL.HttpRequest(w, new IDVariant(GoogleTokenUrl), request);
    
            XMLDoc chromeResponse = new XMLDoc();
            chromeResponse.LoadFromString(response.stringValue(),new IDVariant(-1,1).intValue());
    
            XMLNode resultNode = chromeResponse.GetNextNode();
         
            return new IDVariant(resultNode.GetAttribute("access_token"));
       }

        //writes the bytes of a certificate file as a C# byte list into a .txt file beside it
        private static void DumpCertificate(string filePath)
        {
            // The output path swaps the text after the last dot for txt, so apns.p12 becomes
            // apns.txt. A path with no dot makes LastIndexOf return -1 and Substring throw.
            string outputPath = filePath.Substring(0, filePath.LastIndexOf('.')) + ".txt";
            StreamWriter writer = new StreamWriter(outputPath, false);
            writer.Write("    ");

            byte[] bytes = File.ReadAllBytes(filePath);
            // Writes each byte as 0xNN in uppercase hex, 25 per line after a four-space indent,
            // with commas between items. The closing }; lets the text follow an opening array
            // brace.
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i != 0 && i % 25 == 0)
                    writer.Write("\r\n    ");

                writer.Write("0x");
                writer.Write(bytes[i].ToString("X2"));

                if (i != bytes.Length - 1)
                    writer.Write(", ");
            }

            writer.Write("};\r\n");
            writer.Close();
        }


        /// <summary>
        /// Built-in PKCS#12 data, chosen in Send when CertificatePath is null; isInstalocal selects
        /// between this array and the next.
        /// </summary>
        private static byte[] CaravelIosCertificate = new byte[] {
            /* PKCS#12 certificate data */
        };

        private static byte[] InstaLauncherIosCertificate = new byte[] { 
            /* PKCS#12 certificate data */
        };

        /// <summary>
        /// SslStream extended to hold the APNs error response: the six-byte read buffer, the status
        /// code read from it and an event set when the read ends.
        /// </summary>
        private class MySslStream : SslStream
        {
            internal int ErrorCode;
            /// <summary>
            /// Six bytes is the size of the APNs error response, and the BeginRead in Send fills
            /// this buffer.
            /// </summary>
            internal byte[] readBuffer = new byte[6];
            internal System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);

            public MySslStream(Stream innerStream, bool leaveInnerStreamOpen, RemoteCertificateValidationCallback userCertificateValidationCallback, LocalCertificateSelectionCallback userCertificateSelectionCallback)
                : base(innerStream, leaveInnerStreamOpen, userCertificateValidationCallback, userCertificateSelectionCallback)
            {
                mre.Reset();
            }

            //reads the error response of APNs: command 8, status code, notification identifier
            public void OnAsyncRead(IAsyncResult ar)
            {
                // Disposing the stream while the read is pending, as Send does after its wait,
                // ends the read with ObjectDisposedException, which is ignored.
                try
                {
                    // Only a complete six-byte response starting with command 8 sets ErrorCode,
                    // from the status byte; bytes 08 08 give code 8, logged in Send as Invalid
                    // Token. A closed connection reads 0 bytes and leaves ErrorCode at 0.
                    if (EndRead(ar) == 6 && readBuffer[0] == 8)
                    {
                        ErrorCode = readBuffer[1];
                        IPAddress.NetworkToHostOrder(BitConverter.ToInt32(readBuffer, 2));
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (System.Exception ex)
                {
                    // Other read errors are written to standard error and otherwise ignored, so
                    // ErrorCode keeps its earlier value.
                    Console.Error.WriteLine("[IDNotification::OnAsyncRead] Can't read message: " + ex.Message + "\n" + ex.StackTrace);
                    Console.Error.Flush();
                }

                // The event is set whatever the outcome, so anything waiting on mre is released
                // once the read ends.
                mre.Set();
            }
        }
    }
}
