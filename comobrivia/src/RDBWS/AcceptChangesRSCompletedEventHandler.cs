namespace src.RDBWS
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;

    [GeneratedCode("System.Web.Services", "2.0.50727.42")]
    public delegate void AcceptChangesRSCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
}
