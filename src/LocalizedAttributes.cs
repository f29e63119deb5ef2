using System;
using System.ComponentModel;
using System.Globalization;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    /// <summary>
    /// Texts of the settings grid: each attribute holds a key of
    /// _base_autopilot_property_page_strings and shows that key's text in the current UI
    /// culture; a key the resources lack is shown as it is.
    /// </summary>
    internal static class LocalizedText
    {
        internal static string Get(string key)
        {
            return _base_autopilot_property_page_strings.ResourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }

    /// <summary>
    /// The description of a property, or the text of an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(key)
        {
        }

        public override string Description
        {
            get { return LocalizedText.Get(DescriptionValue); }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string key)
            : base(key)
        {
        }

        public override string DisplayName
        {
            get { return LocalizedText.Get(DisplayNameValue); }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string key)
            : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return LocalizedText.Get(value);
        }
    }
}
