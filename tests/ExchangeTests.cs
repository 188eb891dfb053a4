/*
 * Tests exporting a scenario from one TestDatabase into another and importing it back. A Scenario
 * names the entity or relationship codes to copy. The callbacks report progress and can stop the
 * run by clearing their ref bool. On import, an IImportHandler is asked to match incoming objects
 * against objects already in the target.
 */
using System;
using System.Collections.Generic;
using Kernel.Data;
using Kernel.Data.Exchange;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Job 15: export of a scenario into another data source and import from it</summary>
    public class ExchangeTests
    {
        /// <summary>Matches a section to the variant at the same position; counts what it is asked</summary>
        private class Handler : IImportHandler
        {
            /// <summary>
            /// Imported counts every imported object and Asked counts every match request; the
            /// tests compare these totals.
            /// </summary>
            public int Imported, Asked;
            public bool Abort;

            public void OnObjectImported(DMObject aObject, int aProgress, ref bool aContinue)
            {
                Imported++;
                // With Abort set, the run stops after the first imported object.
                aContinue = !Abort;
            }

            public DMObject MatchObject(DMObject aObject, List<DMObject> aVariants, Import aImport, ref bool aContinue)
            {
                Asked++;
                return aVariants.Find(v => v.GetValue("Position").Equals(aObject.GetValue("Position")));
            }
        }

        /// <summary>
        /// Exports every pipe, with Add's flag set to true, and returns the export's results.
        /// </summary>
        private static Results Export(TestDatabase aFrom, TestDatabase aTo, ObjectExported aExported)
        {
            Scenario lScenario = new Scenario();
            lScenario.Add("Pipes", true);
            return Kernel.Data.Exchange.Export.Execute(aFrom.Manager, aTo.ConnectionString, lScenario, aExported);
        }

        [Fact]
        public void ExportCopiesTheScenarioWithLinkedObjectsAndChilds()
        {
            using (TestDatabase lSource = new TestDatabase())
            using (TestDatabase lTarget = new TestDatabase())
            {
                DMObject lPipe = lSource.NewPipe("P1");
                ((RTFText)lPipe.GetValue("Notes")).Value = "notes";
                lSource.NewPipe("P2");
                lSource.Manager.Save();
                List<int> lProgress = new List<int>();
                Scenario lScenario = new Scenario();
                // Only the pipe with this ID goes into the scenario, together with its sections.
                lScenario.Add("Pipes", false, new[] { lPipe.ID });
                lScenario.Add("Pipe_Sections", false);
                Results lResults = Kernel.Data.Exchange.Export.Execute(lSource.Manager, lTarget.ConnectionString, lScenario,
                    (DMObject o, int p, ref bool c) => lProgress.Add(p));
                Assert.Equal(State.Complited, lResults.State);
                // Four objects are written: the pipe, its linked material and its two sections,
                // which also gives the four entries of the "Order" info.
                Assert.Equal(string.Format(Resource.ExportComplited, 4), lResults.Message);
                // The last progress value reported is 100.
                Assert.Equal(100, lProgress[lProgress.Count - 1]);

                using (DataManager lRead = lTarget.Open())
                {
                    DMObject lCopy = lRead.GetObjects("Pipes").GetObject(lPipe.ID);
                    // P2 was saved in the source but was not in the scenario, so the target holds
                    // only P1.
                    Assert.Single(lRead.GetObjects("Pipes"));
                    Assert.Equal("notes", lCopy.GetValue("Notes").ToString());
                    // The material linked to the pipe is exported, although its entity is not in
                    // the scenario.
                    Assert.Equal("Steel of P1", lCopy.GetLink("Pipe_Material").Object.ToString());
                    Assert.Equal(2, lCopy.Childs("Pipe_Sections").Count);
                    Assert.Equal(4, ((string[])lRead.DataSource.GetInfo("Order")).Length);
                }
            }
        }

        [Fact]
        public void AnExportAbortedFromTheCallbackWritesNothing()
        {
            using (TestDatabase lSource = new TestDatabase())
            using (TestDatabase lTarget = new TestDatabase())
            {
                lSource.NewPipe("P1");
                // The callback clears the flag on the first object, so the export ends as Aborted
                // and the target's pipe table stays empty.
                Results lResults = Export(lSource, lTarget, (DMObject o, int p, ref bool c) => c = false);
                Assert.Equal(State.Aborted, lResults.State);
                Assert.Equal(0, lTarget.Count("EX_PIPE"));
            }
        }

        [Fact]
        public void ImportCopiesIntoAnEmptyDatabaseAndMatchesInTheSameOne()
        {
            using (TestDatabase lSource = new TestDatabase())
            using (TestDatabase lExchange = new TestDatabase())
            using (TestDatabase lEmpty = new TestDatabase())
            {
                lSource.NewPipe("P1");
                Assert.Equal(State.Complited, Export(lSource, lExchange, null).State);

                Handler lHandler = new Handler();
                // In an empty database nothing can match, so the handler is never asked; all four
                // objects are imported in one undo group named ImportData, and Copying is false
                // afterwards.
                Results lResults = Import.Execute(lExchange.ConnectionString, lEmpty.Manager, lHandler);
                Assert.Equal(State.Complited, lResults.State);
                Assert.Equal(4, lHandler.Imported);
                Assert.Equal(0, lHandler.Asked);
                Assert.Equal(Resource.ImportData, lEmpty.Manager.Modifications.GetLastGroupDescriptor().Name);
                Assert.False(lEmpty.Manager.Copying);
                lEmpty.Manager.Save();
                using (DataManager lRead = lEmpty.Open())
                {
                    DMObject lPipe = lRead.GetObjects("Pipes").First;
                    Assert.Equal("Steel of P1", lPipe.GetLink("Pipe_Material").Object.ToString());
                    Assert.Equal(10.0, lPipe.GetValue("TotalLength"));
                }

                List<CustomModification> lChanges = new List<CustomModification>();
                lSource.Manager.DataChanged += lChanges.Add;
                // Importing into the source asks the handler twice and duplicates nothing. No
                // ObjectCreated or value change is raised, apart from changes to binary data.
                lResults = Import.Execute(lExchange.ConnectionString, lSource.Manager, lHandler);
                Assert.Equal(State.Complited, lResults.State);
                Assert.Equal(2, lHandler.Asked);
                Assert.Single(lSource.Manager.GetObjects("Pipes"));
                Assert.Equal(2, lSource.Manager.GetObjects("Pipes").First.Childs("Pipe_Sections").Count);
                Assert.DoesNotContain(lChanges, m => m is ObjectCreated || (m is ValueChanged && !(m is BinaryDataChanged)));
            }
        }

        [Fact]
        public void ImportMatchesByAKeyWhoseLinkIsEmptyOnBothSides()
        {
            using (TestDatabase lSource = new TestDatabase())
            using (TestDatabase lExchange = new TestDatabase())
            {
                lSource.Manager.GetObjects("Pipes").New().SetValue("Name", "P1");
                lSource.Manager.Save();
                Export(lSource, lExchange, null);
                // Once the material link is part of the key, a pipe that has no material on either
                // side still matches, so no second pipe is created.
                lSource.Manager.DataModel.RelationShips["Pipe_Material"].PartOfKey = true;
                Assert.Equal(State.Complited, Import.Execute(lExchange.ConnectionString, lSource.Manager, new Handler()).State);
                Assert.Single(lSource.Manager.GetObjects("Pipes"));
            }
        }

        [Fact]
        public void ImportRefusesASourceWithoutOrderAndCanBeAborted()
        {
            using (TestDatabase lSource = new TestDatabase())
            using (TestDatabase lTarget = new TestDatabase())
            {
                // A database that was never exported to has no "Order" info, so import stops with
                // State.Error and WrongIEDataSource.
                Results lResults = Import.Execute(lSource.ConnectionString, lTarget.Manager, new Handler());
                Assert.Equal(State.Error, lResults.State);
                Assert.Equal(Resource.WrongIEDataSource, lResults.Error);

                lTarget.NewPipe("P1");
                Export(lTarget, lSource, null);
                // Aborting from the handler ends as Aborted and leaves the target manager
                // unchanged.
                lResults = Import.Execute(lSource.ConnectionString, lTarget.Manager, new Handler { Abort = true });
                Assert.Equal(State.Aborted, lResults.State);
                Assert.False(lTarget.Manager.Changed);
            }
        }
    }
}
