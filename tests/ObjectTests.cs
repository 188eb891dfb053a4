/*
 * Tests reading, changing, saving, undoing and copying DMObjects on a temporary SQLite file. Each
 * test starts from a saved pipe made by NewPipe. Where a test needs to see what reached the file,
 * it opens a second DataManager on that file through TestDatabase.Open. The same DataManager
 * carries the modification log, so Undo, UndoAll and the group calls act on every change made
 * through it.
 */
using System;
using System.Collections.Generic;
using Example;
using Kernel.Data;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Jobs 5, 6, 9, 12 and 14: reading, changing, saving, undoing and copying objects</summary>
    public class ObjectTests
    {
        [Fact]
        public void SavedObjectsAreReadBackWithTheirLinksChildsAndCalculatedValues()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                lDatabase.NewPipe("P1");
                using (DataManager lManager = lDatabase.Open())
                {
                    // The flag is set on the second manager's model before anything is read, and
                    // the saved pipe still loads with its two sections.
                    lManager.DataModel.RelationShips["Pipe_Sections"].MandForEnt1 = true;
                    DMObject lPipe = lManager.GetObjects("Pipes").First;
                    // The list returns instances of the model's Pipe class, not plain DMObjects.
                    Assert.IsType<Pipe>(lPipe);
                    Assert.Equal(2, lPipe.Childs("Pipe_Sections").Count);
                    Assert.Equal(eObjectStatus.Saved, lPipe.Status);
                    Assert.Equal("P1", lPipe.ToString());
                    Assert.Equal("Steel", lPipe.GetAsString("Kind"));
                    Assert.Equal("Steel of P1", lPipe.GetLink("Pipe_Material").Object.ToString());
                    Assert.Equal(new object[] { 4.0, 6.0 }, new[] { lPipe.Childs("Pipe_Sections")[0].GetValue("Length"), lPipe.Childs("Pipe_Sections")[1].GetValue("Length") });
                    // The second section's Position is 1, so positions start at 0.
                    Assert.Equal(1, lPipe.Childs("Pipe_Sections")[1].GetValue("Position"));
                    Assert.Equal(10.0, lPipe.GetValue("TotalLength"));
                    Assert.IsType<PipeSummary>(lPipe.Childs("Pipe_Summary"));
                    // Building a path and resolving it returns the same instance, both for a
                    // top-level pipe and for a child section.
                    Assert.Same(lPipe, DMObject.FindObjectByPath(lManager, DMObject.GetPathToObject(lPipe)));
                    DMObject lSection = lPipe.Childs("Pipe_Sections")[1];
                    Assert.Same(lSection, DMObject.FindObjectByPath(lManager, DMObject.GetPathToObject(lSection)));
                }
            }
        }

        [Fact]
        public void ChangesAreSavedInOneTransactionOrUndone()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObject lPipe = lDatabase.NewPipe("P1");
                // NewPipe ends with a Save, so nothing is pending yet.
                Assert.False(lManager.Changed);
                List<CustomModification> lChanged = new List<CustomModification>(), lUndone = new List<CustomModification>();
                lManager.DataChanged += lChanged.Add;
                lManager.UndoModification += lUndone.Add;

                lPipe.SetValue("Length", 12.0);
                Assert.Equal(eObjectStatus.Changed, lPipe.Status);
                lPipe.SetValue("Name", "P2");
                Assert.Equal(2, lChanged.Count);
                // Undo reverts only the last edit, the rename. The length stays 12, and one
                // UndoModification is raised.
                lManager.Modifications.Undo();
                Assert.Equal("P1", lPipe.GetValue("Name"));
                Assert.Equal(12.0, lPipe.GetValue("Length"));
                Assert.Single(lUndone);
                // UndoAll goes back to the saved state, so the status returns to Saved and Changed
                // to false, not only the values.
                lManager.Modifications.UndoAll();
                Assert.Equal(10.0, lPipe.GetValue("Length"));
                Assert.Equal(eObjectStatus.Saved, lPipe.Status);
                Assert.False(lManager.Changed);
                ((RTFText)lPipe.GetValue("Notes")).SetArray(new byte[] { 65, 0 });
                lPipe.SetValue("Length", 12.0);
                ((RTFText)lPipe.GetValue("Notes")).SetArray(new byte[] { 66, 0 });
                // Only the latest Notes change is undone. Notes keep the first SetArray content,
                // and the length edit between the two changes stays.
                lManager.Modifications.Undo();
                Assert.Equal("A", lPipe.GetValue("Notes").ToString());
                Assert.Equal(12.0, lPipe.GetValue("Length"));
                // Kind is made optional so that null is accepted. The last group's name then
                // contains the resource text for null.
                lManager.DataModel.Entities["Pipe"].Attributes["Kind"].Mandatoty = false;
                lPipe.SetValue("Kind", null);
                Assert.Contains(Resource.cs_Null, lManager.Modifications.GetLastGroupDescriptor().Name);
                lManager.Modifications.UndoAll();

                // The delete and the length change are recorded as one group named "Shorten".
                lManager.ExecuteActionAsGroup(a => { lPipe.Childs("Pipe_Sections").First.Delete(); lPipe.SetValue("Length", 6.0); return null; }, null, "Shorten");
                Assert.Equal("Shorten", lManager.Modifications.GetLastGroupDescriptor().Name);
                DMObject lNew = lManager.GetObjects("Pipes").New();
                lNew.SetValue("Name", "P3");
                // The test expects the creation and the naming of P3 to form the "Add" group, so
                // one Undo removes the new pipe.
                lManager.Modifications.MarkAsGroup(2, "Add");
                Assert.Equal("Add", lManager.Modifications.GetLastGroupDescriptor().Name);
                lManager.Modifications.Undo();
                Assert.Equal(eObjectStatus.Deleted, lNew.Status);
                Assert.Single(lManager.GetObjects("Pipes"));
                lManager.Save();
                Assert.Equal(eObjectStatus.Saved, lPipe.Status);

                // A second manager reads the saved state. Length is 6, and the first section is
                // now the 6 one because the 4 one was deleted.
                using (DataManager lOther = lDatabase.Open())
                {
                    DMObject lRead = lOther.GetObjects("Pipes").First;
                    Assert.Equal(6.0, lRead.GetValue("Length"));
                    Assert.Equal(6.0, lRead.Childs("Pipe_Sections").First.GetValue("Length"));
                    // The sections are cleared before their pipe is deleted. The table counts show
                    // that both deletes reached the file.
                    lRead.Childs("Pipe_Sections").Clear();
                    lRead.Delete();
                    lOther.Save();
                }
                Assert.Equal(0, lDatabase.Count("EX_PIPE"));
                Assert.Equal(0, lDatabase.Count("EX_SECTION"));
            }
        }

        [Fact]
        public void AFailedSaveRollsBackTheFileAndTheStatus()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                lPipe.SetValue("Length", 12.0);
                DMObject lNew = lDatabase.Manager.GetObjects("Materials").New();
                lNew.SetValue("Name", "Copper");
                // The Material entity is pointed at a missing table, so inserting the new material
                // fails inside Save.
                lDatabase.Manager.DataModel.Entities["Material"].TableName = "NO_TABLE";
                Assert.ThrowsAny<Exception>(() => lDatabase.Manager.Save());
                // After the failed Save, both objects keep their unsaved status and the manager
                // still reports changes.
                Assert.Equal(eObjectStatus.Changed, lPipe.Status);
                Assert.Equal(eObjectStatus.New, lNew.Status);
                Assert.True(lDatabase.Manager.Changed);
                // A fresh manager still reads 10, so the pipe's length change was not written
                // either.
                using (DataManager lOther = lDatabase.Open())
                    Assert.Equal(10.0, lOther.GetObjects("Pipes").First.GetValue("Length"));
            }
        }

        [Fact]
        public void IndexSortedListsKeepTheirOrder()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObjectList lSections = lDatabase.NewPipe("P1").Childs("Pipe_Sections");
                DMObject lFirst = lSections.First;
                // The list is ordered by Position, so moving the first section to Position 5 makes
                // it the last. Undo puts it back at the front.
                lFirst.SetValue("Position", 5);
                Assert.Same(lFirst, lSections.Last);
                lDatabase.Manager.Modifications.Undo();
                Assert.Same(lFirst, lSections.First);
                // Undoing a delete also restores the section at its old place.
                lFirst.Delete();
                lDatabase.Manager.Modifications.Undo();
                Assert.Same(lFirst, lSections.First);
                // With positions 0 and 1 taken, a new section gets 2.
                Assert.Equal(2, lSections.New().GetValue("Position"));
            }
        }

        [Fact]
        public void AggregatesOfAList()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObjectList lSections = lDatabase.NewPipe("P1").Childs("Pipe_Sections");
                // The third section has no length. Sum 10, average 5 (10 / 2) and max 6 therefore
                // count only the two sections that have one.
                lSections.New();
                Assert.Equal(10.0, lSections.Sum("Length", true));
                Assert.Equal(5.0, lSections.Avg("Length", true));
                Assert.Equal(6.0, lSections.Max("Length", true));
                Assert.Equal(10.0, lSections.SumDouble("Length", true));
                // The result 4.0 equals the first section's length alone.
                Assert.Equal(4.0, lSections.SumDouble("Length", 0, 0, true));
                // The positions are 0, 1 and 2, which sum to 3.
                Assert.Equal(3, lSections.Sum("Position", true, 0));
                // Each length is weighted by itself: (16 + 36) / 10 = 5.2.
                Assert.Equal((4 * 4 + 6 * 6) / 10.0, Calculator.GetWeightedAverage(lSections, "Length", "Length"));
                lDatabase.Manager.GetObjects("Pipes").New().SetValue("Name", "P");
                // "P1" and "P" exist, so the first free number of the pattern gives "P2".
                Assert.Equal("P2", Calculator.GetUniqueName("P{0}", lDatabase.Manager.GetObjects("Pipes"), "Name"));
            }
        }

        [Fact]
        public void BinaryAttributesAreSavedReadBackAndUndone()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                ((RTFText)lPipe.GetValue("Notes")).Value = "{\\rtf1 text}";
                System.Drawing.Bitmap lBitmap = new System.Drawing.Bitmap(3, 2);
                ((Picture)lPipe.GetValue("Drawing")).Value = lBitmap;
                // Undo reverts only the picture, which becomes null. The notes text set just
                // before stays.
                lDatabase.Manager.Modifications.Undo();
                Assert.Null(((Picture)lPipe.GetValue("Drawing")).Value);
                ((Picture)lPipe.GetValue("Drawing")).Value = lBitmap;
                string lFile = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(lFile, "document");
                ((FileData)lPipe.GetValue("Document")).UploadFile(lFile);
                // The temp file is deleted before Save, yet the read-back content matches, so
                // UploadFile keeps the bytes in the object.
                System.IO.File.Delete(lFile);
                lDatabase.Manager.Save();
                ((RTFText)lPipe.GetValue("Notes")).Value = "other";
                ((RTFText)lPipe.GetValue("Notes")).SetArray(new byte[] { 65, 0 });
                // UndoAll goes back only to the last Save, so the notes return to the saved RTF
                // text.
                lDatabase.Manager.Modifications.UndoAll();
                Assert.Equal("{\\rtf1 text}", lPipe.GetValue("Notes").ToString());
                using (DataManager lOther = lDatabase.Open())
                {
                    DMObject lRead = lOther.GetObjects("Pipes").First;
                    Assert.Equal("{\\rtf1 text}", ((RTFText)lRead.GetValue("Notes")).Value);
                    Assert.Equal(3, ((System.Drawing.Image)((Picture)lRead.GetValue("Drawing")).Value).Width);
                    FileContent lContent = (FileContent)((FileData)lRead.GetValue("Document")).Value;
                    Assert.Equal("document", System.Text.Encoding.ASCII.GetString(lContent.Data));
                }
                // A new pipe has no document, so opening it throws.
                Assert.Throws<ObjectValueIsNullException>(() => ((FileData)lDatabase.Manager.GetObjects("Pipes").New().GetValue("Document")).OpenFile());
            }
        }

        [Fact]
        public void CopiesTakeTheChildsAndRepointLinksBetweenCopies()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                DMObject lCopy = lDatabase.Manager.GetObjects("Pipes").New();
                // With true, the sections are copied too. The material link points at the original
                // material, which is not copied.
                lPipe.CopyTo(lCopy, true);
                Assert.Equal("P1", lCopy.GetValue("Name"));
                Assert.Equal(2, lCopy.Childs("Pipe_Sections").Count);
                Assert.Same(lPipe.GetLink("Pipe_Material").Object, lCopy.GetLink("Pipe_Material").Object);
                lDatabase.Manager.Modifications.UndoAll();

                using (TestDatabase lTarget = new TestDatabase())
                {
                    // Materials are copied first, so that copying the pipes can repoint their
                    // material link to the copied material in the target database.
                    lDatabase.Manager.GetObjects("Materials").CopyTo(lTarget.Manager.GetObjects("Materials"), false);
                    lDatabase.Manager.GetObjects("Pipes").CopyTo(lTarget.Manager.GetObjects("Pipes"), true);
                    DMObject lCopied = lTarget.Manager.GetObjects("Pipes").First;
                    Assert.Equal(10.0, lCopied.GetValue("TotalLength"));
                    Assert.Equal("Steel of P1", lCopied.GetLink("Pipe_Material").Object.ToString());
                    lTarget.Manager.Save();
                    // The copied pipe's two sections are written on Save.
                    Assert.Equal(2, lTarget.Count("EX_SECTION"));
                }
            }
        }
    }
}
