/*
 * Turns enum values into display text taken from their Description attribute, falling back to the
 * enum name. Every other conversion is left to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Valberio.Lansatix.Core.Services
{
    public class MyDescriptionConverter : EnumConverter
    {
        public MyDescriptionConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
           if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // Looks up the enum field named by ToString. A value with no such field, such
                    // as a combined flags value whose text is "A, B" or an undefined number, gets
                    // null here and so returns an empty string.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = ((DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false));
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
