/*
 * Reads and edits a set of device settings: two timeouts, cashless mode, five counters, a debit
 * value and ZFP mode. read queries each value and stores the timeouts and the two modes again in
 * private fields. program compares against these, so it writes only values the user changed, and
 * it sends the reset commands whenever their flags are set. read should run before program so that
 * the comparison has real data. read_all dumps a fixed-size memory block from the port into hex
 * text rows and also passes the raw bytes to the progress form.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace FPUser
{
    [TypeConverter(typeof(PropOrderConverter))]
    public class pg_param_old : pg_base
    {
        public pg_param_old()
        {
        }

        public const string cat_1 = "1. Таймаут [секунди]";
        public const string cat_2 = "2. Cashless режим";
        public const string cat_3 = "3. Сервизни";

        [DisplayName("Регистриране на продажби"), Category(cat_1), DefaultValueAttribute("00111")]
        [PropertyOrder(Order = 1)]
        public string timeout { get; set; }

        /// <summary>
        /// Timeout as parsed at the last read; program skips the write when the edited value parses
        /// to the same number.
        /// </summary>
        private int prev_to = -1;

        [DisplayName("Чакане на команда за ресто"), Category(cat_1), DefaultValueAttribute("00111")]
        [PropertyOrder(Order = 2)]
        public string timeout_change { get; set; }

        private int prev_toc = -1;

        [DisplayName("Включен"), Category(cat_2), DefaultValueAttribute(_bool_bg.не)]
        [PropertyOrder(Order = 2)]
        [Description("С бутон Запис ще бъде включен (да) или изключен (не) режим Cashless. Празно поле - без изменение.")]
        public _bool_bg cashless { get; set; }
        /// <summary>
        /// Cashless state at the last read, used by program to send the mode only on change.
        /// </summary>
        private _bool_bg cashless_old;

        [DisplayName("Брояч 1 - Захранване"), Category(cat_3), DefaultValueAttribute("0000")]
        [PropertyOrder(Order = 3)]
        [Description("Текуща стойност.")]
        public string cnt1 { get; set; }

        [DisplayName("Брояч 2 - Fiscal"), Category(cat_3), DefaultValueAttribute("0000")]
        [PropertyOrder(Order = 4)]
        public string cnt2 { get; set; }

        [DisplayName("Брояч 3 - SD карта"), Category(cat_3), DefaultValueAttribute("0000")]
        [PropertyOrder(Order = 5)]
        public string cnt3 { get; set; }

        [DisplayName("Брояч 4 - GPRS"), Category(cat_3), DefaultValueAttribute("0000")]
        [PropertyOrder(Order = 6)]
        public string cnt4 { get; set; }

        [DisplayName("Брояч 5 - Дисплей"), Category(cat_3), DefaultValueAttribute("0000")]
        [PropertyOrder(Order = 7)]
        public string cnt5 { get; set; }

        [DisplayName("Нулиране на броячите"), Category(cat_3), DefaultValueAttribute(_bool_bg.не)]
        [PropertyOrder(Order = 8)]
        [Description("С бутон Запис ще бъдат нулирани броячите 1-5.")]
        public _bool_bg reset_counters { get; set; }

        [DisplayName("Дебит"), Category(cat_3), DefaultValueAttribute("0000000000")]
        [PropertyOrder(Order = 9)]
        [Description("Текуща стойност.")]
        public string debit { get; set; }

        [DisplayName("Нулиране на дебита"), Category(cat_3), DefaultValueAttribute(_bool_bg.не)]
        [PropertyOrder(Order = 10)]
        [Description("С бутон Запис ще бъде нулирана стойността Дебит.")]
        public _bool_bg reset_debit { get; set; }

        [DisplayName("Разрешен ZFP протокол"), Category(cat_3), DefaultValueAttribute(_bool_bg.не)]
        [PropertyOrder(Order = 1)]
        [Description("Разрешаване/Забрана на продажби по ZFP протокол.")]
        public _bool_bg zfp { get; set; }
        /// <summary>
        /// ZFP state at the last read, compared in program like cashless_old.
        /// </summary>
        private _bool_bg zfp_old;

        public override void read()
        {
            timeout = fp.SendCommandGetString("<5;R");
            prev_to = int.Parse(timeout);

            timeout_change = fp.SendCommandGetString("<4;R");
            prev_toc = int.Parse(timeout_change);

            // The first five fields of the reply fill the counters in order.
            string[] str = fp.SendCommandGetArray("SC");

            cnt1 = str[0];
            cnt2 = str[1];
            cnt3 = str[2];
            cnt4 = str[3];
            cnt5 = str[4];

            // A reply of exactly "1" means ДА; any other reply means не.
            cashless = (fp.SendCommandGetString("e") == "1" ? _bool_bg.ДА : _bool_bg.не);
            cashless_old = cashless;

            debit = fp.SendCommandGetString("SR");

            // Both reset flags are cleared on every read so that a reset chosen earlier doesn't
            // carry over into freshly read values.
            reset_counters = _bool_bg.не;
            reset_debit = _bool_bg.не;

            zfp = (fp.SendCommandGetString("OA;R") == "1" ? _bool_bg.ДА : _bool_bg.не);
            zfp_old = zfp;
        }

        public override void read_all(FormProgress parent, ArrayList res, string[] args)
        {
            // 2564 bytes give 160 full rows of 16 bytes plus a last row of 4.
            const uint b_len = 2564;

            byte[] ram = new byte[b_len];

            fp.SendCommand(false, "<0");   // четене от RAM

            int pointer = 0;

            while (pointer < ram.Length)
            {
                // Read can return fewer bytes than asked, so the loop moves pointer by each count
                // until the buffer is full.
                int n = fp.port.Read(ram, pointer, ram.Length - pointer);
                pointer += n;

                // Stopping early leaves the unread tail of the buffer as zero bytes, which are
                // still listed and returned.
                if (parent.f_break)
                    break;

                // Progress is a whole percentage, so 1282 of 2564 bytes shows 50.
                parent.progressBar1.Value = pointer * 100 / ram.Length;
                // Lets the progress form repaint and register a stop request while the loop holds
                // the UI thread.
                Application.DoEvents();
            }

            for (int ix = 0; ix < ram.Length; ix += 16)
            {
                string b = String.Empty;

                for (int j = 0; j < 16 && (ix + j) < ram.Length; j++)
                {
                    // Bytes in a row are separated by single spaces, with no trailing space.
                    if (j > 0)
                        b += " ";

                    b += String.Format("{0:X2}", ram[ix + j]);
                }

                res.Add(b);
            }

            parent.x_res = ram;
        }

        /// <summary>
        /// Maps ДА to 1 and anything else to 0, the same encoding read expects back from the
        /// device.
        /// </summary>
        private int b2c(_bool_bg flag)
        {
            return flag == _bool_bg.ДА ? 1 : 0;
        }

        public override void program()
        {
            // The timeout is sent zero-padded to five digits, so "111" goes out as "<5;W;00111".
            if (int.Parse(timeout) != prev_to)
                fp.SendCommand(true, "<5;W;{0:00000}", int.Parse(timeout));

            if (int.Parse(timeout_change) != prev_toc)
                fp.SendCommand(true, "<4;W;{0:00000}", int.Parse(timeout_change));

            // The reset commands are sent whenever the flag is ДА; no earlier value is compared.
            if (reset_counters == _bool_bg.ДА)
                fp.SendCommand(true, "SZ");

            if (reset_debit == _bool_bg.ДА)
                fp.SendCommand(true, "SS");

            // The mode goes out as "E1" or "E0" only when it differs from the last read.
            if (cashless != cashless_old)
                fp.SendCommand(true, "E{0}", b2c(cashless));

            if (zfp != zfp_old)
                fp.SendCommand(true, "OA;P;{0}", b2c(zfp));
        }
        public override string title()
        {
            return "Настройки на ФУ";
        }
    }
}
