// Stand-in for the fiscal device library behind `fp` (outside code that can't be had here).
// It talks to the device over TCP at "host:port" with a framing of this project's own, which the
// device stand-in stubs/FPDevice.cs speaks too:
//   a frame is STX, the body, ETX, then one byte that XORs the body's bytes;
//   a request's body is the command in windows-1251;
//   a reply's body is the echoed first byte of the command, then the data,
//   or NAK and the error code in digits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace FPUser
{
    public class FP
    {
        public const byte STX = 0x02, ETX = 0x03, NAK = 0x15;
        public const string time_format = "dd.MM.yyyy HH:mm:ss";
        public static readonly Encoding enc = Encoding.GetEncoding(1251);

        static readonly Dictionary<string, string> errors = new Dictionary<string, string>
        {
            { "1", "непозната команда" }, { "2", "грешна парола" }, { "3", "невалидни данни" }
        };

        /// <summary>
        /// The connection to the device; null while none is open.
        /// </summary>
        public Port port;

        /// <summary>
        /// The last reply as received: the echoed command byte, then the data.
        /// </summary>
        public byte[] last_response_raw;

        public class Port
        {
            TcpClient client;
            NetworkStream stream;

            public Port(string address)
            {
                int i = address.LastIndexOf(':');
                client = new TcpClient(address.Substring(0, i), int.Parse(address.Substring(i + 1)));
                stream = client.GetStream();
                stream.ReadTimeout = 3000;
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, offset, count);
                }
                // Mono reports the read timeout as WouldBlock, .NET as TimedOut.
                catch (IOException e) when (e.InnerException is SocketException s
                    && (s.SocketErrorCode == SocketError.TimedOut || s.SocketErrorCode == SocketError.WouldBlock))
                {
                    throw new TimeoutException("ФУ не отговаря");
                }
                if (n == 0)
                    throw new IOException("Връзката с ФУ е прекъсната");
                return n;
            }

            public void Write(byte[] data)
            {
                stream.Write(data, 0, data.Length);
            }

            public void DiscardInBuffer()
            {
                var b = new byte[4096];
                while (stream.DataAvailable)
                    stream.Read(b, 0, b.Length);
            }

            public void Close()
            {
                client.Close();
            }
        }

        public void Open(string address)
        {
            Close();
            port = new Port(address);
        }

        public void Close()
        {
            if (port != null)
                port.Close();
            port = null;
        }

        static byte bcc(byte[] body)
        {
            byte c = 0;
            foreach (var b in body)
                c ^= b;
            return c;
        }

        public static byte[] frame(byte[] body)
        {
            var f = new byte[body.Length + 3];
            f[0] = STX;
            body.CopyTo(f, 1);
            f[f.Length - 2] = ETX;
            f[f.Length - 1] = bcc(body);
            return f;
        }

        /// <summary>
        /// Reads one frame's body, skipping bytes before STX; null when next() gives -1 (end of
        /// stream).
        /// </summary>
        public static byte[] read_frame(Func<int> next)
        {
            int b;
            while ((b = next()) != STX)
                if (b < 0)
                    return null;
            var body = new List<byte>();
            while ((b = next()) != ETX)
            {
                if (b < 0)
                    return null;
                body.Add((byte)b);
            }
            var res = body.ToArray();
            if (next() != bcc(res))
                throw new IOException("Грешна контролна сума");
            return res;
        }

        /// <summary>
        /// Sends a command; with wait, reads and checks the reply, keeps it in last_response_raw
        /// and returns it, else returns null and the caller reads the reply from port.
        /// </summary>
        public byte[] SendCommand(bool wait, string format, params object[] args)
        {
            if (port == null)
                throw new InvalidOperationException("Няма връзка с ФУ");
            var cmd = enc.GetBytes(string.Format(CultureInfo.InvariantCulture, format, args));
            port.Write(frame(cmd));
            if (!wait)
                return null;
            var one = new byte[1];
            var res = read_frame(() => { port.Read(one, 0, 1); return one[0]; });
            if (res.Length > 0 && res[0] == NAK)
            {
                var code = enc.GetString(res, 1, res.Length - 1);
                string text;
                errors.TryGetValue(code, out text);
                throw new Exception(string.Format("ФУ върна грешка {0}: {1}", code, text ?? "непозната грешка"));
            }
            if (res.Length == 0 || res[0] != cmd[0])
                throw new IOException("Неочакван отговор от ФУ");
            return last_response_raw = res;
        }

        /// <summary>
        /// The reply's data as text with ';' trimmed off both ends; null when there is no data.
        /// </summary>
        public string SendCommandGetString(string format, params object[] args)
        {
            var res = SendCommand(true, format, args);
            return res.Length > 1 ? enc.GetString(res, 1, res.Length - 1).Trim(';') : null;
        }

        public string[] SendCommandGetArray(string format, params object[] args)
        {
            var s = SendCommandGetString(format, args);
            return s == null ? new string[0] : s.Split(';');
        }

        public DateTime GetDateTime()
        {
            return DateTime.ParseExact(SendCommandGetString("t"), time_format, CultureInfo.InvariantCulture);
        }

        public void SetDateTime(DateTime dt)
        {
            SendCommand(true, "T{0:" + time_format + "}", dt);
        }

        /// <summary>
        /// Has the device print a diagnostic receipt.
        /// </summary>
        public void Diagnostic()
        {
            SendCommand(true, "X");
        }

        /// <summary>
        /// Asks the device whether it is busy until it is not (false) or timeout_ms has passed;
        /// then it throws when throw_exception, else returns true.
        /// </summary>
        public bool WaitIfBusy(int timeout_ms, bool throw_exception)
        {
            var end = DateTime.Now.AddMilliseconds(timeout_ms);
            while (SendCommandGetString("w") == "1")
            {
                if (DateTime.Now > end)
                {
                    if (throw_exception)
                        throw new TimeoutException("ФУ е заето");
                    return true;
                }
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }
    }
}
