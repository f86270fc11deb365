using System;
using System.Collections;

namespace FPUser
{
    /// <summary>
    /// A page of the main window: read() fills it from the device, program() writes it back.
    /// </summary>
    public abstract class pg_base
    {
        /// <summary>
        /// The program's one connection to the device, opened by the main window.
        /// </summary>
        public static FP fp = new FP();

        public abstract void read();
        public abstract void program();
        public abstract string title();

        public virtual void read_all(FormProgress parent, ArrayList res, string[] args)
        {
        }

        /// <summary>
        /// Pads text with spaces, or cuts it, to exactly len characters.
        /// </summary>
        protected string fix(string text, int len)
        {
            return text.Length > len ? text.Substring(0, len) : text.PadRight(len);
        }
    }
}
