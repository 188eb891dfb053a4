namespace Kernel.Description
{
    #region BusinessRuleType
    /// <summary>Вид бизнес правила.</summary>
    public enum BusinessRuleType
    {
        /// <summary>Пользовательское правило.</summary>
        Custom,
        /// <summary>Правило на VBScript.</summary>
        VBScript
    }
    #endregion BusinessRuleType
}
