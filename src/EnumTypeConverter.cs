using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    /// <summary>
    /// Shows an enum value as its field's LocalizedDescription text and takes that text back; a
    /// field without one is shown by its name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        private readonly Type enumType;

        public EnumTypeConverter(Type type)
            : base(type)
        {
            enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (value == null || !enumType.IsInstanceOfType(value))
                return base.ConvertTo(context, culture, value, destType);
            FieldInfo field = enumType.GetField(Enum.GetName(enumType, value) ?? "");
            if (field == null)
                return value.ToString();
            DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : field.Name;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if ((description != null && (string)value == description.Description) || (string)value == field.Name)
                    return field.GetValue(null);
            }
            return Enum.Parse(enumType, (string)value);
        }
    }

    /// <summary>
    /// Shows true and false as the Yes and No texts and takes them back.
    /// </summary>
    public class BooleanTypeConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string) && value is bool)
                return (bool)value ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No;
            return base.ConvertTo(context, culture, value, destType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return (string)value == _base_autopilot_property_page_strings.Yes;
        }
    }
}
