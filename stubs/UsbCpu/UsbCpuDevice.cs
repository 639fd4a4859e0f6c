// Stand-in for the CPU, the dosing controller on the USB serial port: no device is
// attached here, so this Stream answers the CPU's line protocol for the tests. It answers
// ID with its own name, LER with its own data, keeps what GRAVAR sends, and can be unplugged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UsbCpu
{
    public class UsbCpuDevice : Stream
    {
        private readonly List<byte> _input = new List<byte>();
        private readonly Queue<byte> _output = new Queue<byte>();
        private int _expected = -1;

        public string Name { get; set; }
        public string Data { get; set; }
        public bool Unplugged { get; private set; }

        public UsbCpuDevice(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public void Unplug()
        {
            Unplugged = true;
        }

        /// <summary>
        /// This stub returns 0 at once when nothing is queued, whereas a SerialPort stream waits
        /// for data until its read timeout expires.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            CheckPlugged();
            int n = 0;
            while (n < count && _output.Count > 0)
            {
                buffer[offset + n++] = _output.Dequeue();
            }
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            CheckPlugged();
            for (int i = offset; i < offset + count; i++)
            {
                _input.Add(buffer[i]);
                if (_expected >= 0 ? _input.Count == _expected : buffer[i] == '\n')
                {
                    Receive();
                }
            }
        }

        /// <summary>
        /// A whole command line, or the whole data announced by GRAVAR, has arrived.
        /// </summary>
        private void Receive()
        {
            var text = Encoding.UTF8.GetString(_input.ToArray());
            _input.Clear();
            if (_expected >= 0)
            {
                _expected = -1;
                Data = text;
                Answer("OK\n");
                return;
            }
            var command = text.TrimEnd('\n').Split(' ');
            int length;
            if (command[0] == "ID")
            {
                Answer("CPU " + Name + "\n");
            }
            else if (command[0] == "LER")
            {
                Answer(Encoding.UTF8.GetByteCount(Data) + "\n" + Data);
            }
            else if (command[0] == "GRAVAR" && command.Length == 2 && int.TryParse(command[1], out length))
            {
                _expected = length;
                if (length == 0)
                {
                    Receive();
                }
            }
            else
            {
                Answer("ERRO\n");
            }
        }

        private void Answer(string text)
        {
            foreach (var b in Encoding.UTF8.GetBytes(text))
            {
                _output.Enqueue(b);
            }
        }

        private void CheckPlugged()
        {
            if (Unplugged)
            {
                throw new IOException("The device is unplugged.");
            }
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
