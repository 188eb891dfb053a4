/*
 * Runs two DataManager sessions over one shared DataModel. The first session creates a material, a
 * pipe linked to it and two child sections, runs the pipe's Check and saves. The second lists
 * every stored pipe, changes the last one's length and takes the change back through the
 * modification log. Open is the only place the database schema is touched: a failed version check
 * triggers the schema scripts once and is then checked again. The command line must give the
 * provider assembly first and the database file second.
 */
using System;
using System.IO;
using Kernel;
using Kernel.Data;
using Kernel.Description;

namespace Example
{
    /// <summary>
    /// Makes a database of pipes through the provider plug-in named on the command line, saves a
    /// pipe with a material and sections, reads it back with a second DataManager and undoes a change.
    /// Usage: Example.exe provider.dll database-file
    /// </summary>
    public static class Program
    {
        public static DataModel ReadModel()
        {
            // The model description is read from Pipes.xml beside the executable rather than from
            // the working directory.
            DataModel lModel = new DataModel();
            lModel.ReadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pipes.xml"));
            return lModel;
        }

        /// <summary>Connects to the database and makes its tables when it has none</summary>
        public static DataManager Open(DataModel aModel, string aProvider, string aFile)
        {
            DataManager lManager = new DataManager();
            lManager.DataModel = aModel;
            // The provider assembly path is made absolute so it resolves from any current
            // directory; the provider class name is fixed here, and only the assembly and data
            // file come from the caller.
            lManager.SetDataSource(string.Format("Assembly={0};Provider=SqliteDS.SqliteProvider;Data Source={1}", Path.GetFullPath(aProvider), aFile));
            // The connection is opened before CheckVersions, which compares the model with what
            // the database holds.
            lManager.DataSource.Connected = true;
            try
            {
                lManager.CheckVersions();
            }
            catch (MismatchVersionException)
            {
                // Caught ahead of the general VersionException clause, so this case is rethrown as
                // is and never reaches the update branch.
                throw;
            }
            catch (VersionException)
            {
                string lFolder = AppDomain.CurrentDomain.BaseDirectory;
                // Any other version problem runs the create script and its rollback script, both
                // beside the executable, with the model's data source version and code; if
                // RunUpdate reports failure, the caught VersionException is rethrown.
                if (!lManager.DataSource.RunUpdate(File.ReadAllText(Path.Combine(lFolder, "Pipes.sql")),
                    File.ReadAllText(Path.Combine(lFolder, "Pipes.rollback.sql")), aModel.DataSourceVersion, aModel.Code))
                    throw;
                // Checked a second time, so a database the scripts did not bring in line still
                // fails here.
                lManager.CheckVersions();
            }
            return lManager;
        }

        public static void Main(string[] args)
        {
            // One model serves both sessions; each Open builds its own DataManager, disposed at
            // the end of its using block.
            DataModel lModel = ReadModel();
            using (DataManager lManager = Open(lModel, args[0], args[1]))
            {
                DMObject lSteel = lManager.GetObjects("Materials").New();
                lSteel.SetValue("Name", "Steel " + lManager.GetObjects("Materials").Count);
                DMObject lPipe = lManager.GetObjects("Pipes").New();
                lPipe.SetValue("Name", "Pipe " + lManager.GetObjects("Pipes").Count);
                // SetValue by code goes through the active unit system, so 12.5 is converted to
                // the stored unit before it is kept.
                lPipe.SetValue("Length", 12.5);
                lPipe.GetLink("Pipe_Material").Object = lSteel;
                ((RTFText)lPipe.GetValue("Notes")).Value = "Laid in 2026";
                // The two sections add up to 10, which the pipe's TotalLength reports from their
                // stored lengths.
                foreach (double lLength in new double[] { 4, 6 })
                    lPipe.Childs("Pipe_Sections").New().SetValue("Length", lLength);
                // Check runs before Save, so a missing mandatory value, a failed value check or a
                // broken rule throws before anything is written.
                lPipe.Check();
                lManager.Save();
                Console.WriteLine("Saved {0}: {1} m of steel, sections {2} m long", lPipe, lPipe.GetValue("Length"), lPipe.GetValue("TotalLength"));
            }
            using (DataManager lManager = Open(lModel, args[0], args[1]))
            {
                // This manager reads the pipes from the database, so the output shows what the
                // first session stored.
                foreach (DMObject lPipe in lManager.GetObjects("Pipes"))
                    Console.WriteLine("Read {0}: {1} m, {2}, material {3}, notes \"{4}\", {5} sections",
                        lPipe, lPipe.GetValue("Length"), lPipe.GetAsString("Kind"), lPipe.GetLink("Pipe_Material").Object,
                        lPipe.GetValue("Notes"), lPipe.Childs("Pipe_Sections").Count);
                DMObject lLast = lManager.GetObjects("Pipes").Last;
                lLast.SetValue("Length", 20.0);
                Console.WriteLine("Changed the length of {0} to {1} m", lLast, lLast.GetValue("Length"));
                // The length change was logged in Modifications, so Undo restores the value read
                // from the database; the next line prints it with the manager's Changed flag.
                lManager.Modifications.Undo();
                Console.WriteLine("Undone: {0} m again, changes left: {1}", lLast.GetValue("Length"), lManager.Changed);
            }
        }
    }
}
