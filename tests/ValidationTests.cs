/*
 * Tests that refused changes throw and leave values and the modification log untouched. It covers
 * attribute bounds, mandatory and unique names, business rules of a pipe and its sections,
 * refusals from the database and from an access controller, and calculated lists that follow
 * changes in their source.
 */
using System;
using Kernel.Data;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Jobs 7 and 11: validation of changes and calculated lists</summary>
    public class ValidationTests
    {
        /// <summary>
        /// Refusing allows reading but refuses every create, change and delete. The reason it gives
        /// ends up in the exception message.
        /// </summary>
        private class Refusing : CustomDataAccessController
        {
            public override bool CanReadObjects(DMObjectList aList) { return true; }
            public override bool CanDeleteObject(DMObject aObject, out string aReason) { aReason = "no delete"; return false; }
            public override bool CanChangeObject(DMObject aObject, out string aReason) { aReason = "no change"; return false; }
            public override bool CanCreateObject(DMObjectList aList, out string aReason) { aReason = "no create"; return false; }
        }

        [Fact]
        public void RefusedChangesLeaveTheValueAndTheLog()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                DMObject lOther = lDatabase.Manager.GetObjects("Pipes").New();
                // The log size is taken here and compared after the refused attempts.
                int lCount = lDatabase.Manager.Modifications.Count;

                Assert.Throws<ObjectValueChangeException>(() => lPipe.SetValue("Name", null));
                // Length must be above 0 and at most 1000: 1000.5 is refused, 1000 is accepted and
                // then undone.
                CheckException lBounds = Assert.Throws<CheckException>(() => lPipe.SetValue("Length", 0.0));
                Assert.Contains(string.Format(Resource.cs_fmt_MoreThan, 0.0), lBounds.Message);
                Assert.Throws<CheckException>(() => lPipe.SetValue("Length", 1000.5));
                lPipe.SetValue("Length", 1000.0);
                lDatabase.Manager.Modifications.Undo();
                // P1 already exists, so the new pipe cannot take that name.
                Assert.Throws<ObjectListUniqueConstraintViolated>(() => lOther.SetValue("Name", "P1"));
                Assert.Throws<ObjectValueChangeException>(() => lPipe.SetValue("TotalLength", 1.0));

                // Refused attempts add nothing to the log. The one accepted change was undone, so
                // the count is back to its start.
                Assert.Equal(lCount, lDatabase.Manager.Modifications.Count);
                Assert.Equal(10.0, lPipe.GetValue("Length"));
                // The new pipe's unset name reads as an empty string, and Check refuses it as
                // null.
                Assert.Equal("", lOther.GetValue("Name"));
                Assert.Throws<ObjectValueIsNullException>(() => lOther.Check());
                lPipe.Check();
                // Creating a second unnamed pipe raises no unique-name exception, and the first
                // one still takes edits.
                lDatabase.Manager.GetObjects("Pipes").New();
                lOther.SetValue("Length", 2.0);
            }
        }

        [Fact]
        public void BusinessRulesOfTheAttributeTheRelationShipAndTheEntity()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                // The sections add up to 4 + 6 = 10, and after asking for 5 the length still reads
                // 10.
                lPipe.SetValue("Length", 5.0);
                Assert.Equal(10.0, lPipe.GetValue("Length"));
                DMObjectList lSections = lPipe.Childs("Pipe_Sections");
                Assert.Equal(string.Empty, lSections.Error);
                // A third section of 3 makes 13 > 10, so the list reports an error and Check on
                // the pipe throws.
                lSections.New().SetValue("Length", 3.0);
                Assert.Equal("The sections of P1 are longer than the pipe", lSections.Error);
                Assert.Throws<ObjectCustomException>(() => lPipe.Check());
                // Correcting the rule sets the pipe's length to the sections' total of 13, after
                // which Check passes.
                CustomBusinessRule.CheckAndCorrect("SectionsFit", lPipe, false);
                Assert.Equal(13.0, lPipe.GetValue("Length"));
                lPipe.Check();
                lDatabase.Manager.Modifications.UndoAll();
                Assert.Equal(10.0, lPipe.GetValue("Length"));
            }
        }

        [Fact]
        public void TheAccessControllerAndTheDatabaseRefuse()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObject lPipe = lDatabase.NewPipe("P1");
                DMObject lMaterial = lManager.GetObjects("Materials").First;
                // The pipe still links to this material, so the database refuses the delete. The
                // message names the MATERIAL_ID column, and nothing changes.
                ObjectDeleteException lRefused = Assert.Throws<ObjectDeleteException>(() => lMaterial.Delete());
                Assert.Contains("MATERIAL_ID", lRefused.Message);
                Assert.Same(lMaterial, lManager.GetObjects("Materials").First);
                Assert.False(lManager.Changed);

                lManager.DataAccessController = new Refusing();
                Assert.Contains("no create", Assert.Throws<ObjectListCustomException>(() => lManager.GetObjects("Pipes").New()).Message);
                Assert.Contains("no change", Assert.Throws<ObjectValueChangeException>(() => lPipe.SetValue("Length", 3.0)).Message);
                // Clearing the link is a change too, and it is refused with DMLinkException.
                Assert.Throws<DMLinkException>(() => lPipe.GetLink("Pipe_Material").Object = null);
                Assert.Contains("no delete", Assert.Throws<ObjectDeleteException>(() => lPipe.Delete()).Message);
                Assert.False(lManager.Changed);
            }
        }

        [Fact]
        public void CalculatedListsAreRecalculatedAfterChanges()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                DMCalcObjectList lSummary = (DMCalcObjectList)lPipe.Childs("Pipe_Summary");
                // The last summary row ends at 4 + 6 = 10.
                Assert.Equal(10.0, lSummary.Last.GetValue("End"));
                // A calculated list accepts neither new items nor edits.
                Assert.Throws<ApplicationException>(() => lSummary.New());
                Assert.Throws<ObjectValueChangeException>(() => lSummary.First.SetValue("End", 1.0));

                lPipe.Childs("Pipe_Sections").New();
                // The list is fetched again after the new section, which has Position 2 and no
                // length yet.
                lSummary = (DMCalcObjectList)lPipe.Childs("Pipe_Summary");
                Assert.Equal("Section 2 has no length", lSummary.Error);
                lPipe.Childs("Pipe_Sections").Last.SetValue("Length", 1.0);
                // A length of 1 moves the last End to 11. The list fetched before the fix now has
                // an empty Error.
                Assert.Equal(11.0, lPipe.Childs("Pipe_Summary").Last.GetValue("End"));
                Assert.Equal(string.Empty, lSummary.Error);
            }
        }
    }
}
