using System.Runtime.InteropServices;

namespace stdole
{
    /// <summary>
    /// OLE picture object (the IDE's tool images in IPGIDX.idAddTool); passed through as an
    /// interface pointer and never called from managed code.
    /// </summary>
    [ComImport]
    [Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StdPicture
    {
    }
}
