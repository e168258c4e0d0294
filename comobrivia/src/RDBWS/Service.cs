/*
 * SOAP client of the remote database service, built on SoapHttpClientProtocol. Each operation has
 * a blocking method that calls Invoke with the operation name and its arguments in parameter
 * order. Where the operation returns a value, that method casts element 0 of the result array. The
 * Async twin calls InvokeAsync with a callback made on first use, and that callback raises the
 * operation's Completed event. Record-set operations name their record set by a Guid, so OpenRS,
 * ExecuteRS, AcceptChangesRS, GetRSParams and CloseRS work on the same service-side object across
 * calls.
 */
namespace src.RDBWS
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client of the remote database web service that IDConnection.SetRemote points at: every
    /// call runs on the service's own connection (kept by the session cookie), SQL and the
    /// credentials come encrypted by SimpleCrypter with the connection's password.
    /// </summary>
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
    public class Service : SoapHttpClientProtocol
    {
        /// <summary>
        /// One completion callback per operation. Each stays null until the first Async call of its
        /// operation builds it, and the same delegate is reused after that.
        /// </summary>
        private SendOrPostCallback InitOperationCompleted, BeginTransOperationCompleted, CommitTransOperationCompleted,
            RollbackTransOperationCompleted, CloseOperationCompleted, ExecuteOperationCompleted, OpenRSOperationCompleted,
            ExecuteRSOperationCompleted, AcceptChangesRSOperationCompleted, CloseRSOperationCompleted, GetRSParamsOperationCompleted;

        /// <summary>
        /// Raised on completion of the matching Async call. Operations with a result pass typed
        /// args whose Result property rethrows the call's error; the others pass plain
        /// AsyncCompletedEventArgs.
        /// </summary>
        public event InitCompletedEventHandler InitCompleted;
        public event BeginTransCompletedEventHandler BeginTransCompleted;
        public event CommitTransCompletedEventHandler CommitTransCompleted;
        public event RollbackTransCompletedEventHandler RollbackTransCompleted;
        public event CloseCompletedEventHandler CloseCompleted;
        public event ExecuteCompletedEventHandler ExecuteCompleted;
        public event OpenRSCompletedEventHandler OpenRSCompleted;
        public event ExecuteRSCompletedEventHandler ExecuteRSCompleted;
        public event AcceptChangesRSCompletedEventHandler AcceptChangesRSCompleted;
        public event CloseRSCompletedEventHandler CloseRSCompleted;
        public event GetRSParamsCompletedEventHandler GetRSParamsCompleted;

        /// <summary>
        /// Sets neither Url nor CookieContainer. The caller must set Url before the first call, and
        /// session state is kept only if a CookieContainer is assigned.
        /// </summary>
        public Service()
        {
        }

        /// <summary>
        /// Invoke finds the SOAP metadata by the name of the calling method, so the string passed
        /// to it must match this method's name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Init")]
        public void Init(string ConnString, string UserName, string Password, int DBType)
        {
            // Argument positions map to the method's parameters, so the array order must follow
            // the signature.
            this.Invoke("Init", new object[] { ConnString, UserName, Password, DBType });
        }

        [SoapDocumentMethod("http://tempuri.org/BeginTrans")]
        public void BeginTrans()
        {
            // An empty array stands for an operation without parameters.
            this.Invoke("BeginTrans", new object[0]);
        }

        [SoapDocumentMethod("http://tempuri.org/CommitTrans")]
        public void CommitTrans()
        {
            this.Invoke("CommitTrans", new object[0]);
        }

        [SoapDocumentMethod("http://tempuri.org/RollbackTrans")]
        public void RollbackTrans()
        {
            this.Invoke("RollbackTrans", new object[0]);
        }

        [SoapDocumentMethod("http://tempuri.org/Close")]
        public void Close()
        {
            this.Invoke("Close", new object[0]);
        }

        [SoapDocumentMethod("http://tempuri.org/Execute")]
        public int Execute(string SQL, int CommandTimeout, int MaxRows)
        {
            // Invoke returns the return value followed by any out parameters; element 0 is the int
            // to unbox.
            return (int)this.Invoke("Execute", new object[] { SQL, CommandTimeout, MaxRows })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/OpenRS")]
        public DataSet OpenRS(string SQL, int MaxRows)
        {
            // The rows come back as a DataSet deserialized from the SOAP response.
            return (DataSet)this.Invoke("OpenRS", new object[] { SQL, MaxRows })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/ExecuteRS")]
        public DataSet ExecuteRS(Guid RSGuid, object[] Params, string SQL, int MaxRows)
        {
            // Params travel as an object array next to the Guid of the record set they apply to.
            return (DataSet)this.Invoke("ExecuteRS", new object[] { RSGuid, Params, SQL, MaxRows })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/AcceptChangesRS")]
        public void AcceptChangesRS(Guid RSGuid, DataSet Changes)
        {
            // Changes is a DataSet sent as a whole to the record set named by RSGuid.
            this.Invoke("AcceptChangesRS", new object[] { RSGuid, Changes });
        }

        [SoapDocumentMethod("http://tempuri.org/CloseRS")]
        public void CloseRS(Guid RSGuid)
        {
            this.Invoke("CloseRS", new object[] { RSGuid });
        }

        [SoapDocumentMethod("http://tempuri.org/GetRSParams")]
        public object[] GetRSParams(Guid RSGuid)
        {
            // The service answers with the record set's parameters as an object array, cast from
            // element 0.
            return (object[])this.Invoke("GetRSParams", new object[] { RSGuid })[0];
        }

        /// <summary>
        /// userState is handed back in the completed args and is what CancelAsync uses to pick the
        /// call.
        /// </summary>
        public void InitAsync(string ConnString, string UserName, string Password, int DBType, object userState = null)
        {
            // The event is checked when the call completes, not when it starts: a handler added
            // after the call still gets it, and with no handler the outcome is dropped.
            if (InitOperationCompleted == null) InitOperationCompleted = a => { if (InitCompleted != null) InitCompleted(this, Args(a)); };
            this.InvokeAsync("Init", new object[] { ConnString, UserName, Password, DBType }, InitOperationCompleted, userState);
        }

        public void BeginTransAsync(object userState = null)
        {
            if (BeginTransOperationCompleted == null) BeginTransOperationCompleted = a => { if (BeginTransCompleted != null) BeginTransCompleted(this, Args(a)); };
            this.InvokeAsync("BeginTrans", new object[0], BeginTransOperationCompleted, userState);
        }

        public void CommitTransAsync(object userState = null)
        {
            if (CommitTransOperationCompleted == null) CommitTransOperationCompleted = a => { if (CommitTransCompleted != null) CommitTransCompleted(this, Args(a)); };
            this.InvokeAsync("CommitTrans", new object[0], CommitTransOperationCompleted, userState);
        }

        public void RollbackTransAsync(object userState = null)
        {
            if (RollbackTransOperationCompleted == null) RollbackTransOperationCompleted = a => { if (RollbackTransCompleted != null) RollbackTransCompleted(this, Args(a)); };
            this.InvokeAsync("RollbackTrans", new object[0], RollbackTransOperationCompleted, userState);
        }

        public void CloseAsync(object userState = null)
        {
            if (CloseOperationCompleted == null) CloseOperationCompleted = a => { if (CloseCompleted != null) CloseCompleted(this, Args(a)); };
            this.InvokeAsync("Close", new object[0], CloseOperationCompleted, userState);
        }

        public void ExecuteAsync(string SQL, int CommandTimeout, int MaxRows, object userState = null)
        {
            // Unlike the void operations, this callback keeps e.Results so
            // ExecuteCompletedEventArgs.Result can unbox the row count.
            if (ExecuteOperationCompleted == null) ExecuteOperationCompleted = a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (ExecuteCompleted != null) ExecuteCompleted(this, new ExecuteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); };
            this.InvokeAsync("Execute", new object[] { SQL, CommandTimeout, MaxRows }, ExecuteOperationCompleted, userState);
        }

        public void OpenRSAsync(string SQL, int MaxRows, object userState = null)
        {
            if (OpenRSOperationCompleted == null) OpenRSOperationCompleted = a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (OpenRSCompleted != null) OpenRSCompleted(this, new OpenRSCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); };
            this.InvokeAsync("OpenRS", new object[] { SQL, MaxRows }, OpenRSOperationCompleted, userState);
        }

        public void ExecuteRSAsync(Guid RSGuid, object[] Params, string SQL, int MaxRows, object userState = null)
        {
            if (ExecuteRSOperationCompleted == null) ExecuteRSOperationCompleted = a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (ExecuteRSCompleted != null) ExecuteRSCompleted(this, new ExecuteRSCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); };
            this.InvokeAsync("ExecuteRS", new object[] { RSGuid, Params, SQL, MaxRows }, ExecuteRSOperationCompleted, userState);
        }

        public void AcceptChangesRSAsync(Guid RSGuid, DataSet Changes, object userState = null)
        {
            if (AcceptChangesRSOperationCompleted == null) AcceptChangesRSOperationCompleted = a => { if (AcceptChangesRSCompleted != null) AcceptChangesRSCompleted(this, Args(a)); };
            this.InvokeAsync("AcceptChangesRS", new object[] { RSGuid, Changes }, AcceptChangesRSOperationCompleted, userState);
        }

        public void CloseRSAsync(Guid RSGuid, object userState = null)
        {
            if (CloseRSOperationCompleted == null) CloseRSOperationCompleted = a => { if (CloseRSCompleted != null) CloseRSCompleted(this, Args(a)); };
            this.InvokeAsync("CloseRS", new object[] { RSGuid }, CloseRSOperationCompleted, userState);
        }

        public void GetRSParamsAsync(Guid RSGuid, object userState = null)
        {
            if (GetRSParamsOperationCompleted == null) GetRSParamsOperationCompleted = a => { InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a; if (GetRSParamsCompleted != null) GetRSParamsCompleted(this, new GetRSParamsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState)); };
            this.InvokeAsync("GetRSParams", new object[] { RSGuid }, GetRSParamsOperationCompleted, userState);
        }

        /// <summary>
        /// Shared args builder for operations without a result: it carries the error, the cancelled
        /// flag and userState, and drops Results.
        /// </summary>
        private static AsyncCompletedEventArgs Args(object a)
        {
            InvokeCompletedEventArgs e = (InvokeCompletedEventArgs)a;
            return new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState);
        }

        /// <summary>
        /// Hides the base class's protected CancelAsync with a public one; a cancelled call
        /// completes with Cancelled set to true.
        /// </summary>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }

    /// <summary>
    /// Result calls RaiseExceptionIfNecessary first, so reading it after a failed call throws a
    /// TargetInvocationException wrapping the error, and after a cancelled one an
    /// InvalidOperationException.
    /// </summary>
    public class ExecuteCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal ExecuteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public int Result { get { this.RaiseExceptionIfNecessary(); return (int)this.results[0]; } }
    }

    /// <summary>
    /// Result is the DataSet of OpenRS, checked for an error or cancellation first, like
    /// ExecuteCompletedEventArgs.
    /// </summary>
    public class OpenRSCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal OpenRSCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DataSet Result { get { this.RaiseExceptionIfNecessary(); return (DataSet)this.results[0]; } }
    }

    /// <summary>
    /// Same pattern, holding the DataSet answered by ExecuteRS.
    /// </summary>
    public class ExecuteRSCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal ExecuteRSCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public DataSet Result { get { this.RaiseExceptionIfNecessary(); return (DataSet)this.results[0]; } }
    }

    /// <summary>
    /// Same pattern; Result is the parameter array of the record set.
    /// </summary>
    public class GetRSParamsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetRSParamsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public object[] Result { get { this.RaiseExceptionIfNecessary(); return (object[])this.results[0]; } }
    }
}
