/*
 * Tests how a DataManager gets its provider, how the provider runs update scripts and keeps model
 * versions, how versions are checked against the model, and how info values are stored. Each test
 * works on its own TestDatabase, which is disposed at the end.
 */
using System;
using System.Collections.Generic;
using Kernel.Data;
using SqliteDS;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Jobs 2, 4 and 19: connection, versions and updates, info storage</summary>
    public class DataSourceTests
    {
        [Fact]
        public void SetDataSourceLoadsThePluginAndConnects()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = new DataManager();
                lManager.DataModel = lDatabase.Manager.DataModel;
                // Without a data source, reading objects throws a plain Exception with
                // err_ProviderNotSelected.
                Assert.Equal(Resource.err_ProviderNotSelected, Assert.Throws<Exception>(() => lManager.GetObjects("Pipes")).Message);
                // SetDataSource picks the SQLite provider from the connection string but does not
                // connect, so reads throw the "not connected" message until Connected is set.
                lManager.SetDataSource(lDatabase.ConnectionString);
                Assert.IsType<SqliteProvider>(lManager.DataSource);
                Assert.False(lManager.DataSource.Connected);
                Assert.Equal(Resource.err_PtoviderNotConnected, Assert.Throws<Exception>(() => lManager.GetObjects("Pipes")).Message);
                Assert.Equal(lDatabase.File, ((SqliteProvider)lManager.DataSource).FileName);
                lManager.DataSource.Connected = true;
                Assert.Empty(lManager.GetObjects("Pipes"));
                // This manager is created here rather than by TestDatabase, so the test disposes
                // of it itself.
                lManager.Dispose();

                DataManager lByType = new DataManager();
                lByType.SetDataSource(typeof(SqliteProvider));
                Assert.IsType<SqliteProvider>(lByType.DataSource);
            }
        }

        [Fact]
        public void RunUpdateRunsCommandsSetsTheVersionOrRollsBack()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                CustomProvider lProvider = lDatabase.Manager.DataSource;
                List<UpdateCommandExecutedEventArgs> lExecuted = new List<UpdateCommandExecutedEventArgs>();
                lProvider.UpdateCommandExecuted += (s, e) => lExecuted.Add(e);
                // The script holds two statements, so the event fires twice; the second succeeds,
                // and the version for "Pipes" becomes 1.1.
                Assert.True(lProvider.RunUpdate("create table EX_A (ID integer); -- a comment\ninsert into EX_A\nvalues (1);", "", new Version(1, 1), "Pipes"));
                Assert.Equal(2, lExecuted.Count);
                Assert.Null(lExecuted[1].CommandException);
                Assert.Equal(new Version(1, 1), lProvider.GetVersion("Pipes"));
                Assert.Equal(1, lDatabase.Count("EX_A"));

                lExecuted.Clear();
                // The insert targets a missing table, so RunUpdate returns false. EX_B does not
                // exist afterwards, and the version stays at 1.1.
                Assert.False(lProvider.RunUpdate("create table EX_B (ID integer); insert into EX_NONE values (1)", "drop table EX_B", new Version(1, 2), "Pipes"));
                Assert.NotNull(lExecuted[1].CommandException);
                Assert.Equal(new Version(1, 1), lProvider.GetVersion("Pipes"));
                Assert.Throws<Mono.Data.Sqlite.SqliteException>(() => lDatabase.Count("EX_B"));
            }
        }

        [Fact]
        public void CheckVersionsComparesTheModelWithTheDatabase()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                // The freshly made database matches the model, so no exception is thrown.
                lManager.CheckVersions();
                lManager.DataSource.SetVersion("Pipes", new Version(1, 5));
                MismatchVersionException lOlder = Assert.Throws<MismatchVersionException>(() => lManager.CheckVersions());
                Assert.Equal(string.Format(Resource.ProgramOlderDB, new Version(1, 5), new Version(1, 0, 0, 0)), lOlder.Message);
                lManager.DataSource.SetVersion("Pipes", new Version(0, 9));
                // An older database also throws MismatchVersionException, and its DataSource
                // property holds the database's version.
                Assert.Equal(new Version(0, 9), Assert.Throws<MismatchVersionException>(() => lManager.CheckVersions()).DataSource);
                lManager.DataModel.Code = "Other";
                // Once the model code differs from the one stored, the check throws
                // VersionException itself rather than the mismatch subtype, since IsType matches
                // the exact type.
                Assert.IsType<VersionException>(Assert.Throws<VersionException>(() => lManager.CheckVersions()));
            }
        }

        [Fact]
        public void InfoValuesAreSerializedIntoTheDatabase()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                // The second SetInfo under "Order" replaces the first. A separate manager opened
                // on the same database reads back the new array, null for an unknown key, and the
                // dictionary.
                lDatabase.Manager.DataSource.SetInfo("Order", new[] { "a", "b" });
                lDatabase.Manager.DataSource.SetInfo("Order", new[] { "c" });
                lDatabase.Manager.DataSource.SetInfo("Map", new Dictionary<string, int> { { "a", 1 } });
                using (DataManager lOther = lDatabase.Open())
                {
                    Assert.Equal(new[] { "c" }, lOther.DataSource.GetInfo("Order"));
                    Assert.Null(lOther.DataSource.GetInfo("Missing"));
                    Assert.Equal(new Dictionary<string, int> { { "a", 1 } }, lOther.DataSource.GetInfo("Map"));
                }
            }
        }
    }
}
