/*
 * Holds column metadata for a cached row set as DataColumn objects addressed by one-based index,
 * and converts between type vocabularies. setColumnCount must run first to create the columns. The
 * setters then fill in names and types, which the getters read back. GetCSharpType turns a DBT_
 * code into a .NET type for setColumnType, while GetSQLType and ToSQLType map .NET types to
 * integer SQL codes and back.
 */
using System;
using System.Data;
namespace com.obrivia 
{ 
  [Serializable] 
  //======================================== 
  // 
  public sealed class IDCachedRowSetMetaData 
  // 
  //======================================== 
  { 
    //Fields 
    public DataColumn[] Columns; 
 
    //Methods 
    public void setColumnName(int ColIdx, String ColName) 
    { 
      // Indices are one-based: ColIdx 1 addresses Columns[0], and an index that is zero, negative
      // or past the end is silently ignored.
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        Columns[ColIdx-1].ColumnName = ColName; 
      } 
    } 
 
    public void setColumnType(int ColIdx, int ColType) 
    { 
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        Columns[ColIdx-1].DataType = GetCSharpType(ColType); 
      } 
    } 
 
    public void setColumnCount(int ColCnt) 
    { 
      // Replaces any existing columns, so names and types set earlier are lost. Until this runs,
      // Columns is null and every other instance member throws NullReferenceException. A negative
      // count throws when the array is allocated.
      Columns = new DataColumn[ColCnt]; 
      for (int i = 0; i < ColCnt; i++) { 
        Columns[i] = new DataColumn(); 
      } 
    } 
 
    public String getColumnName(int ColIdx) 
    { 
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        return Columns[ColIdx-1].ColumnName; 
      } 
      // An out-of-range index returns null rather than throwing; getColumnType does the same, and
      // getColumnDisplaySize returns -1 instead.
      return null; 
    } 
 
    public System.Type getColumnType(int ColIdx) 
    { 
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        return Columns[ColIdx-1].DataType; 
      } 
      return null; 
    } 
 
    public int getColumnCount() 
    { 
      return Columns.Length; 
    } 
 
    public int getColumnDisplaySize(int ColIdx) 
    { 
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        return Columns[ColIdx-1].MaxLength; 
      } 
      return - 1; 
    } 
 
    public int getScale(int ColIdx) 
    { 
      if (ColIdx > 0 && ColIdx <= Columns.Length) { 
        return - 1; 
      } 
      return - 1; 
    } 
 
    //-------------------------------------------------------------------------- 
    // 
    // getCSharpType: converte la costante di IDREOCnst.DBT_xxx in un tipo .net 
    // 
    public static System.Type GetCSharpType( int DtType ) 
    {    
      // DBT_LOGICAL maps to Double, not Boolean, and DBT_INT and DBT_COUNTER both map to Int32;
      // any code outside 1 to 12 returns null.
      switch (DtType) {      
      case 1:  										//	DBT_INT 
      case 11:  										//	DBT_COUNTER: 
        return System.Type.GetType( "System.Int32" ); 
      case 2:											//	DBT_DOUBLE: 
      case 3:											//	DBT_LOGICAL: 	
      case 4:											//	DBT_FIXEDDEC: 
        return System.Type.GetType( "System.Double" ); 
      case 5:											//	DBT_STRING: 
      case 9:											//	DBT_MEMO: 
      case 12:										//	DBT_VARCHAR: 
        return System.Type.GetType( "System.String" ); 
      case 6:     								//	DBT_DATE: 
      case 7:     								//	DBT_TIME: 
      case 8:     								//	DBT_TIMESTAMP: 
        return System.Type.GetType( "System.DateTime" ); 
      case 10:  									//	BT_OLE: 
        return System.Type.GetType( "System.Byte[]" ); 
      default:
        return null; 
      }
    }
 
    //-------------------------------------------------------------------------- 
    // 
    // getSQLType: converte il tipo .NET in un tipo SQL 
    // 
    public static int GetSQLType( System.Type DtType ) 
    {
      // Compares by FullName, so only these exact types match: Int64 or Single, for example,
      // returns -1. A null argument throws on the FullName access.
      if ( DtType.FullName == "System.Decimal" )
      {
        return 2; 
      }
      if ( DtType.FullName == "System.Int32" )
      {
          return 4; 
      }
      if ( DtType.FullName == "System.Double" )
      {
         return 8; 
      }
      if ( DtType.FullName == "System.String" )
          return 12;
      if ( DtType.FullName == "System.DateTime" )
      {
          return 93;
      }
      if ( DtType.FullName == "System.Byte[]" )
      {
          return 2004;         
      }
      return -1; 
    } 
 
    /// <summary>
    /// Inverse of GetSQLType for its six codes, so Double → 8 → Double round-trips. It also accepts
    /// -1 as String and -4 as Byte[], so the -1 that GetSQLType returns for an unmapped type comes
    /// back as String.
    /// </summary>
    public static System.Type ToSQLType(int DtType)
    {
        switch (DtType)
        {
            case 2:
                return(System.Type.GetType("System.Decimal"));
            case 4:
                return(System.Type.GetType("System.Int32"));
            case 8:
                return(System.Type.GetType("System.Double"));
            case -1:
            case 12:
                return(System.Type.GetType("System.String"));
            case 93:
                return(System.Type.GetType("System.DateTime"));
            case -4:
            case 2004:
                return(System.Type.GetType("System.Byte[]"));

        }
        return(null);
    }
  } 
}
