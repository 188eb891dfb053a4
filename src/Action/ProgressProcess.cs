using System;

namespace Kernel.Action
{
    /// <summary>Вызывается для информировании о прогрессе выполнения.</summary>
    public delegate void OnProgressEvent(string aStepName, int aProgress, ref bool aContinue);
}
