using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace autopilot_control_panel
{
    /// <summary>
    /// The place of a property on its page; the grid shows lower numbers first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private readonly int order;

        public PropertyOrderAttribute(int order)
        {
            this.order = order;
        }

        public int Order
        {
            get { return order; }
        }
    }

    /// <summary>
    /// Hands the grid a page's properties in PropertyOrder order; properties without the
    /// attribute follow, by name.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
            List<KeyValuePair<int, string>> orders = new List<KeyValuePair<int, string>>();
            foreach (PropertyDescriptor property in properties)
            {
                PropertyOrderAttribute order = (PropertyOrderAttribute)property.Attributes[typeof(PropertyOrderAttribute)];
                orders.Add(new KeyValuePair<int, string>(order != null ? order.Order : int.MaxValue, property.Name));
            }
            orders.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : string.CompareOrdinal(a.Value, b.Value));
            return properties.Sort(orders.ConvertAll(o => o.Value).ToArray());
        }
    }
}
