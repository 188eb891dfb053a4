/*
 * Exceptions for version checks. VersionException covers missing or unreadable versions.
 * MismatchVersionException also carries both compared versions: DataModel holds the program
 * model's version and DataSource holds the database's, as DataManager.CheckVersions passes them.
 */
using System;

namespace Kernel.Data
{
  public class VersionException : KernelException
  {
    public VersionException(string aMessage)
      : base(aMessage)
    {
    }
  }

  public class MismatchVersionException : VersionException
  {
    public MismatchVersionException(string aMessage, Version aDataModel, Version aDataSource) 
      : base(aMessage)
    {
      DataModel = aDataModel;
      DataSource = aDataSource;
    }

    /// <summary>
    /// Версия конфигурации ОбъектоДанных
    /// </summary>
    public Version DataModel { get; private set; }

    /// <summary>
    /// Версия отобранного набора данных
    /// </summary>
    public Version DataSource { get; private set; }
  }
}
