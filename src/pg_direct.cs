/*
 * Shows a free-form command typed by the user and the device's reply as a two-row grid page. read
 * sends the command text only when it is non-empty and puts either the reply or the error text
 * into output. program runs the device diagnostic, whatever the command field holds.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace FPUser
{
    [TypeConverter(typeof(PropOrderConverter))]
    public class pg_direct : pg_base
    {
        public pg_direct() { input = ""; }

        public const string cat = "Вход-изход";

        [DisplayName("Команда"), Category(cat)]
        [PropertyOrder(Order = 1)]
        public string input { get; set; }

        [DisplayName("Резултат"), Category(cat)]
        [ReadOnly(true)]
        [PropertyOrder(Order = 2)]
        public string output { get; set; }

        public override void read()
        {
            // An empty command sends nothing and leaves the previous output in place.
            if (input.Length > 0)
            {
                try
                {
                    // The user's text is passed as the argument to a "{0}" pattern, not used as
                    // the pattern itself.
                    string res = fp.SendCommandGetString("{0}", input);
                    output = res ?? "(няма)";
                }
                catch (Exception e)
                {
                    // A failed exchange shows its exception message in the read-only result
                    // instead of propagating.
                    output = e.Message;
                }
            }
        }
        public override void program()
        {
            fp.Diagnostic();
        }
        public override string title()
        {
            return "Изпълнение на директна команда";
        }
    }
}
