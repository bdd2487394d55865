using System.Runtime.InteropServices;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    /// <summary>
    /// Represents details of a single add-in.
    /// </summary>
    [ComVisible(true)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F5001")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAddInInfo
    {
        /// <summary>
        /// Gets the add-in name.
        /// </summary>
        [ComVisible(true)]
        string AddInName { get; }

        /// <summary>
        /// Gets the public key token of the add-in assembly.
        /// </summary>
        [ComVisible(true)]
        string PublicKey { get; }

        /// <summary>
        /// Gets the add-in version.
        /// </summary>
        [ComVisible(true)]
        string Version { get; }

        /// <summary>
        /// Gets the add-in description.
        /// </summary>
        [ComVisible(true)]
        string Description { get; }
    }
}
