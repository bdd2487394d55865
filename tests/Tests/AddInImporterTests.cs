/*
 * Tests the importer's per-file step on a signed sample library, an unsigned library and a file
 * that is not an assembly. Each test instance works in its own random temp folder, which the
 * constructor creates and Dispose deletes with its contents; libraries are copied there before
 * import.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Dynamics.Framework.UI.Extensibility;
using Microsoft.DynamicsNAV.AddInImporter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// An add-in in an unsigned library: the importer must not list it.
    /// </summary>
    [ControlAddInExport("Unsigned.AddIn")]
    public class UnsignedAddIn
    {
    }

    public class AddInImporterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public AddInImporterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs the importer's per-file import, the step that the public call takes for each
        /// picked file after its dialog, with warnings off.
        /// </summary>
        private static IAddInInfoCollection Import(string file)
        {
            AddInInfoCollection addIns = new AddInInfoCollection();
            // The per-file overload is non-public, so it is found by reflection and called with
            // the file, the collection to fill and false for warnings.
            MethodInfo import = typeof(AddInImporter).GetMethod("ImportAddInLibrary", BindingFlags.NonPublic | BindingFlags.Instance);
            import.Invoke(new AddInImporter(), new object[] { file, addIns, false });
            return addIns;
        }

        private string CopyToFolder(string file)
        {
            string copy = Path.Combine(folder, Path.GetFileName(file));
            File.Copy(file, copy);
            return copy;
        }

        [Fact]
        public void ListsEveryExportedAddInOfASignedLibrary()
        {
            // The sample build folder comes from an assembly metadata entry of the test assembly;
            // Single fails unless exactly one such entry exists.
            string samples = typeof(AddInImporterTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "SampleAddInFolder").Value;
            // SampleBase.dll, which holds the base type of Sample.Derived, is placed beside the
            // library.
            CopyToFolder(Path.Combine(samples, "SampleBase.dll"));
            string library = CopyToFolder(Path.Combine(samples, "SampleAddIn.dll"));
            // The eight-byte token written as lowercase hex gives the 16 characters checked below.
            string token = string.Concat(AssemblyName.GetAssemblyName(library).GetPublicKeyToken().Select(b => b.ToString("x2")));

            IAddInInfoCollection addIns = Import(library);

            string[] found = Enumerable.Range(0, addIns.Count).Select(addIns.GetInfo)
                .Select(i => string.Join("|", i.AddInName, i.PublicKey, i.Version, i.Description)).OrderBy(s => s).ToArray();
            Assert.Equal(16, token.Length);
            // The empty-named Gauge class is not listed, and Sample.Derived, which has no
            // Description, ends with an empty field.
            Assert.Equal(new[]
            {
                "Sample.Chart|" + token + "|1.2.3.4|Draws a chart",
                "Sample.Derived|" + token + "|1.2.3.4|",
                "Sample.Gauge|" + token + "|1.2.3.4|Shows a gauge",
            }, found);
        }

        [Fact]
        public void IgnoresUnsignedLibrariesAndFilesThatAreNoAssembly()
        {
            // The test assembly itself holds UnsignedAddIn.
            string unsigned = CopyToFolder(typeof(UnsignedAddIn).Assembly.Location);
            string notAnAssembly = Path.Combine(folder, "Notes.dll");
            // A text file with a .dll name checks that a file which fails to load gives an empty
            // collection instead of an exception.
            File.WriteAllText(notAnAssembly, "not an assembly");

            Assert.Equal(0, Import(unsigned).Count);
            Assert.Equal(0, Import(notAnAssembly).Count);
        }
    }
}
