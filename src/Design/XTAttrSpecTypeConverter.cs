/*
 * Drop-down converters for a property grid that point a property at one attribute of the edited
 * Entity, at one domain of the data model behind a CustomDescription, or at nothing. Each
 * converter lists the sentinel "(none)" followed by the codes and maps a chosen code back to its
 * object through the collection's string indexer. Each shows null as "(none)", so the sentinel
 * text must stay identical in all three methods.
 */
using System;
using System.ComponentModel;
using Kernel.Description;

namespace Kernel.Design
{
    public class AttributeTypeConverter : StringConverter
    {
        /// <summary>
        /// Supported and exclusive together make the grid show a closed list, so only listed codes
        /// reach ConvertFrom.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Entity entity = context.Instance as Entity;

            // The array has one slot more than there are attributes, for the leading "(none)".
            // With attributes A and B the list is {"(none)", "A", "B"}.
            string[] strArray = new string[entity.Attributes.Count + 1];

            strArray[0] = "(none)";

            for (int i = 0; i < entity.Attributes.Count; i++)
            {
                strArray[i + 1] = entity.Attributes[i].Code;
            }

            return new StandardValuesCollection(strArray);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            Entity entity = context.Instance as Entity;

            // The sentinel becomes null, which clears the reference. Any other text is looked up
            // by its code.
            if ((string)value == "(none)")
            {
                return null;
            }
            return entity.Attributes[(string)value];
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Null is shown as the sentinel so that an empty reference matches the first list
            // entry. Other values use StringConverter's default text conversion.
            if (value == null)
            {
                return "(none)";
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }

    public class DomainTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Domains come from the DataModel of the CustomDescription being edited, not from a
            // single entity.
            DataModel model = (context.Instance as CustomDescription).DataModel;

            // With no domains the list holds only "(none)".
            string[] strArray = new string[model.Domains.Count + 1];

            strArray[0] = "(none)";

            for (int i = 0; i < model.Domains.Count; i++)
            {
                strArray[i + 1] = model.Domains[i].Code;
            }

            return new StandardValuesCollection(strArray);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            DataModel model = (context.Instance as CustomDescription).DataModel;

            if ((string)value == "(none)")
            {
                return null;
            }
            return model.Domains[(string)value];
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return "(none)";
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
