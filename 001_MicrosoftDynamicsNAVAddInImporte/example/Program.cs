using System;
using Microsoft.DynamicsNAV.AddInImporter;

namespace ImporterExample
{
    /// <summary>
    /// Plays the development environment: creates the importer, lets it show its file dialog and
    /// prints the add-ins it returns, one line each.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            IAddInImporter importer = new AddInImporter();
            IAddInInfoCollection addIns = importer.ImportAddInLibrary();

            Console.WriteLine("{0} add-in(s)", addIns.Count);
            for (int i = 0; i < addIns.Count; i++)
            {
                IAddInInfo info = addIns.GetInfo(i);
                Console.WriteLine("{0}\t{1}\t{2}\t{3}", info.AddInName, info.PublicKey, info.Version, info.Description);
            }
        }
    }
}
