using System.Runtime.InteropServices;

namespace NemoClient.ShellHelpers
{
    /// <summary>
    /// The shell's ShellLink object; cast it to IShellLinkW, IPropertyStore or IPersistFile.
    /// </summary>
    [ComImport]
    [Guid("00021401-0000-0000-C000-000000000046")]
    [ClassInterface(ClassInterfaceType.None)]
    internal class CShellLink
    {
    }
}
