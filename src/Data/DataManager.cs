/*
 * Holds the active provider, the data model and the cache of loaded top-level object lists. It
 * tracks every edit as a modification in a stack, which can be saved to the provider in one
 * transaction or undone. SetDataSource creates a provider from the assembly and type named in a
 * connection string, and GetObjects reads each top-level list once, on first use. Edits made
 * through ExecuteActionAsGroup share a group ID, so Undo removes them together, and DataChanged
 * fires for each of them when the group ends. CheckVersions compares the version stored in the
 * database with the model's version.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Kernel.Description;
using System.Collections.Generic;

namespace Kernel.Data
{

  public class DataManager: IDisposable
  { 
#region Fields

    protected CustomProvider fDataSource;
    private Dictionary<string, DMObjectList> fObjects = new Dictionary<string, DMObjectList>();
    private DMObjectList fDomains;
    private DMObjectList fMeasures;
    private UnitSystem fUnitSystem;
    private int fLastModification;

#endregion

    public DataManager()
    {
      Modifications = new ModificationsStack(this);
    }

    public void Dispose()
    {
      //закрываем предыдущую БД
      if (fDataSource != null)
      {
        fDataSource.Dispose();
      }
    }

#region Домены, методы работы с доменами

    /// <summary>
    /// Maps an ID to a position in Domains by integer division. For example, 1000 to 1999 give 0
    /// and 2000 to 2999 give 1, while 0 to 999 give -1.
    /// </summary>
    internal int GetDomainIndex(long aID)
    {
      return (int)(aID / 1000 - 1);
    }

#endregion

    public CustomDataAccessController DataAccessController { get { return dataAccessController; } set { dataAccessController = value; } }

    /// <summary>
    /// Loaded on first access and cached until CloseData clears it.
    /// </summary>
    public DMObjectList Domains
    {
      get
      {
        if (fDomains == null)
        {
          fDomains = GetObjects("DM_Domains");
        }
        return fDomains;
      }
    }
    public DMObjectList Measures
    {
      get
      {
        if (fMeasures == null)
        {
          fMeasures = GetObjects("DM_Measures");
        }
        return fMeasures;
      }
    }

#region Работа с БД

    /// <summary>
    /// Возвращает ID для аргумента, если он относится к DataSource.
    /// </summary>
    /// <param name="aObject">Объект для которого строится генератор ID</param>
    /// <returns>Генераторное значение атрибута ID</returns>
    internal long GetNextID(DMObject aObject)
    {
      // Data-source objects get their ID from the provider. Other objects take the next value of a
      // counter kept on their descriptor; for example, CurrentID 5 yields 6. The connection check
      // runs first in both cases.
      this.CheckConnection();
      if (aObject.DataType == eDataType.DataSource)
      {
        return DataSource.GetNextID(aObject);
      }
      aObject.Descriptor.CurrentID++;
      return aObject.Descriptor.CurrentID;
    }

    internal void CheckConnection()
    {
      if (DataSource == null)
      {
        throw new Exception(Resource.err_ProviderNotSelected);
      }
      else if (!DataSource.Connected)
      {
        throw new Exception(Resource.err_PtoviderNotConnected);
      }
    }

    /// <summary>
    /// Устанавливает источник данных
    /// </summary>
    /// <param name="aConnectionString">DbConnection  строка подключения</param>
    public void SetDataSource(string aConnectionString)
    {
      // Disposes the previous provider, then loads the assembly named by the Assembly key and
      // creates the type named by the Provider key, passing this manager to its constructor. When
      // either key is missing, a built-in string pointing at a default plugin assembly in the
      // Plugins folder beside the executable is used to find the type.
      Dispose();
      DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
      lBuilder.ConnectionString = aConnectionString;
      if (!lBuilder.ContainsKey(CustomProvider.csAssembly) | !lBuilder.ContainsKey(CustomProvider.csProvider))
      {
        //set default OracleDS
        lBuilder.ConnectionString = string.Format(
          @"Assembly={0}\Plugins\\OracleDS.dll;Provider=OracleDS.OracleProvider;Data Source={1};User ID={2}", 
          Path.GetDirectoryName(Application.ExecutablePath),
          "Server", "UserName");
      }
      string lAssemblyName = (string)lBuilder[CustomProvider.csAssembly];
      Assembly lAssembly = Assembly.LoadFrom(lAssemblyName);
      System.Type lType = lAssembly.GetType((string)lBuilder[CustomProvider.csProvider]);

      fDataSource = (CustomProvider)Activator.CreateInstance(lType, new Object[] { this });
      // The original string, including Assembly and Provider, is passed to the provider's
      // ConnectionString setter, which removes those keys.
      fDataSource.ConnectionString = aConnectionString;
    }
    public void SetDataSource(Type aDataSource)
    {
      Dispose();
      // The type must have a constructor that takes a DataManager. No connection string is applied
      // here.
      fDataSource = (CustomProvider)Activator.CreateInstance(aDataSource, new Object[] { this });
    }
    /// <summary>
    /// Источник данных БД
    /// </summary>
    public CustomProvider DataSource 
    {
      get { return fDataSource; }
    }
    /// <summary>
    /// Закрывает открытый набор данных
    /// </summary>
    public void CloseData()
    {      
      // Drops all cached lists and the unit system and discards every pending modification,
      // because they refer to data that is no longer loaded.
      this.UnitSystem = null;
      fObjects.Clear();
      fDomains = null;
      fMeasures = null; 

      //Невыполняенные транзакции не имеют смысла
      Modifications.DeleteFrom(0);
    }

    private DataModel fDataModel;
    public DataModel DataModel
    {
      get { return fDataModel; }
      set { fDataModel = value; }
    }
    /// <summary>
    /// Возвращает список объекто-данных соответствующих отношению aCode. Если не найден создает новый объект.
    /// </summary>
    /// <param name="aCode">Код интересующего отношения</param>
    /// <returns>Список объектов данных</returns>
    public virtual DMObjectList GetObjects(string aCode)
    {
      // Returns the cached list for a top-level relationship. Otherwise it creates the list
      // through the relationship's RealisationType, with this manager, a null owner and the
      // relationship, and reads it. A list that fails to read is removed from the cache, so the
      // next call tries again. Relationships with an Entity_1 are rejected because their lists
      // belong to an owner object.
      this.CheckConnection();
      DMObjectList lList;
      if (!fObjects.TryGetValue(aCode, out lList))
      {
        if (DataModel.RelationShips.IndexOf(aCode) == -1)
          throw new KernelException(String.Format(Resource.err_fmt_RelationShipNotFound, aCode));
        RelationShip lRelationShip = DataModel.RelationShips[aCode];
        if (lRelationShip.Entity_1 != null)
        {
          throw new KernelException(string.Format(Resource.err_fmt_ObjectIsNotOwnerRS, Resource.cs_DataManager, lRelationShip.Code));
        }
        lList = (DMObjectList)Activator.CreateInstance(lRelationShip.RealisationType, new Object[] {this, null, lRelationShip});
        fObjects.Add(lRelationShip.Code, lList);
        try
        {
          lList.ReadData();
        }
        catch
        {
          fObjects.Remove(lRelationShip.Code);
          throw;
        }
      }
      return lList;
    }

#endregion

#region Единицы измерения

    public virtual UnitSystem UnitSystem 
    {
      get { return fUnitSystem; }
      set
      {
        // Assigning the same instance does nothing, so UnitSystemChanged fires only on a real
        // change.
        if (fUnitSystem == value)
        {
          return;
        }
        fUnitSystem = value;
        OnUnitSystemChanged();
      }
    }
    public Domain GetDomain(long aID)
    {
      return Domains[GetDomainIndex(aID)] as Domain;
    }
    public MeasureUnit GetDomainMeasureUnit(long aDomainID)
    {
      // When a unit system is selected, its unit for the domain is used; otherwise the domain's
      // base unit is used.
      if (this.UnitSystem != null)
      {
        return this.UnitSystem.GetDomainInUS(aDomainID).MeasureUnit;
      }
      return GetDomain(aDomainID).BaseMU;
    }
    public string GetMUAbreviation(long aDomainID)
    {
      // Returns empty text when there is no connection. Otherwise GetDomainMeasureUnit would reach
      // Domains, and GetObjects would throw from CheckConnection.
      if (DataSource == null || !DataSource.Connected)
      {
        return string.Empty;
      }
      MeasureUnit lMU = GetDomainMeasureUnit(aDomainID);
      if (lMU != null)
      {
        return lMU.Abbreviaty;
      }
      return string.Empty;
    }

#endregion

#region Управление модификациями

    /// <summary>
    /// True while any modification is pending, that is, not yet saved or discarded.
    /// </summary>
    public bool Changed { get { return Modifications.Count > 0; } }

    public int LastModification
    {
      get
      {
        return fLastModification;
      }
      internal set
      {
        fLastModification = value;
      }
    }

    public void Save()
    {
      Save(0);
    }

    public void Save(int aIndex)
    {
      // Applies and removes the modifications from aIndex to the end; Save() applies all of them.
      this.CheckConnection();

      this.Modifications.Apply(aIndex);
    }

    public class ModificationsStack
    {
      private DataManager fOwner;
      internal List<CustomModification> fList = new List<CustomModification>();
      public ModificationsStack(DataManager aOwner)
      {
        fOwner = aOwner;
      }

      /// <summary>
      /// Applies every modification inside one provider transaction and empties the stack on
      /// success. On failure it rolls back the transaction, calls RollBack on each modification and
      /// rethrows, and the stack keeps all its entries.
      /// </summary>
      internal void Apply()
      {
        fOwner.CheckConnection();
        if (Count == 0)
          return;
        this.fOwner.DataSource.BeginTransaction();
        try
        {
          for (int i = 0; i < fList.Count; ++i)
            fList[i].Apply();
          fOwner.DataSource.Commit();
          this.fList.Clear();
        }
        catch (Exception x)
        {
          fOwner.DataSource.RollBack();

          foreach (CustomModification lModification in fList)
          {
            lModification.RollBack();
          }

          throw x;
        }
      }

      /// <summary>
      /// Works like Apply but starts at aIndex, so earlier entries stay pending. Example: with 5
      /// entries and aIndex 3, entries 3 and 4 are applied and removed, and entries 0 to 2 remain.
      /// </summary>
      internal void Apply(int aIndex)
      {
        fOwner.CheckConnection();
        if (Count == 0)
        {
          return;
        }
        fOwner.DataSource.BeginTransaction();
        try
        {
          for (int i = aIndex; i < fList.Count; ++i)
            fList[i].Apply();
          fOwner.DataSource.Commit();
          this.fList.RemoveRange(aIndex, this.fList.Count - aIndex);
        }
        catch (Exception x)
        {
          fOwner.DataSource.RollBack();

          for (int i = aIndex; i < fList.Count; ++i)
            fList[i].RollBack();

          throw x;
        }
      }

      /// <summary>
      /// Turns a failure into a false result, after showing the error text in a message box if
      /// aShowError is set.
      /// </summary>
      internal bool Apply(bool aShowError)
      {
        try
        {
          Apply();
          return true;
        }
        catch (Exception lException)
        {
          if (aShowError)
            MessageBox.Show(lException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
      }
      /// <summary>
      /// Finds where the last group starts by scanning from 0 to the first entry that shares the
      /// last entry's GroupID, then undoes from that point. Example: GroupIDs 0, 7, 7 give start 1,
      /// so two entries are undone.
      /// </summary>
      public void Undo()
      {
        if (Count == 0)
          return;
        // a change outside any group (GroupID 0) is undone alone
        int i = fList[Count - 1].GroupID == 0 ? Count - 1 : 0;
        while (fList[Count - 1].GroupID != fList[i].GroupID) i++;
        UndoTo(i);
      }

      /// <summary>
      /// Undoes entries in reverse order from the top down to aPosition and increments
      /// LastModification once. It then removes those entries and raises UndoModification only for
      /// the entry at aPosition.
      /// </summary>
      public void UndoTo(int aPosition)
      {
        for (int i = Count - 1; i >= aPosition; i--)
        {
          fList[i].Undo();
        }

        fOwner.LastModification++;

        for (int i = Count - 1; i >= aPosition; i--)
        {
          CustomModification modif = this.fList[i];
          this.fList.Remove(modif);

          if (i == aPosition)
          {
            fOwner.OnUndoModification(modif);
          }
        }
      }

      public void UndoAll()
      {
        UndoTo(0);
      }

      public void DeleteFrom(int aPosition)
      {
        // aPosition must lie between 0 and Count, or RemoveRange throws.
        this.fList.RemoveRange(aPosition, Count - aPosition);
      }

      public void Delete(int aIndex, int aCount)
      {
        this.fList.RemoveRange(aIndex, aCount);
      }

      /// <summary>
      /// Stamps the modification with the open group ID, which is 0 when no group is open. It marks
      /// the entry as a group start if it is the only entry or follows an entry from another group.
      /// Each add also increments LastModification.
      /// </summary>
      internal void Add(CustomModification aModification)
      {
        fOwner.fLastModification++;
        aModification.GroupID = this.fGroupID;
        this.fList.Add(aModification);
        aModification.BeginGroup = Count == 1 || fList[Count - 2].GroupID != fGroupID;
      }

      /// <summary>
      /// Moves every entry from aIndex to the end into a new group with a random ID. The group name
      /// goes on its first entry, which is the only one marked as a group start.
      /// </summary>
      public void MarkAsGroup(int aIndex, string aName)
      {
        int gid = Guid.NewGuid().GetHashCode();
        for (int i = aIndex; i < Count; ++i)
        {
          if (i == aIndex)
          {
            fList[i].groupAlias = aName;
          }

          fList[i].BeginGroup = i == aIndex;
          fList[i].GroupID = gid;
        }
      }

      /// <summary>
      /// Group ID stamped on modifications added while a group is open; 0 when no group is open.
      /// </summary>
      private int fGroupID;

      /// <summary>
      /// Returns false when a group is already open, so nested calls join the outer group and only
      /// the outermost caller ends it.
      /// </summary>
      public bool BeginGroup()
      {
        if (fGroupID != 0)
        {
          return false;
        }
        fGroupID = Guid.NewGuid().GetHashCode();
        return true;
      }

      public bool GroupOpened { get { return fGroupID != 0; } }

      /// <summary>
      /// Raises DataChanged for each entry in the closing group. The finally block closes the group
      /// even if a handler throws.
      /// </summary>
      public void EndGroup()
      {
        try
        {
          for (int i = 0; i < this.Count; ++i)
          {
            if (fList[i].GroupID == this.fGroupID)
            {
              fOwner.OnDataChanged(fList[i]);
            }
          }
        }
        finally
        {
          this.fGroupID = 0;
        }
      }
      public int Count { get { return fList.Count; } }


      private bool fLocked;
      public bool Locked
      {
        get
        {
          return this.fLocked;
        }
        internal set
        {
          this.fLocked = value;
        }
      }

      /// <summary>
      /// Searches back for the latest group start. The group is named by its alias, or by the
      /// modification's Name when the alias is empty. Returns null when no entry starts a group.
      /// </summary>
      public GroupDescriptor GetLastGroupDescriptor()
      {
        for (int i = Count - 1; i >= 0; i--)
        {
          if (fList[i].BeginGroup)
          {
            return new GroupDescriptor(fList[i].groupAlias != string.Empty ? fList[i].groupAlias : fList[i].Name);
          }
        }
        
        return null;
      }
    }
    public ModificationsStack Modifications;

    /// <summary>
    /// Выполняет блок Action с модификациями под одной группой
    /// </summary>
    /// <param name="aAction"></param>
    /// <param name="aData"></param>
    /// <returns></returns>
    public object ExecuteActionAsGroup(GroupEventHandler aAction, object aData)
    {
      return ExecuteActionAsGroup(aAction, aData, string.Empty);
    }

    /// <summary>
    /// Выполняет блок Action с модификациями под одной группой
    /// </summary>
    /// <param name="aAction"></param>
    /// <param name="aData"></param>
    /// <param name="aAlias"></param>
    /// <returns></returns>
    public object ExecuteActionAsGroup(GroupEventHandler aAction, object aData, string aAlias)
    {
      object result = null;
      // Only the call that opened the group undoes entries on an ApplicationException, sets the
      // alias and ends the group. Nested calls simply add their modifications to the outer group.
      bool BeginedGroup = Modifications.BeginGroup();
      int mpos = Modifications.Count;
      try
      {
        result = aAction(aData);
      }
      catch (ApplicationException x)
      {
        // Only the entries added by this action, from mpos on, are undone.
        if (BeginedGroup && (Modifications.Count > mpos))
        {
          Modifications.UndoTo(mpos);
        }

        throw x;
      }
      finally
      {
        if (BeginedGroup)
        {
          if (mpos < Modifications.Count)
          {
            // The alias goes on the first entry this action added, which is where
            // GetLastGroupDescriptor looks for a group name.
            Modifications.fList[mpos].groupAlias = aAlias;
          }
          Modifications.EndGroup();
        }
      }
      return result;
    }

    public event EventHandler UnitSystemChanged;

    public event DataChangedEventHandler DataChanged;

    public event DataChangedEventHandler UndoModification;

    protected internal void OnUnitSystemChanged()
    {
      if (UnitSystemChanged != null)
        UnitSystemChanged(this, EventArgs.Empty);
    }

    internal void OnDataChanged(CustomModification aModification)
    {
      if (DataChanged != null)
        DataChanged(aModification);
    }

    internal void OnUndoModification(CustomModification aModification)
    {
      if (UndoModification != null)
      {
        UndoModification(aModification);
      }
    }

    /// <summary>
    /// While true, link changes skip resolving the old object, the duplicate-key check and
    /// OnLinkChanged.
    /// </summary>
    public bool Copying { get; set; }
#endregion

    #region Версионность

    /// <summary>
    /// Проверяет совпадение конфигурации БД и запущенной программы. Если попытка сложная то генерит исключении типа иерархии VersionException
    /// </summary>
    public void CheckVersions()
    {
      // Requires a connection and an active model with a code, then compares the database version
      // with DataModel.DataSourceVersion. A missing database version raises VersionException, and
      // any difference raises MismatchVersionException saying which side is older. Example:
      // database 2.1 and model 2.0 means the program is older.
      this.CheckConnection();
      if (DataModel == null || DataModel.Code == string.Empty)
      {
        throw new KernelException(Resource.ThereIsNotActiveDataModel);
      }
      Version lDSVersion = DataSource.GetVersion(DataModel.Code);

      if (lDSVersion == null) //Если не встретился параметр Model_[Имя конфигурации] то выбрасываем исключения
      {
        throw new VersionException(string.Format(Resource.DisparateDataModelAndDataBase_fmt, DataModel.Name));
      }

      Version lDMVersion;
      try
      {
        lDMVersion = DataModel.DataSourceVersion;
      }
      catch 
      {
        throw new VersionException(string.Format(Resource.WrongDMVersionFormat_fmt, DataModel.DataSourceVersion));
      }

      if (lDSVersion.Equals(lDMVersion))
      {
        return;
      }
      if (lDSVersion > lDMVersion)
      {
        throw new MismatchVersionException(string.Format(Resource.ProgramOlderDB, lDSVersion, lDMVersion), lDMVersion, lDSVersion);
      }
      throw new MismatchVersionException(string.Format(Resource.DBOlderProgram, lDSVersion, lDMVersion), lDMVersion, lDSVersion);
    }
    #endregion
    private CustomDataAccessController dataAccessController;
  }

}
