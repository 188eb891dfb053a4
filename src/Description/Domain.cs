using System.ComponentModel;
using System.Xml;
using Kernel.Data;

namespace Kernel.Description
{
    /// <summary> Зеленая таблица описания домена данных.</summary>
    public class Domain : CustomDescription
    {
        private DescriptionsList<Check> checks = new DescriptionsList<Check>();

        /// <summary> Конструктор. </summary>
        /// <param name="aOwner"> Совладелец.</param>
        public Domain(CustomDescription aOwner) : base(aOwner)
        {
        }

        /// <summary> Разобрать тело тега. </summary>
        /// <param name="aNode"> Узел.</param>
        /// <param name="aDefault"> Значение по умолчанию.</param>
        protected override void ReadData(XmlElement aNode, bool aDefault)
        {
            base.ReadData(aNode, aDefault);
            ID = System.Convert.ToInt64(aNode.GetAttribute("ID"));
            ReadSection(aNode, aDefault, "Check", Checks, typeof(Check));
        }

        /// <summary>
        /// Запись тела тега.
        /// </summary>
        /// <param name="aNode">Узел.</param>
        protected override void WriteData(XmlElement aNode)
        {
            base.WriteData(aNode);
            if (Default)
            {
                return;
            }
            aNode.SetAttribute("ID", ID.ToString());
            WriteSection(aNode, "Check", checks);
        }

        /// <summary> Идентификатор в БД.</summary>
        public long ID { get; set; }

        /// <summary> Список правило проверки данных в библиотеке.</summary>
        [Browsable(false)]
        public DescriptionsList<Check> Checks
        {
            get { return checks; }
        }
    }
}
