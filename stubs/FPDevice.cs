// Stand-in for the fiscal device (no device exists here): a console program that listens on
// 127.0.0.1:<port>, speaks FP's framing (stubs/FP.cs), logs each command it receives on a line of
// stdout and keeps its state in memory while it runs.
// Usage: mono FPDevice.exe <port> <programming password>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FPUser;

class FPDevice
{
    class DeviceError : Exception
    {
        public DeviceError(string code) : base(code) { }
    }

    const string letters = "АБВГДЕЖЗ";
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;
    static readonly string no_code = FP.enc.GetString(new byte[] { 255 });
    static string password;
    static TimeSpan clock_offset;
    static string[] rates = { "20.00%", "09.00%", "00.00%", "-1.00%", "-1.00%", "-1.00%", "-1.00%", "-1.00%" };
    static int group = 1;
    static string inv_start = "0000000001", inv_end = "0000009999";
    static string[] pay_names = { "В брой", "Чек", "Талон", "Карта", "Валута" };
    static decimal pay_rate = 1.95583M;
    static string[] pay_codes = { no_code, "0", "1", "6", no_code };
    static string timeout5 = "00111", timeout4 = "00030";
    static int[] counters = { 12, 3, 0, 7, 5 };
    static long debit = 1234;
    static bool cashless, zfp;

    static void Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        password = args[1];
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("ФУ слуша на 127.0.0.1:{0}", args[0]);
        while (true)
            using (var client = listener.AcceptTcpClient())
            {
                var s = client.GetStream();
                try
                {
                    byte[] body;
                    while ((body = FP.read_frame(s.ReadByte)) != null)
                    {
                        var cmd = FP.enc.GetString(body);
                        Console.WriteLine("> " + cmd);
                        var reply = cmd == "<0" ? ram() : FP.frame(FP.enc.GetBytes(execute(cmd)));
                        s.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                    Console.WriteLine("Връзката е прекъсната");
                }
            }
    }

    /// <summary>
    /// The reply's body: the command's first character and the data, or NAK and an error code.
    /// </summary>
    static string execute(string cmd)
    {
        try
        {
            return cmd[0] + answer(cmd);
        }
        catch (Exception e)
        {
            var code = e is DeviceError ? e.Message : "3";
            Console.WriteLine("< грешка " + code);
            return (char)FP.NAK + code;
        }
    }

    static string answer(string c)
    {
        switch (c)
        {
            case "t": return DateTime.Now.Add(clock_offset).ToString(FP.time_format, inv);
            case "w": return "0";
            case "X": Console.WriteLine("Отпечатан диагностичен бон"); return "";
            case "b": return string.Join(";", rates) + ";" + group;
            case "p": return inv_start + ";" + inv_end;
            case "d": return string.Concat(pay_names.Select(n => n.PadRight(10).Substring(0, 10) + ";"))
                           + pay_rate.ToString("0000.00000", inv) + ";" + string.Join(";", pay_codes);
            case "<5;R": return timeout5;
            case "<4;R": return timeout4;
            case "SC": return string.Join(";", counters.Select(n => n.ToString("0000")));
            case "SZ": counters = new int[5]; return "";
            case "SR": return debit.ToString("0000000000");
            case "SS": debit = 0; return "";
            case "e": return cashless ? "1" : "0";
            case "E0": case "E1": cashless = c == "E1"; return "";
            case "OA;R": return zfp ? "1" : "0";
            case "OA;P;0": case "OA;P;1": zfp = c == "OA;P;1"; return "";
        }
        if (c.StartsWith("<5;W;"))
            timeout5 = int.Parse(c.Substring(5)).ToString("00000");
        else if (c.StartsWith("<4;W;"))
            timeout4 = int.Parse(c.Substring(5)).ToString("00000");
        else
        {
            var f = c.Substring(1).Split(';');
            switch (c[0])
            {
                case 'T':
                    clock_offset = DateTime.ParseExact(c.Substring(1), FP.time_format, inv) - DateTime.Now;
                    break;
                case 'B':
                    if (f[0] != password)
                        throw new DeviceError("2");
                    foreach (var r in f.Skip(1).Take(8))
                        decimal.Parse(r.TrimEnd('%'), inv);
                    if (f.Length != 10 || letters.IndexOf(f[9]) < 0)
                        throw new DeviceError("3");
                    rates = f.Skip(1).Take(8).ToArray();
                    group = letters.IndexOf(f[9]);
                    break;
                case 'P':
                    ulong.Parse(f[0]);
                    ulong.Parse(f[1]);
                    inv_start = f[0];
                    inv_end = f[1];
                    break;
                case 'D':
                    int n = int.Parse(f[0]);
                    var rate = decimal.Parse(f[2], inv);
                    pay_names[n] = f[1].Trim();
                    pay_codes[n] = f[3].Substring(0, 1);
                    if (n == 4)
                        pay_rate = rate;
                    break;
                default:
                    throw new DeviceError("1");
            }
        }
        return "";
    }

    /// <summary>
    /// The answer to "<0": exactly 2564 raw bytes, unframed, the state as text and then zeros.
    /// </summary>
    static byte[] ram()
    {
        var ram = new byte[2564];
        var state = string.Format("B={0};{1} P={2};{3} D={4};{5} <5={6} <4={7} SC={8} SR={9} E={10} OA={11}",
            string.Join(";", rates), group, inv_start, inv_end, string.Join(";", pay_names), pay_rate.ToString(inv),
            timeout5, timeout4, string.Join(";", counters), debit, cashless ? 1 : 0, zfp ? 1 : 0);
        FP.enc.GetBytes(state).CopyTo(ram, 0);
        return ram;
    }
}
