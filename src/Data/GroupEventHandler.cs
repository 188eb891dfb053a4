using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Kernel.Description;

namespace Kernel.Data
{
    /// <summary>
    /// Делегат для обработки событий, связанных с объектами
    /// </summary>
    public delegate object GroupEventHandler(object aData);
}
