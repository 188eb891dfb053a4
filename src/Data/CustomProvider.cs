/*
 * Defines the abstract database provider that a DataManager holds. Subclasses supply the
 * connection, value reads, saves, deletes, ID generation and keyed binary storage. This base class
 * builds select queries, fills object lists row by row, handles transactions on the shared
 * fCommand and runs update scripts. A read goes through OpenDataSet, then GetValue and Next for
 * each row, then CloseDataSet, all on the single fReader. A transaction is attached to fCommand,
 * so BeginTransaction must come before the saves or deletes it should cover; Commit or RollBack
 * detaches it.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using Kernel.Description;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Kernel.Data
{
  public abstract class CustomProvider : IDisposable
  {
    /// <summary>
    /// DataManager.SetDataSource reads these keys to find the assembly file and the type name of
    /// the provider to create. The ConnectionString setter removes them before passing the
    /// remaining settings to the subclass.
    /// </summary>
    public const string csAssembly = "Assembly";
    public const string csProvider = "Provider";
    /// <summary>
    /// One command is reused for every query, update script and transaction in this provider. Its
    /// Transaction property is the only record of whether a transaction is open.
    /// </summary>
    protected DbCommand fCommand;
    protected DbDataReader fReader;
    protected DbConnection fConnection;
    public DataManager Owner { get; private set; }

    public CustomProvider(DataManager aOwner)
    {
      Owner = aOwner;
    }
    #region IDisposable Members

    /// <summary>
    /// Rolls back any transaction still attached to the command, so pending work is discarded
    /// rather than committed, and then releases the command and the connection.
    /// </summary>
    public virtual void Dispose()
    {
      if (fCommand.Transaction != null)
      {
        fCommand.Transaction.Rollback();
      }
      fCommand.Dispose();
      fConnection.Dispose();
    }

    #endregion

    #region Доступ к данным

    /// <summary>
    /// Builds only the Assembly and Provider keys from the runtime type, giving the plugin file
    /// path and the full type name, and appends a trailing semicolon. The method is virtual, so
    /// subclasses can add their own settings.
    /// </summary>
    protected virtual string GetConnectionString()
    {
      DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
      Type lType = GetType();
      lBuilder.Add(csAssembly, lType.Assembly.Location);
      lBuilder.Add(csProvider, lType.FullName);
      return lBuilder.ConnectionString + ';';
    }

    public string ConnectionString
    {
      get
      {
        return this.GetConnectionString();
      }
      set
      {
        // The comparison is against the full getter output, including Assembly and Provider.
        // Assigning back exactly what was read therefore changes nothing and does not disconnect.
        if (value == ConnectionString)
        {
          return;
        }
        // Disconnecting first runs the Connected setter, which closes the owner's loaded data,
        // before the subclass receives the new settings.
        Connected = false;
        DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
        lBuilder.ConnectionString = value;
        // Assembly and Provider only tell the loader what to create and are not driver settings.
        // Removing a key that is not present does nothing.
        lBuilder.Remove(csAssembly);
        lBuilder.Remove(csProvider);
        SetConnectionString(lBuilder.ConnectionString);
      }
    }
    protected abstract void SetConnectionString(string aValue);

    public bool Connected
    {
      get
      {
        return GetConnected();
      }
      set
      {
        // Assigning the current state returns early, so the owner's data is not cleared for
        // nothing.
        if (Connected == value)
        {
          return;
        }
        if (Owner != null)
        {
          // The owner's cached lists and pending modifications are dropped before the state
          // changes, because they were loaded through the previous connection state.
          Owner.CloseData();
        }
        SetConnected(value);
        if (Owner != null)
        {
          // After connecting, the modification counter is reset to 0. In both directions the unit
          // system is cleared, which raises UnitSystemChanged if one was set.
          if (Connected)
          {
            Owner.LastModification = 0;
          }
          Owner.UnitSystem = null;
        }
      }
    }
    /// <summary>
    /// The subclass reports and changes the physical connection state. The Connected property wraps
    /// these methods to keep the owner in step.
    /// </summary>
    protected abstract bool GetConnected();
    protected abstract void SetConnected(bool aValue);
    /// <summary>
    /// Builds "select *" for the list's table, filtered by the entity's Condition and, for a list
    /// owned by another object, by the owner's ID in the relationship column. Example: column
    /// PARENT_ID, owner ID 42 and Condition ACTIVE=1 give "select * from T Where PARENT_ID = 42 and
    /// ACTIVE=1". The reader is left on the first row, and aDataExist reports whether such a row
    /// exists.
    /// </summary>
    protected virtual void OpenDataSet(DMObjectList aList, out bool aDataExist)
    {
      string lSQL = string.Format("select * from {0}", aList.Descriptor.Entity_2.FullTableName);
      string lWhere = aList.Descriptor.Entity_2.Condition;
      if (aList.Descriptor.Entity_1 != null)
      {
        // The owner filter goes first, so a non-empty Condition needs a joining "and".
        if (lWhere != "")
        {
          lWhere = " and " + lWhere;
        }
        lWhere = string.Format("{0} = {1}", aList.Descriptor.Column, aList.Owner.ID) + lWhere;
      }
      if (lWhere != "")
      {
        lSQL = lSQL + " Where " + lWhere;
      }
      fCommand.CommandText = lSQL;
      fReader = fCommand.ExecuteReader();
      aDataExist = fReader.Read();
    }
    /// <summary>
    /// Reads column aIndex of the current row converted to aType. ReadData treats a null result as
    /// no value: mandatory attributes keep their initial value, and links become -1.
    /// </summary>
    protected abstract object GetValue(int aIndex, Type aType);
    /// <summary>
    /// Resolves a column name to its ordinal. ReadData caches the result on the descriptors, so
    /// this normally runs once per column.
    /// </summary>
    protected virtual int GetFieldIndex(string aName)
    {
      return fReader.GetOrdinal(aName);
    }
    protected virtual bool Next()
    {
      return fReader.Read();
    }
    /// <summary>
    /// Closes and releases the reader that OpenDataSet opened. ReadData calls this from a finally
    /// block.
    /// </summary>
    protected virtual void CloseDataSet()
    {
      fReader.Close();
      fReader.Dispose();
    }

    protected abstract void InternalSaveData(DMObject aObject);
    protected abstract void InternalDeleteData(DMObject aObject);
    /// <summary>
    /// Commits the transaction and detaches it, so later commands run outside a transaction. With
    /// no open transaction it does nothing.
    /// </summary>
    protected void InternalCommit()
    {
      if (fCommand.Transaction != null)
      {
        fCommand.Transaction.Commit();
        fCommand.Transaction.Dispose();
        fCommand.Transaction = null;
      }
    }
    /// <summary>
    /// Works like InternalCommit but discards the changes. With no open transaction it does
    /// nothing, so finally blocks can call it unconditionally.
    /// </summary>
    protected void InternalRollBack()
    {
      if (fCommand.Transaction != null)
      {
        fCommand.Transaction.Rollback();
        fCommand.Transaction.Dispose();
        fCommand.Transaction = null;
      }
    }
    /// <summary>
    /// Binds a new connection transaction to the shared command. Every command text run through
    /// fCommand executes inside it until it is committed or rolled back.
    /// </summary>
    protected void InternalBeginTransaction()
    {
      fCommand.Transaction = fConnection.BeginTransaction();
    }
    abstract public Type ConnectionOptions();

    /// <summary>
    /// Tests whether an object can be deleted by running the delete inside a transaction that the
    /// finally block always rolls back, so the database is left unchanged. Every provider failure
    /// comes out as an ObjectDeleteException.
    /// </summary>
    internal void TryDeleteObject(DMObject aObject)
    {
      this.BeginTransaction();
      try
      {
        this.DeleteData(aObject);
      }
      catch (ChildsRecordsFoundExcepton lException)
      {
        // A child-record violation is turned into a message naming the owner relationship whose
        // column matches, compared case-insensitively. If none matches, the provider's own message
        // is used.
        foreach (RelationShip lRS in aObject.DataManager.DataModel.RelationShips)
        {
          if (lRS.Entity_1 == aObject.Descriptor && lRS.RoleType == eRoleType.Owner && lRS.Column.Equals(lException.Column, StringComparison.InvariantCultureIgnoreCase))
          {
            throw new ObjectDeleteException(aObject, string.Format(Resource.err_DeleteObject_fmt3, aObject, lRS.Entity_2.Name, lRS.Name));
          }
        }
        throw new ObjectDeleteException(aObject, lException.Message, lException);
      }
      catch (ProviderException lException)
      {
        throw new ObjectDeleteException(aObject, lException.Message, lException);
      }
      finally
      {
        this.RollBack();
      }
    }
    /// <summary>
    /// Fills aList from the result set. Each row becomes a new object: its ID comes from column 0,
    /// its stored attributes and link IDs come from their columns, and its status is set to Saved.
    /// The data set is closed in every case, including the early return on an empty result.
    /// </summary>
    internal void ReadData(DMObjectList aList)
    {
      try
      {
        bool lDataExist;
        this.OpenDataSet(aList, out lDataExist);
        if (!lDataExist)
        {
          return;
        }
        // Runs only after a first row is known to exist, so an empty result skips it.
        aList.Descriptor.Entity_2.ClearDataSourceData();
        do
        {
          DMObject lObject = aList.InitializeObject();
          // With "select *" the ID is the table's first column.
          lObject.ID = (long)GetValue(0, typeof(long));
          foreach (Kernel.Description.Attribute attr in lObject.Descriptor.Attributes)
          {
            if (!attr.Calculated && attr.Column != string.Empty)
            {
              // Ordinals are looked up once and stored in dsIndex on the descriptor's attribute,
              // so later rows and later reads reuse them. A value of -1 means the ordinal is not
              // resolved yet.
              if (attr.dsIndex == -1)
              {
                attr.dsIndex = GetFieldIndex(attr.Column);
              }
              if (!attr.IsBinaryData)
              {
                object val = GetValue(attr.dsIndex, attr.ValueType);
                // For a Mandatoty attribute a null value is skipped, which leaves the value from
                // InitializeObject. Other attributes take the null.
                if (!attr.Mandatoty || val != null)
                {
                  lObject.InternalSetValue(attr.vlIndex, val);
                }
              }
              else
              {
                ((BinaryData)lObject.GetValue(attr, false)).InternalSetArray(GetValue(attr.dsIndex, attr.ValueType));
              }
            }
          }
          foreach (DMLink lLink in lObject.Links)
          {
            // Links without a column are skipped. A null ID becomes -1 through the object overload
            // of InternalSetObjectID.
            if (lLink.Descriptor.Column != string.Empty)
            {
              if (lLink.Descriptor.dsIndex == -1)
              {
                lLink.Descriptor.dsIndex = GetFieldIndex(lLink.Descriptor.Column);
              }
              lLink.InternalSetObjectID(GetValue(lLink.Descriptor.dsIndex, typeof(long)));
            }
          }
          lObject.Status = eObjectStatus.Saved;
        }
        while (Next());
      }
      finally
      {
        this.CloseDataSet();
      }
    }
    internal void SaveData(DMObject aObject)
    {
      InternalSaveData(aObject);
    }
    internal void DeleteData(DMObject aObject)
    {
      InternalDeleteData(aObject);
    }
    internal void Commit()
    {
      InternalCommit();
    }
    internal void RollBack()
    {
      InternalRollBack();
    }
    internal void BeginTransaction()
    {
      InternalBeginTransaction();
    }

    #endregion

    /// <summary>
    /// Generates IDs in a provider-specific way. DataManager.GetNextID calls it only for
    /// data-source objects.
    /// </summary>
    public abstract long GetNextID(DMObject aObject);

    #region DataStorage

    protected internal abstract bool GetInfo(string aCode, Stream aData);
    protected internal abstract void SetInfo(string aCode, Stream aData);

    /// <summary>
    /// Asks the subclass to copy the bytes stored for aCode into a memory stream, then deserializes
    /// them with BinaryFormatter. A missing key or an empty stream gives null.
    /// </summary>
    public object GetInfo(string aCode)
    {
      BinaryFormatter lFormatter = new BinaryFormatter();
      MemoryStream lStream = new MemoryStream();
      try
      {
        if (!GetInfo(aCode, lStream))
        {
          return null;
        }
        
        // The subclass has just written into the stream, so it is rewound before the length check
        // and before reading.
        lStream.Position = 0;
        if (lStream.Length == 0)
        {
          return null;
        }
        return lFormatter.Deserialize(lStream);
      }
      finally
      {
        lStream.Dispose();
      }
    }
    /// <summary>
    /// Serializes aValue into a memory stream and rewinds it, so the subclass reads from the start
    /// when it stores the bytes under aCode.
    /// </summary>
    public void SetInfo(string aCode, object aValue)
    {
      BinaryFormatter lFormatter = new BinaryFormatter();
      MemoryStream lStream = new MemoryStream();
      lFormatter.Serialize(lStream, aValue);
      lStream.Position = 0;
      try
      {
        SetInfo(aCode, lStream);
      }
      finally
      {
        lStream.Dispose();
      }
    }

    #endregion

    #region Версионность
  
    /// <summary>
    /// Reads the value stored under "Model_" plus the model code and parses it as a Version; for
    /// example, code Main is looked up as Model_Main. No stored value gives null. A value that
    /// cannot be parsed, including one that is not a string, raises VersionException.
    /// </summary>
    public Version GetVersion(string aDataModel)
    {
      object ver = GetInfo("Model_" + aDataModel);
      if (ver == null)
      {
        return null;
      }
      try
      {
        return new Version(ver as string);
      }
      catch 
      {
        throw new VersionException(string.Format(Resource.WrongDSVersionFormat_fmt, ver.ToString()));
      }
    }

    /// <summary>
    /// Stores the Version as its string form, which GetVersion parses back with new Version.
    /// </summary>
    public void SetVersion(string aModelCode, Version aVersion)
    {
      SetInfo("Model_" + aModelCode, aVersion.ToString());
    }

    #endregion

    #region Выполнение обновлений

    ///<summary>Событие возникает после выполнения команды обновления</summary>
    public event UpdateCommandExecutedEventHandler UpdateCommandExecuted;

    /// <summary>
    /// Запускает выполнение команд (update scripts)
    /// </summary>
    /// <param name="commands">Массив команд для выполнения</param>
    protected void InternalRunSQL(string[] commands)
    {
      // Each command gets event args with its index and the total count. Empty entries are skipped
      // without an event, so observers can see gaps in CurrentCommandIndex.
      for (int i = 0; i < commands.Length; i++)
      {
        UpdateCommandExecutedEventArgs e = new UpdateCommandExecutedEventArgs();
        e.CurrentCommand = commands[i];
        e.CurrentCommandIndex = i;
        e.CommandsCount = commands.Length;
        if (!string.IsNullOrEmpty(commands[i]))
        {
          try
          {
            fCommand.CommandText = commands[i];
            fCommand.ExecuteNonQuery();
            this.RaiseUpdateCommandExecuted(this, e); //Сообщаем о успешной компиляции
          }
          catch (DbException ex)
          {
            e.CommandException = ex;
            this.RaiseUpdateCommandExecuted(this, e); //Сообщаем об ошибке
            // After reporting, the rethrow stops the loop, so later commands are not run.
            throw; //and break...
          }
        }
      }
    }

    /// <summary>
    /// Выполняет команды отката обновления (игнорируя ошибки). Очевидно, предыдущие команды выполнились с ошибкой.
    /// </summary>
    /// <param name="commands">Массив команд для выполнения</param>
    protected void InternalRunRollbackSQL(string[] commands)
    {
      // Откатываем изменения путем выполнения команд отката 
      for (int i = 0; i < commands.Length; i++)
      {
        // Errors are swallowed one command at a time, so every rollback statement is attempted
        // even when earlier ones fail.
        if (!string.IsNullOrEmpty(commands[i]))
        {
          fCommand.CommandText = commands[i];
          try
          {
            fCommand.ExecuteNonQuery();
          }
          catch (Exception) { }
        }
      }
    }

    /// <summary>
    /// Обновляет базу данных, выполняя комманды модификации
    /// </summary>
    /// <param name="aSQL">Скрипты обновления</param>
    /// <param name="aRollbackSQL">Скрипты отката обновления</param>
    /// <param name="aVersion">Версия конфигурации на которую нужно перейти</param>
    /// <param name="aModelCode">Имя конфигурации</param>
    /// <returns>Сообщение, возвращаемое после выполнения команды</returns>
    public bool RunUpdate(string aSQL, string aRollbackSQL, Version aVersion,
      string aModelCode)
    {
      // Runs all update commands and records the new model version inside one transaction. On a
      // DbException that transaction is rolled back, the rollback script then runs outside it, and
      // the method returns false.
      string[] commands = PrepareSQL(aSQL);

      string[] rollbackcommands = PrepareSQL(aRollbackSQL);

      bool result = true;
      this.InternalBeginTransaction();
      try
      {
        this.InternalRunSQL(commands);
        this.SetVersion(aModelCode, aVersion);
        this.InternalCommit();
      }
      catch (DbException)
      {
        result = false;
        this.InternalRollBack();
        InternalRunRollbackSQL(rollbackcommands);
      }
      return result;
    }

    protected virtual string[] PrepareSQL(string aSQL)
    {
      string[] commands = new string[] { };
      if (!string.IsNullOrEmpty(aSQL))
      {
        // Line endings are normalized so that each line ends in a single \n, where the
        // line-comment pattern stops.
        aSQL = aSQL.Replace("\r\n", "\n");

        // Регулярное выражение удаляет символы комментария /**, **/
        Regex lBlockComments = new Regex(@"/\*.*?\*/", RegexOptions.Singleline);
        aSQL = lBlockComments.Replace(aSQL, "");

        // Регулярное выражение удаляет, комментарии --
        Regex lLineComments = new Regex(@"--.*");
        aSQL = lLineComments.Replace(aSQL, "");

        commands = aSQL.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < commands.Length; i++)
        {
          commands[i] = commands[i].Trim();
          // Newlines inside a statement become spaces, so each command is a single line.
          commands[i] = commands[i].Replace("\n", " ");
        }
      }
      return commands;
    }

    /// <summary>
    /// InternalRunSQL calls this for both successful and failed commands. Handlers tell them apart
    /// by whether CommandException is null.
    /// </summary>
    protected void RaiseUpdateCommandExecuted(object sender,
      UpdateCommandExecutedEventArgs e)
    {
      if (UpdateCommandExecuted != null)
      {
        UpdateCommandExecuted(sender, e);
      }
    }

    #endregion
  }

  ///<summary>Класс события сообщает информацию о результатах выполнения команды обновления</summary>
  public class UpdateCommandExecutedEventArgs : EventArgs
  {
    /// <summary>
    /// Общее число суманд которые нужно будет выполнить в процессе обновления
    /// </summary>
    public int CommandsCount { get; set; }

    /// <summary>
    /// Порядковый номер текушей команды обновления, которая была выполнена
    /// </summary>
    public int CurrentCommandIndex { get; set; }

    /// <summary>
    /// Текст текушей команды обновления, которая была выполнена
    /// </summary>
    public string CurrentCommand { get; set; }

    /// <summary>
    /// Исключение, которое было брошено при выполнении команды обновления
    /// </summary>
    public Exception CommandException { get; set; }
  }
}
