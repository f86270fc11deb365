/*
 * Supplies the PropertyGrid plumbing that the page classes share. It provides a converter that
 * shows dates as day.month.year text, three string converters that offer fixed drop-down lists,
 * and an attribute that gives a property a sort number, which a further converter uses to hand the
 * grid its properties in order. Pages such as pg_payment and pg_vat_rate attach PropOrderConverter
 * to their class and the list converters to single properties, while the enums give the grid fixed
 * choices for device values.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FPUser
{
    public class MyDateTimeConverter : System.ComponentModel.DateTimeConverter
    {
        /// <summary>
        /// Only conversion to string is changed: the value is formatted with the literal pattern
        /// dd.MM.yyyy, so day and month get two digits and the year four whatever the culture, and
        /// a null value formats to an empty string. Other destinations fall to the base converter.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return string.Format("{0:dd.MM.yyyy}", value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    public class CurrentTaxGrConverter : System.ComponentModel.StringConverter
    {
        /// <summary>
        /// The eight tax group letters, in the order that pg_vat_rate.read maps the device digits 0
        /// to 7 onto them.
        /// </summary>
        public static string[] Values = {"А","Б","В","Г","Д","Е","Ж","З"};
        private static System.ComponentModel.TypeConverter.StandardValuesCollection list_values = new StandardValuesCollection(Values);

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Returning false lets the user type a value not in the list, and lets pg_vat_rate.read
        /// show a raw device value that matches no letter.
        /// </summary>
        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            return list_values;
        }
    }
    public class ConfigBankConverter : System.ComponentModel.StringConverter
    {
        /// <summary>
        /// Each entry is the full text offered, a digit followed by a label.
        /// </summary>
        public static string[] Values = { "0 - Липсва", "1 - RS232", "2 - USB" };
        private static System.ComponentModel.TypeConverter.StandardValuesCollection list_values = new StandardValuesCollection(Values);

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            return list_values;
        }
    }

    public class NumberConverter : System.ComponentModel.StringConverter
    {
        /// <summary>
        /// The payment numbers that pg_payment.read() accepts.
        /// </summary>
        public static string[] Values = { "0", "1", "2", "3", "4" };
        private static System.ComponentModel.TypeConverter.StandardValuesCollection list_values = new StandardValuesCollection(Values);

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            return list_values;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        /// <summary>
        /// Properties without the attribute sort as 0, so they come before any property ordered
        /// with a positive number.
        /// </summary>
        public int Order { get; set; }
    }

    /// <summary>
    /// Hands the PropertyGrid a page's properties sorted by their PropertyOrder.
    /// </summary>
    public class PropOrderConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // OrderBy is a stable sort, so properties with equal Order keep the order
            // TypeDescriptor returned them in.
            var sorted = System.ComponentModel.TypeDescriptor.GetProperties(value, attributes, true).Cast<System.ComponentModel.PropertyDescriptor>()
                .OrderBy(p => { var a = (PropertyOrderAttribute)p.Attributes[typeof(PropertyOrderAttribute)]; return a == null ? 0 : a.Order; })
                .ToArray();
            // Mono's PropertyGrid lists a category's items sorted by their labels, so each label
            // starts with fewer zero-width spaces the later it comes; they show as nothing.
            return new System.ComponentModel.PropertyDescriptorCollection(sorted.Select((p, i) => System.ComponentModel.TypeDescriptor.CreateProperty(
                value.GetType(), p, new System.ComponentModel.DisplayNameAttribute(new string('\u200B', sorted.Length - i) + p.DisplayName))).ToArray());
        }
    }

    public enum _bool_bg { не, ДА }

    /// <summary>
    /// The codes a payment type can carry; each value is the digit the device stores.
    /// </summary>
    public enum _pay_code { Чек, Талон, ВъншенТалон, Амбалаж, Обслужване, Повреди, Карта, Банка, Резерв1, Резерв2 }
}
