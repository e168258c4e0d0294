/*
 * Holds one field value that can be linked to another value. Reads, writes and comparisons then
 * pass through to the end of the link chain. A write to an unlinked value marks its owning row as
 * modified.
 */
using System;

namespace com.obrivia.ids {
    [Serializable]
    internal sealed class IMDBFldValue : IComparable {
        internal IDVariant Value = new IDVariant();
        internal IMDBFldValue LinkedValue;
        internal IMDBTblRows pRow;

        public IMDBFldValue() {
        }

        /// <summary>
        /// Returns a new IDVariant built from the stored value, whereas GetTrueValue returns the
        /// stored object itself.
        /// </summary>
        internal IDVariant GetValue() {
            if (LinkedValue!=null) {
                return LinkedValue.GetValue();
            }
            return new IDVariant(Value);
        }

        internal void PutValue(IDVariant newValue) {
            if (LinkedValue != null) {
                LinkedValue.PutValue(newValue);
            } else {
                Value = new IDVariant(newValue);
                if (pRow != null) {
                    pRow.SetModified();
                }
            }
        }

		internal bool equals(IMDBFldValue r) {
			return (this.CompareTo(r) == 0);
		}

        /// <summary>
        /// Compares the values at the ends of both chains; an argument of any other type throws on
        /// the cast.
        /// </summary>
        public int CompareTo(object o) {
            IMDBFldValue x = (IMDBFldValue)o;
            return (GetTrueValue().CompareTo(x.GetTrueValue()));
        }

        internal void LinkTo(IMDBFldValue Src) {
            LinkedValue = Src;
        }

        internal IDVariant GetTrueValue() {
            if (LinkedValue != null) {
                return LinkedValue.GetTrueValue();
            }
            return Value;
        }

	}
} //end of root namespace com.obrivia.ids
