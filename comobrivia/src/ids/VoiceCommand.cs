/*
 * Scores how well a spoken command, given as a list of words, matches a command defined by XML
 * synonym patterns. VoiceCommand holds alternative phrasings as VoiceCommandSyn objects, keeps the
 * best score among them and hands back the words that phrasing did not recognise. Each phrasing is
 * a sequence of word groups, the first acting as the verb. A phrasing scores only when all its
 * required groups are hit, and every word compared is logged through the entry point's DTT object.
 */
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Web;

namespace com.obrivia.ids
{
    [Serializable()]
    public class VoiceCommand
    {
        public int Index=0;
        public object Param=null;
        public string Name="";
        public string Description="";

        // Synonyms can be used in order to invoke that same command.
        // Example: "Close" and "Leave" are synonyms.
        private List<VoiceCommandSyn> Synonyms=new List<VoiceCommandSyn>();

        /// <summary>
        /// Each child returned by GetNextNode becomes one synonym; the loop calls it until it
        /// returns null.
        /// </summary>
        public void Init(XMLNode node)
        {
            XMLNode child = node.GetNextNode();
            while (child != null)
            {
                VoiceCommandSyn syn = new VoiceCommandSyn();
                syn.Init(child);
                Synonyms.Add(syn);
                child = node.GetNextNode();
            }
        }

        public void Reset()
        {
            Param = null;
        }

        /// <summary>
        /// Keeps the first synonym with the highest score; uwa receives that synonym's unknown
        /// words, or those of the last synonym when none scores above zero. With no synonyms the
        /// result is 0 and uwa is left unchanged.
        /// </summary>
        public float Match(WebEntryPoint w, List<VoiceWord> cmd, List<VoiceWord> uwa)
        {
            float result=0;
            List<VoiceWord> perfectMatchUnknownWordsArray = null;
            List<VoiceWord> unknownWordsArray = null;

            foreach (VoiceCommandSyn syn in Synonyms)
            {
                List<VoiceWord> unknownWordsArrayTmp = new List<VoiceWord>();
                float matchResult = syn.Match(w, cmd, unknownWordsArrayTmp);
                if (matchResult > result)
                {
                    result = matchResult;
                    perfectMatchUnknownWordsArray = unknownWordsArrayTmp;
                }
                unknownWordsArray = unknownWordsArrayTmp;
            }

            if (perfectMatchUnknownWordsArray != null)
            {
                uwa.Clear();
                uwa.AddRange(perfectMatchUnknownWordsArray);
            }
            else if (unknownWordsArray != null)
            {
                uwa.Clear();
                uwa.AddRange(unknownWordsArray);
            }
            return result;
        }
    }

    // The same command can be executed issuing words not defined as synonym.
    // Example: "Close app1" and "Close application1" are both valid command for
    // closing an application (app1). In this case the word "application1" is 
    // not defined as a synonym of "app1"
    [Serializable()]
    public class VoiceCommandSyn
    {
        private List<VoiceWordList> WordsGroup = new List<VoiceWordList>();

        /// <summary>
        /// Each child value is split on ';' into groups with braces removed, and each group on ','
        /// into alternative words; a '*' entry marks the group optional. For example
        /// "{close,leave};{*,app1}" gives a required group close/leave and an optional group app1.
        /// </summary>
        public void Init(XMLNode node)
        {
            XMLNode child = node.GetNextNode();
            while (child != null)
            {
                StringTokenizer patternTokenizer = new StringTokenizer();
                patternTokenizer.setString(new IDVariant(child.Value()), new IDVariant(";"));
                while (patternTokenizer.hasNext())
                {
                    String pattern = patternTokenizer.next().stringValue();
                    pattern = pattern.Replace("{", "").Replace("}", "");

                    VoiceWordList wlist = new VoiceWordList();
                    StringTokenizer wordTokenizer = new StringTokenizer();
                    wordTokenizer.setString(new IDVariant(pattern), new IDVariant(","));
                    while (wordTokenizer.hasNext())
                    {
                        string word = wordTokenizer.next().stringValue().Trim();
                        if (word.Equals("*"))
                            wlist.optional = true;
                        else
                        {
                            VoiceWord vword = new VoiceWord(word);
                            wlist.WList.Add(vword);
                        }
                    }
                    WordsGroup.Add(wlist);
                }
                child = node.GetNextNode();
            }
        }

        /// <summary>
        /// Each group can be matched by at most one command word, and each word matches the first
        /// still-unmatched group that holds an equal word.
        /// </summary>
        public float Match(WebEntryPoint MainFrm, List<VoiceWord> cmd, List<VoiceWord> unknownWordsArray)
        {
            bool verbFound=false;
            float score=0;
            bool[] matchedTest = new bool[WordsGroup.Count];
            foreach (VoiceWord cw in cmd)
            {
                // Language tokens are never matched, only collected as unknown words.
                if (cw.LanguageToken)
                { 
                    unknownWordsArray.Add(cw);
                    continue;
                }
                bool found = false;
                for (int i = 0; i < WordsGroup.Count; i++)
                {
                    if (!matchedTest[i])
                    {
                        VoiceWordList vwlist = WordsGroup[i];
                        foreach (VoiceWord vw in vwlist.WList)
                        {
                            if (cw.isEqual(vw) > 0)
                            {
                                // The first time the verb group matches, words collected before it
                                // are dropped from the unknown list.
                                if (!verbFound && i == 0)
                                {
                                    verbFound = true;
                                    unknownWordsArray.Clear();
                                }
                                MainFrm.DTTObj.AddParameter("", "", "\"" + cw.Word + "\"", 1L);
                                score+=1;
                                matchedTest[i] = true;
                                found = true;
                                break;
                            }
                        }
                        if (matchedTest[i])
                            break;
                    }
                }
                if (!found)
                {
                    MainFrm.DTTObj.AddParameter("", "", "\"" + cw.Word + "\"", 0L);
                    unknownWordsArray.Add(cw);
                }
            }

            // Score counts matched groups; an unmatched required group zeroes it, and unmatched
            // optional groups leave the divisor, so the result is 0 or 1. With the example groups,
            // "leave now" scores 1/1 and leaves "now" unknown, while "app1" alone scores 0.
            int size=WordsGroup.Count;
            for (int i = 0; i < matchedTest.Length; i++)
            {
                if (!matchedTest[i])
                {
                    if (!WordsGroup[i].optional)
                    {
                        score=0;
                        break;
                    }
                    else
                        size--;
                }
            }
            if (size>0) score/=size;

            MainFrm.DTTObj.AddParameter("", "", "synonym score", score);
            return score;
        }
    }
}
