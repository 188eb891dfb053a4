/*
 * Tests for the action registry in CustomAction, the built-in actions and frmActionDialog. Actions
 * are looked up in CustomAction.ActionList by Guid, or by type, and run through
 * CustomAction.Execute with a DataManager and a piece of data. Ui.Run starts the call and hands
 * each form that opens to the handlers given, so a test can click the answers to confirmations and
 * messages. CustomAction.Controller is static and shared by every test, so the one test that sets
 * it restores null in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Kernel.Action;
using Kernel.Data;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Job 16: the registry of actions, the built-in actions and the action dialog</summary>
    public class ActionTests
    {
        /// <summary>
        /// The attribute gives the name that GetActions lists and the Guid under which the second
        /// test fetches this action's instance from ActionList.
        /// </summary>
        [Action("Rename and fail", "{5f0e3c1a-1111-4c1e-9d1e-000000000001}")]
        public class RenameAction : CustomAction
        {
            /// <summary>
            /// The second test sets this field on the instance held in ActionList, not on a new
            /// object, and then runs Execute by type. It relies on Execute using that same
            /// registered instance.
            /// </summary>
            public bool Fail;

            public override bool CanApply(object aData)
            {
                // Only a pipe qualifies, so this action shows up among a pipe's actions but not
                // among the coating list's.
                return aData is Example.Pipe;
            }

            /// <summary>
            /// The name is changed before the throw, so the test can see that a failing run is
            /// rolled back. Returning false makes Execute report false, and the test then finds the
            /// name still "P1", so a false result leaves no change behind either.
            /// </summary>
            protected override bool InternalExecute(DataManager aDataManger, object aData)
            {
                ((DMObject)aData).SetValue("Name", "Renamed");
                if (Fail)
                    throw new ApplicationException("failed");
                return false;
            }
        }

        /// <summary>
        /// Execute adds 1 and Run adds 10, so Runs shows which entry point CalculateAction used: 10
        /// after one call means Run was called with no controller set.
        /// </summary>
        private class Calculation : ICalculate, IProgressProcess
        {
            public int Runs;
            public void Execute() { Runs++; }
            public bool Run(OnProgressEvent aOnProgress) { Runs += 10; return true; }
            public string Description { get { return "Calculation"; } }
        }

        /// <summary>
        /// Counts each process handed to it and forwards it to Run with a null progress callback;
        /// ConfirmToContinue always answers yes.
        /// </summary>
        private class Controller : IActionController
        {
            public int Runs;
            public bool Run(IProgressProcess aProcess) { Runs++; return aProcess.Run(null); }
            public bool ConfirmToContinue(string aMessage) { return true; }
        }

        /// <summary>
        /// The Guid under which ActionList holds the DeleteObjectAction, as the first assertion of
        /// the next test checks.
        /// </summary>
        private static readonly Guid DeleteObject = new Guid("{D64406AD-47B7-4eec-BD3C-C161907E0BE7}");

        [Fact]
        public void TheRegistryFindsTheActionsThatApply()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                Assert.IsType<DeleteObjectAction>(CustomAction.ActionList[DeleteObject]);
                List<string> lNames = CustomAction.GetActions(lPipe).ConvertAll(a => a.Name);
                Assert.Contains(Resource.DeleteObject, lNames);
                Assert.Contains(Resource.CreateCopyOfObject, lNames);
                Assert.Contains("Rename and fail", lNames);
                Assert.DoesNotContain(Resource.ClearList, lNames);
                // ClearList applies to a child list rather than to an object, and the generic
                // child editor is offered there too.
                lNames = CustomAction.GetActions(lPipe.Childs("Pipe_Coating")).ConvertAll(a => a.Name);
                Assert.Contains(Resource.ClearList, lNames);
                Assert.Contains("Add & Edit Child Object", lNames);
                Assert.DoesNotContain(Resource.ShowObjectsListError, lNames);
                // Pipe_Summary is a child list too, yet it is offered no ClearListAction.
                Assert.Empty(CustomAction.GetActions(lPipe.Childs("Pipe_Summary")).FindAll(a => a is ClearListAction));
            }
        }

        [Fact]
        public void ActionsRunOnlyOnDataTheyApplyToAndFailedOnesAreUndone()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObject lPipe = lDatabase.NewPipe("P1");
                // A string is not data the delete action applies to: Execute shows a message,
                // answered with OK, and returns false.
                Assert.False(Ui.Run(() => CustomAction.Execute(DeleteObject, lManager, "text", false), Ui.Click("OK")));
                // Answering No to the confirmation returns false and leaves the pipe in place.
                Assert.False(Ui.Run(() => CustomAction.Execute(DeleteObject, lManager, lPipe, false), Ui.Click("No")));
                Assert.False(lPipe.Deleted);

                Assert.False(CustomAction.Execute(typeof(RenameAction), lManager, lPipe, false));
                Assert.Equal("P1", lPipe.GetValue("Name"));
                ((RenameAction)CustomAction.ActionList[new Guid("{5f0e3c1a-1111-4c1e-9d1e-000000000001}")]).Fail = true;
                // Execute wraps the action's exception in a new ApplicationException that carries
                // the original as InnerException. The rename done before the throw is undone, and
                // the manager stays unchanged.
                ApplicationException lFailed = Assert.Throws<ApplicationException>(() => CustomAction.Execute(typeof(RenameAction), lManager, lPipe, false));
                Assert.Equal("failed", lFailed.InnerException.Message);
                Assert.Equal("P1", lPipe.GetValue("Name"));
                Assert.False(lManager.Changed);

                // With Yes the pipe is deleted, and the undo group is named after the action.
                Assert.True(Ui.Run(() => CustomAction.Execute(DeleteObject, lManager, lPipe, false), Ui.Click("Yes")));
                Assert.True(lPipe.Deleted);
                Assert.Equal(Resource.DeleteObject, lManager.Modifications.GetLastGroupDescriptor().Name);
            }
        }

        [Fact]
        public void BuiltInActionsCopyClearCalculateAndShowErrors()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObject lPipe = lDatabase.NewPipe("P1");
                // The copy's name is built in two passes: first the source name "P1" is put into
                // Copy_of_Object, then a counter that is empty for the first copy and 1 for the
                // second.
                Assert.True(CustomAction.Execute(typeof(CloneObjectAction), lManager, lPipe, false));
                DMObject lCopy = lManager.GetObjects("Pipes").Last;
                Assert.Equal(string.Format(string.Format(Resource.Copy_of_Object, "P1"), ""), lCopy.GetValue("Name"));
                // The copy brings along the pipe's two sections.
                Assert.Equal(2, lCopy.Childs("Pipe_Sections").Count);
                Assert.True(CustomAction.Execute(typeof(CloneObjectAction), lManager, lPipe, false));
                Assert.Equal(string.Format(string.Format(Resource.Copy_of_Object, "P1"), 1), lManager.GetObjects("Pipes").Last.GetValue("Name"));

                // Clearing a list asks for confirmation first; after Yes the copy has no sections
                // left.
                Assert.True(Ui.Run(() => CustomAction.Execute(typeof(ClearListAction), lManager, lCopy.Childs("Pipe_Sections"), false), Ui.Click("Yes")));
                Assert.Equal(0, lCopy.Childs("Pipe_Sections").Count);

                Calculation lCalculation = new Calculation();
                // With no controller set, CalculateAction calls Run itself, so Runs goes from 0 to
                // 10.
                Assert.True(CustomAction.Execute(typeof(CalculateAction), lManager, lCalculation, false));
                Assert.Equal(10, lCalculation.Runs);
                CustomAction.Controller = new Controller();
                try
                {
                    // With a controller set, the process goes through Controller.Run once, and
                    // that in turn calls Calculation.Run.
                    Assert.True(CustomAction.Execute(typeof(CalculateAction), lManager, lCalculation, false));
                    Assert.Equal(1, ((Controller)CustomAction.Controller).Runs);
                }
                finally
                {
                    // Reset even when an assertion fails, because the static controller would
                    // otherwise reach every later test.
                    CustomAction.Controller = null;
                }

                // A new section is added without a length, so the summary list reports an error
                // for it, and ShowCalcListErrorAction shows that error in a message closed with
                // OK.
                lPipe.Childs("Pipe_Sections").New();
                DMObjectList lSummary = lPipe.Childs("Pipe_Summary");
                Assert.Equal("Section 2 has no length", lSummary.Error);
                Assert.True(Ui.Run(() => CustomAction.Execute(typeof(ShowCalcListErrorAction), lManager, lSummary, false), Ui.Click("OK")));
            }
        }

        [Fact]
        public void TheChildEditorKeepsTheDialogOpenWhileTheChildIsInvalid()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObjectList lCoating = lDatabase.NewPipe("P1").Childs("Pipe_Coating");
                Form lDialog = null;
                bool lShown = false;
                // The handlers answer the forms in turn. The first OK, given with the coating name
                // still empty, does not close the dialog, and the second handler clicks OK on the
                // message that follows. The third handler fills in the name and confirms.
                Assert.True(Ui.Run(() => CustomAction.Execute(new Guid("{e95fefa2-569a-36fe-ae08-9a49a0f30438}"), lManager, lCoating, false),
                    f => { lDialog = f; lShown = Ui.Find<CoatingForm>(f, c => true).Visible; Ui.Click("OK")(f); },
                    Ui.Click("OK"),
                    f => { Ui.Find<TextBox>(f, t => t.Name == "attr_Coating_Name").Text = "Paint"; Ui.Click("OK")(f); }));
                Assert.IsType<frmActionDialog>(lDialog);
                Assert.True(lShown);
                Assert.Equal("Paint", lCoating.First.GetValue("Name"));
                // After saving, exactly one coating row is in the table.
                lManager.Save();
                Assert.Equal(1, lDatabase.Count("EX_COATING"));
            }
        }

        [Fact]
        public void TheActionDialogShowsTheButtonsAndRemembersItsPlace()
        {
            UserControl lControl = new UserControl { Size = new Size(300, 120) };
            int lAsked = 0;
            // The callback returns false on its first call and true on its second. Clicking Yes
            // counts 1 and is refused, so the dialog stays open; clicking No counts 2 and closes
            // the dialog with No.
            Assert.Equal(ActionDialogResult.No, Ui.Run(() => frmActionDialog.Execute("Question", b => ++lAsked > 1, ActionDialogButton.YesNo, lControl),
                f =>
                {
                    // With YesNo the OK button is not among the visible buttons.
                    Assert.Null(Ui.Find<Button>(f, b => b.Visible && b.Text == "OK"));
                    f.Location = new Point(17, 23);
                    Ui.Click("Yes")(f);
                    Ui.Click("No")(f);
                }));
            Assert.Equal(2, lAsked);
            Point lPlace = Point.Empty;
            // The next dialog, even with a null callback and another control, opens at the place
            // the last one was moved to, (17, 23).
            Assert.Equal(ActionDialogResult.OK, Ui.Run(() => frmActionDialog.Execute("Again", null, ActionDialogButton.OK, new UserControl()),
                f => { lPlace = f.Location; Ui.Click("OK")(f); }));
            Assert.Equal(new Point(17, 23), lPlace);
        }
    }
}
