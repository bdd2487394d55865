/*
 * Lets a COM caller pick one or more assembly files in a file dialog and returns the control
 * add-ins those assemblies export, each with a hex public key token, a version and a description.
 * The public ImportAddInLibrary shows the dialog and passes every chosen file, with one shared
 * result collection, to the private overload. That overload reads the assembly name, skips files
 * whose public key token is not 8 bytes, loads the assembly and scans exported classes and their
 * interfaces for ControlAddInExportAttribute. During the scan it stores the file's folder in
 * myDirectory and hooks HandleAssemblyResolve so referenced assemblies can be found; a finally
 * block unhooks it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Dynamics.Framework.UI.Extensibility;

namespace Microsoft.DynamicsNAV.AddInImporter
{
    /// <summary>
    /// Import add-ins interface.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F9001")]
    public interface IAddInImporter
    {
        /// <summary>
        /// Imports the add-in library.
        /// </summary>
        /// <returns>The imported add-ins list.</returns>
        IAddInInfoCollection ImportAddInLibrary();
    }

    /// <summary>
    /// Import class to get add-in information.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F70FA7D3-6C3B-4e9f-99D0-B7BE042F9002")]
    [ProgId("Microsoft.DynamicsNAV.AddInImporter")]
    public class AddInImporter : IAddInImporter
    {
        /// <summary>
        /// Kept in a field so the same delegate instance that is added to AssemblyResolve can later
        /// be removed with -=.
        /// </summary>
        private readonly ResolveEventHandler myResolveEvent;
        /// <summary>
        /// Folder of the file being scanned, read by HandleAssemblyResolve; it is set before the
        /// handler is attached and is not cleared afterwards.
        /// </summary>
        private string myDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddInImporter"/> class.
        /// </summary>
        public AddInImporter()
        {
            myResolveEvent = HandleAssemblyResolve;
        }

        /// <summary>
        /// Imports the add-in library.
        /// </summary>
        /// <returns>The imported add-ins list.</returns>
        [ComVisible(true)]
        [DispId(1)]
        public IAddInInfoCollection ImportAddInLibrary()
        {
            AddInInfoCollection addIns = new AddInInfoCollection();

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = Resources.SelectAssembly;
            fileDialog.Filter = Resources.FileFilter;
            fileDialog.DefaultExt = @".dll";
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Warnings and errors are shown only when exactly one file is chosen, so with
                // several files each failing file is skipped without a message.
                bool isSingleSelect = fileDialog.FileNames.Length == 1;
                foreach (string file in fileDialog.FileNames)
                {
                    ImportAddInLibrary(file, addIns, isSingleSelect);
                }
            }

            // If the dialog is cancelled, the collection is returned empty.
            return addIns;
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits, so the bytes 0x0A and 0xFF give "0aff"; the
        /// builder's capacity is preset to twice the byte count.
        /// </summary>
        private static string ToHex(ICollection<byte> input)
        {
            StringBuilder result = new StringBuilder(input.Count * 2);

            foreach (byte item in input)
            {
                result.Append(item.ToString("x02"));
            }

            return result.ToString();
        }

        private Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Returning null lets the runtime go on with its normal resolution failure.
            if (string.IsNullOrEmpty(myDirectory) || !Directory.Exists(myDirectory))
            {
                return null;
            }

            Assembly assemblyResult = null;
            string[] toks = args.Name.Split(',');
            string assemblyFileName = toks[0].Trim() + ".dll";
            string fileName = string.Empty;

            string directory = myDirectory;
            
            if (!string.IsNullOrEmpty(directory))
            {
                fileName = Path.Combine(directory, assemblyFileName);
            }

            // If the add-in's folder has no such file, the folder of this executing assembly is
            // tried next.
            if (!File.Exists(fileName))
            {
                directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                if (!string.IsNullOrEmpty(directory))
                {
                    fileName = Path.Combine(directory, assemblyFileName);
                }
            }

            // Load errors are swallowed, so a file that exists but cannot be loaded still yields
            // null.
            if (File.Exists(fileName))
            {
                try
                {
                    assemblyResult = Assembly.LoadFrom(fileName);
                }
                catch (FileNotFoundException)
                {
                }
                catch (FileLoadException)
                {
                }
                catch (BadImageFormatException)
                {
                }
                catch (PathTooLongException)
                {
                }
            }

            return assemblyResult;
        }

        /// <summary>
        /// Appends any add-ins found in fileName to addIns; showError controls whether problems are
        /// reported in message boxes.
        /// </summary>
        private void ImportAddInLibrary(string fileName, AddInInfoCollection addIns, bool showError)
        {
            try
            {
                // get file properties
                AssemblyName newAssemblyName = AssemblyName.GetAssemblyName(fileName);

                // validate signature
                byte[] publicKeyToken = newAssemblyName.GetPublicKeyToken();

                // An unsigned assembly returns an empty token, so it is skipped and nothing is
                // added for it.
                if (publicKeyToken.Length != 8)
                {
                    if (showError)
                    {
                        MessageBox.Show(Resources.Warning_NoPublicKeyToken, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    // format version
                    string versionString = string.Empty;
                    Version version = newAssemblyName.Version;

                    if (version != null)
                    {
                        if (version.Major != 0 || version.Minor != 0)
                        {
                            versionString = version.ToString(4);
                        }
                    }

                    // load assembly
                    Assembly assembly = Assembly.LoadFile(fileName);

                    // Set before the handler is hooked so the resolver already sees the right
                    // folder.
                    myDirectory = Path.GetDirectoryName(fileName);
                    // Hooked after LoadFile, so referenced assemblies needed by GetExportedTypes
                    // and the attribute reads are resolved through HandleAssemblyResolve.
                    AppDomain.CurrentDomain.AssemblyResolve += myResolveEvent;

                    try
                    {
                        // find add-in attributes
                        Type[] exportedAssemblyTypes = assembly.GetExportedTypes();

                        foreach (Type exportedType in exportedAssemblyTypes)
                        {
                            if (exportedType.IsClass)
                            {
                                // The inherit flag is false, so only an attribute declared
                                // directly on the class counts.
                                ControlAddInExportAttribute exportAttribute = Attribute.GetCustomAttribute(exportedType, typeof(ControlAddInExportAttribute), false) as ControlAddInExportAttribute;

                                if (exportAttribute != null)
                                {
                                    AddInInfo newAddInInfo;
                                    // A class attribute with an empty name adds no entry, but the
                                    // class's interfaces are still checked below.
                                    if (!string.IsNullOrEmpty(exportAttribute.Name))
                                    {
                                        // build add-in details
                                        newAddInInfo = new AddInInfo { AddInName = exportAttribute.Name, PublicKey = ToHex(publicKeyToken), Version = versionString };
                                        DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(exportedType, typeof(DescriptionAttribute), false) as DescriptionAttribute;

                                        if (descriptionAttribute != null)
                                        {
                                            newAddInInfo.Description = descriptionAttribute.Description;
                                        }

                                        addIns.Add(newAddInInfo);
                                    }

                                    // Interfaces are inspected only for classes that carry the
                                    // attribute themselves, and an exported interface implemented
                                    // by several such classes is added once per class.
                                    Type[] exportedTypeInterfaces = exportedType.GetInterfaces();

                                    foreach (Type exportedInterface in exportedTypeInterfaces)
                                    {
                                        exportAttribute = Attribute.GetCustomAttribute(exportedInterface, typeof(ControlAddInExportAttribute), false) as ControlAddInExportAttribute;

                                        if (exportAttribute != null && !string.IsNullOrEmpty(exportAttribute.Name))
                                        {
                                            // build add-in details
                                            newAddInInfo = new AddInInfo { AddInName = exportAttribute.Name, PublicKey = ToHex(publicKeyToken), Version = versionString };
                                            DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(exportedInterface, typeof(DescriptionAttribute), false) as DescriptionAttribute;

                                            if (descriptionAttribute != null)
                                            {
                                                newAddInInfo.Description = descriptionAttribute.Description;
                                            }

                                            addIns.Add(newAddInInfo);
                                        }
                                    }
                                }
                            }
                        }

                        // addIns may hold entries from earlier files, but showError is true only
                        // for a single selected file, so the count then reflects this file alone.
                        if (showError && addIns.Count == 0)
                        {
                            MessageBox.Show(Resources.Warning_NoAddInsFound, Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    finally
                    {
                        // Unhooking in finally keeps the handler from staying attached when
                        // scanning throws.
                        AppDomain.CurrentDomain.AssemblyResolve -= myResolveEvent;
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // Only these five exception types are caught; any other exception from loading or
                // scanning reaches the caller.
                if (showError)
                {
                    MessageBox.Show(ex.Message, Resources.Error);
                }
            }
            catch (FileLoadException ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message, Resources.Error);
                }
            }
            catch (BadImageFormatException ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message, Resources.Error);
                }
            }
            catch (PathTooLongException ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message, Resources.Error);
                }
            }
            catch (System.Security.SecurityException ex)
            {
                if (showError)
                {
                    MessageBox.Show(ex.Message, Resources.Error);
                }
            }
        }
    }
}
