/*
 * Lists six device pages, shows the selected one in a PropertyGrid, and drives it with buttons
 * that connect the shared pg_base.fp, read it, program it, or open a RAM dump. Every button click
 * and list selection goes through run, so a failing device call ends in an error box rather than a
 * crash. show() ties the parts together: it points the grid at the page, enables the dump button
 * by the page's type, and reads the page only while a connection is open.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FPUser
{
    /// <summary>
    /// The main window: connects the program's one FP and shows the pages in a PropertyGrid.
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// The list's items are built from this array in the same order, so a list index is an
        /// index here; index 2 is pg_invoice.
        /// </summary>
        pg_base[] pages = { new pg_time(), new pg_vat_rate(), new pg_invoice(), new pg_payment(), new pg_param_old(), new pg_direct() };
        TextBox address = new TextBox { Width = 160 };
        ListBox list = new ListBox { Dock = DockStyle.Left, Width = 260 };
        PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, PropertySort = PropertySort.Categorized, ToolbarVisible = false };
        Button read_all;

        public FormMain(string device_address)
        {
            Text = "FPUser";
            Size = new Size(960, 520);
            address.Text = device_address;
            // The button must exist before the list handler is attached and SelectedIndex is set
            // below, because show() touches read_all.
            read_all = button("RAM дъмп", () => new FormProgress(page(), new string[0]).ShowDialog(this));
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.AddRange(new Control[] {
                new Label { Text = "ФУ (адрес:порт)", AutoSize = true, Anchor = AnchorStyles.Left }, address,
                button("Свързване", () => { pg_base.fp.Open(address.Text); show(); }),
                button("Четене", () => { page().read(); grid.Refresh(); }),
                button("Запис", () => { page().program(); grid.Refresh(); }),
                read_all });
            list.Items.AddRange(pages.Select(p => p.title()).ToArray());
            list.SelectedIndexChanged += (s, e) => run(show);
            // grid comes first so that, being docked last, its Fill takes only the space the top
            // bar and the list leave.
            Controls.AddRange(new Control[] { grid, list, top });
            list.SelectedIndex = 0;
        }

        Button button(string text, Action action)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => run(action);
            return b;
        }

        /// <summary>
        /// An exception is shown with its message and never ends the program.
        /// </summary>
        void run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.Message, "Грешка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        pg_base page()
        {
            return pages[list.SelectedIndex];
        }

        /// <summary>
        /// Shows the selected page and, when connected, reads it.
        /// </summary>
        void show()
        {
            // GetMethod finds the most derived read_all, so the button is enabled only when the
            // page's class overrides the empty one in pg_base.
            read_all.Enabled = page().GetType().GetMethod("read_all").DeclaringType != typeof(pg_base);
            grid.SelectedObject = page();
            if (pg_base.fp.port != null)
            {
                page().read();
                grid.Refresh();
            }
        }
    }
}
