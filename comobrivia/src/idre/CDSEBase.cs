//English

using System;
using System.Data;
using System.Collections;
using Microsoft.Win32;
using System.IO;
using System.Text;
using com.obrivia.ids;

namespace com.obrivia.idre {

// Basic Data Set Engine class
// From version 6.0 this class is no longer abstract: it simulates an empty data set.

[Serializable]
public class CDSEBase {

    // Set by ADSE at Open time and removed at Close time
    internal bool OpenState = false;

    // Set by CReport when data ordering has been defined
    internal bool flOrderData = false;

    // Maximum number of rows generted by the DSE: 0->unlimited, >0 limit (used by the interactive mode for big databases)
    internal int MaxRows = 0;

    // Used by the grouping algorithm
    internal ArrayList GroupStringArray = new ArrayList();    //Strings of group fields
    internal ArrayList GroupArray = new ArrayList();          //Indexes of group fields
    protected internal int iAbsolutePosition;
    protected internal int iRecordCount;
    protected internal int iColumnCount;

    // Reference to the parent
    internal CReport Parent = null;

    // Root object for groups
    internal CDSEGroup Root = null;

    public string iGuid = "";

    // Stored Database Column Names
    protected internal ArrayList FieldNames = new ArrayList();


    public CDSEBase() {
        Parent = null;
        Root = null;
        iAbsolutePosition = 0;
        iRecordCount = 0;
        iColumnCount = 0;
        MaxRows = 0;
        flOrderData = false;
        OpenState = false;
    }

    public virtual int GetFldIdx(string DBFieldName) {
        return -1;
    }

    public virtual string FieldName(int FieldIdx) {
        return null;
    }

    public virtual void GetFldParam(int FldIdx, IDVariant DataType, IDVariant MaxLength, IDVariant Scale) {
    }

    // Indicates if current status (or State if specified) is the beginning of a new group level
    public virtual bool IsMyGroupTime(int GroupLevel, bool flGroupHeader, ADSEState DSEState) {
        // A supplied state takes priority over the live cursor, so group breaks can be tested at a
        // stored position.
        int Pos = (DSEState != null ? DSEState.ActualPosition : iAbsolutePosition);

        if (Root == null) return false;

        // We never stop on the first record or when eof is true
        if (Pos == 0 || IsEof()) return false;

        return Root.IsMyGroupTime(Pos, flGroupHeader, GroupLevel);
    }

    // Navigation
    // - State = current position (refresh the DataSet position)
    // - flRetValue = return the new position
    public virtual ADSEState Next() { return Next(null, false); }

    public virtual ADSEState Next(ADSEState State) { return Next(State, false); }

    public virtual ADSEState Next(ADSEState State, bool flRetValue) {
        // Possibly refresh the position
        if (State != null) {
            SetCurrentPosition(State.ActualPosition);
        }

        // If EOF we don't move to the next record
        if (State != null && IsEof()) return null;

        // Make sure dse has been opened
        if (!IsOpen()) return null;

        // Move pointer one row forward
        if (iAbsolutePosition == 0 || (IsEof() && State == null)) {
            // The first time we're already on the first record!
            MoveFirst();
            iAbsolutePosition = 1;
        }else{
            MoveNext();
            iAbsolutePosition++;
        }
        ADSEState ris = null;
        if (flRetValue) {
            ris = new ADSEState();
            ris.ActualPosition = GetCurrentPosition();
        }

        return ris;
    }


    public virtual int GetCurrentPosition() {
        return iAbsolutePosition;
    }

    public virtual void SetCurrentPosition(int NewPosition) {
        // Position 0 means before the first row: move to the first row and step back once so the
        // next MoveNext lands on row 1.
        if (NewPosition == 0) {
            MoveFirst();
            MovePrevious();
            iAbsolutePosition = NewPosition;
            return;
        }

        // Any target past the last row is clamped to "after last", position GetNumRecords()+1. For
        // 10 rows, SetCurrentPosition(50) leaves iAbsolutePosition at 11.
        if (NewPosition > GetNumRecords()) {
            // Forward out
            MoveLast();
            MoveNext();
            iAbsolutePosition = GetNumRecords() + 1;
            return;
        }

        if (NewPosition > iAbsolutePosition) { //Forward
            // Position 0 here means the cursor is not yet on a row. MoveFirst places it on row 1
            // without counting a MoveNext.
            if (iAbsolutePosition == 0) {
                // The first time we're already on the first record!
                MoveFirst();
                iAbsolutePosition = 1;
            }
            while (iAbsolutePosition < NewPosition) {
                iAbsolutePosition++;
                MoveNext();
            }
            return;
        }

        if (NewPosition < iAbsolutePosition) {
            // From the after-last position, first go back onto the last row so the backward loop
            // counts real rows.
            if (iAbsolutePosition > GetNumRecords()) {
                // Backward out
                MoveLast();
                iAbsolutePosition = GetNumRecords();
            }
            while (iAbsolutePosition > NewPosition) {
                iAbsolutePosition--;
                MovePrevious();
            }
            return;
        }
    }


    public virtual int GetNumRecords() {
        // Total number of tows
        return iRecordCount;
    }

    public virtual bool IsEof() {
        return true;
    }

    public virtual bool IsOpen() {
        // Returns true if the dataset is open
        return OpenState;
    }

    public virtual void GetFieldValue(IDVariant ris, int FieldIdx) {
        // Sets ris to 0
        ris.set(new IDVariant(0L));
    }

    public virtual void SetFieldValue(int FieldIdx, IDVariant Value) {
    }

    public virtual int GetNumColumns() {
        // Returns the number of columns
        return iColumnCount;
    }

    public virtual string GetFieldName(int FldIdx) {
        // Returns the field name specified
        return (string)FieldNames[FldIdx];
    }


    public virtual int AddGroup(string DBFieldName) {
        // Add a group column and return the index

        // First check if there's already a group with the same name
        for (int j = 0; j < GroupStringArray.Count; j++)
            if ((string)GroupStringArray[j] == DBFieldName) return j;

        // There's not another group with the same name, so add it
        GroupStringArray.Add(DBFieldName);
        return GroupStringArray.Count - 1;
    }

    public virtual bool Open() {
        // Open DataBase with Query
        OpenState = true;
        iAbsolutePosition = 1;
        iRecordCount = RecordCount();
        iColumnCount = ColumnCount();

        // Read column names
        if (iRecordCount > 0) {
            IDREGlb.SetArraySize(FieldNames, iColumnCount);
            for (int i = 0; i < iColumnCount; i++) FieldNames[i] = FieldName(i + 1);
            CreateGroups();
        }

        // Open leaves the cursor before the first row, so the first Next lands on row 1.
        SetCurrentPosition(0);
        return true;
    }

    public virtual void Close() {
        Close(false);
    }

    public virtual void Close(bool flRefresh) {
        // Close connection to Database
        OpenState = false;
        Root = null;
    }


    public virtual void CreateGroups() {
        // Link a subgroup
        IDREGlb.SetArraySize(GroupArray, GroupStringArray.Count);
        for (int j = 0; j < GroupStringArray.Count; j++) {
            // Group names are resolved to column indexes before the sort and group tree are built,
            // and must stay in the same order as GroupStringArray.
            GroupArray[j] = GetFldIdx((string)GroupStringArray[j]);
        }

        // Order data if the flag is set
        if (flOrderData) SortRecords();

        // Create the object that maintains the record set
        Root = new CDSEGroup();
        Root.AddGroup(-1, this);
    }


    public virtual void GetBlobContent(int FldIdx, MyImage Image, IDVariant Text, bool IsNative) {
    }


    public void GetBlobContent(MemoryStream iis, MyImage Image, IDVariant Text, bool IsNative, bool IsUnicode) {
        try {
            // A wrapped blob needs its 16-byte header: 4 marker bytes plus up to 12 extension
            // bytes. Shorter input returns with Image and Text left unchanged.
            if (!IsNative && iis.Length - iis.Position < 16) return;

            // Read header
            byte[] fh = new byte[16];
            if (!IsNative) iis.Read(fh, 0, fh.Length);

            // If it's a blob
            if (IsNative || (fh[0] == 'B' && fh[1] == 'L' && fh[2] == 'O' && fh[3] == 'B')) {
                // Get Extension
                String ext;
                if (IsNative) {
                    ext = "bin";
                }else{
                    StringBuilder sb = new StringBuilder();
                    // The extension runs from byte 4 up to the first zero byte or the end of the
                    // header, so it is at most 12 characters. A header like "BLOBjpg" followed by
                    // zero bytes gives "jpg".
                    for (int i = 4; i < 16; i++) {
                        if (fh[i] == 0) break;
                        sb.Append((char)fh[i]);
                    }
                    ext = sb.ToString();
                }

                // Get Mime Type
                String mimetype = "";
                if(Parent.Parent.Parent.IsServlet && Parent.Parent.Parent.ParentS != null) {
                    mimetype = Parent.Parent.Parent.ParentS.Parent.MainFrm.GetMimeType(ext);
                }else{
                    mimetype = GetMimeType(ext);
                }
                // Only the major type is kept, so "image/png" becomes "image". An empty or unknown
                // type matches neither branch, and nothing is returned.
                if (mimetype.IndexOf("/") != -1) mimetype = mimetype.Substring(0, mimetype.IndexOf("/"));

                // Get the blob
                BufferedStream iisBuffered = new BufferedStream(iis);
                if (mimetype == "text") {
                    // Read as text if it's a text type
                    byte[] content = new byte[iisBuffered.Length - iisBuffered.Position];
                    iisBuffered.Read(content, 0, content.Length);

                    // See  reference in http://en.wikipedia.org/wiki/Byte_order_mark
                    // for details on why check presence of Byte Order Mark
                    if (IsUnicode && content.Length > 2 && content[0] == 0xFF && content[1] == 0xFE) {
                      Text.set(new IDVariant(System.Text.Encoding.Unicode.GetString(content)));
                    }else{
                      Text.set(new IDVariant(System.Text.Encoding.Default.GetString(content)));
                    }
                }else if (mimetype == "image") {
                    // Read as image byte for byte if it's an image type
                    byte[] content = new byte[(int)(iis.Length - iis.Position)];
                    iisBuffered.Read(content, 0, content.Length);
                    if(Parent.Parent.Parent.IsServlet) Image.set_ServletImage(content);
                    if(Parent.Parent.Parent.IsApplet) Image.set_AppletImage(content);
                }
            }
        }catch(Exception e){
            if(Parent.Parent.Parent.IsServlet && Parent.Parent.Parent.ParentS != null) {
                Parent.Parent.Parent.ParentS.Parent.MainFrm.DTTObj.AddException(iGuid, "CDSEBase.GetBlobContent", "Can't get BLOB content", e);
            }else{
                Console.Error.WriteLine("[CDSEBase::GetBlobContent] Can't get BLOB content: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
        }
    }


    public virtual void GetWEBBlobContent(int FldIdx, IDVariant Text, IDVariant MimeType, bool flDownloadAlways, bool IsNative) {
    }


    public void GetWEBBlobContent(MemoryStream iis, IDVariant Text, IDVariant MimeType, bool flDownloadAlways, bool IsNative, bool IsUnicode) {
        try {
            if (!IsNative && iis.Length - iis.Position < 16) return;

            // Read header
            byte[] fh = new byte[16];
            if (!IsNative) iis.Read(fh, 0, fh.Length);

            // If it's a blob
            if (IsNative || (fh[0] == 'B' && fh[1] == 'L' && fh[2] == 'O' && fh[3] == 'B')) {
                // Get Extension
                String ext;
                if (IsNative) {
                    ext = "bin";
                }else{
                    StringBuilder sb = new StringBuilder();
                    for (int i = 4; i < 16; i++) {
                        if (fh[i] == 0) break;
                        sb.Append((char)fh[i]);
                    }
                    ext = sb.ToString();
                }

                // Get Mime Type
                String mimetype = "";
                if(Parent.Parent.Parent.ParentS != null) {
                    mimetype = Parent.Parent.Parent.ParentS.Parent.MainFrm.GetMimeType(ext);
                }else{
                    mimetype = GetMimeType(ext);
                }
                // The full MIME type is handed back before it is cut down to its major type. The
                // later text/download decision uses only the major part.
                MimeType.set(new IDVariant(mimetype));
                if (mimetype != null && mimetype.IndexOf('/') != -1) mimetype = mimetype.Substring(0, mimetype.IndexOf('/'));

                // Get the blob
                BufferedStream iisBuffered = new BufferedStream(iis);
                // Anything that is not text is always written to a temp file, and text is too when
                // flDownloadAlways is set. Only text viewed inline is decoded into Text.
                if (mimetype != "text" || flDownloadAlways) {
                    // Never view text files

                    // Write to file
                    string fullfn = "", loctemp;
                    // An extension holding characters that are illegal in file names is replaced
                    // by "bin", so the stored name cannot leave the temp directory.
                    string fileext = (ext.IndexOfAny(Path.GetInvalidFileNameChars()) != -1) ? "bin" : ext;
                    // Random names are retried until one is unused in the temp directory.
                    // FileMode.Create below would overwrite a file created between the check and
                    // the open.
                    do{ loctemp = "BLOB" + (int)(Glb.Random.NextDouble() * 2147483647) + "." + fileext;
                        fullfn = Parent.Parent.Parent.Book.GetTempDir() + Path.DirectorySeparatorChar + loctemp;
                    }while(File.Exists(fullfn));
                    FileStream fos = new FileStream(fullfn, FileMode.Create);
                    byte[] content = new byte[4096];
                    int count;
                    while ((count = iisBuffered.Read(content, 0, content.Length)) > 0)
                        fos.Write(content, 0, count);
                    fos.Close();
                    // The caller gets a path relative to the web temp folder, not the full disk
                    // path. The full path is registered so the file can be removed later.
                    Text.set(new IDVariant("temp/" + loctemp));
                    Parent.Parent.AddToTempFiles(fullfn);
                }else{
                    // Read it to the memory
                    byte[] content = new byte[iisBuffered.Length - iisBuffered.Position];
                    iisBuffered.Read(content, 0, content.Length);
                    // See  reference in http://en.wikipedia.org/wiki/Byte_order_mark
                    // for details on why check presence of Byte Order Mark
                    if (IsUnicode && content.Length > 2 && content[0] == 0xFF && content[1] == 0xFE) {
                        Text.set(new IDVariant(System.Text.Encoding.Unicode.GetString(content)));
                    }else{
                        Text.set(new IDVariant(System.Text.Encoding.Default.GetString(content)));
                    }
                }
            }
        }catch(Exception e){
            if(Parent.Parent.Parent.IsServlet && Parent.Parent.Parent.ParentS != null) {
                Parent.Parent.Parent.ParentS.Parent.MainFrm.DTTObj.AddException(iGuid, "CDSEBase.GetWebBlobContent", "Can't get Web-BLOB content", e);
            }else{
                Console.Error.WriteLine("[CDSEBase::GetWebBlobContent] Can't get Web-BLOB content: " + e.Message + "\n" + e.StackTrace);
                Console.Error.Flush();
            }
        }
    }


    public virtual void GetAggrFunct(int FunctType, int GroupLevel, string FieldName, IDVariant RetVal) {
        // * SUNDRY FUNCTION  ************************

        // the current row number
        int AbsPos = GetCurrentPosition();

        // Function type 0 with no group level is the absolute row number. All other requests go
        // through the group tree.
        if (FunctType == 0 && GroupLevel == -1) {
            RetVal.set(new IDVariant((long)AbsPos));
        }else{
            if (Root != null) Root.GetAggrFunct(AbsPos, FunctType, GroupLevel, FieldName, RetVal);
        }
    }


    // Update methods
    public virtual bool UpdateIMDB(bool ForceModified) {
        // Write all changes to Database
        // Returns: true if ok, false if error or version conflict

        return false;
    }


    // ** Interface functions **************
    public virtual void MoveFirst() {}

    public virtual void MoveLast() {}

    public virtual void MoveNext() {}

    public virtual void MovePrevious() {}

    public virtual int RecordCount() { return 0; }

    public virtual int ColumnCount() { return 0; }

    public virtual void OrderGroups() {
        // Notify the object that the data is already ordered
        flOrderData = true;
    }

    public virtual bool SortRecords() {
        return false;
    }


    // Auxiliary functions **************
    public String GetMimeType(String ext) {
      // MIME types are stored in the registry. Look up by file extension.
      RegistryKey registrykey = Registry.ClassesRoot.OpenSubKey("." + ext.ToLower());
      Object obj = (registrykey == null) ? null : registrykey.GetValue("Content Type");
      if (obj != null) {
          return (String)obj;
      }
      // Fallback: scan every registered content type for one whose Extension value matches. Here
      // the comparison is case-sensitive and has no leading dot, unlike the lookup above, and the
      // content type key name is returned.
      registrykey = Registry.ClassesRoot.OpenSubKey("MIME\\Database\\Content Type");
      String[] str = registrykey.GetSubKeyNames();
      String ctkey;
      for (int i = 0; i < str.Length; i++) {
        registrykey = Registry.ClassesRoot.OpenSubKey("MIME\\Database\\Content Type\\" + str[i]);
        obj = registrykey.GetValue("Extension");
        if (obj != null && ((String)obj) == ext) {
          ctkey = str[i];
          return ctkey;
        }
      }
      // Returns an empty string when no type is found, so callers can call IndexOf on the result
      // without a null check.
      return "";
    }

    public virtual String GetRowId() {
        return GetCurrentPosition() + "";
    }
}

}
