/*
 * Provides BASIC-style file and directory functions over System.IO, taking and returning IDVariant
 * values. Static members act on the file system directly. Instance members keep state: the name
 * list that a filtered Dir call builds and that argument-less Dir calls then walk, and a pool of
 * numbered file slots. File I/O follows the order FreeFile, then OpenForInput or OpenForOutput
 * with that number, then ReadLine/EOF or WriteLine, then Close to free the slot.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace com.obrivia
{

[Serializable]
public class VBFiles {
  public static IDVariant CurDir() {
    return new IDVariant(Environment.CurrentDirectory);
  }


  /// <summary>
  /// Names gathered by the last filtered Dir call; null when that call matched nothing, so later
  /// Dir() calls return an empty string.
  /// </summary>
  private ArrayList FileList=null;
  /// <summary>
  /// Position of the next name to hand out from FileList; reset to 0 by each filtered Dir call.
  /// </summary>
  private int FileIdx=0;
  /// <summary>
  /// Returns the next stored name and advances FileIdx; once the list is exhausted or absent it
  /// keeps returning an empty string.
  /// </summary>
  public virtual IDVariant Dir() {
    if (FileList==null || FileIdx>=FileList.Count) {return new IDVariant("");}
    return new IDVariant( (string)FileList[FileIdx++] );
  }
  public virtual IDVariant Dir(IDVariant NameFilter) {
  	return Dir(NameFilter,(IDVariant)null);
  }
  // Dir$
  // Implementa lo stesso versamento del BASIC 
  public virtual IDVariant Dir(IDVariant NameFilter, IDVariant Attributes) {
    int mask=0;
    if (Attributes!=null) {
      mask = Attributes.intValue();
    }

    String sFilter = NameFilter.stringValue();
    String sDir="";

    if (sFilter.Length>0 && sFilter[sFilter.Length-1] != '\\' && sFilter[sFilter.Length-1] != '/') {
      int I=sFilter.Length-1;
      for (;sFilter[I] != '\\' && sFilter[I] != '/' && I>0; I--);
      if (sFilter[I] != '\\' && sFilter[I] != '/') I = -1;
      sDir = sFilter.Substring(I + 1);
      sFilter = (I < 0) ? "." : sFilter.Substring(0, I + 1);
    }
    else {
      // A filter ending in a separator names the directory itself, so every entry in it is listed.
      sDir="*.*"; //searching for all the attributes of 'sFilter' named directory
    }

    FileList=new ArrayList();
    DirectoryInfo fileDir = new DirectoryInfo(sFilter);
    FileSystemInfo[] filesFound = fileDir.GetFileSystemInfos(sDir);

    foreach (FileSystemInfo oFile in filesFound)
    {
      if ((mask & 16) != 0 || !(oFile is DirectoryInfo)) {
        if ((mask & 2) != 0 || (oFile.Attributes & FileAttributes.Hidden) == 0) {
          String sName="";
          if (oFile is DirectoryInfo) sName = ((DirectoryInfo)oFile).Name;
          else if (oFile is FileInfo) sName = ((FileInfo)oFile).Name;
          FileList.Add(sName);
        }
      }
    }
    FileIdx=0;
    if (FileList.Count==0) {
      FileList=null;
    }

    return Dir();
  }
  /// <summary>
  /// Creates the directory and any missing parents; any exception, such as an invalid path or
  /// denied access, becomes false.
  /// </summary>
  public static bool MkDir(IDVariant NewDir) {
	  try {
      Directory.CreateDirectory(NewDir.stringValue());
      return true;
    } catch (Exception) {
      return false;
    }
  }
  /// <summary>
  /// Returns false without action when the path is not an existing directory; Directory.Delete
  /// without the recursive flag throws if the directory still has content.
  /// </summary>
  public static bool RmDir(IDVariant NewDir) {
    if (Directory.Exists(NewDir.stringValue())) {
      Directory.Delete(NewDir.stringValue());
      return true;
    }
    return false;
  }

  public static IDVariant FileDateTime(IDVariant TheFile) {
    FileInfo f = new FileInfo(TheFile.stringValue());
    return new IDVariant(f.LastWriteTime);
  }
  public static IDVariant FileLen(IDVariant TheFile) {
    FileInfo f = new FileInfo(TheFile.stringValue());
    return new IDVariant(f.Length);
  }
  /// <summary>
  /// Returns the text after the last dot: "a.tar.gz" gives "gz", and a name with no dot gives an
  /// empty string.
  /// </summary>
  public static IDVariant FileExt(IDVariant TheFile) {
    String extName="";
    String TheFileName = TheFile.stringValue();
    int spot = TheFileName.LastIndexOf('.');
    if (spot > -1)
    {
      extName = TheFileName.Substring(spot + 1);
    }

    return new IDVariant(extName);
  }

  public static IDVariant GetAttr(IDVariant TheFile) {
    FileInfo f = new FileInfo(TheFile.stringValue());
    return new IDVariant((long)f.Attributes);
  }
  public static bool FileExists(IDVariant TheFile) {
    return new FileInfo(TheFile.stringValue()).Exists;
	}
  public static bool DirectoryExists(IDVariant TheFile) {
    return new DirectoryInfo(TheFile.stringValue()).Exists;
  }

  /// <summary>
  /// Deletes only an existing file and reports whether it did; a missing file returns false.
  /// </summary>
  public static bool Kill(IDVariant TheFile) {
    if (File.Exists(TheFile.stringValue())) {
      File.Delete(TheFile.stringValue());
      return true;
    }
    else {
      return false;
    }
  }
  public static bool Rename(IDVariant TheFile, IDVariant NewName) {
    try {
      FileInfo fileOld = new FileInfo(TheFile.stringValue());
      fileOld.MoveTo(NewName.stringValue());
      return true;
    } catch (Exception) {
      return false;
    }
  }

  /// <summary>
  /// Slots for up to 64 open files, addressed by 1-based file numbers: null marks a free slot, an
  /// empty string a reserved but unopened one, and otherwise the slot holds a StreamReader or
  /// StreamWriter.
  /// </summary>
  private Object[] FilePool = new Object[64];

  /// <summary>
  /// Reserves the lowest free slot with a placeholder and returns its number, slot 0 giving 1; with
  /// all 64 taken it returns an empty IDVariant.
  /// </summary>
  public virtual IDVariant FreeFile() {
    for (int I=0;I<FilePool.Length;I++) {
      if (FilePool[I]==null) {
        FilePool [I] = "";
        return new IDVariant((long)(I+1));
      }
    }
    return new IDVariant();
  }
  public virtual void Close(IDVariant FileNum) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return;
    if (FilePool[i]==null) return;
    if (FilePool[i] is StreamReader) {
      ((StreamReader)FilePool[i]).Close();
    }
    if (FilePool[i] is StreamWriter) {
      ((StreamWriter)FilePool[i]).Close();
    }
    FilePool[i]=null;
  }

  public virtual bool EOF(IDVariant FileNum) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return true;
    if (FilePool[i]==null) return true;
    if (!(FilePool[i] is StreamReader)) return true;
    StreamReader rdr = (StreamReader)FilePool[i];
    return (rdr.Peek()==-1);
  }

  public virtual void OpenForInput(IDVariant TheFile,IDVariant FileNum) {
    OpenForInput(TheFile,FileNum,(IDVariant)null);
  }

  public virtual void OpenForInput(IDVariant TheFile,IDVariant FileNum, IDVariant FileEnc) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return;
    // A number not reserved through FreeFile makes the call do nothing, so the slot must be
    // reserved first.
    if (FilePool[i]==null) return;
    Encoding enc;
    if (FileEnc == null || FileEnc.Type==IDVariant.NULL) {
      enc = Encoding.Default; // No Specific encoding, use the default of the machine.
    } else {
      enc = Encoding.GetEncoding(FileEnc.stringValue());
    }

    FilePool[i] = new StreamReader(TheFile.stringValue(), enc);
  }

  public virtual void OpenForOutput(IDVariant TheFile,IDVariant FileNum) {
    OpenForOutput(TheFile,FileNum,false);
  }

  public virtual void OpenForOutput(IDVariant TheFile,IDVariant FileNum, bool flForAppend) {
    OpenForOutput(TheFile,FileNum,flForAppend,(IDVariant)null);
  }

  public virtual void OpenForOutput(IDVariant TheFile,IDVariant FileNum, bool flForAppend, IDVariant FileEnc) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return;
    if (FilePool[i]==null) return;
    Encoding enc;
    if (FileEnc == null || FileEnc.Type==IDVariant.NULL) {
      enc = Encoding.Default; // No Specific encoding, use the default of the machine.
    } else {
      enc = Encoding.GetEncoding(FileEnc.stringValue());
    }

    // flForAppend true extends an existing file; false overwrites it.
    FilePool[i] = new StreamWriter(TheFile.stringValue(), flForAppend, enc);
  }

  public virtual IDVariant ReadLine(IDVariant FileNum) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return new IDVariant();
    if (FilePool[i]==null) return new IDVariant();
    if (!(FilePool[i] is StreamReader)) return new IDVariant();

    StreamReader rdr = (StreamReader)FilePool[i];
    return new IDVariant(rdr.ReadLine());
  }

  public virtual void WriteLine(IDVariant FileNum, IDVariant Text) {
    int i = FileNum.intValue()-1;
    if (i<0 || i>=FilePool.Length) return;
    if (FilePool[i]==null) return;
    if (!(FilePool[i] is StreamWriter)) return;
    StreamWriter wtr = (StreamWriter)FilePool[i];
    wtr.WriteLine(Text.stringValue());
  }

  /// <summary>
  /// Runs a command line only when Appl is null. A leading quote marks a program path that may
  /// contain spaces; otherwise the first space separates the program from its arguments.
  /// </summary>
  public static void Shell(IDVariant Command, Object Appl) {
    if (Appl==null) {
      String cmdTxt=Command.stringValue();
      String FName="";
      String ArgStr="";
      if (cmdTxt.Length>0 && cmdTxt[0]=='"') {
        int Qpos=cmdTxt.IndexOf('"',1);
        FName=cmdTxt.Substring(1,Qpos-1).Trim();
        // Qpos+2 skips the closing quote and the character after it: "C:\a b\x.exe" -v gives
        // program C:\a b\x.exe and arguments -v.
        ArgStr=(Qpos+2<=cmdTxt.Length) ? cmdTxt.Substring(Qpos+2).Trim() : "";
      }
      else {
        int Spos=cmdTxt.IndexOf(' ');
        if (Spos!=-1) {
          FName=cmdTxt.Substring(0,Spos).Trim();
          ArgStr=cmdTxt.Substring(Spos+1).Trim();
        }
        else {
          FName=cmdTxt;
        }
      }
      if (ArgStr.Length==0) {
        System.Diagnostics.Process.Start(FName);
        return;
      }
      System.Diagnostics.Process.Start(FName, ArgStr);
    }
  }


}

}
