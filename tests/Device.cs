using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FPUser.Tests
{
    /// <summary>
    /// Starts the device stand-in on a free port of 127.0.0.1 and, unless told not to, opens the
    /// program's one FP on it.
    /// </summary>
    public class Device : IDisposable
    {
        public const string password = "1234";
        public readonly string address;
        readonly Process process;

        public Device(bool open = true)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = Process.Start(new ProcessStartInfo("mono", "FPDevice.exe " + port + " " + password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            process.StandardOutput.ReadLine();
            address = "127.0.0.1:" + port;
            if (open)
                pg_base.fp.Open(address);
        }

        public void Dispose()
        {
            pg_base.fp.Close();
            process.Kill();
        }

        /// <summary>
        /// Runs action while a Forms timer answers every modal dialog with OK.
        /// </summary>
        public static void answer_dialogs(Action action)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        f.DialogResult = DialogResult.OK;
                };
                timer.Start();
                action();
            }
        }
    }
}
