/*
 * Holds a SQL command text and an ordered, zero-based list of IDVariant parameters. It may also
 * hold a cached IDbCommand (IntPS) together with the text it belongs to (IntCmd). SetCommand drops
 * the cached command when the new text differs from IntCmd, and Close always drops it. ToString
 * lists the command and its parameters, numbered from 1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;

namespace com.obrivia
{
    /// <summary>
    /// Summary description of IDPreparedStatement.
    /// </summary>
    [Serializable]
    public sealed class IDPreparedStatement
    {
        /// <summary>
        /// Set only by the constructor and cleared by SetCommand or Close.
        /// </summary>
        internal IDbCommand IntPS;
        internal String Cmd, IntCmd;
        internal ArrayList Parameters = new ArrayList();
        public bool AutoClose;
        public int MaxRows;

        //----------------//
        // Public Methods //
        //----------------//
        public IDPreparedStatement()
        {
        }
        public IDPreparedStatement(bool ac) {
            AutoClose = ac;
        }

        public IDPreparedStatement(IDbCommand p) {
            IntPS = p;
        }

        public void ClearParameters()
        {
            Parameters.Clear();
        }

        public void AddParameter(IDVariant p)
        {
            Parameters.Add(p);
        }

        public void SetCommand(String sql)
        {
            Cmd = sql;
            if (IntPS != null) {
                // The cached command is cleared only when IntCmd has been set and differs from the
                // new text; with IntCmd null, any cached command is kept.
                if (IntCmd != null && ! IntCmd.Equals(Cmd))
                    IntPS = null;
            }
        }

        public String GetCommand()
        {
            return Cmd;
        }

        public int ParameterCount()
        {
            return Parameters.Count;
        }

        public IDVariant GetParameter(int ParIdx)
        {
            // ParIdx is zero-based, and an index outside the list makes the ArrayList throw.
            return (IDVariant) Parameters[ParIdx];
        }

        public void SetParameter(int ParIdx, IDVariant NewValue)
        {
            // Can only replace an existing slot; new parameters have to be added with
            // AddParameter.
            Parameters[ParIdx] = NewValue;
        }

        public void Close()
        {
            IntPS = null;
        }

        public override String ToString() {
            // For a command "X" with two parameters the result is "X\nPar1 = a\nPar2 = b\n\n",
            // using each IDVariant's ToString.
            String res = Cmd + "\n";
            int i = 0;
            System.Collections.IEnumerator pEnum = Parameters.GetEnumerator();
            while(pEnum.MoveNext()) {
                i++;
                IDVariant v = (IDVariant) pEnum.Current;
                res += "Par" + i + " = " + v + "\n";
            }
            return res + "\n";
        }
    }
}
