// Stand-in: the host client's extensibility assembly is not to be had here, so this small
// assembly of the same name holds the one attribute that the add-in importer reads.
using System;

namespace Microsoft.Dynamics.Framework.UI.Extensibility
{
    /// <summary>
    /// Marks a class or an interface as a control add-in, under the name the host registers it by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public sealed class ControlAddInExportAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlAddInExportAttribute"/> class.
        /// </summary>
        /// <param name="name">The add-in name.</param>
        public ControlAddInExportAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Gets the add-in name.
        /// </summary>
        public string Name { get; private set; }
    }
}
