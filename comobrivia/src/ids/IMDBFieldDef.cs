/*
 * Holds one field's definition: code, data type, scale, length, position and sort direction, which
 * is ascending by default.
 */
namespace com.obrivia.ids {
    [System.Serializable]
    internal sealed class IMDBFieldDef {
        internal string Code = "";
        internal int DataType;
        internal int Scale; 
        internal int MaxLength;
        internal int Index;
        internal bool SortAsc=true;

        internal IMDBFieldDef(int i) {
            DataType = 0;
            Index = i;
        }

        /// <summary>
        /// Copies Index too, so the copy takes the source's position instead of the one given to
        /// its constructor.
        /// </summary>
        internal void CopyFrom(IMDBFieldDef Src) {
			DataType = Src.DataType;
			Scale = Src.Scale;
			MaxLength = Src.MaxLength;
			Code = Src.Code;
			Index = Src.Index;
            SortAsc = Src.SortAsc;
        }
    }
} //end of root namespace com.obrivia.ids
