namespace src.RDBWS
{
    using System.CodeDom.Compiler;

    [GeneratedCode("System.Web.Services", "2.0.50727.42")]
    public delegate void ExecuteRSCompletedEventHandler(object sender, ExecuteRSCompletedEventArgs e);
}
