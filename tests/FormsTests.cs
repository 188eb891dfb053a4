/*
 * Tests the forms layer against a fresh TestDatabase per test. The first test drives the
 * connection dialog with Ui.Run steps. The second binds a PipeForm with its nested coating editor
 * to a pipe and follows edits, undo and read-only changes. The third binds DataGridViews to a
 * DMObjectList both directly and through HandlerBindingSource.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Kernel.Action;
using Kernel.Data;
using Kernel.Edit;
using SqliteDS;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Jobs 3, 13 and 17: the connection dialog, data binding and editor forms</summary>
    public class FormsTests
    {
        [Fact]
        public void TheConnectionDialogConnectsOrCancelsAfterThreeFailures()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = new DataManager();
                lManager.SetDataSource(typeof(SqliteProvider));
                // The folder does not exist, so every connect attempt from the dialog fails.
                lManager.DataSource.ConnectionString = "Data Source=/no/such/folder/x.db";
                string lShown = null;
                // The ?? keeps only the first round's text. That text is compared with the Data
                // Source path in the next assertions.
                Action<Form> lOk = f => { lShown = lShown ?? Ui.Find<TextBox>(f, t => true).Text; Ui.Click("OK")(f); };
                Action<Form> lError = Ui.Click("OK");
                // The six steps alternate the dialog and the error form three times. Execute is
                // expected to return false after the third failed OK.
                Assert.False(Ui.Run(() => frmDBConnection.Execute(lManager.DataSource), lOk, lError, lOk, lError, lOk, lError));
                Assert.Equal("/no/such/folder/x.db", lShown);
                Assert.False(lManager.DataSource.Connected);

                Assert.True(Ui.Run(() => frmDBConnection.Execute(lManager.DataSource), f =>
                {
                    Ui.Find<TextBox>(f, t => true).Text = lDatabase.File;
                    // The private KeyDown handler is called through reflection with Enter. The
                    // test expects it to connect just as OK does, once the box holds the real
                    // file.
                    f.GetType().GetMethod("frmDBConnection_KeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(f, new object[] { f, new KeyEventArgs(Keys.Enter) });
                }));
                Assert.True(lManager.DataSource.Connected);
                Assert.Equal(lDatabase.File, ((SqliteProvider)lManager.DataSource).FileName);
                // This manager is not TestDatabase.Manager, so the test disposes it itself.
                lManager.Dispose();
            }
        }

        [Fact]
        public void AnEditorFormShowsItsObjectAndRefreshesAfterChangesAndUndo()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            using (Form lHost = new Form())
            {
                DMObject lPipe = lDatabase.NewPipe("P1");
                lHost.Show();
                CustomForm lForm = CustomForm.GetInstance(lHost, lDatabase.Manager, typeof(PipeForm));
                // A second GetInstance call for the same host, manager and type returns the same
                // form.
                Assert.Same(lForm, CustomForm.GetInstance(lHost, lDatabase.Manager, typeof(PipeForm)));
                lForm.Object = lPipe;
                TextBox lName = (TextBox)lForm.Controls["attr_Pipe_Name"];
                CustomForm lCoating = (CustomForm)lForm.Controls["rshp_Pipe_Coating"];
                Assert.True(lCoating.Visible);
                // The coating is created after the form was bound. The nested editor must still
                // pick it up.
                lPipe.Childs("Pipe_Coating").New().SetValue("Name", "Paint");
                // DoEvents lets queued UI messages run before the texts are read.
                Application.DoEvents();
                Assert.Equal("P1", lName.Text);
                // NewPipe made two sections, so PipeForm's function value is 2.
                Assert.Equal("2", lForm.Controls["func_Sections"].Text);
                Assert.Same(lPipe.Childs("Pipe_Coating").First, lCoating.Object);
                Assert.Equal("Paint", lCoating.Controls["attr_Coating_Name"].Text);

                // Typing in the box writes to the object at once, without DoEvents.
                lName.Text = "P2";
                Assert.Equal("P2", lPipe.GetValue("Name"));
                lPipe.Childs("Pipe_Sections").New();
                lPipe.Childs("Pipe_Coating").First.SetValue("Name", "Zinc");
                Application.DoEvents();
                Assert.Equal("3", lForm.Controls["func_Sections"].Text);
                Assert.Equal("Zinc", lCoating.Controls["attr_Coating_Name"].Text);
                // Undo updates the nested editor's text without DoEvents.
                lDatabase.Manager.Modifications.Undo();
                Assert.Equal("Paint", lCoating.Controls["attr_Coating_Name"].Text);
                // The coating was created after NewPipe's save, so UndoAll removes it, and the
                // nested editor ends with no object.
                lDatabase.Manager.Modifications.UndoAll();
                Application.DoEvents();
                Assert.Null(lCoating.Object);
                CustomModification lRename = null;
                lDatabase.Manager.DataChanged += m => lRename = m;
                lPipe.SetValue("Name", "P3");
                // The pipe form claims the rename because its name box matches it through
                // IsMakedBy. The coating editor has no control bound to the pipe's Name.
                Assert.True(lForm.FindModificationPlace(lRename));
                Assert.False(((CustomForm)lCoating).FindModificationPlace(lRename));

                lForm.ReadOnly = true;
                Assert.True(lName.ReadOnly);
                // The object is unbound and rebound while read-only, and clearing ReadOnly
                // afterwards still reaches the name box.
                lForm.Object = null;
                lForm.Object = lPipe;
                lForm.ReadOnly = false;
                Assert.False(lName.ReadOnly);
                Assert.Equal(typeof(CoatingForm), EditorForEntity.GetEditor("Coating"));
                Assert.Equal(typeof(CoatingForm), EditorForRelations.GetEditor("Pipe_Coating"));
                // PipeForm carries no EditorForEntity attribute, so no editor is registered for
                // Pipe.
                Assert.Null(EditorForEntity.GetEditor("Pipe"));
            }
        }

        [Fact]
        public void AListIsTheDataSourceOfAGrid()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            using (Form lHost = new Form())
            {
                // The list is taken before NewPipe adds P1, yet both grids show P1 in their first
                // row.
                DMObjectList lPipes = lDatabase.Manager.GetObjects("Pipes");
                lDatabase.NewPipe("P1");
                DataGridView lGrid = new DataGridView { Parent = lHost, DataSource = lPipes };
                HandlerBindingSource lSource = new HandlerBindingSource { DataSource = lPipes };
                DataGridView lBound = new DataGridView { Parent = lHost, DataSource = lSource };
                lHost.Show();
                Application.DoEvents();
                foreach (DataGridView lView in new[] { lGrid, lBound })
                {
                    Assert.Equal(typeof(double), lView.Columns["Length"].ValueType);
                    Assert.Equal("Steel", lView.Rows[0].Cells["Kind"].FormattedValue);
                }
                lGrid.Rows[0].Cells["Length"].Value = 15.0;
                Assert.Equal(15.0, lPipes.First.GetValue("Length"));
                // A negative length is rejected with an exception, and the stored 15 is kept.
                Assert.ThrowsAny<Exception>(() => lGrid.Rows[0].Cells["Length"].Value = -1.0);
                Assert.Equal(15.0, lPipes.First.GetValue("Length"));
                // AddNew on the binding source appends the new object to the list itself.
                object lNew = lSource.AddNew();
                Assert.Same(lPipes.Last, lNew);
                Assert.Equal(2, lPipes.Count);
                // The bound grid shows 3 rows: the 2 objects plus the row DataGridView keeps for
                // entering new items.
                Assert.Equal(3, lBound.Rows.Count);
            }
        }
    }
}
