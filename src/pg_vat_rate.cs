/*
 * Edits the eight VAT group rates, the active group and the programming password in the grid.
 * read() asks the device for an array with command b, keeps it in rates, turns items 0 to 7 into
 * short display text and maps item 8 to a group letter. program() turns each field back into the
 * device's NN.NN% form and joins them with the password first and the active letter last. It sends
 * command B only after the user confirms.
 */
using System;
using System.Windows.Forms;

namespace FPUser
{
    [System.ComponentModel.TypeConverter(typeof(PropOrderConverter))]
    public class pg_vat_rate : pg_base
    {
        public const string cat = "Промяна на ДДС %";

        [System.ComponentModel.DisplayName("Група А"), System.ComponentModel.Category(cat), PropertyOrder(Order = 1)]
        public string rate_1 { get; set; }
        [System.ComponentModel.DisplayName("Група Б"), System.ComponentModel.Category(cat), PropertyOrder(Order = 2)]
        public string rate_2 { get; set; }
        [System.ComponentModel.DisplayName("Група В"), System.ComponentModel.Category(cat), PropertyOrder(Order = 3)]
        public string rate_3 { get; set; }
        [System.ComponentModel.DisplayName("Група Г"), System.ComponentModel.Category(cat), PropertyOrder(Order = 4)]
        public string rate_4 { get; set; }
        [System.ComponentModel.DisplayName("Група Д"), System.ComponentModel.Category(cat), PropertyOrder(Order = 5)]
        public string rate_5 { get; set; }
        [System.ComponentModel.DisplayName("Група Е"), System.ComponentModel.Category(cat), PropertyOrder(Order = 6)]
        public string rate_6 { get; set; }
        [System.ComponentModel.DisplayName("Група Ж"), System.ComponentModel.Category(cat), PropertyOrder(Order = 7)]
        public string rate_7 { get; set; }
        [System.ComponentModel.DisplayName("Група З"), System.ComponentModel.Category(cat), PropertyOrder(Order = 8)]
        public string rate_8 { get; set; }
        [System.ComponentModel.DisplayName("Активна данъчна група"), System.ComponentModel.TypeConverter(typeof(CurrentTaxGrConverter)), System.ComponentModel.DefaultValue("Б"), System.ComponentModel.Category(cat), PropertyOrder(Order = 9)]
        public string current_rate { get; set; }
        [System.ComponentModel.DisplayName("Парола при програмиране"), System.ComponentModel.Category(cat), PropertyOrder(Order = 10)]
        public string pwd { get; set; }

        /// <summary>
        /// Stays null until read() fills it; format_rate reads from it, so it works only after a
        /// read.
        /// </summary>
        private string[] rates = null;


        public pg_vat_rate()
        {
            current_rate = "Б";
        }

        private string format_rate(int r)
        {
            string res = rates[r];
            // Examples: "20.00%" becomes "20", "09.50%" becomes "9.50", and the unused marker
            // "-1.00%" becomes empty; only one leading zero is removed, so "00.00%" shows as "0".
            res = res.Replace("-1.00", "").Replace(".00", "").Replace("%", "");
            if (res.StartsWith("0"))
                res = res.Substring(1);
            return res;
        }

        private string parse_rate(string s)
        {
            decimal r;
            string res;

            // An empty or unset field programs the unused marker "-1.00%", the value format_rate
            // shows as empty.
            if (string.IsNullOrWhiteSpace(s))
            {
                res = "-1.00%";
            }
            else
            {
                // A comma is taken as the decimal point and a percent sign is dropped, so "9,5%"
                // parses as 9.5 and becomes "09.50%"; text that is not a number throws with the
                // value in the message.
                if (!decimal.TryParse(s.Replace(",", ".").Replace("%",""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out r))
                    throw new Exception(string.Format("Невалидна стойност: {0}", s));
                // Keeps two decimals and rounds halves away from zero, so 9.125 becomes 9.13.
                r = decimal.Round(r, 2, MidpointRounding.AwayFromZero);
                res = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00.00}%", r);
            }
            return res;
        }

        public override void read()
        {

            fp.WaitIfBusy(3000, true);

            rates = fp.SendCommandGetArray("b");
            // With fewer than eight items only the first two rates are cleared; the other six keep
            // the values they had.
            if (rates.Length >= 8)
            {
                rate_1 = format_rate(0);
                rate_2 = format_rate(1);
                rate_3 = format_rate(2);
                rate_4 = format_rate(3);
                rate_5 = format_rate(4);
                rate_6 = format_rate(5);
                rate_7 = format_rate(6);
                rate_8 = format_rate(7);
            }
            else
            {
                rate_1 = "";
                rate_2 = "";
            }
            // Item 8 is used only when it is a single character: digits 0 to 7 map to the letters
            // in CurrentTaxGrConverter order, and any other character is shown as it came. Without
            // such an item, current_rate stays as it was.
            if (rates.Length > 8 && rates[8].Length == 1)
            {
                switch (rates[8][0])
                {
                    case '0':
                        current_rate = "А";
                        break;
                    case '1':
                        current_rate = "Б";
                        break;
                    case '2':
                        current_rate = "В";
                        break;
                    case '3':
                        current_rate = "Г";
                        break;
                    case '4':
                        current_rate = "Д";
                        break;
                    case '5':
                        current_rate = "Е";
                        break;
                    case '6':
                        current_rate = "Ж";
                        break;
                    case '7':
                        current_rate = "З";
                        break;
                    default:
                        current_rate = rates[8];
                        break;
                }
            }
        }

        public override void program()
        {
            // The payload is built before the dialog, so a bad rate throws before the user is
            // asked; the active group goes out as its letter, not as the digit read() gets back.
            var pl = string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}", pwd, parse_rate(rate_1), parse_rate(rate_2), parse_rate(rate_3), parse_rate(rate_4), parse_rate(rate_5), parse_rate(rate_6), parse_rate(rate_7), parse_rate(rate_8), current_rate);
            if (MessageBox.Show("Програмиране на нови ДДС проценти?", "Потвърждение", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                fp.SendCommand(true, "B{0}", pl);
            }
        }

        public override string title()
        {
            return "Данъчни групи";
        }
    }
}
