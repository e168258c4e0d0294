/*
 * Fills document templates with named parameters and writes the filled copy. Scalar values and row
 * sets are stored by name in MappaParametri. TranslateFile chooses the engine by file extension.
 * XLS/XLSX templates are filled through OleDb. PDF forms are filled through an iTextSharp stamper.
 * Any other file is treated as RTF and streamed in chunks through Seziona, CercaBuffer,
 * AppendBuffer and Sostitutore, which keep the open-bookmark state and the collected bookmark body
 * in fields across calls; TranslateString runs the same chain on a string, with output collected
 * in StrOutput.
 */
using System;
using System.Collections;
using System.Xml; 
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using unoidl.com.sun.star.uno;

namespace com.obrivia
{
	public sealed class FileMangler
	{
		/// <summary>
		/// Used by every method to log errors and messages through getDTTObj(); must be set through
		/// the constructor before any other call.
		/// </summary>
		internal IWebEntryPoint MainFrm;

		/// <summary>
		/// A start tag is BookmarkStart + name + BookmarkDelimiter. An end tag is BookmarkEnd + the
		/// same name + BookmarkDelimiter. The setters further down may replace all three.
		/// </summary>
		internal string BookmarkStart = @"{\*\bkmkstart ";
		internal string BookmarkEnd = new StringBuilder(@"{\*\bkmkend ").ToString();
		/// <summary>
		/// Only the first byte of the delimiter ends the name scan in CercaBuffer; the remaining
		/// bytes must then follow it.
		/// </summary>
		internal string BookmarkDelimiter = new StringBuilder(@"}").ToString();

		/// <summary>
		/// Size of each file read in TranslateFile. The initial BookmarkBuffer holds four times
		/// this, 16384 bytes.
		/// </summary>
		internal int BUFFERSIZE = 4096;

		internal int StatoSelezionatore = 0;	// 0 = nessun bookmark memorizzato; 1 = bookmark da memorizzare
		internal byte[] BookmarkBuffer;			// contiene i bytes del bookmark memorizzato in memoria
		internal string WorkingBookmarkName = "";		// nome del bookmark memorizzato

		/// <summary>
		/// Doubled by AppendBuffer whenever a body would not fit.
		/// </summary>
		internal int BookmarkBufferSize;		// dimensione allocata di BookmarkBuffer
		internal int BookmarkBufferUsed;		// quantità usata di BookmarkBuffer

		/// <summary>
		/// Name to FMParam. Adding a name that already exists replaces the earlier entry, so column
		/// values from AddValues overwrite earlier parameters with the same name.
		/// </summary>
		internal Hashtable MappaParametri = new Hashtable();

		/// <summary>
		/// Seziona returns -1 once BookmarkBufferUsed reaches this many bytes (262144 by default),
		/// and the callers report the bookmark as too big.
		/// </summary>
		internal int MaxBufferSize = (1 << 18); // default: 256 KB
		internal int StatoSezionatore = 0;		// 0 = nessun bookmark memorizzato; 1 = bookmark da memorizzare
		/// <summary>
		/// Target of ScriviBuffer when no stream is given; TranslateString clears it before each
		/// run.
		/// </summary>
		internal string StrOutput = "";
		/// <summary>
		/// When set, Sostitutore also drops a "\r\n\par " that directly follows the start tag or
		/// directly precedes the end tag.
		/// </summary>
		internal bool DeleteTrailingParagraph = true;

		internal static int DocCount = 0;

        public string OOService = "c:\\Program Files\\OpenOffice.org 2.0\\Program\\soffice.exe -invisible";
        public string OOConnStr = "uno:socket,host=localhost,port=8100;urp;StarOffice.ServiceManager";

		public int XLSEngine = 0;
		// pdf
		public int PDFPermissions = 2052;
		/// <summary>
		/// When false, TranslateFilePDF flattens the form, so the filled fields become fixed page
		/// content.
		/// </summary>
		public bool PDFAllowUserEditing = false;
		public string PDFOwnerPassword = "";
		public string PDFUserPassword = "";

		public FileMangler(IWebEntryPoint w)
		{
			MainFrm = w;
			BookmarkBuffer = new byte[BUFFERSIZE * 4];
			BookmarkBufferSize = BUFFERSIZE * 4;
		}

		/// <summary>
		/// A later call with the same name replaces the earlier parameter.
		/// </summary>
		public void AddParameter(string Nome, IDVariant Valore) {
			FMParam fmp = new FMParam(Nome, Valore);
			MappaParametri[Nome] = fmp;
		}

		public void AddParameter(string Nome, IDCachedRowSet RS) {
			FMParam fmp = new FMParam(Nome, RS);
			MappaParametri[Nome] = fmp;
		}

		public void AddValues(IDCachedRowSet RS) {
			AddValues(RS, false);
		}

		/// <summary>
		/// Registers every column of the row set's current record as a scalar parameter named after
		/// the column (fields are 1-based). flForRTF marks these entries so that TranslateFileXLS
		/// skips them.
		/// </summary>
		public void AddValues(IDCachedRowSet RS, bool flForRTF) {
			for (int i = 1; i <= RS.GetNumFields(); i++) {
				string nm = RS.GetName(i);
				AddParameter(nm, RS.Get(i));
				((FMParam)MappaParametri[nm]).flForRTF = flForRTF;
			}
		}

		/// <summary>
		/// Registers the row set under Nome, rewinds it and publishes its first record's columns as
		/// scalar values. Sostitutore later steps through the remaining records when a bookmark of
		/// this name repeats. Errors are logged, not thrown.
		/// </summary>
		public void AddRecordset(string Nome, IDCachedRowSet RS) {
			try {
				AddParameter(Nome, RS);
				RS.MoveFirst();
				AddValues(RS, true);
			}
			catch (System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::AddRecordset","Error while adding recordset", Err);
			}
		}

		/// <summary>
		/// Returns 0 on success, 1 on an I/O error, 2 on any other error, 3 when a bookmark exceeds
		/// MaxBufferSize and 4 when the input ends inside a bookmark. XLS and PDF templates return
		/// the codes of their own methods.
		/// </summary>
		public int TranslateFile(string FileInput, string FileOutput) {
			// posiziona tutti i recordset al primo record
			IEnumerator e = MappaParametri.Keys.GetEnumerator();
			string k;
			FMParam fp;
			while(e.MoveNext()) {
				k = (string) e.Current;
				fp = (FMParam) MappaParametri[k];
				// All row sets are rewound so each engine starts from the first record.
				if(fp.RS != null) {
					fp.RS.MoveFirst();
				}
			}

			// The extension check is case-insensitive because of ToLower, so ".XLSX" also matches.
			if (FileInput.ToLower().EndsWith(".xls") || FileInput.ToLower().EndsWith(".xlsx"))
				return (TranslateFileXLS(FileInput, FileOutput));
			if (FileInput.ToLower().EndsWith(".pdf"))
				return (TranslateFilePDF(FileInput, FileOutput));

						
			int ret_val = 0;
			try {
				BufferedStream fin = new BufferedStream(new FileStream (FileInput, FileMode.Open, FileAccess.Read));
				BufferedStream fout = new BufferedStream(new FileStream (FileOutput, FileMode.Create));

				byte[] Buffer = new byte[BUFFERSIZE];
				int total_read = 0;
				int to_read = BUFFERSIZE;
				// start is where the next read lands; it follows the tail kept from the previous
				// pass.
				int start  = 0;
				int n_read = -1;
				// stato holds the state before the latest Seziona pass and is compared with it to
				// see whether that pass opened or closed a bookmark.
				int stato = StatoSezionatore;

				while(true) {
					n_read = fin.Read(Buffer, start, to_read);
					// When the read returns 0 bytes and to_read is still positive, the input is at
					// its end; a tail still buffered is worked on while the last pass changed the
					// state (a bookmark began or ended). If a bookmark is still open after that,
					// its end tag never arrived; otherwise a tag cut off by the end of the file is
					// written as it is.
					if(to_read > 0 && n_read == 0 && (total_read == 0 || StatoSezionatore == stato)) {
						if(StatoSezionatore != 0) {
							MainFrm.getDTTObj().AddMsg(1,"",1200,"FileMangler::TranslateFile","File Mangler error: Nested bookmark");
							MainFrm.getDTTObj().AddParameter("","","Current bookmark",WorkingBookmarkName);
							ret_val = 4;
						}
						else
							ScriviBuffer(Buffer, total_read, fout);
						break;
					}

					total_read += n_read;
					stato = StatoSezionatore;
					// Writes to fout, so StrOutput is not touched here.
					int l = Seziona(Buffer, total_read, fout, null);
					if(l > 0) {
						// Keeps the bytes from 1-based position l onward. For example, l = 101 on
						// 4096 bytes moves 3996 bytes to the front, and the next read fills the
						// last 100 bytes at offset 3996.
						System.Buffer.BlockCopy(Buffer, l - 1, Buffer, 0, total_read - (l-1));
						total_read -= (l - 1);
						// When l is 1 and the buffer is full, to_read becomes 0. The next read
						// then returns 0 without ending the loop, because of the to_read > 0 test,
						// and Seziona runs again on the same bytes in the new state. This is how a
						// start tag at offset 0 is followed by the search for its end tag.
						if(n_read != 0)
							to_read = BUFFERSIZE - total_read;
						start = total_read;
					}
					else {
						if(l < 0) {
							MainFrm.getDTTObj().AddMsg(1,"",1201,"FileMangler::TranslateString","File Mangler error: Bookmark too big");
							MainFrm.getDTTObj().AddParameter("","","Current bookmark",WorkingBookmarkName);
							ret_val = 3;
							break;
						}
						// Seziona returned 0, so every byte was consumed, written or appended to
						// the bookmark body, and the buffer is refilled from offset 0.
						to_read = BUFFERSIZE;
						start = 0;
						total_read = 0;
					}
				}

				fin.Close();
				fout.Close();
			}
			catch(IOException Err) {
				ret_val = 1;
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateString","File error" , Err);
			}
			catch(System.Exception Err) {
				ret_val = 2;
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateString","Unknown error", Err);
			}

			return(ret_val);
		}

		/// <summary>
		/// Copies the template to FileOutput and fills the copy in place. Each parameter not marked
		/// flForRTF must name a sheet or named range. Returns 0, 1 if the copy fails, or 2 if any
		/// parameter failed; the failing parameters are logged and the others are still written.
		/// </summary>
		internal int TranslateFileXLS(string FileInput, string FileOutput) {
			int ret_val = 0;
			try {
				File.Copy(FileInput, FileOutput, true);
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateFileXLS","File copy error", Err);
				return 1;
			}
			// ora apre il file

			DataSet dss = new DataSet();
			OleDbConnection cn = new OleDbConnection();
			// .xls uses the Jet 4.0 provider and .xlsx uses ACE 12.0. HDR=Yes makes the first row
			// of each range supply the column names used below.
			if (FileInput.ToLower().EndsWith(".xls") ) {
			    cn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + FileOutput + ";Extended Properties=\"Excel 8.0;HDR=Yes;\";";
			} else {
                cn.ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + FileOutput + ";Extended Properties=\"Excel 12.0 Xml;HDR=Yes;\";";
			}
			// This call is outside any try block, so a failure to open the copied workbook reaches
			// the caller as an exception instead of a return code.
			cn.Open();

			IEnumerator e = MappaParametri.Keys.GetEnumerator();
			string k;
			FMParam fp;
			while(e.MoveNext()) {
				k = (string) e.Current;
				fp = (FMParam) MappaParametri[k];

				OleDbDataAdapter da = null;
				try {
					if (fp.flForRTF)
						continue;

					String s = "select * from " + fp.Nome ;
					da = new OleDbDataAdapter(s, cn);

					dss = new DataSet();
					
					try{
						// A failed select is treated as a template with no range for this
						// parameter; it is logged as a warning and skipped.
						da.Fill(dss); 
					}
					catch (System.Exception) {
						MainFrm.getDTTObj().AddMsg(2,"",1202,"FileMangler::TranslateFileXLS","Template does not contain parameter " + fp.Nome);
						continue ;
					}

					if (fp.RS != null) {
						// Creating the builder attaches it to the adapter, so da.Update can
						// generate the INSERT for the rows added below even though dc is not used
						// again.
						OleDbCommandBuilder dc = new OleDbCommandBuilder(da);
						while(!fp.RS.EOF()) {
							DataRow dr = dss.Tables[0].NewRow();
							dss.Tables[0].Rows.Add(dr);
							for (int ci = 0; ci < fp.RS.GetNumFields(); ci++ ) {
								String cName = fp.RS.GetName(ci+1);
								bool flFoundCN = false;
								// Matches row-set columns to range columns by name, ignoring case.
								// Columns with no match are dropped.
								for(int cj = 0; cj < dss.Tables[0].Columns.Count; cj++) {
									String cName1 = dss.Tables[0].Columns[cj].ColumnName;
									if (String.Compare(cName, cName1, true)== 0) {
										IDVariant val = fp.RS.Get(ci + 1);
										// A variant of Type 0 is written as a database null.
										dr[cj] = (val.Type == 0) ? System.DBNull.Value : val.Value;
										flFoundCN = true;
										break;
									}
								}
								// Limits the missing-column warning to the first record, so it is
								// logged once per column and not once per row.
								if (!flFoundCN && (fp.RS.getRow() == 1))
									MainFrm.getDTTObj().AddMsg(2,"",1202,"FileMangler::TranslateFileXLS","Template does not contain RS parameter " + fp.Nome + "." + cName);
							}
							fp.RS.MoveNext();
						}
						try{
							da.Update(dss);
						}
						catch (System.Exception Err) {
							MainFrm.getDTTObj().AddException("","FileMangler::TranslateFileXLS","Error while writing a Recordset into the NamedRange", Err);
							ret_val = 2;
						}
					}
					else {
						// A scalar sets the first column of every row in the range, or sets it to
						// NULL when the variant's Type is 0.
						if (fp.Valore.Type == 0) {
	                        da.UpdateCommand = new OleDbCommand("update " + fp.Nome + " set " + dss.Tables[0].Columns[0].ColumnName + " = NULL", cn);
						}
						else {
	                        da.UpdateCommand = new OleDbCommand("update " + fp.Nome + " set " + dss.Tables[0].Columns[0].ColumnName + " = @P1", cn);
							OleDbParameter P1 = da.UpdateCommand.CreateParameter();
							P1.ParameterName = "@P1";
							P1.Value = fp.Valore.Value;
							da.UpdateCommand.Parameters.Add(P1);
						}
						da.UpdateCommand.ExecuteNonQuery();
					}
				}
				catch(System.Exception Err) {
					MainFrm.getDTTObj().AddException("","FileMangler::TranslateFileXLS","Unknown error" , Err);
					ret_val = 2;
				}
				finally {
					// Detaches the commands from the shared connection; the connection itself
					// stays open for the next parameter and is closed after the loop.
					if (da != null)	{
						da.SelectCommand.Connection = null;
						if (da.UpdateCommand != null)
							da.UpdateCommand.Connection = null;
					}
				}
			}

			if (cn != null)
				cn.Close();
			return ret_val;
		}

		/// <summary>
		/// Fills the AcroForm fields of FileInput into FileOutput. A scalar parameter fills every
		/// field whose name contains it as a standalone token. A row set fills fields named
		/// parameter_column_record. Returns 0, 1 on I/O error, 2 on other errors, or 5 if the PDF
		/// has no form.
		/// </summary>
		internal int TranslateFilePDF(string FileInput, string FileOutput) {
			try {
				PdfReader reader = new PdfReader(FileInput);
				PdfStamper stamper = new PdfStamper(reader, new FileStream(FileOutput, FileMode.Create));
				iTextSharp.text.pdf.AcroFields fields = stamper.AcroFields;

			    // The encryption settings are applied before any field is filled, through the
			    // stamper that writes FileOutput.
			    if (PDFPermissions > 0) 
					stamper.SetEncryption(true, PDFUserPassword, PDFOwnerPassword, PDFPermissions);

				string[] keys = new string[fields.Fields.Keys.Count];
				fields.Fields.Keys.CopyTo(keys, 0);

				if(keys == null || keys.Length == 0) {
					MainFrm.getDTTObj().AddMsg(2,"",1202,"FileMangler::TranslateFilePDF","File Mangler error: The PDF file does not contain FORM");
					return 5;
				}

				foreach (string mapKey in MappaParametri.Keys) {
					IDVariant v = (IDVariant)((FMParam)MappaParametri[mapKey]).getValore();
					// A null value marks a row-set parameter here; any other entry is handled as a
					// scalar in the else branch.
					if(v == null) {
						IDCachedRowSet rs = ((FMParam)MappaParametri[mapKey]).RS;
						if(rs == null || rs.RecordCount() == 0) {
							MainFrm.getDTTObj().AddMsg(2,"",1203,"FileMangler::TranslateFilePDF","File Mangler error: Recordset for parameter " + mapKey + " is NULL or empty -> skip");
							continue;
						}
						// Record numbers in the field names start at 1.
						int rsi = 1;
						rs.MoveFirst();
						while(!rs.EOF()) {
							for(int fi = 1; fi <= rs.GetNumFields(); fi++) {
								// For example, parameter "ORD", column "QTY" and the second record
								// give "ORD_QTY_2".
								string mapField = mapKey + "_" + rs.GetName(fi) + "_" + rsi;

								foreach(string key in keys) {
									string t = key.Trim();
									// Only the first occurrence in each field name is tested.
									int n = t.IndexOf(mapField);

									// For key NAME, the fields "NAME" and "form1.NAME[0]" match,
									// while "FIRST_NAME" and "NAME2" are rejected by the checks
									// below. A digit before the match does not reject it.
									if(n != -1) {
										bool found = true;

										// se il match non era preceduto da '_' è parte di un nome di campo più lungo --> skip
										if(n > 0) {
											if(char.IsLetter(t[n - 1]) || t[n - 1] == '_')
												found = false;
										}

										// se il match non era seguito da '_' è parte di un nome di campo più lungo --> skip
										if(found && (n + mapField.Length) < t.Length) {
											if(char.IsLetterOrDigit(t[n + mapField.Length]) || t[n + mapField.Length] == '_')
												found = false;
										}

										if(found)
											fields.SetField(key, rs.Get(fi).ToString());
									}
								}
							}

							rs.MoveNext();
							rsi++;
						}
					}
					else {
						foreach(string key in keys) {
							string t = key.Trim();
							int n = t.IndexOf(mapKey);
							if(n != -1) {
								bool found = true;

								// se il match non era preceduto da '_' è parte di un nome di campo più lungo --> skip
								if(n > 0) {
									if(char.IsLetter(t[n - 1]) || t[n - 1] == '_')
										found = false;
								}

								// se il match non era seguito da '_' è parte di un nome di campo più lungo --> skip
								if(found && (n + mapKey.Length) < t.Length) {
									if(char.IsLetterOrDigit(t[n + mapKey.Length]) || t[n + mapKey.Length] == '_')
										found = false;
								}

								if(found) {
									string val = ((FMParam)MappaParametri[mapKey]).getValore().ToString();

									// verifica se il parametro è una immagine
									bool found_img = false;
									// A value with ':' as its second character, such as
									// "C:\img\logo.png", is treated as an image when that file
									// exists; otherwise it is set as text.
									if(val.Length > 2 && val[1] == ':') {
										try {
											found_img = (new FileInfo(val)).Exists;
										}
										catch(System.Exception) {}
									}

									if(found_img) {
										// get image
										iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(val);

										// get field width
										float[] fieldpos = fields.GetFieldPositions(key);
										// GetFieldPositions gives page, llx, lly, urx and ury for
										// the field's first widget, so fw and fh are its width and
										// height.
										float fw = (fieldpos[3] - fieldpos[1]);
										float fh = (fieldpos[4] - fieldpos[2]);

										// fit image in field keeping its aspect ratio
										float wh_ratio = (float)img.Height / img.Width;
										// h1 is the image height when it takes the full field
										// width, and w1 is its width when it takes the full
										// height. The smaller fit wins. For a 200×100 field and a
										// square image, h1 = 200 > 100, so the image becomes
										// 100×100.
										float h1 = fw * wh_ratio;
										float w1 = fh / wh_ratio;
										if(h1 > fh)
											h1 = fh;
										else
											w1 = fw;

										// Centres the scaled image in the field. In the 200×100
										// example it starts 50 points right of llx, with its
										// bottom at ury - 100 = lly.
										img.SetAbsolutePosition(fieldpos[1] + (fw - w1)/2, fieldpos[4] - h1 - (fh - h1)/2);
										img.ScaleAbsoluteWidth(w1);
										img.ScaleAbsoluteHeight(h1);

										// get field page and position
										PdfContentByte cb = stamper.GetOverContent((int)fieldpos[0]);
										cb.AddImage(img);

										// remove the form filed
										fields.RemoveField(key);
									}
									else {
										// inserisci il valore come testo
										fields.SetField(key, val);
									}
								}
							}
						}
					}
				}

				// Flattening happens when the stamper closes, which also writes FileOutput.
				stamper.FormFlattening = !PDFAllowUserEditing;	// this avoids user editing
				stamper.Close();
			}
			catch(IOException Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateFilePDF","File error" , Err);
				return 1;
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateFilePDF","Unknown error", Err);
				return 2;
			}

			return 0;
		}

		public void ConcatPdfFile(IDArray pdfs, IDVariant OutputFileName) {
			ConcatPdfFile(pdfs, OutputFileName, null);
		}

		/// <summary>
		/// Appends every page of each input PDF, in array order, to OutputFileName. pdfPasswords is
		/// indexed like pdfs; an empty entry opens that file without a password. Errors are logged
		/// and then thrown again.
		/// </summary>
		public void ConcatPdfFile(IDArray pdfs, IDVariant OutputFileName, IDArray pdfPasswords) {
			Document document = new Document();
			PdfCopy writer = new PdfCopy(document, new FileStream(OutputFileName.stringValue(), FileMode.Create));
	
			// iText requires encryption to be set before document.Open.
			if (PDFPermissions > 0) 
				writer.SetEncryption(true, PDFUserPassword, PDFOwnerPassword, PDFPermissions);

			document.Open();

			try {
				int l = pdfs.Size();

				for(int i = 0; i < l; i++) {
					PdfReader reader;
					if(pdfPasswords != null && pdfPasswords.get_Value(new IDVariant((long)i)).stringValue().Length > 0)
						reader = new PdfReader(pdfs.get_Value(new IDVariant((long)i)).stringValue(), System.Text.Encoding.Default.GetBytes(pdfPasswords.get_Value(new IDVariant((long)i)).stringValue()));
					else
						reader = new PdfReader(pdfs.get_Value(new IDVariant((long)i)).stringValue());

					// Page numbers in GetImportedPage start at 1, so the pre-increment imports
					// pages 1 to NumberOfPages.
					for (int p = 0; p < reader.NumberOfPages; ) {
						writer.AddPage(writer.GetImportedPage(reader, ++p));
					}
					// Releases the reader's data held by the writer once all its pages have been
					// copied.
					writer.FreeReader(reader);
				}
			}
			catch (System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::ConcatPdfFile","Unknown error", Err);
				throw Err;
			}
			finally {
				document.Close();
			}
		}

		/// <summary>
		/// Returns the translated text, or a variant holding null when the translation returned any
		/// non-zero code.
		/// </summary>
		public IDVariant TranslateString(IDVariant StrInput) {
			int ret_val = TranslateString(StrInput.stringValue());
			return (new IDVariant((ret_val == 0) ? StrOutput : null));
		}

		/// <summary>
		/// Applies the RTF bookmark substitution to a string instead of a file. It uses the same
		/// return codes as TranslateFile except 1, because no file is involved.
		/// </summary>
		public int TranslateString(string StrInput) {
			int ret_val = 0;
			
			StrOutput = "";
			try {
				// Bytes are taken in the system default encoding, and ScriviBuffer decodes them
				// the same way.
				byte[] Buffer = System.Text.Encoding.Default.GetBytes(StrInput);
				int BufferLen = Buffer.Length;
				int newlen;
				int stato;
				while(true) {
					stato = StatoSezionatore;
					newlen = Seziona(Buffer, BufferLen, null, StrOutput);
					// 0 means the whole string was consumed, and -1 means MaxBufferSize was
					// reached.
					if(newlen <= 0) {
						break;
					}
					// A tag cut off by the end of the string stays as it is: no more text can complete it.
					if(newlen == 1 && StatoSezionatore == stato) {
						if(StatoSezionatore == 0)
							ScriviBuffer(Buffer, BufferLen, null);
						break;
					}
					// Keeps the bytes from position newlen onward. When newlen is 1, nothing moves
					// and BufferLen stays the same; the loop continues because the state changed.
					// For example, a start tag at offset 0 switches to state 1, and the next pass
					// looks for the matching end tag.
					System.Buffer.BlockCopy(Buffer, newlen - 1, Buffer, 0, BufferLen - (newlen - 1));
					if(newlen > 1)	// Safeguards worst scenario...
						BufferLen -= (newlen - 1);
				}
				if(newlen < 0) {
					MainFrm.getDTTObj().AddMsg(1,"",1204,"FileMangler::TranslateString","File Mangler error: Bookmark too big");
					MainFrm.getDTTObj().AddParameter("","","Current bookmark",WorkingBookmarkName);
					ret_val = 3;
				}
				else if(StatoSezionatore != 0) {
					// The string ended while a bookmark was still collecting, so its end tag never
					// appeared.
					MainFrm.getDTTObj().AddMsg(1,"",1205,"FileMangler::TranslateString","File Mangler error: Nested bookmark");	
					MainFrm.getDTTObj().AddParameter("","","Current bookmark",WorkingBookmarkName);
					ret_val = 4;
				}
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::TranslateString","Unknown error", Err);
				ret_val = 2;
			}
			return(ret_val);
		}

		/// <summary>
		/// Splits the buffer into pass-through text and bookmark bodies and keeps track of whether
		/// a bookmark is open. It returns 0 when the whole buffer has been consumed. A positive
		/// value is the 1-based position where the caller should resume, keeping the bytes from
		/// that position onward, also where a tag is cut off by the end of the buffer. -1 means
		/// that MaxBufferSize has been reached.
		/// </summary>
		public int Seziona(byte[] Buffer, int BufferLen, BufferedStream fout, string strout) {
			// Return values: 0 means the whole buffer was written or collected. A positive value
			// is a 1-based resume position, and the caller keeps the bytes from there. -1 means
			// MaxBufferSize was reached.
			try {
				int pos = 0;

				// Tested before any work, so the limit applies to body bytes collected in earlier
				// calls.
				if(BookmarkBufferUsed >= MaxBufferSize) {
					return(-1);
				}

				if(StatoSezionatore == 0) {
					pos = CercaBuffer(Buffer, BufferLen, true);
					if(pos == 0) {
						ScriviBuffer(Buffer, BufferLen, fout);
						return(0);
					}
					else if(pos > 0) {
						// Text before the start tag is written out, but the tag itself is kept by
						// the caller. It therefore becomes the first part of the collected body,
						// and Sostitutore strips it there.
						StatoSezionatore = 1;
						ScriviBuffer(Buffer, pos - 1, fout);
						return(pos);
					}
					else if(pos < 0) {
						// A start tag cut off by the end of the buffer: the text before it is
						// written and the partial tag is returned to the caller to be completed by
						// the next read.
						ScriviBuffer(Buffer, -pos - 1, fout);
						return(-pos);
					}
				}

				int len;
				if(StatoSezionatore == 1) {
					pos = CercaBuffer(Buffer, BufferLen, false);
					if(pos == 0) {
						AppendBuffer(Buffer, BufferLen);
						return(0);
					}
					else if(pos > 0) {
						// len is one past the last byte of the end tag. For name "X" found at
						// position 51, len = 51 + 12 + 1 + 1 = 65; bytes 0 to 63 complete the
						// body, and the caller resumes at index 64.
						len = pos + BookmarkEnd.Length + WorkingBookmarkName.Length + BookmarkDelimiter.Length;
						AppendBuffer(Buffer, len - 1);
						// The body handed over includes both the start tag and the end tag.
						Sostitutore(BookmarkBuffer, BookmarkBufferUsed, WorkingBookmarkName, fout);
						// The body is released and the state returns to pass-through before the
						// caller continues after the tag.
						BookmarkBufferUsed = 0;
						StatoSezionatore = 0; 
						return(len);
					}
					else if(pos < 0) {
						// Body bytes before a partial end tag are collected, and the caller keeps
						// the partial tag for the next pass.
						AppendBuffer(Buffer, -pos - 1);
						return(-pos);
					}
				}
				return(0);
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::Seziona","Unknown error", Err);
			}
			return(0);
		}
 
		/// <summary>
		/// Searches Buffer for a start tag (IsStart) or for the end tag of WorkingBookmarkName. It
		/// returns a 1-based position when the tag is found, the negated position when a match runs
		/// off the end of the buffer, and 0 when there is no match. A complete start tag also sets
		/// WorkingBookmarkName.
		/// </summary>
		private int CercaBuffer(byte[] Buffer, int BufferLen, bool IsStart) {
			try {
				int i = 0;
				int j;

				string Stringa = "";
				if(IsStart)
					Stringa = BookmarkStart;
				else
					Stringa = BookmarkEnd + WorkingBookmarkName + BookmarkDelimiter;
				// The end tag is built from WorkingBookmarkName, so an end search must come before
				// the next start search, which clears the name.
				byte[] StrBytes = System.Text.Encoding.Default.GetBytes(Stringa);
				int StrLen = Stringa.Length;

				if(IsStart)
					WorkingBookmarkName = "";

				while(i < BufferLen) {
					
					j = 0;
					while(i + j < BufferLen && j < StrLen && Buffer[i + j] == StrBytes[j]) {
						j++;
						// CR and LF bytes met inside a partial match are stepped over by moving i
						// forward, so a tag broken by line ends still matches.
						for( ; j < StrLen && i + j < BufferLen 
							&& (Buffer[i + j] == 13 || Buffer[i + j] == 10); i++) {
							;
						}
					}

					if(j >= StrLen) {
						if(IsStart) {
							byte[] BookmarkDelimiterBytes = System.Text.Encoding.Default.GetBytes(BookmarkDelimiter);
							int BookmarkDelimiterLen = BookmarkDelimiter.Length;

							// BookmarkName è composto dai caratteri tra <<i+j>> e <<...>> (compresi)
							string BookmarkName = "";
							// The name is every byte up to the first byte of the delimiter, cast
							// directly to char, with CR and LF left out.
							while(i + j < BufferLen && Buffer[i + j] != BookmarkDelimiterBytes[0]) {
								char c = (char)Buffer[i + j];
								if(c != '\n' && c != '\r')
									BookmarkName = BookmarkName + c;
								j++;
							}

							if(i + j < BufferLen && Buffer[i + j] == BookmarkDelimiterBytes[0]) {
								int k;
								for(k = 0; k < BookmarkDelimiterLen && i + j + k < BufferLen 
									&& Buffer[i + j + k] == BookmarkDelimiterBytes[k]; k++) {
									;
								}

								if(k >= BookmarkDelimiterLen) {
									WorkingBookmarkName = BookmarkName;
									return(i + 1);	// RealPos 
											// 1-based attention!!!!
								}
							}

							// The start tag is complete but its name or delimiter is cut off. For
							// example, searching "abc{\*\bkmkstart AB" returns -4, so Seziona
							// writes "abc" and keeps the rest.
							return(-(i + 1));	// Valido, ma parziale
										// RealPos  
										// 1-base
						}
						return(i + 1);	// RealPos! 
									// 1-based
					}
					else if(j != 0) {
						// A partial match that stops before the end of the buffer is a plain
						// mismatch, and the scan moves on by one byte.
						if(i + j == BufferLen)
							return(-(i + 1));	// Valido, ma parziale
										// RealPos   
										// 1-based
					}

					i++;
				}

				return(0);
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::CercaBuffer","Unknown error", Err);
			}
			return(0);
		}

		private void AppendBuffer (byte[] Buffer, int BufferLen) {
			// Doubles the capacity until the new bytes fit. For example, 16000 bytes used plus
			// 1000 more grows the buffer from 16384 to 32768 bytes.
			while (BookmarkBufferUsed + BufferLen > BookmarkBufferSize) {
				byte[] tmp	= new byte[2 * BookmarkBufferSize];
				BookmarkBufferSize	*= 2;

				System.Buffer.BlockCopy(BookmarkBuffer, 0, 
					tmp, 0, BookmarkBufferUsed);
				BookmarkBuffer = tmp;
			}
			System.Buffer.BlockCopy(Buffer, 0, 
				BookmarkBuffer, BookmarkBufferUsed, BufferLen);
			BookmarkBufferUsed += BufferLen;
		}

		/// <summary>
		/// Writes to the stream when one is given, and otherwise appends to StrOutput. Errors are
		/// only logged, and the method returns 0 in every case.
		/// </summary>
		private int ScriviBuffer(byte[] Buffer, int BufferLen, BufferedStream fout) {
			try {
				if(fout != null) {
					fout.Write(Buffer, 0, BufferLen);
				}
				else {
					StrOutput = StrOutput + System.Text.Encoding.Default.GetString(Buffer, 0, BufferLen); 
				}
			}
			catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::ScriviBuffer","Unknown error", Err);
			}
			return(0);
		}

		/// <summary>
		/// Writes what replaces one complete bookmark. A bookmark with no nested bookmark becomes
		/// the string value of the parameter of the same name, or nothing when no such parameter
		/// exists. A bookmark with nested bookmarks writes its inner text with each nested bookmark
		/// replaced recursively, once for each record of a row set registered under this bookmark's
		/// name.
		/// </summary>
		private void Sostitutore(byte[] Buffer, int BufferLen, string BookmarkName,
			BufferedStream fout) {
 
			// These are the lengths of the start tag and the end tag. For name "X" they are 14 + 1
			// + 1 = 16 and 12 + 1 + 1 = 14.
			int Iniziale = BookmarkStart.Length + BookmarkName.Length + BookmarkDelimiter.Length;
			int Finale = BookmarkEnd.Length + BookmarkName.Length + BookmarkDelimiter.Length;

			if(DeleteTrailingParagraph) {
				// Reads the 7 bytes that follow the start tag and the 7 bytes that precede the end
				// tag, so the body must hold at least that many bytes on each side.
				string s = System.Text.Encoding.Default.GetString(Buffer, Iniziale, 7);
				if(string.CompareOrdinal(s, "\r\n\\par ") == 0) {
					Iniziale += 7;
				}

				s = System.Text.Encoding.Default.GetString(Buffer, BufferLen - Finale - 7, 7);
				if(string.CompareOrdinal(s, "\r\n\\par ") == 0) {
					Finale += 7;
				}
			}
			BufferLen -= (Iniziale + Finale);
			// Moves the inner text to offset 0. BufferLen now counts only the inner text.
			System.Buffer.BlockCopy(Buffer, Iniziale, Buffer, 0, BufferLen);

			// A partial start tag counts as no nested bookmark.
			int Posizione = CercaBuffer(Buffer, BufferLen, true);
			if(Posizione < 0)
				Posizione = 0;
			if(Posizione > 0) {	// Contiene bookmark
				// Loop....
				int origlen = BufferLen; 
				// Keeps the inner text so that each record pass can restore it after the inner
				// loop has used up Buffer.
				byte[] cbb = new byte[origlen]; 
				System.Buffer.BlockCopy(Buffer, 0, cbb, 0, BufferLen);
				IDCachedRowSet rs = null;
				if (MappaParametri.ContainsKey(BookmarkName))
					rs = ((FMParam)MappaParametri[BookmarkName]).RS;
				bool EOF = false;
				while(!EOF) {
					BufferLen = origlen;
					System.Buffer.BlockCopy(cbb, 0, Buffer, 0, BufferLen);

					// Sostituisci
					if(Posizione == 0) {
						Posizione = CercaBuffer(Buffer, BufferLen, true);
						if(Posizione < 0)
							Posizione = 0;
					}
					// Each pass writes the text before the next nested bookmark, replaces that
					// bookmark and continues after it. When no nested bookmark is left, the
					// remaining text is written.
					while(Posizione > 0) {
						// finalbkmk becomes the count of bytes up to the last byte of the nested
						// end tag, found through the name that the start search just set.
						int finalbkmk = CercaBuffer(Buffer, BufferLen, false);
						finalbkmk += BookmarkEnd.Length + WorkingBookmarkName.Length +
							BookmarkDelimiter.Length - 1;

						ScriviBuffer(Buffer, Posizione- 1, fout);
						BufferLen -= (Posizione - 1);
						System.Buffer.BlockCopy(Buffer, Posizione - 1, Buffer, 0, BufferLen);

						// need to compute length here due to mix of tag and field specs
						Sostitutore(Buffer, finalbkmk-Posizione, WorkingBookmarkName, fout);
						// Drops the nested bookmark that has just been replaced, so the next
						// search starts at the text after it.
						BufferLen -= (finalbkmk - (Posizione - 1));
						System.Buffer.BlockCopy(Buffer, 
							(finalbkmk) - (Posizione - 1), 
							Buffer, 0, BufferLen);

						Posizione = CercaBuffer(Buffer, BufferLen, true);
						if(Posizione < 0)
							Posizione = 0;
						if(Posizione == 0)
							ScriviBuffer(Buffer, BufferLen, fout);
					}

					// After each pass the row set moves to its next record. While records remain,
					// AddValues publishes that record's columns as parameters, and the inner text
					// is written again with the new values. Without a row set, or when MoveNext
					// throws, the text is written once more at most.
					if (rs != null && !rs.EOF()) {
						try{
							rs.MoveNext();
							if (!rs.EOF())
								AddValues(rs);						
							EOF = rs.EOF();
						} 
						catch (System.Exception) {
							EOF = true;
						}
					}
					else
						EOF = true;
				}
				return;
			}

			// se siamo qui non c'é bookmark pertanto:
			// 1.	elemina la porzione di testo tra bkmkstart... e ...bkmkend
			// 2.	sostituisci l'eventuale testo compreso tra begin...end
			FMParam fp = (FMParam)MappaParametri[BookmarkName];
			if(fp != null) {
				byte[] valore = System.Text.Encoding.Default.GetBytes(fp.Valore.stringValue());
				ScriviBuffer(valore, valore.Length, fout);
			}
		}

		public void SetMaxBufferSize(int NewSize) {
			MaxBufferSize = NewSize;
		}

		public int GetMaxBufferSize() {
			return(MaxBufferSize);
		}

		public void SetBookmarkStart(string NewStart) {
			BookmarkStart = NewStart;
		}

		public string GetBookmarkStart() {
			return(BookmarkStart);
		}
 
		public void SetBookmarkEnd(string NewEnd) {
			BookmarkEnd = NewEnd;
		}

		public string GetBookmarkEnd() {
			return(BookmarkEnd);
		}
 
		public void SetBookmarkDelimiter(string NewDelimiter) {
			BookmarkDelimiter = NewDelimiter;
		}
	
		public string GetBookmarkDelimiter() {
			return(BookmarkDelimiter);
		}
    
		/// <summary>
		/// Opens SrcFile in OpenOffice through UNO, hidden, and stores it as PDF. The Calc exporter
		/// is used when the name ends in XLS (any case), and the Writer exporter otherwise. The
		/// return value is 0 on success; on an exception it is the last step reached: -1 bootstrap,
		/// 1 service manager, 2 desktop loader, 10 load, 12 export, 13 dispose.
		/// </summary>
		public int OORtfToPdf(string SrcFile,string PdfFile) {
            int err = 0;
			try{
                err = -1;
                XComponentContext xOffice = uno.util.Bootstrap.bootstrap();
                err = 1;
                unoidl.com.sun.star.lang.XMultiServiceFactory m_xMultiServiceFactory = (unoidl.com.sun.star.lang.XMultiServiceFactory)xOffice.getServiceManager();
                err = 2;
                unoidl.com.sun.star.frame.XComponentLoader xComponentLoader = (unoidl.com.sun.star.frame.XComponentLoader)m_xMultiServiceFactory.createInstance("com.sun.star.frame.Desktop");
                err = 10;
                string defFilter = "writer_pdf_Export";
                if (SrcFile.ToUpper().EndsWith("XLS")) 
                    defFilter = "calc_pdf_Export";

                string saveToURL = "file:///" + SrcFile.Replace('\\', '/');
                MainFrm.getDTTObj().AddMsg(3,"",1200,"FileMangler::OORtfToPdf","RTF: " + saveToURL);

                unoidl.com.sun.star.beans.PropertyValue[] lo_properties = new unoidl.com.sun.star.beans.PropertyValue[1];
                lo_properties[0] = new unoidl.com.sun.star.beans.PropertyValue();
                lo_properties[0].Name = "Hidden";
                lo_properties[0].Value = new uno.Any(true);
                unoidl.com.sun.star.lang.XComponent xDocument =  xComponentLoader.loadComponentFromURL(saveToURL, "_blank",0, lo_properties);        
                err = 12;
                string urlPdf = "file:///" + PdfFile.Replace('\\', '/');
                MainFrm.getDTTObj().AddMsg(3,"",1200,"FileMangler::OORtfToPdf","URLPdf: " + urlPdf);

                unoidl.com.sun.star.beans.PropertyValue[] PdfProps = new unoidl.com.sun.star.beans.PropertyValue[1];
                PdfProps[0] = new unoidl.com.sun.star.beans.PropertyValue();
                PdfProps[0].Name = "FilterName";
                PdfProps[0].Value = new uno.Any(defFilter);
                ((unoidl.com.sun.star.frame.XStorable)xDocument).storeToURL(urlPdf, PdfProps);        
                err = 13;
                xDocument.dispose();
                err = 0;
            }
            catch(System.Exception Err) {
                MainFrm.getDTTObj().AddException("","FileMangler::OORtfToPdf","Unknown error", Err);
            }

            return err;
		} 

		
		

		public IDVariant writeCSV(object w,IDCachedRowSet rs) {
			return writeCSV(w, rs, null, null);
		}
			
		public IDVariant writeCSV(object w,IDCachedRowSet rs,string filepath) {
			return writeCSV(w, rs, filepath, null);
		}

		/// <summary>
		/// Writes the row set as CSV and returns the full file name, or an empty string when an
		/// error was logged. w must be an IWebEntryPoint whenever filepath is empty, because its
		/// TempPath is then used.
		/// </summary>
		public IDVariant writeCSV(object w,IDCachedRowSet rs,string filepath,string filename) {
			StreamWriter swf;	// write stream
			int num_col;
			StringTokenizer st;			
			IDVariant sep = new IDVariant();
				
			IDVariant res = new IDVariant("");

			try{
				if(filepath == null || filepath.Length == 0)
					filepath = ((IWebEntryPoint)w).TempPath();
				// Backslashes become slashes, and a trailing slash is added so the name can be
				// appended directly.
				filepath = filepath.Replace('\\','/');	
				if(filepath.Length > 1 && filepath[filepath.Length-1] != '/')
					filepath = filepath + "/";
			
				if(filename == null) {
					// Without a name, random "CSV<number>.csv" names are tried until one does not
					// exist yet.
					do {
						filename = filepath + "CSV" + (int)(com.obrivia.ids.Glb.Random.NextDouble() * Int32.MaxValue) +".csv";
					} while(File.Exists(filename));
				} else {
					filename = filepath + filename + ".csv";
				}

				// Text is written in the system default encoding.
				swf = new StreamWriter(new FileStream(filename, FileMode.Create), Encoding.Default);

				num_col = rs.GetNumFields();
				st = new StringTokenizer();

				if (w is com.obrivia.ids.WebEntryPoint)
					st.UseDecimalDot = ((com.obrivia.ids.WebEntryPoint)w).UseDecimalDot();
				if (w is com.obrivia.ws.WebEntryPoint)
					st.UseDecimalDot = ((com.obrivia.ws.WebEntryPoint)w).UseDecimalDot();

				// The separator is a comma when UseDecimalDot is set and a semicolon otherwise. If
				// w is neither entry-point type, the tokenizer's own default decides.
				sep = new IDVariant(st.UseDecimalDot ? "," : ";");

				st.setString(new IDVariant(), sep);
				for (int i=1; i<=num_col; i++) {
					st.addToken(new IDVariant(rs.GetName(i)));
				}
				swf.WriteLine(st.getString());
				
				// passo la proc alla riga successiva
				rs.MoveFirst();
				// The header line of column names is followed by one line for each record,
				// starting from the first record.
				while(!rs.EOF()){
					st.setString(new IDVariant(), sep);
					for (int i=1; i<=num_col; i++) {
						st.addToken(rs.Get(i));
					}
				
					swf.WriteLine(st.getString());
					rs.MoveNext();
				}
				swf.Close();

				res = new IDVariant(filename);
			}catch(System.Exception Err) {
				MainFrm.getDTTObj().AddException("","FileMangler::writeCSV","Unknown error", Err);
			}
			return res;
		}
	}
}
