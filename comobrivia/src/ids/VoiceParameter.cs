/*
 * Fills voice parameters from a list of recognised words. Each VoiceParameter collects in its text
 * list the words or converted values taken for it, and a shared Hashtable records every source
 * word used. checkFieldsText and checkParametersText walk the parameters in order and hand out
 * words from the front of the list. For date parameters they delegate to CheckDateTime, which
 * parses spoken dates and times using constants read through w.RTCObj.GetConst with Italian
 * defaults, and removes the words it used from the list it gets. checkValueListFields instead
 * matches words against value-list item names by trimmed word fragments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace com.obrivia.ids
{
	/// <summary>
	/// One parameter to fill. Type picks how words are read (6 and 8 as dates, 1 to 4 as digit
	/// words, anything else as text), Length is a character budget for text, and Obj, when not
	/// null, is cast to PField to supply a value list or linked values.
	/// </summary>
	[Serializable()]
	public class VoiceParameter
	{
		public string         Name        = "";
		public string         Description = "";
		public int            Type        = -1;
		public int            Length      = -1;
		/// <summary>
		/// Output of the matching methods: each accepted word or converted value is appended here,
		/// and nothing in this class clears it, so a second call on the same parameters adds more
		/// entries.
		/// </summary>
		public List<VoiceWord> text        = new List<VoiceWord>();
		public Object         Obj         = null;
		public bool           Descriptive = false;

		/// <summary>
		/// Reads uw by index without removing words. Each field takes words from the current
		/// position until one doesn't fit, and the next field goes on from that same position.
		/// Returns how many fields got at least one value, not how many words were used. Marks go
		/// into usedWordsForFields keyed by word text, so a repeated word shares one key.
		/// </summary>
		public static int checkFieldsText(WebEntryPoint w, List<VoiceWord> uw, List<VoiceParameter> fields, Hashtable usedWordsForFields, bool range)
		{
			int iUnknownWordsCount = 0;
			// One flag per field, so a field that took several words still counts once in the
			// result.
			bool[] bFieldUsed = new bool[ fields.Count ];

			for (int i=0; i<fields.Count; i++)
			{
				VoiceParameter f = (VoiceParameter)fields[i];
				int nLen = f.Length;
				// The loop ends by break once a date, digit or value-list field is filled, or when
				// a word doesn't fit. A text field with Obj null has no such limit and takes every
				// remaining word.
				while (iUnknownWordsCount < uw.Count)
				{
					VoiceWord w1 = (VoiceWord)uw[iUnknownWordsCount];

					// Se e' una data o un'ora di tipo lungo lo tratta a solo se lo sono
					//
					if (f.Type == 8 || f.Type == 6) {
						IDVariant date = new IDVariant();

						// Copies the remaining words so CheckDateTime can remove from the copy;
						// how much the copy shrinks tells how many words formed the date, while uw
						// itself is left as it is.
						List<VoiceWord> uw1 = new List<VoiceWord>( uw.GetRange(iUnknownWordsCount, uw.Count - iUnknownWordsCount) );
						int iCount = uw1.Count;
						if (f.Type == 8)
							date = CheckDateTime(w, uw1, true, range);
						if (f.Type == 6)
							date = CheckDateTime(w, uw1, false, range);

						// No date was recognised: the field stays empty and the same word is
						// offered to the next field.
						if (date.Type == 0)
							break;

						// Example: with 5 words left, if day, month name and year form the date,
						// CheckDateTime removes 3, so iSub is 3 and the index moves past all
						// three.
						int iSub = iCount - uw1.Count;

						// The field gets a single word holding the converted date text, not the
						// spoken words.
						VoiceWord w2 = new VoiceWord();
						w2.Word = date.stringValue();

						f.text.Add(w2);
						
						for (int j=0; j<iSub; j++)
							usedWordsForFields[uw[iUnknownWordsCount+j].Word] = 1.0F;

						bFieldUsed[ i ] = true;

						iUnknownWordsCount += iSub;

						break;
					}

					if (f.Obj != null)
					{
						// Obj has to be a PField here, since the cast throws for any other type.
						PField o = (PField)f.Obj; //Attenzione e' un page field

						//hanno una value list
						if( o.ValueList.Count != 0 )
						{
							//cerco l'item della value list per uno qualsiasi delle sue linguette
							bool bFound = false;
							IEnumerator _e = o.ValueList.GetEnumerator();
							while( _e.MoveNext() )
							{
								PVLItem vlitem = (PVLItem)_e.Current;
								// Only the item name is lower-cased, so the spoken word must
								// already be lower case to match. The field gets the item's Value,
								// not its name, and one word ends the field.
								if( vlitem.Name.ToLower().Equals( w1.Word ) )
								{
									VoiceWord w2 = new VoiceWord();
									w2.Word = vlitem.Value.stringValue();
									f.text.Add(w2);
									iUnknownWordsCount++;
									usedWordsForFields[w1.Word] = 1.0F;

									bFieldUsed[ i ] = true;
									bFound = true;

									break;
								}
							}

							// An unmatched word falls through to the digit and length checks
							// below.
							if( bFound )
								break;
						}

						//nel caso di un link cerco l'item del link
						else if( (o.Flags & 8388608) != 0 )
						{
							if( o.QueryValueSource != null && o.QueryValueSource.RS != null )
							{
								try
								{
									bool bFound = false;
									// Rows are scanned from the first for every word. Column 1
									// gives the stored value. The compared text comes from
									// DecodeColumn, or from the last column when DecodeColumn is 0
									// or less.
									o.QueryValueSource.RS.MoveFirst();
									while( !o.QueryValueSource.RS.EOF() )
									{
										IDVariant rv = o.QueryValueSource.RS.Get(1);
										IDVariant dv = o.QueryValueSource.RS.Get( ( o.QueryValueSource.DecodeColumn > 0 ? o.QueryValueSource.DecodeColumn : o.QueryValueSource.RS.GetNumFields() ) );
										if( dv.stringValue().ToLower().Equals( w1.Word ) )
										{
											VoiceWord w2 = new VoiceWord();
											w2.Word = rv.stringValue();
											f.text.Add(w2);
											iUnknownWordsCount++;
											usedWordsForFields[w1.Word] = 1.0F;

											bFieldUsed[ i ] = true;
											bFound = true;

											break;
										}
										o.QueryValueSource.RS.MoveNext();
									}
									if( bFound )
										break;
								}
								catch( Exception )
								{
								}
							}
						}
					}

					// Digit types take at most one word per field. The regex is not anchored, so a
					// word such as "a1" also passes.
					if (f.Type == 4 || f.Type == 3 || f.Type == 2 || f.Type == 1)
					{
						Match mt = Regex.Match(w1.Word, "\\d+");
						if(mt.Length <= 0)
							break;

						f.text.Add(w1);
						iUnknownWordsCount++;
						usedWordsForFields[w1.Word] = 1.0F;

						bFieldUsed[ i ] = true;

						break;
					}
					// Length works as a budget of characters, spaces not counted. Example: Length
					// 10 with "via", "roma", "centrale" gives 7, then 3, then -5, so the field
					// takes the first two words. With Length -1 and Obj set, the first word
					// already goes below zero.
					nLen -= w1.Word.Length;
					if( f.Obj != null && nLen < 0 )
						break;
					f.text.Add(w1);
					iUnknownWordsCount++;
					usedWordsForFields[w1.Word] = 1.0F;

					bFieldUsed[ i ] = true;
				}

				// Stops once the table holds as many keys as uw has words. Keys left from earlier
				// calls, or repeated words sharing a key, make these two counts differ.
				if( usedWordsForFields.Count == uw.Count )
					break;
			}

			int iFields = 0;
			for( int i=0; i<bFieldUsed.Length; i++ )
				if( bFieldUsed[ i ] )
					iFields++;

			return iFields;
		}

		/// <summary>
		/// Like checkFieldsText, but each accepted word is removed from the caller's uw, so iWord
		/// stays 0 and every parameter reads from the front. Returns how many values were added; a
		/// date counts once however many words formed it. The length budget applies only when Obj
		/// is set.
		/// </summary>
		public static int checkParametersText(WebEntryPoint w, List<VoiceWord> uw, List<VoiceParameter> fields, Hashtable usedWordsForFields, bool range)
		{
			int iUnknownWordsCount = 0, iWord = 0;
			for (int i = 0; i < fields.Count; i++)
			{
				VoiceParameter voiceparameter = (VoiceParameter)fields[i];
				int nLen = voiceparameter.Length;
				while (iWord < uw.Count)
				{
					VoiceWord voiceword = (VoiceWord)uw[iWord];

					// Se è una data o un'ora di tipo lungo lo tratta a solo se lo è
					//
					if (voiceparameter.Type == 8 || voiceparameter.Type == 6) {
						IDVariant date = new IDVariant();
						// With iWord at 0 this copies the whole current list.
						List<VoiceWord> uw1 = new List<VoiceWord>(uw.GetRange(iWord, uw.Count));

						int iCount = uw1.Count;
						if (voiceparameter.Type == 8)
							date = CheckDateTime(w, uw1, true, range);
						if (voiceparameter.Type == 6)
							date = CheckDateTime(w, uw1, false, range);

						if (date.Type == 0)
							break;

						int iSub = iCount - uw1.Count;

						VoiceWord w1  = new VoiceWord();
						w1.Word = date.stringValue();

						voiceparameter.text.Add(w1);
						
						for (int j=0; j<iSub; j++)
							usedWordsForFields[uw[iWord+j].Word] = 1.0F;

						iUnknownWordsCount++;

						// Removing at the same index iSub times drops the date words one after
						// another, because each removal shifts the next word into place.
						for (int j=0; j<iSub; j++)
							uw.RemoveAt(iWord);

						break;
					}

					if (voiceparameter.Obj != null)
					{
						PField o = (PField)voiceparameter.Obj;

						// Lookup order is value list, then linked values, then free text; an
						// unmatched value-list or link word goes on to the digit and length
						// checks.
						if( o.ValueList.Count != 0 )
						{
							bool bFound = false;

							IEnumerator _e = o.ValueList.GetEnumerator();
							while( _e.MoveNext() )
							{
								PVLItem vlitem = (PVLItem)_e.Current;
								if( vlitem.Name.ToLower().Equals( voiceword.Word ) )
								{
									VoiceWord w1 = new VoiceWord();
									w1.Word = vlitem.Value.stringValue();
									voiceparameter.text.Add(w1);
									usedWordsForFields[voiceword.Word] = 1.0F;
									iUnknownWordsCount++;
									uw.RemoveAt(iWord);

									bFound = true;

									break;
								}
							}

							if( bFound )
								break;
						}

						//nel caso di un link cerco l'item del link
						else if( ( o.Flags & 8388608 ) != 0 )
						{
							if( o.QueryValueSource != null && o.QueryValueSource.RS != null )
							{
								try
								{
									bool bFound = false;
									o.QueryValueSource.RS.MoveFirst();
									while( !o.QueryValueSource.RS.EOF() )
									{
										IDVariant rv = o.QueryValueSource.RS.Get(1);
										IDVariant dv = o.QueryValueSource.RS.Get( ( o.QueryValueSource.DecodeColumn > 0 ? o.QueryValueSource.DecodeColumn : o.QueryValueSource.RS.GetNumFields() ) );
										if( dv.stringValue().ToLower().Equals( voiceword.Word ) )
										{
											VoiceWord w1 = new VoiceWord();
											w1.Word = rv.stringValue();
											voiceparameter.text.Add(w1);
											usedWordsForFields[voiceword.Word] = 1.0F;
											iUnknownWordsCount++;
											uw.RemoveAt(iWord);

											bFound = true;

											break;
										}
										o.QueryValueSource.RS.MoveNext();
									}
									if( bFound )
										break;
								}
								catch( Exception )
								{
								}
							}
						}
						else if( ( o.IdxPanel > 0 ) ) // FREE TEXT
						{
							// Free-text parameter, reached only with an empty value list and
							// without the link flag: it takes just the current word and the next
							// parameter begins.
							voiceparameter.text.Add( voiceword );
							usedWordsForFields[voiceword.Word] = 1.0F;
							iUnknownWordsCount++;
							uw.RemoveAt( iWord );

							break;
						}
					}
					
					if (voiceparameter.Type == 4 || voiceparameter.Type == 3 || voiceparameter.Type == 2 || voiceparameter.Type == 1)
					{
						Match mt = Regex.Match(voiceword.Word, "\\d+");
						if(mt.Length <= 0)
							break;

						voiceparameter.text.Add(voiceword);
						usedWordsForFields[voiceword.Word] = 1.0F;
						uw.RemoveAt(iWord);
						iUnknownWordsCount++;
						break;
					}
					// With Obj null there is no budget, so the parameter takes all remaining
					// words.
					if (voiceparameter.Obj != null)
					{
						nLen -= voiceword.Word.Length;
						if (nLen < 0)
							break;
					}
					voiceparameter.text.Add(voiceword);
					usedWordsForFields[voiceword.Word] = 1.0F;
					iUnknownWordsCount++;
					uw.RemoveAt(iWord);
				}
				
				// Once every word is handed out, later parameters keep their text unchanged.
				if (uw.Count == 0)
					break;
			}

			return iUnknownWordsCount;
		}

		// Cerca le date, formate come numeri, nella lista delle parole buone
		static IDVariant CheckDateTime(WebEntryPoint w, List<VoiceWord> uw, bool checkTime, bool range) 
		{
			// Tries patterns from longer phrases to shorter. With three words it checks a numeric
			// day, month and year, then day, month name and year, then a day phrase with a meal.
			// With two words it checks day and month name in the current year, then a day with a
			// part of the day. With range it checks month name and year, and after that single
			// words. count records how many words formed the date, and the optional time scan
			// reads the words after them. When nothing matches, date keeps Type 0 and no word is
			// removed.
			int iUnknownWordsCount = 0;
			IDVariant date = new IDVariant();
			int count = 0;

			// Joins up to the first three words with single spaces so that the anchored patterns
			// below can test whole phrases.
			String s = "";
			// Controlla che tipo di data c'è nelle parola buone
			if(uw.Count > 2)
				s = uw[0].Word + " " + uw[1].Word + " " + uw[2].Word;
			else if(uw.Count > 1)
				s = uw[0].Word + " " + uw[1].Word;
			else
				s = uw[0].Word;

			// hour -1 means no time is known yet; bHourSpoken records that a spoken number has
			// already set the hour.
			int hour = -1;
			bool bHourSpoken = false;
			int min = 0;

			try {
				if(w != null) { 
					Match mt = Regex.Match(s, "^(\\d{1,2}) (\\d{1,2}) (\\d{4})$");
					if( mt.Length > 0 ) {
						String sDay = mt.Groups[1].Value;
						String sMon = mt.Groups[2].Value;
						String sYea = mt.Groups[3].Value;

						// count is set only when IDL.ToDate gives a value; for an impossible day,
						// date keeps Type 0 and the next patterns run.
						date = IDL.ToDate(new IDVariant(sYea), new IDVariant(sMon), new IDVariant(sDay));
						if(date.Type != 0)
							count = 3;
					}

					if(date.Type == 0) { 
						// Month names come from a ';'-separated constant, and a name's position
						// plus 1 is its month number. Comparisons use String.Compare with
						// ignoreCase true.
						String[] sMonths = w.RTCObj.GetConst("6C93863C-7064-4b28-B645-C9090C3F499F", "gennaio;febbraio;marzo;aprile;maggio;giugno;luglio;agosto;settembre;ottobre;novembre;dicembre", false).Split(';');
						mt = Regex.Match(s, "^(\\d{1,2}) ([a-zA-Z]{3,}) (\\d{4})$");
						if(mt.Length > 0) {
							String sDay = mt.Groups[1].Value;
							String sMon = mt.Groups[2].Value;
							String sYea = mt.Groups[3].Value;

							for(int c = 0; c < sMonths.Length; c++)
								if(String.Compare(sMon, sMonths[c], true) == 0) {
									date = IDL.ToDate(new IDVariant(sYea), new IDVariant(c + 1), new IDVariant(sDay));
									count = 3;
									break;
								}
						}
					}

					if(date.Type == 0) {
						if(String.Compare(s, w.RTCObj.GetConst("C0D8B22A-5086-46d7-883A-A42D82EB990C", "Oggi a pranzo", false), true) == 0) {
							date = IDL.Today();
							// Meal phrases fix a default hour (13 or 19), which the time scan
							// below can change.
							hour = 13; // Pranzo
						}
						else if(String.Compare(s, w.RTCObj.GetConst("077367FC-69A2-4472-859C-FD3F07466C6D", "Domani a pranzo", false), true) == 0) {
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
							hour = 13; // Pranzo
						}
						else if(String.Compare(s, w.RTCObj.GetConst("290B93C4-7283-408f-9660-072111AC9165", "Ieri a pranzo", false), true) == 0) {
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
							hour = 13; // Pranzo
						}
						else if(String.Compare(s, w.RTCObj.GetConst("9E621F0E-B5B7-4192-AB30-E8A28915DA43", "Oggi a cena", false), true) == 0) {
							date = IDL.Today();
							hour = 19; // Cena
						}
						else if(String.Compare(s, w.RTCObj.GetConst("66FCDFFC-C464-4f2f-978D-6D4C9B307A49", "Domani a cena", false), true) == 0) {
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
							hour = 19; // Cena
						}
						else if(String.Compare(s, w.RTCObj.GetConst("82DD9B5A-B5B7-4f6a-8B8A-5FABE0FE6E2B", "Ieri a cena", false), true) == 0) {
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
							hour = 19; // Cena
						}

						if(date.Type != 0) 
							count = 3;
					}

					if(date.Type == 0  &&  uw.Count > 1) {
						// From here s holds only the first two words; the range month-and-year
						// check below also tests this value.
						s = uw[0].Word + " " + uw[1].Word;

						String[] sMonths = w.RTCObj.GetConst("6C93863C-7064-4b28-B645-C9090C3F499F", "gennaio;febbraio;marzo;aprile;maggio;giugno;luglio;agosto;settembre;ottobre;novembre;dicembre", false).Split(';');
						mt = Regex.Match(s, "^(\\d{1,2}) ([a-zA-Z]{3,})$");
						if(mt.Length > 0) {
							String sDay = mt.Groups[1].Value;
							String sMon = mt.Groups[2].Value;

							for(int c = 0; c < sMonths.Length; c++)
								if(String.Compare(sMon, sMonths[c], true) == 0) {
									// Without an explicit year, the year of today is used.
									date = IDL.ToDate(IDL.Year(IDL.Today()), new IDVariant(c + 1), new IDVariant(sDay));
									count = 2;
								}
						}

						if(date.Type == 0  &&  uw.Count > 1) {
							if(String.Compare(s, w.RTCObj.GetConst("BAE43B12-D843-46f4-9F60-31FC7974347F", "Domani mattina", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
								hour = 9; // Mattina
							}
							else if(String.Compare(s, w.RTCObj.GetConst("BE25E89E-3F76-4cd4-9BC9-8D059C9945B3", "Domani pomeriggio", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
								hour = 16; // Pomeriggio
							}
							else if(String.Compare(s, w.RTCObj.GetConst("0E538D26-6318-4dc5-869E-A5166C8B13B5", "Domani sera", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
								hour = 20; // Sera
							}
							else if(String.Compare(s, w.RTCObj.GetConst("441631F4-4B94-48ca-8FE1-767CF43007EA", "Ieri mattina", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
								hour = 9; // Mattina
							}
							else if(String.Compare(s, w.RTCObj.GetConst("E4914180-83F9-4895-BA68-B37CFA60976BYester", "Ieri pomeriggio", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
								hour = 16; // Pomeriggio
							}
							else if(String.Compare(s, w.RTCObj.GetConst("E394214C-EC9E-47cf-B143-9E67162A0A67", "Ieri sera", false), true) == 0) {
								date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
								hour = 20; // Sera
							}
							else if(String.Compare(s, w.RTCObj.GetConst("AAA0F015-FE06-44b1-9039-6C5658824BF0", "Oggi pomeriggio", false), true) == 0) {
								date = IDL.Today();
								hour = 16; // Pomeriggio
							}
							if(date.Type != 0) 
								count = 2;
						}
					}

					if(date.Type == 0) { 
						if(range) { 
							// Se il parametro è di tipo range accetta parole intere senza "di" nel mezzo
							// tipo "febbraio" oppure ""
							mt = Regex.Match(s, "^([a-zA-Z]{3,}) (\\d{4})$");
							// With range, a month name and a four-digit year give a text value,
							// not a date: the short name at the same position followed by the
							// year, so "febbraio" with a year gives "feb" and that year.
							if(mt.Length > 0) {
								String sMon = mt.Groups[1].Value;
								String sYea = mt.Groups[2].Value;

								String[] sLongMonths  = w.RTCObj.GetConst("6C93863C-7064-4b28-B645-C9090C3F499F", "gennaio;febbraio;marzo;aprile;maggio;giugno;luglio;agosto;settembre;ottobre;novembre;dicembre", false).Split(';');
								String[] sShortMonths = w.RTCObj.GetConst("FC8AF728-7517-4b68-B213-80CAE61F3D90", "gen;feb;mar;apr;mag;giu;lug;ago;set;ott;nov;dic", false).Split(';');

								for(int c = 0; c < sLongMonths.Length; c++)
									if(String.Compare(sMon, sLongMonths[c], true) == 0) { 
										date = new IDVariant(sShortMonths[c] + " " + sYea);

										// The month and the year are the two words removed, as
										// this early return skips the removal at the end.
										iUnknownWordsCount = 2;
										for (int j=0; j<iUnknownWordsCount; j++) 
										{
											if (uw.Count <= 0)
												break;
											uw.RemoveAt(0);
										}

										// Returns before the time scan, so no hour is added to
										// this value.
										return date;
									}
							}
						}
					}

					if(date.Type == 0) { 
						// Only the first word is tested from here on.
						s = uw[0].Word;
						if(String.Compare(s, w.RTCObj.GetConst("982BE4E3-A288-4AD4-A4D6-426F4E62BEDB", "Oggi", false), true) == 0)
							date = IDL.Today();
						else if(String.Compare(s, w.RTCObj.GetConst("A4E7F53D-043D-435F-8089-E1C6495A13B0", "Domani", false), true) == 0)
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
						else if(String.Compare(s, w.RTCObj.GetConst("8052BA86-1C6A-4268-BABA-28CA9E6F94E7", "Ieri", false), true) == 0)
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(-1), IDL.Today());
						else if(String.Compare(s, w.RTCObj.GetConst("8F8B2466-F044-421a-936D-839548839BE8", "Domattina", false), true) == 0) {
							date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today());
							hour = 9;
						}
						else if(String.Compare(s, w.RTCObj.GetConst("C34E97EA-C397-4673-8C15-0156997D887C", "Stasera", false), true) == 0) {
							date = IDL.Today();
							hour = 20;
						}

						if(date.Type != 0) 
							count = 1;
					}

					if(date.Type == 0) { 
						String[] sDays = w.RTCObj.GetConst("88A4709F-64ED-440f-A757-B24F3FD844B5", "lunedì;martedì;mercoledì;giovedì;venerdì;sabato;domenica", false).Split(';');
						for(int c = 0; c < sDays.Length; c++)
							if(String.Compare(s, sDays[c], true) == 0) {
								// Turns list position into WeekDay numbering: lunedì (0) gives 2,
								// sabato (5) gives 7, domenica (6) gives 7 % 7 + 1 = 1. The search
								// below starts from tomorrow, so naming today's weekday gives the
								// same day next week.
								int wd = (c+1)%7 + 1;

								// Cerca il primo giorno della settimana successivo a oggi che corrisponda a quello
								// riconosciuto dal riconoscitore vocale
								for(date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), IDL.Today()); (IDL.WeekDay(date)).intValue() != wd; date = IDL.DateAdd(new IDVariant("d"), new IDVariant(1), date));

								count = 1;
							}
					}

					if(date.Type == 0) { 
						if(range) {
							// With range, a lone four-digit word is returned as text, and the time
							// scan is skipped.
							mt = Regex.Match(s, "^\\d{4}$");
							if(mt.Length > 0) {
								// Se è il solo numero di un anno lo tratta come un anno valido
								date = new IDVariant(s);

								iUnknownWordsCount = 1;
								for (int j=0; j<iUnknownWordsCount; j++) 
								{
									if (uw.Count <= 0)
										break;
									uw.RemoveAt(0);
								}

								return date;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Any exception during matching is ignored; date keeps what was set before it.
			if( date.Type != 0 )
			{
				// Only the date words are removed unless an hour is found, in which case this is
				// raised to count below.
				iUnknownWordsCount = count;
				if( checkTime ) 
				{
					// Scans from the first word after the date, stopping before index 7. The first
					// number from 1 to 24 sets the hour, and the next number ends the scan, used
					// as minutes when it is from 1 to 59. On break, count stays at that word's
					// index.
					for( ; count<7 && count<uw.Count; count++ ) 
					{
						String word = ((VoiceWord)uw[count]).Word;
						Match mt = Regex.Match(word, "\\d+");

						if( mt.Length > 0 ) {
							// The regex only asks for some digit, so a word mixing digits and
							// letters is read by its first run of digits; one beyond the Int32
							// range is read as 0.
							int n;
							Int32.TryParse(mt.Value, out n);
							// Se non è stata ancora detta un'ora come numero allora modifico
							// le ore con il numero trovato, nella metà del giorno già fissata
							if(!bHourSpoken && n > 0 && n < 25) {
								// When a phrase has already set an hour of 12 or more, a smaller
								// number moves to that half: "Oggi a cena" then 8 gives 20, and
								// "Domani mattina" then 10 stays 10.
								hour = (hour >= 12 && n < 12) ? n + 12 : n;
								bHourSpoken = true;
							} 
							// Se ho detto che devo controllare le ore avanti e sto così lavorando con un'ora precisa 
							//								 allora controlla i minuti e ritorna tutto
							else if( hour > -1 ) {
								if( n > 0 && n < 60 ) {
									min = n;
									break;
								}
								break;
							}
						} else {
							// Words without digits: after an hour, "mezza" or "mezzo" sets 30
							// minutes and "quarto" 15; before an hour, part-of-day and meal words
							// set a default hour.
							if( hour > -1 ) {
								String[] sMin = w.RTCObj.GetConst("02E6E6DB-A8AC-4B61-BE3D-9BE0BF43F136", "mezza;mezzo", false).Split(';');
								if( String.Compare(word, sMin[0], true) == 0 || String.Compare(word, sMin[1], true) == 0)
									min = 30;
								else if( String.Compare(word, w.RTCObj.GetConst("1915FE8C-5502-4E12-A4DA-3DD44671FE12", "quarto", false), true) == 0)
									min = 15;
							} 
							else {
								String[] sTime = w.RTCObj.GetConst("71F53B7F-A10B-4d0c-AE44-147652F0B521", "mattina;mattino", false).Split(';');
								if( sTime[0].Equals(".")  ||  String.Compare(word, sTime[0], true) == 0  ||  String.Compare(word, sTime[1], true) == 0 || String.Compare(word, w.RTCObj.GetConst("6B6CAD7E-F5C8-4dc5-8748-6D81663E3623", "notte", false), true) == 0)
									hour = 9;
								else if( String.Compare(word, w.RTCObj.GetConst("24C7769D-63BF-4745-99DA-3EDF71DD3492", "Mezzogiorno", false), true) == 0)
									hour = 12;
								else if( String.Compare(word, w.RTCObj.GetConst("E5CCDBF5-52F0-4FDD-AC2B-4CC7BDC94045", "Mezzanotte", false), true) == 0 )
									hour = 0;
								else if( String.Compare(word, w.RTCObj.GetConst("0E263FC9-6C43-4908-A989-A00DCE0DD8CF", "Pranzo", false), true) == 0 )
									hour = 13;
								else if( String.Compare(word, w.RTCObj.GetConst("5CC2D3D5-146D-47cd-9D3E-2DE5734F9926", "Cena", false), true) == 0 )
									hour = 19;
							}
						}
					}
				}
			}

			if( hour > -1 ) 
			{
				// Hours 1 to 5 are moved to the afternoon unless a morning or night word appears
				// anywhere in uw: "domani" then 3 becomes 15, while "domani 3 di notte" stays 3.
				if( hour >= 1 && hour <= 5 ) 
				{
					// Se e' una data devo controllare che sia davvero mattina
					// nel caso sono le 13 devo fare +12 perche' incorretto
					bool bMorning = false;
					for( int j=0; j<uw.Count; j++ ) 
					{
						String[] sTime = w.RTCObj.GetConst("71F53B7F-A10B-4d0c-AE44-147652F0B521", "mattina;mattino", false).Split(';');
						String word = ((VoiceWord)uw[j]).Word;
						if( sTime[0].Equals(".")  ||  String.Compare(word, sTime[0], true) == 0  ||  String.Compare(word, sTime[1], true) == 0 || String.Compare(word, w.RTCObj.GetConst("6B6CAD7E-F5C8-4dc5-8748-6D81663E3623", "notte", false), true) == 0)
						{
							if( j > count )
								count = j;
							bMorning = true;
							break;
						}
					}

					if( !bMorning )
						hour += 12;
				} 
				else 
					for(int j = count+1; j < uw.Count; j++) {
						String word = ((VoiceWord)uw[j]).Word;
						if( String.Compare(word, w.RTCObj.GetConst("F638DEAE-25A4-4137-8085-77CD8D65D2DE", "pomeriggio", false), true) == 0  ||  String.Compare(word, w.RTCObj.GetConst("91C4A319-E729-42a3-AD77-D16C45515E3F", "sera", false), true) == 0 ) {
							if( j > count )
								count = j;
							hour += 12;
							break;
						}
					}

				// Combines the day of date with hour, min and zero seconds.
				date = IDL.DateTimeEx(IDL.Year(date), IDL.Month(date), IDL.Day(date), new IDVariant(hour), new IDVariant(min), new IDVariant(0));
				// count already covers the words that formed the date and those that formed the
				// time, so they are removed as one block from the front.
				iUnknownWordsCount = count;
			}

			// elimino le parole che hanno formato la data
			for (int c=0; c<iUnknownWordsCount; c++) 
			{
				// Removes from the front of the list passed in; callers pass a copy and measure
				// how much it shrinks.
				if (uw.Count <= 0)
					break;
				uw.RemoveAt(0);
			}

			// ritorno la data convertita
			return date;
		}		


		/// <summary>
		/// Works on a copy of unknownWords, so the caller's list is unchanged. Each value-list item
		/// name is tested against every remaining word, trimming the word until the name contains
		/// it or it has 3 letters or fewer. Every field's Obj is cast to PField, so each must be
		/// one with a ValueList. Returns the number of matched words.
		/// </summary>
		public static int checkValueListFields(WebEntryPoint w, List<VoiceWord> unknownWords, List<VoiceParameter> fields, Hashtable usedWordsForFields)
		{
			int ret       = 0;
			List<VoiceWord> uw = new List<VoiceWord>();

			uw.AddRange(unknownWords);

			foreach (VoiceParameter f in fields) {
				PField o = (PField)(f.Obj);

				if( o.ValueList.Count != 0 )
				{
					//cerco l'item della value list per uno qualsiasi delle sue linguette
					IEnumerator _e = o.ValueList.GetEnumerator();
					while( _e.MoveNext() )
					{
						bool bWordFound = false;
						PVLItem vlitem = (PVLItem)_e.Current;
						string szVLItem = vlitem.Name.ToLower();
						for( int i=0; i<uw.Count; i++ )
						{
							VoiceWord w1 = uw[i];
							String word = w1.Word.ToLower();
							int ctr = 1;
							// Trimming grows by one more letter each round: "settembre" (9) is
							// tried at 9, then 8 ("settembr"), then 6 ("settem"), and stops at
							// "set".
							while( word.Length > 3 )
							{
								if( szVLItem.Contains( word ) )
								{
									// The field receives the trimmed lower-case fragment, not the
									// item's name or value.
									f.text.Add( new VoiceWord( word ) );
									usedWordsForFields[ w1.Word ] = 1.0F;
									uw.RemoveAt( i );
									ret++;
									bWordFound = true;
									break;
								}
								word = word.Substring(0, Math.Max(0, word.Length-ctr));
								ctr++;
							}
							if( bWordFound )
								break;
						}

						if( bWordFound )
							_e = o.ValueList.GetEnumerator();
					}
				}
			}

			return ret;
		}


	}
}
