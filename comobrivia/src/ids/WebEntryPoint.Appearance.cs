/*
 * Carries the appearance settings of the web entry point and the render-cache lifecycle that each
 * request runs over the open forms. Every getter and setter pair reads and writes through
 * CompOwner when one is set, so one owner holds the shared values and this instance's own fields
 * are bypassed. Only without an owner does a setter store the value locally and call RD3Change,
 * with a code per setting, so the change can be picked up later. The request hooks walk StackForm
 * and each frame's content. RD3StartRequest and RD3EndRequest bracket a request, and RD3Reset
 * drops the cached render state so the next pass starts over. RD3ServerParams writes the client
 * parameters and localized message texts into a single "par" XML element.
 */
using System;
using System.Collections;

namespace com.obrivia.ids
{
    public partial class WebEntryPoint : IWebEntryPoint
    {
        /// <summary>
        /// Resolves a colon-separated element id, reading its segments from the end. The last
        /// segment names the form, the one before it is the frame index, then the field index and
        /// then the line. Any segment that is not an integer, or a form that is not found, gives
        /// null instead of an exception. The frame content is cast directly, so the index segments
        /// must point at an ASubForm in the three-segment case and at an IDPanel otherwise.
        /// </summary>
        internal CustomElement FindCustomElement(string ceid)
        {
            // Segments are counted from the end, so the code needs at least three of them. With
            // exactly three, the first segment is never read.
            String[] strs = ceid.Split(':');
            // The form is looked up by its full key, which is the prefix "frm:" plus the last
            // segment. For example, "a:2:5" looks up "frm:5".
            WebForm wf = FindWebForm("frm:" + strs[strs.Length - 1]);
            if (wf == null) return null;

            int wfi;
            if (!int.TryParse(strs[strs.Length - 2], out wfi)) return null;

            // An id of exactly three segments stops at the frame level and returns the sub-form's
            // own custom element. Longer ids go on to a panel field.
            if (strs.Length == 3) return ((ASubForm)wf.Frames[wfi].Content).GetCustomElem();

            int fi;
            if (!int.TryParse(strs[strs.Length - 3], out fi)) return null;
            // Indexes the panel's Fields array directly, so a field index outside its range is not
            // turned into null the way a non-numeric segment is.
            PField field = ((IDPanel)wf.Frames[wfi].Content).Fields[fi];

            int line;
            if (!int.TryParse(strs[strs.Length - 4], out line)) return null;
            // The line segment is an absolute record number. Subtracting the first query's
            // GetAttRecNumber turns it into an index into field.Values. For example, "12:3:1:7"
            // with GetAttRecNumber() equal to 10 reads Values[2] of field 3 in frame 1 of "frm:7".
            return field.Values[line - ((IDPanel)wf.Frames[wfi].Content).bQueries(0).GetAttRecNumber()].iCustomElement;
        }

        /// <summary>
        /// Clears the cached render state of every open form so the next render is built from
        /// scratch, including the desktop, which is marked as not rendered.
        /// </summary>
        public void RD3Reset()
        {
            DesktopRendered = false;
            foreach (WebForm wf in StackForm)
            {
                for (int k = 0; k < wf.Frames.Length; k++)
                {
                            // Frames and their content can be null, so each one is checked before
                            // its type is tested. Frames that are neither an IDPanel nor an OBook
                            // are left alone.
                            if (wf.Frames[k]!=null && wf.Frames[k].Content!=null && wf.Frames[k].Content is IDPanel) 
                              ((IDPanel)wf.Frames[k].Content).ResetRD3Cache();

                            // OBook content clears its page cache with the argument true, the same
                            // call that is made on the form's preview book below.
                            if (wf.Frames[k]!=null && wf.Frames[k].Content!=null && wf.Frames[k].Content is OBook) 
                              ((OBook)wf.Frames[k].Content).RD3ResetPageCache(true);
                }

                // The preview book is not one of the frames, so its cache has to be reset on its
                // own.
                if (wf.PreviewBook!=null) wf.PreviewBook.RD3ResetPageCache(true);
            }
        }

        /// <summary>
        /// Tells every non-null frame content in every stacked form that a request is starting.
        /// Unlike RD3Reset, this goes through the shared content call, whatever the content type.
        /// </summary>
        public void RD3StartRequest()
        {
            foreach (WebForm wf in StackForm)
                for (int k = 0; k < wf.Frames.Length; k++)
                    if (wf.Frames[k]!=null && wf.Frames[k].Content!=null) wf.Frames[k].Content.RD3StartRequest();
        }

        /// <summary>
        /// Ends the request for every frame of every stacked form. Panels that must be checked
        /// again are flagged first, and pending confirmations are dropped when no alert is showing.
        /// </summary>
        public void RD3EndRequest()
        {
            // Enumerates a shallow copy of StackForm. A change to the stack during the content
            // calls then cannot invalidate the ArrayList enumerator, which would throw.
            ArrayList st = (System.Collections.ArrayList)StackForm.Clone();
            foreach (WebForm wf in st)
                for (int k = 0; k < wf.Frames.Length; k++)
                    if (wf.Frames[k]!=null && wf.Frames[k].Content!=null) 
                    {
                          // Only panels in the active form or in a docked form get RD3Validate
                          // set. The flag is raised before that content's own RD3EndRequest runs,
                          // so the call already sees it.
                          if ((wf==ActiveForm())||(wf.Docked))
                          { if (wf.Frames[k].Content is IDPanel) 
                             ((IDPanel)wf.Frames[k].Content).RD3Validate = true; }
                           // Runs for every non-null content of any type, whether or not its form
                           // is active or docked.
                           wf.Frames[k].Content.RD3EndRequest();
                    }

            // ConfStack is emptied only when AlertType() returns 0. Any other alert type keeps the
            // queued entries for a later request.
            if (AlertType() == 0) ConfStack.Clear();
        }

        /// <summary>
        /// Without an owner this returns the locally stored URL. With an owner the local field is
        /// ignored, even if it was set before the owner was attached.
        /// </summary>
        public string WelcomeUrl()
        {
            if (CompOwner == null) return iWelcomeURL;
            else return CompOwner.WelcomeUrl();
        }

        /// <summary>
        /// Setters follow one rule. With an owner, the call is forwarded and nothing changes here.
        /// Without one, the field is stored and RD3Change is called with the setting's code.
        /// </summary>
        public void set_WelcomeUrl(string w)
        {
            if (CompOwner != null) CompOwner.set_WelcomeUrl(w);
            else
            {
                iWelcomeURL = w;
                RD3Change(5); // WELCOMEURL
            }
        }

        /// <summary>
        /// Follows the same owner-first lookup as WelcomeUrl, returning the local WidgetMode flag
        /// only when CompOwner is null.
        /// </summary>
        public bool Widget()
        {
            if (CompOwner == null) return WidgetMode;
            else return CompOwner.Widget();
        }

        public void set_Widget(bool widg)
        {
            if (CompOwner != null) CompOwner.set_Widget(widg);
            else
            {
                WidgetMode = widg;
                RD3Change(2); // WIDGET
            }
        }

        /// <summary>
        /// The value is an int, not a flag. Zero or less means no auto-collapse preparation is done
        /// when it is set.
        /// </summary>
        public int AutoCollapseMenu()
        {
            if (CompOwner == null) return MenuAutoCollapse;
            else return CompOwner.AutoCollapseMenu();
        }

        /// <summary>
        /// Unlike the other setters, this one calls no RD3Change. Instead it pushes the new value
        /// into the command sets.
        /// </summary>
        public void set_AutoCollapseMenu(int v)
        {

            if (CompOwner != null) CompOwner.set_AutoCollapseMenu(v);
            else
            {
                // Setting the value it already has does nothing, so the command sets are not
                // prepared twice for the same value.
                if (v != MenuAutoCollapse)
                {
                    MenuAutoCollapse = v;
                    // A value of zero or less is stored but leaves the command sets untouched. The
                    // loop starts at index 1, so CmdSets[0] is never prepared. For example, going
                    // from 0 to 3 calls PrepareForAutocollapse(3) on CmdSets[1] and every set
                    // after it.
                    if (MenuAutoCollapse > 0)
                        for (int k = 1; k < CmdObj.CmdSets.Length; k++) CmdObj.CmdSets[k].PrepareForAutocollapse(MenuAutoCollapse);
                }
            }
        }

        /// <summary>
        /// Follows the same owner-first lookup as the other getters, falling back to iLogoffURL
        /// when there is no owner.
        /// </summary>
        public string LogoffURL()
        {
            if (CompOwner == null) return iLogoffURL;
            else return CompOwner.LogoffURL();
        }

        public void set_LogoffURL(string logoff)
        {
            if (CompOwner != null) CompOwner.set_LogoffURL(logoff);
            else
            {
                iLogoffURL = logoff;
                RD3Change(15); // LOGOFFURL
            }
        }

        /// <summary>
        /// Returns the side menu width from the owner when there is one, otherwise from
        /// iSideMenuWidth.
        /// </summary>
        public int SideMenuWidth()
        {
            if (CompOwner == null) return iSideMenuWidth;
            else return CompOwner.SideMenuWidth();
        }

        public void set_SideMenuWidth(int w)
        {
            if (CompOwner != null) CompOwner.set_SideMenuWidth(w);
            else
            {
                iSideMenuWidth = w;
                RD3Change(17);  // SIDEMENU
            }
        }

        /// <summary>
        /// The color getters and setters below all share the owner-delegation pattern. Each color
        /// is an int and has its own RD3Change code.
        /// </summary>
        public int AccentColor()
        {
            if (CompOwner == null) return iAccentColor;
            else return CompOwner.AccentColor();
        }

        public void set_AccentColor(int c)
        {
            if (CompOwner != null) CompOwner.set_AccentColor(c);
            else
            {
                iAccentColor = c;
                RD3Change(18);  // ACCENT COLOR
            }
        }

        public int SecondaryColor()
        {
            if (CompOwner == null) return iSecondaryColor;
            else return CompOwner.SecondaryColor();
        }

        public void set_SecondaryColor(int c)
        {
            if (CompOwner != null) CompOwner.set_SecondaryColor(c);
            else
            {
                iSecondaryColor = c;
                RD3Change(21);  // SECONDARY COLOR
            }
        }

        public int DangerColor()
        {
            if (CompOwner == null) return iDangerColor;
            else return CompOwner.DangerColor();
        }

        public void set_DangerColor(int c)
        {
            if (CompOwner != null) CompOwner.set_DangerColor(c);
            else
            {
                iDangerColor = c;
                RD3Change(22);  // DANGER COLOR
            }
        }

        public int LightColor()
        {
            if (CompOwner == null) return iLightColor;
            else return CompOwner.LightColor();
        }

        /// <summary>
        /// The owner is reached through its own set_LightColorColor, while the value is read back
        /// through LightColor().
        /// </summary>
        public void set_LightColorColor(int c)
        {
            if (CompOwner != null) CompOwner.set_LightColorColor(c);
            else
            {
                iLightColor = c;
                RD3Change(23);  // LIGHT COLOR
            }
        }

        public int DarkColor()
        {
            if (CompOwner == null) return iDarkColor;
            else return CompOwner.DarkColor();
        }

        public void set_DarkColor(int c)
        {
            if (CompOwner != null) CompOwner.set_DarkColor(c);
            else
            {
                iDarkColor = c;
                RD3Change(24);  // DARK COLOR
            }
        }

        public int BrightColor()
        {
            if (CompOwner == null) return iBrightColor;
            else return CompOwner.BrightColor();
        }

        public void set_BrightColor(int c)
        {
            if (CompOwner != null) CompOwner.set_BrightColor(c);
            else
            {
                iBrightColor = c;
                RD3Change(25);  // BRIGHT COLOR
            }
        }

        public int VibrantColor()
        {
            if (CompOwner == null) return iVibrantColor;
            else return CompOwner.VibrantColor();
        }

        public void set_VibrantColor(int c)
        {
            if (CompOwner != null) CompOwner.set_VibrantColor(c);
            else
            {
                iVibrantColor = c;
                RD3Change(26);  // VIBRANT COLOR
            }
        }

        /// <summary>
        /// The refresh interval is an IDVariant, not a number. It is returned and stored as the
        /// same reference, with no conversion.
        /// </summary>
        public IDVariant RefreshInterval()
        {
            if (CompOwner == null) return iRefreshInterval;
            else return CompOwner.RefreshInterval();
        }

        public void set_RefreshInterval(IDVariant rf)
        {
            if (CompOwner != null) CompOwner.set_RefreshInterval(rf);
            else
            {
                iRefreshInterval = rf;
                RD3Change(1);   // REFRESH INTERVAL
            }
        }

        /// <summary>
        /// Returns the owner's RefreshUI flag when CompOwner is set, otherwise the local
        /// iRefreshUI.
        /// </summary>
        public bool RefreshUI()
        {
            if (CompOwner == null) return iRefreshUI;
            else return CompOwner.RefreshUI();
        }

        /// <summary>
        /// This setter calls no RD3Change, so changing the flag by itself records no change code.
        /// </summary>
        public void set_RefreshUI(bool refresh)
        {
            if (CompOwner != null) CompOwner.set_RefreshUI(refresh);
            else iRefreshUI = refresh;
        }

        /// <summary>
        /// Adds a new "par" child under node each time it is called, so calling it twice on the
        /// same node gives two such children.
        /// </summary>
        public void RD3ServerParams(XMLNode node)
        {
            // Every value below is written as an attribute of this one element, using short keys
            // that the reader of the XML has to match.
            XMLNode xn = node.AddNewElement("par");
            xn.SetAttribute("thm",ParamsObj().Theme);
            xn.SetAttribute("sli",ParamsObj().SmartLookupIcon);
            // Booleans are written as "1" or "0", never as "True" or "False".
            xn.SetAttribute("shd",ParamsObj().ShowDisabledIcons?"1":"0");
            xn.SetAttribute("rai",ParamsObj().RightAlignedIcons?"1":"0");
            xn.SetAttribute("sfi",ParamsObj().ShowFieldImageInValue?"1":"0");
            xn.SetAttribute("sda",ParamsObj().ShowDisabledFieldActivator?"1":"0");
            // TooltipErrorMode, BorderType and PanelsLikeMode are written with ToString(), so
            // their textual form decides the attribute value.
            xn.SetAttribute("tem",ParamsObj().TooltipErrorMode.ToString());
            xn.SetAttribute("frs",ParamsObj().EnableFrameResize?"1":"0");
            xn.SetAttribute("jsu",ParamsObj().UseHTML5Upload?"1":"0");
            xn.SetAttribute("cpb",ParamsObj().CompletePanelBorders?"1":"0");
            xn.SetAttribute("uzn",ParamsObj().UseZones?"1":"0");
            xn.SetAttribute("brt",ParamsObj().BorderType.ToString());
            xn.SetAttribute("ued",ParamsObj().UseIDEditor?"1":"0");
            xn.SetAttribute("ent",ParamsObj().EnterChangeFocus?"1":"0");
            xn.SetAttribute("ars",ParamsObj().PanelFixActiveRowWhenScrolled?"1":"0");
            xn.SetAttribute("pls",ParamsObj().PanelsLikeSearch?"1":"0");
            xn.SetAttribute("plm",ParamsObj().PanelsLikeMode.ToString());
            // The masks are joined to an empty string instead of calling ToString(), so a null
            // mask is written as an empty attribute instead of throwing.
            xn.SetAttribute("cmk",""+ParamsObj().DefaultCurrencyMask);
            xn.SetAttribute("dmk",""+ParamsObj().DefaultDateMask);
            xn.SetAttribute("tmk",""+ParamsObj().DefaultTimeMask);
            xn.SetAttribute("fmk",""+ParamsObj().DefaultFloatMask);

            // The message texts M001 to M065 each come from RTCObj.GetConst, using a key and the
            // text given next to it, always with false as the third argument.
            xn.SetAttribute("M001", RTCObj.GetConst("9320F18C-116E-4788-9D72-408754B7414D","Aggiorna la visualizzazione",false));
            xn.SetAttribute("M002", RTCObj.GetConst("B9659CF1-1CF2-43f1-A8B8-BC093C796877","I criteri di ricerca sono stati azzerati",false));
            xn.SetAttribute("M003", RTCObj.GetConst("40309EDE-81DD-407F-8F25-B9C39B01055F","Torna all'applicazione",false));
            xn.SetAttribute("M004", RTCObj.GetConst("A61E8784-7812-44E2-9001-937ED881302F","E' necessario inserire un valore",false));
            xn.SetAttribute("M005", RTCObj.GetConst("E98B1F3C-C3D2-4202-8AE6-539A2CF24551","Cancella Documento",false));
            xn.SetAttribute("M006", RTCObj.GetConst("169C7BE9-A5B4-40E7-AE1B-92B4FE344A5A","Carica Documento",false));
            xn.SetAttribute("M007", RTCObj.GetConst("78F371EA-E7F4-4F30-A3F0-6F7E6924F157","Chiude la videata",false));
            xn.SetAttribute("M008", RTCObj.GetConst("2E8B0CC4-B9E8-4579-906D-8A4E9109CF32","Chiude la videata",false));
            xn.SetAttribute("M009", RTCObj.GetConst("38ABB688-409C-43A8-BA9F-1ECACD08D957","Chiude l'applicazione",false));
            xn.SetAttribute("M010", RTCObj.GetConst("22771A06-0BFD-49B4-B853-FB17DD9E85D7","Chiudi Tutto",false));
            xn.SetAttribute("M011", RTCObj.GetConst("677C7F88-80DD-4483-9003-1268B5852F5C","Gestisci Allegati",false));
            xn.SetAttribute("M012", RTCObj.GetConst("ADCA4013-3CA1-4D6A-AB95-FEFE161F1CA2","Gestisci Commenti",false));
            xn.SetAttribute("M013", RTCObj.GetConst("8B4A3A38-94D6-4FB0-AC8C-E954025FFE75","Confermi la cancellazione?",false));
            xn.SetAttribute("M014", RTCObj.GetConst("CD813F50-12CE-4DDF-AFC1-30B5EB8D85A7","Conferma la scelta",false));
            xn.SetAttribute("M015", RTCObj.GetConst("F4DD1CE8-BF24-43AF-9753-1302DFDFE68E","Crea un file PDF per la stampa",false));
            xn.SetAttribute("M016", RTCObj.GetConst("58BF840D-5DA5-4667-B34C-403F3BE24CA0","Confermi?",false));
            xn.SetAttribute("M017", RTCObj.GetConst("AAE29D7E-7545-4115-9945-5CD74D125325","Stampa il report",false));
            // Texts such as this one contain "|1" or "|2" markers and are sent as they are, with
            // no values filled in here.
            xn.SetAttribute("M018", RTCObj.GetConst("B1AC743E-369F-4F50-A80C-F0ABE2850DDF","Click per aprire il documento (|1)",false));
            xn.SetAttribute("M019", RTCObj.GetConst("BAA77E7E-38E7-44C5-A3DD-243896EA653E","Scegli un documento da caricare (max dim. |1):",false));
            xn.SetAttribute("M020", RTCObj.GetConst("EDBD7ED0-0DA7-4877-968F-04F500C68009","Mostra il menù",false));
            xn.SetAttribute("M021", RTCObj.GetConst("07F7A1CE-D5F3-415C-B18B-221D2A53B11B","Mostra il riquadro",false));
            xn.SetAttribute("M022", RTCObj.GetConst("673FEFC1-2B3E-4FAA-A203-2AE4A0BFF4EA","Nasconde il menù",false));
            xn.SetAttribute("M023", RTCObj.GetConst("F947D8CD-BBBB-408A-8BCD-F8FE88172649","Nasconde il riquadro",false));
            // Some keys appear under more than one attribute name, so those attributes carry
            // whatever text GetConst returns for that key each time.
            xn.SetAttribute("M024", RTCObj.GetConst("44F06A32-2D4F-41F5-805A-151C0C38BF1E","Pagina |1 di |2",false));
            xn.SetAttribute("M025", RTCObj.GetConst("6980AD68-ED7B-4072-AA7B-0D6E0601E0D3","Pagina precedente",false));
            xn.SetAttribute("M026", RTCObj.GetConst("3948B6AB-6CC2-487B-BFC7-43E3703F8409","Pagina precedente",false));
            xn.SetAttribute("M027", RTCObj.GetConst("1E96B37D-935E-490B-9D33-BB8644B53528","Pagina successiva",false));
            xn.SetAttribute("M028", RTCObj.GetConst("3B623495-689F-4581-B23B-EA5DE94FDC90","Pagina successiva",false));
            xn.SetAttribute("M029", RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB","Riga |1",false));
            xn.SetAttribute("M030", RTCObj.GetConst("A681B53C-BE95-4FEC-8BBE-99A4C3C27576","Riga |1 di |2",false));
            xn.SetAttribute("M031", RTCObj.GetConst("6ABFFB5D-2E2C-40EF-AD39-9FADA6B96563","Nuova Riga",false));
            xn.SetAttribute("M032", RTCObj.GetConst("B04012F8-21CC-45C3-9879-B32D52AF4061","Inserisci criteri di ricerca",false));
            xn.SetAttribute("M033", RTCObj.GetConst("C3123089-8533-472D-91BC-F394F71B4FEF","DATI MODIFICATI",false));
            xn.SetAttribute("M034", RTCObj.GetConst("198FC43B-3EFC-4326-9E28-3077DD5C4107","Annulla le modifiche",false));
            xn.SetAttribute("M035", RTCObj.GetConst("27745E44-6434-4FD9-97FD-8A38D1B51D57","Cerca i dati tramite i criteri di ricerca",false));
            xn.SetAttribute("M036", RTCObj.GetConst("3C3FA079-82BB-4F79-8352-A38E00BE0E4C","Cancella la riga selezionata",false));
            xn.SetAttribute("M037", RTCObj.GetConst("7A5319D1-4527-4248-8274-938516E162A0","Deseleziona tutte le righe",false));
            xn.SetAttribute("M038", RTCObj.GetConst("CABC5476-EF69-4F9D-AC4A-11B26625A963","Duplica la riga",false));
            xn.SetAttribute("M039", RTCObj.GetConst("2652029A-73A8-4CB0-BF89-3D0820FEF165","Visualizza la lista o il dettaglio",false));
            xn.SetAttribute("M040", RTCObj.GetConst("894F3A97-E470-4524-AC63-6761FF30FEC8","Vai ad una riga vuota per inserire un nuovo dato",false));
            xn.SetAttribute("M041", RTCObj.GetConst("47E3DDC3-8074-42FD-9388-5227AF374A5D","Blocca i dati",false));
            xn.SetAttribute("M042", RTCObj.GetConst("25B0C66D-51F0-44BB-9B3E-B5C4604D4D0A","Mostra i checkbox per la selezione multipla delle righe",false));
            xn.SetAttribute("M043", RTCObj.GetConst("0396E047-4630-4059-B451-DE792393929F","Mostra i bottoni per la selezione delle righe",false));
            xn.SetAttribute("M044", RTCObj.GetConst("BF8E9457-11AB-4EAA-889E-9477F2380097","Ricarica i dati dal database",false));
            xn.SetAttribute("M045", RTCObj.GetConst("59DD9DD1-1E4E-47DF-B2B2-61A28E85D98F","Seleziona tutte le righe",false));
            xn.SetAttribute("M046", RTCObj.GetConst("B5D47A63-66DA-49F6-BF37-0D5762173EDE","Trova i dati nel database",false));
            xn.SetAttribute("M047", RTCObj.GetConst("CC63539D-2E1F-46CB-AEF9-F1DD14EEFDBA","Permetti di modificare i dati",false));
            xn.SetAttribute("M048", RTCObj.GetConst("2769ADE5-2860-4F74-907C-57F84D893EAE","Registra le modifiche",false));
            xn.SetAttribute("M049", RTCObj.GetConst("E86FAD7D-D471-4BAB-A551-B7D348CF8F20","Vai alla fine",false));
            xn.SetAttribute("M050", RTCObj.GetConst("45ED1144-48EE-4B32-852C-91FCCDF88930","Vai alla fine",false));
            xn.SetAttribute("M051", RTCObj.GetConst("E94579CB-4078-4A7d-803F-55E270FCACCD","Vai all'inizio",false));
            xn.SetAttribute("M052", RTCObj.GetConst("146D7307-76B5-4252-A762-B9CBF88F7C57","Vai all'inizio",false));
            xn.SetAttribute("M053", RTCObj.GetConst("BCEBD1D9-23E1-4087-9AE0-1FBE3143E84C","Videate Aperte",false));
            xn.SetAttribute("M054", RTCObj.GetConst("FAD9E562-D3CF-41C4-A548-F06997EC3C4A","Visualizza Documento",false));
            xn.SetAttribute("M055", RTCObj.GetConst("156D9D40-97F9-461C-B8E5-347E75C471FB","Riga |1",false));
            xn.SetAttribute("M056", RTCObj.GetConst("A681B53C-BE95-4FEC-8BBE-99A4C3C27576","Riga |1 di |2",false));
            xn.SetAttribute("M057", RTCObj.GetConst("58C9F7B6-E6E6-4BAB-B184-2D0C18569BF8","Esporta i dati in Excel",false));
            xn.SetAttribute("M058", RTCObj.GetConst("0D21AD28-8DEB-47F5-B216-CF09387064EE","Errore:",false));
            xn.SetAttribute("M059", RTCObj.GetConst("664A0C65-7966-4B99-9A34-197D66E43498","Effetti:",false));
            xn.SetAttribute("M060", RTCObj.GetConst("6DB549C8-7FD6-4079-B725-96F50670CA0D","Cosa fare:",false));
            xn.SetAttribute("M061", RTCObj.GetConst("81CAF4C5-9473-4217-A80D-3A65F53692D7","Causa:",false));
            xn.SetAttribute("M062", RTCObj.GetConst("40309EDE-81DD-407F-8F25-B9C39B01055F","Torna all'applicazione",false));
            xn.SetAttribute("M063", RTCObj.GetConst("43A079DF-1B3F-4A4C-A5EB-C82B52ABD31A","Attendere prego...",false));
            xn.SetAttribute("M064", RTCObj.GetConst("25FDAC1D-F960-45F2-883E-2076D96D2715","Mostra/Nasconde i raggruppamenti",false));
            // M065 is the last message attribute, and nothing is written to the element after it.
            xn.SetAttribute("M065", RTCObj.GetConst("8D797BA1-E282-44a2-BD8B-586378B96186","Mostra i comandi per la selezione delle righe",false));

        }
    }
}
