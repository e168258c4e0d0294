using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Managed delegate for the AfterProcBody event, not exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_AfterProcBodyEventHandler([In] int ProcID);
}
