using System.Runtime.InteropServices;

namespace InstDev
{
    /// <summary>
    /// Coclass interface of the object-tree walker: ITreeWalker, with TreeWalkerClass behind it.
    /// </summary>
    [ComImport]
    [Guid("EB01ADE3-6B42-11D3-92F9-16C28A000000")]
    [CoClass(typeof(TreeWalkerClass))]
    public interface TreeWalker : ITreeWalker
    {
    }
}
