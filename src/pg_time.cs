/*
 * Shows and sets the device clock. The date and time properties both edit one shared DateTime, and
 * editing either one switches synchronisation with Windows off. program sends either the current
 * system time or the edited value, then waits for the device and clears leftover input from the
 * port.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace FPUser
{
    [TypeConverter(typeof(PropOrderConverter))]
    public class pg_time : pg_base
    {
        public pg_time()
        {
            date_time = DateTime.Now;
            auto_time = _bool_bg.ДА;
        }

        public const string cat = "Часовник на фискалното устройство";

        /// <summary>
        /// Shared backing value for both date and time; each setter replaces only its own half.
        /// </summary>
        DateTime date_time;

        [DisplayName("Дата"), Category(cat)]
        [TypeConverter(typeof(MyDateTimeConverter))]
        [PropertyOrder(Order = 1)]
        public DateTime date
        {
            get { return date_time; }
            set
            {
                // Keeps the current time of day and takes only the picked day.
                date_time = new DateTime(value.Year, value.Month, value.Day,
                                         date_time.Hour, date_time.Minute, date_time.Second);

                auto_time = _bool_bg.не;
            }
        }

        [DisplayName("Час"), Category(cat)]
        [PropertyOrder(Order = 2)]
        [RefreshProperties(RefreshProperties.All)]
        public string time
        {
            get { return date_time.ToString("HH:mm:ss"); }
            set
            {
                DateTime dt;

                // Text that fails to parse is ignored, which leaves both the clock value and
                // auto_time unchanged.
                if (DateTime.TryParse(value, out dt))
                {
                    date_time = new DateTime(date_time.Year,
                                             date_time.Month,
                                             date_time.Day,
                                             dt.Hour,
                                             dt.Minute,
                                             dt.Second);

                    auto_time = _bool_bg.не;
                }
            }
        }

        [DisplayName("Синхронизиране с Windows"), Category(cat), DefaultValueAttribute(_bool_bg.ДА)]
        [PropertyOrder(Order = 3)]
        public _bool_bg auto_time { get; set; }

        public override void read()
        {
            try
            {
                date_time = fp.GetDateTime();
            }
            catch
            {
                // If reading the device clock fails, a fixed placeholder date is shown instead of
                // an error.
                date_time = new DateTime(2000, 12, 31, 23, 59, 00);
            }
        }
        public override void program()
        {
            // With auto_time set to ДА, any edited value is ignored and the system time at the
            // moment of sending is used.
            fp.SetDateTime(auto_time == _bool_bg.ДА ? DateTime.Now : date_time);
            // Waits up to 3000 ms for the device to stop being busy after the clock is set.
            fp.WaitIfBusy(3 * 1000, false);

            System.Threading.Thread.Sleep(500);
            // Drops any unread bytes so that a later command doesn't take them as its reply.
            fp.port.DiscardInBuffer();
        }
        public override string title()
        {
            return "Сверяване на дата и час";
        }
    }
}
