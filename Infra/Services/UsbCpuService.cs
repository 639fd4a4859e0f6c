/*
 * Talks to the CPU over a serial port with a line-based protocol. Connect opens each port in turn,
 * sends "ID" and keeps the first stream whose answer starts with "CPU ", storing the rest of that
 * answer as CpuName. Read and Write then use that one stored stream and throw IOException when
 * none is open or the answer is bad. Ports are reached through two delegates, so other streams can
 * replace the serial ports. Connect calls Disconnect first.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace Sharp.Infra.Services.Services
{
    /// <summary>
    /// The link to the CPU over its USB serial port. Lines end in '\n', UTF-8:
    /// "ID" -> "CPU name"; "LER" -> "n" then n bytes of data; "GRAVAR n" then n bytes -> "OK".
    /// </summary>
    public class UsbCpuService
    {
        /// <summary>
        /// Data moves in chunks of at most this many bytes, with progress reported after each
        /// chunk.
        /// </summary>
        private const int BlockSize = 256;
        private readonly Func<string[]> _portNames;
        private readonly Func<string, Stream> _openPort;
        private Stream _stream;

        public string CpuName { get; private set; }

        public UsbCpuService() : this(SerialPort.GetPortNames, OpenSerialPort)
        {
        }

        public UsbCpuService(Func<string[]> portNames, Func<string, Stream> openPort)
        {
            _portNames = portNames;
            _openPort = openPort;
        }

        private static Stream OpenSerialPort(string name)
        {
            // A port that does not answer within two seconds makes the read throw, which Connect
            // treats as no CPU on that port.
            var port = new SerialPort(name, 115200, Parity.None, 8, StopBits.One) { ReadTimeout = 2000, WriteTimeout = 2000 };
            port.Open();
            return port.BaseStream;
        }

        /// <summary>
        /// Tries each port in turn and keeps the first one that answers as a CPU.
        /// </summary>
        public bool Connect(Action<int> progress)
        {
            // Drops any earlier connection, so a failed search leaves none open.
            Disconnect();
            var ports = _portNames();
            for (int i = 0; i < ports.Length; i++)
            {
                Stream stream = null;
                try
                {
                    stream = _openPort(ports[i]);
                    WriteLine(stream, "ID");
                    var answer = ReadLine(stream);
                    // For example, the answer "CPU X1" sets CpuName to "X1".
                    if (answer.StartsWith("CPU "))
                    {
                        _stream = stream;
                        CpuName = answer.Substring(4);
                    }
                }
                catch (Exception)
                {
                }
                // Any failure on a port, including opening, writing or a timeout, counts as no CPU
                // there. Progress is the percentage of ports tried: with three ports it reports
                // 33, 66 and 100.
                progress((i + 1) * 100 / ports.Length);
                if (_stream != null)
                {
                    return true;
                }
                // Closes streams of ports that did not answer; the kept stream stays open.
                stream?.Dispose();
            }
            return false;
        }

        public string Read(Action<int> progress)
        {
            var stream = Connected();
            WriteLine(stream, "LER");
            int length;
            // The CPU first sends the data length in bytes as a decimal text line.
            if (!int.TryParse(ReadLine(stream), out length))
            {
                throw new IOException("Resposta inválida da cpu");
            }
            var data = new byte[length];
            int done = 0;
            while (done < length)
            {
                // A read may return fewer bytes than asked, so done advances by what arrived. Zero
                // bytes means the stream ended.
                int n = stream.Read(data, done, Math.Min(BlockSize, length - done));
                if (n <= 0)
                {
                    throw new IOException("Cpu desconectada");
                }
                done += n;
                // For example, with a length of 1000 the first 256 bytes report 25. A length of 0
                // skips the loop and returns "".
                progress(done * 100 / length);
            }
            return Encoding.UTF8.GetString(data);
        }

        public void Write(string data, Action<int> progress)
        {
            var stream = Connected();
            var bytes = Encoding.UTF8.GetBytes(data);
            // The length counts UTF-8 bytes, not characters.
            WriteLine(stream, "GRAVAR " + bytes.Length);
            for (int done = 0; done < bytes.Length; done += BlockSize)
            {
                int n = Math.Min(BlockSize, bytes.Length - done);
                stream.Write(bytes, done, n);
                // For example, 600 bytes report 42, 85 and 100.
                progress((done + n) * 100 / bytes.Length);
            }
            // Waits for the confirmation line only after every byte is sent.
            if (ReadLine(stream) != "OK")
            {
                throw new IOException("A cpu não confirmou a gravação");
            }
        }

        public void Disconnect()
        {
            _stream?.Dispose();
            _stream = null;
            CpuName = null;
        }

        private Stream Connected()
        {
            if (_stream == null)
            {
                throw new IOException("Cpu desconectada");
            }
            return _stream;
        }

        private static void WriteLine(Stream stream, string line)
        {
            var bytes = Encoding.UTF8.GetBytes(line + "\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads byte by byte, so the bytes after the line stay in the stream.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new MemoryStream();
            int b;
            // The '\n' is consumed but not included in the returned line.
            while ((b = stream.ReadByte()) != '\n')
            {
                // -1 means the stream ended before the line did.
                if (b < 0)
                {
                    throw new IOException("Cpu desconectada");
                }
                line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }
    }
}
