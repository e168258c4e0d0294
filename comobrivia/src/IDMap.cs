/*
 * Keeps a map keyed by IDVariant values on top of a non-generic Hashtable. Entries may be
 * IDVariant, IDArray, IDMap or raw objects. Every key goes through getKeyValue, which uses the
 * variant's Value and puts the NULL_VALUE text in place of any key whose Type is 0; GetKeys turns
 * that text back into null. Values from the dictionary constructor and set_Boolean pass through
 * Wrap first. get_Value always hands back an IDVariant, and ToJSON writes the whole table
 * recursively.
 */
using System;
using System.Collections;

namespace com.obrivia {
    public class IDMap {
        /// <summary>
        /// getKeyValue puts this text in place of any Type 0 key, so a string key with exactly this
        /// text shares the same entry.
        /// </summary>
        public const String NULL_VALUE = "~~NULL~VALUE~~";

	/* fields */

        private Hashtable tbl;

	/* constructors */

	public IDMap()
	{
            tbl = new Hashtable();
	}

        public IDMap(System.Collections.Generic.Dictionary<string,Object> hm) {
            tbl = new Hashtable();
            // Keys are stored as the raw strings without getKeyValue, and each value goes through
            // Wrap, so a nested Dictionary<string,Object> becomes a nested IDMap and an object[]
            // becomes an IDArray.
            foreach (string s in hm.Keys) {
                this.tbl[s] = Wrap(hm[s]);
            }
        }

	/* methods */
        public int Size() { return this.tbl.Count; }
        public bool ContainsKey(IDVariant Key) {
            return this.tbl.ContainsKey(getKeyValue(Key));
        }

        internal Object getKeyValue(IDVariant Key) {
            // All lookups and stores share this mapping, so two keys meet in the table when their
            // Value objects are equal as Hashtable compares them.
            return Key.Type == 0 ? NULL_VALUE : Key.Value;
        }

        public static IDMap FromEnum(IDVariant[] values, IDVariant[] strings) {
            IDMap res = new IDMap();
            // Pairs values[i] with strings[i]; when strings is shorter, the extra keys get an
            // empty IDVariant. For example, 3 values and 2 strings leave the third key mapped to
            // new IDVariant(). A repeated value overwrites the earlier pair.
            for (int i=0; i<values.Length; i++)
                res.set_Value(values[i], i < strings.Length ? strings[i] : new IDVariant());
            return res;
        }

        public Hashtable GetNative() {
            // Returns the internal table itself, so edits through it change this map and skip key
            // normalization and wrapping.
            return tbl;
        }
	
	/**
	* Returns an array with the keys of the map
	*/
        public IDArray GetKeys() {
            IDArray t = new IDArray();
            System.Collections.IEnumerator thisEnum = this.tbl.Keys.GetEnumerator();
            while(thisEnum.MoveNext()) {
                // The null-key text is turned back into null before conversion, so a Type 0 key
                // comes back as a null-derived variant.
                t.add_Value(IDVariant.convertObject(thisEnum.Current.Equals(NULL_VALUE) ? null : thisEnum.Current));
            }
            return t;
	}

        public void set_Value(IDVariant Key, IDVariant value) {
            // Should not change keys when add lower/upper cases...
            this.tbl[getKeyValue(Key)] = new IDVariant(value);
        }

        public IDVariant get_Value (IDVariant Key) {
            Object v = tbl[getKeyValue(Key)];
            if (v == null)
                v = new IDVariant();
            // Wrap(bool) stores the shared IDVariant.TRUE/FALSE objects, so the caller gets a
            // separate instance instead of the shared one.
            if (v == IDVariant.TRUE || v == IDVariant.FALSE)
                v = new IDVariant((IDVariant)v); // clone it
            // Entries that are IDArray, IDMap or raw objects also come back as an empty IDVariant;
            // get_Object returns them as stored.
            return v is IDVariant ? (IDVariant)v : new IDVariant();
        }

        public IDVariant this[IDVariant Key] { get { return get_Value(Key); } set { set_Value(Key, value); } }

        public void Remove(IDVariant Key) {
            this.tbl.Remove(getKeyValue(Key));
        }

        public void Clear() {
            this.tbl.Clear();
        }

        public void set_Object(IDVariant Key, Object value) {
            // Stores the value unconverted, unlike set_Value and set_Boolean.
            tbl[getKeyValue(Key)] = value;
        }

        public  Object get_Object(IDVariant Key) {
            return tbl[getKeyValue(Key)];
        }

        public void set_Boolean(IDVariant Key, bool value) {
            set_Object(Key, Wrap(value));
        }

	/* main methods of the class */
        public static Object Wrap(Object obj) {
            // Values that are already of the library's types are returned as they are, without any
            // copy.
            if (obj is IDArray || obj is IDMap || obj is IDVariant)
                return obj;
            if (obj is object[])
                obj = new IDArray((object[])obj);
            else if (obj is System.Collections.Generic.Dictionary<string,Object>)
                obj = new IDMap((System.Collections.Generic.Dictionary<string,Object>)obj);
            else if (obj is bool)
                obj = ((bool)obj) ? IDVariant.TRUE : IDVariant.FALSE;
            else {
                // A converted value of Type 5 whose text starts and ends with "?" is dropped, and
                // the original object is kept. For example, "?abc?" stays a raw string, while
                // "abc" becomes an IDVariant.
                IDVariant ival = IDVariant.convertObject(obj);
                // string values enclosed in "?" are not wrapped
                if (ival.Type != 5 || !(ival.stringValue().StartsWith("?") && ival.stringValue().EndsWith("?")))  {
                    obj = ival;
                }
            }
            return obj;
        }

        public static int GetDataType(Object v) {
            // Only the exact shared TRUE/FALSE objects give 11, since v is typed Object and ==
            // compares references. A boolean stored through set_Value is a new object, so it is
            // classified by its Type instead.
            if (!(v is IDVariant)) return 13;
            if (v == IDVariant.TRUE || v == IDVariant.FALSE) return 11;
            switch (((IDVariant)v).Type) {
                case 1: return 1;
                case 2: return 2;
                case 3: return 8;
                case 4: return 3;
                case 5: return 5;
                case 6: return 10;
                default: return 0;
            }
        }

        public IDVariant GetDataType(IDVariant Key) {
            // A missing key reads as null from the Hashtable, so it reports 13.
            return new IDVariant((long)IDMap.GetDataType(this.tbl[getKeyValue(Key)]));
	}

        /**
	* Metodo interno: Genera un objeto JSON a partir de todos los datos del objeto map
	*/
        public System.Text.StringBuilder ToJSON(System.Text.StringBuilder sb) {
            sb.Append("{");
            bool first = true;
            // Every key is converted to string here, and the member order follows Hashtable
            // enumeration, not insertion order.
            foreach (object key in this.tbl.Keys) {
                if (!first) sb.Append(",");
                first = false;
                sb.Append("\"").Append(XMLDoc.SafeJSON(key.ToString())).Append("\":");
                Object item = this.tbl[key];
                if (item is IDMap) ((IDMap)item).ToJSON(sb);
                else if (item is IDArray) ((IDArray)item).ToJSON(sb);
                else if (item is IDVariant) ((IDVariant)item).ToJSON(sb);
                else sb.Append("null");
            }
            sb.Append("}");
            return sb;
        }
    }
}
