using System;
using System.Collections.Generic;
using Kernel.Data.Exchange;

namespace Kernel.Data.Exchange
{
	/// <summary>
	/// Класс для обработки Scenario
	/// </summary>
	public class Element
	{
		private string relationShip;
		private bool exportChilds;
		private List<long> filter = new List<long>();

		/// <summary>
		/// Список идентификаторов объектов требующих обработки. Если List.Count = 0, то обрабатываются все объекты
		/// </summary>
		public List<long> Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		/// <summary>
		/// Признак - включать ли в сценарий дочернии объекты обрабатываемого объекта?
		/// </summary>
		public bool ExportChilds
		{
			get
			{
				return exportChilds;
			}
			set
			{
				exportChilds = value;
			}
		}
		/// <summary>
		/// Идентификатор RelationShip с типом информационного объекта, на основе которого будет фильтроваться список объектов, требующих обработки/
		/// </summary>
		public string RelationShip
		{
			get
			{
				return relationShip;
			}
			set
			{
				relationShip = value;
			}
		}
	}
	/// <summary>
	/// Exception for exch
	/// </summary>
	public class IEException : ApplicationException
	{	
		public IEException(string Message) : base(Message) {}
	}

	/// <summary>
	/// Aborted exception
	/// </summary>
	public class IEAbortedException : ApplicationException
	{
		public IEAbortedException(string Message) : base(Message) {}
		public IEAbortedException() : base(Resource.AbortedByUser) {}
	}
	/// <summary>
	/// Export class
	/// </summary>
	public class Export : CustomChanger
	{
		private ObjectExported onObjectExported;
		private int progress = 2;

		#region Constructor
		internal Export()
		{
			toDM = new DataManager();
		}
		#endregion

		#region Methods
		private int Execute(DMObject aObject)
		{
			//  Проверка, не было ли добавлено объект раньше
			int index = fromObjects.IndexOf(aObject);
			if (index!=-1)
				return index;		// объект уже есть в результирующих спиках объектов, возвращаем его индекс
			//  Поиск объекта-владельца объекта
			DMObjectList MasterList=null;	// ссылка на результирующий список объектов, в который будет добавлен объект aObject
			if (aObject.Owner==null)		// объект может не иметь объекта-владельца, если он является объектом источника данных, тогда вставляем его в начало списка всех объектов источника данных
				MasterList = toDM.GetObjects(aObject.List.Descriptor.Code);
			else
			{
				index = fromObjects.IndexOf(aObject.Owner);
				if (index==-1)
					index=Execute(aObject.Owner);
				// список объектов, находящихся в владении объекта-владельца, который принадлежит результирующему списку объектов импортируемого источника данных
				MasterList=toObjects[index].Childs(aObject.List.Descriptor);
			}
			// Экспорт объектов, на которые ссылается экспортируемый объект
			int x;
			foreach(Kernel.Description.RelationShip R in aObject.Descriptor.inRS)
				if (R.RoleType == Kernel.Description.eRoleType.Link && R.DataType == Kernel.Description.eDataType.DataSource && R.Column != String.Empty)
				{
					DMObject O = aObject.GetLink(R).Object;
					if (O != null)
						Execute(O);
				}
			// объект мог быть экспортирован вместе со своим владельцем как обязательный дочерний
			index = fromObjects.IndexOf(aObject);
			if (index != -1)
				return index;
			// Вставляем экспортированный объект в список объектов-владельца
            DMObject newObject = MasterList.InitializeObject();
			newObject.ID=aObject.ID;	// присваивание идентификатора
			toDM.Modifications.Add(new ObjectCreated(newObject));
			// тот же входной объект еще раз, чтобы гарантировано верно настроились RelationShip-ы
			newObject.ID=aObject.ID;
			// Копирование значений атрибутов объекта
			for(x=0; x<aObject.fValues.Length; x++)
				if (aObject.fValues[x] is BinaryData)
					(newObject.fValues[x] as BinaryData).InternalSetArray((aObject.fValues[x] as BinaryData).GetArray());					
				else
					newObject.fValues[x]=aObject.fValues[x];
			// сохраняем ссылки на RelationShip
			foreach(Kernel.Description.RelationShip R in aObject.Descriptor.inRS)
				if (R.RoleType == Kernel.Description.eRoleType.Link && R.DataType == Kernel.Description.eDataType.DataSource && R.Column != String.Empty)
				{
					DMObject O = aObject.GetLink(R).Object;
					if (O != null)
						newObject.GetLink(R).InternalSetObjectID(toObjects[ Execute(O) ].ID);
				}
			if (aObject.Descriptor.SortType != Kernel.Description.eSortType.None && newObject.List.Count > 1)
			{
				newObject.List.fObjects.Remove(newObject);
				int index1 = newObject.List.fObjects.BinarySearch(newObject);
				if (index1 < 0)
					index1 = Math.Abs(index1) - 1;
				newObject.List.fObjects.Insert(index1, newObject);
			}
			// запоминание пары объектов из источника и приемника данных
			fromObjects.Add(aObject);
			toObjects.Add(newObject);
			//
			if (onObjectExported != null)
			{
				bool abort = true;
				onObjectExported(aObject, ((progress - 1) * 100/progress - 50) * 2, ref abort);
				if (!abort)
					throw new IEAbortedException();
			}
			index=toObjects.Count-1;   // для использования в RelationShip
			// Экспорт обязательных дочерних объектов экспортируемого объекта
			foreach(Kernel.Description.RelationShip R in aObject.Descriptor.outRS)
				if (R.RoleType == Description.eRoleType.Owner && (R.DataType == Kernel.Description.eDataType.DataSource || R.DataType == Kernel.Description.eDataType.OwnerType))
				{
					DMObjectList L = aObject.Childs(R);
					if (L.DataType == Description.eDataType.DataSource)
						if (R.RelationType == Description.eRelationType.OneToOne && R.MandForEnt1 || (R.DEOptions & Description.DEOptions.Mandatory) == Description.DEOptions.Mandatory)
							foreach(DMObject O in L)
								Execute(O);
				}
			return index;
		}
		private void Execute(Kernel.Description.RelationShip aRS, bool aChilds, List<long> aFilter)
		{
			progress++;
			if (aRS.Entity_1 == null)
			{
				foreach(DMObject O in fromDM.GetObjects(aRS.Code))
					if (aFilter == null || aFilter.Count == 0 || aFilter.Contains(O.ID))
						Execute(O);
			}
			else
			{
				int count = fromObjects.Count;
				for(int i = 0; i < count; i++)
					if (fromObjects[i].Descriptor == aRS.Entity_1)
					{
						DMObjectList L = fromObjects[i].Childs(aRS);
						progress++;
						foreach(DMObject O in L)
							if (aFilter == null || aFilter.Count == 0 || aFilter.Contains(O.ID))
								Execute(O);
					}
			}
			if (aChilds)
				foreach (Description.RelationShip r in aRS.Entity_2.outRS)
					if (r.RoleType == Description.eRoleType.Owner && (r.DataType == Kernel.Description.eDataType.DataSource || r.DataType == Kernel.Description.eDataType.OwnerType))
						Execute(r, true, null);
		}
		private Results Execute(Scenario aScenario)
		{
			Results result = new Results();
			result.Action = Action.Export;
			try
			{
				foreach (Element e in aScenario.Elements)
				{
					Description.RelationShip r = fromDM.DataModel.RelationShips[e.RelationShip];
					Execute(r, e.ExportChilds, e.Filter);
				}
				string[] order = new string[toObjects.Count];
				for(int i = 0; i < toObjects.Count; i++)
					order[i] = DMObject.GetPathToObject(toObjects[i]);
				toDM.DataSource.SetInfo("Order", order);
				toDM.Save();
				if (onObjectExported != null && fromObjects.Count>0)
				{
					bool abort = true;
					onObjectExported(fromObjects[fromObjects.Count - 1], 100, ref abort);
					if (!abort)
						throw new IEAbortedException();
				}
				result.State = State.Complited;
				result.Count = fromObjects.Count;
			}
			catch(IEAbortedException)
			{
				result.State=State.Aborted;
			}
			catch(IEException Exc)
			{
				result.State = State.Error;
				result.Error=Exc.Message;
			}
			return result;
		}
		
		/// <summary>
		/// Экспорт данных по сценарию
		/// </summary>
		public static Results Execute(DataManager aDataSource, string aTarget, Scenario aScenario, ObjectExported OnObjectExported)
		{
			Export exp=new Export();
			exp.fromDM=aDataSource;
			exp.toDM.SetDataSource(aTarget);
			exp.toDM.DataModel = exp.fromDM.DataModel;
			exp.toDM.DataSource.Connected = true;
			exp.onObjectExported = OnObjectExported;
			try
			{
				return exp.Execute(aScenario);
			}
			finally
			{
				exp.Dispose();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			this.toDM.Dispose();
		}
		#endregion
	}
}
