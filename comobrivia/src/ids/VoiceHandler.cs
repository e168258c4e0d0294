/*
 * Turns spoken text into application commands and reports the voice state back to the client. Init
 * loads two XML files: a per-language file of filler tokens, spoken punctuation and recognizer
 * settings, and a project index of objects whose names, descriptions and titles become weighted
 * words. HandleVoice receives the client's request. For a text command it raises the VOICE command
 * and then calls Matching, which normalises and tokenises the phrase, scores it with each
 * recognizer and runs the best one. The static helpers let recognizers match word lists against
 * panel records and parameter names. The listening, response and say values are tracked as change
 * bits, and RD3RenderDifferences writes only the changed ones into the outgoing XML.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace com.obrivia.ids
{
    /// <summary>
    /// Holds one application's voice state: the filler-word list, spoken punctuation, the object
    /// index read from prjVoice.xml and the command recognizers. MainFrm must be set before Init or
    /// Matching is called.
    /// </summary>
    [Serializable]
    public class VoiceHandler
    {

        /// <summary>
        /// Object type codes. They are compared with the numeric type read from prjVoice.xml and
        /// with the type argument of FindOnScreen and the Find* lookups.
        /// </summary>
        public const int OT_FORM = 0x210000;
        public const int OT_PANEL = 0x280000;
        public const int OT_CMD = 0x230000;
        public const int OT_CMDSET = 0x220000;
        public const int OT_PROC = 0x130000;
        public const int OT_FUNCTION = 0x8000000;
        public const int OT_PFIELD = 0x290000;
        public const int OT_PAGES = 0x2a0000;
        public const int OT_PARAM = 0x150000;
        public const int OT_BOOK = 0x110000;

        /// <summary>
        /// Filler words read from the LanguageTokens node of the language file, stored trimmed and
        /// lower case with LanguageToken set. Matching and IsLanguageToken use them to flag words
        /// that take no part in scoring.
        /// </summary>
        private List<VoiceWord> LanguageTokens = new List<VoiceWord>();
        /// <summary>
        /// Spoken punctuation entries in file order. Matching replaces each spoken description with
        /// its symbol in that same order.
        /// </summary>
        private List<VoicePunctuation> Punct = new List<VoicePunctuation>();
        public WebEntryPoint MainFrm;
        /// <summary>
        /// Index objects keyed by GUID, filled by LoadXml. Hashtable.Add throws if two objects
        /// share a GUID.
        /// </summary>
        private Hashtable objMap = new Hashtable();
        /// <summary>
        /// Recognizers in the order Init adds them. ReadCommandXML hands them their settings by
        /// this index, and Matching keeps the earlier one when two scores tie.
        /// </summary>
        private List<VoiceCommandRecognizer> ComRecList = new List<VoiceCommandRecognizer>(3);


        /// <summary>
        /// The listening, response and say values are sent to the client by SetRD3Property under
        /// the attributes lst, rsp and say.
        /// </summary>
        public bool iListening = false;
        /// /////// External Properties ////////
        public String iResponse = "";
        public String iSay = "";
        public bool iCanSpeak = true;
        /////////////////////////////////////////
        public bool Skip = false;

        /// <summary>
        /// Set to true by HandleVoice and Matching. No code in this class sets it back to false.
        /// </summary>
        internal bool VoiceCommandExecuted = false;

        public VoiceHandler(WebEntryPoint p)
        {
            MainFrm = p;
        }

        /// <summary>
        /// Does nothing unless voice is enabled in the application parameters. Both XML reads share
        /// one try block, so if the language file fails the project index is not loaded either, and
        /// the error is only logged.
        /// </summary>
        public void Init()
        {
            if (MainFrm.ParamsObj().EnableVoice)
            {
                // The navigator must be added before the action recognizer. ReadCommandXML gives
                // the first CommandRecognizer node to index 0, and Matching favours the lower
                // index on ties.
                VoiceCommandRecognizer VoiceRecNav = new VoiceRecognizerNavigator();
                ComRecList.Add(VoiceRecNav);
                VoiceCommandRecognizer VoiceRecAct = new VoiceRecognizerAction();
                ComRecList.Add(VoiceRecAct);
                try
                {
                    // The language code picks the file, so an application language "IT" reads
                    // DB/voice_it.xml under RealPath.
                    String lan = MainFrm.GetAppLanguage().ToLower();
                    ReadCommandXML(MainFrm.RealPath + "/DB/" + "voice_" + lan + ".xml");
                    LoadXml(MainFrm.RealPath + "/DB/prjVoice.xml");
                
                } catch (Exception e)
                {
                    MainFrm.DTTObj.AddException("", "VoiceHandler.Init","Exception while reading XML language file", e);
                }
            }
        }

        public bool Listening()
        {
            return iListening;
        }

        /// <summary>
        /// Flags the property for the next differences render only when the value really changes,
        /// so setting the same value twice sends nothing.
        /// </summary>
        public void set_Listening(bool newValue)
        {
            if (newValue != iListening)
            {
                iListening = newValue;
                RD3Change(0);
            }
        }
        public bool CanSpeak()
        {
            return iCanSpeak;
        }
        public void set_CanSpeak(bool newValue)
        {
            iCanSpeak = newValue;
        }
        /// <summary>
        /// Always flags the response, even when it equals the previous one, so the client receives
        /// it again.
        /// </summary>
        public void SetResponse(String resp)
        {
            iResponse = resp;
            RD3Change(1);
        }
        /// <summary>
        /// When speaking is disabled the text is dropped: iSay keeps its old value and nothing is
        /// flagged.
        /// </summary>
        public void Say(String txt)
        {
            if (iCanSpeak)
            {
                iSay = txt;
		        RD3Change(2);
            }
        }

        /// <summary>
        /// Handles a client voice request whose par1 attribute picks the action. "lst" sets
        /// listening from par2 ("1" means on). "txt" runs par2 as a spoken command. Any other value
        /// does nothing. The result is always true.
        /// </summary>
        public bool HandleVoice(XMLNode node)
        {
            VoiceCommandExecuted = true;
            String att1 = node.GetAttribute("par1");
            String att2 = node.GetAttribute("par2");

            if (att1.Equals("lst"))
            {
                // Assigns the field directly, so unlike set_Listening this does not flag the
                // property for the next differences render.
                iListening = att2.Equals("1");
            } else if (att1.Equals("txt"))
            {
                // Skip is cleared before the VOICE command is raised so that a handler of that
                // command can set it to true and stop the built-in matching. The spoken text
                // reaches the handler through UrlParams["text"].
                Skip = false;
                MainFrm.UrlParams["text"] = att2;
                MainFrm.OnCommand(new IDVariant("VOICE"));
                if (!Skip)
                {
                    String voiceuser = Matching(att2);
                    if (voiceuser.Length > 0)
                    {
                        SetResponse(voiceuser);
                    }
                    // Called even when Matching returned an empty string. Only a non-empty result
                    // replaces the response shown to the user.
                    Say(voiceuser);
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the language file. LanguageTokens holds a comma-separated filler list.
        /// Punctuation holds entries with a type attribute and Desc and Symbol children. The first
        /// CommandRecognizer node and every sibling after it are handed to the recognizers in
        /// order.
        /// </summary>
        private void ReadCommandXML(String filePath)
        {
            StreamReader sr = new StreamReader(filePath, Encoding.Default);
            String s = "";
            String line = sr.ReadLine();
            while (line != null)
            {
                // Lines are joined with no separator, so a word split across two lines of the file
                // becomes one word.
                s += line;
                line = sr.ReadLine();
            }
            sr.Close();
            XMLDoc Doc = new XMLDoc();
            if (Doc.LoadFromString(s, -1))
            {
                XMLNode RNode = Doc.GetRootNode();
                if (RNode != null)
                {
                    while (RNode.HasNextNode())
                    {
                        XMLNode CNode = RNode.GetNextNode();

                        // For example, the value "il, la , Di" yields the tokens "il", "la" and
                        // "di" after trimming and lower-casing.
                        if (CNode != null && CNode.Name().Equals("LanguageTokens"))
                        {
                            string tokens = CNode.Value();

                            StringTokenizer st = new StringTokenizer();
                            st.setString(new IDVariant(tokens), new IDVariant(","));
                            while (st.hasNext())
                            {
                                String word = st.next().stringValue();

                                word = word.Trim().ToLower();
                                VoiceWord vw = new VoiceWord(word);
                                vw.LanguageToken = true;
                                LanguageTokens.Add(vw);
                            }
                        }
                        else if (CNode != null && CNode.Name().Equals("Punctuation"))
                        {
                            while (CNode.HasNextNode())
                            {
                                VoicePunctuation vp = new VoicePunctuation();
                                XMLNode node = CNode.GetNextNode();
                                // Any type other than "single", including a missing attribute, is
                                // treated as DOUBLE, meaning a paired symbol.
                                if (node.GetAttribute("type").Equals("single"))
                                {
                                    vp.Type = VoicePunctuation.SINGLE;
                                } else
                                {
                                    vp.Type = VoicePunctuation.DOUBLE;
                                }
                                while (node.HasNextNode())
                                {
                                    XMLNode nnode = node.GetNextNode();
                                    if (nnode.Name().Equals("Desc"))
                                    {
                                        vp.Description = nnode.Value();
                                    }
                                    else if (nnode.Name().Equals("Symbol"))
                                    {
                                        vp.Symbol = nnode.Value();
                                    }
                                }
                                Punct.Add(vp);
                            }
                        } else if (CNode != null && CNode.Name().Equals("CommandRecognizer"))
                        {
                            // This inner loop uses up the rest of the root's children. Each
                            // following sibling, whatever its name, is passed to the next
                            // recognizer: the first to ComRecList[0], the second to ComRecList[1],
                            // and so on.
                            int i = 0;
                            while (CNode != null)
                            {
                                VoiceCommandRecognizer VCR = ComRecList[i];
                                VCR.Init(CNode);
                                i++;
                                CNode = RNode.GetNextNode();
                            }
                        }
                    }
                }
            }
        }
			
        /// <summary>
        /// Reads the project index. Each child of the root is one object, with children guid, name,
        /// description, title, type, parentguid and customdata matched by name without regard to
        /// case. The words of name, description and title are collected into obj.Words with counts
        /// and weights, and each object is linked under its parent.
        /// </summary>
        private void LoadXml(String filePath)
	 {
        XMLDoc Doc = new XMLDoc();
        XMLNode RNode = null;
        Doc.Load(filePath);

        if (Doc.HasNextNode())
        {
            RNode = Doc.GetNextNode();
				// Skips a leading node named "xml" so that RNode becomes the real root.
				if (RNode.Name().Equals("xml"))
				{
					RNode = Doc.GetNextNode();
				}
				while (RNode.HasNextNode())
				{
					VoiceIndeObj obj = new VoiceIndeObj();
					XMLNode node = RNode.GetNextNode();
					String description = "";
					String title = "";

					while (node.HasNextNode())
					{
						XMLNode node2 = node.GetNextNode();
                        if (String.Compare(node2.Name(), "guid",true) == 0 )
                        {
                            obj.GUID = node2.Value();
                        }
                        else if (String.Compare(node2.Name(), "name",true) == 0 )
                        {
                            obj.Name =node2.Value();
                        }
                        else if (String.Compare(node2.Name(), "description",true) == 0 )
                        {
                            description = node2.Value();
                        }
                        else if (String.Compare(node2.Name(), "title",true) == 0 )
                        {
							title = node2.Value();
                        }
                        else if (String.Compare(node2.Name(), "type",true) == 0 )
                        {
                            obj.Type = Convert.ToInt32(node2.Value());
                        }
                        else if (String.Compare(node2.Name(), "parentguid",true) == 0 )
                        {
                            obj.ParentGuid = node2.Value();
                        }
                        else if (String.Compare(node2.Name(), "customdata",true) == 0 )
                        {
                            obj.CustomData = node2.Value();
                        }
                        
					}
					// The object is registered before its words are built. Its parent link below
					// only works if the parent appeared earlier in the file, because objMap is
					// looked up at that moment.
					objMap.Add(obj.GUID, obj);
					// The index i below stands for the source of a word: 0 is the name, 1 the
					// description, 2 the title.
					String[] strings = new String[] { obj.Name, description, title };
					for (int i = 0; i < strings.Length; i++)
					{
						if (strings[i] != null)
						{

                            StringTokenizer st = new StringTokenizer();
                            st.setString(new IDVariant(strings[i]), new IDVariant(" "));
                            while (st.hasNext())
                            {
                                String word= st.next().stringValue();
                                word = word.Replace("\\p{Punct}", "");
                                VoiceWord vword = null;
                                foreach (VoiceWord w in obj.Words)
                                {
                                    if (w.Word.ToLower().Equals(word.ToLower()))
                                    {
                                        vword = w;
                                        break;
                                    }
                                }
                                if (vword == null)
                                {
                                    VoiceWord w = new VoiceWord();
                                    w.Word = word;
                                    w.LanguageToken = IsLanguageToken(w);
                                    w.Occurrences = 1;
                                    if (!w.LanguageToken)
                                    {
                                        // The weight of a new word depends on where it first
                                        // appears. Title words get 1, description words get 0, and
                                        // name words get 1 only when the object has no title. For
                                        // example, name "Customer list" with title "Customers"
                                        // gives "Customer" and "list" weight 0 and "Customers"
                                        // weight 1. Filler words keep the default weight.
                                        switch (i)
                                        {
                                            case 0:
                                                if (title != null)
                                                {
                                                    // title starts as "" and is only ever assigned node
                                                    // values, so this test decides the weight by the
                                                    // title being empty.
                                                    w.Weight = title.Length == 0 ? 1 : 0;
                                                }
                                                break;
                                            case 1:
                                                w.Weight = 0;
                                                break;
                                            case 2:
                                                w.Weight = 1;
                                                break;
						
                                        }
                                    }
                                    obj.Words.Add(w);
                                }
                                else
                                {
                                    // A repeated word, compared without case, only raises its
                                    // count. Its weight can go up to 1 (from a title, or from a
                                    // name when there is no title) but never goes back down.
                                    vword.Occurrences = vword.Occurrences + 1;
                                    if (!vword.LanguageToken)
                                    {
                                        switch (i)
                                        {
                                            case 0:
                                                if (title.Length == 0)
                                                {
                                                    vword.Weight = 1;
                                                }
                                                break;
                                            case 2:
                                                vword.Weight = 1;
                                                break;
						
                                        }
                                    }
                                }
                            }
						}
					}
					// Objects with no parent, or whose parent comes later in the file, stay
					// unlinked.
					VoiceIndeObj indeObj = (VoiceIndeObj) objMap[obj.ParentGuid];
					if (indeObj != null)
					{
						indeObj.Children.Add(obj);
					}
				}
			}
		}

        /// <summary>
        /// Normalises the spoken phrase, tokenises it and asks each recognizer for a score. The
        /// best recognizer runs only if its score is at least 0.4. In every other case the "not
        /// understood" constant is returned.
        /// </summary>
        public String Matching(String command)
        {
		
			VoiceCommandExecuted = true;
			MainFrm.DTTObj.AddMsg(4, "", 1000, "VoiceHandler.Matching","User command is \"" + command + "\"");
			MainFrm.DTTObj.SetRequestName("Voice Command", command, 50);
			
			// Empty input is answered at once, before any recognizer is asked.
			if (command.Length <= 0)
			{
                return MainFrm.RTCObj.GetConst("B8F316D0-A8C1-408e-978A-B097F9D9DECA", "Mi dispiace, non ho capito.", false);
			}    
			List<VoiceWord> commandTokens = new List<VoiceWord>();

			//replace apostrophe with space
            command = command.Replace("\'", " ");
			
            // Open or closed state of each paired symbol, keyed by the symbol itself, so two
            // entries with the same symbol share one state.
            Hashtable map = new Hashtable();
			foreach (VoicePunctuation vp in Punct)
			{
                String desc = " " + vp.Description + " ";
                int pos= command.IndexOf(desc);
                while (pos > -1 )
				{
					String symbol = vp.Symbol;
                    // A single symbol is replaced everywhere at once. With description "comma" and
                    // symbol ",", "a comma b" becomes "a, b". The "@" symbol skips this branch and
                    // is handled by the paired logic below, so it is glued to the next word.
                    if (vp.Type == VoicePunctuation.SINGLE && !symbol.Equals("@"))
					{
                        command = command.Replace(desc, symbol + " ");
                        break;
                    }
                    // Opening occurrence: the space before the description is kept and the
                    // description and the space after it are replaced by the symbol, so the symbol
                    // sticks to the next word. With desc " quote " and symbol '"', "say quote
                    // hello quote now" becomes 'say "hello quote now' and the state becomes LEFT.
                    if (map[symbol] == null || ((int)map[symbol] == VoicePunctuation.RIGHT))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(command.Substring(0, pos + 1));
                        int posn = command.IndexOf(" ", (pos + 1));
                        sb.Append(symbol);
                        sb.Append(command.Substring(posn + 1));
                        command = sb.ToString();
                        map[symbol] = VoicePunctuation.LEFT;
                    }
                    else if (map[symbol] != null && ((int)map[symbol] == VoicePunctuation.LEFT))
                    {
                        // Closing occurrence: the space before the description is dropped and the
                        // symbol sticks to the previous word. Continuing the example, 'say "hello
                        // quote now' becomes 'say "hello" now' and the state returns to RIGHT.
                        StringBuilder sb = new StringBuilder();
                        sb.Append(command.Substring(0, pos));
                        int posn = command.IndexOf(" ", (pos + 1));
                        sb.Append(symbol);
                        sb.Append(command.Substring(posn));
                        command = sb.ToString();
                        map[symbol] = VoicePunctuation.RIGHT;
                    }
                    // The search resumes at the rewritten position. An occurrence at the very end
                    // of the phrase has no trailing space, so it does not match desc.
                    pos = command.IndexOf(desc, pos);
                }


			}

			// Joins digits separated by single spaces, so "1 2 3" becomes "12 3" and then "123".
			// The loop bound is recomputed after each removal as the string shrinks.
			for (int i = 0; i < command.Length - 2; i++)
			{
                if (Char.IsNumber(command[i]))
                {
                    if (command[i + 1].Equals(' ') && Char.IsNumber(command[i + 2]))
					{
                        command = command.Remove(i + 1, 1);
                    }
				}
			}

            // Empty pieces from repeated spaces are dropped. Each remaining word is flagged as a
            // filler when it matches a language token, ignoring case under the current culture.
            StringTokenizer st = new StringTokenizer();
            st.setString(new IDVariant(command), new IDVariant(" "));
            while (st.hasNext())
            {
                VoiceWord w = new VoiceWord();
                String word = st.next().stringValue();

                if (word.Length > 0)
                {
                    w.Word = word.Replace("\\p{Punct}", "");
                    foreach (VoiceWord vw in LanguageTokens)
                    {
                        if (vw.Word.Equals(w.Word, StringComparison.CurrentCultureIgnoreCase))
                        {
                            MainFrm.DTTObj.AddParameter("", "", "language token", vw.Word);
                            w.LanguageToken = true;
                            break;
                        }
                    }

                    commandTokens.Add(w);
                }
            }

            float max = 0;
			
			VoiceCommandRecognizer bestVCR = null;

			// Only a score strictly greater than the current best replaces it. If every recognizer
			// scores 0 or less, bestVCR stays null and the "not recognized" path runs.
			for (int i = 0; i < ComRecList.Count; i++)
			{
				VoiceCommandRecognizer VCR = ComRecList[i];
                float tmp = VCR.EvaluateCommand(MainFrm, commandTokens);
                if (tmp > max)
                {
                    max = tmp;
                    bestVCR = VCR;
                }
			}

            if (bestVCR != null)
            {
                // A best score below 0.4, for example 0.35, is refused even though that recognizer
                // won.
                if (max < 0.4)
                {
                    MainFrm.DTTObj.AddMsg(4, "", 1001, "VoiceHandler.Matching", "Score too low");
                    MainFrm.DTTObj.AddParameter("", "", "Score: ", max);
                    return MainFrm.RTCObj.GetConst("B8F316D0-A8C1-408e-978A-B097F9D9DECA", "Mi dispiace, non ho capito.", false);
                }
                return bestVCR.ExecuteCommand(MainFrm);
            }
            MainFrm.DTTObj.AddMsg(4, "", 1002, "VoiceHandler.Matching", "Command not recognized");
            return MainFrm.RTCObj.GetConst("B8F316D0-A8C1-408e-978A-B097F9D9DECA", "Mi dispiace, non ho capito.", false);
		}


        /// <summary>
        /// Scans every indexed object instead of looking up the key, and returns the first whose
        /// GUID equals the argument, or null.
        /// </summary>
        public VoiceIndeObj FindIndeObjByGuid(String guid)
        {
		    foreach (VoiceIndeObj vo in objMap.Values)
		    {
			    if (vo.GUID.Equals(guid))
			    {
				    return vo;
			    }
		    }
            return null;
	    }

        /// <summary>
        /// Returns every indexed object with exactly this type code, in hashtable order, or an
        /// empty list.
        /// </summary>
        public List<VoiceIndeObj> FindIndeObjByType(int type)
        {
            List<VoiceIndeObj> list = new List<VoiceIndeObj>();
            foreach (VoiceIndeObj vo in objMap.Values)
            {
                if (vo.Type == type)
                {
                    list.Add(vo);
                }
            }
            return list;
        }

        /// <summary>
        /// Collects the frames of the active forms that are visible, not collapsed and exposed.
        /// Only OT_BOOK (book frames) and OT_PANEL (panel frames) are handled. Any other type code
        /// gives an empty list.
        /// </summary>
        public List<Object> FindOnScreen(int type)
        {
            List<Object> res = new List<Object>();

            List<WebForm> forms = GetActiveForms(MainFrm);

            foreach(WebForm wf in forms)
            {
                // Frame slot 0 is skipped, and the search starts at index 1.
                for(int i=1; i<wf.Frames.Length; i++)
                {
                    WebFrame frame = wf.Frames[i].Content;
                    if (frame != null && frame.Visible && !frame.Collapsed && frame.Exposed())
                    {
                        switch (type)
                        {
                            case OT_BOOK:
                                if (frame is OBook)
                                {
                                    res.Add(frame);
                                }
                                break;
                            case OT_PANEL:
                                if (frame is IDPanel)
                                {
                                    res.Add(frame);
                                }
                                break;
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the objects whose CustomData equals the argument exactly, case included.
        /// </summary>
        private List<VoiceIndeObj> FindInCustomData(String s)
        {
            List<VoiceIndeObj> list = new List<VoiceIndeObj>();
            foreach (VoiceIndeObj vo in objMap.Values)
            {
                if (vo.CustomData != null && vo.CustomData.Equals(s))
                {
                    list.Add(vo);
                }
            }
            return list;
        }

        /// <summary>
        /// Finds the panel record whose visible field values best cover the non-filler words of
        /// list. The score of a record is the number of distinct matched words divided by the
        /// number of non-filler words. The result is a two-element list: the 1-based record
        /// position (-1 if no record scored above 0) and that score. usedWords is replaced by the
        /// matched words of the winning record. The panel's position and selection are restored
        /// before returning.
        /// </summary>
        public static List<Object> FindField(IDPanel panel, List<VoiceWord> list, Hashtable usedWords)
        {
            int maxPos = -1;
            float max = 0;
            List<PField> fields = new List<PField>(panel.Fields);
            int oldPos = panel.ActualPosition();
            int oldAttR = panel.AttR;
            if (panel.IsShowingGrouping())
            {
                panel.set_SelectedRow(0);
            }
            panel.DisableNotification = true;
            // Pass 0 looks only at fields with flag 8192 set. Pass 1 looks at every eligible
            // field. The best score carries across passes, so pass 1 only wins if it does strictly
            // better.
            for (int i = 0; i < 2; i++)
            {
                int x = 1;
                int tot = panel.Queries[0].RecordCount();
                // Records are visited in a circle starting after the current one. With 5 records
                // and oldPos 3 the order is 4, 5, 1, 2, 3. With oldPos 5 it starts at 1.
                int actualPos = tot > 0 ? (oldPos % tot) + 1 : 1;
                while (x <= tot)
                {
                    panel.set_ActualPosition(actualPos);
                    List<VoiceWord> tokens = new List<VoiceWord>();
                    for (int j = 0; j < fields.Count; j++)
                    {
                        PField field = fields[j];
                        // Eligible fields have a panel index, a data type other than 10, are
                        // visible in the current row, and have no 65536 flag in their visual
                        // style.
                        if (field.IdxPanel >= 0 && field.DataType != 10 && field.IsVisible(panel.AttR, false) && (panel.VS.Flags(field.VisualStyle) & 65536) == 0)
                        {
                            if ((i != 0) || ((field.Flags & 8192) != 0))
                            {
                                List<VoiceWord> l = VoiceHandler.TokenizeString(field.bValues(panel.AttR).Value.stringValue().ToLower());
                                tokens.AddRange(l);
                            }
                        }
                    }
                    Hashtable usedWords2 = new Hashtable();
                    VoiceHandler.MatchWordList(tokens, list, usedWords2);
                    // For example, 2 matched words out of 3 non-filler command words gives about
                    // 0.67.
                    float val = (((float)usedWords2.Count / (float)VoiceHandler.NotLanguageTokens(list)));
                    if (val > max)
                    {
                        usedWords.Clear();
                        IEnumerator i1 = usedWords2.Keys.GetEnumerator();
                        IEnumerator i2 = usedWords2.Values.GetEnumerator();
                        while (i1.MoveNext() && i2.MoveNext())
                        {
                            usedWords.Add(i1.Current, i2.Current);
                        }
                        max = val;
                        maxPos = actualPos;
                    }
                    x++;
                    actualPos = (actualPos % tot) + 1;
                }
                // A perfect score in the first pass makes the second pass unnecessary.
                if (max == 1)
                {
                    break;
                }
            }
            // The position is set to oldPos minus the selected row before being set back to
            // oldPos. FocusPriority is reset between the two calls.
            panel.set_ActualPosition(oldPos - oldAttR);
            panel.Parent.FocusPriority = 0;
            panel.set_ActualPosition(oldPos);
            if (panel.IsShowingGrouping())
            {
                panel.set_SelectedRow(oldAttR);
            }
            panel.DisableNotification = false;
            List<Object> result = new List<Object>();
            result.Add(maxPos);
            result.Add(max);
            return result;
        }

        /// <summary>
        /// Same record scan as FindField, but a single pass over flag-8192 fields only. It returns
        /// the 1-based position of every record that matches at least one word, in the circular
        /// order described above.
        /// </summary>
        public static List<int> FindFieldsForSelection(IDPanel panel, List<VoiceWord> list, Hashtable usedWords)
        {
            List<int> fields2Select = new List<int>();
            List<PField> fields = new List<PField>(panel.Fields);
            int oldPos = panel.ActualPosition();
            int oldAttR = panel.AttR;
            if (panel.IsShowingGrouping())
            {
                panel.set_SelectedRow(0);
            }
            panel.DisableNotification = true;
            int x = 1;
            int tot = panel.Queries[0].RecordCount();
            int actualPos = tot > 0 ? (oldPos % tot) + 1 : 1;
            while (x <= tot)
            {
                panel.set_ActualPosition(actualPos);
                List<VoiceWord> tokens = new List<VoiceWord>();
                for (int j = 0; j < fields.Count; j++)
                {
                    PField field = fields[j];
                    if (field.IdxPanel >= 0 && field.DataType != 10 && field.IsVisible(panel.AttR, false)
                        && (panel.VS.Flags(field.VisualStyle) & 65536) == 0)
                    {
                        if ((field.Flags & 8192) != 0)
                        {
                            List<VoiceWord> l = VoiceHandler.TokenizeString(field.bValues(panel.AttR).Value.stringValue().ToLower());
                            tokens.AddRange(l);
                        }
                    }
                }
                Hashtable usedWords2 = new Hashtable();
                VoiceHandler.MatchWordList(tokens, list, usedWords2);
                if (usedWords2.Count > 0)
                {
                    fields2Select.Add(actualPos);

                    IEnumerator i1 = usedWords2.Keys.GetEnumerator();
                    IEnumerator i2 = usedWords2.Values.GetEnumerator();
                    while (i1.MoveNext() && i2.MoveNext())
                    {
                        // Matches are merged into usedWords instead of replacing them. A word
                        // found in several records keeps the weight from the last one.
                        usedWords[i1.Current] = i2.Current;
                    }
                }
                x++;
                actualPos = (actualPos % tot) + 1;
            }
            panel.set_ActualPosition(oldPos - oldAttR);
            panel.Parent.FocusPriority = 0;
            panel.set_ActualPosition(oldPos);
            if (panel.IsShowingGrouping())
            {
                panel.set_SelectedRow(oldAttR);
            }
            panel.DisableNotification = false;
            return fields2Select;
        }

        /// <summary>
        /// Returns objects of childrenType that have, anywhere in their ancestor chain, an object
        /// of parentType with GUID parentGuid. Grandchildren are included as well as direct
        /// children.
        /// </summary>
        public List<VoiceIndeObj> FindIndeObjChildren(String parentGuid, int parentType, int childrenType)
        {
            List<VoiceIndeObj> list = new List<VoiceIndeObj>();
            foreach (VoiceIndeObj vo in objMap.Values)
            {
                if (vo.Type == childrenType)
                {

                    //Find Parent
                    String g = vo.ParentGuid;
                    VoiceIndeObj obj = FindIndeObjByGuid(g);
                    // Climbs one ParentGuid at a time until the match is found or the chain ends
                    // at an unknown GUID.
                    while (obj != null)
                    {
                        if (obj.Type == parentType && String.Equals(obj.GUID, parentGuid))
                        {
                            list.Add(vo);
                            break;
                        }
                        obj = FindIndeObjByGuid(obj.ParentGuid);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Splits on spaces into new VoiceWord objects. The filler flag is not set here, and
        /// weights are left as VoiceWord creates them.
        /// </summary>
        public static List<VoiceWord> TokenizeString(String s)
        {
            List<VoiceWord> words = new List<VoiceWord>();
            StringTokenizer st = new StringTokenizer();
            st.setString(new IDVariant(s), new IDVariant(" "));
            while (st.hasNext())
            {
                String word = st.next().stringValue();
                word = word.Replace("\\p{Punct}", "");
                VoiceWord w = new VoiceWord();
                w.Word = word;
                words.Add(w);
            }
            return words;
        }

        /// <summary>
        /// Counts the words not flagged as fillers. This count is the denominator of FindField's
        /// score.
        /// </summary>
        public static int NotLanguageTokens(List<VoiceWord> list)
        {
            int counter = 0;
            foreach (VoiceWord vw in list)
            {
                if (!vw.LanguageToken)
                {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// True when isEqual gives a positive score against any loaded filler word.
        /// </summary>
        private bool IsLanguageToken(VoiceWord word)
        {
            foreach (VoiceWord w in LanguageTokens)
            {
                if (w.isEqual(word) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For every pair of non-filler words, one from words and one from unknownWords, that
        /// isEqual scores above 0, the unknown word is recorded in map with the known word's
        /// weight. Keys are therefore distinct unknown words, and a later match overwrites an
        /// earlier weight. A null map makes the call have no effect.
        /// </summary>
        public static void MatchWordList(List<VoiceWord> words, List<VoiceWord> unknownWords, Hashtable map)
        {
			float weight = 0;
            float d;
            foreach (VoiceWord kw in words)
            {
                if (!kw.LanguageToken)
                {
                    foreach (VoiceWord uw in unknownWords)
                    {
                        if (!uw.LanguageToken)
                        {
                            d = kw.isEqual(uw);
                            if (d > 0)
                            {
                                weight = kw.Weight;
                                if (map != null)
                                {
                                    map[uw.Word] = weight;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from unknownWords every non-filler word matched by any non-filler known word,
        /// and returns how many were removed. Fillers in unknownWords are never removed.
        /// </summary>
        public static int MatchDeleteWordList(List<VoiceWord> words, List<VoiceWord> unknownWords)
        {
            float d;
            int occ = 0;
            foreach (VoiceWord kw in words)
            {
                if (!kw.LanguageToken)
                {
                    int x = 0;
                    while (x < unknownWords.Count)
                    {
                        VoiceWord uw = unknownWords[x];
                        if (uw.LanguageToken)
                        {
                            x++;
                            continue;
                        }
                        d = kw.isEqual(uw);
                        if (d > 0)
                        {
                            // The index does not advance after a removal, because the next word
                            // has moved into slot x.
                            unknownWords.RemoveAt(x);
                            occ++;
                            continue;
                        }
                        else
                        {
                            x++;
                        }
                    }
                }
            }
            return occ;
        }

        /// <summary>
        /// Finds parameter names or description words inside the command and assigns the
        /// surrounding words to those parameters as values. Each parameter is matched at most once:
        /// either its first name word scores above 0.5 and the rest of the name follows in order,
        /// or one of its description words matches exactly (score 1). Matched name or description
        /// words go into usedWords, and the return value is the number of parameters found.
        /// </summary>
        public static int TestInsert(WebEntryPoint w, List<VoiceWord> unknownWords, List<VoiceParameter> fields, Hashtable usedWords, bool range)
        {
            int occ = 0;
            List<int> pos = new List<int>();
            List<VoiceParameter> paramList = new List<VoiceParameter>();
            for (int x = 0; x < fields.Count; x++)
            {
                VoiceParameter par = fields[x];
                List<VoiceWord> l = TokenizeString(par.Name);
                List<VoiceWord> l2 = TokenizeString(par.Description);
                for (int y = 0; y < unknownWords.Count; y++)
                {
                    VoiceWord uw = unknownWords[y];
                    if (usedWords[uw.Word] != null) continue;
                    // Words already in usedWords cannot start a match. This stops two parameters
                    // from claiming the same spoken word.
                    if (uw.isEqual(l[0]) > .5)
                    {
                        int z = 1;
                        int max = unknownWords.Count;
                        while (z < l.Count)
                        {
                            // Every remaining name word must match the next command word in
                            // sequence and must not be in use. A partial match is dropped and the
                            // scan moves on to the next start position.
                            if ((y + z >= max) || (l[z].isEqual(unknownWords[y + z]) == 0) || (usedWords[unknownWords[y + z].Word] != null))
                            {
                                break;
                            }
                            z++;
                        }
                        if (z != l.Count)
                        {
                            continue;
                        }
                        pos.Add(y);
                        y += z;
                        paramList.Add(par);
                        z = 0;
                        while (z < l.Count)
                        {
                            // usedWords uses Add, so it throws if the same lower-case name word is
                            // already a key.
                            usedWords.Add(l[z].Word.ToLower(), 1F);
                            z++;
                        }
                        occ++;
                        break;
                    }
                    else
                    {
                        bool found = false;
                        for (int z = 0; z < l2.Count; z++)
                        {
                            if (uw.isEqual(l2[z]) == 1)
                            {
                                pos.Add(y);
                                y++;
                                paramList.Add(par);
                                usedWords.Add(l2[z].Word.ToLower(), 1F);
                                occ++;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
            if (pos.Count > 0)
            {
                int maxPos = 0;
                int x = 0;
                // Recorded positions are never negative, so this loop stops at the last recorded
                // match: maxPos is its position and x is its index.
                for (x = pos.Count - 1; x >= 0; x--)
                {
                    if (pos[(x)] >= maxPos)
                    {
                        maxPos = pos[(x)];
                        break;
                    }
                }
                if (x < 0)
                {
                    x = 0;
                }
                int diff = TokenizeString(paramList[x].Name.Trim()).Count;
                // If the last matched name ends the command, values are taken to come before
                // names. For [mario, name, rossi, surname], "name" matches at 1 and "surname" at
                // 3, and 4 equals 3 + 1. So "name" gets [mario] and "surname" gets [rossi].
                if (unknownWords.Count == (maxPos + diff))
                {
                    //If all the unknown tokens are a field name then
                    // check only if fields description and text tokens
                    int actualPos = 0;
                    for (int i = 0; i < pos.Count; i++)
                    {
                        VoiceParameter vp = paramList[i];
                        int endPos = pos[i];
                            List<VoiceWord> tokenList = new List<VoiceWord>();
                            // The value is every word from the end of the previous matched name up
                            // to this match.
                            for (int j = actualPos; j < endPos; j++)
                            {
                                tokenList.Add(unknownWords[j]);
                            }
                            // For parameters with an Obj, a trailing filler word is dropped from
                            // the value.
                            if (tokenList.Count - 1 >= 0 && vp.Obj != null)
                            {
                                if (tokenList[tokenList.Count - 1].LanguageToken)
                                {
                                    tokenList.RemoveAt(tokenList.Count - 1);
                                }
                            }
                            //Check only in the parameter of the previous field
                            List<VoiceParameter> p1 = new List<VoiceParameter>();
                            p1.Add(vp);
                            VoiceParameter.checkParametersText(w, tokenList, p1, usedWords, range);

                        List<VoiceWord> l = TokenizeString(vp.Name);
                        actualPos = pos[i] + l.Count;
                    }
                }
                else
                {
                    //There are parameter between two field names
                    for (int i = 0; i < pos.Count; i++)
                    {
                        // Otherwise values follow names. For [name, mario, surname, rossi], "name"
                        // gets the words from its end up to the next match, [mario], and "surname"
                        // gets [rossi] up to the end of the command.
                        VoiceParameter vp = paramList[i];
                        List<VoiceWord> l = TokenizeString(vp.Name);
                        int endPos = pos[i] + l.Count;
                        int max = 0;
                        if (i + 1 >= pos.Count)
                        {
                            max = unknownWords.Count;
                        } else
                        {
                            max = pos[(i +1)];
                        }
                        List<VoiceWord> tokenList = new List<VoiceWord>();
                        for (int x2 = endPos; x2 < max; x2++)
                        {
                            tokenList.Add(unknownWords[x2]);
                        }
                        if (vp.Obj != null && tokenList.Count > 0)
                        {
                            if (tokenList[tokenList.Count - 1].LanguageToken)
                            {
                                tokenList.RemoveAt(tokenList.Count - 1);
                            }
                        }
                        List<VoiceParameter> p1 = new List<VoiceParameter>();
                        p1.Add(vp);
                        VoiceParameter.checkParametersText(w, tokenList, p1, usedWords, range);
                    }

                    //Tokens at the beginning
                    int pos1 = 0;
                    // Words spoken before the first matched name are offered, if any of them is
                    // not a filler, to every descriptive parameter that has no text yet.
                    int pos2 = pos[0];
                    if (pos2 > 0)
                    {
                        List<VoiceWord> tokenList = new List<VoiceWord>();
                        for (int x2 = pos1; x2 < pos2; x2++)
                        {
                            tokenList.Add(unknownWords[x2]);
                        }
                        if (NotLanguageTokens(tokenList) > 0)
                        {
                            for (int i = 0; i < fields.Count; i++)
                            {
                                VoiceParameter vp = fields[i];
                                if (vp.Descriptive && vp.text.Count == 0)
                                {
                                    List<VoiceParameter> p1 = new List<VoiceParameter>();
                                    p1.Add(vp);
                                    int res = VoiceParameter.checkParametersText(w, tokenList, p1, usedWords, range);
                                    pos1 = res;
                                }
                            }
                        }
                    }
                }
            }
            return occ;
        }

        /// <summary>
        /// Uses the same name-or-description matching as TestInsert, but removes the matched words
        /// from unknownWords and assigns no values. It returns the matched parameters in the order
        /// they were found.
        /// </summary>
        public static List<VoiceParameter> CheckFieldsName(WebEntryPoint w, List<VoiceWord> unknownWords, List<VoiceParameter> fields, Hashtable usedWords, bool range)
        {
            int occ = 0;
            List<int> pos = new List<int>();
            List<VoiceParameter> params2 = new List<VoiceParameter>();
            for (int x = 0; x < fields.Count; x++)
            {
                VoiceParameter par = fields[x];
                List<VoiceWord> l = TokenizeString(par.Name);
                List<VoiceWord> l2 = TokenizeString(par.Description);
                for (int y = 0; y < unknownWords.Count; y++)
                {
                    VoiceWord uw = unknownWords[y];
                    if (usedWords[uw.Word] != null) continue;
                    if (uw.isEqual(l[0]) > .5)
                    {
                        int z = 1;
                        int max = unknownWords.Count;
                        while (z < l.Count)
                        {
                            if ((y + z >= max) || (l[z].isEqual(unknownWords[y + z]) == 0) || (usedWords[unknownWords[y + z].Word] != null))
                            {
                                break;
                            }
                            z++;
                        }
                        if (z != l.Count)
                        {
                            continue;
                        }
                        pos.Add(x);
                        params2.Add(par);
                        z = 0;
                        while (z < l.Count)
                        {
                            usedWords.Add(l[z].Word.ToLower(), 1F);
                            z++;
                        }
                        occ++;
                        // z equals the name length here, so that many words are removed starting
                        // at y, the first word of the name.
                        for (int a = 0; a < z; a++)
                        {
                            unknownWords.RemoveAt(y);
                        }
                        break;
                    }
                    else
                    {
                        bool found = false;
                        for (int z = 0; z < l2.Count; z++)
                        {
                            if (uw.isEqual(l2[z]) == 1)
                            {
                                pos.Add(y);
                                params2.Add(par);
                                usedWords.Add(l2[z].Word.ToLower(), 1F);
                                occ++;
                                found = true;
                                unknownWords.RemoveAt(y);
                                break;
                            }
                        }
                        if (found)
                        {
                            break;
                        }
                    }
                }
            }
            return params2;
        }

        /// <summary>
        /// Lists the forms to search: the active form first, then one form per screen zone when
        /// zones are used, otherwise every docked form on the form stack.
        /// </summary>
        public List<WebForm> GetActiveForms(WebEntryPoint w)
        {
            List<WebForm> forms = new List<WebForm>();
            WebForm activeForm = w.ActiveForm();
            if (activeForm != null)
            {
                forms.Add(activeForm);
            }
            // In each zone only the visible form whose index is the zone's selected form is taken,
            // and at most one form per zone.
            if (w.UseZones())
            {
                ArrayList zones = w.screenZones;
                foreach (ScreenZone sz in zones)
                {
                    IDArray formArray = sz.GetForms();
                    int formIdx = sz.SelectedForm();
                    for (int i = 0; i < formArray.Size(); i++)
                    {
                        WebForm wf = (WebForm) formArray.get_Object(new IDVariant(i));
                        if (wf.FormIdx == formIdx && wf.Visible)
                        {
                            forms.Add(wf);
                            break;
                        }
                    }
                }
            } else
            {
                IEnumerator i = w.StackForm.GetEnumerator();
                while (i.MoveNext())
                {
                    WebForm wf = (WebForm)i.Current;
                    if (wf.Docked)
                    {
                        forms.Add(wf);
                    }
                }
            }
            return forms;
        }

        /// <summary>
        /// Client object identifier. It is always "voice", the same as the element name used for a
        /// full render.
        /// </summary>
        public String GetRD3Ident()
        {
            return GetRD3Name();
        }

        private String GetRD3Name()
        {
            return "voice";
        }

        /*
         begin genprops
                0         voice_Listening                          boolean       
                1         voice_Response                           string        
                2         voice_Say                                string        
         end genprops
         */

        private bool RD3Changed = false;
        /// <summary>
        /// One change bit per client property: 0 listening, 1 response, 2 say, as listed in the
        /// genprops block. RD3Changed is true when any bit is set.
        /// </summary>
        private BitArray RD3PropChg = new BitArray(3);

        protected void RD3Change(int idx)
        {
            RD3Change(idx, true);
        }

        /// <summary>
        /// Marks one property. Passing false clears its bit but still leaves RD3Changed set.
        /// </summary>
        protected void RD3Change(int idx, bool value)
        {
            RD3PropChg[idx] = value;
            RD3Changed = true;
        }
        /// <summary>
        /// Writes the voice state under pnode. A full render creates a "voice" element with every
        /// non-default property. Otherwise a "chg" element is created only if something changed,
        /// holding just the flagged properties. Returns whether anything had changed, and clears
        /// all change bits as a side effect.
        /// </summary>
        public bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
        {
            XMLNode n = null;
            if (fulltree)
            {
                n = pnode.AddNewElement(GetRD3Name());
            }
            // On an incremental render with no changes no element is created and nothing is
            // written.
            if (n == null && RD3Changed)
            {
                n = pnode.AddNewElement("chg");
            }
            if (n != null)
            {
                n.SetAttribute("id", GetRD3Ident());
            }

            bool r = RD3Changed;
            if (fulltree || RD3Changed)
            {
                for (int i = 0; i < RD3PropChg.Length; i++)
                {
                    if (RD3PropChg[i] || fulltree)
                    {
                        SetRD3Property(i, n, fulltree);
                    }
                }
                RD3Changed = false;
                RD3PropChg.SetAll(false);
            }
            // The enabled flag is sent only on a full render.
            if (fulltree)
            {
                if (MainFrm.ParamsObj().EnableVoice)
                {
                    n.SetAttribute("ena", "1");
                }
            }

            return r;
        }

        /// <summary>
        /// Writes one property as an attribute of t. With nodef set, default values (listening off,
        /// empty response, empty say) are left out.
        /// </summary>
        public void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            switch (idx)
            {
                case 0:
                    if (!iListening)
                    {
                        if (nodef)
                        {
                            return;
                        }
                    }
                    t.SetAttribute("lst", iListening ? "1" : "0");
                    break;
                case 1:
                    if (iResponse.Length == 0)
                    {
                        if (nodef)
                        {
                            return;
                        }
                    }
                    t.SetAttribute("rsp", iResponse);
                    break;
                case 2:
                    if (iSay.Length == 0)
                    {
                        if (nodef)
                        {
                            return;
                        }
                    }
                    t.SetAttribute("say", iSay);
                    break;
            }
        }

        /// <summary>
        /// A spoken punctuation entry read from the language file. SINGLE and DOUBLE are the entry
        /// types. RIGHT and LEFT are the open and closed states that Matching keeps per symbol.
        /// Type stays -1 until the file sets it.
        /// </summary>
        public class VoicePunctuation
        {
            public const int SINGLE = 0;
            public const int DOUBLE = 1;
            public const int RIGHT = 2;
            public const int LEFT = 3;

            public int Type = -1;
            public String Description = "";
            public String Symbol = "";
        }
    }
}
