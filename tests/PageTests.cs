using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FPUser.Tests
{
    public class PageTests
    {
        [Fact]
        public void vat_rate_invalid_throws_before_confirmation_and_sends_nothing()
        {
            // No connection is open: a send would raise another exception, a dialog would hang.
            var page = new pg_vat_rate { rate_1 = "20", rate_2 = "abc", pwd = Device.password };
            // This test relies on no earlier test leaving pg_base.fp open.
            var e = Assert.Throws<Exception>(() => page.program());
            Assert.Equal("Невалидна стойност: abc", e.Message);
        }

        [Fact]
        public void grid_shows_properties_in_their_order()
        {
            // No device is needed here, because building the grid only reads the page's
            // properties.
            using (var grid = new PropertyGrid { PropertySort = PropertySort.Categorized, SelectedObject = new pg_param_old() })
            {
                var root = grid.SelectedGridItem;
                while (root.Parent != null)
                    root = root.Parent;
                // Walks from the root to the categories and then to their items, so the labels
                // come out category by category. The Trim drops any U+200B characters around a
                // label, so only the visible text is compared.
                var labels = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Select(i => i.Label.Trim('\u200B'));
                Assert.Equal(new[] { "Регистриране на продажби", "Чакане на команда за ресто", "Включен", "Разрешен ZFP протокол",
                    "Брояч 1 - Захранване", "Брояч 2 - Fiscal", "Брояч 3 - SD карта", "Брояч 4 - GPRS", "Брояч 5 - Дисплей",
                    "Нулиране на броячите", "Дебит", "Нулиране на дебита" }, labels);
            }
        }

        [Fact]
        public void clock_programs_typed_date_and_time()
        {
            using (new Device())
            {
                var page = new pg_time();
                page.date = new DateTime(2024, 2, 29);
                page.time = "13:14:15";
                // auto_time defaults to "не", so program sends the typed date and time instead of
                // the computer's clock.
                Assert.Equal(_bool_bg.не, page.auto_time);
                page.program();
                page.read();
                Assert.InRange(page.date, new DateTime(2024, 2, 29, 13, 14, 15), new DateTime(2024, 2, 29, 13, 14, 25));
            }
        }

        [Fact]
        public void vat_rates_programmed_then_read()
        {
            using (new Device())
            {
                var page = new pg_vat_rate();
                page.read();
                page.rate_2 = "7,555";
                page.rate_3 = "";
                page.current_rate = "В";
                page.pwd = Device.password;
                // program asks for confirmation, which answer_dialogs closes with OK.
                Device.answer_dialogs(page.program);
                page = new pg_vat_rate();
                page.read();
                // "7,555" is accepted with a comma and reads back as "7.56". rate_3, which was
                // cleared, and rate_8, untouched since the first read, both read back empty.
                Assert.Equal(new[] { "20", "7.56", "", "" }, new[] { page.rate_1, page.rate_2, page.rate_3, page.rate_8 });
                Assert.Equal("В", page.current_rate);

                page.pwd = "0000";
                var e = Assert.Throws<Exception>(() => Device.answer_dialogs(page.program));
                Assert.Equal("ФУ върна грешка 2: грешна парола", e.Message);
            }
        }

        [Fact]
        public void invoice_range_programmed_then_read()
        {
            using (new Device())
            {
                var page = new pg_invoice { inv_start = "42", inv_end = "99" };
                page.program();
                page.read();
                Assert.Equal("0000000042", page.inv_start);
                Assert.Equal("0000000099", page.inv_end);

                page.inv_start = "x";
                // A non-numeric start programs without an exception here, and the device keeps 42.
                page.program();
                page.read();
                Assert.Equal("0000000042", page.inv_start);
            }
        }

        [Fact]
        public void payment_programmed_then_read()
        {
            using (new Device())
            {
                var page = new pg_payment { _number = "4", name = "Евро", rate = 1.95583M, code = _pay_code.Карта };
                page.program();
                page = new pg_payment { _number = "4" };
                page.read();
                Assert.Equal("Евро", page.name);
                Assert.Equal(1.95583M, page.rate);
                Assert.Equal(_pay_code.Карта, page.code);

                page._number = "0";
                page.read();
                Assert.Null(page.code);
                page.program();
                page.read();
                Assert.Null(page.code);
            }
        }

        [Fact]
        public void settings_programmed_then_read()
        {
            using (new Device())
            {
                var page = new pg_param_old();
                page.read();
                page.timeout = "222";
                page.cashless = _bool_bg.ДА;
                page.zfp = _bool_bg.ДА;
                page.reset_counters = _bool_bg.ДА;
                page.program();
                page.read();
                // "222" reads back padded to five digits.
                Assert.Equal("00222", page.timeout);
                Assert.Equal(_bool_bg.ДА, page.cashless);
                Assert.Equal(_bool_bg.ДА, page.zfp);
                Assert.Equal(new[] { "0000", "0000" }, new[] { page.cnt1, page.cnt5 });
            }
        }

        [Fact]
        public void ram_dump_through_form_progress()
        {
            using (new Device())
            using (var form = new FormProgress(new pg_param_old(), new string[0]))
            {
                form.Show();
                // This pumps messages for at most 100 × 50 ms = 5 s, so that Shown fires and
                // read_all fills the text box. It stops as soon as any line appears.
                for (int i = 0; i < 100 && form.text.Lines.Length == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                Assert.Equal(161, form.text.Lines.Length);
                Assert.Equal(11, form.text.Lines[160].Length);
                Assert.Equal(2564, form.x_res.Length);
            }
        }

        [Fact]
        public void direct_command_shows_reply_or_error()
        {
            using (new Device())
            {
                var page = new pg_direct { input = "p" };
                page.read();
                Assert.Equal("0000000001;0000009999", page.output);

                page.input = "Q";
                page.read();
                // An unknown command gives error 1, which the page puts in output instead of
                // throwing.
                Assert.Equal("ФУ върна грешка 1: непозната команда", page.output);
            }
        }

        [Fact]
        public void main_window_connects_and_shows_page_read()
        {
            // Device(false) leaves pg_base.fp closed, so selecting a page below reads nothing
            // until Connect is clicked.
            using (var device = new Device(false))
            using (var window = new FormMain(device.address))
            {
                window.Show();
                window.Controls.OfType<ListBox>().Single().SelectedIndex = 2;
                var connect = window.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Свързване");
                // Connect opens the address typed in the window and calls show(), which reads the
                // selected page. answer_dialogs closes any error box that run would open.
                Device.answer_dialogs(connect.PerformClick);
                var page = (pg_invoice)window.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                Assert.Equal("0000000001", page.inv_start);
            }
        }
    }
}
