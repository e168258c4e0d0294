using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Coclass interface of the IDE object: its methods (IPGIDX) and its events (_IPGIDXEvents_Event)
    /// under one type; PGIDXClass is the class behind it.
    /// </summary>
    [ComImport]
    [Guid("E7682DC3-6B70-11D3-92E7-1EFDB0000000")]
    [CoClass(typeof(PGIDXClass))]
    public interface PGIDX : IPGIDX, _IPGIDXEvents_Event
    {
    }
}
