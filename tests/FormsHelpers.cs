/*
 * Drives modal WinForms dialogs from tests and defines the editor forms the form tests bind to.
 * Ui.Run shows a dialog through aShow. While that call blocks, a 50 ms timer hands queued steps to
 * the newest visible modal form. Click and Find build those steps by searching the control tree
 * for a button. TextHandler ties a TextBox either to an attribute of the bound object or to the
 * owner form's function value. PipeForm and CoatingForm lay out controls whose names the tests
 * look up.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Kernel.Data;
using Kernel.Edit;

namespace Kernel.Tests
{
    /// <summary>Answers modal forms: each step runs on the newest open form once it differs from the last one</summary>
    public static class Ui
    {
        /// <summary>
        /// The timer ticks from the message loop that the modal aShow call runs, so steps are
        /// handed out while aShow blocks. Steps left in the queue when aShow returns are dropped.
        /// </summary>
        public static T Run<T>(Func<T> aShow, params Action<Form>[] aSteps)
        {
            Queue<Action<Form>> lSteps = new Queue<Action<Form>>(aSteps);
            Form lLast = null;
            Timer lTimer = new Timer { Interval = 50 };
            lTimer.Tick += (s, e) =>
            {
                Form lTop = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
                // A form gets only one step while it stays newest. It becomes eligible again only
                // after another form has taken a step. Non-modal or hidden forms are passed over
                // until the next tick.
                if (lSteps.Count == 0 || lTop == null || lTop == lLast || !lTop.Visible || !lTop.Modal)
                    return;
                lLast = lTop;
                Action<Form> lStep = lSteps.Dequeue();
                // Posting the step with BeginInvoke lets this tick return before the step runs.
                // That matters when the step clicks a button that opens a further modal form.
                lTop.BeginInvoke((MethodInvoker)delegate { lStep(lTop); });
            };
            lTimer.Start();
            try
            {
                return aShow();
            }
            finally
            {
                // Disposing stops the timer whether aShow returns or throws.
                lTimer.Dispose();
            }
        }

        /// <summary>A step clicking the button with that text</summary>
        public static Action<Form> Click(string aText)
        {
            // Removing "&" lets "OK" match a caption written with a mnemonic such as "&OK". If no
            // visible button matches, Find returns null and PerformClick throws
            // NullReferenceException.
            return f => Find<Button>(f, c => c.Visible && c.Text.Replace("&", "") == aText).PerformClick();
        }

        /// <summary>
        /// The search is depth-first and pre-order: each control is tested before its children, and
        /// the first match is returned. aParent itself is never tested.
        /// </summary>
        public static T Find<T>(Control aParent, Predicate<T> aMatch) where T : Control
        {
            foreach (Control lControl in aParent.Controls)
            {
                if (lControl is T && aMatch((T)lControl))
                    return (T)lControl;
                T lFound = Find(lControl, aMatch);
                if (lFound != null)
                    return lFound;
            }
            return null;
        }
    }

    /// <summary>The program's handler of text boxes: an attribute's text or a function's value</summary>
    [HandlerForComponent(typeof(TextBox), typeof(TextHandler))]
    public class TextHandler : CustomHandler
    {
        public TextHandler(Control aControl, CustomForm aOwner) : base(aControl, aOwner)
        {
        }

        public TextBox Box { get { return (TextBox)Control; } }

        /// <summary>
        /// Unsubscribing first keeps a single subscription if this method runs more than once.
        /// </summary>
        protected override void InitializeComponent()
        {
            Box.TextChanged -= ControlChanged;
            Box.TextChanged += ControlChanged;
        }

        protected override void InternalObjectToControl()
        {
            // For PipeForm's function box this is the section count turned into text, for example
            // 2 becomes "2".
            Box.Text = HandlerType == eHandlerType.Function ? Owner.GetFunctionValue(Code, Object).ToString() : Object.GetAsString(Code);
        }

        protected override void ControlToObject()
        {
            // Function boxes are display-only, and nothing is written while no object is bound.
            if (HandlerType == eHandlerType.Attribute && Object != null)
                Object.SetValue(Code, Box.Text);
        }

        public override void RefreshData()
        {
            base.RefreshData();
            ObjectToControl();
        }

        protected override void InternalClearControl()
        {
            Box.Text = string.Empty;
        }

        protected override bool InternalGetReadOnly()
        {
            return Box.ReadOnly;
        }

        protected override void InternalSetReadOnly(bool aValue)
        {
            Box.ReadOnly = aValue;
        }

        public override bool IsMakedBy(CustomModification aModification)
        {
            // A modification belongs to this box only when it is a ValueChanged on this handler's
            // Attribute and on this handler's Object.
            return aModification is ValueChanged && ((ValueChanged)aModification).Desciptor == Attribute && aModification.Object == Object;
        }
    }

    /// <summary>The editor of a coating</summary>
    [EditorForEntity("Coating", typeof(CoatingForm))]
    [EditorForRelations(new[] { "Pipe_Coating" }, typeof(CoatingForm))]
    public class CoatingForm : CustomForm
    {
        public CoatingForm()
        {
            Controls.Add(new TextBox { Name = "attr_Coating_Name" });
        }
    }

    /// <summary>The editor of a pipe: its name, the count of its sections and its coating</summary>
    public class PipeForm : CustomForm
    {
        public PipeForm()
        {
            Controls.Add(new TextBox { Name = "attr_Pipe_Name" });
            Controls.Add(new TextBox { Name = "func_Sections" });
            Controls.Add(new CoatingForm { Name = "rshp_Pipe_Coating" });
        }

        public override object GetFunctionValue(string aCode, DMObject aObject)
        {
            // aCode is ignored, so every function code yields the count of Pipe_Sections childs.
            return aObject.Childs("Pipe_Sections").Count;
        }
    }
}
