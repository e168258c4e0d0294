/*
 * Holds one named parameter whose value is either a single IDVariant or an IDCachedRowSet, with an
 * optional context string that only setContesto fills in.
 */
using System;
using System.Web;
namespace com.obrivia
{
sealed class FMParam
{
    internal String Nome;
    internal IDVariant Valore;
    internal String Contesto;
    internal IDCachedRowSet RS;
    internal bool flForRTF;
    public FMParam(System.String newNome, IDVariant newValore)
    {
        Nome = newNome;
        Valore = newValore;
    }
    /// <summary>
    /// Sets RS but leaves Valore null, so getValore returns null for parameters built here.
    /// </summary>
    public FMParam(System.String newNome, IDCachedRowSet newValore)
    {
        Nome = newNome;
        RS = newValore;
    }
    public String getNome()
    {
        return Nome;
    }
    public object getValore()
    {
        return Valore;
    }
    public String getContesto()
    {
        return Contesto;
    }
    public void setNome(String newNome)
    {
        Nome = newNome;
    }
    public void setValore(IDVariant newValore)
    {
        Valore = newValore;
    }
    public void setContesto(String newContesto)
    {
        Contesto = newContesto;
    }
}
}
