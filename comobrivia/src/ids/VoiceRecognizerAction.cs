#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using com.obrivia.doc;
using com.obrivia.idre;

#endregion

namespace com.obrivia.ids
{
    /// <summary>
    /// Recognizes and executes the voice action commands on panels, forms, procedures and books.
    /// </summary>
    [Serializable]
    public class VoiceRecognizerAction : VoiceCommandRecognizer
    {
        private VoiceCommand bestCmd;
        /// <summary>
        /// constructor
        /// </summary>
        public VoiceRecognizerAction()
        {
            // One VoiceCommand is created per action index, from 0 through VRA_DELETEFIELD (28 in
            // all). CommandList[i].Index always equals i, which the range loops in EvaluateCommand
            // depend on.
            int i;
            for (i = 0; i <= VRA_DELETEFIELD; i++)
            {
                VoiceCommand c = new VoiceCommand();
                c.Index = i;
                CommandList.Add(c);
            }
        }

        /// <summary>
        /// Evaluate the match between the voice command and all the possible action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <returns>the match score</returns>
        public override float EvaluateCommand(WebEntryPoint w, List<VoiceWord> list)
        {
            base.EvaluateCommand(w, list);

            float score = 0,
                  maxScore = 0;
            int i;

            // The evaluators are applied by index range, so the VRA_* values must stay in this
            // order: 0-11 panel, 12-13 insert/write, 14-15 row, 16 select, 17 run, 18 find, 19-20
            // close, 21 open, 22 stop, 23 book section, 24 read, 25 count, 26 read book, 27 delete
            // field. Scores are compared with '>', so on a tie the lower index wins.
            for (i = 0; i < VRA_INSERT; i++)
            {
                score = EvaluatePanelCommands(w, list, CommandList[i] as VoiceCommand);

                if (score > maxScore)
                {
                    maxScore = score;
                    bestCmd = CommandList[i];
                }
            }

            for (; i < VRA_DUPLICATEROW; i++)
            {
                score = EvaluateInsertCommand(w, list, CommandList[i] as VoiceCommand);

                if (score > maxScore)
                {
                    maxScore = score;
                    bestCmd = CommandList[i];
                }
            }

            for (; i < VRA_SELECT; i++)
            {
                score = EvaluateRowCommands(w, list, CommandList[i] as VoiceCommand);

                if (score > maxScore)
                {
                    maxScore = score;
                    bestCmd = CommandList[i];
                }
            }

            // From here on, each single command is evaluated at the running index, which is then
            // advanced by one.
            score = EvaluateSelectCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateRunCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateFindCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            for (; i < VRA_OPEN; i++)
            {
                score = EvaluateCloseCommands(w, list, CommandList[i] as VoiceCommand);

                if (score > maxScore)
                {
                    maxScore = score;
                    bestCmd = CommandList[i];
                }
            }

            score = EvaluateOpenCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateStopCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateGoToSectionBookCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateReadCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateCountCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateReadBookCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }
            i++;

            score = EvaluateDeleteFieldCommand(w, list, CommandList[i] as VoiceCommand);

            if (score > maxScore)
            {
                maxScore = score;
                bestCmd = CommandList[i];
            }

            // bestCmd is only assigned when some score beats the previous maximum.
            if (bestCmd != null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1080, "VoiceRecognizerAction.EvaluateCommand", "VoiceRecognizerAction: the best command is \"" + bestCmd.Name + "\"");
                w.DTTObj.AddParameter("", "", "score", maxScore);
            }

            return maxScore;
        }

        /// <summary>
        /// Evaluate the match between the voice command and panel commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match panel commands
        private float EvaluatePanelCommands(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1081, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            if (res > 0)
            {
                List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1082, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": " + panels.Count + " panels found on screen.");
                // remove from the panel list the unapproriate panels
                int i;
                for (i = 0; i < panels.Count; i++)
                {
                    w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                }
                // A panel is removed when toolbarEnabled is true; despite the name, the flag marks
                // the panel as unfit for this command. i advances only when a panel is kept,
                // because Remove shifts the later ones down.
                for (i = 0; i < panels.Count; )
                {
                    IDPanel p = (IDPanel)panels[i];
                    bool modi = false;
                    if (p.Queries[0] != null && p.Queries[0].IsDO)
                    {
                        if (p.Queries[0].IDColl != null)
                        {
                            modi = p.Queries[0].IDColl.IsModified();
                        }
                        else
                        {
                            IDDocument doc = p.GetDocument();
                            if (doc != null)
                                modi = doc.IsModified();
                        }
                    }
                    // A panel counts as active in PS_DATA status. A master panel with unsaved
                    // changes to its document or collection counts as active only if it allows
                    // master navigation.
                    bool active = p.Status() == (int)Glb.PS_DATA &&
                        (p.AllowMasterPanelNav || !p.Queries[0].IsMasterDO || !modi);
                    bool toolbarEnabled = false;
                    // Panels that hide their toolbar are dropped for every command except the
                    // three selection commands.
                    if (command.Index != VRA_CANCELSELECTION &&
                        command.Index != VRA_SELECTALL &&
                        command.Index != VRA_REVERTSELECTION &&
                        !p.ShowToolbar)
                        toolbarEnabled = true;

                    if (command.Index == VRA_LOCK)
                    {
                        if (p.Locked() || !p.Lockable)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_UNLOCK)
                    {
                        if (!(p.Locked() && p.Lockable && p.CanBeUnlocked()))
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_DUPLICATE)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_DUPLICATE) || p.Locked() || p.Status() != (int)Glb.PS_DATA ||
                            (p.Flags & (int)Glb.PAN_CANINSERT) == 0)
                        {
                            toolbarEnabled = true;
                        }
                    } 
                    if (command.Index == VRA_DELETE)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_DELETE) || p.Locked() || p.Status() != (int)Glb.PS_DATA ||
                            (p.Flags & (int)Glb.PAN_CANDELETE) == 0)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_SAVE)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_UPDATE) || p.Status() != (int)Glb.PS_UPDATE)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_CANCEL)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_CANCEL) || p.Status() == (int)Glb.PS_DATA)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_REFRESH)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_REQUERY) ||
                            ((p.Status() != (int)Glb.PS_UPDATE && p.Status() != (int)Glb.PS_DATA) ||
                            ((p.Queries[0].IsDO && p.Queries[0].DocTempl == null))))
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_EXPORT)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_CSV) || !active || p.PanelMode != Glb.PANEL_LIST)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_PRINT)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_PRINT) || p.MyBook == null || !active)
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (command.Index == VRA_CANCELSELECTION || command.Index == VRA_REVERTSELECTION || command.Index == VRA_SELECTALL)
                    {
                        if (p.Status() != (int)Glb.PS_DATA || p.GetNumRows() <= 0 || !p.EnableMultipleSel())
                        {
                            toolbarEnabled = true;
                        }
                    }
                    if (toolbarEnabled)
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption() + " (removed)");
                        panels.Remove(p);
                    }
                    else
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                        i++;
                    }
                }
                IDPanel targetPanel = null;
                float targetPanelScore = 0;
                bool recordsUnranked = false;
                for (i = 0; i < panels.Count; i++)
                {
                    IDPanel p = (IDPanel)panels[i];
                    // With no content words, a focused panel wins at once with (res + 1) / 2, so a
                    // 0.6 match becomes 0.8. Otherwise the first unfocused panel is taken, and a
                    // second one clears the choice as ambiguous.
                    if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1083, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": no unknown words found.");
                        if (p.HasFocus())
                        {
                            res = (res + 1) / 2;
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1084, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": " + p.GetDTTCaption() + " is the target panel");
                            w.DTTObj.AddParameter("", "", "score", res);
                            // For panel commands Param is the IDPanel itself. ExecuteCommand casts
                            // it directly.
                            command.Param = p;
                            return res;
                        }
                        else if (!recordsUnranked)
                        {
                            targetPanel = p;
                            recordsUnranked = true;
                        }
                        else
                            targetPanel = null;
                    }
                    else
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1085, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": " + unknownWords.Count + " unknown words found");
                        int k;
                        for (k = 0; k < unknownWords.Count; k++)
                        {
                            w.DTTObj.AddParameter("", "", "unknown word", unknownWords[k].Word);
                        }

                        VoiceIndeObj p_ind = w.VoiceObj.FindIndeObjByGuid(p.iGuid);
                        Hashtable targetWords = new Hashtable();
                        VoiceHandler.MatchWordList(p_ind.Words, unknownWords, targetWords);
                        //this panel is the selected one if, for any uknownWord, the panel has the same property description:
                        //or some panels are offered but not a row, or only one panel is offered, or it has the focus
                        float wordScore = 0;
                        // The panel description words matched are summed and divided by the
                        // content tokens. Example: weights 1 and 0.5 over 3 tokens give 0.5. With
                        // nothing matched the sum is 0, so such a panel cannot become the target
                        // here.
                        if (targetWords.Count == 0)
                        {
                            if (panels.Count == 1)
                            {
                                wordScore = 1;
                            }
                            else if( p.HasFocus())
                            {
                                wordScore = 0.3F;
                            }
                        }
                        else
                        {
                            wordScore = 1;
                        }
                        if (wordScore != 0 )
                        {
                            float score=0;
                            foreach (string word in targetWords.Keys)
                            {
                                score+=(float)targetWords[word];
                            }
                            score /= VoiceHandler.NotLanguageTokens(unknownWords);
                            if (score > targetPanelScore)
                            {
                                targetPanelScore = score;
                                targetPanel = p;
                            }
                        }
                    }
                }
                if (targetPanel != null)
                {
                    // The final score averages the command-word match and the panel match.
                    // Example: 0.8 and 0.5 give 0.65.
                    res = (targetPanelScore +  res)/ 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1086, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": the panel \"" + targetPanel.GetDTTCaption() + "\" is the target panel");
                    w.DTTObj.AddParameter("", "", "score", res);
                    command.Param = targetPanel;
                    return res;
                }
                else
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1087, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + ": no target panel found");
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1088, "VoiceRecognizerAction.EvaluatePanelCommands", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and insert action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match insert command
        private float EvaluateInsertCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1089, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            // Write is evaluated even when no command keyword matched (score 0), so plain
            // dictation can still fill a field.
            if (res > 0 || (res == 0 && command.Index == VRA_WRITE))
            {
                List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1090, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": " + panels.Count + " panels found on screen.");
                // remove from the panel list the unapproriate panels
                int i;
                for (i = 0; i < panels.Count; i++)
                {
                    w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                }
                for (i = 0; i < panels.Count; )
                {
                    IDPanel p = (IDPanel)panels[i];
                    bool remove = false;

                    if (command.Index == VRA_INSERT)
                    {
                        if (!p.IsCommandEnabled(Glb.PCM_INSERT)
                            || (p.Locked() && !p.EnableInsertWhenLocked() && (!p.Queries[0].IsDO || p.Queries[0].Document != null || p.Queries[0].IDColl != null)) 
                            || (p.Status() != (int)Glb.PS_QBE && 
                                p.Status() != (int)Glb.PS_DATA) 
                            || (p.Flags & (int)Glb.PAN_CANINSERT) == 0)
                        {
                            remove = true;
                        }
                    }
                    if (command.Index == VRA_WRITE)
                    {
                        // A locked panel is still kept if it can be unlocked, because
                        // ExecuteWriteCommand unlocks it first.
                        if (!p.IsCommandEnabled(Glb.PCM_UPDATE)
                            || (p.Locked() && !p.EnableInsertWhenLocked() && (!p.Queries[0].IsDO || p.Queries[0].Document != null || p.Queries[0].IDColl != null) && (!p.Lockable || !p.CanBeUnlocked()))
                            || (p.Status() != (int)Glb.PS_UPDATE &&
                                p.Status() != (int)Glb.PS_DATA)
                            || (p.Flags & (int)Glb.PAN_CANUPDATE) == 0) 
                        {
                            remove = true;
                        }
                    }
                    if (remove)
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption() + " (removed)");
                        panels.Remove(p);
                    }
                    else
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                        i++;
                    }
                }
                IDPanel targetPanel = null;
                List<VoiceParameter> fieldNames2parameters = new List<VoiceParameter>();
                float targetPanelScore = 0;
                bool recordsUnranked = false;
                for (i = 0; i < panels.Count; i++)
                {
                    IDPanel p = (IDPanel)panels[i];

                    // Write with no dictated text rejects the whole command. This is checked
                    // inside the loop, so it only applies when some panel survived the filter.
                    if (command.Index == VRA_WRITE && VoiceHandler.NotLanguageTokens(unknownWords) == 0)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1131, "VoiceRecognizerAction.EvaluateInsertCommand", "No text found");
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1096, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + " is not the right command.");
                        return 0;
                    
                    }

                    if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1091, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": no unknown words found.");
                        if (p.HasFocus())
                        {
                            res = (res + 1) / 2;
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1092, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": " + p.GetDTTCaption() + " is the target panel");
                            w.DTTObj.AddParameter("", "", "score", res);
                            // When the focused panel wins with no words, Param holds only the
                            // panel. ExecuteInsertCommand then inserts an empty row, because it
                            // reads field values only when Count > 1.
                            List<Object> parameters = new List<Object>();
                            parameters.Add(p);
                            command.Param = parameters;
                            return res;
                        }
                        else if (!recordsUnranked)
                        {
                            targetPanel = p;
                            recordsUnranked = true;
                        }
                        else
                            targetPanel = null;
                    }
                    else
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1093, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": " + unknownWords.Count + " unknown words found");
                        int k;
                        for (k = 0; k < unknownWords.Count; k++)
                        {
                            w.DTTObj.AddParameter("", "", "unknown word", unknownWords[k].Word);
                        }

                        VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(p.iGuid);
                        Hashtable targetWords = new Hashtable();
                        VoiceHandler.MatchWordList(pind.Words, unknownWords, targetWords);
                        //this panel is the selected one if, for any uknownWord, the panel has the same property description:
                        //or some panels are offered but not a row, or only one panel is offered, or it has the focus
                        float wordScore = 0;
                        if (targetWords.Count == 0)
                        {
                            if (panels.Count == 1 || p.HasFocus())
                            {
                                wordScore = 1;
                            }
                        }
                        else if (res == 0)
                        {
                            wordScore = 0;
                        }
                        else
                        {
                            wordScore = 1;
                        }
                        if (wordScore != 0 )
                        {
                            List<VoiceParameter> fieldNames;
                            if (command.Index == VRA_INSERT)
                                fieldNames = GetFieldsArrayFromPanel(p, VRA_INSERT);
                            else 
                                fieldNames = GetFieldsArrayFromPanel(p, VRA_WRITE);
                            Hashtable assignParams = new Hashtable();
                            List<VoiceWord> newUnknownWords = new List<VoiceWord>();
                            newUnknownWords.AddRange(unknownWords);
                            int j;
                            // Words used to name the panel are removed, so they are not typed into
                            // a field.
                            for (j = 0; j < newUnknownWords.Count; )
                            {
                                VoiceWord word = newUnknownWords[j];
                                if (targetWords.ContainsKey(word.Word))
                                    newUnknownWords.RemoveAt(j);
                                else
                                    j++;
                            }
                            // After the loop j equals the count, so j - 1 is the last word. A
                            // trailing language token is dropped.
                            if (newUnknownWords.Count > 0 && newUnknownWords[j-1].LanguageToken)
                                newUnknownWords.RemoveAt(j - 1);
                            int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, false);

                            List<VoiceWord> oldUnknownWords = new List<VoiceWord>();
                            oldUnknownWords.AddRange(unknownWords);

                            // If no field could be filled by value type, the score drops by 0.05.
                            // Insert then tries fitting the text to any field. Write tries
                            // descriptive fields first, then the focused column for another 0.05
                            // less.
                            if ( validated == 0)
                            {
                                wordScore -= 0.05F;
                                if (command.Index == VRA_INSERT)
                                {
                                    validated = VoiceParameter.checkFieldsText(w, newUnknownWords, fieldNames, assignParams, false);
                                }
                                else if (command.Index == VRA_WRITE && res > 0)
                                {
                                    //check the same property name
                                    List<VoiceParameter> paramsOk = new List<VoiceParameter>();
                                    List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                    int idxFocus = p.FocusedColumn();

                                    for (int n = 0; n < fieldNames.Count; n++)
                                    {
                                        VoiceParameter param = fieldNames[n];
                                        PField pf = (PField)param.Obj;
                                        if ( idxFocus != -1 && pf.Equals(p.bFields(idxFocus)))
                                        {
                                            paramsOk.Add(param);
                                        }
                                        if (param.Descriptive)
                                        {
                                            paramsTokenized.Add(param);
                                        }
                                    }
                                    validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, false);
                                    if (validated == 0) // if the panel has no property description then assign the text to the focused property
                                    {
                                        wordScore -= 0.05f;
                                        validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsOk, assignParams, false);
                                    }
                                }
                            }
                            IEnumerator enu = assignParams.Keys.GetEnumerator();
                            IEnumerator en = assignParams.Values.GetEnumerator();
                            while (enu.MoveNext() && en.MoveNext())
                            {
                                targetWords[enu.Current] = en.Current;
                            }
                            // Example: wordScore 0.95 with 2 matched or assigned words over 4
                            // tokens gives 0.475.
                            float score = wordScore * targetWords.Count / VoiceHandler.NotLanguageTokens(unknownWords);

                            if (score > targetPanelScore)
                            {
                                targetPanelScore = score;
                                targetPanel = p;
                                fieldNames2parameters.Clear();
                                fieldNames2parameters.AddRange(fieldNames);
                            }
                        }
                    }
                }
                if (targetPanel != null)
                {
                    res = (targetPanelScore + res) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1094, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": the panel \"" + targetPanel.GetDTTCaption() + "\" is the target panel");
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(targetPanel);
                    parameters.Add(fieldNames2parameters);
                    command.Param = parameters;
                    return res;
                }
                else
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1095, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": no target panel found");
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1096, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and row action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match row commands
        private float EvaluateRowCommands(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1097, "VoiceRecognizerAction.EvaluateRowCommands", "Command " + command.Name + ": evaluate command.");
            int row = -1;
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            if (res > 0)
            {
                if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
                {
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1098, "VoiceRecognizerAction.EvaluateRowCommands", "Command " + command.Name + ": no unknown words found.");
                    w.DTTObj.AddParameter("", "", "score", 0);
                    return 0;
                }
                else
                {
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1099, "VoiceRecognizerNavigator.EvaluateGotoRowCommand", "Command " + command.Name + ": " + unknownWords.Count + " unknown words found.");

                    for (int j = 0; j < unknownWords.Count; j++)
                    {
                        w.DTTObj.AddParameter("", "", "Unknown word", unknownWords[j].Word);
                    }

                    for (int j = 0; j < unknownWords.Count; j++)
                    {
                        VoiceWord word = unknownWords[j];
                        // The first content word that is a whole number within the Int32 range is
                        // taken as the row number; a word such as "row3" is skipped.
                        Match ma = Regex.Match(word.Word, "\\d+");
                        if (!word.LanguageToken && ma.Length > 0 && Int32.TryParse(word.Word, out row))
                        {
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1100, "VoiceRecognizerNavigator.EvaluateGotoRowCommand", "Command " + command.Name + ": row number found: " + unknownWords[j].Word);
                            break;
                        }
                    }
                    // Row numbers are 1-based. Zero, or no number at all, falls to the reject path
                    // at the end.
                    if (row > 0)            // a row number has been found
                    {
                        List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1101, "VoiceRecognizerNavigator.EvaluateGotoRowCommand", "Command " + command.Name + ": " + panels.Count + " panels found on screen.");

                        // remove from the list the inappropriate panels
                        for (int i = 0; i < panels.Count; )
                        {
                            IDPanel p = (IDPanel)panels[i];
                            bool remove = false;
                            // Only list panels in PS_DATA status with at least that many rows
                            // stay candidates.
                            if (p.Layout() == Glb.PANEL_FORM)
                            {
                                remove = true;
                            }
                            else if (p.Status() != (int)Glb.PS_DATA)
                            {
                                remove = true;
                            }
                            else if (p.GetNumRows() < row)
                            {
                                remove = true;
                            }
                            else
                            {
                                if (command.Index == VRA_DUPLICATEROW)
                                {
                                    if (!p.IsCommandEnabled(Glb.PCM_DUPLICATE) || p.Locked() || p.Status() != (int)Glb.PS_DATA ||
                                        (p.Flags & (int)Glb.PAN_CANINSERT) == 0)
                                    {
                                        remove = true;
                                    }
                                }
                                else if (command.Index == VRA_DELETEROW)
                                {
                                    if (!p.IsCommandEnabled(Glb.PCM_DELETE) || p.Locked() || p.Status() != (int)Glb.PS_DATA ||
                                        (p.Flags & (int)Glb.PAN_CANDELETE) == 0)
                                    {
                                        remove = true;
                                    }
                                }
                            }
                            if (remove)
                            {
                                w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption() + " (removed)");
                                panels.Remove(p);
                            }
                            else
                            {
                                w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                                i++;
                            }
                        }
                        float bestWordScore = 0;
                        IDPanel targetPanel = null;
                        for (int i = 0; i < panels.Count; i++)
                        {
                            IDPanel p = (IDPanel)panels[i];
                            VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(p.iGuid);
                            Hashtable targetWords = new Hashtable();
                            VoiceHandler.MatchWordList(pind.Words, unknownWords, targetWords);
                            // The "NumRow" key with weight 1 counts the number itself as matched,
                            // so targetWords is never empty here.
                            targetWords.Add("NumRow", 1F);

                            float wordScore = 0;
                            if (targetWords.Count == 0)
                            {
                                if (panels.Count == 1)
                                {
                                    wordScore = 1F;
                                }
                                else if( p.HasFocus())
                                {
                                    wordScore = 0.3F;
                                }
                            }
                            else
                            {
                                wordScore = 1F;
                            }
                            if (wordScore != 0)
                            {
                                float score = 0;
                                foreach (string word in targetWords.Keys)
                                {
                                    score += (float)targetWords[word];
                                }
                                // The score is squared coverage: (sum of weights / tokens) *
                                // (matched count / tokens). Example: a panel word and a number
                                // over 2 tokens give (2/2)*(2/2) = 1.
                                score /= VoiceHandler.NotLanguageTokens(unknownWords);
                                score *= wordScore * targetWords.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                if (score > bestWordScore)
                                {
                                    bestWordScore = score;
                                    targetPanel = p;
                                }
                            }
                        }
                        if (targetPanel != null)
                        {
                            res = (res + bestWordScore) / 2;
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1102, "VoiceRecognizerNavigator.EvaluateGotoRow", "Command " + command.Name + ": the panel \"" + targetPanel.GetDTTCaption() + "\" is the target panel.");
                            w.DTTObj.AddParameter("", "", "score", res);
                            List<Object> parameters = new List<Object>();
                            parameters.Add(targetPanel);
                            parameters.Add(row);
                            command.Param = parameters;
                            return res;
                        }
                        else
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1103, "VoiceRecognizerNavigator.EvaluateGotoRowCommand", "Command " + command.Name + ": no target panel found");
                        w.DTTObj.AddParameter("", "", "score", 0);
                        return 0;
                    }
                }
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1104, "VoiceRecognizerNavigator.EvaluateGotoRowCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", res);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and select action command
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match select command
        private float EvaluateSelectCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1105, "VoiceRecognizerAction.EvaluateSelectCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);

            // Select does not require a keyword: the score from Match is used as is, but some
            // content word is needed.
            if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1106, "VoiceRecognizerAction.EvaluateSelectCommand", "Command " + command.Name + ": no unknown words found. This is not the right command.");
                w.DTTObj.AddParameter("", "", "command score", 0);
                return 0;
            }

            List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1107, "VoiceRecognizerAction.EvaluateSelectCommand", "Command " + command.Name + ": " + panels.Count + " panels found on screen.");
            // remove from the list the inappropriate panels
            for (int i = 0; i < panels.Count; )
            {
                IDPanel p = (IDPanel)panels[i];
                bool remove = false;
                if (p.Status() != (int)Glb.PS_DATA)
                {
                    remove = true;
                }
                else if (p.GetNumRows() <= 0)
                {
                    remove = true;
                }
                if (remove)
                {
                    w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption() + " (removed)");
                    panels.Remove(p);
                }
                else
                {
                    w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                    i++;
                }
            }
            List<int> resultRows = null;
            IDPanel targetPanel = null;
            float bestWordScore = 0;
            for (int i = 0; i < panels.Count; i++)
            {
                IDPanel p = (IDPanel)panels[i];
                VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(p.iGuid);
                Hashtable targetWords = new Hashtable();
                VoiceHandler.MatchWordList(pind.Words, unknownWords, targetWords);
                float wordScore = 0;
                if (targetWords.Count == 0)
                {
                    if (panels.Count == 1)
                    {
                        wordScore = 1F;
                    }
                    else if (p.HasFocus() && p.HasFocus())
                    {
                        wordScore = 0.3F;
                    }
                }
                else
                {
                    wordScore = 1F;
                }
                if (wordScore != 0)
                {
                    List<int> rows = new List<int>();
                    List<VoiceWord> words = new List<VoiceWord>();
                    words.AddRange(unknownWords);
                    for (int j = 0; j < words.Count; )
                    {
                        VoiceWord word = words[j];
                        if (targetWords.ContainsKey(word.Word))
                            words.RemoveAt(j);
                        else
                            j++;
                    }
                    int wCount = VoiceHandler.NotLanguageTokens(words);
                    Hashtable targetWords2 = new Hashtable();
                    rows = VoiceHandler.FindFieldsForSelection(p, words, targetWords2);
                    float score = 0;
                    if (rows.Count > 0)
                    {
                        // If the best-fitting panel cannot multi-select, the whole select command
                        // is rejected, not just this panel.
                        if (!p.EnableMultipleSel() )
                            return 0;
                        int wCount2 = targetWords2.Count;
                        // wCount2 and wCount are int, so the ratio is whole. Example: 1 of 2 words
                        // gives 0, and 2 of 2 gives 1.
                        score = wCount2 / wCount;
                        score *= wordScore * wCount2 / wCount;
                    }
                    if (score > bestWordScore)
                    {
                        resultRows = rows;
                        targetPanel = p;
                        bestWordScore = score;
                    }
                }
            }
            if (resultRows != null)
            {
                res = (res + bestWordScore) / 2;
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1108, "VoiceRecognizerAction.EvaluateSelectCommand", "Command " + command.Name + ": the panel \"" + targetPanel.GetDTTCaption() + "\" is the target page.");
                w.DTTObj.AddParameter("", "", "score", res);
                List<Object> parameters = new List<Object>();
                parameters.Add(targetPanel);
                parameters.Add(resultRows);
                command.Param = parameters;
                return res;
            }

            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1109, "VoiceRecognizerAction.EvaluateSelectCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and run action command
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match run command
        private float EvaluateRunCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1110, "VoiceRecognizerAction.EvaluateRunCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);

            if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1111, "VoiceRecognizerNavigator.EvaluateRunCommand", "Command " + command.Name + ": no unknown words found. This is not the right command.");
                w.DTTObj.AddParameter("", "", "command score", 0);
                return 0;
            }

            VoiceIndeObj bestprocRun = null;
            VoiceIndeObj bestprocFind = null;
            List<VoiceParameter> bestparams = new List<VoiceParameter>();
            float bestscore = 0;
            List<string> listGuids = new List<string>();
            List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
            string activeFormGuid = "";
            if (panels.Count > 0)
            {
                // The active form is taken as the parent of the first on-screen panel. With no
                // panels the GUID stays empty and the form filters below are skipped.
                activeFormGuid = ((IDPanel)panels[0]).Parent.RTCGuid;
            }
			
			// panel columns and hyperlink buttons that activate a procedure
            List<VoiceIndeObj> cmds = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_PFIELD);
            cmds.AddRange(w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_CMD));
            
            foreach (VoiceIndeObj cmd in cmds)
            {
                if (cmd.Type == VoiceHandler.OT_PFIELD)
                {
                    // Columns whose CustomData ends two or fewer characters after the last '|'
                    // carry no procedure reference and are skipped.
                    if (cmd.CustomData.Length <= cmd.CustomData.LastIndexOf("|") + 3)
                        continue;
                    listGuids.Add(cmd.CustomData);
                    bool found = false;
                    // A column is only considered when its parent panel is on screen.
                    for( int j= 0; j < panels.Count ; j++)
                        if (cmd.ParentGuid.Equals(((IDPanel)panels[j]).iGuid))
                        {
                            found = true;
                            break;
                        }
                    if (!found)
                        continue;
                }
                if (cmd.Type == VoiceHandler.OT_CMD)
                {
                    if (cmd.CustomData == null || cmd.CustomData.Length == 0)
                        continue;
                    string procID = cmd.CustomData;
                    VoiceIndeObj tmp = w.VoiceObj.FindIndeObjByGuid(procID);
                    // A button whose GUID resolves to something other than a defined procedure
                    // does not run a procedure. A GUID that resolves to nothing is still accepted.
                    if (tmp != null && tmp.Type != VoiceHandler.OT_PROC)
                        continue;
                    listGuids.Add(procID);

                    string pnlGuid = cmd.ParentGuid;
                    VoiceIndeObj pnlObj = w.VoiceObj.FindIndeObjByGuid(pnlGuid);
                    string frmGuid = pnlObj.ParentGuid;
                    // A button on a form other than the active one is accepted only if an enabled
                    // menu or toolbar command exists for its panel.
                    if (activeFormGuid.Length > 0 && !activeFormGuid.Equals(frmGuid))
                    {
                        bool found = false;
                        foreach (ACommand c in w.CmdObj.CmdSets)
                        {
                            if (c != null && 
                                c.IdxForm == 0 &&
                                c.iGuid == pnlGuid)
                            {
                                if (c.IsMenu || c.IsToolbar)
                                    if (c.IsEnabled(0))
                                    {
                                        found = true;
                                        break;
                                    }
                            }
                        }
                        if (!found)
                            continue;
                    }
                }

                List<Object> ptor = EvaluateProc(w, cmd, unknownWords);
                if (ptor != null)
                {
                    float ris = (float)ptor[0];
                    VoiceIndeObj proc = (VoiceIndeObj)ptor[1];
                    List<VoiceParameter> parametri = (List<VoiceParameter>)ptor[2];
                    if (ris > bestscore)
                    {
                        bestscore = ris;
                        bestprocRun = proc;
                        bestparams.Clear();
                        bestparams.AddRange(parametri);
                        bestprocFind = cmd;
                    }
                }
            }
            string appGuid = w.RTCObj.AppGuid;

			// the procedures defined in the application or in the active form
            List<VoiceIndeObj> procs = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_PROC);
            foreach (VoiceIndeObj proc in procs)
            {
                // Procedures already reached through a column or button are skipped here, so they
                // are not scored twice.
                if (!listGuids.Contains(proc.GUID))
                {
                    string guid_parent = proc.ParentGuid;
                    // A procedure found directly is accepted only if it belongs to the application
                    // or to the active form. bestprocFind is cleared to mark that no command
                    // activates it.
                    if (guid_parent.Equals(appGuid)       // it is accepted only if its parent is "app_guid"
                        || (activeFormGuid.Length > 0 && activeFormGuid.Equals(guid_parent)))	// or if its parent is the active form guid
                    {
                        List<Object> ptor = EvaluateProc(w, proc, unknownWords);
                        if (ptor != null)
                        {
                            float ris = (float)ptor[0];
                            VoiceIndeObj procRun = (VoiceIndeObj)ptor[1];
                            List<VoiceParameter> parametri = (List<VoiceParameter>)ptor[2];
                            if (ris > bestscore)
                            {
                                bestscore = ris;
                                bestprocRun = procRun;
                                bestparams.Clear();
                                bestparams.AddRange(parametri);
                                bestprocFind = null;
                            }
                        }
                    }
                }
            }
            if (bestprocRun != null)
            {
                res = (bestscore + res) / 2;
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1112, "VoiceRecognizerAction.EvaluateRunCommand", "Command " + command.Name + ": the procedure \"" + bestprocRun.Name + "\" is the target procedure");
                w.DTTObj.AddParameter("", "", "score", res);
                List<Object> parameters = new List<Object>();
                parameters.Add(bestprocRun);
                parameters.Add(bestparams);
                parameters.Add(bestprocFind);
                command.Param = parameters;
                return res;
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1113, "VoiceRecognizerAction.EvaluateRunCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion
		
        #region Match find command
        private float EvaluateFindCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1114, "VoiceRecognizerAction.EvaluateFindCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);


            float bestscore = 0;
            VoiceIndeObj bestFind = null;
            VoiceIndeObj bestForm = null;
            VoiceIndeObj bestPanel = null;
            List<VoiceWord> bestUnknwonWords = new List<VoiceWord>();

            if (res > 0)
            {
                List<WebForm> activeForms = w.VoiceObj.GetActiveForms(w);
                foreach( WebForm f in activeForms )
                {
                    string guid_form = f.RTCGuid; 
                    VoiceIndeObj indForm = w.VoiceObj.FindIndeObjByGuid(guid_form);	// finds the corresponding form in the vocab

                    Hashtable formWords = new Hashtable();
                    VoiceHandler.MatchWordList(indForm.Words, unknownWords, formWords); //formWords contains the form description
                    // A form is searched if its name words were spoken or if it is the only active
                    // form.
                    if (formWords.Count > 0 || activeForms.Count == 1)
                    {
                        List<VoiceWord> formSswl = new List<VoiceWord>();
                        foreach (string s in formWords.Keys)
                        {
                            formSswl.Add(new VoiceWord(s));
                        }
                        List<VoiceIndeObj> panels = w.VoiceObj.FindIndeObjChildren(indForm.GUID, indForm.Type, VoiceHandler.OT_PANEL); // returns the panels defined in the form (vocab)
                        for (int j = 0; j < panels.Count; j++)
                        {
                            VoiceIndeObj p = panels[j];
                            Hashtable targetWords = new Hashtable(); // the panel words which match with the spoken ones
                            VoiceHandler.MatchWordList(p.Words, formSswl, targetWords);
                            // A panel qualifies when every word that matched the form name also
                            // matches the panel. When no form words matched, 0 equals 0, so every
                            // panel of the form qualifies.
                            if (targetWords.Count == formSswl.Count)         // this panel is the selected one if all its words are contained in the spoken ones
                            {
                                List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, p); // gets the properties in the vocabulary panel 
                                List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                newUnknownWords.AddRange(unknownWords);
                                for (int k = 0; k < newUnknownWords.Count; )
                                {
                                    VoiceWord word = newUnknownWords[k];
                                    if (formWords[word.Word] != null)
                                        newUnknownWords.RemoveAt(k);
                                    else if (newUnknownWords[k].LanguageToken)
                                        newUnknownWords.RemoveAt(k);
                                    else
                                        k++;
                                }
                                Hashtable assignParams = new Hashtable();
                                int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);
                                if (validated == 0)
                                {
                                    List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                    for (int l = 0; l < fieldNames.Count; l++)
                                    {
                                        VoiceParameter param = fieldNames[l];
                                        if (param.Descriptive)
                                        {
                                            {
                                                paramsTokenized.Add(param);
                                            }
                                        }
                                    }
                                    validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                }

                                float wordScore = 1;
                                foreach (string s in assignParams.Keys)
                                {
                                    formSswl.Add(new VoiceWord(s));
                                }
                                // The score counts the form words plus the assigned fields over
                                // the content tokens. Example: 1 form word and 2 fields over 4
                                // tokens give 0.75.
                                float score = wordScore * formSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                if (score > bestscore)
                                {
                                    bestscore = score;
                                    bestForm = null;
                                    // bestPanel holds the form and bestFind the panel. The order
                                    // of Param below follows that.
                                    bestPanel = indForm;
                                    bestFind = p;
                                    bestUnknwonWords.Clear();
                                    bestUnknwonWords.AddRange(newUnknownWords);
                                }
                            }
                        }
                    }
                }

                List<VoiceIndeObj> cmds = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_CMD);			// visible button commands on screen
                for (int i = 0; i < cmds.Count; i++)
                {
                    // the words describing the command name
                    VoiceIndeObj cmd = cmds[i];

                    Hashtable cmdWords = new Hashtable();
                    VoiceHandler.MatchWordList(cmd.Words, unknownWords, cmdWords);
                    if (cmdWords.Count > 0)
                    {
                        List<VoiceWord> cmdSswl = new List<VoiceWord>();
                        foreach (string s in cmdWords.Keys)
                        {
                            cmdSswl.Add(new VoiceWord(s));
                        }

                        if (cmd.CustomData != null)
                        {
                            VoiceIndeObj form = w.VoiceObj.FindIndeObjByGuid(cmd.CustomData);  // it is the form containing the panel this command refers to

                            // the display name and the matching words
                            Hashtable formWords = new Hashtable();
                            VoiceHandler.MatchWordList(form.Words, cmdSswl, formWords);
                            if (formWords.Count == cmdSswl.Count)
                            {
                                List<VoiceIndeObj> panels = w.VoiceObj.FindIndeObjChildren(form.GUID, form.Type, VoiceHandler.OT_PANEL);
                                for (int j = 0; j < panels.Count; j++)
                                {
                                    VoiceIndeObj p = panels[j];
                                    Hashtable targetWords = new Hashtable(); // the panel words which match with the spoken ones
                                    VoiceHandler.MatchWordList(p.Words, cmdSswl, targetWords);
                                    if (targetWords.Count == cmdSswl.Count)         // this panel is the selected one if all its words are contained in the spoken ones
                                    {
                                        List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, p); // gets the properties in the vocabulary panel 
                                        List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                        newUnknownWords.AddRange(unknownWords);
                                        for (int k = 0; k < newUnknownWords.Count; )
                                        {
                                            VoiceWord word = newUnknownWords[k];
                                            if (formWords[word.Word] != null)
                                                newUnknownWords.RemoveAt(k);
                                            else if (newUnknownWords[k].LanguageToken)
                                                newUnknownWords.RemoveAt(k);
                                            else
                                                k++;
                                        }
                                        Hashtable assignParams = new Hashtable();
                                        int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);
                                        if (validated == 0)
                                        {
                                            List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                            for (int l = 0; l < fieldNames.Count; l++)
                                            {
                                                VoiceParameter param = fieldNames[l];
                                                if (param.Descriptive)
                                                {
                                                    {
                                                        paramsTokenized.Add(param);
                                                    }
                                                }
                                            }
                                            validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                        }

                                        // A target reached through a button instead of an open
                                        // form is halved to 0.5.
                                        float wordScore = 0.5f;
                                        foreach (string s in assignParams.Keys)
                                        {
                                            cmdSswl.Add(new VoiceWord(s));
                                        }
                                        float score = wordScore * cmdSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                        if (score > bestscore)
                                        {
                                            bestscore = score;
                                            bestForm = cmd;
                                            bestFind = p;
                                            bestPanel = form;
                                            bestUnknwonWords.Clear();
                                            bestUnknwonWords.AddRange(newUnknownWords);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (bestFind != null)
                {
                    res = (res + bestscore) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1115, "VoiceRecognizerAction.EvaluateFindCommand",
                        "Command " + command.Name + ": the panel \"" + bestFind.Name + "\" in the form \"" +
                        bestPanel.Name + "\" is the target page."
                    );
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(bestForm);   // to activate the form containing the panel
                    parameters.Add(bestPanel);  // the form
                    parameters.Add(bestFind);   // the panel
                    parameters.Add(bestUnknwonWords);
                    command.Param = parameters;
                    return res;
                }
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and close action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match close command
        private float EvaluateCloseCommands(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1116, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            if (res > 0)
            {
                if (command.Index == VRA_CLOSEALL)
                {
                    // "Close all" must stand alone. Any extra content word rejects it.
                    if (VoiceHandler.NotLanguageTokens(unknownWords) > 0)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1117, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": no unknown words found.");
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1118, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + " is not the right command.");
                        w.DTTObj.AddParameter("", "", "score", 0);
                        return 0;
                    }
                    else
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1119, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": close all the forms");
                        w.DTTObj.AddParameter("", "", "score", res);
                        command.Param = null;
                        return res;
                    }
                }
                else
                {
                    LinkedList<WebForm> formSs = new LinkedList<WebForm>();
                    foreach (WebForm f in w.StackForm)
                        formSs.AddLast(f);
                    
                    
                    // With no words and a single active form, the first form in StackForm is
                    // closed.
                    if (VoiceHandler.NotLanguageTokens(unknownWords) == 0 && w.VoiceObj.GetActiveForms(w).Count == 1)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1120, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": close the form \"" + formSs.First.Value.GetRD3Name() + "\"");
                        w.DTTObj.AddParameter("", "", "score", res);
                        command.Param = formSs;
                        return res;
                    }
                    else
                    {
                        LinkedList<WebForm> forms2Close = new LinkedList<WebForm>();
                        float bestScore = 0;
                        foreach (WebForm f in formSs)
                        {
                            string rdname = f.RTCGuid;
                            VoiceIndeObj ind = w.VoiceObj.FindIndeObjByGuid(rdname);
                            Hashtable targetWords = new Hashtable();
                            VoiceHandler.MatchWordList(ind.Words, unknownWords, targetWords);
                            float score = 0;
                            foreach (string word in targetWords.Keys)
                            {
                                score += (float)targetWords[word];
                            }
                            // Each form is scored by its matched word weights over content tokens.
                            // Only the single best form is kept.
                            score /= VoiceHandler.NotLanguageTokens(unknownWords);
                            if (score > bestScore)
                            {
                                forms2Close.Clear();
                                forms2Close.AddLast(f);
                                bestScore = score;
                            }
                        }
                        if (forms2Close.Count > 0)
                        {
                            res = (bestScore + res) / 2;
                            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1121, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": the form \"" + forms2Close.First.Value.GetRD3Name() + "\" is the target form");
                            w.DTTObj.AddParameter("", "", "score", res);
                            command.Param = forms2Close;
                            return res;
                        }

                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1122, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + ": no target form found");
                    }
                }
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1123, "VoiceRecognizerAction.EvaluateCloseCommands", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and open action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match open command
        private float EvaluateOpenCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1127, "VoiceRecognizerAction.EvaluateOpenCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);

            if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1128, "VoiceRecognizerNavigator.EvaluateOpenCommand", "Command " + command.Name + ": no unknown words found. This is not the right command.");
                w.DTTObj.AddParameter("", "", "command score", 0);
                return 0;
            }

            VoiceIndeObj result = null;
            float maxScore = 0;
            List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
            string activeFormGuid="";
            if (panels.Count > 0)
            {
                activeFormGuid = ((IDPanel)panels[0]).Parent.RTCGuid;
            }
			
			// visible button commands on screen
            List<VoiceIndeObj> objs = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_CMD);
            foreach (VoiceIndeObj obj in objs)
            {
                if (obj.CustomData == null || obj.CustomData.Length == 0)
                    continue;
                string parent = obj.ParentGuid;
                VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(parent);
                string parentParent = pind.ParentGuid;
                // A button outside the active form is kept only if a document command exists for
                // its panel.
                if (activeFormGuid.Length > 0 && !activeFormGuid.Equals(parentParent))
                {
                    bool found = false;
                    foreach (ACommand c in w.CmdObj.CmdSets)
                    {
                        if (c != null && 
                            c.IdxForm == 0 &&
                            c.iGuid.Equals(parent))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        continue;
                }
                Hashtable targetWords = new Hashtable();
                VoiceHandler.MatchWordList(obj.Words, unknownWords, targetWords);
                if (targetWords.Count == 0)
                    continue;
                // The score is matched button words over content tokens. Example: 2 of 3 gives
                // about 0.67.
                float score = (float)(targetWords.Count) / (float)VoiceHandler.NotLanguageTokens(unknownWords);
                if (score > maxScore)
                {
                    maxScore = score;
                    result = obj;
                }
                
            }
            if (result != null)
            {
                res = (maxScore + res) / 2;
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1129, "VoiceRecognizerAction.EvaluateOpenCommand", "Command " + result.Name + " is the target command.");
                w.DTTObj.AddParameter("", "", "score", res);
                List<Object> parameters = new List<Object>();
                parameters.Add(result);
                command.Param = parameters;
                return res;
            }
            else
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1130, "VoiceRecognizerAction.EvaluateOpenCommand", "Command " + command.Name + " is not the right command.");
                w.DTTObj.AddParameter("", "", "score", 0);
                return 0;
            }
            
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and stop action commands
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match stop command
        private float EvaluateStopCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1130, "VoiceRecognizerAction.EvaluateStopCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            if (res > 0)
            {
                // Stop rejects any extra word, language tokens included.
                if (unknownWords.Count > 0)
                {
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1132, "VoiceRecognizerAction.EvaluateStopCommand", "Unknown words found.");
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1133, "VoiceRecognizerAction.EvaluateStopCommand", "Command " + command.Name + " is not the right command.");
                    w.DTTObj.AddParameter("", "", "score", 0);
                    return 0;
                }
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1134, "VoiceRecognizerAction.EvaluateStopCommand", "Command " + command.Name + " is the target command.");
                w.DTTObj.AddParameter("", "", "score", res);
                return res;
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1135, "VoiceRecognizerAction.EvaluateStopCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Evaluate the match between the voice command and go to section book action command
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="list">the voice command</param>
        /// <param name="command">the command to evaluate</param>
        /// <returns>the match score</returns>
        #region Match GoToSectionBook command
        private float EvaluateGoToSectionBookCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1050, "VoiceRecognizerNavigator.GoToSectionBookCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);

            if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1051, "VoiceRecognizerNavigator.GoToSectionBookCommand", "Command " + command.Name + ": no unknown words found. This is not the right command.");
                w.DTTObj.AddParameter("", "", "command score", 0);
                return 0;
            }

            if (res > 0)
            {
                List<Object> books = w.VoiceObj.FindOnScreen(VoiceHandler.OT_BOOK);
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1052, "VoiceRecognizerNavigator.GoToSectionBookCommand", "Command " + command.Name + ": " + books.Count + " book found on screen.");
                float bestScore = 0;
                OBook bestBook = null;
                int bestPointed = -1;
                for (int i = 0; i < books.Count; i++)
                {
                    OBook b = (OBook)books[i];
                    Hashtable targetWords = new Hashtable();
                    List<VoiceWord> bookWords = VoiceHandler.TokenizeString(b.BookObj.GetName());
                    VoiceHandler.MatchWordList(bookWords, unknownWords, targetWords);
                    float wordScore = 0;
                    if (targetWords.Count == 0)
                    {
                        // With a single book on screen, its name need not be spoken.
                        if (books.Count == 1)
                        {
                            wordScore = 1F;
                        }
                    }
                    else
                    {
                        wordScore = 1F;
                    }
                    if (wordScore != 0)
                    {
                        List<VoiceWord> newUnknownWords = new List<VoiceWord>();
                        newUnknownWords.AddRange(unknownWords);
                        for (int j = 0; j < newUnknownWords.Count; )
                        {
                            VoiceWord word = newUnknownWords[j];
                            if (targetWords[word.Word] != null)
                                newUnknownWords.RemoveAt(j);
                            else
                                j++;
                        }

                        int k = 0;
                        bool endbook = false;
                        while (!endbook)
                        {
                            // Pages are read from index 0 until getPage returns null. The chosen
                            // page is stored 1-based (k + 1) for BookCommand.
                            APage page = b.BookObj.Book.getPage(k);
                            if (page == null) break;
                            List<ARptBox> boxes = new List<ARptBox>();
                            page.GetBoxesList(boxes);
                            StringBuilder sb = new StringBuilder();
                            foreach (ARptBox box in boxes)
                            {
                                sb.Append(box.GetInnerText());
                                sb.Append(" ");
                            }
                            Hashtable targetWords2 = new Hashtable();
                            List<VoiceWord> bookWords2 = VoiceHandler.TokenizeString(sb.ToString());
                            VoiceHandler.MatchWordList(bookWords2, unknownWords, targetWords2);
                            float score = wordScore * targetWords2.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                            if (score > bestScore)
                            {
                                bestScore = score;
                                bestPointed = k+1;
                                bestBook = b;
                            }
                            // A page matching every spoken word ends the scan of this book.
                            if (score == 1) 
                                break;
                            k++;
                        }
                        k++;
                    }
                }
                if (bestPointed > -1)
                {
                    res = (res + bestScore) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1053, "VoiceRecognizerNavigator.GoToSectionBookCommand", "Command " + command.Name + ": the book \"" + bestBook.BookObj.GetName() + "\" is the target book.");
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(bestBook);
                    parameters.Add(bestPointed);
                    command.Param = parameters;
                    return res;
                }
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1054, "VoiceRecognizerNavigator.GoToSectionBookCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        #region Match read command
        private float EvaluateReadCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1114, "VoiceRecognizerAction.EvaluateReadCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);


            float bestscore = 0;
            VoiceIndeObj indeCmd = null;
            VoiceIndeObj indeForm = null;
            VoiceIndeObj indePanel = null;	
            List<VoiceParameter> panelFields = null;
            List<VoiceWord> bestUnknwonWords = new List<VoiceWord>();

            if (res > 0)
            {
                List<WebForm> activeForms = w.VoiceObj.GetActiveForms(w);
                foreach (WebForm f in activeForms)
                {
                    string guid_form = f.RTCGuid;
                    VoiceIndeObj indForm = w.VoiceObj.FindIndeObjByGuid(guid_form);	// finds the corresponding form in the vocab

                    // the vocab words which match with the sswl defining the form
                    Hashtable formWords = new Hashtable();
                    VoiceHandler.MatchWordList(indForm.Words, unknownWords, formWords); //formWords contains the form description
                    if ((formWords.Count > 0 || activeForms.Count == 1))
                    {
                        List<VoiceWord> formSswl = new List<VoiceWord>();
                        foreach (string s in formWords.Keys)
                        {
                            formSswl.Add(new VoiceWord(s));
                        }
                        List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
                        for (int j = 0; j < panels.Count; j++)
                        {
                            IDPanel p = (IDPanel)panels[j];
                            VoiceIndeObj indPanel = w.VoiceObj.FindIndeObjByGuid(p.iGuid);	// finds the corresponding panel in the vocab
                            Hashtable panelWords = new Hashtable();
                            VoiceHandler.MatchWordList(indPanel.Words, formSswl, panelWords);

                            // A panel on screen qualifies if the form words match it or if it has
                            // the focus. A focus-only match halves wordScore below.
                            if ((panelWords.Count > 0 || p.HasFocus()))
                            {
                                List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, indPanel); // gets the properties in the vocabulary panel 
                                List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                newUnknownWords.AddRange(unknownWords);
                                for (int k = 0; k < newUnknownWords.Count; )
                                {
                                    VoiceWord word = newUnknownWords[k];
                                    if (formWords[word.Word] != null)
                                        newUnknownWords.RemoveAt(k);
                                    else if (newUnknownWords[k].LanguageToken)
                                        newUnknownWords.RemoveAt(k);
                                    else
                                        k++;
                                }
                                Hashtable assignParams = new Hashtable();
                                // the fields the user wants to read
                                List<VoiceParameter> fieldsForReading = VoiceHandler.CheckFieldsName(w, newUnknownWords, fieldNames, assignParams, true);

								// remove the words assigned to the read fields
								if (fieldsForReading.Count > 0)
                                {
									for (int k = 0; k < newUnknownWords.Count; )
									{
										VoiceWord word = newUnknownWords[k];
										if (assignParams[word.Word] != null)
											newUnknownWords.RemoveAt(k);
										else if (newUnknownWords[k].LanguageToken)
											newUnknownWords.RemoveAt(k);
										else
											k++;
									}
                                   	// then remove such fields also from fieldNames, which now is only used to assign parameters
									for (int l = 0; l < fieldNames.Count; )
									{
										bool isRead = false;
										foreach (VoiceParameter fl in fieldsForReading)
										{
											if (fl.Name.Equals(fieldNames[l].Name, StringComparison.CurrentCultureIgnoreCase))
											{
												isRead = true;
												break;
											}
										}
										if (isRead)
											fieldNames.Remove(fieldNames[l]);
										else
											l++;
           							}
                                }
                                int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);

                                if (validated == 0)
                                {
                                    List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                    for (int l = 0; l < fieldNames.Count; l++)
                                    {
                                        VoiceParameter param = fieldNames[l];
                                        if (param.Descriptive)
                                        {
                                            {
                                                paramsTokenized.Add(param);
                                            }
                                        }
                                    }
                                    validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                }

                                float wordScore = 1;
								if (panelWords.Count == 0 && p.HasFocus())
									wordScore=0.5F;

                                foreach (string s in assignParams.Keys)
                                {
                                    formSswl.Add(new VoiceWord(s));
                                }
                                float score = wordScore * formSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                if (score > bestscore)
                                {
                                    bestscore = score;
                                    indeCmd = null;
                                    indeForm = indForm;
                                    indePanel = indPanel;	 

                                    panelFields = fieldsForReading;
                                    bestUnknwonWords.Clear();
                                    bestUnknwonWords.AddRange(newUnknownWords);
                                }
                            }
                        }
                    }
                }

                List<VoiceIndeObj> cmds = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_CMD);			// visible button commands on screen
                for (int i = 0; i < cmds.Count; i++)
                {
                    // the words describing the command name
                    VoiceIndeObj cmd = cmds[i];

                    Hashtable cmdWords = new Hashtable();
                    VoiceHandler.MatchWordList(cmd.Words, unknownWords, cmdWords);
                    if (cmdWords.Count > 0)
                    {
                        List<VoiceWord> cmdSswl = new List<VoiceWord>();
                        foreach (string s in cmdWords.Keys)
                        {
                            cmdSswl.Add(new VoiceWord(s));
                        }

                        if (cmd.CustomData != null)
                        {
                            VoiceIndeObj form = w.VoiceObj.FindIndeObjByGuid(cmd.CustomData);  // it is the form containing the panel this command refers to

                            // the display name and the matching words
                            Hashtable formWords = new Hashtable();
                            VoiceHandler.MatchWordList(form.Words, cmdSswl, formWords);
                            if (formWords.Count == cmdSswl.Count)
                            {
                                List<VoiceIndeObj> panels = w.VoiceObj.FindIndeObjChildren(form.GUID, form.Type, VoiceHandler.OT_PANEL);
                                for (int j = 0; j < panels.Count; j++)
                                {
                                    VoiceIndeObj p = panels[j];
                                    Hashtable targetWords = new Hashtable(); // the panel words which match with the spoken ones
                                    VoiceHandler.MatchWordList(p.Words, cmdSswl, targetWords);
                                    if (targetWords.Count == cmdSswl.Count)         // this panel is the selected one if all its words are contained in the spoken ones
                                    {
                                        List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, p); // gets the properties in the vocabulary panel 
                                        List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                        newUnknownWords.AddRange(unknownWords);
                                        for (int k = 0; k < newUnknownWords.Count; )
                                        {
                                            VoiceWord word = newUnknownWords[k];
                                            if (formWords[word.Word] != null)
                                                newUnknownWords.RemoveAt(k);
                                            else if (newUnknownWords[k].LanguageToken)
                                                newUnknownWords.RemoveAt(k);
                                            else
                                                k++;
                                        }
                                        Hashtable assignParams = new Hashtable();
                                        List<VoiceParameter> fieldsForReading = VoiceHandler.CheckFieldsName(w, newUnknownWords, fieldNames, assignParams, true);
                                        if (fieldsForReading.Count > 0)
                                        {
                                            for (int k = 0; k < newUnknownWords.Count; )
                                            {
                                                VoiceWord word = newUnknownWords[k];
                                                if (assignParams[word.Word] != null)
                                                    newUnknownWords.RemoveAt(k);
                                                else if (newUnknownWords[k].LanguageToken)
                                                    newUnknownWords.RemoveAt(k);
                                                else
                                                    k++;
                                            }
                                            for (int l = 0; l < fieldNames.Count; )
                                            {
                                                bool isRead = false;
                                                foreach (VoiceParameter fl in fieldsForReading)
                                                {
                                                    if (fl.Name.Equals(fieldNames[l].Name, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        isRead = true;
                                                        break;
                                                    }
                                                }
                                                if (isRead)
                                                    fieldNames.Remove(fieldNames[l]);
                                                else
                                                    l++;
                                            }
                                            int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);
                                            if (validated == 0)
                                            {
                                                List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                                for (int l = 0; l < fieldNames.Count; l++)
                                                {
                                                    VoiceParameter param = fieldNames[l];
                                                    if (param.Descriptive)
                                                    {
                                                        paramsTokenized.Add(param);
                                                    }
                                                }
                                                validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                            }

                                            float wordScore = 1;
                                            foreach (string s in assignParams.Keys)
                                            {
                                                cmdSswl.Add(new VoiceWord(s));
                                            }
                                            float score = wordScore * cmdSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                            if (score > bestscore)
                                            {
                                                bestscore = score;
                                                indeCmd = cmd;
                                                indeForm = form;
                                                indePanel = p;
                                                panelFields = fieldsForReading;
                                                bestUnknwonWords.Clear();
                                                bestUnknwonWords.AddRange(newUnknownWords);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (indePanel != null)
                {
                    res = (res + bestscore) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1115, "VoiceRecognizerAction.EvaluateFindCommand",
                        "Command " + command.Name + ": the panel \"" + indePanel.Name + "\" in the form \"" +
                        indeForm.Name + "\" is the target page."
                    );
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    // Param for read: activating command (may be null), form, panel, fields to
                    // read, remaining words. ExecuteReadCommand reads it by these positions.
                    parameters.Add(indeCmd);    // to activate the form containing the panel, can be null
                    parameters.Add(indeForm);   // the form
                    parameters.Add(indePanel);  // the panel
                    parameters.Add(panelFields); // the fields to read
                    parameters.Add(bestUnknwonWords);
                    command.Param = parameters;
                    return res;
                }
            }
            return 0;
        }
        #endregion

        #region Match read book command
        private float EvaluateReadBookCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1055, "VoiceRecognizerNavigator.EvaluateReadBookCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);

            if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1056, "VoiceRecognizerNavigator.EvaluateReadBookCommand", "Command " + command.Name + ": no unknown words found. This is not the right command.");
                w.DTTObj.AddParameter("", "", "command score", 0);
                return 0;
            }

            if (res > 0)
            {
                List<Object> books = w.VoiceObj.FindOnScreen(VoiceHandler.OT_BOOK);
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1057, "VoiceRecognizerNavigator.EvaluateReadBookCommand", "Command " + command.Name + ": " + books.Count + " book found on screen.");
                float bestScore = 0;
                OBook bestBook = null;
                ARptBox bestRead = null;
                for (int i = 0; i < books.Count; i++)
                {
                    OBook b = (OBook)books[i];
                    Hashtable targetWords = new Hashtable();
                    List<VoiceWord> bookWords = VoiceHandler.TokenizeString(b.BookObj.Book.Name);
                    VoiceHandler.MatchWordList(bookWords, unknownWords, targetWords);
                    float wordScore = 0;
                    if (targetWords.Count == 0)
                    {
                        if (books.Count == 1)
                        {
                            wordScore = 1F;
                        }
                    }
                    else
                    {
                        wordScore = 1F;
                    }
                    if (wordScore != 0)
                    {
                        List<VoiceWord> newUnknownWords = new List<VoiceWord>();
                        newUnknownWords.AddRange(unknownWords);
                        for (int j = 0; j < newUnknownWords.Count; )
                        {
                            VoiceWord word = newUnknownWords[j];
                            if (targetWords[word.Word] != null)
                                newUnknownWords.RemoveAt(j);
                            else
                                j++;
                        }

                        int k = 0;
                        bool endbook = false;
                        while (!endbook)
                        {
                            APage page = b.BookObj.Book.getPage(k);
                            if (page == null) break;
                            List<ARptBox> boxes = new List<ARptBox>();
                            page.GetBoxesList(boxes);
                            foreach (ARptBox box in boxes)
                            {
                                Hashtable targetWords2 = new Hashtable();
                                List<VoiceWord> bookWords2 = VoiceHandler.TokenizeString(box.GetToolTip());
                                VoiceHandler.MatchWordList(bookWords2, unknownWords, targetWords2);
                                // Each box is matched by its tooltip, and the best box's inner
                                // text is what gets read aloud.
                                float score = wordScore * targetWords2.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                if (score > bestScore)
                                {
                                    bestScore = score;
                                    bestRead = box;
                                    bestBook = b;
                                }
                            }
                            k++;
                        }
                    }
                }
                if (bestRead != null)
                {
                    res = (res + bestScore) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1058, "VoiceRecognizerNavigator.EvaluateReadBookCommand", "Command " + command.Name + ": the book \"" + bestBook.BookObj.GetName() + "\" is the target book.");
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(bestRead);
                    command.Param = parameters;
                    return res;
                }
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1059, "VoiceRecognizerNavigator.EvaluateReadBookCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
		#endregion
		
        #region Match count command
        private float EvaluateCountCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1060, "VoiceRecognizerAction.EvaluateCountCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);


            float bestscore = 0;
            VoiceIndeObj indeCmd = null;
            VoiceIndeObj indeForm = null;
            VoiceIndeObj indePanel = null;
            List<VoiceParameter> panelFields = null;
            List<VoiceWord> bestUnknwonWords = new List<VoiceWord>();

            if (res > 0)
            {
                List<WebForm> activeForms = w.VoiceObj.GetActiveForms(w);
                foreach (WebForm f in activeForms)
                {
                    string guid_form = f.RTCGuid;
                    VoiceIndeObj indForm = w.VoiceObj.FindIndeObjByGuid(guid_form);	// finds the corresponding form in the vocab

                    // the vocab words which match with the sswl defining the form
                    Hashtable formWords = new Hashtable();
                    VoiceHandler.MatchWordList(indForm.Words, unknownWords, formWords); //formWords contains the form description
                    if (formWords.Count > 0 || activeForms.Count == 1)
                    {
                        List<VoiceWord> formSswl = new List<VoiceWord>();
                        foreach (string s in formWords.Keys)
                        {
                            formSswl.Add(new VoiceWord(s));
                        }
                        List<VoiceIndeObj> panels = w.VoiceObj.FindIndeObjChildren(indForm.GUID, indForm.Type, VoiceHandler.OT_PANEL); // returns the panels defined in the form (vocab)
                        for (int j = 0; j < panels.Count; j++)
                        {
                            VoiceIndeObj p = panels[j];
                            Hashtable targetWords = new Hashtable(); // the panel words which match with the spoken ones
                            VoiceHandler.MatchWordList(p.Words, formSswl, targetWords);
                            if (targetWords.Count == formSswl.Count)        // this panel is the selected one if all its words are contained in the spoken ones
                            {
                                List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, p); // gets the properties in the vocabulary panel 
                                List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                newUnknownWords.AddRange(unknownWords);
                                for (int k = 0; k < newUnknownWords.Count; )
                                {
                                    VoiceWord word = newUnknownWords[k];
                                    if (formWords[word.Word] != null)
                                        newUnknownWords.RemoveAt(k);
                                    else if (newUnknownWords[k].LanguageToken)
                                        newUnknownWords.RemoveAt(k);
                                    else
                                        k++;
                                }
                                Hashtable assignParams = new Hashtable();
                                List<VoiceParameter> countFields = VoiceHandler.CheckFieldsName(w, newUnknownWords, fieldNames, assignParams, true);
                                if (countFields.Count > 0)
                                {
                                    for (int k = 0; k < newUnknownWords.Count; )
                                    {
                                        VoiceWord word = newUnknownWords[k];
                                        if (assignParams[word.Word] != null)
                                            newUnknownWords.RemoveAt(k);
                                        else if (newUnknownWords[k].LanguageToken)
                                            newUnknownWords.RemoveAt(k);
                                        else
                                            k++;
                                    }
                                    for (int l = 0; l < fieldNames.Count; )
                                    {
                                        bool isNamed = false;
                                        foreach (VoiceParameter fl in countFields)
                                        {
                                            if (fl.Name.Equals(fieldNames[l].Name, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                isNamed = true;
                                                break;
                                            }
                                        }
                                        if (isNamed)
                                            fieldNames.Remove(fieldNames[l]);
                                        else
                                            l++;
                                    }
                                }

                                int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);
                                if (validated == 0)
                                {
                                    List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                    List<VoiceParameter> paramsAllChar = new List<VoiceParameter>();
                                    for (int l = 0; l < fieldNames.Count; l++)
                                    {
                                        VoiceParameter param = fieldNames[l];
                                        if (param.Descriptive)
                                        {
                                            paramsTokenized.Add(param);
                                        }
                                        if (param.Type==Glb.DT_CHAR || param.Type == Glb.DT_CHAR_FIXED)
                                        {
                                            paramsAllChar.Add(param);
                                        }
                                    }

                                    // For count, text is first fitted to char fields. Descriptive
                                    // fields are tried only if words remain.
                                    validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsAllChar, assignParams, true);
                                    if (newUnknownWords.Count > 0)
                                    {
                                        validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                    }
                                }

                                float wordScore = 1;
                                foreach (string s in assignParams.Keys)
                                {
                                    formSswl.Add(new VoiceWord(s));
                                }
                                float score = wordScore * formSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                if (score > bestscore)
                                {
                                    bestscore = score;
                                    indeCmd = null;
                                    indeForm = indForm;
                                    indePanel = p;
                                    panelFields = countFields;
                                    bestUnknwonWords.Clear();
                                    bestUnknwonWords.AddRange(newUnknownWords);
                                }
                            }
                        }
                    }
                }

                List<VoiceIndeObj> cmds = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_CMD);			// visible button commands on screen
                for (int i = 0; i < cmds.Count; i++)
                {
                    // the words describing the command name
                    VoiceIndeObj cmd = cmds[i];

                    Hashtable cmdWords = new Hashtable();
                    VoiceHandler.MatchWordList(cmd.Words, unknownWords, cmdWords);
                    if (cmdWords.Count > 0)
                    {
                        List<VoiceWord> cmdSswl = new List<VoiceWord>();
                        foreach (string s in cmdWords.Keys)
                        {
                            cmdSswl.Add(new VoiceWord(s));
                        }

                        if (cmd.CustomData != null)
                        {
                            VoiceIndeObj form = w.VoiceObj.FindIndeObjByGuid(cmd.CustomData);  // it is the form containing the panel this command refers to

                            // the display name and the matching words
                            Hashtable formWords = new Hashtable();
                            VoiceHandler.MatchWordList(form.Words, cmdSswl, formWords);
                            if (formWords.Count == cmdSswl.Count)
                            {
                                List<VoiceIndeObj> panels = w.VoiceObj.FindIndeObjChildren(form.GUID, form.Type, VoiceHandler.OT_PANEL);
                                for (int j = 0; j < panels.Count; j++)
                                {
                                    VoiceIndeObj p = panels[j];
                                    Hashtable targetWords = new Hashtable(); // the panel words which match with the spoken ones
                                    VoiceHandler.MatchWordList(p.Words, cmdSswl, targetWords);
                                    if (targetWords.Count == cmdSswl.Count)         // this panel is the selected one if all its words are contained in the spoken ones
                                    {
                                        List<VoiceParameter> fieldNames = GetFieldsArrayFromVoiceObj(w, p); // gets the properties in the vocabulary panel 
                                        List<VoiceWord> newUnknownWords = new List<VoiceWord>(); // gets the remaining words (apart those used to locate form and panel names
                                        newUnknownWords.AddRange(unknownWords);
                                        for (int k = 0; k < newUnknownWords.Count; )
                                        {
                                            VoiceWord word = newUnknownWords[k];
                                            if (formWords[word.Word] != null)
                                                newUnknownWords.RemoveAt(k);
                                            else if (newUnknownWords[k].LanguageToken)
                                                newUnknownWords.RemoveAt(k);
                                            else
                                                k++;
                                        }
                                        
                                        Hashtable assignParams = new Hashtable();
                                        List<VoiceParameter> countFields = VoiceHandler.CheckFieldsName(w, newUnknownWords, fieldNames, assignParams, true);
                                        if (countFields.Count > 0)
                                        {
                                            for (int k = 0; k < newUnknownWords.Count; )
                                            {
                                                VoiceWord word = newUnknownWords[k];
                                                if (assignParams[word.Word] != null)
                                                    newUnknownWords.RemoveAt(k);
                                                else if (newUnknownWords[k].LanguageToken)
                                                    newUnknownWords.RemoveAt(k);
                                                else
                                                    k++;
                                            }
                                            for (int l = 0; l < fieldNames.Count; )
                                            {
                                                bool isNamed = false;
                                                foreach (VoiceParameter fl in countFields)
                                                {
                                                    if (fl.Name.Equals(fieldNames[l].Name, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        isNamed = true;
                                                        break;
                                                    }
                                                }
                                                if (isNamed)
                                                    fieldNames.Remove(fieldNames[l]);
                                                else
                                                    l++;
                                            }
                                            int validated = VoiceHandler.TestInsert(w, newUnknownWords, fieldNames, assignParams, true);
                                            if (validated == 0)
                                            {
                                                List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                                                for (int l = 0; l < fieldNames.Count; l++)
                                                {
                                                    VoiceParameter param = fieldNames[l];
                                                    if (param.Descriptive)
                                                    {
                                                        paramsTokenized.Add(param);
                                                    }
                                                }
                                                validated = VoiceParameter.checkFieldsText(w, newUnknownWords, paramsTokenized, assignParams, true);
                                            }

                                            float wordScore = 1;
                                            foreach (string s in assignParams.Keys)
                                            {
                                                cmdSswl.Add(new VoiceWord(s));
                                            }
                                            float score = wordScore * cmdSswl.Count / VoiceHandler.NotLanguageTokens(unknownWords);
                                            if (score > bestscore)
                                            {
                                                bestscore = score;
                                                indeCmd = cmd;
                                                indeForm = form;
                                                indePanel = p;
                                                panelFields = countFields;
                                                bestUnknwonWords.Clear();
                                                bestUnknwonWords.AddRange(newUnknownWords);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (indePanel != null)
                {
                    res = (res + bestscore) / 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1161, "VoiceRecognizerAction.EvaluateCountCommand",
                        "Command " + command.Name + ": the panel \"" + indePanel.Name + "\" in the form \"" +
                        indeForm.Name + "\" is the target page."
                    );
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(indeCmd);    // to activate the form containing the panel
                    parameters.Add(indeForm);   // the form
                    parameters.Add(indePanel);  // the panel
                    parameters.Add(panelFields);
                    parameters.Add(bestUnknwonWords);
                    command.Param = parameters;
                    return res;
                }
            }
            return 0;
        }
        #endregion
		
        #region Match delete field command
        private float EvaluateDeleteFieldCommand(WebEntryPoint w, List<VoiceWord> list, VoiceCommand command)
        {
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1089, "VoiceRecognizerAction.EvaluateDeleteFieldCommand", "Command " + command.Name + ": evaluate command.");
            List<VoiceWord> unknownWords = new List<VoiceWord>();
            float res = command.Match(w, list, unknownWords);
            w.DTTObj.AddParameter("", "", "command score", res);
            if (res > 0)
            {
                List<Object> panels = w.VoiceObj.FindOnScreen(VoiceHandler.OT_PANEL);
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1090, "VoiceRecognizerAction.EvaluateDeleteFieldCommand", "Command " + command.Name + ": " + panels.Count + " panels found on screen.");
                // remove from the panel list the unapproriate panels
                int i;
                for (i = 0; i < panels.Count; i++)
                {
                    w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                }
                for (i = 0; i < panels.Count; )
                {
                    IDPanel p = (IDPanel)panels[i];
                    
                    // Only panels in PS_UPDATE status can have a field cleared.
                    if (p.Status() != (int)Glb.PS_UPDATE)
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption() + " (removed)");
                        panels.Remove(p);
                    }
                    else
                    {
                        w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
                        i++;
                    }
                }
                IDPanel targetPanel = null;
                VoiceParameter targetField = null;

                float targetPanelScore = 0;
                for (i = 0; i < panels.Count; i++)
                {
                    IDPanel p = (IDPanel)panels[i];

                    // With no words, the focused panel's focused column is the field to clear.
                    if (VoiceHandler.NotLanguageTokens(unknownWords) == 0)
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1091, "VoiceRecognizerAction.EvaluateDeleteFieldCommand", "Command " + command.Name + ": no unknown words found.");
                        if (p.HasFocus())
                        {
                            List<VoiceParameter> fieldNames = GetFieldsArrayFromPanel(p, VRA_INSERT); 
                            Hashtable assignParams = new Hashtable();
                            int focusColumn = p.FocusedColumn();
                            for (int j = 0; j < fieldNames.Count; j++)
                            {
                                VoiceParameter param = fieldNames[j];
                                PField pf = (PField)param.Obj;
                                if (focusColumn != -1 && pf.Equals(p.bFields(focusColumn)))
                                {
                                    {
                                        res = (res + 1) / 2;
                                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1092, "VoiceRecognizerAction.EvaluateDeleteFieldCommand", "Command " + command.Name + ": " + p.GetDTTCaption() + " is the target panel");
                                        w.DTTObj.AddParameter("", "", "score", res);
                                        List<Object> parameters = new List<Object>();
                                        parameters.Add(p);
                                        parameters.Add(param);
                                        command.Param = parameters;
                                        return res;
                                    }
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1093, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": " + unknownWords.Count + " unknown words found");
                        int k;
                        for (k = 0; k < unknownWords.Count; k++)
                        {
                            w.DTTObj.AddParameter("", "", "unknown word", unknownWords[k].Word);
                        }

                        VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(p.iGuid);
                        Hashtable targetWords = new Hashtable();
                        VoiceHandler.MatchWordList(pind.Words, unknownWords, targetWords);
                        //this panel is the selected one if, for any uknownWord, the panel has the same property description:
                        //or some panels are offered but not a row, or only one panel is offered, or it has the focus
                        float wordScore = 0;
                        if (targetWords.Count == 0)
                        {
                            if (panels.Count == 1 || p.HasFocus())
                            {
                                wordScore = 1;
                            }
                        }
                        else if (res == 0)
                        {
                            wordScore = 0;
                        }
                        else
                        {
                            wordScore = 1;
                        }
                        if (wordScore != 0 )
                        {
                            List<VoiceParameter> fieldNames = GetFieldsArrayFromPanel(p, VRA_INSERT);
                            Hashtable assignParams = new Hashtable();
                            List<VoiceWord> newUnknownWords = new List<VoiceWord>();
                            newUnknownWords.AddRange(unknownWords);
                            int j;
                            for (j = 0; j < newUnknownWords.Count; )
                            {
                                VoiceWord word = newUnknownWords[j];
                                if (targetWords.ContainsKey(word.Word))
                                    newUnknownWords.RemoveAt(j);
                                else
                                    j++;
                            }
                            if (newUnknownWords.Count > 0 && newUnknownWords[j-1].LanguageToken)
                                newUnknownWords.RemoveAt(j - 1);
                            
                            List<VoiceWord> oldUnknownWords = new List<VoiceWord>();
                            oldUnknownWords.AddRange(unknownWords);

                            int idxFocus = p.FocusedColumn();
                            for (int n = 0; n < fieldNames.Count; n++)
                            {
                                VoiceParameter param = fieldNames[n];
                                PField pf = (PField)param.Obj;
                                // With words present, only the focused column is considered as the
                                // field to clear. The panel words decide which panel.
                                if (idxFocus != -1 && pf.Equals(p.bFields(idxFocus)))
                                {
                                    IEnumerator enu = assignParams.Keys.GetEnumerator();
                                    IEnumerator en = assignParams.Values.GetEnumerator();
                                    while (enu.MoveNext() && en.MoveNext())
                                    {
                                        targetWords[enu.Current] = en.Current;
                                    }
                                    float score = wordScore * targetWords.Count / VoiceHandler.NotLanguageTokens(unknownWords);

                                    if (score > targetPanelScore)
                                    {
                                        targetPanelScore = score;
                                        targetPanel = p;
                                        targetField = param;
                                    }
                                }
                            }
                        }
                    }
                }
                if (targetPanel != null)
                {
                    res = (targetPanelScore +  res)/ 2;
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1094, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": the panel \"" + targetPanel.GetDTTCaption() + "\" is the target panel");
                    w.DTTObj.AddParameter("", "", "score", res);
                    List<Object> parameters = new List<Object>();
                    parameters.Add(targetPanel);
                    parameters.Add(targetField);
                    command.Param = parameters;
                    return res;
                }
                else
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1095, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + ": no target panel found");
            }
            w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1096, "VoiceRecognizerAction.EvaluateInsertCommand", "Command " + command.Name + " is not the right command.");
            w.DTTObj.AddParameter("", "", "score", 0);
            return 0;
        }
        #endregion

        /// <summary>
        /// Executes the action command.
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <returns>the string to be sent to the client.</returns>
        #region Execute action command
        public override string ExecuteCommand(WebEntryPoint w)
        {
            if (bestCmd.Index == VRA_LOCK)
            {
                ExecuteLockCommand();
                // The command description is a format template, filled with the panel caption or
                // the value named below.
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_UNLOCK)
            {
                ExecuteUnlockCommand();
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_DUPLICATE)
            {
                int row = ExecuteDuplicateCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(row)).stringValue();
            }
            else if (bestCmd.Index == VRA_DELETE)
            {
                ExecuteDeleteCommand();
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_SAVE)
            {
                ExecuteSaveCommand();
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_CANCEL)
            {
                ExecuteCancelCommand();
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_REFRESH)
            {
                ExecuteRefreshCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_EXPORT)
            {
                ExecuteExportCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_PRINT)
            {
                ExecutePrintCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_CANCELSELECTION)
            {
                ExecuteCancelSelectionCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_SELECTALL)
            {
                ExecuteSelectAllCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_REVERTSELECTION)
            {
                ExecuteRevertSelectionCommand();
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_INSERT)
            {
                ExecuteInsertCommand(w);
                List<Object> param = (List<Object>)bestCmd.Param;
                IDPanel panel = (IDPanel)param[0];
                List<VoiceParameter> values = new List<VoiceParameter>();
                if (param.Count > 1)
                    values = (List<VoiceParameter>)param[1];
                StringBuilder sb= new StringBuilder();
                for (int i = 0; i < values.Count; i++)
                {
                    VoiceParameter p = values[i];
                    List<VoiceWord> text = p.text;
                    if (text.Count > 0)
                    {
                        PField pf = (PField)values[i].Obj;
                        sb.Append(p.Name);
                        sb.Append(" ");
                        for (int j = 0; j < text.Count; j++)
                        {
                            // Long dictated values are cut in the spoken reply after more than
                            // MAX_LEN_DYNLKE words, marked with "...".
                            if (j > MAX_LEN_DYNLKE)
                            {
                                sb.Append("...");
                                break;
                            }
                            sb.Append(text[j].Word);
                            sb.Append(" ");
                        }
                    }
                }
                return (IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(sb.ToString()), new IDVariant(panel.GetDTTCaption())).stringValue());
            }
            else if (bestCmd.Index == VRA_WRITE)
            {
                ExecuteWriteCommand();
                IDPanel panel = (IDPanel)((List<Object>)bestCmd.Param)[0];
                List<VoiceParameter> values = (List<VoiceParameter>)((List<Object>)bestCmd.Param)[1];
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < values.Count; i++)
                {
                    VoiceParameter p = values[i];
                    List<VoiceWord> text = p.text;
                    if (text.Count > 0)
                    {
                        PField pf = (PField)values[i].Obj;
                        sb.Append(p.Name);
                        sb.Append(" ");
                        for (int j = 0; j < text.Count; j++)
                        {
                            if (j > MAX_LEN_DYNLKE)
                            {
                                sb.Append("...");
                                break;
                            }
                            sb.Append(text[j].Word);
                            sb.Append(" ");
                        }
                    }
                }
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(sb.ToString()), new IDVariant(panel.GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_DUPLICATEROW)
            {
                ExecuteDuplicateRowCommand();
                IDPanel panel = (IDPanel)((List<Object>)bestCmd.Param)[0];
                int row = (int)((List<Object>)bestCmd.Param)[1];
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(System.Convert.ToString(row)), new IDVariant(panel.GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_DELETEROW)
            {
                ExecuteDeleteRowCommand();
                IDPanel panel = (IDPanel)((List<Object>)bestCmd.Param)[0];
                int row = (int)((List<Object>)bestCmd.Param)[1];
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(System.Convert.ToString(row)), new IDVariant(panel.GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_SELECT)
            {
                ExecuteSelectCommand();
                IDPanel panel = (IDPanel)((List<Object>)bestCmd.Param)[0];
                List<int> rows = (List<int>)((List<Object>)bestCmd.Param)[1];
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < rows.Count; i++)
                {
                    sb.Append(rows[i]);
                    sb.Append(" ");
                }
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(sb.ToString()), new IDVariant(panel.GetDTTCaption())).stringValue();
            }
            else if (bestCmd.Index == VRA_RUN)
            {
                ExecuteRunCommand(w);
                List<Object> param = (List<Object>)bestCmd.Param;
				VoiceIndeObj procOrCMD = (VoiceIndeObj)param[2];
				// When the procedure was matched directly there is no activating command, so its
				// own name is spoken.
				if( procOrCMD == null)
					// no activating command
                	procOrCMD = (VoiceIndeObj)param[0];
			
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(procOrCMD.Name)).stringValue();
            }
            else if (bestCmd.Index == VRA_FIND)
            {
                int count=ExecuteFindCommand(w);
                // -1 means the form, the panel or query status was not reached, and the reply is
                // "???".
                if( count >=0 )
                    return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(count)).stringValue();
                else
                return "???";
            }
            else if (bestCmd.Index == VRA_CLOSE)
            {
                ExecuteCloseCommand(w);
                LinkedList<WebForm> forms = (LinkedList<WebForm>)bestCmd.Param;
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(forms.First.Value.Caption())).stringValue();
            }
            else if (bestCmd.Index == VRA_CLOSEALL)
            {
                ExecuteCloseAllCommand(w);
                return IDL.FormatMessage(new IDVariant(bestCmd.Description)).stringValue();
            }
            else if (bestCmd.Index == VRA_OPEN)
            {
                ExecuteOpenCommand(w);
                List<Object> param = (List<Object>)bestCmd.Param;
                VoiceIndeObj btn = (VoiceIndeObj)param[0];
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(btn.Name)).stringValue();
            }
            else if (bestCmd.Index == VRA_STOP)
            {
                ExecuteStopCommand(w);
                return "";
            }
            else if (bestCmd.Index == VRA_FINDBOOK)
            {
                ExecuteGoToSectionBookCommand(w);
                return "";
            }
            else if (bestCmd.Index == VRA_READ)
            {
                List<Object> res = ExecuteReadCommand(w);
                if( res != null )
                {
                    IDPanel pan = (IDPanel)res[0];
                    List<VoiceParameter> paramList = (List<VoiceParameter>)res[1];
                    // clear is true when the form was opened by a command for this read. That form
                    // is unloaded after its values are taken.
                    bool clear = (bool)res[2];

                    List<PField> fields = new List<PField>(pan.Fields);

                    if (paramList != null && paramList.Count>0)
                    {
                        string readstr = "";
                        foreach( VoiceParameter p1 in paramList )
                        {
                            foreach (PField p2 in fields)
                            {
                                if (p1.Name.Equals(p2.Header))
                                {
                                    readstr += p2.bValues(pan.AttR).Value.stringValue()+" ";
                                }
                            }
                        }
                        if (clear)
                            w.UnloadForm(pan.Parent.FormIdx);
						
						// the description holds the message for a value and, after ';', the message for no value
						string[] commandDesc = bestCmd.Description.Split(';');
                        if (readstr.Trim().Length > 0)
                            return IDL.FormatMessage(new IDVariant(commandDesc[0]), new IDVariant(readstr)).stringValue();
                        if (commandDesc.Length > 1)
                            return commandDesc[1];
                        return "";
                    }
                    else
                    {
                        // With no named fields, the focused column's value of the current record
                        // is read.
                        int idx = pan.FocusedColumn();
                        string readstr = idx >= 0 ? fields[idx].bValues(pan.AttR).Value.stringValue() + " " : "";
                        if (clear)
                            w.UnloadForm(pan.Parent.FormIdx);
						
						string[] commandDesc = bestCmd.Description.Split(';');
                        if (readstr.Trim().Length > 0)
                            return IDL.FormatMessage(new IDVariant(commandDesc[0]), new IDVariant(readstr)).stringValue();
                        if (commandDesc.Length > 1)
                            return commandDesc[1];
                        return "";
                    }
                }
            }
            else if (bestCmd.Index == VRA_COUNT)
            {
                int count = ExecuteCountCommand(w);
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(count)).stringValue();
            }
            else if (bestCmd.Index == VRA_READBOOK)
            {
                String read = ExecuteReadBookCommand(w);
                return IDL.FormatMessage(new IDVariant(bestCmd.Description), new IDVariant(read.Trim())).stringValue();
            }
            else if (bestCmd.Index == VRA_DELETEFIELD)
            {
                ExecuteDeleteFieldCommand();
                return bestCmd.Description;
            }
            return "";
        }

        private void ExecuteLockCommand()
        {
            ((IDPanel)bestCmd.Param).set_Locked(true);
        }

        private void ExecuteUnlockCommand()
        {
            ((IDPanel)bestCmd.Param).set_Locked(false);
        }


        private int ExecuteDuplicateCommand()
        {
            IDPanel p = (IDPanel)bestCmd.Param;
            // The current position is captured before duplicating, so the reply reports the source
            // row.
            int row = p.ActualPosition();
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_DUPLICATE, 0, true);
            return row;
        }

        private void ExecuteDeleteCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_DELETE, 0, true);
        }

        private void ExecuteSaveCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_UPDATE, 0, true);
        }

        private void ExecuteCancelCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_CANCEL, 0, true);
        }

        private void ExecuteRefreshCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_REQUERY, 0, true);
        }

        private void ExecuteExportCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_CSV, 0, true);
        }

        private void ExecutePrintCommand()
        {
            ((IDPanel)bestCmd.Param).PanelCommand((int)Glb.PCM_PRINT, 0, true);
        }

        private void ExecuteCancelSelectionCommand()
        {
            IDPanel p = (IDPanel)bestCmd.Param;
            // Multiple selection is shown first, otherwise the selection change would not be
            // visible.
            if (!p.ShowMultipleSel())
            {
                p.set_ShowMultipleSel(true, true);
            }
            p.ChangeSelection(0);
        }

        private void ExecuteSelectAllCommand()
        {
            IDPanel p = (IDPanel)bestCmd.Param;
            if (!p.ShowMultipleSel())
            {
                p.set_ShowMultipleSel(true, true);
            }
            p.ChangeSelection(2);
        }

        private void ExecuteRevertSelectionCommand()
        {
            IDPanel p = (IDPanel)bestCmd.Param;
            if (!p.ShowMultipleSel())
            {
                p.set_ShowMultipleSel(true, true);
            }
            p.ChangeSelection(1);
        }

        private void ExecuteCloseCommand(WebEntryPoint w)
        {
            LinkedList<WebForm> formSs = (LinkedList<WebForm>)bestCmd.Param;
            w.UnloadForm(formSs.First.Value.FormIdx);
        }

        private void ExecuteCloseAllCommand(WebEntryPoint w)
        {
            w.HandleCloseAllEvent(null);
        }

        private void ExecuteInsertCommand(WebEntryPoint w)
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            IDPanel p = (IDPanel)param[0];
            List<VoiceParameter> values = new List<VoiceParameter>();
            if (param.Count > 1)
                values = (List<VoiceParameter>)((List<Object>)bestCmd.Param)[1];

            // The panel enters insert mode before the values are typed into the selected row.
            // ReValidate runs only after all fields are set.
            p.PanelCommand((int)Glb.PCM_INSERT, 0, true);

            for (int k = 0; k < values.Count; k++)
            {
                VoiceParameter param2 = values[k];
                List<VoiceWord> text = param2.text;
                if (text.Count > 0)
                {
                    PField pf = (PField)(values[k].Obj);
                    StringBuilder sb = new StringBuilder();
                    int j;
                    for (j = 0; j < text.Count; j++)
                    {
                        {
                            sb.Append(text[j].Word);
                            sb.Append(" ");
                        }
                    }
                    string str = sb.ToString().Trim();
                    // Only the first letter is capitalized. The rest of the dictated text keeps
                    // its case.
                    str = char.ToUpper(str[0]) + (str.Length > 1 ? str.Substring(1) : string.Empty);
                    string insertedValue = "";
                    // Fields shown on more than one row keep their last text, and the dictated
                    // words are appended after it.
                    if ((p.Layout() == Glb.PANEL_LIST && pf.ListNumRow > 0) ||
                        (p.Layout() == Glb.PANEL_FORM && pf.FormNumRow > 0))
                    {
                        insertedValue = pf.bValues(p.SelectedRow()).LastRDText + " ";
                    }
                    String ident = pf.Values[p.SelectedRow()].GetRD3Ident();
                    p.RD3ValChange(ident, insertedValue + str);
                    if (pf.IdxPanel>0)
                    {
                        // For a lookup field the typed text is narrowed against the lookup rows.
                        // With no rows, one character is dropped and the text is retried, down to
                        // 3 characters. With several rows, a row is picked by its tokens. With
                        // exactly one row, the typed value is kept.
                        while (str.Length>3)
                        {
                            int best = -1;
                            float bestscore=0;
                            p.UpdatePanel(w);
                            int recordCount = p.Queries[pf.IdxPanel].RS.RecordCount();
                            if (recordCount == 0)
                            {
                                str = str.Substring(0, str.Length - 1);
                                p.RD3ValChange(ident, str);
                            }
                            else if (recordCount > 1)
                            {
                                IDCachedRowSet rs = p.Queries[pf.IdxPanel].RS;
                                bool nullres = false;
                                int bs = 0;
                                try
                                {
                                    rs.MoveFirst();
                                    while (!rs.EOF())
                                    {
                                        bool return_ENDSTRING = false;
                                        // Result-set columns are 1-based here. A column counts as
                                        // bindable when it is listed in VisibleColumns. If it is
                                        // not listed, it still counts unless it is one of the
                                        // lookup parameters.
                                        for (int i = 1; i <= rs.GetNumFields(); i++)
                                        {
                                            bool bindable = false;
                                            if (p.Queries[pf.IdxPanel].VisibleColumns != null)
                                            {
                                                for (int l = 0; l < p.Queries[pf.IdxPanel].VisibleColumns.Count; l++)
                                                {
                                                    if (String.Compare((string)p.Queries[pf.IdxPanel].VisibleColumns[l],
                                                        rs.GetName(i), true) == 0)
                                                    {
                                                        bindable = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!bindable)
                                            {
                                                bindable = true;
                                                System.Collections.IEnumerator e2 =
                                                    p.Queries[pf.IdxPanel].LKEParams.GetEnumerator();
                                                while (e2.MoveNext())
                                                {
                                                    PLookupParam parLkup = (PLookupParam)e2.Current;
                                                    if (String.Compare(parLkup.PropName, rs.GetName(i), true) == 0)
                                                    {
                                                        bindable = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (bindable)
                                            {
                                                string val = rs.Get(i).stringValue();
                                                List<VoiceWord> words = VoiceHandler.TokenizeString(val);
                                                int count = 0;
                                                foreach (VoiceWord word in words)
                                                {
                                                    if (word.Word.Contains(str))
                                                        count++;
                                                }
                                                // Every token of the column contains the spoken
                                                // text, so this row is chosen at once as "LKE" plus
                                                // its 1-based position.
                                                if (count == words.Count)
                                                {
                                                    return_ENDSTRING = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    if (count > 0)
                                                    {
                                                        // Both operands are int, so the ratio is whole.
                                                        // Example: 4 tokens with 2 hits gives 2, and 3
                                                        // tokens with 2 hits gives 1.
                                                        float tmp = words.Count / count;
                                                        if (tmp > bestscore)
                                                        {
                                                            bestscore = tmp;
                                                            best = bs;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (return_ENDSTRING)
                                        {
                                            nullres = true;
                                            p.RD3ValChange(ident, "LKE" + (bs + 1));
                                            break;
                                        }
                                        else if (best > -1)
                                            nullres = true;
                                        rs.MoveNext();
                                        bs++;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                // No row matched at all, so the lookup is set to "LKENULL".
                                // Otherwise the best partial row is chosen by its 1-based
                                // position.
                                if (!nullres)
                                {
                                    p.RD3ValChange(ident, "LKENULL");
                                    break;
                                }
                                else if (best > -1)
                                {
                                    p.RD3ValChange(ident, "LKE" + (best + 1));
                                }
                                break;
                            }
                            else
                                break;
                        }
                    }
                }
            }
            p.ReValidate();
        }

        private void ExecuteWriteCommand()
        {
            IDPanel p = (IDPanel)((List<Object>)bestCmd.Param)[0];
            List<VoiceParameter> values = (List<VoiceParameter>)((List<Object>)bestCmd.Param)[1];
            
            // The panel is unlocked unconditionally. EvaluateInsertCommand relies on this when it
            // keeps locked panels that are lockable and can be unlocked.
            p.set_Locked(false);
            for (int k = 0; k < values.Count; k++)
            {
                VoiceParameter param = values[k];
                List<VoiceWord> text = param.text;
                if (text.Count > 0)
                {
                    PField pf = (PField)(values[k].Obj);
                    String insertedValue = "";
                    // Unlike insert, write appends only when the field spans more than one row,
                    // and it reads the existing text from row 0.
                    if ((p.Layout() == Glb.PANEL_LIST && pf.ListNumRow > 1) ||
                        (p.Layout() == Glb.PANEL_FORM && pf.FormNumRow > 1))
                    {
                        insertedValue = pf.bValues(0).Text;
                    }
                    StringBuilder sb = new StringBuilder(insertedValue + " ");
                    int j = 0;
                    // A leading "in" (any case) is dropped from the dictated text, so that "write
                    // in X" stores X.
                    if (String.Compare(text[0].Word, "in", true) == 0)
                        j = 1;
                    for ( ; j < text.Count; j++)
                    {
                        {
                            sb.Append(text[j].Word);
                            sb.Append(" ");
                        }
                    }
                    string str = sb.ToString().Trim();
                    str = char.ToUpper(str[0]) + (str.Length > 1 ? str.Substring(1) : string.Empty);
                    // After the value changes, the panel is positioned on the selected row and the
                    // field is focused through SetInput. With grouping shown, the selected row is
                    // reset to 0 and the position is forced to be sent.
                    String ident = pf.Values[p.SelectedRow()].GetRD3Ident();
                    p.RD3ValChange(ident, str);
                    p.Parent.FocusPriority = 0;
                    p.set_ActualPosition(p.SelectedRow());
                    if (p.IsShowingGrouping())
                    {
                        p.set_SelectedRow(0);
                        p.ForceSendPosition = true;
                    }
                    p.SetInput(-1, pf.Index, 2);
                }
            }
            p.ReValidate();
        }

        private void ExecuteDuplicateRowCommand()
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            IDPanel pan = (IDPanel)param[0];
            int row = (int)param[1];
            // The row is made current and sent to the client before the panel command, so it
            // applies to that row.
            pan.Parent.FocusPriority = 0;
            pan.set_ActualPosition(row);
            if (pan.IsShowingGrouping())
            {
                pan.set_SelectedRow(0);
                pan.ForceSendPosition = true;
            }
            pan.SetInput();
            pan.PanelCommand((int)Glb.PCM_DUPLICATE, 0, true);
        }


        private void ExecuteDeleteRowCommand()
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            IDPanel pan = (IDPanel)param[0];
            int row = (int)param[1];
            pan.Parent.FocusPriority = 0;
            pan.set_ActualPosition(row);
            if (pan.IsShowingGrouping())
            {
                pan.set_SelectedRow(0);
                pan.ForceSendPosition = true;
            }
            pan.SetInput();
            pan.PanelCommand((int)Glb.PCM_DELETE, 0, true);
        }

        private void ExecuteSelectCommand()
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            IDPanel p = (IDPanel)param[0];
            List<int> rows = (List<int>)param[1];
            if (!p.ShowMultipleSel())
            {
                p.set_ShowMultipleSel(true, true);
            }
            for (int k = 0; k < rows.Count; k++)
            {
                p.SetRowSelected(true, rows[k]);
            }
            p.Parent.FocusPriority = 0;
            // rows is non-empty here, because a select target is only kept with a positive score,
            // which requires rows.
            p.set_ActualPosition(rows[0]);
            if (p.IsShowingGrouping())
            {
                p.set_SelectedRow(0);
                p.ForceSendPosition = true;
            }
            p.SetInput();
       }

        private void ExecuteRunCommand(WebEntryPoint w)
        {
            object form = null;
            List<Object> param = (List<Object>)bestCmd.Param;
            VoiceIndeObj proc = (VoiceIndeObj)param[0];
            System.Reflection.MethodInfo callMethod = null;
            List<WebForm> forms = w.VoiceObj.GetActiveForms(w);
            for (int i = 0; i < forms.Count && callMethod == null; i++)
            {
                form = forms[i];
                // The procedure is resolved by method name, ignoring case, first on each active
                // form and then on the entry point itself. Spaces are stripped from proc.Name in
                // place, so the vocabulary object keeps the stripped name afterwards.
                System.Reflection.MethodInfo[] methods = form.GetType().GetMethods();
                proc.Name = proc.Name.Replace(" ", "");
                for (int j = 0; j < methods.Length && callMethod == null; j++)
                {
                    if (String.Compare(methods[j].Name, proc.Name, true) == 0)
                        callMethod = methods[j];
                }
            }
            if (callMethod == null)
            {
                form = w;
                System.Reflection.MethodInfo[] methods = form.GetType().GetMethods();
                for (int j = 0; j < methods.Length && callMethod == null; j++)
                {
                    if (String.Compare(methods[j].Name, proc.Name, true) == 0)
                        callMethod = methods[j];
                }
            }
            if (callMethod != null)
            {
                try
                {
                    List<Object> args = new List<Object>();
                    List<VoiceParameter> values = (List<VoiceParameter>)param[1];
                    for (int k = 0; k < values.Count; k++)
                    {
                        List<VoiceWord> text = values[k].text;
                        String str = "";
                        for (int j = 0; j < text.Count; j++)
                        {
                            str = str + text[j].Word + " ";
                        }
                        str = str.Trim();
                        // Each dictated value is passed as an IDVariant converted to the
                        // parameter's declared type. The order follows the parameter list built in
                        // GetParametersArray.
                        IDVariant arg = new IDVariant(str);
                        arg.changeType(IDL.DataType2IDVariantType(values[k].Type));
                        args.Add(arg);
                    }
                    callMethod.Invoke(form, args.ToArray());
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private int ExecuteFindCommand(WebEntryPoint w)
        {
            VoiceIndeObj indeCmd = (VoiceIndeObj)((List<Object>)bestCmd.Param)[0];
            VoiceIndeObj indeForm = (VoiceIndeObj)((List<Object>)bestCmd.Param)[1];
            VoiceIndeObj indePanel = (VoiceIndeObj)((List<Object>)bestCmd.Param)[2];
            List<VoiceWord> unknownWords = (List<VoiceWord>)((List<Object>)bestCmd.Param)[3];

            List<VoiceParameter> paramList = new List<VoiceParameter> ();
            IDPanel pan = null;

            // A target reached through a button is opened by clicking the matching visible,
            // enabled document command first.
            if (indeCmd != null)
            {
                for (int i = 0; i < w.CmdObj.CmdLin.Length; i++)
                {
                    ACommand c = w.CmdObj.CmdLin[i];
                    if (c != null && c.IdxForm == (0)
                        && String.Compare(c.iGuid, indeCmd.GUID, true) == 0 && c.bVisible(0) && c.IsEnabled(0))
                    {
                        w.CmdClickCB(c.Index);
                        break;
                    }
                }
            }
            WebForm f = null;
            List<WebForm> forms = w.VoiceObj.GetActiveForms(w);
            for (int i = 0; i < forms.Count; i++)
            {
                WebForm z = forms[i];
                if (String.Compare(z.RTCGuid, indeForm.GUID, true) == 0)
                {
                    f = z;
                    break;
                }
            }
            if (f == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1124, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: form \"" + indeForm.Name + "\" not found");
                return -1;
            }
            for (int i = 0; i < f.Frames.Length; i++)
            {
                AFrame frame = f.Frames[i];
                if (frame != null && frame.Content != null && String.Compare(frame.Content.iGuid, indePanel.GUID, true) == 0)
                {
                    pan=(IDPanel)frame.Content;
                    break;
                }
            }
            if (pan == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1125, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: panel \"" + indePanel.Name + "\" not found");
                return -1;
            }

            // Language tokens are removed in place from the list stored in Param.
            int i2 = 0;
            while ( i2 < unknownWords.Count)
            {
                if (unknownWords[i2].LanguageToken)
                    unknownWords.RemoveAt(i2);
                else
                    i2++;
            }

            List<VoiceParameter> fieldNames = GetFieldsArrayFromPanel(pan, VRA_FIND);
            Hashtable assignParams = new Hashtable();
            int validated = VoiceHandler.TestInsert(w, unknownWords, fieldNames, assignParams, true);

            // paramList keeps every field. Those given text by the matching steps carry the
            // conditions.
            paramList.AddRange(fieldNames);
            if (validated == 0)
            {
                validated = VoiceParameter.checkValueListFields(w, unknownWords, fieldNames, assignParams);
                if (validated == 0)
                {
                    List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                    for (int i3 = 0; i3 < fieldNames.Count; i3++)
                    {
                        VoiceParameter param = fieldNames[i3];
                        // paramTokenized contains the fieldNames parameters which have a text value
                        if (param.Descriptive)
                        {
                            paramsTokenized.Add(param);
                        }
                    }
                    validated = VoiceParameter.checkFieldsText(w, unknownWords, paramsTokenized, assignParams, false);
                }
            }
            int count = 0;
            if (validated > 0)
            {
                // The search needs the panel in PS_QBE (query) status. PCM_SEARCH is tried
                // once, and if the status still differs the command gives up with -1.
                if (pan.Status() != (int)(Glb.PS_QBE))
                {
                    pan.PanelCommand((int)(Glb.PCM_SEARCH));
                }
                if (pan.Status() != (int)(Glb.PS_QBE))
                {
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1126, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: can't place the panel in QBE status");
                    return -1;
                }
                // Once the panel is in query status, the cancel command is sent before the loop
                // below enters QBE and types the conditions.
                pan.PanelCommand((int)Glb.PCM_CANCEL);
                Hashtable values = new Hashtable();
                for (int k = 0; k < paramList.Count; k++)
                {
                    VoiceParameter param = paramList[k];
                    PField pf = (PField)param.Obj;
                    List<VoiceWord> text = param.text;
                    if (text.Count > 0)
                    {
                        StringBuilder sb2 = new StringBuilder();
                        for (int j = 0; j < text.Count; j++)
                        {
                            sb2.Append(text[j].Word);
                            sb2.Append(" ");
                        }
                        values.Add(pf.Index, sb2.ToString().Trim());
                    }
                }
                // QBEEmpty is forced off while the conditions are typed and searched. Every exit
                // from the loop below puts the saved setting back.
                bool qbeEmptySetting = pan.QBEEmpty;
                pan.QBEEmpty = false;
                int decr = 0;
                // Each pass cuts every condition by one more character, and past the first pass
                // only values still longer than MAX_LEN_DYNLKE are rewritten. The loop ends
                // when a search finds rows, or returns 0 once no value was rewritten on a pass
                // (return_void). If a field's text ends up empty, the search is skipped for that
                // pass. Example: at decr 2 the value "Milano" is written as "Mila".
                while (count <= 0)
                {
                    pan.EnterQBE();
                    bool return_void = true;
                    bool return_ENDSTRING = false;
                    foreach (int f2 in values.Keys)
                    {
                        String str = (String)values[f2];
                        if (str.Length - decr > MAX_LEN_DYNLKE || decr == 0)
                        {
                            str = str.Substring(0, str.Length - decr);
                            PField pf = pan.Fields[f2];
                            // Only string fields of the main query that search with LIKE and have
                            // no value list get wrapped in '*' wildcards, so a spoken fragment
                            // matches anywhere in the value.
                            if (str.Length > 0 && Glb.ClassDT(pf.DataType) == Glb.DTC_CHAR
                                && pf.QBELike && pf.IdxPanel == 0 && pf.ValueList.Count == 0)
                            {
                                str = "*" + str + "*";
                            }
                            String ident = pf.Values[pan.SelectedRow()].GetRD3Ident();
                            pan.RD3ValChange(ident, str);
                            // If the panel left the field empty after the change, the value was
                            // not accepted. The pass stops and no search runs for it.
                            if (pf.Values[pan.SelectedRow()].Text.Length == 0)
                            {
                                return_ENDSTRING = true;
                                break;
                            }
                            else
                                return_void = false;
                        }
                    }
                    decr++;
                    if (!return_ENDSTRING)
                    {
                        if (return_void)
                        {
                            pan.QBEEmpty = qbeEmptySetting;
                            return 0;
                        }
                        pan.PanelCommand((int)Glb.PCM_FIND);
                        count = pan.Queries[0].RecordCount();
                    }
                }
                // restore the original qbe empty setting
                pan.QBEEmpty = qbeEmptySetting;
            }
            return count;
        }

        private void ExecuteOpenCommand(WebEntryPoint w)
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            VoiceIndeObj btn = (VoiceIndeObj)param[0];
            if (btn != null)
            {
                for (int i = 0; i < w.CmdObj.CmdLin.Length; i++)
                {
                    ACommand c = w.CmdObj.CmdLin[i];
                    if (c != null && c.IdxForm == (0)
                            && String.Compare(c.iGuid, btn.GUID, true) == 0 && c.bVisible(0) && c.IsEnabled(0))
                    {
                        w.CmdClickCB(c.Index);
                        return;
                    }
                }
            }
        }

        private void ExecuteStopCommand(WebEntryPoint w)
        {
            w.VoiceObj.set_Listening(false);
        }
        private void ExecuteGoToSectionBookCommand(WebEntryPoint w)
        {
            List<Object> param = (List<Object>)bestCmd.Param;
            OBook b = (OBook)param[0];
            int curPage = (int)param[1];
            b.BookCommand(2, 4, false, curPage);
        }
		
		// Reads the values of a panel: the form and the panel are located by their titles,
		// the remaining words are used as search conditions
        private List<Object> ExecuteReadCommand(WebEntryPoint w)
        {
            VoiceIndeObj indeCmd = (VoiceIndeObj)((List<Object>)bestCmd.Param)[0];
            VoiceIndeObj indeForm = (VoiceIndeObj)((List<Object>)bestCmd.Param)[1];
            VoiceIndeObj indePanel = (VoiceIndeObj)((List<Object>)bestCmd.Param)[2];
            List<VoiceParameter> panelFields = (List<VoiceParameter>)((List<Object>)bestCmd.Param)[3];
            List<VoiceWord> unknownWords = (List<VoiceWord>)((List<Object>)bestCmd.Param)[4];

            List<VoiceParameter> paramList = new List<VoiceParameter>();
            IDPanel pan = null;


            // the form can be activated by a visible command
            if (indeCmd != null)
            {
                for (int i = 0; i < w.CmdObj.CmdLin.Length; i++)
                {
                    ACommand c = w.CmdObj.CmdLin[i];
                    if (c != null && c.IdxForm == (0)
                        && String.Compare(c.iGuid, indeCmd.GUID, true) == 0 && c.bVisible(0) && c.IsEnabled(0))
                    {
                        w.CmdClickCB(c.Index);
                        break;
                    }
                }
            }
            WebForm f = null;
            List<WebForm> forms = w.VoiceObj.GetActiveForms(w);
            for (int i = 0; i < forms.Count; i++)
            {
                WebForm z = forms[i];
                if (String.Compare(z.RTCGuid, indeForm.GUID, true) == 0)
                {
                    f = z;
                    break;
                }
            }
            if (f == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1124, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: form \"" + indeForm.Name + "\" not found");
                return null;
            }
            for (int i = 0; i < f.Frames.Length; i++)
            {
                AFrame frame = f.Frames[i];
                if (frame != null && frame.Content != null && String.Compare(frame.Content.iGuid, indePanel.GUID, true) == 0)
                {
                    pan=(IDPanel)frame.Content;
                    break;
                }
            }
            if (pan == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1125, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: panel \"" + indePanel.Name + "\" not found");
                return null;
            }

            int i3 = 0;
            while ( i3 < unknownWords.Count)
            {
                if (unknownWords[i3].LanguageToken)
                    unknownWords.RemoveAt(i3);
                else
                    i3++;
            }
            // With no words left, the panel is returned as is and its current record is read.
            if (unknownWords.Count > 0)
            {
                List<VoiceParameter> fieldNames = GetFieldsArrayFromPanel(pan, VRA_FIND);
                Hashtable assignParams = new Hashtable();

                // the fields to read are not used as search conditions
                if (panelFields.Count > 0)
                {
                    for (int v = 0; v < fieldNames.Count; )
                    {
                        bool isRead = false;
                        foreach (VoiceParameter fl in panelFields)
                        {
                            if (fl.Name.Equals(fieldNames[v].Name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                isRead = true;
                                break;
                            }
                        }
                        if (isRead)
                        {
                            assignParams.Add(fieldNames[v].Name, 1F);
                            fieldNames.Remove(fieldNames[v]);
                        }
                        else
                            v++;
                    }
                }

                int validated = VoiceHandler.TestInsert(w, unknownWords, fieldNames, assignParams, true);
                paramList.AddRange(fieldNames);

                if (validated == 0)
                {
                    validated = VoiceParameter.checkValueListFields(w, unknownWords, fieldNames, assignParams);
                    if (validated == 0)
                    {
                        List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                        for (int i5 = 0; i5 < fieldNames.Count; i5++)
                        {
                            VoiceParameter param = fieldNames[i5];
                            // paramTokenized contains the fieldNames parameters which have a text value
                            if (param.Descriptive)
                            {
                                paramsTokenized.Add(param);
                            }
                        }
                        validated = VoiceParameter.checkFieldsText(w, unknownWords, paramsTokenized, assignParams, false);
                    }
            }
            int count = 0;
            if (validated > 0)
            {
                if (pan.Status() != (int)(Glb.PS_QBE))
                {
                    pan.PanelCommand((int)(Glb.PCM_SEARCH));
                }
                if (pan.Status() != (int)(Glb.PS_QBE))
                {
                    w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1126, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: can't place the panel in QBE status");
                    return null;
                }
                pan.PanelCommand((int)Glb.PCM_CANCEL);
                Hashtable values = new Hashtable();
                for (int k = 0; k < paramList.Count; k++)
                {
                    VoiceParameter param = paramList[k];
                    PField pf = (PField)param.Obj;
                    List<VoiceWord> text = param.text;
                    if (text.Count > 0)
                    {
                        StringBuilder sb2 = new StringBuilder();
                        for (int j = 0; j < text.Count; j++)
                        {
                            sb2.Append(text[j].Word);
                            sb2.Append(" ");
                        }
                        values.Add(pf.Index, sb2.ToString().Trim());
                    }
                }
                bool qbeEmptySetting = pan.QBEEmpty;
                pan.QBEEmpty = false;
                int decr = 0;
                // Same shortening loop as the find command: each pass cuts the conditions one
                // character more, and it returns null once no value is long enough to be
                // rewritten.
                while (count <= 0)
                {
                    pan.EnterQBE();
                    bool return_void = true;
                    bool return_ENDSTRING = false;
					foreach (int f2 in values.Keys)
                    {
                        String str = (String)values[f2];
                        if (str.Length - decr > MAX_LEN_DYNLKE || decr == 0)
                        {
                            str = str.Substring(0, str.Length - decr);
                            PField pf = pan.Fields[f2];
                            if (str.Length > 0 && Glb.ClassDT(pf.DataType) == Glb.DTC_CHAR
                                && pf.QBELike && pf.IdxPanel == 0 && pf.ValueList.Count == 0)
                            {
                                str = "*" + str + "*";
                            }
                            String ident = pf.Values[pan.SelectedRow()].GetRD3Ident();
                            pan.RD3ValChange(ident, str);
                            if (pf.Values[pan.SelectedRow()].Text.Length == 0)
                            {
                                return_ENDSTRING = true;
                                break;
                            }
                            else
                                return_void = false;
                        }
                    }
                    decr++;
                    if (!return_ENDSTRING)
                    {
                        if (return_void)
                        {
                            pan.QBEEmpty = qbeEmptySetting;
                            return null;
                        }
                        pan.PanelCommand((int)Glb.PCM_FIND);
                        count = pan.Queries[0].RecordCount();
                    }
                }
                // restore the original qbe empty setting
                pan.QBEEmpty = qbeEmptySetting;
                List<Object> readResult = new List<Object>();
                readResult.Add(pan);
                readResult.Add(panelFields);
                // The third element tells the caller to unload the form after reading, which is
                // true only when a command opened it.
                if (indeCmd != null)
                    readResult.Add(true);
                else
                    readResult.Add(false);
                return readResult;
            }
            }
			else
			{
                List<Object> readResult = new List<Object>();
                readResult.Add(pan);
                readResult.Add(panelFields);
                if (indeCmd != null)
                    readResult.Add(true);
                else
                    readResult.Add(false);
                return readResult;
			}
            return null;
        }

        #region Execute count command
        private int ExecuteCountCommand(WebEntryPoint w)
        {
            VoiceIndeObj indeCmd = (VoiceIndeObj)((List<Object>)bestCmd.Param)[0];
            VoiceIndeObj indeForm = (VoiceIndeObj)((List<Object>)bestCmd.Param)[1];
            VoiceIndeObj indePanel = (VoiceIndeObj)((List<Object>)bestCmd.Param)[2];
            List<VoiceParameter> panelFields = (List<VoiceParameter>)((List<Object>)bestCmd.Param)[3];
            List<VoiceWord> unknownWords = (List<VoiceWord>)((List<Object>)bestCmd.Param)[4];

            List<VoiceParameter> paramList = new List<VoiceParameter>();
            IDPanel pan = null;

            if (indeCmd != null)
            {
                for (int i = 0; i < w.CmdObj.CmdLin.Length; i++)
                {
                    ACommand c = w.CmdObj.CmdLin[i];
                    if (c != null && c.IdxForm == (0)
                        && String.Compare(c.iGuid, indeCmd.GUID, true) == 0 && c.bVisible(0) && c.IsEnabled(0))
                    {
                        w.CmdClickCB(c.Index);
                        break;
                    }
                }
            }
            WebForm f = null;
            List<WebForm> forms = w.VoiceObj.GetActiveForms(w);
            for (int i = 0; i < forms.Count; i++)
            {
                WebForm z = forms[i];
                if (String.Compare(z.RTCGuid, indeForm.GUID, true) == 0)
                {
                    f = z;
                    break;
                }
            }
            if (f == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1124, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: form \"" + indeForm.Name + "\" not found");
                return -1;
            }
            for (int i = 0; i < f.Frames.Length; i++)
            {
                AFrame frame = f.Frames[i];
                if (frame != null && frame.Content != null && String.Compare(frame.Content.iGuid, indePanel.GUID, true) == 0)
                {
                    pan = (IDPanel)frame.Content;
                    break;
                }
            }
            if (pan == null)
            {
                w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1125, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: panel \"" + indePanel.Name + "\" not found");
                return -1;
            }

            int i3 = 0;
            while (i3 < unknownWords.Count)
            {
                if (unknownWords[i3].LanguageToken)
                    unknownWords.RemoveAt(i3);
                else
                    i3++;
            }

            if (unknownWords.Count>0)
            {
                List<VoiceParameter> fieldNames = GetFieldsArrayFromPanel(pan, VRA_FIND);
                Hashtable assignParams = new Hashtable();
                if (panelFields.Count > 0)
                {
                    for (int v = 0; v < fieldNames.Count; )
                    {
                        bool isNamed = false;
                        foreach (VoiceParameter fl in panelFields)
                        {
                            if (fl.Name.Equals(fieldNames[v].Name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                isNamed = true;
                                break;
                            }
                        }
                        if (isNamed)
                        {
                            assignParams.Add(fieldNames[v].Name, 1F);
                            fieldNames.Remove(fieldNames[v]);
                        }
                        else
                            v++;
                    }
                }
                int validated = VoiceHandler.TestInsert(w, unknownWords, fieldNames, assignParams, true);
                paramList.AddRange(fieldNames);
                if (validated == 0)
                {
                    validated = VoiceParameter.checkValueListFields(w, unknownWords, fieldNames, assignParams);
                    // Text fitting runs only if some words were not already assigned. Char fields
                    // go first, then descriptive fields, and the two results are added.
                    if (unknownWords.Count > assignParams.Count && validated == 0)
                    {
                        List<VoiceParameter> paramsTokenized = new List<VoiceParameter>();
                        List<VoiceParameter> paramsAllChar = new List<VoiceParameter>();
                        for (int i5 = 0; i5 < fieldNames.Count; i5++)
                        {
                            VoiceParameter param = fieldNames[i5];
                            // paramTokenized contains the fieldNames parameters which have a text value
                            if (param.Descriptive)
                            {
                                paramsTokenized.Add(param);
                            }
                            if( param.Type==Glb.DT_CHAR || param.Type == Glb.DT_CHAR_FIXED )
                            {
                                paramsAllChar.Add(param);
                            }
                        }             
                        
                        validated = VoiceParameter.checkFieldsText(w, unknownWords, paramsAllChar, assignParams, false);
                        validated += VoiceParameter.checkFieldsText(w, unknownWords, paramsTokenized, assignParams, false);
                    }
                }

                int count = 0;
                if (validated > 0)
                {
                    if (pan.Status() != (int)(Glb.PS_QBE))
                    {
                        pan.PanelCommand((int)(Glb.PCM_SEARCH));
                    }
                    if (pan.Status() != (int)(Glb.PS_QBE))
                    {
                        w.DTTObj.AddMsg(DTTEngine.TRACE, "", 1126, "VoiceRecognizerAction.ExecuteFind", "VoiceRecognizerAction: can't place the panel in QBE status");
                        return -1;
                    }

                    pan.PanelCommand((int)Glb.PCM_CANCEL);

                    Hashtable values = new Hashtable();
                    for (int k = 0; k < paramList.Count; k++)
                    {
                        VoiceParameter param = paramList[k];
                        PField pf = (PField)param.Obj;
                        List<VoiceWord> text = param.text;
                        if (text.Count > 0)
                        {
                            StringBuilder sb2 = new StringBuilder();
                            for (int j = 0; j < text.Count; j++)
                            {
                                sb2.Append(text[j].Word);
                                sb2.Append(" ");
                            }
                            values.Add(pf.Index, sb2.ToString().Trim());
                        }
                    }
                    bool qbeEmptySetting = pan.QBEEmpty;
                    pan.QBEEmpty = false;
                    int decr = 0;
                    // Same shortening loop as the find command: each pass cuts the conditions one
                    // character more, and it returns 0 once no value is long enough to be
                    // rewritten.
                    while (count <= 0)
                    {
                        pan.EnterQBE();
                        bool return_void = true;
                        bool return_ENDSTRING = false;
                        foreach (int f2 in values.Keys)
                        {
                            String str = (String)values[f2];
                            if (str.Length - decr > MAX_LEN_DYNLKE || decr == 0)
                            {
                                str = str.Substring(0, str.Length - decr);
                                PField pf = pan.Fields[f2];
                                if (str.Length > 0 && Glb.ClassDT(pf.DataType) == Glb.DTC_CHAR
                                    && pf.QBELike && pf.IdxPanel == 0 && pf.ValueList.Count == 0)
                                {
                                    str = "*" + str + "*";
                                }
                                String ident = pf.Values[pan.SelectedRow()].GetRD3Ident();
                                pan.RD3ValChange(ident, str);
                                if (pf.Values[pan.SelectedRow()].Text.Length == 0)
                                {
                                    return_ENDSTRING = true;
                                    break;
                                }
                                else
                                    return_void = false;
                            }
                        }
                        decr++;
                        if (!return_ENDSTRING)
                        {
                            if (return_void)
                            {
                                pan.QBEEmpty = qbeEmptySetting;
                                return 0;
                            }
                            pan.PanelCommand((int)Glb.PCM_FIND);
                            count = pan.Queries[0].RecordCount();
                        }
                    }
                    // restore the original qbe empty setting
                    pan.QBEEmpty = qbeEmptySetting;
                }
                return count;
            }
            // With no conditions spoken, the current record count of the main query is returned.
            return pan.Queries[0].RecordCount();
        }
        #endregion

        #region Execute read book command
        private string ExecuteReadBookCommand(WebEntryPoint w)
        {
            ARptBox best = (ARptBox)((List<Object>)bestCmd.Param)[0];
            return best.GetInnerText();
        }
        #endregion

        #region Execute delete field command
        private string ExecuteDeleteFieldCommand()
        {
            IDPanel p = (IDPanel)((List<Object>)bestCmd.Param)[0];
            VoiceParameter param = (VoiceParameter)((List<Object>)bestCmd.Param)[1];
            PField pf = (PField)param.Obj;
            String ident = pf.Values[p.SelectedRow()].GetRD3Ident();
            // Clearing writes an empty string through the same change path used by typed input.
            p.RD3ValChange(ident, "");
            return "";
        }
        #endregion
        #endregion

        /// <summary>
        /// Evaluates a procedure or a command that activates a procedure
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="f">the vocabulary object of the procedure or of the command</param>
        /// <param name="unknownWords">the array which conatins the parameters of unknown words in this command</param>
        /// <returns>the match score, the procedure and its parameters</returns>
        #region Evaluate procedure
        private List<Object> EvaluateProc(WebEntryPoint w, VoiceIndeObj f, List<VoiceWord> unknownWords)
        {
            // The match score is built as follows. control5 is the number of parameters TestInsert
            // could fill, or the text-fit result, with a floor of 0.1 when both fail. It is
            // divided by the parameter count and then multiplied by matched words over content
            // tokens. Example: 2 parameters both filled, with 3 of 4 tokens matched, gives 2/2 *
            // 3/4 = 0.75.
            Hashtable targetWords = new Hashtable();
            VoiceHandler.MatchWordList(f.Words, unknownWords, targetWords);
            if (targetWords.Count == 0)
                return null;
            float ris = 1;

            VoiceIndeObj proc = null;
            if (f.Type == VoiceHandler.OT_PFIELD || f.Type == VoiceHandler.OT_CMD)
            {
                string s = "";
                if (f.Type == VoiceHandler.OT_PFIELD)
                {
                    // For a column the procedure GUID is the text after the last '|' in
                    // CustomData. For a button the whole CustomData is the GUID.
                    int p = f.CustomData.LastIndexOf("|");
                    s = f.CustomData.Substring(p + 1);
                }
                else if (f.Type == VoiceHandler.OT_CMD)
                {
                    s = f.CustomData;
                }
                proc = w.VoiceObj.FindIndeObjByGuid(s);
                if (proc == null)
                    return null;
            }
            else
            {
                proc = f;
            }
            List<VoiceParameter> parametri = GetParametersArray(w, proc);
            List<VoiceWord> xunknownWords = new List<VoiceWord>();
            xunknownWords.AddRange(unknownWords);
            for (int i = 0; i < xunknownWords.Count; )
            {
                VoiceWord word = xunknownWords[i];
                if (targetWords.ContainsKey(word.Word))
                    xunknownWords.RemoveAt(i);
                else
                    i++;
            }
            // When no words remain or the procedure has no parameters, control5 stays at 1, so the
            // score is the word ratio alone.
            float control5 = 1;
            if (xunknownWords.Count > 0 && parametri.Count > 0)
            {
                Hashtable assignParams = new Hashtable();
                control5 = VoiceHandler.TestInsert(w, xunknownWords, parametri, assignParams, false);
                if (control5 == 0)
                {
                    control5 = VoiceParameter.checkFieldsText(w, xunknownWords, parametri, assignParams, false);
                    if (control5 == 0)
                        control5 = 0.1F;
                }
                IEnumerator enu = assignParams.Keys.GetEnumerator();
                IEnumerator en = assignParams.Values.GetEnumerator();
                while (enu.MoveNext() && en.MoveNext())
                {
                    targetWords[enu.Current] = en.Current;
                }
            }
            float score5 = 0;
            float n5 = parametri.Count;
            if (n5 != 0)
            {
                score5 = control5 / n5;
            }
            else
            {
                score5 = control5;
            }
            score5 *= ris * (float)targetWords.Count / (float)VoiceHandler.NotLanguageTokens(unknownWords);

            List<Object> retValue = new List<Object>();
            retValue.Add(score5);
            retValue.Add(proc);
            retValue.Add(parametri);

            return retValue;
        }
        #endregion

        /// <summary>
        /// Gets the fields of a panel as an array of VoiceParameter.
        /// </summary>
        /// <param name="pan">the panel</param>
        /// <param name="cmd">the command indentified the type of operation to be executed on the panel</param>
        /// <returns>an array of VoiceParameter which contains the fields</returns>
        #region Get Fields array from a panel
        private List<VoiceParameter> GetFieldsArrayFromPanel(IDPanel pan, int cmd)
        {
            List<VoiceParameter> ris = new List<VoiceParameter>();
            List<PField> fields = new List<PField>(pan.Fields);
            for (int i = 0; i < fields.Count; i++)
            {
                PField pf = (PField)fields[i];
                // Kept fields are non-logical and bound to a query, on a visible page and group,
                // visible to the user, and shown in the panel's current layout. Unbound fields are
                // excluded for insert.
                if (pf.DataType != Glb.DT_BOOLEAN &&
                    pf.IdxPanel >= 0 &&
                    (pf.Page == -1 ||
                    (pf.Parent.bPages(pf.Page).Flags & (int)(Glb.OBJ_VISIBLE)) != 0 &&
                    (pf.Parent.bPages(pf.Page).Flags & (int)(Glb.OBJ_VISIBLE)) != 0) &&
                    (pf.Group == -1 ||
                    (pf.Parent.bGroups(pf.Group).Flags & (int)(Glb.OBJ_VISIBLE)) != 0 &&
                    (pf.Parent.bGroups(pf.Group).Flags & (int)(Glb.OBJ_VISIBLE)) != 0) &&
                    (pf.Flags & (int)(Glb.OBJ_VISIBLE)) != 0 &&
                    !(cmd == VRA_INSERT && pf.Unbound) &&
                    (pf.Flags & (int)(Glb.OBJ_VISIBLE)) != 0 &&
                    ((pf.Flags & (int)(Glb.FLD_INFORM)) != 0 || pan.Layout() != ((int)Glb.PANEL_FORM)) &&
                    ((pf.Flags & (int)Glb.FLD_INLIST) != 0 || pan.Layout() != ((int)Glb.PANEL_LIST)))
                {
                    VoiceParameter vp = new VoiceParameter();
                    vp.Obj = pf;
                    vp.Name = pf.Header;
                    vp.Description = pf.Tooltip;
                    vp.Type = pf.DataType;
                    vp.Length = pf.MaxLength;
                    // FLD_ISDESCR marks fields that free text can be fitted into.
                    if ((pf.Flags & (int)Glb.FLD_ISDESCR) > 0)
                        vp.Descriptive = true;
                    ris.Add(vp);
                }
            }
            return ris;
        }
        #endregion

        /// <summary>
        /// Gets the fields of a VoiceObj as an array of VoiceParameter.
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="pan">the parent panel</param>
        /// <returns>an array of VoiceParameter which contains the fields</returns>
        #region Get Fields array from a VoiceObj
        private List<VoiceParameter> GetFieldsArrayFromVoiceObj(WebEntryPoint w, VoiceIndeObj pan)
        {
            List<VoiceParameter> ris = new List<VoiceParameter>();
            List<VoiceIndeObj> props = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_PFIELD);
            String panguid = pan.GUID;
            for (int i = 0; i < props.Count; i++)
            {
                VoiceIndeObj prop = props[i];
                VoiceIndeObj pind = w.VoiceObj.FindIndeObjByGuid(prop.ParentGuid);
                // Walks up the parents until a panel is reached, since a column may sit inside
                // groups or pages.
                while (pind.Type != VoiceHandler.OT_PANEL)
                {
                    pind = w.VoiceObj.FindIndeObjByGuid(pind.ParentGuid);
                }
                if (String.Compare(pind.GUID, panguid, true) == 0)
                {
                    // CustomData is "type|length|descr", optionally followed by more '|' parts. A
                    // descr of "-1" marks a descriptive field.
                    int p1 = prop.CustomData.IndexOf("|");
                    int p2 = prop.CustomData.IndexOf("|", p1 + 1);
                    string prop_type = prop.CustomData.Substring(0, p1);
                    string prop_len = prop.CustomData.Substring(p1 + 1, p2 - p1 - 1);
                    p1 = p2;

                    p2 = prop.CustomData.IndexOf("|", p1 + 1);
                    String prop_descr = "";
                    if (p2 != -1)
                    {
                        prop_descr = prop.CustomData.Substring(p1 + 1, p2 - p1 - 1);
                    }
                    else
                    {
                        prop_descr = prop.CustomData.Substring(p1 + 1);
                    }
                    VoiceParameter vp = new VoiceParameter();
                    vp.Name = prop.Name;
                    vp.Type = Convert.ToInt32(prop_type);
                    vp.Length = Convert.ToInt32(prop_len);
                    vp.Descriptive = prop_descr.Equals("-1");
                    ris.Add(vp);
                }
            }
            return ris;
        }
        #endregion

        /// <summary>
        /// Gets the parameter of an VoiceObj as an array of VoiceParameter.
        /// </summary>
        /// <param name="w">the WebEntryPoint object</param>
        /// <param name="proc">the procedure</param>
        /// <returns>an array of VoiceParameter which contains the procedure pararameters</returns>
        #region Get Parameters array from a VoiceObj
        private List<VoiceParameter> GetParametersArray(WebEntryPoint w, VoiceIndeObj proc)
        {
            List<VoiceParameter> ris = new List<VoiceParameter>();
            List<VoiceIndeObj> props = w.VoiceObj.FindIndeObjByType(VoiceHandler.OT_PARAM);
            String panguid = proc.GUID;
            for (int i = 0; i < props.Count; i++)
            {
                VoiceIndeObj prop = props[i];
                if (prop.ParentGuid.Equals(panguid))
                {
                    VoiceParameter vp = new VoiceParameter();
                    vp.Name = prop.Name;
                    // For a parameter, CustomData holds only its integer data type.
                    vp.Type = Convert.ToInt32(prop.CustomData);
                    ris.Add(vp);
                }
            }
            return ris;
        }
        #endregion

        /// <summary>
        /// The values must stay contiguous and in this order. The constructor and the range loops
        /// in EvaluateCommand index CommandList by them.
        /// </summary>
        private static int VRA_LOCK = 0;
        private static int VRA_UNLOCK = 1;
        private static int VRA_DUPLICATE = 2;
        private static int VRA_DELETE = 3;
        private static int VRA_SAVE = 4;
        private static int VRA_CANCEL = 5;
        private static int VRA_REFRESH = 6;
        private static int VRA_EXPORT = 7;
        private static int VRA_PRINT = 8;
        private static int VRA_CANCELSELECTION = 9;
        private static int VRA_SELECTALL = 10;
        private static int VRA_REVERTSELECTION = 11;
        private static int VRA_INSERT = 12;
        private static int VRA_WRITE = 13;
        private static int VRA_DUPLICATEROW = 14;
        private static int VRA_DELETEROW = 15;
        private static int VRA_SELECT = 16;
        private static int VRA_RUN = 17;
        private static int VRA_FIND = 18;
        private static int VRA_CLOSE = 19;
        private static int VRA_CLOSEALL = 20;
        private static int VRA_OPEN = 21;
        private static int VRA_STOP = 22;
        private static int VRA_FINDBOOK = 23;
        private static int VRA_READ = 24;
        private static int VRA_COUNT = 25;
        private static int VRA_READBOOK = 26;
        private static int VRA_DELETEFIELD = 27;
        // Shortest search text a dictated condition is cut down to, and the most words of a
        // dictated value read back in a reply.
        private const int MAX_LEN_DYNLKE = 3;
    }
}
