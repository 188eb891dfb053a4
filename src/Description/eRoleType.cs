namespace Kernel.Description
{
    #region eRoleType
    /// <summary>Роль связи.</summary>
    public enum eRoleType
    {
        /// <summary>Гость.</summary>
        Link,
        /// <summary>Владелец.</summary>
        Owner
    }
    #endregion eRoleType
}
