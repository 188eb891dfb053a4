/*
 * Represents one object's reference to another object through a relationship. It stores only the
 * target's ID and finds the object on demand in the list that should hold it. GetList finds that
 * list by walking the relationship model from the owner's parents, and GetObject caches the list
 * and the last position found. The Object setter records a change as a modification inside a group
 * on the DataManager. The file also declares exceptions for link and object errors, including the
 * mandatory-link check.
 */
using System;
using System.Collections;
using Kernel.Description;

namespace Kernel.Data
{

  public class DMLinkException : KernelException
  {
    public DMLinkException(string aMessage, DMLink aLink)
      : base(aMessage)
    {
      Link = aLink;
    }
    public DMLink Link { get; private set; }
  }

  public class DMLinkIsMandatoryException : DMLinkException
  {
    public DMLinkIsMandatoryException(DMLink aLink)
      : base(GetMessage(aLink.Owner, aLink.Descriptor), aLink)
    {     
    }
    /// <summary>
    /// Passes when the relationship is not mandatory for Entity_2, or when the owner's link holds
    /// an ID other than the unset value -1.
    /// </summary>
    public static bool Check(DMObject aObject, RelationShip aRelation)
    {
      return !aRelation.MandForEnt2 || (aObject.GetLink(aRelation).ObjectID != -1);
    }
    public static string GetMessage(DMObject aObject, RelationShip aRelation)
    {
      return string.Format(Resource.err_fmt_RelationShipIsMandatory, aRelation.Name, aObject);
    }
  }


  // <summary>Ссылка объекта - DMLink</summary>
  public class DMLink
  {
    /// <summary>
    /// Cached list in which the target is looked up. It is reset to null whenever the ID is set
    /// internally, so the list is resolved again.
    /// </summary>
    protected DMObjectList fList;

    public DMLink(DMObject aOwner, RelationShip aDescriptor)
    {
      Owner = aOwner;
      Descriptor = aDescriptor;
    }

    /// <summary>
    /// -1 means there is no linked object; every path that clears the link stores this value.
    /// </summary>
    protected long fObjectID = -1;

    internal void InternalSetObjectID(long aID)
    {
      fObjectID = aID;
      fList = null;
    }

    /// <summary>
    /// Position where the target was last found in fList. It lets GetObject skip a search when the
    /// list has not shifted.
    /// </summary>
    private int fIndex = -1;

    /// <summary>
    /// Accepts a raw column value: null becomes -1. Anything else must be a boxed long, because
    /// unboxing requires the exact type.
    /// </summary>
    internal void InternalSetObjectID(object aID)
    {
      if (aID == null)
      {
        fObjectID = -1;
      }
      else
      {
        fObjectID = (long)aID;
      }
      fList = null;
    }

    /// <summary>
    /// Finds the list that can hold the target. For each Owner-role relationship into the target
    /// entity, one without Entity_1 gives the DataManager's list by code; otherwise the owner's
    /// parent of Entity_1 gives its child list. Failing that, it tries parents reached through
    /// Link-role relationships out of Entity_1. Returns null when nothing matches.
    /// </summary>
    public virtual DMObjectList GetList()
    {
      DMObject lOwnerObject = null;
      DMObjectList lLinkedObjectList = null;
      foreach (RelationShip lRS in Descriptor.Entity_1.inRS)
      {
        if (lRS.RoleType == eRoleType.Owner)
        {
          if (lRS.Entity_1 == null)
          {
            return Owner.List.DataManager.GetObjects(lRS.Code);
          }

          else
          {
            lOwnerObject = Owner.GetParent(lRS.Entity_1.Code);
            if (lOwnerObject != null)
            {
              return lOwnerObject.Childs(lRS.Code);
            }
            foreach (RelationShip lOutRS in lRS.Entity_1.outRS)
            {
              if (lOutRS.RoleType == eRoleType.Link)
              {
                lOwnerObject = Owner.GetParent(lOutRS.Entity_2.Code);
                if (lOwnerObject != null)
                {
                  lOwnerObject = lOwnerObject.GetLink(lOutRS).Object;
                  if (lOwnerObject != null)
                  {
                    lLinkedObjectList = lOwnerObject.Childs(lRS.Code);
                    // When an ID is set, a candidate list that does not contain it is rejected and
                    // the search continues.
                    if ((fObjectID == -1) || (lLinkedObjectList.GetObject(fObjectID) != null))
                    {
                      return lLinkedObjectList;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return null;
    }


    
    /// <summary>
    /// Checks the cached index first and confirms the ID stored there. On a miss it searches the
    /// list, and that search also updates fIndex for the next call.
    /// </summary>
    protected virtual DMObject GetObject()
    {
      if (fObjectID == -1)
        return null;

      if (fList == null)
        fList = GetList();
      if (fList == null)
        return null;

      DMObject lResult = null;
      // The bounds are checked again because the list may have shrunk since the index was stored.
      if (fIndex > -1 && fIndex < fList.Count)
      {
        lResult = fList[fIndex];
        if (lResult.ID == fObjectID)
          return lResult;
      }
      lResult = fList.GetObject(fObjectID, out fIndex);
      return lResult;
    }


    protected virtual bool InternalCanBeUsed(DMObject aObject)
    {
      return true;
    }
    
    /// <summary>
    /// The link's own filter must allow aObject. Then the owner and each object up its Owner chain
    /// can veto it, and the loop stops at the first refusal.
    /// </summary>
    public bool CanBeUsed(DMObject aObject)
    {
      bool Result = InternalCanBeUsed(aObject);
      DMObject lObject = Owner;

      while (Result && lObject != null)
      {
        Result = Result && lObject.CanBeUsed(this, aObject);

        lObject = lObject.Owner;
      }
      return Result;
    }

    public RelationShip Descriptor { get; private set; }

    public DMObject Owner { get; private set; }

    protected virtual void OnLinkChanged(DMObject aOldValue)
    {
    }

    /// <summary>
    /// Runs inside an ExecuteActionAsGroup group. It records a LinkChanged modification with the
    /// old ID and the status from before the edit. Unless copying is in progress, it then rejects
    /// the change if another object now has the same key, and calls OnLinkChanged. An exception
    /// thrown here goes back to ExecuteActionAsGroup, which decides whether the modifications added
    /// so far are undone.
    /// </summary>
    private object GroupChangeObject(object aData)
    {
      long lOldID = fObjectID;
      DMObject lOldObject = null;
      if (!Owner.DataManager.Copying) //Чтоб при копировании не вызывать геттер, так как при Copying он возвращает пустой список
      {
        lOldObject = Object;
      }
      // The new ID is assigned before the modification is built, so the Object passed to it
      // resolves to the new target.
      fObjectID = ((GroupData)aData).ID;
      Owner.DataManager.Modifications.Add(new LinkChanged(Owner, ((GroupData)aData).Status, Descriptor, lOldID, Object));
      if (!Owner.DataManager.Copying)
      {
        DMObject lObject = Owner.FindWithSameKey();
        if (lObject != null)
        {
          throw new ObjectListUniqueConstraintViolated(Owner, lObject);
        }
        OnLinkChanged(lOldObject);
      }
      return null;
    }

    /// <summary>
    /// Rejects edits to calculated links, and to calculated owners outside a calculation. A value
    /// with the current ID counts as no change, and the access controller is consulted for
    /// data-source owners. Calculated owners only store the ID. Other owners are marked Changed if
    /// they were Saved, and the change goes through a modification group.
    /// </summary>
    public virtual DMObject Object
    {
      get { return GetObject(); }
      set 
      {
        if (Descriptor.DataType == eDataType.Calculated)
        {
          throw new DMLinkException(string.Format(Resource.err_fmt_TryEditCalcLink, Descriptor.Name), this);
        }
        if (Owner.DataType == eDataType.Calculated && !Owner.List.Calculating)
        {
          throw new DMLinkException(string.Format(Resource.err_fmt_TryEditCalcLink, Descriptor.Name), this);
        }

        long lNewValue;
        if (value == null)
        {
          lNewValue = -1;
          // Clearing also drops the cached list, so a later lookup resolves it again.
          fList = null;
        }
        else
        {
          lNewValue = value.ID;
        }
        if (lNewValue == fObjectID)
        {
          return;
        }

        if (this.Owner.DataManager.DataAccessController != null && this.Owner.DataType == eDataType.DataSource)
        {
          string errorMsg = string.Empty;
          if (!this.Owner.DataManager.DataAccessController.CanChangeObject(this.Owner, out errorMsg))
          {
            throw new DMLinkException(errorMsg, this);
          }
        }

        if (this.Owner.DataType == eDataType.Calculated)
        {
          InternalSetObjectID(lNewValue);
          return;
        }
        // The status is taken before the owner is marked Changed, so the recorded modification
        // carries the status from before this edit.
        eObjectStatus lNewStatus = Owner.Status;
        if (lNewStatus == eObjectStatus.Saved)
        {
          Owner.Status = eObjectStatus.Changed;
        }
        Owner.DataManager.ExecuteActionAsGroup(
          new GroupEventHandler(GroupChangeObject),
          new GroupData(lNewValue, lNewStatus));
      }
    }

    private class GroupData
    {
      internal GroupData(long aID, eObjectStatus aStatus)
      {
        ID = aID;
        Status = aStatus;
      }
      internal long ID { get; private set; }
      internal eObjectStatus Status { get; private set; }
    }

    /// <summary>
    /// For calculated links the ID comes from resolving the object, so it follows the current
    /// target. Otherwise the stored ID is returned, which is -1 when unset.
    /// </summary>
    public long ObjectID
    {
      get
      {
        if (Descriptor.DataType == eDataType.Calculated)
        {
          DMObject lObject = GetObject();
          if (lObject != null)
            return lObject.ID;
          else
            return -1;
        }
        return fObjectID;
      }
    }

    /// <summary>
    /// Returns the candidates for the link: every object in the resolved list that CanBeUsed
    /// allows, or an empty array when no list is found.
    /// </summary>
    public DMObject[] GetVariants()
    {
      DMObjectList lOwnerList = GetList();
      if (lOwnerList == null)
      {
        return new DMObject[] { };
      }

      ArrayList lList = new ArrayList();
      foreach (DMObject lObject in lOwnerList.GetList())
      {
        if (CanBeUsed(lObject))
        {
          lList.Add(lObject);
        }
      }

      DMObject[] lArray = new DMObject[lList.Count];
      lList.CopyTo(lArray, 0);
      return lArray;
    }
    public virtual string GetErrorObjectSearching()
    {
      return string.Empty;
    }
  }
  #region DMObject Exception

  public class DMObjectException : KernelException
  {
    public DMObjectException(string aMessage, DMObject aObject) : base(aMessage)
    {
      Object = aObject;
    }
    public DMObject Object { get; private set; }
  }

  public class DMObjectTryCreateCalc : KernelException
  {
    public DMObjectTryCreateCalc(Entity aEntity) : base(string.Format(Resource.err_frm_TryCreateCalcObject, aEntity.Name))
    {
      Entity = aEntity;
    }
    public Entity Entity { get; private set; }
  }
  public class DMObjectTryDeleteUsingObject : DMObjectException
  {
    public DMObjectTryDeleteUsingObject(DMObject aObject, DMLink aLink) :
      base(string.Format(Resource.err_fmt_TryDeleteUsingObject, aObject, aLink.Owner), aObject)
    {
      Link = aLink;
    }
    public DMLink Link { get; private set; }
  }
  #endregion
}
