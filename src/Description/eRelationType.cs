namespace Kernel.Description
{
    #region eRelationType
    /// <summary>Вид связи.</summary>
    public enum eRelationType
    {
        /// <summary>1 - 1.</summary>
        OneToOne,
        /// <summary>1 - N.</summary>
        OneToMany,
    }
    #endregion eRelationType
}
