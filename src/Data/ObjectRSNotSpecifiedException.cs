/*
 * Reports an object whose required relationship is unset. The static checks throw it when a link
 * points to no object or an owner relationship has no children, and Message builds the error text
 * from the stored relationship code.
 */
namespace Kernel.Data
{
	#region ObjectRSNotSpecifiedException
	/// <summary>
	/// Сообщение об ошибке
	/// </summary>
	public class ObjectRSNotSpecifiedException : ObjectCustomException
	{
		private string code;
		/// <summary>
		/// Конструктор
		/// </summary>
		public ObjectRSNotSpecifiedException(DMObject aObject, string aCode): base(aObject)
		{
			this.code = aCode;
		}
		/// <summary>
		/// Проверить, указана ли связь
		/// </summary>
		public static void Check(DMObject aObject, string aCode)
		{
			Kernel.Description.RelationShip r = aObject.Descriptor.GetRS(aCode);
			// The link test applies only when the object is on the Entity_2 side, and the owner
			// test below only when it is on the Entity_1 side with an empty child list. A
			// relationship matching neither case is not checked.
			if (r.Entity_2 == aObject.Descriptor && r.RoleType == Description.eRoleType.Link && aObject.GetLink(r).Object == null)
				throw new ObjectRSNotSpecifiedException(aObject, r.Code);
			if (r.Entity_1 == aObject.Descriptor && r.RoleType == Description.eRoleType.Owner && aObject.Childs(r).First == null)
				throw new ObjectRSNotSpecifiedException(aObject, r.Code);
		}
		/// <summary>
		/// Проверить, указана ли связь. Если не указана "указатель" - сгенерировать Exception.
		/// </summary>
		public static void Check(DMLink aLink)
		{
			if (aLink.Object == null)
				throw new ObjectRSNotSpecifiedException(aLink.Owner, aLink.Descriptor.Code);
		}

		public override string Message
		{
			get
			{
				return string.Format(Resource.err_fmt3_ObjectRSNotSpecified, Object.Descriptor.Name, Object.ToString(), Object.Descriptor.GetRS(code).Name);
			}
		}
	}
	#endregion
}
