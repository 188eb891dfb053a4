using Kernel.Description;

namespace Kernel.Data
{
    /// <summary>
    /// Правила проверки ограничений.
    /// </summary>
    public enum BoundsRules
    {
        /// <summary>Исключить обе границы.</summary>
        ExludeBoth,
        /// <summary>Включить нижнюю границу.</summary>
        IncludeMin,
        /// <summary>Включить верхнюю границу.</summary>
        IncludeMax,
        /// <summary>Включить обе границы.</summary>
        IncludeBoth
    }
}
