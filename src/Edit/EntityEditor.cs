using System;
using Kernel.Data;

namespace Kernel.Edit
{
    #region ObjectAllowChangingEventHandler
    /// <summary>
    /// Delegate. Diligate for ObjectAllowChange event.
    /// </summary>
    public delegate void ObjectAllowChangingEventHandler(object sender, ObjectAllowEventArgs e);
    #endregion ObjectAllowChangingEventHandler

    #region eHandlerType
    /// <summary>
    /// Redaction data type.
    /// </summary>
    public enum eHandlerType
    {
        /// <summary>
        /// Attribute.
        /// </summary>
        Attribute,
        /// <summary>
        /// Relationship
        /// </summary>
        RelationShip,
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Function
        /// </summary>
        Function
    }
    #endregion eHandlerType
}
