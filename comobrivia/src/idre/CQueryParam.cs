/*
 * Holds one query parameter: three indexes, a value, and data type, maximum length and scale.
 */
using System;

namespace com.obrivia.idre
{
    [Serializable]
    public sealed class CQueryParam
    {

        internal int RepIdx;
        internal int TblIdx;
        internal int FldIdx;
        internal IDVariant AttValue = new IDVariant();
        internal long DataType;
        internal long MaxLength;
        internal long Scale;

        /// <summary>
        /// Indexes start at -1 and the numeric attributes at 0 until assigned.
        /// </summary>
        public CQueryParam()
        {
            RepIdx = -1;
            TblIdx = -1;
            FldIdx = -1;
            DataType = 0;
            MaxLength = 0;
            Scale = 0;
        }
    }
}
