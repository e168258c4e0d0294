using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Managed delegate for the BeforeProcBody event, not exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IPGIDXEvents_BeforeProcBodyEventHandler([In] int ProcID);
}
