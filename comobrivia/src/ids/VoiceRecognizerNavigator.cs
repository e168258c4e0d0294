/*
 * Scores a recognized utterance against fourteen navigation commands for panels, panel pages,
 * rows, fields and books, then carries out whichever one scored highest. EvaluateCommand runs an
 * evaluator for each command. Each evaluator calls the command's Match to get a base score and the
 * leftover unknown words, then searches the on-screen panels or books for the target those words
 * name. On success it stores that target in the command's Param and returns the average of the
 * base score and the target's score. The winner is kept in bestCmd, so ExecuteCommand must follow
 * EvaluateCommand on the same instance; it casts Param back to what the evaluator stored and
 * returns the command's Description formatted with the target. Scores and choices are logged
 * through DTTObj as they are made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace com.obrivia.ids
{
	/// <summary>
	/// The voice recognition 
	/// </summary>
	[Serializable]
	public class VoiceRecognizerNavigator : VoiceCommandRecognizer
	{
		/// <summary>
		/// Indexes into CommandList, equal to the Index the constructor gives each command.
		/// EvaluateCommand relies on their order: 0 to 5 are scored by EvaluateGo and 9 to 12 by
		/// EvaluateGoBookCommand, so inserting a value inside either run changes which evaluator
		/// handles it.
		/// </summary>
		private static int VRN_GOTOP       = 0;
		private static int VRN_GOBOTTOM    = 1;
		private static int VRN_GOUP        = 2;
		private static int VRN_GODOWN      = 3;
		private static int VRN_GOLIST      = 4;
		private static int VRN_GODETAIL    = 5;
		private static int VRN_GOTOPAGE    = 6;
		private static int VRN_GOTOROW     = 7;
		private static int VRN_GOTOFIELD   = 8;
		private static int VRN_GONEXT      = 9;
		private static int VRN_GOPREV      = 10;
		private static int VRN_GOFIRST     = 11;
		private static int VRN_GOLAST      = 12;
		private static int VRN_GOTOPAGEBOOK = 13;
		/// <summary>
		/// Command with the highest score from the latest EvaluateCommand call. ExecuteCommand and
		/// every Execute helper read it and cast its Param, so they assume an evaluator set it
		/// after finding a target.
		/// </summary>
		private VoiceCommand bestCmd;

		/// <summary>
		/// Initializes a new instance of the <see cref="VoiceRecognizerNavigator"/> class.
		/// </summary>
		public VoiceRecognizerNavigator()
		{
			// Creates one command for each VRN_ index, 0 through 13, so CommandList[VRN_x] is the
			// command with Index x; the loop bound must grow with any new constant.
			for (int i = 0; i < 14; i++)
			{
				VoiceCommand command = new VoiceCommand();
				command.Index = i;
				CommandList.Add(command);
			}
		}

		/// <summary>
		/// Evaluate command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <returns>Return match probability.</returns>
		public override float EvaluateCommand(WebEntryPoint w,List<VoiceWord> list)
		{
			base.EvaluateCommand (w,list);
			float tempScore;
			float score = 0;
			// Scores GOTOP through GODETAIL (indexes 0 to 5). Every comparison in this method uses
			// a strict greater-than, so on a tie the command scored earlier keeps bestCmd; if GOUP
			// and GOTOPAGE both reach 0.75, GOUP wins.
			for (int i = 0; i < 6; i++)
			{
				VoiceCommand command = CommandList[i];
				tempScore = EvaluateGo(w,list,command);
				if (tempScore > score)
				{
					score = tempScore; bestCmd = command;
				}
			}
			tempScore = this.EvaluateGotopageCommand(w, list);
			if (tempScore > score)
			{
				score = tempScore; bestCmd = CommandList[VRN_GOTOPAGE];
			}
			tempScore = this.EvaluateGotoRowCommand(w, list);
			if (tempScore > score)
			{
				score = tempScore; bestCmd = CommandList[VRN_GOTOROW];
			}
			// Covers GONEXT through GOLAST (9 to 12). The bound VRN_GOTOPAGEBOOK is excluded
			// because that command has its own evaluator below.
			for (int i = VRN_GONEXT; i < VRN_GOTOPAGEBOOK; i++)
			{
				VoiceCommand command = CommandList[i];
				tempScore = EvaluateGoBookCommand(w, list, command);
				if (tempScore > score)
				{
					score = tempScore; bestCmd = CommandList[i];
				}
			}
			tempScore = this.EvaluateGotoPageBookCommand(w, list);
			if (tempScore > score)
			{
				score = tempScore; bestCmd = CommandList[VRN_GOTOPAGEBOOK];
			}
			// The field evaluator runs only when no other command reached 1.0. It is the only
			// evaluator that does not require a positive Match score, and it calls SetInput on the
			// focused panel, so that call does not happen when it is skipped.
			if (score < 1.0f)
			{
				tempScore = this.EvaluateGotoFieldCommand(w, list);
				if (tempScore > score)
				{
					score = tempScore; bestCmd = CommandList[VRN_GOTOFIELD];
				}
			}
			if (bestCmd != null)
			{
				w.DTTObj.AddMsg(4,"",1003,"VoiceRecognizerNavigator.EvaluateCommand","VoiceRecognizerNavigator: the best command is \""+bestCmd.Name+"\"");
				w.DTTObj.AddParameter("","", "score", (double)score);
			}
			// Returns the winning score, or 0 when no evaluator produced a target.
			return score;
		}

		/// <summary>
		/// Evaluate command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <param name="command">Tbe voice command.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGo(WebEntryPoint w,List<VoiceWord> list,VoiceCommand command)
		{
			// Shared evaluator for the six panel-movement commands. It needs a positive Match
			// score, then narrows the on-screen panels to those the command can act on and picks a
			// target. With no meaningful leftover words it takes the focused panel or a lone
			// unfocused one; otherwise it takes the panel whose vocabulary best matches those
			// words. The result goes into command.Param.
			w.DTTObj.AddMsg(4,"",1004,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": evaluate command.");
			List<VoiceWord> unknown = new List<VoiceWord>();
			// Match returns the command's base score and fills unknown with the spoken words it
			// did not consume; those leftovers are what name the target panel.
			float score = command.Match(w, list, unknown); 
			w.DTTObj.AddParameter("","", "command score", (double)score); 
			if (score > 0)
			{
				// GOLIST drops panels whose Layout() is 0; every other command here, GODETAIL
				// included, drops panels whose Layout() is 1.
				int layout;
				if (command.Index == VRN_GOLIST)
				{
					layout = 0;
				}
				else
				{
					layout = 1;
				}
				List<Object> panels = w.VoiceObj.FindOnScreen(2621440); 
				w.DTTObj.AddMsg(4,"",1005,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": " + panels.Count + " panels found on screen.");
				// The index advances only when a panel is kept, because Remove shifts the
				// following panels down into slot i. A panel is dropped if it has the excluded
				// layout, a Status() other than 2, or no rows. For GODETAIL it is also dropped if
				// it lacks flag bit 0x40000, and for GOLIST if it lacks bit 0x80000.
				for (int i = 0; i < panels.Count; )
				{
					IDPanel panel = (IDPanel)panels[i];
					bool remove = false;
					if (panel.Layout() == layout)
					{
						remove = true;
					}
					else if (panel.Status() != 2) 
					{
						remove = true;
					}
					else if (panel.GetNumRows() == 0) 
					{
						remove = true;
					}
					else if (command.Index == VRN_GODETAIL && layout == 1 && (panel.Flags & 0x40000) == 0)
					{
						remove = true;
					}
					else if (command.Index == VRN_GOLIST && layout == 0 && (panel.Flags & 0x80000) == 0)
					{
						remove = true;
					}
					if (remove)
					{
						w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption()+" (removed)");
						panels.Remove(panel);
					}
					else
					{
						w.DTTObj.AddParameter("", "", "panel", ((IDPanel)panels[i]).GetDTTCaption());
						i++;
					}
				}
				// hasFocusScore holds the best word-match score found so far. winner is the panel
				// that produced it, or, when there are no leftover words, the single unfocused
				// panel.
				float hasFocusScore = 0;
				IDPanel winner = null;
				bool focusFound = false;
				for (int i = 0; i < panels.Count; i++)
				{
					IDPanel panel = (IDPanel)panels[i];
					// When NotLanguageTokens(unknown) is zero, the choice rests on focus instead
					// of word matching.
					if (VoiceHandler.NotLanguageTokens(unknown) == 0)
					{
						w.DTTObj.AddMsg(4,"",1006,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": no unknown words found.");
						if (panel.HasFocus()) {
							// A focused panel ends the search at once, with the target score
							// counted as 1, so a Match score of 0.6 becomes (0.6 + 1) / 2 = 0.8.
							score = (score + 1) / 2;
							w.DTTObj.AddMsg(4,"",1007,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": " + panel.GetDTTCaption() + " is the target panel");
							w.DTTObj.AddParameter("","", "score", (double)score); 
							command.Param = panel;
							return score;
						} 
						else
						{
							// The first unfocused panel becomes the candidate and a second one
							// clears it. Since focusFound stays true, any later panel leaves it
							// null, so two or more unfocused panels with none focused give no
							// target. A lone unfocused panel wins with hasFocusScore still 0, so a
							// Match of 0.6 gives 0.3.
							if (!focusFound) {
								winner = panel;
								focusFound = true;
							}
							else {
								winner = null;
							}
						}
					}
					else
					{
						w.DTTObj.AddMsg(4,"",1008,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": " + unknown.Count + " unknown words found");
						for (int j = 0; j < unknown.Count; j++)
						{
							w.DTTObj.AddParameter("","", "unknown word", unknown[j].Word);
						}
						// The panel's vocabulary is looked up by iGuid and matched against the
						// leftover words. MatchWordList fills words with string keys and float
						// values, which are summed below.
						VoiceIndeObj panelObj = w.VoiceObj.FindIndeObjByGuid(panel.iGuid);
						Hashtable words = new Hashtable();
						VoiceHandler.MatchWordList(panelObj.Words,unknown, words); 
						// panelFactor is 1.0 when any word matched or this is the only panel left.
						// It is 0.3 when nothing matched but the panel has focus, and 0 otherwise,
						// which skips the panel.
						float panelFactor = 0;
						if (words.Count == 0)
						{
							if (panels.Count == 1)
							{
								panelFactor = 1.0f;
							}
							else if (panel.HasFocus())
							{
								panelFactor = 0.3f;
							}
						}
						else
						{
							panelFactor = 1.0f;
						}
						if (panelFactor != 0)
						{
							float panelScore = 0;
							foreach (String word in words.Keys)
							{
								panelScore += (float)words[word];
							}
							// The sum is divided by the non-language word count twice: once to
							// average, and once after multiplying by the number of matched words.
							// With two such words and one match scoring 0.9 at factor 1.0: 0.9 / 2
							// = 0.45, then 0.45 * 1 * 1 / 2 = 0.225.
							panelScore = panelScore / VoiceHandler.NotLanguageTokens(unknown);
							panelScore = panelScore * panelFactor * words.Count / VoiceHandler.NotLanguageTokens(unknown);
							if (panelScore > hasFocusScore)
							{
								hasFocusScore = panelScore;
								winner = panel;
							}
						}
					}
				}
				// The Match score is averaged with the target score; Match 0.8 and a panel score
				// of 0.225 give 0.5125.
				if (winner != null)
				{
					score = (hasFocusScore + score) / 2;
					w.DTTObj.AddMsg(4,"",1009,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": the panel \"" + winner.GetDTTCaption() + "\" is the target panel");
					w.DTTObj.AddParameter("","", "score", (double)score); 
					command.Param = winner;
					return score;
				}
				else
				{
					w.DTTObj.AddMsg(4,"",1010,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": no target panel found");
				}
			}
			// Reached when Match scored zero or no panel qualified; command.Param is left as it
			// was.
			w.DTTObj.AddMsg(4,"",1011,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + " is not the right command."); 
			w.DTTObj.AddParameter("","", "score", 0L); 
			return 0F;
		}
							
		/// <summary>
		/// Evaluate command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGotopageCommand(WebEntryPoint w,List<VoiceWord> list)
		{
			// Chooses a page of an on-screen panel. It keeps every panel with at least one page,
			// whatever its layout or status. Unlike EvaluateGo it returns 0 when there are no
			// non-language leftover words, because page scores come only from matched words.
			VoiceCommand command = CommandList[VRN_GOTOPAGE];
			w.DTTObj.AddMsg(4,"",1012,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": evaluate command."); 
			List<VoiceWord> unknown = new List<VoiceWord>();
			float score = command.Match(w, list, unknown);
			w.DTTObj.AddParameter("","", "command score", (double)score); 
			if (score > 0)
			{
				if (VoiceHandler.NotLanguageTokens(unknown) == 0)
				{
					w.DTTObj.AddMsg(4,"",1013,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": no unknown words found. This is not the right command."); 
					w.DTTObj.AddParameter("","", "score", 0L); 
					return 0F;
				}
				w.DTTObj.AddMsg(4,"",1014,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": " + unknown.Count + " unknown words found");
				for (int j = 0; j < unknown.Count; j++)
				{
					w.DTTObj.AddParameter("","", "unknown word", unknown[j].Word);
				}
				List<Object> panels = w.VoiceObj.FindOnScreen(2621440); 
				w.DTTObj.AddMsg(4,"",1015,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": " + panels.Count + " panels found on screen.");
				// Panels without pages are dropped; as above, i advances only for kept panels.
				for (int i = 0; i < panels.Count; )
				{
					IDPanel panel = (IDPanel)panels[i];
					if (panel.Pages.Length <= 0)
					{
						w.DTTObj.AddParameter("","", "panel", ((IDPanel)panels[i]).GetDTTCaption()+" (removed)");
						panels.Remove(panel);
					}
					else
					{
						w.DTTObj.AddParameter("","", "panel", ((IDPanel)panels[i]).GetDTTCaption());
						i++;
					}
				}
				float pageMax = 0;
				PPage panelMax = null;
				for (int i = 0; i < panels.Count; i++)
				{
					IDPanel panel = (IDPanel)panels[i];
					VoiceIndeObj panelObj = w.VoiceObj.FindIndeObjByGuid(panel.iGuid);
					Hashtable panelWords = new Hashtable();
					VoiceHandler.MatchWordList(panelObj.Words,unknown,panelWords); 
					// Weighting is the same as in EvaluateGo, except that an unfocused panel among
					// several still gets 0.1, so its pages are scored too.
					float panelFactor = 0;
					if (panelWords.Count == 0)
					{
						if (panels.Count == 1)
						{
							panelFactor = 1.0f;
						}
						else if (panel.HasFocus()) 
						{
							panelFactor = 0.3f;
						}
						else 
						{
							panelFactor = 0.1f;
						}
					}
					else
					{
						panelFactor = 1.0f;
					}
					if (panelFactor != 0)
					{
						w.DTTObj.AddMsg(4,"",1016,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": found " + panel.Pages.Length + " pages of the panel " + panel.GetDTTCaption() + ".");
						w.DTTObj.AddParameter("","", "panel factor", (double)panelFactor); 
						for (int j = 0; j < panel.Pages.Length; j++)
						{
							Hashtable pageWords = new Hashtable();
							VoiceIndeObj pageObj = w.VoiceObj.FindIndeObjByGuid(panel.Pages[j].iGuid);
							VoiceHandler.MatchWordList(pageObj.Words,unknown,pageWords); 
							// The panel's own matched words are copied into pageWords and
							// overwrite any page score under the same key, so words naming the
							// panel raise every page of it. With two non-language words, a page
							// match of 0.8 and a panel match of 1.0 on the other word: (1.8 / 2) *
							// 1.0 * 2 / 2 = 0.9.
							IEnumerator it1 = panelWords.Keys.GetEnumerator();
							IEnumerator it2 = panelWords.Values.GetEnumerator();
							while (it1.MoveNext() && it2.MoveNext())
							{
								pageWords[it1.Current] = it2.Current;
							}
							float pageScore = 0;
							foreach (String word in pageWords.Keys)
							{
								pageScore += (float)pageWords[word];
							}
							pageScore = pageScore / VoiceHandler.NotLanguageTokens(unknown);
							pageScore = pageScore * panelFactor * pageWords.Count / VoiceHandler.NotLanguageTokens(unknown);
							w.DTTObj.AddParameter("","", panel.Pages[j].Header, (double)pageScore); 
							// The best page across all panels wins; a strict greater-than keeps
							// the first of equal pages, and a page score of 0 never wins.
							if (pageScore > pageMax)
							{
								pageMax = pageScore;
								panelMax = panel.Pages[j];
							}
						}
					}
				}
				// Param holds the PPage itself, and ExecuteGotopageCommand reaches its panel
				// through Parent. With Match 0.7 and a page score of 0.9 the result is 0.8.
				if (panelMax != null)
				{
					score = (score + pageMax) / 2;
					w.DTTObj.AddMsg(4,"",1017,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": the page \"" + panelMax.Header + "\" is the target page."); 
					w.DTTObj.AddParameter("","", "score", (double)score); 
					command.Param = panelMax;
					return score;
				}
				else
				{
					w.DTTObj.AddMsg(4,"",1018,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + ": no target panel found."); 
					w.DTTObj.AddParameter("","", "score", (double)score); 
				}
			}
			w.DTTObj.AddMsg(4,"",1019,"VoiceRecognizerNavigator.EvaluateGotoPageCommand","Command " + command.Name + " is not the right command."); 
			w.DTTObj.AddParameter("","", "score", (double)score); 
			return 0F;
		}
		
		/// <summary>
		/// Evaluate command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGotoRowCommand(WebEntryPoint w,List<VoiceWord> list)
		{
			// rowNum stays -1 unless a leftover word is parsed below. The method needs a positive
			// Match score, at least one non-language leftover word, and a row number above 0.
			int rowNum = -1;
			VoiceCommand command = CommandList[VRN_GOTOROW];
			w.DTTObj.AddMsg(4,"",1020,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": evaluate command."); 
			List<VoiceWord> unknown = new List<VoiceWord>();
			float score = command.Match(w,list,unknown);
			w.DTTObj.AddParameter("","", "command score", (double)score); 
			if (score > 0)
			{
				if (VoiceHandler.NotLanguageTokens(unknown) == 0)
				{
					w.DTTObj.AddMsg(4,"",1021,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": no unknown words found."); 
					w.DTTObj.AddParameter("","", "score", 0L); 
					return 0F;
				}
				w.DTTObj.AddMsg(4,"",1022,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": " + unknown.Count + " unknown words found.");
				for (int i = 0; i < unknown.Count; i++) 
				{
					w.DTTObj.AddParameter("","", "Unknown word", unknown[i].Word);
				}
				// Takes the first leftover word that is not a language token, contains a digit,
				// and parses whole as an Int32. TryParse sets rowNum to 0 when it fails, so a
				// failed attempt still leaves it outside the range accepted below.
				for (int i = 0; i < unknown.Count; i++) 
				{
					VoiceWord voiceWord = (VoiceWord)unknown[i];
					Match matches = Regex.Match(voiceWord.Word,"\\d+");
					if (!voiceWord.LanguageToken && matches.Length > 0 && Int32.TryParse(voiceWord.Word, out rowNum)) 
					{
						w.DTTObj.AddMsg(4,"",1023,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": row number found: " + unknown[i].Word);
						// The whole word must be a number within the Int32 range; a word such as
						// "row3" matches the regex but is skipped.
						break;
					}
				}
				// Zero and negative numbers are refused, so row numbers here start at 1.
				if (rowNum > 0)
				{
					List<Object> panels = w.VoiceObj.FindOnScreen(2621440); 
					w.DTTObj.AddMsg(4,"",1024,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": " + panels.Count + " panels found on screen.");
					// Keeps panels whose Layout() is not 1, whose Status() is 2, and that have at
					// least rowNum rows; asking for row 5 drops a panel with 4 rows.
					for (int i = 0; i < panels.Count; )
					{
						IDPanel panel = (IDPanel)panels[i];
						bool remove = false;
						if (panel.Layout() == 1)
						{
							remove = true;
						}
						else if (panel.Status() != 2)
						{
							remove = true;
						} 
						else if (panel.GetNumRows() < rowNum)
						{
							remove = true;
						}
						if (remove)
						{
							w.DTTObj.AddParameter("","", "panel", ((IDPanel)panels[i]).GetDTTCaption()+" (removed)");
							panels.Remove(panel);
						}
						else
						{
							w.DTTObj.AddParameter("","", "panel", ((IDPanel)panels[i]).GetDTTCaption());
							i++;
						}
					}
					float bestScore = 0;
					IDPanel winner = null;
					for (int i = 0; i < panels.Count; i++)
					{
						IDPanel panel = (IDPanel)panels[i];
						VoiceIndeObj panelObj = w.VoiceObj.FindIndeObjByGuid(panel.iGuid);
						Hashtable words = new Hashtable();
						VoiceHandler.MatchWordList(panelObj.Words,unknown, words); 
						float temp = 0;
						if (words.Count == 0)
						{
							if (panels.Count == 1)
							{
								temp = 1.0f;
							}
							else if (panel.HasFocus())
							{
								temp = 0.3f;
							}
						}
						else
						{
							temp = 1.0f;
						}
						if (temp != 0)
						{
							// The row number counts as one extra matched word worth 1, so a panel
							// can win on the number alone. With the number as the only
							// non-language word and a single panel: 1 / 1 * 1.0 * 1 / 1 = 1.0.
							// With several panels and only focus, the 0.3 factor gives 0.3.
							words.Add("NumRow", 1f);
							float tempScore = 0;
							foreach (String s in words.Keys)
							{
								tempScore += (float)words[s];
							}
							tempScore = tempScore / VoiceHandler.NotLanguageTokens(unknown);
							tempScore = tempScore * temp * words.Count / VoiceHandler.NotLanguageTokens(unknown);
							if (tempScore > bestScore)
							{
								bestScore = tempScore;
								winner = panel;
							}
						}
					}
					if (winner != null)
					{
						score = (score + bestScore) / 2;
						w.DTTObj.AddMsg(4,"",1025,"VoiceRecognizerNavigator.EvaluateGotoRow","Command " + command.Name + ": the panel \"" + winner.GetDTTCaption() + "\" is the target panel.");
						w.DTTObj.AddParameter("","", "score", (double)score); 
						// Param is a two-item list holding the panel, then the row number as a
						// boxed int. ExecuteCommand and ExecuteGotoFieldCommand read it back by
						// position.
						List<Object> value = new List<Object>();
						value.Add(winner);
						value.Add(rowNum);
						command.Param = value;
						return score;
					}
					else
					{
						w.DTTObj.AddMsg(4,"",1026,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + ": no target panel found"); 
						w.DTTObj.AddParameter("","", "score", 0L); 
						return 0F;
					}
				}
			}
			// Also reached when no positive row number was found.
			w.DTTObj.AddMsg(4,"",1027,"VoiceRecognizerNavigator.EvaluateGotoRowCommand","Command " + command.Name + " is not the right command."); 
			w.DTTObj.AddParameter("","", "score", (double)score); 
			return 0F;
		}
		
		/// <summary>
		/// Evaluate command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGotoFieldCommand(WebEntryPoint w,List<VoiceWord> list)
		{
			// Picks a panel and a field from the leftover words. It needs non-language leftover
			// words but not a positive Match score, so a zero Match still lets a field score half
			// of its target score.
			VoiceCommand command = CommandList[VRN_GOTOFIELD];
			w.DTTObj.AddMsg(4,"",1028,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + ": evaluate command."); 
			IDPanel focused = null;
			List<VoiceWord> unknown = new List<VoiceWord>();
			float score = command.Match(w, list, unknown);
			if (VoiceHandler.NotLanguageTokens(unknown) == 0) 
			{
				w.DTTObj.AddMsg(4,"",1029,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + ": no unknown words found. This is not the right command."); 
				w.DTTObj.AddParameter("","", "command score", 0L); 
				return 0F;
			}
			List<Object> panels = w.VoiceObj.FindOnScreen(2621440); 
			w.DTTObj.AddMsg(4,"",1030,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + ": " + panels.Count + " panels found on screen.");
			// The focused panel is recorded before filtering, so it is remembered even if it is
			// then dropped for a Status() other than 2 or for having no rows. SetInput is called
			// on it at either end of the method.
			for (int i = 0; i < panels.Count; )
			{
				IDPanel panel = (IDPanel)panels[i];
				if (panel.HasFocus())
				{
					focused = panel;
				}
				bool remove = false;
				if (panel.Status() != 2)
				{
					remove = true;
				} 
				else if (panel.GetNumRows() <= 0)
				{
					remove = true;
				}
				if (remove)
				{
					w.DTTObj.AddParameter("","", "panel", panel.GetDTTCaption()+" (removed)");
					panels.Remove(panel);
				}
				else
				{
					w.DTTObj.AddParameter("","", "panel", panel.GetDTTCaption());
					i++;
				}
			}
			int fieldNum = -1;
			IDPanel panelMax = null;
			float factorMax = 0;
			for (int i = 0; i < panels.Count; i++)
			{
				IDPanel panel = (IDPanel)panels[i];
				VoiceIndeObj panelObj = w.VoiceObj.FindIndeObjByGuid(panel.iGuid);
				Hashtable panelWords = new Hashtable();
				float panelFactor = 0;
				// A panel with no vocabulary object keeps factor 0 and is skipped; otherwise the
				// weights match EvaluateGo.
				if (panelObj != null)
				{
					VoiceHandler.MatchWordList(panelObj.Words,unknown,panelWords); 
					if (panelWords.Count == 0)
					{
						if (panels.Count == 1)
						{
							panelFactor = 1.0f;
						}
						else if (panel.HasFocus() && panel.HasFocus())
						{
							panelFactor = 0.3f;
						}
					}
					else
					{
						panelFactor = 1.0f;
					}
				}
				if (panelFactor != 0)
				{
					Hashtable columnWords = new Hashtable();
					// FindField returns a list whose first item is the field number, -1 when none
					// matched, and whose second is a float score. columnWords is filled by the
					// call, and its count scales the score.
					List<Object> value = VoiceHandler.FindField(panel,unknown,columnWords); 
					int field = (int)value[0];
					if (field == -1)
					{
						w.DTTObj.AddMsg(4,"",1031,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + ": no row found."); 
						w.DTTObj.AddParameter("","", "panel", panel.GetDTTCaption());
						w.DTTObj.AddParameter("","", "score", 0L); 
					}
					else
					{
						float columnScore = (float)value[1];
						// The score is scaled by the factor and the ratio of matched words, with
						// no second division. A field score of 0.6 with one matched word out of
						// two, at factor 1.0, gives 0.6 * 1 * 1 / 2 = 0.3.
						columnScore = columnScore * panelFactor * columnWords.Count / VoiceHandler.NotLanguageTokens(unknown);
						if (columnScore > factorMax)
						{
							fieldNum = field;
							panelMax = panel;
							factorMax = columnScore;
						}
					}
				}
			}
			// fieldNum stays -1 unless some panel scored above 0, so a field score of 0 is never
			// chosen.
			if (fieldNum != -1)
			{
				score = (score + factorMax) / 2;
				w.DTTObj.AddMsg(4,"",1032,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + ": the panel \"" + panelMax.GetDTTCaption() + "\" is the target page.");
				w.DTTObj.AddParameter("","", "score", (double)score); 
				// Param uses the same two-item layout as the row command: the panel, then the
				// field number.
				List<Object> value = new List<Object>();
				value.Add(panelMax);
				value.Add(fieldNum);
				command.Param = value;
				if (focused != null) 
				{
					focused.SetInput();
				}
				return score;
			}
			else
			{
				w.DTTObj.AddMsg(4,"",1033,"VoiceRecognizerNavigator.EvaluateGotoFieldCommand","Command " + command.Name + " is not the right command."); 
				w.DTTObj.AddParameter("","", "score", 0L); 
				if (focused != null) 
				{
					focused.SetInput();
				}
				return 0F;
			}
		}
		
		/// <summary>
		/// Evaluate next, prev, last and first commands.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <param name="command">Tbe voice command.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGoBookCommand(WebEntryPoint w,List<VoiceWord> list,VoiceCommand command)
		{
			// Shared evaluator for next, previous, first and last, which target a book instead of
			// a panel. It needs a positive Match score. With no non-language leftover words it
			// accepts only a sole book on screen; otherwise it scores each book by matching the
			// words against its tokenized name.
			w.DTTObj.AddMsg(4,"",1034,"VoiceRecognizerNavigator.EvaluateGoBook","Command " + command.Name + ": evaluate command."); 
			List<VoiceWord> unknown = new List<VoiceWord>();
			float score = command.Match(w, list, unknown); 
			w.DTTObj.AddParameter("","", "command score", (double)score); 
			if (score > 0)
			{
				List<Object> books = w.VoiceObj.FindOnScreen(VoiceHandler.OT_BOOK); 
				w.DTTObj.AddMsg(4,"",1035,"VoiceRecognizerNavigator.EvaluateGoBook","Command " + command.Name + ": " + books.Count + " books found on screen.");
				OBook bestBook = null;
				float bestScore = 0;
				for (int i = 0; i < books.Count; i++)
				{
					OBook book = (OBook)books[i];
					// This check does not depend on the book, so it decides on the first pass. One
					// book gives (score + 1) / 2, so Match 0.6 gives 0.8. Several books return 0
					// at once, without the closing log entries.
					if (VoiceHandler.NotLanguageTokens(unknown) == 0)
					{
						w.DTTObj.AddMsg(4,"",1036,"VoiceRecognizerNavigator.EvaluateGoBook","Command " + command.Name + ": no unknown words found.");
						if (books.Count == 1) 
						{
							score = (score + 1) / 2;
							w.DTTObj.AddMsg(4,"",1037,"VoiceRecognizerNavigator.EvaluateGoBook","Command " + command.Name + ": " + book.BookObj.GetName() + " is the target panel");
							w.DTTObj.AddParameter("","", "score", (double)score); 
							command.Param = book;
							return score;
						} 
						else
						{
							return 0; 
						}
					}
					else
					{
						w.DTTObj.AddMsg(4,"",1038,"VoiceRecognizerNavigator.EvaluateGoBook","Command " + command.Name + ": " + unknown.Count + " unknown words found");
						for (int j = 0; j < unknown.Count; j++)
						{
							w.DTTObj.AddParameter("","", "unknown word", unknown[j].Word);
						}
						Hashtable words = new Hashtable();
						List<VoiceWord> bookName = VoiceHandler.TokenizeString(book.BookObj.GetName());
						VoiceHandler.MatchWordList(bookName, unknown,words); 
						float bookFactor = 0;
						// bookFactor is 1.0 when a word matched the name or there is only one
						// book, and 0 otherwise; books have no focus fallback.
						if (words.Count == 0)
						{
							if (books.Count == 1)
							{
								bookFactor = 1.0f;
							}
						}
						else
						{
							bookFactor = 1.0f;
						}
						if (bookFactor != 0)
						{
							float bookScore = 0;
							foreach (String word in words.Keys)
							{
								bookScore += (float)words[word];
							}
							// The double division is the same as in EvaluateGo. Two non-language
							// words with one name match of 1.0 give 1 / 2 * 1 * 1 / 2 = 0.25, and
							// with Match 0.8 the final score is 0.525.
							bookScore = bookScore / VoiceHandler.NotLanguageTokens(unknown);
							bookScore = bookScore * bookFactor * words.Count / VoiceHandler.NotLanguageTokens(unknown);
							if (bookScore > bestScore)
							{
								bestScore = bookScore;
								bestBook = book;
							}
						}
					}
				}
				// With no books on screen the loop never runs and bestBook stays null, so the
				// method returns 0.
				if (bestBook != null)
				{
					score = (bestScore + score) / 2;
					w.DTTObj.AddMsg(4,"",1039,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": the book \"" + bestBook.BookObj.GetName() + "\" is the target book");
					w.DTTObj.AddParameter("","", "score", (double)score); 
					command.Param = bestBook;
					return score;
				}
				else
				{
					w.DTTObj.AddMsg(4,"",1040,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + ": no target book found");
				}
			}
			w.DTTObj.AddMsg(4,"",1041,"VoiceRecognizerNavigator.EvaluateGo","Command " + command.Name + " is not the right command."); 
			w.DTTObj.AddParameter("","", "score", 0L); 
			return 0F;
		}

		/// <summary>
		/// Evaluate for gotoPage for book command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <param name="list">List of voice words.</param>
		/// <returns>Return match probability.</returns>
		private float EvaluateGotoPageBookCommand(WebEntryPoint w,List<VoiceWord> list)
		{
			// Follows EvaluateGotoRowCommand for books. It needs a positive Match score,
			// non-language leftover words and a positive page number, and it stores the book and
			// the number in Param.
			int pageNum = -1;
			VoiceCommand command = CommandList[VRN_GOTOPAGEBOOK];
			w.DTTObj.AddMsg(4,"",1042,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": evaluate command."); 
			List<VoiceWord> unknown = new List<VoiceWord>();
			float score = command.Match(w,list,unknown);
			w.DTTObj.AddParameter("","", "command score", (double)score); 
			if (score > 0)
			{
				if (VoiceHandler.NotLanguageTokens(unknown) == 0)
				{
					w.DTTObj.AddMsg(4,"",1043,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": no unknown words found."); 
					w.DTTObj.AddParameter("","", "score", 0L); 
					return 0F;
				}
				w.DTTObj.AddMsg(4,"",1044,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": " + unknown.Count + " unknown words found.");
				for (int i = 0; i < unknown.Count; i++) 
				{
					w.DTTObj.AddParameter("","", "Unknown word", unknown[i].Word);
				}
				// The number rule is the same as for rows: the first non-language leftover word
				// that contains a digit and parses whole as an Int32.
				for (int i = 0; i < unknown.Count; i++) 
				{
					VoiceWord voiceWord = (VoiceWord)unknown[i];
					Match matches = Regex.Match(voiceWord.Word,"\\d+");
					if (!voiceWord.LanguageToken && matches.Length > 0 && Int32.TryParse(voiceWord.Word, out pageNum)) 
					{
						w.DTTObj.AddMsg(4,"",1045,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": page number found: " + unknown[i].Word);
						break;
					}
				}
				if (pageNum > 0)
				{
					List<Object> books = w.VoiceObj.FindOnScreen(VoiceHandler.OT_BOOK); 
					w.DTTObj.AddMsg(4,"",1046,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": " + books.Count + " books found on screen.");
					float bestScore = 0;
					OBook winner = null;
					for (int i = 0; i < books.Count; i++)
					{
						OBook book = (OBook)books[i];
						Hashtable words = new Hashtable();
						// Words are matched against BookObj.Book.Name, while the log and
						// ExecuteCommand show BookObj.GetName().
						List<VoiceWord>  bookName = VoiceHandler.TokenizeString(book.BookObj.Book.Name);
						VoiceHandler.MatchWordList(bookName,unknown,words); 
						float temp = 0;
						if (words.Count == 0)
						{
							if (books.Count == 1)
							{
								temp = 1;
							}
						}
						else
						{
							temp = 1.0f;
						}
						if (temp != 0)
						{
							// The page number adds one matched word worth 1, so a sole book with
							// only the number spoken scores 1 / 1 * 1 * 1 / 1 = 1.0.
							words.Add("PageNum", (float)1);
							float tempScore = 0;
							foreach (String s in words.Keys)
							{
								tempScore += (float)words[s];
							}
							tempScore = tempScore / VoiceHandler.NotLanguageTokens(unknown);
							tempScore = tempScore * temp * words.Count / VoiceHandler.NotLanguageTokens(unknown);
							if (tempScore > bestScore)
							{
								bestScore = tempScore;
								winner = book;
							}
						}
					}
					if (winner != null)
					{
						score = (score + bestScore) / 2;
						w.DTTObj.AddMsg(4,"",1047,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": the book \"" + winner.BookObj.GetName() + "\" is the target book.");
						w.DTTObj.AddParameter("","", "score", (double)score); 
						List<Object> value = new List<Object>();
						value.Add(winner);
						value.Add(pageNum);
						command.Param = value;
						return score;
					}
					else
					{
						w.DTTObj.AddMsg(4,"",1048,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + ": no target book found"); 
						w.DTTObj.AddParameter("","", "score", 0L); 
						return 0F;
					}
				}
			}
			w.DTTObj.AddMsg(4,"",1049,"VoiceRecognizerNavigator.GoToPageBookCommand","Command " + command.Name + " is not the right command."); 
			w.DTTObj.AddParameter("","", "score", (double)score); 
			return 0F;
		}


		/// <summary>
		/// Execute command.
		/// </summary>
		/// <param name="w">Web entry point.</param>
		/// <returns>Return executed command info (help).</returns>
		public override String ExecuteCommand(WebEntryPoint w)
		{
			// Dispatches on the winning command's Index and runs its action. It then returns the
			// command's Description formatted with the target's caption or name, plus a number
			// where the command carries one. Each branch casts bestCmd.Param to the type its
			// evaluator stored, so a Param of another type makes the cast throw.
			if (bestCmd.Index == VRN_GOTOP) 
			{
				ExecuteGotopCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOBOTTOM) 
			{
				ExecuteGobottomCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOUP) 
			{
				ExecuteGoupCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GODOWN) 
			{
				ExecuteGodownCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOLIST) 
			{
				ExecuteGolistCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GODETAIL) 
			{
				ExecuteGodetailCommand();
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(((IDPanel)bestCmd.Param).GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOTOPAGE) 
			{
				ExecuteGotopageCommand();
				// The PPage supplies both the page header and, through Parent, the panel caption.
				PPage page = (PPage)bestCmd.Param;
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(page.Header),new IDVariant(page.Parent.GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOTOROW) 
			{
				ExecuteGotoRowCommand();
				IDPanel winner = (IDPanel)((List<Object>)bestCmd.Param)[0];
				int rowNum = (int)((List<Object>)bestCmd.Param)[1];
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant((long)rowNum),new IDVariant(winner.GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GOTOFIELD) 
			{
				ExecuteGotoFieldCommand();
				IDPanel winner = (IDPanel)((List<Object>)bestCmd.Param)[0];
				// For the field command, the number in the message is the field index stored by
				// EvaluateGotoFieldCommand.
				int columnNum = (int)((List<Object>)bestCmd.Param)[1];
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant((long)columnNum),new IDVariant(winner.GetDTTCaption())).stringValue();
			}
			if (bestCmd.Index == VRN_GONEXT) 
			{
				ExecuteGoNextCommand();
				OBook book = (OBook)bestCmd.Param;
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(book.BookObj.GetName())).stringValue();
			}
			if (bestCmd.Index == VRN_GOPREV) 
			{
				ExecuteGoPrevCommand();
				OBook book = (OBook)bestCmd.Param;
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(book.BookObj.GetName())).stringValue();
			}
			if (bestCmd.Index == VRN_GOFIRST) 
			{
				ExecuteGoFirstCommand();
				OBook book = (OBook)bestCmd.Param;
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(book.BookObj.GetName())).stringValue();
			}
			if (bestCmd.Index == VRN_GOLAST) 
			{
				ExecuteGoLastCommand();
				OBook book = (OBook)bestCmd.Param;
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant(book.BookObj.GetName())).stringValue();
			}
			if (bestCmd.Index == VRN_GOTOPAGEBOOK) 
			{
				ExecuteGoToPageBookCommand();
				List<Object> value = (List<Object>)bestCmd.Param;
				OBook winner = (OBook)value[0];
				int pageNum = (int)value[1];
				return IDL.FormatMessage(new IDVariant(bestCmd.Description),new IDVariant((long)pageNum),new IDVariant(winner.BookObj.GetName())).stringValue();
			}
			// Reached only for an Index that none of the branches above handles.
			return "";
		}

		/// <summary>
		/// Lowers the parent's FocusPriority to 0 only for the length of the PanelCommand call,
		/// then restores it. The bottom, up and down actions below do not touch FocusPriority.
		/// </summary>
		private void ExecuteGotopCommand()
		{
			IDPanel panel = (IDPanel) bestCmd.Param;
			int p = panel.Parent.FocusPriority;
			panel.Parent.FocusPriority = 0;
			panel.PanelCommand(0x40000000, 0, true);
			panel.Parent.FocusPriority = p;
		}
    
		/// <summary>
		/// Bottom, up and down send the same first argument as Gotop, with second arguments 1, 3
		/// and 2 and a third argument of true.
		/// </summary>
		private void ExecuteGobottomCommand()
		{
			((IDPanel)bestCmd.Param).PanelCommand(0x40000000, 1, true);
		}
    
		private void ExecuteGoupCommand()
		{
			((IDPanel)bestCmd.Param).PanelCommand(0x40000000, 3, true);
		}
    
		private void ExecuteGodownCommand()
		{
			((IDPanel)bestCmd.Param).PanelCommand(0x40000000, 2, true);
		}
    
		/// <summary>
		/// Golist and Godetail send the identical PanelCommand(1, 0, true); they differ only in
		/// which panels EvaluateGo let each of them target.
		/// </summary>
		private void ExecuteGolistCommand()
		{
			((IDPanel)bestCmd.Param).PanelCommand(1, 0, true);
		}
    
		private void ExecuteGodetailCommand()
		{
			((IDPanel)bestCmd.Param).PanelCommand(1, 0, true);
		}

		/// <summary>
		/// Switches the panel that owns the chosen page to that page's Index.
		/// </summary>
		private void ExecuteGotopageCommand()
		{
			PPage page = (PPage)bestCmd.Param;
			IDPanel panel = page.Parent;
			panel.set_Page(page.Index);
		}
		
		/// <summary>
		/// Row navigation runs the field action, so the row number stored in Param is what
		/// set_ActualPosition receives.
		/// </summary>
		private void ExecuteGotoRowCommand()
		{
			ExecuteGotoFieldCommand();
		}
		
		/// <summary>
		/// Sets the parent's FocusPriority to 0 and, unlike ExecuteGotopCommand, does not restore
		/// it. When the panel shows grouping, it also selects row 0 and sets ForceSendPosition
		/// before SetInput.
		/// </summary>
		private void ExecuteGotoFieldCommand()
		{
			List<Object> value = (List<Object>)bestCmd.Param;
			IDPanel panel = (IDPanel)value[0];
			int columnNum = (int)value[1];
			panel.Parent.FocusPriority = 0;
			panel.set_ActualPosition(columnNum);
			if (panel.IsShowingGrouping()) 
			{
				panel.set_SelectedRow(0);
				panel.ForceSendPosition = true;
			}
			panel.SetInput();
		}

		/// <summary>
		/// The book actions all call BookCommand with first argument 2; the second argument is 3
		/// for next, 2 for previous, 0 for first and 1 for last.
		/// </summary>
		private void ExecuteGoNextCommand()
		{
			OBook book = (OBook)bestCmd.Param;
			book.BookCommand(2, 3);
		}

		private void ExecuteGoPrevCommand()
		{
			OBook book = (OBook)bestCmd.Param;
			book.BookCommand(2, 2);
		}

		private void ExecuteGoFirstCommand()
		{
			OBook book = (OBook)bestCmd.Param;
			book.BookCommand(2, 0);
		}

		private void ExecuteGoLastCommand()
		{
			OBook book = (OBook)bestCmd.Param;
			book.BookCommand(2, 1);
		}

		/// <summary>
		/// Uses second argument 4 and passes the page number as the fourth argument; Param is read
		/// by position, as for the row command.
		/// </summary>
		private void ExecuteGoToPageBookCommand()
		{
			List<Object> value = (List<Object>)bestCmd.Param;
			OBook book = (OBook)value[0];
			int pageNum = (int)value[1];
			book.BookCommand(2, 4, false, pageNum);
		}
	}
}
