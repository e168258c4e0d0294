using System;
using System.Text;

namespace com.obrivia
{
    /// <summary>
    /// Builds and reads a line of separated tokens (a document's DNA, a CSV row, a client's
    /// "|" list). Strings are written between double quotes, inner quotes doubled; numbers and
    /// dates bare, with a decimal comma when UseDecimalDot is false; a null as nothing.
    /// Reading accepts quoted and bare tokens alike.
    /// </summary>
    [Serializable]
    public class StringTokenizer
    {
        public bool UseDecimalDot = true;
        private StringBuilder Str = new StringBuilder();
        private string Sep = ",";
        private int Count;
        private int Pos = -1; // start of the next token to read, -1 when none is left

        public void setString(IDVariant s)
        {
            setString(s, new IDVariant(","));
        }

        public void setString(IDVariant s, IDVariant sep)
        {
            string v = s.stringValue() ?? "";
            Str = new StringBuilder(v);
            Sep = sep.stringValue() ?? ",";
            if (Sep.Length == 0) Sep = ",";
            Count = v.Length > 0 ? 1 : 0;
            Pos = v.Length > 0 ? 0 : -1;
        }

        public IDVariant getString()
        {
            return new IDVariant(Str.ToString());
        }

        public void addToken(IDVariant v)
        {
            if (Count++ > 0) Str.Append(Sep);
            switch (v.Type)
            {
                case IDVariant.NULL:
                    break;
                case IDVariant.STRING:
                    Str.Append('"').Append(((string)v.Value).Replace("\"", "\"\"")).Append('"');
                    break;
                case IDVariant.FLOAT:
                case IDVariant.DECIMAL:
                    string n = v.stringValue();
                    Str.Append(UseDecimalDot ? n : n.Replace('.', ','));
                    break;
                default:
                    Str.Append(v.stringValue());
                    break;
            }
        }

        public bool hasNext()
        {
            return Pos >= 0;
        }

        public IDVariant next()
        {
            if (Pos < 0) return new IDVariant();
            string s = Str.ToString();
            StringBuilder tok = new StringBuilder();
            int i = Pos;
            if (i < s.Length && s[i] == '"')
            {
                // quoted token: up to the lone closing quote, "" stands for "
                for (i++; i < s.Length; i++)
                {
                    if (s[i] == '"')
                    {
                        if (i + 1 < s.Length && s[i + 1] == '"') { tok.Append('"'); i++; }
                        else { i++; break; }
                    }
                    else
                        tok.Append(s[i]);
                }
                int e = s.IndexOf(Sep, i, StringComparison.Ordinal);
                i = e < 0 ? s.Length : e;
            }
            else
            {
                int e = s.IndexOf(Sep, i, StringComparison.Ordinal);
                if (e < 0) e = s.Length;
                tok.Append(s, i, e - i);
                i = e;
            }
            Pos = i < s.Length ? i + Sep.Length : -1;
            return new IDVariant(tok.ToString());
        }
    }
}
