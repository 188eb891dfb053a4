/*
 * Registers each class that ReadAttributes reports with ActionAttribute as one shared CustomAction
 * instance, keyed by its GUID, the first time ActionList is read. The static Execute overloads
 * find an action by GUID or by exact type and send an ApplicationException either to a message box
 * or back to the caller. The instance Execute checks CanApply, runs InternalExecute and then
 * groups every modification the action added under its name. It undoes that group when the action
 * returns false or throws. Two actions follow: one clears a list and one copies an object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Kernel.Description;
using System.Collections.Generic;
using Kernel.Data;
using Kernel.Action;

namespace Kernel.Action
{
  /// <summary>
  /// The GUID string is parsed in the constructor, so a malformed string throws when the attribute
  /// is read through reflection.
  /// </summary>
  [AttributeUsage(System.AttributeTargets.Class)]
  public class ActionAttribute : System.Attribute
  {
    private string name;
    private Guid guid;

    public ActionAttribute(string aName, string aGuid)
    {
      name = aName;
      guid = new Guid(aGuid);
    }

    public string Name { get { return name; } }
    public Guid GUID { get { return guid; } }
  }

  public abstract class CustomAction
  {
    /// <summary>
    /// Holds one instance per registered class, reused for every call, so instance fields such as
    /// data describe one run at a time.
    /// </summary>
    private static Dictionary<Guid, CustomAction> actionList;
    private object data;
    private DataManager dataManager;
    private static void OnFindAttribute(System.Attribute aAttr, Type aClass)
    {
      // Activator.CreateInstance needs a parameterless constructor, and Add throws
      // ArgumentException if two classes carry the same GUID.
      CustomAction lAction = Activator.CreateInstance(aClass) as CustomAction;
      actionList.Add(lAction.GUID, lAction);
    }

    public DataManager DataManager
    {
      get { return dataManager; }
    }

    public object Data { get { return data; } }

    public static Dictionary<Guid,CustomAction> ActionList
    {
      get
      {
        // Built on first read and kept for the rest of the process.
        if (actionList == null)
        {
          actionList = new Dictionary<Guid,CustomAction>();
          ReadAttributes.Read(typeof(ActionAttribute), new OnFindAttribute(OnFindAttribute));
        }
        return actionList;
      }
    }

   

    public static bool Execute(string aGuid, DataManager aDataManager, object aData, bool aHandleException)
    {
      return Execute(new Guid(aGuid),  aDataManager,  aData, aHandleException);
    }
  
    public static bool Execute(Guid aCode, DataManager aDataManager, object aData, bool aHandleException)
    {
      try
      {
        // An unknown GUID makes the indexer throw KeyNotFoundException, which is not an
        // ApplicationException and so always reaches the caller.
        return ActionList[aCode].Execute(aDataManager, aData);
      }
      catch (ApplicationException ex)
      {
        if (aHandleException)
        {
          // The ApplicationException caught here is the wrapper made by the instance Execute, so
          // its inner exception holds the action's own error message.
          MessageBox.Show(ex.InnerException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
        else
          throw ex;
      }
    }

    public static bool Execute(Type aActionType, DataManager aDataManager, object aData, bool aHandleException)
    {
      try
      {
        // Matches the exact runtime type, not subclasses; when no registered action has that type
        // the result is false.
        foreach (CustomAction lAction in ActionList.Values)
          if (lAction.GetType().Equals(aActionType))
            return lAction.Execute(aDataManager, aData);
        return false;
      }
      catch(ApplicationException Ex)
      {
        if (aHandleException)
        {
          // Walks to the innermost exception, so for a chain wrapper, action error, data source
          // error the box shows the data source error.
          Exception LastEx = Ex.InnerException;
          while (LastEx.InnerException != null)
            LastEx = LastEx.InnerException;
          MessageBox.Show(LastEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
        else 
          throw Ex;
      }
    }

    protected abstract bool InternalExecute(DataManager aDataManger, object aData);

    public abstract bool CanApply(object aData);

    protected virtual string GetRulesForCallAction(object aData)
    {
      // Default refusal text used by the instance Execute; it formats the action name and
      // aData.ToString().
      return String.Format(Resource.err_fmt_CanNotApplyAction, Name, aData.ToString());
    }

    public bool Execute(DataManager aDataManager, object aData)
    {
      // A refused action shows a message and returns false before any state is set or any
      // modification is logged.
      if (!CanApply(aData))
      {
        MessageBox.Show(GetRulesForCallAction(aData), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
      data = aData;
      dataManager = aDataManager;
      // Marks where this action's log entries begin: with 7 entries before and 10 after, the three
      // new ones are grouped under Name.
      int LastIndex = aDataManager.Modifications.Count;
      bool result = false;
      try
      {
       result = InternalExecute(aDataManager, aData);
       return result;
      }
      catch (ApplicationException Ex)
      {
        // Only an ApplicationException is wrapped, with the action name in the message and the
        // original as inner exception; other exceptions pass through unwrapped but still run the
        // finally block.
        throw new ApplicationException(String.Format(Resource.err_fmt_Action, Name), Ex);
      }
      finally
      {
        // Runs on success, on false and on exceptions: it groups the entries added since
        // LastIndex, clears Data and, unless the action returned true, undoes what it added.
        aDataManager.Modifications.MarkAsGroup(LastIndex, Name);
        data = null;
        dataManager = aDataManager;
        if ((!result) && (aDataManager.Modifications.Count > LastIndex))
          aDataManager.Modifications.Undo();
      }
    }

    public virtual string Name
    {
      get
      {
        // Uses the ActionAttribute's name, or an empty string without one; both actions below
        // override it with a resource string.
        object[] lArray = GetType().GetCustomAttributes(typeof(ActionAttribute), false);
        if (lArray.Length != 0)  
            return (lArray[0] as ActionAttribute).Name;
        return string.Empty;
      }
    }

    public Guid GUID
    {
      get
      {
        object[] lArray = GetType().GetCustomAttributes(typeof(ActionAttribute), false);
        if (lArray.Length != 0)
          return (lArray[0] as ActionAttribute).GUID;
        // Unlike Name, a class without ActionAttribute has no fallback; the exception message is
        // the class name.
        throw new Exception(this.GetType().Name);
      }
    }
    

    public static List<CustomAction> GetActions(object aData)
    {
      List<CustomAction> result = new List<CustomAction>();
      // Tests CanApply of every registered action against aData, in dictionary enumeration order.
      foreach (KeyValuePair<Guid, CustomAction> kvp in ActionList)
         if (kvp.Value.CanApply(aData))
          result.Add(kvp.Value);
      return result;
    }

    public static IActionController Controller { get; set; }

    public static bool CanApply(Type aActionType, object aData)
    {
      foreach (CustomAction lAction in ActionList.Values)
        if (lAction.GetType().Equals(aActionType))
          return lAction.CanApply(aData);
      // A type with no registered action counts as applicable here, while Execute by type returns
      // false for it.
      return true;
    }
  }

  [ActionAttribute("Delete All Records", "{05C39799-FD22-476c-A17A-877E9B4E333E}")]
  public class ClearListAction : CustomAction
  {
    public override bool CanApply(object aData)
    {
      // Only lists that are not calculated can be cleared.
      return (aData is DMObjectList) && (aData as DMObjectList).DataType != Kernel.Description.eDataType.Calculated;
    }

    protected override bool InternalExecute(DataManager aDataManger, object aData)
    {
      // Answering No returns false with nothing logged, so the instance Execute has nothing to
      // undo.
      if (MessageBox.Show(Resource.DeleteAllRecords, Resource.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        (aData as DMObjectList).Clear();
        return true;
      }
      else
        return false;
    }

    public override string Name
    {
      get { return Resource.ClearList; }
    }

  }

  
  [ActionAttribute("Create a Copy of the Object", "{bbc39d74-13e3-4ae4-85d2-85117130a235}")]
  public class CloneObjectAction : CustomAction
  {
    public override bool CanApply(object aData)
    {
      // Only objects of lists that are not calculated can be copied.
      return (aData is DMObject) && (aData as DMObject).DataType != Kernel.Description.eDataType.Calculated;
    }

    private object GroupExecute(object aData)
    {
      // The copy is created in the source object's own list and filled while Copying is set, which
      // makes GroupSetValue skip the unique-key check while the copy still holds its source's
      // values.
      Kernel.Data.DMObject lNew = Data.List.New();
      Data.DataManager.Copying = true;
      try
      {
        Data.CopyTo(lNew, true);
        Kernel.Description.Attribute lName;
        // Renamed only when the entity has a Name attribute that is not calculated, since SetValue
        // throws for calculated attributes; the new name comes from Calculator.GetUniqueName over
        // the copy's list.
        if (Data.Descriptor.Attributes.TryGetDescription("Name", out lName) && !lName.Calculated) 
        {
          lNew.SetValue(lName, Calculator.GetUniqueName(string.Format(Resource.Copy_of_Object, 
                Data.GetAsString("Name")), lNew.List, "Name"), true);
        }
        return null;
      }
      finally
      {
        // Reset even if copying throws.
        Data.DataManager.Copying = false;
      }
    }

    protected override bool InternalExecute(DataManager aDataManger, object aData)
    {
      // Returns true, so the copy is kept; if GroupExecute throws, the result stays false and the
      // instance Execute undoes what was added.
      aDataManger.ExecuteActionAsGroup(GroupExecute, aData);
      return true;
    }

    /// <summary>
    /// Hides the base Data with a typed view, which is null when the data is not a DMObject.
    /// </summary>
    public new DMObject Data
    { get { return base.Data as DMObject; } }

    public override string Name
    {
      get { return Resource.CreateCopyOfObject; }
    }

  }
}
