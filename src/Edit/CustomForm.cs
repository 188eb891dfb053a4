/*
 * Shows one DMObject in a UserControl by giving each named child control a handler, cached in a
 * dictionary keyed by control name. GetInstance creates the form and sets DataManager, which
 * subscribes the form to the manager's unit-system, data-changed and undo events. ActivateForm
 * then builds the handlers and disables them, and setting Object loads the object's data into
 * every handler while redraw is frozen. Manager changes are batched: DataChanged queues one
 * WM_Refresh through BeginInvoke, and its handling reruns RefreshData only if the manager's
 * LastModification has moved past the last refresh. The readingObject flag is raised while data is
 * being loaded and is exposed through ReadingObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Kernel.Data;
using Kernel.Description;


namespace Kernel.Edit
{
  public class CustomForm : UserControl
  {
    /// <summary>
    /// Redraw is switched off before InitializeComponent so the layout is not painted while it is
    /// built; reading Handle inside SetRadraw creates the window handle at this point.
    /// OnVisibleChanged switches redraw back on.
    /// </summary>
    public CustomForm()
    {
      Visible = false;
      FreezeControls();
      InitializeComponent();

      DoubleBuffered = true;
      BackColor = System.Drawing.Color.Transparent;
    }

    private DMObject fObject;
    private DataManager fDataManager;
    /// <summary>
    /// Holds DataManager.LastModification as it was at the end of the last RefreshData that had an
    /// object; AutoRefreshData compares against it to skip work when nothing has changed since.
    /// </summary>
    private int lastRefreshTime = 0;
    private bool readingObject;
    /// <summary>
    /// Set when DataChanged arrives while the form is hidden; CustomForm_VisibleChanged consumes it
    /// to run a single RefreshData when the form is shown.
    /// </summary>
    private bool refreshOnMakeVisible;
    private bool autoRefresh = true;
    /// <summary>
    /// Set when a modification touches the current unit system; the next auto refresh then takes
    /// the full Refresh path, which re-initialises the handlers, instead of RefreshData.
    /// </summary>
    private bool usChanged;
    private bool FReadOnly;
    /// <summary>
    /// Keyed by Control.Name, so two child controls with the same name, even in different
    /// containers, share the handler created for the first one.
    /// </summary>
    private Dictionary<string, CustomHandler> fHandlers = new Dictionary<string, CustomHandler>();

    public Dictionary<string,CustomHandler> Handlers
    {
      get { return fHandlers; }
    }

    public bool ReadingObject
    {
      get { return readingObject; }
    }

    #region Methods
    /// <summary>
    /// Both shorter overloads pass aClearControls = true; the overload without a dock style docks
    /// the form with Fill.
    /// </summary>
    public static CustomForm GetInstance(Control aContainer, DataManager aDataManager, Type aType, DockStyle aDockStyle)
    {
      return GetInstance(aContainer, aDataManager, aType, true, aDockStyle);
    }

    public static CustomForm GetInstance(Control aContainer, DataManager aDataManager, Type aType)
    {
      return GetInstance(aContainer, aDataManager, aType, true, DockStyle.Fill);
    }

    /// <summary>
    /// With aClearControls the container holds a single form. An existing first control of exactly
    /// aType is returned as it is, without being given the new DataManager; anything else is
    /// disposed and replaced. For example, if the container holds a FormA and aType is FormB, the
    /// FormA is disposed and a new FormB is created and returned. Without aClearControls a new form
    /// is always added beside the existing controls.
    /// </summary>
    public static CustomForm GetInstance(Control aContainer, DataManager aDataManager, Type aType, bool aClearControls, DockStyle aDockStyle)
    {
      if (aClearControls)
      {
        if ((aContainer.Controls.Count > 0) && (!aContainer.Controls[0].GetType().Equals(aType)))
        {
          // Disposal iterates over a copy because disposing a child removes it from
          // aContainer.Controls, which would break enumeration of the live collection.
          foreach (Control lControl in new System.Collections.ArrayList(aContainer.Controls))
            lControl.Dispose();
          aContainer.Controls.Clear();
        }

        if (aContainer.Controls.Count == 0)
        {
          // aType must derive from CustomForm and have a parameterless constructor; otherwise
          // CreateInstance or the cast throws.
          CustomForm lControl = (CustomForm)Activator.CreateInstance(aType);
          lControl.Visible = false;

          // DataManager must be set before ActivateForm, because every handler built by
          // InitializeHandlers reads Owner.DataManager.DataModel in its constructor.
          lControl.DataManager = aDataManager;
          lControl.PlaceToContainer(aContainer, aDockStyle);
          lControl.ActivateForm();
          lControl.Show();
        }

        return (CustomForm)aContainer.Controls[0];
      }
      else
      {
        CustomForm lControl = (CustomForm)Activator.CreateInstance(aType);
        lControl.DataManager = aDataManager;
        lControl.PlaceToContainer(aContainer, aDockStyle);
        lControl.ActivateForm();
        lControl.Show();

        return lControl;
      }
    }

    /// <summary>
    /// Creates a form with no parent, bound to aObject's manager, and loads the object immediately;
    /// placing the form is left to the caller.
    /// </summary>
    public static CustomForm GetInstance(Type aType, DMObject aObject)
    {
      CustomForm lControl = Activator.CreateInstance(aType) as CustomForm;
      lControl.DataManager = aObject.DataManager;
      lControl.ActivateForm();
      lControl.Object = aObject;
      return lControl;
    }

    /// <summary>
    /// A unit change alters what is displayed, so the form re-initialises its handlers through
    /// Refresh rather than only re-reading values.
    /// </summary>
    private void UnitSystemChanged(object sender, EventArgs e)
    {
      Refresh();
    }

    /// <summary>
    /// Runs when WM_Refresh is handled. It does nothing while a read is in progress, while
    /// AutoRefresh is off, or when LastModification has not advanced. For example, with
    /// lastRefreshTime 5 and LastModification 5 nothing happens; at 6 the form refreshes. A pending
    /// unit-system change selects the full Refresh and clears the flag.
    /// </summary>
    protected virtual void AutoRefreshData()
    {
      if ((!readingObject) && (AutoRefresh) && (DataManager != null) && (lastRefreshTime < DataManager.LastModification))
      {
        if (usChanged)
        {
          Refresh();
          usChanged = false;
        }
        else
          RefreshData();
      }
    }

    protected virtual void ClearControls()
    {
      foreach (CustomHandler handler in fHandlers.Values)
        handler.ClearControl();
    }

    #region ReadObject
    /// <summary>
    /// readingObject stays true across all handlers and AfterReadObject, and the finally block
    /// resets it even if a handler throws. Read-only is re-applied after each handler loads, but
    /// only while the form is read-only.
    /// </summary>
    protected void ReadObject()
    {
      readingObject = true;
      try
      {
        foreach (CustomHandler handler in fHandlers.Values)
        {
          handler.ObjectToControl();
          if (ReadOnly)
            handler.SetReadOnly(ReadOnly);
        }

        AfterReadObject();
      }
      finally
      {
        readingObject = false;
      }
    }
    #endregion


    /// <summary>
    /// Unlike ReadObject, this touches only data-bound handlers (HandlerType not None), and each is
    /// enabled exactly when its own resolved object is non-null. With no form object nothing runs
    /// and lastRefreshTime stays unchanged, so the next AutoRefreshData check still passes.
    /// </summary>
    public void RefreshData()
    {
      readingObject = true;
      try
      {
        if (Object != null)
        {
          foreach (CustomHandler handler in fHandlers.Values)
            if (handler.HandlerType != eHandlerType.None)
            {
              if (handler.Object == null)
                handler.ClearControl();
              else
                handler.RefreshData();

              handler.Control.Enabled = handler.Object != null;
            }
          AfterReadObject();
          lastRefreshTime = DataManager.LastModification;
        }
      }
      finally
      {
        readingObject = false;
      }
    }

    public event EventHandler OnAfterReadObject;

    /// <summary>
    /// Raised after every ReadObject, and after every RefreshData that found an object.
    /// </summary>
    protected virtual void AfterReadObject()
    {
      if (OnAfterReadObject != null)
        OnAfterReadObject(this, new EventArgs());
    }

    protected virtual void AfterInitializeHandlers()
    {
    }

    /// <summary>
    /// Walks the control tree depth-first and creates or reuses a handler for every child. A nested
    /// CustomForm receives this form's DataManager before its handler initialises it. The walk does
    /// not descend into nested forms, because the CustomFormHandler's InitializeComponent
    /// initialises their subtree. AfterInitializeHandlers fires only at the top-level call.
    /// </summary>
    protected internal void InitializeHandlers(Control aControl)
    {
      foreach (Control lControl in aControl.Controls)
      {
        CustomHandler lHandler = GetHandler(lControl);
        if (lHandler is CustomFormHandler)
          (lHandler.Control as CustomForm).DataManager = DataManager;

        if (lHandler != null)
          lHandler.InitializeComponent();

        if (!(lHandler is CustomFormHandler))
          InitializeHandlers(lControl);
      }

      if (aControl == this)
        AfterInitializeHandlers();
    }

    /// <summary>
    /// Redraw switched off by the constructor or by FreezeControls is switched back on whenever the
    /// form becomes visible.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (this.Visible)
        UnFreezeControls();
    }

    protected virtual void CustomSetEnableControls(bool aValue, Control aControl)
    { }

    /// <summary>
    /// A nested form is enabled only when aValue is true and the form has an object. Data-bound
    /// controls take aValue directly. Any other control is passed to CustomSetEnableControls so
    /// that a subclass can decide.
    /// </summary>
    internal void SetEnableHandler(CustomHandler aHandler, bool aValue)
    {
      if (aHandler.Control is CustomForm)
        (aHandler.Control as CustomForm).SetEnableControls(aValue && (aHandler.Control as CustomForm).Object != null);
      else
        if (aHandler.HandlerType != eHandlerType.None)
        {
          aHandler.Control.Enabled = aValue;
        }
        else
          CustomSetEnableControls(aValue, aHandler.Control);
    }

    protected void SetEnableControls(bool aValue)
    {
      foreach (CustomHandler handler in fHandlers.Values)
        SetEnableHandler(handler, aValue);
    }

    /// <summary>
    /// The form unsubscribes from the manager before its handlers are disposed, so manager events
    /// no longer reach this form once it is torn down.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (fDataManager != null)
      {
        fDataManager.UnitSystemChanged -= UnitSystemChanged;
        fDataManager.DataChanged -= DataChanged;
        fDataManager.UndoModification -= UndoModification;
      }
      foreach (var handler in fHandlers.Values)
        handler.Dispose();

      fHandlers.Clear();
      fObject = null;
      fDataManager = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Subclasses can override this to map a control to another handler class; the default looks up
    /// HandlerForComponent registrations along the control's type hierarchy.
    /// </summary>
    protected virtual Type GetHandlerType(Control aControl)
    {
      return HandlerForComponent.GetHandlerType(aControl.GetType());
    }

    /// <summary>
    /// The handler class must have a (Control, CustomForm) constructor. Building a handler connects
    /// it to the data model at once, so DataManager must already be set.
    /// </summary>
    public CustomHandler GetHandler(Control aControl)
    {
      CustomHandler result;
      if (!fHandlers.TryGetValue(aControl.Name, out result))
      {
        result = (CustomHandler)Activator.CreateInstance(
          GetHandlerType(aControl), new object[] { aControl, this });
        fHandlers.Add(aControl.Name, result);
      }
      return result;
    }

    /// <summary>
    /// Handlers are reused by name, but InitializeHandlers runs their InitializeComponent again
    /// before the data is reloaded.
    /// </summary>
    public override void Refresh()
    {
      InitializeHandlers(this);
      RefreshData();
      base.Refresh();
    }

    /// <summary>
    /// The setter freezes redraw, drops and clears the old object, stores the new one, enables or
    /// disables every handler, loads the object and then unfreezes. fObject is nulled before
    /// ClearControls so that handlers resolving Object while clearing see null. Assigning the
    /// current object again does nothing, except that assigning null again still unfreezes.
    /// </summary>
    public DMObject Object
    {
      set
      {
        if (fObject != value)
        {
          FreezeControls();
          if (fObject != null)
          {
            fObject = null;
            ClearControls();
          }
          fObject = value;
          SetEnableControls(Object != null);
          if (fObject != null)
            ReadObject();
          UnFreezeControls();
        }
        else
          if (value == null)
            UnFreezeControls();
      }
      get
      {
        return fObject;
      }
    }

    /// <summary>
    /// Must run after DataManager is set. It leaves every handler disabled until an object is
    /// assigned.
    /// </summary>
    public void ActivateForm()
    {
      InitializeHandlers(this);
      SetEnableControls(false);
    }

    /// <summary>
    /// The three event handlers are removed from the old manager before being added to the new one.
    /// As a result, assigning the same manager twice still leaves one subscription.
    /// </summary>
    public DataManager DataManager
    {
      get
      {
        return fDataManager;
      }
      set
      {
        if (fDataManager != null)
        {
          fDataManager.UnitSystemChanged -= UnitSystemChanged;
          fDataManager.DataChanged -= DataChanged;
          fDataManager.UndoModification -= UndoModification;
        }
        fDataManager = value;
        if (fDataManager != null)
        {
          fDataManager.UnitSystemChanged += UnitSystemChanged;
          fDataManager.DataChanged += DataChanged;
          fDataManager.UndoModification += UndoModification;
        }
      }
    }

    /// <summary>
    /// A hidden form only records that a refresh is owed. A visible form flags edits to a
    /// DomainInUS owned by the current unit system and queues at most one refresh: postProcessed
    /// stays false until WM_Refresh is handled, so a burst of modifications produces a single
    /// BeginInvoke.
    /// </summary>
    protected virtual void DataChanged(Kernel.Data.CustomModification aModification)
    {
      if (Visible)
      {
        if ((aModification.Object is DomainInUS) &&
          (aModification.Object.Owner == DataManager.UnitSystem))
            usChanged = true;

        if (postProcessed)
        {
          BeginInvoke((MethodInvoker)delegate
            {
              Message lMessage = Message.Create(Handle, WM_Refresh, IntPtr.Zero, IntPtr.Zero);
              WndProc(ref lMessage);
            });
          postProcessed = false;
        }
      }
      else
        refreshOnMakeVisible = true;
    }
    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    public static extern int PostMessage(int hWnd, uint Msg, long wParam, long lParam);

    protected const int WM_Refresh = 0x0400 + 0xA; // WM_USER + 0xA, apart from the system's messages
    protected const int WM_SETREDRAW = 0x000B;

    /// <summary>
    /// True when no refresh is queued; DataChanged clears it, and WndProc sets it again after
    /// AutoRefreshData.
    /// </summary>
    private bool postProcessed = true;
    /// <summary>
    /// WM_Refresh is consumed here and is not passed to the base window procedure.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WM_Refresh)
      {
        AutoRefreshData();
        postProcessed = true;
      }
      else
        base.WndProc(ref m);
    }

    /// <summary>
    /// Acts only while an object is shown. Undoing the creation of the shown object detaches it.
    /// Otherwise, only a modification that begins a group triggers an immediate AutoRefreshData,
    /// after which the handlers are asked through FindModificationPlace whether one of them shows
    /// the changed data.
    /// </summary>
    protected virtual void UndoModification(CustomModification aModification)
    {
      if (Object == null || DataManager == null)
        return;

      if (aModification.Object.Owner == DataManager.UnitSystem)
        usChanged = true;
      
      if (aModification is ObjectCreated && aModification.Object == Object)
        Object = null;
      else
        if (aModification.BeginGroup)
        {
          AutoRefreshData();
          if (Object != null)
            FindModificationPlace(aModification);
        }
    }

    public void PlaceToContainer(Control aContainer, DockStyle aDS)
    {
      Parent = aContainer;
      Dock = aDS;
      //эта часть кода предназначена для установки формы в середину компонента контейнера
      if (aDS == DockStyle.None)
      {
        // Example: a 724×396 form in an 800×600 container gets Left 38 and Top 102.
        Left = aContainer.Width / 2 - Width / 2;
        Top = aContainer.Height / 2 - Height / 2;
        Anchor = AnchorStyles.None;
      }
    }

    /// <summary>
    /// Appends the domain's unit abbreviation in parentheses, but only when the manager is
    /// connected and the domain has a unit, then adds an optional colon. For example, "Depth" with
    /// unit m and aColon true becomes "Depth (m):".
    /// </summary>
    public string BuildString(string aText, long aDomain, bool aColon)
    {
      if ((DataManager != null) && DataManager.DataSource.Connected)
      {
        MeasureUnit lUnit = DataManager.GetDomainMeasureUnit(aDomain);
        if (lUnit != null)
          aText = aText + " (" + lUnit.Abbreviaty + ")";
      }
      if (aColon)
        aText += ":";
      return aText;
    }

    /// <summary>
    /// Setting the current value does nothing. Otherwise every existing handler is updated before
    /// the flag changes. Handlers created later get the flag only through ReadObject, and only
    /// while it is true.
    /// </summary>
    public virtual bool ReadOnly
    {
      get
      {
        return FReadOnly;
      }
      set
      {
        if (value == ReadOnly)
          return;

        foreach (CustomHandler handler in fHandlers.Values)
          handler.SetReadOnly(value);
        FReadOnly = value;
      }
    }
    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // CustomForm
      // 
      this.DoubleBuffered = true;
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Name = "CustomForm";
      this.Size = new System.Drawing.Size(724, 396);
      this.VisibleChanged += new System.EventHandler(this.CustomForm_VisibleChanged);
      this.ResumeLayout(false);

    }

    protected virtual void FreezeControls()
    {
      SetRadraw(false);
    }

    /// <summary>
    /// WM_SETREDRAW is passed straight to this form's WndProc, so it takes effect immediately.
    /// Turning redraw back on invalidates the form and its children so that changes made while
    /// frozen get painted.
    /// </summary>
    protected virtual void SetRadraw(bool value)
    {
      if (this == null || this.IsDisposed)
        return;
      Message lMessage = new Message();
      lMessage.HWnd = this.Handle;
      lMessage.Msg = WM_SETREDRAW; //WM_SETREDRAW signal
      lMessage.LParam = IntPtr.Zero;
      lMessage.WParam = new IntPtr(value ? 1 : 0);
      WndProc(ref lMessage);
      if (value)
        Invalidate(true);
    }

    protected virtual void UnFreezeControls()
    {
      SetRadraw(true);
    }

    #region Functions
    /// <summary>
    /// The default returns null for every function code; subclasses supply the values.
    /// </summary>
    public virtual object GetFunctionValue(string aCode, DMObject aObject)
    {
      return null;
    }

    #endregion

    /// <summary>
    /// Turning AutoRefresh back on reloads at once, so changes missed while it was off are shown.
    /// </summary>
    public bool AutoRefresh
    {
      get { return autoRefresh; }
      set
      {
        if (value == AutoRefresh)
          return;
        autoRefresh = value;
        if (AutoRefresh)
          RefreshData();
      }
    }

    /// <summary>
    /// Decides which object a child component shows. The default is the form's own object, and
    /// CustomHandler.Object starts from this value before following any PathToObject setting.
    /// </summary>
    protected internal virtual DMObject GetCustomComponentObject(Component aComponent)
    {
      return Object;
    }

    /// <summary>
    /// Stops at the first handler that reports showing the modified data; nested forms answer
    /// recursively through CustomFormHandler.
    /// </summary>
    public virtual bool FindModificationPlace(CustomModification aModifictation)
    {
      foreach (CustomHandler hndl in fHandlers.Values)
        if (hndl.IsMakedBy(aModifictation))
          return true;
      return false;
    }

    #endregion

    /// <summary>
    /// Runs the refresh that DataChanged postponed while the form was hidden; it is skipped while
    /// the form is being disposed.
    /// </summary>
    private void CustomForm_VisibleChanged(object sender, EventArgs e)
    {
      if (refreshOnMakeVisible && Visible && !Disposing)
      {
        RefreshData();
        refreshOnMakeVisible = false;
      }
    }

    /// <summary>
    /// The default reports no error (an empty string) for any object.
    /// </summary>
    public virtual string GetCustomObjectError(DMObject aObject)
    {
      return string.Empty;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
    var handle = Handle; //Чтобы небыло ошибки когда контрол еще не создан
    // The base handler, and with it the SizeChanged subscribers, runs later through the message
    // loop rather than synchronously.
    this.BeginInvoke((MethodInvoker)delegate
      {
        base.OnSizeChanged(e);
      });
  } 
}
}
