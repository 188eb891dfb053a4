/*
 * Provides the shared base for model descriptions: each has a code, a name, a comment and a list
 * of attached business rules, and reads and writes itself to XML. The virtual ReadData and
 * WriteData are extended per kind. ReadSection and WriteSection build or emit child lists by
 * creating one description per element and calling its ReadData or WriteData. Names may be stored
 * twice, plain and with a UI-language suffix from GetLanguageExt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml;

namespace Kernel.Description
{
    /// <summary>Базовое описание элемента модели данных.</summary>
    public class CustomDescription : IComparable
    {
        private string fCode;
        private string fName;
        /// <summary>Наименование на языке по умолчанию, если прочитано наименование на языке интерфейса.</summary>
        private string fDefaultName;
        private string fComment;
        /// <summary>Признак описания по умолчанию.</summary>
        protected bool fDefault;
        /// <summary>
        /// Keyed list that holds this description, set by ReadSection; the Code setter consults it
        /// to keep codes unique within that list.
        /// </summary>
        internal IDescriptionList OwnerList;
        /// <summary>Совладелец.</summary>
        protected CustomDescription fOwner;
        /// <summary>
        /// Starts true, so a description built in code counts as changed until ReadData or
        /// WriteData clears it.
        /// </summary>
        private bool fModified = true;
        /// <summary>Список прикрепленных БРИ.</summary>
        protected DescriptionsList<AttachedBusinessRule> attachedBusinessRules =
            new DescriptionsList<AttachedBusinessRule>();

        /// <summary>Конструктор.</summary>
        /// <param name="aOwner">Совладелец.</param>
        public CustomDescription(CustomDescription aOwner)
        {
            fOwner = aOwner;
        }

        /// <summary>Признак изменения описания.</summary>
        [Browsable(false)]
        public bool Modified
        {
            get { return fModified; }
            protected set { fModified = value; }
        }

        /// <summary>Получить тип реализации по умолчанию.</summary>
        /// <returns>Тип реализации.</returns>
        protected virtual Type GetDefaultRealisationClass()
        {
            return null;
        }

        /// <summary>Прочитать секцию описаний.</summary>
        /// <param name="aNode">Узел.</param>
        /// <param name="aDefault">Чтение по умолчанию.</param>
        /// <param name="aFilter">Имя тегов секции, пустая строка - все теги.</param>
        /// <param name="aList">Список для заполнения.</param>
        /// <param name="aType">Тип создаваемых описаний.</param>
        protected void ReadSection<TClass>(XmlElement aNode, bool aDefault, string aFilter,
            DescriptionsList<TClass> aList, Type aType) where TClass : CustomDescription
        {
            // A missing section element is treated as empty, which lets callers pass the result of
            // SelectSingleNode directly.
            if (aNode == null)
            {
                return;
            }
            foreach (XmlElement lNode in aNode.ChildNodes)
            {
                // An empty filter accepts every child element; otherwise only children whose tag
                // equals the filter are read, as with the BRCh tags for attached rules.
                if (aFilter == "" || aFilter == lNode.Name)
                {
                    // The type must have a constructor taking one CustomDescription; this
                    // description becomes the new item's owner, so the item can reach the
                    // DataModel through its owner chain while reading.
                    TClass lItem = (TClass)Activator.CreateInstance(aType, new object[] { this });
                    lItem.ReadData(lNode, aDefault);
                    lItem.OwnerList = aList;
                    aList.Add(lItem);
                }
            }
        }

        /// <summary>Получить суффикс языка текущего интерфейса.</summary>
        /// <returns>Суффикс языка или пустая строка.</returns>
        public static string GetLanguageExt()
        {
            // Maps a culture-name fragment to the attribute suffix used for localized names; when
            // several match, the first pair in this order wins.
            KeyValuePair<string, string>[] lExts = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ru", ".Ru"),
                new KeyValuePair<string, string>("sr", ".Sr")
            };
            // Matching is by substring of the UI culture name, so ru-RU yields .Ru, sr-Latn-RS
            // yields .Sr, and en-US yields an empty suffix.
            if (lExts.Any(t => Thread.CurrentThread.CurrentUICulture.Name.Contains(t.Key)))
            {
                return lExts.First(t => Thread.CurrentThread.CurrentUICulture.Name.Contains(t.Key)).Value;
            }
            return string.Empty;
        }

        /// <summary>Разобрать тело тега.</summary>
        /// <param name="aNode">Узел.</param>
        /// <param name="aDefault">Чтение по умолчанию.</param>
        protected virtual void ReadData(XmlElement aNode, bool aDefault)
        {
            fDefault = aDefault;
            fCode = aNode.GetAttribute("Code");
            // GetAttribute returns an empty string for an absent attribute, which the next steps
            // treat as no localized name.
            fName = aNode.GetAttribute("Name" + GetLanguageExt());
            // With suffix .Ru, Name.Ru=A and Name=B give fName A and fDefaultName B; with no
            // Name.Ru, fDefaultName stays null and fName falls back to B. With an empty suffix
            // both reads use the same Name attribute.
            fDefaultName = fName == string.Empty ? null : aNode.GetAttribute("Name");
            if (fName == string.Empty)
            {
                fName = aNode.GetAttribute("Name");
            }
            fComment = aNode.GetAttribute("Comment");
            ReadSection(aNode, aDefault, "BRCh", attachedBusinessRules, typeof(AttachedBusinessRule));
            fModified = false;
        }

        /// <summary>Записать секцию описаний.</summary>
        /// <param name="aNode">Узел.</param>
        /// <param name="aSectName">Имя тегов секции.</param>
        /// <param name="aSectionItems">Записываемые описания.</param>
        protected void WriteSection<T>(XmlElement aNode, string aSectName, IEnumerable<T> aSectionItems)
            where T : CustomDescription
        {
            if (aNode == null)
            {
                return;
            }
            foreach (CustomDescription lItem in aSectionItems)
            {
                // Descriptions loaded as defaults are skipped, so only items read with aDefault
                // false or created in code are written.
                if (!lItem.Default)
                {
                    XmlElement lNode = aNode.OwnerDocument.CreateElement(aSectName);
                    lItem.WriteData(lNode);
                    aNode.AppendChild(lNode);
                }
            }
        }

        /// <summary>Запись тела тега.</summary>
        /// <param name="aNode">Узел.</param>
        protected virtual void WriteData(XmlElement aNode)
        {
            // A default description writes no attributes at all.
            if (Default)
            {
                return;
            }
            aNode.SetAttribute("Code", fCode);
            // The plain Name attribute keeps the default-language name when one was read, so
            // saving under a localized UI does not overwrite it with the translated name.
            aNode.SetAttribute("Name", fDefaultName ?? fName);
            // The suffixed attribute is added only when the two names differ; in the earlier
            // example Name=B and Name.Ru=A are written back.
            if (fDefaultName != null && fDefaultName != fName)
            {
                aNode.SetAttribute("Name" + GetLanguageExt(), fName);
            }
            aNode.SetAttribute("Comment", fComment);
            WriteSection(aNode, "BRCh", attachedBusinessRules);
            fModified = false;
        }

        /// <summary>Совладелец.</summary>
        [Browsable(false)]
        public CustomDescription Owner
        {
            get { return fOwner; }
        }

        /// <summary>Код описания.</summary>
        public string Code
        {
            get { return fCode; }
            set
            {
                if (fCode != value)
                {
                    // A code already in the owning list is rejected before anything changes, so a
                    // failed rename leaves the item where it was.
                    if (OwnerList != null && OwnerList.Contains(value))
                    {
                        throw new Exception(string.Format("Object with code [{0}] already exists", value));
                    }
                    // The item is removed while it still has its old code and re-added after the
                    // new one is set, so the list never holds it under a stale code.
                    if (OwnerList != null)
                    {
                        OwnerList.Remove(this);
                    }
                    fCode = value;
                    if (OwnerList != null)
                    {
                        OwnerList.Add(this);
                    }
                    Modified = true;
                }
            }
        }

        /// <summary>Наименование.</summary>
        public string Name
        {
            get { return fName; }
            set
            {
                if (fName != value)
                {
                    fName = value;
                    Modified = true;
                }
            }
        }

        /// <summary>Комментарий.</summary>
        public string Comment
        {
            get { return fComment; }
            set
            {
                if (fComment != value)
                {
                    fComment = value;
                    Modified = true;
                }
            }
        }

        /// <summary>Описание по умолчанию.</summary>
        [Browsable(false)]
        public bool Default
        {
            get { return fDefault; }
        }

        /// <summary>Тип реализации.</summary>
        [Browsable(false)]
        public Type RealisationType
        {
            get
            {
                // A realisation registered for this code takes precedence; otherwise the type
                // comes from the overridable default, which is null in this base class.
                Type lType = RealisationOf.GetRealisationOf(Code);
                if (lType == null)
                {
                    lType = GetDefaultRealisationClass();
                }
                return lType;
            }
            // Assigned values are discarded; the type is worked out from the code on each read.
            set
            {
            }
        }

        /// <summary>Модель данных.</summary>
        [Browsable(false)]
        public DataModel DataModel
        {
            get
            {
                // Walks up the owner chain until it reaches the DataModel root; a chain that ends
                // without one yields null.
                if (this is DataModel)
                {
                    return this as DataModel;
                }
                if (Owner != null)
                {
                    return Owner.DataModel;
                }
                return null;
            }
        }

        /// <summary>Сравнение описаний по коду.</summary>
        /// <param name="obj">Описание для сравнения.</param>
        /// <returns>Результат сравнения кодов.</returns>
        public int CompareTo(object obj)
        {
            return string.Compare(Code, (obj as CustomDescription).Code);
        }

        /// <summary>Строковое представление.</summary>
        /// <returns>Код и наименование описания.</returns>
        public override string ToString()
        {
            // An asterisk prefix marks unsaved changes; code C1 named N gives * C1 (N).
            return string.Format("{0}{1} ({2})", fModified ? "* " : "", Code, Name);
        }
    }
}
