using System;
using System.Windows.Forms;

namespace FPUser
{
    public class MyDateTimeConverter : System.ComponentModel.DateTimeConverter
    {
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)))
            {
                // Only conversion to string is changed, and the current culture is ignored; every
                // other target type goes to the base converter.
                return string.Format("{0:dd.MM.yyyy}", value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    public class CurrentTaxGrConverter : System.ComponentModel.StringConverter
    {
        /// <summary>
        /// The group letters are Cyrillic, matching the values pg_vat_rate reads and sends.
        /// </summary>
        public static string[] Values = {"А","Б","В","Г","Д","Е","Ж","З"};
        private static System.ComponentModel.TypeConverter.StandardValuesCollection list_values = new StandardValuesCollection(Values);

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Returning false makes the list a set of suggestions, so other text can still be
            // typed.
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
        /// The leading digit of each entry is the port type; the text after it is a label.
        /// </summary>
        public static string[] Values = { "0 - Липсва", "1 - RS232", "2 - USB" };
        private static System.ComponentModel.TypeConverter.StandardValuesCollection list_values = new StandardValuesCollection(Values);

        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Because the list is not exclusive, other values can still be typed.
            return false;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            return list_values;
        }
    }
}
