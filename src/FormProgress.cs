/*
 * A modal form that, once shown, runs the given page's read_all on the UI thread and then puts the
 * strings it collected into the text box, one per line. The form passes itself to read_all, so the
 * page can reach its public progress bar, f_break and x_res. An exception from read_all becomes
 * the last line instead of escaping.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FPUser
{
    /// <summary>
    /// Runs a page's read_all once shown, with a progress bar, and lists its result.
    /// </summary>
    public class FormProgress : Form
    {
        public ProgressBar progressBar1 = new ProgressBar { Dock = DockStyle.Top };
        /// <summary>
        /// The Stop button sets this to true, and nothing in this form sets it back.
        /// </summary>
        public bool f_break;
        public byte[] x_res;
        public TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) };

        public FormProgress(pg_base page, string[] args)
        {
            Text = page.title();
            Size = new Size(520, 420);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            var stop = new Button { Text = "Прекъсване", AutoSize = true };
            stop.Click += (s, e) => f_break = true;
            var save = new Button { Text = "Запис във файл", AutoSize = true };
            save.Click += (s, e) =>
            {
                // This saves nothing while x_res is null, and x_res stays null unless read_all
                // sets it.
                using (var dialog = new SaveFileDialog())
                    if (x_res != null && dialog.ShowDialog(this) == DialogResult.OK)
                        File.WriteAllBytes(dialog.FileName, x_res);
            };
            buttons.Controls.AddRange(new Control[] { stop, save });
            Controls.AddRange(new Control[] { text, progressBar1, buttons });
            Shown += (s, e) =>
            {
                var res = new ArrayList();
                try
                {
                    page.read_all(this, res, args);
                }
                catch (Exception ex)
                {
                    res.Add(ex.Message);
                }
                // Every item in res must be a string, or ToArray throws InvalidCastException.
                text.Lines = (string[])res.ToArray(typeof(string));
            };
        }
    }
}
