/*
 * Text converters for the property grid: XMLElementNameConverter accepts only texts that are valid
 * XML names (Check.Data keys are written as XML attribute names), VersionStringConverter shows a
 * Version as its text and reads it back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Kernel.Design
{
    public class XMLElementNameConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return XmlConvert.VerifyName((string)value);
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class VersionStringConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return new Version((string)value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Version)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
