/*
 * Edits the device's invoice number range as two text fields. read fills them from the first two
 * fields of the "p" reply. program writes them back only when both parse as unsigned 64-bit
 * numbers.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace FPUser
{
    [TypeConverter(typeof(PropOrderConverter))]
    public class pg_invoice : pg_base
    {
        public const string cat = "Обхват на номерата на фактурите";

        [DisplayName("Начален номер"), Category(cat)]
        [PropertyOrder(Order = 1)]
        public string inv_start { get; set; }
        [DisplayName("Краен номер"), Category(cat)]
        [PropertyOrder(Order = 2)]
        public string inv_end { get; set; }

        public override void read()
        {
            string[] str = fp.SendCommandGetArray("p");
            // A reply with fewer than two fields clears both fields rather than keeping stale
            // values.
            if (str.Length >= 2)
            {
                inv_start = str[0];
                inv_end = str[1];
            }
            else
            {
                inv_start = "";
                inv_end = "";
            }
        }
        public override void program()
        {
            UInt64 fr = 0;
            UInt64 to = 0;

            // If either field is empty, negative or non-numeric, nothing is sent and no error is
            // shown.
            if (UInt64.TryParse(inv_start, out fr) &&
                UInt64.TryParse(inv_end, out to))
            {
                // Each number is zero-padded to ten digits, so 42 and 1000 become
                // "P0000000042;0000001000".
                fp.SendCommand(true, "P{0:0000000000};{1:0000000000}", fr, to);
            }
        }
        public override string title()
        {
            return "Номера на фактури";
        }
    }
}
