namespace Microsoft.DynamicsNAV.AddInImporter
{
    /// <summary>
    /// Represents details of a single add-in.
    /// </summary>
    public class AddInInfo : IAddInInfo
    {
        /// <summary>
        /// Gets or sets the add-in name.
        /// </summary>
        /// <value>
        /// The name of the add-in.
        /// </value>
        public string AddInName { get; set; }

        /// <summary>
        /// Gets or sets the public key token.
        /// </summary>
        /// <value>
        /// The public key token of the add-in assembly.
        /// </value>
        public string PublicKey { get; set; }

        /// <summary>
        /// Gets or sets the add-in version.
        /// </summary>
        /// <value>
        /// The add-in version.
        /// </value>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the add-in description.
        /// </summary>
        /// <value>
        /// The add-in description.
        /// </value>
        public string Description { get; set; }
    }
}
