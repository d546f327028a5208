/*
 * Turns enum values into display text: a field with a non-empty Description attribute shows that
 * text, otherwise its name shows, and any target type other than string goes to the base
 * EnumConverter. Back from text, a field's Description gives that field; any other text goes to
 * the base EnumConverter (member names).
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace SMD3API
{
    public class MyDescriptionConverter : EnumConverter
    {
        public MyDescriptionConverter(Type type)
            : base(type)
        {
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // GetField looks up a single named field, so a null value or a combined flags
                    // value such as "A, B" matches nothing and converts to an empty string.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        DescriptionAttribute[] attributes = ((DescriptionAttribute[])(fi.GetCustomAttributes(typeof(DescriptionAttribute), false)));
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (FieldInfo fi in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    DescriptionAttribute[] attributes = ((DescriptionAttribute[])(fi.GetCustomAttributes(typeof(DescriptionAttribute), false)));
                    if ((attributes.Length > 0) && (attributes[0].Description == text))
                        return fi.GetValue(null);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
