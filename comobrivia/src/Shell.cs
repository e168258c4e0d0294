/*
 * Stores device details parsed from a shell launch request and relays device commands to a native
 * shell. RD3Init must run first: it fills the fields that the accessors return, which are null or
 * false until then. Each command method checks IsInsideShell, packs its arguments into an IDMap,
 * and calls SendCmd, which queues a "shell" event on the entry point. Commands return at once, and
 * results come back separately through RD3Reply. Contacts use a two-call exchange in which
 * ContactsReply holds the state between GetContacts calls and the shell's reply.
 */
using System;
using System.Text;
using System.Web;

namespace com.obrivia
{
    /// <summary>
    /// This class encapsulates all the communication with the Native Shell
    /// </summary>
    [Serializable()]
    public class Shell
    {
        /// <summary>
        /// Entry point that every command event is queued on. IsInsideShell reads its Request for
        /// the User-Agent header, and CheckPermission reads its BrowserInfo.
        /// </summary>
        protected com.obrivia.ids.WebEntryPoint MainFrm;

        public Shell(com.obrivia.ids.WebEntryPoint w) {
            MainFrm = w;
            InitDone = false;
        }

		protected bool iIsInsideShell;
		protected IDVariant iIsInsideCaravel;
		protected IDVariant iVersion;
		protected bool iHasCamera;
        protected IDVariant iDeviceID;
        protected IDVariant iDeviceName;
        protected IDVariant iDeviceIP;
        protected IDVariant iSynchServer;
        /// <summary>
        /// Internal rather than protected, unlike the other fields. GetDNID returns it.
        /// </summary>
        internal IDVariant iDNID;
        
        /// <summary>
        /// Get shell parameters from the querystring
        /// </summary>
        internal bool InitDone;
		/// <summary>
		/// Reads shell parameters only from a request whose WCI value equals "RD3", that has no WCE
		/// value, and that has an ISSHELL query parameter. Any other request leaves the state
		/// untouched. InitDone is set only after the last field, so once it succeeds, later
		/// requests are ignored. An exception thrown mid-way is swallowed with InitDone still
		/// false, so the next qualifying request parses everything again.
		/// </summary>
		public void RD3Init(HttpRequest req) {
            try {
                if (req == null) return;
                if (InitDone) return;
    			if (req.QueryString == null || req.QueryString.Count == 0) return;
    			if (!"RD3".Equals(req["WCI"]) || req["WCE"] != null) return;
                if (req.QueryString["ISSHELL"] == null) return;
    			// Any nonzero integer counts as inside the shell. For example, ISSHELL=1 gives
    			// true and ISSHELL=0 gives false.
    			iIsInsideShell = (new IDVariant(req.QueryString["ISSHELL"]).intValue() == 0) ? false : true;
    			iVersion = new IDVariant(req.QueryString["VERSION"]);
                // An empty value of type 5 is replaced with a default IDVariant, so callers get a
                // default value rather than an empty text. The same check follows each parameter
                // below.
                if (iVersion.Type == 5 && iVersion.stringValue().Length == 0)
                    iVersion = new IDVariant();
    			iHasCamera = (new IDVariant(req.QueryString["HASCAMERA"]).intValue() == 0) ? false : true;
    			iDeviceID = new IDVariant(req.QueryString["DEVICEID"]);
                if (iDeviceID.Type == 5 && iDeviceID.stringValue().Length == 0)
                    iDeviceID = new IDVariant();
    			iDeviceName = new IDVariant(req.QueryString["DEVICENAME"]);
                if (iDeviceName.Type == 5 && iDeviceName.stringValue().Length == 0)
                    iDeviceName = new IDVariant();
                // The device IP comes from the client address the server sees, not from the query
                // string.
                iDeviceIP = new IDVariant(req.UserHostAddress);
                if (iDeviceIP.Type == 5 && iDeviceIP.stringValue().Length == 0)
                    iDeviceIP = new IDVariant();
                iSynchServer = new IDVariant(req.QueryString["SYNCHSRV"]);
                if (iSynchServer.Type == 5 && iSynchServer.stringValue().Length == 0)
                    iSynchServer = new IDVariant();
                iDNID = new IDVariant(req.QueryString["DNID"]);
                if (iDNID.Type == 5 && iDNID.stringValue().Length == 0)
                    iDNID = new IDVariant();
    			// Always reset to a default IDVariant. IsInsideCaravel only ever returns this
    			// value.
    			iIsInsideCaravel = new IDVariant();
                InitDone = true;
            } catch (Exception) {}
		}

		/// <summary>
		/// Send a command to the Native Shell
		/// </summary>
		public string SendCmd(string cmd) { return SendCmd(cmd, null); }
		/// <summary>
		/// Builds the params attribute as key=value pairs joined by "&amp;". Only each value is
		/// encoded with IDL.Base64Encode, and keys are sent as they are. For example, a map with
		/// NUM and TXT yields "NUM=&lt;encoded&gt;&amp;TXT=&lt;encoded&gt;". With a null map, only
		/// the cmd attribute is set.
		/// </summary>
		public string SendCmd(string cmd, IDMap par) {
			com.obrivia.ids.RD3Event evt = MainFrm.RD3AddEvent("shell", "");
			evt.SetAttribute("cmd", cmd);
			if (par != null) {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				IDArray keys = par.GetKeys();
				for (int i = 0; i < keys.Size(); i++) {
					IDVariant k = keys.get_Value(new IDVariant(i));
					IDVariant v = par.get_Value(k);
					sb.Append((sb.Length == 0 ? "" : "&") + k.stringValue() + "=" + IDL.Base64Encode(v.stringValue()));
				}
				evt.SetAttribute("params", sb.ToString());
			}
			// Always returns an empty string, because any answer from the shell arrives later
			// through RD3Reply.
			return "";
		}
		
        /// <summary>
        /// par1 names the command being answered. For GETCONTACTS, par3 carries the payload, which
        /// is either an XML contact list or a plain error text. Replies to any other command are
        /// ignored.
        /// </summary>
        internal void RD3Reply(XMLNode node) {
            string par1 = node.GetAttribute("par1");
            string par2 = node.GetAttribute("par2");
            string par3 = node.GetAttribute("par3");
            if (par1.Equals("GETCONTACTS")) {
                GetContactsReply(par3);
            }
        }

		/// <summary>
		/// Checks if the application is running inside the Native Shell
		/// </summary>
		/// <returns>True if we are inside the shell</returns>
		public bool IsInsideShell() {
			// A false flag from RD3Init is overridden when the User-Agent contains "CaravelShell".
			// A true flag is returned without checking the header.
			if (!iIsInsideShell) { // it could be a Caravel 1 -> then does not know about controller
				if (MainFrm != null && MainFrm.Request != null) {
					String ua = MainFrm.Request.Headers["User-Agent"];
					if (ua != null && ua.IndexOf("CaravelShell") != -1)
						return true;
				}
			}
			return iIsInsideShell;
		}
		
		public IDVariant IsInsideCaravel() {
			return iIsInsideCaravel;
		}

		public IDVariant Version() {
			return iVersion;
		}

		public bool HasCamera() {
			return iHasCamera;
		}

		public IDVariant DeviceID() {
			return iDeviceID;
		}

		public IDVariant DeviceName() {
			return iDeviceName;
		}

		public IDVariant DeviceIP() {
			return iDeviceIP;
		}

		public IDVariant SynchServer() {
			return iSynchServer;
		}

        /// <summary>
        /// Returns a fixed value without querying the device. BatteryLevel and BatteryStatus below
        /// do the same.
        /// </summary>
        public IDVariant NetworkStatus() {
            return new IDVariant(2L);
        }

        /// <summary>
        /// Returns an empty IDVariant straight away, since the picture is not delivered through
        /// this call. Outside the shell, nothing is sent.
        /// </summary>
        public IDVariant TakePicture(IDVariant FileName, IDVariant Quality, IDVariant Width, IDVariant Height, bool CameraRoll) {
            if (IsInsideShell()) {
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("NAME"), FileName);
                m.set_Value(new IDVariant("QUALITY"), Quality);
                m.set_Value(new IDVariant("WIDTH"), Width);
                m.set_Value(new IDVariant("HEIGHT"), Height);
                m.set_Value(new IDVariant("CAMERAROLL"), CameraRoll ? IDVariant.TRUE : IDVariant.FALSE);
                // Requires a current HTTP session. The session id is sent in the form
                // "ASP.NET_SessionId=<id>".
                m.set_Value(new IDVariant("SESSIONID"), new IDVariant("ASP.NET_SessionId=" + HttpContext.Current.Session.SessionID));
                SendCmd("TAKEPICT", m);
            }
            return new IDVariant();
		}

		public IDVariant RecStart(IDVariant FileName) {
            if (IsInsideShell()) {
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("NAME"), FileName);
                SendCmd("RECSTART", m);
            }
            return new IDVariant();
		}

		public IDVariant RecStop() {
            if (IsInsideShell())
                SendCmd("RECSTOP");
            return new IDVariant();
		}

		/// <summary>
		/// Only a Blob of type 6 is played. Any other type returns at once, even inside the shell.
		/// </summary>
		public IDVariant PlayStart(IDVariant Blob) {
			if (Blob.Type != 6)
				return new IDVariant();

            if (IsInsideShell()) {
                // skip the initial 16 bytes, since we don't need to give the JL information about it
                byte[] data = (byte[])Blob.Value;
                // The blob must hold at least 16 bytes. Only the bytes after the first 16 are
                // Base64-encoded into DATA, so a 100-byte blob sends 84 bytes.
                byte[] out_data = new byte[data.Length - 16];
                Array.Copy(data, 16, out_data, 0, data.Length - 16);
                
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("DATA"), new IDVariant(System.Convert.ToBase64String(out_data)));
                SendCmd("PLAYSTART", m);
			}
			return new IDVariant();
		}

		public IDVariant PlayStop() {
            if (IsInsideShell())
                SendCmd("PLAYSTOP");
            return new IDVariant();
		}

		public void PhoneCall(IDVariant Number) {
            if (IsInsideShell()) {
				IDMap m = new IDMap();
				m.set_Value(new IDVariant("NUM"), Number);
                SendCmd("PHONECALL", m);
            }
		}

		public void PhoneSMS(IDVariant Numbers, IDVariant Text) {
            if (IsInsideShell()) {
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("NUM"), Numbers);
                m.set_Value(new IDVariant("TXT"), Text);
                SendCmd("PHONESMS", m);
            }
		}

        public void DenyOrientation(IDVariant Orient) {
			if (IsInsideShell()) {
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("OR"), Orient);
                SendCmd("DENYOR", m);
			}
        }

        public IDVariant BatteryLevel() {
            return new IDVariant(0L);
        }

        public IDVariant BatteryStatus() {
            return new IDVariant(0L);
        }
//------------------------------------------------------------------------
		/*
		 * D E F A U L T   I M P L E M E N T A T I O N
		 */
		public bool IsServerReachable(IDVariant Url, IDVariant Timeout) {
            // Returns true without using Url or Timeout.
            return true;
		}

		public void CanStandBy(bool Enabled) {
			if (IsInsideShell()) {
				IDMap m = new IDMap();
				// The flag travels as the text "-1" for true and "0" for false.
				m.set_Value(new IDVariant("ENABLED"), new IDVariant(Enabled ? "-1" : "0"));
				SendCmd("CANSTANDBY", m);
			}
		}

        /// <summary>
        /// Throws whether or not the app is inside the shell. The other file, cache, album and
        /// photo methods below behave the same way.
        /// </summary>
        public void GetFile(IDVariant Url, IDVariant FileName, bool Async, IDVariant Timeout) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public void PutFile(IDVariant FileName, IDVariant Url, bool Async) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public void BackupFile(IDVariant FileName, bool Backup) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public void OpenFileIn(IDVariant FileName) {
            throw new Exception("Not supported outside the Native Shell");
		}

		/// <summary>
		/// Unlike most command methods here, which do nothing outside the shell, this one throws
		/// there.
		/// </summary>
		public void ScanBarcode(IDVariant Types, bool UseShutter) {
            if (IsInsideShell()) {
                IDMap m = new IDMap();
                m.set_Value(new IDVariant("TYPES"), new IDVariant(Types));
                m.set_Value(new IDVariant("USESHUTTER"), new IDVariant(UseShutter));
                SendCmd("SCANBARCODE", m);
			} else {
                 throw new Exception("Not supported outside the Native Shell");
            }
		}

        public void ClearCache(IDArray FileList) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetAlbumCount() {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetAlbumID(IDVariant Index) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetPhotoCount(IDVariant IDAlbum) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetPhotoID(IDVariant IDAlbum, IDVariant Index) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetPhotoDateTime(IDVariant IDAlbum, IDVariant IDPhoto) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetPhotoThumbnail(com.obrivia.ids.WebEntryPoint MainFrm, IDVariant IDAlbum, IDVariant IDPhoto, IDVariant Path) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetPhoto(com.obrivia.ids.WebEntryPoint MainFrm, IDVariant IDAlbum, IDVariant IDPhoto, IDVariant Path, IDVariant Quality, IDVariant Width, IDVariant Height) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant PutPhoto(IDVariant Filename) {
            throw new Exception("Not supported outside the Native Shell");
		}

        public IDVariant GetDNID() {
            return iDNID;
		}

        /// <summary>
        /// Interface with native shell functions
        /// </summary>
        /// <param name="Permission">
        /// PHONE
        /// STOCK
        /// LOCATION
        /// CAMERA
        /// </param>
        /// <param name="Explanation">
        /// PHONE:
        /// "Caravel wants to use your phone. This may toll you if a connection is opened - i.e. a number is dialled"
        /// STOCK:
        /// "Caravel wants to use your Google account to sync your Calendar, Contacts and Notepad"
        /// LOCATION:
        /// "Caravel wants to access your position, in order to provide you location information to your forms"
        /// CAMERA:
        /// "Caravel wants to use your camera, to take pictures and videos to use in your forms"
        /// </param>
        public IDVariant CheckPermission(IDVariant Permission, IDVariant Explanation) {
            // The command is sent only when the app is inside the shell and BrowserInfo returns 7
            // or 8. In every case the method returns an empty IDVariant.
            bool isIOS = (MainFrm.BrowserInfo() == 7) || (MainFrm.BrowserInfo() == 8);
            if (IsInsideShell()) {
                if (isIOS) {
                    IDMap m = new IDMap();
                    m.set_Value(new IDVariant("PERMISSION"), Permission);
                    m.set_Value(new IDVariant("EXPLANATION"), Explanation);
                    SendCmd("CHECKPERMISSION", m);
                }
            }
            return new IDVariant();
        }

        /// <summary>
        /// Holds the state of the contacts exchange. Null means no request is pending, and an empty
        /// array means a request was sent but no reply has arrived. One element holds either an
        /// error text or the parsed contacts array.
        /// </summary>
        private IDArray ContactsReply;
        /// <summary>
        /// Get Contacts list from device
        /// </summary>
        public IDArray GetContacts() {
            // The first call sends GETCONTACTS and returns null. The caller must call again after
            // the reply arrives. Outside the shell, nothing is sent, and the call keeps returning
            // null.
            if (ContactsReply == null) {
                if (IsInsideShell()) {
                   ContactsReply = new IDArray();
                    SendCmd("GETCONTACTS");
                }
                return null;
            }
            // Still waiting for the shell, so the method returns null and keeps the pending state.
            if (ContactsReply.Size() == 0)
                return null;
            else if (ContactsReply.Size() == 1 && ContactsReply.get_Value(new IDVariant(0)).Type == 5) {
                // A single element of type 5 is the error text stored by GetContactsReply. The
                // state is cleared before throwing, so the next call starts a new request.
                IDVariant err = ContactsReply.get_Value(new IDVariant(0));
                ContactsReply = null;
                throw new Exception(err.stringValue());
            }
            // Takes the parsed contacts and resets the state, so each reply is returned only once.
            IDArray reply = (IDArray)ContactsReply.get_Object(new IDVariant(0));
            ContactsReply = null;
            return reply;
        }

        /// <summary>
        /// The shell replies about the Contacts, with an XML
        /// </summary>
        /// <param name="sxml"></param>
        public void GetContactsReply(string sxml) {
            // Replies that arrive when no request is pending are dropped.
            if (ContactsReply == null) return;
            // A payload that does not start with "<" is treated as an error message. GetContacts
            // then throws it.
            if (!sxml.StartsWith("<")) {
                ContactsReply.add_Value(new IDVariant(sxml));
                return;
            }
            // Drops anything stored earlier, so the parsed array ends up as the only element.
            if (ContactsReply.Size() != 0)
                ContactsReply.Clear();
            IDArray contacts = new IDArray();
            XMLDoc xml = new XMLDoc();
            xml.LoadFromString(sxml);
            XMLNode nRoot = null;
            // Skips leading nodes until the first node whose Type() is 1. That node is the root,
            // and each of its children is one contact.
            while (xml.HasNextNode()) {
                XMLNode n = xml.GetNextNode();
                if (n.Type() == 1) {
                    nRoot = n;
                    break;
                }
            }
            while (nRoot.HasNextNode()) {
                XMLNode nContact = nRoot.GetNextNode();
                Contact c = new Contact();
                // The contact is added before its fields are filled in. The array holds the same
                // object, so the later assignments still show up in it.
                contacts.add_Object(c);
                c.FirstName = new IDVariant(nContact.GetAttribute("FIRSTNAME"));
                if (c.FirstName.Type == 5 && c.FirstName.stringValue().Length == 0)
                    c.FirstName = new IDVariant();
                c.LastName = new IDVariant(nContact.GetAttribute("LASTNAME"));
                if (c.LastName.Type == 5 && c.LastName.stringValue().Length == 0)
                    c.LastName = new IDVariant();
                c.Company = new IDVariant(nContact.GetAttribute("COMPANY"));
                if (c.Company.Type == 5 && c.Company.stringValue().Length == 0)
                    c.Company = new IDVariant();
                c.Birthday = new IDVariant(nContact.GetAttribute("BIRTHDAY"));
                if (c.Birthday.Type == 5 && c.Birthday.stringValue().Length == 0)
                    c.Birthday = new IDVariant();
                else
                    c.Birthday.changeType(3);
                c.Note = new IDVariant(nContact.GetAttribute("NOTE"));
                if (c.Note.Type == 5 && c.Note.stringValue().Length == 0)
                    c.Note = new IDVariant();
                while (nContact.HasNextNode()) {
                    XMLNode el = nContact.GetNextNode();
                    // Only children named Phones, Emails and Addresses are read, and any other
                    // child is skipped. A contact without one of these children keeps that map
                    // null.
                    if (el.Name().Equals("Phones")) {
                        c.Phones = new IDMap();
                        while (el.HasNextNode()) {
                            XMLNode elph = el.GetNextNode();
                            IDVariant label = new IDVariant(elph.GetAttribute("LABEL"));
                            IDVariant num = new IDVariant(elph.GetAttribute("NUMBER"));
                            // A repeated label gets the first free suffix from 1 to 9. For
                            // example, three "home" entries become "home", "home1" and "home2". If
                            // "home1" through "home9" are all taken, the entry is stored under the
                            // original label again.
                            if (c.Phones.ContainsKey(label)) {
                                for (int i = 1; i < 10; i++) {
                                    string nlabel = label.stringValue() + i.ToString();
                                    if (!c.Phones.ContainsKey(new IDVariant(nlabel))) {
                                        label = new IDVariant(nlabel);
                                        break;
                                    }
                                }
                            }
                            c.Phones.set_Value(label, num);
                        }
                    } else if (el.Name().Equals("Emails")) {
                        c.EMails = new IDMap();
                        while (el.HasNextNode()) {
                            XMLNode elem = el.GetNextNode();
                            IDVariant label = new IDVariant(elem.GetAttribute("LABEL"));
                            IDVariant email = new IDVariant(elem.GetAttribute("EMAIL"));
                            // Emails use the same suffixing of repeated labels as phones.
                            if (c.EMails.ContainsKey(label)) {
                                for (int i = 1; i < 10; i++) {
                                    string nlabel = label.stringValue() + i.ToString();
                                    if (!c.EMails.ContainsKey(new IDVariant(nlabel))) {
                                        label = new IDVariant(nlabel);
                                        break;
                                    }
                                }
                            }
                            c.EMails.set_Value(label, email);
                        }
                    } else if (el.Name().Equals("Addresses")) {
                        c.Addresses = new IDMap();
                        while (el.HasNextNode()) {
                            XMLNode eladr = el.GetNextNode();
                            IDVariant label = new IDVariant(eladr.GetAttribute("LABEL"));
                            ContactAddress adr = new ContactAddress();
                            adr.Street = new IDVariant(eladr.GetAttribute("STREET"));
                            if (adr.Street.Type == 5 && adr.Street.stringValue().Length == 0)
                                adr.Street = new IDVariant();
                            adr.City = new IDVariant(eladr.GetAttribute("CITY"));
                            if (adr.City.Type == 5 && adr.City.stringValue().Length == 0)
                                adr.City = new IDVariant();
                            adr.State = new IDVariant(eladr.GetAttribute("STATE"));
                            if (adr.State.Type == 5 && adr.State.stringValue().Length == 0)
                                adr.State = new IDVariant();
                            adr.ZIP = new IDVariant(eladr.GetAttribute("ZIP"));
                            if (adr.ZIP.Type == 5 && adr.ZIP.stringValue().Length == 0)
                                adr.ZIP = new IDVariant();
                            adr.Country = new IDVariant(eladr.GetAttribute("COUNTRY"));
                            if (adr.Country.Type == 5 && adr.Country.stringValue().Length == 0)
                                adr.Country = new IDVariant();
                            // Addresses use the same suffixing of repeated labels, but they store
                            // a ContactAddress object instead of a plain value.
                            if (c.Addresses.ContainsKey(label)) {
                                for (int i = 1; i < 10; i++) {
                                    string nlabel = label.stringValue() + i.ToString();
                                    if (!c.Addresses.ContainsKey(new IDVariant(nlabel))) {
                                        label = new IDVariant(nlabel);
                                        break;
                                    }
                                }
                            }
                            c.Addresses.set_Object(label, adr);
                        }
                    }
                }
            }
            // Becomes the single element that GetContacts casts and returns.
            ContactsReply.add_Object(contacts);
        }
		
		/// <summary>
		/// One parsed contact. Empty text attributes are stored as default IDVariants. The three
		/// maps are null when the XML had no matching child element.
		/// </summary>
		public class Contact {
			public IDVariant FirstName;
			public IDVariant LastName;
			public IDVariant Company;
			public IDVariant Birthday;
			public IDVariant Note;
			internal IDMap Phones;
			internal IDMap EMails;
			internal IDMap Addresses;
			public IDMap GetPhones() { return Phones; }
			public IDMap GetEmail() { return EMails; }
			public IDMap GetAddresses() { return Addresses; }
		}
		
		/// <summary>
		/// One address from an Addresses element, stored in a contact's Addresses map under its
		/// label. Empty fields are default IDVariants.
		/// </summary>
		public class ContactAddress {
			public IDVariant Street;
			public IDVariant City;
			public IDVariant State;
			public IDVariant ZIP;
			public IDVariant Country;
		}
    }
}
