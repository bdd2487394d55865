using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    /// <summary>
    /// Represents a collection of add-ins.
    /// </summary>
    [ComVisible(true)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F6001")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAddInInfoCollection
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        [ComVisible(true)]
        int Count { get; }

        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <param name="i">The i.</param>
        [ComVisible(true)]
        IAddInInfo GetInfo(int i);

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="info">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </exception>
        [ComVisible(true)]
        void Add(IAddInInfo info);
    }

    /// <summary>
    /// Represents a strongly typed list of objects that can be accessed by index. Provides methods to search, sort, and manipulate lists.
    /// </summary>
    public class AddInInfoCollection : List<IAddInInfo>, IAddInInfoCollection
    {
        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <param name="i">The index.</param>
        /// <returns>Add-in details for the specified index.</returns>
        public IAddInInfo GetInfo(int i)
        {
            // Index is zero-based and not checked here; an index outside 0 to Count - 1 throws
            // ArgumentOutOfRangeException back to the COM caller.
            return this[i];
        }
    }
}
