using System;
using System.Collections.Generic;
using Kernel.Data;
using Kernel.Description;

namespace Kernel.Data.Exchange
{
	/// <summary>
	/// Загрузчик данных.
	/// </summary>
	public class Import: CustomChanger
	{
		#region Поля

		/// <summary>
		/// Обработчик событий процесса дмпорта данных
		/// </summary>
		private IImportHandler importHandler;
		#endregion Поля

		#region Методы

#region Инициализация и удаление объектов

		private Import()
		{
			fromDM = new DataManager();
		}

#endregion Инициализация и удаление объектов

		/// <summary>
		/// Осуществляет сопоставление одного объекта другому.
		/// </summary>
		/// <param name="aFrom">Объект, которым будет заменен aTo. </param>
		/// <param name="aTo">Объект на место которого встанет aFrom. </param>
		/// <remarks>
		/// Сопоставление выглядит так – взяли объект “aFrom”(который боле в импортируемых данных не существует), и все исходящие ролевые связи и прочие связи 
		/// “направить” на объект “aTo”(который хотим “заменить” объектом “aFrom”).
		/// </remarks>
		private void MatchObjects(DMObject aFrom, DMObject aTo)
		{
			//Прогоняем по всем атрибутам.
			foreach (Kernel.Description.Attribute lAttr in aFrom.Descriptor.Attributes)
				//Отсеиваем расчетные атрибуты.
				if (!lAttr.Calculated)
				{
					//BLOB аогоит особняком
					if (lAttr.IsBinaryData)
					{
						(aTo.GetValue(lAttr,true) as BinaryData).Value = (aFrom.GetValue(lAttr,true) as BinaryData).Value;
					}
					else
					{
						aTo.SetValue(lAttr, aFrom.GetValue(lAttr, true), true);
					}
				}

			//Прогоняем по всем ролевым связям                                               
			foreach (Kernel.Description.RelationShip lRS in aFrom.Descriptor.inRS)
				if ((lRS.RoleType == eRoleType.Link) && (lRS.DataType == eDataType.DataSource))
				{
					if (lRS.Column != string.Empty)
					{
						//Находим на кого направлена ссылка в импортируемой модели.
						DMObject lObject = aFrom.GetLink(lRS).Object;
						if (lObject != null)
						{
							aTo.GetLink(lRS).Object =
								toObjects[fromObjects.IndexOf(lObject)];
						}
						else
							aTo.GetLink(lRS).Object = null;
					}
				}
			//Прогоняем по всем связям, для определения необходимости замены всех
			//потомков
			foreach (Kernel.Description.RelationShip lRship in aFrom.Descriptor.outRS)
				if (CanBeUsedInDE(lRship) && ((lRship.DEOptions & DEOptions.Replacement) == DEOptions.Replacement))
				{
					if (((lRship.DEOptions & DEOptions.Mandatory) == DEOptions.Mandatory)
						|| (aFrom.Childs(lRship).Count > 0))
						aTo.Childs(lRship).Clear();
				}
			//Добавляем в список определения связи объектов.
			fromObjects.Add(aFrom);
			toObjects.Add(aTo);
		}

		public bool CompareByKey(DMObject aImported, DMObject aExisting)
		{
			//Проверка на идентичность дескрипторов объектов.
			if ((aImported.Descriptor != aExisting.Descriptor) || (!aImported.Descriptor.IsKeyExists))
				return false;

			//проверка атрибутов
			foreach (Kernel.Description.Attribute lAtr in aImported.Descriptor.Attributes)
				if (lAtr.PartOfKey)
					if (DMObject.Compare(aImported, aExisting, lAtr.Index) != 0)
						return false;

			//проверка ролевых связей
			foreach (RelationShip lRs in aImported.Descriptor.inRS)
				if (lRs.RoleType == eRoleType.Link)
					if (lRs.PartOfKey)
						if (((aImported.GetLink(lRs).ObjectID == -1) && (aExisting.GetLink(lRs).ObjectID != -1)) ||
							((aImported.GetLink(lRs).ObjectID != -1) && (aExisting.GetLink(lRs).ObjectID == -1)))
							return false;
						else if (aImported.GetLink(lRs).ObjectID != -1)
						{
							Int32 lIndex = fromObjects.IndexOf(aImported.GetLink(lRs).Object);
							if (toObjects[lIndex] != aExisting.GetLink(lRs).Object)
								return false;
						}
			return true;
		}

		public bool IsEqual(DMObject aImported, DMObject aExisting)
		{
			//Атрибуты
			foreach (Kernel.Description.Attribute lAtr in aImported.Descriptor.Attributes)
				if (!lAtr.IsBinaryData)
					if (!IsEqual(aImported, aExisting, lAtr))
						return false;

			//Ролевые связи
			foreach (RelationShip lRs in aImported.Descriptor.inRS)
				if ((lRs.RoleType == eRoleType.Link) && (lRs.DataType == eDataType.DataSource))
					if (!IsEqual(aImported, aExisting, lRs))
						return false;

			return true;
		}

		public bool IsEqual(DMObject aImported, DMObject aExisting, RelationShip aRshp)
		{
			//Сравниваем только ролевые
			//Сравнение ссылок
			if (((aImported.GetLink(aRshp).ObjectID == -1) && (aExisting.GetLink(aRshp).ObjectID != -1)) ||
				((aImported.GetLink(aRshp).ObjectID != -1) && (aExisting.GetLink(aRshp).ObjectID == -1)))
				return false;
			if (aExisting.GetLink(aRshp).Object != GetMatchedObject(aImported.GetLink(aRshp).Object))
				return false;

			return true;
		}

		public bool IsEqual(DMObject aImported, DMObject aExisting, Kernel.Description.Attribute aAttr)
		{
			//Сравнение атрибутов
			if (aAttr.IsBinaryData)
				return true;
			if (DMObject.Compare(aImported, aExisting, aAttr.Index)!=0)
				return false;

			return true;
		}

		/// <summary>
		/// Поиск обьекта, эквиваленитного данному.
		/// </summary>
		/// <param name="aFromIndex">Начиная с какого индекса производить поиск.</param>
		/// <param name="aImported">Объект, для которого ищется эквивалент.</param>
		/// <param name="aChallengers">Список объектов в котором ищем эквивалент</param>
		/// <returns>Эквивалентный объект, если он был найден, и null в противном случае.</returns>
		public DMObject FindEqual(DMObject aImported, List<DMObject> aChallengers, int aFromIndex)
		{
			for (int i = aFromIndex; i < aChallengers.Count; i++)
				if (IsEqual(aImported, aChallengers[i]))
					return aChallengers[i];
			return null;
		}

		private DMObject FindByKey(DMObject aImported, DMObjectList aExistingObjects)
		{
			foreach (DMObject lExisting in aExistingObjects)
				if (CompareByKey(aImported, lExisting))
					return lExisting;
			return null;
		}

		/// <summary>
		/// Создает копию существующего объекта.
		/// </summary>
		/// <param name="aDataSource">Объект который будет скопирован</param>
		/// <param name="aList">Список, объектов, объекты которого есть копия тех, что есть в импортируемой модели. </param>
		/// <param name="aGenerateID">Указывать ли, что при создании копии, идентифиактор нужно сгенерировать.</param>
		/// <returns>Копия объекта.</returns>
		private DMObject CreateCopy(DMObject aDataSource, DMObjectList aList, bool aGenerateID)
		{
			DMObject lResult = aList.InitializeObject();
			if (aGenerateID)
				lResult.ID = toDM.DataSource.GetNextID(lResult);
			else
				lResult.ID = aDataSource.ID;
			toDM.Modifications.Add(new ObjectCreated(lResult));            // Добавляем как свежесозданный объект
			for (Int32 i = 0; i < aDataSource.fValues.Length; i++)
			{
				if (aDataSource.fValues[i] is BinaryData)
					(lResult.fValues[i] as BinaryData).InternalSetArray((aDataSource.fValues[i] as BinaryData).GetArray());
				else
					lResult.fValues[i] = aDataSource.fValues[i];
			}
			foreach (Kernel.Description.RelationShip lRShip in aDataSource.Descriptor.inRS)
				if ((lRShip.RoleType == eRoleType.Link) && (lRShip.DataType == eDataType.DataSource))
					if ((lRShip.Column != string.Empty) && (aDataSource.GetLink(lRShip).Object != null))
						lResult.GetLink(lRShip).
							InternalSetObjectID(GetMatchedObject(aDataSource.GetLink(lRShip).Object).ID);
			// Если список упорядоченный, то его нужно переупорядочить
			if (aDataSource.Descriptor.SortType != eSortType.None && lResult.List.Count > 1)
			{
				lResult.List.fObjects.Remove(lResult);
				Int32 lBeginIndex = lResult.List.fObjects.BinarySearch(lResult);
				if (lBeginIndex < 0)
					lBeginIndex = Math.Abs(lBeginIndex) - 1;
				lResult.List.fObjects.Insert(lBeginIndex, lResult);
			}
			//Добавляем в список определения связи объектов.
			fromObjects.Add(aDataSource);
			toObjects.Add(lResult);
			return lResult;
		}

		//Для каждого объекта
		private object GroupExecute(object aData)
		{
			string[] lInfo = (string[])fromDM.DataSource.GetInfo("Order");
			// Если объект не содержит такого раздела, то это какого то другого типа файл!!
			if (lInfo == null)
				throw new IEException(Resource.WrongIEDataSource);

			Boolean lProceed = true;
			for (Int32 i = 0; i < lInfo.Length; i++)
			{                                        //Производим вставку объекта
				DMObject lFrom = DMObject.FindObjectByPath(fromDM, lInfo[i]);
				DMObjectList lChallengersList = null;
				if (lFrom.Owner == null)
					lChallengersList = toDM.GetObjects(lFrom.List.Descriptor.Code);
				else
				{
					Int32 lIndex = fromObjects.IndexOf(lFrom.Owner);
					lChallengersList = toObjects[lIndex].Childs(lFrom.List.Descriptor.Code);
				}

				try
				{//Если стоит ориентация на замену.
					if ((lFrom.List.Descriptor.DEOptions & DEOptions.Replacement) == DEOptions.Replacement)
					{
						//Делаем ориентацию на замену для дочерних объектов.
						CreateCopy(lFrom, lChallengersList, true);
						continue;
					}
					//ориентации на сверку. если список связи является однозначным.
					if (lChallengersList.Descriptor.RelationType == eRelationType.OneToOne)
					{//Если объект еще не найден (в списке в неоднозначной связи всегда будет еще не найден)
						//Сверяем с имеющимся однозначным.
						if (lChallengersList.Count == 0)
						{//проверить.
							CreateCopy(lFrom, lChallengersList, true);
							continue;
						}
						else
						{
							//в однозначных список недопустимо для матчинга, если он не один. см. MatchObject
							//выполнение обязательно
							MatchObjects(lFrom, lChallengersList.First);
							continue;
						}
					}
					//ориентации на ConflictFree
					{
						//если матч определен в коде объекта - то матчим
						if (lFrom is ICustomMatching)
						{
							List<DMObject> lCustomVariants = new List<DMObject>();
							foreach (DMObject lChallenger in lChallengersList)
							{
								//уже сопоставленные кандидаты пропускаем
								if (toObjects.IndexOf(lChallenger) == -1)
								switch (((ICustomMatching)lFrom).CanBeMatched(lChallenger,this))
								{
									case MatchingResult.Exact:
										//нашелся однозначный матч, пробую выполнить процедуру сопоставления
										MatchObjects(lFrom, lChallenger);
										continue;
									case MatchingResult.Yes:
										lCustomVariants.Add(lChallenger); //добавляем кандидата
										continue;
									case MatchingResult.No:
										continue;
								}
							}
							if (fromObjects.IndexOf(lFrom) == -1)
							{  //если объект еще не матчен
								if (lCustomVariants.Count == 0)
								{ //если подходящих кандидатов нет
									CreateCopy(lFrom, lChallengersList, true);
								}
								else
								{//если есть кандидаты то предложить выбор.
									OfferUserToMatch(lFrom, lCustomVariants, lChallengersList);
								}
							}
							continue;
						}
					}
					//если тип объекта - справочник по умолчанию ищем по ключу
					if (lFrom.IsDefault)
					{
						DMObject lExisting = lChallengersList.GetObject(lFrom.ID);
						if (lExisting == null)
						{
							CreateCopy(lFrom, lChallengersList, false);
						}
						else
						{
							MatchObjects(lFrom, lExisting);
						}
						continue;
					}
					//если есть PK ищем объекты с такимже
					if (lFrom.Descriptor.IsKeyExists)
					{
						DMObject lKeyExisting = FindByKey(lFrom, lChallengersList);
						if (lKeyExisting == null)
						{
							CreateCopy(lFrom, lChallengersList, true);
						}
						else
						{
							MatchObjects(lFrom, lKeyExisting);
						}
						continue;
					}
					//ищем варианты по умолчанию
					{
						List<DMObject> lVariants = FindVariants(lChallengersList);
						if (lVariants.Count == 0)
						{   //если не нашли, то создаем копию
							CreateCopy(lFrom, lChallengersList, true);
						}
						else
						{   //если нашли, то наверное предложить пользователю решить
							OfferUserToMatch(lFrom, lVariants, lChallengersList);
						}
						continue;
					}
				}
				finally
				{
					importHandler.OnObjectImported(lFrom, i * 100 / lInfo.Length, ref lProceed);
					if (!lProceed)
						throw new IEAbortedException();
				}
			}
			return null;
		}

		//Предложение выбора пользователю.
		private void OfferUserToMatch(DMObject aFrom, List<DMObject> aChallengers, DMObjectList aList)
		{
			bool lProceed = true;
			
			DMObject lToMatched = importHandler.MatchObject(aFrom, aChallengers, this, ref lProceed);
			if (!lProceed)
				throw new IEAbortedException();
			if (lToMatched != null)
			{//Объект сопоставлен.
				MatchObjects(aFrom, lToMatched);
			}
			else
			{//Объект не сопоставлен.
				CreateCopy(aFrom, aList, true);
			}
		}

		private List<DMObject> FindVariants(DMObjectList aList)
		{
			List<DMObject> lVariants = new List<DMObject>();
			foreach (DMObject lItem in aList)
				if (toObjects.IndexOf(lItem) == -1)
					lVariants.Add(lItem);

			return lVariants;
		}

		#endregion Методы

		public static Results Execute(string aDataSource, DataManager aTarget, IImportHandler aImportHandler)
		{
			Results lResults;            //здесь хранится результат работы операции
			lResults = new Results();
			lResults.Action = Action.Import;

			//класс выполняющий операцию
			Import lOperation = new Import();
			//Устанавливаем источник данных
			lOperation.fromDM.SetDataSource(aDataSource);
			lOperation.fromDM.DataSource.Connected = true;
			//устанавливаем описание
			lOperation.fromDM.DataModel = aTarget.DataModel;

			lOperation.toDM = aTarget;

			//Загружаем конфигурации единиц измерений
			lOperation.fromDM.UnitSystem = lOperation.toDM.UnitSystem;

			//устанавливаем режим ипорта объекта
			lOperation.toDM.Copying = true;

			//Сохраняем и отключаем контроллер доступа
			CustomDataAccessController lLastAccessController = lOperation.toDM.DataAccessController;
			lOperation.toDM.DataAccessController = null;
			lOperation.importHandler = aImportHandler;
			
			try
			{//обработка исключений. выполнение операции
				lOperation.toDM.ExecuteActionAsGroup(new GroupEventHandler(lOperation.GroupExecute), null, Resource.ImportData);
				lResults.State = State.Complited;
				lResults.Count = lOperation.toObjects.Count;
			}
			catch (IEAbortedException)
			{
				lResults.State = State.Aborted;
			}
			catch (IEException e)
			{
				lResults.State = State.Error;
				lResults.Error = e.Message;
			}
			catch (ApplicationException e)
			{
				//Добавил для более правильной обработки - с ApplicationException работа закончена.
				//Так как при завершении работы работы прервавать блоки finally.
				lResults.State = State.Error;
				lResults.Error = e.Message;
			}
			finally
			{
				//отключаем преобразование единиц измерения
				lOperation.fromDM.UnitSystem = null;

				//востанавливаем режим ипорта объекта
				lOperation.toDM.Copying = false;
				//Восстанавливаем контроллер доступа
				lOperation.toDM.DataAccessController = lLastAccessController;

				//Закрываем операцию
				lOperation.Dispose();
			}
			return lResults;
		}

		public override void Dispose()
		{
			fromDM.Dispose();
			base.Dispose();
			importHandler = null;
		}
	}

	/// <summary>
	/// Результат выполнения операции импорта/экспорта.
	/// </summary>
	public struct Results
	{
		private State state;

		private Action action;

		/// <summary>
		/// Выполненная операция.
		/// </summary>
		public Action Action
		{
			get { return action; }
			internal set { action = value; }
		}

		/// <summary>
		/// Состояния, в которых может быть прервана (завершена) операция.
		/// </summary>
		public State State
		{
			get { return state; }
			internal set { state = value; }
		}

		private String error;

		/// <summary>
		/// Ошибка возникшая в процессе операции
		/// </summary>
		public String Error
		{
			get { return error; }
			internal set { error = value; }
		}

		private Int32 count;

		/// <summary>
		/// Количество данных импортированных/экспортированных в процессе операции.
		/// </summary>
		public Int32 Count
		{
			get { return count; }
			internal set { count = value; }
		}

		/// <summary>
		/// Формирует моссаг, описывающий результат выполнения операции 
		/// </summary>
		public string Message
		{
			get
			{
				switch (State)
				{
					case State.Complited:
						return
							string.Format(Action == Action.Export ? Resource.ExportComplited : Resource.ImportComplited, Count);
					case State.Aborted:
						return string.Format(Resource.AbortedByUser, new object[0]);
					case State.Error:
						return string.Format(Action == Action.Export ? Resource.ExportError : Resource.ImportError, error);
					default:
						return string.Empty;
				}
			}
		}
	}
}
