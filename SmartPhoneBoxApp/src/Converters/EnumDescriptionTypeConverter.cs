using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace SmartPhoneBoxApp.Converters
{
    /// <summary>
    /// 枚举转换为字符串时显示其 [Description] 文本，没有 Description 的成员显示成员名
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
            {
                // Combined flag values and undefined numbers have no field with the ToString name.
                // They fall through to the plain ToString text.
                FieldInfo fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                {
                    var attribute = fi.GetCustomAttribute<DescriptionAttribute>(false);
                    // An empty Description is treated as absent, so the member name is shown.
                    if (attribute != null && !string.IsNullOrEmpty(attribute.Description))
                    {
                        return attribute.Description;
                    }
                }
                return value.ToString();
            }
            // Any target type other than string keeps the standard EnumConverter behavior.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
