/*
 * Edits one payment type of the device in the grid. read() sends command d and cuts the fields for
 * the slot chosen by the Номер property out of the reply, so the number must be set before
 * reading. program() writes the slot back with command D.
 */
using System;

namespace FPUser
{
    [System.ComponentModel.TypeConverter(typeof(PropOrderConverter))]
    public class pg_payment : pg_base
    {
        public const string cat = "Данни за вид плащане";

        [System.ComponentModel.DisplayName("Номер"), System.ComponentModel.Category(cat), System.ComponentModel.TypeConverter(typeof(NumberConverter)), PropertyOrder(Order = 1)]
        public string _number { get; set; }
        /// <summary>
        /// Text that is empty or not an integer reads as 0, so slot 0 is used; for example "3"
        /// gives 3, and read() then takes the name from reply characters 33 to 42.
        /// </summary>
        private int number{ get { int r; int.TryParse(_number, out r); return r; } set { _number = value.ToString(); } }
        [System.ComponentModel.DisplayName("Наименование"), System.ComponentModel.Category(cat), PropertyOrder(Order = 2)]
        public string name { get; set; }
        [System.ComponentModel.DisplayName("Курс (за тип 4)"), System.ComponentModel.Category(cat), PropertyOrder(Order = 3)]
        public decimal? rate { get; set; }
        [System.ComponentModel.DisplayName("Код от списък"), System.ComponentModel.Category(cat), PropertyOrder(Order = 4)]
        public _pay_code? code { get; set; }

        public pg_payment()
        {
            number = 1;
            name = "";
            code = _pay_code.Чек;
        }

        public override void read()
        {
            var res = fp.SendCommandGetString("d");
            // The first 55 characters hold five 11-character slots, so a shorter reply or a number
            // outside 0 to 4 clears all three fields.
            if (res.Length > 55 && number >= 0 && number < 5)
            {
                name = res.Substring(number * 11, 10).Trim();
                var t = res.Substring(55).Split(';');
                rate = (number == 4) ? (decimal?)decimal.Parse(t[0], System.Globalization.CultureInfo.InvariantCulture) : null;
                // The code bytes sit two apart from raw offset 67, so slot 2 reads byte 71; byte
                // 255 means no code, and a digit such as '6' becomes enum value 6, Карта.
                var code = fp.last_response_raw[67 + number * 2];
                this.code = (code != 255) ? (_pay_code?)(code - '0') : null;
            }
            else
            {
                name = "";
                rate = null;
                code = null;
            }
        }

        public override void program()
        {
            // A null rate is sent as 0, formatted as 0000.00000; the code goes as one digit
            // character, its enum value plus '0', and no code as byte 255, as read() reads it.
            fp.SendCommand(true, "D{0};{1};{2:0000.00000};{3}", number, fix(name, 10), rate == null ? 0M : rate.Value, code == null ? FP.enc.GetString(new byte[] { 255 }) : ((char)(code.Value + '0')).ToString());
        }

        public override string title()
        {
            return "Програмиране на видове плащания";
        }
    }
}
