/*
 * Gives each test its own SQLite file, made with Path.GetTempFileName, and a DataManager opened on
 * it through Program.Open with the model from Program.ReadModel. Open makes further managers on
 * the same file, which their callers dispose. Count reads a table through a separate connection.
 * Dispose releases Manager and then deletes the file. The assembly attribute makes xUnit run the
 * tests one at a time.
 */
using System;
using System.IO;
using Example;
using Kernel.Data;
using Kernel.Description;
using SqliteDS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kernel.Tests
{
    /// <summary>
    /// A temporary database of the example's model, made the way the example makes it
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the empty file when the object is built.
        /// </summary>
        public readonly string File = Path.GetTempFileName();
        public readonly DataManager Manager;

        public TestDatabase()
        {
            Manager = Open();
        }

        public static string Provider
        {
            get { return typeof(SqliteProvider).Assembly.Location; }
        }

        public string ConnectionString
        {
            get { return string.Format("Assembly={0};Provider=SqliteDS.SqliteProvider;Data Source={1}", Provider, File); }
        }

        /// <summary>A further DataManager on the same file</summary>
        public DataManager Open()
        {
            return Program.Open(Program.ReadModel(), Provider, File);
        }

        /// <summary>A saved pipe of length 10 with sections 4 and 6 and a material</summary>
        public DMObject NewPipe(string aName)
        {
            // Each call adds another material, named after the pipe.
            DMObject lMaterial = Manager.GetObjects("Materials").New();
            lMaterial.SetValue("Name", "Steel of " + aName);
            DMObject lPipe = Manager.GetObjects("Pipes").New();
            lPipe.SetValue("Name", aName);
            lPipe.SetValue("Length", 10.0);
            lPipe.GetLink("Pipe_Material").Object = lMaterial;
            foreach (double lLength in new double[] { 4, 6 })
                lPipe.Childs("Pipe_Sections").New().SetValue("Length", lLength);
            // Saving makes the caller start with statuses Saved and no pending changes.
            Manager.Save();
            return lPipe;
        }

        public long Count(string aTable)
        {
            // The connection bypasses DataManager, so the count shows only rows written to the
            // file.
            using (Mono.Data.Sqlite.SqliteConnection lConnection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + File))
            {
                lConnection.Open();
                Mono.Data.Sqlite.SqliteCommand lCommand = lConnection.CreateCommand();
                lCommand.CommandText = "select count(*) from " + aTable;
                return Convert.ToInt64(lCommand.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            // The manager is disposed before the file is deleted.
            Manager.Dispose();
            System.IO.File.Delete(File);
        }
    }
}
